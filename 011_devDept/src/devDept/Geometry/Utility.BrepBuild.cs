using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>Share of a solid's depth added on both sides of an extrusion made to cut or join through the whole solid.</summary>
		internal const double ExtrusionMarginFactor = 0.1;

		/// <summary>Angular tolerance, in radians per unit of the model tolerance (a revolution is complete within AngleTol * tolerance of a full turn).</summary>
		internal const double AngleTol = 0.1;

		/// <summary>Relative tolerance of the face and region tests of the brep (plane coincidence, a point on a contour as a share of its length).</summary>
		internal const double Tolerance = 1e-6;

		/// <summary>Share of an arc length within which a curve counts as lying in a plane.</summary>
		internal const double ArcLengthShrink = 1e-3;

		/// <summary>Distance within which a point counts as lying on a curve.</summary>
		internal const double SnapTolerance = 1e-6;

		/// <summary>
		/// Whether a profile lying in a plane through the revolution axis runs clockwise, seen in the frame whose
		/// X axis points from the axis to the profile and whose Y axis is the revolution axis.
		/// </summary>
		/// <param name="contour">The profile.</param>
		/// <param name="planeNormal">Normal of the profile plane.</param>
		/// <param name="axis">Direction of the revolution axis.</param>
		/// <param name="center">A point of the revolution axis.</param>
		internal static bool IsClockwise(ICurve contour, Vector3D planeNormal, Vector3D axis, Point3D center)
		{
			Vector3D radial = Vector3D.Cross(axis, planeNormal);
			radial.Normalize();
			if (Vector3D.Dot(new Vector3D(center, contour.PointAt(contour.Domain.Mid)), radial) < 0)
				radial.Negate();
			Vector3D up = (Vector3D)axis.Clone();
			up.Normalize();
			return UtilityEx.IsCurveClockwiseOnPlane(new Plane(center, radial, up), contour);
		}

		/// <summary>
		/// Splits a curve into its individual pieces; free-form pieces are replaced by the lines of their
		/// tessellation within the chord height, lines and conic arcs are kept as they are.
		/// </summary>
		/// <param name="curve">The curve.</param>
		/// <param name="chordHeight">Largest distance between a free-form piece and its lines; 0 keeps the free-form pieces.</param>
		/// <param name="linearizeArcs">When true, circles, arcs and ellipses are turned into lines too.</param>
		/// <param name="segments">The pieces, in the order of the curve.</param>
		/// <param name="keepFreeForm">When true, free-form pieces are kept as they are.</param>
		internal static void DiscretizeByChordHeight(ICurve curve, double chordHeight, bool linearizeArcs, out ICurve[] segments, bool keepFreeForm)
		{
			List<ICurve> result = new List<ICurve>();
			foreach (ICurve piece in curve.GetIndividualCurves())
			{
				bool conic = piece is Circle || piece is Ellipse;
				if (piece is Line || (conic && !linearizeArcs) || (!conic && (keepFreeForm || chordHeight <= 0)))
				{
					result.Add(piece);
					continue;
				}

				Entity entity = (Entity)((Entity)piece).Clone();
				entity.Regen(chordHeight);
				Point3D[] points = entity.Vertices;
				for (int i = 1; i < points.Length; i++)
				{
					if (points[i - 1].DistanceTo(points[i]) > 0)
						result.Add(new Line((Point3D)points[i - 1].Clone(), (Point3D)points[i].Clone()));
				}
			}
			segments = result.ToArray();
		}

		/// <summary>
		/// Whether two curves trace the same geometry in the same direction (when <paramref name="equal"/>)
		/// or in the opposite one (when <paramref name="opposite"/>).
		/// </summary>
		internal static bool AreCurvesEqualsOrOpposite(ICurve first, ICurve second, bool equal, bool opposite)
		{
			return (equal && UtilityEx.AreCurvesEquivalent(first, second, false)) ||
				   (opposite && UtilityEx.AreCurvesEquivalent(first, second, true));
		}

		/// <summary>
		/// Limits the degree of a loft to what the number of sections allows: at least one, at most one less than the sections.
		/// </summary>
		internal static void ClampLoftDegree(int sectionCount, ref int degree)
		{
			degree = Math.Max(1, Math.Min(degree, sectionCount - 1));
		}

		/// <summary>
		/// A full-turn arc as a circle starting at the arc's start point, or null for a partial arc.
		/// </summary>
		/// <param name="arc">The arc.</param>
		/// <param name="startAngle">The angle the arc starts at.</param>
		internal static Circle FullArcAsCircle(Arc arc, out double startAngle)
		{
			startAngle = arc.Domain.t0;
			if (!arc.IsCircle)
				return null;

			Vector3D xAxis = new Vector3D(arc.Center, arc.StartPoint);
			xAxis.Normalize();
			Vector3D yAxis = Vector3D.Cross(arc.Plane.AxisZ, xAxis);
			return new Circle(new Plane(arc.Center, xAxis, yAxis), arc.Center, arc.Radius);
		}
		/// <summary>
		/// Splits the edges that cross the seam of a closed face surface (cylinder, cone, sphere, torus,
		/// revolved surface) at the crossing points, so every edge of such a face stays on one side of the
		/// seam. The new pieces are put in the loops of every face that uses the edge, in the loop's order.
		/// </summary>
		/// <param name="brep">The brep, changed in place.</param>
		/// <param name="log">Where edges that cannot be split are told; can be null.</param>
		internal static void SplitEdgeOnSurfaceSeams(Brep brep, StringBuilder log)
		{
			List<Point3D> vertices = new List<Point3D>(brep.Vertices);
			List<Brep.Edge> edges = new List<Brep.Edge>(brep.Edges);
			// pieces[i] lists the edges edge i was split into, in the edge's direction.
			Dictionary<int, int[]> pieces = new Dictionary<int, int[]>();
			double tolerance = brep.RebuildTolerance;

			IEnumerable<Brep.Face> faces = brep.Faces.Concat(brep.Inners.SelectMany(shell => shell));
			foreach (Brep.Face face in faces)
			{
				if (!(face.Surface is CylindricalSurf || face.Surface is ToroidalSurf || face.Surface is RevolvedSurf))
					continue;

				Plane frame = ((PlanarSurf)face.Surface).Plane;
				foreach (Brep.Loop loop in face.Loops)
				{
					foreach (Brep.OrientedEdge segment in loop.Segments)
					{
						int edgeIndex = segment.CurveIndex;
						if (pieces.ContainsKey(edgeIndex))
							continue;

						Brep.Edge edge = edges[edgeIndex];
						List<double> crossings = SeamCrossings(edge.Curve, frame, tolerance);
						if (crossings.Count == 0)
							continue;

						// The pieces are made first; the brep changes only when every piece could be made.
						List<Brep.Edge> made = new List<Brep.Edge>(crossings.Count + 1);
						List<Point3D> points = new List<Point3D>(crossings.Count);
						double t0 = edge.Curve.Domain.Low;
						for (int k = 0; k <= crossings.Count; k++)
						{
							double t1 = k < crossings.Count ? crossings[k] : edge.Curve.Domain.High;
							if (!edge.Curve.SubCurve(t0, t1, out ICurve sub))
							{
								made = null;
								break;
							}
							Brep.Edge piece = (Brep.Edge)edge.Clone();
							piece.Curve = sub;
							piece.Parents = null;
							made.Add(piece);
							if (k < crossings.Count)
								points.Add(edge.Curve.PointAt(t1));
							t0 = t1;
						}

						if (made == null)
						{
							if (log != null)
								log.AppendLine($"Brep edge #{edgeIndex} crosses a surface seam but could not be split there.");
							continue;
						}

						// Piece k runs from vertex k to vertex k + 1: the edge's own ends first and last, the
						// seam points between them.
						int[] split = new int[made.Count];
						int start = edge.StartPointIndex;
						for (int k = 0; k < made.Count; k++)
						{
							int end = edge.EndPointIndex;
							if (k < points.Count)
							{
								end = vertices.Count;
								vertices.Add(new Brep.Vertex(points[k].X, points[k].Y, points[k].Z));
							}
							made[k].StartPointIndex = start;
							made[k].EndPointIndex = end;
							if (k == 0)
							{
								edges[edgeIndex] = made[k];
								split[k] = edgeIndex;
							}
							else
							{
								split[k] = edges.Count;
								edges.Add(made[k]);
							}
							start = end;
						}
						pieces.Add(edgeIndex, split);
					}
				}
			}

			if (pieces.Count == 0)
				return;

			foreach (Brep.Face face in brep.Faces.Concat(brep.Inners.SelectMany(shell => shell)))
			{
				foreach (Brep.Loop loop in face.Loops)
				{
					List<Brep.OrientedEdge> segments = new List<Brep.OrientedEdge>(loop.Segments.Length);
					foreach (Brep.OrientedEdge segment in loop.Segments)
					{
						if (!pieces.TryGetValue(segment.CurveIndex, out int[] split))
						{
							segments.Add(segment);
							continue;
						}
						// A reversed segment runs the pieces from the last one back.
						for (int k = 0; k < split.Length; k++)
							segments.Add(new Brep.OrientedEdge(split[segment.Sense ? k : split.Length - 1 - k], segment.Sense));
					}
					loop.Segments = segments.ToArray();
				}
			}

			brep.Edges = edges.ToArray();
			brep.Vertices = vertices.ToArray();
		}

		/// <summary>
		/// The parameters, increasing and away from the curve ends, where the curve passes through the
		/// seam half-plane of the frame (its X axis side of the plane through its Z and X axes).
		/// </summary>
		private static List<double> SeamCrossings(ICurve curve, Plane frame, double tolerance)
		{
			const int samples = 64;
			List<double> result = new List<double>();
			Interval domain = curve.Domain;
			double Side(double t) => Vector3D.Dot(new Vector3D(frame.Origin, curve.PointAt(t)), frame.AxisY);
			double Ahead(double t) => Vector3D.Dot(new Vector3D(frame.Origin, curve.PointAt(t)), frame.AxisX);

			double ta = domain.Low;
			double ya = Side(ta);
			for (int k = 1; k <= samples; k++)
			{
				double tb = domain.Low + domain.Length * k / samples;
				double yb = Side(tb);
				// Only a clear change of side counts; a curve lying on the seam plane crosses nothing.
				if (Math.Abs(ya) > tolerance && Math.Abs(yb) > tolerance && Math.Sign(ya) != Math.Sign(yb))
				{
					double lo = ta, hi = tb, ylo = ya;
					for (int i = 0; i < 60 && hi - lo > 1e-14 * Math.Max(1, Math.Abs(domain.Length)); i++)
					{
						double mid = (lo + hi) / 2;
						double ym = Side(mid);
						if (Math.Sign(ym) == Math.Sign(ylo))
						{
							lo = mid;
							ylo = ym;
						}
						else
						{
							hi = mid;
						}
					}
					double t = (lo + hi) / 2;
					Point3D p = curve.PointAt(t);
					if (Ahead(t) > 0 && p.DistanceTo(curve.StartPoint) > tolerance && p.DistanceTo(curve.EndPoint) > tolerance)
						result.Add(t);
				}
				ta = tb;
				ya = yb;
			}
			return result;
		}
	}
}
