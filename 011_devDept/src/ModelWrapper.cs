/*
 * Wraps one structural model element and its grouped geometry, turning typed parameter arrays into
 * element objects and back, and writes the result through an exporter. Each constructor picks a
 * ModelKind from the runtime type of the given element, or of the node's parent, the composite's
 * owner or the link's target. It then fills per-member groups of geometry entries, points and
 * flags. Setters build a new element and set the kind together, while each TryGet reader checks
 * the kind first and returns false on a mismatch. The writers emit child records first, then the
 * model through WriteModel, then the record that references their ids.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

internal sealed class ModelWrapper : Element2
{
	/// <summary>
	/// Set by the constructors and setters; WriteModel and every TryGet reader cast Model according
	/// to this value, so Model and kind must always be changed together.
	/// </summary>
	private ModelKind _kind;

	/// <summary>
	/// The wrapped element; its runtime type is what the constructors test to choose the kind, and
	/// WriteModel writes it before any record that references it.
	/// </summary>
	public Element2 Model;

	/// <summary>
	/// One list of geometry entries per member group, built by the initializers; WriteElements
	/// walks it in order and treats index 0 as the primary group.
	/// </summary>
	public List<List<GeometryEntry>> Results;

	/// <summary>
	/// Flat list of every segment record across all children, filled only by the reference-link
	/// initializer and read by WriteSegments.
	/// </summary>
	internal List<CurveRecord> Segments;

	/// <summary>
	/// Point groups from indexed-node members; when FlagGroups is empty and this has groups,
	/// WriteElements takes the node path.
	/// </summary>
	public List<List<CartesianPointData>> NodeGroups;

	/// <summary>
	/// Per-group flag lists parallel to Results; whether it holds any groups decides which path
	/// WriteElements takes.
	/// </summary>
	public List<List<bool>> FlagGroups;

	/// <summary>
	/// One enabled state per member or per provider, chosen by index to pick the true-flag or
	/// false-flag string for each written group.
	/// </summary>
	public List<bool> ElementFlags;

	public List<GeometryEntry> Loads;

	/// <summary>
	/// Index of the last enabled member, set by the composite initializer; stays -1 when no member
	/// is enabled, and GetElementLoads returns it.
	/// </summary>
	private int _selectedIndex = -1;

	/// <summary>
	/// Id copied from a composite or link; GetKemIndex falls back to it only when Model is null.
	/// </summary>
	private int _elementId = -1;

	/// <summary>
	/// Written between two fixed strings into the element records emitted by both WriteElements
	/// overloads.
	/// </summary>
	internal string label = string.Empty;

	public List<int> Indices;

	public List<int> Offsets;

	/// <summary>
	/// Set only by the reference-node initializer.
	/// </summary>
	private int _parentId = -1;

	/// <summary>
	/// Selects the true-flag or false-flag string that closes the element and section records.
	/// </summary>
	private bool _outputFlag;

	/// <summary>
	/// Providers whose Indices are mapped through the hashtable in the hashtable overload of
	/// WriteElements; position i pairs with ElementFlags[i].
	/// </summary>
	public List<BoundaryProvider> Elements;

	/// <summary>
	/// Builds an empty wrapper with kind None and no model, so WriteModel returns 0. With
	/// FlagGroups and NodeGroups null, the flag and node-group getters report nothing. Every
	/// coordinate starts at -1, which the writers read as no coordinates.
	/// </summary>
	public ModelWrapper()
	{
		SetKind(ModelKind.None);
		Model = null;
		Results = null;
		Segments = null;
		NodeGroups = null;
		FlagGroups = null;
		ElementFlags = null;
		_outputFlag = false;
		Loads = new List<GeometryEntry>();
		Elements = new List<BoundaryProvider>();
		Indices = new List<int>();
		Offsets = new List<int>();
		Coordinates = new double[3] { -1.0, -1.0, -1.0 };
	}

	/// <summary>
	/// Builds a wrapper over an element and a set of providers, with one flag in d per provider.
	/// Only a recognized element type stores anything; otherwise Model, the providers and the flags
	/// stay unset.
	/// </summary>
	public ModelWrapper(Element2 a, bool b, BoundaryProvider[] c, bool[] d)
	{
		// The first matching type test wins, so the order of this chain decides the kind for a
		// type that passes more than one test.
		if (a is SectionReference)
		{
			SetKind(ModelKind.Section);
		}
		else if (a is PercentCell)
		{
			SetKind(ModelKind.PercentCell);
		}
		else if (a is StepParsedEntity)
		{
			SetKind(ModelKind.ParsedEntity);
		}
		else if (a is WeightedGroupRecord)
		{
			SetKind(ModelKind.WeightedGroup);
		}
		else if (a is ParsedCurveElement)
		{
			SetKind(ModelKind.CurveElement);
		}
		else if (a is BeamElement)
		{
			SetKind(ModelKind.Beam);
		}
		else if (a is PatchData)
		{
			SetKind(ModelKind.Patch);
		}
		else if (a is PointLoad)
		{
			SetKind(ModelKind.PointLoad);
		}
		else if (a is IndexedTermBinding)
		{
			SetKind(ModelKind.IndexedTerm);
		}
		else if (a is IndexedGroupRecord)
		{
			SetKind(ModelKind.IndexedGroup);
		}
		else if (a is HingedBeam)
		{
			SetKind(ModelKind.HingedBeam);
		}
		else if (a is SubModel)
		{
			SetKind(ModelKind.SubModel);
		}
		else
		{
			SetKind(ModelKind.None);
		}
		// For an unrecognized element, Model stays null and the Elements and ElementFlags fields
		// are left unset; Coordinates is still assigned below.
		if (GetKind() != ModelKind.None)
		{
			Model = a;
			SetOutputFlag(b);
			Elements = new List<BoundaryProvider>();
			// Copies d so later changes to the caller's array do not reach this wrapper; its
			// length should match c, because both are indexed by the same i when written.
			ElementFlags = new List<bool>(d);
			Indices = new List<int>();
			BoundaryProvider[] array = c;
			foreach (BoundaryProvider item in array)
			{
				Elements.Add(item);
			}
		}
		Coordinates = new double[3] { -1.0, -1.0, -1.0 };
	}

	/// <summary>
	/// Sets the kind only for SubModel or IndexedGroupRecord, and otherwise leaves it at the enum
	/// default; TryGetSubModel relies on this and then sets the kind itself.
	/// </summary>
	public ModelWrapper(Element2 a)
	{
		if (a is SubModel)
		{
			SetKind(ModelKind.SubModel);
		}
		else if (a is IndexedGroupRecord)
		{
			SetKind(ModelKind.IndexedGroup);
		}
		Model = a;
		Coordinates = new double[3] { -1.0, -1.0, -1.0 };
	}

	/// <summary>
	/// Takes the kind from the node's parent; coordinates and label are fetched before Initialize,
	/// which then stores the parent as Model and fills the groups.
	/// </summary>
	internal ModelWrapper(ReferenceNode a)
	{
		Element2 parent = a.parent;
		Coordinates = new double[3] { -1.0, -1.0, -1.0 };
		Loads = new List<GeometryEntry>();
		Indices = new List<int>();
		Offsets = new List<int>();
		if (parent is SectionReference)
		{
			SetKind(ModelKind.Section);
		}
		else if (parent is StepParsedEntity)
		{
			SetKind(ModelKind.ParsedEntity);
		}
		else if (parent is WeightedGroupRecord)
		{
			SetKind(ModelKind.WeightedGroup);
		}
		else if (parent is ParsedCurveElement)
		{
			SetKind(ModelKind.CurveElement);
		}
		else if (parent is PercentCell)
		{
			SetKind(ModelKind.PercentCell);
		}
		else if (parent is BeamElement)
		{
			SetKind(ModelKind.Beam);
		}
		else if (parent is PatchData)
		{
			SetKind(ModelKind.Patch);
		}
		else if (parent is PointLoad)
		{
			SetKind(ModelKind.PointLoad);
		}
		else if (parent is IndexedTermBinding)
		{
			SetKind(ModelKind.IndexedTerm);
		}
		else if (parent is IndexedGroupRecord)
		{
			SetKind(ModelKind.IndexedGroup);
		}
		else if (parent is HingedBeam)
		{
			SetKind(ModelKind.HingedBeam);
		}
		else if (parent is SubModel)
		{
			SetKind(ModelKind.SubModel);
		}
		else
		{
			SetKind(ModelKind.None);
		}
		// May replace the -1 defaults; if it leaves them, the writers skip the coordinate record.
		a.GetCoordinates(ref this.Coordinates, ref this.Label);
		Initialize(a);
	}

	/// <summary>
	/// When a is null, nothing is assigned here and the kind stays at the enum default.
	/// </summary>
	internal ModelWrapper(CompositeStepEntity a)
	{
		if (a != null)
		{
			Element2 owner = a.owner;
			Coordinates = new double[3] { -1.0, -1.0, -1.0 };
			Loads = new List<GeometryEntry>();
			Indices = new List<int>();
			Offsets = new List<int>();
			if (owner is SectionReference)
			{
				SetKind(ModelKind.Section);
			}
			else if (owner is StepParsedEntity)
			{
				SetKind(ModelKind.ParsedEntity);
			}
			else if (owner is WeightedGroupRecord)
			{
				SetKind(ModelKind.WeightedGroup);
			}
			else if (owner is ParsedCurveElement)
			{
				SetKind(ModelKind.CurveElement);
			}
			else if (owner is PercentCell)
			{
				SetKind(ModelKind.PercentCell);
			}
			else if (owner is BeamElement)
			{
				SetKind(ModelKind.Beam);
			}
			else if (owner is PatchData)
			{
				SetKind(ModelKind.Patch);
			}
			else if (owner is PointLoad)
			{
				SetKind(ModelKind.PointLoad);
			}
			else if (owner is IndexedTermBinding)
			{
				SetKind(ModelKind.IndexedTerm);
			}
			else if (owner is IndexedGroupRecord)
			{
				SetKind(ModelKind.IndexedGroup);
			}
			else if (owner is HingedBeam)
			{
				SetKind(ModelKind.HingedBeam);
			}
			else if (owner is SubModel)
			{
				SetKind(ModelKind.SubModel);
			}
			else
			{
				SetKind(ModelKind.None);
			}
			// The composite supplies the coordinates before Initialize copies its id, tag, owner
			// and members.
			a.GetCoordinates(ref this.Coordinates, ref this.Label);
			Initialize(a);
		}
	}

	/// <summary>
	/// Same pattern as the composite constructor, using the link's target as the element and its
	/// children as the groups; a null link assigns nothing.
	/// </summary>
	internal ModelWrapper(ReferenceLink3 a)
	{
		if (a != null)
		{
			Element2 target = a.Target;
			Coordinates = new double[3] { -1.0, -1.0, -1.0 };
			Loads = new List<GeometryEntry>();
			Indices = new List<int>();
			Offsets = new List<int>();
			if (target is SectionReference)
			{
				SetKind(ModelKind.Section);
			}
			else if (target is StepParsedEntity)
			{
				SetKind(ModelKind.ParsedEntity);
			}
			else if (target is WeightedGroupRecord)
			{
				SetKind(ModelKind.WeightedGroup);
			}
			else if (target is ParsedCurveElement)
			{
				SetKind(ModelKind.CurveElement);
			}
			else if (target is PercentCell)
			{
				SetKind(ModelKind.PercentCell);
			}
			else if (target is BeamElement)
			{
				SetKind(ModelKind.Beam);
			}
			else if (target is PatchData)
			{
				SetKind(ModelKind.Patch);
			}
			else if (target is PointLoad)
			{
				SetKind(ModelKind.PointLoad);
			}
			else if (target is IndexedTermBinding)
			{
				SetKind(ModelKind.IndexedTerm);
			}
			else if (target is IndexedGroupRecord)
			{
				SetKind(ModelKind.IndexedGroup);
			}
			else if (target is HingedBeam)
			{
				SetKind(ModelKind.HingedBeam);
			}
			else if (target is SubModel)
			{
				SetKind(ModelKind.SubModel);
			}
			else
			{
				SetKind(ModelKind.None);
			}
			a.GetCoordinates(ref this.Coordinates, ref this.Label);
			Initialize(a);
		}
	}

	public ModelKind GetKind()
	{
		return _kind;
	}

	public void SetKind(ModelKind a)
	{
		_kind = a;
	}

	public bool GetOutputFlag()
	{
		return _outputFlag;
	}

	public void SetOutputFlag(bool a)
	{
		_outputFlag = a;
	}

	/// <summary>
	/// Returns the model's own id when a model exists; otherwise it returns _elementId, which is -1
	/// unless a composite or link initializer set it.
	/// </summary>
	public int GetKemIndex()
	{
		if (Model == null)
		{
			return _elementId;
		}
		return Model.Id;
	}

	/// <summary>
	/// For a Section wrapper, returns true even when the section has no placement table; in that
	/// case the three ref arrays are left as the caller passed them. b receives the reference
	/// direction and c the axis.
	/// </summary>
	public bool TryGetNodeData(ref double[] a, ref double[] b, ref double[] c)
	{
		if (GetKind() != ModelKind.Section)
		{
			return false;
		}
		PlacementEntity table = (Model as SectionReference).Table;
		if (table != null)
		{
			a = table.Location.GetPoint();
			c = table.Axis.components;
			b = table.RefDirection.components;
		}
		return true;
	}

	/// <summary>
	/// Has the same effect as SetOutputFlag.
	/// </summary>
	public void AssignOutputFlag(bool a)
	{
		_outputFlag = a;
	}

	/// <summary>
	/// Copies the load's target into a new GeometryEntry and reads the magnitude and direction
	/// components from its evaluator.
	/// </summary>
	public bool TryGetPointLoad(ref GeometryEntry a, ref double b, ref double[] c)
	{
		if (GetKind() != ModelKind.PointLoad)
		{
			return false;
		}
		PointLoad pointLoad = Model as PointLoad;
		a = new GeometryEntry(pointLoad.target);
		b = pointLoad.evaluator.Magnitude;
		c = pointLoad.evaluator.Direction.components;
		return true;
	}

	/// <summary>
	/// Replaces Model with a new point load whose direction entity is built from the magnitude b
	/// and the components c.
	/// </summary>
	public void SetPointLoad(ref GeometryEntry a, ref double b, ref double[] c)
	{
		SetKind(ModelKind.PointLoad);
		DirectionStepEntity direction = new DirectionStepEntity(ref b, ref c);
		PointLoad pointLoad = new PointLoad(a, direction);
		Model = pointLoad;
	}

	/// <summary>
	/// Returns true for an IndexedTerm wrapper even without a placement binding; then only a is
	/// set, and b and c keep the caller's values.
	/// </summary>
	public bool TryGetLoadCase(ref GeometryEntry a, ref double[] b, ref double[] c)
	{
		if (GetKind() != ModelKind.IndexedTerm)
		{
			return false;
		}
		IndexedTermBinding binding = Model as IndexedTermBinding;
		a = new GeometryEntry(binding._target);
		if (binding._binding != null)
		{
			b = binding._binding.Point.GetPoint();
			c = binding._binding.Direction.components;
		}
		return true;
	}

	/// <summary>
	/// Builds a section element from two arrays; the overload below also passes a third array to
	/// the section's constructor.
	/// </summary>
	public void SetTruss(double[] a, double[] b)
	{
		SetKind(ModelKind.Section);
		SectionReference section = new SectionReference(a, b);
		Model = section;
	}

	public void SetTruss(double[] a, double[] b, double[] c)
	{
		SetKind(ModelKind.Section);
		SectionReference section = new SectionReference(a, b, c);
		Model = section;
	}

	/// <summary>
	/// Appends rows to e rather than replacing it, so the caller must pass a non-null list, usually
	/// an empty one. The kind must be Patch or WeightedGroup. For an unweighted patch only the
	/// degrees and points are set, and c and d are left unchanged.
	/// </summary>
	public bool TryGetMeshResults(ref int a, ref int b, ref List<double> c, ref List<double> d, ref List<List<HomogeneousPoint>> e)
	{
		if (GetKind() != ModelKind.Patch && GetKind() != ModelKind.WeightedGroup)
		{
			return false;
		}
		PatchData patch;
		// The as-cast yields null for a patch, which sends control to the PatchData branch below.
		WeightedGroupRecord record = Model as WeightedGroupRecord;
		if (record != null)
		{
			a = record.GetRowIndex();
			b = record.GetColumnIndex();
			c = record.GetExpandedFirst();
			d = record.GetExpandedSecond();
			// Weighted-group points are copied into HomogeneousPoint rows without setting any
			// weight slot.
			for (int l = 0; l < record.GetItemGroups().Count; l++)
			{
				List<HomogeneousPoint> pointRow = new List<HomogeneousPoint>();
				List<CartesianPointData> sourceRow = record.GetItemGroups()[l];
				for (int column = 0; column < sourceRow.Count; column++)
				{
					HomogeneousPoint homogeneousPoint = new HomogeneousPoint(sourceRow[column]);
					pointRow.Add(homogeneousPoint);
				}
				e.Add(pointRow);
			}
		}
		else if (Model is PatchData)
		{
			patch = Model as PatchData;
			if (!patch.IsUnweighted())
			{
				a = patch.GetDegreeU();
				b = patch.GetDegreeV();
				c = patch.GetExpandedKnotsU();
				d = patch.GetExpandedKnotsV();
				for (int row = 0; row < patch.GetControlPoints().Count; row++)
				{
					List<HomogeneousPoint> pointRow = new List<HomogeneousPoint>();
					List<CartesianPointData> controlRow = patch.GetControlPoints()[row];
					List<double> weightRow = patch.GetWeights()[row];
					for (int i = 0; i < controlRow.Count; i++)
					{
						HomogeneousPoint point = new HomogeneousPoint(controlRow[i]);
						// Puts the weight into the fourth coordinate slot; for example, a control
						// point with weight 0.5 gets 0.5 at index 3.
						point.GetCoordinates()[3] = weightRow[i];
						pointRow.Add(point);
					}
					e.Add(pointRow);
				}
			}
			else
			{
				// This branch still copies each row's weights into the points but skips the knot
				// vectors.
				a = patch.GetDegreeU();
				b = patch.GetDegreeV();
				for (int j = 0; j < patch.GetControlPoints().Count; j++)
				{
					List<HomogeneousPoint> pointRow = new List<HomogeneousPoint>();
					List<CartesianPointData> controlRow = patch.GetControlPoints()[j];
					List<double> weightRow = patch.GetWeights()[j];
					for (int k = 0; k < controlRow.Count; k++)
					{
						HomogeneousPoint point = new HomogeneousPoint(controlRow[k]);
						point.GetCoordinates()[3] = weightRow[k];
						pointRow.Add(point);
					}
					e.Add(pointRow);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Like TryGetMeshResults, this appends rows to c, so c must not be null; it returns true even
	/// when Model is not an IndexedGroupRecord.
	/// </summary>
	public bool TryGetShellResults(ref int a, ref int b, ref List<List<HomogeneousPoint>> c)
	{
		if (GetKind() != ModelKind.IndexedGroup)
		{
			return false;
		}
		IndexedGroupRecord record = Model as IndexedGroupRecord;
		if (record != null)
		{
			a = record.GetRowIndex();
			b = record.GetColumnIndex();
			for (int i = 0; i < record.GetItemGroups().Count; i++)
			{
				int j;
				List<HomogeneousPoint> pointRow = new List<HomogeneousPoint>();
				List<CartesianPointData> sourceRow = record.GetItemGroups()[i];
				for (j = 0; j < sourceRow.Count; j++)
				{
					HomogeneousPoint homogeneousPoint = new HomogeneousPoint(sourceRow[j]);
					pointRow.Add(homogeneousPoint);
				}
				c.Add(pointRow);
			}
		}
		return true;
	}

	/// <summary>
	/// Turns homogeneous rows back into CartesianPointData rows, keeping the row and column layout
	/// of e, and stores a weighted-group record with the two ints and the two lists.
	/// </summary>
	public void SetPlaneMesh(int a, int b, List<double> c, List<double> d, List<List<HomogeneousPoint>> e)
	{
		SetKind(ModelKind.WeightedGroup);
		int i;
		List<List<CartesianPointData>> rows = new List<List<CartesianPointData>>();
		List<CartesianPointData> row;
		List<HomogeneousPoint> sourceRow;
		int j;
		for (i = 0; i < e.Count; i++)
		{
			row = new List<CartesianPointData>();
			sourceRow = e[i];
			for (j = 0; j < sourceRow.Count; j++)
			{
				CartesianPointData point = new CartesianPointData(sourceRow[j].GetCoordinates());
				row.Add(point);
			}
			rows.Add(row);
		}
		WeightedGroupRecord record = new WeightedGroupRecord(a, b, c, d, rows);
		Model = record;
	}

	/// <summary>
	/// Same row conversion as SetPlaneMesh, but it builds an indexed-group record that holds only
	/// the two ints and the points.
	/// </summary>
	public void SetShellMesh(int a, int b, List<List<HomogeneousPoint>> c)
	{
		SetKind(ModelKind.IndexedGroup);
		int i;
		List<List<CartesianPointData>> rows = new List<List<CartesianPointData>>();
		List<CartesianPointData> row;
		List<HomogeneousPoint> sourceRow;
		int j;
		for (i = 0; i < c.Count; i++)
		{
			row = new List<CartesianPointData>();
			sourceRow = c[i];
			for (j = 0; j < sourceRow.Count; j++)
			{
				CartesianPointData point = new CartesianPointData(sourceRow[j].GetCoordinates());
				row.Add(point);
			}
			rows.Add(row);
		}
		IndexedGroupRecord record = new IndexedGroupRecord(a, b, rows);
		Model = record;
	}

	/// <summary>
	/// Same row conversion as SetPlaneMesh, but it stores a PatchData, so WriteModel later writes
	/// it as a surface.
	/// </summary>
	public void SetSolidMesh(int a, int b, List<double> c, List<double> d, List<List<HomogeneousPoint>> e)
	{
		SetKind(ModelKind.Patch);
		int i;
		List<List<CartesianPointData>> rows = new List<List<CartesianPointData>>();
		List<CartesianPointData> row;
		List<HomogeneousPoint> sourceRow;
		int j;
		for (i = 0; i < e.Count; i++)
		{
			row = new List<CartesianPointData>();
			sourceRow = e[i];
			for (j = 0; j < sourceRow.Count; j++)
			{
				CartesianPointData point = new CartesianPointData(sourceRow[j].GetCoordinates());
				row.Add(point);
			}
			rows.Add(row);
		}
		PatchData patch = new PatchData(a, b, c, d, rows);
		Model = patch;
	}

	/// <summary>
	/// Builds an axis placement from point b and direction c, and binds it to the geometry entry a.
	/// </summary>
	public void SetLoadCase(GeometryEntry a, double[] b, double[] c)
	{
		SetKind(ModelKind.IndexedTerm);
		AxisPlacement placement = new AxisPlacement(b, c);
		IndexedTermBinding binding = new IndexedTermBinding(a, placement);
		Model = binding;
	}

	/// <summary>
	/// Each of the setters from here to SetCable builds a PlacementEntity from three arrays, wraps
	/// it in the element type that matches the new kind, and always returns true.
	/// </summary>
	public bool SetSpring(double[] a, double b, double[] c, double[] d)
	{
		SetKind(ModelKind.PercentCell);
		PercentCell cell = new PercentCell(new PlacementEntity(a, c, d), b);
		Model = cell;
		return true;
	}

	public bool SetBeam(double[] a, double b, double c, double[] d, double[] e)
	{
		SetKind(ModelKind.Beam);
		BeamElement beam = new BeamElement(new PlacementEntity(a, d, e), b, c);
		Model = beam;
		return true;
	}

	public bool SetHingedBeam(double[] a, double b, double c, double[] d, double[] e, bool f)
	{
		SetKind(ModelKind.HingedBeam);
		HingedBeam hingedBeam = new HingedBeam(new PlacementEntity(a, d, e), b, c, f);
		Model = hingedBeam;
		return true;
	}

	public bool SetFrame(double[] a, double[] b, double[] c, double d, double e)
	{
		SetKind(ModelKind.CurveElement);
		ParsedCurveElement curveElement = new ParsedCurveElement(new PlacementEntity(a, b, c), d, e);
		Model = curveElement;
		return true;
	}

	public bool SetCable(double[] a, double[] b, double[] c, double d)
	{
		SetKind(ModelKind.ParsedEntity);
		StepParsedEntity parsedEntity = new StepParsedEntity(new PlacementEntity(a, b, c), d);
		Model = parsedEntity;
		return true;
	}

	/// <summary>
	/// The location is copied only when it exists. c receives the reference direction and d the
	/// axis; both vectors are read without a null check.
	/// </summary>
	public bool TryGetCable(ref double[] a, ref double b, ref double[] c, ref double[] d)
	{
		if (GetKind() != ModelKind.ParsedEntity)
		{
			return false;
		}
		StepParsedEntity parsedEntity = Model as StepParsedEntity;
		CartesianPointData origin = parsedEntity.Resolved.Location;
		if (origin != null)
		{
			a = origin.GetPoint();
		}
		b = parsedEntity.Tolerance;
		Vector3Record axis = parsedEntity.Resolved.Axis;
		Vector3Record refDirection = parsedEntity.Resolved.RefDirection;
		c = refDirection.components;
		d = axis.components;
		return true;
	}

	/// <summary>
	/// b and e receive the element's first and second values, c the reference direction and d the
	/// axis.
	/// </summary>
	public bool TryGetFrame(ref double[] a, ref double b, ref double[] c, ref double[] d, ref double e)
	{
		if (GetKind() != ModelKind.CurveElement)
		{
			return false;
		}
		ParsedCurveElement curveElement = Model as ParsedCurveElement;
		CartesianPointData origin = curveElement.Reference.Location;
		if (origin != null)
		{
			a = origin.GetPoint();
		}
		b = curveElement.FirstValue;
		Vector3Record axis = curveElement.Reference.Axis;
		Vector3Record refDirection = curveElement.Reference.RefDirection;
		e = curveElement.SecondValue;
		c = refDirection.components;
		d = axis.components;
		return true;
	}

	/// <summary>
	/// Here c receives the axis and d the reference direction, the reverse of the cable and frame
	/// readers.
	/// </summary>
	public bool TryGetSpring(ref double[] a, ref double b, ref double[] c, ref double[] d)
	{
		if (GetKind() != ModelKind.PercentCell)
		{
			return false;
		}
		PercentCell cell = Model as PercentCell;
		CartesianPointData origin = cell.geometry.Location;
		if (origin != null)
		{
			a = origin.GetPoint();
		}
		b = cell.offsetValue;
		Vector3Record axis = cell.geometry.Axis;
		Vector3Record refDirection = cell.geometry.RefDirection;
		d = refDirection.components;
		c = axis.components;
		return true;
	}

	/// <summary>
	/// The two offsets go to b and c; d receives the axis and e the reference direction.
	/// </summary>
	public bool TryGetBeam(ref double[] a, ref double b, ref double c, ref double[] d, ref double[] e)
	{
		if (GetKind() != ModelKind.Beam)
		{
			return false;
		}
		BeamElement beam = Model as BeamElement;
		CartesianPointData origin = beam.Reference.Location;
		if (origin != null)
		{
			a = origin.GetPoint();
		}
		b = beam.OffsetX;
		c = beam.OffsetY;
		Vector3Record axis = beam.Reference.Axis;
		Vector3Record refDirection = beam.Reference.RefDirection;
		e = refDirection.components;
		d = axis.components;
		return true;
	}

	/// <summary>
	/// Same layout as TryGetBeam, plus the hinge flag in f.
	/// </summary>
	public bool TryGetHingedBeam(ref double[] a, ref double b, ref double c, ref double[] d, ref double[] e, ref bool f)
	{
		if (GetKind() != ModelKind.HingedBeam)
		{
			return false;
		}
		HingedBeam hingedBeam = Model as HingedBeam;
		CartesianPointData origin = hingedBeam.Placement.Location;
		if (origin != null)
		{
			a = origin.GetPoint();
		}
		b = hingedBeam.Width;
		c = hingedBeam.Depth;
		f = hingedBeam.IsHinged;
		Vector3Record axis = hingedBeam.Placement.Axis;
		Vector3Record refDirection = hingedBeam.Placement.RefDirection;
		e = refDirection.components;
		d = axis.components;
		return true;
	}

	/// <summary>
	/// Returns 0 and leaves a untouched when Results is null. Otherwise it hands out the live
	/// Results list and returns _selectedIndex, which may be -1.
	/// </summary>
	public int GetElementLoads(ref List<List<GeometryEntry>> a)
	{
		if (Results != null)
		{
			a = Results;
			return _selectedIndex;
		}
		return 0;
	}

	/// <summary>
	/// Wraps the source in a new wrapper, then sets that wrapper's kind from the source's runtime
	/// type; a source type not tested here keeps the kind the constructor chose. b receives the
	/// sub-model's factor.
	/// </summary>
	public bool TryGetSubModel(ref ModelWrapper a, ref double b)
	{
		if (GetKind() != ModelKind.SubModel)
		{
			return false;
		}
		SubModel subModel = Model as SubModel;
		a = new ModelWrapper(subModel.source);
		if (subModel.source is WeightedGroupRecord)
		{
			a.SetKind(ModelKind.WeightedGroup);
		}
		else if (subModel.source is PatchData)
		{
			a.SetKind(ModelKind.Patch);
		}
		else if (subModel.source is ParsedCurveElement)
		{
			a.SetKind(ModelKind.CurveElement);
		}
		else if (subModel.source is StepParsedEntity)
		{
			a.SetKind(ModelKind.ParsedEntity);
		}
		else if (subModel.source is HingedBeam)
		{
			a.SetKind(ModelKind.HingedBeam);
		}
		else if (subModel.source is SectionReference)
		{
			a.SetKind(ModelKind.Section);
		}
		else if (subModel.source is IndexedGroupRecord)
		{
			a.SetKind(ModelKind.IndexedGroup);
		}
		else if (subModel.source is PercentCell)
		{
			a.SetKind(ModelKind.PercentCell);
		}
		else if (subModel.source is PointLoad)
		{
			a.SetKind(ModelKind.PointLoad);
		}
		else if (subModel.source is IndexedTermBinding)
		{
			a.SetKind(ModelKind.IndexedTerm);
		}
		else if (subModel.source is BeamElement)
		{
			a.SetKind(ModelKind.Beam);
		}
		b = subModel.factor;
		return true;
	}

	/// <summary>
	/// Replaces Model with a sub-model that holds the given wrapper and factor, and always returns
	/// true.
	/// </summary>
	public bool SetSubModel(ModelWrapper a, double b)
	{
		SetKind(ModelKind.SubModel);
		SubModel subModel = new SubModel(a, b);
		Model = subModel;
		return true;
	}

	/// <summary>
	/// Assigns NodeGroups to a even when it is null, so a caller must check the returned count
	/// before indexing.
	/// </summary>
	public int GetNodeGroupCount(ref List<List<CartesianPointData>> a)
	{
		a = NodeGroups;
		if (NodeGroups != null)
		{
			return NodeGroups.Count;
		}
		return 0;
	}

	public ModelWrapper CreateEmpty()
	{
		return new ModelWrapper();
	}

	/// <summary>
	/// Leaves a unchanged when FlagGroups is null, so a caller's empty list stays empty and
	/// WriteElements takes the no-flag paths.
	/// </summary>
	public void GetFlagGroups(ref List<List<bool>> a)
	{
		if (FlagGroups != null)
		{
			a = FlagGroups;
		}
	}

	/// <summary>
	/// Stores the caller's list itself, so later changes to that list show up in what WriteElements
	/// writes.
	/// </summary>
	public void SetElementLoads(List<List<GeometryEntry>> a)
	{
		Results = a;
	}

	public void SetNodeGroups(List<List<CartesianPointData>> a)
	{
		NodeGroups = a;
	}

	/// <summary>
	/// Fills the wrapper from a composite entity, making one result group and one flag group per
	/// member. Every member must be a StepMemberEntry, because a member of another type is null at
	/// IsPrimary and throws. A member without a boundary provider still adds empty groups, so the
	/// indices stay aligned with ElementFlags.
	/// </summary>
	private void Initialize(CompositeStepEntity a)
	{
		Id = a.Id;
		_elementId = a.Id;
		label = a.Tag;
		Model = a.owner;
		Results = new List<List<GeometryEntry>>();
		FlagGroups = new List<List<bool>>();
		ElementFlags = new List<bool>();
		// The composite's reversed state becomes the output flag.
		_outputFlag = a.IsReversed();
		for (int i = 0; i < a.members.Count; i++)
		{
			StepMemberEntry entry = a.members[i] as StepMemberEntry;
			List<GeometryEntry> entries = new List<GeometryEntry>();
			List<bool> flags = new List<bool>();
			ElementFlags.Add(entry.GetEnabled());
			BoundaryProvider provider = entry.Target as BoundaryProvider;
			if (provider != null)
			{
				provider.CollectEntities(out ElementShape[] shapes, ref flags);
				foreach (ElementShape shape in shapes)
				{
					// Shapes without a third reference are dropped, so a group can hold fewer
					// entries than the shapes collected.
					if (shape.thirdRef != null)
					{
						GeometryEntry geometryEntry = new GeometryEntry(shape);
						geometryEntry.IsSelected = entry.GetEnabled();
						entries.Add(geometryEntry);
					}
				}
			}
			Results.Add(entries);
			// Later enabled members overwrite earlier ones; for example, with members 1 and 3
			// enabled, _selectedIndex ends as 3.
			if (entry.GetEnabled())
			{
				_selectedIndex = i;
			}
			FlagGroups.Add(flags);
		}
	}

	/// <summary>
	/// Builds one entry group and one flag group per child that has segments. It also collects
	/// every segment into the flat Segments list used by WriteSection.
	/// </summary>
	private void Initialize(ReferenceLink3 a)
	{
		Id = a.Id;
		_elementId = a.Id;
		label = a.Tag;
		Model = a.Target;
		Results = new List<List<GeometryEntry>>();
		Segments = new List<CurveRecord>();
		FlagGroups = new List<List<bool>>();
		_outputFlag = a.IsClosed();
		for (int i = 0; i < a.Children.Count; i++)
		{
			List<GeometryEntry> entries = new List<GeometryEntry>();
			List<bool> flags = new List<bool>();
			ChildNode child = a.Children[i];
			List<EntityReference> segmentReferences = child.Segments;
			// A child with no segments adds no group, so group index i can differ from child index
			// i.
			if (segmentReferences.Count <= 0)
			{
				continue;
			}
			foreach (EntityReference reference in segmentReferences)
			{
				CurveRecord record = reference.Target as CurveRecord;
				Segments.Add(record);
				entries.Add(new GeometryEntry(record.referenceItem));
				// Every segment entry is flagged true.
				flags.Add(item: true);
			}
			Results.Add(entries);
			FlagGroups.Add(flags);
		}
	}

	/// <summary>
	/// Splits the node's children by target type. Indexed nodes become point groups in NodeGroups,
	/// and other targets become entry and flag groups. Every child adds one enabled flag to
	/// ElementFlags.
	/// </summary>
	private void Initialize(ReferenceNode a)
	{
		Id = a.Id;
		_parentId = a.Id;
		Model = a.parent;
		Results = new List<List<GeometryEntry>>();
		NodeGroups = new List<List<CartesianPointData>>();
		FlagGroups = new List<List<bool>>();
		ElementFlags = new List<bool>();
		_outputFlag = a.IsFlagged();
		for (int i = 0; i < a.children.Count; i++)
		{
			// A direct cast, so a child that is not a StepMemberEntry throws InvalidCastException.
			StepMemberEntry entry = (StepMemberEntry)a.children[i];
			List<CartesianPointData> points = new List<CartesianPointData>();
			List<GeometryEntry> entries = new List<GeometryEntry>();
			List<bool> flags = new List<bool>();
			ElementFlags.Add(entry.GetEnabled());
			IndexedNode node = entry.Target as IndexedNode;
			if (node != null)
			{
				node.GetChildren(out CartesianPointData[] children);
				foreach (CartesianPointData childPoint in children)
				{
					// Each point is rebuilt from its coordinates, so the wrapper holds its own
					// point objects.
					CartesianPointData point = new CartesianPointData(childPoint.GetPoint());
					points.Add(point);
				}
				NodeGroups.Add(points);
				// Node members add nothing to Results or FlagGroups.
				continue;
			}
			// A direct cast: a target that is neither an indexed node nor a boundary provider
			// throws, and only a null target skips collection.
			BoundaryProvider provider = (BoundaryProvider)entry.Target;
			if (provider != null)
			{
				provider.CollectEntities(out ElementShape[] shapes, ref flags);
				foreach (ElementShape shape in shapes)
				{
					GeometryEntry geometryEntry = new GeometryEntry(shape);
					entries.Add(geometryEntry);
				}
			}
			Results.Add(entries);
			FlagGroups.Add(flags);
		}
	}

	/// <summary>
	/// Writes one record that links a coordinate entity a to an element record b. It returns that
	/// record's id, or returns 0 and writes nothing when the exporter has no writer.
	/// </summary>
	private int WriteCoordinateRecord(int a, int b, StepExporter c)
	{
		StreamWriter writer = c.GetWriter();
		if (writer == null)
		{
			return 0;
		}
		string p = string.Empty;
		string value = string.Empty;
		// The entity id is reserved and the record header started before the two ids are formatted
		// in and the closing string is appended.
		int result = c.WriteEntity(StringResources.GetString(923167802), ref value);
		p = string.Format(StringResources.GetString(923167780), a, b);
		value += p;
		value += StringResources.GetString(923167892);
		writer.WriteLine(value);
		return result;
	}

	/// <summary>
	/// Writes every group, then the model, then an element record that references them. index
	/// receives that element record's id. Which of three layouts is used depends on whether flag
	/// groups or node groups exist.
	/// </summary>
	internal void WriteElements(ref int index, StepExporter exporter)
	{
		bool isPrimary = false;
		List<int> groupIds = new List<int>();
		List<List<GeometryEntry>> entryGroups = new List<List<GeometryEntry>>();
		List<List<bool>> flagLists = new List<List<bool>>();
		// flagLists stays empty unless FlagGroups was set, and that choice selects the path below.
		// Wrappers filled from a composite or a reference link take the first path.
		GetFlagGroups(ref flagLists);
		string p;
		if (flagLists.Count > 0)
		{
			// When Results is null, entryGroups stays empty and only the model and element records are
			// written, with no groups.
			GetElementLoads(ref entryGroups);
			for (int i = 0; i < entryGroups.Count; i++)
			{
				// Only the first group is written with the primary record name; for example, with
				// three groups, groups 1 and 2 get the other name.
				if (i == 0)
				{
					isPrimary = true;
				}
				else
				{
					isPrimary = false;
				}
				List<GeometryEntry> entries = entryGroups[i];
				List<bool> isTrimmedList = flagLists[i];
				int groupId = 0;
				// Each group's flag list sets the per-entry flags, and ElementFlags[i] sets the
				// flag of the group record.
				WriteGroup(entries, isPrimary, ref groupId, isTrimmedList, ElementFlags[i], exporter);
				groupIds.Add(groupId);
			}
			// The model is written after the groups and before the element record, so both sets of
			// ids exist when the record refers to them.
			int modelId = WriteModel(exporter);
			string flagText = string.Empty;
			flagText = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
			p = string.Empty;
			// The element record starts with fixed text around the label, followed by the group
			// ids and then the model id and flag text.
			index = exporter.WriteEntity(StringResources.GetString(923143932) + label + StringResources.GetString(923147986), ref p);
			string value = string.Empty;
			StepValueHelper.AppendEntityReferences(groupIds, ref value);
			p += value;
			string suffix = string.Format(StringResources.GetString(923143910), modelId, flagText);
			p += suffix;
			StreamWriter writer = exporter.GetWriter();
			writer.WriteLine(p);
			int coordinateRecordId = -1;
			// A first coordinate of -1 is the marker for no coordinates.
			if (this.Coordinates[0] != -1.0)
			{
				int coordinatesId = ValueReader.WriteSummaryReport(this.Coordinates, exporter);
				// coordinateRecordId stays -1 when no coordinates exist, and that -1 is written into the
				// trailing record as is.
				coordinateRecordId = WriteCoordinateRecord(coordinatesId, index, exporter);
			}
			p = string.Empty;
			// This trailing record is always written on this path, whether or not coordinates
			// exist.
			exporter.WriteEntity(StringResources.GetString(923166892), ref p);
			string p2 = string.Format(StringResources.GetString(923143892), coordinateRecordId);
			p += p2;
			p += StringResources.GetString(923167892);
			writer.WriteLine(p);
			return;
		}
		if (flagLists.Count == 0)
		{
			List<List<CartesianPointData>> pointGroups = new List<List<CartesianPointData>>();
			// Node groups are used only when no flag groups exist.
			int nodeGroupCount = GetNodeGroupCount(ref pointGroups);
			if (nodeGroupCount > 0)
			{
				for (int j = 0; j < nodeGroupCount; j++)
				{
					List<CartesianPointData> points = pointGroups[j];
					int groupId2 = 0;
					// Without ElementFlags every node group is marked true.
					bool isPrimary2 = ((ElementFlags == null) ? true : ElementFlags[j]);
					// isPrimary is still false on this path, so every node group record takes the
					// non-primary name.
					WriteGroup(points, isPrimary, ref groupId2, isPrimary2, exporter);
					groupIds.Add(groupId2);
				}
				int nodeModelId = WriteModel(exporter);
				string nodeFlagText = string.Empty;
				nodeFlagText = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
				p = string.Empty;
				index = exporter.WriteEntity(StringResources.GetString(923143871), ref p);
				string value2 = string.Empty;
				StepValueHelper.AppendEntityReferences(groupIds, ref value2);
				p += value2;
				string nodeSuffix = string.Format(StringResources.GetString(923143910), nodeModelId, nodeFlagText);
				p += nodeSuffix;
				exporter.GetWriter().WriteLine(p);
				return;
			}
			// Last path: with no flag groups and no node groups, entry groups are written with
			// fixed true flags and no coordinate record.
			GetElementLoads(ref entryGroups);
			for (int k = 0; k < entryGroups.Count; k++)
			{
				if (k == 0)
				{
					isPrimary = true;
				}
				else
				{
					isPrimary = false;
				}
				List<GeometryEntry> entries = entryGroups[k];
				int groupId3 = 0;
				WriteGroup(entries, isPrimary, ref groupId3, exporter);
				groupIds.Add(groupId3);
			}
			int modelId = WriteModel(exporter);
			string flagText = string.Empty;
			flagText = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
			p = string.Empty;
			index = exporter.WriteEntity(StringResources.GetString(923143848) + label + StringResources.GetString(923147986), ref p);
			string value3 = string.Empty;
			StepValueHelper.AppendEntityReferences(groupIds, ref value3);
			p += value3;
			string suffix = string.Format(StringResources.GetString(923143910), modelId, flagText);
			p += suffix;
			exporter.GetWriter().WriteLine(p);
		}
	}

	/// <summary>
	/// Writes one segment set, then the model, then a section record that combines the model id,
	/// the set id and the flag text in a single format string. index receives the section record's
	/// id.
	/// </summary>
	internal void WriteSection(ref int index, StepExporter exporter)
	{
		int segmentSetCount = 0;
		List<int> segmentSetIds = new List<int>();
		// The loop runs exactly once because segmentSetCount is set to 1, so the list holds a single
		// segment-set id.
		segmentSetCount = 1;
		for (int i = 0; i < segmentSetCount; i++)
		{
			int segmentsId = 0;
			WriteSegments(ref segmentsId, exporter);
			segmentSetIds.Add(segmentsId);
		}
		int modelId = WriteModel(exporter);
		string flagText = string.Empty;
		flagText = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
		string p = string.Empty;
		index = exporter.WriteEntity(StringResources.GetString(923143827), ref p);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(segmentSetIds, ref value);
		string p2 = string.Format(StringResources.GetString(923145643), modelId, value, flagText);
		p += p2;
		exporter.GetWriter().WriteLine(p);
	}

	/// <summary>
	/// Segments must have been filled by the reference-link initializer. For each segment, the
	/// segment record is written first and then a wrapper record that references it. A list record
	/// then references all the wrappers, and its id is stored in index and returned.
	/// </summary>
	private int WriteSegments(ref int index, StepExporter exporter)
	{
		string p;
		StreamWriter writer = exporter.GetWriter();
		List<int> wrapperIds = new List<int>();
		foreach (CurveRecord segment in this.Segments)
		{
			int segmentId = -1;
			segmentId = segment.WriteRecord(exporter);
			p = string.Empty;
			int wrapperId = -1;
			wrapperId = exporter.WriteEntity(StringResources.GetString(923143795), ref p);
			string p2 = string.Format(StringResources.GetString(923145522), segmentId);
			p += p2;
			writer.WriteLine(p);
			wrapperIds.Add(wrapperId);
		}
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(wrapperIds, ref value);
		p = string.Empty;
		index = exporter.WriteEntity(StringResources.GetString(923143761), ref p);
		p += value;
		p += StringResources.GetString(923143730);
		writer.WriteLine(p);
		return index;
	}

	/// <summary>
	/// Unlike the other writers, this one writes the model first. It then writes one group per
	/// provider from point ids that were already written, then the element record, and a coordinate
	/// link when coordinates exist.
	/// </summary>
	internal void WriteElements(ref int a, Hashtable b, StepExporter c)
	{
		int modelId = WriteModel(c);
		List<int> groupIds = new List<int>();
		int groupId = 0;
		for (int i = 0; i < Elements.Count; i++)
		{
			BoundaryProvider provider = Elements[i];
			List<int> pointIds = new List<int>();
			int pointId;
			foreach (int pointIndex in provider.Indices)
			{
				// b must map every provider index to a written point id; a missing key yields
				// null, and unboxing it throws.
				pointId = (int)b[pointIndex];
				pointIds.Add(pointId);
			}
			// In this overload the enabled flag comes before the primary switch, the reverse of
			// the other WriteGroup overloads.
			WriteGroup(pointIds, ElementFlags[i], i == 0, ref groupId, c);
			groupIds.Add(groupId);
		}
		string flagText = string.Empty;
		flagText = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
		string p = string.Empty;
		a = c.WriteEntity(StringResources.GetString(923143932) + label + StringResources.GetString(923147986), ref p);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(groupIds, ref value);
		p += value;
		string suffix = string.Format(StringResources.GetString(923143910), modelId, flagText);
		p += suffix;
		c.GetWriter().WriteLine(p);
		int coordinatesId;
		if (this.Coordinates[0] != -1.0)
		{
			coordinatesId = ValueReader.WriteSummaryReport(this.Coordinates, c);
			WriteCoordinateRecord(coordinatesId, a, c);
		}
	}

	/// <summary>
	/// Writes the wrapped model through the method that matches the current kind and returns its
	/// record id. It returns 0 for None and for a Patch kind whose Model is not PatchData.
	/// </summary>
	private int WriteModel(StepExporter exporter)
	{
		int recordId = 0;
		ModelKind kind = GetKind();
		if (kind == ModelKind.WeightedGroup)
		{
			recordId = (Model as WeightedGroupRecord).WriteRecord(exporter);
		}
		else if (kind == ModelKind.Patch)
		{
			PatchData patch = Model as PatchData;
			if (patch != null)
			{
				recordId = patch.WriteSurface(exporter);
			}
		}
		else if (kind == ModelKind.Section)
		{
			recordId = (Model as SectionReference).PrintValue(exporter);
		}
		else if (kind == ModelKind.ParsedEntity)
		{
			recordId = (Model as StepParsedEntity).WriteValue(exporter);
		}
		else if (kind == ModelKind.IndexedTerm)
		{
			recordId = (Model as IndexedTermBinding).ResolveAndReport(exporter);
		}
		else if (kind == ModelKind.IndexedGroup)
		{
			recordId = (Model as IndexedGroupRecord).WriteRecord(exporter);
		}
		else if (kind == ModelKind.PointLoad)
		{
			recordId = (Model as PointLoad).EvaluateAndLog(exporter);
		}
		else if (kind == ModelKind.Beam)
		{
			recordId = (Model as BeamElement).WriteEntity(exporter);
		}
		else if (kind == ModelKind.HingedBeam)
		{
			recordId = (Model as HingedBeam).WriteBeam(exporter);
		}
		else if (kind == ModelKind.PercentCell)
		{
			recordId = (Model as PercentCell).WriteStep(exporter);
		}
		else if (kind == ModelKind.CurveElement)
		{
			recordId = (Model as ParsedCurveElement).WriteDescription(exporter);
		}
		else if (kind == ModelKind.SubModel)
		{
			recordId = (Model as SubModel).WriteResult(exporter);
		}
		return recordId;
	}

	/// <summary>
	/// Writes each entry with its own flag only when the counts match. Then comes a list record of
	/// the entry ids, then a group record with the primary or non-primary name and the group flag
	/// e. c receives the group record's id.
	/// </summary>
	private void WriteGroup(List<GeometryEntry> a, bool b, ref int c, List<bool> d, bool e, StepExporter f)
	{
		List<int> entryIds = new List<int>();
		int entryCount = a.Count;
		int flagCount = d.Count;
		int position = 0;
		// With a count mismatch every entry is flagged true; for example, three entries with two
		// flags are all written as true.
		if (entryCount == flagCount)
		{
			foreach (GeometryEntry entry in a)
			{
				int entryId = 0;
				WriteEntry(entry, ref entryId, d[position], f);
				position++;
				entryIds.Add(entryId);
			}
		}
		else
		{
			foreach (GeometryEntry entry in a)
			{
				int entryId = 0;
				WriteEntry(entry, ref entryId, true, f);
				position++;
				entryIds.Add(entryId);
			}
		}
		string listRecord = string.Empty;
		int profileId = f.WriteEntity(StringResources.GetString(923143717), ref listRecord);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(entryIds, ref value);
		listRecord += value;
		listRecord += StringResources.GetString(923167892);
		StreamWriter writer = f.GetWriter();
		writer.WriteLine(listRecord);
		string groupRecord = string.Empty;
		string p = string.Empty;
		if (e)
		{
			p = StringResources.GetString(923167562);
		}
		else
		{
			p = StringResources.GetString(923168351);
		}
		c = ((!b) ? f.WriteEntity(StringResources.GetString(923143670), ref groupRecord) : f.WriteEntity(StringResources.GetString(923143697), ref groupRecord));
		string p2 = string.Format(StringResources.GetString(923145686), profileId, p);
		groupRecord += p2;
		writer.WriteLine(groupRecord);
	}

	/// <summary>
	/// Writes each point as its own record first, then a list record of their ids. A group record
	/// then references that list with flag d and takes the primary name when b is true.
	/// </summary>
	private void WriteGroup(List<CartesianPointData> a, bool b, ref int c, bool d, StepExporter e)
	{
		List<int> pointIds = new List<int>();
		foreach (CartesianPointData point in a)
		{
			int pointId = CartesianPointData.Write(point.GetPoint(), e);
			pointIds.Add(pointId);
		}
		string listRecord = string.Empty;
		int surfaceId = e.WriteEntity(StringResources.GetString(923143649), ref listRecord);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(pointIds, ref value);
		listRecord += value;
		listRecord += StringResources.GetString(923167892);
		StreamWriter writer = e.GetWriter();
		writer.WriteLine(listRecord);
		string groupRecord = string.Empty;
		string p = string.Empty;
		if (d)
		{
			p = StringResources.GetString(923167562);
		}
		else
		{
			p = StringResources.GetString(923168351);
		}
		c = ((!b) ? e.WriteEntity(StringResources.GetString(923143670), ref groupRecord) : e.WriteEntity(StringResources.GetString(923143697), ref groupRecord));
		string p2 = string.Format(StringResources.GetString(923145686), surfaceId, p);
		groupRecord += p2;
		writer.WriteLine(groupRecord);
	}

	/// <summary>
	/// The ids in a already exist, so only the list record and the group record are written; d
	/// receives the group record's id.
	/// </summary>
	private void WriteGroup(List<int> a, bool b, bool c, ref int d, StepExporter e)
	{
		string listRecord = string.Empty;
		int listId = e.WriteEntity(StringResources.GetString(923143717), ref listRecord);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(a, ref value);
		listRecord += value;
		listRecord += StringResources.GetString(923167892);
		StreamWriter writer = e.GetWriter();
		writer.WriteLine(listRecord);
		string groupRecord = string.Empty;
		if (c)
		{
			d = e.WriteEntity(StringResources.GetString(923143697), ref groupRecord);
		}
		else
		{
			d = e.WriteEntity(StringResources.GetString(923143670), ref groupRecord);
		}
		string flagText = string.Empty;
		if (b)
		{
			flagText = StringResources.GetString(923167562);
		}
		else
		{
			flagText = StringResources.GetString(923168351);
		}
		string p = string.Format(StringResources.GetString(923145686), listId, flagText);
		groupRecord += p;
		writer.WriteLine(groupRecord);
	}

	/// <summary>
	/// Same record layout as the flagged overload, but every entry and the group record carry the
	/// true-flag string.
	/// </summary>
	private void WriteGroup(List<GeometryEntry> a, bool b, ref int c, StepExporter d)
	{
		List<int> entryIds = new List<int>();
		foreach (GeometryEntry entry in a)
		{
			int entryId = 0;
			WriteEntry(entry, ref entryId, d);
			entryIds.Add(entryId);
		}
		string listRecord = string.Empty;
		int profileId = d.WriteEntity(StringResources.GetString(923143717), ref listRecord);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(entryIds, ref value);
		listRecord += value;
		listRecord += StringResources.GetString(923167892);
		StreamWriter writer = d.GetWriter();
		writer.WriteLine(listRecord);
		string groupRecord = string.Empty;
		c = ((!b) ? d.WriteEntity(StringResources.GetString(923143670), ref groupRecord) : d.WriteEntity(StringResources.GetString(923143697), ref groupRecord));
		string p2 = string.Format(StringResources.GetString(923145686), profileId, StringResources.GetString(923167562));
		groupRecord += p2;
		writer.WriteLine(groupRecord);
	}

	/// <summary>
	/// Writes the geometry using the entry's own reversed state, then a wrapper record that
	/// references that geometry with flag c. b receives the wrapper record's id.
	/// </summary>
	private void WriteEntry(GeometryEntry a, ref int b, bool c, StepExporter d)
	{
		int geometryId = a.WriteDescriptionFlagged(a.IsReversed, d);
		string p = string.Empty;
		p = ((!c) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
		string record = string.Empty;
		b = d.WriteEntity(StringResources.GetString(923143629), ref record);
		string p2 = string.Format(StringResources.GetString(923145686), geometryId, p);
		record += p2;
		d.GetWriter().WriteLine(record);
	}

	/// <summary>
	/// Same wrapper record as the flagged overload, but the geometry is written without a reversed
	/// state and the flag is always the true-flag string.
	/// </summary>
	private void WriteEntry(GeometryEntry a, ref int b, StepExporter c)
	{
		int geometryId = a.WriteDescription(c);
		string flagText = string.Empty;
		flagText = StringResources.GetString(923167562);
		string record = string.Empty;
		b = c.WriteEntity(StringResources.GetString(923143629), ref record);
		string p = string.Format(StringResources.GetString(923145686), geometryId, flagText);
		record += p;
		c.GetWriter().WriteLine(record);
	}
}
