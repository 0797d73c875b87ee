/*
 * Extends BlockTraversalParams with a list that collects HitVertex results. Every constructor
 * argument goes straight to the base class, and the list starts out empty.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;


/// <summary>
/// Traversal parameters that collect the hit vertices.
/// </summary>
internal sealed class VertexHitTest : BlockTraversalParams
{
    public List<HitVertex> HitVertices;

    public VertexHitTest(Transformation tr, devDept.Eyeshot.Environment ev, Type type, System.Drawing.Point point, double snapDist, int rad, int holeRad, Camera cDir, int[] typeOfSelection) : base(tr, ev, type, point, snapDist, rad, holeRad, cDir, typeOfSelection)
	{
		HitVertices = new List<HitVertex>();
	}
}
