using System.Windows.Controls;

namespace Rendaro.Frontend.EnsembleBrowserNew.Views
{
	/// <summary>
	/// Interaction logic for FolderView.xaml
	/// </summary>
	public partial class FolderView : UserControl
	{
	}
}
