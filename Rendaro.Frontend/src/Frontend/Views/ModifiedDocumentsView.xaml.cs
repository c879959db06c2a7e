using System.Windows.Controls;

namespace Rendaro.Frontend.Views
{
	/// <summary>
	/// Interaction logic for ModifiedDocumentsView.xaml
	/// </summary>
	public partial class ModifiedDocumentsView : UserControl
	{
	}
}
