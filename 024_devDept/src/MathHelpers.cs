using System;

/// <summary>
/// Useful mathematical operations, missing from the standard <c>Math</c> class.
/// </summary>
internal static class MathHelpers
{
    /// <summary>
    /// Determines whether two values are approximately close together, using a tolerance based on
    /// the size of the numbers compared.
    /// </summary>
    /// <param name="a">The first operand.</param>
    /// <param name="b">The second operand.</param>
    /// <returns><c>true</c> if <paramref name="a" /> and <paramref name="b" /> are approximately
    /// equal, else <c>false</c>.</returns>
    /// <seealso href="http://floating-point-gui.de/errors/comparison/"/>
    public static unsafe bool ApproximatelyEqual(float a, float b)
    {
        // Differences below the absolute tolerance count as equal before any bit comparison, so
        // values around zero, where the integer views differ wildly, still match.
        if (IsNearZero(a - b))
        {
            return true;
        }

        // The bits of each float are read as an int so that adjacent representable floats differ
        // by one; for example 1.0f and the next float up differ by exactly 1.
        var intA = *(int*)&a;
        var intB = *(int*)&b;

        // Different signs means they do not match.
        if (intA < 0 != intB < 0)
        {
            return false;
        }

        // Up to 4 representable steps apart counts as equal, which scales the tolerance with the
        // size of the numbers.
        return Math.Abs(intA - intB) <= 4;
    }

    /// <summary>
    /// Determines whether a float value is approximately zero, using a tolerance of
    /// 0.000001 (1E-6).
    /// </summary>
    /// <param name="a">The value to test.</param>
    /// <returns><c>true</c> if <paramref name="a" /> is approximately zero, else <c>false</c>.</returns>
    public static bool IsNearZero(float a)
    {
        return Math.Abs(a) < 1e-06f;
    }

    /// <summary>
    /// Determines whether a float value is approximately one, using a tolerance of
    /// 0.000001 (1E-6).
    /// </summary>
    /// <param name="a">The value to test.</param>
    /// <returns><c>true</c> if <paramref name="a" /> is approximately one, else <c>false</c>.</returns>
    public static bool IsNearOne(float a)
    {
        return IsNearZero(a - 1);
    }

    /// <summary>
    /// Determines whether a float value is approximately close to another value, using the
    /// specified tolerance.
    /// </summary>
    /// <param name="a">The first value.</param>
    /// <param name="b">The second value.</param>
    /// <param name="epsilon">The tolerance value.</param>
    /// <returns><c>true</c> if <paramref name="a" /> is approximately close to <paramref name="b" />
    /// within tolerance value <paramref name="epsilon" />, else <c>false</c>.</returns>
    public static bool IsWithin(float a, float b, float epsilon)
    {
        var difference = a - b;
        // Both bounds are inclusive, so a difference of exactly epsilon still counts as within.
        return -epsilon <= difference && difference <= epsilon;
    }

    /// <summary>
    /// Converts from a number of full rotations to degrees. Equivalent to <c>a * 360</c>.
    /// </summary>
    /// <param name="a">The number of full rotations, a common currency used in this library.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Turn_%28geometry%29"/>
    public static float TurnsToDegrees(float a)
    {
        return a * 360;
    }

    /// <summary>
    /// Converts from a number of full rotations to radians. Equivalent to <c>a * Tau</c>.
    /// </summary>
    /// <param name="a">The number of full rotations, a common currency used in this library.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Turn_%28geometry%29"/>
    public static float TurnsToRadians(float a)
    {
        return a * 6.2831855f;
    }

    /// <summary>
    /// Converts from a number of full rotations to gradians. Equivalent to <c>a * 400</c>.
    /// </summary>
    /// <param name="a">The number of full rotations, a common currency used in this library.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Turn_%28geometry%29"/>
    /// <seealso href="http://en.wikipedia.org/wiki/Gradian"/>
    public static float TurnsToGradians(float a)
    {
        return a * 400;
    }

    /// <summary>
    /// Converts from degrees to a number of full rotations. Equivalent to <c>a / 360</c>.
    /// </summary>
    /// <param name="a">An angle in degrees, a common currency used by non-mathematicians.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Turn_%28geometry%29"/>
    public static float DegreesToTurns(float a)
    {
        return a / 360;
    }

