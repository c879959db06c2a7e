/*
 * Adapts the WPF GroupBox to IUiControl by using its own default style, always allowing binding,
 * reporting no smoothing and storing a settable WasChangedByUser flag.
 */
using System.Windows;

namespace Rendaro.PatchUiControls
{
    [Utils.Documentation.Doc]
    public class GroupBox : System.Windows.Controls.GroupBox, UIRuntime.IUiControl
    {
        static GroupBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupBox), new FrameworkPropertyMetadata(typeof(GroupBox)));
        }

        public bool EnableBindToMe { get { return true; } }

        public bool IsSmoothEnabled { get { return false; } }

        public bool WasChangedByUser { get; set; }
    }
}
