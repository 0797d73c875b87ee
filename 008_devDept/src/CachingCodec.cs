using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

internal sealed class CachingCodec : ChannelMapperBase
{
    private readonly ComponentTypes transferFunction;

    private readonly ChannelMapperBase inputSelection;

    private readonly RangeSourceBase selectedInputRange;

    private readonly System.Collections.Concurrent.ConcurrentDictionary<double, IColorSource> valuesMap = new System.Collections.Concurrent.ConcurrentDictionary<double, IColorSource>();

    public CachingCodec(ComponentTypes transferFunction, ChannelMapperBase inputSelection, RangeSourceBase selectedInputRange) : base(ColorSpaceKind.Separation)
    {
        this.transferFunction = transferFunction;
        this.inputSelection = inputSelection;
        this.selectedInputRange = selectedInputRange;
    }

    public override int ChannelCount()
    {
        return 1;
    }

    /// <summary>
    /// The result comes from the inner colour space's channel count, not from this one.
    /// </summary>
    internal override int MaxValue()
    {
        return this.GetInnerCodec().ChannelCount();
    }

    public ComponentTypes GetSettings()
    {
        return this.transferFunction;
    }

    public ChannelMapperBase GetInnerCodec()
    {
        return this.inputSelection;
    }

    public RangeSourceBase GetTransform()
    {
        return this.selectedInputRange;
    }

    internal override double[] Decode(params double[] inputs)
    {
        var r = this.GetTransform().Apply(new double[] { inputs[0] });

        return this.GetInnerCodec().Decode(r);
    }

    public override IColorSource Encode(params double[] inputs)
    {
        // Exactly one tint component is accepted.
        if (inputs == null || inputs.Length != this.ChannelCount())
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984696363), (object)this.ChannelCount(), (object)inputs.Length), ResourceStrings.GetString(984701189));

        // One entry is cached per distinct tint value, and the cache is never trimmed. Under
        // contention the factory may run more than once for a value, but only one result is kept.
        return this.valuesMap.GetOrAdd(inputs[0], (Func<double, IColorSource>)(d =>
        {
            var r = this.GetTransform().Apply(new double[] { d });

            return this.GetInnerCodec().Encode(r);
        }));
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> bytes)
    {
        var d = new Dictionary<int, double[]>();
        var r = new List<byte>();

        for (int i = 0; i < bytes.Count; i++)
        {
            // Each byte is one pixel's tint, scaled to 0..1. For example, 255
            // gives 1.0 and 51 gives 0.2.
            byte srcByte1 = bytes[i];

            // Each distinct byte value is decoded once per call. The output holds one
            // inner-channel tuple per tint sampled.
            if (!d.TryGetValue((int)srcByte1, out var scaled))
            {
                scaled = this.Decode((double)srcByte1 / (double)byte.MaxValue);
                d[(int)srcByte1] = scaled;
            }

            for (int j = 0; j < scaled.Length; ++j)
                r.Add(ChannelMapperBase.ToByte(scaled[j]));
        }

        return r;
    }

    public override IColorSource GetInitialColor()
    {
        return this.Encode(1.0);
    }
}
