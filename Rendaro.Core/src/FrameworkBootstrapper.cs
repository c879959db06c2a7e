using System.Reflection;
using Autofac;
using Autofac.Features.ResolveAnything;
using NLog;
using Rendaro.AudioMidi;
using Rendaro.Compilation;
using Rendaro.EnsembleLibrary;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Rendaro.Persistence;
using Rendaro.Recording;
using Rendaro.UIRuntime;
using Utils;
using Utils.CtorSubstitution;
using Utils.Messaging;

namespace Rendaro
{
    /// <summary>
    /// Owns the container: every bootstrapper level registers its types in its constructor, then
    /// the most derived one builds the container.
    /// </summary>
    public abstract class FrameworkBootstrapper
    {
        protected FrameworkBootstrapper()
        {
            ContainerBuilder = new ContainerBuilder();
            // Messaging first, so a component's SendMessage works in its Ctor().
            ContainerBuilder.RegisterModule(new MessagingModule());
            ContainerBuilder.RegisterModule(new CtorSubstitutionModule());
            ContainerBuilder.Register(c => LogManager.GetLogger("Rendaro"));

            RegisterAssemblyTypes(typeof(FrameworkBootstrapper).Assembly);

            ContainerBuilder.RegisterType<Env>().SingleInstance();
            ContainerBuilder.RegisterType<Library>().SingleInstance();
            ContainerBuilder.RegisterType<EnsembleSerializer>().AsSelf().As<IEnsembleQueryService>().SingleInstance();
            ContainerBuilder.RegisterType<SettingsManager>().SingleInstance();
            ContainerBuilder.RegisterType<UserLogger>().As<IUserLogger>().SingleInstance();
            ContainerBuilder.RegisterType<RuntimeScope>().SingleInstance();
            ContainerBuilder.RegisterType<Scheduler>().SingleInstance();
            ContainerBuilder.RegisterType<AudioRecorder>().SingleInstance();
            ContainerBuilder.RegisterType<RuntimeInfo>().SingleInstance();
            ContainerBuilder.RegisterType<PatchCompilationInfo>().SingleInstance();
            ContainerBuilder.RegisterType<PersistenceManager>().SingleInstance();

            // One of each per run: RuntimeScope begins a lifetime scope for every context.
            ContainerBuilder.RegisterType<RuntimeContext>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<UiManager>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<PatchManager>().FindConstructorsWith(BindingFlags.NonPublic).InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<VoiceManager>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<TransportRegistrar>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<PatchInfo>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<MidiCallbackManager>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<Note96CallbackController>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<KeyboardCallbackManager>().InstancePerLifetimeScope();
            ContainerBuilder.RegisterType<PatchBuilder>().InstancePerLifetimeScope();
        }

        protected ContainerBuilder ContainerBuilder { get; private set; }

        protected IContainer Container { get; private set; }

        /// <summary>
        /// Registers every class of the assembly as itself, constructors of any visibility
        /// included, made anew for each use unless registered otherwise.
        /// </summary>
        protected void RegisterAssemblyTypes(Assembly assembly)
        {
            // Each type is registered when it is first asked for: the container loads a registered
            // type with its fields, and where WPF is missing, a type holding a WPF object fails to
            // load and takes every type loaded after it that holds it along.
            ContainerBuilder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(type => type.Assembly == assembly)
                .WithRegistrationsAs(it => it.FindConstructorsWith(BindingFlags.Public | BindingFlags.NonPublic)));
        }

        /// <summary>
        /// Called by the most derived bootstrapper once every level has registered.
        /// </summary>
        protected void BuildContainer()
        {
            Container = ContainerBuilder.Build();
            ContainerBuilt();
        }

        protected virtual void ContainerBuilt()
        {
        }
    }
}