    /// <summary>
    /// Converts from degrees to radians. Equivalent to <c>a * Pi / 180</c>.
    /// </summary>
    /// <param name="a">An angle in degrees, a common currency used by non-mathematicians.</param>
    /// <returns></returns>
    public static float DegreesToRadians(float a)
    {
        return a * 0.017453292f;
    }

    /// <summary>
    /// Converts from radians to a number of full rotations. Equivalent to <c>a / Tau</c>.
    /// </summary>
    /// <param name="a">An angle in radians, a common currency used by mathematicians.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Turn_%28geometry%29"/>
    public static float RadiansToTurns(float a)
    {
        return a / 6.2831855f;
    }

    /// <summary>
    /// Converts from radians to gradians. Equivalent to <c>a * 200 / Pi</c>.
    /// </summary>
    /// <param name="a">An angle in radians, a common currency used by mathematicians.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Gradian"/>
    public static float RadiansToGradians(float a)
    {
        return a * 63.661976f;
    }

    /// <summary>
    /// Converts from gradians to a number of full rotations. Equivalent to <c>a / 400</c>.
    /// </summary>
    /// <param name="a">An angle in gradians, where 100 gradians is a right angle.</param>
    /// <returns></returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Turn_%28geometry%29"/>
    /// <seealso href="http://en.wikipedia.org/wiki/Gradian"/>
    public static float GradiansToTurns(float a)
    {
        return a / 400;
    }

    /// <summary>
    /// Converts from gradians to degrees. Equivalent to <c>a * 0.9</c>.
    /// </summary>
    /// <param name="a">An angle in gradians, where 100 gradians is a right angle.</param>
    /// <returns></returns>
    public static float GradiansToDegrees(float a)
    {
        return a * 0.9f;
    }

    /// <summary>
    /// Converts from gradians to radians. Equivalent to <c>a * Pi / 200</c>.
    /// </summary>
    /// <param name="a">An angle in gradians, where 100 gradians is a right angle.</param>
    /// <returns></returns>
    public static float GradiansToRadians(float a)
    {
        return a * 0.015707964f;
    }

    /// <summary>
    /// Converts from radians to degrees. Equivalent to <c>a * 180 / Pi</c>.
    /// </summary>
    /// <param name="a">An angle in radians, a common currency used by mathematicians.</param>
    /// <returns></returns>
    public static float RadiansToDegrees(float a)
    {
        return a * 57.295776f;
    }

    /// <summary>
    /// Clamps a value to the range [<paramref name="b" />, <paramref name="t" />].
    /// </summary>
    /// <param name="a">The value to clamp.</param>
    /// <param name="b">The lowest allowed value.</param>
    /// <param name="t">The highest allowed value.</param>
    /// <returns><paramref name="b" /> if <paramref name="a" /> is below it, <paramref name="t" /> if
    /// <paramref name="a" /> is above it, else <paramref name="a" />.</returns>
    public static float Clamp(float a, float b, float t)
    {
        if (a < b)
        {
            return b;
        }

        if (a > t)
        {
            return t;
        }

        return a;
    }

    /// <summary>
    /// Same rule as the float overload: a value below b returns b, above t returns t, and b is
    /// tested first, so b wins if b &gt; t.
    /// </summary>
    public static int Clamp(int a, int b, int t)
    {
        if (a < b)
        {
            return b;
        }

        if (a > t)
        {
            return t;
        }

        return a;
    }

    /// <summary>
    /// Performs a linear interpolation between two values, and returns a value along the
    /// way, based on <paramref name="t" />.
    /// </summary>
    /// <param name="a">The first value (can be greater than, less than, or equal to
    /// <paramref name="b" />).</param>
    /// <param name="b">The second value (can be greater than, less than, or equal to
    /// <paramref name="a" />).</param>
    /// <param name="t"><c>0.0</c> to return the first value, <c>1.0</c> to return the second
    /// value, <c>0.7</c> to return a value 70% between the two values, etc.</param>
    /// <returns>A double value returned from a linear interpolation between <paramref name="a" /> and
    /// <paramref name="b" />, based on <paramref name="t" />.</returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Linear_interpolation"/>
    /// <seealso href="http://mathworld.wolfram.com/Lerp.html"/>
    public static double Lerp(double a, double b, double t)
    {
        // This form returns exactly b at t = 1, which a + t * (b - a) does not always do in
        // floating point; t outside [0, 1] extrapolates.
        return (1.0 - t) * a + t * b;
    }

