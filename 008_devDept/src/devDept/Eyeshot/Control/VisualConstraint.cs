using System.Linq;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// What a sketch constraint looks like on screen: its labels next to the constrained curves, or its dimension.
	/// </summary>
	public class VisualConstraint
	{
		/// <summary>The viewport the labels are drawn in.</summary>
		protected readonly Viewport viewport;

		/// <summary>
		/// Shows a constraint with labels; the sketch manager adds the labels to the viewport.
		/// </summary>
		public VisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, Constraint gConstraint)
		{
			this.viewport = viewport;
			Labels = constraintLabels ?? new StackedLabel[0];
			GConstraint = gConstraint;
		}

		/// <summary>
		/// Shows a constraint with a dimension; the sketch manager adds the dimension to the entities.
		/// </summary>
		protected VisualConstraint(Viewport viewport, Dimension constraintDimension, Constraint gConstraint) : this(viewport, (StackedLabel[])null, gConstraint)
		{
			ConstraintDimension = constraintDimension;
		}

		/// <summary>The solver constraint shown.</summary>
		public Constraint GConstraint { get; }

		/// <summary>The labels of the constraint; empty for a dimension.</summary>
		public StackedLabel[] Labels { get; }

		/// <summary>The dimension of a value constraint, or null.</summary>
		public Dimension ConstraintDimension { get; }

		/// <summary>The sketch curves the constraint binds.</summary>
		public SketchCurve[] GetEntities()
		{
			return GConstraint.GetEntities();
		}

		/// <summary>
		/// Draws the dimension once more in the hovering color, on top of the scene, until the temporary entities are cleared.
		/// </summary>
		public void Highlight()
		{
			if (ConstraintDimension != null && viewport.ParentWorkspace != null)
			{
				Entity copy = (Entity)ConstraintDimension.Clone();
				viewport.ParentWorkspace.TempEntities.Add(copy, SketchEntity.hoveringColor);
			}
		}

		/// <summary>
		/// Removes the constraint from the sketch, its labels from the viewport and its dimension from the entities.
		/// </summary>
		public void Destroy()
		{
			GConstraint.Destroy();
			foreach (StackedLabel label in Labels)
				viewport.Labels.Remove(label);
			if (ConstraintDimension != null && viewport.ParentWorkspace != null)
				viewport.ParentWorkspace.Entities.Remove(ConstraintDimension);
		}
	}

	/// <summary>
	/// A constraint with a value (a length, distance, angle or diameter), shown by a dimension.
	/// </summary>
	public class ValueVisualConstraint : VisualConstraint
	{
		public ValueVisualConstraint(Viewport viewport, Dimension constraintDimension, ValueConstraint valueConstraint) : base(viewport, constraintDimension, valueConstraint)
		{
		}
	}

	/// <summary>
	/// A horizontal or vertical constraint, shown by a label.
	/// </summary>
	public class HvVisualConstraint : VisualConstraint
	{
		public HvVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, Constraint hvConstraint) : base(viewport, constraintLabels, hvConstraint)
		{
		}
	}

	/// <summary>
	/// The length of a line, shown by a linear dimension.
	/// </summary>
	public class LengthVisualConstraint : ValueVisualConstraint
	{
		public LengthVisualConstraint(Viewport viewport, Dimension constraintDimension, ValueConstraint lengthConstraint) : base(viewport, constraintDimension, lengthConstraint)
		{
		}
	}

	/// <summary>
	/// The diameter or radius of a circle or arc, shown by a diametric or radial dimension.
	/// </summary>
	public class DiameterVisualConstraint : ValueVisualConstraint
	{
		public DiameterVisualConstraint(Viewport viewport, Dimension constraintDimension, ValueConstraint diameterConstraint) : base(viewport, constraintDimension, diameterConstraint)
		{
		}
	}

	/// <summary>
	/// The angle between two lines, shown by an angular dimension.
	/// </summary>
	public class AngleVisualConstraint : ValueVisualConstraint
	{
		public AngleVisualConstraint(Viewport viewport, Dimension constraintDimension, ValueConstraint angleConstraint) : base(viewport, constraintDimension, angleConstraint)
		{
		}
	}

	/// <summary>
	/// Two parallel lines, shown by a label on each.
	/// </summary>
	public class ParallelLinesVisualConstraint : VisualConstraint
	{
		public ParallelLinesVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, Constraint parallelConstraint) : base(viewport, constraintLabels, parallelConstraint)
		{
		}
	}

	/// <summary>
	/// Curves of equal length or radius, shown by a label on each.
	/// </summary>
	public class EqualVisualConstraint : VisualConstraint
	{
		public EqualVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, Constraint equalConstraint) : base(viewport, constraintLabels, equalConstraint)
		{
		}
	}

	/// <summary>
	/// Curves mirrored about an axis, shown by a label on the axis and on each curve.
	/// </summary>
	public class MirrorVisualConstraint : VisualConstraint
	{
		public MirrorVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, Constraint mirrorConstraint) : base(viewport, constraintLabels, mirrorConstraint)
		{
		}
	}

	/// <summary>
	/// A point at the middle of a curve, shown by a label on the point.
	/// </summary>
	public class MidPointVisualConstraint : PointAtVisualConstraint
	{
		public MidPointVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, PointAtConstraint midPointConstraint) : base(viewport, constraintLabels, midPointConstraint)
		{
		}
	}

	/// <summary>
	/// The distance between two parallel lines, shown by a linear dimension.
	/// </summary>
	public class LinesDistanceVisualConstraint : ValueVisualConstraint
	{
		public LinesDistanceVisualConstraint(Viewport viewport, Dimension constraintDimension, ValueConstraint linesDistanceConstraint) : base(viewport, constraintDimension, linesDistanceConstraint)
		{
		}
	}
}
