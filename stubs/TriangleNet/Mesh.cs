// Stand-in for TriangleNet (Triangle.NET): the resulting mesh, its triangles, the meshing options and a smoother, compiled into the CAD library.
using System.Collections.Generic;
using System.Linq;

namespace TriangleNet.Meshing
{
    using TriangleNet.Geometry;
    using TriangleNet.Topology;

    public interface IMesh
    {
        ICollection<Vertex> Vertices { get; }

        ICollection<Triangle> Triangles { get; }
    }

    public class ConstraintOptions
    {
        /// <summary>0: segments may be split; 1 and 2: no points are added on segments or the boundary.</summary>
        public int SegmentSplitting { get; set; }
    }

    public class QualityOptions
    {
        /// <summary>Largest triangle area wanted; 0 or less for no limit.</summary>
        public double MaximumArea { get; set; }
    }
}

namespace TriangleNet.Topology
{
    /// <summary>A triangle, as positions of its corners in the mesh's vertex collection.</summary>
    public class Triangle
    {
        public Triangle(int p0, int p1, int p2)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
        }

        public int P0 { get; }

        public int P1 { get; }

        public int P2 { get; }
    }
}

namespace TriangleNet
{
    using TriangleNet.Geometry;
    using TriangleNet.Meshing;
    using TriangleNet.Topology;

    public class Mesh : IMesh
    {
        public Mesh(List<Vertex> vertices, List<Triangle> triangles)
        {
            Vertices = vertices;
            Triangles = triangles;
        }

        public ICollection<Vertex> Vertices { get; }

        public ICollection<Triangle> Triangles { get; }
    }
}

namespace TriangleNet.Smoothing
{
    using TriangleNet.Geometry;
    using TriangleNet.Meshing;
    using TriangleNet.Topology;

    public interface ISmoother
    {
        void Smooth(IMesh mesh);

        void Smooth(IMesh mesh, int limit);
    }

    /// <summary>
    /// Moves each vertex that is not on the mesh's border to the mean of its neighbours, once per
    /// pass. Border vertices (those on an edge of one triangle only) stay where they are.
    /// </summary>
    public class SimpleSmoother : ISmoother
    {
        public void Smooth(IMesh mesh)
        {
            Smooth(mesh, 10);
        }

        public void Smooth(IMesh mesh, int limit)
        {
            Vertex[] vertices = mesh.Vertices.ToArray();
            var neighbours = new HashSet<int>[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                neighbours[i] = new HashSet<int>();
            var edgeUse = new Dictionary<(int, int), int>();
            foreach (Triangle t in mesh.Triangles)
            {
                int[] c = { t.P0, t.P1, t.P2 };
                for (int k = 0; k < 3; k++)
                {
                    int a = c[k], b = c[(k + 1) % 3];
                    neighbours[a].Add(b);
                    neighbours[b].Add(a);
                    var key = a < b ? (a, b) : (b, a);
                    edgeUse[key] = edgeUse.TryGetValue(key, out int n) ? n + 1 : 1;
                }
            }
            var fixedVertex = new bool[vertices.Length];
            foreach (var edge in edgeUse.Where(e => e.Value == 1))
                fixedVertex[edge.Key.Item1] = fixedVertex[edge.Key.Item2] = true;

            for (int pass = 0; pass < limit; pass++)
            {
                for (int i = 0; i < vertices.Length; i++)
                {
                    if (fixedVertex[i] || neighbours[i].Count == 0)
                        continue;
                    vertices[i].X = neighbours[i].Average(j => vertices[j].X);
                    vertices[i].Y = neighbours[i].Average(j => vertices[j].Y);
                }
            }
        }
    }
}
