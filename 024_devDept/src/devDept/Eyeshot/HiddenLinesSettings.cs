using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Settings of the hidden-lines display mode, on top of those every display mode has: lighting and coloring of faces, thickness and
    /// color of silhouettes, edges and wires, and how hidden lines are dashed.
    /// </summary>
    public class HiddenLinesSettings : DisplayModeSettings, IHiddenLinesSettings
    {
        public HiddenLinesSettings()
            : this(false, hiddenLinesColorMethodType.SingleColor, true, edgeColorMethodType.SingleColor, 2f, 1f, 1f, 1f, false, silhouettesDrawingType.LastFrame, false,
                Color.Black, Color.Black, Color.Black, Color.Gray, 0xF0F0, edgeColorMethodType.EntityColor, Color.White)
        {
        }

        public HiddenLinesSettings(bool lighting, hiddenLinesColorMethodType colorMethod, bool showEdges, edgeColorMethodType edgeColorMethod, float silhouetteThickness, float edgeThickness, float wireThickness,
            float dashedHiddenLinesThickness, bool dashedHiddenLines, silhouettesDrawingType silhouettesDrawingMode, bool showInternalWires, Color silhouetteColor, Color edgeColor, Color wireColor,
            Color dashedHiddenLinesColor, ushort dashedHiddenLinesPattern, edgeColorMethodType wireColorMethod, Color polygonColor)
        {
            Lighting = lighting;
            ColorMethod = colorMethod;
            ShowEdges = showEdges;
            EdgeColorMethod = edgeColorMethod;
            SilhouetteThickness = silhouetteThickness;
            EdgeThickness = edgeThickness;
            WireThickness = wireThickness;
            DashedHiddenLinesThickness = dashedHiddenLinesThickness;
            DashedHiddenLines = dashedHiddenLines;
            SilhouettesDrawingMode = silhouettesDrawingMode;
            ShowInternalWires = showInternalWires;
            SilhouetteColor = silhouetteColor;
            EdgeColor = edgeColor;
            WireColor = wireColor;
            DashedHiddenLinesColor = dashedHiddenLinesColor;
            DashedHiddenLinesPattern = dashedHiddenLinesPattern;
            WireColorMethod = wireColorMethod;
            PolygonColor = polygonColor;
        }

        public bool Lighting { get; set; }

        public hiddenLinesColorMethodType ColorMethod { get; set; }

        public float WireThickness { get; set; }

        public float DashedHiddenLinesThickness { get; set; }

        /// <summary>Draws the hidden lines dashed instead of leaving them out.</summary>
        public bool DashedHiddenLines { get; set; }

        public Color SilhouetteColor { get; set; }

        public Color WireColor { get; set; }

        public Color DashedHiddenLinesColor { get; set; }

        /// <summary>Stipple pattern of the dashed hidden lines, one bit a pixel.</summary>
        public ushort DashedHiddenLinesPattern { get; set; }

        public edgeColorMethodType WireColorMethod { get; set; }

        /// <summary>Color the faces are filled with.</summary>
        public Color PolygonColor { get; set; }
    }
}
