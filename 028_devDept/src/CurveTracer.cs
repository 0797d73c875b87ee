/*
 * Maps a two-part parameter (rhs, rht of beg) to a point by scaling it by ScaleX and ScaleY about
 * Origin, optionally pushed NormalOffset along a unit direction, and searches for the parameter
 * whose offset point has Y equal to zero. Solve sets CurrentPoint, then SelectSolution looks for a
 * sign-flipped CandidatePoint that also gives Y near zero. Intersect and Advance use these two
 * points to place a ray hit, move Origin to it and record the chosen point in SelectedPoint. The
 * point fields are reused in place, so Advance and the Current/Candidate helpers read whatever the
 * last Solve and SelectSolution left.
 */
using System;

internal class CurveTracer
{
    public double ScaleRatio;
    protected double ScaleX;
    protected double ScaleY;
    protected double NormalOffset;
    protected beg CurrentPoint = new beg();
    protected beg CandidatePoint = new beg();
    protected beg SelectedPoint = new beg();
    protected Coord3 Origin = new Coord3();
    protected Coord3 Reference = new Coord3();

    public CurveTracer()
    {
    }

    public CurveTracer(Coord3 origin, double scaleX, double scaleY, double normalOffset)
    {
        this.Origin.rea(origin);
        this.ScaleX = scaleX;
        this.ScaleY = scaleY;
        // ScaleRatio is computed only here and in UpdateScaleRatio, and a ScaleY of zero makes it
        // infinite or NaN.
        this.ScaleRatio = this.ScaleX / this.ScaleY;
        this.NormalOffset = normalOffset;
        this.Reference = new Coord3(0.0, 0.0, 0.0);
    }

    public virtual Coord3 MapPoint(beg parameter)
    {
        // Z is copied unchanged from Origin. For example, Origin (1,2,5) with scales 2 and 3 and
        // parameter (0.5,1) maps to (2,5,5).
        Coord3 result = new Coord3(this.Origin.X + this.ScaleX * parameter.rhs, this.Origin.Y + this.ScaleY * parameter.rht, this.Origin.Z);
        return result;
    }

    public virtual Coord3 MapOffsetPoint(beg parameter)
    {
        // The offset direction swaps the scales, giving (ScaleY*rhs, ScaleX*rht), and is scaled to
        // unit length unless it is zero, in which case no offset is added. For example, with
        // scales 2 and 3 and parameter (1,0) the direction (3,0) becomes (1,0), so X moves by
        // NormalOffset.
        double num = this.ScaleY * parameter.rhs;
        double num2 = this.ScaleX * parameter.rht;
        double length = Math.Sqrt(num * num + num2 * num2);
        if (length != 0.0)
        {
            num /= length;
            num2 /= length;
        }
        Coord3 result = new Coord3(this.Origin.X + this.ScaleX * parameter.rhs + this.NormalOffset * num, this.Origin.Y + this.ScaleY * parameter.rht + this.NormalOffset * num2);
        return result;
    }

    public virtual Coord3 MapTangent(beg parameter)
    {
        // Uses the same swapped-scale direction as MapOffsetPoint, then applies rdk to the result.
        Coord3 result = new Coord3(this.ScaleY * parameter.rhs, this.ScaleX * parameter.rht);
        result.rdk();
        return result;
    }

    public int Solve()
    {
        // The search bracket is the parameter range 0 to 3. An endpoint whose Y is within 1E-10 of
        // zero is taken directly; otherwise ahy.lmp gets the bracket, both tolerances and this
        // tracer, and its result becomes CurrentPoint. Every path returns 1.
        beg start = new beg(0.0);
        beg end = new beg(3.0);

        if (Math.Abs(this.EvaluateY(start)) < 1E-10)
        {
            this.CurrentPoint.rhw(start);
            this.SelectSolution();
            return 1;
        }
        if (Math.Abs(this.EvaluateY(end)) < 1E-10)
        {
            this.CurrentPoint.rhw(end);
            this.SelectSolution();
            return 1;
        }
        double num = ahy.lmp(start.rhu, end.rhu, 3e-16, 1E-10, this);
        this.CurrentPoint.rhv(num);
        this.SelectSolution();
        return 1;
    }

    public void OnNoSolution()
    {
    }

