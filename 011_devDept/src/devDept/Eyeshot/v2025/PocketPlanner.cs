/*
 * Generates pocket-milling toolpaths from nested 2D contours. CreateOffsetToolPaths splits
 * contours into outer and nested ones by start-point containment and repeatedly offsets the outer
 * ones through ClipperUtility until one loop clears the work rectangle. It then turns every pass
 * into closed or open toolpaths and returns the nested contours as regions. CreatePocketToolPaths
 * either uses those regions or, when given an exclusion area, intersects the contour regions with
 * it. It then adds RegionToolpath paths for each resulting region.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

namespace devDept.Eyeshot.v2025;

internal sealed class PocketPlanner
{
	public static ToolpathBase[] CreatePocketToolPaths(Tuple<double, Point2D[][]> machiningAreaResult, EndMill endMillDataForCalcs, Region machiningArea, PolyRegion2D excludingArea, Point2D machiningAreaMinimumCorner, Point2D machiningAreaMaximumCorner, double zMinimumValue, double toolDiameter, double effectiveToolHeight, double overlapPercentage, bool climb, string outputFile, WorkUnit workUnit, BackgroundWorker backgroundWorker, DoWorkEventArgs doWorkEventArgs)
	{
		List<ToolpathBase> toolpaths = new List<ToolpathBase>();
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		Region[] regions;
		// Without an exclusion area, zMinimumValue is passed as both the first offset and the
		// step, and effectiveToolHeight as the cut height; the out regions are the nested
		// contours.
		if (excludingArea == null)
		{
			IEnumerable<ToolpathBase> offsetToolpaths = CreateOffsetToolPaths(machiningAreaResult, machiningAreaMinimumCorner, machiningAreaMaximumCorner, zMinimumValue, zMinimumValue, effectiveToolHeight, machiningArea, pocketRegion: true, climb, out regions);
			toolpaths.AddRange(offsetToolpaths);
		}
		else
		{
			// With an exclusion area no offset passes are generated: the contours become regions,
			// are clipped against excludingArea, and are converted back to Region objects for the
			// loop below.
			ICurve[] contours = new ICurve[machiningAreaResult.Item2.Length];
			int firstContour = 0;
			checked
			{
				int lastContour = machiningAreaResult.Item2.Length - 1;
				for (int i = firstContour; i <= lastContour; i++)
				{
					contours[i] = new LinearPath(Plane.XY, machiningAreaResult.Item2[i]);
				}
				Region[] detectedRegions = UtilityEx.DetectRegionsFromContours(contours, 0.0, Plane.XY, false);
				PolyRegion2D[] polyRegions = new PolyRegion2D[detectedRegions.Length - 1 + 1];
				int firstRegion = 0;
				int lastRegion = detectedRegions.Length - 1;
				for (int j = firstRegion; j <= lastRegion; j++)
				{
					polyRegions[j] = Machining.FromRegion(detectedRegions[j]);
				}
				PolyRegion2D[] polyRegion2D = Enumerable.ToArray(Machining.IntersectWithBoundary(excludingArea, polyRegions));
				regions = new Region[polyRegion2D.Length - 1 + 1];
				int firstPolyRegion = 0;
				int lastPolyRegion = polyRegion2D.Length - 1;
				for (int k = firstPolyRegion; k <= lastPolyRegion; k++)
				{
					PolyRegion2D polyRegion = polyRegion2D[k];
					regions[k] = polyRegion.ToRegion(Plane.XY);
				}
			}
		}
		Region[] allRegions = regions;
		for (int l = 0; l < allRegions.Length; l++)
		{
			Region region = allRegions[l];
			Point3D[][] offsets = Machining.ApproximateContours(region.ContourList, overlapPercentage);
			// Each region is cut with the climb flag inverted.
			IEnumerable<ToolpathBase> regionToolpaths = RegionToolpath.BuildToolPaths(region, offsets, endMillDataForCalcs, zMinimumValue, toolDiameter, effectiveToolHeight, true, !climb, outputFile, workUnit, backgroundWorker, doWorkEventArgs);
			toolpaths.AddRange(regionToolpaths);
		}
		stopwatch.Stop();
		return toolpaths.ToArray();
	}

	public static ToolpathBase[] CreateOffsetToolPaths(Tuple<double, Point2D[][]> machiningAreaResult, Point2D machiningAreaMinimumCorner, Point2D machiningAreaMaximumCorner, double firstOffset, double offsetStep, double cutHeight, Region machiningArea, bool pocketRegion, bool climb, out Region[] excludingRegions)
	{
		// Coordinates are mapped onto an integer grid spanning the two corners; its Scale converts
		// offset distances into grid units, as in offset * scale below.
		IntegerGrid integerGrid = new IntegerGrid(524288, machiningAreaMinimumCorner, machiningAreaMaximumCorner);
		int contourCount = machiningAreaResult.Item2.Length;
		double scale = integerGrid.Scale;
		checked
		{
			ContourNode[] contourNodes = new ContourNode[contourCount - 1 + 1];
			for (int i = 0; i <= contourCount - 1; i++)
			{
				LinearPath linearPath = new LinearPath(Plane.XY, machiningAreaResult.Item2[i]);
				contourNodes[i] = new ContourNode
				{
					Parents = new List<int>(),
					Path = linearPath
				};
				int firstContour = 0;
				int lastContour = contourCount - 1;
				// A contour's parents are all other contours containing its start point, so any
				// contour with a parent counts as nested, however deep.
				for (int j = firstContour; j <= lastContour; j++)
				{
					if (j != i && Utility.PointInPolygon(linearPath.StartPoint, machiningAreaResult.Item2[j]))
					{
						contourNodes[i].Parents.Add(j);
					}
				}
			}
			List<Point3D[][]> passes = new List<Point3D[][]>();
			List<ICurve> childContours = new List<ICurve>(contourCount);
			ClipperUtility clipperUtility = new ClipperUtility(offsetStep, scale * offsetStep / 100.0);
			ContourNode[] nodes = contourNodes;
			foreach (ContourNode contourNode in nodes)
			{
				// Outer contours seed the clipper and, for pockets, also form the first pass,
				// reversed when climbing. Nested contours only become excluding regions.
				if (contourNode.Parents.Count == 0)
				{
					if (pocketRegion)
					{
						Point3D[] vertices = contourNode.Path.Vertices;
						if (climb)
						{
							Array.Reverse(vertices);
						}
						Point3D[][] outerLoops = new Point3D[][]
						{
							vertices
						};
						passes.Add(outerLoops);
					}
					clipperUtility.AddContour(integerGrid, contourNode.Path.Vertices);
				}
				else
				{
					childContours.Add(contourNode.Path);
				}
			}
			excludingRegions = UtilityEx.DetectRegionsFromContours(childContours, 0.0, Plane.XY, false);
			// Pass w offsets by firstOffset + w*offsetStep; for example 2 and 0.5 give 2, 2.5, 3
			// and so on. Looping goes on while a pass gives several loops or its first loop still
			// has a vertex inside the rectangle, so it ends on a single loop lying fully outside.
			int w = 0;
			int length;
			Point3D[][] passLoops;
			do
			{
				double offset = firstOffset + offsetStep * w;
				passLoops = clipperUtility.Execute(offset * scale, integerGrid, cutHeight, climb);
				length = passLoops.GetLength(0);
				passes.Add(passLoops);
				w++;
			}
			while (length > 1 || !IsOutside(passes.Last()[0], machiningAreaMinimumCorner, machiningAreaMaximumCorner));
			// Reversing puts the last computed pass first and any seeded boundary pass last.
			passes.Reverse();
			List<ToolpathBase> toolpaths = new List<ToolpathBase>();
			List<Point3D[]> holePaths = new List<Point3D[]>();
			int firstPass = 0;
			int lastPass = passes.Count - 1;
			for (int l = firstPass; l <= lastPass; l++)
			{
				Point3D[][] passPaths = passes[l];
				List<ToolpathBase> passToolpaths = new List<ToolpathBase>(passPaths.Length);
				Point3D[][] passPathArray = passPaths;
				foreach (Point3D[] path in passPathArray)
				{
					// Each loop is split against machiningArea and each piece is set to cutHeight.
					// Closed pieces become PocketToolPath with the contours lifted to Item1, and
					// open ones become ClosedPointChain.
					Point3D[][] pieces = global::SegmentSplitter.SplitPolylineByRegion(path, machiningArea);
					Point3D[][] pieceArray = pieces;
					foreach (Point3D[] piece in pieceArray)
					{
						Point3D[] piecePoints = piece;
						foreach (Point3D point3D in piecePoints)
						{
							point3D.Z = cutHeight;
						}
						if (Machining.IsClosed(piece))
						{
							passToolpaths.Add(new PocketToolPath(piece, Machining.AddZ(machiningAreaResult.Item2, machiningAreaResult.Item1), true));
						}
						else
						{
							passToolpaths.Add(new ClosedPointChain(piece, false));
						}
					}
					// For non-pocket runs, the loops of the final list entry, which is the first
					// pass computed, are kept as holes and attached to every PocketToolPath
					// afterwards.
					if (!pocketRegion && l == passes.Count - 1)
					{
						holePaths.Add(path);
					}
				}
				toolpaths.AddRange(passToolpaths.ToArray());
			}
			Point3D[][] holes = holePaths.ToArray();
			if (!pocketRegion)
			{
				PocketToolPath[] pocketToolPaths = toolpaths.OfType<PocketToolPath>().ToArray();
				PocketToolPath[] pocketToolPathArray = pocketToolPaths;
				foreach (PocketToolPath pocketToolPath in pocketToolPathArray)
				{
					pocketToolPath.holesPoints = holes;
				}
			}
			return toolpaths.ToArray();
		}
	}

	/// <summary>
	/// Returns true only when no vertex lies inside the corner rectangle; an empty loop also
	/// returns true.
	/// </summary>
	private static bool IsOutside(Point3D[] loop, Point2D machiningAreaMinimumCorner, Point2D machiningAreaMaximumCorner)
	{
		Point3D[] array = loop;
		checked
		{
			int lastIndex = array.Length - 1;
			for (int i = 0; i <= lastIndex; i++)
			{
				if (Utility.PointInRect(array[i], machiningAreaMinimumCorner, machiningAreaMaximumCorner))
				{
					return false;
				}
			}
			return true;
		}
	}
}
