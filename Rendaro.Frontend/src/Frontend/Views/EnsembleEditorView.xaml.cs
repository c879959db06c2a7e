using System.Windows.Controls;

namespace Rendaro.Frontend.Views {
    /// <summary>
    /// Interaction logic for EnsembleEditorView.xaml
    /// </summary>
    public partial class EnsembleEditorView : UserControl {
    }
}
