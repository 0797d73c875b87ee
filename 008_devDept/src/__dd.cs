using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal static class PathDataParser
{
    /// <summary>
    /// Reads an offset table at position scanner, then the trailer after it. With controller true,
    /// malformed lines are skipped and a trailer that is not next is searched for; otherwise both
    /// cases throw ReaderException.
    /// </summary>
    public static StreamCursor ParsePath(IClockSource parser, long scanner, bool controller)
    {
        ExecutionContextBuilder graph;
        graph = new ExecutionContextBuilder();
        graph.SetStart(scanner);
        graph.SetScope(default(Scope));
        // Repositions only when the source is not already at scanner.
        if (parser.GetTicks() != scanner)
        {
            parser.SetTicks(scanner);
        }

        parser.IsSuccess();
        var keyword = parser.GetCurrent() as Identifier2;
        // A leading keyword is optional, but if present it must match or reading fails.
        if (keyword != null)
        {
            if (keyword.GetValue() == ResourceStrings.GetString(984655334))
            {
                parser.IsSuccess();
            }
            else
            {
                throw new ReaderException(string.Format(ResourceStrings.GetString(984659998), keyword));
            }
        }

        var value = parser.GetCurrent() as NumericObject;
        // With no number here there are no table lines, and the trailer is read at once.
        if (value != null)
        {
            TokenBuffer transaction;
            bool followsDelimiter;
            NumericObject width;
            if (!((IResultSource)parser).TryGetValue<NumericObject>(out width))
            {
                throw new ReaderException(string.Format(ResourceStrings.GetString(984660009), value, parser.GetCurrent()));
            }

            var bound = new RangeStamp(value.ToLong(), width.ToInt());
            transaction = new TokenBuffer();
            // CR (13) and LF (10) are registered as delimiters, and the loop closes a line at each
            // Sentinel2.
            parser.AddDelimiter(13, transaction);
            parser.AddDelimiter(10, transaction);
            followsDelimiter = false;
            var tokens = new List<Expression2>();
            int currentOperand = 0;
            while (parser.IsSuccess())
            {
                var current = parser.GetCurrent();
                if (current is Sentinel2)
                {
                    // followsDelimiter lets a run of delimiters, such as a CR LF pair or blank
                    // lines, close at most one line, so no empty line is processed.
                    if (followsDelimiter)
                    {
                        followsDelimiter = false;
                        currentOperand = ProcessEntryLine(tokens, graph, controller, currentOperand, ref bound);
                        tokens.Clear();
                    }
                }
                else if (!(current is Identifier2))
                {
                    var @operator = current as Identifier2;
                    bool isExec = @operator != null && (@operator.GetValue() == ResourceStrings.GetString(984692551) || @operator.GetValue() == ResourceStrings.GetString(984692503));
                    // The first token that is neither a number nor one of the two line keywords
                    // ends the table. The parser stays on that token, so ReadTrailer inspects it
                    // without advancing.
                    if (!(current is NumericObject) && !isExec)
                    {
                        break;
                    }

                    followsDelimiter = true;
                    tokens.Add(current);
                }
            }

            // A last line with no delimiter after it is still processed; its counter is no longer
            // needed.
            if (tokens.Count > 0)
            {
                ProcessEntryLine(tokens, graph, controller, currentOperand, ref bound);
            }

            parser.SetTarget(transaction);
        }

        graph.SetRoot(ReadTrailer(parser, controller));
        return graph.Build();
    }

    /// <summary>
    /// Handles one offset-table line and returns the entry counter for the next line. A line that
    /// arrives when the counter equals the subsection count is read as a new header (start, then
    /// count), and the counter resets to 0. After a header of 10 3, the next three entry lines land
    /// at 10, 11 and 12, and the fourth line is read as the next header.
    /// </summary>
    private static int ProcessEntryLine(List<Expression2> args, ExecutionContextBuilder graph, bool controller, int currentOperand, ref RangeStamp bound)
    {
        NumericObject width, height;
        if (currentOperand == bound.GetCount())
        {
            if (args[0] is NumericObject)
            {
                height = (NumericObject)args[0];
                if (args[1] is NumericObject)
                {
                    width = (NumericObject)args[1];
                    bound = new RangeStamp(height.ToLong(), width.ToInt());
                    return 0;
                }
            }

            throw new ReaderException(string.Format(ResourceStrings.GetString(984660207), args[0], args[1]));
        }

        // Entry lines need more than two tokens. With controller true, malformed lines are skipped
        // without advancing the counter; otherwise they throw.
        if (args.Count <= 2)
        {
            if (!controller)
            {
                throw new ReaderException(DescribeInvalidLine(args));
            }

            return currentOperand;
        }

        if (args[args.Count - 1] is Identifier2)
        {
            // This keyword advances the counter without adding an entry, so that index gets no
            // entry.
            if (((Identifier2)args[args.Count - 1]).GetValue() == ResourceStrings.GetString(984692551))
            {
                return currentOperand + 1;
            }
            else
            {
                if (((Identifier2)args[args.Count - 1]).GetValue() == ResourceStrings.GetString(984692503))
                {
                    if (args[0] is NumericObject)
                    {
                        height = (NumericObject)args[0];
                        if (args[1] is NumericObject)
                        {
                            width = (NumericObject)args[1];
                            // The index is the subsection start plus the counter. The first number
                            // is passed as the long value and the second as the int.
                            graph.AddEntry(bound.GetTicks() + currentOperand, width.ToInt(), height.ToLong());
                            return currentOperand + 1;
                        }
                    }
                }
                else
                {
                    if (!controller)
                    {
                        throw new ReaderException(DescribeInvalidLine(args));
                    }

                    return currentOperand;
                }
            }
        }
        else
        {
            if (!controller)
            {
                throw new ReaderException(DescribeInvalidLine(args));
            }

            return currentOperand;
        }

        return currentOperand;
    }

    /// <summary>
    /// Expects the parser to sit on the trailer keyword; TryGetValue then reads the dictionary
    /// after it.
    /// </summary>
    private static ValueDictionary ReadTrailer(IClockSource parser, bool controller)
    {
        if (parser.GetCurrent() is Identifier2 && ((Identifier2)parser.GetCurrent()).GetValue() == ResourceStrings.GetString(984660314))
        {
            ValueDictionary trailer;
            if (!((IResultSource)parser).TryGetValue<ValueDictionary>(out trailer))
            {
                throw new ReaderException(string.Format(ResourceStrings.GetString(984660296), parser.GetCurrent()));
            }

            return trailer;
        }
        else
        {
            if (controller)
            {
                // Scans forward token by token for the keyword. If that or the dictionary read
                // fails, it falls through to the same exception as the strict path.
                bool found = false;
                while (parser.IsSuccess())
                {
                    if (parser.GetCurrent() is Identifier2 && ((Identifier2)parser.GetCurrent()).GetValue() == ResourceStrings.GetString(984660314))
                    {
                        found = true;
                        break;
                    }
                }

                ValueDictionary trailer;

                if (found && ((IResultSource)parser).TryGetValue<ValueDictionary>(out trailer))
                {
                    return trailer;
                }
            }

            throw new ReaderException(ResourceStrings.GetString(984660285));
        }
    }

    private static string DescribeInvalidLine(List<Expression2> args)
    {
        return ResourceStrings.GetString(984660436) + string.Join(ResourceStrings.GetString(984722603), args.Select(arg => arg.ToString())) + ResourceStrings.GetString(984699122);
    }
}

