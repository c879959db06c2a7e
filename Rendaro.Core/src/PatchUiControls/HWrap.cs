/*
 * WPF WrapPanel set to horizontal flow in its constructor that implements IUiControl. It always
 * reports that binding to it is enabled and smoothing is disabled, and WasChangedByUser is a plain
 * settable flag.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using Rendaro.UIRuntime;
using Utils.Documentation;
using Orientation = System.Windows.Controls.Orientation;
using Size = System.Windows.Size;

namespace Rendaro.PatchUiControls {
    [Doc]
    public class HWrap : WrapPanel, IUiControl {
        public HWrap() {
            Orientation = Orientation.Horizontal;
        }

        public bool EnableBindToMe {
            get { return true; }
        }

        public bool IsSmoothEnabled {
            get { return false; }
        }

        public bool WasChangedByUser { get; set; }
    }
}
