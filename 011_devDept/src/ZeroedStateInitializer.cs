using System.Collections.Generic;

internal sealed class ZeroedStateInitializer {
    public ZeroedStateInitializer() {
    }
    /// <summary>
    /// Reads Version, Flags and Count, then Count more 32-bit values, all in stream order. Always
    /// returns 0.
    /// </summary>
    public static int InitializeIndexTable(WriteContext context, FontFile font, ObjectRecord tables, FontFile.GlyphIndexTable table) {
        ServiceResolver.ReadUInt32Checked(context, ref table.Version, StringResources.GetString(922893828), 0);
        ServiceResolver.ReadUInt32Checked(context, ref table.Flags, StringResources.GetString(922893828), 0);
        ServiceResolver.ReadUInt32Checked(context, ref table.Count, StringResources.GetString(922893828), 0);
        // With Count 0, no further values are read and Indices keeps whatever it held before.
        if (table.Count > 0u) {
            List<uint> indices = new List<uint>();
            for (uint i = 0u; i < table.Count; i++) {
                uint value = 0u;
                ServiceResolver.ReadUInt32Checked(context, ref value, StringResources.GetString(922893828), 0);
                indices.Add(value);
            }
            table.Indices = indices.ToArray();
        }
        return 0;
    }
}
