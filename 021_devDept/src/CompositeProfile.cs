/*
 * Combines several child hit testers into one stacked profile, each child shifted along Z by its
 * own offset. AddChild fills four parallel lists at the same index, so StartPositions,
 * EndPositions, Offsets and Children stay the same length. Each hit test raises the query by a
 * child's offset, asks that child, keeps the answer only if the hit falls in the child's own band,
 * and lowers heights again before merging. Start positions pick the child by distance or by the
 * value passed to GetHeightOffset; end positions pick it by height above a segment's start.
 */
using System;
using System.Diagnostics;
using devDept.Eyeshot;

internal class CompositeProfile : TriangleHitTester {

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected System.Collections.Generic.List<double> StartPositions = new System.Collections.Generic.List<double>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected System.Collections.Generic.List<double> EndPositions = new System.Collections.Generic.List<double>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected System.Collections.Generic.List<double> Offsets = new System.Collections.Generic.List<double>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected System.Collections.Generic.List<TriangleHitTester> Children = new System.Collections.Generic.List<TriangleHitTester>();

	public CompositeProfile() {
		StartPositions = new System.Collections.Generic.List<double>();
		Children = new System.Collections.Generic.List<TriangleHitTester>();
		Tolerance2 = 0;
		MinBound = 0;
	}

	/// <summary>
	/// Start and end positions act as upper bounds of consecutive bands, so each child gets a
	/// non-empty band only when children are added in ascending order of both. Tolerance2 keeps the
	/// largest zone seen and MinBound twice that: adding zones 1, 3, 2 leaves Tolerance2 = 3 and
	/// MinBound = 6.
	/// </summary>
	public void AddChild(TriangleHitTester profile, double zone, double min, double max) {
		StartPositions.Add(zone);
		EndPositions.Add(min);
		Children.Add(profile);
		Offsets.Add(max);
		if (zone > Tolerance2) {
			Tolerance2 = zone;
			MinBound = 2 * zone;
		}
	}


	public override TriangleHitTester CreateVariant(double z) {
		return new CircularArcProfile();
	}

	public override bool ComputeFacetHit(TrackedPoint point, Triangle2 triangle) {
		int ii;
		TrackedPoint temporaryPoint;
		bool check = false;
		for (ii = 0; ii < Children.Count; ii++) {
			// The child is queried at the point raised by its offset; the offset is subtracted
			// again below before the height is compared with the point's current maximum.
			temporaryPoint = point + (Coord3)new TrackedPoint(0, 0, Offsets[ii]);
			if (Children[ii].ComputeFacetHit(temporaryPoint, triangle)) {
				// Discards hits whose contact lies outside this child's start band, so one child
				// cannot report a hit in another child's zone.
				if (IsOnFacet(ii, temporaryPoint)) {
					ColoredPoint3D newPoint = new ColoredPoint3D(temporaryPoint.normal);
					// TryRaiseMax gates the update: the normal and FACET style are written only
					// when this child's height beats the best so far, so the highest hit over all
					// children wins.
					if (point.TryRaiseMax(temporaryPoint.Z - Offsets[ii])) {
						newPoint.Style = TopologyKind.FACET;
						point.normal = newPoint;
						check = true;
					}
				}
			}
		}
		return check;
	}

	public override bool EdgeHitTest(TrackedPoint point, Triangle2 triangle) {
		int ii;
		TrackedPoint temporaryPoint;
		bool check = false;
		for (ii = 0; ii < Children.Count; ii++) {
			temporaryPoint = point + new Coord3(0, 0, Offsets[ii]);
			if (Children[ii].EdgeHitTest(temporaryPoint, triangle)) {
				if (IsOnFacet(ii, temporaryPoint)) {
					ColoredPoint3D newPoint = new ColoredPoint3D(temporaryPoint.normal);
					// Same raise, test and lower order as ComputeFacetHit, but the winning contact
					// is marked EDGE.
					if (point.TryRaiseMax(temporaryPoint.Z - Offsets[ii])) {
						newPoint.Style = TopologyKind.EDGE;
						point.normal = newPoint;
						check = true;
					}
				}
			}
		}
		return check;
	}

