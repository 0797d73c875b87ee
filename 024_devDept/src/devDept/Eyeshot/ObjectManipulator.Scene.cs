using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The manipulator inside the scene drawing: whether its screen-sized handles must be rebuilt
    /// and its preview among the entities.
    /// </summary>
    public partial class ObjectManipulator
    {
        private double iconsScale;
        private double[] iconsRotation;

        /// <summary>
        /// Tells whether the camera of the viewport the handles were compiled for zoomed or turned
        /// since the last call, so that the handles, which keep their size on screen, need
        /// compiling again; false while the manipulator is hidden.
        /// </summary>
        internal bool UpdateIcons()
        {
            if (!Visible || ParentViewport == null || ParentViewport.Camera == null)
                return false;

            Camera camera = ParentViewport.Camera;
            double scale = camera.ProjectionMode == projectionType.Perspective ? camera.Distance : camera.Distance / camera.ZoomFactor;
            Geometry.Quaternion q = camera.Rotation;
            double[] rotation = q == null ? null : new[] { q.X, q.Y, q.Z, q.W };
            bool changed = scale != iconsScale || !Viewport.SameValues(rotation, iconsRotation);

            iconsScale = scale;
            iconsRotation = rotation;

            return changed;
        }

        /// <summary>
        /// Draws the manipulator among the scene entities, for the preview that is not kept on top.
        /// </summary>
        internal void RenderDevTimeVisualization(Workspace.DrawSceneParams data)
        {
            DrawInternal(data);
        }
    }
}