    public bool SelectSolution()
    {
        // Tries three flips in order: rht, then rhs, then both. The first flip whose |Y| is less
        // than the current |Y| plus 1E-10, and that moves a component by more than 1E-08, becomes
        // CandidatePoint. For example, with rht equal to 0 the first flip changes nothing and is
        // skipped. The final fallback copies CurrentPoint, which passes unless Y is NaN, so
        // OnNoSolution is reached only in that case.
        double num = Math.Abs(this.EvaluateY(this.CurrentPoint));
        this.CandidatePoint.rhs = this.CurrentPoint.rhs;
        this.CandidatePoint.rht = -this.CurrentPoint.rht;

        if (Math.Abs(this.EvaluateY(this.CandidatePoint)) < num + 1E-10 && (Math.Abs(this.CandidatePoint.rhs - this.CurrentPoint.rhs) > 1E-08 || Math.Abs(this.CandidatePoint.rht - this.CurrentPoint.rht) > 1E-08))
        {
            return true;
        }
        this.CandidatePoint.rhs = -this.CurrentPoint.rhs;
        this.CandidatePoint.rht = this.CurrentPoint.rht;
        if (Math.Abs(this.EvaluateY(this.CandidatePoint)) < num + 1E-10 && (Math.Abs(this.CandidatePoint.rhs - this.CurrentPoint.rhs) > 1E-08 || Math.Abs(this.CandidatePoint.rht - this.CurrentPoint.rht) > 1E-08))
        {
            return true;
        }
        this.CandidatePoint.rhs = -this.CurrentPoint.rhs;
        this.CandidatePoint.rht = -this.CurrentPoint.rht;
        if (Math.Abs(this.EvaluateY(this.CandidatePoint)) < num + 1E-10 && (Math.Abs(this.CandidatePoint.rhs - this.CurrentPoint.rhs) > 1E-08 || Math.Abs(this.CandidatePoint.rht - this.CurrentPoint.rht) > 1E-08))
        {
            return true;
        }
        this.CandidatePoint.rhs = this.CurrentPoint.rhs;
        this.CandidatePoint.rht = this.CurrentPoint.rht;
        if (Math.Abs(this.EvaluateY(this.CandidatePoint)) < num + 1E-10)
        {
            return true;
        }
        this.OnNoSolution();
        return false;
    }

    public double EvaluateY(beg parameter)
    {
        Coord3 point = this.MapOffsetPoint(parameter);
        double y = point.Y;
        return y;
    }

    public virtual double EvaluateY(double value)
    {
        beg parameter = new beg(value);
        return this.EvaluateY(parameter);
    }

    public Coord3 Intersect(Coord3 start, Coord3 direction, int solution)
    {
        // Solution 1 uses the current point's offset position and any other value uses the
        // candidate's. The ray parameter is chosen so that the hit's X equals Origin.X minus that
        // position's X; a direction with zero X gives an infinite or NaN parameter.
        Coord3 normal = ((solution == 1) ? this.NormalCurrent() : this.NormalCandidate());
        double num = -normal.X;
        double num2 = (this.Origin.X + num - start.X) / direction.X;
        Coord3 result = start + num2 * direction;
        return result;
    }

    public void Advance(Coord3 start, Coord3 direction)
    {
        Coord3 first = this.Intersect(start, direction, 1);
        Coord3 second = this.Intersect(start, direction, 2);
        // The hit with the larger Z wins, and a tie goes to the current point. Its parameter is
        // copied to SelectedPoint and Origin moves to the hit, so later mappings are made relative
        // to it.
        if (first.Z >= second.Z)
        {
            this.SelectedPoint.rhw(this.CurrentPoint);
            this.Origin.rea(first);
            return;
        }
        this.SelectedPoint.rhw(this.CandidatePoint);
        this.Origin.rea(second);
    }

    public Coord3 MapSelected()
    {
        Coord3 result = this.MapPoint(this.SelectedPoint);
        return result;
    }

    public Coord3 MapCurrent()
    {
        Coord3 result = this.MapPoint(this.CurrentPoint);
        return result;
    }

    public Coord3 MapCandidate()
    {
        Coord3 result = this.MapPoint(this.CandidatePoint);
        return result;
    }

    public Coord3 NormalCurrent()
    {
        Coord3 result = this.MapOffsetPoint(this.CurrentPoint);
        return result;
    }

    public Coord3 NormalCandidate()
    {
        Coord3 result = this.MapOffsetPoint(this.CandidatePoint);
        return result;
    }

    /// <summary>
    /// The scale setters do not refresh ScaleRatio, so call UpdateScaleRatio after them whenever
    /// the ratio is read.
    /// </summary>
    public void SetScaleX(double value)
    {
        this.ScaleX = value;
    }

    public void SetScaleY(double value)
    {
        this.ScaleY = value;
    }

    public void SetOrigin(Coord3 value)
    {
        this.Origin.rea(value);
    }

    public void SetNormalOffset(double value)
    {
        this.NormalOffset = value;
    }

    public void UpdateScaleRatio()
    {
        this.ScaleRatio = this.ScaleX / this.ScaleY;
    }

    public double GetZ()
    {
        double z = this.Origin.Z;
        return z;
    }
}
