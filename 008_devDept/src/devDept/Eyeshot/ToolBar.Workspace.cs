using System.Drawing;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The workspace and viewport a toolbar is shown in.
    /// </summary>
    public partial class ToolBar
    {
        /// <summary>
        /// Gets the workspace the toolbar is shown in.
        /// </summary>
        internal Workspace ParentWorkspace { get; private set; }

        /// <summary>
        /// Gets the viewport the toolbar is shown in.
        /// </summary>
        internal Viewport ParentViewport { get; private set; }

        /// <summary>
        /// Puts the toolbar in <paramref name="viewport"/> of <paramref name="workspace"/>.
        /// </summary>
        internal void AttachTo(Workspace workspace, Viewport viewport)
        {
            ParentWorkspace = workspace;
            ParentViewport = viewport;
        }

        /// <summary>
        /// Tells whether the control point falls on the toolbar.
        /// </summary>
        public bool Contains(Point location)
        {
            return Visible && Bounds.Contains(location);
        }

        /// <summary>
        /// True when no visible button of the toolbar can be used.
        /// </summary>
        internal bool IsDisabled()
        {
            foreach (ToolBarButton button in Buttons)
            {
                if (button.Visible && button.IsSelectable())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A mouse release on the toolbar completes the click of the button pressed on it and
        /// tells <paramref name="clicked"/>; true when a button was clicked.
        /// </summary>
        internal bool MouseUp(Workspace workspace, System.Windows.Forms.MouseEventArgs e, System.ComponentModel.HandledEventHandler clicked)
        {
            if (!Contains(e.Location))
                return false;

            foreach (ToolBarButton button in Buttons)
            {
                if (button.Visible && button.GetState() == ToolBarButton.ToolBarButtonState.Down)
                {
                    button.SetUpPressed();
                    clicked?.Invoke(button, new System.ComponentModel.HandledEventArgs(false));
                    return true;
                }
            }
            return false;
        }
    }
}