	public override string ToString() {
		return String.Empty;
	}

	public override bool DrawVertices(SegmentSet segment, Boundary boundary, Triangle2 triangle) {
		int ii;
		bool check = false;
		// Hits are gathered first and merged afterwards, so the caller's boundary is untouched
		// while children are still being queried.
		System.Collections.Generic.List<Tuple<double, ColoredPoint3D>> hits = new System.Collections.Generic.List<Tuple<double, ColoredPoint3D>>();
		for (ii = 0; ii < Children.Count; ii++) {
			Boundary temporaryBoundary = new Boundary();
			SegmentSet shiftedSegment = new SegmentSet(segment);
			shiftedSegment.Start.Z = segment.Start.Z + Offsets[ii];
			shiftedSegment.End.Z = segment.End.Z + Offsets[ii];
			// Each child writes into a fresh Boundary for a copy of the segment raised by its
			// offset, so children never see one another's results.
			if (Children[ii].DrawVertices(shiftedSegment, temporaryBoundary, triangle)) {
				// Upper and lower contacts are checked separately; each is kept only if its height
				// above the original segment start falls in this child's end band.
				if (IsEndpointOf(ii, temporaryBoundary.UpperContact, segment)) {
					hits.Add(new Tuple<double, ColoredPoint3D>(temporaryBoundary.Upper, temporaryBoundary.UpperContact));
				}
				if (IsEndpointOf(ii, temporaryBoundary.LowerContact, segment)) {
					hits.Add(new Tuple<double, ColoredPoint3D>(temporaryBoundary.Lower, temporaryBoundary.LowerContact));
				}
			}
		}

		for (int jj = 0; jj < hits.Count; jj++) {
			boundary.Extend(hits[jj].Item1, hits[jj].Item2);
			check = true;
		}

		return check;
	}

	/// <summary>
	/// The range limits are ignored; both ranged variants run the full DrawVertices.
	/// </summary>
	public override bool DrawVerticesInYRange(SegmentSet segment, Boundary boundary, Triangle2 triangle, double min, double max) {
		return DrawVertices(segment, boundary, triangle);
	}

	public override bool DrawVerticesInXRange(SegmentSet segment, Boundary boundary, Triangle2 triangle, double min, double max) {
		return DrawVertices(segment, boundary, triangle);
	}

	public override bool DrawFace(SegmentSet segment, Boundary boundary, Triangle2 triangle) {
		int ii;
		bool check = false;
		System.Collections.Generic.List<Tuple<double, ColoredPoint3D>> hits = new System.Collections.Generic.List<Tuple<double, ColoredPoint3D>>();
		for (ii = 0; ii < Children.Count; ii++) {
			Boundary temporaryBoundary = new Boundary();
			SegmentSet shiftedSegment = new SegmentSet(segment);
			shiftedSegment.Start.Z = segment.Start.Z + Offsets[ii];
			shiftedSegment.End.Z = segment.End.Z + Offsets[ii];
			if (Children[ii].DrawFace(shiftedSegment, temporaryBoundary, triangle)) {
				if (IsEndpointOf(ii, temporaryBoundary.UpperContact, segment)) {
					hits.Add(new Tuple<double, ColoredPoint3D>(temporaryBoundary.Upper, temporaryBoundary.UpperContact));
				}
				if (IsEndpointOf(ii, temporaryBoundary.LowerContact, segment)) {
					hits.Add(new Tuple<double, ColoredPoint3D>(temporaryBoundary.Lower, temporaryBoundary.LowerContact));
				}
			}
		}

		for (int jj = 0; jj < hits.Count; jj++) {
			boundary.Extend(hits[jj].Item1, hits[jj].Item2);
			check = true;
		}

		return check;
	}

