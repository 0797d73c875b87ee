/*
 * Imports a binary scene file: it reads a text header, a table of contents and its segments,
 * rebuilds the scene graph, and turns its geometry into named groups of meshes, points and
 * polygons. ReadStream copies the input into memory and checks the version. It records where the
 * geometry segments start and parses the graph segment into the shared objects dictionary, keyed
 * by element id. BuildTree then links nodes to their children and mappings, starting from
 * rootNode. CollectGeometry walks that tree, seeks back into the recorded segments to decode
 * geometry, and hands it to AddGeometry, which fills the groups in blocks or the header's point
 * and polygon stores. Referenced part files are loaded by a nested importer whose results are
 * merged into this one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Geometry;

sealed class ModelImporter : ExporterBase
{
    /// <summary>
    /// Output groups keyed by block name; CollectGeometry adds a name only after checking it, so
    /// each block is built once, and nested imports add only names that are not present yet.
    /// </summary>
    private readonly Dictionary<string, NamedGroup> blocks = new Dictionary<string, NamedGroup>();

    public static readonly Color DefaultColor = Color.White;

    /// <summary>
    /// Each entry is a pair of strings; AddMessage keeps at most one copy of each pair.
    /// </summary>
    private List<string[]> messages;
    private List<string> unsupportedEntities;
    private FileHeader header;
    private ElementNode rootNode;
    /// <summary>
    /// Every parsed element of the graph segment, keyed by its own id; BuildTree resolves child,
    /// dependency and mapping ids through this table.
    /// </summary>
    private Dictionary<int, ICounter> objects;
    /// <summary>
    /// Segment id (as text) mapped to the reader position just after that segment's element header,
    /// so CollectGeometry can later seek back and decode the geometry there.
    /// </summary>
    private Dictionary<string, int> segmentOffsets;
    private EntryTable entryTable;
    /// <summary>
    /// Set only for a top-level load; its directory is the base from which external part files are
    /// resolved.
    /// </summary>
    private string rootFileName;
    private string currentFileName;
    /// <summary>
    /// The progress dictionaries are keyed by file name and read with currentFileName, so that name
    /// must be seeded by LoadFile or LoadStream before any bytes are reported.
    /// </summary>
    private Dictionary<string, int> fileSizes;
    private Dictionary<string, int> bytesRead;
    private Dictionary<string, int> bytesSinceUpdate;
    /// <summary>
    /// Optional readable descriptions for type ids, appended by AddUnsupported when it reports an
    /// id it does not handle.
    /// </summary>
    private Dictionary<string, string> entityDescriptions;
    private InstanceReference rootInstance;

    public ModelImporter()
	{
        bytesSinceUpdate = new Dictionary<string, int>();
        bytesRead = new Dictionary<string, int>();
        fileSizes = new Dictionary<string, int>();
        messages = new List<string[]>();
        unsupportedEntities = new List<string>();
        objects = new Dictionary<int, ICounter>();
        segmentOffsets = new Dictionary<string, int>();
        entityDescriptions = new Dictionary<string, string>();

        // Seeds the description table for AddUnsupported; keys are type-id strings compared
        // against the ids read from the file.
        entityDescriptions[StringTable.Get(-908854200)] = StringTable.Get(-908854120);
        entityDescriptions[StringTable.Get(-908854137)] = StringTable.Get(-908854058);
        entityDescriptions[StringTable.Get(-908856518)] = StringTable.Get(-908856566);
        entityDescriptions[StringTable.Get(-908856482)] = StringTable.Get(-908856402);
        entityDescriptions[StringTable.Get(-908856444)] = StringTable.Get(-908856364);
        entityDescriptions[StringTable.Get(-908856777)] = StringTable.Get(-908856825);
        entityDescriptions[StringTable.Get(-908856735)] = StringTable.Get(-908856656);
        entityDescriptions[StringTable.Get(-908856689)] = StringTable.Get(-908856609);
        entityDescriptions[StringTable.Get(-908856634)] = StringTable.Get(-908857066);
	}

    /// <summary>
    /// a is the path; b is true when the file is loaded as a referenced part, in which case
    /// rootFileName is left unchanged. The progress counters for this file start at zero before any
    /// bytes are read.
    /// </summary>
    private bool LoadFile(string a, bool b)
    {
        if (!b)
        {
            rootFileName = a;
        }
        currentFileName = a;
        
        header = new FileHeader();

        bytesSinceUpdate[currentFileName] = 0;
        bytesRead[currentFileName] = 0;
        
        // The file is opened for reading while still letting other processes write to it;
        // ReadStream copies it fully into memory, so the handle is needed only during the copy.
        using (var fileStream = File.Open(a, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            return ReadStream(fileStream);
        }
    }

    /// <summary>
    /// Same entry path as LoadFile, for a caller that already holds a stream; b only names it for
    /// progress tracking and path resolution.
    /// </summary>
    public bool LoadStream(Stream a, string b)
    {
        rootFileName = b;
        currentFileName = b;
        header = new FileHeader();

        bytesSinceUpdate[currentFileName] = 0;
        bytesRead[currentFileName] = 0;

        return ReadStream(a);
    }

    /// <summary>
    /// Parses the whole file and returns whether geometry collection completed; false means either
    /// an unsupported version or a cancelled walk.
    /// </summary>
    private bool ReadStream(Stream fileStream) 
    {
        // The length is cast to int, so the progress math and the in-memory buffer both assume the
        // file fits in an int-sized byte count.
        fileSizes[currentFileName] = (int)fileStream.Length;

        var index = new DataSource();

        // Buffer to process file in memory
        var mem = new MemoryStream(fileSizes[currentFileName]);

        fileStream.CopyTo(mem);

        // The whole file is copied into a BinaryReader2 buffer and rewound to the start, so every
        // later seek works on memory and the original stream can be closed right away.
        var inputBuffer = BinaryReader2.Create((int)mem.Length, this);
        inputBuffer.Write(mem.ToArray(), 0, (int)mem.Length);
        inputBuffer.Rewind();
        fileStream.Close();

        index.SetReader(inputBuffer);

        // Read Header (ASCII)
        string line = inputBuffer.ReadString(80);
        // The header is 80 characters: characters 8 to 10 hold the version and everything from
        // index 11 on is kept as the comment.
        header.SetVersion(line.Substring(8, 3));
        header.SetComment(line.Substring(11));

        index.SetVersion(header.GetVersion());

        // Only versions from 8 up to, but not including, 10 are read; anything else records a
        // message and aborts before the table of contents is touched.
        if (header.GetVersion() < 8 || header.GetVersion() >= 10)
        {
            AddMessage(StringTable.Get(-908856966), StringTable.Get(-908856978) + header.GetVersion().ToString());
            return false;                
        }

        // A zero byte after the header switches the reader to little-endian; otherwise the
        // reader's existing byte order is kept.
        if (inputBuffer.ReadByte() == 0)
        {    
            inputBuffer.SetByteOrder(BinaryReader2.ByteOrder.LittleEndian);
        }

        int emptyField = inputBuffer.ReadInt32();

        // Read Table of Contents
        var tableOffset = inputBuffer.ReadInt32();
        // Identifies which segment holds the root node; a non-zero preceding field discards it,
        // and the first BinaryRecord found becomes the root instead.
        var lsgSegmentId = NameInfo.Read(index);
        if (emptyField != 0)
        {
            lsgSegmentId = null;
        }

        // Go to TOC
        inputBuffer.Position(tableOffset);

        // The table of contents is read completely before any segment is visited, because visiting
        // a segment moves the reader away from the table.
        var toc = new List<IndexRecord>();
        int entries = inputBuffer.ReadInt32();
        for (int i = 0; i < entries; i++)
        {
            toc.Add(IndexRecord.Read(index));
        }

        // Read each TOC entry and decode segment
        for (int i = 0; i < toc.Count; i++)
        {
            // The reader is reset for each entry because the previous segment may have left index
            // pointing at a sub-reader returned by RecordHeader2.
            index.SetReader(inputBuffer);
            var tocEntry = toc[i];
            inputBuffer.Position(tocEntry.GetOffset());

            // Read SegmentHeader
            var segmentHeader = SectionHeader.Read(index);

            string id1 = segmentHeader.GetSegmentId().ToString();
            index.SetSegmentType(segmentHeader.GetSegmentType());

            var gs = RecordHeader2.Read(index, true);

            var guid = gs.GetTypeId().ToString();
            // From here on, index reads from the reader returned by the segment's first element
            // header, not from the file buffer.
            index.SetReader(gs.GetReader());
            // Segments of this type, and the two later branches that do the same, are not decoded
            // now: only their payload position is stored for CollectGeometry to seek back to.
            if (guid.Equals(StringTable.Get(-908857023)))
            {
                segmentOffsets[id1] = index.GetReader().Position(); 
            }
            else if (guid.Equals(StringTable.Get(-908856943)))
            {
                // The graph segment starts with a BinaryRecord, followed by node elements up to an
                // end marker, then property elements up to a second marker, and then the entry
                // table.
                var osr = BinaryRecord.Read(index);

                objects[osr.GetId()] = osr;
                // With no root segment id, the first BinaryRecord seen becomes root; otherwise
                // only the record from the segment whose id matches is taken.
                if (lsgSegmentId == null ? rootNode == null : id1.Equals(lsgSegmentId.ToString()))
                {
                    rootNode = osr;
                }
                
                while (true)
                {
                    // ssisd marks where this element's header starts, so l below is the header's
                    // size and the remaining payload size can be derived from the declared length.
                    int ssisd = index.GetReader().Position();

                    var sd = RecordHeader2.Read(index, false);

                    int l = index.GetReader().Position() - ssisd;

                    string guid1 = sd.GetTypeId().ToString();

                    if (guid1.Equals(StringTable.Get(-908856863)))
                    {
                        var tm = Group.Read(index);
                        objects[tm.GetId()] = tm;
                    }
                    else if (guid1.Equals(StringTable.Get(-908857296)))
                    {
                        var bp = GeometryNode.FromSource(index);
                        objects[bp.GetId()] = bp;
                    }
                    else if (guid1.Equals(StringTable.Get(-908857344)))
                    {
                        var cjt = Material2.Read(index);
                        objects[cjt.GetId()] = cjt;
                    }
                    else if (guid1.Equals(StringTable.Get(-908857264)))
                    {
                        var slr = WrappedElementNode.FromSource(index);
                        objects[slr.GetId()] = slr;
                    }
                    else if (guid1.Equals(StringTable.Get(-908857184)))
                    {
                        var cs = ColorAttribute.Read(index);
                        objects[cs.GetId()] = cs;
                    }
                    else if (guid1.Equals(StringTable.Get(-908857104)))
                    {
                        var pi = NameNode.Read(index);
                        objects[pi.GetId()] = pi;
                    }
                    else if (guid1.Equals(StringTable.Get(-908857145)))
                    {
                        var t = InstanceDefinition.Read(index);
                        objects[t.GetId()] = t;
                    }
                    else if (guid1.Equals(StringTable.Get(-908856518)))
                    {
                        // The transform reader gets the payload size left after the header:
                        // declared length minus header bytes plus 4, the same amount the
                        // unsupported branch skips.
                        var tm = TransformNode.Read(index, sd.GetLength() - l + 4);
                        objects[tm.GetId()] = tm;
                    }
                    else if (guid1.Equals(StringTable.Get(-908856943)))
                    {
                        var wo = BinaryRecord.Read(index);                            
                        objects[wo.GetId()] = wo;
                    }
                    else if (guid1.Equals(StringTable.Get(-908855529)))
                    {
                        var cle = PolyMesh.Read(index);
                        objects[cle.GetId()] = cle;
                    }
                    else if (guid1.Equals(StringTable.Get(-908855449)))
                    {
                        var csl = SolidBody.Read(index);
                        objects[csl.GetId()] = csl;
                    }
                    else
                    {
                        // An unknown type is recorded once and its payload skipped, so parsing can
                        // continue with the next element.
                        AddUnsupported(guid1);

                        int dp = sd.GetLength() - l + 4;
                        index.GetReader().Skip(dp);                                    
                    }

                    int p = index.GetReader().Position();
                    int ptgd = sd.GetLength();
					// Computes the element's expected end (start + declared length + 4) minus the
					// current position. For example, start 100, length 50 and position 140 give
					// 14, so 14 unread bytes are skipped to reach 154.
					int t2 = (p - 4 - ptgd - ssisd) * (-1);
					if (t2 > 0)
					{
						index.GetReader().Skip(t2);
						p = index.GetReader().Position();
					}

                    // Looks ahead at the next element's length and type id; on the end marker the
                    // loop stops, otherwise the reader returns to p so the next pass reads that
                    // header itself.
                    index.GetReader().ReadInt32();

                    string ssgkh = NameInfo.Read(index).ToString();
                    if (ssgkh.Equals(StringTable.Get(-908855366)))
                    {                                    
                        break;
                    }
                    index.GetReader().Position(p);
                }

                // Second list in the graph segment: attribute and property elements, ended by the
                // same marker string as the node list.
                while (true)
                {
                    int lsgd = index.GetReader().Position();

                    var sdfg = RecordHeader2.Read(index, false);

                    int gsp = index.GetReader().Position() - lsgd;

                    string guid1 = sdfg.GetTypeId().ToString();
                    
                    if (guid1.Equals(StringTable.Get(-908855413)))
                    {
                        var ina = NameAttribute.Read(index);
                        objects[ina.GetId()] = ina;
                    }
                    else if (guid1.Equals(StringTable.Get(-908855333)))
                    {
                        var kla = ScaledSequenceEntry.FromSource(index);
                        objects[kla.GetId()] = kla;
                    }
                    else if (guid1.Equals(StringTable.Get(-908855765)))
                    {
                        var gfc = TokenRecord.Parse(index);
                        objects[gfc.GetId()] = gfc;
                    }
                    else if (guid1.Equals(StringTable.Get(-908855687)))
                    {
                        var u = CachedArrowSource.Read(index);
                        objects[u.GetId()] = u;
                    }
                    else if (guid1.Equals(StringTable.Get(-908855736)))
                    {
                        var c = Annotation.Read(index);
                        objects[c.GetId()] = c;
                    }
                    else
                    {
                        AddUnsupported(guid1);

                        // Unlike the node loop, this loop does no realignment after a supported
                        // element, so each reader here must consume exactly its own payload.
                        int l = sdfg.GetLength() - gsp + 4;
                        index.GetReader().Skip(l);
                    }

                    int end = index.GetReader().Position();

                    index.GetReader().ReadInt32();

                    string sdh = NameInfo.Read(index).ToString();

                    if (sdh.Equals(StringTable.Get(-908855366)))
                    {
                        break;
                    }

                    index.GetReader().Position(end);
                }
                // The entry table follows the property list and supplies the per-node key/value
                // mappings BuildTree attaches.
                entryTable = EntryTable.ReadFrom(index);
            }
            else if (guid.Equals(StringTable.Get(-908855656)))
            {
                segmentOffsets[id1] = index.GetReader().Position();
            }
            else if (guid.Equals(StringTable.Get(-908855565)))
            {
                segmentOffsets[id1] = index.GetReader().Position();
            }
            else
            {
                AddUnsupported(guid);
            }
        }

        // Needs a root node from the graph segment; the tree is linked from its id before geometry
        // is collected.
        BuildTree(rootNode.GetId(), objects);

        return CollectGeometry(rootNode, null, inputBuffer, index);
    }

    /// <summary>
    /// Links the scene graph nodes to their children in depth first fashion
    /// </summary>
    private void BuildTree(int a, Dictionary<int, ICounter> b)
    {
        // The dictionary indexer throws if a dependency or mapping id is absent, while child ids
        // are looked up with TryGetValue and only produce a message.
        var r = (ElementNode)b[a];

        for (int i = 0; i < r.GetDependencyIds().Length; i++)
        {
            ICounter g = b[r.GetDependencyIds()[i]];
            r.AddDependency(g);            
        }

        // Entries in the entry table pair two element ids; both are resolved through the object
        // table and attached to this node as a mapping.
        var u = entryTable.FindEntry(a);

        if (u != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<int, int> kv in u.GetPairs())
            {
                r.AddMapping(b[kv.Key], b[kv.Value]);
            }
        }

        // GetSizes supplies the child ids of this node in the order they are attached.
        int[] nodes = r.GetSizes();
        for (int i = 0; i < nodes.Length; i++)
		{
            b.TryGetValue(nodes[i], out ICounter child);
            ElementNode grandChild = (ElementNode)child;
            if (grandChild == null)
            {
                AddMessage(StringTable.Get(-908855613), StringTable.Get(-908856015) + r.GetId().ToString() + StringTable.Get(-908856025) + r.GetType().FullName + StringTable.Get(-908856040) + nodes[i].ToString());
            }
            else
            {
                // A child already attached elsewhere is shared: a clone placed under r is added
                // instead, and it is not recursed into again, so a node reached twice is linked
                // only once.
                if (grandChild.GetParent() != null)
                {
                    ElementNode replica = grandChild.CloneUnder(r);
                    r.AddChild(replica);
                    continue;
                }
                r.AddChild(grandChild);
                grandChild.SetParent(r);
                // Recursion follows children depth first, so a node's parent is set before its own
                // children are linked.
                BuildTree(nodes[i], b);
            }
		}
    }

    /// <summary>
    /// Returns false only on cancellation, which stops the whole walk. parent is the group that
    /// receives references and geometry at this level; the walk may swap it for a new child group.
    /// </summary>
    private bool CollectGeometry(ElementNode shapeInstance, NamedGroup parent, BinaryReader2 inputBuffer, DataSource index)
    {
        if (base.IsCancelled)
        {
            return false;
        }

        // An instance definition becomes a reference in parent to a block named after the node
        // name plus the id of its first child, with the node's local transform. The block's
        // content is collected only the first time that name is seen.
        if (shapeInstance is InstanceDefinition)
        {
            int od = shapeInstance.GetSizes()[0];

            var s = GetNodeName(shapeInstance) + StringTable.Get(-908859048) + od.ToString();
            InstanceReference store = new InstanceReference(s, GetLocalTransformation(shapeInstance));
            parent.GetItems().Add(store);

            if (!GetBlocks().ContainsKey(s))
            {
                NamedGroup ostf = new NamedGroup(s);                
                CollectGeometry(shapeInstance.GetChildren()[0], ostf, inputBuffer, index);
                GetBlocks().Add(s, ostf);
            }
        }
        else
        {
            // A named node opens a new group: a reference to it goes into the current parent, and
            // that group becomes the parent for the rest of this node's geometry and children. It
            // is skipped when the parent already carries the same name.
            if (shapeInstance is NameNode)
            {
                string ssf = GetNodeName(shapeInstance);               
                if (!String.IsNullOrEmpty(ssf))
                {
                    int nse = shapeInstance.GetId();

                    var st = ssf + StringTable.Get(-908859048) + nse.ToString();
                    if (!parent.GetName().Equals(st))
                    {
                        InstanceReference storee = new InstanceReference(st, GetLocalTransformation(shapeInstance));
                        parent.GetItems().Add(storee);

                        var ostt = new NamedGroup(st);
                        GetBlocks().Add(st, ostt);
                        
                        parent = ostt;
                    }              
                }
            }

            // For geometry-bearing nodes, color and component name are resolved once; only the
            // first TokenRecord mapping is decoded and any further ones only produce a message.
            if (shapeInstance is WrappedElementNode || shapeInstance is PolyMesh || shapeInstance is SolidBody)
            {
                Color matColor = GetColor(shapeInstance);
                string component = GetComponentName(shapeInstance);
                bool fls = false;
                foreach (KeyValuePair<ICounter, ICounter> osg in shapeInstance.GetMappings())
                {
                    if (osg.Value is TokenRecord)
                    {
                        if (!fls)
                        {
                            fls = true;
                            // The token's label is a segment id, used to find the payload position
                            // stored in segmentOffsets during parsing.
                            var sds = ((TokenRecord)osg.Value).Label();

                            if (shapeInstance is WrappedElementNode)
                            {
                                // The shared buffer position is saved and restored around the
                                // seek, so the caller's position is the same afterwards even if
                                // decoding throws.
                                int sudu = inputBuffer.Position();
                                inputBuffer.Position(this.segmentOffsets[sds]);

                                SurfaceData he = null;
                                try
                                {
                                    index.SetReader(inputBuffer);                                
                                    he = SurfaceData.Read(index);
                                }
                                catch (Exception lsy)
                                {
                                    AddMessage(StringTable.Get(-908855613), lsy.Message);
                                }

                                inputBuffer.Position(sudu);

                                if (he != null)
                                {
                                    // Geometry is added with an identity transform; placement
                                    // comes from the instance references built along the walk.
                                    AddGeometry(shapeInstance.GetId(), he, null, null, new Identity(), matColor, component, parent);
                                }
                            }
                            else if (shapeInstance is PolyMesh)
                            {
                                int din = inputBuffer.Position();
                                inputBuffer.Position(this.segmentOffsets[sds]);
                                PolyData pi = null;
                                try
                                {
                                    index.SetReader(inputBuffer);                                
                                    pi = PolyData.Read(index);
                                }
                                catch (Exception le)
                                {
                                    AddMessage(StringTable.Get(-908855613), le.Message);
                                }

                                inputBuffer.Position(din);

                                if (pi != null)
                                {
                                    AddGeometry(shapeInstance.GetId(), null, pi, null, new Identity(), matColor, component, parent);
                                }
                            }
                            else if (shapeInstance is SolidBody)
                            {                            
                                int slsk = inputBuffer.Position();
                                inputBuffer.Position(segmentOffsets[sds]);

                                SolidData sl = null;
                                try
                                {
                                    index.SetReader(inputBuffer);                                
                                    sl = SolidData.Read(index);
                                }
                                catch (Exception lsrth)
                                {
                                    AddMessage(StringTable.Get(-908855613), lsrth.Message);
                                }

                                inputBuffer.Position(slsk);

                                if (sl != null)
                                {
                                    AddGeometry(shapeInstance.GetId(), null, null, sl, new Identity(), matColor, component, parent);
                                }
                            }
                        }
                        else
                        {
                            int b = shapeInstance.GetId();
                            AddMessage(StringTable.Get(-908855613), StringTable.Get(-908856015) + b.ToString() + StringTable.Get(-908855971));
                        }
                    }
                }
            }
            else if (shapeInstance is BinaryRecord)
            {
                // A BinaryRecord with no parent is the scene root: it gets its own block and
                // becomes the root instance, and everything below is collected into that block.
                if (shapeInstance.GetParent() == null)
                {
                    int b = shapeInstance.GetId();
                    string ssw = GetNodeName(shapeInstance);
                    var soo = ssw + StringTable.Get(-908859048) + b.ToString();
                    var replica = new NamedGroup(soo);
                    GetBlocks().Add(replica.GetName(), replica);
                    SetRootInstance(new InstanceReference(replica.GetName(), GetLocalTransformation(shapeInstance)));
                    parent = replica;
                }
                else
                {
                    // Add the content of a part stored in a different file
                    string filenamenotexists = rootFileName;
                    string tt = null;
                    try
                    {
                        // Cuts the root path at the last occurrence of the separator string; if it
                        // is absent, LastIndexOf returns -1, Substring throws, and the catch
                        // reports the reference as missing.
                        string p3 = filenamenotexists.Substring(0, filenamenotexists.LastIndexOf(StringTable.Get(-908951051), StringComparison.Ordinal));
                        char dec = System.IO.Path.DirectorySeparatorChar;
                        filenamenotexists = p3 + dec + ((BinaryRecord)shapeInstance).GetName();
                        // The resolved path is accepted only if it stays inside that directory, so
                        // a name that climbs out of it leaves tt null and the file counts as
                        // missing.
                        if (IsInsideFolder(p3 + dec, filenamenotexists))
                        {
                            tt = filenamenotexists;
                        }
                    }
                    catch (Exception)
                    {
                        header.SetReferenceStatus(((BinaryRecord)shapeInstance).GetName(), false);
                        AddMessage(StringTable.Get(-908855613), StringTable.Get(-908855908) + filenamenotexists);
                    }

                    // File.Exists returns false for a null path, so rejected or unresolved
                    // references take this branch too.
                    if (!FileExists(tt))
                    {
                        header.SetReferenceStatus(((BinaryRecord)shapeInstance).GetName(), false);
                        AddMessage(StringTable.Get(-908855613), StringTable.Get(-908855817) + tt);
                    }
                    else
                    {                    
                        header.SetReferenceStatus(((BinaryRecord)shapeInstance).GetName(), true);

                        ClearTranslation((Transformation) GetWorldTransformation(shapeInstance).Clone(), new Vector3D());

                        try
                        {
                            // The nested import runs as a separate importer, so its state never
                            // touches this one; only the current file name is saved and restored
                            // around it.
                            string k = currentFileName;
                            var newjt = new ModelImporter();
                            newjt.LoadFile(tt, true);

                            foreach (string[] error in newjt.GetMessages())
                            {
                                AddMessage(error[0], error[1]);
                            }
                            foreach (string u in newjt.GetUnsupportedEntities())
                            {
                                AddUnsupported(u);
                            }

                            // Blocks from the part are merged without overwriting existing names,
                            // except the part's root block, whose links and items go straight into
                            // the current parent.
                            foreach (var r in newjt.GetBlocks())
                            {
                                if (r.Key != newjt.GetRootInstance().GetName() && !blocks.ContainsKey(r.Key))
                                {
                                    blocks.Add(r.Key, r.Value);
                                }
                            }

                            parent.GetLinks().AddRange(newjt.GetBlocks()[newjt.GetRootInstance().GetName()].GetLinks());
                            parent.GetItems().AddRange(newjt.GetBlocks()[newjt.GetRootInstance().GetName()].GetItems());

                            currentFileName = k;
                            
                        }
                        catch (Exception)
                        {
                            AddMessage(StringTable.Get(-908855613), StringTable.Get(-908855864) + tt);
                        }
                    }
                }
            }

            // Children are collected into the current parent (or the group opened above); a
            // GeometryNode contributes only its first child.
            for (int i = 0; i < shapeInstance.GetChildren().Count; i++)
            {
                ElementNode osff = shapeInstance.GetChildren()[i];

                if (!CollectGeometry(osff, parent, inputBuffer, index))
                {
                    return false;
                }

                if (shapeInstance is GeometryNode)
                {
                    break;
                }
            }
        }

        return true;
    }

    private bool FileExists(string a)
    {
        bool b = File.Exists(a);    
        return b;
    }

    /// <summary>
    /// Both paths are made absolute and the base gets a trailing separator, so a sibling such as
    /// dir2 cannot pass as inside dir. The comparison ignores case.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        string baseFull = Path.GetFullPath(folder);
        if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
        {
            baseFull += Path.DirectorySeparatorChar;
        }
        return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The first ColorAttribute on the node wins; with none, the color is inherited through the
    /// parents, and White is the fallback at the top.
    /// </summary>
    private Color GetColor(ElementNode a)
    {
        Color b = Color.Empty;

        bool c = false;
        foreach (var r in a.GetAttributes())
        {
            if (r is ColorAttribute && !c)
            {
                c = true;
                b = ((ColorAttribute)r).GetColor();
            }
        }

        if (b == Color.Empty && a.GetParent() != null)
        {
            b = GetColor(a.GetParent());
        }

        if (b == Color.Empty)
        {
            b = DefaultColor;
        }

        return b;
    }

    /// <summary>
    /// Each TransformNode attribute is multiplied onto the left of the running product, so with
    /// attributes T1 then T2 the result is T2 * T1.
    /// </summary>
    private Transformation GetLocalTransformation(ElementNode shapeInstance)
    {
        Transformation im = new Identity();
		foreach (var r in shapeInstance.GetAttributes())
        {
            if (r is TransformNode)
            {
				im = (Transformation) ((TransformNode) r).GetTransformation().Clone() * im;
            }
        }

        return im;
    }

    /// <summary>
    /// Walks upward, putting each ancestor's transform attributes to the left of the product
    /// gathered so far. It stops once the node reached has no parent of its own, and it needs a
    /// node that has a parent.
    /// </summary>
    private Transformation GetWorldTransformation(ElementNode shapeInstance)
    {
        Transformation im = new Identity();
        ElementNode sw = shapeInstance;

		while (true)
        {
			foreach (var r in sw.GetAttributes())
            {
                if (r is TransformNode)
                {
					im = (Transformation) ((TransformNode) r).GetTransformation().Clone() * im;
                }
            }

            sw = sw.GetParent();

            if (sw.GetParent() == null)
            {
                break;
            }
        }

        return im;
    }

    /// <summary>
    /// Builds a path of names from the root down to this node, joined with '#'. For example, names
    /// Asm, Sub and Part give Asm#Sub#Part.
    /// </summary>
    private string GetComponentName(ElementNode shapeInstance)
    {
        IList<string> tol = new List<string>();
        ElementNode sw = shapeInstance;
        
        while (sw != null)
        {
            if (sw is NameNode
                || sw is InstanceDefinition
                || sw is Group
                || sw is BinaryRecord)
            {
                var s = GetNodeName(sw);
                if (s != null)
                {
                    // A name equal to the one just inserted is skipped, so a node and its naming
                    // parent that share a name appear only once.
                    if (tol.Count == 0 || !tol[0].Equals(s))
                    {
                        // Instance definition names lose a fixed-length suffix when they end in
                        // one of three known endings, 7, 7 or 3 characters long.
                        if (sw is InstanceDefinition)
                        {
                            if (s.EndsWith(StringTable.Get(-908856286), StringComparison.Ordinal))
                            {
                                s = s.Substring(0, s.Length - 7);
                            }
                            else if (s.EndsWith(StringTable.Get(-908856304), StringComparison.Ordinal))
                            {
                                s = s.Substring(0, s.Length - 7);
                            }
                            else if (s.EndsWith(StringTable.Get(-908856314), StringComparison.Ordinal))
                            {
                                s = s.Substring(0, s.Length - 3);
                            } 
                        }
                        tol.Insert(0, s);   
                    }
                }
            }
            sw = sw.GetParent();
        }

        var sbuilder = new StringBuilder();
        for (int i = 0; i < tol.Count; i++)
        {
            var r = tol[i];
            sbuilder.Append(r);            
            if (i < tol.Count-1)
            {
                sbuilder.Append('#');
            }
        }

        if (sbuilder.Length > 0)
        {
            return sbuilder.ToString();
        }

        // Root object name as default component name
        return StringTable.Get(-908977921);
    }

    /// <summary>
    /// Looks at mapping keys that are NameAttributes. The value under the second key string always
    /// replaces the result, while the first key's value fills it only if it is still empty or
    /// equals the default name. Null means no name was found.
    /// </summary>
    private string GetNodeName(ElementNode a)
    {
        string tol = null;
        ElementNode sw = a;
        if (sw != null)
        {
            var ds = sw.GetMappings();
            System.Collections.Generic.IEnumerator<ICounter> enums = ds.Keys.GetEnumerator();
            while (enums.MoveNext())
            {
                var r = enums.Current;
                if (r is NameAttribute)
                {
                    var s = ((NameAttribute)r).GetValue();
                    if (s.Equals(StringTable.Get(-908856200)))
                    {
                        if (tol == null || tol.Equals(StringTable.Get(-908977921)))
                        {
                            tol = ((NameAttribute)ds[r]).GetValue();
                            // The first key's value is cut at the first occurrence of either of
                            // two marker strings.
                            int p = tol.IndexOf(StringTable.Get(-908856213), StringComparison.Ordinal);
                            if (p != -1)
                            {
                                tol = tol.Substring(0, p);
                            }
                            p = tol.IndexOf(StringTable.Get(-908856225), StringComparison.Ordinal);
                            if (p != -1)
                            {
                                tol = tol.Substring(0, p);
                            }
                        }
                    }
                    else if (s.Equals(StringTable.Get(-908856238)))
                    {
                        tol = ((NameAttribute)ds[r]).GetValue();
                    }
                }
            }
        }

        return tol;
    }

    /// <summary>
    /// Exactly one of x, y or z is expected non-null. Before version 9, surfaces become meshes and
    /// solids become points; from version 9 on, surfaces become triangle lists and poly data
    /// becomes polygons. Any exception is logged and reported as a message tagged with the
    /// component name.
    /// </summary>
    private void AddGeometry(int b, SurfaceData x, PolyData y, SolidData z, Transformation transf, Color matColor, string component, NamedGroup cs)
    {
        try
        {
            if (header.GetVersion() < 9)
            {
                if (x != null)
                {
                    SeriesData lod = x.GetSeries();                    
	                var normals = lod.GetYValues();

	                var vertexColors = lod.GetWeights();
	
	                var faces = lod.GetIndices();
	
	                var vertices = lod.GetXValues();
                    // An empty surface is skipped silently in this branch, while the version 9
                    // branch reports a message.
                    if (vertices == null || vertices.Count == 0)
                    {
                        return;
                    }

                    // Normals are directions, so they are transformed by a copy with its
                    // translation zeroed, while positions use the full transform.
                    Transformation transf2 = (Transformation) transf.Clone();
                    ClearTranslation(transf2, new Vector3D());

                    // count total elements to preallocate arrays:								
                    int pol_vertices = 0;
                    int pol_faces = 0;
                    int fini;
                    int finf;

                    // faces holds offsets where triangle strips start; a strip from ini to fin has
                    // fin - ini vertices and fin - ini - 2 triangles. For offsets [0, 5, 9] that
                    // is 9 vertices and 3 + 2 = 5 triangles.
                    for (int i = 0; i < faces.Count - 1; i++)
                    {
                        fini = faces[i];
                        finf = faces[i+1];
                        pol_vertices += finf - fini;
                        pol_faces += (finf - fini)-2;
                    }

                    double[] matdif = null;

                    if (vertexColors == null || vertexColors.Count == 0)
                    {
                        matdif = new double[pol_faces * 3];
                        for (int j = 0; j < matdif.Length; j += 3)
                        {
                            matdif[j] = matColor.R;
                            matdif[j + 1] = matColor.G;
                            matdif[j + 2] = matColor.B;
                        }
                    }
                    else
                    {
                        matdif = new double[vertexColors.Count];
                        for (int j = 0; j < matdif.Length; j++)
                        {
							matdif[j] = (double) vertexColors[j];
                        }
                    }

	                // Vertex k of the strips is stored at index k, so the arrays sized from the
	                // strip counts assume the offsets start at zero.
	                devDept.Geometry.Point3D[] v = new devDept.Geometry.Point3D[pol_vertices];
	                double[] n = new double[pol_vertices * 3];
	                devDept.Geometry.IndexTriangle[] it = new IndexTriangle[pol_faces];
                    int count = 0;
	                for (int i = 0; i < faces.Count-1; i++)
	                {
                        int ini = faces[i];
                        int fin = faces[i + 1];

		                for (int k = ini; k < fin; k++)
		                {
                            // The vector coordinates are accessed each three elements
                            var tmp = k * 3;
			                devDept.Geometry.Point3D pnt = new devDept.Geometry.Point3D(vertices[tmp], vertices[tmp + 1], vertices[tmp + 2]);
			                pnt.TransformBy(transf);
			                v[k] = pnt;
			
			                var temp = new devDept.Geometry.Point3D(normals[tmp], normals[tmp + 1], normals[tmp + 2]);
			                temp.TransformBy(transf2);				
			                n[tmp] = temp.X;
			                n[tmp+1] = temp.Y;
			                n[tmp+2] = temp.Z;
		                }
		
		                for (int k = ini; k < fin - 2; k++)
		                {
                            // Every other triangle in a strip swaps its last two vertices so that
                            // all triangles keep the same winding.
                            if ((k-ini) % 2 == 0)
                            {
                                it[count] = new SmoothTriangle(k, k + 1, k + 2);
                            }
                            else
                            {
                                it[count] = new SmoothTriangle(k, k + 2, k + 1);
                            }
                            count++;
		                }
	                }

	                cs.GetLinks().Add(new Link2(v, it, n, matColor));
                }
                else if (z != null)
                {
                    SeriesData lod = z.GetSeries();
                    var vertices = lod.GetXValues();

                    var vertexColors = lod.GetWeights();
                    // Solids are stored as points; with no per-vertex colors, the material color
                    // is repeated once for each xyz triple.
                    if (vertexColors == null || vertexColors.Count == 0)
                    {
                        vertexColors = new List<float>();
		                for (int i = 0; i < vertices.Count; i+=3)
		                {
                            vertexColors.Add(matColor.R);
                            vertexColors.Add(matColor.G);
                            vertexColors.Add(matColor.B);
		                }
                    }

                    header.AddPoints(vertices, vertexColors, component);
                }
                
            }
            else
            {
                // >= JT 9.0

                if (x != null)
                {
                    var accessor = x.GetAccessor();
	                var normals = accessor.GetWeights();
	                var vertexColors = accessor.GetOffsets();
	                var faces = accessor.GetIndices();
                    var vertices = accessor.GetValues();
                    // Only the first index list is used, read as plain triples; Count / 3 drops
                    // any trailing indices that do not make up a whole triangle.
                    if (vertices == null || vertices.Count == 0 || faces[0].Count == 0)
                    {
                        AddMessage(StringTable.Get(-908855613), StringTable.Get(-908856249));
                        return;
                    }

	                var v = Utility.DoublesToPointArray3D(vertices.ToArray());
	                var indexes = faces[0];
	                var it = new devDept.Geometry.IndexTriangle[indexes.Count / 3];
	                for (int i = 0; i < it.Length; i++)
	                {
		                int tempIdx = i * 3;
		                it[i] = new SmoothTriangle(indexes[tempIdx], indexes[tempIdx + 1], indexes[tempIdx + 2]);
	                }

                    cs.GetLinks().Add(new Link2(v, it, null, matColor));
                }
                else if(y != null)
                {
                    // The primary entry of the selection is used, falling back to the primary of
                    // the fallback selection when it is null.
                    var ig = y.GetContent().GetSelection();
                    var s = ig.GetPrimary();
                    if (s == null)
                    {
                        s = ig.GetFallback().GetPrimary();
                    }
                    
                    IList<double> nls = null;
                    if (s.GetNormalSource() != null)
                    {
                        nls = s.GetNormalSource().GetNormals();
                    }

                    var lod = s;
                    var faces = lod.GetSecondList();
                    var indexes = lod.GetFirstList();
                    if(lod.GetLookup() == null)
                    {
                        return;
                    }

                    var vertices = lod.GetLookup().GetValues();
                    // With no normal source, the list is filled with the material color for each
                    // vertex triple so the index math below stays valid.
                    if (nls == null)
                    {
                        nls = new List<double>();
                        for (int i = 0; i < vertices.Count; i += 3)
                        {
                            nls.Add(matColor.R);
                            nls.Add(matColor.G);
                            nls.Add(matColor.B);
                        }
                    }

                    ClearTranslation((Transformation) transf.Clone(), new Vector3D());
                    // indexes holds start offsets into faces, and faces holds vertex numbers; each
                    // run becomes one polygon. For offsets [0, 3, 7], the polygons use faces 0 to
                    // 2 and faces 3 to 6.
                    for (int k = 0; k < indexes.Count - 1; k++)
                    {
                        int ini = indexes[k];
                        int fin = indexes[k + 1];
                        var v = new System.Collections.Generic.List<double[]>();
                        var n = new System.Collections.Generic.List<double[]>();
                        for (int i = ini; i < fin; i++)
                        {
                            int tmp = faces[i] * 3;
                            double xc = vertices[tmp];
                            double yc = vertices[tmp + 1];
                            double zc = vertices[tmp + 2];
                            devDept.Geometry.Point3D pnt = new devDept.Geometry.Point3D(xc, yc, zc);
                            pnt.TransformBy(transf);
                            v.Add(new double[] { pnt.X, pnt.Y, pnt.Z });
                            n.Add(new double[] { nls[tmp], nls[tmp + 1], nls[tmp + 2] });
                        }                        

                        // Positions are transformed by transf, but the normal values are passed on
                        // unchanged.
                        header.AddPolygon(v, n, component);
                    }
                }                
            }
        }
        catch (System.Exception a)
        {
            System.Console.WriteLine(a.ToString());
            System.Console.Write(a.StackTrace);
            AddMessage(StringTable.Get(-908855613), StringTable.Get(-908856150) + component + StringTable.Get(-908856025) + a.Message + StringTable.Get(-908939401));
        }
    }

    /// <summary>
    /// Duplicate pairs are ignored, so repeated failures of the same kind are reported only once.
    /// </summary>
    public void AddMessage(string a, string b)
    {
        foreach (var r in messages)
        {
            if (r[0].Equals(a) && r[1].Equals(b))
            {
                return;
            }
        }

        messages.Add(new string[] { a, b });
    }

    private void AddUnsupported(string a)
    {
        // A type id with a known description is reported together with that description; the final
        // text is stored once.
        string nae = entityDescriptions.ContainsKey(a) ? a + StringTable.Get(-908856025) + entityDescriptions[a] + StringTable.Get(-908939401) : a;
        foreach (string r in unsupportedEntities)
        {
            if (r.Equals(nae))
            {
                return;
            }
        }

        unsupportedEntities.Add(nae);
    }

    public InstanceReference GetRootInstance()
    {
        return this.rootInstance;
    }        
    
    /// <summary>
    /// Set only when the scene root BinaryRecord is reached; a nested importer relies on it to find
    /// its root block.
    /// </summary>
    private void SetRootInstance(InstanceReference value)
    {
        this.rootInstance = value;
    }

    public Dictionary<string, NamedGroup> GetBlocks()
    {
        return this.blocks;
    }

    #region Bridge Methods
    public Dictionary<string, System.Collections.Generic.List<object[]>> GetPropertyTables() {
        return header.GetPropertyTables();
    }

    public Dictionary<string, System.Collections.Generic.List<object[]>> GetStyleTables() {
        return header.GetStyleTables();
    }
    
    public Dictionary<string,System.Collections.Generic.List<object[]>> GetLayerTables() {
        return header.GetLayerTables();
    }

    public Dictionary<string,bool> GetFlags() {
        return header.GetFlags();
    }

    /// <summary>
    /// Row-major 4x4 identity matrix.
    /// </summary>
    public double[] GetIdentityMatrix() {
        return new double[]{ 1,0,0,0, 
                             0,1,0,0, 
                             0,0,1,0, 
                             0,0,0,1};
    }

    public bool NeedsUpdate() {
        return false;
    }

    /// <summary>
    /// True when, on any of the three axes, the two extent values read from the header are equal.
    /// </summary>
    public bool HasDuplicateSlots() {
        double[][] noi = header.GetExtents();
        return noi[0][0] == noi[0][1] || noi[1][0] == noi[1][1] || noi[2][0] == noi[2][1];
    }

    public bool CanExport() {
        return true;
    }

    public double[][] GetExtents() {
        return this.header.GetExtents();
    }
    
    public System.Collections.Generic.List<string[]> GetMessages() {
        return this.messages;
    }        
    public System.Collections.Generic.List<string[]> GetWarnings() {
        return header.GetWarnings();
    }

    /// <summary>
    /// Adds a bytes slot for the current file and reports progress each time more than 1% of the
    /// file has gone by. For a 10000-byte file the step is 100, and 100 is taken off the counter on
    /// each report.
    /// </summary>
    public void ReportProgress(int a) {
        if (this.bytesRead == null) {
            return;
        }

        this.bytesRead[currentFileName] = this.bytesRead[currentFileName] + a;
        this.bytesSinceUpdate[currentFileName] = this.bytesSinceUpdate[currentFileName] + a;

        if (this.bytesSinceUpdate[currentFileName] > this.fileSizes[currentFileName] / 100) {
            this.bytesSinceUpdate[currentFileName] = this.bytesSinceUpdate[currentFileName] - this.fileSizes[currentFileName] / 100;
            UpdateProgress(this.bytesRead[currentFileName], this.fileSizes[currentFileName]);
        }
    }
    
    public System.Collections.Generic.List<string> GetUnsupportedEntities() {
        return this.unsupportedEntities;
    }

    #endregion

    /// <summary>
    /// Overwrites the matrix's translation column in place; with a zero vector it turns an affine
    /// transform into its linear part.
    /// </summary>
    private static void ClearTranslation(devDept.Geometry.Transformation value, Vector3D v)
    {
        value.Matrix[0, 3] = v.X;
        value.Matrix[1, 3] = v.Y;
        value.Matrix[2, 3] = v.Z;
    }
}
