/*
 * A control-mesh edge between two vertices that keeps an integer bounding box and can place
 * control points on the graph edges it crosses. Intersect tests each enhanced edge's box against
 * this box and then solves the line–line intersection. It keeps only crossings that lie inside
 * both segments. It averages them and hands that one mean point to every crossed edge through
 * AddControlPoint. Setting V1 or V2 widens the cached box.
 */
using System.Collections.Generic;
using System.Windows;

namespace EdgeClustering
{
	class ControlMeshEdge : System.IEquatable<ControlMeshEdge>
	{
		private ControlMeshVertex v1;
		private ControlMeshVertex v2;
		/// <summary>
		/// Layout is [axis, bound]: row 0 is x and row 1 is y; column 0 is the floored minimum and
		/// column 1 is the floored maximum plus one. For v1=(2.3,5.7) and v2=(4.9,1.2) this gives x
		/// [2,5] and y [1,6].
		/// </summary>
		private int[,] bbox;
		public ControlMeshVertex V1
		{
			get
			{
				return v1;
			}
			set
			{
				v1 = value;
				UpdateBoundingBox();
			}
		}
		public ControlMeshVertex V2
		{
			get
			{
				return v2;
			}
			set
			{
				v2 = value;
				UpdateBoundingBox();
			}
		}

		public ControlMeshEdge(ref ControlMeshVertex v1, ref ControlMeshVertex v2)
		{
			this.v1 = v1;
			this.v2 = v2;

			UpdateBoundingBox();
		}

		/// <summary>
		/// Direction is ignored, so a side shared by two triangles is the same edge from either.
		/// </summary>
		public bool Equals(ControlMeshEdge other)
		{
			return (v1.Equals(other.v1) && v2.Equals(other.v2)) || (v1.Equals(other.v2) && v2.Equals(other.v1));
		}

		public void Intersect(ref List<EnhancedEdge> edges)
		{
			int[,] edgeBox;
			List<EnhancedEdge> intersectingEdges = new List<EnhancedEdge>();
			List<Vector> intersectionPoints = new List<Vector>();
			Vector p1 = new Vector(v1.X, v1.Y);
			Vector p2 = new Vector(v2.X, v2.Y);
			Vector p0 = p2 - p1;
			// The slope of this edge is infinite or NaN when the edge is vertical, which is why
			// the p0.X == 0 case below does not use it.
			double m1 = p0.Y / p0.X;
			Vector p3, p4, p5;
			double vYZero = 0;
			double sY = 0;
			Vector intersection;
			for (int i = 0; i < edges.Count; i++)
			{
				edgeBox = CalculateBoundingBoxFor(edges[i]);
				// Inclusive interval overlap on both axes; edges whose boxes miss this one are
				// skipped without any line math.
				if (bbox[0, 0] <= edgeBox[0, 1] && bbox[0, 1] >= edgeBox[0, 0]
					&& bbox[1, 0] <= edgeBox[1, 1] && bbox[1, 1] >= edgeBox[1, 0])
				{
					p3 = new Vector(edges[i].A.X, edges[i].A.Y);
					p4 = new Vector(edges[i].B.X, edges[i].B.Y);

					p5 = p4 - p3;

					if (p0.X != 0)
					{
						// Solving p3 + s*p5 on the line y = p1.Y + m1*(x - p1.X) gives s*(p5.Y -
						// m1*p5.X) = p1.Y + m1*p3.X - m1*p1.X - p3.Y. A zero factor means the
						// lines are parallel, so there is no single crossing.
						vYZero = p5.Y - p5.X * m1;
						if (vYZero == 0)
						{
							continue;
						}

						sY = (p1.Y + m1 * p3.X - m1 * p1.X - p3.Y) / vYZero;

						intersection = p3 + p5 * sY;
					}
					else if (p5.X == 0)
					{
						// Both edges are vertical and therefore parallel, so there is no crossing.
						continue;
					}
					else
					{
						// This edge is vertical, so the crossing lies at x = p1.X on the graph
						// edge's line.
						double intY = p3.Y + p5.Y / p5.X * (p1.X - p3.X);
						intersection = new Vector(p1.X, intY);
					}

					// The crossing of the two infinite lines counts only if it lies within both
					// segments' x and y spans, endpoints included.
					if ((intersection.X >= p3.X && intersection.X <= p4.X) || (intersection.X >= p4.X && intersection.X <= p3.X))
					{
						if ((intersection.Y >= p3.Y && intersection.Y <= p4.Y) || (intersection.Y >= p4.Y && intersection.Y <= p3.Y))
						{
							if ((intersection.X >= p1.X && intersection.X <= p2.X) || (intersection.X >= p2.X && intersection.X <= p1.X))
							{

								if ((intersection.Y >= p1.Y && intersection.Y <= p2.Y) || (intersection.Y >= p2.Y && intersection.Y <= p1.Y))
								{

									intersectingEdges.Add(edges[i]);
									intersectionPoints.Add(intersection);
								}
							}
						}
					}
				}

			}

			if (intersectionPoints.Count == 0)
			{
				return;
			}

			// All crossings of this one mesh edge collapse to their mean. Crossings at (1,1) and
			// (3,5) give (2,3), which is added to both edges.
			Vector meanIntersection = new Vector();
			foreach (var i in intersectionPoints)
			{
				meanIntersection += i;
			}
			meanIntersection /= intersectionPoints.Count;

			Point intersectionPoint = new Point(meanIntersection.X, meanIntersection.Y);
			foreach (var e in intersectingEdges)
			{
				e.AddControlPoint(intersectionPoint);
			}
		}

