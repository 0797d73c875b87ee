namespace devDept.Eyeshot.Control.Mouse3D
{
    /// <summary>
    /// Turns the values a 3D mouse reports into the six motion axes the camera navigator reads.
    /// </summary>
    internal static class M3DController
    {
        /// <summary>
        /// Copies the reported values into <paramref name="motion"/> (three translations, then three
        /// rotations); axes the device did not report stay as they were. Returns <paramref name="motion"/>.
        /// </summary>
        internal static float[] ConvertFrom(float[] motion, float[] values)
        {
            if (values != null)
            {
                for (int i = 0; i < motion.Length && i < values.Length; i++)
                    motion[i] = values[i];
            }

            return motion;
        }
    }
}
