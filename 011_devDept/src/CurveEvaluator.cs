using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;

internal static class CurveEvaluator
{
    public static ExpVector ToExpVector(this SketchCurve curve, Scalar t)
    {
        return curve.ToExpVectorInFrame(t, curve.GetAxesType());
    }

    public static ExpVector ToExpVectorInFrame(this SketchCurve curve, Scalar t, IVectorSet frame)
    {
        if (curve.GetAxesType() != null)
        {
            ExpVector tangent = curve.TangentAt(t);
            if (tangent == null) return null;
            // With axes set, the result is the tangent crossed with Z, a direction perpendicular
            // to the tangent in the XY plane; a null tangent yields null.
            ExpVector direction = ExpVector.Cross(tangent, (ExpVector)Vector3D.AxisZ);
            if (frame == curve.GetAxesType())
                return direction;
            return TransformationFactory.ChangeCsDirectionCopy(frame, direction, curve.GetAxesType());
        }

        // The expression is built against a fresh parameter and t is substituted afterwards, so
        // t's own dependencies do not get mixed into the reparameterised terms.
        Param zero = new Param(StringResources.GetString(922895066), true);
        ExpVector point = curve.EvaluateAt(zero);

        ExpVector flat = new ExpVector(point.x.ReParam(zero).ReParam(zero), point.y.ReParam(zero).ReParam(zero), point.z.ReParam(zero).ReParam(zero));
        flat.x.ModifyValues(zero, t);
        flat.y.ModifyValues(zero, t);
        flat.z.ModifyValues(zero, t);

        // A null frame returns the expression without a coordinate change.
        if (frame == null) return flat;
        return TransformationFactory.ChangeCsName(frame, flat);
    }

    public static bool HasEndpoints(this SketchCurve curve)
    {
        return curve.GetInverseLookup() != null && curve.GetEvaluation() != null;
    }

    public static bool IsSameCurve(this SketchCurve s, SketchCurve o)
    {
        if (s == null) return o == null;
        if (o == null) return s == null;
        // Distinct instances count as the same curve when their runtime type and ObjectId both
        // match.
        return ReferenceEquals(s, o) || s.GetType() == o.GetType() && s.ObjectId == o.ObjectId;
    }

    public static ExpVector FirstVector(this SketchCurve curve, IVectorSet frame)
    {
        using (IEnumerator<ExpVector> newPointEnum = curve.EnumerateVectors(frame).GetEnumerator())
        {
            newPointEnum.MoveNext();
            return newPointEnum.Current;
        }
    }

    public static ExpVector EndVectorInFrame(this SketchCurve curve, IVectorSet frame)
    {
        var evaluation = curve.GetEvaluation();

        return evaluation != null ? TransformationFactory.ChangeCsCopy(frame, evaluation, curve.GetAxesType()) : null;
    }

    /// <summary>
    /// Lazy: frames are compared by reference, and when they match the curve's own tuples are
    /// yielded without a change of coordinates.
    /// </summary>
    public static IEnumerable<ExpVector> EnumerateVectors(this SketchCurve curve, IVectorSet frame)
    {
        if (frame == curve.GetAxesType())
        {
            foreach (ExpVector expVector in curve.YieldCurveNTuple())
            {
                yield return expVector;
            }
        }
        else
        {
            foreach (ExpVector expVector1 in curve.YieldCurveNTuple())
            {
                yield return TransformationFactory.ChangeCsCopy(frame, expVector1, curve.GetAxesType());
            }
        }
    }

    public static ExpVector GetPointInFrame(this SketchCurve curve, Scalar t, IVectorSet frame)
    {
        if (frame == curve.GetAxesType())
            return curve.EvaluateAt(t);

        return TransformationFactory.ChangeCsCopy(frame, curve.EvaluateAt(t), curve.GetAxesType());
    }

