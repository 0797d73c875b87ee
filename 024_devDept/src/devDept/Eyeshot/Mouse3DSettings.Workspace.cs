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
    
        /// <summary>
        /// Makes the point under the mouse, on the plane through the camera target, the center the
        /// device rotates about.
        /// </summary>
        internal void SetCenterOfRotation(Viewport viewport, System.Windows.Forms.MouseEventArgs e)
        {
            if (workspace == null || workspace.MotionController == null)
                return;

            Geometry.Point3D center = viewport.ScreenToWorld(e.Location);
            if (center != null)
                workspace.MotionController.SetRotationCenter(new double[] { center.X, center.Y, center.Z, 1.0 });
        }

        /// <summary>
        /// With an automatic center of rotation, the device turns about the target of the camera
        /// of <paramref name="viewport"/> again, as after the camera was moved by other means.
        /// </summary>
        internal void InitializeWheel(Viewport viewport)
        {
            if (AutoCenterOfRotation)
                SetCenterToTarget(viewport);
        }

        /// <summary>
        /// The device follows the newly active viewport: it turns about that camera's target.
        /// Returns whether the center changed.
        /// </summary>
        internal bool SetCenterToTarget(Viewport viewport)
        {
            if (workspace == null || workspace.MotionController == null)
                return false;

            Geometry.Point3D target = viewport.Camera.Target;
            double[] old = workspace.MotionController.GetRotationCenter();
            if (old != null && old[0] == target.X && old[1] == target.Y && old[2] == target.Z)
                return false;

            workspace.MotionController.SetRotationCenter(new double[] { target.X, target.Y, target.Z, 1.0 });
            return true;
        }
    
        /// <summary>
        /// The entities made see-through while the device moves the camera, with the color each
        /// had before.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Entities.Entity, System.Drawing.Color> fadedEntities = new System.Collections.Generic.Dictionary<Entities.Entity, System.Drawing.Color>();

        /// <summary>
        /// Tells whether some entities are still drawn see-through for the device.
        /// </summary>
        internal bool is3DMouseSelectedEntitiesVisible()
        {
            return fadedEntities.Count > 0;
        }

        /// <summary>
        /// Gives the faded <paramref name="entities"/> (all of them when null) their color back.
        /// </summary>
        internal void Reset3DMouseSelectedEntitiesOpacity(System.Collections.Generic.IList<Entities.Entity> entities)
        {
            foreach (Entities.Entity entity in entities ?? new System.Collections.Generic.List<Entities.Entity>(fadedEntities.Keys))
            {
                if (fadedEntities.TryGetValue(entity, out System.Drawing.Color color))
                {
                    entity.Color = color;
                    fadedEntities.Remove(entity);
                }
            }
        }
}
}
