using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Runtime;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Serialization;
using System.Xml.Linq;

namespace devDept.Eyeshot.Entities
{
    /// <summary>Boundary representation class.</summary>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        /// <summary>
        /// Represents an edge and its shells. 
        /// </summary>
        /// <remarks>used with: Edge[]</remarks>
        [Serializable]
        public class Edge : ISerializable, ICloneable
        {
            /// <summary>
            /// The starting point of the edge, referencing Brep.Vertices.
            /// </summary>
            public int StartPointIndex;

            /// <summary>
            /// The end point of the edge, referencing Brep.Vertices.
            /// </summary>
            public int EndPointIndex;

            /// <summary>
            /// <see cref="ICurve"/>
            /// </summary>
            /// <remarks>
            /// <para>With Curve you can specify a Line, Arc, Circle, 
            /// Ellipse, Spline. Every instance has own startPoint, endPoint,
            /// direction etc. that can undergo translate, rotation, mirror and scale transformations.</para>
            /// <para>For tangent edges it's better to use Spline so there will be a unique curvature.</para>
            /// </remarks>
            public ICurve Curve;

            /// <summary>
            /// Index to Dim 0 of Brep.Shells.
            /// </summary>
            public int ShellIndex;

            /// <summary>
            /// Integer array referencing Brep.Faces.
            /// </summary>
            public int[] Parents;

            /// <summary>
            /// Auxiliary..
            /// </summary>
            internal bool Visited;

            /// <summary>
            /// Used only by when the edge is part of a set of intersecting edges.
            /// </summary>
            internal SplitEdgeStatus SplitStatus;

            /// <summary>
            /// Edge constructor
            /// </summary>
            public Edge(ICurve curve, int startPointIndex, int endPointIndex)
            {
                this.Curve = curve;
                StartPointIndex = startPointIndex;
                EndPointIndex = endPointIndex;
                Visited = false;
            }

            protected Edge(Edge another, bool keepTessellation = false)
            {
                // Copying with the tessellation casts the curve to Entity, so this path needs a
                // curve that derives from Entity. Otherwise the curve is cloned without its
                // tessellation.
                Curve = (ICurve)(keepTessellation ? ((Entity)another.Curve).CloneWithTessellation() : another.Curve.Clone());

                StartPointIndex = another.StartPointIndex;
                EndPointIndex = another.EndPointIndex;
                ShellIndex = another.ShellIndex;
                Visited = false;

                // Parents gets its own array so that ReplaceParent on the copy cannot change the
                // original. If the source has null Parents, the copy keeps null too.
                if (another.Parents != null)
                {
                    int length = another.Parents.Length;
                    Parents = new int[length];
                    Array.Copy(another.Parents, Parents, length);
                }

                // EdgeData that implements ICloneable is cloned, and a boxed value type is reused
                // as is. Any other reference object is not carried over, so the copy's EdgeData
                // stays null.
                ICloneable cloneableEdgeData = another.EdgeData as ICloneable;
                if (cloneableEdgeData != null)
                    EdgeData = cloneableEdgeData.Clone();
                else if (another.EdgeData is ValueType)
                    EdgeData = another.EdgeData;
            }

            /// <summary>
            /// Only the curve and the two point indices are rebuilt from the surrogate. ShellIndex
            /// stays 0, and Parents and EdgeData stay null.
            /// </summary>
            protected internal Edge(BrepEdgeSurrogate surrogate)
                : this((ICurve)surrogate.GetCurve(), surrogate.StartPointIndex, surrogate.EndPointIndex)
            {
            }

            /// <summary>Auxiliary constructor used by serialization.</summary>
            /// <param name="info">The SerializationInfo to populate with data.</param>
            /// <param name="ctxt">The destination</param>
            public Edge(SerializationInfo info, StreamingContext ctxt)
            {
                // These keys must match the names written in GetObjectData.
                StartPointIndex = info.GetInt32("startPointIndex");
                EndPointIndex = info.GetInt32("endPointIndex");
                Curve = (ICurve)info.GetValue("curve", typeof(ICurve));
                ShellIndex = info.GetInt32("shellIndex");
                // Parents comes back null if it was null when saved.
                Parents = (int[])info.GetValue("parents", typeof(int[]));
                EdgeData = info.GetValue("edgeData", typeof(object));
            }

