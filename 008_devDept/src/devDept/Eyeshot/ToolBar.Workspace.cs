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
    }
}
