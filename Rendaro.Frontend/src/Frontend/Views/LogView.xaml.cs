using System.Windows.Controls;

namespace Rendaro.Frontend.Views
{
	/// <summary>
	/// Interaction logic for LogView.xaml
	/// </summary>
	public partial class LogView : UserControl
	{
	}
}
