/*
 * Builds a WPF StreamGeometry that draws a smooth open curve through every given point.
 * CalculateControlPoints expands n input points into 3n-2 points: the start point, then for each
 * cubic Bézier piece two control points and the piece's end point. The path builder then reads
 * them three at a time. Interior control points sit on a line through the anchor parallel to the
 * chord between its neighbours (CalculateCurve), and the two end control points sit part-way
 * toward the adjacent point (CalculateEnd); both offsets scale with tension/3.
 */
using System.Windows;
using System.Windows.Media;
namespace EdgeClustering
{
    static class CardinalSpline
    {
        /// <summary>
        /// Needs at least two points, and n points give n-1 Bézier pieces. A tension of 0 puts
        /// every control point on its anchor, so the result is a polyline.
        /// </summary>
        public static StreamGeometry CalculateCardinalSplinePath(Point[] points, double tension)
        {
            Point[] cPoints = CalculateControlPoints(points, tension);

            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext ctx = g.Open())
            {
                ctx.BeginFigure(cPoints[0], true, false);
                for(int i = 1; i < cPoints.Length;i+=3)
                {
                    ctx.BezierTo(cPoints[i], cPoints[i+1], cPoints[i+2], true, false);
                }
            }
            return g;
        }

        private static Point[] CalculateControlPoints(Point[] points, double tension)
        {
            //Dreischrittweise Kontrollpunkte + End-Punkte einfügen
            int l = points.Length * 3 - 2;
            Point[] controlPoints = new Point[l];

            //Tension von 0 bis 1 interpretieren
            double tensionCorrected = tension * 1.0 / 3.0;

            controlPoints[0] = points[0];   //Ziehe von links bis fast zur Mitte
            controlPoints[1] = CalculateEnd(points[0], points[1], tensionCorrected);    //Mitte

            // Interior anchor i+1 lands at index 3i+3, with its incoming control point just before
            // it and its outgoing control point just after it.
            for (int i = 0; i < points.Length-2; i++)
            {
                Point[] split = new Point[3];
                split[0] = points[i];
                split[1] = points[i + 1];
                split[2] = points[i + 2];
                Point[] p = CalculateCurve(split, tensionCorrected);
                controlPoints[3 * i + 2] = p[0];
                controlPoints[3 * i + 3] = points[i + 1];
                controlPoints[3 * i + 4] = p[1];
            }

            //Letzen beiden (Mitte+End) Punkte einfügen
            controlPoints[l - 2] = CalculateEnd(points[points.Length - 1], points[points.Length - 2], tensionCorrected);
            controlPoints[l - 1] = points[points.Length - 1];

            return controlPoints;
        }

        //Berechnet den Mittelpunkt zweier Punkte für ein Ende der Kurve.
        //(Von einem Endpunkte weg zum nächsten)
        private static Point CalculateEnd(Point end, Point other, double tension)
        {
            return new Point(tension*(other.X-end.X)+end.X,
                tension*(other.Y-end.Y)+end.Y);
        }

        //p[0] ---> p[1] ---> p[2]
        private static Point[] CalculateCurve(Point[] p, double tension)
        {
            double deltaX = p[2].X - p[0].X;
            double deltaY = p[2].Y - p[0].Y;
            Point[] points = new Point[2];
            points[0] = new Point(p[1].X - deltaX * tension,
                p[1].Y - deltaY * tension);
            points[1] = new Point(p[1].X + deltaX * tension,
                p[1].Y + deltaY * tension);
            return points;
        }

    }
}
