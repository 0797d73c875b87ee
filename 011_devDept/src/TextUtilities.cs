/*
 * Static helpers for string and array handling, numeric text extraction, version lookup and
 * console logging. IsEqual, MatchesExactly and IsNotEqual all route through CompareStatus, and
 * HasPrefix relies on PrefixDiffers. Helpers that may grow their destination with Array.Resize
 * take it by ref, so the caller sees the new array. SourceInfos is a fixed table read through
 * GetResultEntry, while ErrorCount and InfoCount are static counters advanced by LogError and
 * LogInfo. CheckLimit and StoreLimit write static fields on DwgReader and BlockEncoder.
 */
using System.Linq;

internal sealed class TextUtilities
{
    /// <summary>
    /// One row per FormatVersion from R_INVALID to R_AFTER, each with Title, Version and Location
    /// text from StringResources and an integer Code. The first and last rows have empty titles,
    /// and the Release14 and Release2000 rows share Code 23.
    /// </summary>
    private static ImportedSourceInfo[] SourceInfos = new ImportedSourceInfo[] {
        new ImportedSourceInfo {
            Category = FormatVersion.R_INVALID,
            Title = string.Empty,
            Version = StringResources.GetString(922930503),
            Location = StringResources.GetString(922930489),
            Code = 0
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_1_1,
            Title = StringResources.GetString(922930467),
            Version = StringResources.GetString(922930455),
            Location = StringResources.GetString(922930428),
            Code = 0
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_1_2,
            Title = StringResources.GetString(922930409),
            Version = StringResources.GetString(922930397),
            Location = StringResources.GetString(922930371),
            Code = 0
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_1_3,
            Title = StringResources.GetString(922930353),
            Version = StringResources.GetString(922930341),
            Location = StringResources.GetString(922930315),
            Code = 1
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_1_4,
            Title = StringResources.GetString(922930297),
            Version = StringResources.GetString(922930284),
            Location = StringResources.GetString(922930258),
            Code = 2
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_1_402b,
            Title = StringResources.GetString(922930240),
            Version = StringResources.GetString(922930227),
            Location = StringResources.GetString(922930198),
            Code = 0
        },
        new ImportedSourceInfo {
            Category = FormatVersion.V20,
            Title = StringResources.GetString(922930177),
            Version = StringResources.GetString(922930164),
            Location = StringResources.GetString(922930138),
            Code = 4
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_2_1,
            Title = StringResources.GetString(922930120),
            Version = StringResources.GetString(922930107),
            Location = StringResources.GetString(922930080),
            Code = 5
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_2_21,
            Title = StringResources.GetString(922930061),
            Version = StringResources.GetString(922930048),
            Location = StringResources.GetString(922930021),
            Code = 6
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_2_22,
            Title = StringResources.GetString(922930002),
            Version = StringResources.GetString(922929989),
            Location = StringResources.GetString(922929962),
            Code = 9
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_2_4,
            Title = StringResources.GetString(922929943),
            Version = StringResources.GetString(922929930),
            Location = StringResources.GetString(922929904),
            Code = 10
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_2_5,
            Title = StringResources.GetString(922929886),
            Version = StringResources.GetString(922929873),
            Location = StringResources.GetString(922929847),
            Code = 11
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_2_6,
            Title = StringResources.GetString(922929829),
            Version = StringResources.GetString(922929816),
            Location = StringResources.GetString(922929790),
            Code = 12
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_9,
            Title = StringResources.GetString(922929772),
            Version = StringResources.GetString(922929759),
            Location = StringResources.GetString(922929735),
            Code = 13
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_9c1,
            Title = StringResources.GetString(922929719),
            Version = StringResources.GetString(922929706),
            Location = StringResources.GetString(922929680),
            Code = 14
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_10,
            Title = StringResources.GetString(922929662),
            Version = StringResources.GetString(922929649),
            Location = StringResources.GetString(922929624),
            Code = 15
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_10c1,
            Title = StringResources.GetString(922929607),
            Version = StringResources.GetString(922929594),
            Location = StringResources.GetString(922929567),
            Code = 16
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_10c2,
            Title = StringResources.GetString(922929548),
            Version = StringResources.GetString(922929535),
            Location = StringResources.GetString(922929508),
            Code = 17
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_11,
            Title = StringResources.GetString(922929489),
            Version = StringResources.GetString(922929476),
            Location = StringResources.GetString(922929451),
            Code = 18
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_12,
            Title = StringResources.GetString(922929420),
            Version = StringResources.GetString(922929407),
            Location = StringResources.GetString(922929382),
            Code = 19
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_12c1,
            Title = StringResources.GetString(922929365),
            Version = StringResources.GetString(922929352),
            Location = StringResources.GetString(922929325),
            Code = 20
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release13,
            Title = StringResources.GetString(922929306),
            Version = StringResources.GetString(922929293),
            Location = StringResources.GetString(922929268),
            Code = 21
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_13c3,
            Title = StringResources.GetString(922929251),
            Version = StringResources.GetString(922929238),
            Location = StringResources.GetString(922929211),
            Code = 22
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release14,
            Title = StringResources.GetString(922929192),
            Version = StringResources.GetString(922929179),
            Location = StringResources.GetString(922929154),
            Code = 23
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release2000,
            Title = StringResources.GetString(922929137),
            Version = StringResources.GetString(922929124),
            Location = StringResources.GetString(922929097),
            Code = 23
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release2004,
            Title = StringResources.GetString(922929078),
            Version = StringResources.GetString(922929065),
            Location = StringResources.GetString(922929038),
            Code = 25
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release2007,
            Title = StringResources.GetString(922929019),
            Version = StringResources.GetString(922929006),
            Location = StringResources.GetString(922928979),
            Code = 26
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release2010,
            Title = StringResources.GetString(922928953),
            Version = StringResources.GetString(922928940),
            Location = StringResources.GetString(922928913),
            Code = 27
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Release2013,
            Title = StringResources.GetString(922928887),
            Version = StringResources.GetString(922928874),
            Location = StringResources.GetString(922928847),
            Code = 28
        },
        new ImportedSourceInfo {
            Category = FormatVersion.Version2018,
            Title = StringResources.GetString(922928821),
            Version = StringResources.GetString(922928808),
            Location = StringResources.GetString(922928781),
            Code = 29
        },
        new ImportedSourceInfo {
            Category = FormatVersion.R_AFTER,
            Title = string.Empty,
            Version = StringResources.GetString(922928755),
            Location = StringResources.GetString(922928737),
            Code = 30
        }
    };

