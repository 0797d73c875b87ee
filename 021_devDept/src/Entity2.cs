using System;
using System.Collections.Generic;

/// <summary>
/// Wraps one geometric element. The kind field picks which typed view of Geometry the TryGet and
/// Write paths use, so kind and Geometry must be kept in step: every Set method below assigns both.
/// </summary>
internal sealed class Entity2 : Element2
{
    #region Fields

    internal bool IsHidden;
    public bool IsClosed;
    private int layer;
    internal int FirstIndex;
    internal int SecondIndex;
    private HomogeneousPoint startNode;
    private HomogeneousPoint endNode;
    private ElementKind kind;
    public Element2 Geometry;
    public bool IsFixed;
    public List<int> Ids;

    #endregion

    #region Constructors

    /// <summary>
    /// Default state: no layer, no end nodes, kind None, no geometry, empty Ids and both indices at
    /// -1. Only this constructor initializes Ids and the indices; the others leave them at their
    /// field defaults unless set explicitly.
    /// </summary>
    public Entity2()
    {
        SetLayer(-1);
        SetStartNode(null);
        SetEndNode(null);
        SetKind(ElementKind.None);
        Geometry = null;
        Ids = new List<int>();
        FirstIndex = -1;
        SecondIndex = -1;
    }

    /// <summary>
    /// Only the layer is taken from the control point. Kind stays at its default and Geometry stays
    /// null, so every kind-checked getter returns false.
    /// </summary>
    internal Entity2(ControlPoint original)
    {
        if (original != null)
        {
            SetLayer(original.Id);
        }
    }

    /// <summary>
    /// Builds from a link section. The section's parent element decides the kind, and IsClosed
    /// copies the section's reversed flag. The end nodes take their group from the ids of the
    /// section's start and end points.
    /// </summary>
    internal Entity2(LinkSection original)
    {
        if (original != null)
        {
            SetLayer(original.Id);
            Ids = new List<int>();
            SetStartNode(new HomogeneousPoint(original.Start.Point));
            SetEndNode(new HomogeneousPoint(original.End.Point));
            GetStartNode().SetGroup(original.Start.Id);
            GetEndNode().SetGroup(original.End.Id);

            Element2 element = original.Parent;
            IsClosed = original.IsReversed;

            if (element is PairedVectorTask)
            {
                SetKind(ElementKind.Curve);
                IsFixed = ((PairedVectorTask)element).Fixed;
            }
            else if (element is ParsedSolidItem)
            {
                SetKind(ElementKind.Disk);
                IsFixed = ((ParsedSolidItem)element).Fixed;
            }
            else if (element is Arc2)
            {
                SetKind(ElementKind.Torus);
                IsFixed = ((Arc2)element).Fixed;
            }
            else if (element is RunSegmentParser)
            {
                SetKind(ElementKind.Mesh);
                IsFixed = ((RunSegmentParser)element).Fixed;
            }
            else if (element is ImportedCurve)
            {
                SetKind(ElementKind.IndexedMesh);
                IsFixed = ((ImportedCurve)element).Fixed;
            }
            else if (element is GroupLoader)
            {
                SetKind(ElementKind.FaceSet);
                IsFixed = ((GroupLoader)element).Fixed;
            }
            else if (element is ParsedDimension)
            {
                SetKind(ElementKind.Transformed);
                IsFixed = ((ParsedDimension)element).Fixed;
            }
            else if (element is ParentChildLoader)
            {
                element = ((ParentChildLoader)element).Parent;

                if (element is PairedVectorTask)
                {
                    SetKind(ElementKind.Curve);
                    IsFixed = ((PairedVectorTask)element).Fixed;
                }
                else if (element is ParsedItemList)
                {
                    SetKind(ElementKind.Polyline);
                    IsFixed = ((ParsedItemList)element).Fixed;
                }
                else if (element is ParsedSolidItem)
                {
                    SetKind(ElementKind.Disk);
                    IsFixed = ((ParsedSolidItem)element).Fixed;
                }
                else if (element is Arc2)
                {
                    SetKind(ElementKind.Torus);
                    IsFixed = ((Arc2)element).Fixed;
                }
                else if (element is RunSegmentParser)
                {
                    SetKind(ElementKind.Mesh);
                    IsFixed = ((RunSegmentParser)element).Fixed;
                }
                else if (element is ImportedCurve)
                {
                    SetKind(ElementKind.IndexedMesh);
                    IsFixed = ((ImportedCurve)element).Fixed;
                }
                else if (element is GroupLoader)
                {
                    SetKind(ElementKind.FaceSet);
                    IsFixed = ((GroupLoader)element).Fixed;
                }
                else if (element is ParsedDimension)
                {
                    SetKind(ElementKind.Transformed);
                    IsFixed = ((ParsedDimension)element).Fixed;
                }
            }
            else if (element is ChildReference)
            {
                SetKind(ElementKind.Sequence);
                IsFixed = ((ChildReference)element).Fixed;
            }
            else if (element is ReferenceList)
            {
                SetKind(ElementKind.Group);
                IsFixed = ((ReferenceList)element).Fixed;
            }
            else if (element is ParsedReference)
            {
                SetKind(ElementKind.Pair);
                IsFixed = ((ParsedReference)element).Fixed;
            }
            else if (element is Cylinder)
            {
                SetKind(ElementKind.Cylinder);
                IsFixed = ((Cylinder)element).Fixed;
            }
            else if (element is PlaneEntity)
            {
                SetKind(ElementKind.Cone);
                IsFixed = ((PlaneEntity)element).Fixed;
            }
            else
            {
                SetKind(ElementKind.None);
                IsFixed = false;
            }

            Geometry = element;
        }
    }