	public override bool DrawEdges(SegmentSet segment, Boundary boundary, Triangle2 triangle) {
		int ii;
		bool check = false;
		System.Collections.Generic.List<Tuple<double, ColoredPoint3D>> hits = new System.Collections.Generic.List<Tuple<double, ColoredPoint3D>>();
		for (ii = 0; ii < Children.Count; ii++) {
			Boundary temporaryBoundary = new Boundary();
			SegmentSet shiftedSegment = new SegmentSet(segment);
			shiftedSegment.Start.Z = segment.Start.Z + Offsets[ii];
			shiftedSegment.End.Z = segment.End.Z + Offsets[ii];
			if (Children[ii].DrawEdges(shiftedSegment, temporaryBoundary, triangle)) {
				if (IsEndpointOf(ii, temporaryBoundary.UpperContact, segment)) {
					hits.Add(new Tuple<double, ColoredPoint3D>(temporaryBoundary.Upper, temporaryBoundary.UpperContact));
				}
				if (IsEndpointOf(ii, temporaryBoundary.LowerContact, segment)) {
					hits.Add(new Tuple<double, ColoredPoint3D>(temporaryBoundary.Lower, temporaryBoundary.LowerContact));
				}
			}
		}

		for (int jj = 0; jj < hits.Count; jj++) {
			boundary.Extend(hits[jj].Item1, hits[jj].Item2);
			check = true;
		}

		return check;
	}

	/// <summary>
	/// Returns the first child whose start band holds z and falls back to child 0; callers need at
	/// least one child.
	/// </summary>
	protected int IndexOfStart(double z) {

		for (int ii = 0; ii < Children.Count; ii++) {
			if (WithinStartRange(ii, z))
				return ii;
		}
		return 0;
	}

	/// <summary>
	/// Like IndexOfStart over end positions, but falls back to the last child, so values above
	/// every band go to the top child.
	/// </summary>
	protected int IndexOfEnd(double z) {

		for (int ii = 0; ii < Children.Count; ii++) {
			if (WithinEndRange(ii, z))
				return ii;
		}
		return Children.Count - 1;
	}

	/// <summary>
	/// A child's band runs from the previous start position to its own, widened by 1e-6 at both
	/// ends; child 0 starts at zero. Start positions {1, 3} give child 1 the band [1 - 1e-6, 3 +
	/// 1e-6].
	/// </summary>
	protected bool WithinStartRange(int index, double z) {

		double min, max;
		if (index == 0)
			min = -1e-6;
		else
			min = StartPositions[index - 1] - 1.0E-06;

		max = StartPositions[index] + 1.0E-06;

		if ((min <= z) && (z <= max))
			return true;

		return false;
	}

	protected bool WithinEndRange(int index, double zAngle) {
		double min, max;
		if (index == 0)
			min = -1e-6;
		else
			min = EndPositions[index - 1] - 1.0E-06;

		max = EndPositions[index] + 1.0E-06;

		if ((min <= zAngle) && (zAngle <= max))
			return true;

		return false;
	}

	public override double GetHeightOffset(double angle) {

		int index = IndexOfStart(angle);
		// The child's height is lifted by its offset into this composite's frame.
		return Children[index].GetHeightOffset(angle) + Offsets[index];
	}

	public override double GetEdgeHalfWidth(double r) {

		int index = IndexOfEnd(r);
		// Here the offset is subtracted before the call, the inverse of GetHeightOffset.
		return Children[index].GetEdgeHalfWidth(r - Offsets[index]);
	}

	protected bool IsOnFacet(int index, TrackedPoint point) {
		bool check;
		double value, valueMin, valueMax;
		// A point with no recorded contact belongs to no child.
		if (point.normal.Style == TopologyKind.NONE) {
			check = false;
		} else {
			// The distance from the point to its recorded contact picks the band, with the same
			// limits as WithinStartRange.
			value = point.DistanceTo(point.normal);
			if (index == 0) {
				valueMin = -1e-6;
			} else {
				valueMin = StartPositions[index - 1] - 1.0E-06;
			}
			valueMax = StartPositions[index] + 1e-6;
			if (value < valueMin) {
				check = false;
			} else if (value > valueMax) {
				check = false;
			} else {
				check = true;
			}
		}
		return check;
	}

	protected bool IsEndpointOf(int index, ColoredPoint3D point, SegmentSet segment) {
		// The contact's height above the original, unshifted segment start selects the owning
		// child through IndexOfEnd.
		bool areEqual = index == IndexOfEnd(point.Z - segment.Start.Z);
		if (areEqual) {
			return true;
		} else {
			return false;
		}
	}

}
