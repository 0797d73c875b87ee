using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Colors of the selection rectangle: one while selecting by crossing, one while selecting
    /// enclosed entities, one for visible-only selection; the border may be drawn by XOR.
    /// </summary>
    public class SelectionBoxColorsSettings
    {
        public SelectionBoxColorsSettings()
            : this(Color.FromArgb(0, 160, 0), Color.FromArgb(0, 90, 255), Color.FromArgb(255, 140, 0), false)
        {
        }

        public SelectionBoxColorsSettings(Color crossing, Color enclosed, Color visible, bool borderXOR)
        {
            Crossing = crossing;
            Enclosed = enclosed;
            Visible = visible;
            BorderXOR = borderXOR;
        }

        public Color Crossing { get; set; }

        public Color Enclosed { get; set; }

        public Color Visible { get; set; }

        /// <summary>Draws the border inverting what is under it.</summary>
        public bool BorderXOR { get; set; }

        /// <summary>
        /// True when any color or the XOR border differs from <paramref name="defaults"/>.
        /// </summary>
        internal bool ShouldSerialize(SelectionBoxColorsSettings defaults)
        {
            return Crossing != defaults.Crossing || Enclosed != defaults.Enclosed || Visible != defaults.Visible || BorderXOR != defaults.BorderXOR;
        }
    }
}
