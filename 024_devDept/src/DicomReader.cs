/*
 * Parses a DICOM-style binary file into an XDocument whose root holds one child, and that child
 * collects one XML element per data element read. ReadDocument opens the file, checks a 4-byte
 * marker at offset 128 to choose the start offset and version, then calls ReadElements.
 * ReadElements loops over ReadElement and recurses into elements whose VR opens a nested block.
 * ReadElement peeks the tag group to update the shared meta-header and byte-order flags, picks
 * explicit or implicit VR and a byte order from the transfer syntax seen so far, and dispatches on
 * the VR to a value reader. All reads share one BinaryReader and its stream position, so each
 * reader must consume exactly the bytes it accounts for.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;


internal sealed class DicomReader
{
    /// <summary>
    /// File path given to the constructor; the file is opened only when ReadDocument runs.
    /// </summary>
    private string path;

    /// <summary>
    /// Opened by ReadDocument and closed after parsing; every helper reads from it and moves its
    /// shared stream position.
    /// </summary>
    private BinaryReader reader;

    /// <summary>
    /// Set once the transfer syntax value contains the big-endian entry; together with a group-2048
    /// element it turns littleEndian off.
    /// </summary>
    private bool bigEndianSyntax;

    /// <summary>
    /// True if any ReadElements call starts at an odd stream offset; it stops ReadImplicitElement
    /// from turning a length of 13 into 10.
    /// </summary>
    private bool oddStart;

    /// <summary>
    /// Set when ReadImplicitElement reads a length of -1 and replaces it with 0.
    /// </summary>
    private bool undefinedLength;

    private DicomVersion version;

    /// <summary>
    /// Starts as a string table entry and is replaced by the transfer-syntax tag's value when
    /// ReadElements reaches it, so only elements after that tag are decoded with its settings.
    /// </summary>
    private string transferSyntax = StringTable.lha(873980087);

    /// <summary>
    /// True until the first element whose group is not 2, and it never becomes true again. While it
    /// is true, every element is read as explicit little-endian.
    /// </summary>
    private bool inMetaHeader = true;

    /// <summary>
    /// Byte order used by ReadImplicitElement and ReadWord, which assemble bytes by hand instead of
    /// taking a ByteOrder argument.
    /// </summary>
    private bool littleEndian = true;

    /// <summary>
    /// Only stores the path and marks the version NotDicom; that version stays until ReadDocument
    /// inspects the file.
    /// </summary>
    public DicomReader(string fileName)
    {
        path = fileName;
        SetVersion(DicomVersion.NotDicom);
    }

    public DicomVersion GetVersion()
    {
        return version;
    }

    private void SetVersion(DicomVersion value)
    {
        version = value;
    }

    public XDocument ReadDocument()
    {
        reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        // The declaration values and the root name come from string table entries, and the
        // encoding name is that of the platform default encoding.
        XDocument result = new XDocument(new XDeclaration(StringTable.lha(873800148), Encoding.Default.EncodingName, StringTable.lha(873800130)), new XElement(StringTable.lha(873800136)));
        XElement xElement = new XElement(StringTable.lha(873801272));
        result.Root.Add(xElement);
        // Skips a 128-byte preamble and reads the 4 bytes after it. On a match with the marker
        // entry, parsing starts at 132 as Dicom3; otherwise the reader rewinds to 0 and treats the
        // file as the older layout.
        reader.BaseStream.Position = 128L;
        byte[] array = new byte[4];
        reader.Read(array, 0, 4);

        if (Encoding.Default.GetString(array).Trim().Equals(StringTable.lha(873801258)))
        {
            reader.BaseStream.Position = 132L;
            SetVersion(DicomVersion.Dicom3);
        }
        else
        {
            reader.BaseStream.Position = 0L;
            SetVersion(DicomVersion.DicomOldType);
        }

        // The whole stream length bounds the top level; nested blocks get narrower bounds inside
        // ReadElements.
        ReadElements(reader.BaseStream.Length, xElement);
        reader.Close();
        return result;
    }

    /// <summary>
    /// Reads elements until the position reaches end, appending one XML element per data element to
    /// parent. Each call starts with an empty private tag set, so private entries registered in an
    /// outer block are not visible inside a nested one.
    /// </summary>
    private void ReadElements(long end, XElement parent)
    {
        if (reader.BaseStream.Position % 2L != 0L)
        {
            oddStart = true;
        }

        DicomTagSet privateTags = new DicomTagSet();
        while (reader.BaseStream.Position < end)
        {
            DocumentMetadata element = ReadElement(privateTags);
            if (element == null)
            {
                continue;
            }

            // When the transfer-syntax tag is read, its text becomes the syntax used by every
            // later ReadElement call. Containing either of two entries marks the version as an
            // unknown transfer syntax, and containing the big-endian entry sets bigEndianSyntax.
            if (element.GetTitle().Equals(DicomDictionary.FormatTag(131088u)))
            {
                transferSyntax = element.GetKeywords();
                if (transferSyntax.IndexOf(StringTable.lha(873980093)) > -1 || transferSyntax.IndexOf(StringTable.lha(873980073)) > -1)
                {
                    SetVersion(DicomVersion.DicomUnknownTransferSyntax);
                }

                if (transferSyntax.IndexOf(StringTable.lha(873801233)) >= 0)
                {
                    bigEndianSyntax = true;
                }
            }

            // Meeting this tag drops every private tag registration made so far in this block.
            if (element.GetTitle().Equals(StringTable.lha(873801231)))
            {
                privateTags.Clear();
            }

            // An odd group with an element number of at most 255 registers the element's trimmed
            // text under its formatted group and element. Later private elements of that group
            // then take their VR and name from privateTags. Element 0x10 qualifies; element 0x1000
            // does not.
            if (element.GetFormatMajor() % 2 == 1 && element.GetFormatMinor() <= 255)
            {
                string group = element.GetFormatMajor().ToString(StringTable.lha(873801341));
                string elementNumber = element.GetFormatMinor().ToString(StringTable.lha(873801322));
                privateTags.Register(group, elementNumber, element.GetKeywords().Trim());
            }

            // The title, author, subject, created ticks, keywords, sort key and size bytes that
            // ReadElement sets hold the tag, name, VR, value count, value text, length and value
            // start offset. Each becomes an attribute here.
            XElement xElement = new XElement(StringTable.lha(873980163));
            parent.Add(xElement);
            xElement.Add(new XAttribute(StringTable.lha(873979977), element.GetTitle()));
            xElement.Add(new XAttribute(StringTable.lha(873801299), element.GetAuthor()));
            xElement.Add(new XAttribute(StringTable.lha(873801309), element.GetSubject()));
            xElement.Add(new XAttribute(StringTable.lha(873801290), element.GetCreatedTicks()));
            xElement.Add(new XAttribute(StringTable.lha(873801395), element.GetKeywords()));
            xElement.Add(new XAttribute(StringTable.lha(873967443), element.GetSortKey().ToString()));
            xElement.Add(new XAttribute(StringTable.lha(873980273), element.GetSizeBytes().ToString()));
            // Only the header of a nested-block element has been read, so its children are parsed
            // recursively into its XML element. A sort key of -1 reads to the stream end;
            // otherwise the nested block ends sort-key bytes from here, so a sort key of 40 at
            // position 200 ends it at 240.
            if (element.GetSubject().Equals(StringTable.lha(873981700)))
            {
                if (element.GetSortKey() == -1)
                {
                    ReadElements(reader.BaseStream.Length, xElement);
                }
                else
                {
                    ReadElements(reader.BaseStream.Position + element.GetSortKey(), xElement);
                }
            }

            // This tag ends the current block; breaking returns control to the enclosing
            // ReadElements call.
            if (element.GetTitle().Equals(StringTable.lha(873801406)))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Reads one data element at the current position and always returns a new, filled object,
    /// never null.
    /// </summary>
    private DocumentMetadata ReadElement(DicomTagSet privateTags)
    {
        DocumentMetadata result = new DocumentMetadata();
        // Peeks the group in little-endian order to update the state flags, then rewinds 2 bytes
        // so the tag is read again with the chosen byte order.
        ushort group = ReadUInt16(ByteOrder.LittleEndian);
        if (group != 2)
        {
            inMetaHeader = false;
        }

        // A group-2048 element after a big-endian syntax switches the hand-assembled reads to
        // big-endian, and nothing switches them back.
        if (group == 2048 && bigEndianSyntax)
        {
            littleEndian = false;
        }

        reader.BaseStream.Position -= 2L;
        ByteOrder byteOrder;
        VrMode vrMode;
        // Meta-header elements always use explicit little-endian. Afterwards three known syntax
        // entries select the mode, and any other syntax falls back to explicit little-endian.
        if (inMetaHeader)
        {
            vrMode = VrMode.Explicit;
            byteOrder = ByteOrder.LittleEndian;
        }
        else
        {
            if (transferSyntax == StringTable.lha(873801388))
            {
                vrMode = VrMode.Explicit;
                byteOrder = ByteOrder.LittleEndian;
            }
            else if (transferSyntax == StringTable.lha(873801354))
            {
                vrMode = VrMode.Implicit;
                byteOrder = ByteOrder.LittleEndian;
            }
            else if (transferSyntax == StringTable.lha(873801233))
            {
                vrMode = VrMode.Explicit;
                byteOrder = ByteOrder.BigEndian;
            }
            else
            {
                vrMode = VrMode.Explicit;
                byteOrder = ByteOrder.LittleEndian;
            }
        }

        result.SetFormatMajor(ReadUInt16(byteOrder));
        result.SetFormatMinor(ReadUInt16(byteOrder));
        result.SetTitle(string.Format(StringTable.lha(873910696), result.GetFormatMajor().ToString(StringTable.lha(873801341)), result.GetFormatMinor().ToString(StringTable.lha(873801341))));
        // GetVr has to run right after the tag is read, because in explicit mode it consumes the
        // two VR bytes.
        result.SetSubject(GetVr(result.GetFormatMajor(), result.GetFormatMinor(), result.GetTitle(), privateTags, vrMode));
        result.SetAuthor(GetElementName(result.GetFormatMajor(), result.GetFormatMinor(), result.GetTitle(), privateTags));
        string vr = result.GetSubject();

        // In explicit mode these four VRs have two reserved bytes before a 32-bit length. For
        // values longer than 10 bytes, only the first 10 are formatted into the text, a suffix
        // entry is added and the rest is skipped: a length of 100 reads 10 bytes and skips 90.
        if (vr == StringTable.lha(873747763) || vr == StringTable.lha(873929230) || vr == StringTable.lha(873953746) || vr == StringTable.lha(873800076))
        {
            if (vrMode == VrMode.Explicit)
            {
                reader.ReadByte();
                reader.ReadByte();
            }

            result.SetSortKey(ReadLength32(byteOrder, string.Empty));
            result.SetSizeBytes(reader.BaseStream.Position);
            if (result.GetSortKey() > 10L)
            {
                for (int i = 0; i < 10; i++)
                {
                    byte value = reader.ReadByte();
                    result.SetKeywords(result.GetKeywords() + string.Format(StringTable.lha(873884978), value.ToString(StringTable.lha(873801322))));
                }

                result.SetKeywords(result.GetKeywords() + StringTable.lha(873801442));
                reader.BaseStream.Position += result.GetSortKey() - 10L;
            }
            else
            {
                // Values of ten bytes or fewer are read and formatted in full.
                for (int i = 0; i < result.GetSortKey(); i++)
                {
                    byte value = reader.ReadByte();
                    result.SetKeywords(result.GetKeywords() + string.Format(StringTable.lha(873884978), value.ToString(StringTable.lha(873801322))));
                }
            }

            result.SetKeywords(result.GetKeywords().Trim());
            result.SetCreatedTicks(1L);
        }
        else if (vr == StringTable.lha(873951306))
        {
            if (vrMode == VrMode.Explicit)
            {
                reader.ReadByte();
                reader.ReadByte();
            }

            result.SetSortKey(ReadLength32(byteOrder, string.Empty));
            result.SetSizeBytes(reader.BaseStream.Position);
            ReadTextValue(result);
            result.SetCreatedTicks(1L);
        }
        else if (vr == StringTable.lha(873981700))
        {
            if (vrMode == VrMode.Explicit)
            {
                reader.ReadByte();
                reader.ReadByte();
            }

            result.SetSortKey(ReadLength32(byteOrder, string.Empty));
            result.SetSizeBytes(reader.BaseStream.Position);
            result.SetCreatedTicks(1L);
        }
        else if (vr == StringTable.lha(873871911) || vr == StringTable.lha(873964314) || vr == StringTable.lha(873882213) || vr == StringTable.lha(873965502) || vr == StringTable.lha(873928594) || vr == StringTable.lha(873923774) || vr == StringTable.lha(873928209) || vr == StringTable.lha(873929587) || vr == StringTable.lha(873927047) || vr == StringTable.lha(873977043) || vr == StringTable.lha(873981051))
        {
            ReadValueLength(result, vrMode, byteOrder);
            ReadTextValue(result);
            result.SetCreatedTicks(1L);
        }
        else if (vr == StringTable.lha(873965016) || vr == StringTable.lha(873926352) || vr == StringTable.lha(873929211))
        {
            ReadValueLength(result, vrMode, byteOrder);
            ReadTextValue(result);
            string[] source = result.GetKeywords().Split('\\');
            result.SetCreatedTicks(source.Length);
        }
        else if (vr == StringTable.lha(873929128))
        {
            // Reads exactly two 16-bit numbers and replaces the title with them formatted as a tag
            // pair; the length read just before does not size this read.
            ReadValueLength(result, vrMode, byteOrder);
            ushort tagGroup = ReadUInt16(byteOrder);
            ushort tagElement = ReadUInt16(byteOrder);
            result.SetTitle(string.Format(StringTable.lha(873801449), tagGroup.ToString(StringTable.lha(873801341)), tagElement.ToString(StringTable.lha(873801341))));
            result.SetCreatedTicks(1L);
        }
        else if (vr == StringTable.lha(873981525))
        {
            // Reads one 4-byte unsigned value per step until the length is covered, appending each
            // with a separator entry and counting it, so a length of 12 gives 3 values.
            ReadValueLength(result, vrMode, byteOrder);
            for (int i = 0; i < result.GetSortKey(); i += 4)
            {
                uint value = ReadUInt32(byteOrder);
                result.SetKeywords(result.GetKeywords() + value.ToString() + StringTable.lha(873906206));
                result.SetCreatedTicks(result.GetCreatedTicks() + 1L);
            }
        }
        else if (vr == StringTable.lha(873981641))
        {
            ReadValueLength(result, vrMode, byteOrder);
            // Same pattern with 2-byte unsigned values: a length of 6 gives 3.
            for (int i = 0; i < result.GetSortKey(); i += 2)
            {
                ushort value = ReadUInt16(byteOrder);
                result.SetKeywords(result.GetKeywords() + value.ToString() + StringTable.lha(873906206));
                result.SetCreatedTicks(result.GetCreatedTicks() + 1L);
            }
        }
        else if (vr == StringTable.lha(873943636))
        {
            ReadValueLength(result, vrMode, byteOrder);
            // Signed 4-byte values; a length of 8 gives 2.
            for (int i = 0; i < result.GetSortKey(); i += 4)
            {
                int value = ReadInt32(byteOrder);
                result.SetKeywords(result.GetKeywords() + value.ToString() + StringTable.lha(873906206));
                result.SetCreatedTicks(result.GetCreatedTicks() + 1L);
            }
        }
        else if (vr == StringTable.lha(873977614))
        {
            ReadValueLength(result, vrMode, byteOrder);
            // Signed 2-byte values; a length of 4 gives 2.
            for (int i = 0; i < result.GetSortKey(); i += 2)
            {
                short value = ReadInt16(byteOrder);
                result.SetKeywords(result.GetKeywords() + value.ToString() + StringTable.lha(873906206));
                result.SetCreatedTicks(result.GetCreatedTicks() + 1L);
            }
        }
        else if (vr == StringTable.lha(873977942))
        {
            ReadValueLength(result, vrMode, byteOrder);
            // 4-byte floats, counted the same way as the 4-byte integers.
            for (int i = 0; i < result.GetSortKey(); i += 4)
            {
                float value = ReadSingle(byteOrder);
                result.SetKeywords(result.GetKeywords() + value.ToString() + StringTable.lha(873906206));
                result.SetCreatedTicks(result.GetCreatedTicks() + 1L);
            }
        }
        else if (vr == StringTable.lha(873943819))
        {
            ReadValueLength(result, vrMode, byteOrder);
            // Steps 8 bytes per double, so a length of 16 gives 2 values.
            for (int i = 0; i < result.GetSortKey(); i += 8)
            {
                double value = ReadDouble(byteOrder);
                result.SetKeywords(result.GetKeywords() + value.ToString() + StringTable.lha(873906206));
                result.SetCreatedTicks(result.GetCreatedTicks() + 1L);
            }
        }
        else if (vr == StringTable.lha(873964892))
        {
            // GetVr assigns this VR to the three special tags without consuming VR bytes, so a
            // 32-bit length follows directly and no value is read.
            result.SetSortKey(ReadLength32(byteOrder, string.Empty));
            result.SetSizeBytes(reader.BaseStream.Position);
            result.SetCreatedTicks(1L);
        }
        else
        {
            // Any VR not matched above goes to ReadImplicitElement, which replaces the subject
            // with a fixed entry.
            ReadImplicitElement(vrMode, result);
            result.SetCreatedTicks(1L);
        }

        return result;
    }

    /// <summary>
    /// Explicit mode stores a 16-bit length and implicit mode a 32-bit one. Either way, the
    /// position after the length becomes the size bytes, the offset where the value starts.
    /// </summary>
    private void ReadValueLength(DocumentMetadata element, VrMode vrMode, ByteOrder byteOrder)
    {
        if (vrMode == VrMode.Explicit)
        {
            element.SetSortKey(ReadLength16(byteOrder));
        }
        else
        {
            element.SetSortKey(ReadLength32(byteOrder, string.Empty));
        }

        element.SetSizeBytes(reader.BaseStream.Position);
    }

    /// <summary>
    /// Reads sort-key bytes as text, clamped to what remains in the stream: a length of 20 with 8
    /// bytes left reads 8. The text is decoded with the platform default encoding and trimmed;
    /// newlines become a separator entry and NUL characters are removed.
    /// </summary>
    private void ReadTextValue(DocumentMetadata element)
    {
        long length = Math.Min((long)element.GetSortKey(), Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position));
        byte[] buffer = new byte[length];
        reader.Read(buffer, 0, (int)length);
        element.SetKeywords(Encoding.Default.GetString(buffer).Trim());
        element.SetKeywords(element.GetKeywords().Replace(Environment.NewLine, StringTable.lha(873906206)));
        element.SetKeywords(element.GetKeywords().Replace(Convert.ToChar(0).ToString(), string.Empty));
    }

    /// <summary>
    /// Reads a 4-byte length assembled from the littleEndian field rather than the per-element byte
    /// order, then reads or skips the value according to the parsed tag.
    /// </summary>
    private void ReadImplicitElement(VrMode vrMode, DocumentMetadata element)
    {
        element.SetSubject(StringTable.lha(873800076));
        // In explicit mode GetVr already consumed two bytes as a VR; rewinding makes them the
        // first two bytes of the length.
        if (vrMode == VrMode.Explicit)
        {
            reader.BaseStream.Position -= 2L;
        }

        byte b = ReadNextByte();
        byte b2 = ReadNextByte();
        byte b3 = ReadNextByte();
        byte b4 = ReadNextByte();
        int num;
        // Little-endian puts the first byte lowest, so 0x10 0 0 0 gives 16; big-endian puts it
        // highest, so 0 0 0 0x10 gives 16.
        if (littleEndian)
        {
            num = (b4 << 24) + (b3 << 16) + (b2 << 8) + b;
        }
        else
        {
            num = (b << 24) + (b2 << 16) + (b3 << 8) + b4;
        }

        // A length of 13 becomes 10 unless an odd starting offset was seen.
        if (num == 13 && !oddStart)
        {
            num = 10;
        }

        // Four 0xFF bytes assemble to -1, which is stored as a length of 0 and recorded in
        // undefinedLength.
        if (num == -1)
        {
            num = 0;
            undefinedLength = true;
        }

        element.SetSortKey(num);
        element.SetSizeBytes(reader.BaseStream.Position);
        // Tags listed here get specific handling; all others fall through to the plain string read
        // below.
        switch (DicomDictionary.ParseTag(element.GetTitle()))
        {
            case 131088u:
            case 524384u:
            case 1572944u:
            case 1573000u:
            case 2621444u:
            case 2621448u:
            case 2621488u:
                // These tags are read as ASCII text of the full length.
                element.SetKeywords(ReadString(num));
                return;
            case 2621442u:
            case 2621446u:
            case 2621456u:
            case 2621457u:
            case 2621696u:
            case 2621699u:
                // These read a single 2-byte word whatever the length value is.
                element.SetKeywords(ReadWord().ToString());
                return;
            case 2625616u:
            case 2625617u:
                {
                    string text = ReadString(num);
                    // Keeps only the text after the first backslash, if any: a\b gives b, and
                    // a\b\c gives b\c.
                    int separator = text.IndexOf('\\');
                    if (separator != -1)
                    {
                        text = text.Substring(separator + 1);
                    }

                    element.SetKeywords(text);
                    return;
                }
            case 2625618u:
                {
                    string value = ReadString(num);
                    element.SetKeywords(value);
                    return;
                }
            case 2625619u:
                {
                    string value2 = ReadString(num);
                    element.SetKeywords(value2);
                    return;
                }
            case 2626049u:
            case 2626050u:
            case 2626051u:
                // These store half the length as text and skip the value bytes, so a length of 512
                // stores 256.
                element.SetKeywords((num / 2).ToString());
                reader.BaseStream.Position += num;
                return;
            case 2145386512u:
                // This tag reads nothing and leaves the stream at the start of its value.
                return;
        }

        // If the default read throws, a fixed entry is stored instead and the length is skipped
        // from the current position.
        try
        {
            element.SetKeywords(ReadString(num));
        }
        catch
        {
            element.SetKeywords(StringTable.lha(873980087));
            reader.BaseStream.Position += num;
        }
    }

    /// <summary>
    /// Reads up to n bytes as ASCII and never past the stream end: n of 10 with 4 bytes left reads
    /// 4.
    /// </summary>
    private string ReadString(int n)
    {
        long remaining = Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position);
        int count = n > remaining ? (int)remaining : n;
        byte[] array = new byte[count];
        reader.Read(array, 0, count);
        return Encoding.ASCII.GetString(array);
    }

    private byte ReadNextByte()
    {
        return reader.ReadByte();
    }

    /// <summary>
    /// Combines two bytes according to the littleEndian field: 0x34 0x12 gives 0x1234 (4660)
    /// little-endian and 0x3412 (13330) big-endian.
    /// </summary>
    private ushort ReadWord()
    {
        byte b = ReadNextByte();
        byte b2 = ReadNextByte();
        ushort result;
        if (littleEndian)
        {
            result = Convert.ToUInt16((b2 << 8) + b);
        }
        else
        {
            result = Convert.ToUInt16((b << 8) + b2);
        }

        return result;
    }

    /// <summary>
    /// The three special tags get a fixed VR without any read. Explicit mode reads the next two
    /// bytes as characters. Implicit mode uses a fixed VR for odd-group elements up to 255, the
    /// dictionary for even groups and privateTags for other odd-group elements.
    /// </summary>
    private string GetVr(ushort group, ushort elementNumber, string tag, DicomTagSet privateTags, VrMode vrMode)
    {
        if (tag.Equals(StringTable.lha(873801231)))
        {
            return StringTable.lha(873964892);
        }

        if (tag.Equals(StringTable.lha(873801419)))
        {
            return StringTable.lha(873964892);
        }

        if (tag.Equals(StringTable.lha(873801406)))
        {
            return StringTable.lha(873964892);
        }

        if (vrMode == VrMode.Explicit)
        {
            byte b = reader.ReadByte();
            byte b2 = reader.ReadByte();

            return string.Format(StringTable.lha(873920179), Convert.ToChar(b), Convert.ToChar(b2));
        }

        if (group % 2 == 1 && elementNumber <= 255)
        {
            return StringTable.lha(873929211);
        }

        if (group % 2 == 0)
        {
            return DicomDictionary.GetVR(tag);
        }

        if (group % 2 == 1)
        {
            return privateTags.GetPrimary(tag);
        }

        return StringTable.lha(873800076);
    }

    /// <summary>
    /// Works like GetVr but never reads the stream: fixed names for the three special tags,
    /// dictionary names for even groups, a fixed name for odd-group elements up to 255, and
    /// privateTags otherwise.
    /// </summary>
    private string GetElementName(ushort group, ushort elementNumber, string tag, DicomTagSet privateTags)
    {
        if (tag.Equals(StringTable.lha(873801231)))
        {
            return StringTable.lha(873801529);
        }

        if (tag.Equals(StringTable.lha(873801419)))
        {
            return StringTable.lha(873801508);
        }

        if (tag.Equals(StringTable.lha(873801406)))
        {
            return StringTable.lha(873801473);
        }

        if (group % 2 == 0)
        {
            return DicomDictionary.GetTagName(tag);
        }

        if (group % 2 == 1 && elementNumber <= 255)
        {
            return StringTable.lha(873801574);
        }

        if (group % 2 == 1)
        {
            return privateTags.GetSecondary(tag);
        }

        return StringTable.lha(873980087);
    }

    /// <summary>
    /// Bytes arrive in file order. For big-endian data, reversing them gives BitConverter the order
    /// it reads on a little-endian host, so bytes 0x00 0x10 read big-endian give 16.
    /// </summary>
    private ushort ReadLength16(ByteOrder byteOrder)
    {
        byte[] array = new byte[2];
        reader.Read(array, 0, 2);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToUInt16(array, 0);
    }

    /// <summary>
    /// Same as ReadLength16 but for a 4-byte unsigned length.
    /// </summary>
    private uint ReadLength32(ByteOrder byteOrder, string reserved)
    {
        byte[] array = new byte[4];
        reader.Read(array, 0, 4);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToUInt32(array, 0);
    }

    /// <summary>
    /// Like the length readers; this and the following readers differ only in width and in the
    /// BitConverter method used.
    /// </summary>
    private ushort ReadUInt16(ByteOrder byteOrder)
    {
        byte[] array = new byte[2];
        reader.Read(array, 0, 2);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToUInt16(array, 0);
    }

    private short ReadInt16(ByteOrder byteOrder)
    {
        byte[] array = new byte[2];
        reader.Read(array, 0, 2);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToInt16(array, 0);
    }

    private uint ReadUInt32(ByteOrder byteOrder)
    {
        byte[] array = new byte[4];
        reader.Read(array, 0, 4);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToUInt32(array, 0);
    }

    private int ReadInt32(ByteOrder byteOrder)
    {
        byte[] array = new byte[4];
        reader.Read(array, 0, 4);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToInt32(array, 0);
    }

    private float ReadSingle(ByteOrder byteOrder)
    {
        byte[] array = new byte[4];
        reader.Read(array, 0, 4);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToSingle(array, 0);
    }

    /// <summary>
    /// All eight bytes are reversed as one unit for big-endian data before conversion to a double.
    /// </summary>
    private double ReadDouble(ByteOrder byteOrder)
    {
        byte[] array = new byte[8];
        reader.Read(array, 0, 8);
        if (byteOrder == ByteOrder.BigEndian)
        {
            array = Enumerable.Reverse(array).ToArray();
        }

        return BitConverter.ToDouble(array, 0);
    }
}
