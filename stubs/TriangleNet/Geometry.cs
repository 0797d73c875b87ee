// Stand-in for TriangleNet (Triangle.NET): its input geometry (points, vertices, edges, polygons with holes), compiled into the CAD library.
using System.Collections.Generic;

namespace TriangleNet.Geometry
{
    using TriangleNet.Meshing;

    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }

    public class Vertex : Point
    {
        public Vertex(double x, double y) : base(x, y)
        {
        }
    }

    /// <summary>A constraint segment between two entries of <see cref="Polygon.Points"/>.</summary>
    public class Edge
    {
        public Edge(int p0, int p1)
        {
            P0 = p0;
            P1 = p1;
        }

        public int P0 { get; }

        public int P1 { get; }
    }

    /// <summary>A closed loop of vertices: the boundary (not a hole) or a hole.</summary>
    public class Contour
    {
        public Contour(IEnumerable<Vertex> points, int marker, bool hole, Point inside)
        {
            Points = new List<Vertex>(points);
            Marker = marker;
            IsHole = hole;
            Inside = inside;
        }

        public List<Vertex> Points { get; }

        public int Marker { get; }

        public bool IsHole { get; }

        /// <summary>A point strictly inside a hole, where the caller gave one.</summary>
        public Point Inside { get; }
    }

    /// <summary>
    /// What is to be triangulated: loose points and segments, and closed contours (the boundary and
    /// its holes).
    /// </summary>
    public class Polygon
    {
        public List<Vertex> Points { get; } = new List<Vertex>();

        public List<Edge> Segments { get; } = new List<Edge>();

        public List<Contour> Contours { get; } = new List<Contour>();

        public void AddContour(IEnumerable<Vertex> points, int marker, bool hole, bool convex)
        {
            Contours.Add(new Contour(points, marker, hole, null));
        }

        /// <summary>Adds a hole, given with a point inside it.</summary>
        public void AddContour(IEnumerable<Vertex> points, int marker, Point hole)
        {
            Contours.Add(new Contour(points, marker, true, hole));
        }

        public IMesh Triangulate()
        {
            return Triangulate(null, null);
        }

        public IMesh Triangulate(ConstraintOptions options)
        {
            return Triangulate(options, null);
        }

        /// <summary>
        /// Delaunay triangulation of the polygon; with a maximum area in <paramref name="quality"/>,
        /// points are added until no triangle is larger. Without one, the result's vertices are the
        /// input vertex objects.
        /// </summary>
        public IMesh Triangulate(ConstraintOptions options, QualityOptions quality)
        {
            return Triangulator.Triangulate(this, options ?? new ConstraintOptions(), quality);
        }
    }
}
