/*
 * Guards and fills arrays that are read from a WriteContext. Each CheckArrayBounds and CheckCount
 * overload compares an element count, and the count times an element size, against the limit from
 * qsp; when the count is too large it is zeroed, and CheckArrayBounds also drops the array and
 * returns 64. The readers follow one order: run the guard, allocate the array, create every
 * element, then read each element from the stream. WriteWithVersion and WriteWithVersion2 raise
 * the context's format version for one qsh call and put it back afterwards.
 */
#pragma warning disable 1591
using System;
using System.Linq;
using System.Collections;

internal sealed partial class ServiceResolver
{
    /// <summary>
    /// Returns 0 when the count fits and 64 when it does not; on failure the count is set to 0 and
    /// the array reference to null. Example: with b = 10, c = 8 and a limit of 50, the product 80
    /// exceeds 50, so the method returns 64 with b = 0. The other overloads differ only in the
    /// array type, and in the last one the count is a ushort.
    /// </summary>
    public static int CheckArrayBounds(ref VpElement[] a, ref uint b, int c, WriteContext d, ObjectRecord e)
    {

        // A negative limit rejects every count, including zero.
        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        // b is a uint and c an int, so C# does this multiplication in long arithmetic.
        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    public static int CheckArrayBounds(ref AqxElement[] a, ref uint b, int c, WriteContext d, ObjectRecord e)
    {

        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    public static int CheckArrayBounds(ref SectionTable[] a, ref uint b, int c, WriteContext d, ObjectRecord e)
    {

        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    public static int CheckArrayBounds(ref BqzElement[] a, ref uint b, int c, WriteContext d, ObjectRecord e)
    {

        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    public static int CheckArrayBounds(ref uint[] a, ref uint b, int c, WriteContext d, ObjectRecord e)
    {

        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    public static int CheckArrayBounds(ref RecordInfo[] a, ref uint b, int c, WriteContext d, ObjectRecord e)
    {
        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    public static int CheckArrayBounds(ref FeatureRecord[] a, ref ushort b, int c, WriteContext d, ObjectRecord e)
    {

        if (qsp(d, e) < 0)
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        if (b * c > qsp(d, e))
        {
            b = 0;
            if (a != null)
                a = null;
            return 64;
        }

        return 0;
    }
    /// <summary>
    /// Assigns the Frame2 returned by DwgReader.omb; only a, d and c are passed on.
    /// </summary>
    public static void ResolveHandle(WriteContext a, int b, FontFile c, ObjectRecord d, ref Frame2 e, string f, int g)
    {
        e = DwgReader.omb(a, d, c);
    }

    #region BIT

    public static void ReadNamedShort(WriteContext dat, ref ushort value, string UNUSED_Varname, string UNUSED_Dxfcode, int UNUSED_Version)
    {
        // A value is read only when the name equals this resource string; for any other name it is
        // left unchanged.
        if (UNUSED_Varname == StringResources.GetString(922894110))
        {

            value = PrimitiveReader.rma(dat);
            return;
        }
    }
    #endregion

    /// <summary>
    /// The version field is shared state on dat, so it must be restored once qsh returns. Example:
    /// a Release13 context is written as Release2004 and then set back to Release13. A version
    /// already at or above Release2004 is kept unchanged.
    /// </summary>
    public static void WriteWithVersion(WriteContext dat, WriteContext dat_new, TextStyle2 header, int encoding)
    {
        FormatVersion sav_version = dat.vwm;

        if (dat.vwm < FormatVersion.Release2004)
            dat.vwm = FormatVersion.Release2004;

        qsh(dat, dat_new, header, encoding);

        dat.vwm = sav_version;
    }

    /// <summary>
    /// Same steps as WriteWithVersion.
    /// </summary>
    public static void WriteWithVersion2(WriteContext dat, WriteContext dat_new, TextStyle2 header, int encoding)
    {
        FormatVersion sav_version = dat.vwm;

        if (dat.vwm < FormatVersion.Release2004)
            dat.vwm = FormatVersion.Release2004;

        qsh(dat, dat_new, header, encoding);

        dat.vwm = sav_version;
    }

    /// <summary>
    /// Returns (char)0 when the hex key has no entry, so a zero character means the lookup failed.
    /// </summary>
    public static char LookupChar(string inHex)
    {
        if (CodeTables.CharLookup.ContainsKey(inHex))
            return CodeTables.CharLookup[inHex];
        else
            return (char)0;
    }
    /// <summary>
    /// Returns 64 when the count fails the limit check or is zero, and 0 after reading every
    /// element with qrs. The per-element size used in the check is 32.
    /// </summary>
    public static int ReadItemArray(WriteContext dat, ObjectRecord preR2007FileSize, ref Point2D3[] section, uint section_count, int lastversion)
    {
        qsu(dat, ref section, 32, section_count, preR2007FileSize);

        if (section_count > qsp(dat, preR2007FileSize) || section_count * qsq(32) > qsp(dat, preR2007FileSize))
            return 64;

        if (section_count > 0)
        {
            // Each slot gets a fresh Point2D3 before qrs fills it through its ref argument.
            section = new Point2D3[section_count];

            for (int i = 0; i < section_count; i++)
            {
                section[i] = new Point2D3();
            }

            for (uint i = 0; i < section_count; ++i)
            {
                qrs(ref section[i], dat, lastversion);
            }
        }
        else
            return 64;

        return 0;
    }
    /// <summary>
    /// Same guard as ReadItemArray, but with an element size of 36. Only the first element is read
    /// in full; every later one is read relative to the element before it.
    /// </summary>
    public static int ReadLinkedItems(WriteContext dat, ObjectRecord preR2007FileSize, ref Point2D3[] sections, uint numberOfsections, int lastversion)
    {
        qsu(dat, ref sections, 36, numberOfsections, preR2007FileSize);

        if (numberOfsections > qsp(dat, preR2007FileSize) || numberOfsections * qsq(36) > qsp(dat, preR2007FileSize))
            return 64;

        if (numberOfsections > 0)
        {
            sections = new Point2D3[numberOfsections];

            for (int i = 0; i < numberOfsections; i++)
            {
                sections[i] = new Point2D3();
            }

            qrs(ref sections[0], dat, lastversion);

            for (uint index = 1; index < numberOfsections; ++index)
            {
                // The two onq results are not used when the doubles are decoded; the calls just
                // step through the stream before each value.
                char fileAddr = DwgReader.onq(dat);
                // The previous element's X is passed as the default, so element 2 is read against
                // element 1, and so on. The second coordinate uses lastversion + 10, matching the
                // offset CopyTriple gives its second component.
                ReadBitDouble(ref sections[index].X, sections[index - 1].X, dat, lastversion);
                DwgReader.onq(dat);
                ReadBitDouble(ref sections[index].dje_zUAQ3FUNS_ejd, sections[index - 1].dje_zUAQ3FUNS_ejd, dat, lastversion + 10);
            }
        }
        else
        {
            return 64;
        }

        return 0;
    }

    public static void ReadValues(WriteContext dat, ref double[] value, string UNUSED_Varname, uint value_count, ObjectRecord preR2007FileSize, int lastversion)
    {
        qsa(dat, ref value, UNUSED_Varname, (int)value_count, preR2007FileSize, lastversion);
    }

    public static void ReadValues(WriteContext dat, ref uint[] value, string UNUSED_Varname, uint value_count, ObjectRecord preR2007FileSize, int lastversion)
    {
        ReadUIntArray(dat, ref value, UNUSED_Varname, (int)value_count, preR2007FileSize, lastversion);
    }

    /// <summary>
    /// Allocates the array only when it is null; a caller-supplied array is reused without a length
    /// check. Nothing happens when value_count is 0 or negative.
    /// </summary>
    public static void ReadUIntArray(WriteContext dat, ref uint[] value, string UNUSED_Varname, int value_count, ObjectRecord preR2007FileSize, int lastversion)
    {
        if (value_count > 0)
        {
            if (value == null)
                Array.Resize(ref value, value_count);

            qsc(value, qsb(UNUSED_Varname).ToString(), value_count, dat, preR2007FileSize);

            for (int i = 0; i < value_count; ++i)
            {
                // Elements are overwritten only for one resource-named field; for other names qsc
                // is the only call that handles the array.
                if (UNUSED_Varname == StringResources.GetString(922894101))
                {
                    value[i] = PrimitiveReader.rmb(dat);
                }
            }
        }
    }

    /// <summary>
    /// Returns DWG_ERR_VALUEOUTOFBOUNDS as soon as any element read reports it. Elements after that
    /// one keep their fresh default values.
    /// </summary>
    public static DwgErrorCode ReadHandleArray(WriteContext dat, ref Vector33[] value, ref uint value_count, ObjectRecord preR2007FileSize, int lastversion)
    {
        CheckCount(dat, ref value, 35, ref value_count, preR2007FileSize);

        if (value_count > 0)
        {
            value = new Vector33[value_count];

            for (uint i = 0; i < value_count; ++i)
            {
                value[i] = new Vector33();

                if (ReadPoint3DWrapper(ref value[i], lastversion, dat) == DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS)
                    return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
            }
        }
        return DwgErrorCode.DWG_NOERR;
    }

    /// <summary>
    /// Same guard and allocation as the uint overload, but the result of each read is discarded.
    /// </summary>
    public static void ReadHandleArray(WriteContext dat, ref Vector33[] value, ref ushort value_count, ObjectRecord preR2007FileSize, int lastversion)
    {
        CheckCount(dat, ref value, 35, ref value_count, preR2007FileSize);

        if (value_count > 0)
        {
            value = new Vector33[value_count];

            for (int i = 0; i < value_count; i++)
            {
                value[i] = new Vector33();

            }

            for (uint index = 0; index < value_count; ++index)
            {
                ReadPoint3DWrapper(ref value[index], lastversion, dat);
            }
        }
    }
    /// <summary>
    /// Only the count is changed: a count over the limit, or one whose size from qsq pushes it over
    /// the limit, becomes 0. That makes the caller's loop run zero times. The array itself is not
    /// touched.
    /// </summary>
    public static void CheckCount(WriteContext UNUSED_AuxData, ref Vector33[] value_ptr, int UNUSED_Elem_bitsize, ref uint value_count, ObjectRecord UNUSED_PreR2007FileSize)
    {
        // Prevent a huge loop.
        if (value_count > qsp(UNUSED_AuxData, UNUSED_PreR2007FileSize) || value_count * qsq(UNUSED_Elem_bitsize) > qsp(UNUSED_AuxData, UNUSED_PreR2007FileSize))
        {
            value_count = 0;
        }
    }

    public static void CheckCount(WriteContext UNUSED_AuxData, ref Vector33[] value_ptr, int UNUSED_Elem_bitsize, ref ushort value_count, ObjectRecord UNUSED_PreR2007FileSize)
    {
        // Prevent a huge loop.
        if (value_count > qsp(UNUSED_AuxData, UNUSED_PreR2007FileSize) || value_count * qsq(UNUSED_Elem_bitsize) > qsp(UNUSED_AuxData, UNUSED_PreR2007FileSize))
        {
            value_count = 0;
        }
    }
    public static void Reset() { DoNothing(); }

    public static void DoNothing()
    {
    }

    /// <summary>
    /// Returns 64 when field vwf is below vwg. Otherwise it returns 0, and the reads below are
    /// attempted only when LastMinorCode is at or above DefaultValues.wji.
    /// </summary>
    public static int ReadCommonData(WriteContext inptr, uint preR2007FileSize)
    {
        if (inptr.vwf < inptr.vwg)
        {
            return 64;
        }

        if (DwgReader.LastMinorCode >= DefaultValues.wji)
        {
            WriteContext save_inptr = inptr;
            ushort size;
            char address;
            // LastMinorCode is saved here so it can be put back after the temporary zero set
            // before rmd.
            int size_pos = DwgReader.LastMinorCode;
            address = '\0';
            TaggedValue pos = new TaggedValue();
            size = (ushort)(24);
            // Limits the 24-unit read so it does not pass preR2007FileSize; for example, a file
            // size of 100 with vwg at 90 gives a size of 10. A file size of 0 turns the limit off.
            if (preR2007FileSize != 0 && (long)inptr.vwg + 24 > (long)preR2007FileSize)
            {
                size = (ushort)Math.Max(0L, (long)preR2007FileSize - (long)inptr.vwg);
            }
            PrimitiveReader.rmt(inptr, (uint)size);
            if (qro(FormatVersion.Release13, inptr))
            {
                inptr = save_inptr;
                // Keeps only the low two bits; the value 3 skips the extra reads further down.
                address = (char)(PrimitiveReader.rlw(inptr) & 3);
            }
            inptr = save_inptr;
            size = PrimitiveReader.rlr(inptr);
            if (qro(FormatVersion.Release13, inptr))
            {
                inptr = save_inptr;
                size = PrimitiveReader.rma(inptr);
            }
            // For Release2007 the rmq result replaces the size read before it.
            if (qro(FormatVersion.Release2007, inptr))
            {
                inptr = save_inptr;
                size = (ushort)PrimitiveReader.rmq(inptr);
            }
            else
            {
                inptr = save_inptr;
            }
            PrimitiveReader.rlo(inptr);
            inptr = save_inptr;
            if (qro(FormatVersion.Release13, inptr) && address != 3)
            {
                PrimitiveReader.rmb(inptr);
                inptr = save_inptr;
                PrimitiveReader.rlv(inptr);
                inptr = save_inptr;
            }
            // The index is bounds-checked against vwe before the low four bits of that byte are
            // tested, so a position outside the buffer skips the read.
            int flagIndex = (int)(inptr.vwg + inptr.vwh);
            if (flagIndex >= 0 && flagIndex < inptr.vwe.Length && (inptr.vwe[flagIndex] & 0x0f) <= 4)
            {
                DwgReader.LastMinorCode = 0;
                PrimitiveReader.rmd(inptr, pos);
                DwgReader.LastMinorCode = size_pos;
            }
            inptr = save_inptr;
        }

        return 0;
    }

    /// <summary>
    /// Returns without allocating when page_count exceeds the limit, which leaves section_pages as
    /// it was; a zero count also leaves it unchanged.
    /// </summary>
    public static void ReadSubItems(WriteContext dat, FontFile section_id, ObjectRecord preR2007EncryptionFlag, ref Frame2[] section_pages, uint page_count, int encoding, int lastversion)
    {
        if (page_count > qsp(dat, preR2007EncryptionFlag))
            return;

        if (page_count > 0)
        {
            uint size = page_count;
            section_pages = new Frame2[size];

            for (int i = 0; i < size; i++)
            {
                section_pages[i] = new Frame2();

            }
            for (int j = 0; j < size; ++j)
            {
                qsl(dat, encoding, section_id, preR2007EncryptionFlag, ref section_pages[j]);
            }
        }
    }

    public static void ReadIndexed(uint size_decomp, int encoding, WriteContext dat, ObjectRecord preR2007FileSize, Frame2[] decomp)
    {
        qso(size_decomp, encoding, dat, preR2007FileSize, decomp);
    }

    /// <summary>
    /// Reads the three components of dst, each with the matching component of src as its default.
    /// The version argument grows by 0, 10 and 20 for the three components.
    /// </summary>
    public static void CopyTriple(ref Vector33 dst, Vector33 src, WriteContext dat, int lastversion)
    {

        ReadBitDouble(ref dst.X, src.X, dat, lastversion);
        ReadBitDouble(ref dst.dje_zUAQ3FUNS_ejd, src.dje_zUAQ3FUNS_ejd, dat, lastversion + 10);
        ReadBitDouble(ref dst.Z, src.Z, dat, lastversion + 20);
    }

}

#pragma warning restore 1591
