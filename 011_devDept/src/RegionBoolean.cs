/*
 * Runs boolean-style operations between a planar Region and either another region or a set of
 * curves, working on Contour loops in the XY plane and rebuilding Eyeshot regions from the
 * results. SubtractRegion, SplitRegion, IntersectRegions and UnionRegionWithCurves each pass a
 * LoopOperation to RunWithEntity or RunWithCurves, whose OperandsProvider closure aligns the
 * operands to XY, applies a normalizing scale and converts every curve to a loop. Execute then
 * calls the operation with the first loop of each side as the outer and the rest as holes, and
 * turns each returned CurvePair back into regions. It also applies the inverted transformation to
 * return them to the source plane. ExtractCurves and its helpers walk a contour's bulged segments,
 * merge runs of compatible lines or arcs into one curve and record source curves through acqr.
 */
using devDept;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

internal static partial class RegionBoolean
{
	/// <summary>
	/// Shared shape of UnionLoops, SubtractLoops, SplitLoops and IntersectLoops; each returned
	/// CurvePair becomes output, with its LeftCurves placed before its RightCurves when Execute
	/// builds the region.
	/// </summary>
	private delegate List<CurvePair> LoopOperation(Contour outer, Contour other, IList<Contour> holes, IList<Contour> otherHoles, out bool changed);

	/// <summary>
	/// Fills both loop arrays and the transformation that maps the operands into XY; Execute
	/// discards the plane output.
	/// </summary>
	private delegate void OperandsProvider(out Contour[] contours, out Contour[] otherContours, out Transformation transformation, out Plane plane);

	/// <summary>
	/// Combines every contour with other using operation kind 1 and gathers the left curves;
	/// overlaps turns true as soon as any of those combinations yields right curves. An empty
	/// contours list gives an empty result and overlaps false.
	/// </summary>
	private static List<Contour> CombineEach(IList<Contour> contours, Contour other, out bool overlaps)
	{
		List<Contour> list = new List<Contour>();
		overlaps = false;
		for (int i = 0; i < contours.Count; i++)
		{
			CurvePair pair = ContourBoolean.Combine(contours[i], other, (OperationKind)1);
			list.AddRange(pair.LeftCurves);
			overlaps |= pair.RightCurves.Count > 0;
		}
		return list;
	}

	/// <summary>
	/// The first side's holes are passed with reverseHoles true and the other side's with false,
	/// then both loop lists go to the list form of Combine with kind 4, which alone decides
	/// changed.
	/// </summary>
	private static List<CurvePair> UnionLoops(Contour outer, Contour other, IList<Contour> holes, IList<Contour> otherHoles, out bool changed)
	{
		List<Contour> list = new List<Contour>(1 + holes.Count);
		List<Contour> list2 = new List<Contour>(1 + otherHoles.Count);
		CollectLoops(list, outer, holes, true);
		CollectLoops(list2, other, otherHoles, false);
		return ContourBoolean.Combine(list, list2, (OperationKind)4, out changed);
	}

	/// <summary>
	/// The outer loop is always added first, so index 0 of loops is the outer. Reverse2 works on
	/// the hole instance itself, so the caller's holes array sees the flipped orientation too.
	/// </summary>
	private static void CollectLoops(List<Contour> loops, Contour outer, IList<Contour> holes, bool reverseHoles)
	{
		loops.Add(outer);
		foreach (Contour item in holes)
		{
			if (reverseHoles && Contour.Area(item) > 0.0)
			{
				Contour.Reverse2(item);
			}
			loops.Add(item);
		}
	}

	/// <summary>
	/// The only entry point that reports changed; Execute sends its pairs through
	/// DetectRegionsFromContours because the operation is UnionLoops.
	/// </summary>
	internal static Region[] UnionRegionWithCurves(Region region, ICurve[] curves, Dictionary<int, EntityRecord> entities, out ICurve[] curvesA, out ICurve[] curvesB, out bool changed)
	{
		return RunWithCurves(region, curves, out curvesA, out curvesB, UnionLoops, entities, out changed);
	}

	/// <summary>
	/// Reports changed as true on every path. The first combination of outer with other (kind 0)
	/// decides the shape of the output: more than one left contour returns both inputs untouched;
	/// otherwise each left contour becomes one pair whose right curves gather the hole results
	/// built below.
	/// </summary>
	private static List<CurvePair> SubtractLoops(Contour outer, Contour other, IList<Contour> holes, IList<Contour> otherHoles, out bool changed)
	{
		changed = true;
		List<CurvePair> list = new List<CurvePair>();
		CurvePair difference = ContourBoolean.Combine(outer, other, (OperationKind)0);
		List<Contour> list2 = new List<Contour>(difference.LeftCurves);
		// Early exit: the two operands come back as two separate pairs, each with its own holes.
		if (list2.Count > 1)
		{
			CurvePair first = new CurvePair();
			first.LeftCurves.Add(outer);
			first.RightCurves.AddRange(holes);
			list.Add(first);
			CurvePair second = new CurvePair();
			second.LeftCurves.Add(other);
			second.RightCurves.AddRange(otherHoles);
			list.Add(second);
			return list;
		}
		List<Contour> list3 = new List<Contour>(difference.RightCurves);
		bool overlaps;
		// Own holes combined with other; if any gave right curves, the other operand is also
		// emitted as its own region.
		List<Contour> list4 = CombineEach(holes, other, out overlaps);
		if (overlaps)
		{
			CurvePair otherPair = new CurvePair();
			otherPair.LeftCurves.Add(other);
			otherPair.RightCurves.AddRange(otherHoles);
			list.Add(otherPair);
		}
		// overlaps is overwritten here, so the check below reflects only the other side's holes
		// combined with outer.
		list4.AddRange(CombineEach(otherHoles, outer, out overlaps));
		if (overlaps)
		{
			CurvePair outerPair = new CurvePair();
			outerPair.LeftCurves.Add(outer);
			outerPair.RightCurves.AddRange(holes);
			list.Add(outerPair);
		}
		// list5 depends only on holes and otherHoles, so every pair built in this loop gets the
		// same hole-to-hole results along with list4 and list3.
		for (int i = 0; i < list2.Count; i++)
		{
			Contour contour = list2[i];
			CurvePair pair = new CurvePair();
			List<Contour> list5 = new List<Contour>();
			for (int j = 0; j < holes.Count; j++)
			{
				Contour hole = holes[j];
				for (int k = 0; k < otherHoles.Count; k++)
				{
					Contour otherHole = otherHoles[k];
					List<Contour> common = ContourBoolean.Combine(hole, otherHole, (OperationKind)2).LeftCurves;
					if (common.Count > 0)
					{
						list5.AddRange(common);
					}
				}
			}
			pair.RightCurves.AddRange(list4);
			pair.RightCurves.AddRange(list5);
			pair.RightCurves.AddRange(list3);
			pair.LeftCurves.Add(contour);
			list.Add(pair);
		}
		return list;
	}