internal static class PathDefaults
{
    public static readonly byte Precision = 8;
    public static readonly byte? FallbackTag = null;
    private static readonly bool enabled = true;
    private static readonly bool visible = true;
    private static readonly NamedHandler descriptor = new NamedHandler(ResourceStrings.GetString(984688240), new Action<ItemIndex>(ApplyRelativeCurve));
    public static bool IsEnabled()
    {
        return enabled;
    }

    public static bool IsVisible()
    {
        return visible;
    }

    public static NamedHandler GetDescriptor()
    {
        return descriptor;
    }

    /// <summary>
    /// Appends a curve whose points are each relative to the previous point, not all to the current
    /// point. From current point (10, 20) with operands 1 2 3 4 5 6, the points are (11, 22), (14,
    /// 26) and (19, 32), and (19, 32) becomes the current point.
    /// </summary>
    public static void ApplyRelativeCurve(ItemIndex engine)
    {
        // The six reads must keep this order: x1, y1, x2, y2, x3, y3.
        var x1 = engine.GetCurrentItem().GetX() + engine.GetPrimaryBuffer().ReadDouble();
        var y1 = engine.GetCurrentItem().GetY() + engine.GetPrimaryBuffer().ReadDouble();
        var x2 = x1 + engine.GetPrimaryBuffer().ReadDouble();
        var y2 = y1 + engine.GetPrimaryBuffer().ReadDouble();
        var x3 = x2 + engine.GetPrimaryBuffer().ReadDouble();
        var y3 = y2 + engine.GetPrimaryBuffer().ReadDouble();
        // Extends the last item, so at least one item must already exist.
        engine.GetItems()[engine.GetItems().Count - 1].CurveTo(x1, y1, x2, y2, x3, y3);
        engine.SetCurrentItem(new Point2D2(x3, y3));
        // Clears the operands so they do not carry into the next step.
        engine.GetPrimaryBuffer().Clear();
    }
}

