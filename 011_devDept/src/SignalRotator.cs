using System;

internal sealed class SignalRotator
{
    private AdapterFactory adapter;
    public SignalRotator(AdapterFactory adapter)
    {
        this.adapter = adapter;
    }
    public SignalRotator()
    {
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        AdapterFactory factory = new AdapterFactory(matcher, pipeline);
        adapter = factory;
    }
    /// <summary>
    /// Computes the unit vector of (x, y) and its length, scaling the components to avoid overflow and underflow.
    /// </summary>
    /// <param name="x">A <see cref="double" /> value containing the x coordinate of the vector.</param>
    /// <param name="y">A <see cref="double" /> value containing the y coordinate of the vector.</param>
    /// <param name="nx">A <see cref="double" /> value containing the x coordinate of the final normalized vector.</param>
    /// <param name="ny">A <see cref="double" /> value containing the y coordinate of the final normalized vector.</param>
    /// <param name="length">A <see cref="double" /> value receiving the length of the vector.</param>
    public void ComputeScaledRotation(double x, double y, ref double nx, ref double ny, ref double length)
    {
        double sx, sy;
        int count = 0;
        int index = 0;
        double scale, maxAbs, invScale;
        double lower = 0d;
        sx = 0d;
        sy = 0d;
        double upper = 0d;
        scale = 0d;
        invScale = 0d;
        maxAbs = 0d;
        // Compute the exponential scale factor
        upper = adapter.GetParameter(StringResources.GetString(923160720));
        lower = adapter.GetParameter(StringResources.GetString(923160749));
        // scale is base^k, with k the truncated half of log_base(upper / lower), so it sits about
        // halfway between the two limits in magnitude. Multiplying by a power of the base only
        // moves the exponent.
        scale = System.Math.Pow(adapter.GetParameter(StringResources.GetString(923160805)), System.Convert.ToInt32(System.Math.Truncate(System.Math.Log(upper / lower) / System.Math.Log(adapter.GetParameter(StringResources.GetString(923160805))) / 2d)));
        invScale = 1 / scale;
        // When one component is zero, the method returns early with the other component as the
        // length. That length keeps its sign, and the sign rule at the end of the method is not
        // applied.
        if (y == 0d)
        {
            // The y component is null
            nx = 1d;
            ny = 0d;
            length = x;
            return;
        }
        else if (x == 0d)
        {
            // The x component is null
            nx = 0d;
            ny = 1d;
            length = y;
            return;
        }
        else
        {
            // The vector has components on both axis
            sx = x;
            sy = y;
            maxAbs = System.Math.Max(System.Math.Abs(sx), System.Math.Abs(sy));
            // Large vectors are shrunk repeatedly by scale until both components are below
            // invScale. This keeps the sum of squares from overflowing. count records how many
            // times this was done.
            if (maxAbs >= invScale)
            {
                count = 0;
                do
                {
                    count = count + 1;
                    sx = sx * scale;
                    sy = sy * scale;
                    maxAbs = System.Math.Max(System.Math.Abs(sx), System.Math.Abs(sy));
                } while (!(maxAbs < invScale));
                length = System.Math.Sqrt(System.Math.Pow(sx, 2d) + System.Math.Pow(sy, 2d));
                nx = sx / length;
                ny = sy / length;
                for (index = 1; index <= count; index++)
                {
                    // Compute the length scaled back to the initial units
                    length = length * invScale;
                }
            }
            else if (maxAbs <= scale)
            {
                count = 0;
                do
                {
                    count = count + 1;
                    sx = sx * invScale;
                    sy = sy * invScale;
                    maxAbs = System.Math.Max(System.Math.Abs(sx), System.Math.Abs(sy));
                } while (!(maxAbs > scale));
                length = System.Math.Sqrt(System.Math.Pow(sx, 2d) + System.Math.Pow(sy, 2d));
                nx = sx / length;
                ny = sy / length;
                // Applies the inverse factor count times. The direction nx, ny needs no
                // correction, because scaling does not change it.
                for (index = 1; index <= count; index++)
                {
                    // Compute the length scaled back to the initial units
                    length = length * scale;
                }
            }
            else
            {
                length = System.Math.Sqrt(System.Math.Pow(sx, 2d) + System.Math.Pow(sy, 2d));
                nx = sx / length;
                ny = sy / length;
            }
        }
        // If the dominant component is x and the result points the other way,
        if ((System.Math.Abs(x) > System.Math.Abs(y)) && nx < 0)
        {
            // reverse all signs
            nx = -nx;
            ny = -ny;
            length = -length;
        }
    }
}
