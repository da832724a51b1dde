/*
 * A square WPF element that paints the stages of an edge-clustering Graph as layers on one
 * DrawingContext. OnRender draws a grid, then each layer whose static Settings flag is on and
 * whose stage the graph's ComputingStage has reached; later layers cover earlier ones. Raw points
 * and edges are scaled by windowSize over MaxPointValue. Grid-based layers are scaled by the cell
 * size, windowSize over Graph.Settings.GridSize. The Settings flags and colours are shared statics
 * that ControlMenu edits before it asks for a repaint.
 */
namespace EdgeClustering;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using System.Windows.Documents;
using CustomColorPicker;



class GraphDrawer : FrameworkElement
{
	Graph graph;
	int windowSize;

	/// <summary>
	/// Static fields, so every GraphDrawer and ControlMenu share one set of flags and colours.
	/// </summary>
	public struct Settings
	{
		public static bool graphEdgesVisible = true;
		public static bool segmentsVisible = false;
		public static bool mergedSegmentsVisible = false;
		public static bool kernelPeaksVisible = false;
		// Control Mesh Edges = Control Polygon
		public static bool controlMeshEdgesVisible = true;
		public static bool controlPointsVisible = false;

		public static bool controlMeshVisible = true;
		public static bool enhancedGraphVisible = true;

		public static Color GraphColor = Colors.Black;
		public static Color SegmentsColor = Colors.Red;
		public static Color MergedSegmentsColor = Colors.BlueViolet;
		public static Color KDEPeakColor = Colors.Green;
		public static Color ControlMeshEdgesColor = Colors.Aquamarine;
		public static Color ControlPointsColor = Colors.HotPink;
		public static Color ControlMeshColor = Colors.Green;
		public static Color EnhancedGraphColor = Colors.GreenYellow;

	}

	/// <summary>
	/// Write-only, and assigning a graph does not repaint; a caller has to invalidate the visual
	/// for the graph to show.
	/// </summary>
	public Graph Graph
	{
		set
		{
			graph = value;
		}
	}

	public GraphDrawer(int windowSize)
	{
		this.Width = windowSize;
		this.Height = windowSize;
		// Clipping to the square stops splines and labels that run past the edge from being drawn
		// outside it.
		this.Clip = new RectangleGeometry(new Rect(0, 0, windowSize, windowSize));
		this.ClipToBounds = true;
		this.windowSize = windowSize;
	}

	protected override void OnRender(DrawingContext dc)
	{
		// Nothing, not even the grid, is drawn before a graph is assigned.
		if (graph == null)
		{
			return;
		}

		DrawGrid(dc, Colors.Gray);

		// Points appear with the raw edges, or with the enhanced graph once stage 6 is reached.
		if ((Settings.enhancedGraphVisible && graph.ComputingStage >= 6) || Settings.graphEdgesVisible)
		{
			DrawGraphPoints(dc, graph.Points);
		}

		if (Settings.graphEdgesVisible)
		{
			DrawGraphEdges(dc, graph.SimpleEdges, Settings.GraphColor);
		}

		if (graph.ComputingStage >= 1 && Settings.segmentsVisible)
		{
			DrawSegmentAngles(dc, Settings.SegmentsColor, graph.Grid);
		}

		if (graph.ComputingStage >= 2 && Settings.kernelPeaksVisible)
		{
			DrawKernelPeak(dc, Settings.KDEPeakColor, graph.KernelPeaks);
		}

		if (graph.ComputingStage >= 3 && Settings.mergedSegmentsVisible)
		{
			DrawMergedSegments(dc, graph.MergedSegments, Settings.MergedSegmentsColor);
		}

		if (graph.ComputingStage >= 4 && Settings.controlMeshEdgesVisible)
		{
			DrawMeshEdges(dc, Settings.ControlMeshEdgesColor, graph.MeshEdges);
		}

		if (graph.ComputingStage >= 5 && Settings.controlMeshVisible)
		{
			DrawControlMesh(dc, Settings.ControlMeshColor, graph.ControlMesh.Edges, graph.ControlMesh.Vertices);
		}

		if (graph.ComputingStage >= 6 && Settings.controlPointsVisible)
		{
			DrawControlPoints(dc, Settings.ControlPointsColor, graph.EnhancedEdges);
		}

		if (graph.ComputingStage >= 6 && Settings.enhancedGraphVisible)
		{
			DrawEnhancedGraph(dc, Settings.EnhancedGraphColor, graph.EnhancedEdges);
		}
	}


