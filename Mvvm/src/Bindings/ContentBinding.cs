/*
 * Binds the Content of a ContentControl, found by property name through AsExactly, to the
 * same-named view-model property. It does this only for reference-type properties that are not
 * strings, and MvvmConverter turns the value into a view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Mvvm.Bindings
{
	internal class ContentBinding : ViewBinding
	{
		public override void SetupView(
			ViewFactory viewFactory,
			FrameworkElement view,
			object viewModel)
		{
			viewModel
				.GetType()
				.GetProperties()
				.Where(it => it.PropertyType.IsPrimitive == false)
				.Where(it => it.PropertyType.IsValueType == false)
				.Where(it => it.PropertyType != typeof(string))
				.Select(it => new { ContentControl = view.FindName(it.Name).AsExactly<ContentControl>(), Property = it })
				.Where(it => it.ContentControl != null)
				.Where(it => it.ContentControl.GetBindingExpression(ContentControl.ContentProperty) == null)
				.ForEach(it =>
				{
					var binding =
						new Binding(it.Property.Name)
						{
							Converter = new MvvmConverter(viewFactory)
						};

					it.ContentControl.SetBinding(ContentControl.ContentProperty, binding);
				});
		}
	}
}
