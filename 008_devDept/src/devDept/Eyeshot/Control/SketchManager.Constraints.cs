/*
 * Keeps the constraint solver's sketch and the on-screen constraint display in step. Each Create
 * method maps the given drawn entities to solver curves and adds a constraint to
 * SketchEntity.Sketch. It then builds either stacked labels, added to viewport.Labels, or a
 * dimension entity, added to design.Entities, and wraps them in a visual constraint. That pair is
 * recorded in constraintVisualMap, and the delete methods use this map to find a solver
 * constraint's visual, destroy it and drop the pair. RemoveEntityAndDependents uses
 * sketch_curve_dictionary, which pairs solver curves with drawn entities, to remove an entity
 * together with its vertices and linked entities, while ResetSketchState clears both maps and the
 * history together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace devDept.Eyeshot.Control
{
    public sealed partial class SketchManager : ISketchManager
    {
        #region Methods

        /// <summary>
        /// Removes a drawn entity together with everything tied to it through its solver curve.
        /// Returns false, doing nothing, when the entity has no solver curve in sketch_curve_dictionary.
        /// </summary>
        private bool RemoveEntityAndDependents(Entity entity, bool allowDeleteLinkedEntity)
        {
            // The dictionary is searched by its second side, the drawn entity, to reach the solver
            // curve; an entity never registered there leaves everything untouched.
            if (sketch_curve_dictionary.TryGetBySecond(entity, out var value))
            {
                // A point that belongs to a curve, such as a line end, is not removed on its own:
                // the parent curve's entity is deleted instead, and that call's result is
                // returned.
                if (value is SketchPoint { ParentCurve: not null } sketchPoint)
                    return DeleteEntity(GetEntity(sketchPoint.ParentCurve));
                // For an ellipse, points held on it through point-at constraints are deleted too,
                // but only when linked deletion is allowed.
                if (allowDeleteLinkedEntity && value is SketchEllipse)
                {
                    foreach (Constraint constraint in value.Constraints)
                    {
                        if (constraint is PointAtConstraint pointAtConstraint)
                            DeleteEntity(GetEntity(pointAtConstraint.Point));
                    }
                }
                // For any curve other than a point, its vertex entities go through
                // RemoveSketchEntity, while the linked entities below go through DeleteEntity.
                if (!(value is SketchPoint) & allowDeleteLinkedEntity)
                {
                    foreach (SketchPoint vertex in value.Vertices)
                        RemoveSketchEntity(GetEntity(vertex));
                }
                // Linked entities are deleted before the entity itself is removed from the sketch.
                foreach (Entity entity2 in GetLinkedEntities(entity))
                {
                    DeleteEntity(entity2);
                }
                RemoveSketchEntity(entity);
                // The deletion event is raised before the solver curve is destroyed, so handlers
                // get the curve in its state before Destroy.
                RaiseSketchCurveDeleted(SketchEntity, value);
                value.Destroy();
                return true;
            }
            return false;
        }
        #region Constraints

        /// <summary>
        /// Removes the visual of each constraint held by the curve itself; constraints held only by
        /// its vertices are not touched here.
        /// </summary>
        private void DeleteCurveConstraints(SketchCurve sketchCurve)
        {
            foreach (Constraint constraint in sketchCurve.Constraints)
                DeleteVisualConstraintFor(constraint);
        }

        /// <summary>
        /// Looks up the visual registered for a solver constraint and passes it to
        /// DeleteConstraint(VisualConstraint).
        /// </summary>
        private void DeleteVisualConstraintFor(Constraint constraint)
        {
            DeleteConstraint(constraintVisualMap.GetByFirst(constraint));
        }

        /// <summary>
        /// Deletes a SketchManager constraint
        /// </summary>
        /// <param name="constraint"></param>
        public void DeleteConstraint(VisualConstraint constraint)
        {
            // A null visual is ignored, so callers can pass a lookup result straight in.
            if (constraint == null) return;

            // The visual is destroyed first, then its pair is dropped from constraintVisualMap, so
            // the solver constraint no longer resolves to it.
            constraint.Destroy();
            constraintVisualMap.RemoveBySecond(constraint);
        }

        /// <summary>
        /// Deletes the SketchManager's constraint related to the specified entity
        /// </summary>
        /// <param name="entity"></param>
        public void DeleteConstraint(Entity entity)
        {
            // GetConstraint resolves the entity to its visual; when it yields null, nothing
            // happens.
            var constraint = GetConstraint(entity);
            if (constraint != null)
                DeleteConstraint(constraint);
        }

        /// <summary>
        /// Acts only when the point is an end of a SketchLine, and then removes the visuals of the
        /// line's coincident and point-on constraints. The matches are copied into a list first, so
        /// the deletions do not run while the line's constraint collection is being enumerated.
        /// </summary>
        private void DeleteLineEndpointConstraints(SketchPoint sketchPoint)
        {
            if (sketchPoint.ParentCurve is SketchLine sketchLine)
                sketchLine.Constraints.Where(constraint => constraint is CoincidentConstraint or PointOnConstraint).ToList().ForEach(DeleteVisualConstraintFor);
        }

        /// <summary>
        /// Uses the same filter as DeleteLineEndpointConstraints, but applies it to the constraints
        /// held by the point itself.
        /// </summary>
        private void DeletePointConstraints(SketchPoint sketchPoint)
        {
            sketchPoint.Constraints.Where(constraint => constraint is CoincidentConstraint or PointOnConstraint)
                .ToList().ForEach(DeleteVisualConstraintFor);
        }
        #endregion

        /// <summary>
        /// Both maps are cleared together so no entity-to-curve or constraint-to-visual pair
        /// outlives the other, and history is cleared with them.
        /// </summary>
        private void ResetSketchState()
        {
            sketch_curve_dictionary.Clear();
            constraintVisualMap.Clear();
            ClearHistory();
        }

        /// <summary>
        /// Builds visuals in two passes: first for constraints held by the curves, then for those
        /// held by their vertices. Distinct keeps a constraint shared by two of the curves, such as
        /// one tying two lines, from being visualized twice within a pass.
        /// </summary>
        private void RefreshConstraintsFor<T>(T[] scs) where T : SketchCurve
        {
            foreach (Constraint constraint in scs.SelectMany(sc => sc.Constraints).Distinct())
                CreateVisualConstraint(constraint, design.Entities);
            foreach (Constraint constraint in scs.SelectMany(sc => sc.Vertices).SelectMany(v => v.Constraints).Distinct())
                CreateVisualConstraint(constraint, design.Entities);
        }
        #region Dimension

        public LengthVisualConstraint CreateLengthConstraint(Line line, double value = -1.0, bool reference = false, Point2D dimLinePos = null)
        {
            // A negative value, the default -1, calls the AddConstraintLength overload that takes
            // no value; zero or more is passed on as the length.
            var lengthConstraint = value >= 0.0 ? SketchEntity.Sketch.AddConstraintLength(GetSketchCurve(line), value) : SketchEntity.Sketch.AddConstraintLength(GetSketchCurve(line));
            lengthConstraint.Reference = reference;
            UtilityEx.GetDimensionPlaneFromSketchLine(SketchPlane, line, out var axisEqPlane1);
            // With no dimLinePos, the dimension line sits one label height off the line's midpoint
            // along the dimension plane's Y axis. Otherwise the given 2D point is mapped onto the
            // sketch plane.
            var p1 = dimLinePos == null ? line.MidPoint + GetLabelHeight() * axisEqPlane1.AxisY : SketchPlane.PointAt(dimLinePos);
            var dim = new LinearDim(axisEqPlane1, line.StartPoint, line.EndPoint, p1, TextHeight) { WidthFactor = DimensionsWidthFactor };
            var visualConstraint = new LengthVisualConstraint(viewport, dim, lengthConstraint);
            SketchEntity.SetAttributes(SketchEntity, dim, lengthConstraint);
            design.Entities.Add(dim);
            constraintVisualMap.Add(lengthConstraint, visualConstraint);
            return visualConstraint;
        }

        /// <summary>
        /// Arc is tested first because an arc is also a Circle: arcs get a radius constraint and
        /// full circles a diameter constraint, both held as RadiusConstraint. value follows the
        /// CreateLengthConstraint rule, so a negative value means none is passed.
        /// </summary>
        public DiameterVisualConstraint CreateDiameterConstraint(Circle circle, double value = -1.0, bool reference = false, Point2D dimLinePos = null)
        {
            RadiusConstraint diameterConstraint = null;
            if (circle is Arc)
                diameterConstraint = value >= 0.0 ? SketchEntity.Sketch.AddConstraintRadius(GetSketchCurve(circle), value) : SketchEntity.Sketch.AddConstraintRadius(GetSketchCurve(circle));
            else
                diameterConstraint = value >= 0.0 ? SketchEntity.Sketch.AddConstraintDiameter(GetSketchCurve(circle), value) : SketchEntity.Sketch.AddConstraintDiameter(GetSketchCurve(circle));
            // If the solver gives back no constraint, nothing is drawn or registered and null is
            // returned.
            if (diameterConstraint == null)
                return null;

            diameterConstraint.Reference = reference;
            Dimension dim3 = null;
            if (circle is Arc arc)
            {
                // An arc's radial dimension defaults to the arc's midpoint.
                var radialDim = new RadialDim(arc, dimLinePos == null ? arc.MidPoint : SketchPlane.PointAt(dimLinePos), TextHeight) { WidthFactor = 0.9 };
                radialDim.WidthFactor = DimensionsWidthFactor;
                SketchEntity.SetAttributes(SketchEntity, radialDim, diameterConstraint);
                design.Entities.Add(radialDim);
                dim3 = radialDim;
            }
            else
            {
                // A full circle's diametric dimension defaults to the point at angle π/4, which is
                // 45 degrees around from the angle-zero point.
                var linearDim = new DiametricDim(circle, dimLinePos == null ? circle.PointAt(Math.PI / 4) : SketchPlane.PointAt(dimLinePos), TextHeight) { WidthFactor = 0.9 };
                linearDim.WidthFactor = DimensionsWidthFactor;
                SketchEntity.SetAttributes(SketchEntity, linearDim, diameterConstraint);
                design.Entities.Add(linearDim);
                dim3 = linearDim;
            }
            DiameterVisualConstraint visualConstraint = new DiameterVisualConstraint(viewport, dim3, diameterConstraint);
            constraintVisualMap.Add(diameterConstraint, visualConstraint);
            return visualConstraint;
        }

        #endregion Dimension
        #region Coincident

        /// <summary>
        /// p must map to a SketchPoint; otherwise the as cast yields null for pnt.
        /// </summary>
        public VisualConstraint CreateJoinConstraint(Point p, Entity ent)
        {
            var pnt = GetSketchCurve(p) as SketchPoint;
            var sc = GetSketchCurve(ent);
            return CreateJoinOrPointOnConstraint(pnt, sc);
        }

        /// <summary>
        /// A point target gives a join constraint and any other curve gives a point-on constraint.
        /// Either way only one label is made, and it is attached to sp1.
        /// </summary>
        private VisualConstraint CreateJoinOrPointOnConstraint(SketchPoint sp1, SketchCurve sp2)
        {
            if (sp2 is SketchPoint sp3)
            {
                var coincidentConstraint = SketchEntity.Sketch.AddConstraintJoin(sp1, sp3);
                var joinLabel = new JoinLabel(sp1, coincidentConstraint);
                var visualConstraint = new CoincidentVisualConstraint(viewport, new StackedLabel[1] { joinLabel }, coincidentConstraint);
                constraintVisualMap.Add(coincidentConstraint, visualConstraint);
                viewport.Labels.Add(joinLabel);
                return visualConstraint;
            }

            var pointOnConstraint = SketchEntity.Sketch.AddConstraintPointOn(sp1, sp2);
            var label = new PointOnLabel(sp1, pointOnConstraint);
            PointOnVisualConstraint item = new PointOnVisualConstraint(viewport, new StackedLabel[1] { label }, pointOnConstraint);
            constraintVisualMap.Add(pointOnConstraint, item);
            viewport.Labels.Add(label);
            return item;
        }
        #endregion
        #region PointFixed

        /// <summary>
        /// The direct cast throws InvalidCastException when p1 maps to a curve other than a
        /// SketchPoint. FixToOrigin returns the fix constraint through its out parameter, and that
        /// constraint is then labelled and registered like the others.
        /// </summary>
        public PointFixedVisualConstraint CreatePointFixedConstraint(Point p1)
        {
            ((SketchPoint)GetSketchCurve(p1)).FixToOrigin(out var fix);
            FixLabel label = new FixLabel(GetSketchCurve(p1), fix);
            PointFixedVisualConstraint visualConstraint = new PointFixedVisualConstraint(viewport, new StackedLabel[1] { label }, fix);
            viewport.Labels.Add(label);
            constraintVisualMap.Add(fix, visualConstraint);
            return visualConstraint;
        }
        #endregion

        #region Horizontal / Vertical /Collinear Constraint

        /// <summary>
        /// The line form puts a single label on the line, while the point form below puts one label
        /// on each point.
        /// </summary>
        public HvVisualConstraint CreateHorizontalConstraint(Line l1)
        {
            var hvConstraint = SketchEntity.Sketch.AddConstraintHorizontal(GetSketchCurve(l1) as SketchLine);

            var label = new HorizontalLabel(GetSketchCurve(l1), hvConstraint);

            var visualConstraint = new HvVisualConstraint(viewport, new StackedLabel[] { label }, hvConstraint);

            constraintVisualMap.Add(hvConstraint, visualConstraint);
            viewport.Labels.Add(label);
            return visualConstraint;
        }

        /// <summary>
        /// Both points share one constraint but each gets its own label, and both labels go into
        /// the one visual.
        /// </summary>
        public HvVisualConstraint CreateHorizontalConstraint(Point p1, Point p2)
        {
            var hvConstraint = SketchEntity.Sketch.AddConstraintHorizontal(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint);

            var label1 = new HorizontalLabel(GetSketchCurve(p1), hvConstraint);
            viewport.Labels.Add(label1);
            var label2 = new HorizontalLabel(GetSketchCurve(p2), hvConstraint);
            viewport.Labels.Add(label2);

            HvVisualConstraint visualConstraint = new HvVisualConstraint(viewport, new StackedLabel[] { label1, label2 }, hvConstraint);

            constraintVisualMap.Add(hvConstraint, visualConstraint);
            return visualConstraint;
        }

        /// <summary>
        /// Vertical counterpart of the two-point horizontal form, with a VerticalLabel on each
        /// point.
        /// </summary>
        public HvVisualConstraint CreateVerticalConstraint(Point p1, Point p2)
        {
            var hvConstraint = SketchEntity.Sketch.AddConstraintVertical(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint);

            var label1 = new VerticalLabel(GetSketchCurve(p1), hvConstraint);
            viewport.Labels.Add(label1);
            var label2 = new VerticalLabel(GetSketchCurve(p2), hvConstraint);
            viewport.Labels.Add(label2);

            HvVisualConstraint visualConstraint = new HvVisualConstraint(viewport, new StackedLabel[] { label1, label2 }, hvConstraint);

            constraintVisualMap.Add(hvConstraint, visualConstraint);
            return visualConstraint;
        }

        /// <summary>
        /// The line form puts a single vertical label on the line.
        /// </summary>
        public HvVisualConstraint CreateVerticalConstraint(Line l1)
        {
            var hvConstraint = SketchEntity.Sketch.AddConstraintVertical(GetSketchCurve(l1) as SketchLine);

            var label = new VerticalLabel(GetSketchCurve(l1), hvConstraint);

            var visualConstraint = new HvVisualConstraint(viewport, new StackedLabel[] { label }, hvConstraint);

            constraintVisualMap.Add(hvConstraint, visualConstraint);
            viewport.Labels.Add(label);
            return visualConstraint;
        }

        /// <summary>
        /// Each line gets a ParallelLabel for the same constraint, and both labels are added to the
        /// viewport before the visual is built.
        /// </summary>
        public ParallelLinesVisualConstraint CreateParallelLinesConstraint(Line l1, Line l2)
        {
            var parallelConstraint = SketchEntity.Sketch.AddConstraintParallel(GetSketchCurve(l1), GetSketchCurve(l2));

            var label1 = new ParallelLabel(GetSketchCurve(l1), parallelConstraint);
            var label2 = new ParallelLabel(GetSketchCurve(l2), parallelConstraint);
            viewport.Labels.Add(label1);
            viewport.Labels.Add(label2);

            var visualConstraint = new ParallelLinesVisualConstraint(viewport, new StackedLabel[] { label1, label2 }, parallelConstraint);

            constraintVisualMap.Add(parallelConstraint, visualConstraint);
            return visualConstraint;
        }

        /// <summary>
        /// Same pattern as the parallel form: one constraint, with a label on each line.
        /// </summary>
        public PerpendicularVisualConstraint CreatePerpendicularConstraint(Line l1, Line l2)
        {
            var perpendicularConstraint = SketchEntity.Sketch.AddConstraintPerpendicular(GetSketchCurve(l1), GetSketchCurve(l2));

            var label1 = new PerpendicularLabel(GetSketchCurve(l1), perpendicularConstraint);
            var label2 = new PerpendicularLabel(GetSketchCurve(l2), perpendicularConstraint);
            viewport.Labels.Add(label1);
            viewport.Labels.Add(label2);

            var visualConstraint = new PerpendicularVisualConstraint(viewport, new StackedLabel[] { label1, label2 }, perpendicularConstraint);
            constraintVisualMap.Add(perpendicularConstraint, visualConstraint);

            return visualConstraint;
        }

        /// <summary>
        /// With eqRadius set, both entities must be Circles, which includes arcs; otherwise nothing
        /// is added and null is returned. Without eqRadius, an equal-length constraint is added for
        /// the two curves.
        /// </summary>
        public EqualVisualConstraint CreateEqualConstraint(Entity e1, Entity e2, bool eqRadius = false)
        {
            EqualConstraint equalConstraint = null;
            EqualVisualConstraint visualConstraint = null;

            if (eqRadius)
            {
                if (e1 is Circle && e2 is Circle)
                {
                    equalConstraint = SketchEntity.Sketch.AddConstraintEqualRadius(Map<SketchCircle>(e1), Map<SketchCircle>(e2));

                    var label1 = new EqualRadiusLabel(GetSketchCurve(e1), equalConstraint);
                    var label2 = new EqualRadiusLabel(GetSketchCurve(e2), equalConstraint);
                    viewport.Labels.Add(label1);
                    viewport.Labels.Add(label2);

                    visualConstraint = new EqualVisualConstraint(viewport, new StackedLabel[2] { label1, label2 }, equalConstraint);

                    constraintVisualMap.Add(equalConstraint, visualConstraint);
                }
            }
            else
            {
                equalConstraint = SketchEntity.Sketch.AddConstraintEqualLength(Map<SketchCurve>(e1), Map<SketchCurve>(e2));

                var label1 = new EqualLabel(GetSketchCurve(e1), equalConstraint);
                var label2 = new EqualLabel(GetSketchCurve(e2), equalConstraint);
                viewport.Labels.Add(label1);
                viewport.Labels.Add(label2);

                visualConstraint = new EqualVisualConstraint(viewport, new StackedLabel[2] { label1, label2 }, equalConstraint);

                constraintVisualMap.Add(equalConstraint, visualConstraint);
            }

            return visualConstraint;
        }

        /// <summary>
        /// Each of the three points gets its own label. The as casts give null for any entity that
        /// does not map to a SketchPoint.
        /// </summary>
        public CollinearPointsVisualConstraint CreateCollinearPointsConstraint(Point p1, Point p2, Point p3)
        {
            var collinearConstraint = SketchEntity.Sketch.AddConstraintCollinear(GetSketchCurve(p1) as SketchPoint, GetSketchCurve(p2) as SketchPoint, GetSketchCurve(p3) as SketchPoint);

            var label1 = new CollinearLabel(GetSketchCurve(p1), collinearConstraint);
            var label2 = new CollinearLabel(GetSketchCurve(p2), collinearConstraint);
            var label3 = new CollinearLabel(GetSketchCurve(p3), collinearConstraint);
            viewport.Labels.Add(label1);
            viewport.Labels.Add(label2);
            viewport.Labels.Add(label3);

            var visualConstraint = new CollinearPointsVisualConstraint(viewport, new StackedLabel[] { label1, label2, label3 }, collinearConstraint);
            constraintVisualMap.Add(collinearConstraint, visualConstraint);

            return visualConstraint;
        }

        /// <summary>
        /// Only e1 gets a tangent label; e2 carries none, so the visual holds a single label.
        /// </summary>
        public TangentVisualConstraint CreateTangentConstraint(Entity e1, Entity e2)
        {
            var tangentConstraint = SketchEntity.Sketch.AddConstraintTangent(GetSketchCurve(e1), GetSketchCurve(e2));

            var labels = new List<StackedLabel>();
            var label1 = new TangentLabel(GetSketchCurve(e1), tangentConstraint);
            labels.Add(label1);

            var visualConstraint = new TangentVisualConstraint(viewport, labels.ToArray(), tangentConstraint);

            constraintVisualMap.Add(tangentConstraint, visualConstraint);
            viewport.Labels.AddRange(labels);

            return visualConstraint;
        }

        /// <summary>
        /// Lines that do not map to a SketchLine leave null in target. AddConstraintPolygon returns
        /// no constraint object, only a center point through its out parameter, so
        /// RefreshConstraintsFor builds the visuals by scanning the lines and their vertices.
        /// </summary>
        private void CreatePolygonConstraint(Line[] lines)
        {
            var target = new SketchLine[lines.Length];

            for (var index = 0; index < lines.Length; index++)
            {
                target[index] = GetSketchCurve(lines[index]) as SketchLine;
            }

            SketchEntity.Sketch.AddConstraintPolygon(target, out var centerPoint);
            ToEntityPoint(centerPoint);
            RefreshConstraintsFor(target);
        }

        /// <summary>
        /// Two-line form, unlike the three-point collinear form, with a label on each line.
        /// </summary>
        public CollinearVisualConstraint CreateCollinearConstraint(Line l1, Line l2)
        {
            var collinearConstraint = SketchEntity.Sketch.AddConstraintCollinear(GetSketchCurve(l1), GetSketchCurve(l2));

            var labels = new List<StackedLabel>();
            var label1 = new CollinearLabel(GetSketchCurve(l1), collinearConstraint);
            var label2 = new CollinearLabel(GetSketchCurve(l2), collinearConstraint);
            labels.Add(label1);
            labels.Add(label2);


            var visualConstraint = new CollinearVisualConstraint(viewport, labels.ToArray(), collinearConstraint);

            constraintVisualMap.Add(collinearConstraint, visualConstraint);
            viewport.Labels.AddRange(labels);
            return visualConstraint;
        }

        /// <summary>
        /// The mirror axis also gets a label, so three labels share the one constraint.
        /// </summary>
        public MirrorVisualConstraint CreateMirrorConstraint(Entity e1, Entity e2, Line axis)
        {
            var mirrorConstraint = SketchEntity.Sketch.AddMirrorConstraint(GetSketchCurve(e1), GetSketchCurve(e2), GetSketchCurve(axis) as SketchLine);

            var label1 = new MirrorLabel(GetSketchCurve(e1), mirrorConstraint);
            var label2 = new MirrorLabel(GetSketchCurve(e2), mirrorConstraint);
            var label3 = new MirrorLabel(GetSketchCurve(axis), mirrorConstraint);
            viewport.Labels.Add(label1);
            viewport.Labels.Add(label2);
            viewport.Labels.Add(label3);

            var visualConstraint = new MirrorVisualConstraint(viewport, new StackedLabel[] { label1, label2, label3 }, mirrorConstraint);

            constraintVisualMap.Add(mirrorConstraint, visualConstraint);
            return visualConstraint;
        }
        #endregion

        #endregion Methods
    }
}
