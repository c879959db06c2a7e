using System;
using System.IO;

namespace Rendaro
{
    /// <summary>
    /// All paths sit under a "Rendaro" folder in the user's Personal folder.
    /// </summary>
    public class Env
    {
        public Env()
        {
            // Concatenated with a literal backslash, so a trailing separator in the folder path
            // would yield a doubled one.
            RootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Rendaro";
            PatchPath = Path.Combine(RootPath, "Patches");
            AssemblyPath = Path.Combine(RootPath, "Assemblies");
            RecordingsPath = Path.Combine(RootPath, "Recordings");
        }


        public string RootPath { get; private set; }
        public string PatchPath { get; private set; }
        public string AssemblyPath { get; private set; }
        public string RecordingsPath { get; private set; }
    }
}
