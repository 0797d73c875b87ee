/*
 * Finds a point on an ellipse with semi-axes RadiusA along X and RadiusB along Y around origin
 * whose copy pushed Offset along the normal has Y = 0. Solve brackets the phase between 0 and 3,
 * and RefineCandidate then looks for a mirrored point with an equally small residual and keeps it
 * in alternate. UpdateBracket keeps whichever of the two gives the higher point on a given line,
 * storing it in bracket and moving origin, so Solve must run first. Ratio is refreshed only by the
 * constructor and UpdateRatio, so call UpdateRatio after SetRadiusA or SetRadiusB.
 */
using System;

internal class EllipsePhaseSolver
{
    public double Ratio;
    protected double RadiusA;
    protected double RadiusB;
    protected double Offset;
    protected GridPoint2 current = new GridPoint2();
    protected GridPoint2 alternate = new GridPoint2();
    protected GridPoint2 bracket = new GridPoint2();
    protected Coord3 origin = new Coord3();
    protected Coord3 anchor = new Coord3();

    public EllipsePhaseSolver()
    {
    }

    public EllipsePhaseSolver(Coord3 origin, double radiusA, double radiusB, double offset)
    {
        this.origin.CopyFrom(origin);
        RadiusA = radiusA;
        RadiusB = radiusB;
        Ratio = RadiusA / RadiusB;
        Offset = offset;
        anchor = new Coord3(0, 0, 0);
    }

    public virtual Coord3 PositionAt(GridPoint2 point)
    {
        Coord3 position = new Coord3(origin);
        position.X += RadiusA * point.X;
        position.Y += RadiusB * point.Y;
        return position;
    }

    public virtual Coord3 SurfacePointAt(GridPoint2 point)
    {
        return PositionAt(point) + Offset * NormalAt(point);
    }

    public virtual Coord3 NormalAt(GridPoint2 point)
    {
        Coord3 normal = new Coord3(RadiusB * point.X, RadiusA * point.Y, 0);
        normal.Normalize2D();
        return normal;
    }

    public int Solve()
    {
        GridPoint2 low = new GridPoint2();
        GridPoint2 high = new GridPoint2();
        low.SetPhase(0);
        high.SetPhase(3);
        // An endpoint whose residual is already below 1e-10 is taken as is, so FindRootBrent runs
        // only when neither end is a root; it receives this solver to evaluate residuals.
        if (Math.Abs(EvaluateResidual(low)) < 1e-10)
        {
            current.CopyFrom(low);
        }
        else if (Math.Abs(EvaluateResidual(high)) < 1e-10)
        {
            current.CopyFrom(high);
        }
        else
        {
            double root = NumericHelpers.FindRootBrent(low.Phase, high.Phase, 3e-16, 1e-10, this);
            current.SetPhase(root);
        }
        RefineCandidate();
        return 1;
    }

    public void OnStalled()
    {
    }

    /// <summary>
    /// Tries (X, −Y), (−X, Y) and (−X, −Y) in that order; the first within best + 1e-10 that
    /// differs from current by more than 1e-8 in X or Y stays in alternate, and otherwise alternate
    /// becomes a copy of current, whose residual equals best, so true is returned.
    /// </summary>
    public bool RefineCandidate()
    {
        double best = Math.Abs(EvaluateResidual(current));
        if (TryAlternate(current.X, -current.Y, best))
        {
            return true;
        }
        if (TryAlternate(-current.X, current.Y, best))
        {
            return true;
        }
        if (TryAlternate(-current.X, -current.Y, best))
        {
            return true;
        }

        alternate.X = current.X;
        alternate.Y = current.Y;
        if (Math.Abs(EvaluateResidual(alternate)) < best + 1e-10)
        {
            return true;
        }
        OnStalled();
        return false;
    }

    private bool TryAlternate(double x, double y, double best)
    {
        alternate.X = x;
        alternate.Y = y;
        return Math.Abs(EvaluateResidual(alternate)) < best + 1e-10 &&
            (Math.Abs(alternate.X - current.X) > 1e-08 || Math.Abs(alternate.Y - current.Y) > 1e-08);
    }

    public double EvaluateResidual(GridPoint2 point)
    {
        return SurfacePointAt(point).Y;
    }

    public virtual double EvaluateResidual(double phase)
    {
        GridPoint2 point = new GridPoint2();
        point.SetPhase(phase);
        return EvaluateResidual(point);
    }

    public Coord3 FindBoundary(Coord3 start, Coord3 direction, int which)
    {
        Coord3 surfacePoint = which == 1 ? GetCurrentSurfacePoint() : GetAlternateSurfacePoint();
        double shift = -surfacePoint.X;
        // t puts the returned point at X = origin.X − surfacePoint.X on the line start +
        // t·direction; for origin.X 10, surface X 12, start.X 0 and direction.X 1, t = −2.
        double t = (origin.X + shift - start.X) / direction.X;
        return start + t * direction;
    }

    public void UpdateBracket(Coord3 start, Coord3 direction)
    {
        Coord3 first = FindBoundary(start, direction, 1);
        Coord3 second = FindBoundary(start, direction, 2);
        // Ties go to current; copying into origin shifts every later PositionAt and SurfacePointAt
        // result.
        if (first.Z >= second.Z)
        {
            bracket.CopyFrom(current);
            origin.CopyFrom(first);
        }
        else
        {
            bracket.CopyFrom(alternate);
            origin.CopyFrom(second);
        }
    }

    public Coord3 GetBracketPosition()
    {
        return new Coord3(PositionAt(bracket));
    }

    public Coord3 GetCurrentPosition()
    {
        return new Coord3(PositionAt(current));
    }

    public Coord3 GetAlternatePosition()
    {
        return new Coord3(PositionAt(alternate));
    }

    public Coord3 GetCurrentSurfacePoint()
    {
        return new Coord3(SurfacePointAt(current));
    }

    public Coord3 GetAlternateSurfacePoint()
    {
        return new Coord3(SurfacePointAt(alternate));
    }

    public void SetRadiusA(double value)
    {
        RadiusA = value;
    }

    public void SetRadiusB(double value)
    {
        RadiusB = value;
    }

    public void SetOrigin(Coord3 value)
    {
        origin.CopyFrom(value);
    }

    public void SetOffset(double value)
    {
        Offset = value;
    }

    public void UpdateRatio()
    {
        Ratio = RadiusA / RadiusB;
    }

    public double GetOriginX()
    {
        return origin.Z;
    }
}
