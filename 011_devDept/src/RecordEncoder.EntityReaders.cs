using System;
using System.Text;

internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Reads one viewport-table record into the PlayerState at
    /// document.Entries.Value.Table.Section16 and returns the result of
    /// ServiceResolver.CompleteEntity. Plain values come from inputStream and handle references go
    /// through outputStream. The fields read depend on the format version: one layout for Release13
    /// or earlier, and a longer one for later versions that grows at Release2000 and Release2007.
    /// </summary>
    public static int ReadEntity(string specialString, ObjectRecord document, WriteContext inputStream, FontFile handle, ObjectType ent)

    {
        // A second context is built from inputStream. The handle reads later in this method
        // (ReadHandleReference, ReadHandleEntry) all use this context, while scalar and point
        // reads use inputStream.
        WriteContext outputStream = new WriteContext(inputStream);

        // initialOutputStream starts as inputStream and is passed by ref to ReadEntityHeader,
        // which may replace it. Whatever it holds afterwards is what ReadCommonHeader and
        // ReadStyleSettings receive.
        WriteContext initialOutputStream = inputStream;
        // The header has to be read before anything else, because it can change
        // initialOutputStream, which the calls after it depend on.
        ServiceResolver.ReadEntityHeader(inputStream, document, specialString, ent, outputStream, ref initialOutputStream);


        #region Common to Classes and DLines
        // Every field write below goes through this local. ReadCommonHeader fills its Header field
        // by ref.
        PlayerState viewport = document.Entries.Value.Table.Section16;
        FeatureFlags.ReadCommonHeader(document, inputStream, outputStream, initialOutputStream, handle, ref viewport.Header);
        // When the common header leaves FeatureFlags in skipping mode, the method returns at once.
        // No version-specific fields, no extended data and no NamedUcs/BaseUcs handles are read.
        if (FeatureFlags.IsSkipping())
            return ServiceResolver.CompleteEntity(inputStream, outputStream, inputStream, document, 0);
        #endregion

        // Release13 or earlier uses ReadBoundedDouble, which also takes the document, ReadFlagCode
        // for points and ReadNamedCode for some flags. Later versions use ReadRangedDouble,
        // ReadPoint3DChecked and ReadCharCode instead.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, inputStream))
        {
            // ViewHeight must be read before AspectRatio so that the ViewWidth derived below sees
            // both values.
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.ViewHeight, 40);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.AspectRatio, 41);
            // In the older layout AspectRatio is read and ViewWidth is derived from it, so
            // ViewWidth = AspectRatio * ViewHeight. For example, ViewHeight 2.0 and AspectRatio 0.5
            // give ViewWidth 1.0.
            if (FeatureFlags.DeriveScale)
                viewport.ViewWidth = viewport.AspectRatio * viewport.ViewHeight;
            ServiceResolver.ReadShortCode(ref viewport.ViewCenter, inputStream, (int)12);
            ServiceResolver.ReadFlagCode(ref viewport.ViewTarget, inputStream, 17);
            ServiceResolver.ReadFlagCode(ref viewport.ViewDirection, inputStream, 16);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.TwistAngle, 51);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.LensLength, 42);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.FrontClip, 43);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.BackClip, 44);
            // The same resource string and trailing value 71 are passed for ViewMode here and for
            // SnapOn further down, and 71 also goes with UcsFollow. These reads consume the stream
            // in sequence, so moving one of them changes which field receives which value.
            ServiceResolver.ReadNamedCode(inputStream, StringResources.GetString(922893993), ref viewport.ViewMode, 71);
            ServiceResolver.ReadShortCode(ref viewport.LowerLeft, inputStream, 10);
            ServiceResolver.ReadShortCode(ref viewport.UpperRight, inputStream, 11);

            ServiceResolver.ReadCharValue(inputStream, ref viewport.UcsFollow, (int)71);
            ServiceResolver.ReadUShortTyped(inputStream, ref viewport.CircleZoom, (int)72);
            ServiceResolver.ReadCharValue(inputStream, ref viewport.FastZoom, (int)73);

            ServiceResolver.ReadCharValue(inputStream, ref viewport.UcsIcon, 74);
            ServiceResolver.ReadCharValue(inputStream, ref viewport.GridOn, 76);
            ServiceResolver.ReadShortCode(ref viewport.GridSpacing, inputStream, (int)15);
            ServiceResolver.ReadNamedCode(inputStream, StringResources.GetString(922893993), ref viewport.SnapOn, 71);
            ServiceResolver.ReadCharValue(inputStream, ref viewport.SnapStyle, 77);
            ServiceResolver.ReadUShortTyped(inputStream, ref viewport.SnapIsoPair, 78);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.SnapRotation, 50);
            ServiceResolver.ReadShortCode(ref viewport.SnapBase, inputStream, (int)13);
            ServiceResolver.ReadShortCode(ref viewport.SnapSpacing, inputStream, (int)14);

        }
        else
        {
            // The later layout stores ViewWidth and derives AspectRatio from it, the reverse of
            // the older branch. For example, ViewWidth 3.0 and ViewHeight 1.5 give AspectRatio
            // 2.0.
            ServiceResolver.ReadRangedDouble(ref viewport.ViewHeight, 40, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.ViewWidth, 0, inputStream);
            if (FeatureFlags.DeriveScale)
                viewport.AspectRatio = viewport.ViewHeight == 0.0 ? 0.0 : viewport.ViewWidth / viewport.ViewHeight;
            ServiceResolver.ReadShortCode(ref viewport.ViewCenter, inputStream, (int)12);
            ServiceResolver.ReadPoint3DChecked(ref viewport.ViewTarget, 17, inputStream);
            ServiceResolver.ReadPoint3DChecked(ref viewport.ViewDirection, 16, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.TwistAngle, 51, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.LensLength, 42, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.FrontClip, 43, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.BackClip, 44, inputStream);
            ServiceResolver.ReadCharUnit(inputStream, ref viewport.ViewMode, 71);
            // RenderMode exists only from Release2000 on and sits directly after ViewMode. Earlier
            // files leave it unchanged.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, inputStream))
                ServiceResolver.ReadCharValue(inputStream, ref viewport.RenderMode, 281);

            if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, inputStream))
            {
                // These defaults are set before the 292 and 282 reads below, so a file that
                // provides those fields overwrites DefaultLighting and DefaultLightingType.
                if (FeatureFlags.HasSeparatorDefault())
                {
                    viewport.DefaultLighting = (char)1;
                    viewport.DefaultLightingType = (char)1;
                    // AmbientColor.Checksum is set before ReadStyleSettings receives
                    // viewport.AmbientColor at the end of this block, so that call starts from 250
                    // when the defaults apply.
                    viewport.AmbientColor.Checksum = 250;
                }
                // This range check sits inside a Release2007-or-later block. It therefore reads
                // Sun only when IsBetween also accepts Release2007 or later, in which case
                // Sun is read twice in one pass.
                if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2004, inputStream))
                {
                    ServiceResolver.ReadHandleReference(outputStream, 3, handle, document, ref viewport.Sun, 361);
                }
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, inputStream))
                {
                    ServiceResolver.ReadHandleReference(outputStream, 4, handle, document, ref viewport.Background, 332);
                    ServiceResolver.ReadHandleReference(outputStream, 5, handle, document, ref viewport.VisualStyle, 348);
                    // Sun is read last of the three handles. The order Background, VisualStyle, Sun
                    // must match the order in the file.
                    ServiceResolver.ReadHandleReference(outputStream, 3, handle, document, ref viewport.Sun, 361);
                }
                // DefaultLighting, DefaultLightingType, LightBrightness, Contrast and the ambient
                // colour settings are read only for Release2007 or later, after the three handles.
                ServiceResolver.ReadCharCode(inputStream, ref viewport.DefaultLighting, 292);
                ServiceResolver.ReadCharValue(inputStream, ref viewport.DefaultLightingType, 282);
                ServiceResolver.ReadRangedDouble(ref viewport.LightBrightness, 141, inputStream);
                ServiceResolver.ReadRangedDouble(ref viewport.Contrast, 142, inputStream);
                ServiceResolver.ReadStyleSettings(inputStream, initialOutputStream, viewport.AmbientColor, 63);
            }
            ServiceResolver.ReadShortCode(ref viewport.LowerLeft, inputStream, (int)10);
            ServiceResolver.ReadShortCode(ref viewport.UpperRight, inputStream, (int)11);
            // In this branch UcsFollow is read with ReadCharCode and a trailing 0, whereas the
            // older branch uses ReadCharValue with 71.
            ServiceResolver.ReadCharCode(inputStream, ref viewport.UcsFollow, 0);
            ServiceResolver.ReadUShortField(inputStream, ref viewport.CircleZoom, (int)72);
            ServiceResolver.ReadCharCode(inputStream, ref viewport.FastZoom, (int)73);
            // UcsIcon is the only field in this run read with ReadCharFlag. Its neighbours use
            // ReadCharCode or ReadUShortField.
            ServiceResolver.ReadCharFlag(inputStream, ref viewport.UcsIcon, (int)74);
            ServiceResolver.ReadCharCode(inputStream, ref viewport.GridOn, (int)76);
            ServiceResolver.ReadShortCode(ref viewport.GridSpacing, inputStream, (int)15);
            ServiceResolver.ReadCharCode(inputStream, ref viewport.SnapOn, (int)75);
            ServiceResolver.ReadCharCode(inputStream, ref viewport.SnapStyle, (int)77);
            ServiceResolver.ReadUShortField(inputStream, ref viewport.SnapIsoPair, (int)78);
            // When FormatCode is 26, SnapRotation and SnapBase are not read and keep whatever values
            // they held before. SnapSpacing is still read in every case.
            if (handle.CharMap.FormatCode != 26)
            {
                ServiceResolver.ReadRangedDouble(ref viewport.SnapRotation, 50, inputStream);
                ServiceResolver.ReadShortCode(ref viewport.SnapBase, inputStream, (int)13);
            }
            ServiceResolver.ReadShortCode(ref viewport.SnapSpacing, inputStream, (int)14);
            // The per-viewport UCS fields (origin, X and Y axes, elevation, orthographic type)
            // exist only from Release2000 on. For older files they keep their previous values.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, inputStream))
            {
                ServiceResolver.ReadCharCode(inputStream, ref viewport.ZeroFeet, 0);
                ServiceResolver.ReadCharCode(inputStream, ref viewport.UcsPerViewport, 71);
                ServiceResolver.ReadPoint3DChecked(ref viewport.UcsOrigin, 110, inputStream);
                ServiceResolver.ReadPoint3DChecked(ref viewport.UcsXAxis, 111, inputStream);
                ServiceResolver.ReadPoint3DChecked(ref viewport.UcsYAxis, 112, inputStream);
                ServiceResolver.ReadRangedDouble(ref viewport.Elevation, 146, inputStream);
                ServiceResolver.ReadUShortField(inputStream, ref viewport.OrthographicType, (int)79);

            }
            // GridFlags and GridMajor are the last data fields and are present only from
            // Release2007 on.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, inputStream))
            {
                ServiceResolver.ReadUShortField(inputStream, ref viewport.GridFlags, (int)60);
                ServiceResolver.ReadUShortField(inputStream, ref viewport.GridMajor, (int)61);
            }

        }
        // Extended data is read for every version once all data fields are done. It comes before
        // the Release2000 UCS handles.
        ServiceResolver.ReadExtendedData(inputStream, document);

        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, inputStream))
        {
            // NamedUcs and BaseUcs are read through FeatureFlags.ReadHandleEntry rather than
            // ServiceResolver.ReadHandleReference, and only for Release2000 or later.
            FeatureFlags.ReadHandleEntry(outputStream, (int)5, handle, document, ref viewport.NamedUcs, 345);
            FeatureFlags.ReadHandleEntry(outputStream, (int)5, handle, document, ref viewport.BaseUcs, 346);
        }
        return ServiceResolver.CompleteEntity(inputStream, outputStream, inputStream, document, 0);
    }

    /// <summary>
    /// Reads one viewport entity into the ShipmentRecord at document.Entries.Key.Slots.Spans and
    /// returns the result of CompleteEntityCompact. It does not call ReadCommonHeader and has no
    /// early return. Instead, IsSkipping is checked around the view and UCS blocks only. All data
    /// fields come first, then ReadVersion13Data, and then the handle references in
    /// version-specific order.
    /// </summary>
    public static int ReadEntityCompact(string specialString,  ObjectRecord document, WriteContext inputStream, FontFile handle, ObjectType ent)
    {
        WriteContext outputStream = new WriteContext(inputStream);

        WriteContext initialOutputStream = inputStream;
        // As in ReadEntity, initialOutputStream may be replaced by the header read. The updated
        // value is what ReadLabelPoint, ReadStyleSettings and CompleteEntityCompact receive.
        ServiceResolver.ReadEntityHeaderCompact(inputStream, document, specialString, ent, outputStream, ref initialOutputStream);

        #region Common to Classes and DLines
        ShipmentRecord viewport = document.Entries.Key.Slots.Spans;

        // Spacing is read only in the Release13-or-earlier layout. Later versions never set it
        // here.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, inputStream))
        {
            ServiceResolver.ReadFlagCode(ref viewport.Center, inputStream, 10);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.Width, 40);
            ServiceResolver.ReadBoundedDouble(document, inputStream, ref viewport.Height, 41);
            ServiceResolver.ReadUShortTyped(inputStream, ref viewport.Spacing, 68);
        }
        else
		{
            // From Release14 on, Center is a checked 3D point and Width/Height use the ranged
            // double reader.
            ServiceResolver.ReadPoint3DChecked(ref viewport.Center, 10, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.Width, 40, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.Height, 41, inputStream);
        }

        // When skipping, the vector and viewport fields are passed over, but FrozenLayerCount,
        // StatusFlags, PlotStyleSheet and RenderMode below are still read for Release2000 or later.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, inputStream) && !FeatureFlags.IsSkipping())
        {

            ServiceResolver.ReadPoint3DChecked(ref viewport.ViewTarget, 17, inputStream);
            ServiceResolver.ReadPoint3DChecked(ref viewport.ViewDirection, 16, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.TwistAngle, 51, inputStream);
            // ViewHeight is read here with trailing value 45, whereas ReadEntity reads its
            // ViewHeight with 40.
            ServiceResolver.ReadRangedDouble(ref viewport.ViewHeight, 45, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.LensLength, 42, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.FrontClip, 43, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.BackClip, 44, inputStream);
            // FormatCode 26 omits SnapAngle and SnapBase, but ViewCenter is read in both branches, so it
            // stays ahead of SnapSpacing.
            if (handle.CharMap.FormatCode != 26)
            {
                ServiceResolver.ReadRangedDouble(ref viewport.SnapAngle, 50, inputStream);
                ServiceResolver.ReadShortCode(ref viewport.ViewCenter, inputStream, (int)12);
                ServiceResolver.ReadShortCode(ref viewport.SnapBase, inputStream, (int)13);
            }
            else
            {
                ServiceResolver.ReadShortCode(ref viewport.ViewCenter, inputStream, (int)12);
            }

            ServiceResolver.ReadShortCode(ref viewport.SnapSpacing, inputStream, (int)14);
            ServiceResolver.ReadShortCode(ref viewport.GridSpacing, inputStream, (int)15);
            ServiceResolver.ReadUShortField(inputStream, ref viewport.CircleZoom, (int)72);
            // GridMajor closes the view block and is read only for Release2007 or later and only
            // when not skipping.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, inputStream))
                ServiceResolver.ReadUShortField(inputStream, ref viewport.GridMajor, (int)61);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, inputStream))
        {
            // FrozenLayerCount has to be read here, before the frozen-layer references further down,
            // because they take it as their count.
            ServiceResolver.ReadUIntValue(inputStream, ref viewport.FrozenLayerCount, 0);
            // StatusFlags, PlotStyleSheet and RenderMode are read for Release2000 or later whether
            // or not skipping is active.
            ServiceResolver.ReadUIntValue(inputStream, ref viewport.StatusFlags, 90);

            // PlotStyleSheet is read through ReadLabelPoint, which also receives the document and
            // initialOutputStream, unlike the plain value reads around it.
            ServiceResolver.ReadLabelPoint(inputStream, ref viewport.PlotStyleSheet, document, initialOutputStream, 1);
            ServiceResolver.ReadCharValue(inputStream, ref viewport.RenderMode, 281);
            // The UCS block is read only when not skipping. ShadePlotMode, its last field, exists
            // only from Release2004 on.
            if (!FeatureFlags.IsSkipping())
            {
                ServiceResolver.ReadCharCode(inputStream, ref viewport.UcsAtOrigin, 74);
                ServiceResolver.ReadCharCode(inputStream, ref viewport.UcsPerViewport, 71);
                ServiceResolver.ReadPoint3DChecked(ref viewport.UcsOrigin, 110, inputStream);
                ServiceResolver.ReadPoint3DChecked(ref viewport.UcsXAxis, 111, inputStream);
                ServiceResolver.ReadPoint3DChecked(ref viewport.UcsYAxis, 112, inputStream);
                ServiceResolver.ReadRangedDouble(ref viewport.Elevation, 146, inputStream);
                ServiceResolver.ReadUShortField(inputStream, ref viewport.OrthographicType, (int)79);
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, inputStream))
                    ServiceResolver.ReadUShortField(inputStream, ref viewport.ShadePlotMode, (int)170);
            }

        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, inputStream))
        {
            // These lighting fields are read for Release2007 or later regardless of skipping,
            // mirroring the block ReadEntity reads before its snap fields.
            ServiceResolver.ReadCharCode(inputStream, ref viewport.DefaultLighting, 292);
            ServiceResolver.ReadCharValue(inputStream, ref viewport.DefaultLightingType, 282);
            ServiceResolver.ReadRangedDouble(ref viewport.Brightness, 141, inputStream);
            ServiceResolver.ReadRangedDouble(ref viewport.Contrast, 142, inputStream);
            ServiceResolver.ReadStyleSettings(inputStream, initialOutputStream, viewport.AmbientColor, 63);
        }
        // Called for every version, after the last data field and before the first handle
        // reference below.
        ServiceResolver.ReadVersion13Data(inputStream, document);
        // ViewportEntityHeader comes from this read for Release13 through Release14. For Release2000
        // it comes from the read further down, after ClipBoundary, because in that release it
        // follows ClipBoundary in the handle stream.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, inputStream))
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.ViewportEntityHeader, 0);
        // Release2000 reads FrozenLayers with mode 5, while Release2004 and later use mode 4. In both
        // cases ClipBoundary follows FrozenLayers.
        if (ServiceResolver.IsExactly(FormatVersion.Release2000, inputStream))
        {
            // FrozenLayerCount is a uint cast to int. In the default unchecked context a count
            // above int.MaxValue becomes negative before ReadColorReference sees it.
            ServiceResolver.ReadColorReference(outputStream, ref viewport.FrozenLayers, (int)viewport.FrozenLayerCount, 5, handle, document);
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.ClipBoundary, 340);

        }

        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, inputStream))
        {
            // For Release2004 and later ViewportEntityHeader is not read at all. The handle
            // sequence goes from ClipBoundary straight to NamedUcs.
            ServiceResolver.ReadColorReference(outputStream, ref viewport.FrozenLayers, (int)viewport.FrozenLayerCount, 4, handle, document);
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.ClipBoundary, 340);
        }

        if (ServiceResolver.IsExactly(FormatVersion.Release2000, inputStream))
        {
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.ViewportEntityHeader, 0);

        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, inputStream))
        {
            // Here NamedUcs and BaseUcs go through ServiceResolver.ReadHandleReference, whereas
            // ReadEntity uses FeatureFlags.ReadHandleEntry for the same pair.
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.NamedUcs, 345);
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.BaseUcs, 346);
        }

        // The order Background, VisualStyle, ShadePlot, Sun is the order in the handle stream for
        // Release2007 or later.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, inputStream))
        {
            // The modes alternate 4, 5, 4, 3 across these four handles. VisualStyle is the only
            // one passed 0 as its final argument.
            ServiceResolver.ReadHandleReference(outputStream, (int)4, handle, document, ref viewport.Background, 332);
            ServiceResolver.ReadHandleReference(outputStream, (int)5, handle, document, ref viewport.VisualStyle, 0);
            ServiceResolver.ReadHandleReference(outputStream, (int)4, handle, document, ref viewport.ShadePlot, 333);
            ServiceResolver.ReadHandleReference(outputStream, (int)3, handle, document, ref viewport.Sun, 361);
        }
        #endregion 

        // Unlike ReadEntity, which passes inputStream in the third position, this passes
        // initialOutputStream as possibly updated by ReadEntityHeaderCompact.
        return ServiceResolver.CompleteEntityCompact(inputStream, outputStream, initialOutputStream, document, 0);
    }
}
