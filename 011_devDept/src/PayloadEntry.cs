/// <summary>
/// Pairs a hidden Payload value with a public ElementRef Item. The value is reached only through
/// GetValue and SetValue, and GetValue is readonly, so reading never changes the struct.
/// </summary>
internal struct PayloadEntry : GeometryBase
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Payload value;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ElementRef Item;

	[System.Runtime.CompilerServices.SpecialName]
	public readonly Payload GetValue()
	{
		return value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetValue(Payload newValue)
	{
		value = newValue;
	}
}