	private void DrawEnhancedGraph(DrawingContext dc, Color c, List<EnhancedEdge> edges)
	{
		var brush = new SolidColorBrush(c);
		var pen = new Pen(brush, 4);

		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		foreach (var edge in edges)
		{
			List<Point> controlPoints = new List<Point>();

			var o1 = new ControlMeshVertex(edge.A.X, edge.A.Y);


			var o2 = new ControlMeshVertex(edge.B.X, edge.B.Y);
			Point p2;

			// The endpoint that CompareTo ranks first becomes the start, and the control points
			// are sorted from it. The path therefore runs from the start, through the control
			// points from nearest to farthest, to the other endpoint.
			if (o1.CompareTo(o2) < 0)
			{

				// Sorting reorders the edge's own list on every render.
				edge.SortControlPoints(o1.Point);
				controlPoints.Add(new Point(o1.X * cellSize, o1.Y * cellSize));
				p2 = o2.Point;
			}
			else
			{
				edge.SortControlPoints(o2.Point);
				controlPoints.Add(new Point(o2.X * cellSize, o2.Y * cellSize));

				p2 = o1.Point;
			}



			foreach (var cp in edge.ControlPoints)
			{
				controlPoints.Add(new Point(cp.X * cellSize, cp.Y * cellSize));
			}

			controlPoints.Add(new Point(p2.X * cellSize, p2.Y * cellSize));



			// The whole ordered point array goes to CardinalSpline with tension 0.5; an edge with
			// no control points passes just its two endpoints.
			dc.DrawGeometry(null, pen, CardinalSpline.CalculateCardinalSplinePath(controlPoints.ToArray(), 0.5));

		}
	}

	private void DrawControlPoints(DrawingContext dc, Color c, List<EnhancedEdge> edges)
	{
		var brush = new SolidColorBrush(c);
		var pen = new Pen(brush, 4);

		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		foreach (var edge in edges)
		{
			foreach (var p in edge.ControlPoints)
			{
				dc.DrawEllipse(null, pen, new Point(p.X * cellSize, p.Y * cellSize),4,4);
			}
		}
	}

	private void DrawControlMesh(DrawingContext dc, Color c, List<ControlMeshEdge> edges, List<ControlMeshVertex> vertices)
	{
		var brush = new SolidColorBrush(c);
		var pen = new Pen(brush, 3);

		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		foreach (var edge in edges)
		{
			dc.DrawLine(pen, new Point(edge.V1.X * cellSize, edge.V1.Y * cellSize), new Point(edge.V2.X * cellSize, edge.V2.Y * cellSize));
		}

		foreach (var v in vertices)
        {
			// Offsetting by 2 centres the 4×4 square on the vertex.
			dc.DrawRectangle(null, pen, new Rect(v.X * cellSize - 2, v.Y * cellSize - 2, 4, 4));
		}
	}

	private void DrawMeshEdges(DrawingContext dc, Color c, List<SimpleEdge> meshEdges)
	{
		var brush = new SolidColorBrush(c);
		var pen = new Pen(brush, 4);
		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		foreach (var edge in meshEdges)
		{
			Point a = new Point(edge.A.X * cellSize, edge.A.Y * cellSize);
			Point b = new Point(edge.B.X * cellSize, edge.B.Y * cellSize);

			dc.DrawLine(pen, a, b);
		}
	}

	private void DrawMergedSegments(DrawingContext dc, List<MergedSegment> mergedSegments, Color color)
	{
		var brush = new SolidColorBrush(color);
		var pen = new Pen(brush, 2);
		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		for (int i = 0; i < mergedSegments.Count; i++)
		{
			foreach (var segment in mergedSegments[i].segments)
			{
				// The merged-segment index is written at the cell centre, and the average angle,
				// with one decimal, sits at the cell's top-left corner. The German culture is
				// given only to FormattedText; string.Format uses the current culture.
				FormattedText text = new FormattedText(i + "",
					System.Globalization.CultureInfo.GetCultureInfo("de"),
					FlowDirection.LeftToRight,
					new Typeface("Verdana"),
					8,
					Brushes.Black);
				dc.DrawText(text, new Point((segment.x + 0.5) * cellSize, (segment.y + 0.5) * cellSize));

				FormattedText text2 = new FormattedText(string.Format("{0:0.0}", mergedSegments[i].averageAngle),
					System.Globalization.CultureInfo.GetCultureInfo("de"),
					FlowDirection.LeftToRight,
					new Typeface("Verdana"),
					4,
					Brushes.Gray);
				dc.DrawText(text2, new Point(segment.x * cellSize, segment.y * cellSize));

				DrawAngle(dc, pen, segment.x, segment.y, mergedSegments[i].averageAngle);
			}
		}
	}

