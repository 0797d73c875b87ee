/*
 * Offsets closed contours by a fixed distance and rebuilds the areas where the offset contours run
 * into each other. BuildOffset runs the steps in order. ComputeOffsets fills outerContours and
 * innerContours, BuildSearchTree indexes them, and FindOverlaps records the pairs for which
 * Link2.ilm reports links. Contours with no overlap are kept whole, while overlapping ones are cut
 * into bridges and joined again by ContourBoolean.TraverseRegions. Each kept piece is checked
 * against the other source contours with IsClearOfSources. The fields hold working state for one
 * call, so one instance handles one BuildOffset call at a time.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

internal sealed class OffsetBuilder
{
	/// <summary>
	/// A piece cut from an overlapping offset contour. ownerIndex is the contour it came from,
	/// startSide and endSide are the offset contours whose crossings bound it, and path holds its
	/// vertices.
	/// </summary>
	public sealed class Bridge
	{
		public uint ownerIndex;

		public uint startSide;

		public uint endSide;

		public Contour path = new Contour();
	}

	private sealed class LinkEntry
	{
		public bool isFlipped;

		public Link2 link = new Link2();

		public LinkEntry()
		{
		}

		public LinkEntry(Link2 link, bool flipped)
		{
			this.link = link;
			isFlipped = flipped;
		}
	}

	/// <summary>
	/// Orders candidates by squared distance from the origin, which gives the same order as true
	/// distance without taking a square root.
	/// </summary>
	public sealed class DistanceComparer : IComparer<Candidate>
	{
		private Vector2 origin;

		public DistanceComparer(Vector2 origin)
		{
			this.origin = origin;
		}

		public int IsEquivalent(DistanceComparer other)
		{
			return 0;
		}

		public double SquaredDistance(Vector2 from, Vector2 to)
		{
			Vector2 delta = Vector2.Subtract(to, from);
			return Vector2.Dot(delta, delta);
		}

		public int Compare(Candidate first, Candidate second)
		{
			double distance = SquaredDistance(first.point, origin);
			double distance2 = SquaredDistance(second.point, origin);
			if (distance < distance2)
			{
				return -1;
			}
			if (distance > distance2)
			{
				return 1;
			}
			return 0;
		}
	}

	public sealed class Candidate
	{
		public uint sourceIndex;

		public Vector2 point = new Vector2(2);
	}

	private sealed class Overlap
	{
		public uint firstIndex;

		public uint secondIndex;

		public List<LinkEntry> links = new List<LinkEntry>();
	}

	/// <summary>
	/// Orders candidates by the parameter of their projection onto the curve. Each comparison
	/// projects both points again.
	/// </summary>
	public sealed class CurveProjectionComparer : IComparer<Candidate>
	{
		private Curve curve;

		public CurveProjectionComparer(Curve curve)
		{
			this.curve = curve;
		}

		public int Compare(Candidate first, Candidate second)
		{
			curve.Project(new Point3D(first.point.GetX(), first.point.GetY()), out var t);
			curve.Project(new Point3D(second.point.GetX(), second.point.GetY()), out var t2);
			if (t < t2)
			{
				return -1;
			}
			if (t > t2)
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Holds one region-traversal comparer that is created on first use and reused by every later
	/// BuildOffset call in the process.
	/// </summary>
	private static class SharedCache
	{
		public static bor.ChooseNext sharedComparer;
	}

	private bool useArcs;

	private ItemCollections source;

	/// <summary>
	/// These contours come first in the shared index space used by GetOffsetContour, the search
	/// tree and overlapsByContour. innerContours follow them.
	/// </summary>
	private List<ResultBundle> outerContours = new List<ResultBundle>();

	private List<ResultBundle> innerContours = new List<ResultBundle>();

	private BoundaryPath searchTree = new BoundaryPath();

	/// <summary>
	/// Stores the ordered pairs already compared in FindOverlaps, so each unordered pair is tested
	/// only once.
	/// </summary>
	private HashSet<Tuple<uint, uint>> visitedPairs = new HashSet<Tuple<uint, uint>>(new ListHelpers.UintPairComparer(8));

	private List<uint> queryScratch = new List<uint>();

	private List<uint> queryResults = new List<uint>();

	private List<Overlap> overlaps = new List<Overlap>();

	/// <summary>
	/// Maps each offset contour index to the positions in overlaps of every overlap it belongs to.
	/// A contour with an empty list is kept whole.
	/// </summary>
	private Dictionary<uint, List<uint>> overlapsByContour = new Dictionary<uint, List<uint>>();

	private Dictionary<uint, List<Candidate>> candidatesBySegment = new Dictionary<uint, List<Candidate>>();

	public OffsetBuilder(bool useArcs)
	{
		this.useArcs = useArcs;
	}

	/// <summary>
	/// Only the absolute value of offset is used. Non-negative-area results go to inputs and
	/// negative-area results go to outputs.
	/// </summary>
	internal ItemCollections BuildOffset(ItemCollections input, double offset)
	{
		source = input;
		ItemCollections result = new ItemCollections();
		double distance = Math.Abs(offset);
		ComputeOffsets(input, distance);
		// Any offset failure clears both lists, so this also returns an empty result when a single
		// source contour cannot be offset.
		if (OffsetContourCount() == 0)
		{
			return result;
		}
		BuildSearchTree();
		FindOverlaps();
		List<Bridge> bridges = new List<Bridge>();
		uint count = OffsetContourCount();
		List<Contour> paths = new List<Contour>();
		for (uint index = 0u; index < count; index++)
		{
			if (overlapsByContour[index].Count == 0)
			{
				ResultBundle bundle = GetOffsetContour(index);
				// A contour with no overlaps is kept only if its first vertex passes the clearance
				// test against the other source contours.
				if (IsClearOfSources(bundle.Identifier, bundle.PrimaryData[0].GetOrigin(), distance))
				{
					if (index < outerContours.Count)
					{
						result.inputs.Add(bundle);
					}
					else
					{
						result.outputs.Add(bundle);
					}
				}
			}
			else
			{
				BuildBridges(index, distance, bridges);
			}
		}
		foreach (Bridge item in bridges)
		{
			paths.Add(item.path);
		}
		// Bridges from all overlapping contours are traversed together. Regions whose absolute
		// area is below 0.0001 are dropped, and the rest get identifier 0.
		SharedCache.sharedComparer ??= new bor.ChooseNext(bor.wkm);
		foreach (Contour region in ContourBoolean.TraverseRegions(null, paths, SharedCache.sharedComparer, out bool _, null, uint.MaxValue, uint.MaxValue, uint.MaxValue))
		{
			double area = Contour.Area(region);
			if (!(Math.Abs(area) < 0.0001))
			{
				BoundaryPath boundary = Contour.ToCurveBoundary(region);
				if (area < 0.0)
				{
					result.outputs.Add(new ResultBundle(0u, region, boundary));
				}
				else
				{
					result.inputs.Add(new ResultBundle(0u, region, boundary));
				}
			}
		}
		return result;
	}

	/// <summary>
	/// With 3 outer and 2 inner contours, index 1 is outerContours[1] and index 4 is
	/// innerContours[4 - 3].
	/// </summary>
	private ResultBundle GetOffsetContour(uint index)
	{
		if (index >= outerContours.Count)
		{
			return innerContours[(int)index - outerContours.Count];
		}
		return outerContours[(int)index];
	}

	private ResultBundle GetSourceContour(uint index)
	{
		if (index >= source.inputs.Count)
		{
			return source.outputs[(int)index - source.inputs.Count];
		}
		return source.inputs[(int)index];
	}

	private void ClearOffsetContours()
	{
		outerContours.Clear();
		innerContours.Clear();
	}

	private void ComputeOffsets(ItemCollections input, double distance)
	{
		outerContours.Clear();
		// One counter runs across inputs and then outputs, so each offset contour's identifier is
		// its source's index in GetSourceContour order. The counter advances per source even when
		// the offset yields no contour.
		uint index = 0u;
		foreach (ResultBundle item3 in input.inputs)
		{
			ResultCode code;
			List<Contour> list = OffsetOps.pxo(item3.PrimaryData, distance, out code, useArcs, false);
			if (code != ResultCode.Success)
			{
				ClearOffsetContours();
				return;
			}
			foreach (Contour item in list)
			{
				// For an outer source, negative-area results are discarded. For a hole source,
				// negative-area results go to innerContours and all others go to outerContours.
				if (!(Contour.Area(item) < 0.0))
				{
					BoundaryPath boundary = Contour.ToCurveBoundary(item);
					outerContours.Add(new ResultBundle(index, item, boundary));
				}
			}
			index++;
		}
		innerContours.Clear();
		foreach (ResultBundle item4 in input.outputs)
		{
			ResultCode code2;
			List<Contour> list2 = OffsetOps.pxo(item4.PrimaryData, distance, out code2, useArcs, false);
			if (code2 != ResultCode.Success)
			{
				ClearOffsetContours();
				return;
			}
			foreach (Contour item2 in list2)
			{
				BoundaryPath boundary2 = Contour.ToCurveBoundary(item2);
				if (Contour.Area(item2) < 0.0)
				{
					innerContours.Add(new ResultBundle(index, item2, boundary2));
				}
				else
				{
					outerContours.Add(new ResultBundle(index, item2, boundary2));
				}
			}
			index++;
		}
	}

	/// <summary>
	/// Adds each contour's SecondaryOptions values, outer contours first and then inner, matching
	/// GetOffsetContour numbering. FindOverlaps uses the query results as those indices. ptw is
	/// called once, after every insert.
	/// </summary>
	private void BuildSearchTree()
	{
		searchTree = new BoundaryPath(OffsetContourCount());
		foreach (ResultBundle item in outerContours)
		{
			BoundaryPath bounds = item.SecondaryOptions;
			searchTree.ptv(bounds.ptq(), bounds.ptr(), bounds.ptt(), bounds.ptu());
		}
		foreach (ResultBundle inner in innerContours)
		{
			BoundaryPath bounds2 = inner.SecondaryOptions;
			searchTree.ptv(bounds2.ptq(), bounds2.ptr(), bounds2.ptt(), bounds2.ptu());
		}
		searchTree.ptw();
	}

	private void FindOverlaps()
	{
		visitedPairs.Clear();
		overlaps.Clear();
		overlapsByContour.Clear();
		uint count = OffsetContourCount();
		for (uint index = 0u; index < count; index++)
		{
			overlapsByContour.Add(index, new List<uint>());
		}
		ContourLists lists = new ContourLists();
		for (uint index = 0u; index < count; index++)
		{
			ResultBundle bundle = GetOffsetContour(index);
			BoundaryPath bounds = bundle.SecondaryOptions;
			queryResults.Clear();
			searchTree.ptz(bounds.ptq(), bounds.ptr(), bounds.ptt(), bounds.ptu(), queryResults, queryScratch);
			foreach (uint item in queryResults)
			{
				// Skips the contour itself and any pair already handled in the other order. For
				// example, after (0, 2) is stored, contour 2 does not test 0 again.
				if (index == item || visitedPairs.Contains(new Tuple<uint, uint>(item, index)))
				{
					continue;
				}
				visitedPairs.Add(new Tuple<uint, uint>(index, item));
				ResultBundle other = GetOffsetContour(item);
				lists.Segments.Clear();
				lists.Arcs.Clear();
				Link2.ilm(bundle.PrimaryData, other.PrimaryData, bounds, lists);
				// An overlap is recorded only when Link2.ilm returns segment links. Arc links are
				// converted through Link2.ilq only in that case, and links from its Secondary
				// buffer are marked flipped.
				if (lists.Segments.Count != 0)
				{
					overlaps.Add(new Overlap());
					Overlap overlap = overlaps[overlaps.Count - 1];
					overlap.firstIndex = index;
					overlap.secondIndex = item;
					foreach (Link2 item2 in lists.Segments)
					{
						overlap.links.Add(new LinkEntry(item2, false));
					}
					if (lists.Arcs.Count != 0)
					{
						ResultBuffers buffers = Link2.ilq(lists.Arcs, bundle.PrimaryData, other.PrimaryData);
						foreach (Link2 primary in buffers.Primary)
						{
							overlap.links.Add(new LinkEntry(primary, false));
						}
						foreach (Link2 secondary in buffers.Secondary)
						{
							overlap.links.Add(new LinkEntry(secondary, true));
						}
					}
					overlapsByContour[index].Add((uint)(overlaps.Count - 1));
					overlapsByContour[item].Add((uint)(overlaps.Count - 1));
				}
			}
		}
	}

	/// <summary>
	/// Returns false as soon as pxf rejects the point for any source contour other than ownerIndex.
	/// With no other sources it returns true.
	/// </summary>
	private bool IsClearOfSources(uint ownerIndex, Vector2 point, double distance)
	{
		uint count = (uint)(source.inputs.Count + source.outputs.Count);
		for (uint index = 0u; index < count; index++)
		{
			if (index != ownerIndex)
			{
				ResultBundle bundle = GetSourceContour(index);
				if (!OffsetOps.pxf(bundle.PrimaryData, distance, bundle.SecondaryOptions, point, queryScratch))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Cuts one overlapping offset contour at its crossings and appends to bridges the pieces that
	/// pass the clearance test.
	/// </summary>
	private void BuildBridges(uint contourIndex, double distance, List<Bridge> bridges)
	{
		ResultBundle bundle = GetOffsetContour(contourIndex);
		uint ownerId = bundle.Identifier;
		Contour contour = bundle.PrimaryData;
		candidatesBySegment.Clear();
		foreach (uint item in overlapsByContour[contourIndex])
		{
			int index = (int)item;
			Overlap overlap = overlaps[index];
			// On this contour a crossing's segment is ilh when this contour is first in the
			// overlap and ili when it is second. sourceIndex records the other contour.
			if (contourIndex == overlap.firstIndex)
			{
				foreach (LinkEntry entry in overlap.links)
				{
					if (candidatesBySegment.ContainsKey(entry.link.ilh))
					{
						List<Candidate> list = candidatesBySegment[entry.link.ilh];
						Candidate candidate = new Candidate();
						candidate.sourceIndex = overlap.secondIndex;
						candidate.point = entry.link.ill;
						list.Add(candidate);
					}
					else
					{
						Candidate candidate2 = new Candidate();
						candidate2.sourceIndex = overlap.secondIndex;
						candidate2.point = entry.link.ill;
						candidatesBySegment.Add(entry.link.ilh, new List<Candidate> { candidate2 });
					}
				}
				continue;
			}
			foreach (LinkEntry entry2 in overlap.links)
			{
				if (candidatesBySegment.ContainsKey(entry2.link.ili))
				{
					List<Candidate> list2 = candidatesBySegment[entry2.link.ili];
					Candidate candidate3 = new Candidate();
					candidate3.sourceIndex = overlap.firstIndex;
					candidate3.point = entry2.link.ill;
					list2.Add(candidate3);
				}
				else
				{
					Candidate candidate4 = new Candidate();
					candidate4.sourceIndex = overlap.firstIndex;
					candidate4.point = entry2.link.ill;
					candidatesBySegment.Add(entry2.link.ili, new List<Candidate> { candidate4 });
				}
			}
		}
		// Sorts each segment's crossings along the segment. Segments of kind 2 use the curve
		// parameter, and all others use squared distance from the segment's origin.
		foreach (KeyValuePair<uint, List<Candidate>> pair in candidatesBySegment)
		{
			BulgedSegment segment = contour[(int)pair.Key];
			if (segment.GetSegmentKind() == 2)
			{
				pair.Value.Sort(0, pair.Value.Count, new CurveProjectionComparer(segment.GetFlatCurve()));
			}
			else
			{
				Vector2 origin = segment.GetOrigin();
				pair.Value.Sort(0, pair.Value.Count, new DistanceComparer(origin));
			}
		}
		foreach (KeyValuePair<uint, List<Candidate>> pair2 in candidatesBySegment)
		{
			uint segmentIndex = pair2.Key;
			List<Candidate> candidates = pair2.Value;
			BulgedSegment segment2 = contour[(int)segmentIndex];
			uint nextIndex = AngleMath.NextIndex(segmentIndex, contour);
			BulgedSegment nextSegment = contour[(int)nextIndex];
			// With several crossings on one segment, each span between consecutive crossings
			// becomes a two-vertex bridge if its ends differ and its midpoint is clear. current
			// keeps the remaining tail, so the next crossing is cut from it.
			if (candidates.Count != 1)
			{
				EdgePair split = CurveGeometry.TrimSegments(segment2, nextSegment, candidates[0].point, null);
				split.irk.SetClosed(segment2.IsClosed());
				split.irk.SetStartAnchor(segment2.GetStartAnchor());
				split.irk.SetEndAnchor(segment2.GetStartAnchor());
				split.irj.SetClosed(segment2.IsClosed());
				split.irj.SetStartAnchor(segment2.GetStartAnchor());
				split.irj.SetEndAnchor(segment2.GetEndAnchor());
				BulgedSegment current = split.irk;
				uint k = 1u;
				while ((long)(ulong)k < candidates.Count)
				{
					uint startSide = candidates[(int)k - 1].sourceIndex;
					uint endSide = candidates[(int)k].sourceIndex;
					EdgePair piece = CurveGeometry.TrimSegments(current, nextSegment, candidates[(int)k].point, null);
					current = piece.irk;
					if (!Vector2.AreEqual(piece.irj.GetOrigin(), piece.irk.GetOrigin()))
					{
						Vector2 midpoint = CurveGeometry.ComputeMidpoint(piece.irj, piece.irk);
						if (IsClearOfSources(ownerId, midpoint, distance))
						{
							bridges.Add(new Bridge());
							bridges[bridges.Count - 1].path.AddVertex(piece.irj);
							bridges[bridges.Count - 1].path.AddVertex(piece.irk);
							bridges[bridges.Count - 1].ownerIndex = contourIndex;
							bridges[bridges.Count - 1].startSide = startSide;
							bridges[bridges.Count - 1].endSide = endSide;
						}
					}
					k++;
				}
			}
			// The last crossing starts a bridge that follows the contour forward from the next
			// segment until it reaches another segment with crossings.
			EdgePair lastSplit = CurveGeometry.TrimSegments(segment2, nextSegment, candidates[candidates.Count - 1].point, null);
			Bridge bridge = new Bridge();
			bridge.path.AddVertex(lastSplit.irk);
			bridge.path.LastVertex().SetClosed(segment2.IsClosed());
			bridge.path.LastVertex().SetStartAnchor(segment2.GetStartAnchor());
			bridge.path.LastVertex().SetEndAnchor(segment2.GetStartAnchor());
			bridge.ownerIndex = contourIndex;
			bridge.startSide = candidates[candidates.Count - 1].sourceIndex;
			uint walkIndex = nextIndex;
			uint steps = 0u;
			while (true)
			{
				// The walk is capped at VertexCount() + 1 steps and stops early if NextIndex
				// returns uint.MaxValue. If the walk wraps back to the starting segment, that
				// segment's first crossing ends the bridge.
				if (steps++ <= contour.VertexCount())
				{
					if (walkIndex == uint.MaxValue)
					{
						break;
					}
					Contour.AppendPoint(bridge.path, contour[(int)walkIndex]);
					List<Candidate> hits = new List<Candidate>();
					candidatesBySegment.TryGetValue(walkIndex, out hits);
					if (hits != null)
					{
						Vector2 hitPoint = hits[0].point;
						BulgedSegment hitSegment = new BulgedSegment(hitPoint, 0.0);
						uint followingIndex = AngleMath.NextIndex(walkIndex, contour);
						// The end vertex takes its attributes from the following vertex when the
						// crossing sits on that vertex's origin. Otherwise it takes them from the
						// path's current last vertex.
						if (Vector2.AreEqual(hitSegment.GetOrigin(), contour[(int)followingIndex].GetOrigin()))
						{
							hitSegment.SetClosed(contour[(int)followingIndex].IsClosed());
							hitSegment.SetStartAnchor(contour[(int)followingIndex].GetStartAnchor());
							hitSegment.SetEndAnchor(contour[(int)followingIndex].GetEndAnchor());
						}
						else
						{
							hitSegment.SetClosed(bridge.path.LastVertex().IsClosed());
							hitSegment.SetStartAnchor(bridge.path.LastVertex().GetStartAnchor());
							hitSegment.SetEndAnchor(bridge.path.LastVertex().GetEndAnchor());
						}
						EdgePair trimmed = CurveGeometry.TrimSegments(bridge.path.TailVertex(), contour[(int)followingIndex], hitPoint, null);
						trimmed.irj.SetClosed(bridge.path.LastVertex().IsClosed());
						trimmed.irj.SetStartAnchor(bridge.path.LastVertex().GetStartAnchor());
						trimmed.irj.SetEndAnchor(bridge.path.LastVertex().GetStartAnchor());
						bridge.path.SetLastVertex(trimmed.irj);
						Contour.AppendPoint(bridge.path, hitSegment);
						bridge.endSide = hits[0].sourceIndex;
						break;
					}
					walkIndex = AngleMath.NextIndex(walkIndex, contour);
					continue;
				}
				break;
			}
			// A bridge needs at least two vertices, and only the midpoint of its final span is
			// tested for clearance.
			if (bridge.path.VertexCount() > 1)
			{
				Vector2 midpoint2 = CurveGeometry.ComputeMidpoint(bridge.path[(int)bridge.path.VertexCount() - 2], bridge.path.TailVertex());
				if (IsClearOfSources(ownerId, midpoint2, distance))
				{
					bridges.Add(bridge);
				}
			}
		}
	}

	private uint OffsetContourCount()
	{
		return (uint)(outerContours.Count + innerContours.Count);
	}
}
