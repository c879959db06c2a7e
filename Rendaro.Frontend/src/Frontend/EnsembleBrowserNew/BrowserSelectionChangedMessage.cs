/*
 * Message carrying the file name of the patch now selected in the browser. The name is null when
 * the selection has been cleared.
 */
namespace Rendaro.Frontend.EnsembleBrowserNew
{
    internal class BrowserSelectionChangedMessage
    {
        public BrowserSelectionChangedMessage(string patchFileName)
        {
            PatchFileName = patchFileName;
        }

        public string PatchFileName { get; private set; }
    }
}
