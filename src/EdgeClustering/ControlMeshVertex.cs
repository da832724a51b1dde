/*
 * Holds a mutable 2D position for the control mesh. Two vertices count as equal when both
 * coordinates lie within a small tolerance, and they sort by Y first and then by X, so a sorted
 * list runs row by row.
 */
using System;
using System.Windows;
namespace EdgeClustering
{
    /// <summary>
    /// Represents a vertex in the edge control mesh
    /// </summary>
    public class ControlMeshVertex: System.IEquatable<ControlMeshVertex>, System.IComparable<ControlMeshVertex>
    {
        private double x;
        private double y;

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Point in 2D space given by x,y coordinates
        /// </summary>
        public Point Point
        {
            // Point is a struct and a new one is built on each read, so changing the returned
            // value does not move the vertex.
            get { return new Point(x, y); }
        }

        /// <summary>
        /// Default Constructor of the <see cref="ControlMeshVertex"/> class.
        /// </summary>
        public ControlMeshVertex(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Constructor that takes a point
        /// </summary>
        public ControlMeshVertex(Point p)
        {
            this.x = p.X;
            this.y = p.Y;
        }

        public bool Equals(ControlMeshVertex other)
        {
            // Both coordinates must differ by less than 0.0001, so (1.00005, 2) equals (1, 2) but
            // (1.0002, 2) does not.
            return Math.Abs(x - other.x) < 0.0001 && Math.Abs(other.y-y) < 0.0001;
        }

        public override bool Equals(object obj)
        {
            // A null argument goes to the base object comparison, which yields false, instead of
            // the tolerance check.
            if (obj == null)
                return base.Equals(obj);

            if (!(obj is ControlMeshVertex))
                throw new System.InvalidCastException("The 'obj' argument is not a ControlMeshVertex object.");
            else
                return Equals(obj as ControlMeshVertex);
        }

        public int CompareTo(ControlMeshVertex other)
        {
            // Y is compared exactly and without tolerance, so (0, 1) sorts before (5, 2) because
            // its Y is smaller.
            if (this.y < other.y)
                return -1;
            else if (this.y > other.y)
                return 1;
            else if (this.y == other.y)
            {
                if (this.x < other.x)
                    return -1;
                else if (this.x > other.x)
                    return 1;
            }

            // Reached when both coordinates match exactly, or when a NaN makes every comparison
            // above false.
            return 0;

        }



    }
}
