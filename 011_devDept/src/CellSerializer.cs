using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using devDept;
using devDept.Geometry;

internal sealed class CellSerializer {
    public CellSerializer() {
    }

    public static int SerializeCell(WriteContext context, FontFile font, ObjectRecord codePage, FontFile.FontDescriptor descriptor) {
        // Older char maps below version 26, with a channel below 3, use the short layout without
        // fixed 16-character buffers. All other records read the channel first and then the
        // buffered fields.
        if ((int)font.CharMap.Version < 26 && descriptor.Channel < 3) {
            if (FeatureFlags.LegacyChannel) {
                descriptor.Channel = 2u;
            }

            ServiceResolver.ReadTrimmedString(context, ref descriptor.Name, 0);
            if (!FlagSwitches.EnableFirstFlags) {
                ServiceResolver.ReadUInt32Checked(context, ref descriptor.Flags, StringResources.GetString(922893828), 0);
            }

            ServiceResolver.ReadTrimmedString(context, ref descriptor.Family, 0);
            ServiceResolver.ReadTrimmedString(context, ref descriptor.Style, 0);
            ServiceResolver.ReadTrimmedString(context, ref descriptor.Version, 0);
        } else {
            ServiceResolver.ReadUInt32Checked(context, ref descriptor.Channel, StringResources.GetString(922893828), 0);
            ServiceResolver.ReadTrimmedString(context, ref descriptor.Name, 0);
            if (!FlagSwitches.EnableFirstFlags) {
                ServiceResolver.ReadUInt32Checked(context, ref descriptor.Flags, StringResources.GetString(922893828), 0);
            }

            ServiceResolver.ReadCharBuffer(context, codePage, ref descriptor.VersionChars, StringResources.GetString(922891929), 16, 0);
            ServiceResolver.ReadTrimmedString(context, ref descriptor.Version, 0);
            ServiceResolver.ReadCharBuffer(context, codePage, ref descriptor.FamilyChars, StringResources.GetString(922891906), 16, 0);
            ServiceResolver.ReadTrimmedString(context, ref descriptor.Family, 0);
            // The style buffer and its string are read only when more than 16 bytes remain, so
            // shorter records leave the style unchanged.
            if (context.Position + 16 < context.Length) {
                ServiceResolver.ReadCharBuffer(context, codePage, ref descriptor.StyleChars, StringResources.GetString(922891883), 16, 0);
                ServiceResolver.ReadTrimmedString(context, ref descriptor.Style, 0);
            }
        }

        return 0;
    }

    /// <summary>
    /// Emits the fields in the same layout and order that SerializeCell reads, so the two methods
    /// must change together.
    /// </summary>
    public static int DescribeCell(WriteContext context, FontFile font, FontFile.FontDescriptor descriptor) {
        if ((int)font.CharMap.Version < 26 && descriptor.Channel < 3) {
            if (FeatureFlags.LegacyChannel) {
                Emitter.EmitUInt32(StringResources.GetString(922891860), descriptor.Channel, context, 0);
            }

            Emitter.EmitString(StringResources.GetString(922891840), descriptor.Name, context, 0);
            if (!FlagSwitches.EnableFirstFlags) {
                Emitter.EmitUInt32(StringResources.GetString(922891821), descriptor.Flags, context, 0);
            }

            Emitter.EmitString(StringResources.GetString(922891803), descriptor.Family, context, 0);
            Emitter.EmitString(StringResources.GetString(922891789), descriptor.Style, context, 0);
            Emitter.EmitString(StringResources.GetString(922893403), descriptor.Version, context, 0);
        } else {
            Emitter.EmitUInt32(StringResources.GetString(922891860), descriptor.Channel, context, 0);
            Emitter.EmitString(StringResources.GetString(922891840), descriptor.Name, context, 0);
            if (!FlagSwitches.EnableFirstFlags) {
                Emitter.EmitUInt32(StringResources.GetString(922891821), descriptor.Flags, context, 0);
            }

            Emitter.EmitChars(StringResources.GetString(922891929), context, descriptor.VersionChars, 16, 0);
            Emitter.EmitString(StringResources.GetString(922893403), descriptor.Version, context, 0);
            Emitter.EmitChars(StringResources.GetString(922891906), context, descriptor.FamilyChars, 16, 0);
            Emitter.EmitString(StringResources.GetString(922891803), descriptor.Family, context, 0);
            Emitter.EmitChars(StringResources.GetString(922891883), context, descriptor.StyleChars, 16, 0);
            Emitter.EmitString(StringResources.GetString(922891789), descriptor.Style, context, 0);
        }

        return 0;
    }
}
