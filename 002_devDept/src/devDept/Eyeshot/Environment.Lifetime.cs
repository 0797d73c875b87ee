using devDept.Diagnostic;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        /// <summary>
        /// Logs, once the handle is created, the renderer error the paint fell back on.
        /// </summary>
        private void ShowWarnings()
        {
            if (hasRendererError)
                Logger.Instance.Warn(InstanceId, rendererErrorMessage);
        }

        /// <summary>
        /// Disposes the Windows Forms controls hosted on this control, last first, since each one
        /// leaves the collection when disposed.
        /// </summary>
        private void DisposeControls()
        {
            for (int i = Controls.Count - 1; i >= 0; i--)
                Controls[i].Dispose();
        }

        /// <summary>
        /// Frees the label texture drawn over the printer bitmap, so the next one is built anew.
        /// </summary>
        private void ResetAttached3dPrinterBitmapsLabel()
        {
            if (labelTexture != null)
            {
                labelTexture.Dispose();
                labelTexture = null;
            }
        }

        /// <summary>
        /// Frees the cached overlay image with the render context's resources.
        /// </summary>
        private void ReleaseOverlayResources()
        {
            if (cachedImageOverlay != null)
            {
                cachedImageOverlay.Dispose();
                cachedImageOverlay = null;
            }
        }

        /// <summary>
        /// Semi-transparent entities are drawn in their own depth-sorted pass on every paint, so
        /// reprocessing them after a change means painting again. Works only with accurate
        /// transparency.
        /// </summary>
        public void ProcessSemiTransparent()
        {
            if (!AccurateTransparency)
                throw new EyeshotException(devDept.Geometry.Utility.GetSentence(43));

            Invalidate();
        }
    }
}
