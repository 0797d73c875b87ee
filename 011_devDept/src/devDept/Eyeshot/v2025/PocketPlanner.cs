using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

namespace devDept.Eyeshot.v2025;

/// <summary>
/// Plans pocket toolpaths: offset loops over the machining area, then region-by-region toolpaths.
/// </summary>
internal sealed class PocketPlanner
{
	public static ToolpathBase[] CreatePocketToolPaths(Tuple<double, Point2D[][]> machiningAreaResult, EndMill endMillDataForCalcs, Region machiningArea, PolyRegion2D excludingArea, Point2D machiningAreaMinimumCorner, Point2D machiningAreaMaximumCorner, double zMinimumValue, double toolDiameter, double effectiveToolHeight, double overlapPercentage, bool climb, string outputFile, WorkUnit workUnit, BackgroundWorker backgroundWorker, DoWorkEventArgs doWorkEventArgs)
	{
		List<ToolpathBase> list = new List<ToolpathBase>();
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		Region[] regions;
		if (excludingArea == null)
		{
			// zMinimumValue serves as both the first offset and the offset step here.
			IEnumerable<ToolpathBase> collection = CreateOffsetToolPaths(machiningAreaResult, machiningAreaMinimumCorner, machiningAreaMaximumCorner, zMinimumValue, zMinimumValue, effectiveToolHeight, machiningArea, pocketRegion: true, climb, out regions);
			list.AddRange(collection);
		}
		else
		{
			ICurve[] array = new ICurve[machiningAreaResult.Item2.Length];
			int num = 0;
			checked
			{
				int num2 = machiningAreaResult.Item2.Length - 1;
				for (int i = num; i <= num2; i++)
				{
					array[i] = new LinearPath(Plane.XY, machiningAreaResult.Item2[i]);
				}
				Region[] array2 = UtilityEx.DetectRegionsFromContours(array, 0.0, Plane.XY, false);
				PolyRegion2D[] array3 = new PolyRegion2D[array2.Length - 1 + 1];
				int num3 = 0;
				int num4 = array2.Length - 1;
				for (int j = num3; j <= num4; j++)
				{
					array3[j] = Machining.FromRegion(array2[j]);
				}
				// Regions come from ahak over the excluding area and the regions detected from the
				// contours.
				PolyRegion2D[] polyRegion2D = Enumerable.ToArray(Machining.IntersectWithBoundary(excludingArea, array3));
				regions = new Region[polyRegion2D.Length - 1 + 1];
				int num5 = 0;
				int num6 = polyRegion2D.Length - 1;
				for (int k = num5; k <= num6; k++)
				{
					PolyRegion2D polyRegion2D2 = polyRegion2D[k];
					regions[k] = polyRegion2D2.ToRegion(Plane.XY);
				}
			}
		}
		Region[] array4 = regions;
		for (int l = 0; l < array4.Length; l++)
		{
			Region region = array4[l];
			// Each region gets its own offsets and toolpaths, appended after any produced above.
			Point3D[][] offsets = Machining.ApproximateContours(region.ContourList, overlapPercentage);
			IEnumerable<ToolpathBase> collection2 = RegionToolpath.BuildToolPaths(region, offsets, endMillDataForCalcs, zMinimumValue, toolDiameter, effectiveToolHeight, true, !climb, outputFile, workUnit, backgroundWorker, doWorkEventArgs);
			list.AddRange(collection2);
		}
		stopwatch.Stop();
		return list.ToArray();
	}