    public TextUtilities()
    {

    }

    /// <summary>
    /// Counts LogError calls; each error line prints the running total, so the first error is
    /// numbered 1.
    /// </summary>
    public static int ErrorCount = 0;

    public static int InfoCount = 0;


    /// <summary>
    /// The length check runs first so PrefixDiffers never asks Substring for more characters than a
    /// has; an empty b matches any a.
    /// </summary>
    public static bool HasPrefix(string a, string b)
    {
        return (a.Length >= b.Length) && (PrefixDiffers(a, b, b.Length) == false);
    }

    /// <summary>
    /// Ordinal comparison of a's first c characters with the whole of b, so the result is true
    /// whenever b's length is not c; a c larger than a's length makes Substring throw.
    /// </summary>
    public static bool PrefixDiffers(string a, string b, int c)
    {
        bool d;
        d = string.Equals(a.Substring(0, c), b) == false; return d;
    }

    /// <summary>
    /// Sums the low 8 bits of the first c characters of each input and compares only the totals, so
    /// reordered text such as "ab" and "ba" counts as not differing. Both inputs need at least c
    /// characters.
    /// </summary>
    public static bool CharSumDiffers(char[] a, string b, int c)
    {
        int d = 0;

        int e = 0;

        int f;

        for (f = 0; f < c; f++)
        {
            d += (byte)a[f];

            e += (byte)b[f];
        }

        bool g;
        g = d != e; return g;
    }

