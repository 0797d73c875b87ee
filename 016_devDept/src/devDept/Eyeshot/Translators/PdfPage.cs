/*
 * Holds a page's size, its entity array and an array of rectangle-and-number pairs as settable
 * fields, with no checks on assigned values.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Diagnostics;
using System.Drawing;

namespace devDept.Eyeshot.Translators
{
	public class PdfPage
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Size2D size;

		/// <summary>
		/// Unlike entities, this starts null until assigned.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Tuple<RectangleF, double>[] viewports;

		/// <summary>
		/// Starts as an empty array, so Entities returns a non-null value unless null is later
		/// assigned.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Entity[] entities = Array.Empty<Entity>();

		/// <summary>
		/// Being internal, only code in this assembly can create pages.
		/// </summary>
		internal PdfPage()
		{
		}

		public Size2D Size { get => size; set => size = value; }

		public Entity[] Entities { get => entities; set => entities = value; }

		public Tuple<RectangleF, double>[] Viewports { get => viewports; set => viewports = value; }
	}
}
