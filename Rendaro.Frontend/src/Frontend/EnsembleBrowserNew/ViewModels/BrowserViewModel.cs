namespace Rendaro.Frontend.EnsembleBrowserNew.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Messages;
    using Mvvm;

    using Rendaro.Messages;
    using EnsembleLibrary;

    /// <summary>
    /// View model for <see cref="Views.BrowserView"/>.
    /// </summary>
    public class BrowserViewModel : ViewModelBase
    {
        private readonly Library _library;
        private readonly ItemSelectionArbiter _itemSelectionArbiter;
        private readonly Func<LibraryFolder, FolderViewModel> _folderFactory;

        /// <summary>
        /// The constructor.
        /// </summary>
        private void Ctor()
        {
            this.Refresh();
        }

        /// <summary>
        /// The root folder of the tree.
        /// </summary>
        public FolderViewModel Root { get; private set; }

        /// <summary>
        /// Handles a <see cref="LibraryChangedMessage"/> by refreshing the view.
        /// </summary>
        public void HandleMessage(LibraryChangedMessage message)
        {
            this.Refresh();
        }

        /// <summary>
        /// Handles a <see cref="LocateEnsembleRequest"/> by finding the ensemble in the tree and
        /// expanding the tree accordingly.
        /// </summary>
        public void HandleMessage(LocateEnsembleRequest message)
        {
            // Flatten is taken to yield every folder in the tree, so files at any depth are
            // searched. Single throws when no file or more than one file has this name, so the
            // request has to name exactly one file.
            var itemToSelect = this.Root
                .Flatten()
                .SelectMany(it => it.Children.OfType<ItemViewModel>())
                .Single(it => it.FileName == message.FileName);
            itemToSelect.ExpandTreeAndSelect();
        }

        /// <summary>
        /// Populates the tree. If its already populated, recreate it while maintaining the expansion state of the
        /// folders.
        /// </summary>
        private void Refresh()
        {
            // Reset the arbiter before the item view models are rebuilt, since the old items are
            // dropped.
            _itemSelectionArbiter.Reset();

            // Save expansion state
            var expandedFolders = this.Root == null
                ? new List<FolderViewModel>()
                : this.Root
                    .Flatten()
                    .Where(it => it.IsExpanded)
                    .ToList();

            // Recreate tree
            var root = _library.CreateRootFolder();
            // Snapshot the expanded folders before Root is replaced, because after that only the
            // new view models are reachable.
            var folder = _folderFactory(root);

            // The new root starts expanded on every refresh, whether or not it was expanded
            // before.
            folder.ToggleExpansion();
            this.Root = folder;
            this.OnPropertyChanged("Root");

            // Restore expansion state
            var foldersToExpand = this.Root
                .Flatten()
                .Where(it => expandedFolders.Any(it2 => it2.Path == it.Path))
                .ToList();
            foreach (var folderToExpand in foldersToExpand)
            {
                folderToExpand.Expand();
            }
        }
    }
}
