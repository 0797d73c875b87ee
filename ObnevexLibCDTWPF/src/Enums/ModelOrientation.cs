namespace Obnevex.LibCDT.WPF.Enums
{
    /// <summary>
    /// The available model orientation options
    /// </summary>
    /// <remarks>
    /// The numeric values indicate rendered degrees of rotation.
    /// </remarks>
    public enum ModelOrientation
    {

        /// <summary>
        /// Cast to double, WestUp converts to 3PI/2, about 4.712 radians.
        /// </summary>
        NorthUp = 0,
        EastUp = 90,
        SouthUp = 180,
        WestUp = 270,

    }
}
