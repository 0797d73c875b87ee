using System;
using System.Threading;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using Point = devDept.Eyeshot.Entities.Point;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Reference 2D/3D sketch.
	/// </summary>
	public sealed partial class SketchManager : ISketchManager
	{
		#region Public interface

		#region Constraints creation

		/// <summary>
		/// Creates an angle constraint. Angle is measured in counter-clockwise fashion from line1 to line2
		/// </summary>
		/// <param name="firstPoint">First point of both lines</param>
		/// <param name="centerPoint">Second point of both lines</param>
		/// <param name="secondPoint">Third point of both lines</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>angle visual constraint</returns>
		public AngleVisualConstraint CreateAngleConstraint(Point firstPoint, Point centerPoint, Point secondPoint, double value = -1, bool reference=false, Point2D dimLinePos=null)
		{
			// Any value >= 0 gives a dimensional constraint. Every negative value, not only -1,
			// falls to the geometric overload.
			AngleConstraint cons = value >= 0 ?
				SketchEntity.Sketch.AddConstraintAngle(GetSketchCurve(firstPoint) as SketchPoint, GetSketchCurve(centerPoint) as SketchPoint, GetSketchCurve(secondPoint) as SketchPoint, value) :
				SketchEntity.Sketch.AddConstraintAngle(GetSketchCurve(firstPoint) as SketchPoint, GetSketchCurve(centerPoint) as SketchPoint, GetSketchCurve(secondPoint) as SketchPoint);
			cons.Reference=reference;

			// This arc is built only to supply a default text position at its midpoint when
			// dimLinePos is null.
			Arc arc = new Arc(SketchPlane, (Point2D)SketchPlane.PointAt((Point2D)centerPoint.Position), (Point2D)SketchPlane.PointAt((Point2D)firstPoint.Position), (Point2D)SketchPlane.PointAt((Point2D)secondPoint.Position));

			// The dimension plane is centred on the vertex and aligned with the sketch axes, so
			// the angle is measured in the sketch orientation.
			AngularDim ad = new AngularDim(new Plane(centerPoint.Position, SketchPlane.AxisX, SketchPlane.AxisY), firstPoint.Position, secondPoint.Position, (dimLinePos == null)?arc.MidPoint:SketchPlane.PointAt(dimLinePos), TextHeight);
			ad.WidthFactor=DimensionsWidthFactor;

			// Attributes are copied from the sketch entity onto the new dimension and linked with
			// the constraint before it is added to the drawing.
			SketchEntity.SetAttributes(SketchEntity, ad, cons);

			// The constraint is created in the solver first, then the dimension is added to the
			// drawing, then the pair is recorded in constraintVisualMap.
			design.Entities.Add(ad);

			AngleVisualConstraint angle = new AngleVisualConstraint(viewport, ad, cons);
			// The map ties each solver constraint to its visual, so each constraint is registered
			// once.
			constraintVisualMap.Add(cons, angle);
			return angle;
		}

		/// <summary>
		/// Creates an angle constraint. Angle is measured in counter-clockwise fashion from line1 to line2
		/// </summary>
		/// <param name="arc">Arc</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>angle visual constraint</returns>
		public AngleVisualConstraint CreateAngleConstraint(Arc arc, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			// Any value >= 0 gives a dimensional constraint on the arc's sweep. Any negative value
			// gives the geometric overload.
			AngleConstraint cons = value >= 0? SketchEntity.Sketch.AddConstraintAngle(GetSketchCurve(arc) as SketchArc, value) : SketchEntity.Sketch.AddConstraintAngle(GetSketchCurve(arc) as SketchArc);
			cons.Reference = reference;

			AngularDim ad;

			// The plane is cloned because Flip below mutates it, and the arc's own plane must stay
			// untouched.
			Plane plane = (Plane)arc.Plane.Clone();
			Point3D start = arc.StartPoint;
			Point3D end = arc.EndPoint;

			// AngularDim measures from start to end on its plane. For a clockwise arc, the plane
			// is flipped and the endpoints are swapped so that the measured sweep is the arc's own
			// sweep and not its complement.
			if (Utility.IsOrientedClockwise(arc.Vertices))
			{
				plane.Flip();
				start = arc.EndPoint;
				end = arc.StartPoint;
			}

			ad = new AngularDim(plane, start, end, (dimLinePos == null)?arc.MidPoint:SketchPlane.PointAt(dimLinePos), TextHeight);
			ad.WidthFactor = DimensionsWidthFactor;

			SketchEntity.SetAttributes(SketchEntity, ad, cons);

			design.Entities.Add(ad);

			AngleVisualConstraint angle = new AngleVisualConstraint(viewport, ad, cons);
			constraintVisualMap.Add(cons, angle);
			return angle;
		}

		/// <summary>
		/// Creates an angle constraint. Angle is measured in counter-clockwise direction between l1 and l2 with respect to quadrant as indicated by quadrantPoint
		/// </summary>
		/// <param name="l1">Line</param>
		/// <param name="l2">Line</param>
		/// <param name="quadrantPoint">quadrantPoint</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>angle visual constraint</returns>
		public AngleVisualConstraint CreateAngleConstraint(Line l1, Line l2, Point2D quadrantPoint, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			// quadrantPoint tells the solver which of the four angles between the lines is meant.
			// It is also passed to AngularDim so the dimension shows the same quadrant.
			AngleConstraint cons = value >= 0?
			                      	SketchEntity.Sketch.AddConstraintAngle(Map<SketchLine>(l1), Map<SketchLine>(l2), quadrantPoint, value)
			                      : SketchEntity.Sketch.AddConstraintAngle(Map<SketchLine>(l1), Map<SketchLine>(l2), quadrantPoint);
			cons.Reference=reference;

			Point3D qp3 = SketchEntity.Sketch.SketchPlane.PointAt(quadrantPoint);
			// When no position is given, the dimension text is placed at the quadrant point.
			Point3D dim = dimLinePos != null ? SketchEntity.Sketch.SketchPlane.PointAt(dimLinePos) : SketchPlane.PointAt(quadrantPoint);
			AngularDim ad = new AngularDim(SketchEntity.Sketch.SketchPlane, l1, l2, qp3, dim, TextHeight);
			ad.WidthFactor=DimensionsWidthFactor;

			SketchEntity.SetAttributes(SketchEntity, ad, cons);

			design.Entities.Add(ad);

			AngleVisualConstraint angle = new AngleVisualConstraint(viewport, ad, cons);
			constraintVisualMap.Add(cons, angle);
			return angle;
		}

		/// <summary>
		/// Creates a distance constraint between a point and a line.
		/// </summary>
		/// <param name="p">Point</param>
		/// <param name="l">Line</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>point lind distance visual constraint</returns>
		public PointLineDistanceVisualConstraint CreatePointLineDistanceConstraint(Point p, Line l, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			PointLineDistanceConstraint cons = value >= 0? SketchEntity.Sketch.AddConstraintDistance(GetSketchCurve(p) as SketchPoint, GetSketchCurve(l) as SketchLine, value) : SketchEntity.Sketch.AddConstraintDistance(GetSketchCurve(p) as SketchPoint, GetSketchCurve(l) as SketchLine);
			cons.Reference=reference;

			double u;
			// The foot of the perpendicular from p onto l becomes the dimension's second point.
			// The segment from p to that foot is the measured distance.
			l.Project(p.Position, out u);
			Point3D end = l.PointAt(u);

			Vector3D vec = new Vector3D(p.Position, end);
			// If p lies on l, the vector has zero length and the dimension direction is undefined.
			vec.Normalize();
			// By default the text sits at the midpoint, pushed sideways by one label height along
			// AxisZ × vec. For example, with vec = AxisX the offset points along +AxisY.
			Point3D dim = dimLinePos == null ? Point3D.MidPoint(p.Position, end) + GetLabelHeight()*Vector3D.Cross(SketchPlane.AxisZ, vec) : SketchPlane.PointAt(dimLinePos);
			// The dimension plane has its X axis along the measured segment and its Y axis in the
			// sketch plane, so the linear dimension reads along the segment.
			LinearDim ld = new LinearDim(new Plane(p.Position, vec, Vector3D.Cross(SketchEntity.Sketch.SketchPlane.AxisZ, vec)), p.Position, end, dim, TextHeight);
			ld.WidthFactor=DimensionsWidthFactor;

			SketchEntity.SetAttributes(SketchEntity, ld, cons);

			design.Entities.Add(ld);

			PointLineDistanceVisualConstraint dist = new PointLineDistanceVisualConstraint(viewport, ld, cons);
			constraintVisualMap.Add(cons, dist);
			return dist;
		}

		/// <summary>
		/// Creates an aligned distance constraint between to points.
		/// </summary>
		/// <param name="p1">Start point</param>
		/// <param name="p2">End point</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>points distance dimensional constraint</returns>
		public PointsDistanceVisualConstraint CreateAlignedPointsDistanceConstraint(Point p1, Point p2, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			PointsDistanceConstraint cons =
				value >= 0 ? SketchEntity.Sketch.AddConstraintDistance(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint, value) : SketchEntity.Sketch.AddConstraintDistance(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint);
			cons.Reference=reference;

			// If p1 and p2 coincide, vec has zero length and the dimension direction is undefined.
			Vector3D vec = new Vector3D(p1.Position, p2.Position);
			vec.Normalize();
			Point3D dim = dimLinePos == null ? Point3D.MidPoint(p1.Position, p2.Position) + GetLabelHeight() * Vector3D.Cross(SketchPlane.AxisZ, vec) : SketchPlane.PointAt(dimLinePos);
			LinearDim ld = new LinearDim(new Plane(p1.Position, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), p1.Position, p2.Position, dim, TextHeight);
			ld.WidthFactor=DimensionsWidthFactor;

			SketchEntity.SetAttributes(SketchEntity, ld, cons);

			design.Entities.Add(ld);

			PointsDistanceVisualConstraint dist = new PointsDistanceVisualConstraint(viewport, ld, cons);
			constraintVisualMap.Add(cons, dist);
			return dist;
		}

		/// <summary>
		/// Creates an horizontal constraint between to points.
		/// </summary>
		/// <param name="p1">Start point</param>
		/// <param name="p2">End point</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>points distance dimensional constraint</returns>
		public PointsDistanceVisualConstraint CreateHorizontalPointsDistanceConstraint(Point p1, Point p2, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			HorizontalPointsDistanceConstraint cons =
				value >= 0 ? SketchEntity.Sketch.AddHorizontalConstraintDistance(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint, value) : SketchEntity.Sketch.AddHorizontalConstraintDistance(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint);
			cons.Reference=reference;

			// The horizontal dimension is measured along the sketch X axis, whatever the direction
			// between p1 and p2.
			Vector3D vec = SketchPlane.AxisX;
			vec.Normalize();
			Point3D dim = dimLinePos == null ? Point3D.MidPoint(p1.Position, p2.Position) + GetLabelHeight() * Vector3D.Cross(SketchPlane.AxisZ, vec) : SketchPlane.PointAt(dimLinePos);
			LinearDim ld = new LinearDim(new Plane(p1.Position, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), p1.Position, p2.Position, dim, TextHeight);
			ld.WidthFactor = DimensionsWidthFactor;
			
			SketchEntity.SetAttributes(SketchEntity, ld, cons);

			design.Entities.Add(ld);

			PointsDistanceVisualConstraint dist = new PointsDistanceVisualConstraint(viewport, ld, cons);
			constraintVisualMap.Add(cons, dist);
			return dist;
		}

		/// <summary>
		/// Creates a vertical constraint between to points.
		/// </summary>
		/// <param name="p1">Start point</param>
		/// <param name="p2">End point</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>points distance dimensional constraint</returns>
		public PointsDistanceVisualConstraint CreateVerticalPointsDistanceConstraint(Point p1, Point p2, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			VerticalPointsDistanceConstraint cons =
				value>=0? SketchEntity.Sketch.AddVerticalConstraintDistance(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint, value) : SketchEntity.Sketch.AddVerticalConstraintDistance(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint);
			cons.Reference=reference;

			// The vertical dimension is measured along the sketch Y axis. By default it is offset
			// along AxisZ × AxisY, which is the negative X axis.
			Vector3D vec = SketchPlane.AxisY;
			vec.Normalize();
			Point3D dim = dimLinePos != null ? SketchPlane.PointAt(dimLinePos) : (Point3D.MidPoint(p1.Position, p2.Position) + GetLabelHeight()*Vector3D.Cross(SketchPlane.AxisZ, vec));
			LinearDim ld = new LinearDim(new Plane(p1.Position, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), p1.Position, p2.Position, dim, TextHeight);
			ld.WidthFactor = DimensionsWidthFactor;

			SketchEntity.SetAttributes(SketchEntity, ld, cons);

			design.Entities.Add(ld);

			PointsDistanceVisualConstraint dist = new PointsDistanceVisualConstraint(viewport, ld, cons);
			constraintVisualMap.Add(cons, dist);
			return dist;
		}

		/// <summary>
		/// Creates a distance constraint between to lines.
		/// </summary>
		/// <param name="l1">Line 1</param>
		/// <param name="l2">Line 2</param>
		/// <param name="value">If a value other than -1 is passed the dimensional constraint will be applied, if a -1 is specified, a geometric constraint will be used.</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>lines distance visual constraint</returns>
		public LinesDistanceVisualConstraint CreateLinesDistanceConstraint(Line l1, Line l2, double value=-1, bool reference=false, Point2D dimLinePos=null)
		{
			LinesDistanceConstraint cons = value >= 0? SketchEntity.Sketch.AddConstraintDistance(GetSketchCurve(l1) as SketchLine, GetSketchCurve(l2) as SketchLine, value) : SketchEntity.Sketch.AddConstraintDistance(GetSketchCurve(l1) as SketchLine, GetSketchCurve(l2) as SketchLine);
			cons.Reference=reference;

			Point3D start = l1.StartPoint;
			double u;
			// The distance is taken from l1's start point to its projection on l2. This matches
			// the spacing only when the lines are parallel.
			l2.Project(start, out u);
			Point3D end = l2.PointAt(u);

			Vector3D vec = new Vector3D(start, end);
			vec.Normalize();
			Point3D dim = dimLinePos != null ? SketchPlane.PointAt(dimLinePos) :Point3D.MidPoint(start, end) + GetLabelHeight() * Vector3D.Cross(SketchPlane.AxisZ, vec);
			LinearDim ld = new LinearDim(new Plane(start, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), start, end, dim, TextHeight);
			ld.WidthFactor = DimensionsWidthFactor;
			
			SketchEntity.SetAttributes(SketchEntity, ld, cons);

			design.Entities.Add(ld);
		
			LinesDistanceVisualConstraint dist = new LinesDistanceVisualConstraint(viewport, ld, cons);
			constraintVisualMap.Add(cons, dist);
			return dist;
		}

		/// <summary>
		/// Creates a concentric distance constraint between two circles
		/// </summary>
		/// <param name="c1">Circle 1</param>
		/// <param name="c2">Circle 2</param>
		/// <param name="reference">Mark this dimensional constraint as a reference.</param>
		/// <param name="dimLinePos">dimLinePos</param>
		/// <returns>concentric circle distance visual constraint</returns>
		public ConcentricCirclesDistanceVisualConstraint CreateConcentricDistanceConstraint(Circle c1, Circle c2, bool reference=false, Point2D dimLinePos=null)
		{
			// No value parameter exists here, so the distance is always the geometric form taken
			// from the current circles.
			ConcentricCirclesDistanceConstraint cons = SketchEntity.Sketch.AddConstraintConcentricDistance(Map<SketchCircle>(c1), Map<SketchCircle>(c2));
			cons.Reference=reference;
			
			// The point at mid-domain of c1 is projected onto c2. With concentric circles the
			// segment between them is radial, so its length is the difference of the radii.
			Point3D start = c1.PointAt(c1.Domain.Mid);
			double u;

			// If c2 gives no projection of the point taken from c1, no dimension line can be
			// placed and the method throws. The solver constraint added above has already been
			// created by then.
			if (c2.Project(start, out u))
			{
				Point3D end = c2.PointAt(u);

				Vector3D vec = new Vector3D(start, end);
				vec.Normalize();
				Point3D dim = dimLinePos != null ? SketchPlane.PointAt(dimLinePos) : Point3D.MidPoint(start, end) + GetLabelHeight()*Vector3D.Cross(SketchPlane.AxisZ, vec);
				LinearDim ld = new LinearDim(new Plane(start, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), start, end, dim, TextHeight);
				ld.WidthFactor=DimensionsWidthFactor;

				SketchEntity.SetAttributes(SketchEntity, ld, cons);

				design.Entities.Add(ld);

				ConcentricCirclesDistanceVisualConstraint dist = new ConcentricCirclesDistanceVisualConstraint(viewport, ld, cons);
				constraintVisualMap.Add(cons, dist);
				return dist;
			}

			// Reached only when c2 gives no projection.
			throw new EyeshotException(global::ResourceStrings.GetString(984985034));
		}

		/// <summary>
		/// Apply a PointOn Constraint between a point and an entity.
		/// </summary>
		/// <param name="point">Point</param>
		/// <param name="entity">Entity</param>
		/// <returns>point on visual constraint</returns>
		public PointOnVisualConstraint CreatePointOnConstraint(Point point, Entity entity)
		{
			// Point-on, point-at and midpoint constraints are shown as stacked labels in the
			// viewport instead of dimension entities.
			PointOnConstraint m = SketchEntity.Sketch.AddConstraintPointOn(Map<SketchPoint>(point), GetSketchCurve(entity));
			PointOnLabel l = new PointOnLabel(Map<SketchPoint>(point), m);
			viewport.Labels.Add(l);
			PointOnVisualConstraint pc = new PointOnVisualConstraint(viewport, new StackedLabel[] { l }, m);
			constraintVisualMap.Add(m, pc);
			return pc;
		}

		/// <summary>
		/// Creates a point at constraint
		/// </summary>
		/// <param name="point">Point</param>
		/// <param name="entity">Entity</param>
		/// <param name="value">value</param>
		/// <returns>point at visual constraint</returns>
		public PointAtVisualConstraint CreatePointAtConstraint(Point point, Entity entity, double value)
		{
			// Unlike the dimensional creators, value is always passed to the solver here, and no
			// negative sentinel is checked.
			PointAtConstraint m = SketchEntity.Sketch.AddConstraintPointAt(Map<SketchPoint>(point), GetSketchCurve(entity), value);
			PointAtLabel l = new PointAtLabel(Map<SketchPoint>(point), m);
			viewport.Labels.Add(l);
			PointAtVisualConstraint pc = new PointAtVisualConstraint(viewport, new StackedLabel[] { l }, m);
			constraintVisualMap.Add(m, pc);
			return pc;
		}
		
		/// <summary>
		/// Apply a MidPoint Constraint between a point and an entity.
		/// </summary>
		/// <param name="point">Point</param>
		/// <param name="entity">Entity</param>
		/// <returns>mid point visual constraint</returns>
		public MidPointVisualConstraint CreateMidPointConstraint(Point point, Entity entity)
		{
			MidPointConstraint m = SketchEntity.Sketch.AddConstraintMidPoint(Map<SketchPoint>(point), GetSketchCurve(entity));
			MidPointLabel l = new MidPointLabel(Map<SketchPoint>(point), m);
			viewport.Labels.Add(l);
			MidPointVisualConstraint pc = new MidPointVisualConstraint(viewport, new StackedLabel[] { l }, m);
			constraintVisualMap.Add(m, pc);
			return pc;
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the sketch system has been sucessfully solved or when problems happened while trying
		/// </summary>
		public event SolveEventHandler SystemSolved
		{
			// Lock-free subscribe. The new delegate is built from the snapshot in seen and
			// published only if solveHandler still equals that snapshot. If another thread changed
			// the field in between, CompareExchange returns the newer value, so the loop retries
			// and no concurrent add is lost.
			add
			{
				SolveEventHandler current = solveHandler, seen;
				do
				{
					seen = current;
					current = Interlocked.CompareExchange(ref solveHandler, (SolveEventHandler)Delegate.Combine(seen, value), seen);
				} while (current != seen);
			}
			// Lock-free unsubscribe using the same compare-and-retry scheme as add.
			// Delegate.Remove drops only the last matching occurrence, so a handler added twice
			// stays subscribed once.
			remove
			{
				SolveEventHandler current = solveHandler, seen;
				do
				{
					seen = current;
					current = Interlocked.CompareExchange(ref solveHandler, (SolveEventHandler)Delegate.Remove(seen, value), seen);
				} while (current != seen);
			}
		}

		void RaiseSystemSolved(solveFailureType SolveResult)
		{
			// The ?. operator reads solveHandler once, so a handler removed on another thread
			// cannot turn it null between the check and the call. The second argument is true only
			// when the sketch reports a positive RankExcess.
			solveHandler?.Invoke(this, new SolveEventArgs(SolveResult, SketchEntity.Sketch.RankExcess > 0, Dragging));
		}

		/// <summary>
		/// Occurs when a Sketch curve is linked to a SketchEntity and added to the solver
		/// </summary>
		public event SketchCurveLinkedEventHandler SketchCurveLinked
		{
			// Same compare-and-retry loop as SystemSolved, so subscriptions made concurrently are
			// all kept.
			add
			{
				SketchCurveLinkedEventHandler current = sketchCurveLinkedHandler, seen;
				do
				{
					seen = current;
					current = Interlocked.CompareExchange(ref sketchCurveLinkedHandler, (SketchCurveLinkedEventHandler)Delegate.Combine(seen, value), seen);
				} while (current != seen);
			}
			// Retries until the removal is applied to the current invocation list rather than to a
			// stale copy.
			remove
			{
				SketchCurveLinkedEventHandler current = sketchCurveLinkedHandler, seen;
				do
				{
					seen = current;
					current = Interlocked.CompareExchange(ref sketchCurveLinkedHandler, (SketchCurveLinkedEventHandler)Delegate.Remove(seen, value), seen);
				} while (current != seen);
			}
		}

		void RaiseSketchCurveLinked(SketchEntity se, SketchCurve sc)
		{
			// The handler field is read once, so a concurrent unsubscribe cannot cause a null call
			// here.
			sketchCurveLinkedHandler?.Invoke(this, new SketchCurveLinkedEventArgs(se, sc));
		}

		/// <summary>
		/// Occurs when a Sketch curve is deleted from a SketchEntity and the solver
		/// </summary>
		public event SketchCurveDeletedEventHandler SketchCurveDeleted
		{
			// Same compare-and-retry loop as SystemSolved, so subscriptions made concurrently are
			// all kept.
			add
			{
				SketchCurveDeletedEventHandler current = sketchCurveDeletedHandler, seen;
				do
				{
					seen = current;
					current = Interlocked.CompareExchange(ref sketchCurveDeletedHandler, (SketchCurveDeletedEventHandler)Delegate.Combine(seen, value), seen);
				} while (current != seen);
			}
			// Retries until the removal is applied to the current invocation list rather than to a
			// stale copy.
			remove
			{
				SketchCurveDeletedEventHandler current = sketchCurveDeletedHandler, seen;
				do
				{
					seen = current;
					current = Interlocked.CompareExchange(ref sketchCurveDeletedHandler, (SketchCurveDeletedEventHandler)Delegate.Remove(seen, value), seen);
				} while (current != seen);
			}
		}

		void RaiseSketchCurveDeleted(SketchEntity se, SketchCurve sc)
		{
			// The handler field is read once, so a concurrent unsubscribe cannot cause a null call
			// here.
			sketchCurveDeletedHandler?.Invoke(this, new SketchCurveDeletedEventArgs(se, sc));
		}

		#endregion

		#endregion
	}
}
