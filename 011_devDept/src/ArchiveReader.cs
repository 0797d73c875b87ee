/*
 * Opens a paged archive file, checks its fixed-size volume header, records the offset and size of
 * the root region, and then hands itself to an XML model reader that builds the node tree. It also
 * keeps the prefix-to-URI bindings and the name and path rules that nodes use. Paths split on '/',
 * each step is parsed as a name, and any prefix in it must already be bound. The reader counts as
 * open exactly when Handle is non-null, and most lookups require that. Callers adjust Depth
 * through the increment and decrement methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

sealed class ArchiveReader
{
    public string FilePath;
    private bool readOnly;
    private int startLevel;
    public int Depth;
    /// <summary>
    /// Clamped to the range 0 to 100 and passed to PagedFile as the chunk size.
    /// </summary>
    private int chunkSize;
    public PagedFile Handle;
    public ulong RootOffset;
    public ulong RootSize;
    private ulong headerSize;
    /// <summary>
    /// Holds prefix and URI pairs and is created on the first AddEntry. While it is null, both
    /// lookups return false.
    /// </summary>
    private List<StringPair> entries;
    public PathNode Root;

    public ArchiveReader()
    {
    }

    public ArchiveReader(int ChunkSize)
    {
        readOnly = false;
        startLevel = 0;
        Depth = 0;
        // For example, 250 becomes 100 and -5 becomes 0.
        chunkSize = Math.Max(0, Math.Min(ChunkSize, 100));
        Handle = null;
        RootOffset = 0;
        RootSize = 0;
        headerSize = 0;
    }

    public void Open(string fname, string mode)
    {
        headerSize = (ulong)Marshal.SizeOf(typeof(VolumeHeader));
        this.FilePath = fname;
        ArchiveReader archive = this;
        // The mode must equal one of two resource strings, and the first of them sets readOnly.
        // Any other mode throws before the file is touched.
        readOnly = mode == StringResources.GetString(922912422);
        if (!readOnly && mode != StringResources.GetString(923199624)) { throw new Exception(); }
        Handle = null;
        try
        {
            Handle = new PagedFile(this.FilePath, PagedFile.OpenMode.OC_READ_ONLY, chunkSize);
            // A Stage of -1 marks a failed open; clearing Handle keeps IsOpen false.
            if (Handle.Stage == -1)
            {
                Handle = null;
                throw new Exception();
            }

            // The root is created only after Handle is set, because the node constructor requires
            // an open reader. Finishing it at once means every node later attached under it is
            // finished through SetParent.
            PathNode rootNode = new PathNode(archive);
            Root = rootNode;

            Root.Finish();
            VolumeHeader header = new VolumeHeader();
            ValidateHeader(Handle, ref header);
            // The header's root address is mapped through LogicalOffset, and the header's Used
            // field becomes RootSize.
            RootOffset = Handle.LogicalOffset(header.RootAddress);

            RootSize = header.Used;
        }
        catch (Exception ex)
        {
            throw ex;
        }

        try
        {
            // Tree building starts only after the root node and the root region fields have been
            // recorded.
            XmlModelReader scanner = new XmlModelReader(archive);

            scanner.Open();
            scanner.ProcessNodes();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Reads the header from offset 0 and rejects it when the first 8 ident characters differ from
    /// the resource string, Major is above 1, a 1.x header has Minor above 0, Size differs from the
    /// physical length, or a non-zero Major comes with Free other than 1024. For example, any 0.x
    /// header passes whatever its Minor and Free values are.
    /// </summary>
    public void ValidateHeader(PagedFile midi, ref VolumeHeader hdr)
    {
        midi.ReadHeader(ref hdr, Marshal.SizeOf(typeof(VolumeHeader)), 0);
        if (CharComparer.CompareCharsLimited(hdr.Ident, StringResources.GetString(922955973).ToCharArray(), 8) != 0) { throw new Exception(); }
        if (hdr.Major > 1) { throw new Exception(); }
        if (hdr.Major == 1 && hdr.Minor > 0) { throw new Exception(); }
        if (hdr.Size != midi.GetLength(PagedFile.AddressSpace.Physical)) { throw new Exception(); }
        if (hdr.Major != 0 && hdr.Free != 1024UL) { throw new Exception(); }
    }

    public bool IsOpen()
    {
        return Handle != null;
    }

    public PathNode GetRoot()
    {
        EnsureOpen(StringResources.GetString(922955958), 134, StringResources.GetString(922894806));
        return Root;
    }

    public void EnsureOpen(string file, int line, string func)
    {
        if (!IsOpen())
        {
            throw new Exception();
        }
    }

    /// <summary>
    /// Calling the resource separator s, the result for [a, b] is s+"a"+s+"b" when isAbsolute is
    /// false and "a"+s+"b" when it is true. An empty list gives s or the empty string.
    /// </summary>
    public string JoinPath(bool isAbsolute, List<string> dirs)
    {
        string path = string.Empty;
        if (!isAbsolute)
        {
            path += StringResources.GetString(923149633);
        }

        for (int index = 0; index < dirs.Count; index++)
        {
            path += dirs[index];
            if (!(index >= dirs.Count - 1))
            {
                path += StringResources.GetString(923149633);
            }
        }

        return path;
    }

    /// <summary>
    /// Indexes path[0] without a check, so the path must be non-empty. A leading '/' is skipped and
    /// sets isAbsolute to false; otherwise isAbsolute is true. Each segment is validated and
    /// appended, and a trailing slash appends one empty entry. For example, "/p:x/c/" yields false
    /// and ["p:x", "c", ""], which requires p to be bound. "a//b" throws because the empty middle
    /// segment fails ParseName.
    /// </summary>
    public void SplitPath(string path, ref bool isAbsolute, ref List<string> dirs)
    {
        if (dirs != null) { dirs.Clear(); }
        int index = 0;
        if (path[index] == '/')
        {
            isAbsolute = false;
            index = 1;
        }
        else
        {
            isAbsolute = true;
        }

        while (index < path.Length)
        {
            int separator = path.IndexOf('/', index);
            string name = string.Empty;
            if (separator != -1)
            {
                name = path.Substring(index, separator - index);
            }
            else
            {
                name = path.Substring(index);
            }

            if (!TryValidatePath(name, true))
            {
                throw new Exception();
            }

            dirs.Add(name);
            if (separator == -1)
            {
                break;
            }

            if (separator == path.Length - 1)
            {
                dirs.Add(string.Empty);
                return;
            }

            index = separator + 1;
        }
    }

    /// <summary>
    /// Turns any failure into false: a closed reader, bad name syntax or an unbound prefix.
    /// </summary>
    public bool TryValidatePath(string name, bool onlyECName)
    {
        try
        {
            EnsureOpen(StringResources.GetString(922955958), 221, StringResources.GetString(922955850));
            ValidatePath(name, onlyECName);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the prefix is checked against the bindings; the local name is checked for syntax alone.
    /// </summary>
    public void ValidatePath(string name, bool onlyECName)
    {
        string prefix, localName;
        ParseName(name, out prefix, out localName, onlyECName);
        string nodeURI;
        if (prefix.Length > 0 && !TryFindByName(prefix, out nodeURI))
        {
            throw new Exception();
        }
    }

    /// <summary>
    /// Linear search in insertion order; the first pair whose prefix matches wins.
    /// </summary>
    public bool TryFindByName(string prefix, out string nodeURI)
    {
        nodeURI = string.Empty;
        EnsureOpen(StringResources.GetString(922955958), 249, StringResources.GetString(922955825));
        if (entries != null)
        {
            IEnumerator<StringPair> ns = (IEnumerator<StringPair>)entries.GetEnumerator();
            while (ns.MoveNext())
            {
                if (ns.Current.First == prefix)
                {
                    nodeURI = ns.Current.Second;
                    return true;
                }
            }
        }

        return false;
    }

    public bool TryFindByValue(string uri, out string prefix)
    {
        prefix = string.Empty;
        EnsureOpen(StringResources.GetString(922955958), 268, StringResources.GetString(922955796));
        if (entries != null)
        {
            foreach (StringPair ns in entries)
            {
                if (ns.Second == uri)
                {
                    prefix = ns.First;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// When isNCName is set, an all-digit string is accepted and leaves both outputs empty, while a
    /// digit followed by any non-digit throws. Otherwise the first character must be an ASCII
    /// letter or '_'. Later ASCII characters may be letters, digits, '_', ':', '-' or '.', and
    /// characters with code 128 or above pass unchecked. At most one colon is allowed, and it must
    /// have text on both sides. For example, "x:y" gives prefix x and local name y, while ":y",
    /// "x:" and "a:b:c" all throw.
    /// </summary>
    public void ParseName(string str, out string prefix, out string localName, bool isNCName)
    {
        prefix = string.Empty;
        localName = string.Empty;
        int index;
        char current;
        int position;
        int colon;
        int length = str.Length;
        if (length == 0) { throw new Exception(); }
        current = str[0];
        if (isNCName && '0' <= current && current <= '9')
        {
            for (index = 1; index < length; index++)
            {
                current = str[index];
                if (current < '0' || current > '9')
                {
                    throw new Exception();
                }
            }

            return;
        }

        if (current < 128)
        {
            if (!('a' <= current && current <= 'z'))
            {
                if (!('A' <= current && current <= 'Z'))
                {
                    if (current != '_')
                    {
                        throw new Exception();
                    }
                }
            }
        }

        for (position = 1; position < length; position++)
        {
            current = str[position];
            if (current < 128)
            {
                if (!('a' <= current && current <= 'z'))
                {
                    if (!('A' <= current && current <= 'Z'))
                    {
                        if (current != '_' && current != ':')
                        {
                            if (!('0' <= current && current <= '9'))
                            {
                                if (current != '-' && current != '.')
                                {
                                    throw new Exception();
                                }
                            }
                        }
                    }
                }
            }
        }

        colon = str.IndexOf(':');
        if (colon != -1)
        {
            if (str.IndexOf(':', colon + 1) != -1) { throw new Exception(); }
            prefix = str.Substring(0, colon);
            localName = str.Substring(colon + 1);
            if (prefix.Length == 0 || localName.Length == 0) { throw new Exception(); }
        }
        else
        {
            prefix = string.Empty;
            localName = str;
        }
    }

    /// <summary>
    /// Both the prefix and the URI must be new, because binding either one a second time throws.
    /// This keeps the bindings one-to-one in both directions.
    /// </summary>
    public void AddEntry(string prefix, string nodeURI)
    {
        string bindPrefix = string.Empty;
        if (TryFindByName(prefix, out bindPrefix)) { throw new Exception(); }
        if (TryFindByValue(nodeURI, out bindPrefix)) { throw new Exception(); }
        if (entries == null)
        {
            entries = new List<StringPair>();
        }

        StringPair nsdecl = new StringPair(prefix, nodeURI);
        entries.Add(nsdecl);
    }

    /// <summary>
    /// Splits only to validate the path and discards the parts, so this throws on any bad step.
    /// </summary>
    public void ParsePath(string path)
    {
        bool isAbsolute = false;
        List<string> dirs = new List<string>();
        SplitPath(path, ref isAbsolute, ref dirs);
    }

    public int GetDepth()
    {
        return Depth;
    }

    public int GetStartLevel()
    {
        return startLevel;
    }

    /// <summary>
    /// Returns the bit length of end minus beg. For example, 8 gives 4, 1 gives 1 and 0 gives 0,
    /// and a negative difference, once cast to ulong, gives 64. Each mask test halves the remaining
    /// width, and the last test adds the final bit.
    /// </summary>
    public uint FloorLog2(long beg, long end)
    {
        ulong number = (ulong)(end - beg);
        uint log = 0;
        if ((number & 0xFFFFFFFF00000000) != 0)
        {
            number >>= 32;
            log += 32;
        }

        if ((number & 0x00000000FFFF0000) != 0)
        {
            number >>= 16;
            log += 16;
        }

        if ((number & 0x000000000000FF00) != 0)
        {
            number >>= 8;
            log += 8;
        }

        if ((number & 0x00000000000000F0) != 0)
        {
            number >>= 4;
            log += 4;
        }

        if ((number & 0x000000000000000C) != 0)
        {
            number >>= 2;
            log += 2;
        }

        if ((number & 0x0000000000000002) != 0)
        {
            number >>= 1;
            log += 1;
        }

        if ((number & 0x0000000000000001) != 0)
        {
            log += 1;
        }

        return log;
    }

    /// <summary>
    /// Depth changes by one without any bound, so it falls below zero if decrements outnumber
    /// increments.
    /// </summary>
    public void IncrementDepth()
    {
        Depth++;
    }

    public void DecrementDepth()
    {
        Depth--;
    }
}