    /// <summary>
    /// Same sum test over bytes: {1, 2} and {2, 1} both total 3, so the result is false.
    /// </summary>
    public static bool ByteSumDiffers(byte[] a, byte[] b, int c)
    {
        int d = 0;

        int e = 0;

        int f;

        for (f = 0; f < c; f++)
        {
            d += a[f];

            e += b[f];
        }

        bool g;
        g = d != e; return g;
    }

    /// <summary>
    /// Returns string.Empty in every case, after running FindSuffix on a and b.
    /// </summary>
    public static string DiscardSuffix(string a, string b, string c)
    {
        FindSuffix(a, b);

        return string.Empty;
    }

    /// <summary>
    /// Returns the tail of a starting at the first occurrence of b's first character; for example,
    /// a = "name.ext" and b = ".x" give ".ext". If that character is absent or sits at index 0, the
    /// result is empty. b must hold at least one character.
    /// </summary>
    public static string FindSuffix(string a, string b)
    {
        string c = b;

        string d = string.Empty;

        bool e;
        e = c.Contains(b); if (e)
        {
            int f = a.IndexOf(b[0]);

            int g;
            g = f; if (g > 0)
            {
                d = a.Substring(f, a.Length - f);
            }
        }

        return d;
    }

    /// <summary>
    /// Returns 0 for equal strings and 1 otherwise, never a negative value, so it reports equality
    /// rather than an order; a null a throws.
    /// </summary>
    public static int CompareStatus(string a, string b)
    {
        bool c;
        c = a.Equals(b); if (c)
        {
            int d;
            d = 0; return d;
        }
        return 1;
    }

    public static bool IsEqual(string a, string b)
    {
        int c;
        c = TextUtilities.CompareStatus(a, b);
        if (c == 0)
        {
            bool d;
            d = true; return d;
        }
        return false;
    }

    /// <summary>
    /// string.IndexOf(string) compares with the current culture; it returns -1 when b is absent and
    /// 0 for an empty b.
    /// </summary>
    public static int FindIndex(string a, string b)
    {
        return a.IndexOf(b);
    }

    /// <summary>
    /// Ordinal comparison ignoring case, so no culture rules apply.
    /// </summary>
    public static bool EqualsIgnoreCase(string a, string b)
    {
        bool c;
        c = a.Equals(b, System.StringComparison.OrdinalIgnoreCase); if (c)
        {
            bool d;
            d = true; return d;
        }
        return false;
    }

    /// <summary>
    /// Walks both arrays while c characters remain and they match. It returns 0 once c reaches 0,
    /// otherwise the code difference at the first mismatch. Example: "abc", "abd" with c = 3 stops
    /// at index 2 with c = 1 and returns 'c' - 'd' = -1. Both strings must reach the mismatch index
    /// or cover the first c characters.
    /// </summary>
    public static int CompareLeading(string a, string b, uint c)
    {
        char[] d = a.ToCharArray();

        char[] e = b.ToCharArray();

        int f = 0;

        while ((c != 0) && (a != string.Empty) && (d[f] == e[f]))
        {
            f++;

            c--;
        }

        bool g;
        g = c == 0; if (g)
        {
            int h;
            h = 0; return h;
        }
        return System.Convert.ToInt32(d[f]) - System.Convert.ToInt32(e[f]);
    }

    /// <summary>
    /// Same result as IsEqual: true exactly when CompareStatus returns 0.
    /// </summary>
    public static bool MatchesExactly(string a, string b)
    {
        int c;
        c = TextUtilities.CompareStatus(a, b);
        if (c == 0)
        {
            bool d;
            d = true; return d;
        }
        return false;
    }

