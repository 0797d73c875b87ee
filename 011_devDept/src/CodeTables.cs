static partial class CodeTables
{
    /// <summary>
    /// Resolved once during type initialization. The first access to any CodeTables static runs
    /// every field initializer in textual order, including each StringResources.GetString call in
    /// the tables below.
    /// </summary>
    public static string DefaultText = StringResources.GetString(922927874);
    public static double HalfPi = System.Math.PI / 2;

    /// <summary>
    /// These sizes are mutable public static fields, not constants. Each read goes through the
    /// field, so a reassignment anywhere is seen by every later reader. Each value must fit UInt16,
    /// which is 0 to 65535.
    /// </summary>
    public static System.UInt16 RecordSize001 = 0;
    public static System.UInt16 RecordSize002 = 200;
    public static System.UInt16 RecordSize003 = 0;
    public static System.UInt16 RecordSize004 = 56;
    public static System.UInt16 RecordSize005 = 0;
    public static System.UInt16 RecordSize006 = 0;
    public static System.UInt16 RecordSize007 = 8;
    public static System.UInt16 RecordSize008 = 8;
    public static System.UInt16 RecordSize009 = 8;
    public static System.UInt16 RecordSize010 = 8;
    public static System.UInt16 RecordSize011 = 8;
    public static System.UInt16 RecordSize012 = 8;
    public static System.UInt16 RecordSize013 = 8;
    public static System.UInt16 RecordSize014 = 8;
    public static System.UInt16 RecordSize015 = 8;
    public static System.UInt16 RecordSize016 = 8;
    public static System.UInt16 RecordSize017 = 8;
    public static System.UInt16 RecordSize018 = 8;
    public static System.UInt16 RecordSize019 = 8;
    public static System.UInt16 RecordSize020 = 8;
    public static System.UInt16 RecordSize021 = 8;
    public static System.UInt16 RecordSize022 = 8;
    public static System.UInt16 RecordSize023 = 1;
    public static System.UInt16 RecordSize024 = 2;
    public static System.UInt16 RecordSize025 = 8;
    public static System.UInt16 RecordSize026 = 48;
    public static System.UInt16 RecordSize027 = 24;
    public static System.UInt16 RecordSize028 = 16;
    public static System.UInt16 RecordSize029 = 16;
    public static System.UInt16 RecordSize030 = 576;
    public static System.UInt16 RecordSize031 = 120;
    public static System.UInt16 RecordSize032 = 32;
    public static System.UInt16 RecordSize033 = 80;
    public static System.UInt16 RecordSize034 = 40;
    public static System.UInt16 RecordSize035 = 96;
    public static System.UInt16 RecordSize036 = 160;
    public static System.UInt16 RecordSize037 = 64;
    public static System.UInt16 RecordSize038 = 296;
    public static System.UInt16 RecordSize039 = 32;
    public static System.UInt16 RecordSize040 = 80;
    public static System.UInt16 RecordSize041 = 48;
    public static System.UInt16 RecordSize042 = 32;
    public static System.UInt16 RecordSize043 = 16;
    public static System.UInt16 RecordSize044 = 48;
    public static System.UInt16 RecordSize045 = 192;
    public static System.UInt16 RecordSize046 = 40;
    public static System.UInt16 RecordSize047 = 24;
    public static System.UInt16 RecordSize048 = 48;
    public static System.UInt16 RecordSize049 = 40;
    public static System.UInt16 RecordSize050 = 632;
    public static System.UInt16 RecordSize051 = 104;
    public static System.UInt16 RecordSize052 = 8;
    public static System.UInt16 RecordSize053 = 144;
    public static System.UInt16 RecordSize054 = 64;
    public static System.UInt16 RecordSize055 = 144;
    public static System.UInt16 RecordSize056 = 16;
    public static System.UInt16 RecordSize057 = 128;
    public static System.UInt16 RecordSize058 = 32;
    public static System.UInt16 RecordSize059 = 488;
    public static System.UInt16 RecordSize060 = 216;
    public static System.UInt16 RecordSize061 = 96;
    public static System.UInt16 RecordSize062 = 48;
    public static System.UInt16 RecordSize063 = 1056;
    public static System.UInt16 RecordSize064 = 384;
    public static System.UInt16 RecordSize065 = 112;
    public static System.UInt16 RecordSize066 = 296;
    public static System.UInt16 RecordSize067 = 8;
    public static System.UInt16 RecordSize068 = 48;
    public static System.UInt16 RecordSize069 = 120;
    public static System.UInt16 RecordSize070 = 32;
    public static System.UInt16 RecordSize071 = 680;
    public static System.UInt16 RecordSize072 = 32;
    public static System.UInt16 RecordSize073 = 8;
    public static System.UInt16 RecordSize074 = 8;
    internal static int BufferLimit = 160;
    internal static int BufferStep = 16;
    internal static int BufferBase = 144;
    public static System.UInt16 RecordSize078 = 32;
    public static System.UInt16 RecordSize079 = 456;
    public static System.UInt16 RecordSize080 = 472;
    public static System.UInt16 RecordSize081 = 32;
    public static System.UInt16 RecordSize082 = 32;
    public static System.UInt16 RecordSize083 = 48;
    public static System.UInt16 RecordSize084 = 16;
    public static System.UInt16 RecordSize085 = 96;
    public static System.UInt16 RecordSize086 = 72;
    public static System.UInt16 RecordSize087 = 24;
    public static System.UInt16 RecordSize088 = 144;
    public static System.UInt16 RecordSize089 = 112;
    public static System.UInt16 RecordSize090 = 112;
    public static System.UInt16 RecordSize091 = 40;
    public static System.UInt16 RecordSize092 = 32;
    public static System.UInt16 RecordSize093 = 200;
    public static System.UInt16 RecordSize094 = 72;
    public static System.UInt16 RecordSize095 = 112;
    public static System.UInt16 RecordSize096 = 272;
    public static System.UInt16 RecordSize097 = 312;
    public static System.UInt16 RecordSize098 = 312;
    public static System.UInt16 RecordSize099 = 248;
    public static System.UInt16 RecordSize100 = 280;
    public static System.UInt16 RecordSize101 = 272;
    public static System.UInt16 RecordSize102 = 248;
    public static System.UInt16 RecordSize103 = 168;
    public static System.UInt16 RecordSize104 = 120;
    public static System.UInt16 RecordSize105 = 72;
    public static System.UInt16 RecordSize106 = 88;
    public static System.UInt16 RecordSize107 = 192;
    public static System.UInt16 RecordSize108 = 616;
    public static System.UInt16 RecordSize109 = 504;
    public static System.UInt16 RecordSize110 = 24;
    public static System.UInt16 RecordSize111 = 8;
    public static System.UInt16 RecordSize112 = 8;
    public static System.UInt16 RecordSize113 = 24;
    public static System.UInt16 RecordSize114 = 140;
    public static System.UInt16 RecordSize115 = 12;
    public static System.UInt16 RecordSize116 = 64;
    public static System.UInt16 RecordSize117 = 120;
    public static System.UInt16 RecordSize118 = 56;
    public static System.UInt16 RecordSize119 = 296;
    public static System.UInt16 RecordSize120 = 272;
    public static System.UInt16 RecordSize121 = 16;
    public static System.UInt16 RecordSize122 = 32;
    public static System.UInt16 RecordSize123 = 16;
    public static System.UInt16 RecordSize124 = 24;
    public static System.UInt16 RecordSize125 = 56;
    public static System.UInt16 RecordSize126 = 112;
    public static System.UInt16 RecordSize127 = 272;
    public static System.UInt16 RecordSize128 = 232;
    public static System.UInt16 RecordSize129 = 112;
    public static System.UInt16 RecordSize130 = 104;
    public static System.UInt16 RecordSize131 = 24;
    public static System.UInt16 RecordSize132 = 472;
    public static System.UInt16 RecordSize133 = 96;
    public static System.UInt16 RecordSize134 = 152;
    public static System.UInt16 RecordSize135 = 40;
    public static System.UInt16 RecordSize136 = 56;
    public static System.UInt16 RecordSize137 = 32;
    public static System.UInt16 RecordSize138 = 80;
    public static System.UInt16 RecordSize139 = 136;
    public static System.UInt16 RecordSize140 = 40;
    public static System.UInt16 RecordSize141 = 40;
    public static System.UInt16 RecordSize142 = 96;
    public static System.UInt16 RecordSize143 = 104;
    public static System.UInt16 RecordSize144 = 56;
    public static System.UInt16 RecordSize145 = 64;
    public static System.UInt16 RecordSize146 = 40;
    public static System.UInt16 RecordSize147 = 24;
    public static System.UInt16 RecordSize148 = 384;
    /// <summary>
    /// Static initializers run top to bottom, so LargeValue already holds 1.0E300 when the next
    /// lines read it. If it were moved below them, it would still be 0 at that point, and
    /// HugeSingle and every value derived from it would come out 0.
    /// </summary>
    public static double LargeValue = 1.0E300;
    /// <summary>
    /// 1.0E300 * 1.0E300 = 1.0E600, which exceeds double's maximum of about 1.8E308. Under IEEE 754
    /// the product becomes +Infinity, and the float cast keeps it as float.PositiveInfinity.
    /// </summary>
    public static float HugeSingle = (float)(LargeValue * LargeValue);
    /// <summary>
    /// Widening float infinity gives double.PositiveInfinity. The two copy fields below receive the
    /// same infinity in their own types.
    /// </summary>
    public static double HugeDouble = HugeSingle;
    public static float HugeSingleCopy = HugeSingle;
    public static double HugeDoubleCopy = HugeSingle;
    /// <summary>
    /// Infinity times zero is NaN under IEEE 754, so this holds float.NaN. NaN is unequal to
    /// everything, itself included, so test it with float.IsNaN rather than ==.
    /// </summary>
    public static float NaNSingle = (float)(HugeSingle * 0.0f);
    public static bool Flag = true;

    /// <summary>
    /// Thirty-one names, each fetched from StringResources when the type initializes. Readonly
    /// fixes only the array reference, not its elements.
    /// </summary>
    public static readonly string[] NameTable =
    {
        StringResources.GetString(922927851),
        StringResources.GetString(922930467),
        StringResources.GetString(922930409),
        StringResources.GetString(922930353),
        StringResources.GetString(922930297),
        StringResources.GetString(922930240),
        StringResources.GetString(922930177),
        StringResources.GetString(922930120),
        StringResources.GetString(922930061),
        StringResources.GetString(922930002),
        StringResources.GetString(922929943),
        StringResources.GetString(922929886),
        StringResources.GetString(922929829),
        StringResources.GetString(922929772),
        StringResources.GetString(922929719),
        StringResources.GetString(922929662),
        StringResources.GetString(922929607),
        StringResources.GetString(922929548),
        StringResources.GetString(922929489),
        StringResources.GetString(922929420),
        StringResources.GetString(922929365),
        StringResources.GetString(922929306),
        StringResources.GetString(922929251),
        StringResources.GetString(922929192),
        StringResources.GetString(922929137),
        StringResources.GetString(922929078),
        StringResources.GetString(922929019),
        StringResources.GetString(922928953),
        StringResources.GetString(922928887),
        StringResources.GetString(922928821),
        StringResources.GetString(922927838)
    };

    /// <summary>
    /// Forty entries in which several resource ids recur (923151892 appears many times). Positions
    /// therefore do not carry unique names, and a name maps back to several indexes.
    /// </summary>
    public static readonly string[] KindNames =
    {
        StringResources.GetString(923162260),
        StringResources.GetString(922927825),
        StringResources.GetString(923151831),
        StringResources.GetString(922927817),
        StringResources.GetString(923159821),
        StringResources.GetString(923151892),
        StringResources.GetString(923151884),
        StringResources.GetString(923151876),
        StringResources.GetString(923151892),
        StringResources.GetString(923151892),
        StringResources.GetString(923151892),
        StringResources.GetString(922927808),
        StringResources.GetString(922927808),
        StringResources.GetString(923151892),
        StringResources.GetString(923159821),
        StringResources.GetString(923159821),
        StringResources.GetString(923151831),
        StringResources.GetString(923151892),
        StringResources.GetString(922927799),
        StringResources.GetString(923151892),
        StringResources.GetString(923159821),
        StringResources.GetString(923151892),
        StringResources.GetString(923151876),
        StringResources.GetString(922927825),
        StringResources.GetString(923159821),
        StringResources.GetString(923151892),
        StringResources.GetString(923159821),
        StringResources.GetString(922927790),
        StringResources.GetString(923151884),
        StringResources.GetString(923151876),
        StringResources.GetString(923151892),
        StringResources.GetString(923151876),
        StringResources.GetString(922927781),
        StringResources.GetString(922927771),

        StringResources.GetString(923151876),
        StringResources.GetString(922927761),

        StringResources.GetString(923151876),
        StringResources.GetString(922927761),
        StringResources.GetString(922927825),
        StringResources.GetString(922927808)
    };

    /// <summary>
    /// The collection initializer calls Add for every pair. If two resource ids ever yield the same
    /// string, the type initializer throws and every later CodeTables access fails with
    /// TypeInitializationException. Several keys share one char value, which Dictionary allows. All
    /// values here fit in one byte.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<string, char> CharLookup = new System.Collections.Generic.Dictionary<string, char>()
{
    {StringResources.GetString(922927753), ((char)0b0)},
    {StringResources.GetString(922894083), ((char)0b1000)},
    {StringResources.GetString(922893993), ((char)0x10)},
    {StringResources.GetString(922893828), ((char)32)},

    {StringResources.GetString(923160805),((char)0x01)},
    {StringResources.GetString(922928128),((char)0x02)},
    {StringResources.GetString(922927739),((char)0x03)},
    {StringResources.GetString(922927730),((char)0x04)},

    {StringResources.GetString(922894110),((char)0x02)},
    {StringResources.GetString(922894101),((char)0x02)},
    {StringResources.GetString(922927718),((char)0x02)},

    {StringResources.GetString(922893643),((char)0x40)},
    {StringResources.GetString(922927708),((char)0x40)},
    {StringResources.GetString(922894092),((char)0x02)},

    {StringResources.GetString(922927699),((char)0x01)},
    {StringResources.GetString(922927690),((char)0x01)},
    {StringResources.GetString(922927680),((char)16)},
    {StringResources.GetString(922927671),((char)0x02)},
    {StringResources.GetString(922927662),((char)0x12)},

    {StringResources.GetString(923160620),((char)0x02)},
    {StringResources.GetString(922927653),((char)0x01)},
    {StringResources.GetString(922927644),((char)0x02)},
    {StringResources.GetString(922927634),((char)0x04)},
    {StringResources.GetString(922927623),((char)0x08)},

    {StringResources.GetString(922927610),((char)0x01)},
    {StringResources.GetString(922927601),((char)0x02)},
    {StringResources.GetString(922927592),((char)0x01)},
    {StringResources.GetString(922927583),((char)0x0A)},

    {StringResources.GetString(922928138),((char)0x03)},
    {StringResources.GetString(922927573),((char)0x04)},
    {StringResources.GetString(922927559),((char)0x04)},
    {StringResources.GetString(922927548),((char)0x02)},

    {StringResources.GetString(922927538),((char)0x04)},
    {StringResources.GetString(922927528),((char)0x80)},
    {StringResources.GetString(922927518),((char)196)},
    {StringResources.GetString(922927508),((char)0x04)},
    {StringResources.GetString(922927498),((char)0x06)},
    {StringResources.GetString(922927488),((char)0x04)},
    {StringResources.GetString(922927478),((char)0x06)},
    {StringResources.GetString(922927468),((char)0x08)},
    {StringResources.GetString(922927458),((char)0x40)}
};

    #region Methods
    /// <summary>
    /// Walks ascending thresholds in order. Each `&lt;=` test relies on the earlier tests having
    /// already excluded smaller codes, so reordering the checks changes the result. Examples: 10
    /// gives Point3D, 40 gives Double, 70 gives Int16, 150 gives Int64.
    /// </summary>
    public static CodeTables.CodeCategory ClassifyCode(System.Int16 a)
    {
        // Every negative code is a Handle.
        if (a < 0)
            return CodeTables.CodeCategory.Handle;
        // 0 to 4 are String, 5 alone is Handle, and 6 to 9 are String again.
        if (a <= 4)
            return CodeTables.CodeCategory.String;
        if (a == 5)
            return CodeTables.CodeCategory.Handle;
        if (a <= 9)
            return CodeTables.CodeCategory.String;
        if (a <= 37)
            return CodeTables.CodeCategory.Point3D;
        if (a <= 59)
            return CodeTables.CodeCategory.Double;
        if (a <= 79)
            return CodeTables.CodeCategory.Int16;
        if (a <= 99)
            return CodeTables.CodeCategory.Int32;
        if (a <= 102)
            return CodeTables.CodeCategory.String;
        // 103 and 104 are None, 105 alone is Handle, and 106 to 109 are None.
        if (a <= 104)
            return CodeTables.CodeCategory.None;
        if (a == 105)
            return CodeTables.CodeCategory.Handle;
        if (a <= 109)
            return CodeTables.CodeCategory.None;
        if (a <= 149)
            return CodeTables.CodeCategory.Double;
        if (a <= 169)
            return CodeTables.CodeCategory.Int64;
        if (a <= 179)
            return CodeTables.CodeCategory.Int16;
        if (a <= 209)
            return CodeTables.CodeCategory.None;
        if (a <= 239)
            return CodeTables.CodeCategory.Double;
        if (a <= 269)
            return CodeTables.CodeCategory.None;
        if (a <= 279)
            return CodeTables.CodeCategory.Int16;
        if (a <= 289)
            return CodeTables.CodeCategory.Byte;
        if (a <= 299)
            return CodeTables.CodeCategory.Bool;
        if (a <= 309)
            return CodeTables.CodeCategory.String;
        if (a <= 319)
            return CodeTables.CodeCategory.Chunk;
        if (a <= 329)
            return CodeTables.CodeCategory.Handle;
        if (a <= 369)
            return CodeTables.CodeCategory.ObjectId;
        if (a <= 389)
            return CodeTables.CodeCategory.Int16;
        if (a <= 399)
            return CodeTables.CodeCategory.Handle;
        if (a <= 409)
            return CodeTables.CodeCategory.Int16;
        if (a <= 419)
            return CodeTables.CodeCategory.String;
        if (a <= 429)
            return CodeTables.CodeCategory.Int32;
        if (a <= 439)
            return CodeTables.CodeCategory.String;
        if (a <= 459)
            return CodeTables.CodeCategory.Int32;
        if (a <= 469)
            return CodeTables.CodeCategory.Double;
        if (a <= 479)
            return CodeTables.CodeCategory.String;
        // The whole gap from 480 to 998 maps to None.
        if (a <= 998)
            return CodeTables.CodeCategory.None;
        if (a == 999)
            return CodeTables.CodeCategory.String;
        // Once 999 is taken, 1000 to 1003 fall through to String, 1004 alone is Chunk, and 1005 to
        // 1009 are String.
        if (a == 1004)
            return CodeTables.CodeCategory.Chunk;
        if (a <= 1009)
            return CodeTables.CodeCategory.String;
        if (a <= 1059)
            return CodeTables.CodeCategory.Double;
        if (a <= 1070)
            return CodeTables.CodeCategory.Int16;
        if (a == 1071)
            return CodeTables.CodeCategory.Int32;

        // Reached by every code above 1071, up to Int16.MaxValue.
        return CodeTables.CodeCategory.None;
    }

    /// <summary>
    /// Builds nine fresh 16-byte arrays on every call and returns the one at the enum's integer
    /// value. Because the array is new each time, a caller that edits the returned bytes does not
    /// affect later calls. An enum value outside 0 to 8 throws IndexOutOfRangeException.
    /// </summary>
    public static byte[] GetKeyBytes(CodeTables.KeyIndex a)
    {
        byte[][] keys =
        {
            new byte[16],
            new byte[16],
            new byte[16],
            new byte[16],
            new byte[16],
            new byte[16],
            new byte[16],
            new byte[16],
            new byte[16]
        };

        return keys[(int)a];
    }

    /// <summary>
    /// Copies data[from] through data[to - 1] and decodes them as ASCII. Example: from = 2, to = 5
    /// copies three bytes and returns three chars. A to beyond data's length throws
    /// IndexOutOfRangeException during the copy.
    /// </summary>
    public static char[] ToAsciiChars(int from, int to, ref byte[] data)
    {
        byte[] b = new byte[System.Math.Abs(to - from)];

        if (b.Length != 0)
        {
            for (int i = from; i < to; i++)
            {
                // The buffer is indexed from zero, so the offset is i - from.
                b[i - from] = data[i];
            }

            // Encoding.ASCII's default fallback turns each byte above 127 into '?'.
            System.Text.Encoding ASCII = System.Text.Encoding.ASCII;
            return ASCII.GetChars(b);
        }

        // Equal from and to give null, not an empty array, so callers must check for null.
        return null;
    }

    /// <summary>
    /// Every version helper in this class first writes its first argument into the static
    /// DwgReader.LastVersion. Calling one is therefore never free of side effects, and the most
    /// recent call decides what LastVersion holds. This one returns true when dum.LeftTree &gt;=
    /// the given version.
    /// </summary>
    public static bool IsAtOrAbove(FormatVersion _, WriteContext dum)
    {
        DwgReader.LastVersion = _;

        if (dum.LeftTree >= _)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Delegates unchanged, so it gives the same result and performs the same LastVersion write.
    /// </summary>
    public static bool IsAtOrAboveCopy(FormatVersion _, WriteContext dum)
    {
        return CodeTables.IsAtOrAbove(_, dum);
    }

    /// <summary>
    /// True only when dum.LeftTree equals the given version exactly.
    /// </summary>
    public static bool IsEqualLimit(FormatVersion _, WriteContext dum)
    {
        DwgReader.LastVersion = _;

        if (dum.LeftTree == _)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when dum.LeftTree &lt;= the given version, equality included.
    /// </summary>
    public static bool IsAtOrBelow(FormatVersion _, WriteContext dum)
    {
        DwgReader.LastVersion = _;

        if (dum.LeftTree <= _)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// char.IsNumber accepts any Unicode numeric character, not only 0 to 9; '½' also qualifies.
    /// Such characters are written as themselves.
    /// </summary>
    public static void WriteChar(char ch)
    {
        if (char.IsNumber(ch))
        {
            Log2.LogWriter1.Write(ch);
        }
        else
        {
            Log2.LogWriter1.Write((int)((byte)ch));
        }
    }

    /// <summary>
    /// Chooses an output form from the exact runtime type, so a null argument throws
    /// NullReferenceException at GetType. A boxed float or long matches none of the typed branches
    /// and ends in the final one.
    /// </summary>
    public static void WriteObject(System.Object obj)
    {
        System.Type at = obj.GetType();

        if (at.Equals(typeof(double)))
        {
            if (!obj.ToString().Contains(StringResources.GetString(923163917)))
            {
                Log2.LogWriter1.Write(System.Convert.ToDouble(obj).ToString(StringResources.GetString(922927446)));
                return;
            }
            else
            {
                // Marked text is parsed as decimal with NumberStyles.Any under the current
                // culture. A magnitude outside decimal's range throws OverflowException. A result
                // of zero or less writes the format resource text itself, and a positive result
                // falls through to write obj in its default form.
                if (decimal.Parse(obj.ToString(), System.Globalization.NumberStyles.Any) <= 0)
                {
                    Log2.LogWriter1.Write(StringResources.GetString(922927446));
                    return;
                }

                Log2.LogWriter1.Write(obj);
            }
        }
        else if (at.Equals(typeof(int)))
        {
            // Only a boxed int lands here. Other integer types go to the final branch.
            Log2.LogWriter1.Write(obj);
        }
        else if ((at.Equals(typeof(string)) && (!obj.ToString().Contains(StringResources.GetString(923207695)))) || (at.Equals(typeof(char))))
        {
            // Strings lacking the second marker, and all chars, are wrapped in the same resource
            // text on both sides, written in two separate Write calls.
            Log2.LogWriter1.Write((StringResources.GetString(923202608)) + (obj));
            Log2.LogWriter1.Write(StringResources.GetString(923202608));
        }
        else
        {
            // Handles every remaining type, plus strings that do contain the second marker.
            Log2.LogWriter1.Write(obj);
        }
    }

    /// <summary>
    /// Strict form: true only when dum.LeftTree &lt; the given version, so equality returns false.
    /// </summary>
    public static bool IsBelowLimit(FormatVersion _, WriteContext dum)
    {
        DwgReader.LastVersion = _;

        if (dum.LeftTree < _)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Inclusive on both ends: true when the first version &lt;= dum.LeftTree &lt;= the second.
    /// Only the lower bound is written to LastVersion.
    /// </summary>
    public static bool IsWithinRange(FormatVersion _, FormatVersion _1, WriteContext dum)
    {
        DwgReader.LastVersion = _;

        if ((dum.LeftTree >= _) && (dum.LeftTree <= _1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the smaller value whatever the parameter names say: Min(5, 2) gives 2. On a tie it
    /// returns maxVal, which equals minVal anyway.
    /// </summary>
    public static int Min(int minVal, int maxVal)
    {
        if (minVal >= maxVal)
        {
            return maxVal;
        }

        return minVal;
    }
    /// <summary>
    /// Returns the larger value: Max(5, 2) gives 5 and Max(2, 5) gives 5.
    /// </summary>
    public static int Max(int minVal, int maxVal)
    {
        if (minVal <= maxVal)
        {
            return maxVal;
        }

        return minVal;
    }

    /// <summary>
    /// Returns the text from the first occurrence of searchChar onward, that character included.
    /// "ab.cd.ef" with '.' gives ".cd.ef". Null input and a missing character both return null, so
    /// callers cannot tell them apart.
    /// </summary>
    public static string SafeSuffixFrom(string input, char searchChar)
    {
        if (input != null)
        {
            int result = input.IndexOf(searchChar);

            if (result > -1)
            {
                return input.Substring(result);
            }

            return null;
        }

        return null;
    }

    /// <summary>
    /// Same result as SafeSuffixFrom, but a null input throws NullReferenceException at IndexOf
    /// instead of returning null.
    /// </summary>
    public static string SuffixFrom(string input, char searchChar)
    {
        int result = input.IndexOf(searchChar);

        if (result > -1)
        {
            return input.Substring(result);
        }

        return null;
    }

    /// <summary>
    /// Reverses the characters before searching. The match is therefore the last occurrence in the
    /// original, and the result stays reversed. "ab.cd.ef" becomes "fe.dc.ba", '.' is found at
    /// index 2, and ".dc.ba" is returned. A null array throws ArgumentNullException from
    /// Enumerable.Reverse.
    /// </summary>
    public static string ReverseSuffixFrom(char[] input, char searchChar)
    {
        string reversedInput = new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Reverse(input)));
        int result = reversedInput.IndexOf(searchChar);

        if (result > -1)
        {
            return reversedInput.Substring(result);
        }

        return null;
    }
    #endregion
}
