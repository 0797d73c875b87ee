/*
 * Writes linked records into a FontFile model and fills their typed slots from caller-supplied
 * points, angles and strings. BuildTextBlock checks the identifier and resolves the block's
 * placement. It then writes a label record and a text record under the block's header, and finally
 * hands the new text record to LinkSeriesData. LinkSeriesData chains records through the block's
 * Top, Bottom, Right and Children fields, keeping Children as long as the block's counter field.
 * Each Create…Shape method calls WriteSizedRecord with a resource-string kind, takes one typed
 * slot from the new record, copies point components into it and returns that slot.
 */
using System;

internal sealed partial class BlockHeaderLocator
{
    /// <summary>
    /// Returns the text record from CreateTextElement. It returns null instead when profileId fails
    /// IsValidIdentifier, when naw finds no record for the block's Left reference, or when either
    /// ResolveEntry call returns null or a nonzero conversion code.
    /// </summary>
    public static MeasurementSet2 BuildTextBlock(FontFile seg, LayoutBlock ifcProduct, double depth, int width, string name, ref Point3Data direction, string profileId, string guid)
    {
        // conversion starts at 0 and ResolveEntry writes it by ref; any value other than 0 is
        // treated as failure, even when a record came back.
        ObjectRecord localPlacement = null; ObjectRecord beamPlacement = null; ObjectRecord lpPlacement = null; RecordBlock ownerHistory = null; MeasurementSet2 beam = null; int conversion = 0;
        if ((!IsValidIdentifier(profileId)))
        {
            return null as MeasurementSet2;
        }
        tzr(direction);
        tzq(depth);
        lpPlacement = ResolveEntry(ifcProduct, ref conversion);
        if ((lpPlacement == null || conversion != 0))
        {
            return null as MeasurementSet2;
        }
        // The lookup uses the owner model of the resolved placement, not seg. The table field of
        // the record it finds supplies the RecordBlock that the label record is written under.
        localPlacement = ObjectFactory.naw(lpPlacement.Owner, ifcProduct.Left);
        if ((localPlacement == null))
        {
            return null as MeasurementSet2;
        }
        ownerHistory = localPlacement.Entries.Value.Table.dje_zDGGJFS4JK9USSH2_ejd;
        // The label is written before the text record, and its return value is not kept.
        // CreateTextElement repeats the identifier and placement checks on its own.
        CreateLabelElement(seg, ownerHistory, depth, width, name, direction, profileId, guid);
        beam = CreateTextElement(seg, ifcProduct, depth, width, direction, profileId, guid);
        // The new text record is resolved back to its ObjectRecord so LinkSeriesData can use it as
        // the new origin. A failure here returns null after the label and text records have
        // already been written.
        beamPlacement = ResolveEntry((ICurveKeyAccessor)beam, ref conversion);
        if ((beamPlacement == null || conversion != 0))
        {
            return null as MeasurementSet2;
        }
        // CreateTextElement has already run LinkSeriesData once, so one BuildTextBlock call passes
        // through it twice with different new-origin records.
        LinkSeriesData(seg, ownerHistory, ifcProduct, lpPlacement, beamPlacement);
        return beam;
    }

