/*
 * Decodes a stream of token records held in an ItemBatch into in-memory structures: a chain of
 * TreeNode4 entries for a ChunkTable, header fields of a font's CharacterMapTable, and named
 * fields on arbitrary objects set through reflection. Each reader takes the record at
 * batch.Items[batch.Count], checks its TokenKind, reads text or numbers from context.vwe using the
 * record's dje_zB56UR68B_ejd and dje_zZYN5WRTX_ejd offsets, and moves batch.Count forward. Because
 * of that shared cursor, each reader depends on where the previous call left it, and several
 * readers deliberately step it back before returning. Named assignments first find a FieldLayout
 * with LookupEntry or FindEntryExact. The entry's Length then picks the value width used by
 * AssignFieldValue or AssignFieldLong, which find the target field directly or inside nested
 * fields through FindFieldRecursive.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

internal sealed partial class ArgumentDecoder {
    /// <summary>
    /// Reads table.Used entries that start at the current record and rebuilds table.Stats as a
    /// chain of TreeNode4 nodes linked through Parent. While it reads, it adds up a byte size for
    /// the entries and writes that sum into table.Capacity. It always returns 0; unexpected records
    /// are handed to yaz instead of aborting.
    /// </summary>
    public static int ExecuteBlock(WriteContext context, FontFile font, ItemBatch batch, ChunkTable table) {
        // The header record's dje_zSCLB59M9_ejd supplies the number of loop iterations.
        SizedRecord record = batch.Items[(int)batch.Count];
        uint size = 0u;
        // A fresh head node replaces any chain from an earlier call; node always points at the
        // tail that the next entry fills.
        table.Stats = new TreeNode4();
        TreeNode4 node = table.Stats;
        table.Used = (uint)record.dje_zSCLB59M9_ejd;
        Log2.LogWriter5.Write(StringResources.GetString(922946323), (object)table.Used);
        // Steps past the header so that the loop starts on the first entry record.
        batch.Count++;
        // Every record, matched or not, counts against table.Used, so skipped records shorten the
        // number of entries actually read.
        for (int i = 0; i < table.Used; i++) {
            yaj(batch);
            record = batch.Items[(int)batch.Count];
            // Only a kind-2 record whose dje_zSCLB59M9_ejd equals 2 starts an entry; it is
            // followed by a level value and then a payload whose shape depends on that level.
            if (record.dje_z6FR5S9VG_ejd == (TokenKind)2 && record.dje_zSCLB59M9_ejd == 2) {
                // The filled node is remembered so that its Parent can be pointed at the new empty
                // node created after the switch.
                TreeNode4 previous = node;
                batch.Count++;
                yaj(batch);
                node.Level = (short)ReadInt64(context, batch);
                yaj(batch);
                Log2.LogWriter5.Write(StringResources.GetString(922946301), (object)i, (object)node.Level);
                // Two bytes are counted for the level itself, before the payload size is added.
                size += 2u;
                // ObjectFactory.nbu maps the level to a payload kind. Kind 0 and any value not
                // listed read no payload, so only the level is consumed for that entry.
                int kind = (int)ObjectFactory.nbu(node.Level);
                switch (kind) {
                case 1:
                    string text = ReadName(context, batch) ?? string.Empty;
                    int length = text.Length;
                    yaj(batch);
                    node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)length;
                    // Two string layouts. When IsBefore is true, the text is stored as chars with
                    // flag 0 and the code page from font.CharMap, and the size grows by length +
                    // 3, so "abc" adds 6. Otherwise, flag 1 is set, the chars go through
                    // PrimitiveReader.rne, and the size grows by 2 × length + 2, so "abc" adds 8.
                    if (ServiceResolver.IsBefore(FormatVersion.Release2007, context)) {
                        node.Details.dje_z3ATBC6UD_ejd.dje_zYLX5XQB7B844ST2_ejd = 0u;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd = text.ToCharArray();
                        node.Details.dje_z3ATBC6UD_ejd.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd = font.CharMap.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd;
                        Log2.LogWriter3.Write(StringResources.GetString(922946273), (object)i, (object)text, (object)(int)node.Level);
                        size += (uint)(length + 3);
                    } else {
                        node.Details.dje_z3ATBC6UD_ejd.dje_zYLX5XQB7B844ST2_ejd = 1u;
                        node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd = PrimitiveReader.rne(text.ToCharArray());
                        size += (uint)(length * 2 + 2);
                    }
                    break;
                case 6:
                case 10:
                    { 
                    long value = ReadInt64(context, batch);
                    yaj(batch);
                    // The long is narrowed to a char, which keeps its low 16 bits; only one byte
                    // is added to size.
                    node.Details.dje_z5XGDPGG8_ejd = (char)value;
                    Log2.LogWriter3.Write(StringResources.GetString(922946239), (object)i, (object)value, (object)(int)node.Level);
                    size++;
                    break;
                }
                case 4:
                    { 
                    long value2 = ReadInt64(context, batch);
                    yaj(batch);
                    // The narrowing cast keeps the low 16 bits, so a value of 70000 is stored as
                    // 4464.
                    node.Details.dje_zP2MEXMEG_ejd = (short)value2;
                    Log2.LogWriter3.Write(StringResources.GetString(922946207), (object)i, (object)value2, (object)(int)node.Level);
                    size += 2u;
                    break;
                }
                case 5:
                    {
                    long longValue = ReadInt64(context, batch);
                    yaj(batch);
                    node.Details.dje_zCBM6CR79_ejd = (int)longValue;
                    // The unchecked int cast keeps the low 32 bits; any negative result is clamped
                    // to int.MaxValue. For example, 4294967295 casts to -1 and is stored as
                    // 2147483647.
                    if (node.Details.dje_zCBM6CR79_ejd < 0)
                    {
                        node.Details.dje_zCBM6CR79_ejd = int.MaxValue;
                    }

                    Log2.LogWriter3.Write(StringResources.GetString(922946175), (object)i, (object)longValue, (object)(int)node.Level);
                    size += 4u;
                    break;
                }
                case 11:
                    { 
                    long value3 = ReadInt64(context, batch);
                    yaj(batch);
                    // The bits are reinterpreted, so a parsed -1 becomes ulong.MaxValue.
                    node.Details.dje_zQ5596HPY_ejd = (ulong)value3;
                    Log2.LogWriter3.Write(StringResources.GetString(922946143), (object)i, (object)value3, (object)(int)node.Level);
                    size += 8u;
                    break;
                }
                case 3:
                    node.Details.dje_zNQMGLY3J_ejd = ReadDouble(context, batch);
                    yaj(batch);
                    Log2.LogWriter3.Write(StringResources.GetString(922946110), (object)i, (object)node.Details.dje_zNQMGLY3J_ejd, (object)(int)node.Level);
                    size += 8u;
                    break;
                case 2:
                        { 
                    Vector33 value4 = default(Vector33);
                    // The three components are copied into a new three-element double array, and
                    // 24 bytes are counted for it.
                    ReadVector3Record(context, batch, StringResources.GetString(922972396), StringResources.GetString(922927518), ref value4);
                    yaj(batch);
                    node.Details.dje_zFZ4J2CSJ_ejd = new double[3]
                    {
                        value4.X,
                        value4.Y,
                        value4.Z
                    };
                    size += 24u;
                    break;
                }
                case 7:
                {
                    ulong byteCount = 0uL;
                    // ybb returns the bytes and sets byteCount; each byte is widened to one char,
                    // and the size grows by byteCount + 1.
                    byte[] array = ybb(context, batch, StringResources.GetString(922972396), ref byteCount);
                    yaj(batch);
                    node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd = Array.ConvertAll(array, b => (char)b);
                    node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd = (short)byteCount;
                    size += (uint)(byteCount + 1);
                    break;
                }
                case 8:
                case 9:
                    { 
                        {
                            // The cast keeps the low 32 bits of the parsed value, while size still
                            // grows by 8.
                            uint value5 = (uint)ReadInt64(context, batch);
                            yaj(batch);
                            node.Details.dje_z7SFLFQSBBKC379Z_ejd = value5;
                            size += 8u;
                            break;
                        }
                    }
                case 0:
                    break;
                }
                // Each filled node gets a new empty node as its Parent, so the chain always ends
                // in an unfilled node, and table.Stats stays at the first entry.
                node = new TreeNode4();
                previous.Parent = node;
            } else {
                // Records that do not open an entry are reported through yaz with a 0 argument and
                // then passed over with yaj.
                yaz(context, batch, record.dje_z6FR5S9VG_ejd, 0);           
                yaj(batch);
            }
        }
        // The mismatch is logged only when yba(context) is true. Capacity is replaced by the
        // computed size either way.
        if (table.Capacity != size && yba(context))
        {
            Log2.LogWriter3.Write(StringResources.GetString(922946078), (object)table.Capacity, (object)size);
        }

        table.Capacity = size;
        return 0;
    }
    /// <summary>
    /// Moves the cursor one record forward and then runs yaj on the batch.
    /// </summary>
    public static void SkipToken(ItemBatch batch) {
        batch.Count++;
        yaj(batch);
    }
    /// <summary>
    /// Expects a kind-4 record. On any other kind it reports through yaz, leaves the cursor where
    /// it is, and returns 0, which a caller cannot tell apart from a parsed zero.
    /// </summary>
    public static ulong ReadNumber(WriteContext context, ItemBatch batch) {
        SizedRecord record = batch.Items[(int)batch.Count];
        if (record.dje_z6FR5S9VG_ejd != (TokenKind)4)
        {
            yaz(context, batch, record.dje_z6FR5S9VG_ejd, 0);
            return 0uL;
        }

        batch.Count++;
        // The cursor advances before parsing. The digits are read in base 10 from context.vwe,
        // starting at the record's dje_zB56UR68B_ejd offset.
        return TextUtilities.ParseUnsigned(context.vwe, record.dje_zB56UR68B_ejd, 10);
    }
    /// <summary>
    /// Finds the entry by exact name plus a fixed suffix, then lets entry.Length pick the width: 1,
    /// 2, 4 or 8. Length 3, any other length, or no entry leaves target unchanged.
    /// </summary>
    public static void SetNamedValue(object target, NativeTypeResolver.FieldLayout[] entries, string name, uint value) {
        NativeTypeResolver.FieldLayout entry = FindEntryExact(entries, name.ToCharArray());
        if (entry == null ) 
            return;


        switch (entry.Length)
        {
            case 3:
                break;
            case 1:
                AssignFieldValue(StringResources.GetString(923160805), value, entry.Name, target, entry.DefaultValue);
                break;
            case 2:
                AssignFieldValue(StringResources.GetString(922894110), value, entry.Name, target, entry.DefaultValue);
                break;
            case 4:
                AssignFieldValue(StringResources.GetString(922894101), value, entry.Name, target, entry.DefaultValue);
                break;
            case 8:
                AssignFieldValue(StringResources.GetString(922928138), value, entry.Name, target, entry.DefaultValue);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Like SetNamedValue, but the lookup goes through LookupEntry, which may rewrite the name.
    /// entry.Name is passed as the field name and entry.DefaultValue as the container name.
    /// </summary>
    public static void SetNamedLong(object target, NativeTypeResolver.FieldLayout[] entries, string name, long value) {
        NativeTypeResolver.FieldLayout entry = LookupEntry(entries, name);
        if (entry != null) {
            switch (entry.Length) {
            case 3:
                break;
            case 1:
                AssignFieldLong(StringResources.GetString(923160805), entry, target, entry.Name, value);
                break;
            case 2:
                AssignFieldLong(StringResources.GetString(922894110), entry, target, entry.Name, value);
                break;
            case 4:
                AssignFieldLong(StringResources.GetString(922894101), entry, target, entry.Name, value);
                break;
            case 8:
                AssignFieldLong(StringResources.GetString(922928138), entry, target, entry.Name, value);
                break;
            }
        } else if (!TextUtilities.MatchesExactly(name, StringResources.GetString(922971242)) && TextUtilities.MatchesExactly(name, StringResources.GetString(922895056))&& value == 4)
	    {
	         Log2.LogWriter3.Write(StringResources.GetString(922946028));
	    }
    }
    /// <summary>
    /// Joins the string tokens that follow the header into one char buffer, with a fixed separator
    /// appended after each string. The buffer is bound to entry.Title through TryBindObjectField;
    /// the method returns 8 if binding fails and 0 otherwise.
    /// </summary>
    public static int ReadStringTable(WriteContext context, FontFile font, ItemBatch batch, ObjectRecord entry, System.Collections.Generic.Dictionary<string, NativeTypeResolver.CacheEntry> cache) {
        SizedRecord record = batch.Items[(int)batch.Count];
        int used = 0;
        // The starting capacity is the header record's span, dje_zZYN5WRTX_ejd minus
        // dje_zB56UR68B_ejd.
        int capacity = record.dje_zZYN5WRTX_ejd - record.dje_zB56UR68B_ejd;
        int count = record.dje_zSCLB59M9_ejd;
        char[] array = new char[capacity];
        Log2.LogWriter5.Write(StringResources.GetString(922946004), (object)record.dje_zSCLB59M9_ejd);
        batch.Count++;
        for (int i = 0; i < count; i++) {
            yaj(batch);
            record = batch.Items[(int)batch.Count];
            if (record.dje_z6FR5S9VG_ejd == (TokenKind)3) {
                int length = record.dje_zZYN5WRTX_ejd - record.dje_zB56UR68B_ejd;
                // Each string reserves its length plus one for the separator. When the running
                // total passes capacity, the buffer grows by 60; for example, a capacity of 10
                // with a total of 14 becomes 70.
                used += length + 1;
                if (used > capacity) {
                    capacity += 60;
                    Array.Resize(ref array, capacity);
                }

                // All of context.vwe is decoded as ASCII for each string, and only length chars
                // starting at the record's offset are joined onto the buffer.
                array = TextUtilities.JoinChars(array, Encoding.ASCII.GetString(context.vwe).ToCharArray(), record.dje_zB56UR68B_ejd, length).ToCharArray();
                array = TextUtilities.Concatenate(new string(array), StringResources.GetString(923156690)).ToCharArray();
            }

            // The cursor advances for every record, so non-string records are passed over
            // silently.
            batch.Count++;
        }

        Log2.LogWriter3.Write(StringResources.GetString(922945981), (object)new string(array));
        if (!NativeTypeResolver.TryBindObjectField(entry.Entries.Key.Slots.dje_z6Q77J8JQTY5BHXRGUWS6X_ejd, entry.Title, StringResources.GetString(922946890), array, false, cache)) {
            return 8;
        }

        return 0;
    }



    /// <summary>
    /// Builds a candidate key from a fixed resource string and name; certain exact names switch the
    /// candidate to an alternate string. It then scans entries for a match with IsEqual. If nothing
    /// matches, a few names get one alternate key and a second scan; otherwise the method returns
    /// null.
    /// </summary>
    public static NativeTypeResolver.FieldLayout LookupEntry(NativeTypeResolver.FieldLayout[] entries, string name) {
        NativeTypeResolver.FieldLayout entry = new NativeTypeResolver.FieldLayout();
        char[] array = new char[name.Length];
        array = TextUtilities.PickSecond(array, StringResources.GetString(922947127).ToCharArray());
        array = TextUtilities.Concatenate(new string(array), name).ToCharArray();
        if (TextUtilities.MatchesExactly(name, StringResources.GetString(922947918))) {
            array = TextUtilities.PickSecond(array, StringResources.GetString(922937778).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922926743))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922937778).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922938506))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922938521).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922910593))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922937778).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922964430))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922964445).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922945959))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922945941).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922945921))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922893196).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922945901))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922945886).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922945871))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922945886).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922946864))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922946738).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922945855))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922938104).ToCharArray());
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922942955)) || TextUtilities.MatchesExactly(name, StringResources.GetString(922942944))) {
            // Either of these two names sets the key to one fixed resource string, which replaces
            // whatever was built above.
            string text = StringResources.GetString(922924694);
            array = new char[text.Length + 1];
            array = text.ToCharArray();
        } else if (TextUtilities.MatchesExactly(name, StringResources.GetString(922970540))) {
            TextUtilities.PickSecond(array, StringResources.GetString(922970560).ToCharArray());
        }

        bool swapped = false;
        // Because of swapped, this loop scans entries at most twice: once with the first key and
        // once with an alternate.
        while (true) {
            for (int i = 0; i < entries.Length; i++) {
                entry = entries[i];
                if (entry.Name != string.Empty || entry.Name != null) {
                    string text2 = new string(array);
                    if (TextUtilities.IsEqual(text2, entries[i].Name)) {
                        return entry;
                    }
                }
            }

            // After the second scan finds nothing, the method gives up and returns null.
            if (swapped) break;
            swapped = true;

            if (TextUtilities.MatchesExactly(name, StringResources.GetString(923258963))) {
                array = TextUtilities.PickSecond(array, StringResources.GetString(922937778).ToCharArray());
                continue;
            }

            if (TextUtilities.MatchesExactly(name, StringResources.GetString(922923685))) {
                array = TextUtilities.PickSecond(array, StringResources.GetString(922923701).ToCharArray());
                continue;
            }

            if (TextUtilities.MatchesExactly(name, StringResources.GetString(922923614))) {
                array = TextUtilities.PickSecond(array, StringResources.GetString(922923631).ToCharArray());
                continue;
            }

            if (TextUtilities.MatchesExactly(name, StringResources.GetString(922923738))) {
                array = TextUtilities.PickSecond(array, StringResources.GetString(922923762).ToCharArray());
                continue;
            }

            if (TextUtilities.MatchesExactly(name, StringResources.GetString(922942895))) {
                array = TextUtilities.PickSecond(array, StringResources.GetString(922923673).ToCharArray());
                continue;
            }

            // This alternate is used only when the current key differs from the target string. The
            // array is first resized to that string's length.
            if (TextUtilities.MatchesExactly(name, StringResources.GetString(922942967))) {
                string text3 = new string(array);
                string text4 = StringResources.GetString(922924694);
                if (TextUtilities.IsNotEqual(text3, text4)) {
                    Array.Resize(ref array, TextUtilities.GetLength(text4));
                    array = TextUtilities.PickSecond(array, StringResources.GetString(922924694).ToCharArray());
                    continue;
                }
            }

            break;
        }

        return null;
    }

    /// <summary>
    /// The key is str followed by a fixed suffix string. The first entry whose Name passes IsEqual
    /// is returned, or null if none does.
    /// </summary>
    public static NativeTypeResolver.FieldLayout FindEntryExact(NativeTypeResolver.FieldLayout[] dictionary, char[] str)
    {
        NativeTypeResolver.FieldLayout dictionaryItem = new NativeTypeResolver.FieldLayout();

        char[] myArr = new char[str.Length];
        myArr = TextUtilities.PickSecond(myArr, str);
        myArr = TextUtilities.Concatenate(new string(myArr), StringResources.GetString(922945842)).ToCharArray();

        for (int dictionaryIndex = 0; dictionaryIndex < dictionary.Length; dictionaryIndex++)
        {
            dictionaryItem = dictionary[dictionaryIndex];

            if (dictionaryItem.Name != string.Empty || dictionaryItem.Name != null)
            {
                if (TextUtilities.IsEqual(new string(myArr), dictionaryItem.Name))
                {
                    return dictionaryItem;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// str selects the conversion. The first string gives a char and the second a ushort; Convert
    /// throws OverflowException above 65535 for both. The third and fourth give a uint. A str
    /// matching none of them assigns nothing.
    /// </summary>
    public static void AssignFieldValue(string str, uint val, string name, object obj, string objType)
    {
        if (str == StringResources.GetString(923160805))
        {
            char value = Convert.ToChar(val);
            Type type = obj.GetType();
            // Only public fields are found here. If the lookup fails, FindFieldRecursive searches
            // nested objects and may return the nested object that owns the field, so SetValue
            // writes into that object.
            FieldInfo fieldInfo = type.GetField(name);

            if (fieldInfo == null)
            {
                obj = FindFieldRecursive(obj, type, name, ref fieldInfo, objType);
            }

            // If no field was found anywhere, fieldInfo is still null and this call throws
            // NullReferenceException.
            fieldInfo.SetValue(obj, value);
        }
        else if (str == StringResources.GetString(922894110))
        {
            ushort num = Convert.ToUInt16(val);
            Log2.LogWriter3.Write(StringResources.GetString(922945830), (object)name, (object)num);
            Type type2 = obj.GetType();
            FieldInfo fieldInfo2 = type2.GetField(name);

            if (fieldInfo2 == null)
            {
                obj = FindFieldRecursive(obj, type2, name, ref fieldInfo2, objType);
            }

            fieldInfo2.SetValue(obj, num);
        }
        else if (str == StringResources.GetString(922894101))
        {
            uint num2 = Convert.ToUInt32(val);
            Log2.LogWriter3.Write(StringResources.GetString(922945830), (object)name, (object)num2);
            Type type3 = obj.GetType();
            FieldInfo fieldInfo3 = type3.GetField(name);

            if (fieldInfo3 == null)
            {
                obj = FindFieldRecursive(obj, type3, name, ref fieldInfo3, objType);
            }

            fieldInfo3.SetValue(obj, num2);
        }
        else if (str == StringResources.GetString(922928138))
        {
            uint num3 = Convert.ToUInt32(val);
            Log2.LogWriter3.Write(StringResources.GetString(922945830), (object)name, (object)num3);
            Type type4 = obj.GetType();
            FieldInfo fieldInfo4 = type4.GetField(name);

            if (fieldInfo4 == null)
            {
                obj = FindFieldRecursive(obj, type4, name, ref fieldInfo4, objType);
            }

            fieldInfo4.SetValue(obj, num3);
        }
    }

    /// <summary>
    /// This has the same shape as AssignFieldValue, but here objType holds the field name and
    /// item.DefaultValue the container name. Convert throws OverflowException for negative values
    /// and for values too large for the chosen type.
    /// </summary>
    public static void AssignFieldLong(string str, NativeTypeResolver.FieldLayout item, object obj, string objType, long Val)
    {
        if (str == StringResources.GetString(923160805))
        {
            char value = Convert.ToChar(Val);
            Type type = obj.GetType();
            FieldInfo fieldInfo = type.GetField(objType);

            if (fieldInfo == null)
            {
                obj = FindFieldRecursive(obj, type, objType, ref fieldInfo, item.DefaultValue);
            }

            fieldInfo.SetValue(obj, value);
        }
        else if (str == StringResources.GetString(922894110))
        {
            ushort value2 = Convert.ToUInt16(Val);
            Log2.LogWriter3.Write(StringResources.GetString(922945830), (object)item.Name, (object)value2);
            Type type2 = obj.GetType();
            FieldInfo fieldInfo2 = type2.GetField(objType);

            if (fieldInfo2 == null)
            {
                obj = FindFieldRecursive(obj, type2, objType, ref fieldInfo2, item.DefaultValue);
            }

            fieldInfo2.SetValue(obj, value2);
        }
        else if (str == StringResources.GetString(922894101))
        {
            uint value3 = Convert.ToUInt32(Val);
            Log2.LogWriter3.Write(StringResources.GetString(922945830), (object)item.Name, (object)value3);
            Type type3 = obj.GetType();
            FieldInfo fieldInfo3 = type3.GetField(objType);

            if (fieldInfo3 == null)
            {
                obj = FindFieldRecursive(obj, type3, objType, ref fieldInfo3, item.DefaultValue);
            }

            fieldInfo3.SetValue(obj, value3);
        }
        else if (str == StringResources.GetString(922928138))
        {
            uint value4 = Convert.ToUInt32(Val);
            Log2.LogWriter3.Write(StringResources.GetString(922945830), (object)item.Name, (object)value4);
            Type objType2 = obj.GetType();
            FieldInfo fieldInfo4 = objType2.GetField(objType);

            if (fieldInfo4 == null)
            {
                obj = FindFieldRecursive(obj, objType2, objType, ref fieldInfo4, item.DefaultValue);
            }

            fieldInfo4.SetValue(obj, value4);
        }
    }

    /// <summary>
    /// Searches the public fields of type for objName. On a direct match it returns fileElement and
    /// sets fieldInfo. Otherwise, it descends into a field named objType, or into the prefix split
    /// from objName, when that field holds a non-primitive, non-string value of an allowed type.
    /// </summary>
    public static object FindFieldRecursive(object fileElement, Type type, string objName, ref FieldInfo fieldInfo, string objType)
    {
        string text = null;
        // A name containing the separator is split at its first occurrence: text keeps the part
        // before it, and objName keeps everything after the separator's first character.
        if (objName.Contains(StringResources.GetString(923163917)))
        {
            text = objName.Remove(objName.IndexOf(StringResources.GetString(923163917)));
            objName = objName.Remove(0, objName.IndexOf(StringResources.GetString(923163917)) + 1);
        }

        FieldInfo[] array = type.GetFields();

        // The loop stops as soon as a recursive call has set fieldInfo.
        for (int i = 0; i < array.Length && fieldInfo == null; i++)
        {
            if (array[i].Name == objName)
            {
                fieldInfo = array[i];
                return fileElement;
            }

            if (array[i].Name == objType || array[i].Name == text)
            {
                object value = array[i].GetValue(fileElement);
                if (value != null && !value.GetType().IsPrimitive && !value.GetType().Equals(typeof(string)) && value.GetType().Name != StringResources.GetString(922974277))
                {
                    // The recursion passes the already split objName, so a further separator in it
                    // is split again one level down.
                    FindFieldRecursive(value, value.GetType(), objName, ref fieldInfo, objType);
                    if (fieldInfo != null)
                    {
                        // Returns the nested object that owns the field, so the caller sets the
                        // value on that object instead of on fileElement.
                        return value;
                    }
                }
            }
        }

        // If nothing matched, fileElement comes back with fieldInfo still null.
        return fileElement;
    }

    /// <summary>
    /// Reads a kind-3 string record as text: it copies the record's span of bytes, trims nulls,
    /// applies escape handling and one fixed replacement, and then advances the cursor by one
    /// record.
    /// </summary>
    public static string ReadName(WriteContext context, ItemBatch batch)
    {
        SizedRecord record = batch.Items[(int)batch.Count];
        char[] buffer = null;
        // yai runs before the kind check, so it also runs for records that fail it.
        yai(batch);
        // This is the string's byte span, end offset minus start offset.
        var height = record.dje_zZYN5WRTX_ejd - record.dje_zB56UR68B_ejd;
        // For a non-string token the error is reported, yai runs a second time, and null is
        // returned; the caller in ExecuteBlock then uses an empty string instead.
        if (record.dje_z6FR5S9VG_ejd != (TokenKind)3)
        {
            yaz(context, batch, record.dje_z6FR5S9VG_ejd, 0);
            yai(batch);
            return null;
        }

        // One extra slot is reserved so the terminator written below fits after the copied bytes.
        TextUtilities.ResizeBuffer(ref buffer, height + 1);
        TextUtilities.CopyCharsFromBytes(ref buffer, 0, context.vwe, record.dje_zB56UR68B_ejd, height);
        buffer[height] = '\0';
        TextUtilities.TrimNulls(ref buffer);
        var text = new string(buffer);

        // Unescaping runs only when a marker string is present; otherwise the text is left as
        // read.
        if (text.Contains(StringResources.GetString(922945813))) text = UnescapeString(text);
        if (text.Contains(StringResources.GetString(922945804))) text = text.Replace(StringResources.GetString(922945804), StringResources.GetString(923202608));
        batch.Count++;
        return text;
    }

    /// <summary>
    /// Every regex match is replaced with a fixed prefix followed by its first capture group.
    /// </summary>
    public static string RestoreEscapes(string input)
    {
        return Regex.Replace(input, StringResources.GetString(922945795), match => StringResources.GetString(922947897) + match.Groups[1].Value);
    }

    /// <summary>
    /// The result comes from RestoreEscapes applied to the input string.
    /// </summary>
    public static string UnescapeString(string input)
    {
        return RestoreEscapes(input.Replace('\\', '\\'));
    }

    /// <summary>
    /// Reads a header record of kind 1 followed by key/value pairs. It sets the format version and
    /// fills fields of font.CharMap from the values. A wrong header kind is reported and returns 8;
    /// every other path returns 0.
    /// </summary>
    public static int ReadEntryTable(WriteContext context, FontFile font, ItemBatch batch)
    {
        string text = StringResources.GetString(922947799);
        SizedRecord record = batch.Items[(int)batch.Count];
        FontFile.CharacterMapTable table = font.CharMap;
        new ObjectRecord();
        // This 80-char buffer is reused for each version value; its first char is reset before
        // every read.
        char[] array = new char[80];
        int count = record.dje_zSCLB59M9_ejd;
        if (record.dje_z6FR5S9VG_ejd != (TokenKind)1)
        {
            yaz(context, batch, record.dje_z6FR5S9VG_ejd, 0);
            return 8;
        }

        // The log message records batch.Count as it stood before the cursor moves past the header.
        Log2.LogWriter3.Write(StringResources.GetString(922945769), (object)text, (object)batch.Count, (object)record.dje_zSCLB59M9_ejd);
        batch.Count++;
        yaj(batch);
        string key = string.Empty;
        for (int i = 0; i < count; i++)
        {
            char[] array2 = new char[80];
            ReadCharBuffer(ref array2, context, batch);
            key = new string(array2);
            yaj(batch);
            record = batch.Items[(int)batch.Count];
            if (TextUtilities.MatchesExactly(key, StringResources.GetString(922893403)))
            {
                array[0] = '\0';
                ReadCharBuffer(ref array, context, batch);
                // Every FormatVersion from R_INVALID through R_AFTER, both ends included, is
                // compared; the first name match sets both context.vwm and the table's version
                // field.
                for (FormatVersion version = FormatVersion.R_INVALID; version <= FormatVersion.R_AFTER; version++)
                {
                    if (TextUtilities.IsEqual(new string(array), CodeTables.NameTable[(int)version]))
                    {
                        string text2 = new string(array);
                        Log2.LogWriter3.Write(StringResources.GetString(922945717), (object)text2, (object)ObjectFactory.nbo(version));
                        context.vwm = (table.dje_zGBEFT5XBRRTX6UQ_ejd = version);
                        break;
                    }
                }
            }
            else if (TextUtilities.MatchesExactly(key, StringResources.GetString(922891374)) && record.dje_z6FR5S9VG_ejd == (TokenKind)2)
            {
                batch.Count++;
            }
            else if (!TextUtilities.MatchesExactly(key, StringResources.GetString(922891374)) && !TextUtilities.MatchesExactly(key, StringResources.GetString(922893403)) && !TextUtilities.MatchesExactly(key, StringResources.GetString(922941009)))
            {
            	// The ref target below is a local copy, so whatever the call reads into it never
            	// reaches table.
            	ushort discarded = (ushort)table.dje_zWLRBMA6XE3PMFGA_ejd;
            	// Each call receives the key, a fixed field name and a ref to one
            	// CharacterMapTable field.
            	ReadCharField(key, context, batch, ref table.dje_zYZ9WN8WDFZHWX32_ejd, StringResources.GetString(922948368), 0);
            	ReadCharField(key, context, batch, ref table.dje_z6LDZEP36WLU4BLRZR4NFFB3ZETAQ_ejd, StringResources.GetString(922948353), 0);
            	ReadUIntField(key, context, batch, ref table.dje_zKP4WZT5TR7VHBP47Q6DDJ6EUE6BQ_ejd, StringResources.GetString(922948313), 0);
            	ReadCharField(key, context, batch, ref table.dje_zH6CXBR87J6ZKBPA_ejd, StringResources.GetString(922891754), 0);
            	ReadCharField(key, context, batch, ref table.dje_z2SZTFZMDFQQ7XVQYG7D4E_ejd, StringResources.GetString(922891736), 0);
            	ReadUShortField(key, context, batch, ref table.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd, StringResources.GetString(922948289), 0);
            	ReadUShortField(key, context, batch, ref discarded, StringResources.GetString(922948274), 0);
            	ReadCharField(key, context, batch, ref table.dje_zL4SGVJPGJA9R8FZ_ejd, StringResources.GetString(922948259), 0);
            	ReadCharField(key, context, batch, ref table.dje_z3LWUDAGYMNTMRKT39FDBD_ejd, StringResources.GetString(922948243), 0);
            	ReadCharField(key, context, batch, ref table.dje_zNAMV6DNNYG2V77F2V6UED_ejd, StringResources.GetString(922948221), 0);
            	ReadUIntField(key, context, batch, ref table.dje_z26NTUQFZKUSDPG2_ejd, StringResources.GetString(922948197), 0);
            	ReadUIntField(key, context, batch, ref table.dje_zJYA8PAEAWSZUJPART7XHE_ejd, StringResources.GetString(922948177), 0);
            	ReadUIntField(key, context, batch, ref table.dje_zZ8LZQQN6EXJ3KFJARY3GDPRJVZYA_ejd, StringResources.GetString(922948157), 0);
            	ReadUIntField(key, context, batch, ref table.dje_zYYPKV7GSBBHUWHSL9QRGS_ejd, StringResources.GetString(922948131), 0);
            	ReadUIntField(key, context, batch, ref table.dje_zZF56AV9LGUFT3Y2JUFF3Q_ejd, StringResources.GetString(922948109), 0);
            }
            else
            {
            	// This key ends the table early: the cursor moves back two records before
            	// returning 0.
            	if (TextUtilities.MatchesExactly(key, StringResources.GetString(922941009)))
            	{
            		batch.Count--;
            		batch.Count--;
            		return 0;
            	}
            	batch.Count++;
            }
        }

        Log2.LogWriter3.Write(StringResources.GetString(922945674), (object)text);
        // When the loop runs out normally, the cursor moves back only one record.
        batch.Count--;
        return 0;
    }

}
