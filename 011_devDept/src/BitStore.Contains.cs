/// <summary>
/// Lookup of a value among the rows in use.
/// </summary>
internal sealed partial class BitStore
{
	/// <summary>
	/// Whether a row in use holds value as its first entry; rows start elementSize values apart.
	/// Released rows are skipped.
	/// </summary>
	public bool Contains(uint elementSize, uint value)
	{
		uint height = this.GetHeight();
		uint offset = this.GetBaseOffset();
		for (uint row = 0U; row < height; row++, offset += elementSize)
		{
			if (!this.IsReleased(row) && this.GetValueAt(offset) == value)
			{
				return true;
			}
		}
		return false;
	}
}
