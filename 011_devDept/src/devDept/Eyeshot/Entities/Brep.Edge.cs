using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Represents an evaluated brep object. Used to perform boolean operations, to convert faces to meshes and to extract curves from faces.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
		private sealed partial class RevolveAddSketchState
		{
			// Start and sweep angle, axis and center of the revolution, and the solid whose merge
			// tolerance the revolved regions take.
			internal double Angle;
			internal double EndAngle;
			internal Vector3D abya;
			internal Point3D abyb;
			internal Brep abyc;

			internal Brep Revolve(Region region)
			{
				return region.RevolveAsBrep(Angle, EndAngle, abya, abyb, abyc.mergeTolerance);
			}
		}

		#region Edge

		/// <summary>
		/// Defines an edge of a Brep. A closed loop of <see cref="Edge"/> forms an oriented trim.
		/// </summary>
		[Serializable()]
		public class Edge: ISerializable, ICloneable
		{
			/// <summary>
			/// List of points describing the edge - Start point.
			/// </summary>
			public int StartPointIndex;
			/// <summary>
			/// List of points describing the edge - End Point.
			/// </summary>
			public int EndPointIndex;
			/// <summary>
			/// Underlying Curve.
			/// </summary>
			public ICurve Curve;
			/// <summary>
			/// Index of the shell that the Face owning this edge belongs to. (0 is the External Shell, 1 the first Internal Shell, 2 the second Internal Shell, and so on).
			/// </summary>
			public int ShellIndex;
			/// <summary>
			/// Indices of the Faces owning this edge (a.k.a. parents). Three variants: 1) If Edge with one Parent Index, it is a Border Edge. 2) If Edge with two mutually different items of Parent Index, it is an edge shared with two different Faces. 3) If Edge with two equal items of Parent Index, it is a Sewn Edge (inside a Face from external projection: i.e. Internal Loop with its holes).
			/// </summary>
			public int[] Parents;

			/// <summary>
			/// Translation identifier.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private TranslationIdentifier translationID;

			/// <summary>
			/// Edge user data.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private object edgeDataValue;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool IsChecked = false;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal EdgeKind Kind;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool Visited;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal SplitEdgeStatus SplitStatus;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool Modified;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool isShared;

			/// <summary>
			/// Initializes a new instance of the Edge class.
			/// </summary>
			/// <param name="curve">Defines the edge</param>
			/// <param name="startPointIndex">Index of start-point in BRep vertice list</param>
			/// <param name="endPointIndex">Index of end-point in BRep vertice list</param>
			public Edge(ICurve curve, int startPointIndex, int endPointIndex)
			{
				Curve = curve;
				StartPointIndex = startPointIndex;
				EndPointIndex = endPointIndex;

				IsChecked = false;
			}

			/// <summary>
			/// Copy constructor.
			/// </summary>
			protected Edge(Edge another, bool keepTessellation = false)
			{
				Curve = keepTessellation ? (ICurve)((Entity)another.Curve).CloneWithTessellation() : (ICurve)another.Curve.Clone();
				StartPointIndex = another.StartPointIndex;
				EndPointIndex = another.EndPointIndex;
				ShellIndex = another.ShellIndex;

				// IsChecked is working state that the copy does not inherit. Components,
				// TranslationID and the tessellation of the edge itself are not copied either.
				IsChecked = false;

				if (another.Parents != null)
				{
					var n = another.Parents.Length;
					Parents = new int[n];
					Array.Copy(another.Parents, Parents, n);
				}

				// User data is deep-copied only when it is ICloneable. Value types are copied as
				// they are. Any other reference is dropped, so the copy has null EdgeData.
				if (another.EdgeData is ICloneable cloneable)
					EdgeData = cloneable.Clone();
				else if (another.EdgeData is ValueType)
					EdgeData = another.EdgeData;
			}

			/// <summary>
			/// Copy constructor used after deserialization from older format.
			/// </summary>
			protected internal Edge(Serialization.BrepEdgeSurrogate surrogate)
				:this(surrogate.GetCurve(), surrogate.StartPointIndex, surrogate.EndPointIndex)
			{}

			/// <summary>
			/// Custom deserialization constructor.
			/// </summary>
			public Edge(SerializationInfo info, StreamingContext ctxt)
			{
				// The keys and types read here must match the ones GetObjectData writes.
				// TranslationID, IsChecked and Components are not serialized.
				StartPointIndex = info.GetInt32("StartPointIndex");
				EndPointIndex = info.GetInt32("EndPointIndex");
				Curve = (ICurve)info.GetValue("Curve", typeof(ICurve));
				ShellIndex = info.GetInt32("ShellIndex");
				Parents = (int[])info.GetValue("Parents", typeof(int[]));
				EdgeData = info.GetValue("EdgeData", typeof(object));

			}

			/// <summary>
			/// Gets or sets the translation identifier.
			/// </summary>
			public TranslationIdentifier TranslationID
			{
				get { return translationID; }
				set { translationID = value; }
			}

			/// <summary>
			/// Gets or sets Edge user data.
			/// </summary>
			public object EdgeData
			{
				get { return edgeDataValue; }
				set { edgeDataValue = value; }
			}

			/// <summary>
			/// Creates a copy of the edge.
			/// </summary>
			public virtual object Clone()
			{
				return new Edge(this);
			}	

				/// <summary>
				/// Creates a copy of the edge with tessellation.
				/// </summary>
				public virtual object CloneWithTessellation()
			{
				return new Edge(this, true);
			}

			/// <summary>
			/// Test if the parent surfaces are tangent to each other at the given parameter.
			/// </summary>
			public bool IsTangentAt(double t, Face[] faces)
			{
				return AreFacesTangentAt(faces, this, t);
			}

			/// <summary>
			/// Test if the parent surfaces are tangent to each other at the curve middle point.
			/// </summary>
			public bool IsTangent(Face[] faces)
			{
				return AreFacesTangentAt(faces, this, Curve.Domain.Mid);
			}

			/// <summary>
			/// Returns a string that represents the edge.
			/// </summary>
			public override string ToString()
			{
				// The curve is named by its short type name, meaning the last dot-separated part
				// of the full name. Both ToString and Dump expect Parents to be non-null and
				// non-empty.
				var segments = Curve.GetType().ToString().Split('.');
				var curveType = segments[segments.Length - 1];

				return String.Format("Curve {0}, StartPointIndex {1}, EndPointIndex {2}, ShellIndex {3}, Parents {4}", curveType, StartPointIndex, EndPointIndex, ShellIndex, Parents.Length);
			} // end ToString

			/// <summary>
			/// Dumps the edge into a string with a user-defined format.
			/// </summary>
			public string Dump(Geometry.linearUnitsType linearUnits = Geometry.linearUnitsType.Unitless, MaterialKeyedCollection materials = null)
			{
				var sb = new StringBuilder();
				
				sb.Append(((Entity)Curve).Dump(linearUnits, Geometry.massUnitsType.Unitless, null, null, null));

				sb.AppendLine("-Data----------------");

				sb.AppendLine(String.Format("StartPointIndex {0}, EndPointIndex {1}", StartPointIndex, EndPointIndex));
				sb.AppendLine("ShellIndex " + ShellIndex);
				if (Parents.Length > 1)
				{
					sb.Append("Parents " + Parents[0]);
					sb.AppendLine(", " + Parents[1]);
				}
				else
				{
					sb.AppendLine("Parents " + Parents[0]);
				}
				if (EdgeData != null)
				{
					sb.AppendLine("-Data----------------");
					sb.AppendLine($"  {EdgeData.ToString()}");
				} // end if

				if (TranslationID != null)
					sb.AppendLine("TranslationID " + TranslationID);

				return sb.ToString();
			} // Dump

			/// <summary>
			/// Converts the edge into an <see cref="Serialization.BrepEdgeSurrogate"/>.
			/// </summary>
			public virtual Serialization.BrepEdgeSurrogate ConvertToSurrogate()
			{
				return new Serialization.BrepEdgeSurrogate(this);
			}

			#region ISerializable Members

			/// <summary>
			/// Custom serializer.
			/// </summary>
			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue("StartPointIndex", StartPointIndex);
				info.AddValue("EndPointIndex", EndPointIndex);
				info.AddValue("Curve", Curve);
				info.AddValue("ShellIndex", ShellIndex);
				info.AddValue("Parents", Parents);
				info.AddValue("EdgeData", EdgeData);

			}

			#endregion 

			#region Private methods

			/// <summary>
			/// Returns true when the two parent faces join without a real crease, meaning they lie
			/// on one continuous surface. regular is set to false whenever both parents are
			/// toroidal, conical, spherical or cylindrical, even when the result is false. A border
			/// edge with fewer than two parents returns false. A missing parent face returns true.
			/// </summary>
			internal bool CheckSmoothJoin(Face[] faces, out bool regular, Face[][] otherShells)
			{
				regular = true;
				if (Parents.Length <= 1)
					return false;

				var k = Parents[0];
				var l = Parents[1];

				// Parent indices refer to the face array of the edge's own shell: shell 0 uses
				// faces, and shell n uses otherShells[n-1].
				var face1 = ShellIndex == 0 ? faces[k] : otherShells[ShellIndex - 1][k];
				var face2 = ShellIndex == 0 ? faces[l] : otherShells[ShellIndex - 1][l];
				if (face1 == null || face2 == null)
					return true;

				// Same face
				if (k == l)
				{
					// On a sewn edge, where both parents are the same face, the join counts as
					// smooth only when that face is planar. IsPlanar is called here for its side
					// effect on the face, and its return value is ignored.
					if (typeof(PlanarSurf) == face1.Surface.GetType())
					{
						face1.IsPlanar();
						return true;
					}

					return false;
				}

				// Parents that coincide are treated as one continuous surface.
				if(HasCoincidentFaces(faces, otherShells))
					return true;

				// Parent surfaces are of the same type.
				if (face1.Surface.GetType() == face2.Surface.GetType())
				{
					var type = face1.Surface.GetType();

					if (type == typeof(ToroidalSurf))
					{
						regular = false;

						var t1 = (ToroidalSurf)face1.Surface;
						var t2 = (ToroidalSurf)face2.Surface;

						var dir = new Vector3D(t1.Plane.Origin, t2.Plane.Origin);
						dir.Normalize();

						// Two tori match when their radii are equal, their axes are parallel, and
						// their centers are either the same or lie along the shared axis. The
						// center tolerance is the length of the edge curve.
						if (t1.MinorRadius == t2.MinorRadius &&
							t1.MajorRadius == t2.MajorRadius &&
							Vector3D.AreParallel(t1.Plane.AxisZ, t2.Plane.AxisZ))
						{
							// Same center
							if (Point3D.AreEqual(t1.Plane.Origin, t2.Plane.Origin, Curve.Length()) ||
								Vector3D.AreParallel(t1.Plane.AxisZ, dir))
								return true;
						}
					}

					if (type == typeof(ConicalSurf))
					{
						regular = false;

						var c1 = (ConicalSurf)face1.Surface;
						var c2 = (ConicalSurf)face2.Surface;

						// Used to handle cones defined with - radius and - angle 

						var center1 = c1.Plane.Origin + c1.Plane.AxisZ * ((Math.Sin(c1.HalfAngle) * Math.Cos(c1.HalfAngle) < 0 ? 1 : -1) * Math.Abs(c1.Radius / Math.Tan(Math.Abs(c1.HalfAngle))));
						var center2 = c2.Plane.Origin + c2.Plane.AxisZ * ((Math.Sin(c2.HalfAngle) * Math.Cos(c2.HalfAngle) < 0 ? 1 : -1) * Math.Abs(c2.Radius / Math.Tan(Math.Abs(c2.HalfAngle))));

						// Same radius, same angle and same center
						if (c1.Radius == c2.Radius &&
						    c1.HalfAngle == c2.HalfAngle &&
						    Point3D.AreEqual(center1, center2, Curve.Length()))
							return true;
						
					}

					if (type == typeof(SphericalSurf) || type == typeof(CylindricalSurf))
					{
						regular = false;

						// Both spheres and cylinders are read through CylindricalSurf fields, so
						// this branch relies on a SphericalSurf being castable to CylindricalSurf.
						var c1 = (CylindricalSurf)face1.Surface;
						var c2 = (CylindricalSurf)face2.Surface;

						var dir = new Vector3D(c1.Plane.Origin, c2.Plane.Origin);
						dir.Normalize();

						if (c1.Radius == c2.Radius && Vector3D.AreParallel(c1.Plane.AxisZ, c2.Plane.AxisZ))
						{
							// Same center
							if (Point3D.AreEqual(c1.Plane.Origin, c2.Plane.Origin, Curve.Length()) ||
								Vector3D.AreParallel(c1.Plane.AxisZ, dir))
								return true;
						}
					}
				}

				return false;
			} // end CheckSmoothJoin

			/// <summary>
			/// Returns true when the two parents are the same surface (FaceRelation.Equal). A sewn
			/// edge on a planar face also returns true and, as a side effect, stores the plane of
			/// the first parametric surface in BooleanPlane.
			/// </summary>
			internal bool HasCoincidentFaces(Face[] faces, Face[][] otherShells)
			{
				if (Parents.Length <= 1)
					return false;

				var k = Parents[0];
				var l = Parents[1];

				var face1 = ShellIndex == 0 ? faces[k] : otherShells[ShellIndex - 1][k];
				var face2 = ShellIndex == 0 ? faces[l] : otherShells[ShellIndex - 1][l];

				// Same face
				if (k == l)
				{
					if (typeof(PlanarSurf) == face1.Surface.GetType())
					{
						// This requires Parametric to be set, with a PlanarSurface as its first
						// item.
						face1.BooleanPlane = ((PlanarSurface)face1.Parametric[0]).Plane;
						return true;
					}

					return false;
				}

				// This null check runs after the same-face branch, so a null face1 with k == l
				// will fail inside the branch above before reaching it.
				if (face1 == null || face2 == null)
					return true;

				return face1.TryGetCoincidentType(face2, out var dotType, false) && dotType == Face.FaceRelation.Equal;
			} // end HasCoincidentFaces

			internal bool ConnectsFaces(int faceIndex1, int faceIndex2)
			{

				if (Parents.Length <= 1)
					return false;

				// The face order does not matter: (a,b) and (b,a) give the same result.
				return faceIndex1 == Parents[0] && faceIndex2 == Parents[1] || faceIndex1 == Parents[1] && faceIndex2 == Parents[0];
			}

			/// <summary>
			/// Both ends are checked separately, so a closed edge whose ends share oldIndex has
			/// both of them remapped.
			/// </summary>
			internal void RemapPointIndex(int oldIndex, int newIndex)
			{
				if (StartPointIndex == oldIndex)
					StartPointIndex = newIndex;
				
				if (EndPointIndex == oldIndex)
					EndPointIndex = newIndex;
			}

			internal void RemapParent(int oldIndex, int newIndex)
			{
				if (Parents == null)
					return;

				for (var i = 0; i < Parents.Length; i++)
				{
					if (Parents[i] == oldIndex)
						Parents[i] = newIndex;
				}
			}

			/// <summary>
			/// Builds a small mesh that surrounds the edge curve. A linear curve gives a thin quad
			/// strip, a planar curve gives a flat convex patch in its plane, and any other curve
			/// gives a 3D convex hull. The IsLinear and IsPlanar tests use a tolerance of
			/// chordLength times the square root of two.
			/// </summary>
			internal static Mesh TessellateToMesh(ICurve edgeCurve, double chordLength)
			{
				if (edgeCurve.IsLinear(chordLength * Utility.Sqrt2, out var segment))
				{
					var dir = new double[3];

					var p0 = segment.P0.ToArray();
					var p1 = segment.P1.ToArray();

					UtilityMacros.SUB(ref dir, p1, p0);

					var mod = Math.Sqrt((dir[0] * dir[0]) + (dir[1] * dir[1]) + (dir[2] * dir[2]));
					// Normalize only when the length is above the smallest positive normal double;
					// a zero-length segment keeps a zero direction, so P and Q both land on the
					// segment end points and the strip has no length.
					if (mod > 2.2250738585072014e-308)
					{
						dir[0] /= mod;
						dir[1] /= mod;
						dir[2] /= mod;
					}

					var P = new double[3];
					// The segment is lengthened by 0.001 at each end along its direction. Example:
					// a segment from (0,0,0) to (10,0,0) gives P = (-0.001,0,0) and Q =
					// (10.001,0,0), so the strip overlaps the edge's end points.
					P[0] = p0[0] - dir[0] * 0.001;
					P[1] = p0[1] - dir[1] * 0.001;
					P[2] = p0[2] - dir[2] * 0.001;

					var Q = new double[3];
					Q[0] = p1[0] + dir[0] * 0.001;
					Q[1] = p1[1] + dir[1] * 0.001;
					Q[2] = p1[2] + dir[2] * 0.001;

					// The cross axis starts from X and is made perpendicular to the segment
					// direction. The strip is 0.002 wide across that axis and has no thickness
					// along the third direction.
					var axis1 = Vector3D.AxisX;
					axis1.PerpendicularTo(new Vector3D(dir));
					axis1.Normalize();

					var PC = new double[3];
					PC[0] = P[0] - axis1.X * 0.001;
					PC[1] = P[1] - axis1.Y * 0.001;
					PC[2] = P[2] - axis1.Z * 0.001;

					var PU = new double[3];
					PU[0] = P[0] + axis1.X * 0.001;
					PU[1] = P[1] + axis1.Y * 0.001;
					PU[2] = P[2] + axis1.Z * 0.001;

					var QC = new double[3];
					QC[0] = Q[0] - axis1.X * 0.001;
					QC[1] = Q[1] - axis1.Y * 0.001;
					QC[2] = Q[2] - axis1.Z * 0.001;

					var QU = new double[3];
					QU[0] = Q[0] + axis1.X * 0.001;
					QU[1] = Q[1] + axis1.Y * 0.001;
					QU[2] = Q[2] + axis1.Z * 0.001;

					// Points are ordered PU, PC, QU, QC, and the two triangles (0,2,1) and (1,2,3)
					// cover the quad between the two strip ends.
					var pts = new List<Point3D>() { new Point3D(PU), new Point3D(PC), new Point3D(QU), new Point3D(QC) };
					var triangles = new List<IndexTriangle>() { new IndexTriangle(0, 2, 1), new IndexTriangle(1, 2, 3) };

					return new Mesh(pts, triangles);
				}

				
				if (edgeCurve.IsPlanar(chordLength * Utility.Sqrt2, out var plane))
				{
					var discr = Utility.Tessellate(edgeCurve, chordLength); // Tessellate edge curve

					var Puv = new Point2D[discr.Length];

					var pO = plane.Project(Utility.GetBarycenter(discr));

					for (var k = 0; k < Puv.Length; k++)
					{
						Puv[k] = plane.Project(discr[k]);

						var dirv = new Vector2D(pO, Puv[k]);

						// Each projected point is pushed away from the barycenter by the factor (1
						// + chordLength·√2). Example: with chordLength 0.1 the factor is about
						// 1.141, so a point 10 units from the center moves to about 11.41.
						Puv[k] = pO + dirv * (1 + chordLength * Utility.Sqrt2);
					}

					// Only the convex hull of the scaled points is triangulated, so concave parts
					// of the curve are filled in.
					UtilityEx.Triangulate(UtilityEx.ConvexHull2D(Puv).Vertices, null, true, out var pts2, out var triangles);

					var pts3 = new Point3D[pts2.Length];
					for (var i = 0; i < pts2.Length; i++)
						pts3[i] = plane.PointAt(pts2[i]);

					return new Mesh(pts3, triangles);
				}
				else
				{
					var discr = Utility.Tessellate(edgeCurve, chordLength); // Tessellate edge curve

					var pO = Utility.GetBarycenter(discr);

					for (var k = 0; k < discr.Length; k++)
					{
						var dirv = new Vector3D(pO, discr[k]);

						// This uses the same outward scaling about the barycenter as the planar
						// case, applied in 3D before the hull is built.
						discr[k] = pO + dirv * (1 + chordLength * Utility.Sqrt2);
					}

					return UtilityEx.ConvexHull(discr, chordLength, false, true);
				}
				
			} // end TessellateToMesh

			#endregion
		} // end class Edge

		#endregion

		#region Face

		/// <summary>
		/// Represents a Brep face.
		/// </summary>
		[Serializable()]
		public partial class Face : ISerializable, ICloneable
		{
			/// <summary>
			/// Underlying surface.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private Surface[] parametricSurfaces;

			/// <summary>
			/// Subdomain index that this surface belongs to (for some operations like boolean).
			/// </summary>
			public int Subdomain;
			/// <summary>
			/// Bounded by a set of Loops.
			/// </summary>
			public Loop[] Loops;
			/// <summary>
			/// Underlying 3D surface.
			/// </summary>
			public AnalyticSurf Surface;
			/// <summary>
			/// Surface tessellation.
			/// </summary>
			public FastMesh Tessellation;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal FastMesh NormalsTessellation;

			/// <summary>
			/// A flag that indicates if the face has the same normal orientation of the surface.
			/// </summary>
			public bool Sense;

			/// <summary>
			/// Surface specific color.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private System.Nullable<Color> color;

			/// <summary>
			/// Surface specific material.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string materialName;

			/// <summary>
			/// Translation identifier.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private TranslationIdentifier translationID = null;

			/// <summary>
			/// Face user data.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private object faceData;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private float offsetCacheU;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private float offsetCacheV;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private float rotationCache;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool IsBooleanResult;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool isFlagged = false;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal Plane BooleanPlane;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool HasBooleanPlane = false;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<int> CachedParallelFacesIndexes;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<FaceRelation> continuityList;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<int> adjacentFaces;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<int> CoincidentFaces;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<int> Innerloops;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<int> approxactCoincidentWithPatternSurface;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<int> tangentFacesIndices;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal List<tangentType> tangentFacesType;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool Visited;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool TrimmingModified;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool parametricDirty;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool isUntrimmed;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool wasModified;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal FastMesh drawTessellation;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			internal bool EmptyParametric = true;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private float scaleCacheU = 1;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private float scaleCacheV = 1;

			/// <summary>
			/// Default constructor.
			/// </summary>
			internal Face()
			{
				Loops = null;
				Surface = null;
				Sense = true;
				IsBooleanResult = false;
			}

			/// <summary>
			/// Initializes a new instance of the Face class.
			/// </summary>
			/// <param name="surface">Face underlying surface.</param>
			/// <param name="loops">List of Loops that bounds the face.</param>
			/// <param name="sense">Surface normal orientation.</param>
			public Face(AnalyticSurf surface, Loop[] loops, bool sense = true, System.Nullable<Color> color = null, string materialName = null)
			{
				Loops = loops;
				Surface = surface;
				Sense = sense;
				IsBooleanResult = false;

				Color = color;
				MaterialName = materialName;
			}

			/// <summary>
			/// Reduce boundary face constructor.
			/// </summary>
			public Face(AnalyticSurf surface, Loop loop,bool sense = true, System.Nullable<Color> color = null, string materialName = null):this(surface,new []{loop},sense,color,materialName)
			{ }

			/// <summary>
			/// Custom clone constructor.
			/// </summary>
			protected Face(Face another, bool keepTessellation = false)
			{
				// Loops are cloned one by one. Tessellation is copied only on request. Parametric
				// surfaces, the boolean state, the caches and TranslationID are never copied.
				Loops = new Loop[another.Loops.Length];
				for (int i = 0; i < Loops.Length; i++)
					Loops[i] = (Loop)another.Loops[i].Clone();

				if (another.Surface != null)
					Surface = (AnalyticSurf)another.Surface.Clone();

				Sense = another.Sense;
				IsBooleanResult = false;

				Color = another.Color;
				MaterialName = another.MaterialName;

				TextureOffsetU = another.TextureOffsetU;
				TextureScaleU = another.TextureScaleU;
				TextureOffsetV = another.TextureOffsetV;
				TextureScaleV = another.TextureScaleV;
				TextureRotationAngle = another.TextureRotationAngle;

				 Subdomain = another.Subdomain;

				// The same rule applies as for edge data: only ICloneable data and value types
				// survive the copy.
				if (another.FaceData is ICloneable cloneable)
					FaceData = cloneable.Clone();
				else
				{
					if (another.FaceData is ValueType)
						FaceData = another.FaceData;
				}
				if (keepTessellation)
				{
					if (another.Tessellation != null)
						Tessellation = (FastMesh)another.Tessellation.CloneWithTessellation();
				}
			}

			/// <summary>
			/// Copy constructor used after deserialization from older format.
			/// </summary>
			protected internal Face(Serialization.BrepFaceSurrogate surrogate)
				:this(surrogate.Surface, surrogate.Loops ?? Array.Empty<Loop>(), surrogate.Sense, surrogate.GetColor())
			{}

			/// <summary>
			/// Custom deserialization constructor.
			/// </summary>
			public Face(SerializationInfo info, StreamingContext ctxt)
			{
				// Color and TranslationID are not read back, so a deserialized face has no color
				// override. The texture fields must be present in the stream.
				Loops = (Loop[])info.GetValue("Loops", typeof(Loop[]));
				Surface = (AnalyticSurf)info.GetValue("Surface", typeof(AnalyticSurf));
				Sense = info.GetBoolean("Sense");
				FaceData = info.GetValue("FaceData", typeof(object));

				TextureOffsetU = info.GetSingle("TextureOffsetU");
				TextureOffsetV = info.GetSingle("TextureOffsetV");
				TextureScaleU = info.GetSingle("TextureScaleU");
				TextureScaleV = info.GetSingle("TextureScaleV");
				TextureRotationAngle = info.GetSingle("TextureRotationAngle");

				materialName = info.GetString("MaterialName");
			}

			/// <summary>
			/// Gets the underlying parametric surface.
			/// </summary>
			public Surface[] Parametric => parametricSurfaces;

			internal void SetParametric(Surface[] value)

			{
				parametricSurfaces = value;
				// EmptyParametric is kept in step with the array, and it is true only when the
				// array is null.
				EmptyParametric = value == null;
			}

			/// <summary>
			/// Gets or sets face specific color.
			/// </summary>
			public System.Nullable<Color> Color
			{
				get { return color; }
				set { color = value; }
			}

			/// <summary>
			/// Gets or sets face specific material.
			/// </summary>
			public string MaterialName
			{
				get { return materialName; }
				set { materialName = value; }
			}

			/// <summary>
			/// Gets or sets the translation identifier.
			/// </summary>
			public TranslationIdentifier TranslationID
			{
				get { return translationID; }
				set { translationID = value; }
			}

			/// <summary>
			/// Gets or sets Face user data.
			/// </summary>
			public object FaceData
			{
				get { return faceData; }
				set { faceData = value; }
			}

			/// <summary>
			/// Creates a copy of the face.
			/// </summary>
			public virtual object Clone()
			{
				return new Face(this);
			}	

			/// <summary>
			/// Creates a copy of the face with tessellation.
			/// </summary>
			public virtual object CloneWithTessellation()
			{
				return new Face(this, true);
			}

			/// <summary>
			/// Converts the face into an <see cref="Serialization.BrepFaceSurrogate"/>.
			/// </summary>
			public virtual Serialization.BrepFaceSurrogate ConvertToSurrogate()
			{
				return new Serialization.BrepFaceSurrogate(this);
			}

			/// <summary>
			/// Returns the face normal at the given point.
			/// </summary>
			public Vector3D Normal(Point3D point)
			{
				Vector3D normalU, normalV;
				Vector3D normalP = Surface.Normal(point, out normalU, out normalV);

				// When the face is reversed relative to its surface, the surface normal is flipped
				// so that it points out of the face.
				if (!Sense)
					normalP.Negate();

				return normalP;
			}

			/// <summary>
			/// Returns a string that represents the face.
			/// </summary>
			public override string ToString()
			{
				var sb = new StringBuilder();
				for (var i = 0; i < Loops.Length; i++)
				{
					var loop = Loops[i];
					if (i == 0)
						sb.Append("Outer ");
					else
						sb.Append("Inner " + i + ": ");

					sb.Append(loop);
				}

				sb.Append(", Sense " + Sense);

				if (color != null)
					sb.Append(", Color " + color);

				if (materialName != null)
					sb.Append(", Material " + materialName);

				if (FaceData != null)
					sb.Append(", FaceData " + FaceData);

                return sb.ToString();
			} // end ToString

			/// <summary>
			/// Dumps the face into a string with a user-defined format.
			/// </summary>
			public string Dump(Geometry.linearUnitsType linearUnits = Geometry.linearUnitsType.Unitless, Geometry.massUnitsType massUnits = Geometry.massUnitsType.Unitless, LayerKeyedCollection layers=null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks=null)
			{
				var sb = new StringBuilder();

				sb.Append(Surface.Dump(linearUnits, massUnits, layers, materials, blocks));

				for (var i = 0; i < Loops.Length; i++)
				{
					var loop = Loops[i];

					if (i == 0)
						sb.Append("Outer ");
					else
						sb.Append("Inner " + i + ": ");

					sb.AppendLine(loop.ToString());
				}

				sb.AppendLine("Sense " + Sense);

				sb.AppendLine("Texture Offset, Scale (u) : " + TextureOffsetU.ToString("N02") + ", " + TextureScaleU.ToString("N02"));
				sb.AppendLine("Texture Offset, Scale (v) : " + TextureOffsetV.ToString("N02") + ", " + TextureScaleV.ToString("N02"));
				sb.AppendLine(string.Format("Texture Rotation     : {0} ({1})", Utility.RadToDeg(TextureRotationAngle).ToString("N02"), TextureRotationAngle.ToString("N02")));

				if (Tessellation != null)
					sb.AppendLine(string.Format("Tessellation: {0} points, {1} triangles", Tessellation.PointArray.Length/3, Tessellation.TriangleArray.Length/3));

				if (color != null)
					sb.AppendLine("Color " + Color);

				if (FaceData != null)
					sb.AppendLine($"-User data-----------"+System.Environment.NewLine+$"  {FaceData.ToString()}");

				if (materialName != null)
					sb.AppendLine($"-Materials------------"+System.Environment.NewLine+$"  {materialName}");

				if (Tessellation != null)
				{
					var area = 0.0;
					var volume = 0.0;

					var areaCenter = new Point3D();
					var volumeCenter = new Point3D();

					const Mesh.natureType nt = Mesh.natureType.Smooth;
					const bool dbs = false;
					const float lm = 1f;
					Color? col = null;

					// Area and volume come from a new mesh converted from the face, and they are
					// only computed when a tessellation exists.
					var mesh = ConvertToMesh(nt, null, dbs, lm, col);

					area = mesh.GetArea(out areaCenter);
					volume = mesh.GetVolume(out volumeCenter);

					sb.AppendLine();
					sb.AppendLine();
					sb.AppendLine("***" + Utility.Tr("geometricalProperties") + "***");
					sb.AppendLine("-Data----------------");
					sb.AppendLine("Units " + linearUnits.ToString().ToLower());
					sb.AppendLine("Mass " + massUnits.ToString().ToLower());
					sb.AppendLine("Surface area " + area.ToString("N02") + " square " + linearUnits.ToString().ToLower());
					sb.AppendLine("Surface area Center " + areaCenter);
					sb.AppendLine("Mesh Volume " + volume.ToString("N02") + " cubic " + linearUnits.ToString().ToLower());
					sb.AppendLine("Mesh Volume Center " + volumeCenter);
				} // end if

				if (TranslationID != null)
				{
					sb.AppendLine("TranslationID " + TranslationID);
				}

				return sb.ToString();
			} // Dump

			/// <summary>
			/// Releases unmanaged resources.
			/// </summary>
			public void Dispose()
			{
				Tessellation?.Dispose();
				NormalsTessellation?.Dispose();
			}

			/// <summary>
			/// Returns the error (distance between start/end point) of the topology.
			/// </summary>
			public double GetError(Edge[] edges)
			{
				// This keeps the largest squared gap found between consecutive segment ends in
				// each loop, including the closing gap from last to first, and returns its square
				// root. With no loops, the result is the square root of Double.MinValue, which is
				// NaN.
				var av = Double.MinValue;

				foreach (var loop in Loops)
				{
					for (var v = 0; v < loop.Segments.Length - 1; v++)
					{
						var segmCurrent = loop.Segments[v];
						var segmNext = loop.Segments[v + 1];

						var d = Point3D.DistanceSquared(segmCurrent.GetEndPoint(edges), segmNext.GetStartPoint(edges));
						if (d > av)
							av = d;
					} // end for segments

					// Close the curve
					var segmLast = loop.Segments[loop.Segments.Length - 1];
					var segmFirst = loop.Segments[0];

					var d1 = Point3D.DistanceSquared(segmLast.GetEndPoint(edges), segmFirst.GetStartPoint(edges));
					if (d1 > av)
						av = d1;
				} // end foreach trim loop

				return Math.Sqrt(av);
			} // GetError
		}

		#endregion

	}
}
