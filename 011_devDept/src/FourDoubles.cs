/// <summary>
/// Holds four public doubles and renders them as text: resource strings open and close the list,
/// the same separator string sits between each pair, and each value uses the current culture's
/// default ToString.
/// </summary>
internal sealed class FourDoubles
{
	public double First;
	public double Second;
	public double Third;
	public double Fourth;
	
	public FourDoubles() 
	{
	}
	
	public FourDoubles(double first, double second, double third,  double fourth)
	{
		First = first;
		Second = second;
		Third = third;
		Fourth = fourth;
	}
	
	public string FormatValues()
	{
		string ret = string.Empty;
		ret += StringResources.GetString(923196461) + First.ToString() + StringResources.GetString(923167762) + Second.ToString() + StringResources.GetString(923167762) + Third.ToString() + StringResources.GetString(923167762) + Fourth.ToString() + StringResources.GetString(923196453);
		return ret;
	}
}
