/// <summary>
/// Blend operations numbered 1 to 5, so a zero default matches no member.
/// </summary>
internal enum BlendOperation
{
	Add = 1,
	Subtract,
	ReverseSubtract,
	Minimum,
	Maximum
}
