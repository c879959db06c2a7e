using System.Windows.Controls;

namespace Rendaro.Frontend.EnsembleBrowserNew.Views
{
	/// <summary>
	/// Interaction logic for BrowserView.xaml
	/// </summary>
	public partial class BrowserView : UserControl
	{
	}
}
