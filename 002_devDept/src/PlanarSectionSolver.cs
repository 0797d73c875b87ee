/*
 * Models a curve scaled around Origin, where a direction vector maps to Origin plus (RadiusX * X,
 * RadiusY * Y). SolveIntersection searches for the direction whose offset point has Y equal to
 * zero, and SelectBestDirection picks a mirrored secondary direction. UpdateOrigin then intersects
 * a line with both offset points and moves Origin to the higher result. Origin, the radii, Offset
 * and the three directions are shared state, so the setters must run before solving, and
 * SelectedDirection is only meaningful after UpdateOrigin.
 */
using System;

internal class PlanarSectionSolver
{
    /// <summary>
    /// Set only by the four-argument constructor and UpdateAspectRatio. SetRadiusX and SetRadiusY
    /// leave it unchanged until UpdateAspectRatio runs.
    /// </summary>
    public double AspectRatio;
    protected double RadiusX;
    protected double RadiusY;
    protected double Offset;
    protected Vector2D PrimaryDirection = new Vector2D();
    protected Vector2D SecondaryDirection = new Vector2D();
    protected Vector2D SelectedDirection = new Vector2D();
    protected Distance Origin = new Distance();
    protected Distance Center = new Distance();

    public PlanarSectionSolver()
    {
    }

    public PlanarSectionSolver(Distance p, double width, double height, double radius)
    {
        this.Origin.SetValues(p);
        this.RadiusX = width;
        this.RadiusY = height;
        this.AspectRatio = this.RadiusX / this.RadiusY;
        this.Offset = radius;
        this.Center = new Distance(0, 0, 0);
    }

    public virtual Distance MapToPoint(Vector2D s)
    {
        Distance pt = new Distance(this.Origin.X + (this.RadiusX * s.X), this.Origin.Y + (this.RadiusY * s.Y), this.Origin.Z);
        return pt;
    }

    /// <summary>
    /// Offsets the mapped point by Offset along the unit vector (RadiusY * s.X, RadiusX * s.Y). For
    /// s = (0, 0) that vector has length 0 and is left unscaled, so the mapped point comes back
    /// unchanged. Origin.Z is not carried into the result.
    /// </summary>
    public virtual Distance OffsetPointAlongNormal(Vector2D s)
    {
        double sx, sy, length;
        double x = this.Origin.X + (this.RadiusX * s.X);
        double y = this.Origin.Y + (this.RadiusY * s.Y);

        // nach außen zeigender Normalenvektor
        sx = this.RadiusY * s.X;
        sy = this.RadiusX * s.Y;

        length = (double)Math.Sqrt(sx * sx + sy * sy);

        if (length != 0)
        {
            sx /= length;
            sy /= length;
        }
        Distance pt = new Distance(x + (this.Offset * sx), y + (this.Offset * sy));
        return pt;
    }

    /// <summary>
    /// Returns the same unit vector that OffsetPointAlongNormal offsets along, as a direction
    /// rather than a point.
    /// </summary>
    public virtual Distance ComputeTangent(Vector2D s)
    {
        Distance normal = new Distance(this.RadiusY * s.X, this.RadiusX * s.Y);
        normal.Normalize();
        return normal;
    }

    /// <summary>
    /// Searches parameters 0 to 3. An endpoint whose Y is within 1e-10 of zero is taken directly;
    /// otherwise MathUtil2.BrentRoot gets the interval, the tolerances and this solver. Always
    /// returns 1 and leaves its result in PrimaryDirection and SecondaryDirection.
    /// </summary>
    public int SolveIntersection()
    {
        int ret = 1;
        double x;
        Vector2D Punkt1 = new Vector2D(0d), // untere Grenze des Startintervalls
            Punkt2 = new Vector2D(3d); // obere Grenze des Startintervalls

        if (Math.Abs(this.EvaluateY(Punkt1)) < 1e-10)
        {
            this.PrimaryDirection.CopyFrom(Punkt1);
            this.SelectBestDirection();
            return ret;
        }

        if (Math.Abs(this.EvaluateY(Punkt2)) < 1e-10)
        {
            this.PrimaryDirection.CopyFrom(Punkt2);
            this.SelectBestDirection();
            return ret;
        }

        x = MathUtil2.BrentRoot(Punkt1.Parameter, Punkt2.Parameter, 3e-16, 1e-10, this);
        this.PrimaryDirection.SetParameter(x);
        this.SelectBestDirection();
        return ret;
    }

    public void OnRootNotFound()
    {
    }

