using System;

namespace devDept.Graphics
{
    /// <summary>
    /// Color channels a render context writes.
    /// </summary>
    [Flags]
    public enum colorMaskFlags
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 4,
        Alpha = 8,
        All = Red | Green | Blue | Alpha,
        red = Red,
        green = Green,
        blue = Blue,
        alpha = Alpha
    }
}
