/*
 * Holds the helper types a Mesh uses for edge building and face selection, plus the methods that
 * append another mesh, a quad or a triangle onto this one. Each MergeWith overload grows opa and
 * _triangles by the incoming counts and shifts every copied triangle's indices by the number of
 * entries that existed before, so the indices point into the newly appended block. The
 * mesh-to-mesh overload also merges normals, texture coordinates and, optionally, edges. It then
 * optionally calls Weld, and finally either recomputes edges or clears normals and edges,
 * depending on whether normals are present.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
namespace devDept.Eyeshot.Entities
{
	public partial class Mesh : Entity, IFace, IFaceSelectable, IMeshData
	{
		/// <summary>
		/// Carries a tolerance and an IndexLine array between calls; it has no behavior of its own.
		/// </summary>
		internal sealed class EdgeCallData
		{
			public double Tolerance;

			public IndexLine[] Edges2;

			public EdgeCallData()
			{
			}
		}

		/// <summary>
		/// Pairs a point with a SharedEdge. Equality looks only at the point, so two links at the
		/// same point but on different edges compare equal.
		/// </summary>
		private sealed class EdgeLink : ICloneable
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public Point3D Point;

			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public SharedEdge Edge;

			public EdgeLink(Point3D v, SharedEdge e)
			{
				Point = v;
				Edge = e;
			}

			public bool SamePoint(EdgeLink other)
			{
				return Point == other.Point;
			}

			/// <summary>
			/// Calls Clone on the point but keeps the same SharedEdge reference, so the original
			/// and the clone share that edge object.
			/// </summary>
			public object Clone()
			{
				return new EdgeLink(Point.Clone() as Point3D, Edge);
			}

			public override bool Equals(object obj)
			{
				if (!(obj is EdgeLink))
				{
					return false;
				}
				return SamePoint((EdgeLink)obj);
			}

			/// <summary>
			/// object.Equals treats two nulls as equal and a null and a non-null as unequal;
			/// otherwise it calls the overridden Equals, which compares points.
			/// </summary>
			public static bool operator ==(EdgeLink left, EdgeLink right)
			{
				return object.Equals(left, right);
			}

			public static bool operator !=(EdgeLink left, EdgeLink right)
			{
				return !object.Equals(left, right);
			}
		}

		internal delegate void DrawCallback(DrawParams p);

		/// <summary>
		/// MergeWith(Mesh) requires both meshes to hold the same value of this type in _meshNature
		/// and throws otherwise.
		/// </summary>
		public enum natureType : byte
		{
			Undefined = 0x0,
			Plain = 0x1,
			ColorPlain = 0x2,
			MulticolorPlain = 0x3,
			RichPlain = 0x4,
			Smooth = 0x5,
			ColorSmooth = 0x6,
			MulticolorSmooth = 0x7,
			RichSmooth = 0x8
		}

		public enum normalAveragingType
		{
			Averaged,
			AveragedByAngle
		}

		public enum edgeStyleType : byte
		{
			None,
			Free,
			Sharp
		}

		public class FaceCollection : EyeshotDisposableCollection<FaceElement>
		{
			public FaceCollection()
			{
			}

			/// <summary>
			/// Empties the collection only when HasAnySubItemSelected reports no selection; while
			/// anything is selected, the faces are kept.
			/// </summary>
			public void ClearIfNotSelected(List<Environment.SelectionInfoSubItems> selectedFaces)
			{
				if (!Environment.SelectionInfoSubItems.HasAnySubItemSelected(selectedFaces))
				{
					Clear();
				}
			}
		}

		/// <summary>
		/// Owns a list of triangle indices and an EntityGraphicsData whose parent is set to this
		/// element; Dispose releases only the graphics data.
		/// </summary>
		public class FaceElement : IDisposable
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			private List<int> triangleIndices;

			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal EntityGraphicsData GraphicsData = new EntityGraphicsData();

			public List<int> Triangles
			{
				get
				{
					return triangleIndices;
				}
				set
				{
					triangleIndices = value;
				}
			}

			/// <summary>
			/// The list is stored by reference, so later changes the caller makes to it show
			/// through Triangles.
			/// </summary>
			public FaceElement(List<int> triangles)
			{
				Triangles = triangles;
				GraphicsData.SetParent(this);
			}

			public void Dispose()
			{
				GraphicsData.Dispose();
			}
		}

		/// <summary>
		/// The parameterless constructor creates a fresh SharedEdge, while the four-argument one
		/// stores the given edge, so keys built from one edge share its end vertex.
		/// </summary>
		internal sealed class EdgeKey
		{
			public SharedEdge Edge;

			public int Index;

			public bool IsFlagged;

			internal Point3D Point;

			public FaceRole Role;

			internal EdgeKey()
			{
				Edge = new SharedEdge();
			}

			internal EdgeKey(int index, Point3D point, FaceRole role, SharedEdge edge)
			{
				Index = index;
				Point = point;
				Edge = edge;
				Role = role;
			}

			/// <summary>
			/// The end vertex lives on the shared edge's V2, not on the key, so setting it affects
			/// every key holding the same edge.
			/// </summary>
			public void SetEndVertex(int vertex)
			{
				Edge.V2 = vertex;
			}

			public int GetEndVertex()
			{
				return Edge.V2;
			}

			public bool HasNoRole()
			{
				return Role == FaceRole.None;
			}

			public override string ToString()
			{
				return string.Format(StringResolver.Lookup(965874201), Index, GetEndVertex(), IsFlagged);
			}
		}

		/// <summary>
		/// A vertex index plus a byte of flags; the one-argument constructor leaves the flags at 0.
		/// </summary>
		private struct PackedIndex
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal int Vertex;

			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			internal byte Flags;

			internal PackedIndex(int vertex)
			{
				Vertex = vertex;
				Flags = 0;
			}

			internal PackedIndex(int vertex, byte flags)
			{
				Vertex = vertex;
				Flags = flags;
			}
		}

		internal sealed class EdgeKeyComparer : IComparer<EdgeKey>
		{
			public EdgeKeyComparer()
			{
			}

			/// <summary>
			/// Orders keys by Index first, then by end vertex. For example, Index 3 with end 7
			/// sorts before Index 3 with end 9, and both sort after any Index 2; the result is 0
			/// only when both values match.
			/// </summary>
			public int Compare(EdgeKey x, EdgeKey y)
			{
				if (x.Index < y.Index)
				{
					return -1;
				}
				if (x.Index > y.Index)
				{
					return 1;
				}
				if (x.GetEndVertex() < y.GetEndVertex())
				{
					return -1;
				}
				if (x.GetEndVertex() > y.GetEndVertex())
				{
					return 1;
				}
				return 0;
			}
		}

		internal sealed class HitComparer : IComparer<EdgeKey>
		{
			public HitComparer()
			{
			}

			/// <summary>
			/// Compares Index only, so keys that share an index but have different end vertices
			/// count as equal.
			/// </summary>
			public int Compare(EdgeKey x, EdgeKey y)
			{
				if (x.Index < y.Index)
				{
					return -1;
				}
				if (x.Index > y.Index)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Builds a transformation from the plane's origin and axes and applies it in place to the
		/// first count points; count must not exceed points.Count. If points[0] is a PointRGB,
		/// every one of the first count points is cast to PointRGB, so they must all be of that
		/// type.
		/// </summary>
		internal static void TransformToPlane(Plane plane, IList<Point3D> points, int count)
		{
			Transformation transformation = new Transformation(plane.Origin, plane.AxisX, plane.AxisY, plane.AxisZ);
			if (count <= 0)
			{
				return;
			}
			int i;
			if (points[0] is PointRGB)
			{
				for (i = 0; i < count; i++)
				{
					points[i] = transformation * (PointRGB)points[i];
				}
			}
			else
			{
				for (i = 0; i < count; i++)
				{
					points[i] = transformation * points[i];
				}
			}
		}

		public void MergeWith(Mesh mesh, bool weldNow = true, bool recomputeEdges = true)
		{
			// Meshes of different nature cannot be merged; the exception message names both
			// natures.
			if (_meshNature != mesh._meshNature)
			{
				throw new EyeshotException(StringResolver.Lookup(965881583) + _meshNature.ToString() + StringResolver.Lookup(965881543) + mesh._meshNature.ToString() + StringResolver.Lookup(966135370));
			}
			int num = 0;
			// num2 is the old opa length. It is the offset added to every copied triangle's V1..V3
			// and to each copied edge's V1 and V2.
			int num2 = opa.Length;
			Array.Resize(ref opa, num2 + mesh.opa.Length);
			int num3;
			int num4;
			int num5;
			int num6;
			int num7;
			int num8;
			int num9;
			int num10;
			int num11;
			int num13;
			int num14;
			int num16;
			int num17;
			for (num16 = 0; num16 < mesh.opa.Length; num16++)
			{
				opa[num16 + num2] = (Point3D)((Point2D)mesh.opa[num16]).Clone();
			}
			// Normals are merged only when both meshes have them; otherwise _normals becomes null
			// and num stays 0, so normal indices are not shifted.
			num = 0;
			if (_normals != null && mesh.Normals != null)
			{
				num = _normals.Length;
				Array.Resize(ref _normals, num + mesh._normals.Length);
				// For example, with 10 normals here and 6 in the other mesh, the array grows to 16
				// and copied N indices are raised by 10.
				for (num17 = 0; num17 < mesh._normals.Length; num17++)
				{
					_normals[num17 + num] = (Vector3D)((Vector2D)mesh._normals[num17]).Clone();
				}
			}
			else
			{
				_normals = null;
			}
			// num3 is the old triangle count, the slot where the copied triangles start.
			num3 = _triangles.Length;
			Array.Resize(ref _triangles, num3 + mesh._triangles.Length);
			num4 = 0;
			// Texture coordinates are appended whenever the other mesh has a non-empty array.
			// Otherwise num4 stays 0 and the T indices keep their source values.
			if (mesh._texCoords != null && mesh._texCoords.Length > 0)
			{
				num4 = _texCoords != null ? _texCoords.Length : 0;
				Array.Resize(ref _texCoords, num4 + mesh._texCoords.Length);
				for (num14 = 0; num14 < mesh._texCoords.Length; num14++)
				{
					_texCoords[num14 + num4] = mesh._texCoords[num14];
				}
			}
			// When this mesh had no triangles, slot 0 is null after the resize. Filling it with
			// the source's first triangle lets the type checks below choose a branch; the copy
			// loop then overwrites it, since num3 is 0.
			if (_triangles.Length > 0 && _triangles[0] == null)
			{
				_triangles[0] = mesh._triangles[0];
			}
			if (_triangles.Length > 0)
			{
				// The first triangle's type alone decides how every copied triangle is shifted.
				// The rich branches also add num4 to T1..T3, and the smooth branches add num to
				// N1..N3 only when num > 0.
				if (_triangles[0] is RichTriangle)
				{
					for (num6 = 0; num6 < mesh._triangles.Length; num6++)
					{
						_triangles[num6 + num3] = (mesh._triangles[num6].Clone() as IndexTriangle);
						// For example, with 100 existing entries in opa, a source triangle (0,1,2)
						// becomes (100,101,102).
						_triangles[num6 + num3].V1 += num2;
						_triangles[num6 + num3].V2 += num2;
						_triangles[num6 + num3].V3 += num2;
						(_triangles[num6 + num3] as RichTriangle).T1 += num4;
						(_triangles[num6 + num3] as RichTriangle).T2 += num4;
						(_triangles[num6 + num3] as RichTriangle).T3 += num4;
					}
				}
				else if (_triangles[0] is RichSmoothTriangle)
				{
					for (num7 = 0; num7 < mesh._triangles.Length; num7++)
					{
						_triangles[num7 + num3] = (mesh._triangles[num7].Clone() as IndexTriangle);
						_triangles[num7 + num3].V1 += num2;
						_triangles[num7 + num3].V2 += num2;
						_triangles[num7 + num3].V3 += num2;
						if (num > 0)
						{
							(_triangles[num7 + num3] as SmoothTriangle).N1 += num;
							(_triangles[num7 + num3] as SmoothTriangle).N2 += num;
							(_triangles[num7 + num3] as SmoothTriangle).N3 += num;
						}
						(_triangles[num7 + num3] as RichSmoothTriangle).T1 += num4;
						(_triangles[num7 + num3] as RichSmoothTriangle).T2 += num4;
						(_triangles[num7 + num3] as RichSmoothTriangle).T3 += num4;
					}
				}
				else if (_triangles[0] is ColorTriangle)
				{
					for (num8 = 0; num8 < mesh._triangles.Length; num8++)
					{
						_triangles[num8 + num3] = (mesh._triangles[num8].Clone() as IndexTriangle);
						_triangles[num8 + num3].V1 += num2;
						_triangles[num8 + num3].V2 += num2;
						_triangles[num8 + num3].V3 += num2;
					}
				}
				else if (_triangles[0] is ColorSmoothTriangle)
				{
					for (num9 = 0; num9 < mesh._triangles.Length; num9++)
					{
						_triangles[num9 + num3] = (mesh._triangles[num9].Clone() as ColorSmoothTriangle);
						if (num > 0)
						{
							(_triangles[num9 + num3] as SmoothTriangle).N1 += num;
							(_triangles[num9 + num3] as SmoothTriangle).N2 += num;
							(_triangles[num9 + num3] as SmoothTriangle).N3 += num;
						}
						_triangles[num9 + num3].V1 += num2;
						_triangles[num9 + num3].V2 += num2;
						_triangles[num9 + num3].V3 += num2;
					}
				}
				else if (_triangles[0] is SmoothTriangle)
				{
					for (num10 = 0; num10 < mesh._triangles.Length; num10++)
					{
						_triangles[num10 + num3] = (mesh._triangles[num10].Clone() as SmoothTriangle);
						_triangles[num10 + num3].V1 += num2;
						_triangles[num10 + num3].V2 += num2;
						_triangles[num10 + num3].V3 += num2;
						if (num > 0)
						{
							(_triangles[num10 + num3] as SmoothTriangle).N1 += num;
							(_triangles[num10 + num3] as SmoothTriangle).N2 += num;
							(_triangles[num10 + num3] as SmoothTriangle).N3 += num;
						}
					}
				}
				else if (_triangles[0] != null)
				{
					for (num11 = 0; num11 < mesh._triangles.Length; num11++)
					{
						_triangles[num11 + num3] = (mesh._triangles[num11].Clone() as IndexTriangle);
						_triangles[num11 + num3].V1 += num2;
						_triangles[num11 + num3].V2 += num2;
						_triangles[num11 + num3].V3 += num2;
					}
				}
			}
			// Stored edges are appended only when recomputation is off and both meshes have edges;
			// otherwise edges are handled after the optional weld.
			if (!recomputeEdges && _edges != null && mesh._edges != null)
			{
				num5 = _edges.Length;
				Array.Resize(ref _edges, num5 + mesh._edges.Length);
				for (num13 = 0; num13 < mesh._edges.Length; num13++)
				{
					_edges[num13 + num5] = (IndexLine)mesh._edges[num13].Clone();
					_edges[num13 + num5].V1 += num2;
					_edges[num13 + num5].V2 += num2;
				}
			}
			// Weld runs after every array is merged, so it sees the combined data and the shifted
			// indices.
			if (weldNow)
			{
				Weld();
			}
			// With normals present, only a compile is requested and edges are rebuilt after
			// clearing oph and opg. Without normals, the mesh is marked for full regeneration and
			// normals (and, when recomputing, edges) are cleared.
			if (Normals != null && Normals.Length > 0)
			{
				RegenMode = regenType.CompileOnly;
				UpdateBoundingBox(null);
				if (recomputeEdges)
				{
					oph = null;
					opg = null;
					ComputeEdges();
				}
			}
			else
			{
				RegenMode = regenType.RegenAndCompile;
				Normals = null;
				if (recomputeEdges)
				{
					Edges = null;
				}
			}
		}

		/// <summary>
		/// Appends the quad's first four opa entries and two plain IndexTriangles fanned from the
		/// first corner, treating a null array as empty. For example, with 8 existing entries the
		/// new triangles are (8,9,10) and (8,10,11). Normals and edges are not touched here.
		/// </summary>
		public virtual void MergeWith(Quad quad, bool weldNow)
		{
			int num = ((opa != null) ? opa.Length : 0);
			Array.Resize(ref opa, num + 4);
			Array.Copy(quad.opa, 0, opa, num, 4);
			int num2 = ((_triangles != null) ? _triangles.Length : 0);
			Array.Resize(ref _triangles, num2 + 2);
			_triangles[num2] = new IndexTriangle
			{
				V1 = num,
				V2 = 1 + num,
				V3 = 2 + num
			};
			_triangles[num2 + 1] = new IndexTriangle
			{
				V1 = num,
				V2 = 2 + num,
				V3 = 3 + num
			};
			RegenMode = regenType.RegenAndCompile;
			if (weldNow)
			{
				Weld();
			}
		}

		/// <summary>
		/// Always welds after appending the quad.
		/// </summary>
		public void MergeWith(Quad quad)
		{
			MergeWith(quad, weldNow: true);
		}

		/// <summary>
		/// Appends the triangle's first three opa entries and one IndexTriangle offset by the
		/// previous count. For example, with 5 existing entries the new triangle is (5,6,7).
		/// </summary>
		public virtual void MergeWith(Triangle triangle, bool weldNow)
		{
			int num = ((opa != null) ? opa.Length : 0);
			Array.Resize(ref opa, num + 3);
			Array.Copy(triangle.opa, 0, opa, num, 3);
			int num2 = ((_triangles != null) ? _triangles.Length : 0);
			Array.Resize(ref _triangles, num2 + 1);
			_triangles[num2] = new IndexTriangle
			{
				V1 = num,
				V2 = 1 + num,
				V3 = 2 + num
			};
			RegenMode = regenType.RegenAndCompile;
			if (weldNow)
			{
				Weld();
			}
		}

		/// <summary>
		/// Always welds after appending the triangle.
		/// </summary>
		public void MergeWith(Triangle triangle)
		{
			MergeWith(triangle, weldNow: true);
		}
	}
}
