/*
 * Stores header values, from version and checksum numbers to title, author, extent and stamp;
 * sequential layout keeps the fields in their declared order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class DataHeader
{
	public uint Version;

	public uint Magic;

	public uint Size;

	public uint Checksum;

	public uint Reserved;

	public double Timestamp;

	public string Title;

	public string Author;

	public Point2D3 Orientation;

	public Point3D2 Extent;

	public Frame2 Stamp;

	public uint Revision;

	public string Comment;

	public string Label;
}
