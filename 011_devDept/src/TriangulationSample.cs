using System;
using devDept.Eyeshot.v2025;

internal sealed class TriangulationSample
{
	public RootKind bounds;

	public double lower;

	public double upper;

	public Vector2 samples = new Vector2(2);
}