    /// <summary>
    /// Scans d bytes from index c for the low byte of b and returns true at the first hit; d = 0
    /// returns false.
    /// </summary>
    public static bool ContainsByte(byte[] a, char b, int c, int d)
    {
        int e;
        for (e = c; e < c + d; e++)
        {
            bool f;
            f = a[e] == (byte)b; if (f)
            {
                bool g;
                g = true; return g;
            }
        }

        return false;
    }

    /// <summary>
    /// The new length is b + 1, so index b becomes usable; Array.Resize keeps the characters that
    /// fit and drops any beyond that length.
    /// </summary>
    public static void ResizeBuffer(ref char[] a, int b)
    {
        System.Array.Resize<char>(ref a, b + 1);
    }

    /// <summary>
    /// The resize grows a to hold the destination offset b plus the e characters copied.
    /// </summary>
    public static void CopyCharRange(ref char[] a, int b, char[] c, int d, int e)
    {
        bool f;
        // The array only grows: when a already reaches b + e, the copy goes into it as it is.
        f = a.Length < b + e; if (f)
        {
            System.Array.Resize<char>(ref a, b + e);
            System.Array.Copy(c, d, a, b, e);
        }
        else
        {
            System.Array.Copy(c, d, a, b, e);
        }
    }

    /// <summary>
    /// Copies e characters of c, starting at d, into a starting at b; as above, the grow step
    /// covers the offset b.
    /// </summary>
    public static void CopyCharsFromString(ref char[] a, int b, string c, int d, int e)
    {
        bool f;
        f = a.Length < b + e; if (f)
        {
            System.Array.Resize<char>(ref a, b + e);

            int g;
            // d advances with g, so c is read from d onward while a is written from b onward.
            for (g = b; g < b + e; g++)
            {
                a[g] = c[d];

                d++;
            }
        }
        else
        {
            int h;
            for (h = b; h < b + e; h++)
            {
                a[h] = c[d];

                d++;
            }
        }
    }

    /// <summary>
    /// The Substring result is discarded. The call's only effect is the ArgumentOutOfRangeException
    /// it throws when d and e do not lie within c.
    /// </summary>
    public static void ValidateSubstring(string a, int b, string c, int d, int e)
    {
        c.Substring(d, e);
    }

    /// <summary>
    /// Grows a to exactly e characters when it is shorter than e, then copies e elements from c at
    /// d into a at b.
    /// </summary>
    public static void CopyCharsFromBytes(ref char[] a, int b, byte[] c, int d, int e)
    {
        bool f;
        f = a.Length < e; if (f)
        {
            System.Array.Resize<char>(ref a, e);
            System.Array.Copy(c, d, a, b, e);
        }
        else
        {
            System.Array.Copy(c, d, a, b, e);
        }
    }

    /// <summary>
    /// Each char is cast to byte, keeping its low 8 bits, so characters above 255 lose their high
    /// bits; a grows to b + e when it is too short.
    /// </summary>
    public static void CopyBytesFromChars(ref byte[] a, int b, char[] c, int d, int e)
    {
        bool f;
        f = a.Length < b + e; if (f)
        {
            System.Array.Resize<byte>(ref a, b + e);
            int g;
            for (g = 0; g < e; g++)
            {
                a[b + g] = (byte)c[d + g];
            }
        }
        else
        {
            int h;
            for (h = 0; h < e; h++)
            {
                a[b + h] = (byte)c[d + h];
            }
        }
    }

    /// <summary>
    /// The grow test and the new length use e alone; then Array.Copy moves e bytes from c at d to a
    /// at b.
    /// </summary>
    public static void CopyByteRange(ref byte[] a, int b, byte[] c, int d, int e)
    {
        bool f;
        f = a.Length < e; if (f)
        {
            System.Array.Resize<byte>(ref a, e);
            System.Array.Copy(c, d, a, b, e);
        }
        else
        {
            System.Array.Copy(c, d, a, b, e);
        }
    }

