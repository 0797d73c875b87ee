/*
 * Three-coordinate value type whose fields are hidden from debugger views; Create sets all three
 * at once.
 */
using System.Diagnostics;

internal struct Point3D2
{
    #region Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Z;
    #endregion

    #region Methods
    /// <summary>
    /// Being a struct, each assignment copies all three values.
    /// </summary>
    public static Point3D2 Create(double x, double y, double z)
    {
        return new Point3D2 { X = x, Y = y, Z = z };
    }
    #endregion
}
