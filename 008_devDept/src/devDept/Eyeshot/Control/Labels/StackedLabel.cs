using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control.Labels
{
	/// <summary>
	/// The image of a sketch constraint drawn next to a curve it binds. Labels on the same anchor
	/// are stacked: each has a level, raised once for every earlier label there, and is drawn that
	/// many image heights above the anchor.
	/// </summary>
	public partial class StackedLabel : Label
	{
		/// <summary>The constraint shown.</summary>
		public Constraint sketchConstraint;

		/// <summary>The sketch curve the label sits on.</summary>
		protected readonly SketchCurve sketchCurve;

		private int stackPow;

		private Transformation anchorTransformation;

		public StackedLabel(SketchCurve sketchCurve, Constraint sketchConstraint, Bitmap image) : base(Point3D.Origin)
		{
			this.sketchCurve = sketchCurve;
			this.sketchConstraint = sketchConstraint;
			Image = image;
			Position = AnchorPoint;
		}

		protected StackedLabel(StackedLabel another) : base(another)
		{
			sketchCurve = another.sketchCurve;
			sketchConstraint = another.sketchConstraint;
			Image = another.Image;
			stackPow = another.stackPow;
			anchorTransformation = another.anchorTransformation;
		}

		/// <summary>The constraint image.</summary>
		public Bitmap Image { get; set; }

		/// <summary>How many labels lie under this one on the same anchor.</summary>
		public int StackLevel => stackPow;

		/// <summary>
		/// The point of the curve the label belongs to, in the shown transformation: a sketch point itself,
		/// the middle of any other curve.
		/// </summary>
		public Point3D AnchorPoint
		{
			get
			{
				Point3D anchor;
				if (sketchCurve is SketchPoint point)
					anchor = point.Position;
				else
				{
					ICurve curve = sketchCurve.ToEyeshotCurve();
					if (curve != null)
						anchor = curve.PointAt(curve.Domain.Mid);
					else
					{
						Point3D[] vertices = sketchCurve.Vertices.Select(v => v.Position).ToArray();
						anchor = vertices.Length == 0 ? Point3D.Origin : vertices.Aggregate((a, b) => a + b) / vertices.Length;
					}
				}
				return anchorTransformation != null ? anchorTransformation * anchor : anchor;
			}
		}

		/// <summary>
		/// Places the label on the anchor as shown under the given transformation (null for none).
		/// </summary>
		public void TransformAnchorPoint(Transformation transformation)
		{
			anchorTransformation = transformation;
			Position = AnchorPoint;
		}

		/// <summary>Puts the label back at the bottom of its stack.</summary>
		public void UpdateStackPow()
		{
			stackPow = 0;
		}

		/// <summary>Moves the label one place up its stack.</summary>
		public void IncrementStackPow()
		{
			stackPow++;
		}

		public override object Clone()
		{
			return new StackedLabel(this);
		}
	}

	/// <summary>Collinear lines or points.</summary>
	public class CollinearLabel : StackedLabel
	{
		public CollinearLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.CollinearConstraintImage) { }
	}

	/// <summary>Curves of equal length.</summary>
	public class EqualLabel : StackedLabel
	{
		public EqualLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.EqualConstraintImage) { }
	}

	/// <summary>Circles or arcs of equal radius.</summary>
	public class EqualRadiusLabel : StackedLabel
	{
		public EqualRadiusLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.EqualRadiusConstraintImage) { }
	}

	/// <summary>A fixed point.</summary>
	public class FixLabel : StackedLabel
	{
		public FixLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.FixConstraintImage) { }
	}

	/// <summary>A horizontal line, or points on a horizontal.</summary>
	public class HorizontalLabel : StackedLabel
	{
		public HorizontalLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.HorizontalConstraintImage) { }
	}

	/// <summary>A vertical line, or points on a vertical.</summary>
	public class VerticalLabel : StackedLabel
	{
		public VerticalLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.VerticalConstraintImage) { }
	}

	/// <summary>Coincident points.</summary>
	public class JoinLabel : StackedLabel
	{
		public JoinLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.JoinConstraintImage) { }
	}

	/// <summary>A point at the middle of a curve.</summary>
	public class MidPointLabel : StackedLabel
	{
		public MidPointLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.MidPointConstraintImage) { }
	}

	/// <summary>Curves mirrored about an axis.</summary>
	public class MirrorLabel : StackedLabel
	{
		public MirrorLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.MirrorConstraintImage) { }
	}

	/// <summary>Parallel lines.</summary>
	public class ParallelLabel : StackedLabel
	{
		public ParallelLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.ParallelConstraintImage) { }
	}

	/// <summary>Perpendicular lines.</summary>
	public class PerpendicularLabel : StackedLabel
	{
		public PerpendicularLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.PerpendicularConstraintImage) { }
	}

	/// <summary>A point at a given place along a curve.</summary>
	public class PointAtLabel : StackedLabel
	{
		public PointAtLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.PointAtConstraintImage) { }
	}

	/// <summary>A point on a curve.</summary>
	public class PointOnLabel : StackedLabel
	{
		public PointOnLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.PointOnConstraintImage) { }
	}

	/// <summary>A regular polygon.</summary>
	public class PolygonLabel : StackedLabel
	{
		public PolygonLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.PolygonConstraintImage) { }
	}

	/// <summary>Tangent curves.</summary>
	public class TangentLabel : StackedLabel
	{
		public TangentLabel(SketchCurve sketchCurve, Constraint constraint) : base(sketchCurve, constraint, SketchManager.TangentConstraintImage) { }
	}
}
