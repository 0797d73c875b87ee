/// <summary>
/// Two mutable double bounds, zero by default, with no ordering enforced.
/// </summary>
internal sealed class RangeSpan
{
	public double Lower;
	public double Upper;
}