    /// <summary>
    /// Returns the text slot of a newly written record, or null when the block's placement cannot
    /// be resolved or profileId is rejected.
    /// </summary>
    public static MeasurementSet2 CreateTextElement(FontFile model, LayoutBlock ifcProduct, double depth, int width, Point3Data direction, string profileId, string guid)
    {
         MeasurementSet2 beam; RecordBlock ownerHistory; ObjectRecord lpPlacement; ObjectRecord localPlacement; int conversion = 0;
        ownerHistory = LocateBlockHeader(ifcProduct.GetKey());
        lpPlacement = ResolveEntry(ifcProduct, ref conversion);
        localPlacement = null;
        // WriteSizedRecord fills localPlacement by ref. It runs before the placement and
        // identifier checks below, so an early null return still leaves this record in the model.
        WriteSizedRecord(model, ownerHistory, ref localPlacement, StringResources.GetString(922891213));
        tzr(direction);
        tzq(depth);
        if ((lpPlacement == null || conversion != 0))
        {
            return null as MeasurementSet2;
        }
        if ((!IsValidIdentifier(profileId)))
        {
            return null as MeasurementSet2;
        }
        beam = localPlacement.Entries.Key.Slots.dje_zHUAN3NR9_ejd;
        beam.Tag = tzj(model, profileId);
        beam.Name = tzj(model, guid);
        // Only X and Y of direction go into Start; Z is stored in Weight and depth in Variance.
        beam.Start.dje_zWEW6Y5WA_ejd = direction.X;
        beam.Start.dje_zUAQ3FUNS_ejd = direction.Y;
        beam.Weight = direction.Z;
        beam.Variance = depth;
        // The timestamp is copied only when the model holds one; its Ticks are cast to ulong for
        // naq.
        if(model.VerticalData.dje_zDHMHVTNWHXBHEWBWT3R2X_ejd != null)
        {
            beam.Left = ObjectFactory.naq(model, 5L, (ulong)model.VerticalData.dje_zDHMHVTNWHXBHEWBWT3R2X_ejd.Ticks, null);
        }
        // The header's flag field is set to '1' once the text record has been filled.
        ownerHistory.dje_zNYQSEQ6DZ9ENDVECX53R3_ejd = '1';
        // The block's Left reference is replaced by one built from the new record's key timestamp
        // and the resolved placement. Later lookups through Left therefore reach the new record.
        ifcProduct.Left = ObjectFactory.naq(model, 5L, (ulong)localPlacement.Entries.Key.dje_zA4G538L2WHTL9W27XSLN4_ejd.Ticks, lpPlacement);
        LinkSeriesData(model, ownerHistory, ifcProduct, lpPlacement, localPlacement);
        return beam;
    }
    
    /// <summary>
    /// Writes a record under the given RecordBlock and fills its ParticleEmitter slot. The three
    /// strings become Caption, Name and Label, X and Y go into Origin, Z goes into Scale and depth
    /// into Rotation.
    /// </summary>
    public static ParticleEmitter CreateLabelElement(FontFile model, RecordBlock ifcProduct, double depth, int width, string profileId, Point3Data direction, string name, string guid)
    {
         ObjectRecord ownerHistory = null;
        WriteSizedRecord(model, ifcProduct, ref ownerHistory, StringResources.GetString(922891200));
        tzr(direction);
        tzq(depth);
        ParticleEmitter profile = ownerHistory.Entries.Key.Slots.Delta;
        profile.Caption = tzj(model, profileId);
        profile.Name = tzj(model, name);
        profile.Label = tzj(model, guid);
        profile.Origin.dje_zWEW6Y5WA_ejd = direction.X;
        profile.Origin.dje_zUAQ3FUNS_ejd = direction.Y;
        profile.Scale = direction.Z;
        profile.Rotation = depth;
        // As in CreateTextElement, Start is set only when the model carries a timestamp.
        if(model.VerticalData.dje_zDHMHVTNWHXBHEWBWT3R2X_ejd != null)
        {
            profile.Start = ObjectFactory.naq(model, 5L, (ulong)model.VerticalData.dje_zDHMHVTNWHXBHEWBWT3R2X_ejd.Ticks, null);
        }
        // Marks the RecordBlock with the same '1' flag that CreateTextElement sets.
        ifcProduct.dje_zNYQSEQ6DZ9ENDVECX53R3_ejd = '1';
        return profile;
    }
    
