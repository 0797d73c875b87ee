/*
 * Holds several internal helpers: a license item that accepts the checked assembly only when its
 * version lies inside a stored range, and that saves and loads that range as XML attributes; three
 * Element2 records that turn reference text into integer indices and then into linked objects; a
 * reorderer that grows an ahh graph in rounds from values read out of its source object; a
 * hit-test parameter set, a comparer that orders items by a projected key, and a numeric list
 * entry. The Element2 records share one state machine. Starting from ParseState.Initial, one
 * ResolveState call only parses lpv. A later call in ParseState.Parsed looks up the indices with
 * lqf over lpx, and lpw turns true only once every required lookup succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

/// <summary>
/// Accepts the license only while the checked assembly version lies between the two stored bounds,
/// inclusive on both ends; the bounds may be stored in either order because Validate sorts them
/// first.
/// </summary>
[Serializable]
internal sealed class VersionRangeLicense : LicenseItem
{
    /// <summary>
    /// When true, Validate takes the version from AssemblyTypeHelper.GetAssemblyVersion followed by
    /// kqn instead of the assembly name's Version; it is written to XML only when true, and reading
    /// treats a missing attribute as false.
    /// </summary>
    private bool useAssemblyVersion;
    /// <summary>
    /// Both bounds start at 0.0; ReadLicenseAttributes sets a bound to null when its attribute is
    /// absent, and WriteLicenseAttributes then leaves that bound out.
    /// </summary>
    private Version minimumVersion = new Version(0, 0);
    private Version maximumVersion = new Version(0, 0);

    public VersionRangeLicense()
    {
    }

    [Description("The minimum assembly version allowed to use the license.")]
    public Version MinimumVersion
    {
        get
        {
            return minimumVersion;
        }
        set
        {
            // vsb runs only on a real change, and the field is stored before vrc gets this
            // member's lookup key, so the field already holds the new value when vrc is called.
            if (minimumVersion != value)
            {
                vsb();
                minimumVersion = value;
                vrc(StringResolver.Lookup(966177795));
            }
        }
    }

    public Version GetMaximumVersion()
    {
        return maximumVersion;
    }

    public void SetMaximumVersion(Version value)
    {
        // Follows the same pattern as the MinimumVersion setter: an equal value does nothing;
        // otherwise vsb runs, the value is stored, and vrc gets this member's key.
        if (maximumVersion != value)
        {
            vsb();
            maximumVersion = value;
            vrc(StringResolver.Lookup(966177809));
        }
    }

    public bool GetUseAssemblyVersion()
    {
        return useAssemblyVersion;
    }

    public void SetUseAssemblyVersion(bool value)
    {
        // Unlike the version setters, vsb runs before the equality check, so it is called even
        // when the value does not change; vrc still runs only on a change.
        vsb();
        if (useAssemblyVersion != value)
        {
            useAssemblyVersion = value;
            vrc(StringResolver.Lookup(966178799));
        }
    }

    public override string GetLicenseDescription()
    {
        return Translator.Translate(StringResolver.Lookup(966178806), new object[0]);
    }

    public override string GetLicenseName()
    {
        return StringResolver.Lookup(966152007);
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 validator)
    {
        CallerGuard.ThrowIfNull(validator, StringResolver.Lookup(966153882));

        Version lower;
        Version upper;
        // Orders the bounds so that a reversed pair still forms a range: minimum 3.0 with maximum
        // 2.0 gives lower 2.0 and upper 3.0.
        if (maximumVersion < minimumVersion)
        {
            lower = maximumVersion;
            upper = minimumVersion;
        }
        else
        {
            lower = minimumVersion;
            upper = maximumVersion;
        }

        Version current;
        // The version under test always belongs to the assembly of the validator's target type;
        // only the way it is read depends on the flag.
        if (useAssemblyVersion)
            current = AssemblyTypeHelper.GetAssemblyVersion(validator.GetTargetType().Assembly).kqn();
        else
            current = validator.GetTargetType().Assembly.GetName().Version;

        // Inclusive on both ends: with bounds 1.0 and 2.0, versions 1.0 and 2.0 go on to the base
        // checks, while 2.1 falls through to an error.
        if (current >= lower && current <= upper)
            return base.Validate(validator);

        // Equal bounds describe a single allowed version, so that message names only
        // maximumVersion; the range message names both fields in stored order, not the sorted
        // lower and upper.
        if (lower.CompareTo(upper) == 0)
            return validator.ReportError(StringResolver.Lookup(966178774), (object)null, (Exception)null, ZaltaVex.Licensing.v5.ErrorSeverity.Normal, new object[] { maximumVersion });

        return validator.ReportError(StringResolver.Lookup(966178750), (object)null, (Exception)null, ZaltaVex.Licensing.v5.ErrorSeverity.Normal, new object[] { minimumVersion, maximumVersion });
    }

    protected override bool ReadLicenseAttributes(XmlReader reader)
    {
        string minimum = reader.GetAttribute(StringResolver.Lookup(966178715));
        string maximum = reader.GetAttribute(StringResolver.Lookup(966178665));
        // The flag is assigned before the early return, so it is updated even when neither bound
        // attribute exists; only an exact match with the looked-up value makes it true.
        useAssemblyVersion = reader.GetAttribute(StringResolver.Lookup(966178663)) == StringResolver.Lookup(966142221);

        // With neither bound present the method returns false and leaves both stored bounds as
        // they were.
        if (minimum == null && maximum == null)
            return false;

        // A present attribute is parsed by the Version(string) constructor, which throws on
        // malformed text; an absent one sets that bound to null.
        if (minimum != null)
            minimumVersion = new Version(minimum);
        else
            minimumVersion = null;

        if (maximum != null)
            maximumVersion = new Version(maximum);
        else
            maximumVersion = null;

        // The final result comes from vrz, called with the same reader.
        return vrz(reader);
    }

    /// <summary>
    /// Uses the same lookup keys that ReadLicenseAttributes reads. It writes nothing and returns
    /// false when both bounds are null, writes each non-null bound, and writes the flag only when
    /// true, because a missing flag reads back as false.
    /// </summary>
    protected override bool WriteLicenseAttributes(XmlWriter writer, SerializationContext context)
    {
        if (minimumVersion == null && maximumVersion == null)
            return false;

        if (maximumVersion != null)
            writer.WriteAttributeString(StringResolver.Lookup(966178665), maximumVersion.ToString());

        if (minimumVersion != null)
            writer.WriteAttributeString(StringResolver.Lookup(966178715), minimumVersion.ToString());

        if (useAssemblyVersion)
            writer.WriteAttributeString(StringResolver.Lookup(966178663), StringResolver.Lookup(966142221));

        return true;
    }
}

/// <summary>
/// Links one ConstraintEntity and one IndexedSection, which are named by two indices in its text.
/// </summary>
internal sealed class IndexedItemPair : Element2
{
    private int firstIndex;
    private int secondIndex;
    internal ConstraintEntity firstItem;
    internal IndexedSection secondItem;

    internal IndexedItemPair(int id, string kind, string text, Hashtable entities) : base(id, kind, string.Empty, entities)
    {
        firstIndex = -1;
        secondIndex = -1;
        firstItem = null;
        secondItem = null;
        // The text reaches lpv only here, after the base constructor received string.Empty, so the
        // ResolveState call below parses this text.
        lpv = text;
        ResolveState();
    }

    /// <summary>
    /// Initial only parses and Parsed only looks up; Resolved just sets lpw again, and any other
    /// state returns with lpw left false.
    /// </summary>
    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            default:
                return;
            case ParseState.Initial:
                string text = lpv;
                string item = string.Empty;
                int index = -1;
                // Takes the first top-level comma-separated item, trims it and drops its first
                // character, so an item " X12" becomes "12" and then 12; int.TryParse leaves 0
                // when parsing fails.
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int.TryParse(item, out index);
                firstIndex = index;
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int.TryParse(item, out index);
                secondIndex = index;
                // Parsing ends here; the lookups happen on the next call.
                lpw = false;
                lpr = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                // A missing entry, or one of another type, becomes null through as; the state then
                // stays Parsed with lpw false, so a later call can retry.
                firstItem = lqf(firstIndex, lpx) as ConstraintEntity;
                secondItem = lqf(secondIndex, lpx) as IndexedSection;
                if (firstItem != null && secondItem != null)
                {
                    lpw = true;
                    lpr = ParseState.Resolved;
                    return;
                }
                break;
            case ParseState.Resolved:
                lpw = true;
                break;
        }
    }
}

/// <summary>
/// Builds its graph in rounds from values pulled one at a time from the source object. Each round
/// makes a root, fills the root's slots, and then expands pending nodes until none is left
/// unvisited.
/// </summary>
internal sealed class DecisionDiagramReorderer
{
    private ahh graph;
    private xf source;
    /// <summary>
    /// Holds the nodes made by CreateBranchNode in creation order; back-references count from its
    /// end, and SelectNextNode removes visited entries from it.
    /// </summary>
    private IList<int> pendingNodes;
    private BitSet visitedNodes;
    /// <summary>
    /// Counter that hands a value to each set bit of a branch node; Reset clears it only at the
    /// start of Run, so the numbering continues across rounds.
    /// </summary>
    private int nextSlotIndex;

    public DecisionDiagramReorderer(xf source)
    {
        this.source = source;
        pendingNodes = new List<int>();
        visitedNodes = new BitSet();
    }

    /// <summary>
    /// Cyclic successor: with count 4, index 3 wraps to 0.
    /// </summary>
    private int NextIndex(int index, int count)
    {
        return index == count - 1 ? 0 : index + 1;
    }

    /// <summary>
    /// Cyclic predecessor: with count 4, index 0 wraps to 3.
    /// </summary>
    private int PreviousIndex(int index, int count)
    {
        return index == 0 ? count - 1 : index - 1;
    }

    /// <summary>
    /// Reuses an existing graph, resets the work state, and then repeats rounds until BuildRoot
    /// reports that no root was made, which happens when CreateNode reads a negative id from the
    /// source.
    /// </summary>
    public void Run()
    {
        if (graph == null)
            graph = new ahh();

        graph.__n6475ea803ce6e42e5127de6a();
        Reset();

        bool running = true;
        while (running)
            running = ProcessRound(running);
    }

    public ahh GetGraph()
    {
        return graph;
    }

    private void Reset()
    {
        pendingNodes.Clear();
        visitedNodes.__n4d1b983d96168d5d8bdde434(0);
        nextSlotIndex = 0;
    }

    /// <summary>
    /// When no root is built, the whole run stops; otherwise the round drains the pending nodes and
    /// marks each one after ProcessNode, so SelectNextNode skips it later.
    /// </summary>
    private bool ProcessRound(bool running)
    {
        running = BuildRoot(running);
        if (!running)
            return running;

        int node;
        while ((node = SelectNextNode()) != -1)
        {
            ProcessNode(node);
            MarkVisited(node);
        }
        return running;
    }

    private bool BuildRoot(bool result)
    {
        // The incoming value is overwritten, so the result depends only on whether a root was
        // made; the root's slots are then filled through BuildChild in order from 0 to count-1.
        result = true;
        int root = CreateRootNode();
        if (root == -1)
        {
            result = false;
            return result;
        }

        for (int count = graph.__n03ffe9d1101456a93c4150d0(root), slot = 0; slot < count; slot++)
            BuildChild(root, slot);

        return result;
    }

    private int CreateRootNode()
    {
        return CreateNode(-1, -1);
    }

    /// <summary>
    /// parent and slot are unused. A node is made only when the source gives an id of 0 or more,
    /// and the two further source reads below happen only in that case.
    /// </summary>
    private int CreateNode(int parent, int slot)
    {
        int sourceId = source.__nf80efeb4b4e412bf7ce5bab9();
        int node = -1;
        if (sourceId > -1)
        {
            node = graph.__n6f5b9eae6624c941490b589a();
            graph.__n04dc50be0cc0ff4bea3b5454(node, sourceId, 0);
            graph.__nc015534098a2122afe7eaa56(node, source.__n641eb80d333696b84f1b5d6d());
            graph.__nb099a32ac7fdb8c598a9b714(node, source.__nc7c8b6fad6dc3611ef0eb027());
        }
        return node;
    }

    /// <summary>
    /// A width of 0 returns -1, which BuildChild treats as a back-reference instead of a new node.
    /// </summary>
    private int CreateBranchNode(int parent, int slot)
    {
        int sourceNode = source.__n82778509dfb15a53258be6a7(parent, graph);
        int width = source.__n32f5a6b091b5765e8c33e758(sourceNode);
        int node = -1;
        if (width != 0)
        {
            node = graph.__neeb711b8689784a2fb825ec0();
            int setCount = 0;
            if (width <= 64)
            {
                // For up to 64 entries the set arrives as one long; the argument is width-2
                // clamped to 0..7, so width 5 passes 3, width 1 passes 0 and width 20 passes 7.
                // The loop then counts set bits: mask 11 (binary 1011) gives 3.
                long mask = source.__ne72133e6dcb3b2aaa64f4a89(Math.Min(7, Math.Max(0, width - 2)));
                for (long bits = mask; bits > 0L; bits >>= 1)
                    setCount += (int)(bits & 1L);
                graph.__n983d269b9c5cc5cf57764584(node, width, setCount, mask, 0);
            }
            else
            {
                // A wider set is read into a BitSet, and only bits 0 to width-1 are counted.
                BitSet bits = graph.__na67c57233ae0f691e1550b40();
                source.__ne72133e6dcb3b2aaa64f4a89(bits, width);
                for (int i = 0; i < width; i++)
                {
                    if (bits.GetBit(i))
                        setCount++;
                }
                graph.__n983d269b9c5cc5cf57764584(node, width, setCount, bits, 0);
            }

            // A set with more bits than its width is rejected.
            if (setCount > width)
                throw new ArgumentException(StringResolver.Lookup(966224919));

            // Each set entry i receives the next counter value: with the counter at 5 and three
            // set bits, entries 0, 1 and 2 get 5, 6 and 7.
            for (int i = 0; i < setCount; i++)
                graph.__n03e0083d2376a33d4fbe511f(node, i, nextSlotIndex++);
        }
        return node;
    }

    /// <summary>
    /// Reads an offset from the source: -1 means no node; 1 picks the last pending node and 2 the
    /// one before it. With 4 pending nodes, offset 1 gives index 3. An offset of 0, below -1 or
    /// above the count throws.
    /// </summary>
    private int ResolveBackReference(int parent, int slot)
    {
        int offset = source.__na32b9f4032c12905abc94f31();
        if (offset < -1)
            throw new ArgumentException(StringResolver.Lookup(966224919));

        int node = -1;
        if (offset > -1)
        {
            int count = pendingNodes.Count;
            if (offset <= 0 || offset > count)
                throw new ArgumentException(StringResolver.Lookup(966224919));
            node = pendingNodes[count - offset];
        }
        return node;
    }

    /// <summary>
    /// Passes through -1 and any non-negative value read from the source; anything below -1 throws.
    /// </summary>
    private int ReadReference(int parent, int slot)
    {
        int reference = source.__ne4ee503183ac200522c0c928();
        if (reference < -1)
            throw new ArgumentException(StringResolver.Lookup(966224919));

        int result = -1;
        if (reference > -1)
            result = reference;
        return result;
    }

    /// <summary>
    /// Repeats while the graph call with node and -1 yields a child. Each pass creates a parent,
    /// throws unless node and parent point at each other, and then connects siblings. The loop ends
    /// only through graph changes made by these calls.
    /// </summary>
    private void ProcessNode(int node)
    {
        int child;
        while ((child = graph.__n4a0e7113169b471fc432aab7(node, -1)) != -1)
        {
            int parent = CreateParentFor(node, child);
            if (graph.__nf463a6f5a044a5a2c7a8ee86(node, child) != parent || graph.__n6624068b0f8be1654c493577(parent, 0) != node)
                throw new ArgumentException(StringResolver.Lookup(966225865));
            ConnectSiblings(parent, child);
        }
    }

    /// <summary>
    /// Returns the new node. It returns -2 when any graph link call or the enqueue reports false,
    /// and for a zero-width branch it returns the back-referenced node, which may itself be -1.
    /// </summary>
    private int BuildChild(int parent, int slot)
    {
        int child = CreateBranchNode(parent, slot);
        if (child >= 0)
        {
            if (!graph.__n41266d9dfc73f29c18fc55a6(parent, slot, child) || !graph.__ncc86d35969df22a9fd5481f0(child, 0, parent) || !EnqueueNode(child))
                return -2;
        }
        else if (child == -1)
        {
            child = ResolveBackReference(parent, slot);
            int neighbourSlot = ReadReference(parent, slot);
            graph.__n41266d9dfc73f29c18fc55a6(parent, slot, child);
            LinkNeighbours(parent, slot, child, neighbourSlot);
        }
        return child;
    }

    private int CreateParentFor(int node, int slot)
    {
        // The parent is made the same way as a root, so it consumes the same source reads; its
        // slot 0 then points at node and is linked back at node's slot.
        int parent = CreateNode(node, slot);
        graph.__n41266d9dfc73f29c18fc55a6(parent, 0, node);
        LinkNeighbours(parent, 0, node, slot);
        return parent;
    }

    /// <summary>
    /// Fills the node's slots from two ends by walking around neighbours that are already linked.
    /// The forward pass starts at slot 1 and steps the edge with PreviousIndex; the backward pass
    /// starts at the last slot and steps with NextIndex. Each pass stops at a -1, and slots neither
    /// pass reached get new children.
    /// </summary>
    private void ConnectSiblings(int node, int startSlot)
    {
        int slotCount = graph.__n03ffe9d1101456a93c4150d0(node);
        int previous = graph.__n6624068b0f8be1654c493577(node, 0);
        int edge = startSlot;
        int index = 1;
        int current;

        while ((current = graph.__n6624068b0f8be1654c493577(node, index)) != -1)
        {
            edge = PreviousIndex(edge, graph.__n67f52a0f239fd0d84517bf10(previous));
            int target = graph.__nf463a6f5a044a5a2c7a8ee86(previous, edge);
            if (target == -1)
                break;

            int slot = graph.__n4a0e7113169b471fc432aab7(current, target);
            // A negative slot from the graph throws, and the bad value is appended to the message.
            if (slot <= -1)
                throw new ArgumentException(StringResolver.Lookup(966225879) + slot.ToString());

            slot = PreviousIndex(slot, graph.__n67f52a0f239fd0d84517bf10(current));
            LinkNeighbours(node, index, current, slot);
            previous = current;
            edge = slot;
            index++;
            if (index >= slotCount)
                return;
        }

        // firstOpen is the first slot the forward pass left unlinked; the backward pass stops
        // before going below it.
        int firstOpen = index;
        previous = graph.__n6624068b0f8be1654c493577(node, 0);
        edge = startSlot;
        index = graph.__n03ffe9d1101456a93c4150d0(node) - 1;

        while ((current = graph.__n6624068b0f8be1654c493577(node, index)) != -1)
        {
            edge = NextIndex(edge, graph.__n67f52a0f239fd0d84517bf10(previous));
            int target = graph.__nf463a6f5a044a5a2c7a8ee86(previous, edge);
            if (target == -1)
                break;

            int slot = graph.__n4a0e7113169b471fc432aab7(current, target);
            if (slot <= -1)
                throw new ArgumentException(StringResolver.Lookup(966225879) + slot.ToString());

            slot = NextIndex(slot, graph.__n67f52a0f239fd0d84517bf10(current));
            LinkNeighbours(node, index, current, slot);
            previous = current;
            edge = slot;
            index--;
            if (index < firstOpen)
                return;
        }

        // With 5 slots, if the forward pass linked slots 1 and 2 and the backward pass linked slot
        // 4, slot 3 is still open and is built here.
        while (firstOpen <= index)
        {
            int child = BuildChild(node, firstOpen);
            // A result below -1 can only be BuildChild's -2 link failure.
            if (child < -1)
                throw new ArgumentException(StringResolver.Lookup(966225807) + child.ToString());
            firstOpen++;
        }
    }

    /// <summary>
    /// Points neighbour's neighbourSlot at node, then checks neighbour's slots just before and
    /// after it. When a node sits there and node's adjacent slot (next for the before side,
    /// previous for the after side) still reads -1, that slot is filled from the found node's entry
    /// one step around from its back-link to neighbour.
    /// </summary>
    private void LinkNeighbours(int node, int slot, int neighbour, int neighbourSlot)
    {
        int after = NextIndex(neighbourSlot, graph.__n67f52a0f239fd0d84517bf10(neighbour));
        int before = PreviousIndex(neighbourSlot, graph.__n67f52a0f239fd0d84517bf10(neighbour));
        graph.__ncc86d35969df22a9fd5481f0(neighbour, neighbourSlot, node);

        int beforeNode;
        if ((beforeNode = graph.__nf463a6f5a044a5a2c7a8ee86(neighbour, before)) != -1)
        {
            int beforeSlot = graph.__n304592c4b32a43e78034e29b(beforeNode, neighbour);
            int nextSlot = NextIndex(slot, graph.__n03ffe9d1101456a93c4150d0(node));
            if (graph.__n6624068b0f8be1654c493577(node, nextSlot) == -1)
            {
                beforeSlot = PreviousIndex(beforeSlot, graph.__n03ffe9d1101456a93c4150d0(beforeNode));
                graph.__n41266d9dfc73f29c18fc55a6(node, nextSlot, graph.__n6624068b0f8be1654c493577(beforeNode, beforeSlot));
            }
        }

        int afterNode;
        if ((afterNode = graph.__nf463a6f5a044a5a2c7a8ee86(neighbour, after)) != -1)
        {
            int afterSlot = graph.__n304592c4b32a43e78034e29b(afterNode, neighbour);
            int previousSlot = PreviousIndex(slot, graph.__n03ffe9d1101456a93c4150d0(node));
            if (graph.__n6624068b0f8be1654c493577(node, previousSlot) == -1)
            {
                afterSlot = NextIndex(afterSlot, graph.__n03ffe9d1101456a93c4150d0(afterNode));
                graph.__n41266d9dfc73f29c18fc55a6(node, previousSlot, graph.__n6624068b0f8be1654c493577(afterNode, afterSlot));
            }
        }
    }

    private bool EnqueueNode(int node)
    {
        pendingNodes.Add(node);
        return true;
    }

    /// <summary>
    /// First drops visited entries from the end, then scans at most the last 16 entries from newest
    /// to oldest, removing visited ones and keeping the lowest score; on a tie the newer entry
    /// wins. Returns -1 when nothing is left. Removing at i while counting down leaves the lower,
    /// unscanned entries in place.
    /// </summary>
    private int SelectNextNode()
    {
        int best = -1;
        while (pendingNodes.Count > 0 && visitedNodes.GetBit(pendingNodes[pendingNodes.Count - 1]))
            pendingNodes.RemoveAt(pendingNodes.Count - 1);

        int bestScore = 9999999;
        int lookAhead = 16;
        for (int i = pendingNodes.Count - 1; i >= Math.Max(0, pendingNodes.Count - lookAhead); i--)
        {
            int node = pendingNodes[i];
            if (visitedNodes.GetBit(node))
            {
                pendingNodes.RemoveAt(i);
            }
            else
            {
                int score = graph.__nbdd62602d41ce8aa1f383dd3(node);
                if (score < bestScore)
                {
                    bestScore = score;
                    best = node;
                }
            }
        }
        return best;
    }

    private void MarkVisited(int node)
    {
        visitedNodes.SetBit(node);
    }
}

internal sealed class NumericListEntry : Element2
{
    private List<double> values;

    internal NumericListEntry(string source)
    {
        values = null;
        ApplySource(source);
    }

    internal List<double> GetValues()
    {
        return values;
    }

    internal void ApplySource(string source)
    {
    }
}
internal sealed class VertexHitTest : BlockTraversalParams
{
    public double BestDistance;
    public devDept.Eyeshot.Entities.HitVertex BestVertex;

    /// <summary>
    /// Any finite distance is smaller than the starting BestDistance, and BestVertex starts as a
    /// fresh HitVertex rather than null.
    /// </summary>
    public VertexHitTest(devDept.Geometry.Transformation transformation, devDept.Eyeshot.Environment environment, Type entityType, System.Drawing.Point mousePosition, double tolerance, int width, int height, devDept.Eyeshot.Camera camera, int[] viewFrame)
        : base(transformation, environment, entityType, mousePosition, tolerance, width, height, camera, viewFrame)
    {
        BestVertex = new devDept.Eyeshot.Entities.HitVertex();
        BestDistance = double.MaxValue;
    }
}

/// <summary>
/// Links two PairedRecord entries by index and keeps a label read from the same text.
/// </summary>
internal sealed class NamedItemPair : Element2
{
    private int startIndex;
    private int endIndex;
    internal PairedRecord startItem;
    internal PairedRecord endItem;
    private string label;

    internal NamedItemPair(int id, string kind, string text, Hashtable entities) : base(id, kind, text, entities)
    {
        startIndex = -1;
        endIndex = -1;
        startItem = null;
        endItem = null;
        SetLabel(string.Empty);
        ResolveState();
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            default:
                return;
            case ParseState.Initial:
                string text = lpv;
                string item = string.Empty;
                int index = -1;
                // The first extracted value is discarded, because item is overwritten later; the
                // second becomes the label, and only then come the two index items, parsed as in
                // IndexedItemPair.
                ValueTextHelper.ExtractNextValue(ref text, ref item);
                string name = string.Empty;
                ValueTextHelper.ExtractNextValue(ref text, ref name);
                SetLabel(name);
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int.TryParse(item, out index);
                startIndex = index;
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int.TryParse(item, out index);
                endIndex = index;
                lpw = false;
                lpr = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                // Both ends must resolve to PairedRecord; otherwise the state stays Parsed so a
                // later call can retry.
                startItem = lqf(startIndex, lpx) as PairedRecord;
                endItem = lqf(endIndex, lpx) as PairedRecord;
                if (startItem != null && endItem != null)
                {
                    lpw = true;
                    lpr = ParseState.Resolved;
                    return;
                }
                break;
            case ParseState.Resolved:
                lpw = true;
                break;
        }
    }
}

/// <summary>
/// Orders items by a key taken from each one; when no key comparer is given,
/// Comparer&lt;TKey&gt;.Default is used.
/// </summary>
internal sealed class ProjectedComparer<TItem, TKey> : IComparer<TItem>
{
    private readonly Func<TItem, TKey> keySelector;
    private readonly IComparer<TKey> keyComparer;

    public ProjectedComparer(Func<TItem, TKey> keySelector) : this(keySelector, null)
    {
    }

    public ProjectedComparer(Func<TItem, TKey> keySelector, IComparer<TKey> keyComparer)
    {
        this.keyComparer = keyComparer ?? Comparer<TKey>.Default;
        this.keySelector = keySelector;
    }

    /// <summary>
    /// Null items sort before any non-null item and two nulls compare equal, so keySelector is
    /// never called with null; for a value-type TItem these checks never match.
    /// </summary>
    public int Compare(TItem x, TItem y)
    {
        if (x == null && y == null)
            return 0;
        if (x == null)
            return -1;
        if (y == null)
            return 1;
        return keyComparer.Compare(keySelector(x), keySelector(y));
    }
}

internal sealed class NodeReferenceGroup : Element2
{
    internal List<int> indices;
    internal int rootIndex;
    internal List<Element2> children;
    internal Element2 root;
    internal List<IndexedGroup> leafNodes;

    internal NodeReferenceGroup(int id, string kind, string text, Hashtable entities) : base(id, kind, text, entities)
    {
        indices = null;
        rootIndex = -1;
        leafNodes = null;
        children = null;
        root = null;
        ResolveState();
    }

    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            default:
                return;
            case ParseState.Initial:
                string text = lpv;
                // The index list is the text between the first occurrences of the two looked-up
                // delimiters; what follows the closing delimiter and the next separator holds the
                // root index.
                int open = text.IndexOf(StringResolver.Lookup(966134208));
                int close = text.IndexOf(StringResolver.Lookup(966134232));
                indices = new List<int>();
                string list = text.Substring(open + 1, close - open - 1);
                string item = string.Empty;
                int index = -1;
                // Each top-level item is trimmed, loses its first character and is parsed, and the
                // loop runs until the list text is used up; a failed parse adds 0.
                while (list.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref list, ref item);
                    item = item.Trim();
                    item = item.Remove(0, 1);
                    int.TryParse(item, out index);
                    indices.Add(index);
                }
                text = text.Remove(0, close + 1);
                int separator = text.IndexOf(StringResolver.Lookup(966162395));
                text = text.Remove(0, separator + 1);
                text = text.Trim();
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                // Only the first item after the separator is used, parsed straight into rootIndex.
                int.TryParse(item, out rootIndex);
                lpw = false;
                lpr = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                children = new List<Element2>();
                leafNodes = new List<IndexedGroup>();
                // leafNodes keeps, in index order, only the entries that resolve to IndexedGroup.
                for (int i = 0; i < indices.Count; i++)
                {
                    if (lqf(indices[i], lpx) is IndexedGroup)
                    {
                        IndexedGroup group = lqf(indices[i], lpx) as IndexedGroup;
                        leafNodes.Add(group);
                    }
                }
                // children keeps one entry per index, with null for any lookup that fails. So
                // children.Count > 0 only shows that the list held an index, and resolution also
                // requires the root to be found.
                for (int i = 0; i < indices.Count; i++)
                {
                    Element2 child = lqf(indices[i], lpx);
                    children.Add(child);
                }
                root = lqf(rootIndex, lpx);
                if (children.Count > 0 && root != null)
                {
                    lpw = true;
                    lpr = ParseState.Resolved;
                    return;
                }
                break;
            case ParseState.Resolved:
                lpw = true;
                break;
        }
    }
}
