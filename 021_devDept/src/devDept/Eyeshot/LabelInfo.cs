/*
 * Holds the layout values for one text label: its text and length, size, line count, rotation,
 * offset, alignment codes and 3D origin.
 */
using devDept.Geometry;
using System.Diagnostics;

namespace devDept.Eyeshot
{
	internal struct LabelInfo
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int textLength;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public double width;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public double height;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int lineCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public double angle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public double offset;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int horizontalAlign;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int verticalAlign;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Point3D origin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string text;

		/// <summary>
		/// Starts as a single-line label at Point3D.Origin with zero offset and both alignment
		/// codes zero. The angle is π/2, a quarter turn. textLength is read from text.Length, so a
		/// null text throws here.
		/// </summary>
		public LabelInfo(string text, double width, double height)
		{
			this.width = width;
			this.height = height;
			this.text = text;
			this.origin = Point3D.Origin;
			this.textLength = text.Length;
			this.offset = 0;
			this.verticalAlign = 0;
			this.horizontalAlign = 0;
			this.angle = 1.5707963267948966;
			this.lineCount = 1;
		}
	}
}
