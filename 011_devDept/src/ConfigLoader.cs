/*
 * Reads a list of text lines as statements ending in ';' and turns the ones inside a marked data
 * section into element objects, which are kept in a dictionary keyed by id. Load drives the loop.
 * ReadStatement joins lines and strips comments, TryParseId takes the leading #number, and
 * ProcessLine splits the name from the arguments. ProcessLine then tries three handlers in order:
 * a typed entity, a metadata entry, and a command node. For command nodes, CreateElement picks the
 * element type and ApplyCommand either links child elements or records the element in the layer or
 * output lists. The alternate flag is passed by reference through every step; once it is true, it
 * also switches the three argument keys from then on.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using devDept.Eyeshot.v2025;

internal sealed class ModelTextLoader
{
    /// <summary>
    /// Dictionary handed to every element constructor, keyed by id. Load replaces it with a new one
    /// on each call and returns it as the result, so elements from an earlier Load are not kept
    /// here.
    /// </summary>
    private Dictionary<int, Element2> entities;
    /// <summary>
    /// Entries from statements whose name matches one of the ten names in TryAddMetadata, in
    /// reading order.
    /// </summary>
    private List<MetadataEntry> metadata;
    /// <summary>
    /// Set while entities are read. Three entity kinds overwrite it every time they appear, and two
    /// others set it only while it is still null. Load never clears it, so a value can survive from
    /// a previous Load.
    /// </summary>
    internal Element2 RootHandler;
    /// <summary>
    /// Elements whose command name is the one CreateElement maps to Layer2; ApplyCommand adds to
    /// this list.
    /// </summary>
    private List<Element2> layerElements;
    /// <summary>
    /// Elements whose command name is the one CreateElement maps to EntityGroup; ApplyCommand adds
    /// to this list.
    /// </summary>
    private List<Element2> outputHandlers;
    internal bool IsActive;
    /// <summary>
    /// These argument substrings route a statement by its content rather than its name in
    /// TryCreateEntity. UseAlternateKeys replaces all three, and nothing restores the first values.
    /// </summary>
    private string curveKey = StringResources.GetString(923171958);
    private string patchKey = StringResources.GetString(923171938);
    private string targetKey = StringResources.GetString(923171916);

    /// <summary>
    /// entities stays null until Load creates it, so the parsing methods rely on Load having run
    /// first.
    /// </summary>
    public ModelTextLoader()
    {
        IsActive = true;
        metadata = new List<MetadataEntry>();
        layerElements = new List<Element2>();
        outputHandlers = new List<Element2>();
    }

    /// <summary>
    /// Handles one statement whose #id has already been stripped. If the line has no '(' (or starts
    /// with '('), the name comes out empty; unless an entity or metadata entry claims it, the empty
    /// name sends the statement to the unnamed branch of TryCreateCommand.
    /// </summary>
    private void ProcessLine(int id, string line, ref int count, ref bool alternate, StringBuilder log)
    {
        string name = string.Empty;
        string arguments = string.Empty;
        SplitNameAndArguments(line, ref name, ref arguments);
        // Only the name is uppercased before matching; the arguments keep their case.
        name = name.ToUpper();
        // TryMapSymbol may rewrite the name and the alternate flag before any lookup. Because
        // alternate is passed by reference from Load, a change made here carries into later
        // statements.
        StepValueHelper.TryMapSymbol(ref name, ref alternate);
        // Short-circuit order matters: metadata is tried only when no entity was created, and
        // commands only when neither path applied. TryCreateCommand's result is ignored, so a
        // statement that no path recognizes leaves no trace.
        if (!TryCreateEntity(id, name, arguments, entities, ref count, alternate, log) && !TryAddMetadata(id, name, line))
        {
            TryCreateCommand(id, name, line, ref count, ref alternate);
        }
    }

    /// <summary>
    /// Recognizes ten fixed names and returns false for any other name without side effects. The
    /// whole line, not just the arguments, is given to CommandNode.ParseArguments.
    /// </summary>
    private bool TryAddMetadata(int id, string name, string line)
    {
        MetadataEntry entry = null;
        if (name == StringResources.GetString(923171882) || name == StringResources.GetString(923171861) ||
            name == StringResources.GetString(923171848) || name == StringResources.GetString(923171829) ||
            name == StringResources.GetString(923171809) || name == StringResources.GetString(923171787) ||
            name == StringResources.GetString(923171752) || name == StringResources.GetString(923171716) ||
            name == StringResources.GetString(923171696) || name == StringResources.GetString(923171656))
        {
            CommandNode node = new CommandNode(name);
            node.ParseArguments(line);
            entry = new MetadataEntry(node);
        }
        if (entry == null)
            return false;
        metadata.Add(entry);
        return true;
    }

    /// <summary>
    /// Picks the element type through a chain of comparisons checked top to bottom, so the first
    /// match wins. Three branches test argument content instead of the name and take every
    /// statement that reaches them with the key present. Returns true only when an element was
    /// constructed.
    /// </summary>
    private bool TryCreateEntity(int id, string name, string arguments, Dictionary<int, Element2> entities, ref int count, bool alternate, StringBuilder log)
    {
        // Runs for every statement so that the keys below match the current flag. It only ever
        // switches to the alternate keys.
        UseAlternateKeys(alternate);
        Element2 element = null;
        if (name == StringResources.GetString(923171613))
            element = new CartesianPointData(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171591))
            element = new Vector3Record(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171575))
            element = new DirectionStepEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171562))
            element = new FunctionCell(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171551))
            element = new PlacementEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171526))
            element = new Circle2(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171501))
            element = new AxisPlacement(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171479))
            element = new DimensionRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171466))
            element = new DirectionEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171452))
            element = new GeometryRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171437))
            element = new FaceEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171421))
            element = new SpectralSeries(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171389))
            element = new WeightedGroupRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171355))
            element = new ElementShape(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171338))
            element = new ReferenceHolder2(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171319))
            element = new CompositeStepEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171299))
            element = new StepMemberEntry(id, name, arguments, entities, false, ref count, alternate);
        else if (name == StringResources.GetString(923171282))
            element = new StepMemberEntry(id, name, arguments, entities, true, ref count, alternate);
        else if (name == StringResources.GetString(923171259))
            element = new BoundaryProvider(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171243))
            element = new IndexListEntry(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171228))
            element = new IndexedNode(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171212))
            element = new ReferenceNode(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171193))
            element = new SubModel(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171172))
            element = new FunctionCall(id, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171155))
            element = new ReportTable(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171136))
        {
            element = new LinkedEntity(id, name, arguments, entities, ref count, alternate);
            // Overwrites any earlier root, unlike the null-guarded branches further down.
            RootHandler = element;
        }
        else if (name == StringResources.GetString(923171096))
            element = new SectionRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171076))
            element = new LinkRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171056))
            element = new SectionReference(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171044))
            element = new StepParsedEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171018))
            element = new ParsedCurveElement(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170996))
            element = new PercentCell(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170972))
            element = new BeamElement(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170949))
            element = new HingedBeam(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170915))
        {
            element = new Attribute2(id, name, arguments, entities, ref count, alternate);
            RootHandler = element;
        }
        else if (name == StringResources.GetString(923170874))
            element = new TargetReference(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170848))
            element = new GroupEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170826))
            element = new LoopRef(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170798))
        {
            element = new ListReference(id, name, arguments, entities, ref count, alternate);
            // This kind only fills an empty root, so it never replaces a root set by an earlier
            // statement.
            if (RootHandler == null)
                RootHandler = element;
        }
        else if (name == StringResources.GetString(923170754))
            element = new CurveGroup(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170722))
            element = new ReferenceList2(id, name, arguments, entities, false, ref count, alternate);
        else if (name == StringResources.GetString(923170703))
            element = new ReferenceList2(id, name, arguments, entities, true, ref count, alternate);
        else if (name == StringResources.GetString(923170686))
            element = new PairedEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170646))
            element = new ReferenceLink2(id, name, arguments, entities, ref count, alternate);
        else if (arguments.Contains(targetKey))
        {
            // Any statement whose arguments contain targetKey stops the chain here, even if no
            // TargetObject is made. When the arguments also contain the second substring, element
            // stays null and the method returns false, so the statement falls through to metadata
            // and command handling. Later name checks, such as the one for PairedReference, never
            // see such statements.
            if (!arguments.Contains(StringResources.GetString(923170601)))
                element = new TargetObject(id, name, arguments, entities, ref count, alternate);
        }
        else if (name == StringResources.GetString(923170590))
            element = new PairedReference(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170556))
            element = new SingleEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170518))
            element = new Body2(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170487))
        {
            element = new ReferenceGroup(id, name, arguments, entities, ref count, alternate);
            if (RootHandler == null)
                RootHandler = element;
        }
        else if (name == StringResources.GetString(923170460))
            element = new PairReference(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170435))
            element = new IndexPairRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170398) || name == StringResources.GetString(923170341))
            element = new ReferenceResolver(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170306))
            element = new SingleLink(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170280))
            element = new EntityReferenceStep(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170229))
            element = new LinkedReferenceElement(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170188))
            element = new IndexedReference(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170167))
            element = new StepShapeElement(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170148))
            element = new ParseNode(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923171639))
            element = new IndexedSection(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170134))
            element = new ChildNodeGroup(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170114))
            element = new ItemGroup(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170092))
        {
            element = new ReferenceGroup2(id, name, arguments, entities, ref count, alternate);
            RootHandler = element;
        }
        else if (name == StringResources.GetString(923170033))
            element = new EntityReference(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923170003))
            element = new EntityLoop(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169977) || name == StringResources.GetString(923169949))
            element = new IndexedGroupRecord(id, name, arguments, entities, ref count, alternate);
        else if (arguments.Contains(curveKey))
            element = new CurveRecord(id, arguments, entities, ref count, alternate);
        else if (arguments.Contains(patchKey))
            element = new PatchData(id, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169928))
            element = new LazyReference(id, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169908))
            element = new ConnectedEntry(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169883))
            element = new ReportingLink(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169870))
            element = new LinkedSegmentItem(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169836))
            element = new PointLoad(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169802))
            element = new IndexedTermBinding(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169774))
            element = new ArrayCell(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169754))
            element = new ElementLink(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169736))
            element = new PairedLink(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169711))
            element = new ReferenceLink3(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169683) || name == StringResources.GetString(923169656))
            element = new ChildNode(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169635))
            element = new FaceBodyItem(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169578))
            element = new PointListLoader(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169555))
            element = new MeshEntity(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169531))
            element = new StepTessellation(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169507))
            element = new PlainRecord(id, name, arguments, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169483))
            element = new Constraint2(id, name, arguments, entities, ref count, alternate);

        // element is null when no branch matched or when the targetKey branch declined.
        if (element == null || name == null)
            return false;
        return true;
    }

    /// <summary>
    /// With an empty name, the whole line is parsed as a nested node structure and named by
    /// ResolveCommandName. Otherwise the statement's own name is used and the line is parsed as
    /// arguments. In both cases node.Index carries the statement id into ApplyCommand.
    /// </summary>
    private bool TryCreateCommand(int id, string name, string line, ref int count, ref bool alternate)
    {
        bool created = false;
        if (name == string.Empty)
        {
            CommandNode node = new CommandNode(StringResources.GetString(923169444));
            node.Index = id;
            // Parse takes alternate by reference, so it can change the flag for this statement and
            // later ones; the named branch below never changes it.
            node.Parse(line, ref alternate);
            ResolveCommandName(node);
            if (TryBuildCommand(node, ref count, alternate))
                created = true;
        }
        else
        {
            CommandNode node = new CommandNode(name);
            node.Index = id;
            node.ParseArguments(line);
            if (TryBuildCommand(node, ref count, alternate))
                created = true;
        }
        return created;
    }

    /// <summary>
    /// Gives an unnamed node one of two names. If any child name contains the string that, as an
    /// exact name, maps to DimensionTarget, the node gets the name mapped to ContainerNode;
    /// otherwise it gets the name mapped to CommandGroup. A node with no children therefore gets
    /// the CommandGroup name.
    /// </summary>
    private void ResolveCommandName(CommandNode node)
    {
        bool hasBinder = false;
        foreach (CommandNode child in node.Children)
        {
            if (child.Name.Contains(StringResources.GetString(923169429)))
            {
                hasBinder = true;
                break;
            }
        }
        if (hasBinder)
        {
            node.Name = StringResources.GetString(923169412);
            return;
        }
        node.Name = StringResources.GetString(923169400);
    }

    /// <summary>
    /// Returns false with no side effects when CreateElement does not know the node's name;
    /// otherwise ApplyCommand runs on the new element.
    /// </summary>
    private bool TryBuildCommand(CommandNode node, ref int count, bool alternate)
    {
        Element2 element = CreateElement(node, ref count, alternate);
        if (element == null)
            return false;
        ApplyCommand(node, element, ref count, alternate);
        return true;
    }

    /// <summary>
    /// Assigns the statement id, then acts on the name. The CommandGroup and ContainerNode names
    /// link child elements, and the Layer2 and EntityGroup names record the element in
    /// layerElements or outputHandlers. Any other name only gets the id.
    /// </summary>
    private void ApplyCommand(CommandNode node, Element2 element, ref int count, bool alternate)
    {
        element.Id = node.Index;
        string name = node.Name;
        if (name == StringResources.GetString(923169400))
            LinkChildren(node, element, ref count, alternate);
        else if (name == StringResources.GetString(923169412))
            LinkAllChildren(node, element, ref count, alternate);
        else if (name == StringResources.GetString(923169371))
            layerElements.Add(element);
        else if (name == StringResources.GetString(923169309))
            outputHandlers.Add(element);
    }

    /// <summary>
    /// Builds an element for each direct child only; grandchildren are not visited by this method.
    /// Children whose names CreateElement does not know are skipped.
    /// </summary>
    private void LinkAllChildren(CommandNode node, Element2 element, ref int count, bool alternate)
    {
        foreach (CommandNode child in node.Children)
        {
            Element2 childElement = CreateElement(child, ref count, alternate);
            if (childElement != null)
            {
                childElement.Refresh(child);
                // The id is set after Refresh, so each linked child ends up with the parent
                // statement's id rather than its own.
                childElement.Id = node.Index;
                element.Link(childElement);
            }
        }
    }

    /// <summary>
    /// Same as LinkAllChildren, except that children carrying the CommandGroup name itself are
    /// neither built nor linked.
    /// </summary>
    private void LinkChildren(CommandNode node, Element2 element, ref int count, bool alternate)
    {
        foreach (CommandNode child in node.Children)
        {
            if (child.Name != StringResources.GetString(923169400))
            {
                Element2 childElement = CreateElement(child, ref count, alternate);
                if (childElement != null)
                {
                    childElement.Refresh(child);
                    childElement.Id = node.Index;
                    element.Link(childElement);
                }
            }
        }
    }

    /// <summary>
    /// Maps an exact node name to an element type, passing the shared entities dictionary to each
    /// constructor. Returns null for any name not listed, and callers treat null as not handled.
    /// </summary>
    private Element2 CreateElement(CommandNode node, ref int count, bool alternate)
    {
        string name = node.Name;
        Element2 element = null;
        if (name == StringResources.GetString(923169412))
            element = new ContainerNode(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169273))
            element = new NamedEntry(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169429))
            element = new DimensionTarget(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169255))
            element = new NamedRecordEntry(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169241))
            element = new ReferenceLink(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169199))
            element = new CommandElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169164))
            element = new SourceNode(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169128))
            element = new ReferencedSection(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169097))
            element = new SelectionElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169069))
            element = new BindingElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169041))
            element = new BoundHandler(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169018))
            element = new ModuleHandleBinding(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168982))
            element = new HandleElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169400))
            element = new CommandGroup(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168959))
            element = new OptionElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169371))
            element = new Layer2(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168920))
            element = new CoordinateElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168903))
            element = new ConnectorElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168885))
            element = new ListElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168867))
            element = new ArrayNode(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168831))
            element = new ReferenceEntry(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168802))
            element = new ReferenceNode2(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168780))
            element = new RangeElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168750))
            element = new PropertyElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168725))
            element = new FlagElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168699))
            element = new UnitElement(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168663))
            element = new ShapeSelector(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923168645))
            element = new CellContext(node, entities, ref count, alternate);
        else if (name == StringResources.GetString(923169309))
            element = new EntityGroup(node, entities, ref count, alternate);
        return element;
    }

    /// <summary>
    /// Splits at the first '('. The trimmed text before it becomes the name, and the trimmed text
    /// after it becomes the arguments. If the arguments contain ')', characters are removed from
    /// the end up to and including the last ')', so inner parentheses stay intact. Example: "P
    /// (1,(2)) x" gives name "P" and arguments "1,(2)". Without a ')' the arguments keep everything
    /// after '('; without a '(' both outputs are left unchanged.
    /// </summary>
    private void SplitNameAndArguments(string line, ref string name, ref string arguments)
    {
        int open = line.IndexOf('(');
        if (open > -1)
        {
            name = line.Substring(0, open);
            name = name.Trim();
            arguments = line.Substring(open + 1);
            arguments = arguments.Trim();
            if (arguments.IndexOf(')') > -1)
            {
                while (arguments.Length > 0)
                {
                    if (arguments[arguments.Length - 1] == ')')
                    {
                        arguments = arguments.Remove(arguments.Length - 1, 1);
                        return;
                    }
                    arguments = arguments.Remove(arguments.Length - 1, 1);
                }
            }
        }
    }

    /// <summary>
    /// Accepts text that starts with '#', then a number, then '='. On success, id holds the number
    /// and line becomes the text after '='; for example, "#12 = P(1)" gives id 12 and line " P(1)".
    /// On any failure, including a number too large for int, line is left unchanged and id is 0.
    /// </summary>
    private bool TryParseId(ref string line, out int id)
    {
        id = 0;
        string rest = line;
        bool parsed = false;
        if (rest.Length > 0 && rest[0] == '#')
        {
            rest = rest.Remove(0, 1);
            int equals = rest.IndexOf('=');
            if (equals > -1)
            {
                string number = rest.Substring(0, equals).Trim();
                rest = rest.Remove(0, equals + 1);
                if (int.TryParse(number, out id))
                {
                    line = rest;
                    parsed = true;
                }
            }
        }
        return parsed;
    }

    /// <summary>
    /// Joins trimmed lines starting at index, with no separator, until a line or the joined text
    /// ends in ';', then drops that final ';'. Example: the lines "A(1," and "2);" give "A(1,2)"
    /// and advance index by two. If no ';' is found, the rest of the input becomes one statement.
    /// </summary>
    private string ReadStatement(StringCollection lines, ref int index)
    {
        string statement = string.Empty;
        while (index < lines.Count)
        {
            string line = lines[index].Trim();
            int lineEnd = line.LastIndexOf(';');
            if (lineEnd > 0 && lineEnd == line.Length - 1)
            {
                line = line.Remove(lineEnd);
                statement += line;
                break;
            }
            statement += line;
            int statementEnd = statement.LastIndexOf(';');
            if (statementEnd > 0 && statementEnd == statement.Length - 1)
            {
                statement = statement.Remove(statementEnd);
                break;
            }
            // index advances here only when the statement continues. The break paths leave index
            // on the terminating line for the increment after the loop.
            index = index + 1;
        }
        // Removes every delimited comment, assuming two-character delimiters. If an end marker is
        // missing after a start marker, the remaining text is left as it is.
        int commentStart = statement.IndexOf(StringResources.GetString(923168615));
        int commentEnd;
        while (commentStart != -1)
        {
            commentEnd = statement.IndexOf(StringResources.GetString(923168606), commentStart + StringResources.GetString(923168615).Length);
            if (commentEnd == -1)
                break;
            // The removal length runs two characters past commentEnd. Searching again from the
            // start removes several comments in turn, including ones that spanned lines joined
            // above.
            statement = statement.Remove(commentStart, commentEnd - commentStart + 2);
            commentStart = statement.IndexOf(StringResources.GetString(923168615));
        }
        index = index + 1;
        return statement;
    }

    /// <summary>
    /// A data statement is processed only when it carries a #id that TryParseId can read; otherwise
    /// it is skipped. Progress is reported after each statement using the index of the next line,
    /// and a false answer aborts with false and leaves result unchanged. Returns true only if the
    /// dictionary ends up non-empty.
    /// </summary>
    internal bool Load(StringCollection lines, StepModelLoader loader, ref Dictionary<int, Element2> result, ref int count, ref bool alternate)
    {
        entities = new Dictionary<int, Element2>();
        if (lines == null)
            return false;
        bool inData = false;
        int index = 0;
        while (index < lines.Count)
        {
            string statement = ReadStatement(lines, ref index);
            if (inData)
            {
                int id;
                if (TryParseId(ref statement, out id))
                    ProcessLine(id, statement, ref count, ref alternate, loader.Log);
                // Turning inData off here means statements after the end marker are ignored until
                // another start marker appears, so several data sections can be read in one pass.
                if (statement == StringResources.GetString(923168597))
                    inData = false;
            }
            // This check comes after the inData block, so the start-marker statement itself is
            // never passed to ProcessLine.
            if (statement == StringResources.GetString(923168584))
                inData = true;
            if (!loader.ReportProgress(index, lines.Count))
                return false;
        }
        // Reports completion as 100 of 100 whatever lines.Count is; the return value of this call
        // is ignored.
        loader.ReportProgress(100, 100);
        result = entities;
        if (result.Count > 0)
            return true;
        return false;
    }

    /// <summary>
    /// Returns the live list, not a copy. Load never clears it, so entries accumulate across Load
    /// calls.
    /// </summary>
    internal List<Element2> GetOutputHandlers()
    {
        return outputHandlers;
    }

    /// <summary>
    /// Returns the live metadata list, which Load never clears either.
    /// </summary>
    internal List<MetadataEntry> GetParsedRules()
    {
        return metadata;
    }

    /// <summary>
    /// Does nothing when alternate is false, so a loader that has once seen true keeps the
    /// alternate keys for every later statement, including ones in later Load calls.
    /// </summary>
    private void UseAlternateKeys(bool alternate)
    {
        if (alternate)
        {
            curveKey = StringResources.GetString(923168573);
            patchKey = StringResources.GetString(923168560);
            targetKey = StringResources.GetString(923168547);
        }
    }
}
