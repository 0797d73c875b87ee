/*
 * Keeps a block reference's float vertex data and, when it exists, projects it to screen
 * coordinates using the base transformation, a matrix and a viewport, storing the result in
 * ScreenVertices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

internal class BlockReferenceBase : SilhoWireAndTriangleData
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float[,] Vertices;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double[,] ScreenVertices;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsComputed;

	public BlockReferenceBase(Entity entity, Stack<BlockReference> parents, bool option)
		: base(entity, parents, option)
	{
	}

	public void UpdateScreen(RenderContextBase renderContext, double[] matrix, int[] viewport)
	{
		// When Vertices is null, no projection happens and ScreenVertices keeps its previous
		// value.
		if (Vertices != null)
		{
			ScreenVertices = GfxSilhoData.ComputeScreenVertices(Vertices, renderContext, base.Transformation, matrix, viewport);
		}
	}
}
