/*
 * Writes a model out as a stream of numbered entity lines: a header, content drawn from several
 * optional input lists, and a footer. Callers set the lists through the Set methods and then call
 * Export. RunExport checks CanExport, writes the header, then runs the content writers in a fixed
 * order: model builders, geometry groups, segment groups, model wrappers, entity groups. Every
 * record takes its id from one counter through NextId or WriteEntity, and later records cite
 * earlier ids, so the order of writes decides which references can be formed. Hashtables carry
 * names, representation ids, product ids and transform ids between the three passes of
 * WriteModelBuilders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using StepTranslator;
using devDept.Geometry;

#pragma warning disable 0108
#region StepExporter
/// <summary>
/// Step File Exporter
/// </summary>
internal sealed class StepExporter : LoaderBase
{
	#region Variables

	/// <summary>
	/// Destination for every line. GetWriter hands it to the helper writers so they share this
	/// exporter's id counter.
	/// </summary>
	private StreamWriter writer;
	private List<ModelBuilder> modelBuilders;
	private List<PointGroup> segmentGroups;
	private List<List<GeometryEntry>> geometryGroups;
	private List<ModelWrapper> modelWrappers;
	private List<Element2> elements;
	private List<EntityGroup> entityGroups;

	/// <summary>
	/// Next id to hand out. It starts at 1 and only grows, so ids are unique within one export.
	/// </summary>
	private int entityCount;
	private string fileName;

	/// <summary>
	/// Maps a part name to its representation id, ignoring case. It is filled in the first pass of
	/// WriteModelBuilders and read when parts are placed. The first builder with a given name keeps
	/// the entry.
	/// </summary>
	private Hashtable idsByName;
	/// <summary>
	/// Maps a part's representation id to the item ids written for it. The placement pass reads it
	/// back to write the placed representation.
	/// </summary>
	private Hashtable itemsById;
	/// <summary>
	/// Passed to UnitsReport.WriteEntry on each call, so entries made by earlier calls are visible
	/// to later ones.
	/// </summary>
	private Hashtable unitsContexts;
	/// <summary>
	/// Maps a transform id to the part representation it places. FindTransformKey searches it by
	/// value, and each match is removed once it is used.
	/// </summary>
	private Hashtable transformTargets;
	/// <summary>
	/// Maps a representation id to its product id. ResultReport.WriteReport fills it, and
	/// WriteRelationship reads both ends of a link from it.
	/// </summary>
	private Hashtable productIds;
	/// <summary>
	/// Holds a key for each transform that places a sub-assembly, built from parent name, child
	/// name and transform id. The last pass of WriteModelBuilders consumes these keys.
	/// </summary>
	private Hashtable pendingAssemblyLinks;
	/// <summary>
	/// Maps an assembly name to the representation built from its placements. Parent and child are
	/// both looked up here when sub-assemblies are linked.
	/// </summary>
	private Hashtable assemblyRepresentations;
	/// <summary>
	/// Maps an assembly name to the representation of the assembly's own geometry, if it has any.
	/// </summary>
	private Hashtable groupRepresentations;

	private int lastProductId;
	private int lastRepresentationId;

	/// <summary>
	/// Stays null until the first call to MarkPlaced, which creates it.
	/// </summary>
	private List<string> placedNames;
	/// <summary>
	/// Names of builders that have groups, in list order. Name tests against this list use the
	/// case-sensitive ==.
	/// </summary>
	private List<string> assemblyNames;

	/// <summary>
	/// Reset by CanExport to a reason when the export cannot start.
	/// </summary>
	private string status = StringResources.GetString(923144200);

	#endregion

	#region Constructor
	/// <summary>
	/// Only entityGroups gets a list here. The other inputs stay null until their setters run, and
	/// the id counter starts at 1.
	/// </summary>
	public StepExporter(string fileName, StreamWriter writer)
	{
		this.fileName = fileName;
		this.writer = writer;

		// The case-insensitive comparer makes names that differ only in case share one entry.
		this.idsByName = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
		this.itemsById = new Hashtable();
		this.unitsContexts = new Hashtable();
		this.transformTargets = new Hashtable();
		this.productIds = new Hashtable();
		this.pendingAssemblyLinks = new Hashtable();
		this.assemblyRepresentations = new Hashtable();
		this.groupRepresentations = new Hashtable();

		this.assemblyNames = new List<string>();
		this.placedNames = null;

		this.entityGroups = new List<EntityGroup>();

		this.entityCount = 1;
	}

	private List<EntityGroup> GetEntityGroups()
	{
		return entityGroups;
	}

	private void AssignEntityGroups(List<EntityGroup> value)
	{
		entityGroups = value;
	}

	public void SetModelBuilders(List<ModelBuilder> value)
	{
		this.modelBuilders = value;
	}

	public void SetModelWrappers(List<ModelWrapper> value)
	{
		this.modelWrappers = value;
	}

	private void SetSegmentGroups(List<PointGroup> value)
	{
		this.segmentGroups = value;
	}

	private void SetElements(List<Element2> value)
	{
		this.elements = value;
	}

	public void SetEntityGroups(List<EntityGroup> value)
	{
		this.entityGroups = value;
	}

	public void SetGeometryGroups(List<List<GeometryEntry>> value)
	{
		this.geometryGroups = value;
	}
	#endregion

	/// <summary>
	/// Returns false only when CanExport refuses. An exception thrown while writing propagates to
	/// the caller instead of turning into false.
	/// </summary>
	public bool Export(string headerField1, string headerField2, string headerField3, string headerField4, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		return RunExport(headerField1, headerField2, headerField3, headerField4, linearUnits, angularUnits);
	}

	#region Export
	/// <summary>
	/// The finally block writes the footer even when the header or content writers throw, and the
	/// exception still reaches the caller.
	/// </summary>
	private bool RunExport(string headerField1, string headerField2, string headerField3, string headerField4, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		if (!this.CanExport())
		{
			return false;
		}

		try
		{
			this.WriteHeader(headerField1, headerField2, headerField3, headerField4);
			this.WriteContent(linearUnits, angularUnits);
		}
		finally
		{
			ReportWriter2.WriteFooter(this.GetWriter());
		}

		return true;
	}

	/// <summary>
	/// The order of these calls fixes the order of ids in the output. Model builders are skipped
	/// when the list is null or empty; each later writer runs its own guard, or, for the entity
	/// groups, its own empty check.
	/// </summary>
	private void WriteContent(linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		if (modelBuilders != null && modelBuilders.Count > 0)
		{
			WriteModelBuilders(linearUnits, angularUnits);
		}

		WriteGeometryGroups();
		WriteSegmentGroups();
		WriteModelWrappers(linearUnits, angularUnits);
		WriteEntityGroups(linearUnits, angularUnits);
	}

	/// <summary>
	/// Works in three stages. First, for each group, it writes its children and its dimensions,
	/// each followed by a group line citing the new ids. Then it writes one shared record over all
	/// dimension ids, and one set over all child ids. Last, it writes an annotation group line per
	/// group. If ReportProgress returns false inside the per-reference loops, the whole method
	/// returns and leaves the output partial.
	/// </summary>
	private void WriteEntityGroups(linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		if (this.entityGroups.Count == 0)
		{
			return;
		}

		List<int> childRefs = new List<int>();
		List<int> dimensionRefs = new List<int>();

		foreach (EntityGroup group in this.entityGroups)
		{
			if (group.Children != null)
			{
				// The children are written first so that their ids exist before the group line
				// cites them.
				List<int> refs = WriteChildren(group.Children);
				if (refs.Count > 0)
				{
					for (int k = 0; k < refs.Count; k++)
					{
						childRefs.Add(refs[k]);
						if (!this.ReportProgress(k, refs.Count))
						{
							return;
						}
					}

					string refsText = string.Empty;
					StepValueHelper.AppendEntityReferences(refs, ref refsText);
					string line = string.Empty;
					// WriteEntity reserves an id for the group line. Nothing later refers to that
					// id, so it is not kept.
					WriteEntity(StringResources.GetString(923166733), ref line);
					line += string.Format(StringResources.GetString(923143557), group.Caption, group.Label2, refsText);
					line += StringResources.GetString(923167892);
					this.GetWriter().WriteLine(line);
					this.ReportProgress(100, 100);
				}
			}

			if (group.Dimensions != null)
			{
				List<int> refs = WriteDimensions(group.Dimensions);
				if (refs.Count > 0)
				{
					for (int k = 0; k < refs.Count; k++)
					{
						dimensionRefs.Add(refs[k]);
						if (!this.ReportProgress(k, refs.Count))
						{
							return;
						}
					}

					string refsText = string.Empty;
					StepValueHelper.AppendEntityReferences(refs, ref refsText);
					string line = string.Empty;
					WriteEntity(StringResources.GetString(923166733), ref line);
					line += string.Format(StringResources.GetString(923143557), group.Caption, group.Label2, refsText);
					line += StringResources.GetString(923167892);
					this.GetWriter().WriteLine(line);
					this.ReportProgress(100, 100);
				}
			}
		}

		// Dimension ids from every group go into a single item record. That record gets a product
		// report and a one-item representation, and both use the same units record.
		if (dimensionRefs.Count > 0)
		{
			// The units record is written first, so its id is lower than the records that cite it.
			int unitsRef = UnitsReport.WriteUnits(linearUnits, angularUnits, this);

			string dimensionsText = string.Empty;
			string itemLine = string.Empty;
			StepValueHelper.AppendEntityReferences(dimensionRefs, ref dimensionsText);
			int itemRef = WriteEntity(StringResources.GetString(923147888), ref itemLine);
			itemLine = itemLine + dimensionsText + StringResources.GetString(923167762);
			itemLine += StringResources.GetString(923148023) + Convert.ToString(unitsRef);
			itemLine += StringResources.GetString(923167892);
			this.GetWriter().WriteLine(itemLine);

			WriteProductReport(itemRef, StringResources.GetString(923143535));

			// The representation wraps only the combined item record, not the single dimensions.
			List<int> representationItems = new List<int>();
			representationItems.Add(itemRef);

			string representationLine = string.Empty;
			WriteEntity(StringResources.GetString(923143520), ref representationLine);
			string itemsText = string.Empty;
			StepValueHelper.AppendEntityReferences(representationItems, ref itemsText);
			representationLine = representationLine + itemsText + StringResources.GetString(923167762);
			representationLine += StringResources.GetString(923148023) + Convert.ToString(unitsRef);
			representationLine += StringResources.GetString(923167892);
			this.GetWriter().WriteLine(representationLine);
		}

		// Child ids from every group are gathered into one set. A definition record then cites the
		// set and a freshly written units record.
		if (childRefs.Count > 0)
		{
			string childrenText = string.Empty;
			string setLine = string.Empty;
			StepValueHelper.AppendEntityReferences(childRefs, ref childrenText);
			int setRef = WriteEntity(StringResources.GetString(923143489), ref setLine);
			setLine += childrenText;
			setLine += StringResources.GetString(923167892);
			this.GetWriter().WriteLine(setLine);

			int unitsRef = UnitsReport.WriteUnits(linearUnits, angularUnits, this);
			// The set id and units id are placed into the definition text before WriteEntity gives
			// the line its own id, which is the higher of the three.
			string definition = StringResources.GetString(923143459) + setRef.ToString() + StringResources.GetString(923143426) + unitsRef.ToString() + StringResources.GetString(923167892);
			string entryLine = string.Empty;
			WriteEntity(definition, ref entryLine);
			this.GetWriter().WriteLine(entryLine);
		}

		// Annotations are handled in a separate loop after the combined records. Their ids join
		// neither childRefs nor dimensionRefs.
		foreach (EntityGroup group in this.entityGroups)
		{
			if (group.Annotations != null)
			{
				List<int> refs = WriteAnnotations(group.Annotations, linearUnits, angularUnits);
				if (refs.Count > 0)
				{
					string refsText = string.Empty;
					StepValueHelper.AppendEntityReferences(refs, ref refsText);
					string line = string.Empty;
					WriteEntity(StringResources.GetString(923166733), ref line);
					line += string.Format(StringResources.GetString(923143557), group.Caption, group.Label2, refsText);
					line += StringResources.GetString(923167892);
					this.GetWriter().WriteLine(line);
					this.ReportProgress(100, 100);
				}
			}
		}
	}

	/// <summary>
	/// Each PointGroup writes itself through this exporter, so it draws from the same id counter.
	/// </summary>
	private void WriteSegmentGroups()
	{
		if (segmentGroups == null || segmentGroups.Count < 1)
		{
			return;
		}

		foreach (PointGroup group in segmentGroups)
		{
			group.WriteSummary(this);
		}
	}

	/// <summary>
	/// Each list of entries is written as one summary. The id that ItemGroup.WriteSummary returns
	/// is not used here.
	/// </summary>
	private void WriteGeometryGroups()
	{
		if (geometryGroups == null || geometryGroups.Count < 1)
		{
			return;
		}

		foreach (List<GeometryEntry> entries in geometryGroups)
		{
			ItemGroup.WriteSummary(entries, this);
		}
	}

	/// <summary>
	/// Walks the elements and gathers the Context of each nested element into entityGroups. Only
	/// IndexedSection sections and ChildNodeGroup children are looked at; other element types are
	/// skipped.
	/// </summary>
	private void CollectElementContexts(linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		if (elements == null)
		{
			return;
		}

		foreach (Element2 element in elements)
		{
			IndexedSection section = element as IndexedSection;
			if (section != null)
			{
				AddContexts(section.Sections);
			}
			else
			{
				ChildNodeGroup childGroup = element as ChildNodeGroup;
				if (childGroup != null)
				{
					AddContexts(childGroup.Children);
				}
			}
		}
	}

	/// <summary>
	/// Skips null contexts and any context that List.Contains already finds in entityGroups, so
	/// each group is added at most once.
	/// </summary>
	private void AddContexts(List<Element2> items)
	{
		foreach (Element2 item in items)
		{
			if (item.Context != null && !entityGroups.Contains(item.Context))
			{
				entityGroups.Add(item.Context);
			}
		}
	}

	/// <summary>
	/// Writes annotation items and returns the id of each written body or sheet. ModelBuilders
	/// count only when they have no groups, and ReportTables always count; any other item type is
	/// ignored. itemRefs and sharedRefs are cleared for every item, so one item's references never
	/// leak into the next.
	/// </summary>
	public List<int> WriteAnnotations(List<Element2> items, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		List<int> itemRefs = new List<int>();
		List<int> sharedRefs = new List<int>();
		List<int> result = new List<int>();

		foreach (Element2 item in items)
		{
			itemRefs.Clear();
			sharedRefs.Clear();

			if (item is ModelBuilder builder)
			{
				if (builder.Groups.Count == 0)
				{
					int lastRef = -1;
					if (builder.Bodies.Count > 0)
					{
						foreach (ModelWriter body in builder.Bodies)
						{
							// WriteSections sets lastRef through the ref argument to the id it
							// wrote last.
							body.WriteSections(builder.GetName(), sharedRefs, ref lastRef, linearUnits, angularUnits, this);
							itemRefs.Add(lastRef);
							result.Add(lastRef);
							// WriteEntry runs once per body with the growing list. With two
							// bodies, the first call gets [a] and the second gets [a, b].
							// lastRepresentationId keeps only the last result. Attached builders
							// pass their name; the rest pass an empty string.
							lastRepresentationId = UnitsReport.WriteEntry(itemRefs, unitsContexts, false, builder.IsAttached() ? builder.GetName() : string.Empty, builder.LinearUnits, builder.AngularUnits, this);
						}
					}

					// No coordinate link is written when the first coordinate is exactly -1.
					if (builder.Coordinates[0] != -1d)
					{
						int valueRef = ValueReader.WriteSummaryReport(builder.Coordinates, this);
						WriteLink(valueRef, lastRef);
					}
				}
			}
			else if (item is ReportTable table)
			{
				int lastRef = -1;
				table.WriteSheet(string.Empty, sharedRefs, ref lastRef, this);
				itemRefs.Add(lastRef);
				result.Add(lastRef);
				lastRepresentationId = UnitsReport.WriteUnitsRecord(itemRefs, linearUnits, angularUnits, this);

				if (table.Coordinates[0] != -1d)
				{
					int valueRef = ValueReader.WriteSummaryReport(table.Coordinates, this);
					WriteLink(valueRef, lastRef);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Every item must be a ModelWrapper. The foreach casts each one and throws
	/// InvalidCastException otherwise. Returns the entry id written for each wrapper, in order.
	/// </summary>
	public List<int> WriteDimensions(IList<Element2> items)
	{
		List<int> result = new List<int>();

		foreach (ModelWrapper wrapper in items)
		{
			int groupRef = 0;
			// The wrapper's element group is written first, so the entry can cite groupRef.
			WriteWrapperGroup(ref groupRef, wrapper);

			string line = string.Empty;
			// The entry id is reserved here but its line is held back until the end. Any
			// coordinate link written below therefore appears earlier in the file than the entry
			// it cites.
			int entryRef = WriteEntity(StringResources.GetString(923143416), ref line);
			string label = StringResources.GetString(923143383) + Convert.ToString(groupRef);
			string body = string.Format(StringResources.GetString(923143370), label, groupRef);

			if (wrapper.Coordinates[0] != -1d)
			{
				int valueRef = ValueReader.WriteSummaryReport(wrapper.Coordinates, this);
				WriteLink(valueRef, entryRef);
			}

			line += body;
			this.GetWriter().WriteLine(line);
			result.Add(entryRef);
		}

		return result;
	}

	/// <summary>
	/// Writes each child through its own type's writer and links the child's coordinates to the id
	/// it returns. The type checks run in order, so an item that matches more than one type takes
	/// the first matching branch. Items of no listed type are skipped: no link is written and
	/// nothing is added to the result.
	/// </summary>
	public List<int> WriteChildren(List<Element2> items)
	{
		int entryRef = 0;
		List<int> result = new List<int>();

		foreach (Element2 item in items)
		{
			// The coordinates record is written before the type checks, so its id is lower than
			// the child's id.
			int valueRef = ValueReader.WriteDetailedReport(item.Coordinates, this, 0.5);

			if (item is CartesianPointData point)
			{
				entryRef = CartesianPointData.Write(point.GetPoint(), this);
			}
			else if (item is ArrayCell arrayCell)
			{
				entryRef = arrayCell.WriteDimension(this);
			}
			else if (item is FunctionCell functionCell)
			{
				entryRef = functionCell.Export(this, true);
			}
			else if (item is DirectionEntity direction)
			{
				entryRef = direction.WriteEntry(this);
			}
			else if (item is ItemGroup itemGroup)
			{
				// An ItemGroup first gathers its entries into a new list and is then written as
				// one summary.
				List<GeometryEntry> entries = new List<GeometryEntry>();
				itemGroup.CollectItems(ref entries);
				entryRef = ItemGroup.WriteSummary(entries, this);
			}
			else if (item is ReportingLink link)
			{
				entryRef = link.WriteCountReport(this);
			}
			else if (item is DimensionRecord dimension)
			{
				entryRef = dimension.Report(this);
			}
			else if (item is SpectralSeries series)
			{
				entryRef = series.WriteEntry(this);
			}
			else if (item is IndexListEntry indexList)
			{
				entryRef = indexList.WriteReport(this);
			}
			else if (item is GeometryRecord geometry)
			{
				entryRef = geometry.WriteRecord(this);
			}
			else if (item is FaceEntity face)
			{
				entryRef = face.WriteEntry(this);
			}
			else if (item is CurveRecord curve)
			{
				entryRef = curve.WriteRecord(this);
			}
			else
			{
				continue;
			}

			WriteLink(valueRef, entryRef);
			result.Add(entryRef);
		}

		return result;
	}

	/// <summary>
	/// Writes the model builders in three passes. Pass one writes each builder's own geometry. Pass
	/// two writes the placements of every assembly member, plus each assembly's representation and
	/// its links to parts. Pass three links sub-assemblies into their parents. The passes are
	/// separate because each one needs ids and names that the previous one records for every
	/// builder.
	/// </summary>
	private void WriteModelBuilders(linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		Dictionary<string, ModelBuilder> byName = new Dictionary<string, ModelBuilder>();
		foreach (ModelBuilder builder in modelBuilders)
		{
			// Dictionary.Add throws ArgumentException when two builders share a name exactly.
			byName.Add(builder.GetName(), builder);
		}

		// PruneEmpty may shrink the list or replace it, so the list is checked again afterwards.
		StepModelLoader.PruneEmpty(ref modelBuilders, byName);

		if (modelBuilders == null || modelBuilders.Count < 1)
		{
			return;
		}

		List<int> sharedRefs = new List<int>();
		int lastRef = -1;
		int itemRef = -1;

		// This becomes true if any builder has groups. It is passed to WriteEntry and decides
		// whether parts get product reports.
		bool hasAssemblies = false;
		foreach (ModelBuilder builder in modelBuilders)
		{
			if (builder.Groups.Count > 0)
			{
				hasAssemblies = true;
				break;
			}
		}

		int count = modelBuilders.Count;

		// Parts and assemblies with their own geometry
		for (int j = 0; j < count; j++)
		{
			ModelBuilder builder = modelBuilders[j];
			List<int> itemRefs = new List<int>();

			// A builder with groups is an assembly. All of its bodies and loops are written
			// without filtering, and the resulting representation is stored in
			// groupRepresentations under its name.
			if (builder.Groups.Count > 0)
			{
				assemblyNames.Add(builder.GetName());

				if (builder.Bodies.Count > 0)
				{
					foreach (ModelWriter body in builder.Bodies)
					{
						body.WriteSections(builder.GetName(), sharedRefs, ref lastRef, linearUnits, angularUnits, this);
						itemRef = lastRef;
						itemRefs.Add(itemRef);
						if (body.Coordinates[0] != -1d)
						{
							int valueRef = ValueReader.WriteSummaryReport(body.Coordinates, this);
							WriteLink(valueRef, itemRef);
						}
					}
				}

				if (builder.Loops.Count > 0)
				{
					foreach (ReportTable table in builder.Loops)
					{
						table.WriteSheet(builder.GetName(), sharedRefs, ref lastRef, this);
						itemRef = lastRef;
						itemRefs.Add(itemRef);
						if (table.Coordinates[0] != -1d)
						{
							int valueRef = ValueReader.WriteSummaryReport(table.Coordinates, this);
							WriteLink(valueRef, itemRef);
						}
					}
				}

				if (itemRefs.Count > 0)
				{
					lastRepresentationId = UnitsReport.WriteEntry(itemRefs, unitsContexts, hasAssemblies, builder.GetName(), builder.LinearUnits, builder.AngularUnits, this);
					WriteRepresentationEntry(lastRepresentationId, 0, itemRefs, linearUnits, angularUnits);
					if (!groupRepresentations.Contains(builder.GetName()))
					{
						groupRepresentations.Add(builder.GetName(), lastRepresentationId);
					}
				}
			}
			else
			{
				// For a part, only bodies whose RootNode has markers and loops with rows are
				// written.
				if (builder.Bodies.Count > 0)
				{
					foreach (ModelWriter body in builder.Bodies)
					{
						if (body.RootNode.GetMarkers().Count > 0)
						{
							body.WriteSections(builder.GetName(), sharedRefs, ref lastRef, linearUnits, angularUnits, this);
							itemRef = lastRef;
							itemRefs.Add(itemRef);
							if (body.Coordinates[0] != -1d)
							{
								int valueRef = ValueReader.WriteSummaryReport(body.Coordinates, this);
								WriteLink(valueRef, itemRef);
							}
						}
					}
				}

				if (builder.Loops.Count > 0)
				{
					foreach (ReportTable table in builder.Loops)
					{
						if (table.rows.Count > 0)
						{
							table.WriteSheet(builder.GetName(), sharedRefs, ref lastRef, this);
							itemRef = lastRef;
							itemRefs.Add(itemRef);
							if (table.Coordinates[0] != -1d)
							{
								int valueRef = ValueReader.WriteSummaryReport(table.Coordinates, this);
								WriteLink(valueRef, itemRef);
							}
						}
					}
				}

				if (itemRefs.Count > 0)
				{
					// An attached builder only reserves an id here and writes no line with it. The
					// placement pass writes the line with that id when the part is first placed.
					if (!builder.IsAttached())
					{
						lastRepresentationId = UnitsReport.WriteEntry(itemRefs, unitsContexts, hasAssemblies, builder.GetName(), builder.LinearUnits, builder.AngularUnits, this);
					}
					else
					{
						lastRepresentationId = NextId();
					}

					// Only the first builder with a name (case-insensitive) records its ids. A
					// later builder with the same name is not registered, so it cannot be placed
					// by name.
					if (!idsByName.Contains(builder.GetName()))
					{
						idsByName.Add(builder.GetName(), lastRepresentationId);
						if (!itemsById.Contains(lastRepresentationId))
						{
							itemsById.Add(lastRepresentationId, itemRefs);
							if (hasAssemblies)
							{
								WriteProductReport(lastRepresentationId, builder.GetName());
							}
						}
					}
				}

				// A body with secondary vertices has its sections written again. The result is
				// wrapped in an identity placement: origin at zero, axis (0,0,1), reference
				// direction (1,0,0). A line then ties the builder name, that representation and
				// the last section id together.
				foreach (ModelWriter body in builder.Bodies)
				{
					if (body.SecondaryVertices.Count > 0)
					{
						body.WriteSections(builder.GetName(), sharedRefs, ref lastRef, linearUnits, angularUnits, this);

						double[] origin = new double[3];
						double[] axis = new double[] { 0d, 0d, 1d };
						double[] refDirection = new double[] { 1d, 0d, 0d };
						List<int> placements = new List<int>();
						int placementRef = WriteAxisPlacement(origin, axis, refDirection);
						placements.Add(placementRef);
						lastRepresentationId = WriteRepresentation(ref placements, linearUnits, angularUnits);

						int id = NextId();
						string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
						line += string.Format(StringResources.GetString(923143341), builder.GetName(), lastRepresentationId, lastRef);
						this.GetWriter().WriteLine(line);
					}
				}

				// Progress, and the chance to cancel, is checked only after parts. Cancelling here
				// also skips the placement passes.
				if (!this.ReportProgress(j, count))
				{
					return;
				}
			}
		}

		// Placements of the assembly members
		for (int k = 0; k < count; k++)
		{
			ModelBuilder builder = modelBuilders[k];

			if (builder.Groups.Count > 0)
			{
				List<int> placementRefs = new List<int>();

				foreach (CoordinateSystemInfo system in builder.Groups)
				{
					string systemName = string.Empty;
					double[] targetOrigin = new double[3];
					double[] targetAxis = new double[3];
					double[] targetDirection = new double[3];
					double[] sourceOrigin = new double[3];
					double[] sourceAxis = new double[3];
					double[] sourceDirection = new double[3];

					// TryGetCoefficients fills the six vectors. The name it returns is replaced by
					// system.Name on the next line.
					system.TryGetCoefficients(ref systemName, ref sourceOrigin, ref sourceAxis, ref sourceDirection, ref targetOrigin, ref targetAxis, ref targetDirection);
					systemName = system.Name;

					// Only the source placements are collected for the assembly's representation.
					// The target placement is used in the transform, and in the part's placed
					// representation.
					int sourcePlacement = WriteAxisPlacement(sourceOrigin, sourceAxis, sourceDirection);
					placementRefs.Add(sourcePlacement);
					int targetPlacement = WriteAxisPlacement(targetOrigin, targetAxis, targetDirection);
					int transform = WriteItemTransform(sourcePlacement, targetPlacement);

					bool isAssembly = false;
					foreach (string assemblyName in assemblyNames)
					{
						if (assemblyName == systemName)
						{
							// The key is parent name, separator, member name, separator, transform
							// id. Pass three rebuilds the same string to find this transform
							// again.
							string key = builder.GetName() + StringResources.GetString(923143276) + systemName + StringResources.GetString(923143276) + transform.ToString();
							pendingAssemblyLinks.Add(transform, key);
							isAssembly = true;
							break;
						}
					}

					if (!isAssembly)
					{
						// Unboxing a missing entry throws NullReferenceException, so every member
						// that is not an assembly must be a part registered in pass one.
						int representation = (int)idsByName[systemName];
						transformTargets.Add(transform, representation);
						// MarkPlaced is true only the first time a part is placed. A part used
						// many times therefore gets one representation line, written at its first
						// target placement.
						if (MarkPlaced(systemName))
						{
							List<int> items = (List<int>)itemsById[representation];
							WriteRepresentationEntry(representation, targetPlacement, items, system.LinearUnits, system.AngularUnits);
						}
					}
				}

				// Builder names are unique because the Dictionary above rejects duplicates, so at
				// most one assembly name can match.
				foreach (string assemblyName in assemblyNames)
				{
					if (assemblyName == builder.GetName())
					{
						string name = builder.GetName();
						int representationRef = WriteRepresentation(ref placementRefs, builder.LinearUnits, builder.AngularUnits);

						// If the assembly had geometry of its own in pass one, a line links that
						// geometry to the new placement representation.
						if (groupRepresentations.Contains(builder.GetName()))
						{
							int groupRef = (int)groupRepresentations[builder.GetName()];
							int id = NextId();
							string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
							line += string.Format(StringResources.GetString(923143341), builder.GetName(), representationRef, groupRef);
							this.GetWriter().WriteLine(line);
						}

						assemblyRepresentations.Add(builder.GetName(), representationRef);
						WriteProductReport(representationRef, name);

						for (int n = 0; n < builder.Groups.Count; n++)
						{
							string childName = builder.Groups[n].Name;
							bool childIsAssembly = false;
							foreach (string other in assemblyNames)
							{
								if (other == childName)
								{
									childIsAssembly = true;
									break;
								}
							}

							if (!childIsAssembly)
							{
								int childRepresentation = (int)idsByName[childName];
								// Each match is removed once used, so repeated placements of the
								// same part use different transforms. For example, if part P is
								// placed twice, transforms t1 and t2 both point at P's
								// representation. The first member takes one of them and removes
								// it, and the second member takes the other. If no transform is
								// found, -1 is passed on.
								int transform = FindTransformKey(childRepresentation);
								transformTargets.Remove(transform);
								int relationship = WriteRepresentationRelationship(representationRef, childRepresentation, transform);
								// WriteRelationship needs both representations in productIds,
								// which WriteProductReport filled for this assembly just above and
								// for parts in pass one.
								WriteRelationship(relationship, representationRef, childRepresentation, builder.Groups[n].GetDescription());
							}
						}
					}
				}
			}

			if (!this.ReportProgress(k, count))
			{
				return;
			}
		}

		this.ReportProgress(100, 100);

		// Sub-assemblies placed inside assemblies
		foreach (ModelBuilder builder in modelBuilders)
		{
			if (builder.Groups.Count > 0)
			{
				for (int o = 0; o < builder.Groups.Count; o++)
				{
					string systemName = builder.Groups[o].Name;
					foreach (string assemblyName in assemblyNames)
					{
						if (assemblyName == systemName)
						{
							int transform = -1;
							foreach (int key in pendingAssemblyLinks.Keys)
							{
								string stored = (string)pendingAssemblyLinks[key];
								string expected = builder.GetName() + StringResources.GetString(923143276) + assemblyName + StringResources.GetString(923143276) + key.ToString();
								if (stored == expected)
								{
									transform = key;
									// Breaking right after Remove matters: moving the enumeration
									// on after changing the Hashtable would throw
									// InvalidOperationException.
									pendingAssemblyLinks.Remove(key);
									break;
								}
							}

							// If no pending key matched, transform stays -1 and that value is
							// written into the relationship.
							int parentRef = (int)assemblyRepresentations[builder.GetName()];
							int childRef = (int)assemblyRepresentations[assemblyName];
							int relationship = WriteRepresentationRelationship(parentRef, childRef, transform);
							WriteRelationship(relationship, parentRef, childRef, builder.Groups[o].GetDescription());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes a chain of records in which each one cites ids written before it: application
	/// context, product and definition contexts, product, formation, definition, shape, an
	/// identity-placement representation, and finally a link from the shape to that representation.
	/// Nothing is written when there is no writer.
	/// </summary>
	private void WriteProductStructure(ModelBuilder builder)
	{
		if (this.GetWriter() == null)
		{
			return;
		}

		string text;

		string applicationLine = string.Empty;
		int applicationRef = WriteEntity(StringResources.GetString(923166345), ref applicationLine);
		text = StringResources.GetString(923166318);
		applicationLine += text;
		this.GetWriter().WriteLine(applicationLine);

		string productContextLine = string.Empty;
		int productContextRef = WriteEntity(StringResources.GetString(923143268), ref productContextLine);
		text = string.Format(StringResources.GetString(923143245), applicationRef);
		productContextLine += text;
		this.GetWriter().WriteLine(productContextLine);

		string definitionContextLine = string.Empty;
		int definitionContextRef = WriteEntity(StringResources.GetString(923143226), ref definitionContextLine);
		text = string.Format(StringResources.GetString(923143245), applicationRef);
		definitionContextLine += text;
		this.GetWriter().WriteLine(definitionContextLine);

		string productLine = string.Empty;
		int productRef = WriteEntity(StringResources.GetString(923166026), ref productLine);
		string productName = StringResources.GetString(923163797) + builder.GetName() + StringResources.GetString(923166011) + builder.GetName() + StringResources.GetString(923163797);
		text = string.Format(StringResources.GetString(923166001), productName, productContextRef);
		productLine += text;
		this.GetWriter().WriteLine(productLine);

		string formationLine = string.Empty;
		int formationRef = WriteEntity(StringResources.GetString(923165966), ref formationLine);
		text = string.Format(StringResources.GetString(923165905), productRef);
		formationLine += text;
		this.GetWriter().WriteLine(formationLine);

		string definitionLine = string.Empty;
		int definitionRef = WriteEntity(StringResources.GetString(923165706), ref definitionLine);
		text = string.Format(StringResources.GetString(923165680), formationRef, definitionContextRef);
		definitionLine += text;
		this.GetWriter().WriteLine(definitionLine);

		string shapeLine = string.Empty;
		int shapeRef = WriteEntity(StringResources.GetString(923165650), ref shapeLine);
		text = string.Format(StringResources.GetString(923165618), definitionRef);
		shapeLine += text;
		this.GetWriter().WriteLine(shapeLine);

		double[] origin = new double[3];
		double[] axis = new double[] { 0d, 0d, 1d };
		double[] refDirection = new double[] { 1d, 0d, 0d };
		List<int> placements = new List<int>();
		int placementRef = WriteAxisPlacement(origin, axis, refDirection);
		placements.Add(placementRef);
		int representationRef = WriteRepresentation(ref placements, builder.LinearUnits, builder.AngularUnits);

		string linkLine = string.Empty;
		WriteEntity(StringResources.GetString(923148127), ref linkLine);
		text = string.Format(StringResources.GetString(923165189), shapeRef, representationRef);
		linkLine += text;
		this.GetWriter().WriteLine(linkLine);
	}

	/// <summary>
	/// Linear scan of transformTargets by value. Returns the first key found in Hashtable order, or
	/// -1 if there is none.
	/// </summary>
	private int FindTransformKey(int representation)
	{
		foreach (int key in transformTargets.Keys)
		{
			if ((int)transformTargets[key] == representation)
			{
				return key;
			}
		}

		return -1;
	}

	/// <summary>
	/// Writes a usage between the two products, a shape definition for that usage, and then a line
	/// tying the given representation relationship to the shape. Both representation ids must have
	/// product ids, or the unboxing throws. Always returns true.
	/// </summary>
	private bool WriteRelationship(int relationship, int parentRepresentation, int childRepresentation, string description)
	{
		int parentProduct = (int)productIds[parentRepresentation];
		int childProduct = (int)productIds[childRepresentation];
		int usageRef = WriteUsage(parentProduct, childProduct, description);
		int shapeRef = WriteShapeDefinition(usageRef);

		int id = NextId();
		string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		line += string.Format(StringResources.GetString(923143192), relationship, shapeRef);
		this.GetWriter().WriteLine(line);

		return true;
	}

	private int WriteShapeDefinition(int usageRef)
	{
		int id = NextId();
		string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		line += string.Format(StringResources.GetString(923143135), usageRef);
		this.GetWriter().WriteLine(line);
		return id;
	}

	private int WriteUsage(int parentProduct, int childProduct, string description)
	{
		int id = NextId();
		string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		line += string.Format(StringResources.GetString(923143091), description, parentProduct, childProduct);
		this.GetWriter().WriteLine(line);
		return id;
	}

	/// <summary>
	/// The format receives the child representation before the parent.
	/// </summary>
	private int WriteRepresentationRelationship(int parentRepresentation, int childRepresentation, int transform)
	{
		int id = NextId();
		string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		line += string.Format(StringResources.GetString(923143002), childRepresentation, parentRepresentation, transform);
		this.GetWriter().WriteLine(line);
		return id;
	}

	/// <summary>
	/// Returns false for assembly names and for names already placed. Returns true the first time a
	/// part name is seen, and records it. For example, MarkPlaced("A") returns true, and a second
	/// call returns false. Comparison is case-sensitive.
	/// </summary>
	private bool MarkPlaced(string name)
	{
		bool found = false;

		foreach (string assemblyName in assemblyNames)
		{
			if (assemblyName == name)
			{
				return false;
			}
		}

		if (placedNames == null)
		{
			placedNames = new List<string>();
			placedNames.Add(name);
			return true;
		}

		foreach (string placed in placedNames)
		{
			if (placed == name)
			{
				found = true;
				break;
			}
		}

		if (!found)
		{
			placedNames.Add(name);
			return true;
		}

		return false;
	}

	/// <summary>
	/// The units record is written before the representation, so the representation gets the higher
	/// id and can cite it. The list itself is not changed despite being passed by ref.
	/// </summary>
	private int WriteRepresentation(ref List<int> items, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		string line = string.Empty;
		int unitsRef = UnitsReport.WriteUnits(linearUnits, angularUnits, this);
		int representationRef = WriteEntity(StringResources.GetString(923143520), ref line);
		string itemsText = string.Empty;
		StepValueHelper.AppendEntityReferences(items, ref itemsText);
		line = line + itemsText + StringResources.GetString(923167762);
		line += StringResources.GetString(923148023) + Convert.ToString(unitsRef);
		line += StringResources.GetString(923167892);
		this.GetWriter().WriteLine(line);
		return representationRef;
	}

	/// <summary>
	/// The item id is reserved before the units record is written, so the units id is the higher
	/// one, but the units line is still written first.
	/// </summary>
	private int WriteMappedItem(int sourceRef, int targetRef, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		string line = string.Empty;
		int itemRef = WriteEntity(StringResources.GetString(923142860), ref line);
		int unitsRef = UnitsReport.WriteUnits(linearUnits, angularUnits, this);
		line = line + StringResources.GetString(923142797) + targetRef.ToString() + StringResources.GetString(923142788) + sourceRef.ToString() + StringResources.GetString(923143426) + Convert.ToString(unitsRef);
		line += StringResources.GetString(923167892);
		this.GetWriter().WriteLine(line);
		return itemRef;
	}

	/// <summary>
	/// Writes a line using a given id instead of taking a new one. Callers use it for ids they
	/// reserved earlier.
	/// </summary>
	private void WriteRepresentationEntry(int id, int placementRef, int itemRef, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		int unitsRef = UnitsReport.WriteUnits(linearUnits, angularUnits, this);
		line += string.Format(StringResources.GetString(923142779), placementRef, itemRef, unitsRef);
		this.GetWriter().WriteLine(line);
	}

	private void WriteRepresentationEntry(int id, int placementRef, List<int> items, linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		string itemsText = string.Empty;

		// Puts the separator fragment between references but not after the last one. For [5, 7],
		// that gives prefix+5, separator, prefix+7. The one-item test is already covered by the
		// last-index test.
		for (int k = 0; k < items.Count; k++)
		{
			string part;
			if (items.Count == 1 || k == items.Count - 1)
			{
				part = StringResources.GetString(923148023) + Convert.ToString(items[k]);
			}
			else
			{
				part = StringResources.GetString(923148023) + Convert.ToString(items[k]) + StringResources.GetString(923167762);
			}
			itemsText += part;
		}

		string line = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		int unitsRef = UnitsReport.WriteUnits(linearUnits, angularUnits, this);
		line += string.Format(StringResources.GetString(923142716), placementRef, itemsText, unitsRef);
		this.GetWriter().WriteLine(line);
	}

	/// <summary>
	/// Writes the origin point and the two directions first, then the placement that cites all
	/// three ids in that order. The text from AppendEntityReferences has its first and last
	/// character removed before it goes into the placement line.
	/// </summary>
	private int WriteAxisPlacement(double[] origin, double[] axis, double[] refDirection)
	{
		int originRef = CartesianPointData.Write(origin, this);
		int axisRef = 0;
		WriteDirection(axis, ref axisRef);
		int directionRef = 0;
		WriteDirection(refDirection, ref directionRef);

		string line = string.Empty;
		int placementRef = WriteEntity(StringResources.GetString(923146101), ref line);

		List<int> refs = new List<int>();
		refs.Add(originRef);
		refs.Add(axisRef);
		refs.Add(directionRef);

		string refsText = string.Empty;
		StepValueHelper.AppendEntityReferences(refs, ref refsText);
		refsText = refsText.Remove(0, 1);
		refsText = refsText.Remove(refsText.Length - 1, 1);

		line += refsText;
		line += StringResources.GetString(923167892);
		this.GetWriter().WriteLine(line);
		return placementRef;
	}

	/// <summary>
	/// The vector needs at least three elements, or indexing throws IndexOutOfRangeException. The
	/// id is handed back through the ref argument.
	/// </summary>
	private void WriteDirection(double[] vector, ref int id)
	{
		double x = vector[0];
		double y = vector[1];
		double z = vector[2];
		id = NextId();
		string line = string.Format(StringResources.GetString(923146206), id, ExtensionMethodsStep.ToStringStep(x), ExtensionMethodsStep.ToStringStep(y), ExtensionMethodsStep.ToStringStep(z));
		this.GetWriter().WriteLine(line);
	}

	private int WriteItemTransform(int sourcePlacement, int targetPlacement)
	{
		int id = NextId();
		// The target placement goes into the format before the source placement.
		string line = string.Format(StringResources.GetString(923142654), id, targetPlacement, sourcePlacement);
		this.GetWriter().WriteLine(line);
		return id;
	}

	/// <summary>
	/// Writes nothing when refs is empty. targetRef is only read, even though it is passed by ref.
	/// </summary>
	private void WriteIndexedEntry(List<int> refs, ref int targetRef)
	{
		if (refs.Count > 0)
		{
			string refsText = string.Empty;
			string line = string.Empty;
			StepValueHelper.AppendIntSequence(refs, ref refsText);
			WriteEntity(StringResources.GetString(923167883), ref line);
			line += string.Format(StringResources.GetString(923142589), refsText, targetRef);
			line += StringResources.GetString(923167892);
			this.GetWriter().WriteLine(line);
		}
	}

	private void WriteModelWrappers(linearUnitsType linearUnits, angularUnitsType angularUnits)
	{
		if (modelWrappers == null || modelWrappers.Count < 1)
		{
			return;
		}

		List<int> links = new List<int>();
		List<int> entries = new List<int>();
		int recordRef = -1;

		// The wrapper entries must be written first. WriteRecordWithRef then sets recordRef, and
		// WriteIndexedEntry cites that id together with the link ids.
		WriteWrapperEntries(ref entries, ref links);
		lastRepresentationId = UnitsReport.WriteRecordWithRef(entries, ref recordRef, linearUnits, angularUnits, this);
		WriteIndexedEntry(links, ref recordRef);
	}

	/// <summary>
	/// Same per-wrapper steps as WriteDimensions, but it also collects the ids of the coordinate
	/// links. If ReportProgress cancels, the lists stay partial and the caller still writes its
	/// record from them.
	/// </summary>
	private void WriteWrapperEntries(ref List<int> entries, ref List<int> links)
	{
		int count = modelWrappers.Count;

		for (int k = 0; k < count; k++)
		{
			ModelWrapper wrapper = modelWrappers[k];

			int groupRef = 0;
			WriteWrapperGroup(ref groupRef, wrapper);

			string line = string.Empty;
			int entryRef = WriteEntity(StringResources.GetString(923143416), ref line);
			string label = StringResources.GetString(923143383) + Convert.ToString(groupRef);
			string body = string.Format(StringResources.GetString(923143370), label, groupRef);

			if (wrapper.Coordinates[0] != -1d)
			{
				int valueRef = ValueReader.WriteSummaryReport(wrapper.Coordinates, this);
				int linkRef = WriteLink(valueRef, entryRef);
				links.Add(linkRef);
			}

			// A group line for the wrapper's model context is written only while entityGroups is
			// empty.
			if (wrapper.Model != null && wrapper.Model.Context != null && entityGroups.Count == 0)
			{
				EntityGroup context = wrapper.Model.Context;
				string groupLine = string.Empty;
				WriteEntity(StringResources.GetString(923166733), ref groupLine);
				groupLine += string.Format(StringResources.GetString(923142574), context.Caption, context.Label2, entryRef);
				groupLine += StringResources.GetString(923167892);
				this.GetWriter().WriteLine(groupLine);
			}

			line += body;
			this.GetWriter().WriteLine(line);
			entries.Add(entryRef);

			if (!this.ReportProgress(k, count))
			{
				return;
			}
		}

		this.ReportProgress(100, 100);
	}

	/// <summary>
	/// With no writer, it returns 0 and uses no id.
	/// </summary>
	private int WriteLink(int valueRef, int itemRef)
	{
		if (this.GetWriter() == null)
		{
			return 0;
		}

		string line = string.Empty;
		int linkRef = WriteEntity(StringResources.GetString(923167802), ref line);
		line += string.Format(StringResources.GetString(923167780), valueRef, itemRef);
		line += StringResources.GetString(923167892);
		this.GetWriter().WriteLine(line);
		return linkRef;
	}

	/// <summary>
	/// The wrapper writes its elements and reports their id through elementsRef. A group record
	/// citing that one id is then written, and its id is returned through groupRef.
	/// </summary>
	private void WriteWrapperGroup(ref int groupRef, ModelWrapper wrapper)
	{
		List<int> refs = new List<int>();
		int elementsRef = 0;
		wrapper.WriteElements(ref elementsRef, this);
		refs.Add(elementsRef);

		string line = string.Empty;
		groupRef = WriteEntity(StringResources.GetString(923142549), ref line);
		string refsText = string.Empty;
		StepValueHelper.AppendEntityReferences(refs, ref refsText);
		line += refsText;
		line += StringResources.GetString(923167892);
		this.GetWriter().WriteLine(line);
	}
	#endregion

	#region Entity numbering
	/// <summary>
	/// Reserves the next id and returns it, setting line to the numbered prefix plus the
	/// definition. Nothing is written here: the caller appends the rest of the line and writes it.
	/// With the counter at 7, this returns 7 and the next call gets 8.
	/// </summary>
	internal int WriteEntity(string definition, ref string line)
	{
		int id = NextId();
		string prefix = StringResources.GetString(923148023) + Convert.ToString(id) + StringResources.GetString(923143349);
		line = prefix + definition;
		return id;
	}

	/// <summary>
	/// Post-increment: returns the current value, then advances, so the first id is 1.
	/// </summary>
	internal int NextId()
	{
		return entityCount++;
	}
	#endregion

	#region pre-Export
	private bool CanExport()
	{
		if (writer == null)
		{
			status = StringResources.GetString(923142528);
			return false;
		}

		// The constructor creates entityGroups, so this check fails only after
		// SetEntityGroups(null) and with every other input null.
		if (modelBuilders == null && geometryGroups == null && segmentGroups == null && modelWrappers == null && elements == null && entityGroups == null)
		{
			status = StringResources.GetString(923142512);
			return false;
		}

		return true;
	}
	#endregion

	#region writeHeader
	private void WriteHeader(string headerField1, string headerField2, string headerField3, string headerField4)
	{
		ReportWriter2.WriteHeader(fileName, headerField1, headerField2, headerField3, headerField4, this.GetWriter());
	}
	#endregion

	/// <summary>
	/// ResultReport writes the product records for the representation and records the
	/// representation-to-product mapping in productIds. The product id it returns is kept and tied
	/// to the representation by a summary line.
	/// </summary>
	private void WriteProductReport(int representationRef, string name)
	{
		lastProductId = ResultReport.WriteReport(name, representationRef, ref productIds, this);
		ResultReport.WriteSummaryLine(lastProductId, representationRef, this);
	}

	/// <summary>
	/// Helpers such as UnitsReport and ValueReader receive this exporter and write through this
	/// writer.
	/// </summary>
	internal StreamWriter GetWriter()
	{
		return writer;
	}
}
#endregion
#pragma warning restore 0108