internal sealed class RenderOptions2
{
    private ItemRecord2 owner;

    private int width;

    private int height;

    private int depth;

    private decimal scale;

    private int left;

    private int top;

    private string label;

    private int flags = 8720;

    public RenderOptions2()
    {
    }

    public ItemRecord2 GetOwner()
    {
        return owner;
    }

    public void SetOwner(ItemRecord2 value)
    {
        owner = value;
    }

    public int GetWidth()
    {
        return width;
    }

    public void SetWidth(int value)
    {
        width = value;
    }

    public int GetHeight()
    {
        return height;
    }

    public void SetHeight(int value)
    {
        height = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    public void SetDepth(int value)
    {
        depth = value;
    }

    public int GetFlags()
    {
        return flags;
    }

    public void SetFlags(int value)
    {
        flags = value;
    }

    public decimal GetScale()
    {
        return scale;
    }

    public void SetScale(decimal value)
    {
        scale = value;
    }

    public int GetLeft()
    {
        return left;
    }

    public void SetLeft(int value)
    {
        left = value;
    }

    public int GetTop()
    {
        return top;
    }

    public void SetTop(int value)
    {
        top = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }
}

internal sealed partial class StringItem : IValueProvider<string>, Expression2, System.IEquatable<Expression2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly StringItem.EncodingHint encoding;

    public StringItem(string value, StringItem.EncodingHint encodingHint = default(StringItem.EncodingHint))
    {
        // Null is rejected; an empty string is accepted.
        this.value = value ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984677383));
        encoding = encodingHint;
    }

    public string GetValue()
    {
        return value;
    }

    public StringItem.EncodingHint GetEncoding()
    {
        return encoding;
    }

    public byte[] GetBytes()
    {
        // The Unicode branch writes little-endian with no byte order mark. For BigEndianUnicode
        // the prefix 254 255 is the UTF-16 big-endian byte order mark, which
        // Encoding.BigEndianUnicode.GetBytes does not emit. "ab" becomes 6 bytes: the mark plus
        // two per character.
        var encodingHint = GetEncoding();
        if (encodingHint == StringItem.EncodingHint.Unicode)
        {
            return System.Text.Encoding.Unicode.GetBytes(GetValue());
        }

        if (encodingHint == StringItem.EncodingHint.BigEndianUnicode)
        {
            var str = System.Text.Encoding.BigEndianUnicode.GetBytes(GetValue());
            var encodedString = new byte[str.Length + 2];
            encodedString[0] = 254;
            encodedString[1] = 255;
            System.Array.Copy(str, 0, encodedString, 2, str.Length);
            return encodedString;
        }

        return ByteEncoder.GetBytes(GetValue());
    }

    /// <summary>
    /// Equal only when both the text (ordinal comparison) and the encoding hint match.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        if ((object)this == other)
        {
            return true;
        }

        return other is StringItem && GetEncoding().Equals(((StringItem)other).GetEncoding()) && GetValue().Equals(((StringItem)other).GetValue());
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984722778) + GetValue() + ResourceStrings.GetString(984722770);
    }
}

internal sealed class ParameterSet
{
    private readonly ValueDictionary dictionary;

    private readonly StyleSpec startStyle;

    private readonly StyleSpec endStyle;

