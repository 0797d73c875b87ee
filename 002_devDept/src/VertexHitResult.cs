/*
 * Traversal context for vertex picking that adds the closest distance found so far and the
 * matching hit vertex.
 */
using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

internal sealed class VertexHitResult : TraversalContext
{
	public double MinDistance;
	public HitVertex hitVertex;

	public VertexHitResult(devDept.Geometry.Transformation root_transform, devDept.Eyeshot.Environment currentEnvironment, Type hitEntityType, System.Drawing.Point point, double pickBoxSize, int environment_index, int row_index, Camera camera, int[] ownerTags) : base(root_transform, currentEnvironment, hitEntityType, point, pickBoxSize, environment_index, row_index, camera, ownerTags)
	{
		hitVertex = new HitVertex();
		// Starting at double.MaxValue lets the first candidate distance always compare as closer.
		MinDistance = double.MaxValue;
	}
}
