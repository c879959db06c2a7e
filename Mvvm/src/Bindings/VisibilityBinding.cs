/*
 * Binds Visibility to each view-model property whose name ends in "Visibility", targeting the
 * element named by the part before that suffix.
 */
using System.Linq;
using System.Windows;

namespace Mvvm.Bindings
{
	internal class VisibilityBinding : ViewBinding
	{
		public override void SetupView(
			ViewFactory viewFactory, 
			FrameworkElement view, 
			object viewModel)
		{
			const string visibilityText = "Visibility";
			viewModel
				.GetType()
				.GetProperties()
				.Where(it => it.Name.EndsWith(visibilityText))
				.Select(
					it => new
					      	{
					      		FrameworkElement = 
					      			view.FindName(it.Name.Substring(0, it.Name.Length - visibilityText.Length)) as FrameworkElement, 
					      		Property = it
					      	})
				.Where(it => it.FrameworkElement != null)
				.Where(it => it.FrameworkElement.GetBindingExpression(FrameworkElement.VisibilityProperty) == null)
				.ForEach(it => it.FrameworkElement.SetBinding(FrameworkElement.VisibilityProperty, it.Property.Name));
		}
	}
}
