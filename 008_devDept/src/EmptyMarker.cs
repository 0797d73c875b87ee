/*
 * Declares a class with no fields and an empty public constructor.
 */
using System.Diagnostics.CodeAnalysis;

internal sealed class EmptyMarker {
	public EmptyMarker() {
	}
}