    /// <summary>
    /// Appends newOrigin to the block's child chain and returns the same block. The first call
    /// creates a holder record, and each later call grows the existing list by one.
    /// </summary>
    public static LayoutBlock LinkSeriesData(FontFile model, RecordBlock owner, LayoutBlock product, ObjectRecord origin, ObjectRecord newOrigin)
    {
         ObjectRecord localPlacement = null;
         // Both Bottom and Top are looked up in origin's owner model. If either lookup fails, the
         // chain is rebuilt from scratch.
         ObjectRecord local = ObjectFactory.naw(origin.Owner, product.Bottom);
         ObjectRecord lp = ObjectFactory.naw(origin.Owner, product.Top);
        if ((local == null || lp == null))
        {
            // First link: a holder record is written, the counter becomes 1, and Children holds
            // exactly Top. Top equals Right and is built from newOrigin's details.
            WriteSizedRecord(model, owner, ref localPlacement, StringResources.GetString(922891162));
            product.Marker = '1';
            product.dje_z6PH35QKLU72JWREL7CCVV_ejd = 1u;
            localPlacement.Entries.Key.dje_z67BTYN95LH7Y782_ejd = '1';
            localPlacement.Entries.Key.dje_zZDCN8XJPXZF6NNQ_ejd = '1';
            localPlacement.Entries.Key.dje_zA4G538L2WHTL9W27XSLN4_ejd = ObjectFactory.naq(model, 4L, (ulong)origin.Details.dje_zR7UXH43T_ejd, origin);
            product.Right = ObjectFactory.naq(model, 4L, (ulong)newOrigin.Details.dje_zR7UXH43T_ejd, origin);
            product.Top = product.Right;
            // Bottom points at the new holder record. StoreChunk then stores the count and the
            // child array in it.
            product.Bottom = ObjectFactory.naq(model, 3L, (ulong)localPlacement.Details.dje_zR7UXH43T_ejd, origin);
            product.Children = new Frame2[1];
            product.Children[0] = product.Top;
            StoreChunk(ref localPlacement, product.dje_z6PH35QKLU72JWREL7CCVV_ejd, product.Children);
        
        }
        else
        {
            // Later links resolve references in origin's owner model rather than the model
            // argument.
            FontFile packedGeometryModel = origin.Owner;
            product.Top = ObjectFactory.naq(packedGeometryModel, 4L, (ulong)newOrigin.Details.dje_zR7UXH43T_ejd, origin);
            // newOrigin's key receives the new Top reference, so the new record points back into
            // the chain.
            newOrigin.Entries.Key.dje_z3UCE6U8VZDSBCL2_ejd = product.Top;
            // The counter is incremented before the resize so it keeps matching the array length.
            // For example, counter 2 becomes 3, the array grows to three entries keeping the first
            // two, and index 2 receives Top. Array.Resize also creates the array when Children is
            // null.
            product.dje_z6PH35QKLU72JWREL7CCVV_ejd++;
            System.Array.Resize<Frame2>(ref product.Children, (int)product.dje_z6PH35QKLU72JWREL7CCVV_ejd);
            // The record that Top previously resolved to (lp) gets a reference to newOrigin.
            lp.Entries.Key.dje_zWQGQ37MXFEY9GSQ_ejd = ObjectFactory.naq(packedGeometryModel, 3L, (ulong)newOrigin.Details.dje_zR7UXH43T_ejd, origin);
            product.Children[(int)product.dje_z6PH35QKLU72JWREL7CCVV_ejd - 1] = product.Top;
            // The holder record is looked up again from Bottom because StoreChunk takes it by ref.
            local = ObjectFactory.naw(packedGeometryModel, product.Bottom);
            StoreChunk(ref local, product.dje_z6PH35QKLU72JWREL7CCVV_ejd, product.Children);
        }
        return product;
    }

