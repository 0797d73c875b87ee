using System;

/// <summary>
/// Four-node tetrahedral element.
/// </summary>
internal sealed partial class TetraElement : ConfigHost
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class.
	/// </summary>
	public TetraElement()
	{
		this.Nodes = new uint[4];
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class using constant indices.
	/// </summary>
	/// <param name="c">index</param>
	public TetraElement(uint c)
	{
		this.Nodes = new uint[] { c, c, c, c };
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class by using 4 constant indices.
	/// </summary>
	/// <param name="c">0th index</param>
	/// <param name="d">1st index</param>
	/// <param name="e">2nd index</param>
	/// <param name="f">3rd index</param>
	public TetraElement(uint c, uint d, uint e, uint f)
	{
		this.Nodes = new uint[] { c, d, e, f };
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class from two segments.
	/// </summary>
	/// <param name="c0">segment giving the 0th and 1st index</param>
	/// <param name="c1">segment giving the 2nd and 3rd index</param>
	public TetraElement(Segment2 c0, Segment2 c1)
	{
		this.Nodes = new uint[4];
		VectorKernels.CopyPair(0u, c0.GetIndices(), 0u, this.Nodes);
		VectorKernels.CopyPair(0u, c1.GetIndices(), 2u, this.Nodes);
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class from a triangle and a fourth index.
	/// </summary>
	public TetraElement(Triangle4 c0, uint c1)
	{
		this.Nodes = new uint[4];
		VectorKernels.CopyThree(0u, c0.GetIndices(), 0u, this.Nodes);
		this.Nodes[3] = c1;
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class from a position in an index list.
	/// </summary>
	/// <param name="c">start position</param>
	/// <param name="c0">index list</param>
	public TetraElement(uint c, UIntVector c0)
	{
		this.Nodes = ArrayHelpers.ReadUintArray(c, c0, 4u);
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class from a position in an index grid.
	/// </summary>
	/// <param name="c">start position</param>
	/// <param name="c0">index grid</param>
	public TetraElement(uint c, PixelGrid c0)
	{
		this.Nodes = new uint[4];
		VectorKernels.CopyStrided(c, c0, 0u, this.Nodes, (uint)this.Nodes.Length);
	}

	/// <summary>
	/// Initializes a new instance of the <c>TetraElement</c> class from a position in an index array.
	/// </summary>
	/// <param name="c">start position</param>
	/// <param name="c0">index array</param>
	public TetraElement(uint c, uint[] c0)
	{
		this.Nodes = new uint[4];
		VectorKernels.CopyStrided(c, c0, 0u, this.Nodes, (uint)this.Nodes.Length);
	}

	#endregion

	#region Public methods

	public override uint GetVertexCount()
	{
		return Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
	}

	public override uint GetSideTotal()
	{
		return 4;
	}

	/// <summary>
	/// Gets the number of faces of the tetrahedron.
	/// </summary>
	public static uint VertexCount()
	{
		return Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
	}

	/// <summary>
	/// Gets the index at a given position.
	/// </summary>
	/// <param name="i">index position of an array</param>
	public uint GetIndex(uint i)
	{
		return this.Nodes[i];
	}

	/// <summary>
	/// Sets the index at the n-th position.
	/// </summary>
	/// <param name="i">the position at which to set the index</param>
	/// <param name="c">the index value to set</param>
	public void SetIndex(uint i, uint c)
	{
		this.Nodes[i] = c;
	}

	/// <summary>
	/// Local position of a node in this tetrahedron.
	/// </summary>
	public uint WhichN(uint index)
	{
		return WhichN(index, 0, Nodes);
	}

	/// <summary>
	/// Writes the two tangential nodes of a local edge into an array.
	/// </summary>
	public uint NodesTangentialIndex(uint i, uint pos, uint[] c)
	{
		return NodesTangentialIndex(i, 0, Nodes, pos, c);
	}

	/// <summary>
	/// Writes the two tangential nodes of a local edge into a segment.
	/// </summary>
	public void NodesTangentialIndex(uint i, Segment2 segment)
	{
		NodesTangentialIndex(i, 0, Nodes, 0, segment.GetIndices());
	}

	/// <summary>
	/// Whether the segment is an edge of this tetrahedron.
	/// </summary>
	public bool Contains(Segment2 segment)
	{
		return Contains(segment, 0, Nodes);
	}

	/// <summary>
	/// Writes the nodes of a local face into an array.
	/// </summary>
	public uint NodeIndicesFromNodeIndices(uint i, uint pos, uint[] indices)
	{
		return NodeIndicesFromNodeIndices(i, 0, Nodes, pos, indices);
	}

	/// <summary>
	/// Writes the nodes of a local face, i.e. all nodes but the i-th, into an array.
	/// </summary>
	public uint ExclusiveNodes(uint i, uint pos, uint[] indices)
	{
		return NodeIndicesFromNodeIndices(i, 0, Nodes, pos, indices);
	}

	/// <summary>
	/// Writes the nodes of a local face into a triangle.
	/// </summary>
	public void NodeIndicesFromNodeIndices(uint i, Triangle4 triangle)
	{
		NodeIndicesFromNodeIndices(i, 0, Nodes, 0, triangle.GetIndices());
	}

	/// <summary>
	/// Writes the nodes of a local face, i.e. all nodes but the i-th, into a triangle.
	/// </summary>
	public void ExclusiveNodes(uint i, Triangle4 triangle)
	{
		NodeIndicesFromNodeIndices(i, 0, Nodes, 0, triangle.GetIndices());
	}

	public double Measure(Matrix2 c0)
	{
		return Measure(c0, 0, Nodes);
	}

	/// <summary>
	/// Whether the node is one of this tetrahedron's nodes.
	/// </summary>
	public bool Contains(uint index)
	{
		return Contains(index, 0, Nodes);
	}

	/// <summary>
	/// Whether the node is one of the four nodes starting at the index base.
	/// </summary>
	public static bool Contains(uint index, uint indexBase, PixelGrid np)
	{
		return index == np[indexBase] || index == np[indexBase + 1] || index == np[indexBase + 2] || index == np[indexBase + 3];
	}

	/// <summary>
	/// Whether the node is one of the four nodes starting at the index base.
	/// </summary>
	public static bool Contains(uint index, uint indexBase, uint[] np)
	{
		return index == np[indexBase] || index == np[indexBase + 1] || index == np[indexBase + 2] || index == np[indexBase + 3];
	}

	public override double ComputeQuality(Geometry2 c0)
	{
		return ComputeQuality(c0, 0, Nodes);
	}

	public double ComputeQuality(Matrix2 c0)
	{
		return ComputeQuality(c0, 0, Nodes);
	}

	/// <summary>
	/// Size.
	/// </summary>
	public double Size(Geometry2 ignored)
	{
		return 1.0;
	}

	#endregion

	#region Constants

	/// <summary>
	/// Row i lists the three nodes of face i, which is every node except node i. Example: face 0 is
	/// nodes {1, 2, 3}.
	/// </summary>
	private static readonly uint[,] TetrahedronFourCorner = new uint[,]
	{
		{ 1, 2, 3 },
		{ 2, 0, 3 },
		{ 1, 3, 0 },
		{ 2, 1, 0 },
	};

	#endregion

	#region Static methods

	/// <summary>
	/// Maximum length.
	/// </summary>
	public static double TairuLengthMax()
	{
		return 0.2;
	}

	/// <summary>
	/// Maximum shape value.
	/// </summary>
	public static double TairuShapeMax()
	{
		return 0.8164965809277261;
	}

	/// <summary>
	/// Six times the volume of a regular tetrahedron with the given edge length.
	/// </summary>
	public static double Product(double dim)
	{
		return dim * dim * dim * 0.7071067811865476;
	}

	/// <summary>
	/// Minimum radius.
	/// </summary>
	public static double MinimumRadius()
	{
		return 0.6283185307179586;
	}

	/// <summary>
	/// Default minimum radius.
	/// </summary>
	public static double DefaultMinimumRadius()
	{
		return MinimumRadius();
	}

	/// <summary>
	/// Default minimum radius; the arguments are not used.
	/// </summary>
	/// <param name="nodeIterator">tetrahedron or triangle node iterator</param>
	/// <param name="df">d.f.</param>
	public static double MinimumRadius<NodeIterator>(NodeIterator nodeIterator, uint df)
	{
		return DefaultMinimumRadius();
	}

	#endregion

	/// <summary>
	/// Number of boundaries.
	/// </summary>
	public static uint NbrBoundariesFromHere(uint c)
	{
		return Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
	}
	/// <summary>
	/// Number of edges.
	/// </summary>
	public static uint NbrEdgesFromHere(uint c)
	{
		return Convert.ToUInt32(TetraTopology.NBR_EDGES);
	}
	/// <summary>
	/// Number of nodes.
	/// </summary>
	public uint NFromHere(uint c)
	{
		return 4;
	}

	/// <summary>
	///  Finds the local position of a node among the four nodes starting at the index base.
	/// </summary>
	/// <param name="index">node</param>
	/// <param name="indexBase">index base</param>
	/// <param name="np">node pointer array</param>
	/// <returns>local position, or uint.MaxValue if not found</returns>
	public static uint WhichN(uint index, uint indexBase, uint[] np)
	{
		uint n = uint.MaxValue;
		uint j = Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
		// The loop stops at the first match, so with repeated nodes the lowest local position is
		// returned.
		for (uint k = 0; k < j && n == uint.MaxValue; k++)
		{
			if (index == np[indexBase])
			{
				n = k;
			}

			indexBase++;
		}
		return n;
	}

	/// <summary>
	///  Finds the local position of a node among the four nodes starting at the index base.
	/// </summary>
	/// <param name="index">node</param>
	/// <param name="indexBase">index base</param>
	/// <param name="nbrBoundaries">node pointer grid</param>
	/// <returns>local position, or uint.MaxValue if not found</returns>
	public static uint WhichN(uint index, uint indexBase, PixelGrid nbrBoundaries)
	{
		uint n = uint.MaxValue;

		uint j = Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);

		for (uint k = 0; k < j && n == uint.MaxValue; k++)
		{
			if (index == nbrBoundaries[indexBase])
			{
				n = k;
			}

			indexBase++;
		}

		return n;
	}

	/// <summary>
	/// Local edge of a tetrahedron formed by a pair of its nodes.
	/// </summary>
	/// <returns>local edge number, or uint.MaxValue</returns>
	public static uint WhichF(uint index0, uint index1, uint indexBase, Geometry2 nbrBoundaries, UIntVector edgeBoundaries)
	{
		uint f = uint.MaxValue;
		uint e0 = uint.MaxValue;
		uint e1 = uint.MaxValue;
		uint nbrBoundariesStart = Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
		for (uint k = 0; k < nbrBoundariesStart; k++, indexBase++)
		{
			double index = nbrBoundaries.GetAt(indexBase);
			// The else means that when index0 and index1 are equal, only e0 is set, and the result
			// is uint.MaxValue.
			if (index0 == index)
			{
				e0 = k;
			}
			else if (index1 == index)
			{
				e1 = k;
			}
		}
		// The nodes are ordered first so the formulas below only handle e0 < e1. If either node is
		// missing it stays uint.MaxValue, and after the swap e1 is uint.MaxValue, so neither
		// branch matches.
		if (e0 > e1)
		{
			ArrayFiller.Swap<uint>(ref e0, ref e1);
		}
		if (e1 < 3)
		{
			// For two nodes among the first three, the edge number is the third node not in the
			// pair. Edges touching node 3 are numbered 3 + the other node. For example, nodes
			// (0,2) give edge 1, and nodes (1,3) give edge 4.
			f = 3 - (e0 + e1);
		}
		else if (e1 == 3)
		{
			f = 3 + e0;
		}
		return f;
	}

	/// <summary>
	/// Local edge of a tetrahedron formed by a pair of its nodes.
	/// </summary>
	/// <returns>local edge number, or uint.MaxValue</returns>
	public static uint WhichF(uint index0, uint index1, uint indexBase, uint[] nbrBoundaries)
	{
		uint f = uint.MaxValue;
		uint e0 = uint.MaxValue;
		uint e1 = uint.MaxValue;
		uint nbrBoundariesStart = Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
		for (uint k = 0; k < nbrBoundariesStart; k++, indexBase++)
		{
			uint index = nbrBoundaries[indexBase];
			if (index0 == index)
			{
				e0 = k;
			}
			else if (index1 == index)
			{
				e1 = k;
			}
		}
		if (e0 > e1)
		{
			ArrayFiller.Swap<uint>(ref e0, ref e1);
		}
		if (e1 < 3)
		{
			f = 3 - (e0 + e1);
		}
		else if (e1 == 3)
		{
			f = 3 + e0;
		}
		return f;
	}

	/// <summary>
	/// Local edge of a tetrahedron formed by a pair of its nodes.
	/// </summary>
	/// <returns>local edge number, or uint.MaxValue</returns>
	public static uint WhichF(uint index0, uint index1, uint indexBase, BitStore nbrBoundaries, UIntVector edgeBoundaries)
	{
		uint f = uint.MaxValue, e0 = uint.MaxValue, e1 = uint.MaxValue;
		uint nbrBoundariesStart = Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
		for (uint k = 0; k < nbrBoundariesStart; k++, indexBase++)
		{
			uint index = nbrBoundaries.GetValueAt(indexBase);
			if (index0 == index)
			{
				e0 = k;
			}
			else if (index1 == index)
			{
				e1 = k;
			}
		}
		if (e0 > e1)
		{
			ArrayFiller.Swap<uint>(ref e0, ref e1);
		}
		if (e1 < 3)
		{
			f = 3 - (e0 + e1);
		}
		else if (e1 == 3)
		{
			f = 3 + e0;
		}
		return f;
	}

	/// <summary>
	/// Local edge of a tetrahedron formed by the nodes of a segment.
	/// </summary>
	/// <returns>local edge number, or uint.MaxValue</returns>
	public static uint WhichF(Segment2 nodeIterator, uint indexBase, BitStore nbrBoundaries, UIntVector edgeBoundaries)
	{
		return WhichF(nodeIterator.NodeAt(0), nodeIterator.NodeAt(1), indexBase, nbrBoundaries, edgeBoundaries);
	}

	/// <summary>
	/// Local edge of a tetrahedron formed by the nodes of a segment.
	/// </summary>
	/// <returns>local edge number, or uint.MaxValue</returns>
	public static uint WhichF(Segment2 nodeIterator, uint indexBase, uint[] nbrBoundaries)
	{
		return WhichF(nodeIterator.NodeAt(0), nodeIterator.NodeAt(1), indexBase, nbrBoundaries);
	}

	/// <summary>
	/// Whether the segment is an edge of the tetrahedron.
	/// </summary>
	public static bool Contains(Segment2 segment, uint indexBase, uint[] np)
	{
		return WhichF(segment, indexBase, np) < Convert.ToUInt32(TetraTopology.NBR_EDGES);
	}

	/// <summary>
	/// Local face of a tetrahedron that has the nodes of a triangle.
	/// </summary>
	/// <returns>local face number, or uint.MaxValue if none</returns>
	public static uint FindFace(Triangle4 triangle, uint indexBase, UIntVector np)
	{
		uint face;
		uint[] faceNodes = new uint[3];
		Tuple<uint, uint> triangleRange = new Tuple<uint, uint>(uint.MaxValue, 0u);
		uint count = Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES);
		Tuple<uint, uint> faceRange;
		uint total = VectorMath.SumRange(indexBase, np, Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES));
		uint triangleTotal = VectorMath.Sum(triangle.GetIndices());
		VectorMath.MinMaxWith(triangle.GetIndices(), ref triangleRange);
		for (face = 0; face < count; face++)
		{
			// Subtracting one corner from the total leaves the sum of the face opposite it. Only
			// faces whose sum matches the triangle are compared further, by their min and max
			// nodes.
			if (total - np.GetValueAt(indexBase + face) == triangleTotal)
			{
				NodeIndicesFromNodeIndices(face, indexBase, np, 0, faceNodes);
				faceRange = VectorMath.MinMax(faceNodes);
				if (faceRange.Item1 == triangleRange.Item1 && faceRange.Item2 == triangleRange.Item2)
				{
					break;
				}
			}
		}
		// If the loop ran without a break, no face matched.
		if (face == count)
		{
			face = uint.MaxValue;
		}
		return face;
	}

	/// <summary>
	/// Writes the nodes of a local face into an array.
	/// </summary>
	/// <param name="i">local face number</param>
	/// <param name="indexBase">indiceBase</param>
	/// <param name="np">node pointer obj</param>
	/// <returns>the position after the written nodes</returns>
	public static uint NodeIndicesFromNodeIndices(uint i, uint indexBase, BitStore np, uint pos, uint[] indices)
	{
		indices[pos++] = np.GetValueAt(indexBase + TetrahedronFourCorner[i, 0]);
		indices[pos++] = np.GetValueAt(indexBase + TetrahedronFourCorner[i, 1]);
		indices[pos++] = np.GetValueAt(indexBase + TetrahedronFourCorner[i, 2]);
		return pos;
	}

	/// <summary>
	/// Writes the nodes of a local face into an array.
	/// </summary>
	/// <param name="i">local face number</param>
	/// <param name="indexBase">indexBase</param>
	/// <param name="np">node pointer array</param>
	/// <returns>the position after the written nodes</returns>
	public static uint NodeIndicesFromNodeIndices(uint i, uint indexBase, uint[] np, uint pos, uint[] indices)
	{
		indices[pos++] = np[indexBase + TetrahedronFourCorner[i, 0]];
		indices[pos++] = np[indexBase + TetrahedronFourCorner[i, 1]];
		indices[pos++] = np[indexBase + TetrahedronFourCorner[i, 2]];
		return pos;
	}

	/// <summary>
	/// Writes the nodes of a local face into a grid.
	/// </summary>
	/// <param name="i">local face number</param>
	/// <param name="indexBase">indexBase</param>
	/// <param name="np">node pointer grid</param>
	/// <returns>the position after the written nodes</returns>
	public static uint NodeIndicesFromNodeIndices(uint i, uint indexBase, PixelGrid np, uint pos, PixelGrid indices)
	{
		indices.SetAt(pos++, np.GetValueAt(indexBase + TetrahedronFourCorner[i, 0]));
		indices.SetAt(pos++, np.GetValueAt(indexBase + TetrahedronFourCorner[i, 1]));
		indices.SetAt(pos++, np.GetValueAt(indexBase + TetrahedronFourCorner[i, 2]));
		return pos;
	}

	/// <summary>
	/// Writes the nodes of a local face into an array.
	/// </summary>
	/// <param name="i">local face number</param>
	/// <param name="indexBase">indexBase</param>
	/// <param name="np">node pointer list</param>
	/// <returns>the position after the written nodes</returns>
	public static uint NodeIndicesFromNodeIndices(uint i, uint indexBase, UIntVector np, uint pos, uint[] indices)
	{
		indices[pos++] = np.GetValueAt(indexBase + TetrahedronFourCorner[i, 0]);
		indices[pos++] = np.GetValueAt(indexBase + TetrahedronFourCorner[i, 1]);
		indices[pos++] = np.GetValueAt(indexBase + TetrahedronFourCorner[i, 2]);
		return pos;
	}

	/// <summary>
	/// Local positions of the nodes that differ from a given node.
	/// </summary>
	/// <param name="index">node to exclude</param>
	/// <param name="indexBase">indexBase</param>
	/// <param name="np">node pointer grid</param>
	/// <param name="indices">local position array</param>
	/// <returns>number of positions written</returns>
	public static uint ExclusiveNodes(uint index, uint indexBase, PixelGrid np, uint[] indices)
	{
		uint i = 0;
		for (uint k = 0; k < 4; k++, indexBase++)
		{
			if (index != np.GetValueAt(indexBase))
			{
				indices[i] = k;
				i++;
			}
		}
		return i;
	}

	/// <summary>
	/// Writes the nodes of a tetrahedron excluding the i-th node into an array.
	/// </summary>
	/// <param name="i">local face number</param>
	/// <param name="indexBase">indexBase</param>
	/// <param name="np">node pointer grid</param>
	/// <param name="indices">node indice array</param>
	/// <returns>the position after the written nodes</returns>
	public static uint ExclusiveNodes(uint i, uint indexBase, PixelGrid np, uint pos, uint[] indices)
	{
		return NodeIndicesFromNodeIndices(i, indexBase, (UIntVector)np, pos, indices);
	}

	/// <summary>
	/// Writes the nodes of a tetrahedron excluding the i-th node into a grid.
	/// </summary>
	/// <param name="i">local face number</param>
	/// <param name="indexBase">indexBase</param>
	/// <param name="np">node pointer grid</param>
	/// <param name="indices">node indice grid</param>
	/// <returns>the position after the written nodes</returns>
	public static uint ExclusiveNodes(uint i, uint indexBase, PixelGrid np, uint pos, PixelGrid indices)
	{
		return NodeIndicesFromNodeIndices(i, indexBase, np, pos, indices);
	}

	/// <summary>
	/// The two local nodes of a local edge of a tetrahedron.
	/// </summary>
	/// <param name="index">local edge</param>
	/// <param name="indexTangentPlusOne">first node</param>
	/// <param name="indexTangentPlusTwo">second node</param>
	public static void TangentialIndex(uint index, ref uint indexTangentPlusOne, ref uint indexTangentPlusTwo)
	{
		// This is the inverse of WhichF. Edges 0..2 join the two first-three nodes other than the
		// edge number, and edges 3..5 join node 3 to node index-3. For example, edge 1 gives nodes
		// 2 and 0, and edge 5 gives 3 and 2.
		if (index < 3)
		{
			indexTangentPlusOne = (index + 1) % 3;
			indexTangentPlusTwo = (index + 2) % 3;
		}
		else
		{
			indexTangentPlusOne = 3;
			indexTangentPlusTwo = index - 3;
		}
	}

	/// <summary>
	/// Writes the two nodes of a local edge into an array.
	/// </summary>
	/// <param name="np">array of node pointers</param>
	/// <param name="indexBase">index base</param>
	/// <param name="pos">position of c</param>
	/// <param name="c">array of nodes</param>
	public static uint NodesTangentialIndex(uint i, uint indexBase, uint[] np, uint pos, uint[] c)
	{
		uint ip1 = 0;
		uint ip2 = 0;
		TangentialIndex(i, ref ip1, ref ip2);
		c[pos] = np[indexBase + ip1];
		pos++;
		c[pos] = np[indexBase + ip2];
		pos++;
		return pos;
	}

	/// <summary>
	/// Writes the two nodes of a local edge into an array.
	/// </summary>
	/// <param name="np">grid of node pointers</param>
	/// <param name="indexBase">index base</param>
	/// <param name="pos">position of c</param>
	/// <param name="c">array of nodes</param>
	public static uint NodesTangentialIndex(uint i, uint indexBase, PixelGrid np, uint pos, uint[] c)
	{
		uint ip1 = 0;
		uint ip2 = 0;
		TangentialIndex(i, ref ip1, ref ip2);
		c[pos] = np.GetValueAt(indexBase + ip1);
		pos++;
		c[pos] = np.GetValueAt(indexBase + ip2);
		pos++;
		return pos;
	}

	/// <summary>
	/// Local positions of two nodes and of the remaining two nodes of the tetrahedron.
	/// </summary>
	public static void ThreeNodesTangentialIndices(uint i, uint j, uint indexBase, PixelGrid np, ref uint one, ref uint two, ref uint three, ref uint four)
	{
		one = WhichN(i, indexBase, np);
		two = WhichN(j, indexBase, np);
		SortN(one, two, ref three, ref four);
	}

	/// <summary>
	/// The two remaining local nodes for a pair of local nodes of the tetrahedron.
	/// </summary>
	/// <param name="i">0th index</param>
	/// <param name="j">1st index</param>
	/// <param name="n">3rd index</param>
	/// <param name="o">4th index</param>
	public static void SortN(uint i, uint j, ref uint n, ref uint o)
	{
		// Table M maps an ordered pair of distinct local nodes to one of the remaining two. The
		// other is then found from the sum 0+1+2+3 = 6. For example, i=0 and j=1 give n=2 and
		// o=6-0-1-2=3.
		int[][] M = new int[][] { new int[] { -1, 2, 3, 1 },
			new int[] { 3, -1, 0, 2 },
			new int[] { 1, 3, -1, 0 },
			new int[] { 2, 0, 1, -1 } };
		// Both outputs stay uint.MaxValue when either node is out of range or the two are equal.
		// For example, this happens when WhichN did not find a node.
		n = o = uint.MaxValue;
		if (i < 4 && j < 4 && i != j)
		{
			n = (uint)M[i][j];
			o = 6 - i - j - n;
		}
	}

	/// <summary>
	/// Local nodes for faces of a tetrahedron with the appropriately signed normals.
	/// </summary>
	/// <param name="i">local face number for which we want the nodes</param>
	/// <param name="first">first local node number corresponding to passed-in local face number</param>
	/// <param name="second">second local node number corresponding to passed-in local face number</param>
	/// <param name="third">third local node number corresponding to passed-in local face number</param>
	public static void LocalNodesFromLocalFaceNumber(uint i, ref uint first, ref uint second, ref uint third)
	{
		// These orderings differ from TetrahedronFourCorner so that each face's normal has a
		// consistent sign relative to the opposite node.
		var faceNodes = new[]
		{
			new[] { 1u, 3u, 2u },
			new[] { 2u, 3u, 0u },
			new[] { 3u, 1u, 0u },
			new[] { 0u, 1u, 2u }
		}[i];
		first = faceNodes[0];
		second = faceNodes[1];
		third = faceNodes[2];
	}

	/// <summary>
	/// Node indices for faces of a tetrahedron with the appropriately signed normals.
	/// </summary>
	/// <param name="i">local face number of a tetrahedron for which we want the nodes</param>
	/// <param name="indexBase">node indiceBase</param>
	/// <param name="np">index grid</param>
	/// <param name="pos">index position</param>
	/// <param name="indices">index array</param>
	public static void NodeIndicesFromLocalFaceNumber(uint i, uint indexBase, PixelGrid np, uint pos, ref uint[] indices)
	{
		uint first = 0, second = 0, third = 0;
		if (i < Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES))
		{
			LocalNodesFromLocalFaceNumber(i, ref first, ref second, ref third);
			indices[pos] = np.GetValueAt(indexBase + first);
			pos++;
			indices[pos] = np.GetValueAt(indexBase + second);
			pos++;
			indices[pos] = np.GetValueAt(indexBase + third);
			pos++;
		}
	}

	/// <summary>
	/// Node indices for faces of a tetrahedron with the appropriately signed normals.
	/// </summary>
	/// <param name="i">local face number of a tetrahedron for which we want the nodes</param>
	/// <param name="indexBase">node indiceBase</param>
	/// <param name="np">index list</param>
	/// <param name="indices">index list the nodes are appended to</param>
	public static UIntVector NodeIndicesFromLocalFaceNumber(uint i, uint indexBase, UIntVector np, UIntVector indices)
	{
		uint first = 0, second = 0, third = 0;
		if (i < Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES))
		{
			LocalNodesFromLocalFaceNumber(i, ref first, ref second, ref third);
			indices.Append(np.GetValueAt(indexBase + first));
			indices.Append(np.GetValueAt(indexBase + second));
			indices.Append(np.GetValueAt(indexBase + third));
		}
		return indices;
	}

	/// <summary>
	/// Node indices for faces of a tetrahedron with the appropriately signed normals.
	/// </summary>
	/// <param name="i">local face number of a tetrahedron for which we want the nodes</param>
	/// <param name="indexBase">node indiceBase</param>
	/// <param name="np">node per element</param>
	/// <param name="indices">collector the nodes are passed to</param>
	public static void NodeIndicesFromLocalFaceNumber(uint i, uint indexBase, UIntVector np, MeshUtilities2.IndexCollector indices)
	{
		uint first = 0, second = 0, third = 0;
		if (i < Convert.ToUInt32(TetraTopology.NBR_BOUNDARIES))
		{
			LocalNodesFromLocalFaceNumber(i, ref first, ref second, ref third);
			indices.Collect(np.GetValueAt(indexBase + first));
			indices.Collect(np.GetValueAt(indexBase + second));
			indices.Collect(np.GetValueAt(indexBase + third));
		}
	}

	/// <summary>
	///  Edge vectors from the fourth node to the other three nodes.
	/// </summary>
	/// <param name="np">obj pointer</param>
	/// <param name="indexBase">index base</param>
	/// <param name="c">indices</param>
	public static void Coordinates(Geometry2 np, uint indexBase, PixelGrid c, Matrix2 coordinates)
	{
		uint n = np.ToOffset(c.GetValueAt(indexBase + 0));
		uint o = np.ToOffset(c.GetValueAt(indexBase + 1));
		uint p = np.ToOffset(c.GetValueAt(indexBase + 2));
		uint m = np.ToOffset(c.GetValueAt(indexBase + 3));
		VectorKernels.DiffTriple(n, np, m, np, 0, coordinates);
		VectorKernels.DiffTriple(o, np, m, np, 3, coordinates);
		VectorKernels.DiffTriple(p, np, m, np, 6, coordinates);
	}

	/// <summary>
	/// Edge vectors from the fourth node to the other three nodes.
	/// </summary>
	/// <param name="np">pointer obj</param>
	/// <param name="indexBase">index based</param>
	/// <param name="c">node indices</param>
	public static void Coordinates(Geometry2 np, uint indexBase, uint[] c, Matrix2 coordinates)
	{
		uint n = np.ToOffset(c[indexBase + 0]);
		uint o = np.ToOffset(c[indexBase + 1]);
		uint p = np.ToOffset(c[indexBase + 2]);
		uint m = np.ToOffset(c[indexBase + 3]);
		VectorKernels.DiffTriple(n, np, m, np, 0, coordinates);
		VectorKernels.DiffTriple(o, np, m, np, 3, coordinates);
		VectorKernels.DiffTriple(p, np, m, np, 6, coordinates);
	}

	/// <summary>
	///  Edge vectors from the fourth node to the other three nodes.
	/// </summary>
	/// <param name="np">obj pointer</param>
	/// <param name="indexBase">index base</param>
	/// <param name="c">indices</param>
	private static void Coordinates(Matrix2 np, uint indexBase, uint[] c, Matrix2 coordinates)
	{
		uint n = np.ColumnOffset(c[indexBase + 0]);
		uint o = np.ColumnOffset(c[indexBase + 1]);
		uint p = np.ColumnOffset(c[indexBase + 2]);
		uint m = np.ColumnOffset(c[indexBase + 3]);
		VectorKernels.DiffTriple(n, np, m, np, 0, coordinates);
		VectorKernels.DiffTriple(o, np, m, np, 3, coordinates);
		VectorKernels.DiffTriple(p, np, m, np, 6, coordinates);
	}

	/// <summary>
	/// Edge vectors for the given permutation of the tetrahedron's nodes.
	/// </summary>
	/// <param name="indexBase">node iterator</param>
	/// <param name="c">node array</param>
	/// <param name="d">permutation</param>
	public static void Coordinates(Geometry2 np, uint indexBase, uint[] c, uint d, Matrix2 coordinates)
	{
		uint pd = np.ToOffset(c[indexBase + 3]);

		Coordinates(np, indexBase, c, pd, np, d, coordinates);
	}

	/// <summary>
	/// Edge vectors for the given permutation of the tetrahedron's nodes.
	/// </summary>
	/// <param name="indexBase">node iterator</param>
	/// <param name="c">node array</param>
	/// <param name="d">permutation</param>
	public static void Coordinates(Matrix2 np, uint indexBase, uint[] c, uint d, Matrix2 coordinates)
	{
		uint m = np.ColumnOffset(c[indexBase + 3]);

		Coordinates(np, indexBase, c, m, np, d, coordinates);
	}

	/// <summary>
	/// Edge vectors for the given permutation of the tetrahedron's nodes.
	/// </summary>
	/// <param name="c">node array</param>
	/// <param name="indexBase">node iterator</param>
	/// <param name="np">node pointer</param>
	/// <param name="indexPoint">point index</param>
	/// <param name="pn">pointer</param>
	/// <param name="pn2">permutation</param>
	/// <param name="coordinates">coordinates</param>
	public static void Coordinates(Geometry2 np, uint indexBase, uint[] c, uint indexPoint, Geometry2 pn, uint pn2, Matrix2 coordinates)
	{
		// The point offsets are held as doubles only so the shared rotate and swap helpers can act
		// on them. They are cast back to uint before use.
		double[] l = new double[]
		{
			np.ToOffset(c[indexBase]),  np.ToOffset(c[indexBase + 1]),
			np.ToOffset(c[indexBase + 2]),  indexPoint
		};

		if (pn2 != 0)
		{
			// Permutation pn2 in 0..11 first rotates all four points by pn2/3, then rotates the
			// first three by pn2%3, and swaps the first two when pn2/3 is odd. For example, pn2=4
			// rotates by 1, then by 1 among three, then swaps.
			ArrayFiller.Rotate(0u, pn2 / 3, 4u, l);
			ArrayFiller.Rotate(0u, pn2 % 3, 3u, l);
			// The swap on odd outer rotations keeps the orientation of the reordered points the
			// same as the original.
			if ((pn2 / 3 & 1) == 1)
			{
				ArrayFiller.Swap(0u, 1u, l);
			}
		}

		VectorKernels.DiffTriple((uint)l[0], np, (uint)l[3], pn, 0, coordinates);
		VectorKernels.DiffTriple((uint)l[1], np, (uint)l[3], pn, 3, coordinates);
		VectorKernels.DiffTriple((uint)l[2], np, (uint)l[3], pn, 6, coordinates);
	}

	/// <summary>
	/// Edge vectors for the given permutation of the tetrahedron's nodes.
	/// </summary>
	/// <param name="c">node array</param>
	/// <param name="indexBase">node iterator</param>
	/// <param name="np">node pointer</param>
	/// <param name="indexPoint">point index</param>
	/// <param name="pn">pointer</param>
	/// <param name="pn2">permutation</param>
	/// <param name="coordinates">coordinates</param>
	public static void Coordinates(Geometry2 np, uint indexBase, uint[] c, uint indexPoint, double[] pn, uint pn2, Matrix2 coordinates)
	{
		double[] l = new double[]
		{
			np.ToOffset(c[indexBase]),  np.ToOffset(c[indexBase + 1]),
			np.ToOffset(c[indexBase + 2]),  indexPoint
		};

		if (pn2 != 0)
		{
			ArrayFiller.Rotate(0u, pn2 / 3, 4u, l);
			ArrayFiller.Rotate(0u, pn2 % 3, 3u, l);
			if ((pn2 / 3 & 1) == 1)
			{
				ArrayFiller.Swap(0u, 1u, l);
			}
		}
		VectorKernels.DiffTriple((uint)l[0], np, (uint)l[3], pn, 0, coordinates);
		VectorKernels.DiffTriple((uint)l[1], np, (uint)l[3], pn, 3, coordinates);
		VectorKernels.DiffTriple((uint)l[2], np, (uint)l[3], pn, 6, coordinates);
	}

	/// <summary>
	/// Edge vectors for the given permutation of the tetrahedron's nodes.
	/// </summary>
	/// <param name="c">node array</param>
	/// <param name="indexBase">node iterator</param>
	/// <param name="np">node pointer</param>
	/// <param name="indexPoint">point index</param>
	/// <param name="pn">pointer</param>
	/// <param name="pn2">permutation</param>
	/// <param name="coordinates">coordinates</param>
	public static void Coordinates(Matrix2 np, uint indexBase, uint[] c, uint indexPoint, Matrix2 pn, uint pn2, Matrix2 coordinates)
	{
		double[] l = new double[]
		{
			np.ColumnOffset(c[indexBase]),  np.ColumnOffset(c[indexBase + 1]),
			np.ColumnOffset(c[indexBase + 2]),  indexPoint
		};

		if (pn2 != 0)
		{
			ArrayFiller.Rotate(0u, pn2 / 3, 4u, l);
			ArrayFiller.Rotate(0u, pn2 % 3, 3u, l);
			if ((pn2 / 3 & 1) == 1)
			{
				ArrayFiller.Swap(0u, 1u, l);
			}
		}
		VectorKernels.DiffTriple((uint)l[0], np, (uint)l[3], pn, 0, coordinates);
		VectorKernels.DiffTriple((uint)l[1], np, (uint)l[3], pn, 3, coordinates);
		VectorKernels.DiffTriple((uint)l[2], np, (uint)l[3], pn, 6, coordinates);
	}

	/// <summary>
	/// Edge vectors for the given permutation of the tetrahedron's nodes.
	/// </summary>
	/// <param name="c">node array</param>
	/// <param name="indexBase">node iterator</param>
	/// <param name="np">node pointer</param>
	/// <param name="indexPoint">point index</param>
	/// <param name="pn">pointer</param>
	/// <param name="pn2">permutation</param>
	/// <param name="coordinates">coordinates</param>
	public static void Coordinates(Matrix2 np, uint indexBase, uint[] c, uint indexPoint, double[] pn, uint pn2, Matrix2 coordinates)
	{
		double[] l = new double[]
		{
			np.ColumnOffset(c[indexBase]),  np.ColumnOffset(c[indexBase + 1]),
			np.ColumnOffset(c[indexBase + 2]),  indexPoint
		};

		if (pn2 != 0)
		{
			ArrayFiller.Rotate(0u, pn2 / 3, 4u, l);
			ArrayFiller.Rotate(0u, pn2 % 3, 3u, l);
			if ((pn2 / 3 & 1) == 1)
			{
				ArrayFiller.Swap(0u, 1u, l);
			}
		}
		VectorKernels.DiffTriple((uint)l[0], np, (uint)l[3], pn, 0, coordinates);
		VectorKernels.DiffTriple((uint)l[1], np, (uint)l[3], pn, 3, coordinates);
		VectorKernels.DiffTriple((uint)l[2], np, (uint)l[3], pn, 6, coordinates);
	}

	/// <summary>
	/// Determinant of the edge vectors.
	/// </summary>
	private static double K(Matrix2 pn)
	{
		return MathUtilities.Determinant3x3(pn);
	}
	/// <summary>
	/// Determinant of the edge vectors.
	/// </summary>
	public static double Measure(Geometry2 np, uint indexBase, PixelGrid c)
	{
		Matrix2 coordinates = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, coordinates);
		return K(coordinates);
	}

	/// <summary>
	/// Determinant of the edge vectors.
	/// </summary>
	public static double Measure(Matrix2 np, uint indexBase, uint[] c)
	{
		Matrix2 coordinates = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, coordinates);
		return K(coordinates);
	}

	/// <summary>
	/// Negated determinant of the edge vectors towards the given point.
	/// </summary>
	public static double Measure(Geometry2 np, uint indexBase, uint[] c, double[] d)
	{
		Matrix2 coordinates = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, 0, d, 0, coordinates);
		// The fourth corner is the given point, and the determinant is negated to flip the
		// orientation sign.
		return -K(coordinates);
	}

	/// <summary>
	/// Signed volume from the i-th node and the nodes of the i-th local face.
	/// </summary>
	/// <param name="np">node pointer</param>
	/// <param name="indexBase">node index</param>
	/// <param name="c">node grid</param>
	/// <param name="i">index</param>
	public static double Measure(Geometry2 np, uint indexBase, PixelGrid c, uint i)
	{
		uint i0 = 0;
		uint i1 = 0;
		uint i2 = 0;
		uint pi = c.GetValueAt(indexBase + i);
		LocalNodesFromLocalFaceNumber(i, ref i0, ref i1, ref i2);

		// The sign shows which side of face i its opposite node i lies on.
		return ConfigHost.ComputeSolidAngle(np.ToOffset(pi), np.ToOffset(c.GetValueAt(indexBase + i0)), np.ToOffset(c.GetValueAt(indexBase + i1)), np.ToOffset(c.GetValueAt(indexBase + i2)), np);
	}

	/// <summary>
	/// Signed volume from the i-th node and the nodes of the i-th local face.
	/// </summary>
	/// <param name="np">node pointer</param>
	/// <param name="indexBase">node index</param>
	/// <param name="c">node grid</param>
	/// <param name="i">index</param>
	public static double MeasureSign(Geometry2 np, uint indexBase, PixelGrid c, uint i)
	{
		return Measure(np, indexBase, c, i);
	}

	/// <summary>
	/// Circumsphere of a tetrahedron.
	/// </summary>
	/// <param name="np">obj pointer</param>
	/// <param name="indexBase">base index</param>
	/// <param name="c">node grid</param>
	/// <param name="product">squared radius, or double.MaxValue if there is none</param>
	/// <param name="gradients">centre</param>
	public static void MeasureAndGradients(Geometry2 np, uint indexBase, PixelGrid c, ref double product, double[] gradients)
	{
		uint pp = np.ToOffset(c.GetValueAt(indexBase));
		Triangle4 indices = new Triangle4();
		double[] n4 = new double[3];
		double[] m = new double[3];
		double area = 0;

		NodeIndicesFromNodeIndices(0, indexBase, (UIntVector)c, 0, indices.GetIndices());

		indices.ComputeGradient(np, ref n4);
		indices.ComputeCircumradius(np, ref area, gradients);
		VectorKernels.DiffTriple(pp, np, 0, gradients, 0, m);
		double measure = VectorMath.SquaredNorm(m);
		double m2 = VectorMath.SquaredNorm(n4);
		double close = VectorKernels.DotAll(n4, m);

		// A centre exists only when the fourth node is on the positive side of the face and the
		// face has a circumcircle. Otherwise the radius is reported as double.MaxValue.
		if (close > 0 && area < double.MaxValue)
		{
			// The centre lies on the face normal through the face circumcentre. eqn is the offset
			// along that normal, chosen so that the distance to node 0 equals the distance to the
			// face nodes.
			double eqn = (measure - area) / (2 * close);
			double eqn2 = area + eqn * eqn * m2;
			product = eqn2;
			VectorKernels.ScaleAddAll(eqn, 0, n4, 0, gradients);
		}
		else
		{
			product = double.MaxValue;
		}
	}

	/// <summary>
	/// Squared distance of a point from the circumcentre relative to the squared circumradius.
	/// </summary>
	/// <param name="np">obj pointer</param>
	/// <param name="i">base index</param>
	/// <param name="c">node grid</param>
	/// <param name="m">point</param>
	public static double MaximumAngleSine(Geometry2 np, uint i, PixelGrid c, double[] m)
	{
		double[] n = new double[3];
		double product = 0;
		double maximum = 0;

		MeasureAndGradients(np, i, c, ref product, n);
		maximum = VectorKernels.DistSquaredAll(n, m);

		// If there is no sphere, the result is 0. If the sphere is zero-sized, the result is
		// double.MaxValue. Otherwise, a value below 1 means the point is inside the circumsphere.
		if (product == double.MaxValue)
			maximum = 0;
		else if (product == 0)
			maximum = double.MaxValue;
		else
			maximum /= product;

		return maximum;
	}

	/// <summary>
	/// Shape value of a tetrahedron given by its edge vectors, clamped to [-1, 1].
	/// </summary>
	/// <param name="mat">edge vectors</param>
	/// <param name="tetraInverted">set when the tetrahedron is degenerate</param>
	/// <returns>shape value</returns>
	public static double CalculateTetraMaxSine(Matrix2 mat, ref bool tetraInverted)
	{
		uint w = 0;
		double l = 0;
		uint two = w + 3;
		uint three = w + 6;
		double v0 = VectorMath.SquaredNormTriple(w, mat);
		double v1 = VectorMath.SquaredNormTriple(two, mat);
		double v2 = VectorMath.SquaredNormTriple(three, mat);
		double dp10 = VectorKernels.DotTriple(w, mat, two, mat);
		double dp20 = VectorKernels.DotTriple(w, mat, three, mat);
		double dp21 = VectorKernels.DotTriple(two, mat, three, mat);
		// e01, e02 and e12 are the squared lengths of the edges between the first three nodes,
		// built from dot products alone. For example, |a-b|^2 = |a|^2 - 2a.b + |b|^2.
		double e01 = v0 - dp10 + (v1 - dp10);
		double e02 = v0 - dp20 + (v2 - dp20);
		double e12 = v1 - dp21 + (v2 - dp21);
		double cross = v0 - dp10 + (dp21 - dp20);
		// t0..t3 are squared cross-product norms, i.e. four times the squared face areas. t3 is
		// the face opposite the fourth node, expressed through the difference vectors it shares
		// with the others.
		double t0 = v1 * v2 - dp21 * dp21;
		double t1 = v0 * v2 - dp20 * dp20;
		double t2 = v0 * v1 - dp10 * dp10;
		double t3 = e01 * e02 - cross * cross;
		// Non-positive edge lengths or face areas below a relative 1e-12 mark the element as
		// degenerate. Those area terms are then floored at zero so the square roots below never
		// see a negative value.
		tetraInverted = e01 <= 0 || e02 <= 0 || e12 <= 0;
		tetraInverted = tetraInverted || t0 < 1.0E-12 * (v1 * v2);
		tetraInverted = tetraInverted || t1 < 1.0E-12 * (v0 * v2);
		tetraInverted = tetraInverted || t2 < 1.0E-12 * (v0 * v1);
		tetraInverted = tetraInverted || t3 < 1.0E-12 * (e01 * e02);
		if (tetraInverted)
		{
			t0 = Math.Max(t0, 0);
			t1 = Math.Max(t1, 0);
			t2 = Math.Max(t2, 0);
			t3 = Math.Max(t3, 0);
		}

		// These comparisons reduce the six squared edge lengths to the largest one. It ends in max
		// after line 1231.
		if (v1 > v0)
		{
			v0 = v1;
		}

		if (e01 > v2)
		{
			v2 = e01;
		}

		if (e12 > e02)
		{
			e02 = e12;
		}

		if (v2 > v0)
		{
			v0 = v2;
		}

		double max = Math.Max(e02, v0);
		max = Math.Sqrt(max);
		t0 = Math.Sqrt(t0);
		t1 = Math.Sqrt(t1);
		t2 = Math.Sqrt(t2);
		t3 = Math.Sqrt(t3);
		double sum = t0 + t1 + (t2 + t3);
		double rad = MathUtilities.Determinant3x3(mat);
		max *= sum;

		// If every edge or every face vanishes, max stays 0 and the shape value stays 0 instead of
		// dividing by zero.
		if (max > 0)
		{
			// 4.898979485566356 is 2*sqrt(6), which scales the ratio so a regular tetrahedron
			// gives 1. For unit edges, the determinant is 1/sqrt(2), the largest squared edge is 1
			// and each face term is sqrt(3)/2, so 2*sqrt(6) * (1/sqrt(2)) / (4 * sqrt(3)/2) = 1.
			l = 4.898979485566356 * (rad / max);
		}

		// The result is clamped to [-1, 1] so rounding cannot push a near-regular element past the
		// ideal value. The sign follows the orientation given by the determinant.
		if (l > 1)
		{
			l = 1;
		}

		if (l < -1)
		{
			l = -1;
		}

		return l;
	}

	/// <summary>
	/// Shape quality of a tetrahedron.
	/// </summary>
	public static double ComputeQuality(Geometry2 np, uint indexBase, uint[] c)
	{
		double b, a;
		Matrix2 mat = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, mat);

		bool tetraInverted = false;
		b = CalculateTetraMaxSine(mat, ref tetraInverted);
		a = Math.Abs(b);

		// A degenerate or nearly flat result is rechecked under the other node orderings. The loop
		// stops early once the magnitude has dropped to 1e-12 or below.
		if (tetraInverted || a < 1.0E-10)
		{
			for (uint i = 1; a > 1.0E-12 && i < 12; i++)
			{
				//try every permutation
				Coordinates(np, indexBase, c, i, mat);
				double max2 = CalculateTetraMaxSine(mat, ref tetraInverted);

				// If any ordering disagrees in sign with the first result, or gives zero, the
				// element is treated as flat and reported as 0. Otherwise the smallest magnitude
				// seen is kept.
				if (b * max2 <= 0)
				{
					b = a = 0;
				}
				else if (Math.Abs(max2) < a)
				{
					a = Math.Abs(max2);
					b = max2;
				}
			}
		}

		return b;
	}

	/// <summary>
	/// Shape quality of a tetrahedron.
	/// </summary>
	public static double ComputeQuality(Matrix2 np, uint indexBase, uint[] c)
	{
		double b, a;
		Matrix2 mat = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, mat);

		bool tetraInverted = false;
		b = CalculateTetraMaxSine(mat, ref tetraInverted);
		a = Math.Abs(b);

		if (tetraInverted || a < 1.0E-10)
		{
			for (uint i = 1; a > 1.0E-12 && i < 12; i++)
			{
				//try every permutation
				Coordinates(np, indexBase, c, i, mat);
				double max2 = CalculateTetraMaxSine(mat, ref tetraInverted);

				if (b * max2 <= 0)
				{
					b = a = 0;
				}
				else if (Math.Abs(max2) < a)
				{
					a = Math.Abs(max2);
					b = max2;
				}
			}
		}

		return b;
	}

	/// <summary>
	/// Shape quality of a tetrahedron whose fourth corner is the given point.
	/// </summary>
	public static double ComputeQuality(Matrix2 np, uint indexBase, uint[] c, uint indexPoint, double[] pn)
	{
		double b, a;
		Matrix2 mat = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, 0, pn, 0, mat);

		bool tetraInverted = false;
		b = CalculateTetraMaxSine(mat, ref tetraInverted);
		a = Math.Abs(b);

		if (tetraInverted || a < 1.0E-10)
		{
			for (uint i = 1; a > 1.0E-12 && i < 12; i++)
			{
				//try every permutation
				Coordinates(np, indexBase, c, i, mat);
				double max2 = CalculateTetraMaxSine(mat, ref tetraInverted);

				if (b * max2 <= 0)
				{
					b = a = 0;
				}
				else if (Math.Abs(max2) < a)
				{
					a = Math.Abs(max2);
					b = max2;
				}
			}
		}
		return b;
	}

	/// <summary>
	/// Solves for the local coordinates of a point relative to the fourth node.
	/// </summary>
	public static double CosNodalNormal(Geometry2 np, uint indexBase, PixelGrid c, double[] m, double[] n)
	{
		uint l = c.GetValueAt(indexBase + 3);
		Matrix2 mat = new Matrix2(3, 3);
		Coordinates(np, indexBase, c, mat);
		VectorKernels.DiffAll(m, np.GetCursorAt(l), n);
		// The system is solved for the local coordinates of the point with respect to the edge
		// vectors from node 3.
		return LinearSolver.SolveFromBuffer(mat, n, 2);
	}

	/// <summary>
	/// Index of the most violated local coordinate, or -1 if none falls below the tolerance.
	/// </summary>
	public static int Dim(double[] coordinates, double weighting)
	{
		int m = 0;
		double dim = coordinates[0];

		if (coordinates[1] < dim)
		{
			dim = coordinates[m = 1];
		}

		if (coordinates[2] < dim)
		{
			dim = coordinates[m = 2];
		}
		// The fourth barycentric coordinate is 1 minus the other three. It is scaled by 1/sqrt(3),
		// so it is compared on the same footing as the axis-aligned ones.
		double n = 1 - (coordinates[0] + coordinates[1] + coordinates[2]);
		n *= 0.5773502691896257;
		if (n < dim)
		{
			dim = n;
			m = 3;
		}
		// The result is the index of the most negative coordinate, but only when it lies beyond
		// the tolerance. In that case the point is outside, across that face.
		return dim < -weighting ? m : -1;
	}

	/// <summary>
	///  Whether a point lies inside the tetrahedron within the given tolerance.
	/// </summary>
	public static bool Reciprocity1(Geometry2 np, uint indexBase, PixelGrid c, double[] m, double[] n, double weighting, bool isAdaptiveFinite)
	{
		CosNodalNormal(np, indexBase, c, m, n);
		return Dim(n, weighting) == -1;
	}

	/// <summary>
	/// Walks the tetrahedra around the edge formed by two nodes, collecting the tetrahedra and the nodes opposite the edge.
	/// </summary>
	/// <param name="index0">0th node</param>
	/// <param name="index1">1st node</param>
	/// <param name="indexBase">start tetrahedron</param>
	/// <param name="tetra">tetrahedron nodes</param>
	/// <param name="edge">tetrahedron neighbours</param>
	/// <param name="oldTetrahedronEdge">visited tetrahedra</param>
	/// <param name="n">nodes around the edge</param>
	/// <param name="weighting">set when the walk returns to the start tetrahedron</param>
	public static void Reciprocity2(uint index0, uint index1, uint indexBase, BitStore tetra, BitStore edge, UIntVector oldTetrahedronEdge, UIntVector n, ref bool weighting)
	{
		uint current = indexBase;
		uint local1 = 0, local2 = 0;
		uint c = 0, d = 0;
		uint index3 = 0;
		weighting = false;
		// The walk goes round the edge in one direction. If it does not close into a ring, it goes
		// round the other direction from the start tetrahedron.
		for (uint i = 0; i < 2 && current != uint.MaxValue; i++)
		{
			do
			{
				index3 = tetra.RowOffset(current);

				ThreeNodesTangentialIndices(index0, index1, index3, (PixelGrid)tetra, ref local1, ref local2, ref c, ref d);
				oldTetrahedronEdge.Append(current);
				n.Append(tetra.GetValueAt(index3 + d));

				// On the return pass, the roles of the two opposite nodes swap, so the walk keeps
				// moving away from the start.
				if (i == 1)
				{
					ArrayFiller.Swap<uint>(ref c, ref d);
				}

				current = edge.ElementIndex(d, current);
			}
			while (current != uint.MaxValue && current != indexBase);

			// Reaching the start again means the tetrahedra form a closed ring around an interior
			// edge. In that case, the closing opposite node is not added twice.
			if (current == indexBase)
			{
				weighting = true;
				return;
			}

			// At an open boundary, the last tetrahedron's other opposite node ends this side of
			// the fan.
			n.Append(tetra.GetValueAt(index3 + c));

			if (i == 0)
			{
				//walk the other way round from the start tetrahedron
				index3 = tetra.RowOffset(indexBase);
				ThreeNodesTangentialIndices(index0, index1, index3, (PixelGrid)tetra, ref local1, ref local2, ref c, ref d);
				current = edge.ElementIndex(c, indexBase);
			}
		}
	}

	public enum TetraTopology : int
	{
		NBR_BOUNDARIES = 4,
		NBR_FACES = 4,
		NBR_EDGES = 6,
		NBR_EX_EDGES = 6,
		NBR_NODES = 4,
	}
}
