/*
 * Maps a view model type to a view type by naming convention, resolves the view through the
 * Autofac lifetime scope, and defers wiring until the view loads. Every public entry point funnels
 * into DoGetViewForModel, which looks for the view type in the view model's assembly. For
 * FrameworkElement views, the first Loaded event sets DataContext, invokes InitializeComponent,
 * then applies each configured binding before notifying IMvvmView views.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Mvvm.Bindings;

namespace Mvvm
{
    public class ViewFactory
    {
        private readonly ILifetimeScope _lifetimeScope;
        private readonly ViewBindingConfiguration _viewBindingConfiguration;

        internal ViewFactory(ILifetimeScope lifetimeScope, ViewBindingConfiguration viewBindingConfiguration)
        {
            _lifetimeScope = lifetimeScope;
            _viewBindingConfiguration = viewBindingConfiguration;
        }

        /// <summary>
        /// Resolves the view model from the scope through the Type overload.
        /// </summary>
        public object GetViewForModel<TViewModel>()
        {
            var viewModelType = typeof(TViewModel);
            return GetViewForModel(viewModelType);
        }

        /// <summary>
        /// Uses the runtime type, so a derived view model maps to its own view name.
        /// </summary>
        public object GetViewForModel(object viewModel)
        {
            var viewModelType = viewModel.GetType();

            return DoGetViewForModel(viewModel, viewModelType);
        }

        public object GetViewForModel(Type viewModelType)
        {
            var viewModel = _lifetimeScope.Resolve(viewModelType);
            return DoGetViewForModel(viewModel, viewModelType);
        }

        private object DoGetViewForModel(object viewModel, Type viewModelType)
        {
            var viewTypeName = GetViewTypeName(viewModelType);
            // Only the view model's assembly is searched, matching on full type name.
            var viewType = viewModelType.Assembly.GetTypes().FirstOrDefault(it => it.FullName == viewTypeName);
            if (viewType == null)
                throw new Exception("View '" + viewTypeName + "' was not found.");

            // Primitive or string view types yield a TextBlock showing the view model's text
            // instead of a resolved view.
            object view = viewType.IsPrimitive || (viewType == typeof (string))
                              ? new TextBlock() {Text = viewModel.ToString()}
                              : _lifetimeScope.Resolve(viewType);

            if (view is FrameworkElement)
            {
                var frameworkElementView = (FrameworkElement) view;

                RoutedEventHandler onLoaded = null;
                // Unsubscribes itself first, so setup runs once even if Loaded fires again when
                // the element re-enters the visual tree.
                onLoaded = (s, e) =>
                               {
                                   frameworkElementView.Loaded -= onLoaded;
                                   SetupView(viewModel, frameworkElementView);

                                   // Runs even when SetupView returned early for lack of
                                   // InitializeComponent.
                                   if (view is IMvvmView)
                                       ((IMvvmView) view).OnViewSetupComplete();
                               };

                frameworkElementView.Loaded += onLoaded;
            }
            return view;
        }

        private static string GetViewTypeName(Type viewModelType)
        {

            // Example: App.ViewModels.MainViewModel drops "Models" and appends "s" to get
            // App.Views, and trims "Model" to get MainView, giving App.Views.MainView.
            var namespaceName = viewModelType.Namespace.EndsWith("ViewModels")
                                    ? viewModelType.Namespace.Substring(0, viewModelType.Namespace.Length - 6) + "s"
                                    : viewModelType.Namespace;
            var viewModelTypeName = viewModelType.Name.EndsWith("ViewModel")
                                        ? viewModelType.Name.Substring(0, viewModelType.Name.Length - 5)
                                        : viewModelType.Name;
            var viewTypeName = namespaceName + "." + viewModelTypeName;
            return viewTypeName;
        }

        private void SetupView(object viewModel, FrameworkElement view)
        {
            // Set before InitializeComponent, so the view model is already present while the
            // component initializes.
            view.DataContext = viewModel;
            var viewType = view.GetType();
            var initializeComponentMethodInfo = viewType.GetMethod("InitializeComponent", new Type[] { });
            // Without a public parameterless InitializeComponent, the configured bindings are
            // skipped.
            if (initializeComponentMethodInfo == null)
                return;

            initializeComponentMethodInfo.Invoke(view, new object[] {});

            _viewBindingConfiguration.Bindings.ForEach(it => it.SetupView(this, view, viewModel));
        }
    }
}
