// Stand-in for the midi-dot-net library, which no package registry serves. Its installed devices
// are one in-process loopback pair: what is sent on the output arrives on the input.
using System.Collections.Generic;

namespace MidiDotNet
{
    /// <summary>
    /// Has no members in this stub, unlike midi-dot-net, which names each of the sixteen channels;
    /// values reach it only by casting.
    /// </summary>
    public enum Channel
    {
    }

    /// <summary>
    /// Has no named notes here, unlike midi-dot-net's Pitch; values reach it only by casting.
    /// </summary>
    public enum Pitch
    {
    }

    public enum Control
    {
    }

    public abstract class DeviceBase
    {
        protected DeviceBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsOpen { get; private set; }

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }

    public class InputDevice : DeviceBase
    {
        public delegate void NoteOnHandler(NoteOnMessage msg);
        public delegate void NoteOffHandler(NoteOffMessage msg);
        public delegate void ControlChangeHandler(ControlChangeMessage msg);

        private static readonly InputDevice Loopback = new InputDevice("Rendaro Loopback");

        private InputDevice(string name) : base(name)
        {
        }

        public static IEnumerable<InputDevice> InstalledDevices
        {
            get { return new[] { Loopback }; }
        }

        public bool IsReceiving { get; private set; }

        public event NoteOnHandler NoteOn;
        public event NoteOffHandler NoteOff;
        public event ControlChangeHandler ControlChange;

        /// <summary>
        /// The clock is not used: messages arrive as they are sent.
        /// </summary>
        public void StartReceiving(object clock)
        {
            IsReceiving = IsOpen;
        }

        public void StopReceiving()
        {
            IsReceiving = false;
        }

        public void RemoveAllEventHandlers()
        {
            NoteOn = null;
            NoteOff = null;
            ControlChange = null;
        }

        internal static void Deliver(NoteOnMessage message)
        {
            if (Loopback.IsReceiving && Loopback.NoteOn != null)
                Loopback.NoteOn(message);
        }

        internal static void Deliver(NoteOffMessage message)
        {
            if (Loopback.IsReceiving && Loopback.NoteOff != null)
                Loopback.NoteOff(message);
        }

        internal static void Deliver(ControlChangeMessage message)
        {
            if (Loopback.IsReceiving && Loopback.ControlChange != null)
                Loopback.ControlChange(message);
        }
    }

    public class OutputDevice : DeviceBase
    {
        private static readonly OutputDevice Loopback = new OutputDevice("Rendaro Loopback");

        private OutputDevice(string name) : base(name)
        {
        }

        public static IEnumerable<OutputDevice> InstalledDevices
        {
            get { return new[] { Loopback }; }
        }

        public void SendNoteOn(Channel channel, Pitch pitch, int velocity)
        {
            if (IsOpen)
                InputDevice.Deliver(new NoteOnMessage((int)channel, (int)pitch, velocity));
        }

        public void SendNoteOff(Channel channel, Pitch pitch, int velocity)
        {
            if (IsOpen)
                InputDevice.Deliver(new NoteOffMessage((int)channel, (int)pitch, velocity));
        }

        public void SendControlChange(Channel channel, Control control, int value)
        {
            if (IsOpen)
                InputDevice.Deliver(new ControlChangeMessage((int)channel, (int)control, value));
        }
    }

    /// <summary>
    /// Channel and pitch are plain ints here and the message carries no device or time, while
    /// midi-dot-net's note messages hold the Channel and Pitch enums and also name their device and
    /// time.
    /// </summary>
    public abstract class NoteMessage
    {
        protected NoteMessage(int channel, int pitch, int velocity)
        {
            Channel = channel;
            Pitch = pitch;
            Velocity = velocity;
        }

        public int Channel { get; private set; }
        public int Pitch { get; private set; }
        public int Velocity { get; private set; }
    }

    public class NoteOnMessage : NoteMessage
    {
        public NoteOnMessage(int channel, int pitch, int velocity) : base(channel, pitch, velocity)
        {
        }
    }

    public class NoteOffMessage : NoteMessage
    {
        public NoteOffMessage(int channel, int pitch, int velocity) : base(channel, pitch, velocity)
        {
        }
    }

    public class ControlChangeMessage
    {
        public ControlChangeMessage(int channel, int control, int value)
        {
            Channel = channel;
            Control = control;
            Value = value;
        }

        public int Channel { get; private set; }
        public int Control { get; private set; }
        public int Value { get; private set; }
    }
}