    /// <summary>
    /// Classifies an arbitrary element by its runtime type. The order of the type tests matters if
    /// any of these types derive from one another, because the first match wins. Layer is always -1
    /// here.
    /// </summary>
    public Entity2(Element2 original)
    {
        if (original != null)
        {
            SetLayer(-1);

            if (original is PairedVectorTask)
            {
                SetKind(ElementKind.Curve);
                IsFixed = ((PairedVectorTask)original).Fixed;
            }
            else if (original is ParsedItemList)
            {
                SetKind(ElementKind.Polyline);
                IsFixed = ((ParsedItemList)original).Fixed;
            }
            else if (original is ParsedSolidItem)
            {
                SetKind(ElementKind.Disk);
                IsFixed = ((ParsedSolidItem)original).Fixed;
            }
            else if (original is Arc2)
            {
                SetKind(ElementKind.Torus);
                IsFixed = ((Arc2)original).Fixed;
            }
            else if (original is RunSegmentParser)
            {
                SetKind(ElementKind.Mesh);
                IsFixed = ((RunSegmentParser)original).Fixed;
            }
            else if (original is ImportedCurve)
            {
                SetKind(ElementKind.IndexedMesh);
                IsFixed = ((ImportedCurve)original).Fixed;
            }
            else if (original is SampleNode)
            {
                SetKind(ElementKind.Sample);
                IsFixed = ((SampleNode)original).HasValues;
            }
            else if (original is GroupLoader)
            {
                SetKind(ElementKind.FaceSet);
                IsFixed = ((GroupLoader)original).Fixed;
            }
            else if (original is ParsedDimension)
            {
                SetKind(ElementKind.Transformed);
                IsFixed = ((ParsedDimension)original).Fixed;
            }
            else if (original is Cylinder)
            {
                SetKind(ElementKind.Cylinder);
                IsFixed = ((Cylinder)original).Fixed;
            }
            else if (original is PlaneEntity)
            {
                SetKind(ElementKind.Cone);
                IsFixed = ((PlaneEntity)original).Fixed;
            }
            else if (original is ParsedReference)
            {
                SetKind(ElementKind.Pair);
                IsFixed = ((ParsedReference)original).Fixed;
            }
            else
            {
                SetKind(ElementKind.None);
                IsFixed = false;
            }

            // Geometry is kept only for a recognized kind, so kind None always pairs with null
            // Geometry on this path.
            if (GetKind() != ElementKind.None)
            {
                Geometry = original;
                return;
            }

            Geometry = null;
        }
    }

