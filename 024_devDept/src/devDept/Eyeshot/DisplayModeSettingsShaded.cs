using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Settings of the shaded display mode: those of every display mode, with the shadow mode
    /// given at construction.
    /// </summary>
    public class DisplayModeSettingsShaded : DisplayModeSettings
    {
        public DisplayModeSettingsShaded()
        {
        }

        public DisplayModeSettingsShaded(bool showEdges, edgeColorMethodType edgeColorMethod, Color edgeColor, float edgeThickness, float silhouetteThickness, silhouettesDrawingType silhouettesDrawingMode, bool showInternalWires, shadowType shadowMode)
            : base(showEdges, edgeColorMethod, edgeColor, edgeThickness, silhouetteThickness, silhouettesDrawingMode, showInternalWires)
        {
            ShadowMode = shadowMode;
        }
    }
}
