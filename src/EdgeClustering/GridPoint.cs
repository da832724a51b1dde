/*
 * Integer grid cell coordinate with value equality on X and Y, with a matching hash code.
 */
using System;
using System.Windows;

namespace EdgeClustering
{
    class GridPoint : IEquatable<GridPoint>
    {
        int x;
        int y;

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public GridPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(GridPoint other)
        {
            // Throws NullReferenceException when other is null.
            if (other.x == x && other.y == y) return true;
            return false;
        }

        public override bool Equals(Object obj)
        {

            // If parameter is null return false.
            if (obj == null)
            {
                // Returns false for null, as base.Equals(null) does.
                return base.Equals(obj);
            }

            // If parameter cannot be cast to Point return false.
            if (!(obj is GridPoint))
            {
                // A non-null object of any other type throws InvalidCastException.
                throw new InvalidCastException("The 'obj' argument is not a GridPoint object.");
            }

            // Return true if the fields match:
            return Equals(obj as GridPoint);
        }

        public override int GetHashCode()
        {
            // Equal points give equal hashes; e.g. (2, 3) gives 2 ^ 3 = 1.
            return x.GetHashCode() ^ y.GetHashCode();
        }
    }

}