    /// <summary>
    /// Returns null when the model's CharMap field is 9 or lower; a value of 10 passes. This check
    /// runs after WriteSizedRecord, as in the other shape builders.
    /// </summary>
    public static Segment4 CreateCalloutShape(FontFile model, RecordBlock ifcProduct, ref Point3Data origin, ref Point3Data xAngle, ref Point3Data yAngle)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892340));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        Segment4 skey = localPlacement.Entries.Key.Slots.Psi;
        tyr(ref model, skey.Source);
        tzr(origin);
        tzr(xAngle);
        tzr(yAngle);
        // Only X and Y of yAngle are stored, in Source's nested point. origin and xAngle are
        // copied in full into Start and Finish.
        skey.Source.dje_zA44EFE77DYKNXXAC3BWTD_ejd.dje_zWEW6Y5WA_ejd = yAngle.X;
        skey.Source.dje_zA44EFE77DYKNXXAC3BWTD_ejd.dje_zUAQ3FUNS_ejd = yAngle.Y;
        skey.Start.dje_zWEW6Y5WA_ejd = origin.X;
        skey.Start.dje_zUAQ3FUNS_ejd = origin.Y;
        skey.Start.dje_zB2MTLCU2_ejd = origin.Z;
        skey.Finish.dje_zWEW6Y5WA_ejd = xAngle.X;
        skey.Finish.dje_zUAQ3FUNS_ejd = xAngle.Y;
        skey.Finish.dje_zB2MTLCU2_ejd = xAngle.Z;
        return skey;
    }

    /// <summary>
    /// Fills a QuadPoints slot: origin into Origin's first nested point, X and Y of plane3 into its
    /// second, plane1 into a third field and plane2 into Fourth.
    /// </summary>
    public static QuadPoints CreateLeaderLineShape(FontFile model, RecordBlock ifcProduct, ref Point3Data origin, ref Point3Data plane1, ref Point3Data plane2, ref Point3Data plane3)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892316));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        QuadPoints skey = localPlacement.Entries.Key.Slots.Sample;
        tyr(ref model, skey.Origin);
        tzr(origin);
        tzr(plane1);
        tzr(plane2);
        tzr(plane3);
        skey.Origin.dje_zY26A9QVT6DFDW5Q_ejd.dje_zWEW6Y5WA_ejd = origin.X;
        skey.Origin.dje_zY26A9QVT6DFDW5Q_ejd.dje_zUAQ3FUNS_ejd = origin.Y;
        skey.Origin.dje_zY26A9QVT6DFDW5Q_ejd.dje_zB2MTLCU2_ejd = origin.Z;
        skey.Origin.dje_zA44EFE77DYKNXXAC3BWTD_ejd.dje_zWEW6Y5WA_ejd = plane3.X;
        skey.Origin.dje_zA44EFE77DYKNXXAC3BWTD_ejd.dje_zUAQ3FUNS_ejd = plane3.Y;
        skey.dje_zBASEKLT3JVJFHEUU2XG8S_ejd.dje_zWEW6Y5WA_ejd = plane1.X;
        skey.dje_zBASEKLT3JVJFHEUU2XG8S_ejd.dje_zUAQ3FUNS_ejd = plane1.Y;
        skey.dje_zBASEKLT3JVJFHEUU2XG8S_ejd.dje_zB2MTLCU2_ejd = plane1.Z;
        skey.Fourth.dje_zWEW6Y5WA_ejd = plane2.X;
        skey.Fourth.dje_zUAQ3FUNS_ejd = plane2.Y;
        skey.Fourth.dje_zB2MTLCU2_ejd = plane2.Z;
        return skey;
    }

    /// <summary>
    /// Uses the same point layout as CreateLeaderLineShape, but inside the nested field of a
    /// SectionRecord2 slot.
    /// </summary>
    public static SectionRecord2 CreateBracketShape(FontFile model, RecordBlock ifcProduct, ref Point3Data origin, ref Point3Data plane1, ref Point3Data plane2, ref Point3Data plane3)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892293));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        SectionRecord2 skey = localPlacement.Entries.Key.Slots.Omega;
        tyr(ref model, skey.dje_zSM6PXVYEC4FKQ32_ejd);
        tzr(origin);
        tzr(plane1);
        tzr(plane2);
        tzr(plane3);
        skey.dje_zSM6PXVYEC4FKQ32_ejd.dje_zY26A9QVT6DFDW5Q_ejd.dje_zWEW6Y5WA_ejd = origin.X;
        skey.dje_zSM6PXVYEC4FKQ32_ejd.dje_zY26A9QVT6DFDW5Q_ejd.dje_zUAQ3FUNS_ejd = origin.Y;
        skey.dje_zSM6PXVYEC4FKQ32_ejd.dje_zY26A9QVT6DFDW5Q_ejd.dje_zB2MTLCU2_ejd = origin.Z;
        skey.dje_zSM6PXVYEC4FKQ32_ejd.dje_zA44EFE77DYKNXXAC3BWTD_ejd.dje_zWEW6Y5WA_ejd = plane3.X;
        skey.dje_zSM6PXVYEC4FKQ32_ejd.dje_zA44EFE77DYKNXXAC3BWTD_ejd.dje_zUAQ3FUNS_ejd = plane3.Y;
        skey.dje_zNT9UZ3PCEYBZ5PNH5V3CR_ejd.dje_zWEW6Y5WA_ejd = plane1.X;
        skey.dje_zNT9UZ3PCEYBZ5PNH5V3CR_ejd.dje_zUAQ3FUNS_ejd = plane1.Y;
        skey.dje_zNT9UZ3PCEYBZ5PNH5V3CR_ejd.dje_zB2MTLCU2_ejd = plane1.Z;
        skey.dje_zQCXUPBVYW4WF4J986SE9C_ejd.dje_zWEW6Y5WA_ejd = plane2.X;
        skey.dje_zQCXUPBVYW4WF4J986SE9C_ejd.dje_zUAQ3FUNS_ejd = plane2.Y;
        skey.dje_zQCXUPBVYW4WF4J986SE9C_ejd.dje_zB2MTLCU2_ejd = plane2.Z;
        return skey;
    }

    /// <summary>
    /// yAxis goes into Origin's nested point and xAxis into the separate field, the reverse of
    /// CreateRoundedShape. angle is stored in Weight.
    /// </summary>
    public static dje_zHWFWWFK4YG4MEXBA3DT7SBL9E9MF5CENBSSLK55JU4AA2DV9Y2585_ejd CreateMarkerShape(FontFile model, RecordBlock ifcProduct, Point3Data xAxis, Point3Data yAxis, double angle)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892270));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        dje_zHWFWWFK4YG4MEXBA3DT7SBL9E9MF5CENBSSLK55JU4AA2DV9Y2585_ejd skey = localPlacement.Entries.Key.Slots.dje_zRMBCYGDFK93BQL2N9Z8G9HBBH5XDMBESUS_ejd;
        tyr(ref model, skey.Origin);
        tzr(xAxis);
        tzr(yAxis);
        tzq(angle);
        skey.Origin.dje_zY26A9QVT6DFDW5Q_ejd.dje_zWEW6Y5WA_ejd = yAxis.X;
        skey.Origin.dje_zY26A9QVT6DFDW5Q_ejd.dje_zUAQ3FUNS_ejd = yAxis.Y;
        skey.Origin.dje_zY26A9QVT6DFDW5Q_ejd.dje_zB2MTLCU2_ejd = yAxis.Z;
        skey.dje_zT4CRP8UPUSL73VRZKXG25_ejd.dje_zWEW6Y5WA_ejd = xAxis.X;
        skey.dje_zT4CRP8UPUSL73VRZKXG25_ejd.dje_zUAQ3FUNS_ejd = xAxis.Y;
        skey.dje_zT4CRP8UPUSL73VRZKXG25_ejd.dje_zB2MTLCU2_ejd = xAxis.Z;
        skey.Weight = angle;
        return skey;
    }

    /// <summary>
    /// firstAxis and secondAxis are copied in full into FirstRange and SecondRange. The flag is
    /// stored as the character '1' or '\0', not as a bool.
    /// </summary>
    public static FontCollectionEntry CreateToggleShape(FontFile model, RecordBlock ifcProduct, Point3Data firstAxis, Point3Data secondAxis, bool useSecondAsZ)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892199));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        FontCollectionEntry skey = localPlacement.Entries.Key.Slots.Phi;
        tyr(ref model, skey.PrimaryFont);
        tzr(firstAxis);
        tzr(secondAxis);
        skey.FirstRange.dje_zWEW6Y5WA_ejd = firstAxis.X;
        skey.FirstRange.dje_zUAQ3FUNS_ejd = firstAxis.Y;
        skey.FirstRange.dje_zB2MTLCU2_ejd = firstAxis.Z;
        skey.SecondRange.dje_zWEW6Y5WA_ejd = secondAxis.X;
        skey.SecondRange.dje_zUAQ3FUNS_ejd = secondAxis.Y;
        skey.SecondRange.dje_zB2MTLCU2_ejd = secondAxis.Z;
        skey.Separator = useSecondAsZ ? '1' : '\0';
        return skey;
    }

    /// <summary>
    /// xAxis goes into Transform's nested point and yAxis into the separate field; angle is stored
    /// in Time.
    /// </summary>
    public static dje_zR5JLVZCXCD5MYKVT8LPEL2CFFL7Q62VD56SSE5WZAQ54SNLE6PCL2_ejd CreateRoundedShape(FontFile model, RecordBlock ifcProduct, Point3Data xAxis, Point3Data yAxis, double angle)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892245));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        dje_zR5JLVZCXCD5MYKVT8LPEL2CFFL7Q62VD56SSE5WZAQ54SNLE6PCL2_ejd skey = localPlacement.Entries.Key.Slots.dje_zKT7W8RAU6MZXGEE7D829AC7FX685M95ZJ3_ejd;
        tyr(ref model, skey.Transform);
        tzr(xAxis);
        tzr(yAxis);
        tzq(angle);
        skey.Transform.dje_zY26A9QVT6DFDW5Q_ejd.dje_zWEW6Y5WA_ejd = xAxis.X;
        skey.Transform.dje_zY26A9QVT6DFDW5Q_ejd.dje_zUAQ3FUNS_ejd = xAxis.Y;
        skey.Transform.dje_zY26A9QVT6DFDW5Q_ejd.dje_zB2MTLCU2_ejd = xAxis.Z;
        skey.dje_zT4CRP8UPUSL73VRZKXG25_ejd.dje_zWEW6Y5WA_ejd = yAxis.X;
        skey.dje_zT4CRP8UPUSL73VRZKXG25_ejd.dje_zUAQ3FUNS_ejd = yAxis.Y;
        skey.dje_zT4CRP8UPUSL73VRZKXG25_ejd.dje_zB2MTLCU2_ejd = yAxis.Z;
        skey.Time = angle;
        return skey;
    }

    /// <summary>
    /// direction fills Extent's nested point, xAxis fills Start and yAxis fills End.
    /// </summary>
    public static Segment5 CreateRotatedShape(FontFile model, RecordBlock ifcProduct, Point3Data xAxis, Point3Data yAxis, Point3Data direction, double radius)
    {
         ObjectRecord localPlacement = null;
        WriteSizedRecord(model, ifcProduct, ref localPlacement, StringResources.GetString(922892222));
        if ((int)model.CharMap.dje_zSSJR9MXT_ejd <= 9)
        {
            return null;
        }
        Segment5 skey = localPlacement.Entries.Key.Slots.Chi;
        tyr(ref model, skey.Extent);
        tzr(xAxis);
        tzr(yAxis);
        tzr(direction);
        skey.Extent.dje_zY26A9QVT6DFDW5Q_ejd.dje_zWEW6Y5WA_ejd = direction.X;
        skey.Extent.dje_zY26A9QVT6DFDW5Q_ejd.dje_zUAQ3FUNS_ejd = direction.Y;
        skey.Extent.dje_zY26A9QVT6DFDW5Q_ejd.dje_zB2MTLCU2_ejd = direction.Z;
        skey.Start.dje_zWEW6Y5WA_ejd = xAxis.X;
        skey.Start.dje_zUAQ3FUNS_ejd = xAxis.Y;
        skey.Start.dje_zB2MTLCU2_ejd = xAxis.Z;
        skey.End.dje_zWEW6Y5WA_ejd = yAxis.X;
        skey.End.dje_zUAQ3FUNS_ejd = yAxis.Y;
        skey.End.dje_zB2MTLCU2_ejd = yAxis.Z;
        skey.Curvature = radius;
        // tzt receives the stored Curvature by ref, so the value the slot keeps is whatever tzt
        // leaves there, not necessarily radius.
        tzt(ref skey.Curvature);
        return skey;
    }

    /// <summary>
    /// Unlike the other shape builders, this one has no CharMap check. X, Y and Z of direction go
    /// into Red, the middle field and Blue.
    /// </summary>
    public static Light CreateColoredBox(FontFile model, RecordBlock ifcProduct, Point3Data direction)
    {
         ObjectRecord placement = null;
        WriteSizedRecord(model, ifcProduct, ref placement, StringResources.GetString(923140784));
        Light res = placement.Entries.Key.Slots.Gains; res.Red = direction.X; res.dje_zUAQ3FUNS_ejd = direction.Y; res.Blue = direction.Z; return res;
    }
}
