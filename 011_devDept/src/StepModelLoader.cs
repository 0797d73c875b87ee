/*
 * Builds a tree of Eyeshot model builders from a STEP Part 21 entity table. ReadHeader resets the
 * counters and runs ParseEntities, where a ModelTextLoader fills the entities dictionary; the
 * method then resolves references, attaches group children, builds header metadata and reads the
 * root units. Classify sorts the entities into per-type lists and builds models, either through
 * BuildFromParseNodes or ModelBuilder.BuildModels. ResolveRelations reads those same lists and the
 * case-insensitive name dictionaries to add placement instances and link children under a
 * top-level model, so it must run after Classify. GetProducts, GetShapeList and GetSurfaceList
 * build their lists on first call and cache them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using devDept.Geometry;
using devDept.Eyeshot.v2025;
using Xbim.IO.Step21;

internal sealed partial class StepModelLoader : LoaderBase
{
	/// <summary>
	/// Null until the first GetProducts call, when CollectProducts builds it; later calls reuse
	/// this list.
	/// </summary>
	private List<ModelWrapper> products;

	private List<Element2> faces;

	/// <summary>
	/// Unit nodes that ReadUnitContext reads from the root context; ApplyUnits scans them for the
	/// linear and angular unit entries.
	/// </summary>
	private List<ContainerNode> unitContexts;

	private string statusMessage;

	/// <summary>
	/// Collects warning lines from header parsing and model building; callers read it after
	/// loading.
	/// </summary>
	internal StringBuilder Log;

	/// <summary>
	/// Models returned by Classify; BuildFromParseNodes replaces it with a fresh list before
	/// filling it.
	/// </summary>
	private List<ModelBuilder> models;

	/// <summary>
	/// Created anew by each ParseEntities call; its IsActive flag, set in ResolveRelations, decides
	/// which side of a target object AddInstances treats as parent.
	/// </summary>
	private ModelTextLoader configLoader;

	/// <summary>
	/// Every parsed entity keyed by its id; all Collect* methods and Classify scan this table.
	/// </summary>
	private Dictionary<int, Element2> entities;

	private Element2 rootEntity;

	/// <summary>
	/// Allocated once in the constructor rather than in Classify; Classify adds to it and
	/// BuildFromShape passes it to the model builder.
	/// </summary>
	private List<PairedEntity> pairedEntities;

	private List<Element2> referenceGroups;

	private List<CoordinateSystemInfo> coordinateSystems;

	private List<ParseNode> parseNodes;

	private List<ReferenceResolver> resolvers;

	private List<PairReference> pairReferences;

	private List<EntityReferenceStep> referenceSteps;

	private List<Body2> bodies;

	private List<SingleEntity> singleEntities;

	private List<TargetReference> targetReferences;

	private List<GroupEntity> groupEntities;

	private List<ReportTable> reportTables;

	private List<ElementLink> elementLinks;

	private List<Attribute2> attributes;

	private List<TargetObject> targetObjects;

	private List<ModelWriter> shapes;

	private List<Element2> surfaces;

	private List<EntityGroup> entityGroups;

	private List<ReferenceLink2> referenceLinks;

	/// <summary>
	/// Model name to builder, case-insensitive; AddInstances uses it to find the child model an
	/// instance points at and mark it attached.
	/// </summary>
	private Dictionary<string, ModelBuilder> modelsByName;

	/// <summary>
	/// Instance description to instance, case-insensitive; RegisterCoordinateSystem uses it to keep
	/// every registered description unique.
	/// </summary>
	private Dictionary<string, CoordinateSystemInfo> coordinateSystemsByName;

	/// <summary>
	/// Model name to entity id; AddInstances matches proxies to entities through it, and
	/// RemoveUnusedIds drops names that have no entry in modelsByName.
	/// </summary>
	private Dictionary<string, int> modelIdsByName;

	private linearUnitsType linearUnits;

	private angularUnitsType angularUnits;

	private HeaderMetadata header;

	private int entityCount;

	/// <summary>
	/// Suffix counter for MakeUniqueDescription; ReadHeader resets it to 0.
	/// </summary>
	private int nameCounter;

	private int auxiliaryCount;

	/// <summary>
	/// Filled in by the loader and passed to every entity's Reset during reference resolution.
	/// </summary>
	private bool parseFlag;

	public ModelBuilder CurrentShape;

	/// <summary>
	/// Running id handed by ref to the model builders; Classify resets it to 0.
	/// </summary>
	private int nextId;

	public string FileName;

	public DateTime TimeStamp;

	public string Author;

	public string Organization;

	public string PreprocessorVersion;

	public string OriginatingSystem;

	public string Authorization;

	private double linearScale = 1.0;

	private double angularScale = 1.0;

	/// <summary>
	/// Leaves the per-parse lists null so the lazy getters and Classify can tell they are unbuilt.
	/// The name dictionaries use OrdinalIgnoreCase, so names that differ only in case share one
	/// key.
	/// </summary>
	public StepModelLoader()
	{
		configLoader = null;
		entities = null;
		products = null;
		unitContexts = null;
		models = null;
		faces = null;
		referenceGroups = new List<Element2>();
		pairedEntities = new List<PairedEntity>();
		coordinateSystems = new List<CoordinateSystemInfo>();
		parseNodes = null;
		resolvers = null;
		pairReferences = null;
		referenceSteps = null;
		bodies = null;
		singleEntities = null;
		entityGroups = null;
		modelsByName = new Dictionary<string, ModelBuilder>(StringComparer.OrdinalIgnoreCase);
		coordinateSystemsByName = new Dictionary<string, CoordinateSystemInfo>(StringComparer.OrdinalIgnoreCase);
		referenceLinks = new List<ReferenceLink2>();
		modelIdsByName = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		Log = new StringBuilder();
	}

	public linearUnitsType GetLinearUnits()
	{
		return linearUnits;
	}

	public void SetLinearUnits(linearUnitsType value)
	{
		linearUnits = value;
	}

	public angularUnitsType GetAngularUnits()
	{
		return angularUnits;
	}

	public void SetAngularUnits(angularUnitsType value)
	{
		angularUnits = value;
	}

	public HeaderMetadata GetHeader()
	{
		return header;
	}

	public void SetHeader(HeaderMetadata value)
	{
		header = value;
	}

	/// <summary>
	/// Joins the header lines from the one containing the start marker up to a stop marker. It
	/// strips one pattern and matches a regex whose groups 1 to 6 give file name, time stamp,
	/// author, organization, preprocessor version and originating system, each unescaped as a Part
	/// 21 string. If the match fails, every output is empty or default(DateTime).
	/// </summary>
	public void ReadFileName(StringCollection headerLines, out string fileName, out DateTime timeStamp, out string author, out string organization, out string preprocessorVersion, out string originatingSystem)
	{
		StringBuilder stringBuilder = new StringBuilder();
		XbimP21StringDecoder decoder;
		// Becomes true once the start-marker line is seen. The first block appends the lines after
		// it, and the second block appends the marker line itself; because the flag is still false
		// when that line is tested, the first block skips it and it is not appended twice.
		bool flag = false;
		foreach (string item in headerLines)
		{
			if (flag)
			{
				if (item.Contains(StringResources.GetString(923144477)))
				{
					break;
				}
				if (item.Contains(StringResources.GetString(923168597)))
				{
					break;
				}
				stringBuilder.Append(item);
			}
			if (item.Contains(StringResources.GetString(923144459)))
			{
				flag = true;
				stringBuilder.Append(item);
			}
		}
		Match match = Regex.Match(Regex.Replace(stringBuilder.ToString(), StringResources.GetString(923144443), string.Empty, RegexOptions.Singleline), StringResources.GetString(923144427), RegexOptions.Singleline);
		if (match.Success)
		{
			decoder = new XbimP21StringDecoder();
			fileName = decoder.Unescape(match.Groups[1].Value, -1);
			string s = decoder.Unescape(match.Groups[2].Value, -1);
			// A stamp ending in a bare T (the date/time separator with no time after it) has that
			// T removed, so DateTime.TryParse can still read the date part.
			if (!string.IsNullOrEmpty(s) && char.ToUpper(s[s.Length - 1]) == 'T')
			{
				s = s.Substring(0, s.Length - 1);
			}
			// An unparseable stamp does not throw; it yields default(DateTime) and one log line.
			if (DateTime.TryParse(s, out var result))
			{
				timeStamp = result;
			}
			else
			{
				timeStamp = default(DateTime);
				Log.AppendLine(StringResources.GetString(923144279));
			}
			// Joining a one-element array returns that element, so the separator never appears;
			// the value is just the decoded first list entry.
			author = string.Join(StringResources.GetString(923167762), new string[1] { DecodeList(match.Groups[3].Value) });
			organization = string.Join(StringResources.GetString(923167762), new string[1] { DecodeList(match.Groups[4].Value) });
			preprocessorVersion = decoder.Unescape(match.Groups[5].Value, -1);
			originatingSystem = decoder.Unescape(match.Groups[6].Value, -1);
		}
		else
		{
			fileName = string.Empty;
			timeStamp = default(DateTime);
			author = string.Empty;
			organization = string.Empty;
			preprocessorVersion = string.Empty;
			originatingSystem = string.Empty;
		}

		// Takes group 1 of a regex match on the list text and unescapes it. When nothing matches,
		// Groups[1].Value is the empty string, and that is what goes to Unescape.
		string DecodeList(string value)
		{
			return decoder.Unescape(Regex.Match(value, StringResources.GetString(923144115)).Groups[1].Value, -1);
		}
	}

	/// <summary>
	/// Resets the entity, name and auxiliary counters and the parse flag before a new parse, so
	/// suffixes and counts start again from zero. Returns false when the loader rejects the lines.
	/// </summary>
	public bool ReadHeader(StringCollection textLines)
	{
		entityCount = 0;
		nameCounter = 0;
		auxiliaryCount = 0;
		parseFlag = false;
		return ParseEntities(textLines);
	}

	/// <summary>
	/// Must run before ReadRootUnits, which writes into the header through GetHeader.
	/// </summary>
	private void CreateHeader(List<MetadataEntry> entries)
	{
		HeaderMetadata value = new HeaderMetadata(entries);
		SetHeader(value);
	}

	/// <summary>
	/// Gives each entity its own fresh ModelBuilder. For TargetReference and GroupEntity, only the
	/// first body the builder produces is kept. For CurveGroup, every body is kept, and a body with
	/// no coordinates, or with -1.0 as its first coordinate, takes the group's coordinates.
	/// </summary>
	public void CollectPlacements()
	{
		shapes = new List<ModelWriter>();
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			ModelBuilder builder = new ModelBuilder();
			Element2 value = item.Value;
			if (value is TargetReference targetReference)
			{
				ModelBuilder.AddSheetFaces(builder, targetReference, Log);
				ModelWriter sheet = builder.GetBodies()[0];
				shapes.Add(sheet);
				continue;
			}
			if (value is GroupEntity groupEntity)
			{
				ModelBuilder.AddSolidFaces(builder, groupEntity, Log);
				ModelWriter solid = builder.GetBodies()[0];
				shapes.Add(solid);
				continue;
			}
			if (!(value is CurveGroup curveGroup))
			{
				continue;
			}
			// Only curve groups whose first group has entries produce bodies; all others are
			// skipped.
			if (curveGroup.Groups[0].entries.Count > 0)
			{
				ModelBuilder.AddFaceItems(builder, curveGroup, Log);
				foreach (ModelWriter body in builder.Bodies)
				{
					shapes.Add(body);
					if (curveGroup.Coordinates != null && (body.Coordinates == null || body.Coordinates[0] == -1.0))
					{
						body.Coordinates = curveGroup.Coordinates;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only StepTessellation entities contribute; all items each one produces are appended to the
	/// list.
	/// </summary>
	public void CollectSurfaces()
	{
		surfaces = new List<Element2>();
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			ModelBuilder builder = new ModelBuilder();
			if (item.Value is StepTessellation)
			{
				ModelBuilder.AddItem(builder, item.Value);
				surfaces.AddRange(builder.GetItems());
			}
		}
	}

	/// <summary>
	/// Flattens the children of ChildNodeGroup entities and the sections of IndexedSection entities
	/// into one list. The ref result ends up being the same list object as the faces field.
	/// </summary>
	public void CollectFaces(ref List<Element2> result)
	{
		faces = new List<Element2>();
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			Element2 value = item.Value;
			if (value is ChildNodeGroup childNodeGroup)
			{
				faces.AddRange(childNodeGroup.Children);
				continue;
			}
			if (value is IndexedSection indexedSection)
			{
				faces.AddRange(indexedSection.Sections);
			}
		}
		result = faces;
	}

	/// <summary>
	/// Builds the product list on first use and returns the cached list afterwards.
	/// </summary>
	public void GetProducts(ref List<ModelWrapper> a)
	{
		if (products == null)
		{
			CollectProducts();
		}
		a = products;
	}

	public void GetShapeList(ref List<ModelWriter> a)
	{
		if (shapes == null)
		{
			CollectPlacements();
		}
		a = shapes;
	}

	public void GetSurfaceList(ref List<Element2> a)
	{
		if (surfaces == null)
		{
			CollectSurfaces();
		}
		a = surfaces;
	}

	/// <summary>
	/// Allocates the per-type lists and files each entity under the first type it matches, in the
	/// order tested, so an entity matching several types lands in one list only. It then chooses a
	/// path. If any target object has a group, or there are element links or paired entities,
	/// models are built from parse nodes, but only when reference groups or element links exist.
	/// Otherwise, sheets, solids or report tables go to ModelBuilder.BuildModels. With none of
	/// these, the returned list is empty.
	/// </summary>
	public List<ModelBuilder> Classify()
	{
		models = new List<ModelBuilder>();
		parseNodes = new List<ParseNode>();
		resolvers = new List<ReferenceResolver>();
		pairReferences = new List<PairReference>();
		referenceSteps = new List<EntityReferenceStep>();
		bodies = new List<Body2>();
		singleEntities = new List<SingleEntity>();
		targetReferences = new List<TargetReference>();
		groupEntities = new List<GroupEntity>();
		reportTables = new List<ReportTable>();
		elementLinks = new List<ElementLink>();
		attributes = new List<Attribute2>();
		targetObjects = new List<TargetObject>();
		nextId = 0;
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			Element2 value = item.Value;
			if (value is ReferenceGroup referenceGroup)
			{
				referenceGroups.Add(referenceGroup);
				continue;
			}
			if (value is TargetReference targetReference)
			{
				targetReferences.Add(targetReference);
				continue;
			}
			if (value is GroupEntity groupEntity)
			{
				groupEntities.Add(groupEntity);
				continue;
			}
			if (value is ReportTable reportTable)
			{
				reportTables.Add(reportTable);
				continue;
			}
			if (value is PairedEntity pairedEntity)
			{
				pairedEntities.Add(pairedEntity);
				continue;
			}
			if (value is ParseNode parseNode)
			{
				parseNodes.Add(parseNode);
				continue;
			}
			if (value is ElementLink elementLink)
			{
				elementLinks.Add(elementLink);
				continue;
			}
			if (value is Attribute2 attribute)
			{
				attributes.Add(attribute);
				continue;
			}
			if (value is SingleEntity singleEntity)
			{
				singleEntities.Add(singleEntity);
				continue;
			}
			if (value is Body2 body)
			{
				bodies.Add(body);
				continue;
			}
			if (value is EntityReferenceStep referenceStep)
			{
				referenceSteps.Add(referenceStep);
				continue;
			}
			if (value is PairReference pairReference)
			{
				pairReferences.Add(pairReference);
				continue;
			}
			if (value is ReferenceResolver resolver)
			{
				resolvers.Add(resolver);
				continue;
			}
			if (value is TargetObject targetObject)
			{
				targetObjects.Add(targetObject);
				continue;
			}
			if (value is ReferenceLink2 referenceLink)
			{
				referenceLinks.Add(referenceLink);
			}
		}
		// Example: a single target object that has a group, with no reference groups and no
		// element links, takes this branch but builds nothing, so Classify returns an empty list.
		if (targetObjects.Count((TargetObject target) => target.GetGroup() != null) > 0 || elementLinks.Count > 0 || pairedEntities.Count > 0)
		{
			if (referenceGroups.Count > 0 || elementLinks.Count > 0)
			{
				BuildFromParseNodes(parseNodes);
			}
		}
		else if (targetReferences.Count > 0 || groupEntities.Count > 0 || reportTables.Count > 0)
		{
			ModelBuilder.BuildModels(entities, models, GetLinearUnits(), GetAngularUnits(), modelIdsByName, modelsByName, ref CurrentShape, Log, ref nextId);
		}
		return models;
	}

	/// <summary>
	/// Joins the lists by id: a parse node is matched by resolver.Target, the resolver by a pair
	/// reference's firstTarget, that pair by body.ShapeNode, and the body by singleEntity.Body. A
	/// second chain does the same through reference steps and body.ThemeNode. Each single entity
	/// reached is built against the parse node. The cost grows with the product of the list sizes.
	/// </summary>
	private void BuildFromParseNodes(List<ParseNode> boundaryRepresentationModels)
	{
		models = new List<ModelBuilder>();
		foreach (ParseNode item in boundaryRepresentationModels)
		{
			foreach (ReferenceResolver item2 in resolvers)
			{
				if (item2 == null || item.Id != item2.Target.Id)
				{
					continue;
				}
				foreach (PairReference item3 in pairReferences)
				{
					if (item3 == null || item2.Id != item3.firstTarget.Id)
					{
						continue;
					}
					foreach (Body2 body in bodies)
					{
						if (body == null || body.ShapeNode == null || item3.Id != body.ShapeNode.Id)
						{
							continue;
						}
						foreach (SingleEntity item4 in singleEntities)
						{
							if (item4 != null && item4.Body != null && body.Id == item4.Body.Id)
							{
								BuildFromShape(item4, item, ref nextId);
							}
						}
					}
				}
				foreach (EntityReferenceStep item5 in referenceSteps)
				{
					if (item5 == null || item2.Id != item5.TargetEntry.Id)
					{
						continue;
					}
					foreach (Body2 body2 in bodies)
					{
						if (body2 == null || body2.ThemeNode == null || item5.Id != body2.ThemeNode.Id)
						{
							continue;
						}
						foreach (SingleEntity item6 in singleEntities)
						{
							if (item6 != null && item6.Body != null && body2.Id == item6.Body.Id)
							{
								BuildFromShape(item6, item, ref nextId);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the first non-null reference in the order Material, Group, Boundary, Linked, Joint,
	/// Support. Its id becomes the entity label, and its context supplies the linear units. If none
	/// is set, the label stays -1 and the units stay Unitless. Angular units are always passed as
	/// radians here.
	/// </summary>
	private void BuildFromShape(SingleEntity pShapeRepresentation, ParseNode pAbstractFace, ref int pID)
	{
		int pEntityLabel = -1;
		linearUnitsType pUnits = linearUnitsType.Unitless;
		if (pShapeRepresentation.Material != null)
		{
			pEntityLabel = pShapeRepresentation.Material.Id;
			ReadLinearUnits(pShapeRepresentation.Material.RootObject, ref pUnits);
		}
		else if (pShapeRepresentation.Group != null)
		{
			pEntityLabel = pShapeRepresentation.Group.Id;
			ReadLinearUnits(pShapeRepresentation.Group.Root, ref pUnits);
		}
		else if (pShapeRepresentation.Boundary != null)
		{
			pEntityLabel = pShapeRepresentation.Boundary.Id;
			ReadLinearUnits(pShapeRepresentation.Boundary.Parent, ref pUnits);
		}
		else if (pShapeRepresentation.Linked != null)
		{
			pEntityLabel = pShapeRepresentation.Linked.Id;
			ReadLinearUnits(pShapeRepresentation.Linked.Owner, ref pUnits);
		}
		else if (pShapeRepresentation.Joint != null)
		{
			pEntityLabel = pShapeRepresentation.Joint.Id;
			ReadLinearUnits(pShapeRepresentation.Joint.Parent, ref pUnits);
		}
		else if (pShapeRepresentation.Support != null)
		{
			pEntityLabel = pShapeRepresentation.Support.Id;
			ReadLinearUnits(pShapeRepresentation.Support.ReferenceTarget, ref pUnits);
		}
		ModelBuilder.BuildModelsFromEdges(entities, models, pairedEntities, pEntityLabel, pAbstractFace.Id, pAbstractFace.Tag, pUnits, angularUnitsType.Radians, modelIdsByName, modelsByName, Log, ref pID);
	}

	/// <summary>
	/// Only CommandGroup contexts are read. Every ElementGroup child's nodes are checked, and each
	/// node whose ContainsBye is true overwrites pUnits, so the last one wins. With no match, the
	/// caller's value stays unchanged.
	/// </summary>
	private void ReadLinearUnits(Element2 pShapeRepresentationItem, ref linearUnitsType pUnits)
	{
		if (!(pShapeRepresentationItem is CommandGroup context))
		{
			return;
		}
		List<Element2> forwardItems = context.Children;
		if (forwardItems.Count <= 0)
		{
			return;
		}
		foreach (Element2 item in forwardItems)
		{
			if (!(item is ElementGroup unitContext))
			{
				continue;
			}
			List<ContainerNode> nodes = new List<ContainerNode>();
			unitContext.GetElements(ref nodes);
			if (nodes.Count <= 0)
			{
				continue;
			}
			foreach (ContainerNode item2 in nodes)
			{
				if (item2.ContainsBye())
				{
					pUnits = item2.GetLinearUnitsOnly();
				}
			}
		}
	}

	/// <summary>
	/// Needs Classify to have filled the lists first. With target objects, reference links first
	/// decide through IsReversed which direction instances take; then instances are added, the root
	/// is named, children are linked, and empty proxies and unused ids are pruned. With element
	/// links and more than one parse node, the link-based AddInstances and SetRootName overloads
	/// are used. The last branch is reached only when targetObjects is empty, so its AddInstances
	/// adds nothing and only the pruning steps take effect.
	/// </summary>
	public void ResolveRelations(ref ModelBuilder pShapeRepresentationTopLevelProxy, ref List<ModelBuilder> shapeRepresentationProxies)
	{
		CoordinateSystemInfo root = new CoordinateSystemInfo();
		if (targetObjects.Count > 0)
		{
			if (referenceLinks != null && referenceLinks.Count > 0)
			{
				List<SingleEntity> list = new List<SingleEntity>();
				CollectSingleEntities(list);
				configLoader.IsActive = IsReversed(targetObjects, list);
			}
			AddInstances(targetObjects, shapeRepresentationProxies, coordinateSystems, singleEntities);
			SetRootName(root, shapeRepresentationProxies, targetObjects);
			LinkChildren(ref pShapeRepresentationTopLevelProxy, root, shapeRepresentationProxies);
			PruneEmpty(ref shapeRepresentationProxies, modelsByName);
			RemoveUnusedIds();
			return;
		}
		if (elementLinks.Count > 0 && parseNodes.Count > 1)
		{
			AddInstances(shapeRepresentationProxies, coordinateSystems, singleEntities);
			SetRootName(root, shapeRepresentationProxies, elementLinks);
			LinkChildren(ref pShapeRepresentationTopLevelProxy, root, shapeRepresentationProxies);
			PruneEmpty(ref shapeRepresentationProxies, modelsByName);
			RemoveUnusedIds();
			return;
		}
		if (targetReferences.Count > 0 || groupEntities.Count > 0 || reportTables.Count > 0)
		{
			AddInstances(targetObjects, shapeRepresentationProxies, coordinateSystems, singleEntities);
			PruneEmpty(ref shapeRepresentationProxies, modelsByName);
			RemoveUnusedIds();
		}
	}

	/// <summary>
	/// Examines only the first reference link that has a section, a model node and a first item
	/// that is not a secondary target; the break ends the scan after it. It maps that item to a
	/// shape group id and walks the targets in order. The first target whose group id matches
	/// returns true, and the first whose attribute id matches returns false. No match also gives
	/// false.
	/// </summary>
	private bool IsReversed(List<TargetObject> pTargets, List<SingleEntity> pShapeRepresentations)
	{
		bool result = false;
		if (referenceLinks != null)
		{
			foreach (ReferenceLink2 item in referenceLinks)
			{
				Body2 section = item.targetSection;
				if (section == null)
				{
					continue;
				}
				IndexPairRecord record = section.ModelNode;
				if (record == null)
				{
					continue;
				}
				PairReference first = record.firstItem;
				if (first == null || IsSecondaryTarget(first.Id))
				{
					continue;
				}
				int num = FindGroupId(pShapeRepresentations, first.Id);
				foreach (TargetObject pTarget in pTargets)
				{
					if (pTarget.GetGroupId() == num)
					{
						return true;
					}
					if (pTarget.GetAttributeId() == num)
					{
						return result;
					}
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// A shape entity with a Body matches only through Body.ShapeNode; its Anchor chain is never
	/// checked. Entities without a Body match through Anchor.target.whg.ShapeNode. Returns the
	/// Group id of the first match, or -1.
	/// </summary>
	private int FindGroupId(List<SingleEntity> pShapeRepresentations, int pEntityLabel)
	{
		int result = -1;
		foreach (SingleEntity pShapeRepresentation in pShapeRepresentations)
		{
			if (pShapeRepresentation.Body != null)
			{
				if (pShapeRepresentation.Body.ShapeNode == null || pShapeRepresentation.Body.ShapeNode.Id != pEntityLabel || pShapeRepresentation.Group == null)
				{
					continue;
				}
				result = pShapeRepresentation.Group.Id;
				break;
			}
			if (pShapeRepresentation.Anchor != null && pShapeRepresentation.Anchor.target != null && pShapeRepresentation.Anchor.target.whg != null && pShapeRepresentation.Anchor.target.whg.ShapeNode != null && pShapeRepresentation.Anchor.target.whg.ShapeNode.Id == pEntityLabel)
			{
				result = pShapeRepresentation.Group.Id;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// True when any reference link's model node names this id as its second item.
	/// </summary>
	private bool IsSecondaryTarget(int a)
	{
		bool result = false;
		if (referenceLinks != null)
		{
			foreach (ReferenceLink2 item in referenceLinks)
			{
				Body2 section = item.targetSection;
				if (section != null)
				{
					IndexPairRecord record = section.ModelNode;
					if (record != null && record.secondItem != null && a == record.secondItem.Id)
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
	/// Names are gathered first and removed afterwards, because removing keys while enumerating
	/// Keys would throw InvalidOperationException.
	/// </summary>
	private void RemoveUnusedIds()
	{
		List<string> list = new List<string>();
		foreach (string key in modelIdsByName.Keys)
		{
			if (!modelsByName.TryGetValue(key, out _))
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
			modelIdsByName.Remove(item);
		}
	}

	/// <summary>
	/// Sets the ref argument to the proxy whose name equals the root name; if none matches, the
	/// caller's value is kept and used. Each instance under that proxy is then matched by name to a
	/// proxy, and the match is copied into a new builder that shares its Groups, Faces, Bodies and
	/// Coordinates objects. The copy is added as a child unless a child with that name already
	/// exists, then expanded recursively if it has instances.
	/// </summary>
	public void LinkChildren(ref ModelBuilder pShapeRepresentationTopLevelProxy, CoordinateSystemInfo pAssemblyTopLevelItemProxy, List<ModelBuilder> pShapeRepresentationProxies)
	{
		foreach (ModelBuilder pShapeRepresentationProxy in pShapeRepresentationProxies)
		{
			if (pShapeRepresentationProxy.GetName() == pAssemblyTopLevelItemProxy.GetName())
			{
				pShapeRepresentationTopLevelProxy = pShapeRepresentationProxy;
				pShapeRepresentationTopLevelProxy.Coordinates = pShapeRepresentationProxy.Coordinates;
				break;
			}
		}
		foreach (CoordinateSystemInfo item in pShapeRepresentationTopLevelProxy.Groups)
		{
			foreach (ModelBuilder pShapeRepresentationProxy2 in pShapeRepresentationProxies)
			{
				if (!(item.GetName() == pShapeRepresentationProxy2.GetName()))
				{
					continue;
				}
				ModelBuilder builder = new ModelBuilder();
				builder.Groups = pShapeRepresentationProxy2.Groups;
				builder.Faces = pShapeRepresentationProxy2.Faces;
				builder.SetName(pShapeRepresentationProxy2.GetName());
				builder.Bodies = pShapeRepresentationProxy2.Bodies;
				builder.Coordinates = pShapeRepresentationProxy2.Coordinates;
				if (IsNameMissing(pShapeRepresentationTopLevelProxy.Children, builder.GetName()))
				{
					pShapeRepresentationTopLevelProxy.Children.Add(builder);
				}
				if (builder.Groups.Count > 0)
				{
					AddChildrenRecursive(builder, pShapeRepresentationProxies);
				}
			}
		}
	}

	/// <summary>
	/// Each call adds two levels: children matched from this builder's instances, and their
	/// children. It then recurses on every grandchild that has instances of its own. Names are
	/// compared case-sensitively here, and duplicates are checked per parent only.
	/// </summary>
	private void AddChildrenRecursive(ModelBuilder pShapeRepresentationProxy, List<ModelBuilder> pShapeRepresentationProxies)
	{
		foreach (CoordinateSystemInfo item in pShapeRepresentationProxy.Groups)
		{
			foreach (ModelBuilder pShapeRepresentationProxy2 in pShapeRepresentationProxies)
			{
				if (!(item.GetName() == pShapeRepresentationProxy2.GetName()))
				{
					continue;
				}
				ModelBuilder builder = new ModelBuilder();
				builder.Groups = pShapeRepresentationProxy2.Groups;
				builder.Faces = pShapeRepresentationProxy2.Faces;
				builder.SetName(pShapeRepresentationProxy2.GetName());
				builder.Bodies = pShapeRepresentationProxy2.Bodies;
				builder.Coordinates = pShapeRepresentationProxy2.Coordinates;
				if (IsNameMissing(pShapeRepresentationProxy.Children, builder.GetName()))
				{
					pShapeRepresentationProxy.Children.Add(builder);
				}
				foreach (CoordinateSystemInfo item2 in builder.Groups)
				{
					foreach (ModelBuilder pShapeRepresentationProxy3 in pShapeRepresentationProxies)
					{
						if (!(item2.GetName() == pShapeRepresentationProxy3.GetName()))
						{
							continue;
						}
						ModelBuilder builder2 = new ModelBuilder();
						builder2.Groups = pShapeRepresentationProxy3.Groups;
						builder2.Faces = pShapeRepresentationProxy3.Faces;
						builder2.SetName(pShapeRepresentationProxy3.GetName());
						builder2.Bodies = pShapeRepresentationProxy3.Bodies;
						builder2.Coordinates = pShapeRepresentationProxy3.Coordinates;
						if (IsNameMissing(builder.Children, builder2.GetName()))
						{
							builder.Children.Add(builder2);
						}
						if (builder2.Groups.Count > 0)
						{
							AddChildrenRecursive(builder2, pShapeRepresentationProxies);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Plain == comparison, so it is case-sensitive, unlike the name dictionaries.
	/// </summary>
	private bool IsNameMissing(List<ModelBuilder> a, string b)
	{
		foreach (ModelBuilder item in a)
		{
			if (item.GetName() == b)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With targets, the root name comes from a model that is not attached and has instances; when
	/// several qualify, the last one enumerated wins. Without targets, the last proxy's name is
	/// used. If nothing qualifies, the name stays unset.
	/// </summary>
	private void SetRootName(CoordinateSystemInfo assemblyTopLevelProxyItem, List<ModelBuilder> proxies, List<TargetObject> targets)
	{
		if (targets.Count > 0)
		{
			ModelBuilder value;
			foreach (KeyValuePair<string, ModelBuilder> item in modelsByName)
			{
				value = item.Value;
				if (!value.IsAttached() && value.Groups.Count > 0)
				{
					assemblyTopLevelProxyItem.Name = value.GetName();
				}
			}
		}
		else
		{
			foreach (ModelBuilder item2 in proxies)
			{
				assemblyTopLevelProxyItem.Name = item2.GetName();
			}
		}
	}

	/// <summary>
	/// Same as the target overload, except that any unattached model qualifies, whether or not it
	/// has instances.
	/// </summary>
	private void SetRootName(CoordinateSystemInfo assemblyTopLevelProxyItem, List<ModelBuilder> proxies, List<ElementLink> links)
	{
		if (links.Count > 0)
		{
			ModelBuilder value;
			foreach (string key in modelsByName.Keys)
			{
				value = modelsByName[key];
				if (!value.IsAttached())
				{
					assemblyTopLevelProxyItem.Name = value.GetName();
				}
			}
		}
		else
		{
			foreach (ModelBuilder item in proxies)
			{
				assemblyTopLevelProxyItem.Name = item.GetName();
			}
		}
	}

	/// <summary>
	/// For each shape entity whose material has surfaces, finds the proxies whose id in
	/// modelIdsByName equals the material id; every proxy name must be a key there or the indexer
	/// throws. Each surface link becomes an instance named after the model FindModelName resolves.
	/// Its transform is built from the link's target placement and the owner's first placement. The
	/// referenced model is marked attached, which keeps it out of the root choice in SetRootName.
	/// </summary>
	private void AddInstances(List<ModelBuilder> proxies, List<CoordinateSystemInfo> instances, List<SingleEntity> shapeEntities)
	{
		foreach (SingleEntity shape in shapeEntities)
		{
			Attribute2 material = shape.Material;
			if (material == null || material.Surfaces.Count <= 0)
			{
				continue;
			}
			foreach (ModelBuilder proxy in proxies)
			{
				if (modelIdsByName[proxy.GetName()] != material.Id)
				{
					continue;
				}
				foreach (ElementLink link in material.Surfaces)
				{
					CoordinateSystemInfo info = new CoordinateSystemInfo();
					PairedLink owner = link.ownerRef;
					Attribute2 target = owner.secondReference;
					int nodeId = -1;
					info.Name = FindModelName(target.Id, shapeEntities, ref nodeId);
					info.Id = target.Id;
					info.Code = nodeId;
					info.SetDescription(target.Tag);
					// A blank description falls back to the model name before uniqueness is
					// enforced.
					if (info.GetDescription().Trim() == string.Empty)
					{
						info.SetDescription(info.Name);
					}
					info.SetDescription(RegisterCoordinateSystem(info));
					double[] targetLocation = link.targetRef.Location.GetPoint();
					double[] targetAxis = link.targetRef.Axis.components;
					double[] targetDirection = link.targetRef.RefDirection.components;
					double[] sourceLocation = owner.firstReference.Location.GetPoint();
					double[] sourceAxis = owner.firstReference.Axis.components;
					double[] sourceDirection = owner.firstReference.RefDirection.components;
					info.SetCoefficients(targetLocation, targetAxis, targetDirection, sourceLocation, sourceAxis, sourceDirection);
					proxy.Groups.Add(info);
					instances.Add(info);
					ModelBuilder child = modelsByName[info.Name];
					if (!child.IsAttached())
					{
						child.SetAttached(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// IsActive picks the direction. Example: a target with attribute id 10 and group id 20, proxy
	/// A with id 10 and proxy B with id 20. When inactive, A gets an instance of the model for 20,
	/// with placements in first-then-second order. When active, B gets an instance of 10, with the
	/// placements swapped.
	/// </summary>
	private void AddInstances(List<TargetObject> targets, List<ModelBuilder> proxies, List<CoordinateSystemInfo> instances, List<SingleEntity> shapeEntities)
	{
		if (!configLoader.IsActive)
		{
			foreach (TargetObject target in targets)
			{
				foreach (ModelBuilder proxy in proxies)
				{
					int modelId = modelIdsByName[proxy.GetName()];
					if (target.GetAttributeId() != modelId)
					{
						continue;
					}
					CoordinateSystemInfo info = new CoordinateSystemInfo();
					int nodeId = -1;
					info.Name = FindModelName(target.GetGroupId(), shapeEntities, ref nodeId);
					info.Id = target.GetGroupId();
					info.Code = proxy.Level;
					info.SetDescription(GetLinkName(target.Id));
					if (info.GetDescription().Trim() == string.Empty)
					{
						info.SetDescription(info.Name);
					}
					// Failures in registration or in reading the placement geometry are logged,
					// and only that instance is skipped; the loops carry on.
					try
					{
						info.SetDescription(RegisterCoordinateSystem(info));
						double[] firstLocation = target.GetPaired().FirstReference.Location.GetPoint();
						double[] firstAxis = target.GetPaired().FirstReference.Axis.components;
						double[] firstDirection = target.GetPaired().FirstReference.RefDirection.components;
						double[] secondLocation = target.GetPaired().SecondReference.Location.GetPoint();
						double[] secondAxis = target.GetPaired().SecondReference.Axis.components;
						double[] secondDirection = target.GetPaired().SecondReference.RefDirection.components;
						info.SetCoefficients(firstLocation, firstAxis, firstDirection, secondLocation, secondAxis, secondDirection);
						proxy.Groups.Add(info);
						instances.Add(info);
						ModelBuilder child = modelsByName[info.Name];
						info.AngularUnits = child.AngularUnits;
						info.LinearUnits = child.LinearUnits;
						if (!child.IsAttached())
						{
							child.SetAttached(true);
						}
					}
					catch (Exception)
					{
						Log.AppendLine(StringResources.GetString(923144238));
					}
				}
			}
		}
		if (!configLoader.IsActive)
		{
			return;
		}
		foreach (TargetObject target2 in targets)
		{
			foreach (ModelBuilder proxy2 in proxies)
			{
				int modelId2 = modelIdsByName[proxy2.GetName()];
				if (target2.GetGroupId() != modelId2)
				{
					continue;
				}
				CoordinateSystemInfo info2 = new CoordinateSystemInfo();
				int nodeId2 = -1;
				// The active branch skips targets with no model name instead of registering them.
				// It also records the resolved parse node id as Code, where the other branch
				// records the proxy's Level.
				info2.Name = FindModelName(target2.GetAttributeId(), shapeEntities, ref nodeId2);
				if (string.IsNullOrEmpty(info2.Name))
				{
					continue;
				}
				info2.Id = target2.GetAttributeId();
				info2.Code = nodeId2;
				info2.SetDescription(GetLinkName(target2.Id));
				if (info2.GetDescription().Trim() == string.Empty)
				{
					info2.SetDescription(info2.Name);
				}
				info2.SetDescription(RegisterCoordinateSystem(info2));
				double[] firstLocation2 = target2.GetPaired().FirstReference.Location.GetPoint();
				double[] firstAxis2 = target2.GetPaired().FirstReference.Axis.components;
				double[] firstDirection2 = target2.GetPaired().FirstReference.RefDirection.components;
				double[] secondLocation2 = target2.GetPaired().SecondReference.Location.GetPoint();
				double[] secondAxis2 = target2.GetPaired().SecondReference.Axis.components;
				double[] secondDirection2 = target2.GetPaired().SecondReference.RefDirection.components;
				info2.SetCoefficients(secondLocation2, secondAxis2, secondDirection2, firstLocation2, firstAxis2, firstDirection2);
				proxy2.Groups.Add(info2);
				instances.Add(info2);
				ModelBuilder child2 = modelsByName[info2.Name];
				if (child2 != null)
				{
					info2.AngularUnits = child2.AngularUnits;
					info2.LinearUnits = child2.LinearUnits;
					child2.SetAttached(true);
				}
			}
		}
	}

	/// <summary>
	/// Uses the priority Group, Material, Boundary, Linked, Joint, Support, which differs from
	/// BuildFromShape's order. A matching body is followed through ShapeNode, and only when
	/// ShapeNode is null through ThemeNode, to a parse node whose id goes into nodeId. Returns the
	/// name of the model at that level, an empty string if no model has it, or null if no shape
	/// entity matches.
	/// </summary>
	private string FindModelName(int id, List<SingleEntity> shapeEntities, ref int nodeId)
	{
		int targetId = id;
		foreach (SingleEntity shape in shapeEntities)
		{
			Element2 reference = null;
			if (shape.Group != null)
			{
				reference = shape.Group;
			}
			else if (shape.Material != null)
			{
				reference = shape.Material;
			}
			else if (shape.Boundary != null)
			{
				reference = shape.Boundary;
			}
			else if (shape.Linked != null)
			{
				reference = shape.Linked;
			}
			else if (shape.Joint != null)
			{
				reference = shape.Joint;
			}
			else if (shape.Support != null)
			{
				reference = shape.Support;
			}
			if (reference == null || reference.Id != targetId)
			{
				continue;
			}
			Body2 body = shape.Body;
			if (body == null)
			{
				continue;
			}
			PairReference pair = body.ShapeNode;
			EntityReferenceStep step = body.ThemeNode;
			if (pair != null)
			{
				ReferenceResolver resolver = pair.firstTarget;
				if (resolver == null)
				{
					continue;
				}
				ParseNode node = resolver.Target;
				if (node == null)
				{
					continue;
				}
				nodeId = node.Id;
				return GetModelNameByLevel(nodeId);
			}
			if (step != null)
			{
				ReferenceResolver resolver2 = step.TargetEntry;
				if (resolver2 != null)
				{
					ParseNode node2 = resolver2.Target;
					if (node2 != null)
					{
						nodeId = node2.Id;
						return GetModelNameByLevel(nodeId);
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first model in dictionary order whose Level equals the given value, or an empty
	/// string.
	/// </summary>
	private string GetModelNameByLevel(int level)
	{
		string result = string.Empty;
		foreach (string key in modelsByName.Keys)
		{
			ModelBuilder model = modelsByName[key];
			if (model != null && model.Level == level)
			{
				result = model.GetName();
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// On a successful load, references are resolved before group children are attached. Each child
	/// of an EntityGroup gets the group as its context, and curve groups also get storage from the
	/// entity table. The header is built before ReadRootUnits so that method can write into it. A
	/// failed load leaves the new empty dictionary in place and returns false.
	/// </summary>
	private bool ParseEntities(StringCollection lines)
	{
		bool result = false;
		statusMessage = StringResources.GetString(923144200);
		configLoader = new ModelTextLoader();
		entities = new Dictionary<int, Element2>();
		if (configLoader.Load(lines, this, ref entities, ref entityCount, ref parseFlag))
		{
			ResolveReferences();
			entityGroups = new List<EntityGroup>();
			foreach (Element2 handler in configLoader.GetOutputHandlers())
			{
				EntityGroup group = handler as EntityGroup;
				if (group != null)
				{
					List<Element2> children = group.Children;
					if (children != null)
					{
						foreach (Element2 child in children)
						{
							child.SetContext(group);
							if (child is CurveGroup curveGroup)
							{
								curveGroup.AssignStorage(group, entities);
							}
						}
					}
				}
				if (group != null)
				{
					entityGroups.Add(group);
				}
			}
			CreateHeader(configLoader.GetParsedRules());
			rootEntity = configLoader.RootHandler;
			ReadRootUnits();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The root must be one of five types. Its Tag goes into the header, and its context's children
	/// supply the unit context: index 2 when there are more than two children, otherwise index 1.
	/// For example, three children use items[2] and two use items[1]. Any other root type only
	/// changes the status message.
	/// </summary>
	private void ReadRootUnits()
	{
		LinkedEntity linked = rootEntity as LinkedEntity;
		Attribute2 attribute = rootEntity as Attribute2;
		ListReference listReference = rootEntity as ListReference;
		ReferenceGroup referenceGroup = rootEntity as ReferenceGroup;
		ReferenceGroup2 referenceGroup2 = rootEntity as ReferenceGroup2;
		if (attribute != null || listReference != null || referenceGroup != null || linked != null || referenceGroup2 != null)
		{
			CommandGroup context = null;
			if (attribute != null)
			{
				GetHeader().SetMetadataValue8(attribute.Tag);
				context = attribute.RootObject as CommandGroup;
			}
			else if (listReference != null)
			{
				GetHeader().SetMetadataValue8(listReference.Tag);
				context = listReference.Parent as CommandGroup;
			}
			else if (referenceGroup != null)
			{
				GetHeader().SetMetadataValue8(referenceGroup.Tag);
				context = referenceGroup.Root as CommandGroup;
			}
			else if (linked != null)
			{
				GetHeader().SetMetadataValue8(linked.Tag);
				context = linked.Owner as CommandGroup;
			}
			else if (referenceGroup2 != null)
			{
				GetHeader().SetMetadataValue8(referenceGroup2.Tag);
				context = referenceGroup2.ReferenceTarget as CommandGroup;
			}
			if (context == null)
			{
				return;
			}
			List<Element2> items = context.Children;
			if (items != null)
			{
				if (items.Count > 2)
				{
					ReadUnitContext(items[2]);
					return;
				}
				ReadUnitContext(items[1]);
			}
		}
		else
		{
			statusMessage = StringResources.GetString(923144186);
		}
	}

	/// <summary>
	/// A non-ElementGroup item keeps the previous unitContexts list, and ApplyUnits still runs on
	/// it.
	/// </summary>
	private void ReadUnitContext(Element2 item)
	{
		if (item != null)
		{
			if (item is ElementGroup unitContext)
			{
				unitContexts = new List<ContainerNode>();
				unitContext.GetElements(ref unitContexts);
			}
			ApplyUnits();
		}
	}

	/// <summary>
	/// The last node passing ContainsBye is taken as linear and the last passing ContainsAjf as
	/// angular. A node passing both counts as linear only. One scale variable goes by ref to both
	/// setters, so the angular call starts from whatever value the linear call left.
	/// </summary>
	private void ApplyUnits()
	{
		double scale = 1.0;
		ContainerNode linearNode = null;
		ContainerNode angularNode = null;
		for (int i = 0; i < unitContexts.Count; i++)
		{
			if (unitContexts[i].ContainsBye())
			{
				linearNode = unitContexts[i];
			}
			else if (unitContexts[i].ContainsAjf())
			{
				angularNode = unitContexts[i];
			}
		}
		SetLinearScale(linearNode, ref scale);
		SetAngularScale(angularNode, ref scale);
	}

	private void SetAngularScale(ContainerNode node, ref double scale)
	{
		SetAngularUnits(node.GetAngularUnits(ref scale));
		angularScale = scale;
	}

	private void SetLinearScale(ContainerNode node, ref double scale)
	{
		SetLinearUnits(node.GetLinearUnits(ref scale));
		linearScale = scale;
	}

	/// <summary>
	/// Every entity is reset once. ShapeSelector entities then get a second Reset after all
	/// entities have had their first, so that pass runs against a fully reset table.
	/// </summary>
	private void ResolveReferences()
	{
		List<int> selectorIds = new List<int>();
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			item.Value.Reset(entities, parseFlag);
			if (item.Value is ShapeSelector)
			{
				selectorIds.Add(item.Key);
			}
		}
		foreach (int id in selectorIds)
		{
			((ShapeSelector)entities[id]).Reset(entities, parseFlag);
		}
	}

	/// <summary>
	/// ReferenceLink3 entities are wrapped directly. Curve groups whose first group has links
	/// contribute every face their builder makes; each face takes the group's caption, and takes
	/// the group's coordinates when it has none or its first coordinate is -1.0.
	/// </summary>
	private void CollectProducts()
	{
		products = new List<ModelWrapper>();
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			Element2 value = item.Value;
			if (value is ReferenceLink3 referenceLink)
			{
				ModelWrapper product = new ModelWrapper(referenceLink);
				products.Add(product);
				continue;
			}
			if (!(value is CurveGroup curveGroup))
			{
				continue;
			}
			if (curveGroup.Groups[0].links.Count > 0)
			{
				ModelBuilder builder = new ModelBuilder();
				ModelBuilder.AddFaceItems(builder, curveGroup, Log);
				foreach (ModelWrapper face in builder.Faces)
				{
					face.Caption = curveGroup.Caption;
					products.Add(face);
					if (curveGroup.Coordinates != null && (face.Coordinates == null || face.Coordinates[0] == -1.0))
					{
						face.Coordinates = curveGroup.Coordinates;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the model-node name of the first reference link that points at this target and has a
	/// section with a model node, or an empty string.
	/// </summary>
	private string GetLinkName(int id)
	{
		string result = string.Empty;
		foreach (ReferenceLink2 item in referenceLinks)
		{
			TargetObject target = item.targetObject;
			if (target != null && target.Id == id)
			{
				Body2 section = item.targetSection;
				if (section != null && section.ModelNode != null)
				{
					result = section.ModelNode.GetName();
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Scans the whole entity table afresh, independent of the list Classify builds.
	/// </summary>
	private void CollectSingleEntities(List<SingleEntity> list)
	{
		foreach (KeyValuePair<int, Element2> item in entities)
		{
			if (item.Value is SingleEntity singleEntity)
			{
				list.Add(singleEntity);
			}
		}
	}

	/// <summary>
	/// A nonblank, unused description is registered as is. Otherwise the description gets a numeric
	/// suffix and is checked once more; if it is still taken or blank, this throws. The
	/// target-based AddInstances catches and logs that exception, but the link-based overload does
	/// not. Example: a second instance described Bolt becomes Bolt followed by a resource separator
	/// and 0.
	/// </summary>
	private string RegisterCoordinateSystem(CoordinateSystemInfo info)
	{
		string result;
		if (!coordinateSystemsByName.ContainsKey(info.GetDescription()) && info.GetDescription().Trim() != string.Empty)
		{
			coordinateSystemsByName.Add(info.GetDescription(), info);
			result = info.GetDescription();
		}
		else
		{
			MakeUniqueDescription(info);
			if (!coordinateSystemsByName.ContainsKey(info.GetDescription()) && info.GetDescription().Trim() != string.Empty)
			{
				coordinateSystemsByName.Add(info.GetDescription(), info);
				result = info.GetDescription();
			}
			else
			{
				throw new Exception(StringResources.GetString(923144153));
			}
		}
		return result;
	}

	/// <summary>
	/// The suffix uses the shared nameCounter, which increases with every renamed description in
	/// the parse. The new name is not re-checked here; RegisterCoordinateSystem does that.
	/// </summary>
	private void MakeUniqueDescription(CoordinateSystemInfo info)
	{
		string description = info.GetDescription();
		if (description.Trim() != string.Empty && coordinateSystemsByName[description] != null)
		{
			info.SetDescription(description + StringResources.GetString(923172393) + (nameCounter++).ToString());
		}
	}
}
