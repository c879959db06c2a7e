/*
 * Builds a browsable tree of the library from the file system. Each LibraryFolder reads its
 * directory's .rendaro files as LibraryItem objects and its subdirectories as child
 * LibraryFolders. Because every child folder refreshes itself when constructed, the whole subtree
 * is read at once. The parent folder sets each child's Parent, so a folder built directly, such as
 * the one from CreateRootFolder, is the root.
 */
using System.IO;
using System.Linq;

namespace Rendaro.EnsembleLibrary
{
    public abstract class LibraryElement
    {
        protected LibraryElement(string path)
        {
            Path = path;
        }

        public string Name
        {
            // Only the last extension is stripped, so a folder "Drums.v2" shows as "Drums".
            get { return System.IO.Path.GetFileNameWithoutExtension(Path); }
        }

        public string Path { get; private set; }


        public override string ToString()
        {
            return Name + " - " + Path;
        }
    }

    public class LibraryItem : LibraryElement
    {
        public LibraryItem(string path) : base(path)
        {
        }

    }

    public class LibraryFolder : LibraryItem
    {
        private readonly DirectoryInfo _di;

        public LibraryFolder(DirectoryInfo di)
            : base(di.FullName)
        {
            _di = di;
            Refresh();
        }

        public bool IsRoot { get { return Parent == null; } }
        public LibraryFolder Parent { get; private set; }
        public System.Collections.Generic.IEnumerable<LibraryFolder> Folders { get; private set; }
        public System.Collections.Generic.IEnumerable<LibraryItem> Items { get; private set; }

        public bool IsEmpty
        {
            get
            {
                 // Only patch files and subfolders count, so a directory holding other files is
                 // still empty.
                 return !Folders.Any() && !Items.Any();
            }
        }

        public void Refresh()
        {
            Items = CreateItems(_di);
            Folders = CreateFolders(_di);

            foreach (var folder in Folders)
                folder.Parent = this;
        }

        private static System.Collections.Generic.IEnumerable<LibraryItem> CreateItems(DirectoryInfo di)
        {
            return di.GetFiles("*" + Library.PatchFileExtension).Select(fileInfo => new LibraryItem(fileInfo.FullName)).ToList();
        }

        private static System.Collections.Generic.IEnumerable<LibraryFolder> CreateFolders(DirectoryInfo di)
        {
            // ToList is required. Without it, each enumeration would construct new folder objects,
            // losing the Parent links set in Refresh and reading the disk again.
            return di.GetDirectories("*", SearchOption.TopDirectoryOnly).Select(directoryInfo => new LibraryFolder(directoryInfo)).ToList();
        }
    }
}
