namespace devDept.Geometry
{
	/// <summary>
	/// A point of a section carrying the plot value found there.
	/// </summary>
	internal sealed class PointSection : Point3D
	{
		public double plotValue;

		public PointSection(double x, double y, double z, double plotValue) : base(x, y, z)
		{
			this.plotValue = plotValue;
		}
	}
}
