/*
 * Loads a model from text lines and turns the parsed records into geometry lists and an assembly
 * tree. Load hands the lines to SectionLoader, which fills the integer-keyed entries table; the
 * loader then resolves each element, collects drawings and reads the linear and angular units with
 * their scale factors. Most getters build their list on the first call, when the field is still
 * null, and return the cached list after that. ResolveAssemblies calls GetAssemblies to build
 * ModelGroup records, then adds placement records to each group's Views, chooses a root, links
 * child groups into a tree and prunes empty groups. Throughout, groupIds and groupsByName are kept
 * in step.
 */
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

internal sealed partial class ModelLoader : LoaderBase
{
	private List<string> headerLines;

	private List<Entity2> solids;

	private List<AnalysisModel> bodies;

	private List<Element2> annotations;

	private List<ContainerEntity> unitEntities;

	private List<ModelGroup> groups;

	private List<PathGroup> pathGroups;

	/// <summary>
	/// Cache filled by BuildFaceLists on the first GetFaceLists call, with one inner list per
	/// FaceSource entry.
	/// </summary>
	private List<List<Entity2>> faceLists;

	private List<ImportedCurve> curves;

	private SectionLoader sectionLoader;

	/// <summary>
	/// Keys are integers and values are the parsed records. Every builder and collector below
	/// iterates these keys, so Load must have filled the table first.
	/// </summary>
	private Hashtable entries;

	private Element2 primaryEntry;

	private List<ParsedLineItem> lineItems;

	private List<Element2> layerGroups;

	private List<GeometryRecord> instances;

	private List<PatternRecord> patternRecords;

	private List<ActivationState> activationStates;

	private List<PairedRecord> pairedRecords;

	private List<ResolvableItem> resolvableItems;

	private List<IndexedSection> indexedSections;

	private List<ResolvedEntry> resolvedEntries;

	private List<ValueParser> valueParsers;

	private List<ResolvedGroup> resolvedGroups;

	private List<BoundaryEntry> boundaryEntries;

	private List<Binding> bindings;

	/// <summary>
	/// Set from outside by SetNodeTrees. When it is non-null, CollectNodeTrees builds nothing.
	/// </summary>
	private List<ReportWriter4> nodeTrees;

	/// <summary>
	/// Null until LoadSections succeeds. It then holds each NodeGroup that SectionLoader returned
	/// as a data entry.
	/// </summary>
	internal List<NodeGroup> drawings;

	/// <summary>
	/// Appended to by CollectItemPairs. IsReversed, IsEndItem and GetInstanceLabel read it to match
	/// constraints with their labelled head sections.
	/// </summary>
	private List<IndexedItemPair> itemPairs;

	/// <summary>
	/// Maps a group name to its ModelGroup, ignoring case. RemoveEmptyGroups deletes the names of
	/// groups it drops, and PruneGroupIds then removes groupIds keys that are no longer present
	/// here.
	/// </summary>
	private Hashtable groupsByName;

	/// <summary>
	/// Maps each registered instance tag to its record, ignoring case. RegisterName uses it to keep
	/// tags unique.
	/// </summary>
	private Dictionary<string, GeometryRecord> instancesByName;

	/// <summary>
	/// Static, so it is shared by all loaders. The constructor resets it to zero.
	/// </summary>
	public static int idCounter;

	/// <summary>
	/// Set by ApplyLinearUnits from the scale that the unit entity resolves. It stays 1.0 if the
	/// units are never read.
	/// </summary>
	public double LinearScale = 1.0;

	public double AngularScale = 1.0;

	/// <summary>
	/// Maps a group name to the numeric id that AddInstances compares with lps and kgg values. The
	/// indexer throws KeyNotFoundException for a group whose name has no id.
	/// </summary>
	private Dictionary<string, int> groupIds;

	private linearUnitsType linearUnits;

	private angularUnitsType angularUnits;

	private EntryReader unitsInfo;

	private string statusText = string.Empty;

	/// <summary>
	/// LoadSections calls this before ReadUnitsContext, which calls SetNote on the EntryReader
	/// built here.
	/// </summary>
	private void CreateUnitsInfo(List<SourceLabel> a)
	{
		EntryReader value = new EntryReader(a);
		SetUnitsInfo(value);
	}

	private void GetFaceLists(ref List<List<Entity2>> a)
	{
		if (faceLists == null)
		{
			BuildFaceLists();
		}
		a = faceLists;
	}

	/// <summary>
	/// Produces one Entity2 list per parameter of the signature node, so sectionResults keeps the
	/// parameter index; a parameter whose link is not a ChamferEntry adds an empty list. Along the
	/// way it registers each new section layer, and the start and end node ids, in the shared
	/// writer's tables.
	/// </summary>
	private void CollectSectionResults(SignatureNode a, AnalysisModel b, ReportWriter4 c)
	{
		b.sectionResults = new List<List<Entity2>>();
		for (int num = 0; num < a.Parameters.Count; num++)
		{
			List<Entity2> list = new List<Entity2>();
			List<bool> flags = new List<bool>();
			ChamferEntry chamfer = (a.Parameters[num] as OptionalLink).link as ChamferEntry;
			if (chamfer != null)
			{
				LinkSection[] sections;
				chamfer.fzs(out sections, ref flags);
				for (int i = 0; i < sections.Length; i++)
				{
					Entity2 entity = new Entity2(sections[i]);
					// indexList records every layer, duplicates included, while the writer's
					// tables below only take layers not yet seen.
					b.indexList.Add(entity.GetLayer());
					entity.Ids.Add(entity.GetStartNode().ekw());
					entity.Ids.Add(entity.GetEndNode().ekw());
					// Node ids are registered only when the section's layer is new. Example: if
					// two sections share layer 5, only the first one's start and end nodes reach
					// the entry table, even when the second has different nodes.
					if (IsNewSection(entity.GetLayer(), c))
					{
						c.GetSectionTable().Add(entity.GetLayer() as object, entity as object);
						c.Indexes.Add(entity.GetLayer());
						if (IsNewEntry(entity.GetStartNode().ekw(), c))
						{
							c.Counts.Add(entity.GetStartNode().ekw());
							c.GetEntryTable().Add(entity.GetStartNode().ekw() as object, entity.GetStartNode() as object);
						}
						if (IsNewEntry(entity.GetEndNode().ekw(), c))
						{
							c.Counts.Add(entity.GetEndNode().ekw());
							c.GetEntryTable().Add(entity.GetEndNode().ekw() as object, entity.GetEndNode() as object);
						}
					}
					list.Add(entity);
				}
			}
			b.sectionResults.Add(list);
		}
	}

