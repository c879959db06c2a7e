/*
 * Shared scaffolding for the tests. TestBootstrapper composes the framework with fakes for audio
 * information, MIDI, dialogs and the ensemble runner, points Env at a temporary folder, and lets a
 * test add registrations before the container is built. FakeDialogManager answers each dialog the
 * moment it is shown, from its Answer and Input fields, and records the messages. MessageProbe
 * both records and sends messages, TestFolders supplies folders and polling, and Internals calls
 * members of the core assembly by reflection. Tests run one at a time because they share one
 * folder and one MIDI device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Autofac;
using Rendaro.AudioMidi;
using Rendaro.Midi;
using Utils.DialogManagement;
using Utils.Messaging;
using Xunit;

// The tests share one Rendaro folder and one loopback MIDI device.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendaro.Tests
{
    /// <summary>
    /// The framework's composition with the given registrations and the stand-ins for what the
    /// host program supplies.
    /// </summary>
    class TestBootstrapper : FrameworkBootstrapper
    {
        /// <summary>
        /// The order sets who wins: the program's types are registered first, then the fakes, then
        /// the test's own registrations. Autofac uses the last registration of a service, so a test
        /// can replace a fake and a fake replaces the program's type. The container is built last,
        /// so nothing may be registered after that.
        /// </summary>
        public TestBootstrapper(Action<ContainerBuilder> register = null, Type programType = null)
        {
            if (programType != null)
                RegisterAssemblyTypes(programType.Assembly);
            // Env puts the Rendaro folder in the user's documents: the tests keep theirs apart.
            ContainerBuilder.Register(c => TestFolders.TemporaryEnv()).SingleInstance();
            ContainerBuilder.RegisterType<FakeAudioInfo>().As<IAudioInfo>().SingleInstance();
            ContainerBuilder.RegisterType<FakeMidi>().AsSelf().As<IMidi>().SingleInstance();
            ContainerBuilder.RegisterType<FakeDialogManager>().AsSelf().As<IDialogManager>().SingleInstance();
            ContainerBuilder.RegisterType<FakeEnsembleRunner>().As<IEnsembleRunner>().SingleInstance();
            ContainerBuilder.RegisterType<MessageProbe>().SingleInstance();
            if (register != null)
                register(ContainerBuilder);
            BuildContainer();
        }

        /// <summary>
        /// Makes the base class's container reachable from the tests, for example to begin a child
        /// lifetime scope.
        /// </summary>
        public new IContainer Container
        {
            get { return base.Container; }
        }

        public T Resolve<T>()
        {
            return Container.Resolve<T>();
        }
    }

    class FakeAudioInfo : IAudioInfo
    {
        /// <summary>
        /// Fixed values: a tempo of 120, a rate of 44100, position 0 and a stopped transport.
        /// </summary>
        public double SongTempo { get { return 120; } }
        public double SampleRate { get { return 44100; } }
        public double SamplePosition { get { return 0; } }
        public bool IsTransportPlaying { get { return false; } }
    }

    class FakeMidi : MidiBase
    {
        public readonly List<MidiMessage> Sent = new List<MidiMessage>();

        public override event Action<MidiMessage> OnMessage;

        public override void SendMidiMessage(MidiMessage message)
        {
            Sent.Add(message);
            // Records each message, then lets the base class handle it as usual.
            base.SendMidiMessage(message);
        }

        public void Receive(MidiMessage message)
        {
            OnMessage(message);
        }
    }

    class FakeEnsembleRunner : IEnsembleRunner
    {
        public void Run(string fileName, Lazy<IEnumerable<Persistence.PatchDto>> pendingRestoreInfo = null) { }
        public void Stop() { }
        public void ReportRuntimeError(Exception exception) { }
    }

    /// <summary>
    /// Answers every dialog at once with the button in Answer, and the input in Input.
    /// </summary>
    class FakeDialogManager : IDialogManager
    {
        /// <summary>
        /// Yes by default, so confirmation dialogs go ahead unless a test sets another answer.
        /// </summary>
        public string Answer = "Yes";
        public string Input;
        public readonly List<string> Messages = new List<string>();

        public IMessageDialog CreateMessageDialog(string message, DialogMode mode)
        {
            return CreateMessageDialog(message, null, mode);
        }

        public IMessageDialog CreateMessageDialog(string message, string title, DialogMode mode)
        {
            return new Dialog(this) { Message = message };
        }

        public IInputDialog CreateInputDialog(string title, DialogMode mode)
        {
            return new Dialog(this) { Message = title };
        }

        class Dialog : IInputDialog
        {
            readonly FakeDialogManager _manager;
            public Dialog(FakeDialogManager manager) { _manager = manager; }
            public string Message { get; set; }
            /// <summary>
            /// Read from the manager at the moment it is asked for, so a change to Input also
            /// applies to dialogs made before it.
            /// </summary>
            public string Value { get { return _manager.Input; } }
            public Action Ok { get; set; }
            public Action Yes { get; set; }
            public Action No { get; set; }
            public string YesText { get; set; }
            public string NoText { get; set; }

            public void Show()
            {
                _manager.Messages.Add(Message);
                // "Yes" picks Yes, "No" picks No and any other answer picks Ok; an action that is
                // null is skipped, so a dialog without that button only records its message.
                var action = _manager.Answer == "Yes" ? Yes : _manager.Answer == "No" ? No : Ok;
                if (action != null)
                    action();
            }
        }
    }

    /// <summary>
    /// Receives every message, and sends what a test gives it.
    /// </summary>
    class MessageProbe
    {
        /// <summary>
        /// Holds every message the probe handled, including those it sent itself.
        /// </summary>
        public readonly List<object> Received = new List<object>();

        /// <summary>
        /// The framework is expected to subscribe to this event; Send invokes it directly.
        /// </summary>
        public event MessageEventHandler SendMessage;

        public void HandleMessage(object message)
        {
            Received.Add(message);
        }

        public void Send(object message)
        {
            SendMessage(message);
        }
    }

    static class TestFolders
    {
        /// <summary>
        /// Env's folders, moved into the temporary folder's Rendaro.Tests.
        /// </summary>
        public static Env TemporaryEnv()
        {
            var env = new Env();
            var root = Path.Combine(Path.GetTempPath(), "Rendaro.Tests");
            // RootPath becomes <temp>/Rendaro.Tests, and each other path keeps only its last
            // segment under that root, so a default ending in a folder X becomes
            // <temp>/Rendaro.Tests/X.
            foreach (var property in typeof(Env).GetProperties())
                property.SetValue(env, property.Name == "RootPath" ? root : Path.Combine(root, Path.GetFileName((string)property.GetValue(env))));
            return env;
        }

        /// <summary>
        /// A new, empty folder inside the library.
        /// </summary>
        public static string NewLibraryFolder(Env env)
        {
            // A GUID-named folder, so tests sharing one library never see each other's items.
            var folder = Path.Combine(env.PatchPath, "Test" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls at most 200 times, 10 ms apart, for about two seconds; on timeout it returns
            // quietly and leaves the failure to the assertion that follows.
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(10);
        }
    }
}

namespace Rendaro.Tests
{
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Reaches Rendaro.Core's internal members by reflection: under Mono, an InternalsVisibleTo
    /// beside Rendaro.Core's WPF ThemeInfo attribute aborts the runtime.
    /// </summary>
    static class Internals
    {
        /// <summary>
        /// Covers instance and static members, public and non-public alike.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static Type CoreType(string name)
        {
            // With throwOnError set, a misspelled type name throws instead of returning null.
            return typeof(FrameworkBootstrapper).Assembly.GetType(name, true);
        }

        public static object New(string typeName, params object[] args)
        {
            // The binding flags let Activator reach non-public constructors too.
            return Activator.CreateInstance(CoreType(typeName), Members, null, args, null);
        }

        public static object Call(this object target, string method, params object[] args)
        {
            return CallOn(target.GetType(), target, method, args);
        }

        public static object CallStatic(string typeName, string method, params object[] args)
        {
            return CallOn(CoreType(typeName), null, method, args);
        }

        public static object Get(this object target, string property)
        {
            return target.GetType().GetProperty(property, Members).GetValue(target, null);
        }

        static object CallOn(Type type, object target, string method, object[] args)
        {
            // An overload matches on name, parameter count, and each argument being an instance of
            // its parameter type, with null fitting any type; the first match in reflection order
            // is taken, and First throws when none matches.
            var candidates = type.GetMethods(Members).Where(it => it.Name == method && it.GetParameters().Length == args.Length);
            var match = candidates.First(it => it.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
            try
            {
                return match.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the exception raised inside the invoked method with its own stack
                // trace, so tests see its real type rather than TargetInvocationException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
