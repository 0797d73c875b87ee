using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Data of the high quality rendering pass: the material of the entity being drawn and the
    /// environment it reflects.
    /// </summary>
    internal class HqrData
    {
        internal HqrData(RenderContextBase renderContext, IEnvironment environmentMap, bool environmentMapping)
        {
            RenderContext = renderContext;
            EnvironmentMap = environmentMap;
            EnvironmentMapping = environmentMapping;
        }

        /// <summary>
        /// The render context of the pass.
        /// </summary>
        internal RenderContextBase RenderContext;

        /// <summary>
        /// The environment reflected by the materials.
        /// </summary>
        internal IEnvironment EnvironmentMap;

        /// <summary>
        /// Whether materials reflect <see cref="EnvironmentMap"/>.
        /// </summary>
        internal bool EnvironmentMapping;

        /// <summary>
        /// The material of the entity being drawn.
        /// </summary>
        internal Material Material;
    }
}
