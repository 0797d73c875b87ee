/*
 * Models an ellipse around Center with semi-axes ScaleX and ScaleY, and a curve offset from it
 * along the normal by Offset. Solve stores in Current the angle where the offset point's Y is
 * zero. IsTerminal then sets Mirror to an equally good reflection, and UpdateBest intersects a
 * line with both and moves Center to the winner, so Solve must run before UpdateBest.
 */
using System;

internal class PathProjector
{
	public double Ratio;
	protected UnitCirclePoint Current;
	protected UnitCirclePoint Mirror;
	protected UnitCirclePoint Best;
	protected Vector32 Center;
	protected double ScaleX;
	protected double ScaleY;
	protected double Offset;
	protected Vector32 Origin;
	public PathProjector()
	{
		Current = new UnitCirclePoint();
		Mirror = new UnitCirclePoint();
		Best = new UnitCirclePoint();
		Center = new Vector32();
		Origin = new Vector32();
	}
	public PathProjector(Vector32 center, double scaleX, double scaleY, double offset)
	{
		Current = new UnitCirclePoint();
		Mirror = new UnitCirclePoint();
		Best = new UnitCirclePoint();
		Center = new Vector32();
		Origin = new Vector32();
		Center.Assign(center);
		ScaleX = scaleX;
		ScaleY = scaleY;
		// Ratio is derived only here and in RecomputeRatio, so call RecomputeRatio after SetScaleX
		// or SetScaleY.
		Ratio = ScaleX / ScaleY;
		Offset = offset;
		Origin = new Vector32(0.0, 0.0, 0.0);
	}
	public virtual Vector32 PointAt(UnitCirclePoint point)
	{
		return new Vector32(Center.X + ScaleX * point.Cos, Center.Y + ScaleY * point.Sin, Center.Z);
	}
	/// <summary>
	/// The offset direction (ScaleY cos, ScaleX sin) is the ellipse's outward normal scaled to unit
	/// length; when it has zero length, as with both scales zero, no offset is applied.
	/// </summary>
	public virtual (double, double, double) ProjectPoint(double cos, double sin)
	{
		double g = Center.X + ScaleX * cos;
		double y = Center.Y + ScaleY * sin;
		double normalX = ScaleY * cos;
		double normalY = ScaleX * sin;
		double length = Math.Sqrt(normalX * normalX + normalY * normalY);
		if (length != 0.0)
		{
			normalX /= length;
			normalY /= length;
		}
		return (g + Offset * normalX, y + Offset * normalY, 0.0);
	}
	public virtual Vector32 ComputeNormal(UnitCirclePoint point)
	{
		Vector32 normal = new Vector32(ScaleY * point.Cos, ScaleX * point.Sin);
		normal.Normalize2D();
		return normal;
	}
	/// <summary>
	/// Returns an exact bracket end when its residual is below 1e-10, otherwise searches between
	/// angles 0 and 3.0. The result is always 1, and IsTerminal is called only for its effect on
	/// Mirror.
	/// </summary>
	public int Solve()
	{
		int result = 1;
		UnitCirclePoint start = new UnitCirclePoint(0.0);
		UnitCirclePoint end = new UnitCirclePoint(3.0);
		if (Math.Abs(Evaluate(start.Cos, start.Sin)) < 1E-10)
		{
			Current.CopyFrom(start);
			IsTerminal();
			return result;
		}
		if (Math.Abs(Evaluate(end.Cos, end.Sin)) < 1E-10)
		{
			Current.CopyFrom(end);
			IsTerminal();
			return result;
		}
		double angle = NumericHelper.FindRootBrent(start.Angle, end.Angle, 3E-16, 1E-10, this);
		Current.SetAngle(angle);
		IsTerminal();
		return result;
	}
	public void Reset()
	{
	}
	/// <summary>
	/// Tries the reflections across the x axis, the y axis and the origin, in that order. It keeps
	/// the first whose residual is at most the current one plus 1e-10 and which differs from
	/// Current by more than 1e-8. Example: Center.Y 0 and Offset 0 give Current (1, 0); its x-axis
	/// reflection is the same point, so Mirror becomes (-1, 0).
	/// </summary>
	public bool IsTerminal()
	{
		double currentValue = Math.Abs(Evaluate(Current.Cos, Current.Sin));
		Mirror.Cos = Current.Cos;
		Mirror.Sin = 0.0 - Current.Sin;
		if (Math.Abs(Evaluate(Mirror.Cos, Mirror.Sin)) < currentValue + 1E-10 && (Math.Abs(Mirror.Cos - Current.Cos) > 1E-08 || Math.Abs(Mirror.Sin - Current.Sin) > 1E-08))
		{
			return true;
		}
		Mirror.Cos = 0.0 - Current.Cos;
		Mirror.Sin = Current.Sin;
		if (Math.Abs(Evaluate(Mirror.Cos, Mirror.Sin)) < currentValue + 1E-10 && (Math.Abs(Mirror.Cos - Current.Cos) > 1E-08 || Math.Abs(Mirror.Sin - Current.Sin) > 1E-08))
		{
			return true;
		}
		Mirror.Cos = 0.0 - Current.Cos;
		Mirror.Sin = 0.0 - Current.Sin;
		if (Math.Abs(Evaluate(Mirror.Cos, Mirror.Sin)) < currentValue + 1E-10 && (Math.Abs(Mirror.Cos - Current.Cos) > 1E-08 || Math.Abs(Mirror.Sin - Current.Sin) > 1E-08))
		{
			return true;
		}
		Mirror.Cos = Current.Cos;
		Mirror.Sin = Current.Sin;
		if (Math.Abs(Evaluate(Mirror.Cos, Mirror.Sin)) < currentValue + 1E-10)
		{
			return true;
		}
		Reset();
		return false;
	}
	public double Evaluate(double cos, double sin)
	{
		var (_, result, _) = ProjectPoint(cos, sin);
		return result;
	}
	public virtual double Evaluate(double angle)
	{
		UnitCirclePoint point = new UnitCirclePoint(angle);
		return Evaluate(point.Cos, point.Sin);
	}
	public Vector32 Intersect(Vector32 point, Vector32 direction, int branch)
	{
		// t solves point.X + t * direction.X = Center.X + shift; a direction with zero X gives an
		// infinite or NaN t.
		double shift = 0.0 - ((branch == 1) ? CurrentProjected() : MirrorProjected()).X;
		double t = (Center.X + shift - point.X) / direction.X;
		return point + t * direction;
	}
	public void UpdateBest(Vector32 point, Vector32 direction)
	{
		Vector32 first = Intersect(point, direction, 1);
		Vector32 second = Intersect(point, direction, 2);
		// Ties go to Current, and moving Center changes every later projection.
		if (first.Z >= second.Z)
		{
			Best.CopyFrom(Current);
			Center.Assign(first);
		}
		else
		{
			Best.CopyFrom(Mirror);
			Center.Assign(second);
		}
	}
	public Vector32 GetBestWorld()
	{
		return PointAt(Best);
	}
	public Vector32 GetCurrentWorld()
	{
		return PointAt(Current);
	}
	public Vector32 GetMirrorWorld()
	{
		return PointAt(Mirror);
	}
	public Vector32 CurrentProjected()
	{
		var (item, item2, item3) = ProjectPoint(Current.Cos, Current.Sin);
		return new Vector32(item, item2, item3);
	}
	public Vector32 MirrorProjected()
	{
		var (item, item2, item3) = ProjectPoint(Mirror.Cos, Mirror.Sin);
		return new Vector32(item, item2, item3);
	}
	public void SetScaleX(double value)
	{
		ScaleX = value;
	}
	public void SetScaleY(double value)
	{
		ScaleY = value;
	}
	public void SetCenter(Vector32 value)
	{
		Center.Assign(value);
	}
	public void SetOffset(double value)
	{
		Offset = value;
	}
	public void RecomputeRatio()
	{
		Ratio = ScaleX / ScaleY;
	}
	public double GetCenterZ()
	{
		return Center.Z;
	}
}
