/*
 * Builds an item DataTemplate at runtime from XAML. Its ItemWrapper finds its view factory through
 * a string key in the shared static ViewFactories table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Xml;

namespace Mvvm
{
	internal class DynamicDataTemplate
	{
		public static readonly Dictionary<string, ViewFactory> ViewFactories 
			= new Dictionary<string, ViewFactory>();

		public DynamicDataTemplate(ViewFactory viewFactory)
		{
			string key;
			// A factory already in the table reuses its key; otherwise a new GUID key is added.
			// The table therefore holds each factory under one key only.
			if (ViewFactories.ContainsValue(viewFactory))
				key = ViewFactories.FirstOrDefault(it => it.Value == viewFactory).Key;
			else
			{
				key = Guid.NewGuid().ToString();
				ViewFactories[key] = viewFactory;
			}

			var xaml = @"
				<DataTemplate 
					xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' 
					xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
					xmlns:mvvm='clr-namespace:Mvvm;assembly=Mvvm'>
					<mvvm:ItemWrapper ViewFactoryKey='INSERT_KEY' />
				</DataTemplate>";

			// The ItemWrapper built from this template reads the key on load to look up the
			// factory.
			xaml = xaml.Replace("INSERT_KEY", key);

			DataTemplate = (DataTemplate)XamlReader.Load(XmlReader.Create(new StringReader(xaml)));
		}

		public DataTemplate DataTemplate { get; private set; }
	}
}
