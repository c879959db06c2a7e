using System;
using System.Collections.Generic;
using System.Linq;
using PortAudioSharp;

namespace Rendaro.Standalone.PortAudioStuff
{
	/// <summary>
	/// One PortAudio stream of interleaved float samples, with all channels of its devices.
	/// </summary>
	internal sealed class PortAudioWrapper : IDisposable
	{
		// Held here, so the collector leaves the delegate alive while PortAudio calls it.
		readonly PortAudio.PaStreamCallbackDelegate _callback;
		IntPtr _stream;

		public PortAudioWrapper(int sampleRate, uint bufferSize, PortAudio.PaDeviceInfo inputDevice, PortAudio.PaDeviceInfo outputDevice, PortAudio.PaStreamCallbackDelegate callback)
		{
			_callback = callback;
			PortAudio.Check(PortAudio.Pa_Initialize());
			try
			{
				var devices = PortAudioExtensions.GetDevices().ToList();
				PortAudio.Check(PortAudio.Pa_OpenStream(out _stream,
					GetParameters(devices, inputDevice, inputDevice.maxInputChannels, inputDevice.defaultLowInputLatency),
					GetParameters(devices, outputDevice, outputDevice.maxOutputChannels, outputDevice.defaultLowOutputLatency),
					sampleRate, bufferSize, 0, _callback, IntPtr.Zero));
			}
			catch
			{
				PortAudio.Pa_Terminate();
				throw;
			}
		}

		public void Start()
		{
			PortAudio.Check(PortAudio.Pa_StartStream(_stream));
		}

		public void Stop()
		{
			PortAudio.Check(PortAudio.Pa_StopStream(_stream));
		}

		public void Dispose()
		{
			if (_stream == IntPtr.Zero)
				return;
			PortAudio.Pa_CloseStream(_stream);
			_stream = IntPtr.Zero;
			PortAudio.Pa_Terminate();
		}

		/// <summary>
		/// No parameters for NoDevice, so that direction stays closed.
		/// </summary>
		static PortAudio.PaStreamParameters[] GetParameters(List<PortAudio.PaDeviceInfo> devices, PortAudio.PaDeviceInfo device, int channelCount, double latency)
		{
			var index = devices.FindIndex(it => it.name == device.name);
			if (index < 0 || channelCount == 0)
				return null;
			return new[]
			{
				new PortAudio.PaStreamParameters { device = index, channelCount = channelCount, sampleFormat = PortAudio.paFloat32, suggestedLatency = latency }
			};
		}
	}

	internal static class PortAudioExtensions
	{
		/// <summary>
		/// Stands for no device: a side set to it is not opened.
		/// </summary>
		public static readonly PortAudio.PaDeviceInfo NoDevice = new PortAudio.PaDeviceInfo { name = "No device" };

		public static IEnumerable<PortAudio.PaDeviceInfo> GetDevices()
		{
			return Query(() => Enumerable.Range(0, PortAudio.Check(PortAudio.Pa_GetDeviceCount())).Select(PortAudio.GetDeviceInfo).ToList());
		}

		public static PortAudio.PaDeviceInfo GetDefaultInputDevice()
		{
			return Query(() => GetDevice(PortAudio.Pa_GetDefaultInputDevice()));
		}

		public static PortAudio.PaDeviceInfo GetDefaultOutputDevice()
		{
			return Query(() => GetDevice(PortAudio.Pa_GetDefaultOutputDevice()));
		}

		static PortAudio.PaDeviceInfo GetDevice(int index)
		{
			return index == PortAudio.paNoDevice ? NoDevice : PortAudio.GetDeviceInfo(index);
		}

		/// <summary>
		/// PortAudio answers only while initialized; the device infos are copied before it is left.
		/// </summary>
		static T Query<T>(Func<T> query)
		{
			PortAudio.Check(PortAudio.Pa_Initialize());
			try
			{
				return query();
			}
			finally
			{
				PortAudio.Pa_Terminate();
			}
		}
	}
}
