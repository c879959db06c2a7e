namespace Rendaro.Midi
{
    using Utils.Documentation;

    /// <summary>
    /// Pitch in terms of MIDI Pitch 0-127
    /// </summary>
    [Doc]
    public class Pitch
    {
        /// <summary>
        /// The MIDI Pitch
        /// </summary>
        public readonly int Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pitch" /> class.
        /// </summary>
        /// <param name="value">The MIDI Pitch number.</param>
        public Pitch(int value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.Int32" /> to <see cref="Pitch" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The result of the conversion.</returns>
        [Doc]
        public static implicit operator Pitch(int value)
        {
            // Each conversion creates a new instance, so Pitch p = 60 compared with another 60 is
            // equal only by value, never by reference.
            return new Pitch(value);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="Pitch" /> to <see cref="System.Int32" />.
        /// </summary>
        /// <param name="pitch">The pitch.</param>
        /// <returns>The result of the conversion.</returns>
        [Doc]
        public static implicit operator int(Pitch pitch)
        {
            // The pitch must not be null, because reading Value from a null reference throws
            // NullReferenceException.
            return pitch.Value;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Comparing the exact runtime types means a subclass instance is never equal to a
            // plain Pitch with the same Value, which keeps Equals symmetric.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            return this.Value == ((Pitch)obj).Value;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal values give equal hash codes, which matches Equals, so pitches work as
            // dictionary keys.
            return this.Value.GetHashCode();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>Whether the instances are equal</returns>
        [Doc]
        public static bool operator ==(Pitch x, Pitch y)
        {
            // ReferenceEquals is needed here, because using == on Pitch would call this operator
            // again and recurse forever. Two nulls are equal; a null and a non-null pitch are not.
            if (ReferenceEquals(x, null))
            {
                return ReferenceEquals(y, null);
            }

            return x.Equals(y);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>Whether the instances are not equal</returns>
        [Doc]
        public static bool operator !=(Pitch x, Pitch y)
        {
            // This is defined through == so that the two operators always agree.
            return !(x == y);
        }

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.Value.ToString();
        }
    }
}