    /// <summary>
    /// c and d are a start index and an exclusive end index, not a count: elements c through d - 1
    /// go to the same positions in a.
    /// </summary>
    public static void CopyUShortRange(ushort[] a, ushort[] b, int c, int d)
    {
        int e;
        for (e = c; e < d; e++)
        {
            a[e] = b[e];
        }
    }

    /// <summary>
    /// Same index-for-index copy over uint arrays, with d as the exclusive end.
    /// </summary>
    public static void CopyUIntRange(uint[] a, uint[] b, int c, int d)
    {
        int e;
        for (e = c; e < d; e++)
        {
            a[e] = b[e];
        }
    }

    /// <summary>
    /// Each byte at c through d - 1 becomes the char with the same code, 0 to 255, at the same
    /// index.
    /// </summary>
    public static void WidenBytesToChars(char[] a, byte[] b, int c, int d)
    {
        int e;
        for (e = c; e < d; e++)
        {
            a[e] = (char)b[e];
        }
    }

    public static int GetLength(string a)
    {
        return a.Length;
    }

    /// <summary>
    /// Builds a new string instance from a's characters instead of returning a itself.
    /// </summary>
    public static string CloneString(string a)
    {
        return new string(a.ToCharArray());
    }

    /// <summary>
    /// Drops the first b characters; a b larger than a's length throws.
    /// </summary>
    public static string SkipChars(string a, int b)
    {
        return a.Remove(0, b);
    }

    /// <summary>
    /// True whenever CompareStatus is not 0, the opposite of IsEqual.
    /// </summary>
    public static bool IsNotEqual(string a, string b)
    {
        int c;
        c = TextUtilities.CompareStatus(a, b);
        if (c != 0)
        {
            bool d;
            d = true; return d;
        }
        return false;
    }

    /// <summary>
    /// Fills a with b by setting up to 32 slots one by one and then copying the filled prefix
    /// forward in doubling chunks; the incoming c is overwritten. Example for length 100: slots 0
    /// to 31 are set, then 32 slots are copied to 32, then min(64, 36) = 36 slots to 64, leaving f
    /// = 128 and ending the loop. An empty array does nothing.
    /// </summary>
    public static void FillCharsDoubling(ref char[] a, char b, int c)
    {
        bool d;
        d = a == null; if (d)
        {
            throw new System.ArgumentNullException(StringResources.GetString(922928715));
        }

        int e = 32;

        int f = 0;

        c = System.Math.Min(e, a.Length);

        while (f < c)
        {
            a[f++] = b;
        }

        c = a.Length;

        while (f < c)
        {
            // e equals f on every pass, so each copy reads only slots already filled and is capped
            // at the c - f slots left.
            System.Array.Copy(a, 0, a, f, System.Math.Min(e, c - f));
            f += e;
            e *= 2;
        }
    }

    /// <summary>
    /// Fills indexes b through b + d - 1; a must hold b + d items.
    /// </summary>
    public static void FillCharRange(ref char[] a, int b, char c, int d)
    {
        int e;
        for (e = b; e < b + d; e++)
        {
            a[e] = c;
        }
    }

    /// <summary>
    /// Writes the low byte of c to every index from 0 through b + d - 1, starting at index 0 and
    /// not at b.
    /// </summary>
    public static void FillByteRange(ref byte[] a, int b, char c, int d)
    {
        int e;
        for (e = 0; e < b + d; e++)
        {
            a[e] = (byte)c;
        }
    }

    /// <summary>
    /// Every numeric field takes b and Text becomes a new char array of length b, so b = 0 sets
    /// every count to zero and leaves an empty Text array.
    /// </summary>
    public static void ResetState(ref TextBlockData a, uint b, int c)
    {
        a.Code = (int)b;
        a.Flags = b;
        a.Handle = b;
        a.Width = b;
        a.Height = b;
        a.Length = b;
        a.Margin = b;
        a.Text = new char[b];
        a.LineCount = b;
        a.Indent = b;
        a.Spacing = b;
        a.Offset = b;
        a.Padding = b;
    }

