/*
 * Remembers which notes were switched on so they can be silenced in one call. SendMidiMessage
 * records the channel and pitch of each NoteOnMessage; ClearAllNoteOns routes a NoteOff for each
 * entry back through the same virtual method and then empties the cache. An override that skips
 * the base call leaves nothing to clear.
 */
using System;
using System.Collections.Generic;
using Rendaro.Midi;

namespace Rendaro.AudioMidi
{
  public abstract class MidiBase : IMidi
  {
    private readonly List<NoteOnInfo> _noteOnCache = new List<NoteOnInfo>();

    public abstract event Action<MidiMessage> OnMessage;

    public virtual void SendMidiMessage(MidiMessage message)
    {
      var onMessage = message as NoteOnMessage;
      if (onMessage != null)
      {
        // Duplicates are kept, so a pitch struck twice receives two note-offs.
        _noteOnCache.Add(new NoteOnInfo((int)onMessage.Channel, (int)onMessage.Pitch));
      }
    }

    public void ClearAllNoteOns()
    {
      foreach (var info in _noteOnCache)
      {
        var offMessage = new NoteOffMessage(new Channel(info.Channel), new Pitch(info.Pitch), 0, 0, 0);
        // NoteOffMessage is not a NoteOnMessage, so this call never adds to the list being
        // enumerated.
        SendMidiMessage(offMessage);
      }

      _noteOnCache.Clear();
    }
  }

  internal class NoteOnInfo
  {
    public NoteOnInfo(int channel, int pitch)
    {
      Channel = channel;
      Pitch = pitch;
    }

    public int Channel { get; private set; }
    public int Pitch { get; private set; }
  }
}
