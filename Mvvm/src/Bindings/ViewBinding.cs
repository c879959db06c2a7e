/*
 * Base for the conventions that connect a view's named elements to a view model's members.
 */
using System.Windows;

namespace Mvvm.Bindings
{
	public abstract class ViewBinding
	{
		public abstract void SetupView(
			ViewFactory viewFactory,
			FrameworkElement view,
			object viewModel);
	}
}
