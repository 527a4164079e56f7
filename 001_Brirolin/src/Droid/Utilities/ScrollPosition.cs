/*
 * Stores a mutable pair of integers, Position and Top, that compare by value. Either constructor
 * or Set writes both fields together, and Equals and GetHashCode both read the pair.
 */
namespace Brirolin.Droid.Utilities
{
    public class ScrollPosition
    {
        protected bool Equals(ScrollPosition other)
        {
            return Position == other.Position && Top == other.Top;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked block lets the product wrap instead of throwing on overflow; for
                // example, Position 2 and Top 5 give 794 ^ 5 = 799.
                return (Position*397) ^ Top;
            }
        }

        public int Position { get; private set; }

        public int Top { get; private set; }

        public ScrollPosition()
        {
        }

        public ScrollPosition(int position, int top)
        {
            Set(position, top);
        }

        public void Set(int position, int top)
        {
            Position = position;
            Top = top;
        }

        public void Set(ScrollPosition scrollPosition)
        {
            // Copies the two values, so later changes to the argument do not affect this instance.
            Set(scrollPosition.Position, scrollPosition.Top);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact runtime type match, so a subclass instance never equals a base instance even
            // with equal fields.
            if (obj.GetType() != GetType()) return false;
            return Equals((ScrollPosition) obj);
        }
    }
}
