/*
 * Keeps triangles in two hash sets. The primary set holds each distinct triangle once. The
 * secondary set holds repeats whose orientation compares as -1 against the primary comparer's last
 * triangle. Each set's comparer counts new entries, and when Grow reports true the set is rebuilt
 * by re-adding its items. Triangles come from grid rows, lists or another tracker, and primary
 * counts are written into an error catalog.
 */
using System.Collections.Generic;

#pragma warning disable 1591

internal class ElementSetTracker : ComponentBase {

	#region Fields

	private TetraElement element;
	private Triangle4.TriangleComparer primaryComparer = new Triangle4.TriangleComparer(8);
	private HashSet<Triangle4> primarySet = new HashSet<Triangle4>();
	private Triangle4.TriangleComparer secondaryComparer = new Triangle4.TriangleComparer(8);
	private HashSet<Triangle4> secondarySet = new HashSet<Triangle4>();

	#endregion Fields

	#region Constructors

	public ElementSetTracker(TetraElement owner, bool enabled) : base(enabled) {
		element = owner;
		// The field initializers build sets without comparers, so both sets are replaced here with
		// sets that use them.
		this.primarySet = new HashSet<Triangle4>(this.primaryComparer);
		this.secondarySet = new HashSet<Triangle4>(this.secondaryComparer);
	}

	#endregion Constructors

	#region Methods

	#region Methods (public override)
	public override void Mark(Configuration.ErrorCatalog catalog, bool orient = true) {
		this.ApplyRange(catalog.NodeFlags, catalog.FaceData, catalog.gwu, orient);
	}

	public void ApplyRange(UIntVector vector, PixelGrid first, PixelGrid second, bool orient) {
		this.Reset();
		// The progress total counts the second grid 1.5 times: heights 100 and 40 give 160.
		ProgressLog.zev((int)(first.GetHeight() + second.GetHeight() * 1.5));
		this.primaryComparer.Reset((int)second.GetHeight());
		// The sets are recreated after the primary comparer is reset, so they use its new state.
		// The secondary comparer is not reset.
		this.primarySet = new HashSet<Triangle4>(this.primaryComparer);
		this.secondarySet = new HashSet<Triangle4>(this.secondaryComparer);
		// The first grid goes through the inherited Mark with the vector, and only the second
		// grid's rows become triangles.
		this.Mark(vector, first, orient);
		this.AddRange(second, orient);
	}

	public override void Reset() {
		base.Reset();
		this.ClearAll();
	}
	#endregion

	#region Methods (public)

	public void MergeFrom(ElementSetTracker snapshot) {
		// Runs the base merge first, then unions both sets with the same counting and rebuild
		// steps as a single add.
		this.MergeInto(snapshot);
		foreach (Triangle4 triangle in snapshot.primarySet) {
			if (this.primarySet.Add(triangle)) {
				this.primaryComparer.EntryCount++;

				// When Grow reports true, the set is rebuilt from a copy so that each item is
				// re-added under the comparer's current state.
				if (this.primaryComparer.Grow()) {
					HashSet<Triangle4> copy = new HashSet<Triangle4>(this.primarySet);
					this.primarySet.Clear();
					foreach (Triangle4 item in copy) {
						this.primarySet.Add(item);
					}
				}
			}
		}
		foreach (Triangle4 triangle in snapshot.secondarySet) {
			if (this.secondarySet.Add(triangle)) {
				this.secondaryComparer.EntryCount++;

				if (this.secondaryComparer.Grow()) {
					HashSet<Triangle4> copy = new HashSet<Triangle4>(this.secondarySet);
					this.secondarySet.Clear();
					foreach (Triangle4 item in copy) {
						this.secondarySet.Add(item);
					}
				}
			}
		}
	}

	public HashSet<Triangle4> GetPrimaryElements() {
		return this.primarySet;
	}

	public uint GetTotalCount() {
		// A triangle can sit in both sets, so it counts twice here.
		return (uint)(this.primarySet.Count + this.secondarySet.Count);
	}

	public bool ContainsElement(Triangle4 triangle) {
		// With includeEndpoints, a triangle whose nodes are not all set counts as absent even when
		// the primary set holds it.
		if (this.includeEndpoints) {
			for (uint sides = triangle.CountSides(), index = 0; index < sides; index++) {
				if (!this.IsSet(triangle.NodeAt(index))) return false;
			}
		}

		return this.primarySet.Contains(triangle);
	}

