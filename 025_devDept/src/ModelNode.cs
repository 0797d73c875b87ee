/*
 * Turns a dictionary of parsed records into a flat list of ModelNode parts, then writes a part's
 * entries out through a StepExporter session. BuildTopology and BuildTopologyFromLinks check the
 * type of each record and pass it to helpers that create parts, fill their boundaries, entries,
 * bodies and surfaces, and link parts to each other by name. Every new part passes through
 * SetCommonPartInfo, which shares the parts and nameRepetitions dictionaries across calls to give
 * each part a unique name. Boundaries collect edges from branch curves (BuildEdges) or from closed
 * bus-list polygons (BuildCellLoops and AddEdge), and store each edge and vertex id once per
 * boundary. A failure in a single branch or assembly is logged to errorLog and the rest of the
 * work goes on. When writing, the entry list must be written before the line that refers to its
 * id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// A part node: inherits values, valueText and Index from ParsedRecord; the builders fill Loops,
/// Entries, Bodies and Surfaces, and the part names other parts it refers to through LinkRefs in
/// Blocks.
/// </summary>
internal sealed class ModelNode : ParsedRecord
{
    #region Fields

    /// <summary>
    /// Set by SetCommonPartInfo from its level argument; BuildTopology passes 0, and slot parts
    /// made from links take the slot's index as their level.
    /// </summary>
    public int Level;

    /// <summary>
    /// RangeNodes that WriteEntryList writes in list order; filled by AddSlot from Entry records
    /// and by AddFaces from the assemblies of elements that have no branches.
    /// </summary>
    internal List<RangeNode> Entries;
    /// <summary>
    /// Each LinkRef carries the registered name of another part in the result list; the part it
    /// names is marked through SetMarked(true).
    /// </summary>
    internal List<LinkRef> Blocks;
    internal List<ModelNode> Children;
    /// <summary>
    /// Boundaries added by AddDetail, AddShell, AddFaces and AddLoopGroup, each holding ranges plus
    /// an edge map and a vertex map with no repeated ids.
    /// </summary>
    internal List<Boundary> Loops;
    internal List<DetailLeaf> Sections;

    /// <summary>
    /// Filled by AddBodyAndSurface, by the body parts split off in AddBasicEntities, and by slot
    /// links in BuildTopologyFromLinks.
    /// </summary>
    public List<Body> Bodies;
    public List<Surface2> Surfaces;

    /// <summary>
    /// Meters until SetCommonPartInfo copies the caller's current units onto the part.
    /// </summary>
    public devDept.Geometry.linearUnitsType LinearUnits;
    internal devDept.Geometry.angularUnitsType AngularUnits;

    /// <summary>
    /// Per-instance counter behind NextId; it starts at 0, so the first suffix MakeUniqueName
    /// appends for a given part is 1.
    /// </summary>
    private int currentId;

    public Appearance Appearance;

    /// <summary>
    /// True for parts created to be the target of a LinkRef in another part's Blocks, such as
    /// split-off surface, body, slot and leaf parts.
    /// </summary>
    private bool isMarked;

    private string name;

    /// <summary>
    /// Set true by SetCommonPartInfo when the incoming name is null or empty, before RegisterName
    /// swaps in a fallback name.
    /// </summary>
    private bool isSelected;

    #endregion

    #region Constructor

    public ModelNode()
    {
        // All lists start empty, so builders and writers can add to them without null checks.
        Entries = new List<RangeNode>();
        Blocks = new List<LinkRef>();
        Children = new List<ModelNode>();
        Loops = new List<Boundary>();
        Bodies = new List<Body>();
        Surfaces = new List<Surface2>();
        Sections = new List<DetailLeaf>();
        // Each of the three value slots starts at -1 until CopyValues copies a record's values;
        // the empty part in BuildTopologyFromLinks is reset to the same triple.
        values = new double[] { -1, -1, -1 };
        LinearUnits = devDept.Geometry.linearUnitsType.Meters;
        AngularUnits = devDept.Geometry.angularUnitsType.Radians;
    }

    #endregion

    #region Methods

    /// <summary>
    /// These getters return the lists themselves, not copies, so a caller that adds to the returned
    /// list changes this part; AddBasicEntities and BuildTopologyFromLinks add LinkRefs through
    /// GetBlocks this way.
    /// </summary>
    public List<RangeNode> GetEntries()
    {
        return Entries;
    }

    public List<Body> GetBodies()
    {
        return Bodies;
    }

    public List<Surface2> GetSurfaces()
    {
        return Surfaces;
    }

    public bool IsMarked()
    {
        return isMarked;
    }

    public void SetMarked(bool isMarked)
    {
        this.isMarked = isMarked;
    }

    public List<LinkRef> GetBlocks()
    {
        return Blocks;
    }

    public List<ModelNode> GetChildren()
    {
        return Children;
    }

    public List<Boundary> GetLoops()
    {
        return Loops;
    }

    public List<DetailLeaf> GetSections()
    {
        return Sections;
    }

    public string GetName()
    {
        return name;
    }

    public void SetName(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Walks content in dictionary enumeration order and sends each record to a builder based on
    /// its runtime type. res collects the new parts in creation order. addedBasics is shared across
    /// the whole call, so a face group, reference, constraint, face, surface or body reached from
    /// several records is turned into content only once. Its ids come from one index space for all
    /// record types. unknownCurveCounter is the running id source for edges that AddEdge generates.
    /// </summary>
    internal static void BuildTopology(Dictionary<int, ParsedRecord> content
                                        , List<ModelNode> res
                                        , devDept.Geometry.linearUnitsType currentUnits
                                        , devDept.Geometry.angularUnitsType currentAngleUnits
                                        , Dictionary<string, int> nameRepetitions
                                        , Dictionary<string, ModelNode> parts
                                        , ref ModelNode orphanEntitiesPart
                                        , StringBuilder errorLog
                                        , ref int unknownCurveCounter)
    {
        ParsedRecord currentRecord;
        // Record indices already converted in this call; one set serves every record type, so the
        // indices must be unique across types.
        HashSet<int> addedBasics = new HashSet<int>();
        foreach (int key in content.Keys)
        {
            currentRecord = content[key];

            ModelEntry entry = currentRecord as ModelEntry;
            if (entry != null)
            {
                // For a model entry, only the first non-null reference is used, in this order:
                // face group, group, composite, slot.
                if (entry.FaceGroupRef != null)
                {
                    if (!addedBasics.Contains(entry.FaceGroupRef.Index))
                    {
                        AddFaceGroup(res, currentUnits, currentAngleUnits, nameRepetitions, parts, errorLog, entry.FaceGroupRef, addedBasics);
                        addedBasics.Add(entry.FaceGroupRef.Index);
                    }
                }
                else if (entry.GroupRef != null)
                {
                    // The orphan part is created lazily from the first group or composite
                    // reference and is not added to res here; the caller receives it through the
                    // ref parameter and it gathers content from every later group or composite
                    // reference.
                    if (orphanEntitiesPart == null)
                    {
                        orphanEntitiesPart = new ModelNode();
                        SetCommonPartInfo(orphanEntitiesPart, 0, entry.GroupRef.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, entry.GroupRef.Index);
                    }
                    // Surfaces and bodies are passed as null, so only the group's references,
                    // constraints and faces go into the orphan part and no split-off parts are
                    // made.
                    AddBasicEntities(res, currentUnits, currentAngleUnits, nameRepetitions, parts, errorLog, addedBasics, entry.GroupRef.BlockReferences, entry.GroupRef.Constraints, entry.GroupRef.Faces, null, null, orphanEntitiesPart);
                }
                else if (entry.CompositeRef != null)
                {
                    if (orphanEntitiesPart == null)
                    {
                        orphanEntitiesPart = new ModelNode();
                        SetCommonPartInfo(orphanEntitiesPart, 0, entry.CompositeRef.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, entry.CompositeRef.Index);
                    }
                    // Every source face of the composite is added straight to the orphan part;
                    // these face indices are not recorded in addedBasics.
                    foreach (Face3 face in entry.CompositeRef.sources)
                    {
                        AddFaces(orphanEntitiesPart, face, errorLog);
                    }
                }
                else if (entry.SlotRef != null)
                {
                    Body body = entry.SlotRef.ShapeNode;
                    Surface2 surface = entry.SlotRef.ParamNode;

                    // No part is made when both the shape and the parameter node are null; see
                    // AddBodyAndSurface.
                    AddBodyAndSurface(res, 0, entry.SlotRef.Comment, currentUnits, currentAngleUnits
                        , nameRepetitions, parts, entry.SlotRef.Index, body, surface
                        );
                }
            }
            else
            {
                FaceGroup faceGroup = currentRecord as FaceGroup;
                if (faceGroup != null)
                {
                    // The same check as for face groups reached through a model entry, so a face
                    // group met both directly and through an entry is built once.
                    if (!addedBasics.Contains(faceGroup.Index))
                    {
                        AddFaceGroup(res, currentUnits, currentAngleUnits, nameRepetitions, parts, errorLog, faceGroup, addedBasics);
                        addedBasics.Add(faceGroup.Index);
                    }
                }
                else
                {
                    GroupNode groupNode = currentRecord as GroupNode;
                    if (groupNode != null)
                    {
                        AddGroupNode(res, 0, groupNode.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, groupNode, errorLog, ref unknownCurveCounter);
                    }
                    else
                    {
                        LeafNode leaf = currentRecord as LeafNode;
                        if (leaf != null)
                        {
                            AddLeaf(res, 0, leaf.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, leaf.Body, leaf.Surface, leaf.Index, errorLog);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates one part for the face group and adds it to res before its surfaces and bodies, so
    /// the group part comes before its split-off parts in the result list.
    /// </summary>
    private static void AddFaceGroup(List<ModelNode> res
                                , devDept.Geometry.linearUnitsType currentUnits
                                , devDept.Geometry.angularUnitsType currentAngleUnits
                                , Dictionary<string, int> nameRepetitions
                                , Dictionary<string, ModelNode> parts
                                , StringBuilder errorLog
                                , FaceGroup faceGroup
                                , HashSet<int> addedBasics)
    {
        ModelNode prGroup = new ModelNode();
        SetCommonPartInfo(prGroup, 0, faceGroup.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, faceGroup.Index);

        res.Add(prGroup);

        AddBasicEntities(res, currentUnits, currentAngleUnits, nameRepetitions, parts, errorLog, addedBasics, faceGroup.BlockReferences, faceGroup.Constraints, faceGroup.Faces, faceGroup.Surfaces, faceGroup.Bodies, prGroup);
    }

    /// <summary>
    /// References, constraints and faces become boundaries inside part. Each surface and each body
    /// instead gets its own marked part in res, and a LinkRef to it is added to part's Blocks.
    /// Every converted index goes into addedBasics, so a record already handled anywhere in the
    /// current BuildTopology call is skipped. For example, a face listed by two face groups is
    /// added only to the first group's part.
    /// </summary>
    private static void AddBasicEntities(List<ModelNode> res, devDept.Geometry.linearUnitsType currentUnits,
        devDept.Geometry.angularUnitsType currentAngleUnits, Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        StringBuilder errorLog, HashSet<int> addedBasics, List<BlockReference2> blockReferences, List<ConstraintNode> constraints, List<Face3> faces, List<Surface2> surfaces, List<Body> bodies, ModelNode part)
    {
        ModelNode surfacePart, bodyPart;
        foreach (BlockReference2 reference in blockReferences)
        {
            if (!addedBasics.Contains(reference.Index))
            {
                AddLoopGroup(part, reference, errorLog);
                addedBasics.Add(reference.Index);
            }
        }
        foreach (ConstraintNode constraint in constraints)
        {
            if (!addedBasics.Contains(constraint.Index))
            {
                AddShell(part, constraint, errorLog);
                addedBasics.Add(constraint.Index);
            }
        }
        foreach (Face3 face in faces)
        {
            if (!addedBasics.Contains(face.Index))
            {
                AddFaces(part, face, errorLog);
                addedBasics.Add(face.Index);
            }
        }
        // surfaces and bodies are null when called for a group reference, and this path is
        // skipped.
        LinkRef surfaceLink;
        if (surfaces != null)
        {
            foreach (Surface2 surface in surfaces)
            {
                if (!addedBasics.Contains(surface.Index))
                {
                    surfacePart = new ModelNode();
                    res.Add(surfacePart);
                    SetCommonPartInfo(surfacePart, 0, surface.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, surface.Index);
                    surfacePart.Surfaces.Add(surface);
                    surfaceLink = new LinkRef();
                    // The name is read after SetCommonPartInfo, so the link carries the registered
                    // name, which may have a suffix.
                    surfaceLink.SetName(surfacePart.GetName());
                    part.GetBlocks().Add(surfaceLink);
                    surfacePart.SetMarked(true);
                    addedBasics.Add(surface.Index);
                }
            }
        }
        LinkRef bodyLink;
        if (bodies != null)
        {
            foreach (Body body in bodies)
            {
                if (!addedBasics.Contains(body.Index))
                {
                    bodyPart = new ModelNode();
                    res.Add(bodyPart);
                    SetCommonPartInfo(bodyPart, 0, body.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, body.Index);
                    bodyPart.Bodies.Add(body);
                    bodyLink = new LinkRef();
                    bodyLink.SetName(bodyPart.GetName());
                    part.GetBlocks().Add(bodyLink);
                    bodyPart.SetMarked(true);
                    addedBasics.Add(body.Index);
                }
            }
        }
    }

    /// <summary>
    /// Makes a part only when the group node has at least one detail; an empty group node yields no
    /// part and registers no name.
    /// </summary>
    private static void AddGroupNode(List<ModelNode> res, int level, string name,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        GroupNode groupNode, StringBuilder errorLog, ref int unknownCurveCounter)
    {
        List<DetailLeaf> details = groupNode.LoadChildren;
        if (details.Count > 0)
        {
            ModelNode currGroup = new ModelNode();
            res.Add(currGroup);
            SetCommonPartInfo(currGroup, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, groupNode.Index);
            foreach (DetailLeaf detail in details)
            {
                AddDetail(currGroup, detail, errorLog, ref unknownCurveCounter);
            }
        }
    }

    /// <summary>
    /// Builds up to two boundaries for a detail's element. The first holds one range per assembly,
    /// and the second holds one range per branch, named after the part and given its index. The
    /// cells list is shared by both boundaries, so equal positions map to one Cell. Each range is
    /// added to its boundary before BuildCellLoops runs, so a range whose loop building throws
    /// stays in the boundary with whatever loops it has so far, and the error is logged.
    /// </summary>
    private static void AddDetail(ModelNode part, DetailLeaf detail, StringBuilder errorLog, ref int unknownCurveCounter)
    {
        Boundary boundary;
        Element2 element;
        List<Cell> cells = new List<Cell>();
        if (detail != null)
        {
            element = detail.Element;
            if (element != null)
            {
                boundary = new Boundary();
                RangeNode range;
                Assembly2[] assemblies;
                element.GetAssemblies(out assemblies);
                // With no assemblies, no boundary is added and values are not copied for this
                // half.
                if (assemblies.Length != 0)
                {
                    foreach (Assembly2 assembly in assemblies)
                    {
                        try
                        {
                            range = new RangeNode(assembly);
                            boundary.Ranges.Add(range);
                            BuildCellLoops(assembly, range, cells, boundary, ref unknownCurveCounter);
                        }
                        catch (Exception)
                        {
                            // The message is formatted with the failing assembly's index and
                            // processing goes on with the next assembly.
                            errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), assembly.Index));
                        }
                    }
                    CopyValues(part, detail);
                    part.Loops.Add(boundary);
                }

                BranchNode[] branches;
                element.GetBranches(out branches);
                if (branches.Length != 0)
                {
                    DetailLeaf detailCopy = new DetailLeaf();
                    boundary = new Boundary();
                    // Unlike the assembly boundary, this one takes the part's name and index as
                    // its comment and index.
                    boundary.Comment = part.GetName();
                    boundary.Index = part.Index;
                    foreach (BranchNode branch in branches)
                    {
                        try
                        {
                            range = new RangeNode(branch);
                            boundary.Ranges.Add(range);
                            BuildCellLoops(branch, range, cells, boundary, ref unknownCurveCounter);
                        }
                        catch (Exception)
                        {
                            errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), branch.Index));
                        }
                    }
                    detailCopy.Ranges = boundary.Ranges;
                    CopyValues(part, detail);
                    part.Loops.Add(boundary);
                }
            }
        }
    }

    /// <summary>
    /// Turns a constraint's element branches into one boundary of edge ranges and adds it to part.
    /// Then, for each resolved item, it adds a drawing collection whose blocks are the item's
    /// branch ranges. The edges of those resolved ranges go into the same boundary's edge and
    /// vertex maps. Nothing is added when the element has no branches; the resolved items are then
    /// not looked at either.
    /// </summary>
    internal static void AddShell(ModelNode part, ConstraintNode constraint, StringBuilder errorLog)
    {
        Boundary boundary;
        BranchNode[] branches;
        // A constraint without an element adds nothing, as in AddConstraint.
        if (constraint.Element == null)
        {
            return;
        }
        constraint.Element.GetBranches(out branches);
        boundary = new Boundary();
        CopyRecordInfo(constraint, boundary);
        if (branches.Length != 0)
        {
            foreach (BranchNode branch in branches)
            {
                try
                {
                    RangeNode range = new RangeNode(branch);
                    boundary.Ranges.Add(range);
                    BuildEdges(branch, range, boundary);
                }
                catch (Exception)
                {
                    errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), branch.Index));
                }
            }
            boundary.Comment = constraint.Comment;
            part.Loops.Add(boundary);
            CopyValues(part, constraint);
            // One DrawingCollections is added per resolved item even when it has no branches, so
            // Drawings[i] always lines up with Resolved[i].
            for (int i = 0; i < constraint.Resolved.Count; i++)
            {
                ResolvedNode resolved = constraint.Resolved[i];
                boundary.Drawings.Add(new DrawingCollections());
                resolved.ResolvedItem.GetBranches(out branches);
                if (branches.Length != 0)
                {
                    foreach (BranchNode resolvedBranch in branches)
                    {
                        try
                        {
                            RangeNode resolvedRange = new RangeNode(resolvedBranch);
                            boundary.Drawings[i].GetBlocks().Add(resolvedRange);
                            BuildEdges(resolvedBranch, resolvedRange, boundary);
                        }
                        catch (Exception)
                        {
                            errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), resolvedBranch.Index));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the record's three values and valueText only when hasValues is set, so a later call
    /// overwrites an earlier one. For example, in AddFaces the face is copied last, so a face with
    /// values wins over its elements. A part with no name is named with a looked-up prefix plus the
    /// record's index; this name is set directly and does not pass through RegisterName.
    /// </summary>
    private static void CopyValues(ModelNode part, ParsedRecord record)
    {
        if (record.hasValues)
        {
            part.values[0] = record.values[0];
            part.values[1] = record.values[1];
            part.values[2] = record.values[2];
            part.valueText = record.valueText;
            if (string.IsNullOrEmpty(part.GetName()))
            {
                part.SetName(StringLookup.GetString(1159780328) + record.Index.ToString());
            }
        }
    }

    /// <summary>
    /// Adds a constraint into a single part per level, kept in initialParts, so every constraint of
    /// one group at that level shares a part. The part is registered with the first constraint's
    /// index. A constraint with no element is skipped and makes no part.
    /// </summary>
    private static void AddConstraint(List<ModelNode> res,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        Dictionary<int, ModelNode> initialParts, int level, string name,
        ConstraintNode constraint, StringBuilder errorLog)
    {
        if (constraint.Element != null)
        {
            ModelNode currPart = new ModelNode();
            ModelNode existing;
            if (initialParts.TryGetValue(level, out existing))
            {
                currPart = initialParts[level];
            }
            else
            {
                res.Add(currPart);
                initialParts.Add(level, currPart);
                SetCommonPartInfo(currPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, constraint.Index);
            }
            AddShell(currPart, constraint, errorLog);
        }
    }

    /// <summary>
    /// Creates a part for the slot and turns each Entry record of its shape body into an entry
    /// range. Because values are copied for each entry in turn, the last entry with values decides
    /// the part's values.
    /// </summary>
    private static void AddSlot(List<ModelNode> res, int level, string name,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        SlotNode slot)
    {
        ModelNode currSlot = new ModelNode();
        res.Add(currSlot);
        SetCommonPartInfo(currSlot, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, slot.Index);
        Entry entry;
        Body body = slot.ShapeNode;
        // A null record list leaves the slot part registered but without entries.
        if (body.Records != null)
        {
            RangeNode range;
            foreach (ParsedRecord record in body.Records)
            {
                entry = record as Entry;
                if (entry != null)
                {
                    range = new RangeNode(entry);
                    currSlot.Entries.Add(range);
                    CopyValues(currSlot, entry);
                }
            }
        }
    }

    private static void AddLeaf(List<ModelNode> res, int level, string name,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        Body body, Surface2 surface, int containerId, StringBuilder errorLog)
    {
        AddBodyAndSurface(res, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, containerId, body, surface);
    }

    /// <summary>
    /// Makes no part when both body and surface are null; otherwise one part holds whichever of the
    /// two are present.
    /// </summary>
    private static void AddBodyAndSurface(List<ModelNode> res, int level, string name,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        int containerId, Body body, Surface2 surface)
    {
        if (body != null || surface != null)
        {
            ModelNode currPart = new ModelNode();
            res.Add(currPart);
            SetCommonPartInfo(currPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, containerId);
            if (body != null)
            {
                currPart.Bodies.Add(body);
            }
            if (surface != null)
            {
                currPart.Surfaces.Add(surface);
            }
        }
    }

    /// <summary>
    /// One part per face, registered before it is added to res. If SetCommonPartInfo throws, the
    /// part is not in res.
    /// </summary>
    private static void AddFace(List<ModelNode> res, int level, string name,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts,
        Face3 face, StringBuilder errorLog)
    {
        ModelNode currFace = new ModelNode();
        SetCommonPartInfo(currFace, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, face.Index);
        res.Add(currFace);
        AddFaces(currFace, face, errorLog);
    }

    /// <summary>
    /// For each non-null element: if it has branches, one boundary is added with one edge range per
    /// branch. Otherwise each assembly of the element becomes an entry range, and the assembly's
    /// owner takes the face's binding. Element values are copied per element, and the face's values
    /// are copied last, even when the face has no elements.
    /// </summary>
    internal static void AddFaces(ModelNode part, Face3 face, StringBuilder errorLog)
    {
        Boundary boundary;
        List<Element2> elements = face.Elements;
        if (elements != null && elements.Count > 0)
        {
            RangeNode range;
            BranchNode[] branches;
            RangeNode entryRange;
            foreach (Element2 element in elements)
            {
                if (element != null)
                {
                    element.GetBranches(out branches);
                    if (branches.Length != 0)
                    {
                        boundary = new Boundary();
                        boundary.Comment = element.Comment;
                        boundary.Index = element.Index;
                        // The boundary takes the element's comment, and falls back to the face's
                        // comment only when the element has none.
                        if (string.IsNullOrEmpty(element.Comment) && !string.IsNullOrEmpty(face.Comment))
                        {
                            boundary.Comment = face.Comment;
                        }
                        foreach (BranchNode branch in branches)
                        {
                            try
                            {
                                range = new RangeNode(branch);
                                boundary.Ranges.Add(range);
                                BuildEdges(branch, range, boundary);
                            }
                            catch (Exception)
                            {
                                errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), branch.Index));
                            }
                        }
                        part.Loops.Add(boundary);
                    }
                    else
                    {
                        Assembly2[] assemblies;
                        element.GetAssemblies(out assemblies);
                        foreach (Assembly2 assembly in assemblies)
                        {
                            try
                            {
                                entryRange = new RangeNode(assembly);
                                // The owner's binding is set before the range is added, so a throw
                                // after RangeNode creation is logged and leaves the binding
                                // changed but no entry added.
                                assembly.Owner.binding = face.binding;
                                part.Entries.Add(entryRange);
                            }
                            catch (Exception)
                            {
                                errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), assembly.Index));
                            }
                        }
                    }
                    CopyValues(part, element);
                }
            }
        }
        CopyValues(part, face);
    }

    /// <summary>
    /// Turns the branches of a reference's target into one boundary of edge ranges, taking values,
    /// tag and name-or-index from the reference; a target with no branches adds nothing.
    /// </summary>
    internal static void AddLoopGroup(ModelNode part, BlockReference2 reference, StringBuilder errorLog)
    {
        Boundary boundary;
        RangeNode range;
        BranchNode[] branches;
        reference.Target.GetBranches(out branches);
        if (branches.Length != 0)
        {
            boundary = new Boundary();
            CopyRecordInfo(reference, boundary);
            foreach (BranchNode branch in branches)
            {
                try
                {
                    range = new RangeNode(branch);
                    boundary.Ranges.Add(range);
                    BuildEdges(branch, range, boundary);
                }
                catch (Exception)
                {
                    errorLog.AppendLine(string.Format(StringLookup.GetString(1159834083), branch.Index));
                }
            }
            part.Loops.Add(boundary);
        }
    }

    /// <summary>
    /// Copies the values into a new three-slot array, so the boundary does not share the record's
    /// array. It copies the binding's tag when there is a binding. It then sets either the index or
    /// the comment: a record with an empty comment gives its index and leaves the comment as it
    /// was, and a record with a comment gives only the comment.
    /// </summary>
    private static void CopyRecordInfo(ParsedRecord record, Boundary boundary)
    {
        if (record.values != null)
        {
            boundary.values = new double[3];
            boundary.values[0] = record.values[0];
            boundary.values[1] = record.values[1];
            boundary.values[2] = record.values[2];
        }
        if (record.binding != null)
        {
            boundary.Tag = record.binding.Tag;
        }
        if (string.IsNullOrEmpty(record.Comment))
        {
            boundary.Index = record.Index;
            return;
        }
        boundary.Comment = record.Comment;
    }

    /// <summary>
    /// Builds parts for the single record content[key], using links that point back to it.
    /// initialParts lets content of the same level collect in one part during this call; slot and
    /// leaf parts are instead keyed by their own record index in the same dictionary. For a face
    /// group, links whose owner index equals the record's index add references, constraints,
    /// details, faces, composite sources, group-node details, slot bodies and surfaces, and leaf
    /// surfaces. Other record types are handled by group, composite, group-node or slot builders.
    /// </summary>
    internal static void BuildTopologyFromLinks(Dictionary<int, ParsedRecord> content
                                        , List<ModelNode> res
                                        , List<Link> links
                                        , int key
                                        , int level
                                        , string name
                                        , devDept.Geometry.linearUnitsType currentUnits
                                        , devDept.Geometry.angularUnitsType currentAngleUnits
                                        , Dictionary<string, int> nameRepetitions
                                        , Dictionary<string, ModelNode> parts
                                        , StringBuilder errorLog
                                        , ref int unknownCurveCounter)
    {
        Dictionary<int, ModelNode> initialParts = new Dictionary<int, ModelNode>();
        ParsedRecord record = content[key];
        ModelNode existing;
        bool isEmpty;

        FaceGroup faceGroup = record as FaceGroup;
        if (faceGroup != null)
        {
            // References, constraints and faces of the face group all go into one initial part.
            if (faceGroup.BlockReferences.Count > 0 || faceGroup.Constraints.Count > 0 || faceGroup.Faces.Count > 0)
            {
                ModelNode initialPart = new ModelNode();
                res.Add(initialPart);
                SetCommonPartInfo(initialPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, faceGroup.Index);
                initialParts.Add(level, initialPart);
                foreach (BlockReference2 reference in faceGroup.BlockReferences)
                {
                    AddLoopGroup(initialPart, reference, errorLog);
                }
                foreach (ConstraintNode constraint in faceGroup.Constraints)
                {
                    AddShell(initialPart, constraint, errorLog);
                }
                foreach (Face3 face in faceGroup.Faces)
                {
                    AddFaces(initialPart, face, errorLog);
                }
            }

            // isEmpty stays true only if the face group had no content and no matching link added
            // anything; a GroupRef link with empty lists leaves it true.
            isEmpty = !initialParts.ContainsKey(level);
            foreach (Link link in links)
            {
                if (link != null && link.Owner != null && link.Owner.Index == record.Index)
                {
                    ModelNode ownerPart = new ModelNode();
                    // The first matching link registers the owner part at this level, under
                    // record.Index; later links reuse it.
                    if (initialParts.TryGetValue(level, out existing))
                    {
                        ownerPart = initialParts[level];
                    }
                    else
                    {
                        res.Add(ownerPart);
                        initialParts.Add(level, ownerPart);
                        SetCommonPartInfo(ownerPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, record.Index);
                    }

                    if (link.GroupRef != null)
                    {
                        foreach (BlockReference2 groupReference in link.GroupRef.BlockReferences)
                        {
                            AddLoopGroup(ownerPart, groupReference, errorLog);
                            isEmpty = false;
                        }
                        foreach (ConstraintNode groupConstraint in link.GroupRef.Constraints)
                        {
                            AddShell(ownerPart, groupConstraint, errorLog);
                            isEmpty = false;
                        }
                        foreach (DetailLeaf groupDetail in link.GroupRef.Details)
                        {
                            AddDetail(ownerPart, groupDetail, errorLog, ref unknownCurveCounter);
                            isEmpty = false;
                        }
                        foreach (Face3 groupFace in link.GroupRef.Faces)
                        {
                            AddFaces(ownerPart, groupFace, errorLog);
                            isEmpty = false;
                        }
                    }
                    else if (link.FaceRef != null)
                    {
                        ModelNode facePart = new ModelNode();
                        // ownerPart is stored under level by this point, so this lookup returns
                        // that same part and the link's faces go into it.
                        if (initialParts.TryGetValue(level, out existing))
                        {
                            facePart = initialParts[level];
                        }
                        else
                        {
                            res.Add(facePart);
                            initialParts.Add(level, facePart);
                            SetCommonPartInfo(facePart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, faceGroup.Index);
                            LinkRef faceLink = new LinkRef();
                            faceLink.SetName(facePart.GetName());
                            ownerPart.GetBlocks().Add(faceLink);
                            facePart.SetMarked(true);
                        }
                        AddFaces(facePart, link.FaceRef, errorLog);
                        isEmpty = false;
                    }
                    else if (link.CompositeRef != null)
                    {
                        ModelNode compositePart = new ModelNode();
                        if (initialParts.TryGetValue(level, out existing))
                        {
                            compositePart = initialParts[level];
                        }
                        else
                        {
                            res.Add(compositePart);
                            initialParts.Add(level, compositePart);
                            SetCommonPartInfo(compositePart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, faceGroup.Index);
                            LinkRef compositeLink = new LinkRef();
                            compositeLink.SetName(compositePart.GetName());
                            ownerPart.GetBlocks().Add(compositeLink);
                            compositePart.SetMarked(true);
                        }
                        foreach (Face3 sourceFace in link.CompositeRef.sources)
                        {
                            AddFaces(compositePart, sourceFace, errorLog);
                            isEmpty = false;
                        }
                    }
                    else if (link.GroupNodeRef != null)
                    {
                        ModelNode groupPart = new ModelNode();
                        if (initialParts.TryGetValue(level, out existing))
                        {
                            groupPart = initialParts[level];
                        }
                        else
                        {
                            res.Add(groupPart);
                            initialParts.Add(level, groupPart);
                            SetCommonPartInfo(groupPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, faceGroup.Index);
                            LinkRef groupLink = new LinkRef();
                            groupLink.SetName(groupPart.GetName());
                            ownerPart.GetBlocks().Add(groupLink);
                            groupPart.SetMarked(true);
                        }
                        foreach (DetailLeaf childDetail in link.GroupNodeRef.LoadChildren)
                        {
                            AddDetail(groupPart, childDetail, errorLog, ref unknownCurveCounter);
                            isEmpty = false;
                        }
                    }
                    else if (link.SlotRef != null)
                    {
                        ModelNode slotPart = new ModelNode();
                        // Slot parts are keyed by the slot's own index, so linking the same slot
                        // twice in one call reuses its part and adds its body and surface a second
                        // time.
                        int slotIndex = link.SlotRef.Index;
                        if (initialParts.TryGetValue(slotIndex, out existing))
                        {
                            slotPart = initialParts[slotIndex];
                        }
                        else
                        {
                            res.Add(slotPart);
                            initialParts.Add(slotIndex, slotPart);
                            // The slot's index is passed as both the part's level and its
                            // container id.
                            SetCommonPartInfo(slotPart, slotIndex, link.SlotRef.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, slotIndex);
                            LinkRef slotLink = new LinkRef();
                            slotLink.SetName(slotPart.GetName());
                            ownerPart.GetBlocks().Add(slotLink);
                            slotPart.SetMarked(true);
                        }
                        if (link.SlotRef.ShapeNode != null)
                        {
                            Body shape = link.SlotRef.ShapeNode;
                            slotPart.Bodies.Add(shape);
                        }
                        if (link.SlotRef.ParamNode != null)
                        {
                            Surface2 param = link.SlotRef.ParamNode;
                            slotPart.Surfaces.Add(param);
                        }
                        // Counted as content even when both the shape and the parameter node are
                        // null.
                        isEmpty = false;
                    }
                    else if (link.LeafRef != null)
                    {
                        ModelNode leafPart = new ModelNode();
                        int leafIndex = link.LeafRef.Index;
                        if (initialParts.TryGetValue(leafIndex, out existing))
                        {
                            leafPart = initialParts[leafIndex];
                        }
                        else
                        {
                            res.Add(leafPart);
                            initialParts.Add(leafIndex, leafPart);
                            // Leaf parts get level 0 and their own index as container id; the leaf
                            // surface is added even if it is null.
                            SetCommonPartInfo(leafPart, 0, link.LeafRef.Comment, currentUnits, currentAngleUnits, nameRepetitions, parts, leafIndex);
                            LinkRef leafLink = new LinkRef();
                            leafLink.SetName(leafPart.GetName());
                            ownerPart.GetBlocks().Add(leafLink);
                            leafPart.SetMarked(true);
                        }
                        Surface2 leafSurface = link.LeafRef.Surface;
                        leafPart.Surfaces.Add(leafSurface);
                        isEmpty = false;
                    }
                }
            }

            // When neither the face group nor any link added content, another part is registered with the same name and level.
            // It carries the reset values and a placeholder value text.
            if (isEmpty)
            {
                // The empty part goes through RegisterName, so when the name is already taken it
                // gets a suffixed name rather than a clash.
                ModelNode emptyPart = new ModelNode();
                SetCommonPartInfo(emptyPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, faceGroup.Index);
                res.Add(emptyPart);
                // A fresh array replaces the one set by the constructor before valueText is set.
                emptyPart.values = new double[] { -1, -1, -1 };
                emptyPart.valueText = StringLookup.GetString(1159833603);
                return;
            }
        }
        else
        {
            Group group = record as Group;
            if (group != null)
            {
                ModelNode groupPart = new ModelNode();
                // The single groupPart instance is reused across the reference, others and details
                // branches below. It is added to res and registered only once.
                if (group.BlockReferences.Count > 0)
                {
                    // With references present, groupPart is registered at this level before any
                    // constraint, so AddConstraint below reuses it.
                    if (initialParts.TryGetValue(level, out existing))
                    {
                        groupPart = initialParts[level];
                    }
                    else
                    {
                        res.Add(groupPart);
                        initialParts.Add(level, groupPart);
                        SetCommonPartInfo(groupPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, group.Index);
                    }
                    foreach (BlockReference2 reference in group.BlockReferences)
                    {
                        AddLoopGroup(groupPart, reference, errorLog);
                    }
                }
                // This branch adds and registers groupPart but does not store it in initialParts,
                // so AddConstraint below still creates its own part for this level.
                if (group.Others.Count > 0 && !initialParts.ContainsKey(level))
                {
                    res.Add(groupPart);
                    SetCommonPartInfo(groupPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, group.Index);
                }
                foreach (ConstraintNode constraint in group.Constraints)
                {
                    AddConstraint(res, currentUnits, currentAngleUnits, nameRepetitions, parts, initialParts, level, name, constraint, errorLog);
                }
                if (group.Details.Count > 0)
                {
                    // Details go to the first part in res whose name equals name exactly, which
                    // may be a part from an earlier call; a part whose name got a suffix does not
                    // match.
                    ModelNode namedPart = null;
                    foreach (ModelNode candidate in res)
                    {
                        if (candidate.GetName() == name)
                        {
                            namedPart = candidate;
                            break;
                        }
                    }
                    if (namedPart != null)
                    {
                        groupPart = namedPart;
                    }
                    else if (!res.Contains(groupPart))
                    {
                        res.Add(groupPart);
                        SetCommonPartInfo(groupPart, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, group.Index);
                    }
                    foreach (DetailLeaf detail in group.Details)
                    {
                        AddDetail(groupPart, detail, errorLog, ref unknownCurveCounter);
                    }
                }
            }
            else
            {
                CompositeNode composite = record as CompositeNode;
                if (composite != null)
                {
                    // Each source face becomes its own part under the same name, so RegisterName
                    // gives later faces suffixed names; for example, name "P" with two faces gives
                    // "P" and "P" plus the separator plus "1".
                    foreach (Face3 face in composite.sources)
                    {
                        AddFace(res, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, face, errorLog);
                    }
                }
                else
                {
                    GroupNode groupNode = record as GroupNode;
                    if (groupNode != null)
                    {
                        AddGroupNode(res, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, groupNode, errorLog, ref unknownCurveCounter);
                        return;
                    }
                    SlotNode slot = record as SlotNode;
                    if (slot != null)
                    {
                        AddSlot(res, level, name, currentUnits, currentAngleUnits, nameRepetitions, parts, slot);
                    }
                }
            }
        }
    }

    public bool IsSelected()
    {
        return isSelected;
    }

    public void SetSelected(bool isSelected)
    {
        this.isSelected = isSelected;
    }

    /// <summary>
    /// Gives a part its selection flag, unique name, index, level and units. The selection flag is
    /// decided from the incoming name before RegisterName can replace a blank one. RegisterName has
    /// already made the name new to parts, so the throw happens only when nameRepetitions holds a
    /// name that parts does not. Level and units are set after the check, so a part that triggers
    /// the throw keeps its defaults but is already in parts.
    /// </summary>
    private static void SetCommonPartInfo(ModelNode part, int level, string name,
        devDept.Geometry.linearUnitsType currentUnits, devDept.Geometry.angularUnitsType currentAngleUnits,
        Dictionary<string, int> nameRepetitions, Dictionary<string, ModelNode> parts, int containerId)
    {
        if (string.IsNullOrEmpty(name))
        {
            part.SetSelected(true);
        }
        part.SetName(name);
        part.Index = containerId;
        part.RegisterName(parts, containerId);
        if (!nameRepetitions.ContainsKey(part.GetName()))
        {
            nameRepetitions.Add(part.GetName(), containerId);
        }
        else
        {
            throw new Exception(StringLookup.GetString(1159833639));
        }
        part.Level = level;
        part.LinearUnits = currentUnits;
        part.AngularUnits = currentAngleUnits;
    }

    /// <summary>
    /// Pre-increments, so the first call on a new part returns 1.
    /// </summary>
    internal int NextId()
    {
        currentId++;
        return currentId;
    }

    /// <summary>
    /// Replaces range.EdgeLoops with one loop per child of the branch, in child order. A child that
    /// is neither an index set nor a bus list still adds an empty loop, so the loop count equals
    /// the child count. Each child is cast to CurveItem; a failed cast throws, and the callers
    /// catch the exception and log it with the branch index.
    /// </summary>
    internal static void BuildEdges(BranchNode branch, RangeNode range, Boundary boundary)
    {
        range.EdgeLoops = new List<List<Edge2>>();
        Edge2 edge, segment;
        BusListNode busList;
        for (int h = 0; h < branch.Children.Count; h++)
        {
            Cell[] cells;
            List<Edge2> loop = new List<Edge2>();
            CurveItem item = (CurveItem)branch.Children[h];
            IndexSetNode indexSet = item.Node as IndexSetNode;
            Cell startCell, endCell;
            if (indexSet != null)
            {
                List<bool> flags = new List<bool>();
                CurvePart[] curveParts;
                // Only leaves with geometry become edges; each edge id is added to the range every
                // time, but it enters the boundary's edge map only the first time.
                indexSet.CollectLeaves(out curveParts, ref flags);
                foreach (CurvePart curvePart in curveParts)
                {
                    if (curvePart.Geometry != null)
                    {
                        edge = new Edge2(curvePart);
                        range.EdgeIds.Add(edge.GetId());
                        range.Edges.Add(edge);
                        edge.VertexIds.Add(edge.GetStart().GetId());
                        edge.VertexIds.Add(edge.GetEnd().GetId());
                        // Vertices are checked only for edges new to this boundary, since a
                        // repeated edge id brings the same endpoints.
                        if (IsNewEdge(edge.GetId(), boundary))
                        {
                            boundary.GetEdgeMap().Add(edge.GetId(), edge);
                            boundary.EdgeIds.Add(edge.GetId());
                            if (IsNewVertex(edge.GetStart().GetId(), boundary))
                            {
                                boundary.VertexIds.Add(edge.GetStart().GetId());
                                boundary.GetVertexMap().Add(edge.GetStart().GetId(), edge.GetStart());
                            }
                            if (IsNewVertex(edge.GetEnd().GetId(), boundary))
                            {
                                boundary.VertexIds.Add(edge.GetEnd().GetId());
                                boundary.GetVertexMap().Add(edge.GetEnd().GetId(), edge.GetEnd());
                            }
                        }
                        loop.Add(edge);
                    }
                }
            }
            else
            {
                busList = item.Node as BusListNode;
                if (busList != null)
                {
                    busList.GetBuses(out cells);
                    // The bus list is closed: for cells A, B and C the segments are A to B, B to C
                    // and C to A, the last wrapping through cells[0].
                    for (int f = 0; f < cells.Length; f++)
                    {
                        startCell = cells[f];
                        endCell = f < cells.Length - 1 ? cells[f + 1] : cells[0];
                        segment = new Edge2((ParsedRecord)new CurveDimension(startCell.GetPosition(), endCell.GetPosition()));
                        segment.SetStart(new Vertex2(startCell));
                        segment.SetEnd(new Vertex2(endCell));
                        // Every segment of a bus list is checked against busList.Index, so only
                        // the first segment enters the boundary's edge map under that key; the
                        // others appear only in the loop.
                        if (IsNewEdge(busList.Index, boundary))
                        {
                            boundary.GetEdgeMap().Add(busList.Index, segment);
                            boundary.EdgeIds.Add(busList.Index);
                            if (IsNewVertex(segment.GetStart().GetId(), boundary))
                            {
                                boundary.VertexIds.Add(segment.GetStart().GetId());
                                boundary.GetVertexMap().Add(segment.GetStart().GetId(), segment.GetStart());
                            }
                            if (IsNewVertex(segment.GetEnd().GetId(), boundary))
                            {
                                boundary.VertexIds.Add(segment.GetEnd().GetId());
                                boundary.GetVertexMap().Add(segment.GetEnd().GetId(), segment.GetEnd());
                            }
                        }
                        loop.Add(segment);
                    }
                }
            }
            range.EdgeLoops.Add(loop);
        }
    }

    /// <summary>
    /// Finds an edge in the boundary whose endpoints match startPoint and endPoint in either
    /// direction, with a linear scan using a 1e-12 tolerance per coordinate. If none matches, it
    /// creates a generated edge with id nextId, then increments the counter. If one matches, it
    /// reuses that edge and sets forward false when the stored edge runs from endPoint to
    /// startPoint. The edge id, its direction and the edge itself are appended to the range and to
    /// loop loopIndex.
    /// </summary>
    private static void AddEdge(Cell startPoint, Cell endPoint, RangeNode range, int position, Boundary boundary,
        List<List<Edge2>> loops, int loopIndex, Cell[] cells, ref int nextId)
    {
        Edge2 found = boundary.GetEdgeMap().Values.OfType<Edge2>().FirstOrDefault(candidate => MatchesEdge(candidate, startPoint, endPoint));
        Edge2 edge;
        bool forward;
        if (found == null)
        {
            edge = new Edge2();
            edge.Curve = new CurveDimension(startPoint.GetPosition(), endPoint.GetPosition());
            edge.SetFlag(EdgeFlag.Generated);
            edge.SetId(nextId++);
            edge.VertexIds = new List<int>();
            var startPosition = startPoint.GetPosition();
            // position is 1-based along the bus array: the segment ending at buses[position]
            // starts at buses[position - 1], so position must be at least 1.
            edge.SetStart(new Vertex2(startPosition[0], startPosition[1], startPosition[2], 1d, cells[position - 1].Index));
            edge.VertexIds.Add(edge.GetStart().GetId());
            var endPosition = endPoint.GetPosition();
            // The closing segment passes position equal to the bus count, which is past the end,
            // so the end vertex takes buses[0]'s index; with four buses, start is buses[3] and end
            // is buses[0].
            edge.SetEnd(new Vertex2(endPosition[0], endPosition[1], endPosition[2], 1d, cells[position > cells.Length - 1 ? 0 : position].Index));
            edge.VertexIds.Add(edge.GetEnd().GetId());
            boundary.GetEdgeMap().Add(edge.GetId(), edge);
            boundary.EdgeIds.Add(edge.GetId());
            if (IsNewVertex(edge.GetStart().GetId(), boundary))
            {
                boundary.VertexIds.Add(edge.GetStart().GetId());
                boundary.GetVertexMap().Add(edge.GetStart().GetId(), edge.GetStart());
            }
            if (IsNewVertex(edge.GetEnd().GetId(), boundary))
            {
                boundary.VertexIds.Add(edge.GetEnd().GetId());
                boundary.GetVertexMap().Add(edge.GetEnd().GetId(), edge.GetEnd());
            }
            forward = true;
        }
        else
        {
            edge = found;
            forward = !(IsAt(found.GetStart(), endPoint) && IsAt(found.GetEnd(), startPoint));
        }
        range.EdgeIds.Add(edge.GetId());
        range.Orientations[loopIndex].Add(forward);
        loops[loopIndex].Add(edge);
        // loops is the same list object on every call, so assigning it again keeps range.EdgeLoops
        // pointing to the loops being built.
        range.EdgeLoops = loops;
    }

    /// <summary>
    /// Builds one closed cell loop, one edge loop and one orientation list per bus-list child of an
    /// assembly or branch; index-set children are skipped. Positions are shared through cells, and
    /// edges through the boundary, so a segment already built from a neighbouring loop is reused
    /// and marked reversed when walked the other way. Any other record type throws an
    /// ArgumentException, which the callers catch and log.
    /// </summary>
    private static void BuildCellLoops(ParsedRecord record, RangeNode range, List<Cell> cells, Boundary boundary, ref int nextId)
    {
        range.CellLoops = new List<List<Cell>>();
        List<List<Edge2>> loops = new List<List<Edge2>>();
        // Existing orientations are kept and added to, while CellLoops is replaced on every call.
        if (range.Orientations == null)
        {
            range.Orientations = new List<List<bool>>();
        }
        List<ParsedRecord> children;
        Cell bus;
        int cellIndex;
        Assembly2 assembly = record as Assembly2;
        if (assembly != null)
        {
            children = assembly.Children;
        }
        else
        {
            BranchNode branch = record as BranchNode;
            if (branch != null)
            {
                children = branch.Children;
            }
            else
            {
                throw new ArgumentException(StringLookup.GetString(1159833726), StringLookup.GetString(1159833769));
            }
        }
        for (int h = 0; h < children.Count; h++)
        {
            CurveItem item = (CurveItem)children[h];
            if (!(item.Node is IndexSetNode))
            {
                BusListNode busList = item.Node as BusListNode;
                if (busList != null)
                {
                    Cell[] buses;
                    List<Cell> loopCells = new List<Cell>();
                    // Orientations and loops both get a new slot for each bus list, and AddEdge
                    // indexes them by that new slot, so non-bus children before it do not shift
                    // the position.
                    range.Orientations.Add(new List<bool>());
                    loops.Add(new List<Edge2>());
                    busList.GetBuses(out buses);
                    int g = 0;
                    Cell copy;
                    while (g < buses.Length)
                    {
                        bus = buses[g];
                        loopCells.Add(bus);
                        range.CellIds.Add(bus.Index);
                        copy = new Cell(bus.GetPosition());
                        // IndexOf looks for a Cell equal to the copy; when none is found, the copy
                        // is added and becomes the shared cell for that position.
                        cellIndex = cells.IndexOf(copy);
                        if (cellIndex == -1)
                        {
                            cells.Add(copy);
                            cellIndex = cells.Count - 1;
                        }
                        // An edge is added from the second bus on, joining the previous bus's
                        // shared cell to this one; for buses P0, P1, P2 this gives P0 to P1 at g=1
                        // and P1 to P2 at g=2.
                        if (g >= 1)
                        {
                            Cell previous = buses[g - 1];
                            Cell previousCell = cells.Find(v => IsSamePosition(v, previous));
                            AddEdge(previousCell, cells[cellIndex], range, g, boundary, loops, loops.Count - 1, buses, ref nextId);
                        }
                        g++;
                    }
                    // After the loop g equals the bus count, so the closing edge runs from the
                    // last bus to the first; for three buses it is P2 to P0 with position 3. An
                    // empty bus list makes buses[-1] throw here.
                    Cell last = buses[g - 1];
                    Cell first = buses[0];
                    Cell lastCell = cells.Find(w => IsSamePosition(w, last));
                    Cell firstCell = cells.Find(x => IsSamePosition(x, first));
                    AddEdge(lastCell, firstCell, range, g, boundary, loops, loops.Count - 1, buses, ref nextId);
                    range.CellLoops.Add(loopCells);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the id is not yet in the boundary's edge id list; the empty-list check
    /// gives the same answer as Contains would. The search is linear in the number of edges.
    /// </summary>
    private static bool IsNewEdge(int id, Boundary boundary)
    {
        if (boundary.EdgeIds.Count == 0)
        {
            return true;
        }
        if (boundary.EdgeIds.Contains(id))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same rule as IsNewEdge, applied to the boundary's vertex id list.
    /// </summary>
    private static bool IsNewVertex(int id, Boundary boundary)
    {
        if (boundary.VertexIds.Count == 0)
        {
            return true;
        }
        if (boundary.VertexIds.Contains(id))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Absolute tolerance of 1e-12 on each of x, y and z; it does not scale with size, so at
    /// coordinates near 1000, points 1e-10 apart count as different.
    /// </summary>
    private static bool IsSamePosition(Cell cell, Cell other)
    {
        var position = cell.GetPosition();
        var otherPosition = other.GetPosition();
        return Math.Abs(position[0] - otherPosition[0]) < 1e-12
            && Math.Abs(position[1] - otherPosition[1]) < 1e-12
            && Math.Abs(position[2] - otherPosition[2]) < 1e-12;
    }

    private static bool IsAt(Vertex2 vertex, Cell cell)
    {
        var position = vertex.GetPosition();
        var cellPosition = cell.GetPosition();
        return Math.Abs(position[0] - cellPosition[0]) < 1e-12
            && Math.Abs(position[1] - cellPosition[1]) < 1e-12
            && Math.Abs(position[2] - cellPosition[2]) < 1e-12;
    }

    /// <summary>
    /// True for either orientation, so A to B matches an existing B to A; AddEdge then uses IsAt to
    /// tell which direction was found.
    /// </summary>
    private static bool MatchesEdge(Edge2 edge, Cell startPoint, Cell endPoint)
    {
        return IsAt(edge.GetStart(), startPoint) && IsAt(edge.GetEnd(), endPoint)
            || IsAt(edge.GetEnd(), startPoint) && IsAt(edge.GetStart(), endPoint);
    }

    private void AddEntry(RangeNode range)
    {
        Entries.Add(range);
    }

    /// <summary>
    /// Writes this part's entry list first, since the next line refers to its id, and then one
    /// entity line formatted from label and that list id. entryListIds holds exactly one id, so the
    /// loop writes one line, stores its id in lastId and adds it to ids.
    /// </summary>
    internal void WriteOutputA(string label, ref List<int> ids, ref int lastId, StepExporter session)
    {
        string line;
        List<int> entryListIds = new List<int>();
        int recordId;
        StreamWriter writer = session.GetWriter();

        int entryListId = 0;
        WriteEntryList(ref entryListId, session);
        entryListIds.Add(entryListId);

        string text;
        foreach (int listId in entryListIds)
        {
            line = string.Empty;
            recordId = session.WriteEntity(StringLookup.GetString(1159833788), ref line);
            text = string.Format(StringLookup.GetString(1159747663), label, listId);
            line += text;
            writer.WriteLine(line);
            lastId = recordId;
            ids.Add(recordId);
        }
    }

    /// <summary>
    /// Like WriteOutputA, but it also writes an empty list after the entry list, and the final line
    /// refers to both list ids. Both lists are written before the line that uses them.
    /// </summary>
    internal void WriteOutputB(string label, ref List<int> ids, ref int lastId, StepExporter session)
    {
        string line;
        List<int> entryListIds = new List<int>();
        List<int> emptyListIds = new List<int>();
        int recordId;
        StreamWriter writer = session.GetWriter();

        int entryListId = 0;
        WriteEntryList(ref entryListId, session);
        entryListIds.Add(entryListId);

        int emptyListId = 0;
        WriteEmptyList(ref emptyListId, session);
        emptyListIds.Add(emptyListId);

        string text;
        foreach (int listId in entryListIds)
        {
            line = string.Empty;
            recordId = session.WriteEntity(StringLookup.GetString(1159833799), ref line);
            text = string.Format(StringLookup.GetString(1159833838), label, listId, emptyListIds[0]);
            line += text;
            writer.WriteLine(line);
            lastId = recordId;
            ids.Add(recordId);
        }
    }

    /// <summary>
    /// Writes a one-element list whose only value is 0, and sets id to the written entity's id.
    /// </summary>
    private void WriteEmptyList(ref int id, StepExporter session)
    {
        List<int> listValues = new List<int>();
        string line = string.Empty;
        id = session.WriteEntity(StringLookup.GetString(1159833841), ref line);
        listValues.Add(0);
        string text = string.Format(StringLookup.GetString(1159833366), listValues[0]);
        line += text;
        line += StringLookup.GetString(1159749327);
        session.GetWriter().WriteLine(line);
    }

    /// <summary>
    /// Each entry range writes itself through RangeNode.Write and reports its id; the ids are then
    /// joined into a single list entity, in Entries order. With no entries, the list is written
    /// from an empty id list.
    /// </summary>
    private void WriteEntryList(ref int id, StepExporter session)
    {
        string line;
        List<int> entryIds = new List<int>();
        List<RangeNode> entries = Entries;
        int entryId = 0;
        string joined;
        foreach (RangeNode entry in entries)
        {
            entry.Write(ref entryId, session);
            entryIds.Add(entryId);
        }
        line = string.Empty;
        id = session.WriteEntity(StringLookup.GetString(1159747674), ref line);
        joined = string.Empty;
        TextScanner.JoinIds(entryIds, ref joined);
        line += joined;
        line += StringLookup.GetString(1159749327);
        session.GetWriter().WriteLine(line);
    }

    /// <summary>
    /// Called by SetCommonPartInfo; it changes the part's name until it is free in parts and then
    /// adds this part under it.
    /// </summary>
    private void RegisterName(Dictionary<string, ModelNode> parts, int containerId)
    {
        string originalName = GetName();
        ModelNode existing;
        // Loops until the name is neither already a key in parts nor blank. A blank original name
        // falls back to the fixed prefix plus containerId; if that name is already taken, a
        // separator and the next counter value are appended.
        while (string.IsNullOrWhiteSpace(GetName()) || parts.TryGetValue(GetName(), out existing))
        {
            MakeUniqueName(originalName, containerId);
        }
        // The loop exits only once the name is non-blank and not a key, so this Add does not hit a
        // duplicate key.
        parts.Add(GetName(), this);
    }

    /// <summary>
    /// Makes one attempt at a new name per call. A non-blank original name gets the separator plus
    /// the next NextId value: "Bracket" becomes "Bracket" plus the separator plus "1", then plus
    /// "2" if the loop calls again. A blank original first tries the prefix plus containerId, and
    /// on later calls adds the separator and a counter to that.
    /// </summary>
    private void MakeUniqueName(string originalName, int containerId)
    {
        if (!string.IsNullOrWhiteSpace(originalName))
        {
            int id = NextId();
            SetName(originalName + StringLookup.GetString(1159730601) + id.ToString());
            return;
        }
        string fallbackName = StringLookup.GetString(1159780328) + containerId.ToString();
        if (string.IsNullOrWhiteSpace(GetName()))
        {
            SetName(fallbackName);
            return;
        }
        SetName(fallbackName + StringLookup.GetString(1159730601) + NextId().ToString());
    }

    public override string ToString()
    {
        // Formats the name, the marked flag and the linear units through a looked-up format
        // string.
        return string.Format(StringLookup.GetString(1159833407), GetName(), IsMarked(), LinearUnits);
    }

    #endregion
}