     /// <summary>
     /// Assigns b to each of the 34 counters, Counter1 through Counter34.
     /// </summary>
     public static void SetAllOffsets(ref CounterBlock a, long b)
    {
        a.Counter1 = b;
        a.Counter2 = b;
        a.Counter3 = b;
        a.Counter4 = b;
        a.Counter5 = b;
        a.Counter6 = b;
        a.Counter7 = b;
        a.Counter8 = b;
        a.Counter9 = b;
        a.Counter10 = b;
        a.Counter11 = b;
        a.Counter12 = b;
        a.Counter13 = b;
        a.Counter14 = b;
        a.Counter15 = b;
        a.Counter16 = b;
        a.Counter17 = b;
        a.Counter18 = b;
        a.Counter19 = b;
        a.Counter20 = b;
        a.Counter21 = b;
        a.Counter22 = b;
        a.Counter23 = b;
        a.Counter24 = b;
        a.Counter25 = b;
        a.Counter26 = b;
        a.Counter27 = b;
        a.Counter28 = b;
        a.Counter29 = b;
        a.Counter30 = b;
        a.Counter31 = b;
        a.Counter32 = b;
        a.Counter33 = b;
        a.Counter34 = b;
    }

    /// <summary>
    /// Reads up to c bytes from b as characters and stops at the first one that is not whitespace,
    /// a digit or '-'. Newlines are dropped and other whitespace is kept. The text then goes
    /// through a regular expression from StringResources, and only the first match is kept. When
    /// the scanned text held a '-', another StringResources string is put in front of that match.
    /// </summary>
    public static string ExtractNumber(byte[] a, int b, int c)
    {
        string d = string.Empty;

        int e;
        for (e = b; e < b + c; e++)
        {
            char f = System.Convert.ToChar(a[e]);
            bool g;
            g = !char.IsWhiteSpace(f) && !char.IsDigit(f) && f != '-'; if (g)
            {
                break;
            }
            bool j;
            j = f != '\n'; if (j)
            {
                string k = f.ToString();
                d += k;
            }
        }

        bool l;
        l = d.Contains('-'); if (l)
        {
            d = System.Text.RegularExpressions.Regex.Match(d, StringResources.GetString(922928704)).Value;
            d = StringResources.GetString(923172393) + d;
        }
        else
        {
            d = System.Text.RegularExpressions.Regex.Match(d, StringResources.GetString(922928704)).Value;
        }

        return d;
    }

    /// <summary>
    /// Collects digits, '.' and '-' from index b to the end of a, stops at the first ',', and skips
    /// any other byte; for example, the bytes of "12 .5,7" give "12.5".
    /// </summary>
    public static string ExtractDecimal(byte[] a, int b)
    {
        string c = string.Empty;

        int d;
        for (d = b; d < a.Length; d++)
        {
            char e = System.Convert.ToChar(a[d]);
            bool f;
            f = char.IsDigit(e); if (f)
            {
                string g = e.ToString();
                c += g;
                continue;
            }
            bool h;
            h = e == '.'; if (h)
            {
                string g = e.ToString();
                c += g;
                continue;
            }
            bool i;
            i = e == '-'; if (i)
            {
                string g = e.ToString();
                c += g;
                continue;
            }
            bool j;
            j = e == ','; if (j)
            {
                break;
            }
        }

        return c;
    }

    public static ushort GetUnitValue()
    {
        return 1;
    }

