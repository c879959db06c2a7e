/*
 * Wraps a float sample array so callers read and write it as double. Writes are narrowed to float,
 * so any precision beyond single is lost.
 */
using Rendaro.AudioMidi;
using Rendaro.Standalone.Messages;
using PortAudioSharp;
using Utils;
using Utils.Messaging;
using Rendaro;

namespace Rendaro.Standalone.PortAudioStuff
{
   class AudioBuffer
   {
	   private readonly float[] _buffer;

	   public AudioBuffer(float[] buffer)
	   {
	      _buffer = buffer;
	   }

	   public double this[int index] {
	      get { return _buffer[index]; }
	      set { _buffer[index] = (float) value; }
	   }
	}
}
