using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Settings of the rendered display mode: those of the shaded mode, plus environment mapping,
    /// planar reflections and the quality of realistic shadows.
    /// </summary>
    public class DisplayModeSettingsRendered : DisplayModeSettingsShaded, IDisplayModeSettingsRendered
    {
        public DisplayModeSettingsRendered()
        {
            PlanarReflectionsIntensity = 0.5f;
        }

        public DisplayModeSettingsRendered(bool showEdges, edgeColorMethodType edgeColorMethod, Color edgeColor, float edgeThickness, float silhouetteThickness, silhouettesDrawingType silhouettesDrawingMode, bool showInternalWires, shadowType shadowMode,
            Image environmentMappingImage, bool environmentMapping, bool planarReflections, float planarReflectionsIntensity, realisticShadowQualityType realisticShadowQuality)
            : base(showEdges, edgeColorMethod, edgeColor, edgeThickness, silhouetteThickness, silhouettesDrawingMode, showInternalWires, shadowMode)
        {
            EnvironmentMappingImage = environmentMappingImage;
            EnvironmentMapping = environmentMapping;
            PlanarReflections = planarReflections;
            PlanarReflectionsIntensity = planarReflectionsIntensity;
            RealisticShadowQuality = realisticShadowQuality;
        }

        /// <summary>Image reflected by the entities when <see cref="EnvironmentMapping"/> is on.</summary>
        public Image EnvironmentMappingImage { get; set; }

        public bool EnvironmentMapping { get; set; }

        /// <summary>Whether the entities are mirrored on the ground plane.</summary>
        public bool PlanarReflections { get; set; }

        /// <summary>Strength of the planar reflections, from 0 to 1.</summary>
        public float PlanarReflectionsIntensity { get; set; }

        public realisticShadowQualityType RealisticShadowQuality { get; set; }
    }
}