	/// <summary>
	/// entities is null, so the curve extraction treats hasEntities as false and uses geometric
	/// source matching.
	/// </summary>
	public static Region[] SubtractRegion(Region region, Region other, double tolerance, out ICurve[] curvesA, out ICurve[] curvesB)
	{
		return RunWithEntity(region, other, out curvesA, out curvesB, SubtractLoops, tolerance, null);
	}

	/// <summary>
	/// Gathers the left curves of combining contour with each element of others under kind 2; an
	/// empty others gives an empty list.
	/// </summary>
	private static IEnumerable<Contour> IntersectWithAll(Contour contour, IList<Contour> others)
	{
		List<Contour> list = new List<Contour>();
		foreach (Contour item in others)
		{
			list.AddRange(ContourBoolean.Combine(contour, item, (OperationKind)2).LeftCurves);
		}
		return list;
	}

	/// <summary>
	/// Starts from the single loop outer and folds each hole into it with kind 0, walking holes
	/// from last to first; a piece is replaced only when the combination yields exactly one
	/// contour. Pieces that then overlap another piece (kind 1 with right curves) are moved into
	/// results and flagged true in fromHoles. Returns the remaining pieces followed by the holes
	/// that never merged.
	/// </summary>
	private static IList<Contour> MergeHoles(Contour outer, IList<Contour> holes, List<Contour> results, Dictionary<Contour, bool> fromHoles)
	{
		List<Contour> list = new List<Contour> { outer };
		List<Contour> list2 = new List<Contour>();
		for (int num = holes.Count - 1; num >= 0; num--)
		{
			Contour hole = holes[num];
			bool merged = false;
			// Walking down while RemoveAt/AddRange append at the end keeps lower indices valid and
			// never revisits the newly added piece.
			for (int num2 = list.Count - 1; num2 >= 0; num2--)
			{
				IList<Contour> parts = ContourBoolean.Combine(hole, list[num2], (OperationKind)0).LeftCurves;
				if (parts.Count == 1)
				{
					merged = true;
					list.RemoveAt(num2);
					list.AddRange(parts);
				}
			}
			if (!merged)
			{
				list2.Add(hole);
			}
		}
		for (int i = 0; i < list.Count; i++)
		{
			Contour contour = list[i];
			for (int j = 0; j < list.Count; j++)
			{
				if (i == j)
				{
					continue;
				}
				Contour other = list[j];
				if (ContourBoolean.Combine(contour, other, (OperationKind)1).RightCurves.Count > 0)
				{
					fromHoles[other] = true;
					results.Add(other);
					list.RemoveAt(j);
					j--;
					// The removed entry sat before i, so i moves down by one to keep pointing at
					// the same contour.
					if (i > j)
					{
						i--;
					}
				}
			}
		}
		list.AddRange(list2);
		return list;
	}

	/// <summary>
	/// Cuts contours[index] by each hole it touches (kind 2 gives left curves), starting at the
	/// hole index stored in startIndices or at the last hole, and moving down. Kind 1 pieces
	/// replace the contour; an empty kind 1 result removes it, sets removed and returns an empty
	/// list. Afterwards every hole that still gives right curves against the final contour is
	/// returned as one of its holes.
	/// </summary>
	private static List<Contour> ClipContour(List<Contour> contours, int index, IList<Contour> holes, Dictionary<Contour, bool> fromHoles, Dictionary<int, int> startIndices, out bool removed)
	{
		removed = false;
		List<Contour> list = new List<Contour>();
		if (!startIndices.TryGetValue(index, out var value))
		{
			value = holes.Count - 1;
		}
		for (int num = value; num >= 0; num--)
		{
			Contour hole = holes[num];
			if (ContourBoolean.Combine(contours[index], hole, (OperationKind)2).LeftCurves.Count <= 0)
			{
				continue;
			}
			List<Contour> parts = ContourBoolean.Combine(contours[index], hole, (OperationKind)1).LeftCurves;
			foreach (Contour part in parts)
			{
				// Each piece inherits the fromHoles flag of the contour it was cut from, read
				// before contours[index] is replaced below.
				fromHoles[part] = fromHoles.TryGetValue(contours[index], out var fromHole) && fromHole;
			}
			if (parts.Count > 0)
			{
				contours[index] = parts[0];
				int count = contours.Count;
				// Extra pieces resume at the next lower hole; with 4 holes and a split into 3
				// pieces at hole 2, pieces 1 and 2 are appended with start index 1.
				int nextStart = num - 1;
				for (int i = 1; i < parts.Count; i++)
				{
					contours.Add(parts[i]);
					startIndices[count] = nextStart;
					count++;
				}
				continue;
			}
			contours.RemoveAt(index);
			removed = true;
			return list;
		}
		for (int num2 = holes.Count - 1; num2 >= 0; num2--)
		{
			Contour hole2 = holes[num2];
			if (ContourBoolean.Combine(contours[index], hole2, (OperationKind)1).RightCurves.Count > 0)
			{
				list.Add(hole2);
			}
		}
		return list;
	}

