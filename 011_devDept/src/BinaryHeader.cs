using System;

/// <summary>
/// Sequential layout keeps these fields in declaration order for interop, so reordering, inserting
/// or removing a field changes how this class maps onto unmanaged memory.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class BinaryHeader
{
    public uint Signature;
    public uint FormatVersion;
    public uint HeaderSize;
    public uint RecordCount;
    public string Title;
    public double UnitScale;
    public double Tolerance;
    public uint Flags;
    /// <summary>
    /// Header starts as a new instance, while Frame is left at its default value.
    /// </summary>
    public TextStyle2 Header = new TextStyle2();
    public Frame2 Frame;
    public double Weight;
}
