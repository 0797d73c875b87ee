/*
 * A per-contour record for PocketPlanner's nesting pass: Path is the contour, Parents lists
 * indices of other contours containing its start point, and ToString prints vertex count, parent
 * count and Processed for debugging.
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.v2025;

internal struct ContourNode
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public List<int> Parents;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public LinearPath Path;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool Processed;

	public override string ToString()
	{
		return $"{StringResources.GetString(923208589)}{Path.Vertices.Length}{StringResources.GetString(923163397)}{StringResources.GetString(923208572)}{StringResources.GetString(923145248)}{Parents.Count}{StringResources.GetString(923163397)}{StringResources.GetString(923208555)}{StringResources.GetString(923145248)}{Processed}";
	}
}
