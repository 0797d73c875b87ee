/*
 * Adds multitouch events, document attachment, control handles, wait cursors, assembly information
 * and block lookup to the workspace. Each public multitouch event stores its handlers in a backing
 * delegate field, and the matching Raise method invokes that field; RaiseTouchEvent picks the
 * fields from the flags of one TouchEventArgs. SubscribeMultiTouch wires the virtual OnMultiTouch
 * handlers to these events only while MultiTouch.Enabled, and they forward to MultiTouchHandler.
 * SetDocument2 moves the workspace from one Document to another, and TempEntities, Entities,
 * Blocks and RootBlock read from that attached document. GetAllBlocks and GetBlockNames merge the
 * document blocks with two optional secondary collections.
 */
using devDept.Diagnostic;
using devDept.Eyeshot.Control.MultiTouch;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
		#region MultiTouch

		#region Events
		/// <summary> Occurs when a multitouch surface is pressed. </summary>
		[Description("Occurs when a multitouch surface is pressed.")]
		[Category("Workspace")]
		public event MultiTouchEventHandler MultiTouchDown
		{
			add { MultiTouchDownHandler += value; }
			remove { MultiTouchDownHandler -= value; }
		}

		/// <summary> Occurs when a multitouch surface is released. </summary>
		[Description("Occurs when a multitouch surface is released.")]
		[Category("Workspace")]
		public event MultiTouchEventHandler MultiTouchUp
		{
			// Handlers added here go into the FingerMove field. RaiseMultiTouchUp invokes that
			// field, and so does RaiseTouchEvent when the arguments have IsTouchUp.
			add { FingerMove += value; }
			remove { FingerMove -= value; }
		}

		/// <summary> Occurs when a multitouch movement is performed. </summary>
		[Description("Occurs when a multitouch movement is performed.")]
		[Category("Workspace")]
		public event MultiTouchEventHandler MultiTouchMove
		{
			// Handlers added here go into the MultiTouchEnded field. RaiseMultiTouchMove invokes
			// that field, and so does RaiseTouchEvent when the arguments have IsTouchMove.
			add { MultiTouchEnded += value; }
			remove { MultiTouchEnded -= value; }
		}

		/// <summary> Occurs when a multitouch surface is double-clicked. </summary>
		[Description("Occurs when a multitouch surface is double-clicked.")]
		[Category("Workspace")]
		public event MouseEventHandler MultiTouchDoubleClick
		{
			add { CustomMouseDoubleClick += value; }
			remove { CustomMouseDoubleClick -= value; }
		}

		/// <summary> Occurs when a finger touches and holds a multitouch surface. </summary>
		[Description("Occurs when a finger touches and holds a multitouch surface.")]
		[Category("Workspace")]
		public event MouseEventHandler MultiTouchClick
		{
			// Handlers are stored in CustomMouseDown, which RaiseMultiTouchClick invokes.
			add { CustomMouseDown += value; }
			remove { CustomMouseDown -= value; }
		}
		#endregion

		internal void RaiseMultiTouchDown(TouchEventArgs a)
        { 
            // The null check skips the call when no handler is attached; the Raise methods below
            // follow the same pattern.
            if (MultiTouchDownHandler != null)
            { 
                MultiTouchDownHandler(this, a); 
            }
        }

        internal void RaiseMultiTouchUp(TouchEventArgs a)
        {
            if (FingerMove != null)
            {                 
                FingerMove(this, a); 
            }
        }

        internal void RaiseMultiTouchMove(TouchEventArgs a)
        {
            if (MultiTouchEnded != null)
            {                 
                MultiTouchEnded(this, a); 
            }
        }

        internal void RaiseMultiTouchDoubleClick(MouseEventArgs a)
        {
            if (CustomMouseDoubleClick != null)
            {                 
                CustomMouseDoubleClick(this, a); 
            }
        }

        internal void RaiseMultiTouchClick(MouseEventArgs a)
        {
            if (CustomMouseDown != null)
            {                 
                CustomMouseDown(this, a); 
            }
        }

        internal void SubscribeMultiTouch()
        {
            // Removing first means a repeated call never attaches the same handler twice. It also
            // means that turning MultiTouch.Enabled off and calling again leaves no handlers at
            // all.
            UnsubscribeMultiTouch();

            if (this.MultiTouch.Enabled)
            {
                MultiTouchMove += new MultiTouchEventHandler(OnMultiTouchMove);
                MultiTouchDown += new MultiTouchEventHandler(OnMultiTouchDown);
                MultiTouchUp += new MultiTouchEventHandler(OnMultiTouchUp);
                MultiTouchClick += new MouseEventHandler(OnMultiTouchClick);
                MultiTouchDoubleClick += new MouseEventHandler(OnMultiTouchDoubleClick);
            }
        }

        /// <summary>
        /// The new delegates match the ones attached earlier because delegate equality compares
        /// target and method. Removing a handler that was never attached does nothing, so this is
        /// harmless to call at any time.
        /// </summary>
        internal void UnsubscribeMultiTouch()
        {
            {
                MultiTouchMove -= new MultiTouchEventHandler(OnMultiTouchMove);
                MultiTouchDown -= new MultiTouchEventHandler(OnMultiTouchDown);
                MultiTouchUp -= new MultiTouchEventHandler(OnMultiTouchUp);
                MultiTouchClick -= new MouseEventHandler(OnMultiTouchClick);
                MultiTouchDoubleClick -= new MouseEventHandler(OnMultiTouchDoubleClick);
            }
        }

		/// <summary>
		/// Each check is independent, so a single argument object with several flags set raises
		/// several events, in the order down, move, up.
		/// </summary>
		internal void RaiseTouchEvent(TouchEventArgs a)
        {
            if (MultiTouchDownHandler != null && a.IsTouchDown)
            { 
                MultiTouchDownHandler(this, a); 
            }

            if (MultiTouchEnded != null && a.IsTouchMove)
            { 
                MultiTouchEnded(this, a); 
            }

            if (FingerMove != null && a.IsTouchUp)
            { 
                FingerMove(this, a); 
            }
        }

        protected internal virtual void OnMultiTouchMove(object sender, TouchEventArgs e)
        {
            MultiTouchHandler.OnTouchMove(sender, e);
        }

        protected internal virtual void OnMultiTouchDown(object sender, TouchEventArgs e)
        {
            MultiTouchHandler.OnTouchDown(sender, e);
        }

        protected internal virtual void OnMultiTouchUp(object sender, TouchEventArgs e)
        {
            MultiTouchHandler.OnTouchUp(sender, e);
        }

        protected internal virtual void OnMultiTouchClick(object sender, MouseEventArgs e)
        {
            MultiTouchHandler.OnMouseUp(sender, e);
        }

        protected internal virtual void OnMultiTouchDoubleClick(object sender, MouseEventArgs e)
        {
            // This call is null-conditional. The other four forwarders dereference
            // MultiTouchHandler directly.
            MultiTouchHandler?.OnMouseDown(sender, e);
        }
        #endregion

		public Document Document { get => attachedDocument; }

        /// <summary>
        /// All checks run before the previous document is detached, so a failure leaves the current
        /// attachment unchanged. A document already attached to any workspace, this one included,
        /// is rejected. Each block name of the new document is checked against this workspace
        /// before the swap.
        /// </summary>
        private protected void SetDocument2(Document document)
        {
            if (document == null)
                throw new ArgumentNullException();

            if (document.workspace != null)
                throw new EyeshotException(StringTable.GetString(873635413));

            foreach (Block block in document.Blocks)
                BlockKeyedCollection.CheckBlockName(block.Name, this);

            // The old document is detached before the new one is attached, so each document points
            // to at most one workspace.
            attachedDocument?.SetWorkspace(null);
            attachedDocument = document;
            attachedDocument.SetWorkspace(this);
        }

        internal bool IsOpenGL()
        {
            return Renderer == rendererType.OpenGL;
        }

        private protected override bool HasPendingRepaint()
        {
            // True when the last paint raised an error or a selection is pending.
            return ControlData.errorInPaint || IsSelectionPending;
        }

        internal override void LogControlHandle(nint handle)
        {
            // The handle is stored before it is logged, so GetControlHandle returns it from this
            // point on.
            SetControlHandle(handle);
            Logger.Instance.Info(InstanceId, StringTable.GetString(873635481) + handle);
        }

        protected nint GetParentHandle()
        {
            return GetControlHandle();
        }

        internal nint GetControlHandle()
        {
            return ControlData.controlHandle;
        }

        internal void SetControlHandle(nint handle)
        {
            ControlData.controlHandle = handle;
        }

        internal int GetHeight()
        {
            return base.Size.Height;
        }

        internal int GetWidth()
        {
            return base.Size.Width;
        }

        /// <summary>
        /// Pair this with the container returned by SetWaitCursor. The cursor is put back only in
        /// the RegenOnly and RegenAndBoundingBox modes, the same modes in which SetWaitCursor
        /// changed it.
        /// </summary>
        protected internal void RestoreCursor(CursorContainer prev)
        {
            waitCursorType mode = WaitCursorMode2;
            if (mode == waitCursorType.RegenOnly || mode == waitCursorType.RegenAndBoundingBox)
                SetCursorFromContainer(prev);
        }

        protected internal CursorContainer SetWaitCursor()
        {
            // In other modes the returned container is just a fresh one from
            // CreateCursorContainer, and the cursor is left as it is.
            CursorContainer container = CreateCursorContainer();
            waitCursorType mode = WaitCursorMode2;
            if (mode == waitCursorType.RegenOnly || mode == waitCursorType.RegenAndBoundingBox)
                container = SetCursorForType(cursorType.Wait);

            return container;
        }

        /// <summary>
        /// Messages are passed to MessageRouterField when one is set. The result is false whether
        /// or not the message was routed.
        /// </summary>
        internal override bool ForwardMessage(int msg, nint param)
        {
            if (MessageRouterField == null)
                return false;

            MessageRouterField.HandleMessage(msg, param, this);
            return false;
        }

        /// <summary>
        /// Product, title and company come from the assembly attributes, and the version comes from
        /// the assembly name. One table string is removed from the title.
        /// </summary>
        public static Assembly GetAssembly(out string product, out string title, out string company, out Version version)
        {
            Assembly assembly = Assembly.GetAssembly(typeof(Workspace));
            AssemblyName name = assembly.GetName();
            version = name.Version;
            product = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
            title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))).Title;
            title = title.Replace(StringTable.GetString(873635573), string.Empty);
            company = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))).Company;
            return assembly;
        }

        /// <summary>
        /// A second table string is removed from the title, and the title and version are formatted
        /// into the text. The company is appended only when it is requested and not empty, and the
        /// suffix only when appendSuffix is set.
        /// </summary>
        internal static string BuildAboutText(bool includeCompany, bool appendSuffix)
        {
            string text, title, company;
            Version version;
            string product;
            GetAssembly(out product, out title, out company, out version);
            title = title.Replace(StringTable.GetString(873635556), string.Empty);
            text = string.Format(StringTable.GetString(873896162), title, version);

            if (includeCompany && !string.IsNullOrEmpty(company))
                text = string.Format(StringTable.GetString(873635543), text, company);

            if (appendSuffix)
                text += StringTable.GetString(873635530);

            return text;
        }

		#region Events
		/// <summary> Occurs when the scene bounding box has changed. </summary>
		[Description("Occurs when the scene bounding box has changed.")]
		[Category("Workspace")]
		public event BoundingBoxChangedHandler BoundingBoxChanged
		{
			add { BoundingBoxChangedCallback += value; }
			remove { BoundingBoxChangedCallback -= value; }
		}
		#endregion

		internal void RaiseBoundingBoxChanged()
		{
			// Callers must invoke this themselves when the bounding box changes; the event carries
			// only the sender.
			if (BoundingBoxChangedCallback != null)
				BoundingBoxChangedCallback(this);
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsHardwareAccelerated => ControlData.isHardwareAccelerated;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsAntiAliasingAvailable => ControlData.isFsaaAvailable;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ForceHardwareAcceleration
        {
            get => ControlData.ForceHardwareAcceleration;
            set => ControlData.ForceHardwareAcceleration = value;
        }

        /// <summary>
        /// Gets whether or not the current graphic card (adapter) is the best one available.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBestAdapterAvailable { get => ControlData.IsBestAdapterAvailable; }

        /// <summary>
        /// Gets the collection of entities in the scene.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EntityList Entities { get => this.Document.Entities; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TempEntityList TempEntities
        {
            get
            {
                return TempEntities2;
            }
            set
            {
                // The outgoing list is cleared before it is replaced. The new list is bound to the
                // attached document and prepared for adding entities with a default regen mode.
                if (this.TempEntities2 != null)
                    this.TempEntities2.Clear();

                TempEntities2 = value;

                if (TempEntities2 != null)
                {
                    TempEntities2.SetDocument(attachedDocument);
                    TempEntities2.PrepareForAddRange(TempEntities2, null, default(RegenMode), 0);
                }
            }
        }

        /// <summary>
        /// Gets or sets the collection of blocks that are inserted in the 3D scene by means of <see cref="Entities.BlockReference"/> entities.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BlockKeyedCollection Blocks
        {
            // This reads the same attachedDocument field that Document returns, so it fails when
            // no document is attached.
            get => attachedDocument.Blocks;
            set => attachedDocument.Blocks = value;
        }

        /// <summary>
        /// Gets the root block of the document.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Block RootBlock { get => this.Document.RootBlock; }

        /// <summary>
        /// The shortcut applies only when both secondary collections exist and are empty. In that
        /// case the caller gets the document's own collection rather than a copy. If either
        /// collection is null, the ?.Count comparison is false and a merged copy is built instead.
        /// For example, 3 document blocks, a null store and 2 extra blocks give a new collection of
        /// 5.
        /// </summary>
        internal BlockKeyedCollection GetAllBlocks()
        {
            if (GetBlockCollection()?.Count == 0)
            {
                if (ExtraBlocks?.Count == 0)
                {
                    // performance optimization
                    return Blocks;
                }
            }

            // Starts from a copy of the document blocks, so the merge below never adds to the
            // document's own collection.
            var res = new BlockKeyedCollection(this.Blocks);

            if (this.GetBlockCollection() != null)
                res.AddRange(this.GetBlockCollection());

            if (this.ExtraBlocks != null)
                res.AddRange(this.ExtraBlocks);

            return res;
        }

        private List<string> GetBlockNames()
        {
            var res = new List<string>();
            res.AddRange(this.Blocks.BaseDictionary.Keys);
            // Like GetAllBlocks, this skips either secondary collection when it is null.
            if (this.GetBlockCollection() != null)
                res.AddRange(this.GetBlockCollection().BaseDictionary.Keys);
            if (this.ExtraBlocks != null)
                res.AddRange(this.ExtraBlocks.BaseDictionary.Keys);

            return res;
        }

        internal BlockKeyedCollection GetBlockCollection()
        {
            return blockStore;
        }

        /// <summary>
        /// Sets the store that GetAllBlocks and GetBlockNames merge after the document blocks; null
        /// is allowed and is skipped there.
        /// </summary>
        internal void SetBlockCollection(BlockKeyedCollection blocks)
        {
            blockStore = blocks;
        }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal BlockKeyedCollection ExtraBlocks
        {
            get => ExtraBlockStore;
            set => ExtraBlockStore = value;
        }

		/// <summary>
		/// Passes the block name and no existing reference to InsertBlockReference, and returns
		/// what it produces.
		/// </summary>
		public Entities.BlockReference RemoveJittering(string blockName = null)
		{
			return InsertBlockReference(blockName, null);
		}

		public void RemoveJittering(Entities.BlockReference blockReference)
		{
			// Passes the existing reference and its block name to InsertBlockReference and
			// discards the result.
			InsertBlockReference(blockReference.BlockName, blockReference);
		}
	}
}
