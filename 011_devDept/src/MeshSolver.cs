using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Rebuilds a tetrahedral front by repeatedly queueing low-quality faces and picking the next
/// element by face count and quality.
/// </summary>
internal sealed class MeshSolver
{
	/// <summary>
	/// Shared scratch set of edges, used by FindSharedEdge and CountDistinctEdges and cleared
	/// before each returns a result.
	/// </summary>
	private HashSet<Segment2> candidateEdges = new HashSet<Segment2>(new Segment2.SegmentEqualityComparer(8));

	public MeshSolver() {}

	public void Solve(WorkBuffers degenerateMapper, Context2 elements, BitStore hasher,
		BitStore nodeElementList, BoundedWork vectorSet, MeshSettings tag, ElementSetTracker avoid,
		uint quadMeshTarget, IndexPredicate pool, BoundedRandom selector, double tol)
	{
		bool			stuck;
		uint			last;
		bool			emptyOK;
		UIntVector		wing;
		TetraElement	testVector = new TetraElement();

		wing = degenerateMapper.GetPrimary();
		emptyOK = true;

		// The shared-edge search is only tried when quadMeshTarget is 2 and DIM is 3; once it
		// fails it stays off for the rest of the call.
		stuck = ((quadMeshTarget == 2) &&
			(Convert.ToInt32(MeshConstants.DIM) == 3));

		// An empty primary front leaves nothing to rebuild, so the pool is not touched.
		if (wing.IsEmpty()) {
			return;
		}
		pool.Clear();
		// Drops front elements already in the pool, so each element is enqueued only once.
		RemoveQueued(wing, pool);

		BuildFront(degenerateMapper, nodeElementList, pool);
		EvaluateFront(degenerateMapper, elements, hasher, vectorSet, tag);

		// Boundary pairing needs a non-empty snapshot; with quadMeshTarget 0 it is skipped.
		if (quadMeshTarget > 0 && avoid.GetPrimarySet().Count != 0) {
			LinkCollinearBoundaries(degenerateMapper, elements, hasher, nodeElementList, vectorSet,
				tag, avoid, pool);
		}

		do {
			QueueLowQualityFaces(degenerateMapper, elements, hasher, nodeElementList, vectorSet,
				tag, pool, tol);
			// The value (uint)(-1) means no element was chosen in this pass.
			last = unchecked ((uint)(-1));

			if (stuck) {
				Segment2 besty = new Segment2();
				stuck = FindSharedEdge(degenerateMapper, hasher, nodeElementList,
					avoid, pool, ref besty, testVector);
				if (stuck) {
					last = SelectElement(degenerateMapper, besty, elements, hasher,
						vectorSet, tag, selector);
				}
			}

			// Once FindNextElement has returned (uint)(-1), emptyOK stays false and the fallback
			// search is never tried again.
			if (emptyOK && !stuck) {
				uint pgn = FindNextElement(degenerateMapper, hasher, pool, testVector);
				emptyOK = (pgn != unchecked ((uint)(-1)));
				if (emptyOK) {
					last = SelectElement(degenerateMapper, pgn, elements, hasher,
						vectorSet, tag, selector);
				}
			}

			if (stuck || emptyOK) {
				if (last != unchecked ((uint)(-1))) {
					pool.ClearIndex(last);
					ShiftFront(degenerateMapper, elements, hasher, nodeElementList,
						vectorSet, tag, pool);
				} else { degenerateMapper.Reset(); }
			}

		} while (last != unchecked ((uint)(-1)) && !wing.IsEmpty());

	}

