/*
 * Finds, for each public method of the view model, a button in the view with the same name and
 * gives it a command that calls the method on the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Utils;

namespace Mvvm.Bindings
{
	public class ButtonClickBinding : ViewBinding
	{
		public override void SetupView(
			ViewFactory viewFactory, 
			FrameworkElement view, 
			object viewModel)
		{
			viewModel
				.GetType()
				.GetMethods()
				.Select(it => new { Button = view.FindName(it.Name) as ButtonBase, Method = it })
				.Where(it => it.Button != null)
				.ForEach(it => 
				{
					// Zero-parameter methods are called with no arguments. One-parameter methods
					// get the button's CommandParameter, read when the command runs. Methods with
					// more parameters are skipped.
					switch (it.Method.GetParameters().Length)
					{
						case 0:
							it.Button.Command = new RelayCommand(() => it.Method.Invoke(viewModel, new object[] {}));
							break;
						case 1:
							it.Button.Command = 
								new RelayCommand(() => it.Method.Invoke(viewModel, new object[] { it.Button.CommandParameter }));
							break;
						default:
							break;
					}
				});
		}
	}
}
