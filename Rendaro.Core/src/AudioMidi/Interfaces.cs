using System;
using Rendaro.Midi;

namespace Rendaro.AudioMidi
{
    /// <summary>
    /// The audio channels of the current sample frame.
    /// </summary>
    public interface IAudio
    {
        double GetChannelValue(int channel);
        void SetChannelValue(int channel, double value);
    }

    /// <summary>
    /// The host's tempo, sample rate, position and transport state.
    /// </summary>
    public interface IAudioInfo
    {
        double SongTempo { get; }
        double SampleRate { get; }
        double SamplePosition { get; }
        bool IsTransportPlaying { get; }
    }

    /// <summary>
    /// The MIDI device: what it receives arrives through OnMessage.
    /// </summary>
    public interface IMidi
    {
        event Action<MidiMessage> OnMessage;
        void SendMidiMessage(MidiMessage message);
        /// <summary>
        /// Sends a note-off for every note-on sent since the last call.
        /// </summary>
        void ClearAllNoteOns();
    }
}
