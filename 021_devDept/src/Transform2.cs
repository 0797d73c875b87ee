/// <summary>
/// How a ModelBase maps its input: not at all, or linearly.
/// </summary>
internal enum Transform2
{
	None,
	Linear
}
