namespace devDept.Eyeshot
{
    /// <summary>
    /// The 3D mouse: whether it is used, how fast it moves the view, whether the horizon is kept
    /// level, whether only the dominant axis is followed and whether the rotation center follows
    /// the model.
    /// </summary>
    public partial class Mouse3DSettings
    {
        public Mouse3DSettings()
            : this(true, 1, false, false, true)
        {
        }

        public Mouse3DSettings(bool enabled, double speedFactor, bool lockHorizon, bool singleAxisFilter, bool autoCenterOfRotation, centerOfRotationVisibilityType centerOfRotationVisibilityMode)
            : this(enabled, speedFactor, lockHorizon, singleAxisFilter, autoCenterOfRotation)
        {
            CenterOfRotationVisibilityMode = centerOfRotationVisibilityMode;
        }

        public Mouse3DSettings(bool enabled, double speedFactor, bool lockHorizon, bool singleAxisFilter, bool autoCenterOfRotation)
        {
            Enabled = enabled;
            SpeedFactor = speedFactor;
            LockHorizon = lockHorizon;
            SingleAxisFilter = singleAxisFilter;
            AutoCenterOfRotation = autoCenterOfRotation;
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets when the center of rotation is drawn.
        /// </summary>
        public centerOfRotationVisibilityType CenterOfRotationVisibilityMode { get; set; }

        public double SpeedFactor { get; set; }

        public bool LockHorizon { get; set; }

        public bool SingleAxisFilter { get; set; }

        public bool AutoCenterOfRotation { get; set; }

        /// <summary>
        /// Whether any setting differs from the given defaults, so the settings need to be saved.
        /// </summary>
        internal bool ShouldSerialize(Mouse3DSettings defaults)
        {
            return Enabled != defaults.Enabled || SpeedFactor != defaults.SpeedFactor || LockHorizon != defaults.LockHorizon ||
                   SingleAxisFilter != defaults.SingleAxisFilter || AutoCenterOfRotation != defaults.AutoCenterOfRotation ||
                   CenterOfRotationVisibilityMode != defaults.CenterOfRotationVisibilityMode;
        }
    }
}