    /// <summary>
    /// Tries the mirrors (X, -Y), (-X, Y) and (-X, -Y) in order. It keeps the first whose |Y| is
    /// within 1e-10 of the primary's and that differs from the primary by more than 1e-8. A primary
    /// with Y = 0, for example, makes the first mirror identical, so that mirror is skipped. The
    /// final test compares the primary with itself and passes whenever adding 1e-10 raises dist1.
    /// </summary>
    public bool SelectBestDirection()
    {
        double dist1 = Math.Abs(this.EvaluateY(this.PrimaryDirection));

        this.SecondaryDirection.X = this.PrimaryDirection.X;
        this.SecondaryDirection.Y = -this.PrimaryDirection.Y;

        if (Math.Abs(this.EvaluateY(this.SecondaryDirection)) < dist1 + 1e-10)
        {
            if (Math.Abs(this.SecondaryDirection.X - this.PrimaryDirection.X) > 1e-08 || Math.Abs(this.SecondaryDirection.Y - this.PrimaryDirection.Y) > 1e-08)
            {
                return true;
            }
        }

        this.SecondaryDirection.X = -this.PrimaryDirection.X;
        this.SecondaryDirection.Y = this.PrimaryDirection.Y;
        if (Math.Abs(this.EvaluateY(this.SecondaryDirection)) < dist1 + 1e-10)
        {
            if (Math.Abs(this.SecondaryDirection.X - this.PrimaryDirection.X) > 1e-08 || Math.Abs(this.SecondaryDirection.Y - this.PrimaryDirection.Y) > 1e-08)
            {
                return true;
            }
        }

        this.SecondaryDirection.X = -this.PrimaryDirection.X;
        this.SecondaryDirection.Y = -this.PrimaryDirection.Y;
        if (Math.Abs(this.EvaluateY(this.SecondaryDirection)) < dist1 + 1e-10)
        {
            if (Math.Abs(this.SecondaryDirection.X - this.PrimaryDirection.X) > 1e-08 || Math.Abs(this.SecondaryDirection.Y - this.PrimaryDirection.Y) > 1e-08)
            {
                return true;
            }
        }

        this.SecondaryDirection.X = this.PrimaryDirection.X;
        this.SecondaryDirection.Y = this.PrimaryDirection.Y;

        if (Math.Abs(this.EvaluateY(this.SecondaryDirection)) < dist1 + 1e-10)
        {
            return true;
        }

        this.OnRootNotFound();
        return false;
    }

    public double EvaluateY(Vector2D c)
    {
        Distance pt = this.OffsetPointAlongNormal(c);
        double z = pt.Y;
        return z;
    }
    public virtual double EvaluateYAt(double x)
    {
        Vector2D c = new Vector2D(x);
        double ret = this.EvaluateY(c);
        return ret;
    }

    /// <summary>
    /// k == 1 uses the primary offset point and any other k the secondary one. Returns the point on
    /// org + t * dir whose X equals Origin.X minus that point's X; dir.X must be nonzero.
    /// </summary>
    public Distance IntersectLine(Distance org, Distance dir, int k)
    {
        Distance normal = (k == 1) ? GetTangentPrimary() : GetTangentSecondary();
        double t;
        double zInt = -normal.X;
        t = (this.Origin.X + zInt - org.X) / dir.X;
        Distance pt = org + t * dir;
        return pt;
    }

    public void UpdateOrigin(Distance org, Distance dir)
    {
        Distance ans1 = IntersectLine(org, dir, 1),
                 ans2 = IntersectLine(org, dir, 2);

        // Ties go to the primary. Origin itself moves here, so later MapToPoint and
        // OffsetPointAlongNormal calls start from the chosen point.
        if (ans1.Z >= ans2.Z)
        {
            this.SelectedDirection.CopyFrom(this.PrimaryDirection);
            this.Origin.SetValues(ans1);
        }
        else
        {
            this.SelectedDirection.CopyFrom(this.SecondaryDirection);
            this.Origin.SetValues(ans2);
        }
    }

    public Distance GetPointSelected()
    {
        Distance pt = this.MapToPoint(this.SelectedDirection);
        return pt;
    }

    public Distance GetPointPrimary()
    {
        Distance pt = this.MapToPoint(this.PrimaryDirection);
        return pt;
    }

    public Distance GetPointSecondary()
    {
        Distance pt = this.MapToPoint(this.SecondaryDirection);
        return pt;
    }

    public Distance GetTangentPrimary()
    {
        Distance pt = this.OffsetPointAlongNormal(this.PrimaryDirection);
        return pt;
    }

    public Distance GetTangentSecondary()
    {
        Distance pt = this.OffsetPointAlongNormal(this.SecondaryDirection);
        return pt;
    }

    public void SetRadiusX(double width)
    {
        this.RadiusX = width;
    }

    public void SetRadiusY(double height)
    {
        this.RadiusY = height;
    }

    public void SetOrigin(Distance org)
    {
        this.Origin.SetValues(org);
    }

    public void SetOffset(double r)
    {
        this.Offset = r;
    }

    public void UpdateAspectRatio()
    {
        this.AspectRatio = this.RadiusX / this.RadiusY;
    }

    public double GetOriginZ()
    {
        double ret = this.Origin.Z;
        return ret;
    }
}
