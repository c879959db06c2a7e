/*
 * Models the MIDI messages exchanged with devices. The common base holds the channel, the device
 * and the sample frame within the current block. Note messages add pitch and velocity, and control
 * changes add the controller number and its value. Each value is set once in a constructor and
 * only read after that. A plain int passes as the channel through Channel's implicit conversion.
 * Note-on and note-off have the same members and differ only by type.
 */
using Utils.Documentation;

namespace Rendaro.Midi
{
    /// <summary>
    /// A MIDI message, received from or sent to a device.
    /// </summary>
    [Doc]
    public abstract class MidiMessage
    {
        protected MidiMessage(Channel channel, int deviceNumber, int deltaFrames)
        {
            Channel = channel;
            DeviceNumber = deviceNumber;
            DeltaFrames = deltaFrames;
        }

        [Doc]
        public Channel Channel { get; private set; }

        [Doc(Summary = "The device the message goes to; -1 is the default device.")]
        public int DeviceNumber { get; private set; }

        [Doc(Summary = "The sample frame of the current block the message belongs to.")]
        public int DeltaFrames { get; private set; }
    }

    /// <summary>
    /// A note-on or note-off: the pitch and how hard it is played or released.
    /// </summary>
    [Doc]
    public abstract class NoteMessage : MidiMessage
    {
        protected NoteMessage(Channel channel, Pitch pitch, int velocity, int deviceNumber, int deltaFrames)
            : base(channel, deviceNumber, deltaFrames)
        {
            Pitch = pitch;
            Velocity = velocity;
        }

        [Doc]
        public Pitch Pitch { get; private set; }

        [Doc]
        public int Velocity { get; private set; }
    }

    [Doc]
    public class NoteOnMessage : NoteMessage
    {
        /// <summary>
        /// Device and frame offset default to 0, so a message built from channel, pitch and
        /// velocity alone is for device 0 at the first frame of the block.
        /// </summary>
        public NoteOnMessage(Channel channel, Pitch pitch, int velocity, int deviceNumber = 0, int deltaFrames = 0)
            : base(channel, pitch, velocity, deviceNumber, deltaFrames)
        {
        }
    }

    [Doc]
    public class NoteOffMessage : NoteMessage
    {
        public NoteOffMessage(Channel channel, Pitch pitch, int velocity, int deviceNumber = 0, int deltaFrames = 0)
            : base(channel, pitch, velocity, deviceNumber, deltaFrames)
        {
        }
    }

    [Doc]
    public class ControlChangeMessage : MidiMessage
    {
        /// <summary>
        /// Values are kept as given: new ControlChangeMessage(0, 7, 100) has Control 7 and Value
        /// 100, on channel 0 through the int conversion.
        /// </summary>
        public ControlChangeMessage(Channel channel, int control, int value, int deviceNumber = 0, int deltaFrames = 0)
            : base(channel, deviceNumber, deltaFrames)
        {
            Control = control;
            Value = value;
        }

        [Doc]
        public int Control { get; private set; }

        [Doc]
        public int Value { get; private set; }
    }
}
