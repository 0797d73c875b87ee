/*
 * Adds entities and compound shapes to the sketch, pairing each solver-side sketch object with a
 * displayed Entity through AddCurveToEntities. Single entities are projected onto SketchPlane and
 * created through SketchEntity.Sketch, and that result is then registered. Slots, rectangles and
 * circular slots work the other way: the sketch builds the pieces, each piece is wrapped in an
 * Entity built from plane positions, and then RefreshConstraintsFor runs on the whole set. Chamfer
 * and fillet compute a connecting curve, copy the trimmed endpoints back into the sketch, and then
 * join and constrain the new curve to both source curves. CreateConstraintFromPair rebuilds a
 * stored constraint on entities that have just been added, looking them up by index.
 */
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.EntityList;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot.Control
{
    public sealed partial class SketchManager : ISketchManager
    {
        #region Add

        /// <summary>
        /// kvp.Key is the template constraint and kvp.Value lists indices into addedEntities, in
        /// the argument order the matching Create method expects. For example, for MirrorConstraint
        /// the indices are {a, b, axis}, and the third must point at a Line. Each cast uses 'as',
        /// so an entity of the wrong type arrives as null rather than throwing here. A constraint
        /// type that matches no branch is skipped without error.
        /// </summary>
        private void CreateConstraintFromPair(KeyValuePair<Constraint, int[]> kvp, DataForCopyAndPaste entityData, Entity[] addedEntities)
        {
            #region Add Constraint

            var constraint = kvp.Key;
            var entitiesIndexArray = kvp.Value;

            // The is-tests run top to bottom and the first match wins, so a type deriving from one
            // tested earlier would be handled by the earlier branch; keep more specific types
            // above their bases when adding branches.
            if (constraint is PolygonConstraint)
            {
                // A polygon constraint takes any number of lines, one per stored index, in the
                // stored order.
                var lines = new Line[entitiesIndexArray.Length];

                for (var j = 0; j < entitiesIndexArray.Length; j++)
                {
                    var entityIndex = entitiesIndexArray[j];
                    // An index that points at a non-Line leaves a null slot in the array passed
                    // on.
                    lines[j] = addedEntities[entityIndex] as Line;
                }
                CreatePolygonConstraint(lines);
            }
            else if (constraint is MidPointConstraint)
                CreateMidPointConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]]);
            else if (constraint is ConcentricCirclesDistanceConstraint concentricCirclesConstraint)
                CreateConcentricDistanceConstraint(addedEntities[entitiesIndexArray[0]] as Circle, addedEntities[entitiesIndexArray[1]] as Circle,
                    concentricCirclesConstraint.Reference, null);
            else if (constraint is CollinearConstraint)
                CreateCollinearConstraint(addedEntities[entitiesIndexArray[0]] as Line, addedEntities[entitiesIndexArray[1]] as Line);
            else if (constraint is CollinearPointsConstraint)
                CreateCollinearPointsConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Point, addedEntities[entitiesIndexArray[2]] as Point);
            else if (constraint is PointAtConstraint pointAtConstraint)
                CreatePointAtConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]], pointAtConstraint.GetValue());
            else if (constraint is TangentConstraint)
                CreateTangentConstraint(addedEntities[entitiesIndexArray[0]], addedEntities[entitiesIndexArray[1]]);
            else if (constraint is PerpendicularConstraint)
                CreatePerpendicularConstraint(addedEntities[entitiesIndexArray[0]] as Line, addedEntities[entitiesIndexArray[1]] as Line);
            else if (constraint is ParallelConstraint)
                CreateParallelLinesConstraint(addedEntities[entitiesIndexArray[0]] as Line, addedEntities[entitiesIndexArray[1]] as Line);
            else if (constraint is PointOnConstraint)
                CreatePointOnConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]]);
            else if (constraint is AngleConstraint angleConstraint)
            {
                // With one index the angle belongs to a single Arc, its own angle. With two
                // indices it is the angle between two lines.
                if (entitiesIndexArray.Length == 1)
                {
                    var arc = addedEntities[entitiesIndexArray[0]] as Arc;

                    CreateAngleConstraint(arc, angleConstraint.GetValue(), angleConstraint.Reference, null);
                }
                else
                {
                    var line1 = addedEntities[entitiesIndexArray[0]] as Line;
                    var line2 = addedEntities[entitiesIndexArray[1]] as Line;

                    // The stored dimension position is projected onto the current SketchPlane
                    // before it is reused, so the dimension label stays in the sketch plane.
                    CreateAngleConstraint(line1, line2, SketchPlane.Project(angleConstraint.DimPos), angleConstraint.GetValue(), angleConstraint.Reference, null);
                }
            }
            else if (constraint is CoincidentConstraint)
                CreateJoinConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]]);
            else if (constraint is DiameterConstraint diameterConstraint)
                CreateDiameterConstraint(addedEntities[entitiesIndexArray[0]] as Circle, -1, diameterConstraint.Reference, null);
            else if (constraint is RadiusConstraint radiusConstraint)
                CreateDiameterConstraint(addedEntities[entitiesIndexArray[0]] as Arc, radiusConstraint.GetValue(), radiusConstraint.Reference, null);
            else if (constraint is PointFixedConstraint)
                CreatePointFixedConstraint(addedEntities[entitiesIndexArray[0]] as Point);
            else if (constraint is LengthConstraint lengthConstraint)
                CreateLengthConstraint(addedEntities[entitiesIndexArray[0]] as Line, lengthConstraint.GetValue(), lengthConstraint.Reference, null);
            else if (constraint is LinesDistanceConstraint linesDistanceConstraint)
                CreateLinesDistanceConstraint(addedEntities[entitiesIndexArray[0]] as Line, addedEntities[entitiesIndexArray[1]] as Line,
                    linesDistanceConstraint.GetValue(), linesDistanceConstraint.Reference, null);
            else if (constraint is PointLineDistanceConstraint pointLineDistanceConstraint)
                CreatePointLineDistanceConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Line,
                    pointLineDistanceConstraint.GetValue(), pointLineDistanceConstraint.Reference, null);
            else if (constraint is HorizontalPointsDistanceConstraint horizontalPointsDistanceConstraint)
                CreateHorizontalPointsDistanceConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Point,
                    horizontalPointsDistanceConstraint.GetValue(), horizontalPointsDistanceConstraint.Reference, null);
            else if (constraint is VerticalPointsDistanceConstraint verticalPointsDistanceConstraint)
                CreateVerticalPointsDistanceConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Point,
                    verticalPointsDistanceConstraint.GetValue(), verticalPointsDistanceConstraint.Reference, null);
            else if (constraint is PointsDistanceConstraint pointsDistanceConstraint)
                CreateAlignedPointsDistanceConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Point,
                    pointsDistanceConstraint.GetValue(), pointsDistanceConstraint.Reference, null);
            else if (constraint is EqualConstraint equalConstraint)
                CreateEqualConstraint(addedEntities[entitiesIndexArray[0]], addedEntities[entitiesIndexArray[1]], !equalConstraint.IsEqualLength());
            else if (constraint is HVConstraint horizontalConstraint)
            {
                // IsHorizontal chooses between horizontal and vertical. One index means a single
                // Line and two mean a pair of Points, while any other count creates nothing.
                if (horizontalConstraint.IsHorizontal)
                {
                    // One index constrains a line; two indices align two points horizontally.
                    if (entitiesIndexArray.Length == 1)
                        CreateHorizontalConstraint(addedEntities[entitiesIndexArray[0]] as Line);
                    else if (entitiesIndexArray.Length == 2)
                        CreateHorizontalConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Point);
                }
                else
                {
                    // Same index-count rule as the horizontal branch, applied vertically.
                    if (entitiesIndexArray.Length == 1)
                        CreateVerticalConstraint(addedEntities[entitiesIndexArray[0]] as Line);
                    else if (entitiesIndexArray.Length == 2)
                        CreateVerticalConstraint(addedEntities[entitiesIndexArray[0]] as Point, addedEntities[entitiesIndexArray[1]] as Point);
                }
            }
            else if (constraint is MirrorConstraint)
                CreateMirrorConstraint(addedEntities[entitiesIndexArray[0]], addedEntities[entitiesIndexArray[1]],
                    addedEntities[entitiesIndexArray[2]] as Line);

            #endregion
        }

        /// <summary>
        /// Adds an entity to the sketch. Note that all the entities are always projected on the sketch plane. To add all entities of an <see cref="Entity[]" /> at once see <see cref="AddEntities(Entity[], ICollection{Constraint})"/>.
        /// </summary>
        /// <param name="ent">Entity to add.</param>
        /// <remarks>
        /// The sketch manager currently supports the following entities:
        /// - <see cref="Line"/>
        /// - <see cref="Point"/>
        /// - <see cref="Arc"/>
        /// - <see cref="Circle"/>
        /// - <see cref="Curve"/>  (added as a <see cref="SketchSpline"/>)
        /// - <see cref="Ellipse"/>
        /// </remarks>
        public void AddEntity(Entity ent)
        {
            // The pattern cases are tried in order, so a derived type must stay above its base.
            // Entity types not listed fall through and are ignored without error or return value,
            // so a caller cannot tell whether the entity was added.
            switch (ent)
            {
                case Line:
                    AddLine((Line)ent);
                    break;
                case Point:
                    AddPoint((Point)ent);
                    break;
                case Arc:
                    AddArc((Arc)ent);
                    break;
                case Circle:
                    AddCircle((Circle)ent);
                    break;
                case Curve:
                    AddSketchSplineFromCurveEntity((Curve)ent);
                    break;
                case Ellipse:
                    AddEllipse((Ellipse)ent);
                    break;
            }
        }

        /// <summary>
        /// Does the reverse of AddPoint: it starts from an existing sketch point, maps its 2D
        /// PlanePosition to 3D through SketchPlane.PointAt, and registers the pair so the new Point
        /// follows that sketch point.
        /// </summary>
        internal Point ToEntityPoint(SketchPoint sketchPt)
        {
            var point = new Point(SketchPlane.PointAt(sketchPt.PlanePosition));
            AddCurveToEntities(sketchPt, point);
            return point;
        }

        /// <summary>
        /// Adds a <see cref="Point" /> to the sketch.
        /// </summary>
        /// <param name="point"><see cref="Point"/> to add.</param>
        public void AddPoint(Point point)
        {
            // AddPoint3D receives the 3D position, and the sketch handles placing it on its plane;
            // the returned sketch point is then paired with the caller's Point instance.
            var sketchPt = SketchEntity.Sketch.AddPoint3D(point.Position);
            AddCurveToEntities(sketchPt, point);
        }

        /// <summary>
        /// Adds an <see cref="EllipticalArc" /> to the sketch along with 4 on curve <see cref="Point"/>.
        /// </summary>
        /// <param name="ellipticalArc">Curve to add.</param>
        public Point[] AddEllipticalArc(EllipticalArc ellipticalArc)
        {
            // The ellipse's own X and Y axes are projected so the sketch copy keeps its rotation
            // within the sketch plane, not just its center and radii.
            var axisProj1 = SketchPlane.Project(ellipticalArc.Plane.AxisX);
            var axisProj2 = SketchPlane.Project(ellipticalArc.Plane.AxisY);

            var sketchEllipticalArc = SketchEntity.Sketch.AddEllipticalArc(SketchPlane.Project(ellipticalArc.Center),
                SketchPlane.Project(ellipticalArc.StartPoint), SketchPlane.Project(ellipticalArc.EndPoint),
                ellipticalArc.RadiusX, ellipticalArc.RadiusY,
                axisProj1, axisProj2);

            // The elliptical arc is paired before the helper points are created, so that the
            // CreatePointAtConstraint calls below can find it.
            AddCurveToEntities(sketchEllipticalArc, ellipticalArc);

            // A full Ellipse with the same plane and radii is built only to read its parameter
            // domain length; the four helper points are spaced along that length.
            var ellipse = new Ellipse(ellipticalArc.Plane, ellipticalArc.RadiusX, ellipticalArc.RadiusY);
            var points = new List<Point>();
            // Because 0.25 is exact in binary, i takes exactly 0, 0.25, 0.5 and 0.75, so the loop
            // runs four times. For example, with a domain length of 2π the parameters are 0, π/2,
            // π and 3π/2.
            for (var i = 0.0; i < 1.0; i += 0.25)
            {
                var point = new Point(ellipticalArc.PointAt(i * ellipse.Domain.Length));
                AddPoint(point);
                points.Add(point);
                // Each point is added as its own free sketch point first and then pinned to the
                // arc at fraction i, so the solver keeps it on the curve when the arc changes.
                CreatePointAtConstraint(point, ellipticalArc, i);
            }
            return points.ToArray();
        }

        /// <summary>
        /// Adds an <see cref="Arc" /> to the sketch.
        /// </summary>
        /// <param name="arc">Arc to add.</param>
        public void AddArc(Arc arc)
        {
            // Only center, start and end are passed, so the arc's direction on the sketch comes
            // from the order of its endpoints. This is why AddFillet swaps them when the arc's
            // plane faces away from the sketch.
            var sketchArc = SketchEntity.Sketch.AddArc(SketchPlane.Project(arc.Center),
                SketchPlane.Project(arc.StartPoint), SketchPlane.Project(arc.EndPoint));
            AddCurveToEntities(sketchArc, arc);
        }

        /// <summary>
        /// Adds a slot to the sketch.
        /// </summary>
        /// <param name="x">x center position of the slot on the sketch plane.</param>
        /// <param name="y">y center position of the slot on the sketch plane.</param>
        /// <param name="length">Lenght of the slot.</param>
        /// <param name="radius">Radius of the slot.</param>
        /// <param name="angle">Angle of the slot.</param>
        public Entity[] AddSlot(double x, double y, double length, double radius, double angle = 0)
        {
            // The sketch creates the slot geometry itself. Each returned piece gets a matching
            // entity built from its 2D plane positions, so both stay in the same place. A piece
            // that is neither arc nor line throws, and any pieces handled before it stay
            // registered.
            var sketchs = SketchEntity.Sketch.AddSlot(x, y, length, radius, angle);
            foreach (var sketch in sketchs)
            {
                if (sketch is SketchArc sketchArc)
                {
                    var arc = new Arc(SketchPlane, sketchArc.Center.PlanePosition,
                        sketchArc.StartPoint.PlanePosition, sketchArc.EndPoint.PlanePosition);
                    AddCurveToEntities(sketchArc, arc);
                }
                else if (sketch is SketchLine sketchLine)
                {
                    var line = new Line(SketchPlane, sketchLine.StartPoint.PlanePosition, sketchLine.EndPoint.PlanePosition);
                    AddCurveToEntities(sketchLine, line);
                }
                else
                    throw new EyeshotException(ResourceStrings.GetString(984984820));
            }
            // Called once, after every piece has been paired with its entity, and handed the whole
            // set of pieces.
            RefreshConstraintsFor(sketchs);
            // GetEntity looks up the entity registered above for each sketch piece, so the
            // returned array follows the sketch's piece order.
            return sketchs.Select(GetEntity).ToArray();
        }

        /// <summary>
        /// Adds a rectangle to the sketch.
        /// </summary>
        /// <param name="x">x center position of the rectangle on the sketch plane.</param>
        /// <param name="y">y center position of the rectangle on the sketch plane.</param>
        /// <param name="width">Width of the rectangle.</param>
        /// <param name="height">Height of the rectangle.</param>
        /// <param name="angle">Angle of the rectangle.</param>
        /// <param name="lengthConstraints">If true, length constraints are applied.</param>
        public Entity[] AddRectangle(double x, double y, double width, double height, double angle = 0, bool lengthConstraints = true)
        {
            // lengthConstraints is forwarded to the sketch. Only SketchLine pieces get an entity
            // in the loop below; other piece kinds are passed over.
            var sketchs = SketchEntity.Sketch.AddRectangle(x, y, width, height, angle, false, lengthConstraints);

            foreach (var sketch in sketchs)
            {
                if (sketch is SketchLine sketchLine)
                {
                    var line = new Line(SketchPlane, sketchLine.StartPoint.PlanePosition, sketchLine.EndPoint.PlanePosition);
                    AddCurveToEntities(sketchLine, line);
                }
            }
            RefreshConstraintsFor(sketchs);
            return sketchs.Select(GetEntity).ToArray();
        }

        /// <summary>
        /// Adds a circular slot to the sketch.
        /// </summary>
        /// <param name="x">x center position of the slot on the sketch plane.</param>
        /// <param name="y">y center position of the slot on the sketch plane.</param>
        /// <param name="startAngle">Start angle of the slot.</param>
        /// <param name="deltaAngle">Delta angle of the slot.</param>
        /// <param name="radius">Radius of the circular slot.</param>
        /// <param name="slotRadius">Radius of the slot.</param>
        public Arc[] AddCircularSlot(double x, double y, double startAngle, double deltaAngle, double radius, double slotRadius)
        {
            // The sketch builds the arcs of the circular slot. Each arc is mirrored into an Arc
            // entity on SketchPlane using the same center, start and end plane positions.
            var sketchArcs = SketchEntity.Sketch.AddCircularSlot(x, y, startAngle, deltaAngle, radius, slotRadius);
            foreach (var sketchArc in sketchArcs)
            {
                var arc = new Arc(SketchPlane, sketchArc.Center.PlanePosition,
                    sketchArc.StartPoint.PlanePosition, sketchArc.EndPoint.PlanePosition);
                AddCurveToEntities(sketchArc, arc);
            }
            RefreshConstraintsFor(sketchArcs);
            // Map<Arc> returns the paired entities typed as Arc, in the same order as the sketch
            // arcs.
            return sketchArcs.Select(Map<Arc>).ToArray();
        }

        /// <summary>
        /// adds a chamfer between two curves.
        /// </summary>
        /// <param name="c1">First curve to chamfer with.</param>
        /// <param name="c2">Second curve to chamfer with.</param>
        /// <param name="flip1">If true it will flip the chamfer direction on the first curve.</param>
        /// <param name="flip2">If true it will flip the chamfer direction on the second curve.</param>
        /// <param name="distance">Distance of the chamfer.</param>
        public void AddChamfer(ICurve c1, ICurve c2, bool flip1, bool flip2, double distance)
        {
            // The intersection check runs before the sketch lookup. So two curves that do not
            // intersect throw, even when neither belongs to the sketch; curves that do intersect
            // but are not in the sketch just return.
            var intPoints = Utility.Intersection(c1, c2);
            if (intPoints.Length < 1)
                throw new EyeshotException(ResourceStrings.GetString(984984719));

            var sketchCurve1 = GetSketchCurve(c1 as Entity);
            var sketchCurve2 = GetSketchCurve(c2 as Entity);

            // Returns silently when either curve was never added to this sketch, leaving nothing
            // changed.
            if (sketchCurve1 == null || sketchCurve2 == null)
                return;

            // The two flags tell Chamfer whether each curve is an Arc or a Line. A null result
            // line throws before any sketch state is touched.
            Curve.Chamfer(c1, c2, distance, flip1, flip2, c1 is Arc or Line, c2 is Arc or Line, out var line);
            if (line == null)
                throw new EyeshotException(ResourceStrings.GetString(984984744));

            // Copies each curve's current endpoints into its sketch points, so the sketch matches
            // the entity geometry once Chamfer has run.
            SyncSketchEndpoints(c1);
            SyncSketchEndpoints(c2);
            AddLine(line);
            var sketchLine = GetSketchCurve(line) as SketchLine;

            c1.ClosestPointTo(line.StartPoint, out var par1);
            c2.ClosestPointTo(line.StartPoint, out var par2);
            // first is true when c1 lies closer to the chamfer's start than c2 does, so the start
            // joins c1 and the end joins c2. For example, distances 0.0 and 2.5 give first = true.
            // On a tie c2 takes the start.
            var first = c1.PointAt(par1).DistanceTo(line.StartPoint) < c2.PointAt(par2).DistanceTo(line.StartPoint);
            AttachChamferCurve(c1, sketchCurve1, line, sketchLine, first);
            AttachChamferCurve(c2, sketchCurve2, line, sketchLine, !first);

            // Only the first intersection is used. It becomes a construction point that the last
            // two constraints keep on both curves, with an aligned distance to each chamfer
            // endpoint.
            var point = AddPoint((Point2D)intPoints[0]);
            CreateAlignedPointsDistanceConstraint(point, StartPoint(line), -1, false, null);
            CreateAlignedPointsDistanceConstraint(point, EndPoint(line), -1, false, null);
            CreatePointOnConstraint(point, c1 as Entity);
            CreatePointOnConstraint(point, c2 as Entity);
        }

        /// <summary>
        /// Picks the chamfer end to attach: the start when alignFirst, else the end. If the curve
        /// has endpoints, the nearer one follows the chamfer. For example, start 0.1 away and end
        /// 4.0 away selects StartPoint, and a tie selects EndPoint. That point's old point and
        /// line-endpoint constraints are removed before the new join, so it is no longer tied to
        /// what it met before. A curve without endpoints instead receives the chamfer end through
        /// CreateJoinOrPointOnConstraint.
        /// </summary>
        private void AttachChamferCurve(ICurve c, SketchCurve sketchCurve, Line line, SketchLine sketchLine, bool alignFirst)
        {
            (Point3D, SketchPoint) start = alignFirst ? (line.StartPoint, sketchLine.StartPoint) : (line.EndPoint, sketchLine.EndPoint);

            if (sketchCurve is ISketchCurve sketchJoint)
            {
                var pt2Follow = c.StartPoint.DistanceTo(start.Item1) < c.EndPoint.DistanceTo(start.Item1) ? sketchJoint.StartPoint : sketchJoint.EndPoint;
                DeletePointConstraints(pt2Follow);
                DeleteLineEndpointConstraints(pt2Follow);
                CreateJoinOrPointOnConstraint(pt2Follow, start.Item2);
            }
            else
                CreateJoinOrPointOnConstraint(start.Item2, sketchCurve);
        }

        /// <summary>
        /// adds a fillet between two curves.
        /// </summary>
        /// <param name="c1">First curve to fillet with.</param>
        /// <param name="c2">Second curve to fillet with.</param>
        /// <param name="flip1">If true it will flip the fillet direction on the first curve.</param>
        /// <param name="flip2">If true it will flip the fillet direction on the second curve.</param>
        /// <param name="radius">Radius of the fillet.</param>
        public void AddFillet(ICurve c1, ICurve c2, bool flip1, bool flip2, double radius)
        {
            // Follows the same steps as AddChamfer: throw when there is no intersection, return
            // quietly for curves outside the sketch, and throw when Fillet yields no arc.
            var intPoints = Utility.Intersection(c1, c2);
            if (intPoints.Length < 1)
                throw new EyeshotException(ResourceStrings.GetString(984984719));

            var sketchCurve1 = GetSketchCurve(c1 as Entity);
            var sketchCurve2 = GetSketchCurve(c2 as Entity);

            if (sketchCurve1 == null || sketchCurve2 == null)
                return;

            Curve.Fillet(c1, c2, radius, flip1, flip2, c1 is Arc or Line, c2 is Arc or Line, out var arc);
            if (arc == null)
                throw new EyeshotException(ResourceStrings.GetString(984984900));

            SyncSketchEndpoints(c1);
            SyncSketchEndpoints(c2);

            // When the fillet arc's normal points opposite the sketch normal (within a 0.01
            // tolerance), the arc is rebuilt on SketchPlane with start and end swapped. It then
            // covers the same points but runs the other way round relative to the sketch plane, as
            // AddArc expects.
            if (Vector3D.AreOpposite(arc.Plane.AxisZ, SketchPlane.AxisZ, 0.01))
                arc = new Arc(SketchPlane, SketchPlane.Project(arc.Center), SketchPlane.Project(arc.EndPoint), SketchPlane.Project(arc.StartPoint));

            AddArc(arc);
            // The sketch arc is fetched after AddArc, because AddArc creates it and returns
            // nothing.
            var sketchArc = GetSketchCurve(arc) as SketchArc;

            c1.ClosestPointTo(arc.StartPoint, out var par1);
            c2.ClosestPointTo(arc.StartPoint, out var par2);
            // As in AddChamfer, whichever curve is closer to the fillet's start gets that end, and
            // the other curve gets the fillet's end.
            var first = c1.PointAt(par1).DistanceTo(arc.StartPoint) < c2.PointAt(par2).DistanceTo(arc.StartPoint);
            AttachFilletCurve(c1, sketchCurve1, arc, sketchArc, first);
            AttachFilletCurve(c2, sketchCurve2, arc, sketchArc, !first);

            // Tangency is added only after both ends are joined, so the solver starts from an arc
            // already attached to both curves.
            CreateTangentConstraint(c1 as Entity, arc);
            CreateTangentConstraint(c2 as Entity, arc);
        }

        /// <summary>
        /// Does nothing for curves that are not in the sketch or whose sketch form has no
        /// endpoints. Otherwise it overwrites both sketch endpoint positions with the entity's
        /// current ones.
        /// </summary>
        private void SyncSketchEndpoints(ICurve c)
        {
            var sketchCurve = GetSketchCurve(c as Entity) as ISketchCurve;
            if (sketchCurve == null)
                return;

            sketchCurve.StartPoint.Position = c.StartPoint;
            sketchCurve.EndPoint.Position = c.EndPoint;
        }

        /// <summary>
        /// Same attachment rule as AttachChamferCurve, with the fillet arc's start or end as the
        /// joining point. The curve endpoint nearer to it drops its old constraints and is joined
        /// to it.
        /// </summary>
        private void AttachFilletCurve(ICurve c, SketchCurve sketchCurve, Arc arc, SketchArc sketchArc, bool alignFirst)
        {
            (Point3D, SketchPoint) start = alignFirst ? (arc.StartPoint, sketchArc.StartPoint) : (arc.EndPoint, sketchArc.EndPoint);

            if (sketchCurve is ISketchCurve sketchJoint)
            {
                var pt2Follow = c.StartPoint.DistanceTo(start.Item1) < c.EndPoint.DistanceTo(start.Item1) ? sketchJoint.StartPoint : sketchJoint.EndPoint;
                DeletePointConstraints(pt2Follow);
                DeleteLineEndpointConstraints(pt2Follow);
                CreateJoinOrPointOnConstraint(pt2Follow, start.Item2);
            }
            else
                CreateJoinOrPointOnConstraint(start.Item2, sketchCurve);
        }

        /// <summary>
        /// Puts the constraint's runtime type into a format string taken from ResourceStrings.
        /// </summary>
        private string DescribeConstraintType(VisualConstraint constr)
        {
            return string.Format(ResourceStrings.GetString(984984929), constr.GetType());
        }

        /// <summary>
        /// The plane is cloned, so Flip never changes the caller's arc. When the arc's vertices run
        /// clockwise, the plane is flipped and the endpoints swapped, so the outputs describe the
        /// same arc traversed the opposite way. Otherwise the arc's own plane, start and end are
        /// returned unchanged.
        /// </summary>
        private void GetArcOrientation(Arc arc, out Plane arcPlane, out Point3D arcStartPt, out Point3D arcEndPt)
        {
            arcPlane = (Plane)arc.Plane.Clone();
            arcStartPt = arc.StartPoint;
            arcEndPt = arc.EndPoint;

            if (Utility.IsOrientedClockwise(arc.Vertices))
            {
                arcPlane.Flip();
                arcStartPt = arc.EndPoint;
                arcEndPt = arc.StartPoint;
            }
        }

        #endregion
    }
}
