/*
 * Imports a DWG or DXF drawing through the Teigha toolkit into Eyeshot entities, blocks, layers,
 * line types, text styles, materials and, optionally, layout sheets. DoWork runs on a background
 * worker: it switches to the file's directory, copies the input stream to a temporary file and
 * opens that file as a toolkit database. LoadDatabase then audits the database if asked and calls
 * LoadEntities to fill the tables and the model-space list. It then pulls out block references
 * whose blocks were not parsed, re-expresses attribute planes and adds the parsed blocks. The
 * toolkit services are static, process-wide state: they are initialized once under a lock before
 * the first read and shut down at application exit. Most AddToScene overloads then copy the read
 * text styles, line types and materials into the target environment before the base class adds the
 * entities.
 */
using devDept.Eyeshot.Control;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.ComponentModel;
using incrementalConsole = devDept.Diagnostic.Logger;
using System.Diagnostics;

using Material = devDept.Eyeshot.Material;
using Layer = devDept.Eyeshot.Layer;
using Teigha.Core;
using Teigha.TD;
using Teigha;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Reads Autodesk DWG and DXF files.
	/// </summary>
	public partial class ReadAutodesk : ReadFileAsyncWithDrawings
    {
        private MaterialKeyedCollection materialCollection;
        /// <summary>
        /// Block references left out of the entity lists by CollectBlockReferences, exposed through
        /// FailedToLoad once DoWork completes.
        /// </summary>
        private BlockReference[] failedBlockReferences;
        /// <summary>
        /// Lower and upper corners of the read geometry; LoadEntities seeds them at the extreme
        /// values, so any point read narrows them.
        /// </summary>
        private Point3D minBound;
        private Point3D maxBound;
        private List<string> layersToLoad;
        private hatchImportType hatchImportMode;
        private bool fixErrors;
        private string password;
        private bool skipExternalReferences;
        private List<KeyValuePair<Int16, object>> modelXData;
        internal WriteAutodesk.versionType originalFileVersion;
        private static ServicesInitializer systemServices;
        private attributeReferenceVisibilityType attributeReferenceVisibility;
        private List<string> pendingNames;
        private StreamWriter debugWriter;
        private ViewState viewState;
        /// <summary>
        /// Cleared at the start of DoWork; when set, LoadEntities returns null and LoadDatabase
        /// returns false without building the results.
        /// </summary>
        private bool aborted;
        /// <summary>
        /// Holds only the file name, without its folder, and only for the file-based constructors;
        /// the stream constructors leave it empty.
        /// </summary>
        private List<string> loadedFileNames;
        private bool explodeDimensions;
        private bool simplify = true;
        private bool skipLayouts = true;
        private bool skipOleObjects = true;
        private bool extrudeByThickness = true;
        private bool skipProxies = true;
        /// <summary>
        /// Keyed by layout name, as the Layouts property exposes it.
        /// </summary>
        private Dictionary<string, Entity[]> layoutEntities = new Dictionary<string, Entity[]>();
        private List<string> messages = new List<string>();

        #region Constructors

        /// <summary>
        /// Maps skipHatches onto HatchImportMode through the SkipHatches setter: true gives Skip
        /// and false gives ByPatternName.
        /// </summary>
        [Obsolete("Use the constructor that accepts the hatchImportMode instead.")]
        public ReadAutodesk(string fileName, string password, bool fixErrors, bool skipHatches, bool skipProxies = true) : base(fileName)
        {
            this.SkipHatches = skipHatches;
            this.SkipProxies = skipProxies;
            InitializeLoad(password, fixErrors);
            this.loadedFileNames.Add(System.IO.Path.GetFileName(fileName));
        }

        /// <summary>
        /// With the defaults, the file is opened without a password, no audit runs and hatches are
        /// skipped.
        /// </summary>
        public ReadAutodesk(string fileName, string password = null, bool fixErrors = false, hatchImportType hatchImportMode = hatchImportType.Skip) : base(fileName)
        {
            this.HatchImportMode = hatchImportMode;
            InitializeLoad(password, fixErrors);
            this.loadedFileNames.Add(System.IO.Path.GetFileName(fileName));
        }

        /// <summary>
        /// Unlike the file overloads, the stream overloads record no entry in loadedFileNames.
        /// </summary>
        [Obsolete("Use the constructor that accepts the hatchImportMode instead.")]
        public ReadAutodesk(Stream stream, string password, bool fixErrors, bool skipHatches, bool skipProxies = true) : base(stream)
        {
            this.SkipHatches = skipHatches;
            this.SkipProxies = skipProxies;
            InitializeLoad(password, fixErrors);
        }

        public ReadAutodesk(Stream stream, string password = null, bool fixErrors = false, hatchImportType hatchImportMode = hatchImportType.Skip) : base(stream)
        {
            this.HatchImportMode = hatchImportMode;
            InitializeLoad(password, fixErrors);
        }

        #endregion

        public override supportedLinearUnitsType SupportedLinearUnitsType { get { return (supportedLinearUnitsType)2097151; } }
        /// <summary>
        /// Materials defined in the file.
        /// </summary>
        public MaterialKeyedCollection Materials
        {
            get { return materialCollection; }
            protected set { materialCollection = value; }
        }

        /// <summary>
        /// Layers that need to be loaded. If null all layers are loaded. Combine it with SkipExternalReferences=true for improved performance.
        /// </summary>
        public System.Collections.Generic.List<string> LayersToLoad
        {
            get { return layersToLoad; }
            set { layersToLoad = value; }
        }
       
        /// <summary>
        /// Turns on simplification of geometry to save memory. Default is true.
        /// </summary>
        public bool Simplify
        {
            get { return simplify; }
            set { simplify = value; }
        }
		/// <summary>
		/// Skips Layout. Default is true.
		/// </summary>
        public bool SkipLayouts
        {
            get { return skipLayouts; }
            set { skipLayouts = value; }
        }

        /// <summary>
        /// Skips OLE objects such as Excel spreadsheets in AutoCAD drawings.
        /// </summary>
        public bool SkipOleObjects
        {
            get { return skipOleObjects; }
            set { skipOleObjects = value; }
        }
        /// <summary>
        /// Skips hatches. Default Hatch entities are not loaded.
        /// </summary>
        [Obsolete("Use HatchImportMode property")]
        public bool SkipHatches
        {
            // Reports true only for the Skip mode, so any other import mode reads as not skipping.
            get { return HatchImportMode == hatchImportType.Skip; }
            set { HatchImportMode = value ? hatchImportType.Skip : hatchImportType.ByPatternName; }
        }

        /// <summary>
        /// If true Entities that have a thickness will be imported as ExtrudedSurfaces, otherwise they will be imported with their base type.
        /// Example: Circle with thickness = 2 will be imported as circle if this property is set to false, or an ExtrudedSurface thicker 
        /// if this property is set to true. Default is true.
        /// </summary>
        public bool ExtrudeByThickness
        {
            get { return extrudeByThickness; }
            set { extrudeByThickness = value; }
        }

        public hatchImportType HatchImportMode
        {
            get { return hatchImportMode; }
            set { hatchImportMode = value; }
        }

		/// <summary>
		/// Proxies are read with default geometry representation. Default is true. 
		/// </summary>
        public bool SkipProxies
        {
            get { return skipProxies; }
            set { skipProxies = value; }
        }

        public bool FixErrors
        {
            get { return fixErrors; }
            set { fixErrors = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public bool SkipExternalReferences
        {
            get { return skipExternalReferences; }
            set { skipExternalReferences = value; }
        }

        // key layoutName
        public Dictionary<string, Entity[]> Layouts { get { return layoutEntities; } }

        /// <summary>
        /// Xdata embedded in the AutoCAD drawing.
        /// </summary>
        public List<KeyValuePair<Int16, object>> ModelXData { get { return modelXData; } }
        /// <summary>
        /// Kept private so that only LoadEntities replaces the model xdata list, including
        /// resetting it to null when it is empty.
        /// </summary>
        private void SetModelXData(List<KeyValuePair<Int16, object>> newValue)
        {
            modelXData = newValue;
        }
        
        public WriteAutodesk.versionType OriginalFileVersion { get { return originalFileVersion; } }

        /// <summary>
        /// Shared by every constructor; it must run before the file name is added, because it
        /// creates a fresh loadedFileNames list.
        /// </summary>
        private void InitializeLoad(string pw, bool fixE)
        {
            Password = pw;
            FixErrors = fixE;
            new ModuleCopyHelper();
            loadedFileNames = new List<string>();
        }

        /// <summary>
        /// Failed to load blocks
        /// </summary>
        public BlockReference[] FailedToLoad { get { return failedBlockReferences; } }

        /// <summary>
        /// Gets point that represents the X, Y, Z minimums.
        /// </summary>
        public Point3D Min { get { return minBound; } }

        /// <summary>
        /// Gets point that represents the X, Y, Z maximums.
        /// </summary>
        public Point3D Max { get { return maxBound; } }

        /// <summary>
        /// The out values of ReadInPathDirectory are copied into Units and Entities only after the
        /// whole read returns, so a read that throws leaves both unchanged.
        /// </summary>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
			Entity[] tempEntities;
			linearUnitsType fileUnits;
            aborted = false;
            ReadInPathDirectory(out tempEntities, out fileUnits, out failedBlockReferences, out minBound, out maxBound, worker, doWorkEventArgs);
            Units = fileUnits;
            Entities = tempEntities;
        }

        /// <summary>
        /// Unlike PrepareScene, this overload and the next one copy only text styles and line
        /// types: they set no attribute visibility mode and copy no materials.
        /// </summary>
        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
        {
            FillTextStyles(environment);
            FillLineTypes(environment);

            base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
        {
            FillTextStyles(environment);
            FillLineTypes(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
        {
            PrepareScene(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerName);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
        {
            PrepareScene(environment);
            base.AddToSceneAsSingleObject(environment, blockName, layerName, color);
        }

        public override void AddToSceneAsSingleObject(Environment environment, string blockName, Color color)
        {
            PrepareScene(environment);
            base.AddToSceneAsSingleObject(environment, blockName, color);
        }

        public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
        {
            PrepareScene(environment);
            base.AddToScene(environment, ro, removeJittering, blockName);
        }

        /// <summary>
        /// Runs before every base AddToScene call that takes it, so the attribute visibility read
        /// from the drawing and the styles, line types and materials exist in the environment
        /// before entities that refer to them are added.
        /// </summary>
        private void PrepareScene(Environment environment)
        {
            environment.AttributeReferenceVisibilityMode = AttributeReferenceVisibilityMode;
            FillTextStyles(environment);
            FillLineTypes(environment);
            // The pattern succeeds for any non-null environment, so materials are copied whenever
            // one is given.
            if (environment is Environment m)
            {
                FillMaterials(m);
            }
        }

        public override void AddToScene(Environment environment, int layerIndex)
        {
            PrepareScene(environment);
            base.AddToScene(environment, layerIndex);
        }

        public override void AddToScene(Environment environment, int layerIndex, Color color)
        {
            PrepareScene(environment);
            base.AddToScene(environment, layerIndex, color);
        }

        public override void AddToScene(Environment environment, string layerName)
        {
            PrepareScene(environment);
            base.AddToScene(environment, layerName);
        }

        public override void AddToScene(Environment environment, string layerName, Color color)
        {
            PrepareScene(environment);
            base.AddToScene(environment, layerName, color);
        }

        public override void AddToScene(Environment environment, Color color)
        {
            PrepareScene(environment);
            base.AddToScene(environment, color);
        }

        public override void AddToDrawings(Drawings drawings)
        {
            drawings.AttributeReferenceVisibilityMode = AttributeReferenceVisibilityMode;
            
            base.AddToDrawings(drawings);
        }

        /// <summary>
        /// Adds items from the first collection only when their key is missing from the second, so
        /// items already in the target win on a key clash; a null source does nothing.
        /// </summary>
        internal static void CopyMissingItems<T>(EyeshotKeyedCollection<T> items, EyeshotKeyedCollection<T> toClearIn) where T : devDept.Graphics.IKeyedCollectionItem<T>
        {
            if (items != null)
            {
                foreach (T e in items)
                {
                    if (!toClearIn.Contains(e.GetKey()))
                        toClearIn.Add(e);
                }
            }
        }
 
        public void FillMaterials(Environment environment)
        {
            CopyMissingItems(Materials, environment.Materials);
        }

		/// <summary>
		/// Sets the working directory to the file's folder while reading, so names resolved
		/// relative to it (such as texture files in LoadMaterialsFromDatabase) look next to the
		/// drawing; the finally block restores the previous directory even when reading throws.
		/// </summary>
		private void ReadInPathDirectory(out Entity[] entities, out linearUnitsType fileUnits, out BlockReference[] failedToLoad, out Point3D min, out Point3D max, BackgroundWorker backgroundWorker, DoWorkEventArgs doWorkEventArgs)
		{
			string currentPath = Directory.GetCurrentDirectory();
            if (!string.IsNullOrEmpty(Path))
            {
                Directory.SetCurrentDirectory(Path);
            }
            try
            {
                ReadFile(Stream, out entities, out fileUnits, out failedToLoad, out min, out max, backgroundWorker, doWorkEventArgs);
            }
            finally
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    Directory.SetCurrentDirectory(currentPath);
                }
            }
		}

        /// <summary>
        /// Opens the drawing of <paramref name="stream"/> in the toolkit (through a temporary copy,
        /// as the toolkit reads files) and reads its content with <see cref="LoadDatabase"/>.
        /// </summary>
        private void ReadFile(Stream stream, out Entity[] entities, out linearUnitsType fileUnits, out BlockReference[] failedToLoad, out Point3D min, out Point3D max, BackgroundWorker worker, DoWorkEventArgs e)
        {
            InitializeServices();
            min = null;
            max = null;
            // The toolkit opens drawings by file name, so the stream is written to a fresh
            // temporary file, which is deleted in the finally block whether or not reading
            // succeeds.
            string tempFile = System.IO.Path.GetTempFileName();
            try
            {
                using (FileStream copy = File.Create(tempFile))
                    stream.CopyTo(copy);

                ExHostAppServices hostApp = new ExHostAppServices();
                // A null Password is passed as an empty string, and the file is opened with
                // sharing allowed.
                using (OdDbDatabase db = hostApp.readFile(tempFile, true, false, FileShareMode.kShareDenyNo, Password ?? string.Empty))
                {
                    // Units come from the drawing's INSUNITS header value and are set before any
                    // entity is read.
                    fileUnits = WriteDatabase.ConvertAcadUnitType(db.getINSUNITS());
                    LoadDatabase(out entities, out failedToLoad, ref min, ref max, worker, e, db);
                }
            }
            finally
            {
                File.Delete(tempFile);
            }
        }

        protected virtual bool buildDefaultDrawing
        {
            get
            {
                return false;
            }
        }

        protected virtual bool noDocument { get { return false; } }

        /// <summary>
        /// Used from OnApplicationExit; the flag stays true after a shutdown, but ShutdownServices
        /// returns at once when systemServices is already null.
        /// </summary>
        internal static void ShutdownIfInitialized()
        {
            if (servicesInitialized)
                ShutdownServices();
        }

        private static void ShutdownServices()
        {
            if (systemServices != null)
            {
                systemServices.Dispose();
                systemServices = null;

                // Collecting and waiting for finalizers here lets finalizers of wrapper objects
                // run while the toolkit is still initialized, before odUninitialize tears it down.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                TD_Db.odUninitialize();

                Helpers.odUninit();
            }
        }

        private static object syncLock = new object();
        /// <summary>
        /// Lazy, one-time start-up of the toolkit, guarded by syncLock so that concurrent reads
        /// initialize it only once; the exit handler is registered only on that first call.
        /// </summary>
        internal static void InitializeServices()
        {
            lock (syncLock)
            {
                if (systemServices == null)
                {
                    systemServices = new ServicesInitializer();

                    TD_Db.odInitialize(systemServices);

                    servicesInitialized = true;
                    System.Windows.Forms.Application.ApplicationExit += OnApplicationExit;
                }
            }
        }

        public static void OnApplicationExit(object sender, EventArgs e)
        {
            // Unsubscribes first, so the handler runs at most once per registration.
            System.Windows.Forms.Application.ApplicationExit -= OnApplicationExit;
            ShutdownIfInitialized();
            incrementalConsole.Instance.Trace("Terminated");
        }


        #region Properties

        /// <summary>
        /// Get/sets the AttributeReferenceVisibilityMode property value.
        /// </summary>
        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode
		{
			get { return attributeReferenceVisibility; }
			set { attributeReferenceVisibility = value; }
		}

        /// <summary>
        /// Also used with a database opened by other code; FixErrors makes the toolkit audit the
        /// database and repair what it can before any entity is read.
        /// </summary>
        internal bool LoadDatabase(out Entity[] entities, out BlockReference[] blocksRef, ref Point3D min, ref Point3D max, BackgroundWorker worker, DoWorkEventArgs e, OdDbDatabase db)
        {
            entities = null;
            if (FixErrors)
            {
                OdDbAuditInfo info = new OdDbAuditInfo();
                try
                {
                    info.setFixErrors(true);
	                db.audit(info);
				}
                finally
                {
                    info.Dispose();
                }
            }
            // Filled by ReadBlocks through LoadEntities with block names; lookups ignore case, and
            // the stored value becomes the EntityData of matching references.
            Dictionary<string, string> layBlockNames = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            Dictionary<string, string> NewLayerDic = new Dictionary<string, string>();
            var tempEntities = LoadEntities(null, NewLayerDic, db, layBlockNames, out BlockExKeyedCollection parsedObjects, out TextStyleKeyedCollection myTextStyleCollection,
                                                                            out LineTypeKeyedCollection lineTypeCollection, out min, out max, worker, e);
            // Text styles and line types are stored even when the read was aborted, before the
            // early return.
            TextStyles = myTextStyleCollection;
            LineTypes = lineTypeCollection;
            if (aborted)
            {
                blocksRef = null;
                return false;
            }

            AttributeReferenceVisibilityMode = EntityConversions.ConvertAttributeRefVisibility(db.getATTMODE());

            //Look in entity list for any that were not loaded yet.
            //This is used in dwgs with block references that reference blocks loaded from an external dwg
            List<BlockReference> unresolvedReferences;
            HashSet<string> blocksReferenceFailedToLoad;
            // Must run before the attribute transforms and the array copies below, because it
            // removes unresolved references from the model, sheet and block entity lists.
            CollectAllBlockReferences(layBlockNames, parsedObjects, DrawingsSheets, tempEntities, out unresolvedReferences, out blocksReferenceFailedToLoad);
            //First fill the transformation data for attribute ref so they can be used if the block ref is a component of another block reference.
            ApplyAttributeTransforms(tempEntities, parsedObjects);
            // Sheets are processed only when layouts were read, which LoadEntities does only when
            // SkipLayouts is false.
            if (!SkipLayouts)
            {
	            foreach (Sheet sheet in DrawingsSheets)
	            {
		            ApplyAttributeTransforms(sheet.Entities, parsedObjects);
	            }
            }

            foreach (BlockEx parsedBlock in parsedObjects)
            {
	            ApplyAttributeTransforms(parsedBlock.Entities, parsedObjects);
            }

            entities = tempEntities.ToArray();
            blocksRef = unresolvedReferences.ToArray();

            //Look in blocks list for any that were not loaded yet and add them
            //This is mainly to load block records thar are not referenced by the main model, but should exist anyway.
            foreach (BlockEx blockToAdd in parsedObjects)
            {
                if (!Blocks.Contains(blockToAdd))
                {
                    //Load block if loaded due to block reference, but is not anonymous,
                    //but still don't load it if it'anonymous and the block reference was not found to avoid pollution.
                    if (blockToAdd.BlockSource != autodeskSourceType.Anonymous || blocksReferenceFailedToLoad.Contains(blockToAdd.Name))
                        Blocks.Add(blockToAdd);
                }
            }
            return true;
        }

        /// <summary>
        /// Each attribute plane is mapped by the inverse of its reference's full transformation,
        /// computed against parsedObjects, so origin and axes are stored relative to the reference
        /// instead of in drawing coordinates; references without attributes are left alone.
        /// </summary>
        private void ApplyAttributeTransforms<T>(IList<Entity> entities, BlockKeyedCollection<T> parsedObjects) where T : Block, devDept.Graphics.IKeyedCollectionDisposableItem<T>
        {
            //compute full transformations for attribute references
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] is BlockReference br && br.Attributes.Count > 0)
                {
                    Transformation tr = br.GetFullTransformation(parsedObjects, null);
                    tr.Invert();
                    foreach (var attr in br.Attributes)
                    {
                        var plane = attr.Value.Plane;
                        attr.Value.Plane = new Plane(tr * plane.Origin, tr * plane.AxisX, tr * plane.AxisY);
                    }
                }
            }
        }

        /// <summary>
        /// Frame 0 is this method itself and frame 1 its caller. For example, with obj of type Foo
        /// and stackLevel 1 called from Bar, the result is the full type name followed by
        /// "-&gt;Bar(): ".
        /// </summary>
        internal static string GetCallerMethodName(object obj, int stackLevel)
        {
            StackTrace stackTrace = new StackTrace();
            return string.Concat(obj.GetType(), "->", stackTrace.GetFrame(stackLevel).GetMethod().Name, "(): ");
        }

        internal static string DescribeType(object obj)
        {
            return string.Concat(obj.GetType(), ": ");
        }

        /// <summary>
        /// Collects block references which weren't initially loaded (those that are dependent on external dwg's or themself(blocks that block themself - eg. AUTODESK_$MODEL_SPACE))
        /// and the names of the blocks that were found.
        /// </summary>
        private void CollectAllBlockReferences(Dictionary<string, string> layBlockNames, BlockExKeyedCollection parsedObjects, SheetKeyedCollection vdrawings, List<Entity> entities, out List<BlockReference> unresolvedReferences, out HashSet<string> blocksReferenceFailedToLoad)
        {
            unresolvedReferences = new List<BlockReference>();
            blocksReferenceFailedToLoad = new HashSet<string>();
            foreach (BlockEx b in parsedObjects)
            {
                CollectBlockReferences(layBlockNames, parsedObjects, b.Entities, unresolvedReferences, blocksReferenceFailedToLoad);
            }

            if (!SkipLayouts)
            {
                foreach (Sheet dp in vdrawings)
                {
                    CollectBlockReferences(layBlockNames, parsedObjects, dp.Entities, unresolvedReferences, blocksReferenceFailedToLoad);
                }
            }
            CollectBlockReferences(layBlockNames, parsedObjects, entities, unresolvedReferences, blocksReferenceFailedToLoad);
        }

        /// <summary>
        /// Collects block references which weren't initially loaded (those that are dependent on external dwg's or themself(blocks that block themself - eg. AUTODESK_$MODEL_SPACE))
        /// and removes them from the entity list.
        /// </summary>
        private void CollectBlockReferences(Dictionary<string, string> layBlockNames, BlockExKeyedCollection parsedObjects, IList<Entity> entities, List<BlockReference> unresolvedReferences, HashSet<string> blocksReferenceFailedToLoad)
        {
            // A reference is pulled out when its name is in layBlockNames or no parsed block has
            // that name; otherwise its name goes into blocksReferenceFailedToLoad. For example,
            // with [Line, BR "A" (in layBlockNames), BR "B" (parsed)], i=1 removes A and drops
            // back to 0, then i=1 sees B, keeps it and records "B".
            for (int i = 0; i < entities.Count; i++)
            {
                // View entities are never collected or removed.
                if (entities[i] is View)
                    continue;
                var blockReference = entities[i] as BlockReference;
                if (blockReference != null)
                {
                    bool blockIsNamedInLay = layBlockNames.ContainsKey(blockReference.BlockName);
                    if (blockIsNamedInLay || !parsedObjects.Contains(blockReference.BlockName))
                    {
                        if (blockIsNamedInLay)
                        {
                            blockReference.EntityData = layBlockNames[blockReference.BlockName];
                        }
                        unresolvedReferences.Add(blockReference);
                        // The post-decrement keeps the loop on the element that shifted into the
                        // removed slot.
                        entities.RemoveAt(i--);
                    }
                    else
                    {
                        blocksReferenceFailedToLoad.Add(blockReference.BlockName);
                    }
                }
            }
        }
        /// <summary>
        /// Calls to the three debug helpers are removed by the compiler unless PRINT_AUTODESK is
        /// defined, so debugWriter is only touched in that build.
        /// </summary>
        [Conditional("PRINT_AUTODESK")]
        void WriteDebugLine(string printLine)
        {
            debugWriter.WriteLine(printLine);
        }
        [Conditional("PRINT_AUTODESK")]
        void OpenDebugLog()
        {
            debugWriter = new StreamWriter("autodeskLog.txt");
        }
        [Conditional("PRINT_AUTODESK")]
        void CloseDebugLog()
        {
            debugWriter.Close();
        }
        /// <summary>
        /// Stays at the origin until a top-level read sets it from the drawing's INSBASE header.
        /// </summary>
        Point3D basePoint = Point3D.Origin;
        public Point3D BasePoint { get { return basePoint; } }
        internal void SetBasePoint(Point3D value)
        {
            basePoint = value;
        }
        /// <summary>
        /// An empty blockName means a top-level read. Line types, layers, text styles and materials
        /// are loaded before any entity, so entityData can resolve them. ReadBlocks then fills the
        /// blocks and finds the model-space record id, and after that the model entities, xdata
        /// and, when asked, layouts are read in that order.
        /// </summary>
        private List<Entity> LoadEntities(string blockName, Dictionary<string, string> layerNames, OdDbDatabase db, Dictionary<string, string> layBlockNames,
                                                   out BlockExKeyedCollection blocks, out TextStyleKeyedCollection textStyles, out LineTypeKeyedCollection lineTypeCollection, 
                                                                                      out Point3D min, out Point3D max, BackgroundWorker worker, DoWorkEventArgs e)
        {
            textStyles = new TextStyleKeyedCollection();
            blocks = new BlockExKeyedCollection();
            if (String.IsNullOrEmpty(blockName))
            {
                blockName = "";
                OdGePoint3d insBase = db.getINSBASE();
                SetBasePoint(new Point3D(insBase.x, insBase.y, insBase.z));
            }
            min = Point3D.MaxValue;
            max = Point3D.MinValue;
            OpenDebugLog();

            double ltScale = db.getLTSCALE();
            bool block = !string.IsNullOrEmpty(blockName);
            string blockRecordName = string.Empty;
            if (block)
            {
                // Drops the last character of the block name. For example, "Door_" gives "Door".
                blockRecordName = blockName.Substring(0, blockName.Length - 1);
            }
            LoadMaterialsFromDatabase(db);
            LoadLineTypes(db, blockRecordName, ltScale, out lineTypeCollection);
            LoadLayers(db, block, blockName, blockRecordName, lineTypeCollection);
            Layer layer = new Layer("EntityLayer");

            List<OdDbObjectId> drawingsInDwg = new List<OdDbObjectId>();
            LoadTextStyles(db, out textStyles, blockRecordName);
            List<Entity> tempEntities = new List<Entity>();
            OdDbObjectId layoutIteratorId = OdDbObjectId.kNull;
            // Replaces the collection created above with one whose keys ignore case, before
            // entityData captures it.
            blocks = new BlockExKeyedCollection(StringComparer.CurrentCultureIgnoreCase); //this needed to be case insensitive
            ReadEntityData entityData = new ReadEntityData(blockName, layerNames, layer, blocks, HatchImportMode, SkipProxies, SkipOleObjects, null, textStyles, lineTypeCollection, db);
            StopContinuousAnimation(worker);

            using (OdDbBlockTable bt = (OdDbBlockTable)db.getBlockTableId().openObject(OpenMode.kForRead, false))
            {
                // Besides parsing block records, this fills layoutIteratorId with the record whose
                // entities are read below and collects layout ids into drawingsInDwg.
                ReadBlocks(db, bt, ref layoutIteratorId, drawingsInDwg, entityData, layBlockNames, worker, e);
            }
            if (!block)
            {
                ReadActiveView(db);
            }
            // Viewports are only counted here; any count above one adds a warning to errorLog and
            // nothing else.
            int viewportCount = 0;
            using (OdDbViewportTable viewportTable = (OdDbViewportTable)db.getViewportTableId().openObject(OpenMode.kForRead))
            {
                OdDbSymbolTableIterator viewportIterator = viewportTable.newIterator();
                viewportIterator.start();
                while (!viewportIterator.done())
                {
                    viewportCount++;
                    viewportIterator.step();
                }
                if (viewportCount > 1)
                    errorLog.AppendLine("Multiple Viewports might not be loaded properly!");
            }
            // An abort during block reading stops here, before model-space entities, xdata and
            // layouts are read.
            if (aborted)
                return null;
            using (OdDbBlockTableRecord ms = (OdDbBlockTableRecord)layoutIteratorId.openObject(OpenMode.kForRead, false))
            {
                ReadEntities(ms, tempEntities, min, max, entityData, worker, e);

                if (ms.xData() != null)
                {
                    OdResBuf resbuf = ms.xData(string.Empty);
                    // The type code of each result buffer is narrowed to Int16 and paired with its
                    // converted value, in chain order; an empty chain leaves ModelXData null
                    // instead of an empty list.
                    SetModelXData(new List<KeyValuePair<short, object>>());
                    for (; resbuf != null; resbuf = resbuf.next())
                    {
                        int typeCode = resbuf.restype();
                        ModelXData.Add(new KeyValuePair<short, object>(Convert.ToInt16(typeCode), EntityConversions.GetResBufValue(resbuf, typeCode)));
                    }
                    if (ModelXData.Count == 0)
                    {
                        SetModelXData(null);
                    }
                }
            }

            if (!SkipLayouts && !block)
            {
                // The drawing collections are recreated on every top-level read, so sheets from an
                // earlier read are not kept.
                DrawingsSheets = new SheetKeyedCollection();
                DrawingsLineTypes = new LineTypeKeyedCollection();
                DrawingsTextStyles = new TextStyleKeyedCollection();
                DrawingsLayers = new LayerKeyedCollection();
                DrawingsBlocks = new BlockKeyedCollection();
                LoadLayouts(drawingsInDwg, entityData, worker, e);
            }
			return tempEntities;
        }

        private void LoadMaterialsFromDatabase(OdDbDatabase db)
        {
            // Replaces the collection on every call; three names returned by StringResolver are
            // skipped, and when a name repeats, the first material is kept.
            Materials = new MaterialKeyedCollection();

            using (OdDbDictionary matDict = (OdDbDictionary)db.getMaterialDictionaryId().openObject(OpenMode.kForRead, false))
            {
                for (OdDbDictionaryIterator iter = matDict.newIterator(); !iter.done(); iter.next())
                {
                    OdDbObjectId objectId = iter.objectId();
                    using (OdDbMaterial m = (OdDbMaterial)objectId.openObject(OpenMode.kForRead, false))
                    {
                        string materialName = iter.name();
                        if (materialName.Equals(StringResolver.GetString(-328815625)) ||
                            materialName.Equals(StringResolver.GetString(-328815623)) ||
                            materialName.Equals(StringResolver.GetString(-328815637)))
                        {
                            continue;
                        }

                        Material newMat = new Material(materialName)
                        {
                            Description = m.description()
                        };
                        OdGiMaterialColor ambientColor = new OdGiMaterialColor();
                        m.ambient(ambientColor);
                        OdCmEntityColor ambCol = ambientColor.color();
                        newMat.Ambient = System.Drawing.Color.FromArgb(ambCol.red(), ambCol.green(), ambCol.blue());

                        OdGiMaterialMap mapDiff = new OdGiMaterialMap();
                        // The diffuse color is read into the same color object after the ambient
                        // value has been taken from it; its texture map lands in mapDiff.
                        m.diffuse(ambientColor, mapDiff);
                        OdCmEntityColor difCol = ambientColor.color();
                        double opacity;
                        m.opacity(out opacity, new OdGiMaterialMap());
                        // Opacity is scaled to the alpha byte and truncated. For example, 0.5
                        // gives 127.
                        newMat.Diffuse = Color.FromArgb((int)(opacity * 255d), difCol.red(), difCol.green(), difCol.blue());

                        string texturePath = mapDiff.sourceFileName();
                        if (!string.IsNullOrEmpty(texturePath))
                        {
                            // The stored texture path is tried as is; failing that, only its file
                            // name is tried relative to the working directory, which
                            // ReadInPathDirectory points at the drawing's folder.
                            if (File.Exists(texturePath))
                            {
                                newMat.TextureImage = devDept.Geometry.Utility.LoadBitmapWithoutLockingFile(texturePath);
                            }
                            else
                            {
                                texturePath = System.IO.Path.GetFileName(texturePath);
                                if (File.Exists(texturePath))
                                {
                                    newMat.TextureImage = devDept.Geometry.Utility.LoadBitmapWithoutLockingFile(texturePath);
                                }
                            }
                        }

                        double specularity;
                        // The specular map and the specularity factor are read but not used; only
                        // the color goes into the material.
                        m.specular(ambientColor, new OdGiMaterialMap(), out specularity);
                        OdCmEntityColor specularCol = ambientColor.color();
                        newMat.Specular = System.Drawing.Color.FromArgb(specularCol.red(), specularCol.green(), specularCol.blue());

                        if (!Materials.Contains(newMat.Name))
                            Materials.Add(newMat);
                    }
                }
            }
        }

        /// <summary>
        /// Records with an empty name are skipped, and when a name repeats the first record wins;
        /// blockRecordName is passed on to CreateTextStyle.
        /// </summary>
        private void LoadTextStyles(OdDbDatabase db, out TextStyleKeyedCollection textStyles, string blockRecordName)
        {
            textStyles = new TextStyleKeyedCollection();
            using (OdDbTextStyleTable tst = (OdDbTextStyleTable)db.getTextStyleTableId().openObject(OpenMode.kForRead))
            {
                OdDbSymbolTableIterator iteratorTextStyle = tst.newIterator();
                iteratorTextStyle.start();

                while (!iteratorTextStyle.done())
                {
                    using (OdDbTextStyleTableRecord tstr = (OdDbTextStyleTableRecord)iteratorTextStyle.getRecord(OpenMode.kForRead))
                    {
                        if (!string.IsNullOrEmpty(tstr.getName()) && !textStyles.Contains(tstr.getName()))
                            textStyles.Add(tstr.getName(), CreateTextStyle(tstr, blockRecordName));
                    }
                    iteratorTextStyle.step();
                }
            }
        }
        #endregion

        /// <summary>
        /// Set once InitializeServices has created the toolkit services and never cleared in this
        /// class.
        /// </summary>
        static bool servicesInitialized = false;
    }
}
