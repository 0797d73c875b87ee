/// <summary>
/// Immutable holder of an int id, a pi value and a DecimalBounds, set by the constructor and
/// returned unchanged by the getters.
/// </summary>
internal sealed class LayerOptions
{
	private readonly int id;
	private readonly pi material;
	private readonly DecimalBounds geometry;

	public LayerOptions(int entityId, pi entity, DecimalBounds item)
	{
		this.id = entityId;
		this.material = entity;
		this.geometry = item;
	}

	public int GetId()
	{
		return this.id;
	}

	public pi GetMaterial()
	{
		return this.material;
	}

	public DecimalBounds GetGeometry()
	{
		return this.geometry;
	}
}
