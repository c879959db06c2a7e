/*
 * Represents a musical position as a bar plus a count of 96th-note steps, stored as one total step
 * count so that every instance is normalized when it is built. The decimal and double constructors
 * and the implicit conversions read a number like 2.48 as bar 2, step 48, then pass both parts to
 * the integer constructor. Add, AddBars and AddNotes never change an instance; they build a new
 * one whose constructor carries overflowing steps into bars. Equality, hashing and all comparisons
 * look only at TotalNote96, so 1:96 and 2:0 are equal.
 */
using System;
using Utils.Documentation;

namespace Rendaro.HostObjects
{
    [DocAttribute]
    public sealed class Position
    {
        [DocAttribute]
        public Position(int bar, int note96)
        {
            // Folds both parts into one step count; e.g. (1, 100) gives 196, then Bar 2 and Note96
            // 4. C# integer division truncates toward zero, so (0, -10) keeps Bar 0 and Note96
            // -10.
            TotalNote96 = bar * 96 + note96;
            // A position at exactly 0:0 counts as not positive.
            IsPositive = TotalNote96 > 0;
            Bar = TotalNote96 / 96;
            Note96 = TotalNote96 % 96;
        }

        [DocAttribute]
        public Position(double barAndNote96) : this((decimal)barAndNote96) { }

        [DocAttribute]
        public Position(decimal barAndNote96) : this
        (
            (int)Math.Floor(barAndNote96),
            (int)((barAndNote96 - Math.Floor(barAndNote96))*100)
        ) { }

        [DocAttribute]
        public int Bar { get; private set; }

        [DocAttribute]
        public int Note96 { get; private set; }

        [DocAttribute]
        public int TotalNote96 { get; private set; }

        [DocAttribute]
        public bool IsPositive { get; private set; }

        [DocAttribute]
        public Position Add(Position duration)
        {
            // Parts are summed separately and then normalized by the constructor: 1:90 plus 0:10
            // becomes (1, 100), which is stored as 2:4.
            return new Position(Bar + duration.Bar, Note96 + duration.Note96);
        }

        [DocAttribute]
        public Position AddBars(int bar)
        {
            return new Position(Bar + bar, Note96);
        }

        [DocAttribute]
        public Position AddNotes(int note96)
        {
            return new Position(Bar, Note96 + note96);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return TotalNote96 == ((Position)obj).TotalNote96;
        }

        public override int GetHashCode()
        {
            return TotalNote96.GetHashCode();
        }

        [DocAttribute]
        public static bool operator ==(Position a, Position b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.TotalNote96 == b.TotalNote96;
        }

        [DocAttribute]
        public static bool operator !=(Position a, Position b)
        {
            return !(a == b);
        }

        [DocAttribute]
        public static bool operator <=(Position a, Position b)
        {
            // A null on either side makes every ordering comparison false, so for a null operand
            // both <= and > return false.
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.TotalNote96 <= b.TotalNote96;
        }

        [DocAttribute]
        public static bool operator >=(Position a, Position b)
        {
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.TotalNote96 >= b.TotalNote96;
        }

        [DocAttribute]
        public static bool operator <(Position a, Position b)
        {
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.TotalNote96 < b.TotalNote96;
        }

        [DocAttribute]
        public static bool operator >(Position a, Position b)
        {
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.TotalNote96 > b.TotalNote96;
        }

        [DocAttribute]
        public static implicit operator Position(double value)
        {
            return new Position(value);
        }

        [DocAttribute]
        public static implicit operator Position(decimal value)
        {
            return new Position(value);
        }

        public override string ToString()
        {
            return Bar + ":" + Note96;
        }
    }

}
