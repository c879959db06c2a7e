/*
 * Holds MIDI device names and resolves them to installed devices. It yields null when no device
 * has the stored name, which DotNetMidi's setters treat as no device.
 */
using System.Linq;
using MidiDotNet;

namespace Rendaro.Standalone.PortAudioStuff
{
	internal class MidiSettings
	{
		public string InputDeviceName { get; set; }
		public string OutputDeviceName { get; set; }

		public InputDevice GetInputDevice()
		{
			return InputDevice.InstalledDevices.FirstOrDefault(it => it.Name == InputDeviceName);
		}

		public OutputDevice GetOutputDevice()
		{
			return OutputDevice.InstalledDevices.FirstOrDefault(it => it.Name == OutputDeviceName);	
		}		
	}
}