	/// <summary>
	/// Enqueues every element whose secondary face quality is not above h, then shifts the front.
	/// This repeats until a pass enqueues nothing.
	/// </summary>
	private static void QueueLowQualityFaces(WorkBuffers a, Context2 b, BitStore c, BitStore d, BoundedWork e,
		MeshSettings f, IndexPredicate g, double h)
	{
		bool			rt;
		uint			m2;
		uint			j, pt, po;
		int				nbrNodes = Convert.ToInt32(MeshConstants.NBR_NODES);

		UIntVector it = a.GetSecondary();
		IDoubleVector values = a.GetValues();

		do {
			rt = false;

			pt = it.GetEndOffset();
			j = it.GetBaseOffset();
			po = values.GetStartIndex();

			while (j < pt) {
				// The negated comparison also treats a NaN quality as low.
				if (!(values.GetAt(po) > h)) {
					// Secondary entries encode element*NBR_NODES+face, so dividing gives the
					// element. For example, entry 13 is element 3.
					m2 = Convert.ToUInt32((long)it.GetValueAt(j) / nbrNodes);
					g.ClearIndex(m2);
					rt = true;
				}
				++j;
				++po;
			}

			if (rt) {
				ShiftFront(a, b, c, d, e, f, g);
			}
		} while (rt && !it.IsEmpty());
	}

	// This routine removes any nodes from the front wing that have already
	// been enqueued onto work, and enqueues the remaining ones.

	private static void RemoveQueued(UIntVector wing, IndexPredicate work)
	{
		uint	first;
		uint	j;
		uint	k;
		uint	bj;

		first = wing.GetBaseOffset();
		j = first;
		k = wing.GetEndOffset();
		bj = j;

		for (; j < k; ++j) {
			if (!work.Contains(wing.GetValueAt(j))) {
				work.Add(wing.GetValueAt(j));
				wing.SetAt(bj, wing.GetValueAt(j));
				++bj;
			}
		}

		// Compacts in place. bj counts the kept entries from the base, so the new length is bj
		// minus first.
		wing.Resize(bj - first);
	}

	// This routine shifts the front wing using the work queue. The faces
	// generated are appended to the secondary front with their qualities.

	private static void ShiftFront(WorkBuffers a, Context2 b, BitStore c, BitStore d, BoundedWork e,
		MeshSettings f, IndexPredicate g)
	{
		uint				i2;
		uint 				bj, bk;
		uint				ll;

		UIntVector wing = a.GetSecondary();
		UIntVector wing2 = a.GetPrimary();
		UIntVector cd1 = a.Tertiary;

		uint	iter, iter2, iter3;
		uint	cdi;
		uint	awing, awing2;
		uint	ll2, ll3, ll4;

		IDoubleVector z = a.GetValues();

		ll2 = wing2.GetEndOffset();
		ll3 = wing.GetEndOffset();

		iter = wing2.GetBaseOffset();
		iter2 = wing.GetBaseOffset();
		cdi = z.GetStartIndex();
		ll4 = Convert.ToUInt32(MeshConstants.NBR_NODES);

		bj = iter2;
		bk = cdi;
		while (iter2 < ll3) {
			i2 = wing.GetValueAt(iter2) / ll4;
			if (g.Contains(i2)) {
				wing.SetAt(bj, wing.GetValueAt(iter2));
				++bj;
				// Values are compacted in the same order as the faces, so face i keeps quality i.
				z.SetAt(bk, z.GetAt(cdi));
				++bk;
			}
			++iter2;++cdi;
		}
		wing.Resize(bj - wing.GetBaseOffset());
		z.Resize(bk - z.GetStartIndex());

		iter2 = cd1.GetBaseOffset();
		ll3 = cd1.GetEndOffset();
		bj = iter2;
		while (iter2 < ll3) {
			i2 = cd1.GetValueAt(iter2) / ll4;
			if (g.Contains(i2)) {
				cd1.SetAt(bj, cd1.GetValueAt(iter2));
				++bj;
			}
			++iter2;
		}
		cd1.Resize(bj - cd1.GetBaseOffset());

		bj = iter;
		for (; iter < ll2; ++iter) {
			i2 = wing2.GetValueAt(iter);
			if (g.Contains(i2)) {
				wing2.SetAt(bj, wing2.GetValueAt(iter));
				++bj;
			}
			else {
				ll = d.RowOffset(i2);
				iter3 = 0;
				while (iter3 < ll4) {
					uint nbr = d.GetValueAt(ll);
					if (nbr != unchecked
							((uint)(-1))
							&& g.Contains(nbr)) {
						awing = d.RowOffset(nbr);
						// len is the local index of the shared face within the neighbour's row.
						// Together with nbr it gives the encoded face nbr*4+len.
						uint len = (uint)ArrayFiller.Find((PixelGrid)d, Convert.ToInt32(awing),
							Convert.ToInt32(awing) +
							Convert.ToInt32(MeshConstants.NBR_NODES), wing2.GetValueAt(iter)) - awing;
						awing2 = nbr * ll4 + len;

						cdi = awing2;
						// The face is added only if it is not already in the tertiary list,
						// because a search that reaches the end means it was not found.
						if (ArrayFiller.Find(cd1, Convert.ToInt32(cd1.GetBaseOffset()),
							Convert.ToInt32(cd1.GetEndOffset()), cdi)
							== cd1.GetEndOffset())
						{
							double elem = EvaluateFace(b, c, e, f, awing2,
								a.Generation);
							cdi = awing2;
							wing.Append(cdi);
							z.Add(elem);
						}
					}
					++iter3;++ll;
				}
			}
		}
		wing2.Resize(bj - wing2.GetBaseOffset());
	}

