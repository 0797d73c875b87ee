/*
 * In-place arithmetic and reductions over double and uint data, held either in plain arrays or in
 * the program's vector, cursor and grid types. Many range methods share one pattern: the length is
 * split into a count of four-element blocks and a remainder of 0 to 3, the blocks run in an
 * unrolled loop, and the remainder goes to a Pair or Triple helper or to a single-element step.
 * Whole-container entry points such as Scale, Sum, Fill or Normalize only choose a start index and
 * a length from the container and pass them to the matching Range method. Nothing is stored
 * between calls: every method either changes the given elements in place or returns a value
 * computed from them.
 */
using System.Numerics;

internal static class VectorMath {
    
    /// <summary>
    /// Adds value to every element by passing the full array length to AddScalarRange, which always
    /// starts at index 0. An empty array gives length 0, so nothing changes.
    /// </summary>
    public static void AddScalar(double value, double[] operand) {
        AddScalarRange(value, operand, (uint)operand.Length);
    }

    /// <summary>
    /// uint additions wrap modulo 2^32 in an unchecked context, so 4294967295 + 1 stores 0. With
    /// overflow checking enabled, the same addition throws OverflowException instead.
    /// </summary>
    public static void AddScalar(uint value, uint[] operand) {
        AddScalarRange(value, operand, (uint)operand.Length);
    }

    /// <summary>
    /// Changes only operand[startIndex] and operand[startIndex + 1]. The caller must leave two
    /// elements from startIndex; otherwise the second write throws IndexOutOfRangeException after
    /// the first write has already been stored.
    /// </summary>
    public static void AddScalarPair(double value, uint startIndex, double[] operand) {
        operand[startIndex] = operand[startIndex] + value;
        operand[startIndex + 1] = operand[startIndex + 1] + value;
    }

    /// <summary>
    /// Same two-element step for uint, with the same wrap-around on overflow as the other uint
    /// additions here.
    /// </summary>
    public static void AddScalarPair(uint value, uint startIndex, uint[] operand) {
        operand[startIndex] = operand[startIndex] + value;
        operand[startIndex + 1] = operand[startIndex + 1] + value;
    }

    /// <summary>
    /// Used by AddScalarRange for a remainder of three, so startIndex + 2 must still be a valid
    /// index.
    /// </summary>
    public static void AddScalarTriple(double value, uint startIndex, double[] operand) {
        operand[startIndex] = operand[startIndex] + value;
        operand[startIndex + 1] = operand[startIndex + 1] + value;
        operand[startIndex + 2] = operand[startIndex + 2] + value;
    }

    public static void AddScalarTriple(uint value, uint startIndex, uint[] operand) {
        operand[startIndex] = operand[startIndex] + value;
        operand[startIndex + 1] = operand[startIndex + 1] + value;
        operand[startIndex + 2] = operand[startIndex + 2] + value;
    }

    /// <summary>
    /// Always starts at index 0 and touches only the first length elements, so a length smaller
    /// than the array updates just a prefix. Example: length 7 gives count = 1 and a remainder of 7
    /// &amp; 3 = 3, so the loop updates indexes 0 to 3 and AddScalarTriple updates 4 to 6.
    /// </summary>
    public static void AddScalarRange(double value, double[] operand, uint length) {
        uint index = 0;
        if (length >= 4) {
            uint count = length / 4;
            // Keeps only the low two bits, i.e. length mod 4, because the loop below consumes
            // every full block of four.
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                operand[index] = operand[index] + value;
                operand[index + 1] = operand[index + 1] + value;
                operand[index + 2] = operand[index + 2] + value;
                operand[index + 3] = operand[index + 3] + value;

                index += 4;
            }
        }

