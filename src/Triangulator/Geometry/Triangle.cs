/*
 * Triangle given by three integer indices into a separate vertex list, not by coordinates.
 */
namespace Triangulator.Geometry
{
    public struct Triangle
    {
        public int p1, p2, p3;

        public Triangle(int point1, int point2, int point3)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;
        }
    }
}