    /// <summary>
    /// Performs a linear interpolation between two values, and returns a value along the
    /// way, based on <paramref name="t" />.
    /// </summary>
    /// <param name="a">The first value (can be greater than, less than, or equal to
    /// <paramref name="b" />).</param>
    /// <param name="b">The second value (can be greater than, less than, or equal to
    /// <paramref name="a" />).</param>
    /// <param name="t"><c>0.0</c> to return the first value, <c>1.0</c> to return the second
    /// value, <c>0.7</c> to return a value 70% between the two values, etc.</param>
    /// <returns>A float value returned from a linear interpolation between <paramref name="a" /> and
    /// <paramref name="b" />, based on <paramref name="t" />.</returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Linear_interpolation"/>
    /// <seealso href="http://mathworld.wolfram.com/Lerp.html"/>
    public static float Lerp(float a, float b, float t)
    {
        return (1 - t) * a + t * b;
    }

    /// <summary>
    /// Performs a linear interpolation between two values, and returns a value along the
    /// way, based on <paramref name="t" />.
    /// </summary>
    /// <param name="a">The first value (can be greater than, less than, or equal to
    /// <paramref name="b" />).</param>
    /// <param name="b">The second value (can be greater than, less than, or equal to
    /// <paramref name="a" />).</param>
    /// <param name="t"><c>0.0</c> to return the first value, <c>1.0</c> to return the second
    /// value, <c>0.7</c> to return a value 70% between the two values, etc.</param>
    /// <returns>A byte value returned from a linear interpolation between <paramref name="a" /> and
    /// <paramref name="b" />, based on <paramref name="t" />.</returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Linear_interpolation"/>
    /// <seealso href="http://mathworld.wolfram.com/Lerp.html"/>
    public static byte Lerp(byte a, byte b, float t)
    {
        // The float result is truncated, not rounded: Lerp(0, 255, 0.5) gives 127.5 and returns
        // 127. t outside [0, 1] can give a value outside 0..255, which the cast does not clamp.
        return (byte)Lerp((float)a, b, t);
    }

    /// <summary>
    /// Maps a value clamped [0, 1] to a smooth [0, 1] curve.
    /// </summary>
    /// <param name="value">The value to be mapped.</param>
    /// <returns>The float value mapped to a value along the curve.</returns>
    public static float SmoothStep(float value)
    {
        // Inputs outside [0, 1] are pinned to the ends, so the curve never overshoots.
        if (value <= 0)
        {
            return 0;
        }

        if (value >= 1)
        {
            return 1;
        }

        // 3v^2 - 2v^3 has zero slope at both ends; for example 0.25 maps to 0.15625.
        return value * value * (3 - 2 * value);
    }

    /// <summary>
    /// Maps a value clamped [0, 1] to a smooth [0, 1] curve.
    /// </summary>
    /// <param name="value">The value to be mapped.</param>
    /// <returns>The float value mapped to a value along the curve.</returns>
    public static float SmootherStep(float value)
    {
        if (value <= 0)
        {
            return 0;
        }

        if (value >= 1)
        {
            return 1;
        }

        // 6v^5 - 15v^4 + 10v^3 also has zero second derivative at both ends; 0.5 maps to 0.5.
        return value * value * value * (value * (value * 6 - 15) + 10);
    }

    /// <summary>
    /// Returns the remainder of <c>dividend / divisor</c>, as the builtin <c>%</c> does. If divisor
    /// is zero, the result is dividend.
    /// </summary>
    /// <param name="dividend">Dividend of division</param>
    /// <param name="divisor">Divisor of division</param>
    /// <returns>The remainder of the operation, with the sign of <paramref name="dividend" />.</returns>
    public static float FloatRemainder(float dividend, float divisor)
    {
        return divisor == 0 ? dividend : dividend % divisor;
    }

    /// <summary>
    /// Removes whole rotations from an angle in radians.
    /// </summary>
    /// <param name="a">The angle to reduce.</param>
    /// <returns>The angle measure, less than a full rotation, with the sign of <paramref name="a" />.</returns>
    public static float WrapAngleRadians(float a)
    {
        // The result keeps the sign of a: -7 radians becomes about -0.717, not the positive 5.566.
        return FloatRemainder(a, 6.2831855f);
    }

