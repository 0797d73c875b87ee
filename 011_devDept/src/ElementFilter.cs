internal class ElementFilter
{
	public ElementFilter()
	{
	}

	/// <summary>
	/// Accepts every id; subclasses narrow it by overriding.
	/// </summary>
	public virtual bool Accepts(uint id)
	{
		return true;
	}
}
