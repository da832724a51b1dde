using System.Windows;
using System;

namespace EdgeClustering
{
    /// <summary>
    /// A simple edge consisting of two points.
    /// </summary>
    public class SimpleEdge : IEquatable<SimpleEdge>
    {
        #region Fields

        /// <summary>
        /// Start of the edge.
        /// </summary>
        private Point a;

        /// <summary>
        /// End of the edge.
        /// </summary>
        private Point b;

        /// <summary>
        /// Stores the normalized edge direction
        /// </summary>
        private Vector v;

        /// <summary>
        /// Stores the computed angle
        /// </summary>
        private double alpha;

        #endregion

        #region Properties

        public Point A
        {
            get
            {
                return a;
            }

            set
            {
                this.a = value;
                // The direction vector and angle are recomputed on every set of an endpoint, so
                // they always match A and B.
                this.update();
            }
        }

        public Point B
        {
            get
            {
                return b;
            }

            set
            {
                this.b = value;
                this.update();
            }
        }

        public Vector V
        {
            get
            {
                return v;
            }
        }

        public double Alpha
        {
            get
            {
                return alpha;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Computes direction vector and angle 
        /// </summary>
        private void update()
        {
            // compute direction vector
            this.v = this.b - this.a;
            // If A equals B, the difference is a zero vector; normalizing it gives NaN components,
            // and Alpha then becomes NaN as well.
            this.v.Normalize();

            // compute angle in degree
            this.alpha = this.v.Y >= 0 ? Math.Acos(this.v.X) : Math.Acos(-this.v.X);
            this.alpha *= 180D / Math.PI;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor of the <see cref="SimpleEdge"/> class.
        /// </summary>
        /// <param name="a">A point.</param>
        /// <param name="b">A second point.</param>
        public SimpleEdge(Point a, Point b)
        {
            this.a = a;
            this.b = b;

            this.update();
        }
        #endregion

        public bool Equals(SimpleEdge other)
        {
            // Direction is ignored, so A-B equals B-A, matching the orientation-free angle.
            return (this.A.Equals(other.A) && this.B.Equals(other.B)) || (this.A.Equals(other.B) && this.B.Equals(other.A));
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so A-B and B-A hash alike, as Equals requires.
            return this.A.GetHashCode() ^ this.B.GetHashCode();
        }
    }
}
