/*
 * Plays back a SampleBuffer at a fractional position. Update reads the frame at the truncated
 * Position into O1 and O2, wraps at either end and raises End at the end. Next does the same, then
 * advances by Speed.
 */
using System;
using Rendaro.HostObjects;
using Utils.Documentation;

namespace Rendaro.Builtin
{
	[Doc(Summary = "")]
	public class Sampler
	{
		readonly SampleBuffer _buffer;
		readonly CallbackController _endController = new CallbackController();

		internal Sampler(SampleBuffer buffer)
		{
			_buffer = buffer;
			Speed = 1;
		}

		[Doc]
		public double O1 { get; private set; }

		[Doc]
		public double O2 { get; private set; }

		[Doc(Summary = "TODO: Was passiert, wenn das Ding am Ende ist?")]
		public double Position { get; set; }

		[Doc]
		public double Speed { get; set; }
		
		[Doc]
		public void End(Action del)
		{
			_endController.Register(del);
		}

		[Doc(Summary = "TODO: Was passiert, wenn das Ding am Ende ist?")]
		public void Next()
		{
			Update();
			Position += Speed;
		}

		[Doc]
		public void Update()
		{
			// With fewer than 2 frames, including while nothing is loaded, O1 and O2 keep their
			// last values.
			if (_buffer.Length < 2)
				return;
			var buffer = _buffer.InternalBuffer;
			// Truncation goes toward zero: -0.5 still reads frame 0, while -1.5 wraps to the last
			// frame.
			var iPos = (int) Position;
			if (iPos < 0)
				Position = (buffer.Buffer1.Length - 1);
			iPos = (int) Position;
			// With 100 frames, Position 100.5 gives iPos 100, so playback restarts at frame 0 and
			// End fires.
			if (iPos >= _buffer.Length)
			{
				Position = 0;
				iPos = 0;
				if (_buffer.Length > 0)
					_endController.Raise();
			}
			O1 = buffer.Buffer1[iPos];
			O2 = buffer.Buffer2[iPos];
		}
	}
}