	/// <summary>
	/// Collects candidate outer loops from outer intersected with each of the other side's holes,
	/// flagged true as hole-derived, plus the kind 1 left curves of outer with other. When that
	/// combination also yields right curves, MergeHoles builds a second hole list from other and
	/// the holes. Each candidate is then clipped and paired with the holes ClipContour returns.
	/// </summary>
	private static List<CurvePair> SplitLoops(Contour outer, Contour other, IList<Contour> holes, IList<Contour> otherHoles, out bool changed)
	{
		changed = true;
		List<Contour> list = new List<Contour>();
		list.AddRange(IntersectWithAll(outer, otherHoles));
		Dictionary<Contour, bool> dictionary = new Dictionary<Contour, bool>(list.Count);
		foreach (Contour key in list)
		{
			dictionary[key] = true;
		}
		IList<Contour> list2 = holes;
		CurvePair pair = ContourBoolean.Combine(outer, other, (OperationKind)1);
		list.AddRange(pair.LeftCurves);
		if (pair.RightCurves.Count > 0)
		{
			list2 = MergeHoles(other, holes, list, dictionary);
		}
		List<CurvePair> list3 = new List<CurvePair>();
		for (int i = 0; i < list.Count; i++)
		{
			CurvePair result = new CurvePair();
			bool removed;
			// Hole-derived candidates are clipped against the original holes, others against
			// list2. A fresh startIndices per call means pieces appended to list are later clipped
			// from the last hole again; the loop reaches them because it rereads list.Count.
			List<Contour> list4 = ((dictionary.TryGetValue(list[i], out var fromHole) && fromHole) ? ClipContour(list, i, holes, dictionary, new Dictionary<int, int>(), out removed) : ClipContour(list, i, list2, dictionary, new Dictionary<int, int>(), out removed));
			if (removed)
			{
				// ClipContour removed list[i], so the next entry now sits at i and must be visited
				// again.
				i--;
				continue;
			}
			Contour item = list[i];
			result.RightCurves.AddRange(list4);
			result.LeftCurves.Add(item);
			list3.Add(result);
		}
		return list3;
	}

	public static Region[] SplitRegion(Region region, Region other, double tolerance, out ICurve[] curvesA, out ICurve[] curvesB)
	{
		return RunWithEntity(region, other, out curvesA, out curvesB, SplitLoops, tolerance, null);
	}

	/// <summary>
	/// Result outers are the kind 2 left curves of outer and other. Both sides' holes are pooled
	/// and overlapping pairs are resolved into separate pieces, then each result outer is clipped
	/// against the pooled holes with one shared startIndices so split pieces resume at the right
	/// hole.
	/// </summary>
	private static List<CurvePair> IntersectLoops(Contour outer, Contour other, IList<Contour> holes, IList<Contour> otherHoles, out bool changed)
	{
		changed = true;
		List<CurvePair> list = new List<CurvePair>();
		List<Contour> list2 = new List<Contour>(ContourBoolean.Combine(outer, other, (OperationKind)2).LeftCurves);
		List<Contour> list3 = new List<Contour>(holes);
		list3.AddRange(otherHoles);
		for (int i = 0; i < list3.Count; i++)
		{
			Contour contour = list3[i];
			for (int num = list3.Count - 1; num >= 0; num--)
			{
				if (i == num)
				{
					continue;
				}
				Contour hole = list3[num];
				if (ContourBoolean.Combine(contour, hole, (OperationKind)2).LeftCurves.Count <= 0)
				{
					continue;
				}
				// Any piece that gives right curves against another piece under kind 1 leaves the
				// pool and becomes a region of its own with no holes.
				IList<Contour> parts = ContourBoolean.Combine(contour, hole, (OperationKind)0).LeftCurves;
				for (int j = 0; j < parts.Count; j++)
				{
					for (int k = 0; k < parts.Count; k++)
					{
						if (j != k && ContourBoolean.Combine(parts[k], parts[j], (OperationKind)1).RightCurves.Count > 0)
						{
							CurvePair pair = new CurvePair();
							pair.LeftCurves.Add(parts[j]);
							list.Add(pair);
							parts.RemoveAt(j);
							j--;
							break;
						}
					}
				}
				// The first remaining piece replaces slot i and the second replaces slot num;
				// further pieces are appended. With one piece, slot num is dropped and i is
				// shifted if it lay above num.
				list3[i] = (contour = parts[0]);
				if (parts.Count > 1)
				{
					list3[num] = parts[1];
					for (int l = 2; l < parts.Count; l++)
					{
						list3.Add(parts[l]);
					}
				}
				else
				{
					if (i > num)
					{
						i--;
					}
					list3.RemoveAt(num);
				}
			}
		}
		Dictionary<int, int> startIndices = new Dictionary<int, int>();
		int num2 = 0;
		while (num2 < list2.Count)
		{
			List<Contour> holesInside = ClipContour(list2, num2, list3, new Dictionary<Contour, bool>(), startIndices, out var removed);
			if (removed)
			{
				// Combined with the increment below, this re-examines the same index, which now
				// holds the next contour.
				num2--;
			}
			else
			{
				Contour item = list2[num2];
				CurvePair pair2 = new CurvePair();
				pair2.RightCurves.AddRange(holesInside);
				pair2.LeftCurves.Add(item);
				list.Add(pair2);
			}
			num2++;
		}
		return list;
	}

	public static Region[] IntersectRegions(Region region, Region other, double tolerance, out ICurve[] curvesA, out ICurve[] curvesB)
	{
		return RunWithEntity(region, other, out curvesA, out curvesB, IntersectLoops, tolerance, null);
	}

	/// <summary>
	/// Reverses, in place, every contour after the first in a Region; other entity types are left
	/// alone.
	/// </summary>
	private static void ReverseInnerContours(Entity entity)
	{
		Region region = entity as Region;
		if (region != null)
		{
			for (int i = 1; i < region.ContourList.Count; i++)
			{
				region.ContourList[i].Reverse();
			}
		}
	}

	/// <summary>
	/// Transforms clones made here, so the caller's curves keep their position.
	/// </summary>
	private static ICurve[] TransformCurves(ICurve[] curves, Transformation transformation)
	{
		return curves.Select(delegate(ICurve curve)
		{
			ICurve copy = (ICurve)curve.Clone();
			((Entity)copy).TransformBy(transformation);
			return copy;
		}).ToArray();
	}

