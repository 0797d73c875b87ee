using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

/// <summary>
/// A coordinate frame (origin and three axes in world coordinates) in which sketch vectors are
/// expressed; a null frame stands for the world frame.
/// </summary>
internal partial interface IVectorSet
{
    Point3D Origin { get; }
    Vector3D AxisX { get; }
    Vector3D AxisY { get; }
    Vector3D AxisZ { get; }
}

/// <summary>Moves points and directions, plain or as solver expressions, from one frame to another.</summary>
internal static class TransformationFactory
{
    /// <summary>The point v, given in frame from, expressed in frame to.</summary>
    public static ExpVector ChangeCsCopy(IVectorSet to, ExpVector v, IVectorSet from)
    {
        if (to == from) return v;
        return ToLocal(to, ToWorld(from, v, true), true);
    }

    /// <summary>The point v, given in frame from, expressed in frame to.</summary>
    public static Vector3D ChangeCsCopy(IVectorSet to, Vector3D v, IVectorSet from)
    {
        if (to == from) return v;
        return ChangeCsCopy(to, (ExpVector)v, from).ToVector3D();
    }

    /// <summary>The direction v, given in frame from, expressed in frame to (origins play no part).</summary>
    public static ExpVector ChangeCsDirectionCopy(IVectorSet to, ExpVector v, IVectorSet from)
    {
        if (to == from) return v;
        return ToLocal(to, ToWorld(from, v, false), false);
    }

    /// <summary>The world point v expressed in frame to.</summary>
    public static ExpVector ChangeCsName(IVectorSet to, ExpVector v)
    {
        return ToLocal(to, v, true);
    }

    static ExpVector ToWorld(IVectorSet frame, ExpVector v, bool point)
    {
        if (frame == null) return v;
        ExpVector world = v.x * (ExpVector)frame.AxisX + v.y * (ExpVector)frame.AxisY + v.z * (ExpVector)frame.AxisZ;
        return point ? world + (ExpVector)(Vector3D)frame.Origin : world;
    }

    static ExpVector ToLocal(IVectorSet frame, ExpVector v, bool point)
    {
        if (frame == null) return v;
        ExpVector d = point ? v - (ExpVector)(Vector3D)frame.Origin : v;
        return new ExpVector(ExpVector.Dot(d, (ExpVector)frame.AxisX), ExpVector.Dot(d, (ExpVector)frame.AxisY), ExpVector.Dot(d, (ExpVector)frame.AxisZ));
    }
}
