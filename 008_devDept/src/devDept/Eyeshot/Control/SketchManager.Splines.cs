/*
 * Turns solver constraints into what the viewport shows, and adds points, spline chains and
 * ellipses to the active sketch. CreateVisualConstraint branches on the constraint's runtime type.
 * Value constraints get either a Dimension entity, which goes into the caller's list, or labels
 * placed straight into the viewport; every other kind gets labels collected locally. Each result
 * is recorded in constraintVisualMap. The spline methods split a curve into segments, add each one
 * as a sketch spline through AddCurveToEntities, and chain neighbours with join and tangent
 * constraints, closing the loop for closed input.
 */
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot.Control
{
	public sealed partial class SketchManager : ISketchManager
	{
		#region Methods

		private void CreateVisualConstraint(Constraint constraint, EntityList toList)
		{
			VisualConstraint visualConstraint = null;
			List<StackedLabel> labels = new List<StackedLabel>();
			// An invisible constraint returns here, so it gets no dimension, no labels and no
			// entry in constraintVisualMap.
			if (!constraint.Visible)
				return;

			if (constraint is ValueConstraint valueConstraint)
			{
				Point3D dimPos = valueConstraint.DimPos;
				// Entity order is significant: entities[0] is always mapped to its display entity,
				// and the branches below read entities[1] and entities[2] according to the
				// constraint kind.
				SketchCurve[] entities = valueConstraint.GetEntities().ToArray();
				SketchCurve sketchCurve1 = entities[0];
				Entity entity1 = GetEntity(sketchCurve1);

				Dimension dimension = null;
				// Both radius and diameter constraints are handed to the visual wrapper as
				// RadiusConstraint. Only the entity type decides whether a radial or a diametric
				// dimension is drawn.
				if (valueConstraint is DiameterConstraint || valueConstraint is RadiusConstraint)
				{
					// Arcs get a radial dimension placed by default at the arc midpoint, and it is
					// regenerated against the design document straight away.
					if (entity1 is Arc arc)
					{
						RadialDim radialDim = new RadialDim(arc, dimPos ?? arc.MidPoint, TextHeight);
						radialDim.Regen(new RegenParams(0) { Document = design.Document });
						visualConstraint = new DiameterVisualConstraint(viewport, radialDim,
							(RadiusConstraint)valueConstraint);
						dimension = radialDim;
					}
					else
					{
						// Any entity that is not an arc is taken as a circle. Its default label
						// sits at parameter PI/4, which is 45 degrees around the circle.
						Circle circle = entity1 as Circle;
						DiametricDim diametricDim = new DiametricDim(circle, dimPos ?? circle.PointAt(Math.PI / 4), TextHeight);
						visualConstraint = new DiameterVisualConstraint(viewport, diametricDim,
							(RadiusConstraint)valueConstraint);
						dimension = diametricDim;
					}
				}
				else if (entity1 is Line line1 && valueConstraint is LengthConstraint lengthConstraint)
				{
					// The default position is offset from the line midpoint along the dimension
					// plane's Y axis by the label height. For example, midpoint (5,0,0), label
					// height 2 and AxisY (0,1,0) give (5,2,0).
					Geometry.UtilityEx.GetDimensionPlaneFromSketchLine(SketchPlane, line1, out Plane dimPlane);
					LinearDim linearDim = new LinearDim(dimPlane, line1.StartPoint, line1.EndPoint,
						dimPos ?? line1.MidPoint + GetLabelHeight() * dimPlane.AxisY, TextHeight);
					visualConstraint = new LengthVisualConstraint(viewport, linearDim, lengthConstraint);
					dimension = linearDim;
				}
				else if (entity1 is Line line2 && valueConstraint is LinesDistanceConstraint linesDistanceConstraint)
				{
					// For a line-to-line distance, the second entity must be a sketch line.
					// CreateLineLineDimension supplies the plane and the two measured points.
					SketchLine sketchLine = entities[1] as SketchLine;
					CreateLineLineDimension(line2, Map<Line>(sketchLine), out Plane dimPlane, out Point3D startPos, out Point3D endPos);
					LinearDim linearDim = new LinearDim(dimPlane, startPos, endPos,
						dimPos ?? Point3D.MidPoint(startPos, endPos) + GetLabelHeight() * dimPlane.AxisY,
						TextHeight);
					visualConstraint = new LinesDistanceVisualConstraint(viewport, linearDim,
						linesDistanceConstraint);
					dimension = linearDim;
				}
				else if (entity1 is Point point1 && valueConstraint is PointLineDistanceConstraint pointLineDist)
				{
					SketchCurve sketchCurve2 = entities[1];
					CreateLinePointDimension(Map<Line>(sketchCurve2), point1.Position, out Plane dimPlane, out Point3D startPos, out Point3D endPos);
					LinearDim linearDim =
						new LinearDim(dimPlane, startPos, endPos,
							dimPos ?? Point3D.MidPoint(startPos, endPos) + GetLabelHeight() * dimPlane.AxisY, TextHeight);
					visualConstraint = new PointLineDistanceVisualConstraint(viewport, linearDim, pointLineDist);
					dimension = linearDim;
				}
				else if (entity1 is Arc arc2 && valueConstraint is AngleConstraint angleConstraint)
				{
					// For an arc angle, the plane and both end positions come from the arc's
					// orientation, and the label defaults to the arc midpoint.
					GetArcOrientation(arc2, out var dimPlane, out Point3D startPos, out Point3D endPos);
					AngularDim angularDim = new AngularDim(dimPlane, startPos, endPos,
						dimPos ?? arc2.MidPoint, TextHeight);
					visualConstraint = new AngleVisualConstraint(viewport, angularDim, angleConstraint);
					dimension = angularDim;
				}
				else if (entity1 is Point point2 && valueConstraint is AngleConstraint angleConstraint2)
				{
					// A three-point angle is measured at entities[1], which becomes the origin of
					// a plane parallel to the sketch plane. The angle runs between entities[0] and
					// entities[2].
					SketchPoint sketchPoint = entities[2] as SketchPoint;
					AngularDim angularDim = new AngularDim(new Plane(((SketchPoint)entities[1]).Position, SketchPlane.AxisX, SketchPlane.AxisY), point2.Position,
						sketchPoint.Position, dimPos ?? Point3D.MidPoint(point2.Position, sketchPoint.Position), TextHeight);
					visualConstraint = new AngleVisualConstraint(viewport, angularDim, angleConstraint2);
					dimension = angularDim;
				}
				else if (entity1 is Line line4 && valueConstraint is AngleConstraint angleConstraint3)
				{
					SketchLine sketchLine = entities[1] as SketchLine;
					Line line5 = Map<Line>(sketchLine);
					if (dimPos == null)
					{
						// The default position keeps only X and Y of the midpoint between the two
						// lines' end points. Because dimPos is then non-null, the positioning step
						// after the branches also runs for this computed default.
						Point2D mid = Point2D.MidPoint(line4.EndPoint, line5.EndPoint);
						dimPos = new Point3D(mid.X, mid.Y);
					}
					AngularDim angularDim = new AngularDim(SketchPlane, line4, line5, dimPos, 
						dimPos, TextHeight);
					visualConstraint = new AngleVisualConstraint(viewport, angularDim, angleConstraint3);
					dimension = angularDim;
				}
				else if (entity1 is Point point3 && valueConstraint is PointsDistanceConstraint pointsDistanceConstraint)
				{
					Point point4 = Map<Point>((SketchPoint)entities[1]);
					CreatePointDimension(point3.Position, point4.Position, out var dimPlane, out var startPos, out var endPos);
					LinearDim linearDim =
						new LinearDim(dimPlane, startPos, endPos,
							dimPos ?? Point3D.MidPoint(startPos, endPos) + GetLabelHeight() * dimPlane.AxisY, TextHeight);
					visualConstraint = new PointsDistanceVisualConstraint(viewport, linearDim, pointsDistanceConstraint);
					dimension = linearDim;
				}
				else if (valueConstraint is EqualConstraint equalConstraint)
				{
					// IsEqualLength chooses between equal-length and equal-radius labels. In both
					// cases the two labels are added to the viewport directly instead of going
					// through the local labels list.
					if (equalConstraint.IsEqualLength())
					{
						EqualLabel equalLabel1 = new EqualLabel(equalConstraint.GetEntities()[0], equalConstraint);
						EqualLabel equalLabel2 = new EqualLabel(equalConstraint.GetEntities()[1], equalConstraint);

						viewport.@Labels.Add(equalLabel1);
						viewport.@Labels.Add(equalLabel2);

						visualConstraint = new EqualVisualConstraint(viewport, new[] { equalLabel1, equalLabel2 },
							equalConstraint);
					}
					else
					{
						EqualRadiusLabel equalRadiusLabel1 =
							new EqualRadiusLabel(equalConstraint.GetEntities()[0], equalConstraint);
						EqualRadiusLabel equalRadiusLabel2 =
							new EqualRadiusLabel(equalConstraint.GetEntities()[1], equalConstraint);

						viewport.@Labels.Add(equalRadiusLabel1);
						viewport.@Labels.Add(equalRadiusLabel2);

						visualConstraint = new EqualVisualConstraint(viewport,
							new[] { equalRadiusLabel1, equalRadiusLabel2 }, equalConstraint);
					}
				}
				else if (valueConstraint is ConcentricCirclesDistanceConstraint cCIrclesDstC)
				{
					Circle circle3 = Map<Circle>(entities[0]);
					Circle circle4 = Map<Circle>(entities[1]);
					// Both entities must map to circles. If either does not, no dimension or
					// visual constraint is made, and the method returns before registering
					// anything.
					if ((circle3 != null) & (circle4 != null))
					{
						CreateCircleDimension(circle3, circle4, out var dimPlane, out Point3D startPos, out Point3D endPos);
						LinearDim linearDim =
							new LinearDim(dimPlane, startPos, endPos,
								dimPos ?? Point3D.MidPoint(startPos, endPos) + GetLabelHeight() * dimPlane.AxisY,
								TextHeight);
						visualConstraint = new ConcentricCirclesDistanceVisualConstraint(viewport, linearDim, cCIrclesDstC);
						dimension = linearDim;
					}
				}
				else if (valueConstraint is MidPointConstraint midPointConstraint)
				{
					// Midpoint, point-at and point-on constraints show a single label attached to
					// the constrained point.
					MidPointLabel midPointLabel =
						new MidPointLabel(midPointConstraint.Point, midPointConstraint);
					viewport.@Labels.Add(midPointLabel);

					visualConstraint = new MidPointVisualConstraint(viewport, new[] { midPointLabel },
						midPointConstraint);
				}
				else if (valueConstraint is PointAtConstraint pAtConstraint)
				{
					PointAtLabel pAtLabel = new PointAtLabel(pAtConstraint.Point, pAtConstraint);
					viewport.@Labels.Add(pAtLabel);

					visualConstraint = new PointAtVisualConstraint(viewport, new[] { pAtLabel }, pAtConstraint);
				}
				else if (valueConstraint is PointOnConstraint pOnConstraint)
				{
					PointOnLabel pOnLabel = new PointOnLabel(pOnConstraint.Point, pOnConstraint);
					viewport.@Labels.Add(pOnLabel);

					visualConstraint = new PointOnVisualConstraint(viewport, new[] { pOnLabel }, pOnConstraint);
				}

				if (dimension != null)
				{
					// The stored position is applied, and SetDimensionPosition is called, only
					// when a position exists. Defaults computed inline in the constructors skip
					// this step.
					if (dimPos != null)
					{
						dimension.DimLinePosition = dimPos;
						SetDimensionPosition(dimension, valueConstraint);
					}

					// The dimension takes its attributes from the sketch entity before it is
					// appended to toList. Adding it to the design is left to whoever owns that
					// list.
					SketchEntity.SetAttributes(SketchEntity, dimension, constraint);
					toList.Add(dimension);
				}
			}
			else if (constraint is PolygonConstraint polyConstraint)
			{
				// From here on, labels are gathered in the local list and reach the viewport only
				// after the visual constraint has been registered.
				labels.Add(new PolygonLabel(constraint.GetEntities()[0], polyConstraint));

				visualConstraint = new PolygonVisualConstraint(viewport, labels.ToArray(), polyConstraint);
			}
			else if (constraint is MirrorConstraint mirConstraint)
			{
				labels.Add(new MirrorLabel(constraint.GetEntities()[0], mirConstraint));
				labels.Add(new MirrorLabel(constraint.GetEntities()[1], mirConstraint));
				labels.Add(new MirrorLabel(constraint.GetEntities()[2], mirConstraint));

				visualConstraint = new MirrorVisualConstraint(viewport, labels.ToArray(), mirConstraint);
			}
			else if (constraint is PointFixedConstraint ptFixConstraint)
			{
				labels.Add(new FixLabel(constraint.GetEntities()[0], ptFixConstraint));

				visualConstraint = new PointFixedVisualConstraint(viewport, labels.ToArray(), ptFixConstraint);
			}
			else if (constraint is CollinearPointsConstraint collPointConstraint)
			{
				labels.Add(new CollinearLabel(collPointConstraint.GetEntities()[0], collPointConstraint));
				labels.Add(new CollinearLabel(collPointConstraint.GetEntities()[1], collPointConstraint));
				labels.Add(new CollinearLabel(collPointConstraint.GetEntities()[2], collPointConstraint));

				visualConstraint = new CollinearPointsVisualConstraint(viewport, labels.ToArray(), collPointConstraint);
			}
			else if (constraint is HVConstraint hvConstraint)
			{
				// HV constraints show a single label, chosen by IsHorizontal.
				if (hvConstraint.IsHorizontal)
				{
					labels.Add(new HorizontalLabel(hvConstraint.GetEntities()[0], hvConstraint));
				}
				else
				{
					labels.Add(new VerticalLabel(hvConstraint.GetEntities()[0], hvConstraint));
				}

				visualConstraint = new HvVisualConstraint(viewport, labels.ToArray(), hvConstraint);
			}
			else if (constraint is CoincidentConstraint coinConstraint)
			{
				labels.Add(new JoinLabel(coinConstraint.GetEntities()[0], coinConstraint));

				visualConstraint = new CoincidentVisualConstraint(viewport, labels.ToArray(), coinConstraint);
			}
			else if (constraint is TangentConstraint tanConstraint)
			{
				labels.Add(new TangentLabel(tanConstraint.GetEntities()[0], tanConstraint));

				visualConstraint = new TangentVisualConstraint(viewport, labels.ToArray(), tanConstraint);
			}
			else if (constraint is CollinearConstraint collConstraint)
			{
				labels.Add(new CollinearLabel(collConstraint.GetEntities()[0], collConstraint));
				labels.Add(new CollinearLabel(collConstraint.GetEntities()[1], collConstraint));

				visualConstraint = new CollinearVisualConstraint(viewport, labels.ToArray(), collConstraint);
			}
			else if (constraint is ParallelConstraint parConstraint)
			{
				labels.Add(new ParallelLabel(constraint.GetEntities()[0], parConstraint));
				labels.Add(new ParallelLabel(constraint.GetEntities()[1], parConstraint));

				visualConstraint = new ParallelLinesVisualConstraint(viewport, labels.ToArray(), parConstraint);
			}
			else if (constraint is PerpendicularConstraint perpConstraint)
			{
				labels.Add(new PerpendicularLabel(constraint.GetEntities()[0], perpConstraint));
				labels.Add(new PerpendicularLabel(constraint.GetEntities()[1], perpConstraint));

				visualConstraint = new PerpendicularVisualConstraint(viewport, labels.ToArray(), perpConstraint);
			}

			// if not implemented...
			if (visualConstraint == null)
				return;

			// Registration comes before the local labels are added. Value-constraint labels were
			// already added inside their branches, so the list is empty for them.
			constraintVisualMap.Add(constraint, visualConstraint);

			if (labels.Count > 0)
				viewport.@Labels.AddRange(labels);
		}

		public Point AddPoint(Point2D point)
		{
			// The point is first added to the sketch model, and the display Point is then created
			// in the design's entity collection.
			return CreatePoint(this.SketchEntity.Sketch.AddPoint(point), this.design.Entities);
		}

		public Curve[] AddSketchSplineFromCurveEntity(Curve curve)
		{
			// Passing true means consecutive segments receive join and tangent constraints.
			return AddSketchSplines(curve, true);
		}

		private Curve[] AddSketchSplines(Curve curveEntity, bool visibility)
		{
			// When decomposition yields a single segment, the original curve replaces it, so that
			// segment is the caller's own object.
			Curve[] decomposZeroParssed = curveEntity.Decompose();

			if (decomposZeroParssed.Length == 1)
				decomposZeroParssed[0] = curveEntity;

			int length = decomposZeroParssed.Length;

			SketchSpline lastsplineSeg = null;
			for (int i = 0; i < length; i++)
			{
				// Degree 1 is raised by 2 and degree 2 by 1, so both become cubic with four
				// control points. That is why ControlPoints[3] is read as a segment's end below;
				// degrees of 3 or more are left unchanged.
				if (decomposZeroParssed[i].Degree == 1)
				{
					decomposZeroParssed[i].DegreeElevate(2);
				}
				else if (decomposZeroParssed[i].Degree == 2)
				{
					decomposZeroParssed[i].DegreeElevate(1);
				}

				List<Point2D> pntList = new List<Point2D>();
				foreach (var item in decomposZeroParssed[i].ControlPoints)
				{
					// Control points are converted to Euclidean coordinates and projected onto the
					// sketch plane before the spline is built.
					pntList.Add(SketchPlane.Project(item.Euclid));
				}

				SketchSpline splineSeg = SketchEntity.Sketch.AddSpline(pntList);
				// Linking the sketch spline to its segment is what lets GetSketchCurve find it
				// again when the loop is closed.
				AddCurveToEntities(splineSeg, decomposZeroParssed[i]);

				// The end of the previous segment is joined to the start of this one, and their
				// tangents are tied. Both steps are skipped when visibility is false.
				if (lastsplineSeg != null && visibility)
				{
					CreateJoinOrPointOnConstraint(lastsplineSeg.ControlPoints[3], splineSeg.ControlPoints[0]);
					CreateTangentConstraint(decomposZeroParssed[i - 1], decomposZeroParssed[i]);
				}

				lastsplineSeg = splineSeg;
			}

			// For closed input the last end is joined to the first start. The extra tangent
			// constraint is added only for more than two segments.
			if (curveEntity.IsClosed && visibility)
			{
				var firstsplinee = GetSketchCurve(decomposZeroParssed[0]) as SketchSpline;

				CreateJoinOrPointOnConstraint(lastsplineSeg.ControlPoints.Last(), firstsplinee.ControlPoints[0]);

				if (decomposZeroParssed.Length > 2)
					CreateTangentConstraint(decomposZeroParssed[0], decomposZeroParssed.Last());
			}

			// The returned segments are the decomposed curves after in-place degree elevation.
			return decomposZeroParssed;
		}

		// Creates local interpolation spline between 2 points that starts and end tangent to the line between the points.
			// Since the line could be at any angle we need to check and find a vector that is in the sketch plane.
		private Curve InterpolateTangentCurve(Point3D p1, Point3D p2)
		{
			// The tangent at p2 is the sketch normal crossed with p1→p2, which lies in the sketch
			// plane. With p1=(0,0,0), p2=(2,0,0) and AxisZ=(0,0,1), axis is (2,0,0) and tangentVec
			// is (0,2,0). The interpolation visits p1, p2 and p1 again, leaving along axis and
			// arriving along -axis, which makes a closed loop.
			Vector3D axis = (p2 - p1).AsVector;
			Vector3D tangentVec = Vector3D.Cross(SketchPlane.AxisZ, axis);

			List<PointTangent> intpoints = new List<PointTangent>
			{
				new PointTangent(p1.X, p1.Y, p1.Z, axis.X, axis.Y, axis.Z),
				new PointTangent(p2.X, p2.Y, p2.Z, tangentVec.X, tangentVec.Y, tangentVec.Z),
				new PointTangent(p1.X, p1.Y, p1.Z, -axis.X, -axis.Y, -axis.Z)
			};

			return Curve.LocalInterpolation(intpoints);
		}

		public Curve[] AddSpline(IList<Point2D> points)
		{
			Curve[] cubicSpline;
			// Equal first and last points mark the input as closed.
			bool checkIfCubicCurve = points[0] == points.Last();

			// A closed input of exactly three points, A, B and A, becomes the tangent loop through
			// A and B. Any other input is cubic-spline interpolated through all points and then
			// decomposed.
			if (checkIfCubicCurve && points.Count == 3)
				cubicSpline = InterpolateTangentCurve(SketchPlane.PointAt(points[0]), SketchPlane.PointAt(points[1])).Decompose();
			else
				cubicSpline = Curve.CubicSplineInterpolation(points.Select(p => ToPoint3D(p)).ToList(), false).Decompose();

			SketchSpline lastsplineSeg = null;
			for (int i = 0; i < cubicSpline.Length; i++)
			{
				SketchSpline splineSeg = SketchEntity.Sketch.AddSpline(cubicSpline[i].ControlPoints.Select(p => ToPoint2D(p)).ToArray());

				AddCurveToEntities(splineSeg, cubicSpline[i]);

				SketchPoint[] controlPts = splineSeg.Vertices.ToArray();
				// Construction lines join control points pairwise, which for four vertices means
				// 0–1 and 2–3. Each end is joined to its control point and each line is linked to
				// its segment.
				for (int j = 0; j < controlPts.Length - 1; j += 2)
				{
					var normalLine = AddLine(controlPts[j].PlanePosition, controlPts[j + 1].PlanePosition);
					CreateJoinConstraint(StartPoint(normalLine), GetEntity(controlPts[j]));
					CreateJoinConstraint(EndPoint(normalLine), GetEntity(controlPts[j + 1]));
					SetConstruction(normalLine, true);
					LinkEntities(normalLine, cubicSpline[i]);
				}

				if (lastsplineSeg != null)
				{
					// Consecutive segments are joined end to start and made tangent, the same way
					// AddSketchSplines chains them.
					CreateJoinOrPointOnConstraint(lastsplineSeg.ControlPoints[3], splineSeg.ControlPoints[0]);
					CreateTangentConstraint(cubicSpline[i], cubicSpline[i - 1]);
				}

				lastsplineSeg = splineSeg;
			}

			if (checkIfCubicCurve) // Merge The end point with the first Point.
			{
				// The closing join uses ControlPoints[3] as the last segment's end. A tangent
				// between first and last is added only when there are more than two segments.
				var firstsplinee = GetSketchCurve(cubicSpline[0]) as SketchSpline;

				CreateJoinOrPointOnConstraint(lastsplineSeg.ControlPoints[3], firstsplinee.ControlPoints[0]);
				if (cubicSpline.Length > 2)
					CreateTangentConstraint(cubicSpline[0], cubicSpline.Last());
			}

			return cubicSpline.ToArray();
		}

		public Ellipse AddEllipse(Point2D center, double radiusX, double radiusY)
		{
			// The ellipse lies on the sketch's own plane, and the same instance passed to the
			// overload is returned to the caller.
			Ellipse ellipseEnt = new Ellipse(SketchEntity.Sketch.SketchPlane,
				center, radiusX, radiusY);
			AddEllipse(ellipseEnt);
			return ellipseEnt;
		}
		#endregion
	}
}
