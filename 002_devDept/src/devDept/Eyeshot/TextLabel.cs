/*
 * Holds a text label's string, size, placement and style settings in one value type, which its
 * constructor fills with defaults.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel.Design;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Every field is hidden from the debugger's variable views by DebuggerBrowsableState.Never.
	/// </summary>
	internal struct TextLabel
	{
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public int Length;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public double Width;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public double Height;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public int Scale;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public double Rotation;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public double Offset;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public int Justification;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public int Style;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public Point3D Anchor;

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		public string Text;

		/// <summary>
		/// Text must not be null, because its length is read here. Length is copied once and does
		/// not change if Text is reassigned later.
		/// </summary>
		public TextLabel( string text, double width, double height )
		{
			Width = width;
			Height = height;
			Text = text;
			Anchor = Point3D.Origin;
			Length = text.Length;
			Offset = 0.0;
			Style = 0;
			Justification = 0;
			// This value is π/2 in radians.
			Rotation = 1.5707963267948966;
			Scale = 1;
		}
	}
}
