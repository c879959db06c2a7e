/*
 * Lists the installed MIDI input and output devices, each behind a leading None entry, and tracks
 * the user's choice of each. The selections are then pushed to the DotNetMidi instance and saved
 * by name through the settings manager. Ctor fills both lists before preselecting the devices
 * DotNetMidi currently uses. Preselecting first would push the setters' null fallback onto an
 * empty list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rendaro.Standalone.MidiDotNetStuff;
using MidiDotNet;
using Mvvm;

namespace Rendaro.Standalone.ViewModels
{
    internal class MidiSettingsViewModel : ViewModelBase
    {
        private readonly DotNetMidi _dotNetMidi;

        private readonly SettingsManager _settingsManager;

        private readonly ObservableCollection<MidiDeviceViewModel> _inputDevices = new ObservableCollection<MidiDeviceViewModel>();
        private readonly ObservableCollection<MidiDeviceViewModel> _outputDevices = new ObservableCollection<MidiDeviceViewModel>();
        private MidiDeviceViewModel _selectedInputDevice;
        private MidiDeviceViewModel _selectedOutputDevice;

        /// <summary>
        /// Installed devices are added first and None is inserted afterwards, so None ends up at
        /// index 0 of each list.
        /// </summary>
        private void Ctor()
        {
            InputDevice.InstalledDevices
                       .Select(it => new MidiDeviceViewModel(it))
                       .ForEach(_inputDevices.Add);
            _inputDevices.Insert(0, MidiDeviceViewModel.None); // Add support for using no device for input.
            OutputDevice.InstalledDevices
                        .Select(it => new MidiDeviceViewModel(it))
                        .ForEach(_outputDevices.Add);
            _outputDevices.Insert(0, MidiDeviceViewModel.None); // Add support for using no device for output.

            // When no entry wraps the current device, FirstOrDefault returns null and the setter
            // falls back to None.
            SelectedInputDevice = InputDevices.FirstOrDefault(it => it.Device == _dotNetMidi.InputDevice);
            SelectedOutputDevice = OutputDevices.FirstOrDefault(it => it.Device == _dotNetMidi.OutputDevice);
        }

        public IEnumerable<MidiDeviceViewModel> InputDevices => _inputDevices;
        public IEnumerable<MidiDeviceViewModel> OutputDevices => _outputDevices;

        public MidiDeviceViewModel SelectedInputDevice
        {
            get
            {
                return _selectedInputDevice;
            }
            set
            {
                // A null value falls back to the first entry, which is None once Ctor has filled
                // the list, so the selection does not stay null.
                _selectedInputDevice = value ?? _inputDevices.First();

                OnPropertyChanged(nameof(SelectedInputDevice));
            }
        }

        public MidiDeviceViewModel SelectedOutputDevice
        {
            get
            {
                return _selectedOutputDevice;
            }
            set
            {
                _selectedOutputDevice = value ?? _outputDevices.First();

                OnPropertyChanged(nameof(SelectedOutputDevice));
            }
        }

        public void ApplySettings()
        {
            // Each selected wrapper's Device is cast to the concrete input or output type before
            // it is handed to DotNetMidi.
            _dotNetMidi.SetInputDevice((InputDevice)SelectedInputDevice.Device);
            _dotNetMidi.SetOutputDevice((OutputDevice)SelectedOutputDevice.Device);

            // Update settings.
            _settingsManager.UpdateSettings(new MidiSettings
            {
                InputDeviceName = SelectedInputDevice.DeviceName,
                OutputDeviceName = SelectedOutputDevice.DeviceName
            });
        }
    }
}
