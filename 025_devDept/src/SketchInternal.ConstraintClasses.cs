/*
 * Defines a solver constraint that links two sketch curves by a distance measured between their
 * curve vectors and offset by both radii, producing one residual expression. The constructor
 * registers the curves in order, so indices 0 and 1 in GetExpressions and GetTransformation always
 * refer to them. The stored side mode picks which sign combination of distance and radii is used.
 * When the two centers coincide, the constraint switches to a radius-difference form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

/// <summary>
/// Distance constraint between two 2d curves, measured from their centers and radii. <para/>
/// When both curves are arcs or circles sharing the same center, the distance is the difference of their radii.
/// </summary>
[Serializable]
internal sealed class CenterDistanceConstraint : ValueConstraint
{
    internal enum PointSide : byte
    {
        Outside         = 11,
        FirstInside     = 12,
        SecondInside    = 13,
    }

    /// <summary>
    /// Starts at zero, which matches no named member. Until SetInsideSide or SetMode assigns a
    /// side, the general branch yields no expression and the common-center branch yields r1 - r0 -
    /// W.
    /// </summary>
    private PointSide insideSide;

    /// <summary>
    /// CenterDistanceConstraint constructor.
    /// </summary>
    /// <param name="sketchInternal">Parent sketch.</param>
    internal CenterDistanceConstraint(SketchInternal sketchInternal)
        : base(sketchInternal) { }

    /// <summary>
    /// CenterDistanceConstraint constructor.
    /// </summary>
    /// <param name="sketchInternal">Parent sketch for this object.</param>
    /// <param name="curve0">The first curve.</param>
    /// <param name="curve1">The second curve.</param>
    internal CenterDistanceConstraint(SketchInternal sketchInternal, SketchCurve curve0, SketchCurve curve1) : base(sketchInternal)
    {
        Add(curve0);
        Add(curve1);
        // Every expression subtracts value.W, so the residual is zero when the measured quantity
        // equals W.
        value.W = 1;
        GetExpNumComponents();
        CalcCoeffs();
    }

    /// <summary>
    /// On which side (relative to first curve) of the second curve the distance is measured.
    /// </summary>
    internal PointSide GetInsideSide()
    {
        return insideSide;
    }

    internal void SetInsideSide(PointSide side)
    {
        insideSide = side;
    }

    internal override Enum GetMode()
    {
        return GetInsideSide();
    }

    internal override void SetMode(Enum mode)
    {
        // Counterpart of GetMode, letting base-class code store and restore the side as a plain
        // Enum.
        SetInsideSide((PointSide)mode);
    }

    private SketchPoint GetCenter(SketchCurve curve)
    {
        // Only circles and arcs give a center here; any other curve gives null, which
        // HasCommonCenter treats as having no shared center.
        if (curve is SketchCircle)
            return (curve as SketchCircle).Center;
        else if (curve is SketchArc)
            return (curve as SketchArc).Center;

        return null;
    }

    private bool HasCommonCenter(SketchCurve cr0, SketchCurve cr1)
    {
        SketchPoint center0 = GetCenter(cr0);
        SketchPoint center1 = GetCenter(cr1);

        // Locations are compared, not references, so two distinct points at the same place count
        // as a common center.
        return center0 != null && center1 != null && center0.EqualLocation(center1);
    }

    internal override IEnumerable<Exp> GetExpressions()
    {
        SketchCurve curve0 = this[0];
        SketchCurve curve1 = this[1];

        Exp r0 = curve0.Radius;
        Exp r1 = curve1.Radius;

        // special case when both curve are arcs or circles with same center
        if (HasCommonCenter(curve0, curve1))
        {
            // Example: radii 5 and 3 with FirstInside give 5 - 3 - W, which is zero at W = 2; any
            // other mode gives 3 - 5 - W, which needs W = -2.
            if (GetInsideSide() == PointSide.FirstInside)
                yield return r0 - r1 - value.W;
            else
                yield return r1 - r0 - value.W;

            yield break;
        }

        // t is the planar length of the difference between the two curves' vector expressions in
        // the sketch plane.
        Exp t = (SketchPointVectors.GetCurve(curve0, SketchInternal.plane) - SketchPointVectors.GetCurve(curve1, SketchInternal.plane)).LengthXY();
        switch (GetInsideSide())
        {
            case PointSide.Outside:
                // Example: t = 10, r0 = 3 and r1 = 2 leave a gap of 5 between the curves, so the
                // residual is zero at W = 5.
                yield return t - r0 - r1 - value.W;
                break;
            case PointSide.FirstInside:
                // Measures the clearance r1 - r0 - t, so curve0 lies within curve1.
                yield return r1 - r0 - t - value.W;
                break;
            case PointSide.SecondInside:
                yield return r0 - r1 - t - value.W;
                break;
        }
        yield break;
    }

    private protected override Transformation GetTransformation()
    {
        SketchCurve       curve0 = this[0];
        SketchCurve       curve1 = this[1];
        // Tangents here are taken without a plane, unlike the curve vectors in GetExpressions.
        Vector3D     firstVec1 = SketchPointVectors.GetCurve(curve0, null).GetTangent();
        Vector3D     secondVec1 = SketchPointVectors.GetCurve(curve1, null).GetTangent();

        // special case when both curve are arcs or circles with same center
        if (HasCommonCenter(curve0, curve1))
        {
            // With a shared center the second tangent is ignored, and the sketch plane
            // transformation is combined with a translation by the first curve's tangent.
            return VectorMath.ToTransformation(SketchInternal.plane) * new Translation(firstVec1);
        }

        return GetConstraintTransformation(firstVec1, secondVec1, SketchInternal.plane);
    }
}
