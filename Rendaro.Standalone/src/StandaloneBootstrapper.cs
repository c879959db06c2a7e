using System;
using System.Windows;
using Autofac;
using Mvvm;
using NLog;
using Rendaro.AudioMidi;
using Rendaro.Frontend;
using Rendaro.Recording;
using Rendaro.Standalone.MidiDotNetStuff;
using Rendaro.Standalone.PortAudioStuff;
using Rendaro.Standalone.ViewModels;

namespace Rendaro.Standalone
{
    /// <summary>
    /// Composes the program: the shell with PortAudio as its audio engine and midi-dot-net as its
    /// MIDI device.
    /// </summary>
    class StandaloneBootstrapper : FrontendBootstrapper
    {
        public StandaloneBootstrapper(App app)
        {
            RegisterAssemblyTypes(typeof(StandaloneBootstrapper).Assembly);
            ContainerBuilder.RegisterType<PortAudioEngine>().AsSelf().As<AudioEngine>().As<IAudio>().As<IAudioInfo>().SingleInstance();
            ContainerBuilder.RegisterType<DotNetMidi>().AsSelf().As<IMidi>().SingleInstance();
            BuildContainer();

            Container.Resolve<RuntimeScope>().Reset();
            ApplyAudioSettings();
            ApplyMidiSettings();

            var viewFactory = Container.Resolve<ViewFactory>();
            Container.Resolve<MenuItemRegistrar>().RegisterItem(() => (UIElement)viewFactory.GetViewForModel(typeof(HostControlsViewModel)));

            var mainWindow = Container.Resolve<MainWindow>();
            app.MainWindow = mainWindow;
            mainWindow.Show();
            InitializeLibrary();

            app.Exit += (s, e) =>
            {
                Container.Resolve<PortAudioEngine>().Dispose();
                // Closing the take writes its sizes into the WAV header.
                Container.Resolve<AudioRecorder>().Dispose();
                Container.Resolve<DotNetMidi>().Dispose();
            };
        }

        /// <summary>
        /// Without saved settings the default devices play. A failure leaves the engine without
        /// devices, to be chosen in the settings.
        /// </summary>
        private void ApplyAudioSettings()
        {
            var engine = Container.Resolve<PortAudioEngine>();
            var settings = Container.Resolve<SettingsManager>().TryGetSettings<AudioSettings>();
            try
            {
                if (settings != null)
                    engine.ReStart(settings.SampleRate, settings.BufferSize, settings.GetInputDevice(), settings.GetOutputDevice());
                else
                    engine.ReStart((int)engine.SampleRate, engine.BufferSize, PortAudioExtensions.GetDefaultInputDevice(), PortAudioExtensions.GetDefaultOutputDevice());
            }
            catch (Exception e)
            {
                Container.Resolve<Logger>().ErrorException("Could not start the audio engine.", e);
            }
        }

        private void ApplyMidiSettings()
        {
            var midi = Container.Resolve<DotNetMidi>();
            var settings = Container.Resolve<SettingsManager>().TryGetSettings<MidiSettings>();
            if (settings == null)
            {
                midi.UseDefaults();
                return;
            }
            midi.SetInputDevice(settings.GetInputDevice());
            midi.SetOutputDevice(settings.GetOutputDevice());
        }
    }
}
