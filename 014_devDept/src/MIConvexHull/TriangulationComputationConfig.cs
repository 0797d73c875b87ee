using System.Runtime.InteropServices;

namespace MIConvexHull
{
	/// <summary>
	/// Represents the settings for tweaking the computation.
	/// </summary>
	[ComVisible(true)]
	public class TriangulationComputationConfig : ConvexHullComputationConfig
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TriangulationComputationConfig"/> class.
		/// </summary>
		public TriangulationComputationConfig()
		{
			// Set the defaults
			ZeroCellVolumeTolerance = 1e-5;
		}

		/// <summary>
		/// Gets or sets the relative bounds for the maximum allowable distance from a point to a hull cell in "zero-cells".
		/// It should be a small positive number that represents the fraction of the radius of the projection of the radius of the convex hull.
		/// </summary>
		public double ZeroCellVolumeTolerance { get; set; }
	}
}
