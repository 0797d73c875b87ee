/*
 * Paints hidden-line view output into a GDI+ Graphics one layer at a time, where a layer is every
 * curve, text, picture and silhouette record whose entity shares a print order. DrawHiddenLines
 * sorts the distinct print orders in ascending order, slices every input array down to one order,
 * and hands the slices to DrawLayer, so lower orders are painted first and higher ones land on
 * top. Inside a layer, pictures are drawn first, then hidden segments when they are kept, then
 * visible curves and texts, and silhouette data last. The caller's smoothing mode is swapped for
 * high quality only around the curves and texts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using static devDept.Eyeshot.HiddenLinesView;
using devDept.Geometry;

internal sealed class HiddenLinesRenderer
{
	internal static void DrawHiddenLines( HiddenLinesViewSettingsEx settings, Graphics graphics, float scale, HdlCurve[] silhouettes, HdlCurve[] edges, HdlCurve[] wires, HdlCurve[] hiddenSilhouettes, HdlCurve[] hiddenEdges, HdlCurve[] hiddenWires, HdlText[] texts, HdlPicture[] pictures, HashSet<int> printOrders, List<SilhoWireAndTriangleData> silhoData )
	{
		// A HashSet has no defined enumeration order, so the orders are copied and sorted to get a
		// stable bottom-to-top paint sequence, e.g. {3, 1, 2} is drawn as 1, 2, 3.
		List<int> list = printOrders.ToList();
		list.Sort();
		foreach( int num in list )
		{
			int id = num;
			// Every input array is scanned once per print order, so the cost grows with layers
			// times items; all arrays, including silhoData, must be non-null here because Where is
			// called on each.
			DrawLayer( settings, graphics, scale,
				silhouettes.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				edges.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				wires.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				hiddenSilhouettes.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				hiddenEdges.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				hiddenWires.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				texts.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				pictures.Where( c => c.Entity.PrintOrder == id ).ToArray(),
				silhoData.Where( c => c.Entity.PrintOrder == id ).ToArray() );
		}
	}

	private static void DrawLayer( HiddenLinesViewSettingsEx settings, Graphics graphics, float scale, IList<HdlCurve> silhouettes, IList<HdlCurve> edges, IList<HdlCurve> wires, IList<HdlCurve> hiddenSilhouettes, IList<HdlCurve> hiddenEdges, IList<HdlCurve> hiddenWires, IList<HdlText> texts, IList<HdlPicture> pictures, IList<SilhoWireAndTriangleData> silhoData )
	{
		settings.DrawPictures( graphics, pictures );
		// The original mode is saved so it can be restored before silhouette data is drawn,
		// leaving the Graphics as the caller set it.
		SmoothingMode smoothingMode = graphics.SmoothingMode;
		graphics.SmoothingMode = SmoothingMode.HighQuality;
		// Hidden segments go down before the visible ones so that visible curves overwrite them
		// where they overlap.
		if( settings.KeepHiddenSegments )
		{
			settings.DrawCurves( graphics, settings.PenHiddenSilhouette, hiddenSilhouettes, scale );
			settings.DrawCurves( graphics, settings.PenHiddenEdge, hiddenEdges, scale );
			settings.DrawCurves( graphics, settings.PenHiddenWire, hiddenWires, scale );
		}
		settings.DrawCurves( graphics, settings.PenSilhouette, silhouettes, scale );
		settings.DrawCurves( graphics, settings.PenEdge, edges, scale );
		settings.DrawCurves( graphics, settings.PenWire, wires, scale );
		// Texts reuse the wire pen rather than a pen of their own.
		settings.DrawTexts( graphics, settings.PenWire, texts );
		graphics.SmoothingMode = smoothingMode;
		// Runs after the smoothing mode is restored, so silhouette data is drawn with the caller's
		// original mode.
		DrawSilhoData( settings, graphics, silhoData );
	}

	private static void DrawSilhoData( HiddenLinesViewSettingsEx settings, Graphics graphics, IList<SilhoWireAndTriangleData> silhoData )
	{
		if( silhoData != null )
		{
			// KeepEntityColor picks the entity-colour drawing path; otherwise the configured pens
			// are used.
			if( settings.KeepEntityColor )
			{
				settings.DrawSilhoDataWithEntityColor( graphics, silhoData );
				return;
			}
			settings.DrawSilhoDataWithPens( graphics, silhoData );
		}
	}
}