            /// <summary>
            /// Placeholder for user defined data.
            /// </summary>
            public object EdgeData { get; set; }

            /// <summary>
            /// Clone
            /// </summary>
            public virtual object Clone()
            {
                return new Edge(this);
            }

            public virtual object CloneWithTessellation()
            {
                return new Edge(this, true);
            }

            /// <summary>
            /// Checks wether the edge is tangent by rotation axes in the given point.
            /// </summary>
            /// <param name="t">Parameter along edge curve domain where we want to check for smoothness.</param>
            /// <param name="faces">Faces of the brep to which the edge belongs.</param>
            /// <returns>True if the two faces that share this edge are tangent in the given point.</returns>
            public bool IsTangentAt(double t, Face[] faces)
            {
                return AreFacesTangentAt(faces, this, t);
            }

            /// <summary>
            /// Checks wether the edge is tangent by rotation axes in the middle point.
            /// </summary>
            /// <param name="faces">Faces of the brep to which the edge belongs.</param>
            /// <returns>True if the two faces that share this edge are tangent in the middle point of the edge.</returns>
            public bool IsTangent(Face[] faces)
            {
                return AreFacesTangentAt(faces, this, Curve.Domain.Mid);
            }

            /// <summary>Returns a string that represents the edge.</summary>
            /// <returns>A string representation of this item.</returns>
            public override string ToString()
            {
                // This keeps the last segment of the full type name, so
                // "devDept.Eyeshot.Entities.Line" becomes "Line".
                string[] split = Curve.GetType().ToString().Split('.');
                string curveType = split[split.Length - 1];
                // Parents.Length needs Parents to be non-null.
                return string.Format("{0}\nV{1}-V{2} S{3} P{4}", curveType, StartPointIndex, EndPointIndex, ShellIndex, Parents.Length);
            }

            /// <summary>
            /// Returns a string with the data of the edge and of its curve.
            /// </summary>
            /// <param name="linearUnits">Linear measurement unit.</param>
            /// <param name="materials">Used to find list of materials.</param>
            /// <returns>A string representation of this item.</returns>
            public string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, MaterialKeyedCollection materials = null)
            {
                StringBuilder dump = new StringBuilder();

                dump.Append(((Entity)Curve).Dump(linearUnits, massUnitsType.Unitless, null, null, null));

                dump.AppendLine("------------------------------------");
                dump.AppendLine(string.Format("Brep Edge ({0} - {1})", StartPointIndex, EndPointIndex));
                dump.AppendLine("   shellIndex " + ShellIndex);
                // Only the first two parents are printed. Parents must hold at least one entry, or
                // Parents[0] throws.
                if (Parents.Length > 1)
                {
                    dump.Append("   parents " + Parents[0]);
                    dump.AppendLine(",  " + Parents[1]);
                }
                else
                    dump.AppendLine("   parents " + Parents[0]);
                if (EdgeData != null)
                {
                    dump.AppendLine("------------------------------------");
                    dump.AppendLine("   edgeData " + EdgeData.ToString());
                }
                return dump.ToString();
            }

            /// <summary>
            /// Converts to a serialization surrogate.
            /// </summary>
            public virtual BrepEdgeSurrogate ConvertToSurrogate()
            {
                return new BrepEdgeSurrogate(this);
            }

            /// <summary>
            /// The key names here are the ones the serialization constructor reads back.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
            {
                info.AddValue("startPointIndex", StartPointIndex);
                info.AddValue("endPointIndex", EndPointIndex);
                info.AddValue("curve", Curve);
                info.AddValue("shellIndex", ShellIndex);
                info.AddValue("parents", Parents);
                info.AddValue("edgeData", EdgeData);
            }

            public XElement GetXElement()
            {
                XElement xElement = new XElement("edge",
                    new XAttribute("startPointIndex", StartPointIndex),
                    new XAttribute("endPointIndex", EndPointIndex),
                    new XAttribute("shellIndex", ShellIndex),
                    new XAttribute("parents", Utility.IntArrayToString(Parents)));
                // The curve is nested as a child element, while the indices and parents are
                // attributes.
                xElement.Add(((Entity)Curve).ToXElement(true));
                return xElement;
            }

