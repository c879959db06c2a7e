using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Utils.Documentation;

namespace Rendaro.PatchUiControls
{
    /// <summary>
    /// A button that stays pressed until it is clicked again. Checking it unchecks the other
    /// buttons of its group.
    /// </summary>
    [Doc]
    public class ToggleButton : ButtonBase
    {
        [Doc]
        public string GroupName { get; set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IsChecked = !IsChecked;
            WasChangedByUser = true;
            if (!IsChecked)
                return;
            for (DependencyObject parent = this; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                var anchor = parent as IToggleButtonAnchor;
                if (anchor != null)
                {
                    anchor.DisableGroup(this, GroupName);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The element that holds the toggle buttons whose groups it keeps.
    /// </summary>
    public interface IToggleButtonAnchor
    {
        void DisableGroup(ToggleButton sender, string groupName);
    }
}
