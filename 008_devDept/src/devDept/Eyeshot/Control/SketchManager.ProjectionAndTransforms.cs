namespace devDept.Eyeshot.Control
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using devDept.Eyeshot.Entities;
	using devDept.Geometry;
	using GConstraint = devDept.Geometry.ConstraintSolver;

	/// <summary>
	/// You can directly create a SketchEntity, the related SketchPlane and the SketchManager by using the base Model methods: AddSketchEntity and SetActiveSketch.
	/// </summary>
	public sealed partial class SketchManager : ISketchManager
	{
		internal Point[] SampleEllipsePoints(Ellipse ent, bool fix)
		{
			GConstraint.SketchEllipse sketchEllipse = SketchEntity.Sketch.ProjectEllipse(ent);

			List<Point> points = new List<Point>();
			AddCurveToEntities(sketchEllipse, ent);

			// the 4 points laying on major and minor axis
			for (double angle = 0; angle < 1; angle += 0.25)
			{
				Point point = new Point(ent.PointAt(angle * ent.Domain.Length));
				AddPoint(point);
				points.Add(point);
				// When fix is false, each sample is tied to the ellipse by a point-on constraint,
				// so it follows the curve when the solver moves it.
				if (!fix)
					CreatePointAtConstraint(point, ent, angle);
			}

			return points.ToArray();
		}

		internal Point[] SampleEllipticalArcPoints(EllipticalArc ent, bool fix)
		{
			GConstraint.SketchEllipse sketchEllipse = SketchEntity.Sketch.ProjectEllipticalArc(ent);

			List<Point> points = new List<Point>();
			AddCurveToEntities(sketchEllipse, ent);

			// the 4 points laying on major and minor axis
			for (double angle = 0; angle < 1; angle += 0.25)
			{
				// Samples are spread over the arc's own domain, so they stay on the drawn portion.
				Point point = new Point(ent.PointAt(ent.Domain.Low + angle * ent.Domain.Length));
				AddPoint(point);
				points.Add(point);
				if (!fix)
					CreatePointAtConstraint(point, ent, angle);
			}

			return points.ToArray();
		}

		public Point[] AddEllipse(Ellipse ellipse)
		{
			Point2D center = SketchPlane.Project(ellipse.Center);
			Vector2D majorAxis = SketchEntity.Sketch.ProjectAxis(ellipse.Plane.AxisX);
			Vector2D minorAxis = SketchEntity.Sketch.ProjectAxis(ellipse.Plane.AxisY);

			GConstraint.SketchEllipse sketchEllipse = SketchEntity.Sketch.AddEllipse(center.X, center.Y, ellipse.RadiusX, ellipse.RadiusY, majorAxis, minorAxis);

			List<Point> points = new List<Point>();
			AddCurveToEntities(sketchEllipse, ellipse);

			// the 4 points laying on major and minor axis
			for (double angle = 0; angle < 1; angle += 0.25)
			{
				Point point = new Point(ellipse.PointAt(angle * ellipse.Domain.Length));
				AddPoint(point);
				points.Add(point);
				CreatePointAtConstraint(point, ellipse, angle);
			}

			return points.ToArray();
		}

		public Line AddLine(Point2D start, Point2D end)
		{
			Line line = new Line(SketchEntity.Sketch.SketchPlane, start, end);
			AddLine(line);
			return line;
		}

		public void FixEntity(Entity ent, bool fix)
		{
			(GetSketchCurve(ent)).Fixed = fix;
		}

		/// <summary>
		/// The input entity is expressed in world coordinates, while the output is expressed in the sketch plane, unless the fix parameter is false.
		///	Note that this method may also create constraints. They are then accessible from SketchEntity.SketchManager.Constraints property.
		/// </summary>
		/// <param name="fix">false if the entities shouldn't be fixed (suggested when this method is called as part of a loop).</param>
		public ICurve[] ProjectCurve(ICurve curve, bool fix = true)
		{
			return ProjectCurveCore(curve, fix, true);
		}

		ICurve[] ProjectCurveCore(ICurve curve, bool fix, bool projectInWorld)
		{
			ICurve[] ents = null;
			// Work on a clone so that reversing or transforming never changes the caller's curve.
			ICurve clone = (ICurve)curve.Clone();

			// Without world projection the input is in sketch-local XY, so it is first aligned
			// onto the sketch plane.
			if (!projectInWorld)
				((Entity)clone).TransformBy(new Align3D(Plane.XY, SketchPlane));


			if (clone is Point point)
			{
				point = AddPoint(SketchPlane.Project(point.Position));
				ents = new ICurve[] { point };
			}
			else
			{
				if (clone is Line line)
				{
					ents = new ICurve[] { line };
					AddLine((Line)ents[0]);
				}
				else
				{
					// Only planar curves that are orthogonal or parallel to the sketch are
					// handled. Any other planar or non-planar curve leaves ents null, and an empty
					// array is returned.
					if (clone.IsPlanar(Utility.TOL9, out Plane plane))
					{
						if (Vector3D.AreOrthogonal(plane.AxisZ, SketchPlane.AxisZ))
						{
							ents = ProjectOrthogonalCurve(clone, plane);
						}
						else if (Vector3D.AreParallel(plane.AxisZ, SketchPlane.AxisZ))
						{
							ents = ProjectParallelPlaneCurve(fix, projectInWorld, clone, ents);
						}
					}
				}
			}

			// An empty result returns before any fixing or refresh takes place.
			if (ents == null || ents.Length == 0)
				return new ICurve[] { };

			for (int i = 0; i < ents.Length; i++)
			{
				ICurve entity = ents[i];

				if (fix)
					FixEntity(entity as Entity, true);

				// Copies the display attributes only for curves registered as sketch curves.
				if (sketch_curve_dictionary.TryGetBySecond(entity as Entity, out GConstraint.SketchCurve sketchCurve))
					SketchEntity.SetAttributes(SketchEntity, entity as Entity, sketchCurve);
			}

			// Only the public world projection path triggers a refresh; ProjectCurveOnSketch
			// leaves it to its caller.
			if (projectInWorld == true)
				UpdateAndInvalidate(true);

			return ents;
		}

		private ICurve[] ConvertToNurbsCurves(ICurve curve)
		{
			ICurve[] curves = new ICurve[] { curve.GetNurbsForm() };

			// Stores the NURBS form as sketch splines and returns those splines instead of the
			// NURBS.
			ICurve[] splines = AddSketchSplines(curves[0] as Curve, false);
			curves = splines;
			return curves;
		}

		private ICurve[] ProjectParallelPlaneCurve(bool fix, bool projectInWorld, ICurve source, ICurve[] result)
		{
			if (source is Ellipse ellipse)
			{
				if (ellipse is EllipticalArc ellipticalArc && !ellipticalArc.Angle.IsTwoPI)
				{
					result = new ICurve[] { ellipticalArc };

					// Reversing an arc whose normal is opposite to the sketch normal, within a
					// 1e-2 tolerance, keeps it counterclockwise when seen from the sketch normal.
					if (Vector3D.AreOpposite(ellipticalArc.Plane.AxisZ, SketchPlane.AxisZ, 1e-2))
						ellipticalArc.Reverse();

					if (projectInWorld)
						SampleEllipticalArcPoints(ellipticalArc, fix);
					else
						AddEllipticalArc(ellipticalArc);
				}
				else
				{
					result = new ICurve[] { ellipse };

					if (Vector3D.AreOpposite(ellipse.Plane.AxisZ, SketchPlane.AxisZ, 1e-2))
						ellipse.Reverse();

					if (projectInWorld)
						SampleEllipsePoints(ellipse, fix);
					else
						AddEllipse(ellipse);
				}
			}
			else if (source is Arc arc)
			{
				// A full arc becomes a Circle so that it is stored as a sketch circle, not as a
				// sketch arc.
				if (arc.IsCircle)
				{
					result = new ICurve[] { new Circle(arc.Plane, arc.Center, arc.Radius) };
					AddCircle(result[0] as Circle);
				}
				else
				{
					result = new ICurve[] { arc };
					if (Vector3D.AreOpposite(arc.Plane.AxisZ, SketchPlane.AxisZ, 1e-2))
						((Arc)result[0]).Reverse();

					// The arc is rebuilt in sketch coordinates from its projected center, start
					// and end, and the reversed clone is replaced.
					result = new ICurve[] {
						AddArc(SketchPlane.Project(((Arc)result[0]).Center),
							SketchPlane.Project(result[0].StartPoint),
							SketchPlane.Project(result[0].EndPoint))
					};
				}
			}
			else if (source is Circle circle)
			{
				result = new ICurve[] { circle };
				AddCircle(result[0] as Circle);
			}
			else if (source is Curve curve)
			{
				result = new ICurve[] { curve };
				result = AddSketchSplines(result[0] as Curve, false);
			}
			else if (source is LinearPath linearPath)
			{
				// A path with n vertices yields n − 1 lines. A single vertex gives an empty array,
				// which the caller turns into an empty result.
				int count = linearPath.Vertices.Length - 1;
				result = new ICurve[count];
				for (int j = 0; j < count; j++)
				{
					Line line = new Line(linearPath.Vertices[j], linearPath.Vertices[j + 1]);
					result[j] = line;
					AddLine(line);
				}
			}
			return result;
		}

		private ICurve[] ProjectOrthogonalCurve(ICurve source, Plane plane)
		{
			ICurve[] ents;
			Line line = ProjectCurveToLine(source, plane);
			ents = new ICurve[] { line };
			AddLine(ents[0] as Line);
			return ents;
		}

		/// <summary>
		/// Used to synchronize changes to projected entities between the target and source
		/// </summary>
		public static void SynchProjectedCurve(SketchEntity sketchEntity, ICurve sourceCurve, GConstraint.SketchCurve sketchCurve, int patchIndex = -1)
		{
			// Checks run from most to least specific. A planar curve orthogonal to the sketch
			// collapses to a line, so it must be handled before the arc, circle and spline cases.
			// A source/target pair that matches no case is ignored.
			if (sourceCurve is Line && sketchCurve is GConstraint.SketchLine)
			{
				SynchDirectLine(sourceCurve, sketchCurve);
				return;
			}

			if (sourceCurve.IsPlanar(Utility.TOL9, out Plane plane) &&
				Vector3D.AreOrthogonal(plane.AxisZ, sketchEntity.Plane.AxisZ) &&
				sketchCurve is GConstraint.SketchLine)
			{
				SynchProjectedLine(sketchEntity, sourceCurve, patchIndex, plane, (GConstraint.SketchLine)sketchCurve);
				return;
			}

			if (sourceCurve is Arc && sketchCurve is GConstraint.SketchArc)
			{
				SynchProjectedArc(sketchEntity, sourceCurve, sketchCurve);
				return;
			}

			if (sourceCurve is Circle && sketchCurve is GConstraint.SketchCircle)
			{
				SynchProjectedCircle(sketchEntity, sourceCurve, sketchCurve);
				return;
			}
			if (sourceCurve is Curve && sketchCurve is GConstraint.SketchSpline)
			{
				SynchProjectedSpline(sourceCurve, sketchCurve, patchIndex);
				return;
			}

			if (sourceCurve is Ellipse && sketchCurve is GConstraint.SketchEllipse)
			{
				SynchProjectedEllipse(sourceCurve, sketchCurve);
				return;
			}

			if (sourceCurve is Point && sketchCurve is GConstraint.SketchPoint)
				SynchProjectedPoint(sourceCurve, sketchCurve);
		}

		static void SynchProjectedSpline(ICurve source, GConstraint.SketchCurve target, int patchIndex)
		{
			Curve curve = (Curve)source;
			GConstraint.SketchSpline spline = (GConstraint.SketchSpline)target;

			Curve[] decomposedCurves = curve.Decompose();

			// An out-of-range patchIndex, including the default -1, leaves the spline untouched.
			if (patchIndex >= 0 && patchIndex < decomposedCurves.Length)
				SynchSplineControlPoints(spline, decomposedCurves[patchIndex]);
		}

		static void SynchProjectedPoint(ICurve source, GConstraint.SketchCurve target)
		{
			GConstraint.SketchPoint sketchPoint = (GConstraint.SketchPoint)target;

			Point3D position = ((Point)source).Position;

			sketchPoint.Position = position;

			foreach (GConstraint.Constraint constr in sketchPoint.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchPoint.PlanePosition.X, sketchPoint.PlanePosition.Y);
			}
		}

		static void SynchProjectedEllipse(ICurve source, GConstraint.SketchCurve target)
		{
			Ellipse ellipse = (Ellipse)source;
			GConstraint.SketchEllipse sketchEllipse = (GConstraint.SketchEllipse)target;

			sketchEllipse.Center.SetPosition(ellipse.Center);
			sketchEllipse.RadiusX = ellipse.RadiusX;
			sketchEllipse.RadiusY = ellipse.RadiusY;
			foreach (GConstraint.Constraint constr in sketchEllipse.Center.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchEllipse.Center.PlanePosition.X, sketchEllipse.Center.PlanePosition.Y);
			}
		}

		static void SynchProjectedCircle(SketchEntity Parent, ICurve source, GConstraint.SketchCurve target)
		{
			Circle circle = (Circle)source;
			GConstraint.SketchCircle sketchCircle = (GConstraint.SketchCircle)target;

			// A circle that is not parallel to the sketch no longer projects to a circle, so it is
			// left as it is.
			if (!Vector3D.AreParallel(circle.Plane.AxisZ, Parent.Plane.AxisZ))
				return;

			sketchCircle.Center.SetPosition(circle.Center);
			sketchCircle.Radius = circle.Radius;
			foreach (GConstraint.Constraint constr in sketchCircle.Constraints)
			{
				if (constr is GConstraint.DiameterConstraint)
					((GConstraint.DiameterConstraint)constr).SetValue(2.0 * circle.Radius);
			}
			foreach (GConstraint.Constraint constr in sketchCircle.Center.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchCircle.Center.PlanePosition.X, sketchCircle.Center.PlanePosition.Y);
			}
		}

		static void SynchProjectedArc(SketchEntity Parent, ICurve source, GConstraint.SketchCurve target)
		{
			Arc arc = (Arc)source;
			GConstraint.SketchArc sketchArc = (GConstraint.SketchArc)target;

			// Only coplanar or parallel arcs map onto a sketch arc; any other orientation is left
			// unsynchronized.
			if (!Vector3D.AreParallel(arc.Plane.AxisZ, Parent.Plane.AxisZ))
				return;

			// When the arc's normal is opposite to the sketch normal, its direction is reversed as
			// seen in the sketch. Start and end are swapped so the sketch arc keeps its own
			// orientation.
			if (Vector3D.AreOpposite(arc.Plane.AxisZ, Parent.Plane.AxisZ))
			{
				sketchArc.StartPoint.SetPosition(arc.EndPoint);
				sketchArc.EndPoint.SetPosition(arc.StartPoint);
			}
			else
			{
				sketchArc.StartPoint.SetPosition(arc.StartPoint);
				sketchArc.EndPoint.SetPosition(arc.EndPoint);
			}

			sketchArc.Center.SetPosition(arc.Center);

			foreach (GConstraint.Constraint constr in sketchArc.StartPoint.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchArc.StartPoint.PlanePosition.X, sketchArc.StartPoint.PlanePosition.Y);
			}

			foreach (GConstraint.Constraint constr in sketchArc.EndPoint.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchArc.EndPoint.PlanePosition.X, sketchArc.EndPoint.PlanePosition.Y);
			}

			foreach (GConstraint.Constraint constr in sketchArc.Center.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchArc.Center.PlanePosition.X, sketchArc.Center.PlanePosition.Y);
			}

			foreach (GConstraint.Constraint constr in sketchArc.Constraints)
			{
				if (constr is GConstraint.LengthConstraint)
					((GConstraint.LengthConstraint)constr).SetValue(arc.Length());
			}
		}

		static void SynchProjectedLine(SketchEntity Parent, ICurve entity, int patchIndex, Plane curvePlane, GConstraint.SketchLine sketchLine)
		{
			ICurve curve = entity;

			// this is necessary to handle 2d lines created from 3d polylines
			if (entity is Curve)
			{
				// A decomposed 3D polyline gives one patch per segment, and patchIndex picks the
				// segment this sketch line came from. The clone keeps the source curve unchanged.
				// An out-of-range index falls back to the whole curve.
				Curve[] decomposedCurves = ((Curve)entity.Clone()).Decompose();
				if (patchIndex >= 0 && patchIndex < decomposedCurves.Length)
					curve = decomposedCurves[patchIndex];
			}

			Segment3D edgeSegment = ComputePlaneIntersectionSegment(curve, curvePlane, Parent.Plane, out double minPar, out double maxPar);
			sketchLine.StartPoint.SetPosition(edgeSegment.PointAt(minPar));
			sketchLine.EndPoint.SetPosition(edgeSegment.PointAt(maxPar));
		}

		static void SynchDirectLine(ICurve source, GConstraint.SketchCurve target)
		{
			Line line = (Line)source;
			GConstraint.SketchLine sketchLine = (GConstraint.SketchLine)target;

			sketchLine.StartPoint.SetPosition(line.StartPoint);
			sketchLine.EndPoint.SetPosition(line.EndPoint);

			foreach (GConstraint.Constraint constr in sketchLine.StartPoint.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchLine.StartPoint.PlanePosition.X, sketchLine.StartPoint.PlanePosition.Y);
			}
			foreach (GConstraint.Constraint constr in sketchLine.EndPoint.Constraints)
			{
				if (constr is GConstraint.PointFixedConstraint)
					((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchLine.EndPoint.PlanePosition.X, sketchLine.EndPoint.PlanePosition.Y);
			}
		}

		static void SynchSplineControlPoints(GConstraint.SketchSpline spline, Curve curve)
		{
			// may need to change degree of spline
			if (curve.Degree == 1)
				curve.DegreeElevate(2);
			else if (curve.Degree == 2)
				curve.DegreeElevate(1);

			// Indexes curve.ControlPoints by the sketch spline's count, so the curve must have at
			// least as many control points.
			for (int j = 0; j < spline.ControlPoints.Length; j++)
			{
				GConstraint.SketchPoint sketchPoint = spline.ControlPoints[j];
				sketchPoint.SetPosition(curve.ControlPoints[j]);
				foreach (GConstraint.Constraint constr in sketchPoint.Constraints)
				{
					if (constr is GConstraint.PointFixedConstraint)
						((GConstraint.PointFixedConstraint)constr).UpdateCoordinate(sketchPoint.PlanePosition.X, sketchPoint.PlanePosition.Y);
				}
			}
		}

		Line ProjectCurveToLine(ICurve entity, Plane curvePlane)
		{
			// The out arguments are passed in the opposite order to the callee's names, so maxPar
			// receives the minimum. The line still runs from the smallest to the largest
			// parameter.
			Segment3D curveSegment = ComputePlaneIntersectionSegment(entity, curvePlane, SketchPlane, out double maxPar, out double minPar);

			return new Line(curveSegment.PointAt(maxPar), curveSegment.PointAt(minPar));
		}

		/// <summary>
		/// Finds where the curve's plane meets the target plane and returns that intersection
		/// segment, with the parameter range along it that the curve covers. minParameter and
		/// maxParameter are the smallest and largest projections onto the segment of the domain
		/// ends and of every point that AngleMinimizer accepts.
		/// </summary>
		static Segment3D ComputePlaneIntersectionSegment(ICurve entity, Plane curvePlane, Plane targetPlane, out double minParameter, out double maxParameter)
		{
			// On the target plane, find the line which
			// is the intersection of the current plane and the plane orthogonal to it containing the edge
			Plane.Intersection(targetPlane, curvePlane, Utility.TOL9, out Segment3D curveSegment);

			Curve nurbsForm = entity.GetNurbsForm();

			// Sample count grows with degree: a degree 3 NURBS gets 6 intervals and 7 starting
			// parameters, because higher degrees can bend back more times between the ends.
			int maxIter = nurbsForm.Degree + 3;

			// The domain ends are always candidates, so the min/max loop has at least two values
			// even if no minimizer call succeeds.
			List<double> s = new List<double> { nurbsForm.Domain.Low, nurbsForm.Domain.High };

			double delta = nurbsForm.Domain.Length / maxIter;

			for (int i = 0; i < maxIter + 1; i++)
			{
				double par = nurbsForm.Domain.Low + i * delta;
				if (Utility.AngleMinimizer(nurbsForm, new Vector3D(curveSegment.P0, curveSegment.P1), 10, 1e-9, ref par))
					s.Add(par);
			}

			// Start at the opposite extremes so the first projected point sets both bounds.
			minParameter = double.MaxValue;
			maxParameter = double.MinValue;
			foreach (double par in s)
			{
				Point3D pt = nurbsForm.PointAt(par);
				double extr = curveSegment.Project(pt);
				if (extr < minParameter)
					minParameter = extr;
				if (extr > maxParameter)
					maxParameter = extr;
			}

			return curveSegment;
		}

		private void ProjectCurveOnSketch(ICurve entity, bool fix)
		{
			ProjectCurveCore(entity, fix, false);
		}

		public void AddLine(Line line)
		{
			GConstraint.SketchCurve sketchLine = SketchEntity.Sketch.AddLine(SketchPlane.Project(line.StartPoint), SketchPlane.Project(line.EndPoint), false, false);

			AddCurveToEntities(sketchLine, line);
		}

		#region Circle
		public void AddCircle(Circle circle)
		{
			GConstraint.SketchCurve sketchCircle = SketchEntity.Sketch.AddCircle(SketchPlane.Project(circle.Center), circle.Radius, false, false);

			AddCurveToEntities(sketchCircle, circle);
		}

		public Circle AddCircle(Point2D center, double radius)
		{
			Circle cirlce = new Circle(SketchPlane, center, radius);
			AddCircle(cirlce);
			return cirlce;
		}

		public Circle AddCircle(Point2D center, Point2D pointOnCircle)
		{
			return AddCircle(center, center.DistanceTo(pointOnCircle));
		}
		#endregion

		#region Arc
		/// <summary>
		/// Add Arc defined by three data:
		/// 1) centerPosition could be null and in this case, center pos is automatically set at middle position of the two others.
		/// 2) (startPosition, startPosition) could be one of these combinations: (secondPoint, thirdPoint) or (thirdPoint, secondPoint) 
		/// Check the input values is very hard. Let the user be responsible for specifing the correct oriented values.
		/// </summary>
		/// <param name="centerPoint"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <returns></returns>
		public Arc AddArc(Point2D centerPoint, Point2D startPoint, Point2D endPoint)
		{
			// A null center is replaced by the midpoint of start and end, which turns the arc into
			// a half circle.
			Arc arc = new Arc(SketchEntity.Sketch.SketchPlane,
				centerPoint == null ? Point2D.MidPoint(startPoint, endPoint) : centerPoint,
				startPoint,
				endPoint);
			AddArc(arc);
			return arc;
		}
		#endregion

		#region Rotate Translate Mirror Scale
		/// <summary>
		/// Updates the position of all of the entities that compose the sketch on the specified distances along the X and Y axes
		/// </summary>
		/// <param name="x">The distance on the x axis of translation</param>
		/// <param name="y">The distance on the Y axis of translation</param>
		public void Translate(double x, double y)
		{
			SketchEntity.Sketch.Translate(x, y);

			// Translating, rotating or scaling invalidates dimensional and orientation
			// constraints. Only point-on and coincident constraints still hold afterwards.
			RemoveNonCoincidentConstraints();
		}

		/// <summary>
		/// Rotates all of the entities that compose the sketch of the specified angle around the specified center point
		/// </summary>
		/// <param name="center">The center of rotation</param>
		/// <param name="angle">The angle by which rotate the entity</param>
		public void Rotate(Point2D center, double angle)
		{
			SketchEntity.Sketch.Rotate(center, angle);
			RemoveNonCoincidentConstraints();
		}

		/// <summary>
		/// Scales all of the entities that compose the sketch around the specified reference point
		/// </summary>
		/// <param name="fixedPoint">The reference point</param>
		/// <param name="factorX">The horizontal scale factor</param>
		/// <param name="factorY">The vertical scale factor</param>
		public void Scale(Point2D fixedPoint, double factorX, double factorY)
		{
			SketchEntity.Sketch.Scale(fixedPoint, factorX, factorY);

			RemoveNonCoincidentConstraints();
		}

        /// <summary>
        /// Mirrors all of the entities that compose the sketch across the ZY plane
        /// </summary>
        public void Mirror()
        {
            SketchEntity.Sketch.Mirror();

            foreach (VisualConstraint constraint in Constraints)
            {
                if (constraint.ConstraintDimension != null)
                    constraint.ConstraintDimension.DimLinePosition.TransformBy(new Mirror(Plane.YZ));

                // some constraints need to be deleted
                if (SketchEntity.Sketch.NeedDeleteConstraintAfterMirror(constraint.GConstraint))
                    DeleteConstraint(constraint);
            }
        }
        #endregion

		void RemoveNonCoincidentConstraints()
		{
			foreach (VisualConstraint constraint in Constraints)
			{
				if (!(constraint.GConstraint is GConstraint.PointOnConstraint) && !(constraint.GConstraint is GConstraint.CoincidentConstraint))
					DeleteConstraint(constraint);
			}
		}

		/// <summary>
		/// Prepares a selection of entities for the mirror operation by removing any line belonging to a rectangle, which are automatically created by the mirror operation,
		/// and removing any point belonging to a line which would then be mirrored as well
		/// </summary>
		/// <param name="selectedEntities">A selection of entities</param>
		/// <returns>A collectiuon of entities suitable to be mirrored</returns>
		public List<Entity> PreparesEntitiesForMirror(List<Entity> selectedEntities)
		{
			List<Entity> result = new List<Entity>();

			foreach (Entity entity in selectedEntities)
			{
				if (entity is Point point)
				{
					if (sketch_curve_dictionary.TryGetBySecond(point, out GConstraint.SketchCurve sketchCurve))
					{
						if (sketchCurve.ParentCurve == null)
						{
							// A free-standing point is dropped only if its first constraint is a
							// point-on one. A point owned by a parent curve is always dropped,
							// because mirroring the parent carries it along.
							if (sketchCurve.Constraints != null && sketchCurve.Constraints.Count() > 0 && sketchCurve.Constraints.ToList()[0] is GConstraint.PointOnConstraint)
								continue;
						}
						else
							continue;
					}
				}

				result.Add(entity);
			}

			// Distinct removes repeated selections of the same entity.
			return result.Distinct().ToList();
		}
	}
}
