using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// How selected entities are shown: the color of the selection, the color of the dynamic
    /// (hover) selection and the factor their lines are thickened by.
    /// </summary>
    public class SelectionSettings : ISelectionSettings
    {
        public SelectionSettings()
        {
            Color = GetDefaultColor();
            ColorDynamic = GetDefaultColorDynamic();
            LineWeightScaleFactor = GetDefaultLineWeightScaleFactor();
        }

        /// <summary>Color of selected entities.</summary>
        public Color Color { get; set; }

        /// <summary>Color of the entity under the mouse in dynamic selection.</summary>
        public Color ColorDynamic { get; set; }

        /// <summary>Factor the line weight of selected entities is multiplied by.</summary>
        public float LineWeightScaleFactor { get; set; }

        /// <summary>
        /// Gets or sets the colour of the halo next to an item under the mouse (dynamic selection).
        /// </summary>
        public Color HaloInnerColorDynamic { get; set; } = GetDefaultColorDynamic();

        /// <summary>
        /// Gets or sets the colour the dynamic selection halo fades to at its outer edge.
        /// </summary>
        public Color HaloOuterColorDynamic { get; set; } = Color.FromArgb(0, GetDefaultColorDynamic());


        /// <summary>Color of the inner part of the halo around selected entities.</summary>
        public Color HaloInnerColor { get; set; } = Color.Yellow;

        /// <summary>Color of the outer part of the halo around selected entities.</summary>
        public Color HaloOuterColor { get; set; } = Color.FromArgb(128, Color.Yellow);

        /// <summary>Width in pixels of the halo around selected polygons.</summary>
        public int HaloWidthPolygons { get; set; } = 3;

        /// <summary>Width in pixels of the halo around selected wires.</summary>
        public int HaloWidthWires { get; set; } = 2;

        public static Color GetDefaultColor()
        {
            return Color.Yellow;
        }

        public static Color GetDefaultColorDynamic()
        {
            return Color.DeepSkyBlue;
        }

        public static float GetDefaultLineWeightScaleFactor()
        {
            return 1.5f;
        }
    }
}