    /// <summary>
    /// Appends each byte's numeric value as decimal text, so bytes 1 and 23 give "123". It then
    /// keeps only the digits and converts them with Convert.ToUInt64, which throws on a value too
    /// large for ulong. c must be at least 1 because d[0] is read.
    /// </summary>
    public static ulong ParseUnsigned(byte[] a, int b, int c)
    {
        string d = string.Empty;

        int e;
        for (e = b; e < b + c; e++)
        {
            d += a[e].ToString();
        }

        bool f;
        f = d[0] == '-'; if (f)
        {
            d = new string(d.Where(char.IsDigit).ToArray());
            d = StringResources.GetString(923172393) + d;
            return (ulong)System.Convert.ToInt64(d);
        }
        else
        {
            d = new string(d.Where(char.IsDigit).ToArray());
            return System.Convert.ToUInt64(d);
        }
    }

    public static char[] PickSecond(char[] a, char[] b)
    {

        return b;
    }

    /// <summary>
    /// Copies the first c characters from a into b; a is the source and b the destination.
    /// </summary>
    public static void CopyChars(char[] a, char[] b, int c)
    {
        int d;
        for (d = 0; d < c; d++)
        {
            b[d] = a[d];
        }
    }

    /// <summary>
    /// Each char keeps only its low 8 bits in b.
    /// </summary>
    public static void NarrowChars(char[] a, byte[] b, int c)
    {
        int d;
        for (d = 0; d < c; d++)
        {
            b[d] = (byte)a[d];
        }
    }

    public static string Concatenate(string a, string b)
    {
        return a + b;
    }

    /// <summary>
    /// Returns a's characters followed by the d characters of b starting at c; a = "ab", b = "xyz",
    /// c = 1, d = 2 gives "abyz".
    /// </summary>
    public static string JoinChars(char[] a, char[] b, int c, int d)
    {
        string e = string.Empty;

        int f;
        for (f = c; f < c + d; f++)
        {
            e += b[f];
        }

        return TextUtilities.Concatenate(new string(a), e);
    }

