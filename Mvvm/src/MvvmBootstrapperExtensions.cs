/*
 * Registers the built-in view bindings in a fixed order with an Autofac container, followed by any
 * bindings the caller passes. It also registers ViewFactory as a single shared instance built
 * through its non-public constructor.
 */
using System.Reflection;
using Autofac;
using Mvvm.Bindings;
using System.Windows.Controls;
using Utils;

namespace Mvvm
{
	public static class MvvmBootstrapperExtensions
	{
		public static void RegisterViewBindings(this ContainerBuilder containerBuilder, params ViewBinding[] viewBindings)
		{
			// The order in which bindings are added here is the order the Bindings property
			// returns.
			var viewBindingConfiguration = new ViewBindingConfiguration();
			viewBindingConfiguration.AddBinding(new ButtonClickBinding());
			viewBindingConfiguration.AddBinding(new ContentBinding());
			viewBindingConfiguration.AddBinding(new ListBoxBinding());
			viewBindingConfiguration.AddBinding(new ItemsControlBinding());
			viewBindingConfiguration.AddBinding(new CanToEnabledBinding());
			viewBindingConfiguration.AddBinding(new VisibilityBinding());
			viewBindingConfiguration.AddBinding(
				new SimplePropertyToViewBinding<TextBox>(TextBox.TextProperty));
			viewBindingConfiguration.AddBinding(
				new SimplePropertyToViewBinding<TextBlock>(TextBlock.TextProperty));

			// Caller-supplied bindings are appended after all built-in ones.
			viewBindings.ForEach(viewBindingConfiguration.AddBinding);

			containerBuilder.RegisterInstance(viewBindingConfiguration);
			// FindConstructorsWith(BindingFlags.NonPublic) lets Autofac use ViewFactory's
			// non-public constructor. SingleInstance gives one factory per container.
			containerBuilder.RegisterType<ViewFactory>().FindConstructorsWith(BindingFlags.NonPublic).SingleInstance();
		}
	}
}
