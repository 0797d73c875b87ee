/// <summary>
/// Data holder that pairs a primary key, a 16-bit Index and a secondary key.
/// </summary>
internal sealed class ResourceKey
{
	public SensorReading PrimaryKey;

	public ushort Index;

	public Vector33 SecondaryKey;
}
