/*
 * Moves a fixed-layout header record between a stream cursor and the decode state. ReadHeader
 * fills b.Header field by field, WriteHeader emits the same fields in the same order with a
 * StringLookup label for each, and WriteHeaderSnapshot emits them again through
 * ControlObjectWriter. The order of the reads and writes is the layout itself, so a field added,
 * dropped or moved in one method has to be mirrored in the others. The cursor's version decides
 * two things: before R_2013, ReadHeader and WriteHeader narrow CodeB, CodeD and CodeF to 16 bits,
 * and from R_2018 a five-element ReservedC array follows the last scalar.
 */
#region --- Using statements -------------------------------------------------
using System;
#endregion

/// <summary>
/// Holds no state; every method works only through its arguments and static helpers.
/// </summary>
internal sealed class DwgHeaderIO
{
    /// <summary>
    /// Reads the header at the cursor's position into b.Header. Each Signer or ReadArray call
    /// advances the cursor, so the sequence below cannot be reordered without reading fields from
    /// the wrong offsets.
    /// </summary>
    public static void ReadHeader(StreamCursor a, DecodeState b)
    {
        // At R_2000 or later, and only when FeatureFlags2 reports enabled, the header is first
        // seeded with fixed reserved arrays and a signature of three 255 characters. Its codes and
        // handles are copied from b.FileInfo and from the document's first and last blocks.
        if (BinaryWriter.IsVersionAtLeast(DwgVersion.R_2000, a) && FeatureFlags2.IsEnabled())
        {
            b.Header.ReservedA = new UInt32[] {
                4, 1381, 0, 0,
                2, 1 };
            b.Header.ReservedB = new UInt32[] {
                0, 0, 0, 256,
                393218 };
            b.Header.Signature[0] = (char)255;
            b.Header.Signature[1] = (char)255;
            b.Header.Signature[2] = (char)255;
            b.Header.CodeA = b.FileInfo.CodeA;
            b.Header.CodeB = b.FileInfo.CodeB;
            b.Header.CodeE = b.FileInfo.CodeA;
            b.Header.CodeF = b.FileInfo.CodeB;
            b.Header.HandleA = b.Document.FirstBlock.Handle;
            b.Header.HandleB = b.Document.LastBlock.Handle;
            // With no extension, ValueD is seeded with 0; otherwise it takes the extension's Id
            // cast to UInt32.
            b.Header.ValueD = b.Document.Extension != null ? (UInt32)b.Document.Extension.Id : (UInt32)0;
        }

        // A fresh three-element buffer is allocated before ReadArray fills it, so earlier
        // signature content is replaced rather than reused.
        b.Header.Signature = new char[3];
        BinaryWriter.ReadArray(a, b.Header.Signature,
            StringLookup.GetString(1159869772), 3);

        b.Header.CodeA = Signer.ReadUInt16(a);

        // Before R_2013, CodeB is read as 32 bits and only the low 16 are kept; a stored
        // 0x00010002 becomes 2. From R_2013 on, the full 32-bit value is kept.
        if (VersionCheck.IsBefore(DwgVersion.R_2013, a))
        {
            b.Header.CodeB = (UInt16)Signer.ReadUInt32(a);
        }
        else
        {
            b.Header.CodeB = Signer.ReadUInt32(a);
        }
        b.Header.ValueA = Signer.ReadUInt32(a);
        // ValueB is held as a signed int, so in the default unchecked context a stored 0x80000000
        // reads as -2147483648; WriteHeader casts it back to UInt32, restoring the same bits.
        b.Header.ValueB = (int)Signer.ReadUInt32(a);
        b.Header.ShortA = Signer.ReadUInt16(a);
        b.Header.ShortB = Signer.ReadUInt16(a);
        b.Header.ValueC = Signer.ReadUInt32(a);
        b.Header.CodeC = Signer.ReadUInt16(a);

        // Same version rule as CodeB: before R_2013 only the low 16 bits survive.
        if (VersionCheck.IsBefore(DwgVersion.R_2013, a))
        {
            b.Header.CodeD = (UInt16)Signer.ReadUInt32(a);
        }
        else
        {
            b.Header.CodeD = Signer.ReadUInt32(a);
        }

        b.Header.CodeE = Signer.ReadUInt16(a);

        // Same version rule again, applied to CodeF.
        if (VersionCheck.IsBefore(DwgVersion.R_2013, a))
        {
            b.Header.CodeF = (UInt16)Signer.ReadUInt32(a);
        }
        else
        {
            b.Header.CodeF = Signer.ReadUInt32(a);
        }

        // ReservedA holds 6 values and ReservedB holds 5; both counts must match the lengths
        // WriteHeader and WriteHeaderSnapshot write.
        b.Header.ReservedA = new UInt32[6];
        BinaryWriter.ReadArray(a, b.Header.ReservedA,
            StringLookup.GetString(1159869827), 6);

        b.Header.ReservedB = new UInt32[5];
        BinaryWriter.ReadArray(a, b.Header.ReservedB,
            StringLookup.GetString(1159869870), 5);

        // Both handles are read back to back, before the run of scalar values that ends with
        // ValueM.
        b.Header.HandleA = Signer.ReadHandle(a);
        b.Header.HandleB = Signer.ReadHandle(a);
        b.Header.ValueD = Signer.ReadUInt32(a);
        b.Header.ValueE = Signer.ReadUInt32(a);
        b.Header.ShortC = Signer.ReadUInt16(a);
        b.Header.ShortD = Signer.ReadUInt16(a);
        b.Header.ValueF = Signer.ReadUInt32(a);
        b.Header.ValueG = Signer.ReadUInt32(a);
        b.Header.ValueH = Signer.ReadUInt32(a);
        b.Header.ValueI = Signer.ReadUInt32(a);
        b.Header.ValueJ = Signer.ReadUInt32(a);
        b.Header.ValueK = Signer.ReadUInt32(a);
        b.Header.ValueL = Signer.ReadUInt32(a);
        b.Header.ValueM = Signer.ReadUInt32(a);

        // Only R_2018 and later carry the trailing five-value ReservedC block; for older versions
        // the field keeps whatever it held before the call.
        if (BinaryWriter.IsVersionAtLeast(DwgVersion.R_2018, a))
        {
            b.Header.ReservedC = new UInt32[5];
            BinaryWriter.ReadArray(a, b.Header.ReservedC,
                            StringLookup.GetString(1159869827), 5);
        }
    }

