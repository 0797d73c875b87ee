/*
 * Extends the block traversal parameters with a list of hit vertices, created empty. Every
 * constructor argument is passed unchanged to the base. The attribute hides the list from debugger
 * variable windows.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Point = System.Drawing.Point;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class HitVertexCollector : BlockTraversalParams {
 [DebuggerBrowsable(DebuggerBrowsableState.Never)]
 public List<HitVertex> HitVertices;

 public HitVertexCollector(Transformation transformation, devDept.Eyeshot.Environment environment, System.Type entityType, Point location, double tolerance, int width, int height, devDept.Eyeshot.Camera camera, int[] viewport) : base(transformation, environment, entityType, location, tolerance, width, height, camera, viewport) {
  HitVertices = new List<HitVertex>();
 }
}
