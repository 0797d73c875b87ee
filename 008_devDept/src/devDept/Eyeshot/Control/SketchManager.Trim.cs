/*
 * Trims a curve at the picked span between its two nearest boundaries along the curve, or shows
 * what would remain. TrimPreview and Trim start from a mouse position and TrimAtPlanePoint from a
 * sketch-plane coordinate; each resolves the picked entity and hands it to TrimCurveSegments.
 * TrimCurveSegments sorts intersection parameters, picks the pair bracketing the pick and calls
 * TrimEntityByType, which dispatches to a trimmer per curve kind. Each trimmer either adds the
 * kept pieces to previewEntities and changes nothing, or edits the sketch curves, points and
 * constraints found through sketch_curve_dictionary, or, outside sketch mode, shortens the entity
 * and appends a new piece to allEntities.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public sealed partial class SketchManager : ISketchManager 
	{
		/// <summary>
		/// Removes the arc span from t1 to t2, where point1 and point2 are the entities that
		/// produced those boundaries (null for a domain end). Returns false when the span covers
		/// the whole domain or, in sketch mode, when no sketch arc is mapped to this entity.
		/// </summary>
		bool TrimArc(Arc arc, double t1, double t2, Entity point1, Entity point2,
			 bool trimPreview, bool trimSketch, List<Entity> allEntities, List<Entity> previewEntities)
		{
			// t1 matching Domain.Low within 1e-12 means the cut starts at the arc's start, so only
			// the part from t2 to the end survives.
			bool wholeCircle = Utility.Compare(1e-12, t1, arc.Domain.Low) == 0;
			bool wholeCircle2 = Utility.Compare(1e-12, t2, arc.Domain.High) == 0;

			// Both ends matched means nothing would remain, so no trim is reported.
			if (wholeCircle && wholeCircle2)
				return false;

			SketchArc aSketch = null;
			if (trimSketch)
			{
				// This lookup runs before the preview branches, so a preview in sketch mode also
				// fails if the arc has no sketch counterpart.
				sketch_curve_dictionary.TryGetBySecond(arc, out var sk);
				if (sk == null)
					return false;
				aSketch = sk as SketchArc;
			}

			Arc arc1;
			if (wholeCircle || wholeCircle2)
			{
				if (wholeCircle)
				{
					if (trimPreview)
					{
						previewEntities.Add(new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.PointAt(t2), arc.EndPoint));
						return true;
					}

					if (trimSketch)
					{
						// The start point moves to the cut and loses its old curve constraints; if
						// JoinPointToCurve returns false, the start is instead constrained onto
						// point2's entity.
						aSketch.StartPoint.SetPosition(arc.PointAt(t2));
						DeleteCurveConstraints(aSketch.StartPoint);

						if (!JoinPointToCurve(aSketch.StartPoint, aSketch, arc.PointAt(t2)))
							CreatePointOnConstraint(StartPoint(arc), point2);
					}
					else
					{
						arc1 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.PointAt(t2), arc.EndPoint);
						// The temporary arc only supplies the new angular domain; the original
						// entity is kept and reshaped.
						arc.SetAngles(arc1.Domain.t0, arc1.Domain.t1);
					}
				}
				else
				{
					if (trimPreview)
					{
						previewEntities.Add(new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.StartPoint, arc.PointAt(t1)));
						return true;
					}

					if (trimSketch)
					{
						aSketch.EndPoint.SetPosition(arc.PointAt(t1));
						DeleteCurveConstraints(aSketch.EndPoint);

						if (!JoinPointToCurve(aSketch.EndPoint, aSketch, arc.PointAt(t1)))
							CreatePointOnConstraint(EndPoint(arc), point1);
					}
					else
					{
						var a = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.StartPoint, arc.PointAt(t1));

						arc.SetAngles(a.Domain.t0, a.Domain.t1);
					}
				}

				if (trimSketch)
				{
					// Length constraints no longer describe the shortened arc, so their visual
					// constraints are deleted.
					foreach (var constraint in aSketch.Constraints)
						if (constraint is LengthConstraint)
							DeleteVisualConstraintFor(constraint);
				}
			}
			else
			{
				// Middle cut: a1 keeps start..t1 and a2 keeps t2..end, e.g. domain [0, π] with cut
				// [1, 2] leaves [0, 1] and [2, π].
				var a1 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.StartPoint, arc.PointAt(t1));
				var a2 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.PointAt(t2), arc.EndPoint);

				if (trimPreview)
				{
					previewEntities.Add(a1);
					previewEntities.Add(a2);
					return true;
				}

				if (trimSketch)
				{
					SketchArc aSketchArc1 = null, aSketchArc2 = null;

					// a1 reuses the original center and start points and a2 the original end
					// point, so connections at those points carry over; a2 gets its own center,
					// joined to a1's below.
					SketchArc(a1, aSketch.Center, aSketch.StartPoint, a1.EndPoint);
					aSketchArc1 = GetSketchCurve(a1) as SketchArc;

					SketchArc(a2, a2.Center, a2.StartPoint, aSketch.EndPoint);
					aSketchArc2 = GetSketchCurve(a2) as SketchArc;

					if (point1 != null)
						if (!JoinPointToCurve(aSketchArc1.EndPoint, aSketch, arc.PointAt(t1)))
							CreatePointOnConstraint(EndPoint(a1), point1);

					if (point2 != null)
						if (!JoinPointToCurve(aSketchArc2.StartPoint, aSketch, arc.PointAt(t2)))
							CreatePointOnConstraint(StartPoint(a2), point2);

					// Joining the two centers keeps the pieces concentric with each other.
					CreateJoinConstraint(CenterPoint(a1), CenterPoint(a2));


					// Constraints are read before the arc is removed so ReapplyConstraints can
					// hand them to the pieces.
					var oldConstr = GetAllConstraintsFromEntity(arc);

					RemoveEntityAndDependents(arc, false);


					// Rearrange constraint to a1 and a2
					ReapplyConstraints(oldConstr, arc, a1, a2, aSketch, aSketchArc1, aSketchArc2);

					CreateEqualConstraint(a1, a2, true);
				}
				else
				{
					// The original entity becomes the first piece; a2 copies its attributes and is
					// appended to allEntities for the caller to add.
					arc.SetAngles(a1.Domain.t0, a1.Domain.t1);
					a2.CopyAttributes(arc);
					allEntities.Add(a2);
				}
			}

			return true;
		}

		/// <summary>
		/// Preview only: the remaining pieces go to previewEntities, and allEntities is discarded.
		/// </summary>
		public bool TrimPreview(System.Drawing.Point mousePos, out List<Entity> previewEntities)
		{
			var allEntities = new List<Entity>();
			previewEntities = new List<Entity>();
			return TrimAtMousePoint(mousePos, true, true, allEntities, previewEntities);
		}

		/// <summary>
		/// Applies the trim in sketch mode; both lists are scratch and discarded on return.
		/// </summary>
		public bool Trim(System.Drawing.Point mousePos)
		{
			var allEntities = new List<Entity>();
			var previewEntities = new List<Entity>();
			return TrimAtMousePoint(mousePos, false, true, allEntities, previewEntities);
		}

		/// <summary>
		/// Rejects point entities and, in sketch mode, entities that are not sketch entities, are
		/// construction geometry, have no mapped sketch curve or whose curve is Fixed.
		/// </summary>
		internal bool TrimAtMousePoint(System.Drawing.Point mousePos, bool trimPreview, bool trimSketch, List<Entity> allEntities, List<Entity> previewEntities)
		{
			SelectedItem item = design.GetItemUnderMouseCursor(mousePos, true);
			if (item == null || item.Item == null)
				return false;

			var entity = item.Item as Entity;
			if (entity is devDept.Eyeshot.Entities.Point)
				return false;

			SketchCurve sketchCurve = null;
			if (trimSketch)
			{
				if (!IsSketchEntity(entity) || IsConstruction(entity))
					return false;

				sketch_curve_dictionary.TryGetBySecond(entity, out sketchCurve);
				if (sketchCurve == null)
					return false;

				if (sketchCurve.Fixed)
					return false;
			}

			if (!design.ScreenToPlane(mousePos, DrawingPlane, out Point3D planePoint))
				return false;

			// The pick is brought back through the inverse of the current transformation so it is
			// compared with untransformed entity geometry.
			if (design.CurrentTransformation != null)
				planePoint.TransformBy(design.GetInverseCurrentTransformation());

			var intersections = new Dictionary<Entity, Point3D[]>();

			var curve = entity as ICurve;
			if (curve == null)
				return false;

			return TrimCurveSegments(trimSketch, trimPreview, curve, planePoint, entity, sketchCurve, intersections, allEntities, previewEntities);
		}

		/// <summary>
		/// Trims at a 2D sketch-plane position by converting it to world and then screen
		/// coordinates and picking there; it always runs in sketch mode without preview.
		/// </summary>
		private bool TrimAtPlanePoint(Point2D planePoint, List<Entity> allEntities)
		{
			Point3D worldPoint = SketchPlane.PointAt(planePoint);
			Point3D screenPoint = design.ActiveViewport.WorldToScreen(worldPoint);
			var oldPickBoxSize = design.PickBoxSize;
			// The enlarged pick box is restored right after the pick, before any early return can
			// skip it.
			design.PickBoxSize = 128;

			// Mouse Y grows downward while the screen Y here is flipped against the viewport
			// height, e.g. height 600 and screen Y 100 give mouse Y 500.
			var mousePos = new System.Drawing.Point(Convert.ToInt32(screenPoint.X), design.ActiveViewport.Size.Height - Convert.ToInt32(screenPoint.Y));

			SelectedItem item = design.GetItemUnderMouseCursor(mousePos, true);
			design.PickBoxSize = oldPickBoxSize;
			if (item == null || item.Item == null)
				return false;

			var entity = item.Item as Entity;
			if (entity is devDept.Eyeshot.Entities.Point || !IsSketchEntity(entity) || IsConstruction(entity))
				return false;

			sketch_curve_dictionary.TryGetBySecond(entity, out SketchCurve sketchCurve);
			if (sketchCurve == null)
				return false;

			if (sketchCurve.Fixed)
				return false;

			var previewEntities = new List<Entity>();
			// The world point, not the screen pick, decides which span is removed.
			return TrimCurveSegments(true, false, entity as ICurve, worldPoint, entity, sketchCurve, new Dictionary<Entity, Point3D[]>(), allEntities, previewEntities);
		}

		/// <summary>
		/// Finds the curve parameter nearest the pick, collects and sorts the boundary parameters,
		/// and passes the bracketing pair to TrimEntityByType.
		/// </summary>
		private bool TrimCurveSegments(bool trimSketch, bool trimPreview, ICurve curve, Point3D pickPoint, Entity entity, SketchCurve sketchCurve,
			Dictionary<Entity, Point3D[]> intersections, List<Entity> allEntities, List<Entity> previewEntities)
		{
			// Outside debug builds, ellipses are never trimmed here.
			if (!BuildInfo.IsDebugBuild() && curve is Ellipse)
				return false;

			curve.ClosestPointTo(pickPoint, out double pickParam);

			CollectIntersections(entity, sketchCurve, intersections, trimSketch);
			// With no collected intersections there is no boundary to trim to.
			if (intersections.Count == 0)
				return false;

			// The extra two slots hold the domain-end entries that open curves receive.
			var sorted = new List<Tuple<double, Point3D, Entity>>(intersections.Count + 2);
			CollectSortedIntersections(sorted, curve, intersections, trimSketch);

			var first = sorted.First();
			var last = sorted.Last();

			double t1 = first.Item1;
			double t2 = last.Item1;
			Point3D p1 = first.Item2;
			Point3D p2 = last.Item2;
			Entity point1 = null, point2 = null;
			bool found = false;

			// Looks for consecutive parameters strictly around pickParam, e.g. sorted 0, 0.3, 0.7,
			// 1 with pickParam 0.5 gives t1 = 0.3 and t2 = 0.7; a pick exactly on a boundary
			// matches no pair.
			for (int k = 0; k < sorted.Count - 1; k++)
			{
				if (sorted[k].Item1 < pickParam && sorted[k + 1].Item1 > pickParam)
				{
					found = true;
					t1 = sorted[k].Item1;
					p1 = sorted[k].Item2;
					point1 = sorted[k].Item3;
					t2 = sorted[k + 1].Item1;
					p2 = sorted[k + 1].Item2;
					point2 = sorted[k + 1].Item3;
					break;
				}
			}

			// Without a bracketing pair, the last parameter goes in as t1 and the first as t2,
			// describing the span that wraps across the start of a closed curve.
			if (!found)
				return TrimEntityByType(entity, t2, t1, p1, p2, last.Item3, first.Item3, trimPreview, trimSketch, allEntities, previewEntities);

			return TrimEntityByType(entity, t1, t2, p1, p2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
		}

		/// <summary>
		/// Tests run in order and the first matching type wins; any other ICurve goes to
		/// TrimGenericCurve, which has no sketch handling.
		/// </summary>
		private bool TrimEntityByType(Entity entity, double t1, double t2, Point3D p1, Point3D p2, Entity point1, Entity point2,
			bool trimPreview, bool trimSketch, List<Entity> allEntities, List<Entity> previewEntities)
		{
			bool trimmed;

			if (entity is Arc arc)
				trimmed = TrimArc(arc, t1, t2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
			else if (entity is Circle circle)
				trimmed = TrimCircle(circle, t1, t2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
			else if (entity is Line line)
				trimmed = TrimLine(line, t1, t2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
			else if (entity is EllipticalArc ellipticalArc)
				trimmed = TrimEllipticalArc(ellipticalArc, t1, t2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
			else if (entity is Ellipse ellipse)
				trimmed = TrimEllipse(ellipse, t1, t2, p1, p2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
			else if (entity is Curve curve)
				trimmed = TrimSplineCurve(curve, t1, t2, point1, point2, trimPreview, trimSketch, allEntities, previewEntities);
			else
				trimmed = TrimGenericCurve((ICurve)entity, t1, t2, trimPreview, allEntities, previewEntities);

			// Only a completed sketch edit refreshes the view; previews and plain trims do not.
			if (trimSketch && trimmed && !trimPreview)
				UpdateAndInvalidate(true);

			return trimmed;
		}

		/// <summary>
		/// Follows TrimArc's three cases for NURBS curves; as used here, TrimAt(t, true) keeps the
		/// part after t and TrimAt(t, false) the part before it.
		/// </summary>
		private bool TrimSplineCurve(Curve curve, double t1, double t2, Entity point1, Entity point2,
			bool trimPreview, bool trimSketch, List<Entity> allEntities, List<Entity> previewEntities)
		{
			bool atStart = Utility.Compare(1e-12, t1, curve.Domain.Low) == 0;
			bool atEnd = Utility.Compare(1e-12, t2, curve.Domain.High) == 0;

			if (atStart && atEnd)
				return false;

			SketchSpline sketchSpline = null;
			if (trimSketch)
			{
				sketch_curve_dictionary.TryGetBySecond(curve, out SketchCurve sk);
				sketchSpline = sk as SketchSpline;
			}

			// The clone serves as the preview and, in sketch mode, as the source of the new
			// control points and knots.
			var trimmed = curve.Clone() as Curve;

			if (atStart || atEnd)
			{
				if (atStart)
				{
					trimmed.TrimAt(t2, true);

					if (trimPreview)
					{
						previewEntities.Add(trimmed);
						return true;
					}

					if (trimSketch)
					{
						// Control-polygon lines linked to the curve are unlinked and deleted, then
						// rebuilt by AddPolygonLines once the shape has changed.
						foreach (Entity linked in GetLinkedEntities(curve))
						{
							UnlinkEntities(linked, curve);
							DeleteEntity(linked);
						}

						foreach (Constraint constraint in sketchSpline.StartPoint.Constraints)
							DeleteVisualConstraintFor(constraint);

						// Tangent constraints at the moved start (parameter 0) are dropped along
						// with the start point's visual constraints.
						RemoveEndConstraints(sketchSpline, 0);

						// The vertices are captured before anything moves so the polygon lines can
						// be rebuilt from them.
						SketchPoint[] vertices = sketchSpline.Vertices.ToArray();

						if (!JoinPointToCurve(sketchSpline.StartPoint, sketchSpline, curve.PointAt(t2)))
							CreatePointOnConstraint(StartPoint(curve), point2);

						// Control points are copied index by index from the trimmed clone, then
						// the knot vector, so the sketch spline takes the shortened shape.
						for (int k = 0; k < trimmed.ControlPoints.Length; k++)
							sketchSpline.ControlPoints[k].SetPosition(trimmed.ControlPoints[k].Euclid);

						curve.KnotVector = trimmed.KnotVector;
						AddPolygonLines(curve, vertices);
					}
					else
					{
						curve.TrimAt(t2, true);
					}
				}
				else
				{
					trimmed.TrimAt(t1, false);

					if (trimPreview)
					{
						previewEntities.Add(trimmed);
						return true;
					}

					if (trimSketch)
					{
						foreach (Entity linked in GetLinkedEntities(curve))
						{
							UnlinkEntities(linked, curve);
							DeleteEntity(linked);
						}

						foreach (Constraint constraint in sketchSpline.EndPoint.Constraints)
							DeleteVisualConstraintFor(constraint);

						RemoveEndConstraints(sketchSpline, 1);

						SketchPoint[] vertices = sketchSpline.Vertices.ToArray();

						if (!JoinPointToCurve(sketchSpline.EndPoint, sketchSpline, curve.PointAt(t1)))
							CreatePointOnConstraint(EndPoint(curve), point1);

						for (int k = 0; k < trimmed.ControlPoints.Length; k++)
							sketchSpline.ControlPoints[k].SetPosition(trimmed.ControlPoints[k].Euclid);

						curve.KnotVector = trimmed.KnotVector;
						AddPolygonLines(curve, vertices);
					}
					else
					{
						curve.TrimAt(t1, false);
					}
				}
			}
			else
			{
				// other becomes the start..t1 piece and trimmed the t2..end piece.
				var other = curve.Clone() as Curve;

				trimmed.TrimAt(t2, true);
				other.TrimAt(t1, false);

				if (trimPreview)
				{
					previewEntities.Add(trimmed);
					previewEntities.Add(other);
					return true;
				}

				if (trimSketch)
				{
					Curve firstPart = other;
					Curve secondPart = trimmed;

					// The first piece keeps the original StartPoint and the second the original
					// EndPoint, so connections at those ends carry over.
					SketchSpline(firstPart, sketchSpline.StartPoint, true);
					SketchSpline(secondPart, sketchSpline.EndPoint, false);

					var firstSketch = GetSketchCurve(firstPart) as SketchSpline;
					var secondSketch = GetSketchCurve(secondPart) as SketchSpline;

					if (point1 != null && !JoinPointToCurve(firstSketch.EndPoint, sketchSpline, sketchSpline.PointAt(t1)))
						CreatePointOnConstraint(EndPoint(firstPart), point1);

					if (point2 != null && !JoinPointToCurve(secondSketch.StartPoint, sketchSpline, sketchSpline.PointAt(t2)))
						CreatePointOnConstraint(StartPoint(secondPart), point2);

					AddPolygonLines(firstPart, firstSketch.Vertices.ToArray());
					AddPolygonLines(secondPart, secondSketch.Vertices.ToArray());

					// Constraints are gathered before the curve is removed so ReapplyConstraints
					// can move them to the two pieces.
					var oldConstraints = GetAllConstraintsFromEntity(curve);

					RemoveSketchEntity(GetEntity(sketchSpline.ControlPoints[1]));
					RemoveSketchEntity(GetEntity(sketchSpline.ControlPoints[2]));

					RemoveEntityAndDependents(curve, false);

					ReapplyConstraints(oldConstraints, curve, firstPart, secondPart, sketchSpline, firstSketch, secondSketch);
				}
				else
				{
					// Outside sketch mode the original keeps the t2..end part and other, carrying
					// its attributes, is appended to allEntities.
					curve.TrimAt(t2, true);
					other.CopyAttributes(curve);
					allEntities.Add(other);
				}
			}

			return true;
		}

		private bool TrimGenericCurve(ICurve curve, double t1, double t2, bool trimPreview, List<Entity> allEntities, List<Entity> previewEntities)
		{
			bool atStart = Utility.Compare(1e-12, t1, curve.Domain.Low) == 0;
			bool atEnd = Utility.Compare(1e-12, t2, curve.Domain.High) == 0;

			if (atStart && atEnd)
				return false;

			// Same rules as the spline trimmer, with no sketch bookkeeping; ICloneable supplies
			// the copy.
			var trimmed = ((ICloneable)curve).Clone() as ICurve;

			if (atStart || atEnd)
			{
				if (atStart)
				{
					trimmed.TrimAt(t2, true);

					if (trimPreview)
					{
						previewEntities.Add((Entity)trimmed);
						return true;
					}

					curve.TrimAt(t2, true);
				}
				else
				{
					trimmed.TrimAt(t1, false);

					if (trimPreview)
					{
						previewEntities.Add((Entity)trimmed);
						return true;
					}

					curve.TrimAt(t1, false);
				}
			}
			else
			{
				var other = ((ICloneable)curve).Clone() as ICurve;

				trimmed.TrimAt(t2, true);
				other.TrimAt(t1, false);

				if (trimPreview)
				{
					previewEntities.Add((Entity)trimmed);
					previewEntities.Add((Entity)other);
					return true;
				}

				curve.TrimAt(t2, true);
				((Entity)other).CopyAttributes((Entity)curve);
				allEntities.Add((Entity)other);
			}

			return true;
		}

		private void RemoveEndConstraints(SketchSpline spline, double param)
		{
			// param 0 selects the spline's start and 1 its end; at most one tangent with the
			// spline first and one with it second are deleted.
			var matcher = new TangentConstraintMatcher();
			matcher.spline = spline;
			matcher.param = param;

			Constraint firstTangent = spline.Constraints.Where(matcher.MatchesFirstTangent).FirstOrDefault();
			Constraint secondTangent = spline.Constraints.Where(matcher.MatchesSecondTangent).FirstOrDefault();

			if (firstTangent != null)
				DeleteVisualConstraintFor(firstTangent);

			if (secondTangent != null)
				DeleteVisualConstraintFor(secondTangent);
		}

		/// <summary>
		/// Picks the tangent constraints of a spline at one of its ends (param 0 the start, 1 the
		/// end): those whose other curve has an end point there, with the spline as first or as
		/// second curve.
		/// </summary>
		private sealed class TangentConstraintMatcher
		{
			public SketchSpline spline;
			public double param;

			public bool MatchesFirstTangent(Constraint c) => Matches(c, 0);

			public bool MatchesSecondTangent(Constraint c) => Matches(c, 1);

			/// <summary>
			/// Matches a tangent constraint with exactly two entities, the spline at splineIndex
			/// and, at the other index, a sketch curve whose start or end lies within ZeroTolerance
			/// of the chosen spline end.
			/// </summary>
			private bool Matches(Constraint c, int splineIndex)
			{
				if (!(c is TangentConstraint) || c.GetEntities().Length != 2 || c.GetEntity(splineIndex) != spline)
					return false;

				Point3D end = spline.PointAt(param);
				return c.GetEntity(1 - splineIndex) is ISketchCurve other &&
					(other.StartPoint.Position.DistanceTo(end) <= Utility.ZeroTolerance || other.EndPoint.Position.DistanceTo(end) <= Utility.ZeroTolerance);
			}
		}

		private void AddPolygonLines(Curve curve, SketchPoint[] vertices)
		{
			// Vertices are taken in pairs (0,1), (2,3) and so on, so 4 vertices give 2 lines and a
			// fifth unpaired vertex adds none.
			for (int k = 0; k < vertices.Length - 1; k += 2)
			{
				Line line = AddLine(vertices[k].PlanePosition, vertices[k + 1].PlanePosition);

				CreateJoinConstraint(StartPoint(line), GetEntity(vertices[k]));
				CreateJoinConstraint(EndPoint(line), GetEntity(vertices[k + 1]));

				// The lines are construction geometry linked to the curve, which lets a later trim
				// find and delete them through GetLinkedEntities.
				SetConstruction(line, true);
				LinkEntities(line, curve);
			}
		}

		private static void CollectSortedIntersections(List<Tuple<double, Point3D, Entity>> sorted, ICurve curve, Dictionary<Entity, Point3D[]> intersections, bool trimSketch)
		{
			// Open curves get their domain ends as boundaries with a null entity, so a pick beyond
			// the last intersection still has a bracketing pair.
			if (!curve.IsClosed)
				sorted.Add(new Tuple<double, Point3D, Entity>(curve.Domain.Low, curve.StartPoint, null));

			foreach (KeyValuePair<Entity, Point3D[]> pair in intersections)
			{
				foreach (Point3D pt in pair.Value)
				{
					double param = 0;

					// An InterPoint already carries its parameter on this curve; other points are
					// projected with ClosestPointTo.
					var interPoint = pt as InterPoint;
					if (interPoint != null)
						param = interPoint.u;
					else
						curve.ClosestPointTo(pt, out param);

					sorted.Add(new Tuple<double, Point3D, Entity>(param, pt, pair.Key));
				}
			}

			if (!curve.IsClosed)
				sorted.Add(new Tuple<double, Point3D, Entity>(curve.Domain.High, curve.EndPoint, null));

			// Outside sketch mode, closed curves other than circles and ellipses also get both
			// domain ends, so their seam acts as a boundary.
			if (!trimSketch && curve.IsClosed && !(curve is Circle) && !(curve is Ellipse))
			{
				sorted.Add(new Tuple<double, Point3D, Entity>(curve.Domain.High, curve.EndPoint, null));
				sorted.Add(new Tuple<double, Point3D, Entity>(curve.Domain.Low, curve.StartPoint, null));
			}

			// Sorts ascending by parameter; List.Sort is unstable, so entries with equal
			// parameters may come out in any order.
			sorted.Sort((p, q) => p.Item1.CompareTo(q.Item1));
		}
	}
}