	/// <summary>
	/// Clears the secondary and tertiary lists, then adds each face of a primary element whose
	/// neighbour is absent ((uint)(-1)) or not in the pool.
	/// </summary>
	private static void BuildFront(WorkBuffers a, BitStore c, IndexPredicate d)
	{
		UIntVector		wing;
		uint			j;
		uint			k;
		uint			gg;
		uint			c2, nn, ll;

		wing = a.GetPrimary();
		var wing2 = a.GetSecondary();
		var cd1 = a.Tertiary;

		uint			ll2;
		uint			ll3;

		ll2 = wing.GetEndOffset();
		ll3 = Convert.ToUInt32(MeshConstants.NBR_NODES);

		wing2.Clear();
		cd1.Clear();

		for (j = wing.GetBaseOffset(); j < ll2; ++j) {
			k = wing.GetValueAt(j);
			gg = c.RowOffset(k);

			c2 = k*ll3;
			for (nn = 0; nn < ll3; ++nn) {
				ll = c.GetValueAt(gg);
				if (ll == unchecked ((uint)(-1)) ||
						!d.Contains(ll)) {
					wing2.Append(c2 + nn);
				}
				++gg;
			}
		}
	}

	// This routine evaluates the quality of every face of the secondary front.

	private static void EvaluateFront(WorkBuffers a, Context2 b, BitStore c, BoundedWork d, MeshSettings e)
	{
		var wing = a.GetSecondary();
		var CM3 = a.GetValues();

		// Values are cleared and resized to match the secondary front one to one.
		CM3.Clear();
		CM3.Resize(wing.GetLength());

		uint	wing2 = wing.GetBaseOffset();
		uint	CM31 = CM3.GetStartIndex();

		while (wing2 < wing.GetEndOffset()) {
			double elem = EvaluateFace(b, c, d, e, wing.GetValueAt(wing2), a.Generation);
			CM3.SetAt(CM31, elem);
			++wing2;
			++CM31;
		}
	}

	private static double EvaluateFace(Context2 a, BitStore b, BoundedWork c,
		MeshSettings d, uint i, uint polarity)
	{
		uint CM2 = Convert.ToUInt32(MeshConstants.NBR_NODES);
		uint[] sm = new uint[4];

		// i encodes element*NBR_NODES+local face. For example, i=9 gives element 2, face 1.
		uint i1 = i/CM2;
		uint i2 = i%CM2;
		var bq = b.RowOffset(i1);
		sm[0] = polarity;
		TetraElement.ExclusiveNodes(i2, bq, b, 1, sm);

		return EvaluateElement(a, c, d, sm);
	}

