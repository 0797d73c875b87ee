using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Mesh
    {
        /// <summary>
        /// One mesh holding the vertices and triangles of all the meshes, with the attributes of the first;
        /// null when there are none.
        /// </summary>
        /// <param name="meshes">The meshes to join (null items are skipped).</param>
        /// <param name="weld">When true, coincident vertices are merged.</param>
        /// <param name="first">Index of the mesh whose copy the others are merged into.</param>
        public static Mesh Combine(Mesh[] meshes, bool weld, int first)
        {
            if (meshes == null || first >= meshes.Length)
                return null;
            Mesh result = null;
            for (int i = first; i < meshes.Length; i++)
            {
                if (meshes[i] == null)
                    continue;
                if (result == null)
                    result = (Mesh)meshes[i].Clone();
                else
                    result.MergeWith(meshes[i], weld, false);
            }
            return result;
        }

        /// <summary>
        /// Generates a planar <see cref="Mesh"/> in the plane, closed by the outer contour and with the inner
        /// contours as holes; the vertices are taken onto the plane.
        /// </summary>
        public static Mesh CreatePlanar(Plane sketchPlane, IList<Point3D> outer, IList<IList<Point3D>> inners, natureType meshNature)
        {
            List<IList<Point2D>> inners2D = new List<IList<Point2D>>();
            if (inners != null)
                foreach (IList<Point3D> inner in inners)
                    inners2D.Add(Project(sketchPlane, inner));
            return CreatePlanar<Mesh>(sketchPlane, Project(sketchPlane, outer), inners2D, meshNature);
        }

        static List<Point2D> Project(Plane plane, IList<Point3D> points)
        {
            List<Point2D> result = new List<Point2D>(points.Count);
            foreach (Point3D p in points)
                result.Add(plane.Project(p));
            return result;
        }
    }
}
