sealed class ValueSnapshot
{
	public int[] values;
	public int count;
	public ValueSnapshot()
	{
		values=new int[3];
		count=0;
	}
	/// <summary>
	/// This relies on this array being at least as long as the source. Both hold 3.
	/// </summary>
	public void CopyFrom(ValueSnapshot a)
	{
		count=a.count;
		for(int b=0;b < a.values.Length;b++)
		{
			values[b]=a.values[b];
		}
	}
	public void Reset()
	{
		count=0;
		for(int a=0;a < values.Length;a++)
		{
			values[a]=0;
		}
	}
}
