using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using devDept.Graphics;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Windows Forms base of the <see cref="Workspace"/> control: holds the render context and the
    /// renderer choice, hands window messages to the 3D mouse router and paints through the
    /// derived control.
    /// </summary>
    public abstract class WorkspaceBase : System.Windows.Forms.Control, ISupportInitialize
    {
        #region Fields

        /// <summary>
        /// If true, the image is refreshed. Should be set to false when a RenderContext is not used.
        /// </summary>
        protected bool doRender = true;

        internal RenderContextBase renderContext;

        private protected rendererType renderer = rendererType.OpenGL;

        private SizeF scalingLevel;

        #endregion

        /// <summary>
        /// The control paints itself entirely: the background is never erased by Windows Forms.
        /// </summary>
        protected WorkspaceBase()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable, true);
        }

        #region Abstract

        /// <summary>
        /// Draws the scene with the render context.
        /// </summary>
        protected abstract void OnPaint();

        public abstract void InitializeViewports();

        public abstract bool IsDesignMode();

        public abstract IntPtr WndProcMouse3D(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        internal abstract Stream CreatePickBoxCursorStream();

        private protected abstract bool HasPendingRepaint();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the associated RenderContext.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RenderContextBase RenderContext
        {
            get { return renderContext; }
            set { renderContext = value; }
        }

        /// <summary>
        /// Gets or sets the desired Renderer. It cannot change once the render context exists.
        /// </summary>
        [Description("Gets or sets the desired Renderer."), Category("Workspace - Initialization")]
        public rendererType Renderer
        {
            get { return renderer; }
            set
            {
                if (!IsInDesignMode && renderContext != null && value != renderer)
                    throw new EyeshotException("The renderer cannot be changed after the control has been created.");

                renderer = value;
            }
        }

        /// <summary>
        /// Gets whether the control is hosted by a designer.
        /// </summary>
        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        #endregion

        /// <summary>
        /// Gets the current scaling level against the 96 DPI baseline (144 DPI gives 1.5).
        /// </summary>
        public SizeF GetScalingLevel()
        {
            if (!scalingLevel.IsEmpty) return scalingLevel;

            using (System.Drawing.Graphics dc = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                scalingLevel = new SizeF(dc.DpiX / 96f, dc.DpiY / 96f);

            return scalingLevel;
        }

        /// <summary>
        /// Gets the default font of Windows Forms controls, the one items drawn over a viewport start with.
        /// </summary>
        internal static System.Drawing.Font GetDefaultFont()
        {
            return DefaultFont;
        }

        /// <summary>
        /// Tells the control its handle; the base does nothing with it.
        /// </summary>
        internal virtual void LogControlHandle(nint handle)
        {
        }

        /// <summary>
        /// Hands a window message to the derived control; true consumes it.
        /// </summary>
        internal virtual bool ForwardMessage(int msg, nint param)
        {
            return false;
        }

        /// <summary>
        /// Releases the resources of the control. The base holds none of its own: the render
        /// context and the cursors are released by the derived control.
        /// </summary>
        internal virtual void ReleaseWorkspaceResources()
        {
        }

        /// <summary>
        /// Frees the cursors; the derived control frees the ones it made.
        /// </summary>
        protected virtual void FreeCursors()
        {
        }

        /// <summary>
        /// Signals the start of the designer initialisation.
        /// </summary>
        public virtual void BeginInit()
        {
        }

        /// <summary>
        /// Signals the end of the designer initialisation.
        /// </summary>
        public virtual void EndInit()
        {
        }

        /// <inheritdoc />
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (ForwardMessage(m.Msg, m.LParam))
                return;

            base.WndProc(ref m);
        }
    }
}
