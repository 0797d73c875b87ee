/*
 * Parses a statement-based exchange text into a hashtable of entity nodes keyed for later
 * resolution. Parse joins physical lines into semicolon-terminated statements and collects the
 * statements before a start marker as header lines. Between the start and end markers it takes
 * statements of the form "#id=TYPE(args)" and routes each one through ProcessEntry. That method
 * tries three things in order: a typed entity node built from the shared entities table, then an
 * Issue for a fixed set of types, then a CallNode that is turned into a reference node and linked
 * into references, results or a parent node. After the loop, RootItem.Resolve is run over the
 * table. Several entity types also set PrimaryItem as they are parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

internal sealed class ExchangeFileReader
{
	/// <summary>
	/// This list holds the statements seen before the data section. When the start marker is
	/// reached, that marker statement is the final entry.
	/// </summary>
	private List<string> headerLines;
	private Hashtable entities;
	private List<Issue> issues;
	/// <summary>
	/// This is set by certain entity types during TryCreateEntity. Some of those types overwrite it
	/// every time, while others set it only if it is still null, so which node ends up here depends
	/// on the order of entries.
	/// </summary>
	internal CachedNode PrimaryItem;
	private List<CachedNode> references;
	private List<CachedNode> results;
	internal bool IsActive;
	/// <summary>
	/// This holds the id of the entry being processed, and LineIndex holds the reader's position in
	/// the line list, so both can be observed while parsing runs.
	/// </summary>
	internal int CurrentIndex;
	internal int LineIndex;
	/// <summary>
	/// These three markers are matched against argument text in TryCreateEntity, and UpdateMarkers
	/// may swap them for other strings.
	/// </summary>
	private string curveMarker = StringTable.Get(-908872074);
	private string qwordMarker = StringTable.Get(-908872094);
	private string blockMarker = StringTable.Get(-908872120);

	public ExchangeFileReader()
	{
		IsActive = true;
		headerLines = new List<string>();
		issues = new List<Issue>();
		references = new List<CachedNode>();
		results = new List<CachedNode>();
	}

	/// <summary>
	/// The type is upper-cased and mapped before matching, so the comparisons below are made
	/// against the mapped name. An entry that matches neither an entity type nor an issue type
	/// falls through to call parsing.
	/// </summary>
	private void ProcessEntry(int id, string line)
	{
		string type = string.Empty;
		string args = string.Empty;
		SplitLine(line, ref type, ref args);
		type = type.ToUpper();
		ArgumentText.MapTypeName(ref type);

		if (!TryCreateEntity(id, type, args, entities) && !TryAddIssue(id, type, line))
			TryCreateCall(id, type, line);
	}

	/// <summary>
	/// Only ten specific type names yield an Issue. For these, the whole line is parsed as the call
	/// arguments, not just the split args.
	/// </summary>
	private bool TryAddIssue(int id, string type, string line)
	{
		Issue issue = null;

		if (type == StringTable.Get(-908872022) || type == StringTable.Get(-908872041) || type == StringTable.Get(-908872060) ||
			type == StringTable.Get(-908871945) || type == StringTable.Get(-908871965) || type == StringTable.Get(-908871991) ||
			type == StringTable.Get(-908872412) || type == StringTable.Get(-908872448) || type == StringTable.Get(-908872340) ||
			type == StringTable.Get(-908872380))
		{
			CallNode call = new CallNode(type);
			call.ParseArguments(line);
			issue = new Issue(call);
		}

		if (issue == null)
			return false;

		issues.Add(issue);
		return true;
	}

	/// <summary>
	/// The branch order matters. The blockMarker, curveMarker and qwordMarker tests check the
	/// argument text rather than the type, so any type tested after one of them is never reached
	/// when its args contain that marker. If the args contain the block marker together with the
	/// second string, no node is built, and the method returns false so the entry moves on to
	/// TryAddIssue. The method returns true as soon as any branch constructs a node.
	/// </summary>
	private bool TryCreateEntity(int id, string type, string args, Hashtable items)
	{
		// The marker strings are refreshed before every match. Once the thread flag has switched
		// them, nothing here switches them back.
		UpdateMarkers();

		CachedNode node = null;

		if (type == StringTable.Get(-908872289))
			node = new CoordinateSet(id, type, args, items);
		else if (type == StringTable.Get(-908872315))
			node = new Offset3(id, type, args, items);
		else if (type == StringTable.Get(-908872203))
			node = new PlacementNode(id, type, args, items);
		else if (type == StringTable.Get(-908872214))
			node = new ProfileModel(id, type, args, items);
		else if (type == StringTable.Get(-908872227))
			node = new MatrixRecord(id, type, args, items);
		else if (type == StringTable.Get(-908872250))
			node = new TransformPairRecord(id, type, args, items);
		else if (type == StringTable.Get(-908872657))
			node = new VectorPairReport(id, type, args, items);
		else if (type == StringTable.Get(-908872683))
			node = new ByteNode(id, type, args, items);
		else if (type == StringTable.Get(-908872694))
			node = new ShortNode(id, type, args, items);
		else if (type == StringTable.Get(-908872584))
			node = new LongNode(id, type, args, items);
		else if (type == StringTable.Get(-908872593))
			node = new ProfilePlacement(id, type, args, items);
		else if (type == StringTable.Get(-908872609))
			node = new IntegerNode(id, type, args, items);
		else if (type == StringTable.Get(-908872513))
			node = new CharNode(id, type, args, items);
		else if (type == StringTable.Get(-908872551))
			node = new WireNode(id, type, args, items);
		else if (type == StringTable.Get(-908872566))
			node = new DirectionNode(id, type, args, items);
		else if (type == StringTable.Get(-908872459))
			node = new SectionTarget(id, type, args, items);
		else if (type == StringTable.Get(-908872479))
			node = new SurfaceNode(id, type, args, items, false);
		else if (type == StringTable.Get(-908872494))
			node = new SurfaceNode(id, type, args, items, true);
		else if (type == StringTable.Get(-908883143))
			node = new PointNode(id, type, args, items);
		else if (type == StringTable.Get(-908883159))
			node = new ItemSet(id, type, args, items);
		else if (type == StringTable.Get(-908883176))
			node = new ChildCollection(id, type, args, items);
		else if (type == StringTable.Get(-908883192))
			node = new BranchEntry(id, type, args, items);
		else if (type == StringTable.Get(-908883077))
			node = new SampleProbe(id, type, args, items);
		else if (type == StringTable.Get(-908883104))
			node = new CallExpression(id, args, items);
		else if (type == StringTable.Get(-908883119))
			node = new LoopItem(id, type, args, items);
		else if (type == StringTable.Get(-908883012))
		{
			node = new RootRecord(id, type, args, items);
			PrimaryItem = node;
		}
		else if (type == StringTable.Get(-908883052))
			node = new HierarchyNode(id, type, args, items);
		else if (type == StringTable.Get(-908883072))
			node = new SectionEntry(id, type, args, items);
		else if (type == StringTable.Get(-908882964))
			node = new TransformRecord(id, type, args, items);
		else if (type == StringTable.Get(-908882976))
			node = new ScaleRecord(id, type, args, items);
		else if (type == StringTable.Get(-908882998))
			node = new CountNode(id, type, args, items);
		else if (type == StringTable.Get(-908883408))
			node = new ScriptedAsset(id, type, args, items);
		else if (type == StringTable.Get(-908883432))
			node = new KeyedNode(id, type, args, items);
		else if (type == StringTable.Get(-908883449))
			node = new MeasurementRecord(id, type, args, items);
		else if (type == StringTable.Get(-908883359))
		{
			node = new Marker2(id, type, args, items);
			PrimaryItem = node;
		}
		else if (type == StringTable.Get(-908883270))
			node = new ParsedEntry2(id, type, args, items);
		else if (type == StringTable.Get(-908883300))
			node = new Material3(id, type, args, items);
		else if (type == StringTable.Get(-908883318))
			node = new ShapeNode(id, type, args, items);
		else if (type == StringTable.Get(-908883218))
		{
			node = new DataNode(id, type, args, items);
			if (PrimaryItem == null)
				PrimaryItem = node;
		}
		else if (type == StringTable.Get(-908883262))
			node = new Header(id, type, args, items);
		else if (type == StringTable.Get(-908883678))
			node = new CurveNode(id, type, args, items, false);
		else if (type == StringTable.Get(-908883699))
			node = new CurveNode(id, type, args, items, true);
		else if (type == StringTable.Get(-908883586))
			node = new XrefSectionState(id, type, args, items);
		else if (type == StringTable.Get(-908883626))
			node = new LayerNode(id, type, args, items);
		else if (args.Contains(blockMarker))
		{
			if (!args.Contains(StringTable.Get(-908883541)))
				node = new ParsedBlockNode(id, type, args, items);
		}
		else if (type == StringTable.Get(-908883554))
			node = new BlockNode(id, type, args, items);
		else if (type == StringTable.Get(-908883464))
			node = new TableBlock(id, type, args, items);
		else if (type == StringTable.Get(-908883498))
			node = new Footer(id, type, args, items);
		else if (type == StringTable.Get(-908883915))
		{
			node = new CompoundRecord(id, type, args, items);
			if (PrimaryItem == null)
				PrimaryItem = node;
		}
		else if (type == StringTable.Get(-908883944))
			node = new WeightNode(id, type, args, items);
		else if (type == StringTable.Get(-908883967))
			node = new ColorNode(id, type, args, items);
		else if (type == StringTable.Get(-908883874) || type == StringTable.Get(-908883801))
			node = new VertexNode(id, type, args, items);
		else if (type == StringTable.Get(-908883838))
			node = new AttributeNode(id, type, args, items);
		else if (type == StringTable.Get(-908883740))
			node = new AnchorNode(id, type, args, items);
		else if (type == StringTable.Get(-908882121))
			node = new IndexedNodeReference(id, type, args, items);
		else if (type == StringTable.Get(-908882168))
			node = new TextNode(id, type, args, items);
		else if (type == StringTable.Get(-908882059))
			node = new IdentityNode(id, type, args, items);
		else if (type == StringTable.Get(-908882080))
			node = new ValueNode(id, type, args, items);
		else if (type == StringTable.Get(-908872267))
			node = new Camera2(id, type, args, items);
		else if (type == StringTable.Get(-908882090))
			node = new NestedGroup(id, type, args, items);
		else if (type == StringTable.Get(-908882110))
			node = new ConstraintGroup(id, type, args, items);
		else if (type == StringTable.Get(-908882008))
		{
			node = new CompositeNode(id, type, args, items);
			PrimaryItem = node;
		}
		else if (type == StringTable.Get(-908881933))
			node = new Member(id, type, args, items);
		else if (type == StringTable.Get(-908881967))
			node = new BoolNode(id, type, args, items);
		else if (type == StringTable.Get(-908882373))
			node = new GroupedIndexRecord(id, type, args, items);
		else if (type == StringTable.Get(-908882401))
			node = new GroupedIndexRecord(id, type, args, items);
		else if (args.Contains(curveMarker))
			node = new NurbsCurve2(id, args, items);
		else if (args.Contains(qwordMarker))
			node = new QWordNode(id, args, items);
		else if (type == StringTable.Get(-908882428))
			node = new ExtentNode(id, args, items);
		else if (type == StringTable.Get(-908882320))
			node = new ChainResolver(id, type, args, items);
		else if (type == StringTable.Get(-908882343))
			node = new ParsedEntry(id, type, args, items);
		else if (type == StringTable.Get(-908882354))
			node = new SlotEntry(id, type, args, items);
		else if (type == StringTable.Get(-908882264))
			node = new NumberedNode(id, type, args, items);
		else if (type == StringTable.Get(-908882294))
			node = new RankedNode(id, type, args, items);
		else if (type == StringTable.Get(-908882194))
			node = new DimensionConstraint(id, type, args, items);
		else if (type == StringTable.Get(-908882214))
			node = new Light(id, type, args, items);
		else if (type == StringTable.Get(-908882236))
			node = new DefinitionNode(id, type, args, items);
		else if (type == StringTable.Get(-908882643))
			node = new LabeledPoint(id, type, args, items);
		else if (type == StringTable.Get(-908882671))
			node = new Component(id, type, args, items);
		else if (type == StringTable.Get(-908882572))
			node = new Component(id, type, args, items);
		else if (type == StringTable.Get(-908882591))
			node = new StyleNode(id, type, args, items);

		if (node == null)
			return false;

		return true;
	}

	/// <summary>
	/// An empty type means no text came before '(', or the line had no '(' at all. In that case the
	/// whole line is parsed as an anonymous call and named by ClassifyAnonymous, while a named type
	/// parses only its arguments.
	/// </summary>
	private bool TryCreateCall(int id, string type, string line)
	{
		bool created = false;

		if (type == string.Empty)
		{
			CallNode call = new CallNode(StringTable.Get(-908882518));
			call.index = id;
			call.Parse(line);
			ClassifyAnonymous(call);

			if (TryAttach(call))
				created = true;
		}
		else
		{
			CallNode call = new CallNode(type);
			call.index = id;
			call.ParseArguments(line);

			if (TryAttach(call))
				created = true;
		}

		return created;
	}

	/// <summary>
	/// If any child's name contains the binding string, the call takes the name that CreateNode
	/// maps to ResolverBase and that Attach links with AttachAll. Otherwise it takes the group
	/// name, which maps to GroupNode and AttachNested.
	/// </summary>
	private void ClassifyAnonymous(CallNode call)
	{
		bool hasBinding = false;

		foreach (CallNode child in call.children)
		{
			if (child.name.Contains(StringTable.Get(-908882535)))
			{
				hasBinding = true;
				break;
			}
		}

		if (hasBinding)
		{
			call.name = StringTable.Get(-908882550);
			return;
		}

		call.name = StringTable.Get(-908882434);
	}

	/// <summary>
	/// This returns false when CreateNode knows no node type for the call's name.
	/// </summary>
	private bool TryAttach(CallNode call)
	{
		CachedNode node = CreateNode(call);

		if (node == null)
			return false;

		Attach(call, node);
		return true;
	}

	/// <summary>
	/// Only four names are linked anywhere. A node created for any other name keeps its Id but is
	/// not stored in a list or parent.
	/// </summary>
	private void Attach(CallNode call, CachedNode node)
	{
		node.Id = call.index;

		string name = call.name;

		if (name == StringTable.Get(-908882434))
			AttachNested(call, node);
		else if (name == StringTable.Get(-908882550))
			AttachAll(call, node);
		else if (name == StringTable.Get(-908882461))
			references.Add(node);
		else if (name == StringTable.Get(-908882911))
			results.Add(node);
	}

	/// <summary>
	/// Each child node that can be built is bound to its CallNode and given the parent call's index
	/// as its Id before it is linked.
	/// </summary>
	private void AttachAll(CallNode call, CachedNode node)
	{
		foreach (CallNode child in call.children)
		{
			CachedNode childNode = CreateNode(child);

			if (childNode != null)
			{
				childNode.Bind(child);
				childNode.Id = call.index;
				node.OnLinked(childNode);
			}
		}
	}

	/// <summary>
	/// This works like AttachAll, except that children that are themselves group calls are skipped
	/// rather than linked.
	/// </summary>
	private void AttachNested(CallNode call, CachedNode node)
	{
		foreach (CallNode child in call.children)
		{
			if (child.name != StringTable.Get(-908882434))
			{
				CachedNode childNode = CreateNode(child);

				if (childNode != null)
				{
					childNode.Bind(child);
					childNode.Id = call.index;
					node.OnLinked(childNode);
				}
			}
		}
	}

	/// <summary>
	/// This maps a call name to its reference node type and returns null for an unknown name. Every
	/// node gets the shared entities table.
	/// </summary>
	private CachedNode CreateNode(CallNode call)
	{
		string name = call.name;
		CachedNode node = null;

		if (name == StringTable.Get(-908882550))
			node = new ResolverBase(call, entities);
		else if (name == StringTable.Get(-908882819))
			node = new ArrayReference(call, entities);
		else if (name == StringTable.Get(-908882535))
			node = new StoreBinding(call, entities);
		else if (name == StringTable.Get(-908882833))
			node = new DataReference(call, entities);
		else if (name == StringTable.Get(-908882851))
			node = new ObjectReference(call, entities);
		else if (name == StringTable.Get(-908882761))
			node = new ValueReference(call, entities);
		else if (name == StringTable.Get(-908882798))
			node = new TextReference(call, entities);
		else if (name == StringTable.Get(-908882706))
			node = new IndexReference(call, entities);
		else if (name == StringTable.Get(-908882739))
			node = new NumberReference(call, entities);
		else if (name == StringTable.Get(-908885199))
			node = new Store(call, entities);
		else if (name == StringTable.Get(-908885227))
			node = new NameReference(call, entities);
		else if (name == StringTable.Get(-908885124))
			node = new BoolReference(call, entities);
		else if (name == StringTable.Get(-908885160))
			node = new ByteReference(call, entities);
		else if (name == StringTable.Get(-908882434))
			node = new GroupNode(call, entities);
		else if (name == StringTable.Get(-908885177))
			node = new EnumReference(call, entities);
		else if (name == StringTable.Get(-908882461))
			node = new NodeListReference(call, entities);
		else if (name == StringTable.Get(-908885090))
			node = new BlockReference(call, entities);
		else if (name == StringTable.Get(-908885105))
			node = new FloatReference(call, entities);
		else if (name == StringTable.Get(-908884999))
			node = new TypeReference(call, entities);
		else if (name == StringTable.Get(-908885013))
			node = new SettingRow(call, entities);
		else if (name == StringTable.Get(-908885049))
			node = new TimeReference(call, entities);
		else if (name == StringTable.Get(-908885468))
			node = new ChildReference(call, entities);
		else if (name == StringTable.Get(-908885486))
			node = new WordReference(call, entities);
		else if (name == StringTable.Get(-908885392))
			node = new Reference(call, entities);
		else if (name == StringTable.Get(-908885415))
			node = new NamedReferenceNode(call, entities);
		else if (name == StringTable.Get(-908885437))
			node = new IntReference(call, entities);
		else if (name == StringTable.Get(-908885345))
			node = new ItemReference(call, entities);
		else if (name == StringTable.Get(-908885367))
			node = new SymbolReference(call, entities);
		else if (name == StringTable.Get(-908882911))
			node = new Entity2(call, entities);

		return node;
	}

	/// <summary>
	/// The type is the trimmed text before the first '(', and the args are the trimmed text after
	/// it, with everything from the last ')' onward cut off. For example, "FOO ( 1, (2) ) x" gives
	/// type "FOO" and args "1, (2) ". If there is no '(', both ref values stay as passed in. If
	/// there is no ')', the args keep their whole tail.
	/// </summary>
	private void SplitLine(string line, ref string type, ref string args)
	{
		int open = line.IndexOf('(');

		if (open > -1)
		{
			type = line.Substring(0, open);
			type = type.Trim();
			args = line.Substring(open + 1);
			args = args.Trim();

			if (args.IndexOf(')') > -1)
			{
				while (args.Length > 0)
				{
					if (args[args.Length - 1] == ')')
					{
						args = args.Remove(args.Length - 1, 1);
						return;
					}

					args = args.Remove(args.Length - 1, 1);
				}
			}
		}
	}

	/// <summary>
	/// For example, "#12 = FOO(1)" sets id to 12 and line to " FOO(1)". On any failure, id is left
	/// at 0 and line is left untouched.
	/// </summary>
	private bool TryReadId(ref string line, ref int id)
	{
		id = 0;
		string rest = line;
		bool found = false;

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
					found = true;
				}
			}
		}

		return found;
	}

	/// <summary>
	/// Trimmed lines are concatenated without separators until one of them, or the joined text,
	/// ends in ';', and that ';' is then dropped. The second check catches a line that is just ";",
	/// which the first skips because its ';' sits at position 0. For example, "ABC" followed by ";"
	/// gives "ABC". On return, index points one past the last line consumed. If no ';' is found,
	/// the rest of the input becomes one statement.
	/// </summary>
	private string ReadStatement(StringCollection lines, ref int index)
	{
		string statement = string.Empty;
		string line;
		int start, lineEnd, statementEnd;

		while (index < lines.Count)
		{
			line = lines[index].Trim();
			lineEnd = line.LastIndexOf(';');

			if (lineEnd > 0 && lineEnd == line.Length - 1)
			{
				line = line.Remove(lineEnd);
				statement += line;
				break;
			}

			statement += line;
			statementEnd = statement.LastIndexOf(';');

			if (statementEnd > 0 && statementEnd == statement.Length - 1)
			{
				statement = statement.Remove(statementEnd);
				break;
			}

			index = index + 1;
		}

		// This repeatedly removes the span that runs from the first marker through two characters
		// past where the second marker begins, until the first marker no longer occurs.
		start = statement.IndexOf(StringTable.Get(-908979089));
		int end = statement.IndexOf(StringTable.Get(-908979104));

		while (start != -1)
		{
			statement = statement.Remove(start, end - start + 2);
			start = statement.IndexOf(StringTable.Get(-908979089));
			end = statement.IndexOf(StringTable.Get(-908979104));
		}

		index = index + 1;
		return statement;
	}

	/// <summary>
	/// The entities table is replaced before the null check, so a null input returns false and
	/// leaves an empty table behind. If progress reporting returns false, the method returns false
	/// without setting result.
	/// </summary>
	internal bool Parse(StringCollection lines, ListDeduplicator progress, ref Hashtable result)
	{
		entities = new Hashtable();

		if (lines == null)
			return false;

		int index;
		string statement;
		bool inData;
		bool inHeader = true;

		inData = false;
		index = 0;
		int id = -1;

		while (index < lines.Count)
		{
			// LineIndex holds the statement's first line here and the next unread line after the
			// read.
			LineIndex = index;
			statement = ReadStatement(lines, ref index);
			LineIndex = index;

			if (inData)
			{
				// In the data section, statements without a valid "#id=" prefix are skipped,
				// though they are still compared against the end marker.
				if (TryReadId(ref statement, ref id))
				{
					CurrentIndex = id;
					ProcessEntry(id, statement);
				}

				if (statement == StringTable.Get(-908885265))
					inData = false;
			}
			else if (inHeader)
			{
				// The start marker statement itself is added here, because this branch runs before
				// the check that switches modes.
				headerLines.Add(statement);
			}

			if (statement == StringTable.Get(-908885284))
			{
				inData = true;
				inHeader = false;
			}

			if (!progress.ReportProgress(index, lines.Count))
				return false;
		}

		progress.ReportProgress(100, 100);
		// References between entities are resolved only after every statement has been read. The
		// method reports success only if at least one entity was stored.
		RootItem.Resolve(entities);

		result = entities;

		if (result.Count > 0)
			return true;

		return false;
	}

	/// <summary>
	/// This removes up to two trailing header statements, one of which is the start marker, from
	/// the stored list itself and returns it, so each further call drops two more.
	/// </summary>
	internal List<string> TakeLines()
	{
		if (headerLines.Count > 0)
			headerLines.RemoveAt(headerLines.Count - 1);

		if (headerLines.Count > 0)
			headerLines.RemoveAt(headerLines.Count - 1);

		return headerLines;
	}

	internal List<CachedNode> GetResults()
	{
		return results;
	}

	internal List<Issue> GetIssues()
	{
		return issues;
	}

	private void UpdateMarkers()
	{
		if (ArgumentText.GetThreadFlag())
		{
			curveMarker = StringTable.Get(-908885289);
			qwordMarker = StringTable.Get(-908885308);
			blockMarker = StringTable.Get(-908885703);
		}
	}
}
