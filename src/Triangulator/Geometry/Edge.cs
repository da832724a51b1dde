using System;
using System.Windows;
namespace Triangulator.Geometry
{
    public class Edge : IEquatable<Edge>
    {
        public Edge(Int32 point1, Int32 point2)
        {
            this.p1 = point1;
            this.p2 = point2;
        }
        public Edge() : this(0, 0) {}

        public Int32 p1, p2;

        /// <summary>
        /// Checks if two edges are equal, doesn't matter in which direction they're pointing
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public Boolean Equals(Edge other)
        {
            // Edges with swapped point indices count as equal.
            return (this.p1 == other.p2 && this.p2 == other.p1) || (this.p1 == other.p1 && this.p2 == other.p2);
        }
    }
}
