/// <summary>
/// Sequential layout keeps the fields in their declared order when the object is marshaled. The
/// nested Header and Body objects are created with each instance, while Samples, Config and Record
/// start out at their default values.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class NativeHeader
{
    public uint Magic;

    public ushort Revision;

    public uint Size;

    public uint Attributes;

    public TextStyle2 Header = new TextStyle2();

    public uint Reserved;

    public BinaryHeader Body = new BinaryHeader();

    public ushort Checksum;

    public double Latitude;

    public double Longitude;

    public double Altitude;

    public double Heading;

    public double Tilt;

    public double Roll;

    public uint Timestamp;

    public SolverContext[] Samples;

    public ModuleRecord Config;

    public HeaderRecord2 Record;
}
