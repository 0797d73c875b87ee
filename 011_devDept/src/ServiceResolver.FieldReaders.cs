internal sealed partial class ServiceResolver {
    /// <summary>
    /// Maps a type name to a fresh object and stores that object in a slot of the catalog before
    /// returning it. The name is compared with each resolved resource string in turn with ==, which
    /// is ordinal and case-sensitive, and the first match wins. Each match replaces whatever object
    /// the slot held before. Slots under Entries.Primary and Entries.Secondary are mixed, so check
    /// which group a name writes to before moving a branch.
    /// </summary>
    public static object CreateInstanceByName(string name, ObjectCatalog catalog) {
        if (name == StringResources.GetString(922890933)) {
            // The assignment is itself the return value. The caller gets the same instance the
            // catalog now holds, so changes made through either reference are seen by the other.
            return catalog.Entries.Primary.Entries.RangeBounds = new RangeBounds();
        }
        if (name == StringResources.GetString(922890894)) {
            return catalog.Entries.Primary.Entries.EmptyState2 = new EmptyState2();
        }
        if (name == StringResources.GetString(922890874)) {
            return catalog.Entries.Primary.Entries.SealedMarker = new SealedMarker();
        }
        if (name == StringResources.GetString(922890842)) {
            return catalog.Entries.Primary.Entries.PropertyBlock = new PropertyBlock();
        }
        if (name == StringResources.GetString(922890810)) {
            return catalog.Entries.Primary.Entries.EmptyElement = new EmptyElement();
        }
        if (name == StringResources.GetString(922890780)) {
            return catalog.Entries.Primary.Entries.CountRecord = new CountRecord();
        }
        if (name == StringResources.GetString(922890752)) {
            return catalog.Entries.Primary.Entries.Sentinel = new Sentinel();
        }
        if (name == StringResources.GetString(922890720)) {
            return catalog.Entries.Primary.Entries.EmptyRecord = new EmptyRecord();
        }
        if (name == StringResources.GetString(922890688)) {
            return catalog.Entries.Primary.Entries.DelimitedElement = new DelimitedElement();
        }
        if (name == StringResources.GetString(922890665)) {
            return catalog.Entries.Primary.Entries.ConfigBlock4 = new ConfigBlock4();
        }
        if (name == StringResources.GetString(922890993)) {
            return catalog.Entries.Primary.Entries.LayerGroup = new LayerGroup();
        }
        if (name == StringResources.GetString(922890854)) {
            return catalog.Entries.Primary.Entries.MeasurementSet = new MeasurementSet();
        }
        if (name == StringResources.GetString(922890700)) {
            return catalog.Entries.Primary.Entries.FlagRecord = new FlagRecord();
        }
        if (name == StringResources.GetString(922890822)) {
            return catalog.Entries.Primary.Entries.WaveData = new WaveData();
        }
        if (name == StringResources.GetString(922893891)) {
            return catalog.Entries.Primary.Entries.ConfigBlock2 = new ConfigBlock2();
        }
        if (name == StringResources.GetString(922890599)) {
            return catalog.Entries.Primary.Entries.MappingBlock = new MappingBlock();
        }
        if (name == StringResources.GetString(922890913)) {
            return catalog.Entries.Primary.Entries.RecordBlock = new RecordBlock();
        }
        if (name == StringResources.GetString(922890497)) {
            return catalog.Entries.Primary.Entries.ConfigBlock = new ConfigBlock();
        }
        if (name == StringResources.GetString(922927135)) {
            return catalog.Entries.Primary.Entries.VariantBlock = new VariantBlock();
        }
        if (name == StringResources.GetString(922887252)) {
            return catalog.Entries.Primary.Entries.SceneNode2 = new SceneNode2();
        }
        if (name == StringResources.GetString(922890650)) {
            return catalog.Entries.Primary.Entries.ValueRecord = new ValueRecord();
        }
        if (name == StringResources.GetString(922931197)) {
            return catalog.Entries.Primary.Entries.AttributeBlock = new AttributeBlock();
        }
        if (name == StringResources.GetString(922887059)) {
            return catalog.Entries.Primary.Entries.ArrayContainer = new ArrayContainer();
        }
        if (name == StringResources.GetString(922890533)) {
            return catalog.Entries.Primary.Entries.PlainEntry = new PlainEntry();
        }
        if (name == StringResources.GetString(922934229)) {
            return catalog.Entries.Primary.Entries.SymbolEntry = new SymbolEntry();
        }
        if (name == StringResources.GetString(922887079)) {
            return catalog.Entries.Primary.Entries.TableBlock = new TableBlock();
        }
        if (name == StringResources.GetString(922934534)) {
            return catalog.Entries.Primary.Entries.Label = new Label();
        }
        if (name == StringResources.GetString(922886256)) {
            return catalog.Entries.Primary.Entries.MetaBlock = new MetaBlock();
        }
        if (name == StringResources.GetString(923260624)) {
            return catalog.Entries.Primary.Entries.ShaderParams = new ShaderParams();
        }
        if (name == StringResources.GetString(922934100)) {
            return catalog.Entries.Primary.Entries.FontMetrics = new FontMetrics();
        }
        if (name == StringResources.GetString(922890547)) {
            return catalog.Entries.Primary.Entries.ChunkTable = new ChunkTable();
        }
        if (name == StringResources.GetString(922890732)) {
            return catalog.Entries.Primary.Entries.PlayerState = new PlayerState();
        }
        // From here the created objects go into Entries.Secondary rather than Entries.Primary. The
        // grouping follows the slot's owner, not the order of the checks, as the later Primary
        // branches show.
        if (name == StringResources.GetString(922891187)) {
            return catalog.Entries.Secondary.Entries.LabelHolder = new LabelHolder();
        }
        if (name == StringResources.GetString(922891175)) {
            return catalog.Entries.Secondary.Entries.OverlayCanvas = new OverlayCanvas();
        }
        if (name == StringResources.GetString(923171562)) {
            return catalog.Entries.Secondary.Entries.Segment3 = new Segment3();
        }
        if (name == StringResources.GetString(923140784)) {
            return catalog.Entries.Secondary.Entries.Light = new Light();
        }
        if (name == StringResources.GetString(923171479)) {
            return catalog.Entries.Secondary.Entries.Trajectory = new Trajectory();
        }
        if (name == StringResources.GetString(922892484)) {
            return catalog.Entries.Secondary.Entries.OffsetData = new OffsetData();
        }
        if (name == StringResources.GetString(922891005)) {
            return catalog.Entries.Secondary.Entries.ExtensionRecord = new ExtensionRecord();
        }
        if (name == StringResources.GetString(922893932)) {
            return catalog.Entries.Secondary.Entries.ScoreRecord = new ScoreRecord();
        }
        if (name == StringResources.GetString(923171466)) {
            return catalog.Entries.Secondary.Entries.MotionData = new MotionData();
        }
        if (name == StringResources.GetString(922891200)) {
            return catalog.Entries.Secondary.Entries.ParticleEmitter = new ParticleEmitter();
        }
        if (name == StringResources.GetString(922892495)) {
            return catalog.Entries.Secondary.Entries.GlyphInfo = new GlyphInfo();
        }
        if (name == StringResources.GetString(922892367)) {
            return catalog.Entries.Secondary.Entries.LayoutBlock = new LayoutBlock();
        }
        if (name == StringResources.GetString(922891213)) {
            return catalog.Entries.Secondary.Entries.MeasurementSet2 = new MeasurementSet2();
        }
        if (name == StringResources.GetString(922891162)) {
            return catalog.Entries.Secondary.Entries.StyleRecord = new StyleRecord();
        }
        if (name == StringResources.GetString(922892474)) {
            return catalog.Entries.Secondary.Entries.Curve2 = new Curve2();
        }
        if (name == StringResources.GetString(922935290)) {
            return catalog.Entries.Secondary.Entries.ConfigBlock3 = new ConfigBlock3();
        }
        if (name == StringResources.GetString(922892222)) {
            return catalog.Entries.Secondary.Entries.Segment5 = new Segment5();
        }
        // This branch and the next write to Primary again, although they come after the Secondary
        // block. They are placed by where their slot lives, not by position in the chain.
        if (name == StringResources.GetString(922890791)) {
            return catalog.Entries.Primary.Entries.LightSource = new LightSource();
        }
        if (name == StringResources.GetString(922932094)) {
            return catalog.Entries.Primary.Entries.ProfileBlock = new ProfileBlock();
        }
        if (name == StringResources.GetString(922930602)) {
            return catalog.Entries.Secondary.Entries.ItemLink = new ItemLink();
        }
        // A name that matches none of the branches leaves the catalog untouched and ends in
        // ArgumentException. Callers must not expect a null result for unknown names.
        throw new System.ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922942505));
    }
    /// <summary>
    /// Reads four bytes straight through PrimitiveReader without going through ReadTypedField. The
    /// caller must know the stream holds a bare UInt32 at this point.
    /// </summary>
    public static void ReadUInt32Direct(WriteContext context, ref uint value, string name, int level) {
        value = PrimitiveReader.ReadUInt32(context);
    }
    /// <summary>
    /// Goes through ReadTypedField, which fills a boxed object, and then unboxes it. Unboxing needs
    /// the exact type: a boxed int or ulong throws InvalidCastException here, and a null result
    /// throws NullReferenceException.
    /// </summary>
    public static void ReadUInt32Checked(WriteContext context, ref uint value, string name, int level) {
        object boxed = null;
        ReadTypedField(context, ref boxed, name, level);
        value = (uint)boxed;
    }
    /// <summary>
    /// Reads length chars into buffer, then keeps only the chars that
    /// NonZeroFilter.Instance.IsNonZero accepts. The result can be shorter than length; for
    /// example, 8 chars with 3 accepted give a 3-element array. On that version check, the buffer
    /// is passed to ReportField with its length before anything is read.
    /// </summary>
    public static void ReadCharArrayFiltered(WriteContext context, ObjectCatalog catalog, ref char[] buffer, string name, int length, int level) {
        if (CheckVersion(FormatVersion.Release13, context)) {
            ReportField((object)buffer, StringResources.GetString(922927653), length, context, catalog);
        }
        PrimitiveReader.ReadChars(context, ref buffer, (uint)length);
        // The predicate delegate is created once and cached in NonZeroFilter.NonZeroPredicate, so
        // later calls reuse it. ToArray always builds a new array, so the buffer the caller passed
        // in is replaced, not trimmed in place.
        buffer = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(buffer, NonZeroFilter.NonZeroPredicate ?? (NonZeroFilter.NonZeroPredicate = new System.Func<char, bool>(NonZeroFilter.Instance.IsNonZero))));
    }
    /// <summary>
    /// Reinterprets the unsigned read as a signed value. In an unchecked context, 0xFFFFFFFF
    /// becomes -1 instead of throwing.
    /// </summary>
    public static void ReadInt32Direct(WriteContext context, ref int value, string name, int level) {
        value = (int)PrimitiveReader.ReadUInt32(context);
    }
    /// <summary>
    /// Like the other checked readers, except that the field name comes from a string resource
    /// rather than from the caller. The unboxing needs an exact ulong.
    /// </summary>
    public static void ReadUInt64Checked(WriteContext context, ref ulong value, int level) {
        object boxed = null;
        ReadTypedField(context, ref boxed, StringResources.GetString(922893643), level);
        value = (ulong)boxed;
    }
    /// <summary>
    /// Allocates a buffer only when the caller passed null. An existing buffer is handed to
    /// ReadChars as it is, whatever its size compared with length. Unlike ReadCharArrayFiltered,
    /// nothing is filtered out afterwards.
    /// </summary>
    public static void ReadCharBuffer(WriteContext context, ObjectCatalog catalog, ref char[] buffer, string name, int length, int level) {
        if (CheckVersion(FormatVersion.Release13, context)) {
            ReportField((object)buffer, StringResources.GetString(922927653), length, context, catalog);
        }
        if (buffer == null) {
            buffer = new char[length];
        }
        PrimitiveReader.ReadChars(context, ref buffer, (uint)length);
    }
    /// <summary>
    /// Reads one ScaledSample value directly through PrimitiveReader.
    /// </summary>
    public static void ReadValueHolder(WriteContext context, ref ScaledSample value, string name, int level) {
        value = PrimitiveReader.ReadScaledSample(context);
    }
    /// <summary>
    /// Two char arrays are read in sequence. The first is read only to advance the stream past it,
    /// and only the second becomes the string, so both must be present in the data.
    /// </summary>
    public static void ReadStringSpan(WriteContext context, ref string value, int level) {
        PrimitiveReader.ReadCharArray(context);
        value = new string(PrimitiveReader.ReadCharArray(context));
    }
    /// <summary>
    /// The version decides the path. Below 26 the value goes through ReadTypedField, seeded with
    /// the current string. From 26 up, PrimitiveReader.ReadString reads it directly.
    /// </summary>
    public static void ReadStringValue(WriteContext context, ref string value, string name, int level) {
        if ((int)context.Version < 26) {
            object boxed = value;
            ReadTypedField(context, ref boxed, StringResources.GetString(922927644), level);
            // The as cast turns a non-string result into null rather than throwing, unlike the
            // unboxing casts in the numeric readers.
            value = boxed as string;
            return;
        }
        value = PrimitiveReader.ReadString(context);
    }
    /// <summary>
    /// Forwards to ReadStringFallback with length placed before the ref value and a literal 0 in
    /// place of the caller's level.
    /// </summary>
    public static void ReadStringWithContext(WriteContext context, ObjectCatalog catalog, ref string value, uint length, int level) {
        ReadStringFallback(context, catalog, length, ref value, 0);
    }
    /// <summary>
    /// The version test here uses context.ReaderVersion, whereas ReadStringValue tests
    /// context.Version. Below 26 the chars come from ReadCharArrayLegacy; otherwise they come from
    /// ReadCharArray.
    /// </summary>
    public static void ReadTrimmedString(WriteContext context, ref string value, int level) {
        string legacy;
        if ((int)context.ReaderVersion < 26) {
            // Trim('\0') removes NUL padding only at the ends. For example, "ab\0\0" becomes "ab",
            // while "a\0b" keeps its inner NUL.
            legacy = new string(PrimitiveReader.ReadCharArrayLegacy(context)).Trim('\0');
            value = legacy;
            return;
        }
        string current = new string(PrimitiveReader.ReadCharArray(context)).Trim('\0');
        value = current;
    }
    /// <summary>
    /// The boxed result must be exactly a char to unbox. A boxed ushort or int with the same code
    /// throws InvalidCastException.
    /// </summary>
    public static void ReadCharChecked(WriteContext context, ref char value, string typeName, string name, int level) {
        object boxed = null;
        ReadTypedField(context, ref boxed, name, level);
        value = (char)boxed;
    }
    /// <summary>
    /// This has the same behaviour as ReadUInt32Checked. The typeName argument does not reach
    /// ReadTypedField; only name is passed on.
    /// </summary>
    public static void ReadUInt32Named(WriteContext context, ref uint value, string typeName, string name, int level) {
        object boxed = null;
        ReadTypedField(context, ref boxed, name, level);
        value = (uint)boxed;
    }
    /// <summary>
    /// The 64-bit counterpart of ReadUInt32Named, with the same rule that the unboxing needs an
    /// exact ulong.
    /// </summary>
    public static void ReadUInt64Named(WriteContext context, ref ulong value, string typeName, string name, int level) {
        object boxed = null;
        ReadTypedField(context, ref boxed, name, level);
        value = (ulong)boxed;
    }
    public static void SkipNameLength(string name, uint length, int level) {
    }
    /// <summary>
    /// Builds count chars, each read with elementSize bytes. With count 0 nothing is read, and
    /// values keeps whatever array the caller passed.
    /// </summary>
    public static void ReadCharElements(WriteContext context, ref char[] values, string name, uint count, uint elementSize, int level) {
        if (count > 0u) {
            values = new char[count];
            for (int index = 0; index < count; index++) {
                // Sizes 1, 2, 4 and 8 each consume that many bytes per element. Size 0 or any
                // other size reads nothing and leaves the element as '\0'. The stream then does
                // not advance, so the data that follows will not line up for those sizes.
                switch (elementSize) {
                case 0:
                    continue;
                case 1:
                    values[index] = PrimitiveReader.ReadChar(context);
                    continue;
                case 2:
                    values[index] = System.Convert.ToChar(PrimitiveReader.ReadUInt16(context));
                    continue;
                case 4:
                    // Convert.ToChar throws OverflowException above 0xFFFF. A 4-byte value of
                    // 0x10000 fails here, whereas 0x41 becomes 'A'.
                    values[index] = System.Convert.ToChar(PrimitiveReader.ReadUInt32(context));
                    continue;
                case 8:
                    // The 8-byte case has the same range limit: any value above 0xFFFF throws
                    // OverflowException.
                    values[index] = System.Convert.ToChar(PrimitiveReader.ReadUInt64(context));
                    continue;
                default:
                    continue;
                }
            }
        }
    }
    /// <summary>
    /// Each ReadXArray method below forwards to its ReadXArrayDirect method, which hands the count
    /// and the array by ref to the CheckArrayBounds overload for that element type.
    /// </summary>
    public static void ReadUInt32Array(ref uint count, ref uint[] items, int level, WriteContext context, ObjectCatalog catalog) {
        ReadUInt32ArrayDirect(ref count, ref items, level, context, catalog);
    }
    /// <summary>
    /// Only the AqxElement path passes CheckArrayBounds' int result back to the caller. The other
    /// wrappers discard the result.
    /// </summary>
    public static int ReadAqxArray(ref uint count, ref AqxElement[] items, int level, WriteContext context, ObjectCatalog catalog) {
        return ReadAqxArrayDirect(ref count, ref items, level, context, catalog);
    }
    /// <summary>
    /// Here items is passed by value, not by ref. If CheckArrayBounds replaces the array, the
    /// caller keeps its old reference, and only writes into the same array are seen. The count is a
    /// ushort rather than a uint.
    /// </summary>
    public static void ReadUInt16Array(ref ushort count, FeatureRecord[] items, int level, WriteContext context, ObjectCatalog catalog) {
        ReadUInt16ArrayDirect(ref count, items, level, context, catalog);
    }
    public static void ReadAjrArray(ref uint count, ref RecordInfo[] items, int level, WriteContext context, ObjectCatalog catalog) {
        ReadAjrArrayDirect(ref count, ref items, level, context, catalog);
    }
    public static void ReadBqzArray(ref uint count, ref BqzElement[] items, int level, WriteContext context, ObjectCatalog catalog) {
        ReadBqzArrayDirect(ref count, ref items, level, context, catalog);
    }
    public static void ReadAzaArray(ref uint count, ref SectionTable[] items, int level, WriteContext context, ObjectCatalog catalog) {
        ReadAzaArrayDirect(ref count, ref items, level, context, catalog);
    }
    public static void ReadVpArray(ref uint count, ref VpElement[] items, int level, WriteContext context, ObjectCatalog catalog) {
        ReadVpArrayDirect(ref count, ref items, level, context, catalog);
    }
    /// <summary>
    /// Every Direct method holds no logic of its own beyond the CheckArrayBounds call, so the count
    /// and array rules live entirely in those overloads.
    /// </summary>
    public static void ReadVpArrayDirect(ref uint count, ref VpElement[] items, int level, WriteContext context, ObjectCatalog catalog) {
        CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
    public static int ReadAqxArrayDirect(ref uint count, ref AqxElement[] items, int level, WriteContext context, ObjectCatalog catalog) {
        return CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
    public static void ReadAzaArrayDirect(ref uint count, ref SectionTable[] items, int level, WriteContext context, ObjectCatalog catalog) {
        CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
    public static void ReadBqzArrayDirect(ref uint count, ref BqzElement[] items, int level, WriteContext context, ObjectCatalog catalog) {
        CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
    public static void ReadUInt32ArrayDirect(ref uint count, ref uint[] items, int level, WriteContext context, ObjectCatalog catalog) {
        CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
    public static void ReadAjrArrayDirect(ref uint count, ref RecordInfo[] items, int level, WriteContext context, ObjectCatalog catalog) {
        CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
    /// <summary>
    /// CheckArrayBounds receives a ref to the local items parameter here. Any new array it assigns
    /// stays inside this method and its ReadUInt16Array caller and never reaches the original
    /// caller.
    /// </summary>
    public static void ReadUInt16ArrayDirect(ref ushort count, FeatureRecord[] items, int level, WriteContext context, ObjectCatalog catalog) {
        CheckArrayBounds(ref items, ref count, level, context, catalog);
    }
}
