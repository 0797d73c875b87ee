namespace devDept.Eyeshot
{
    public partial class Mouse3DSettings
    {
        /// <summary>
        /// The workspace the settings belong to, and the views saved from it by the device's
        /// custom view keys, one slot for each key (1 to 3).
        /// </summary>
        private Control.Workspace workspace;
        private readonly Camera[] savedViews = new Camera[3];

        internal void SetWorkspace(Control.Workspace owner)
        {
            workspace = owner;
        }

        internal Control.Workspace getWorkspace()
        {
            return workspace;
        }

        /// <summary>
        /// Saves the camera of the workspace's active viewport in the given slot.
        /// </summary>
        internal void SaveView(int slot)
        {
            workspace.SaveView(out Camera saved);
            savedViews[slot - 1] = saved;
        }

        /// <summary>
        /// Restores the camera saved in the given slot; a slot never saved leaves the view as it is.
        /// </summary>
        internal void LoadView(int slot)
        {
            Camera saved = savedViews[slot - 1];
            if (saved != null)
                workspace.RestoreView(saved);
        }

        /// <summary>
        /// Whether the device is moving the camera of the workspace now. Before a device is set
        /// up the workspace has no motion controller, and nothing moves.
        /// </summary>
        internal bool IsRotatingCamera()
        {
            return workspace != null && workspace.MotionController != null && workspace.MotionController.HasMotionInput();
        }
    }
}
