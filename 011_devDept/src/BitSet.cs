/// <summary>
/// Growable set of bits kept in a list of long words, 32 bits per word: bit n is in word n &gt;&gt;
/// 5 at position n % 32, so bit 37 is word 1, mask 32. SetBit appends zero words until that word
/// exists and then ORs in the mask. IsBitSet returns false past the last word without growing.
/// </summary>
internal sealed class BitSet : System.Collections.Generic.List<long>
{
    public BitSet()
    {

    }

    public BitSet(BitSet a)
    {

    }

    public void AppendZeroWords(int a)
    {
        int b;
        for (b = 0; b < a; b++)
        {
            this.Add((long)0);
        }
    }

    public bool IsBitSet(int a)
    {
        bool b;
        b = a >> 5 < this.Count; if (b)
        {
            long c = this[a >> 5];

            long d = ((long)1) << (a % 32);

            bool e;
            e = ((c & d) != 0); if (e)
            {
                bool f;
                f = true; return f;
            }
            bool g;
            g = false; return g;
        }

        bool h;
        h = false;

        return h;
    }

    public void SetBit(int a)
    {
        int b = a >> 5;

        bool c;
        c = b >= this.Count; if (c)
        {
            while (this.Count < b + 1)
            {
                this.Add((long)0);
            }
        }

        long d = this[b];

        long e = ((long)1) << (a % 32);
        this[b] = d | e;
    }
}
