/*
 * Runs Rendaro's audio processing inside a PortAudio stream callback. ReStart tears down any
 * running stream and opens a new one for the given rate, buffer size and devices. Each callback
 * copies interleaved input into per-channel double buffers, calls the base ProcessAudio, then
 * interleaves the per-channel output back to PortAudio. Transport state and tempo change only
 * through the HandleMessage overloads, and the sample position advances only while playing. A lock
 * on the instance keeps a callback from reading the devices while ReStart is still assigning them.
 */
using System;
using Rendaro.AudioMidi;
using Rendaro.Standalone.Messages;
using PortAudioSharp;
using Utils;
using Utils.Messaging;
using Rendaro;

namespace Rendaro.Standalone.PortAudioStuff
{
	internal sealed class PortAudioEngine : AudioEngine, IAudio, IDisposable
	{
		private PortAudioWrapper _portAudioWrapper;

		private double[][] _inBuffers;
		private double[][] _outBuffers;

		private double _sampleRate;
		private double _samplePosition;
		private bool _isTransportPlaying;
		private int _sampleCountInCycle;
	    private double _songTempo = 120.0;

	    /// <summary>
	    /// These values hold only until ReStart supplies the chosen rate and buffer size.
	    /// </summary>
	    public PortAudioEngine()
		{
			_sampleRate = 44100;
			BufferSize = 512;
		}

	   public PortAudio.PaDeviceInfo InputDevice { get; private set; }
	   public PortAudio.PaDeviceInfo OutputDevice { get; private set; }
		public event MessageEventHandler SendMessage;

		/// <summary>
		/// Play and pause each confirm the new state through SendMessage. Go-to-start and tempo
		/// changes send nothing back.
		/// </summary>
		public void HandleMessage(TransportPlayRequestMessage message)
		{
			_isTransportPlaying = true;
			SendMessage(new TransportPlayingMessage());
		}

		public void HandleMessage(TransportPauseRequestMessage message)
		{
		   _isTransportPlaying = false;
		   SendMessage(new TransportPausingMessage());
		}

	   public void HandleMessage(TransportGotoStartRequestMessage message)
	   {
	      _samplePosition = 0;
	   }

	   public void HandleMessage(SongTempoChangeRequestMessage message)
	   {
	      _songTempo = message.Value;
	   }

	   public uint BufferSize { get; private set; }

		public override double SongTempo { get { return _songTempo; } }

		public override double SampleRate {
			get { return _sampleRate; }
		}

		public override double SamplePosition {
			get { return _samplePosition; }
		}

		public override bool IsTransportPlaying {
			get { return _isTransportPlaying; }
		}

		protected override int SampleCountInCycle {
			get { return _sampleCountInCycle; }
		}

		/// <summary>
		/// Each call adds one sample to the position while playing. When paused the position is
		/// kept, so playback resumes where it stopped.
		/// </summary>
		protected override void OnVoicesProcessed()
		{
			if (_isTransportPlaying) {
				_samplePosition += 1;
			}
		}

	   protected override double[] GetOutputChannelSamples(int channel)
	   {
	      return _outBuffers[channel];
	   }

		private unsafe PortAudio.PaStreamCallbackResult AudioCallback(IntPtr audioInputBuffer,
			IntPtr audioOutputBuffer,
			uint blockSize,
		   ref PortAudio.PaStreamCallbackTimeInfo timeInfo,
			PortAudio.PaStreamCallbackFlags statusFlags,
			IntPtr userData)
		{
			// Buffers are rebuilt on every callback, sized to the current devices' channel counts
			// and the block size. The lock makes the callback wait while ReStart is still
			// assigning the devices.
			var inCount = 0;
			_inBuffers = new double[0][];
			var outCount = 0;
			_outBuffers = new double[0][];
         lock (this) {
            inCount = InputDevice.maxInputChannels;
            _inBuffers = new double[inCount][];
            for (var i = 0; i < inCount; i++) {
               _inBuffers[i] = new double[blockSize];
            }
            outCount = OutputDevice.maxOutputChannels;
            _outBuffers = new double[outCount][];
            for (var i = 0; i < outCount; i++) {
               _outBuffers[i] = new double[blockSize];
            }
         }

			// The input comes interleaved as well: sample i of channel c is at index i*inCount+c.
			var inBuffer = (float*)audioInputBuffer.ToPointer();
			// A null input pointer, as with an output-only stream, leaves the newly allocated
			// input buffers at zero, which is silence.
			for (var i = 0; inBuffer != null && i < blockSize; i++) {
				for (var c = 0; c < inCount; c++) {
					_inBuffers[c][i] = inBuffer[i * inCount + c];
				}
			}

			_sampleCountInCycle = (int)blockSize;

			ProcessAudio();

			// Frames are written interleaved. With two output channels and a 512-sample block,
			// sample i of channel o lands at index i*2+o, filling 1024 floats.
			var outBuffer = (float*)audioOutputBuffer.ToPointer();
			var s = 0;
			for (var i = 0; i < blockSize; i++) {
				for (var o = 0; o < outCount; o++) {
					outBuffer[s] = (float)_outBuffers[o][i];
					s += 1;
				}
			}

			return PortAudio.PaStreamCallbackResult.paContinue;
		}

		public void ReStart(int sampleRate, uint bufferSize, PortAudio.PaDeviceInfo inputDevice, PortAudio.PaDeviceInfo outputDevice)
		{
			DisposePortAudio();

			Action setRestartedSettings = () =>
			{
				_sampleRate = sampleRate;
				BufferSize = bufferSize;
				InputDevice = inputDevice;
				OutputDevice = outputDevice;
			};

			// When both input and output are NoDevice, no stream is opened and only the settings
			// are stored, so no callback runs.
			if (inputDevice.Equals(PortAudioExtensions.NoDevice) && outputDevice.Equals(PortAudioExtensions.NoDevice)) {
				setRestartedSettings();
				return;
			}

		   PortAudioWrapper wrapper;
         // The settings are assigned inside the same lock the callback takes. A callback that
         // fires right after Start therefore waits until InputDevice and OutputDevice hold the new
         // devices.
         lock (this) {
            wrapper = new PortAudioWrapper(sampleRate, bufferSize, inputDevice, outputDevice, AudioCallback);
            wrapper.Start();
            setRestartedSettings();
            _portAudioWrapper = wrapper;
         }
		}

	   /// <summary>
	   /// Reads the sample at CurrentCycle from the input buffer. Channels beyond the input
	   /// device's count read as 0, and SetChannelValue drops writes to channels beyond the output
	   /// count.
	   /// </summary>
	   public double GetChannelValue(int channel)
		{
			if (_inBuffers.Length <= channel) return 0;
			return _inBuffers[channel][CurrentCycle];
		}

		public void SetChannelValue(int channel, double value)
		{
			if (_outBuffers.Length <= channel) return;
			_outBuffers[channel][CurrentCycle] = value;
		}

		public void Dispose()
		{
			DisposePortAudio();
		}

		/// <summary>
		/// Stops the stream before disposing it, then clears the field so a second call does
		/// nothing.
		/// </summary>
		private void DisposePortAudio()
		{
			if (_portAudioWrapper == null) return;

			_portAudioWrapper.Stop();
			_portAudioWrapper.Dispose();
			_portAudioWrapper = null;
		}
	}
}
