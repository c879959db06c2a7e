using System.Windows.Controls;

namespace Rendaro.OnlineDebugging.Views {
    /// <summary>
    /// Interaction logic for DebugEditorView.xaml
    /// </summary>
    public partial class DebugEditorView : UserControl {
    }
}
