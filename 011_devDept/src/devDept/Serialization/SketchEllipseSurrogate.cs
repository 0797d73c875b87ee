using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	/// <summary>Also keeps the radii.</summary>
	public class SketchEllipseSurrogate : SketchCurveSurrogate
	{
		public double RadiusX, RadiusY;

		public SketchEllipseSurrogate(SketchEllipse ellipse) : base(ellipse)
		{
			RadiusX = ellipse.RadiusX;
			RadiusY = ellipse.RadiusY;
		}
	}
}