    /// <summary>
    /// Same classification as above, then layer and indices are applied last, overriding the -1
    /// layer. Any exception is swallowed, which can leave the object partly initialized, for
    /// example with kind set but no layer.
    /// </summary>
    public Entity2(Element2 original, int layerIndex, int firstIndex, int secondIndex)
    {
        try
        {
            if (original != null)
            {
                SetLayer(-1);

                if (original is PairedVectorTask)
                {
                    SetKind(ElementKind.Curve);
                    IsFixed = ((PairedVectorTask)original).Fixed;
                }
                else if (original is ParsedItemList)
                {
                    SetKind(ElementKind.Polyline);
                    IsFixed = ((ParsedItemList)original).Fixed;
                }
                else if (original is ParsedSolidItem)
                {
                    SetKind(ElementKind.Disk);
                    IsFixed = ((ParsedSolidItem)original).Fixed;
                }
                else if (original is Arc2)
                {
                    SetKind(ElementKind.Torus);
                    IsFixed = ((Arc2)original).Fixed;
                }
                else if (original is RunSegmentParser)
                {
                    SetKind(ElementKind.Mesh);
                    IsFixed = ((RunSegmentParser)original).Fixed;
                }
                else if (original is ImportedCurve)
                {
                    SetKind(ElementKind.IndexedMesh);
                    IsFixed = ((ImportedCurve)original).Fixed;
                }
                else if (original is GroupLoader)
                {
                    SetKind(ElementKind.FaceSet);
                    IsFixed = ((GroupLoader)original).Fixed;
                }
                else if (original is ParsedDimension)
                {
                    SetKind(ElementKind.Transformed);
                    IsFixed = ((ParsedDimension)original).Fixed;
                }
                else if (original is Cylinder)
                {
                    SetKind(ElementKind.Cylinder);
                    IsFixed = ((Cylinder)original).Fixed;
                }
                else if (original is PlaneEntity)
                {
                    SetKind(ElementKind.Cone);
                    IsFixed = ((PlaneEntity)original).Fixed;
                }
                else if (original is ParsedReference)
                {
                    SetKind(ElementKind.Pair);
                    IsFixed = ((ParsedReference)original).Fixed;
                }
                else
                {
                    SetKind(ElementKind.None);
                    IsFixed = false;
                }

                if (GetKind() != ElementKind.None)
                {
                    Geometry = original;
                }
                else
                {
                    Geometry = null;
                }

                SetLayer(layerIndex);
                FirstIndex = firstIndex;
                SecondIndex = secondIndex;
            }
        }
        catch (Exception)
        {
        }
    }

    #endregion

    public int GetLayer()
    {
        return layer;
    }

    public void SetLayer(int value)
    {
        layer = value;
    }

    public HomogeneousPoint GetStartNode()
    {
        return startNode;
    }

    public void SetStartNode(HomogeneousPoint value)
    {
        startNode = value;
    }

    public HomogeneousPoint GetEndNode()
    {
        return endNode;
    }

    public void SetEndNode(HomogeneousPoint value)
    {
        endNode = value;
    }

    public ElementKind GetKind()
    {
        return kind;
    }

    public void SetKind(ElementKind value)
    {
        kind = value;
    }

    /// <summary>
    /// Throws if either end node was never set; only the LinkSection constructor fills them.
    /// </summary>
    public void GetEndpointVectors(ref double[] start, ref double[] end)
    {
        start = GetStartNode().GetCoordinates();
        end = GetEndNode().GetCoordinates();
    }

    /// <summary>
    /// Reads back a circular curve. The kind check does not tell an arc from a segment, since both
    /// are stored as Curve; a segment's Options may not carry a radius.
    /// </summary>
    public bool TryGetCurve(ref double[] point, ref double radius, ref double[] direction)
    {
        if (GetKind() != ElementKind.Curve)
            return false;

        var curve = Geometry as PairedVectorTask;
        point = curve.Shape.GetCoordinates();
        radius = curve.Options.Radius;
        direction = curve.Options.Direction.Components;
        return true;
    }

