using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="CylindricalSurf"/>: the radius over the frame plane.
	/// </summary>
	public class CylindricalSurfSurrogate : PlanarSurfSurrogate
	{
		public CylindricalSurfSurrogate(CylindricalSurf cylindricalSurf) : base(cylindricalSurf)
		{
		}

		public double Radius { get; set; }

		protected override AnalyticSurf ConvertToObject()
		{
			CylindricalSurf cylindricalSurf = new CylindricalSurf(Plane, Radius, Index);
			CopyDataToObject(cylindricalSurf);
			return cylindricalSurf;
		}

		protected override void CopyDataFromObject(AnalyticSurf anSurf)
		{
			Radius = ((CylindricalSurf)anSurf).Radius;
			base.CopyDataFromObject(anSurf);
		}
	}
}
