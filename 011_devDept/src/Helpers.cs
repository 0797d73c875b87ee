/*
 * Handles SEQEND entities by resolving their parent object through a handle, clearing that
 * handle's stamp and finding or building the parent's layout block, then binding field values by
 * name when the caller supplied none; a separate routine packs pairs of hex characters into bytes.
 */
#pragma warning disable 649, 1591

internal sealed class Helpers
{
	public Helpers()
	{
	}
	public static void ProcessSeqendEntity(ObjectRecord entity, uint index, Frame2[] frames)
	{
		ObjectRecord parent = null;
		LayoutBlock layout = null;
		FontFile file = entity.Owner;
		_ = entity.Entries.Key.dje_z2M8CRSQW_ejd;
		parent = new ObjectRecord();
		layout = new LayoutBlock();
		// Returns early unless the entity is a SEQEND and its parent handle resolves to an object.
		if (entity.Kind != ObjectType.DWG_TYPE_SEQEND)
		{
			return;
		}
		parent = ObjectFactory.naw(file, entity.Entries.Key.dje_zA4G538L2WHTL9W27XSLN4_ejd);
		if (parent == null)
		{
			_ = entity.Entries.Key.dje_zA4G538L2WHTL9W27XSLN4_ejd;
			return;
		}
		entity.Entries.Key.dje_zA4G538L2WHTL9W27XSLN4_ejd.Stamp = null;
		System.Collections.Generic.Dictionary<string, NativeTypeResolver.CacheEntry> entriesByName;
		string fieldName = TextUtilities.HasPrefix(parent.Title, StringResources.GetString(922947934)) ? StringResources.GetString(923258963) : StringResources.GetString(922947918);
		layout = parent.Entries.Key.Slots.dje_z7FJH63EH_ejd;
		// Builds a layout from the parent's key when the parent has none cached.
		if (layout == null)
		{
			layout = new LayoutBlock();
			layout.__n08b3532b79e7cc495a82ddec(parent.Entries.Key);
		}
		// Binding runs only when the caller passed neither an index nor frames; ToDictionary
		// throws if two cache entries share a name.
		if (index == 0 && frames == null)
		{
			entriesByName = System.Linq.Enumerable.ToDictionary<NativeTypeResolver.CacheEntry, string>(NativeTypeResolver.SetBank, entry => entry.EntryName);
			NativeTypeResolver.TryBindField(layout, parent.Title, StringResources.GetString(922937778), ref index, null, entriesByName);
			NativeTypeResolver.TryResolveField(layout, parent.Title, fieldName, ref frames, null, entriesByName);
		}
		if (index != 0)
		{
			_ = TextUtilities.HasPrefix(parent.Title, StringResources.GetString(922947934));
			if ((int)file.CharMap.dje_zSSJR9MXT_ejd >= 21 && (int)file.CharMap.dje_zSSJR9MXT_ejd <= 24)
			{
				_ = file.CharMap.dje_zSSJR9MXT_ejd;
			}
			else
			{
				_ = file.CharMap.dje_zSSJR9MXT_ejd;
			}
		}
	}
	public static ulong DecodeHexBytes(ref byte[] output, string text, ulong start, ulong length)
	{
		int outIndex = 0;
		ulong position = start;
		byte[] hexTable = new byte[32]
		{
			0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
			0, 0, 0, 0, 0, 0, 0, 10, 11, 12,
			13, 14, 15, 0, 0, 0, 0, 0, 0, 0,
			0, 0
		};
		// Each output byte takes two characters, so start 0 and length 3 give end 6, three passes
		// and three bytes written.
		ulong end = length << 1;
		while (position < end)
		{
			byte high = hexTable[(text[(int)start] & 0x1F) ^ 0x10];
			byte low = hexTable[(text[(int)start + 1] & 0x1F) ^ 0x10];
			output[outIndex] = (byte)((high << 4) | low);
			outIndex++;
			position += 2;
			start += 2;
		}
		return length;
	}
}
