/// <summary>
/// Holds one route's origin, three Vector33 positions, leg and mode characters, stop count and
/// driver header, with no behaviour.
/// </summary>
internal sealed class RouteRecord
{
	public Material2 Origin;

	public uint Index;

	public Vector33 Pickup;

	public Vector33 Dropoff;

	public Vector33 Return;

	public char Leg;

	public char Mode;

	public uint Stops;

	public NativeHeader2 Driver;
}
