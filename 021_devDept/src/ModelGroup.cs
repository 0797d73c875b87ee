using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using devDept.Geometry;

#region Model

/// <summary>
/// Represents a group of model items read from an exchange file.
/// </summary>
internal sealed class ModelGroup : Element2
{
	/// <summary>
	/// Tree depth of the group.
	/// </summary>
	public int Depth;

	/// <summary>
	/// Parts.
	/// </summary>
	internal List<AnalysisModel> Parts;

	/// <summary>
	/// Views.
	/// </summary>
	internal List<GeometryRecord> Views;

	/// <summary>
	/// Child groups.
	/// </summary>
	internal List<ModelGroup> Children;

	/// <summary>
	/// Shapes.
	/// </summary>
	internal List<ReportWriter4> Shapes;

	/// <summary>
	/// Loops.
	/// </summary>
	internal List<BoundaryEntry> Loops;

	/// <summary>
	/// Entities.
	/// </summary>
	public List<EntityGroup> Entities;

	/// <summary>
	/// Text formatter.
	/// </summary>
	internal ValueTextHelper Formatter;

	/// <summary>
	/// Reflects the Length Units of the model.
	/// </summary>
	public linearUnitsType LinearUnits;

	/// <summary>
	/// Reflects the AngularUnits of the model.
	/// </summary>
	internal angularUnitsType AngularUnits;

	/// <summary>
	/// Counter used to make the group name unique.
	/// </summary>
	private int nameCounter;

	/// <summary>
	/// Owner frame.
	/// </summary>
	public CoordinateFrame Owner;

	private bool isHidden;

	private string name;

	/// <summary>
	/// Constructor.
	/// </summary>
	public ModelGroup()
	{
		Parts = new List<AnalysisModel>();
		Views = new List<GeometryRecord>();
		Children = new List<ModelGroup>();
		Shapes = new List<ReportWriter4>();
		Entities = new List<EntityGroup>();
		Loops = new List<BoundaryEntry>();

		// All -1 marks an origin that has not been set. CopyOrigin overwrites it only from sources
		// whose lqd flag is set.
		lqb = new[] { -1.0, -1.0, -1.0 };
		SetIsHidden(false);

		LinearUnits = linearUnitsType.Meters;
		AngularUnits = angularUnitsType.Radians;
	}

	/// <summary>
	/// Gets the list of parts associated to the group.
	/// </summary>
	/// <returns>List of parts associated to the group.</returns>
	public List<AnalysisModel> GetParts()
	{
		return Parts;
	}

	/// <summary>
	/// Gets the list of entities associated to the group.
	/// </summary>
	/// <returns>List of entities associated to the group.</returns>
	public List<EntityGroup> GetEntities()
	{
		return Entities;
	}

	/// <summary>
	/// Determines whether the group is hidden.
	/// </summary>
	/// <returns>True or false indicating whether the group is hidden.</returns>
	public bool GetIsHidden()
	{
		return isHidden;
	}

	/// <summary>
	/// Sets if the group is hidden.
	/// </summary>
	/// <param name="newValue">Indicates whether the group is hidden or not</param>
	public void SetIsHidden(bool newValue)
	{
		isHidden = newValue;
	}

	/// <summary>
	/// Gets the list of Views associated to the group.
	/// </summary>
	/// <returns>List of Views associated to the group.</returns>
	public List<GeometryRecord> GetViews()
	{
		return Views;
	}

	/// <summary>
	/// Gets the list of child groups.
	/// </summary>
	/// <returns>List of child groups.</returns>
	public List<ModelGroup> GetChildren()
	{
		return Children;
	}

	/// <summary>
	/// Gets the list of shapes associated to the group.
	/// </summary>
	/// <returns>List of shapes associated to the group.</returns>
	public List<ReportWriter4> GetShapes()
	{
		return Shapes;
	}

	/// <summary>
	/// Gets the list of loops associated to the group.
	/// </summary>
	/// <returns>List of loops associated to the group.</returns>
	public List<BoundaryEntry> GetLoops()
	{
		return Loops;
	}

	/// <summary>
	/// Gets the group name.
	/// </summary>
	/// <returns>Group name.</returns>
	public string GetName()
	{
		return name;
	}

	/// <summary>
	/// Sets the group name.
	/// </summary>
	/// <param name="newValue">The group name.</param>
	public void SetName(string newValue)
	{
		name = newValue;
	}

