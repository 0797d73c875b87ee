// Stand-in for TriangleNet (Triangle.NET): hands triangulation on to the CAD library's own Delaunay triangulator and mesher, which is why these files are compiled into the library.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Meshing;
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;

namespace TriangleNet
{
    using TriangleNet.Geometry;
    using TriangleNet.Meshing;
    using TriangleNet.Topology;

    internal static class Triangulator
    {
        /// <summary>
        /// Triangulates the polygon with the library's <see cref="Delaunay"/> (boundary, holes and loose
        /// points; segment end points count as loose points), or, with a maximum area, with its
        /// <see cref="Mesher"/>, which samples the contours and adds points to reach that size. Output
        /// vertices at an input vertex's position are that input vertex object.
        /// </summary>
        internal static IMesh Triangulate(Polygon polygon, ConstraintOptions options, QualityOptions quality)
        {
            var byPosition = new Dictionary<(double, double), Vertex>();
            foreach (Vertex v in polygon.Contours.SelectMany(c => c.Points).Concat(polygon.Points))
            {
                if (!byPosition.ContainsKey((v.X, v.Y)))
                    byPosition.Add((v.X, v.Y), v);
            }

            Contour boundary = polygon.Contours.FirstOrDefault(c => !c.IsHole);
            List<Contour> holes = polygon.Contours.Where(c => c.IsHole).ToList();
            List<Point3D> loose = polygon.Points.Select(v => new Point3D(v.X, v.Y)).ToList();

            Point3D[] vertices;
            IndexTriangle[] triangles;
            if (quality != null && quality.MaximumArea > 0 && boundary != null)
            {
                // Equilateral triangles of the largest area allowed: area = sqrt(3) / 4 * size^2.
                double size = Math.Sqrt(4.0 * quality.MaximumArea / Math.Sqrt(3.0));
                IList<ICurve> inners = holes.Count == 0 ? null : holes.Select(h => (ICurve)new LinearPath(Closed(h.Points))).ToList();
                new Mesher(new LinearPath(Closed(boundary.Points)), inners, size, mesherSmoothingType.Laplacian, 0).Triangulate(out vertices, out triangles);
            }
            else if (boundary != null)
            {
                IList<IList<Point3D>> inners = holes.Count == 0 ? null : holes.Select(h => (IList<Point3D>)Closed(h.Points)).ToList();
                new Delaunay(loose.Count == 0 ? null : loose, Closed(boundary.Points), inners).Triangulate(out vertices, out triangles);
            }
            else
            {
                new Delaunay(loose).Triangulate(out vertices, out triangles);
            }
            if (vertices == null || triangles == null)
                throw new InvalidOperationException("The polygon could not be triangulated.");

            List<Vertex> meshVertices = vertices.Select(p => byPosition.TryGetValue((p.X, p.Y), out Vertex v) ? v : new Vertex(p.X, p.Y)).ToList();
            List<Triangle> meshTriangles = triangles.Select(t => new Triangle(t.V1, t.V2, t.V3)).ToList();
            return new Mesh(meshVertices, meshTriangles);
        }

        /// <summary>The contour's points with the first repeated at the end, as the library's triangulators take loops.</summary>
        static Point3D[] Closed(List<Vertex> points)
        {
            var closed = new Point3D[points.Count + 1];
            for (int i = 0; i < points.Count; i++)
                closed[i] = new Point3D(points[i].X, points[i].Y);
            closed[points.Count] = new Point3D(points[0].X, points[0].Y);
            return closed;
        }
    }
}
