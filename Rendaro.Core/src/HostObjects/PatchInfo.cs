/*
 * Snapshot of the host's sample rate, sample position, tempo and transport state taken at
 * construction. Pos starts at (0, 0), while Ppq, NextPpq and DeltaFrames stay 0 until set.
 */
using Rendaro.AudioMidi;

namespace Rendaro.HostObjects
{
    sealed class PatchInfo
    {
        public PatchInfo(IAudioInfo audioInfo)
        {
            Pos = new Position(0, 0);
            SampleRate = audioInfo.SampleRate;
            SamplePos = audioInfo.SamplePosition;
            SongTempo = audioInfo.SongTempo;
            IsPlaying = audioInfo.IsTransportPlaying;
        }

        public double SongTempo { get; set; }
        public double SampleRate { get; set; }
        public bool IsPlaying { get; set; }
        public double Ppq { get; set; }
        public double NextPpq { get; set; }
        public double SamplePos { get; set; }
        public int DeltaFrames { get; set; }
        public Position Pos { get; set; }
    }
}
