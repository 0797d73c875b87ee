/*
 * Converts Eyeshot model entities into Teigha DWG database objects for export. WriteEntity drops
 * entities whose layer is not in the model, then dispatches on the runtime type to one writer per
 * kind. A typical writer creates an OdDb object, fills its geometry, appends it to data.Db and
 * copies the shared properties with EntityConversions.WriteEntityAttributes. Many writers first
 * build the geometry in a local XY frame, at the origin or rotated onto Plane.XY, and then move it
 * with transformBy using the entity's own matrix. Breps and surfaces become either meshes or, when
 * data.ExportAsAcisSolid is set, ACIS bodies made by an OdBrepBuilder from converted edges, faces,
 * loops and 2D trimming curves. Hatch loop building, external-reference block writing and the
 * temporary renaming of blocks, layers, text styles and line types share the helpers near the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Teigha.Core;
using Teigha.TD;
using Point = devDept.Eyeshot.Entities.Point;
using Region = devDept.Eyeshot.Entities.Region;
using Triangle = devDept.Eyeshot.Entities.Triangle;
using Attribute = devDept.Eyeshot.Entities.Attribute;
using Xline = devDept.Eyeshot.Translators.Xline;
using HatchRegion = devDept.Eyeshot.Translators.HatchRegion;
using DbWriteContext = devDept.Eyeshot.Translators.WriteDatabase.WriteContext;

internal sealed partial class EntityExporter
{
    #region Cad Utility Methods

    #region From Geometry to Cad

    /// <summary>
    /// Entry point for one entity. CompositeCurve and FemMesh writers can call back into it, so
    /// nested curves and converted meshes pass the same layer check and dispatch again.
    /// </summary>
    internal static void WriteEntity(Entity e, DbWriteContext data, BackgroundWorker worker, DoWorkEventArgs e1)
    {
        // An entity whose LayerName is not in data.Model.Layers is skipped before any type test,
        // so nothing at all is written for it.
        if (!data.Model.Layers.Contains(e.LayerName))
        {
            return;
        }

        // The tests run top to bottom and the first match returns. Where one entity type derives
        // from another, the more derived test has to stay above the base one, or the base writer
        // would take the entity.
        if (e is Xline)
        {
            WriteXline((Xline)e, data);
            return;
        }
        if (e is Point)
        {
            WritePoint((Point) e, data);
            return;
        }
        if (e is Line)
        {
            WriteLine((Line)e, data);
            return;
        }
        if (e is Arc)
        {
            WriteArc((Arc)e, data);
            return;
        }
        if (e is Circle)
        {
            WriteCircle((Circle)e, data);
            return;
        }
        if (e is EllipticalArc)
        {
            WriteEllipticalArc((EllipticalArc)e, data);
            return;
        }
        if (e is Ellipse)
        {
            WriteEllipse((Ellipse)e, data);
            return;
        }
        if (e is AngularDim)
        {
            WriteAngularDim((AngularDim)e, data);
            return;
        }
         if (e is Attribute)
        {
            WriteAttribute((Attribute)e, data);
            return;
        }

        if (e is Bar)
        {
            WriteBar((Bar)e, data);
            return;
        }

        if (e is View)
        {
            WriteView((View)e, data);
            return;
        }
        if (e is BlockReference)
        {
            WriteBlockReference((BlockReference)e, data);
            return;
        }
        if (e is CompositeCurve)
        {
            WriteCompositeCurve((CompositeCurve)e, data, worker, e1);
            return;
        }
        if (e is DiametricDim)
        {
            WriteDiametricDim((DiametricDim)e, data);
            return;
        }
        if (e is Joint)
        {
            WriteJoint((Joint)e, data);
            return;
        }
        if (e is LinearDim)
        {
            WriteLinearDim((LinearDim)e, data);
            return;
        }
        if (e is OrdinateDim)
        {
            WriteOrdinateDim((OrdinateDim)e, data);
            return;
        }
        if (e is Leader)
        {
            WriteLeader((Leader)e, data);
            return;
        }
        if (e is LinearPath)
        {
            WriteLinearPath((LinearPath)e, data);
            return;
        }
        if (e is MultilineText)
        {
            WriteMultilineText((MultilineText)e, data);
            return;
        }
        if (e is Picture)
        {
            WritePicture((Picture)e, data);
            return;
        }
        if (e is PointCloud)
        {
            WritePointCloud((PointCloud)e, data);
            return;
        }
        if (e is Quad)
        {
            WriteQuad((Quad)e, data);
            return;
        }
        if (e is RadialDim)
        {
            WriteRadialDim((RadialDim)e, data);
            return;
        }
        // HatchRegion is tested before Region, so a hatch region is written as an OdDbHatch and
        // does not reach WriteRegion's triangle output.
        if (e is HatchRegion)
        {
            WriteHatch((HatchRegion)e, data);
            return;
        }
        if (e is Region)
        {
            WriteRegion((Region)e, data);
            return;
        }
        if (e is Text)
        {
            WriteText((Text)e, data);
            return;
        }
        if (e is Table)
        {
            WriteTable((Table)e, data);
            return;
        }
        if (e is Triangle)
        {
            WriteTriangle((Triangle)e, data);
            return;
        }
        // FemMesh is tested before Mesh. Its writer converts it to a plain Mesh and calls back
        // into this method.
        if (e is FemMesh)
        {
            WriteFemMesh((FemMesh)e, data, worker, e1);
            return;
        }
        if (e is Mesh)
        {
            WriteMesh((Mesh)e, data);
            return;
        }
        // A Curve here is written as a NURBS spline. Lines, arcs and ellipses have already been
        // handled by their own tests above.
        if (e is Curve)
        {                
            WriteSpline((Curve) e, data);
            return;
        }
        if (e is Solid)
        {
            WriteSolid((Solid)e, data);
            return;
        }
        if (e is Brep)
        {
            WriteBrep((Brep)e, data);
            return;
        }
        // An entity that matches none of the tests falls through to the end of the method, and
        // nothing is written for it.
        if (e is Surface)
        {
            WriteSurface((Surface) e, data);
            return;
        }
        
    }

    /// <summary>
    /// Writes each portion of the solid as its own mesh entity, so one Solid can produce several
    /// DWG meshes.
    /// </summary>
    public static void WriteSolid(Solid e, DbWriteContext data)
    {
        for (int i = 0; i < e.Portions.Count; i++)
        {
            Solid.Portion portion = e.Portions[i];
            // Each portion takes the solid's layer, color and other attributes, so WriteMesh
            // writes it with the parent's properties.
            portion.CopyAttributes(e);
            // The array PackVertices returns is kept here and assigned back to portion.Vertices
            // once the mesh is written, so the portion ends up holding that array again.
            Point3D[] portionVertices = portion.PackVertices();
            WriteMesh(portion, data);
            portion.Vertices = portionVertices;
        }
    }

    /// <summary>
    /// Writes an OdDbPoint at the point entity's first vertex.
    /// </summary>
    public static void WritePoint(Point e, DbWriteContext data)
    {
        using (OdDbPoint dwgPoint = OdDbPoint.createObject())
        {
            dwgPoint.setPosition(FirstVertexToOdPoint3d(e));

            data.Db.appendOdDbEntity(dwgPoint);
            EntityConversions.WriteEntityAttributes(e, dwgPoint, data);
        }
    }

    /// <summary>
    /// Only Vertices[0] is read. An empty vertex array makes the indexer throw.
    /// </summary>
    internal static OdGePoint3d FirstVertexToOdPoint3d(Point e)
    {
        return new OdGePoint3d(e.Vertices[0].X, e.Vertices[0].Y, e.Vertices[0].Z);
    }

    /// <summary>
    /// X and Y are read through the Point2D view of the point and Z is read directly. All three
    /// coordinates are copied unchanged.
    /// </summary>
    public static OdGePoint3d ToOdPoint3d(Point3D e)
    {
        return new OdGePoint3d(((Point2D)e).X, ((Point2D)e).Y, e.Z);
    }

    public static OdGeVector3d ToOdVector3d(Vector3D e)
    {
        return new OdGeVector3d(((Point2D) e).X, ((Point2D) e).Y, e.Z);
    }

    /// <summary>
    /// The plane is rebuilt from the origin and its X and Y axes. The OdGePlane normal therefore
    /// follows from those two axes.
    /// </summary>
    public static OdGePlane ToOdPlane(Plane e)
    {
        return new OdGePlane(ToOdPoint3d(e.Origin), ToOdVector3d(e.AxisX), ToOdVector3d(e.AxisY));
    }
    public static void WriteLine(Line e, DbWriteContext data)
    {
        using (OdDbLine dwgLine = OdDbLine.createObject())
        {
            dwgLine.setStartPoint(ToOdPoint3d(e.StartPoint));
            dwgLine.setEndPoint(ToOdPoint3d(e.EndPoint));

            data.Db.appendOdDbEntity(dwgLine);
            EntityConversions.WriteEntityAttributes(e, dwgLine, data);
        }
    }
    /// <summary>
    /// Writes an infinite construction line from the first vertex along Direction. The direction
    /// components are passed to setUnitDir as they are.
    /// </summary>
    public static void WriteXline(Xline e, DbWriteContext data)
    {
        using (OdDbXline dwgLine = OdDbXline.createObject())
        {
            dwgLine.setBasePoint(ToOdPoint3d(e.Vertices[0]));
            dwgLine.setUnitDir(new OdGeVector3d(e.Direction.X,e.Direction.Y,e.Direction.Z));

            data.Db.appendOdDbEntity(dwgLine);
            EntityConversions.WriteEntityAttributes(e, dwgLine, data);
        }
    }

    /// <summary>
    /// Arcs spanning more than 359.999999 degrees are written as full circles, with the arc's
    /// plane, center, radius and attributes.
    /// </summary>
    public static void WriteArc(Arc e, DbWriteContext data)
    {
        if (Utility.RadToDeg(e.Domain.Length) > 359.999999)
        {
            // The substitute Circle takes Plane, Center and Radius from the arc. CopyAttributes
            // then carries the layer and the other properties over before the circle is written.
            Circle circle = new Circle(e.Plane, e.Center, e.Radius);
            circle.CopyAttributes(e);
            WriteCircle(circle, data);
            return;
        }

        // The arc is built at the origin in its own local frame, with start and end angles taken
        // from Domain t0 and t1. transformBy then places it in the model using the arc's matrix.
        using (OdDbArc dwgArc = OdDbArc.createObject())
        {
            dwgArc.setCenter(OdGePoint3d.kOrigin);
            dwgArc.setRadius(e.Radius);
            dwgArc.setStartAngle(e.Domain.t0);
            dwgArc.setEndAngle(e.Domain.t1);

            dwgArc.transformBy(EntityConversions.ToOdGeMatrix3d(e));
            data.Db.appendOdDbEntity(dwgArc);
            EntityConversions.WriteEntityAttributes(e, dwgArc, data);
        }
    }

    /// <summary>
    /// Built as a unit-normal circle at the origin with the right radius. The entity's matrix then
    /// moves and orients it, so the center and the normal come from that transform.
    /// </summary>
    public static void WriteCircle(Circle e, DbWriteContext data)
    {
        using (OdDbCircle dwgCircle = OdDbCircle.createObject())
        {
            dwgCircle.setCenter(OdGePoint3d.kOrigin);
            dwgCircle.setNormal(OdGeVector3d.kZAxis);
            dwgCircle.setRadius(e.Radius);
            dwgCircle.transformBy(EntityConversions.ToOdGeMatrix3d(e));

            data.Db.appendOdDbEntity(dwgCircle);
            EntityConversions.WriteEntityAttributes(e, dwgCircle, data);
        }
    }

    /// <summary>
    /// The DWG ellipse needs a start angle in [0, 2π] and a span of no more than 2π. For example, a
    /// start of -0.5 and an end of 1.0 become 5.783 and 7.283, which keeps the span at 1.5.
    /// </summary>
    /// <summary>
    /// The polar angles, from the X axis of the ellipse, of the points at parameters t0 and t1 of
    /// an ellipse of radii rx, ry: the end follows the start by as much as the arc turns, a whole
    /// turn for a full ellipse.
    /// </summary>
    private static void GetIntervalOfAngles(double rx, double ry, double t0, double t1, out double startAngle, out double endAngle)
    {
        // The angle is measured to the point (rx·cos t, ry·sin t). For rx=2, ry=1 and t0=π/2 this
        // is atan2(1, 0)=π/2, and for t0=0 it is atan2(0, 2)=0.
        startAngle = Math.Atan2(ry * Math.Sin(t0), rx * Math.Cos(t0));
        // A parameter span of 2π, less 1e-12, counts as a whole ellipse. The end is then set
        // exactly one turn after the start, so no rounding can shrink the arc.
        if (t1 - t0 >= 2 * Math.PI - 1e-12)
        {
            endAngle = startAngle + 2 * Math.PI;
            return;
        }
        endAngle = Math.Atan2(ry * Math.Sin(t1), rx * Math.Cos(t1));
        // Atan2 returns values in (−π, π], so the end may come out below the start. For rx=ry=1,
        // t0=3 and t1=4, start is 3 and end is 4−2π≈−2.283, and one added turn gives 4.
        while (endAngle <= startAngle)
            endAngle += 2 * Math.PI;
    }

    /// <summary>
    /// Writes an elliptical arc as an OdDbEllipse. GetEllipseAxes chooses the major axis, and
    /// GetIntervalOfAngles turns the parameter domain into the polar start and end angles the DWG
    /// ellipse takes.
    /// </summary>
    public static void WriteEllipticalArc(EllipticalArc e, DbWriteContext data)
    {
        OdGeVector3d major; double ratio; double shift;
        GetEllipseAxes(e, out major, out ratio, out shift);

        double startAngle;
        double endAngle;
        // When the major axis lies along Y, shift is −π/2. The parameters are moved by it, so the
        // angles are counted from the DWG major axis and not from the Eyeshot X radius.
        GetIntervalOfAngles(e.RadiusX, e.RadiusY, e.Domain.t0 + shift, e.Domain.t1 + shift,
            out startAngle, out endAngle);

        // Both angles move together, so the span found above is kept while the start goes into
        // range.
        if (startAngle < 0)
        {
            startAngle += 2 * Math.PI;
            endAngle += 2 * Math.PI;
        }

        if (startAngle > 2 * Math.PI)
        {
            startAngle -= 2 * Math.PI;
            endAngle -= 2 * Math.PI;
        }

        // After the shifts the span is capped at one full turn, the most a DWG ellipse accepts.
        if (endAngle - startAngle > 2 * Math.PI)
        {
            endAngle = startAngle + 2 * Math.PI;
        }

        OdDbEllipse dwgEllipse = OdDbEllipse.createObject();
        try
        {
            dwgEllipse.set(OdGePoint3d.kOrigin, OdGeVector3d.kZAxis, major, ratio, startAngle, endAngle);
            // The ellipse is built at the origin with a Z normal and is appended before
            // transformBy. The entity's matrix then gives it its real position and orientation.
            data.Db.appendOdDbEntity(dwgEllipse);
            dwgEllipse.transformBy(EntityConversions.ToOdGeMatrix3d(e));
            EntityConversions.WriteEntityAttributes(e, dwgEllipse, data);
        }
        finally
        {
            if (dwgEllipse != null) 
                dwgEllipse.Dispose();
        }
    }
    /// <summary>
    /// Writes a closed ellipse from 0 to 2π. The shift from GetEllipseAxes is not needed here,
    /// because a full turn has no start angle to correct.
    /// </summary>
    public static void WriteEllipse(Ellipse e, DbWriteContext data)
    {
        OdGeVector3d major; double ratio; double shift;
        GetEllipseAxes(e, out major, out ratio, out shift);

        using (OdDbEllipse dwgEllipse = OdDbEllipse.createObject())
        {
            dwgEllipse.set(OdGePoint3d.kOrigin, OdGeVector3d.kZAxis, major, ratio, 0, 2 * Math.PI);
            data.Db.appendOdDbEntity(dwgEllipse);
            dwgEllipse.transformBy(EntityConversions.ToOdGeMatrix3d(e));

            EntityConversions.WriteEntityAttributes(e, dwgEllipse, data);
        }
    }
    /// <summary>
    /// DWG ellipses need a major-axis vector and a ratio of at most 1. For RadiusX=2 and RadiusY=4
    /// this gives major=(0,4,0), ratio=0.5 and shift=−π/2. For RadiusX=4 and RadiusY=2 it gives
    /// major=(4,0,0), ratio=0.5 and shift=0.
    /// </summary>
    public static void GetEllipseAxes(Ellipse e, out OdGeVector3d major, out double ratio, out double shift)
    {
        shift = 0;
        if (e.RadiusX >= e.RadiusY)
        {
            major = new OdGeVector3d(e.RadiusX, 0, 0);
            ratio = e.RadiusY / e.RadiusX;
        }
        else
        {
            major = new OdGeVector3d(0, e.RadiusY, 0);
            ratio = e.RadiusX / e.RadiusY;
            shift = -Math.PI / 2;
        }
    }

    /// <summary>
    /// Writes an angular dimension as a three-point angular dimension. All its points are given in
    /// the dimension plane's own XY coordinates, with the center at the origin.
    /// </summary>
    public static void WriteAngularDim(AngularDim e, DbWriteContext data)
    {
        using (OdDb3PointAngularDimension dim = OdDb3PointAngularDimension.createObject())
        {
            dim.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dim);
            EntityConversions.WriteEntityAttributes(e, dim, data);

            Point3D extLine1Start;
            Point3D extLine2Start;
            Point3D arcPointDummy;
            Point3D textPoint;
            GetAngularDimPoints(e, out extLine1Start, out extLine2Start, out arcPointDummy, out textPoint);

            // The center is left at the origin, and the points below are written with Z=0.
            // GetAngularDimPoints has already rotated them from the dimension's plane into XY.
            dim.setCenterPoint(new OdGePoint3d());
            dim.setXLine1Point(new OdGePoint3d(extLine1Start.X, extLine1Start.Y,0));
            dim.setXLine2Point(new OdGePoint3d(extLine2Start.X, extLine2Start.Y,0));
            dim.setArcPoint(new OdGePoint3d(arcPointDummy.X, arcPointDummy.Y,0));
            dim.setTextPosition(new OdGePoint3d(textPoint.X, textPoint.Y,0));

            dim.setDimadec((short)e.Precision);
            dim.setDimensionText(e.TextOverride);
            dim.setDimexo(e.ExtLineOffset);
            dim.setDimexe(e.ExtLineExt);
            EntityConversions.WriteLinearDimArrowhead(dim, e.LeftArrowhead, e.RightArrowhead);

            EntityConversions.SetDimStyle(e, dim, data);
        }
    }

    private static void GetAngularDimPoints(AngularDim e, out Point3D extLine1Start, out Point3D extLine2Start, out Point3D arcPoint, out Point3D txtPosition)
    {
        // Vertices are generated on demand. Vertices[4] is used below as the text position, so the
        // dimension must have been regenerated first.
        if (e.Vertices == null)
            e.Regen(new RegenParams(0, null));

        Transformation transform = new Transformation();
        // This rotation maps e.Plane onto Plane.XY. It is applied to each stored point so that
        // only X and Y carry information afterwards.
        transform.Rotation(e.Plane, Plane.XY);

        extLine1Start = transform * e.ExtLine1;
        extLine2Start = transform * e.ExtLine2;

        // The arc point is the midpoint of an XY arc at the origin with the dimension's radius and
        // angles. It places the dimension arc between the two extension lines.
        Arc arc = new Arc(Plane.XY, Point3D.Origin, e.Radius, e.StartAngle, e.EndAngle);
        arcPoint = arc.MidPoint;

        txtPosition = transform * e.Vertices[4];
    }

    /// <summary>
    /// Writes an attribute definition. The tag, value, prompt, flags, width and alignment are set
    /// first, then transformBy places it and the text style is looked up last.
    /// </summary>
    public static void WriteAttribute(Attribute e, DbWriteContext data)
    {
        using (OdDbAttributeDefinition dim = OdDbAttributeDefinition.createObject())
        {
            data.Db.appendOdDbEntity(dim);

            dim.setPosition(OdGePoint3d.kOrigin);

            dim.setTag(e.Tag);
            dim.setTextString(e.Value);
            dim.setPrompt(e.Prompt);
            dim.setHeight(e.Height);
            dim.setInvisible(e.Invisible);
            dim.setConstant(e.Constant);
            dim.setVerifiable(e.Verify);
            dim.setPreset(e.Preset);

            dim.mirrorInX(e.Backward);
            dim.mirrorInY(e.UpsideDown);

            // A width factor of −1 is resolved to the style's width factor, because DWG text needs
            // an actual value here.
            double widthFactor = GetAutoCadWidthFactor(e.WidthFactor, e.StyleName, data.Model.TextStyles);
            dim.setWidthFactor(widthFactor);

            TextHorzMode horzMode; TextVertMode vertMode;
            WriteDatabase.WriteTextAlignment(e.Alignment, out horzMode, out vertMode);
            dim.setHorizontalMode(horzMode);
            dim.setVerticalMode(vertMode);

            dim.transformBy(EntityConversions.ToOdGeMatrix3d(e));
            EntityConversions.WriteEntityAttributes(e, dim, data);

            // An empty or null StyleName uses the "Standard" entry. Any other name must exist in
            // data.TextStyles, or the lookup fails.
            dim.setTextStyle(data.TextStyles[string.IsNullOrEmpty(e.StyleName) ? "Standard" : e.StyleName]);
        }
    }

    /// <summary>
    /// Bars are written as generic triangle objects by WriteDatabase.WriteObject, from their
    /// vertices and triangles.
    /// </summary>
    public static void WriteBar(Bar e, DbWriteContext data)
    {
        WriteDatabase.WriteObject(e, e.Vertices, e.Triangles, data);
    }

    /// <summary>
    /// A view becomes either a block reference, when data.ExportViewCamerasAsBlocks is set, or a
    /// paper-space style viewport configured from its camera, display mode, size and scale.
    /// </summary>
    public static void WriteView(View e, DbWriteContext data)
    {
        if (data.ExportViewCamerasAsBlocks)
        {
            WriteBlockReference(e, data);
        }
        else
        {
            using (OdDbViewport vp = OdDbViewport.createObject())
            {
                vp.setDatabaseDefaults(data.DatabaseDefaults);
                data.Db.appendOdDbEntity(vp);

                // XData on the view is cleared before its attributes are written, so no extended
                // data goes onto the viewport. This changes the view entity itself.
                e.XData = null;
                EntityConversions.WriteEntityAttributes(e, vp, data);

                OdDbDictionary visualStyles = (OdDbDictionary)data.DatabaseDefaults.getVisualStyleDictionaryId().openObject();
                OdDbObjectId vsStyle;
                // Vector views take the 2dWireframe visual style. Raster views choose one by
                // DisplayMode, and HiddenLines and unknown modes also fall back to 2dWireframe.
                if (e is VectorView)
                    vsStyle = visualStyles.getAt("2dWireframe");
                else
                {
                    switch (((RasterView)e).DisplayMode)
                    {
                        case displayType.Wireframe:
                            vsStyle = visualStyles.getAt(StringResolver.GetString(-328813850));
                            break;
                        case displayType.Shaded:
                            vsStyle = visualStyles.getAt(StringResolver.GetString(-328813930));
                            break;
                        case displayType.Rendered:
                            vsStyle = visualStyles.getAt(StringResolver.GetString(-328813938));
                            break;
                        case displayType.Flat:
                            vsStyle = visualStyles.getAt(StringResolver.GetString(-328813890));
                            break;
                        case displayType.HiddenLines:
                            vsStyle = visualStyles.getAt("2dWireframe");
                            break;
                        default:
                            vsStyle = visualStyles.getAt("2dWireframe");
                            break;
                    }
                }
                vp.setVisualStyle(vsStyle);

                Camera cam = null; // DeepCopy the view so that we don't need to revert its state.
                // The camera is cloned so that moving its target to WindowCenter does not change
                // the live view.
                cam = (Camera)e.Camera.Clone();
                if (e.WindowCenter != null)
                {
                    cam.Target = e.WindowCenter;
                }

                if (cam.ProjectionMode == projectionType.Perspective)
                    vp.setPerspectiveOn();
                else
                    vp.setPerspectiveOff();

                Point3D location;
                Vector3D xAxis, yAxis, direction;

                // GetFrame gives the camera's axes and viewing direction. The viewport's UCS, view
                // direction and view center are all derived from them.
                cam.GetFrame(out location, out xAxis, out yAxis, out direction);

                vp.setUcs(OdGePoint3d.kOrigin,
                          new OdGeVector3d(xAxis.X, xAxis.Y, xAxis.Z),
                          new OdGeVector3d(yAxis.X, yAxis.Y, yAxis.Z)
                    );
                vp.setUcsPerViewport(true);
                vp.setViewDirection(new OdGeVector3d(direction.X, direction.Y, direction.Z));

                // The view center is the camera location projected onto the plane through the
                // origin spanned by the camera's X and Y axes, which is the 2D coordinate system
                // set by setUcs above.
                devDept.Geometry.Point2D viewCenterXfy = new Plane(Point3D.Origin, xAxis, yAxis).Project(cam.Location);
                vp.setViewCenter(new OdGePoint2d(viewCenterXfy.X, viewCenterXfy.Y));

                vp.setWidth(e.Width);
                vp.setHeight(e.Height);
                vp.setCenterPoint(new OdGePoint3d(e.X, e.Y, 0));

                // The view scale is multiplied by the factor between the export units and the
                // model units, so the viewport shows the same drawing size in the target units.
                double scaleCorrection = Utility.GetLinearUnitsConversionFactor(data.Units, data.Model.Units);
                vp.setCustomScale(e.Scale * scaleCorrection);
            }
        }
    }

    /// <summary>
    /// Writes an insert of an existing block. The scale goes into setScaleFactors, and only the
    /// rotation and translation part of the reference's transformation goes into transformBy.
    /// </summary>
    public static void WriteBlockReference(BlockReference e, DbWriteContext data)
    {
        Transformation fullTransform = (Transformation)e.Transformation.Clone();
        // This transformation, computed with data.Blocks, is what the attribute references are
        // placed with. fullTransform, a copy of the reference's own matrix, is reduced to a pure
        // rotation below.
        Transformation blockTransform = e.GetFullTransformation(data.Blocks);
        // Get scale factors
        double scaleFactorX = e.GetScaleFactorX();
        double scaleFactorY = e.GetScaleFactorY();
        double scaleFactorZ = e.GetScaleFactorZ();
        // Create and place block ref
        OdDbObjectId blkRecId = WriteDatabase.GetBlockTableRecordId(data.DatabaseDefaults, e.BlockName.Trim());

        using (OdDbBlockReference blockRef = OdDbBlockReference.createObject())
        {
            blockRef.setPosition(OdGePoint3d.kOrigin);
            blockRef.setBlockTableRecord(blkRecId);

            data.Db.appendOdDbEntity(blockRef);

            // Each column of the upper 3×3 block is then divided by its axis scale. A column (2,
            // 0, 0) with scaleFactorX=2 becomes (1, 0, 0), which leaves rotation and translation
            // only.
            blockRef.setScaleFactors(new OdGeScale3d(scaleFactorX, scaleFactorY, scaleFactorZ));

            // Shrink the overall transformation matrix to exclude scaling
            fullTransform[0, 0] = fullTransform[0, 0] / scaleFactorX;
            fullTransform[1, 0] = fullTransform[1, 0] / scaleFactorX;
            fullTransform[2, 0] = fullTransform[2, 0] / scaleFactorX;

            fullTransform[0, 1] = fullTransform[0, 1] / scaleFactorY;
            fullTransform[1, 1] = fullTransform[1, 1] / scaleFactorY;
            fullTransform[2, 1] = fullTransform[2, 1] / scaleFactorY;

            fullTransform[0, 2] = fullTransform[0, 2] / scaleFactorZ;
            fullTransform[1, 2] = fullTransform[1, 2] / scaleFactorZ;
            fullTransform[2, 2] = fullTransform[2, 2] / scaleFactorZ;
        
            // Since m_Matrix contains rotation, scale and transl, we can extract it into all
            // those components, but we need only rotation, so create one
            Plane blkXform = Plane.XY;
            // Transforming Plane.XY by the unscaled matrix and converting that plane gives the
            // rigid matrix used for transformBy.
            blkXform.TransformBy(fullTransform);
            OdGeMatrix3d rotationMatrix = EntityConversions.ToOdGeMatrix3d(blkXform);
            // A matrix that is not scaled-orthogonal, for example one with shear left over after
            // removing the axis scales, cannot be applied as a block insertion, and an
            // EyeshotException is thrown.
            if (!rotationMatrix.isScaledOrtho())
                throw new EyeshotException("insertWithMatrix() block insertion failed because transformation matrix based\non insertion point, rotation, and scale is not orthogonal");

            // Attribute references are written after this transform, so they are placed with their
            // own matrices and do not move with the block reference's transform.
            blockRef.transformBy(rotationMatrix);

            WriteBlockReferenceAttributes(e, data, blockRef,blockTransform,scaleFactorX,scaleFactorY,scaleFactorZ);
            EntityConversions.WriteEntityAttributes(e, blockRef, data);

            Block block = data.Blocks[e.BlockName];
            // For BlockEx blocks with any export mode other than NoExport, the reference is
            // pointed at the block table record kept in data.BlocksAcDb, replacing the record
            // found by name above.
            if (block is BlockEx && ((BlockEx)block).ExportMode != WriteAutodesk.blockExportType.NoExport)
                blockRef.setBlockTableRecord(data.BlocksAcDb[e.BlockName].BlockTableRecordId);
        }
    }

    /// <summary>
    /// Adds one OdDbAttribute per attribute reference to the block reference. Each one is placed by
    /// the parent transformation combined with the attribute's own plane, with the block scale
    /// folded into height and width factor.
    /// </summary>
    private static void WriteBlockReferenceAttributes(BlockReference e, DbWriteContext data, OdDbBlockReference blkRef, Transformation parentTransform, double scaleFactorX, double scaleFactorY, double scaleFactorZ)
    {
        if (e.Attributes.Count > 0)
        {
            foreach (KeyValuePair<string, AttributeReference> pair in e.Attributes)
            {
                AttributeReference attRef = pair.Value;
                using (OdDbAttribute dim = OdDbAttribute.createObject())
                {
                    dim.setDatabaseDefaults(data.DatabaseDefaults);
                    blkRef.appendAttribute(dim);

                    string tag = pair.Key;
                    // Tags that carry a "__*" suffix are cut at its first occurrence. For example
                    // "NAME__*2" is written as "NAME".
                    if (tag.Contains("__*"))
                        tag = tag.Substring(0, tag.IndexOf("__*"));

                    dim.setTag(tag);

                    dim.setTextString(attRef.Value);

                    // Height follows the Y scale of the block. The width factor is then scaled by
                    // X/Y, so with scaleX=2, scaleY=1 and width factor 1 the text keeps height and
                    // is written twice as wide.
                    dim.setHeight(attRef.Height * scaleFactorY);
                    dim.setInvisible(attRef.Invisible);
                    dim.mirrorInX(attRef.Backward);
                    dim.mirrorInY(attRef.UpsideDown);

                    double widthFactor = GetAutoCadWidthFactor(attRef.WidthFactor, attRef.StyleName, data.Model.TextStyles);
                    dim.setWidthFactor(widthFactor * scaleFactorX/scaleFactorY);

                    TextHorzMode horzMode;
                    TextVertMode vertMode;
                    WriteDatabase.WriteTextAlignment(attRef.Alignment, out horzMode, out vertMode);
                    dim.setHorizontalMode(horzMode);
                    dim.setVerticalMode(vertMode);


                    // Transform position and orientation by block transformation value
                    Plane xy = attRef.Plane;
                    // The attribute's plane becomes a frame transform, and the parent
                    // transformation is applied after it, so the attribute ends up in world
                    // coordinates.
                    Transformation attTransform = new Transformation(xy.Origin, xy.AxisX, xy.AxisY, xy.AxisZ);
                    attTransform = parentTransform * attTransform;

                    // Take scale factors out of orientation matrix so that it only has rotation
                    Transformation temp = attTransform;
                    temp[0, 0] = temp[0, 0] / scaleFactorX;
                    temp[1, 0] = temp[1, 0] / scaleFactorX;
                    temp[2, 0] = temp[2, 0] / scaleFactorX;

                    temp[0, 1] = temp[0, 1] / scaleFactorY;
                    temp[1, 1] = temp[1, 1] / scaleFactorY;
                    temp[2, 1] = temp[2, 1] / scaleFactorY;

                    temp[0, 2] = temp[0, 2] / scaleFactorZ;
                    temp[1, 2] = temp[1, 2] / scaleFactorZ;
                    temp[2, 2] = temp[2, 2] / scaleFactorZ;

                    // As for the block reference, the axis scales are divided out of the columns
                    // and Plane.XY is transformed, so transformBy receives rotation and
                    // translation only.
                    Plane xPlane = Plane.XY;
                    xPlane.TransformBy(temp);

                    dim.transformBy(EntityConversions.ToOdGeMatrix3d(xPlane));
                    EntityConversions.WriteEntityAttributes(attRef, dim, data);
                    // An empty or null style name falls back to "Standard". Any other name must
                    // exist in data.TextStyles.
                    dim.setTextStyle(data.TextStyles[string.IsNullOrEmpty(attRef.StyleName) ? "Standard" : attRef.StyleName]);
                }
            }
        }
    }

    /// <summary>
    /// A width factor of −1 stands for the style's own value. With styleName null the "Standard"
    /// style supplies it. Any other value, such as 0.8, is returned unchanged.
    /// </summary>
    private static double GetAutoCadWidthFactor(double wf, string styleName, TextStyleKeyedCollection globalTextStyles)
    {
        // The exact comparison with −1 covers only that marker. A stored −0.999 is returned as it
        // is.
        if (wf == -1)
        {
            if (styleName == null)
                return globalTextStyles["Standard"].WidthFactor;
            return globalTextStyles[styleName].WidthFactor;
        }

        return wf;
    }

    /// <summary>
    /// A planar chain of lines and arcs becomes one lightweight polyline with bulges. Any other
    /// composite is split into its member curves, each written on its own through WriteEntity.
    /// </summary>
    public static void WriteCompositeCurve(CompositeCurve e, DbWriteContext data, BackgroundWorker worker, DoWorkEventArgs e1)
    {
        double tol = 1e-9;
        // After a regen the planarity tolerance scales with the bounding box. A diagonal of 1000
        // gives 1e-6, and without a box the fixed 1e-9 is used.
        if (e.BoxMin != null) // if regen() was called before..
            tol *= e.BoxSize.Diagonal;

        Plane plane;
        bool planar = e.IsPlanar(tol, out plane);

        // A list with exactly one curve is sent down the split path even if that curve is a line
        // or an arc. An empty list also starts out as true, since its count is not one.
        bool allLinesOrArcs = (e.CurveList.Count != 1);

        if (allLinesOrArcs)
        {
            foreach (ICurve crv in e.CurveList)
            {
                if (!(crv is Line) && !(crv is Arc))
                {
                    allLinesOrArcs = false; // mixed list of curves
                    break;
                }
            }
        }

        // Points are rotated from the curve's plane into XY, so the polyline gets 2D vertices. It
        // is moved back by the plane's matrix after the bulges are set.
        if (planar && allLinesOrArcs)
        {
            Transformation xfm = new Transformation();
            xfm.Rotation(plane, Plane.XY);
            // An open chain of three curves gets four vertices: the first start and the three
            // ends. A closed chain gets three, because its last end coincides with the first start
            // and setClosed supplies the closing segment.
            int endLimit = e.IsClosed ? e.CurveList.Count : e.CurveList.Count + 1;
            using (OdDbPolyline dwgPoly = OdDbPolyline.createObject())
            {
                // Room for Count+1 vertices is reserved. A closed chain uses one fewer.
                dwgPoly.reset(false, (uint)(e.CurveList.Count+1));
                data.Db.appendOdDbEntity(dwgPoly);

                // The first vertex is the start of the first curve. Each later vertex v is the end
                // point of curve v−1.
                Point3D pt = xfm * e.CurveList[0].StartPoint;
                dwgPoly.addVertexAt(0, new OdGePoint2d(pt[0], pt[1]), 0, 0, 0);
                for (int v = 1; v < endLimit; v++)
                {
                    ICurve curve = e.CurveList[v - 1];
                    pt = xfm * curve.EndPoint;
                    dwgPoly.addVertexAt((uint)v, new OdGePoint2d(pt[0], pt[1]), 0, 0, 0);
                }

                for (int i = 0; i < e.CurveList.Count; i++)
                {
                    Entity doEntiy = (Entity)e.CurveList[i];

                    if (doEntiy is Arc)
                    {
                        Arc a = (Arc) doEntiy;
                        // The bulge of an arc segment is tan(θ/4). A half circle of θ=π gives
                        // tan(π/4)=1, and a quarter circle gives about 0.414.
                        double k = Math.Tan(a.AngleInRadians/4.0);

                        // When the arc's normal is not the same as the polyline plane's normal,
                        // the arc turns the other way in plane coordinates, so the bulge sign is
                        // flipped.
                        if (Vector3D.AreCoincident(a.Plane.AxisZ, plane.AxisZ))
                            dwgPoly.setBulgeAt((uint)i, k);
                        else
                            dwgPoly.setBulgeAt((uint)i, -k);
                    }
                }

                // The polyline, built in XY, is taken back into the curve's plane with the plane's
                // matrix. The closed flag is set after the transform.
                OdGeMatrix3d mt = EntityConversions.ToOdGeMatrix3d(plane);
                dwgPoly.transformBy(mt);
                dwgPoly.setClosed(e.IsClosed);

                EntityConversions.WriteEntityAttributes(e, dwgPoly, data);
            }
        }
        else
        {
            // Each member takes the composite's attributes before it is written, so the pieces
            // keep the composite's layer and style. The WriteEntity layer check then applies to
            // each piece.
            foreach (ICurve crv in e.CurveList)
            {
                Entity ent = (Entity)crv;
                ent.CopyAttributes(e);
                WriteEntity(ent, data, worker, e1);
            }
        }
    }

    /// <summary>
    /// Writes a diametric dimension whose chord runs through the origin. Its two chord points are
    /// the near point from GetRadialDimPoints and its mirror through the center.
    /// </summary>
    public static void WriteDiametricDim(DiametricDim e, DbWriteContext data)
    {
        using (OdDbDiametricDimension dim = OdDbDiametricDimension.createObject())
        {
            dim.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dim);
            EntityConversions.WriteEntityAttributes(e, dim, data);

            Point3D chordPoint;
            Point3D textPoint;
            // With useDiameter true the stored value is halved, so the chord point lies at the
            // radius in the direction of the text.
            GetRadialDimPoints(e, true, out chordPoint, out textPoint);

            dim.setChordPoint(new OdGePoint3d(chordPoint.X, chordPoint.Y,0));
            // The far chord point is the near one negated, since the circle center is at the
            // origin of the dimension's XY frame.
            dim.setFarChordPoint(new OdGePoint3d(-chordPoint.X, -chordPoint.Y,0));
            dim.setLeaderLength(0);

            
            dim.setTextPosition(new OdGePoint3d(textPoint.X, textPoint.Y,0));

            dim.setDimcen(e.CenterMarkSize);
            dim.setDimdec((short) e.Precision);
            dim.setDimensionText(e.TextOverride);

            EntityConversions.WriteLinearDimArrowhead(dim, e.LeftArrowhead, e.RightArrowhead);
            EntityConversions.SetDimStyle(e, dim, data);
        }
    }

    /// <summary>
    /// Joints are written as generic triangle objects by WriteDatabase.WriteObject, from their
    /// vertices and triangles.
    /// </summary>
    public static void WriteJoint(Joint e, DbWriteContext data)
    {
        WriteDatabase.WriteObject(e, e.Vertices, e.Triangles, data);
    }

    /// <summary>
    /// Writes a linear dimension as a rotated dimension with rotation 0. All points are in the
    /// dimension plane's XY coordinates, with the first extension line at the origin.
    /// </summary>
    public static void WriteLinearDim(LinearDim e, DbWriteContext data)
    {
        using (OdDbRotatedDimension dim = OdDbRotatedDimension.createObject())
        {
            dim.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dim);
            EntityConversions.WriteEntityAttributes(e, dim, data);

            // The rotation is zero because the points are already expressed in the dimension's own
            // plane, so its X axis is the measuring direction.
            dim.setRotation(0);

            Point3D extLine1Start;
            Point3D extLine2Start;
            Point3D dimLinePnt;
            Point3D textPoint;
            GetLinearDimPoints(e, out extLine1Start, out extLine2Start, out dimLinePnt, out textPoint);
            dim.setXLine1Point(new OdGePoint3d(extLine1Start.X, extLine1Start.Y,0));
            dim.setXLine2Point(new OdGePoint3d(extLine2Start.X, extLine2Start.Y,0));
            dim.setDimLinePoint(new OdGePoint3d(dimLinePnt.X, dimLinePnt.Y,0));
            dim.setTextPosition(new OdGePoint3d(textPoint.X, textPoint.Y,0));

            dim.setDimdec((short) e.Precision);
            dim.setDimensionText(e.TextOverride);

            dim.setDimexo(e.ExtLineOffset);
            dim.setDimexe(e.ExtLineExt);
            // DWG stores suppression flags, so the Eyeshot show flags are negated. ShowExtLine1
            // true becomes Dimse1 false.
            dim.setDimse1(!e.ShowExtLine1);
            dim.setDimse2(!e.ShowExtLine2);

            EntityConversions.WriteLinearDimArrowhead(dim, e.LeftArrowhead, e.RightArrowhead);

            EntityConversions.SetDimStyle(e, dim, data);
        }
    }

    /// <summary>
    /// Unlike the angular and radial helpers, this one does not regenerate. It throws when Vertices
    /// is null, because Vertices[1] is needed for the dimension line point.
    /// </summary>
    private static void GetLinearDimPoints(LinearDim e, out Point3D extLine1Start, out Point3D extLine2Start, out Point3D dimLinePnt, out Point3D txtPosition)
    {
        if (e.Vertices == null)
            throw new EyeshotException("Internal error: could not get linear dimension temporary internal points.");

        // The first extension line start is taken as the plane origin, so the second one and the
        // other points are expressed relative to it after the rotation into XY.
        extLine1Start = Point3D.Origin;

        Transformation transform = new Transformation();
        transform.Rotation(e.Plane, Plane.XY);

        extLine2Start = transform * e.ExtLine2;
        dimLinePnt = transform * e.Vertices[1];
        txtPosition = transform * e.DimLinePosition;
    }

    /// <summary>
    /// Writes an ordinate dimension. The points are in plane XY coordinates, and a horizontal
    /// rotation is added so DWG's default in-plane X axis lines up with the plane's X axis.
    /// </summary>
    public static void WriteOrdinateDim(OrdinateDim e, DbWriteContext data)
    {
        using (OdDbOrdinateDimension dim = OdDbOrdinateDimension.createObject())
        {
            dim.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dim);
            EntityConversions.WriteEntityAttributes(e, dim, data);

            // A vertical ordinate dimension uses the X axis, and any other one uses the Y axis.
            if (e.IsVertical)
                dim.useXAxis();
            else
                dim.useYAxis();

            Point3D origin;
            Point3D extLine2Start;
            Point3D leaderEndPoint;
            Point3D textPoint;
            GetOrdinateDimPoints(e, out origin, out extLine2Start, out leaderEndPoint, out textPoint);
            dim.setOrigin(new OdGePoint3d(origin.X, origin.Y, 0));
            dim.setDefiningPoint(new OdGePoint3d(extLine2Start.X, extLine2Start.Y, 0));
            dim.setLeaderEndPoint(new OdGePoint3d(leaderEndPoint.X, leaderEndPoint.Y, 0));
            dim.setTextPosition(new OdGePoint3d(textPoint.X, textPoint.Y, 0));

            dim.setDimdec((short)e.Precision);
            dim.setDimensionText(e.TextOverride);

            dim.setDimexo(e.ExtLineOffset);

            Vector3D ax, ay;
            // AutocadOCS gives the default in-plane axes DWG derives from the normal alone. The
            // angle between that X axis and e.Plane.AxisX is the in-plane rotation the dimension
            // must carry.
            Transformation.AutocadOCS(e.Plane.AxisZ, out ax, out ay);
            Plane tempPlane = new Plane(Point3D.Origin, ax, ay);
            double rot = Vector3D.AngleBetween(tempPlane.AxisX, e.Plane.AxisX);

            dim.setHorizontalRotation(rot);

            EntityConversions.SetDimStyle(e, dim, data);
        }
    }

    /// <summary>
    /// Regenerates on demand, then rotates the origin, leader end, defining point and text position
    /// from the dimension's plane into XY. The defining point is returned through o.
    /// </summary>
    private static void GetOrdinateDimPoints(OrdinateDim e, out Point3D origin, out Point3D o, out Point3D leaderEndPoint, out Point3D textPoint)
    {
        if (e.Vertices == null)
            e.Regen(0);

        Transformation transform = new Transformation();
        transform.Rotation(e.Plane, Plane.XY);

        origin = transform * e.Origin;
        leaderEndPoint = transform * e.LeaderEndPoint;
        o = transform * e.DefiningPoint;
        textPoint = transform * e.DimLinePosition;
    }

    /// <summary>
    /// Writes a leader from the leader's vertices. They are rotated into XY, and the finished
    /// leader is moved back with the entity's matrix.
    /// </summary>
    public static void WriteLeader(Leader e, DbWriteContext data)
    {
        using (OdDbLeader dwgLeader = OdDbLeader.createObject())
        {
            dwgLeader.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dwgLeader);
            EntityConversions.WriteEntityAttributes(e, dwgLeader, data);

            // Vertices are regenerated on demand, because they are the leader points appended
            // below.
            if (e.Vertices == null)
                e.Regen(0);

            Transformation transform = new Transformation();
            transform.Rotation(e.Plane, Plane.XY);

            foreach (Point3D point in e.Vertices)
            {
                Point3D ptNew = transform * point;

                dwgLeader.appendVertex(new OdGePoint3d(ptNew.X, ptNew.Y, ptNew.Z));
            }

            OdDbDimStyleTableRecord dimStyle;
            OdDbObjectId arrowHeadIdSym;
            using (dimStyle = (OdDbDimStyleTableRecord)dwgLeader.dimensionStyle().openObject(OpenMode.kForWrite))
            {
                // To get the block id for the leader's arrowhead, it is set as dimblk1 on the
                // leader's dimension style and read back, and then the previous arrow is restored,
                // so the style itself keeps its old arrowhead.
                OdDbHardPointerId previousArrow = dimStyle.dimblk1();
                dimStyle.setDimblk1(ReadAutodesk.GetArrowheadBlockId(e.Arrowhead));
                arrowHeadIdSym = dimStyle.dimblk1();
                dimStyle.setDimblk1(previousArrow);
            }

            // The leader's own arrowhead override receives the id found above.
            dwgLeader.setDimldrblk(arrowHeadIdSym);

            // Scale and arrow size are set after transformBy, so the transform does not alter
            // them.
            dwgLeader.transformBy(EntityConversions.ToOdGeMatrix3d(e));

            dwgLeader.setDimscale(e.Scale);
            dwgLeader.setDimasz(e.ArrowheadSize);
        }
    }

    /// <summary>
    /// Writes a planar path as a 2D polyline in its plane's object coordinate system. A non-planar
    /// path is written as a simple 3D polyline.
    /// </summary>
    public static void WriteLinearPath(LinearPath e, DbWriteContext data)
    {
        double tol = 1e-6;

        // A closed path repeats its first vertex at the end, so the last vertex is left out and
        // the closed flag supplies the closing edge. Five vertices of a closed square give four.
        int limit = e.IsClosed ? e.Vertices.Length - 1 : e.Vertices.Length;
        Plane plane;
        // Planarity is tested with a fixed 1e-6 tolerance, not one scaled by the path's size.
        if (e.IsPlanar(tol, out plane))
        {
            using (OdDbPolyline dwgPoly = OdDbPolyline.createObject())
            {
                dwgPoly.reset(false, (uint)limit);
                data.Db.appendOdDbEntity(dwgPoly);

                dwgPoly.setNormal(new OdGeVector3d(plane.AxisZ.X,plane.AxisZ.Y,plane.AxisZ.Z));
                // The elevation is the plane's offset from the origin along its normal, taken from
                // the plane equation's D term with its sign reversed.
                dwgPoly.setElevation(-plane.Equation.D);
                dwgPoly.setConstantWidth(e.GlobalWidth);

                // Vertices are projected onto the OCS plane built from the normal, the same
                // in-plane frame in which DWG reads the polyline's 2D coordinates.
                Plane par = ReadAutodesk.CreateOcsPlane(plane.AxisZ.ToArray());
                for (uint i = 0; i < limit; i++)
                {
                    Point2D p = par.Project(e.Vertices[i]);
                    OdGePoint2d vertex = new OdGePoint2d(p.X, p.Y);
                    dwgPoly.addVertexAt(i,vertex,0,0,0);
                }

                dwgPoly.setClosed(e.IsClosed);
                EntityConversions.WriteEntityAttributes(e, dwgPoly, data);
            }
        }
        else
        {
            // Each 3D vertex is created, appended to the polyline and released in turn. The vertex
            // count follows limit, as in the planar case.
            using (OdDb3dPolyline dwgPoly = OdDb3dPolyline.createObject())
            {
                data.Db.appendOdDbEntity(dwgPoly);

                dwgPoly.setPolyType(Poly3dType.k3dSimplePoly);

                for (int i = 0; i < limit; i++)
                {
                    using (OdDb3dPolylineVertex dwgVert = OdDb3dPolylineVertex.createObject())
                    {
                        dwgVert.setPosition(new OdGePoint3d(e.Vertices[i].X,e.Vertices[i].Y,e.Vertices[i].Z));
                        dwgPoly.appendVertex(dwgVert);
                    }
                }

                if (e.IsClosed)
                    dwgPoly.makeClosed();
                else
                    dwgPoly.makeOpen();

                EntityConversions.WriteEntityAttributes(e, dwgPoly, data);
            }
        }
    }

    /// <summary>
    /// Throws an EyeshotException on every call. The transformation argument is not read.
    /// </summary>
    public OdGeCurve2d ThrowCurve2dNotSupported(Transformation m2)
    {
        throw new EyeshotException("Contour definition for linear path is not supported.");
    }

    /// <summary>
    /// Writes multiline text. Contents carry inline width codes and paragraph breaks, the box size
    /// and line spacing are set, and the text is built at the origin and moved with the entity's
    /// matrix.
    /// </summary>
    public static void WriteMultilineText(MultilineText e, DbWriteContext data)
    {
        using (OdDbMText dwgMTxt = OdDbMText.createObject())
        {
            data.Db.appendOdDbEntity(dwgMTxt);

            // The style's width factor is the baseline. Only lines whose factor differs from the
            // current one get a width code in the contents.
            dwgMTxt.setContents(GetMTextString(e.TextString, e.WidthFactors, data.GetTextStyle(e.StyleName).WidthFactor));

            // Set line space factor and text height
            double lineSpaceFactor = e.LineSpaceDistance/e.Height*3/5;
            // The factor is the line distance over the height, times 3/5. Height 10 with
            // LineSpaceDistance 16.67 gives 1.0. Outside 0.25 to 4 the factor is left unset, and
            // an exception is thrown once the rest of the entity has been written.
            bool tooWide = lineSpaceFactor < 0.25 || lineSpaceFactor > 4;

            dwgMTxt.setTextHeight(e.Height);
            if(!tooWide)
                dwgMTxt.setLineSpacingFactor(e.LineSpaceDistance / e.Height * 3 / 5);
            dwgMTxt.setWidth(e.RectWidth);
            dwgMTxt.setHeight(e.RectHeight);

            // Reset Location, put it in the origin
            dwgMTxt.setLocation(OdGePoint3d.kOrigin);

            // Transform entity so that it has its Eyeshot position and rotation
           
            dwgMTxt.transformBy(EntityConversions.ToOdGeMatrix3d(e));
            
            EntityConversions.WriteEntityAttributes(e, dwgMTxt, data);

            dwgMTxt.setTextStyle(data.TextStyles[string.IsNullOrEmpty(e.StyleName) ? "Standard" : e.StyleName]);

            // Set text alignment
            TextHorzMode horzMode;
            TextVertMode vertMode;

            // WriteTextAlignment returns the MText attachment and also fills the horizontal and
            // vertical modes. Only its return value is used here.
            dwgMTxt.setAttachment(WriteDatabase.WriteTextAlignment(e.Alignment, out horzMode, out vertMode));
            
            if(tooWide)
                throw new EyeshotException("Line spice factor is to large, values accepted are from 0.25 to 4");
        }
    }

    /// <summary>
    /// Turns newline-separated text with per-line width factors into MText. Each newline becomes
    /// \P, and \W&lt;factor&gt;; is inserted wherever a line's factor differs from the one in force
    /// before it.
    /// </summary>
    private static string GetMTextString(string txt, double[] widthFactors, double standardWidthFactor )
    {
        // A first-line factor other than −1 and other than the style's is written at the very
        // start. With [0.8, …] and standard 1 the text begins with \W0.8;.
        if (widthFactors != null && widthFactors[0] != -1 && widthFactors[0] != standardWidthFactor)
            txt = "\\W" + widthFactors[0] + ";" + txt;

        string newLine = System.Environment.NewLine;

        int currentLineIndex = 1;

        // currentWidthFactor follows the factor in force, so a \W code is emitted only when the
        // next line changes it.
        double currentWidthFactor = standardWidthFactor;
        if (widthFactors != null && widthFactors[0] != -1 && widthFactors[0] != standardWidthFactor)
            currentWidthFactor = widthFactors[0];

        // process MTxt for all lines
        while (true)
        {
            // The newline searched for is Environment.NewLine, so text that uses another line
            // separator is not split into paragraphs.
            int lineBreakIndex = txt.IndexOf(newLine);
            if (lineBreakIndex < 0) break;

            string firstPart = txt.Substring(0, lineBreakIndex);
            string lastPart = txt.Substring(lineBreakIndex + newLine.Length);

            // process current line
            if (widthFactors != null && widthFactors.Length > currentLineIndex)
            {
                double lineWF;
                   
                // Entry currentLineIndex applies to the line after this break. −1 means the
                // style's factor. Lines beyond the array keep the factor in force.
                if (widthFactors[currentLineIndex] != -1)
                    lineWF = widthFactors[currentLineIndex]; 
                else
                   lineWF = standardWidthFactor;
                   
                // For "A⏎B" with factors [1, 0.8] and standard 1, this branch prefixes "B" with
                // \W0.8;, and the loop yields A\P\W0.8;B.
                if ( lineWF != currentWidthFactor)
                {
                    currentWidthFactor = lineWF;
                    lastPart = "\\W" + lineWF + ";" + lastPart;
                }
            }

            // The index moves on once for each newline, so factor k belongs to the text after the
            // k-th break.
            currentLineIndex++;

            // next lines will be processed in the next iteration
            txt = firstPart + "\\P" + lastPart;
        }

        // Once no newline is left, every break has been replaced by \P.
        return txt;
    }


    /// <summary>
    /// Saves the picture as a PNG in the temp folder, registers an image definition named after
    /// that file in the raster image dictionary, and adds a raster image entity that spans the
    /// picture's plane.
    /// </summary>
    public static void WritePicture(Picture e, DbWriteContext data)
    {
        // The counter is incremented with each picture, so each temporary file in one export gets
        // its own name, such as <temp>0.png followed by <temp>1.png.
        string tempImageFilePath = string.Concat(data.TempDirectory, data.TempFileCounter++, ".png");
        try
        {
            // Non-Bitmap images are first copied into a Bitmap so they can be saved as a file. The
            // catch below ignores any failure to save.
            if (e.Image is Bitmap)
                ((Bitmap) e.Image).Save(tempImageFilePath);
            else
            {
                Bitmap tempBmp = new Bitmap(e.Image);
                tempBmp.Save(tempImageFilePath);
                tempBmp.Dispose();
            }
        }
        catch (Exception)
        {
            // This may fail if the image is not of the right format, 
            // let's not worry about it and move on
        }

        // The dictionary is opened for writing and released in the outer finally, after the
        // definition and the image entity are done.
        OdDbDictionary raster = (OdDbDictionary)data.RasterImageDictionaryId.openObject(OpenMode.kForWrite);

        try
        {
            OdDbRasterImageDef dbImgDef = OdDbRasterImageDef.createObject();
            try
            {
                string fileName = System.IO.Path.GetFileName(tempImageFilePath);
                
                // The definition is keyed by the file name only, and the same name is set as its
                // source file name, so the image is looked up next to the drawing.
                OdDbObjectId imgDefId = raster.setAt(fileName, dbImgDef);

                dbImgDef.setSourceFileName(fileName);
                
                // The raster descriptor takes the image's pixel width and height, in inch units.
                // It is attached to the definition before the image entity refers to it.
                using (OdGiRasterImage bitmap = OdGiRasterImageDesc.createObject((uint)e.Image.Width, (uint)e.Image.Height, OdGiRasterImage.Units.kInch))
                {
                    dbImgDef.setImage(bitmap, true);

                    OdDbRasterImage img = OdDbRasterImage.createObject();
                    try
                    {
                        img.setDatabaseDefaults(data.DatabaseDefaults);
                        data.Db.appendOdDbEntity(img);

                        img.setImageDefId(imgDefId);

                        // The U and V vectors are the plane's axes scaled by Width and Height, so
                        // the image fills a Width×Height rectangle starting at the plane origin.
                        Vector3D xAxis = e.Plane.AxisX*e.Width;
                        Vector3D yAxis = e.Plane.AxisY*e.Height;
                        img.setOrientation(new OdGePoint3d(e.Plane.Origin.X, e.Plane.Origin.Y, e.Plane.Origin.Z),
                                           new OdGeVector3d(xAxis.X, xAxis.Y, xAxis.Z),
                                           new OdGeVector3d(yAxis.X, yAxis.Y, yAxis.Z));

                        // The image is shown, also when not aligned with the screen, with
                        // transparency on.
                        img.setDisplayOpt(OdDbRasterImage.ImageDisplayOpt.kShow | OdDbRasterImage.ImageDisplayOpt.kShowUnAligned | OdDbRasterImage.ImageDisplayOpt.kTransparent, true);
                        EntityConversions.WriteEntityAttributes(e, img, data);
                    }
                    finally
                    {
                        if (img != null) img.Dispose();
                    }
                }
            }
            finally
            {
                if (dbImgDef != null) dbImgDef.Dispose();
            }
        }
        finally
        {
            if (raster != null) raster.Dispose();    
        }
    }
  
    /// <summary>
    /// Writes a point cloud as a new block of OdDbPoints under a free name of the form
    /// EYE_CLOUD&lt;n&gt;, together with one reference to it at the cloud's first vertex.
    /// </summary>
    public static void WritePointCloud(PointCloud e, DbWriteContext data)
    {
        int nameIndex = 0;
        string blockName = "EYE_CLOUD"+nameIndex;

        bool nameFree = false;
        using (OdDbBlockTable blockTable = (OdDbBlockTable)data.DatabaseDefaults.getBlockTableId().openObject(OpenMode.kForWrite))
        {
            OdDbSymbolTableIterator blockIterator = blockTable.newIterator();
            // The block table is scanned again for each candidate name. If EYE_CLOUD0 and
            // EYE_CLOUD1 exist, the loop ends with EYE_CLOUD2.
            while (true)
            {
                blockIterator.start(true);
                while (!blockIterator.done())
                {
                    using (OdDbBlockTableRecord block = (OdDbBlockTableRecord)blockIterator.getRecord(OpenMode.kForRead))
                    {
                        // The flag is set when a record already has the candidate name. The outer
                        // loop then moves to the next index, and it stops on the first pass that
                        // finds no match.
                        if (block.getName() == blockName)
                        {
                            nameFree = true;
                            break;
                        }
                    }
                    blockIterator.step();
                }

                if (nameFree == false)
                    break;

                nameIndex++;
                blockName = "EYE_CLOUD" + nameIndex;
                nameFree = false;
            }

            using (OdDbBlockTableRecord blockRecord = OdDbBlockTableRecord.createObject())
            {
                blockRecord.setName(blockName);
                // The block origin and the reference's position are both the first vertex, so
                // points written with their own coordinates end up at those coordinates. An empty
                // cloud makes Vertices[0] throw.
                blockRecord.setOrigin(new OdGePoint3d(e.Vertices[0].X,e.Vertices[0].Y,e.Vertices[0].Z));
                
                blockTable.add(blockRecord);
                
                foreach(Point3D p in e.Vertices)
                {
                    using (OdDbPoint dwgPoint = OdDbPoint.createObject())
                    {
                        dwgPoint.setPosition(new OdGePoint3d(p.X, p.Y, p.Z));
                        blockRecord.appendOdDbEntity(dwgPoint);

                        // Uniform points are colored by block with index 0. Rainbow points take
                        // the RGB of each vertex. Any other nature leaves the point's default
                        // color.
                        switch(e.Nature)
                        {
                            case PointCloud.natureType.Uniform:
                                {
                                    OdCmColor color = new OdCmColor(OdCmEntityColor.Items_ColorMethod.kByBlock);
                                    color.setColorIndex(0);
                                    dwgPoint.setColor(color);
                                }
                                break;
                            case PointCloud.natureType.Rainbow:
                                {
                                    // In a Rainbow cloud each vertex must be a PointRGB, or the
                                    // cast throws.
                                    PointRGB pc = (PointRGB)p;
                                    dwgPoint.setColor(EntityConversions.ToOdCmEntityColor(pc.R, pc.G, pc.B, data.ColorMethod));
                                }
                                break;
                        }
                    }
                }

                using (OdDbBlockReference blkRef = OdDbBlockReference.createObject())
                {
                    blkRef.setPosition(new OdGePoint3d(e.Vertices[0].X,e.Vertices[0].Y,e.Vertices[0].Z));
                    blkRef.setBlockTableRecord(blockRecord.objectId());

                    data.Db.appendOdDbEntity(blkRef);
                    EntityConversions.WriteEntityAttributes(e, blkRef, data);
                }
            }
        }
    }

    /// <summary>
    /// Writes a quad as a four-vertex 3D face with per-edge visibility.
    /// </summary>
    public static void WriteQuad(Quad e, DbWriteContext data)
    {
        using (OdDbFace dwgFace = OdDbFace.createObject())
        {
            dwgFace.setVertexAt(0, new OdGePoint3d(e.Vertices[0].X, e.Vertices[0].Y, e.Vertices[0].Z));
            dwgFace.setVertexAt(1, new OdGePoint3d(e.Vertices[1].X, e.Vertices[1].Y, e.Vertices[1].Z));
            dwgFace.setVertexAt(2, new OdGePoint3d(e.Vertices[2].X, e.Vertices[2].Y, e.Vertices[2].Z));
            dwgFace.setVertexAt(3, new OdGePoint3d(e.Vertices[3].X, e.Vertices[3].Y, e.Vertices[3].Z));
            // Bit k of VisibleEdgeFlag decides edge k. A flag of 0x05 makes edges 0 and 2 visible
            // and hides edges 1 and 3.
            if ((e.VisibleEdgeFlag & 0x01) != 0x00) dwgFace.makeEdgeVisibleAt(0); else dwgFace.makeEdgeInvisibleAt(0);
            if ((e.VisibleEdgeFlag & 0x02) != 0x00) dwgFace.makeEdgeVisibleAt(1); else dwgFace.makeEdgeInvisibleAt(1);
            if ((e.VisibleEdgeFlag & 0x04) != 0x00) dwgFace.makeEdgeVisibleAt(2); else dwgFace.makeEdgeInvisibleAt(2);
            if ((e.VisibleEdgeFlag & 0x08) != 0x00) dwgFace.makeEdgeVisibleAt(3); else dwgFace.makeEdgeInvisibleAt(3);
            data.Db.appendOdDbEntity(dwgFace);
            EntityConversions.WriteEntityAttributes(e, dwgFace,data);
        }
    }

    /// <summary>
    /// Writes a radial dimension with its center at the origin. The chord point lies on the circle
    /// in the direction of the text position.
    /// </summary>
    public static void WriteRadialDim(RadialDim e, DbWriteContext data)
    {
        using (OdDbRadialDimension dim = OdDbRadialDimension.createObject())
        {
            dim.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dim);
            EntityConversions.WriteEntityAttributes(e, dim, data);

            Point3D chordPoint;
            Point3D textPoint;
            // With useDiameter false, the stored value is used directly as the radius.
            GetRadialDimPoints(e, false, out chordPoint, out textPoint);

            dim.setCenter(OdGePoint3d.kOrigin);
            dim.setChordPoint(new OdGePoint3d(chordPoint.X, chordPoint.Y, 0));
            dim.setLeaderLength(0);
            
            dim.setTextPosition(new OdGePoint3d(textPoint.X, textPoint.Y,0));

            dim.setDimcen(e.CenterMarkSize);
            dim.setDimdec((short)e.Precision);
            dim.setDimensionText(e.TextOverride);

            EntityConversions.WriteLinearDimArrowhead(dim, e.Arrowhead, e.Arrowhead);
            EntityConversions.SetDimStyle(e, dim, data);
        }
    }

    /// <summary>
    /// Both points are in the dimension plane's XY coordinates, with the circle center at the
    /// origin. Vertices are regenerated first when missing.
    /// </summary>
    private static void GetRadialDimPoints(Dimension e, bool useDiameter, out Point3D chordPnt, out Point3D txtPosition)
    {
        if (e.Vertices == null)
            e.Regen(new RegenParams(0, null));

        Transformation transform = new Transformation();
        transform.Rotation(e.Plane, Plane.XY);

        Point3D dimPoint = transform * e.DimLinePosition;
        txtPosition = dimPoint;

        // The direction of the text point from the center gives the chord angle, brought into [0,
        // 2π).
        Point2D v = dimPoint;
        double actualX = v.X;
        double alpha = Math.Atan2(v.Y, actualX);
        if (alpha < 0) alpha += 2 * Math.PI;

        // For text at (3, 4) and a diameter of 10, dist is 5 and α is atan2(4, 3)≈0.927, so the
        // chord point is (3, 4). A radius of 2 at the same angle gives (1.2, 1.6).
        double dist = e.Value;
        if (useDiameter) dist /= 2.0;

        double calculatedX = dist * Math.Cos(alpha);
        chordPnt = new Point3D(calculatedX, dist * Math.Sin(alpha));
    }

    /// <summary>
    /// Regions are written as generic triangle objects by WriteDatabase.WriteObject, from their
    /// vertices and triangles.
    /// </summary>
    public static void WriteRegion(Region e, DbWriteContext data)
    {
        WriteDatabase.WriteObject(e, e.Vertices, e.Triangles, data);
    }

    /// <summary>
    /// Writes single-line text. It is built at the origin with height, width factor and alignment,
    /// moved by the entity's matrix, and then mirrored and given its style.
    /// </summary>
    public static void WriteText(Text e, DbWriteContext data)
    {
        using (OdDbText dwgTxt = OdDbText.createObject())
        {
            data.Db.appendOdDbEntity(dwgTxt);
            
            dwgTxt.setTextString(e.TextString);

            // The position stays at the origin because the matrix applied below supplies the real
            // insertion point and orientation.
            dwgTxt.setPosition(OdGePoint3d.kOrigin);
            
            dwgTxt.setWidthFactor(GetAutoCadWidthFactor(e.WidthFactor, e.StyleName, data.Model.TextStyles));

            dwgTxt.setHeight(e.Height);
            
            TextHorzMode horzMode;
            TextVertMode vertMode;
            WriteDatabase.WriteTextAlignment(e.Alignment, out horzMode, out vertMode);
            dwgTxt.setHorizontalMode(horzMode);
            dwgTxt.setVerticalMode(vertMode);


            dwgTxt.transformBy(EntityConversions.ToOdGeMatrix3d(e));

            // Mirroring is applied after the transform, here in the entity's final placement.
            dwgTxt.mirrorInX(e.Backward);
            dwgTxt.mirrorInY(e.UpsideDown);

            EntityConversions.WriteEntityAttributes(e, dwgTxt, data);

            dwgTxt.setTextStyle(data.TextStyles[string.IsNullOrEmpty(e.StyleName) ? "Standard" : e.StyleName]);
        }
    }

    /// <summary>
    /// Writes a table with its row and column sizes, margins and flow direction, then fills each
    /// cell's text, height, style and alignment, and merges cells as the table's merge ranges say.
    /// </summary>
    public static void WriteTable(Table e, DbWriteContext data)
    {
        using (OdDbTable dwgTable = OdDbTable.createObject())
        {
            data.Db.appendOdDbEntity(dwgTable);

            dwgTable.setDatabaseDefaults(data.DatabaseDefaults);

            // The row and column counts are set before any per-row or per-cell call, so every
            // index used below exists.
            dwgTable.setNumRows((uint) e.RowsNum);
            dwgTable.setNumColumns((uint) e.ColumnsNum);

            dwgTable.setPosition(OdGePoint3d.kOrigin);
            dwgTable.transformBy(EntityConversions.ToOdGeMatrix3d(e));

            // Down maps to top-to-bottom. Every other value maps to bottom-to-top.
            dwgTable.setFlowDirection(e.Direction == Table.flowDirection.Down ? FlowDirection.kTtoB : FlowDirection.kBtoT);

            int row, col;
            // RowsHeights and ColumnsWidths need at least RowsNum and ColumnsNum entries.
            for (uint rows = 0; rows < e.RowsNum; rows++)
            {
                dwgTable.setRowHeight(rows, e.RowsHeights[(int)rows]);
            }
            for (uint cols = 0; cols < e.ColumnsNum; cols++)
            {
                dwgTable.setColumnWidth(cols, e.ColumnsWidths[(int)cols]);
            }

            dwgTable.setHorzCellMargin(e.HorzCellMargin);
            dwgTable.setVertCellMargin(e.VertCellMargin);

            for (row = 0; row < e.RowsNum; row++)
            {
                for (col = 0; col < e.ColumnsNum; col++)
                {
                    dwgTable.setTextString((uint)row, (uint)col, e.GetTextString(row, col));
                    dwgTable.setTextHeight((uint)row, (uint)col, e.GetTextHeight(row, col));
                    dwgTable.setTextStyle((uint)row, (uint)col, data.TextStyles[string.IsNullOrEmpty(e.GetStyleName(row, col)) ? "Standard" : e.GetStyleName(row, col)]);
                    dwgTable.setAlignment((uint)row, (uint)col, WriteDatabase.EyeshotAlignment2AcDbAlignment(e.GetAlignment(row, col)));

                    // A merge is made only from the first cell of a range found unmerged. The
                    // other cells of that range already read as merged and are skipped.
                    if (e.IsMerged(row, col) && !dwgTable.isMergedCell((uint)row, (uint)col))
                    {
                        int firstRow, firstCol, lastRow, lastCol;
                        e.MergeRange(row, col, out firstRow, out firstCol, out lastRow, out lastCol);
                        // The target call takes rows first and columns second: first row, last
                        // row, first column, last column.
                        dwgTable.mergeCells((uint)firstRow, (uint)lastRow, (uint)firstCol, (uint)lastCol);
                    }
                }
            }

            EntityConversions.WriteEntityAttributes(e, dwgTable, data);
        }
    }

    /// <summary>
    /// Writes a triangle as a 3D face whose fourth vertex repeats the third, a degenerate quad that
    /// DWG shows as a triangle.
    /// </summary>
    public static void WriteTriangle(Triangle e, DbWriteContext data)
    {
        using (OdDbFace dwgFace = OdDbFace.createObject())
        {
            dwgFace.setVertexAt(0, new OdGePoint3d(e.Vertices[0].X, e.Vertices[0].Y, e.Vertices[0].Z));
            dwgFace.setVertexAt(1, new OdGePoint3d(e.Vertices[1].X, e.Vertices[1].Y, e.Vertices[1].Z));
            dwgFace.setVertexAt(2, new OdGePoint3d(e.Vertices[2].X, e.Vertices[2].Y, e.Vertices[2].Z));
            dwgFace.setVertexAt(3, new OdGePoint3d(e.Vertices[2].X, e.Vertices[2].Y, e.Vertices[2].Z));
            if ((e.VisibleEdgeFlag & 0x01) != 0x00) dwgFace.makeEdgeVisibleAt(0); else dwgFace.makeEdgeInvisibleAt(0);
            if ((e.VisibleEdgeFlag & 0x02) != 0x00) dwgFace.makeEdgeVisibleAt(1); else dwgFace.makeEdgeInvisibleAt(1);
            if ((e.VisibleEdgeFlag & 0x04) != 0x00) dwgFace.makeEdgeVisibleAt(2); else dwgFace.makeEdgeInvisibleAt(2);
            if ((e.VisibleEdgeFlag & 0x04) != 0x00) dwgFace.makeEdgeVisibleAt(3); else dwgFace.makeEdgeInvisibleAt(3);
            data.Db.appendOdDbEntity(dwgFace);
            EntityConversions.WriteEntityAttributes(e, dwgFace, data);
        }
    }

    /// <summary>
    /// The FEM mesh is converted to a plain Mesh and sent back through WriteEntity, so the
    /// converted mesh is written by WriteMesh after the layer check.
    /// </summary>
    public static void WriteFemMesh(FemMesh e, DbWriteContext data, System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e1)
    {
        Mesh mesh = e.ConvertToMesh(false);
        WriteEntity(mesh, data, worker, e1);
    }

    /// <summary>
    /// Writes a triangle mesh as an OdDbSubDMesh. Without texture coordinates the shared vertex
    /// list is kept. With them each triangle gets its own three vertices, so each corner can carry
    /// its own UV.
    /// </summary>
    public static void WriteMesh(Mesh e, DbWriteContext data)
    {
        OdDbSubDMesh dwgMesh = OdDbSubDMesh.createObject();
        try
        {
            // The face list holds 4 ints per triangle, the count 3 followed by the three vertex
            // indices. Two triangles give 8 entries, such as 3,0,1,2,3,2,1,3.
            if (e.TextureCoords == null)
            {
                OdGePoint3dArray vertexArr = OdGePoint3dArray.Repeat(OdGePoint3d.kOrigin, e.Vertices.Length);
                {
                    for (int i = 0; i < e.Vertices.Length; i++)
                        vertexArr[i] = ToOdPoint3d(e.Vertices[i]);
                }
                OdInt32Array faceArr = OdInt32Array.Repeat(0, e.Triangles.Length * 4);
                {
                    int j = 0;
                    foreach (IndexTriangle index in e.Triangles)
                    {
                        faceArr[j++] = 3;
                        faceArr[j++] = index.V1;
                        faceArr[j++] = index.V2;
                        faceArr[j++] = index.V3;
                    }
                }
                dwgMesh.setSubDMesh(vertexArr, faceArr, 0);
            }
            else
            {
                // Vertices are unwelded here: triangle i uses vertices 3i, 3i+1 and 3i+2, and the
                // texture array runs in step with them, with Z set to 0.
                OdGePoint3dArray vertexArr = OdGePoint3dArray.Repeat(OdGePoint3d.kOrigin, e.Triangles.Length*3);
                OdInt32Array faceArr = OdInt32Array.Repeat(0, e.Triangles.Length * 4);
                OdGePoint3dArray textArr = OdGePoint3dArray.Repeat(OdGePoint3d.kOrigin, e.Triangles.Length * 3);
                
                int j = 0;
                int oldj = 0;
                // Reconstruct triangle data for each vertex
                // Export to texture array data
                if (e.MeshNature == Mesh.natureType.RichPlain)
                {
                    // With RichPlain every triangle must be a RichTriangle, and otherwise every
                    // triangle must be a RichSmoothTriangle, or the cast throws. Both branches
                    // read the T1 to T3 texture indices.
                    foreach (IndexTriangle ind in e.Triangles)
                    {
                        RichTriangle index = (RichTriangle) ind;
                        faceArr[oldj++] = 3;
                        faceArr[oldj++] = j;
                        faceArr[oldj++] = j+1;
                        faceArr[oldj++] = j+2;

                        vertexArr[j] = ToOdPoint3d(e.Vertices[index.V1]);
                        textArr[j++] = new OdGePoint3d(e.TextureCoords[index.T1].X,
                                                      e.TextureCoords[index.T1].Y,0);

                        vertexArr[j] = ToOdPoint3d(e.Vertices[index.V2]);
                        textArr[j++] = new OdGePoint3d(e.TextureCoords[index.T2].X,
                                                      e.TextureCoords[index.T2].Y,0);

                        vertexArr[j] = ToOdPoint3d(e.Vertices[index.V3]);
                        textArr[j++] = new OdGePoint3d(e.TextureCoords[index.T3].X,
                                                      e.TextureCoords[index.T3].Y,0);
                    }
                }
                else
                {
                    foreach (IndexTriangle ind in e.Triangles)
                    {
                        RichSmoothTriangle index = (RichSmoothTriangle)ind;
                        faceArr[oldj++] = 3;
                        faceArr[oldj++] = j;
                        faceArr[oldj++] = j + 1;
                        faceArr[oldj++] = j + 2;

                        vertexArr[j] = ToOdPoint3d(e.Vertices[index.V1]);
                        textArr[j++] = new OdGePoint3d(e.TextureCoords[index.T1].X,
                                                      e.TextureCoords[index.T1].Y, 0);

                        vertexArr[j] = ToOdPoint3d(e.Vertices[index.V2]);
                        textArr[j++] = new OdGePoint3d(e.TextureCoords[index.T2].X,
                                                      e.TextureCoords[index.T2].Y, 0);

                        vertexArr[j] = ToOdPoint3d(e.Vertices[index.V3]);
                        textArr[j++] = new OdGePoint3d(e.TextureCoords[index.T3].X,
                                                      e.TextureCoords[index.T3].Y, 0);
                    }
                }

                dwgMesh.setSubDMesh(vertexArr, faceArr, 0);

                // The texture array is set after setSubDMesh, once the mesh holds the vertex
                // positions it lines up with.
                dwgMesh.setVertexTextureArray(textArr);
            }
            
            data.Db.appendOdDbEntity(dwgMesh);
            EntityConversions.WriteEntityAttributes(e, dwgMesh, data);
        }
        finally
        {
            if(dwgMesh != null) dwgMesh.Dispose();
        }
    }

    /// <summary>
    /// Writes a NURBS curve as an OdDbSpline. Homogeneous control points are divided by their
    /// weights, and the knot tolerance is derived from the smallest knot span.
    /// </summary>
    public static void WriteSpline(Curve e, DbWriteContext data)
    {
        using(OdDbSpline dwgSpline = OdDbSpline.createObject())
        {
            int i;
            
            Point4D point4D;
            double weight;
            double knotTol;
            
            OdGePoint3dArray nurbsPoints = new OdGePoint3dArray(e.ControlPoints.Length);
            OdGeDoubleArray weights = new OdGeDoubleArray(e.ControlPoints.Length);

            // The stored control points are weighted (X·W, Y·W, Z·W, W), so dividing by W gives
            // the Cartesian point the spline data expects.
            for (i = 0; i < e.ControlPoints.Length; i++)
            {
                point4D = e.ControlPoints[i];
                weight = point4D.W;
                nurbsPoints.Add(new OdGePoint3d(point4D.X / weight, point4D.Y / weight, point4D.Z / weight));
                weights.Add(weight);
            }
            OdGeDoubleArray xknots = new OdGeDoubleArray(e.KnotVector);
            
            // ControlPointSpacing returns the smallest nonzero gap between knots. 0.11 times that
            // is then capped at 1e-9, so a gap of 0.5 still gives 1e-9.
            knotTol = ControlPointSpacing(xknots, e.Degree);

            knotTol = Math.Min(1e-9, knotTol * 0.11);
            dwgSpline.setNurbsData(e.Degree, e.IsRational, e.IsClosed, false, nurbsPoints, xknots, weights, 1e-9, knotTol);
            // The curve can be switched to fit-point form after its NURBS data is set.
            if (data.ExportAsFitSpline) dwgSpline.setType(OdDbSpline.SplineType.kFitPoints);

            // Here the attributes are written before the spline is appended to the database.
            EntityConversions.WriteEntityAttributes(e, dwgSpline, data);

            data.Db.appendOdDbEntity(dwgSpline);
        }
    }

    /// <summary>
    /// For knots [0,0,0,1,2,2,2] and p=2, n is 5 and the spans from index 2 to 3 give gaps of 1 and
    /// 1, so it returns 1. With all knots equal it returns double.MaxValue.
    /// </summary>
    private static double ControlPointSpacing(OdGeDoubleArray xknots, int p)
    {
        int n;
        int counter;
        double k;
        double dif = double.MaxValue;
        {
            // Only the interior range of knots is scanned. The first p and the last p+1 positions
            // are left out.
            n = xknots.Count - p;
            for (counter = p; counter < n - 1; counter++)
            {
                double k1 = xknots[counter];
                double k2 = xknots[counter + 1];

                if (k1 != k2)
                {
                    k = k2 - k1;
                    if (k < dif) dif = k;
                }
            }
        }
        return dif;
    }

    /// <summary>
    /// Splits the brep into surfaces and writes each through WriteSurface. The worker arguments are
    /// not used.
    /// </summary>
    public static void WriteBrepSurfaces(Brep e, DbWriteContext data, BackgroundWorker worker, DoWorkEventArgs e1)
    {
        foreach (Surface surface in e.ConvertToSurfaces(0.0))
        {
            WriteSurface(surface, data);
        }
    }

    /// <summary>
    /// Without ACIS export the brep is tessellated into a RichSmooth mesh. With it, an ACIS body is
    /// built and wrapped in an OdDb3dSolid. When building fails and returns null, nothing is
    /// written.
    /// </summary>
    public static void WriteBrep(Brep e, DbWriteContext data)
    {
        if (!data.ExportAsAcisSolid)
        {
            WriteMesh(e.ConvertToMesh(0.0, 0.0, Mesh.natureType.RichSmooth, true), data);
        } else
        {
            OdRxObject output = CreateOdModeler(e, data);
            if (output != null)
            {
                OdDb3dSolid dwgSolid = OdDb3dSolid.createObject();
                // The solid takes the native body handle of the builder's result.
                dwgSolid.setBody(OdRxObject.getCPtr(output).Handle);

                dwgSolid.setDatabaseDefaults(data.DatabaseDefaults);
                data.Db.appendOdDbEntity(dwgSolid);

                EntityConversions.WriteEntityAttributes(e, dwgSolid, data);
            }
        }
    }
    /// <summary>
    /// Creates an ACIS body from a Brep, or returns null.
    /// </summary>
    private static OdRxObject CreateOdModeler(Brep e, DbWriteContext data)
    {
        OdBrepBuilder brep;
        uint complexId;

        int i, j, inIndex;

        uint shellId;
        Brep.Face[] inners;

        OdRxObject retVal = null;
        // The builder needs edges before faces. Coedges refer to edges by the ids collected in
        // edgeIds, which are indexed like e.Edges.
        brep = new OdBrepBuilder();

        try
        {
            OdDbHostAppServices loaded = data.DatabaseDefaults.appServices();

            // Closed breps are built as solids and open ones as open shells.
            BrepType brepType = e.IsClosed ? BrepType.kSolid : BrepType.kOpenShell;
            loaded.brepBuilder(brep, brepType);

            complexId = brep.addComplex();

            //add edges to model
            uint[] edgeIds = new uint[e.Edges.Length];
            for (i = 0; i < e.Edges.Length; i++)
            {
                OdGeCurve3d curve = ToOdCurve3d(e.Edges[i].Curve);
                // Each edge curve's finalizer is suppressed before the curve is handed to addEdge.
                GC.SuppressFinalize(curve);

                edgeIds[i] = brep.addEdge(curve);
            }
            // Rebuild runs after the edges are registered and before any face is read.
            e.Rebuild(0, true);

            // The outer faces form one shell. Each entry of e.Inners then gets its own shell
            // inside the same complex.
            shellId = brep.addShell(complexId);

            for (i = 0; i < e.Faces.Length; i++)
            {
                WriteFace(e, e.Faces[i], brep, shellId, edgeIds);
            }

            brep.finishShell(shellId);

            for (inIndex = 0; inIndex < e.Inners.Length; inIndex++)
            {
                inners = e.Inners[inIndex];
                shellId = brep.addShell(complexId);

                for (j = 0; j < inners.Length; j++)
                    WriteFace(e, inners[j], brep, shellId, edgeIds);

                brep.finishShell(shellId);
            }

            brep.finishComplex(complexId);
            // Validation is turned off before finish, so finish runs without the builder's
            // validation.
            brep.enableValidator(false);
            retVal = brep.finish();
        }
        finally
        {
            // The builder is released whether building succeeds or throws. A thrown exception
            // still reaches the caller.
            brep.Dispose();
        }

        return retVal;
    }

    /// <summary>
    /// Adds one face with its loops to the shell. Faces without a convertible surface are skipped,
    /// and a loop's coedges get 2D NURBS parameter curves when a matching trimming contour is
    /// found.
    /// </summary>
    private static void WriteFace(Brep e, Brep.Face face, OdBrepBuilder brep, uint shellId, uint[] edgeIds)
    {
        OdGeSurface surface;
        bool hitSwitch;
        Surface tmpSurface;
        surface = ToOdSurface(face, out hitSwitch, out tmpSurface);
        if (surface == null)
            return;

        GC.SuppressFinalize(surface);

        OdBrepBuilder.EntityDirection faceDirection = OdBrepBuilder.EntityDirection.kForward;
        // A face mapped to a NURBS surface is added forward regardless of face.Sense. Analytic
        // faces follow their own sense.
        if (!hitSwitch)
            faceDirection = face.Sense ? OdBrepBuilder.EntityDirection.kForward : OdBrepBuilder.EntityDirection.kReversed;

        uint faceId = brep.addFace(surface, faceDirection, shellId);

        for (int j = 0; j < face.Loops.Length; j++)
        {
            Brep.Loop loop = face.Loops[j];
            uint loopId = brep.addLoop(faceId);

            Brep.OrientedEdge[] segments = loop.Segments;
            bool brepLoopDir = loop.Sense;

            // A loop with negative sense is walked backwards on a copy, so the brep's own segment
            // array keeps its order.
            if (!brepLoopDir)
            {
                //Create a temporary Brep.OrientedEdge array to avoid reversing the order of the original loop.
                Brep.OrientedEdge[] newEdgeArr = new Brep.OrientedEdge[segments.Length];
                System.Array.Copy(segments, newEdgeArr, segments.Length);
                System.Array.Reverse(newEdgeArr);
                segments = newEdgeArr;
            }

            int edgeStart;

            ICurve[] ntc;
            // For NURBS-mapped faces the converted generic surface stands in for the face's
            // parametric list, so the trimming curves match the surface the builder received.
            if (TryToGetLoopNurbsTrimmingCurves(e, hitSwitch ? new[] { tmpSurface } : face.Parametric, face.Sense, j, segments, brepLoopDir, out ntc, out edgeStart))
            {
                // edgeStart is the index of the trimming curve that matches the loop's first
                // segment. Curves whose EdgeIndex is −1 are skipped, and the counter wraps around
                // the array.
                int edgeCounter = edgeStart;
                for (int k = 0; k < segments.Length; k++)
                {
                    Brep.OrientedEdge edge = segments[k];

                    while (ntc[edgeCounter].EdgeIndex == -1) edgeCounter = (edgeCounter + 1) % ntc.Length;

                    // A coedge runs forward when the segment's sense agrees with the loop's sense,
                    // and the parameter curve is reversed to match when it does not.
                    bool dir = brepLoopDir == segments[k].Sense;
                    OdBrepBuilder.EntityDirection odDir = dir ?
                        OdBrepBuilder.EntityDirection.kForward : OdBrepBuilder.EntityDirection.kReversed;

                    OdGeNurbCurve2d nurb = ToOdGeNurbCurve2d((TrimCurve)ntc[edgeCounter],dir);

                    brep.addCoedge(loopId, edgeIds[edge.CurveIndex], odDir, nurb);

                    edgeCounter = (edgeCounter + 1) % ntc.Length;
                }
            }
            else
            {
                // Without usable trimming curves the coedges are added with direction only, with
                // no parameter-space curve.
                for (int k = 0; k < segments.Length; k++)
                {
                    OdBrepBuilder.EntityDirection odDir = brepLoopDir == segments[k].Sense ?
                        OdBrepBuilder.EntityDirection.kForward : OdBrepBuilder.EntityDirection.kReversed;

                    brep.addCoedge(loopId, edgeIds[segments[k].CurveIndex], odDir);
                }
            }

            brep.finishLoop(loopId);
        }

        brep.finishFace(faceId);
    }

    /// <summary>
    /// Finds, in a copy of the surface's trimming region, the contour whose curves line up with
    /// this loop, and returns it with the index of the first matching curve. It fails unless
    /// exactly one parametric surface is given.
    /// </summary>
    private static bool TryToGetLoopNurbsTrimmingCurves(Brep e, Surface[] par, bool faceDir, int loopIndex, Brep.OrientedEdge[] loopSegs, bool loopDir, out ICurve[] nurbsTrimCurves, out int brepEdgeIndex)
    {
        nurbsTrimCurves = null;
        brepEdgeIndex = -1;

        if (par == null || par.Length != 1)
            return false;

        // The trimming region is cloned because the curves may be scaled and mirrored below and
        // must not change on the surface.
        Region r = (Region) par[0].Trimming.Clone();

        int loopsCount = r.ContourList.Count;
        // Contours are tried from loopIndex on, wrapping around. With three contours and loopIndex
        // 2 the order is 2, 0, 1, stopping at the first match.
        for (int i = 0; i < loopsCount && brepEdgeIndex < 0; i++)
        {
            nurbsTrimCurves = (r.ContourList[(loopIndex + i) % loopsCount]).GetIndividualCurves();
            brepEdgeIndex = FindLoopTrimMatch(e, nurbsTrimCurves, loopSegs, loopDir);
        }

        if (brepEdgeIndex < 0) return false;

        // Only after a match are the curves adapted to the parameter layout of the target surface.
        BRepToOdModelSurs(nurbsTrimCurves, par[0], faceDir);
        return true;
    }

    /// <summary>
    /// Adapts trimming curves for cylindrical surfaces only. Y is divided by the radius, and x and
    /// y are then swapped by a mirror, with Y flipped as well when the generatrix points against
    /// the axis. Other surface types are left unchanged.
    /// </summary>
    private static void BRepToOdModelSurs(ICurve[] trimLoop, Surface s, bool outerUp)
    {
        Surface pS = s;

        if (pS == null ||
            pS is ToroidalSurface ||
            pS is SphericalSurface || pS is ConicalSurface)
            return;

        CylindricalSurface cy;
        if ((cy = pS as CylindricalSurface) != null)
        {
            
            // Mirroring across the plane through the origin with normal (1, −1, 0) swaps x and y.
            Transformation trans = new Mirror(new Plane(Point3D.Origin, new Vector3D(1, -1, 0)));

            // When the generatrix line runs against the axis, an extra mirror in ZX flips Y, so
            // the parameter runs along the axis direction.
            if (Vector3D.Dot(((Line) cy.Generatrix).StartTangent, cy.Axis) < 0)
            {
                Mirror temp = new Mirror(Plane.ZX);
                trans *= temp;
            }

            foreach (TrimCurve curve in trimLoop)
            {
                Entity ent = curve;
                // For radius 2 the point (0.5, 4) becomes (0.5, 2) and then, after the swap, (2,
                // 0.5).
                ent.Scale(Point3D.Origin, 1, 1/cy.Radius, 1);
                ent.TransformBy(trans);
            }

            return;
        }
    }
    
    /// <summary>
    /// Returns the index of the first trimming curve whose EdgeIndex equals the loop's first edge,
    /// or −1 if there is none.
    /// </summary>
    private static int FindLoopTrimMatch(Brep e, ICurve[] trim, Brep.OrientedEdge[] loop, bool loopDir)
    {

        int trimIndex;
        int firstEdgeIndex = loop[0].CurveIndex;
        int loopIndex = -1;

        for (trimIndex = 0; trimIndex < trim.Length; trimIndex++)
        {
            ICurve curve = trim[trimIndex];
            if (curve.EdgeIndex == firstEdgeIndex)
            {
                // When both parents of the edge are the same face, as on a seam, that face has two
                // curves for the edge. The direction test picks the one whose orientation matches
                // how WriteFace will use it.
                if (e.Edges[firstEdgeIndex].Parents.Length > 1 &&
                    e.Edges[firstEdgeIndex].Parents[0] == e.Edges[firstEdgeIndex].Parents[1])
                {
                    ICurve brepCurve = (e.Edges[firstEdgeIndex]).Curve;
                    bool test;
                    ICurve trimmingCurve = ((TrimCurve) curve).Edge;

                    //for circle curves, we must compare
                    // direction of curve
                    if (brepCurve.IsClosed)
                    {
                        test = Vector3D.AreCoincident(brepCurve.StartTangent, trimmingCurve.StartTangent);
                    } else
                    {
                        // Closed edges compare start tangents, since their start points coincide.
                        // Open edges compare start points with the edge domain length as
                        // tolerance.
                        test = Point3D.AreEqual(brepCurve.StartPoint, trimmingCurve.StartPoint, brepCurve.Domain.Length);
                    }

                    // mirror the following code from WriteFace, using the
                    // loop at trim[trimIndex] instead
                    if (test != (loopDir == loop[0].Sense)) continue;
                }

                // Edges that are not seams match on the index alone.
                loopIndex = trimIndex;
                break;
            }
        }
        return loopIndex;
    }

    /// <summary>
    /// Builds the 2D parameter curve for a coedge. The trim curve's knots are moved into the 3D
    /// edge's domain, and its weighted control points are converted to Cartesian 2D points.
    /// </summary>
    private static OdGeNurbCurve2d ToOdGeNurbCurve2d(TrimCurve e, bool rightDir)
    {
        // A reversed copy is used when the coedge direction disagrees, so the shared trim curve is
        // left untouched.
        if (!rightDir)
        {
            //Make sure the trim curvas have the right direction
            e = (TrimCurve)e.Clone();
            e.Reverse();
        }

        int i = 0;
        double[] knotVector = new double[e.KnotVector.Length];
        Array.Copy(e.KnotVector, knotVector, e.KnotVector.Length);

        // The knots are moved to start at 0, scaled by the ratio of the edge and trim domain
        // lengths, and shifted to the edge's start. With trim [0,1] and edge [2,6], the knot 0.5
        // becomes 4.
        KnotVectorExtender.Offset(knotVector, -e.Domain.Low);
        KnotVectorExtender.Scale(knotVector, e.Edge.Domain.Length / e.Domain.Length);
        KnotVectorExtender.Offset(knotVector, e.Edge.Domain.Low);

        OdGeKnotVector xknots = new OdGeKnotVector();
        for (i = 0; i < knotVector.Length; i++) xknots.append(knotVector[i]);

        OdGePoint2dArray nurbsPoints = new OdGePoint2dArray();
        OdGeDoubleArray weights = new OdGeDoubleArray();

        // Each 2D control point is X/W and Y/W, with W kept as the weight.
        for (i = 0; i < e.ControlPoints.Length; i++)
        {
            Point4D tmp4D = e.ControlPoints[i];
            double weight = tmp4D.W;
            nurbsPoints.Add(new OdGePoint2d(tmp4D.X / weight, tmp4D.Y / weight));
            weights.Add(weight);
        }

        OdGeNurbCurve2d outcurve = new OdGeNurbCurve2d(e.Degree, xknots, nurbsPoints, weights, false);
        GC.SuppressFinalize(outcurve);

        return outcurve;
    }

    /// <summary>
    /// Maps a face's analytic surface to an OdGe surface. Tabulated surfaces with a directrix that
    /// is neither a circle nor a line, revolved surfaces and NURBS surfaces go through the NURBS
    /// path and set parametric true. An unsupported or missing surface yields null.
    /// </summary>
    public static OdGeSurface ToOdSurface(Brep.Face face, out bool parametric, out Surface genericSurface)
    {
        parametric = false;
        genericSurface = null;

        AnalyticSurf surf = face.Surface;
        if (surf == null)
            return null;

        ConicalSurf cone = surf as ConicalSurf;
        // The cone takes the cosine and sine of its half angle, with the base origin, radius and
        // axis from the cone's plane.
        if (cone != null)
            return new OdGeCone(Math.Cos(cone.HalfAngle), Math.Sin(cone.HalfAngle), ToOdPoint3d(cone.Plane.Origin), cone.Radius, ToOdVector3d(cone.Plane.AxisZ));

        SphericalSurf sphere = surf as SphericalSurf;
        // A full sphere, with longitude from 0 to 2π and latitude from −π/2 to π/2.
        if (sphere != null)
            return new OdGeSphere(sphere.Radius, ToOdPoint3d(sphere.Plane.Origin), ToOdVector3d(sphere.Plane.AxisZ), ToOdVector3d(sphere.Plane.AxisX), 0, 2 * Math.PI, -Math.PI / 2, Math.PI / 2);

        CylindricalSurf cylinder = surf as CylindricalSurf;
        if (cylinder != null)
        {
            // The frame comes from the face's first parametric surface, which must be a
            // CylindricalSurface. The height interval is fixed at 0 to 50 and the angle runs a
            // full turn.
            Plane cylinderPlane = ((CylindricalSurface)face.Parametric[0]).Plane;
            return new OdGeCylinder(cylinder.Radius, ToOdPoint3d(cylinderPlane.Origin), ToOdVector3d(cylinderPlane.AxisZ), ToOdVector3d(cylinderPlane.AxisX), new OdGeInterval(0, 50), 0, 2 * Math.PI);
        }

        TabulatedSurf tabulated = surf as TabulatedSurf;
        if (tabulated != null)
        {
            // The generatrix is cloned before it is normalized, so the surface's own vector keeps
            // its length.
            Vector3D direction = (Vector3D)tabulated.Generatrix.Clone();
            direction.Normalize();

            Circle circle = tabulated.Directrix as Circle;
            if (circle != null)
            {
                // A circle extruded along its own normal is a cylinder. Extruded against the
                // normal, it is the same cylinder with its normal facing inward.
                if (Vector3D.AreCoincident(direction, circle.Plane.AxisZ))
                    return new OdGeCylinder(circle.Radius, ToOdPoint3d(circle.Center), ToOdVector3d(direction));

                if (Vector3D.AreOpposite(direction, circle.Plane.AxisZ))
                {
                    OdGeCylinder innerCylinder = new OdGeCylinder(circle.Radius, ToOdPoint3d(circle.Center), ToOdVector3d(direction));
                    innerCylinder.setIsOuterNormal(false);
                    return innerCylinder;
                }
            }

            Line line = tabulated.Directrix as Line;
            // A line extruded gives a plane through the line's start, spanned by its tangent and
            // the extrusion direction.
            if (line != null)
                return ToOdPlane(new Plane(line.StartPoint, line.TangentAt(line.Domain.t0), direction));

            parametric = true;
            return ToOdNurbSurface(face.Parametric, out genericSurface);
        }

        if (surf is RevolvedSurf || surf is NurbsSurf)
        {
            parametric = true;
            return ToOdNurbSurface(face.Parametric, out genericSurface);
        }

        ToroidalSurf torus = surf as ToroidalSurf;
        if (torus != null)
            return new OdGeTorus(torus.MajorRadius, torus.MinorRadius, ToOdPoint3d(torus.Plane.Origin), ToOdVector3d(torus.Plane.AxisZ));

        PlanarSurf planar = surf as PlanarSurf;
        if (planar != null)
            return ToOdPlane(planar.Plane);

        // Any other surface type gives null, and WriteFace then skips the face.
        return null;
    }

    /// <summary>
    /// Converts the first parametric surface to its generic NURBS form and returns that as well, so
    /// trimming curves can be matched against the same surface.
    /// </summary>
    private static OdGeSurface ToOdNurbSurface(Surface[] surfaces, out Surface genericSurface)
    {
        genericSurface = null;

        if (surfaces == null || surfaces.Length == 0)
            return null;

        genericSurface = surfaces[0].GetGeneric();

        return ToOdNurbSurface(new NurbsSurf(genericSurface.DegreeU, genericSurface.KnotVectorU, genericSurface.DegreeV, genericSurface.KnotVectorV, genericSurface.ControlPoints, 0));
    }

    /// <summary>
    /// Copies a rational NURBS surface. Control points go row by row in U, so point (u, v) lands at
    /// index u·countV+v, and each point is divided by its weight.
    /// </summary>
    public static OdGeNurbSurface ToOdNurbSurface(NurbsSurf e)
    {
        OdGePoint3dArray controlPoints = new OdGePoint3dArray();
        OdGeDoubleArray weights = new OdGeDoubleArray();

        int countU = e.ControlPoints.GetLength(0);
        int countV = e.ControlPoints.GetLength(1);

        for (int u = 0; u < countU; u++)
        {
            for (int v = 0; v < countV; v++)
            {
                Point4D point = e.ControlPoints[u, v];
                controlPoints.Add(new OdGePoint3d(point.X / point.W, point.Y / point.W, point.Z / point.W));
                weights.Add(point.W);
            }
        }

        OdGeKnotVector knotsU = new OdGeKnotVector();
        for (int i = 0; i < e.KnotVectorU.Length; i++)
            knotsU.append(e.KnotVectorU[i]);

        OdGeKnotVector knotsV = new OdGeKnotVector();
        for (int i = 0; i < e.KnotVectorV.Length; i++)
            knotsV.append(e.KnotVectorV[i]);

        OdGeNurbSurface surface = new OdGeNurbSurface();
        surface.set(e.DegreeU, e.DegreeV, 17, 17, countU, countV, controlPoints, weights, knotsU, knotsV);
        GC.SuppressFinalize(surface);

        return surface;
    }

    /// <summary>
    /// Converts an edge curve to an OdGe 3D curve. The first matching type wins. Composites are
    /// converted one segment at a time, and an unknown type gives null.
    /// </summary>
    public static OdGeCurve3d ToOdCurve3d(ICurve e)
    {
        if (e == null)
            return null;

        // Arcs and circles become circular elliptic arcs with equal radii. A circle gets the full
        // 0 to 2π range, and an arc keeps its own domain.
        Arc arc = e as Arc;
        if (arc != null)
            return new OdGeEllipArc3d(ToOdPoint3d(arc.Center), ToOdVector3d(arc.Plane.AxisX), ToOdVector3d(arc.Plane.AxisY), arc.Radius, arc.Radius, arc.Domain.Low, arc.Domain.High);

        Circle circle = e as Circle;
        if (circle != null)
            return new OdGeEllipArc3d(ToOdPoint3d(circle.Center), ToOdVector3d(circle.Plane.AxisX), ToOdVector3d(circle.Plane.AxisY), circle.Radius, circle.Radius, 0, 2 * Math.PI);

        Curve curve = e as Curve;
        if (curve != null)
        {
            OdGePoint3dArray nurbsPoints = new OdGePoint3dArray(curve.ControlPoints.Length);
            OdGeDoubleArray weights = new OdGeDoubleArray(curve.ControlPoints.Length);

            for (int i = 0; i < curve.ControlPoints.Length; i++)
            {
                Point4D point4D = curve.ControlPoints[i];
                double weight = point4D.W;
                nurbsPoints.Add(new OdGePoint3d(point4D.X / weight, point4D.Y / weight, point4D.Z / weight));
                weights.Add(weight);
            }

            OdGeKnotVector xknots = new OdGeKnotVector();
            for (int i = 0; i < curve.KnotVector.Length; i++)
                xknots.append(curve.KnotVector[i]);

            return new OdGeNurbCurve3d(curve.Degree, xknots, nurbsPoints, weights, false);
        }

        EllipticalArc ellipticalArc = e as EllipticalArc;
        if (ellipticalArc != null)
            return new OdGeEllipArc3d(ToOdPoint3d(ellipticalArc.Center), ToOdVector3d(ellipticalArc.Plane.AxisX), ToOdVector3d(ellipticalArc.Plane.AxisY), ellipticalArc.RadiusX, ellipticalArc.RadiusY, ellipticalArc.Domain.Low, ellipticalArc.Domain.High);

        Ellipse ellipse = e as Ellipse;
        if (ellipse != null)
            return new OdGeEllipArc3d(ToOdPoint3d(ellipse.Center), ToOdVector3d(ellipse.Plane.AxisX), ToOdVector3d(ellipse.Plane.AxisY), ellipse.RadiusX, ellipse.RadiusY, 0, 2 * Math.PI);

        Line line = e as Line;
        if (line != null)
            return new OdGeLineSeg3d(ToOdPoint3d(line.StartPoint), ToOdPoint3d(line.EndPoint));

        CompositeCurve composite = e as CompositeCurve;
        // Each segment is converted on its own and its finalizer is suppressed, as is the array's,
        // before they are combined into one composite.
        if (composite != null)
        {
            OdGeCurve3dPtrArray segments = new OdGeCurve3dPtrArray();
            foreach (ICurve segment in composite.CurveList)
            {
                OdGeCurve3d odSegment = ToOdCurve3d(segment);
                GC.SuppressFinalize(odSegment);
                segments.Add(odSegment);
            }
            GC.SuppressFinalize(segments);
            return new OdGeCompositeCurve3d(segments);
        }

        return null;
    }

    /// <summary>
    /// Without ACIS export the surface is tessellated into a Smooth mesh. With it, the surface is
    /// converted to a brep, built into an ACIS body and written as an OdDbSurface. A null body
    /// writes nothing.
    /// </summary>
    public static void WriteSurface(Surface e, DbWriteContext data)
    {
        if (!data.ExportAsAcisSolid)
        {
            WriteMesh(e.ConvertToMesh(0.0, 0.0, Mesh.natureType.Smooth, false), data);
            return;
        }

        OdRxObject output = CreateOdModeler(e.ConvertToBrep(), data);
        if (output != null)
        {
            OdDbSurface dwgSurface = OdDbSurface.createObject();
            dwgSurface.setBody(OdRxObject.getCPtr(output).Handle);

            dwgSurface.setDatabaseDefaults(data.DatabaseDefaults);
            data.Db.appendOdDbEntity(dwgSurface);

            EntityConversions.WriteEntityAttributes(e, dwgSurface, data);
        }
    }

    /// <summary>
    /// Expands nested composite curves depth first, keeping the order, so the result holds no
    /// CompositeCurve.
    /// </summary>
    private static IList<Entity> FlattenCurves(CompositeCurve e)
    {
        List<Entity> curves = new List<Entity>();
        foreach (ICurve curve in e.CurveList)
        {
            if (curve is CompositeCurve)
                curves.AddRange(FlattenCurves((CompositeCurve)curve));
            else
                curves.Add((Entity)curve);
        }
        return curves;
    }

    /// <summary>
    /// Adds a straight closing edge from the curve's end back to its start when the contour is not
    /// already closed, so each hatch loop is a closed boundary.
    /// </summary>
    private static void CloseLoop(Transformation transform, EdgeArray edges, ICurve curve)
    {
        bool closed = true;
        // Arcs and circles count as closed when their domain spans 2π within 1e-6. Other curves
        // compare start and end points with ==.
        if (curve is Arc)
        {
            Arc arc = curve as Arc;
            closed = Math.Abs(arc.Domain.High - arc.Domain.Low - 2 * Math.PI) < 1e-6;
        }
        else if (curve is Circle)
        {
            Circle circle = curve as Circle;
            closed = Math.Abs(circle.Domain.High - circle.Domain.Low - 2 * Math.PI) < 1e-6;
        }
        else
        {
            closed = curve.StartPoint == curve.EndPoint;
        }

        // The closing segment goes through the same 2D transform as the other edges.
        if (!closed)
        {
            OdGeCurve2d closingSegment = new OdGeCurve2d(OdGeEntity2d.getCPtr(ToLineSeg2d(transform, curve.EndPoint, curve.StartPoint).copy()).Handle, false);
            edges.Add(closingSegment);
        }
    }

    /// <summary>
    /// An explicit XRefPath wins. Otherwise the path is directory, name and extension joined as
    /// given, so "out/", "Part" and ".dwg" give "out/Part.dwg".
    /// </summary>
    public static string ResolveXRefPath(BlockEx e, string directory, string name, string extension)
    {
        if (!string.IsNullOrEmpty(e.XRefPath))
            return e.XRefPath;

        return directory + name + extension;
    }

    /// <summary>
    /// Writes a BlockEx in ExternalReferenceOverwrite mode to its own DWG file. The block's
    /// entities are copied to the origin, and blocks, layers, text styles and line types are
    /// renamed to short names for the write and restored afterwards.
    /// </summary>
    public static void WriteExternalBlock(Block e, Dictionary<string, string> nameMap, string flattenedBlockName, string xrefDwg, WriteAutodesk.versionType version, string description, double unitsFactor, LayerKeyedCollection layers, BlockKeyedCollection blocks, TextStyleKeyedCollection textStyles, LineTypeKeyedCollection lineTypes, MaterialKeyedCollection materials, attributeReferenceVisibilityType visibility, bool exportHiddenLines)
    {
        if (e is BlockEx && ((BlockEx)e).ExportMode == WriteAutodesk.blockExportType.ExternalReferenceOverwrite)
        {
            int prefixLength = flattenedBlockName.Length;
            // flatPart is the flattened name without its last character. For "Outer$" (length 6)
            // it is "Outer".
            string flatPart = flattenedBlockName.Substring(0, prefixLength - 1);

            Dictionary<string, string> subRenameBlocks = new Dictionary<string, string>();
            Dictionary<string, string> restoreBlocks = new Dictionary<string, string>();
            Dictionary<string, string> subRenameLayers = new Dictionary<string, string>();
            Dictionary<string, string> subRenameTextStyles = new Dictionary<string, string>();
            Dictionary<string, string> restoreTextStyles = new Dictionary<string, string>();
            Dictionary<string, string> subRenameLineTypes = new Dictionary<string, string>();
            Dictionary<string, string> restoreLineTypes = new Dictionary<string, string>();

            LayerKeyedCollection subBlockLayers = WriteDatabase.GetUsedLayers(flatPart, flattenedBlockName, layers, blocks, e.Entities, out subRenameLayers);

            List<Entity> tempEntities = new List<Entity>();
            for (int i = 0; i < e.Entities.Count; i++)
            {
                Entity e2 = (Entity)e.Entities[i].Clone();
                // The clones are shifted by −BasePoint, so the block's base point lands at the
                // origin of the separate file.
                e2.Translate(-e.BasePoint.X, -e.BasePoint.Y, -e.BasePoint.Z);
                tempEntities.Add(e2);
            }

            BlockKeyedCollection subBlockBlocks = WriteDatabase.GetUsedBlocks(e, flatPart, blocks, e.Entities);
            // Names longer than the prefix length lose that prefix for the separate file.
            // restoreBlocks holds the reverse mapping for the restore step.
            BuildShortNames<Block>(subBlockBlocks, prefixLength, subRenameBlocks, restoreBlocks);
            MaterialKeyedCollection subMats = materials;

            TextStyleKeyedCollection subBlockTextStyles = WriteDatabase.GetUsedTextStyles<TextStyleKeyedCollection, TextStyle>(flatPart, flattenedBlockName, textStyles);
            BuildShortNames<TextStyle>(subBlockTextStyles, prefixLength, subRenameTextStyles, restoreTextStyles);

            // Line types are gathered with the same generic helper as text styles, using the line
            // type collection.
            LineTypeKeyedCollection subBlockLinePatterns = WriteDatabase.GetUsedTextStyles<LineTypeKeyedCollection, LinePattern>(flatPart, flattenedBlockName, lineTypes);
            BuildShortNames<LinePattern>(subBlockLinePatterns, prefixLength, subRenameLineTypes, restoreLineTypes);

            ReplaceNames(tempEntities, ref subBlockBlocks, subBlockLayers, ref subBlockTextStyles, ref subBlockLinePatterns, subRenameBlocks, subRenameLayers, subRenameTextStyles, subRenameLineTypes);

            // A separate writer creates the external file with the given version, description,
            // units factor and hidden-line setting.
            WriteAutodesk wd = new WriteAutodesk(xrefDwg, version, description, unitsFactor, exportHiddenLines, false, lineWeightUnitsType.Default, false);
            wd.SetBlocks(blocks);
            try
            {
                wd.WriteEntities(nameMap, flatPart, tempEntities, subBlockLayers, subBlockBlocks, subBlockTextStyles, subBlockLinePatterns, subMats, e.Units, visibility, null, null);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Names are mapped back in finally, so a failed write still undoes the renaming on
                // the shared collections.
                ReplaceNames(tempEntities, ref subBlockBlocks, subBlockLayers, ref subBlockTextStyles, ref subBlockLinePatterns, restoreBlocks, subRenameLayers, restoreTextStyles, restoreLineTypes);
            }
        }
    }

    /// <summary>
    /// Applies one set of name maps to entities, blocks, text styles and line types, and then to
    /// the line type name of each listed layer.
    /// </summary>
    private static void ReplaceNames(List<Entity> entities, ref BlockKeyedCollection blocks, IList<Layer> layers, ref TextStyleKeyedCollection textStyles, ref LineTypeKeyedCollection lineTypes, Dictionary<string, string> blockNames, Dictionary<string, string> layerNames, Dictionary<string, string> textStyleNames, Dictionary<string, string> lineTypeNames)
    {
        // Block names are replaced first, and the blocks collection can be swapped for a renamed
        // one before the other maps use it.
        devDept.Eyeshot.EntityList.ReplaceBlockNames(blockNames, entities, ref blocks);
        RemapNames<LayerKeyedCollection, Layer>(layerNames, entities, blocks, new NameMapper(ReadAutodesk.RemapEntityLayers));
        RemapNames<TextStyleKeyedCollection, TextStyle>(textStyleNames, entities, blocks, new NameMapper(ReadAutodesk.RemapEntityTextStyles), ref textStyles);
        RemapNames<LineTypeKeyedCollection, LinePattern>(lineTypeNames, entities, blocks, new NameMapper(ReadAutodesk.RemapEntityLineTypes), ref lineTypes);

        // A layer with a non-empty line type name needs that name as a key in lineTypeNames, or
        // the dictionary indexer throws.
        foreach (Layer layer in layers)
        {
            if (!string.IsNullOrEmpty(layer.LineTypeName))
                layer.LineTypeName = lineTypeNames[layer.LineTypeName];
        }
    }

    /// <summary>
    /// Maps each key longer than prefixLength to the key without its first prefixLength characters,
    /// in both directions. With prefixLength 6, "Outer$Bolt" maps to "Bolt". Two keys with the same
    /// short name make Add throw.
    /// </summary>
    private static void BuildShortNames<T>(EyeshotKeyedCollection<T> items, int prefixLength, Dictionary<string, string> names, Dictionary<string, string> reverseNames) where T : IKeyedCollectionItem<T>
    {
        foreach (T item in items)
        {
            string key = item.GetKey();
            if (key.Length > prefixLength)
            {
                string shortName = key.Substring(prefixLength);
                names.Add(key, shortName);
                reverseNames.Add(shortName, key);
            }
        }
    }

    /// <summary>
    /// Same mapping as the keyed-collection overload, for a plain dictionary.
    /// </summary>
    private static void BuildShortNames<T>(Dictionary<string, T> items, int prefixLength, Dictionary<string, string> names, Dictionary<string, string> reverseNames) where T : class
    {
        foreach (KeyValuePair<string, T> pair in items)
        {
            if (pair.Key.Length > prefixLength)
            {
                string shortName = pair.Key.Substring(prefixLength);
                names.Add(pair.Key, shortName);
                reverseNames.Add(shortName, pair.Key);
            }
        }
    }

    /// <summary>
    /// Runs the mapper on the given entities and also on the entities of each BlockEx marked
    /// NoExport, since those blocks are written inline with the renamed names.
    /// </summary>
    private static void RemapNames<T, Q>(Dictionary<string, string> names, IList<Entity> entities, BlockKeyedCollection blocks, NameMapper mapper) where T : EyeshotKeyedCollection<Q>, new() where Q : IKeyedCollectionItem<Q>
    {
        mapper(names, entities);

        if (blocks != null)
        {
            foreach (Block block in blocks)
            {
                BlockEx blockEx = block as BlockEx;
                if (blockEx != null && blockEx.ExportMode == WriteAutodesk.blockExportType.NoExport)
                    mapper(names, block.Entities);
            }
        }
    }

    /// <summary>
    /// Renames as <see cref="RemapNames{T, Q}(Dictionary{string, string}, IList{Entity}, BlockKeyedCollection, NameMapper)"/>
    /// does, and also the items of <paramref name="collection"/> the map names; collection takes a
    /// collection of the renamed items.
    /// </summary>
    private static void RemapNames<T, Q>(Dictionary<string, string> names, IList<Entity> entities, BlockKeyedCollection blocks, NameMapper mapper, ref T collection) where T : EyeshotKeyedCollection<Q>, new() where Q : IKeyedCollectionItem<Q>
    {
        RemapNames<T, Q>(names, entities, blocks, mapper);

        if (collection == null)
            return;

        // Items are renamed in place with SetKey and collected into a new collection, which
        // replaces the caller's reference. Items with no entry in the map keep their key.
        T renamed = new T();
        foreach (Q item in collection)
        {
            string newName;
            if (names.TryGetValue(item.GetKey(), out newName))
                item.SetKey(newName);
            renamed.Add(item);
        }
        collection = renamed;
    }

    /// <summary>
    /// Writes a non-associative hatch. Each contour becomes a loop in the hatch plane's XY
    /// coordinates, and the hatch is then moved by the region's matrix.
    /// </summary>
    public static void WriteHatch(HatchRegion e, DbWriteContext data)
    {
        using (OdDbHatch dwgHatch = OdDbHatch.createObject())
        {
            dwgHatch.setDatabaseDefaults(data.DatabaseDefaults);
            dwgHatch.setAssociative(false);

            // A missing or unknown pattern name falls back to the same default predefined pattern,
            // and only a recognized name gets the scale and angle. The angle is converted from
            // degrees.
            if (string.IsNullOrEmpty(e.HatchName))
            {
                dwgHatch.setPattern(OdDbHatch.HatchPatternType.kPreDefined, StringResolver.GetString(-328818654));
            }
            else
            {
                string patternName = HatchRegion.PredefinedHatchNames.Contains(e.HatchName) ? e.HatchName : StringResolver.GetString(-328818654);
                dwgHatch.setPattern(OdDbHatch.HatchPatternType.kPreDefined, patternName);
                if (patternName != StringResolver.GetString(-328818654))
                {
                    dwgHatch.setPatternScale(e.HatchScale);
                    dwgHatch.setPatternAngle(Utility.DegToRad(e.HatchAngle));
                }
            }

            dwgHatch.setHatchStyle(OdDbHatch.HatchStyle.kNormal);

            // The hatch color is set from the region's RGB color.
            Color color = e.Color;
            OdCmColor hatchColor = new OdCmColor();
            hatchColor.setRGB(color.R, color.G, color.B);
            dwgHatch.setColor(hatchColor);

            // Contours are rotated from the hatch plane into XY, so only their X and Y are kept
            // for the 2D loops.
            Transformation transform = new Transformation();
            transform.Rotation(e.Plane, Plane.XY);

            for (int i = 0; i < e.ContourList.Count; i++)
            {
                if (e.ContourList[i] is CompositeCurve)
                {
                    // Composite contours become loops of edges, type 0. Linear paths become
                    // polyline loops, type 3, with zero bulges. Any other curve becomes a loop of
                    // one edge.
                    int loopType = 0;
                    EdgeArray edges = new EdgeArray();
                    foreach (Entity segment in FlattenCurves((CompositeCurve)e.ContourList[i]))
                    {
                        // A linear path inside a composite adds one straight edge per pair of
                        // consecutive vertices. Four vertices give three edges.
                        if (segment is LinearPath)
                        {
                            LinearPath path = (LinearPath)segment;
                            for (int j = 0; j < path.Vertices.Length - 1; j++)
                            {
                                OdGeCurve2d edge = new OdGeCurve2d(OdGeEntity2d.getCPtr(ToLineSeg2d(transform, path.Vertices[j], path.Vertices[j + 1]).copy()).Handle, false);
                                edges.Add(edge);
                            }
                        }
                        else
                        {
                            OdGeCurve2d edge = new OdGeCurve2d(OdGeEntity2d.getCPtr(ToOdGeCurve2d((ICurve)segment, transform).copy()).Handle, false);
                            edges.Add(edge);
                        }
                    }
                    // The closing test looks at the whole composite contour, not at its last
                    // piece.
                    CloseLoop(transform, edges, e.ContourList[i]);
                    dwgHatch.appendLoop(loopType, edges);
                }
                else if (e.ContourList[i] is LinearPath)
                {
                    LinearPath path = (LinearPath)e.ContourList[i];
                    int loopType = 3;
                    OdGePoint2dArray vertices = new OdGePoint2dArray();
                    OdGeDoubleArray bulges = new OdGeDoubleArray();
                    for (int j = 0; j < path.Vertices.Length; j++)
                    {
                        Point3D pt = transform * path.Vertices[j];
                        vertices.Add(new OdGePoint2d(pt.X, pt.Y));
                        bulges.Add(0);
                    }
                    // When the last vertex differs from the first, the first is repeated, so the
                    // polyline loop is closed. A closed square of five vertices adds nothing, and
                    // an open one of four gets a fifth.
                    if (path.Vertices[path.Vertices.Length - 1] != path.Vertices[0])
                    {
                        Point3D first = transform * path.Vertices[0];
                        vertices.Add(new OdGePoint2d(first.X, first.Y));
                        bulges.Add(0);
                    }
                    dwgHatch.appendLoop(loopType, vertices, bulges);
                }
                else
                {
                    int loopType = 0;
                    EdgeArray edges = new EdgeArray();
                    OdGeCurve2d edge = new OdGeCurve2d(OdGeEntity2d.getCPtr(ToOdGeCurve2d(e.ContourList[i], transform).copy()).Handle, false);
                    edges.Add(edge);
                    CloseLoop(transform, edges, e.ContourList[i]);
                    dwgHatch.appendLoop(loopType, edges);
                }
            }

            // The hatch is appended after all loops are built and is transformed afterwards, so
            // the loops end up in the region's plane.
            data.Db.appendOdDbEntity(dwgHatch);
            dwgHatch.transformBy(EntityConversions.ToOdGeMatrix3d(e));
            EntityConversions.WriteEntityAttributes(e, dwgHatch, data);
        }
    }

    /// <summary>
    /// Converts one boundary curve to a 2D OdGe curve after applying t. The first matching type
    /// wins, and any type not listed throws an EyeshotException.
    /// </summary>
    private static OdGeCurve2d ToOdGeCurve2d(ICurve e, Transformation t)
    {
        if(e is Arc)
            return ArcToCurve2d((Arc)e, t);
        if(e is Circle)
            return CircleToCurve2d((Circle)e, t);
        if (e is Line)
            return LineToCurve2d((Line) e, t);
        if(e is Ellipse)
            return EllipseToCurve2d((Ellipse) e, t);
        if (e is Curve)
            return CurveToCurve2d((Curve) e, t);

        throw new EyeshotException(StringResolver.GetString(-328813476));
    }

    private static OdGeCurve2d CurveToCurve2d(Curve e, Transformation t)
    {
        int i = 0;
        OdGeKnotVector xknots = new OdGeKnotVector();
        foreach (double knot in e.KnotVector) xknots.append(knot);

        OdGePoint2dArray nurbsPoints = new OdGePoint2dArray(e.ControlPoints.Length);
        OdGeDoubleArray weights = new OdGeDoubleArray(e.ControlPoints.Length);

        for (i = 0; i < e.ControlPoints.Length; i++)
        {
            // Weights are kept for rational curves. Each control point is cast to Point3D and
            // transformed by t, and only X and Y are kept.
            weights.Insert(i, e.ControlPoints[i].W);

            //Transform
            Point3D transformedPoint = t * (Point3D)e.ControlPoints[i];

            nurbsPoints.Insert(i, new OdGePoint2d(transformedPoint.X, transformedPoint.Y));
        }
        
        OdGeNurbCurve2d outcurve;
        // Only rational curves pass the weight array. Non-rational ones use the unweighted
        // constructor.
        if (e.IsRational)
            outcurve = new OdGeNurbCurve2d(e.Degree, xknots, nurbsPoints, weights, false);
        else
            outcurve = new OdGeNurbCurve2d(e.Degree, xknots, nurbsPoints, false);
        return outcurve;
    }

    public static OdGeCurve2d LineToCurve2d(Line e, Transformation t)
    {
        return ToLineSeg2d(t, e.StartPoint, e.EndPoint);
    }

    /// <summary>
    /// Both end points are transformed and their Z dropped, giving a 2D segment.
    /// </summary>
    internal static OdGeCurve2d ToLineSeg2d(Transformation t, Point3D startPoint, Point3D endPoint)
    {
        Point3D tempStart = t * startPoint;
        Point3D tempEnd = t * endPoint;
        return new OdGeLineSeg2d(new OdGePoint2d(tempStart.X, tempStart.Y), new OdGePoint2d(tempEnd.X, tempEnd.Y));
    }

    /// <summary>
    /// A nearly full arc, within 1e-6 of 2π, is handed to CircleToCurve2d. A smaller arc becomes a
    /// three-point arc through its transformed start, mid-parameter point and end.
    /// </summary>
    public static OdGeCurve2d ArcToCurve2d(Arc e, Transformation t)
    {
        if (e.Domain.Length > (2 * Math.PI - 1e-6))
            return CircleToCurve2d(new Circle(e.Plane, e.Center, e.Radius), t);

        Point3D tempStart = t * e.StartPoint;
        Point3D tempEnd = t * e.EndPoint;
        Point3D tempMid = t * e.PointAt(e.Domain.Mid);
        return new OdGeCircArc2d(new OdGePoint2d(tempStart.X, tempStart.Y), 
                                 new OdGePoint2d(tempMid.X, tempMid.Y), 
                                 new OdGePoint2d(tempEnd.X, tempEnd.Y));
    }

    /// <summary>
    /// The center is transformed. The radius is used as is, and the angles run over a full turn.
    /// </summary>
    public static OdGeCurve2d CircleToCurve2d(Circle e, Transformation t)
    {
        OdGeCircArc2d circ = new OdGeCircArc2d();
        
        Point3D tempCenter = t * e.Center;
        circ.setCenter(new OdGePoint2d(tempCenter.X, tempCenter.Y));
        
        circ.setRadius(e.Radius);
        circ.setAngles(0, 2 * Math.PI);

        return circ;
    }

    /// <summary>
    /// The plane's X and Y axes are transformed as the major and minor axis directions, and
    /// RadiusX, RadiusY and the domain are passed unchanged.
    /// </summary>
    public static OdGeCurve2d EllipseToCurve2d(Ellipse e, Transformation t)
    {
        Point3D center = t * e.Center;
        Vector3D majorAxis = t * e.Plane.AxisX;
        Vector3D minorAxis = t * e.Plane.AxisY;
        OdGeEllipArc2d ell = new OdGeEllipArc2d(
            new OdGePoint2d(center.X, center.Y),
            new OdGeVector2d(majorAxis.X, majorAxis.Y),
            new OdGeVector2d(minorAxis.X, minorAxis.Y),
            e.RadiusX, e.RadiusY, e.Domain.t0, e.Domain.t1);

        return ell;
    }

    /// <summary>
    /// Renames items in a list of entities through a name map. RemapNames runs one of these for
    /// each kind of name: layers, text styles or line types.
    /// </summary>
    private delegate void NameMapper(Dictionary<string, string> names, IList<Entity> entities);

    #endregion

    #endregion
}
