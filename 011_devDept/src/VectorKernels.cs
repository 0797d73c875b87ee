/*
 * Element-wise numeric kernels over dense double and uint arrays and the program's vector, matrix,
 * grid and cursor types: copies, scaled adds, differences, interpolation, dot products, squared
 * distances, cross products and appends. Most overloads take a start offset for each operand and a
 * count n, and advance private copies of those offsets, so the caller's values never change. The
 * Block methods do groups of four inline and hand a leftover of two or three elements to the
 * matching Pair or Triple helper. The All and CopyVectorAll wrappers take n from one operand's
 * length and start at zero or at that operand's own offset. AppendCopy grows a destination
 * container first, then reuses CopyStrided to fill the new tail.
 */
using System;

/// <summary>
/// Holds no fields. Every member is static and touches only the arguments passed in, so results
/// depend on nothing but those arguments.
/// </summary>
static class VectorKernels
{
	/// <summary>
	/// Copies the first n doubles from src into dest at the same indices. n must not exceed either
	/// length, or the array indexer throws part way through, after the earlier elements have
	/// already been written.
	/// </summary>
	public static void CopyElements(double[] src, double[] dest, uint n)
	{
		double tmp; 
		for(uint i=0; i < n; i++)
		{
			tmp = src[i];
			dest[i] = tmp;
		}
	}

	/// <summary>
	/// Index-for-index copy of flat positions 0 to n-1 through Matrix2's uint indexer on both
	/// sides.
	/// </summary>
	public static void CopyElements(Matrix2 src, Matrix2 dest, uint n)
	{
		double tmp;
		for (uint i = 0; i < n; i++)
		{
			tmp = src[i];
			dest[i] = tmp;
		}
	}

	/// <summary>
	/// Grid values move as uint: the read uses the grid's indexer and the write goes through SetAt,
	/// both at the same flat position.
	/// </summary>
	public static void CopyElements(PixelGrid src, PixelGrid dest, uint n)
	{
		uint tmp;
		for (uint i = 0; i < n; i++)
		{
			tmp = src[i];
			dest.SetAt(i, tmp);
		}
	}

	/// <summary>
	/// Each double is narrowed with a cast to uint, which drops any fractional part: 3.7 becomes 3
	/// and 0.99 becomes 0.
	/// </summary>
	public static void CopyElements(Matrix2.DoubleView src, uint[] dest, uint n)
	{
		double v;

		for (uint i = 0; i < n; i++)
		{
			v = src.At(i);
			// The cast happens per element, so a run of values such as 1.2, 2.9, 3.0 lands in dest
			// as 1, 2, 3.
			dest[i] = (uint)v;
		}
	}

