using System.Windows.Controls;

namespace Rendaro.Frontend.EnsembleBrowserNew.Views
{
	/// <summary>
	/// Interaction logic for ItemView.xaml
	/// </summary>
	public partial class ItemView : UserControl
	{
	}
}
