using System.Collections.Generic;
using MIConvexHull;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Collections.Concurrent;
using devDept.Eyeshot.Triangulation;

namespace devDept.Eyeshot.Meshing
{
	/// <exclude />
	public interface ICurveMesherCreator
	{
		/// <exclude />
		CurveMesher CreateCurveMesher(Entities.ICurve curve, SizesOnCurve sizes);
	}
	/// <exclude />
	public interface IFaceMesherCreator : ICurveMesherCreator
	{
		/// <exclude />
		Mesher CreateFaceMesher(Entities.Surface surface, IList<Geometry.Polygon2D> trimPolylines, double[] uniqueSizes, double uScale = 1.0, double vScale = 1.0);
	}

	/// <exclude />
	public enum mesherSmoothingType
	{
		/// <exclude />
		Laplacian,
		/// <exclude />
		AreaCentroidWeighted
	}
}

namespace devDept.Eyeshot.Milling
{
	/// <exclude />
	public enum cutDirectionType
	{
		/// <exclude />
		Climb,
		/// <exclude />
		Conventional,
		/// <exclude />
		Mixed
	}
}
