using devDept.Serialization;

namespace devDept.Geometry
{
	// The serialization hooks of the analytic surfaces: each kind with a surrogate returns its own;
	// the kinds without one return null rather than the surrogate of the kind they derive from.

	public abstract partial class AnalyticSurf
	{
		/// <summary>The serialization surrogate of the surface; null for a kind without one.</summary>
		public virtual AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return null;
		}
	}

	public partial class PlanarSurf
	{
		public override AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return new PlanarSurfSurrogate(this);
		}
	}

	public partial class RevolvedSurf
	{
		public override AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return new RevolvedSurfSurrogate(this);
		}
	}

	public partial class CylindricalSurf
	{
		public override AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return new CylindricalSurfSurrogate(this);
		}
	}

	public partial class ConicalSurf
	{
		public override AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return null;
		}
	}

	public partial class SphericalSurf
	{
		public override AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return new SphericalSurfSurrogate(this);
		}
	}

	public partial class ToroidalSurf
	{
		public override AnalyticSurfSurrogate ConvertToSurrogate()
		{
			return null;
		}
	}
}
