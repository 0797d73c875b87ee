/*
 * Declares a sealed class whose only member is an empty public constructor.
 */
#pragma warning disable 1591

sealed class EmptyMarker2
{
	public EmptyMarker2()
	{
	}
}
