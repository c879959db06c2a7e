/*
 * Presents one library folder as a tree node whose children are view models for its subfolders and
 * items. Refresh reloads the folder and rebuilds the child list through the two factories. It
 * links each subfolder node back to this one through Parent, so ExpandTree can walk upward while
 * Flatten walks downward. OpenPopup raises the popup flag, and either creation command lowers it
 * after handing this folder's path to the administration workflows.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Rendaro.EnsembleLibrary;
using System.Collections.Generic;
using Mvvm;
using System;

namespace Rendaro.Frontend.EnsembleBrowserNew.ViewModels
{
    public class FolderViewModel : ViewModelBase
    {
        private readonly EnsembleAdministrationWorkflows _ensembleAdministrationWorkflows;
        private readonly ItemSelectionArbiter _itemSelectionArbiter;
        /// <summary>
        /// Holds subfolder view models first, then item view models, in the order Refresh adds
        /// them; typed as object so both kinds share one bound list.
        /// </summary>
        private readonly ObservableCollection<object> _children = new ObservableCollection<object>();
        private readonly Func<LibraryFolder, FolderViewModel> _folderFactory;
        private readonly Func<LibraryItem, FolderViewModel, ItemViewModel> _itemFactory;
        private readonly LibraryFolder _libraryFolder;
        private bool _isExpanded;
        private bool _isPopupOpen;

        public FolderViewModel(LibraryFolder libraryFolder)
        {
            _libraryFolder = libraryFolder;
        }

        /// <summary>
        /// Fills the children through Refresh.
        /// </summary>
        private void Ctor()
        {
            Refresh();
        }

        public string FolderName
        {
            get { return _libraryFolder.Name; }
        }

        public string Path
        {
            get { return _libraryFolder.Path; }
        }

        public IEnumerable<object> Children
        {
            get { return _children; }
        }

        public FolderViewModel Parent { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            // Only ToggleExpansion changes this, directly or through Expand, and each change
            // raises a notification.
            private set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged("IsPopupOpen");
            }
        }

        /// <summary>
        /// Shows the refresh control only on the root folder; every nested folder reports
        /// Collapsed.
        /// </summary>
        public Visibility RefreshVisibility
        {
            get
            {
                if (!_libraryFolder.IsRoot)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns this node followed by its subfolder nodes in depth-first pre-order; item view
        /// models are skipped. For a root with subfolders A and B, where A holds A1, the result is
        /// root, A, A1, B.
        /// </summary>
        public IEnumerable<FolderViewModel> Flatten()
        {
            var list = new List<FolderViewModel>();
            DoFlatten(list);
            return list;
        }

        private void DoFlatten(ICollection<FolderViewModel> list)
        {
            list.Add(this);
            foreach (var item in _children.OfType<FolderViewModel>())
            {
                item.DoFlatten(list);
            }
        }

        public void ToggleExpansion()
        {
            IsExpanded = !IsExpanded;
        }

        /// <summary>
        /// Rebuilds the children from scratch after asking the library folder to refresh, so the
        /// previous child view models are dropped and new ones created with expansion off.
        /// </summary>
        public void Refresh()
        {
            _libraryFolder.Refresh();

            _children.Clear();
            foreach (var item in _libraryFolder.Folders)
            {
                var folderViewModel = _folderFactory(item);
                // Parent must be set here because ExpandTree climbs through it.
                folderViewModel.Parent = this;
                _children.Add(folderViewModel);
            }
            foreach (var item in _libraryFolder.Items)
            {
                _children.Add(_itemFactory(item, this));
            }
        }

        /// <summary>
        /// Closes the popup after handing this folder's path to the workflow; the children are not
        /// rebuilt here.
        /// </summary>
        public void NewFolder()
        {
            _ensembleAdministrationWorkflows.NewFolder(Path);
            IsPopupOpen = false;
        }

        public void NewItem()
        {
            _ensembleAdministrationWorkflows.NewItem(Path);
            IsPopupOpen = false;
        }

        /// <summary>
        /// Expanding is idempotent: an already expanded folder stays expanded instead of being
        /// toggled shut.
        /// </summary>
        public void Expand()
        {
            if (IsExpanded)
                return;
            ToggleExpansion();
        }

        /// <summary>
        /// Expands this folder and every ancestor up to the node whose Parent is null, so a nested
        /// entry becomes visible.
        /// </summary>
        public void ExpandTree()
        {
            Expand();
            if (Parent != null)
                Parent.ExpandTree();
        }

        public void OpenPopup()
        {
            IsPopupOpen = true;
        }
    }
}
