/// <summary>
/// Holds two Link references and a ContextInfo; the constructor sets none of them.
/// </summary>
internal sealed class ReferenceBundle
{
	internal Link Left;
	internal Link Right;
	internal ContextInfo Context;

	public ReferenceBundle()
	{
	}
}
