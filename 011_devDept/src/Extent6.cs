/// <summary>
/// Holds six doubles, each with its own getter and setter, all zero after construction. Equals
/// compares the six values with ==, so an instance holding NaN in any component is not equal even
/// to itself. ToString and GetHashCode are inherited from object.
/// </summary>
internal sealed class Extent6
{
	private double component1;

	private double component2;

	private double component3;

	private double component4;

	private double component5;

	private double component6;

	public Extent6()
	{
	}

	public double GetComponent1()
	{
		return this.component1;
	}

	public void SetComponent1(double value)
	{
		this.component1 = value;
	}

	public double GetComponent2()
	{
		return this.component2;
	}

	public void SetComponent2(double value)
	{
		this.component2 = value;
	}

	public double GetComponent3()
	{
		return this.component3;
	}

	public void SetComponent3(double value)
	{
		this.component3 = value;
	}

	public double GetComponent4()
	{
		return this.component4;
	}

	public void SetComponent4(double value)
	{
		this.component4 = value;
	}

	public double GetComponent5()
	{
		return this.component5;
	}

	public void SetComponent5(double value)
	{
		this.component5 = value;
	}

	public double GetComponent6()
	{
		return this.component6;
	}

	public void SetComponent6(double value)
	{
		this.component6 = value;
	}

	/// <summary>
	/// Returns false for null and for any object that is not an Extent6; -0.0 and 0.0 count as
	/// equal components.
	/// </summary>
	public override bool Equals(object obj)
	{
		Extent6 other = obj as Extent6;
		return other != null && this.GetComponent1() == other.GetComponent1() && this.GetComponent2() == other.GetComponent2() && this.GetComponent3() == other.GetComponent3() && this.GetComponent4() == other.GetComponent4() && this.GetComponent5() == other.GetComponent5() && this.GetComponent6() == other.GetComponent6();
	}

	public override string ToString()
	{
		return base.ToString();
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}
