/*
 * Wraps a MIDI channel number; its implicit conversions let a plain int and a Channel stand in for
 * each other.
 */
namespace Rendaro.Midi
{
    using Utils.Documentation;

    /// <summary>
    /// MIDI channel 0-15
    /// </summary>
    [Doc]
    public class Channel
    {
        /// <summary>
        /// The MIDI channel
        /// </summary>
        public readonly int Value;

        public Channel(int value)
        {
            this.Value = value;
        }

        [Doc]
        public static implicit operator Channel(int value)
        {
            return new Channel(value);
        }

        [Doc]
        public static implicit operator int(Channel channel)
        {
            // Converting a null Channel to int throws, since Value is read from it.
            return channel.Value;
        }
    }
}
