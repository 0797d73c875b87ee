namespace devDept.Eyeshot.Control.Mouse3D
{
    /// <summary>
    /// The speed steps offered by the 3D mouse context menu, one menu entry for each element.
    /// </summary>
    internal static class tdx
    {
        internal enum Element
        {
            Half,
            Normal,
            Double,
            Triple,
            Quadruple
        }

        /// <summary>
        /// Speed factor of each step, by Element index. The menu ticks the entry whose factor
        /// equals the current speed.
        /// </summary>
        internal static readonly float[] speedFactors = { 0.5f, 1f, 2f, 3f, 4f };
    }
}
