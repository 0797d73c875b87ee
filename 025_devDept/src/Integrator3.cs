/*
 * Merges two blocks, of sizes leftSize and rightSize, with one joining position into a single
 * problem of size leftSize + rightSize + 1, and then shrinks it by deflation. Advance validates
 * its arguments, then shifts and scales the incoming rows into weights. It sorts positions 2..size
 * by value through reducer.mzc and splits them into kept entries at the front of deflationIndex
 * and deflated entries at the back. Near-equal values are merged by rotations applied through
 * rotationApplier.ndb, and in computeMode 1 the rotations are also recorded in rotationColumns and
 * rotationValues. All arrays are addressed 1-based through base offsets, and the work arrays are
 * overwritten.
 */
using System;
internal sealed class Integrator3
{
	/// <summary>
	/// Collaborators come from the caller or from the parameterless constructor; Advance keeps no
	/// state of its own between calls.
	/// </summary>
	private WorkspaceBuffer scratchBuffer;
	private Reducer reducer;
	private RotationApplier rotationApplier;
	private ErrorSink errorSink;
	private Evaluator2 evaluator;
	private BufferSet bufferSet;
	public Integrator3(WorkspaceBuffer scratchBuffer, Reducer reducer, RotationApplier rotationApplier, ErrorSink errorSink, Evaluator2 evaluator, BufferSet bufferSet)
	{
		this.scratchBuffer = scratchBuffer;
		this.reducer = reducer;
		this.rotationApplier = rotationApplier;
		this.errorSink = errorSink;
		this.evaluator = evaluator;
		this.bufferSet = bufferSet;
	}
	/// <summary>
	/// A single SettingsStore is passed to every table and solver that takes one.
	/// </summary>
	public Integrator3()
	{
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		Reducer reduce = new Reducer();
		RotationApplier rotation = new RotationApplier();
		ErrorSink sink = new ErrorSink();
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore settings = new SettingsStore();
		BufferSet buffers = new BufferSet();
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluatorInstance = new Evaluator2(comparer, topology);
		scratchBuffer = scratch;
		reducer = reduce;
		rotationApplier = rotation;
		errorSink = sink;
		evaluator = evaluatorInstance;
		bufferSet = buffers;
	}
	/// <summary>
	/// On a bad argument, info becomes minus the argument's position (-1 mode, -2 and -3 the block
	/// sizes, -4 extraRow, -22 and -24 the strides), errorSink reports it, and no array is touched.
	/// On success deflatedSize counts the kept entries including position 1, and in mode 1
	/// rotationCount counts the recorded rotations.
	/// </summary>
	public void Advance(int computeMode, int leftSize, int rightSize, int extraRow, ref int deflatedSize, ref double[] values, int valuesOffset, ref double[] weights, int weightsOffset, ref double[] weightsWork, int weightsWorkOffset, ref double[] firstRow, int firstRowOffset, ref double[] firstRowWork, int firstRowWorkOffset, ref double[] lastRow, int lastRowOffset, ref double[] lastRowWork, int lastRowWorkOffset, double alpha, double beta, ref double[] sortedValues, int sortedValuesOffset, ref int[] sortIndex, int sortIndexOffset, ref int[] deflationIndex, int deflationIndexOffset, ref int[] inputIndex, int inputIndexOffset, ref int[] permutation, int permutationOffset, ref int rotationCount, ref int[] rotationColumns, int rotationColumnsOffset, int rotationColumnsStride, ref double[] rotationValues, int rotationValuesOffset, int rotationValuesStride, ref double cosine, ref double sine, ref int info)
	{
		int i = 0;
		int j;
		int weightsBase;
		int size;
		int previous;
		int firstRowBase;
		int lastRowBase;
		double tolerance;
		int valuesBase;
		int backIndex;
		int sortedBase;
		int inputIndexBase;
		int leftPlusOne;
		int sizeWithExtra;
		int deflationBase;
		int source;
		double temp;
		int sorted = 0;
		int currentColumn = 0;
		int previousColumn = 0;
		j = 0;
		source = 0;
		previous = 0;
		backIndex = 0;
		sizeWithExtra = 0;
		size = 0;
		leftPlusOne = 0;
		double firstWeight;
		int weightsWorkBase;
		int sortIndexBase;
		int firstRowWorkBase;
		int lastRowWorkBase;
		double halfTolerance;
		int permutationBase;
		int leftPlusTwo = 0;
		double epsilon = 0.0;
		bool allDeflated = false;
		halfTolerance = 0.0;
		temp = 0.0;
		tolerance = 0.0;
		firstWeight = 0.0;
		// Each base is its offset minus one, so the 1-based indexes used below land on the
		// caller's offset: with valuesOffset 0, values[1 + valuesBase] is values[0].
		valuesBase = -1 + valuesOffset;
		weightsBase = -1 + weightsOffset;
		weightsWorkBase = -1 + weightsWorkOffset;
		firstRowBase = -1 + firstRowOffset;
		firstRowWorkBase = -1 + firstRowWorkOffset;
		lastRowBase = -1 + lastRowOffset;
		lastRowWorkBase = -1 + lastRowWorkOffset;
		sortedBase = -1 + sortedValuesOffset;
		sortIndexBase = -1 + sortIndexOffset;
		deflationBase = -1 + deflationIndexOffset;
		inputIndexBase = -1 + inputIndexOffset;
		permutationBase = -1 + permutationOffset;
		// The rotation tables are column-major with the given stride, so row r of column c sits at
		// r + c*stride + base. Subtracting one stride makes column 1 start at the offset.
		int rotationColumnsBase = -1 - rotationColumnsStride + rotationColumnsOffset;
		int rotationValuesBase = -1 - rotationValuesStride + rotationValuesOffset;
		info = 0;
		// size counts both blocks plus joining position 1; sizeWithExtra adds the optional extra
		// row.
		size = leftSize + rightSize + 1;
		sizeWithExtra = size + extraRow;
		if (computeMode < 0 || computeMode > 1)
		{
			info = -1;
		}
		else if (leftSize < 1)
		{
			info = -2;
		}
		else if (rightSize < 1)
		{
			info = -3;
		}
		else if (extraRow < 0 || extraRow > 1)
		{
			info = -4;
		}
		else if (rotationColumnsStride < size)
		{
			info = -22;
		}
		else if (rotationValuesStride < size)
		{
			info = -24;
		}
		if (info != 0)
		{
			errorSink.ReportIllegalValue(StringLookup.GetString(1159772704), -info);
		}
		else
		{
			leftPlusOne = leftSize + 1;
			leftPlusTwo = leftSize + 2;
			if (computeMode == 1)
			{
				rotationCount = 0;
			}
			// The joining entry's weight is set aside in firstWeight before the left block shifts
			// up one place to free position 1.
			firstWeight = alpha * lastRow[leftPlusOne + lastRowBase];
			lastRow[leftPlusOne + lastRowBase] = 0.0;
			temp = firstRow[leftPlusOne + firstRowBase];
			i = leftSize;
			while (i >= 1)
			{
				// Left entries move from i to i + 1 and take alpha-scaled weights from lastRow,
				// whose left part is cleared; inputIndex shifts by one to match.
				weights[i + 1 + weightsBase] = alpha * lastRow[i + lastRowBase];
				lastRow[i + lastRowBase] = 0.0;
				firstRow[i + 1 + firstRowBase] = firstRow[i + firstRowBase];
				values[i + 1 + valuesBase] = values[i + valuesBase];
				inputIndex[i + 1 + inputIndexBase] = inputIndex[i + inputIndexBase] + 1;
				i += -1;
			}
			// The saved middle entry of firstRow becomes position 1.
			firstRow[1 + firstRowBase] = temp;
			i = leftPlusTwo;
			// Right entries stay in place, up to the extra row, and take beta-scaled weights from
			// firstRow, whose right part is cleared.
			while (i <= sizeWithExtra)
			{
				weights[i + weightsBase] = beta * firstRow[i + firstRowBase];
				firstRow[i + firstRowBase] = 0.0;
				i++;
			}
			i = leftPlusTwo;
			// Right-block input indexes are offset by leftSize + 1 so they follow the shifted left
			// block.
			while (i <= size)
			{
				inputIndex[i + inputIndexBase] += leftPlusOne;
				i++;
			}
			// Positions 2..size are gathered through inputIndex into the work arrays, ordered by
			// reducer.mzc, and scattered back. Adding one to each sortIndex value gives the
			// work-array position.
			i = 2;
			while (i <= size)
			{
				sortedValues[i + sortedBase] = values[inputIndex[i + inputIndexBase] + valuesBase];
				weightsWork[i + weightsWorkBase] = weights[inputIndex[i + inputIndexBase] + weightsBase];
				firstRowWork[i + firstRowWorkBase] = firstRow[inputIndex[i + inputIndexBase] + firstRowBase];
				lastRowWork[i + lastRowWorkBase] = lastRow[inputIndex[i + inputIndexBase] + lastRowBase];
				i++;
			}
			reducer.mzc(leftSize, rightSize, sortedValues, 2 + sortedBase, 1, 1, ref sortIndex, 2 + sortIndexBase);
			i = 2;
			while (i <= size)
			{
				sorted = 1 + sortIndex[i + sortIndexBase];
				values[i + valuesBase] = sortedValues[sorted + sortedBase];
				weights[i + weightsBase] = weightsWork[sorted + weightsWorkBase];
				firstRow[i + firstRowBase] = firstRowWork[sorted + firstRowWorkBase];
				lastRow[i + lastRowBase] = lastRowWork[sorted + lastRowWorkBase];
				i++;
			}
			// tolerance is 64 times epsilon times the largest of |alpha|, |beta| and
			// |values[size]|. For example, epsilon 1e-16, alpha 2, beta 1 and a last value of 5
			// give 3.2e-14.
			epsilon = evaluator.abue(StringLookup.GetString(1159766057));
			tolerance = System.Math.Max(System.Math.Abs(alpha), System.Math.Abs(beta));
			tolerance = 64.0 * epsilon * System.Math.Max(System.Math.Abs(values[size + valuesBase]), tolerance);
			// deflatedSize starts at 1 because position 1 is always kept. Deflated positions fill
			// deflationIndex from the back, starting at size.
			deflatedSize = 1;
			backIndex = size + 1;
			// Finds the first position whose weight exceeds the tolerance, deflating every small
			// weight before it. If even position size is small, allDeflated skips the pairing pass
			// and only position 1 is kept.
			j = 2;
			while (j <= size)
			{
				if (System.Math.Abs(weights[j + weightsBase]) <= tolerance)
				{
					backIndex--;
					deflationIndex[backIndex + deflationBase] = j;
					if (j != size)
					{
						j++;
						continue;
					}
					allDeflated = true;
					break;
				}
				previous = j;
				break;
			}
			if (!allDeflated)
			{
				// A later position is deflated if its weight is small. It is rotated into the
				// current candidate if their values are within tolerance. Otherwise the candidate
				// is kept and the position becomes the new candidate. Example: size 4, weights
				// large, tiny, large at 2..4, distinct values. Position 3 goes to
				// deflationIndex[4], 2 is kept at slot 2, and 4, still the candidate at the end,
				// is kept at slot 3.
				while (true)
				{
					j++;
					if (j > size)
					{
						break;
					}
					if (System.Math.Abs(weights[j + weightsBase]) <= tolerance)
					{
						backIndex--;
						deflationIndex[backIndex + deflationBase] = j;
					}
					else if (System.Math.Abs(values[j + valuesBase] - values[previous + valuesBase]) <= tolerance)
					{
						// The rotation moves the candidate's weight into position j and zeros the
						// candidate's weight. With weights 3 and 4 and a combined weight of 5,
						// cosine is 0.8 and sine is -0.6. The candidate is then deflated and j
						// becomes the new candidate.
						sine = weights[previous + weightsBase];
						cosine = weights[j + weightsBase];
						temp = bufferSet.Hypot(cosine, sine);
						weights[j + weightsBase] = temp;
						weights[previous + weightsBase] = 0.0;
						cosine /= temp;
						sine = (0.0 - sine) / temp;
						if (computeMode == 1)
						{
							rotationCount++;
							// Recorded columns map back through sortIndex and inputIndex. Values
							// up to leftSize + 1 are decremented to undo the shift applied to
							// inputIndex above.
							previousColumn = inputIndex[sortIndex[previous + sortIndexBase] + 1 + inputIndexBase];
							currentColumn = inputIndex[sortIndex[j + sortIndexBase] + 1 + inputIndexBase];
							if (previousColumn <= leftPlusOne)
							{
								previousColumn--;
							}
							if (currentColumn <= leftPlusOne)
							{
								currentColumn--;
							}
							rotationColumns[rotationCount + 2 * rotationColumnsStride + rotationColumnsBase] = previousColumn;
							rotationColumns[rotationCount + rotationColumnsStride + rotationColumnsBase] = currentColumn;
							rotationValues[rotationCount + 2 * rotationValuesStride + rotationValuesBase] = cosine;
							rotationValues[rotationCount + rotationValuesStride + rotationValuesBase] = sine;
						}
						rotationApplier.ndb(1, ref firstRow, previous + firstRowBase, 1, ref firstRow, j + firstRowBase, 1, cosine, sine);
						rotationApplier.ndb(1, ref lastRow, previous + lastRowBase, 1, ref lastRow, j + lastRowBase, 1, cosine, sine);
						backIndex--;
						deflationIndex[backIndex + deflationBase] = previous;
						previous = j;
					}
					else
					{
						deflatedSize++;
						weightsWork[deflatedSize + weightsWorkBase] = weights[previous + weightsBase];
						sortedValues[deflatedSize + sortedBase] = values[previous + valuesBase];
						deflationIndex[deflatedSize + deflationBase] = previous;
						previous = j;
					}
				}
				// The last candidate has no successor to compare with, so it is kept.
				deflatedSize++;
				weightsWork[deflatedSize + weightsWorkBase] = weights[previous + weightsBase];
				sortedValues[deflatedSize + sortedBase] = values[previous + valuesBase];
				deflationIndex[deflatedSize + deflationBase] = previous;
			}
			// Values and rows are rebuilt in deflationIndex order, kept entries first and deflated
			// ones after.
			j = 2;
			while (j <= size)
			{
				source = deflationIndex[j + deflationBase];
				sortedValues[j + sortedBase] = values[source + valuesBase];
				firstRowWork[j + firstRowWorkBase] = firstRow[source + firstRowBase];
				lastRowWork[j + lastRowWorkBase] = lastRow[source + lastRowBase];
				j++;
			}
			// In mode 1, permutation gives the original column for each new position, with the
			// same decrement for the shifted part.
			if (computeMode == 1)
			{
				j = 2;
				while (j <= size)
				{
					source = deflationIndex[j + deflationBase];
					permutation[j + permutationBase] = inputIndex[sortIndex[source + sortIndexBase] + 1 + inputIndexBase];
					if (permutation[j + permutationBase] <= leftPlusOne)
					{
						permutation[j + permutationBase]--;
					}
					j++;
				}
			}
			// Deflated values are final and go straight back into values after the kept ones.
			scratchBuffer.CopyVector(size - deflatedSize, sortedValues, deflatedSize + 1 + sortedBase, 1, ref values, deflatedSize + 1 + valuesBase, 1);
			// Position 1's value is zeroed, and a second value no larger than half the tolerance
			// in magnitude is set to exactly half the tolerance.
			sortedValues[1 + sortedBase] = 0.0;
			halfTolerance = tolerance / 2.0;
			if (System.Math.Abs(sortedValues[2 + sortedBase]) <= halfTolerance)
			{
				sortedValues[2 + sortedBase] = halfTolerance;
			}
			// With the extra row, position 1's weight combines firstWeight with the extra row's
			// weight, and the same rotation is applied to the first and extra entries of both
			// rows. A combined weight at or below tolerance is replaced by tolerance, with an
			// identity rotation. Without the extra row, firstWeight is used directly, floored to
			// tolerance when it is small in magnitude.
			if (sizeWithExtra > size)
			{
				weights[1 + weightsBase] = bufferSet.Hypot(firstWeight, weights[sizeWithExtra + weightsBase]);
				if (weights[1 + weightsBase] <= tolerance)
				{
					cosine = 1.0;
					sine = 0.0;
					weights[1 + weightsBase] = tolerance;
				}
				else
				{
					cosine = firstWeight / weights[1 + weightsBase];
					sine = (0.0 - weights[sizeWithExtra + weightsBase]) / weights[1 + weightsBase];
				}
				rotationApplier.ndb(1, ref firstRow, sizeWithExtra + firstRowBase, 1, ref firstRow, 1 + firstRowBase, 1, cosine, sine);
				rotationApplier.ndb(1, ref lastRow, sizeWithExtra + lastRowBase, 1, ref lastRow, 1 + lastRowBase, 1, cosine, sine);
			}
			else if (System.Math.Abs(firstWeight) <= tolerance)
			{
				weights[1 + weightsBase] = tolerance;
			}
			else
			{
				weights[1 + weightsBase] = firstWeight;
			}
			// Kept weights return to positions 2..deflatedSize, and the rebuilt rows overwrite
			// positions 2..size.
			scratchBuffer.CopyVector(deflatedSize - 1, weightsWork, 2 + weightsWorkBase, 1, ref weights, 2 + weightsBase, 1);
			scratchBuffer.CopyVector(size - 1, firstRowWork, 2 + firstRowWorkBase, 1, ref firstRow, 2 + firstRowBase, 1);
			scratchBuffer.CopyVector(size - 1, lastRowWork, 2 + lastRowWorkBase, 1, ref lastRow, 2 + lastRowBase, 1);
		}
	}
}
