/*
 * Holds the audio stream settings and resolves the stored device names to PortAudio device info.
 */
using System.Linq;
using PortAudioSharp;
using Rendaro;

namespace Rendaro.Standalone.PortAudioStuff
{
	internal class AudioSettings
	{
		public int SampleRate { get; set; }
		public uint BufferSize { get; set; }
		public string InputDeviceName { get; set; }
		public string OutputDeviceName { get; set; }

		public PortAudio.PaDeviceInfo GetInputDevice()
		{
			return GetDeviceByName(InputDeviceName);
		}		

		public PortAudio.PaDeviceInfo GetOutputDevice()
		{
			return GetDeviceByName(OutputDeviceName);
		}

		private PortAudio.PaDeviceInfo GetDeviceByName(string deviceName)
		{
			// The NoDevice sentinel's name maps straight to the sentinel. Any other name must
			// match an installed device, or First throws InvalidOperationException.
			if (deviceName == PortAudioExtensions.NoDevice.name) return PortAudioExtensions.NoDevice;
			return PortAudioExtensions.GetDevices().First(it => it.name == deviceName);
		}
	}
}
