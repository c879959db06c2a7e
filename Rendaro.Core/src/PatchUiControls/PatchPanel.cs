using System.Windows.Controls;
using Utils.Documentation;

namespace Rendaro.PatchUiControls
{
    /// <summary>
    /// Shows the UI of the sub-patch that Path names.
    /// </summary>
    [Doc]
    public class PatchPanel : ContentControl
    {
        [Doc(Summary = "The member path of the sub-patch, e.g. 'Osc' or 'Osc.Env'.")]
        public string Path { get; set; }

        /// <summary>
        /// Null until PatchManager has built the sub-patch's UI.
        /// </summary>
        public Control PatchControl
        {
            get { return Content as Control; }
            set { Content = value; }
        }
    }
}
