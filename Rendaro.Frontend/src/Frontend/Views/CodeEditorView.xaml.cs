using System.Windows.Controls;

namespace Rendaro.Frontend.Views
{
	/// <summary>
	/// Interaction logic for CodeEditorView.xaml
	/// </summary>
	public partial class CodeEditorView : UserControl
	{
	}
}
