/// <summary>
/// Sequential layout keeps the fields in the order they are declared, so moving, adding or removing
/// a field changes that layout.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class NativeHeader2
{
    public Material2 Header;

    public char Flag;

    public uint Offset;

    public ushort Code;

    public uint Count;

    public uint Capacity;

    public Vector33[] Items;

    public char Marker;

    public Vector33 Left;

    public Vector33 Right;

    public Vector33 Top;

    public Vector33 Bottom;

    public double Scale;

    public char Prefix;

    public char Suffix;

    public char Separator;

    public NativeHeader2()
    {
    }
}