	/// <summary>
	/// Builds the groups of all the elements contained in the table.
	/// </summary>
	/// <param name="table">A hashtable containing the elements, indexed by id.</param>
	/// <param name="groups">List receiving the created groups.</param>
	/// <param name="linearUnits">Designated units of the model.</param>
	/// <param name="angularUnits">Angular units of the model.</param>
	/// <param name="usedNames">Already used group names.</param>
	/// <param name="namedGroups">A hashtable containing the groups, indexed by name.</param>
	internal static void ImportScene(Hashtable table, List<ModelGroup> groups, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups)
	{
		// Layers that an entry or line item refers to are dropped first, so the loop below never
		// also imports them as standalone layer groups.
		RemoveClosedLayers(table);

		ResolvedEntry entry;
		LayerGroup layer;
		foreach (int key in table.Keys)
		{
			Element2 element = table[key] as Element2;

			layer = element as LayerGroup;
			if (layer != null)
			{
				foreach (ValueParser line in layer.Lines)
					AddValueGroup(groups, 0, line.lpu, linearUnits, angularUnits, usedNames, namedGroups, line);

				foreach (ResolvedGroup text in layer.Texts)
					AddResolvedGroup(groups, linearUnits, angularUnits, usedNames, namedGroups, text);

				foreach (IndexedGroup surface in layer.Surfaces)
					AddIndexedGroup(groups, 0, surface.lpu, linearUnits, angularUnits, usedNames, namedGroups, surface);

				continue;
			}

			entry = element as ResolvedEntry;
			if (entry != null)
			{
				if (entry.secondaryTarget != null)
				{
					foreach (ValueParser line in entry.secondaryTarget.Lines)
						AddValueGroup(groups, 0, line.lpu, linearUnits, angularUnits, usedNames, namedGroups, line);

					foreach (IndexedGroup surface in entry.secondaryTarget.Surfaces)
						AddIndexedGroup(groups, 0, surface.lpu, linearUnits, angularUnits, usedNames, namedGroups, surface);

					foreach (ResolvedGroup text in entry.secondaryTarget.Texts)
						AddResolvedGroup(groups, linearUnits, angularUnits, usedNames, namedGroups, text);

					foreach (EntityGroup solid in entry.secondaryTarget.Solids)
					{
						ModelGroup group = new ModelGroup();
						Configure(group, 0, solid.lpu, linearUnits, angularUnits, usedNames, namedGroups, solid.lps);
						groups.Add(group);
						group.Entities.Add(solid);
					}
					continue;
				}

				if (entry.targetLink != null)
				{
					foreach (ValueParser frame in entry.targetLink.FrameList)
						AddValueGroup(groups, 0, frame.lpu, linearUnits, angularUnits, usedNames, namedGroups, frame);

					foreach (ResolvedGroup block in entry.targetLink.BlockList)
						AddResolvedGroup(groups, linearUnits, angularUnits, usedNames, namedGroups, block);

					continue;
				}

				if (entry.resultRef != null)
				{
					foreach (IndexedGroup leaf in entry.resultRef.leafNodes)
						AddIndexedGroup(groups, 0, leaf.lpu, linearUnits, angularUnits, usedNames, namedGroups, leaf);

					continue;
				}

				if (entry.marker != null && entry.marker.kbz != null)
				{
					EntityGroup marked = entry.marker.kbz;
					ModelGroup group = new ModelGroup();
					Configure(group, 0, marked.lpu, linearUnits, angularUnits, usedNames, namedGroups, marked.lps);
					groups.Add(group);
					group.Entities.Add(marked);
				}
			}
			else
			{
				GroupReference reference = element as GroupReference;
				if (reference != null)
					AddGroupReference(groups, 0, reference.lpu, linearUnits, angularUnits, usedNames, namedGroups, reference);
			}
		}
	}

