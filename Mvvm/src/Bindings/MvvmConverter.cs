/*
 * One-way converter that turns a bound view-model value into something a ContentControl can
 * display.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Mvvm.Bindings
{
	internal class MvvmConverter : IValueConverter
	{
		private readonly ViewFactory _viewFactory;

		public MvvmConverter(ViewFactory viewFactory)
		{
			_viewFactory = viewFactory;
		}

		public object Convert(
			object value, 
			Type targetType, 
			object parameter, 
			CultureInfo culture)
		{
			// Visuals pass through unchanged. Any other non-null value is turned into its view by
			// the factory, and null gives an empty Control.
			return value is System.Windows.Media.Visual
				? value
				: value != null
					? _viewFactory.GetViewForModel(value)
					: new Control();
		}

		public object ConvertBack(
			object value, 
			Type targetType, 
			object parameter, 
			CultureInfo culture)
		{
			// Only source-to-view conversion is supported.
			throw new NotSupportedException();
		}
	}
}
