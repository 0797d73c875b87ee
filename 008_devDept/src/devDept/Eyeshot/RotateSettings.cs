using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Rotation settings of a viewport: speed, mode, the center the view turns about and whether
    /// that center is shown.
    /// </summary>
    public class RotateSettings : MovementSettingsBase
    {
        public RotateSettings(MouseButton mouseButton, double keysStep, bool enabled, double speed, rotationType rotationMode, rotationCenterType rotationCenter, Point3D center, bool showCenter)
            : base(mouseButton, 0, enabled)
        {
            KeysStep = keysStep;
            Speed = speed;
            RotationMode = rotationMode;
            RotationCenter = rotationCenter;
            Center = center;
            ShowCenter = showCenter;
        }

        /// <summary>
        /// Gets or sets the angle in degrees one press of an arrow key turns the view.
        /// </summary>
        public new double KeysStep { get; set; }

        public double Speed { get; set; }

        public rotationType RotationMode { get; set; }

        public rotationCenterType RotationCenter { get; set; }

        /// <summary>
        /// Gets or sets the point the view turns about when <see cref="RotationCenter"/> asks for a
        /// given point.
        /// </summary>
        public Point3D Center { get; set; }

        public bool ShowCenter { get; set; }
    }
}
