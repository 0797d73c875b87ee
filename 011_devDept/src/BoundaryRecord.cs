using System.Collections.Generic;

internal struct BoundaryRecord
{
	public Anchor Origin;
	public double Tolerance;
	public Vector33 Primary;
	public Vector33 Secondary;
}