	public bool TryAddElement(Triangle4 triangle, bool orient) {
		uint before = this.GetTotalCount();

		// Edges are added before the repeated-node check, so a degenerate triangle can still add
		// edges while returning false.
		if (this.includeEndpoints) {
			uint sides = Triangle4.ShortSideCount();
			for (uint index = 0; index < sides; index++) {
				this.AddPair(triangle.GetEdge(index), false);
			}
		}

		if (!triangle.HasDistinctNodes()) return false;

		System.Tuple<Triangle4, bool> added = new System.Tuple<Triangle4, bool>(triangle, this.primarySet.Add(triangle));

		if (added.Item2) {
			this.primaryComparer.EntryCount++;

			if (this.primaryComparer.Grow()) {
				HashSet<Triangle4> copy = new HashSet<Triangle4>(this.primarySet);
				this.primarySet.Clear();
				foreach (Triangle4 item in copy) {
					this.primarySet.Add(item);
				}
			}
		}

		// Only a repeat of a primary entry whose orientation compares as -1 goes to the secondary
		// set, and a repeat already there is ignored.
		if (orient && !added.Item2 && Triangle4.TriangleOrientation.CompareOrientation(this.primaryComparer.LastTriangle.GetIndices(), triangle.GetIndices()) == -1 && this.secondarySet.Add(triangle)) {
			this.secondaryComparer.EntryCount++;

			if (this.secondaryComparer.Grow()) {
				HashSet<Triangle4> copy = new HashSet<Triangle4>(this.secondarySet);
				this.secondarySet.Clear();
				foreach (Triangle4 item in copy) {
					this.secondarySet.Add(item);
				}
			}
		}

		// True when either set grew.
		return this.GetTotalCount() > before;
	}

	public uint AddRange(PixelGrid grid, bool orient) {
		uint before = this.GetTotalCount();
		uint rows = grid.GetHeight();
		uint pitch = grid.GetPitch();
		uint offset = grid.GetOffset();

		// Each row starts pitch entries after the previous one: offset 0 and pitch 4 put rows at
		// 0, 4 and 8.
		for (uint row = 0; row < rows; row++) {
			this.TryAddElement(new Triangle4(offset, grid), orient);
			offset += pitch;
		}

		return this.GetTotalCount() - before;
	}

	public void RemoveElement(Triangle4 triangle) {
		this.primarySet.Remove(triangle);
		this.secondarySet.Remove(triangle);
	}

	public void ClearAll() {
		this.primarySet.Clear();
		this.secondarySet.Clear();
	}

	public uint AddElements(List<Segment2> segments, bool orient) {
		uint count = 0;
		int index = 0;

		while (index != segments.Count) {
			if (this.AddPair(segments[index], orient))
				count++;
			index++;
		}

		return count;
	}

	public uint AddElements(List<Triangle4> triangles, bool orient) {
		uint count = 0;
		int index = 0;

		while (index != triangles.Count) {
			if (this.TryAddElement(triangles[index], orient))
				count++;
			index++;
		}

		return count;
	}

	/// <summary>
	/// Item1 tells whether the primary set holds an equal triangle. Item2 is the orientation
	/// comparison with that stored triangle, and stays 0 when the triangle is not found or a shared
	/// triangle exists in the secondary set.
	/// </summary>
	public System.Tuple<bool, int> FindElement(Triangle4 triangle) {
		Triangle4 found;
		this.primarySet.TryGetValue(triangle, out found);

		System.Tuple<bool, int> result = new System.Tuple<bool, int>(false, 0);

		result = new System.Tuple<bool, int>(found != null, result.Item2);

		if (result.Item1 && triangle.FindSharedTriangle(this.secondarySet) == null)
			result = new System.Tuple<bool, int>(result.Item1, Triangle4.TriangleOrientation.CompareOrientation(triangle.GetIndices(), found.GetIndices()));
		return result;
	}

	public override void FillCounts(Configuration.ErrorCatalog catalog) {
		base.FillCounts(catalog);
		// Both catalog counts use the primary set only.
		catalog.TetrasBefore = (uint)this.primarySet.Count;
	}

	public override void FillTotals(Configuration.ErrorCatalog catalog) {
		base.FillTotals(catalog);
		catalog.TetrasAfter = (uint)this.primarySet.Count;
	}

	public HashSet<Triangle4> GetPrimarySet() {
		return this.primarySet;
	}

	public HashSet<Triangle4> GetSecondarySet() {
		return this.secondarySet;
	}

	public override uint Extend(PixelGrid grid, bool orient = true) {
		return this.AddRange(grid, orient);
	}

	#endregion Methods (public)

	#endregion Methods
}
