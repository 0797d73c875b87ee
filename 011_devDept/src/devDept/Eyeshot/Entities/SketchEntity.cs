using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A planar sketch: the curves and points of a constraint sketch on a plane, edited through the sketch manager.
	/// </summary>
	public partial class SketchEntity : Entity, ISelectableSubItems
	{
		#region Display settings (shared by all sketches)

		internal static float curvesThickness = 2;
		internal static float pointsThickness = 5;
		internal static Color pointsColor = Color.Black;
		internal static float dimensionsThickness = 1;
		internal static Color dimensionsColor = Color.Black;
		internal static Color dimensionsReferenceColor = Color.Gray;
		internal static float constructionCurvesThickness = 1;
		internal static Color constructionCurvesColor = Color.Gray;
		internal static Color hoveringColor = Color.Orange;
		internal static float[] constructionCurvesPattern = { 5, -2.5f };

		#endregion

		/// <summary>The display entity of each sketch point, in sketch order.</summary>
		internal List<Entity> pointList = new List<Entity>();

		/// <summary>The display entity of each sketch curve that is not a point, in sketch order.</summary>
		internal List<Entity> curveList = new List<Entity>();

		/// <summary>A sketch entity showing the given sketch, on its plane.</summary>
		public SketchEntity(Sketch sketch) : this(sketch.SketchPlane)
		{
			Sketch = sketch;
		}

		/// <summary>
		/// Creates an empty sketch on the given plane.
		/// </summary>
		public SketchEntity(Plane plane)
		{
			Plane = plane;
		}

		/// <summary>
		/// The sketch plane.
		/// </summary>
		public Plane Plane { get; set; }

		/// <summary>
		/// The constraint sketch: its points, curves and constraints.
		/// </summary>
		public Sketch Sketch { get; set; }

		/// <summary>
		/// The entity the sketch was made on (a face of a Brep), or null.
		/// </summary>
		public Entity Parent { get; set; }

		/// <summary>
		/// The constraints of the sketch.
		/// </summary>
		public IEnumerable<Constraint> Constraints => Sketch.Constraints;

		/// <summary>
		/// The display entities of the sketch curves (points left out).
		/// </summary>
		public IList<Entity> CurveList => curveList;

		internal List<SelectionInfoSubItems> SketchPointsSelectionInfo { get; } = new List<SelectionInfoSubItems>();

		internal List<SelectionInfoSubItems> SketchCurvesSelectionInfo { get; } = new List<SelectionInfoSubItems>();

		public selectionFilterType SelectionMode { get; set; }

		public void ResetSelectionMode()
		{
			SelectionMode = selectionFilterType.Entity;
		}

		internal override bool isSketchEntity
		{
			get { return true; }
		}

		/// <summary>
		/// Clears the selection of the sketch curves with the given status.
		/// </summary>
		public void ClearSketchCurvesSelection(selectionStatusType status)
		{
			SelectionInfoSubItems.ResetSelection(status, this, SketchCurvesSelectionInfo);
		}

		/// <summary>
		/// Makes the display entity of a sketch curve: a <see cref="Point"/> for a sketch point, the curve itself otherwise.
		/// </summary>
		/// <param name="sketchCurve">The sketch curve.</param>
		/// <param name="includeConstruction">When false, a construction curve gives no entity (null).</param>
		internal Entity ConvertSingleCurve(SketchCurve sketchCurve, bool includeConstruction)
		{
			if (!includeConstruction && sketchCurve.Construction)
				return null;
			return sketchCurve is SketchPoint point ? new Point(point.Position) : (Entity)sketchCurve.ToEyeshotCurve();
		}

		/// <summary>
		/// Sets the look of the display entity of a sketch curve: points, construction curves and curves each have their own.
		/// </summary>
		internal static void SetAttributes(SketchEntity sketch, Entity entity, SketchCurve sketchCurve)
		{
			entity.ColorMethod = colorMethodType.byEntity;
			entity.LineWeightMethod = colorMethodType.byEntity;
			if (sketchCurve is SketchPoint)
			{
				entity.Color = pointsColor;
				entity.LineWeight = pointsThickness;
			}
			else if (sketchCurve.Construction)
			{
				entity.Color = constructionCurvesColor;
				entity.LineWeight = constructionCurvesThickness;
			}
			else
			{
				entity.Color = sketch.Color;
				entity.LineWeight = curvesThickness;
			}
		}

		/// <summary>
		/// Sets the look of the dimension of a constraint; reference dimensions have their own color.
		/// </summary>
		internal static void SetAttributes(SketchEntity sketch, Entity entity, Constraint constraint)
		{
			entity.ColorMethod = colorMethodType.byEntity;
			entity.LineWeightMethod = colorMethodType.byEntity;
			entity.Color = constraint is ValueConstraint valueConstraint && valueConstraint.Reference ? dimensionsReferenceColor : dimensionsColor;
			entity.LineWeight = dimensionsThickness;
		}

		/// <summary>
		/// Rebuilds the display entities of the sketch from its curves, in sketch order (the order editing pairs them back with the curves in).
		/// </summary>
		/// <param name="data">When not null, the new entities are regenerated with it.</param>
		/// <param name="displayed">The entities shown while editing; they leave with the editor, so the sketch makes its own.</param>
		internal void RegenInternal(RegenParams data, IList<Entity> displayed)
		{
			pointList.Clear();
			curveList.Clear();
			foreach (SketchCurve sketchCurve in Sketch.Entities)
			{
				Entity entity = ConvertSingleCurve(sketchCurve, false);
				if (entity == null)
					continue;
				SetAttributes(this, entity, sketchCurve);
				if (data != null)
					entity.Regen(data);
				if (sketchCurve is SketchPoint)
					pointList.Add(entity);
				else
					curveList.Add(entity);
			}
			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// The regions closed by the curves of the sketch (construction curves left out), or null when there are none.
		/// </summary>
		/// <param name="deviation">The chordal error the contours are tessellated with.</param>
		internal Region[] ConvertToRegions(double deviation = 1e-3)
		{
			List<ICurve> contours = Sketch.Entities.Where(c => !(c is SketchPoint) && !c.Construction).Select(c => c.ToEyeshotCurve()).Where(c => c != null).ToList();
			if (contours.Count == 0)
				return null;
			return UtilityEx.DetectRegionsFromContours(contours, deviation, Plane);
		}

		public override object Clone()
		{
			return new SketchEntity((Plane)Plane.Clone()) { Sketch = Sketch, Parent = Parent };
		}
	}
}
