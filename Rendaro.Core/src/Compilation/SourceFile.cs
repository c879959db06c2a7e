/*
 * Pairs a generated temp source file with its class name; MapLine returns the line unchanged.
 */
namespace Rendaro.Compilation
{
    public class SourceFile
    {
        public SourceFile(string tempFileName, string className)
        {
            TempFileName = tempFileName;
            ClassName = className;
        }

        public string TempFileName { get; private set; }
        public string ClassName { get; private set; }

        public int MapLine(int line)
        {
            return line;
        }
    }
}
