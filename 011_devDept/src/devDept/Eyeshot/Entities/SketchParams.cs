/*
 * Holds sketch drawing settings: thicknesses and colors for curves, points, dimensions,
 * construction curves and hover highlighting, each defaulted by its property initializer. The copy
 * constructor copies every one of these values from another instance.
 */
using System.Drawing;

namespace devDept.Eyeshot.Entities;

public class SketchParams
{
	public SketchParams()
	{
	}

	/// <summary>
	/// A null argument throws NullReferenceException at the first property read.
	/// </summary>
	public SketchParams(SketchParams another)
	{
		CurvesThickness = another.CurvesThickness;
		PointsThickness = another.PointsThickness;
		CurvesColor = another.CurvesColor;
		PointsColor = another.PointsColor;

		DimensionsThickness = another.DimensionsThickness;
		DimensionsColor = another.DimensionsColor;
		DimensionsReferenceColor = another.DimensionsReferenceColor;

		ConstructionCurvesThickness = another.ConstructionCurvesThickness;
		ConstructionCurvesColor = another.ConstructionCurvesColor;
		// Only the array reference is copied, so both instances share one pattern array and
		// element changes show in both.
		ConstructionCurvesPattern = another.ConstructionCurvesPattern;

		HoveringColor = another.HoveringColor;
		HoveringCurvesThickness = another.HoveringCurvesThickness;
		HoveringPointsThickness = another.HoveringPointsThickness;
	}

	public float CurvesThickness { get; set; } = 3;
	public float PointsThickness { get; set; } = 8;
	public Color CurvesColor { get; set; } = Color.Black;
	public Color PointsColor { get; set; } = Color.LightCoral;

	public float DimensionsThickness { get; set; } = 1;
	public Color DimensionsColor { get; set; } = Color.CornflowerBlue;
	public Color DimensionsReferenceColor { get; set; } = Color.DarkGray;

	public float ConstructionCurvesThickness { get; set; } = 1;
	public Color ConstructionCurvesColor { get; set; } = Color.DarkGray;
	public float[] ConstructionCurvesPattern { get; set; } = [9, -3, .5f, -3];

	public Color HoveringColor { get; set; } = Color.CornflowerBlue;
	/// <summary>
	/// Hover thicknesses default to the normal curve and point values, 3 and 8.
	/// </summary>
	public float HoveringCurvesThickness { get; set; } = 3;
	public float HoveringPointsThickness { get; set; } = 8;
}
