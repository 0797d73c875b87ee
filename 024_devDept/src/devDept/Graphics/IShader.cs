namespace devDept.Graphics
{
    /// <summary>
    /// A shader technique that reflects the environment map.
    /// </summary>
    public interface IShader
    {
        /// <summary>
        /// Sets how strongly the environment map is reflected, from 0 (not at all) to 1.
        /// </summary>
        void SetEnvironmentIntensity(float intensity);
    }
}
