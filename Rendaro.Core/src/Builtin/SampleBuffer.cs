/*
 * Exposes one audio file to scripts as a Patch. Setting FileName starts a background load. When
 * that load finishes, its buffer replaces InternalBuffer and the Loaded callbacks fire on the
 * loading thread. Samplers created here read whatever InternalBuffer holds at the time.
 */
using System;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Utils.Documentation;

namespace Rendaro.Builtin
{
	[PatchMetadata("")]
	[Doc]
	public class SampleBuffer : Patch
	{
		readonly IUserLogger _logger;
		string _fileName;
		SampleBufferInternal _loadingSampleBuffer = SampleBufferInternal.Empty;

		readonly CallbackController _loadedController = new CallbackController();

		public SampleBuffer(IUserLogger logger, Patch parent = null, string memberName = null, bool registerPatch = false)
			: base(parent, memberName, registerPatch)
		{
			// Starts empty, so Length and Channels read 0 until a load completes.
			InternalBuffer = SampleBufferInternal.Empty;
			_logger = logger;
		}

		[Doc]
		public long Length
		{
			get { return InternalBuffer.Length; }
		}

		[Doc]
		public int Channels
		{
			get { return InternalBuffer.Channels; }
		}

		internal SampleBufferInternal InternalBuffer { get; private set; }

		public string FileName
		{
			get { return _fileName; }
			set
			{
				// Assigning the same name again starts no new load, even after a load that failed.
				if (value == _fileName)
					return;
				_fileName = value;
				ChangeSample();
			}
		}

		[Doc]
		public void Loaded(Action del)
		{
			_loadedController.Register(del);
		}

		[Doc]
		public Sampler CreateSampler()
		{
			return new Sampler(this);
		}

		void ChangeSample()
		{
			// Disposing the previous loader aborts it if it is still running. A finished loader
			// keeps its arrays, so playback continues from it until the new one swaps in.
			if (_loadingSampleBuffer != null)
				_loadingSampleBuffer.Dispose();
			_loadingSampleBuffer = new SampleBufferInternal(_fileName, that =>
			{
				InternalBuffer.Dispose();
				InternalBuffer = that;
				_loadedController.Raise();
			}, message =>
			{
				_logger.Log(message);
			});
		}
	}
}
