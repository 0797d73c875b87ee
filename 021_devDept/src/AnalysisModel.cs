/*
 * Wraps one geometry part in Model together with an EntityKind tag, lets callers read and replace
 * the part's parameters through kind-checked getter and setter pairs, and writes the part out as
 * text records. The constructors that take a part, a GroupNode2, a SignatureNode or a SampleNode
 * pick the kind from the part's runtime type. The last three also copy color values into lqb and
 * fill the boundary lists through CopyData. The Write methods get the ids of boundaries, curves
 * and geometry first, then write the face or curve record that lists those ids.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Encapsulate Eyeshot entity definition to use it by reference
/// </summary>
internal sealed class AnalysisModel : Element2
{
    #region ■ FIELDS

    /// <summary>
    /// Kind tag that the typed getters such as GetCylinderData check before casting Model, and that
    /// WriteGeometry switches on; the constructors and every Set method that builds a part assign
    /// it.
    /// </summary>
    private EntityKind m_Kind;
    /// <summary>
    /// The wrapped part. The getters cast it with as to the type that matches m_Kind, so m_Kind and
    /// the type of Model must be kept in step.
    /// </summary>
    public Element2 Model;
    /// <summary>
    /// Edge lists, one per boundary, filled by CopyData or SetPartExtendData and read by
    /// WriteEntity through GetOutputInst; flags holds the matching visibility lists at the same
    /// indices.
    /// </summary>
    public List<List<Entity2>> sectionResults;
    /// <summary>
    /// Flat list of the curves taken from the items of a SampleNode's entries, in entry order;
    /// WriteCurveList writes one record per curve.
    /// </summary>
    internal List<ImportedCurve> valueEntries;
    /// <summary>
    /// Point lists of the point boundaries, filled from a GroupNode2's point-list children or by
    /// SetPartExtendLines.
    /// </summary>
    public List<List<ControlPoint>> groupResults;
    /// <summary>
    /// Per-edge visibility, one list per entry of sectionResults; WriteEntity takes its first
    /// layout only when this holds at least one list.
    /// </summary>
    public List<List<bool>> flags;
    /// <summary>
    /// One flag per boundary, written as that boundary's orientation text. For a GroupNode2 or
    /// SignatureNode it follows sectionResults index by index; for the closed-figure constructor it
    /// follows memberGroups.
    /// </summary>
    public List<bool> activeFlags;
    public List<Entity2> resultList;
    public List<int> indexList;
    public List<int> orderIndices;
    /// <summary>
    /// Fill flag that chooses between the two strings written as the filled field of the face and
    /// curve records.
    /// </summary>
    private bool m_bCurveFilled;
    /// <summary>
    /// Faces used by the WriteEntity overload that maps point indices; among the constructors only
    /// the closed-figure one fills it.
    /// </summary>
    public List<ChamferEntry> memberGroups;

    /// <summary>
    /// Index of the last SignatureNode parameter that allows missing items, as set by CopyData. It
    /// stays -1 when no parameter does, or for other sources, and GetOutputInst returns it.
    /// </summary>
    private int m_pointBufIndex = -1;
    /// <summary>
    /// m_cRef comes from a SignatureNode or SampleNode and is what GetId returns when Model is
    /// null; m_ref comes from a GroupNode2.
    /// </summary>
    private int m_ref = -1, m_cRef = -1; //reference id para edicion de entidades
    /// <summary>
    /// Active flags of a GroupNode2's point boundaries, indexed like groupResults; null for other
    /// sources, which makes IsLineActive fall back to activeFlags.
    /// </summary>
    private List<bool> m_lineActiveFlags;
    #endregion ■ FIELDS

    #region ■ CONTRUCTORS

    //!< Constructor por defecto
    public AnalysisModel()
        : base()
    {
        // Starts as ARRAY with no part, so WriteGeometry yields 0 for it and GetId returns m_cRef,
        // which is -1 here; activeFlags stays null, which IsLineActive reads as active.
        SetKind(EntityKind.ARRAY);
        Model = null;
        sectionResults = null;
        valueEntries = null;
        groupResults = null;
        flags = null;
        activeFlags = null;
        m_bCurveFilled = false;
        resultList = new List<Entity2>();
        memberGroups = new List<ChamferEntry>();
        indexList = new List<int>();
        orderIndices = new List<int>();

        // lqb holds three color values. A -1 in slot 0 marks that no color is set, and the export
        // methods then skip their color records.
        lqb = new double[3];
        lqb[0] = -1;
        lqb[1] = -1;
        lqb[2] = -1;
    }

    //!< Constructor de figura cerrada
    public AnalysisModel(Element2 part, bool bFilled, ChamferEntry[] faces, bool[] vis)
    {
        // The first matching type test wins, so the order of this chain decides the kind for a
        // part whose type passes more than one test; anything unmatched becomes ARRAY.
        if (part is BoundaryRecord)
            SetKind(EntityKind.LINE);
        else if (part is ScaledFrame)
            SetKind(EntityKind.SPHERE);
        else if (part is ReferenceEntry2)
            SetKind(EntityKind.CYLINDER);
        else if (part is NurbsSurfaceSection)
            SetKind(EntityKind.MESH);
        else if (part is ValueRecord)
            SetKind(EntityKind.CONE);
        else if (part is CoordinateRecord2)
            SetKind(EntityKind.TORUS);
        else if (part is ShapeRecord)
            SetKind(EntityKind.PLANE);
        else if (part is TracedValue)
            SetKind(EntityKind.POINT);
        else if (part is ValueTracker)
            SetKind(EntityKind.CIRCLE);
        else if (part is TableEntry)
            SetKind(EntityKind.GRID);
        else if (part is ReferenceRecord)
            SetKind(EntityKind.STAR);
        else if (part is ReferenceScale)
            SetKind(EntityKind.TEXT);
        else
            SetKind(EntityKind.ARRAY);

        // For an unmatched part nothing below runs: Model, memberGroups and activeFlags stay null,
        // and bFilled, faces and vis are dropped.
        if (GetKind() != EntityKind.ARRAY)
        {
            Model = part;
            SetFilled(bFilled);
            memberGroups = new List<ChamferEntry>();
            // vis needs one entry per face, since WriteEntity with point indices reads
            // activeFlags[i] for memberGroups[i]. For three faces and vis {true, false, true}, the
            // second face's boundary gets the false orientation text.
            activeFlags = new List<bool>(vis);

            indexList = new List<int>();
            foreach (ChamferEntry face in faces)
                memberGroups.Add(face);
        }

        lqb = new double[3];
        lqb[0] = -1;
        lqb[1] = -1;
        lqb[2] = -1;
    }

    //!< Constructor de punto
    public AnalysisModel(Element2 part)
    {
        // Only text and grid parts get a kind here; any other part keeps the enum's default value,
        // which GetTextData overwrites right after this constructor for the types it knows.
        if (part is ReferenceScale)
            SetKind(EntityKind.TEXT);
        else if (part is TableEntry)
            SetKind(EntityKind.GRID);

        // Model is stored for any part, even one whose type set no kind.
        Model = part;

        lqb = new double[3];
        lqb[0] = -1;
        lqb[1] = -1;
        lqb[2] = -1;
    }

    //!< Constructor Entity
    internal AnalysisModel(GroupNode2 entity)
    {
        // The part to classify is the entity's Fallback, which CopyData stores again as Model.
        var part = entity.Fallback;
        // lqb is reset to -1 before lqh fills it by reference, so if the call leaves slot 0 at -1
        // the exports write no color.
        lqb = new double[3];
        lqb[0] = -1;
        lqb[1] = -1;
        lqb[2] = -1;

        resultList = new List<Entity2>();
        indexList = new List<int>();
        orderIndices = new List<int>();

        // Same type-to-kind mapping as the closed-figure constructor, but with the sphere test
        // after the cone test; the first match still wins.
        if (part is BoundaryRecord)
            SetKind(EntityKind.LINE);
        else if (part is ReferenceEntry2)
            SetKind(EntityKind.CYLINDER);
        else if (part is NurbsSurfaceSection)
            SetKind(EntityKind.MESH);
        else if (part is ValueRecord)
            SetKind(EntityKind.CONE);
        else if (part is ScaledFrame)
            SetKind(EntityKind.SPHERE);
        else if (part is CoordinateRecord2)
            SetKind(EntityKind.TORUS);
        else if (part is ShapeRecord)
            SetKind(EntityKind.PLANE);
        else if (part is TracedValue)
            SetKind(EntityKind.POINT);
        else if (part is ValueTracker)
            SetKind(EntityKind.CIRCLE);
        else if (part is TableEntry)
            SetKind(EntityKind.GRID);
        else if (part is ReferenceRecord)
            SetKind(EntityKind.STAR);
        else if (part is ReferenceScale)
            SetKind(EntityKind.TEXT);
        else
            SetKind(EntityKind.ARRAY);

        // Color values come in before CopyData, which then fills the boundary lists, the fill flag
        // and m_ref.
        entity.lqh(ref lqb, ref lqc);
        CopyData(entity);
    }

    //!< Constructor Symbol
    internal AnalysisModel(SignatureNode symbol)
    {
        // With a null symbol nothing is set, so lqb, Model and the lists stay null and the kind
        // keeps the enum's default value.
        if (symbol != null)
        {
            // The part is the symbol's ReturnNode; CopyData stores the same node as Model.
            var part = symbol.ReturnNode;
            lqb = new double[3];
            lqb[0] = -1;
            lqb[1] = -1;
            lqb[2] = -1;

            resultList = new List<Entity2>();
            indexList = new List<int>();
            orderIndices = new List<int>();

            if (part is BoundaryRecord)
                SetKind(EntityKind.LINE);
            else if (part is ReferenceEntry2)
                SetKind(EntityKind.CYLINDER);
            else if (part is NurbsSurfaceSection)
                SetKind(EntityKind.MESH);
            else if (part is ValueRecord)
                SetKind(EntityKind.CONE);
            else if (part is ScaledFrame)
                SetKind(EntityKind.SPHERE);
            else if (part is CoordinateRecord2)
                SetKind(EntityKind.TORUS);
            else if (part is ShapeRecord)
                SetKind(EntityKind.PLANE);
            else if (part is TracedValue)
                SetKind(EntityKind.POINT);
            else if (part is ValueTracker)
                SetKind(EntityKind.CIRCLE);
            else if (part is TableEntry)
                SetKind(EntityKind.GRID);
            else if (part is ReferenceRecord)
                SetKind(EntityKind.STAR);
            else if (part is ReferenceScale)
                SetKind(EntityKind.TEXT);
            else
                SetKind(EntityKind.ARRAY);

            // Color first, then CopyData fills one boundary entry per parameter and sets m_cRef.
            symbol.lqh(ref lqb, ref lqc);
            CopyData(symbol);
        }
    }

    //!< Constructor BlockInstance
    internal AnalysisModel(SampleNode blockInstance)
    {
        // With a null instance nothing is set, so lqb, Model and the lists stay null and the kind
        // keeps the enum's default value.
        if (blockInstance != null)
        {
            // The part is the instance's Link; CopyData stores the same object as Model.
            var part = blockInstance.Link;
            lqb = new double[3];
            lqb[0] = -1;
            lqb[1] = -1;
            lqb[2] = -1;

            resultList = new List<Entity2>();
            indexList = new List<int>();
            orderIndices = new List<int>();

            if (part is BoundaryRecord)
                SetKind(EntityKind.LINE);
            else if (part is ReferenceEntry2)
                SetKind(EntityKind.CYLINDER);
            else if (part is NurbsSurfaceSection)
                SetKind(EntityKind.MESH);
            else if (part is ValueRecord)
                SetKind(EntityKind.CONE);
            else if (part is ScaledFrame)
                SetKind(EntityKind.SPHERE);
            else if (part is CoordinateRecord2)
                SetKind(EntityKind.TORUS);
            else if (part is ShapeRecord)
                SetKind(EntityKind.PLANE);
            else if (part is TracedValue)
                SetKind(EntityKind.POINT);
            else if (part is ValueTracker)
                SetKind(EntityKind.CIRCLE);
            else if (part is TableEntry)
                SetKind(EntityKind.GRID);
            else if (part is ReferenceRecord)
                SetKind(EntityKind.STAR);
            else if (part is ReferenceScale)
                SetKind(EntityKind.TEXT);
            else
                SetKind(EntityKind.ARRAY);

            // Here GetValues fills lqb and lqc instead of lqh, before CopyData collects the
            // curves.
            blockInstance.GetValues(ref lqb, ref lqc);
            CopyData(blockInstance);
        }
    }

    #endregion ■ CONTRUCTORS

    #region ■ GETTERS & SETTERS

    //!<Returns Kind
    public EntityKind GetKind()
    {
        return m_Kind;
    }

    //!<Sets Kind
    public void SetKind(EntityKind _Kind)
    {
        m_Kind = _Kind;
    }

    //!<Checks if is filled
    public bool GetFilled()
    {
        return m_bCurveFilled;
    }

    //!<Sets filled
    public void SetFilled(bool bFilled)
    {
        m_bCurveFilled = bFilled;
    }

    /// <summary>
    ///     Get Reference Id
    /// </summary>
    public int GetId()
    {
        // Returns the part's own lps when a part is set, and falls back to the copied source id
        // m_cRef otherwise; for a default instance that is -1.
        return Model == null ? m_cRef : Model.lps;
    }

    /// <summary>
    ///     Obtains parameters from circular radius
    /// </summary>
    public bool GetCircularData(ref double[] center, ref double[] normal, ref double[] xaxis)
    {
        // Only a LINE part carries a circle.
        if (GetKind() != EntityKind.LINE)
            return false;

        var partLine = Model as BoundaryRecord;
        var circle = partLine.kfc;

        // When the boundary record has no circle this still returns true and leaves center, normal
        // and xaxis as the caller passed them.
        if (circle == null) return true;

        center = circle.origin.jos();
        // xaxis comes from the frame's primaryAxis and normal from its secondaryAxis.
        xaxis = circle.primaryAxis.lox;
        normal = circle.secondaryAxis.lox;
        return true;
    }

    //!<Sets filled
    public void SetCurveFilled(bool bFilled)
    {
        // Writes the same field as SetFilled.
        m_bCurveFilled = bFilled;
    }

    /// <summary>
    /// Gets parameters from block from points
    /// </summary>
    public bool GetBlockFromPointsData(ref Entity2 point, ref double rotationAngle, ref double[] rotationAxis)
    {
        // Reads back what SetBlockFromPointsData stores: point is a new Entity2 built from Left,
        // and the angle and axis come from the record in Right.
        if (GetKind() != EntityKind.POINT)
            return false;

        var partBlock = Model as TracedValue;
        point = new Entity2(partBlock.Left);
        rotationAngle = partBlock.Right.measure;
        rotationAxis = partBlock.Right.point.lox;
        return true;
    }

    /// <summary>
    /// Sets a block from a point, a rotation angle and a rotation axis
    /// </summary>
    /// <param name="point"></param>
    /// <param name="rotationAngle"></param>
    /// <param name="rotationAxis"></param>
    public void SetBlockFromPointsData(ref Entity2 point, ref double rotationAngle, ref double[] rotationAxis)
    {
        // Replaces Model with a TracedValue that pairs the point with a PointRecord of angle and
        // axis, the shape GetBlockFromPointsData reads.
        SetKind(EntityKind.POINT);
        var blockData = new PointRecord(ref rotationAngle, ref rotationAxis);
        var block = new TracedValue(point, blockData);
        Model = block;
    }

    /// <summary>
    ///Gets parameters from box points
    /// </summary>
    public bool GetPointBoxData(ref Entity2 point, ref double[] origin, ref double[] normal)
    {
        // Only a CIRCLE part, a ValueTracker, carries the point and frame this reads.
        if (GetKind() != EntityKind.CIRCLE)
            return false;

        var partCircle = Model as ValueTracker;
        point = new Entity2(partCircle.source);
        // origin and normal are only set when the tracker has a counter frame; otherwise they keep
        // the caller's values while point is still set and true is returned.
        if (partCircle.counter != null)
        {
            origin = partCircle.counter.Origin.jos();
            normal = partCircle.counter.Direction.lox;
        }
        return true;
    }

    /// <summary>
    /// Creates plane part from coordinate
    /// </summary>
    public void SetLineGroundPlaneData(double[] origin, double[] normal)
    {
        // Replaces any previous part with a new BoundaryRecord and tags it LINE, so the LINE
        // getters apply afterwards.
        SetKind(EntityKind.LINE);
        Model = new BoundaryRecord(origin, normal);
    }

    /// <summary>
    /// Creates plane part from coordinate
    /// </summary>
    public void SetLineGroundPlaneData(double[] origin, double[] normal, double[] dir)
    {
        SetKind(EntityKind.LINE);
        Model = new BoundaryRecord(origin, normal, dir);
    }

    /// <summary>
    /// Gets data section
    /// </summary>
    /// <returns></returns>
    public bool GetSectionData(ref int m, ref int n, ref List<double> vertSpaces, ref List<double> horSpaces, ref List<List<HomogeneousPoint>> points)
    {
        // Accepts PLANE or MESH, but the branches below test Model's actual type; if Model is
        // neither type, true is returned with every output untouched.
        if ((GetKind() != EntityKind.PLANE) && (GetKind() != EntityKind.MESH))
            return false;
        var thePlane = Model as NurbsSurfaceSection;
        if (thePlane != null)
        {
            m = thePlane.GetDegreeU();
            n = thePlane.GetDegreeV();
            vertSpaces = thePlane.GetExpandedKnotsU();
            horSpaces = thePlane.GetExpandedKnotsV();

            // Rows are appended to the caller's points list, which must be non-null and is not
            // cleared first; one row per control-point row.
            for (var j = 0; j < thePlane.GetControlPoints().Count; j++)
            {
                var row = new List<HomogeneousPoint>();
                var tmp = thePlane.GetControlPoints()[j];

                foreach (var t in tmp)
                {
                    var pm = new HomogeneousPoint(t);
                    row.Add(pm);
                }
                points.Add(row);
            }
        }
        else if (Model is ShapeRecord plane)
        {
            // Both branches copy the row and column counts and the nodes with their weights; only
            // the non-simple branch also sets vertSpaces and horSpaces, so a simple record leaves
            // them as passed in.
            if (!plane.IsSimpleRecord())
            {
                m = plane.GetRowCount();
                n = plane.GetColumnCount();
                vertSpaces = plane.GetExpandedValues();
                horSpaces = plane.GetAltExpandedValues();

                for (var j = 0; j < plane.GetNodes().Count; j++)
                {
                    var row = new List<HomogeneousPoint>();
                    var tmp = plane.GetNodes()[j];
                    var zSet = plane.GetWeights()[j];

                    for (var i = 0; i < tmp.Count; i++)
                    {
                        var pm = new HomogeneousPoint(tmp[i]);
                        // The weight of node i in row j goes into slot 3 of the point's
                        // coordinates; for a weights row {1, 0.5, 1} the middle point's slot 3
                        // becomes 0.5.
                        pm.GetCoordinates()[3] = zSet[i];
                        row.Add(pm);
                    }
                    points.Add(row);
                }
            }
            else
            {
                m = plane.GetRowCount();
                n = plane.GetColumnCount();

                for (var j = 0; j < plane.GetNodes().Count; j++)
                {
                    var row = new List<HomogeneousPoint>();
                    var tmp = plane.GetNodes()[j];
                    var zSet = plane.GetWeights()[j];

                    for (var i = 0; i < tmp.Count; i++)
                    {
                        var pm = new HomogeneousPoint(tmp[i]);
                        pm.GetCoordinates()[3] = zSet[i];
                        row.Add(pm);
                    }
                    points.Add(row);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Gets grid data
    /// </summary>
    public bool GetGridData(ref int m, ref int n, ref List<List<HomogeneousPoint>> points)
    {
        // Grid points carry no weights; m and n come from GetIndexX and GetIndexY.
        if (GetKind() != EntityKind.GRID)
            return false;

        var grid = Model as TableEntry;
        // A GRID tag on a part that is not a TableEntry returns true with the outputs untouched.
        if (grid != null)
        {
            m = grid.GetIndexX();
            n = grid.GetIndexY();

            for (var j = 0; j < grid.GetGroups().Count; j++)
            {
                var row = new List<HomogeneousPoint>();
                var tmp = grid.GetGroups()[j];

                foreach (var t in tmp)
                {
                    var pm = new HomogeneousPoint(t);
                    row.Add(pm);
                }
                points.Add(row);
            }
        }

        return true;
    }

    /// <summary>
    /// Sets mesh data
    /// </summary>
    public void SetPlaneData(int m, int n, List<double> vertSpaces, List<double> horSpaces, List<List<HomogeneousPoint>> points)
    {
        // Builds a MESH part, a NurbsSurfaceSection; the PLANE part, a ShapeRecord, comes from
        // SetSectionData instead.
        SetKind(EntityKind.MESH);
        var pmPoints = new List<List<ControlPoint>>();
        // Each HomogeneousPoint becomes a ControlPoint built from its coordinates and keeps the
        // row layout, so 3 rows of 4 points yield 3 rows of 4 control points.
        for (var j = 0; j < points.Count; j++)
        {
            var tmpParamPts = new List<ControlPoint>();
            var tmpPmPoints = points[j];
            for (var i = 0; i < tmpPmPoints.Count; i++)
            {
                var vt = new ControlPoint(tmpPmPoints[i].GetCoordinates());
                tmpParamPts.Add(vt);
            }
            pmPoints.Add(tmpParamPts);
        }

        var planeData = new NurbsSurfaceSection(m, n, vertSpaces, horSpaces, pmPoints);
        Model = planeData;
    }

    /// <summary>
    /// Sets grid data
    /// </summary>
    public void SetGridData(int m, int n, List<List<HomogeneousPoint>> points)
    {
        // The TableEntry built here is what GetGridData reads back.
        SetKind(EntityKind.GRID);
        var pmPoints = new List<List<ControlPoint>>();
        for (var j = 0; j < points.Count; j++)
        {
            var tmpParamPts = new List<ControlPoint>();
            var tmpPmPoints = points[j];
            for (var i = 0; i < tmpPmPoints.Count; i++)
            {
                var vt = new ControlPoint(tmpPmPoints[i].GetCoordinates());
                tmpParamPts.Add(vt);
            }
            pmPoints.Add(tmpParamPts);
        }

        var gridData = new TableEntry(m, n, pmPoints);
        Model = gridData;
    }

    /// <summary>
    /// Sets section data
    /// </summary>
    public void SetSectionData(int m, int n, List<double> vertSpaces, List<double> horSpaces, List<List<HomogeneousPoint>> points)
    {
        // The ShapeRecord built here is what the ShapeRecord branch of GetSectionData reads back.
        SetKind(EntityKind.PLANE);
        var pmPoints = new List<List<ControlPoint>>();
        for (var j = 0; j < points.Count; j++)
        {
            var tmpParamPts = new List<ControlPoint>();
            var tmpPmPoints = points[j];
            for (var i = 0; i < tmpPmPoints.Count; i++)
            {
                var vt = new ControlPoint(tmpPmPoints[i].GetCoordinates());
                tmpParamPts.Add(vt);
            }
            pmPoints.Add(tmpParamPts);
        }

        var sectionData = new ShapeRecord(m, n, vertSpaces, horSpaces, pmPoints);
        Model = sectionData;
    }

    /// <summary>
    /// Sets plane object
    /// </summary>
    public void SetPlane(Entity2 origin, double[] normal, double[] dir)
    {
        // Builds a CIRCLE part from the origin and a frame of normal and dir, the shape
        // GetPointBoxData reads back.
        SetKind(EntityKind.CIRCLE);
        var planeData = new CoordinateRecord(normal, dir);
        var circle = new ValueTracker(origin, planeData);
        Model = circle;
    }

    /// <summary>
    /// Sets sphere object
    /// </summary>
    public bool SetSphereData(double[] center, double r, double[] normal, double[] dir)
    {
        // These Set methods return true in every case; each frame is built from the center or
        // insertion point with normal and dir.
        SetKind(EntityKind.SPHERE);
        var sphere = new ScaledFrame(new CoordinateFrame(center, normal, dir), r);
        Model = sphere;
        return true;
    }

    /// <summary>
    /// Sets spiral object
    /// </summary>
    public bool SetSpiralData(double[] center, double coilpitch, double r, double[] normal, double[] dir)
    {
        SetKind(EntityKind.TORUS);
        var spiral = new CoordinateRecord2(new CoordinateFrame(center, normal, dir), coilpitch, r);
        Model = spiral;
        return true;
    }

    /// <summary>
    /// Sets spring object
    /// </summary>
    public bool SetSpringData(double[] center, double springHeight, double coilpith, double[] normal, double[] dir, bool direction)
    {
        SetKind(EntityKind.STAR);
        var spring = new ReferenceRecord(new CoordinateFrame(center, normal, dir), springHeight, coilpith, direction);
        Model = spring;
        return true;
    }

    /// <summary>
    /// Sets cone object
    /// </summary>
    public bool SetConeData(double[] insertionPt, double[] normal, double[] dir, double diameter, double height)
    {
        SetKind(EntityKind.CONE);
        var cil = new ValueRecord(new CoordinateFrame(insertionPt, normal, dir), diameter, height);
        Model = cil;
        return true;
    }

    /// <summary>
    /// Sets cylinder object
    /// </summary>
    public bool SetCylinderData(double[] center, double[] normal, double[] dir, double r)
    {
        SetKind(EntityKind.CYLINDER);
        var pt = new ReferenceEntry2(new CoordinateFrame(center, normal, dir), r);
        Model = pt;
        return true;
    }

    /// <summary>
    /// Gets cylinder data
    /// </summary>
    /// <param name="center"></param>
    /// <param name="r"></param>
    /// <param name="normal"></param>
    /// <param name="dir"></param>
    /// <returns></returns>
    public bool GetCylinderData(ref double[] center, ref double r, ref double[] normal, ref double[] dir)
    {
        if (GetKind() != EntityKind.CYLINDER)
            return false;
        // Cylinder and cone take normal from secondaryAxis and dir from primaryAxis, while sphere,
        // spiral and spring take them the other way round.
        var cil = Model as ReferenceEntry2;
        var @out = cil.Target.origin;
        // center is only replaced when the frame has an origin; r and both axes are set either
        // way.
        if (@out != null)
            center = @out.jos();
        r = cil.Ratio;
        var normalAnx = cil.Target.secondaryAxis;
        var dirAnx = cil.Target.primaryAxis;
        dir = dirAnx.lox;
        normal = normalAnx.lox;
        return true;
    }

    /// <summary>
    /// Get cone data
    /// </summary>
    /// <param name="center"></param>
    /// <param name="r"></param>
    /// <param name="normal"></param>
    /// <param name="dir"></param>
    /// <param name="h"></param>
    /// <returns></returns>
    public bool GetConeData(ref double[] center, ref double r, ref double[] normal, ref double[] dir, ref double h)
    {
        if (GetKind() != EntityKind.CONE)
            return false;
        var cil = Model as ValueRecord;
        var @out = cil.valueSource.origin;
        if (@out != null)
            center = @out.jos();
        // r receives valueA and h receives valueB; SetConeData passes diameter and then height to
        // the ValueRecord constructor.
        r = cil.valueA;
        var normalAnx = cil.valueSource.secondaryAxis;
        var dirAnx = cil.valueSource.primaryAxis;
        h = cil.valueB;
        dir = dirAnx.lox;
        normal = normalAnx.lox;

        return true;
    }

    /// <summary>
    /// Only for SPHERE; r is the record's scale, and normal comes from primaryAxis and dir from
    /// secondaryAxis.
    /// </summary>
    public bool GetSphereSurfaceData(ref double[] center, ref double r, ref double[] normal, ref double[] dir)
    {
        if (GetKind() != EntityKind.SPHERE)
            return false;
        var sph = Model as ScaledFrame;
        var @out = sph.parameters.origin;
        if (@out != null)
            center = @out.jos();
        r = sph.scale;
        var normalAnx = sph.parameters.primaryAxis;
        var dirAnx = sph.parameters.secondaryAxis;
        dir = dirAnx.lox;
        normal = normalAnx.lox;

        return true;
    }

    /// <summary>
    /// Only for TORUS; coilpitch comes from X and r from Y, the order in which SetSpiralData passes
    /// them to CoordinateRecord2.
    /// </summary>
    public bool GetSpiralData(ref double[] center, ref double coilpitch, ref double r, ref double[] normal, ref double[] dir)
    {
        if (GetKind() != EntityKind.TORUS)
            return false;
        var spiral = Model as CoordinateRecord2;
        var @out = spiral.Shape.origin;
        if (@out != null)
            center = @out.jos();
        coilpitch = spiral.X;
        r = spiral.Y;
        var normalAnx = spiral.Shape.primaryAxis;
        var dirAnx = spiral.Shape.secondaryAxis;
        dir = dirAnx.lox;
        normal = normalAnx.lox;
        return true;
    }

    /// <summary>
    /// Get spring data
    /// </summary>
    /// <param name="center"></param>
    /// <param name="springHeight"></param>
    /// <param name="coilpitch"></param>
    /// <param name="normal"></param>
    /// <param name="dir"></param>
    /// <param name="direction"></param>
    /// <returns></returns>
    public bool GetSpringData(ref double[] center, ref double springHeight, ref double coilpitch, ref double[] normal, ref double[] dir, ref bool direction)
    {
        // Only for STAR; springHeight comes from Scale, coilpitch from Offset and direction from
        // IsInverted.
        if (GetKind() != EntityKind.STAR)
            return false;
        var spiral = Model as ReferenceRecord;
        var @out = spiral.LinkedTarget.origin;
        if (@out != null)
            center = @out.jos();
        springHeight = spiral.Scale;
        coilpitch = spiral.Offset;
        direction = spiral.IsInverted;
        var normalAnx = spiral.LinkedTarget.primaryAxis;
        var dirAnx = spiral.LinkedTarget.secondaryAxis;
        dir = dirAnx.lox;
        normal = normalAnx.lox;
        return true;
    }

    /// <summary>
    ///Gets output instances
    /// </summary>
    /// <param name="instPoints"></param>
    /// <returns></returns>
    public int GetOutputInst(ref List<List<Entity2>> instPoints)
    {
        // Returns m_pointBufIndex rather than a count: with three parameters where only parameter
        // 1 allows missing items it returns 1, and with none it returns -1.
        if (sectionResults != null)
        {
            instPoints = sectionResults;
            return m_pointBufIndex;
        }
        // Without section lists, instPoints is left as the caller passed it.
        return 0;
    }

    /// <summary>
    ///Gets text data
    /// </summary>
    /// <param name="text"></param>
    /// <param name="scale"></param>
    /// <returns></returns>
    public bool GetTextData(ref AnalysisModel text, ref double scale)
    {
        if (GetKind() != EntityKind.TEXT)
            return false;
        var textPart = Model as ReferenceScale;
        // The target becomes a new AnalysisModel through the point constructor, which only tags
        // text and grid parts, so the chain below sets the kind for the other types; a nested
        // ReferenceScale keeps TEXT from the constructor.
        text = new AnalysisModel(textPart.target);
        if (textPart.target is NurbsSurfaceSection)
        {
            text.SetKind(EntityKind.MESH);
        }
        else if (textPart.target is ShapeRecord)
        {
            text.SetKind(EntityKind.PLANE);
        }
        else if (textPart.target is ValueRecord)
        {
            text.SetKind(EntityKind.CONE);
        }
        else if (textPart.target is ReferenceEntry2)
        {
            text.SetKind(EntityKind.CYLINDER);
        }
        else if (textPart.target is ReferenceRecord)
        {
            text.SetKind(EntityKind.STAR);
        }
        else if (textPart.target is BoundaryRecord)
        {
            text.SetKind(EntityKind.LINE);
        }
        else if (textPart.target is TableEntry)
        {
            text.SetKind(EntityKind.GRID);
        }
        else if (textPart.target is ScaledFrame)
        {
            text.SetKind(EntityKind.SPHERE);
        }
        else if (textPart.target is TracedValue)
        {
            text.SetKind(EntityKind.POINT);
        }
        else if (textPart.target is ValueTracker)
        {
            text.SetKind(EntityKind.CIRCLE);
        }
        else if (textPart.target is CoordinateRecord2)
        {
            text.SetKind(EntityKind.TORUS);
        }

        scale = textPart.scale;
        return true;
    }

    /// <summary>
    /// Makes this a TEXT part whose ReferenceScale wraps another AnalysisModel with a scale.
    /// </summary>
    public bool SetTextData(AnalysisModel text, double scale)
    {
        SetKind(EntityKind.TEXT);
        var textPart = new ReferenceScale(text, scale);
        Model = textPart;
        return true;
    }

    /// <summary>
    ///Gets extend instances
    /// </summary>
    public int GetOutputExtendInst(ref List<List<ControlPoint>> extendInstPoints)
    {
        // Unlike GetOutputInst, this assigns groupResults even when it is null; the returned 0
        // then keeps the callers' loops from reading the list.
        extendInstPoints = groupResults;
        if (groupResults != null)
            return groupResults.Count;
        return 0;
    }

    /// <summary>
    /// Gets reference for a new part
    /// </summary>
    public AnalysisModel GetPartReference()
    {
        // Returns a fresh default instance that shares nothing with this one.
        return new AnalysisModel();
    }

    /// <summary>
    /// Gets part visisiblity
    /// </summary>
    /// <param name="visibility"></param>
    public void GetPartExtendVisisblity(ref List<List<bool>> visibility)
    {
        // When flags is null the caller's list is left as passed, so WriteEntity's empty list
        // makes it skip its first layout.
        if (flags != null)
            visibility = flags;
    }

    /// <summary>
    /// Set part data
    /// </summary>
    public void SetPartExtendData(List<List<Entity2>> data)
    {
        // Stores the caller's list itself, so later changes to that list show up in GetOutputInst
        // and in the export.
        sectionResults = data;
    }
    /// <summary>
    /// Sets part lines
    /// </summary>
    /// <param name="data"></param>
    public void SetPartExtendLines(List<List<ControlPoint>> data)
    {
        // Stores the caller's list itself; GetOutputExtendInst and WriteEntity read it as the
        // point boundaries.
        groupResults = data;
    }
    #endregion ■ GETTERS & SETTERS

    #region ■ HELPER METHODS
    /// <summary>
    /// Copies data from Symbol
    /// </summary>
    private void CopyData(SignatureNode symbol)
    {
        m_cRef = symbol.lps;
        Model = symbol.ReturnNode;

        sectionResults = new List<List<Entity2>>();
        flags = new List<List<bool>>();
        activeFlags = new List<bool>();

        // The fill flag comes from the symbol's GetIsByRef.
        m_bCurveFilled = symbol.GetIsByRef();

        // Each parameter adds exactly one entry to sectionResults, flags and activeFlags, even an
        // empty one, so index i in those lists stays parameter i.
        for (var i = 0; i < symbol.Parameters.Count; i++)
        {
            var boundaryParts = new List<Entity2>();
            var pointVisibility = new List<bool>();

            var go = symbol.Parameters[i] as OptionalLink;
            activeFlags.Add(go.IsNegated);

            if (go.link is ChamferEntry part)
            {
                // fzs returns the faces and fills the visibility list for this parameter.
                part.fzs(out var faces, ref pointVisibility);
                foreach (var face in faces)
                {
                    // Faces without a parent are dropped while their visibility entries stay. With
                    // 4 faces, one of them without a parent, the boundary has 3 edges but 4 flags,
                    // and WriteBoundary then writes all 3 edges visible.
                    if (face.Parent != null)
                    {
                        var faceData = new Entity2(face);
                        // Edges of a parameter that allows missing items are marked hidden.
                        faceData.IsHidden = go.GetAllowMissing();
                        boundaryParts.Add(faceData);
                    }
                }
            }
            sectionResults.Add(boundaryParts);

            // A later match overwrites an earlier one, so the index of the last such parameter is
            // kept.
            if (go.GetAllowMissing())
                m_pointBufIndex = i;

            flags.Add(pointVisibility);
        }
    }

    /// <summary>
    /// Copies data from BlockInstance
    /// </summary>
    private void CopyData(SampleNode blockInstance)
    {
        m_cRef = blockInstance.lps;
        Model = blockInstance.Link;
        sectionResults = new List<List<Entity2>>();
        valueEntries = new List<ImportedCurve>();
        flags = new List<List<bool>>();
        // The fill flag comes from CheckResolved.
        m_bCurveFilled = blockInstance.CheckResolved();

        for (var i = 0; i < blockInstance.Entries.Count; i++)
        {
            var boundaryParts = new List<Entity2>();
            var boundaryVisibility = new List<bool>();

            var go = blockInstance.Entries[i];
            var items = go.Items;
            // Entries without items add nothing to sectionResults and flags. For entries of 2, 0
            // and 3 items, index 1 holds the third entry. activeFlags is not filled here.
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    // Each item's Target is taken as an ImportedCurve; its parent becomes the
                    // boundary edge, and every edge is marked visible.
                    var curve = item.Target as ImportedCurve;
                    valueEntries.Add(curve);
                    boundaryParts.Add(new Entity2(curve.parent));
                    boundaryVisibility.Add(true);
                }
                sectionResults.Add(boundaryParts);
                flags.Add(boundaryVisibility);
            }
        }
    }

    /// <summary>
    /// Copies data from Entity
    /// </summary>
    private void CopyData(GroupNode2 entity)
    {
        m_ref = entity.lps;
        Model = entity.Fallback;
        sectionResults = new List<List<Entity2>>();
        groupResults = new List<List<ControlPoint>>();
        flags = new List<List<bool>>();
        activeFlags = new List<bool>();
        m_lineActiveFlags = new List<bool>();
        // The fill flag comes from CanExclude.
        m_bCurveFilled = entity.CanExclude();

        for (var i = 0; i < entity.Children.Count; i++)
        {
            var lineParts = new List<ControlPoint>();
            var boundaryParts = new List<Entity2>();
            var pointVisibility = new List<bool>();

            // The explicit cast requires every child to be an OptionalLink, and throws
            // InvalidCastException otherwise.
            var go = (OptionalLink)entity.Children[i];

            // For children [faces A, points B, faces C], sectionResults holds A then C,
            // groupResults holds B, and m_lineActiveFlags[0] holds B's negation flag.
            if (go.link is ParsedIndexList lines)
            {
                lines.GetItems(out var points);
                foreach (var point in points)
                {
                    var param = new ControlPoint(point.jos());
                    lineParts.Add(param);
                }
                // Point-list children go only into groupResults, and other children only into
                // sectionResults, flags and activeFlags, so the two index sequences are separate.
                groupResults.Add(lineParts);
                m_lineActiveFlags.Add(go.IsNegated);
            }
            else
            {
                // A child that is neither a point list nor a ChamferEntry still adds empty
                // entries, keeping the three lists aligned.
                if (go.link is ChamferEntry part)
                {
                    part.fzs(out var faces, ref pointVisibility);
                    foreach (var face in faces)
                    {
                        var faceData = new Entity2(face);
                        boundaryParts.Add(faceData);
                    }
                }
                sectionResults.Add(boundaryParts);
                flags.Add(pointVisibility);
                activeFlags.Add(go.IsNegated);
            }
        }
    }

    /// <summary>
    /// Uses m_lineActiveFlags when CopyData(GroupNode2) built it; otherwise it reads index i of
    /// activeFlags, and a null activeFlags counts as active.
    /// </summary>
    private bool IsLineActive(int index)
    {
        if (m_lineActiveFlags != null)
            return m_lineActiveFlags[index];
        return activeFlags == null || activeFlags[index];
    }

    #endregion ■ HELPER METHODS

    #region ■ EXPORT

    /// <summary>
    /// Writes the record linking a color to an item
    /// </summary>
    private int WriteColorReference(int colorId, int itemId)
    {
        // Without an output writer nothing is written and 0 is returned, not -1.
        var writer = ModelExporter.GetOutput();
        if (writer == null)
            return 0;

        var record = string.Empty;
        // The record id is taken when the record is begun; the color id and the item id are then
        // formatted into it.
        var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966205755), ref record);
        record += string.Format(StringResolver.Lookup(966205697), colorId, itemId);
        record += ValueTextHelper.DefaultText;
        writer.WriteLine(record);
        return recordId;
    }

    /// <summary>
    /// Writes the entity with its boundaries
    /// </summary>
    internal void WriteEntity(ref int id)
    {
        // Picks one of three layouts: with visibility lists it writes edge and point boundaries
        // plus color; else with point boundaries it writes only those; else it writes edge
        // boundaries with every edge visible.
        var boundaryIds = new List<int>();
        var boundaries = new List<List<Entity2>>();
        var lines = new List<List<ControlPoint>>();
        var visibility = new List<List<bool>>();
        var isFirst = false;

        // With flags null the list stays empty, which rules out the first layout.
        GetPartExtendVisisblity(ref visibility);
        if (visibility.Count > 0)
        {
            // visibility[i] and activeFlags[i] are read for each edge boundary, so both must
            // follow sectionResults index by index.
            GetOutputInst(ref boundaries);
            for (var i = 0; i < boundaries.Count; i++)
            {
                isFirst = i == 0;
                var boundaryId = 0;
                WriteBoundary(boundaries[i], isFirst, ref boundaryId, visibility[i], activeFlags[i]);
                boundaryIds.Add(boundaryId);
            }

            // Point boundaries come after the edge boundaries and count as first only when no edge
            // boundary was written.
            var pointBoundaryCount = GetOutputExtendInst(ref lines);
            for (var i = 0; i < pointBoundaryCount; i++)
            {
                var boundaryId = 0;
                WriteBoundary(lines[i], boundaryIds.Count == 0, ref boundaryId, IsLineActive(i));
                boundaryIds.Add(boundaryId);
            }

            // Geometry goes after the boundaries and before the face record, which lists the ids
            // of both.
            var geometryId = WriteGeometry();
            var filled = GetFilled() ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);

            var record = string.Empty;
            // The face record's id is returned through id and used as the item of the color
            // reference.
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966215102), ref record);
            var idList = string.Empty;
            ValueTextHelper.AppendPrefixedIntList(boundaryIds, ref idList);
            record += idList;
            record += string.Format(StringResolver.Lookup(966215046), geometryId, filled);

            var writer = ModelExporter.GetOutput();
            writer.WriteLine(record);

            // Stays -1 when no color is written, and the style record below is then skipped.
            var colorRecordId = -1;
            if (lqb[0] != -1)
            {
                // The color from lqb is written first, and its id is then linked to this face by
                // the reference record.
                var colorId = ReportWriter3.WriteColorReport(lqb);
                colorRecordId = WriteColorReference(colorId, id);
            }

            if (colorRecordId != -1)
            {
                var styleRecord = string.Empty;
                ModelExporter.BeginRecord(StringResolver.Lookup(966213043), ref styleRecord);
                // The style record points at the color reference record.
                styleRecord += string.Format(StringResolver.Lookup(966215016), colorRecordId);
                styleRecord += ValueTextHelper.DefaultText;
                writer.WriteLine(styleRecord);
            }
            return;
        }

        // Second layout: no visibility lists but point boundaries exist, as for a GroupNode2 whose
        // children are all point lists, since its flags list is then empty.
        var lineCount = GetOutputExtendInst(ref lines);
        if (lineCount > 0)
        {
            for (var i = 0; i < lineCount; i++)
            {
                var boundaryId = 0;
                // activeFlags is null for instances made by the default constructor, and such
                // boundaries count as active; an entity's point boundaries use their own flags.
                var active = IsLineActive(i);
                // isFirst is still false here, so each point boundary in this layout gets the
                // non-first bound key.
                WriteBoundary(lines[i], isFirst, ref boundaryId, active);
                boundaryIds.Add(boundaryId);
            }

            var geometryId = WriteGeometry();
            var filled = GetFilled() ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);

            var record = string.Empty;
            // This layout uses its own record key and writes no color records.
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966215037), ref record);
            var idList = string.Empty;
            ValueTextHelper.AppendPrefixedIntList(boundaryIds, ref idList);
            record += idList;
            record += string.Format(StringResolver.Lookup(966215046), geometryId, filled);
            ModelExporter.GetOutput().WriteLine(record);
            return;
        }

        // Third layout: edge boundaries with every edge visible and active, as for a default
        // instance given lists through SetPartExtendData; no color records are written.
        GetOutputInst(ref boundaries);
        for (var i = 0; i < boundaries.Count; i++)
        {
            isFirst = i == 0;
            var boundaryId = 0;
            WriteBoundary(boundaries[i], isFirst, ref boundaryId);
            boundaryIds.Add(boundaryId);
        }

        var surfaceId = WriteGeometry();
        var surfaceFilled = GetFilled() ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);

        var faceRecord = string.Empty;
        id = ModelExporter.BeginRecord(StringResolver.Lookup(966215102), ref faceRecord);
        var faceIdList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(boundaryIds, ref faceIdList);
        faceRecord += faceIdList;
        faceRecord += string.Format(StringResolver.Lookup(966215046), surfaceId, surfaceFilled);
        ModelExporter.GetOutput().WriteLine(faceRecord);
    }

    /// <summary>
    /// Writes the entity built from curves
    /// </summary>
    internal void WriteCurveEntity(ref int id)
    {
        var curveListIds = new List<int>();
        var curveListId = 0;
        // valueEntries must be set, and among the constructors only the SampleNode one sets it.
        WriteCurveList(ref curveListId);
        // A single curve list is written, so the id list holds exactly one id.
        curveListIds.Add(curveListId);

        var geometryId = WriteGeometry();
        var filled = GetFilled() ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);

        var record = string.Empty;
        id = ModelExporter.BeginRecord(StringResolver.Lookup(966214980), ref record);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(curveListIds, ref idList);
        // One format call combines the geometry id, the curve-list ids and the fill text.
        record += string.Format(StringResolver.Lookup(966217520), geometryId, idList, filled);
        ModelExporter.GetOutput().WriteLine(record);
    }

    /// <summary>
    /// Writes the curves and the list that holds them
    /// </summary>
    private int WriteCurveList(ref int id)
    {
        var writer = ModelExporter.GetOutput();
        var curveIds = new List<int>();

        foreach (var curve in valueEntries)
        {
            // Each curve is saved first; its saved id goes into a wrapper record, and the
            // wrapper's id is what the list collects.
            var savedId = curve.Save();
            var record = string.Empty;
            var recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966214948), ref record);
            record += string.Format(StringResolver.Lookup(966217428), savedId);
            writer.WriteLine(record);
            curveIds.Add(recordId);
        }

        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(curveIds, ref idList);
        var listRecord = string.Empty;
        // The list record comes after all wrappers; with no curves its id list is empty.
        id = ModelExporter.BeginRecord(StringResolver.Lookup(966214918), ref listRecord);
        listRecord = listRecord + idList + StringResolver.Lookup(966214885);
        writer.WriteLine(listRecord);
        // Returns the same id that was stored through the ref parameter.
        return id;
    }

    /// <summary>
    /// Writes the entity from its faces, mapping point indices to record ids
    /// </summary>
    internal void WriteEntity(ref int id, Hashtable pointIndices)
    {
        // Unlike the other WriteEntity overload, geometry is written before the boundaries here.
        var geometryId = WriteGeometry();
        var boundaryIds = new List<int>();
        var boundaryId = 0;

        for (var i = 0; i < memberGroups.Count; i++)
        {
            var face = memberGroups[i];
            var indices = new List<int>();
            // Every index in face.fzq must be a key of pointIndices, because unboxing a missing
            // entry throws NullReferenceException; for fzq {0, 1, 2} and a map {0:15, 1:16, 2:17}
            // the boundary lists ids 15, 16 and 17.
            foreach (int index in face.fzq)
                indices.Add((int)pointIndices[index]);

            // This overload takes active before isFirst, and only the first face gets the
            // first-bound key.
            WriteBoundary(indices, activeFlags[i], i == 0, ref boundaryId);
            boundaryIds.Add(boundaryId);
        }

        var filled = GetFilled() ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);

        var record = string.Empty;
        id = ModelExporter.BeginRecord(StringResolver.Lookup(966215102), ref record);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(boundaryIds, ref idList);
        record += idList;
        record += string.Format(StringResolver.Lookup(966215046), geometryId, filled);
        ModelExporter.GetOutput().WriteLine(record);

        // The color reference is written here, but no style record as in the other overload.
        if (lqb[0] != -1)
        {
            var colorId = ReportWriter3.WriteColorReport(lqb);
            WriteColorReference(colorId, id);
        }
    }

    /// <summary>
    /// Writes the underlying geometry according to the kind
    /// </summary>
    private int WriteGeometry()
    {
        var recordId = 0;
        // Each case casts Model to the type of its kind; ARRAY and any kind without a case return
        // 0.
        switch (GetKind())
        {
            case EntityKind.MESH:
                recordId = (Model as NurbsSurfaceSection).Write();
                break;
            case EntityKind.PLANE:
                // PLANE returns 0 when Model is not a ShapeRecord.
                if (Model is ShapeRecord section)
                    recordId = section.WriteRecord();
                break;
            case EntityKind.LINE:
                recordId = (Model as BoundaryRecord).kfe();
                break;
            case EntityKind.CYLINDER:
                recordId = (Model as ReferenceEntry2).WriteSummary();
                break;
            case EntityKind.CIRCLE:
                recordId = (Model as ValueTracker).Read();
                break;
            case EntityKind.GRID:
                recordId = (Model as TableEntry).WriteRecord();
                break;
            case EntityKind.POINT:
                recordId = (Model as TracedValue).ReportValue();
                break;
            case EntityKind.TORUS:
                recordId = (Model as CoordinateRecord2).Report();
                break;
            case EntityKind.STAR:
                recordId = (Model as ReferenceRecord).PrintEntry();
                break;
            case EntityKind.SPHERE:
                recordId = (Model as ScaledFrame).WriteSummary();
                break;
            case EntityKind.CONE:
                recordId = (Model as ValueRecord).WriteRecord();
                break;
            case EntityKind.TEXT:
                recordId = (Model as ReferenceScale).LogToConsole();
                break;
        }
        return recordId;
    }

    /// <summary>
    /// Writes a boundary made of edges with their visibility
    /// </summary>
    private void WriteBoundary(List<Entity2> edges, bool isFirst, ref int id, List<bool> visibility, bool active)
    {
        var edgeIds = new List<int>();
        // Per-edge visibility applies only when the counts match: 3 edges with 2 flags are all
        // written visible.
        var useVisibility = edges.Count == visibility.Count;
        for (var i = 0; i < edges.Count; i++)
        {
            var edgeId = 0;
            // Edges are written before the loop, because the loop record lists their ids.
            WriteEdge(edges[i], ref edgeId, useVisibility ? visibility[i] : true);
            edgeIds.Add(edgeId);
        }

        var loopRecord = string.Empty;
        // The edge loop key is shared with the record-id overload; the point overloads use another
        // key.
        var loopId = ModelExporter.BeginRecord(StringResolver.Lookup(966214898), ref loopRecord);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(edgeIds, ref idList);
        loopRecord += idList;
        loopRecord += ValueTextHelper.DefaultText;
        var writer = ModelExporter.GetOutput();
        writer.WriteLine(loopRecord);

        var boundRecord = string.Empty;
        var orientation = active ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);
        // The bound record key depends on isFirst, and the record refers to the loop id with
        // active as its orientation text.
        if (isFirst)
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214854), ref boundRecord);
        else
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214817), ref boundRecord);
        boundRecord += string.Format(StringResolver.Lookup(966217541), loopId, orientation);
        writer.WriteLine(boundRecord);
    }

    /// <summary>
    /// Writes a boundary made of points
    /// </summary>
    private void WriteBoundary(List<ControlPoint> points, bool isFirst, ref int id, bool active)
    {
        var pointIds = new List<int>();
        foreach (var point in points)
            pointIds.Add(ControlPoint.jou(point.jos()));

        var loopRecord = string.Empty;
        // Point boundaries use their own loop key, distinct from the edge loop key.
        var loopId = ModelExporter.BeginRecord(StringResolver.Lookup(966214838), ref loopRecord);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(pointIds, ref idList);
        loopRecord += idList;
        loopRecord += ValueTextHelper.DefaultText;
        var writer = ModelExporter.GetOutput();
        writer.WriteLine(loopRecord);

        var boundRecord = string.Empty;
        var orientation = active ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);
        if (isFirst)
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214854), ref boundRecord);
        else
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214817), ref boundRecord);
        boundRecord += string.Format(StringResolver.Lookup(966217541), loopId, orientation);
        writer.WriteLine(boundRecord);
    }

    /// <summary>
    /// Writes a boundary made of points, always active
    /// </summary>
    private void WriteBoundary(List<ControlPoint> points, bool isFirst, ref int id)
    {
        // Same as the point overload above, except that the orientation is always the true text.
        var pointIds = new List<int>();
        foreach (var point in points)
            pointIds.Add(ControlPoint.jou(point.jos()));

        var loopRecord = string.Empty;
        var loopId = ModelExporter.BeginRecord(StringResolver.Lookup(966214838), ref loopRecord);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(pointIds, ref idList);
        loopRecord += idList;
        loopRecord += ValueTextHelper.DefaultText;
        var writer = ModelExporter.GetOutput();
        writer.WriteLine(loopRecord);

        var boundRecord = string.Empty;
        var orientation = StringResolver.Lookup(966188656);
        if (isFirst)
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214854), ref boundRecord);
        else
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214817), ref boundRecord);
        boundRecord += string.Format(StringResolver.Lookup(966217541), loopId, orientation);
        writer.WriteLine(boundRecord);
    }

    /// <summary>
    /// Writes a boundary from already written record ids
    /// </summary>
    private void WriteBoundary(List<int> recordIds, bool active, bool isFirst, ref int id)
    {
        // The ids were written earlier, so only the loop and bound records are written here.
        var loopRecord = string.Empty;
        var loopId = ModelExporter.BeginRecord(StringResolver.Lookup(966214898), ref loopRecord);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(recordIds, ref idList);
        loopRecord += idList;
        loopRecord += ValueTextHelper.DefaultText;
        var writer = ModelExporter.GetOutput();
        writer.WriteLine(loopRecord);

        var boundRecord = string.Empty;
        if (isFirst)
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214854), ref boundRecord);
        else
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214817), ref boundRecord);
        // Computing the orientation after the record is begun gives the same text as in the other
        // overloads.
        var orientation = active ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);
        boundRecord += string.Format(StringResolver.Lookup(966217541), loopId, orientation);
        writer.WriteLine(boundRecord);
    }

    /// <summary>
    /// Writes a boundary made of edges, all visible
    /// </summary>
    private void WriteBoundary(List<Entity2> edges, bool isFirst, ref int id)
    {
        // Each edge goes through the two-argument WriteEdge, so every edge is visible.
        var edgeIds = new List<int>();
        foreach (var edge in edges)
        {
            var edgeId = 0;
            WriteEdge(edge, ref edgeId);
            edgeIds.Add(edgeId);
        }

        var loopRecord = string.Empty;
        var loopId = ModelExporter.BeginRecord(StringResolver.Lookup(966214898), ref loopRecord);
        var idList = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(edgeIds, ref idList);
        loopRecord += idList;
        loopRecord += ValueTextHelper.DefaultText;
        var writer = ModelExporter.GetOutput();
        writer.WriteLine(loopRecord);

        var boundRecord = string.Empty;
        if (isFirst)
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214854), ref boundRecord);
        else
            id = ModelExporter.BeginRecord(StringResolver.Lookup(966214817), ref boundRecord);
        // The orientation is fixed to the true text, so every boundary here is active.
        boundRecord += string.Format(StringResolver.Lookup(966217541), loopId, StringResolver.Lookup(966188656));
        writer.WriteLine(boundRecord);
    }

    /// <summary>
    /// Writes an edge with its visibility
    /// </summary>
    private void WriteEdge(Entity2 edge, ref int id, bool visible)
    {
        // The curve record is written first with the edge's closed flag, and the edge record
        // refers to it; visible picks the orientation text.
        var curveId = edge.PrintStatus(edge.IsClosed);
        var orientation = visible ? StringResolver.Lookup(966188656) : StringResolver.Lookup(966188646);

        var record = string.Empty;
        id = ModelExporter.BeginRecord(StringResolver.Lookup(966214810), ref record);
        record += string.Format(StringResolver.Lookup(966217541), curveId, orientation);
        ModelExporter.GetOutput().WriteLine(record);
    }

    /// <summary>
    /// Writes a visible edge
    /// </summary>
    private void WriteEdge(Entity2 edge, ref int id)
    {
        // Uses PrintSummary instead of PrintStatus and always the true orientation text.
        var curveId = edge.PrintSummary();
        var orientation = StringResolver.Lookup(966188656);

        var record = string.Empty;
        id = ModelExporter.BeginRecord(StringResolver.Lookup(966214810), ref record);
        record += string.Format(StringResolver.Lookup(966217541), curveId, orientation);
        ModelExporter.GetOutput().WriteLine(record);
    }

    #endregion ■ EXPORT
}
