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
            return channel.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            return this.Value == ((Channel)obj).Value;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        [Doc]
        public static bool operator ==(Channel x, Channel y)
        {
            if (ReferenceEquals(x, null))
            {
                return ReferenceEquals(y, null);
            }

            return x.Equals(y);
        }

        [Doc]
        public static bool operator !=(Channel x, Channel y)
        {
            return !(x == y);
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }
    }
}
