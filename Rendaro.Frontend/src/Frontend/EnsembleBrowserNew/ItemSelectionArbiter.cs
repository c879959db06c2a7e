/*
 * Keeps only one browser item selected at a time, keyed by file name, and broadcasts each
 * selection change as a message. Items must be registered before they can be selected, and Reset
 * forgets them all.
 */
namespace Rendaro.Frontend.EnsembleBrowserNew
{
    using System.Collections.Generic;
    using System.Linq;
    using Rendaro.Frontend.EnsembleBrowserNew.ViewModels;
    using Utils.Messaging;

    internal class ItemSelectionArbiter
    {
        private readonly Dictionary<string, ItemViewModel> _items = new Dictionary<string, ItemViewModel>();

        public event MessageEventHandler SendMessage;

        public void Register(ItemViewModel item)
        {
            // Registering a second item with the same file name replaces the first, which then no
            // longer takes part in selection.
            _items[item.FileName] = item;
        }

        public void Select(string fileName)
        {
            // The dictionary indexer throws KeyNotFoundException for a file name that was never
            // registered.
            var item = _items[fileName];
            item.IsSelected = true;
            foreach (var otherItem in _items.Values.Where(it => it != item))
            {
                otherItem.IsSelected = false;
            }

            // The message is sent after the flags are updated, so receivers see the final
            // selection.
            SendMessage(new BrowserSelectionChangedMessage(item.FileName));
        }

        public void Reset()
        {
            _items.Clear();
            // A null file name tells receivers that nothing is selected.
            SendMessage(new BrowserSelectionChangedMessage(null));
        }
    }
}