	public static ToolpathBase[] CreateOffsetToolPaths(Tuple<double, Point2D[][]> machiningAreaResult, Point2D machiningAreaMinimumCorner, Point2D machiningAreaMaximumCorner, double firstOffset, double offsetStep, double cutHeight, Region machiningArea, bool pocketRegion, bool climb, out Region[] excludingRegions)
	{
		IntegerGrid integerGrid = new IntegerGrid(524288, machiningAreaMinimumCorner, machiningAreaMaximumCorner);
		int num = machiningAreaResult.Item2.Length;
		double num4 = integerGrid.Scale;
		checked
		{
			ContourNode[] array = new ContourNode[num - 1 + 1];
			// Every other contour is tested against this start point, so n contours cost n(n-1)
			// point-in-polygon tests.
			for (int i = 0; i <= num - 1; i++)
			{
				LinearPath linearPath = new LinearPath(Plane.XY, machiningAreaResult.Item2[i]);
				array[i] = new ContourNode
				{
					Parents = new List<int>(),
					Path = linearPath
				};
				int num2 = 0;
				int num3 = num - 1;
				for (int j = num2; j <= num3; j++)
				{
					if (j != i && Utility.PointInPolygon(linearPath.StartPoint, machiningAreaResult.Item2[j]))
					{
						array[i].Parents.Add(j);
					}
				}
			}
			List<Point3D[][]> list = new List<Point3D[][]>();
			List<ICurve> list2 = new List<ICurve>(num);
			ClipperUtility clipperUtility = new ClipperUtility(offsetStep, num4 * offsetStep / 100.0);
			ContourNode[] array2 = array;
			foreach (ContourNode contourNode in array2)
			{
				if (contourNode.Parents.Count == 0)
				{
					if (pocketRegion)
					{
						Point3D[] vertices = contourNode.Path.Vertices;
						if (climb)
						{
							Array.Reverse(vertices);
						}
						Point3D[][] item = new Point3D[][]
						{
							vertices
						};
						list.Add(item);
					}
					clipperUtility.AddContour(integerGrid, contourNode.Path.Vertices);
				}
				else
				{
					list2.Add(contourNode.Path);
				}
			}
			// Contours with a parent become the excluding regions returned to the caller.
			excludingRegions = UtilityEx.DetectRegionsFromContours(list2, 0.0, Plane.XY, false);
			int w = 0;
			int length;
			Point3D[][] array3;
			do
			{
				// The offset grows by one step per pass. Example: firstOffset 2, step 2 gives 2,
				// 4, 6, ...
				double offset = firstOffset + offsetStep * w;
				array3 = clipperUtility.Execute(offset * num4, integerGrid, cutHeight, climb);
				length = array3.GetLength(0);
				list.Add(array3);
				w++;
			}
			while (length > 1 || !IsOutside(list.Last()[0], machiningAreaMinimumCorner, machiningAreaMaximumCorner));
			// After reversing, the last pass comes first and the earliest entries, the outer
			// contours when pocketRegion is set, come last.
			list.Reverse();
			List<ToolpathBase> list3 = new List<ToolpathBase>();
			List<Point3D[]> list4 = new List<Point3D[]>();
			int num5 = 0;
			int num6 = list.Count - 1;
			for (int l = num5; l <= num6; l++)
			{
				Point3D[][] array4 = list[l];
				List<ToolpathBase> list5 = new List<ToolpathBase>(array4.Length);
				Point3D[][] array5 = array4;
				foreach (Point3D[] path in array5)
				{
					Point3D[][] array6 = global::SegmentSplitter.SplitPolylineByRegion(path, machiningArea);
					Point3D[][] array7 = array6;
					foreach (Point3D[] array8 in array7)
					{
						Point3D[] array9 = array8;
						foreach (Point3D point3D in array9)
						{
							// Every split piece is flattened to the cut height in place.
							point3D.Z = cutHeight;
						}
						if (Machining.IsClosed(array8))
						{
							list5.Add(new PocketToolPath(array8, Machining.AddZ(machiningAreaResult.Item2, machiningAreaResult.Item1), true));
						}
						else
						{
							list5.Add(new ClosedPointChain(array8, false));
						}
					}
					// Without pocketRegion, the paths of the first offset pass are collected and
					// attached to every PocketToolPath below.
					if (!pocketRegion && l == list.Count - 1)
					{
						list4.Add(path);
					}
				}
				list3.AddRange(list5.ToArray());
			}
			Point3D[][] array10 = list4.ToArray();
			if (!pocketRegion)
			{
				PocketToolPath[] array11 = list3.OfType<PocketToolPath>().ToArray();
				PocketToolPath[] array12 = array11;
				foreach (PocketToolPath pocketToolPath in array12)
				{
					pocketToolPath.holesPoints = array10;
				}
			}
			return list3.ToArray();
		}
	}

	/// <summary>
	/// True only when no vertex lies in the rectangle; an empty loop counts as outside.
	/// </summary>
	private static bool IsOutside(Point3D[] loop, Point2D machiningAreaMinimumCorner, Point2D machiningAreaMaximumCorner)
	{
		Point3D[] array = loop;
		checked
		{
			int num = array.Length - 1;
			for (int i = 0; i <= num; i++)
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
