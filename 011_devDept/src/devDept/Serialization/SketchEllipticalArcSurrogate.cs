using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class SketchEllipticalArcSurrogate : SketchEllipseSurrogate
	{
		public SketchEllipticalArcSurrogate(SketchEllipticalArc arc) : base(arc) { }
	}
}