	/// <summary>
	/// Reads through the cursor's GetValueAt with the loop counter, so values come from cursor
	/// positions 0 to n-1 as GetValueAt counts them.
	/// </summary>
	public static void CopyElements(Geometry2.BlockCursor src, double[] dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			double v = src.GetValueAt(i);

			dest[i] = v;
		}
	}

	/// <summary>
	/// Same copy as the uint version above, but values keep full double precision.
	/// </summary>
	public static void CopyElements(Matrix2.DoubleView src, double[] dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			double v = src.At(i);
			dest[i] = v;
		}
	}

	/// <summary>
	/// Cursor values are truncated to uint one at a time, exactly as in the DoubleView-to-uint
	/// copy.
	/// </summary>
	public static void CopyElements(Geometry2.BlockCursor src, uint[] dest, uint n)
	{
		double v;

		for (uint i = 0; i < n; i++)
		{
			v = src.GetValueAt(i);
			dest[i] = (uint)v;
		}
	}

	/// <summary>
	/// ReadRelative is called with the loop counter 0 to n-1, so the positions read are whatever
	/// ReadRelative maps those counts to.
	/// </summary>
	public static void CopyElements(PixelGrid.PixelCursor src, uint[] dest, uint n)
	{
		uint v;

		for (uint i = 0; i < n; i++)
		{
			v = src.ReadRelative(i);
			dest[i] = v;
		}
	}

	/// <summary>
	/// Truncating copy from a block cursor into a UIntVector through SetAt; the trailing return has
	/// no effect on the result.
	/// </summary>
	public static void CopyElements(Geometry2.BlockCursor src, UIntVector dest, uint n)
	{
		double v;

		for (uint i = 0; i < n; i++)
		{
			v = src.GetValueAt(i);
			dest.SetAt(i, (uint)v);
		}

		return;
	}

	/// <summary>
	/// Same relative read as above, but the destination is a UIntVector written through SetAt at
	/// positions 0 to n-1.
	/// </summary>
	public static void CopyElements(PixelGrid.PixelCursor src, UIntVector dest, uint n)
	{
		uint v;

		for (uint i = 0; i < n; i++)
		{
			v = src.ReadRelative(i);
			dest.SetAt(i, v);
		}
	}

	/// <summary>
	/// Copies n values from src starting at osrc into dest starting at odest. Both offsets are
	/// value parameters, bumped once per element, so the caller's copies stay unchanged. Example:
	/// osrc 2, odest 5, n 3 copies positions 2, 3, 4 into 5, 6, 7.
	/// </summary>
	public static void CopyStrided(uint osrc, PixelGrid.PixelCursor src, uint odest, PixelGrid.PixelCursor dest, uint n)
	{
		uint v;

		for (uint i = 0; i < n; i++)
		{
			// Here the offset itself, not the loop counter, is handed to ReadRelative, so the walk
			// starts wherever osrc points.
			v = src.ReadRelative(osrc);
			dest.WriteRelative(odest, v);
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Same offset walk, reading a BitStore through its indexer and writing each element into a
	/// Geometry2 with SetAt.
	/// </summary>
	public static void CopyStrided(uint osrc, BitStore src, uint odest, Geometry2 dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src[osrc]);
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// The walk runs forward. If src and dest are the same array and the destination range starts
	/// inside the source range after osrc, values are read after being overwritten. Copying
	/// positions 0..2 to 1..3 this way repeats the first value in all four slots.
	/// </summary>
	public static void CopyStrided(uint osrc, double[] src, uint odest, double[] dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src[osrc];
			dest[odest] = v;
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Each uint from the array is handed to the vector's SetAt at the advancing destination
	/// offset.
	/// </summary>
	public static void CopyStrided(uint osrc, uint[] src, uint odest, IDoubleVector dest, uint n)
	{
		uint v;
		for(uint i=0; i < n; i++)
		{
			v = src[osrc];
			// Only the loop counter i bounds the loop; osrc and odest move with it but are never
			// checked against the containers' lengths here.
			dest.SetAt(odest, v);
			osrc++;
			odest++;
		}
	}

	public static void CopyStrided(uint osrc, uint[] src, uint odest, UIntVector dest, uint n)
	{
		uint v;
		for (uint i = 0; i < n; i++)
		{
			v = src[osrc];
			dest.SetAt(odest, v);
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Plain uint array to uint array copy between two independent offsets.
	/// </summary>
	public static void CopyStrided(uint osrc, uint[] src, uint odest, uint[] dest, uint n)
	{

		uint v;
		for (uint i = 0; i < n; i++)
		{
			v = src[osrc];
			dest[odest] = v;
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Array doubles are written into the Geometry2 one at a time through SetAt.
	/// </summary>
	public static void CopyStrided(uint osrc, double[] src, uint odest, Geometry2 dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src[osrc]);
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Grid destination is written through SetAt at odest, odest+1 and so on.
	/// </summary>
	public static void CopyStrided(uint osrc, uint[] src, uint odest, PixelGrid dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src[osrc]);
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Grid source is read through GetValueAt at osrc, osrc+1 and so on.
	/// </summary>
	public static void CopyStrided(uint osrc, PixelGrid src, uint odest, uint[] dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest[odest] = src.GetValueAt(osrc);
			osrc++;
			odest++;
		}
	}

	public static void CopyStrided(uint osrc, PixelGrid src, uint odest, PixelGrid dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src.GetValueAt(osrc));
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Interface-to-interface copy using GetAt and SetAt, so any IDoubleVector implementation can
	/// be on either side.
	/// </summary>
	public static void CopyStrided(uint osrc, IDoubleVector src, uint odest, IDoubleVector dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src.GetAt(osrc);
			dest.SetAt(odest, v);
			osrc++;
			odest++;
		}
	}

	public static void CopyStrided(uint osrc, double[] src, uint odest, IDoubleVector dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src[osrc];
			dest.SetAt(odest, v);
			osrc++;
			odest++;
		}
	}

	public static void CopyStrided(uint osrc, IDoubleVector src, uint odest, double[] dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src.GetAt(osrc);
			dest[odest] = v;
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Doubles from the vector are truncated into uint slots, so 2.6 becomes 2.
	/// </summary>
	public static void CopyStrided(uint osrc, IDoubleVector src, uint odest, uint[] dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src.GetAt(osrc);
			// The cast is applied to each value read, not to the offset.
			dest[odest] = (uint)v;
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// UIntVector source read through GetValueAt into a plain array.
	/// </summary>
	public static void CopyStrided(uint osrc, UIntVector src, uint odest, uint[] dest, uint n)
	{
		uint v;
		for (uint i = 0; i < n; i++)
		{
			v = src.GetValueAt(osrc);
			dest[odest] = v;
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Matrix2 source is read through its flat indexer, so osrc is a flat element position, not a
	/// row or column.
	/// </summary>
	public static void CopyStrided(uint osrc, Matrix2 src, uint odest, double[] dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src[osrc];
			dest[odest] = v;
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Indexer-to-indexer copy; each source element is read and written in the same statement.
	/// </summary>
	public static void CopyStrided(uint osrc, Matrix2 src, uint odest, Matrix2 dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest[odest] = src[osrc];
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Same flat-position copy for UIntMatrix.
	/// </summary>
	public static void CopyStrided(uint osrc, UIntMatrix src, uint odest, UIntMatrix dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest[odest] = src[osrc];
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Cursor-to-cursor copy using GetValueAt and SetValueAt at the two running offsets.
	/// </summary>
	public static void CopyStrided(uint osrc, Geometry2.BlockCursor src, uint odest, Geometry2.BlockCursor dest, uint n)
	{
		double v;
		for (uint i = 0; i < n; i++)
		{
			v = src.GetValueAt(osrc);
			dest.SetValueAt(odest, v);
			osrc++;
			odest++;
		}
	}

	public static void CopyWhole(double[] a, double[] b)
	{
		AccumulateBlock((uint)0, a, (uint)0, b, (uint)a.Length);
	}

	public static void CopyWhole(Geometry2.BlockCursor a, double[] b)
	{
		VectorKernels.AccumulateBlock((uint)0, a, (uint)0, b, a.GetRowCount());
	}

	/// <summary>
	/// Adds m times two consecutive b values into two consecutive c values: c[j..j+1] +=
	/// m*b[i..i+1]. Example: m=2, b={1,3}, c={10,10} gives c={12,16}.
	/// </summary>
	public static void AxpyPair(double m, uint i, double[] b, uint j, double[] c)
	{
		c[j] += m * b[i];
		c[j + 1] += m * b[i + 1];
	}

	/// <summary>
	/// Same two-element update through Matrix2's indexer, so i and j are flat positions.
	/// </summary>
	public static void AxpyPair(double m, uint i, Matrix2 b, uint j, Matrix2 c)
	{
		c[j] += m * b[i];
		c[j + 1] += m * b[i + 1];
	}

	/// <summary>
	/// The cursor has no compound assignment, so each element is read with GetValueAt, increased by
	/// m times the source value, and stored back with SetValueAt.
	/// </summary>
	public static void AxpyPair(double m, uint i, IDoubleVector b, uint j, Geometry2.BlockCursor c)
	{
		c.SetValueAt(j, c.GetValueAt(j) + m * b.GetAt(i));
		c.SetValueAt(j + 1, c.GetValueAt(j + 1) + m * b.GetAt(i + 1));
	}

	/// <summary>
	/// Read-modify-write through IDoubleVector's GetAt and SetAt, with the source taken from a
	/// plain array.
	/// </summary>
	public static void AxpyPair(double m, uint i, double[] b, uint j, IDoubleVector c)
	{
		c.SetAt(j, c.GetAt(j) + m * b[i]);
		c.SetAt(j + 1, c.GetAt(j + 1) + m * b[i + 1]);
	}

	/// <summary>
	/// Geometry2 is read through its indexer and the sums land in a plain array.
	/// </summary>
	public static void AxpyPair(double m, uint i, Geometry2 b, uint j, double[] c)
	{
		c[j] += m * b[i];
		c[j + 1] += m * b[i + 1];
	}

	/// <summary>
	/// Both operands are Geometry2: the destination is read with its indexer and written back with
	/// SetAt.
	/// </summary>
	public static void AxpyPair(double m, uint i, Geometry2 b, uint j, Geometry2 c)
	{
		c.SetAt(j, c[j] + m * b[i]);
		c.SetAt(j + 1, c[j + 1] + m * b[i + 1]);
	}

	/// <summary>
	/// Three-element form of the scaled add: c[j..j+2] += m*b[i..i+2]. It finishes a Block call
	/// whose count leaves a remainder of three.
	/// </summary>
	public static void AxpyTriple(double m, uint i, double[] b, uint j, double[] c)
	{
		c[j] += m * b[i];
		c[j + 1] += m * b[i + 1];
		c[j + 2] += m * b[i + 2];
	}

	public static void AxpyTriple(double m, uint i, Matrix2 b, uint j, Matrix2 c)
	{
		c[j] += m * b[i];
		c[j + 1] += m * b[i + 1];
		c[j + 2] += m * b[i + 2];
	}

	/// <summary>
	/// Three-element cursor update, one GetValueAt and SetValueAt pair per component.
	/// </summary>
	public static void AxpyTriple(double m, uint i, IDoubleVector b, uint j, Geometry2.BlockCursor c)
	{
		c.SetValueAt(j, c.GetValueAt(j) + m * b.GetAt(i));
		c.SetValueAt(j + 1, c.GetValueAt(j + 1) + m * b.GetAt(i + 1));
		c.SetValueAt(j + 2, c.GetValueAt(j + 2) + m * b.GetAt(i + 2));
	}

	/// <summary>
	/// The destination vector is read with its indexer and written with SetAt.
	/// </summary>
	public static void AxpyTriple(double m, uint i, double[] b, uint j, IDoubleVector c)
	{
		c.SetAt(j, c[j] + m * b[i]);
		c.SetAt(j + 1, c[j + 1] + m * b[i + 1]);
		c.SetAt(j + 2, c[j + 2] + m * b[i + 2]);
	}

	/// <summary>
	/// Geometry2 is read through GetAt here rather than its indexer; the sums accumulate in the
	/// array.
	/// </summary>
	public static void AxpyTriple(double m, uint i, Geometry2 b, uint j, double[] c)
	{
		c[j] += m * b.GetAt(i);
		c[j + 1] += m * b.GetAt(i + 1);
		c[j + 2] += m * b.GetAt(i + 2);
	}

	/// <summary>
	/// All reads and writes go through Geometry2 members, three components starting at i and j.
	/// </summary>
	public static void AxpyTriple(double m, uint i, Geometry2 b, uint j, Geometry2 c)
	{
		c.SetAt(j, c[j] + m * b.GetAt(i));
		c.SetAt(j + 1, c[j + 1] + m * b.GetAt(i + 1));
		c.SetAt(j + 2, c[j + 2] + m * b.GetAt(i + 2));
	}

	// fused operations
	public static void AxpyBlock(double m, uint i, double[] b, uint j, double[] c, uint n)
	{
		// Computes c[j+t] += m*b[i+t] for t from 0 to n-1. Full groups of four run inline, then
		// the leftover is finished by one of the tail branches at the advanced i and j. Example
		// n=11: k=2 groups cover eight elements, n becomes 3, and AxpyTriple does the last three.
		// With n=0 nothing is written.
		uint k;

		if (n >= 4)
		{
			// k counts whole groups of four: 11/4 is 2, and 4/4 is 1.
			k = n / 4;
			// For unsigned values n & 3 equals n % 4. After this line n holds only the tail count,
			// so the checks below never see the original length.
			n &= 3;

			for(uint z=0; z < k; z++)
			{
				// mcap is only a local copy of m and gives the same results as using m directly.
				double mcap = m;
				c[j] += mcap * b[i];
				c[j + 1] += mcap * b[i + 1];
				c[j + 2] += mcap * b[i + 2];
				c[j + 3] += mcap * b[i + 3];

				i += 4;
				j += 4;
			}
		}

		// A remainder of 0 falls through all three checks, so a multiple-of-four count ends after
		// the grouped loop.
		if (n == 1)
		{
			double mcap = m;
			c[j] += mcap * b[i];
			return;
		}

		// The i and j passed on already point past the grouped part, so the helper touches only
		// the last two elements.
		if (n == 2)
		{
			AxpyPair(m, i, b, j, c);
			return;
		}

		// The last three elements go to the Triple helper with the same advanced offsets.
		if(n == 3)
		{
			AxpyTriple(m, i, b, j, c);
			return;
		}
	}

	/// <summary>
	/// Same four-way split as the array version, but the destination is a block cursor updated
	/// through GetValueAt/SetValueAt. The source IDoubleVector is read through its indexer, and the
	/// tail uses the IDoubleVector-to-cursor Pair and Triple overloads.
	/// </summary>
	public static void AxpyBlock(double m, uint i, IDoubleVector b, uint j, Geometry2.BlockCursor c, uint n)
	{
		uint k;

		if (n >= 4)
		{
			k = n / 4;
			n &= 3;

			for (uint z = 0; z < k; z++)
			{
				double mcap = m;
				c.SetValueAt(j, c.GetValueAt(j) + mcap * b[i]);
				c.SetValueAt(j + 1, c.GetValueAt(j + 1) + mcap * b[i + 1]);
				c.SetValueAt(j + 2, c.GetValueAt(j + 2) + mcap * b[i + 2]);
				c.SetValueAt(j + 3, c.GetValueAt(j + 3) + mcap * b[i + 3]);

				i += 4;
				j += 4;
			}
		}

		if (n == 1)
		{
			double mcap = m;
			c.SetValueAt(j, c.GetValueAt(j) + mcap * b[i]);
			return;
		}

		if (n == 2)
		{
			AxpyPair(m, i, b, j, c);
			return;
		}

		if (n == 3)
		{
			AxpyTriple(m, i, b, j, c);
			return;
		}

	}

	/// <summary>
	/// Array source, IDoubleVector destination: each step reads c through its indexer, adds m times
	/// the source value, and writes back with SetAt.
	/// </summary>
	public static void AxpyBlock(double m, uint i, double[] b, uint j, IDoubleVector c, uint n)
	{
		uint k;

		if (n >= 4)
		{
			k = n / 4;
			n &= 3;

			for (uint z = 0; z < k; z++)
			{
				double mcap = m;
				c.SetAt(j, c[j] + mcap * b[i]);
				c.SetAt(j + 1, c[j + 1] + mcap * b[i + 1]);
				c.SetAt(j + 2, c[j + 2] + mcap * b[i + 2]);
				c.SetAt(j + 3, c[j + 3] + mcap * b[i + 3]);

				i += 4;
				j += 4;
			}
		}

		if (n == 1)
		{
			double mcap = m;
			c.SetAt(j, c[j] + mcap * b[i]);
			return;
		}

		if (n == 2)
		{
			AxpyPair(m, i, b, j, c);
			return;
		}

		if (n == 3)
		{
			AxpyTriple(m, i, b, j, c);
			return;
		}
	}

	/// <summary>
	/// Geometry2 on both sides, using the indexer for reads and SetAt for writes, with the same
	/// grouping and tail dispatch.
	/// </summary>
	public static void AxpyBlock(double m, uint i, Geometry2 b, uint j, Geometry2 c, uint n)
	{
		uint k;

		if (n >= 4)
		{
			k = n / 4;
			n &= 3;

			for (uint z = 0; z < k; z++)
			{
				double mcap = m;
				c.SetAt(j, c[j] + mcap * b[i]);
				c.SetAt(j + 1, c[j + 1] + mcap * b[i + 1]);
				c.SetAt(j + 2, c[j + 2] + mcap * b[i + 2]);
				c.SetAt(j + 3, c[j + 3] + mcap * b[i + 3]);

				i += 4;
				j += 4;
			}
		}

		if (n == 1)
		{
			double mcap = m;
			c.SetAt(j, c[j] + mcap * b[i]);
			return;
		}

		if (n == 2)
		{
			AxpyPair(m, i, b, j, c);
			return;
		}

		if (n == 3)
		{
			AxpyTriple(m, i, b, j, c);
			return;
		}
	}

	/// <summary>
	/// Matrix2 on both sides with flat positions and compound assignment through the indexer.
	/// </summary>
	public static void AxpyBlock(double m, uint i, Matrix2 b, uint j, Matrix2 c, uint n)
	{
		uint k;

		if (n >= 4)
		{
			k = n / 4;
			n &= 3;

			for (uint z = 0; z < k; z++)
			{
				double mcap = m;
				c[j] += mcap * b[i];
				c[j + 1] += mcap * b[i + 1];
				c[j + 2] += mcap * b[i + 2];
				c[j + 3] += mcap * b[i + 3];

				i += 4;
				j += 4;
			}
		}

		if (n == 1)
		{
			double mcap = m;
			c[j] += mcap * b[i];
			return;
		}

		if (n == 2)
		{
			AxpyPair(m, i, b, j, c);
			return;
		}

		if (n == 3)
		{
			AxpyTriple(m, i, b, j, c);
			return;
		}
	}

	/// <summary>
	/// Linear interpolation per component: c = a + x*(b - a). x=0 gives a, x=1 gives b, and x=0.5
	/// gives the midpoint. Example: a={2,4}, b={6,0}, x=0.25 gives c={3,3}.
	/// </summary>
	public static void LerpPair(double x, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		double aval, bval;
		aval = a.GetAt(i);
		// Despite its name, bval holds a's second component; b is read directly in the two
		// expressions below.
		bval = a.GetAt(i + 1);

		c[k] = aval + x * (b.GetAt(j) - aval);
		c[k + 1] = bval + x * (b.GetAt(j + 1) - bval);
	}

	/// <summary>
	/// Array version of the two-component interpolation, with the same formula and the same roles
	/// for aval and bval.
	/// </summary>
	public static void LerpPair(double x, uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double aval, bval;
		aval = a[i];
		bval = a[i + 1];

		c[k] = aval + x * (b[j] - aval);
		c[k + 1] = bval + x * (b[j + 1] - bval);
	}

	/// <summary>
	/// Three-component interpolation from a toward b, written to c[k..k+2]; x outside 0..1
	/// extrapolates past either end.
	/// </summary>
	public static void LerpTriple(double x, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		double aval, bval, cval;
		aval = a.GetAt(i);
		bval = a.GetAt(i + 1);
		cval = a.GetAt(i + 2);

		c[k] = aval + x * (b.GetAt(j) - aval);
		c[k + 1] = bval + x * (b.GetAt(j + 1) - bval);
		c[k + 2] = cval + x * (b.GetAt(j + 2) - cval);
	}

	/// <summary>
	/// Array version of the three-component interpolation.
	/// </summary>
	public static void LerpTriple(double x, uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double aval, bval, cval;
		aval = a[i];
		bval = a[i + 1];
		cval = a[i + 2];

		c[k] = aval + x * (b[j] - aval);
		c[k + 1] = bval + x * (b[j + 1] - bval);
		c[k + 2] = cval + x * (b[j + 2] - cval);
	}

	// Fused operations: dispatch to 1D . . . 3D
	public static void LerpBlock(double x, uint i, double[] a, uint j, double[] b, uint k, double[] c, uint n)
	{
		// Interpolates n consecutive elements: c[k+t] = a[i+t] + x*(b[j+t] - a[i+t]). Groups of
		// four run inline, and a remainder of two or three goes to LerpPair or LerpTriple at the
		// advanced offsets. Example n=6: one group of four, then LerpPair handles the last two.
		uint z;
		double aval0, aval1, aval2, aval3, aval4;

		if(n >= 4)
		{
			// reps counts the whole groups of four, taken before n is reduced to its remainder.
			uint reps = n / 4;
			// n now holds 0 to 3, and the single-element case below is handled inline without a
			// helper.
			n &= 3;

			for(z=0; z < reps; z++)
			{
				aval0 = a[i];
				aval1 = a[i + 1];
				aval2 = a[i + 2];
				aval3 = a[i + 3];

				c[k] = aval0 + x * (b[j] - aval0);
				c[k + 1] = aval1 + x * (b[j + 1] - aval1);
				c[k + 2] = aval2 + x * (b[j + 2] - aval2);
				c[k + 3] = aval3 + x * (b[j + 3] - aval3);

				i += 4;
				j += 4;
				k += 4;
			}
		}

		// aval4 is used only for the lone leftover element.
		if (n == 1)
		{
			aval4 = a[i];
			c[k] = aval4 + x * (b[j] - aval4);
			return;
		}

		if (n == 2)
		{
			LerpPair(x, i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			LerpTriple(x, i, a, j, b, k, c);
			return;
		}
	}

	/// <summary>
	/// Geometry2 sources read through GetAt, results in a plain array. Same grouping and same tail
	/// helpers as the array version.
	/// </summary>
	public static void LerpBlock(double x, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c, uint n)
	{
		uint z;
		double aval0, aval1, aval2, aval3, aval4;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (z = 0; z < reps; z++)
			{
				aval0 = a.GetAt(i);
				aval1 = a.GetAt(i + 1);
				aval2 = a.GetAt(i + 2);
				aval3 = a.GetAt(i + 3);

				c[k] = aval0 + x * (b.GetAt(j) - aval0);
				c[k + 1] = aval1 + x * (b.GetAt(j + 1) - aval1);
				c[k + 2] = aval2 + x * (b.GetAt(j + 2) - aval2);
				c[k + 3] = aval3 + x * (b.GetAt(j + 3) - aval3);

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			aval4 = a.GetAt(i);
			c[k] = aval4 + x * (b.GetAt(j) - aval4);
			return;
		}

		if (n == 2)
		{
			LerpPair(x, i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			LerpTriple(x, i, a, j, b, k, c);
			return;
		}
	}

	public static void LerpBlock(double x, uint i, Geometry2 a, uint j, Geometry2 b, uint k, Geometry2 c, uint n)
	{
		// No grouping here: one element per iteration, reading both sources and writing c through
		// SetAt. The three offsets advance together.
		for (uint z = 0; z < n; z++)
		{
			double aval0 = a.GetAt(i);
			c.SetAt(k, aval0 + x * (b.GetAt(j) - aval0));
			i++;
			j++;
			k++;
		}
	}

	// functions for comparing vectors
	public static bool AreEqual(UIntVector a, UIntVector b)
	{
		// Lengths are compared first and && short-circuits, so vectors of different length return
		// false without reading any element. Equal lengths go on to an element-by-element check
		// over that length.
		return (a.GetLength() == b.GetLength() && VectorKernels.ContentEquals(a, b, a.GetLength()));
	}

	public static bool ContentEquals(IDoubleVector a, IDoubleVector b, uint n)
	{
		// res starts true, so an empty comparison (n=0) reports equal.
		bool res = true;

		// The comparison sits in the for increment clause. res is updated after each step and
		// tested in the next condition, so the loop stops right after the first mismatch. Equality
		// is exact: NaN never matches anything, and 0.0 equals -0.0.
		for(uint i=0; i < n && res; res = (a.GetAt(i) == b.GetAt(i)), i++)
			;

		return res;
	}

	/// <summary>
	/// uint version of the early-exit comparison; AreEqual relies on this overload.
	/// </summary>
	public static bool ContentEquals(UIntVector a, UIntVector b, uint n)
	{
		bool res = true;

		uint i;
		// The same update-in-increment pattern; a mismatch at index 0 ends the loop after one
		// comparison.
		for(i=0; i < n && res; res = (a.GetValueAt(i) == b.GetValueAt(i)), i++)
			;

		return res;
	}

	/// <summary>
	/// Copies src[i..i+2] into dest[j..j+2] through Geometry2.SetAt, one component per call.
	/// </summary>
	public static void CopyThree(uint i, double[] src, uint j, Geometry2 dest)
	{
		dest.SetAt(j, src[i]);
		dest.SetAt(j + 1, src[i + 1]);
		dest.SetAt(j + 2, src[i + 2]);
	}

	public static void CopyThree(uint i, Geometry2 src, uint j, double[] dest)
	{
		dest[j] = src.GetAt(i);
		dest[j + 1] = src.GetAt(i + 1);
		dest[j + 2] = src.GetAt(i + 2);
	}

	public static void CopyThree(uint i, Geometry2 src, uint j, Matrix2 dest)
	{
		dest[j] = src.GetAt(i);
		dest[j + 1] = src.GetAt(i + 1);
		dest[j + 2] = src.GetAt(i + 2);
	}

	public static void CopyThree(uint i, double[] src, uint j, Matrix2 dest)
	{
		dest[j] = src[i];
		dest[j + 1] = src[i + 1];
		dest[j + 2] = src[i + 2];
	}

	public static void CopyThree(uint i, Matrix2 src, uint j, Matrix2 dest)
	{
		dest[j] = src[i];
		dest[j + 1] = src[i + 1];
		dest[j + 2] = src[i + 2];
	}

	/// <summary>
	/// Grid values are read through GetValueAt and stored as uint in the array.
	/// </summary>
	public static void CopyThree(uint i, PixelGrid src, uint j, uint[] dest)
	{
		dest[j] = src.GetValueAt(i);
		dest[j + 1] = src.GetValueAt(i + 1);
		dest[j + 2] = src.GetValueAt(i + 2);
	}

	public static void CopyThree(uint i, double[] src, uint j, double[] dest)
	{
		dest[j] = src[i];
		dest[j + 1] = src[i + 1];
		dest[j + 2] = src[i + 2];
	}

	public static void CopyThree(uint i, uint[] src, uint j, uint[] dest)
	{
		dest[j] = src[i];
		dest[j + 1] = src[i + 1];
		dest[j + 2] = src[i + 2];
	}

	/// <summary>
	/// Writes b = m*a over the element count from a.Length(), starting at zero on both sides; b
	/// must hold at least that many elements.
	/// </summary>
	public static void ScaleAll(double m, Matrix2 a, Matrix2 b)
	{
		// Calls the Matrix2 overload of ScaleBlock, which indexes both matrices by flat position.
		ScaleBlock(m, a, b, a.Length());
	}

	public static void ScaleAll(double m, double[] a, double[] b)
	{
		// Array form: count is a.Length, and b receives the scaled values at the same indices.
		ScaleBlock(m, a, b, (uint)a.Length);
	}

	/// <summary>
	/// Count comes from the source's Rows(), and copying starts at position 0 on both sides.
	/// </summary>
	public static void CopyVectorAll(Matrix2.DoubleView a, double[] b)
	{
		CopyElements(a, b, a.Rows());
	}

	public static void CopyVectorAll(PixelGrid.PixelCursor a, UIntVector b)
	{
		// Count is the source cursor's row width, and the copy goes through the counter-based
		// relative reads.
		CopyElements(a, b, a.GetRowWidth());
	}

	public static void CopyVectorAll(PixelGrid.PixelCursor a, uint[] b)
	{
		CopyElements(a, b, a.GetRowWidth());
	}

	public static void CopyVectorAll(Geometry2.BlockCursor a, double[] b)
	{
		CopyElements(a, b, a.GetRowCount());
	}

	public static void CopyVectorAll(Geometry2.BlockCursor a, Geometry2.BlockCursor b)
	{
		// Unlike the overloads above, this one starts each side at the cursor's own GetOffset()
		// value and uses CopyStrided, with the count taken from the source's row count.
		CopyStrided(a.GetOffset(), a, b.GetOffset(), b, a.GetRowCount());
	}

	public static void CopyVectorAll(PixelGrid.PixelCursor a, PixelGrid.PixelCursor b)
	{
		// Pixel cursors likewise start at their own offsets, with the count from the source's row
		// width.
		CopyStrided(a.GetOffset(), a, b.GetOffset(), b, a.GetRowWidth());
	}

	public static void CopyVectorAll(IDoubleVector a, IDoubleVector b)
	{
		// Count comes from the source vector; the destination is written from index 0 on.
		CopyElements(a, b, a.GetLength());
	}

	public static void CopyVectorAll(IIntVector a, IIntVector b)
	{
		// Integer vector copy, count from the source vector's length.
		CopyElements(a, b, a.GetLength());
	}

	public static void CopyVectorAll(double[] a, double[] b)
	{
		// Count is src.Length, so dest must be at least as long.
		CopyElements(a, b, (uint)a.Length);
	}

	public static void CopyVectorAll(Matrix2 a, Matrix2 b)
	{
		CopyElements(a, b, a.Length());
	}

	/// <summary>
	/// Interface copy used by CopyVectorAll. Both sides start at index 0, not at any start index
	/// the vectors report.
	/// </summary>
	public static void CopyElements(IDoubleVector src, IDoubleVector dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(i, src.GetAt(i));
		}
	}

	/// <summary>
	/// Integer interface copy, index for index from 0.
	/// </summary>
	public static void CopyElements(IIntVector src, IIntVector dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(i, src.GetAt(i));
		}
	}

	/// <summary>
	/// Geometry2 source read through its indexer, destination through SetAt, at independent running
	/// offsets.
	/// </summary>
	public static void CopyStrided(uint osrc, Geometry2 src, uint odest, Geometry2 dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src[osrc]);
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// Offset walk for integer vectors, used by the IIntVector AppendCopy below.
	/// </summary>
	public static void CopyStrided(uint osrc, IIntVector src, uint odest, IIntVector dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src.GetAt(osrc));
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// ItemSequence reads use GetItem and writes use SetAt; this is the copy behind the
	/// ItemSequence append.
	/// </summary>
	public static void CopyStrided(uint osrc, ItemSequence src, uint odest, ItemSequence dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src.GetItem(osrc));
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// DataSlice pairs GetItem with SetItem at the two running offsets.
	/// </summary>
	public static void CopyStrided(uint osrc, DataSlice src, uint odest, DataSlice dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetItem(odest, src.GetItem(osrc));
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// SegmentView is read with ItemAt and written with SetAt.
	/// </summary>
	public static void CopyStrided(uint osrc, SegmentView src, uint odest, SegmentView dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src.ItemAt(osrc));
			osrc++;
			odest++;
		}
	}

	/// <summary>
	/// UIntVector walk used by both UIntVector appends.
	/// </summary>
	public static void CopyStrided(uint osrc, UIntVector src, uint odest, UIntVector dest, uint n)
	{
		for (uint i = 0; i < n; i++)
		{
			dest.SetAt(odest, src.GetValueAt(osrc));
			osrc++;
			odest++;
		}
	}

	// '2d' operators
	public static void CopyPair(uint i, double[] src, uint j, Geometry2 dest)
	{
		// Copies two consecutive array values into a Geometry2 through SetAt.
		dest.SetAt(j, src[i]);
		dest.SetAt(j + 1, src[i + 1]);
	}

	/// <summary>
	/// Two grid values are read through GetValueAt into consecutive array slots.
	/// </summary>
	public static void CopyPair(uint i, PixelGrid src, uint j, uint[] dest)
	{
		dest[j] = src.GetValueAt(i);
		dest[j + 1] = src.GetValueAt(i + 1);
	}

	public static void CopyPair(uint i, uint[] src, uint j, uint[] dest)
	{
		dest[j] = src[i];
		dest[j + 1] = src[i + 1];
	}

	/// <summary>
	/// Scaled difference: d[k..k+2] = m*(b - c), component by component. ScaledDiffBlock calls this
	/// overload when its remainder is three.
	/// </summary>
	public static void DiffTriple(double m, uint i, Geometry2 b, uint j, Geometry2 c, uint k, double[] d)
	{
		// m multiplies the whole difference, so m=2, b=5, c=3 gives 4.
		d[k] = m * (b.GetAt(i) - c.GetAt(j));
		d[k + 1] = m * (b.GetAt(i + 1) - c.GetAt(j + 1));
		d[k + 2] = m * (b.GetAt(i + 2) - c.GetAt(j + 2));

		return;
	}

	public static void DiffTriple(uint i, double[] a, uint j, Geometry2 b, uint k, double[] c)
	{
		// Plain difference c = a - b over three components; the overloads that follow differ only
		// in which operand types they read through.
		c[k] = a[i] - b.GetAt(j);
		c[k + 1] = a[i + 1] - b.GetAt(j + 1);
		c[k + 2] = a[i + 2] - b.GetAt(j + 2);
		return;
	}

	public static void DiffTriple(uint i, Geometry2.BlockCursor a, uint j, double[] b, uint k, double[] c)
	{
		// Cursor read through GetValueAt minus array values, three components.
		c[k] = a.GetValueAt(i) - b[j];
		c[k + 1] = a.GetValueAt(i + 1) - b[j + 1];
		c[k + 2] = a.GetValueAt(i + 2) - b[j + 2];
		return;
	}

	public static void DiffTriple(uint i, Matrix2.DoubleView a, uint j, double[] b, uint k, double[] c)
	{
		// DoubleView read through At minus array values, three components.
		c[k] = a.At(i) - b[j];
		c[k + 1] = a.At(i + 1) - b[j + 1];
		c[k + 2] = a.At(i + 2) - b[j + 2];
		return;
	}

	public static void DiffTriple(uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		c[k] = a[i] - b[j];
		c[k + 1] = a[i + 1] - b[j + 1];
		c[k + 2] = a[i + 2] - b[j + 2];
		return;
	}

	public static void DiffTriple(uint i, double[] a, uint j, Geometry2.BlockCursor b, uint k, double[] c)
	{
		c[k] = a[i] - b.GetValueAt(j);
		c[k + 1] = a[i + 1] - b.GetValueAt(j + 1);
		c[k + 2] = a[i + 2] - b.GetValueAt(j + 2);
		return;
	}

	public static void DiffTriple(uint i, Geometry2 a, uint j, double[] b, uint k, double[] c)
	{
		c[k] = a.GetAt(i) - b[j];
		c[k + 1] = a.GetAt(i + 1) - b[j + 1];
		c[k + 2] = a.GetAt(i + 2) - b[j + 2];
        return;
    }

	/// <summary>
	/// Same three-component difference, but the result lands in a Matrix2 through its indexer at
	/// flat positions k..k+2.
	/// </summary>
	public static void DiffTriple(uint i, Geometry2 a, uint j, double[] b, uint k, Matrix2  c)
	{
		c[k]  = a.GetAt(i)    - b[j];
		c[k + 1] = a.GetAt(i + 1) - b[j + 1];
		c[k + 2]= a.GetAt(i + 2) - b[j + 2];
		return;
	}

	/// <summary>
	/// Matrix2 on all three sides, with flat positions for each.
	/// </summary>
	public static void DiffTriple(uint i, Matrix2 a, uint j, Matrix2 b, uint k, Matrix2 c)
	{
		c[k] = a[i] - b[j];
		c[k + 1] = a[i + 1] - b[j + 1];
		c[k + 2] = a[i + 2] - b[j + 2];
        return;
    }

	public static void DiffTriple(uint i, Matrix2 a, uint j, double[] b, uint k, Matrix2 c)
	{
		c[k] = a[i] - b[j];
		c[k + 1] = a[i + 1] - b[j + 1];
		c[k + 2] = a[i + 2] - b[j + 2];
		return;
	}

	public static void DiffTriple(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b, uint k, double[] c)
	{
		c[k] = a.GetValueAt(i) - b.GetValueAt(j);
		c[k + 1] = a.GetValueAt(i + 1) - b.GetValueAt(j + 1);
		c[k + 2] = a.GetValueAt(i + 2) - b.GetValueAt(j + 2);
		return;
	}

	public static void DiffTriple(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b, uint k, IDoubleVector c)
	{
		// Results go into an IDoubleVector through SetAt rather than an array.
		c.SetAt(k, a.GetValueAt(i) - b.GetValueAt(j));
		c.SetAt(k + 1, a.GetValueAt(i + 1) - b.GetValueAt(j + 1));
		c.SetAt(k + 2, a.GetValueAt(i + 2) - b.GetValueAt(j + 2));

		return;
	}

	public static void DiffTriple(uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		c[k] = a.GetAt(i) - b.GetAt(j);
		c[k + 1] = a.GetAt(i + 1) - b.GetAt(j + 1);
		c[k + 2] = a.GetAt(i + 2) - b.GetAt(j + 2);
		return;
	}

	public static void DiffTriple(uint i, Matrix2 a, uint j, Matrix2 b, uint k, double[] c)
	{
		c[k] = a[i] - b[j];
		c[k + 1] = a[i + 1] - b[j + 1];
		c[k + 2] = a[i + 2] - b[j + 2];
		return;
	}

	public static void DiffTriple(uint i, Geometry2 a, uint j, Geometry2 b, uint k, Matrix2 c)
	{
		c[k] = a.GetAt(i) - b.GetAt(j);
		c[k + 1] = a.GetAt(i + 1) - b.GetAt(j + 1);
		c[k + 2] = a.GetAt(i + 2) - b.GetAt(j + 2);
		return;
	}

	// 2d . . .
	public static void DiffPair(uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		// Two-component difference c = a - b. Both b values are loaded before c is written, so c
		// may be the same array as b at the same offset. Example: a={5,7}, b={1,2} gives c={4,5}.
		double bival, biplus1val;
		// Reading b first keeps the result correct when c and b share storage.
		bival = b[j];
		biplus1val = b[j + 1];

		c[k] = a[i] - bival;
		c[k + 1] = a[i + 1] - biplus1val;
		return;
    }

	/// <summary>
	/// Cursor-to-cursor two-component difference into an array.
	/// </summary>
	public static void DiffPair(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b, uint k, double[] c)
	{
		double bival, biplus1val;
		bival = b.GetValueAt(j);
		biplus1val = b.GetValueAt(j + 1);

		c[k] = a.GetValueAt(i) - bival;
		c[k + 1] = a.GetValueAt(i + 1) - biplus1val;
		return;
    }

	/// <summary>
	/// Cursor difference written to an IDoubleVector via SetAt.
	/// </summary>
	public static void DiffPair(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b, uint k, IDoubleVector c)
	{
		double bival, biplus1val;
		bival = b.GetValueAt(j);
		biplus1val = b.GetValueAt(j + 1);

		c.SetAt(k, a.GetValueAt(i) - bival);
		c.SetAt(k + 1, a.GetValueAt(i + 1) - biplus1val);
		return;
	}

	/// <summary>
	/// Cursor minus array, stored in an array.
	/// </summary>
	public static void DiffPair(uint i, Geometry2.BlockCursor a, uint j, double[] b, uint k, double[] c)
	{
		double bival, biplus1val;
		bival = b[j];
		biplus1val = b[j + 1];

		c[k] = a.GetValueAt(i) - bival;
		c[k + 1] = a.GetValueAt(i + 1) - biplus1val;
		return;
    }

	/// <summary>
	/// Geometry2 is read through its indexer here, not through GetAt.
	/// </summary>
	public static void DiffPair(uint i, double[] a, uint j, Geometry2 b, uint k, double[] c)
	{
		double bival, biplus1val;
		bival = b[j];
		biplus1val = b[j + 1];

		c[k] = a[i] - bival;
		c[k + 1] = a[i + 1] - biplus1val;
		return;
	}

	/// <summary>
	/// Array minus cursor, two components.
	/// </summary>
	public static void DiffPair(uint i, double[] a, uint j, Geometry2.BlockCursor b, uint k, double[] c)
	{
		double bval, biplus1val;
		bval = b.GetValueAt(j);
		biplus1val = b.GetValueAt(j + 1);

		c[k] = a[i] - bval;
		c[k + 1] = a[i + 1] - biplus1val;
		return;
    }

	/// <summary>
	/// Geometry2 minus Geometry2 through GetAt, stored in an array.
	/// </summary>
	public static void DiffPair(uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		double bval, biplus1val;
		bval = b.GetAt(j);
		biplus1val = b.GetAt(j + 1);

		c[k] = a.GetAt(i) - bval;
		c[k + 1] = a.GetAt(i + 1) - biplus1val;
		return;
	}

	public static void DiffPair(uint i, Geometry2 a, uint j, Geometry2 b, uint k, Matrix2 c)
	{
		double bval, biplus1val;
		bval = b.GetAt(j);
		biplus1val = b.GetAt(j + 1);

		c[k] = a.GetAt(i) - bval;
		c[k + 1] = a.GetAt(i + 1) - biplus1val;
		return;
    }

	/// <summary>
	/// DoubleView minus array, two components.
	/// </summary>
	public static void DiffPair(uint i, Matrix2.DoubleView a, uint j, double[] b, uint k, double[] c)
	{
		double bval, biplus1val;
		bval = b[j];
		biplus1val = b[j + 1];

		c[k] = a.At(i) - bval;
		c[k + 1] = a.At(i + 1) - biplus1val;
		return;
    }

	public static void DiffBlock(uint i, double[] a, uint j, double[] b, uint k, double[] c, uint n)
	{
		// Computes c[k+t] = a[i+t] - b[j+t] for t from 0 to n-1: four at a time, then a tail of 1
		// inline, 2 via DiffPair or 3 via DiffTriple. Example n=7: one group of four, then
		// DiffTriple at i+4, j+4, k+4.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for(uint z=0; z < reps; z++)
			{
				// The four b values are fetched before anything is written to c in this group, so
				// c can coincide with b at the same offset.
				double bival, biplus1val, biplus2val, biplus3val;
				bival = b[j];
				biplus1val = b[j + 1];
				biplus2val = b[j + 2];
				biplus3val = b[j + 3];

				c[k] = a[i] - bival;
				c[k + 1] = a[i + 1] - biplus1val;
				c[k + 2] = a[i + 2] - biplus2val;
				c[k + 3] = a[i + 3] - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		// A single leftover element is subtracted inline.
		if (n == 1)
		{
			double bival;
			bival = b[j];
			c[k] = a[i] - bival;
			return;
		}

		// A leftover of two uses DiffPair with the advanced offsets.
		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		// A leftover of three uses the DiffTriple overload that has no scale factor.
		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}
	}

	/// <summary>
	/// Cursor-to-cursor difference into an array; offsets i and j are positions as the cursors'
	/// GetValueAt counts them.
	/// </summary>
	public static void DiffBlock(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b, uint k, double[] c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bival, biplus1val, biplus2val, biplus3val;
				bival = b.GetValueAt(j);
				biplus1val = b.GetValueAt(j + 1);
				biplus2val = b.GetValueAt(j + 2);
				biplus3val = b.GetValueAt(j + 3);

				c[k] = a.GetValueAt(i) - bival;
				c[k + 1] = a.GetValueAt(i + 1) - biplus1val;
				c[k + 2] = a.GetValueAt(i + 2) - biplus2val;
				c[k + 3] = a.GetValueAt(i + 3) - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bival;
			bival = b.GetValueAt(j);
			c[k] = a.GetValueAt(i) - bival;
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}

	}

	/// <summary>
	/// Same cursor difference, but the output goes into an IDoubleVector through SetAt starting at
	/// k.
	/// </summary>
	public static void DiffBlock(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b, uint k, IDoubleVector c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bival, biplus1val, biplus2val, biplus3val;
				bival = b.GetValueAt(j);
				biplus1val = b.GetValueAt(j + 1);
				biplus2val = b.GetValueAt(j + 2);
				biplus3val = b.GetValueAt(j + 3);

				c.SetAt(k, a.GetValueAt(i) - bival);
				c.SetAt(k + 1, a.GetValueAt(i + 1) - biplus1val);
				c.SetAt(k + 2, a.GetValueAt(i + 2) - biplus2val);
				c.SetAt(k + 3, a.GetValueAt(i + 3) - biplus3val);

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bival;
			bival = b.GetValueAt(j);
			c.SetAt(k, a.GetValueAt(i) - bival);
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}

	}

	/// <summary>
	/// DoubleView minus array, grouped the same way.
	/// </summary>
	public static void DiffBlock(uint i, Matrix2.DoubleView a, uint j, double[] b, uint k, double[] c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bival, biplus1val, biplus2val, biplus3val;
				bival = b[j];
				biplus1val = b[j + 1];
				biplus2val = b[j + 2];
				biplus3val = b[j + 3];

				c[k] = a.At(i) - bival;
				c[k + 1] = a.At(i + 1) - biplus1val;
				c[k + 2] = a.At(i + 2) - biplus2val;
				c[k + 3] = a.At(i + 3) - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bival;
			bival = b[j];
			c[k] = a.At(i) - bival;
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}

	}

	/// <summary>
	/// Cursor minus array, with the four array values cached per group.
	/// </summary>
	public static void DiffBlock(uint i, Geometry2.BlockCursor a, uint j, double[] b, uint k, double[] c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bival, biplus1val, biplus2val, biplus3val;
				bival = b[j];
				biplus1val = b[j + 1];
				biplus2val = b[j + 2];
				biplus3val = b[j + 3];

				c[k] = a.GetValueAt(i) - bival;
				c[k + 1] = a.GetValueAt(i + 1) - biplus1val;
				c[k + 2] = a.GetValueAt(i + 2) - biplus2val;
				c[k + 3] = a.GetValueAt(i + 3) - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bival;
			bival = b[j];
			c[k] = a.GetValueAt(i) - bival;
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}
	}

	/// <summary>
	/// Array minus cursor, with the four cursor values cached per group.
	/// </summary>
	public static void DiffBlock(uint i, double[] a, uint j, Geometry2.BlockCursor b, uint k, double[] c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bval, biplus1val, biplus2val, biplus3val;
				bval = b.GetValueAt(j);
				biplus1val = b.GetValueAt(j + 1);
				biplus2val = b.GetValueAt(j + 2);
				biplus3val = b.GetValueAt(j + 3);

				c[k] = a[i] - bval;
				c[k + 1] = a[i + 1] - biplus1val;
				c[k + 2] = a[i + 2] - biplus2val;
				c[k + 3] = a[i + 3] - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bval;
			bval = b.GetValueAt(j);
			c[k] = a[i] - bval;
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}

	}

	/// <summary>
	/// Geometry2 minus Geometry2 into an array, read through GetAt.
	/// </summary>
	public static void DiffBlock(uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bval, biplus1val, biplus2val, biplus3val;
				bval = b.GetAt(j);
				biplus1val = b.GetAt(j + 1);
				biplus2val = b.GetAt(j + 2);
				biplus3val = b.GetAt(j + 3);

				c[k] = a.GetAt(i) - bval;
				c[k + 1] = a.GetAt(i + 1) - biplus1val;
				c[k + 2] = a.GetAt(i + 2) - biplus2val;
				c[k + 3] = a.GetAt(i + 3) - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bval;
			bval = b.GetAt(j);
			c[k] = a.GetAt(i) - bval;
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}

	}

	/// <summary>
	/// Geometry2 difference written into a Matrix2 at flat positions.
	/// </summary>
	public static void DiffBlock(uint i, Geometry2 a, uint j, Geometry2 b, uint k, Matrix2 c, uint n)
	{
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bval, biplus1val, biplus2val, biplus3val;
				bval = b.GetAt(j);
				biplus1val = b.GetAt(j + 1);
				biplus2val = b.GetAt(j + 2);
				biplus3val = b.GetAt(j + 3);

				c[k] = a.GetAt(i) - bval;
				c[k + 1] = a.GetAt(i + 1) - biplus1val;
				c[k + 2] = a.GetAt(i + 2) - biplus2val;
				c[k + 3] = a.GetAt(i + 3) - biplus3val;

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bval;
			bval = b.GetAt(j);
			c[k] = a.GetAt(i) - bval;
			return;
		}

		if (n == 2)
		{
			DiffPair(i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			DiffTriple(i, a, j, b, k, c);
			return;
		}
	}

	/// <summary>
	/// Writes the 3D cross product a × b into c[k..k+2]. b's components are cached first, so c may
	/// share storage with b. a is still read while c is being written, so c must not overlap a's
	/// three slots. Example: a=(1,0,0), b=(0,1,0) gives c=(0,0,1).
	/// </summary>
	public static void CrossProduct(uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double b0val, b1val, b2val;
		// All three b components are loaded before the first write to c.
		b0val = b[j];
		b1val = b[j + 1];
		b2val = b[j + 2];

		// Each component uses the two other axes: x from y and z, y from z and x, z from x and y.
		c[k] = a[i + 1] * b2val - a[i + 2] * b1val;
		c[k + 1] = a[i + 2] * b0val - a[i] * b2val;
		c[k + 2] = a[i] * b1val - a[i + 1] * b0val;
	}

	public static void CrossProduct(uint i, Matrix2 a, uint j, double[] b, uint k, double[] c)
	{
		double b0val, b1val, b2val;
		b0val = b[j];
		b1val = b[j + 1];
		b2val = b[j + 2];

		c[k] = a[i + 1] * b2val - a[i + 2] * b1val;
		c[k + 1] = a[i + 2] * b0val - a[i] * b2val;
		c[k + 2] = a[i] * b1val - a[i + 1] * b0val;
	}

	public static void CrossProduct(uint i, Matrix2 a, uint j, Matrix2  b, uint k, double[] c)
	{
		double b0val, b1val, b2val;
		b0val = b[j];
		b1val = b[j + 1];
		b2val = b[j + 2];

		c[k] = a[i + 1] * b2val - a[i + 2] * b1val;
		c[k + 1] = a[i + 2] * b0val - a[i] * b2val;
		c[k + 2] = a[i] * b1val - a[i + 1] * b0val;
	}

	public static void DiffAll(double[] a, double[] b, double[] c)
	{
		// Count is a.Length, and b and c must be at least that long; all three start at index 0.
		VectorKernels.DiffBlock(0, a, 0, b, 0, c, (uint)a.Length);
	}

	public static void DiffAll(double[] a, Geometry2.BlockCursor b, double[] c)
	{
		// a and c start at zero, while b starts at the cursor's GetOffset().
		VectorKernels.DiffBlock(0, a, b.GetOffset(), b, 0, c, (uint)a.Length);
	}

	public static void DiffAll(Geometry2.BlockCursor a, Geometry2.BlockCursor b, double[] c)
	{
		// Both cursors start at their own offsets, output starts at c[0], and the count is a's row
		// count.
		VectorKernels.DiffBlock(a.GetOffset(), a, b.GetOffset(), b, 0, c, a.GetRowCount());
	}

	public static void DiffAll(Geometry2.BlockCursor a, Geometry2.BlockCursor b, IDoubleVector c)
	{
		// Output starts at c's GetStartIndex() instead of zero.
		VectorKernels.DiffBlock(a.GetOffset(), a, b.GetOffset(), b, c.GetStartIndex(), c, a.GetRowCount());
	}

	public static void DiffAll(Matrix2.DoubleView a, double[] b, double[] c)
	{
		// DoubleView difference with the count from a.Rows().
		VectorKernels.DiffBlock(0, a, 0, b, 0, c, a.Rows());
	}

	/// <summary>
	/// Two-component scaled difference c = m*(a - b), with b read first.
	/// </summary>
	public static void ScaledDiffPair(double m, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		double bval, bvalplusone;
		bval = b.GetAt(j);
		bvalplusone = b.GetAt(j + 1);

		c[k] = m * (a.GetAt(i) - bval);
		c[k + 1] = m * (a.GetAt(i + 1) - bvalplusone);
	}

	public static void ScaledDiffBlock(double m, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c, uint n)
	{
		// Computes c[k+t] = m*(a[i+t] - b[j+t]). A remainder of two uses ScaledDiffPair, and a
		// remainder of three uses the DiffTriple overload that takes m first, which computes the
		// same scaled difference.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double bval, biplus1val, biplus2val, biplus3val;
				bval = b.GetAt(j);
				biplus1val = b.GetAt(j + 1);
				biplus2val = b.GetAt(j + 2);
				biplus3val = b.GetAt(j + 3);

				c[k] = m * (a.GetAt(i) - bval);
				c[k + 1] = m * (a.GetAt(i + 1) - biplus1val);
				c[k + 2] = m * (a.GetAt(i + 2) - biplus2val);
				c[k + 3] = m * (a.GetAt(i + 3) - biplus3val);

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double bval;
			bval = b.GetAt(j);
			c[k] = m * (a.GetAt(i) - bval);
			return;
		}

		if (n == 2)
		{
			ScaledDiffPair(m, i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			// Argument order matches that overload's (m, i, b-role, j, c-role, k, d) layout, so
			// the result is m*(a - b).
			DiffTriple(m, i, a, j, b, k, c);
			return;
		}
	}

	/// <summary>
	/// Writes d = b + c for two components and returns k + 2, the index just past the last slot
	/// written, as a double.
	/// </summary>
	public static double AddPair(uint i, double[] b, uint j, double[] c, uint k, double[] d)
	{
		double val, valplusone;
		val = b[i];
		valplusone = b[i + 1];

		d[k] = val + c[j];
		d[k + 1] = valplusone + c[j + 1];
		// AddBlock discards this return value.
		return k + 2;
	}

	/// <summary>
	/// Three-component sum d = b + c; no value returned.
	/// </summary>
	public static void AddTriple(uint i, double[] b, uint j, double[] c, uint k, double[] d)
	{
		double val, valplusone, valplustwo;
		val = b[i];
		valplusone = b[i + 1];
		valplustwo = b[i + 2];

		d[k] = val + c[j];
		d[k + 1] = valplusone + c[j + 1];
		d[k + 2] = valplustwo + c[j + 2];
	}

	public static void AddBlock(uint i, double[] b, uint j, double[] c, uint k, double[] d, uint n)
	{
		// Computes d[k+t] = b[i+t] + c[j+t], four at a time, with the tail going to AddPair or
		// AddTriple. Example n=5: one group, then a single inline add.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double val, valplusone;
				double valplustwo, valplusthree;

				val = b[i];
				valplusone = b[i + 1];
				valplustwo = b[i + 2];
				valplusthree = b[i + 3];

				d[k] = val + c[j];
				d[k + 1] = valplusone + c[j + 1];
				d[k + 2] = valplustwo + c[j + 2];
				d[k + 3] = valplusthree + c[j + 3];

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double val;
			val = b[i];
			d[k] = val + c[j];
			return;
		}

		if (n == 2)
		{
			AddPair(i, b, j, c, k, d);
			return;
		}

		if (n == 3)
		{
			AddTriple(i, b, j, c, k, d);
			return;
		}

	}

	/// <summary>
	/// c = m*(a + b): m multiplies the sum, not just one operand. Example: m=0.5, a={2,4}, b={6,8}
	/// gives c={4,6}. Returns k+2 as a double.
	/// </summary>
	public static double ScaledAddPair(double m, uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double aval, avalplusone;

		aval = a[i];
		avalplusone = a[i + 1];

		// Since scaling applies to the sum, m=0 clears both output slots whatever a and b hold.
		c[k] = m * (aval + b[j]);
		c[k + 1] = m * (avalplusone + b[j + 1]);
		return k + 2;
	}

	/// <summary>
	/// Geometry2 operands read through their indexers; same formula and return value.
	/// </summary>
	public static double ScaledAddPair(double m, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		double aval, avalplusone;

		aval = a[i];
		avalplusone = a[i + 1];

		c[k] = m * (aval + b[j]);
		c[k + 1] = m * (avalplusone + b[j + 1]);
		return k + 2;
    }

	/// <summary>
	/// Three-component m*(a + b), returning the index past the third slot.
	/// </summary>
	public static double ScaledAddTriple(double m, uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double aval0, aval1, aval2;

		aval0 = a[i];
		aval1 = a[i + 1];
		aval2 = a[i + 2];

		c[k] = m * (aval0 + b[j]);
		c[k + 1] = m * (aval1 + b[j + 1]);
		c[k + 2] = m * (aval2 + b[j + 2]);

		return k + 3;
	}

	/// <summary>
	/// Geometry2 version reading through GetAt.
	/// </summary>
	public static double ScaledAddTriple(double m, uint i, Geometry2 a, uint j, Geometry2 b, uint k, double[] c)
	{
		double aval0, aval1, aval2;

		aval0 = a.GetAt(i);
		aval1 = a.GetAt(i + 1);
		aval2 = a.GetAt(i + 2);

		c[k] = m * (aval0 + b.GetAt(j));
		c[k + 1] = m * (aval1 + b.GetAt(j + 1));
		c[k + 2] = m * (aval2 + b.GetAt(j + 2));

		return k + 3;
	}

	public static void ScaledAddBlock(double m, uint i, double[] a, uint j, double[] b, uint k, double[] c, uint n)
	{
		// Computes c[k+t] = m*(a[i+t] + b[j+t]) with the usual four-way grouping; the helpers'
		// returned indices are ignored.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double aval0, aval1, aval2, aval3;

				aval0 = a[i];
				aval1 = a[i + 1];
				aval2 = a[i + 2];
				aval3 = a[i + 3];

				c[k] = m * (aval0 + b[j]);
				c[k + 1] = m * (aval1 + b[j + 1]);
				c[k + 2] = m * (aval2 + b[j + 2]);
				c[k + 3] = m * (aval3 + b[j + 3]);

				i += 4;
				j += 4;
				k += 4;
			}
		}

		if (n == 1)
		{
			double aval;
			aval = a[i];
			c[k] = m * (aval + b[j]);
			return;
		}

		if (n == 2)
		{
			ScaledAddPair(m, i, a, j, b, k, c);
			return;
		}

		if (n == 3)
		{
			ScaledAddTriple(m, i, a, j, b, k, c);
			return;
		}
	}

	/// <summary>
	/// d[c..c+1] += b[a..a+1]. Here a and c are offsets, not arrays.
	/// </summary>
	public static void AccumulatePair(uint a, double[] b, uint c, double[] d)
	{
		d[c] = d[c] + b[a];
		d[c + 1] = d[c + 1] + b[a + 1];
		return;
    }

	/// <summary>
	/// Geometry2 source read with GetAt, added into the array.
	/// </summary>
	public static void AccumulatePair(uint a, Geometry2 b, uint c, double[] d)
	{
		d[c] = d[c] + b.GetAt(a);
		d[c + 1] = d[c + 1] + b.GetAt(a + 1);
		return;
    }

	public static void AccumulatePair(uint a, Geometry2.BlockCursor b, uint c, double[] d)
	{
		d[c] = d[c] + b.GetValueAt(a);
		d[c + 1] = d[c + 1] + b.GetValueAt(a + 1);
		return;
    }

	/// <summary>
	/// Three-component in-place add into d.
	/// </summary>
	public static void AccumulateTriple(uint a, double[] b, uint c, double[] d)
	{
		d[c] = d[c] + b[a];
		d[c + 1] = d[c + 1] + b[a + 1];
		d[c + 2] = d[c + 2] + b[a + 2];
	}

	public static void AccumulateTriple(uint a, Geometry2.BlockCursor b, uint c, double[] d)
	{
		d[c] = d[c] + b.GetValueAt(a);
		d[c + 1] = d[c + 1] + b.GetValueAt(a + 1);
		d[c + 2] = d[c + 2] + b.GetValueAt(a + 2);
	}

	public static void AccumulateTriple(uint a, double[] b, uint c, Geometry2 d)
	{
		d.SetAt(c, d.GetAt(c) + (b[a] + 0.0d));
		d.SetAt(c + 1, d.GetAt(c + 1) + b[a + 1]);
		d.SetAt(c + 2, d.GetAt(c + 2) + b[a + 2]);
	}

	public static void AccumulateTriple(uint a, Geometry2 b, uint c, double[] d)
	{
		d[c] = d[c] + b.GetAt(a);
		d[c + 1] = d[c + 1] + b.GetAt(a + 1);
		d[c + 2] = d[c + 2] + b.GetAt(a + 2);
	}

	public static void AccumulateBlock(uint a, Geometry2 b, uint c, double[] d, uint n)
	{
		// Computes d[c+t] += b[a+t] for n elements. Offsets a and c advance together, and the tail
		// reuses AccumulatePair or AccumulateTriple. n=0 leaves d unchanged.
		if (n >= 4)
		{
			uint reps = n / 4;
			// From here n is the 0 to 3 leftover handled by the branches below.
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				d[c] = d[c] + b.GetAt(a);
				d[c + 1] = d[c + 1] + b.GetAt(a + 1);
				d[c + 2] = d[c + 2] + b.GetAt(a + 2);
				d[c + 3] = d[c + 3] + b.GetAt(a + 3);

				a += 4;
				c += 4;
			}
		}

		if (n == 1)
		{
			d[c] = d[c] + b.GetAt(a);
			return;
		}

		if (n == 2)
		{
			AccumulatePair(a, b, c, d);
			return;
		}

		if (n == 3)
		{
			AccumulateTriple(a, b, c, d);
			return;
		}
	}

	public static void AccumulateBlock(uint a, double[] b, uint c, double[] d, uint n)
	{
		// Array-to-array accumulate with the same grouping.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				d[c] = d[c] + b[a];
				d[c + 1] = d[c + 1] + b[a + 1];
				d[c + 2] = d[c + 2] + b[a + 2];
				d[c + 3] = d[c + 3] + b[a + 3];

				a += 4;
				c += 4;
			}
		}

		if (n == 1)
		{
			d[c] = d[c] + b[a];
			return;
		}

		if (n == 2)
		{
			AccumulatePair(a, b, c, d);
			return;
		}

		if (n == 3)
		{
			AccumulateTriple(a, b, c, d);
			return;
		}
	}

	public static void AccumulateBlock(uint a, Geometry2.BlockCursor b, uint c, double[] d, uint n)
	{
		// Cursor source read through GetValueAt.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				d[c] = d[c] + b.GetValueAt(a);
				d[c + 1] = d[c + 1] + b.GetValueAt(a + 1);
				d[c + 2] = d[c + 2] + b.GetValueAt(a + 2);
				d[c + 3] = d[c + 3] + b.GetValueAt(a + 3);

				a += 4;
				c += 4;
			}
		}

		if (n == 1)
		{
			d[c] = d[c] + b.GetValueAt(a);
			return;
		}

		if (n == 2)
		{
			AccumulatePair(a, b, c, d);
			return;
		}

		if (n == 3)
		{
			AccumulateTriple(a, b, c, d);
			return;
		}
	}

	public static void ScaleAddAll(double m, uint i, double[] a, uint j, double[] b)
	{
		// Runs AxpyBlock with the count from a's full length and the given start offsets, giving
		// b[j+t] += m*a[i+t].
		VectorKernels.AxpyBlock(m, i, a, j, b, (uint)a.Length);
	}

	public static void ScaleAddAll(double m, uint i, Matrix2 a, uint j, Matrix2 b)
	{
		// Matrix2 form, count from a.Length().
		VectorKernels.AxpyBlock(m, i, a, j, b, a.Length());
	}

	public static void ScaleAddAll(double m, uint i, IDoubleVector a, uint j, Geometry2.BlockCursor b)
	{
		// Vector-to-cursor form, count from the vector's GetLength().
		VectorKernels.AxpyBlock(m, i, a, j, b, a.GetLength());
	}

	/// <summary>
	/// Writes b = m*a for two elements; b's old values are overwritten, not added to.
	/// </summary>
	public static void ScalePair(double m, uint i, Matrix2 a, uint j, Matrix2 b)
	{
		b[j] =  m * a[i];
		b[j + 1] = m * a[i + 1];
	}

	public static void ScalePair(double m, uint i, double[] a, uint j, double[] b)
	{
		b[j] = m * a[i];
		b[j + 1] = m * a[i + 1];
	}

	/// <summary>
	/// Three-element scale at flat Matrix2 positions.
	/// </summary>
	public static void ScaleTriple(double m, uint i, Matrix2 a, uint j, Matrix2 b)
	{
		b[j] = m * a[i];
		b[j + 1] = m * a[i + 1];
		b[j + 2] = m * a[i + 2];
    }

	public static void ScaleTriple(double m, uint i, Geometry2 a, uint j, double[] b)
	{
		b[j] = m * a[i];
		b[j + 1] = m * a[i + 1];
		b[j + 2] = m * a[i + 2];
	}

	public static void ScaleTriple(double m, uint i, double[] a, uint j, double[] b)
	{
		b[j] = m * a[i];
		b[j + 1] = m * a[i + 1];
		b[j + 2] = m * a[i + 2];
	}

	public static void ScaleBlock(double m, Matrix2 a, Matrix2 b, uint n)
	{
		// Both operands share one index starting at 0, so b[t] = m*a[t] for t below n. Each
		// element is read before it is written at the same index, so a and b may be the same
		// object for in-place scaling.
		uint i;

		// There are no offset parameters; scaling always starts at element 0.
		i = 0;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				b[i] = m * a[i];
				b[i + 1] = m * a[i + 1];
				b[i + 2] = m * a[i + 2];
				b[i + 3] = m * a[i + 3];
				i += 4;
			}
		}

		if (n == 1)
		{
			b[i] = m * a[i];
			return;
		}

		if (n == 2)
		{
			// The same running i is passed as both the source and the destination offset.
			ScalePair(m, i, a, i, b);
			return;

		}

		if(n == 3)
		{
			ScaleTriple(m, i, a, i, b);
			return;
		}
	}

	public static void ScaleBlock(double m, double[] a, double[] b, uint n)
	{
		uint i;
		i = 0;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				b[i] = m * a[i];
				b[i + 1] = m * a[i + 1];
				b[i + 2] = m * a[i + 2];
				b[i + 3] = m * a[i + 3];
				i += 4;
			}
		}

		if (n == 1)
		{
			b[i] = m * a[i];
			return;
		}

		if (n == 2)
		{
			ScalePair(m, i, a, i, b);
			return;
		}

		if (n == 3)
		{
			ScaleTriple(m, i, a, i, b);
			return;
		}
	}

	/// <summary>
	/// Two-term dot product from independent offsets.
	/// </summary>
	public static double DotPair(uint i, double[] a, uint j, double[] b)
	{
		return (a[i] * b[j] + a[i + 1] * b[j + 1]);
    }

	/// <summary>
	/// Cursor values times array values, two terms.
	/// </summary>
	public static double DotPair(uint i, Geometry2.BlockCursor a, uint j, double[] b)
	{
		return a.GetValueAt(i) * b[j] + a.GetValueAt(i + 1) * b[j + 1];
    }

	/// <summary>
	/// Three-term dot product.
	/// </summary>
	public static double DotTriple(uint i, double[] a, uint j, double[] b)
	{
		return (a[i] * b[j] + a[i + 1] * b[j + 1] + a[i + 2] * b[j + 2]);
    }

	public static double DotTriple(uint i, Matrix2 a, uint j, Matrix2 b)
	{
		return (a[i] * b[j] + a[i + 1] * b[j + 1] + a[i + 2] * b[j + 2]);
	}

	public static double DotTriple(uint i, Geometry2.BlockCursor a, uint j, double[] b)
	{
		return (a.GetValueAt(i) * b[j] + a.GetValueAt(i + 1) * b[j + 1] + a.GetValueAt(i + 2) * b[j + 2]);
	}

	public static double DotBlock(uint i, double[] a, uint j, double[] b, uint n)
	{
		// Sums a[i+t]*b[j+t] over n elements, and n=0 returns 0.0. Example: a={1,2,3,4,5},
		// b={1,1,1,1,2}: the group gives 10, the single leftover adds 10, total 20.
		double dotres;

		dotres = 0.0d;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				// Each group is added as (p0+p1)+(p2+p3), so regrouping these terms can change the
				// last bits of the floating-point result.
				dotres += (a[i] * b[j] + a[i + 1] * b[j + 1]
					   + (a[i + 2] * b[j + 2] + a[i + 3] * b[j + 3]));
				i += 4;
				j += 4;
			}
		}

		// An if/else chain rather than early returns, because the accumulated sum still has to
		// reach the return below.
		if (n == 1)
		{
			dotres += (a[i] * b[j]);
		}
		else if (n == 2)
		{
			dotres += DotPair(i, a, j, b);
		}
		else if (n == 3)
		{
			dotres += DotTriple(i, a, j, b);
		}

		return dotres;
	}

	public static double DotBlock(uint i, Geometry2.BlockCursor a, uint j, double[] b, uint n)
	{
		double dotres;

		// Cursor version starting from zero with the same grouping.
		dotres = 0.0d;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				dotres += (a.GetValueAt(i) * b[j] + a.GetValueAt(i + 1) * b[j + 1]
					   + (a.GetValueAt(i + 2) * b[j + 2] + a.GetValueAt(i + 3) * b[j + 3]));
				i += 4;
				j += 4;
			}
		}

		if (n == 1)
		{
			dotres += (a.GetValueAt(i) * b[j]);
		}
		else if (n == 2)
		{
			dotres += DotPair(i, a, j, b);
		}
		else if (n == 3)
		{
			dotres += DotTriple(i, a, j, b);
		}

		return dotres;
	}

	/// <summary>
	/// Returns (a - b)·c over two components. Example: a={3,5}, b={1,1}, c={2,1}: (2,4)·(2,1) = 8.
	/// </summary>
	public static double DotDiffPair(uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double aval, avalplusone;
		double cval, cvalplusone;

		aval = a[i] - b[j];
		avalplusone = a[i + 1] - b[j + 1];

		cval = c[k];
		cvalplusone = c[k + 1];

		return aval * cval + avalplusone * cvalplusone;
	}

	/// <summary>
	/// Three-component (a - b)·c.
	/// </summary>
	public static double DotDiffTriple(uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		double aval, avalplusone, avalplustwo;
		double cval, cvalplusone, cvalplustwo;

		aval = a[i] - b[j];
		avalplusone = a[i + 1] - b[j + 1];
		avalplustwo = a[i + 2] - b[j + 2];

		cval = c[k];
		cvalplusone = c[k + 1];
		cvalplustwo = c[k + 2];

		return aval * cval + avalplusone * cvalplusone + avalplustwo * cvalplustwo;
	}

	/// <summary>
	/// Same, with b read from a Geometry2 through its indexer.
	/// </summary>
	public static double DotDiffTriple(uint i, double[] a, uint j, Geometry2 b, uint k, double[] c)
	{
		double aval, avalplusone, avalplustwo;
		double cval, cvalplusone, cvalplustwo;

		aval = a[i] - b[j];
		avalplusone = a[i + 1] - b[j + 1];
		avalplustwo = a[i + 2] - b[j + 2];

		cval = c[k];
		cvalplusone = c[k + 1];
		cvalplustwo = c[k + 2];

		return aval * cval + avalplusone * cvalplusone + avalplustwo * cvalplustwo;
	}

	public static double DotDiffBlock(uint i, double[] a, uint j, double[] b, uint k, double[] c, uint n)
	{
		// Dot product of the difference a - b with c over n elements, using the same four-way
		// grouping as DotBlock. Nothing is written to any input, and n=0 returns 0.0.
		uint z;

		double conv;

		double[] tmp;

		conv = 0.0d;

		if (n >= 4)
		{
			// A four-slot scratch array holds each group's differences. It is allocated once per
			// call, and only when at least one full group exists.
			tmp = ArrayFactory.NewDoubleArray(4);

			uint reps = n / 4;
			n &= 3;

			for (z = 0; z < reps; z++)
			{
				double aval, avaplusone, avalplustwo, avalplusthree;
				aval = a[i];
				avaplusone = a[i + 1];
				avalplustwo = a[i + 2];
				avalplusthree = a[i + 3];

				tmp[0] = aval - b[j];
				tmp[1] = avaplusone - b[j + 1];
				tmp[2] = avalplustwo - b[j + 2];
				tmp[3] = avalplusthree - b[j + 3];

				double cval, cvalplusone, cvalplustwo, cvalplusthree;

				cval = c[k];
				cvalplusone = c[k + 1];
				cvalplustwo = c[k + 2];
				cvalplusthree = c[k + 3];

				// Partial sums are grouped in pairs, as in DotBlock.
				conv += tmp[0] * cval + tmp[1] * cvalplusone +
						(tmp[2] * cvalplustwo + tmp[3] * cvalplusthree);

				i += 4;
				j += 4;
				k += 4;
			}
		}

		// The leftover contributes (a - b)*c for the final one, two or three elements.
		if (n == 1)
		{
			double aval;
			aval = a[i];
			conv += ((aval - b[j]) * c[k]);
		}
		else if (n == 2)
		{
			double val;
			val = DotDiffPair(i, a, j, b, k, c);
			conv += val;
		}
		else if (n == 3)
		{
			double val;
			val = DotDiffTriple(i, a, j, b, k, c);
			conv += val;
		}

		return conv;
	}

	public static double DistSquaredPair(uint i, double[] a, uint j, Geometry2.BlockCursor b)
	{
		// Squared Euclidean distance between two 2-element runs; no square root is taken. Example:
		// a={1,2}, b={4,6} gives 9+16 = 25.
		double[] tmp = ArrayFactory.NewDoubleArray(2);

		double aval, avalplusone;
		aval = a[i];
		tmp[0] = aval - b.GetValueAt(j);
		avalplusone = a[i + 1];
		tmp[1] = avalplusone - b.GetValueAt(j + 1);

		double v0, v1;

		v0 = tmp[0];
		v1 = tmp[1];

		return v0 * v0 + v1 * v1;
	}

	/// <summary>
	/// Cursor-first variant: the cursor is read at i and the array at j.
	/// </summary>
	public static double DistSquaredPair(uint i, Geometry2.BlockCursor a, uint j, double[] b)
	{
		double[] tmp = ArrayFactory.NewDoubleArray(2);

		double aval, avalplusone;
		aval = a.GetValueAt(i);
		tmp[0] = aval - b[j];
		avalplusone = a.GetValueAt(i + 1);
		tmp[1] = avalplusone - b[j + 1];

		double v0, v1;

		v0 = tmp[0];
		v1 = tmp[1];

		return v0 * v0 + v1 * v1;
	}

	/// <summary>
	/// Array-to-array squared distance over two components.
	/// </summary>
	public static double DistSquaredPair(uint i, double[] a, uint j, double[] b)
	{
		double[] tmp = ArrayFactory.NewDoubleArray(2);

		double aval, avalplusone;
		aval = a[i];
		tmp[0] = aval - b[j];
		avalplusone = a[i + 1];
		tmp[1] = avalplusone - b[j + 1];

		double v0, v1;

		v0 = tmp[0];
		v1 = tmp[1];

		return v0 * v0 + v1 * v1;
	}

	/// <summary>
	/// Matrix2 flat positions i, i+1 and j, j+1.
	/// </summary>
	public static double DistSquaredPair(uint i, Matrix2 a, uint j, Matrix2 b)
	{
		double[] tmp = ArrayFactory.NewDoubleArray(2);

		double aval, avalplusone;
		aval = a[i];
		tmp[0] = aval - b[j];
		avalplusone = a[i + 1];
		tmp[1] = avalplusone - b[j + 1];

		double v0, v1;

		v0 = tmp[0];
		v1 = tmp[1];

		return v0 * v0 + v1 * v1;
	}

	public static double DistSquaredPair(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b)
	{
		double[] tmp = ArrayFactory.NewDoubleArray(2);

		double aval, avalplusone;
		aval = a.GetValueAt(i);
		tmp[0] = aval - b.GetValueAt(j);
		avalplusone = a.GetValueAt(i + 1);
		tmp[1] = avalplusone - b.GetValueAt(j + 1);

		double v0, v1;

		v0 = tmp[0];
		v1 = tmp[1];

		return v0 * v0 + v1 * v1;
	}

	/// <summary>
	/// Computes the two differences directly without a scratch array; the result equals the other
	/// Pair overloads.
	/// </summary>
	public static double DistSquaredPair(uint i, Geometry2 a, uint j, Geometry2 b)
	{
		double avalminusbval, avalplusonebvalpousone;

		avalminusbval = a.GetAt(i) - b.GetAt(j);
		avalplusonebvalpousone = a.GetAt(i + 1) - b.GetAt(j + 1);

		return avalminusbval * avalminusbval + avalplusonebvalpousone * avalplusonebvalpousone;
	}

	/// <summary>
	/// Squared distance over three components, array against cursor.
	/// </summary>
	public static double DistSquaredTriple(uint i, double[] a, uint j, Geometry2.BlockCursor b)
	{
		double tmp0, tmp1, tmp2;

		tmp0 = a[i] - b.GetValueAt(j);
		tmp1 = a[i + 1] - b.GetValueAt(j + 1);
		tmp2 = a[i + 2] - b.GetValueAt(j + 2);

		return tmp0 * tmp0 + tmp1 * tmp1 + tmp2 * tmp2;
	}

	/// <summary>
	/// Here the cursor parameter is named b and comes first, read at i, while the array is read at
	/// j. Since each difference is squared, the order does not change the result.
	/// </summary>
	public static double DistSquaredTriple(uint i, Geometry2.BlockCursor b, uint j, double[] a)
	{
		double tmp0, tmp1, tmp2;

		tmp0 = b.GetValueAt(i) - a[j];
		tmp1 = b.GetValueAt(i + 1) - a[j + 1];
		tmp2 = b.GetValueAt(i + 2) - a[j + 2];

		return tmp0 * tmp0 + tmp1 * tmp1 + tmp2 * tmp2;
	}

	public static double DistSquaredTriple(uint i, double[] a, uint j, double[] b)
	{
		double tmp0, tmp1, tmp2;

		tmp0 = a[i] - b[j];
		tmp1 = a[i + 1] - b[j + 1];
		tmp2 = a[i + 2] - b[j + 2];

		return tmp0 * tmp0 + tmp1 * tmp1 + tmp2 * tmp2;
	}

	public static double DistSquaredTriple(uint i, Geometry2 a, uint j, Geometry2 b)
	{
		double tmp0, tmp1, tmp2;

		tmp0 = a.GetAt(i) - b.GetAt(j);
		tmp1 = a.GetAt(i + 1) - b.GetAt(j + 1);
		tmp2 = a.GetAt(i + 2) - b.GetAt(j + 2);

		return tmp0 * tmp0 + tmp1 * tmp1 + tmp2 * tmp2;
	}

	public static double DistSquaredTriple(uint i, double[] a, uint j, Geometry2 b)
	{
		double tmp0, tmp1, tmp2;

		tmp0 = a[i] - b[j];
		tmp1 = a[i + 1] - b[j + 1];
		tmp2 = a[i + 2] - b[j + 2];

		return tmp0 * tmp0 + tmp1 * tmp1 + tmp2 * tmp2;
	}

	public static double DistSquaredTriple(uint i, Geometry2.BlockCursor a, uint j, Geometry2.BlockCursor b)
	{
		double tmp0, tmp1, tmp2;

		tmp0 = a.GetValueAt(i) - b.GetValueAt(j);
		tmp1 = a.GetValueAt(i + 1) - b.GetValueAt(j + 1);
		tmp2 = a.GetValueAt(i + 2) - b.GetValueAt(j + 2);

		return tmp0 * tmp0 + tmp1 * tmp1 + tmp2 * tmp2;
	}

	public static double DistSquaredBlock(double[] a, Geometry2.BlockCursor b, uint n)
	{
		// Sum of squared differences over n elements, and n=0 returns 0. Both operands are read
		// with one shared counter from 0, so the cursor is read at GetValueAt(0..n-1).
		uint i;
		double tmp0, tmp1, tmp2, tmp3;

		double[] tmp;

		double termsq;

		i = 0;
		termsq = 0.0d;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			tmp = ArrayFactory.NewDoubleArray(4);

			for (uint z = 0; z < reps; z++)
			{
				double aval, avalplustwo, avalplusthree, avalplusfour;
				aval = a[i];
				// Differences pass through the scratch array before being squared; the array only
				// buffers them.
				tmp[0] = aval - b.GetValueAt(i);
				avalplustwo = a[i + 1];
				tmp[1] = avalplustwo - b.GetValueAt(i + 1);
				avalplusthree = a[i + 2];
				tmp[2] = avalplusthree - b.GetValueAt(i + 2);
				avalplusfour = a[i + 3];
				tmp[3] = avalplusfour - b.GetValueAt(i + 3);

				tmp0 = tmp[0];
				tmp1 = tmp[1];
				tmp2 = tmp[2];
				tmp3 = tmp[3];

				termsq += (tmp0 * tmp0 + tmp1 * tmp1 + (tmp2 * tmp2 + tmp3 * tmp3));

				i += 4;
			}
		}

		// The tail adds the last one, two or three squared differences at the shared index.
		if (n == 1)
		{
			double aval;
			aval = a[i];
			tmp0 = aval - b.GetValueAt(i);
			termsq += tmp0 * tmp0;
		}
		else if (n == 2)
		{
			double sq;
			sq = DistSquaredPair(i, a, i, b);
			termsq += sq;
		}
		else if (n == 3)
		{
			double sq;
			sq = DistSquaredTriple(i, a, i, b);
			termsq += sq;
		}

		return termsq;

	}
	public static double DistSquaredBlock(Geometry2.BlockCursor a, double[] b, uint n)
	{
		// Mirror of the previous overload with the cursor as the first operand.
		uint i;
		double tmp0, tmp1, tmp2, tmp3;

		double[] tmp;

		double termsq;

		i = 0;
		termsq = 0.0d;

		if (n >= 4)
		{
			uint reps;
			reps = n / 4;
			n &= 3;

			tmp = ArrayFactory.NewDoubleArray(4);

			for (uint z = 0; z < reps; z++)
			{
				double aval, avalplustwo, avalplusthree, avalplusfour;
				aval = a.GetValueAt(i);
				tmp[0] = aval - b[i];
				avalplustwo = a.GetValueAt(i + 1);
				tmp[1] = avalplustwo - b[i + 1];
				avalplusthree = a.GetValueAt(i + 2);
				tmp[2] = avalplusthree - b[i + 2];
				avalplusfour = a.GetValueAt(i + 3);
				tmp[3] = avalplusfour - b[i + 3];

				tmp0 = tmp[0];
				tmp1 = tmp[1];
				tmp2 = tmp[2];
				tmp3 = tmp[3];

				termsq += (tmp0 * tmp0 + tmp1 * tmp1 + (tmp2 * tmp2 + tmp3 * tmp3));

				i += 4;
			}
		}

		if (n == 1)
		{
			double aval;
			aval = a.GetValueAt(i);
			tmp0 = aval - b[i];
			termsq += tmp0 * tmp0;
		}
		else if (n == 2)
		{
			double sq;
			sq = DistSquaredPair(i, a, i, b);
			termsq += sq;
		}
		else if (n == 3)
		{
			double sq;
			sq = DistSquaredTriple(i, a, i, b);
			termsq += sq;
		}

		return termsq;
		
	}

	/// <summary>
	/// Unlike the other Block forms, a and b have separate start offsets, i and j, that advance
	/// together.
	/// </summary>
	public static double DistSquaredBlock(uint i, Geometry2 a, uint j, Geometry2 b, uint n)
	{
		double tmp0, tmp1, tmp2, tmp3;

		double[] tmp;

		double termsq;

		termsq = 0.0d;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			tmp = ArrayFactory.NewDoubleArray(4);

			for (uint z = 0; z < reps; z++)
			{
				double aval, avalplustwo, avalplusthree, avalplusfour;
				aval = a.GetAt(i);
				tmp[0] = aval - b.GetAt(j);
				avalplustwo = a.GetAt(i + 1);
				tmp[1] = avalplustwo - b.GetAt(j + 1);
				avalplusthree = a.GetAt(i + 2);
				tmp[2] = avalplusthree - b.GetAt(j + 2);
				avalplusfour = a.GetAt(i + 3);
				tmp[3] = avalplusfour - b.GetAt(j + 3);

				tmp0 = tmp[0];
				tmp1 = tmp[1];
				tmp2 = tmp[2];
				tmp3 = tmp[3];

				termsq += (tmp0 * tmp0 + tmp1 * tmp1 + (tmp2 * tmp2 + tmp3 * tmp3));

				i += 4;
				j += 4;
			}
		}

		if (n == 1)
		{
			double aval;
			aval = a.GetAt(i);
			tmp0 = aval - b.GetAt(j);
			termsq += tmp0 * tmp0;
		}
		else if (n == 2)
		{
			double sq;
			sq = DistSquaredPair(i, a, j, b);
			termsq += sq;
		}
		else if (n == 3)
		{
			double sq;
			sq = DistSquaredTriple(i, a, j, b);
			termsq += sq;
		}

		return termsq;
	}

	/// <summary>
	/// Array-to-array version with a shared index from 0.
	/// </summary>
	public static double DistSquaredBlock(double[] a, double[] b, uint n)
	{
		uint i;
		double tmp0, tmp1, tmp2, tmp3;

		double[] tmp;

		double termsq;

		i = 0;
		termsq = 0.0d;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			tmp = ArrayFactory.NewDoubleArray(4);

			for (uint z = 0; z < reps; z++)
			{
				double aval, avalplustwo, avalplusthree, avalplusfour;
				aval = a[i];
				tmp[0] = aval - b[i];
				avalplustwo = a[i + 1];
				tmp[1] = avalplustwo - b[i + 1];
				avalplusthree = a[i + 2];
				tmp[2] = avalplusthree - b[i + 2];
				avalplusfour = a[i + 3];
				tmp[3] = avalplusfour - b[i + 3];

				tmp0 = tmp[0];
				tmp1 = tmp[1];
				tmp2 = tmp[2];
				tmp3 = tmp[3];

				termsq += (tmp0 * tmp0 + tmp1 * tmp1 + (tmp2 * tmp2 + tmp3 * tmp3));

				i += 4;
			}
		}

		if (n == 1)
		{
			double aval;
			aval = a[i];
			tmp0 = aval - b[i];
			termsq += tmp0 * tmp0;
		}
		else if (n == 2)
		{
			double sq;
			sq = DistSquaredPair(i, a, i, b);
			termsq += sq;
		}
		else if (n == 3)
		{
			double sq;
			sq = DistSquaredTriple(i, a, i, b);
			termsq += sq;
		}

		return termsq;
	}

	/// <summary>
	/// Cursor-to-cursor version with a shared index from 0.
	/// </summary>
	public static double DistSquaredBlock(Geometry2.BlockCursor a, Geometry2.BlockCursor  b, uint n)
	{
		uint i;
		double tmp0, tmp1, tmp2, tmp3;

		double[] tmp;

		double termsq;

		i = 0;
		termsq = 0.0d;

		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			tmp = ArrayFactory.NewDoubleArray(4);

			for (uint z = 0; z < reps; z++)
			{
				double aval, avalplustwo, avalplusthree, avalplusfour;
				aval = a.GetValueAt(i);
				tmp[0] = aval - b.GetValueAt(i);
				avalplustwo = a.GetValueAt(i + 1);
				tmp[1] = avalplustwo - b.GetValueAt(i + 1);
				avalplusthree = a.GetValueAt(i + 2);
				tmp[2] = avalplusthree - b.GetValueAt(i + 2);
				avalplusfour = a.GetValueAt(i + 3);
				tmp[3] = avalplusfour - b.GetValueAt(i + 3);

				tmp0 = tmp[0];
				tmp1 = tmp[1];
				tmp2 = tmp[2];
				tmp3 = tmp[3];

				termsq += (tmp0 * tmp0 + tmp1 * tmp1 + (tmp2 * tmp2 + tmp3 * tmp3));

				i += 4;
			}
		}

		if (n == 1)
		{
			double aval;
			aval = a.GetValueAt(i);
			tmp0 = aval - b.GetValueAt(i);
			termsq += tmp0 * tmp0;
		}
		else if (n == 2)
		{
			double sq;
			sq = DistSquaredPair(i, a, i, b);
			termsq += sq;
		}
		else if (n == 3)
		{
			double sq;
			sq = DistSquaredTriple(i, a, i, b);
			termsq += sq;
		}

		return termsq;
	}

	public static double Distance(uint i, Geometry2 a, uint j, Geometry2 b)
	{
		// Only three components are compared, via DistSquaredTriple, then square-rooted. Example:
		// (0,0,0) to (1,2,2) gives sqrt(9) = 3.
		return Math.Sqrt(DistSquaredTriple(i, a, j, b));
	}

	public static double Distance(uint i, double[] a, uint j, Geometry2 b)
	{
		// Array against Geometry2, three components.
		return Math.Sqrt(DistSquaredTriple(i, a, j, b));
	}

	public static double DistanceBlock(uint i, Geometry2 a, uint j, Geometry2 b, uint n)
	{
		// Euclidean distance over n components starting at i and j.
		return Math.Sqrt(DistSquaredBlock(i, a, j, b, n));
	}

	/// <summary>
	/// Exact == on doubles, so values differing only by rounding compare unequal. k is a's offset
	/// and i is b's.
	/// </summary>
	public static bool EqualPair(uint k, double[] a, uint i, Geometry2 b)
	{
		double aval, avalplusone;
		aval = a[k];
		avalplusone =  a[k + 1];

		return aval == b[i] && avalplusone == b[i + 1];
	}

	/// <summary>
	/// Three-component exact match; &amp;&amp; stops at the first differing component.
	/// </summary>
	public static bool EqualTriple(uint k, double[] a, uint i, Geometry2 b)
	{
		double aval, avalplusone, avalplustwo;
		aval = a[k];
		avalplusone = a[k + 1];
		avalplustwo = a[k + 2];
		return aval == b.GetAt(i) && avalplusone == b.GetAt(i + 1) && avalplustwo == b.GetAt(i + 2);
	}

	public static bool AppendCopy(IDoubleVector a, IDoubleVector b)
	{
		// Appends all of a to the end of b and reports success. An empty a returns true and leaves
		// b untouched.
		uint an, bn, idx;
		bool res;

		an = a.GetLength();
		bn = b.GetLength();

		idx = a.GetStartIndex();
		res = true;

		// This early return means an empty source never calls Reserve or Resize.
		if (an == 0)
			return true;

		// When the combined length exceeds b's allocation, it reserves bn + max(an, bn), which is
		// always at least an + bn. For example an=3, bn=5 reserves 10, and an=8, bn=2 reserves 10.
		if (an + bn > b.Allocated())
			res &= b.Reserve(bn + System.Math.Max(an, bn), 1);

		// Reserve and Resize results are combined with &=, so any false result makes the whole
		// call return false.
		res &= b.Resize(an + bn);

		// Copying happens only when every step so far reported success.
		if (res)
		{
			uint offset;
			// New elements start bn past b's start index; the source is read from a's own start
			// index.
			offset = b.GetStartIndex() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}
		return res;
	}

	public static bool AppendCopy(IIntVector a, IIntVector b)
	{
		uint an, bn, idx;
		bool res;

		an = a.GetLength();
		bn = b.GetLength();

		idx = a.GetBaseOffset();
		res = true;

		if (an == 0)
			return true;

        if (an + bn > b.GetCapacity())
            res &= b.EnsureCapacity(bn + Math.Max(an, bn), 1);

        res &= b.Resize(an + bn);

		if (res)
		{
			uint offset;
			offset = b.GetBaseOffset() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}
		return res;

	}

	public static bool AppendCopy(UIntVector a, UIntVector b)
	{
		// UIntVector append with the same grow, resize and copy sequence, using GetBaseOffset and
		// GetCapacity.
		uint an, bn, idx;
		bool res;

		an = a.GetLength();
		bn = b.GetLength();
		idx = a.GetBaseOffset();
        res = true;

		if (an == 0)
			return true;

		if (an + bn > b.GetCapacity())
			res &= b.Reserve(bn + Math.Max(an, bn), 1);

        res &= b.Resize(an + bn);
		if (res)
		{
			uint offset;
			offset = b.GetBaseOffset() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}

		return res;

	}

	public static bool AppendCopy(ItemSequence a, ItemSequence b)
	{
		// ItemSequence append, sized through GetSize and positioned through GetBaseIndex.
		uint an, bn, idx;
		bool res;

		an = a.GetSize();
		bn = b.GetSize();
		idx = a.GetBaseIndex();
		res = true;

		if (an == 0)
			return true;

		if (an + bn > b.GetCapacity())
			res &= b.EnsureCapacity(bn + Math.Max(an, bn), 1);

		res &= b.Resize(an + bn);

		if (res)
		{
			uint offset;
			offset = b.GetBaseIndex() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}
		return res;
	}

	public static bool AppendCopy(SegmentView a, SegmentView b)
	{
		// SegmentView append, using Count, Capacity and GetStartIndex.
		uint an, bn, idx;
		bool res;

		an = a.Count();
		bn = b.Count();
		idx = a.GetStartIndex();
		res = true;

		if (an == 0)
			return true;

		if (an + bn > b.Capacity())
			res &= b.EnsureCapacity(bn + Math.Max(an, bn), 1);

		res &= b.Resize(an + bn);

		if (res)
		{
			uint offset;
			offset = b.GetStartIndex() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}
		return res;
	}

	public static bool AppendCopy(DataSlice a, DataSlice b)
	{
		// DataSlice append, using ElementCount, Capacity and StartIndex.
		uint an, bn, idx;
		bool res;

		an = a.ElementCount();
		bn = b.ElementCount();
		idx = a.StartIndex();

		res = true;

		if (an == 0)
			return true;

		if (an + bn > b.Capacity())
			res &= b.EnsureCapacity(bn + Math.Max(an, bn), 1);

		res &= b.Resize(an + bn);

		if (res)
		{
			uint offset;
			offset = b.StartIndex() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}
		return res;
	}

	public static bool AppendCopy(uint[] a, UIntVector b)
	{
		// Plain uint array appended to a UIntVector; the source always starts at index 0.
		uint an, bn, idx;
		bool res;

		an = (uint)a.Length;
		bn = b.GetLength();
		// idx is fixed at 0 because a bare array has no start offset.
		idx = 0;
		res = true;

		if (an == 0)
			return true;

        if (an + bn > b.GetCapacity())
            res &= b.Reserve(bn + Math.Max(an, bn), 1);

        res &= b.Resize(an + bn);

		if (res)
		{
			uint offset;
			offset = b.GetBaseOffset() + bn;
			VectorKernels.CopyStrided(idx, a, offset, b, an);
		}
		return res;
	}

	public static bool AppendCopy(IDoubleVector a, UIntVector b, IDoubleVector c)
	{
		// Gather-append: grows c by b's length, then copies into c's new tail the element of a at
		// a's start index plus each index value stored in b. Example: a starting at 0 holding
		// {10,20,30} and b={2,0} give c two new elements {30,10}.
		uint bn, cn;

		bn = b.GetLength();
		cn = c.GetLength();

		if (cn + bn > c.Allocated())
			c.Reserve(cn + Math.Max(bn, cn), 1);

		uint caloff, aofs;
		uint i;

		bool res;

		// The return value is exactly what Resize reports.
		res = c.Resize(cn + bn);

		// Nothing is written unless Resize succeeded.
		if(res)
		{
            uint calidx = a.GetStartIndex();
            caloff = c.GetStartIndex() + cn;
			aofs = b.GetBaseOffset();

			// Loops over b's entries, not a's, so the number of appended elements equals b's
			// length.
			for (i = 0; i < bn; i++)
			{
				uint ofs;

				// ofs is a position relative to a's start index; it must fall inside a.
				ofs = b.GetValueAt(aofs);
				c.SetAt(caloff, a.GetAt(calidx + ofs));
				aofs++;
				caloff++;
			}
		}
		return res;
	}

	public static void SubtractAll(double[] a, double[] b)
	{
        // In place: b[t] -= a[t] for t below a.Length; a is unchanged.
        VectorKernels.SubtractBlock(0, a, 0, b, (uint)a.Length);
		return;
	}

	private static void SubtractBlock(uint i, double[] a, uint j, double[] b, uint n)
	{
		// Computes b[j+t] -= a[i+t], four at a time, with the tail passed to SubtractPair or
		// SubtractTriple.
		if (n >= 4)
		{
			uint reps = n / 4;
			n &= 3;

			for (uint z = 0; z < reps; z++)
			{
				double abval, abvalplusone, abvalplustwo, abvalplusthree;

				abval = a[i];
				abvalplusone = a[i + 1];
				abvalplustwo = a[i + 2];
				abvalplusthree = a[i + 3];

				// The four a values are read before b is written, so a and b may be the same array
				// at the same offset, which zeroes those elements.
				b[j] = b[j] - abval;
				b[j + 1] = b[j + 1] - abvalplusone;
				b[j + 2] = b[j + 2] - abvalplustwo;
				b[j + 3] = b[j + 3] - abvalplusthree;

				i += 4;
				j += 4;
			}
		}

		if(n == 1)
		{
			double abval;
			abval = a[i];
			b[j] = b[j] - abval;
			return;
		}

		if (n == 2)
		{
			SubtractPair(i, a, j, b);
			return;
		}

		if (n == 3)
		{
			SubtractTriple(i, a, j, b);
			return;
		}
	}

	// 2d
	public static void SubtractPair(uint i, double[] a, uint j, double[] b)
	{
		// Two-element in-place subtraction from b.
		double aval, avalplusval;

		aval = a[i];
		avalplusval = a[i + 1];

		b[j] = b[j] - aval;
		b[j + 1] = b[j + 1] - avalplusval;
	}

	// 3d
	public static void SubtractTriple(uint i, double[] a, uint j, double[] b)
	{
		// Three-element in-place subtraction from b.
		double aval, avalplusval, avalplusvaltwo;
		aval = a[i];
		avalplusval = a[i + 1];
		avalplusvaltwo = a[i + 2];

		b[j] = b[j] - aval;
		b[j + 1] = b[j + 1] - avalplusval;
		b[j + 2] = b[j + 2] - avalplusvaltwo;
	}

	public static double DotAll(double[] a, double[] b)
	{
        // Dot product of two whole arrays from index 0; the count is a.Length.
        return DotBlock(0, a, 0, b, (uint)a.Length);
    }

	// fused op
	public static void FmaAll(double m, double[] a, double[] b, double[] c)
	{
        // Computes c = a + m*(b - a) over a.Length elements through LerpBlock, moving from a
        // toward b by the fraction m.
        LerpBlock(m, 0, a, 0, b, 0, c, (uint)a.Length);

		return;
	}

	public static void LerpAll(double[] a, double[] b, double[] c)
	{
		// The body computes plain element-wise sums c = a + b through AddBlock, with the count
		// from a.
		AddBlock(0, a, 0, b, 0, c, (uint)a.Length);
	}

	public static void LerpAll(double m, double[] a, double[] b, double[] c)
	{
		// Computes c = m*(a + b), with the count taken from b's length rather than a's.
		VectorKernels.ScaledAddBlock(m, 0, a, 0, b, 0, c, (uint)(b.Length));
	}

	public static double DistSquaredAll(double[] a, Geometry2.BlockCursor b)
	{
		// Squared distance over a.Length elements, with the cursor read from position 0.
		return DistSquaredBlock(a, b, (uint)(a.Length));
	}

	public static double DistSquaredAll(Geometry2.BlockCursor a, double[] b)
	{
		// Count is the cursor's row count.
		return DistSquaredBlock(a, b, a.GetRowCount());
	}

	public static double DistSquaredAll(double[] a, double[] b)
	{
		// Whole-array squared distance from index 0.
		return VectorKernels.DistSquaredBlock(a, b, (uint)a.Length);
	}

	public static double DistSquaredAll(Geometry2.BlockCursor a, Geometry2.BlockCursor b)
	{
		// Cursor pair compared over a's row count.
		return VectorKernels.DistSquaredBlock(a, b, a.GetRowCount());
	}

	public static double DistanceAll(Geometry2.BlockCursor a, Geometry2.BlockCursor b)
	{
		// Square root of the whole-cursor squared distance.
		return Math.Sqrt(VectorKernels.DistSquaredAll(a, b));
	}

	public static double DistanceAll(double[] a, double[] b)
	{
		// Euclidean distance between two whole arrays.
		return Math.Sqrt(VectorKernels.DistSquaredAll(a, b));
	}

	public static double InterpolateAll(double[] a, double[] b, double[] c)
	{
        // Returns (a - b)·c over a.Length elements through DotDiffBlock; no array is written.
        return VectorKernels.DotDiffBlock(0, a, 0, b, 0, c, (uint)a.Length);
    }

    // 2d
    public static double Cross2D(uint i, double[] a, uint j, double[] b)
	{
		// 2D cross product: the signed z component a.x*b.y - a.y*b.x. A positive value means b is
		// counter-clockwise from a. Example: a=(1,0), b=(0,1) gives 1, and swapping them gives -1.
		double aval, avalplusone;
		double bval, bvalplusone;

		aval = a[i];
		avalplusone = a[i + 1];

		bval = b[j];
		bvalplusone = b[j + 1];

		// This value is also the signed area of the parallelogram spanned by the two vectors.
		return aval * bvalplusone - avalplusone * bval;
	}

	// 3d
	public static double SquaredCross3(uint i, double[] a, uint j, double[] b)
	{
		// Squared length of a × b, computed into a three-slot scratch array; no square root is
		// taken. Example: a=(1,0,0), b=(0,2,0) give the cross product (0,0,2) and the result 4.
		double[] cr = new double[] { 0,0,0};
		VectorKernels.CrossProduct(i, a, j, b, 0, cr);

		double corval, corvalplusone, corvalplustwo;
		corval = cr[0];
		corvalplusone = cr[1];
		corvalplustwo = cr[2];

		// Each cached component is multiplied by its own array slot, giving the sum of squares.
		return cr[0] * corval + cr[1] * corvalplusone + cr[2] * corvalplustwo;
	}

	// 3d
	public static double SquaredCross3(uint i, Matrix2 a, uint j, double[] b)
	{
		// Matrix2 first operand, same squared cross length.
		double[] cr = new double[] { 0, 0, 0 };
		VectorKernels.CrossProduct(i, a, j, b, 0, cr);

		double corval, corvalplusone, corvalplustwo;
		corval = cr[0];
		corvalplusone = cr[1];
		corvalplustwo = cr[2];

		return cr[0] * corval + cr[1] * corvalplusone + cr[2] * corvalplustwo;
	}

	// 3d
	public static double SquaredCross3(uint i, Matrix2 a, uint j, Matrix2  b)
	{
		// Both operands are Matrix2, read at flat positions.
		double[] cr = new double[] { 0, 0, 0 };
		VectorKernels.CrossProduct(i, a, j, b, 0, cr);

		double corval, corvalplusone, corvalplustwo;
		corval = cr[0];
		corvalplusone = cr[1];
		corvalplustwo = cr[2];

		return cr[0] * corval + cr[1] * corvalplusone + cr[2] * corvalplustwo;
	}

	public static double CrossMagnitude3(uint i, double[] a, uint j, double[] b)
	{
		// The square root of the squared cross length: |a||b| times the sine of the angle between
		// them, the area of the parallelogram they span.
		return Math.Sqrt(SquaredCross3(i, a, j, b));
	}
	
	public static double CrossAny(double[] a, double[] b)
	{
		// v stays 0.0 for any length other than 2 or 3.
		double v = 0.0d;

		// The branch is chosen by a's length: 2 gives the signed 2D cross and 3 gives the squared
		// 3D cross length, both read from index 0.
		if (a.Length == 2)
			v = Cross2D(0, a, 0, b);
		else if (a.Length == 3)
			v = SquaredCross3(0, a, 0, b);

		return v;
	}

    // 2d or 3d
    public static double AbsCross(uint i, double[] a, uint j, double[] b)
    {
        // Returns 0 unless a has exactly 2 or 3 elements; the dimension comes from a.Length, not
        // from i.
        double res;
        res = 0.0d;

        // For 2D, the determinant ax*by - ay*bx, made non-negative below.
        if (a.Length == 2)
        // 2d x product magnitude (det a,b) = ax*by - bx*ay
        {
			double bval, bvalplusone;
            bval = b[j];
            bvalplusone = b[j + 1];
            res = a[i] * bvalplusone - a[i + 1] * bval;
            // Absolute value, so the order of the operands no longer matters for the 2D result.
            res = Math.Abs(res);
        }

		else if (a.Length == 3)
        // 3d
			res = CrossMagnitude3(i, a, j, b);

        return res;
    }

	// triple product
	public static double TripleProduct(uint i, double[] a, uint j, double[] b, uint k, double[] c)
	{
		// Scalar triple product a · (b × c) by cofactor expansion along a: the determinant of the
		// 3x3 matrix with rows a, b and c. Its absolute value is the volume of the parallelepiped
		// they span. Example: the unit axes x, y, z give 1.
		double v0, v1, v2;
		v0 = a[i] * (b[j + 1] * c[k + 2] - b[j + 2] * c[k + 1]);
		v1 = a[i + 1] * (b[j] * c[k + 2] - b[j + 2] * c[k]);
		v2 = a[i + 2] * (b[j] * c[k + 1] - b[j + 1] * c[k]);

		// The middle term is subtracted, following the alternating signs of the cofactor
		// expansion.
		return v0 - v1 + v2;
	}
}