    /// <summary>
    /// Both styles are read eagerly, so a malformed entry fails construction rather than first use.
    /// </summary>
    public ParameterSet(ValueDictionary dictionary, ComponentTypes collectionKeyName, ComponentTypes colorSpaceKeyName)
    {
        if (collectionKeyName == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984733510));
        }

        if (colorSpaceKeyName == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984733563));
        }

        this.dictionary = dictionary ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984733548));
        startStyle = ReadStyle(dictionary, collectionKeyName);
        endStyle = ReadStyle(dictionary, colorSpaceKeyName);
    }

    public StyleSpec GetStartStyle()
    {
        return startStyle;
    }

    public StyleSpec GetEndStyle()
    {
        return endStyle;
    }

    /// <summary>
    /// Re-read from the dictionary on every call; nothing is cached.
    /// </summary>
    public StyleSpec ResolveStyle(ComponentTypes summaryKeyName)
    {
        if (summaryKeyName == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.GetString(984733537));
        }

        return ReadStyle(dictionary, summaryKeyName);
    }

    private static StyleSpec ReadStyle(ValueDictionary parentDictionary, ComponentTypes dictionaryKeyName)
    {
        // NoneName gives the default style without touching the dictionary, so no entry is
        // required.
        if (dictionaryKeyName == ComponentTypes.NoneName)
        {
            return StyleSpec.CreateDefault();
        }

        ValueDictionary dictionary;
        if (!parentDictionary.TryGetEntryAs<ValueDictionary>(dictionaryKeyName, out dictionary))
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984733466), dictionaryKeyName, parentDictionary));
        }

        ComponentTypes typeValue;
        // The type entry is optional, but if present it must be one of the two style types.
        if (dictionary.TryGetEntryAs<ComponentTypes>(ComponentTypes.TypeKey, out typeValue) && typeValue != ComponentTypes.StyleType && typeValue != ComponentTypes.AlternateStyleType)
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984733633), typeValue, dictionaryKeyName, dictionary));
        }

        ComponentTypes directionValue;
        // A missing direction means DirectionDefault and a missing order means OrderNormal. Any
        // other value throws InvalidParameterException.
        var directionType = dictionary.TryGetEntryAs<ComponentTypes>(ComponentTypes.DirectionKey, out directionValue) ? directionValue : ComponentTypes.DirectionDefault;
        StyleSpec.DirectionMode direction;
        if (directionType == ComponentTypes.DirectionDefault)
        {
            direction = StyleSpec.DirectionMode.Default;
        }
        else if (directionType == ComponentTypes.DirectionForward)
        {
            direction = StyleSpec.DirectionMode.Forward;
        }
        else if (directionType == ComponentTypes.DirectionBackward)
        {
            direction = StyleSpec.DirectionMode.Backward;
        }
        else if (directionType == ComponentTypes.DirectionBoth)
        {
            direction = StyleSpec.DirectionMode.Both;
        }
        else
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984733570), directionValue, dictionary));
        }

        ComponentTypes orderValue;
        var orderType = dictionary.TryGetEntryAs<ComponentTypes>(ComponentTypes.OrderKey, out orderValue) ? orderValue : ComponentTypes.OrderNormal;
        StyleSpec.OrderMode order;
        if (orderType == ComponentTypes.OrderNormal)
        {
            order = StyleSpec.OrderMode.Normal;
        }
        else if (orderType == ComponentTypes.OrderReversed)
        {
            order = StyleSpec.OrderMode.Reversed;
        }
        else
        {
            throw new InvalidParameterException(string.Format(ResourceStrings.GetString(984688709), orderType, dictionary));
        }

        NumericObject value;
        // A missing count reads as 0.
        var cpts = dictionary.TryGetEntryAs<NumericObject>(ComponentTypes.CountKey, out value) ? value.ToInt() : 0;
        return new StyleSpec(direction, order, cpts);
    }
}

internal sealed class WeightedGridFunction : RangeSourceBase
{
    private int[][] samples;

    private readonly ReadOnlyCommandList controlPoints;

    private readonly int dimensionCount;

    private readonly int order;

    private readonly ReadOnlyCommandList lowerBounds;

    private readonly ReadOnlyCommandList upperBounds;

