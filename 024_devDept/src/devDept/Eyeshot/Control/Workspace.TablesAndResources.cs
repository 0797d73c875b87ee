using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using devDept.Diagnostic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Control
{
	#region Workspace ---------------------------------------------------------------

	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Font of the overlay elements

		/// <summary>
		/// The family of the control's font, that a legend with no family of its own uses.
		/// </summary>
		internal System.Windows.Media.FontFamily GetEffectiveFontFamily()
		{
			return new System.Windows.Media.FontFamily(Font.FontFamily.Name);
		}

		internal System.Windows.FontStyle GetEffectiveFontStyle()
		{
			return Font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
		}

		internal System.Windows.FontWeight GetEffectiveFontWeight()
		{
			return Font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
		}

		/// <summary>
		/// The size of the control's font in device independent units (1/96 inch), as the legends read it.
		/// </summary>
		internal double GetEffectiveFontSize()
		{
			return Font.SizeInPoints * 96 / 72;
		}

		#endregion

		#region Grouping objects

		internal BlockReference InsertBlockReference(string blockName, BlockReference selection)
		{
			BlockReference sel = selection;

			bool isEntityAdded = false;

			// if a BlockReference is being passed check if entity is part of the document and add it if not
			if (selection != null)
			{
				blockName = selection.BlockName;

				if (!Entities.Contains(selection))
				{
					Entities.Add(selection);
					isEntityAdded = true;
				}
			}
			else
			{
				// if no BlockReference is passed (selection maybe null) then try to group the currently selected entities

				if (Entities.Count == 0)
					return null;

				// creates a new block name if none was supplied
				if (string.IsNullOrEmpty(blockName))
					blockName = UtilityEx.GetUnusedBlockName(@"----", Blocks, false);
				else if (Blocks.Contains(blockName))
					// a block with the supplied name already exists
					throw new EyeshotException("blockName is already present, please remove the block first if you want to call this method more than once");
			}

			List<string> usedBlocksNames = new List<string>();

			if (selection != null)
			{
				// An existing reference keeps its own block, so blockName was replaced by
				// selection.BlockName and the lookup expects that block to exist.
				Block parentBlock = Blocks[blockName];

				usedBlocksNames.Add(blockName);

				// adding used blocks names from the first block that could contain nested blocks - the others were added to the collection before
				// we only need to add used block names from blocks related to newly added parentBlocks
				foreach (Entity entity in parentBlock.Entities)
					if (entity is BlockReference)
						((BlockReference)entity).GetBlocksNamesInternal(Blocks, usedBlocksNames, true);

			}
			else
			{
				List<int> selected = new List<int>();

				// preparing the selected entities to be moved inside a block
				// all entities are moved from the Entities collection and inserted on the new block collection
				for (int i = 0; i < Entities.Count; i++)
				{
					Entity ent = Entities[i];

					if (ent.Selected)
					{
						selected.Add(i);
						// Grouped entities are deselected so the block's content does not carry
						// selection state inside the block.
						ent.Selected = false;

						// used to remove nested blocks inside block
						if (ent is BlockReference)
							((BlockReference)ent).GetBlocksNamesInternal(Blocks, usedBlocksNames, true);
					}
				}

				if (selected.Count == 0)
					return null;

				Block parentBlock = new Block(blockName, 0, 0, 0);
				Blocks.Add(parentBlock);

				// Walk the selected indices from last to first: removing a higher index first
				// keeps the lower stored indices valid. Entities keep their relative order inside
				// the new block.
				for (int i = selected.Count - 1; i >= 0; i--)
				{
					int selInd = selected[i];
					parentBlock.Entities.Add(Entities[selInd]);
					// RemoveAtNoDispose is used because the entity now lives in the block;
					// disposing it here would free data still in use by the block.
					Entities.RemoveAtNoDispose(selInd);
				}

				// adding `blockName` to the list - helps with centering the newly created BlockReference
				usedBlocksNames.Add(blockName);

				// create the BlockReference with the new block
				sel = new BlockReference(0, 0, 0, blockName, 0);
				Entities.Add(sel);
			}

			Dictionary<string, Point3D> blockCentering = new Dictionary<string, Point3D>();

			// Centering blocks - start

			Point3D blockRefCentering = Point3D.Origin;

			// Calculating proper centering
			// iterate all blocks and find proper center for all of them except from the start point which will be selected from the new block which contains all entities
			foreach (string usedBlockName in usedBlocksNames)
			{
				Block usedBlock = Blocks[usedBlockName];

				Point3D usedBlockMin = Point3D.MinValue;
				Point3D usedBlockMax = Point3D.MaxValue;

				List<Point3D> bboxPts = new List<Point3D>();

				if (usedBlock.Entities.Count != 0)
				{
					foreach (Entity entity in usedBlock.Entities)
						if (entity.Visible && Layers[entity.LayerName].Visible && entity.BoxMin != null && entity.BoxMin != Geometry.Point3D.MinValue)
						{
							bboxPts.Add(entity.BoxMin);
							bboxPts.Add(entity.BoxMax);
						}

					// The min/max pair is filled in place from the collected box corners. If no
					// entity is visible or has a box, bboxPts stays empty and the centre comes
					// from the initial extreme values.
					Utility.UpdateMinMax(null, bboxPts, bboxPts.Count, usedBlockMax, usedBlockMin);

					// Example: box min (0,0,0) and max (10,4,2) give mid (5,2,1); every entity in
					// the block is then shifted by (-5,-2,-1) so the block geometry sits around
					// its own origin.
					Point3D mid = Point3D.MidPoint(usedBlockMax, usedBlockMin);

					// Saving the centering for the parentBlock which contains newly grouped entities
					if (usedBlockName == blockName)
						blockRefCentering = mid;

					// Add throws on a duplicate key, so usedBlocksNames must not list the same
					// block twice; the parent name is added once after the nested names are
					// collected.
					blockCentering.Add(usedBlockName, mid);

					foreach (Entity ent in usedBlock.Entities)
						ent.Translate(-mid.X, -mid.Y, -mid.Z);
				}
			}

			// these lines move the attributes of all BlockReferences taking into account the blocks they refer to are already centered
			foreach (string blockRefName in usedBlocksNames)
				foreach (Entity entity in Blocks[blockRefName].Entities)
					if (entity is BlockReference)
					{
						BlockReference blockRef = (BlockReference)entity;

						if (blockRef.Attributes.Count > 0)
						{
							if (blockCentering.ContainsKey(blockRef.BlockName))
							{
								Point3D pnt = blockCentering[blockRef.BlockName];

								// Attribute insertion points are moved by the same offset as the
								// referenced block's content, so attributes keep their place
								// relative to the geometry once the block is centred.
								foreach (KeyValuePair<string, AttributeReference> entry in blockRef.Attributes)
									entry.Value.InsertionPoint -= pnt;
							}
						}
					}

			// these lines move all entities inside each block based on the value found for the block they belong to
			foreach (string usedBlockName in usedBlocksNames)
			{

				Block usedBlock = Blocks[usedBlockName];

				if (blockCentering.ContainsKey(usedBlockName))
				{
					foreach (Entity entity in usedBlock.Entities)
					{
						if (entity is BlockReference)
						{
							BlockReference blockRef = (BlockReference)entity;

							if (blockCentering.ContainsKey(blockRef.BlockName))
							{
								Point3D pnt = blockCentering[blockRef.BlockName];

								// Each nested reference is translated by its block's centre to
								// undo the shift applied to that block's entities. The referenced
								// geometry therefore keeps its world position.
								blockRef.Transformation *= new Translation(pnt.X, pnt.Y, pnt.Z);
								blockRef.RegenMode = regenType.RegenAndCompile;
							}
						}
					}
				}
			}

			// Centering blocks - end

			// Changing coordinate system of the newly created BlockReference
			// The newly created BlockReference is added at the end of the Entities collection
			// since new entities are created normally with no transformation applied
			sel.Transformation = sel.Transformation * new Translation(blockRefCentering.X, blockRefCentering.Y, blockRefCentering.Z);
			sel.RegenMode = regenType.RegenAndCompile;

			// Regen runs while sel is still in Entities, so the reference is regenerated with its
			// new transformation.
			Entities.Regen();

			// A reference that was not in Entities on entry is taken out again, so the caller's
			// collection looks as it did before; NoDispose keeps its regenerated data.
			if (isEntityAdded)
				Entities.RemoveAtNoDispose(Entities.IndexOf(sel));

			return sel;
		}
		#endregion

		#region Layers

		/// <summary>
		/// Gets or sets the materials of the document; null when the document has none (a drawing's).
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal MaterialKeyedCollection Materials { get => (Document as DesignDocument)?.Materials; set => ((DesignDocument)Document).Materials = value; }

		/// <summary>
		/// Gets the collection of Layers in the document.
		/// </summary>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayerKeyedCollection Layers { get => Document.Layers; set => Document.Layers = value; }

		internal void SetInternalElementsLayerName(string layerName)
		{
			// An unchanged name returns early, so the internal entities are not walked again.
			if (layerName == Document.internalElementsLayerName)
				return;

			Document.internalElementsLayerName = layerName;

			// Manipulator, clipping plane meshes and viewport icons are all moved to the new layer
			// name, so every internal element follows the new name.
			LayerKeyedCollection.UpdateEntitiesLayerName(Manipulator.Entities, Document.internalElementsLayerName);

			LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane0().clippingPlaneMesh, Document.internalElementsLayerName);
			LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane1().clippingPlaneMesh, Document.internalElementsLayerName);
			LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane2().clippingPlaneMesh, Document.internalElementsLayerName);
			LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane3().clippingPlaneMesh, Document.internalElementsLayerName);
			LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane4().clippingPlaneMesh, Document.internalElementsLayerName);
			LayerKeyedCollection.UpdateEntitiesLayerName(GetClippingPlane5().clippingPlaneMesh, Document.internalElementsLayerName);

			foreach (Viewport vp in Viewports)
			{
				ViewCubeIcon viewCubeIcon = vp.ViewCubeIcon;
				if (viewCubeIcon != null)
				{
					LayerKeyedCollection.UpdateEntitiesLayerName(viewCubeIcon.Entities, Document.internalElementsLayerName);
					LayerKeyedCollection.UpdateEntitiesLayerName(viewCubeIcon.GetBorderEntities(), Document.internalElementsLayerName);
				}

				OriginSymbol originSymbol = vp.OriginSymbol;
				if (originSymbol != null)
					LayerKeyedCollection.UpdateEntitiesLayerName(originSymbol.Entities, Document.internalElementsLayerName);

				CoordinateSystemIcon coordSysIcon = vp.CoordinateSystemIcon;
				if (coordSysIcon != null)
					LayerKeyedCollection.UpdateEntitiesLayerName(coordSysIcon.Entities, Document.internalElementsLayerName);
			}
		}
		#endregion

		#region LineTypes

		/// <summary>
		/// Gets the collection of LineTypes.
		/// </summary>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LineTypeKeyedCollection LineTypes { get => Document.LineTypes; set => Document.LineTypes = value; }
		#endregion

		#region HatchPatterns

		/// <summary>
		/// Gets the collection of HatchPatterns.
		/// </summary>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HatchPatternKeyedCollection HatchPatterns { get => Document.HatchPatterns; set => Document.HatchPatterns = value; }
		#endregion

		#region TextStyles

		/// <summary>
		/// Gets the collection of TextStyles.
		/// </summary>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextStyleKeyedCollection TextStyles { get => Document.TextStyles; set => Document.TextStyles = value; }
        #endregion

        #region Work management

		/// <summary>Occurs when the read/write progress has changed.</summary>
		[Description("Occurs when the read/write progress has changed.")]
		[System.ComponentModel.Category("Workspace")]
		public event WorkUnit.ProgressChangedEventHandler ProgressChanged
		{
			add { WorkProgressHandler += value; }
			remove { WorkProgressHandler -= value; }
		}
		#endregion

		#region IsInDesignMode

		/// <summary>Returns <see langword="true"/> if running within designer (Visual Studio or similar) or in VSTAB environment.</summary>
		/// <returns><see langword="true"/> if running within designer (Visual Studio or similar) or in VSTAB environment; otherwise <see langword="false"/>.</returns>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public sealed override bool IsDesignMode()
		{
			return IsWorkRunning;
		}
        #endregion


		/// <summary>See document for <see cref="OriginTexture"/> for the original material definition.<br/>In this class it is possible to specify a custom texture for the Origin symbol texture override.</summary>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Bitmap OriginTextureOverride
		{
			get { return ViewBitmap; }
			set { ViewBitmap = value; }
		}

		#region InstanceId

		/// <summary>Internal unique identifier of the <see cref="Workspace"/>.</summary>
		[System.ComponentModel.Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InstanceId
		{
			get => SceneName;
			private set => SceneName = value;
		}
		#endregion


		void LogStartup()
		{
			InstanceId = ControlData.InstanceId;
			Logger.Instance.WriteHeader();
			Logger.Instance.Info(InstanceId, BuildAboutText(true, false));
		}


		internal virtual void InitializeEntitiesGraphicsData() => EntityGraphics = RenderContext.CreateEntityGraphicsData(this);


		void DisposeAndInvalidate(object state)
		{
			if (StatusTimer != null)
			{
				StatusTimer.Dispose();
				StatusTimer = null;
			}

			Invalidate();
		}


		internal bool UpdateViewports(bool compile)
		{
			var propertiesApplied = false;
			if (Viewports != null)
			{
				foreach (Viewport v in Viewports)
					propertiesApplied = v.SetPropertiesToCameraAndLights(compile);
			}
			return propertiesApplied;
		}

		internal static void TraceLog(string message, TraceLevel level, Exception exception, params object[] args)
		{
			switch (level)
			{
				case TraceLevel.Error:
					Logger.Instance.Error(message, exception, args);
					break;
				case TraceLevel.Warning:
					Logger.Instance.Warn(message, exception, args);
					break;
				case TraceLevel.Info:
					Logger.Instance.Info(message, args);
					break;
				case TraceLevel.Verbose:
					Logger.Instance.Trace(message, args);
					break;
			}
		}


		/// <summary>Releases allocated resources.</summary>
		/// <param name="disposing">When <see langword="true"/> it releases both managed and unmanaged resources; when <see langword="false"/> it releases only unmanaged. For general information about Disposable Types <see href="https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose">Implementing a Dispose method - Docs</see>.</param>
		protected override void Dispose(bool disposing)
		{
			Logger.Instance.Trace(InstanceId, "Disposing");

			if (disposing)
			{
				Components?.Dispose();

				// When an async file write is running, the release runs on a separate thread;
				// otherwise it runs synchronously before base.Dispose.
				InvokeOnUiThread(new DeferredAction(ReleaseWorkspaceResources));
			}

			// disposed AFTER MakeCurrent()
			base.Dispose(disposing);

			Logger.Instance.Trace(InstanceId, "Disposed");

			// The weak reference for this workspace is removed from RuntimeInstances by rebuilding
			// the bag, since ConcurrentBag cannot remove a chosen item.
			var runtimeInstance = Utility.RuntimeInstances.FirstOrDefault(new Func<WeakReference<IWorkspaceInternal>, bool>(IsSameWorkspace));
			if (runtimeInstance == null)
				Logger.Instance.Trace(InstanceId, "No running instances found");

			Utility.RuntimeInstances = new ConcurrentBag<WeakReference<IWorkspaceInternal>>(Utility.RuntimeInstances.Except(new[] { runtimeInstance }));
		}

		void InvokeOnUiThread(DeferredAction action)
		{
			InvokeGate gate = new InvokeGate();
			gate.Owner = this;
			gate.Callback = action;

			// A busy async write defers the callback to a new thread, so this call returns without
			// waiting for it.
			if (IsBusy && IsWritingFileAsync)
			{
				new Thread(new ThreadStart(gate.InvokeAndSignal)).Start();
				return;
			}

			gate.Callback.Invoke();
		}


		internal override void ReleaseWorkspaceResources()
		{
			base.ReleaseWorkspaceResources();

			// Makes the context current before the resources that depend on it are released below.
			renderContext?.MakeCurrent();

			Document.SetWorkspace(null);
			StopAnimation(true);

			CpcState.Dispose();
			GetBoundingBoxSettings().Dispose();
			ParallelConveHull.Instance.Dispose(this);

			CloseToRootLevel(false, true);

			ActiveTexture?.Dispose();

			// Viewports must be disposed last
			for (int cont = 0; cont < Viewports.Count; cont++)
				Viewports[cont].Dispose();

			if (backgroundWorker.IsBusy)
			{
				backgroundWorker.CancelAsync();
				// Blocks until the worker signals that it has finished, so autoResetEvent is not
				// disposed while the worker may still set it.
				autoResetEvent.WaitOne();
			}

			if (autoResetEvent != null)
			{
				autoResetEvent.Dispose();
				autoResetEvent = null;
			}

			backgroundWorker.DoWork -= doWorkHandler;
			backgroundWorker.ProgressChanged -= BackgroundProgress;
			backgroundWorker.RunWorkerCompleted -= BackgroundWorkCompleted;

			backgroundWorker.Dispose();

			if (SnapshotBitmap != null) SnapshotBitmap.Dispose();
			if (HoverBitmap != null) HoverBitmap.Dispose();
			if (CursorBitmap != null) CursorBitmap.Dispose();
			if (OverlayBitmap != null) OverlayBitmap.Dispose();
			if (LogoBitmap != null) LogoBitmap.Dispose();

			SnapshotBitmap = null;
			HoverBitmap = null;
			CursorBitmap = null;
			OverlayBitmap = null;
			LogoBitmap = null;

			if (ProgressIndicator != null) ProgressIndicator.Dispose();
			ProgressIndicator = null;

			if (AnimationTimer != null) AnimationTimer.Dispose();

			FreeCursors();

			DisposeComponents();
		}

		void ReleaseCursor(ref Cursor c)
		{
			if (c == null)
				return;

			// Standard cursors are shared and must not be disposed here; they are only dropped
			// from the field.
			if (!StandardCursors.Contains(c))
				c?.Dispose();

			c = null;
		}


		protected override void FreeCursors()
		{
			ReleaseCursor(ref panCursor);
			ReleaseCursor(ref rotateCursor);
			ReleaseCursor(ref zoomWindowCursor);
			ReleaseCursor(ref zoomCursor);
			ReleaseCursor(ref pickBoxCursor);

			if (CursorTypes != null)
			{
				foreach (KeyValuePair<cursorType, Cursor> pair in CursorTypes)
				{
					// Only the local copy is set to null; the dictionary entries are removed by
					// Clear below.
					var value = pair.Value;
					ReleaseCursor(ref value);
				}

				CursorTypes.Clear();
			}

			base.FreeCursors();
		}


		void DisposeComponents()
		{
			DetachMouse3DEvents();

			if (ContextMenuStrip != null)
			{
				ContextMenuStrip.Dispose();
				ContextMenuStrip = null;
			}

			ZoomMenuItem?.Dispose();
			PanMenuItem?.Dispose();
			Mouse3DMenuItem?.Dispose();
			AutoCenterMenuItem?.Dispose();
			CenterNeverShowMenuItem?.Dispose();
			CenterAlwaysShowMenuItem?.Dispose();
			CenterShowWhenActiveMenuItem?.Dispose();
			cotOptionsMenu?.Dispose();
			LockHorizonMenuItem?.Dispose();
		}

		internal bool IsReady()
		{
			return IsPanning;
		}

		internal void SetReady(bool flag)
		{
			IsPanning = flag;
		}


		// These operations are enough to delete the OpenGL context
		protected override void OnHandleDestroyed(EventArgs e)
		{
			Logger.Instance.Trace(InstanceId, "Destroying handle");

			InvokeOnUiThread(new DeferredAction(ReleaseGraphicsResources));

			ShutdownTimers();

			base.OnHandleDestroyed(e);
		}

		void ShutdownTimers()
		{
			IsRotating = false;

			if (debouncingTimer != null)
			{
				debouncingTimer.Stop();
				debouncingTimer.Tick -= OnRefreshTimerTick;
				debouncingTimer.Dispose();
				debouncingTimer = null;
			}

			DetachMouse3DEvents();

			MultiTouchHandler?.Dispose();
		}


		internal virtual void ReleaseGraphicsResources()
		{
			SetReady(true);

			if (renderContext != null)
			{
				// Stops the load timer before the context is released, so its tick cannot reach
				// resources that are being freed.
				debouncingTimer?.Stop();

				// Freeing graphics resources needs the context to be current. The context itself
				// is disposed last, after everything that uses it.
				renderContext.MakeCurrent();

				GetBoundingBoxSettings().FreeGraphicsResources();
				Manipulator.FreeGraphicsResources();

				foreach (ClippingPlane plane in ClippingPlanes)
					plane.Dispose();

				Document.FreeGraphicsResources();

				DisposeBlockEntities();

				TempEntities2?.FreeGraphicsResources();

				for (int cont = 0; cont < Viewports.Count; cont++)
					Viewports[cont].FreeGraphicsResources();

				ProgressIndicator?.Dispose();
				ActiveTexture?.FreeResources();
				Manipulator.Dispose();
				EntityGraphics?.Dispose();

				for (int i = 0; i < TextureList.Length; i++)
					TextureList[i].Dispose();

				planarShadowRenderer.Dispose();
				MagnifyingGlass.Dispose();
				ResetShaders();

				if (FallbackMosaic != null)
				{
					FallbackMosaic.Dispose();
					FallbackMosaic = null;
				}

				if (MosaicA != null)
				{
					MosaicA.Dispose();
					MosaicA = null;
				}

				if (MosaicB != null)
				{
					MosaicB.Dispose();
					MosaicB = null;
				}

				if (MosaicC != null)
				{
					MosaicC.Dispose();
					MosaicC = null;
				}

				if (MosaicD != null)
				{
					MosaicD.Dispose();
					MosaicD = null;
				}

				if (CurrentEnvironment != null)
				{
					CurrentEnvironment.Dispose();
					CurrentEnvironment = null;
				}

				if (CursorTexture != null)
				{
					CursorTexture.Dispose();
					CursorTexture = null;
				}

				renderContext.Dispose();
				renderContext = null;
			}
		}


		internal void InitializeGraphics()
		{
			Logger.Instance.Trace(InstanceId, "Reinitializing graphics resources");

			CompileUserInterfaceElements();

			if (Entities != null)
			{
				Logger.Instance.Trace(InstanceId, "- Initializing entities graphics resources...");
				Entities.InitializeGraphicsResources();
			}

			if (Materials != null)
			{
				Logger.Instance.Trace(InstanceId, "- Initializing materials graphics resources...");
				Materials.InitializeGraphicsResources();
			}

			for (var cont = 0; cont < Viewports.Count; cont++)
			{
				Viewport vp = Viewports[cont];
				Logger.Instance.Trace(InstanceId, "- Initializing viewport #{0} graphics resources...", vp.Id);
				vp.InitializeGraphicsResources();
			}

			// Environment mapping is switched off when the context lacks multitexturing support.
			if (!renderContext.MultitexturingSupported)
				RenderedDisplaySettings.EnvironmentMapping = false;

			Logger.Instance.Trace(InstanceId, "- Initialization completed.");
		}


		internal static bool IsContextValid(RenderContextBase renderContextBase)
		{
			return renderContextBase != null && renderContextBase.IsValid();
		}

		internal bool HasValidContext()
		{
			return IsContextValid(renderContext);
		}

		/// <summary>This method clears all items internally managed by this class.</summary>
		public virtual void Clear()
		{
			if (TempEntities2 != null)
				TempEntities2.Clear();

			SceneNames = null;
			BlockStacks = null;

			ClearFlattenedTree(true);

			ParallelConveHull.Instance.Dispose(this);

			CloseToRootLevel(false, true);

			ClearBlockCollections();

			Document.Clear();

			for (var cont = 0; cont < viewports.Count; cont++)
				viewports[cont].DisableGrid();

			SetPaintError(false);
		}

		void ClearBlockCollections()
		{
			DisposeBlockEntities();

			ExtraBlocks.Clear();
			GetBlockCollection().Clear();
		}

		void DisposeBlockEntities()
		{
			foreach (Block b in ExtraBlocks)
				foreach (Entity e in b.Entities)
					e.Dispose();

			foreach (Block b in GetBlockCollection())
				foreach (Entity e in b.Entities)
					e.Dispose();
		}

		/// <summary>
		/// Optimizes initialized viewport size for the given DPI (dots per inch)
		/// settings of the current primary screen.<br />
		/// Effects font sizes for manipulators and various other on-screen elements.
		/// </summary>
		public void ScaleForDPI()
		{
			// Size, fonts and element sizes are all multiplied by the same scaling level; for
			// example, a level of 1.5 turns a 100×80 size into 150×120. Calling this twice scales
			// twice.
			Size = UtilityEx.ScaleSize(Size);

			ApplyScaling();
		}

		private void ApplyScaling()
		{
			//Changing the global font to scale up
			Font = UtilityEx.ScaleFont(Font, false);

			//Parsing the changes through the individual components
			foreach (Viewport vp in Viewports)
				vp.ScaleForDPI();

			Manipulator.Size = UtilityEx.ScaleForDpi(Manipulator.Size, GetScalingLevel());

			ButtonStyle.Size = UtilityEx.ScaleForDpi(ButtonStyle.Size, GetScalingLevel());

			MagnifyingGlass.Size = UtilityEx.ScaleSize(MagnifyingGlass.Size);

			PickBoxSize = UtilityEx.ScaleInt(PickBoxSize);
		}
	}
	#endregion
}