    /// <summary>
    /// Segments share the Curve kind, so this also succeeds for arcs and returns whatever nodes are
    /// set.
    /// </summary>
    public bool TryGetSegment(ref double[] start, ref double[] end)
    {
        if (GetKind() != ElementKind.Curve)
            return false;

        start = GetStartNode().GetCoordinates();
        end = GetEndNode().GetCoordinates();
        return true;
    }

    public bool TryGetPolyline(ref List<ControlPoint> points)
    {
        if (GetKind() != ElementKind.Polyline)
            return false;

        var polyline = Geometry as ParsedItemList;
        points = polyline.items;
        return true;
    }

    public void SetArc(double[] center, double radius, double[] normal)
    {
        SetKind(ElementKind.Curve);
        Geometry = new PairedVectorTask(center, radius, normal);
    }

    /// <summary>
    /// The index argument is not stored.
    /// </summary>
    public void SetArcIndexed(double[] center, double radius, double[] normal, int index)
    {
        SetKind(ElementKind.Curve);
        Geometry = new PairedVectorTask(center, radius, normal);
    }

    public void SetSegment(double[] start, double[] end)
    {
        SetKind(ElementKind.Curve);
        Geometry = new PairedVectorTask(start, end);
        SetStartNode(new HomogeneousPoint(new ControlPoint(start)));
        SetEndNode(new HomogeneousPoint(new ControlPoint(end)));
    }

    public void SetPolyline(List<ControlPoint> points)
    {
        SetKind(ElementKind.Polyline);
        Geometry = new ParsedItemList(points);
    }

    /// <summary>
    /// Gated by the runtime type of Geometry rather than by kind. The target is re-wrapped as a new
    /// Entity2, so it is not the original object.
    /// </summary>
    public bool TryGetGroup(ref Entity2 target, ref List<Element2> items)
    {
        var group = Geometry as ReferenceList;
        if (group != null)
        {
            target = new Entity2(group.Target);
            items = group.Items;
            new ReferenceList(target, group.Items);
            return true;
        }

        return false;
    }

    public void SetGroup(Entity2 target, List<Element2> items)
    {
        SetKind(ElementKind.Group);
        Geometry = new ReferenceList(target, items);
    }

    /// <summary>
    /// Not guarded by kind; a non-cylinder Geometry makes the cast null and the next line throws.
    /// The direction array must already hold at least 3 elements, because it is written in place. A
    /// missing location leaves that argument untouched.
    /// </summary>
    public bool TryGetCylinder(ref double[] location, ref double[] axis, ref double[] direction, ref double radius)
    {
        var cylinder = Geometry as Cylinder;
        ControlPoint origin = cylinder.Position.Location;
        if (origin != null)
        {
            location = origin.GetCoordinates();
        }

        radius = cylinder.Radius;
        double[] axisComponents = cylinder.Position.Axis.Components;
        double[] refComponents = cylinder.Position.RefDirection.Components;
        axis = axisComponents;
        // direction = ref x axis (cross product). Example: ref (1,0,0), axis (0,0,1) gives
        // (0,-1,0).
        direction[0] = refComponents[1] * axisComponents[2] - refComponents[2] * axisComponents[1];
        direction[1] = refComponents[2] * axisComponents[0] - refComponents[0] * axisComponents[2];
        direction[2] = refComponents[0] * axisComponents[1] - refComponents[1] * axisComponents[0];
        return true;
    }

