using System.Windows.Controls;

namespace Rendaro.Frontend.Views
{
	/// <summary>
	/// Interaction logic for ModifiedDocumentView.xaml
	/// </summary>
	public partial class ModifiedDocumentView : UserControl
	{
	}
}