	/// <summary>
	/// Calls provider once, runs operation on outer loop 0 and the remaining loops of each side,
	/// then converts every pair. The transformation is inverted after use so the regions return
	/// from XY to the source frame and scale. Each operand array must hold at least one contour.
	/// </summary>
	private static Region[] Execute(OperandsProvider provider, out ICurve[] curvesA, out ICurve[] curvesB, LoopOperation operation, Dictionary<int, EntityRecord> entities, out bool changed)
	{
		Transformation transform = default(Transformation);
		List<ICurve> invertCurvesA = new List<ICurve>();
		List<ICurve> invertCurvesB = new List<ICurve>();
		provider(out var contours, out var otherContours, out transform, out _);
		List<CurvePair> list = operation(contours[0], otherContours[0], contours.Skip(1).ToArray(), otherContours.Skip(1).ToArray(), out changed);
		List<Region> list2 = new List<Region>();
		foreach (CurvePair item in list)
		{
			ICurve[] array = ToCurves(item.LeftCurves, entities);
			ICurve[] array2 = ToCurves(item.RightCurves, entities);
			// Right curves are appended after the left ones; with 1 left and 3 right curves the
			// array grows to 4 and the right curves fill indices 1 to 3.
			int num = array.Length;
			Array.Resize(ref array, array.Length + array2.Length);
			Array.Copy(array2, 0, array, num, array2.Length);
			// A pair whose contours all produced no curves gives no region.
			if (array.Length == 0)
			{
				continue;
			}
			// Delegates built from the same static method compare equal, so only the UnionLoops
			// path may yield several regions per pair; other operations build exactly one Region
			// from the combined array.
			if (operation == (LoopOperation)UnionLoops)
			{
				Region[] collection = Utility.DetectRegionsFromContours(array, Plane.XY);
				list2.AddRange(collection);
			}
			else
			{
				Region item2 = new Region(array, Plane.XY);
				list2.Add(item2);
			}
		}
		transform.Invert();
		invertCurvesA.ForEach(delegate(ICurve curve)
		{
			((Entity)curve).TransformBy(transform);
		});
		invertCurvesB.ForEach(delegate(ICurve curve)
		{
			((Entity)curve).TransformBy(transform);
		});
		curvesA = invertCurvesA.ToArray();
		curvesB = invertCurvesB.ToArray();
		list2.ForEach(delegate(Region region)
		{
			region.TransformBy(transform);
		});
		return list2.ToArray();
	}

	/// <summary>
	/// Intersects the approximate bounding boxes of both curve sets and scales up when the overlap
	/// diagonal lies between Utility.also and 10. A diagonal of 2.5 gives Scaling(4), so the
	/// overlap's diagonal becomes 10; larger or tiny diagonals get Identity.
	/// </summary>
	private static Transformation ComputeNormalization(IList<ICurve> curves, IList<ICurve> otherCurves)
	{
		Point3D point3D = Point3D.MaxValue;
		Point3D point3D2 = Point3D.MinValue;
		foreach (ICurve item in curves)
		{
			item.GetApproximatedBoundingBox(out var boxMin, out var boxMax);
			Utility.UpdateMinMaxQuick(boxMin, point3D, point3D2);
			Utility.UpdateMinMaxQuick(boxMax, point3D, point3D2);
		}
		Point3D point3D3 = Point3D.MaxValue;
		Point3D point3D4 = Point3D.MinValue;
		foreach (ICurve item2 in otherCurves)
		{
			item2.GetApproximatedBoundingBox(out var boxMin2, out var boxMax2);
			Utility.UpdateMinMaxQuick(boxMin2, point3D3, point3D4);
			Utility.UpdateMinMaxQuick(boxMax2, point3D3, point3D4);
		}
		double diagonal = Utility.IntersectionBox(point3D, point3D2, point3D3, point3D4, out var bbMin, out var bbMax).Diagonal;
		if (diagonal > Utility.also && diagonal < 10.0)
		{
			return new Scaling(10.0 / diagonal);
		}
		return new Identity();
	}

	/// <summary>
	/// Works on clones of region and other, so the inputs are not transformed or reversed. A
	/// non-Region other is treated as a single curve loop.
	/// </summary>
	private static Region[] RunWithEntity(Region region, Entity other, out ICurve[] curvesA, out ICurve[] curvesB, LoopOperation operation, double tolerance, Dictionary<int, EntityRecord> entities)
	{
		bool changed;
		return Execute(delegate(out Contour[] contours, out Contour[] otherContours, out Transformation transformation, out Plane plane)
		{
			plane = GetPlane(region);
			transformation = new Align3D(plane, Plane.XY);
			Region regionCopy = (Region)region.Clone();
			Entity otherCopy = (Entity)other.Clone();
			List<ICurve> regionCurves = regionCopy.ContourList;
			List<ICurve> otherCurves;
			if (!(otherCopy is Region))
			{
				otherCurves = new List<ICurve>();
				otherCurves.Add((ICurve)otherCopy);
			}
			else
			{
				otherCurves = ((Region)otherCopy).ContourList;
			}
			// The scale is computed from the copies before they are moved, and is combined with
			// the alignment so both apply in one transformation.
			transformation = ComputeNormalization(regionCurves, otherCurves) * transformation;
			regionCopy.TransformBy(transformation);
			otherCopy.TransformBy(transformation);
			ReverseInnerContours(regionCopy);
			ReverseInnerContours(otherCopy);
			contours = (from currentCurve in regionCurves
				select ConvertCurveToLoop(currentCurve, entities)).ToArray();
			otherContours = (from currentCurve in otherCurves
				select ConvertCurveToLoop(currentCurve, entities)).ToArray();
		}, out curvesA, out curvesB, operation, entities, out changed);
	}

	/// <summary>
	/// Unlike RunWithEntity, inner contours are not reversed here; the region's contours are copied
	/// and transformed by TransformCurves instead of cloning the whole region.
	/// </summary>
	private static Region[] RunWithCurves(Region region, ICurve[] curves, out ICurve[] curvesA, out ICurve[] curvesB, LoopOperation operation, Dictionary<int, EntityRecord> entities, out bool changed)
	{
		return Execute(delegate(out Contour[] contours, out Contour[] otherContours, out Transformation transformation, out Plane plane)
		{
			plane = GetPlane(region);
			transformation = new Align3D(plane, Plane.XY);
			transformation = ComputeNormalization(region.adpq, curves) * transformation;
			ICurve[] array = TransformCurves(region.ContourList.ToArray(), transformation);
			ICurve[] array2 = TransformCurves(curves, transformation);
			contours = (from currentCurve in array
				select ConvertCurveToLoop(currentCurve, entities)).ToArray();
			otherContours = (from currentCurve in array2
				select ConvertCurveToLoop(currentCurve, entities)).ToArray();
		}, out curvesA, out curvesB, operation, entities, out changed);
	}

