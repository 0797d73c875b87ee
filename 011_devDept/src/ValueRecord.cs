/*
 * Public fields only; Transform starts as a new TextStyle2, and the others start at their
 * defaults.
 */
using devDept.Geometry;

internal sealed class ValueRecord
{
	public PointRecord Origin;
	public double Scale;
	public TextStyle2 Transform = new TextStyle2();

	public ValueRecord() 
	{
	}
}
