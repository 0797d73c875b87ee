/*
 * Holds fixed stroke settings and a Command bound to ApplyStroke. ApplyStroke moves the canvas's
 * current point along x and starts a new path there.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Runtime;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal static class StrokeTools {
	public static readonly byte DefaultWidth = 22;
	public static readonly byte? OptionalWidth = default(byte?);
	static readonly bool smooth = true;
	static readonly bool filled = true;
	/// <summary>
	/// The command's name comes from the string table, and running the command calls ApplyStroke.
	/// </summary>
	static readonly Command strokeTool = new Command(StringTable.GetString(873862845), ApplyStroke);
	public static bool IsSmooth() {
		return smooth;
	}
	public static bool IsFilled() {
		return filled;
	}
	public static Command GetStrokeTool() {
		return strokeTool;
	}
	/// <summary>
	/// Pops the bottom stack value as an x advance. During flex it is added as the point (advance,
	/// 0). Otherwise a current point of (100, 50) with an advance of 20 becomes (120, 50), and a
	/// new path starts there with MoveTo. The stack is cleared in both cases.
	/// </summary>
	public static void ApplyStroke(CharStringCanvas canvas) {
		double advance = canvas.GetStack().PopBottom();
		if (canvas.IsFlexing()) {
			canvas.AddFlexPoint(new DoublePoint(advance, 0d));
		} else {
			DoublePoint current = canvas.GetCurrentPoint();
			double x = current.GetX() + advance;
			current = canvas.GetCurrentPoint();
			double y = current.GetY();
			canvas.SetCurrentPoint(new DoublePoint(x, y));
			canvas.GetPaths().Add(new VectorPath());
			canvas.GetPaths()[canvas.GetPaths().Count - 1].MoveTo(x, y);
		}
		canvas.GetStack().Clear();
	}
}