    /// <summary>
    /// Same contract as TryGetCylinder, but the axis and the cross product are both negated.
    /// Example: ref (1,0,0), axis (0,0,1) gives axis (0,0,-1) and direction (0,1,0).
    /// </summary>
    public bool TryGetCone(ref double[] location, ref double[] axis, ref double[] direction, ref double startParameter, ref double endParameter)
    {
        var cone = Geometry as PlaneEntity;
        ControlPoint origin = cone.Surface.Location;
        if (origin != null)
        {
            location = origin.GetCoordinates();
        }

        startParameter = cone.StartParameter;
        endParameter = cone.EndParameter;
        double[] axisComponents = cone.Surface.Axis.Components;
        double[] refComponents = cone.Surface.RefDirection.Components;
        // A new array is built, so negating it does not alter the surface's own axis.
        axis = new double[] { -axisComponents[0], -axisComponents[1], -axisComponents[2] };
        direction[0] = -(refComponents[1] * axisComponents[2] - refComponents[2] * axisComponents[1]);
        direction[1] = -(refComponents[2] * axisComponents[0] - refComponents[0] * axisComponents[2]);
        direction[2] = -(refComponents[0] * axisComponents[1] - refComponents[1] * axisComponents[0]);
        return true;
    }

    public void SetCylinder(double[] location, double[] axis, double[] direction, double radius)
    {
        SetKind(ElementKind.Cylinder);
        Geometry = new Cylinder(location, axis, direction, radius);
    }

    public void SetCone(double[] location, double[] axis, double[] direction, double startParameter, double endParameter)
    {
        SetKind(ElementKind.Cone);
        Geometry = new PlaneEntity(location, axis, direction, startParameter, endParameter);
    }

    /// <summary>
    /// Returns axis, direction = ref x axis, and ref itself. Axis and reference are the stored
    /// arrays, not copies, so writing to them changes the disk.
    /// </summary>
    public bool TryGetDisk(ref double[] location, ref double weight, ref double[] axis, ref double[] direction, ref double[] reference)
    {
        if (GetKind() != ElementKind.Disk)
            return false;

        var disk = Geometry as ParsedSolidItem;
        ControlPoint origin = disk.Solid.Location;
        if (origin != null)
        {
            location = origin.GetCoordinates();
        }

        weight = disk.Weight;
        double[] axisComponents = disk.Solid.Axis.Components;
        double[] refComponents = disk.Solid.RefDirection.Components;
        axis = axisComponents;
        direction[0] = refComponents[1] * axisComponents[2] - refComponents[2] * axisComponents[1];
        direction[1] = refComponents[2] * axisComponents[0] - refComponents[0] * axisComponents[2];
        direction[2] = refComponents[0] * axisComponents[1] - refComponents[1] * axisComponents[0];
        reference = refComponents;
        return true;
    }

    public void SetDisk(double[] location, double weight, double[] axis, double[] reference)
    {
        SetKind(ElementKind.Disk);
        Geometry = new ParsedSolidItem(location, weight, axis, reference);
    }

    public void SetTransformed(Entity2 target, double startValue, double endValue, bool flag)
    {
        SetKind(ElementKind.Transformed);
        Geometry = new ParsedDimension(target, startValue, endValue, flag);
    }

    public void SetTransformedFrames(Entity2 target, double[] startPoint, double[] endPoint, bool flag)
    {
        SetKind(ElementKind.Transformed);
        Geometry = new ParsedDimension(target, startPoint, endPoint, flag);
    }

    /// <summary>
    /// Same frame rules as TryGetDisk; direction must already be allocated with 3 slots.
    /// </summary>
    public bool TryGetTorus(ref double[] location, ref double majorRadius, ref double minorRadius, ref double[] axis, ref double[] direction, ref double[] reference)
    {
        if (GetKind() != ElementKind.Torus)
            return false;

        var torus = Geometry as Arc2;
        ControlPoint origin = torus.Position.Location;
        if (origin != null)
        {
            location = origin.GetCoordinates();
        }

        majorRadius = torus.MajorRadius;
        minorRadius = torus.MinorRadius;
        double[] axisComponents = torus.Position.Axis.Components;
        double[] refComponents = torus.Position.RefDirection.Components;
        axis = axisComponents;
        direction[0] = refComponents[1] * axisComponents[2] - refComponents[2] * axisComponents[1];
        direction[1] = refComponents[2] * axisComponents[0] - refComponents[0] * axisComponents[2];
        direction[2] = refComponents[0] * axisComponents[1] - refComponents[1] * axisComponents[0];
        reference = refComponents;
        return true;
    }

