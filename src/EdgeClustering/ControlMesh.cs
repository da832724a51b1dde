using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Triangulator.Geometry;
using Triangulator;
using Point = System.Windows.Point;

namespace EdgeClustering
{
    /// <summary>
    /// Builds the control mesh from the Delaunay triangulation of the mesh-edge endpoints and
    /// splits graph edges against it.
    /// </summary>
    class ControlMesh
    {
        private List<ControlMeshEdge> edges = new List<ControlMeshEdge>();
        private List<ControlMeshVertex> vertices = new List<ControlMeshVertex>();

        public ControlMesh()
        {
        }

        public List<ControlMeshEdge> Edges { get { return edges; } }
        public List<ControlMeshVertex> Vertices { get { return vertices; } }

        public void GenerateTestControlMesh(List<SimpleEdge> initialEdges)
        {
            edges = new List<ControlMeshEdge>();
            vertices = new List<ControlMeshVertex>();
            ControlMeshVertex CMA, CMB;
            foreach (SimpleEdge e in initialEdges)
            {
                CMA = new ControlMeshVertex(e.A.X, e.A.Y);
                CMB = new ControlMeshVertex(e.B.X, e.B.Y);
                // Shared endpoints are reused, so edges sharing a coordinate refer to one vertex
                // object.
                if (!vertices.Contains(CMA))
                    vertices.Add(CMA);
                else
                    CMA = vertices[vertices.IndexOf(CMA)];
                if (!vertices.Contains(CMB))
                    vertices.Add(CMB);
                else
                    CMB = vertices[vertices.IndexOf(CMB)];
                edges.Add(new ControlMeshEdge(ref CMA, ref CMB));
            }
        }

        public List<EnhancedEdge> Intersect(List<SimpleEdge> originalEdges)
        {
            List<EnhancedEdge> result = new List<EnhancedEdge>();
            foreach (SimpleEdge e in originalEdges)
            {
                // Copies are made in grid units so the mesh, also in grid units, can be compared
                // with them, and the input list is left unchanged.
                result.Add(new EnhancedEdge(new SimpleEdge(
                    new Point(e.A.X / Graph.gridScale, e.A.Y / Graph.gridScale),
                    new Point(e.B.X / Graph.gridScale, e.B.Y / Graph.gridScale))));
            }

            // now iterate over control mesh edges and edit the result list parts
            for (int i = 0; i < edges.Count; i++)
            {
                // Each mesh edge edits the whole result in turn, so later edges see the splits
                // made by earlier ones.
                edges[i].Intersect(ref result);
            }
            return result;
        }

        public void CalculateControlMesh(List<SimpleEdge> initialEdges)
        {
            // The vertex list order matters: triangle indices from the triangulation point into
            // it.
            vertices = new List<ControlMeshVertex>();
            edges = new List<ControlMeshEdge>();
            ControlMeshVertex CMA, CMB;

            foreach (SimpleEdge e in initialEdges)
            {
                CMA = new ControlMeshVertex(e.A.X, e.A.Y);
                CMB = new ControlMeshVertex(e.B.X, e.B.Y);
                if (!vertices.Contains(CMA))
                    vertices.Add(CMA);
                else
                    CMA = vertices[vertices.IndexOf(CMA)];
                if (!vertices.Contains(CMB))
                    vertices.Add(CMB);
                else
                    CMB = vertices[vertices.IndexOf(CMB)];
                edges.Add(new ControlMeshEdge(ref CMA, ref CMB));
            }

            // get the Delaunay triangles 
            List<Triangle> triangles = Delaunay.Triangulate(vertices);

            /*
             * Converting Triangles into edges is good for visual purposes. However, 
             * if we want to compute more things on the edges (such as line-line intersections) 
             * then we should work with triangles themselves and no ControlMesh edges. 
             * When Intersecting with the Triangles, we can always convert them into edges
             * in order to display them, if needed. 
             */
            if (triangles != null)
            {
                // reset the edges - they will now be created from the triangles' vertices
                edges = new List<ControlMeshEdge>();

                // each triangle, defined by point indices
                foreach (Triangle t in triangles)
                {
                    // create edges list from triangle, to use Contains method
                    List<ControlMeshEdge> edgesFromTriangle = new List<ControlMeshEdge>();

                    // create triangle vertices, using point indices from t (as received from triangulation)
                    ControlMeshVertex tempVertex1 = vertices[t.p1];
                    ControlMeshVertex tempVertex2 = vertices[t.p2];
                    ControlMeshVertex tempVertex3 = vertices[t.p3];

                    // create triangle edges
                    edgesFromTriangle.Add(new ControlMeshEdge(ref tempVertex1, ref tempVertex2));
                    edgesFromTriangle.Add(new ControlMeshEdge(ref tempVertex2, ref tempVertex3));
                    edgesFromTriangle.Add(new ControlMeshEdge(ref tempVertex3, ref tempVertex1));

                    // add the egdes, if not there yet
                    foreach (ControlMeshEdge tme in edgesFromTriangle)
                    {
                        // Contains relies on ControlMeshEdge equality to drop edges shared by two
                        // triangles.
                        if (!edges.Contains(tme))
                            edges.Add(tme);
                    }
                }
            }
        }
    }
}
