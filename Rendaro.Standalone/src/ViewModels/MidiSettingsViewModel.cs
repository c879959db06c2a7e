/*
 * Lists the installed MIDI input and output devices, each with a None entry in front, and
 * preselects the devices the DotNetMidi instance currently uses. ApplySettings sends the chosen
 * devices to DotNetMidi and saves their names through the settings manager.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Rendaro.Standalone.MidiDotNetStuff;
using MidiDotNet;
using Mvvm;

namespace Rendaro.Standalone.ViewModels
{
    class MidiSettingsViewModel : ViewModelBase
    {
        readonly ObservableCollection<MidiDeviceViewModel> _inputDevices = new ObservableCollection<MidiDeviceViewModel>();
        readonly ObservableCollection<MidiDeviceViewModel> _outputDevices = new ObservableCollection<MidiDeviceViewModel>();
        readonly DotNetMidi _dotNetMidi;
        readonly SettingsManager _settingsManager;
        private MidiDeviceViewModel _selectedInputDevice;
        private MidiDeviceViewModel _selectedOutputDevice;

        /// <summary>
        /// Each list gets None at index 0, and the selection setters rely on that position.
        /// </summary>
        void Ctor()
        {
            // The installed devices are wrapped first and None is inserted afterwards. For two
            // inputs the list becomes None, device A, device B.
            InputDevice.InstalledDevices.Select(it => new MidiDeviceViewModel(it)).ForEach(_inputDevices.Add);
            _inputDevices.Insert(0, MidiDeviceViewModel.None);
            OutputDevice.InstalledDevices.Select(it => new MidiDeviceViewModel(it)).ForEach(_outputDevices.Add);
            _outputDevices.Insert(0, MidiDeviceViewModel.None);
            // Each current device is matched by reference. If nothing matches, FirstOrDefault
            // gives null, and the setter then selects None.
            SelectedInputDevice = InputDevices.FirstOrDefault(it => it.Device == _dotNetMidi.InputDevice);
            SelectedOutputDevice = OutputDevices.FirstOrDefault(it => it.Device == _dotNetMidi.OutputDevice);
        }

        public System.Collections.Generic.IEnumerable<MidiDeviceViewModel> InputDevices
        {
            get { return _inputDevices; }
        }

        public System.Collections.Generic.IEnumerable<MidiDeviceViewModel> OutputDevices
        {
            get { return _outputDevices; }
        }

        public MidiDeviceViewModel SelectedInputDevice
        {
            get { return _selectedInputDevice; }
            set
            {
                // A null value falls back to the first entry, which the constructor makes None. As
                // a result the selection is never null after construction.
                _selectedInputDevice = value ?? _inputDevices.First();
                OnPropertyChanged("SelectedInputDevice");
            }
        }

        public MidiDeviceViewModel SelectedOutputDevice
        {
            get { return _selectedOutputDevice; }
            set
            {
                _selectedOutputDevice = value ?? _outputDevices.First();
                OnPropertyChanged("SelectedOutputDevice");
            }
        }

        public void ApplySettings()
        {
            // The selected devices are applied to DotNetMidi first. If either call throws, the
            // settings are not saved.
            _dotNetMidi.SetInputDevice((InputDevice)SelectedInputDevice.Device);
            _dotNetMidi.SetOutputDevice((OutputDevice)SelectedOutputDevice.Device);

            // Only the device names are stored, not the device objects.
            _settingsManager.UpdateSettings(new PortAudioStuff.MidiSettings
            {
                InputDeviceName = SelectedInputDevice.DeviceName,
                OutputDeviceName = SelectedOutputDevice.DeviceName
            });
        }
    }
}
