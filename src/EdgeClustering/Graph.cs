/*
 * Runs the edge-clustering pipeline over a set of straight edges, loaded from XML or generated at
 * random. Coordinates are scaled into a square grid of Settings.GridSize cells per side, and each
 * cell collects the Alpha values of the edges crossing it. A kernel density estimate then finds
 * each cell's peak, occupied cells are merged into segments, and each merged segment may yield a
 * mesh edge. The ControlMesh triangulates the mesh edges and splits the original edges into
 * enhanced edges. Compute runs these stages in a fixed order because each stage reads the field
 * the previous one filled, and the static gridScale and Settings are shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace EdgeClustering
{
    class Graph
    {
        // grid size and radius of the circle of interest, from Edge Clustering Using Local Neighborhood Graph/Implementation

        #region computed properties

        // represents the stage of computing that is being run now
        private int stage;
        /// <summary>
        /// Counts the stages Compute has completed: 0 while the grid is being filled and 6 once
        /// enhanced edges exist, so its value tells which result fields have been refilled so far.
        /// </summary>
        public int ComputingStage { get { return stage; } }

        /// <summary>
        /// Input edges in original coordinates; ControlMesh.Intersect scales new copies, so these
        /// stay unscaled.
        /// </summary>
        private List<SimpleEdge> simpleEdges;
        public List<SimpleEdge> SimpleEdges { get { return simpleEdges; } }

        private PointCollection points;
        public PointCollection Points { get { return points; } }

        /// <summary>
        /// Indexed [x, y] in cell units. A cell stays null until an edge crosses it; after that it
        /// holds the boxed Alpha value of each crossing edge, possibly twice for one edge.
        /// </summary>
        private ArrayList[,] grid;
        public ArrayList[,] Grid { get { return grid; } }

        /// <summary>
        /// Same shape as the grid; -1 marks a cell that no edge crossed, and MergeSegments relies
        /// on that marker to skip it.
        /// </summary>
        private double[,] kernelPeaks;
        public double[,] KernelPeaks { get { return kernelPeaks; } }

        private List<MergedSegment> mergedSegments;
        public List<MergedSegment> MergedSegments { get { return mergedSegments; } }

        private List<SimpleEdge> meshEdges;
        public List<SimpleEdge> MeshEdges { get { return meshEdges; } }

        /// <summary>
        /// Output of the last stage, in cell units, since ControlMesh.Intersect divides the
        /// original coordinates by gridScale.
        /// </summary>
        private List<EnhancedEdge> enhancedEdges;
        public List<EnhancedEdge> EnhancedEdges { get { return enhancedEdges; } }

        private ControlMesh controlMesh = new ControlMesh();
        public ControlMesh ControlMesh { get { return controlMesh; } }
        /// <summary>
        /// Side length of one grid cell in input units. It is static so ControlMesh.Intersect can
        /// scale edges without a Graph reference, and any Graph that recomputes it changes the
        /// value for all others.
        /// </summary>
        public static double gridScale;
        /// <summary>
        /// Largest coordinate of any point, enlarged by Settings.Border; the grid spans 0 to this
        /// value on both axes.
        /// </summary>
        private double maxPointValue;
        public double MaxPointValue { get { return maxPointValue; } }
        /* 
         * Settings is parameters class
         */
        public struct Settings
        {
            /// <summary>
            /// Static fields, so these values are shared by every Graph and are changed globally by
            /// XMLData.ReadSettings.
            /// </summary>
            private static int gridSize = 5;
            private static double kdeRadius = 30;
            private static int kdeHistogramSize = 360;
            private static double kdeThreshold = 0.01;
            /// <summary>
            /// Fraction added to the largest coordinate before it is split into cells. With 0.01, a
            /// coordinate equal to the maximum lands just below GridSize in cell units, so its cell
            /// index stays in range.
            /// </summary>
            private static double border = 0.01;

            public static int GridSize { get { return gridSize; } set { gridSize = value; } }
            public static double KdeRadius { get { return kdeRadius; } set { kdeRadius = value; } }
            public static int KdeHistogramSize { get { return kdeHistogramSize; } set { kdeHistogramSize = value; } }
            public static double KdeThreshold { get { return kdeThreshold; } set { kdeThreshold = value; } }
            public static double Border { get { return border; } set { border = value; } }
        }
        #endregion
        #region initialization
        /// <summary>
        /// Random points are drawn from [0, 100) on each axis.
        /// </summary>
        private static double randomWidth = 100;
        private static double randomHeight = 100;
        /// <summary>
        /// Both constructors load edges and then set gridScale, so the scale matches this graph
        /// even before Compute runs.
        /// </summary>
        public Graph(int points, int edges)
        {
            RandomInit(points, edges);
            CalcGridScale();
        }
        public Graph(string filename)
        {
            ReadXMLInit(filename);
            CalcGridScale();
        }
        public void WriteXMLGraph(String filename)
        {
            XMLData.WriteLinkedNodes(simpleEdges, filename);
        }
        public void ReadXMLInit(String filename)
        {
            simpleEdges = XMLData.ReadLinkedNodes(filename);
            // Points are the distinct endpoints: Contains compares coordinates, so an endpoint
            // shared by several edges is stored once.
            points = new PointCollection();
            foreach (SimpleEdge s in simpleEdges)
            {
                if (!points.Contains(s.A))
                    points.Add(s.A);
                if (!points.Contains(s.B))
                    points.Add(s.B);
            }
        }

        // defual init to check unit tests
        private void TestInit(int size)
        {
            // size only sets the initial capacities; six fixed points are paired into three edges,
            // with each edge joining two consecutive points.
            points = new PointCollection(size);
            points.Add(new Point(4.3, 4.15));
            points.Add(new Point(19.8, 4.15));
            points.Add(new Point(16.6, 3.35));
            points.Add(new Point(20.8, 3.35));
            points.Add(new Point(1.3, 5));
            points.Add(new Point(10.9, 5));
            simpleEdges = new List<SimpleEdge>(size);
            simpleEdges.Add(new SimpleEdge(points[0], points[1]));
            simpleEdges.Add(new SimpleEdge(points[2], points[3]));
            simpleEdges.Add(new SimpleEdge(points[4], points[5]));
        }

        // random init, points count, edges per each point
        private void RandomInit(int numofPoints, int numofEdges)
        {
            points = new PointCollection(numofPoints);
            Random random = new Random();
            int index;
            double x, y;
            for (int i = 0; i < numofPoints; i++)
            {
                x = random.NextDouble() * randomWidth;
                y = random.NextDouble() * randomHeight;
                points.Add(new Point(x, y));
            }

            // Each point gets numofEdges edges, so the list holds numofPoints * numofEdges edges;
            // the same pair may be picked more than once or in both directions.
            simpleEdges = new List<SimpleEdge>(numofPoints * numofEdges);
            foreach (Point P in points)
            {
                for (int i = 0; i < numofEdges; i++)
                {
                    // Needs at least two points with different coordinates; if there is only one
                    // distinct point, the loop keeps drawing.
                    do // ensure `random != P` due to possible attribute differences (custom points).
                        index = random.Next(points.Count);
                    while (points[index] == P);
                    simpleEdges.Add(new SimpleEdge(P, points[index]));
                }
            }
        }
        private void CalcGridScale()
        {
            // With no points loaded, the previous static gridScale is left as it was.
            if (points == null) return;
            // Maxima start at 0, so negative coordinates never enlarge the grid.
            double maxY = 0;
            double maxX = 0;
            foreach (Point p in points)
            {
                maxX = p.X > maxX ? p.X : maxX;
                maxY = p.Y > maxY ? p.Y : maxY;
            }
            // Example: maxX 80, maxY 95, Border 0.01 and GridSize 5 give maxPointValue 95.95 and
            // gridScale 19.19, so a point at y = 95 maps to 4.95, which is cell 4.
            maxPointValue = Math.Max(maxX, maxY) * (1 + Settings.Border);
            gridScale = maxPointValue / Settings.GridSize;
        }
        #endregion

        /*
         * performs all required computations 
         */
        public void Compute()
        {
            // Recomputing gridScale first makes any change to Border or GridSize since
            // construction take effect.
            stage = 0;
            CalcGridScale();
            CalculateGridElements();
            stage++;
            CalculateKDEPeaks();
            stage++;
            MergeSegments();
            stage++;
            ComputeMeshEdges();
            stage++;
            controlMesh.CalculateControlMesh(meshEdges);
            stage++;
            enhancedEdges = controlMesh.Intersect(simpleEdges);
            stage++;
        }

        public void MoveControlMeshVertex(Point position, Vector move)
        {
            position.X /= gridScale;
            position.Y /= gridScale;
        }

        #region computing methods

        /*
         * iterates through the simpleEdges and fills gridEdges
         */
        public void CalculateGridElements()
        {
            // init grid as a gridSize x gridSize grid, each containing an array of angles (arrayList)
            grid = new ArrayList[Settings.GridSize, Settings.GridSize];
            foreach (SimpleEdge edge in simpleEdges)
            {
                // The slope of a vertical edge is positive or negative infinity, which the
                // crossing formulas in FillGrid still handle; a zero-length edge is rejected
                // inside FillGrid.
                double deltaX = (edge.B.X - edge.A.X);
                double deltaY = (edge.B.Y - edge.A.Y);
                double deltaValue = deltaY / deltaX;

                // Endpoints are passed in cell units, so their integer parts are cell indices.
                FillGrid(deltaValue, edge.Alpha,
                    edge.A.X / gridScale, edge.B.X / gridScale, edge.A.Y / gridScale, edge.B.Y / gridScale);
            }
        }

        /// <summary>
        /// Adds angle to the cells the segment from A to B passes through, in cell units. A's cell
        /// is added first. The first walk visits each vertical grid line strictly between Ax and Bx
        /// and adds the cell entered there, at the crossing height; the second walk does the same
        /// for horizontal lines. Example: A (0.5, 0.5), B (2.5, 1.5), slope 0.5. A adds (0,0).
        /// Lines x = 1 and 2 cross at y 0.75 and 1.25, adding (1,0) and (2,1). Line y = 1 crosses
        /// at x 1.5, adding (1,1).
        /// </summary>
        public void FillGrid(double deltavalue, double angle, double Ax, double Bx, double Ay, double By)
        {
            // Zero-length edges add nothing.
            if ((Ax == Bx && Ay == By) || deltavalue == double.NaN) return;

            int x = (int)Ax;

            // Each call writes the scaled endpoints to the console.
            System.Console.WriteLine("(" + Ax + ", " + Ay + ") - (" + Bx + ", " + By + ")");

            // calculate sized of bounding box:
            int minCellX = (int)Math.Min(Ax, Bx);
            // Bounding box of the segment in cell indices; a crossing computed outside it is
            // skipped.
            int maxCellX = (int)Math.Max(Ax, Bx);
            int minCellY = (int)Math.Min(Ay, By);
            int maxCellY = (int)Math.Max(Ay, By);
            // A's own cell is filled without a bounds check, so A must lie inside the grid in cell
            // units; CalcGridScale's border ensures this for non-negative coordinates.
            if (grid[x, (int)Ay] == null) // constant `y` search
                grid[x, (int)Ay] = new ArrayList();
            grid[x, (int)Ay].Add(angle);

            if (Ax < Bx)
                for (x++; x < Bx; x++) // fill in-between areas
                {
                    // Height at which the segment meets the vertical line x, truncated to a row
                    // index.
                    int y = (int)(Ay + (x - Ax) * deltavalue);

                    if (y < 0 || y >= grid.GetLength(1) || y > maxCellY || y < minCellY)
                        continue; // bad code fix in order not to create large indices

                    if (grid[x, y] == null)
                        grid[x, y] = new ArrayList();
                    grid[x, y].Add(angle);
                }
            else
                for (; x > Bx; x--) // fill in-between areas
                {
                    // Moving left, line x separates cells x - 1 and x, and the segment enters x -
                    // 1; that is why this walk uses the x - 1 index and the x < 1 guard.
                    int y = (int)(Ay + (x - Ax) * deltavalue);
                    if (y < 0 || y >= grid.GetLength(1) || y > maxCellY || y < minCellY || x < 1)
                        continue; // bad code fix in order not to create large indices

                    if (grid[x - 1, y] == null)
                        grid[x - 1, y] = new ArrayList();
                    grid[x - 1, y].Add(angle);
                }

            int b = (int)Ay;
            // Covers crossings of horizontal lines, which the column walk misses for steep edges;
            // a cell reached by both walks receives the same angle twice.
            if (Ay < By)
                for (b++; b < By; b++) // fill in-between areas in the other way: by height, instead of by width
                {
                    // Inverse of the slope formula: the column where the segment meets row line b.
                    // With infinite slope this reduces to Ax.
                    int a = (int)((b - Ay) / deltavalue + Ax);

                    if (a < 0 || a >= grid.GetLength(0) || a > maxCellX || a < minCellX)
                        continue; // bad code fix in order not to create large indices

                    if (grid[a, b] == null)
                        grid[a, b] = new ArrayList();
                    grid[a, b].Add(angle);
                }
            else
                for (; b > By; b--) // fill in-between areas in the other way: by height, instead of by width
                {
                    int a = (int)((b - Ay) / deltavalue + Ax);
                    // As in the leftward walk, moving down enters row b - 1, hence the b - 1 index
                    // and the b < 1 guard.
                    if (a < 0 || a >= grid.GetLength(0) || a > maxCellX || a < minCellX || b < 1)
                        continue; // bad code fix in order not to create large indices

                    if (grid[a, b - 1] == null)
                        grid[a, b - 1] = new ArrayList();
                    grid[a, b - 1].Add(angle);
                }
        }

        /*
         * iterates through gridEdges and locates peaks
         */
        public void CalculateKDEPeaks()
        {
            // The estimator's histogram size and kernel are static and are set here before any
            // cell is evaluated, so every cell uses the current Settings.
            KernelDensityEstimator.HistogramSize = Settings.KdeHistogramSize;
            KernelDensityEstimator.GenerateKernel(Settings.KdeRadius);
            kernelPeaks = new double[Settings.GridSize, Settings.GridSize];
            for (int X = 0; X < Settings.GridSize; X++)
            {
                for (int Y = 0; Y < Settings.GridSize; Y++)
                {
                    if (grid[X, Y] != null)
                    {
                        // ToArray(typeof(double)) requires every stored Alpha to be a boxed
                        // double.
                        kernelPeaks[X, Y] = KernelDensityEstimator.CalculateMaximum(
                            (double[])grid[X, Y].ToArray(typeof(double)), Settings.KdeThreshold);
                    }
                    else
                        kernelPeaks[X, Y] = -1;
                }
            }
        }

        /*
         * merges segmentsto MergedSegments list
         */
        public void MergeSegments()
        {
            // A fresh list on each run, so repeated Compute calls do not accumulate segments.
            mergedSegments = new List<MergedSegment>();
            for (int X = 0; X < Settings.GridSize; X++)
            {
                for (int Y = 0; Y < Settings.GridSize; Y++)
                {
                    if (kernelPeaks[X, Y] != -1)
                    {
                        // Each occupied cell starts as a one-cell segment carrying its peak and
                        // the number of values stored in the cell.
                        MergedSegment tempMergedSegment = new MergedSegment(
                            new MergedSegment.Segment(X, Y, kernelPeaks[X, Y], grid[X, Y].Count));
                        // IndexOf uses MergedSegment's equality. Each existing entry equal to the
                        // new segment is folded into it and removed, and the search runs again
                        // after each fold, so no equal entry remains when the new segment is
                        // added.
                        int index = mergedSegments.IndexOf(tempMergedSegment);
                        while (index != -1)
                        {
                            tempMergedSegment.AddMergedSegment(mergedSegments[index]);
                            mergedSegments.RemoveAt(index);
                            index = mergedSegments.IndexOf(tempMergedSegment);
                        }
                        mergedSegments.Add(tempMergedSegment);
                    }
                }
            }
        }

        /*
         * iterates through merged segments and computes mesh edges
         */
        private void ComputeMeshEdges()
        {
            meshEdges = new List<SimpleEdge>();
            SimpleEdge tempMeshEdge;
            foreach (MergedSegment ms in mergedSegments)
            {
                // A null result means the merged segment yields no mesh edge, so nothing is added
                // for it.
                if ((tempMeshEdge = ms.CalculateMeshEdge()) != null)
                    meshEdges.Add(tempMeshEdge);
            }
        }
        #endregion
    }
}