	private static double EvaluateElement(Context2 a, BoundedWork b, MeshSettings c, uint[] qm)
	{
		TetraElement qm2 = new TetraElement(0x0, qm);
		return c.vqw((Geometry2)a, b, qm2);
	}

	// Here boundary faces whose nodes lie almost entirely on the snapshot
	// are paired with their queued neighbours, and the qualities of both
	// sides are stored.

	private static void LinkCollinearBoundaries(WorkBuffers a, Context2 b, BitStore c, BitStore d, BoundedWork e,
		MeshSettings f, ElementSetTracker g, IndexPredicate h)
	{
		var wing = a.GetPrimary();
		var cd1 = a.GetSecondary();
		var cd2 = a.GetValues();
		var cd3 = a.Tertiary;

		Triangle4 tri = new Triangle4();
		uint hh;
		uint jj;
		uint mm;
		uint[] qm = new uint[4];
		uint[] vecs = new uint[4];

		uint	k;

		var slewn = wing.GetEndOffset();

		uint NBR_NODES = Convert.ToUInt32(MeshConstants.NBR_NODES);
		// NBR_FACES is taken from NBR_NODES, and both are 4 for a tetrahedron.
		uint NBR_FACES = Convert.ToUInt32(MeshConstants.NBR_NODES);

		if (wing.GetLength() < 2) {
			return;
		}

		qm[0] = a.Generation;
		for (k = wing.GetBaseOffset(); k < slewn; ++k) {
			uint i = wing.GetValueAt(k);

			mm = c.RowOffset(i);
			ArrayHelpers.FillUintArray(vecs, 0);

			for (jj = 0; jj < NBR_NODES; ++jj) {
				if (g.IsSet(c.GetValueAt(mm + jj))) {
					vecs[jj] = 1;
				}
			}

			uint vm = VectorMath.Sum(vecs);

			// At least three of the four nodes lie on the snapshot.
			if (vm >= NBR_NODES - 1) {
				uint	u;
				u = d.RowOffset(i);

				for (hh = 0; hh < NBR_FACES; ++hh) {
					uint j = d.GetValueAt(u);
					++u;

					// j <= i makes each pair be handled once. The face opposite node hh must have
					// all three of its nodes on the snapshot.
					if (j <= i && vm - vecs[hh] == NBR_NODES - 1 &&
						h.Contains(j)) {

						tri = new Triangle4();
						TetraElement.ExclusiveNodes(hh, mm, c, 0, tri.GetIndices());

						if (g.ContainsElement(tri)) {
							uint	x;
							uint	len;
							double	oo;
							double	qq;

							x = d.RowOffset(j);
							len = Convert.ToUInt32(ArrayFiller.Find((PixelGrid)d,
								Convert.ToInt32(x),
								Convert.ToInt32(x + NBR_FACES), i) - x);

							cd1.Append(i * NBR_FACES + hh, j * NBR_FACES + len);
							cd3.Append(i * NBR_FACES + hh, j * NBR_FACES + len);
							VectorKernels.CopyStrided(0, tri.GetIndices(), 1, qm, NBR_NODES - 1);

							oo = EvaluateElement(b, e, f, qm);
							// A zero quality on the first side gives qq as -0. If either side is
							// zero, both are stored as zero.
							qq = -oo;

							if (oo != 0) {
								TetraElement.ExclusiveNodes(len, c.RowOffset(j), c, 1, qm);
								qq = EvaluateElement(b, e, f, qm);

								if (qq == 0) {
									oo = 0;
								}
							}

							// Two entries are appended per pair, so the value list keeps in step
							// with the two appended face entries.
							cd2.Append(oo, qq);
						}
					}
				}
			}
		}
	}

	// This routine collects the snapshot edges of front elements that are
	// not yet covered by the secondary front and returns the best one.

