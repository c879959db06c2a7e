/*
 * Manages the patch library on disk. It makes sure the patch and dependency directories exist,
 * builds a folder tree for browsing, and creates, deletes and restores items and folders. Each
 * change raises SendMessage with a LibraryChangedMessage so listeners can reload, for example by
 * calling CreateRootFolder again. New items are written through EnsembleSerializer as empty
 * ensembles.
 */
using Rendaro.Messages;
using System;
using System.IO;
using Rendaro;
using Utils.Messaging;

namespace Rendaro.EnsembleLibrary
{
    public sealed class Library
    {
        private readonly Env _env;
        private readonly EnsembleSerializer _ensembleSerializer;
        public event MessageEventHandler SendMessage;

        public const string PatchFileExtension = ".rendaro";

        /// <summary>
        /// Creates the patch and assembly directories from Env when absent. CreateRootFolder needs
        /// LibraryDirectory to exist because LibraryFolder reads its entries at once.
        /// </summary>
        private void Ctor()
        {
            LibraryDirectory = _env.PatchPath;
            if (!Directory.Exists(LibraryDirectory))
                Directory.CreateDirectory(LibraryDirectory);
            DependenciesDirectory = _env.AssemblyPath;
            if (!Directory.Exists(DependenciesDirectory))
                Directory.CreateDirectory(DependenciesDirectory);
            
        }

        public string LibraryDirectory { get; private set; }

        public string DependenciesDirectory { get; private set; }

        public LibraryFolder CreateRootFolder()
        {
            return new LibraryFolder(new DirectoryInfo(LibraryDirectory));
        }

        public void DeleteItem(string fileName)
        {
            // A missing file throws, so the change message is raised only after a real delete.
            if (File.Exists(fileName) == false)
                throw new Exception("Cannot delete library item because it doesn't exist: " + fileName);
            File.Delete(fileName);
            SendMessage(new LibraryChangedMessage());
        }

        public void CreateItem(string directoryName, string patchName)
        {
            // Example: directory "C:\Lib\Bass" and name "Lead" give "C:\Lib\Bass\Lead.rendaro". An
            // existing file of that name is overwritten with empty patch and UI code.
            var fileName = Path.Combine(directoryName, patchName + PatchFileExtension);
            var ensemble = new Ensemble(fileName, string.Empty, string.Empty);
            _ensembleSerializer.Save(ensemble);
            SendMessage(new LibraryChangedMessage());
        }

        public void CreateFolder(string path, string folderName)
        {
            Directory.CreateDirectory(Path.Combine(path, folderName));
            SendMessage(new LibraryChangedMessage());
        }

        public void ResetToFactoryDefaults(bool overwriteExisting)
        {
            // The factory library sits in a FactoryLibrary folder beside this assembly. It is
            // copied into the root path, not the patch path, so its layout must mirror the root's
            // subfolders.
            var sourceFolder = Path.GetDirectoryName(GetType().Assembly.Location) + "\\" + "FactoryLibrary";
            var destFolder = _env.RootPath;
            CopyFolder(sourceFolder, destFolder, overwriteExisting);
            SendMessage(new LibraryChangedMessage());
        }

        /// <summary>
        /// Copies files first, then recurses into each subdirectory. With overwriteExisting false,
        /// File.Copy throws on the first file that already exists, and files copied before it stay
        /// in place.
        /// </summary>
        private static void CopyFolder(string sourceFolder, string destFolder, bool overwriteExisting)
        {
            if (!Directory.Exists(destFolder)) 
                Directory.CreateDirectory(destFolder);
            var files = Directory.GetFiles(sourceFolder);
            foreach (var file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                File.Copy(file, dest, overwriteExisting);
            }
            var folders = Directory.GetDirectories(sourceFolder);
            foreach (var folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest, overwriteExisting);
            }
        }


       
    }
}
