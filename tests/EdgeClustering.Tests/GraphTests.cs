using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using EdgeClustering;
using Xunit;

namespace EdgeClustering.Tests
{
    public class GraphTests
    {
        // Both Graph constructors build a WPF PointCollection, which cannot load here; FillGrid
        // itself needs only the grid, which CalculateGridElements would create.
        private static Graph EmptyGrid()
        {
            var graph = (Graph)RuntimeHelpers.GetUninitializedObject(typeof(Graph));
            typeof(Graph).GetField("grid", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(graph, new ArrayList[5, 5]);
            return graph;
        }

        [Fact]
        public void EdgeAgainstTheAxesFillsEveryCellItCrosses()
        {
            // Right to left along row 0: columns 3, 2 and 1.
            var leftward = EmptyGrid();
            leftward.FillGrid(0 / -2.0, 0, 3.5, 1.5, 0.5, 0.5);
            Assert.NotNull(leftward.Grid[3, 0]);
            Assert.NotNull(leftward.Grid[2, 0]);
            Assert.NotNull(leftward.Grid[1, 0]);

            // Downwards along column 0: rows 3, 2 and 1.
            var downward = EmptyGrid();
            downward.FillGrid(-2 / 0.0, 90, 0.5, 0.5, 3.5, 1.5);
            Assert.NotNull(downward.Grid[0, 3]);
            Assert.NotNull(downward.Grid[0, 2]);
            Assert.Equal(90.0, (double)downward.Grid[0, 1][0]);
            Assert.Null(downward.Grid[0, 0]);
        }
    }
}