    /// <summary>
    /// Writes c, field by field, to the cursor in the order ReadHeader expects. Missing Signature,
    /// ReservedA and ReservedB arrays are replaced inside c itself by zero-filled arrays, so the
    /// caller's record is changed by this call.
    /// </summary>
    public static void WriteHeader(StreamCursor a, DecodeState b,
        DecodeState.HeaderData c)
    {
        if (BinaryWriter.IsVersionAtLeast(DwgVersion.R_2000, a))
        {
            FeatureFlags2.IsEnabled();
        }

        // d is reused as the boxed copy of whichever array is written next. FieldWriter.WriteArray
        // takes object[], so each char or uint array is converted with Array.ConvertAll first.
        object[] d = null;

        // A missing signature is written as three zero characters, so the fixed count of 3 still
        // holds.
        if (c.Signature == null)
        {
            c.Signature = new char[3];
            for (int i = 0; i < 3; i++)
                c.Signature[i] = (char)0;
        }
        if (c.Signature != null)
            d = Array.ConvertAll(c.Signature, (char a1) => { return (object)a1; });

        FieldWriter.WriteArray(a, d, StringLookup.GetString(1159868601), 3, 0);
        // CodeA, CodeC and CodeE go through FeatureFlags2.WriteCode, and ValueD goes through
        // FeatureFlags2.WriteValue; the other scalars use FieldWriter.
        FeatureFlags2.WriteCode(StringLookup.GetString(1159868617), c.CodeA, a, 0);

        // Before R_2013, CodeB is written in 16 bits through a truncating cast, so 0x00010002 is
        // written as 2; from R_2013 it is written in 32 bits.
        if (VersionCheck.IsBefore(DwgVersion.R_2013, a))
        {
            FieldWriter.WriteUInt16(StringLookup.GetString(1159868635), (UInt16)c.CodeB, a, 0);
        }
        else
        {
            FieldWriter.WriteUInt32(StringLookup.GetString(1159868635), c.CodeB, a, 0);
        }

        FieldWriter.WriteUInt32(StringLookup.GetString(1159868647), c.ValueA, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159868662),
            (UInt32)c.ValueB, a, 0);
        FieldWriter.WriteUInt16(StringLookup.GetString(1159859972), c.ShortA, a,
            0);
        FieldWriter.WriteUInt16(StringLookup.GetString(1159859989), c.ShortB, a,
            0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159860006), c.ValueC, a, 0);
        FeatureFlags2.WriteCode(StringLookup.GetString(1159860025), c.CodeC, a, 0);

        if (VersionCheck.IsBefore(DwgVersion.R_2013, a))
        {
            FieldWriter.WriteUInt16(StringLookup.GetString(1159860037), (UInt16)c.CodeD, a, 0);
        }
        else
        {
            FieldWriter.WriteUInt32(StringLookup.GetString(1159860037), c.CodeD, a, 0);
        }

        FeatureFlags2.WriteCode(StringLookup.GetString(1159860051), c.CodeE, a, 0);

        if (VersionCheck.IsBefore(DwgVersion.R_2013, a))
        {
            FieldWriter.WriteUInt16(StringLookup.GetString(1159860095), (UInt16)c.CodeF, a, 0);
        }
        else
        {
            FieldWriter.WriteUInt32(StringLookup.GetString(1159860095), c.CodeF, a, 0);
        }

        // A missing ReservedA becomes six zeros, so the fixed count of 6 is always written.
        if (c.ReservedA == null)
        {
            c.ReservedA = new UInt32[6];
            for (int i = 0; i < 6; i++)
                c.ReservedA[i] = (uint)0;
        }
        if (c.ReservedA != null)
            d = Array.ConvertAll(c.ReservedA, (uint a1) => { return (object)a1; });

        FieldWriter.WriteArray(a, d, StringLookup.GetString(1159860101), 6, 0);

        // A missing ReservedB becomes five zeros, for the same reason.
        if (c.ReservedB == null)
        {
            c.ReservedB = new UInt32[5];
            for (int i = 0; i < 5; i++)
                c.ReservedB[i] = (uint)0;
        }
        if (c.ReservedB != null)
            d = Array.ConvertAll(c.ReservedB, (uint a1) => { return (object)a1; });

        FieldWriter.WriteArray(a, d, StringLookup.GetString(1159860119), 5, 0);
        FieldWriter.WriteHandle(a, StringLookup.GetString(1159860129), c.HandleA, 0);
        FieldWriter.WriteHandle(a, StringLookup.GetString(1159860144), c.HandleB, 0);
        FeatureFlags2.WriteValue(StringLookup.GetString(1159860167), c.ValueD, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159860182), c.ValueE, a, 0);
        FieldWriter.WriteUInt16(StringLookup.GetString(1159860199), c.ShortC, a, 0);
        FieldWriter.WriteUInt16(StringLookup.GetString(1159860212), c.ShortD, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859717), c.ValueF, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859738), c.ValueG, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859759), c.ValueH, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859772), c.ValueI, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859789), c.ValueJ, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859778), c.ValueK, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859799), c.ValueL, a, 0);
        FieldWriter.WriteUInt32(StringLookup.GetString(1159859812), c.ValueM, a, 0);

        // ReservedC gets no zero-filled default here. For R_2018 and later, c.ReservedC must
        // already be set, or Array.ConvertAll throws ArgumentNullException.
        if (BinaryWriter.IsVersionAtLeast(DwgVersion.R_2018, a))
        {
            d = Array.ConvertAll(c.ReservedC, (uint a1) => { return (object)a1; });
            FieldWriter.WriteArray(a, d, StringLookup.GetString(1159859833), 5, 0);
        }
    }

    /// <summary>
    /// Writes the same fields in the same order through ControlObjectWriter, whose argument order
    /// is cursor, value, label, flag. Unlike WriteHeader, it writes CodeB, CodeD and CodeF in 32
    /// bits at every version and substitutes no defaults. ReservedA and ReservedB must therefore be
    /// non-null, while a null Signature is passed on as a null array.
    /// </summary>
    public static void WriteHeaderSnapshot(StreamCursor a, DecodeState.HeaderData b)
    {
        if (BinaryWriter.IsVersionAtLeast(DwgVersion.R_2000, a))
        {
            FeatureFlags2.IsEnabled();
        }

        object[] c = null;
        if (b.Signature != null)
            c = Array.ConvertAll(b.Signature, (char a1) => { return (object)a1; });

        ControlObjectWriter.WriteArray(a, c, StringLookup.GetString(1159869772), 3, 0);
        ControlObjectWriter.WriteCode(a, (object)b.CodeA,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt32(a, b.CodeB,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueA,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, (uint)b.ValueB,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt16(a, b.ShortA,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt16(a, b.ShortB,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueC,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteCode(a, (object)b.CodeC,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt32(a, b.CodeD,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteCode(a, (object)b.CodeE,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt32(a, b.CodeF,
            StringLookup.GetString(1159869827), 0);

        c = Array.ConvertAll(b.ReservedA, (uint a1) => { return (object)a1; });
        ControlObjectWriter.WriteArray(a, c, StringLookup.GetString(1159869827), 6, 0);
        c = Array.ConvertAll(b.ReservedB, (uint a1) => { return (object)a1; });
        ControlObjectWriter.WriteArray(a, c, StringLookup.GetString(1159869870), 5, 0);
        ControlObjectWriter.WriteHandle(a, b.HandleA,
            StringLookup.GetString(1159859855), 0);
        ControlObjectWriter.WriteHandle(a, b.HandleB,
            StringLookup.GetString(1159859855), 0);
        ControlObjectWriter.WriteValue(a, (object)b.ValueD,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueE,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt16(a, b.ShortC,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt16(a, b.ShortD,
            StringLookup.GetString(1159869827), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueF,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueG,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueH,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueI,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueJ,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueK,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueL,
            StringLookup.GetString(1159869870), 0);
        ControlObjectWriter.WriteUInt32(a, b.ValueM,
            StringLookup.GetString(1159869870), 0);

        // As in the other two methods, ReservedC is present only from R_2018, and it must be
        // non-null there.
        if (BinaryWriter.IsVersionAtLeast(DwgVersion.R_2018, a))
        {
            c = Array.ConvertAll(b.ReservedC, (uint a1) => { return (object)a1; });
            ControlObjectWriter.WriteArray(a, c, StringLookup.GetString(1159869827), 5, 0);
        }
    }
}