	/// <summary>
	/// Each closed contour becomes one CompositeCurve if it yields any curves; curves from open
	/// contours are pooled and joined by GetConnectedCurves with 0.01.
	/// </summary>
	private static ICurve[] ToCurves(List<Contour> contours, Dictionary<int, EntityRecord> entities)
	{
		List<ICurve> list = new List<ICurve>();
		List<ICurve> list2 = new List<ICurve>();
		foreach (Contour item in contours)
		{
			ICurve[] array = ExtractCurves(item, entities, false, true, false);
			if (item.IsClosed())
			{
				if (array != null && array.Length != 0)
				{
					list.Add(new CompositeCurve(array));
				}
			}
			else
			{
				list2.AddRange(array);
			}
		}
		if (list2.Count > 0)
		{
			list.AddRange(Utility.GetConnectedCurves(list2, 0.01));
		}
		return list.ToArray();
	}

	/// <summary>
	/// A curve must be planar within 0.1, a Region supplies its own Plane and null gives null; a
	/// non-planar curve or any other entity type throws.
	/// </summary>
	private static Plane GetPlane(Entity entity)
	{
		if (entity is ICurve curve)
		{
			if (curve.IsPlanar(0.1, out var plane))
			{
				return plane;
			}
		}
		else if (entity is Region region)
		{
			return region.Plane;
		}
		else if (entity == null)
		{
			return null;
		}
		throw new EyeshotException(StringResources.GetString(923195933));
	}

	/// <summary>
	/// Returns null for a contour with no vertices or a single vertex without a curve. Consecutive
	/// vertices are walked as segment/next pairs; ProcessSegment accumulates runs into current and
	/// flushes finished curves into list. Zero-length curves are dropped at the end.
	/// </summary>
	internal static ICurve[] ExtractCurves(Contour contour, Dictionary<int, EntityRecord> entities, bool ignoreSource, bool asLoop, bool forceLinear)
	{
		if (contour.VerticesCopy().Count == 0 || (contour.VerticesCopy().Count == 1 && contour[0].GetCurve() == null))
		{
			return null;
		}
		double num = 1E-10;
		List<ICurve> list = new List<ICurve>();
		Entity current = null;
		BulgedSegment segment = contour.VerticesCopy()[0];
		BulgedSegment next = null;
		double previousBulge = 0.0;
		double previousRadius = 0.0;
		for (int i = 1; i < contour.VerticesCopy().Count; i++)
		{
			next = contour.VerticesCopy()[i];
			double distance = Point3D.DistanceSquared(ToPoint3D(segment), ToPoint3D(next));
			// Vertices whose squared distance is below 1E-10 are merged: segment takes next's
			// start anchor and curve, and next is skipped.
			if (distance < num)
			{
				segment.SetStartAnchor(next.GetStartAnchor());
				segment.SetCurve(next.GetCurve());
			}
			else if (distance < 1E-08 && segment.GetSegmentKind() == 0 && segment.GetStartAnchor() is TrimCurve && segment.GetEndAnchor() == next.GetEndAnchor())
			{
				segment.SetStartAnchor(next.GetStartAnchor());
			}
			else
			{
				ProcessSegment(segment, next, list, ref current, previousBulge, ref previousRadius, forceLinear, entities != null, ignoreSource);
				previousBulge = segment.GetBulge();
				segment = next;
			}
		}
		// For a closed contour the last vertex is joined back to the first. When they coincide and
		// the last segment is not kind 2, no closing segment is built, and current is only flushed
		// if nothing was emitted yet; an empty current then throws.
		if (contour.IsClosed())
		{
			segment = contour.VerticesCopy()[contour.VerticesCopy().Count - 1];
			next = contour.VerticesCopy()[0];
			if (Point3D.DistanceSquared(ToPoint3D(segment), ToPoint3D(next)) < num && segment.GetSegmentKind() != 2)
			{
				if (list.Count == 0)
				{
					if (current == null)
					{
						throw new EyeshotException(StringResources.GetString(923195867));
					}
					list.AddCurve((ICurve)current, current.acqq()?.Item1, ignoreSource);
				}
			}
			else
			{
				ProcessSegment(segment, next, list, ref current, previousBulge, ref previousRadius, forceLinear, entities != null, ignoreSource);
				list.AddCurve((ICurve)current, current?.acqq()?.Item1, ignoreSource);
			}
		}
		else if (current != null)
		{
			list.AddCurve((ICurve)current, current.acqq()?.Item1, ignoreSource);
		}
		List<ICurve> list2 = ((IEnumerable<ICurve>)list).Where((ICurve z) => z.Length() > 0.0).ToList();
		ICurve[] array = new ICurve[0];
		if (list2.Count > 0)
		{
			// Two curves sharing the same acqq source are replaced by one clone of that source; a
			// TrimCurve clone gets the first source's EdgeIndex and FromBooleanIntersection.
			if (list2.Count == 2)
			{
				ICurve first = ((Entity)list2[0]).acqq()?.Item1;
				ICurve other = ((Entity)list2[1]).acqq()?.Item1;
				if (first != null && first == other)
				{
					list2.Clear();
					ICurve iCurve = (ICurve)other.Clone();
					if (iCurve is TrimCurve)
					{
						iCurve.EdgeIndex = first.EdgeIndex;
						iCurve.FromBooleanIntersection = first.FromBooleanIntersection;
					}
					list2.Add(iCurve);
				}
				else
				{
					// Otherwise, two curves whose EntityData is the same LinearPath collapse into
					// one clone of it.
					first = ((Entity)list2[0]).EntityData as ICurve;
					other = ((Entity)list2[1]).EntityData as ICurve;
					if (first != null && first == other && first is LinearPath)
					{
						list2.Clear();
						ICurve iCurve2 = (ICurve)other.Clone();
						list2.Add(iCurve2);
					}
				}
			}
			array = new ICurve[list2.Count];
			for (int j = 0; j < list2.Count; j++)
			{
				array[j] = list2[j];
				// EntityData is cleared on every output curve unless it holds the StringResources
				// marker that closed segments receive.
				if (!(((Entity)array[j]).EntityData is string text) || !(text == StringResources.GetString(923195818)))
				{
					((Entity)array[j]).EntityData = null;
				}
			}
		}
		return array;
	}

