/*
 * Lets the user step into nested block references and back out, and keeps the scene extents,
 * cameras and simplified drawing data in step with the level being edited. Each entry of
 * openBlockStack stands for one opened block, with the root block at the bottom. Each entry
 * carries its own stack of current block references, and GetCurrentBlockRefsData always reads the
 * entry on top. SetCurrent pushes a reference and wraps the rest of the level into a temporary
 * block, drawn through an anchor reference with the inverse transform. SetParentAsCurrentInternal
 * undoes one such push. UpdateBoundingBoxInternal then recomputes extents, Turbo data and near/far
 * planes for whatever level is active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Reflection.Emit;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Base class for an Eyeshot environment. An environment offers a 3D viewing and manipulation window, and various methods and events to interactively work with 3D objects.
    /// </summary>
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Identifies the Environment.AutoRefresh dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoRefreshProperty = DependencyProperty.Register("AutoRefresh", typeof(bool), typeof(Environment), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAutoRefreshChanged));

        /// <summary>
        /// Static state shared by every Environment instance.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Raised only when a constructor runs to its end, so an instance that takes the early
        /// return in the constructor is not counted.
        /// </summary>
        static int InstanceCount = 0;

        /// <summary>
        /// Identifies the font family dependency property.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register(StringResolver.Lookup(966230703), typeof(System.Windows.Media.FontFamily), typeof(Environment), new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily(EnvironmentBase.GetDefaultFont().FontFamily.Name), OnFontFamilyChanged));

        /// <summary>
        /// Identifies the font style dependency property.
        /// </summary>
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register(StringResolver.Lookup(966230704), typeof(System.Windows.FontStyle), typeof(Environment), new FrameworkPropertyMetadata(default(System.Windows.FontStyle), OnFontStyleChanged));

        /// <summary>
        /// Identifies the font weight dependency property.
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register(StringResolver.Lookup(966230656), typeof(System.Windows.FontWeight), typeof(Environment), new FrameworkPropertyMetadata(default(System.Windows.FontWeight), OnFontWeightChanged));

        /// <summary>
        /// Identifies the font size dependency property.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register(StringResolver.Lookup(966230673), typeof(double), typeof(Environment), new FrameworkPropertyMetadata(10d, OnFontSizeChanged));

        /// <summary>
        /// Static defaults shared by all instances; each constructor copies values from here or
        /// builds its own.
        /// </summary>
        private static string DefaultName = StringResolver.Lookup(965884255);
        private static float LightIntensityA = 1f;
        private static float LightIntensityB = 1f;
        private static float LightPositionX = 0.5f;
        private static float LightPositionY = 0.5f;
        private static float LightPositionZ = 0f;
        private static float LightOffsetX = 0f;
        private static float LightOffsetY = -0.5f;
        private static float LightOffsetZ = -1f;
        internal static bool ShowDefaultGrid = true;

        /// <summary>
        /// Identifies the action mode dependency property.
        /// </summary>
        public static readonly DependencyProperty ActionModeProperty = DependencyProperty.Register(StringResolver.Lookup(965884053), typeof(actionType), typeof(Environment), new FrameworkPropertyMetadata(actionType.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActionModeChanged, CoerceActionMode));

        /// <summary>
        /// The default material is created once from the gray DefaultMaterialColor, used for its
        /// first two colors, plus black for the third, and shared by every instance that asks for
        /// GetDefaultMaterial.
        /// </summary>
        private static int MaxUndoSteps = 100;
        private static System.Drawing.Color DefaultMaterialColor = System.Drawing.Color.FromArgb(255, System.Drawing.Color.Gray);
        private static Material DefaultMaterial = new Material(StringResolver.Lookup(965884006), DefaultMaterialColor, DefaultMaterialColor, System.Drawing.Color.Black, 0f, 0f);

        /// <summary>
        /// Identifies the viewport border dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportBorderProperty = DependencyProperty.Register(StringResolver.Lookup(965883977), typeof(BorderSettings), typeof(Environment), new FrameworkPropertyMetadata(null, OnViewportBorderChanged));

        /// <summary>
        /// Identifies the selection color dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionColorProperty = DependencyProperty.Register(StringResolver.Lookup(965883998), typeof(System.Drawing.Color), typeof(Environment), new FrameworkPropertyMetadata(System.Drawing.Color.Gold, OnSelectionColorChanged));

        /// <summary>
        /// Identifies the dynamic selection color dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionColorDynamicProperty = DependencyProperty.Register(StringResolver.Lookup(965883939), typeof(System.Drawing.Color), typeof(Environment), new FrameworkPropertyMetadata(DefaultSelectionColor(), OnSelectionColorDynamicChanged));

        /// <summary>
        /// Identifies the selection line weight scale factor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionLineWeightScaleFactorProperty = DependencyProperty.Register(StringResolver.Lookup(965883919), typeof(float), typeof(Environment), new FrameworkPropertyMetadata(1f, OnSelectionLineWeightScaleFactorChanged));

        /// <summary>
        /// Identifies the default color dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultColorProperty = DependencyProperty.Register(StringResolver.Lookup(965884900), typeof(System.Drawing.Color), typeof(Environment), new FrameworkPropertyMetadata(System.Drawing.Color.Black, OnDefaultColorChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="Environment"/> class.
        /// </summary>
        public Environment()
        {
            // The stack starts empty here; code that later reads OpenBlock or
            // GetCurrentBlockRefsData needs at least one entry, because Stack.Peek throws on an
            // empty stack.
            openBlockStack = new Stack<OpenBlockData>();
            IsRecordingBlock = true;
            FrameTimeSeconds = 1d;
            // Block names in these collections are matched case-insensitively under the current
            // culture, so "Part" and "PART" count as the same block.
            blockCollection = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
            mouse3DOptions = CreateDefaultMouse3DSettings();
            ControlData = new ControlData
            {
                askForHwAcc = DefaultHardwareAcceleration()
            };
            blockCache = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
            blockBackup = new BlockKeyedCollection(StringComparer.CurrentCultureIgnoreCase);
            currentFileName = Layer.DefaultLayerName;
            cameraState = new Camera.CameraState();
            entityGraphics = new EntityGraphicsData();
            isRenderRequired = true;
            ErrorDetails = StringResolver.Lookup(965884255);
            frameStopwatch = new Stopwatch();
            pendingResizeCount = 4;

            selectionBoxColors = new SelectionBoxColorsSettings();
            selectionBoxOpacity = 0.5;
            magnifyingGlass = new MagnifyingGlassSettings();
            attributeVisibility = attributeReferenceVisibilityType.Normal;
            activeCursorId = 8;
            actionStack = new Stack<actionType>();

            selectionFilter = selectionFilterType.Entity;
            entitySnapshot = new Entity[0];
            SelectionProcessor = new PolygonSelector();

            // Eight light presets are built in a fixed order, and code that indexes lightSettings
            // depends on that order.
            lightSettings = new LightSettings[] { CreateKeyLight(), CreateFillLight(), CreateRimLight(), CreateTopLight(), CreateFlatLight(), CreateFlatLightAlt(), CreateFlatLightAltTwo(), CreateDefaultLightSettings() };
            SceneAmbientColor = System.Drawing.Color.FromArgb(50, 50, 50);
            nearClipDistance = DefaultZeroDouble();
            farClipDistance = 0.2;

            // Six clipping planes are created here; their back-reference to this environment is
            // set further down, once the rest of the state exists.
            clippingPlanes = (ClippingPlaneBase[])new ClippingPlane[] { new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane(), new ClippingPlane() };

            lightingController = new PlanarShadowRenderer();
            BackfaceOptions = new BackfaceSettings();
            frameColor = System.Drawing.Color.Gold;
            highlightColor = DefaultSelectionColor();
            pointSize = 1f;
            WireframeSettings = CreateWireframeSettings();
            ShadedSettings = CreateShadedSettings();
            FlatSettings = CreateFlatSettings();
            RenderedSettings = CreateRenderedSettings();
            orientation = orientationType.Isometric;

            fontScale = 1f;
            waitCursor = waitCursorType.RegenAndBoundingBox;
            pendingRedrawCount = DefaultMaxPatternRepetitions();
            gridColor = System.Drawing.Color.Black;
            HiddenLines = CreateHiddenLinesSettings();
            progressBar = new ProgressBar();
            isFpsVisible = true;
            frameCount = -1;
            titleText = StringResolver.Lookup(965884217);
            footerText = StringResolver.Lookup(965884162);
            tooltipText = StringResolver.Lookup(965884130);
            buttonOptions = new ButtonSettings();
            turboOptions = new TurboSettings();
            pageNumber = -1;
            userState = new object();
            isPaperViewEnabled = true;
            isViewChanging = true;
            renderPassCount = 300;
            shortcutKeys = new ShortcutKeysSettings();

            // From here on the constructor registers the instance globally and loads shared
            // resources, so it runs only after all fields above have their defaults.
            DoNothing();
            LogEnvironmentInfo();
            Logger.Instance.Trace(InstanceId, StringResolver.Lookup(965884072), new object[0]);
            UtilityEx.Environments.Add(this);
            new D3DShaders.MainClass();
            SetStaticRaiseEvents(false);

            // In the designer the control is treated as already loaded.
            if (DesignerProperties.GetIsInDesignMode(this))
                isLoaded = true;

            LoadCursors();
            MultiTouch = CreateDefaultMultiTouchSettings();
            SetViewportBorder(new BorderSettings());
            Viewports2 = new ViewportList(this);
            lastSize = Size;
            Materials2 = new MaterialKeyedCollection();
            activeBlocks = new BlockKeyedCollection();
            activeBlocks.SetEnvironment(this);
            TempEntities = new TempEntityList();
            Layers = new LayerKeyedCollection();
            TextStyles = new TextStyleKeyedCollection();
            LineTypes = new LineTypeKeyedCollection();

            fontCache = new FontDataDictionary();

            SetBoundingBox(new BoundingBox());

            InvokeLicenseService(null, null, null, false, false);

            // Gives each clipping plane its owning environment; the cast holds because the array
            // was filled with ClippingPlane objects above.
            for (int i = 0; i < clippingPlanes.Length; i++)
                ((ClippingPlane)clippingPlanes[i]).environment = this;

            // When the native renderer is in use and the control is loaded and rotating,
            // construction stops here, so the worker, the animation frame and step, the
            // manipulator, the instance count and the parent attachment are all skipped.
            if (UsesNativeRenderer() && isLoaded && isRotating)
                return;

            InitializeWorker();

            SetAnimationFrame(0);

            SetAnimationStep(1);

            InitializeObjectManipulator();

            // Counted only on a full construction, before the control attaches to its parent.
            InstanceCount++;

            AttachToParent();
        }


        #region Add-on

        /// <summary>
        /// Gets a value indicating whether the current object is open at root level.
        /// </summary>
        /// <value> True if not inside a block, false if inside a block.</value>        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOpenRootLevel
        {
            get
            {
                // The bottom entry of openBlockStack is the root level, so a count of one means
                // that no block has been opened inside it.
                return openBlockStack.Count == 1;
            }
        }

        /// <summary>
        /// Gets the current block reference entity.
        /// </summary>
        /// <value>The current block reference entity, or null if there is none.</value>        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BlockReference CurrentBlockReference
        {
            get
            {
                // Reads only the reference stack of the top open level, and yields null while
                // IsBlockOpen is true even if references are pushed.
                if (GetCurrentBlockRefsData().Count > 0 && !IsBlockOpen)
                {
                    return GetCurrentBlockRefsData().Peek().BlockReference;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the current block.
        /// </summary>
        /// <value>The current block.</value>        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Block CurrentBlock
        {
            get
            {
                // With no current reference the block being edited is the opened block; otherwise
                // it is the definition the reference points to, looked up by name in Blocks.
                if (CurrentBlockReference == null)
                    return OpenBlock;

                return Blocks[CurrentBlockReference.BlockName];
            }
        }

        /// <summary>
        /// Gets the open block.
        /// </summary>
        /// <value>The open block.</value>        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Block OpenBlock
        {
            // Throws if openBlockStack is empty, as Stack.Peek does on an empty stack.
            get { return openBlockStack.Peek().Block; }
        }

        /// <summary>
        /// Gets the current transformation.
        /// </summary>
        /// <value>The current block reference is final transformation.</value>        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Transformation CurrentTransformation
        {
            get
            {
                // Null at any level with no current reference, and callers such as the cameras
                // receive that null as "no block transform".
                return CurrentBlockReference?.AccumulatedParentsTransform;
            }
        }

        /// <summary>
        /// Caches the inverse of CurrentTransformation in the currentTransformation field, so it is
        /// inverted once and reused. SetCurrent, SetParentAsCurrentInternal and ResetToRootBlock
        /// set the field back to null whenever the reference chain changes. Returns null when there
        /// is no current reference.
        /// </summary>
        internal Transformation GetInverseCurrentTransformation()
        {
            if (CurrentTransformation != null)
            {
                if (currentTransformation == null)
                {
                    // The transform is cloned first so that Invert changes the cached copy and
                    // leaves the reference's own accumulated transform untouched.
                    currentTransformation = (Transformation)CurrentTransformation.Clone();
                    currentTransformation.Invert();
                }

                return currentTransformation;
            }

            return null;
        }

        /// <summary>
        /// Moves inside current block, so changes to coordinate system are relative to current block reference.
        /// </summary>
        public void OpenCurrentBlock(bool updateBoundingBox = true)
        {
            if (CurrentBlockReference != null)
            {
                // The current level's camera is saved into its own stack entry before the push, so
                // CloseOpenBlock can restore it when this level becomes the top again.
                SaveView(out openBlockStack.Peek().Camera);
                // After the push, GetCurrentBlockRefsData reads the new entry, so the reference
                // chain starts over inside the opened block.
                openBlockStack.Push(new OpenBlockData(Blocks[CurrentBlockReference.BlockName]));

                ResetViewsForCurrentTransformation();

                if (updateBoundingBox)
                    UpdateBoundingBox();
            }
        }

        /// <summary>
        /// Moves outside current block if opened, so changes to coordinate system are relative to World.
        /// </summary>
        public void CloseOpenBlock(bool updateBoundingBox = true)
        {
            // The root entry is never popped here; at root level the call does nothing.
            if (IsOpenRootLevel)
                return;

            // References pushed inside the level being closed must be unwound while that level is
            // still on top, because GetCurrentBlockRefsData only sees the top entry.
            ClearCurrentBlockReferences(false);

            OpenBlock.Entities.blockCenter = null;

            // After disposing the popped entry, the new top is the level that OpenCurrentBlock
            // saved a camera into, and that camera is restored.
            openBlockStack.Pop().Dispose();

            RestoreView(openBlockStack.Peek().Camera);

            ResetViewsForCurrentTransformation();

            this.CheckSmallArrays(Viewports2.Count);

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>
        /// Closes all blocks nesting openings, so changes to coordinate system will be relative to World
        /// </summary>
        public void ResetOpenBlocks(bool updateBoundingBox = true)
        {
            ResetOpenBlocksInternal(updateBoundingBox, false);
        }

        /// <summary>
        /// Pops every level above the root and restores the camera saved at each step, so the view
        /// ends at the outermost level's camera. It then clears the root's own references. With
        /// clearRoot set, the root entry is popped too and the stack is left empty, so the caller
        /// must push a new root before anything calls Peek.
        /// </summary>
        private void ResetOpenBlocksInternal(bool updateBoundingBox, bool clearRoot)
        {
            while (openBlockStack.Count > 1)
            {
                ClearCurrentBlockReferences(false);
                openBlockStack.Pop().Dispose();
                RestoreView(openBlockStack.Peek().Camera);
            }

            if (openBlockStack.Count == 1)
            {
                ClearCurrentBlockReferences(false);
                if (clearRoot)
                    openBlockStack.Pop().Dispose();
            }

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>
        /// Sets the stack of nested scene blocks as current, passing the ordered collection of references.
        /// </summary>
        /// <param name="parents">A collection of references.</param>
        public void SetCurrentStack(Stack<BlockReference> parents, bool updateBoundingBox = true)
        {
            // A null or empty stack clears the whole reference chain of the current level.
            if (parents == null || parents.Count == 0)
            {
                SetCurrent(null, updateBoundingBox);
                return;
            }

            // Enumerating a Stack goes from top to bottom, so reversing it gives outermost-first
            // order. For a stack with innermost C on top of B on top of A, SetCurrent runs for A,
            // then B, then C, which is the order Parents produces.
            BlockReference[] items = parents.Reverse().ToArray();

            int i = items.Length - 1;

            foreach (BlockReference item in items)
            {
                // Each step nests one more reference, and the bounding box is updated only once,
                // after the loop.
                SetCurrent(item, false);
                i--;
            }

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        /// <summary>
        /// Gets transformation of a stack.
        /// </summary>
        /// <param name="parents">A collection of references.</param>
        public Transformation GetStackTransformation(Stack<BlockReference> parents)
        {
            // The stack is walked from the top, innermost first, and each transform is multiplied
            // in on the left. For innermost C over B over A, the result is A * B * C, with the
            // outermost transform applied last.
            Transformation transformation = new Identity();

            foreach (BlockReference parent in parents)
            {
                transformation = parent.GetFullTransformation(Blocks) * transformation;
            }

            return transformation;
        }

        /// <summary>
        /// Sets a specified block reference as current.
        /// </summary>
        /// <param name="blockReference">The block reference to set as current.</param>
        public void SetCurrent(BlockReference blockReference, bool updateBoundingBox = true)
        {
            // Null climbs all the way out of the reference chain at this level.
            if (blockReference == null)
            {
                ClearCurrentBlockReferences(updateBoundingBox);

                this.CheckSmallArrays(Viewports2.Count);

                return;
            }

            if (blockReference is AnchorBlockReference)
            {
                throw new EyeshotException("Scene BlockReference " + blockReference.BlockName + " cannot be set as current");
            }

            Block blockTemp;
            string blockName;
            {
                int num = 0;
                BlockKeyedCollection coll = GetAllBlocks();

                do
                {
                    blockName = "__worldBlock" + num++;
                } while (coll.Contains(blockName));
            }

            blockTemp = new Block(blockName);

            // The temporary block gets a copy of every entity in the current list; the chosen
            // reference is then removed from it, so the block holds only the surroundings.
            blockTemp.Entities.AddRange(Entities);

            // Empty means this is the first reference entered at this level, so there is no outer
            // reference to chain to.
            bool empty = GetCurrentBlockRefsData().Count == 0;

            // The match is on the entity itself, so an equal-looking copy that is not in the list
            // makes the call throw.
            int posCurrent = IndexOfEntity(blockTemp.Entities, blockReference);
            if (posCurrent < 0)
                throw new EyeshotException("The BlockReference argument must be contained in one of the entities in the list");

            // Links the reference to the previous current reference, or to none at the first
            // level, before the new entry is pushed.
            blockReference.InitializeParent(empty ? null : GetCurrentBlockRefsData().Peek().BlockReference, this);
            blockReference.Selected = false;

            blockTemp.Entities.RemoveAtInternal(posCurrent);

            // When nesting deeper, the previous level's anchor reference goes into the new
            // temporary block, so the outer scene stays reachable through this chain.
            if (!empty)
                blockTemp.Entities.Add(GetCurrentBlockRefsData().Peek().ParentSceneBlockReference);

            GetBlockLibrary().Add(blockTemp);

            // Created at the origin and pointing to the temporary block; its transformation is
            // replaced below, after the push.
            AnchorBlockReference parentSceneBlockReference = new AnchorBlockReference(0, 0, 0, blockName, 0);
            Layers.EnsureEntityLayer(parentSceneBlockReference, null);
            if (!empty)
                ApplyParentAttributes(GetCurrentBlockRefsData().Peek(), parentSceneBlockReference);

            // CurrentTransformation is still the previous level's here, because the new entry is
            // not pushed yet; at the first level it is null.
            BlockReference turboParentSceneBlockReference = new BlockReference(CurrentTransformation, blockName);

            // From this push on, CurrentBlockReference returns the new reference, so the lines
            // below see the new level.
            GetCurrentBlockRefsData().Push(new CurrentBlockRefData(posCurrent, blockReference, parentSceneBlockReference, turboParentSceneBlockReference));

            currentTransformation = null;
            // The anchor gets the inverse of the new reference's full transform, so the
            // surrounding scene is drawn in the entered reference's own coordinates.
            parentSceneBlockReference.Transformation = (Transformation)CurrentBlockReference.GetFullTransformation(Blocks).Clone();
            parentSceneBlockReference.Transformation.Invert();
            parentSceneBlockReference.RegenMode = regenType.NotNeeded;

            this.CheckSmallArrays(Viewports2.Count);
            UpdateVisibleSelection();
            ResetViewsForCurrentTransformation();

            // Run only after the anchor has its transform and the cameras have been reset.
            parentSceneBlockReference.UpdateParentData(new TraversalParams(null, this));

            if (updateBoundingBox)
                UpdateBoundingBox();
        }

        internal void ResetToRootBlock()
        {
            ResetOpenBlocksInternal(false, true);
            openBlockStack.Push(new OpenBlockData(RootBlock));
            currentTransformation = null;
        }

        /// <summary>
        /// Gives the anchor the line type and line weight settings of the reference it leaves.
        /// byEntity copies the reference's own value, and byLayer copies only the method. Any other
        /// method takes the value from the accumulated parent attributes and marks the anchor
        /// byParent.
        /// </summary>
        private void ApplyParentAttributes(CurrentBlockRefData current, AnchorBlockReference parentSceneBlockReference)
        {
            BlockReference blockReference = current.BlockReference;

            GfxAttributesRendered fatherTa = blockReference.AccumulatedParentsAttributes;

            switch (blockReference.LineTypeMethod)
            {
                case colorMethodType.byEntity:
                    parentSceneBlockReference.LineTypeName = blockReference.LineTypeName;
                    parentSceneBlockReference.LineTypeMethod = colorMethodType.byEntity;
                    break;
                case colorMethodType.byLayer:
                    parentSceneBlockReference.LineTypeMethod = colorMethodType.byLayer;
                    break;
                default:
                    parentSceneBlockReference.LineTypeName = fatherTa.LineTypeName;
                    parentSceneBlockReference.LineTypeMethod = colorMethodType.byParent;
                    break;

            }

            switch (blockReference.LineWeightMethod)
            {
                case colorMethodType.byEntity:
                    parentSceneBlockReference.LineWeight = blockReference.LineWeight;
                    parentSceneBlockReference.LineWeightMethod = colorMethodType.byEntity;
                    break;
                case colorMethodType.byLayer:
                    parentSceneBlockReference.LineWeightMethod = colorMethodType.byLayer;
                    break;
                default:
                    parentSceneBlockReference.LineWeight = fatherTa.LineWeight;
                    parentSceneBlockReference.LineWeightMethod = colorMethodType.byParent;
                    break;
            }

        }

        /// <summary>
        /// Reads only the top open level, so the result changes whenever a block is opened or
        /// closed.
        /// </summary>
        internal Stack<CurrentBlockRefData> GetCurrentBlockRefsData()
        {
            return openBlockStack.Peek().CurrentBlockReferencesData;
        }

        /// <summary>
        /// Returns a list of nested parent block references of current stack.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stack<BlockReference> Parents
        {
            get
            {
                // Pushing the enumerated items into one stack and then building a second stack
                // from it keeps the original order. For innermost C over B over A, the result
                // again has C on top and A at the bottom.
                Stack<BlockReference> parents = new Stack<BlockReference>();

                foreach (CurrentBlockRefData item in GetCurrentBlockRefsData())
                {
                    parents.Push(item.BlockReference);
                }

                return new Stack<BlockReference>(parents);
            }
        }

        /// <summary>
        /// Same double reversal as Parents: the result lists the open blocks in the order of
        /// openBlockStack, innermost on top.
        /// </summary>
        internal Stack<Block> GetOpenBlocks()
        {
            Stack<Block> blocks = new Stack<Block>();

            foreach (OpenBlockData item in openBlockStack)
            {
                blocks.Push(item.Block);
            }

            return new Stack<Block>(blocks);
        }

        /// <summary>
        /// Sets the parent as current.
        /// </summary>
        public void SetParentAsCurrent(bool updateBoundingBox = true)
        {
            // The small-array check runs after the pop, against the entity list of the level that
            // is now current.
            SetParentAsCurrentInternal(updateBoundingBox);
            this.CheckSmallArrays(Viewports2.Count);
        }

        internal void SetParentAsCurrentInternal(bool updateBoundingBox)
        {
            // Does nothing when no reference is current.
            if (GetCurrentBlockRefsData().Count == 0)
                return;

            // Entities of the block being left are deselected before it stops being current.
            EntityList currentEntities = CurrentBlock.Entities;

            foreach (Entity entity in currentEntities)
            {
                entity.Selected = false;
            }

            CancelRegeneration();

            // The popped entry is disposed only at the end, because its reference and anchor are
            // still read below.
            CurrentBlockRefData top = GetCurrentBlockRefsData().Pop();

            currentTransformation = null;
            ResetViewsForCurrentTransformation();

            // The block of the popped reference has its entity boxes recomputed while the
            // temporary world block still exists in the library.
            Block blockToDelete = Blocks[top.BlockReference.BlockName];

            TraversalParams tp = new TraversalParams(null, this);
            foreach (Entity item in blockToDelete.Entities)
            {
                item.UpdateBoundingBox(tp);
            }

            // Removes the temporary "__worldBlock" block that SetCurrent added for this entry.
            GetBlockLibrary().Remove(top.ParentSceneBlockReference.BlockName);

            tp = new TraversalParams(null, this);
            // CurrentBlock now resolves one level up, so this refreshes the boxes of the level
            // being returned to.
            foreach (Entity item in CurrentBlock.Entities)
            {
                item.UpdateBoundingBox(tp);
            }

            UpdateVisibleSelection();

            if (updateBoundingBox)
                UpdateBoundingBox();

            top.Dispose();
        }

        private void CancelRegeneration()
        {
            if (Manipulator.IsEditing())
                Manipulator.Cancel();
        }

        /// <summary>
        /// Any manipulator edit is cancelled, because its coordinates belong to the old level.
        /// Every viewport camera then gets the new CurrentTransformation, which is null at the top
        /// of the chain.
        /// </summary>
        private void ResetViewsForCurrentTransformation()
        {
            if (Manipulator.IsEditing())
                Manipulator.Cancel();

            for (int i = 0; i < Viewports2.Count; i++)
                Viewports2[i].Camera.SetBlockTransformation(CurrentTransformation);
        }

        /// <summary>
        /// Sets any selected block reference as current.
        /// </summary>
        /// <param name="updateBoundingBox">updates Bounding Box</param>
        public void SetSelectionAsCurrent(bool updateBoundingBox = true)
        {
            // Despite its name, this flag is set when any entity is selected. The scan stops at
            // the first selected BlockReference and makes it current. If nothing is selected, the
            // chain is cleared. If only other entity types are selected, nothing changes.
            bool selectionEmpty = false;
            EntityList entities = Entities;

            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].Selected)
                {
                    selectionEmpty = true;
                    if (entities[i] is BlockReference)
                    {
                        SetCurrent((BlockReference)entities[i], updateBoundingBox);
                        break;
                    }
                }
            }

            if (!selectionEmpty)
                SetCurrent(null, updateBoundingBox);
        }

        private void ClearCurrentBlockReferences(bool updateBoundingBox)
        {
            // Each call pops exactly one entry while the count is positive, so the loop ends once
            // the chain is empty.
            while (GetCurrentBlockRefsData().Count > 0)
            {
                SetParentAsCurrentInternal(false);
            }

            if (updateBoundingBox)
                UpdateBoundingBox();

            UpdateVisibleSelection();
        }

        internal IList<Entity> GetCurrentEntities()
        {
            // When nested, returns a new list made of the current entities plus the anchor
            // reference, so checks also reach the surrounding scene; otherwise it returns the live
            // Entities list.
            if (GetCurrentBlockRefsData().Count > 0)
            {
                return new List<Entity>(Entities) { GetCurrentBlockRefsData().Peek().ParentSceneBlockReference };
            }

            return Entities;
        }

        /// <summary>
        /// Passes the given count, which callers set to the number of viewports, on to each entity
        /// in the current list.
        /// </summary>
        internal void CheckSmallArrays(int count)
        {
            CheckSmallArrays(GetCurrentEntities(), count);
        }

        internal static void CheckSmallArrays(IList<Entity> list, int count)
        {
            foreach (Entity entity in list)
            {
                entity.CheckIsSmallArray(count);
            }
        }

        /// <summary>
        /// Linear search that returns the first matching index, or -1 if the entity is absent.
        /// </summary>
        private static int IndexOfEntity(IList<Entity> entities, Entity entityToFind)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                if (entityToFind == entities[i])
                    return i;
            }

            return -1;
        }

        internal BlockReference CreateOpenBlockReference()
        {
            Block currentBlock = OpenBlock;

            // Places the reference at the block's base point; for example, a base point of (1,2,3)
            // with no camera block transform gives a translation by (1,2,3).
            Transformation t = new Translation(currentBlock.BasePoint.X, currentBlock.BasePoint.Y, currentBlock.BasePoint.Z);

            // When the camera has a block transform, it is applied after the base-point
            // translation.
            t = GetCamera().GetBlockTransformation() == null ? t : GetCamera().GetBlockTransformation() * t;

            return new BlockReference(t, currentBlock.Name) { LayerName = Layers.GetCurrentLayerName(), InternalRegenMode = regenType.NotNeeded };
        }

        internal void ClearConvexHulls(bool invalidateAll)
        {
            // The background traversal is stopped only on a full invalidation; the hull of every
            // block in Blocks is dropped either way.
            if (invalidateAll)
                BackgroundTraversal.GetInstance().Cancel();

            foreach (Block item in Blocks)
            {
                item.ConvexHull = null;
            }
        }

        internal void ClearParentConvexHulls()
        {
            // The traversal is always stopped here, before the hulls of all open blocks and of the
            // blocks behind the current level's parent references are dropped.
            BackgroundTraversal.GetInstance().Cancel();

            foreach (Block item in GetOpenBlocks())
            {
                item.ConvexHull = null;
            }

            if (CurrentBlockReference != null)
            {
                foreach (BlockReference item in Parents)
                {
                    Blocks[item.BlockName].ConvexHull = null;
                }
            }
        }

        /// <summary>
        /// Releases the data of every reference entry at every open level, without popping any
        /// entry.
        /// </summary>
        internal void ReleaseBlockReferenceData()
        {
            foreach (OpenBlockData item in openBlockStack)
            {
                foreach (CurrentBlockRefData item2 in item.CurrentBlockReferencesData)
                {
                    item2.Release();
                }
            }
        }

        /// <summary>
        /// Updates the scene bounding box considering all the entities in view.
        /// </summary>
        public void UpdateBoundingBox()
        {
            UpdateBoundingBoxInternal();
        }

        /// <summary>
        /// Recomputes the scene extents for the opened block, or copies them from SceneBounds when
        /// the extents are overridden. It then refreshes the render-context bounding box, the
        /// visual refinement and the Turbo complexity and simplified entities. Finally it
        /// invalidates each viewport's Z range, flags auto-size grids for recomputation, recomputes
        /// near and far points, and raises the bounding-box event.
        /// </summary>
        internal virtual void UpdateBoundingBoxInternal()
        {
            EntityCache = null;

            if (SceneBounds.OverrideSceneExtents)
            {
                SceneBounds.ActualMin = SceneBounds.Min;
                SceneBounds.ActualMax = SceneBounds.Max;
            }
            else
            {
                OpenBlock.Entities.UpdateBoundingBox();
                SceneBounds.ActualMin = OpenBlock.Entities.BoundingBoxMin;
                SceneBounds.ActualMax = OpenBlock.Entities.BoundingBoxMax;
            }

            ProcessRenderingPasses();

            int entitiesCount = OpenBlock.Entities.Count;
            Point3D min = SceneBounds.ActualMin, max = SceneBounds.ActualMax;
            double sizeX = max.X - min.X;
            double sizeY = max.Y - min.Y;
            double sizeZ = max.Z - min.Z;

            if ((object)renderContext != null)
            {
                renderContext.MakeCurrent();

                // The render-context bounding box is updated only when a context exists and at
                // least one viewport is present.
                if (Viewports2.Count > 0)
                    GetBoundingBox().UpdateExtents(renderContext, sizeY, sizeZ, sizeX, entitiesCount, max, GetActiveViewport(), GetLinearUnits());
            }

            // Skipped for an empty level unless the extents are overridden.
            if (entitiesCount > 0 || SceneBounds.OverrideSceneExtents)
                UpdateVisualRefinement();

            // While nested, the complexity is pinned at int.MaxValue instead of being counted from
            // the visible items.
            if (GetCurrentBlockRefsData().Count > 0)
                Turbo.currentComplexity = int.MaxValue;
            else
                Turbo.currentComplexity = UtilityEx.ComputeVisibleItemsCount(OpenBlock.Entities, Blocks, Layers);

            CreateDelayTimer();

            if (Turbo.Enabled)
            {
                Turbo.AddDelayChangedHandler(OnTurboTimerTick);

                // A DetailedDrawingDelay of 0 falls back to 300 for the hover timer interval.
                if (Turbo.DetailedDrawingDelay == 0)
                    hoverTimer.Interval = 300;
                else
                    hoverTimer.Interval = Turbo.DetailedDrawingDelay;

                if (GetCurrentBlockRefsData().Count > 0)
                {
                    List<Entity> allFast = new List<Entity>();
                    List<Entity> allEdges = new List<Entity>();

                    foreach (CurrentBlockRefData item in GetCurrentBlockRefsData())
                    {
                        // Simplified entities for each entry are built once and cached on the
                        // entry; later calls reuse item.Fast and item.EdgeFast.
                        if (item.Fast == null)
                        {
                            item.Fast = OpenBlock.Entities.BuildFastEntities(new BlockReference[] { item.TurboParentSceneBlockReference }, out item.EdgeFast);
                        }

                        allFast.AddRange(item.Fast);
                        allEdges.AddRange(item.EdgeFast);
                    }

                    SimplifiedEntities = allFast;
                    entitySnapshot = allEdges.ToArray();
                }
                else
                {
                    // At the top of the chain, the simplified data is rebuilt from the opened
                    // block only when it has entities; for an empty level the previous data is
                    // kept.
                    if (entitiesCount > 0)
                    {
                        DisposeSelectionEntities();
                        SimplifiedEntities = OpenBlock.Entities.BuildFastEntities(OpenBlock.Entities, out entitySnapshot);
                    }
                }
            }
            else
            {
                hoverTimer.Interval = 300;
                Turbo.RemoveDelayChangedHandler(OnTurboTimerTick);
                DisposeSelectionEntities();
            }

            RenderEntities();

            // Each viewport's Z range and near and far points depend on the new extents, so they
            // are refreshed after rendering.
            for (int i = 0; i < Viewports2.Count; i++)
            {
                Viewport viewport = Viewports2[i];

                viewport.Camera.InvalidateZRange(true);

                foreach (Grid item in viewport.Grids)
                {
                    if (item.AutoSize)
                        item.Recompute = true;
                }

                viewport.SetNearFarPoints(ComputeNearFarPoints(viewport));
            }

            UpdateVisibleSelection();
            IsRecordingBlock = false;
            OnBoundingBoxChanged();
        }

        /// <summary>
        /// Applies the same rule as UpdateBoundingBoxInternal: a delay of 0 becomes 300, and any
        /// other delay is used as it is.
        /// </summary>
        private void OnTurboTimerTick(object sender, EventArgs e)
        {
            if (Turbo.Enabled)
                hoverTimer.Interval = Turbo.DetailedDrawingDelay == 0 ? 300 : Turbo.DetailedDrawingDelay;
        }

        internal void UpdateVisualRefinement()
        {
            // Uses the root block's extents, not the opened block's, and changes FrameTimeSeconds
            // only when the X extent is not inverted.
            if (RootBlock.Entities.BoundingBoxMin.X <= RootBlock.Entities.BoundingBoxMax.X)
                FrameTimeSeconds = GetVisualRefinementDeviation();
        }

        /// <summary>
        /// Computes a visual refinement deviation from the size of the diagonal of the bounding box.
        /// </summary>
        public virtual double GetVisualRefinementDeviation()
        {
            // The tolerance comes from the diagonal of the root block's extents, whatever block is
            // currently open.
            return Utility.ComputeTolerance(new Size3D(RootBlock.Entities.BoundingBoxMin, RootBlock.Entities.BoundingBoxMax).Diagonal);
        }

        /// <summary>
        /// Processes semi transparency layering order.
        /// </summary>
        public void ProcessSemiTransparent()
        {
            // Runs only with AccurateTransparency enabled.
            if (!AccurateTransparency)
                throw new EyeshotException("Accurate transparency not enabled");

            // Builds a BSP renderer sized by the diagonal of the Entities box, draws all entities
            // into it with material attributes from the default color and default material, and
            // then builds the tree into the two render targets.
            Callbacks = new BspRenderer(renderContext, Entities.BoxSize.Diagonal);

            MaterialGfxAttributes opceCreator = new MaterialGfxAttributes(GetDefaultColor(), Layers, this) { EnvironmentIntensity = GetDefaultMaterial().Environment };

            DrawEntities(Entities, Entities.Count, Blocks, null, null, opceCreator, null);
            Callbacks.BuildTree(out primaryRenderTarget, out secondaryRenderTarget);
        }

        #endregion
    }
}
