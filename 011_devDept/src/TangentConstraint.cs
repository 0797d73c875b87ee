/*
 * Expresses tangency between two sketch curves as one scalar residual for the constraint solver. A
 * side choice is stored as an enum that the base class reads and writes through GetEnumValue and
 * SetEnumValue. The residual combines each curve's GetRadiusTerm value, the side and valueParam.
 * It compares the measures alone when both curves are circles or arcs with coincident centers, and
 * otherwise also uses the distance between the curves' frame vectors. BuildTransformation derives
 * a transformation from the same concentric test.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry.ConstraintSolver;
using devDept.Geometry;

[Serializable]
internal sealed class TangentConstraint : ValueConstraint
{
    /// <summary>
    /// The members are 11, 12 and 13, so an unset field holds 0, which matches none of them.
    /// </summary>
    internal enum TangentSide : byte
    {
        Outside = 11,

        FirstInside = 12,

        SecondInside = 13
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TangentSide side;

    internal TangentConstraint(Sketch model) : base(model) { }

    /// <summary>
    /// Clone uses this constructor; side is copied here alongside the base copy of another.
    /// </summary>
    private TangentConstraint(TangentConstraint another) : base(another)
    {
        SetSide(another.GetSide());
    }

    /// <summary>
    /// The curves are added in argument order, so GetEntity(0) is first and GetEntity(1) is second.
    /// valueParam starts at 1.0, and every residual subtracts it.
    /// </summary>
    internal TangentConstraint(Sketch model, SketchCurve first, SketchCurve second)
        : base(model)
    {
        AddEntity(first);
        AddEntity(second);
        valueParam.SetValue(1.0);
        SetDefaultName();
        SetDescription();
    }

    internal TangentSide GetSide()
    {
        return side;
    }

    internal void SetSide(TangentSide value)
    {
        side = value;
    }

    internal override Enum GetEnumValue()
    {
        return GetSide();
    }

    internal override void SetEnumValue(Enum value)
    {
        SetSide((TangentSide)value);
    }

    private SketchPoint GetCenter(SketchCurve curve)
    {
        if (curve is SketchCircle)
        {
            return (curve as SketchCircle).Center;
        }

        if (curve is SketchArc)
        {
            return (curve as SketchArc).Center;
        }

        return null;
    }

    /// <summary>
    /// Only circles and arcs have a center here, so any other curve makes the pair non-concentric.
    /// </summary>
    private bool HaveSameCenter(SketchCurve first, SketchCurve second)
    {
        var firstCenter = GetCenter(first);
        var secondCenter = GetCenter(second);

        return firstCenter != null && secondCenter != null && firstCenter.IsCoincident(secondCenter);
    }

    /// <summary>
    /// For separate centers, Outside asks the center distance to equal the sum of both measures. An
    /// inside side asks it to equal their difference, with the outer curve's measure larger. Each
    /// case also subtracts (Scalar)valueParam. With measures 5 and 2, Outside gives 7 and SecondInside
    /// gives 3.
    /// </summary>
    internal override IEnumerable<Scalar> GetResiduals()
    {
        var first = GetEntity(0);
        var second = GetEntity(1);

        var firstMeasure = first.GetRadiusTerm();
        var secondMeasure = second.GetRadiusTerm();

        // With concentric curves, FirstInside gives first - second - valueParam and every other
        // side gives second - first - valueParam. For example, measures 5 and 2 with valueParam 0
        // give 3 and -3 respectively.
        if (HaveSameCenter(first, second))
        {
            if (GetSide() == TangentSide.FirstInside)
            {
                yield return firstMeasure - secondMeasure - (Scalar)valueParam;
            }
            else
            {
                yield return secondMeasure - firstMeasure - (Scalar)valueParam;
            }
        }
        else
        {
            // The distance is the magnitude of the difference between the vectors EndVectorInFrame
            // returns for each curve with the document's AuxiliaryData.
            var distance = (CurveEvaluator.EndVectorInFrame(first, GetDocument().AuxiliaryData) - CurveEvaluator.EndVectorInFrame(second, GetDocument().AuxiliaryData)).Magnitude();
            // A side with none of the three member values yields no residual at all for separate
            // centers.
            switch (GetSide())
            {
                case TangentSide.Outside:
                    yield return distance - firstMeasure - secondMeasure - (Scalar)valueParam;
                    break;
                case TangentSide.FirstInside:
                    yield return secondMeasure - firstMeasure - distance - (Scalar)valueParam;
                    break;
                case TangentSide.SecondInside:
                    yield return firstMeasure - secondMeasure - distance - (Scalar)valueParam;
                    break;
            }
        }
    }

    public override object Clone()
    {
        return new TangentConstraint(this);
    }

    private protected override Transformation BuildTransformation()
    {
        var first = GetEntity(0);
        var second = GetEntity(1);
        // These vectors are taken with a null frame argument, whereas GetResiduals passes
        // AuxiliaryData.
        var firstVector = CurveEvaluator.EndVectorInFrame(first, null).ToVector3D();
        var secondVector = CurveEvaluator.EndVectorInFrame(second, null).ToVector3D();

        if (HaveSameCenter(first, second))
        {
            // For concentric curves, the orientation from AuxiliaryData is composed with a
            // translation by the first curve's vector; otherwise PointsTransformation receives
            // both vectors.
            return TransformationFactory.FromOrientation(GetDocument().AuxiliaryData) * new Translation(firstVector);
        }
        return PointsTransformation(firstVector, secondVector, GetDocument().AuxiliaryData);
    }
}
