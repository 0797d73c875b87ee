namespace devDept.Eyeshot
{
    public partial class Mouse3DSettings
    {
        /// <summary>
        /// The 3D mouse with a speed for each move (pan, zoom, rotate), the form the designer's
        /// Mouse3DConverter writes.
        /// </summary>
        public Mouse3DSettings(double panSpeed, double zoomSpeed, double rotateSpeed, bool enabled)
            : this(enabled, 1, false, false, true)
        {
            PanSpeed = panSpeed;
            ZoomSpeed = zoomSpeed;
            RotateSpeed = rotateSpeed;
        }

        public double PanSpeed { get; set; } = 1;

        public double ZoomSpeed { get; set; } = 1;

        public double RotateSpeed { get; set; } = 1;
    }
}
