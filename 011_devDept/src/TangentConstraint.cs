using System;
using System.Collections.Generic;
using devDept.Geometry.ConstraintSolver;
using devDept.Geometry;

/// <summary>
/// Binds two sketch curves so they stay tangent, either touching from outside or with one inside
/// the other. The chosen side decides which equation GetEquations yields.
/// </summary>
[Serializable]
internal sealed class TangentConstraint : ValueConstraint
{
    /// <summary>
    /// Selects the sign pattern of the tangency equation. The third branch below yields nothing for
    /// any value outside these three.
    /// </summary>
    internal enum TangentSide : byte
    {
        Outside = 11,

        FirstInside = 12,

        SecondInside = 13
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TangentSide side;

    internal TangentConstraint(SketchModel model) : base(model) { }

    internal TangentConstraint(SketchModel model, SketchCurve first, SketchCurve second)
        : base(model)
    {
        akva<SketchCurve>(first);
        akva<SketchCurve>(second);
        almt.albx(1.0);
        __n33d725e78701346448792ffa();
        almy();
    }

    internal TangentSide GetSide()
    {
        return side;
    }

    internal void SetSide(TangentSide value)
    {
        side = value;
    }

    internal override Enum GetEnumSide()
    {
        return GetSide();
    }

    internal override void SetEnumSide(Enum value)
    {
        SetSide((TangentSide)value);
    }

    /// <summary>
    /// Only circles and arcs have a center. Any other curve gives null, so HaveSameCenter is false
    /// for it.
    /// </summary>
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

    private bool HaveSameCenter(SketchCurve first, SketchCurve second)
    {
        var firstCenter = GetCenter(first);
        var secondCenter = GetCenter(second);

        return firstCenter != null && secondCenter != null && firstCenter.alle(secondCenter);
    }

    /// <summary>
    /// For separate centers, Outside asks the center distance to equal the sum of both measures. An
    /// inside side asks it to equal their difference, with the outer curve's measure larger. Each
    /// case also subtracts almt.alby(). With measures 5 and 2, Outside gives 7 and SecondInside
    /// gives 3.
    /// </summary>
    internal override IEnumerable<Scalar> GetEquations()
    {
        var first = akvc(0);
        var second = akvc(1);

        var firstMeasure = first.__ne9ad0d1b981601a2f72c7402();
        var secondMeasure = second.__ne9ad0d1b981601a2f72c7402();

        // Concentric curves have zero center distance, so only the measure difference is
        // constrained. Every side other than FirstInside, Outside included, takes the second curve
        // as the outer one.
        if (HaveSameCenter(first, second))
        {
            if (GetSide() == TangentSide.FirstInside)
            {
                yield return firstMeasure - secondMeasure - almt.alby();
            }
            else
            {
                yield return secondMeasure - firstMeasure - almt.alby();
            }
        }
        else
        {
            var distance = (CurveEvaluator.EndVectorInFrame(first, __n7edf6051b93105024d46c80a().AuxiliaryData) - CurveEvaluator.EndVectorInFrame(second, __n7edf6051b93105024d46c80a().AuxiliaryData)).akye();
            switch (GetSide())
            {
                case TangentSide.Outside:
                    yield return distance - firstMeasure - secondMeasure - almt.alby();
                    break;
                case TangentSide.FirstInside:
                    yield return secondMeasure - firstMeasure - distance - almt.alby();
                    break;
                case TangentSide.SecondInside:
                    yield return firstMeasure - secondMeasure - distance - almt.alby();
                    break;
            }
        }
    }

    private protected override Transformation ComputeTransformation()
    {
        var first = akvc(0);
        var second = akvc(1);
        var firstVector = CurveEvaluator.EndVectorInFrame(first, null).akyh();
        var secondVector = CurveEvaluator.EndVectorInFrame(second, null).akyh();

        // Concentric curves get a transform built from the first curve's vector only, since the
        // second adds no direction.
        if (HaveSameCenter(first, second))
        {
            return TransformationFactory.hlr(__n7edf6051b93105024d46c80a().AuxiliaryData) * new Translation(firstVector);
        }
        return akvm(firstVector, secondVector, __n7edf6051b93105024d46c80a().AuxiliaryData);
    }
}
