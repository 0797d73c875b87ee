/*
 * Reads and writes one font record's parameters as named fields through a shared WriteContext.
 * Both methods use the same resource-string keys in the same order, so a field added or moved in
 * one must be mirrored in the other. Stretch also serves as the length used for Subfamily, so it
 * has to be handled before Subfamily.
 */
using System;
using System.Text;

internal sealed class ParameterSerializer {

    public ParameterSerializer() {
    }

    /// <summary>
    /// Reads the font parameters into the record.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="file"></param>
    /// <param name="table"></param>
    /// <param name="info"></param>
    internal static int ReadParameters(WriteContext context, FontFile file, ObjectRecord table, FontFile.FontInfo info) {
        // Flags1 to Flags3 go through ReadUInt32Direct and the later numbers through
        // ReadUInt32Checked, matching FeatureFlags and Emitter on the write side.
        ServiceResolver.ReadUInt32Direct(context, ref info.Flags1, StringResources.GetString(922893419), 0);
        ServiceResolver.ReadUInt32Direct(context, ref info.Flags2, StringResources.GetString(922893755), 0);
        ServiceResolver.ReadUInt32Direct(context, ref info.Flags3, StringResources.GetString(922893722), 0);
        ServiceResolver.ReadUInt32Checked(context, ref info.Flags4, StringResources.GetString(922944032), 0);
        ServiceResolver.ReadStringValue(context, ref info.Family, StringResources.GetString(922944016), 0);
        ServiceResolver.ReadUInt32Checked(context, ref info.Weight, StringResources.GetString(922943998), 0);
        ServiceResolver.ReadUInt32Checked(context, ref info.Style, StringResources.GetString(922943984), 0);
        ServiceResolver.ReadUInt32Checked(context, ref info.Stretch, StringResources.GetString(922943970), 0);
        // Stretch, read just above, is passed as the length argument for Subfamily together with
        // the record table.
        ServiceResolver.ReadStringWithContext(context, table, ref info.Subfamily, info.Stretch, 0);
        return 0;
    }

    /// <summary>
    /// Writes the font parameters of the record.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="file"></param>
    /// <param name="table"></param>
    /// <param name="info"></param>
    internal static int WriteParameters(WriteContext context, FontFile file, ObjectRecord table, FontFile.FontInfo info) {
        // Same keys and order as ReadParameters, so data written here reads back field by field.
        FeatureFlags.WriteUInt32(StringResources.GetString(922893419), info.Flags1, context, 0);
        FeatureFlags.WriteUInt32(StringResources.GetString(922893755), info.Flags2, context, 0);
        FeatureFlags.WriteUInt32(StringResources.GetString(922893722), info.Flags3, context, 0);
        Emitter.WriteUInt32(StringResources.GetString(922944032), info.Flags4, context, 0);
        Emitter.WriteString(StringResources.GetString(922944016), info.Family, context, 0);
        Emitter.WriteUInt32(StringResources.GetString(922943998), info.Weight, context, 0);
        Emitter.WriteUInt32(StringResources.GetString(922943984), info.Style, context, 0);
        Emitter.WriteUInt32(StringResources.GetString(922943970), info.Stretch, context, 0);
        // Subfamily is written as a fixed string sized by Stretch, under its own key.
        Emitter.WriteFixedString(context, info.Subfamily, (int)info.Stretch, StringResources.GetString(922943954), 0);
        return 0;
    }
}
