using System.Collections.Generic;
using devDept.Eyeshot.Entities;

/// <summary>
/// An offset loop of a pocket with the indices of the loops that contain it.
/// </summary>
internal sealed class ContourNode
{
	/// <summary>
	/// Indices of the loops containing this one.
	/// </summary>
	public List<int> Parents;

	/// <summary>
	/// The loop.
	/// </summary>
	public LinearPath Path;

	/// <summary>
	/// Whether the loop has already been chained into a pass.
	/// </summary>
	public bool Visited;
}