            /// <summary>
            /// Only the first two parents are considered. With ShellIndex 0 the faces come from the
            /// faces array; otherwise they come from partialBreps[ShellIndex - 1]. A face index in
            /// Parents must be valid for that array.
            /// </summary>
            internal bool IsSmoothJoin(Brep.Face[] faces, Brep.Face[][] partialBreps)
            {
                if (Parents.Length <= 1)
                    return false;

                int F0 = Parents[0];
                int F1 = Parents[1];

                Brep.Face f0 = (ShellIndex == 0) ? faces[F0] : partialBreps[ShellIndex - 1][F0];
                Brep.Face f1 = (ShellIndex == 0) ? faces[F1] : partialBreps[ShellIndex - 1][F1];

                // A missing neighbour face counts as a smooth join.
                if (f0 == null || f1 == null)
                    return true;

                // Both sides of the edge are the same face, as on a seam. Only a planar surface
                // counts as smooth here.
                if (F0 == F1)
                {
                    if (typeof(PlanarSurf) == f0.Surface.GetType())
                    {
                        f0.IsPlanar();
                        return true;
                    }
                    return false;
                }

                // A coplanar join is treated as smooth before any surface-specific test runs.
                if (IsCoplanarJoin(faces, partialBreps))
                    return true;

                // The surface-specific tests below only apply when both faces have the same
                // surface type. Mixed types fall through to false.
                if (f0.Surface.GetType() == f1.Surface.GetType())
                {
                    Type type = f0.Surface.GetType();

                    if (type == typeof(ToroidalSurf))
                    {
                        ToroidalSurf a = (ToroidalSurf)f0.Surface;
                        ToroidalSurf b = (ToroidalSurf)f1.Surface;
                        Vector3D dist = new Vector3D(a.Plane.Origin, b.Plane.Origin);
                        dist.Normalize();
                        // Radii are compared exactly, with no tolerance. The axes must be
                        // parallel. The centres must then either coincide within the edge length,
                        // or be offset along the common axis direction.
                        if (a.MinorRadius == b.MinorRadius && a.MajorRadius == b.MajorRadius
                            && Vector3D.AreParallel(a.Plane.AxisZ, b.Plane.AxisZ))
                        {
                            // The curve length is used as the distance tolerance for the centre
                            // match.
                            if (Point3D.AreEqual(a.Plane.Origin, b.Plane.Origin, Curve.Length())
                                || Vector3D.AreParallel(a.Plane.AxisZ, dist))
                                return true;
                        }
                    }
                    if (type == typeof(ConicalSurf))
                    {
                        ConicalSurf a = (ConicalSurf)f0.Surface;
                        ConicalSurf b = (ConicalSurf)f1.Surface;
                        // This is the signed offset along AxisZ of magnitude |Radius /
                        // tan(HalfAngle)|. The sign is +1 when sin·cos of the half angle is
                        // negative and -1 otherwise. Example: Radius 2 and HalfAngle π/4 give
                        // sin·cos = 0.5, so zA = -2 and the point lies 2 units against AxisZ.
                        double zA = ((Math.Sin(a.HalfAngle) * Math.Cos(a.HalfAngle) < 0.0) ? 1 : -1) *
                                    Math.Abs(a.Radius / Math.Tan(Math.Abs(a.HalfAngle)));
                        Point3D conicalCenterA = a.Plane.Origin + a.Plane.AxisZ * zA;
                        double zB = ((Math.Sin(b.HalfAngle) * Math.Cos(b.HalfAngle) < 0.0) ? 1 : -1) *
                                    Math.Abs(b.Radius / Math.Tan(Math.Abs(b.HalfAngle)));
                        Point3D conicalCenterB = b.Plane.Origin + b.Plane.AxisZ * zB;

                        // Two cones join smoothly only when radius and half angle match exactly
                        // and their axis points coincide within the edge length.
                        if (a.Radius == b.Radius && (a.HalfAngle == b.HalfAngle) && Point3D.AreEqual(conicalCenterA, conicalCenterB, Curve.Length()))
                        {
                            return true;
                        }
                    }
                    if (type == typeof(SphericalSurf) || type == typeof(CylindricalSurf))
                    {
                        CylindricalSurf a = (CylindricalSurf)f0.Surface;
                        CylindricalSurf b = (CylindricalSurf)f1.Surface;
                        Vector3D v = new Vector3D(a.Plane.Origin, b.Plane.Origin);
                        v.Normalize();
                        // The radii must be exactly equal and the axes parallel. The origins must
                        // either coincide within the edge length or lie along the shared axis
                        // direction.
                        if (a.Radius == b.Radius
                            && Vector3D.AreParallel(a.Plane.AxisZ, b.Plane.AxisZ)
                            && (Point3D.AreEqual(a.Plane.Origin, b.Plane.Origin, Curve.Length())
                            || Vector3D.AreParallel(a.Plane.AxisZ, v)))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Uses the same parent and shell lookup rules as IsSmoothJoin.
            /// </summary>
            internal bool IsCoplanarJoin(Brep.Face[] faces, Brep.Face[][] partialBreps)
            {
                if (Parents.Length <= 1)
                    return false;

                int F0 = Parents[0];
                int F1 = Parents[1];

                Brep.Face f0 = (ShellIndex == 0) ? faces[F0] : partialBreps[ShellIndex - 1][F0];
                Brep.Face f1 = (ShellIndex == 0) ? faces[F1] : partialBreps[ShellIndex - 1][F1];

                // On a seam of a planar face, the face plane is cached from the first parametric
                // surface. This requires Parametric to be set and its first entry to be a
                // PlanarSurface.
                if (F0 == F1)
                {
                    if (typeof(PlanarSurf) == f0.Surface.GetType())
                    {
                        f0.plane = ((PlanarSurface)f0.Parametric[0]).Plane;
                        return true;
                    }
                    return false;
                }

                // A missing neighbour face counts as coplanar.
                if (f0 == null || f1 == null)
                    return true;


                Brep.Face.tangentType type;
                // If no tangent type can be found, the join is reported as not coplanar.
                if (f0.TryGetTangentType(f1, out type, false))
                    return type == Face.tangentType.coplanar;

                return false;
            }

            /// <summary>
            /// The order of the two faces does not matter. An edge with fewer than two parents
            /// never connects faces.
            /// </summary>
            internal bool ConnectsFaces(int P0, int P1)
            {
                if (Parents.Length <= 1)
                    return false;

                return (P0 == Parents[0] && P1 == Parents[1] || P0 == Parents[1] && P1 == Parents[0]);
            }


            /// <summary>
            /// Search and replace one point index with another one.
            /// </summary>
            internal void ReplacePointIndex(int from, int to)
            {
                // search in its own points

                if (StartPointIndex == from)
                    StartPointIndex = to;
                // Start and end are checked separately, so a closed edge whose start equals its
                // end has both indices replaced.
                if (EndPointIndex == from)
                    EndPointIndex = to;
            }

            /// <summary>
            /// Every occurrence is replaced. Edges without parents are left unchanged.
            /// </summary>
            internal void ReplaceParent(int from, int to)
            {
                if (Parents == null)
                    return;
                for (int i = 0; i < Parents.Length; ++i)
                {
                    if (Parents[i] == from)
                        Parents[i] = to;
                }
            }

            /// <summary>
            /// Builds a small mesh around the curve, used for picking. The tolerance is scaled by
            /// Utility.EdgeTessellationFactor before the linearity and planarity tests and the
            /// outward growth.
            /// </summary>
            internal static Mesh TessellateCurve(ICurve curve, double tolerance)
            {
                double trollerance = tolerance * Utility.EdgeTessellationFactor;
                if (curve.IsLinear(trollerance, out Segment3D line))
                {
                    // This is an absolute size in model units and does not depend on the
                    // tolerance. Each end is extended by 0.001, and the strip is 0.002 wide.
                    double sideControl = 0.001;
                    double[] T = new double[3];
                    double[] P1 = line.P0.ToArray();
                    double[] P2 = line.P1.ToArray();

                    UtilityMacros.SUB(ref T, P2, P1);

                    var Nor = Math.Sqrt(T[0] * T[0] + T[1] * T[1] + T[2] * T[2]);

                    // This is the smallest positive normal double. A zero-length segment leaves T
                    // as the zero vector, so the end extension is zero.
                    if (Nor > 2.2250738585072014e-308)
                    {
                        T[0] /= Nor;
                        T[1] /= Nor;
                        T[2] /= Nor;
                    }

                    //Extrapolate new points 
                    double[] P1Start = new double[3]
                    {
                       P1[0] - T[0] * sideControl,
                       P1[1] - T[1] * sideControl,
                       P1[2] - T[2] * sideControl
                    };
                    // The segment is lengthened past both ends so the strip fully covers the edge,
                    // endpoints included.
                    double[] P2End = new double[3]
                    {
                       P2[0] + T[0] * sideControl,
                       P2[1] + T[1] * sideControl,
                       P2[2] + T[2] * sideControl
                    };

                    // first geometry base vector, axis X
                    var geometry = Vector3D.AxisX;
                    // get perpendicular versor
                    geometry.PerpendicularTo(new Vector3D(T));
                    // Normalised so the sideways offsets are exactly sideControl.
                    geometry.Normalize();

                    double[] perpBase1 = new double[3]
                    {
                       P1Start[0] - geometry.X * sideControl,
                       P1Start[1] - geometry.Y * sideControl,
                       P1Start[2] - geometry.Z * sideControl
                    };
                    double[] perpBase2 = new double[3]
                    {
                       P1Start[0] + geometry.X * sideControl,
                       P1Start[1] + geometry.Y * sideControl,
                       P1Start[2] + geometry.Z * sideControl
                    };

                    double[] perpBaseEnd1 = new double[3]
                    {
                       P2End[0] - geometry.X * sideControl,
                       P2End[1] - geometry.Y * sideControl,
                       P2End[2] - geometry.Z * sideControl
                    };
                    double[] perpBaseEnd2 = new double[3]
                    {
                       P2End[0] + geometry.X * sideControl,
                       P2End[1] + geometry.Y * sideControl,
                       P2End[2] + geometry.Z * sideControl
                    };

                    // Define the point vertices and faces
                    var meshV = new List<Point3D>
                       {
                          new Point3D(perpBase2), // 0
                          new Point3D(perpBase1),// 1
                          new Point3D(perpBaseEnd2),// 2
                          new Point3D(perpBaseEnd1)// 3
                       };
                    // The two triangles share the diagonal 1–2 and together cover the quad
                    // 0-1-3-2.
                    var triangleCombs = new List<IndexTriangle>
                        {
                                new IndexTriangle(0, 2, 1),// 0-ABC
                                new IndexTriangle(1, 2, 3),// 1-BCD
                       };

                    return new Mesh(meshV, triangleCombs);
                }

                // A planar curve becomes a flat triangulated convex region in its plane.
                if (curve.IsPlanar(trollerance, out Plane plane))
                {
                    Point3D[] coor = Utility.UniqueVertices(curve);
                    Point2D[] containingPoly = new Point2D[coor.Length];

                    // Points are grown outward from the barycenter by the factor (1 +
                    // trollerance). With trollerance 0.01, a point 5 units from the centre moves
                    // to 5.05, so the curve itself lies inside the region.
                    Point2D CenterPoint2D = plane.Project(Utility.Barycenter(coor));

                    for (int i = 0; i < containingPoly.Length; i++)
                    {
                        containingPoly[i] = plane.Project(coor[i]);
                        var offset = new Vector2D(CenterPoint2D, containingPoly[i]);
                        containingPoly[i] = CenterPoint2D + offset * (1 + trollerance);
                    }

                    // calculate the convex hull
                    Utility.Triangulate(Utility.ConvexHull2D(containingPoly).Vertices, null, true, false, out Point2D[] pt2Ds, out IndexTriangle[] IXT);

                    Point3D[] points = new Point3D[pt2Ds.Length];
                    for (int i = 0; i < pt2Ds.Length; i++)
                    {
                        // The 2D triangulation is lifted back onto the plane.
                        points[i] = plane.PointAt(pt2Ds[i]);
                    }
                    return new Mesh(points, IXT);
                }
                else
                {
                    Point3D[] coor = Utility.UniqueVertices(curve);

                    Point3D CenterPoint3D = Utility.Barycenter(coor);

                    for (int i = 0; i < coor.Length; i++)
                    {
                        var offset = new Vector3D(CenterPoint3D, coor[i]);
                        // This applies the same outward growth in 3D before the convex hull is
                        // taken.
                        coor[i] = CenterPoint3D + offset * (1 + trollerance);
                    }

                    return Utility.ConvexHull(coor, tolerance, false, true);
                }
            }
        }


        /// <summary>
        /// An ordered pair: (a, b) and (b, a) compare unequal and usually hash differently.
        /// </summary>
        internal struct FaceLocationPair
        {
            internal FaceKey First { get; }
            internal FaceKey Second { get; }
            public FaceLocationPair(FaceKey first, FaceKey second) { First = first; Second = second; }
            public bool PairEquals(FaceLocationPair other) { return First.Equals(other.First) && Second.Equals(other.Second); }
            /// <summary>
            /// Multiplication binds tighter than ^, so this is (First hash × 397) XOR Second hash.
            /// </summary>
            public override int GetHashCode() { return First.GetHashCode() * 397 ^ Second.GetHashCode(); }
            public override bool Equals(object obj) { if (obj == null) return false; return obj is FaceLocationPair && PairEquals((FaceLocationPair)obj); }
        }

        [Serializable()]
        public partial class Face : ISerializable, ICloneable
        {
            public int Subdomain;

            /// <summary>Vector of boundary loops. The first element is the outer loop, others are holes.</summary>
            /// <remarks>It is forbiden to change the value after the brep was constructed.</remarks>
            public Loop[] Loops;

            /// <summary>Surface of the face.</summary>
            public AnalyticSurf Surface;

            /// <summary>Surface parameterization of the boundaries.</summary>
            /// <remarks>It is forbidden to change parametric boundaries after the brep was constructed.
            /// Use accessor to return a copy for outside modifications.</remarks>
            private Surface[] _parametric;

            /// <summary>Tessellation of the face.</summary>
            /// <remarks>It is forbidden to change the value after the brep was constructed.</remarks>
            public FastMesh Tessellation;

            /// <summary>A triangle mesh generated after splitting process to allow the face highlight.</summary>
            internal FastMesh drawTessellation;

            /// <summary>Determines whether the orientation of the normal of the surface is the same as the face.</summary>
            public bool Sense;

            /// <summary>Auxiliary...</summary>
            internal bool Visited;

            /// <summary>
            /// True if the face contains any edge that needs to be splitted in order to avoid intersections with other edges.
            /// </summary>
            internal bool hasEdgesToSplit;

            /// <summary>Object to hold the face plane for planar only faces.</summary>
            internal Plane plane;

            /// <summary>Object to hold "is the plane object been assigned?".</summary>
            internal bool planeAlreadySet;

            #region New Split Brep Code Features
            //feature vectors for local sews and item addition uses

            internal List<int> tangentFacesIndices;
            internal List<tangentType> tangentFacesType;
            #endregion

            /// <summary>Texture scale U.</summary>
            public float TextureScaleU { get; set; } = 1f;

            /// <summary>Texture scale V.</summary>
            public float TextureScaleV { get; set; } = 1f;

            /// <summary>
            /// Starts true and becomes false only once SetParametric receives a non-null array.
            /// </summary>
            internal bool needRebuild = true;

            /// <summary>
            /// An empty face keeps Sense true, meaning the face normal follows the surface normal.
            /// </summary>
            internal Face()
            {
                Loops = null;
                Surface = null;
                Sense = true;
                Visited = false;
            }

            public Face(AnalyticSurf surface, Loop[] loops, bool sense = true, Color? color = null, string materialName = null)
            {
                Loops = loops;
                Surface = surface;
                Sense = sense;
                Visited = false;
                Color = color;
                MaterialName = materialName;
            }

            public Face(AnalyticSurf surface, Loop loop, bool sense = true, Color? color = null, string materialName = null)
            {
                // A single loop becomes the outer loop.
                Loops = new Loop[1] { loop };
                Surface = surface;
                Sense = sense;
                Visited = false;
                Color = color;
                MaterialName = materialName;
            }

            /// <summary>
            /// Loops are deep-copied, so the source must have non-null Loops. Parametric, plane,
            /// drawTessellation and the tangent lists are not copied, and needRebuild stays true.
            /// </summary>
            protected Face(Face another, bool keepTessellation = false)
            {
                // deep copy boundaries
                Loops = new Loop[another.Loops.Length];
                int length;
                for (length = 0; length < Loops.Length; length++)
                    Loops[length] = (Loop)another.Loops[length].Clone();

                if (another.Surface != null)
                    Surface = (AnalyticSurf)another.Surface.Clone();

                Sense = another.Sense;
                Visited = false;
                Color = another.Color;
                MaterialName = another.MaterialName;
                TextureOffsetU = another.TextureOffsetU;
                TextureScaleU = another.TextureScaleU;
                TextureOffsetV = another.TextureOffsetV;
                TextureScaleV = another.TextureScaleV;
                TextureRotationAngle = another.TextureRotationAngle;
                Subdomain = another.Subdomain;

                // FaceData follows the same rule as EdgeData: ICloneable objects are cloned, value
                // types are reused, and other references are dropped.
                ICloneable cloneableFaceData = another.FaceData as ICloneable;
                if (cloneableFaceData != null)
                    FaceData = cloneableFaceData.Clone();
                else if (another.FaceData is ValueType)
                    FaceData = another.FaceData;

                // The tessellation is copied only on request and only when the source has one.
                if (keepTessellation && another.Tessellation != null)
                    Tessellation = (FastMesh)another.Tessellation.CloneWithTessellation();
            }

            /// <summary>
            /// Null loops become an empty array, so Loops is never null after this. MaterialName is
            /// not passed and stays null.
            /// </summary>
            protected internal Face(BrepFaceSurrogate surrogate)
                : this(surrogate.Surface, surrogate.Loops ?? Array.Empty<Loop>(), surrogate.Sense, surrogate.GetColor())
            {
            }

            /// <summary>Auxiliary constructor used by serialization.</summary>
            /// <param name="info">The SerializationInfo to populate with data.</param>
            /// <param name="ctxt">The destination</param>
            public Face(SerializationInfo info, StreamingContext ctxt)
            {
                // Color, MaterialName and Subdomain are not read here, so they keep their
                // defaults.
                Loops = (Loop[])info.GetValue("loops", typeof(Loop[]));
                Surface = (AnalyticSurf)info.GetValue("surface", typeof(AnalyticSurf));
                Sense = info.GetBoolean("sense");
                FaceData = info.GetValue("faceData", typeof(object));
                TextureOffsetU = info.GetSingle("textureOffsetU");
                TextureOffsetV = info.GetSingle("textureOffsetV");
                TextureScaleU = info.GetSingle("textureScaleU");
                TextureScaleV = info.GetSingle("textureScaleV");
                TextureRotationAngle = info.GetSingle("textureRotationAngle");
            }

            /// <summary>Surface parameterization of the boundaries.</summary>
            /// <remarks>It is forbidden to change parametric boundaries after the brep was constructed.
            /// Use accessor to return a copy for outside modifications.</remarks>
            public Surface[] Parametric
            {
                get { return _parametric; }
            }

            internal void SetParametric(Surface[] value)
            {
                _parametric = value;
                // Clearing the parametric boundaries marks the face for rebuilding. Assigning them
                // clears that flag.
                needRebuild = (value == null);
            }

            /// <summary>Face color. If this value is null it adopts the parent's color.</summary>
            public Color? Color { get; set; }

            /// <summary>Face material. If this value is null it adopts the parent's material.</summary>
            public string MaterialName { get; set; }

            /// <summary>Placeholder for user defined data.</summary>
            /// <remarks>Valuetypes are copied over when cloning, referenced objects implementing the ICloneable interface are cloned.</remarks>
            public object FaceData { get; set; }

            /// <summary>Clone</summary>
            public virtual object Clone()
            {
                return new Face(this);
            }

            public virtual object CloneWithTessellation()
            {
                return new Face(this, true);
            }

            /// <summary>Converts to a serialization surrogate.</summary>
            public virtual BrepFaceSurrogate ConvertToSurrogate()
            {
                return new BrepFaceSurrogate(this);
            }

            /// <summary>Computes the normal at a point.</summary>
            /// <param name="point"></param>
            /// <returns></returns>
            public Vector3D Normal(Point3D point)
            {
                // The surface normal is flipped when the face runs against the surface.
                Vector3D temp = Surface.Normal(point);
                if (!Sense)
                    temp.Negate();
                return temp;
            }

            /// <summary>Returns a string that represents the face.</summary>
            /// <returns>A string representation of this item.</returns>
            public override string ToString()
            {
                StringBuilder stringBuilder = new StringBuilder();

                for (int i = 0; i < Loops.Length; ++i)
                {
                    Loop boundaries = Loops[i];
                    if (i == 0)
                        stringBuilder.Append("   outer Loop ");
                    else
                        stringBuilder.Append("   inner Loop (" + i.ToString() + ") ");
                    stringBuilder.Append(boundaries);
                }

                stringBuilder.Append("   sense " + Sense.ToString());

                if (Color.HasValue)
                {
                    stringBuilder.Append("   color " + Color.ToString());
                }

                if (MaterialName != null)
                {
                    stringBuilder.Append("   material " + MaterialName);
                }

                if (FaceData != null)
                {
                    stringBuilder.Append("   faceData " + FaceData?.ToString());
                }

                return stringBuilder.ToString();
            }

            /// <summary>
            /// Returns a string with the data of the face and of its surface.
            /// </summary>
            /// <param name="linearUnits">Linear measurement unit.</param>
            /// <param name="massUnits">Mass measurement unit.</param>
            /// <param name="layers">Used to find list of layers.</param>
            /// <param name="materials">Used to find list of materials.</param>
            /// <param name="blocks">Used to find list of blocks.</param>
            /// <returns>A string representation of the dump info.</returns>
            public string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
            {
                StringBuilder dump = new StringBuilder();

                dump.Append(Surface.Dump(linearUnits, massUnits, layers, materials, blocks));

                for (int boundaryIndex = 0; boundaryIndex < Loops.Length; ++boundaryIndex)
                {
                    Loop boundaries = Loops[boundaryIndex];

                    if (boundaryIndex == 0)
                        dump.Append("   outer Loop ");
                    else
                        dump.Append("   inner Loop (" + boundaryIndex.ToString() + ") ");

                    dump.AppendLine(boundaries.ToString());
                }

                dump.AppendLine("   sense " + Sense.ToString());
                // The format "#0.###" keeps up to three decimals: 1.23456 becomes "1.235" and 0.5
                // becomes "0.5".
                dump.AppendLine("   texture  Offset U=" + TextureOffsetU.ToString("#0.###") + ", Scale U=" + TextureScaleU.ToString("#0.###"));
                dump.AppendLine("   texture  Offset V=" + TextureOffsetV.ToString("#0.###") + ", Scale V=" + TextureScaleV.ToString("#0.###"));

                // PointArray holds x, y, z per vertex and TriangleArray holds three indices per
                // triangle, hence the division by 3.
                if (Tessellation != null)
                    dump.AppendLine(string.Format("   tessellation vertices {0} triangles {1}",
                        Tessellation.PointArray.Length / 3,
                        Tessellation.TriangleArray.Length / 3));

                if (Color.HasValue)
                    dump.AppendLine("   color " + Color.ToString());

                if (FaceData != null)
                    dump.AppendLine("   faceData " + FaceData.ToString());

                if (MaterialName != null)
                    dump.AppendLine("   material " + MaterialName);

                if (Tessellation != null)
                {
                    double surfaceArea = 0;
                    double surfaceVolume = 0;
                    // Area, volume and barycenters are computed from a mesh built from the current
                    // tessellation, so they are only as accurate as that tessellation.
                    var mesh = ConvertToMesh(Mesh.natureType.Smooth, null, false, 1f);
                    surfaceArea = mesh.GetArea(out Point3D barycenter);
                    surfaceVolume = mesh.GetVolume(out Point3D barycenterVol);

                    dump.AppendLine();
                    dump.AppendLine();

                    dump.AppendLine("Surface Info");
                    dump.AppendLine("------------------------------------");
                    dump.AppendLine($"   Linear Unit: {linearUnits.ToString().ToLower()}");
                    dump.AppendLine($"   Mass Unit: {massUnits.ToString().ToLower()}");
                    dump.AppendLine($"   Surface Area: {(surfaceArea.ToString("#0.####") + " square " + linearUnits.ToString().ToLower())}");
                    dump.AppendLine($"   BarryCenter: { barycenter?.ToString()}");
                    dump.AppendLine($"   Surface Volume: {(surfaceVolume.ToString("#0.####") + " cubic " + linearUnits.ToString().ToLower())}");
                    dump.AppendLine($"   BarryCenter: { barycenterVol?.ToString()}");
                }
                else
                {
                    dump.AppendLine("------------------------------------");
                    dump.AppendLine("   Tessellation not available");
                }

                return dump.ToString();
            }

            /// <summary>
            /// Only the two meshes are disposed. The fields keep their references afterwards.
            /// </summary>
            public void Dispose()
            {
                if (Tessellation != null)
                    Tessellation.Dispose();

                if (drawTessellation != null)
                    drawTessellation.Dispose();
            }
        }
    }
}