	/// <summary>
	/// Linear scan of the writer's Indexes. The empty check is only a shortcut, because the loop
	/// would also return true.
	/// </summary>
	private bool IsNewSection(int a, ReportWriter4 b)
	{
		if (b.Indexes.Count == 0)
		{
			return true;
		}
		foreach (int item in b.Indexes)
		{
			if (item == a)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Same linear scan as IsNewSection, but over Counts, which holds the node ids already in the
	/// entry table.
	/// </summary>
	private bool IsNewEntry(int a, ReportWriter4 b)
	{
		if (b.Counts.Count == 0)
		{
			return true;
		}
		foreach (int item in b.Counts)
		{
			if (item == a)
			{
				return false;
			}
		}
		return true;
	}

	public void SetNodeTrees(List<ReportWriter4> a)
	{
		nodeTrees = a;
	}

	/// <summary>
	/// Order follows the enumeration order of the hashtable's keys. Each FaceSource fills its own
	/// list through dyx.
	/// </summary>
	private void BuildFaceLists()
	{
		faceLists = new List<List<Entity2>>();
		foreach (int key in entries.Keys)
		{
			Element2 element = entries[key] as Element2;
			if (element is FaceSource)
			{
				List<Entity2> list = new List<Entity2>();
				(element as FaceSource).dyx(ref list);
				faceLists.Add(list);
			}
		}
	}

	private void BuildCurves()
	{
		curves = new List<ImportedCurve>();
		foreach (int key in entries.Keys)
		{
			Element2 element = entries[key] as Element2;
			if (element is ImportedCurve)
			{
				ImportedCurve item = element as ImportedCurve;
				curves.Add(item);
			}
		}
	}

	/// <summary>
	/// Unlike the cached getters, this rebuilds the list on every call. Assembly2 is tested before
	/// EntityGroup, so an element that matches both is added once.
	/// </summary>
	public void GetAnnotations(ref List<Element2> a)
	{
		annotations = new List<Element2>();
		foreach (int key in entries.Keys)
		{
			Element2 item = entries[key] as Element2;
			if (item is Assembly2)
			{
				Assembly2 assembly = item as Assembly2;
				annotations.Add(assembly);
			}
			else if (item is EntityGroup)
			{
				EntityGroup group = item as EntityGroup;
				annotations.Add(group);
			}
		}
		a = annotations;
	}

	private void GetPathGroups(ref List<PathGroup> a)
	{
		if (pathGroups == null)
		{
			BuildPathGroups();
		}
		a = pathGroups;
	}

	/// <summary>
	/// PathGroup.CollectGroups scans the whole entries table and fills the list that is passed in.
	/// </summary>
	private void BuildPathGroups()
	{
		pathGroups = new List<PathGroup>();
		PathGroup.CollectGroups(entries, ref pathGroups);
	}

	/// <summary>
	/// Builds on the first call only; later calls return the same list, even if entries has changed
	/// since.
	/// </summary>
	public void GetBodies(ref List<AnalysisModel> a)
	{
		if (bodies == null)
		{
			BuildBodies();
		}
		a = bodies;
	}

	/// <summary>
	/// Joins records through matching lps values to find the scenes to import. A pattern leads to
	/// activation states whose iuk.lps equals its lps. From a state, either a PairedRecord leads
	/// through IndexedSection.nodeSection, or a ResolvableItem leads through
	/// IndexedSection.sideSection, to a ResolvedEntry whose primaryTarget is that section. Example:
	/// pattern 10, a state with iuk.lps 10 and lps 20, a paired record with PrimaryLink.lps 20 and
	/// lps 30, a section with nodeSection.lps 30 and lps 40, and an entry with primaryTarget.lps 40
	/// give one import.
	/// </summary>
	private void BuildGroups(List<PatternRecord> a)
	{
		groups = new List<ModelGroup>();
		foreach (PatternRecord pattern in a)
		{
			foreach (ActivationState state in activationStates)
			{
				if (state == null || pattern.lps != state.iuk.lps)
				{
					continue;
				}
				foreach (PairedRecord paired in pairedRecords)
				{
					if (paired == null || state.lps != paired.PrimaryLink.lps)
					{
						continue;
					}
					foreach (IndexedSection section in indexedSections)
					{
						if (section == null || section.nodeSection == null || paired.lps != section.nodeSection.lps)
						{
							continue;
						}
						foreach (ResolvedEntry entry in resolvedEntries)
						{
							if (entry != null && entry.primaryTarget != null && section.lps == entry.primaryTarget.lps)
							{
								// The first non-null of targetLink, secondaryTarget, resultRef and
								// cachedNode supplies the id and the linear units. If none is set,
								// the id stays -1 and the units stay 0.
								int num = -1;
								linearUnitsType units = (linearUnitsType)0;
								if (entry.targetLink != null)
								{
									num = entry.targetLink.lps;
									ReadLinearUnits(ref entry.targetLink.Reference, ref units);
								}
								else if (entry.secondaryTarget != null)
								{
									num = entry.secondaryTarget.lps;
									ReadLinearUnits(ref entry.secondaryTarget.Target, ref units);
								}
								else if (entry.resultRef != null)
								{
									num = entry.resultRef.lps;
									ReadLinearUnits(ref entry.resultRef.root, ref units);
								}
								else if (entry.cachedNode != null)
								{
									num = entry.cachedNode.lps;
									ReadLinearUnits(ref entry.cachedNode.parent, ref units);
								}
								// Angular units are passed as value 1 whatever the entry holds.
								// Each match can add groups, layers and line items through the ref
								// lists and the two name tables.
								ModelGroup.ImportSceneWithLayers(entries, ref groups, ref layerGroups, ref lineItems, num, pattern.lps, pattern.lpu, units, (angularUnitsType)1, ref groupIds, ref groupsByName);
							}
						}
					}
				}
				// On the side path the entry's cachedNode is not consulted, so an entry that has
				// only that target is imported with id -1 and units 0.
				foreach (ResolvableItem resolvable in resolvableItems)
				{
					if (resolvable == null || state.lps != resolvable.resolvedTarget.lps)
					{
						continue;
					}
					foreach (IndexedSection section2 in indexedSections)
					{
						if (section2 == null || section2.sideSection == null || resolvable.lps != section2.sideSection.lps)
						{
							continue;
						}
						foreach (ResolvedEntry entry2 in resolvedEntries)
						{
							if (entry2 != null && entry2.primaryTarget != null && section2.lps == entry2.primaryTarget.lps)
							{
								int num2 = -1;
								linearUnitsType units2 = (linearUnitsType)0;
								if (entry2.targetLink != null)
								{
									num2 = entry2.targetLink.lps;
									ReadLinearUnits(ref entry2.targetLink.Reference, ref units2);
								}
								else if (entry2.secondaryTarget != null)
								{
									num2 = entry2.secondaryTarget.lps;
									ReadLinearUnits(ref entry2.secondaryTarget.Target, ref units2);
								}
								else if (entry2.resultRef != null)
								{
									num2 = entry2.resultRef.lps;
									ReadLinearUnits(ref entry2.resultRef.root, ref units2);
								}
								ModelGroup.ImportSceneWithLayers(entries, ref groups, ref layerGroups, ref lineItems, num2, pattern.lps, pattern.lpu, units2, (angularUnitsType)1, ref groupIds, ref groupsByName);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the first of three branches that applies: constraints; otherwise bindings together with
	/// more than one pattern record; otherwise value parsers, resolved groups or boundary entries.
	/// If none applies, a and b are left as passed. Inside each branch the order matters.
	/// GetAssemblies fills groups and resolvedEntries, which AddInstances reads. AddInstances hides
	/// every instanced group, which SelectRootLabel relies on. Pruning comes last, after the tree
	/// is linked.
	/// </summary>
	public void ResolveAssemblies(ref ModelGroup a, ref List<ModelGroup> b)
	{
		List<PatternRecord> list = new List<PatternRecord>();
		List<ConstraintEntity> list2 = new List<ConstraintEntity>();
		List<Binding> list3 = new List<Binding>();
		valueParsers = new List<ValueParser>();
		resolvedGroups = new List<ResolvedGroup>();
		boundaryEntries = new List<BoundaryEntry>();
		list3 = new List<Binding>();
		GeometryRecord root = new GeometryRecord();
		CollectConstraints(ref list2);
		CollectPatternRecords(ref list);
		CollectValueParsers(ref valueParsers);
		CollectResolvedGroups(ref resolvedGroups);
		CollectBoundaryEntries(ref boundaryEntries);
		CollectBindings(ref list3);
		CollectItemPairs();
		if (list2.Count > 0)
		{
			if (itemPairs != null && itemPairs.Count > 0)
			{
				List<ResolvedEntry> list4 = new List<ResolvedEntry>();
				AddResolvedEntries(list4);
				// isActive switches AddInstances to treat the second constraint id as the parent
				// group.
				sectionLoader.isActive = IsReversed(list2, list4);
			}
			GetAssemblies(ref b);
			AddInstances(list2, b, instances, resolvedEntries);
			SelectRootLabel(root, b, list2);
			LinkGroups(ref a, root, b);
			RemoveEmptyGroups(ref b, groupsByName);
			PruneGroupIds();
		}
		else if (list3.Count > 0 && list.Count > 1)
		{
			GetAssemblies(ref b);
			AddInstances(ref b, instances, resolvedEntries);
			SelectRootLabel(root, b, list3);
			LinkGroups(ref a, root, b);
			RemoveEmptyGroups(ref b, groupsByName);
			PruneGroupIds();
		}
		else if (valueParsers.Count > 0 || resolvedGroups.Count > 0 || boundaryEntries.Count > 0)
		{
			GetAssemblies(ref b);
			AddInstances(list2, b, instances, resolvedEntries);
			RemoveEmptyGroups(ref b, groupsByName);
			PruneGroupIds();
		}
	}

	/// <summary>
	/// Examines only the first item pair whose head section has a start item that is not any pair's
	/// end item. It finds that item's secondary id, then stops at the first constraint that holds
	/// the id. Example: with id 7, constraint ids [3,7] give true and [7,3] give false. A
	/// constraint without exactly two ids throws.
	/// </summary>
	private bool IsReversed(List<ConstraintEntity> a, List<ResolvedEntry> b)
	{
		bool result = false;
		if (itemPairs != null)
		{
			foreach (IndexedItemPair item in itemPairs)
			{
				if (item.secondItem == null || item.secondItem.headSection == null)
				{
					continue;
				}
				PairedRecord startItem = item.secondItem.headSection.startItem;
				if (startItem == null || IsEndItem(startItem.lps))
				{
					continue;
				}
				int num = FindSecondaryId(b, startItem.lps);
				foreach (ConstraintEntity item2 in a)
				{
					if (item2.kgg == null || item2.kgg.Count != 2)
					{
						throw new Exception(StringResolver.Lookup(966216469));
					}
					if (item2.kgg[1] == num)
					{
						result = true;
						break;
					}
					if (item2.kgg[0] == num)
					{
						break;
					}
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the secondaryTarget id of the first matching entry, or -1 if no entry matches. An
	/// entry with a primaryTarget is matched only through its nodeSection. Only an entry without a
	/// primaryTarget is checked through the fallbackTarget chain.
	/// </summary>
	private int FindSecondaryId(List<ResolvedEntry> a, int b)
	{
		int result = -1;
		try
		{
			foreach (ResolvedEntry item in a)
			{
				if (item.primaryTarget != null)
				{
					if (item.primaryTarget.nodeSection == null || item.primaryTarget.nodeSection.lps != b)
					{
						continue;
					}
					result = item.secondaryTarget.lps;
					break;
				}
				if (item.fallbackTarget != null && item.fallbackTarget.mfv != null && item.fallbackTarget.mfv.gsg != null && item.fallbackTarget.mfv.gsg.nodeSection != null && item.fallbackTarget.mfv.gsg.nodeSection.lps == b)
				{
					result = item.secondaryTarget.lps;
					break;
				}
			}
			return result;
		}
		catch (Exception ex)
		{
			new Exception(ex.Message + StringResolver.Lookup(966216437));
			throw ex;
		}
	}

	/// <summary>
	/// True when a is the lps of any item pair's end item. IsReversed uses it to skip start items
	/// that are also end items.
	/// </summary>
	private bool IsEndItem(int a)
	{
		bool result = false;
		if (itemPairs != null)
		{
			foreach (IndexedItemPair item in itemPairs)
			{
				if (item.secondItem != null && item.secondItem.headSection != null)
				{
					PairedRecord endItem = item.secondItem.headSection.endItem;
					if (endItem != null && a == endItem.lps)
					{
						result = true;
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The keys to remove are gathered first, because removing from a Dictionary while enumerating
	/// it throws InvalidOperationException.
	/// </summary>
	private void PruneGroupIds()
	{
		List<string> list = new List<string>();
		foreach (string key in groupIds.Keys)
		{
			if (!groupsByName.Contains(key))
			{
				list.Add(key);
			}
		}
		if (list.Count <= 0)
		{
			return;
		}
		foreach (string item in list)
		{
			groupIds.Remove(item);
		}
	}

	/// <summary>
	/// Keeps only groups that have content and drops the names of the rest from b. If anything was
	/// dropped, PruneChildGroups clears the views that now point at missing groups. A null or empty
	/// list is left unchanged.
	/// </summary>
	public static void RemoveEmptyGroups(ref List<ModelGroup> a, Hashtable b)
	{
		if (a != null && a.Count > 0)
		{
			bool flag = false;
			List<ModelGroup> list = new List<ModelGroup>();
			foreach (ModelGroup item in a)
			{
				if (HasContent(item))
				{
					list.Add(item);
					continue;
				}
				b.Remove(item.GetName());
				flag = true;
			}
			if (flag)
			{
				PruneChildGroups(list, b);
			}
			a = list;
		}
	}

	/// <summary>
	/// A group has content when any one of Views, Shapes, Loops, Parts or Entities is non-empty.
	/// </summary>
	public static bool HasContent(ModelGroup a)
	{
		if (a.Views.Count <= 0 && a.Shapes.Count <= 0 && a.Loops.Count <= 0 && a.Parts.Count <= 0 && a.Entities.Count <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Removes each view whose label is no longer in b, then drops groups that this leaves empty.
	/// It recurses until a pass drops no group, because each removal can empty a parent. Example: A
	/// views B, B views C, and C is empty. After C is dropped, B loses its only view and is
	/// dropped, and then A follows unless it holds anything else.
	/// </summary>
	private static void PruneChildGroups(List<ModelGroup> a, Hashtable b)
	{
		List<ModelGroup> list = new List<ModelGroup>();
		foreach (ModelGroup item in a)
		{
			if (item.Views == null || item.Views.Count <= 0)
			{
				continue;
			}
			List<GeometryRecord> list2 = new List<GeometryRecord>();
			foreach (GeometryRecord item2 in item.Views)
			{
				if (!b.Contains(item2.GetLabel()))
				{
					list2.Add(item2);
				}
			}
			if (list2.Count > 0)
			{
				foreach (GeometryRecord item3 in list2)
				{
					item.Views.Remove(item3);
				}
			}
			if (!HasContent(item))
			{
				list.Add(item);
			}
		}
		if (list.Count <= 0)
		{
			return;
		}
		foreach (ModelGroup item4 in list)
		{
			a.Remove(item4);
			b.Remove(item4.GetName());
		}
		PruneChildGroups(a, b);
	}

	/// <summary>
	/// Sets a to the group whose name equals the root label. If no group matches, a keeps the value
	/// the caller passed and its Views are used.
	/// </summary>
	public void LinkGroups(ref ModelGroup a, GeometryRecord b, List<ModelGroup> c)
	{
		foreach (ModelGroup item in c)
		{
			if (item.GetName() == b.GetLabel())
			{
				a = item;
				a.lqb = item.lqb;
				break;
			}
		}
		foreach (GeometryRecord item2 in a.Views)
		{
			foreach (ModelGroup item3 in c)
			{
				if (item2.GetLabel() == item3.GetName())
				{
					// The copy holds the same Views, Parts and Shapes list objects as the source
					// group. Loops and Entities are not carried across.
					ModelGroup group = new ModelGroup();
					group.Views = item3.Views;
					group.Parts = item3.Parts;
					group.SetName(item3.GetName());
					group.Shapes = item3.Shapes;
					group.lqb = item3.lqb;
					// Children are kept unique by name, so a group viewed twice under one parent
					// is added once.
					if (IsChildMissing(a.Children, group.GetName()))
					{
						a.Children.Add(group);
					}
					if (group.Views.Count > 0)
					{
						LinkChildGroups(group, c);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a's matching children and their matching children within one call. It then recurses
	/// into each grandchild that has views of its own.
	/// </summary>
	private void LinkChildGroups(ModelGroup a, List<ModelGroup> b)
	{
		foreach (GeometryRecord item in a.Views)
		{
			foreach (ModelGroup item2 in b)
			{
				if (item.GetLabel() != item2.GetName())
				{
					continue;
				}
				ModelGroup group = new ModelGroup();
				group.Views = item2.Views;
				group.Parts = item2.Parts;
				group.SetName(item2.GetName());
				group.Shapes = item2.Shapes;
				group.lqb = item2.lqb;
				if (IsChildMissing(a.Children, group.GetName()))
				{
					a.Children.Add(group);
				}
				foreach (GeometryRecord item3 in group.Views)
				{
					foreach (ModelGroup item4 in b)
					{
						if (item3.GetLabel() == item4.GetName())
						{
							ModelGroup group2 = new ModelGroup();
							group2.Views = item4.Views;
							group2.Parts = item4.Parts;
							group2.SetName(item4.GetName());
							group2.Shapes = item4.Shapes;
							group2.lqb = item4.lqb;
							if (IsChildMissing(group.Children, group2.GetName()))
							{
								group.Children.Add(group2);
							}
							if (group2.Views.Count > 0)
							{
								LinkChildGroups(group2, b);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares names with ==, which is case-sensitive, whereas groupsByName ignores case.
	/// </summary>
	private bool IsChildMissing(List<ModelGroup> a, string b)
	{
		foreach (ModelGroup item in a)
		{
			if (item.GetName() == b)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With constraints present, the root is the last group, in the hashtable's key order, that is
	/// still visible and has views or shapes. Groups that AddInstances hid as children are
	/// therefore skipped. Without constraints it is simply the last group in b. If nothing matches,
	/// the label keeps its default.
	/// </summary>
	private void SelectRootLabel(GeometryRecord a, List<ModelGroup> b, List<ConstraintEntity> c)
	{
		if (c.Count > 0)
		{
			foreach (string key in groupsByName.Keys)
			{
				ModelGroup group = groupsByName[key] as ModelGroup;
				if (!group.GetIsHidden() && (group.Views.Count > 0 || group.GetShapes().Count > 0))
				{
					a.Label = group.GetName();
				}
			}
			return;
		}
		foreach (ModelGroup item in b)
		{
			a.Label = item.GetName();
		}
	}

	/// <summary>
	/// Same choice as the constraint overload, except that a visible group qualifies even when it
	/// has no views or shapes.
	/// </summary>
	private void SelectRootLabel(GeometryRecord a, List<ModelGroup> b, List<Binding> c)
	{
		if (c.Count > 0)
		{
			foreach (string key in groupsByName.Keys)
			{
				ModelGroup group = groupsByName[key] as ModelGroup;
				if (!group.GetIsHidden())
				{
					a.Label = group.GetName();
				}
			}
			return;
		}
		foreach (ModelGroup item in b)
		{
			a.Label = item.GetName();
		}
	}

	/// <summary>
	/// For each resolved entry whose targetLink carries bindings, finds the group whose id equals
	/// targetLink.lps and adds one placement record per binding. The record's label names the child
	/// group found through the binding's edge id.
	/// </summary>
	private void AddInstances(ref List<ModelGroup> a, List<GeometryRecord> b, List<ResolvedEntry> c)
	{
		foreach (ResolvedEntry item in c)
		{
			CompositeRecord targetLink = item.targetLink;
			if (targetLink == null || targetLink.TextList.Count <= 0)
			{
				continue;
			}
			foreach (ModelGroup item2 in a)
			{
				if (groupIds[item2.GetName()] != targetLink.lps)
				{
					continue;
				}
				foreach (Binding binding in targetLink.TextList)
				{
					GeometryRecord record = new GeometryRecord();
					ItemBinding itemBinding = binding.Target;
					CompositeRecord edge = itemBinding.Edge;
					int priority = -1;
					record.Label = FindGroupName(edge.lps, c, ref priority);
					record.Code = edge.lps;
					record.Priority = priority;
					record.SetTag(edge.lpu);
					// A non-blank tag taken from edge.lpu is used as it stands and is not
					// registered in instancesByName. Only a blank tag goes through RegisterName.
					if (record.GetTag().Trim() == string.Empty)
					{
						record.SetTag(RegisterName(ref record));
					}
					// The six arrays come from two frames, the binding's Source and its Target's
					// Face, with three arrays taken from each.
					double[] lox = binding.Source.gjj.jos();
					double[] lox2 = binding.Source.gjk.lox;
					double[] lox3 = binding.Source.gjl.lox;
					double[] lox4 = itemBinding.Face.gjj.jos();
					double[] lox5 = itemBinding.Face.gjk.lox;
					double[] lox6 = itemBinding.Face.gjl.lox;
					record.SetGeometry(lox, lox2, lox3, lox4, lox5, lox6);
					item2.Views.Add(record);
					b.Add(record);
					ModelGroup group = null;
					group = (groupsByName[record.Label] as ModelGroup);
					// Hiding the child group keeps SelectRootLabel from choosing it as the root.
					if (group != null && !group.GetIsHidden())
					{
						group.SetIsHidden(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// When isActive is false, kgg[0] is the parent group's id and kgg[1] is the child's. When it
	/// is true, the roles swap and the two frames are passed to SetGeometry in the opposite order.
	/// </summary>
	private void AddInstances(List<ConstraintEntity> a, List<ModelGroup> b, List<GeometryRecord> c, List<ResolvedEntry> d)
	{
		if (!sectionLoader.isActive)
		{
			foreach (ConstraintEntity item4 in a)
			{
				foreach (ModelGroup item5 in b)
				{
					int num = groupIds[item5.GetName()];
					if (item4.kgg[0] != num)
					{
						continue;
					}
					GeometryRecord record = new GeometryRecord();
					int priority = -1;
					record.Label = FindGroupName(item4.kgg[1], d, ref priority);
					record.Code = item4.kgg[1];
					// Priority here comes from the parent group's Depth, not from the value that
					// FindGroupName writes back.
					record.Priority = item5.Depth;
					record.SetTag(GetInstanceLabel(item4.lps));
					if (record.GetTag().Trim() == string.Empty)
					{
						record.SetTag(record.Label);
					}
					// RegisterName always runs in this overload, so a tag that is already taken
					// receives a serial suffix.
					record.SetTag(RegisterName(ref record));
					double[] lox = item4.kgn.eqf.gjj.jos();
					double[] lox2 = item4.kgn.eqf.gjk.lox;
					double[] lox3 = item4.kgn.eqf.gjl.lox;
					double[] lox4 = item4.kgn.eqg.gjj.jos();
					double[] lox5 = item4.kgn.eqg.gjk.lox;
					double[] lox6 = item4.kgn.eqg.gjl.lox;
					record.SetGeometry(lox, lox2, lox3, lox4, lox5, lox6);
					item5.Views.Add(record);
					c.Add(record);
					ModelGroup group = null;
					group = (groupsByName[record.Label] as ModelGroup);
					if (group != null)
					{
						// The instance takes its units from the child group it places.
						record.AngularUnits = group.AngularUnits;
						record.LinearUnits = group.LinearUnits;
						if (!group.GetIsHidden())
						{
							group.SetIsHidden(true);
						}
					}
				}
			}
			return;
		}
		foreach (ConstraintEntity item in a)
		{
			foreach (ModelGroup item2 in b)
			{
				int num2 = groupIds[item2.GetName()];
				if (item.kgg[1] != num2)
				{
					continue;
				}
				GeometryRecord record2 = new GeometryRecord();
				int priority2 = -1;
				record2.Label = FindGroupName(item.kgg[0], d, ref priority2);
				// In the reversed branch, a constraint whose child cannot be named adds no record
				// at all.
				if (!string.IsNullOrEmpty(record2.Label))
				{
					record2.Code = item.kgg[0];
					record2.Priority = priority2;
					record2.SetTag(GetInstanceLabel(item.lps));
					if (record2.GetTag().Trim() == string.Empty)
					{
						record2.SetTag(record2.Label);
					}
					record2.SetTag(RegisterName(ref record2));
					double[] lox7 = item.kgn.eqf.gjj.jos();
					double[] lox8 = item.kgn.eqf.gjk.lox;
					double[] lox9 = item.kgn.eqf.gjl.lox;
					double[] lox10 = item.kgn.eqg.gjj.jos();
					double[] lox11 = item.kgn.eqg.gjk.lox;
					double[] lox12 = item.kgn.eqg.gjl.lox;
					record2.SetGeometry(lox10, lox11, lox12, lox7, lox8, lox9);
					item2.Views.Add(record2);
					c.Add(record2);
					ModelGroup group2 = null;
					group2 = (groupsByName[record2.Label] as ModelGroup);
					if (group2 != null)
					{
						record2.AngularUnits = group2.AngularUnits;
						record2.LinearUnits = group2.LinearUnits;
						if (!group2.GetIsHidden())
						{
							group2.SetIsHidden(true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans every entry without stopping, so the last match wins. Within an entry, only the first
	/// non-null of secondaryTarget, targetLink, resultRef and cachedNode is compared with a. A
	/// match leads through primaryTarget's nodeSection, or else its sideSection, to a
	/// PatternRecord. That record's lps is written to c and used to look up the name. The result is
	/// null if nothing matched, and empty if no group has that Depth.
	/// </summary>
	private string FindGroupName(int a, List<ResolvedEntry> b, ref int c)
	{
		string result = null;
		int id = a;
		foreach (ResolvedEntry item in b)
		{
			CompositeRecord targetLink = item.targetLink;
			LayerGroup secondaryTarget = item.secondaryTarget;
			NodeReferenceGroup resultRef = item.resultRef;
			GroupReference cachedNode = item.cachedNode;
			IndexedSection section;
			if (secondaryTarget != null)
			{
				if (secondaryTarget.lps != id || (section = item.primaryTarget) == null)
				{
					continue;
				}
				PairedRecord nodeSection = section.nodeSection;
				ResolvableItem sideSection = section.sideSection;
				if (nodeSection != null)
				{
					ActivationState state = nodeSection.PrimaryLink;
					if (state != null)
					{
						PatternRecord pattern = state.iuk;
						if (pattern != null)
						{
							c = pattern.lps;
							result = GetGroupName(c);
						}
					}
				}
				else
				{
					if (sideSection == null)
					{
						continue;
					}
					ActivationState state2 = sideSection.resolvedTarget;
					if (state2 != null)
					{
						PatternRecord pattern2 = state2.iuk;
						if (pattern2 != null)
						{
							c = pattern2.lps;
							result = GetGroupName(c);
						}
					}
				}
				continue;
			}
			if (targetLink != null)
			{
				if (targetLink.lps != id || (section = item.primaryTarget) == null)
				{
					continue;
				}
				PairedRecord nodeSection2 = section.nodeSection;
				ResolvableItem sideSection2 = section.sideSection;
				if (nodeSection2 != null)
				{
					ActivationState state3 = nodeSection2.PrimaryLink;
					if (state3 != null)
					{
						PatternRecord pattern3 = state3.iuk;
						if (pattern3 != null)
						{
							c = pattern3.lps;
							result = GetGroupName(c);
						}
					}
				}
				else
				{
					if (sideSection2 == null)
					{
						continue;
					}
					ActivationState state4 = sideSection2.resolvedTarget;
					if (state4 != null)
					{
						PatternRecord pattern4 = state4.iuk;
						if (pattern4 != null)
						{
							c = pattern4.lps;
							result = GetGroupName(c);
						}
					}
				}
				continue;
			}
			if (resultRef != null)
			{
				if (resultRef.lps != id || (section = item.primaryTarget) == null)
				{
					continue;
				}
				PairedRecord nodeSection3 = section.nodeSection;
				ResolvableItem sideSection3 = section.sideSection;
				if (nodeSection3 != null)
				{
					ActivationState state5 = nodeSection3.PrimaryLink;
					if (state5 != null)
					{
						PatternRecord pattern5 = state5.iuk;
						if (pattern5 != null)
						{
							c = pattern5.lps;
							result = GetGroupName(c);
						}
					}
				}
				else
				{
					if (sideSection3 == null)
					{
						continue;
					}
					ActivationState state6 = sideSection3.resolvedTarget;
					if (state6 != null)
					{
						PatternRecord pattern6 = state6.iuk;
						if (pattern6 != null)
						{
							c = pattern6.lps;
							result = GetGroupName(c);
						}
					}
				}
				continue;
			}
			if (cachedNode != null && cachedNode.lps == id && (section = item.primaryTarget) != null)
			{
				PairedRecord nodeSection4 = section.nodeSection;
				ResolvableItem sideSection4 = section.sideSection;
				if (nodeSection4 != null)
				{
					ActivationState state7 = nodeSection4.PrimaryLink;
					if (state7 != null)
					{
						PatternRecord pattern7 = state7.iuk;
						if (pattern7 != null)
						{
							c = pattern7.lps;
							result = GetGroupName(c);
						}
					}
				}
				else if (sideSection4 != null)
				{
					ActivationState state8 = sideSection4.resolvedTarget;
					if (state8 != null)
					{
						PatternRecord pattern8 = state8.iuk;
						if (pattern8 != null)
						{
							c = pattern8.lps;
							result = GetGroupName(c);
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first group in the hashtable's key order whose Depth equals a, or an empty
	/// string if none does.
	/// </summary>
	private string GetGroupName(int a)
	{
		string result = string.Empty;
		foreach (string key in groupsByName.Keys)
		{
			ModelGroup group = groupsByName[key] as ModelGroup;
			if (group != null && group.Depth == a)
			{
				result = group.GetName();
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Like the other collectors, this appends to the list passed in without clearing it.
	/// </summary>
	private void CollectLayerGroups(ref List<Element2> a)
	{
		foreach (int key in entries.Keys)
		{
			Element2 element = entries[key] as Element2;
			if (element != null && element is LayerGroup)
			{
				a.Add(element);
			}
		}
	}

	private void CollectValueParsers(ref List<ValueParser> a)
	{
		foreach (int key in entries.Keys)
		{
			// Values that are not Element2 become null through the first cast and are skipped.
			ValueParser parser = entries[key] as Element2 as ValueParser;
			if (parser != null)
			{
				a.Add(parser);
			}
		}
	}

	private void CollectResolvedGroups(ref List<ResolvedGroup> a)
	{
		foreach (int key in entries.Keys)
		{
			ResolvedGroup group = entries[key] as Element2 as ResolvedGroup;
			if (group != null)
			{
				a.Add(group);
			}
		}
	}

	private void CollectBoundaryEntries(ref List<BoundaryEntry> a)
	{
		foreach (int key in entries.Keys)
		{
			BoundaryEntry boundary = entries[key] as Element2 as BoundaryEntry;
			if (boundary != null)
			{
				a.Add(boundary);
			}
		}
	}

	private void CollectParsedLineItems(ref List<ParsedLineItem> a)
	{
		foreach (int key in entries.Keys)
		{
			Element2 item = entries[key] as Element2;
			if (item is ParsedLineItem)
			{
				ParsedLineItem lineItem = item as ParsedLineItem;
				a.Add(lineItem);
			}
		}
	}

	private void CollectPatternRecords(ref List<PatternRecord> a)
	{
		foreach (int key in entries.Keys)
		{
			PatternRecord pattern = entries[key] as PatternRecord;
			if (pattern != null)
			{
				a.Add(pattern);
			}
		}
	}

	private void CollectBindings(ref List<Binding> a)
	{
		foreach (int key in entries.Keys)
		{
			Binding binding = entries[key] as Binding;
			if (binding != null)
			{
				a.Add(binding);
			}
		}
	}

	private void CollectCompositeRecords(ref List<CompositeRecord> a)
	{
		foreach (int key in entries.Keys)
		{
			CompositeRecord record = entries[key] as CompositeRecord;
			if (record != null)
			{
				a.Add(record);
			}
		}
	}

	private void CollectResolvedEntries(ref List<ResolvedEntry> a)
	{
		foreach (int key in entries.Keys)
		{
			ResolvedEntry entry = entries[key] as ResolvedEntry;
			if (entry != null)
			{
				a.Add(entry);
			}
		}
	}

	private void CollectIndexedSections(ref List<IndexedSection> a)
	{
		foreach (int key in entries.Keys)
		{
			IndexedSection section = entries[key] as IndexedSection;
			if (section != null)
			{
				a.Add(section);
			}
		}
	}

	private void CollectResolvableItems(ref List<ResolvableItem> a)
	{
		foreach (int key in entries.Keys)
		{
			ResolvableItem resolvable = entries[key] as ResolvableItem;
			if (resolvable != null)
			{
				a.Add(resolvable);
			}
		}
	}

	private void CollectPairedRecords(ref List<PairedRecord> a)
	{
		foreach (int key in entries.Keys)
		{
			PairedRecord paired = entries[key] as PairedRecord;
			if (paired != null)
			{
				a.Add(paired);
			}
		}
	}

	private void CollectActivationStates(ref List<ActivationState> a)
	{
		foreach (int key in entries.Keys)
		{
			ActivationState state = entries[key] as ActivationState;
			if (state != null)
			{
				a.Add(state);
			}
		}
	}

	private void CollectConstraints(ref List<ConstraintEntity> a)
	{
		foreach (int key in entries.Keys)
		{
			Element2 item = entries[key] as Element2;
			if (item is ConstraintEntity)
			{
				ConstraintEntity constraint = item as ConstraintEntity;
				a.Add(constraint);
			}
		}
	}

	/// <summary>
	/// Returns the list filled by LoadSections, which stays null until a load succeeds.
	/// </summary>
	public void GetDrawings(ref List<NodeGroup> a)
	{
		a = drawings;
	}

	/// <summary>
	/// Returns false, and skips every later step, when LoadConfiguration fails. On success the
	/// order matters: all entries are resolved before the drawings are traversed, and unitsInfo is
	/// created before ReadUnitsContext writes its note.
	/// </summary>
	private bool LoadSections(StringCollection a)
	{
		bool result = false;
		statusText = StringResolver.Lookup(966216353);
		sectionLoader = new SectionLoader();
		entries = new Hashtable();
		if (sectionLoader.LoadConfiguration(a, this, ref entries))
		{
			ReadHeader(sectionLoader.GetHeaderLines());
			ResolveAll();
			drawings = new List<NodeGroup>();
			foreach (Element2 item in sectionLoader.GetDataEntries())
			{
				NodeGroup group = item as NodeGroup;
				if (group != null && group.Children != null)
				{
					foreach (Element2 child in group.Children)
					{
						// Each child is traversed with its parent drawing as context. IndexedGroup
						// children are also given that context.
						child.Traverse(group);
						if (child is IndexedGroup)
						{
							IndexedGroup indexedGroup = child as IndexedGroup;
							indexedGroup.AssignContext(group);
						}
					}
				}
				if (group != null)
				{
					drawings.Add(group);
				}
			}
			CreateUnitsInfo(sectionLoader.GetExtraEntries());
			primaryEntry = sectionLoader.primaryEntry;
			ReadUnitsContext();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Only a non-empty list replaces headerLines. The last header line is checked for a resolver
	/// string, and if it lacks it, the status text changes.
	/// </summary>
	private void ReadHeader(List<string> a)
	{
		if (a != null && a.Count > 0)
		{
			headerLines = a;
			string text = headerLines[headerLines.Count - 1];
			if (text != null && !text.Contains(StringResolver.Lookup(966216383)))
			{
				statusText = StringResolver.Lookup(966216347);
			}
		}
	}

	/// <summary>
	/// Type checks are made in a fixed order, and the first type that matches the primary entry
	/// supplies the note from its lpu and a GroupNode. The units element is the GroupNode's third
	/// child when there are more than two children, and otherwise its second. Example: three
	/// children give index 2, and two children give index 1.
	/// </summary>
	private void ReadUnitsContext()
	{
		GroupReference groupReference = primaryEntry as GroupReference;
		CompositeRecord compositeRecord = primaryEntry as CompositeRecord;
		NodeReferenceGroup nodeReferenceGroup = primaryEntry as NodeReferenceGroup;
		LayerGroup layerGroup = primaryEntry as LayerGroup;
		BracketedListNode bracketedListNode = primaryEntry as BracketedListNode;
		if (compositeRecord != null || nodeReferenceGroup != null || layerGroup != null || groupReference != null || bracketedListNode != null)
		{
			GroupNode groupNode = null;
			if (compositeRecord != null)
			{
				GetUnitsInfo().SetNote(compositeRecord.lpu);
				groupNode = (compositeRecord.Reference as GroupNode);
			}
			else if (nodeReferenceGroup != null)
			{
				GetUnitsInfo().SetNote(nodeReferenceGroup.lpu);
				groupNode = (nodeReferenceGroup.root as GroupNode);
			}
			else if (layerGroup != null)
			{
				GetUnitsInfo().SetNote(layerGroup.lpu);
				groupNode = (layerGroup.Target as GroupNode);
			}
			else if (groupReference != null)
			{
				GetUnitsInfo().SetNote(groupReference.lpu);
				groupNode = (groupReference.parent as GroupNode);
			}
			else if (bracketedListNode != null)
			{
				GetUnitsInfo().SetNote(bracketedListNode.lpu);
				groupNode = (bracketedListNode.resultNode as GroupNode);
			}
			if (groupNode != null)
			{
				List<Element2> children = groupNode.Children;
				if (children != null)
				{
					if (children.Count > 2)
					{
						ReadUnits(children[2]);
					}
					else
					{
						ReadUnits(children[1]);
					}
				}
			}
		}
		else
		{
			// Reached when the primary entry is none of the five types, so the units keep their
			// previous values.
			statusText = StringResolver.Lookup(966216302);
		}
	}

	private void ReadUnits(Element2 a)
	{
		if (a != null)
		{
			ScaleSource scaleSource = a as ScaleSource;
			if (scaleSource != null)
			{
				unitEntities = new List<ContainerEntity>();
				scaleSource.GetResolvedSlots(ref unitEntities);
			}
			ApplyUnits();
		}
	}

	/// <summary>
	/// The last slot that passes the first test becomes the linear entity, and the last slot that
	/// holds an edge child becomes the angular entity. Both calls share one scale variable by ref,
	/// so angular resolution starts from whatever value linear resolution left, not from a fresh
	/// 1.0.
	/// </summary>
	private void ApplyUnits()
	{
		double scale = 1.0;
		ContainerEntity linearEntity = null;
		ContainerEntity angularEntity = null;
		for (int i = 0; i < unitEntities.Count; i++)
		{
			if (unitEntities[i].__n4a8740da9a9568c3cecc4f6c())
			{
				linearEntity = unitEntities[i];
			}
			else if (unitEntities[i].ContainsEdgeChild())
			{
				angularEntity = unitEntities[i];
			}
		}
		ApplyLinearUnits(linearEntity, ref scale);
		ApplyAngularUnits(angularEntity, ref scale);
	}

	private void ApplyAngularUnits(ContainerEntity a, ref double b)
	{
		SetAngularUnits(a.ResolveAngularUnits(ref b));
		AngularScale = b;
	}

	private void ApplyLinearUnits(ContainerEntity a, ref double b)
	{
		SetLinearUnits(a.ResolveLinearUnits(ref b));
		LinearScale = b;
	}

	/// <summary>
	/// Every Element2 resolves first, and ColorOverride entries then resolve in a second pass,
	/// after all the others. Any exception ends the resolution without propagating, and
	/// LoadSections carries on.
	/// </summary>
	private void ResolveAll()
	{
		try
		{
			List<int> list = new List<int>();
			foreach (int key in entries.Keys)
			{
				Element2 element = entries[key] as Element2;
				ColorOverride colorOverride = entries[key] as ColorOverride;
				if (element != null)
				{
					element.ResolveState();
				}
				if (colorOverride != null)
				{
					list.Add(key);
				}
			}
			foreach (int item in list)
			{
				ColorOverride colorOverride2 = entries[item] as ColorOverride;
				if (colorOverride2 != null)
				{
					colorOverride2.ResolveState();
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Wraps each SignatureNode, GroupNode2 and SampleNode entry in an AnalysisModel; other entries
	/// are ignored.
	/// </summary>
	private void BuildBodies()
	{
		bodies = new List<AnalysisModel>();
		foreach (int key in entries.Keys)
		{
			Element2 element = entries[key] as Element2;
			if (element is SignatureNode)
			{
				AnalysisModel item = new AnalysisModel(element as SignatureNode);
				bodies.Add(item);
			}
			else if (element is GroupNode2)
			{
				AnalysisModel item2 = new AnalysisModel(element as GroupNode2);
				bodies.Add(item2);
			}
			else if (element is SampleNode)
			{
				AnalysisModel item3 = new AnalysisModel(element as SampleNode);
				bodies.Add(item3);
			}
		}
	}

	private void BuildSolids()
	{
		solids = new List<Entity2>();
		foreach (int key in entries.Keys)
		{
			LinkSection section = entries[key] as Element2 as LinkSection;
			if (section != null)
			{
				Entity2 item = new Entity2(section);
				solids.Add(item);
			}
		}
	}

	/// <summary>
	/// Returns the head-section label of the first item pair whose constraint has lps a, or an
	/// empty string. On an empty string, callers fall back to the record's label.
	/// </summary>
	private string GetInstanceLabel(int a)
	{
		string result = string.Empty;
		foreach (IndexedItemPair item in itemPairs)
		{
			ConstraintEntity firstItem = item.firstItem;
			if (firstItem != null && firstItem.lps == a)
			{
				IndexedSection secondItem = item.secondItem;
				if (secondItem != null && secondItem.headSection != null)
				{
					result = secondItem.headSection.GetLabel();
					break;
				}
			}
		}
		return result;
	}

	private void CollectItemPairs()
	{
		foreach (int key in entries.Keys)
		{
			Element2 element = entries[key] as Element2;
			if (element != null && element is IndexedItemPair)
			{
				IndexedItemPair item = element as IndexedItemPair;
				itemPairs.Add(item);
			}
		}
	}

	/// <summary>
	/// Uses a direct cast, so a value in entries that is not Element2 throws InvalidCastException
	/// instead of being skipped as in the other collectors.
	/// </summary>
	private void AddResolvedEntries(List<ResolvedEntry> a)
	{
		foreach (int key in entries.Keys)
		{
			Element2 item = (Element2)entries[key];
			if (item != null && item is ResolvedEntry)
			{
				ResolvedEntry entry = item as ResolvedEntry;
				a.Add(entry);
			}
		}
	}

	/// <summary>
	/// Registers the tag if it is non-blank and not yet taken. Otherwise it asks MakeNameUnique for
	/// a suffixed tag and tries once more. A blank tag, or one still taken, throws. Example: if
	/// "Bolt" is taken, the record becomes "Bolt" plus the resolver separator plus the next serial.
	/// </summary>
	internal string RegisterName(ref GeometryRecord a)
	{
		string result = string.Empty;
		if (!instancesByName.ContainsKey(a.GetTag()) && a.GetTag().Trim() != string.Empty)
		{
			instancesByName.Add(a.GetTag(), a);
			result = a.GetTag();
		}
		else
		{
			MakeNameUnique(ref a);
			if (!instancesByName.ContainsKey(a.GetTag()) && a.GetTag().Trim() != string.Empty)
			{
				instancesByName.Add(a.GetTag(), a);
				result = a.GetTag();
			}
			else
			{
				throw new Exception(StringResolver.Lookup(966216271));
			}
		}
		return result;
	}

	/// <summary>
	/// A blank tag is left unchanged, so RegisterName then throws. The serial comes from
	/// GeometryRecord.NextSerial.
	/// </summary>
	internal void MakeNameUnique(ref GeometryRecord a)
	{
		string text = a.GetTag();
		int num = -1;
		if (!(text.Trim() != string.Empty) || instancesByName[text] == null)
		{
			return;
		}
		num = GeometryRecord.NextSerial();
		a.SetTag(text + StringResolver.Lookup(966160199) + num.ToString());
	}

	/// <summary>
	/// Lazy fields start as null so that the getters build them on first use. Several static
	/// counters shared with other types are reset here, so creating a loader restarts them for
	/// every user.
	/// </summary>
	public ModelLoader()
	{
		sectionLoader = null;
		entries = null;
		solids = null;
		bodies = null;
		unitEntities = null;
		groups = null;
		annotations = null;
		pathGroups = null;
		layerGroups = new List<Element2>();
		lineItems = new List<ParsedLineItem>();
		instances = new List<GeometryRecord>();
		patternRecords = null;
		activationStates = null;
		pairedRecords = null;
		resolvableItems = null;
		indexedSections = null;
		resolvedEntries = null;
		drawings = null;
		idCounter = 0;
		// Group names match ignoring case, here and in groupIds.
		groupsByName = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		instancesByName = new Dictionary<string, GeometryRecord>(StringComparer.OrdinalIgnoreCase);
		idCounter = 0;
		itemPairs = new List<IndexedItemPair>();
		groupIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		ValueTextHelper.Substituted = false;
		ModelExporter.nextId = 1;
		GeometryRecord.CreatedCount = 0;
		idCounter = 0;
		Element2.lqa = 0;
	}

	/// <summary>
	/// Returns -1 before Load has created the section loader.
	/// </summary>
	public int GetStartIndex()
	{
		if (sectionLoader != null)
		{
			return sectionLoader.currentSection;
		}
		return -1;
	}

	public int GetEndIndex()
	{
		if (sectionLoader != null)
		{
			return sectionLoader.lineIndex;
		}
		return -1;
	}

	/// <summary>
	/// boundaryEntries is filled by GetAssemblies or ResolveAssemblies, so one of them must run
	/// first.
	/// </summary>
	public int GetHatchCount()
	{
		return boundaryEntries.Count;
	}

	public linearUnitsType GetLinearUnits()
	{
		return linearUnits;
	}

	public void SetLinearUnits(linearUnitsType a)
	{
		linearUnits = a;
	}

	public angularUnitsType GetAngularUnits()
	{
		return angularUnits;
	}

	public void SetAngularUnits(angularUnitsType a)
	{
		angularUnits = a;
	}

	public EntryReader GetUnitsInfo()
	{
		return unitsInfo;
	}

	public void SetUnitsInfo(EntryReader a)
	{
		unitsInfo = a;
	}

	/// <summary>
	/// The static Element2.lqa counter is reset before every load.
	/// </summary>
	public bool Load(StringCollection a)
	{
		Element2.lqa = 0;
		return LoadSections(a);
	}

	public void GetSolids(ref List<Entity2> a)
	{
		if (solids == null)
		{
			BuildSolids();
		}
		a = solids;
	}

	private void GetCurves(ref List<ImportedCurve> a)
	{
		if (curves == null)
		{
			BuildCurves();
		}
		a = curves;
	}

	/// <summary>
	/// Builds one ReportWriter4 per ValueParser, and adds it even when the parser has no reference
	/// or no items. Each signature node becomes an AnalysisModel whose kind is set by the first
	/// type test its ReturnNode passes, falling back to ya. Its section results are then collected
	/// into the same writer.
	/// </summary>
	public void CollectNodeTrees(List<ReportWriter4> a)
	{
		if (nodeTrees != null)
		{
			a = nodeTrees;
			return;
		}
		foreach (int key in entries.Keys)
		{
			Element2 element = entries[key] as Element2;
			if (!(element is ValueParser))
			{
				continue;
			}
			ValueParser parser = element as ValueParser;
			ReportWriter4 writer = new ReportWriter4();
			ComponentListParser reference = parser.Reference;
			if (reference != null)
			{
				SignatureNode[] items;
				reference.CopyItems(out items);
				if (items.Length != 0)
				{
					foreach (SignatureNode node in items)
					{
						AnalysisModel model = new AnalysisModel();
						if (node != null)
						{
							Element2 returnNode = node.ReturnNode;
							if (returnNode is BoundaryRecord)
							{
								model.hjr(EntityKind.yb);
							}
							else if (returnNode is ReferenceEntry2)
							{
								model.hjr(EntityKind.yc);
							}
							else if (returnNode is NurbsSurfaceSection)
							{
								model.hjr(EntityKind.yd);
							}
							else if (returnNode is ValueRecord)
							{
								model.hjr(EntityKind.ye);
							}
							else if (returnNode is ScaledFrame)
							{
								model.hjr(EntityKind.yf);
							}
							else if (returnNode is CoordinateRecord2)
							{
								model.hjr(EntityKind.yg);
							}
							else if (returnNode is ShapeRecord)
							{
								model.hjr(EntityKind.yh);
							}
							else if (returnNode is TracedValue)
							{
								model.hjr(EntityKind.yi);
							}
							else if (returnNode is ValueTracker)
							{
								model.hjr(EntityKind.yj);
							}
							else
							{
								model.hjr(EntityKind.ya);
							}
							writer.Items.Add(model);
							CollectSectionResults(node, model, writer);
						}
					}
				}
			}
			a.Add(writer);
		}
	}

	/// <summary>
	/// Builds everything only while groups is null. When constraints, bindings or line items exist,
	/// groups are built only if layer groups or bindings are present. Otherwise, value parsers,
	/// resolved groups or boundary entries lead to ModelGroup.ImportScene. If neither case builds
	/// anything, groups stays null and the caller receives null.
	/// </summary>
	public void GetAssemblies(ref List<ModelGroup> a)
	{
		if (groups == null)
		{
			patternRecords = new List<PatternRecord>();
			activationStates = new List<ActivationState>();
			pairedRecords = new List<PairedRecord>();
			resolvableItems = new List<ResolvableItem>();
			indexedSections = new List<IndexedSection>();
			resolvedEntries = new List<ResolvedEntry>();
			valueParsers = new List<ValueParser>();
			resolvedGroups = new List<ResolvedGroup>();
			boundaryEntries = new List<BoundaryEntry>();
			bindings = new List<Binding>();
			List<CompositeRecord> list = new List<CompositeRecord>();
			CollectValueParsers(ref valueParsers);
			CollectResolvedGroups(ref resolvedGroups);
			CollectBoundaryEntries(ref boundaryEntries);
			CollectLayerGroups(ref layerGroups);
			CollectParsedLineItems(ref lineItems);
			CollectPatternRecords(ref patternRecords);
			CollectActivationStates(ref activationStates);
			CollectPairedRecords(ref pairedRecords);
			CollectResolvableItems(ref resolvableItems);
			CollectIndexedSections(ref indexedSections);
			CollectResolvedEntries(ref resolvedEntries);
			CollectBindings(ref bindings);
			CollectCompositeRecords(ref list);
			List<ConstraintEntity> list2 = new List<ConstraintEntity>();
			CollectConstraints(ref list2);
			if (list2.Count > 0 || bindings.Count > 0 || lineItems.Count > 0)
			{
				if (layerGroups.Count > 0 || bindings.Count > 0)
				{
					BuildGroups(patternRecords);
				}
			}
			else if (valueParsers.Count > 0 || resolvedGroups.Count > 0 || boundaryEntries.Count > 0)
			{
				groups = new List<ModelGroup>();
				ModelGroup.ImportScene(entries, groups, GetLinearUnits(), GetAngularUnits(), groupIds, groupsByName);
			}
		}
		a = groups;
	}
}
