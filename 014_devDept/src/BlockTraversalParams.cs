/*
 * Extends TraversalParams with its own block-reference stack, which the constructor creates empty,
 * and with public fields that the constructor fills unchanged from its arguments; the
 * transformation and environment go to the base.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

class BlockTraversalParams : TraversalParams
{
	/// <summary>
	/// Each instance gets its own empty stack.
	/// </summary>
	internal Stack<BlockReference> blockStack;

	#region Extra Data
	public System.Type EntityType;
	public System.Drawing.Point ViewportOrigin;
	public double Scale;
	public int Depth;
	public int Limit;
	public Camera ViewCamera;
	public int [ ] SelectedIds;
	#endregion

	public BlockTraversalParams( Transformation t , devDept.Eyeshot. Environment caller, System.Type type, System.Drawing.Point origin, double scale , int depth, int limit, Camera c, int [ ] ids )
		: base( t , caller )
	{
		this . blockStack = new Stack<BlockReference>();

		EntityType = type;
		ViewportOrigin = origin;
		Scale = scale;
		Depth = depth;
		Limit = limit;
		ViewCamera = c;
		SelectedIds = ids;
	}
}
