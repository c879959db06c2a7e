/*
 * Loads a 16-bit mono or stereo WAV or MP3 file on a background thread into two double arrays, one
 * per channel. On success it hands itself to the loaded callback. Progress and errors go only to
 * the log callback, and on failure loaded is not called. Dispose aborts a load that has not
 * finished; the lock keeps the finished-flag check apart from the flag write.
 */
using System;
using System.IO;
using System.Threading;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Rendaro.Builtin
{
	public class SampleBufferInternal: IDisposable
	{
		readonly Thread _loadThread;
		readonly string _fileName;
		Action<SampleBufferInternal> _loaded;
		Action<string> _log;
		bool _loadThreadFinished;

		public SampleBufferInternal(string fileName, Action<SampleBufferInternal> loaded, Action<string> log)
			: this()
		{
			_fileName = fileName;
			_loaded = loaded;
			_log = log;
			_loadThread.Start();
		}

		/// <summary>
		/// Used by Empty: the thread is created but never started and the arrays are empty, so
		/// Length and Channels stay 0.
		/// </summary>
		SampleBufferInternal()
		{
			_loadThread 
				= new Thread(LoadSample)
				  {
					  IsBackground = true
				  };
			Buffer2 = new double[0];
			Buffer1 = new double[0];
		}

		internal double[] Buffer1 { get; private set; }
		internal double[] Buffer2 { get; private set; }
		public long Length { get; private set; }
		public int Channels { get; private set; }

		public static SampleBufferInternal Empty
		{
			get { return new SampleBufferInternal(); }
		}

		void LoadSample()
		{
			try
			{
				_log("Loading sample: " + _fileName);

				if (!File.Exists(_fileName))
				{
					_log("Sample not found: " + _fileName);
					return;
				}

				float[] floats;
				WaveStream reader;
				// Any extension other than .wav, compared without case, is opened as MP3.
				if (string.Equals(Path.GetExtension(_fileName), ".wav", StringComparison.OrdinalIgnoreCase))
					reader = new WaveFileReader(_fileName);
				else
					reader = new Mp3FileReader(_fileName);
				using (reader)
				{
					// Other formats throw here, land in the general catch below and are only
					// logged.
					if (reader.WaveFormat.BitsPerSample != 16)
						throw new Exception("16bit required");
					if (reader.WaveFormat.Channels > 2)
						throw new Exception("1 or 2 channels required");
					Channels = reader.WaveFormat.Channels;
					using (var pcmStream = WaveFormatConversionStream.CreatePcmStream(reader))
					{
						var sampleProvider = new Pcm16BitToSampleProvider(pcmStream);
						// Length counts frames, not samples: for stereo 16-bit, 4000 bytes divided
						// by BlockAlign 4 gives 1000 frames.
						Length = pcmStream.Length / reader.WaveFormat.BlockAlign;
						floats = new float[pcmStream.Length];
						sampleProvider.Read(floats, 0, floats.Length);
					}
				}

				Buffer1 = new double[Length];
				Buffer2 = new double[Length];
				// Mono copies each frame into both arrays. Stereo de-interleaves, so frame i takes
				// floats[2i] into Buffer1 and floats[2i+1] into Buffer2.
				if (Channels == 1)
					for (var i = 0; i < Length; i++)
						Buffer1[i] = Buffer2[i] = floats[i];
				else
					for (var i = 0; i < Length; i++)
					{
						Buffer1[i] = floats[i*2];
						Buffer2[i] = floats[i*2 + 1];
					}

				_log("Sample loaded: " + _fileName);

				// Runs on the load thread, after Buffer1, Buffer2, Length and Channels are all
				// set.
				_loaded(this);
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				_log("Could not load sample. " + e);
			}
			finally
			{
				lock(this)
					_loadThreadFinished = true;
			}
		}

		public void Dispose()
		{
			lock (this)
				if(!_loadThreadFinished)
					_loadThread.Abort();

			_loaded = null;
			_log = null;
			GC.Collect();
		}
	}
}