    public static ExpVector GetTangentInFrame(this SketchCurve curve, Scalar t, IVectorSet frame)
    {
        if (frame == curve.GetAxesType())
            return curve.TangentAt(t);

        return TransformationFactory.ChangeCsDirectionCopy(frame, curve.TangentAt(t), curve.GetAxesType());
    }
    public static ExpVector OffsetPoint(this SketchCurve curve, Scalar t, Scalar distance, IVectorSet frame)
    {
        // Same frame as the curve skips both coordinate changes; the offset runs along the unit
        // vector from ToExpVector.
        if (frame == curve.GetAxesType())
            return curve.EvaluateAt(t) + curve.ToExpVector(t).Normalize() * distance;
        return curve.GetPointInFrame(t, frame) + curve.ToExpVectorInFrame(t, frame).Normalize() * distance;
    }

    /// <summary>
    /// Second tuple minus first, both moved into frame first.
    /// </summary>
    public static ExpVector GetSegmentVector(this SketchCurve curve, IVectorSet frame)
    {
        using var newPointEnum = curve.YieldCurveNTuple().GetEnumerator();
        newPointEnum.MoveNext();
        var firstPoint = TransformationFactory.ChangeCsCopy(frame, newPointEnum.Current, curve.GetAxesType());
        newPointEnum.MoveNext();
        var lastPoint = TransformationFactory.ChangeCsCopy(frame, newPointEnum.Current, curve.GetAxesType());
        return (lastPoint - firstPoint);
    }

    public static ExpVector VectorAtIndex(this SketchCurve curve, int vertNumber, IVectorSet frame)
    {
        using var newPointEnum = curve.YieldCurveNTuple().GetEnumerator();
        var res = -1;

        // vertNumber is zero-based: for 2, MoveNext runs three times and Current is the third
        // tuple.
        while (res < vertNumber && newPointEnum.MoveNext())
            res++;

        return TransformationFactory.ChangeCsCopy(frame, newPointEnum.Current, curve.GetAxesType());
    }

    public static Vector3D PositionAtIndex(this SketchCurve curve, int vertNumber, IVectorSet frame)
    {
        using var newPointEnum = curve.YieldCurveNTuple().GetEnumerator();
        var res = -1;

        while (res < vertNumber && newPointEnum.MoveNext())
            res++;

        return TransformationFactory.ChangeCsCopy(frame, newPointEnum.Current.ToVector3D(), curve.GetAxesType());
    }

    public static ExpVector FirstVectorInFrame(this SketchCurve curve, IVectorSet frame)
    {
        using var fte = curve.YieldCurveNTuple().GetEnumerator();
        fte.MoveNext();
        return TransformationFactory.ChangeCsCopy(frame, fte.Current, curve.GetAxesType());
    }
    public static ExpVector SecondVectorInFrame(this SketchCurve curve, IVectorSet frame)
    {
        using var fte = curve.YieldCurveNTuple().GetEnumerator();
        fte.MoveNext();
        fte.MoveNext();
        return TransformationFactory.ChangeCsCopy(frame, fte.Current, curve.GetAxesType());
    }

    public static ExpVector AdvanceAlongTangent(this SketchCurve curve, Scalar t, Scalar distance)
    {
        return curve.EvaluateAt(t) + curve.ToExpVector(t).Normalize() * distance;
    }

    /// <summary>
    /// Same substitution as ToExpVectorInFrame: evaluate at a fresh parameter, then put t in its
    /// place.
    /// </summary>
    public static ExpVector AdvanceWithFreshParam(this SketchCurve curve, Scalar t, Scalar distance)
    {
        var zero = new Param(StringResources.GetString(922895066), true);
        ExpVector advanced = curve.AdvanceAlongTangent(zero, distance);
        ExpVector flat = new ExpVector(advanced.x.ReParam(zero), advanced.y.ReParam(zero), advanced.z.ReParam(zero));
        flat.x.ModifyValues(zero, t);
        flat.y.ModifyValues(zero, t);
        flat.z.ModifyValues(zero, t);
        return flat;
    }

}
