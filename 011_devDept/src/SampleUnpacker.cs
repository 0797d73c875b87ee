/*
 * Reads little-endian words of type T0 from a byte block, pulls fixed-width bit fields out of
 * them, and hands each field to Source through udn, after adding an offset and, optionally, scale
 * values. It also defines a wire graphics leaf holding a point, a weight and an interval. It
 * defines a processor that checks arguments for a banded matrix routine, scales the matrix into a
 * safe norm range, runs reduction and a solver, and then rescales the results. In SampleUnpacker
 * the constructor fixes the field width and mask, TransformBlock decodes the words and caps the
 * sample count, and UnpackSamples walks the bits. FilterBankProcessor either receives its
 * collaborators or builds one wired set that shares a single StringMatcher, Context and ErrorLog.
 */
#pragma warning disable  12,85,108,109,162,164,168,184,219,252,253,414,419,420,429,436,438,458,464,467,472,612,618,626,660,661,693,728,1058,1109,1522,1591,1634,1635,1685,1690,1691,1692,1712,1720,1723,1728
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using System.Runtime.Versioning;

/// <summary>
/// T0 must be byte, ushort, uint or ulong for decoding to yield values; any other struct throws
/// NotSupportedException as soon as a sample is unpacked.
/// </summary>
internal sealed class SampleUnpacker<T0> : BlockTransform where T0 : struct
{
    /// <summary>
    /// Selects the udn overload that also receives ScaleFactor and ScaleBias.
    /// </summary>
    protected bool HasRange;
    /// <summary>
    /// Added to each extracted field for byte, ushort and uint words, and also passed to FloorLog2
    /// when the width is derived.
    /// </summary>
    protected long MinValue;
    /// <summary>
    /// Added to each extracted field for ulong words, in place of MinValue; also passed to
    /// FloorLog2.
    /// </summary>
    protected long SignedOffset;
    protected double ScaleFactor;
    protected double ScaleBias;
    protected uint BitsPerSample;
    protected object SampleMask;
    /// <summary>
    /// Static, so one value is shared by every SampleUnpacker with the same T0, and each
    /// construction overwrites it. TransformBlock reads it to size its word array.
    /// </summary>
    protected static string SampleTypeName;
    /// <summary>
    /// The base receives GetTypeSize(sampleTypeName) as its element size, so an unrecognised name
    /// falls back to the byte size of T0.
    /// </summary>
    public SampleUnpacker(bool hasRange, uint stride, BufferAttribute buffer, long minValue, long signedOffset, double scaleFactor, double scaleBias, ulong limit, string sampleTypeName = "") : base(stride, buffer, SampleUnpacker<T0>.GetTypeSize(sampleTypeName), limit)
    {
        HasRange = hasRange;
        MinValue = minValue;
        SignedOffset = signedOffset;
        ScaleFactor = scaleFactor;
        ScaleBias = scaleBias;
        SampleUnpacker<T0>.SampleTypeName = sampleTypeName;
        ArchiveReader reader = buffer.Data.udh();
        // Field width in bits. It sets the mask, how many samples fit in a block, and how far
        // bitOffset moves per sample.
        BitsPerSample = reader.FloorLog2(MinValue, SignedOffset);
        // C# masks a ulong shift count to six bits, so 1ul << 64 would be 1 and give a zero mask;
        // the 64-bit case is spelled out. For a width of 5 the mask is (1 << 5) - 1 = 31. The mask
        // is boxed as ulong and later converted to the word type, which throws OverflowException
        // if it does not fit, such as 9 bits with byte words.
        SampleMask = (BitsPerSample == 64u ? (object)ulong.MaxValue : (object)((1ul << (int)BitsPerSample) - 1ul));
    }
    /// <summary>
    /// Bit width of T0: 8 for byte, 16 for ushort, 32 for uint and 64 for ulong. It decides when a
    /// field crosses into the next word.
    /// </summary>
    protected static readonly ulong SampleBits = (ulong)System.Runtime.CompilerServices.Unsafe.SizeOf<T0>() * 8ul;
    /// <summary>
    ///     Retrieves the size in bytes of the primitive type named by <paramref name="typeName"/>.
    /// </summary>
    /// <returns>The size in bytes, or the size of T0 when the type is not recognized.</returns>
    private static uint GetTypeSize(string typeName)
    {
        // The name is compared in order against four resource strings, and the first match wins.
        if (typeName == StringResources.GetString(922957945))
        {
            return 1u;
        }
        if (typeName == StringResources.GetString(922957933))
        {
            return 2u;
        }
        if (typeName == StringResources.GetString(922957920))
        {
            return 4u;
        }
        if (typeName == StringResources.GetString(922957907))
        {
            return 8u;
        }
        // Fallback is SampleBits / 8, the byte size of T0.
        return (uint)(SampleBits / 8ul);
    }
    public override ulong TransformBlock(byte[] data, ulong offsetStart, ulong offsetEnd)
    {
        // available is Source.udc() minus Source.udj(), one of the bounds on how many samples this
        // call may emit.
        ulong available = Source.udc() - Source.udj();
        ulong span = offsetEnd - offsetStart;
        // A zero span or zero width gives zero instead of a division by zero. A 40-bit span with
        // 5-bit fields gives 8; a 42-bit span also gives 8, and the 2 leftover bits are not used.
        ulong fitting = (ulong)((span != 0ul && BitsPerSample != 0u) ? (long)(span / BitsPerSample) : 0L);
        ulong count = System.Math.Min(available, fitting);
        // Caps the count so Total never passes Limit. With Limit 100 and Total 97, at most 3
        // samples are produced.
        if (count > Limit - Total)
        {
            count = Limit - Total;
        }
        // One slot per packed word of T0. A trailing partial word gives a size that does not
        // match the bytes read below.
        T0[] samples = new T0[data.Length / (long)SampleUnpacker<T0>.GetTypeSize(SampleUnpacker<T0>.SampleTypeName)];
        int index = 0;
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
        using (System.IO.BinaryReader reader = new System.IO.BinaryReader(stream))
        {
            // BinaryReader reads little-endian, so the earliest bits of each word sit in its low
            // bits, which the right shifts in UnpackSamples rely on. For an unsupported T0 the
            // loop stops at once and samples stays all zero.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                object value;
                if (typeof(T0) == typeof(ushort))
                {
                    value = reader.ReadUInt16();
                }
                else if (typeof(T0) == typeof(byte))
                {
                    value = reader.ReadByte();
                }
                else if (typeof(T0) == typeof(uint))
                {
                    value = reader.ReadUInt32();
                }
                else if (typeof(T0) == typeof(ulong))
                {
                    value = reader.ReadUInt64();
                }
                else
                {
                    break;
                }
                // Unboxing back to T0 succeeds because each branch read exactly the type that T0
                // names.
                samples[index] = (T0)value;
                index = index + 1;
            }
        }
        int sampleIndex = 0;
        // offsetStart is taken as the bit position inside samples[0] where the first field begins.
        ulong bitOffset = offsetStart;
        UnpackSamples(samples, ref sampleIndex, ref bitOffset, ref count);
        // Total grows by the samples actually emitted, and the caller gets back the bits they
        // occupied: 8 samples of 5 bits returns 40.
        Total = Total + count;
        return count * BitsPerSample;
    }
    /// <summary>
    /// Extracts count consecutive fields of BitsPerSample bits, starting at bit bitOffset of
    /// samples[index]. index and bitOffset are by-ref cursors that end just after the last field.
    /// The four branches differ only in word width and, for ulong, in the base that is added.
    /// </summary>
    private void UnpackSamples(T0[] samples, ref int index, ref ulong bitOffset, ref ulong count)
    {
        {
            byte byteValue;
            ushort shortValue;
            uint intValue;
            ulong longValue;
            int i = 0;
            // The loop runs (int)count times; count itself is not changed here.
            for (; i < (int)count; i++)
            {
                byte byteWord;
                ushort shortWord;
                uint intWord;
                ulong longWord;
                long byteSample, shortSample, intSample, longSample;
                if (typeof(T0) == typeof(byte))
                {
                    byteWord = (byte)(object)samples[index];
                    byteValue = 0;
                    // At offset zero the whole word is taken, and the mask below trims it to the
                    // field width.
                    if (bitOffset == 0ul)
                    {
                        byteValue = byteWord;
                    }
                    else
                    {
                        // The field lies wholly in the current word, so a right shift brings it to
                        // bit 0.
                        if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                        {
                            byteValue = (byte)(byteWord >> (int)bitOffset);
                        }
                        else
                        {
                            // The field straddles two words: this word's high bits become the low
                            // part, and the next word's low bits are shifted above them. With
                            // bitOffset 6 and width 5, this is word >> 6 (2 bits) OR next << 2,
                            // masked to 5 bits. It reads samples[index + 1], so that word must
                            // exist.
                            byte nextByte = (byte)(object)samples[index + 1];
                            int byteShift = (int)bitOffset;
                            int byteRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                            byteValue = (byte)((nextByte << byteRest) | (byteWord >> byteShift));
                        }
                    }
                    // Masking drops every bit above the field, including any pulled in from the
                    // next word.
                    byteValue = (byte)(byteValue & System.Convert.ToByte(SampleMask));
                    // The stored field plus MinValue gives the sample; a field of 7 with MinValue
                    // -3 yields 4.
                    byteSample = MinValue + byteValue;
                    if (HasRange)
                    {
                        Source.udn(byteSample, ScaleFactor, ScaleBias);
                    }
                    else
                    {
                        Source.udn(byteSample);
                    }
                    // Moves the cursor on. Reaching the word width subtracts one word and advances
                    // index: in the example, 6 + 5 = 11 becomes offset 3 in the next word. Only
                    // one word is subtracted, which holds while BitsPerSample is at most 8 here.
                    bitOffset = bitOffset + BitsPerSample;
                    if (bitOffset >= 8ul)
                    {
                        bitOffset = bitOffset - 8ul;
                        index = index + 1;
                    }
                }
                else
                {
                    // Same steps as the byte branch, for 16-bit words.
                    if (typeof(T0) == typeof(ushort))
                    {
                        shortWord = (ushort)(object)samples[index];
                        shortValue = 0;
                        if (bitOffset == 0ul)
                        {
                            shortValue = shortWord;
                        }
                        else
                        {
                            if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                            {
                                shortValue = (ushort)(shortWord >> (int)bitOffset);
                            }
                            else
                            {
                                ushort nextShort = (ushort)(object)samples[index + 1];
                                int shortShift = (int)bitOffset;
                                int shortRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                                shortValue = (ushort)((nextShort << shortRest) | (shortWord >> shortShift));
                            }
                        }
                        shortValue = (ushort)(shortValue & System.Convert.ToUInt16(SampleMask));
                        shortSample = MinValue + shortValue;
                        if (HasRange)
                        {
                            Source.udn(shortSample, ScaleFactor, ScaleBias);
                        }
                        else
                        {
                            Source.udn(shortSample);
                        }
                        bitOffset = bitOffset + BitsPerSample;
                        if (bitOffset >= 16ul)
                        {
                            bitOffset = bitOffset - 16ul;
                            index = index + 1;
                        }
                    }
                    else
                    {
                        // Same steps, for 32-bit words.
                        if (typeof(T0) == typeof(uint))
                        {
                            intWord = (uint)(object)samples[index];
                            intValue = 0u;
                            if (bitOffset == 0ul)
                            {
                                intValue = intWord;
                            }
                            else
                            {
                                if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                                {
                                    intValue = intWord >> (int)bitOffset;
                                }
                                else
                                {
                                    uint nextInt = (uint)(object)samples[index + 1];
                                    int intShift = (int)bitOffset;
                                    int intRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                                    intValue = (uint)((nextInt << intRest) | (intWord >> intShift));
                                }
                            }
                            intValue &= System.Convert.ToUInt32(SampleMask);
                            intSample = MinValue + intValue;
                            if (HasRange)
                            {
                                Source.udn(intSample, ScaleFactor, ScaleBias);
                            }
                            else
                            {
                                Source.udn(intSample);
                            }
                            bitOffset = bitOffset + BitsPerSample;
                            if (bitOffset >= 32ul)
                            {
                                bitOffset = bitOffset - 32ul;
                                index = index + 1;
                            }
                        }
                        else
                        {
                            // Same steps, for 64-bit words.
                            if (typeof(T0) == typeof(ulong))
                            {
                                longWord = (ulong)(object)samples[index];
                                longValue = 0ul;
                                if (bitOffset == 0ul)
                                {
                                    longValue = longWord;
                                }
                                else
                                {
                                    if (bitOffset + BitsPerSample <= SampleUnpacker<T0>.SampleBits)
                                    {
                                        longValue = longWord >> (int)bitOffset;
                                    }
                                    else
                                    {
                                        ulong nextLong = (ulong)(object)samples[index + 1];
                                        int longShift = (int)bitOffset;
                                        int longRest = (int)(SampleUnpacker<T0>.SampleBits - bitOffset);
                                        longValue = (ulong)((nextLong << longRest) | (longWord >> longShift));
                                    }
                                }
                                longValue &= System.Convert.ToUInt64(SampleMask);
                                // The base here is SignedOffset, and the (long) cast turns a field
                                // above long.MaxValue into a negative number before the addition.
                                longSample = SignedOffset + (long)longValue;
                                if (HasRange)
                                {
                                    Source.udn(longSample, ScaleFactor, ScaleBias);
                                }
                                else
                                {
                                    Source.udn(longSample);
                                }
                                bitOffset = bitOffset + BitsPerSample;
                                if (bitOffset >= 64ul)
                                {
                                    bitOffset = bitOffset - 64ul;
                                    index = index + 1;
                                }
                            }
                            else
                            {
                                // Reached for any T0 other than the four word types, on the first
                                // sample requested.
                                throw new System.NotSupportedException(StringResources.GetString(922957894) + typeof(T0));
                            }
                        }
                    }
                }
            }
        }
    }
}
/// <summary>
/// Wire graphics leaf that adds a 2D position, a weight and an interval built from start and end to
/// what GfxLeafBase keeps from the attributes, leaf and index.
/// </summary>
internal sealed class IntervalWireLeaf : GfxLeafBase
{
    public devDept.Geometry.Point2D Position;
    public double Weight;
    public devDept.Geometry.Interval Range;
    internal IntervalWireLeaf(devDept.Geometry.Point2D position, double weight, double start, double end, devDept.Eyeshot.Environment.GfxAttributesWire attributes, devDept.Eyeshot.AssemblyLeaf leaf, int index) : base(attributes, leaf, index)
    {
        Position = position;
        Weight = weight;
        Range = new devDept.Geometry.Interval(start, end);
    }
}
/// <summary>
/// Drives the collaborators held in its fields to check, scale, reduce and solve a banded matrix
/// problem through ApplyFilterBank.
/// </summary>
internal sealed class FilterBankProcessor
{
    private StringMatcher stringMatcher;
    private AdapterFactory adapterFactory;
    private Mapper mapper;
    private Initializer initializer;
    private Assembler assembler;
    private MatrixColumnScaler columnScaler;
    private Reducer reducer;
    private Filter filter;
    private ErrorLog errorLog;
    /// <summary>
    /// Takes every collaborator from the caller, so they can be shared with other code or replaced.
    /// </summary>
    public FilterBankProcessor(StringMatcher stringMatcher, AdapterFactory adapterFactory, Mapper mapper, Initializer initializer, Assembler assembler, MatrixColumnScaler columnScaler, Reducer reducer, Filter filter, ErrorLog errorLog)
    {
        this.stringMatcher = stringMatcher;
        this.adapterFactory = adapterFactory;
        this.mapper = mapper;
        this.initializer = initializer;
        this.assembler = assembler;
        this.columnScaler = columnScaler;
        this.reducer = reducer;
        this.filter = filter;
        this.errorLog = errorLog;
    }
    /// <summary>
    /// Builds a full set itself. One StringMatcher, SumOfSquaresHelper, ErrorLog and AdapterFactory
    /// are handed to several collaborators, and one Context feeds MachineParameters, ArrayReader,
    /// LevelEstimator and the Pipeline behind the factory.
    /// </summary>
    public FilterBankProcessor()
    {
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        ErrorLog log;
        AdapterFactory factory;
        Initializer init;
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        log = new ErrorLog();
        MagnitudeCalculator magnitude;
        Counter counter;
        SignalRotator rotator;
        AuxiliaryRoutines auxiliary;
        Aggregator aggregator;
        Normalizer normalizer;
        Buffer2 buffer = new Buffer2();
        RotationApplier rotationApplier = new RotationApplier();
        Collector collector = new Collector();
        BoundsChecker boundsChecker = new BoundsChecker();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        magnitude = new MagnitudeCalculator();
        counter = new Counter();
        SymmetricRotationSolver symmetricSolver = new SymmetricRotationSolver();
        VectorSwapper swapper = new VectorSwapper();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        factory = new AdapterFactory(matcher, pipeline);
        Mapper newMapper = new Mapper(sumOfSquares, matcher);
        init = new Initializer(matcher, factory, log);
        rotator = new SignalRotator(factory);
        auxiliary = new AuxiliaryRoutines(matcher);
        Assembler newAssembler = new Assembler(buffer, rotationApplier, rotator, collector, auxiliary, boundsChecker, log, matcher);
        aggregator = new Aggregator(matcher, sumOfSquares);
        SolverHelper solverHelper = new SolverHelper(matcher, log);
        normalizer = new Normalizer(matcher, log);
        // Reducer receives the most dependencies, including the same SignalRotator, Initializer,
        // AuxiliaryRoutines and Normalizer instances that are given to the other collaborators.
        Reducer newReducer = new Reducer(matcher, factory, aggregator, magnitude, counter, symmetricSolver, rotator, init, auxiliary, solverHelper, normalizer, swapper, log);
        Filter newFilter = new Filter(factory, aggregator, magnitude, counter, init, normalizer, log);
        stringMatcher = matcher;
        adapterFactory = factory;
        mapper = newMapper;
        initializer = init;
        assembler = newAssembler;
        columnScaler = scaler;
        reducer = newReducer;
        filter = newFilter;
        errorLog = log;
    }
    /// <summary>
    /// Arrays are addressed with one-based positions through the *Base values. info ends as 0 on
    /// success, a negative code for a rejected argument, or whatever the final solver call writes.
    /// </summary>
    public void ApplyFilterBank(string job, string mode, int n, int bandwidth, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] result, int resultOffset, ref double[] vectors, int vectorsOffset, int vectorsStride, ref double[] work, int workOffset, ref int info)
    {
        double norm;
        bool wantVectors;
        int workIndex, scaled;
        double scaleFactor;
        int workBase;
        bool isUpper = false;
        wantVectors = false;
        int limit, vectorIndex;
        double maxNorm, minNorm, smallNum, precision;
        int matrixBase, resultBase, vectorsBase;
        int subInfo = 0;
        limit = 0;
        workIndex = 0;
        vectorIndex = 0;
        scaled = 0;
        norm = 0;
        precision = 0;
        maxNorm = 0;
        minNorm = 0;
        scaleFactor = 0;
        smallNum = 0;
        // These bases turn one-based positions into flat indices. Element (i, j) of matrix is
        // matrix[i + j * leadingDim + matrixBase], which equals matrix[matrixOffset + (i - 1) + (j
        // - 1) * leadingDim], so storage is column-major. resultBase and workBase do the same for
        // one-dimensional arrays.
        matrixBase = -1 - leadingDim + matrixOffset;
        resultBase = -1 + resultOffset;
        vectorsBase = -1 - vectorsStride + vectorsOffset;
        workBase = -1 + workOffset;
        // Only the first character of job and mode is compared; Substring throws
        // ArgumentOutOfRangeException for a zero-length string.
        job = job.Substring(0, 1);
        mode = mode.Substring(0, 1);
        wantVectors = stringMatcher.ulv(job, StringResources.GetString(923160813));
        isUpper = stringMatcher.ulv(mode, StringResources.GetString(923160904));
        // Mark solution as valid. In case of failure this is set to a negative value
        info = 0;
        // Report anything strange
        if (!wantVectors && !stringMatcher.ulv(job, StringResources.GetString(923160896)))
        {
            info = -1;
        }
        else if (!isUpper && !stringMatcher.ulv(mode, StringResources.GetString(923160912)))
        {
            info = -2;
        }
        else if (n < 0)
        {
            info = -3;
        }
        else if (bandwidth < 0)
        {
            info = -4;
        }
        else if (leadingDim < bandwidth + 1)
        {
            // leadingDim must be at least bandwidth + 1; a bandwidth of 2 needs a leadingDim of 3
            // or more.
            info = -6;
        }
        else if (vectorsStride < 1 || (wantVectors && vectorsStride < n))
        {
            info = -9;
        }
        if (info != 0)
        {
            // The log receives the positive code, so a negative n is reported as 3.
            errorLog.ReportIllegalValue(StringResources.GetString(923158980), -info);
            return;
        }
        // Check for no work to do
        if (n == 0)
        {
            return;
        }
        // Check if the solution is trivial
        if (n == 1)
        {
            // With a single unknown no solver runs. The result is copied from column 1, row 1
            // (matrix[matrixOffset]) when isUpper is set, and otherwise from row bandwidth + 1
            // (matrix[matrixOffset + bandwidth]). A wanted vector is the single entry 1.
            if (isUpper)
            {
                result[1 + resultBase] = matrix[1 + leadingDim + matrixBase];
            }
            else
            {
                result[1 + resultBase] = matrix[bandwidth + 1 + leadingDim + matrixBase];
            }
            if (wantVectors)
            {
                vectors[1 + vectorsStride + vectorsBase] = 1;
            }
            return;
        }
        double safeMin = adapterFactory.GetParameter(StringResources.GetString(923160784));
        precision = adapterFactory.GetParameter(StringResources.GetString(923159813));
        // smallNum and bigNum bound the working range, and their square roots, minNorm and
        // maxNorm, are the target interval for the matrix norm.
        smallNum = safeMin / precision;
        double bigNum = 1 / smallNum;
        minNorm = System.Math.Sqrt(smallNum);
        maxNorm = System.Math.Sqrt(bigNum);
        norm = mapper.ComputeNorm(StringResources.GetString(923160843), mode, n, bandwidth, matrix, matrixOffset, leadingDim, ref work, workOffset);
        scaled = 0;
        // A norm outside [minNorm, maxNorm] is moved to the nearer bound with scaleFactor = bound
        // / norm. A zero norm is never scaled because of the norm > 0 test.
        if (norm > 0 && norm < minNorm)
        {
            scaled = 1;
            scaleFactor = minNorm / norm;
        }
        else if (norm > maxNorm)
        {
            scaled = 1;
            scaleFactor = maxNorm / norm;
        }
        if (scaled == 1)
        {
            // The matrix is scaled in place, and the resource string passed depends on isUpper.
            if (isUpper)
            {
                initializer.Scale(StringResources.GetString(923160805), bandwidth, bandwidth, 1d, scaleFactor, n, n, ref matrix, matrixOffset, leadingDim, ref info);
            }
            else
            {
                initializer.Scale(StringResources.GetString(923160234), bandwidth, bandwidth, 1d, scaleFactor, n, n, ref matrix, matrixOffset, leadingDim, ref info);
            }
        }
        // work is split into two sections: one starting at workOffset, and one n entries later at
        // workOffset + n. psy receives both, as does ikg.
        workIndex = 1;
        vectorIndex = workIndex + n;
        assembler.psy(job, mode, n, bandwidth, ref matrix, matrixOffset, leadingDim, ref result, resultOffset, ref work, workIndex + workBase, ref vectors, vectorsOffset, vectorsStride, ref work, vectorIndex + workBase, ref subInfo);
        // Without vectors, only the first work section goes to ComputeEigenvalues. With vectors,
        // ikg also receives vectors and the second section.
        if (!wantVectors)
        {
            filter.ComputeEigenvalues(n, ref result, resultOffset, ref work, workIndex + workBase, ref info);
        }
        else
        {
            reducer.ikg(job, n, ref result, resultOffset, ref work, workIndex + workBase, ref vectors, vectorsOffset, vectorsStride, ref work, vectorIndex + workBase, ref info);
        }
        // Undo the scaling applied above
        if (scaled == 1)
        {
            // limit is n on success and info - 1 otherwise, so info 4 gives 3. Multiplying by 1 /
            // scaleFactor reverses the scaling applied to the matrix earlier.
            if (info == 0)
            {
                limit = n;
            }
            else
            {
                limit = info - 1;
            }
            columnScaler.ScaleColumns(limit, 1 / scaleFactor, ref result, resultOffset, 1);
        }
    }
}
#pragma warning restore  12,85,108,109,162,164,168,184,219,252,253,414,419,420,429,436,438,458,464,467,472,612,618,626,660,661,693,728,1058,1109,1522,1591,1634,1635,1685,1690,1691,1692,1712,1720,1723,1728