	/// <summary>
	/// Adds curve to curves, possibly replacing it by geometry taken from source. A Line with a
	/// TrimCurve source becomes a TrimCurve on a clone of the source's edge. A curve whose type
	/// differs from source (and is not an Arc) is replaced by the matching piece of source.
	/// Otherwise curve is added as is; each added curve gets source, or keeps the closed-segment
	/// marker, in EntityData.
	/// </summary>
	private static void AddCurve(this List<ICurve> curves, ICurve curve, ICurve source, bool ignoreSource)
	{
		if (!ignoreSource && source is TrimCurve trimSource)
		{
			if (curve is Line line)
			{
				ICurve edge = trimSource.Edge;
				TrimCurve trimCurve = line.GetNurbsForm().CreateTrimCurve((ICurve)edge.Clone());
				trimCurve.EdgeIndex = source.EdgeIndex;
				trimCurve.FromBooleanIntersection = source.FromBooleanIntersection;
				trimCurve.EntityData = source;
				curves.Add(trimCurve);
				return;
			}
		}
		if (!ignoreSource && source != null && curve.GetType() != source.GetType() && curve.GetType() != typeof(Arc))
		{
			ICurve subCurve = null;
			if (source.GetType() == typeof(LinearPath))
			{
				subCurve = new LinearPath(new Point3D[2] { curve.StartPoint, curve.EndPoint });
			}
			else if (!source.SubCurve(curve.StartPoint, curve.EndPoint, out subCurve))
			{
				if (!source.SubCurve(curve.EndPoint, curve.StartPoint, out subCurve))
				{
					throw new EyeshotException(StringResources.GetString(923195803));
				}
				subCurve.Reverse();
			}
			if (subCurve == null)
			{
				throw new EyeshotException(StringResources.GetString(923195761));
			}
			((Entity)subCurve).EntityData = source;
			curves.Add(subCurve);
		}
		else
		{
			Entity entity = (Entity)curve;
			if (entity.EntityData as string == StringResources.GetString(923195818))
			{
				entity.EntityData = StringResources.GetString(923195818);
			}
			else
			{
				entity.EntityData = source;
			}
			curves.Add(curve);
		}
	}

	/// <summary>
	/// PrepareSegment decides whether current keeps growing and flushes it otherwise. Straight
	/// segments, or any segment when forceLinear is set, go to BuildCurveSegment if the segment
	/// carries a curve, else BuildLineSegment; bulged segments go to BuildArcSegment, with current
	/// passed as null when it is not an Arc.
	/// </summary>
	private static void ProcessSegment(BulgedSegment segment, BulgedSegment next, List<ICurve> curves, ref Entity current, double previousBulge, ref double previousRadius, bool forceLinear, bool hasEntities, bool ignoreSource)
	{
		current?.acqq();
		if (PrepareSegment(curves, forceLinear, ref current, ignoreSource, segment, next, previousBulge, ref previousRadius, out var extend, out var start, out var end, out var center))
		{
			if (segment.GetCurve() != null)
			{
				current = BuildCurveSegment(ref current, start, end, segment, next, extend, hasEntities, curves);
			}
			else
			{
				current = BuildLineSegment(ref current, start, end, segment, next, extend, hasEntities, ignoreSource);
			}
		}
		else
		{
			current = BuildArcSegment(current as Arc, start, end, center, extend, hasEntities, segment.GetBulge(), segment.IsCounterClockwise(), segment, next, ignoreSource);
		}
	}

	/// <summary>
	/// Attaches a source tuple to curve through acqr, passing null when curve is that source. If
	/// sources are ignored or one is missing, the available source is attached with a false flag.
	/// With hasEntities the start source is used. Otherwise three samples near the domain middle
	/// pick the source: the one whose domain holds the projection, else the nearer one, with ties
	/// within 1E-08 going to start.
	/// </summary>
	private static void AssignSource(ICurve curve, ICurve startSource, ICurve endSource, bool hasEntities, bool ignoreSource)
	{
		if (ignoreSource || startSource == null || endSource == null)
		{
			if (startSource != null)
			{
				((Entity)curve).acqr((curve == startSource) ? null : new Tuple<ICurve, bool>(startSource, false));
			}
			else if (endSource != null)
			{
				((Entity)curve).acqr((curve == startSource) ? null : new Tuple<ICurve, bool>(endSource, false));
			}
			return;
		}
		if (hasEntities)
		{
			((Entity)curve).acqr((curve == startSource) ? null : new Tuple<ICurve, bool>(startSource, false));
			return;
		}
		// Samples sit 0.1% of the domain length either side of the middle; a domain of length 2
		// gives an offset of 0.002.
		double num = curve.Domain.Length * 0.001;
		Point3D[] array = new Point3D[3];
		Vector3D[] array2 = new Vector3D[3];
		double mid = curve.Domain.Mid;
		if (curve is Curve nurbs)
		{
			nurbs.EvaluateTangent(mid, out array[0], out array2[0]);
			nurbs.EvaluateTangent(mid - num, out array[1], out array2[1]);
			nurbs.EvaluateTangent(mid + num, out array[2], out array2[2]);
		}
		else
		{
			array[0] = curve.PointAt(mid);
			array[1] = curve.PointAt(mid - num);
			array[2] = curve.PointAt(mid + num);
			array2[0] = curve.TangentAt(mid);
			array2[1] = curve.TangentAt(mid - num);
			array2[2] = curve.TangentAt(mid + num);
		}
		// NaN marks side samples not yet projected; IsReversedAt projects them on demand, while
		// index 0 is filled just below.
		double[] array3 = Enumerable.Repeat(double.NaN, 3).ToArray();
		double[] array4 = Enumerable.Repeat(double.NaN, 3).ToArray();
		startSource.Project(array[0], out array3[0]);
		endSource.Project(array[0], out array4[0]);
		if (!startSource.Domain.Includes(array3[0], 1E-08))
		{
			bool reversed = IsMostlyReversed(endSource, array, array2, array4);
			((Entity)curve).acqr((curve == endSource) ? null : new Tuple<ICurve, bool>(endSource, reversed));
			return;
		}
		if (!endSource.Domain.Includes(array4[0], 1E-08))
		{
			bool reversed2 = IsMostlyReversed(startSource, array, array2, array3);
			((Entity)curve).acqr((curve == startSource) ? null : new Tuple<ICurve, bool>(startSource, reversed2));
			return;
		}
		double startDistance = Point3D.DistanceSquared(startSource.PointAt(array3[0]), array[0]);
		double endDistance = Point3D.DistanceSquared(endSource.PointAt(array4[0]), array[0]);
		if (startDistance <= endDistance || Math.Abs(startDistance - endDistance) < 1E-08)
		{
			bool reversed3 = IsMostlyReversed(startSource, array, array2, array3);
			((Entity)curve).acqr((curve == startSource) ? null : new Tuple<ICurve, bool>(startSource, reversed3));
		}
		else
		{
			bool reversed4 = IsMostlyReversed(endSource, array, array2, array4);
			((Entity)curve).acqr((curve == endSource) ? null : new Tuple<ICurve, bool>(endSource, reversed4));
		}
	}