    /// <summary>
    /// When b occurs past index 0, a is cut to the part before it and the rest, starting with b
    /// itself, is returned: "key=val" with '=' leaves a = "key" and returns "=val". If b is missing
    /// or first, a is unchanged and null is returned.
    /// </summary>
    public static string SplitAtChar(ref string a, char b)
    {
        int c;
        c = a.IndexOf(b); if (c > 0)
        {
            string d = string.Empty;

            d = a.Substring(0, a.IndexOf(b));

            string e = a.Substring(a.IndexOf(b), a.Length - a.IndexOf(b));
            a = d;

            return e;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns false for an empty array or for one holding any '\0' character, and true otherwise.
    /// </summary>
    public static bool IsNullFree(char[] a)
    {
        bool b;
        b = a.Length != 0; if (b)
        {
            int c;
            for (c = 0; c < a.Length; c++)
            {
                bool d;
                d = a[c] == 0; if (d)
                {
                    bool e;
                    e = false; return e;
                }
            }

            bool f;
            f = true; return f;
        }
        bool g;
        g = false; return g;
    }

        /// <summary>
        /// Records a in DwgReader.LastVersion on every call, then returns true only when the
        /// integer value of b.LeftTree is below that of a.
        /// </summary>
        public static bool CheckLimit(FormatVersion a, WriteContext b)
    {
        DwgReader.LastVersion = a;

        bool c;
        c = (int)b.LeftTree < (int)a; if (c)
        {
            bool d;
            d = true; return d;
        }
        bool e;
        e = false; return e;
    }

    /// <summary>
    /// Copies the integer value of a.LeftTree into the static BlockEncoder.ReadCount.
    /// </summary>
    public static void StoreLimit(WriteContext a)
    {
        BlockEncoder.ReadCount = (uint)a.LeftTree;
    }

    /// <summary>
    /// Buffer.BlockCopy takes the source first, so c at d is copied into a at b, and e counts
    /// bytes.
    /// </summary>
    public static void CopyBytes(byte[] a, int b, byte[] c, int d, int e)
    {
        System.Buffer.BlockCopy(c, d, a, b, e);
    }

    /// <summary>
    /// Removes a run starting at the first '\0', its length equal to the total number of nulls, and
    /// replaces a with the result: "ab\0\0c" becomes "abc". An array with no null keeps its
    /// contents.
    /// </summary>
    public static void TrimNulls(ref char[] a)
    {
        bool b;
        b = a.Contains(System.Convert.ToChar(0)); if (b)
        {
            string c = new string(a);

            int d = c.IndexOf(System.Convert.ToChar(0));
            c = c.Remove(d, c.ToCharArray().Count(x => x == System.Convert.ToChar(0)));
            a = c.ToCharArray();
        }
    }

    public static int GetClassesNotFoundCode()
    {
        return System.Convert.ToInt32(DwgErrorCode.DWG_ERR_CLASSESNOTFOUND);
    }

    /// <summary>
    /// Multiplies by 90 and divides by CodeTables.HalfPi, so an input equal to HalfPi returns 90
    /// and twice that returns 180.
    /// </summary>
    public static double ScaleAngle(double a)
    {
        return (a * 90.0) / CodeTables.HalfPi;
    }

    /// <summary>
    /// Null and zero-length arrays both count as empty.
    /// </summary>
    public static bool IsEmptyArray(string[] a)
    {
        bool b;
        b = a == null; if (b)
        {
            bool c;
            c = true; return c;
        }
        bool d;
        
        if (a.Length >= 1) d = false; else d = true; return d;
    }

    /// <summary>
    /// b is the caller's count and is passed by ref: d goes into slot b, and b then rises by one.
    /// </summary>
    public static void AppendItem(FontFile a, ref uint b, Frame2[] c, Frame2 d)
    {
        System.Array.Resize<Frame2>(ref c, (int)b + 1);

        c[(int)b] = d;

        b++;
    }

    /// <summary>
    /// Counts positions below b's length where a and b hold the same character; "abc" against "abd"
    /// gives 2. An empty a or b gives 0, and a must be at least as long as b.
    /// </summary>
    public static uint CountMatches(char[] a, char[] b)
    {
        uint c = 0;

        bool d;
        d = a.Length == 0; if (d == false)
        {
            bool e;
            e = b.Length == 0; if (e == false)
            {
                uint f;
                for (f = 0; f < b.Length; f++)
                {
                    bool g;
                    g = a[f] == b[f]; if (g)
                    {
                        c++;
                    }
                }
            }
        }

        return c;
    }

    /// <summary>
    /// Uses the integer value of a directly as an index into SourceInfos; values of 30 and above
    /// return null instead of a row.
    /// </summary>
    public static ImportedSourceInfo GetResultEntry(FormatVersion a)
    {
        bool b;
        
        if ((int)a < 30) b = true; else b = false; if (b)
        {
            ImportedSourceInfo c;
            c = SourceInfos[(int)a]; return c;
        }
        return null;
    }

    /// <summary>
    /// Advances ErrorCount, then prints the running number and a in red between two StringResources
    /// strings. Afterward the color is set to White, not back to whatever it was before.
    /// </summary>
    public static void LogError(string a)
    {
        TextUtilities.ErrorCount++;

        System.Console.ForegroundColor = System.ConsoleColor.Red;

        System.Console.WriteLine(StringResources.GetString(922928694) + TextUtilities.ErrorCount + StringResources.GetString(922928680) + a);

        System.Console.ForegroundColor = System.ConsoleColor.White;
    }

    /// <summary>
    /// Same pattern as LogError, using InfoCount and green.
    /// </summary>
    public static void LogInfo(string a)
    {
        TextUtilities.InfoCount++;

        System.Console.ForegroundColor = System.ConsoleColor.Green;

        System.Console.WriteLine(StringResources.GetString(922928669) + TextUtilities.InfoCount + StringResources.GetString(922928680) + a);

        System.Console.ForegroundColor = System.ConsoleColor.White;
    }
}
