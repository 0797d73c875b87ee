/*
 * Converts Teigha OdDb entities into Eyeshot entities. ReadEntity is the entry point: it drops
 * entities whose layer is not in LayersToLoad, picks a converter by runtime type in an else-if
 * chain, and collects what that converter returns. If a result has no EntityData, ReadEntity
 * stamps it with the source entity's handle. Converters hand back a single entity, a list
 * (hatches, viewports, extruded surfaces with draft) or a set of copies (MInsert, MLine);
 * AppendBlockEntities stamps each copy with the handle. Problems are written to the shared
 * errorLog StringBuilder rather than thrown out of ReadEntity, and most converters finish with
 * ApplyEntityProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Teigha.Core;
using Teigha.TD;
using devDept.Geometry;
using devDept.Graphics;
using OdGeVector2d = Teigha.Core.OdGeVector2d;
using OdGePoint2d = Teigha.Core.OdGePoint2d;
using OdGePoint3d = Teigha.Core.OdGePoint3d;
using OdGeVector3d = Teigha.Core.OdGeVector3d;
using Size = System.Drawing.Size;

namespace devDept.Eyeshot.Translators
{
    public partial class ReadAutodesk : ReadFileAsyncWithDrawings
    {
        /// <summary>
        /// Returns an empty list when the layer is filtered out, the type is unsupported, the
        /// converter yields null or conversion throws; otherwise the list holds one entity or the
        /// several produced by exploding. ReadExtrudedSurface calls it again for the sweep curve,
        /// so it also serves as the recursion point for nested entities.
        /// </summary>
        protected virtual IEnumerable<devDept.Eyeshot.Entities.Entity> ReadEntity(OdDbEntity acadEnt, ReadEntityData data)
        {
            devDept.Eyeshot.Entities.Entity entityToAdd;
            List<devDept.Eyeshot.Entities.Entity> explodedEntities = new List<devDept.Eyeshot.Entities.Entity>();
            // Filled only by converters that produce several entities; it is consulted only when
            // entityToAdd stays null.
            List<devDept.Eyeshot.Entities.Entity> explodedEntitiesSurface = null;

            entityToAdd = null;

            // A null LayersToLoad means every layer is loaded; otherwise only entities whose layer
            // name is in the set pass.
            if (LayersToLoad != null && !LayersToLoad.Contains(acadEnt.layer()))
                return explodedEntities;

            // The else-if order matters: a derived type must be tested before any base type, or
            // the base branch would catch it first. OdDbTable comes before OdDbBlockReference for
            // this reason, since CreateTable casts the table to OdDbBlockReference.
            try
            {
                if (acadEnt is OdDbPoint)
                {
                    entityToAdd = ReadPoint(acadEnt, data);
                }
                else if (acadEnt is OdDbLine)
                {
                    entityToAdd = ReadLine(acadEnt, data);
                }
                else if (acadEnt is OdDbXline)
                {
                    entityToAdd = ReadXline(acadEnt, data);
                }
                else if (acadEnt is OdDbArc)
                {
                    entityToAdd = ReadArc(acadEnt, data);
                }
                else if (acadEnt is OdDbCircle)
                {
                    entityToAdd = ReadCircle(acadEnt, data);
                }
                else if (acadEnt is OdDbEllipse)
                {
                    entityToAdd = ReadEllipse(acadEnt, data);
                }
                else if (acadEnt is OdDbAttributeDefinition)
                {
                    entityToAdd = CreateAttribute(acadEnt, data);
                }
                else if (acadEnt is OdDbText)
                {
                    entityToAdd = ReadText(acadEnt, data);
                }
                else if (acadEnt is OdDbMText)
                {
                    entityToAdd = ReadMultilineText(acadEnt, data);
                }
                else if (acadEnt is OdDbLeader)
                {
                    entityToAdd = ConvertLeader(acadEnt, data);
                }
                else if (acadEnt is OdDbMLeader)
                {
                    entityToAdd = ExplodeEntityGeometryAlt(acadEnt, data);
                }
                else if (acadEnt is OdDbFcf)
                {
                    entityToAdd = ExplodeEntityGeometry(acadEnt, data);
                }
                else if (acadEnt is OdDbPolyline)
                {
                    entityToAdd = ConvertPolylineToEntity(acadEnt, 2, data, null);
                }
                else if (acadEnt is OdDb2dPolyline)
                {
                    entityToAdd = Convert2dPolylineToEntity(acadEnt, 3, data);
                }
                else if (acadEnt is OdDb3dPolyline)
                {
                    entityToAdd = Convert3dPolyline(acadEnt, data);
                }
                else if (acadEnt is OdDbSpline)
                {
                    entityToAdd = ConvertSpline(acadEnt, data);
                }
                else if (acadEnt is OdDbFace)
                {
                    entityToAdd = ConvertFace(acadEnt, data);
                }
                else if (acadEnt is OdDbPolyFaceMesh)
                {
                    entityToAdd = ConvertPolyFaceMesh(acadEnt, data);
                }
                else if (acadEnt is OdDbPolygonMesh)
                {
                    entityToAdd = ConvertPolygonMesh(acadEnt, data);
                }
                else if (acadEnt is OdDbMInsertBlock)
                {
                    /* Must be placed before OdDbBlockReference check*/
                    return AppendBlockEntities(acadEnt, explodedEntities, ReadMInsertBlock(acadEnt, data));
                }
                else if (acadEnt is OdDbTable)
                {
                    entityToAdd = CreateTable(acadEnt, data);
                }
                else if (acadEnt is OdDbBlockReference)
                {
                    entityToAdd = ConvertBlockReference(acadEnt, data);
                }
                else if (acadEnt is OdDbRotatedDimension)
                {
                    entityToAdd = ConvertRotatedDimension(acadEnt, data);
                }
                else if (acadEnt is OdDbAlignedDimension)
                {
                    entityToAdd = ConvertAlignedDimension(acadEnt, data);
                }
                else if (acadEnt is OdDbOrdinateDimension)
                {
                    entityToAdd = ConvertOrdinateDimension(acadEnt, data);
                }
                else if (acadEnt is OdDbRadialDimension)
                {
                    entityToAdd = ConvertRadialDimension(acadEnt, data);
                }
                else if (acadEnt is OdDbDiametricDimension)
                {
                    entityToAdd = ConvertDiametricDimension(acadEnt, data);
                }
                else if (acadEnt is OdDb3PointAngularDimension)
                {
                    entityToAdd = ConvertAngularDimension3Point(acadEnt, data);
                }
                else if (acadEnt is OdDb2LineAngularDimension)
                {
                    entityToAdd = ConvertAngularDimension2Line(acadEnt, data);
                }
                else if (acadEnt is OdDbSolid)
                {
                    entityToAdd = ReadSolidEntity(acadEnt, data, errorLog);
                }
                else if (acadEnt is OdDb3dSolid)
                {
                    entityToAdd = ReadBrepWithFiller(acadEnt, data);
                }
                else if (acadEnt is OdDbNurbSurface)
                {
                    entityToAdd = ImportBrepEntity(acadEnt, data);
                }
                else if (acadEnt is OdDbLoftedSurface)
                {
                    entityToAdd = ReadBrepEntity(acadEnt, data);
                }
                else if (acadEnt is OdDbRegion)
                {
                    entityToAdd = ImportBrep(acadEnt, data);
                }
                else if (acadEnt is OdDbMline)
                {
                    return AppendBlockEntities(acadEnt, explodedEntities, ReadMLine(acadEnt, data));
                }
                else if (acadEnt is OdDbHatch)
                {
                    // With hatchImportType.Skip the hatch produces nothing and no log entry, so it
                    // falls through to the empty result.
                    if (data.hatchImportMode != hatchImportType.Skip)
                        explodedEntitiesSurface = ReadHatch(acadEnt, data);
                }
                else if (acadEnt is OdDbProxyEntity)
                {
                    // Proxies are dropped silently when data.skipProxies is set.
                    if (!data.skipProxies)
                        entityToAdd = ReadExplodedGeometry(acadEnt, data);
                }
                else if (acadEnt is OdDbSubDMesh)
                {
                    entityToAdd = ReadSubDMesh(acadEnt, data);
                }
                else if (acadEnt is OdDbWipeout)
                {
                    // Wipeouts are recognised but only logged; the message carries the handle so
                    // the object can be found in the drawing.
                    errorLog.AppendLine(string.Format("Entity type {0} not supported. Handle={1}", acadEnt.GetType(), GetHandleString(acadEnt)));
                }
                else if (acadEnt is OdDbRasterImage)
                {
                    entityToAdd = ReadRasterImage(acadEnt, data, errorLog);
                }
                else if (acadEnt is OdDbBody)
                {
                    entityToAdd = ReadBrepWithFiller(acadEnt, data);
                }
                else if (acadEnt is OdDbExtrudedSurface)
                {
                    // An extruded surface may fill either output, a list of surfaces or a single
                    // mesh, so both are passed by ref.
                    ReadExtrudedSurface(acadEnt, data, ref explodedEntitiesSurface, ref entityToAdd);
                }
                else if (acadEnt is OdDbSurface)
                {
                    // Reached by any OdDbSurface that none of the more specific surface branches
                    // above matched.
                    entityToAdd = ImportBrepEntity(acadEnt, data);
                }
                else if (acadEnt is OdDbViewport)
                {
                    // Returns null for the overall viewport, which leaves nothing to add.
                    explodedEntitiesSurface = ReadViewport(acadEnt, data);
                }
                else if (acadEnt is OdDbOle2Frame)
                {
                    // OLE frames are dropped silently when data.skipOleObjects is set.
                    if (!data.skipOleObjects)
                        entityToAdd = CreateOle2Frame(acadEnt, data);
                }
                else
                {
                    // Unknown types are logged with their runtime type and handle and produce an
                    // empty result.
                    errorLog.AppendLine(string.Format("Entity type {0} not supported. Handle={1}", acadEnt.GetType(), GetHandleString(acadEnt)));
                }

                // Each branch sets at most one of the two outputs; when entityToAdd is set, the
                // list is ignored.
                if (entityToAdd != null)
                {
                    // An EntityData already chosen by the converter is kept; only a null one gets
                    // the source handle, so every result can be traced back to its drawing object.
                    if (entityToAdd.EntityData == null)
                    {
                        entityToAdd.EntityData = GetHandleString(acadEnt);
                    }

                    explodedEntities.Add(entityToAdd);
                }
                else if (explodedEntitiesSurface != null)
                {
                    foreach (var e in explodedEntitiesSurface)
                    {
                        if (e.EntityData == null)
                        {
                            e.EntityData = GetHandleString(acadEnt);
                        }

                        explodedEntities.Add(e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from a converter, including a failed cast or a missing first
                // element, is logged with the handle and message. The list is still returned,
                // normally empty.
                errorLog.AppendLine(string.Format("Error reading {0}. Handle={1}", acadEnt.GetType(), GetHandleString(acadEnt)));
                errorLog.AppendLine(ex.Message);
            }

            return explodedEntities;
        }

        /// <summary>
        /// Places the frame on a world XY plane whose origin is the lower-left corner of the OLE
        /// position rectangle, sized by the frame's WCS width and height.
        /// </summary>
        private devDept.Eyeshot.Entities.Entity CreateOle2Frame(OdDbEntity e, ReadEntityData data)
        {
            OdDbOle2Frame ole = e as OdDbOle2Frame;

            OdRectangle3d r = new OdRectangle3d();
            ole.position(r);

            Plane plane = Plane.XY;
            plane.Origin = new Point3D(ToCoordinates3d(r.lowLeft));

            return new devDept.Eyeshot.Entities.Ole2Frame(plane, ole.wcsWidth(), ole.wcsHeight());
        }

        /// <summary>
        /// Builds a Table from row heights and column widths, then fills each cell with text,
        /// height, line spacing, style, alignment and merges read from the OdDbTable.
        /// </summary>
        private devDept.Eyeshot.Entities.Entity CreateTable(OdDbEntity e, ReadEntityData data)
        {
            OdDbTable table = (OdDbTable)e;

            Vector3D xVecTab = new Vector3D(VectorToCoordinates(table.direction()));

            //x comes from table.direction, while z comes from blockReference.normal (not suggested to adopt table.normal)
            Vector3D normal = new Vector3D(VectorToCoordinates(((OdDbBlockReference)table).normal()));
            // The plane's Y axis is normal × X. For example, direction (1,0,0) with normal (0,0,1)
            // gives Y = (0,1,0), a table lying on world XY.
            Plane pl = new Plane(Point3D.Origin, xVecTab, Vector3D.Cross(normal, xVecTab));
            Point3D tmpOrigin = new Point3D(ToCoordinates3d(((OdDbBlockReference)table).position()));
            pl.Origin = tmpOrigin;

            // Only bottom-to-top flow maps to Up; every other flow direction becomes Down.
            devDept.Eyeshot.Entities.Table.flowDirection columnFlow = table.flowDirection() == FlowDirection.kBtoT
                ? devDept.Eyeshot.Entities.Table.flowDirection.Up
                : devDept.Eyeshot.Entities.Table.flowDirection.Down;

            // The counts become ints for the Eyeshot table, while the Teigha per-row and
            // per-column getters take uint indices.
            int rows = (int)table.numRows();
            int cols = (int)table.numColumns();

            double[] rowHeights = new double[rows];
            for (uint row = 0; row < rows; ++row)
            {
                rowHeights[row] = table.rowHeight(row);
            }

            double[] colWidths = new double[cols];
            for (uint col = 0; col < cols; ++col)
            {
                colWidths[col] = table.columnWidth(col);
            }
            devDept.Eyeshot.Entities.Table item = new devDept.Eyeshot.Entities.Table(pl, rows, cols, rowHeights, colWidths, table.height(), columnFlow);

            item.HorzCellMargin = (table.horzCellMargin());
            item.VertCellMargin = (table.vertCellMargin());


            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    List<string> substrings;
                    double[] widthFactors;
                    // Only the first parsed run of the cell text is kept, after its formatting
                    // codes are cleaned.
                    ParseTextRuns(table.textString(row, col, OdValue.FormatOption.kFormatOptionNone), out substrings, out widthFactors);
                    item.SetTextString(row, col, CleanTextFormatting(substrings[0]));

                    double height = table.textHeight((uint)row, (uint)col);
                    item.SetTextHeight(row, col, height);
                    // Line spacing is 5/3 of the text height, so a cell with 3.0 high text gets
                    // 5.0 spacing.
                    item.SetLineSpaceDistance(row, col, height * 5.0 / 3.0);

                    // Each cell's text style record is opened read-only only to read its name.
                    OdDbTextStyleTableRecord acadTextStyle = OdDbTextStyleTableRecord.cast(table.textStyle((uint)row, (uint)col).openObject(OpenMode.kForRead, false));

                    // The name Standard maps to an empty style name, the same rule
                    // ReadMultilineText applies.
                    string textStyle = acadTextStyle.getName() == "Standard" ? string.Empty : acadTextStyle.getName();

                    item.SetStyleName(row, col, textStyle);

                    CellAlignment a = table.alignment((uint)row, (uint)col);
                    item.SetAlignment(row, col, WriteDatabase.ConvertAcadAlignment(a));

                    // Every cell of a merged range reports isMergedCell. The IsMerged check on the
                    // Eyeshot table merges the range only once, at its first cell in row-major
                    // order.
                    if (table.isMergedCell((uint)row, (uint)col))
                    {
                        if (!item.IsMerged(row, col))
                        {
                            var range = table.getMergeRange(row, col);
                            item.MergeCells(range.m_topRow, range.m_leftColumn, range.m_bottomRow, range.m_rightColumn);
                        }
                    }
                }
            }

            ApplyEntityProperties(item, (OdDbEntity)table, data);

            return item;
        }

        /// <summary>
        /// This text form of the handle is what EntityData and every error message use to identify
        /// the source object.
        /// </summary>
        private static string GetHandleString(OdDbEntity e)
        {
            return e.handle().ToString();
        }

        private void ReadExtrudedSurface(OdDbEntity e, ReadEntityData data, ref List<devDept.Eyeshot.Entities.Entity> explodedEntitiesSurface, ref devDept.Eyeshot.Entities.Entity entityToAdd)
        {
            // Rebuilds the surface by extruding its sweep curve along the sweep vector. The curve
            // is converted through ReadEntity and its first result is cast to ICurve; if that
            // yields nothing or a non-curve, the exception reaches ReadEntity's catch and the
            // entity is logged.
            var extrudedSurface = (OdDbExtrudedSurface)e;

            // SweepEntity
            var sweepEntity = (Entities.ICurve)ReadEntity(extrudedSurface.getSweepEntity(), data).First();

            // Sweep Direction
            var direction = new Vector3D(VectorToCoordinates(extrudedSurface.getSweepVec()));

            // Using the BoundingBox as a reference size, not the current view.
            OdGeExtents3d boundingBox = new OdGeExtents3d();
            e.getGeomExtents(boundingBox);
            var min = new Point3D(ToCoordinates3d(boundingBox.minPoint()));
            var max = new Point3D(ToCoordinates3d(boundingBox.maxPoint()));
            // The size passed to the extrusion is a thousandth of the extents diagonal, so a 3×4×0
            // box gives diagonal 5 and size 0.005; it scales with the object, not the view.
            var size = new Size3D(min, max).Diagonal * 0.001;

            OdDbSweepOptions sweepOptions = new OdDbSweepOptions();
            extrudedSurface.getSweepOptions(sweepOptions);
            // Only a draft angle above zero takes the surface path, which fills the list;
            // otherwise a smooth mesh is built and returned through entityToAdd.
            if (sweepOptions.draftAngle() > 0)
            {
                OdDbSweepOptions sOptions = new OdDbSweepOptions();
                extrudedSurface.getSweepOptions(sOptions);
                explodedEntitiesSurface = new List<devDept.Eyeshot.Entities.Entity>(devDept.Eyeshot.Entities.CurveExtrusion.ExtrudeAsSurface(sweepEntity, direction, (double)sOptions.draftAngle(), size));
            }
            else
            {
                entityToAdd = devDept.Eyeshot.Entities.CurveExtrusion.ExtrudeAsMesh(sweepEntity, direction, size, devDept.Eyeshot.Entities.Mesh.natureType.Smooth);
            }
        }

        /// <summary>
        /// Turns a viewport into a VectorView or RasterView. The view holds a camera looking along
        /// the viewport's view direction, placed at the viewport's center and scaled from drawing
        /// units to sheet units.
        /// </summary>
        private List<devDept.Eyeshot.Entities.Entity> ReadViewport(OdDbEntity e, ReadEntityData data)
        {
            //Skip if it's viewport 1 (main view).
            if (data.overallVportId.Equals(e.objectId())) return null;

            List<devDept.Eyeshot.Entities.Entity> explodedEntitiesSurface = new List<devDept.Eyeshot.Entities.Entity>();

            var viewport = (OdDbViewport)e;

            ViewState viewState = default(ViewState);
            viewState.Normal = new Vector3D(VectorToCoordinates(viewport.viewDirection()));
            // The normal must be unit length because it also feeds the OCS axes computed next.
            viewState.Normal.Normalize();

            #region Cerca la posizione della camera
            Vector3D y, z;

            // AutocadOCS derives two in-plane axes from the normal. The viewCenter offsets move
            // the target along them, so viewCenter (2,3) shifts it 2 along the first axis (z here)
            // and 3 along the second (y).
            Transformation.AutocadOCS(viewState.Normal, out z, out y);
            viewState.Target = new Point3D(ToCoordinates3d(viewport.viewTarget())) + viewport.viewCenter().x * z + viewport.viewCenter().y * y;  //viewCenter().x = offset su x; viewCenter().y = offset su y

            // Tilt takes the same OCS axis that carries the viewCenter Y offset.
            viewState.Tilt = new Vector3D(y.ToArray());

            #endregion

            #region Perspective
            // Only whether perspective is on is carried over. Width and height are the viewport's
            // size on the sheet and are scaled below together with its center.
            viewState.ProjectionMode = viewport.isPerspectiveOn() ? projectionType.Perspective : projectionType.Orthographic;
            double width = viewport.width();
            double height = viewport.height();
            #endregion

            // Paper and frame sizes are fixed at 100×100 for ApplyToCamera; the view's own width
            // and height are passed separately to its constructor.
            viewState.PaperSize = new System.Drawing.SizeF(100, 100);
            Size frameSize = new Size(100, 100);
            Eyeshot.Camera cameraToAdd = null;

            // crea la camera e inizializza le sue proprietà
            cameraToAdd = new Eyeshot.Camera();

            viewState.ApplyToCamera(cameraToAdd, frameSize);

            var center = new Point3D(ToCoordinates3d(viewport.centerPoint()));

            var unitType = WriteDatabase.ConvertAcadUnitType(data.database.getINSUNITS());
            var drawingCf = Utility.GetLinearUnitsConversionFactor(data.sheet.Units, unitType);
            // Scale is the viewport's custom scale times the factor from the drawing's INSUNITS to
            // the sheet units, so a custom scale of 0.5 with a factor of 10 gives 5.
            var vpScale = viewport.customScale() * drawingCf;

            // A plot scale other than 1 multiplies scale, center and size together, keeping the
            // view's proportions on the sheet.
            if (data.layoutPlotScale != 1.0)
            {
                vpScale *= data.layoutPlotScale;
                center *= data.layoutPlotScale;
                width *= data.layoutPlotScale;
                height *= data.layoutPlotScale;
            }

            Entities.View vwp;
            var visualStyle = ((OdDbVisualStyle)viewport.visualStyle().safeOpenObject(OpenMode.kForRead));
            // Wireframe and hidden styles give a VectorView. Flat, realistic or conceptual, and
            // shaded styles give a RasterView with the matching display mode; any other style
            // gives a RasterView with its default mode.
            switch (visualStyle.type())
            {
                case OdGiVisualStyle.Type.k2DWireframe:
                case OdGiVisualStyle.Type.k3DWireframe:
                case OdGiVisualStyle.Type.kHidden:
                    vwp = new Entities.VectorView(center.X, center.Y, cameraToAdd, vpScale, viewport.getDbHandle().ToString(), width, height);
                    break;
                case OdGiVisualStyle.Type.kFlat:
                case OdGiVisualStyle.Type.kFlatWithEdges:
                    vwp = new Entities.RasterView(center.X, center.Y, cameraToAdd, vpScale, viewport.getDbHandle().ToString(), width, height) { DisplayMode = displayType.Flat };
                    break;
                case OdGiVisualStyle.Type.kRealistic:
                case OdGiVisualStyle.Type.kConceptual:
                    vwp = new Entities.RasterView(center.X, center.Y, cameraToAdd, vpScale, viewport.getDbHandle().ToString(), width, height) { DisplayMode = displayType.Rendered };
                    break;
                case OdGiVisualStyle.Type.kShadedWithEdges:
                case OdGiVisualStyle.Type.kShaded:
                    vwp = new Entities.RasterView(center.X, center.Y, cameraToAdd, vpScale, viewport.getDbHandle().ToString(), width, height) { DisplayMode = displayType.Shaded };
                    break;
                default:
                    vwp = new Entities.RasterView(center.X, center.Y, cameraToAdd, vpScale, viewport.getDbHandle().ToString(), width, height);
                    break;
            }

            ApplyEntityProperties(vwp, e, data);
            explodedEntitiesSurface.Add(vwp);
            return explodedEntitiesSurface;
        }

        /// <summary>
        /// Builds a MultilineText on the entity's OCS plane, rotated by the MText rotation, from
        /// the first parsed text run with its line breaks replaced; returns null when that text is
        /// blank after trimming.
        /// </summary>
        private devDept.Eyeshot.Entities.Entity ReadMultilineText(OdDbEntity e, ReadEntityData data)
        {
            OdDbMText acadMtext = (OdDbMText)e;

            string content = acadMtext.contents();

            double textHeight = acadMtext.textHeight();

            List<string> substrings;
            double[] widthFactors;
            ParseTextRuns(content, out substrings, out widthFactors);
            substrings[0] = ReplaceLineBreaks(substrings[0]);

            double[] origin = ToCoordinates3d(acadMtext.location());
            // Spacing is factor × height × 5/3, so height 2.5 with factor 1.0 gives about 4.167.
            double lineSpaceDistance = acadMtext.lineSpacingFactor() * textHeight * 5.0 / 3.0;
            devDept.Eyeshot.Entities.Text.alignmentType alignment = WriteDatabase.GetAlignment(acadMtext.attachment());
            var rot = acadMtext.rotation();
            Point3D position = new Point3D(origin);

            // Bottom-to-top flow is expressed as an extra quarter turn of the plane.
            if (acadMtext.flowDirection() == OdDbMText.FlowDirection.kBtoT)
                rot += Math.PI / 2;

            var pl = CreateOcsPlane(VectorToCoordinates(acadMtext.normal()));
            // Rotating about the plane's own Z axis through its origin keeps the normal and turns
            // only the text direction.
            pl.Rotate(rot, pl.AxisZ, pl.Origin);

            var style = OdDbTextStyleTableRecord.cast(acadMtext.textStyle().openObject(OpenMode.kForRead, false)).getName();


            devDept.Eyeshot.Entities.MultilineText item = new devDept.Eyeshot.Entities.MultilineText(pl, position, CleanTextFormatting(substrings[0]), acadMtext.width(), textHeight, lineSpaceDistance, alignment, style != "Standard" ? style : string.Empty);
            item.RectHeight = acadMtext.height();
            // Contents keeps the unparsed contents() string alongside the cleaned TextString.
            item.Contents = acadMtext.contents();
            // Width factors are set only when the parser returned some.
            if (widthFactors != null) item.WidthFactors = widthFactors;
            ApplyEntityProperties(item, e, data);

            return item.TextString.Trim().Length > 0 ? item : null;
        }

        /// <summary>
        /// Loads the referenced image file into a Picture placed by the image's orientation
        /// vectors. A missing image definition is logged; a missing file returns null with no log
        /// entry.
        /// </summary>
        private devDept.Eyeshot.Entities.Entity ReadRasterImage(OdDbEntity e, ReadEntityData data, StringBuilder errorLog)
        {
            OdDbRasterImage asRaster = e as OdDbRasterImage;
            devDept.Eyeshot.Entities.Picture raster;
            System.Drawing.Image img = null;

            OdDbObjectId imageDefId = asRaster.imageDefId();
            if (imageDefId.isNull())
            {
                errorLog.AppendLine(string.Format("Image cannot be loaded. Handle={0}", GetHandleString(e)));
                return null;
            }
            
            var imageDef = imageDefId.openObject() as OdDbRasterImageDef;
            if (imageDef == null)
            {
                errorLog.AppendLine(string.Format("Image cannot be loaded. Handle={0}", GetHandleString(e)));
                return null;
            }

            var imagePath = imageDef.sourceFileName();
            // When the stored path does not exist, the bare file name is tried, which File.Exists
            // resolves against the current working directory.
            if (!File.Exists(imagePath))
            {
                imagePath = System.IO.Path.GetFileName(imagePath);
                if (!File.Exists(imagePath))
                    return null;
            }
            
            img = Utility.LoadBitmapWithoutLockingFile(imagePath);

            OdGePoint3d position = new OdGePoint3d();
            OdGeVector3d normal = new OdGeVector3d();
            OdGeVector3d rotation = new OdGeVector3d();

            // getOrientation fills the three objects in place. The two vectors become the plane
            // axes, and their lengths the picture's width and height, so vectors of length 40 and
            // 30 give a 40×30 picture.
            asRaster.getOrientation(position, normal, rotation);

            raster = new devDept.Eyeshot.Entities.Picture(new Plane(new Point3D(ToCoordinates3d(position)), new Vector3D(VectorToCoordinates(normal)), new Vector3D(VectorToCoordinates(rotation))), normal.length(), rotation.length(), img, false);
            raster.Lighting = false;
            ApplyEntityProperties(raster, asRaster, data);
            // The cast requires the loaded image to be a Bitmap. If any pixel is not fully opaque,
            // the entity color's alpha is set to 254 and its RGB is kept.
            if (HasTransparentPixels((System.Drawing.Bitmap)img))
                raster.Color = System.Drawing.Color.FromArgb(254, raster.Color);
            
            return raster;
        }

        /// <summary>
        /// The loop variable x walks rows and y walks columns, so GetPixel(y, x) reads column y of
        /// row x. It returns at the first pixel with alpha below 255, so a fully opaque image is
        /// read pixel by pixel at a cost of width × height.
        /// </summary>
        private static bool HasTransparentPixels(System.Drawing.Bitmap b)
        {
            for (int x = 0; x < b.Height; x++)
            {
                for (int y = 0; y < b.Width; y++)
                {
                    if (b.GetPixel(y, x).A != 255)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stamps each entity with the source handle, overwriting any EntityData it had, then
        /// appends them; a null or empty list leaves explodedEntities unchanged. It returns the
        /// list it was given, so ReadEntity can return the result directly.
        /// </summary>
        private static IEnumerable<devDept.Eyeshot.Entities.Entity> AppendBlockEntities(OdDbEntity e, List<devDept.Eyeshot.Entities.Entity> explodedEntities, IList<devDept.Eyeshot.Entities.Entity> readExplodedEnts)
        {
            if (readExplodedEnts != null && readExplodedEnts.Count > 0)
            {
                foreach (devDept.Eyeshot.Entities.Entity item in readExplodedEnts)
                {
                    item.EntityData = GetHandleString(e);
                }

                explodedEntities.AddRange(readExplodedEnts);
            }

            return explodedEntities;
        }

        /// <summary>
        /// Converts the mesh's vertices and faces to an Eyeshot Mesh of triangles. The face array
        /// holds, for each face, a vertex count followed by that many indices. The first count (3
        /// or 4) sets the stride used for every face; any other first count is logged and returns
        /// null.
        /// </summary>
        private devDept.Eyeshot.Entities.Entity ReadSubDMesh(OdDbEntity e, ReadEntityData data)
        {
            OdDbSubDMesh subD = (OdDbSubDMesh)e;
            
            int count;
            
            #region Index Triangles
            OdInt32Array faceArray = new OdInt32Array();
            subD.getFaceArray(faceArray);
            #endregion

            #region Vertices
            OdGePoint3dArray odVertices = new OdGePoint3dArray();
            subD.getVertices(odVertices);
            #endregion 

            #region Texture coords
            OdGePoint3dArray odTextureCoords = new OdGePoint3dArray();
            subD.getVertexTextureArray(odTextureCoords);
            #endregion
            
            // Vertices are deduplicated only when texture coordinates exist; otherwise the vertex
            // array is used as is.
            bool hasTexCoords = odTextureCoords.Count > 0;
            Dictionary<int, int> remap = null;

            List<IndexTriangle> indexTriangleList = new List<IndexTriangle>();

            if (hasTexCoords)
            {
                // when texture coords are defined points are not shared between faces so we have to search for double vertices
                List<Point3D> vertices = new List<Point3D>();
                remap = new Dictionary<int, int>();
                for (int j = 0; j < odVertices.Count; j++)
                {
                    var v = odVertices[j];
                    var p3 = ToPoint3D(v);

                    // IndexOf compares each vertex with every kept point, so deduplication time
                    // grows with the square of the vertex count. remap sends each original index
                    // to its kept index: vertices A, B, A give 0→0, 1→1, 2→0.
                    int index = vertices.IndexOf(p3);
                    if (index < 0)
                    {
                        vertices.Add(p3);
                        index = vertices.Count - 1;
                    }

                    remap.Add(j, index);
                }

                Point3D[] points = vertices.ToArray();
                int textureIndex = 0;
                #region Index Triangles
                switch (faceArray[0])
                {
                    case 3:
                    {
                        for (count = 0; count < faceArray.Count; count += 4)
                        {
                            // RichTriangle takes the deduplicated indices for position and also
                            // keeps the original indices, whose numbering matches odVertices.
                            indexTriangleList.Add(new RichTriangle(remap[faceArray[count + 1]],
                                remap[faceArray[count + 2]],
                                remap[faceArray[count + 3]],
                                faceArray[count + 1],
                                faceArray[count + 2],
                                faceArray[count + 3]));
                        }

                        break;
                    }
                    case 4:
                    {
                        // Each quad a,b,c,d at stride 5 splits into triangles a,b,c and a,c,d, so
                        // [4,0,1,2,3] gives (0,1,2) and (0,2,3).
                        for (count = 0; count < faceArray.Count; count += 5)
                        {
                            indexTriangleList.Add(new RichTriangle(remap[faceArray[count + 1]],
                                remap[faceArray[count + 2]],
                                remap[faceArray[count + 3]],
                                faceArray[count + 1],
                                faceArray[count + 2],
                                faceArray[count + 3]));
                            indexTriangleList.Add(new RichTriangle(remap[faceArray[count + 1]],
                                remap[faceArray[count + 3]],
                                remap[faceArray[count + 4]],
                                faceArray[count + 1],
                                faceArray[count + 3],
                                faceArray[count + 4]));
                        }

                        break;
                    }
                    default:
                    {
                        errorLog.AppendLine(string.Format("Count {0} not supported for faces", faceArray[0]));
                        return null;
                    }
                }

                devDept.Eyeshot.Entities.Mesh msh = new devDept.Eyeshot.Entities.Mesh(points, indexTriangleList);
                #endregion

                #region Texture
                // Texture coordinates keep only x and y, narrowed to float.
                System.Drawing.PointF[] textCoords = new System.Drawing.PointF[odTextureCoords.Count];
                for (textureIndex = 0; textureIndex < odTextureCoords.Count; textureIndex++)
                {
                    var p = odTextureCoords[textureIndex];
                    textCoords[textureIndex] = new System.Drawing.PointF((float)p.x, (float)p.y);
                }
                #endregion

                msh.TextureCoords = textCoords;

                ApplyEntityProperties(msh, e, data);
                return msh;
            }
            else
            {
                Point3D[] points = new Point3D[odVertices.Count];
                for (int j = 0; j < odVertices.Count; j++)
                {
                    points[j] = ToPoint3D(odVertices[j]);
                }

                #region Index Triangles
                switch (faceArray[0])
                {
                    case 3:
                    {
                        // Triangles use stride 4, a count plus three indices, so [3,0,1,2,3,2,1,4]
                        // gives (0,1,2) and (2,1,4).
                        for (count = 0; count < faceArray.Count; count += 4)
                        {
                            indexTriangleList.Add(new IndexTriangle(faceArray[count + 1],
                                faceArray[count + 2],
                                faceArray[count + 3]));
                        }

                        break;
                    }
                    case 4:
                    {
                        for (count = 0; count < faceArray.Count; count += 5)
                        {
                            indexTriangleList.Add(new IndexTriangle(faceArray[count + 1],
                                faceArray[count + 2],
                                faceArray[count + 3]));
                            indexTriangleList.Add(new IndexTriangle(faceArray[count + 1],
                                faceArray[count + 3],
                                faceArray[count + 4]));
                        }

                        break;
                    }
                    default:
                    {
                        errorLog.AppendLine(string.Format("Count {0} not supported for faces", faceArray[0]));
                        return null;
                    }
                }

                var mesh = new devDept.Eyeshot.Entities.Mesh(points, indexTriangleList);
                #endregion
                ApplyEntityProperties(mesh, e, data);
                return mesh;
            }
        }

        /// <summary>
        /// A multiline becomes a block of its exploded geometry (its parallel lines and caps).
        /// </summary>
        private IList<devDept.Eyeshot.Entities.Entity> ReadMLine(OdDbEntity e, ReadEntityData data)
        {
            return new List<devDept.Eyeshot.Entities.Entity> { ExplodeToBlockReference(data, e, "MLine", e.explodeGeometry, true) };
        }

        /// <summary>
        /// Expands a rows × columns MInsert into that many clones of one converted block reference,
        /// each translated by r row spacings and c column spacings along the OCS X and Y axes.
        /// </summary>
        private IList<devDept.Eyeshot.Entities.Entity> ReadMInsertBlock(OdDbEntity e, ReadEntityData data)
        {
            OdDbMInsertBlock asMInsert = (OdDbMInsertBlock)e;
            // Capacity is set to rows × columns up front; a zero count leaves the loops idle and
            // the list empty.
            IList<devDept.Eyeshot.Entities.Entity> lst = new List<devDept.Eyeshot.Entities.Entity>(asMInsert.rows() * asMInsert.columns());
            
            Plane pl = CreateOcsPlane(VectorToCoordinates(asMInsert.normal()));

            // The MInsert is converted once as a plain block reference, so every clone shares its
            // block, properties and insertion transform.
            devDept.Eyeshot.Entities.Entity toCopy = ConvertBlockReference(e, data);
            
            Vector3D colSpacing = new Vector3D(((Point2D)(pl.AxisX * asMInsert.columnSpacing())).ToArray());
            Vector3D rowSpacing = new Vector3D(((Point2D)(pl.AxisY * asMInsert.rowSpacing())).ToArray());

            for (int r = 0; r < asMInsert.rows(); r++)
            {
                for (int c = 0; c < asMInsert.columns(); c++)
                {
                    devDept.Eyeshot.Entities.Entity newModelItem = (devDept.Eyeshot.Entities.Entity)toCopy.Clone();
                    // With 2 rows, 3 columns, column spacing 10 and row spacing 5 on a world XY
                    // OCS, the offsets are (0,0), (10,0), (20,0), (0,5), (10,5) and (20,5); the
                    // first clone stays where the reference was.
                    Vector3D position = new Vector3D(((Point2D)(rowSpacing * r + colSpacing * c)).ToArray());
                    newModelItem.Translate(position);
                    lst.Add(newModelItem);
                }
            }

            return lst;
        }
    }
}