	/// <summary>
	/// True when more than half the samples run against the source; with three samples, num &gt; 1
	/// needs at least two.
	/// </summary>
	private static bool IsMostlyReversed(ICurve source, Point3D[] points, Vector3D[] tangents, double[] parameters)
	{
		int num = 0;
		for (int i = 0; i < points.Length; i++)
		{
			if (IsReversedAt(source, points[i], tangents[i], ref parameters[i]))
			{
				num++;
			}
		}
		return num > points.Length / 2;
	}

	/// <summary>
	/// Projects point onto source only when no parameter is cached, writing it back through ref; a
	/// negative dot between the source tangent and the sample tangent counts as reversed.
	/// </summary>
	private static bool IsReversedAt(ICurve source, Point3D point, Vector3D tangent, ref double parameter)
	{
		if (double.IsNaN(parameter))
		{
			source.Project(point, out parameter);
		}
		return Vector3D.Dot(source.TangentAt(parameter), tangent) < 0.0;
	}

	/// <summary>
	/// Decides whether segment can extend current, flushing current through AddCurve when it
	/// cannot. An arc extends only a current Arc with the same center within Utility.also, a radius
	/// equal within 1E-08 or the same acqq source as the segment's start anchor, and the same bulge
	/// sign. A straight segment needs no attached curve and zero bulge on both sides. Returns true
	/// when a line or curve should be built.
	/// </summary>
	private static bool PrepareSegment(List<ICurve> curves, bool forceLinear, ref Entity current, bool ignoreSource, BulgedSegment segment, BulgedSegment next, double previousBulge, ref double previousRadius, out bool extend, out Point3D start, out Point3D end, out Point3D center)
	{
		extend = true;
		start = ToPoint3D(segment);
		end = ToPoint3D(next);
		center = null;
		if (!segment.IsStraight())
		{
			ArcGeometry arcGeometry = CurveGeometry.ComputeArcCenter(segment, next);
			center = ToPoint3D(arcGeometry.Center);
			if (current is Arc arc)
			{
				extend = Math.Abs(Point3D.DistanceSquared(arc.Center, center)) < Utility.also;
			}
			extend = extend && current is Arc && ((Math.Abs(previousRadius - arcGeometry.Radius) < 1E-08 || (object)current.acqq()?.Item1 == segment.GetStartAnchor()) ? (Math.Sign(segment.GetBulge()) == Math.Sign(previousBulge)) : false);
			previousRadius = arcGeometry.Radius;
		}
		else
		{
			previousRadius = 0.0;
			extend = extend && segment.GetCurve() == null && previousBulge == segment.GetBulge() && previousBulge == 0.0;
		}
		ICurve source = current?.acqq()?.Item1;
		// Extension also requires either a current Arc without a source (or with sources ignored),
		// or a source matching the segment's start anchor whose end point is not the segment
		// start.
		extend = extend && ((current is Arc && (source == null | ignoreSource)) || (!ignoreSource && source != null && (object)source == segment.GetStartAnchor() && source.EndPoint != start));
		if (!extend && current != null)
		{
			curves.AddCurve((ICurve)current, source, ignoreSource);
			current = null;
		}
		extend = extend && current != null;
		return segment.IsStraight() || forceLinear;
	}

	/// <summary>
	/// When extending, a run that returns to the previous arc's start point closes into a Circle,
	/// or into a clone of the start anchor when one is used; otherwise a three-point Arc through
	/// the previous start, previous end and new end replaces it. Without extension a new arc is
	/// made and given a source; open segments with ignored sources and a Circle source are rebuilt
	/// on that circle's plane.
	/// </summary>
	private static Entity BuildArcSegment(Arc previous, Point3D start, Point3D end, Point3D center, bool extend, bool hasEntities, double bulge, bool counterClockwise, BulgedSegment segment, BulgedSegment next, bool ignoreSource)
	{
		Entity result = null;
		if (extend)
		{
			if (Point3D.DistanceSquared(previous.StartPoint, end) < Utility.also)
			{
				if (segment.GetStartAnchor() == null || ignoreSource)
				{
					Plane plane = (Plane)previous.Plane.Clone();
					// Rotating the plane by the arc's domain start makes the circle's parameter
					// origin match where the arc began.
					if (Math.Abs(previous.Domain.Low) > Utility.also)
					{
						plane.Rotate(previous.Domain.Low, previous.Plane.AxisZ, previous.Center);
					}
					result = new Circle(plane, previous.Center, previous.Radius);
				}
				else
				{
					result = (Entity)((Entity)segment.GetStartAnchor()).Clone();
				}
			}
			else
			{
				result = new Arc(previous.StartPoint, previous.EndPoint, end, false);
			}
			result.acqr(previous.acqq());
		}
		else
		{
			Arc arc = CreateArcFromPoints(CurveGeometry.ComputeArcCenter(segment, next), start, end, segment);
			AssignSource(arc, (ICurve)segment.GetStartAnchor(), (ICurve)segment.GetEndAnchor(), hasEntities, ignoreSource);
			if (!segment.IsClosed() && ignoreSource)
			{
				Tuple<ICurve, bool> tuple = arc.acqq();
				if (tuple != null && tuple.Item1 != null && tuple.Item1 is Circle circle)
				{
					Plane plane2 = circle.Plane;
					Arc projected = new Arc(plane2, plane2.Project(arc.StartPoint), plane2.Project(arc.MidPoint), plane2.Project(arc.EndPoint), false);
					projected.acqr(tuple);
					arc = projected;
					Utility.alzw(arc);
					if (circle is Arc sourceArc)
					{
						double low = arc.Domain.Low;
						double high = arc.Domain.High;
						if (Utility.AreEqual(low, sourceArc.Domain.Low, 2.0 * Math.PI))
						{
							low = circle.Domain.Low;
						}
						if (Utility.AreEqual(high, sourceArc.Domain.High, 2.0 * Math.PI))
						{
							high = circle.Domain.High;
						}
						arc.Domain = new Interval(low, high);
					}
				}
			}
			result = arc;
		}
		return result;
	}

