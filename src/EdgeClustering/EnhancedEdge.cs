/*
 * Wraps a SimpleEdge with an ordered list of control points that is used to bend the edge into a
 * spline. AddControlPoint skips a point that is already in the list, and SortControlPoints orders
 * the list by distance from a start point. Equality depends only on the wrapped edge, not on the
 * control points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EdgeClustering
{
	class EnhancedEdge : IEquatable<EnhancedEdge>
	{
		private SimpleEdge edge;
		private List<ControlMeshVertex> controlPoints = new List<ControlMeshVertex>();
		public List<ControlMeshVertex> ControlPoints { get { return controlPoints; } }
		public Point A
		{
			get
			{
				return edge.A;
			}
		}
		public Point B
		{
			get
			{
				return edge.B;
			}
		}

		public EnhancedEdge(SimpleEdge edge)
		{
			this.edge = edge;
		}

		/// <summary>
		/// Selection sort by Euclidean distance to startPoint, in ascending order; ties keep the
		/// earlier point because the test is strict. Distances 3, 1, 2 come out as 1, 2, 3. The old
		/// list is emptied and replaced, so a list obtained earlier from ControlPoints ends up
		/// empty.
		/// </summary>
		public void SortControlPoints(Point startPoint)
		{
			List<ControlMeshVertex> sorted = new List<ControlMeshVertex>();

			double 	minDist = double.MaxValue;
			int sortedPoints = controlPoints.Count;
			int minIndex = 0;
			for (int k = 0; k < sortedPoints; ++k)
			{
				int count = controlPoints.Count;
				for (int l = 0; l < count; ++l)
				{
					Point lastPoint = controlPoints[l].Point;
					double dist = (lastPoint - startPoint).Length;

					if (dist < minDist)
					{
						minDist = dist;
						minIndex = l;
					}

				}
				sorted.Add(controlPoints[minIndex]);
				controlPoints.RemoveAt(minIndex);
				minDist = double.MaxValue;
			}
			controlPoints = sorted;
		}

		public void AddControlPoint(Point p)
		{
			var cp = new ControlMeshVertex(p);
			// Contains uses ControlMeshVertex equality, so a second crossing at an equal vertex is
			// not added.
			if (!controlPoints.Contains(cp))
			{
				controlPoints.Add(cp);
			}

		}

		public bool Equals(EnhancedEdge other)
		{
			return edge.Equals(other.edge);
		}
	}
}
