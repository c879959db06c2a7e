/*
 * Presents one library item as a selectable leaf under a folder node. Ctor registers the instance
 * with the shared selection arbiter. Showing it sends an edit request for its path and then
 * selects it through the arbiter, which is called with the item path exposed here as FileName.
 */
using System.Windows.Input;
using Rendaro.EnsembleLibrary;
using Rendaro.Frontend.Messages;
using Mvvm;
using Utils;
using Utils.Messaging;

namespace Rendaro.Frontend.EnsembleBrowserNew.ViewModels
{
    public class ItemViewModel : ViewModelBase
    {
        private readonly EnsembleAdministrationWorkflows _ensembleAdministrationWorkflows;
        private readonly ItemSelectionArbiter _itemSelectionArbiter;
        private readonly LibraryItem _libraryItem;
        private readonly FolderViewModel _parent;

        public ItemViewModel(LibraryItem libraryItem, FolderViewModel parent)
        {
            _libraryItem = libraryItem;
            _parent = parent;
            ShowCommand = new RelayCommand(Show);
        }

        private void Ctor()
        {
            _itemSelectionArbiter.Register(this);
        }

        public event MessageEventHandler SendMessage;

        public string Name
        {
            get { return _libraryItem.Name; }
        }

        public string FileName
        {
            get { return _libraryItem.Path; }
        }

        private bool _isSelected;

        public ICommand ShowCommand { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                base.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Sends the edit request before selecting, both using the same item path.
        /// </summary>
        public void Show()
        {
            SendMessage(new EditDocumentRequest(_libraryItem.Path));
            _itemSelectionArbiter.Select(FileName);
        }

        /// <summary>
        /// Expands every ancestor folder first so the selected item is visible in the tree.
        /// </summary>
        public void ExpandTreeAndSelect()
        {
            _parent.ExpandTree();
            _itemSelectionArbiter.Select(FileName);
        }

        /// <summary>
        /// Passes only the path; this view model does not remove itself from its parent's children.
        /// </summary>
        public void Delete()
        {
            _ensembleAdministrationWorkflows.Delete(FileName);
        }
    }
}
