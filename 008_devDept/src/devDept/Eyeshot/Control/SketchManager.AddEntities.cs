/*
 * Adds curves to an editable constraint sketch and splits or shortens sketch curves during
 * trimming, keeping each display entity paired with its solver curve. AddPolygon and AddEntities
 * bring new geometry in. The SketchLine, SketchArc, SketchEllipticalArc and SketchSpline overloads
 * build a solver curve from a mix of existing SketchPoints, which stay shared, and projected 3D
 * points, which get new point entities. The Trim methods remove the parameter interval
 * [startPointDomainLow, endPointDomainHigh] from a curve in one of three modes: emit new pieces
 * into extrudedEntities, rewrite the solver sketch and its constraints, or edit the plain entity
 * in place. JoinPointToCurve and ReapplyConstraints carry existing constraints over to the trimmed
 * pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Control
{
    public sealed partial class SketchManager : ISketchManager
    {
        /// <summary>
        /// Asks the sketch for the polygon's solver curves and center point, then builds a Line
        /// entity from each SketchLine's plane positions and registers the pair. firstPolygonVertex
        /// is the start point of curve 0, and stays null if curve 0 is not a SketchLine. The
        /// returned array follows the solver's curve order, mapped back through GetEntity.
        /// </summary>
        public Entity[] AddPolygon(Geometry.Point2D center, double radius, int numOfVertices, out Point polygonCenter, out Point firstPolygonVertex, double angle = 0)
        {
            Geometry.ConstraintSolver.SketchPoint centerSketchPoint;
            Geometry.ConstraintSolver.SketchCurve[] polygonSketchCurves = this.SketchEntity.Sketch.AddPolygon(center, numOfVertices, radius, angle, out centerSketchPoint);
            firstPolygonVertex = null;
            for (int i = 0; i < polygonSketchCurves.Length; i++)
            {
                Geometry.ConstraintSolver.SketchLine line = polygonSketchCurves[i] as Geometry.ConstraintSolver.SketchLine;
                if (line != null)
                {
                    Line ln = new Line(this.SketchPlane, line.StartPoint.PlanePosition, line.EndPoint.PlanePosition);
                    this.AddCurveToEntities(line, ln);
                    if (i == 0)
                        firstPolygonVertex = this.StartPoint(ln);
                }
            }
            polygonCenter = this.ToEntityPoint(centerSketchPoint);
            // Runs after every curve is paired with an entity, so the polygon's constraints can be
            // shown on those entities.
            this.RefreshConstraintsFor(polygonSketchCurves);
            return polygonSketchCurves.Select(this.GetEntity).ToArray();
        }

        public void AddEntities(IList<Entity> entities, bool fix = true)
        {
            // Outside edit mode the call does nothing, even for a non-empty list.
            if (!this.Editing)
                return;
            foreach (Entity en in entities)
            {
                // Only curves lying in the XY plane within TOL6 are taken. Entities of any other
                // kind, and curves off that plane, are silently skipped.
                if (en is ICurve curve && curve.IsInPlane(Geometry.Plane.XY, Geometry.Utility.TOL6))
                {
                    // Composite curves are exploded and handled recursively. The recursion always
                    // passes true for fix, whatever the caller gave.
                    if (en is CompositeCurve compo)
                        AddEntities(compo.Explode(), true);
                    else
                        this.ProjectCurveOnSketch(curve, fix);
                }
                else if (en is Region region && Geometry.Vector3D.AreParallel(region.Plane.AxisZ, Geometry.Vector3D.AxisZ))
                    this.AddEntities(region.ContourList.Cast<Entity>().ToList(), fix);
            }
            return;
        }

        /// <summary>
        /// Builds a new solver elliptical arc on the given ellipse from two projected 3D points. It
        /// creates point entities for both new end points and binds the arc to oldEllipticalArc,
        /// which is returned unchanged as a reference.
        /// </summary>
        EllipticalArc SketchEllipticalArc(EllipticalArc oldEllipticalArc, Geometry.ConstraintSolver.SketchEllipse sEllipse, Geometry.Point3D startPoint, Geometry.Point3D endPoint)
        {
            Geometry.ConstraintSolver.SketchEllipticalArc arc = this.SketchEntity.Sketch.AddEllipticalArc(sEllipse, this.SketchPlane.Project(startPoint), this.SketchPlane.Project(endPoint));
            this.CreatePoint(arc.StartPoint, this.design.Entities);
            this.CreatePoint(arc.EndPoint, this.design.Entities);
            this.AddSketchEntity(arc, oldEllipticalArc, this.design.Entities);
            return oldEllipticalArc;
        }

        /// <summary>
        /// Reuses an existing SketchPoint as the arc's start. Only the end point is new, so it is
        /// the only one that gets a point entity; the start stays shared with whatever curve
        /// already owns it.
        /// </summary>
        void SketchEllipticalArc(EllipticalArc oldEllipticalArc, Geometry.ConstraintSolver.SketchEllipse sEllipse, Geometry.ConstraintSolver.SketchPoint startPoint, Geometry.Point3D endPoint)
        {
            Geometry.ConstraintSolver.SketchEllipticalArc arc = this.SketchEntity.Sketch.AddEllipticalArc(sEllipse, startPoint, this.SketchPlane.Project(endPoint));
            this.CreatePoint(arc.EndPoint, this.design.Entities);
            this.AddSketchEntity(arc, oldEllipticalArc, this.design.Entities);
        }

        /// <summary>
        /// Projects the two 3D positions and reuses the given SketchPoint. It creates point
        /// entities for arc.StartPoint and arc.Center, but none for arc.EndPoint.
        /// </summary>
        void SketchEllipticalArc(EllipticalArc oldEllipticalArc, Geometry.ConstraintSolver.SketchEllipse sEllipse, Geometry.Point3D startPoint, Geometry.Point3D endPoint, Geometry.ConstraintSolver.SketchPoint centerPoint)
        {
            Geometry.ConstraintSolver.SketchEllipticalArc arc = this.SketchEntity.Sketch.AddEllipticalArc(sEllipse, this.SketchPlane.Project(startPoint), this.SketchPlane.Project(endPoint), centerPoint);
            this.CreatePoint(arc.StartPoint, this.design.Entities);
            this.CreatePoint(arc.Center, this.design.Entities);
            this.AddSketchEntity(arc, oldEllipticalArc, this.design.Entities);
        }

        /// <summary>
        /// Builds a circular arc around an existing solver center point, so the arc and the source
        /// curve share one center. It creates point entities for both projected end points.
        /// </summary>
        Arc SketchArc(Arc oldArc, Geometry.ConstraintSolver.SketchPoint centerPoint, Geometry.Point3D startPoint, Geometry.Point3D endPoint)
        {
            Geometry.ConstraintSolver.SketchArc arc = this.SketchEntity.Sketch.AddArc(centerPoint, this.SketchPlane.Project(startPoint), this.SketchPlane.Project(endPoint));
            this.CreatePoint(arc.StartPoint, this.design.Entities);
            this.CreatePoint(arc.EndPoint, this.design.Entities);
            this.AddSketchEntity(arc, oldArc, this.design.Entities);
            return oldArc;
        }

        /// <summary>
        /// Center and start are existing SketchPoints; only the projected end point gets a new
        /// point entity.
        /// </summary>
        void SketchArc(Arc oldArc, Geometry.ConstraintSolver.SketchPoint centerPoint, Geometry.ConstraintSolver.SketchPoint startPoint, Geometry.Point3D endPoint)
        {
            Geometry.ConstraintSolver.SketchArc arc = this.SketchEntity.Sketch.AddArc(centerPoint, startPoint, this.SketchPlane.Project(endPoint));
            this.CreatePoint(arc.EndPoint, this.design.Entities);
            this.AddSketchEntity(arc, oldArc, this.design.Entities);
        }

        /// <summary>
        /// Center is an existing SketchPoint, and the two 3D positions are projected. Point
        /// entities are made for the new start and for arc.Center.
        /// </summary>
        void SketchArc(Arc oldArc, Geometry.Point3D startPoint, Geometry.Point3D endPoint, Geometry.ConstraintSolver.SketchPoint centerPoint)
        {
            Geometry.ConstraintSolver.SketchArc arc = this.SketchEntity.Sketch.AddArc(this.SketchPlane.Project(startPoint), this.SketchPlane.Project(endPoint), centerPoint);
            this.CreatePoint(arc.StartPoint, this.design.Entities);
            this.CreatePoint(arc.Center, this.design.Entities);
            this.AddSketchEntity(arc, oldArc, this.design.Entities);
        }

        /// <summary>
        /// Builds a solver spline from c and creates point entities for all control points except
        /// one. A closed spline skips index 0 and an open one skips the last index. For example,
        /// with 5 control points, closed makes entities for indices 1 to 4 and open makes them for
        /// 0 to 3.
        /// </summary>
        void SketchSpline(Curve c, Geometry.ConstraintSolver.SketchPoint startPoint, bool isClosed)
        {
            Geometry.ConstraintSolver.SketchSpline spline = this.SketchEntity.Sketch.AddSpline(c, startPoint, isClosed);
            if (isClosed)
            {
                for (int i = 1; i < spline.ControlPoints.Length; i++)
                    this.CreatePoint(spline.ControlPoints[i], this.design.Entities);
            }
            else
            {
                for (int i = 0; i < spline.ControlPoints.Length - 1; i++)
                    this.CreatePoint(spline.ControlPoints[i], this.design.Entities);
            }
            this.AddSketchEntity(spline, c, this.design.Entities);
        }

        /// <summary>
        /// The start is an existing SketchPoint and the end is projected from 3D. Only the end
        /// point gets a new point entity.
        /// </summary>
        void SketchLine(Line a, Geometry.ConstraintSolver.SketchPoint startPoint, Geometry.Point3D endPoint)
        {
            Geometry.ConstraintSolver.SketchLine sl = this.SketchEntity.Sketch.AddLine(startPoint, this.SketchPlane.Project(endPoint));
            this.CreatePoint(sl.EndPoint, this.design.Entities);
            this.AddSketchEntity(sl, a, this.design.Entities);
        }

        /// <summary>
        /// Mirror of the previous overload: the end is an existing SketchPoint, and only the
        /// projected start gets a new point entity.
        /// </summary>
        void SketchLine(Line a, Geometry.Point3D startPoint, Geometry.ConstraintSolver.SketchPoint endPoint)
        {
            Geometry.ConstraintSolver.SketchLine sl = this.SketchEntity.Sketch.AddLine(this.SketchPlane.Project(startPoint), endPoint);
            this.CreatePoint(sl.StartPoint, this.design.Entities);
            this.AddSketchEntity(sl, a, this.design.Entities);
        }

        /// <summary>
        /// Removes [startPointDomainLow, endPointDomainHigh] from an elliptical arc. If the
        /// interval touches Low, only the tail from PointAt(endPointDomainHigh) survives; if it
        /// touches High, only the head up to PointAt(startPointDomainLow) survives; otherwise the
        /// arc splits in two. Returns false when the interval covers the whole domain within 1e-12.
        /// modifyCurve only emits new arcs into extrudedEntities and leaves a untouched.
        /// </summary>
        bool TrimEllipticalArc(EllipticalArc a, double startPointDomainLow, double endPointDomainHigh, Entity beforeArcFixer, Entity afterArcFixer, bool modifyCurve, bool isSketchEntity, List<Entity> addedEntities, List<Entity> extrudedEntities)
        {
            bool arcDomainIsEmpty = Geometry.Utility.Compare(1e-12, startPointDomainLow, a.Domain.Low) == 0;
            bool arcDomainIsFull = Geometry.Utility.Compare(1e-12, endPointDomainHigh, a.Domain.High) == 0;
            if (arcDomainIsEmpty && arcDomainIsFull)
                return false;

            Geometry.ConstraintSolver.SketchEllipticalArc sketchElltFromAssociatedItem = null;

            // Looks up the solver curve paired with this entity. It stays null if there is no
            // pairing.
            this.sketch_curve_dictionary.TryGetBySecond(a, out Geometry.ConstraintSolver.SketchCurve sketchCurve);

            if (isSketchEntity)
            {
                //Entity does not has sketchItem info since it was added with eyeshot api
                if (sketchCurve == null)
                    return false;

                sketchElltFromAssociatedItem = sketchCurve as Geometry.ConstraintSolver.SketchEllipticalArc;
            }

            // One-sided trim. The solver end point is moved onto the cut rather than creating a
            // new curve, so constraints on the far end are kept.
            if (arcDomainIsEmpty || arcDomainIsFull)
            {
                if (arcDomainIsEmpty)
                {
                    if (modifyCurve)
                    {
                        extrudedEntities.Add(new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.PointAt(endPointDomainHigh), a.EndPoint, false));
                        return true;
                    }
                    else if (isSketchEntity)
                    {
                        // Moves the solver start onto the cut and drops its curve constraints.
                        // JoinPointToCurve then tries to reuse an existing point-on constraint at
                        // that spot. If none is found, the new start is attached to afterArcFixer
                        // instead.
                        sketchElltFromAssociatedItem.StartPoint.SetPosition(a.PointAt(endPointDomainHigh));
                        this.DeleteCurveConstraints(sketchElltFromAssociatedItem.StartPoint);
                        //update attach constraints
                        if (!this.JoinPointToCurve(sketchElltFromAssociatedItem.StartPoint, sketchElltFromAssociatedItem, a.PointAt(endPointDomainHigh)))
                            this.CreatePointOnConstraint(this.StartPoint(a), afterArcFixer);
                    }
                    else
                    {
                        // The temporary arc exists only to compute the new parameter range. Only
                        // that domain is copied into a.
                        var clonedEntity = new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.PointAt(endPointDomainHigh), a.EndPoint, false);
                        a.SetDomain(clonedEntity.Domain.t0, clonedEntity.Domain.t1);
                    }
                }
                else
                {
                    if (modifyCurve)
                    {
                        extrudedEntities.Add(new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.StartPoint, a.PointAt(startPointDomainLow), false));
                        return true;
                    }
                    else if (isSketchEntity)
                    {
                        // Same steps as the start-side case, but on the solver end point, with
                        // beforeArcFixer as the fallback attachment.
                        sketchElltFromAssociatedItem.EndPoint.SetPosition(a.PointAt(startPointDomainLow));
                        this.DeleteCurveConstraints(sketchElltFromAssociatedItem.EndPoint);
                        //update attach constraints
                        if (!this.JoinPointToCurve(sketchElltFromAssociatedItem.EndPoint, sketchElltFromAssociatedItem, a.PointAt(startPointDomainLow)))
                            this.CreatePointOnConstraint(this.EndPoint(a), beforeArcFixer);
                    }
                    else
                    {
                        var clonedEntity = new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.StartPoint, a.PointAt(startPointDomainLow), false);
                        a.SetDomain(clonedEntity.Domain.t0, clonedEntity.Domain.t1);
                    }
                }

                // Removes the visual of every length constraint on the solver curve, since the
                // arc's length has just changed.
                if (isSketchEntity)
                {
                    foreach (var r in sketchCurve.Constraints)
                    {
                        if (r is Geometry.ConstraintSolver.LengthConstraint lc)
                            this.DeleteVisualConstraintFor(lc);
                    }
                }


            }
            else
            {
                // Middle cut: arc1 keeps Start..PointAt(startPointDomainLow) and arc2 keeps
                // PointAt(endPointDomainHigh)..End. Both lie on the same plane, center and radii.
                // For example, a domain [0, 3] cut at [1, 2] leaves [0, 1] and [2, 3].
                var arc1 = new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.StartPoint, a.PointAt(startPointDomainLow), false);
                var arc2 = new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.PointAt(endPointDomainHigh), a.EndPoint, false);
                if (modifyCurve)
                {
                    extrudedEntities.Add(arc1);
                    extrudedEntities.Add(arc2);
                    return true;
                }
                else
                {
                    if (isSketchEntity)
                    {
                        // arc1 reuses the original solver start point, so anything joined there
                        // stays joined. Its solver curve is read back through GetSketchCurve so
                        // that its end point can be constrained.
                        this.SketchEllipticalArc(arc1, sketchElltFromAssociatedItem, sketchElltFromAssociatedItem.StartPoint, arc1.EndPoint);
                        Geometry.ConstraintSolver.SketchEllipticalArc firstArc = (this.GetSketchCurve(arc1) as Geometry.ConstraintSolver.SketchEllipticalArc);

                        // arc2 reuses the original solver end point as the SketchPoint argument of
                        // the three-point overload. That overload also creates new point entities
                        // for the arc's start and center.
                        this.SketchEllipticalArc(arc2, sketchElltFromAssociatedItem, arc2.Center, arc2.StartPoint, sketchElltFromAssociatedItem.EndPoint);
                        Geometry.ConstraintSolver.SketchEllipticalArc secondArc = (this.GetSketchCurve(arc2) as Geometry.ConstraintSolver.SketchEllipticalArc);

                        if (beforeArcFixer != null)
                        {
                            if (!this.JoinPointToCurve(firstArc.EndPoint, sketchElltFromAssociatedItem, a.PointAt(startPointDomainLow)))
                                this.CreatePointOnConstraint(this.EndPoint(arc1), beforeArcFixer);
                        }
                        if (afterArcFixer != null)
                        {
                            if (!this.JoinPointToCurve(secondArc.StartPoint, sketchElltFromAssociatedItem, a.PointAt(endPointDomainHigh)))
                                this.CreatePointOnConstraint(this.StartPoint(arc2), afterArcFixer);
                        }

                        // The two pieces get separate center points from their overloads, so a
                        // join constraint keeps the centers together.
                        this.CreateJoinConstraint(this.CenterPoint(arc1), this.CenterPoint(arc2));

                        // Constraints are collected before a and its dependents are removed, so
                        // that ReapplyConstraints can still clone them onto the two pieces
                        // afterwards.
                        Geometry.ConstraintSolver.Constraint[] attachedConstraints = this.GetAllConstraintsFromEntity(a);

                        this.RemoveEntityAndDependents(a, false);

                        this.ReapplyConstraints(attachedConstraints, a, arc1, arc2, sketchElltFromAssociatedItem, firstArc, secondArc);
                    }
                    else
                    {
                        // Plain entity: a is shrunk in place to arc1's domain, and arc2 becomes a
                        // new entity carrying a's attributes, reported through addedEntities.
                        a.SetDomain(arc1.Domain.t0, arc1.Domain.t1);
                        arc2.CopyAttributes(a);
                        addedEntities.Add(arc2);
                    }
                }


            }
            return true;
        }

        /// <summary>
        /// Cuts a closed ellipse and keeps the wrap-around piece from PointAt(endPointDomainHigh)
        /// to PointAt(startPointDomainLow). A full-domain cut returns false. startPoint3D,
        /// endPoint3D and addedEntities are not read.
        /// </summary>
        bool TrimEllipse(Ellipse a, double startPointDomainLow, double endPointDomainHigh, Geometry.Point3D startPoint3D, Geometry.Point3D endPoint3D, Entity beforeArcFixer, Entity afterArcFixer, bool modifyCurve, bool isSketchEntity, List<Entity> addedEntities, List<Entity> extrudedEntities)
        {
            if (!IsPartialCurve(a, startPointDomainLow, endPointDomainHigh))
            {
                return false;
            }

            Geometry.ConstraintSolver.SketchEllipse sketchEllipse = null;

            if (isSketchEntity)
            {
                this.sketch_curve_dictionary.TryGetBySecond(a, out Geometry.ConstraintSolver.SketchCurve sketchCurve);
                sketchEllipse = sketchCurve as Geometry.ConstraintSolver.SketchEllipse;
            }

            //new entity
            EllipticalArc oldEntity = a as EllipticalArc ?? new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, Math.PI * 2);

            EllipticalArc middleEntity = new EllipticalArc(a.Plane, a.Center, a.RadiusX, a.RadiusY, a.PointAt(endPointDomainHigh), a.PointAt(startPointDomainLow), false);
            // The surviving piece inherits a's attributes, so the plain and modifyCurve results
            // look like the original.
            middleEntity.CopyAttributes(a);
            if (modifyCurve)
            {
                extrudedEntities.Add(middleEntity);
                return true;
            }
            else
            {
                if (isSketchEntity)
                {
                    // Creates the solver arc on the existing solver ellipse and binds it to
                    // oldEntity. Its end points are then rejoined to existing point-on
                    // constraints, or attached to the fixers.
                    SketchEllipticalArc(oldEntity, sketchEllipse, a.PointAt(endPointDomainHigh), a.PointAt(startPointDomainLow));
                    Geometry.ConstraintSolver.SketchEllipticalArc sArc = (this.GetSketchCurve(oldEntity) as Geometry.ConstraintSolver.SketchEllipticalArc);

                    if (beforeArcFixer != null)
                    {
                        if (!this.JoinPointToCurve(sArc.EndPoint, sketchEllipse, a.PointAt(startPointDomainLow)))
                            this.CreatePointOnConstraint(this.EndPoint(oldEntity), beforeArcFixer);
                    }
                    if (afterArcFixer != null)
                    {
                        if (!this.JoinPointToCurve(sArc.StartPoint, sketchEllipse, a.PointAt(endPointDomainHigh)))
                            this.CreatePointOnConstraint(this.StartPoint(oldEntity), afterArcFixer);
                    }
                    // Collected before removal. ReplaceOldConstraints then clones the constraints
                    // that pointed at the ellipse onto the new arc, and each clone gets a visual.
                    Geometry.ConstraintSolver.Constraint[] attachedConstraints = this.GetAllConstraintsFromEntity(a);
                    this.RemoveEntityAndDependents(a, false);
                    Geometry.Utility.ReplaceOldConstraints(attachedConstraints, sArc, sketchEllipse, out Geometry.ConstraintSolver.Constraint[] cloned);
                    foreach (var r in cloned)
                        this.CreateVisualConstraint(r, this.design.Entities);
                    return true;
                }
                // Plain entity: the ellipse is swapped for the arc in the entity list, not changed
                // in place.
                this.design.Entities.Remove(a);
                this.design.Entities.Add(middleEntity);
                return true;
            }
        }

        /// <summary>
        /// Returns false only when the interval matches both Low and High within 1e-12, meaning the
        /// cut would consume the whole curve. For example, on [0, 2π], a cut at [0, 2π] gives false
        /// and a cut at [0, 1] gives true.
        /// </summary>
        private static bool IsPartialCurve(ICurve curve, double startPointDomainLow, double endPointDomainHigh)
        {
            bool arcDomainIsEmpty = Geometry.Utility.Compare(1e-12, startPointDomainLow, curve.Domain.Low) == 0;
            bool arcDomainIsFull = Geometry.Utility.Compare(1e-12, endPointDomainHigh, curve.Domain.High) == 0;
            return !(arcDomainIsEmpty && arcDomainIsFull);
        }

        /// <summary>
        /// Circle version of the closed-curve cut. It keeps the arc from
        /// PointAt(endPointDomainHigh) around to PointAt(startPointDomainLow); for example, cutting
        /// [1, 2] on [0, 2π] keeps the sweep from 2 through 2π to 1.
        /// </summary>
        bool TrimCircle(Circle a, double startPointDomainLow, double endPointDomainHigh, Entity beforeArcFixer, Entity afterArcFixer, bool modifyCurve, bool isSketchEntity, List<Entity> addedEntities, List<Entity> extrudedEntities)
        {
            if (!IsPartialCurve(a, startPointDomainLow, endPointDomainHigh))
            {
                return false;
            }

            Geometry.ConstraintSolver.SketchCircle sketchCircle = null;

            if (isSketchEntity)
            {
                this.sketch_curve_dictionary.TryGetBySecond(a, out Geometry.ConstraintSolver.SketchCurve sketchCurve);
                sketchCircle = sketchCurve as Geometry.ConstraintSolver.SketchCircle;
            }

            // A full-turn Arc stands in for a plain circle, as the entity that the new solver arc
            // is bound to.
            Arc oldEntity = a as Arc ?? new Arc(a.Plane, a.Center, a.Radius, Math.PI * 2);

            // The kept arc is built around the plane origin, with a's radius, between the two cut
            // points.
            var middleEntity = new Arc(a.Plane, a.Plane.Origin, a.Radius, a.PointAt(endPointDomainHigh), a.PointAt(startPointDomainLow), false);
            middleEntity.CopyAttributes(a);

            if (modifyCurve)
            {
                extrudedEntities.Add(middleEntity);
                return true;
            }
            else
            {
                if (isSketchEntity)
                {
                    // Reuses the circle's solver center, so the new arc stays concentric with
                    // anything else constrained to that point. The two cut positions become new
                    // solver end points.
                    SketchArc(oldEntity, sketchCircle.Center, a.PointAt(endPointDomainHigh), a.PointAt(startPointDomainLow));
                    Geometry.ConstraintSolver.SketchArc sArc = (this.GetSketchCurve(oldEntity) as Geometry.ConstraintSolver.SketchArc);

                    if (beforeArcFixer != null)
                    {
                        if (!this.JoinPointToCurve(sArc.EndPoint, sketchCircle, a.PointAt(startPointDomainLow)))
                            this.CreatePointOnConstraint(this.EndPoint(oldEntity), beforeArcFixer);
                    }
                    if (afterArcFixer != null)
                    {
                        if (!this.JoinPointToCurve(sArc.StartPoint, sketchCircle, a.PointAt(endPointDomainHigh)))
                            this.CreatePointOnConstraint(this.StartPoint(oldEntity), afterArcFixer);
                    }
                    Geometry.ConstraintSolver.Constraint[] attachedConstraints = this.GetAllConstraintsFromEntity(a);
                    this.RemoveEntityAndDependents(a, false);
                    Geometry.Utility.ReplaceOldConstraints(attachedConstraints, sArc, sketchCircle, out Geometry.ConstraintSolver.Constraint[] cloned);
                    foreach (var r in cloned)
                        this.CreateVisualConstraint(r, this.design.Entities);
                    return true;
                }
                // Plain entity: the circle is replaced in the entity list by the kept arc.
                this.design.Entities.Remove(a);
                this.design.Entities.Add(middleEntity);
                return true;
            }
        }

        /// <summary>
        /// Looks for a PointOnConstraint that ties some point to this curve within TOL3 of
        /// projectedOldPoint. If one exists, its visual is deleted and its point entity is joined
        /// to point's entity instead, so a point that sat on the cut stays attached to the new end.
        /// Returns false when nothing matches, and callers then fall back to
        /// CreatePointOnConstraint with a fixer.
        /// </summary>
        bool JoinPointToCurve(Geometry.ConstraintSolver.SketchPoint point, Geometry.ConstraintSolver.SketchCurve sketchElltFromAssociatedItem, Geometry.Point3D projectedOldPoint)
        {
            Geometry.ConstraintSolver.SketchCurve curve = sketchElltFromAssociatedItem;
            Geometry.Point3D p = projectedOldPoint;
            // The GetType equality test matches PointOnConstraint exactly, not subclasses of it.
            var f = this.SketchEntity.Constraints.Where(r => r.GetType() == typeof(Geometry.ConstraintSolver.PointOnConstraint) && (r as Geometry.ConstraintSolver.PointOnConstraint).Curve == curve && ((r as Geometry.ConstraintSolver.PointOnConstraint).Point as Geometry.ConstraintSolver.SketchPoint).Position.DistanceTo(p) < Geometry.Utility.TOL3);
            if (f.Count() == 0)
                return false;

            //delete old attach constraint
            Geometry.ConstraintSolver.PointOnConstraint sketchConstraint = f.FirstOrDefault() as Geometry.ConstraintSolver.PointOnConstraint;
            // The point entity is read from the constraint before its visual is deleted, then used
            // for the new join.
            Point entity = this.GetEntity(sketchConstraint.Point) as Point;
            this.DeleteVisualConstraintFor(sketchConstraint);

            //add new one
            this.CreateJoinConstraint(this.GetEntity(point as Geometry.ConstraintSolver.SketchCurve) as Point, entity);
            return true;
        }

        /// <summary>
        /// Line trim with the same interval rule and the same three modes as the elliptical arc.
        /// For example, on a domain [0, 10], a cut at [0, 4] moves the start to PointAt(4), a cut
        /// at [6, 10] moves the end to PointAt(6), a cut at [3, 6] splits the line into [0, 3] and
        /// [6, 10], and a cut at [0, 10] returns false.
        /// </summary>
        bool TrimLine(Line a, double startPointDomainLow, double endPointDomainHigh, Entity beforeArcFixer, Entity afterArcFixer, bool modifyCurve, bool isSketchEntity, List<Entity> addedEntities, List<Entity> extrudedEntities)
        {
            bool arcDomainIsEmpty = Geometry.Utility.Compare(1e-12, startPointDomainLow, a.Domain.Low) == 0;
            bool arcDomainIsFull = Geometry.Utility.Compare(1e-12, endPointDomainHigh, a.Domain.High) == 0;
            if (arcDomainIsEmpty && arcDomainIsFull)
                return false;

            Geometry.ConstraintSolver.SketchCurve sketchCurve = null;

            if (isSketchEntity)
            {
                this.sketch_curve_dictionary.TryGetBySecond(a, out Geometry.ConstraintSolver.SketchCurve sk);
                sketchCurve = sk;
                // A sketch-mode line without a paired solver curve cannot be trimmed, so the
                // method returns false and changes nothing.
                if (sketchCurve == null)
                {
                    return false;
                }
            }

            Geometry.ConstraintSolver.SketchLine sketchLine = sketchCurve as Geometry.ConstraintSolver.SketchLine;

            if (arcDomainIsEmpty || arcDomainIsFull)
            {
                if (arcDomainIsEmpty)
                {
                    if (modifyCurve)
                    {
                        // Clones keep a's attributes and differ only in the moved end point.
                        var extrudedEntity = (Line)a.Clone();
                        extrudedEntity.StartPoint = a.PointAt(endPointDomainHigh);
                        extrudedEntities.Add(extrudedEntity);
                        return true;
                    }
                    else if (isSketchEntity)
                    {
                        // Moves the solver start onto the cut and drops its curve constraints
                        // before rejoining. afterArcFixer is the fallback attachment.
                        sketchLine.StartPoint.SetPosition(a.PointAt(endPointDomainHigh));
                        this.DeleteCurveConstraints(sketchLine.StartPoint);
                        if (!this.JoinPointToCurve(sketchLine.StartPoint, sketchLine, a.PointAt(endPointDomainHigh)))
                            this.CreatePointOnConstraint(this.StartPoint(a), afterArcFixer);
                    }
                    else
                    {
                        a.StartPoint = a.PointAt(endPointDomainHigh);
                    }
                }
                else
                {
                    if (modifyCurve)
                    {
                        var extrudedEntity = (Line)a.Clone();
                        extrudedEntity.EndPoint = a.PointAt(startPointDomainLow);
                        extrudedEntities.Add(extrudedEntity);
                        return true;
                    }
                    else if (isSketchEntity)
                    {
                        sketchLine.EndPoint.SetPosition(a.PointAt(startPointDomainLow));
                        this.DeleteCurveConstraints(sketchLine.EndPoint);

                        if (!this.JoinPointToCurve(sketchLine.EndPoint, sketchLine, a.PointAt(startPointDomainLow)))
                            this.CreatePointOnConstraint(this.EndPoint(a), beforeArcFixer);
                    }
                    else
                    {
                        a.EndPoint = a.PointAt(startPointDomainLow);
                    }
                }

                // Length and polygon constraints no longer hold once the line is shortened, so
                // their visuals are removed.
                if (isSketchEntity)
                {
                    foreach (var r in sketchLine.Constraints)
                    {
                        if (r is Geometry.ConstraintSolver.LengthConstraint || r is Geometry.ConstraintSolver.PolygonConstraint)
                            this.DeleteVisualConstraintFor(r);
                    }
                }

            }
            else
            {
                // cloned keeps Start..PointAt(startPointDomainLow) and cloned2 keeps
                // PointAt(endPointDomainHigh)..End.
                var cloned = (Line)a.Clone();
                cloned.EndPoint = a.PointAt(startPointDomainLow);

                var cloned2 = (Line)a.Clone();
                cloned2.StartPoint = a.PointAt(endPointDomainHigh);

                if (modifyCurve)
                {
                    extrudedEntities.Add(cloned);
                    extrudedEntities.Add(cloned2);
                    return true;
                }
                else if (isSketchEntity)
                {
                    // Each piece reuses one original solver end point, start for the first and end
                    // for the second, so outside connections survive the split.
                    this.SketchLine(cloned, sketchLine.StartPoint, cloned.EndPoint);
                    this.SketchLine(cloned2, cloned2.StartPoint, sketchLine.EndPoint);

                    Geometry.ConstraintSolver.SketchLine first = (this.GetSketchCurve(cloned) as Geometry.ConstraintSolver.SketchLine);
                    Geometry.ConstraintSolver.SketchLine second = (this.GetSketchCurve(cloned2) as Geometry.ConstraintSolver.SketchLine);

                    if (beforeArcFixer != null)
                    {
                        if (!this.JoinPointToCurve(first.EndPoint, sketchLine, a.PointAt(startPointDomainLow)))
                            this.CreatePointOnConstraint(this.EndPoint(cloned), beforeArcFixer);
                    }
                    if (afterArcFixer != null)
                    {
                        if (!this.JoinPointToCurve(second.StartPoint, sketchLine, a.PointAt(endPointDomainHigh)))
                            this.CreatePointOnConstraint(this.StartPoint(cloned2), afterArcFixer);
                    }

                    // Read before removal, so the constraints can still be cloned onto the first
                    // piece afterwards.
                    Geometry.ConstraintSolver.Constraint[] attachedConstraints = this.GetAllConstraintsFromEntity(a);
                    this.RemoveEntityAndDependents(a, false);

                    // Keeps the two pieces on one line after the original, which held them
                    // together, is removed.
                    this.CreateCollinearConstraint(cloned, cloned2);

                    Geometry.Utility.ReplaceOldConstraints(attachedConstraints, first, sketchLine, out Geometry.ConstraintSolver.Constraint[] cloneds);
                    foreach (var r in cloneds)
                        this.CreateVisualConstraint(r, this.design.Entities);
                }
                else
                {
                    // Plain entity: a keeps the first part in place, and the second part is a new
                    // entity added through addedEntities.
                    cloned2.CopyAttributes(a);
                    addedEntities.Add(cloned2);
                    a.EndPoint = a.PointAt(startPointDomainLow);
                }

            }
            return true;
        }

        /// <summary>
        /// Clones each pre-trim constraint onto whichever piece the cloning utility chooses for it.
        /// Length constraints are dropped because the lengths changed. A clone that the solver
        /// reports as not independent is destroyed rather than shown.
        /// </summary>
        void ReapplyConstraints(Geometry.ConstraintSolver.Constraint[] beforeTrimConstraints, ICurve oldItem, ICurve firstTrim, ICurve secondTrim, Geometry.ConstraintSolver.SketchCurve oldSketchItem, Geometry.ConstraintSolver.SketchCurve firstSketchItem, Geometry.ConstraintSolver.SketchCurve secondSketchItem)
        {
            foreach (Geometry.ConstraintSolver.Constraint c in beforeTrimConstraints)
            {
                if (c is Geometry.ConstraintSolver.LengthConstraint)
                    continue;
                Geometry.ConstraintSolver.Constraint newConstraint = Geometry.Utility.CloneConstraintAtRightParameter(c, oldItem, firstTrim, secondTrim, oldSketchItem, firstSketchItem, secondSketchItem);
                if (newConstraint != null)
                {
                    if (!this.IsValid(newConstraint))
                        newConstraint.Destroy();
                    else
                    {
                        this.CreateVisualConstraint(newConstraint, this.design.Entities);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the sketch solver. A constraint is accepted only if it is independent of
        /// those already in the sketch.
        /// </summary>
        public bool IsValid(Geometry.ConstraintSolver.Constraint constraint)
        {
            return this.SketchEntity.Sketch.IsConstraintIndependent(constraint);
        }
    }
}
