using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The time line bar of a machining simulation: the colors of its thumb, of the thumb under
    /// the mouse, of the bar, of collisions and of rapid moves, and its scale and thickness.
    /// </summary>
    public partial class SimulationTimeLine
    {
        public SimulationTimeLine()
            : this(Color.White, Color.LightSkyBlue, Color.Gray, Color.Red, Color.Orange, 1, true, 1)
        {
        }

        public SimulationTimeLine(Color thumbColor, Color hoveringColor, Color color, Color collisionColor, Color rapidColor, double drawScale, bool visible, double thicknessFactor)
        {
            ThumbColor = thumbColor;
            HoveringColor = hoveringColor;
            Color = color;
            CollisionColor = collisionColor;
            RapidColor = rapidColor;
            DrawScale = drawScale;
            Visible = visible;
            ThicknessFactor = thicknessFactor;
        }

        public Color ThumbColor { get; set; }

        public Color HoveringColor { get; set; }

        public Color Color { get; set; }

        public Color CollisionColor { get; set; }

        public Color RapidColor { get; set; }

        public double DrawScale { get; set; }

        public bool Visible { get; set; }

        public double ThicknessFactor { get; set; }

        /// <summary>The machining environment showing this time line.</summary>
        internal System.Windows.Forms.Control ParentEnvironment { get; set; }

        /// <summary>Whether any value differs from the defaults, so the time line is saved.</summary>
        internal bool ShouldSerialize()
        {
            SimulationTimeLine d = new SimulationTimeLine();
            return ThumbColor != d.ThumbColor || HoveringColor != d.HoveringColor || Color != d.Color ||
                   CollisionColor != d.CollisionColor || RapidColor != d.RapidColor || DrawScale != d.DrawScale ||
                   Visible != d.Visible || ThicknessFactor != d.ThicknessFactor;
        }

        /// <summary>
        /// Gets or sets whether a simulation is being played.
        /// </summary>
        internal bool SimulationInProgress { get; set; }

        internal bool IsSimulationInProgress()
        {
            return SimulationInProgress;
        }
    }
}