    public void SetTorus(double[] location, double majorRadius, double minorRadius, double[] axis, double[] reference)
    {
        SetKind(ElementKind.Torus);
        Geometry = new Arc2(location, majorRadius, minorRadius, axis, reference);
    }

    /// <summary>
    /// The points list must be non-null from the caller, because it is appended to rather than
    /// replaced. Calling this twice duplicates the entries.
    /// </summary>
    public bool TryGetMeshData(ref int index, ref List<double> values, ref List<HomogeneousPoint> points)
    {
        var segments = Geometry as RunSegmentParser;
        if (segments != null)
        {
            index = segments.GetIndex();
            values = segments.ExpandValues();
            foreach (ControlPoint item in segments.GetItems())
            {
                points.Add(new HomogeneousPoint(item));
            }

            return true;
        }

        var curve = Geometry as ImportedCurve;
        if (curve != null)
        {
            index = curve.GetOrdinal();
            // Values are only filled for expanded records; otherwise the caller's list is left as
            // passed.
            if (curve.GetKind() == ImportedCurve.RecordKind.Expanded)
            {
                values = curve.ExpandedValues();
            }

            int count = curve.GetPoints().Count;
            for (int i = 0; i < count; i++)
            {
                var point = new HomogeneousPoint(curve.GetPoints()[i]);
                // Overwrites the fourth (weight) coordinate with the curve's per-point weight;
                // this assumes GetCoordinates returns the live array and that weights has at least
                // as many entries as there are points.
                point.GetCoordinates()[3] = curve.weights[i];
                points.Add(point);
            }

            return true;
        }

        return false;
    }

