/// <summary>
/// Finds the minimum exponent before underflow: starting from start, divides by the radix until
/// dividing and multiplying back (or adding the quotient radix times) no longer gives the value
/// again. Sums go through the context so they are stored, not kept in wider registers.
/// </summary>
internal sealed class ArrayReader
{
    private Context context;

    public ArrayReader(Context context)
    {
        this.context = context;
    }

    public void FindMinExponent(ref int minExponent, double start, int radix)
    {
        double a = start;
        double reciprocal = 1.0 / radix;
        double zero = 0.0;
        minExponent = 1;
        double b1 = context.Add(a * reciprocal, zero);
        double c1 = a, c2 = a, d1 = a, d2 = a;
        while (c1 == a && c2 == a && d1 == a && d2 == a)
        {
            minExponent--;
            a = b1;
            b1 = context.Add(a / radix, zero);
            c1 = context.Add(b1 * radix, zero);
            d1 = zero;
            for (int i = 1; i <= radix; i++)
            {
                d1 += b1;
            }
            double b2 = context.Add(a * reciprocal, zero);
            c2 = context.Add(b2 / reciprocal, zero);
            d2 = zero;
            for (int i = 1; i <= radix; i++)
            {
                d2 += b2;
            }
        }
    }
}
