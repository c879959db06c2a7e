/*
 * Configures the Autofac container for the frontend. It registers every type in this assembly, a
 * view binding for the editor text, and explicit lifetimes for workflows, views, view models and
 * services. Most are single instances shared across the application; the live view and its view
 * model get a new instance per resolve. After the build the log cache is resolved eagerly, and a
 * subclass calls InitializeLibrary to offer a default library when none exists.
 */
using Rendaro.Frontend.Controls;
using Rendaro.OnlineDebugging.ViewModels;
using Rendaro.Frontend.ViewModels;
using Rendaro.Frontend.Views;
using Autofac;
using Mvvm;
using Mvvm.Bindings;
using Utils;
using Utils.DialogManagement;

namespace Rendaro.Frontend
{
    public abstract class FrontendBootstrapper : FrameworkBootstrapper
    {
        protected FrontendBootstrapper()
        {
            RegisterAssemblyTypes(typeof(FrontendBootstrapper).Assembly);

            ContainerBuilder.RegisterViewBindings(new ViewBinding[] { new SimplePropertyToViewBinding<AvalonEditor>(AvalonEditor.TextProperty) });
            
			ContainerBuilder.RegisterType<EnsembleAdministrationWorkflows>().AsSelf().SingleInstance();
			// ExternallyOwned means the container will not dispose the runner when it is itself
			// disposed.
			ContainerBuilder.RegisterType<EnsembleRunnerWorkflow>().As<IEnsembleRunner>().ExternallyOwned().SingleInstance();
			ContainerBuilder.RegisterType<DialogManager>().As<IDialogManager>().SingleInstance();
			
			// RendaroControl has a non-public constructor, so Autofac has to be told to search
			// non-public constructors.
			ContainerBuilder.RegisterType<RendaroControl>().FindConstructorsWith(System.Reflection.BindingFlags.NonPublic).As<IDialogHost>().AsSelf().SingleInstance();
			// The dispatcher is taken from the single RendaroControl, so resolving it also
			// resolves that control.
			ContainerBuilder.Register(c => c.Resolve<RendaroControl>().Dispatcher);
			ContainerBuilder.RegisterType<ObjectInspectorViewModel>().SingleInstance();

            ContainerBuilder.RegisterType<CodeEditorViewModel>().SingleInstance();
            ContainerBuilder.RegisterType<CodeEditorView>().SingleInstance();

            ContainerBuilder.RegisterType<LogViewModel>().SingleInstance();
            ContainerBuilder.RegisterType<LogView>().SingleInstance();
            ContainerBuilder.RegisterType<LogMessageCache>().SingleInstance();

            // Instance per dependency: each resolve yields a new live view and view model.
            ContainerBuilder.RegisterType<LiveViewModel>().InstancePerDependency();
            ContainerBuilder.RegisterType<LiveView>().InstancePerDependency();
            ContainerBuilder.RegisterType<EnsembleBrowserNew.ViewModels.BrowserViewModel>().AsSelf().SingleInstance();

            ContainerBuilder.RegisterType<MenuItemRegistrar>().AsSelf().SingleInstance();

            ContainerBuilder.RegisterType<DocumentManager>().AsSelf().As<IDocumentManager>().SingleInstance();
            ContainerBuilder.RegisterType<Frontend.EnsembleBrowserNew.ItemSelectionArbiter>().AsSelf().SingleInstance();
        }

        protected override void ContainerBuilt()
        {
            // Forces the single cache instance to be created right after the build rather than on
            // first use by a view.
            Container.Resolve<LogMessageCache>();
        }

        protected void InitializeLibrary()
        {
            Container.Resolve<LibraryFactoryResetWorkflow>().ResetToFactoryDefaultsIfEmpty();
        }
    }
}
