using System.Collections.Generic;
using System.Linq;
using Mvvm;
using Rendaro.Standalone.PortAudioStuff;

namespace Rendaro.Standalone.ViewModels
{
    /// <summary>
    /// The audio devices, sample rate and buffer size to choose from, starting at the engine's.
    /// </summary>
    class AudioSettingsViewModel : ViewModelBase
    {
        readonly PortAudioEngine _portAudioEngine;
        readonly SettingsManager _settingsManager;

        void Ctor()
        {
            var devices = PortAudioExtensions.GetDevices().ToList();
            InputDevices = new[] { PortAudioExtensions.NoDevice.name }.Concat(devices.Where(it => it.maxInputChannels > 0).Select(it => it.name)).ToList();
            OutputDevices = new[] { PortAudioExtensions.NoDevice.name }.Concat(devices.Where(it => it.maxOutputChannels > 0).Select(it => it.name)).ToList();
            SelectedInputDevice = _portAudioEngine.InputDevice.name ?? PortAudioExtensions.NoDevice.name;
            SelectedOutputDevice = _portAudioEngine.OutputDevice.name ?? PortAudioExtensions.NoDevice.name;
            SelectedSampleRate = (int)_portAudioEngine.SampleRate;
            SelectedBufferSize = _portAudioEngine.BufferSize;
        }

        public IEnumerable<string> InputDevices { get; private set; }
        public IEnumerable<string> OutputDevices { get; private set; }
        public IEnumerable<int> SampleRates { get { return new[] { 44100, 48000, 88200, 96000 }; } }
        public IEnumerable<uint> BufferSizes { get { return new uint[] { 64, 128, 256, 512, 1024, 2048 }; } }
        public string SelectedInputDevice { get; set; }
        public string SelectedOutputDevice { get; set; }
        public int SelectedSampleRate { get; set; }
        public uint SelectedBufferSize { get; set; }

        public void ApplySettings()
        {
            var settings = new AudioSettings
            {
                SampleRate = SelectedSampleRate,
                BufferSize = SelectedBufferSize,
                InputDeviceName = SelectedInputDevice,
                OutputDeviceName = SelectedOutputDevice
            };
            _portAudioEngine.ReStart(settings.SampleRate, settings.BufferSize, settings.GetInputDevice(), settings.GetOutputDevice());
            _settingsManager.UpdateSettings(settings);
        }
    }
}