		/// <summary>
		/// Same layout and rounding as bbox, but built fresh from the graph edge's endpoints A and
		/// B.
		/// </summary>
		private int[,] CalculateBoundingBoxFor(EnhancedEdge ee)
		{
			int[,] box = new int[2, 2];
			box[0, 0] = int.MaxValue;
			box[1, 0] = int.MaxValue;
			if (ee.A.X > box[0, 1])
			{
				box[0, 1] = (int)ee.A.X + 1;
			}
			if (ee.A.X < box[0, 0])
			{
				box[0, 0] = (int)ee.A.X;
			}
			if (ee.A.Y > box[1, 1])
			{
				box[1, 1] = (int)ee.A.Y + 1;
			}
			if (ee.A.Y < box[1, 0])
			{
				box[1, 0] = (int)ee.A.Y;
			}

			if (ee.B.X > box[0, 1])
			{
				box[0, 1] = (int)ee.B.X + 1;
			}
			if (ee.B.X < box[0, 0])
			{
				box[0, 0] = (int)ee.B.X;
			}
			if (ee.B.Y > box[1, 1])
			{
				box[1, 1] = (int)ee.B.Y + 1;
			}
			if (ee.B.Y < box[1, 0])
			{
				box[1, 0] = (int)ee.B.Y;
			}
			return box;
		}

		private void UpdateBoundingBox()
		{
			// Created on first use with the minima at int.MaxValue so that the first vertex sets
			// them. After that, each call only widens the box.
			if (bbox == null)
			{
				bbox = new int[2, 2];
				bbox[0, 0] = int.MaxValue;
				bbox[1, 0] = int.MaxValue;
			}
			if (v1.X > bbox[0, 1])
			{
				bbox[0, 1] = (int)v1.X + 1;
			}
			if (v1.X < bbox[0, 0])
			{
				bbox[0, 0] = (int)v1.X;
			}
			if (v1.Y > bbox[1, 1])
			{
				bbox[1, 1] = (int)v1.Y + 1;
			}
			if (v1.Y < bbox[1, 0])
			{
				bbox[1, 0] = (int)v1.Y;
			}

			if (v2.X > bbox[0, 1])
			{
				bbox[0, 1] = (int)v2.X + 1;
			}
			if (v2.X < bbox[0, 0])
			{
				bbox[0, 0] = (int)v2.X;
			}
			if (v2.Y > bbox[1, 1])
			{
				bbox[1, 1] = (int)v2.Y + 1;
			}
			if (v2.Y < bbox[1, 0])
			{
				bbox[1, 0] = (int)v2.Y;
			}
		}
	}
}
