/*
 * Bowyer–Watson Delaunay triangulation of ControlMeshVertex points, returning triangles as index
 * triples into the input list. A super-triangle that encloses all points is appended first. Each
 * point is then inserted by removing every triangle whose circumcircle holds it and joining the
 * boundary edges of the resulting hole to the point. Finally, triangles touching the
 * super-triangle are dropped. The caller's list grows by three vertices during the call and is
 * shortened again at the end.
 */
using EdgeClustering;
using System;
using System.Collections.Generic;
using Triangulator.Geometry;

namespace Triangulator
{
	public class Delaunay
	{

		public static List<Triangle> Triangulate(List<ControlMeshVertex> Vertex)
		{
			int nv = Vertex.Count;

			// Fewer than three points give null, not an empty list.
			if (nv < 3)
				return null;

			// A cap on the working triangle count; going past it throws ApplicationException.
			int maxTriangles = 4 * nv;

			double xmin = Vertex[0].X;
			double ymin = Vertex[0].Y;

			double xmax = xmin, ymax = ymin;

			for (int i = 1; i < nv; ++i)
			{
				if (Vertex[i].X < xmin)
					xmin = Vertex[i].X;


				if (Vertex[i].X > xmax)
					xmax = Vertex[i].X;


				if (Vertex[i].Y < ymin)
					ymin = Vertex[i].Y;

				if (Vertex[i].Y > ymax)
					ymax = Vertex[i].Y;
			}

			double dx = xmax - xmin;
			double dy = ymax - ymin;
			double dmax = (dx > dy) ? dx : dy;
			double xmid = (xmax + xmin) * 0.5;
			double ymid = (ymax + ymin) * 0.5;

			// The super-triangle corners sit at indices nv, nv+1 and nv+2. For points spanning x
			// 0..10 and y 0..4, dmax is 10 and the midpoint is (5,2), giving (-15,-8), (5,22) and
			// (25,-8).
			Vertex.Add(new ControlMeshVertex(xmid - 2 * dmax, ymid - dmax));
			Vertex.Add(new ControlMeshVertex(xmid, ymid + 2 * dmax));
			Vertex.Add(new ControlMeshVertex(xmid + 2 * dmax, ymid - dmax));

			List<Triangle> triangles = new List<Triangle>();

			triangles.Add(new Triangle(nv, nv + 1, nv + 2));

			for (int i = 0; i < nv; ++i)
			{
				List<Edge> edges = new List<Edge>();

				for (int j = 0; j < triangles.Count; ++j)
				{
					if (InCircle(Vertex[i],
						Vertex[triangles[j].p1],
						Vertex[triangles[j].p2],
						Vertex[triangles[j].p3]))
					{
						edges.Add(new Edge(triangles[j].p1, triangles[j].p2));
						edges.Add(new Edge(triangles[j].p2, triangles[j].p3));
						edges.Add(new Edge(triangles[j].p3, triangles[j].p1));
						triangles.RemoveAt(j);
						--j;
					}
				}

				if (i < nv)
				{
					// An edge listed twice is shared by two removed triangles and lies inside the
					// hole, so both copies go. k is removed before j because k > j, which keeps
					// j's index valid.
					for (int j = edges.Count - 2; j >= 0; --j)
					{
						for (int k = edges.Count - 1; k >= j + 1; --k)
						{
							if (edges[j].Equals(edges[k]))
							{
								edges.RemoveAt(k);
								edges.RemoveAt(j);
								--k;
							}
						}
					}

					for (int j = 0; j < edges.Count; ++j)
					{
						if (triangles.Count >= maxTriangles) throw new ApplicationException("Exceeded maximum edges");
						triangles.Add(new Triangle(edges[j].p1, edges[j].p2, i));
					}

					edges.Clear();
					edges = null;
				}
			}

			for (int i = triangles.Count - 1; i >= 0; --i)
			{
				// Indices at or above nv belong to the super-triangle's corners.
				if (triangles[i].p1 >= nv ||
					triangles[i].p2 >= nv ||
					triangles[i].p3 >= nv)
				{
					triangles.RemoveAt(i);
				}
			}

			Vertex.RemoveAt(Vertex.Count - 1);
			Vertex.RemoveAt(Vertex.Count - 1);
			Vertex.RemoveAt(Vertex.Count - 1);
			triangles.TrimExcess();
			return triangles;
		}

		static bool InCircle(ControlMeshVertex p, ControlMeshVertex p1, ControlMeshVertex p2, ControlMeshVertex p3)
		{
			// Three points on one horizontal line have no circumcircle, so no point counts as
			// inside.
			if (Math.Abs(p1.Y - p2.Y) < double.Epsilon && Math.Abs(p2.Y - p3.Y) < double.Epsilon)
				return false;


			double m1, m2, mx1, mx2, my1, my2, xc, yc;

			// A horizontal side has a vertical perpendicular bisector, so the centre's x is that
			// side's midpoint and y comes from the other bisector. For (0,0), (2,0), (0,2) the
			// centre is (1,1) with squared radius 2.
			if (Math.Abs(p2.Y - p1.Y) < double.Epsilon)
			{
				m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
				mx2 = (p2.X + p3.X) * 0.5;
				my2 = (p2.Y + p3.Y) * 0.5;
				xc = (p2.X + p1.X) * 0.5;
				yc = m2 * (xc - mx2) + my2;
			}
			else if (Math.Abs(p3.Y - p2.Y) < double.Epsilon)
			{
				m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
				mx1 = (p1.X + p2.X) * 0.5;
				my1 = (p1.Y + p2.Y) * 0.5;
				xc = (p3.X + p2.X) * 0.5;
				yc = m1 * (xc - mx1) + my1;
			}
			else
			{
				m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
				m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
				mx1 = (p1.X + p2.X) * 0.5;
				mx2 = (p2.X + p3.X) * 0.5;
				my1 = (p1.Y + p2.Y) * 0.5;
				my2 = (p2.Y + p3.Y) * 0.5;
				xc = (m1 * mx1 - m2 * mx2 + my2 - my1) / (m1 - m2);
				yc = m1 * (xc - mx1) + my1;
			}

			double dx = p2.X - xc;
			double dy = p2.Y - yc;
			double rsqr = dx * dx + dy * dy;

			dx = p.X - xc;
			dy = p.Y - yc;
			double drsqr = dx * dx + dy * dy;

			// Points exactly on the circle count as inside.
			return (drsqr <= rsqr);
		}
	}
}
