/*
 * Binds a chosen dependency property on elements of type T to the view-model property with the
 * same name. The direction of the binding depends on which public accessors that property has.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Mvvm.Bindings
{
	public class SimplePropertyToViewBinding<T> : ViewBinding where T : FrameworkElement
	{
		/// <summary>
		/// The target property set on every matched element; each target, such as TextBox.Text or
		/// TextBlock.Text, needs its own instance.
		/// </summary>
		private readonly DependencyProperty _propertyToBind;

		public SimplePropertyToViewBinding(DependencyProperty propertyToBind)
		{
			_propertyToBind = propertyToBind;
		}

		public override void SetupView(
			ViewFactory viewFactory,
			FrameworkElement view,
			object viewModel)
		{
			viewModel
				.GetType()
				.GetProperties()
				.Select(it => new { FrameworkElement = view.FindName(it.Name).AsExactly<T>(), Property = it })
				.Where(it => it.FrameworkElement != null)
				.Where(it => it.FrameworkElement.GetBindingExpression(_propertyToBind) == null)
				.ForEach(it =>
				         	{
								// With a public setter, edits go back to the view model on every
								// change rather than on focus loss. A property with a setter but
								// no getter gets OneWayToSource.
								if (it.Property.GetSetMethod() != null)
								{
									it.FrameworkElement.SetBinding(_propertyToBind, new Binding(it.Property.Name) 
											{
												UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
												Mode = it.Property.GetGetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWayToSource
											});
								}
								else
								{
									// With no setter the binding only reads, whatever the element's
									// default mode (two-way for TextBox.Text).
									it.FrameworkElement.SetBinding(_propertyToBind, new Binding(it.Property.Name) { Mode = BindingMode.OneWay });
								}
				         	});
		}
	}
}
