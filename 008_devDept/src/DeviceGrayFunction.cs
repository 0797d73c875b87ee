/*
 * Maps a single gray component to a color source and back. A private constructor and the static
 * Instance field give one shared object. Encode checks the component count against ChannelCount
 * and picks a color. Decode and TransformBytes return their input unchanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton mapping for the DeviceGray color space
/// </summary>
internal sealed class DeviceGrayFunction : ChannelMapperBase
{
    private DeviceGrayFunction ( ) : base ( ColorSpaceKind.DeviceGray )
    {
    }

    public static readonly DeviceGrayFunction Instance = new DeviceGrayFunction ( );

    public override int ChannelCount ( )
    {
        return 1;
    }

    internal override int MaxValue ( )
    {
        return ChannelCount ( );
    }

    internal override double[] Decode(params double[] components)
    {
        return components;
    }

    /// <summary>
    /// Gets a color based on the gray component
    /// </summary>
    /// <param name="components"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public override IColorSource Encode ( params double[] components )
    {
        // Exactly one component is required. A null array is reported as length 0 in the message,
        // and (0.5, 0.5) fails because its length of 2 is not 1.
        if ( components == null || components.Length != ChannelCount ( ) )
            throw new ArgumentException ( string.Format ( ResourceStrings.GetString ( 984696363 ), ChannelCount ( ), ( components == null ? 0 : components.Length ) ), ResourceStrings.GetString ( 984696796 ) );

        double gray = components[0];
        // Exact 0 and 1 reuse the shared Black and White sources. Any other value, such as 0.5,
        // gets a new ConstantFunction.
        if      ( gray == 0d ) return ConstantFunction.Black;
        else if ( gray == 1d ) return ConstantFunction.White;
        else                   return new ConstantFunction ( gray );
    }

    public override IColorSource GetInitialColor( )
    {
        return ConstantFunction.Black;
    }

    internal override IReadOnlyList<byte> TransformBytes( IReadOnlyList<byte> componentValues )
    {
        return componentValues;
    }
}
