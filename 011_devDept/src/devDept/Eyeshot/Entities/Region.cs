using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A planar area bounded by closed contours: the first is the outer boundary, the others are
    /// holes in it.
    /// </summary>
    [Serializable]
    public partial class Region : Entity
    {
        /// <summary>
        /// Number of chords a curved contour is split into to tell inside from outside.
        /// </summary>
        private const int CurveSamples = 64;

        private List<ICurve> contourList;
        private Plane plane;

        /// <summary>
        /// Default constructor: no contour yet, on the XY plane.
        /// </summary>
        public Region() : this(new ICurve[0], Plane.XY, false)
        {
        }

        /// <summary>
        /// Constructor requiring the contours, outer boundary first; the plane is the one they
        /// lie in.
        /// </summary>
        public Region(params ICurve[] contours) : this(contours, null, false)
        {
        }

        /// <summary>
        /// Constructor requiring the list of contours, outer boundary first.
        /// </summary>
        public Region(IList<ICurve> contours) : this(contours, null, false)
        {
        }

        /// <summary>
        /// Constructor requiring the list of contours and their plane.
        /// </summary>
        public Region(IList<ICurve> contours, Plane plane) : this(contours, plane, false)
        {
        }

        /// <summary>
        /// Constructor requiring a single contour and its plane.
        /// </summary>
        public Region(ICurve contour, Plane plane) : this(contour, plane, false)
        {
        }

        /// <summary>
        /// Constructor requiring a single contour and its plane. With orient set, the contour is
        /// turned counter-clockwise about the plane normal.
        /// </summary>
        public Region(ICurve contour, Plane plane, bool orient) : this(new ICurve[] { contour }, plane, orient)
        {
        }

        /// <summary>
        /// Constructor requiring the list of contours and their plane (null for the plane of the
        /// first contour). With orient set, the outer boundary is turned counter-clockwise about
        /// the plane normal and the holes clockwise.
        /// </summary>
        public Region(IList<ICurve> contours, Plane plane, bool orient) : this(contours, plane, orient, false)
        {
        }

        /// <summary>
        /// As above; with keepVertices set, a contour turned around keeps its tessellated
        /// vertices (in reverse order) instead of waiting for regeneration.
        /// </summary>
        public Region(IList<ICurve> contours, Plane plane, bool orient, bool keepVertices) : base(entityNatureType.Polygon)
        {
            contourList = new List<ICurve>(contours);
            if (plane == null && contourList.Count > 0)
                contourList[0].IsPlanar(1e-6, out plane);
            this.plane = plane ?? Plane.XY;

            if (orient)
            {
                for (int i = 0; i < contourList.Count; i++)
                {
                    bool counterClockwise = SignedArea(Sample(contourList[i])) > 0;
                    if (counterClockwise != (i == 0))
                    {
                        Point3D[] vertices = (Point3D[])((Entity)contourList[i]).Vertices?.Clone();
                        contourList[i].Reverse();
                        if (keepVertices && vertices != null)
                        {
                            Array.Reverse(vertices);
                            ((Entity)contourList[i]).Vertices = vertices;
                        }
                    }
                }
            }

            UpdateBoundingBox();
        }

        /// <summary>
        /// Copy constructor: the contours are cloned.
        /// </summary>
        public Region(Region another) : base(another)
        {
            contourList = new List<ICurve>();
            foreach (ICurve c in another.contourList)
                contourList.Add((ICurve)((Entity)c).Clone());
            plane = (Plane)another.plane.Clone();
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        public Region(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            contourList = (List<ICurve>)info.GetValue("ContourList", typeof(List<ICurve>));
            plane = (Plane)info.GetValue("Plane", typeof(Plane));
        }

        /// <summary>
        /// The contours, outer boundary first.
        /// </summary>
        public List<ICurve> ContourList
        {
            get { return contourList; }
            set { contourList = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// Triangles of the region's tessellation, indices into its vertices; null until tessellated.
        /// </summary>
        public IndexTriangle[] Triangles { get; set; }

        /// <summary>
        /// True when the region has contours besides the outer one.
        /// </summary>
        public bool HasHoles
        {
            get { return contourList != null && contourList.Count > 1; }
        }

        /// <summary>
        /// The plane of the region.
        /// </summary>
        public Plane Plane
        {
            get { return plane; }
            set { plane = value; RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// The contour as a polygon in plane coordinates: polylines by their vertices, segments by
        /// their ends, other curves by evenly spaced points.
        /// </summary>
        private List<Point2D> Sample(ICurve contour)
        {
            List<Point2D> polygon = new List<Point2D>();
            foreach (ICurve c in contour.GetIndividualCurves())
            {
                if (c is LinearPath path)
                {
                    for (int i = 0; i < path.Vertices.Length - 1; i++)
                        polygon.Add(plane.Project(path.Vertices[i]));
                    continue;
                }

                int n = c is Line ? 1 : CurveSamples;
                Interval d = c.Domain;
                for (int i = 0; i < n; i++)
                    polygon.Add(plane.Project(c.PointAt(d.ParameterAt((double)i / n))));
            }
            return polygon;
        }

        /// <summary>
        /// Twice the signed area of a polygon: positive when it runs counter-clockwise.
        /// </summary>
        private static double SignedArea(List<Point2D> polygon)
        {
            double area = 0;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                area += polygon[j].X * polygon[i].Y - polygon[i].X * polygon[j].Y;
            return area;
        }

        /// <summary>
        /// Tells if a point, projected on the region plane, falls inside the outer boundary and
        /// outside every hole.
        /// </summary>
        public bool IsPointInside(Point3D point)
        {
            Point2D p = plane.Project(point);
            bool inside = false;
            foreach (ICurve contour in contourList)
            {
                List<Point2D> polygon = Sample(contour);
                for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                {
                    Point2D a = polygon[i], b = polygon[j];
                    if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                        inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Transforms the contours and the plane.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            foreach (ICurve c in contourList)
                ((Entity)c).TransformBy(xform);
            plane.TransformBy(xform);
            base.TransformBy(xform);
        }

        /// <summary>
        /// The box holding the boxes of all the contours.
        /// </summary>
        protected override bool ComputeBoundingBox(out Point3D min, out Point3D max)
        {
            List<Point3D> corners = new List<Point3D>();
            foreach (ICurve c in contourList)
            {
                Entity ent = (Entity)c;
                ent.UpdateBoundingBox();
                corners.Add(ent.BoxMin);
                corners.Add(ent.BoxMax);
            }
            return ComputeBoundingBox(corners, out min, out max);
        }

        /// <inheritdoc/>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);
            info.AddValue("ContourList", contourList, typeof(List<ICurve>));
            info.AddValue("Plane", plane, typeof(Plane));
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Region(this);
        }
    }
}
