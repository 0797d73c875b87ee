/*
 * Turns parsed geometry elements into a flat list of named models, and writes index lines for a
 * model through an exporter. BuildModels walks a whole element dictionary, and
 * BuildModelsFromEdges handles one element plus the pairs whose face points at it. Both dispatch
 * by runtime type to Add helpers, which create models, name them through Initialize and fill
 * Bodies, Faces, Curves, Points or Items. Face-producing helpers wrap each entity and build edge
 * records. BuildSurfaceRecords does this for surface members, and BuildLoopRecords with AddEdge
 * does it for point loops. Both register edges and endpoints once per ModelWriter. Model names
 * stay unique through two dictionaries shared by every call of a build, and new edge source
 * indices come from one counter passed by ref.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// One output model: a named container with a level and units, holding bodies, faces, curves,
/// points and items for export. Coordinates, Label, Id and Tag are not declared here and come from
/// Element2.
/// </summary>
internal sealed class ModelBuilder : Element2
{
    /// <summary>
    /// Set by Initialize. Shell models built in BuildModelsFromEdges get the shell id here, and
    /// solid models get 0.
    /// </summary>
    public int Level;
    /// <summary>
    /// Wrapped reference links added by AddFaceItems and AddFaceBody. WriteFaceLine writes one
    /// element set per entry, in list order.
    /// </summary>
    internal List<ModelWrapper> Faces;
    /// <summary>
    /// One entry per model attached to this one, carrying that model's final unique name.
    /// </summary>
    internal List<CoordinateSystemInfo> Groups;
    internal List<ModelBuilder> Children;
    /// <summary>
    /// One writer per body of wrapped entities and their edge records, added by the sheet, solid,
    /// face-item and report-table helpers.
    /// </summary>
    internal List<ModelWriter> Bodies;
    /// <summary>
    /// Elements stored through AddItem, which also copies each element's location into the model.
    /// </summary>
    internal List<Element2> Items;
    internal List<ReportTable> Loops;
    /// <summary>
    /// Node groups stored as objects. No records are built for them here.
    /// </summary>
    public List<ChildNodeGroup> Curves;
    /// <summary>
    /// Sections stored as objects, alongside Curves, by the link, joint, shell and solid paths.
    /// </summary>
    public List<IndexedSection> Points;
    /// <summary>
    /// Defaults to meters in the constructor and is overwritten by Initialize with the units passed
    /// to the build.
    /// </summary>
    public linearUnitsType LinearUnits;
    internal angularUnitsType AngularUnits;
    /// <summary>
    /// Per-model counter behind NextId, so the name suffixes from MakeNextName start at 1 for each
    /// model.
    /// </summary>
    private int idCounter;
    public PlacementEntity Transform;
    /// <summary>
    /// Set on models that another model lists in its Groups, and on section and node-group models
    /// made for a group.
    /// </summary>
    private bool attached;
    private string modelName;
    /// <summary>
    /// True only when Initialize got a null or empty name. A whitespace-only name leaves it false,
    /// even though EnsureUniqueName replaces that name.
    /// </summary>
    private bool unnamed;

    /// <summary>
    /// Every list starts empty and non-null, so the helpers can Add to them without checks.
    /// </summary>
    public ModelBuilder()
    {
        Faces = new List<ModelWrapper>();
        Groups = new List<CoordinateSystemInfo>();
        Children = new List<ModelBuilder>();
        Bodies = new List<ModelWriter>();
        Items = new List<Element2>();
        Curves = new List<ChildNodeGroup>();
        Points = new List<IndexedSection>();
        Loops = new List<ReportTable>();
        // A fresh three-element array with each coordinate at -1, the same triple the placeholder
        // model gets. CopyLocation replaces it only from a loaded source.
        Coordinates = new double[3];
        Coordinates[0] = -1;
        Coordinates[1] = -1;
        Coordinates[2] = -1;
        LinearUnits = linearUnitsType.Meters;
        AngularUnits = angularUnitsType.Radians;
    }

    /// <summary>
    /// These getters return the live lists, so anything added to a returned list changes the model.
    /// </summary>
    public List<ModelWrapper> GetFaces()
    {
        return Faces;
    }

    public List<ChildNodeGroup> GetCurves()
    {
        return Curves;
    }

    public List<IndexedSection> GetPoints()
    {
        return Points;
    }

    public bool IsAttached()
    {
        return attached;
    }

    public void SetAttached(bool value)
    {
        attached = value;
    }

    public List<CoordinateSystemInfo> GetGroups()
    {
        return Groups;
    }

    public List<ModelBuilder> GetChildren()
    {
        return Children;
    }

    public List<ModelWriter> GetBodies()
    {
        return Bodies;
    }

    public List<Element2> GetItems()
    {
        return Items;
    }

    public List<ReportTable> GetLoops()
    {
        return Loops;
    }

    public string GetName()
    {
        return modelName;
    }

    public void SetName(string value)
    {
        modelName = value;
    }

    /// <summary>
    /// Visits every element in the dictionary's enumeration order and routes it by runtime type; an
    /// element matching none of the types is ignored. visited is one set for every kind of id:
    /// groups, targets, solid groups, curve groups, sections and node groups. An id already seen
    /// under one kind is therefore skipped under any other. defaultModel gathers material and
    /// boundary contents of single entities that have no group. It is returned through ref and is
    /// not added to models here.
    /// </summary>
    internal static void BuildModels(Dictionary<int, Element2> elements, List<ModelBuilder> models, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, ref ModelBuilder defaultModel, StringBuilder log, ref int edgeIndex)
    {
        HashSet<int> visited = new HashSet<int>();
        Element2 element;
        foreach (int key in elements.Keys)
        {
            element = elements[key];
            SingleEntity single = element as SingleEntity;
            if (single != null)
            {
                // A single entity inside a group builds the whole group once. Later members of the
                // same group find its id in visited and add nothing.
                if (single.Group != null)
                {
                    if (!visited.Contains(single.Group.Id))
                    {
                        AddReferenceGroup(models, linearUnits, angularUnits, nameIds, namedModels, log, single.Group, visited);
                        visited.Add(single.Group.Id);
                    }
                }
                else
                {
                    if (single.Material != null)
                    {
                        // Created on first need only. Later material or boundary entities reuse
                        // it, so its name and id come from whichever entity created it.
                        if (defaultModel == null)
                        {
                            defaultModel = new ModelBuilder();
                            Initialize(defaultModel, 0, single.Material.Tag, linearUnits, angularUnits, nameIds, namedModels, single.Material.Id);
                        }
                        // The material path passes null for sections and node groups, so only its
                        // blocks, curves and solids are added, straight into defaultModel.
                        AddGroupContents(models, linearUnits, angularUnits, nameIds, namedModels, log, visited, single.Material.Blocks, single.Material.Curves, single.Material.Solids, null, null, defaultModel);
                    }
                    else
                    {
                        if (single.Boundary != null)
                        {
                            if (defaultModel == null)
                            {
                                defaultModel = new ModelBuilder();
                                Initialize(defaultModel, 0, single.Boundary.Tag, linearUnits, angularUnits, nameIds, namedModels, single.Boundary.Id);
                            }
                            // Boundary child blocks go straight into defaultModel without
                            // consulting or updating visited, unlike the curve groups reached
                            // through AddGroupContents.
                            foreach (CurveGroup curveGroup in single.Boundary.ChildBlocks)
                            {
                                AddFaceItems(defaultModel, curveGroup, log);
                            }
                        }
                        else
                        {
                            if (single.Joint != null)
                            {
                                // The joint's source node group and load section go to
                                // AddCurvesAndPoints, which makes a model only when at least one
                                // of them is non-null.
                                ChildNodeGroup nodeGroup = single.Joint.Source;
                                IndexedSection section = single.Joint.LoadRef;
                                AddCurvesAndPoints(models, 0, single.Joint.Tag, linearUnits, angularUnits, nameIds, namedModels, single.Joint.Id, nodeGroup, section);
                            }
                        }
                    }
                }
            }
            else
            {
                ReferenceGroup group = element as ReferenceGroup;
                if (group != null)
                {
                    if (!visited.Contains(group.Id))
                    {
                        AddReferenceGroup(models, linearUnits, angularUnits, nameIds, namedModels, log, group, visited);
                        visited.Add(group.Id);
                    }
                }
                else
                {
                    LinkedEntity linked = element as LinkedEntity;
                    if (linked != null)
                    {
                        // Linked entities start at level 0 and take the element's Tag as the
                        // requested name.
                        AddLinkedEntity(models, 0, linked.Tag, linearUnits, angularUnits, nameIds, namedModels, linked, log, ref edgeIndex);
                    }
                    else
                    {
                        ReferenceGroup2 links = element as ReferenceGroup2;
                        if (links != null)
                        {
                            // Link pairs hand their clamp node group and joint section to
                            // AddLinkPair, at level 0 with the element's Tag and Id.
                            AddLinkPair(models, 0, links.Tag, linearUnits, angularUnits, nameIds, namedModels, links.ClampLink, links.JointLink, links.Id, log);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes one model for the group from its Tag and Id and lists it before its contents. The
    /// group's model therefore comes before any section or node-group models it spawns. Labels,
    /// rules, tables, wires and signals go to AddGroupContents in that parameter order.
    /// </summary>
    private static void AddReferenceGroup(List<ModelBuilder> models, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, StringBuilder log, ReferenceGroup group, HashSet<int> visited)
    {
        ModelBuilder model = new ModelBuilder();
        Initialize(model, 0, group.Tag, linearUnits, angularUnits, nameIds, namedModels, group.Id);
        models.Add(model);
        AddGroupContents(models, linearUnits, angularUnits, nameIds, namedModels, log, visited, group.Labels, group.Rules, group.Tables, group.Wires, group.Signals, model);
    }

    /// <summary>
    /// Targets, solid groups and curve groups add bodies to owner itself. Sections and node groups
    /// each get a separate attached model, which owner references by name through a
    /// CoordinateSystemInfo. Each handled id is then put into visited, so an item repeated within
    /// or across the lists is added once.
    /// </summary>
    private static void AddGroupContents(List<ModelBuilder> models, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, StringBuilder log, HashSet<int> visited, List<TargetReference> targets, List<GroupEntity> groupEntities, List<CurveGroup> curveGroups, List<IndexedSection> sections, List<ChildNodeGroup> nodeGroups, ModelBuilder owner)
    {
        foreach (TargetReference target in targets)
        {
            if (!visited.Contains(target.Id))
            {
                AddSheetFaces(owner, target, log);
                visited.Add(target.Id);
            }
        }

        foreach (GroupEntity groupEntity in groupEntities)
        {
            if (!visited.Contains(groupEntity.Id))
            {
                AddSolidFaces(owner, groupEntity, log);
                visited.Add(groupEntity.Id);
            }
        }

        foreach (CurveGroup curveGroup in curveGroups)
        {
            if (!visited.Contains(curveGroup.Id))
            {
                AddFaceItems(owner, curveGroup, log);
                visited.Add(curveGroup.Id);
            }
        }

        // sections and nodeGroups may be null, as on the material path. The three lists above are
        // iterated without a null check.
        if (sections != null)
        {
            foreach (IndexedSection section in sections)
            {
                if (!visited.Contains(section.Id))
                {
                    ModelBuilder sectionModel = new ModelBuilder();
                    models.Add(sectionModel);
                    // Initialize must run before the name is copied below, because
                    // EnsureUniqueName may have suffixed it; the Groups entry has to carry the
                    // final name.
                    Initialize(sectionModel, 0, section.Tag, linearUnits, angularUnits, nameIds, namedModels, section.Id);
                    sectionModel.Points.Add(section);
                    CoordinateSystemInfo sectionInfo = new CoordinateSystemInfo();
                    sectionInfo.SetName(sectionModel.GetName());
                    // owner records the child by name only. The child stays a separate entry in
                    // models and is marked attached.
                    owner.GetGroups().Add(sectionInfo);
                    sectionModel.SetAttached(true);
                    visited.Add(section.Id);
                }
            }
        }

        if (nodeGroups != null)
        {
            foreach (ChildNodeGroup nodeGroup in nodeGroups)
            {
                if (!visited.Contains(nodeGroup.Id))
                {
                    ModelBuilder nodeModel = new ModelBuilder();
                    models.Add(nodeModel);
                    Initialize(nodeModel, 0, nodeGroup.Tag, linearUnits, angularUnits, nameIds, namedModels, nodeGroup.Id);
                    nodeModel.Curves.Add(nodeGroup);
                    CoordinateSystemInfo nodeInfo = new CoordinateSystemInfo();
                    nodeInfo.SetName(nodeModel.GetName());
                    owner.GetGroups().Add(nodeInfo);
                    nodeModel.SetAttached(true);
                    visited.Add(nodeGroup.Id);
                }
            }
        }
    }

    /// <summary>
    /// An entity with no secondary tables produces no model at all. Otherwise one model collects a
    /// body per table through AddReportTable.
    /// </summary>
    private static void AddLinkedEntity(List<ModelBuilder> models, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, LinkedEntity entity, StringBuilder log, ref int edgeIndex)
    {
        List<ReportTable> tables = entity.Secondaries;
        if (tables.Count > 0)
        {
            ModelBuilder model = new ModelBuilder();
            models.Add(model);
            Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, entity.Id);
            foreach (ReportTable table in tables)
            {
                AddReportTable(model, table, log, ref edgeIndex);
            }
        }
    }

    /// <summary>
    /// Builds up to two writers for a table's target list: one from its links and one from its
    /// entries. A table whose target is null adds nothing. points is shared by both passes, so loop
    /// points are pooled across every link and entry of this table. edgeIndex is the build-wide
    /// counter that numbers new edges.
    /// </summary>
    private static void AddReportTable(ModelBuilder model, ReportTable table, StringBuilder log, ref int edgeIndex)
    {
        ModelWriter writer;
        List<CartesianPointData> points = new List<CartesianPointData>();
        // A null table is skipped without logging.
        if (table == null)
        {
            return;
        }
        ReferenceList2 list = table.target;
        if (list != null)
        {
            ReferenceNode[] links;
            list.GetLinks(out links);
            writer = new ModelWriter();
            if (links.Length != 0)
            {
                foreach (ReferenceNode link in links)
                {
                    // A link whose wrapping or loop building throws is logged with its id, and the
                    // remaining links continue. Its wrapper stays in Vertices if the throw came
                    // after the Add.
                    try
                    {
                        ModelWrapper wrapper = new ModelWrapper(link);
                        writer.Vertices.Add(wrapper);
                        BuildLoopRecords(link, wrapper, points, writer, ref edgeIndex);
                    }
                    catch (Exception)
                    {
                        log.AppendLine(StringResources.GetString(923146072) + link.Id);
                    }
                }
                // Location and label come from the table when it is loaded, and the writer is
                // added even when some links failed.
                CopyLocation(model, table);
                model.Bodies.Add(writer);
            }
            {
                CompositeStepEntity[] entries;
                list.GetEntries(out entries);
                if (entries.Length != 0)
                {
                    ReportTable report = new ReportTable();
                    writer = new ModelWriter();
                    // This writer carries the model's final name and id. The links writer above
                    // gets no Tag or Id here.
                    writer.Tag = model.GetName();
                    writer.Id = model.Id;
                    foreach (CompositeStepEntity entry in entries)
                    {
                        try
                        {
                            ModelWrapper wrapper = new ModelWrapper(entry);
                            writer.Vertices.Add(wrapper);
                            BuildLoopRecords(entry, wrapper, points, writer, ref edgeIndex);
                        }
                        catch (Exception)
                        {
                            log.AppendLine(StringResources.GetString(923146072) + entry.Id);
                        }
                    }
                    report.rows = writer.Vertices;
                    CopyLocation(model, table);
                    model.Bodies.Add(writer);
                }
            }
        }
    }

    /// <summary>
    /// Adds one body when the group has an owner with entries. Each entry becomes a wrapped vertex
    /// with surface records. Then each member of the group adds a FaceData node whose markers hold
    /// the member target's wrapped entries. When the owner has no entries, nothing is added,
    /// members included.
    /// </summary>
    internal static void AddSolidFaces(ModelBuilder model, GroupEntity group, StringBuilder log)
    {
        ModelWriter writer;
        CompositeStepEntity[] entries;
        // A group without an owner adds nothing, as in AddGroupEntity.
        if (group.Owner == null)
        {
            return;
        }
        group.Owner.GetEntries(out entries);
        writer = new ModelWriter();
        // Copies coordinates, caption, id and tag onto the writer before any entry is processed.
        CopyIdentity(group, writer);
        if (entries.Length != 0)
        {
            foreach (CompositeStepEntity entry in entries)
            {
                try
                {
                    ModelWrapper wrapper = new ModelWrapper(entry);
                    writer.Vertices.Add(wrapper);
                    BuildSurfaceRecords(entry, wrapper, writer);
                }
                catch (Exception)
                {
                    log.AppendLine(StringResources.GetString(923146072) + entry.Id);
                }
            }
            writer.Tag = group.Tag;
            model.Bodies.Add(writer);
            CopyLocation(model, group);
            // Nodes[index] addresses the node added in this same iteration, which holds while
            // Nodes gains exactly one FaceData per member. A member whose target has no entries
            // still gets its node, keeping node positions aligned with Members.
            for (int index = 0; index < group.Members.Count; index++)
            {
                LoopRef member = group.Members[index];
                writer.Nodes.Add(new FaceData());
                member.Target.GetEntries(out entries);
                if (entries.Length != 0)
                {
                    foreach (CompositeStepEntity memberEntry in entries)
                    {
                        try
                        {
                            ModelWrapper memberWrapper = new ModelWrapper(memberEntry);
                            writer.Nodes[index].GetMarkers().Add(memberWrapper);
                            // Member records go into the same writer as the owner's entries, so
                            // edges and points they share are registered once.
                            BuildSurfaceRecords(memberEntry, memberWrapper, writer);
                        }
                        catch (Exception)
                        {
                            log.AppendLine(StringResources.GetString(923146072) + memberEntry.Id);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless source is loaded. Otherwise coordinates and label are overwritten, so
    /// when several sources are copied in a row, the last loaded one wins. The name is filled from
    /// a resource prefix plus the source id only when the model still has no name.
    /// </summary>
    private static void CopyLocation(ModelBuilder model, Element2 source)
    {
        if (source.IsLoaded)
        {
            model.Coordinates[0] = source.Coordinates[0];
            model.Coordinates[1] = source.Coordinates[1];
            model.Coordinates[2] = source.Coordinates[2];
            model.Label = source.Label;
            if (string.IsNullOrEmpty(model.GetName()))
                model.SetName(StringResources.GetString(923148023) + source.Id);
        }
    }

    /// <summary>
    /// Keeps at most one model per level within the caller's modelsByLevel. The first group with an
    /// owner at a level creates that model and names it with its own id. Later groups at the same
    /// level add their solid faces to it. A group without an owner creates nothing, not even the
    /// level model.
    /// </summary>
    private static void AddGroupEntity(List<ModelBuilder> models, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, Dictionary<int, ModelBuilder> modelsByLevel, int level, string name, GroupEntity group, StringBuilder log)
    {
        if (group.Owner != null)
        {
            ModelBuilder model = new ModelBuilder();
            // When the level already has a model, that model is used and the instance just made is
            // discarded.
            if (modelsByLevel.TryGetValue(level, out ModelBuilder existing))
            {
                model = modelsByLevel[level];
            }
            else
            {
                models.Add(model);
                modelsByLevel.Add(level, model);
                Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, group.Id);
            }
            AddSolidFaces(model, group, log);
        }
    }

    /// <summary>
    /// Always lists a model, even when the body's source has no children or no ReferenceLink3 among
    /// them; body.Source itself is used without a null check. Each link is wrapped into Faces and
    /// its location copied, so the last loaded link sets the model's location.
    /// </summary>
    private static void AddFaceBody(List<ModelBuilder> models, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, FaceBodyItem body)
    {
        ModelBuilder model = new ModelBuilder();
        models.Add(model);
        Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, body.Id);
        ChildNodeGroup nodes = body.Source;
        if (nodes.Children != null)
        {
            foreach (Element2 child in nodes.Children)
            {
                if (child is ReferenceLink3 link)
                {
                    ModelWrapper wrapper = new ModelWrapper(link);
                    model.Faces.Add(wrapper);
                    CopyLocation(model, link);
                }
            }
        }
    }

    /// <summary>
    /// Gives the same result as AddCurvesAndPoints with the clamp and joint members and the links'
    /// id. There is no model when both members are null; otherwise one model holds whichever
    /// members are present.
    /// </summary>
    private static void AddLinks(List<ModelBuilder> models, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, ReferenceGroup2 links)
    {
        ChildNodeGroup nodeGroup = links.ClampLink;
        IndexedSection section = links.JointLink;
        if (nodeGroup != null || section != null)
        {
            ModelBuilder model = new ModelBuilder();
            models.Add(model);
            Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, links.Id);
            if (nodeGroup != null)
            {
                model.Curves.Add(nodeGroup);
            }
            if (section != null)
            {
                model.Points.Add(section);
            }
        }
    }

    /// <summary>
    /// Forwards to AddCurvesAndPoints; log is not passed on.
    /// </summary>
    private static void AddLinkPair(List<ModelBuilder> models, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, ChildNodeGroup nodeGroup, IndexedSection section, int id, StringBuilder log)
    {
        AddCurvesAndPoints(models, level, name, linearUnits, angularUnits, nameIds, namedModels, id, nodeGroup, section);
    }

    /// <summary>
    /// Only non-null members are stored, as objects, with no records built for them.
    /// </summary>
    private static void AddCurvesAndPoints(List<ModelBuilder> models, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, int id, ChildNodeGroup nodeGroup, IndexedSection section)
    {
        if (nodeGroup != null || section != null)
        {
            ModelBuilder model = new ModelBuilder();
            models.Add(model);
            Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, id);
            if (nodeGroup != null)
            {
                model.Curves.Add(nodeGroup);
            }
            if (section != null)
            {
                model.Points.Add(section);
            }
        }
    }

    /// <summary>
    /// Each curve group gets its own model. Initialize runs before the model is listed, so a name
    /// clash that throws leaves models unchanged.
    /// </summary>
    private static void AddCurveGroup(List<ModelBuilder> models, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, CurveGroup curveGroup, StringBuilder log)
    {
        ModelBuilder model = new ModelBuilder();
        Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, curveGroup.Id);
        models.Add(model);
        AddFaceItems(model, curveGroup, log);
    }

    /// <summary>
    /// For each non-null list of the curve group, one of two things happens. A list with entries
    /// becomes one body whose vertices are wrapped entries with surface records. A list without
    /// entries adds its links as wrapped faces instead. Location is copied from each list and then
    /// from the curve group, so a loaded curve group overrides its lists. A null or empty Groups
    /// list still runs the final copy.
    /// </summary>
    internal static void AddFaceItems(ModelBuilder model, CurveGroup curveGroup, StringBuilder log)
    {
        List<ReferenceList2> lists = curveGroup.Groups;
        if (lists != null && lists.Count > 0)
        {
            foreach (ReferenceList2 list in lists)
            {
                if (list != null)
                {
                    list.GetEntries(out CompositeStepEntity[] entries);
                    if (entries.Length != 0)
                    {
                        ModelWriter writer = new ModelWriter();
                        writer.Tag = list.Tag;
                        writer.Id = list.Id;
                        // The list's own tag wins. The curve group's tag is used only when the
                        // list's tag is null or empty and the group's tag is not.
                        if (string.IsNullOrEmpty(list.Tag))
                        {
                            if (!string.IsNullOrEmpty(curveGroup.Tag))
                            {
                                writer.Tag = curveGroup.Tag;
                            }
                        }
                        foreach (CompositeStepEntity entry in entries)
                        {
                            try
                            {
                                ModelWrapper wrapper = new ModelWrapper(entry);
                                writer.Vertices.Add(wrapper);
                                BuildSurfaceRecords(entry, wrapper, writer);
                            }
                            catch (Exception)
                            {
                                log.AppendLine(StringResources.GetString(923146072) + entry.Id);
                            }
                        }
                        model.Bodies.Add(writer);
                    }
                    else
                    {
                        list.GetLinks(out ReferenceNode[] links);
                        foreach (ReferenceNode link in links)
                        {
                            try
                            {
                                ModelWrapper linkWrapper = new ModelWrapper(link);
                                // Each link's parent takes the curve group's Context. A throw here
                                // skips the Add below, so a failing link leaves no face behind and
                                // is only logged.
                                link.parent.Context = curveGroup.Context;
                                model.Faces.Add(linkWrapper);
                            }
                            catch (Exception)
                            {
                                log.AppendLine(StringResources.GetString(923146072) + link.Id);
                            }
                        }
                    }
                    CopyLocation(model, list);
                }
            }
        }
        CopyLocation(model, curveGroup);
    }

    /// <summary>
    /// Builds one body from the target's linked entries, identified by the target's id, tag,
    /// coordinates and caption. No body is added when there are no entries. Unlike the solid and
    /// curve paths, no location is copied into the model.
    /// </summary>
    internal static void AddSheetFaces(ModelBuilder model, TargetReference target, StringBuilder log)
    {
        target.linkedTarget.GetEntries(out CompositeStepEntity[] entries);
        if (entries.Length != 0)
        {
            ModelWriter writer = new ModelWriter();
            CopyIdentity(target, writer);
            foreach (CompositeStepEntity entry in entries)
            {
                try
                {
                    ModelWrapper wrapper = new ModelWrapper(entry);
                    writer.Vertices.Add(wrapper);
                    BuildSurfaceRecords(entry, wrapper, writer);
                }
                catch (Exception)
                {
                    log.AppendLine(StringResources.GetString(923146072) + entry.Id);
                }
            }
            model.Bodies.Add(writer);
        }
    }

    /// <summary>
    /// Coordinates go into a new array, so the writer does not share the source's array. Caption is
    /// set only when the source has a Context.
    /// </summary>
    private static void CopyIdentity(Element2 source, ModelWriter writer)
    {
        if (source.Coordinates != null)
        {
            writer.Coordinates = new double[3];
            writer.Coordinates[0] = source.Coordinates[0];
            writer.Coordinates[1] = source.Coordinates[1];
            writer.Coordinates[2] = source.Coordinates[2];
        }
        if (source.Context != null)
        {
            writer.Caption = source.Context.Caption;
        }
        writer.Id = source.Id;
        writer.Tag = source.Tag;
    }

    /// <summary>
    /// Builds models for one element, looked up by elementId; a missing key throws from the
    /// dictionary indexer. ReferenceGroup and Attribute2 elements share models per level through
    /// modelsByLevel, which is local to this call, so that sharing never spans calls. The other
    /// element types go to single-model helpers. For a group, each pair whose Face id matches
    /// contributes through the first non-null of Region, Curve, Surface, Loop, Wire, Shell and
    /// Solid, in that order.
    /// </summary>
    internal static void BuildModelsFromEdges(Dictionary<int, Element2> elements, List<ModelBuilder> models, List<PairedEntity> pairs, int elementId, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, StringBuilder log, ref int edgeIndex)
    {
        Dictionary<int, ModelBuilder> modelsByLevel = new Dictionary<int, ModelBuilder>();
        ModelBuilder model;
        Element2 element = elements[elementId];
        if (element is ReferenceGroup group)
        {
            // Labels, rules and tables of the group all go into one base model.
            if (group.Labels.Count > 0 || group.Rules.Count > 0 || group.Tables.Count > 0)
            {
                // The base model is registered under level, so the pair loop below adds to it
                // instead of creating another.
                ModelBuilder baseModel = new ModelBuilder();
                models.Add(baseModel);
                Initialize(baseModel, level, name, linearUnits, angularUnits, nameIds, namedModels, group.Id);
                modelsByLevel.Add(level, baseModel);
                foreach (TargetReference label in group.Labels)
                {
                    AddSheetFaces(baseModel, label, log);
                }
                foreach (GroupEntity rule in group.Rules)
                {
                    AddSolidFaces(baseModel, rule, log);
                }
                foreach (CurveGroup table in group.Tables)
                {
                    AddFaceItems(baseModel, table, log);
                }
            }

            // empty stays true when neither the group nor any pair referencing this element
            // contributed anything. A placeholder model is then emitted instead.
            bool empty = !modelsByLevel.ContainsKey(level);
            // Pairs are matched on their Face's id. Null pairs and pairs without a Face are
            // skipped.
            foreach (PairedEntity pair in pairs)
            {
                if (pair != null && pair.Face != null && pair.Face.Id == element.Id)
                {
                    model = new ModelBuilder();
                    // The level model is fetched or created before any branch, so a matching pair
                    // always leaves a model at level, even when its branch adds nothing. A Region
                    // with four empty lists, for example, leaves empty true, and the placeholder
                    // is added as well.
                    if (modelsByLevel.TryGetValue(level, out ModelBuilder existing))
                    {
                        model = modelsByLevel[level];
                    }
                    else
                    {
                        models.Add(model);
                        modelsByLevel.Add(level, model);
                        Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, element.Id);
                    }
                    if (pair.Region != null)
                    {
                        foreach (TargetReference regionTarget in pair.Region.Blocks)
                        {
                            AddSheetFaces(model, regionTarget, log);
                            // empty is cleared per item, not per branch. Only a branch that
                            // handles at least one item, or the shell and solid branches, marks
                            // the element as non-empty.
                            empty = false;
                        }
                        foreach (GroupEntity regionGroup in pair.Region.Curves)
                        {
                            AddSolidFaces(model, regionGroup, log);
                            empty = false;
                        }
                        foreach (ReportTable regionTable in pair.Region.Points)
                        {
                            AddReportTable(model, regionTable, log, ref edgeIndex);
                            empty = false;
                        }
                        foreach (CurveGroup regionCurves in pair.Region.Solids)
                        {
                            AddFaceItems(model, regionCurves, log);
                            empty = false;
                        }
                    }
                    else
                    {
                        if (pair.Curve != null)
                        {
                            foreach (int itemId in pair.Curve.GetIndices())
                            {
                                // Ids that Element2.Find cannot resolve are skipped and do not
                                // clear empty.
                                Element2 item = Element2.Find(itemId, elements);
                                if (item != null)
                                {
                                    AddItem(model, item);
                                    empty = false;
                                }
                            }
                        }
                        else
                        {
                            if (pair.Surface != null)
                            {
                                ModelBuilder surfaceModel = new ModelBuilder();
                                // level is already registered by the step above, so this lookup
                                // returns the pair's own model and the surface items join it.
                                if (modelsByLevel.TryGetValue(level, out existing))
                                {
                                    surfaceModel = modelsByLevel[level];
                                }
                                else
                                {
                                    models.Add(surfaceModel);
                                    modelsByLevel.Add(level, surfaceModel);
                                    Initialize(surfaceModel, level, name, linearUnits, angularUnits, nameIds, namedModels, ((ReferenceGroup)element).Id);
                                    CoordinateSystemInfo surfaceInfo = new CoordinateSystemInfo();
                                    surfaceInfo.SetName(surfaceModel.GetName());
                                    model.GetGroups().Add(surfaceInfo);
                                    surfaceModel.SetAttached(true);
                                }
                                AddFaceItems(surfaceModel, pair.Surface, log);
                                empty = false;
                            }
                            else
                            {
                                if (pair.Loop != null)
                                {
                                    ModelBuilder loopModel = new ModelBuilder();
                                    if (modelsByLevel.TryGetValue(level, out existing))
                                    {
                                        loopModel = modelsByLevel[level];
                                    }
                                    else
                                    {
                                        models.Add(loopModel);
                                        modelsByLevel.Add(level, loopModel);
                                        Initialize(loopModel, level, name, linearUnits, angularUnits, nameIds, namedModels, ((ReferenceGroup)element).Id);
                                        CoordinateSystemInfo loopInfo = new CoordinateSystemInfo();
                                        loopInfo.SetName(loopModel.GetName());
                                        model.GetGroups().Add(loopInfo);
                                        loopModel.SetAttached(true);
                                    }
                                    foreach (CurveGroup loopCurves in pair.Loop.ChildBlocks)
                                    {
                                        AddFaceItems(loopModel, loopCurves, log);
                                        empty = false;
                                    }
                                }
                                else
                                {
                                    if (pair.Wire != null)
                                    {
                                        ModelBuilder wireModel = new ModelBuilder();
                                        if (modelsByLevel.TryGetValue(level, out existing))
                                        {
                                            wireModel = modelsByLevel[level];
                                        }
                                        else
                                        {
                                            models.Add(wireModel);
                                            modelsByLevel.Add(level, wireModel);
                                            Initialize(wireModel, level, name, linearUnits, angularUnits, nameIds, namedModels, ((ReferenceGroup)element).Id);
                                            CoordinateSystemInfo wireInfo = new CoordinateSystemInfo();
                                            wireInfo.SetName(wireModel.GetName());
                                            model.GetGroups().Add(wireInfo);
                                            wireModel.SetAttached(true);
                                        }
                                        foreach (ReportTable wireTable in pair.Wire.Secondaries)
                                        {
                                            AddReportTable(wireModel, wireTable, log, ref edgeIndex);
                                            empty = false;
                                        }
                                    }
                                    else
                                    {
                                        if (pair.Shell != null)
                                        {
                                            ModelBuilder shellModel = new ModelBuilder();
                                            int shellId = pair.Shell.Id;
                                            // Shell models are keyed by the shell's id, in the
                                            // same dictionary as level models, and that id is also
                                            // passed as their level. Two pairs naming shell 7
                                            // therefore fill one model stored under key 7.
                                            if (modelsByLevel.TryGetValue(shellId, out existing))
                                            {
                                                shellModel = modelsByLevel[shellId];
                                            }
                                            else
                                            {
                                                models.Add(shellModel);
                                                modelsByLevel.Add(shellId, shellModel);
                                                Initialize(shellModel, shellId, pair.Shell.Tag, linearUnits, angularUnits, nameIds, namedModels, shellId);
                                                CoordinateSystemInfo shellInfo = new CoordinateSystemInfo();
                                                shellInfo.SetName(shellModel.GetName());
                                                model.GetGroups().Add(shellInfo);
                                                shellModel.SetAttached(true);
                                            }
                                            // Source and LoadRef are each optional. A shell with
                                            // neither still gets its model and clears empty.
                                            if (pair.Shell.Source != null)
                                            {
                                                ChildNodeGroup shellNodes = pair.Shell.Source;
                                                shellModel.Curves.Add(shellNodes);
                                            }
                                            if (pair.Shell.LoadRef != null)
                                            {
                                                IndexedSection shellSection = pair.Shell.LoadRef;
                                                shellModel.Points.Add(shellSection);
                                            }
                                            empty = false;
                                        }
                                        else
                                        {
                                            if (pair.Solid != null)
                                            {
                                                ModelBuilder solidModel = new ModelBuilder();
                                                int solidId = pair.Solid.Id;
                                                if (modelsByLevel.TryGetValue(solidId, out existing))
                                                {
                                                    solidModel = modelsByLevel[solidId];
                                                }
                                                else
                                                {
                                                    models.Add(solidModel);
                                                    modelsByLevel.Add(solidId, solidModel);
                                                    // Solid models are keyed by solid id like shells,
                                                    // but they are created at level 0.
                                                    Initialize(solidModel, 0, pair.Solid.Tag, linearUnits, angularUnits, nameIds, namedModels, solidId);
                                                    CoordinateSystemInfo solidInfo = new CoordinateSystemInfo();
                                                    solidInfo.SetName(solidModel.GetName());
                                                    model.GetGroups().Add(solidInfo);
                                                    solidModel.SetAttached(true);
                                                }
                                                IndexedSection solidSection = pair.Solid.JointLink;
                                                solidModel.Points.Add(solidSection);
                                                empty = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The placeholder goes through Initialize with the same name. When a level model
            // already took that name, EnsureUniqueName gives the placeholder a suffixed one. Its
            // coordinates are reset to a new -1 triple, and its label comes from a resource
            // string.
            if (empty)
            {
                ModelBuilder placeholder = new ModelBuilder();
                Initialize(placeholder, level, name, linearUnits, angularUnits, nameIds, namedModels, ((ReferenceGroup)element).Id);
                models.Add(placeholder);
                placeholder.Coordinates = new double[3];
                placeholder.Coordinates[0] = -1;
                placeholder.Coordinates[1] = -1;
                placeholder.Coordinates[2] = -1;
                placeholder.Label = StringResources.GetString(923146043);
            }
        }
        else
        {
            if (element is Attribute2 attribute)
            {
                // model starts as a fresh instance and is listed only if one of the branches below
                // adds it.
                model = new ModelBuilder();
                if (attribute.Blocks.Count > 0)
                {
                    if (modelsByLevel.TryGetValue(level, out ModelBuilder levelModel))
                    {
                        model = modelsByLevel[level];
                    }
                    else
                    {
                        models.Add(model);
                        modelsByLevel.Add(level, model);
                        Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, attribute.Id);
                    }
                    foreach (TargetReference attributeTarget in attribute.Blocks)
                    {
                        AddSheetFaces(model, attributeTarget, log);
                    }
                }
                // Runs when there are surfaces but blocks built no level model. The fresh model is
                // listed and named but not put into modelsByLevel. AddGroupEntity below may
                // therefore still create a second model for this level, which then gets a suffixed
                // name.
                if (attribute.Surfaces.Count > 0 && !modelsByLevel.ContainsKey(level))
                {
                    models.Add(model);
                    Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, attribute.Id);
                }
                foreach (GroupEntity attributeGroup in attribute.Curves)
                {
                    AddGroupEntity(models, linearUnits, angularUnits, nameIds, namedModels, modelsByLevel, level, name, attributeGroup, log);
                }
                if (attribute.Points.Count > 0)
                {
                    // A model in models whose name equals name exactly is reused, and this can be
                    // one made in an earlier call. Suffixed names do not match.
                    ModelBuilder namedModel = null;
                    foreach (ModelBuilder candidate in models)
                    {
                        if (candidate.GetName() == name)
                        {
                            namedModel = candidate;
                            break;
                        }
                    }
                    if (namedModel != null)
                    {
                        model = namedModel;
                    }
                    else if (!models.Contains(model))
                    {
                        // Reached only when no model already has that name. model may already be
                        // listed from the blocks or surfaces branch, so it is added and named at
                        // most once.
                        models.Add(model);
                        Initialize(model, level, name, linearUnits, angularUnits, nameIds, namedModels, attribute.Id);
                    }
                    foreach (ReportTable attributeTable in attribute.Points)
                    {
                        AddReportTable(model, attributeTable, log, ref edgeIndex);
                    }
                }
            }
            else
            {
                if (element is ListReference listReference)
                {
                    // Each child block becomes its own model under the same requested name, so
                    // each one after the first gets a suffixed name.
                    foreach (CurveGroup listCurves in listReference.ChildBlocks)
                    {
                        AddCurveGroup(models, level, name, linearUnits, angularUnits, nameIds, namedModels, listCurves, log);
                    }
                }
                else
                {
                    if (element is LinkedEntity linked)
                    {
                        AddLinkedEntity(models, level, name, linearUnits, angularUnits, nameIds, namedModels, linked, log, ref edgeIndex);
                    }
                    else
                    {
                        if (element is FaceBodyItem faceBody)
                        {
                            AddFaceBody(models, level, name, linearUnits, angularUnits, nameIds, namedModels, faceBody);
                        }
                        else
                        {
                            if (element is ReferenceGroup2 links)
                            {
                                AddLinks(models, level, name, linearUnits, angularUnits, nameIds, namedModels, links);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies location first, then stores the element itself. The element is not wrapped and gets
    /// no records.
    /// </summary>
    public static void AddItem(ModelBuilder model, Element2 item)
    {
        CopyLocation(model, item);
        model.Items.Add(item);
    }

    public bool IsUnnamed()
    {
        return unnamed;
    }

    public void SetUnnamed(bool value)
    {
        unnamed = value;
    }

    /// <summary>
    /// Sets name, id, level and units for a new model and registers its name in both dictionaries.
    /// The name is made unique against namedModels before nameIds is checked. If the final name is
    /// still a key in nameIds, a plain Exception with a resource message is thrown. By then the
    /// model has already been added to namedModels, and its level and units stay at their defaults.
    /// </summary>
    private static void Initialize(ModelBuilder model, int level, string name, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> nameIds, Dictionary<string, ModelBuilder> namedModels, int id)
    {
        // Only null or empty counts as unnamed. Whitespace-only names are replaced by
        // EnsureUniqueName without setting the flag.
        if (string.IsNullOrEmpty(name))
        {
            model.SetUnnamed(true);
        }
        model.SetName(name);
        model.Id = id;
        model.EnsureUniqueName(namedModels, id);
        if (!nameIds.ContainsKey(model.GetName()))
        {
            nameIds.Add(model.GetName(), id);
        }
        else
        {
            throw new Exception(StringResources.GetString(923146015));
        }
        model.Level = level;
        model.LinearUnits = linearUnits;
        model.AngularUnits = angularUnits;
    }

    /// <summary>
    /// Counts per instance from 0, so the first call on a model returns 1.
    /// </summary>
    internal int NextId()
    {
        idCounter++;
        return idCounter;
    }

    /// <summary>
    /// Fills wrapper.Results with one edge list per member of the entity, in member order. Each new
    /// edge and endpoint is registered on the writer, so entities sharing a writer share them.
    /// Members must be StepMemberEntry; any other type throws InvalidCastException, which the
    /// calling helpers catch and log. A member whose target is neither a BoundaryProvider nor an
    /// IndexedNode adds an empty list.
    /// </summary>
    internal static void BuildSurfaceRecords(CompositeStepEntity entity, ModelWrapper wrapper, ModelWriter writer)
    {
        wrapper.Results = new List<List<GeometryEntry>>();
        for (int i = 0; i < entity.members.Count; i++)
        {
            List<GeometryEntry> entries = new List<GeometryEntry>();
            StepMemberEntry parsed = (StepMemberEntry)entity.members[i];
            if (parsed.Target is BoundaryProvider)
            {
                List<bool> flags = new List<bool>();
                ((BoundaryProvider)parsed.Target).CollectEntities(out ElementShape[] shapes, ref flags);
                foreach (ElementShape shape in shapes)
                {
                    // Shapes without a thirdRef are skipped entirely.
                    if (shape.thirdRef != null)
                    {
                        GeometryEntry entry = new GeometryEntry(shape);
                        // Boundary edges are recorded on the wrapper by source index in Indices
                        // and as objects in Loads, whether or not the writer already knew them.
                        wrapper.Indices.Add(entry.GetSourceIndex());
                        wrapper.Loads.Add(entry);
                        entry.Indices.Add(entry.GetStartData().GetPointIndex());
                        entry.Indices.Add(entry.GetEndData().GetPointIndex());

                        // The writer keeps each source index once. An edge already registered by
                        // another entity is only referenced, and its endpoints are not registered
                        // again.
                        if (IsNewIndex(entry.GetSourceIndex(), writer))
                        {
                            writer.GetVertexMap().Add(entry.GetSourceIndex(), entry);
                            writer.Indices.Add(entry.GetSourceIndex());

                            // Endpoints are registered by point index, so a point shared by two
                            // edges appears once in Codes and in the entity map.
                            if (IsNewCode(entry.GetStartData().GetPointIndex(), writer))
                            {
                                writer.Codes.Add(entry.GetStartData().GetPointIndex());
                                writer.GetEntityMap().Add(entry.GetStartData().GetPointIndex(), entry.GetStartData());
                            }
                            if (IsNewCode(entry.GetEndData().GetPointIndex(), writer))
                            {
                                writer.Codes.Add(entry.GetEndData().GetPointIndex());
                                writer.GetEntityMap().Add(entry.GetEndData().GetPointIndex(), entry.GetEndData());
                            }
                        }
                        entries.Add(entry);
                    }
                }
            }
            else
            {
                if (parsed.Target is IndexedNode node)
                {
                    node.GetChildren(out CartesianPointData[] points);
                    for (int j = 0; j < points.Length; j++)
                    {
                        CartesianPointData start = points[j];
                        // The loop is closed by pairing the last point with the first. Four points
                        // p0 to p3 give edges p0-p1, p1-p2, p2-p3 and p3-p0, and a single point
                        // gives one edge from p0 to itself.
                        CartesianPointData end = (j < points.Length - 1) ? points[j + 1] : points[0];
                        GeometryEntry edge = new GeometryEntry(new FunctionCell(start.GetPoint(), end.GetPoint()));
                        edge.SetStartData(new HomogeneousPoint(start));
                        edge.SetEndData(new HomogeneousPoint(end));
                        GeometryEntry current = edge;
                        // These edges are keyed by the node's id instead of an edge index, so only
                        // the node's first edge enters the vertex map. The rest go to the member's
                        // list only, and none of them are added to wrapper.Indices or Loads.
                        if (IsNewIndex(node.Id, writer))
                        {
                            writer.GetVertexMap().Add(node.Id, current);
                            writer.Indices.Add(node.Id);

                            if (IsNewCode(current.GetStartData().GetPointIndex(), writer))
                            {
                                writer.Codes.Add(current.GetStartData().GetPointIndex());
                                writer.GetEntityMap().Add(current.GetStartData().GetPointIndex(), current.GetStartData());
                            }
                            if (IsNewCode(current.GetEndData().GetPointIndex(), writer))
                            {
                                writer.Codes.Add(current.GetEndData().GetPointIndex());
                                writer.GetEntityMap().Add(current.GetEndData().GetPointIndex(), current.GetEndData());
                            }
                        }
                        entries.Add(current);
                    }
                }
            }
            wrapper.Results.Add(entries);
        }
    }

    /// <summary>
    /// Finds or creates the edge from start to end and appends it, with a direction flag, to loop
    /// group groupIndex. A match is any edge in the writer's vertex map whose endpoints equal start
    /// and end within 1e-12 per coordinate, in either order, so an edge shared by two loops is
    /// stored once. position is the loop index of end and position - 1 that of start. A position
    /// equal to the loop length stands for the closing edge back to loop[0].
    /// </summary>
    private static void AddEdge(CartesianPointData start, CartesianPointData end, ModelWrapper wrapper, int position, ModelWriter writer, List<List<GeometryEntry>> edgeGroups, int groupIndex, CartesianPointData[] loop, ref int edgeIndex)
    {
        bool sameDirection;
        GeometryEntry found = writer.GetVertexMap().Values.OfType<GeometryEntry>().FirstOrDefault(candidate => (Math.Abs(candidate.GetStartData().GetCoordinates()[0] - start.GetPoint()[0]) < 1e-12 &&
        Math.Abs(candidate.GetStartData().GetCoordinates()[1] - start.GetPoint()[1]) < 1e-12 &&
        Math.Abs(candidate.GetStartData().GetCoordinates()[2] - start.GetPoint()[2]) < 1e-12 &&
        Math.Abs(candidate.GetEndData().GetCoordinates()[0] - end.GetPoint()[0]) < 1e-12 &&
        Math.Abs(candidate.GetEndData().GetCoordinates()[1] - end.GetPoint()[1]) < 1e-12 &&
        Math.Abs(candidate.GetEndData().GetCoordinates()[2] - end.GetPoint()[2]) < 1e-12) ||
        (Math.Abs(candidate.GetEndData().GetCoordinates()[0] - start.GetPoint()[0]) < 1e-12 &&
        Math.Abs(candidate.GetEndData().GetCoordinates()[1] - start.GetPoint()[1]) < 1e-12 &&
        Math.Abs(candidate.GetEndData().GetCoordinates()[2] - start.GetPoint()[2]) < 1e-12 &&
        Math.Abs(candidate.GetStartData().GetCoordinates()[0] - end.GetPoint()[0]) < 1e-12 &&
        Math.Abs(candidate.GetStartData().GetCoordinates()[1] - end.GetPoint()[1]) < 1e-12 &&
        Math.Abs(candidate.GetStartData().GetCoordinates()[2] - end.GetPoint()[2]) < 1e-12));
        GeometryEntry edge;
        // A new edge takes the current edgeIndex and advances the shared counter, so source
        // indices stay distinct across every writer built with that counter.
        if (found == null)
        {
            edge = new GeometryEntry();
            edge.Target = new FunctionCell(start.GetPoint(), end.GetPoint());
            edge.SetKind(EdgeKind3.Line);
            edge.SetSourceIndex(edgeIndex++);
            edge.Indices = new List<int>();
            // Point indices come from the loop's own point ids, while coordinates come from the
            // pooled points passed in.
            edge.SetStartData(new HomogeneousPoint(start.GetPoint()[0], start.GetPoint()[1], start.GetPoint()[2], 1, loop[position - 1].Id));
            edge.Indices.Add(edge.GetStartData().GetPointIndex());
            // With loop length 3, the closing call passes position 3. The start id comes from
            // loop[2], and because 3 > 2 the end id comes from loop[0].
            edge.SetEndData(new HomogeneousPoint(end.GetPoint()[0], end.GetPoint()[1], end.GetPoint()[2], 1, loop[(position > loop.Length - 1) ? 0 : position].Id));
            edge.Indices.Add(edge.GetEndData().GetPointIndex());

            writer.GetVertexMap().Add(edge.GetSourceIndex(), edge);
            writer.Indices.Add(edge.GetSourceIndex());

            if (IsNewCode(edge.GetStartData().GetPointIndex(), writer))
            {
                writer.Codes.Add(edge.GetStartData().GetPointIndex());
                writer.GetEntityMap().Add(edge.GetStartData().GetPointIndex(), edge.GetStartData());
            }
            if (IsNewCode(edge.GetEndData().GetPointIndex(), writer))
            {
                writer.Codes.Add(edge.GetEndData().GetPointIndex());
                writer.GetEntityMap().Add(edge.GetEndData().GetPointIndex(), edge.GetEndData());
            }
            // A newly made edge runs from start to end, so its flag is true.
            sameDirection = true;
        }
        else
        {
            edge = found;
            // An existing edge is flagged false when it runs from end to start. For an edge A to B
            // stored earlier, a call with start B and end A gives false, and a call with start A
            // and end B gives true.
            sameDirection = !(Math.Abs(found.GetStartData().GetCoordinates()[0] - end.GetPoint()[0]) < 1e-12 &&
            Math.Abs(found.GetStartData().GetCoordinates()[1] - end.GetPoint()[1]) < 1e-12 &&
            Math.Abs(found.GetStartData().GetCoordinates()[2] - end.GetPoint()[2]) < 1e-12 &&
            Math.Abs(found.GetEndData().GetCoordinates()[0] - start.GetPoint()[0]) < 1e-12 &&
            Math.Abs(found.GetEndData().GetCoordinates()[1] - start.GetPoint()[1]) < 1e-12 &&
            Math.Abs(found.GetEndData().GetCoordinates()[2] - start.GetPoint()[2]) < 1e-12);
        }

        // The flag and the edge go to the same group position, so they stay paired by index
        // alongside the source index recorded on the wrapper.
        wrapper.Indices.Add(edge.GetSourceIndex());
        wrapper.FlagGroups[groupIndex].Add(sameDirection);
        edgeGroups[groupIndex].Add(edge);
        // Results is pointed at the shared edgeGroups list on each call, so it reflects every
        // group built so far for this entity.
        wrapper.Results = edgeGroups;
    }

    /// <summary>
    /// Turns each IndexedNode member of a ReferenceNode or CompositeStepEntity into a closed chain
    /// of edges through AddEdge. Loop points are stored in NodeGroups and their ids in Offsets.
    /// Members with a BoundaryProvider target are skipped, and any other entity type throws
    /// ArgumentException. points pools coordinates across calls that share it, so identical points
    /// in different loops resolve to one pooled instance.
    /// </summary>
    private static void BuildLoopRecords(Element2 entity, ModelWrapper wrapper, List<CartesianPointData> points, ModelWriter writer, ref int edgeIndex)
    {
        CartesianPointData[] loop;
        wrapper.NodeGroups = new List<List<CartesianPointData>>();
        int groupIndex;
        List<List<GeometryEntry>> edgeGroups = new List<List<GeometryEntry>>();
        // FlagGroups is kept if already present, while NodeGroups and the edge groups start fresh
        // on every call.
        if (wrapper.FlagGroups == null)
        {
            wrapper.FlagGroups = new List<List<bool>>();
        }
        List<Element2> members;
        if (entity is ReferenceNode node)
        {
            members = node.children;
        }
        else
        {
            if (entity is CompositeStepEntity composite)
            {
                members = composite.members;
            }
            else
            {
                throw new ArgumentException(StringResources.GetString(923145944), StringResources.GetString(923145893));
            }
        }
        // AddEdge addresses FlagGroups and edgeGroups by member position, but those lists gain an
        // entry only for IndexedNode members. A member position maps to its own group when
        // FlagGroups started empty and every earlier member was also an IndexedNode loop.
        for (groupIndex = 0; groupIndex < members.Count; groupIndex++)
        {
            StepMemberEntry parsed = (StepMemberEntry)members[groupIndex];
            if (!(parsed.Target is BoundaryProvider))
            {
                if (parsed.Target is IndexedNode indexed)
                {
                    indexed.GetChildren(out loop);
                    List<CartesianPointData> loopPoints = new List<CartesianPointData>();

                    wrapper.FlagGroups.Add(new List<bool>());
                    edgeGroups.Add(new List<GeometryEntry>());
                    for (int position = 0; position < loop.Length; position++)
                    {
                        CartesianPointData point = loop[position];
                        loopPoints.Add(point);
                        wrapper.Offsets.Add(point.Id);
                        // The point is copied and looked up in the pool. If IndexOf does not find
                        // it, the copy is appended, so pointIndex always names a pool entry.
                        CartesianPointData copy = new CartesianPointData(point.GetPoint());
                        int pointIndex = points.IndexOf(copy);
                        if (pointIndex == -1)
                        {
                            points.Add(copy);
                            pointIndex = points.Count - 1;
                        }

                        // From the second point on, an edge joins the previous point to the
                        // current one. The previous point is looked up in the pool by coordinates
                        // within 1e-12, which returns the first pool entry that close.
                        if (position >= 1)
                        {
                            CartesianPointData previous = points.Find(candidate => Math.Abs(candidate.GetPoint()[0] - loop[position - 1].GetPoint()[0]) < 1e-12 &&
                            Math.Abs(candidate.GetPoint()[1] - loop[position - 1].GetPoint()[1]) < 1e-12 &&
                            Math.Abs(candidate.GetPoint()[2] - loop[position - 1].GetPoint()[2]) < 1e-12);
                            CartesianPointData current = points[pointIndex];
                            AddEdge(previous, current, wrapper, position, writer, edgeGroups, groupIndex, loop, ref edgeIndex);
                        }
                    }

                    // After the loop, the closing edge joins the last point back to the first. Its
                    // position equals the loop length, so AddEdge takes the end id from loop[0].
                    CartesianPointData last = points.Find(candidate => Math.Abs(candidate.GetPoint()[0] - loop[loop.Length - 1].GetPoint()[0]) < 1e-12 &&
                    Math.Abs(candidate.GetPoint()[1] - loop[loop.Length - 1].GetPoint()[1]) < 1e-12 &&
                    Math.Abs(candidate.GetPoint()[2] - loop[loop.Length - 1].GetPoint()[2]) < 1e-12);
                    CartesianPointData first = points.Find(candidate => Math.Abs(candidate.GetPoint()[0] - loop[0].GetPoint()[0]) < 1e-12 &&
                    Math.Abs(candidate.GetPoint()[1] - loop[0].GetPoint()[1]) < 1e-12 &&
                    Math.Abs(candidate.GetPoint()[2] - loop[0].GetPoint()[2]) < 1e-12);
                    AddEdge(last, first, wrapper, loop.Length, writer, edgeGroups, groupIndex, loop, ref edgeIndex);
                    wrapper.NodeGroups.Add(loopPoints);
                }
            }
        }
    }

    /// <summary>
    /// True when index is not yet in writer.Indices. The empty-list check gives the same answer
    /// Contains would, and the lookup is a linear scan.
    /// </summary>
    private static bool IsNewIndex(int index, ModelWriter writer)
    {
        if (writer.Indices.Count == 0)
        {
            return true;
        }
        if (writer.Indices.Contains(index))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when code is not yet in writer.Codes, with the same linear scan as IsNewIndex.
    /// </summary>
    private static bool IsNewCode(int code, ModelWriter writer)
    {
        if (writer.Codes.Count == 0)
        {
            return true;
        }
        if (writer.Codes.Contains(code))
        {
            return false;
        }
        return true;
    }

    private void AddFace(ModelWrapper face)
    {
        Faces.Add(face);
    }

    /// <summary>
    /// Writes this model's face line first, so its entity id exists, then one entity line that
    /// names the model and references that face id. The loop bound is fixed at 1, so exactly one
    /// face line and one entity line are written. The new id is appended to ids and becomes lastId.
    /// </summary>
    internal void WriteIndexLines(string name, ref List<int> ids, ref int lastId, StepExporter exporter)
    {
        List<int> faceIds = new List<int>();
        int id;
        StreamWriter writer = exporter.GetWriter();
        for (int count = 1, i = 0; i < count; i++)
        {
            int faceId = 0;
            WriteFaceLine(ref faceId, exporter);
            faceIds.Add(faceId);
        }
        foreach (int entryId in faceIds)
        {
            string line = string.Empty;
            // exporter.WriteEntity assigns the id and starts the line. The formatted name and face
            // reference are appended before the line is written.
            id = exporter.WriteEntity(StringResources.GetString(923145882), ref line);
            string label = name;
            string text = String.Format(StringResources.GetString(923166476), label, entryId);
            line += text;
            writer.WriteLine(line);
            lastId = id;
            ids.Add(id);
        }
    }

    /// <summary>
    /// Works like WriteIndexLines but also writes one offset line first. The entity line then
    /// references both the face id and the single offset id.
    /// </summary>
    internal void WriteIndexedLines(string name, ref List<int> ids, ref int lastId, StepExporter exporter)
    {
        List<int> faceIds = new List<int>();
        List<int> offsetIds = new List<int>();
        int id;
        StreamWriter writer = exporter.GetWriter();
        for (int count = 1, i = 0; i < count; i++)
        {
            int faceId = 0;
            WriteFaceLine(ref faceId, exporter);
            faceIds.Add(faceId);
        }
        for (int count = 1, i = 0; i < count; i++)
        {
            int offsetId = 0;
            WriteOffsetLine(ref offsetId, exporter);
            offsetIds.Add(offsetId);
        }
        foreach (int entryId in faceIds)
        {
            string line = string.Empty;
            id = exporter.WriteEntity(StringResources.GetString(923145855), ref line);
            string label = name;
            string text = string.Format(StringResources.GetString(923145832), label, entryId, offsetIds[0]);
            line += text;
            writer.WriteLine(line);
            lastId = id;
            ids.Add(id);
        }
    }

    /// <summary>
    /// Writes one entity whose single value is 0, formatted from a resource template and closed
    /// with the resource terminator. Its id is returned through id.
    /// </summary>
    private void WriteOffsetLine(ref int id, StepExporter exporter)
    {
        List<int> offsets = new List<int>();
        string line = string.Empty;
        id = exporter.WriteEntity(StringResources.GetString(923145805), ref line);
        for (int count = 1, i = 0; i < count; i++)
        {
            offsets.Add(0);
        }
        string text = String.Format(StringResources.GetString(923145776), offsets[0]);
        line += text;
        line += StringResources.GetString(923167892);
        exporter.GetWriter().WriteLine(line);
    }

    /// <summary>
    /// Each face writes its own elements first and returns their id. One line then references all
    /// those ids in Faces order, so every referenced id is written before the line that uses it.
    /// With no faces, the reference list is built from an empty id list.
    /// </summary>
    private void WriteFaceLine(ref int id, StepExporter exporter)
    {
        List<int> elementIds;
        elementIds = new List<int>();
        int elementId = 0;
        foreach (ModelWrapper face in Faces)
        {
            // elementId is shared across faces; each call sets it before it is added.
            face.WriteElements(ref elementId, exporter);
            elementIds.Add(elementId);
        }
        string line = string.Empty;
        id = exporter.WriteEntity(StringResources.GetString(923166457), ref line);
        string references = string.Empty;
        StepValueHelper.AppendEntityReferences(elementIds, ref references);
        line += references;
        line += StringResources.GetString(923167892);
        exporter.GetWriter().WriteLine(line);
    }

    /// <summary>
    /// Retries MakeNextName until the name is non-blank and absent from namedModels, then claims it
    /// for this model. baseName is captured once, so each retry builds from the original name
    /// rather than the last attempt: the base plus separator plus 1, then plus 2, and so on.
    /// </summary>
    private void EnsureUniqueName(Dictionary<string, ModelBuilder> namedModels, int id)
    {
        string baseName = GetName();
        while (string.IsNullOrWhiteSpace(GetName()) || namedModels.TryGetValue(GetName(), out ModelBuilder existing))
        {
            MakeNextName(baseName, id);
        }
        namedModels.Add(GetName(), this);
    }

    private void MakeNextName(string baseName, int id)
    {
        // A non-blank base gets a counter suffix. A blank base is replaced by the fixed prefix
        // plus the element id, and that name gets a counter suffix when it is taken.
        if (!string.IsNullOrWhiteSpace(baseName))
        {
            // The counter comes from this model's NextId. With base Part taken, the tries are Part
            // plus the separator plus 1, then Part plus the separator plus 2, until one is free.
            int counter = NextId();
            SetName(baseName + StringResources.GetString(923145751) + counter.ToString());
        }
        else if (string.IsNullOrWhiteSpace(GetName()))
        {
            // For id 42 with a blank base, the first try is the prefix followed by 42. If that is
            // taken, the next try adds the separator and a counter.
            SetName(StringResources.GetString(923148023) + id.ToString());
        }
        else
        {
            SetName(StringResources.GetString(923148023) + id.ToString() + StringResources.GetString(923145751) + NextId().ToString());
        }
    }

    /// <summary>
    /// Joins the name, the attached flag and the linear units with resource separators.
    /// </summary>
    public override string ToString()
    {
        return $"{GetName()}{StringResources.GetString(923145743)}{IsAttached()}{StringResources.GetString(923145721)}{LinearUnits}";
    }
}