	private bool FindSharedEdge(WorkBuffers a, BitStore b, BitStore c, ElementSetTracker d,
		IndexPredicate e, ref Segment2 f, TetraElement g)
	{
		var wing = a.GetPrimary();
		var cd1 = a.GetSecondary();

		var fSize = wing.GetLength();
		var rf2 = cd1.GetLength();

		uint[] vecs = new uint[4];
		uint[] pvecs = new uint[4];
		var wing2 = cd1.GetEndOffset();
		var awing = wing.GetEndOffset();
		var qx = 0u;
		var other = 0u;

		uint	j;
		uint	j2;

		Triangle4 edges;
		uint nbrBounds;
		uint NBR_NODES;
		uint NBR_FACES;

		NBR_NODES = Convert.ToUInt32(MeshConstants.NBR_NODES);
		NBR_FACES = Convert.ToUInt32(MeshConstants.NBR_NODES);

		// The search is refused when the secondary front is too large compared with the primary.
		if (4*fSize < rf2 + 4) { return false; }

		// The scan starts at the base plus one, so the first entry is skipped.
		for (j = wing.GetBaseOffset() + 1; j < awing; ++j) {
			uint i;

			i = wing.GetValueAt(j);

			var mm = b.RowOffset(i);
			uint nbr = 0;

			ArrayHelpers.FillUintArray(vecs, 0);
			uint ii = 0;
			while (ii < NBR_NODES) {
				if (d.IsSet(b.GetValueAt(mm + ii))) {
					{ vecs[ii] = 1; ++nbr; }
				}
				++ii;
			}

			// An edge needs at least two snapshot nodes in the element.
			if (nbr >= 2) {
				uint	v2;
				ArrayHelpers.FillUintArray(pvecs, 0);
				v2 = c.RowOffset(i);

				qx = 0;
				while (qx < NBR_FACES) {
					uint v = c.GetValueAt(v2);
					++v2;

					if (nbr - vecs[qx] >= 2 &&
						e.Contains(v)) {
						uint	jj;

						pvecs[qx] = 1;
						for (jj = 0; jj < qx; ++jj) {
							if (pvecs[jj] != 0) {
								TetraElement.SortN(qx, jj, ref ii, ref other);
								if (vecs[ii]+vecs[other] >= 2) {
									f = new Segment2(b.GetValueAt(mm + ii), b.GetValueAt(mm + other));
									if (d.IsSet(f)) {
										this.candidateEdges.Add(f);
									}
								}
							}
						}
					}
					++qx;
				}
			}
		}

		// Removes every edge already covered by a secondary face, leaving only uncovered
		// candidates.
		for (j2 = cd1.GetBaseOffset() + 1; j2 < wing2; ++j2) {
			if (this.candidateEdges.Count == 0)
				return false;

			uint i = cd1.GetValueAt(j2)/NBR_FACES;
			qx = cd1.GetValueAt(j2)%NBR_FACES;
			var mm = b.RowOffset(i);

			edges = new Triangle4();
			TetraElement.ExclusiveNodes(qx, mm, b, 0, edges.GetIndices());

			for (nbrBounds = 0; nbrBounds < 3; ++nbrBounds) {
				this.candidateEdges.Remove(edges.GetEdge(nbrBounds));
			}
		}

		if (this.candidateEdges.Count == 0)
			return false;

		// The set is cleared after the pick so the next call starts empty.
		f = this.candidateEdges.ElementAt(MeshUtilities.IndexOfMinimum(this.candidateEdges));
		this.candidateEdges.Clear();

		return true;
	}

