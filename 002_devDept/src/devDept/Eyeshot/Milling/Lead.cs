using System.Collections;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	public abstract class Lead : LeadBase
	{
		protected Lead() : base()
		{
		}

		public virtual void Init(cutDirectionType cutDirection, double tolerance, bool leadIn)
		{
			base.Init(cutDirection);
		}

		internal virtual bool TryComputeLeadPoints(IList<ToolpathBase> parallelLines1, int toolLinesIndex, int idx, bool knownCutDirection, out Point3D[] interPoints)
		{
			var toolLine = parallelLines1[toolLinesIndex];
			Point3D[] madeLeadIn = GetLeadShapeConsideringCutDirection(toolLine.Vertices, idx, knownCutDirection, true);
			interPoints = null;
			if (!ThereAreNotCrashingPointsAlongTheLead(parallelLines1, toolLine, madeLeadIn))
					return false;

			interPoints = InterPoints == null
					? madeLeadIn
					: GetLeadShapeConsideringCutDirection(toolLine.Vertices, idx, knownCutDirection, false);
			return true;
		}
	}
}
