/*
 * Runs Rendaro's core services inside a test container and checks what they produce: prepared
 * patch sources, library and ensemble files, settings, recorded takes, MIDI and plain callbacks,
 * voices, scheduled actions, binding endpoints, user log messages and loaded samples. Most tests
 * build a TestBootstrapper, resolve services from its container, and reach non-public types and
 * members by name through Internals, Call and Get. Some state lives on disk and outlasts a
 * container: library folders come from TestFolders, settings are read back by a second
 * bootstrapper, and takes go to Env's RecordingsPath. Results that arrive later, such as log
 * messages and loaded samples, are awaited with TestFolders.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using NAudio.Wave;
using Rendaro.Builtin;
using Rendaro.Compilation;
using Rendaro.EnsembleLibrary;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Rendaro.Messages;
using Rendaro.Midi;
using Rendaro.Recording;
using Xunit;

namespace Rendaro.Tests
{
    /// <summary>
    /// xUnit makes a new instance of the class for every test, so each test gets a fresh container
    /// and its own library folder.
    /// </summary>
    public class PatchSourceTests
    {
        readonly TestBootstrapper _bootstrapper = new TestBootstrapper();
        readonly string _folder;

        public PatchSourceTests()
        {
            _folder = TestFolders.NewLibraryFolder(_bootstrapper.Resolve<Env>());
        }

        /// <summary>
        /// Creates the folders in the name first, so a nested name such as Lib\\Filter has a place
        /// to go before the serializer writes the patch with an empty UI code.
        /// </summary>
        Ensemble Save(string name, string patchCode)
        {
            var ensemble = new Ensemble(Path.Combine(_folder, name + Library.PatchFileExtension), patchCode, "");
            Directory.CreateDirectory(Path.GetDirectoryName(ensemble.FileName));
            _bootstrapper.Resolve<EnsembleSerializer>().Save(ensemble);
            return ensemble;
        }

        /// <summary>
        /// Autofac supplies a Func&lt;Ensemble, T&gt; factory for any registered T, so this builds
        /// a preparer for the ensemble, runs GeneratePatch, and returns the preparer so its results
        /// can be read by name.
        /// </summary>
        object Prepare(Ensemble ensemble)
        {
            // The delegate type is made at run time because the preparer type is reached only by
            // its name.
            var factoryType = typeof(Func<,>).MakeGenericType(typeof(Ensemble), Internals.CoreType("Rendaro.Compilation.PatchClassPreparer"));
            var preparer = ((Delegate)_bootstrapper.Container.Resolve(factoryType)).DynamicInvoke(ensemble);
            preparer.Call("GeneratePatch");
            return preparer;
        }

        [Fact]
        public void Includes_relative_and_library_rooted_are_prepared_once_each_with_the_directives_applied()
        {
            Save("Osc", "public double Value;");
            Save("Env", "#i Osc\npublic double Level;");
            Save("Lib\\Filter", "public double Cutoff;");
            // Main includes Osc and Env relatively and Filter by a path rooted at the library
            // folder; #u adds a using, #r a reference, and the line after #go is meant for Go.
            var main = Save("Main", "// a patch\n#i Osc\n#i Env\n#i \\" + Path.GetFileName(_folder) + "\\Lib\\Filter\n#u System.Text\n#r MyLib\npublic double A;\n#go\nLog(\"go\");");

            var preparer = Prepare(main);

            var sourceFiles = ((IEnumerable<SourceFile>)preparer.Get("SourceCodeFiles")).ToList();
            Assert.Equal("Main", preparer.Get("RootPatchName"));
            // Osc is listed once even though Main and Env both include it, and the files follow
            // the order in which Main names them.
            Assert.Equal(new[] { "Main", "Osc", "Env", "Filter" }, sourceFiles.Select(it => it.ClassName));
            Assert.Equal(new[] { "MyLib" }, preparer.Get("Imports"));
            var source = File.ReadAllText(sourceFiles.First().TempFileName);
            Assert.Contains("using System.Text;", source);
            // The rooted include becomes a using of Filter's namespace: Root, then each folder
            // with an underscore in front.
            Assert.Contains("using Root._" + Path.GetFileName(_folder) + "._Lib._Filter;", source);
            Assert.Contains("sealed class Main : Patch", source);
            // Every directive line is gone from the code that follows the namespace declaration.
            Assert.DoesNotContain("#", source.Substring(source.IndexOf("namespace")));
            var go = source.Substring(source.IndexOf("public override void Go()"));
            // The statement after #go sits in Go, and the field declared above #go appears only
            // after it in the text.
            Assert.True(go.IndexOf("Log(\"go\");") < go.IndexOf("public double A;"));
        }

        [Fact]
        public void A_missing_include_and_new_statements_are_refused()
        {
            // An include that names no saved patch is saved without complaint and only fails once
            // the patch is prepared.
            var missing = Assert.Throws<Exception>(() => Prepare(Save("Missing", "#i Nowhere\npublic double A;")));
            Assert.Contains("could not be found", missing.Message);

            // #new is recognized and refused with a fixed message rather than passed through as
            // code.
            var statement = Assert.Throws<Exception>(() => Prepare(Save("New", "#new void Foo()\npublic double A;")));
            Assert.Equal("#new statements are not supported yet.", statement.Message);
        }

        [Fact]
        public void Class_and_namespace_names_come_from_the_file_name()
        {
            // The class name is the file name without folder and extension.
            Assert.Equal("Lead", @"C:\Lib\Bass\Lead.rendaro".GetClassName());
            // Each folder below the given root becomes a segment with a leading underscore under
            // Root; Lead-1 turns into _Lead__1.
            Assert.Equal("Root._Bass._Lead__1", @"C:\Lib\Bass\Lead-1.rendaro".GetNameSpace(@"C:\Lib"));
            // A file name with a space is refused with an exception rather than changed into a
            // valid class name.
            Assert.Throws<Exception>(() => @"C:\Lib\My Patch.rendaro".GetClassName());
        }
    }

    public class LibraryTests
    {
        [Fact]
        public void Creating_and_deleting_patches_and_folders_and_the_factory_reset_are_announced()
        {
            var bootstrapper = new TestBootstrapper();
            var probe = bootstrapper.Resolve<MessageProbe>();
            var library = bootstrapper.Resolve<Library>();
            var folder = TestFolders.NewLibraryFolder(bootstrapper.Resolve<Env>());

            library.CreateItem(folder, "Drums");
            library.CreateFolder(folder, "Sub");
            var root = new LibraryFolder(new DirectoryInfo(folder));
            Assert.Equal(new[] { "Drums" }, root.Items.Select(it => it.Name));
            Assert.Equal(new[] { "Sub" }, root.Folders.Select(it => it.Name));

            library.DeleteItem(root.Items.Single().Path);
            // Assert.Throws<Exception> passes only for exactly Exception, not for the
            // InvalidOperationException that Single throws on an empty list, so this expects root
            // to still list Drums and DeleteItem to refuse the file that is gone.
            Assert.Throws<Exception>(() => library.DeleteItem(root.Items.Single().Path));
            library.ResetToFactoryDefaults(true);

            Assert.True(File.Exists(Path.Combine(library.LibraryDirectory, "SineVoice" + Library.PatchFileExtension)));
            // Four announcements: the new item, the new folder, the first delete and the reset;
            // the refused delete sends none.
            Assert.Equal(4, probe.Received.OfType<LibraryChangedMessage>().Count());
        }

        [Fact]
        public void An_ensemble_file_reads_back_as_written()
        {
            var bootstrapper = new TestBootstrapper();
            var serializer = bootstrapper.Resolve<EnsembleSerializer>();
            var fileName = Path.Combine(TestFolders.NewLibraryFolder(bootstrapper.Resolve<Env>()), "Song.rendaro");

            // The patch code holds < and ? so that the round trip shows such characters come back
            // unchanged.
            serializer.Save(new Ensemble(fileName, "public double A = 1 < 2 ? 1 : 0;", "<HWrap />"));
            var read = serializer.GetByFileName(fileName);

            Assert.Equal("public double A = 1 < 2 ? 1 : 0;", read.PatchCode);
            Assert.Equal("<HWrap />", read.UiCode);
            // A file that does not exist gives null from TryGetByFileName, not an exception.
            Assert.Null(serializer.TryGetByFileName(fileName + ".missing"));
        }
    }

    public class SettingsTests
    {
        public class FirstSettings { public string Value { get; set; } }
        public class SecondSettings { public int Number { get; set; } }

        [Fact]
        public void Settings_are_kept_per_type_across_a_restart()
        {
            var bootstrapper = new TestBootstrapper();
            // The library makes the Rendaro folder, as at the program's start.
            bootstrapper.Resolve<Library>();
            var settingsManager = bootstrapper.Resolve<SettingsManager>();
            settingsManager.UpdateSettings(new FirstSettings { Value = "old" });
            settingsManager.UpdateSettings(new SecondSettings { Number = 7 });
            // A second update of the same type replaces the first and leaves the settings of the
            // other type in place.
            settingsManager.UpdateSettings(new FirstSettings { Value = "new" });

            // A new bootstrapper has its own SettingsManager, so both values must come from what
            // the first one stored.
            var restarted = new TestBootstrapper().Resolve<SettingsManager>();

            Assert.Equal("new", restarted.TryGetSettings<FirstSettings>().Value);
            Assert.Equal(7, restarted.TryGetSettings<SecondSettings>().Number);
        }
    }

    public class RecordingTests
    {
        [Fact]
        public void Takes_are_named_by_day_and_count_and_hold_the_interleaved_samples()
        {
            var bootstrapper = new TestBootstrapper();
            var recordings = bootstrapper.Resolve<Env>().RecordingsPath;
            var recorder = bootstrapper.Resolve<AudioRecorder>();
            // The expected names start at 0000, so earlier takes of the day are deleted first.
            foreach (var file in Directory.GetFiles(recordings))
                File.Delete(file);

            // No take has been started yet, so these samples reach no file.
            recorder.Write(new[] { new[] { 1.0 }, new[] { 1.0 } });
            recorder.ReStart();
            // Each inner array is one channel: left 0.5, -0.5 and right 0.25, -0.25.
            recorder.Write(new[] { new[] { 0.5, -0.5 }, new[] { 0.25, -0.25 } });
            // Ends take 0000 and begins 0001, which gets no samples before Stop.
            recorder.ReStart();
            recorder.Stop();
            // After Stop this write goes to no file, so 0001 stays empty.
            recorder.Write(new[] { new[] { 1.0 }, new[] { 1.0 } });

            var day = DateTime.Now.ToString("yyyy-MM-dd_");
            Assert.Equal(new[] { day + "0000.wav", day + "0001.wav" }, Directory.GetFiles(recordings).Select(Path.GetFileName).OrderBy(it => it));
            using (var reader = new WaveFileReader(Path.Combine(recordings, day + "0000.wav")))
            {
                Assert.Equal(2, reader.WaveFormat.Channels);
                var samples = new List<float>();
                float[] frame;
                while ((frame = reader.ReadNextSampleFrame()) != null)
                    samples.AddRange(frame);
                // The file interleaves the channels frame by frame: left 0.5 with right 0.25, then
                // -0.5 with -0.25.
                Assert.Equal(new[] { 0.5f, 0.25f, -0.5f, -0.25f }, samples);
            }
            using (var reader = new WaveFileReader(Path.Combine(recordings, day + "0001.wav")))
                Assert.Equal(0, reader.SampleCount);
        }
    }

    public class CallbackTests
    {
        [Fact]
        public void Midi_callbacks_and_pending_messages_are_dropped_when_the_ensemble_stops()
        {
            var bootstrapper = new TestBootstrapper();
            var manager = bootstrapper.Container.BeginLifetimeScope().Resolve<MidiCallbackManager>();
            var pitches = new List<int>();
            // The controller for note-ons is read by name and its Register and Raise are called
            // through Call.
            var noteOns = manager.Get("NoteOnController");
            noteOns.Call("Register", new Action<NoteOnMessage>(message => pitches.Add(message.Pitch)));

            bootstrapper.Resolve<FakeMidi>().Receive(new NoteOnMessage(0, 62, 100));
            // Stopping the ensemble has to drop the registered callback and the note 62 still
            // waiting for a Raise.
            bootstrapper.Resolve<MessageProbe>().Send(new EnsembleStoppedMessage());
            // With the callbacks dropped, raising 64 straight on the controller reaches nobody.
            noteOns.Call("Raise", new NoteOnMessage(0, 64, 100));
            noteOns.Call("Register", new Action<NoteOnMessage>(message => pitches.Add(message.Pitch)));
            // A callback registered after the stop still gets nothing, which shows note 62 was
            // discarded, not just held back.
            manager.Raise();

            Assert.Empty(pitches);
        }

        [Fact]
        public void A_message_that_arrives_while_callbacks_run_waits_for_the_next_Raise()
        {
            var bootstrapper = new TestBootstrapper();
            var midi = bootstrapper.Resolve<FakeMidi>();
            var manager = bootstrapper.Container.BeginLifetimeScope().Resolve<MidiCallbackManager>();
            var pitches = new List<int>();
            // The note-on callback makes a note-off arrive while the callbacks are running.
            manager.Get("NoteOnController").Call("Register", new Action<NoteOnMessage>(message => midi.Receive(new NoteOffMessage(0, message.Pitch, 0))));
            manager.Get("NoteOffController").Call("Register", new Action<NoteOffMessage>(message => pitches.Add(message.Pitch)));

            midi.Receive(new NoteOnMessage(0, 62, 100));
            // This Raise delivers note 62; the note-off it causes is queued and not delivered in
            // the same Raise.
            manager.Raise();
            Assert.Empty(pitches);
            // The queued note-off goes out on this second Raise.
            manager.Raise();

            Assert.Equal(new[] { 62 }, pitches);
        }

        [Fact]
        public void A_stopped_callback_is_not_called_again()
        {
            var controller = new CallbackController();
            var calls = new List<string>();
            // A callback that takes a CallbackControl can remove itself with Stop; the plain
            // Action form has no such handle.
            controller.Call("Register", new Action<CallbackControl>(control => { calls.Add("once"); control.Stop(); }));
            controller.Call("Register", new Action(() => calls.Add("always")));

            controller.Call("Raise");
            controller.Call("Raise");

            // The first callback stops itself during the first Raise and is skipped in the second,
            // while the other runs both times, in the order they were registered.
            Assert.Equal(new[] { "once", "always", "always" }, calls);
        }

        [Fact]
        public void Voices_run_at_their_rate_at_most_once_a_frame_until_stopped()
        {
            var voiceManager = new TestBootstrapper().Container.BeginLifetimeScope().Resolve(Internals.CoreType("Rendaro.HostObjects.VoiceManager"));
            int slow = 0, fast = 0;
            // With 1000.0 and a rate of 250.0 the voice runs on every fourth ProcessVoices call,
            // so 100 calls give 25.
            var slowVoice = (Voice)Internals.New("Rendaro.HostObjects.Voice", voiceManager, 1000.0, 250.0, new Action<CallbackControl>(c => slow++), true);
            // Not kept in a variable: it is reached only through the manager it was built with.
            // Its rate of 5000.0 is above 1000.0, yet it runs once per call, so 100 calls plus the
            // one after the stop give 101.
            Internals.New("Rendaro.HostObjects.Voice", voiceManager, 1000.0, 5000.0, new Action<CallbackControl>(c => fast++), true);

            for (var i = 0; i < 100; i++)
                voiceManager.Call("ProcessVoices");
            // Stopping removes the slow voice, so the last call runs only the fast one and one
            // voice is left.
            slowVoice.Stop();
            voiceManager.Call("ProcessVoices");

            Assert.Equal(25, slow);
            Assert.Equal(101, fast);
            Assert.Equal(1, voiceManager.Get("VoicesCount"));
        }

    }

    public class SchedulerTests
    {
        /// <summary>
        /// Exposes Patch's protected scheduling and timing helpers to the tests.
        /// </summary>
        class TimedPatch : Patch
        {
            public void Soon(Action action)
            {
                // In these tests the action comes due once the current Pos is set to new
                // Position(1, 0).
                FromNow(0, 1, action);
            }

            public void PlayOn(int device)
            {
                // The test below checks that the note-off scheduled here uses the same device
                // number as the note-on.
                NoteOnOff(60, new Position(0, 1), 0, 100, device);
            }

            public bool AtNote(double note)
            {
                return IsAtNote(note);
            }
        }

        /// <summary>
        /// Every test instance gets this container: TimedPatch is registered, and a RuntimeContext
        /// is made once per lifetime scope with only its PatchInfo filled in.
        /// </summary>
        readonly TestBootstrapper _bootstrapper = new TestBootstrapper(b =>
        {
            b.RegisterType<TimedPatch>();
            // RuntimeContext's other managers hold WPF objects, which Mono cannot load.
            b.Register(c =>
            {
                var context = new RuntimeContext();
                // The PatchInfo property is not public, so it is found with NonPublic binding
                // flags and set to the PatchInfo resolved from the container.
                typeof(RuntimeContext).GetProperty("PatchInfo", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(context, c.Resolve(Internals.CoreType("Rendaro.HostObjects.PatchInfo")));
                return context;
            }).InstancePerLifetimeScope();
        });

        RuntimeScope RuntimeScope
        {
            get { return _bootstrapper.Resolve<RuntimeScope>(); }
        }

        object Scheduler
        {
            get { return _bootstrapper.Container.Resolve(Internals.CoreType("Rendaro.HostObjects.Scheduler")); }
        }

        TimedPatch NewPatch()
        {
            var patch = _bootstrapper.Resolve<TimedPatch>();
            // What Patch.Initialize takes from the run being made; the rest of it needs WPF.
            typeof(Patch).GetField("_patchInfo", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(patch, RuntimeScope.MostFuture.Get("PatchInfo"));
            return patch;
        }

        /// <summary>
        /// Sets a public property of the current run's PatchInfo by name; the tests move the
        /// position and transport state this way.
        /// </summary>
        void SetCurrent(string property, object value)
        {
            var patchInfo = RuntimeScope.Current.Get("PatchInfo");
            patchInfo.GetType().GetProperty(property).SetValue(patchInfo, value);
        }

        [Fact]
        public void A_run_that_replaces_another_drops_its_scheduled_actions_and_keeps_its_own()
        {
            var calls = new List<string>();
            Action<string> run = name => NewPatch().Soon(() => calls.Add(name));

            RuntimeScope.Reset();
            run("replaced");
            // From here MostFuture is a new context, so the next patch schedules into the run that
            // is about to replace the current one.
            RuntimeScope.PrepareFutureContext();
            run("new");
            Scheduler.Call("ProcessScheduling");
            // Applying the future context makes it current and drops the actions of the run it
            // replaces.
            RuntimeScope.ApplyFutureContext();
            SetCurrent("Pos", new Position(1, 0));
            Scheduler.Call("ProcessScheduling");

            // Whichever call fired it, "new" ran once and "replaced" never did.
            Assert.Equal(new[] { "new" }, calls);
        }

        [Fact]
        public void NoteOnOff_ends_the_note_on_the_device_it_began_on()
        {
            RuntimeScope.Reset();
            NewPatch().PlayOn(2);
            SetCurrent("Pos", new Position(1, 0));
            Scheduler.Call("ProcessScheduling");

            // FakeMidi keeps each sent message with its device number, and both the note-on and
            // the note-off went to device 2.
            Assert.Equal(new[] { "NoteOnMessage 2", "NoteOffMessage 2" }, _bootstrapper.Resolve<FakeMidi>().Sent.Select(it => it.GetType().Name + " " + it.DeviceNumber));
        }

        [Fact]
        public void A_note_hits_once_also_in_the_block_that_crosses_a_quarter()
        {
            RuntimeScope.Reset();
            var patch = NewPatch();
            SetCurrent("IsPlaying", true);
            SetCurrent("Ppq", 3.99);
            SetCurrent("NextPpq", 4.01);
            // The block from 3.99 to 4.01 contains the quarter at 4, so IsAtNote(0) is true even
            // though neither end is on it.
            Assert.True(patch.AtNote(0));

            SetCurrent("Ppq", 4.01);
            SetCurrent("NextPpq", 4.03);
            // The next block, 4.01 to 4.03, crosses no quarter, so the same quarter does not hit a
            // second time.
            Assert.False(patch.AtNote(0));
        }
    }

    public class BindingTests
    {
        [Fact]
        public void An_endpoint_bound_to_an_action_has_no_value_to_read()
        {
            var wrappers = Array.CreateInstance(Internals.CoreType("Rendaro.FieldAndPropWrapper"), 1);
            // Wraps one member named Hit of type Action, whose getter returns an Action delegate.
            wrappers.SetValue(Internals.New("Rendaro.FieldAndPropWrapper", "Hit", typeof(Action), false, new Func<int?, object>(i => new Action(() => { })), null), 0);
            var endpoint = (UIRuntime.BackendBindingEndpoint)Internals.New("Rendaro.UIRuntime.BackendBindingEndpoint", wrappers);

            Assert.True(endpoint.IsAction);
            // Because the wrapped member is an Action, the endpoint reports itself as an action,
            // and GetValue gives null instead of the delegate the getter would return.
            Assert.Null(endpoint.GetValue(null));
        }
    }

    public class UserLoggerTests
    {
        [Fact]
        public void Equal_messages_are_suppressed_only_when_asked()
        {
            var logger = new TestBootstrapper().Resolve<IUserLogger>();
            var messages = new List<string>();
            logger.NewLogMessage += messages.Add;

            // With true, a message equal to the one before it is dropped; without it, a repeat is
            // kept. Here x, x (dropped), x (kept), y give x, x, y.
            logger.Log("x", true);
            logger.Log("x", true);
            logger.Log("x");
            logger.Log("y", true);
            // NewLogMessage may fire after Log returns, so the test polls until three messages
            // have come.
            TestFolders.WaitFor(() => messages.Count >= 3);

            Assert.Equal(new[] { "x", "x", "y" }, messages);
        }
    }

    public class SampleTests
    {
        /// <summary>
        /// Writes the 16-bit samples to a new temp WAV file with the given extension and waits
        /// until the loader hands over the buffer.
        /// </summary>
        static SampleBufferInternal Load(WaveFormat format, short[] samples, string extension = ".wav")
        {
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            using (var writer = new WaveFileWriter(fileName, format))
                writer.WriteSamples(samples, 0, samples.Length);
            SampleBufferInternal loaded = null;
            // The object built here is not kept: the loaded buffer comes back through the first
            // callback, and any message goes to the second, which ignores it.
            new SampleBufferInternal(fileName, it => loaded = it, message => { });
            TestFolders.WaitFor(() => loaded != null);
            return loaded;
        }

        [Fact]
        public void A_mono_file_fills_both_channels_and_a_stereo_file_each_its_own()
        {
            // NAudio reads 16-bit samples over a full scale of 32768, so 16384 becomes 0.5 and
            // -16384 becomes -0.5; a mono file copies them to both buffers.
            var mono = Load(new WaveFormat(44100, 16, 1), new short[] { 16384, -16384 });
            Assert.Equal(new[] { 0.5, -0.5 }, mono.Get("Buffer1"));
            Assert.Equal(new[] { 0.5, -0.5 }, mono.Get("Buffer2"));

            // Stereo samples interleave, giving the frames (16384, -16384) and (8192, -8192), so
            // Buffer1 gets 0.5, 0.25 and Buffer2 -0.5, -0.25.
            var stereo = Load(new WaveFormat(44100, 16, 2), new short[] { 16384, -16384, 8192, -8192 });
            Assert.Equal(2, stereo.Channels);
            Assert.Equal(new[] { 0.5, 0.25 }, stereo.Get("Buffer1"));
            Assert.Equal(new[] { -0.5, -0.25 }, stereo.Get("Buffer2"));

            // An upper-case .WAV extension is still loaded as a WAV file.
            var upperCase = Load(new WaveFormat(44100, 16, 1), new short[] { 16384 }, ".WAV");
            Assert.Equal(new[] { 0.5 }, upperCase.Get("Buffer1"));
        }
    }
}
