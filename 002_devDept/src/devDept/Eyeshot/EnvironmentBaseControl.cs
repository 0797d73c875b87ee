using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Windows Forms base of the <see cref="Environment"/> control: holds the render context, the
    /// renderer choice, the navigation cursors and the tool tip.
    /// </summary>
    public abstract class EnvironmentBase : System.Windows.Forms.Control
    {
        #region Fields

        /// <summary>
        /// If true, the image is refreshed. Should be set to false when a RenderContext is not used.
        /// </summary>
        protected bool doRender = true;

        internal RenderContextBase renderContext;

        internal Cursor panCursor;

        internal Cursor rotateCursor;

        internal Cursor zoomCursor;

        internal Cursor pickCursor;

        internal rendererType renderer = rendererType.OpenGL;

        private ToolTip toolTip;

        #endregion

        /// <summary>
        /// The control paints itself entirely: the background is never erased by Windows Forms.
        /// </summary>
        protected EnvironmentBase()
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

        public abstract bool IsErrorInPaint();

        public abstract void SetParentHandle(IntPtr hwnd);

        #endregion

        /// <summary>
        /// Gets or sets the desired Renderer. It cannot change once the render context exists.
        /// </summary>
        [Description("Gets or sets the desired Renderer."), Category("Environment - Initialization")]
        public rendererType Renderer
        {
            get { return renderer; }
            set
            {
                if (!IsInDesignMode && renderContext != null && value != renderer)
                    throw new EyeshotException("It is not allowed to set the renderer type after control creation.");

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

        internal IntPtr GetWindowHandle()
        {
            return Handle;
        }

        internal IntPtr GetRendererWindowHandle()
        {
            return Handle;
        }

        /// <summary>
        /// Releases the resources of the control; called once when it is disposed.
        /// </summary>
        internal virtual void ReleaseResources()
        {
            if (toolTip != null)
            {
                toolTip.Dispose();
                toolTip = null;
            }
        }

        /// <summary>
        /// Frees the cursors; the derived control frees the ones it made.
        /// </summary>
        protected virtual void FreeCursors()
        {
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseResources();

            base.Dispose(disposing);
        }

        #region Parent

        public bool ParentExists() { return Parent != null; }

        /// <summary>
        /// The back color of the parent control, or transparent black when there is none.
        /// </summary>
        public Color ParentBackColor()
        {
            return Parent != null ? Parent.BackColor : Color.FromArgb(0, 0, 0, 0);
        }

        #endregion

        #region Tooltip

        protected void PrepareToolTip()
        {
            // The durations are in milliseconds. The tip shows after 200 ms and stays for 5 s.
            if (toolTip == null)
                toolTip = new ToolTip();

            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 200;
            toolTip.ReshowDelay = 100;
            toolTip.Active = true;
        }

        #endregion

        /// <summary>
        /// Restricts the mouse cursor to the rectangle, in client coordinates; an empty rectangle
        /// frees it.
        /// </summary>
        public void ClipCursor(Rectangle rect)
        {
            Cursor.Clip = rect == Rectangle.Empty ? Rectangle.Empty : RectangleToScreen(rect);
        }
    }
}
