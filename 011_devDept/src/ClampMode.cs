/// <summary>
/// How a real value's bounds apply: Inclusive or Exclusive limits as read from the archive,
/// SinglePrecision narrows them to the float range, and Clamped marks a value held at its limits.
/// </summary>
internal enum ClampMode
{
	Inclusive,
	Exclusive,
	SinglePrecision,
	Clamped
}
