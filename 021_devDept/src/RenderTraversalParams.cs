/*
 * Carries render traversal inputs on top of the base transformation and environment: view type,
 * mouse location, scale, viewport width and height, camera and selected ids. The constructor
 * copies its arguments into public fields.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal class RenderTraversalParams : TraversalParams
{
	public Type viewType;
	public System.Drawing.Point mouseLocation;
	public double scale;
	public int width;
	public int height;
	public Camera viewCamera;
	public int[] selectedIds;
	/// <summary>
	/// Starts empty for each instance and is not set by the constructor.
	/// </summary>
	internal Stack<BlockReference> blockStack = new Stack<BlockReference>();

	public RenderTraversalParams(Transformation transformation, devDept.Eyeshot.Environment environment, Type viewType, System.Drawing.Point mouseLocation, double scale, int width, int height, Camera viewCamera, int[] selectedIds) : base(transformation, environment)
	{
		this.viewType = viewType;
		this.mouseLocation = mouseLocation;
		this.scale = scale;
		this.width = width;
		this.height = height;
		this.viewCamera = viewCamera;
		this.selectedIds = selectedIds;
	}
}
