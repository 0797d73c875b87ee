using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Zoom settings of a viewport: style, wheel direction, speed, the zoom box color and how
    /// zoom-fit frames the scene.
    /// </summary>
    public class ZoomSettings : MovementSettingsBase
    {
        public ZoomSettings(MouseButton mouseButton, int keysStep, bool enabled, zoomStyleType zoomStyle, bool reverseMouseWheel, double speed, Color boxColor, Camera.perspectiveFitType perspectiveFitMode, bool fitLabels, int fitMargin, bool borderXOR)
            : base(mouseButton, keysStep, enabled)
        {
            ZoomStyle = zoomStyle;
            ReverseMouseWheel = reverseMouseWheel;
            Speed = speed;
            BoxColor = boxColor;
            PerspectiveFitMode = perspectiveFitMode;
            FitLabels = fitLabels;
            FitMargin = fitMargin;
            BorderXOR = borderXOR;
        }

        public zoomStyleType ZoomStyle { get; set; }

        public bool ReverseMouseWheel { get; set; }

        public double Speed { get; set; }

        public Color BoxColor { get; set; }

        public Camera.perspectiveFitType PerspectiveFitMode { get; set; }

        /// <summary>
        /// Gets or sets whether zoom-fit takes the labels in.
        /// </summary>
        public bool FitLabels { get; set; }

        /// <summary>
        /// Gets or sets the margin in pixels zoom-fit leaves around the scene.
        /// </summary>
        public int FitMargin { get; set; }

        /// <summary>
        /// Gets or sets whether the zoom box border is drawn inverting the pixels under it.
        /// </summary>
        public bool BorderXOR { get; set; }
    }
}
