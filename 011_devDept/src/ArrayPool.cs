/// <summary>
/// Checks that double arithmetic follows IEEE 754 rules for infinities, signed zeros and NaN,
/// returning 1 when every check passes and 0 at the first that fails. With first 0.0 and second 1.0
/// the divisions give +∞ and −∞, and mode 0 returns after these sign checks; any other mode also
/// requires six ∞ and zero combinations to be NaN.
/// </summary>
internal sealed class ArrayPool
{
    public int ValidateParameters(int mode, double first, double second)
    {
        int result = 1;
        double quotient = second / first;
        if (quotient <= second)
        {
            result = 0;
            return result;
        }

        double negQuotient = (0.0 - second) / first;
        if (negQuotient >= first)
        {
            result = 0;
            return result;
        }

        // With the traced inputs negQuotient is −∞, so ratio is 1/−∞ = −0.0, which still passes
        // because −0.0 == 0.0.
        double ratio = second / (negQuotient + second);
        if (ratio != first)
        {
            result = 0;
            return result;
        }

        // Dividing by that −0.0 must give −∞ again, so arithmetic that loses the zero's sign stops
        // here.
        negQuotient = second / ratio;
        if (negQuotient >= first)
        {
            result = 0;
            return result;
        }

        double sum = ratio + first;
        if (sum != first)
        {
            result = 0;
            return result;
        }

        quotient = second / sum;
        if (quotient <= second)
        {
            result = 0;
            return result;
        }

        negQuotient *= quotient;
        if (negQuotient >= first)
        {
            result = 0;
            return result;
        }

        quotient *= quotient;
        if (quotient <= second)
        {
            result = 0;
            return result;
        }

        if (mode == 0)
        {
            return result;
        }

        double total = quotient + negQuotient;
        double division = quotient / negQuotient;
        double unit = quotient / quotient;
        double scaled = quotient * first;
        double product = negQuotient * ratio;
        double zero = product * 0.0;
        // x == x is false only for NaN; with the traced inputs ∞ − ∞, ∞/−∞, ∞/∞, ∞·0, −∞·−0.0 and
        // NaN·0 are all NaN.
        if (total == total)
        {
            result = 0;
            return result;
        }

        if (division == division)
        {
            result = 0;
            return result;
        }

        if (unit == unit)
        {
            result = 0;
            return result;
        }

        if (scaled == scaled)
        {
            result = 0;
            return result;
        }

        if (product == product)
        {
            result = 0;
            return result;
        }

        if (zero == zero)
        {
            result = 0;
            return result;
        }

        return result;
    }
}