	/// <summary>
	/// The arc plane passes through center, start and end; if these give no valid plane, XY or YX
	/// is chosen from the winding. Otherwise the plane is flipped so its normal has positive Z for
	/// counterclockwise segments and negative Z for clockwise ones. Points are mapped into
	/// plane-local coordinates before the 2D Arc constructor is used.
	/// </summary>
	internal static Arc CreateArcFromPoints(ArcGeometry arcGeometry, Point3D start, Point3D end, BulgedSegment segment)
	{
		Point3D center = ToPoint3D(arcGeometry.Center);
		Plane plane = new Plane(center, start, end);
		if (!plane.IsValid(null))
		{
			plane = (segment.IsCounterClockwise() ? Plane.XY : Plane.YX);
		}
		else if (segment.IsCounterClockwise())
		{
			if (plane.AxisZ.Z < 0.0)
			{
				plane.Flip();
			}
		}
		else if (plane.AxisZ.Z > 0.0)
		{
			plane.Flip();
		}
		Transformation transformation = new Align3D(plane, Plane.XY);
		Point3D localCenter = (Point3D)center.Clone();
		Point3D localStart = (Point3D)start.Clone();
		Point3D localEnd = (Point3D)end.Clone();
		localCenter.TransformBy(transformation);
		localStart.TransformBy(transformation);
		localEnd.TransformBy(transformation);
		Arc arc = new Arc(plane, (Point2D)localCenter, (Point2D)localStart, (Point2D)localEnd);
		if (segment.IsClosed())
		{
			arc.EntityData = StringResources.GetString(923195818);
		}
		return arc;
	}

	/// <summary>
	/// When extending, a Line current becomes a two-point LinearPath carrying the same acqq value,
	/// and end is appended as a new vertex; current must then be a LinearPath. Otherwise a new Line
	/// is given a source and, on closed segments, the marker string.
	/// </summary>
	private static Entity BuildLineSegment(ref Entity current, Point3D start, Point3D end, BulgedSegment segment, BulgedSegment next, bool extend, bool hasEntities, bool ignoreSource)
	{
		if (extend)
		{
			if (current is Line line)
			{
				LinearPath linearPath = new LinearPath(new Point3D[2] { line.StartPoint, line.EndPoint });
				linearPath.acqr(current.acqq());
				current = linearPath;
			}
			Point3D[] vertices = ((LinearPath)current).Vertices;
			Array.Resize(ref vertices, vertices.Length + 1);
			vertices[vertices.Length - 1] = end;
			((LinearPath)current).Vertices = vertices;
			return current;
		}
		Line line2 = new Line(start, end);
		AssignSource(line2, (ICurve)segment.GetStartAnchor(), (ICurve)segment.GetEndAnchor(), hasEntities, ignoreSource);
		if (segment.IsClosed())
		{
			line2.EntityData = StringResources.GetString(923195818);
		}
		return line2;
	}

	/// <summary>
	/// Extension always throws. The segment's curve is cloned twice; the second clone, with acqr
	/// cleared, becomes the unreversed source attached to the first.
	/// </summary>
	private static Entity BuildCurveSegment(ref Entity current, Point3D start, Point3D end, BulgedSegment segment, BulgedSegment next, bool extend, bool hasEntities, List<ICurve> curves)
	{
		if (extend)
		{
			throw new EyeshotException(StringResources.GetString(923195723));
		}
		Curve curve = (Curve)segment.GetCurve().Clone();
		Curve source = (Curve)segment.GetCurve().Clone();
		source.acqr(null);
		curve.acqr(new Tuple<ICurve, bool>(source, false));
		return curve;
	}

	/// <summary>
	/// With isPlanar null, planarity is computed from curve; otherwise plane must be supplied and
	/// is trusted with isPlanar. skipDirectionCheck false always yields false; true accepts any
	/// planar Circle, CompositeCurve or Line. Null requires a Circle's or CompositeCurve's normal
	/// to be parallel to direction, while a Line passes. Any other curve type yields false.
	/// </summary>
	internal static bool IsCoplanarWithPlane(ICurve curve, Vector3D direction, double tolerance, bool? isPlanar, Plane plane, bool? skipDirectionCheck)
	{
		Plane curvePlane = null;
		bool planar;
		if (!isPlanar.HasValue)
		{
			planar = curve.IsPlanar(tolerance, out curvePlane);
		}
		else
		{
			if (plane == null)
			{
				throw new EyeshotException(StringResources.GetString(923195684));
			}
			planar = isPlanar.Value;
			curvePlane = plane;
		}
		if (planar && (!skipDirectionCheck.HasValue || skipDirectionCheck == true))
		{
			if (curve is Circle circle)
			{
				if (!skipDirectionCheck.GetValueOrDefault())
				{
					return Vector3D.AreParallel(circle.Plane.AxisZ, direction, tolerance);
				}
				return true;
			}
			if (curve is CompositeCurve)
			{
				if (!skipDirectionCheck.GetValueOrDefault())
				{
					return Vector3D.AreParallel(curvePlane.AxisZ, direction, tolerance);
				}
				return true;
			}
			if (curve is Line)
			{
				return true;
			}
		}
		return false;
	}
}
