/*
 * Groups grid cells, each carrying a direction angle in degrees (taken modulo 180) and a weight,
 * into clusters whose angles fit within a threshold window and whose cells touch. A cluster starts
 * from one Segment. AddMergedSegment absorbs another cluster only when MergeBorders yields a
 * combined angle range and CheckConnectivity finds adjacent cells, then recomputes the weighted
 * mean angle. Equals applies the same test, so two clusters count as equal when they could merge.
 * CalculateMeshEdge reduces a cluster to a SimpleEdge lying along a line through the centre of its
 * cells' bounding box at averageAngle+90 degrees. The edge is clipped to the outermost cluster
 * cells that the line crosses, or is null when it crosses none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Triangulator.Geometry;
using Point = System.Windows.Point;
namespace EdgeClustering
{
    public class MergedSegment : IEquatable<MergedSegment>
    {
        /// <summary>
        /// One grid cell at (x, y) with its angle and the weight n it contributes to the cluster's
        /// average.
        /// </summary>
        public class Segment
        {
            public int x, y;
            public double angle;
            public int n;
            public Segment(int x, int y, double angle, int n)
            {
                this.x = x;
                this.y = y;
                this.angle = angle;
                this.n = n;
            }
        }
        /// <summary>
        /// Widest angular spread, in degrees, that a cluster may cover. It is static, so every
        /// instance shares it.
        /// </summary>
        public static double threshold = 15;
        public double averageAngle;
        /// <summary>
        /// Holds the low and high member angles. When the low one is below 90, the high one is
        /// above 90 and they differ by more than threshold, the range wraps through 0/180. For
        /// example, [2,176] covers 176..180 and 0..2.
        /// </summary>
        private double[] borders = new double[2];
        public List<Segment> segments = new List<Segment>();
        
        public MergedSegment(Segment segment)
        {
            segments.Add(segment);
            borders[0] = segment.angle;
            borders[1] = segment.angle;
            CalculateWeightedAverage();
        }

        /// <summary>
        /// Solves the line through (Px, Py) with slope k for x at a given y. With k of 0 the
        /// division gives an infinite or NaN value.
        /// </summary>
        private double CalculateXPos(double y, double k, double Px, double Py)
        {
            return (y - Py) / k + Px;
        }

        private double CalculateYPos(double x, double k, double Px, double Py)
        {
            return Py + (x - Px) * k;
        }

        /// <summary>
        /// Returns null when none of the cluster's cells lies on the line. Callers must handle that
        /// case.
        /// </summary>
        public SimpleEdge CalculateMeshEdge()
        {
            // The line is perpendicular to the average angle, folded back into 0..180. An average
            // of 30 gives 120, and an average of 100 gives 190, which becomes 10.
            double straightAngle = averageAngle + 90;
            if (straightAngle >= 180)
                straightAngle -= 180;

            //All Segments are definitely within a square with
            //X borders xMin and xMax
            //Y border yMin and yMax
            //For all c <= (Max(X-Range,Y-Range) + 1) / 2:
            
            List<GridPoint> points = new List<GridPoint>();
            // The maxima start at 0, so the code expects cell coordinates that are not negative.
            int minX = int.MaxValue;
            int maxX = 0;
            int minY = int.MaxValue;
            int maxY = 0;

            foreach(Segment seg in segments)
            {
                int segX = seg.x;
                int segY = seg.y;
                points.Add(new GridPoint(segX, segY));
                if (segX > maxX)
                    maxX = segX;
                if (segX < minX)
                    minX = segX;
                if (segY > maxY)
                    maxY = segY;
                if (segY < minY)
                    minY = segY;
            }
            // Cells with x from 2 to 4 give minX 2 and maxX 5, so the centre x is 3.5, the middle
            // of the covered span.
            maxX += 1;  //Damit maxX etc. exklusiv sind.
            maxY += 1;


            //Zentriere das (maxX - minX - breite, maxY - minY - höhe) Rechteck
            //um den Mittelpunkt der gemittelten Kante.
            double xCenter = (maxX + minX) / 2.0;
            double yCenter = (maxY + minY) / 2.0;
            // Half the larger side, rounded up. A 3-wide, 1-high box gives (3+1)/2 = 2 rings to
            // search.
            int d = (Math.Max(maxX - minX, maxY - minY) + 1) / 2;

            double k = Math.Sin(straightAngle * Math.PI / 180) / Math.Cos(straightAngle * Math.PI / 180);

            if (k == Double.NaN)
            {
                return new SimpleEdge(new Point(xCenter, minY), new Point(xCenter, maxY));
            }

            List<GridPoint> possibleEdges = new List<GridPoint>();

            GridPoint p;
            // Each ring c evaluates the line at the grid lines x = cX+c, y = cY+c, x = cX-c+1 and
            // y = cY-c+1. It keeps the cell the line crosses there only if that cell is one of the
            // cluster's own cells. The same cell can be added more than once.
            for (int c = 0; c <= d; c++)
            {
                int cX = (int)xCenter;
                int cY = (int)yCenter;

                // The centre cell is tested when the centre is off a grid corner. When the centre
                // sits exactly on a corner, the cell is tested only for k >= 0.
                if (c == 0)
                {
                    if (cX != xCenter || cY != yCenter)
                    {
                        if (points.Contains((p = new GridPoint(cX, cY))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                    else if(k >= 0)
                    {
                        if (points.Contains((p = new GridPoint(cX, cY))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                    continue;
                }

                // The (int) cast truncates toward zero, which matches flooring only for
                // non-negative values. The tested cell is the one to the right of the vertical
                // grid line.
                double y1 = CalculateYPos(cX + c, k, xCenter, yCenter);
                int y1I = (int)y1;
                // When the crossing falls exactly on a cell corner, the sign of k picks which of
                // the two touching cells the line actually enters.
                if(y1 - y1I == 0)
                {
                    if (k < 0)
                    {
                        if(points.Contains((p = new GridPoint(cX + c, y1I - 1))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                    if(k >= 0)
                    {
                        if (points.Contains((p = new GridPoint(cX + c, y1I))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                }
                else if (points.Contains((p = new GridPoint(cX + c, y1I))))
                {
                    possibleEdges.Add(p);
                }

                double x1 = CalculateXPos(cY + c, k, xCenter, yCenter);
                int x1I = (int)x1;
                if (x1 - x1I == 0)
                {
                    if (k < 0 && x1 - x1I == 0)
                    {
                        if (points.Contains((p = new GridPoint(x1I - 1, cY + c))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                    if (k > 0)
                    {
                        if (points.Contains((p = new GridPoint(x1I, cY + c))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                }
                else if (points.Contains((p = new GridPoint(x1I, cY + c))))
                {
                    possibleEdges.Add(p);
                }

                // Mirrors the right-hand test: the line is evaluated at the left border of column
                // cX-c, and the cell in that column is tested.
                double y2 = CalculateYPos(cX - c + 1, k, xCenter, yCenter);
                int y2I = (int)y2;
                if (y2 - y2I == 0)
                {
                    if (k > 0)
                    {
                        if (points.Contains((p = new GridPoint(cX - c, y2I - 1))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                    if (k <= 0)
                    {
                        if (points.Contains((p = new GridPoint(cX - c, y2I))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                }
                else if (points.Contains((p = new GridPoint(cX - c, y2I))))
                {
                    possibleEdges.Add(p);
                }

                double x2 = CalculateXPos(cY - c + 1, k, xCenter, yCenter);
                int x2I = (int)x2;
                if (x2 - x2I == 0)
                {
                    if (k > 0)
                    {
                        if (points.Contains((p = new GridPoint(x2I - 1, cY - c))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                    else if (k < 0)
                    {
                        if (points.Contains((p = new GridPoint(x2I, cY - c))))
                        {
                            possibleEdges.Add(p);
                        }
                    }
                }
                else if (points.Contains((p = new GridPoint(x2I, cY - c))))
                {
                    possibleEdges.Add(p);
                }


            }

            if (possibleEdges.Count == 0)
                return null;

            // Slots 0 to 3 collect the leftmost, rightmost, lowest and highest candidate cells.
            // The sentinel values again assume non-negative coordinates.
            GridPoint[] edge = new GridPoint[4];
            edge[0] = new GridPoint(int.MaxValue, int.MaxValue);
            edge[1] = new GridPoint(0, 0);
            edge[2] = new GridPoint(int.MaxValue, int.MaxValue);
            edge[3] = new GridPoint(0, 0);

            minX = int.MaxValue;
            maxX = 0;
            minY = int.MaxValue;
            maxY = 0;

            //Drei Fälle, zwei müssen richtig sein.
            //Bedingungen:
            //x-Wert gleich, und y-Wert von unten weiter unten
            //                            und k <= 0
            //x-Wert gleich, und y-Wert von oben weiter oben
            //                            und k > 0
            
            foreach(GridPoint point in possibleEdges)
            {
                if (point.X <= edge[0].X)
                {
                    if (point.X == edge[0].X)
                    {
                        if (point.Y < edge[0].Y && k > 0
                            || point.Y > edge[0].Y && k < 0)
                            edge[0] = point;
                    }
                    else
                        edge[0] = point;
                }
                if (point.X >= edge[1].X)
                {
                    if(point.X == edge[1].X)
                    {
                        if (point.Y > edge[1].Y && k > 0
                            || point.Y < edge[1].Y && k < 0)
                            edge[1] = point;
                    }
                    else
                        edge[1] = point;
                }
                if (point.Y <= edge[2].Y)
                    edge[2] = point;
                if (point.Y >= edge[3].Y)
                    edge[3] = point;

                if (point.X > maxX)
                    maxX = point.X;
                if (point.X < minX)
                    minX = point.X;
                if (point.Y > maxY)
                    maxY = point.Y;
                if (point.Y < minY)
                    minY = point.Y;
            }


            //Extra-Check: Dort wo ein gleicher x-Wert ist,
            //Sind die y-Werte unterschiedlich.
            //Nr.1
            bool xEqual = false;
            GridPoint E1, E2;
            // If the leftmost and rightmost cells share a column, the run is close to vertical.
            // The lowest and highest cells then serve as the two ends instead.
            if (edge[0].X != edge[1].X)
            {
                E1 = edge[0];
                E2 = edge[1];
            }
            else
            {
                xEqual = true;
                E1 = edge[2];
                E2 = edge[3];
            }

            Point p1 = new Point(E1.X, E1.Y);
            Point p2 = new Point(E2.X, E2.Y);
            double y;
            double x;

            // Each end is moved onto the cell border where the line leaves the cell, first trying
            // a vertical side and then a horizontal one; an offset outside 0..1 means the line
            // misses that side. A level line (k of 0) takes the rising case's sides.
            if (k >= 0)
            {
                // For k 1 and centre (2,2), E1 (0,0) gives y 0 at x 0, which lies within the cell,
                // so p1 is (0,0). E2 (3,3) gives y 4 at x 4, so p2 is (4,4).
                y = CalculateYPos(E1.X, k, xCenter, yCenter);
                if (y - E1.Y <= 1 && y - E1.Y >= 0)
                {
                    p1.X = E1.X;
                    p1.Y = y;
                }
                else
                {
                    x = CalculateXPos(E1.Y, k, xCenter, yCenter);
                    if (x - E1.X > 1 || x - E1.X < 0)
                    {
                        Console.WriteLine("Something's wrong! - MergedSegments#CalculateMeshEdge():[calculate exact coordinates]");
                    }
                    p1.X = x;
                    p1.Y = E1.Y;
                }

                y = CalculateYPos(E2.X + 1, k, xCenter, yCenter);
                if (y - E2.Y <= 1 && y - E2.Y >= 0)
                {
                    p2.X = E2.X + 1;
                    p2.Y = y;
                }
                else
                {
                    x = CalculateXPos(E2.Y + 1, k, xCenter, yCenter);
                    if (x - E2.X > 1 || x - E2.X < 0)
                    {
                        Console.WriteLine("Something's wrong! - MergedSegments#CalculateMeshEdge():[calculate exact coordinates]");
                    }
                    p2.X = x;
                    p2.Y = E2.Y + 1;
                }
            }
            else if (k < 0)
            {
                // For a falling line the lowest cell is left through its right side or its lower
                // border, and the highest cell through its left side or its upper border.
                if (xEqual)
                {
                    y = CalculateYPos(E1.X + 1, k, xCenter, yCenter);
                    if (y - E1.Y <= 1 && y - E1.Y >= 0)
                    {
                        p1.X = E1.X + 1;
                        p1.Y = y;
                    }
                    else
                    {
                        x = CalculateXPos(E1.Y, k, xCenter, yCenter);
                        if (x - E1.X > 1 || x - E1.X < 0)
                        {
                            Console.WriteLine("Something's wrong! - MergedSegments#CalculateMeshEdge():[calculate exact coordinates]");
                        }
                        p1.X = x;
                        p1.Y = E1.Y;
                    }

                    y = CalculateYPos(E2.X, k, xCenter, yCenter);
                    if (y - E2.Y <= 1 && y - E2.Y >= 0)
                    {
                        p2.X = E2.X;
                        p2.Y = y;
                    }
                    else
                    {
                        x = CalculateXPos(E2.Y + 1, k, xCenter, yCenter);
                        if (x - E2.X > 1 || x - E2.X < 0)
                        {
                            Console.WriteLine("Something's wrong! - MergedSegments#CalculateMeshEdge():[calculate exact coordinates]");
                        }
                        p2.X = x;
                        p2.Y = E2.Y + 1;
                    }
                }
                else
                {
                    y = CalculateYPos(E1.X, k, xCenter, yCenter);
                    if (y - E1.Y <= 1 && y - E1.Y >= 0)
                    {
                        p1.X = E1.X;
                        p1.Y = y;
                    }
                    else
                    {
                        x = CalculateXPos(E1.Y + 1, k, xCenter, yCenter);
                        if (x - E1.X > 1 || x - E1.X < 0)
                        {
                            Console.WriteLine("Something's wrong! - MergedSegments#CalculateMeshEdge():[calculate exact coordinates]");
                        }
                        p1.X = x;
                        p1.Y = E1.Y + 1;
                    }

                    y = CalculateYPos(E2.X + 1, k, xCenter, yCenter);
                    if (y - E2.Y <= 1 && y - E2.Y >= 0)
                    {
                        p2.X = E2.X + 1;
                        p2.Y = y;
                    }
                    else
                    {
                        x = CalculateXPos(E2.Y, k, xCenter, yCenter);
                        if (x - E2.X > 1 || x - E2.X < 0)
                        {
                            Console.WriteLine("Something's wrong! - MergedSegments#CalculateMeshEdge():[calculate exact coordinates]");
                        }
                        p2.X = x;
                        p2.Y = E2.Y;
                    }
                }
            }
            // Prints the final endpoints to the console on every call.
            Console.WriteLine("(" + p1.X + "; " + p1.Y + ") - (" + p2.X + "; " + p2.Y + ")");


            return new SimpleEdge(p1, p2);
        }

        /// <summary>
        /// Combines two [low, high] ranges. It first tries a plain window from the overall minimum
        /// to the maximum, then a window wrapping through 0/180. It returns null when neither fits
        /// within threshold.
        /// </summary>
        public double[] MergeBorders(double[] b1, double[] b2)
        {
            double[] a = new double[]{
                b1[0], b1[1], b2[0], b2[1]
            };

            double[] maxBorders = { 180.0, 0.0 };
            foreach (double x in a)
            {
                if (x < maxBorders[0])
                    maxBorders[0] = x;
                if (x > maxBorders[1])
                    maxBorders[1] = x;
            }

            // Takes the largest angle below 90 and the smallest angle above 90. For inputs 2, 2,
            // 176 and 178 this gives [2,176]. Their gap of 174 is at least 180 - 15, so the
            // wrapped range is returned.
            double[] semiBorders = new double[] { maxBorders[0], maxBorders[1] };
            foreach (double x in a)
            {
                if (x < 90 && x > semiBorders[0])
                    semiBorders[0] = x;
                if (x > 90 && x < semiBorders[1])
                    semiBorders[1] = x;
            }

            //Fall regulär:
            if (Math.Abs(maxBorders[1] - maxBorders[0]) <= threshold)
            {
                return maxBorders;
            }
            else if (Math.Abs(semiBorders[1] - semiBorders[0]) >= 180 - threshold)
            {
                return semiBorders;
            }
            return null;
        }
        /// <summary>
        /// Clusters touch when any pair of their cells are the same cell or 8-neighbours. The check
        /// costs the product of the two cell counts.
        /// </summary>
        private bool CheckConnectivity(MergedSegment segment)
        {
            int dx, dy;
            foreach (Segment s1 in segments)
            {
                foreach (Segment s2 in segment.segments)
                {
                    dx = Math.Abs(s1.x - s2.x);
                    dy = Math.Abs(s1.y - s2.y);
                    if (dx <= 1 && dy <= 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// In a wrapped range, angles above 90 are shifted down by 180 before averaging. With
        /// weights 1 and 1, the angles 2 and 176 give (2 - 4) / 2 = -1, which becomes 179.
        /// </summary>
        private void CalculateWeightedAverage()
        {
            double difference = Math.Abs(borders[0] - borders[1]);
            int n = 0;
            double a = 0;
            foreach (Segment s in segments)
            {
                if (difference > threshold)
                {
                    Console.WriteLine("Stop");
                }
                if (difference > threshold && s.angle > 90)
                {
                    a += (s.angle - 180) * s.n;
                }
                else
                    a += s.angle * s.n;
                n += s.n;
            }
            a /= n;
            if (a < 0)
                a += 180;
            if (a == 0)
                Console.WriteLine("Stop");
            averageAngle = a;
        }
        /// <summary>
        /// If the ranges are incompatible or the cells don't touch, nothing changes and the caller
        /// is not told.
        /// </summary>
        public void AddMergedSegment(MergedSegment segment)
        {
            double[] mergedBorders = MergeBorders(borders, segment.borders);
            if (mergedBorders != null)
            {
                if(CheckConnectivity(segment))
                {
                    // The other cluster's Segment objects are added by reference, and that cluster
                    // keeps its own list.
                    segments.AddRange(segment.segments);
                    borders = mergedBorders;
                    CalculateWeightedAverage();
                }
            }
        }

        /// <summary>
        /// True exactly when AddMergedSegment would merge other. Equality therefore depends on both
        /// clusters' current contents.
        /// </summary>
        public bool Equals(MergedSegment other)
        {
            if (MergeBorders(this.borders, other.borders) != null)
            {
                if (CheckConnectivity(other))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A null argument gives false, and an argument of any other type throws instead of
        /// returning false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return base.Equals(obj);
            if (!(obj is MergedSegment))
                throw new InvalidCastException("The 'obj' argument is not a MergedSegment object.");
            else
                return Equals(obj as MergedSegment);
        }
        /// <summary>
        /// The constant hash sends every instance to the same bucket. Hash-based collections then
        /// decide by Equals alone.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