        // index now points just past the last full block. At most one of these branches runs, and
        // a remainder of 0 (length 0, 4, 8, ...) runs none of them.
        if (length == 1) {
            operand[index] = operand[index] + value;
        } else if (length == 2) {
            AddScalarPair(value, index, operand);
        } else if (length == 3) {
            AddScalarTriple(value, index, operand);
        }
    }

    /// <summary>
    /// Same block-of-four split as the double overload. A length larger than the array throws
    /// IndexOutOfRangeException partway through, leaving the earlier elements already updated.
    /// </summary>
    public static void AddScalarRange(uint value, uint[] operand, uint length) {
        uint index = 0;
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                operand[index] = operand[index] + value;
                operand[index + 1] = operand[index + 1] + value;
                operand[index + 2] = operand[index + 2] + value;
                operand[index + 3] = operand[index + 3] + value;

                index += 4;
            }
        }

        if (length == 1) {
            operand[index] = operand[index] + value;
        } else if (length == 2) {
            AddScalarPair(value, index, operand);
        } else if (length == 3) {
            AddScalarTriple(value, index, operand);
        }
    }

    /// <summary>
    /// Integer division truncates toward zero, so 7 divided by 2 stores 3, and a value of 0 throws
    /// DivideByZeroException at the first element. The range starts at GetBaseOffset and covers
    /// GetLength elements, and those indexes are passed to GetValueAt and SetAt as they are.
    /// </summary>
    public static void DivideByScalar(uint value, UIntVector Operand) {
        DivideByScalarRange(value, Operand.GetBaseOffset(), Operand, Operand.GetLength());
    }

    /// <summary>
    /// Division by 0.0 does not throw for doubles: a positive element becomes positive infinity, a
    /// negative one negative infinity, and 0.0 becomes NaN.
    /// </summary>
    public static void DivideByScalarPair(double value, uint index, IDoubleVector ColsAtIndex) {
        double index1 = ColsAtIndex.GetAt(index);
        ColsAtIndex.SetAt(index, index1 / value);

        double index2 = ColsAtIndex.GetAt(index + 1);
        ColsAtIndex.SetAt(index + 1, index2 / value);
    }

    /// <summary>
    /// Each element is read with GetValueAt and written back with SetAt before the next one is
    /// read.
    /// </summary>
    public static void DivideByScalarPair(uint value, uint index, UIntVector ColsAtIndex) {
        uint index1 = ColsAtIndex.GetValueAt(index);
        ColsAtIndex.SetAt(index, index1 / value);

        uint index2 = ColsAtIndex.GetValueAt(index + 1);
        ColsAtIndex.SetAt(index + 1, index2 / value);
    }

    /// <summary>
    /// Handles a remainder of three for DivideByScalarRange; index, index + 1 and index + 2 are
    /// passed to the vector unchanged.
    /// </summary>
    public static void DivideByScalarTriple(double value, uint index, IDoubleVector Operand) {
        double index1 = Operand.GetAt(index);
        Operand.SetAt(index, index1 / value);

        double index2 = Operand.GetAt(index + 1);
        Operand.SetAt(index + 1, index2 / value);

        double index3 = Operand.GetAt(index + 2);
        Operand.SetAt(index + 2, index3 / value);
    }

    public static void DivideByScalarTriple(uint value, uint index, UIntVector Operand) {
        uint index1 = Operand.GetValueAt(index);
        Operand.SetAt(index, index1 / value);

        uint index2 = Operand.GetValueAt(index + 1);
        Operand.SetAt(index + 1, index2 / value);

        uint index3 = Operand.GetValueAt(index + 2);
        Operand.SetAt(index + 2, index3 / value);
    }

    /// <summary>
    /// Unlike AddScalarRange, this starts at the caller's index instead of 0, and index advances by
    /// four per block. Example: index 10 and length 6 give one block over indexes 10 to 13, then
    /// DivideByScalarPair on 14 and 15.
    /// </summary>
    public static void DivideByScalarRange(double value, uint index, IDoubleVector Operand, uint length) {
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double index1 = Operand.GetAt(index);
                Operand.SetAt(index, index1 / value);

                double index2 = Operand.GetAt(index + 1);
                Operand.SetAt(index + 1, index2 / value);

                double index3 = Operand.GetAt(index + 2);
                Operand.SetAt(index + 2, index3 / value);

                double index4 = Operand.GetAt(index + 3);
                Operand.SetAt(index + 3, index4 / value);

                index += 4;
            }
        }

        // index has already been moved past the blocks, so the remainder starts right after them.
        if (length == 1) {
            double index1 = Operand.GetAt(index);
            Operand.SetAt(index, index1 / value);
        } else if (length == 2) {
            DivideByScalarPair(value, index, Operand);
        } else if (length == 3) {
            DivideByScalarTriple(value, index, Operand);
        }
    }

    /// <summary>
    /// With length 0 no division happens, so even a zero divisor throws nothing. With length of at
    /// least 1 and a zero divisor, the first division throws before anything is written.
    /// </summary>
    public static void DivideByScalarRange(uint value, uint index, UIntVector Operand, uint length) {
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                uint index1 = Operand.GetValueAt(index);
                Operand.SetAt(index, index1 / value);

                uint index2 = Operand.GetValueAt(index + 1);
                Operand.SetAt(index + 1, index2 / value);

                uint index3 = Operand.GetValueAt(index + 2);
                Operand.SetAt(index + 2, index3 / value);

                uint index4 = Operand.GetValueAt(index + 3);
                Operand.SetAt(index + 3, index4 / value);

                index += 4;
            }
        }

        if (length == 1) {
            uint index1 = Operand.GetValueAt(index);
            Operand.SetAt(index, index1 / value);
        } else if (length == 2) {
            DivideByScalarPair(value, index, Operand);
        } else if (length == 3) {
            DivideByScalarTriple(value, index, Operand);
        }
    }

    /// <summary>
    /// Passes index 0 rather than the vector's start index, so the indexes handed to SetAt run from
    /// 0 to GetLength() - 1.
    /// </summary>
    public static void Fill(double value, IDoubleVector Operand) {
        FillRange(value, 0, Operand, Operand.GetLength());
    }

    /// <summary>
    /// Also starts at index 0 and covers GetLength elements through SetAt.
    /// </summary>
    public static void Fill(uint value, UIntVector Operand) {
        FillRange(value, 0, Operand, Operand.GetLength());
    }

    /// <summary>
    /// Covers the whole array through the array overload of FillRange.
    /// </summary>
    public static void Fill(double value, double[] Operand) {
        FillRange(value, Operand, (uint)Operand.Length);
    }

    /// <summary>
    /// Writes value into length consecutive slots starting at index, with one SetAt call each and
    /// no block unrolling. A length of 0 writes nothing.
    /// </summary>
    public static void FillRange(double value, uint index, IDoubleVector Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            double x = value;
            Operand.SetAt(index, x);
            index++;
        }
    }

    public static void FillRange(int value, uint index, IIntVector Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            int x = value;
            Operand.SetAt(index, x);
            index++;
        }
    }

    public static void FillRange(uint value, uint index, UIntVector Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            uint x = value;
            Operand.SetAt(index, x);
            index++;
        }
    }

    /// <summary>
    /// Same loop as the other FillRange overloads, writing one Segment2 value into each of length
    /// ItemSequence slots from index.
    /// </summary>
    public static void FillRange(Segment2 value, uint index, ItemSequence Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            Segment2 x = value;
            Operand.SetAt(index, x);
            index++;
        }
    }

    public static void FillRange(SpectralSearch.CandidateEntry value, uint index, SegmentView Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            SpectralSearch.CandidateEntry x = value;
            Operand.SetAt(index, x);
            index++;
        }
    }

    /// <summary>
    /// DataSlice is written through SetItem rather than SetAt; otherwise the loop matches the other
    /// FillRange overloads.
    /// </summary>
    public static void FillRange(Cell value, uint index, DataSlice Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            Cell x = value;
            Operand.SetItem(index, x);
            index++;
        }
    }

    /// <summary>
    /// The array overloads take no start index and always fill Operand[0] to Operand[length - 1]. A
    /// length above the array size throws IndexOutOfRangeException after the in-range slots have
    /// been filled.
    /// </summary>
    public static void FillRange(double value, double[] Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            double x = value;
            Operand[i] = x;
        }
    }

    public static void FillRange(Sample value, Sample[] Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            Sample x = value;
            Operand[i] = x;
        }
    }

    public static void FillRange(uint value, uint[] Operand, uint length) {
        for (uint i = 0; i < length; ++i) {
            uint x = value;
            Operand[i] = x;
        }
    }

    /// <summary>
    /// Scales GetRowCount elements, starting from the index returned by the cursor's GetOffset.
    /// </summary>
    public static void Scale(double value, Geometry2.BlockCursor Operand) {
        ScaleRange(value, Operand.GetOffset(), Operand, Operand.GetRowCount());
    }

    /// <summary>
    /// Multiplies every element by value. With a value of 0, finite elements become 0, but
    /// infinities become NaN.
    /// </summary>
    public static void Scale(double value, double[] Operand) {
        ScaleRange(value, 0, Operand, (uint)Operand.Length);
    }

    /// <summary>
    /// uint products wrap modulo 2^32 in an unchecked context. For example, 70000 * 70000 stores
    /// 605032704 instead of 4900000000.
    /// </summary>
    public static void Scale(uint value, UIntVector Operand) {
        ScaleRange(value, Operand.GetBaseOffset(), Operand, Operand.GetLength());
    }

    /// <summary>
    /// Reads and writes through GetValueAt and SetValueAt, the same accessors that ScaleRange uses
    /// for the cursor.
    /// </summary>
    public static void ScalePair(double value, uint index, Geometry2.BlockCursor Operand) {
        Operand.SetValueAt(index, Operand.GetValueAt(index) * value);
        Operand.SetValueAt(index + 1, Operand.GetValueAt(index + 1) * value);
    }

    public static void ScalePair(double value, uint index, IDoubleVector Operand) {
        Operand.SetAt(index, Operand.GetAt(index) * value);
        Operand.SetAt(index + 1, Operand.GetAt(index + 1) * value);
    }

    public static void ScalePair(uint value, uint index, UIntVector Operand) {
        Operand.SetAt(index, Operand.GetValueAt(index) * value);
        Operand.SetAt(index + 1, Operand.GetValueAt(index + 1) * value);
    }

    public static void ScalePair(double value, uint index, double[] Operand) {
        Operand[index] = Operand[index] * value;
        Operand[index + 1] = Operand[index + 1] * value;
    }

    /// <summary>
    /// Reads all three elements with GetElement before writing any of them back with
    /// SetOffsetValue.
    /// </summary>
    public static void ScaleTriple(double value, uint index, Geometry2.BlockCursor Operand) {
        double row1 = Operand.GetElement(index);
        double row2 = Operand.GetElement(index + 1);
        double row3 = Operand.GetElement(index + 2);
        row1 = row1 * value;
        row2 = row2 * value;
        row3 = row3 * value;
        Operand.SetOffsetValue(index, row1);
        Operand.SetOffsetValue(index + 1, row2);
        Operand.SetOffsetValue(index + 2, row3);
    }

    public static void ScaleTriple(double value, uint index, IDoubleVector Operand) {
        Operand.SetAt(index, Operand.GetAt(index) * value);
        Operand.SetAt(index + 1, Operand.GetAt(index + 1) * value);
        Operand.SetAt(index + 2, Operand.GetAt(index + 2) * value);
    }

    public static void ScaleTriple(uint value, uint index, UIntVector Operand) {
        Operand.SetAt(index, Operand.GetValueAt(index) * value);
        Operand.SetAt(index + 1, Operand.GetValueAt(index + 1) * value);
        Operand.SetAt(index + 2, Operand.GetValueAt(index + 2) * value);
    }

    public static void ScaleTriple(double value, uint index, double[] Operand) {
        Operand[index] = Operand[index] * value;
        Operand[index + 1] = Operand[index + 1] * value;
        Operand[index + 2] = Operand[index + 2] * value;
    }

    /// <summary>
    /// Example: length 5 scales index to index + 3 in one block, then index + 4 in the
    /// single-element branch. Each block multiplies by a local copy of value.
    /// </summary>
    public static void ScaleRange(double value, uint index, Geometry2.BlockCursor Operand, uint length) {
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double x = value;
                Operand.SetValueAt(index, Operand.GetValueAt(index) * x);
                Operand.SetValueAt(index + 1, Operand.GetValueAt(index + 1) * x);
                Operand.SetValueAt(index + 2, Operand.GetValueAt(index + 2) * x);
                Operand.SetValueAt(index + 3, Operand.GetValueAt(index + 3) * x);
                index += 4;
            }
        }

        if (length == 1) {
            double x = value;
            Operand.SetValueAt(index, Operand.GetValueAt(index) * x);
        } else if (length == 2) {
            ScalePair(value, index, Operand);
        } else if (length == 3) {
            ScaleTriple(value, index, Operand);
        }
    }

    /// <summary>
    /// Same block-of-four scaling as the cursor overload, through GetAt and SetAt, starting at the
    /// caller's index.
    /// </summary>
    public static void ScaleRange(double value, uint index, IDoubleVector Operand, uint length) {
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double x = value;
                Operand.SetAt(index, Operand.GetAt(index) * x);
                Operand.SetAt(index + 1, Operand.GetAt(index + 1) * x);
                Operand.SetAt(index + 2, Operand.GetAt(index + 2) * x);
                Operand.SetAt(index + 3, Operand.GetAt(index + 3) * x);
                index += 4;
            }
        }

        if (length == 1) {
            double x = value;
            Operand.SetAt(index, Operand.GetAt(index) * x);
        } else if (length == 2) {
            ScalePair(value, index, Operand);
        } else if (length == 3) {
            ScaleTriple(value, index, Operand);
        }
    }

    /// <summary>
    /// Each product wraps modulo 2^32 in an unchecked context, as in Scale for UIntVector.
    /// </summary>
    public static void ScaleRange(uint value, uint index, UIntVector Operand, uint length) {
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                uint x = value;
                Operand.SetAt(index, Operand.GetValueAt(index) * x);
                Operand.SetAt(index + 1, Operand.GetValueAt(index + 1) * x);
                Operand.SetAt(index + 2, Operand.GetValueAt(index + 2) * x);
                Operand.SetAt(index + 3, Operand.GetValueAt(index + 3) * x);
                index += 4;
            }
        }

        if (length == 1) {
            uint x = value;
            Operand.SetAt(index, Operand.GetValueAt(index) * x);
        } else if (length == 2) {
            ScalePair(value, index, Operand);
        } else if (length == 3) {
            ScaleTriple(value, index, Operand);
        }
    }

    /// <summary>
    /// NormalizeRange calls this with index 0 and the reciprocal of the norm as value.
    /// </summary>
    public static void ScaleRange(double value, uint index, double[] Operand, uint length) {
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double x = value;
                Operand[index] = Operand[index] * x;
                Operand[index + 1] = Operand[index + 1] * x;
                Operand[index + 2] = Operand[index + 2] * x;
                Operand[index + 3] = Operand[index + 3] * x;
                index += 4;
            }
        }

        if (length == 1) {
            double x = value;
            Operand[index] = Operand[index] * x;
        } else if (length == 2) {
            ScalePair(value, index, Operand);
        } else if (length == 3) {
            ScaleTriple(value, index, Operand);
        }
    }

    /// <summary>
    /// Adds Vector[index] and Vector[index + 1] through the indexer; SumRange calls it for a
    /// remainder of two.
    /// </summary>
    public static double SumPair(uint index, IDoubleVector Vector) {
        double rowSum = Vector[index + 1];
        return Vector[index] + rowSum;
    }

    /// <summary>
    /// The uint sum wraps on overflow like the other uint arithmetic here: 4294967295 + 1 returns 0
    /// in an unchecked context.
    /// </summary>
    public static uint SumPair(uint index, UIntVector Vector) {
        uint rowSum = Vector[index + 1];
        return Vector[index] + rowSum;
    }

    public static double SumPair(uint index, double[] Vector) {
        double rowSum = Vector[index + 1];
        return Vector[index] + rowSum;
    }

    public static uint SumPair(uint index, uint[] Vector) {
        uint rowSum = Vector[index + 1];
        return Vector[index] + rowSum;
    }

    /// <summary>
    /// Adds three elements left to right; SumRange calls it for a remainder of three.
    /// </summary>
    public static double SumTriple(uint index, IDoubleVector Vector) {
        double rowSum = Vector[index + 1];
        double rowSum_ = Vector[index + 2];
        return Vector[index] + rowSum + rowSum_;
    }

    public static uint SumTriple(uint index, UIntVector Vector) {
        uint rowSum = Vector[index + 1];
        uint rowSum_ = Vector[index + 2];
        return Vector[index] + rowSum + rowSum_;
    }

    public static double SumTriple(uint index, double[] Vector) {
        double rowSum = Vector[index + 1];
        double rowSum_ = Vector[index + 2];
        return Vector[index] + rowSum + rowSum_;
    }

    public static uint SumTriple(uint index, uint[] Vector) {
        uint rowSum = Vector[index + 1];
        uint rowSum_ = Vector[index + 2];
        return Vector[index] + rowSum + rowSum_;
    }

    /// <summary>
    /// Returns 0 for length 0. The block loop reads with GetAt, while the remainder reads through
    /// the indexer, SumPair and SumTriple. Example: length 6 from index 2 adds elements 2 to 5 as
    /// one block, then SumPair on 6 and 7.
    /// </summary>
    public static double SumRange(uint index, IDoubleVector Vector, uint length) {
        double Sum = 0;
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double rowSum = Vector.GetAt(index + 1);
                double rowSum_ = Vector.GetAt(index + 3);
                // Groups the block as (v0 + v1) + (v2 + v3) before adding it to Sum. For doubles
                // this grouping can round differently from a plain left-to-right sum.
                Sum += Vector.GetAt(index) + rowSum + (Vector.GetAt(index + 2) + rowSum_);
                index += 4;
            }
        }

        if (length == 1) {
            double element = (double)Vector[index];
            Sum += element;
        } else if (length == 2) {
            double rowSum = SumPair(index, Vector);
            Sum += rowSum;
        } else if (length == 3) {
            double rowSum = SumTriple(index, Vector);
            Sum += rowSum;
        }

        return Sum;
    }

    /// <summary>
    /// Overflow wraps at every addition, so the returned total is the true sum modulo 2^32.
    /// </summary>
    public static uint SumRange(uint index, UIntVector Vector, uint length) {
        uint Sum = 0;
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                uint rowSum = Vector.GetValueAt(index + 1);
                uint rowSum_ = Vector.GetValueAt(index + 3);
                Sum += Vector.GetValueAt(index) + rowSum + (Vector.GetValueAt(index + 2) + rowSum_);
                index += 4;
            }
        }

        if (length == 1) {
            uint element = (uint)Vector[index];
            Sum += element;
        } else if (length == 2) {
            uint rowSum = SumPair(index, Vector);
            Sum += rowSum;
        } else if (length == 3) {
            uint rowSum = SumTriple(index, Vector);
            Sum += rowSum;
        }

        return Sum;
    }

    public static double SumRange(uint index, double[] Vector, uint length) {
        // Convert.ToUInt32(0) yields 0u, which converts implicitly to 0.0, so the sum starts at
        // zero like the other overloads.
        double Sum = System.Convert.ToUInt32(0);
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double rowSum = Vector[index + 1];
                double rowSum_ = Vector[index + 3];
                Sum += Vector[index] + rowSum + (Vector[index + 2] + rowSum_);
                index += 4;
            }
        }

        if (length == 1) {
            double element = Vector[index];
            Sum += element;
        } else if (length == 2) {
            double rowSum = SumPair(index, Vector);
            Sum += rowSum;
        } else if (length == 3) {
            double rowSum = SumTriple(index, Vector);
            Sum += rowSum;
        }

        return Sum;
    }

    /// <summary>
    /// Sums the first length elements from index, with the same uint wrap-around as the UIntVector
    /// overload.
    /// </summary>
    public static uint SumRange(uint index, uint[] Vector, uint length) {
        uint Sum = System.Convert.ToUInt32(0);
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                uint rowSum = Vector[index + 1];
                uint rowSum_ = Vector[index + 3];
                Sum += Vector[index] + rowSum + (Vector[index + 2] + rowSum_);
                index += 4;
            }
        }

        if (length == 1) {
            uint element = Vector[index];
            Sum += element;
        } else if (length == 2) {
            uint rowSum = SumPair(index, Vector);
            Sum += rowSum;
        } else if (length == 3) {
            uint rowSum = SumTriple(index, Vector);
            Sum += rowSum;
        }

        return Sum;
    }

    /// <summary>
    /// Starts at GetStartIndex and covers GetLength elements.
    /// </summary>
    public static double Sum(IDoubleVector Vector) {
        return SumRange(Vector.GetStartIndex(), Vector, Vector.GetLength());
    }

    /// <summary>
    /// Starts at GetBaseOffset and covers GetLength elements, the same range that DivideByScalar
    /// and Scale use for UIntVector.
    /// </summary>
    public static uint Sum(UIntVector Vector) {
        return SumRange(Vector.GetBaseOffset(), Vector, Vector.GetLength());
    }

    /// <summary>
    /// Sums the whole array from index 0; an empty array returns 0.
    /// </summary>
    public static double Sum(double[] Vector) {
        return SumRange(0u, Vector, (uint)Vector.Length);
    }

    public static uint Sum(uint[] Vector) {
        return SumRange(0u, Vector, (uint)Vector.Length);
    }

    /// <summary>
    /// Returns the sum of squares, i.e. the dot product of the array with itself; [3, 4] gives 25.
    /// </summary>
    public static double SquaredNorm(double[] Vector) {
        return SquaredNormRange(Vector, (uint)Vector.Length);
    }

    /// <summary>
    /// Covers GetRowCount elements of the cursor. Length takes the square root of this value.
    /// </summary>
    public static double SquaredNorm(Geometry2.BlockCursor Operand) {
        return SquaredNormRange(Operand, Operand.GetRowCount());
    }

    /// <summary>
    /// Returns Vector[index]^2 + Vector[index + 1]^2; SquaredNormRange uses it for a remainder of
    /// two.
    /// </summary>
    public static double SquaredNormPair(uint index, double[] Vector) {
        double row1 = Vector[index];
        double row2 = Vector[index + 1];
        return row1 * row1 + row2 * row2;
    }

    /// <summary>
    /// Same two-element sum of squares, read through Matrix2's indexer.
    /// </summary>
    public static double SquaredNormPair(uint index, Matrix2 Vector) {
        double row1 = Vector[index];
        double row2 = Vector[index + 1];
        return row1 * row1 + row2 * row2;
    }

    public static double SquaredNormPair(uint index, Geometry2.BlockCursor Vector) {
        double row1 = Vector.GetValueAt(index);
        double row2 = Vector.GetValueAt(index + 1);
        return row1 * row1 + row2 * row2;
    }

    public static double SquaredNormTriple(uint index, double[] Vector) {
        double row1 = Vector[index];
        double row2 = Vector[index + 1];
        double row3 = Vector[index + 2];
        return row1 * row1 + row2 * row2 + row3 * row3;
    }

    /// <summary>
    /// Three-element sum of squares, read through Matrix2's indexer.
    /// </summary>
    public static double SquaredNormTriple(uint index, Matrix2 Vector) {
        double row1 = Vector[index];
        double row2 = Vector[index + 1];
        double row3 = Vector[index + 2];
        return row1 * row1 + row2 * row2 + row3 * row3;
    }

    public static double SquaredNormTriple(uint index, Geometry2.BlockCursor Vector) {
        double row1 = Vector.GetValueAt(index);
        double row2 = Vector.GetValueAt(index + 1);
        double row3 = Vector.GetValueAt(index + 2);
        return row1 * row1 + row2 * row2 + row3 * row3;
    }

    /// <summary>
    /// Always starts at index 0 and includes only the first length elements, so a prefix's squared
    /// norm can be taken. Each block adds two partial sums of two squares each.
    /// </summary>
    public static double SquaredNormRange(double[] Vector, uint length) {
        double accum = 0;
        uint index = 0;
        if (length >= 4) {
            uint count = length / 4;

            length &= 4 - 1;

            for (uint i = 0; i < count; ++i) {
                double row1 = Vector[index], row2 = Vector[index + 1];
                double row3 = Vector[index + 2], row4 = Vector[index + 3];
                accum += row1 * row1 + row2 * row2;
                accum += row3 * row3 + row4 * row4;
                index += 4;
            }
        }

        // The remainder adds the squares of the elements left after the last full block, if any.
        if (length == 1) {
            double row = Vector[index];
            accum += row * row;
        } else if (length == 2) {
            accum += SquaredNormPair(index, Vector);
        } else if (length == 3) {
            accum += SquaredNormTriple(index, Vector);
        }

        return accum;
    }

    /// <summary>
    /// Starts at cursor index 0, which GetValueAt reads relative to the cursor's start.
    /// </summary>
    public static double SquaredNormRange(Geometry2.BlockCursor Vector, uint length) {
        // An empty range returns 0. Any element above about 1.34e154 in magnitude squares to
        // positive infinity, and the result is then infinity.
        double accum = 0;
        uint index = 0;

        if (length >= 4) {
            uint count = length / 4;

            length &= 4 - 1;

            for (uint i = 0; i < count; ++i) {
                double row1 = Vector.GetValueAt(index), row2 = Vector.GetValueAt(index + 1);
                double row3 = Vector.GetValueAt(index + 2), row4 = Vector.GetValueAt(index + 3);
                accum += row1 * row1 + row2 * row2;
                accum += row3 * row3 + row4 * row4;
                index += 4;
            }
        }

        if (length == 1) {
            double row = Vector.GetValueAt(index);
            accum += row * row;
        } else if (length == 2) {
            accum += SquaredNormPair(index, Vector);
        } else if (length == 3) {
            accum += SquaredNormTriple(index, Vector);
        }

        return accum;
    }

    /// <summary>
    /// Returns the position that ArrayFiller.MinElement reports for the whole array, counted from
    /// 0.
    /// </summary>
    public static uint ArgMin(double[] Vector) {
        // MinElement searches the whole array from index 0. For an empty array there is no element to
        // return.
        return ArrayFiller.MinElement(0, (uint)Vector.Length, Vector);
    }

    /// <summary>
    /// MaxElement gives an index inside the backing storage. Subtracting the base offset makes the result
    /// count from the vector's first element. Min below returns values instead, so it keeps the
    /// absolute index.
    /// </summary>
    public static uint ArgMax(UIntVector Vector) {
        return ArrayFiller.MaxElement(Vector.GetBaseOffset(), Vector.GetEndOffset(), Vector) - Vector.GetBaseOffset();
    }

    /// <summary>
    /// For a plain array the range already starts at 0, so the index from MaxElement is returned
    /// unchanged.
    /// </summary>
    public static uint ArgMax(uint[] Vector) {
        return ArrayFiller.MaxElement(0, (uint)Vector.Length, Vector);
    }

    /// <summary>
    /// Divides Sum by GetLength, which is converted to double for the division. An empty vector
    /// gives 0.0 / 0 = NaN rather than an exception. Example: elements 1, 2 and 6 give 9 / 3 = 3.
    /// </summary>
    public static double Mean(IDoubleVector Vector) {
        double element = Sum(Vector);
        uint length = Vector.GetLength();
        return element / length;
    }

    /// <summary>
    /// Starts from 0, so an empty range returns 0. Because every absolute value is at least 0, the
    /// seed never hides a real maximum. Reads through GetElement from the given index. Example: -5
    /// and 3 give 5.
    /// </summary>
    public static double MaxAbsRange(uint index, Geometry2.BlockCursor Vector, uint length) {
        double max = 0;
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                // Math.Max returns NaN when either argument is NaN, so a NaN element makes the
                // result NaN from that point on.
                max = System.Math.Max(System.Math.Max(System.Math.Max(System.Math.Max(max, System.Math.Abs(Vector.GetElement(index))), System.Math.Abs(Vector.GetElement(index + 1))), System.Math.Abs(Vector.GetElement(index + 2))), System.Math.Abs(Vector.GetElement(index + 3)));
                index += 4;
            }
        }

        // The remainder of 1 to 3 elements extends the same nested Max chain after the blocks.
        if (length == 1) {
            max = System.Math.Max(max, System.Math.Abs(Vector.GetElement(index)));
        } else if (length == 2) {
            max = System.Math.Max(System.Math.Max(max, System.Math.Abs(Vector.GetElement(index))), System.Math.Abs(Vector.GetElement(index + 1)));
        } else if (length == 3) {
            max = System.Math.Max(System.Math.Max(System.Math.Max(max, System.Math.Abs(Vector.GetElement(index))), System.Math.Abs(Vector.GetElement(index + 1))), System.Math.Abs(Vector.GetElement(index + 2)));
        }

        return max;
    }

    /// <summary>
    /// Starts at GetOffset and covers GetRowCount elements.
    /// </summary>
    public static double MaxAbs(Geometry2.BlockCursor Vector) {
        return MaxAbsRange(Vector.GetOffset(), Vector, Vector.GetRowCount());
    }

    /// <summary>
    /// Widens an existing (min, max) pair instead of starting fresh, so the caller must seed
    /// minMax. Tuple is immutable, so each improvement replaces the whole tuple through the ref
    /// parameter. A NaN element compares false both ways and is never taken.
    /// </summary>
    public static void MinMaxRange(uint index, IDoubleVector Vector, uint length, ref System.Tuple<double, double> minMax) {
        for (uint i = 0; i < length; ++i) {
            double element = Vector.GetAt(index);

            if (element < minMax.Item1) {
                minMax = System.Tuple.Create(element, minMax.Item2);
            }

            // This is checked separately rather than with else, so one element can move both ends
            // when the seed has its minimum above its maximum.
            if (element > minMax.Item2) {
                minMax = System.Tuple.Create(minMax.Item1, element);
            }

            ++index;
        }
    }

    /// <summary>
    /// Scans Vector[index] to Vector[index + length - 1], with the same seeding and replacement
    /// rules as the IDoubleVector overload.
    /// </summary>
    public static void MinMaxRange(uint index, double[] Vector, uint length, ref System.Tuple<double, double> minMax) {
        for (uint i = 0; i < length; ++i) {
            double element = Vector[index];

            if (element < minMax.Item1) {
                minMax = System.Tuple.Create(element, minMax.Item2);
            }

            if (element > minMax.Item2) {
                minMax = System.Tuple.Create(minMax.Item1, element);
            }

            ++index;
        }
    }

    /// <summary>
    /// Unsigned comparisons; the seed pair takes part in the result just as in the double
    /// overloads.
    /// </summary>
    public static void MinMaxRange(uint index, uint[] Vector, uint length, ref System.Tuple<uint, uint> minMax) {
        for (uint i = 0; i < length; ++i) {
            uint element = Vector[index];
            if (element < minMax.Item1) {
                minMax = System.Tuple.Create(element, minMax.Item2);
            }

            if (element > minMax.Item2) {

                minMax = System.Tuple.Create(minMax.Item1, element);
            }

            ++index;
        }
    }

    /// <summary>
    /// Folds the whole array into the pair as given, so the caller's starting values take part.
    /// Seeding with (uint.MaxValue, 0) yields the array's own minimum and maximum, and an empty
    /// array leaves the pair unchanged.
    /// </summary>
    public static void MinMaxWith(uint[] Vector, ref System.Tuple<uint, uint> MinMax) {
        MinMaxRange(0u, Vector, (uint)Vector.Length, ref MinMax);
    }

    /// <summary>
    /// Seeds both ends with the first element, then scans the remaining length - 1 elements.
    /// Example: 4, -2, 9 seeds (4, 4); then -2 lowers the minimum and 9 raises the maximum, giving
    /// (-2, 9).
    /// </summary>
    public static System.Tuple<double, double> MinMax(IDoubleVector Vector) {
        uint startIndex = Vector.GetStartIndex();
        uint length = Vector.GetLength();
        var minMax = new System.Tuple<double, double>(Vector.GetAt(startIndex), Vector.GetAt(startIndex));
        // The pre-increment passes the index just after the seed element, which is the first one
        // still to scan.
        MinMaxRange(++startIndex, Vector, length - 1, ref minMax);
        return minMax;
    }

    /// <summary>
    /// An empty array throws IndexOutOfRangeException at Vector[0], before length - 1 could wrap
    /// around.
    /// </summary>
    public static System.Tuple<double, double> MinMax(double[] Vector) {
        uint startIndex = 0u;
        uint length = (uint)Vector.Length;
        var minMax = new System.Tuple<double, double>(Vector[startIndex], Vector[startIndex]);
        MinMaxRange(++startIndex, Vector, length - 1, ref minMax);
        return minMax;
    }

    public static System.Tuple<uint, uint> MinMax(uint[] Vector) {
        uint startIndex = 0u;
        uint length = (uint)Vector.Length;
        var minMax = new System.Tuple<uint, uint>(Vector[startIndex], Vector[startIndex]);
        MinMaxRange(++startIndex, Vector, length - 1, ref minMax);
        return minMax;
    }

    /// <summary>
    /// Returns the norm the vector had before scaling. A squared norm of 0 (zero vector) or exactly
    /// 1 (already unit length) skips the square root and the scaling; in both cases the returned
    /// value still equals the norm. Example: [3, 4] has squared norm 25, so Scale becomes 5, each
    /// element is multiplied by 0.2 giving [0.6, 0.8], and 5 is returned.
    /// </summary>
    public static double NormalizeRange(double[] Vector, uint length) {
        double Scale = SquaredNormRange(Vector, length);
        const int oneCount = 1;

        if (Scale != 0 && Scale != oneCount) {
            Scale = System.Math.Sqrt(Scale);
            // oneCount is an int, but dividing it by the double Scale yields a double reciprocal.
            // The whole range is then scaled by one multiplication per element.
            ScaleRange(oneCount / Scale, 0, Vector, length);
        }
        return Scale;
    }

    /// <summary>
    /// Flips the sign of every element in place, from index 0.
    /// </summary>
    public static void Negate(double[] Vector) {
        NegateRange(0u, Vector, (uint)Vector.Length);
    }

    /// <summary>
    /// MinElement scans from GetStartIndex to GetEnd and returns an index, which is then read back
    /// with GetAt.
    /// </summary>
    public static double Min(IDoubleVector Vector) {
        uint minIndex = ArrayFiller.MinElement(Vector.GetStartIndex(), Vector.GetEnd(), Vector);
        return Vector.GetAt(minIndex);
    }

    /// <summary>
    /// Same lookup for int elements: the index from MinElement is read back with GetAt.
    /// </summary>
    public static int Min(IIntVector Vector) {
        uint minIndex = ArrayFiller.MinElement(Vector.GetStartIndex(), Vector.GetEnd(), Vector);
        return Vector.GetAt(minIndex);
    }

    public static uint Min(UIntVector Vector) {
        uint minIndex = ArrayFiller.MinElement(Vector.GetBaseOffset(), Vector.GetEndOffset(), Vector);
        return Vector.GetValueAt(minIndex);
    }

    /// <summary>
    /// Scans from GetBaseOffset to GetEndOffset and reads the value back with GetValueAt at the
    /// index MinElement returns.
    /// </summary>
    public static uint Min(PixelGrid Vector) {
        uint minIndex = ArrayFiller.MinElement(Vector.GetBaseOffset(), Vector.GetEndOffset(), Vector);
        return Vector.GetValueAt(minIndex);
    }

    /// <summary>
    /// Reads the value at the index that MinElement returns for the full array.
    /// </summary>
    public static double Min(double[] Vector) {
        uint minIndex = ArrayFiller.MinElement(0, (uint)Vector.Length, Vector);
        return Vector[minIndex];
    }

    /// <summary>
    /// MaxElement scans from GetStartIndex to GetEnd, and the value at its returned index is read
    /// with GetAt.
    /// </summary>
    public static double Max(IDoubleVector Vector) {
        uint maxIndex = ArrayFiller.MaxElement(Vector.GetStartIndex(), Vector.GetEnd(), Vector);
        return Vector.GetAt(maxIndex);
    }

    /// <summary>
    /// Reads the value at the index that MaxElement returns for the full array.
    /// </summary>
    public static double Max(double[] Vector) {
        uint maxIndex = ArrayFiller.MaxElement(0u, (uint)Vector.Length, Vector);
        return Vector[maxIndex];
    }

    public static uint Max(uint[] Vector) {
        uint maxIndex = ArrayFiller.MaxElement(0u, (uint)Vector.Length, Vector);
        return Vector[maxIndex];
    }

    /// <summary>
    /// Compares with ==, so a NaN reference never matches and 0.0 matches -0.0.
    /// </summary>
    public static bool Contains(double[] Vector, double reference) {
        return ContainsRange(Vector, (uint)Vector.Length, reference);
    }

    /// <summary>
    /// Searches the whole array through the uint ContainsRange overload.
    /// </summary>
    public static bool Contains(uint[] Vector, uint reference) {
        return ContainsRange(Vector, (uint)Vector.Length, reference);
    }

    /// <summary>
    /// Passes only GetLength, so the search reads indexes 0 to GetLength() - 1 through the indexer.
    /// </summary>
    public static bool Contains(UIntVector Vector, uint reference) {
        return ContainsRange(Vector, Vector.GetLength(), reference);
    }

    /// <summary>
    /// Returns true when at least one element in the range equals reference. An empty
    /// range gives false. The loop stops at the first element that matches.
    /// </summary>
    public static bool ContainsRange(double[] Vector, uint length, double reference) {
        bool result = false;
        // The comparison sits in the iterator part: after each step, result holds whether
        // Vector[i] matched, and the condition ends the loop once it is true. Example: [5, 7, 9]
        // with reference 7 compares Vector[0], then Vector[1], and stops with i = 2 without
        // reading Vector[2].
        for (uint i = 0; i < length && !result; result = (Vector[i] == reference), ++i) {
        }

        return result;
    }

    public static bool ContainsRange(uint[] Vector, uint length, uint reference) {
        bool result = false;
        for (uint i = 0; i < length && !result; result = (Vector[i] == reference), ++i) {
        }

        return result;
    }

    /// <summary>
    /// Reads through the indexer from 0 to length - 1, not from the vector's start index.
    /// </summary>
    public static bool ContainsRange(IDoubleVector Vector, uint length, double reference) {
        bool result = false;
        for (uint i = 0; i < length && !result; result = (Vector[i] == reference), ++i) {
        }

        return result;
    }

    /// <summary>
    /// Reads through the indexer from 0 to length - 1, not from GetBaseOffset.
    /// </summary>
    public static bool ContainsRange(UIntVector Vector, uint length, uint reference) {
        bool result = false;
        for (uint i = 0; i < length && !result; result = (Vector[i] == reference), ++i) {
        }

        return result;
    }

    /// <summary>
    /// Reads both elements before writing either; both indexes must be in range.
    /// </summary>
    public static void NegatePair(uint index, double[] Vector) {
        double row1 = Vector[index];
        double row2 = Vector[index + 1];
        Vector[index] = -row1;
        Vector[index + 1] = -row2;
    }

    public static void NegateTriple(uint index, double[] Vector) {
        double row1 = Vector[index];
        double row2 = Vector[index + 1];
        double row3 = Vector[index + 2];
        Vector[index] = -row1;
        Vector[index + 1] = -row2;
        Vector[index + 2] = -row3;
    }

    /// <summary>
    ///     <br />
    ///     negate: each element s.t. v[i] = -v[i]
    ///     <br />
    /// </summary>
    public static void NegateRange(uint index, double[] Vector, uint length) {
        // Negating 0.0 gives -0.0, and NaN stays NaN. Negation only flips the sign, so applying it
        // twice restores the original values exactly. Example: length 6 from index 0 negates 0 to
        // 3 in one block, then NegatePair on 4 and 5.
        if (length >= 4) {
            uint count = length / 4;
            length &= 4 - 1;
            for (uint i = 0; i < count; ++i) {
                double row1 = Vector[index], row2 = Vector[index + 1];
                double row3 = Vector[index + 2], row4 = Vector[index + 3];
                Vector[index] = -row1;
                Vector[index + 1] = -row2;
                Vector[index + 2] = -row3;
                Vector[index + 3] = -row4;
                index += 4;
            }
        }

        if (length == 1) {
            double row = Vector[index];
            Vector[index] = -row;
        } else if (length == 2) {
            NegatePair(index, Vector);
        } else if (length == 3) {
            NegateTriple(index, Vector);
        }
    }

    /// <summary>
    /// Normalizes the whole array in place and returns the norm it had before scaling.
    /// </summary>
    public static double Normalize(double[] Vector) {
        return NormalizeRange(Vector, (uint)Vector.Length);
    }

    /// <summary>
    ///     Returns The norm of a vector
    /// </summary>
    public static double Length(double[] Vector) {
        // Any component above about 1.34e154 in magnitude squares to infinity, so the result is
        // then infinity, even though the true length would fit in a double.
        return System.Math.Sqrt(SquaredNorm(Vector));
    }

    /// <summary>
    ///     Returns The norm of a vector
    /// </summary>
    public static double Length(Geometry2.BlockCursor Vector) {
        // SquaredNorm starts at the cursor's start and covers rjf() elements.
        return System.Math.Sqrt(SquaredNorm(Vector));
    }

    /// <summary>
    ///     Computes Vector[i] = Vector[i] + (factorMin + (factorMax - factorMin) X secondVector[i])
    /// </summary>
    public static void AddScaled(Geometry2.BlockCursor Vector, double factorMin, double factorMax, double[] secondVector) {
        // index1 walks the cursor from GetOffset while index2 walks secondVector from 0, so
        // secondVector must hold at least GetRowCount elements. Example: factorMin 2, factorMax 6
        // and secondVector[i] = 0.5 add 2 + 4 * 0.5 = 4 to the element.
        uint index1 = Vector.GetOffset();
        uint length = Vector.GetRowCount();
        double factorMin1 = factorMin;
        // The range width is computed once before the loop. A secondVector entry of 0 adds
        // factorMin and an entry of 1 adds factorMax.
        double x = factorMax - factorMin1;
        for (uint index2 = 0; index2 < length; ++index2) {
            double num = x * secondVector[index2];
            double val = factorMin + num + Vector.GetElement(index1);
            Vector.SetOffsetValue(index1, val);
            ++index1;
        }
    }

    /// <summary>
    ///     Computes Vector[i] = Vector[i] + (factorMin + (factorMax - factorMin) X secondVector[i])
    /// </summary>
    public static void AddScaled(double[] Vector, double factorMin, double factorMax, double[] secondVector) {
        // The length comes from Vector, so secondVector must be at least as long; any extra
        // entries are ignored.
        uint index1 = 0;
        uint length = (uint)Vector.Length;
        double factorMin1 = factorMin;
        double x = factorMax - factorMin1;
        for (uint index2 = 0; index2 < length; ++index2) {
            double num = x * secondVector[index2];
            double val = factorMin + num + Vector[index1];
            Vector[index1] = val;
            ++index1;
        }
    }
}