	private uint FindNextElement(WorkBuffers a, BitStore b, IndexPredicate c, TetraElement d)
	{
		var wing2 = a.GetPrimary();
		var cd1 = a.GetSecondary();
		var cd2 = a.GetValues();

		uint fsz, cd1sz;
		uint	ii;

		var wing = wing2.GetEndOffset();

		fsz = wing2.GetLength();
		cd1sz = cd1.GetLength();

		var wing3 = 0U;
		var laat = unchecked ((uint)(-1));

		uint NBR_NODES = Convert.ToUInt32(MeshConstants.NBR_NODES);

		// The value (uint)(-1) means stop, and (uint)(-2) means the front fails a size or parity
		// check.
		if (4*fsz < cd1sz + 6) {
			return unchecked ((uint)(-1));
		}

		if (3*fsz + 1 < cd1sz) {
			return unchecked ((uint)(-2));
		}

		if (2*fsz + 2 < cd1sz) {
			return unchecked ((uint)(-2));
		}

		// An odd face count cannot pass.
		if ((cd1sz & 1) == 1) {
			return unchecked ((uint)(-2));
		}

		c.Clear();
		wing3 = MarkFaceNodes(cd1, b, c);

		// The marked node count has to equal half the face count plus two.
		if (2*wing3 == cd1sz + 4) {
			for (ii = wing2.GetBaseOffset() + 1; ii < wing; ++ii) {
				uint nn = b.RowOffset(wing2.GetValueAt(ii));
				uint i1 = 0;
				uint i4;

				while (i1 < NBR_NODES) {
					i4 = b.GetValueAt(nn);
					if (!c.Contains(i4)) {
						laat = i4;
					}
					++i1;++nn;
				}
				if (laat != unchecked ((uint)(-1))) { break; }
			}
		}
		else {
			laat = unchecked ((uint)(-2));
		}

		// When all values are under 1e-10, the distinct edge count must be exactly 1.5 times the
		// face count.
		if (laat == unchecked ((uint)(-1)) &&
			VectorMath.Max(cd2) < 1e-10) {
			uint nbr;

			nbr = CountDistinctEdges(cd1, b, d);
			if (2 * nbr != 3 * cd1sz) {
				laat = unchecked ((uint)(-2));
			}
		}

		c.Clear();
		// The pool is cleared and reloaded from the primary front, because MarkFaceNodes filled it
		// with nodes.
		c.MarkSetAdding(wing2.GetBaseOffset(), wing, 0x0, wing2);

		return laat;
	}

	/// <summary>
	/// Walks the front from a random start. It prefers the element with the most secondary faces,
	/// and on a tie the lower quality. Returns (uint)(-1) if none contains b.
	/// </summary>
	private static uint SelectElement(WorkBuffers a, uint b, Context2 c, BitStore d, BoundedWork e,
		MeshSettings f, BoundedRandom g)
	{
		var wing = a.GetPrimary();
		var kfsize = wing.GetLength();

		double ladderVal = 1.0;
		double gainVal = 1.0;

		TetraElement testVector = new TetraElement();

		uint buildUpIter = 0;
		uint ij = unchecked ((uint)(-1));
		uint ladder = 0;

		if (kfsize >= 2) {
			buildUpIter = g.NextBounded(kfsize);
		}

		for (uint siter = 0; siter < kfsize; ++siter) {
			uint j = wing[buildUpIter % kfsize];
			testVector = new TetraElement(d.RowOffset(j), (PixelGrid)d);

			if (testVector.ntw(b)) {
				uint m0 = CountFaces(j, a.GetSecondary());
				if (m0 >= ladder) {
					ladderVal = f.vqw((Geometry2)c, e, testVector);
					// Values under 1e-12 are treated as zero so ties compare equal.
					if (Math.Abs(ladderVal) < 0.000000000001) {
						ladderVal = 0;
					}
					if (m0 > ladder || ((m0 == ladder) &&
							(ladderVal < gainVal)))
					{
						ladder = m0;
						gainVal = ladderVal;
						ij = j;
					}
				}
			}
			++buildUpIter;
		}

		return ij;
	}

