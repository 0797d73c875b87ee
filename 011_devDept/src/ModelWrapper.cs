using System.Collections;
using System.Collections.Generic;
using System.IO;

internal sealed class ModelWrapper : Element2
{
	private ModelKind _kind;

	public Element2 Model;

	public List<List<GeometryEntry>> Results;

	internal List<CurveRecord> Segments;

	public List<List<CartesianPointData>> NodeGroups;

	public List<List<bool>> FlagGroups;

	public List<bool> ElementFlags;

	public List<GeometryEntry> Loads;

	private int _selectedIndex = -1;

	private int _elementId = -1;

	internal string label = string.Empty;

	public List<int> Indices;

	public List<int> Offsets;

	private int _parentId = -1;

	private bool _outputFlag;

	public List<BoundaryProvider> Elements;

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
	/// Keeps a and the boundary list only when a's type maps to a kind. Otherwise Model stays null
	/// and ElementFlags and Elements stay unset.
	/// </summary>
	public ModelWrapper(Element2 a, bool b, BoundaryProvider[] c, bool[] d)
	{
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
		if (GetKind() != ModelKind.None)
		{
			Model = a;
			SetOutputFlag(b);
			Elements = new List<BoundaryProvider>();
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
	/// The kind is set only for SubModel and IndexedGroupRecord; any other type is kept with the
	/// default kind, so callers set the kind themselves.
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
	/// The parent's type sets the kind. Coordinates keep the -1 default unless GetCoordinates
	/// replaces them.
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
		a.GetCoordinates(ref this.Coordinates, ref this.Label);
		Initialize(a);
	}

	/// <summary>
	/// With a null argument nothing is set, not even Coordinates, so the write methods would throw
	/// on this instance.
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
			a.GetCoordinates(ref this.Coordinates, ref this.Label);
			Initialize(a);
		}
	}

	/// <summary>
	/// With a null argument nothing is set, not even Coordinates, so the write methods would throw
	/// on this instance.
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
	/// Gives the wrapped model's Id when a model is present. Otherwise it gives the id taken during
	/// Initialize, which stays -1 for wrappers never filled from an entity.
	/// </summary>
	public int GetKemIndex()
	{
		if (Model == null)
		{
			return _elementId;
		}
		return Model.Id;
	}

	public bool TryGetNodeData(ref double[] a, ref double[] b, ref double[] c)
	{
		if (GetKind() != ModelKind.Section)
		{
			return false;
		}
		// The kind is Section, so Model is expected to be a SectionReference; a null Table still
		// returns true and leaves the outputs unchanged.
		PlacementEntity table = (Model as SectionReference).Table;
		if (table != null)
		{
			a = table.Location.GetPoint();
			c = table.Axis.components;
			b = table.RefDirection.components;
		}
		return true;
	}

	public void AssignOutputFlag(bool a)
	{
		_outputFlag = a;
	}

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

	public void SetPointLoad(ref GeometryEntry a, ref double b, ref double[] c)
	{
		SetKind(ModelKind.PointLoad);
		DirectionStepEntity direction = new DirectionStepEntity(ref b, ref c);
		PointLoad pointLoad = new PointLoad(a, direction);
		Model = pointLoad;
	}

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
	/// For a Patch or WeightedGroup, gives degrees, expanded knots and point grids. e must be
	/// non-null, and rows are appended to it rather than replacing it.
	/// </summary>
	public bool TryGetMeshResults(ref int a, ref int b, ref List<double> c, ref List<double> d, ref List<List<HomogeneousPoint>> e)
	{
		if (GetKind() != ModelKind.Patch && GetKind() != ModelKind.WeightedGroup)
		{
			return false;
		}
		PatchData patch;
		WeightedGroupRecord record = Model as WeightedGroupRecord;
		if (record != null)
		{
			a = record.GetRowIndex();
			b = record.GetColumnIndex();
			c = record.GetExpandedFirst();
			d = record.GetExpandedSecond();
			for (int l = 0; l < record.GetItemGroups().Count; l++)
			{
				List<HomogeneousPoint> list = new List<HomogeneousPoint>();
				List<CartesianPointData> list2 = record.GetItemGroups()[l];
				for (int num2 = 0; num2 < list2.Count; num2++)
				{
					HomogeneousPoint item = new HomogeneousPoint(list2[num2]);
					list.Add(item);
				}
				e.Add(list);
			}
		}
		else if (Model is PatchData)
		{
			patch = Model as PatchData;
			// The weighted branch also returns knots. In both branches each point's fourth
			// coordinate is set to its weight, so the weight lists must match the grid's shape.
			if (!patch.IsUnweighted())
			{
				a = patch.GetDegreeU();
				b = patch.GetDegreeV();
				c = patch.GetExpandedKnotsU();
				d = patch.GetExpandedKnotsV();
				for (int num = 0; num < patch.GetControlPoints().Count; num++)
				{
					List<HomogeneousPoint> list3 = new List<HomogeneousPoint>();
					List<CartesianPointData> list4 = patch.GetControlPoints()[num];
					List<double> list5 = patch.GetWeights()[num];
					for (int i = 0; i < list4.Count; i++)
					{
						HomogeneousPoint point = new HomogeneousPoint(list4[i]);
						point.GetCoordinates()[3] = list5[i];
						list3.Add(point);
					}
					e.Add(list3);
				}
			}
			else
			{
				a = patch.GetDegreeU();
				b = patch.GetDegreeV();
				for (int j = 0; j < patch.GetControlPoints().Count; j++)
				{
					List<HomogeneousPoint> list6 = new List<HomogeneousPoint>();
					List<CartesianPointData> list7 = patch.GetControlPoints()[j];
					List<double> list8 = patch.GetWeights()[j];
					for (int k = 0; k < list7.Count; k++)
					{
						HomogeneousPoint point2 = new HomogeneousPoint(list7[k]);
						point2.GetCoordinates()[3] = list8[k];
						list6.Add(point2);
					}
					e.Add(list6);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Appends each row of the grid to c, which must be non-null, and reports the two index values.
	/// Unlike the mesh getter, no weights are set.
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
				List<HomogeneousPoint> list = new List<HomogeneousPoint>();
				List<CartesianPointData> list2 = record.GetItemGroups()[i];
				for (j = 0; j < list2.Count; j++)
				{
					HomogeneousPoint item = new HomogeneousPoint(list2[j]);
					list.Add(item);
				}
				c.Add(list);
			}
		}
		return true;
	}

	/// <summary>
	/// Keeps each point's coordinates as given; every row of e becomes one row of the stored grid.
	/// </summary>
	public void SetPlaneMesh(int a, int b, List<double> c, List<double> d, List<List<HomogeneousPoint>> e)
	{
		SetKind(ModelKind.WeightedGroup);
		int i;
		List<List<CartesianPointData>> list = new List<List<CartesianPointData>>();
		List<CartesianPointData> item;
		List<HomogeneousPoint> list2;
		int j;
		for (i = 0; i < e.Count; i++)
		{
			item = new List<CartesianPointData>();
			list2 = e[i];
			for (j = 0; j < list2.Count; j++)
			{
				CartesianPointData item2 = new CartesianPointData(list2[j].GetCoordinates());
				item.Add(item2);
			}
			list.Add(item);
		}
		WeightedGroupRecord record = new WeightedGroupRecord(a, b, c, d, list);
		Model = record;
	}

	public void SetShellMesh(int a, int b, List<List<HomogeneousPoint>> c)
	{
		SetKind(ModelKind.IndexedGroup);
		int i;
		List<List<CartesianPointData>> list = new List<List<CartesianPointData>>();
		List<CartesianPointData> item;
		List<HomogeneousPoint> list2;
		int j;
		for (i = 0; i < c.Count; i++)
		{
			item = new List<CartesianPointData>();
			list2 = c[i];
			for (j = 0; j < list2.Count; j++)
			{
				CartesianPointData item2 = new CartesianPointData(list2[j].GetCoordinates());
				item.Add(item2);
			}
			list.Add(item);
		}
		IndexedGroupRecord record = new IndexedGroupRecord(a, b, list);
		Model = record;
	}

	public void SetSolidMesh(int a, int b, List<double> c, List<double> d, List<List<HomogeneousPoint>> e)
	{
		SetKind(ModelKind.Patch);
		int i;
		List<List<CartesianPointData>> list = new List<List<CartesianPointData>>();
		List<CartesianPointData> item;
		List<HomogeneousPoint> list2;
		int j;
		for (i = 0; i < e.Count; i++)
		{
			item = new List<CartesianPointData>();
			list2 = e[i];
			for (j = 0; j < list2.Count; j++)
			{
				CartesianPointData item2 = new CartesianPointData(list2[j].GetCoordinates());
				item.Add(item2);
			}
			list.Add(item);
		}
		PatchData patch = new PatchData(a, b, c, d, list);
		Model = patch;
	}

	public void SetLoadCase(GeometryEntry a, double[] b, double[] c)
	{
		SetKind(ModelKind.IndexedTerm);
		AxisPlacement placement = new AxisPlacement(b, c);
		IndexedTermBinding binding = new IndexedTermBinding(a, placement);
		Model = binding;
	}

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
	/// Returns 0 when Results is null, and otherwise the selected index. That index stays -1 when
	/// no entry was enabled, so a return of 0 can mean either case.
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
	/// The kind is set again from the source type after construction, because the one-argument
	/// constructor only tells SubModel and IndexedGroup apart. A source of another type keeps the
	/// kind None.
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

	public bool SetSubModel(ModelWrapper a, double b)
	{
		SetKind(ModelKind.SubModel);
		SubModel subModel = new SubModel(a, b);
		Model = subModel;
		return true;
	}

	/// <summary>
	/// Also hands back the same list object, or null, so callers can change the stored groups.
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
	/// Leaves a unchanged when FlagGroups is null, so callers should pass in an empty list.
	/// </summary>
	public void GetFlagGroups(ref List<List<bool>> a)
	{
		if (FlagGroups != null)
		{
			a = FlagGroups;
		}
	}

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
		_outputFlag = a.IsReversed();
		for (int i = 0; i < a.members.Count; i++)
		{
			StepMemberEntry entry = a.members[i] as StepMemberEntry;
			List<GeometryEntry> list = new List<GeometryEntry>();
			List<bool> flags = new List<bool>();
			ElementFlags.Add(entry.GetEnabled());
			BoundaryProvider provider = entry.Target as BoundaryProvider;
			if (provider != null)
			{
				provider.CollectEntities(out ElementShape[] shapes, ref flags);
				foreach (ElementShape shape in shapes)
				{
					// Shapes with no geometry are skipped, so a result group may be shorter than
					// the flags that GetShapes returns. WriteElements then falls back to the
					// all-true flag.
					if (shape.thirdRef != null)
					{
						GeometryEntry item = new GeometryEntry(shape);
						item.IsSelected = entry.GetEnabled();
						list.Add(item);
					}
				}
			}
			Results.Add(list);
			// When several members are enabled, the last one becomes the selected index.
			if (entry.GetEnabled())
			{
				_selectedIndex = i;
			}
			FlagGroups.Add(flags);
		}
	}

	/// <summary>
	/// Fills the wrapper from a reference link. Children with no references are skipped, so group
	/// positions may not match child positions. Every reference target must be a CurveRecord.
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
			List<GeometryEntry> list = new List<GeometryEntry>();
			List<bool> list2 = new List<bool>();
			ChildNode child = a.Children[i];
			List<EntityReference> list3 = child.Segments;
			if (list3.Count <= 0)
			{
				continue;
			}
			foreach (EntityReference reference in list3)
			{
				CurveRecord record = reference.Target as CurveRecord;
				Segments.Add(record);
				list.Add(new GeometryEntry(record.referenceItem));
				list2.Add(item: true);
			}
			Results.Add(list);
			FlagGroups.Add(list2);
		}
	}

	/// <summary>
	/// Fills the wrapper from a reference node. A child holding an IndexedNode adds only a node
	/// group and no result or flag group. A child holding neither an IndexedNode nor a
	/// BoundaryProvider makes the cast throw.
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
			StepMemberEntry entry = (StepMemberEntry)a.children[i];
			List<CartesianPointData> list = new List<CartesianPointData>();
			List<GeometryEntry> list2 = new List<GeometryEntry>();
			List<bool> list3 = new List<bool>();
			ElementFlags.Add(entry.GetEnabled());
			IndexedNode node = entry.Target as IndexedNode;
			if (node != null)
			{
				node.GetChildren(out CartesianPointData[] children);
				foreach (CartesianPointData item in children)
				{
					CartesianPointData item2 = new CartesianPointData(item.GetPoint());
					list.Add(item2);
				}
				NodeGroups.Add(list);
				continue;
			}
			BoundaryProvider provider = (BoundaryProvider)entry.Target;
			if (provider != null)
			{
				provider.CollectEntities(out ElementShape[] shapes, ref list3);
				foreach (ElementShape shape in shapes)
				{
					GeometryEntry item3 = new GeometryEntry(shape);
					list2.Add(item3);
				}
			}
			Results.Add(list2);
			FlagGroups.Add(list3);
		}
	}

	/// <summary>
	/// Writes a record linking a coordinate record (a) to the element record (b). When the exporter
	/// has no writer, 0 is returned and nothing is written.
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
		// WriteEntity assigns the record number and starts the text in value; the formatted
		// arguments are appended to that same text before the line is written.
		int result = c.WriteEntity(StringResources.GetString(923167802), ref value);
		p = string.Format(StringResources.GetString(923167780), a, b);
		value += p;
		value += StringResources.GetString(923167892);
		writer.WriteLine(value);
		return result;
	}

	/// <summary>
	/// Writes this element's groups, its model and the element record that refers to both. There
	/// are three paths: flag groups present, node groups present, or plain element loads. Each
	/// group's record id is collected in order so the element record can list them.
	/// </summary>
	internal void WriteElements(ref int index, StepExporter exporter)
	{
		bool isPrimary = false;
		List<int> list = new List<int>();
		List<List<GeometryEntry>> list2 = new List<List<GeometryEntry>>();
		List<List<bool>> list3 = new List<List<bool>>();
		// list3 stays empty unless FlagGroups was set, and that choice selects the path below.
		// Wrappers filled from a composite or a reference link take the first path.
		GetFlagGroups(ref list3);
		string p;
		if (list3.Count > 0)
		{
			// When Results is null, list2 stays empty and only the model and element records are
			// written, with no groups.
			GetElementLoads(ref list2);
			for (int i = 0; i < list2.Count; i++)
			{
				if (i == 0)
				{
					isPrimary = true;
				}
				else
				{
					isPrimary = false;
				}
				List<GeometryEntry> list4 = list2[i];
				List<bool> isTrimmedList = list3[i];
				int groupId = 0;
				// ElementFlags is indexed by the same position as the group, so it must hold at
				// least as many items as Results. Wrappers filled from a reference link leave
				// ElementFlags null and would fail here.
				WriteGroup(list4, isPrimary, ref groupId, isTrimmedList, ElementFlags[i], exporter);
				list.Add(groupId);
			}
			// The model is written after the groups, so its record number is higher than theirs.
			// It is also written before the element record, which must refer to an id that already
			// exists.
			int num = WriteModel(exporter);
			string text = string.Empty;
			text = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
			p = string.Empty;
			// index receives the element record's number so the caller can refer to it.
			index = exporter.WriteEntity(StringResources.GetString(923143932) + label + StringResources.GetString(923147986), ref p);
			string value = string.Empty;
			StepValueHelper.AppendEntityReferences(list, ref value);
			p += value;
			string text2 = string.Format(StringResources.GetString(923143910), num, text);
			p += text2;
			StreamWriter writer = exporter.GetWriter();
			writer.WriteLine(p);
			int num2 = -1;
			// The first coordinate is -1 only while the constructor's default is unchanged; any
			// other value means coordinates were loaded, and only then is a coordinate record
			// written.
			if (this.Coordinates[0] != -1.0)
			{
				int num3 = ValueReader.WriteSummaryReport(this.Coordinates, exporter);
				// num2 stays -1 when no coordinates exist, and that -1 is written into the
				// trailing record as is.
				num2 = WriteCoordinateRecord(num3, index, exporter);
			}
			p = string.Empty;
			exporter.WriteEntity(StringResources.GetString(923166892), ref p);
			string p2 = string.Format(StringResources.GetString(923143892), num2);
			p += p2;
			p += StringResources.GetString(923167892);
			writer.WriteLine(p);
			return;
		}
		if (list3.Count == 0)
		{
			List<List<CartesianPointData>> list6 = new List<List<CartesianPointData>>();
			// Node groups are written as point lists. ElementFlags may be null here, in which case
			// each group is treated as primary.
			int num4 = GetNodeGroupCount(ref list6);
			if (num4 > 0)
			{
				for (int j = 0; j < num4; j++)
				{
					List<CartesianPointData> list7 = list6[j];
					int groupId2 = 0;
					bool isPrimary2 = ((ElementFlags == null) ? true : ElementFlags[j]);
					// isPrimary is never changed on this path, so it is always false when it is
					// passed in.
					WriteGroup(list7, isPrimary, ref groupId2, isPrimary2, exporter);
					list.Add(groupId2);
				}
				int num5 = WriteModel(exporter);
				string text3 = string.Empty;
				text3 = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
				p = string.Empty;
				index = exporter.WriteEntity(StringResources.GetString(923143871), ref p);
				string value2 = string.Empty;
				StepValueHelper.AppendEntityReferences(list, ref value2);
				p += value2;
				string text4 = string.Format(StringResources.GetString(923143910), num5, text3);
				p += text4;
				exporter.GetWriter().WriteLine(p);
				return;
			}
			// Last path: no flags and no nodes. Each entry is written with the same fixed flag
			// resource.
			GetElementLoads(ref list2);
			for (int k = 0; k < list2.Count; k++)
			{
				if (k == 0)
				{
					isPrimary = true;
				}
				else
				{
					isPrimary = false;
				}
				List<GeometryEntry> list8 = list2[k];
				int groupId3 = 0;
				WriteGroup(list8, isPrimary, ref groupId3, exporter);
				list.Add(groupId3);
			}
			int num6 = WriteModel(exporter);
			string text5 = string.Empty;
			text5 = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
			p = string.Empty;
			index = exporter.WriteEntity(StringResources.GetString(923143848) + label + StringResources.GetString(923147986), ref p);
			string value3 = string.Empty;
			StepValueHelper.AppendEntityReferences(list, ref value3);
			p += value3;
			string text6 = string.Format(StringResources.GetString(923143910), num6, text5);
			p += text6;
			exporter.GetWriter().WriteLine(p);
		}
	}

	/// <summary>
	/// Writes the curve segments as exactly one bounded set, then the model, then the section
	/// record, which holds the model id, the set id and the output flag.
	/// </summary>
	internal void WriteSection(ref int index, StepExporter exporter)
	{
		int num = 0;
		List<int> list = new List<int>();
		// The loop runs exactly once because num is set to 1, so the list holds a single
		// segment-set id.
		num = 1;
		for (int i = 0; i < num; i++)
		{
			int segmentsId = 0;
			WriteSegments(ref segmentsId, exporter);
			list.Add(segmentsId);
		}
		int num2 = WriteModel(exporter);
		string text = string.Empty;
		text = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
		string p = string.Empty;
		index = exporter.WriteEntity(StringResources.GetString(923143827), ref p);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref value);
		string p2 = string.Format(StringResources.GetString(923145643), num2, value, text);
		p += p2;
		exporter.GetWriter().WriteLine(p);
	}

	/// <summary>
	/// Each segment writes its own record first, then a wrapping record refers to it. The wrapper
	/// ids are collected in order into one closing list record. index and the return value are the
	/// same id.
	/// </summary>
	private int WriteSegments(ref int index, StepExporter exporter)
	{
		string p;
		StreamWriter writer = exporter.GetWriter();
		List<int> list = new List<int>();
		// Segments is set only by Initialize(ReferenceLink3); for any other wrapper it is null and
		// this loop throws.
		foreach (CurveRecord segment in this.Segments)
		{
			int num = -1;
			num = segment.WriteRecord(exporter);
			p = string.Empty;
			int item = -1;
			item = exporter.WriteEntity(StringResources.GetString(923143795), ref p);
			string p2 = string.Format(StringResources.GetString(923145522), num);
			p += p2;
			writer.WriteLine(p);
			list.Add(item);
		}
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref value);
		p = string.Empty;
		index = exporter.WriteEntity(StringResources.GetString(923143761), ref p);
		p += value;
		p += StringResources.GetString(923143730);
		writer.WriteLine(p);
		return index;
	}

	/// <summary>
	/// Writes boundaries given as point indices. b maps each source point index to the record id
	/// already written for that point. Every index must be present in b, because an absent key
	/// gives null and the unboxing cast throws.
	/// </summary>
	internal void WriteElements(ref int a, Hashtable b, StepExporter c)
	{
		// The model is written before the groups here, unlike the other WriteElements, so its
		// record number is lower than theirs.
		int modelId = WriteModel(c);
		List<int> list = new List<int>();
		int groupId = 0;
		for (int i = 0; i < Elements.Count; i++)
		{
			BoundaryProvider provider = Elements[i];
			List<int> list2 = new List<int>();
			int item;
			foreach (int item2 in provider.Indices)
			{
				item = (int)b[item2];
				list2.Add(item);
			}
			// The argument order differs from the call at 1023: the element flag comes second and
			// the is-first flag third. Only the first boundary gets the other outer record name.
			WriteGroup(list2, ElementFlags[i], i == 0, ref groupId, c);
			list.Add(groupId);
		}
		string text = string.Empty;
		text = ((!GetOutputFlag()) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
		string p = string.Empty;
		a = c.WriteEntity(StringResources.GetString(923143932) + label + StringResources.GetString(923147986), ref p);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref value);
		p += value;
		string text2 = string.Format(StringResources.GetString(923143910), modelId, text);
		p += text2;
		c.GetWriter().WriteLine(p);
		int num;
		// The coordinate record id is not kept, so nothing in this path refers to it.
		if (this.Coordinates[0] != -1.0)
		{
			num = ValueReader.WriteSummaryReport(this.Coordinates, c);
			WriteCoordinateRecord(num, a, c);
		}
	}

	/// <summary>
	/// Writes the wrapped model through the writer that fits its kind and returns that record's
	/// number. The number is 0 for None, and also for a Patch whose Model is not PatchData. Each
	/// other cast assumes Model matches the kind; if it does not, the null result throws.
	/// </summary>
	private int WriteModel(StepExporter exporter)
	{
		int num = 0;
		ModelKind kind = GetKind();
		if (kind == ModelKind.WeightedGroup)
		{
			num = (Model as WeightedGroupRecord).WriteRecord(exporter);
		}
		else if (kind == ModelKind.Patch)
		{
			PatchData patch = Model as PatchData;
			if (patch != null)
			{
				num = patch.WriteSurface(exporter);
			}
		}
		else if (kind == ModelKind.Section)
		{
			num = (Model as SectionReference).PrintValue(exporter);
		}
		else if (kind == ModelKind.ParsedEntity)
		{
			num = (Model as StepParsedEntity).WriteValue(exporter);
		}
		else if (kind == ModelKind.IndexedTerm)
		{
			num = (Model as IndexedTermBinding).ResolveAndReport(exporter);
		}
		else if (kind == ModelKind.IndexedGroup)
		{
			num = (Model as IndexedGroupRecord).WriteRecord(exporter);
		}
		else if (kind == ModelKind.PointLoad)
		{
			num = (Model as PointLoad).EvaluateAndLog(exporter);
		}
		else if (kind == ModelKind.Beam)
		{
			num = (Model as BeamElement).WriteEntity(exporter);
		}
		else if (kind == ModelKind.HingedBeam)
		{
			num = (Model as HingedBeam).WriteBeam(exporter);
		}
		else if (kind == ModelKind.PercentCell)
		{
			num = (Model as PercentCell).WriteStep(exporter);
		}
		else if (kind == ModelKind.CurveElement)
		{
			num = (Model as ParsedCurveElement).WriteDescription(exporter);
		}
		else if (kind == ModelKind.SubModel)
		{
			num = (Model as SubModel).WriteResult(exporter);
		}
		return num;
	}

	/// <summary>
	/// Writes one group of geometry entries, each wrapped in its own record, then a record listing
	/// them and a record pointing at that list. d holds one flag per entry and is used only when
	/// its count matches a; otherwise every entry is written with the true flag.
	/// </summary>
	private void WriteGroup(List<GeometryEntry> a, bool b, ref int c, List<bool> d, bool e, StepExporter f)
	{
		List<int> list = new List<int>();
		int count = a.Count;
		int count2 = d.Count;
		int num = 0;
		// A flag list whose length differs from the entry list is ignored as a whole rather than
		// matched by position, so a short flag list never throws.
		if (count == count2)
		{
			foreach (GeometryEntry item in a)
			{
				int item2 = 0;
				WriteEntry(item, ref item2, d[num], f);
				num++;
				list.Add(item2);
			}
		}
		else
		{
			foreach (GeometryEntry item3 in a)
			{
				int item4 = 0;
				WriteEntry(item3, ref item4, true, f);
				num++;
				list.Add(item4);
			}
		}
		string text = string.Empty;
		int profileId = f.WriteEntity(StringResources.GetString(923143717), ref text);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref value);
		text += value;
		text += StringResources.GetString(923167892);
		StreamWriter writer = f.GetWriter();
		writer.WriteLine(text);
		string text2 = string.Empty;
		string p = string.Empty;
		if (e)
		{
			p = StringResources.GetString(923167562);
		}
		else
		{
			p = StringResources.GetString(923168351);
		}
		// b chooses which of the two outer record names is used; callers pass true only for the
		// first group, so the first group gets the other name.
		c = ((!b) ? f.WriteEntity(StringResources.GetString(923143670), ref text2) : f.WriteEntity(StringResources.GetString(923143697), ref text2));
		string p2 = string.Format(StringResources.GetString(923145686), profileId, p);
		text2 += p2;
		writer.WriteLine(text2);
	}

	/// <summary>
	/// Writes a list of points, then a list record over them, then the outer record. Unlike the
	/// entry overloads, b here is the is-first choice and d is the per-group flag.
	/// </summary>
	private void WriteGroup(List<CartesianPointData> a, bool b, ref int c, bool d, StepExporter e)
	{
		List<int> list = new List<int>();
		foreach (CartesianPointData item in a)
		{
			int num = CartesianPointData.Write(item.GetPoint(), e);
			list.Add(num);
		}
		string text = string.Empty;
		int surfaceId = e.WriteEntity(StringResources.GetString(923143649), ref text);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref value);
		text += value;
		text += StringResources.GetString(923167892);
		StreamWriter writer = e.GetWriter();
		writer.WriteLine(text);
		string text2 = string.Empty;
		string p = string.Empty;
		if (d)
		{
			p = StringResources.GetString(923167562);
		}
		else
		{
			p = StringResources.GetString(923168351);
		}
		c = ((!b) ? e.WriteEntity(StringResources.GetString(923143670), ref text2) : e.WriteEntity(StringResources.GetString(923143697), ref text2));
		string p2 = string.Format(StringResources.GetString(923145686), surfaceId, p);
		text2 += p2;
		writer.WriteLine(text2);
	}

	/// <summary>
	/// Writes a group from point record ids that were already written, so no points are written
	/// here. b is the flag value and c picks the outer record name.
	/// </summary>
	private void WriteGroup(List<int> a, bool b, bool c, ref int d, StepExporter e)
	{
		string text = string.Empty;
		int num = e.WriteEntity(StringResources.GetString(923143717), ref text);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(a, ref value);
		text += value;
		text += StringResources.GetString(923167892);
		StreamWriter writer = e.GetWriter();
		writer.WriteLine(text);
		string text2 = string.Empty;
		if (c)
		{
			d = e.WriteEntity(StringResources.GetString(923143697), ref text2);
		}
		else
		{
			d = e.WriteEntity(StringResources.GetString(923143670), ref text2);
		}
		string text3 = string.Empty;
		if (b)
		{
			text3 = StringResources.GetString(923167562);
		}
		else
		{
			text3 = StringResources.GetString(923168351);
		}
		string p = string.Format(StringResources.GetString(923145686), num, text3);
		text2 += p;
		writer.WriteLine(text2);
	}

	/// <summary>
	/// Same as the flagged overload, but each entry and the outer record always use the fixed flag
	/// resource.
	/// </summary>
	private void WriteGroup(List<GeometryEntry> a, bool b, ref int c, StepExporter d)
	{
		List<int> list = new List<int>();
		foreach (GeometryEntry item in a)
		{
			int item2 = 0;
			WriteEntry(item, ref item2, d);
			list.Add(item2);
		}
		string text = string.Empty;
		int profileId = d.WriteEntity(StringResources.GetString(923143717), ref text);
		string value = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref value);
		text += value;
		text += StringResources.GetString(923167892);
		StreamWriter writer = d.GetWriter();
		writer.WriteLine(text);
		string text2 = string.Empty;
		c = ((!b) ? d.WriteEntity(StringResources.GetString(923143670), ref text2) : d.WriteEntity(StringResources.GetString(923143697), ref text2));
		string p2 = string.Format(StringResources.GetString(923145686), profileId, StringResources.GetString(923167562));
		text2 += p2;
		writer.WriteLine(text2);
	}

	/// <summary>
	/// Writes the entry's geometry with its own reversed state, then a wrapper record holding that
	/// geometry id and the flag c.
	/// </summary>
	private void WriteEntry(GeometryEntry a, ref int b, bool c, StepExporter d)
	{
		int num = a.WriteDescriptionFlagged(a.IsReversed, d);
		string p = string.Empty;
		p = ((!c) ? StringResources.GetString(923168351) : StringResources.GetString(923167562));
		string text = string.Empty;
		b = d.WriteEntity(StringResources.GetString(923143629), ref text);
		string p2 = string.Format(StringResources.GetString(923145686), num, p);
		text += p2;
		d.GetWriter().WriteLine(text);
	}

	private void WriteEntry(GeometryEntry a, ref int b, StepExporter c)
	{
		int num = a.WriteDescription(c);
		string text = string.Empty;
		text = StringResources.GetString(923167562);
		string text2 = string.Empty;
		b = c.WriteEntity(StringResources.GetString(923143629), ref text2);
		string p = string.Format(StringResources.GetString(923145686), num, text);
		text2 += p;
		c.GetWriter().WriteLine(text2);
	}
}
