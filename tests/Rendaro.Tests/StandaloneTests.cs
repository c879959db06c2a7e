/*
 * Runs the standalone host's parts against the real PortAudio engine and DotNetMidi, registered as
 * StandaloneBootstrapper registers them. The tests cover MIDI delivery over the loopback device,
 * the MIDI settings dialog, the transport and recording controls, and looking up audio devices by
 * name. xUnit creates a new instance of the class for each test, so each test gets its own
 * container. Dispose then releases that container's MIDI device so the next test can open it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Rendaro.AudioMidi;
using Rendaro.Midi;
using Rendaro.Recording;
using Rendaro.Standalone;
using Rendaro.Standalone.Messages;
using Rendaro.Standalone.MidiDotNetStuff;
using Rendaro.Standalone.PortAudioStuff;
using Rendaro.Standalone.ViewModels;
using Xunit;

namespace Rendaro.Tests
{
    public class StandaloneTests : IDisposable
    {
        /// <summary>
        /// The audio engine and MIDI device as StandaloneBootstrapper registers them.
        /// </summary>
        readonly TestBootstrapper _bootstrapper = new TestBootstrapper(b =>
        {
            // The one engine serves every audio service; because this comes after
            // TestBootstrapper's fakes, it replaces FakeAudioInfo as IAudioInfo.
            b.RegisterType<PortAudioEngine>().AsSelf().As<AudioEngine>().As<IAudio>().As<IAudioInfo>().SingleInstance();
            b.RegisterType<DotNetMidi>().AsSelf().As<IMidi>().SingleInstance();
        }, typeof(StandaloneBootstrapper));

        public void Dispose()
        {
            // Frees the shared MIDI device so that the next test's own instance can open it.
            _bootstrapper.Resolve<DotNetMidi>().Dispose();
        }

        [Fact]
        public void Notes_sent_on_the_loopback_device_reach_the_callbacks_after_Raise_and_ClearAllNoteOns_ends_them()
        {
            var midi = _bootstrapper.Resolve<DotNetMidi>();
            midi.UseDefaults();
            // The callback manager comes from a child lifetime scope, and its internal controllers
            // are reached through the reflection helpers in Internals.
            var manager = _bootstrapper.Container.BeginLifetimeScope().Resolve<MidiCallbackManager>();
            var received = new List<string>();
            manager.Get("NoteOnController").Call("Register", new Action<NoteOnMessage>(it => received.Add("on " + (int)it.Channel + " " + it.Pitch + " " + it.Velocity)));
            manager.Get("NoteOffController").Call("Register", new Action<NoteOffMessage>(it => received.Add("off " + (int)it.Channel + " " + it.Pitch)));

            midi.SendMidiMessage(new NoteOnMessage(1, 60, 100));
            midi.SendMidiMessage(new NoteOnMessage(2, 64, 90));
            // Callbacks are expected to run only on Raise, so sent notes wait until then.
            Assert.Empty(received);
            manager.Raise();
            Assert.Equal(new[] { "on 1 60 100", "on 2 64 90" }, received);

            // Clearing is expected to end each held note, and the note-offs reach the callbacks at
            // the next Raise in the order the notes were sent.
            midi.ClearAllNoteOns();
            manager.Raise();
            Assert.Equal(new[] { "on 1 60 100", "on 2 64 90", "off 1 60", "off 2 64" }, received);
        }

        [Fact]
        public void The_midi_settings_list_None_first_select_the_current_device_and_save_the_choice_by_name()
        {
            var midi = _bootstrapper.Resolve<DotNetMidi>();
            midi.UseDefaults();
            var settings = _bootstrapper.Resolve<MidiSettingsViewModel>();

            // "None" is expected first, ahead of the loopback device.
            Assert.Equal(new[] { "None", "Rendaro Loopback" }, settings.InputDevices.Select(it => it.DeviceName));
            Assert.Same(midi.InputDevice, settings.SelectedInputDevice.Device);
            settings.SelectedInputDevice = settings.InputDevices.First();
            settings.ApplySettings();

            Assert.Null(midi.InputDevice);
            // A new bootstrapper shares the same temporary Env folders, so what it reads shows the
            // settings that were saved rather than those held by this container.
            var saved = new TestBootstrapper().Resolve<SettingsManager>().TryGetSettings<MidiSettings>();
            Assert.Equal("None", saved.InputDeviceName);
            Assert.Null(saved.GetInputDevice());
            // Only the input device changed, so the saved output device is expected to still
            // resolve to the current one.
            Assert.Same(midi.OutputDevice, saved.GetOutputDevice());
        }

        [Fact]
        public void The_host_controls_move_the_transport_which_announces_it_and_start_and_stop_recording()
        {
            var probe = _bootstrapper.Resolve<MessageProbe>();
            var engine = _bootstrapper.Resolve<PortAudioEngine>();
            var hostControls = _bootstrapper.Resolve<HostControlsViewModel>();
            var recorder = _bootstrapper.Resolve<AudioRecorder>();

            // Play and Pause are expected to switch the engine's transport and announce each
            // change; each press of Record is expected to toggle writing.
            hostControls.Play();
            Assert.True(engine.IsTransportPlaying);
            Assert.IsType<TransportPlayingMessage>(probe.Received.Last());
            hostControls.Pause();
            Assert.False(engine.IsTransportPlaying);
            Assert.IsType<TransportPausingMessage>(probe.Received.Last());

            hostControls.Record();
            Assert.True(recorder.IsWriting);
            hostControls.Record();
            Assert.False(recorder.IsWriting);
        }

        [Fact]
        public void Audio_devices_are_found_by_name_and_NoDevice_on_both_sides_opens_no_stream()
        {
            // NoDevice is expected to be found by its own name, and an unknown name to throw.
            Assert.Equal(PortAudioExtensions.NoDevice, new AudioSettings { InputDeviceName = PortAudioExtensions.NoDevice.name }.GetInputDevice());
            Assert.Throws<InvalidOperationException>(() => new AudioSettings { OutputDeviceName = "No such device" }.GetOutputDevice());

            var engine = _bootstrapper.Resolve<PortAudioEngine>();
            // With NoDevice for both input and output, the sample rate and buffer size are
            // expected to be stored while the private PortAudio wrapper stays null, so no stream
            // is opened.
            engine.ReStart(48000, 256, PortAudioExtensions.NoDevice, PortAudioExtensions.NoDevice);

            Assert.Equal(48000, engine.SampleRate);
            Assert.Equal(256u, engine.BufferSize);
            Assert.Equal(PortAudioExtensions.NoDevice, engine.OutputDevice);
            Assert.Null(typeof(PortAudioEngine).GetField("_portAudioWrapper", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine));
        }
    }
}
