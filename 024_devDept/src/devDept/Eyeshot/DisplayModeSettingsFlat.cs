using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Settings of the flat display mode: those of every display mode, and how front faces are
    /// colored.
    /// </summary>
    public class DisplayModeSettingsFlat : DisplayModeSettings
    {
        public DisplayModeSettingsFlat()
        {
            ColorMethod = flatColorMethodType.EntityColor;
        }

        public DisplayModeSettingsFlat(bool showEdges, edgeColorMethodType edgeColorMethod, Color edgeColor, float edgeThickness, float silhouetteThickness, silhouettesDrawingType silhouettesDrawingMode, bool showInternalWires, flatColorMethodType colorMethod)
            : base(showEdges, edgeColorMethod, edgeColor, edgeThickness, silhouetteThickness, silhouettesDrawingMode, showInternalWires)
        {
            ColorMethod = colorMethod;
        }

        /// <summary>
        /// Gets or sets how front faces are colored.
        /// </summary>
        public flatColorMethodType ColorMethod { get; set; }
    }
}
