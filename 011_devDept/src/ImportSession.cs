/*
 * Parses a binary model file into a graph of records, then turns that graph into named transform
 * groups plus triangle, polygon and point data. ReadStream loads the whole file into memory,
 * checks the header and reads a section table. For each section it either records where the
 * payload starts or decodes a model section's records into the nodes dictionary, keyed by handle.
 * LinkNodes wires those records into a tree of dependencies, mappings and children under the root
 * model node. ProcessNode then walks the tree, opens groups, loads referenced files through nested
 * sessions and hands decoded entities to AddGeometry; callers read results through the getters
 * after Load returns.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

#pragma warning disable 1591

/// <summary>
/// Holds the state of one import, so each referenced file is read by its own new instance, whose
/// results are then merged into the parent's.
/// </summary>
internal sealed class ImportSession : LoaderBase
{
    /// <summary>
    /// Final fallback colour in GetNodeColor when neither a node nor any of its ancestors supplies
    /// a ShapeNode2 colour.
    /// </summary>
    public static readonly Color DefaultColor = Color.White;
    /// <summary>
    /// Each entry is a two-element array of source and message; AddMessage keeps pairs unique.
    /// </summary>
    private List<string[]> messages;
    /// <summary>
    /// Display strings built by AddUnsupported, one per distinct record or section name that has no
    /// reader.
    /// </summary>
    private List<string> unsupportedEntities;
    private readonly string unnamedSolidLabel = StringResources.Resolve(923156342);
    private readonly string unnamedSolidName = StringResources.Resolve(923156312);

    private GeometryCollector collector;
    private GraphNode rootNode;
    /// <summary>
    /// Every record decoded from the model sections, keyed by its Count() value; LinkNodes resolves
    /// handles against this map.
    /// </summary>
    private Dictionary<int, ICountable> nodes;
    /// <summary>
    /// Payload start positions keyed by section key string; ProcessNode looks them up through an
    /// EntityRecord2's Text() to seek the buffer before decoding an entity.
    /// </summary>
    private Dictionary<string, int> sectionOffsets;
    /// <summary>
    /// Read after the record lists of a model section; LinkNodes asks it for the mapping pairs of
    /// each handle.
    /// </summary>
    private RecordMap recordMap;
    /// <summary>
    /// Directory base for external references; only the non-reference Load overloads set it.
    /// </summary>
    private string rootFilePath;
    private string currentFilePath;
    private Dictionary<string, int> fileSizes; //contains file size
    private Dictionary<string, int> bytesRead; //contains bytes already read
    private Dictionary<string, int> bytesSinceProgress; //contains bytes already read used to calculate percentage
    /// <summary>
    /// Maps record names to extra text that AddUnsupported appends to the reported name.
    /// </summary>
    private Dictionary<string, string> renamedEntities;
    /// <summary>
    /// Set only when ProcessNode meets a ModelNode without a parent; a parent session uses its name
    /// to find this session's top-level group.
    /// </summary>
    private NamedTransform rootDefinition;

    /// <summary>
    /// All groups built by this session, keyed by group name; nested sessions' groups are merged
    /// into it.
    /// </summary>
    private readonly Dictionary<string, NamedTransformGroup> groups = [];

    public ImportSession()
    {
        bytesSinceProgress = [];
        bytesRead = [];
        fileSizes = [];
        messages = [];
        unsupportedEntities = [];
        nodes = new Dictionary<int, ICountable>();
        sectionOffsets = new Dictionary<string, int>();

        // Fixed lookup used only by AddUnsupported.
        renamedEntities = new Dictionary<string, string>
        {
            { StringResources.Resolve(923156281), StringResources.Resolve(923156233) },
            { StringResources.Resolve(923156210), StringResources.Resolve(923156163) },
            { StringResources.Resolve(923156135), StringResources.Resolve(923156087) },
            { StringResources.Resolve(923156043), StringResources.Resolve(923155995) },
            { StringResources.Resolve(923155957), StringResources.Resolve(923155909) },
            { StringResources.Resolve(923155874), StringResources.Resolve(923155826) },
            { StringResources.Resolve(923155792), StringResources.Resolve(923155745) },
            { StringResources.Resolve(923155706), StringResources.Resolve(923155658) },
            { StringResources.Resolve(923155635), StringResources.Resolve(923155587) }
        };
    }

    /// <summary>
    /// Opens a file on disk and parses it; isReference is true when the file is loaded as an
    /// external reference from another session's ProcessNode.
    /// </summary>
    private bool Load(string path, bool isReference)
    {
        // A referenced file keeps rootFilePath unset in its own instance, so only the top-level
        // path is used as the base directory.
        if (!isReference)
        {
            rootFilePath = path;
        }

        currentFilePath = path;

        // A fresh collector per load, so geometry from an earlier Load call on this instance is
        // not carried over.
        collector = new GeometryCollector();
        // Progress counters are keyed by file path and must exist before ReportProgress runs for
        // this path.
        bytesSinceProgress[currentFilePath] = 0;
        bytesRead[currentFilePath] = 0;

        // FileShare.ReadWrite lets the file be opened while another process still holds it open
        // for writing.
        using (Stream c = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            return ReadStream(c);
        }
    }

    /// <summary>
    /// Parses the file using a stream.
    /// </summary>
    /// <param name="fileStream">The System.IO.Stream object from which the data is read from.</param>
    /// <param name="filePath">The file path identifier.</param>
    public bool Load(Stream fileStream, string filePath)
    {
        rootFilePath = filePath;

        currentFilePath = filePath;

        collector = new GeometryCollector();
        bytesSinceProgress[currentFilePath] = 0;
        bytesRead[currentFilePath] = 0;

        return ReadStream(fileStream);
    }

    /// <summary>
    /// Decodes the whole file. It validates the header, reads the section table and fills nodes,
    /// sectionOffsets and recordMap, then links the tree under rootNode and processes it. Returns
    /// false on an out-of-range header value or when ProcessNode stops.
    /// </summary>
    private bool ReadStream(Stream stream)
    {
        // The size is cast to int and recorded first; the progress threshold in ReportProgress is
        // one hundredth of it.
        fileSizes[currentFilePath] = (int)stream.Length;
        ParameterBlock reader = new();

        // The stream is copied into memory so sections can later be reached by absolute position
        // with SetPosition.
        MemoryStream memoryStream = new((int)fileSizes[currentFilePath]);
        stream.CopyTo(memoryStream);
        // The session itself is passed to the buffer along with its length.
        ByteBuffer buffer = ByteBuffer.Create((int)memoryStream.Length, this);
        buffer.WriteBytes(memoryStream.ToArray(), 0, (int)memoryStream.Length);
        buffer.Rewind();

        // The input stream is closed here, including one a caller passed to the public Load
        // overload.
        stream.Close();

        reader.SetSource(buffer);

        // The first 80 bytes form a text header: characters 8 to 10 carry a value the collector
        // parses, and the rest from index 11 is stored as the name.
        string line = buffer.ReadFixedString(80);
        collector.SetToleranceText(line[8..11]);
        collector.SetName(line[11..]);

        reader.SetScale(collector.GetTolerance());

        // Only values from 8 up to but not including 10 are accepted. AddGeometry later picks its
        // decoding path by whether the value is below 9.
        if (collector.GetTolerance() < 8.0 || collector.GetTolerance() >= 10.0)
        {
            AddMessage(StringResources.Resolve(923155559), StringResources.Resolve(923155547) + collector.GetTolerance().ToString());
            return false;
        }

        // A zero flag byte switches the buffer to little-endian for every later multi-byte read.
        if (buffer.ReadAlignedByte() == 0)
        {
            buffer.SetByteOrder(ByteBuffer.ByteOrder.LittleEndian);
        }

        // A nonzero reserved field drops the tag read below, so the root becomes simply the first
        // model record met.
        int reservedField = buffer.ReadAlignedInt();
        int startLocation = buffer.ReadAlignedInt();

        Identifier currentTag = Identifier.Read(reader);
        if (reservedField != 0)
        {
            currentTag = null;
        }

        // startLocation is an absolute offset to the section table: a count followed by that many
        // ImageInfo entries.
        buffer.SetPosition(startLocation);

        var localSections = new List<ImageInfo>();

        var noSections = buffer.ReadAlignedInt();

        for (int i = 0; i < noSections; i++)
        {
            localSections.Add(ImageInfo.Read(reader));
        }

        // Each section is handled independently. The reader is pointed back at the main buffer
        // first because the previous iteration left it on a sub-stream.
        for (int i = 0; i < localSections.Count; i++)
        {
            reader.SetSource(buffer);

            ImageInfo section = localSections[i];

            // The table entry's GetWidth() value is used as the absolute offset of the section in
            // the buffer.
            buffer.SetPosition(section.GetWidth());

            // The block's payload text becomes the section's key (ss); the element kind is passed
            // to the reader before the chunk header is parsed.
            IndexedBlock oTag = IndexedBlock.Read(reader);
            string ss = oTag.GetPayload().ToString();
            reader.SetNode(oTag.GetElementKind());

            ChunkHeader val = ChunkHeader.Read(reader, true);
            string sectionName = val.SectionInfo().ToString();

            // From here, reads come from the chunk's own stream, not the main buffer.
            reader.SetSource(val.Stream());

            if (sectionName.Equals(StringResources.Resolve(923155504)))
            {
                // Only the starting position is stored; the payload is decoded later, on demand,
                // when a node maps to this key.
                sectionOffsets[ss] = reader.GetSource().GetPosition();
            }
            else if (sectionName.Equals(StringResources.Resolve(923155456)))
            {
                // A model section opens with its ModelNode, followed by two record lists that each
                // end with a terminator identifier, and then the record map.
                ModelNode tableRecord = ModelNode.Read(reader);
                nodes[tableRecord.Count()] = tableRecord;

                // With no tag, the first model record read becomes the root. Otherwise the root is
                // the model whose section key matches the tag text, and a later match replaces an
                // earlier one.
                if (currentTag == null ? rootNode == null : ss.Equals(currentTag.ToString()))
                {
                    rootNode = tableRecord;
                }

                // First record list. Each record starts with a ChunkHeader whose name picks the
                // reader and whose Version() gives the record length used for skipping.
                while (true)
                {
                    int begin = reader.GetSource().GetPosition();

                    ChunkHeader t1 = ChunkHeader.Read(reader, false);

                    // Bytes the header itself consumed; subtracting it from Version() plus 4 gives
                    // the body length still to read.
                    int position = reader.GetSource().GetPosition() - begin;

                    string itemName = t1.SectionInfo().ToString();

                    if (itemName.Equals(StringResources.Resolve(923155408)))
                    {
                        ReferenceNode3 reference = ReferenceNode3.Read(reader);
                        nodes[reference.Count()] = reference;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155361)))
                    {
                        LodNode ts = LodNode.Read(reader);
                        nodes[ts.Count()] = ts;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155313)))
                    {
                        ForwardingWrapper ucs = ForwardingWrapper.Read(reader);
                        nodes[ucs.Count()] = ucs;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155265)))
                    {
                        WrappedNode2 v1 = WrappedNode2.FromSource(reader);
                        nodes[v1.Count()] = v1;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155217)))
                    {
                        ShapeNode2 viewport = ShapeNode2.Read(reader);
                        nodes[viewport.Count()] = viewport;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155169)))
                    {
                        WrappedNode i1 = WrappedNode.Wrap(reader);
                        nodes[i1.Count()] = i1;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155122)))
                    {
                        InstanceNode bl = InstanceNode.Read(reader);
                        nodes[bl.Count()] = bl;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923156135)))
                    {
                        // TransformedShape receives the remaining body length explicitly, e.g.
                        // Version() 40 with a 12-byte header passes 32.
                        TransformedShape er = TransformedShape.Read(reader, t1.Version() - position + 4);
                        nodes[er.Count()] = er;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155456)))
                    {
                        ModelNode t2 = ModelNode.Read(reader);
                        nodes[t2.Count()] = t2;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155074)))
                    {
                        ShapeNode lt = ShapeNode.Read(reader);
                        nodes[lt.Count()] = lt;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923155026)))
                    {
                        ShapeProxy appid = ShapeProxy.ReadShape(reader);
                        nodes[appid.Count()] = appid;
                    }
                    else
                    {
                        // Unknown records are listed and their body skipped whole, so the end
                        // lands at begin + Version() + 4: begin 100, header 12, Version() 40 skips
                        // 32 and ends at 144.
                        AddUnsupported(itemName);

                        int tempLocation4 = t1.Version() - position + 4;
                        reader.GetSource().ReadAlignedBytes(tempLocation4);
                    }

                    int currentPositions = reader.GetSource().GetPosition();
                    int tempLocation3 = t1.Version();
                    // Bytes still left before the record end, which a reader may not have
                    // consumed. With begin 100, Version() 40 and the reader stopping at 130: -(130
                    // - 4 - 40 - 100) = 14, so 14 bytes are skipped to reach 144.
                    int tempLocation2 = (currentPositions - 4 - tempLocation3 - begin) * -1;
                    if (tempLocation2 > 0)
                    {
                        reader.GetSource().ReadAlignedBytes(tempLocation2);
                        currentPositions = reader.GetSource().GetPosition();
                    }

                    // Peeks at the next int and identifier to see whether the list ends here.
                    reader.GetSource().ReadAlignedInt();

                    // On the terminator the loop exits with the position after it. Otherwise the
                    // position is restored so the next iteration rereads those bytes as a record
                    // header.
                    if (Identifier.Read(reader).ToString().Equals(StringResources.Resolve(923154983)))
                    {
                        break;
                    }
                    else
                    {
                        reader.GetSource().SetPosition(currentPositions);
                    }
                }

                // Second record list, parsed the same way but without skipping leftover bytes
                // after a known reader returns.
                while (true)
                {
                    int begin = reader.GetSource().GetPosition();

                    ChunkHeader t1 = ChunkHeader.Read(reader, false);

                    int position = reader.GetSource().GetPosition() - begin;

                    string itemName = t1.SectionInfo().ToString();

                    if (itemName.Equals(StringResources.Resolve(923154934)))
                    {
                        LicenseSnapshot l = LicenseSnapshot.FromRequest(reader);
                        nodes[l.Count()] = l;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923154886)))
                    {
                        ClipNode l = ClipNode.FromSource(reader);
                        nodes[l.Count()] = l;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923154838)))
                    {
                        EntityRecord2 l = EntityRecord2.Read(reader);
                        nodes[l.Count()] = l;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923154792)))
                    {
                        ShortRecord l = ShortRecord.Read(reader);
                        nodes[l.Count()] = l;
                    }
                    else if (itemName.Equals(StringResources.Resolve(923154745)))
                    {
                        HandleWrapper l = HandleWrapper.Read(reader);
                        nodes[l.Count()] = l;
                    }
                    else
                    {
                        AddUnsupported(itemName);

                        int tempLocation4 = t1.Version() - position + 4;
                        reader.GetSource().ReadAlignedBytes(tempLocation4);
                    }

                    // Saved so the look-ahead below can be undone when it is not the terminator.
                    int currentPosition = reader.GetSource().GetPosition();

                    reader.GetSource().ReadAlignedInt();

                    if (Identifier.Read(reader).ToString().Equals(StringResources.Resolve(923154983)))
                    {
                        break;
                    }
                    else
                    {
                        reader.GetSource().SetPosition(currentPosition);
                    }
                }

                // Read directly after the second list's terminator, so both loops must end exactly
                // at it.
                recordMap = RecordMap.Read(reader);
            }
            else if (sectionName.Equals(StringResources.Resolve(923154697)))
            {
                sectionOffsets[ss] = reader.GetSource().GetPosition();
            }
            else if (sectionName.Equals(StringResources.Resolve(923154654)))
            {
                sectionOffsets[ss] = reader.GetSource().GetPosition();
            }
            else
            {
                AddUnsupported(sectionName);
            }
        }

        // Linking starts at the root model's handle; a file without a model section reaches this
        // point with rootNode still null.
        LinkNodes(rootNode.Count(), nodes);

        return ProcessNode(rootNode, null, buffer, reader);
    }

    /// <summary>
    /// Recursively builds the tree from one record: it resolves stride handles into dependencies,
    /// record-map pairs into mappings and shape handles into children. Missing handles are reported
    /// as messages and skipped.
    /// </summary>
    private void LinkNodes(int handle, Dictionary<int, ICountable> records)
    {
        GraphNode p1 = (GraphNode)records[handle];
        // Dependency handles; each must already be in records, or a message names the handle and
        // the node type.
        int[] linkedList = p1.GetStrides();

        for (int j = 0; j < linkedList.Length; j++)
        {
            if (records.TryGetValue(linkedList[j], out ICountable ss))
            {
                p1.AddDependency(ss);
            }
            else
            {
                AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154592) + linkedList[j] + StringResources.Resolve(923154578) + p1.GetType().FullName + StringResources.Resolve(923154569));
            }
        }

        // Pairs from the record map become key-to-value mappings on this node; ProcessNode and
        // GetNodeName later read them.
        IntMapCodec reactorLinks = recordMap.get(handle);
        if (reactorLinks != null)
        {
            foreach (KeyValuePair<int, int> reactorLink in reactorLinks.Entries())
            {
                p1.AddMapping(records[reactorLink.Key], records[reactorLink.Value]);
            }
        }

        // Child handles. A child is linked and recursed into only the first time it is reached.
        int[] childLinkedList = p1.GetShape();
        for (int j = 0; j < childLinkedList.Length; j++)
        {
            records.TryGetValue(childLinkedList[j], out ICountable child);
            GraphNode p = (GraphNode)child;

            if (p == null)
            {
                AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154592) + p1.Count() + StringResources.Resolve(923154578) + p1.GetType().FullName + StringResources.Resolve(923154550) + childLinkedList[j]);
            }
            else
            {
                if (p.GetParent() != null) //if child tablerecord has already been assigned to another owner create a new instance.
                {
                    // The clone is attached under the second owner but not recursed into here, so
                    // each original record is linked only once.
                    GraphNode p2 = p.CloneWith(p1);
                    p1.AddChild(p2);
                    continue;
                }

                // The parent is set before recursing, so a handle reached again deeper in the tree
                // takes the clone branch and recursion cannot loop back.
                p1.AddChild(p);
                p.SetParent(p1);
                LinkNodes(childLinkedList[j], records);
            }
        }
    }

    /// <summary>
    /// Walks the linked tree depth first, carrying the current group that receives entries and
    /// geometry. Instances, named wrappers and the root model switch or create groups, referenced
    /// models are imported from other files, and shape nodes produce geometry. Returns false only
    /// when an abort is requested.
    /// </summary>
    private bool ProcessNode(GraphNode node, NamedTransformGroup group, ByteBuffer buffer, ParameterBlock reader)
    {
        // An abort makes this return false, and every caller up the recursion stops its child
        // loop.
        if (AbortRequested)
        {
            return false;
        }

        ImportSession dn;

        // An instance adds a reference entry to the current group, keyed by its name plus its
        // first shape handle. Its definition is built only once, from its first child, into a
        // group of that key.
        if (node is InstanceNode)
        {
            int blockRecordHandle = node.GetShape()[0];
            string s3 = GetNodeName(node) + StringResources.Resolve(923145751) + blockRecordHandle.ToString();

            NamedTransform blockDefinition = new NamedTransform(s3, GetLocalTransformation(node));

            // Needs a non-null group, which the root ModelNode or an enclosing wrapper supplies
            // before any instance is reached.
            group.Entries().Add(blockDefinition);

            // The new group is registered only after its subtree is processed, and instances whose
            // key already exists only add the reference entry.
            if (!GetGroups().ContainsKey(s3))
            {
                NamedTransformGroup cl1 = new NamedTransformGroup(s3);
                ProcessNode(node.GetChildren()[0], cl1, buffer, reader);
                GetGroups().Add(s3, cl1);
            }
        }
        else
        {
            // A wrapper with a non-empty name starts a new group keyed by name plus handle, and
            // the current group gets a reference entry to it. Unnamed wrappers leave geometry in
            // the current group.
            if (node is WrappedNode)
            {
                string blockName = GetNodeName(node);
                if (!string.IsNullOrEmpty(blockName))
                {
                    int blockRecordHandle = node.Count();
                    string s3 = blockName + StringResources.Resolve(923145751) + blockRecordHandle.ToString();

                    // Skipped when the current group already has this key, so a wrapper does not
                    // nest a group inside itself.
                    if (!group.GroupName().Equals(s3))
                    {
                        NamedTransform blockDefinition2 = new NamedTransform(s3, GetLocalTransformation(node));

                        group.Entries().Add(blockDefinition2);

                        NamedTransformGroup cl1 = new NamedTransformGroup(s3);
                        GetGroups().Add(s3, cl1);

                        // Children of this wrapper now go into the new group.
                        group = cl1;
                    }
                }
            }

            // Geometry nodes look up their entity through a mapping whose value is an
            // EntityRecord2. That record's text is a section key recorded in ReadStream.
            if (node is WrappedNode2 || node is ShapeNode || node is ShapeProxy)
            {
                Color rgb = GetNodeColor(node);

                string s4 = GetLayerPath(node);

                bool val2 = false;

                // Only the first EntityRecord2 mapping is decoded; any further one on the same
                // node adds a message instead.
                foreach (KeyValuePair<ICountable, ICountable> thisTag in node.GetMappings())
                {
                    if (thisTag.Value is EntityRecord2)
                    {
                        if (!val2)
                        {
                            val2 = true;
                            string currentName = ((EntityRecord2)thisTag.Value).Text();

                            if (node is WrappedNode2)
                            {
                                // The buffer position is saved and restored around each on-demand
                                // decode, so the walk is unaffected by the jump to the section
                                // payload.
                                int currentReaderPosition = buffer.GetPosition();

                                // The decoder class follows the node type: WrappedNode2 uses
                                // ElementReader, ShapeNode uses SectionHeader and ShapeProxy uses
                                // ZoneInfo. Each is passed to AddGeometry in its own argument
                                // slot.
                                buffer.SetPosition(sectionOffsets[currentName]);

                                ElementReader currentEntity = null;
                                try
                                {
                                    reader.SetSource(buffer);
                                    currentEntity = ElementReader.Read(reader);
                                }
                                catch (Exception ex)
                                {
                                    AddMessage(StringResources.Resolve(923154606), ex.Message);
                                }
                                // Restored even when decoding threw; a failed decode only adds a
                                // message and skips AddGeometry.
                                buffer.SetPosition(currentReaderPosition);

                                if (currentEntity != null)
                                {
                                    // An identity transform is passed, so these vertices stay in
                                    // the node's local coordinates.
                                    AddGeometry(node.Count(), currentEntity, null, null, new devDept.Geometry.Identity(), rgb, s4, group);
                                }
                            }
                            else if (node is ShapeNode)
                            {
                                int currentReaderPosition = buffer.GetPosition();

                                buffer.SetPosition(sectionOffsets[currentName]);

                                SectionHeader currentEntity = null;
                                try
                                {
                                    reader.SetSource(buffer);
                                    currentEntity = SectionHeader.Read(reader);
                                }
                                catch (Exception ex)
                                {
                                    AddMessage(StringResources.Resolve(923154606), ex.Message);
                                }
                                buffer.SetPosition(currentReaderPosition);

                                if (currentEntity != null)
                                {
                                    AddGeometry(node.Count(), null, currentEntity, null, new devDept.Geometry.Identity(), rgb, s4, group);
                                }
                            }
                            else if (node is ShapeProxy)
                            {
                                int currentReaderPosition = buffer.GetPosition();

                                buffer.SetPosition(sectionOffsets[currentName]);

                                ZoneInfo currentEntity = null;
                                try
                                {
                                    reader.SetSource(buffer);
                                    currentEntity = ZoneInfo.Create(reader);
                                }
                                catch (Exception ex)
                                {
                                    AddMessage(StringResources.Resolve(923154606), ex.Message);
                                }
                                buffer.SetPosition(currentReaderPosition);

                                if (currentEntity != null)
                                {
                                    AddGeometry(node.Count(), null, null, currentEntity, new devDept.Geometry.Identity(), rgb, s4, group);
                                }
                            }
                        }
                        else
                        {
                            AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154592) + node.Count() + StringResources.Resolve(923154489));
                        }
                    }
                }
            }
            else if (node is ModelNode model)
            {
                // A ModelNode without a parent is the root: it creates the top-level group and the
                // root definition, which a parent session uses to find this session's geometry.
                if (node.GetParent() == null)
                {
                    NamedTransformGroup cl1 = new NamedTransformGroup(GetNodeName(node) + StringResources.Resolve(923145751) + node.Count().ToString());

                    GetGroups().Add(cl1.GroupName(), cl1);

                    NamedTransform d1 = new NamedTransform(cl1.GroupName(), GetLocalTransformation(node));

                    SetRootDefinition(d1);

                    group = cl1;
                }
                else
                {
                    // A model with a parent refers to another file, named by the model's name and
                    // looked up in the directory of the top-level file.
                    string currentFile = rootFilePath;
                    string newFile = null;
                    try
                    {
                        // Cuts the root path at the last occurrence of a separator string. If the
                        // string is absent or the path is null, the slice throws and the catch
                        // below reports the reference as unresolved.
                        string tempFilePath = currentFile[..currentFile.LastIndexOf(StringResources.Resolve(923154426), StringComparison.Ordinal)];
                        currentFile = string.Concat(tempFilePath, Path.DirectorySeparatorChar.ToString(), model.GetName());
                        newFile = currentFile;
                    }
                    catch (Exception)
                    {
                        // The label's flag records whether the referenced file was found.
                        collector.AddLabel(model.GetName(), false);
                        AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154418) + currentFile);
                    }

                    // newFile is still null when path building failed, and File.Exists returns
                    // false for null, so that case lands here too.
                    if (!FileExists(newFile))
                    {
                        collector.AddLabel(model.GetName(), false);
                        AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154375) + newFile);
                    }
                    else
                    {
                        collector.AddLabel(model.GetName(), true);

                        ResetTranslation((devDept.Geometry.Transformation)GetAccumulatedTransformation(node).Clone(), new devDept.Geometry.Vector3D());

                        try
                        {
                            string s2 = currentFilePath;
                            // A separate session parses the referenced file with its own
                            // collector, node table and groups; only messages, unsupported names
                            // and groups are copied back.
                            dn = new ImportSession();
                            dn.Load(newFile, true);

                            foreach (string[] s in dn.GetMessages())
                            {
                                AddMessage(s[0], s[1]);
                            }

                            foreach (string s in dn.GetUnsupportedEntities())
                            {
                                AddUnsupported(s);
                            }

                            // Merges every group from the nested file except its root group and
                            // any name this session already holds, so the first definition of a
                            // name is kept.
                            foreach (KeyValuePair<string, NamedTransformGroup> keyValuePair in dn.GetGroups())
                            {
                                if (keyValuePair.Key != dn.GetRootDefinition().GetName() && !GetGroups().ContainsKey(keyValuePair.Key))
                                {
                                    GetGroups().Add(keyValuePair.Key, keyValuePair.Value);
                                }
                            }

                            // The nested root group's geometry and entries are inlined into the
                            // current group rather than kept as a separate group.
                            group.Links().AddRange(dn.GetGroups()[dn.GetRootDefinition().GetName()].Links());
                            group.Entries().AddRange(dn.GetGroups()[dn.GetRootDefinition().GetName()].Entries());

                            currentFilePath = s2;
                        }
                        catch (Exception)
                        {
                            AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154334) + newFile);
                        }
                    }
                }
            }

            // Children are visited in order with the group chosen above. Instances never reach
            // this loop, so their children are processed only through the first-child call above.
            for (int i = 0; i < node.GetChildren().Count; i++)
            {
                GraphNode p1 = node.GetChildren()[i];

                if (!ProcessNode(p1, group, buffer, reader))
                {
                    return false;
                }

                // Only the first child of a LodNode is processed.
                if (node is LodNode)
                {
                    break;
                }
            }
        }

        return true;
    }

    private bool FileExists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Returns the colour of the first ShapeNode2 among a node's dependencies, else the nearest
    /// ancestor's, else DefaultColor. A ShapeNode2 whose colour is Color.Empty also falls through
    /// to the parent.
    /// </summary>
    private Color GetNodeColor(GraphNode node)
    {
        Color rgb = Color.Empty;
        bool val = false;

        foreach (ICountable tag1 in node.GetDependencies())
        {
            if (tag1 is ShapeNode2 && !val)
            {
                val = true;
                rgb = ((ShapeNode2)tag1).GetColor();
            }
        }

        if ((rgb == Color.Empty) && (node.GetParent() != null))
        {
            rgb = GetNodeColor(node.GetParent());
        }

        if (rgb == Color.Empty)
        {
            rgb = DefaultColor;
        }

        return rgb;
    }

    /// <summary>
    /// Composes the node's own TransformedShape dependencies, ignoring ancestors. Each is
    /// left-multiplied, so with dependencies A then B the result is B * A and A is applied first.
    /// </summary>
    private devDept.Geometry.Transformation GetLocalTransformation(GraphNode node)
    {
        devDept.Geometry.Transformation t = new devDept.Geometry.Identity();

        foreach (ICountable tag1 in node.GetDependencies())
        {
            if (tag1 is TransformedShape)
            {
                // The transformation is cloned before multiplying, so the record's stored
                // transform is not modified.
                t = (devDept.Geometry.Transformation)((TransformedShape)tag1).GetTransformation().Clone() * t;
            }
        }

        return t;
    }

    /// <summary>
    /// Composes transforms from the node upward, each ancestor left-multiplied onto the result.
    /// Parent P over child C gives P * C, applying C first. The loop stops before the first node
    /// that has no parent, whose dependencies are not included.
    /// </summary>
    private devDept.Geometry.Transformation GetAccumulatedTransformation(GraphNode node)
    {
        devDept.Geometry.Transformation t = new devDept.Geometry.Identity();

        do
        {
            foreach (ICountable tag1 in node.GetDependencies())
            {
                if (tag1 is TransformedShape)
                {
                    t = (devDept.Geometry.Transformation)((TransformedShape)tag1).GetTransformation().Clone() * t;
                }
            }

            node = node.GetParent();
        } while (node.GetParent() != null);

        return t;
    }

    /// <summary>
    /// Builds a '#'-joined path of names from the outermost named container down to this node; e.g.
    /// names Root, Part and Sub give "Root#Part#Sub". Consecutive equal names collapse to one, and
    /// an empty result becomes a fixed default string.
    /// </summary>
    private string GetLayerPath(GraphNode node)
    {
        IList<string> pathParts = new List<string>();

        while (node != null)
        {
            if (node is WrappedNode || node is InstanceNode || node is ReferenceNode3 || node is ModelNode)
            {
                var nodeName = GetNodeName(node);

                if (nodeName != null)
                {
                    // pathParts[0] is the name nearest to the node seen so far; an ancestor with
                    // the same name as its named child is not added twice.
                    if (pathParts.Count == 0 || !pathParts[0].Equals(nodeName))
                    {
                        if (node is InstanceNode)
                        {
                            // Instance names lose a fixed-length suffix when they end in one of
                            // three strings: 7 characters for the first two and 3 for the third.
                            if (nodeName.EndsWith(StringResources.Resolve(923154292), StringComparison.Ordinal))
                            {
                                nodeName = nodeName[..(nodeName.Length - 7)];
                            }
                            else if (nodeName.EndsWith(StringResources.Resolve(923154278), StringComparison.Ordinal))
                            {
                                nodeName = nodeName[..(nodeName.Length - 7)];
                            }
                            else if (nodeName.EndsWith(StringResources.Resolve(923154264), StringComparison.Ordinal))
                            {
                                nodeName = nodeName[..(nodeName.Length - 3)];
                            }
                        }

                        // Inserting at the front while walking upward puts the outermost ancestor
                        // first.
                        pathParts.Insert(0, nodeName);
                    }
                }
            }

            node = node.GetParent();
        }

        System.Text.StringBuilder textString = new();

        for (int i = 0; i < pathParts.Count; i++)
        {
            string s = pathParts[i];
            textString.Append(s);

            if (i < pathParts.Count - 1)
            {
                textString.Append('#');
            }
        }

        // The same default string is what GetNodeName treats as replaceable by a later match.
        if (textString.Length <= 0)
        {
            return StringResources.Resolve(923162260);
        }

        return textString.ToString();
    }

    /// <summary>
    /// Reads a node's name from its mappings whose key is a LicenseSnapshot. The mapped value's
    /// source name is used, selected by the key's source name. Returns null when no such mapping
    /// exists.
    /// </summary>
    private string GetNodeName(GraphNode node)
    {
        string _layerName = null;

        if (node != null)
        {
            foreach (ICountable key in node.GetMappings().Keys)
            {
                if (key is LicenseSnapshot l)
                {
                    string attributeType = l.GetSourceName();

                    // For the first key kind, the first match wins unless it was empty or the
                    // default string. The text is then cut at the first occurrence of either of
                    // two markers.
                    if (attributeType.Equals(StringResources.Resolve(923154254)))
                    {
                        if (_layerName == null || _layerName.Equals(StringResources.Resolve(923162260)))
                        {
                            _layerName = ((LicenseSnapshot)node.GetMappings()[key]).GetSourceName();

                            int index = _layerName.IndexOf(StringResources.Resolve(923154235), StringComparison.Ordinal);

                            if (index != -1)
                            {
                                _layerName = _layerName[..index];
                            }

                            index = _layerName.IndexOf(StringResources.Resolve(923154223), StringComparison.Ordinal);
                            if (index != -1)
                            {
                                _layerName = _layerName[..index];
                            }
                        }
                    }
                    else if (attributeType.Equals(StringResources.Resolve(923154212)))
                    {
                        // The second key kind always overwrites, so the result depends on the
                        // dictionary's enumeration order when both kinds are present.
                        _layerName = ((LicenseSnapshot)node.GetMappings()[key]).GetSourceName();
                    }
                }
            }
        }

        return _layerName;
    }

    /// <summary>
    /// Turns one decoded entity into output geometry. The header value picks the format: below 9,
    /// strip meshes and point sets are read; otherwise indexed meshes and polygons are read.
    /// Exactly one of element, section or zone is expected to be non-null. Any exception becomes a
    /// message naming the layer.
    /// </summary>
    private void AddGeometry(int handle, ElementReader element, SectionHeader section, ZoneInfo zone, devDept.Geometry.Transformation transformation, Color color, string layerName, NamedTransformGroup group)
    {
        try
        {
            int currentPosition;

            if (collector.GetTolerance() < 9)
            {
                #region Version 8

                if (element != null)
                {
                    // Strip-mesh data: Weights holds XYZ positions, Values holds per-vertex XYZ
                    // triples, Scales holds optional colours and Indices holds strip boundaries.
                    MatrixBlock nurbCurve = element.GetTail();

                    IList<double> point3DList2 = nurbCurve.Values();
                    IList<float> colorList = nurbCurve.Scales();
                    IList<int> islandList = nurbCurve.Indices();
                    IList<double> nk1 = nurbCurve.Weights();
                    if (nk1 == null || nk1.Count == 0)
                    {
                        return;
                    }

                    var guessedTransformation2 = (devDept.Geometry.Transformation)transformation.Clone();
                    ResetTranslation(guessedTransformation2, new devDept.Geometry.Vector3D());

                    // Each strip of n vertices yields n - 2 triangles; boundaries [0, 4, 7] give 7
                    // vertices and 2 + 1 = 3 triangles.
                    int vertexCount = 0;
                    int triangleCount = 0;
                    for (int i = 0; i < islandList.Count - 1; i++)
                    {
                        int stripStart = islandList[i];
                        int stripEnd = islandList[i + 1];
                        vertexCount += stripEnd - stripStart;
                        triangleCount += stripEnd - stripStart - 2;
                    }

                    // Without stored colours, each triangle gets the node colour as one RGB
                    // triple, so the array holds triangleCount * 3 values.
                    double[] point3DList3 = null;
                    if (colorList == null || colorList.Count == 0)
                    {
                        point3DList3 = new double[triangleCount * 3];
                        for (int j = 0; j < point3DList3.Length; j += 3)
                        {
                            point3DList3[j] = color.R;
                            point3DList3[j + 1] = color.G;
                            point3DList3[j + 2] = color.B;
                        }
                    }
                    else
                    {
                        point3DList3 = new double[colorList.Count];
                        for (int i = 0; i < point3DList3.Length; i++)
                        {
                            point3DList3[i] = colorList[i];
                        }
                    }

                    // Arrays are indexed by the absolute vertex number v, so boundaries are
                    // expected to start at 0 and end at vertexCount.
                    devDept.Geometry.Point3D[] point3DList4 = new devDept.Geometry.Point3D[vertexCount];
                    double[] point3DList5 = new double[vertexCount * 3];
                    var indexTriangleList2 = new devDept.Geometry.IndexTriangle[triangleCount];
                    int triangleIndex = 0;
                    for (int i = 0; i < islandList.Count - 1; i++)
                    {
                        int stripStart = islandList[i];
                        int stripEnd = islandList[i + 1];
                        for (int v = stripStart; v < stripEnd; v++)
                        {
                            // Positions get the full transformation. The Values triples get a copy
                            // with the translation zeroed, as direction vectors do.
                            currentPosition = v * 3;
                            var transformedControlPoint3D2 = new devDept.Geometry.Point3D(nk1[currentPosition], nk1[currentPosition + 1], nk1[currentPosition + 2]);
                            transformedControlPoint3D2.TransformBy(transformation);
                            point3DList4[v] = transformedControlPoint3D2;

                            var transformedControlPoint3D1 = new devDept.Geometry.Point3D(point3DList2[currentPosition], point3DList2[currentPosition + 1], point3DList2[currentPosition + 2]);
                            transformedControlPoint3D1.TransformBy(guessedTransformation2);
                            point3DList5[currentPosition] = transformedControlPoint3D1.X;
                            point3DList5[currentPosition + 1] = transformedControlPoint3D1.Y;
                            point3DList5[currentPosition + 2] = transformedControlPoint3D1.Z;
                        }

                        // Winding alternates along the strip so all triangles face the same way:
                        // with 0-1-2-3, the first is (0,1,2) and the second is (1,3,2).
                        for (int k = stripStart; k < stripEnd - 2; k++)
                        {
                            if ((k - stripStart) % 2 == 0)
                            {
                                indexTriangleList2[triangleIndex] = new devDept.Geometry.SmoothTriangle(k, k + 1, k + 2);
                            }
                            else
                            {
                                indexTriangleList2[triangleIndex] = new devDept.Geometry.SmoothTriangle(k, k + 2, k + 1);
                            }

                            triangleIndex++;
                        }
                    }

                    // The whole mesh becomes one record in the current group, carrying the node
                    // colour.
                    group.Links().Add(new LinkRecord2(point3DList4, indexTriangleList2, point3DList5, color));
                }
                else if (zone != null)
                {
                    MatrixBlock lwPLine = zone.GetSource();

                    IList<double> point3DList6 = lwPLine.Weights();
                    IList<float> colorList = lwPLine.Scales();

                    // Missing point colours are filled with the node colour, one RGB triple per
                    // XYZ triple.
                    if (colorList == null || colorList.Count == 0)
                    {
                        colorList = new List<float>();

                        for (int i = 0; i < point3DList6.Count; i += 3)
                        {
                            colorList.Add((float)color.R);
                            colorList.Add((float)color.G);
                            colorList.Add((float)color.B);
                        }
                    }

                    collector.AddPoints(point3DList6, colorList, layerName);
                }

                #endregion
            }
            else
            {
                // Indexed-mesh data: flat XYZ positions plus index lists, of which only the first
                // is used, taken three indices per triangle.
                if (element != null)
                {
                    MeshBuffersV2 nurbCurve = element.GetHeader();

                    nurbCurve.GetSecondValues();
                    nurbCurve.GetThirdValues();

                    IList<IList<int>> pointList2D = nurbCurve.GetIndexLists();
                    IList<double> nk1 = nurbCurve.GetFirstValues();

                    // Missing positions or an empty first index list add a message and produce no
                    // geometry.
                    if (nk1 == null || nk1.Count == 0 || pointList2D[0].Count == 0)
                    {
                        AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154199));
                        return;
                    }

                    devDept.Geometry.Point3D[] point3DList4 = devDept.Geometry.Utility.DoublesToPointArray3D([.. nk1]);
                    IList<int> integerCollection2 = pointList2D[0];

                    // Integer division drops any trailing one or two indices that do not form a
                    // full triangle.
                    var indexTriangleList2 = new devDept.Geometry.IndexTriangle[integerCollection2.Count / 3];
                    for (int v = 0; v < indexTriangleList2.Length; v++)
                    {
                        int firstCorner = v * 3;
                        indexTriangleList2[v] = new devDept.Geometry.SmoothTriangle(integerCollection2[firstCorner], integerCollection2[firstCorner + 1], integerCollection2[firstCorner + 2]);
                    }

                    group.Links().Add(new LinkRecord2(point3DList4, indexTriangleList2, null, color));
                }
                else if (section != null)
                {
                    // Polygon data comes from the primary range, or from the secondary's base data
                    // when there is no primary.
                    MeshSet dir = section.GetPayload().GetMeshSet();

                    MeshRange tf = dir.GetPrimary();

                    if (tf == null)
                    {
                        tf = dir.GetSecondary().GetBaseData();
                    }

                    IList<double> point3DList2 = null;
                    if (tf.GetBodyLeaf() != null)
                    {
                        point3DList2 = tf.GetBodyLeaf().GetValues();
                    }

                    IList<int> indexTriangleList1_1 = tf.GetColumnIndices();
                    IList<int> integerCollection2 = tf.GetRowIndices();

                    // Without a data block there are no coordinates, so nothing is emitted.
                    if (tf.GetDataBlock() == null)
                    {
                        return;
                    }

                    IList<double> doubleList1 = tf.GetDataBlock().GetValues();

                    // Without stored colours, each XYZ triple gets the node colour, keeping colour
                    // and coordinate indices aligned.
                    if (point3DList2 == null)
                    {
                        point3DList2 = [];

                        for (int i = 0; i < doubleList1.Count; i += 3)
                        {
                            point3DList2.Add(color.R);
                            point3DList2.Add(color.G);
                            point3DList2.Add(color.B);
                        }
                    }

                    ResetTranslation((devDept.Geometry.Transformation)transformation.Clone(), new devDept.Geometry.Vector3D());

                    // Row indices bound the polygons: entries i and i+1 delimit one polygon's
                    // column indices, so [0, 3, 7] yields polygons of 3 and 4 vertices.
                    for (int i = 0; i < integerCollection2.Count - 1; i++)
                    {
                        int rowStart = integerCollection2[i];
                        int rowEnd = integerCollection2[i + 1];

                        List<double[]> polygonVertices = [];
                        List<double[]> polygonColors = [];

                        for (int i1 = rowStart; i1 < rowEnd; i1++)
                        {
                            // Each column index selects an XYZ triple in both the coordinate and
                            // colour lists; index 5 reads entries 15, 16 and 17.
                            int index3 = indexTriangleList1_1[i1] * 3;

                            double x = doubleList1[index3];
                            double y = doubleList1[index3 + 1];
                            double z = doubleList1[index3 + 2];
                            var transformedControlPoint3D2 = new devDept.Geometry.Point3D(x, y, z);
                            transformedControlPoint3D2.TransformBy(transformation);

                            polygonVertices.Add([transformedControlPoint3D2.X, transformedControlPoint3D2.Y, transformedControlPoint3D2.Z]);
                            polygonColors.Add([point3DList2[index3], point3DList2[index3 + 1], point3DList2[index3 + 2]]);
                        }

                        // Each polygon goes to the collector separately, tagged with the layer
                        // path.
                        collector.AddPolygons(polygonVertices, polygonColors, layerName);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Besides the console output, the exception is kept as a message that names the layer.
            Console.WriteLine(ex.ToString());
            Console.Write(ex.StackTrace);
            AddMessage(StringResources.Resolve(923154606), StringResources.Resolve(923154172) + layerName + StringResources.Resolve(923154578) + ex.Message + StringResources.Resolve(923163380));
        }
    }

    /// <summary>
    /// Appends a source and message pair unless an identical pair is already present, so repeated
    /// problems are reported once. The check is a linear scan.
    /// </summary>
    public void AddMessage(string source, string message)
    {
        foreach (var s in messages)
        {
            if (s[0].Equals(source) && s[1].Equals(message))
            {
                return;
            }
        }

        messages.Add([source, message]);
    }

    /// <summary>
    /// Records a name that has no reader, adding extra text when renamedEntities has an entry for
    /// it. Duplicates are ignored.
    /// </summary>
    private void AddUnsupported(string name)
    {
        string s1 = renamedEntities.ContainsKey(name) ? name + StringResources.Resolve(923154578) + renamedEntities[name] + StringResources.Resolve(923163380) : name;

        foreach (string s in unsupportedEntities)
        {
            if (s.Equals(s1))
            {
                return;
            }
        }

        unsupportedEntities.Add(s1);
    }

    public NamedTransform GetRootDefinition()
    {
        return rootDefinition;
    }

    private void SetRootDefinition(NamedTransform definition)
    {
        rootDefinition = definition;
    }

    public Dictionary<string, NamedTransformGroup> GetGroups()
    {
        return groups;
    }

    public Dictionary<string, List<object[]>> GetTriangleSets()
    {
        return collector.GetTriangleSets();
    }

    public Dictionary<string, List<object[]>> GetPolygonSets()
    {
        return collector.GetPolygonSets();
    }

    public Dictionary<string, List<object[]>> GetPointSets()
    {
        return collector.GetPointSets();
    }

    public Dictionary<string, bool> GetEntityKeys()
    {
        return collector.GetEntityKeys();
    }

    /// <summary>
    /// A 4×4 identity matrix as 16 values; the layout is the same read row by row or column by
    /// column.
    /// </summary>
    public double[] GetIdentityMatrix()
    {
        return [1d, 0d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 0d, 1d];
    }

    public bool HasCustomUnits()
    {
        return false;
    }

    /// <summary>
    /// True when any of the three axes has equal first and second bound values, meaning the
    /// collected geometry has zero extent along that axis.
    /// </summary>
    public bool HasEmptyBounds()
    {
        double[][] vs = collector.GetBounds();
        return vs[0][0] == vs[0][1] || vs[1][0] == vs[1][1] || vs[2][0] == vs[2][1];
    }

    public bool HasColors()
    {
        return true;
    }

    public double[][] GetBounds()
    {
        return collector.GetBounds();
    }

    public List<string[]> GetMessages()
    {
        return messages;
    }

    public List<string[]> GetWarnings()
    {
        return collector.GetSummary();
    }

    /// <summary>
    /// Accumulates consumed bytes for the current file and forwards a report through the
    /// two-argument overload each time more than one hundredth of the file size has built up.
    /// Requires Load to have initialised the counters for currentFilePath.
    /// </summary>
    public void ReportProgress(int count)
    {
        if (bytesRead == null)
        {
            return;
        }

        bytesRead[currentFilePath] = bytesRead[currentFilePath] + count;
        bytesSinceProgress[currentFilePath] = bytesSinceProgress[currentFilePath] + count;

        // With a 10,000-byte file the step is 100. A call with count 150 raises the pending total
        // to 150, reports once, and leaves 50 pending. Each call reports at most once, however
        // large count is.
        if (bytesSinceProgress[currentFilePath] > fileSizes[currentFilePath] / 100)
        {
            bytesSinceProgress[currentFilePath] = bytesSinceProgress[currentFilePath] - (fileSizes[currentFilePath] / 100);
            ReportProgress(bytesRead[currentFilePath], fileSizes[currentFilePath]);
        }
    }

    public List<string> GetUnsupportedEntities()
    {
        return unsupportedEntities;
    }

    /// <summary>
    /// Overwrites the translation column of the matrix in place; the other matrix entries are left
    /// unchanged.
    /// </summary>
    private static void ResetTranslation(devDept.Geometry.Transformation transformation, devDept.Geometry.Vector3D translation)
    {
        transformation.Matrix[0, 3] = translation.X;
        transformation.Matrix[1, 3] = translation.Y;
        transformation.Matrix[2, 3] = translation.Z;
    }
}