	/// <summary>
	/// Removes from the table the layers referenced by entries and line items.
	/// </summary>
	/// <param name="table">A hashtable containing the elements, indexed by id.</param>
	private static void RemoveClosedLayers(Hashtable table)
	{
		List<ResolvedEntry> entries = new List<ResolvedEntry>();
		List<ParsedLineItem> items = new List<ParsedLineItem>();
		List<LayerGroup> layers = new List<LayerGroup>();

		foreach (DictionaryEntry pair in table)
		{
			ResolvedEntry entry = pair.Value as ResolvedEntry;
			if (entry != null)
			{
				entries.Add(entry);
			}
			else
			{
				ParsedLineItem item = pair.Value as ParsedLineItem;
				if (item != null)
				{
					items.Add(item);
				}
				else
				{
					LayerGroup layer = pair.Value as LayerGroup;
					if (layer != null)
						layers.Add(layer);
				}
			}
		}

		HashSet<int> toRemove = new HashSet<int>();
		foreach (ResolvedEntry entry in entries)
		{
			foreach (LayerGroup layer in layers)
			{
				if (entry.closeIndex == layer.lps)
				{
					toRemove.Add(layer.lps);
					break;
				}
			}
		}

		foreach (ParsedLineItem item in items)
		{
			foreach (LayerGroup layer in layers)
			{
				if (item.StartIndex == layer.lps)
				{
					toRemove.Add(layer.lps);
					break;
				}
			}
		}

		foreach (int key in toRemove)
			table.Remove(key);
	}

	/// <summary>
	/// Removes from the table the layers used by composite records, unless they refer to a coordinate frame.
	/// </summary>
	/// <param name="table">A hashtable containing the elements, indexed by id.</param>
	internal static void RemoveEmptyTables(Hashtable table)
	{
		List<CompositeRecord> records = new List<CompositeRecord>();
		List<LayerGroup> layers = new List<LayerGroup>();

		foreach (DictionaryEntry pair in table)
		{
			CompositeRecord record = pair.Value as CompositeRecord;
			if (record != null)
			{
				records.Add(record);
			}
			else
			{
				LayerGroup layer = pair.Value as LayerGroup;
				if (layer != null)
					layers.Add(layer);
			}
		}

		HashSet<int> toRemove = new HashSet<int>();
		foreach (CompositeRecord record in records)
		{
			foreach (LayerGroup layer in layers)
			{
				for (int i = 0; i < record.ItemIndices.Count; i++)
				{
					if (layer.Indices.Contains(record.ItemIndices[i]))
					{
						if (!(layer.lqf(record.ItemIndices[i], table) is CoordinateFrame))
							toRemove.Add(layer.lps);
						break;
					}
				}
			}
		}

		foreach (int key in toRemove)
			table.Remove(key);
	}

