/// <exclude/>
internal sealed class TokenRecord : ICounter
{
	private Container container;
	private NameInfo nameInfo;
	private int step;

	public TokenRecord(Container surfaceColor, NameInfo applicationDeveloper, int step1, int step2)
	{
		container = surfaceColor;
		nameInfo = applicationDeveloper;
		step = step1;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int __nceea74903f47e916cd254066()
	{
		return container.__nceea74903f47e916cd254066();
	}

	public string Label()
	{
		return nameInfo.ToString();
	}

	public int __n70c2364fef924d0d669cdfe4()
	{
		return step;
	}

	/// <summary>
	/// Reads a Container, a NameInfo and one int in that order, and passes the int to
	/// Validator.ulr. When parser.__ne24f2a08112132f91ca6d135() is 9 or more, two further ints are
	/// read, the second only to move past it. Only the first int is kept as the step.
	/// </summary>
	public static TokenRecord Parse(DataSource parser)
	{
		BinaryReader2 reader = parser.__nf763dc8f4f2d6ebe4c0b7b34();
		Container surfaceColor = Container.ReadRecord(parser);
		NameInfo applicationDeveloper = NameInfo.pbm(parser);
		int step1 = reader.wxl();
		Validator.ulr(step1);
		int step2 = -1;
		if (parser.__ne24f2a08112132f91ca6d135() >= 9)
		{
			step2 = reader.wxl();
			reader.wxl();
		}

		return new TokenRecord(surfaceColor, applicationDeveloper, step1, step2);
	}
}
