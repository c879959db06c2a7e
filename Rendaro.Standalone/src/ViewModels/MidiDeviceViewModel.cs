using MidiDotNet;

namespace Rendaro.Standalone.ViewModels
{
    /// <summary>
    /// A MIDI device to choose, or None for no device.
    /// </summary>
    class MidiDeviceViewModel
    {
        public static readonly MidiDeviceViewModel None = new MidiDeviceViewModel(null);

        public MidiDeviceViewModel(DeviceBase device)
        {
            Device = device;
        }

        public DeviceBase Device { get; private set; }

        public string DeviceName
        {
            get { return Device == null ? "None" : Device.Name; }
        }
    }
}
