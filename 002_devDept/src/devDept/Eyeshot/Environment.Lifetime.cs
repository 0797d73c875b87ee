namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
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
