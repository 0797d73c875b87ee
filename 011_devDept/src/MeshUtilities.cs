/*
 * Static mesh helpers. LoadMeshFile reads an STL file by trying the text reader and then the
 * binary reader. Both readers append three vertices per triangle to points, build sequential
 * triangle rows, and run FinalizeMesh to merge and compact them, clearing both outputs on failure.
 * Validation, sub-entity counting and quality computation take a connectivity grid and an element
 * type, narrow mixed types by row width, and dispatch by type, reporting errors as negative codes.
 * The remaining helpers work on half-open index ranges in the style of heap, remove and unique
 * algorithms, returning new range ends rather than shrinking containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

internal static class MeshUtilities
{
	/// <summary>
	/// Looked up once at type initialisation and returned unchanged by GetResourceText.
	/// </summary>
	public static readonly String ResourceText = StringResources.GetString(922885811);

	/// <summary>
	/// returns the stored resource text
	/// </summary>
	/// <returns>the stored resource text</returns>
	public static String GetResourceText()
	{
		return ResourceText;
	} //GetResourceText

	/// <summary>
	/// computes the average of the boundary lengths of an element
	/// </summary>
	/// <param name="lengths"></param>
	/// <param name="element"></param>
	/// <param name="average"></param>
	/// <returns></returns>
	public static Boolean AverageExceedsZero(BoundedWork lengths, TetraElement element, Sample average)
	{
		// Reads node indices until the uint.MaxValue sentinel or the boundary count, averaging
		// only the lengths read: indices 3, 7, MaxValue give (lengths[3]+lengths[7])/2. If no
		// index is read, the average stays 0 and the result is false.
		double sum = 0.0;
		uint i;
		uint count = System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);

		for (i = 0; i < count; i++)
		{
			uint node = element.GetIndex(i);
			if (node == uint.MaxValue)
			{
				break;
			}

			sum += lengths[node];
		}

		if (i > 0u)
		{
			sum /= i;
		}

		average.Assign(sum);

		return (sum > 0.0);
	} //AverageExceedsZero

	public static void RemoveFromSet(
		System.Collections.Generic.List<Segment2> elements,
		System.Collections.Generic.HashSet<Segment2> iset)
	{
		// Removes each list element from the set, skipping those not in it; the list itself is not
		// changed.
		int i = 0, k;
		uint j = System.Convert.ToUInt32(elements.Count);

		for (; i != j; i = k)
		{
			if (iset.Contains(elements[i]))
			{
				iset.Remove(elements[i]);
			}

			k = i + 1;
		}
	} //RemoveFromSet

	public static void RemoveFromSet(
		UIntVector vec,
		System.Collections.Generic.HashSet<uint> iset)
	{
		// Same as the list overload, reading vector positions 0 up to the vector length minus one.
		uint i = 0, k;
		uint j = vec.GetLength();

		for (; i != j; i = k)
		{
			uint element = vec.GetValueAt(i);

			if (iset.Contains(element))
			{
				iset.Remove(element);
			}

			k = i + 1u;
		}
	} //RemoveFromSet

	public static Boolean EvaluateElementNodes(Double[] scale, TetraElement element, Sample result, BoundedWork work)
	{
		return EvaluateTetraNodes(scale, element.GetIndex(0), element.GetIndex(1), element.GetIndex(2), element.GetIndex(3), result, work);
	} //EvaluateElementNodes

	public static Boolean EvaluateElementNodes(Double[] scale, Triangle4 element, Sample result, BoundedWork work)
	{
		return EvaluateFacetNodes(scale, element.NodeAt(0), element.NodeAt(1), element.NodeAt(2), result, work);
	} //EvaluateElementNodes

	public static Boolean EvaluateFacetNodes(Double[] scale, uint first, uint second, uint third, Sample result, BoundedWork work)
	{
		// Copies each node's value out of work into its own Sample, then returns Sample.Merge's
		// verdict with result as its output.
		Sample firstSample = new Sample();
		Sample secondSample = new Sample();
		Sample thirdSample = new Sample();

		work.CopyValueTo(first, firstSample);
		work.CopyValueTo(second, secondSample);
		work.CopyValueTo(third, thirdSample);

		return Sample.Merge(scale, firstSample, secondSample, thirdSample, result);
	} //EvaluateFacetNodes

	public static Boolean EvaluateTetraNodes(Double[] scale, uint first, uint second, uint third, uint fourth, Sample result, BoundedWork work)
	{
		Sample firstSample = new Sample();
		Sample secondSample = new Sample();
		Sample thirdSample = new Sample();
		Sample fourthSample = new Sample();

		work.CopyValueTo(first, firstSample);
		work.CopyValueTo(second, secondSample);
		work.CopyValueTo(third, thirdSample);
		work.CopyValueTo(fourth, fourthSample);

		return Sample.Merge(scale, firstSample, secondSample, thirdSample, fourthSample, result);
	} //EvaluateTetraNodes

	public static void SiftDown(
		int root,
		int child,
		int howmany,
		System.Tuple<float, uint[]> to_insert,
		System.Collections.Generic.List<System.Tuple<float, uint[]>> elements)
	{
		// Hole-based sift over a heap stored at elements[root..root+howmany-1]. The hole starting
		// at child walks down, each step pulling up the child with the larger Item1. Then
		// to_insert is sifted back up from the bottom, never above top.
		int top = child, index = child;
		//howmany is the number of elements in the heap
		int lastParent = (howmany - 1) / 2;

		//move the empty node out of the way, while adding the top child subheap to the bottom empty node
		while (index < lastParent)
		{
			//between the 2 potential children, choose the one with the largest element at the top of its subheap
			index = 2 * index + 2;
			// Ties go to the right child, because the left one is chosen only when it is strictly
			// larger.
			if (elements[root + index].Item1 < elements[root + (index - 1)].Item1)
			{
				--index;
			}

			elements[root + child] = elements[root + index];
			child = index;
		}

		//in case where we only have an isolated left child at the last step...
		if (index == lastParent && howmany % 2 == 0)
		{
			// With howmany 6, lastParent is 2 and position 2 has only the left child 5, so the
			// hole takes that child directly.
			elements[root + child] = elements[root + (howmany - 1)];
			child = howmany - 1;
		}

		//put to_insert in its proper place
		SiftUp(root, child, top, to_insert, elements);
	} //SiftDown

	public static void SiftDownRange(
		int first,
		int last,
		System.Tuple<float, uint[]> value,
		System.Collections.Generic.List<System.Tuple<float, uint[]>> heap)
	{
		// Sifts value into [first, last) from a hole at the range's top.
		SiftDown(first, 0, last - first, value, heap);
	} //SiftDownRange

	public static void PopHeapMin(
		int first,
		int last,
		System.Collections.Generic.List<Tuple<float, uint[]>> heap)
	{
		// Needs at least two elements. The last element refills the hole at heap[first], so the
		// old top is overwritten and must be read beforehand. The list keeps its length while the
		// range ends one earlier.
		if (2 <= last - first)
		{
			last--;
			System.Tuple<float, uint[]> t = heap[last];
			SiftDownRange(first, last, t, heap);
		}
	} //PopHeapMin

	public static void SiftUp(
		int root,
		int child,
		int top,
		System.Tuple<float, uint[]> to_insert,
		System.Collections.Generic.List<System.Tuple<float, uint[]>> elements)
	{
		// Climbs while the parent's Item1 is strictly smaller and never past top, so equal keys
		// stop the climb and larger Item1 values sit nearer the root.
		int parent = (child - 1) / 2;

		while (top < child && elements[root + parent].Item1 < to_insert.Item1)
		{
			elements[root + child] = elements[root + parent];
			child = parent;
			parent = (child - 1) / 2;
		}

		elements[root + child] = to_insert;
	} //SiftUp

	public static void ReplaceHeapTop(
		int first,
		int last,
		System.Collections.Generic.List<System.Tuple<float, uint[]>> heap)
	{
		// Takes the list's final element rather than heap[last-1] and sifts it up from range
		// position last-first-1; ranges shorter than two are left unchanged.
		int l = last - first;

		if (2 <= l)
		{
			System.Tuple<float, uint[]> t = heap[heap.Count - 1];
			l += -1;
			SiftUp(first, l, 0, t, heap);
		}
	} //ReplaceHeapTop

	public static void AddRandomSamples(
		Double[] buffer,
		Double lower,
		Double upper,
		BoundedRandom random)
	{
		// Adds lower + (upper-lower) * Next() / GetMaxValue() to each entry. With lower 0, upper
		// 10, a maximum of 100 and a draw of 25, the entry grows by 2.5. Existing values are
		// incremented, not replaced.
		double _step = 1.0 / BoundedRandom.GetMaxValue();
		double range = (upper - lower) * _step;
		uint i, j;
		uint length = System.Convert.ToUInt32(buffer.Length);

		for (i = 0u, j = 0u; i < length; ++i, ++j)
		{
			double t = range;
			double sample = lower + t * random.Next();
			buffer[System.Convert.ToInt32(j)] += sample;
		}
	} //AddRandomSamples

	/// <summary>
	/// Calls the collector once per index in [first, last); the other range overloads follow the
	/// same rule, and an empty range makes no call.
	/// </summary>
	public static void ForEach(uint first, uint last, uint[] values, MeshUtilities2.IndexCollector collector)
	{
		uint i;

		for (i = first; i < last; ++i)
		{
			collector.Collect(values[System.Convert.ToInt32(i)]);
		}
	} //ForEach

	public static void ForEach(uint first, uint last, UIntVector values, MeshUtilities2.HashSetAdder adder)
	{
		uint i;

		for (i = first; i < last; ++i)
		{
			adder.Add(values.GetValueAt(i));
		}
	} //ForEach

	public static void ForEach(
		uint first,
		uint last,
		System.Collections.Generic.List<Segment2> values,
		FaceCollector collector)
	{
		uint i;
		for (i = first; i < last; ++i)
		{
			collector.AddFace(values[System.Convert.ToInt32(i)]);
		}
	} //ForEach


	public static void ForEach(
		System.Collections.Generic.HashSet<Segment2> source,
		FaceCollector collector)
	{
		foreach(Segment2 segment in source)
        {
			collector.AddFace(segment);
        }
	} //ForEach

	public static void ForEach(
		System.Collections.Generic.HashSet<Triangle4> source,
		TriangleCollector collector)
	{
		foreach(Triangle4 triangle in source)
        {
			collector.AddTriangle(triangle);
        }
	} //ForEach

	public static uint RemoveWhere(uint first, uint last, UIntVector values, IndexPredicate predicate)
	{
		// Keeps the values the predicate contains, packed to the front, and returns the new end.
		// For [1,5,2,6] with {1,2}, the vector becomes [1,2,2,6] and 2 is returned; slots from the
		// returned index on keep stale values.
		first = FindFirstRejected(first, last, values, predicate);
		uint dest = first;

		if (first != last)
		{
			for (++first; first != last; ++first)
			{
				if (predicate.Contains(values.GetValueAt(first)))
				{
					values.SetAt(dest, values.GetValueAt(first));
					++dest;
				}
			}
		}
		return dest;
	} //RemoveWhere

	/// <summary>
	/// Returns the first position whose value the predicate does not contain, or last if every
	/// value is contained.
	/// </summary>
	private static uint FindFirstRejected(uint first, uint last, UIntVector values, IndexPredicate predicate)
	{
		for (; first != last; ++first)
		{
			if (!predicate.Contains(values.GetValueAt(first)))
			{
				break;
			}
		}
		return first;
	} //FindFirstRejected

	public static void ForEach(
	System.Collections.Generic.HashSet<Segment2> source,
	System.Collections.Generic.List<Segment2> target,
	TetraElement element)
	{
		{
			foreach(Segment2 segment in source)
            {
				target.Add(segment);
            }
		}
	} //ForEach

	public static int IndexOfMinimum(System.Collections.Generic.HashSet<Segment2> set)
	{
		// Returns the enumeration position of the smallest segment by LessSegmentComparer, and 0
		// for an empty or one-element set. Only a strictly smaller segment replaces best, so ties
		// keep the earlier position.
		int index = 0;
		int count = set.Count;
		int best = 0;
		if (0 !=  count)
        {
			while(++index != count)
			{
				if (Segment2.LessSegmentComparer.IsLess(set.ElementAt(index), set.ElementAt(best)))
				{
					best = index;
				}
			}
		}

		return best;
	} //IndexOfMinimum

	public static Double RoundHalfUp(Double value)
	{
		// Halves go toward positive infinity: 2.5 gives 3, -2.5 gives -2 and 2.4 gives 2.
		double floor = Math.Floor(value);
		if (value < floor + 0.5)
		{
			return floor;
		}

		return floor + 1;
	} //RoundHalfUp

	public static int FindFirstSharedIndex(
		int first,
		int last,
		List<Segment2> items,
		int otherFirst,
		int otherLast,
		List<Segment2> others)
	{
		// Matches by reference identity, not Equals, and returns last when no item of the first
		// range occurs in the second.
		for (; first != last; ++first)
		{
			for (int h = otherFirst; h != otherLast; ++h)
			{
				if (ReferenceEquals(others[h], items[first]))
				{
					return first;
				}
			}
		}
		return last;
	} //FindFirstSharedIndex

	public static int CountSubentities(PixelGrid elements, Cm2ElementType type, Boolean flag, PixelGrid result)
	{
		// mode is 1 when flag is false and 0 when it is true.
		int mode = !flag ? 1 : 0;


		int count = 0;

		// Cleared before the empty check, so an empty input also leaves result empty.
		result.Clear();

		if (elements.IsEmpty())
		{
			return 0;
		}

		// Edge, facet and tetra pass 1, 2 and 5 to PrepareAndRun; any other type returns -2.
		switch (type)
		{
			case Cm2ElementType.CM2_EDGE2:
				count = PathSearch.PrepareAndRun(elements, result, mode, 1);
				break;

			case Cm2ElementType.CM2_FACET3:
				count = PathSearch.PrepareAndRun(elements, result, mode, 2);
				break;

			case Cm2ElementType.CM2_TETRA4:
				count = PathSearch.PrepareAndRun(elements, result, mode, 5);
				break;

			default:
				count = -2;
				break;
		}

		return count;
	} //CountSubentities

	public static int ValidateLinkage(PixelGrid connectivity, PixelGrid neighbors, Cm2ElementType type, PixelGrid extra)
	{
		// Returns 0 for no elements, otherwise ValidateGrid's result. Error codes are -1 for a
		// node-count mismatch, -2 for a neighbor grid of wrong height, wrong width or bad indices,
		// -4 for a non-empty extra grid of wrong width, and -3 for an unsupported type.
		uint elementCount = connectivity.GetHeight();
		int result = 0;

		if (elementCount == 0)
		{
			return 0;
		}

		// Pyramid and wedge grids pass the shape checks after narrowing but then fall to the -3
		// default, since only edge, facet and tetra are dispatched.
		if (connectivity.GetWidth() == 3u && type == Cm2ElementType.CM2_FACE_MIX)
		{
			type = Cm2ElementType.CM2_FACET3;
		}

		if (connectivity.GetWidth() == 4u && type == Cm2ElementType.CM2_SOLID_MIX)
		{
			type = Cm2ElementType.CM2_TETRA4;
		}

		if (connectivity.GetWidth() == 5u && type == Cm2ElementType.CM2_SOLID_MIX)
		{
			type = Cm2ElementType.CM2_PYRAMID5;
		}

		if (connectivity.GetWidth() == 6u && type == Cm2ElementType.CM2_SOLID_MIX)
		{
			type = Cm2ElementType.CM2_WEDGE6;
		}

		if (connectivity.GetWidth() != ElementShapeTable.GetMaxNodes(System.Convert.ToUInt32(type)))
		{
			return -1;
		}

		if (neighbors.GetHeight() != elementCount)
		{
			return -2;
		}

		if (neighbors.GetWidth() != ElementShapeTable.GetMinDegree(System.Convert.ToUInt32(type)))
		{
			return -2;
		}

		if (!MeshElementUtils.CheckIndices(neighbors, elementCount))
		{
			return -2;
		}

		if (!extra.IsEmpty() && extra.GetWidth() != ElementShapeTable.GetMaxDegree(System.Convert.ToUInt32(type)))
		{
			return -4;
		}

		switch (type)
		{
			case Cm2ElementType.CM2_EDGE2:
				result = PathSearch.ValidateGrid(connectivity, neighbors, extra, new Segment2());
				break;

			case Cm2ElementType.CM2_FACET3:
				result = PathSearch.ValidateGrid(connectivity, neighbors, extra, new Triangle4());
				break;

			case Cm2ElementType.CM2_TETRA4:
				result = PathSearch.ValidateGrid(connectivity, neighbors, extra, new TetraElement());
				break;

			default:
				result = -3;
				break;
		}

		return result;
	} //ValidateLinkage

	public static int LoadMeshFile(String fname, Geometry2 points, PixelGrid connectivity)
	{
		// A text-reader result of zero or more, or of -199 or below, is final; -2 and -3 lead to a
		// binary read of the same file.
		int runValue = -1;
		points.Clear();
		connectivity.Clear();
		//Open the stream and read it back.

		StreamReader sr = new StreamReader(fname);
		if (sr != null)
		{
			runValue = ReadAsciiStl(sr, points, connectivity);
			sr.Close();
		}
		if ((runValue >= 0) || (runValue <= -199))
		{
			return runValue;
		}
		sr = new StreamReader(fname);
		if (sr != null)
		{
			runValue = ReadBinaryStl(fname, points, connectivity);
			sr.Close();
		}
		return runValue;
	} //LoadMeshFile

	public static int ReadAsciiStl(StreamReader reader, Geometry2 points, PixelGrid connectivity)
	{
		// Every line is lowercased and matched against resource-string markers, and the first line
		// must hold the header marker or -2 is returned. Each record is a data line of at least
		// five tokens, an opening line, three vertex lines and two closing lines. A missing line
		// or marker gives -3, and a failed vertex append gives -199.
		string line;
		int result;
		double minLength = Double.MaxValue;
		Double[] vertex = new double[3];
		int foundData = 0;
		Triangle4 triangle = new Triangle4(0, 1, 2);

		// Read the next record
		foundData = 0;
		result = 0;
		line = reader.ReadLine();

		if (line == null)
		{
			return -2;
		}

		line = line.ToLower();
		if (!line.Contains(StringResources.GetString(923258999)))
		{
			return -2;
		}

		// The loop ends with 0 only when a line holding the second marker tested below is followed
		// by end of stream. Reaching end of stream at the top of the loop gives -3, and a header
		// marker after that line starts another group.
		while (result == 0)
		{
			line = reader.ReadLine();

			if (line == null)
			{
				result = -3;
				break;
			}

			line = line.ToLower();

			if (line.Contains(StringResources.GetString(922883704)))
			{
				continue;
			}

			if (line.Contains(StringResources.GetString(923186390)))
			{
				// Get the next record
				line = reader.ReadLine();

				if (line == null)
				{
					break;
				}

				line = line.ToLower();

				if (line.Contains(StringResources.GetString(923258999)))
				{
					continue;
				}
			}

			String[] token = line.Split(new char[] { '\r', ' ', '\t' });
			token = token.Where(s => !string.IsNullOrEmpty(s)).ToArray();
			if(token.Count() > 0u)
			{
				Convert.ToDouble(token[2], CultureInfo.InvariantCulture);
				Convert.ToDouble(token[3], CultureInfo.InvariantCulture);
				Convert.ToDouble(token[4], CultureInfo.InvariantCulture);

				foundData = 3;
			}

			// Did we get a special record?
			if (foundData != 3)
			{
				result = -3;
				break;
			}

			// Get next record
			line = reader.ReadLine();

			if (line == null)
			{
				result = -3;
				break;
			}

			line = line.ToLower();

			if (!line.Contains(StringResources.GetString(923186355)))
			{
				result = -3;
				break;
			}

			uint i;
			for (i = 0; (result == 0) && (i < 3); i++)
			{
				// Get next record
				line = reader.ReadLine();
				if (line == null)
				{
					result = -3;
					break;
				}

				line = line.ToLower();

				token = line.Split(new char[] { '\r', ' ', '\t' });
				token = token.Where(s => !string.IsNullOrEmpty(s)).ToArray();
				if(token.Count() > 0u)
				{
					// Token 0 is skipped; tokens 1 to 3 become the x, y and z appended to points.
					vertex[0] = Convert.ToDouble(token[1], CultureInfo.InvariantCulture);
					vertex[1] = Convert.ToDouble(token[2], CultureInfo.InvariantCulture);
					vertex[2] = Convert.ToDouble(token[3], CultureInfo.InvariantCulture);
					foundData = 3;
				}
				// Did we get a special record?
				if (foundData != 3)
				{
					result = -3;
				}
				else
				{
					if (!ArrayMath.TrySetVector(vertex, points))
					{
						result = -199;
					}
				}
			}

			if (result != 0)
			{
				break;
			}

			// Get next record
			line = reader.ReadLine();

			if (line == null)
			{
				result = -3;
				break;
			}

			line = line.ToLower();

			if (!line.Contains(StringResources.GetString(923186324)))
			{
				result = -3;
				break;
			}

			// Get next record
			line = reader.ReadLine();

			if (line == null)
			{
				result = -3;
				break;
			}

			line = line.ToLower();

			if (!line.Contains(StringResources.GetString(923186310)))
			{
				result = -3;
				break;
			}

			// Keeps the smallest positive MinCornerValue seen. AddScalar is then applied with 3 to
			// the probe triangle's indices, matching the three vertices appended per record.
			double len = triangle.MinCornerValue(points);

			if (len > 0.0 && len < minLength)
			{
				minLength = len;
			}

			VectorMath.AddScalar(3u, triangle.GetIndices());
		} // while

		if (result == 0)
		{
			// Each three appended vertices form one row, so connectivity is sized 3 by columns/3
			// and filled with 0, 1, 2 and so on in order.
			if (!connectivity.Resize(3, points.GetColumns() / 3))
			{
				result = -199;
			}
			else
			{
				ArrayFiller.FillSequential(connectivity, 0, connectivity.GetLength());
			}
		}

		// The merge tolerance is 5% of the square root of the smallest positive corner value, so 4
		// gives 0.1; without any positive value, FinalizeMesh is skipped.
		if (result == 0 && minLength > 0 && minLength < double.MaxValue)
		{
			result = FinalizeMesh(Math.Sqrt(minLength) * 0.05, points, connectivity);
		}

		// Any failure leaves both outputs empty.
		if (result < 0)
		{
			points.Clear();
			connectivity.Clear();
		}

		return result;
	} //ReadAsciiStl

	public static int ReadBinaryStl(String fname, Geometry2 points, PixelGrid connectivity)
	{
		// Reads an 80-byte header, a signed 4-byte triangle count, then per triangle 12 floats
		// (normal, then three vertices) and 2 trailing bytes, 50 bytes a record. A count of zero
		// or less reads no record.
		int result = 0;
		double minLength = Double.MaxValue;

		using BinaryReader reader = new BinaryReader(File.Open(fname, FileMode.Open, FileAccess.Read));

		Double[] normal = new double[3];
		int count = 0;
		Double[] vertex = new double[3];
		Triangle4 triangle = new Triangle4(0, 1, 2);

		float value = 0f;
		byte[] binaryData = new byte[256];

		// Values decode in host byte order, since no swap is requested.
		bool swapBytes = false;

		// Header of the original file not used
		if (reader.Read(binaryData, 2, 80) != 80)
		{
			return -2;
		}

		// Number of triangles
		if (ReadBinaryInt(reader, ref count, swapBytes) == 0)
		{

			return -3;
		}

		uint i;
		int j, k;
		for (j = 0; (result == 0) && (j < count); ++j)
		{

			for (i = 0; (result == 0) && (i < 3); i++)
			{
				if (ReadBinaryFloat(reader, ref value, swapBytes) != 0)
				{
					normal[i] = value;
				}
				else
				{
					result = -3;
				}
			}

			for (k = 0; (result == 0) && (k < 3); k++)
			{

				for (i = 0; (result == 0) && (i < 3); i++)
				{
					if (ReadBinaryFloat(reader, ref value, swapBytes) != 0)
					{
						vertex[i] = value;
					}
					else
					{
						result = -3;
					}
				}

				if ((result == 0) && !ArrayMath.TrySetVector(vertex, points))
				{
					result = -199;
				}
			}

			if (result != 0)
			{
				break;
			}

			// The two trailing bytes are dropped. A short read sets -3, but the triangle's corner
			// value is still measured before the loop condition stops.
			if (reader.Read(binaryData, 2, 2) != 2)
			{
				result = -3;
			}

			double len = triangle.MinCornerValue(points);

			if (len > 0.0 && len < minLength)
			{
				minLength = len;
			}

			VectorMath.AddScalar(3u, triangle.GetIndices());
		}
		if (result == 0)
		{
			if (!connectivity.Resize(3, points.GetColumns() / 3))
			{
				result = -199;
			}
			else
			{
				ArrayFiller.FillSequential(connectivity, 0, connectivity.GetLength());
			}
		}

		if (result == 0 && minLength > 0 && minLength < Double.MaxValue)
		{
			result = FinalizeMesh(Math.Sqrt(minLength) * 0.05, points, connectivity);
		}

		if (result < 0)
		{
			points.Clear();
			connectivity.Clear();
		}

		return result;
	} //ReadBinaryStl

	public static int ReadBinaryInt(BinaryReader br, ref int n, Boolean swapBytes)
	{
		// Returns 1 after decoding four bytes and 0 if fewer were read. With swapBytes, bytes 0
		// and 3 and bytes 1 and 2 trade places before BitConverter decodes in host order.
		byte[] binaryData = new byte[256];
		// Length of the array 
		if (br.Read(binaryData, 0, 4) != 4)
		{
			return 0;
		}

		if (swapBytes)
		{  // swap the byte order
			byte temp = binaryData[0];
			binaryData[0] = binaryData[3];
			binaryData[3] = temp;

			temp = binaryData[1];
			binaryData[1] = binaryData[2];
			binaryData[2] = temp;
		}

		n = BitConverter.ToInt32(binaryData, 0);
		return 1;
	} //ReadBinaryInt

	public static int ReadBinaryFloat(BinaryReader br, ref float f, Boolean swapBytes)
	{
		// Same contract as ReadBinaryInt, decoding a float instead.
		byte[] binaryData = new byte[256];
		if (br.Read(binaryData, 0, 4) != 4)
		{
			return 0;
		}

		if (swapBytes)
		{  // swap the byte order
			byte temp = binaryData[0];
			binaryData[0] = binaryData[3];
			binaryData[3] = temp;

			temp = binaryData[1];
			binaryData[1] = binaryData[2];
			binaryData[2] = temp;
		}

		f = BitConverter.ToSingle(binaryData, 0);
		return 1;
	} //ReadBinaryFloat

	public static int FinalizeMesh(double tolerance, Geometry2 points, PixelGrid connectivity)
	{
		uint i = 0,
			j;

		// First runs ComputeComponents with zero tolerance on blocks of at most 100000 rows, so
		// 250000 rows give blocks of 100000, 100000 and 50000. A whole-grid pass with the given
		// tolerance follows, then CompactRows and ExtractRemaining, all sharing vec. The chain
		// stops at the first negative result, and positive results are reported as 0.
		j = connectivity.GetHeight();

		UIntVector vec = new UIntVector();

		int r = 0;

		for (; (r >= 0) && (i < j); i = i + 100000)
		{
			uint count = (Math.Min(i + 100000, connectivity.GetHeight())) - i;

			PixelGrid block = connectivity.CreateSubGrid(0, i, connectivity.GetWidth(), count);

			r = MeshOperations.ComputeComponents(points, block, vec, 0.0, 0);
		}

		if (r >= 0)
		{
			r = MeshOperations.ComputeComponents(points, connectivity, vec, tolerance, 0);
		}

		if (r >= 0)
		{
			r = MeshOperations.CompactRows(connectivity, vec, true);
		}

		if (r >= 0)
		{
			r = MeshOperations.ExtractRemaining(points, connectivity, vec, 0);
		}

		if (r > 0)
		{
			r = 0;
		}

		return r;

	} //FinalizeMesh

	public static uint RemoveDuplicatePairs(uint first, uint last, System.Collections.Generic.List<Tuple<uint, uint>> pairs)
	{
		// Collapses runs of equal adjacent pairs to one and returns the new end, leaving later
		// slots stale. (1,2),(1,2),(3,4) becomes (1,2),(3,4) with end 2; equal pairs that are not
		// adjacent both stay.
		if (first != last)
		{
			uint dest = first;
			++first;
			while (first != last)
			{
				if (
					(pairs[System.Convert.ToInt32(first)].Item1 == pairs[System.Convert.ToInt32(dest)].Item1)
					&& (pairs[System.Convert.ToInt32(first)].Item2 == pairs[System.Convert.ToInt32(dest)].Item2))
				{
					++first;
					while (first != last)
					{
						if (
							(pairs[System.Convert.ToInt32(first)].Item1 != pairs[System.Convert.ToInt32(dest)].Item1)
							|| (pairs[System.Convert.ToInt32(first)].Item2 != pairs[System.Convert.ToInt32(dest)].Item2))
						{
							++dest;
							pairs[System.Convert.ToInt32(dest)] = pairs[System.Convert.ToInt32(first)];
						}
						++first;
					}
					return ++dest;
				}
				dest = first;
				++first;
			}
		}
		return last;
	} //RemoveDuplicatePairs

	public static int ComputeQualities(
		Geometry2 points,
		PixelGrid connectivity,
		Cm2ElementType type,
		ResultSink sink)
	{
		IDoubleVector qualities = new IDoubleVector();

		// The sink receives qualities only when the computation returns 0.
		int r = ComputeQualities(points, connectivity, type, qualities);
		if (r == 0)
		{
			sink.AddRange(qualities);
		}

		return r;
	} //ComputeQualities

	public static int ComputeQualities(
		Geometry2 points,
		PixelGrid connectivity,
		Cm2ElementType type,
		IDoubleVector qualities)
	{

		// Returns 0 for no elements or on success, -2 when CheckIndices rejects the grid, -199
		// when the vector cannot be sized, and -3 for other types, which also clears qualities.
		// Edge grids keep every quality at 0.
		uint pointCount = points.GetColumns();
		uint elementCount = connectivity.GetHeight();
		int result = 0;

		qualities.Clear();

		if (elementCount == 0)
		{
			return 0;
		}

		// Indices are checked against the type as passed, before mixed types are narrowed.
		if (!MeshElementUtils.CheckIndices(connectivity, type, pointCount))
		{
			return -2;
		}

		if (!qualities.ResizeFill(elementCount, 0))
		{
			return -199;
		}

		if (connectivity.GetWidth() == 3 && type == Cm2ElementType.CM2_FACE_MIX)
		{
			type = Cm2ElementType.CM2_FACET3;
		}

		if (connectivity.GetWidth() == 4 && type == Cm2ElementType.CM2_SOLID_MIX)
		{
			type = Cm2ElementType.CM2_TETRA4;
		}

		if (connectivity.GetWidth() == 5 && type == Cm2ElementType.CM2_SOLID_MIX)
		{
			type = Cm2ElementType.CM2_PYRAMID5;
		}

		if (connectivity.GetWidth() == 6 && type == Cm2ElementType.CM2_SOLID_MIX)
		{
			type = Cm2ElementType.CM2_WEDGE6;
		}

		switch (type)
		{
			case Cm2ElementType.CM2_FACET3:
				FillElements(points, connectivity, qualities, new Triangle4());
				break;

			case Cm2ElementType.CM2_TETRA4:
				FillElements(points, connectivity, qualities, new TetraElement());
				break;

			case Cm2ElementType.CM2_EDGE2:
				break;

			default:
				result = -3;
				break;
		}

		if (result != 0)
		{
			qualities.Clear();
		}

		return result;
	} //ComputeQualities

	public static void FillElements(Geometry2 points, PixelGrid connectivity, IDoubleVector qualities, ElementBase prototype)
	{
		// Walks rows from the base offset in steps of the pitch, so base 0 with pitch 3 gives rows
		// at 0, 3 and 6. Only the prototype's runtime type is used, picking Triangle4 or
		// TetraElement.
		uint elementCount = connectivity.GetHeight();
		uint pitch = connectivity.GetPitch();
		uint offset = connectivity.GetBaseOffset();
		uint i;
		ElementBase element = null;
		Type prototypeType = prototype.GetType();

		for (i = 0; i < elementCount; ++i)
		{

			if (prototypeType == typeof(Triangle4))
				element = new Triangle4(offset, connectivity);
			else if (prototypeType == typeof(TetraElement))
				element = new TetraElement(offset, connectivity);

			qualities.SetAt(i, element.ComputeQuality(points));

			offset += pitch;
		}
	} //FillElements

	internal sealed class VertexSetFilter : ElementFilter
	{
		private IIntVector resolver;
		private uint reference;

		// resolver holds a tag per vertex, as DomainGraph.TagView does; a vertex passes when its
		// tag is the reference.
		public VertexSetFilter(IIntVector resolver, uint reference)
		{
			this.resolver = resolver;
			this.reference = reference;
		}

		public override bool Accepts(uint index)
		{
			// Convert.ToInt32 throws OverflowException when reference exceeds int.MaxValue.
			return resolver.GetAt(index) == System.Convert.ToInt32(reference);
		}
	} // VertexSetFilter

	internal sealed class CombinedFilter : ElementFilter
	{
		private String mode;
		private ValidVertexFilter first;
		private ElementFilter second;

		public CombinedFilter(String mode, ValidVertexFilter first, ElementFilter second)
		{
			this.mode = mode;
			this.first = first;
			this.second = second;
		}

		public override bool Accepts(uint index)
		{
			// Only the one resource-string mode can accept. In that mode an index passes when both
			// filters accept, and the second is asked only if the first accepts.
			return (mode == StringResources.GetString(922883807))
				&& (first.Accepts(index) && second.Accepts(index));
		}
	} // CombinedFilter

	internal sealed class FaceCollector
	{
		/// <summary>
		/// Holds the caller's set itself, so added faces appear there, and HashSet.Add ignores a
		/// face already present.
		/// </summary>
		protected System.Collections.Generic.HashSet<Segment2> faces;

		public FaceCollector(System.Collections.Generic.HashSet<Segment2> set)
		{
			faces = set;
		}

		public static FaceCollector Wrap(System.Collections.Generic.HashSet<Segment2> set)
		{
			return new FaceCollector(set);
		}

		/// <summary>
		/// Returns this for chaining; Finish and Identity likewise return the same collector.
		/// </summary>
		public FaceCollector AddFace(Segment2 face)
		{
			faces.Add(face);
			return this;
		}

		public FaceCollector Finish()
		{
			return this;
		}

		public static FaceCollector Identity(FaceCollector collector)
		{
			return collector;
		}
	} // FaceCollector

	internal sealed class TriangleCollector
	{
		/// <summary>
		/// Follows the FaceCollector pattern for triangles, writing into the caller's own set.
		/// </summary>
		protected System.Collections.Generic.HashSet<Triangle4> triangles;

		public TriangleCollector(System.Collections.Generic.HashSet<Triangle4> set)
		{
			triangles = set;
		}

		public static TriangleCollector Wrap(System.Collections.Generic.HashSet<Triangle4> set)
		{
			return new TriangleCollector(set);
		}

		public TriangleCollector AddTriangle(Triangle4 triangle)
		{
			triangles.Add(triangle);
			return this;
		}

		public TriangleCollector Finish()
		{
			return this;
		}

		public static TriangleCollector Identity(TriangleCollector collector)
		{
			return collector;
		}
	} // TriangleCollector

} // MeshUtilities
