/*
 * Trims a picked curve back to its nearest cutting curves. It works on plain design entities, on
 * the curves and constraints of one sketch, or only as a preview. A pick arrives as a screen or
 * plane point and is hit-tested and filtered. TrimBetweenIntersections then gathers cut points
 * from other visible curves, sorts their parameters together with the curve's domain ends, and
 * chooses the pair around the pick. TrimCurve hands that pair to a routine for each curve type,
 * which shortens the curve when one cut is a domain end, splits it when neither is, and keeps the
 * complementary arc for circles and ellipses. Preview results go only to previewEntities, plain
 * results edit the entity and put extra pieces in addedEntities, and sketch results rebuild points
 * and constraints before one UpdateAndInvalidate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

using Point = devDept.Eyeshot.Entities.Point;

/// <summary>
/// Keeps only the settings fixed at construction; each pick builds its own intersection dictionary,
/// so one instance can serve repeated picks.
/// </summary>
internal sealed class SketchTrimmer
{
    /// <summary>
    /// Parameter distance under which a cut counts as lying on a domain end; a cut at Low plus
    /// 1e-13 is treated as Low, so the curve is shortened rather than split.
    /// </summary>
    private const double Tolerance = 1e-12;

    private readonly devDept.Eyeshot.Control.Design _design;
    /// <summary>
    /// Null when the plane constructor is used; the code touches _sketch only in branches guarded
    /// by HasSketch.
    /// </summary>
    private readonly SketchEntity _sketch;
    /// <summary>
    /// When true, each trim routine puts new pieces into previewEntities and returns before any
    /// entity or sketch item is changed, and TrimCurve skips the sketch update.
    /// </summary>
    private readonly bool _previewOnly;
    /// <summary>
    /// Plane onto which screen picks are projected and from which plane picks are mapped; in sketch
    /// mode it is the sketch's DrawingPlane.
    /// </summary>
    private readonly Plane _plane;

    /// <summary>
    /// Plain-entity mode: with no sketch, trims edit the entities of _design directly.
    /// </summary>
    public SketchTrimmer(devDept.Eyeshot.Control.Design design, Plane plane, bool previewOnly)
    {
        _design = design;
        _plane = plane;
        _previewOnly = previewOnly;
    }

    /// <summary>
    /// Sketch mode: the pick plane comes from sketch.DrawingPlane, so sketch must not be null, and
    /// trims rework the sketch's curves and constraints.
    /// </summary>
    public SketchTrimmer(devDept.Eyeshot.Control.Design design, SketchEntity sketch, bool previewOnly = false)
        : this(design, sketch.DrawingPlane, previewOnly)
    {
        _sketch = sketch;
    }

    private bool HasSketch()
    {
        return _sketch != null;
    }

    /// <summary>
    /// Builds the sketch arc from two new positions projected onto the sketch plane, calls adwl on
    /// both new end points, and passes the sketch arc with arc to adwe. It returns arc so the
    /// caller can read the new sketch arc back through acqx, as TrimEllipse does.
    /// </summary>
    private EllipticalArc AddSketchEllipticalArc(EllipticalArc arc, SketchEllipse ellipse, Point3D start, Point3D end)
    {
        var sketchArc = _sketch.Sketch.AddEllipticalArc(ellipse, _sketch.Plane.Project(start), _sketch.Plane.Project(end));
        _sketch.adwl(sketchArc.StartPoint, _design.Entities);
        _sketch.adwl(sketchArc.EndPoint, _design.Entities);
        _sketch.adwe(sketchArc, arc, _design.Entities);
        return arc;
    }

    /// <summary>
    /// Variant whose start is an existing SketchPoint shared with the old curve; adwl runs only for
    /// the newly made end point, not for the shared start.
    /// </summary>
    private void AddSketchEllipticalArc(EllipticalArc arc, SketchEllipse ellipse, SketchPoint start, Point3D end)
    {
        var sketchArc = _sketch.Sketch.AddEllipticalArc(ellipse, start, _sketch.Plane.Project(end));
        _sketch.adwl(sketchArc.EndPoint, _design.Entities);
        _sketch.adwe(sketchArc, arc, _design.Entities);
    }

    /// <summary>
    /// Variant whose end is shared; the center and start are new points, so both get adwl while the
    /// shared end is left alone.
    /// </summary>
    private void AddSketchEllipticalArc(EllipticalArc arc, SketchEllipse ellipse, Point3D center, Point3D start, SketchPoint end)
    {
        var sketchArc = _sketch.Sketch.AddEllipticalArc(ellipse, _sketch.Plane.Project(center), _sketch.Plane.Project(start), end);
        _sketch.adwl(sketchArc.StartPoint, _design.Entities);
        _sketch.adwl(sketchArc.Center, _design.Entities);
        _sketch.adwe(sketchArc, arc, _design.Entities);
    }

    /// <summary>
    /// Circle counterpart with an existing center SketchPoint and two new ends; it returns arc for
    /// the acqx read-back in TrimCircle.
    /// </summary>
    private Arc AddSketchArc(Arc arc, SketchPoint center, Point3D start, Point3D end)
    {
        var sketchArc = _sketch.Sketch.AddArc(center, _sketch.Plane.Project(start), _sketch.Plane.Project(end));
        _sketch.adwl(sketchArc.StartPoint, _design.Entities);
        _sketch.adwl(sketchArc.EndPoint, _design.Entities);
        _sketch.adwe(sketchArc, arc, _design.Entities);
        return arc;
    }

    /// <summary>
    /// Keeps both the center and the start from the old arc; only the end point is new and passed
    /// to adwl.
    /// </summary>
    private void AddSketchArc(Arc arc, SketchPoint center, SketchPoint start, Point3D end)
    {
        var sketchArc = _sketch.Sketch.AddArc(center, start, _sketch.Plane.Project(end));
        _sketch.adwl(sketchArc.EndPoint, _design.Entities);
        _sketch.adwe(sketchArc, arc, _design.Entities);
    }
    /// <summary>
    /// Used for the second piece of a split arc: the center and start are new, and the end is the
    /// old arc's end point.
    /// </summary>
    private void AddSketchArc(Arc arc, Point3D center, Point3D start, SketchPoint end)
    {
        var sketchArc = _sketch.Sketch.AddArc(_sketch.Plane.Project(center), _sketch.Plane.Project(start), end);
        _sketch.adwl(sketchArc.StartPoint, _design.Entities);
        _sketch.adwl(sketchArc.Center, _design.Entities);
        _sketch.adwe(sketchArc, arc, _design.Entities);
    }

    /// <summary>
    /// Adds curve as a sketch spline tied to one existing end point. The adwl loop skips index 0
    /// when sharedAtStart is true and the last index otherwise, which is the slot of the shared
    /// point. With four control points and sharedAtStart true, adwl runs for indexes 1, 2 and 3.
    /// </summary>
    private void AddSketchSpline(Curve curve, SketchPoint sharedPoint, bool sharedAtStart)
    {
        var sketchSpline = _sketch.Sketch.AddSpline(curve, sharedPoint, sharedAtStart);
        if (sharedAtStart)
        {
            for (var i = 1; i < sketchSpline.ControlPoints.Length; i++)
            {
                _sketch.adwl(sketchSpline.ControlPoints[i], _design.Entities);
            }
        }
        else
        {
            for (var i = 0; i < sketchSpline.ControlPoints.Length - 1; i++)
            {
                _sketch.adwl(sketchSpline.ControlPoints[i], _design.Entities);
            }
        }
        _sketch.adwe(sketchSpline, curve, _design.Entities);
    }

    /// <summary>
    /// Line piece that starts at an existing SketchPoint; only its new end point gets adwl.
    /// </summary>
    private void AddSketchLine(Line line, SketchPoint start, Point3D end)
    {
        var sketchLine = _sketch.Sketch.AddLine(start, _sketch.Plane.Project(end));
        _sketch.adwl(sketchLine.EndPoint, _design.Entities);
        _sketch.adwe(sketchLine, line, _design.Entities);
    }
    /// <summary>
    /// Line piece that ends at an existing SketchPoint; only its new start point gets adwl.
    /// </summary>
    private void AddSketchLine(Line line, Point3D start, SketchPoint end)
    {
        var sketchLine = _sketch.Sketch.AddLine(_sketch.Plane.Project(start), end);
        _sketch.adwl(sketchLine.StartPoint, _design.Entities);
        _sketch.adwe(sketchLine, line, _design.Entities);
    }

    /// <summary>
    /// Removes the span between lowerParam and upperParam from an open elliptical arc. If both cuts
    /// match the domain ends, the whole arc lies between cuts and false is returned. If one
    /// matches, the arc is shortened from that side. Otherwise it splits into a piece ending at
    /// lowerParam and a piece starting at upperParam. For a domain 0..π with cuts at 0 and 1, only
    /// 1..π is kept.
    /// </summary>
    private bool TrimEllipticalArc(EllipticalArc arc, double lowerParam, double upperParam, Entity lowerBoundary, Entity upperBoundary, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var atLow = Utility.Compare(Tolerance, lowerParam, arc.Domain.Low) == 0;
        var atHigh = Utility.Compare(Tolerance, upperParam, arc.Domain.High) == 0;
        if (atLow && atHigh)
        {
            return false;
        }
        SketchEllipticalArc sketchEllipticalArc = null;
        // Read once up front; in sketch mode an arc without a sketch item is refused before
        // anything changes.
        var sketchItem = arc.acqx();
        if (HasSketch())
        {
            if (sketchItem == null)
            {
                return false;
            }
            sketchEllipticalArc = sketchItem as SketchEllipticalArc;
        }
        if (atLow || atHigh)
        {
            if (atLow)
            {
                if (_previewOnly)
                {
                    previewEntities.Add(new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, arc.PointAt(upperParam), arc.EndPoint));
                    return true;
                }
                if (HasSketch())
                {
                    // The existing start point is moved to the cut rather than replaced, so it
                    // remains the same point object; the part from the domain start up to
                    // upperParam is dropped.
                    sketchEllipticalArc.StartPoint.SetPosition(arc.PointAt(upperParam));
                    _sketch.adyl(sketchEllipticalArc.StartPoint);
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchEllipticalArc.StartPoint, sketchEllipticalArc, arc.PointAt(upperParam)))
                    {
                        // No point already rested on the arc at the cut, so the new start is
                        // pinned onto the cutting curve instead.
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(arc), upperBoundary);
                    }
                }
                else
                {
                    // Plain mode builds a temporary arc only to get the domain of the kept span,
                    // then applies that domain to the existing entity so its identity and
                    // attributes stay.
                    var trimmed = new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, arc.PointAt(upperParam), arc.EndPoint);
                    arc.Domain = trimmed.Domain;
                }
            }
            else
            {
                if (_previewOnly)
                {
                    previewEntities.Add(new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, arc.StartPoint, arc.PointAt(lowerParam)));
                    return true;
                }
                if (HasSketch())
                {
                    sketchEllipticalArc.EndPoint.SetPosition(arc.PointAt(lowerParam));
                    _sketch.adyl(sketchEllipticalArc.EndPoint);
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchEllipticalArc.EndPoint, sketchEllipticalArc, arc.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(arc), lowerBoundary);
                    }
                }
                else
                {
                    var trimmed = new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, arc.StartPoint, arc.PointAt(lowerParam));
                    arc.Domain = trimmed.Domain;
                }
            }
            if (HasSketch())
            {
                // length constraints no longer apply to the trimmed curve
                foreach (var constraint in ((SketchCurve)sketchItem).Constraints)
                {
                    if (constraint is LengthConstraint)
                    {
                        _sketch.adym(constraint);
                    }
                }
            }
        }
        else
        {
            // two parts
            var firstArc = new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, arc.StartPoint, arc.PointAt(lowerParam));
            // Both pieces use the original center and radii; the first ends at lowerParam and the
            // second starts at upperParam, so the span between them drops out.
            var secondArc = new EllipticalArc(arc.Plane, arc.Center, arc.RadiusX, arc.RadiusY, arc.PointAt(upperParam), arc.EndPoint);
            if (_previewOnly)
            {
                previewEntities.Add(firstArc);
                previewEntities.Add(secondArc);
                return true;
            }
            if (HasSketch())
            {
                // The first piece reuses the old start SketchPoint and the second reuses the old
                // end SketchPoint, so the outer ends of the split are the same point objects as
                // before; only the two cut ends are new.
                AddSketchEllipticalArc(firstArc, (SketchEllipse)sketchEllipticalArc, sketchEllipticalArc.StartPoint, firstArc.EndPoint);
                var firstSketchArc = firstArc.acqx() as SketchEllipticalArc;
                AddSketchEllipticalArc(secondArc, (SketchEllipse)sketchEllipticalArc, secondArc.Center, secondArc.StartPoint, sketchEllipticalArc.EndPoint);
                var secondSketchArc = secondArc.acqx() as SketchEllipticalArc;

                // Skipped when no cutting entity is recorded for this side; CollectParameters
                // gives domain-end entries a null entity.
                if (lowerBoundary != null)
                {
                    if (!JoinCoincidentPointOn(firstSketchArc.EndPoint, sketchEllipticalArc, arc.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(firstArc), lowerBoundary);
                    }
                }
                if (upperBoundary != null)
                {
                    if (!JoinCoincidentPointOn(secondSketchArc.StartPoint, sketchEllipticalArc, arc.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(secondArc), upperBoundary);
                    }
                }

                // The second piece was built with its own new center, so it is joined to the first
                // piece's center to keep both on one ellipse center.
                _sketch.AddConstraintJoin(_sketch.CenterPoint((Ellipse)firstArc), _sketch.CenterPoint((Ellipse)secondArc));

                // find the sub-array of constraints to be applied to the two new curves
                var constraints = GetSketchConstraints(arc);

                // delete the old curve (and relative constraints)
                _sketch.adyk(arc, false);

                // Length constraints are not carried over, because CloneConstraints skips them;
                // the others are re-created on whichever piece suits their parameter.
                CloneConstraints(constraints, arc, firstArc, secondArc, firstSketchArc, secondSketchArc, sketchEllipticalArc);
            }
            else
            {
                // Plain mode: the original entity becomes the first piece by taking its domain,
                // and only the second piece is new, so one entry goes to addedEntities.
                arc.Domain = firstArc.Domain;
                secondArc.CopyAttributes(arc);
                addedEntities.Add(secondArc);
            }
        }
        return true;
    }

    /// <summary>
    /// Removes the span between the cuts from a closed ellipse and keeps the rest as one elliptical
    /// arc from PointAt(upperParam) round to PointAt(lowerParam). A pick between cuts 1 and 4
    /// arrives as lower 1 and upper 4. A pick past 4 uses the wrap case and arrives as lower 4 and
    /// upper 1, so the kept arc runs from PointAt(1) to PointAt(4).
    /// </summary>
    private bool TrimEllipse(Ellipse ellipse, double lowerParam, double upperParam, Entity lowerBoundary, Entity upperBoundary, List<Entity> previewEntities)
    {
        if (!IsPartialRange(ellipse, lowerParam, upperParam))
        {
            return false;
        }
        SketchEllipse sketchEllipse = null;
        if (HasSketch())
        {
            sketchEllipse = ellipse.acqx() as SketchEllipse;
        }
        // fullArc is the entity passed with the new sketch arc to adwe; the old ellipse entity is
        // removed afterwards by adyk.
        EllipticalArc fullArc = ellipse is EllipticalArc ? (EllipticalArc)ellipse : new EllipticalArc(ellipse.Plane, ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, 2 * Math.PI);
        var remainingArc = new EllipticalArc(ellipse.Plane, ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, ellipse.PointAt(upperParam), ellipse.PointAt(lowerParam));
        // Copying attributes lets the preview piece or plain-mode replacement look like the
        // ellipse it stands for.
        remainingArc.CopyAttributes(ellipse);
        if (_previewOnly)
        {
            previewEntities.Add(remainingArc);
            return true;
        }
        if (HasSketch())
        {
            // The new sketch arc takes its shape from sketchEllipse, starts at upperParam and ends
            // at lowerParam, matching remainingArc.
            var sketchEllipticalArc = AddSketchEllipticalArc(fullArc, sketchEllipse, ellipse.PointAt(upperParam), ellipse.PointAt(lowerParam)).acqx() as SketchEllipticalArc;
            if (lowerBoundary != null)
            {
                if (!JoinCoincidentPointOn(sketchEllipticalArc.EndPoint, sketchEllipse, ellipse.PointAt(lowerParam)))
                {
                    _sketch.AddConstraintPointOn(_sketch.EndPoint(fullArc), lowerBoundary);
                }
            }
            if (upperBoundary != null)
            {
                if (!JoinCoincidentPointOn(sketchEllipticalArc.StartPoint, sketchEllipse, ellipse.PointAt(upperParam)))
                {
                    _sketch.AddConstraintPointOn(_sketch.StartPoint(fullArc), upperBoundary);
                }
            }

            // find the sub-array of constraints to be applied to the two new curves
            var constraints = GetSketchConstraints(ellipse);

            // delete the old curve (and relative constraints)
            _sketch.adyk(ellipse, false);

            // Old ellipse constraints are rewritten to refer to the new sketch arc in place of
            // sketchEllipse, and each rewritten constraint is passed to adwo.
            Utility.ReplaceOldConstraints(constraints, sketchEllipticalArc, sketchEllipse, out var list);
            foreach (var constraint in list)
            {
                _sketch.adwo(constraint, _design.Entities);
            }
        }
        else
        {
            ((EyeshotCollection<Entity>)_design.Entities).Remove(ellipse);
            // Plain mode swaps entities in the design, removing the ellipse and adding
            // remainingArc, so nothing goes to addedEntities.
            _design.Entities.Add(remainingArc);
        }
        return true;
    }

    /// <summary>
    /// False only when both cuts lie within Tolerance of the domain ends, which means the whole
    /// curve lies between two cuts; any other pair leaves something to keep.
    /// </summary>
    private static bool IsPartialRange(ICurve curve, double lowerParam, double upperParam)
    {
        if (Utility.Compare(Tolerance, lowerParam, curve.Domain.Low) == 0 && Utility.Compare(Tolerance, upperParam, curve.Domain.High) == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Circle counterpart of TrimEllipse: it keeps one arc from PointAt(upperParam) to
    /// PointAt(lowerParam), so in sketch mode the circle becomes a single sketch arc rather than
    /// two pieces.
    /// </summary>
    private bool TrimCircle(Circle circle, double lowerParam, double upperParam, Entity lowerBoundary, Entity upperBoundary, List<Entity> previewEntities)
    {
        if (!IsPartialRange(circle, lowerParam, upperParam))
        {
            return false;
        }
        SketchCircle sketchCircle = null;
        if (HasSketch())
        {
            sketchCircle = circle.acqx() as SketchCircle;
        }
        Arc arc = circle is Arc ? (Arc)circle : new Arc(circle.Plane, circle.Center, circle.Radius, 2 * Math.PI);
        var arc2 = new Arc(circle.Plane, circle.Plane.Origin, circle.Radius, circle.PointAt(upperParam), circle.PointAt(lowerParam));
        arc2.CopyAttributes(circle);
        if (_previewOnly)
        {
            previewEntities.Add(arc2);
            return true;
        }
        if (HasSketch())
        {
            // The new sketch arc is centered on the circle's existing center SketchPoint, so the
            // center point object is reused rather than recreated.
            var arc3 = AddSketchArc(arc, sketchCircle.Center, circle.PointAt(upperParam), circle.PointAt(lowerParam));
            var sketchArc = arc3.acqx() as SketchArc;
            if (lowerBoundary != null)
            {
                if (!JoinCoincidentPointOn(sketchArc.EndPoint, sketchCircle, circle.PointAt(lowerParam)))
                {
                    _sketch.AddConstraintPointOn(_sketch.EndPoint(arc3), lowerBoundary);
                }
            }
            if (upperBoundary != null)
            {
                if (!JoinCoincidentPointOn(sketchArc.StartPoint, sketchCircle, circle.PointAt(upperParam)))
                {
                    _sketch.AddConstraintPointOn(_sketch.StartPoint(arc3), upperBoundary);
                }
            }

            // find the sub-array of constraints to be applied to the two new curves
            var constraints = GetSketchConstraints(circle);

            // delete the old curve (and relative constraints)
            _sketch.adyk(circle, false);

            // replace old constraints with new ones
            Utility.ReplaceOldConstraints(constraints, sketchArc, sketchCircle, out var constraints2);
            foreach (var constraint in constraints2)
            {
                _sketch.adwo(constraint, _design.Entities);
            }
        }
        else
        {
            ((EyeshotCollection<Entity>)_design.Entities).Remove(circle);
            // As with ellipses, the plain-mode result replaces the circle in _design.Entities
            // rather than going to addedEntities.
            _design.Entities.Add(arc2);
        }
        return true;
    }
    /// <summary>
    /// Looks among the constraints from adyx for a PointOnConstraint on curve whose point lies
    /// closer than Utility.alsm to position. If one exists, it is removed and its point is joined
    /// to point, so an endpoint that already rested on the curve at the cut becomes the cut end
    /// itself. Only the first match is used. Returns false when none is found, and callers then pin
    /// point onto the boundary curve.
    /// </summary>
    private bool JoinCoincidentPointOn(SketchPoint point, SketchCurve curve, Point3D position)
    {
        // The exact type comparison leaves out any type derived from PointOnConstraint.
        var pointOnConstraints = _sketch.adyx().Where(cb => cb.GetType() == typeof(PointOnConstraint) && ((PointOnConstraint)cb).Curve == curve &&
            ((SketchPoint)((PointOnConstraint)cb).Point).Position.DistanceTo(position) < Utility.alsm);
        if (pointOnConstraints.Count() == 0)
        {
            return false;
        }
        PointOnConstraint pointOnConstraint = pointOnConstraints.FirstOrDefault() as PointOnConstraint;
        // The existing point is read before its constraint is removed by adym.
        var existingPoint = (Point)pointOnConstraint.Point.alhb();
        _sketch.adym(pointOnConstraint);
        _sketch.AddConstraintJoin(point.alhb() as Point, existingPoint);
        return true;
    }

    /// <summary>
    /// The same three cases as the arc routines, for a line: both cuts at the domain ends returns
    /// false, one at an end shortens the line, and neither splits it. For a domain 0..1 with cuts
    /// at 0.3 and 0.7, the split yields one line ending at PointAt(0.3) and another starting at
    /// PointAt(0.7).
    /// </summary>
    private bool TrimLine(Line line, double lowerParam, double upperParam, Entity lowerBoundary, Entity upperBoundary, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var atLow = Utility.Compare(Tolerance, lowerParam, line.Domain.Low) == 0;
        var atHigh = Utility.Compare(Tolerance, upperParam, line.Domain.High) == 0;
        if (atLow && atHigh)
        {
            return false;
        }
        // In sketch mode a line without a sketch item is refused before any change.
        if (HasSketch() && line.acqx() == null)
        {
            return false;
        }
        // Null in plain mode; it is only dereferenced inside HasSketch branches.
        var sketchLine = line.acqx() as SketchLine;
        if (atLow || atHigh)
        {
            if (atLow)
            {
                if (_previewOnly)
                {
                    // Preview works on a clone, so the picked line itself is not moved.
                    var line2 = (Line)line.Clone();
                    line2.StartPoint = line.PointAt(upperParam);
                    previewEntities.Add(line2);
                    return true;
                }
                if (HasSketch())
                {
                    sketchLine.StartPoint.SetPosition(line.PointAt(upperParam));
                    _sketch.adyl(sketchLine.StartPoint);
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchLine.StartPoint, sketchLine, line.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(line), upperBoundary);
                    }
                }
                else
                {
                    line.StartPoint = line.PointAt(upperParam);
                }
            }
            else
            {
                if (_previewOnly)
                {
                    var line2 = (Line)line.Clone();
                    line2.EndPoint = line.PointAt(lowerParam);
                    previewEntities.Add(line2);
                    return true;
                }
                if (HasSketch())
                {
                    sketchLine.EndPoint.SetPosition(line.PointAt(lowerParam));
                    _sketch.adyl(sketchLine.EndPoint);
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchLine.EndPoint, sketchLine, line.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(line), lowerBoundary);
                    }
                }
                else
                {
                    line.EndPoint = line.PointAt(lowerParam);
                }
            }
            if (HasSketch())
            {
                // Polygon constraints are dropped along with length constraints here, while the
                // arc and elliptical-arc routines drop only length constraints.
                foreach (var constraint in sketchLine.Constraints)
                {
                    if (constraint is LengthConstraint || constraint is PolygonConstraint)
                    {
                        _sketch.adym(constraint);
                    }
                }
            }
        }
        else
        {
            // Both pieces are clones of the whole line; line3 keeps the original start and line4
            // keeps the original end.
            var line3 = (Line)line.Clone();
            line3.EndPoint = line.PointAt(lowerParam);
            var line4 = (Line)line.Clone();
            line4.StartPoint = line.PointAt(upperParam);
            if (_previewOnly)
            {
                previewEntities.Add(line3);
                previewEntities.Add(line4);
                return true;
            }
            if (HasSketch())
            {
                // line3 starts at the old start SketchPoint and line4 ends at the old end
                // SketchPoint, so only the two cut ends are new points.
                AddSketchLine(line3, sketchLine.StartPoint, line3.EndPoint);
                AddSketchLine(line4, line4.StartPoint, sketchLine.EndPoint);
                var sketchLine2 = line3.acqx() as SketchLine;
                var sketchLine3 = line4.acqx() as SketchLine;
                if (lowerBoundary != null)
                {
                    if (!JoinCoincidentPointOn(sketchLine2.EndPoint, sketchLine, line.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(line3), lowerBoundary);
                    }
                }
                if (upperBoundary != null)
                {
                    if (!JoinCoincidentPointOn(sketchLine3.StartPoint, sketchLine, line.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(line4), upperBoundary);
                    }
                }

                // find the sub-array of constraints to be applied to the two new curves
                var constraints = GetSketchConstraints(line);

                // delete the old curve (and relative constraints)
                _sketch.adyk(line, false);

                // Keeps the two pieces on one line. No CloneConstraints pass runs for lines;
                // ReplaceOldConstraints instead rewrites the old constraints against the first
                // piece only.
                _sketch.AddConstraintCollinear(line3, line4);

                Utility.ReplaceOldConstraints(constraints, sketchLine2, sketchLine, out var list);
                foreach (var constraint in list)
                {
                    _sketch.adwo(constraint, _design.Entities);
                }
            }
            else
            {
                // line4 was cloned before the original is shortened, so it still ends at the full
                // line's end; the original then becomes the first piece.
                line4.CopyAttributes(line);
                addedEntities.Add(line4);
                line.EndPoint = line.PointAt(lowerParam);
            }
        }
        return true;
    }

    /// <summary>
    /// Re-creates each old constraint except length constraints on the piece
    /// Utility.CloneConstraintAtRightParameter chooses. A null result means nothing is made. A copy
    /// the sketch reports as not valid is destroyed instead of being passed to adwo. The
    /// constraints array must not be null.
    /// </summary>
    private void CloneConstraints(Constraint[] constraints, ICurve oldCurve, ICurve firstCurve, ICurve secondCurve, SketchCurve firstSketchCurve, SketchCurve secondSketchCurve, SketchCurve oldSketchCurve)
    {
        foreach (var constraint in constraints)
        {
            if (!(constraint is LengthConstraint))
            {
                var constraint2 = Utility.CloneConstraintAtRightParameter(constraint, oldCurve, firstCurve, secondCurve, oldSketchCurve, firstSketchCurve, secondSketchCurve);
                if (constraint2 != null) {
                    if (!_sketch.IsValid(constraint2))
                    {
                        constraint2.Destroy();
                    }
                    else
                    {
                        _sketch.adwo(constraint2, _design.Entities);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an entity that is not a sketch entity, otherwise its sketch curve's
    /// constraints; callers read these before adyk removes that curve.
    /// </summary>
    private Constraint[] GetSketchConstraints(Entity entity)
    {
        if (!entity.IsSketchEntity())
        {
            return null;
        }
        return ((SketchCurve)entity.acqx()).Constraints;
    }

    /// <summary>
    /// Arc version of the three cases. A split yields arc4 from the start to lowerParam and arc5
    /// from upperParam to the end, both on the same plane and radius. In sketch mode their centers
    /// are joined, old constraints are cloned onto them, and an equal constraint ties them.
    /// </summary>
    private bool TrimArc(Arc arc, double lowerParam, double upperParam, Entity lowerBoundary, Entity upperBoundary, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var atLow = Utility.Compare(Tolerance, lowerParam, arc.Domain.Low) == 0;
        var atHigh = Utility.Compare(Tolerance, upperParam, arc.Domain.High) == 0;
        if (atLow && atHigh)
        {
            return false;
        }
        SketchCurve sketchCurve = null;
        if (HasSketch())
        {
            sketchCurve = (SketchCurve)arc.acqx();
            if (sketchCurve == null)
            {
                return false;
            }
        }
        var sketchArc = sketchCurve as SketchArc;
        if (atLow || atHigh)
        {
            if (atLow)
            {
                if (_previewOnly)
                {
                    // Preview builds a separate arc from the cut to the end and leaves the picked
                    // arc untouched.
                    previewEntities.Add(new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.PointAt(upperParam), arc.EndPoint));
                    return true;
                }
                if (HasSketch())
                {
                    sketchArc.StartPoint.SetPosition(arc.PointAt(upperParam));
                    _sketch.adyl(sketchArc.StartPoint);
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchArc.StartPoint, sketchArc, arc.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(arc), upperBoundary);
                    }
                }
                else
                {
                    // Plain mode uses a temporary arc only for its domain, which is then applied
                    // to the existing entity.
                    var arc2 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.PointAt(upperParam), arc.EndPoint);
                    arc.Domain = arc2.Domain;
                }
            }
            else
            {
                if (_previewOnly)
                {
                    previewEntities.Add(new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.StartPoint, arc.PointAt(lowerParam)));
                    return true;
                }
                if (HasSketch())
                {
                    sketchArc.EndPoint.SetPosition(arc.PointAt(lowerParam));
                    _sketch.adyl(sketchArc.EndPoint);
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchArc.EndPoint, sketchArc, arc.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(arc), lowerBoundary);
                    }
                }
                else
                {
                    var arc3 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.StartPoint, arc.PointAt(lowerParam));
                    arc.Domain = arc3.Domain;
                }
            }
            if (HasSketch())
            {
                foreach (var constraint in sketchCurve.Constraints)
                {
                    if (constraint is LengthConstraint)
                    {
                        _sketch.adym(constraint);
                    }
                }
            }
        }
        else
        {
            var arc4 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.StartPoint, arc.PointAt(lowerParam));
            var arc5 = new Arc(arc.Plane, arc.Plane.Origin, arc.Radius, arc.PointAt(upperParam), arc.EndPoint);
            if (_previewOnly)
            {
                previewEntities.Add(arc4);
                previewEntities.Add(arc5);
                return true;
            }
            if (HasSketch())
            {
                // The first piece keeps the old center and start SketchPoints; the second gets a
                // new center and start but reuses the old end point.
                AddSketchArc(arc4, sketchArc.Center, sketchArc.StartPoint, arc4.EndPoint);
                var sketchArc1 = arc4.acqx() as SketchArc;

                AddSketchArc(arc5, arc5.Center, arc5.StartPoint, sketchArc.EndPoint);
                var sketchArc2 = arc5.acqx() as SketchArc;

                if (lowerBoundary != null)
                {
                    if (!JoinCoincidentPointOn(sketchArc1.EndPoint, sketchArc, arc.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(arc4), lowerBoundary);
                    }
                }
                if (upperBoundary != null)
                {
                    if (!JoinCoincidentPointOn(sketchArc2.StartPoint, sketchArc, arc.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(arc5), upperBoundary);
                    }
                }

                // The second piece's center is new, so it is joined to the first piece's center.
                _sketch.AddConstraintJoin(_sketch.CenterPoint((Circle)arc4), _sketch.CenterPoint((Circle)arc5));

                // find the sub-array of constraints to be applied to the two new curves
                var constraints = GetSketchConstraints(arc);

                // delete the old curve (and relative constraints)
                _sketch.adyk(arc, false);

                // and try to re-create the old constraints
                CloneConstraints(constraints, arc, arc4, arc5, sketchArc1, sketchArc2, sketchArc);

                // Added after the cloned constraints, this equal constraint ties the two pieces
                // together alongside the joined centers.
                _sketch.AddConstraintEqual(arc4, arc5, true);
            }
            else
            {
                // Plain mode: the original arc becomes the first piece by taking arc4's domain,
                // and arc5 is the one new entity.
                arc.Domain = arc4.Domain;
                arc5.CopyAttributes(arc);
                addedEntities.Add(arc5);
            }
        }
        return true;
    }

    /// <summary>
    /// Starts a trim from a screen position. It hit-tests the position and rejects anything that is
    /// not a curve, as well as Point entities. In sketch mode it also rejects curves that are not
    /// sketch entities, construction curves, entities without a sketch item and fixed ones. The
    /// pick is then projected onto _plane and, when a current transformation is set, moved by its
    /// inverse so it matches the entity's coordinates. Returns false when nothing was trimmed.
    /// </summary>
    public bool PickCurveAtScreenPoint(System.Drawing.Point screenPoint, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var selectionObject = ((IWorkspaceInternal)_design).GetItemUnderMouseCursor(screenPoint, true);
        if (selectionObject == null || selectionObject.Item == null)
        {
            return false;
        }
        if (!(selectionObject.Item is Entity entity) || !(entity is ICurve curve) || entity is Point)
        {
            return false;
        }
        if (HasSketch())
        {
            if (!entity.IsSketchEntity() || entity.IsConstruction())
            {
                // material or construction curve (reference)
                return false;
            }
            if (entity.acqx() == null)
            {
                // there is no sketch entity under the cursor
                return false;
            }
            if (entity.IsFixed())
            {
                // the selected sketch entity is fixed
                return false;
            }
        }
        if (!_design.ScreenToPlane(screenPoint, _plane, out Point3D point))
        {
            return false;
        }
        if (_design.CurrentTransformation != null)
        {
            point.TransformBy(((IWorkspaceInternal)_design).CurrentTransformationInverse);
        }
        // A fresh dictionary for each pick, so cuts found for one curve never leak into the next
        // pick.
        var dictionary = new Dictionary<Entity, Point3D[]>();
        return TrimBetweenIntersections(curve, point, dictionary, addedEntities, previewEntities);
    }
    /// <summary>
    /// Lets a plane-coordinate pick reuse the screen path. The point is mapped to world
    /// coordinates, then to viewport coordinates, and Y is flipped against the viewport height: a
    /// height of 600 and Y of 150 give row 450. Preview entities go into a throwaway list.
    /// </summary>
    public bool PickCurveAtPlanePoint(Point2D planePoint, List<Entity> addedEntities)
    {
        var point = _plane.PointAt(planePoint);
        Point3D screenPoint = _design.ActiveViewport.WorldToScreen(point);
        System.Drawing.Point screenPoint2 = new System.Drawing.Point(Convert.ToInt32(screenPoint.X), _design.ActiveViewport.Size.Height - Convert.ToInt32(screenPoint.Y));

        return PickCurveAtScreenPoint(screenPoint2, addedEntities, new List<Entity>());
    }

    /// <summary>
    /// Finds the two cut parameters around the pick and hands them, with their points and cutting
    /// entities, to TrimCurve.
    /// </summary>
    private bool TrimBetweenIntersections(ICurve curve, Point3D pickPoint, Dictionary<Entity, Point3D[]> intersections, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var curveEntity = (Entity)curve;
        // pickParam is the parameter of the curve point closest to the pick; it is compared
        // against the sorted cut parameters below.
        curve.ClosestPointTo(pickPoint, out double pickParam);
        FindIntersections(intersections, curve);
        // With no cutting curves there is nothing to trim between, so the pick fails even on an
        // open curve.
        if (intersections.Count == 0)
        {
            return false;
        }
        var list = new List<Tuple<double, Point3D, Entity>>(intersections.Count + 2);
        CollectParameters(list, curve, intersections);
        // These defaults hold the first and last sorted entries; they are used only when no pair
        // brackets the pick.
        var intersectionU = list.First().Item1;
        var entity = list.First().Item3;
        var intersectionU2 = list.Last().Item1;
        var entity2 = list.Last().Item3;
        Entity lowerEntity = null;
        Entity upperEntity = null;
        var point3D = list.First().Item2;
        var point3D2 = list.Last().Item2;
        var found = false;
        // Strict comparisons: the first pair with one parameter below pickParam and the next above
        // it gives the span to remove. For an open curve with domain 0..10 and cuts at 3 and 7, a
        // pick at 5 selects 3..7. A pick at 1 selects 0..3, whose lower side is a domain end with
        // a null entity.
        for (var i = 0; i < list.Count - 1; i++)
        {
            if (list[i].Item1 < pickParam && list[i + 1].Item1 > pickParam)
            {
                found = true;
                intersectionU = list[i].Item1;
                point3D = list[i].Item2;
                lowerEntity = list[i].Item3;
                intersectionU2 = list[i + 1].Item1;
                point3D2 = list[i + 1].Item2;
                upperEntity = list[i + 1].Item3;
                break;
            }
        }
        // No bracket means the pick lies before the first or after the last cut on a closed curve
        // that has no domain-end entries. The last entry is passed as lower and the first as
        // upper, so the removed span wraps over the domain seam. Cuts at 1 and 4 with a pick at 5
        // give lower 4 and upper 1.
        if (!found)
        {
            return TrimCurve(curveEntity, intersectionU2, intersectionU, point3D, point3D2, entity2, entity, addedEntities, previewEntities);
        }
        return TrimCurve(curveEntity, intersectionU, intersectionU2, point3D, point3D2, lowerEntity, upperEntity, addedEntities, previewEntities);
    }

    /// <summary>
    /// Dispatches on the entity type. Arc is tested before Circle and EllipticalArc before Ellipse,
    /// because the code treats an Arc as a Circle and an EllipticalArc as an Ellipse (see the casts
    /// in the split branches). A Curve goes to TrimSpline and any other ICurve to TrimGenericCurve.
    /// </summary>
    private bool TrimCurve(Entity entity, double lowerParam, double upperParam, Point3D lowerPoint, Point3D upperPoint, Entity lowerBoundary, Entity upperBoundary, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        Arc arc = entity as Arc;
        bool trimmed;
        if (arc != null)
        {
            trimmed = TrimArc(arc, lowerParam, upperParam, lowerBoundary, upperBoundary, addedEntities, previewEntities);
        }
        else
        {
            Circle circle = entity as Circle;
            if (circle != null)
            {
                trimmed = TrimCircle(circle, lowerParam, upperParam, lowerBoundary, upperBoundary, previewEntities);
            }
            else
            {
                Line line = entity as Line;
                if (line != null)
                {
                    trimmed = TrimLine(line, lowerParam, upperParam, lowerBoundary, upperBoundary, addedEntities, previewEntities);
                }
                else
                {
                    EllipticalArc ellipticalArc = entity as EllipticalArc;
                    if (ellipticalArc != null)
                    {
                        trimmed = TrimEllipticalArc(ellipticalArc, lowerParam, upperParam, lowerBoundary, upperBoundary, addedEntities, previewEntities);
                    }
                    else
                    {
                        Ellipse ellipse = entity as Ellipse;
                        if (ellipse != null)
                        {
                            trimmed = TrimEllipse(ellipse, lowerParam, upperParam, lowerBoundary, upperBoundary, previewEntities);
                        }
                        else
                        {
                            Curve curve = entity as Curve;
                            trimmed = ((curve == null) ? TrimGenericCurve((ICurve)entity, lowerParam, upperParam, addedEntities, previewEntities) : TrimSpline(curve, lowerParam, upperParam, lowerBoundary, upperBoundary, addedEntities, previewEntities));
                        }
                    }
                }
            }
        }
        // The sketch is updated once, here, after a real non-preview trim rather than inside each
        // routine.
        if (HasSketch() & trimmed && !_previewOnly)
        {
            _sketch.UpdateAndInvalidate();
        }
        return trimmed;
    }
    /// <summary>
    /// Spline version of the three cases, computed on a clone. A shortening in sketch mode reshapes
    /// the existing sketch spline in place. A split adds two new sketch splines tied to the old end
    /// points and removes the old one. Plain mode trims the curve itself and adds the second piece
    /// to addedEntities.
    /// </summary>
    private bool TrimSpline(Curve curve, double lowerParam, double upperParam, Entity lowerBoundary, Entity upperBoundary, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var atLow = Utility.Compare(Tolerance, lowerParam, curve.Domain.Low) == 0;
        var atHigh = Utility.Compare(Tolerance, upperParam, curve.Domain.High) == 0;
        if (atLow && atHigh)
        {
            return false;
        }
        SketchSpline sketchSpline = null;
        if (HasSketch())
        {
            sketchSpline = curve.acqx() as SketchSpline;
        }
        // The clone is trimmed, so the preview or the new control point positions come from it
        // while the original stays intact until the sketch branch copies them over.
        var trimmedCurve = curve.Clone() as Curve;
        if (atLow || atHigh)
        {
            if (atLow)
            {
                trimmedCurve.TrimAt(upperParam, keep_first: true);
                if (_previewOnly)
                {
                    previewEntities.Add(trimmedCurve);
                    return true;
                }
                if (HasSketch())
                {
                    // Entities that adwi lists for the curve are passed to adwk and deleted;
                    // AddControlPolygon later builds fresh construction lines for the reshaped
                    // spline.
                    var entities = _sketch.adwi(curve);
                    foreach (var entity in entities)
                    {
                        _sketch.adwk(entity, curve);
                        _sketch.DeleteEntity(entity);
                    }

                    // Every constraint on the start point is removed because that point is about
                    // to be moved to the cut.
                    foreach (var constraint in sketchSpline.StartPoint.Constraints)
                    {
                        _sketch.adym(constraint);
                    }
                    // Tangent constraints at parameter 0 are removed for this start-side trim; the
                    // end-side trim below uses 1.
                    RemoveTangentConstraints(sketchSpline, 0);
                    // Vertices are read before the control points move; AddControlPolygon pairs
                    // them into its lines.
                    var vertices = sketchSpline.Vertices.ToArray();
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchSpline.StartPoint, sketchSpline, curve.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(curve), upperBoundary);
                    }
                    // Uses the same index j for both arrays, so the trimmed copy must not have
                    // more control points than the sketch spline.
                    for (var j = 0; j < trimmedCurve.ControlPoints.Length; j++)
                    {
                        sketchSpline.ControlPoints[j].SetPosition(trimmedCurve.ControlPoints[j].Euclid);
                    }
                    // propagate the trimmed definition to the original curve
                    curve.KnotVector = trimmedCurve.KnotVector;
                    // Rebuilds the construction control polygon removed above, from the vertices
                    // read before the move.
                    AddControlPolygon(curve, vertices);
                }
                else
                {
                    // Plain mode applies the same trim directly to the entity.
                    curve.TrimAt(upperParam, keep_first: true);
                }
            }
            else
            {
                trimmedCurve.TrimAt(lowerParam, keep_first: false);
                if (_previewOnly)
                {
                    previewEntities.Add(trimmedCurve);
                    return true;
                }
                if (HasSketch())
                {
                    var entities = _sketch.adwi(curve);
                    foreach (var entity in entities)
                    {
                        _sketch.adwk(entity, curve);
                        _sketch.DeleteEntity(entity);
                    }

                    // Mirror of the start-side case: every constraint on the end point is removed
                    // before that point moves.
                    foreach (var constraint in sketchSpline.EndPoint.Constraints)
                    {
                        _sketch.adym(constraint);
                    }
                    RemoveTangentConstraints(sketchSpline, 1);
                    var vertices2 = sketchSpline.Vertices.ToArray();
                    // points could have been coincident .....
                    if (!JoinCoincidentPointOn(sketchSpline.EndPoint, sketchSpline, curve.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(curve), lowerBoundary);
                    }
                    // Uses the same index k for both arrays, so the same count precondition holds
                    // as in the start-side case.
                    for (var k = 0; k < trimmedCurve.ControlPoints.Length; k++)
                    {
                        sketchSpline.ControlPoints[k].SetPosition(trimmedCurve.ControlPoints[k].Euclid);
                    }
                    // propagate the trimmed definition to the original curve
                    curve.KnotVector = trimmedCurve.KnotVector;
                    AddControlPolygon(curve, vertices2);
                }
                else
                {
                    curve.TrimAt(lowerParam, keep_first: false);
                }
            }
        }
        else
        {
            // curve2 is cloned from the untouched original, so the two trims below cut two full
            // copies at different parameters.
            var curve2 = curve.Clone() as Curve;

            trimmedCurve.TrimAt(upperParam, keep_first: true);
            curve2.TrimAt(lowerParam, keep_first: false);
            if (_previewOnly)
            {
                previewEntities.Add(trimmedCurve);
                previewEntities.Add(curve2);
                return true;
            }
            if (HasSketch())
            {
                // curve3 is the piece attached to the original start point and curve4 the one
                // attached to the original end point, matching the lower and upper boundaries
                // below.
                var curve3 = curve2;
                var curve4 = trimmedCurve;

                AddSketchSpline(curve3, sketchSpline.StartPoint, true);
                AddSketchSpline(curve4, sketchSpline.EndPoint, false);

                var sketchSpline2 = curve3.acqx() as SketchSpline;
                var sketchSpline3 = curve4.acqx() as SketchSpline;
                if (lowerBoundary != null)
                {
                    if (!JoinCoincidentPointOn(sketchSpline2.EndPoint, sketchSpline, sketchSpline.PointAt(lowerParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.EndPoint(curve3), lowerBoundary);
                    }
                }
                if (upperBoundary != null)
                {
                    if (!JoinCoincidentPointOn(sketchSpline3.StartPoint, sketchSpline, sketchSpline.PointAt(upperParam)))
                    {
                        _sketch.AddConstraintPointOn(_sketch.StartPoint(curve4), upperBoundary);
                    }
                }

                // Each new spline gets its own construction control polygon built from its own
                // vertices.
                AddControlPolygon(curve3, sketchSpline2.Vertices.ToArray());
                AddControlPolygon(curve4, sketchSpline3.Vertices.ToArray());

                // find the sub-array of constraints to be applied to the two new curves
                var constraints = GetSketchConstraints(curve);

                // delete the old curve (and relative constraints)
                _sketch.adyj(sketchSpline.ControlPoints[1].alhb());
                // Together with the call above, this applies adyj to the old spline's control
                // points 1 and 2 before the curve is removed, so the old spline needs at least
                // three control points here.
                _sketch.adyj(sketchSpline.ControlPoints[2].alhb());
                _sketch.adyk(curve, false);

                // Old constraints other than length constraints are re-created on whichever new
                // spline suits their parameter.
                CloneConstraints(constraints, curve, curve3, curve4, sketchSpline2, sketchSpline3, sketchSpline);
            }
            else
            {
                // Plain mode: curve2 was cloned before this trim, so it is cut from the full curve
                // while the original keeps the other piece.
                curve.TrimAt(upperParam, keep_first: true);
                curve2.CopyAttributes(curve);
                addedEntities.Add(curve2);
            }
        }
        return true;
    }

    /// <summary>
    /// Fallback for any other ICurve, with no sketch handling, so even in sketch mode it edits the
    /// curve entity directly. It uses the same three cases, trimming clones for preview and the
    /// curve itself otherwise.
    /// </summary>
    private bool TrimGenericCurve(ICurve curve, double lowerParam, double upperParam, List<Entity> addedEntities, List<Entity> previewEntities)
    {
        var atLow = Utility.Compare(Tolerance, lowerParam, curve.Domain.Low) == 0;
        var atHigh = Utility.Compare(Tolerance, upperParam, curve.Domain.High) == 0;
        if (atLow && atHigh)
        {
            return false;
        }
        var iCurve = curve.Clone() as ICurve;
        if (atLow || atHigh)
        {
            if (atLow)
            {
                iCurve.TrimAt(upperParam, keep_first: true);
                if (_previewOnly)
                {
                    previewEntities.Add((Entity)iCurve);
                    return true;
                }
                curve.TrimAt(upperParam, keep_first: true);
            }
            else
            {
                iCurve.TrimAt(lowerParam, keep_first: false);
                if (_previewOnly)
                {
                    previewEntities.Add((Entity)iCurve);
                    return true;
                }
                curve.TrimAt(lowerParam, keep_first: false);
            }
        }
        else
        {
            var iCurve2 = curve.Clone() as ICurve;
            iCurve.TrimAt(upperParam, keep_first: true);
            iCurve2.TrimAt(lowerParam, keep_first: false);
            if (_previewOnly)
            {
                previewEntities.Add((Entity)iCurve);
                previewEntities.Add((Entity)iCurve2);
                return true;
            }
            curve.TrimAt(upperParam, keep_first: true);
            ((Entity)iCurve2).CopyAttributes((Entity)curve);
            // iCurve2 was cloned before the original was trimmed, so its piece comes from the full
            // curve; attributes are copied so it matches the original.
            addedEntities.Add((Entity)iCurve2);
        }
        return true;
    }

    /// <summary>
    /// Removes at most two tangent constraints on spline: the first where spline is the first
    /// entity with FirstParam equal to parameter, and the first where it is the second entity with
    /// SecondParam equal. The parameters are compared by exact equality.
    /// </summary>
    private void RemoveTangentConstraints(SketchSpline spline, double parameter)
    {
        var constraint = spline.Constraints.Where(ca => ca is TangentConstraint tangent && tangent.GetEntities()[0] == spline &&
            tangent.FirstParam == parameter).FirstOrDefault();

        var constraint2 = spline.Constraints.Where(ca => ca is TangentConstraint tangent && tangent.GetEntities()[1] == spline &&
            tangent.SecondParam == parameter).FirstOrDefault();

        if (constraint != null)
        {
            _sketch.adym(constraint);
        }
        if (constraint2 != null)
        {
            _sketch.adym(constraint2);
        }
    }

    private void AddControlPolygon(Curve curve, SketchPoint[] vertices)
    {
        for (var i = 0; i < vertices.Length - 1; i += 2)
        {
            var line = _sketch.AddLine(vertices[i].PlanePosition, vertices[i + 1].PlanePosition);
            _sketch.AddConstraintJoin(_sketch.StartPoint(line), vertices[i].alhb());
            _sketch.AddConstraintJoin(_sketch.EndPoint(line), vertices[i + 1].alhb());
            _sketch.SetConstruction(line);
            _sketch.adwj(line, curve);
        }
    }

    /// <summary>
    /// Fills parameters with one entry per cut point: its parameter on curve, the point, and the
    /// cutting entity. The list is sorted ascending by parameter.
    /// </summary>
    private void CollectParameters(List<Tuple<double, Point3D, Entity>> parameters, ICurve curve, Dictionary<Entity, Point3D[]> intersections)
    {
        // Open curves get their domain ends as entries with a null entity, so a pick before the
        // first cut or after the last trims back to that end.
        if (!curve.IsClosed)
        {
            parameters.Add(new Tuple<double, Point3D, Entity>(curve.Domain.Low, curve.StartPoint, null));
        }
        foreach (var item in intersections)
        {
            foreach (var point in item.Value)
            {
                var u = 0.0;
                var interPoint = (point as InterPoint);
                // An InterPoint's own u value is used as the parameter; other points, such as
                // endpoints found through point-on constraints, are projected onto the curve to
                // find it.
                if (interPoint != null)
                {
                    u = interPoint.u;
                }
                else
                {
                    curve.ClosestPointTo(point, out u);
                }
                parameters.Add(new Tuple<double, Point3D, Entity>(u, point, item.Key));
            }
        }

        if (!curve.IsClosed)
        {
            parameters.Add(new Tuple<double, Point3D, Entity>(curve.Domain.High, curve.EndPoint, null));
        }
        // Closed curves other than circles and ellipses get both domain ends in plain mode, so a
        // pick between the last cut and the seam brackets up to High instead of wrapping. Circles,
        // ellipses and closed sketch curves get no such entries and use the wrap case.
        if (!HasSketch() && curve.IsClosed && !(curve is Circle) && !(curve is Ellipse))
        {
            parameters.Add(new Tuple<double, Point3D, Entity>(curve.Domain.High, curve.EndPoint, null));
            parameters.Add(new Tuple<double, Point3D, Entity>(curve.Domain.Low, curve.StartPoint, null));
        }
        // Sorting by parameter alone makes neighbouring entries the candidate cut pairs in
        // TrimBetweenIntersections.
        parameters.Sort((Tuple<double, Point3D, Entity> l, Tuple<double, Point3D, Entity> m) => l.Item1.CompareTo(m.Item1));
    }

    /// <summary>
    /// Maps each other visible curve to the points where it cuts curve, skipping curve itself and
    /// Point entities. In sketch mode only non-construction sketch curves count, and an endpoint of
    /// another curve held on curve by a point-on constraint also counts as a cut.
    /// </summary>
    private void FindIntersections(Dictionary<Entity, Point3D[]> intersections, ICurve curve)
    {
        // When acqx returns null, sketchCurve is null and the ISketchCurve tests below are false.
        var sketchCurve = (SketchCurve)((Entity)curve).acqx();
        // In sketch mode only the sketch's curves are candidates; otherwise every design entity
        // is.
        var list = HasSketch() ? _sketch.CurveList.Cast<Entity>().ToList() : _design.Entities.ToList();
        foreach (var entity in list)
        {
            if (entity is ICurve iCurve && iCurve != curve && !(entity is Point))
            {
                if (!HasSketch() || entity.IsSketchEntity() && !entity.IsConstruction())
                {
                    if (entity.IsVisible(_design.Layers))
                    {
                        var points = new List<Point3D>();
                        if (HasSketch())
                        {
                            if (entity.acqx() is ISketchCurve otherSketchCurve)
                            {
                                // Endpoints resting on the picked curve through a
                                // PointOnConstraint are added as cuts even if IntersectWith does
                                // not report them.
                                if (_sketch.Sketch.Constraints.Any(ca => ca is PointOnConstraint pointOn && pointOn.Point == otherSketchCurve.StartPoint && pointOn.Curve == sketchCurve))
                                {
                                    points.Add(iCurve.StartPoint);
                                }
                                if (_sketch.Sketch.Constraints.Any(ca => ca is PointOnConstraint pointOn && pointOn.Point == otherSketchCurve.EndPoint && pointOn.Curve == sketchCurve))
                                {
                                    points.Add(iCurve.EndPoint);
                                }
                            }
                        }

                        var array = curve.IntersectWith(iCurve, 0, true);
                        // The dropped points are the picked curve's own start and end, so an
                        // endpoint shared with a neighbour is not taken as a cut.
                        if (HasSketch() && sketchCurve is ISketchCurve)
                        {
                            // avoid problems in sketch mode...
                            array = array.Where(p => p != curve.StartPoint && p != curve.EndPoint).ToArray();
                        }
                        if (array.Length != 0)
                        {
                            foreach (var value in array)
                            {
                                // Invalid points are skipped, and in sketch mode the picked
                                // curve's start and end are excluded again, this time through
                                // Equals.
                                if (value.IsValid())
                                {
                                    if (!HasSketch() || !(sketchCurve is ISketchCurve) || (!value.Equals(curve.StartPoint) && !value.Equals(curve.EndPoint)))
                                    {
                                        points.Add(value);
                                    }
                                }
                            }
                        }

                        // Only curves that give at least one cut point become keys, so
                        // intersections.Count counts cutting curves, not points.
                        if (points.Count > 0)
                        {
                            intersections.Add(entity, points.ToArray());
                        }
                    }
                }
            }
        }
    }
}
