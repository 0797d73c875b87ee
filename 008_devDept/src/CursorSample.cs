/*
 * Holds a point and opacity copied from a PointSource and reports its unmanaged size, the three
 * padding floats included, as its processed count.
 */
using System.Drawing;
using OpenGL;
using devDept.Geometry;

internal struct CursorSample : IItemProcessor
{
	public PointBase Point;

	public float Opacity;

	private float padding1;

	private float padding2;

	private float padding3;


	public void CopyFrom(PointSource instance)
	{
		Point.__ncec1881d7f043a3efc08791a(instance);
		Opacity = instance.Opacity;
	}


	[System.Runtime.CompilerServices.SpecialName]
	public int GetProcessedCount()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf(this);
	}
}