	private void DrawKernelPeak(DrawingContext dc, Color color, double[,] kernelPeaks)
	{
		var brush = new SolidColorBrush(color);
		var pen = new Pen(brush, 2);
		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		for (int y = 0; y < Graph.Settings.GridSize; y++)
		{
			for (int x = 0; x < Graph.Settings.GridSize; x++)
			{
				// -1 marks a cell without a peak, matching what
				// KernelDensityEstimator.CalculateMaximum returns when a cell is below its
				// threshold.
				if (kernelPeaks[x, y] != -1)
				{
					DrawAngle(dc, pen, x, y, kernelPeaks[x, y]);
				}
			}
		}
	}

	private void DrawSegmentAngles(DrawingContext dc, Color color, ArrayList[,] grid)
	{
		var brush = new SolidColorBrush(color);
		var pen = new Pen(brush, 4);
		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		for (int y = 0; y < Graph.Settings.GridSize; y++)
		{
			for (int x = 0; x < Graph.Settings.GridSize; x++)
			{
				// Cells without segments hold null and are skipped; each stored angle is drawn as
				// its own line.
				if (grid[x, y] != null)
				{
					foreach (double value in grid[x, y])
					{
						DrawAngle(dc, pen, x, y, value);
					}
				}
			}
		}
	}

	private void DrawAngle(DrawingContext dc, Pen pen, int x, int y, double angle)
	{
		var cellSize = (double)windowSize / Graph.Settings.GridSize;

		// Draws a line one cell long through the cell centre, in the direction given in degrees.
		// Angle 0 in cell (2,3) with cellSize 10 runs from (30,35) to (20,35). Because screen y
		// grows downward, positive angles turn clockwise.
		Point p1 = new Point((x + 0.5 + Math.Cos(angle * Math.PI / 180) * 0.5) * cellSize,
							(y + 0.5 + Math.Sin(angle * Math.PI / 180) * 0.5) * cellSize);
		Point p2 = new Point((x + 0.5 - Math.Cos(angle * Math.PI / 180) * 0.5) * cellSize,
							(y + 0.5 - Math.Sin(angle * Math.PI / 180) * 0.5) * cellSize);
		dc.DrawLine(pen, p1, p2);
	}

	private void DrawGrid(DrawingContext dc, Color color)
	{
		var brush = new SolidColorBrush(color);
		var pen = new Pen(brush, 0.5);

		Point a, b;
		double cellSize = (double)windowSize / Graph.Settings.GridSize;

		a = new Point(0, 0);
		b = new Point(0, windowSize);
		// Drawing GridSize + 1 lines in each direction covers both outer borders; GridSize 10
		// gives 11 vertical and 11 horizontal lines.
		for (int i = 0; i <= Graph.Settings.GridSize; i++)
		{
			a.X = i * cellSize;
			b.X = i * cellSize;
			dc.DrawLine(pen, a, b);
		}

		a.X = 0;
		b.X = windowSize;
		for (int i = 0; i <= Graph.Settings.GridSize; i++)
		{
			a.Y = i * cellSize;
			b.Y = i * cellSize;
			dc.DrawLine(pen, a, b);
		}



	}

	private void DrawGraphPoints(DrawingContext dc, PointCollection points)
	{
		// Maps graph coordinates to pixels by the factor windowSize / MaxPointValue, unlike the
		// cell-size scale used by the grid layers.
		double scale = windowSize / graph.MaxPointValue;

		var brush = new SolidColorBrush(Colors.LightGreen);

		var pen = new Pen(brush, 4);
		foreach (Point p in points)
		{
			dc.DrawEllipse(null, pen, new Point(p.X * scale, p.Y * scale), 4, 4);
		}
	}

	private void DrawGraphEdges(DrawingContext dc, List<SimpleEdge> edges, Color color)
	{
		double scale = windowSize / graph.MaxPointValue;
		var brush = new SolidColorBrush(color);
		color.A = 255;

		var pen = new Pen(brush, 4);
		foreach (SimpleEdge e in edges)
		{
			dc.DrawLine(pen, new Point(e.A.X * scale, e.A.Y * scale), new Point(e.B.X * scale, e.B.Y * scale));
		}
	}

	/// <summary>
	/// Draws a fixed five-point spline in black with green circles on its points, independent of
	/// the graph and Settings.
	/// </summary>
	public void DrawStreamGeometry(DrawingContext dc)
	{
		SolidColorBrush blackBrush = new SolidColorBrush(Colors.Black);
		Pen blackPen = new Pen(blackBrush, 4);
		SolidColorBrush greenBrush = new SolidColorBrush(Colors.LightGreen);
		Pen greenPen = new Pen(greenBrush, 4);
		Point[] points = {new Point(100,50), new Point(50,200), new Point(200,200),
							  new Point(250,250), new Point(250,300)
							 };

		dc.DrawGeometry(null, blackPen, CardinalSpline.CalculateCardinalSplinePath(points, 0.5));

		foreach (Point p in points)
		{
			dc.DrawEllipse(null, greenPen, p, 4, 4);
		}
	}
}