    /// <summary>
    /// bitsPerComponent is stored as the dimension count and componentCount as the order.
    /// GetSamples and Apply read GetDimensionCount as the bits per component.
    /// </summary>
    internal WeightedGridFunction(ValueDictionary dictionary, ReadOnlyCommandList synthesisParameters, ReadOnlyCommandList wrappingParameters, ReadOnlyCommandList coefficients, int bitsPerComponent, int componentCount, ReadOnlyCommandList lowerBoundaries, ReadOnlyCommandList upperBoundaries)
        : base(dictionary, synthesisParameters, wrappingParameters)
    {
        controlPoints = coefficients;
        dimensionCount = bitsPerComponent;
        order = componentCount;
        lowerBounds = lowerBoundaries;
        upperBounds = upperBoundaries;
    }

    internal WeightedGridFunction(ByteSequenceValue dictionary, ReadOnlyCommandList synthesisParameters, ReadOnlyCommandList wrappingParameters, ReadOnlyCommandList coefficients, int bitsPerComponent, int componentCount, ReadOnlyCommandList lowerBoundaries, ReadOnlyCommandList upperBoundaries)
        : base(dictionary, synthesisParameters, wrappingParameters)
    {
        controlPoints = coefficients;
        dimensionCount = bitsPerComponent;
        order = componentCount;
        lowerBounds = lowerBoundaries;
        upperBounds = upperBoundaries;
    }

    public override FunctionKind Build()
    {
        return default(FunctionKind);
    }

    public ReadOnlyCommandList GetControlPoints()
    {
        return controlPoints;
    }

    public int GetDimensionCount()
    {
        return dimensionCount;
    }

    public int GetOrder()
    {
        return order;
    }

    private ReadOnlyCommandList GetLowerBounds()
    {
        return lowerBounds;
    }

    private ReadOnlyCommandList GetUpperBounds()
    {
        return upperBounds;
    }

    /// <summary>
    /// Returns null when the array is absent or too short, so callers must check HasValue.
    /// </summary>
    public PointPair? LowerBoundAt(int index)
    {
        var array = GetLowerBounds();
        if (array != null && array.GetCount() >= index * 2 + 1)
        {
            return new PointPair(array.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()), index);
        }

