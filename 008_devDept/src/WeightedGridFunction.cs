using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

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
