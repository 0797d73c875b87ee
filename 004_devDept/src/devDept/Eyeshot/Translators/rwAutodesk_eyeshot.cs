/*
 * Converts geometry and drawing data read through the Teigha libraries into Eyeshot objects, and
 * can fold a finished import into a single external-reference block. CreateXRef prefixes every
 * layer, block, text style and line type name with the block name, then remaps each entity, layout
 * and block that refers to those names before filling the target Environment and emptying the
 * reader. Nested helpers walk face loops into trim curves, hold entity property overrides and
 * apply a saved view to a camera. They also carry the options used while reading entities. ReadDWF
 * loads a stream into a Teigha database through the DWF import module, and SheetEx adds plot
 * rotation and plot style name to a serializable sheet.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
    public partial class ReadAutodesk : ReadFileAsyncWithDrawings
    {
        /// <summary>
        /// Builds one curve per loop of the face: edges are converted in traversal order, a
        /// single-edge loop adds its curve directly and a multi-edge loop adds a CompositeCurve.
        /// Returns false only when a conversion yields null, after appending a message built from
        /// description and the edge curve; curves from earlier loops stay in the list. An exception
        /// inside a loop's edge walk ends that loop, but the curves gathered so far are still
        /// added. An exception at loop level ends the whole walk, and the method then returns true.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private static bool CollectLoopCurves(Teigha.Core.OdBrFace face, IList<ICurve> curves, bool convertFlag, StringBuilder errors, string description)
        {
            try
            {
                Teigha.Core.OdBrFaceLoopTraverser loopTraverser = new Teigha.Core.OdBrFaceLoopTraverser();
                loopTraverser.setFace(face);
                while (!loopTraverser.done())
                {
                    Teigha.Core.OdBrLoop loop = loopTraverser.getLoop();
                    List<ICurve> loopCurves = new List<ICurve>();
                    try
                    {
                        Teigha.Core.OdBrLoopEdgeTraverser edgeTraverser = new Teigha.Core.OdBrLoopEdgeTraverser();
                        edgeTraverser.setLoop(loop);
                        while (!edgeTraverser.done())
                        {
                            // The orientation is read before advancing so it belongs to the same
                            // edge as the curve taken on the next line.
                            bool sameOrientation = edgeTraverser.getEdgeOrientToLoop();
                            Teigha.Core.OdGeCurve3d edgeCurve = edgeTraverser.getEdge().getCurve();
                            ICurve curve = ConvertCurve(edgeCurve, convertFlag);
                            if (curve == null)
                            {
                                errors.AppendLine(string.Format(global::StringResolver.GetString(-328815342), description, edgeCurve));
                                return false;
                            }
                            // Reversing edges that run against the loop makes consecutive curves
                            // follow the loop direction, which the composite curve relies on.
                            if (!sameOrientation)
                                curve.Reverse();
                            loopCurves.Add(curve);
                            edgeTraverser.next();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // A loop whose first edge failed adds nothing, so the output can hold fewer
                    // curves than the face has loops.
                    if (loopCurves.Count == 1)
                        curves.Add(loopCurves[0]);
                    else if (loopCurves.Count > 1)
                        curves.Add(new CompositeCurve(loopCurves, false));
                    loopTraverser.next();
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Moves everything this reader loaded into a new BlockEx named blockName inside
        /// environment and returns a reference to it. It throws if the name is already taken or if
        /// exportMode is Block. All renaming happens before PrepareScene and the Fill calls, so the
        /// environment only ever sees prefixed names. Afterwards the reader's entities are null and
        /// its layers, text styles and blocks are empty.
        /// </summary>
        public BlockReference CreateXRef(string blockName, Point3D basePoint, Environment environment, string exportFileName = null, WriteAutodesk.blockExportType exportMode = WriteAutodesk.blockExportType.ExternalReference)
        {
            if (environment.Blocks.Contains(blockName))
                throw new EyeshotException(global::StringResolver.GetString(-328814269));

            if (exportMode == WriteAutodesk.blockExportType.Block)
                throw new EyeshotException(global::StringResolver.GetString(-328814306));

            BlockEx xrefBlock = new BlockEx(blockName);
            // With no export file name the xref points back at the file this reader opened.
            if (string.IsNullOrEmpty(exportFileName))
                xrefBlock._xRefPath = base.FileName;
            else
                xrefBlock._xRefPath = exportFileName;
            xrefBlock._exportMode = exportMode;

            // Every renamed item gets this prefix: the block name followed by a resolved separator
            // string.
            string prefix = blockName + global::StringResolver.GetString(-328815710);

            Dictionary<string, string> nameMap = new Dictionary<string, string>();
            for (int i = 0; i < Layers.Count; i++)
            {
                LayerEx layer = (LayerEx)Layers[i];
                // The one layer whose name matches this resolved string keeps its name and is left
                // out of the map, so entities on it are not remapped.
                if (layer.Name != global::StringResolver.GetString(-328814139))
                {
                    // XRefName is chained: an empty one becomes blockName, an existing one gets
                    // the prefix. With blockName "A" and an existing XRefName "B", the result is
                    // "A", then the separator, then "B".
                    if (string.IsNullOrEmpty(layer.XRefName))
                        layer.SetXrefName(blockName);
                    else
                        layer.SetXrefName(prefix + layer.XRefName);

                    string newName = prefix + layer.Name;
                    // Dictionary.Add throws ArgumentException on a repeated key; this map uses the
                    // default case-sensitive comparer, unlike the maps from
                    // RebuildKeyedCollection.
                    nameMap.Add(layer.Name, newName);
                    layer.Name = newName;
                }
            }
            // Runs after the layers are renamed so entities in the model, layouts and blocks point
            // at the new layer names.
            RemapLayers(nameMap);

            // The old-to-new block name map is built from every block before any block is renamed.
            Dictionary<string, string> blockNames = new Dictionary<string, string>();
            foreach (Block block in base.Blocks)
            {
                string newName = prefix + block.Name;
                blockNames.Add(block.Name, newName);
            }

            // ReplaceBlockNames takes the collection by ref, and a property can't be passed by
            // ref, so it goes through a local and is assigned back.
            BlockKeyedCollection blocks = base.Blocks;
            EntityList.ReplaceBlockNames<BlockEx>(blockNames, base.Entities, ref blocks);
            base.Blocks = blocks;

            // Layout entity arrays are separate from the model entities, so their block references
            // need their own pass.
            foreach (KeyValuePair<string, Entity[]> layout in Layouts)
                EntityList.AdjustBlockReferenceBlockNames(blockNames, layout.Value);

            // Every block must be a BlockEx; names have already been changed at this point, so a
            // throw here leaves the reader's data partly renamed.
            foreach (Block block in base.Blocks)
            {
                BlockEx blockEx = block as BlockEx;
                if (blockEx == null)
                    throw new EyeshotException(global::StringResolver.GetString(-328814131));

                if (string.IsNullOrEmpty(blockEx.XRefName))
                    blockEx.SetXrefName(blockName);
                else
                    blockEx.SetXrefName(prefix + blockEx.XRefName);
            }

            // The out parameter replaces nameMap, which from here on maps old text style names.
            base.TextStyles = RebuildKeyedCollection<TextStyleKeyedCollection, TextStyle>(base.TextStyles, blockName, prefix, out nameMap);
            RemapTextStyles(nameMap);

            // nameMap now maps line type names and is reused by the layer loop below.
            base.LineTypes = RebuildKeyedCollection<LineTypeKeyedCollection, LinePattern>(base.LineTypes, blockName, prefix, out nameMap);
            RemapLineTypes(nameMap);

            // A layer's line type is looked up with the indexer, so a name missing from the map
            // throws KeyNotFoundException; the map ignores case.
            foreach (Layer layer in Layers)
            {
                if (!string.IsNullOrEmpty(layer.LineTypeName))
                    layer.LineTypeName = nameMap[layer.LineTypeName];
            }

            // The scene is prepared before layers and blocks are copied into the environment.
            PrepareScene(environment);
            base.FillLayers(environment);
            base.FillBlocks(environment);

            // The model entities become the xref block's content, with the reader's BasePoint as
            // the block base point.
            xrefBlock.Entities.AddRange(base.Entities);
            xrefBlock.BasePoint = BasePoint;
            environment.Blocks.Add(xrefBlock);

            base.Entities = null;
            Layers.Clear();
            base.TextStyles.Clear();
            base.Blocks.Clear();

            // The reference is translated by the negated basePoint. For example, (10, 5, 0) gives
            // a translation of (-10, -5, 0).
            return new BlockReferenceEx(new Translation(-basePoint.X, -basePoint.Y, -basePoint.Z), blockName);
        }

        /// <summary>
        /// Applies the text style map to model entities, each layout and the entities of each
        /// block; the two methods below follow the same three passes.
        /// </summary>
        private void RemapTextStyles(Dictionary<string, string> nameMap)
        {
            RemapEntityTextStyles(nameMap, base.Entities);
            foreach (KeyValuePair<string, Entity[]> layout in Layouts)
                RemapEntityTextStyles(nameMap, layout.Value);
            foreach (Block block in base.Blocks)
                RemapEntityTextStyles(nameMap, block.Entities);
        }

        private void RemapLineTypes(Dictionary<string, string> nameMap)
        {
            RemapEntityLineTypes(nameMap, base.Entities);
            foreach (KeyValuePair<string, Entity[]> layout in Layouts)
                RemapEntityLineTypes(nameMap, layout.Value);
            foreach (Block block in base.Blocks)
                RemapEntityLineTypes(nameMap, block.Entities);
        }

        private void RemapLayers(Dictionary<string, string> nameMap)
        {
            RemapEntityLayers(nameMap, base.Entities);
            foreach (KeyValuePair<string, Entity[]> layout in Layouts)
                RemapEntityLayers(nameMap, layout.Value);
            foreach (Block block in base.Blocks)
                RemapEntityLayers(nameMap, block.Entities);
        }

        /// <summary>
        /// Returns a new T holding the same items, each re-keyed as prefix plus old key before
        /// being added, so the new collection is keyed by the new names. The returned map is
        /// case-insensitive. Every item must implement IReadWriteDataEx; the check runs after the
        /// item is already renamed and added, so a throw leaves earlier items changed. XRefName is
        /// chained the same way as for layers.
        /// </summary>
        private T RebuildKeyedCollection<T, Q>(T collection, string blockName, string prefix, out Dictionary<string, string> nameMap)
            where T : EyeshotKeyedCollection<Q>, new()
            where Q : IKeyedCollectionItem<Q>
        {
            T result = new T();
            nameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Q item in collection)
            {
                string newName = string.Concat(prefix, item.GetKey());
                nameMap.Add(item.GetKey(), newName);
                item.SetKey(newName);
                result.Add(item);

                if (!(item is devDept.Eyeshot.IReadWriteDataEx))
                    throw new EyeshotException(global::StringResolver.GetString(-328814168));

                devDept.Eyeshot.IReadWriteDataEx xrefItem = (devDept.Eyeshot.IReadWriteDataEx)(object)item;
                if (string.IsNullOrEmpty(xrefItem.XRefName))
                    xrefItem.SetXrefName(blockName);
                else
                    xrefItem.SetXrefName(string.Concat(prefix, xrefItem.XRefName));
            }
            return result;
        }

        /// <summary>
        /// Only names present in the map change, and each entity is handled by the first kind it
        /// matches: Text, then BlockReference attributes, then Table cells. Entities inside the
        /// referenced blocks are not visited here; RemapTextStyles passes over blocks separately.
        /// </summary>
        internal static void RemapEntityTextStyles(Dictionary<string, string> nameMap, IList<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                Text text = entity as Text;
                if (text != null)
                {
                    if (!string.IsNullOrEmpty(text.StyleName) && nameMap.ContainsKey(text.StyleName))
                        text.StyleName = nameMap[text.StyleName];
                }
                else
                {
                    BlockReference blockReference = entity as BlockReference;
                    if (blockReference != null)
                    {
                        foreach (KeyValuePair<string, AttributeReference> attribute in blockReference.Attributes)
                        {
                            string styleName = attribute.Value.StyleName;
                            if (!string.IsNullOrEmpty(styleName) && nameMap.ContainsKey(styleName))
                                attribute.Value.StyleName = nameMap[styleName];
                        }
                        continue;
                    }

                    Table table = entity as Table;
                    if (table != null)
                    {
                        // Counts are held as doubles, and the int indices are compared against
                        // them.
                        double rowCount = table.RowsNum;
                        double columnCount = table.ColumnsNum;
                        for (int row = 0; row < rowCount; row++)
                        {
                            for (int column = 0; column < columnCount; column++)
                            {
                                string styleName = table.GetStyleName(row, column);
                                if (!string.IsNullOrEmpty(styleName) && nameMap.ContainsKey(styleName))
                                    table.SetStyleName(row, column, nameMap[styleName]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every non-empty line type name must be in the map, since the indexer throws
        /// KeyNotFoundException otherwise. Unlike the layer version, attributes are not touched and
        /// a null list is not checked.
        /// </summary>
        internal static void RemapEntityLineTypes(Dictionary<string, string> nameMap, IList<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                if (!string.IsNullOrEmpty(entity.LineTypeName))
                    entity.LineTypeName = nameMap[entity.LineTypeName];
            }
        }

        /// <summary>
        /// A null list is ignored. Each entity and attribute LayerName must be non-null, because
        /// ContainsKey throws on a null key; names missing from the map are left as they are.
        /// </summary>
        internal static void RemapEntityLayers(Dictionary<string, string> nameMap, IList<Entity> entities)
        {
            if (entities == null)
                return;

            foreach (Entity entity in entities)
            {
                if (nameMap.ContainsKey(entity.LayerName))
                    entity.LayerName = nameMap[entity.LayerName];

                BlockReference blockReference = entity as BlockReference;
                if (blockReference != null)
                {
                    foreach (KeyValuePair<string, AttributeReference> attribute in blockReference.Attributes)
                    {
                        if (nameMap.ContainsKey(attribute.Value.LayerName))
                            attribute.Value.LayerName = nameMap[attribute.Value.LayerName];
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no view normal was stored; otherwise it rotates, tilts, sets
        /// projection, zoom and target on the viewport camera.
        /// </summary>
        public bool SetView(Viewport viewport)
        {
            return viewState.ApplyToCamera(viewport.Camera, viewport.Size);
        }

        public bool ExplodeDimensions
        {
            get { return explodeDimensions; }
            set { explodeDimensions = value; }
        }

        /// <summary>
        /// Constructing an instance activates the Teigha runtime through odActivate with two
        /// resolved strings. If an instance reaches finalization, the finalizer throws
        /// EyeshotMemoryLeakException.
        /// </summary>
        private sealed class ServicesInitializer : Teigha.Core.RxSystemServicesImpl
        {
            public ServicesInitializer()
            {
                Teigha.Core.Globals.odActivate(global::StringResolver.GetString(-328817628), global::StringResolver.GetString(-328817471));
            }

            ~ServicesInitializer()
            {
                throw new EyeshotMemoryLeakException(global::StringResolver.GetString(-328816354));
            }
        }

        /// <summary>
        /// Works in one of two modes. When built around a database entity, every getter reads that
        /// entity and values passed to the setters are never returned. When built with no entity,
        /// getters return whatever the setters stored, or the field defaults until then.
        /// </summary>
        internal sealed class EntityProperties
        {
            private Teigha.TD.OdDbEntity entity;
            private bool visibleOverride;
            private string layerOverride;
            private Teigha.Core.LineWeight lineWeightOverride;
            private Teigha.TD.OdCmColor colorOverride;
            private Teigha.Core.OdCmTransparency transparencyOverride;
            private string linetypeOverride;
            private double linetypeScaleOverride;
            private string materialOverride;
            private Teigha.TD.OdResBuf xDataOverride;

            public EntityProperties()
            {
            }

            public EntityProperties(Teigha.TD.OdDbEntity entity)
            {
                this.entity = entity;
            }

            public bool GetVisible()
            {
                if (entity == null)
                    return visibleOverride;
                // Only kVisible counts as visible; any other visibility value returns false.
                return entity.visibility() == Teigha.TD.Visibility.kVisible;
            }

            public void SetVisible(bool value)
            {
                visibleOverride = value;
            }

            public string GetLayer()
            {
                if (entity == null)
                    return layerOverride;
                return entity.layer();
            }

            public void SetLayer(string value)
            {
                layerOverride = value;
            }

            public Teigha.Core.LineWeight GetLineWeight()
            {
                if (entity == null)
                    return lineWeightOverride;
                return entity.lineWeight();
            }

            public void SetLineWeight(Teigha.Core.LineWeight value)
            {
                lineWeightOverride = value;
            }

            public Teigha.TD.OdCmColor GetColor()
            {
                if (entity == null)
                    return colorOverride;
                return entity.color();
            }

            public void SetColor(Teigha.TD.OdCmColor value)
            {
                colorOverride = value;
            }

            public Teigha.Core.OdCmTransparency GetTransparency()
            {
                if (entity == null)
                    return transparencyOverride;
                return entity.transparency();
            }

            public void SetTransparency(Teigha.Core.OdCmTransparency value)
            {
                transparencyOverride = value;
            }

            public string GetLinetype()
            {
                if (entity == null)
                    return linetypeOverride;
                return entity.linetype();
            }

            public void SetLinetype(string value)
            {
                linetypeOverride = value;
            }

            public double GetLinetypeScale()
            {
                if (entity == null)
                    return linetypeScaleOverride;
                return entity.linetypeScale();
            }

            public void SetLinetypeScale(double value)
            {
                linetypeScaleOverride = value;
            }

            public string GetMaterial()
            {
                if (entity == null)
                    return materialOverride;
                return entity.material();
            }

            public void SetMaterial(string value)
            {
                materialOverride = value;
            }

            public Teigha.TD.OdResBuf GetXData()
            {
                if (entity == null)
                    return xDataOverride;
                return entity.xData();
            }

            public void SetXData(Teigha.TD.OdResBuf value)
            {
                xDataOverride = value;
            }

            /// <summary>
            /// With no wrapped entity the appName is ignored and the whole stored xdata is
            /// returned.
            /// </summary>
            public Teigha.TD.OdResBuf GetXDataForApp(string appName)
            {
                if (entity == null)
                    return xDataOverride;
                return entity.xData(appName);
            }
        }

        /// <summary>
        /// Holds a saved view; a null Normal means nothing was stored and nothing is applied.
        /// </summary>
        private struct ViewState
        {
            public Vector3D Normal;
            public Point3D Target;
            public Quaternion Rotation;
            public Vector3D Tilt;
            public projectionType ProjectionMode;
            public System.Drawing.SizeF PaperSize;

            /// <summary>
            /// Rotates the camera so its current view normal turns onto Normal, putting that
            /// rotation before the existing one. It then applies Tilt and the projection mode and,
            /// for orthographic views, a zoom. The target is set last. For a 800 by 600 viewport
            /// and a 400 by 400 paper size, the ratios are 2 and 1.5, so ZoomFactor becomes 2.
            /// </summary>
            public bool ApplyToCamera(Camera camera, System.Drawing.Size size)
            {
                if (Normal == null)
                    return false;

                Vector3D viewNormal = camera.ViewNormal;

                Vector3D xAxis, yAxis;
                devDept.Geometry.Transformation.AutocadOCS(Normal, out xAxis, out yAxis);

                Vector3D axis;
                double angle;
                devDept.Geometry.Utility.GetRotationAxisAndAngle(viewNormal, Normal, out axis, out angle);
                // The rotation is applied only when an axis comes back.
                if (axis != null)
                    camera.Rotation = new Quaternion(axis, angle) * camera.Rotation;

                camera.Tilt(Tilt);
                camera.ProjectionMode = ProjectionMode;

                if (camera.ProjectionMode == projectionType.Orthographic)
                {
                    double scaleX = size.Width / PaperSize.Width;
                    double scaleY = size.Height / PaperSize.Height;
                    camera.ZoomFactor = Math.Max(scaleX, scaleY);
                }

                camera.Target = Target;
                return true;
            }
        }

        /// <summary>
        /// Groups the options and shared collections handed along while reading entities, such as
        /// the xref prefix, the block renaming table, skip flags and the current block and sheet.
        /// </summary>
        public class ReadEntityData
        {
            public string xrefPrefix;
            public Dictionary<string, string> duplicatedBlockNamesConversionTable;
            public Layer testLayer;
            public BlockExKeyedCollection importedBlocks;
            /// <summary>
            /// Neither constructor writes this field; the obsolete constructor turns its bool into
            /// hatchImportMode instead.
            /// </summary>
            [Obsolete("Use hatchImportMode property")]
            public bool skipHatches;
            public hatchImportType hatchImportMode;
            public bool skipProxies;
            public bool skipOleObjects;
            public Block currentBlock;
            public TextStyleKeyedCollection importedTextStyles;
            public LineTypeKeyedCollection importedLinetypes;
            public Teigha.TD.OdDbDatabase database;
            public Sheet sheet;
            public double layoutPlotScale;
            public Teigha.TD.OdDbObjectId overallVportId;

            /// <summary>
            /// A true skipHatches maps to Skip and false to ByPatternName; database stays null with
            /// this overload.
            /// </summary>
            [Obsolete("Use the constructor that accepts the hatchImportMode instead.")]
            public ReadEntityData(string xrefPrefix, Dictionary<string, string> duplicatedBlockNamesConversionTable, Layer testLayer, BlockExKeyedCollection importedBlocks, bool skipHatches, bool skipProxies, bool skipOleObjects, Block currentBlock, TextStyleKeyedCollection importedTextStyles, LineTypeKeyedCollection importedLineTypes)
            {
                this.xrefPrefix = xrefPrefix;
                this.duplicatedBlockNamesConversionTable = duplicatedBlockNamesConversionTable;
                importedLinetypes = importedLineTypes;
                this.testLayer = testLayer;
                this.importedBlocks = importedBlocks;
                hatchImportMode = skipHatches ? hatchImportType.Skip : hatchImportType.ByPatternName;
                this.skipProxies = skipProxies;
                this.skipOleObjects = skipOleObjects;
                this.currentBlock = currentBlock;
                this.importedTextStyles = importedTextStyles;
            }

            public ReadEntityData(string xrefPrefix, Dictionary<string, string> duplicatedBlockNamesConversionTable, Layer testLayer, BlockExKeyedCollection importedBlocks, hatchImportType hatchImportMode, bool skipProxies, bool skipOleObjects, Block currentBlock, TextStyleKeyedCollection importedTextStyles, LineTypeKeyedCollection importedLineTypes, Teigha.TD.OdDbDatabase database)
            {
                this.xrefPrefix = xrefPrefix;
                this.duplicatedBlockNamesConversionTable = duplicatedBlockNamesConversionTable;
                importedLinetypes = importedLineTypes;
                this.testLayer = testLayer;
                this.importedBlocks = importedBlocks;
                this.hatchImportMode = hatchImportMode;
                this.skipProxies = skipProxies;
                this.skipOleObjects = skipOleObjects;
                this.currentBlock = currentBlock;
                this.importedTextStyles = importedTextStyles;
                this.database = database;
            }
        }

        private delegate Teigha.Core.OdResult ResultCallback(Teigha.Core.OdRxObjectPtrArray arguments);

        /// <summary>
        /// Chooses how hatches are imported; the old bool option maps only onto the first two
        /// values.
        /// </summary>
        public enum hatchImportType
        {
            Skip = 0,
            ByPatternName = 1,
            HatchRegion = 2,
            BlockReference = 3,
        }
    }

    /// <summary>
    /// Both constructors pass hatchImportType.Skip to the base reader, so hatches are skipped.
    /// </summary>
    public class ReadDWF : ReadAutodesk
    {
        public ReadDWF(string fileName) : base(fileName, null, false, hatchImportType.Skip)
        {
        }

        public ReadDWF(System.IO.Stream stream) : base(stream, null, false, hatchImportType.Skip)
        {
        }

        /// <summary>
        /// Copies the whole stream into a Teigha memory stream and rewinds it so the importer reads
        /// from the start. It then loads the import module, sets the database, stream, password and
        /// fixed options, and runs the import inside a memory transaction. Any result other than
        /// success adds a message to errorLog instead of throwing. The transaction is stopped and
        /// all memory managed by the manager is released afterwards.
        /// </summary>
        private void ImportDwf(string password, Teigha.TD.OdDbDatabase database, System.IO.Stream stream)
        {
            Teigha.Core.MemoryTransaction transaction = null;
            transaction = Teigha.Core.MemoryManager.GetMemoryManager().StartTransaction();

            using (Teigha.Core.OdMemoryStream memoryStream = Teigha.Core.OdMemoryStream.createNew())
            {
                // The buffer is sized from the stream length and filled with one Read call from
                // the current position.
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);
                memoryStream.putBytes(buffer);
                memoryStream.rewind();

                Teigha.TD.OdDwfImport importer = new Teigha.TD.OdDwfImportModule(Teigha.Core.OdRxModule.getCPtr(Teigha.Core.Globals.odrxDynamicLinker().loadModule(global::StringResolver.GetString(-328814566))).Handle, false).create();

                Teigha.Core.OdRxDictionary properties = importer.properties();
                properties.putAt(global::StringResolver.GetString(-328814538), database);
                properties.putAt(global::StringResolver.GetString(-328814553), memoryStream);
                properties.putAt(global::StringResolver.GetString(-328814550), new Teigha.Core.OdRxVariantValue(password));
                properties.putAt(global::StringResolver.GetString(-328814373), new Teigha.Core.OdRxVariantValue(297d));
                properties.putAt(global::StringResolver.GetString(-328814390), new Teigha.Core.OdRxVariantValue(210d));
                properties.putAt(global::StringResolver.GetString(-328814344), new Teigha.Core.OdRxVariantValue(true));
                properties.putAt(global::StringResolver.GetString(-328814435), new Teigha.Core.OdRxVariantValue(-1));
                properties.putAt(global::StringResolver.GetString(-328814454), new Teigha.Core.OdRxVariantValue(true));

                // Each failure kind appends its own resolved message, and an unrecognized result
                // falls to the default message.
                switch (importer.import())
                {
                    case Teigha.TD.OdDwfImport.ImportResult.bad_database:
                        errorLog.AppendLine(global::StringResolver.GetString(-328814406));
                        break;
                    case Teigha.TD.OdDwfImport.ImportResult.bad_file:
                        errorLog.AppendLine(global::StringResolver.GetString(-328813755));
                        break;
                    case Teigha.TD.OdDwfImport.ImportResult.bad_password:
                        errorLog.AppendLine(global::StringResolver.GetString(-328813724));
                        break;
                    case Teigha.TD.OdDwfImport.ImportResult.encrypted_file:
                        errorLog.AppendLine(global::StringResolver.GetString(-328813809));
                        break;
                    case Teigha.TD.OdDwfImport.ImportResult.fail:
                        errorLog.AppendLine(global::StringResolver.GetString(-328813784));
                        break;
                    case Teigha.TD.OdDwfImport.ImportResult.success:
                        break;
                    default:
                        errorLog.AppendLine(global::StringResolver.GetString(-328813584));
                        break;
                }

                // The database is read back from the same property key it was stored under.
                database = (Teigha.TD.OdDbDatabase)properties.getAt(global::StringResolver.GetString(-328814538));
            }

            Teigha.Core.MemoryManager.GetMemoryManager().StopTransaction(transaction);
            Teigha.Core.MemoryManager.GetMemoryManager().StopAll();
        }
    }

    /// <summary>
    /// A sheet that also keeps the plot rotation and plot style name read from a layout. Both
    /// values are written in GetObjectData and read back in the serialization constructor, so the
    /// two resolved key strings must stay the same on both sides.
    /// </summary>
    [global::System.Serializable]
    public class SheetEx : devDept.Eyeshot.Sheet
    {
        private Teigha.TD.OdDbPlotSettings.PlotRotation plotRotation;
        private string plotStyleName;

        internal SheetEx(linearUnitsType units, double width, double height, string name, Teigha.TD.OdDbPlotSettings.PlotRotation plotRotation, string plotStyleName) : base(units, width, height, name)
        {
            SetPlotRotation(plotRotation);
            SetPlotStyleName(plotStyleName);
        }

        /// <summary>
        /// The base sheet is deserialized first, then the two extra values are read with the keys
        /// GetObjectData writes.
        /// </summary>
        public SheetEx(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SetPlotRotation((Teigha.TD.OdDbPlotSettings.PlotRotation)info.GetValue(global::StringResolver.GetString(-328813591), typeof(Teigha.TD.OdDbPlotSettings.PlotRotation)));
            SetPlotStyleName(info.GetString(global::StringResolver.GetString(-328813670)));
        }

        internal Teigha.TD.OdDbPlotSettings.PlotRotation GetPlotRotation()
        {
            return plotRotation;
        }

        internal void SetPlotRotation(Teigha.TD.OdDbPlotSettings.PlotRotation value)
        {
            plotRotation = value;
        }

        internal string GetPlotStyleName()
        {
            return plotStyleName;
        }

        internal void SetPlotStyleName(string value)
        {
            plotStyleName = value;
        }

        /// <summary>
        /// Returns the surrogate that matches this subclass, so the extra plot fields have a
        /// surrogate type that covers them.
        /// </summary>
        public override devDept.Serialization.SheetSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.SheetExSurrogate(this);
        }

        /// <summary>
        /// The base data is written first, followed by the plot rotation and style name under the
        /// keys the serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(global::StringResolver.GetString(-328813591), GetPlotRotation());
            info.AddValue(global::StringResolver.GetString(-328813670), GetPlotStyleName());
        }
    }
}