        return null;
    }

    public PointPair? UpperBoundAt(int index)
    {
        var array = GetUpperBounds();
        if (array != null && array.GetCount() >= index * 2 + 1)
        {
            return new PointPair(array.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()), index);
        }

        return null;
    }

    private int[][] GetSamples()
    {
        // Built once on first use and cached, so later calls return the same arrays.
        if (samples == null)
        {
            int width = 1, i, j;
            var inputCount = SecondaryCount();
            var outputCount = PrimaryCount();
            var sizes = GetControlPoints();
            var bitsPerComponent = GetDimensionCount();
            var data = Profile().GetValue().ToArray();
            long availableBits = (long)data.Length * 8;
            long bitsPerSample = (long)outputCount * bitsPerComponent;
            if (outputCount < 0 || bitsPerComponent < 0)
            {
                throw new System.IO.IOException("Invalid sample table layout.");
            }

            // When a sample takes no bits every cell fits, so the bit count itself serves as the
            // ceiling.
            long maxSamples = bitsPerSample > 0 ? availableBits / bitsPerSample : availableBits;
            for (var k = 0; k < inputCount; k++)
            {
                var size = (sizes[k] as NumericObject).ToInt();
                // Comparing width with maxSamples / size before multiplying keeps the running
                // product from overflowing int and from outgrowing the data. 100 bytes give 800
                // bits, and 3 outputs of 8 bits need 24 bits per sample, so maxSamples is 33.
                // Sizes [4, 8] pass with width 32, while [4, 9] fail at the second size. Sizes of
                // zero or less are rejected too.
                if (size <= 0 || width > maxSamples / size)
                {
                    throw new System.IO.IOException("Sample table size exceeds the available sample data.");
                }

                width *= size;
            }

            samples = new int[width][];
            var bits = new BitArray(data);
            for (i = 0; i < width; i++)
            {
                samples[i] = new int[outputCount];
                for (j = 0; j < outputCount; j++)
                {
                    var value = 0L;
                    // Bits run from offset+bitsPerComponent-1 down to offset, so the lowest offset
                    // ends up least significant. BitArray numbers each byte's bits from the least
                    // significant. An 8-bit component therefore equals its byte, and with 4 bits
                    // the byte 0xB4 yields 4 for the first component and 11 for the second.
                    for (var k = bitsPerComponent - 1; k >= 0; k--)
                    {
                        value <<= 1;
                        value |= bits[i * outputCount * bitsPerComponent + j * bitsPerComponent + k] ? 1 : 0;
                    }

                    samples[i][j] = (int)value;
                }
            }
        }

        return samples;
    }

    public override double[] Apply(params double[] inputs)
    {
        // Indexed by input, so there must be at least one size per input.
        var sizes = GetControlPoints().GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
        var colorComponentBitDepth = GetDimensionCount();
        // Largest value a sample can hold, for example 255 for 8 bits or 15 for 4 bits. Outputs
        // are mapped from 0..decodeMask into the UpperBoundAt range.
        var decodeMask = Math.Pow(2, colorComponentBitDepth) - 1;
        int i;
        var inputLength = inputs.Length;
        var outputLength = PrimaryCount();
        var loBound = new int[inputLength];
        var upBound = new int[inputLength];
        // Works on a copy so the caller's array is never altered.
        inputs = inputs.ToArray();
        for (i = 0; i < inputLength; i++)
        {
            var inputRange = CreateSecondary(i);
            var encodeRange = LowerBoundAt(i);
            // Each input is clamped to its domain, mapped into the LowerBoundAt range, then
            // clamped to [0, size-1]. Floor and ceiling give the neighbouring grid indexes: 1.2
            // gives 1 and 2, while an exact 3.0 gives 3 and 3 and takes the no-interpolation path.
            inputs[i] = Clamp(inputs[i], inputRange.GetFirstValue(), inputRange.GetSecondValue());
            inputs[i] = Interpolate(inputs[i], inputRange.GetFirstValue(), inputRange.GetSecondValue(), encodeRange.Value.GetFirstValue(), encodeRange.Value.GetSecondValue());
            inputs[i] = Clamp(inputs[i], 0, sizes[i] - 1);
            loBound[i] = (int)Math.Floor(inputs[i]);
            upBound[i] = (int)Math.Ceiling(inputs[i]);
        }

        var interpolator = new GridInterpolator(inputs, loBound, upBound, outputLength, GetControlPoints(), GetSamples());
        var outputs = interpolator.Interpolate();
        for (i = 0; i < outputLength; i++)
        {
            var outputRange = CreatePrimary(i);
            var decodeRange = UpperBoundAt(i);
            // A missing range for an output is an error, not a default.
            if (!decodeRange.HasValue)
            {
                throw new System.IO.IOException(ResourceStrings.GetString(984698078));
            }

            outputs[i] = Interpolate(outputs[i], 0, decodeMask, decodeRange.Value.GetFirstValue(), decodeRange.Value.GetSecondValue());
            outputs[i] = Clamp(outputs[i], outputRange.GetFirstValue(), outputRange.GetSecondValue());
        }

        return outputs;
    }

    internal sealed class GridInterpolator
    {
        private readonly double[] inputs;

        private readonly int[] lowerSamples;

        private readonly int[] upperSamples;

        private readonly int inputCount;

        private readonly int outputCount;

        private readonly ReadOnlyCommandList sizes;

        private readonly int[][] samples;

        internal GridInterpolator(double[] inputValues, int[] lowerRecSamples, int[] upperRecSamples, int outputCount, ReadOnlyCommandList coefficients, int[][] outputs)
        {
            inputs = inputValues;
            lowerSamples = lowerRecSamples;
            upperSamples = upperRecSamples;
            inputCount = inputValues.Length;
            this.outputCount = outputCount;
            sizes = coefficients;
            samples = outputs;
        }

        internal double[] Interpolate()
        {
            return InterpolateFrom(new int[inputCount], 0);
        }

        /// <summary>
        /// Multilinear interpolation by recursion over the inputs. Each input whose lower and upper
        /// grid indexes differ splits into two branches, so n such inputs read up to 2^n samples.
        /// The indexes array can be shared because each level writes only its own slot before
        /// recursing, and deeper levels write only later slots.
        /// </summary>
        private double[] InterpolateFrom(int[] indexes, int currentVariate)
        {
            var outputs = new double[outputCount];
            if (currentVariate == inputs.Length - 1)
            {
                // An input sitting exactly on a grid line uses the sample directly, with no
                // interpolation over a zero-width span.
                if (lowerSamples[currentVariate] == upperSamples[currentVariate])
                {
                    indexes[currentVariate] = lowerSamples[currentVariate];
                    var interpolatedFromIndex = samples[GetSampleIndex(indexes)];
                    for (int j = 0; j < outputCount; j++)
                    {
                        outputs[j] = interpolatedFromIndex[j];
                    }

                    return outputs;
                }
                else
                {
                    indexes[currentVariate] = lowerSamples[currentVariate];
                    var lowerDerivedSamples = samples[GetSampleIndex(indexes)];
                    indexes[currentVariate] = upperSamples[currentVariate];
                    var lowerUpperDerivedSamples = samples[GetSampleIndex(indexes)];
                    for (int k = 0; k < outputCount; k++)
                    {
                        outputs[k] = RangeSourceBase.Interpolate(inputs[currentVariate], lowerSamples[currentVariate], upperSamples[currentVariate], lowerDerivedSamples[k], lowerUpperDerivedSamples[k]);
                    }

                    return outputs;
                }
            }
            else
            {
                if (lowerSamples[currentVariate] == upperSamples[currentVariate])
                {
                    indexes[currentVariate] = lowerSamples[currentVariate];
                    return InterpolateFrom(indexes, currentVariate + 1);
                }
                else
                {
                    indexes[currentVariate] = lowerSamples[currentVariate];
                    var lowerDerivedSamples = InterpolateFrom(indexes, currentVariate + 1);
                    indexes[currentVariate] = upperSamples[currentVariate];
                    var lowerUpperDerivedSamples = InterpolateFrom(indexes, currentVariate + 1);
                    for (int j = 0; j < outputCount; j++)
                    {
                        outputs[j] = RangeSourceBase.Interpolate(inputs[currentVariate], lowerSamples[currentVariate], upperSamples[currentVariate], lowerDerivedSamples[j], lowerUpperDerivedSamples[j]);
                    }

                    return outputs;
                }
            }
        }

        /// <summary>
        /// Flattens a grid position into a sample-table row with the first input varying fastest:
        /// index = i0 + i1*size0 + i2*size0*size1. With sizes [4, 8] and indexes [2, 5] the result
        /// is 2 + 5*4 = 22. indexes needs one entry per size.
        /// </summary>
        private int GetSampleIndex(int[] indexes)
        {
            var bounds = sizes.GetValue().OfType<NumericObject>().Select(x => x.ToDouble()).ToArray();
            int index = 0, factor = 1, variates = indexes.Length;
            // Starts from the stride of the last input, the product of every size but the last.
            // The divisions below are exact because each divisor is a factor of that product.
            for (var j = variates - 2; j >= 0; j--)
            {
                factor = (int)(factor * bounds[j]);
            }

            for (var i = variates - 1; i >= 0; i--)
            {
                index += factor * indexes[i];
                if (i - 1 >= 0)
                {
                    factor = (int)(factor / bounds[i - 1]);
                }
            }

            return index;
        }
    }
}

internal sealed class RgbColorOperator : ExportBase
{
    public const string Symbol = "rg";

    private readonly decimal red;

    private readonly decimal green;

    private readonly decimal blue;

    public RgbColorOperator(decimal red, decimal green, decimal blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
    }

    public string OperatorName()
    {
        return ResourceStrings.GetString(984699500);
    }

    public decimal Red()
    {
        return red;
    }

    public decimal Green()
    {
        return green;
    }

    public decimal Blue()
    {
        return blue;
    }

    /// <summary>
    /// Changes only the fill colour of the graphics state.
    /// </summary>
    public void Render(Visitor renderContext)
    {
        renderContext.GetGraphicsState().GetFillColor().SetRgb(Red(), Green(), Blue());
    }

    /// <summary>
    /// Writes red, green and blue in that order, each followed by WriteTrueByte, then the operator
    /// text and WriteFalseByte.
    /// </summary>
    public void Serialize(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, Red());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, Green());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, Blue());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699500), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984741761), Red(), Green(), Blue(), ResourceStrings.GetString(984699500));
    }
}
