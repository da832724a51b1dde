/*
 * Exercises Delaunay.Triangulate on a rectangle with its centre and on too few points, then checks
 * that ControlMeshEdge equality ignores which endpoint comes first. The triangle corners are
 * indices into the vertex list, not vertices.
 */
using System.Collections.Generic;
using EdgeClustering;
using Triangulator;
using Xunit;

namespace EdgeClustering.Tests
{
    public class DelaunayTests
    {
        [Fact]
        public void RectangleAndCentreGiveFourTriangles()
        {
            var vertices = new List<ControlMeshVertex>
            {
                new ControlMeshVertex(0, 0), new ControlMeshVertex(4, 0), new ControlMeshVertex(4, 2),
                new ControlMeshVertex(0, 2), new ControlMeshVertex(2, 1),
            };
            var before = new List<ControlMeshVertex>(vertices);

            var triangles = Delaunay.Triangulate(vertices);

            Assert.Equal(4, triangles.Count);
            foreach (var t in triangles)
            {
                // Every triangle has the centre as a corner and two distinct rectangle corners.
                var corners = new[] { t.p1, t.p2, t.p3 };
                // Each corner index must point into the five-entry list.
                Assert.All(corners, i => Assert.InRange(i, 0, 4));
                // Index 4 is the centre (2, 1).
                Assert.Contains(4, corners);
                // Three different indices rule out a triangle with a repeated corner.
                Assert.Equal(3, new HashSet<int>(corners).Count);
            }
            // Triangulate must leave the caller's list as it was, in the same order.
            Assert.Equal(before, vertices);
        }

        [Fact]
        public void FewerThanThreeVerticesGiveNull()
        {
            var vertices = new List<ControlMeshVertex> { new ControlMeshVertex(0, 0), new ControlMeshVertex(1, 1) };
            Assert.Null(Delaunay.Triangulate(vertices));
        }

        [Fact]
        public void SideSharedByTwoTrianglesIsOneMeshEdge()
        {
            ControlMeshVertex a = new ControlMeshVertex(0, 0), b = new ControlMeshVertex(4, 2), c = new ControlMeshVertex(4, 0);
            // The edge is stored as a to b.
            var edges = new List<ControlMeshEdge> { new ControlMeshEdge(ref a, ref b) };

            // ControlMesh.CalculateControlMesh lists a triangle side only when Contains misses it.
            Assert.Contains(new ControlMeshEdge(ref b, ref a), edges);
            // Sharing one endpoint is not enough to match.
            Assert.DoesNotContain(new ControlMeshEdge(ref a, ref c), edges);
        }
    }
}
