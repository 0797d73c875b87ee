/*
 * Represents a coordinate frame as thirteen constraint-solver parameters (three per axis, three
 * for the origin, one scale) so a solver can adjust it. It converts between that frame and a
 * Transformation. The axis and origin vectors are built from those parameters, TransformPoint and
 * TransformVector map frame coordinates through them, and AddConstraints registers the parameters
 * and their equations on a cgk system. EnumerateParams fixes the single order that ToString,
 * ParseParams and change tracking depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

internal sealed class PlaneFrame
{
	/// <summary>
	/// Starts from the XY plane moved by the transformation, so axes and origin come from the
	/// transformed plane; scale starts at 1.0.
	/// </summary>
	public PlaneFrame(Transformation transformation)
	{
		Plane plane = Plane.XY;
		plane.TransformBy(transformation);
		this.originX = new Param(StringLookup.GetString(1159920829), plane.Origin.X);
		this.originY = new Param(StringLookup.GetString(1159920822), plane.Origin.Y);
		this.originZ = new Param(StringLookup.GetString(1159920847), plane.Origin.Z);
		this.scale = new Param(StringLookup.GetString(1159920832), 1.0);
		this.xAxisX = new Param(StringLookup.GetString(1159920857), plane.AxisX.X);
		this.xAxisY = new Param(StringLookup.GetString(1159920850), plane.AxisX.Y);
		this.xAxisZ = new Param(StringLookup.GetString(1159920875), plane.AxisX.Z);
		this.yAxisX = new Param(StringLookup.GetString(1159920892), plane.AxisY.X);
		this.yAxisY = new Param(StringLookup.GetString(1159920885), plane.AxisY.Y);
		this.yAxisZ = new Param(StringLookup.GetString(1159920398), plane.AxisY.Z);
		this.zAxisX = new Param(StringLookup.GetString(1159920391), plane.AxisZ.X);
		this.zAxisY = new Param(StringLookup.GetString(1159920408), plane.AxisZ.Y);
		this.zAxisZ = new Param(StringLookup.GetString(1159920401), plane.AxisZ.Z);
		this.SetOrigin(new ExpVector(this.originX, this.originY, this.originZ));
		this.SetXAxis(new ExpVector(this.xAxisX, this.xAxisY, this.xAxisZ));
		this.SetYAxis(new ExpVector(this.yAxisX, this.yAxisY, this.yAxisZ));
		this.SetZAxis(new ExpVector(this.zAxisX, this.zAxisY, this.zAxisZ));
	}

	/// <summary>
	/// Identity frame: origin at zero, unit axes along X, Y and Z, and scale 1.0.
	/// </summary>
	public PlaneFrame()
	{
		this.originX = new Param(StringLookup.GetString(1159920829), 0.0);
		this.originY = new Param(StringLookup.GetString(1159920822), 0.0);
		this.originZ = new Param(StringLookup.GetString(1159920847), 0.0);
		this.scale = new Param(StringLookup.GetString(1159920832), 1.0);
		this.xAxisX = new Param(StringLookup.GetString(1159920857), 1.0);
		this.xAxisY = new Param(StringLookup.GetString(1159920850), 0.0);
		this.xAxisZ = new Param(StringLookup.GetString(1159920875), 0.0);
		this.yAxisX = new Param(StringLookup.GetString(1159920892), 0.0);
		this.yAxisY = new Param(StringLookup.GetString(1159920885), 1.0);
		this.yAxisZ = new Param(StringLookup.GetString(1159920398), 0.0);
		this.zAxisX = new Param(StringLookup.GetString(1159920391), 0.0);
		this.zAxisY = new Param(StringLookup.GetString(1159920408), 0.0);
		this.zAxisZ = new Param(StringLookup.GetString(1159920401), 1.0);
		this.SetOrigin(new ExpVector(this.originX, this.originY, this.originZ));
		this.SetXAxis(new ExpVector(this.xAxisX, this.xAxisY, this.xAxisZ));
		this.SetYAxis(new ExpVector(this.yAxisX, this.yAxisY, this.yAxisZ));
		this.SetZAxis(new ExpVector(this.zAxisX, this.zAxisY, this.zAxisZ));
	}

	private ExpVector GetXAxis()
	{
		return this.xAxis;
	}

	private void SetXAxis(ExpVector value)
	{
		this.xAxis = value;
	}

	private ExpVector GetYAxis()
	{
		return this.yAxis;
	}

	private void SetYAxis(ExpVector value)
	{
		this.yAxis = value;
	}

	private ExpVector GetZAxis()
	{
		return this.zAxis;
	}

	private void SetZAxis(ExpVector value)
	{
		this.zAxis = value;
	}

	private ExpVector GetOrigin()
	{
		return this.origin;
	}

	private void SetOrigin(ExpVector value)
	{
		this.origin = value;
	}

	public Transformation ToTransformation()
	{
		// The target plane's origin is the origin values multiplied by scale, and its axes come
		// only from the x and y axis vectors; the z axis is not used here.
		return new Align3D(Plane.XY, new Plane(this.scale.andh() * new Point3D(this.GetOrigin().anbh().ToArray()), this.GetXAxis().anbh(), this.GetYAxis().anbh()));
	}

	public IEnumerable<Param> EnumerateParams()
	{
		// This order (x, y and z axes, then origin, then scale) is the text order; changing it
		// changes what ToString writes and what ParseParams expects.
		yield return this.xAxisX;
		yield return this.xAxisY;
		yield return this.xAxisZ;
		yield return this.yAxisX;
		yield return this.yAxisY;
		yield return this.yAxisZ;
		yield return this.zAxisX;
		yield return this.zAxisY;
		yield return this.zAxisZ;
		yield return this.originX;
		yield return this.originY;
		yield return this.originZ;
		yield return this.scale;
		yield break;
	}

	public override string ToString()
	{
		string text = string.Empty;
		foreach (Param param in this.EnumerateParams())
		{
			// Each value is formatted invariantly and followed by the separator from the string
			// table.
			text += InvariantNumberExtensions.FormatDouble(param.andh()) + StringLookup.GetString(1159766025);
		}
		return text;
	}

	public void ParseParams(string text)
	{
		// Empty entries are dropped, so runs of spaces are accepted. Fewer than thirteen tokens
		// throws IndexOutOfRangeException, and extra tokens are ignored.
		string[] array = text.Split(new char[]
		{
			' '
		}, StringSplitOptions.RemoveEmptyEntries);
		int index = 0;
		foreach (Param param in this.EnumerateParams())
		{
			param.andi(InvariantNumberExtensions.ParseDouble(array[index]));
			index++;
		}
	}

	public ExpVector TransformPoint(ExpVector point)
	{
		// With the default frame, (1, 2, 3) maps to 1·X + 2·Y + 3·Z + 0·1 = (1, 2, 3). The origin
		// is scaled just as in ToTransformation.
		return point.x * this.GetXAxis() + point.y * this.GetYAxis() + point.z * this.GetZAxis() + this.GetOrigin() * this.scale;
	}

	public ExpVector TransformVector(ExpVector vector)
	{
		// There is no origin term, so directions are never translated.
		return vector.x * this.GetXAxis() + vector.y * this.GetYAxis() + vector.z * this.GetZAxis();
	}

	public void AddConstraints(cgk system)
	{
		// The parameters are registered first, then one expression per adkq call: x and y axis
		// anbf each against 1, anba of those axes, the z axis minus anbb of x and y, and origin
		// anbf against Exp.amyo of scale.
		system.adku(this.EnumerateParams());
		system.adkq(this.GetXAxis().anbf() - 1.0);
		system.adkq(this.GetYAxis().anbf() - 1.0);
		system.adkq(ExpVector.anba(this.GetXAxis(), this.GetYAxis()));
		system.adkq(this.GetZAxis() - ExpVector.anbb(this.GetXAxis(), this.GetYAxis()));
		system.adkq(this.GetOrigin().anbf() - Exp.amyo(this.scale.andj()));
	}

	public bool HasChanges()
	{
		// True when any of the thirteen parameters has its changed flag set. IsModified is
		// separate from this and from ClearChanges.
		return this.EnumerateParams().Any(param => param.changed);
	}

	public void ClearChanges()
	{
		InvariantNumberExtensions.ForEachItem(this.EnumerateParams(), param => param.changed = false);
	}

	private Param originX;

	private Param originY;

	private Param originZ;

	private Param scale;

	private Param xAxisX;

	private Param xAxisY;

	private Param xAxisZ;

	private Param yAxisX;

	private Param yAxisY;

	private Param yAxisZ;

	private Param zAxisX;

	private Param zAxisY;

	private Param zAxisZ;

	public bool IsModified;

	private ExpVector xAxis;

	private ExpVector yAxis;

	private ExpVector zAxis;

	private ExpVector origin;
}
