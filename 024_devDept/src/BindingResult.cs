using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
/// <summary>
/// The configuration is fixed at construction, while the active configuration starts equal to it
/// and may be changed by subclasses.
/// </summary>
internal abstract class BindingResult
    {
    private readonly ColorSpaceKind configuration;
    private ColorSpaceKind activeConfiguration;
    public abstract int ChannelCount();
    internal abstract int Precision();
    public abstract IPointSource ToPointSource(params double[] components);
    internal abstract double[] ApplyCurve(params double[] components);
    public abstract IPointSource CreateState();
    internal abstract IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> bytes);

    protected internal BindingResult(ColorSpaceKind configuration)
        {
        this.configuration = configuration;
        SetActiveConfiguration(configuration);
        }

    public ColorSpaceKind GetConfiguration()
        {
        return this.configuration;
        }

    public ColorSpaceKind GetActiveConfiguration()
        {
        return this.activeConfiguration;
        }

    protected void SetActiveConfiguration(ColorSpaceKind configuration)
        {
        this.activeConfiguration = configuration;
        }

    /// <summary>
    /// Maps a unit value to 0..255 with halves rounded away from zero. 0.3 gives 76.5, stored as
    /// 77.
    /// </summary>
    protected static byte ToByteScale(double a)
        {
        return (byte) System.Math.Round(a * 255.0, System.MidpointRounding.AwayFromZero);
        }
    }
