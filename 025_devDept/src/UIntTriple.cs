/*
 * Mutable holder for three unsigned integers in public fields.
 */
using devDept.Geometry;
using devDept.Graphics;

internal sealed class UIntTriple
{
    public uint FirstValue;
    public uint SecondValue;
    public uint ThirdValue;
} // end class
