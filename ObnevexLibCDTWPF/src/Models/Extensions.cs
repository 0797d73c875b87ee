namespace Obnevex.LibCDT.WPF.Models
{
    /// <summary>
    /// Provides extension methods.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Convert from degrees to radians. Typically used to apply rotational transforms to UI elements afffected by transforms.
        /// </summary>
        public static double DegreesToRadians(this double degrees)
        {
            // 90 degrees gives PI/2, about 1.5708; negative and over-360 inputs pass through
            // unwrapped.
            return degrees * System.Math.PI / 180;
        }

    }
}