	private static void AddGroupReference(List<ModelGroup> groups, int depth, string groupName, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups, GroupReference reference)
	{
		List<BoundaryEntry> arcs = reference.arcs;
		// A reference with no arcs creates no group and claims no name.
		if (arcs.Count > 0)
		{
			ModelGroup group = new ModelGroup();
			groups.Add(group);
			Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, reference.lps);
			foreach (BoundaryEntry arc in arcs)
				AddLoop(group, arc);
		}
	}

	private static void AddLoop(ModelGroup group, BoundaryEntry source)
	{
		if (source != null)
		{
			BoundaryEntry loop = new BoundaryEntry();
			ComponentListParser parser = source.jri;
			// The loop is added to the group even when it has no parser or no tokens. The origin
			// is copied only when tokens exist.
			if (parser != null)
			{
				GroupNode2[] nodes;
				parser.CopyTokens(out nodes);
				if (nodes.Length != 0)
				{
					foreach (GroupNode2 node in nodes)
					{
						AnalysisModel part = new AnalysisModel(node);
						loop.jrj.Add(part);
						FillResults(node, part, loop);
					}
					CopyOrigin(group, source);
				}
			}
			group.Loops.Add(loop);
		}
	}

	private static void AddResolvedGroup(List<ModelGroup> groups, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups, ResolvedGroup resolved)
	{
		ComponentListParser parser = resolved.target;
		// Resolved groups without a target are skipped entirely.
		if (parser != null)
		{
			ModelGroup group = new ModelGroup();
			Configure(group, 0, resolved.lpu, linearUnits, angularUnits, usedNames, namedGroups, resolved.lps);
			groups.Add(group);
			AddShapes(group, parser, resolved);
		}
	}

	private static void AddShapes(ModelGroup group, ComponentListParser parser, ResolvedGroup resolved)
	{
		SignatureNode[] nodes;
		parser.CopyItems(out nodes);

		ReportWriter4 shape = new ReportWriter4();
		CopyPlacement(resolved, shape);
		// When there are no items the shape is discarded and the children are not read.
		if (nodes.Length != 0)
		{
			foreach (SignatureNode node in nodes)
			{
				AnalysisModel part = new AnalysisModel(node);
				shape.Items.Add(part);
				FillResults(node, part, shape);
			}
			shape.lpu = resolved.lpu;
			group.Shapes.Add(shape);
			CopyOrigin(group, resolved);

			for (int i = 0; i < resolved.children.Count; i++)
			{
				FlagReference child = resolved.children[i];
				// One EntryCollections is added per child even when that child yields no items.
				// This keeps shape.Groups[i] aligned with resolved.children[i].
				shape.Groups.Add(new EntryCollections());
				child.Target.CopyItems(out nodes);
				if (nodes.Length != 0)
				{
					foreach (SignatureNode node in nodes)
					{
						AnalysisModel part = new AnalysisModel(node);
						shape.Groups[i].GetTertiaryEntries().Add(part);
						FillResults(node, part, shape);
					}
				}
			}
		}
	}

	private static void CopyOrigin(ModelGroup group, Element2 source)
	{
		// The origin is copied only when the source flags one as set.
		if (source.lqd)
		{
			group.lqb[0] = source.lqb[0];
			group.lqb[1] = source.lqb[1];
			group.lqb[2] = source.lqb[2];
			group.lqc = source.lqc;
		}
	}

	private static void AddSharedResolvedGroup(List<ModelGroup> groups, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups, Hashtable sharedGroups, int depth, string groupName, ResolvedGroup resolved)
	{
		ComponentListParser parser = resolved.target;
		if (parser != null)
		{
			ModelGroup group = new ModelGroup();
			// The first call at a depth creates and names the group; later calls add their shapes
			// to it.
			if (sharedGroups.Contains(depth))
			{
				group = (ModelGroup)sharedGroups[depth];
			}
			else
			{
				groups.Add(group);
				sharedGroups.Add(depth, group);
				Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, resolved.lps);
			}
			AddShapes(group, parser, resolved);
		}
	}

	private static void AddIndexedGroup(List<ModelGroup> groups, int depth, string groupName, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups, IndexedGroup indexed)
	{
		ModelGroup group = new ModelGroup();
		Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, indexed.lps);
		groups.Add(group);
		FillIndexedGroup(group, indexed);
	}

	private static void FillIndexedGroup(ModelGroup group, IndexedGroup indexed)
	{
		List<ComponentListParser> members = indexed.Members;
		if (members != null && members.Count > 0)
		{
			foreach (ComponentListParser member in members)
			{
				if (member != null)
				{
					SignatureNode[] signatures;
					member.CopyItems(out signatures);
					GroupNode2[] tokens;
					member.CopyTokens(out tokens);
					// Signatures take precedence. The tokens become loose parts only when the
					// member has no signatures.
					if (signatures.Length != 0)
					{
						ReportWriter4 shape = new ReportWriter4();
						foreach (SignatureNode signature in signatures)
						{
							AnalysisModel part = new AnalysisModel(signature);
							shape.Items.Add(part);
							FillResults(signature, part, shape);
						}
						group.Shapes.Add(shape);
					}
					else
					{
						foreach (GroupNode2 token in tokens)
							group.Parts.Add(new AnalysisModel(token));
					}
					CopyOrigin(group, member);
				}
			}
		}
		// Copied after the members, so when the indexed group's own origin is flagged it overrides
		// any member origin.
		CopyOrigin(group, indexed);
	}

	private static void AddValueGroup(List<ModelGroup> groups, int depth, string groupName, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups, ValueParser parser)
	{
		// No group and no name are claimed when the reference has no items. FillValueGroup reads
		// the items again.
		SignatureNode[] nodes;
		parser.Reference.CopyItems(out nodes);
		if (nodes.Length != 0)
		{
			ModelGroup group = new ModelGroup();
			Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, parser.lps);
			groups.Add(group);
			FillValueGroup(group, parser);
		}
	}

	private static void FillValueGroup(ModelGroup group, ValueParser parser)
	{
		SignatureNode[] nodes;
		parser.Reference.CopyItems(out nodes);
		if (nodes.Length != 0)
		{
			ReportWriter4 shape = new ReportWriter4();
			CopyPlacement(parser, shape);
			foreach (SignatureNode node in nodes)
			{
				AnalysisModel part = new AnalysisModel(node);
				shape.Items.Add(part);
				FillResults(node, part, shape);
			}
			CopyOrigin(group, parser);
			shape.lpu = parser.lpu;
			group.Shapes.Add(shape);
		}
	}

	private static void CopyPlacement(Element2 source, ReportWriter4 shape)
	{
		// A new array is made, so later edits to the shape's origin do not touch the source's.
		if (source.lqb != null)
		{
			shape.lqb = new double[3];
			shape.lqb[0] = source.lqb[0];
			shape.lqb[1] = source.lqb[1];
			shape.lqb[2] = source.lqb[2];
		}

		if (source.lpz != null)
			shape.lpq = source.lpz.lpq;
	}

	/// <summary>
	/// Builds the groups of the element with the specified id.
	/// </summary>
	/// <param name="table">A hashtable containing the elements, indexed by id.</param>
	/// <param name="groups">List of groups receiving the created groups.</param>
	/// <param name="elements">List of elements.</param>
	/// <param name="items">Parsed line items.</param>
	/// <param name="key">Id of the element to be read.</param>
	/// <param name="depth">Tree depth of the groups.</param>
	/// <param name="groupName">Identifying group name.</param>
	/// <param name="linearUnits">Designated units of the model.</param>
	/// <param name="angularUnits">Angular units of the model.</param>
	/// <param name="usedNames">Already used group names.</param>
	/// <param name="namedGroups">A hashtable containing the groups, indexed by name.</param>
	internal static void ImportSceneWithLayers(Hashtable table, ref List<ModelGroup> groups, ref List<Element2> elements, ref List<ParsedLineItem> items, int key, int depth, string groupName, linearUnitsType linearUnits, angularUnitsType angularUnits, ref Dictionary<string, int> usedNames, ref Hashtable namedGroups)
	{
		Element2 element = table[key] as Element2;
		// Keyed by depth and created fresh for each call. Depth is constant within a call, so
		// every branch below that consults it reuses the single group created first.
		Hashtable sharedGroups = new Hashtable();

		LayerGroup layer = element as LayerGroup;
		if (layer != null)
		{
			if (layer.Lines.Count > 0)
			{
				ModelGroup group = new ModelGroup();
				groups.Add(group);
				Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
				foreach (ValueParser line in layer.Lines)
					FillValueGroup(group, line);
			}
			else if (layer.Surfaces.Count > 0)
			{
				ModelGroup group = new ModelGroup();
				groups.Add(group);
				Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
				foreach (IndexedGroup surface in layer.Surfaces)
					FillIndexedGroup(group, surface);
			}
			else
			{
				bool isEmpty = true;
				foreach (ParsedLineItem item in items)
				{
					// Only items whose line refers to this layer contribute. An item uses only the
					// first non-null kind, tested in the order arc, circle, ellipse, dimension,
					// text.
					if (item != null && item.Line != null && item.Line.lps == element.lps)
					{
						if (item.Arc != null)
						{
							ModelGroup group = new ModelGroup();
							if (sharedGroups.Contains(depth))
							{
								group = (ModelGroup)sharedGroups[depth];
							}
							else
							{
								groups.Add(group);
								sharedGroups.Add(depth, group);
								Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
							}

							foreach (ValueParser frame in item.Arc.FrameList)
							{
								FillValueGroup(group, frame);
								isEmpty = false;
							}

							foreach (ResolvedGroup block in item.Arc.BlockList)
							{
								if (block.target != null)
									AddShapes(group, block.target, block);
								isEmpty = false;
							}

							foreach (BoundaryEntry loop in item.Arc.GroupList)
							{
								AddLoop(group, loop);
								isEmpty = false;
							}
						}
						else if (item.Circle != null)
						{
							ModelGroup group = new ModelGroup();
							if (sharedGroups.Contains(depth))
							{
								group = (ModelGroup)sharedGroups[depth];
							}
							else
							{
								groups.Add(group);
								sharedGroups.Add(depth, group);
								Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
							}

							FillIndexedGroup(group, item.Circle);
							isEmpty = false;
						}
						else if (item.Ellipse != null)
						{
							ModelGroup group = new ModelGroup();
							if (sharedGroups.Contains(depth))
							{
								group = (ModelGroup)sharedGroups[depth];
							}
							else
							{
								groups.Add(group);
								sharedGroups.Add(depth, group);
								Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
							}

							foreach (IndexedGroup leaf in item.Ellipse.leafNodes)
							{
								FillIndexedGroup(group, leaf);
								isEmpty = false;
							}
						}
						else if (item.Dimension != null)
						{
							ModelGroup group = new ModelGroup();
							if (sharedGroups.Contains(depth))
							{
								group = (ModelGroup)sharedGroups[depth];
							}
							else
							{
								groups.Add(group);
								sharedGroups.Add(depth, group);
								Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
							}

							foreach (BoundaryEntry arc in item.Dimension.arcs)
							{
								AddLoop(group, arc);
								isEmpty = false;
							}
						}
						else if (item.Text != null)
						{
							ModelGroup group = new ModelGroup();
							if (sharedGroups.Contains(depth))
							{
								group = (ModelGroup)sharedGroups[depth];
							}
							else
							{
								groups.Add(group);
								sharedGroups.Add(depth, group);
								Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
							}

							EntityGroup entity = item.Text.kbz;
							group.Entities.Add(entity);
							isEmpty = false;
						}
					}
				}

				if (isEmpty)
				{
					ModelGroup group = new ModelGroup();
					Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, layer.lps);
					groups.Add(group);
					// An empty layer still yields a named group, with its origin reset to the
					// unset marker.
					group.lqb = new[] { -1.0, -1.0, -1.0 };
					group.lqc = StringResolver.Lookup(966216862);
					return;
				}
			}
		}
		else
		{
			CompositeRecord record = element as CompositeRecord;
			if (record != null)
			{
				ModelGroup group = new ModelGroup();
				if (record.FrameList.Count > 0)
				{
					if (sharedGroups.Contains(depth))
					{
						group = (ModelGroup)sharedGroups[depth];
					}
					else
					{
						groups.Add(group);
						sharedGroups.Add(depth, group);
						Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, record.lps);
					}

					foreach (ValueParser frame in record.FrameList)
						FillValueGroup(group, frame);
				}

				if (record.TextList.Count > 0 && !sharedGroups.Contains(depth))
				{
					groups.Add(group);
					Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, record.lps);
				}

				foreach (ResolvedGroup block in record.BlockList)
					AddSharedResolvedGroup(groups, linearUnits, angularUnits, usedNames, namedGroups, sharedGroups, depth, groupName, block);

				// The match is on groupName as passed in. A group that Register renamed no longer
				// matches, so the record's own group is used, configured here unless the frames or
				// texts above already listed it.
				if (record.GroupList.Count > 0)
				{
					ModelGroup existing = null;
					foreach (ModelGroup candidate in groups)
					{
						if (candidate.GetName() == groupName)
						{
							existing = candidate;
							break;
						}
					}

					if (existing != null)
					{
						group = existing;
					}
					else if (!groups.Contains(group))
					{
						groups.Add(group);
						Configure(group, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, record.lps);
					}

					foreach (BoundaryEntry loop in record.GroupList)
						AddLoop(group, loop);
				}
			}
			else
			{
				NodeReferenceGroup nodeGroup = element as NodeReferenceGroup;
				if (nodeGroup != null)
				{
					foreach (IndexedGroup leaf in nodeGroup.leafNodes)
						AddIndexedGroup(groups, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, leaf);
				}
				else
				{
					GroupReference reference = element as GroupReference;
					if (reference != null)
						AddGroupReference(groups, depth, groupName, linearUnits, angularUnits, usedNames, namedGroups, reference);
				}
			}
		}
	}

	/// <summary>
	/// The name is set and registered before being checked against usedNames, so the id is stored
	/// under the final, possibly suffixed, name.
	/// </summary>
	private static void Configure(ModelGroup group, int depth, string groupName, linearUnitsType linearUnits, angularUnitsType angularUnits, Dictionary<string, int> usedNames, Hashtable namedGroups, int id)
	{
		group.SetName(groupName);
		group.Register(namedGroups);

		// Register has already made the name unique within namedGroups. This check is against
		// usedNames, a separate map from name to element id, and a duplicate there throws instead
		// of being renamed.
		if (!usedNames.ContainsKey(group.GetName()))
			usedNames.Add(group.GetName(), id);
		else
			throw new Exception(StringResolver.Lookup(966216826));

		group.Depth = depth;
		group.LinearUnits = linearUnits;
		group.AngularUnits = angularUnits;
	}

	/// <summary>
	/// Gets the next number used to make the group name unique.
	/// </summary>
	/// <returns>The next number.</returns>
	internal int NextId()
	{
		// Per-instance counter, starting at 1 on the first call.
		nameCounter++;
		return nameCounter;
	}

	private static void FillResults(SignatureNode node, AnalysisModel part, ReportWriter4 shape)
	{
		part.sectionResults = new List<List<Entity2>>();

		// One section list is added per parameter, even for parameters that are not chamfers, so
		// sectionResults[i] stays aligned with node.Parameters[i].
		for (int i = 0; i < node.Parameters.Count; i++)
		{
			List<Entity2> section = new List<Entity2>();
			List<bool> flags = new List<bool>();
			ChamferEntry chamfer = (node.Parameters[i] as OptionalLink).link as ChamferEntry;
			if (chamfer != null)
			{
				LinkSection[] linkSections;
				chamfer.fzs(out linkSections, ref flags);
				foreach (LinkSection linkSection in linkSections)
				{
					// Link sections without a parent produce no edge.
					if (linkSection.Parent != null)
					{
						Entity2 edge = new Entity2(linkSection);
						part.indexList.Add(edge.GetLayer());
						part.resultList.Add(edge);
						edge.Ids.Add(edge.GetStartNode().ekw());
						edge.Ids.Add(edge.GetEndNode().ekw());

						// Only the first edge seen for a layer goes into the section table. Its
						// endpoint nodes are recorded only then, each once per shape.
						if (IsNewIndex(edge.GetLayer(), shape))
						{
							shape.GetSectionTable().Add(edge.GetLayer(), edge);
							shape.Indexes.Add(edge.GetLayer());

							if (IsNewCount(edge.GetStartNode().ekw(), shape))
							{
								shape.Counts.Add(edge.GetStartNode().ekw());
								shape.GetEntryTable().Add(edge.GetStartNode().ekw(), edge.GetStartNode());
							}

							if (IsNewCount(edge.GetEndNode().ekw(), shape))
							{
								shape.Counts.Add(edge.GetEndNode().ekw());
								shape.GetEntryTable().Add(edge.GetEndNode().ekw(), edge.GetEndNode());
							}
						}
						section.Add(edge);
					}
				}
			}
			part.sectionResults.Add(section);
		}
	}

	private static void FillResults(GroupNode2 node, AnalysisModel part, BoundaryEntry loop)
	{
		part.groupResults = new List<List<ControlPoint>>();

		// One point list is added per child, empty when the child is not an index list, so
		// groupResults[i] matches node.Children[i].
		for (int i = 0; i < node.Children.Count; i++)
		{
			OptionalLink link = node.Children[i] as OptionalLink;
			List<ControlPoint> points = new List<ControlPoint>();
			ParsedIndexList indexList = link.link as ParsedIndexList;
			if (indexList != null)
			{
				ControlPoint[] controlPoints;
				indexList.GetItems(out controlPoints);
				foreach (ControlPoint point in controlPoints)
				{
					points.Add(point);
					part.orderIndices.Add(point.lps);
				}
			}
			part.groupResults.Add(points);
		}
	}

	/// <summary>
	/// Same as !Indexes.Contains(index); the empty check only short-circuits.
	/// </summary>
	private static bool IsNewIndex(int index, ReportWriter4 shape)
	{
		if (shape.Indexes.Count == 0)
			return true;

		if (shape.Indexes.Contains(index))
			return false;

		return true;
	}

	private static bool IsNewCount(int count, ReportWriter4 shape)
	{
		if (shape.Counts.Count == 0)
			return true;

		if (shape.Counts.Contains(count))
			return false;

		return true;
	}

	/// <summary>
	/// Writes the section record of the group to the export output.
	/// </summary>
	/// <param name="blockName">Group name written in the record.</param>
	/// <param name="intNum">List receiving the positions of the written records.</param>
	/// <param name="position">Position of the last written record.</param>
	internal void WriteSectionReport(string blockName, ref List<int> intNum, ref int position)
	{
		List<int> totals = new List<int>();

		StreamWriter writer = ModelExporter.GetOutput();

		// Runs once. WritePartTotals writes its own record first and returns that record's
		// position in g, and g is then written into the section record.
		for (int i = 0; i < 1; i++)
		{
			int g = 0;
			WritePartTotals(ref g);
			totals.Add(g);
		}

		foreach (int i in totals)
		{
			string sw = string.Empty;
			int fs = ModelExporter.BeginRecord(StringResolver.Lookup(966216753), ref sw);
			string u4blockname = blockName;
			string u4NumOfEnt = String.Format(StringResolver.Lookup(966212659), u4blockname, i);
			sw += u4NumOfEnt;
			writer.WriteLine(sw);

			position = fs;
			intNum.Add(fs);
		}
	}

	/// <summary>
	/// Writes the full record of the group to the export output.
	/// </summary>
	/// <param name="blockName">Group name written in the record.</param>
	/// <param name="intNum">List receiving the positions of the written records.</param>
	/// <param name="position">Position of the last written record.</param>
	internal void WriteFullReport(string blockName, ref List<int> intNum, ref int position)
	{
		List<int> totals = new List<int>();
		List<int> layerTotals = new List<int>();

		StreamWriter writer = ModelExporter.GetOutput();

		//Write the number of entities in the designated total.
		for (int i = 0; i < 1; i++)
		{
			int g = 0;
			WritePartTotals(ref g);
			totals.Add(g);
		}

		//Write the number of layers in the designated total.
		for (int i = 0; i < 1; i++)
		{
			int g = 0;
			WriteLayerTotals(ref g);
			layerTotals.Add(g);
		}

		foreach (int i in totals)
		{
			string sw = string.Empty;
			int fs = ModelExporter.BeginRecord(StringResolver.Lookup(966216732), ref sw);
			string u4blockname = blockName;
			string u4NumOfEnt = String.Format(StringResolver.Lookup(966217699), u4blockname, i, layerTotals[0]);
			sw += u4NumOfEnt;
			writer.WriteLine(sw);

			position = fs;
			intNum.Add(fs);
		}
	}

	/// <summary>
	/// Writes the accumulated total of layers to the export output.
	/// </summary>
	/// <param name="position">Position of the written record.</param>
	private void WriteLayerTotals(ref int position)
	{
		List<int> intList = new List<int>();
		string sw = string.Empty;
		position = ModelExporter.BeginRecord(StringResolver.Lookup(966217678), ref sw);
		for (int i = 0; i < 1; i++)
		{
			// The layer total written is always 0.
			intList.Add(0);
		}
		string u4TotalHatch = String.Format(StringResolver.Lookup(966217643), intList[0]);
		sw += u4TotalHatch;
		sw += ValueTextHelper.DefaultText;

		ModelExporter.GetOutput().WriteLine(sw);
	}

	/// <summary>
	/// Writes the accumulated totals of the parts to the export output.
	/// </summary>
	/// <param name="position">Position of the written record.</param>
	private void WritePartTotals(ref int position)
	{
		List<int> EntTotal_List = new List<int>();

		// With no parts the record carries an empty list.
		List<AnalysisModel> parts = Parts;
		int intEnt = 0;
		foreach (AnalysisModel c in parts)
		{
			// intEnt is passed by ref and never reset between parts, so each list entry is the
			// value after that part and all earlier ones.
			c.hlb(ref intEnt);
			EntTotal_List.Add(intEnt);
		}

		string sw = string.Empty;
		position = ModelExporter.BeginRecord(StringResolver.Lookup(966212614), ref sw);
		string totalList = string.Empty;
		ValueTextHelper.AppendPrefixedIntList(EntTotal_List, ref totalList);
		sw += totalList;
		sw += ValueTextHelper.DefaultText;

		ModelExporter.GetOutput().WriteLine(sw);
	}

	private void Register(Hashtable namedGroups)
	{
		// Loops until the name is non-blank and not yet a key of namedGroups. Each pass appends to
		// the current name, so a taken name N becomes N+sep+1, and if that is also taken,
		// N+sep+1+sep+2.
		while (namedGroups.Contains(GetName()) || GetName().Trim() == string.Empty)
			MakeNameUnique();

		namedGroups.Add(GetName(), this);
	}

	private void MakeNameUnique()
	{
		int suffix;
		if (GetName().Trim() != string.Empty)
		{
			suffix = NextId();
			SetName(GetName() + StringResolver.Lookup(966217652) + suffix.ToString());
			return;
		}

		// A blank name takes its suffix from the shared ModelLoader counter, not from this group's
		// own counter. After one pass the name is non-blank, so any later collision uses NextId.
		suffix = ++ModelLoader.idCounter;
		SetName(GetName() + StringResolver.Lookup(966217612) + suffix.ToString());
	}

	public override string ToString()
	{
		return string.Format(StringResolver.Lookup(966217625), StringResolver.Lookup(966217570), GetIsHidden(), StringResolver.Lookup(966140516), GetName());
	}
}

#endregion
