using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Screen-space ambient occlusion, shared by all viewports: whether it is on, the screen-space
    /// method, the sampling radius (a fraction of the viewport height) and its strength.
    /// </summary>
    public class AmbientOcclusionSettings
    {
        /// <summary>Quality asked for when the settings are made.</summary>
        public enum aoQuality
        {
            /// <summary>The best method the render context offers.</summary>
            Auto
        }

        /// <summary>Screen-space methods.</summary>
        public enum ScreenSpaceMethodType
        {
            /// <summary>Plain screen-space ambient occlusion.</summary>
            SSAO,
            /// <summary>Horizon-based ambient occlusion.</summary>
            HBAO
        }

        /// <summary>Contrast the occlusion term is raised with.</summary>
        public const float Contrast = 1f;

        /// <summary>Intensity the occlusion term is scaled by.</summary>
        public const float Intensity = 1f;

        public AmbientOcclusionSettings(aoQuality quality, RenderContextBase renderContext)
        {
            ScreenSpaceMethod = ScreenSpaceMethodType.HBAO;
            Enabled = GetDefaultEnabled();
            Radius = 0.05f;
            Strength = 1f;
        }

        public bool Enabled { get; set; }

        public ScreenSpaceMethodType ScreenSpaceMethod { get; set; }

        /// <summary>Sampling radius as a fraction of the viewport height: 0.05 on 800 pixels is 40 pixels.</summary>
        public float Radius { get; set; }

        public float Strength { get; set; }

        /// <summary>Ambient occlusion is off unless turned on.</summary>
        public static bool GetDefaultEnabled()
        {
            return false;
        }
    }
}