    /// <summary>
    /// Wraps an integer into the range <c>[low, high]</c>, inclusive.
    /// </summary>
    /// <param name="value">The value to wrap. Values below <paramref name="low" /> wrap around
    /// from <paramref name="high" />.</param>
    /// <param name="low">The lowest value in the sequence.</param>
    /// <param name="high">The highest value in the sequence.</param>
    /// <returns>A value in the range <c>[low, high]</c> that is equivalent to the input value in
    /// proper sequence, but not higher or lower.</returns>
    public static int Wrap(int value, int low, int high)
    {
        if (low > high)
        {
            // The range is empty when low > high, so no value can be wrapped into it.
            throw new ArgumentException(string.Format("hi ({0}) must be greater than or equal to lo ({1})", low, high), "hi");
        }

        // Change to zero-based.
        var range = high - low + 1;
        if (value < low)
        {
            value += range * ((low - value) / range + 1);
        }

        return low + ((value - low) % range);
    }

    /// <summary>
    /// Makes a float value continuously increase or decrease through the range
    /// [<paramref name="lo" />, <paramref name="hi" />), then loops around back to the start.
    /// </summary>
    /// <param name="value">The value to normalize.</param>
    /// <param name="lo">The lowest possible output value (inclusive).</param>
    /// <param name="hi">The highest possible output value (exclusive).</param>
    /// <returns>A looping float value.</returns>
    /// <example>
    /// <code>// These will output the lower bound.
    /// MathHelpers.Wrap(0.0f, 0.0f, 1.0f);
    /// MathHelpers.Wrap(-1.0f, -1.0f, 0.0f);
    /// MathHelpers.Wrap(1.0f, 1.0f, 2.0f);
    /// // These will output 0.5.
    /// MathHelpers.Wrap(-4.5f, 0.0f, 1.0f);
    /// MathHelpers.Wrap(0.5f, 0.0f, 1.0f);
    /// MathHelpers.Wrap(3.5f, 0.0f, 1.0f);</code>
    /// </example>
    public static float Wrap(float value, float lo, float hi)
    {
        // A zero-width range would divide by zero below, so it returns lo directly.
        if (ApproximatelyEqual(lo, hi))
        {
            return lo;
        }

        if (lo > hi)
        {
            throw new ArgumentException(string.Format("hi ({0}) must be greater than or equal to lo ({1})", lo, hi), "hi");
        }

        // The math is done in double to limit rounding; Math.Floor makes negative offsets wrap
        // upward. For example, -4.5 in [0, 1) gives -4.5 - 1 * (-5) = 0.5.
        var range = (double)hi - lo;
        var offset = (double)value - lo;
        return (float)(lo + offset - range * Math.Floor(offset / range));
    }

    /// <summary>
    /// Calculates a 2D Gaussian function described by z = height * e^(-((x - mx)^2/(2 ox^2) + (y - my)^2/(2 oy^2))).
    /// </summary>
    /// <param name="height">The height (z) of the function.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="mx">The mean in x direction.</param>
    /// <param name="my">The mean in y direction.</param>
    /// <param name="ox">The standard deviation in x direction.</param>
    /// <param name="oy">The standard deviation in y direction.</param>
    /// <returns>The value of the function at (<paramref name="x" />, <paramref name="y" />).</returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Gaussian_function"/>
    public static float Gaussian2D(float height, float x, float y, float mx, float my, float ox, float oy)
    {
        return (float)Gaussian2D((double)height, x, y, mx, my, ox, oy);
    }

    /// <summary>
    /// Calculates a 2D Gaussian function described by z = height * e^(-((x - mx)^2/(2 ox^2) + (y - my)^2/(2 oy^2))).
    /// </summary>
    /// <param name="height">The height (z) of the function.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="mx">The mean in x direction.</param>
    /// <param name="my">The mean in y direction.</param>
    /// <param name="ox">The standard deviation in x direction.</param>
    /// <param name="oy">The standard deviation in y direction.</param>
    /// <returns>The value of the function at (<paramref name="x" />, <paramref name="y" />).</returns>
    /// <seealso href="http://en.wikipedia.org/wiki/Gaussian_function"/>
    public static double Gaussian2D(
        double height, double x, double y, double mx, double my, double ox, double oy)
    {
        var subX = x - mx;
        var subY = y - my;
        // A standard deviation of zero divides by zero here and gives an infinite or NaN exponent.
        var first = subX * subX / (2 * ox * ox);
        var second = subY * subY / (2 * oy * oy);
        return height * Math.Exp(-(first + second));
    }
}
