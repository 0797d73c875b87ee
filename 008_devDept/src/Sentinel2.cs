using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

internal sealed class Sentinel2 : Expression2, System.IEquatable<Expression2>
{
    [System.Diagnostics.DebuggerBrowsable(
            System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly Sentinel2 instance = new Sentinel2();

    private Sentinel2()
    {
    }

    public static Sentinel2 GetInstance()
    {
        return instance;
    }

    public bool Equals(Expression2 other)
    {
        // The constructor is private, so only one instance exists and this amounts to reference
        // equality. A null argument gives false.
        return ReferenceEquals(this, other) || other is Sentinel2;
    }
}
