/*
 * Nested helpers of Brep that compute intersection curves between face surfaces in parallel
 * partitions, plus the Edge and Face types that hold its topology. FacePairIntersection and
 * SurfaceIntersection each walk an index range per partition and append the curves and trim curves
 * they find into result lists stored under the same item index, marking curves that lie on
 * coplanar faces. FacePair is an ordered key of two FaceInfo values. Edge stores a curve, its
 * vertex indices, its shell and parent face indices, and has seam and linkage tests. Face stores
 * loops, an analytic surface, parametric surfaces, tessellation, sense and color, and both types
 * support cloning, ISerializable, dumps and surrogates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// 3D Solid Body defined as Boundary Representation.
	/// </summary>
	public partial class Brep : Entity, IFace, IFaceSelectable
	{
		#region Inner Intersection structures

		private sealed partial class FacePairIntersection
		{
			/// <summary>
			/// Handles the items of one partition: nla[partition] starts at nlb[partition] and
			/// counts up to, but not including, nln[partition]. Each index reads its pair from nlc
			/// and writes its results under that same index in nld (edge curve copies), nle (trims
			/// for First) and nlf (trims for Second). Since each slot is written only by the
			/// partition that owns its index, partitions must cover disjoint ranges to keep their
			/// writes apart.
			/// </summary>
			internal void Intersect(int partition, ParallelLoopState loopState)
			{
				nla[partition] = nlb[partition];

				while (nla[partition] < nln[partition])
				{
					var index = nla[partition];
					var pair = nlc[index];
					var key = pair.Key;
					var points = pair.Value;

					// The three lists are created before the point check, so every processed index
					// ends up with lists, which are empty when nothing is found.
					nld[index] = new List<ICurve>();
					nle[index] = new List<ICurve>();
					nlf[index] = new List<ICurve>();

					if (points.Count > 0)
					{
						// Surfaces for First come from nlg and for Second from nlh, indexed by
						// shell, face and surface. Faces come from _faces for shell 0 and
						// otherwise from _inners[ShellIndex - 1], so ShellIndex 2 reads
						// _inners[1].
						var surface1 = nlg[key.First.ShellIndex][key.First.FaceIndex][key.First.SurfaceIndex];
						var surface2 = nlh[key.Second.ShellIndex][key.Second.FaceIndex][key.Second.SurfaceIndex];
						var face1 = key.First.ShellIndex == 0 ? nli._faces[key.First.FaceIndex] : nli._inners[key.First.ShellIndex - 1][key.First.FaceIndex];
						var face2 = key.Second.ShellIndex == 0 ? nlj._faces[key.Second.FaceIndex] : nlj._inners[key.Second.ShellIndex - 1][key.Second.FaceIndex];

						// Stays true unless a planar shortcut below returns false. False means the
						// pair was handled through planarTrims1/planarTrims2 instead of the
						// general surface intersection.
						var generalCase = true;

						Point3D min1, max1;
						surface1.ControlBoundingBox(out min1, out max1);
						Point3D min2, max2;
						surface2.ControlBoundingBox(out min2, out max2);
						Point3D boxMin, boxMax;
						Geometry.Utility.IntersectionBox(min1, max1, min2, max2, out boxMin, out boxMax);
						// The diagonal of the overlap of both control boxes scales the tolerance
						// passed below as diagonal * 1e-6, so a diagonal of 100 gives 1e-4.
						var diagonal = new Size3D(boxMin, boxMax).Diagonal;

						var planarTrims1 = new List<ICurve>();
						var planarTrims2 = new List<ICurve>();
						PlanarSurface profile1 = null;
						PlanarSurface profile2 = null;
						var tabulated1 = false;
						var tabulated2 = false;
						Transformation transform1 = null;
						Transformation transform2 = null;
						ICurve[] curves1, curves2;

						// The planar surface is tested against the other surface's plane. The flag
						// is true when the planar one is surface1, and the outputs are swapped so
						// curves1 always belongs to surface1.
						if (surface2 is PlanarSurface)
						{
							generalCase = Surface.PlanarIntersection(surface1, surface2, ((PlanarSurface)surface2).Plane, false, diagonal * 1e-6, out curves1, out curves2);
							if (!generalCase)
								Surface.AddPlanarIntersection(surface1, surface2, planarTrims1, planarTrims2, transform1, transform2, curves1, curves2);
						}
						else if (surface1 is PlanarSurface)
						{
							generalCase = Surface.PlanarIntersection(surface2, surface1, ((PlanarSurface)surface1).Plane, true, diagonal * 1e-6, out curves2, out curves1);
							if (!generalCase)
								Surface.AddPlanarIntersection(surface1, surface2, planarTrims1, planarTrims2, transform1, transform2, curves1, curves2);
						}

						if (generalCase)
						{
							// Reached only if no plain planar shortcut applied. GetPlanarProfile
							// is called only for TabulatedSurface because of the short-circuit,
							// and its transforms are the ones later handed to
							// AddPlanarIntersection.
							tabulated1 = surface1 is TabulatedSurface && surface1.GetPlanarProfile(out profile1, out transform1);
							tabulated2 = surface2 is TabulatedSurface && surface2.GetPlanarProfile(out profile2, out transform2);

							// When both are tabulated, their two planar profiles are intersected
							// with each other instead of the surfaces themselves.
							if (tabulated1 && tabulated2)
							{
								generalCase = Surface.PlanarIntersection(profile2, profile1, profile1.Plane, true, diagonal * 1e-6, out curves2, out curves1);
								if (!generalCase)
									Surface.AddPlanarIntersection(surface1, surface2, planarTrims1, planarTrims2, transform1, transform2, curves1, curves2);
							}
							else if (tabulated1)
							{
								generalCase = Surface.PlanarIntersection(surface2, profile1, profile1.Plane, true, diagonal * 1e-6, out curves2, out curves1);
								if (!generalCase)
									Surface.AddPlanarIntersection(surface1, surface2, planarTrims1, planarTrims2, transform1, transform2, curves1, curves2);
							}
							else if (tabulated2)
							{
								generalCase = Surface.PlanarIntersection(surface1, profile2, profile2.Plane, false, diagonal * 1e-6, out curves1, out curves2);
								if (!generalCase)
									Surface.AddPlanarIntersection(surface1, surface2, planarTrims1, planarTrims2, transform1, transform2, curves1, curves2);
							}
						}

						// Trims are matched by position, so planarTrims2 must hold at least as
						// many entries as planarTrims1.
						if (!generalCase && planarTrims1.Count > 0 && planarTrims2.Count > 0)
						{
							for (var i = 0; i < planarTrims1.Count; i++)
							{
								var trim1 = (TrimCurve)planarTrims1[i];
								var trim2 = (TrimCurve)planarTrims2[i];
								var curve = (ICurve)((Entity)trim1.Edge).Clone();

								if (trim1 != null && trim2 != null)
								{
									trim1.FaceInfo = key.First;
									trim2.FaceInfo = key.Second;

									var start = curve.StartPoint;
									var end = curve.EndPoint;

									// Both ends get an InitialPoint holding the 3D point from the
									// cloned edge and the 2D start or end points of both trims.
									// Each trim receives its own identical copy.
									trim1.startIp = new InitialPoint(start.X, start.Y, start.Z, trim1.StartPoint.X, trim1.StartPoint.Y, trim2.StartPoint.X, trim2.StartPoint.Y);
									trim1.endIp = new InitialPoint(end.X, end.Y, end.Z, trim1.EndPoint.X, trim1.EndPoint.Y, trim2.EndPoint.X, trim2.EndPoint.Y);
									trim2.startIp = new InitialPoint(start.X, start.Y, start.Z, trim1.StartPoint.X, trim1.StartPoint.Y, trim2.StartPoint.X, trim2.StartPoint.Y);
									trim2.endIp = new InitialPoint(end.X, end.Y, end.Z, trim1.EndPoint.X, trim1.EndPoint.Y, trim2.EndPoint.X, trim2.EndPoint.Y);

									var onCoplanar = false;

									// Coplanar marking is tried first from First's side when
									// Second's face has coplanar neighbours. Only if that does not
									// succeed is it tried from Second's side.
									if (nlj.Faces[key.Second.FaceIndex].coplanarFacesIndices != null)
										onCoplanar = nli.SetOnCoplanarFaces(surface1, key.First.FaceIndex, key.Second.FaceIndex, trim1, trim2);

									if (!onCoplanar && nli.Faces[key.First.FaceIndex].coplanarFacesIndices != null && nlj.SetOnCoplanarFaces(surface2, key.Second.FaceIndex, key.First.FaceIndex, trim2, trim1))
									{
										// This call takes the second face and trim first, so both
										// onCoplanarFaces arrays are reversed after it succeeds.
										Array.Reverse(trim1.onCoplanarFaces);
										Array.Reverse(trim2.onCoplanarFaces);
									}

									nld[index].Add(curve);
									nle[index].Add(trim1);
									nlf[index].Add(trim2);
								}
							}
						}

						// General path. The value returned by IntersectSurfaces is stored in
						// nlk[index], and the new trims arrive in trims1 and trims2.
						if (generalCase)
						{
							var trims1 = new List<ICurve>();
							var trims2 = new List<ICurve>();
							List<PointTangent[]> tangents;
							double parameter;

							if (surface1 is PlanarSurface && surface2 is PlanarSurface)
							{
								Point3D linePoint;
								Vector3D lineDirection;

								// Two planes are intersected only when they are not parallel
								// within 1e-12. A parallel pair leaves nlk[index] untouched and
								// adds no trims.
								if (Geometry.Plane.Intersection(((PlanarSurface)surface1).Plane, ((PlanarSurface)surface2).Plane, 1e-12, out linePoint, out lineDirection) != planeIntersectionType.Parallel)
									nlk[index] = Surface.IntersectSurfaces(points, surface1, surface2, nll, diagonal, nlm, trims1, trims2, false, 0, 0, null, Surface.IntersectionMode.Default, out tangents, out parameter);
							}
							else
							{
								nlk[index] = Surface.IntersectSurfaces(points, surface1, surface2, nll, diagonal, nlm, trims1, trims2, false, 0, 0, null, Surface.IntersectionMode.Default, out tangents, out parameter);
							}

							// trims1[d] and trims2[d] form a pair. Each pair adds one edge copy to
							// nld[index], followed by one trim each to nle[index] and nlf[index].
							for (var d = 0; d < trims1.Count; d++)
							{
								var trim1 = (TrimCurve)trims1[d];
								var trim2 = (TrimCurve)trims2[d];

								nld[index].Add((ICurve)((Entity)trim1.Edge).Clone());

								var startIp = trim1.startIp;
								var endIp = trim1.endIp;

								// The coplanar search runs only when both ends of the trim were
								// flagged as lying on a coplanar region.
								if (startIp.IsOnCoplanar && endIp.IsOnCoplanar)
								{
									var found = false;
									var opposite = false;

									// face1's coplanar indices are looked up in nlh[0], the
									// surfaces on Second's side. The first coplanar face with an
									// edge overlapping trim1's edge (CurveOverlap >= 0 within nlm)
									// stops the search and records the pair {First face, coplanar
									// face}. coplanarFacesOpposite[s] belongs to
									// coplanarFacesIndices[s].
									if (face1.coplanarFacesIndices != null)
									{
										for (var s = 0; s < face1.coplanarFacesIndices.Count; s++)
										{
											var coplanarIndex = face1.coplanarFacesIndices[s];

											foreach (ICurve coplanarEdge in nlh[0][coplanarIndex][0].ExtractEdges())
											{
												var overlapFlag = false;

												if (Geometry.UtilityEx.CurveOverlap(trim1.Edge, coplanarEdge, nlm, ref overlapFlag) >= 0)
												{
													trim1.onCoplanar = true;
													trim1.onCoplanarOpposite = face1.coplanarFacesOpposite[s];
													opposite = face1.coplanarFacesOpposite[s];
													found = true;
													trim1.onCoplanarFaces = new[] { key.First.FaceIndex, coplanarIndex };
													break;
												}
											}

											if (found)
												break;
										}
									}

									// Runs only if face1 gave no match. It checks face2's coplanar
									// faces against nlg[0] and records {coplanar face, Second
									// face} on trim2.
									if (!found && face2.coplanarFacesIndices != null)
									{
										for (var t = 0; t < face2.coplanarFacesIndices.Count; t++)
										{
											var coplanarIndex = face2.coplanarFacesIndices[t];

											foreach (ICurve coplanarEdge in nlg[0][coplanarIndex][0].ExtractEdges())
											{
												var overlapFlag = false;

												if (Geometry.UtilityEx.CurveOverlap(trim2.Edge, coplanarEdge, nlm, ref overlapFlag) >= 0)
												{
													trim2.onCoplanar = true;
													trim2.onCoplanarOpposite = face2.coplanarFacesOpposite[t];
													trim2.onCoplanarFaces = new[] { coplanarIndex, key.Second.FaceIndex };
													opposite |= face2.coplanarFacesOpposite[t];
													found = true;
													break;
												}
											}

											if (found)
												break;
										}
									}

									if (found)
									{
										// The last entry in nld[index] is the edge copy added for
										// this d. It takes trim2's face pair when that is set,
										// otherwise trim1's.
										var last = (Curve)nld[index][nld[index].Count - 1];
										last.onCoplanar = true;
										last.onCoplanarOpposite = opposite;
										last.onCoplanarFaces = trim2.onCoplanarFaces ?? trim1.onCoplanarFaces;
									}
								}

								// FaceInfo is set on every trim, whether or not it is coplanar.
								trim1.FaceInfo = key.First;
								trim2.FaceInfo = key.Second;
								nle[index].Add(trims1[d]);
								nlf[index].Add(trims2[d]);
							}
						}
					}

					nla[partition]++;
				}
			}
		}

		/// <summary>
		/// Ordered pair of FaceInfo values. Equals compares First with First and Second with
		/// Second, so (A, B) and (B, A) are different keys.
		/// </summary>
		internal struct FacePair
		{
			internal FaceInfo First;
			internal FaceInfo Second;

			public FacePair(FaceInfo first, FaceInfo second)
			{
				First = first;
				Second = second;
			}

			public bool Equals(FacePair another)
			{
				return First.Equals(another.First) && Second.Equals(another.Second);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// With hashes 1 and 2 this gives 397 ^ 2 = 399. Swapped, it gives 794 ^ 1 =
					// 795, so order also affects the hash.
					return (First.GetHashCode() * 397) ^ (Second.GetHashCode());
				}
			}

			public override bool Equals(object obj)
			{
				// Only a boxed FacePair can be equal. Any other object, or null, returns false.
				if (ReferenceEquals(obj, null))
					return false;
				return obj is FacePair && Equals((FacePair)obj);
			}
		}

		/// <summary>
		/// Intersects the listed surfaces of brep, one item per index, against a single
		/// otherSurface. The index ranges per partition are given by starts and ends, with the
		/// running position in counters[partition].
		/// </summary>
		private sealed class SurfaceIntersection
		{
			public int[] counters;
			public int[] starts;
			/// <summary>
			/// Items whose flag is false are skipped but still advance the counter.
			/// </summary>
			public bool[] enabled;
			public KeyValuePair<FaceInfo, List<Point3D>>[] items;
			public Surface[][][] surfaces;
			public Point3D boxMin;
			public Point3D boxMax;
			public Surface otherSurface;
			public Vector3D direction;
			/// <summary>
			/// Supplies _rebuildTol and the faces and edges used in the opposite-side search.
			/// </summary>
			public Brep brep;
			/// <summary>
			/// trims, otherTrims and curves are indexed like items and are only appended to here,
			/// so each list must exist before Intersect runs.
			/// </summary>
			public List<ICurve>[] trims;
			public List<ICurve>[] otherTrims;
			public List<ICurve>[] curves;
			public int[] ends;

			internal void Intersect(int partition, ParallelLoopState loopState)
			{
				// Each partition writes only its own counters slot and the result lists of its own
				// indices.
				counters[partition] = starts[partition];

				while (counters[partition] < ends[partition])
				{
					var index = counters[partition];

					if (enabled[index])
					{
						var item = items[index];
						var points = item.Value;
						var info = item.Key;
						var surface = surfaces[info.ShellIndex][info.FaceIndex][info.SurfaceIndex];

						// Unlike FacePairIntersection, at least two points are needed before any
						// intersection is attempted.
						if (points.Count > 1)
						{
							Point3D min, max;
							surface.ControlBoundingBox(out min, out max);
							Point3D intersectionMin, intersectionMax;
							// Overlap of this surface's control box with the fixed boxMin/boxMax.
							// Its diagonal is the size passed to IntersectSurfaces.
							Geometry.Utility.IntersectionBox(min, max, boxMin, boxMax, out intersectionMin, out intersectionMax);
							var diagonal = new Size3D(intersectionMin, intersectionMax).Diagonal;
							List<PointTangent[]> tangents;
							double parameter;

							if (surface is PlanarSurface && otherSurface is PlanarSurface)
							{
								Point3D linePoint;
								Vector3D lineDirection;

								// Parallel planes within 1e-12 are skipped, so that item gets no
								// trims or curves.
								if (Geometry.Plane.Intersection(((PlanarSurface)surface).Plane, ((PlanarSurface)otherSurface).Plane, 1e-12, out linePoint, out lineDirection) != planeIntersectionType.Parallel)
									Surface.IntersectSurfaces(points, surface, otherSurface, direction, diagonal, brep._rebuildTol, trims[index], otherTrims[index], false, 0, 0, null, Surface.IntersectionMode.Default, out tangents, out parameter);
							}
							else
							{
								Surface.IntersectSurfaces(points, surface, otherSurface, direction, diagonal, brep._rebuildTol, trims[index], otherTrims[index], false, 0, 0, null, Surface.IntersectionMode.Default, out tangents, out parameter);
							}

							// trims[index][e] pairs with otherTrims[index][e]. curves[index]
							// receives the trim's own edge object, not a copy.
							for (var e = 0; e < trims[index].Count; e++)
							{
								var trim = (TrimCurve)trims[index][e];
								var curve = (Curve)trim.Edge;
								trim.FaceInfo = info;
								curves[index].Add(curve);

								var startIp = trim.startIp;
								var endIp = trim.endIp;

								if (startIp.IsOnCoplanar && endIp.IsOnCoplanar)
								{
									// Same shell rule as above: shell 0 uses _faces, and shell n
									// uses _inners[n - 1].
									var face = info.ShellIndex == 0 ? brep._faces[info.FaceIndex] : brep._inners[info.ShellIndex - 1][info.FaceIndex];
									var otherTrim = (TrimCurve)otherTrims[index][e];
									otherTrim.onCoplanar = true;

									var opposite = false;

									// Walks every edge of every loop of the face and looks at the
									// other parent faces of each edge. One adjacent face whose
									// first coplanarFacesOpposite entry is true marks the result
									// opposite, and the breaks leave all three loops.
									for (var l = 0; l < face.Loops.Length; l++)
									{
										for (var s = 0; s < face.Loops[l].Segments.Length; s++)
										{
											var segment = face.Loops[l].Segments[s];
											var edge = brep._edges[segment.CurveIndex];

											for (var p = 0; p < edge.Parents.Length; p++)
											{
												if (edge.Parents[p] != info.FaceIndex)
												{
													var adjacent = info.ShellIndex == 0 ? brep._faces[edge.Parents[p]] : brep._inners[info.ShellIndex - 1][edge.Parents[p]];

													if (adjacent.coplanarFacesOpposite != null && adjacent.coplanarFacesOpposite[0])
													{
														opposite = true;
														break;
													}
												}
											}

											if (opposite)
												break;
										}

										if (opposite)
											break;
									}

									otherTrim.onCoplanarOpposite = opposite;

									// The curve just added for this e takes the flags and face
									// pair of the other trim.
									var last = (Curve)curves[index][curves[index].Count - 1];
									last.onCoplanar = true;
									last.onCoplanarOpposite = otherTrim.onCoplanarOpposite;
									last.onCoplanarFaces = otherTrim.onCoplanarFaces;
								}
							}
						}
					}

					counters[partition]++;
				}
			}
		}

		#endregion

		#region Edge Class

		/// <summary>
		/// Edge of a Face Loop.
		/// </summary>
		[Serializable()]
		public class Edge : ISerializable, ICloneable
		{
			/// <summary>
			/// Indices into the Brep's vertex list for the two ends of Curve.
			/// </summary>
			public int StartPointIndex;
			public int EndPointIndex;
			public ICurve Curve;

			/// <summary>
			/// Shell to which the face belongs: 0 external, 1..n internal
			/// </summary>
			public int ShellIndex;

			/// <summary>
			/// Indexes of faces index[0] and index[1] sharing this edge.
			/// </summary>
			public int[] Parents;

			#region Internal Members

			/// <summary>
			/// Set to false by both the public and the copy constructors. SplitStatus is never
			/// copied and keeps its default in copies.
			/// </summary>
			internal bool Visited;
			internal SplitEdgeStatus SplitStatus;

			#endregion

			/// <summary>
			/// Constructor
			/// </summary>
			public Edge(ICurve curve, int startPointIndex, int endPointIndex)
			{
				Curve = curve;
				StartPointIndex = startPointIndex;
				EndPointIndex = endPointIndex;

				Visited = false;
			}

			/// <summary>
			/// Copy Constructor.
			/// </summary>
			protected Edge(Edge another)
			{
				//geometry
				Curve = (ICurve)((Entity)another.Curve).Clone();
				//membership
				StartPointIndex = another.StartPointIndex;
				EndPointIndex = another.EndPointIndex;
				ShellIndex = another.ShellIndex;

				//visited
				Visited = false;

				// Parents is copied into a new array, so ReplaceParent on a clone leaves the
				// source untouched. A null array stays null.
				if (another.Parents != null)
				{
					int count = another.Parents.Length;
					Parents = new int[count];
					Array.Copy(another.Parents, Parents, count);
				}
			}

			/// <summary>
			/// Reads back the names written by GetObjectData. Visited and SplitStatus are not
			/// stored and take their default values.
			/// </summary>
			public Edge(SerializationInfo info, StreamingContext ctxt)
			{
				StartPointIndex = info.GetInt32("StartPointIndex");
				EndPointIndex = info.GetInt32("EndPointIndex");

				Curve = (ICurve)info.GetValue("Curve", typeof(ICurve));
				ShellIndex = info.GetInt32("ShellIndex");
				Parents = (int[])info.GetValue("Parents", typeof(int[]));
			}

			public virtual object Clone()
			{
				return new Edge(this);
			}

			public override string ToString()
			{
				// Keeps only the text after the last dot, so a name such as A.B.Line shows as
				// Line.
				var tempStr = Curve.ToString().Split('.');
				var finalStr = tempStr[tempStr.Length - 1];
				return string.Format(
					"Curve -> {0} Start End=({1} {2}) Shell -> {3} Parents Count -> {4}",
					finalStr,
					StartPointIndex,
					EndPointIndex,
					ShellIndex,
					Parents.Length
				);
			}

			public string Dump()
			{
				var sb = new StringBuilder();

				sb.Append(((Entity)Curve).Dump());

				sb.AppendLine();
				sb.AppendLine(String.Format("StartPoint=({0}) EndPoint=({1})", StartPointIndex, EndPointIndex));
				sb.AppendLine("Shell " + ShellIndex);

				// With two or more parents only the first two are printed. Otherwise only
				// Parents[0] is printed.
				if (Parents.Length > 1)
				{
					sb.Append("Parents " + Parents[0]);
					sb.AppendLine(" - " + Parents[1]);
				}
				else
				{
					sb.AppendLine("Parents " + Parents[0]);
				}

				return sb.ToString();
			}

			public virtual BrepEdgeSurrogate ConvertToSurrogate()
			{
				return new BrepEdgeSurrogate(this);
			}

			/// <summary>
			/// These key names must match the ones read by the serialization constructor.
			/// </summary>
			public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
			{
				info.AddValue("StartPointIndex", StartPointIndex);
				info.AddValue("EndPointIndex", EndPointIndex);

				info.AddValue("Curve", Curve);
				info.AddValue("ShellIndex", ShellIndex);
				info.AddValue("Parents", Parents);
			}

			public XElement GetXElement()
			{
				// Index values become string attributes, Parents is stored through
				// IntArrayToString, and the curve is appended as a child element.
				var p = new XElement("Edge",
									new XAttribute("StartPointIndex", (string)this.StartPointIndex.ToString()),
									new XAttribute("EndPointIndex", (string)this.EndPointIndex.ToString()),
									new XAttribute("ShellIndex", (string)this.ShellIndex.ToString()),
									new XAttribute("Parents", (string)Geometry.Utility.IntArrayToString(this.Parents))
				);

				p.Add(((Entity)Curve).GetXElement(false));
				return p;
			}

			/// <summary>
			/// Checks whether this edge is on a seam.
			/// It does not mean that is used 2 times with opposite direction but that it has 2 different parent faces and that they have the same neighbouring face.
			/// </summary>
			internal bool isOnSeam(Face[] faces, Face[][] innerFaces)
			{
				// Tests run in this order: fewer than two parents gives false, a missing face
				// gives true, the same face twice is decided by planarity, a shared-edge match
				// gives true, and finally equal analytic surfaces give true.
				if (Parents.Length <= 1)
					return false;

				var index0 = Parents[0];
				var index1 = Parents[1];

				var face0 = ShellIndex == 0 ? faces[index0] : innerFaces[ShellIndex - 1][index0];
				var face1 = ShellIndex == 0 ? faces[index1] : innerFaces[ShellIndex - 1][index1];

				if (face0 == null || face1 == null)
					return true;

				// When both parents are the same face, only a PlanarSurf counts as a seam, and the
				// plane of Parametric[0] is cached on the face as a side effect.
				if (index0 == index1)
				{
					if (typeof(PlanarSurf) == face0.Surface.GetType())
					{
						face0.plane = ((PlanarSurface)face0.Parametric[0]).Plane;
						return true;
					}

					return false;
				}

				if (UsesTheSameEdge(faces, innerFaces))
					return true;

				// Both faces must be the same analytic type with exactly equal radii and parallel
				// axes. Their origins must also coincide within the edge's length or lie along the
				// axis.
				if (face0.Surface.GetType() == face1.Surface.GetType())
				{
					Type type = face0.Surface.GetType();
					if (type == typeof(ToroidalSurf))
					{
						var toroidalSurf0 = ((ToroidalSurf)face0.Surface);
						var toroidalSurf1 = ((ToroidalSurf)face1.Surface);

						// For example, tori with minor radius 1 and major radius 5, both with
						// AxisZ along Z and origins (0,0,0) and (0,0,3), give vector (0,0,1),
						// which is parallel to the axis, so the result is true.
						var vector = new Vector3D(toroidalSurf0.Plane.Origin, toroidalSurf1.Plane.Origin);
						vector.Normalize();

						if (toroidalSurf0.MinorRadius == toroidalSurf1.MinorRadius &&
							toroidalSurf0.MajorRadius == toroidalSurf1.MajorRadius &&
							Vector3D.AreParallel(toroidalSurf0.Plane.AxisZ, toroidalSurf1.Plane.AxisZ))
						{
							if (Point3D.AreEqual(toroidalSurf0.Plane.Origin, toroidalSurf1.Plane.Origin, this.Curve.Length()) ||
								Vector3D.AreParallel(toroidalSurf0.Plane.AxisZ, vector))
							{
								return true;
							}
						}
					}

					if (type == typeof(ConicalSurf))
					{
						var conicalSurf0 = (ConicalSurf)face0.Surface;
						var conicalSurf1 = (ConicalSurf)face1.Surface;

						var vector = new Vector3D(conicalSurf0.Plane.Origin, conicalSurf1.Plane.Origin);
						vector.Normalize();

						if (conicalSurf0.Radius == conicalSurf1.Radius &&
							conicalSurf0.HalfAngle == conicalSurf1.HalfAngle &&
							Vector3D.AreParallel(conicalSurf0.Plane.AxisZ, conicalSurf1.Plane.AxisZ))
						{
							if (Point3D.AreEqual(conicalSurf0.Plane.Origin, conicalSurf1.Plane.Origin, this.Curve.Length()) ||
								Vector3D.AreParallel(conicalSurf0.Plane.AxisZ, vector))
							{
								return true;
							}
						}
					}

					if (type == typeof(SphericalSurf) || type == typeof(CylindricalSurf))
					{
						var cylindricalSurf0 = (CylindricalSurf)face0.Surface;
						var cylindricalSurf1 = (CylindricalSurf)face1.Surface;

						var vector = new Vector3D(cylindricalSurf0.Plane.Origin, cylindricalSurf1.Plane.Origin);
						vector.Normalize();

						if (cylindricalSurf0.Radius == cylindricalSurf1.Radius && Vector3D.AreParallel(cylindricalSurf0.Plane.AxisZ, cylindricalSurf1.Plane.AxisZ))
						{
							if (Point3D.AreEqual(cylindricalSurf0.Plane.Origin, cylindricalSurf1.Plane.Origin, this.Curve.Length()) ||
								Vector3D.AreParallel(cylindricalSurf0.Plane.AxisZ, vector))
							{
								return true;
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Checks whether the current edge is used twice or more by the 2 parent faces or is used backward by one of the parents of the two parent faces.
			/// </summary>
			internal bool UsesTheSameEdge(Face[] faces, Face[][] innerFaces)
			{
				// True when the same face is both parents and is planar, when a face is missing,
				// or when IsOnClosedLoop2ndVersion succeeds with clos false.
				if (Parents.Length <= 1)
					return false;

				var index0 = Parents[0];
				var index1 = Parents[1];

				var face0 = ShellIndex == 0 ? faces[index0] : innerFaces[ShellIndex - 1][index0];
				var face1 = ShellIndex == 0 ? faces[index1] : innerFaces[ShellIndex - 1][index1];

				if (index0 == index1)
				{
					if (typeof(PlanarSurf) == face0.Surface.GetType())
					{
						face0.plane = ((PlanarSurface)face0.Parametric[0]).Plane;
						return true;
					}

					return false;
				}

				if (face0 == null || face1 == null)
					return true;

				bool clos;
				if ((face0.IsOnClosedLoop2ndVersion(face1, out clos, false)) && (!clos))
					return true;

				return false;
			}

			internal bool LinkedTo(int face0Index, int face1Index)
			{
				// The match ignores order: with Parents {3, 7}, both LinkedTo(3, 7) and
				// LinkedTo(7, 3) return true.
				if (Parents.Length <= 1)
					return false;
				return ((face0Index == Parents[0]) && (face1Index == Parents[1])) ||
					   ((face0Index == Parents[1]) && (face1Index == Parents[0]));
			}

			internal void ReplaceVertexIndex(int current, int newIndex)
			{
				// Both ends are checked, so an edge that starts and ends at current has both
				// indices replaced.
				if (StartPointIndex == current)
					StartPointIndex = newIndex;
				if (EndPointIndex == current)
					EndPointIndex = newIndex;
			}

			internal void ReplaceParent(int parentIndex, int newIndex)
			{
				if (Parents == null)
					return;

				// Every occurrence is replaced, including both slots when the edge has the same
				// face twice.
				for (var i = 0; i < Parents.Length; i++)
				{
					if (Parents[i] == parentIndex)
						Parents[i] = newIndex;
				}
			}
		}

		#endregion

		#region Face Class

		[Serializable()]
		public partial class Face : ISerializable, ICloneable
		{
			/// <summary>
			/// Loops[0] is printed as the front loop and the rest as inner loops. Sense defaults to
			/// true in every constructor.
			/// </summary>
			public Loop[] Loops;
			public AnalyticSurf Surface;
			public Surface[] Parametric;
			public Mesh[] Tessellation;
			public bool Sense;

			/// <summary>
			/// Color assigned to this face. May be null, in which case either Entity.Color or the parent color (as specified by ColorMethodType) should be used to determine the face color.
			/// </summary>
			public Color? Color { get; set; }

			internal bool Visited;
			internal bool hasEdgesToSplit;

			/// <summary>
			/// Cached by the Edge seam tests from Parametric[0] when a planar face is both parents
			/// of one edge.
			/// </summary>
			internal Geometry.Plane plane;
			internal bool planeAlreadySet;

			/// <summary>
			/// Parallel lists: coplanarFacesOpposite[s] holds the flag for coplanarFacesIndices[s].
			/// Both are null when the face has no coplanar neighbours.
			/// </summary>
			internal List<int> coplanarFacesIndices;
			internal List<bool> coplanarFacesOpposite;

			/// <summary>
			/// Leaves Color, Parametric and Tessellation unset.
			/// </summary>
			internal Face()
			{
				Loops = null;
				Surface = null;
				Sense = true;
				Visited = false;
			}

			public Face(AnalyticSurf surface, Loop[] loops, bool sense = true, Color? color = null)
			{
				Loops = loops;
				Surface = surface;
				Sense = sense;
				Visited = false;
				Color = color;
			}

			public Face(AnalyticSurf surface, Loop loop, bool sense = true, Color? color = null)
			{
				Loops = new[] { loop };
				Surface = surface;
				Sense = sense;
				Visited = false;
				Color = color;
			}

			protected Face(Face another)
			{
				// Loops and Surface are cloned and Color is copied. Parametric, Tessellation,
				// plane and the coplanar lists are not copied, and another.Loops must not be null.
				Loops = new Loop[another.Loops.Length];

				for (var i = 0; i < Loops.Length; ++i)
				{
					Loops[i] = (Loop)another.Loops[i].Clone();
				}
				if (another.Surface != null)
					Surface = (AnalyticSurf)another.Surface.Clone();
				Sense = another.Sense;
				Visited = false;
				Color = another.Color;
			}

			public Face(SerializationInfo info, StreamingContext ctxt)
			{
				// Only Loops, Surface and Sense are read. Color and the internal fields keep their
				// defaults.
				Loops = (Loop[])info.GetValue("Loops", typeof(Loop[]));
				Surface = (AnalyticSurf)info.GetValue("Surface", typeof(AnalyticSurf));
				Sense = info.GetBoolean("Sense");
			}

			public virtual object Clone()
			{
				return new Face(this);
			}

			public virtual BrepFaceSurrogate ConvertToSurrogate()
			{
				return new BrepFaceSurrogate(this);
			}

			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder();

				for (var i = 0; i < Loops.Length; ++i)
				{
					Loop loop = Loops[i];

					if (i == 0)
						stringBuilder.Append("FrontLoop");
					else
						stringBuilder.Append("Inner Loop " + i + ": ");
					stringBuilder.Append(loop);
				}

				stringBuilder.Append("Sense " + Sense);
				if (Color.HasValue)
					stringBuilder.Append("Color " + Color);

				return stringBuilder.ToString();
			}

			public string Dump()
			{
				StringBuilder stringBuilder = new StringBuilder();

				stringBuilder.Append(Surface.Dump());

				for (var i = 0; i < Loops.Length; ++i)
				{
					Loop loop = Loops[i];

					if (i == 0)
						stringBuilder.Append("FrontLoop");
					else
						stringBuilder.Append("Inner Loop " + i + ": ");
					stringBuilder.AppendLine(loop.ToString());
				}

				stringBuilder.AppendLine("Sense " + Sense);

				// Each mesh group is listed with its vertex and triangle counts when a
				// tessellation exists.
				if (Tessellation != null)
				{
					for (var i = 0; i < Tessellation.Length; i++)
					{
						Mesh tessellation = Tessellation[i];
						stringBuilder.AppendLine(string.Format("MeshGroup {0} Vertices={1} Triangles={2}", i, tessellation.Vertices.Length, tessellation.Triangles.Length));
					}
				}

				if (Color.HasValue)
					stringBuilder.Append("Color " + Color);

				return stringBuilder.ToString();
			}

			public void Dispose()
			{
				// Disposes each mesh but keeps the Tessellation array itself.
				if (Tessellation != null)
					foreach (Mesh mesh in Tessellation)
						mesh.Dispose();
			}
		}

		#endregion
	}
}
