using System.Windows.Controls;

namespace Rendaro.Standalone.Views
{
    public partial class HostControlsView : UserControl
    {
    }
}
