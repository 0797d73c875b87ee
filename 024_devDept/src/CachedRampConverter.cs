using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// A one-component color space that maps its value through a domain mapper into an inner color space, caching the results.
/// </summary>
internal sealed class CachedRampConverter : BindingResult
{
    private readonly InternedString innerTransform;
    private readonly BindingResult innerMap;
    private readonly Brush3 interp1dx;
    /// <summary>
    /// Caches colours by input value; concurrent so several threads may call the colour factory at
    /// once.
    /// </summary>
    private readonly ConcurrentDictionary<double, IPointSource> RGBFromValues1D = new ConcurrentDictionary<double, IPointSource>();
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="innerTransform">Transform of the inner color space.</param>
    /// <param name="innerMap">Color space the mapped values are converted with.</param>
    /// <param name="interpolation1d">1d interpolation</param>
    public CachedRampConverter(InternedString innerTransform, BindingResult innerMap, Brush3 interpolation1d) : base(ColorSpaceKind.Separation)
    {
        this.innerTransform = innerTransform;
        this.innerMap = innerMap;
        this.interp1dx = interpolation1d;
    }

    public override int ChannelCount()
    {
        return 1;
    }

    internal override int Precision()
    {
        // Output width is that of the inner space, not this one-component input.
        return InnerMap().ChannelCount();
    }

    public InternedString InnerTransform()
    {
        return innerTransform;
    }

    public BindingResult InnerMap()
    {
        return innerMap;
    }

    public Brush3 DomainMapper()
    {
        return interp1dx;
    }

    internal override double[] ApplyCurve(params double[] d)
    {
        // Maps the single value through the domain mapper, then lets the inner space produce RGB.
        var normalized = DomainMapper().multVectByMat(new[] { d[0] });
        return InnerMap().ApplyCurve(normalized);
    }

    public override IPointSource ToPointSource(params double[] ds)
    {
        if (ds == null || ds.Length != ChannelCount())
            throw new ArgumentException($"Invalid dimension for {nameof(ds)}. Require an array of {ChannelCount()} components, but actually {ds?.Length ?? 0}.", nameof(ds));
        else
            return RGBFromValues1D.GetOrAdd(ds[0], CreateColor);
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> sourceBytes)
    {
        var convertedRGBs = new Dictionary<int, double[]>();
        var converted2RGBBytes = new List<byte>();

        // One byte per pixel: this space has a single component (an Indexed space expands its
        // indices to one byte each for it).
        for (int i = 0; i < sourceBytes.Count; i++)
        {
            var value = sourceBytes[i];

            // Caches per byte value, so at most 256 distinct conversions happen per call.
            if (!convertedRGBs.TryGetValue(value, out var rgb))
            {
                rgb = ApplyCurve(value / 255.0);
                convertedRGBs[value] = rgb;
            }

            // Writes as many bytes as the inner space returns, so the output is not necessarily
            // three per pixel.
            for (int j = 0; j < rgb.Length; j++){
                converted2RGBBytes.Add(ToByteScale(rgb[j]));
            }
        }
        return converted2RGBBytes;
    }

    public override IPointSource CreateState()
    {
        // Uses the value 1 as black for this space.
        return this.ToPointSource(1d);
    }

    private IPointSource CreateColor(double value)
    {
        var normalized = DomainMapper().multVectByMat(new[] { value });
        return InnerMap().ToPointSource(normalized);
    }
}
