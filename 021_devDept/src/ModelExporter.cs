/*
 * Writes a text export made of numbered records to one static StreamWriter. Each record takes a
 * fresh id from a static counter, and later records cite earlier ones by those ids, so the order
 * of writes fixes the numbering. Callers pass data in through the Set/Assign methods and then call
 * ExportModel, which checks its inputs, writes the header, writes model groups and then node
 * groups, and ends with the footer. Model groups take three passes: geometry and block ids, then
 * per-view placements and shape representations, then links from parent shapes to nested shapes.
 * Name- and id-keyed Hashtables carry ids from one pass to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

internal sealed class ModelExporter : LoaderBase
{

	#region Constructors

	/// <summary>
	/// Static, so it is shared by every instance, and each constructor call replaces it; all Write
	/// helpers read it through GetOutput.
	/// </summary>
	private static StreamWriter output = null;
	/// <summary>
	/// Record id counter shared by all instances; NextId returns it and then increments it, and the
	/// constructor resets it to 1.
	/// </summary>
	internal static int nextId = 1;
	internal static Dictionary<int, int> primaryIdMap = new Dictionary<int, int>();
	internal static Dictionary<int, int> secondaryIdMap = new Dictionary<int, int>();
	/// <summary>
	/// Set to an empty list in the constructor so WriteNodeGroups can read Count without a null
	/// check.
	/// </summary>
	private List<NodeGroup> nodeGroups;

	public void SetSolids(List<ModelGroup> groups)
	{
		this.modelGroups = groups;
	}

	public void SetVertices(List<AnalysisModel> models)
	{
		this.analysisModels = models;
	}

	public void AssignComponents(List<NodeGroup> groups)
	{
		this.nodeGroups = groups;
	}

	public void SetEntityLists(List<List<Entity2>> lists)
	{
		this.entityLists = lists;
	}

	private List<ModelGroup> modelGroups;
	private List<List<Entity2>> entityLists;
	private List<AnalysisModel> analysisModels;
	private string headerName;
	/// <summary>
	/// Case-insensitive map from group name to the id its items were mapped under (or a bare
	/// reserved id for hidden groups); the second pass resolves view labels through it.
	/// </summary>
	private Hashtable blockIds;
	/// <summary>
	/// Record id to its item id list, read when a block is first placed so WriteMap can list its
	/// items.
	/// </summary>
	private Hashtable blockItems;
	private Hashtable mappedRecords;
	private string lastError = StringResolver.Lookup(966216353);
	/// <summary>
	/// Placement-pair id to block id for views of non-nested groups; entries are removed as mapped
	/// items consume them.
	/// </summary>
	private Hashtable placementBlocks;
	/// <summary>
	/// Record id to report id, handed by ref to ReportWriter2.WriteReport; WriteRelationship
	/// unboxes entries for both of its ids.
	/// </summary>
	private Hashtable reportIds;
	/// <summary>
	/// Placement-pair id to the composite key "parent, separator, label, separator, pair id" for
	/// views that name a group with views; the third pass rebuilds the key to find the pair.
	/// </summary>
	private Hashtable nestedPlacements;
	/// <summary>
	/// Group name to the shape representation id written for it in the second pass; the third pass
	/// looks up parent and child here.
	/// </summary>
	private Hashtable shapeIds;
	/// <summary>
	/// Group name to the mapped record id of a group with views, so its shape representation can be
	/// linked back to it.
	/// </summary>
	private Hashtable groupRecords;
	private int reportId;
	private int currentId;
	/// <summary>
	/// Created lazily by TryAddMappedName; it holds block names that already had their item map
	/// written.
	/// </summary>
	private List<string> mappedNames;
	/// <summary>
	/// Names of groups that have views, in first-pass order; a view whose label is in this list
	/// points at another group, not at a plain block.
	/// </summary>
	private List<string> nestedNames;

	public ModelExporter(string name, StreamWriter writer)
	{
		this.headerName = name;
		output = writer;
		this.blockIds = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
		this.blockItems = new Hashtable();
		this.mappedRecords = new Hashtable();
		this.placementBlocks = new Hashtable();
		this.reportIds = new Hashtable();
		this.nestedPlacements = new Hashtable();
		this.shapeIds = new Hashtable();
		this.groupRecords = new Hashtable();
		this.nestedNames = new List<string>();
		this.mappedNames = null;
		this.nodeGroups = new List<NodeGroup>();
		// Restarts numbering so each export's ids begin at 1; because the counter is static, this
		// also affects any other live exporter.
		nextId = 1;
	}

	#endregion

	#region Methods

	public bool ExportModel(string srce, string destdotnet, string assemblyversion, string assemblycomments, linearUnitsType linunits, angularUnitsType angunits)
	{
		return this.Export(srce, destdotnet, assemblyversion, assemblycomments, linunits, angunits);
	}

	/// <summary>
	/// Returns false without writing anything if CanExport fails. Once the header is attempted, the
	/// finally block writes the footer even when the body throws. True is returned only when no
	/// exception escapes.
	/// </summary>
	private bool Export(string srce, string destdotnet, string assemblyversion, string assemblycomments, linearUnitsType linunits, angularUnitsType angunits)
	{

		if (!this.CanExport())
		{
			return false;
		}

		try
		{
			this.WriteFileHeader(srce, destdotnet, assemblyversion, assemblycomments);
			this.WriteBody(linunits, angunits);
		}
		finally
		{
			ReportWriter5.WriteFooter();
		}

		return true;

	}

	private void WriteBody(linearUnitsType linunits, angularUnitsType angunits)
	{
		// Model groups come first, so their records get the lower ids; node groups are always
		// attempted, and that method checks its own count.
		if (this.modelGroups != null && this.modelGroups.Count > 0)
		{
			this.WriteModelGroups(linunits, angunits);
		}
		this.WriteNodeGroups(linunits, angunits);
	}

	/// <summary>
	/// Each node group's Children and Groups are written and summarised in a group record that
	/// lists their ids, while childIds and groupIds gather ids across all groups. After that loop,
	/// the gathered group ids get a curve record wrapped in a shape record, and the gathered child
	/// ids get an assembly record placed at an identity frame. Items are written in a second loop,
	/// so their ids follow all of these. A false from ReportProgress returns at once and leaves the
	/// output partly written.
	/// </summary>
	private void WriteNodeGroups(linearUnitsType linunits, angularUnitsType angunits)
	{
		if (this.nodeGroups.Count > 0)
		{
			List<int> ids;
			string curveRecord;
			string shapeRecord;
			int index;
			string childRecord;
			string groupRecord;
			string assemblyRecord;
			string itemRecord;
			List<int> childIds = new List<int>();
			List<int> groupIds = new List<int>();
			int unitsId, curveId;
			string unitsText;
			int assemblyId;
			string groupText, childText;
			List<int> itemIds;
			string itemText;
			foreach (NodeGroup group in this.nodeGroups)
			{
				if (group.Children != null)
				{
					ids = this.CountEntityRecords(group.Children);
					if (ids.Count > 0)
					{
						for (index = 0; index < ids.Count; index++)
						{
							childIds.Add(ids[index]);
							// One progress call per id; a false here ends the whole method before
							// this group's record is written.
							if (!ReportProgress(index, ids.Count))
							{
								return;
							}
						}
						string childList = string.Empty;
						ValueTextHelper.AppendPrefixedIntList(ids, ref childList);

						childText = string.Empty;
						childRecord = string.Empty;
						BeginRecord(StringResolver.Lookup(966212882), ref childRecord);
						childText = string.Format(StringResolver.Lookup(966214692), group.Name, group.Label, childList);
						childRecord += childText;
						childRecord += ValueTextHelper.DefaultText;
						GetOutput().WriteLine(childRecord);
						// Marks the step as finished; the return value is ignored.
						ReportProgress(100, 100);
					}
				}
				if (group.Groups != null)
				{
					ids = this.WriteVertexRecords(group.Groups);
					if (ids.Count > 0)
					{
						for (index = 0; index < ids.Count; index++)
						{
							groupIds.Add(ids[index]);
							if (!ReportProgress(index, ids.Count))
							{
								return;
							}
						}
						string groupList = string.Empty;
						ValueTextHelper.AppendPrefixedIntList(ids, ref groupList);
						groupText = string.Empty;
						groupRecord = string.Empty;
						BeginRecord(StringResolver.Lookup(966212882), ref groupRecord);
						groupText = string.Format(StringResolver.Lookup(966214692), group.Name, group.Label, groupList);
						groupRecord += groupText;
						groupRecord += ValueTextHelper.DefaultText;
						GetOutput().WriteLine(groupRecord);
						ReportProgress(100, 100);
					}
				}
			}
			// A single curve record lists every gathered id; for example, ids [12, 15] go into
			// curve record 20, and the shape record that follows lists only [20].
			if (groupIds.Count > 0)
			{
				List<int> curveIds = new List<int>();
				unitsId = UnitsReportWriter.WriteUnitsHeader(linunits, angunits);
				string groupList = string.Empty;
				curveRecord = string.Empty;
				ValueTextHelper.AppendPrefixedIntList(groupIds, ref groupList);
				curveId = BeginRecord(StringResolver.Lookup(966211510), ref curveRecord);
				curveRecord = curveRecord + groupList + StringResolver.Lookup(966162395);
				unitsText = StringResolver.Lookup(966140020) + Convert.ToString(unitsId);
				curveRecord += unitsText;
				curveRecord += ValueTextHelper.DefaultText;
				GetOutput().WriteLine(curveRecord);
				// Registers the curve record in reportIds under a fixed name.
				RegisterReport(curveId, StringResolver.Lookup(966175978));
				curveIds.Add(curveId);
				shapeRecord = string.Empty;
				BeginRecord(StringResolver.Lookup(966210574), ref shapeRecord);
				string curveList = string.Empty;
				ValueTextHelper.AppendPrefixedIntList(curveIds, ref curveList);
				shapeRecord = shapeRecord + curveList + StringResolver.Lookup(966162395);
				unitsText = StringResolver.Lookup(966140020) + Convert.ToString(unitsId);
				shapeRecord += unitsText;
				shapeRecord += ValueTextHelper.DefaultText;
				GetOutput().WriteLine(shapeRecord);
			}
			if (childIds.Count > 0)
			{
				string childList = string.Empty;
				assemblyRecord = string.Empty;
				ValueTextHelper.AppendPrefixedIntList(childIds, ref childList);
				assemblyId = BeginRecord(StringResolver.Lookup(966214666), ref assemblyRecord);
				assemblyRecord += childList;
				assemblyRecord += ValueTextHelper.DefaultText;
				GetOutput().WriteLine(assemblyRecord);
				// Origin at zero with Z axis (0,0,1) and X axis (1,0,0), which is the identity
				// frame.
				CoordinateFrame frame = new CoordinateFrame(new double[3], new double[3] { 0, 0, 1 }, new double[3] { 1, 0, 0 });
				int frameId = frame.WriteFrame();
				WriteContextShape(assemblyId, frameId, linunits, angunits);
			}
			foreach (NodeGroup group in this.nodeGroups)
			{
				if (group.Items != null)
				{
					itemIds = this.WriteEntityRecords(group.Items, linunits, angunits);
					if (itemIds.Count > 0)
					{
						string itemList = string.Empty;
						ValueTextHelper.AppendPrefixedIntList(itemIds, ref itemList);
						itemText = string.Empty;
						itemRecord = string.Empty;
						BeginRecord(StringResolver.Lookup(966212882), ref itemRecord);
						itemText = string.Format(StringResolver.Lookup(966214692), group.Name, group.Label, itemList);
						itemRecord += itemText;
						itemRecord += ValueTextHelper.DefaultText;
						GetOutput().WriteLine(itemRecord);
						ReportProgress(100, 100);
					}
				}
			}
		}
	}

	/// <summary>
	/// A ModelGroup with no views has each shape written through WriteReport. recordIds grows per
	/// shape and WriteMappedRecord runs after every shape, so three shapes give three calls with 1,
	/// 2 and 3 ids. A ModelGroup with views adds nothing. A BoundaryEntry writes one record and a
	/// units record. Other element types are ignored.
	/// </summary>
	public List<int> WriteEntityRecords(List<Element2> elements, linearUnitsType linunits, angularUnitsType angunits)
	{
		ModelGroup group;
		List<int> recordIds = new List<int>();
		List<int> references = new List<int>();
		List<int> result = new List<int>();
		int lastId;
		BoundaryEntry entry;
		int entryId, colorId, entryColorId;
		foreach (Element2 element in elements)
		{
			recordIds.Clear();
			references.Clear();
			if (element is ModelGroup)
			{
				group = (ModelGroup)element;
				if (group.Views.Count == 0)
				{
					// Stays -1 when the group has no shapes, and that value then goes to
					// WriteDefinition if a color is set.
					lastId = -1;
					if (group.Shapes.Count > 0)
					{
						foreach (ReportWriter4 shape in group.Shapes)
						{
							shape.WriteReport(group.GetName(), references, ref lastId, linunits, angunits);
							recordIds.Add(lastId);
							result.Add(lastId);
							this.currentId = UnitsReportWriter.WriteMappedRecord(recordIds, this.mappedRecords, false, group.LinearUnits, group.AngularUnits);
						}
					}

					// A first color component of -1 skips the color record; otherwise the color is
					// tied to lastId, the last shape written.
					if (group.Color[0] != -1)
					{
						colorId = ReportWriter3.WriteColorReport(group.Color);
						WriteDefinition(colorId, lastId);
					}
				}
			}
			else if (element is BoundaryEntry)
			{
				entry = (BoundaryEntry)element;
				entryId = -1;
				entry.Write(string.Empty, references, ref entryId);
				recordIds.Add(entryId);
				result.Add(entryId);
				this.currentId = UnitsReportWriter.WriteUnitsRecord(recordIds, linunits, angunits);

				if (entry.Color[0] != -1)
				{
					entryColorId = ReportWriter3.WriteColorReport(entry.Color);
					WriteDefinition(entryColorId, entryId);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// foreach casts each element to AnalysisModel, so an element of another type throws
	/// InvalidCastException. Each model gets a curve-set record holding its point, then a record
	/// that cites that curve set.
	/// </summary>
	public List<int> WriteVertexRecords(IList<Element2> elements)
	{
		StreamWriter writer;
		writer = GetOutput();
		List<int> result = new List<int>();
		int curveSetId, recordId;
		string record;
		foreach (AnalysisModel model in elements)
		{
			curveSetId = 0;
			this.WriteCurveSet(ref curveSetId, model);
			record = string.Empty;
			// The id is reserved here, before the color definition that cites it, so that
			// definition's line comes before this record's line.
			recordId = BeginRecord(StringResolver.Lookup(966215656), ref record);
			var reference = StringResolver.Lookup(966215625) + Convert.ToString(curveSetId);
			var body = string.Format(StringResolver.Lookup(966215622), reference, curveSetId);
			if (model.Color[0] != -1)
			{
				int colorId = ReportWriter3.WriteColorReport(model.Color);
				WriteDefinition(colorId, recordId);
			}

			record += body;
			writer.WriteLine(record);
			result.Add(recordId);
		}

		return result;
	}

	/// <summary>
	/// Despite the name, this writes one record per recognised element type, adds a definition that
	/// links the element's color to it, and returns the new ids in input order.
	/// </summary>
	public List<int> CountEntityRecords(List<Element2> elements)
	{
		int recordId = 0;
		List<int> result = new List<int>();
		ParsedDimension dimension;
		PairedVectorTask task;
		Arc2 arc;
		ParsedReference reference;
		ParsedSolidItem solidItem;
		RunSegmentParser segmentParser;
		ParsedItemList itemList;
		Cylinder cylinder;
		PlaneEntity plane;
		ImportedCurve curve;
		List<Entity2> faces;
		int colorId;
		foreach (Element2 element in elements)
		{
			// Written before the type dispatch, so an element of an unrecognised type still leaves
			// this color record behind even though it is skipped below.
			colorId = ReportWriter3.WriteThresholdReport(element.Color, 0.5);
			if (element is ControlPoint)
			{
				recordId = ControlPoint.Write(((ControlPoint)element).GetPosition());
			}
			else if (element is ParsedDimension)
			{
				dimension = element as ParsedDimension;
				if (dimension != null)
				{
					recordId = dimension.Write();
				}
			}
			else if (element is PairedVectorTask)
			{
				task = element as PairedVectorTask;
				if (task != null)
				{
					recordId = task.Execute(true);
				}
			}
			else if (element is Arc2)
			{
				arc = element as Arc2;
				if (arc != null)
				{
					recordId = arc.Write();
				}
			}
			else if (element is FaceSource)
			{
				FaceSource source = (FaceSource)element;
				faces = new List<Entity2>();
				source.GetFaces(ref faces);
				// The outer list holds exactly one face list, so the loop runs once and recordId
				// comes from that single WriteFaces call.
				List<List<Entity2>> faceLists = new List<List<Entity2>>();
				faceLists.Add(faces);
				foreach (List<Entity2> faceList in faceLists)
				{
					recordId = FaceSource.WriteFaces(faceList);
				}
			}
			else if (element is ParsedReference)
			{
				reference = element as ParsedReference;
				if (reference != null)
				{
					recordId = reference.LogIndexResolution();
				}
			}
			else if (element is ParsedSolidItem)
			{
				solidItem = element as ParsedSolidItem;
				if (solidItem != null)
				{
					recordId = solidItem.PrintSummary();
				}
			}
			else if (element is RunSegmentParser)
			{
				segmentParser = element as RunSegmentParser;
				if (segmentParser != null)
				{
					recordId = segmentParser.PrintReport();
				}
			}
			else if (element is ParsedItemList)
			{
				itemList = element as ParsedItemList;
				if (itemList != null)
				{
					recordId = itemList.Write();
				}
			}
			else if (element is Cylinder)
			{
				cylinder = element as Cylinder;
				if (cylinder != null)
				{
					recordId = cylinder.Write();
				}
			}
			else if (element is PlaneEntity)
			{
				plane = element as PlaneEntity;
				if (plane != null)
				{
					recordId = plane.WriteSummary();
				}
			}
			else if (element is ImportedCurve)
			{
				curve = element as ImportedCurve;
				if (curve != null)
				{
					recordId = curve.Save();
				}
			}
			else
			{
				// Unrecognised types get no definition and add no id to the result.
				continue;
			}

			WriteDefinition(colorId, recordId);
			result.Add(recordId);
		}

		return result;
	}

	private void WriteModelGroups(linearUnitsType linunits, angularUnitsType angunits)
	{
		ModelGroup group;
		int itemId;
		List<int> items, references;
		int index, colorId;
		bool hasViews;
		int count;
		// Hashtable.Add throws ArgumentException if two groups share a name.
		var groupsByName = new Hashtable();
		foreach (ModelGroup named in this.modelGroups)
		{
			groupsByName.Add(named.GetName(), named);
		}

		// May replace or shrink the list by ref, which is why null and empty are checked again.
		ModelLoader.RemoveEmptyGroups(ref this.modelGroups, groupsByName);
		if (this.modelGroups == null || this.modelGroups.Count < 1)
		{
			return;
		}
		references = new List<int>();

		int lastId = -1;

		// True if any group has views; it is passed to WriteMappedRecord and decides whether block
		// records are registered as reports, which WriteRelationship needs later.
		hasViews = false;
		foreach (ModelGroup candidate in this.modelGroups)
		{
			if (candidate.Views.Count > 0)
			{
				hasViews = true;
				break;
			}
		}
		count = this.modelGroups.Count;
		for (index = 0; index < count; index++)
		{
			group = this.modelGroups[index];
			items = new List<int>();

			// Pass one, groups with views: the name goes into nestedNames, every shape and loop is
			// written with no emptiness filter, and the items are mapped and listed at placement
			// 0.
			if (group.Views.Count > 0)
			{
				this.nestedNames.Add(group.GetName());
				if (group.Shapes.Count > 0)
				{
					foreach (ReportWriter4 shape in group.Shapes)
					{
						shape.WriteReport(group.GetName(), references, ref lastId, linunits, angunits);
						itemId = lastId;
						items.Add(itemId);
						if (shape.Color[0] != -1)
						{
							colorId = ReportWriter3.WriteColorReport(shape.Color);
							WriteDefinition(colorId, itemId);
						}
					}
				}

				if (group.Loops.Count > 0)
				{
					foreach (BoundaryEntry loop in group.Loops)
					{
						loop.Write(group.GetName(), references, ref lastId);
						itemId = lastId;
						items.Add(itemId);
						if (loop.Color[0] != -1)
						{
							colorId = ReportWriter3.WriteColorReport(loop.Color);
							WriteDefinition(colorId, itemId);
						}
					}
				}
				if (items.Count > 0)
				{
					this.currentId = UnitsReportWriter.WriteMappedRecord(items, this.mappedRecords, hasViews, group.LinearUnits, group.AngularUnits);
					WriteMap(this.currentId, 0, items, linunits, angunits);

					if (!this.groupRecords.Contains(group.GetName()))
					{
						this.groupRecords.Add(group.GetName(), this.currentId);
					}
				}
			}
			else
			{
				// Groups without views write only shapes whose root group has entries and loops
				// that have edges.
				if (group.Shapes.Count > 0)
				{
					foreach (ReportWriter4 shape in group.Shapes)
					{
						if (shape.RootGroup.GetEntries().Count > 0)
						{
							shape.WriteReport(group.GetName(), references, ref lastId, linunits, angunits);
							itemId = lastId;
							items.Add(itemId);
							if (shape.Color[0] != -1)
							{
								colorId = ReportWriter3.WriteColorReport(shape.Color);
								WriteDefinition(colorId, itemId);
							}
						}
					}
				}

				if (group.Loops.Count > 0)
				{
					foreach (BoundaryEntry loop in group.Loops)
					{
						if (loop.Edges.Count > 0)
						{
							loop.Write(group.GetName(), references, ref lastId);
							itemId = lastId;
							items.Add(itemId);
							if (loop.Color[0] != -1)
							{
								colorId = ReportWriter3.WriteColorReport(loop.Color);
								WriteDefinition(colorId, itemId);
							}
						}
					}
				}
				if (items.Count > 0)
				{
					if (!group.GetIsHidden())
					{
						this.currentId = UnitsReportWriter.WriteMappedRecord(items, this.mappedRecords, hasViews, group.LinearUnits, group.AngularUnits);
					}
					else if (group.GetIsHidden())
					{
						// A hidden group only reserves an id; nothing is written under it here,
						// but it still goes into blockIds, so views can refer to it.
						this.currentId = NextId();
					}

					// The first group with a given name (case-insensitive) wins, and later ones do
					// not overwrite it.
					if (!this.blockIds.Contains(group.GetName()))
					{
						this.blockIds.Add(group.GetName(), this.currentId);
						if (!this.blockItems.Contains(this.currentId))
						{
							this.blockItems.Add(this.currentId, items);
							if (hasViews)
							{
								RegisterReport(this.currentId, group.GetName());
							}
						}
					}
				}

				// A shape with secondary items is written again, then tied to an identity
				// placement through its own shape representation, and a record links the group
				// name, that representation and the shape's latest id.
				foreach (ReportWriter4 shape in group.Shapes)
				{
					if (shape.SecondaryItems.Count > 0)
					{
						shape.WriteReport(group.GetName(), references, ref lastId, linunits, angunits);
						double[] origin = new double[3];
						double[] axisZ = new double[3] { 0, 0, 1 };
						double[] axisX = new double[3] { 1, 0, 0 };
						List<int> placements = new List<int>();
						int placementId = this.WritePlacement(origin, axisZ, axisX);
						placements.Add(placementId);
						this.currentId = this.WriteShapeRepresentation(ref placements, linunits, angunits);
						int recordId = NextId();
						string line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
						string body = string.Format(StringResolver.Lookup(966215595), group.GetName(), this.currentId, lastId);
						line += body;
						GetOutput().WriteLine(line);
					}
				}
				// Progress is checked only on this branch, after each group without views.
				if (!ReportProgress(index, count))
				{
					return;
				}
			}
		}

		int blockId, placementBlock, mappedId;
		string label, viewLabel;
		bool isNested;
		List<int> placementIds;
		// Pass two: every view gets source and target placements and a pair record. The pair goes
		// either into nestedPlacements or into placementBlocks, depending on whether the label
		// names a group with views.
		for (index = 0; index < count; index++)
		{
			group = this.modelGroups[index];
			if (group.Views.Count > 0)
			{
				placementIds = new List<int>();
				foreach (GeometryRecord view in group.Views)
				{
					label = string.Empty;
					double[] targetOrigin = new double[3];
					double[] targetAxisZ = new double[3];
					double[] targetAxisX = new double[3];
					double[] sourceOrigin = new double[3];
					double[] sourceAxisZ = new double[3];
					double[] sourceAxisX = new double[3];
					view.TryGetGeometry(ref label, ref sourceOrigin, ref sourceAxisZ, ref sourceAxisX, ref targetOrigin, ref targetAxisZ, ref targetAxisX);
					// Overwrites the label that TryGetGeometry filled in, so matching always uses
					// the view's own Label.
					label = view.Label;
					int sourcePlacement = this.WritePlacement(sourceOrigin, sourceAxisZ, sourceAxisX);
					placementIds.Add(sourcePlacement);
					int targetPlacement = this.WritePlacement(targetOrigin, targetAxisZ, targetAxisX);
					int placementPair = this.WritePlacementPair(sourcePlacement, targetPlacement);
					isNested = false;
					foreach (string nestedName in this.nestedNames)
					{
						if (nestedName == label)
						{
							string key = group.GetName() + StringResolver.Lookup(966165507) + label + StringResolver.Lookup(966165507) + placementPair.ToString();
							this.nestedPlacements.Add(placementPair, key);
							isNested = true;
							break;
						}
					}
					if (!isNested)
					{
						// A non-nested label must be a key in blockIds, or unboxing the missing
						// value throws.
						blockId = (int)this.blockIds[label];
						this.placementBlocks.Add(placementPair, blockId);
						// Only the first placement of a block name writes its item map, at that
						// view's target placement and units.
						if (this.TryAddMappedName(label))
						{
							List<int> blockItemIds = (List<int>)this.blockItems[blockId];
							WriteMap(blockId, targetPlacement, blockItemIds, view.LinearUnits, view.AngularUnits);
						}
					}
				}
				foreach (string nestedName in this.nestedNames)
				{
					// Every group with views was added to nestedNames in pass one, so this matches
					// for each such group.
					if (nestedName == group.GetName())
					{
						string groupName = group.GetName();
						// Lists the source placements of all of this group's views, in view order.
						int shapeId = WriteShapeRepresentation(ref placementIds, group.LinearUnits, group.AngularUnits);
						if (this.groupRecords.Contains(group.GetName()))
						{
							int groupRecord = (int)this.groupRecords[group.GetName()];
							int recordId = NextId();
							string line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
							string body = string.Format(StringResolver.Lookup(966215595), group.GetName(), shapeId, groupRecord);
							line += body;
							GetOutput().WriteLine(line);
						}
						// Hashtable.Add throws if two groups with views share a name.
						this.shapeIds.Add(group.GetName(), shapeId);
						RegisterReport(shapeId, groupName);
						for (int viewIndex = 0; viewIndex < group.Views.Count; viewIndex++)
						{
							viewLabel = group.Views[viewIndex].Label;
							isNested = false;
							foreach (string other in this.nestedNames)
							{
								if (other == viewLabel)
								{
									isNested = true;
									break;
								}
							}
							if (isNested == false)
							{
								blockId = (int)this.blockIds[viewLabel];
								placementBlock = this.FindPlacement(blockId);
								// Removed so the next view of the same block picks a different
								// pair; if none is found, -1 is used as the placement.
								this.placementBlocks.Remove(placementBlock);
								mappedId = this.WriteMappedItem(shapeId, blockId, placementBlock);
								// Needs report entries for shapeId (registered just above) and
								// blockId (registered in pass one, because hasViews is true here).
								this.WriteRelationship(mappedId, shapeId, blockId, group.Views[viewIndex].GetTag());
							}
						}
					}
				}
			}
			if (!ReportProgress(index, count))
			{
				return;
			}
		}

		ReportProgress(100, 100);

		// Pass three: for each parent view that names a group with views, rebuild the composite
		// key to find and consume its placement pair, then link the parent and child shape
		// representations.
		foreach (ModelGroup parent in this.modelGroups)
		{
			if (parent.Views.Count > 0)
			{
				for (int viewIndex = 0; viewIndex < parent.Views.Count; viewIndex++)
				{
					viewLabel = parent.Views[viewIndex].Label;

					foreach (string nestedName in this.nestedNames)
					{
						if (nestedName == viewLabel)
						{
							// Stays -1 when no stored key matches, and it is then written as the
							// placement.
							int placementKey = -1;
							foreach (int key in this.nestedPlacements.Keys)
							{
								string stored = (string)this.nestedPlacements[key];
								string expected = parent.GetName() + StringResolver.Lookup(966165507) + nestedName + StringResolver.Lookup(966165507) + key.ToString();
								if (stored == expected)
								{
									placementKey = key;
									this.nestedPlacements.Remove(key);
									break;
								}
							}
							int parentShape = (int)this.shapeIds[parent.GetName()];
							int childShape = (int)this.shapeIds[nestedName];
							mappedId = this.WriteMappedItem(parentShape, childShape, placementKey);
							this.WriteRelationship(mappedId, parentShape, childShape, parent.Views[viewIndex].GetTag());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear scan by value that returns the first matching pair id, or -1 when the block has no
	/// unused pair.
	/// </summary>
	private int FindPlacement(int blockId)
	{
		foreach (int key in this.placementBlocks.Keys)
		{
			if ((int)this.placementBlocks[key] == blockId)
			{
				return key;
			}
		}
		return -1;
	}

	/// <summary>
	/// Writes a representation map between the two reports, a transformation citing that map, and
	/// then a record joining the mapped item and the transformation. Both ids must already be keys
	/// of reportIds, or unboxing throws. It always returns true.
	/// </summary>
	private bool WriteRelationship(int mappedId, int parentId, int childId, string tag)
	{
		string line, body;
		int parentReport = (int)reportIds[parentId];
		int childReport = (int)this.reportIds[childId];
		int mapId = WriteRepresentationMap(parentReport, childReport, tag);
		int transformId = WriteTransformation(mapId);
		int recordId = NextId();
		line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
		body = string.Format(StringResolver.Lookup(966215480), mappedId, transformId);
		line += body;
		GetOutput().WriteLine(line);
		return true;
	}

	private int WriteTransformation(int mapId)
	{
		int recordId = NextId();
		string line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
		string body = string.Format(StringResolver.Lookup(966215393), mapId);
		line += body;
		GetOutput().WriteLine(line);
		return recordId;
	}

	private int WriteRepresentationMap(int parentReport, int childReport, string tag)
	{
		int recordId = NextId();
		string line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
		string body = string.Format(StringResolver.Lookup(966215389), tag, parentReport, childReport);
		line += body;
		GetOutput().WriteLine(line);
		return recordId;
	}

	private int WriteMappedItem(int parentId, int childId, int placementId)
	{
		int recordId = NextId();
		string line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
		// The format gets the child before the parent, the reverse of the parameter order.
		string body = string.Format(StringResolver.Lookup(966215270), childId, parentId, placementId);
		line += body;
		GetOutput().WriteLine(line);
		return recordId;
	}

	/// <summary>
	/// Returns false for names in nestedNames and for names already mapped, and true (recording the
	/// name) on first sight; for example, "A" gives true and then false.
	/// </summary>
	private bool TryAddMappedName(string name)
	{
		foreach (string nestedName in this.nestedNames)
		{
			if (nestedName == name)
			{
				return false;
			}
		}
		if (this.mappedNames == null)
		{
			this.mappedNames = new List<string>();
			this.mappedNames.Add(name);
			return true;
		}
		bool found = false;
		foreach (string mappedName in this.mappedNames)
		{
			if (mappedName == name)
			{
				found = true;
				break;
			}
		}
		if (found == false)
		{
			this.mappedNames.Add(name);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes a new units header on every call and then a record that lists the given ids; the list
	/// passed in is not changed.
	/// </summary>
	private int WriteShapeRepresentation(ref List<int> ids, linearUnitsType linunits, angularUnitsType angunits)
	{
		string record = string.Empty;
		int unitsId = UnitsReportWriter.WriteUnitsHeader(linunits, angunits);
		int recordId = BeginRecord(StringResolver.Lookup(966210574), ref record);
		string list = string.Empty;
		ValueTextHelper.AppendPrefixedIntList(ids, ref list);
		record = record + list + StringResolver.Lookup(966162395);
		string units = StringResolver.Lookup(966140020) + Convert.ToString(unitsId);
		record += units;
		record += ValueTextHelper.DefaultText;
		GetOutput().WriteLine(record);
		return recordId;
	}

	private int WriteContextShape(int shapeId, int frameId, linearUnitsType linunits, angularUnitsType angunits)
	{
		string record = string.Empty;
		// The record id is reserved before WriteUnitsHeader is called, but the line is written
		// after it.
		int recordId = BeginRecord(StringResolver.Lookup(966214132), ref record);
		int representation = UnitsReportWriter.WriteUnitsHeader(linunits, angunits);

		record = record + StringResolver.Lookup(966188881) + frameId.ToString() + StringResolver.Lookup(966182089) + shapeId.ToString() + StringResolver.Lookup(966192984) + Convert.ToString(representation);
		record += ValueTextHelper.DefaultText;

		GetOutput().WriteLine(record);
		return recordId;
	}

	/// <summary>
	/// Writes a line under an id the caller already reserved, so no new id is taken here apart from
	/// those the units header may use. The separator goes after every id except the last, so [4, 7,
	/// 9] becomes prefix4 sep prefix7 sep prefix9, and an empty list gives empty text.
	/// </summary>
	private void WriteMap(int recordId, int placementId, List<int> ids, linearUnitsType linunits, angularUnitsType angunits)
	{
		string list = string.Empty;
		int index;
		string entry;
		for (index = 0; index < ids.Count; index++)
		{
			if (ids.Count == 1 || index == ids.Count - 1)
			{
				entry = StringResolver.Lookup(966140020) + Convert.ToString(ids[index]);
			}
			else
			{
				entry = StringResolver.Lookup(966140020) + Convert.ToString(ids[index]) + StringResolver.Lookup(966162395);
			}
			list += entry;
		}
		string line = StringResolver.Lookup(966140020) + Convert.ToString(recordId) + StringResolver.Lookup(966165523);
		int representation = UnitsReportWriter.WriteUnitsHeader(linunits, angunits);
		string body = string.Format(StringResolver.Lookup(966214002), placementId, list, representation);
		line += body;
		GetOutput().WriteLine(line);
	}

	/// <summary>
	/// Writes a point and two directions, then a placement record citing the three ids. The first
	/// and last characters of the list text are dropped, which needs at least two characters.
	/// </summary>
	private int WritePlacement(double[] origin, double[] axisZ, double[] axisX)
	{
		string list, record;
		int pointId = ControlPoint.Write(origin);
		int axisZId = 0;
		this.WriteDirection(axisZ, ref axisZId);
		int axisXId = 0;
		this.WriteDirection(axisX, ref axisXId);

		record = string.Empty;
		int recordId = BeginRecord(StringResolver.Lookup(966216881), ref record);
		List<int> ids = new List<int>();
		ids.Add(pointId);
		ids.Add(axisZId);
		ids.Add(axisXId);
		list = string.Empty;
		ValueTextHelper.AppendPrefixedIntList(ids, ref list);
		list = list.Remove(0, 1);
		list = list.Remove(list.Length - 1, 1);
		record += list;
		record += ValueTextHelper.DefaultText;
		GetOutput().WriteLine(record);

		return recordId;
	}

	private void WriteDirection(double[] vector, ref int recordId)
	{
		double x;
		double y;
		double z;
		x = vector[0];
		y = vector[1];
		z = vector[2];
		recordId = NextId();
		// Invariant culture keeps the decimal separator the same whatever the machine's locale;
		// the vector needs at least three elements.
		string record = string.Format(StringResolver.Lookup(966216984), recordId,
			x.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat),
			y.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat),
			z.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));
		GetOutput().WriteLine(record);
	}

	private int WritePlacementPair(int sourcePlacement, int targetPlacement)
	{
		StreamWriter writer = GetOutput();

		int recordId = NextId();
		// The target placement comes before the source in the format arguments.
		string record = string.Format(StringResolver.Lookup(966213936), recordId, targetPlacement, sourcePlacement);
		writer.WriteLine(record);
		return recordId;
	}

	private int WriteDefinition(int definitionId, int itemId)
	{
		StreamWriter writer = GetOutput();
		// With no writer, this returns 0 before reserving an id, so numbering does not move.
		if (writer == null)
		{
			return 0;
		}
		string record = string.Empty;
		int recordId = BeginRecord(StringResolver.Lookup(966205755), ref record);
		string body = string.Format(StringResolver.Lookup(966205697), definitionId, itemId);
		record += body;
		record += ValueTextHelper.DefaultText;
		writer.WriteLine(record);
		return recordId;
	}

	/// <summary>
	/// The curve set always lists one id, the model's point; recordId comes back through ref.
	/// </summary>
	private void WriteCurveSet(ref int recordId, AnalysisModel model)
	{
		List<int> ids = new List<int>();
		int pointId = 0;
		model.WritePoint(ref pointId);
		ids.Add(pointId);
		string record = string.Empty;
		recordId = BeginRecord(StringResolver.Lookup(966213801), ref record);
		string list = string.Empty;
		ValueTextHelper.AppendPrefixedIntList(ids, ref list);
		record += list;
		record += ValueTextHelper.DefaultText;
		GetOutput().WriteLine(record);
	}

	/// <summary>
	/// Reserves an id and returns it with the record text started but not written; callers append
	/// the body and write the line. With nextId at 5, this returns 5, and the next call gets 6.
	/// </summary>
	internal static int BeginRecord(string label, ref string record)
	{
		int recordId = NextId();
		string prefix = StringResolver.Lookup(966140020) + System.Convert.ToString(recordId) + StringResolver.Lookup(966165523);

		string text = label;

		record = prefix + text;

		return recordId;
	}

	internal static int NextId()
	{
		return nextId++;
	}

	/// <summary>
	/// Sets lastError and fails when there is no writer, or when all four inputs are null. Since
	/// the constructor sets nodeGroups to an empty list, the second check fails only after
	/// AssignComponents(null).
	/// </summary>
	private bool CanExport()
	{
		if (output == null)
		{
			lastError = StringResolver.Lookup(966213822);
			return false;
		}

		if (this.modelGroups == null && this.entityLists == null && this.analysisModels == null && this.nodeGroups == null)
		{
			lastError = StringResolver.Lookup(966213774);
			return false;
		}

		return true;
	}

	private void WriteFileHeader(string srce, string destdotnet, string assemblyversion, string assemblycomments)
	{
		ReportWriter5.WriteHeader(this.headerName, srce, destdotnet, assemblyversion, assemblycomments);
	}

	/// <summary>
	/// ReportWriter2 gets reportIds by ref here, and WriteRelationship later unboxes report ids
	/// from that table for both of its record ids.
	/// </summary>
	private void RegisterReport(int recordId, string name)
	{
		this.reportId = ReportWriter2.WriteReport(name, recordId, ref this.reportIds);
		ReportWriter2.LogMessage(this.reportId, recordId);
	}

	internal static StreamWriter GetOutput()
	{
		return output;
	}

	/// <summary>
	/// On a miss, TryGetValue sets the out value, and so the ref argument, to 0.
	/// </summary>
	internal static bool TryGetPrimaryId(int key, ref int value)
	{
		return primaryIdMap.TryGetValue(key, out value);
	}

	internal static bool TryGetSecondaryId(int key, ref int value)
	{
		return secondaryIdMap.TryGetValue(key, out value);
	}

	#endregion
}