	/// <summary>
	/// Same as the other overload, but the element must contain edge b.
	/// </summary>
	private static uint SelectElement(WorkBuffers a, Segment2 b, Context2 c, BitStore d,
		BoundedWork e, MeshSettings f, BoundedRandom g)
	{
		double ladderVal = 1.0;
		double gainVal = 1.0;

		TetraElement testVector = new TetraElement();

		var wing = a.GetPrimary();
		var fsz = wing.GetLength();

		uint buildUpIter = 0;
		uint ij = unchecked ((uint)(-1));

		uint ladder = 0;

		if (fsz >= 2) {
			buildUpIter = g.NextBounded(fsz);
		}

		for (uint siter = 0; siter < fsz; ++siter) {
			uint j = wing[buildUpIter % fsz];
			testVector = new TetraElement(d.RowOffset(j), (PixelGrid)d);

			if (testVector.ntw(b)) {
				var m0 = CountFaces(j, a.GetSecondary());
				if (m0 >= ladder) {
					ladderVal = f.vqw((Geometry2)c, e, testVector);

					if (Math.Abs(ladderVal) < 0.000000000001) {
						ladderVal = 0;
					}

					if (m0 > ladder ||
						((m0 == ladder) && (ladderVal < gainVal))) {

						ladder = m0;
						gainVal = ladderVal;
						ij = j;
					}
				}
			}
			++buildUpIter;
		}
		return ij;
	}

	/// <summary>
	/// Marks the nodes of each face except the node opposite it, and returns how many were new.
	/// </summary>
	private static uint MarkFaceNodes(UIntVector wing, BitStore c, IndexPredicate d)
	{
		uint e, ff, j, k;

		uint NBR_NODES = Convert.ToUInt32(MeshConstants.NBR_NODES);
		uint node;

		uint ret = Convert.ToUInt32(MeshConstants.NBR_NODES);

		uint m = wing.GetEndOffset();

		j = 0;
		for (e = wing.GetBaseOffset() + 1; e < m; ++e) {
			uint c2 = wing[e] / NBR_NODES;
			uint nn = wing[e] % NBR_NODES;

			k = c.RowOffset(c2);

			ff = 0;
			while (ff < ret) {
				node = c.GetValueAt(k);

				if (ff != nn && !d.Contains(node)) {
					d.Add(node);
					++j;
				}
				++ff;++k;
			}
		}
		return j;
	}

	/// <summary>
	/// Counts the secondary faces that belong to element i.
	/// </summary>
	private static uint CountFaces(uint i, UIntVector cd2)
	{
		uint l = cd2.GetEndOffset();
		uint ret = 0;
		uint NBR_NODES = Convert.ToUInt32(MeshConstants.NBR_NODES);

		for (uint i2 = cd2.GetBaseOffset(); i2 < l; ++i2) {
			if (cd2[i2]/NBR_NODES == i) {
				++ret;
			}
		}

		return ret;
	}

	// This routine counts the distinct edges of the faces in wing.

	private uint CountDistinctEdges(UIntVector wing, BitStore b, TetraElement c)
	{
		var m = wing.GetEndOffset();
		Triangle4 qm;

		uint NBR_FACES = Convert.ToUInt32(MeshConstants.NBR_NODES);
		for (uint i = wing.GetBaseOffset() + 1; i < m; ++i) {
			var i2 = wing[i]/NBR_FACES;
			var ii = wing[i]%NBR_FACES;
			var mm = b.RowOffset(i2);

			qm = new Triangle4();
			TetraElement.ExclusiveNodes(ii, mm, b, 0, qm.GetIndices());

			for (uint jj = 0; jj < 3; ++jj) {
				this.candidateEdges.Add(qm.GetEdge(jj));
			}
		}

		var nn = Convert.ToUInt32(this.candidateEdges.Count);
		this.candidateEdges.Clear();
		return nn;
	}

	public enum MeshConstants  {  DIM = 3,
							NBR_NODES = 4,
							NBR_BOUNDARIES = 4,
							NBR_EDGES = 6
						}

}
