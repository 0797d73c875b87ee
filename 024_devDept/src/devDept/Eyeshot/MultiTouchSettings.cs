namespace devDept.Eyeshot
{
    /// <summary>
    /// Touch input: whether it is on, and which gestures zoom, pan and rotate the view.
    /// </summary>
    public class MultiTouchSettings
    {
        public MultiTouchSettings()
            : this(true)
        {
        }

        public MultiTouchSettings(bool enabled)
            : this(enabled, true, true, true)
        {
        }

        public MultiTouchSettings(bool enabled, bool zoom, bool pan, bool rotate)
        {
            Enabled = enabled;
            Zoom = zoom;
            Pan = pan;
            Rotate = rotate;
        }

        public bool Enabled { get; set; }

        public bool Zoom { get; set; }

        public bool Pan { get; set; }

        public bool Rotate { get; set; }

        /// <summary>
        /// The workspace the settings belong to.
        /// </summary>
        internal Control.Workspace Parent { get; set; }

        /// <summary>
        /// Whether any setting differs from the given defaults, so the settings need to be saved.
        /// </summary>
        internal bool ShouldSerialize(MultiTouchSettings defaults)
        {
            return Enabled != defaults.Enabled || Zoom != defaults.Zoom || Pan != defaults.Pan || Rotate != defaults.Rotate;
        }
    }
}
