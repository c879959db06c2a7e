using System;
using Utils;
using Utils.Documentation;

namespace Rendaro.HostObjects
{
    /// <summary>
    /// A callback that runs at its own rate while the voices are processed.
    /// </summary>
    [Doc]
    public sealed class Voice : CallbackControl
    {
        private readonly Action<CallbackControl> _callback;
        // The share of a run that each sample frame adds: at most one run a frame.
        private readonly double _step;
        private double _phase;

        internal Voice(VoiceManager voiceManager, double sampleRate, double hz, Action<CallbackControl> callback, bool stopWhenParentStops)
        {
            _callback = callback;
            _step = sampleRate > 0 ? Math.Min(1, hz / sampleRate) : 1;
            voiceManager.Add(this);
        }

        internal void Process()
        {
            _phase += _step;
            if (_phase < 1)
                return;
            _phase -= 1;
            _callback(this);
        }
    }

    /// <summary>
    /// The voices of one runtime context, processed once per sample frame.
    /// </summary>
    internal sealed class VoiceManager
    {
        private Voice[] _voices = new Voice[0];

        public bool EnableVoiceProcessing { get; set; }

        public int VoicesCount
        {
            get { return _voices.Length; }
        }

        internal void Add(Voice voice)
        {
            lock (this)
                _voices = _voices.Add(voice);
        }

        public void ProcessVoices()
        {
            // A snapshot, so voices started by a callback run from the next frame on.
            foreach (var voice in _voices)
            {
                if (voice.StopRequest)
                {
                    lock (this)
                        _voices = _voices.Remove(voice);
                }
                else
                    voice.Process();
            }
        }
    }
}
