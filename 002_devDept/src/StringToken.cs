sealed class StringToken : IEquatableLookup<string>, Expression2, System.IEquatable<Expression2>
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly string text;
	public StringToken(string value)
	{
		// A null value is stored as an empty string, so GetItem never returns null.
		text = value ?? string.Empty;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public string GetItem()
	{
		return text;
	}
	public override string ToString()
	{
		return GetItem();
	}
	public bool Equals(Expression2 other)
	{
		if ((object)this == (object)other)
		{
			return true;
		}

		StringToken token = other as StringToken;
		if (token == null)
		{
			return false;
		}

		return token.GetItem() == GetItem();
	}
}
