/*
 * Estimates a step from three minimum values and three trailing values, reading ratios from a flat
 * array laid out in groups of four, and reports through stepType which case produced it. The
 * caller keeps step, stepType and factor between calls: one fallback case reads the incoming
 * stepType, and factor carries a growing multiplier across consecutive calls that reach it. The
 * branch chosen depends on the sign of minimum, then on how far endIn lies past end, then on which
 * minima equal the trailing values.
 */
using System;

/// <summary>
/// LimitSet class.
/// </summary>
internal sealed class LimitSet
{
	public LimitSet()
	{
	}

	/// <summary>
	/// start and end bound the groups scanned backward, phase picks which entry of each group is
	/// read, and values[i + offset - 1] is position i. Each return inside the case branches leaves
	/// step at the caller's value though stepType is already updated.
	/// </summary>
	public void ComputeStep(int start, int end, double[] values, int offset, int phase, int endIn, double minimum, double minimum1, double minimum2, double last, double last1, double last2, ref double step, ref int stepType, ref double factor)
	{
		int lastIndex = 0;
		double termB;
		int startIndex = 0;
		int index = 0;
		double termA;
		double sum;
		sum = 0.0;
		termA = 0.0;
		termB = 0.0;
		double result = 0.0;
		double gap2 = 0.0;
		double gap = 0.0;
		double reference = 0.0;
		int baseIndex = -1 + offset;
		// Example: minimum = -0.2 gives step 0.2 with stepType -1.
		if (minimum <= 0.0)
		{
			step = -minimum;
			stepType = -1;
			return;
		}

		lastIndex = 4 * end + phase;
		// An endIn below end matches no case and yields step 0 with stepType untouched.
		if (endIn == end)
		{
			if (minimum == last || minimum == last1)
			{
				// Square roots are taken separately so the product of the two raw values is never
				// formed and cannot overflow.
				termA = Math.Sqrt(values[lastIndex - 3 + baseIndex]) * Math.Sqrt(values[lastIndex - 5 + baseIndex]);
				termB = Math.Sqrt(values[lastIndex - 7 + baseIndex]) * Math.Sqrt(values[lastIndex - 9 + baseIndex]);
				sum = values[lastIndex - 7 + baseIndex] + values[lastIndex - 5 + baseIndex];

				// Gives stepType -2 when gap2 exceeds termA, else -3 floored at 0.333 of minimum.
				if (minimum == last && minimum1 == last1)
				{
					gap = minimum2 - sum - minimum2 * 0.25;
					if (gap > 0 && gap > termB)
					{
						gap2 = sum - last - termB / gap * termB;
					}
					else
					{
						gap2 = sum - last - (termA + termB);
					}

					if (gap2 > 0.0 && gap2 > termA)
					{
						result = Math.Max(last - termA / gap2 * termA, 0.5 * minimum);
						stepType = -2;
					}
					else
					{
						result = 0.0;
						if (last > termA)
						{
							result = last - termA;
						}

						if (sum > termA + termB)
						{
							result = Math.Min(result, sum - (termA + termB));
						}

						result = Math.Max(result, 0.333 * minimum);
						stepType = -3;
					}
				}
				else
				{
					// Starts from 0.25 of minimum and improves it only if the ratio series below
					// stays under 0.563.
					stepType = -4;
					result = 0.25 * minimum;
					if (minimum == last)
					{
						reference = last;
						sum = 0.0;
						if (values[lastIndex - 5 + baseIndex] > values[lastIndex - 7 + baseIndex])
						{
							return;
						}

						termB = values[lastIndex - 5 + baseIndex] / values[lastIndex - 7 + baseIndex];
						startIndex = lastIndex - 9;
					}
					else
					{
						startIndex = lastIndex - 2 * phase;
						termB = values[startIndex - 2 + baseIndex];
						reference = last1;
						if (values[startIndex - 4 + baseIndex] > values[startIndex - 2 + baseIndex])
						{
							return;
						}

						sum = values[startIndex - 4 + baseIndex] / values[startIndex - 2 + baseIndex];
						if (values[lastIndex - 9 + baseIndex] > values[lastIndex - 11 + baseIndex])
						{
							return;
						}

						termB = values[lastIndex - 9 + baseIndex] / values[lastIndex - 11 + baseIndex];
						startIndex = lastIndex - 13;
					}

					sum += termB;
					index = startIndex;
					// Multiplies termB by each earlier group's ratio; stops on a zero term, when
					// the latest terms fall below a hundredth of sum, or once sum passes 0.563.
					for (; index >= -1 + 4 * start + phase; index += -4)
					{
						if (termB == 0.0)
						{
							break;
						}

						termA = termB;
						if (values[index + baseIndex] > values[index - 2 + baseIndex])
						{
							return;
						}

						termB *= values[index + baseIndex] / values[index - 2 + baseIndex];
						sum += termB;
						if (100.0 * Math.Max(termB, termA) < sum || 0.563 < sum)
						{
							break;
						}
					}

					// Padded by 5%: 0.2 becomes 0.21, giving reference × (1 - 0.458) / 1.21 ≈
					// 0.448 × reference.
					sum *= 1.05;
					if (sum < 0.563)
					{
						result = reference * (1.0 - Math.Sqrt(sum)) / (1.0 + sum);
					}
				}
			}
			else if (minimum == last2)
			{
				stepType = -5;
				result = 0.25 * minimum;
				startIndex = lastIndex - 2 * phase;
				termA = values[startIndex - 2 + baseIndex];
				termB = values[startIndex - 6 + baseIndex];
				reference = last2;
				if (values[startIndex - 8 + baseIndex] > termB || values[startIndex - 4 + baseIndex] > termA)
				{
					return;
				}

				sum = values[startIndex - 8 + baseIndex] / termB * (1.0 + values[startIndex - 4 + baseIndex] / termA);
				// With end - start at most 2 the series is not extended and the unpadded sum goes
				// to the test.
				if (end - start > 2)
				{
					termB = values[lastIndex - 13 + baseIndex] / values[lastIndex - 15 + baseIndex];
					sum += termB;
					index = lastIndex - 17;
					for (; index >= -1 + 4 * start + phase; index += -4)
					{
						if (termB == 0.0)
						{
							break;
						}

						termA = termB;
						if (values[index + baseIndex] > values[index - 2 + baseIndex])
						{
							return;
						}

						termB *= values[index + baseIndex] / values[index - 2 + baseIndex];
						sum += termB;
						if (100.0 * Math.Max(termB, termA) < sum || 0.563 < sum)
						{
							break;
						}
					}

					sum *= 1.05;
				}

				if (sum < 0.563)
				{
					result = reference * (1.0 - Math.Sqrt(sum)) / (1.0 + sum);
				}
			}
			else
			{
				// factor grows a third of the way to 1 on consecutive -6 calls (0.25 to about
				// 0.4998), resets to 0.08325 after -18, otherwise to 0.25.
				switch (stepType)
				{
					case -6:
						factor += 0.333 * (1.0 - factor);
						break;
					case -18:
						factor = 0.08325;
						break;
					default:
						factor = 0.25;
						break;
				}

				result = factor * minimum;
				stepType = -6;
			}
		}
		else if (endIn == end + 1)
		{
			// This series stops only on negligible terms; its padded root termB shrinks minimum1 /
			// (1 + termB²) by an amount depending on gap.
			if (minimum1 == last1 && minimum2 == last2)
			{
				stepType = -7;
				result = 0.333 * minimum1;
				if (values[lastIndex - 5 + baseIndex] > values[lastIndex - 7 + baseIndex])
				{
					return;
				}

				termA = values[lastIndex - 5 + baseIndex] / values[lastIndex - 7 + baseIndex];
				termB = termA;
				if (termB != 0.0)
				{
					index = 4 * end - 9 + phase;
					for (; index >= -1 + 4 * start + phase; index += -4)
					{
						sum = termA;
						if (values[index + baseIndex] > values[index - 2 + baseIndex])
						{
							return;
						}

						termA *= values[index + baseIndex] / values[index - 2 + baseIndex];
						termB += termA;
						if (100.0 * Math.Max(termA, sum) < termB)
						{
							break;
						}
					}
				}

				termB = Math.Sqrt(1.05 * termB);
				sum = minimum1 / (1.0 + Math.Pow(termB, 2));
				gap = 0.5 * minimum2 - sum;
				if (gap > 0.0 && gap > termB * sum)
				{
					result = Math.Max(result, sum * (1.0 - 1.01 * sum * (termB / gap) * termB));
				}
				else
				{
					result = Math.Max(result, sum * (1.0 - 1.01 * termB));
					stepType = -8;
				}
			}
			else
			{
				// 0.5 of minimum1 when it equals last1, otherwise 0.25.
				result = 0.25 * minimum1;
				if (minimum1 == last1)
				{
					result = 0.5 * minimum1;
				}

				stepType = -9;
			}
		}
		else if (endIn == end + 2)
		{
			// Also requires that ratio to be under one half.
			if (minimum2 == last2 && 2.0 * values[lastIndex - 5 + baseIndex] < values[lastIndex - 7 + baseIndex])
			{
				stepType = -10;
				result = 0.333 * minimum2;
				if (values[lastIndex - 5 + baseIndex] > values[lastIndex - 7 + baseIndex])
				{
					return;
				}

				termA = values[lastIndex - 5 + baseIndex] / values[lastIndex - 7 + baseIndex];
				termB = termA;
				if (termB != 0.0)
				{
					index = 4 * end - 9 + phase;
					for (; index >= -1 + 4 * start + phase; index += -4)
					{
						if (values[index + baseIndex] > values[index - 2 + baseIndex])
						{
							return;
						}

						termA *= values[index + baseIndex] / values[index - 2 + baseIndex];
						termB += termA;
						if (100.0 * termA < termB)
						{
							break;
						}
					}
				}

				termB = Math.Sqrt(1.05 * termB);
				sum = minimum2 / (1.0 + Math.Pow(termB, 2));
				// Here the gap comes from raw entries of the last groups rather than from
				// minimum2.
				gap = values[lastIndex - 7 + baseIndex] + values[lastIndex - 9 + baseIndex] - Math.Sqrt(values[lastIndex - 11 + baseIndex]) * Math.Sqrt(values[lastIndex - 9 + baseIndex]) - sum;
				if (gap > 0.0 && gap > termB * sum)
				{
					result = Math.Max(result, sum * (1.0 - 1.01 * sum * (termB / gap) * termB));
				}
				else
				{
					result = Math.Max(result, sum * (1.0 - 1.01 * termB));
				}
			}
			else
			{
				result = 0.25 * minimum2;
				stepType = -11;
			}
		}
		else if (endIn > end + 2)
		{
			result = 0.0;
			stepType = -12;
		}

		// The only place result is copied into step.
		step = result;
	}
}
