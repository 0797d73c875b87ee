using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    public partial class ObjectManipulator
    {
        /// <summary>
        /// Sets the camera matrices of <paramref name="viewport"/> for the view frame
        /// { x, y, width, height } and maps the handles' origin into it, so the handles and
        /// their label are placed for this viewport.
        /// </summary>
        internal void UpdateScreenToWorld(Viewport viewport, int[] viewFrame)
        {
            viewport.SetupModelViewProjection(viewFrame);
            ComputeLabelPosition(null, GetLabelPosition(viewport.Camera.GetModelViewProjectionMatrix(false)), viewFrame);
        }

        /// <summary>
        /// Readies <paramref name="data"/> for drawing the handles: whether the edited entities
        /// are previewed in the scene, and the handles projected on its viewport.
        /// </summary>
        internal void SetupDrawSceneParams(Workspace.DrawSceneParams data, bool showPreviewInScene)
        {
            data.ShowObjectManipulatorPreviewInScene = showPreviewInScene;
            Prepare(data);
        }
    }
}
