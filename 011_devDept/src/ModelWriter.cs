/*
 * Collects model data in public lists and writes it as entity lines through a StepExporter,
 * feeding the id each write returns into later lines. WriteSections chooses one of three outputs.
 * When Entities is non-empty, it writes points, then edges that refer to point ids, then
 * attributes that refer to edge ids, then root and node lists whose wrappers receive the attribute
 * ids. Otherwise it writes one list of SecondaryVertices or, failing that, of Vertices. Each
 * output ends with section entities, whose ids are appended to sectionIds, and lastId is left at
 * the final one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using devDept.Geometry;

internal sealed class ModelWriter : Element2
{
	public ModelWriter()
	{
		this.Vertices = new List<ModelWrapper>();
		this.SecondaryVertices = new List<ModelWrapper>();
		this.Segments = new List<GeometryEntry>();
		this.Indices = new List<int>();
		this.Codes = new List<int>();
		this.vertexMap = new Hashtable();
		this.entityMap = new Hashtable();
		this.Entities = new List<HomogeneousPoint>();
		this.Edges = new List<GeometryEntry>();
		this.Attributes = new List<SectionRecord>();
		this.edgeIds = new Hashtable();
		this.attributeIds = new Hashtable();
		this.RootNode = new FaceData();
		this.Nodes = new List<FaceData>();
	}

	/// <summary>
	/// GetVertices and GetVertexItems both return the live Vertices list, so changes made by
	/// callers show here.
	/// </summary>
	public List<ModelWrapper> GetVertices()
	{
		return this.Vertices;
	}

	public Hashtable GetVertexMap()
	{
		return this.vertexMap;
	}

	public Hashtable GetEntityMap()
	{
		return this.entityMap;
	}

	public void AddVertices(List<ModelWrapper> items)
	{
		foreach (ModelWrapper item in items)
		{
			this.Vertices.Add(item);
		}
	}

	public void AddVertex(ModelWrapper item)
	{
		this.Vertices.Add(item);
	}

	public List<ModelWrapper> GetVertexItems()
	{
		return this.Vertices;
	}

	public GeometryEntry FindSegment(int key)
	{
		// A Hashtable returns null for a missing key, and as gives null for another type, so
		// FindSegment and FindEntity return null rather than throwing.
		return this.vertexMap[key] as GeometryEntry;
	}

	public HomogeneousPoint FindEntity(int key)
	{
		return this.entityMap[key] as HomogeneousPoint;
	}

	/// <summary>
	/// The name is used only as the fallback label in the shell form, while linearUnits and
	/// angularUnits matter only in the SecondaryVertices form.
	/// </summary>
	internal void WriteSections(string name, List<int> sectionIds, ref int lastId, linearUnitsType linearUnits, angularUnitsType angularUnits, StepExporter exporter)
	{
		List<int> itemIds = new List<int>();
		int rootId = 0;
		int shellId = 0;
		StreamWriter writer = exporter.GetWriter();
		try
		{
			if (this.Entities.Count > 0)
			{
				// The order matters: point ids feed the edges, edge ids feed the attributes, and
				// attribute ids feed the marker wrappers in the node writers.
				Hashtable hashtable = this.WritePoints(this.Entities, exporter);
				this.WriteEdges(this.Edges, hashtable, exporter);
				this.WriteAttributes(this.Attributes, this.edgeIds, exporter);
				if (this.Nodes.Count != 0)
				{
					this.WriteNodes(ref shellId, ref rootId, exporter);
				}
				else
				{
					this.WriteRootNode(ref rootId, exporter);
				}
				// rootId is the root or node id from the write above; shellId is nonzero only when
				// WriteNodes ran.
				itemIds.Add(rootId);
				if (shellId != 0)
				{
					string shellLine = string.Empty;
					// The single section line is formatted with the label, the root list id and
					// shellId, which WriteNodes left at the last node's entity.
					int key3 = exporter.WriteEntity(StringResources.GetString(923145855), ref shellLine);
					string value4 = this.Tag ?? name;
					string value5 = string.Format(StringResources.GetString(923141784), value4, rootId, shellId);
					shellLine += value5;
					writer.WriteLine(shellLine);
					lastId = key3;
					sectionIds.Add(key3);
				}
				else
				{
					// In this branch itemIds holds only rootId, so this loop writes exactly one
					// section line.
					foreach (int nodeListId in itemIds)
					{
						string sectionLine = string.Empty;
						int key4 = exporter.WriteEntity(StringResources.GetString(923145882), ref sectionLine);
						// Tag takes priority; otherwise the label ends with rootId, which is 0 in the
						// branches where rootId is never set.
						string label = this.Tag ?? (StringResources.GetString(923141758) + Convert.ToString(rootId));
						string value6 = string.Format(StringResources.GetString(923166476), label, nodeListId);
						sectionLine += value6;
						writer.WriteLine(sectionLine);
						lastId = key4;
						sectionIds.Add(key4);
					}
				}
			}
			else if (this.SecondaryVertices.Count > 0)
			{
				// The loop runs once, so itemIds gets exactly one list id and one section follows.
				for (int i = 0; i < 1; i++)
				{
					int elm = 0;
					this.WriteSecondaryVertexList(ref elm, exporter);
					itemIds.Add(elm);
				}
				foreach (int secondaryListId in itemIds)
				{
					// A fresh units entity is written for each section, and that section refers to
					// it.
					int unitsId = UnitsReport.WriteUnits(linearUnits, angularUnits, exporter);
					string value = string.Empty;
					int key = exporter.WriteEntity(StringResources.GetString(923141745), ref value);
					string sectionLabel = StringResources.GetString(923141758) + Convert.ToString(rootId);
					string value2 = string.Format(StringResources.GetString(923141687), sectionLabel, secondaryListId, unitsId);
					value += value2;
					writer.WriteLine(value);
					lastId = key;
					sectionIds.Add(key);
				}
			}
			else
			{
				for (int j = 0; j < 1; j++)
				{
					int elm2 = 0;
					// Vertices may be empty, in which case the list is built from no element ids.
					this.WriteVertexList(ref elm2, exporter);
					itemIds.Add(elm2);
				}
				foreach (int vertexListId in itemIds)
				{
					string arg = string.Empty;
					int key2 = exporter.WriteEntity(StringResources.GetString(923145882), ref arg);
					string label2 = this.Tag ?? (StringResources.GetString(923141758) + Convert.ToString(rootId));
					string value3 = string.Format(StringResources.GetString(923166476), label2, vertexListId);
					arg += value3;
					writer.WriteLine(arg);
					lastId = key2;
					sectionIds.Add(key2);
				}
			}
		}
		catch (Exception)
		{
			throw;
		}
	}

	/// <summary>
	/// Maps each point's index to the id its description was written under; Hashtable.Add throws on
	/// a repeated point index.
	/// </summary>
	private Hashtable WritePoints(List<HomogeneousPoint> points, StepExporter exporter)
	{
		Hashtable hashtable = new Hashtable();
		foreach (HomogeneousPoint point in points)
		{
			int value = point.WriteDescription(exporter);
			hashtable.Add(point.GetPointIndex(), value);
		}
		return hashtable;
	}

	/// <summary>
	/// Both end ids are looked up by the edge's start and end indices; an index missing from
	/// pointIds unboxes null and throws. Results go into the edgeIds field, keyed by source index,
	/// where Add throws on a repeated key, and that same table is returned.
	/// </summary>
	private Hashtable WriteEdges(List<GeometryEntry> edges, Hashtable pointIds, StepExporter exporter)
	{
		foreach (GeometryEntry edge in edges)
		{
			int startId = (int)pointIds[edge.StartIndex];
			int endId = (int)pointIds[edge.EndIndex];
			int value = edge.WriteDescriptionWithIndex(startId, endId, exporter);
			this.edgeIds.Add(edge.GetSourceIndex(), value);
		}
		return this.edgeIds;
	}

	private void WriteAttributes(List<SectionRecord> records, Hashtable edgeMap, StepExporter exporter)
	{
		int edgeId = -1;
		foreach (SectionRecord record in records)
		{
			// Every record's LayerNumber must be an edge source index already written by
			// WriteEdges, or the unboxing cast throws.
			edgeId = (int)edgeMap[record.LayerNumber];
			string primaryText = string.Empty;
			// IsPrimary only chooses which of two resource texts follows the edge id in the
			// formatted body.
			if (record.IsPrimary)
			{
				primaryText = StringResources.GetString(923167562);
			}
			else
			{
				primaryText = StringResources.GetString(923168351);
			}
			string value = string.Empty;
			int key = exporter.WriteEntity(StringResources.GetString(923143629), ref value);
			string attributeFormat = StringResources.GetString(923145686);
			string attributeBody = string.Format(attributeFormat, edgeId, primaryText);
			value += attributeBody;
			// Keyed by ParentId for the marker wrappers in WriteNodes and WriteRootNode; a
			// repeated ParentId throws.
			this.attributeIds.Add(record.ParentId, key);
			exporter.GetWriter().WriteLine(value);
		}
	}

	/// <summary>
	/// Writes each Vertices wrapper, then one list entity that refers to every id they reported and
	/// is closed by a fixed suffix; entityId returns that list's id.
	/// </summary>
	private void WriteVertexList(ref int entityId, StepExporter exporter)
	{
		List<int> elementIds = new List<int>();
		int elementId = 0;
		foreach (ModelWrapper wrapper in this.GetVertices())
		{
			// Each wrapper sets elementId to the id it wrote, and that id is collected as a reference.
			wrapper.WriteElements(ref elementId, exporter);
			elementIds.Add(elementId);
		}
		string value = string.Empty;
		entityId = exporter.WriteEntity(StringResources.GetString(923166457), ref value);
		string value2 = string.Empty;
		StepValueHelper.AppendEntityReferences(elementIds, ref value2);
		value += value2;
		value += StringResources.GetString(923167892);
		exporter.GetWriter().WriteLine(value);
	}

	/// <summary>
	/// Has the same shape as WriteVertexList but runs over SecondaryVertices, and each wrapper
	/// writes through WriteSection.
	/// </summary>
	private void WriteSecondaryVertexList(ref int entityId, StepExporter exporter)
	{
		List<int> elementIds = new List<int>();
		int elementId = 0;
		foreach (ModelWrapper wrapper in this.SecondaryVertices)
		{
			wrapper.WriteSection(ref elementId, exporter);
			elementIds.Add(elementId);
		}
		string value = string.Empty;
		entityId = exporter.WriteEntity(StringResources.GetString(923141661), ref value);
		string value2 = string.Empty;
		StepValueHelper.AppendEntityReferences(elementIds, ref value2);
		value += value2;
		value += StringResources.GetString(923167892);
		exporter.GetWriter().WriteLine(value);
	}

	/// <summary>
	/// The root list is written first, so rootId is set before any node. Each node then gets its
	/// own list entity plus one entity that refers to it; shellId is overwritten on each pass and
	/// ends as the last node's id.
	/// </summary>
	private void WriteNodes(ref int shellId, ref int rootId, StepExporter exporter)
	{
		List<int> listIds = new List<int>();
		this.WriteRootNode(ref rootId, exporter);
		foreach (FaceData node in this.Nodes)
		{
			List<int> elementIds = new List<int>();
			List<ModelWrapper> markers = node.GetMarkers();
			int elementId = 0;
			foreach (ModelWrapper wrapper in markers)
			{
				wrapper.WriteElements(ref elementId, this.attributeIds, exporter);
				// elementIds is created per node, so each node's list holds only its own ids.
				elementIds.Add(elementId);
			}
			string value = string.Empty;
			int listId = exporter.WriteEntity(StringResources.GetString(923166457), ref value);
			listIds.Add(listId);
			string arg = string.Empty;
			StepValueHelper.AppendEntityReferences(elementIds, ref arg);
			value += arg;
			value += StringResources.GetString(923167892);
			StreamWriter streamWriter = exporter.GetWriter();
			streamWriter.WriteLine(value);
			string value2 = string.Empty;
			shellId = exporter.WriteEntity(StringResources.GetString(923145805), ref value2);
			// Refers to listId, this node's own list entity.
			string s = string.Format(StringResources.GetString(923145776), listId);
			value2 += s;
			value2 += StringResources.GetString(923167892);
			streamWriter.WriteLine(value2);
		}
	}

	/// <summary>
	/// Writes the RootNode markers with the attribute id map, then one list entity that refers to
	/// them; entityId returns the list id.
	/// </summary>
	private void WriteRootNode(ref int entityId, StepExporter exporter)
	{
		List<int> elementIds = new List<int>();
		int elementId = 0;
		foreach (ModelWrapper wrapper in this.RootNode.GetMarkers())
		{
			wrapper.WriteElements(ref elementId, this.attributeIds, exporter);
			elementIds.Add(elementId);
		}
		string value = string.Empty;
		entityId = exporter.WriteEntity(StringResources.GetString(923166457), ref value);
		string value2 = string.Empty;
		StepValueHelper.AppendEntityReferences(elementIds, ref value2);
		value += value2;
		value += StringResources.GetString(923167892);
		exporter.GetWriter().WriteLine(value);
	}

	public override string ToString()
	{
		return $"{StringResources.GetString(923148023)}{this.Id}";
	}

	public List<ModelWrapper> Vertices;

	public List<ModelWrapper> SecondaryVertices;

	public List<GeometryEntry> Segments;

	public List<int> Indices;

	public List<int> Codes;

	private Hashtable vertexMap;

	private Hashtable entityMap;

	public List<HomogeneousPoint> Entities;

	public List<GeometryEntry> Edges;

	/// <summary>
	/// Filled by WriteEdges, mapping each edge source index to its written id.
	/// </summary>
	private Hashtable edgeIds;

	public List<SectionRecord> Attributes;

	/// <summary>
	/// Filled by WriteAttributes, mapping each record ParentId to its written id.
	/// </summary>
	private Hashtable attributeIds;

	/// <summary>
	/// Its markers are written on every Entities output, with or without Nodes.
	/// </summary>
	public FaceData RootNode;

	/// <summary>
	/// A non-empty Nodes switches WriteSections to the shell form.
	/// </summary>
	public List<FaceData> Nodes;
}
