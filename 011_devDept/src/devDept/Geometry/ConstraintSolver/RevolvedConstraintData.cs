#nullable enable

using devDept.Geometry.ConstraintSolver;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace devDept.Geometry.ConstraintSolver
{
	#region RevolvedConstraintData

	internal class RevolvedConstraintData : PlanarConstraintData
	{
		public devDept.Eyeshot.Entities.Curve Generatrix;

		public RevolvedConstraintData(RevolvedSurf rev, bool sense, Stack<Eyeshot.Entities.BlockReference> parents) :
			base(new PlanarSurf(rev.Plane), sense, parents)
		{
			// The profile curve is saved in NURBS form; only the revolved surface's plane goes to
			// the base data.
			Generatrix = rev.Generatrix.GetNurbsForm();
		}

#nullable restore
		protected internal RevolvedConstraintData(RevolvedConstraintDataSurrogate surrogate) : base(surrogate)
		{
			Generatrix = surrogate.Generatrix;
		}
#nullable disable

		public override devDept.Serialization.ConstraintDataSurrogate ConvertToSurrogate()
		{
			return new RevolvedConstraintDataSurrogate(this);
		}

	}

	#endregion

}
