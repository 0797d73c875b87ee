/*
 * A two-point entity that packs its endpoints into a six-element Values array, ordered
 * X1,Y1,Z1,X2,Y2,Z2, with a layer, a reversed flag and two extra doubles. Reverse builds a new
 * instance with the endpoints swapped and the two doubles exchanged.
 */
using System;
using static devDept.Eyeshot.Environment;

internal class SixValueGeometry : Entity3
{
	private double primary;
	private double secondary;
	private bool reversed;
	/// <summary>
	/// Vector that represents first and second point.
	/// </summary>
	public double[] Values;
	private int layer;
	internal SixValueGeometry()
	{
	}

	internal SixValueGeometry(double[] Values, GfxAttributesWire attributes, int layer, EntityPathKey pathKey, int id, bool reversed = false)
		:
		base(attributes, pathKey, id)
	{
		// The caller's array is kept as-is, and the getters need at least six elements.
		this.Values = Values;
		SetLayer(layer);
		SetReversed(reversed);
	}

	internal double GetPrimary()
	{
		return primary;
	}

	internal void SetPrimary(double value)
	{
		primary = value;
	}

	internal double GetSecondary()
	{
		return secondary;
	}

	internal void SetSecondary(double value)
	{
		secondary = value;
	}

	public bool IsReversed()
	{
		return reversed;
	}

	public void SetReversed(bool value)
	{
		reversed = value;
	}

	public int GetLayer() => layer;

	private void SetLayer(int value)
	{
		layer = value;
	}

	public double GetX1() => Values[0];
	public double GetY1() => Values[1];
	public double GetZ1() => Values[2];
	public double GetX2() => Values[3];
	public double GetY2() => Values[4];
	public double GetZ2() => Values[5];

	/// <summary>
	/// Override of: Object.ToString()
	/// </summary>
	public override string ToString()
	{
		// Only the X and Y coordinates are printed; the Z values are left out.
		return String.Format("First Point: {0},{1} - Second Point {2},{3} ", GetX1(), GetY1(), GetX2(), GetY2());
	}

	public SixValueGeometry Reverse()
	{
		// Values {0,0,0,1,2,3} become {1,2,3,0,0,0}. The layer, the reversed flag and the
		// inherited constructor arguments carry over unchanged.
		SixValueGeometry result = new SixValueGeometry(new double[] { Values[3], Values[4], Values[5], Values[0], Values[1], Values[2] }, nef(), layer, ned(), neb(), reversed);
		// Primary and secondary trade places, so they stay matched to the endpoints after the
		// swap.
		double previousPrimary = primary;
		result.primary = secondary;
		result.secondary = previousPrimary;
		return result;
	}
}
