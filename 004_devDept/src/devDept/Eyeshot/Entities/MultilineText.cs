using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A paragraph of text: lines (separated by line breaks in <see cref="Text.TextString"/>)
	/// wrapped in a box of the given width and spaced by <see cref="LineSpaceDistance"/>.
	/// </summary>
	[Serializable]
	public class MultilineText : Text
	{
		/// <summary>
		/// Constructor requiring plane, insertion point, text, box width, text height, line
		/// spacing, alignment and style name.
		/// </summary>
		public MultilineText(Plane plane, Point3D insertionPoint, string textString, double rectWidth, double height, double lineSpaceDistance, alignmentType alignment, string styleName)
			: base(plane, insertionPoint, textString, height, alignment, styleName)
		{
			RectWidth = rectWidth;
			LineSpaceDistance = lineSpaceDistance;
		}

		public MultilineText(MultilineText another) : base(another)
		{
			RectWidth = another.RectWidth;
			RectHeight = another.RectHeight;
			LineSpaceDistance = another.LineSpaceDistance;
			Contents = another.Contents;
			WidthFactors = another.WidthFactors == null ? null : (double[])another.WidthFactors.Clone();
		}

		/// <summary>The width of the box the lines wrap in.</summary>
		public double RectWidth { get; set; }

		/// <summary>The height of the box.</summary>
		public double RectHeight { get; set; }

		/// <summary>The distance between the base lines of two lines.</summary>
		public double LineSpaceDistance { get; set; }

		/// <summary>The text with its formatting codes, as read from a file; empty when made in code.</summary>
		public string Contents { get; set; }

		/// <summary>
		/// The width factor of each line; -1 takes the one of the style. Null when all lines take it.
		/// </summary>
		public double[] WidthFactors { get; set; }

		public override object Clone()
		{
			return new MultilineText(this);
		}
	}
}
