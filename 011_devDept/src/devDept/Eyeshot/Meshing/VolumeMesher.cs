using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Triangulation;

namespace devDept.Eyeshot.Meshing
{
	/// <summary>
	/// Base of the work units that mesh the volume of a solid: the boundary of the solid is meshed
	/// first (edges, then faces) with the curve and face meshers it creates, while it reports the
	/// progress. The volume step itself is the <see cref="WorkUnit.DoWork"/> of the derived class.
	/// </summary>
	public abstract class VolumeMesher : WorkUnit, IFaceMesherCreator
	{
		/// <summary>
		/// The mesher that places the points along an edge with the given sizes.
		/// </summary>
		public virtual CurveMesher CreateCurveMesher(ICurve curve, SizesOnCurve sizes)
		{
			return new CurveMesher(curve, sizes);
		}

		/// <summary>
		/// The mesher of a trimmed face; null leaves the choice to the surface (plane or surface mesher by the face's shape).
		/// </summary>
		public virtual Mesher CreateFaceMesher(Surface surface, IList<Polygon2D> trimPolylines, double[] uniqueSizes, double uScale = 1.0, double vScale = 1.0)
		{
			return null;
		}
	}
}
