using System.Windows.Controls;

namespace Rendaro.OnlineDebugging.Views
{
	/// <summary>
	/// Interaction logic for ObjectInspectorView.xaml
	/// </summary>
	public partial class ObjectInspectorView : UserControl
	{
	}
}