    public bool TryGetFaceSet(ref int index, ref List<HomogeneousPoint> points)
    {
        var loader = Geometry as GroupLoader;
        if (loader != null)
        {
            index = loader.GetIndex();
            foreach (ControlPoint item in loader.GetChildren())
            {
                points.Add(new HomogeneousPoint(item));
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// The target parameter is passed by value, so the caller never receives the new entity; only
    /// the bool result is visible.
    /// </summary>
    public bool TryGetWrapped(Entity2 target)
    {
        var loader = Geometry as ParentChildLoader;
        if (loader != null)
        {
            target = new Entity2(loader.Parent);
            return true;
        }

        return false;
    }

    public bool IsMirrored()
    {
        var dimension = Geometry as ParsedDimension;
        return dimension != null && dimension.IsPointBased();
    }

    /// <summary>
    /// Succeeds only for value-based dimensions. pointBased is still set on failure, so callers can
    /// tell which getter to use.
    /// </summary>
    public bool TryGetTransformed(ref Entity2 target, ref double startValue, ref double endValue, ref bool pointBased)
    {
        var dimension = Geometry as ParsedDimension;
        if (dimension != null)
        {
            pointBased = dimension.IsPointBased();
            if (!dimension.IsPointBased())
            {
                target = new Entity2(dimension.target);
                // The wrapped target takes the dimension's Id as its layer.
                target.SetLayer(dimension.Id);
                startValue = dimension.GetStartValue();
                endValue = dimension.GetEndValue();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Point-based counterpart; it expects at least two points in the dimension.
    /// </summary>
    public bool TryGetTransformedFrames(ref Entity2 target, ref double[] startPoint, ref double[] endPoint, ref bool pointBased)
    {
        var dimension = Geometry as ParsedDimension;
        if (dimension != null)
        {
            pointBased = dimension.IsPointBased();
            if (dimension.IsPointBased())
            {
                target = new Entity2(dimension.target);
                target.SetLayer(dimension.Id);
                startPoint = dimension.GetPoints()[0].GetCoordinates();
                endPoint = dimension.GetPoints()[1].GetCoordinates();
                return true;
            }
        }

        return false;
    }

    public void SetMesh(int index, List<double> values, List<HomogeneousPoint> points)
    {
        SetKind(ElementKind.Mesh);
        var controlPoints = new List<ControlPoint>();
        foreach (HomogeneousPoint point in points)
        {
            controlPoints.Add(new ControlPoint(point.GetCoordinates()));
        }

        Geometry = new RunSegmentParser(index, values, controlPoints);
    }

    public void SetIndexedMesh(int index, List<double> values, List<HomogeneousPoint> points)
    {
        SetKind(ElementKind.IndexedMesh);
        Geometry = new ImportedCurve(index, values, points);
    }

    public bool TryGetSequence(ref Entity2 target, ref List<Element2> items)
    {
        var sequence = Geometry as ChildReference;
        if (sequence != null)
        {
            target = new Entity2(sequence.target);
            target.SetLayer(sequence.target.Id);
            items = sequence.children;
            new ChildReference(target, sequence.children);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does not read into the arguments; the reference built here is discarded and the arguments
    /// are returned as passed.
    /// </summary>
    internal bool TryGetPair(ref AnalysisModel model, ref ConnectedPair pair)
    {
        if (GetKind() != ElementKind.Pair)
            return false;

        new ParsedReference(model, pair);
        return true;
    }

    public void SetSequence(Entity2 target, List<Element2> items)
    {
        SetKind(ElementKind.Sequence);
        Geometry = new ChildReference(target, items);
    }

    internal void SetPair(AnalysisModel model, ConnectedPair pair)
    {
        SetKind(ElementKind.Pair);
        Geometry = new ParsedReference(model, pair);
    }

    /// <summary>
    /// Writes the end nodes, then the geometry, then this record, so the ids it refers to exist
    /// before it. The return value is this record's id from BeginRecord.
    /// </summary>
    internal int PrintSummary()
    {
        int startId = GetStartNode().PrintInfo();
        int endId = GetEndNode().PrintInfo();
        int geometryId = WriteGeometry();
        string flag = StringResolver.Lookup(966188656);
        string record = string.Empty;
        int result = ModelExporter.BeginRecord(StringResolver.Lookup(966217477), ref record);
        record += string.Format(StringResolver.Lookup(966217450), new object[] { startId, endId, geometryId, flag });
        ModelExporter.GetOutput().WriteLine(record);
        return result;
    }

    /// <summary>
    /// Same as PrintSummary but takes already-written node ids, which avoids writing the nodes
    /// twice.
    /// </summary>
    internal int PrintCounts(int startId, int endId)
    {
        int geometryId = WriteGeometry();
        string flag = StringResolver.Lookup(966188656);
        string record = string.Empty;
        int result = ModelExporter.BeginRecord(StringResolver.Lookup(966217477), ref record);
        record += string.Format(StringResolver.Lookup(966217450), new object[] { startId, endId, geometryId, flag });
        ModelExporter.GetOutput().WriteLine(record);
        return result;
    }

    /// <summary>
    /// Same record layout, with the flag chosen by sameSense.
    /// </summary>
    internal int PrintStatus(bool sameSense)
    {
        int startId = GetStartNode().PrintInfo();
        int endId = GetEndNode().PrintInfo();
        int geometryId = WriteGeometry();
        string flag = sameSense ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);
        string record = string.Empty;
        int result = ModelExporter.BeginRecord(StringResolver.Lookup(966217477), ref record);
        record += string.Format(StringResolver.Lookup(966217450), new object[] { startId, endId, geometryId, flag });
        ModelExporter.GetOutput().WriteLine(record);
        return result;
    }

    /// <summary>
    /// Only the listed kinds carry colour; for others the outputs are untouched. color needs at
    /// least 3 slots, and it keeps its values when the source has no colour.
    /// </summary>
    public void GetColor(ref double[] color, ref string colorName)
    {
        Element2 source;
        switch (GetKind())
        {
            case ElementKind.Curve:
                source = Geometry as PairedVectorTask;
                break;
            case ElementKind.IndexedMesh:
                source = Geometry as ImportedCurve;
                break;
            case ElementKind.Disk:
                source = Geometry as ParsedSolidItem;
                break;
            case ElementKind.Torus:
                source = Geometry as Arc2;
                break;
            case ElementKind.Mesh:
                source = Geometry as RunSegmentParser;
                break;
            default:
                return;
        }

        if (source.Color != null)
        {
            color[0] = source.Color[0];
            color[1] = source.Color[1];
            color[2] = source.Color[2];
            colorName = source.ColorName;
        }
    }

    /// <summary>
    /// Writes the geometry records and returns the id of the written geometry, or 0 for None or a
    /// Geometry of the wrong type. Curve, Sequence, Disk, Torus and Group are cast without a null
    /// check and throw on a mismatch.
    /// </summary>
    private int WriteGeometry()
    {
        int id = 0;
        switch (GetKind())
        {
            case ElementKind.Sequence:
                id = (Geometry as ChildReference).LogAndReturnId();
                break;
            case ElementKind.Curve:
                {
                    var curve = Geometry as PairedVectorTask;
                    // The curve's vectors are refreshed from the current end nodes before writing,
                    // so moved nodes are reflected in the output.
                    if (GetStartNode() != null && GetEndNode() != null)
                    {
                        curve.SetVectors(GetStartNode().GetCoordinates(), GetEndNode().GetCoordinates());
                    }

                    id = curve.Execute(false);
                    break;
                }
            case ElementKind.Disk:
                id = (Geometry as ParsedSolidItem).PrintSummary();
                break;
            case ElementKind.Torus:
                id = (Geometry as Arc2).Write();
                break;
            case ElementKind.Mesh:
                {
                    var mesh = Geometry as RunSegmentParser;
                    if (mesh != null)
                    {
                        id = mesh.PrintReport();
                    }

                    break;
                }
            case ElementKind.IndexedMesh:
                {
                    var curve = Geometry as ImportedCurve;
                    if (curve != null)
                    {
                        id = curve.Save();
                    }

                    break;
                }
            case ElementKind.FaceSet:
                {
                    var loader = Geometry as GroupLoader;
                    if (loader != null)
                    {
                        id = loader.Print();
                    }

                    break;
                }
            case ElementKind.Transformed:
                {
                    var dimension = Geometry as ParsedDimension;
                    if (dimension != null)
                    {
                        id = dimension.Write();
                    }

                    break;
                }
            case ElementKind.Cylinder:
                {
                    var cylinder = Geometry as Cylinder;
                    if (cylinder != null)
                    {
                        id = cylinder.Write();
                    }

                    break;
                }
            case ElementKind.Cone:
                {
                    var cone = Geometry as PlaneEntity;
                    if (cone != null)
                    {
                        id = cone.WriteSummary();
                    }

                    break;
                }
            case ElementKind.Pair:
                {
                    var pair = Geometry as ParsedReference;
                    if (pair != null)
                    {
                        id = pair.LogIndexResolution();
                    }

                    break;
                }
            case ElementKind.Group:
                id = (Geometry as ReferenceList).ReportList();
                break;
            case ElementKind.None:
                break;
        }

        return id;
    }

    /// <summary>
    /// Here the record id is taken before the geometry is written, unlike PrintSummary.
    /// </summary>
    internal int PrintMeasure()
    {
        string record = string.Empty;
        int result = ModelExporter.BeginRecord(StringResolver.Lookup(966217461), ref record);
        int geometryId = WriteGeometry();
        record += string.Format(StringResolver.Lookup(966217428), (object)geometryId);
        ModelExporter.GetOutput().WriteLine(record);
        return result;
    }

    /// <summary>
    /// Always marks the kind as Mesh whatever the element's type, so the Mesh getters and the
    /// writer treat it as a RunSegmentParser.
    /// </summary>
    internal void SetGeometry(Element2 element)
    {
        Geometry = element;
        SetKind(ElementKind.Mesh);
    }

    /// <summary>
    /// Copies this entity's own colour, not the geometry's; color must have 3 slots.
    /// </summary>
    public void GetBaseColor(ref double[] color, ref string colorName)
    {
        color[0] = Color[0];
        color[1] = Color[1];
        color[2] = Color[2];
        colorName = ColorName;
    }
}
