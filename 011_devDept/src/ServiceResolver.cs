/*
 * Decodes the fields of object records from a bit-level reader, with version-dependent branches
 * throughout. ReadObjectRecord prepares a record: it attaches fresh ChannelData, fills in kind,
 * length, description and title, and hands the data to the resolved object. DispatchRecordRead
 * then fills that ChannelData from the stream. The remaining helpers read single values, points,
 * strings and arrays by calling PrimitiveReader, sometimes through ReadTypedField's format-key
 * dispatch. Results come back through ref parameters, with failures reported as int codes (0
 * meaning success) or as DwgErrorCode values.
 */
using System;

internal sealed partial class ServiceResolver
{
  public static int ReadObjectRecord(ObjectRecord imp, string currType, ObjectType entType)
  {
    // A new ChannelData replaces any earlier one, so each call starts from empty entry data, and
    // Resolve receives that same instance.
    imp.Entries.Key = new ChannelData();
    object tmp = Resolve(currType, imp.Entries.Key);
    // The owner's Flags counter goes up on every call, even when Resolve fails below.
    imp.Owner.Flags += 1;
    imp.Info = default;
    // Kind and Length are set only when still zero, so values already on the record win. Length
    // takes entType only when the resulting Kind is numerically below 83.
    if (imp.Kind == 0)
    {
      imp.Kind = entType;
    }

    if (imp.Length == 0)
    {
      if ((int)imp.Kind < 83)
      {
        imp.Length = (int)entType;
      }
    }

    string copyType;
    if (string.IsNullOrEmpty(imp.Description))
    {
      // When PrefixDiffers reports no difference over the first 3 characters and the name is
      // longer than 3, the first character is dropped. For example, a 6-character name yields a
      // 5-character Description and Title.
      if (currType.Length > 3 && !TextUtilities.PrefixDiffers(currType, StringResources.GetString(922927174), 3))
      {
        imp.Description = copyType = currType.Substring(1);
        imp.Title = copyType;
      }
      else if (TextUtilities.MatchesExactly(currType, StringResources.GetString(922927164)))
      {
        imp.Description = StringResources.GetString(922930650);
        imp.Title = currType;
      }
      else
      {
        imp.Description = copyType = currType;
        imp.Title = copyType;
      }
    }
    else
    {
      // Description is already set here, so only Title is re-derived, using the same prefix rule.
      // A null Title also passes this test, because null is not equal to string.Empty.
      if (imp.Title != string.Empty)
      {
        if (currType.Length > 3 && !TextUtilities.PrefixDiffers(currType, StringResources.GetString(922927174), 3))
        {
          imp.Title = currType.Substring(1);
        }
        else
        {
          imp.Title = currType;
        }
      }
    }

    // The record fields above are filled in even when resolution fails; a null result only changes
    // the return code to 8192.
    if (tmp == null)
    {
      return 8192;
    }

    ICurveKeyAccessor tmpobj = tmp as ICurveKeyAccessor;
    if (tmpobj != null)
    {
      // The entry data is passed to the resolved object only when that object implements
      // ICurveKeyAccessor; any other type is accepted silently and still returns 0.
      tmpobj.Assign(imp.Entries.Key);
    }

    return 0;
  }

  public static int DispatchRecordRead(WriteContext _dat, WriteContext hdlstart, WriteContext endpos, ObjectRecord imp, string currType)
  {
    int loops = 0;
    FontFile src = imp.Owner;
    // Entries.Key must already be set, for example by ReadObjectRecord. Otherwise assigning Header
    // throws.
    ChannelData dst = imp.Entries.Key;
    dst.Header = src;
    dst.Identifier = imp.Checksum;
    // From Release13 on, the handle stream is read between hdlstart and endpos. Older files go
    // through ReadObjectStream, which ignores those bounds. The returned count becomes the result.
    if (IsAtLeast(FormatVersion.Release13, _dat))
    {
      loops = DwgReader.ReadHandleStream(_dat, hdlstart, endpos, dst);
    }
    else
    {
      loops = DwgReader.ReadObjectStream(dst, imp, _dat);
    }

    return loops;
  }

  public static void ReadStringArray(WriteContext _dat, ObjectRecord imp, ref string[] strings, string f, uint size, int micro)
  {
    if (size > 0)
    {
      // An existing array is reused as is, so it must hold at least size entries. Zero size leaves
      // it untouched.
      if (strings == null)
      {
        strings = new string[size];
      }

      // The width passed to qso is 18 when the context version is 26 or higher, otherwise 2.
      int rlen = (int)_dat.Version >= 26 ? 18 : 2;
      qso(size, rlen, _dat, imp, strings);
      for (uint i = 0; i < size; i++)
      {
        // Before Release2007 every entry uses ReadText whatever f says. Later files choose the
        // reader by f, and an unmatched f leaves the entry unchanged, which is null in a new
        // array.
        if (IsBefore(FormatVersion.Release2007, _dat))
        {
          strings[i] = PrimitiveReader.ReadText(_dat);
        }
        else if (f == StringResources.GetString(922894083))
        {
          strings[i] = System.Convert.ToString(PrimitiveReader.ReadRawChar(_dat));
        }
        else if (f == StringResources.GetString(923160620))
        {
          strings[i] = PrimitiveReader.ReadDoubleText(_dat);
        }
        else if (f == StringResources.GetString(922927634))
        {
          strings[i] = PrimitiveReader.ReadExtraText(_dat);
        }
      }
    }
  }

  public static void ReadCharValue(WriteContext _dat, ref char valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922894083), micro);
    // Unboxing requires the boxed object to be exactly char. If ReadTypedField leaves tmp null,
    // the cast throws.
    valptr = (char)tmp;
  }

  public static void ReadDoubleValue(WriteContext _dat, ref double valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922927592), micro);
    valptr = (double)tmp;
  }

  public static void ReadUIntDelegate(WriteContext _dat, ref uint valptr, int micro)
  {
    ReadUIntValue(_dat, ref valptr, micro);
  }

  public static void ReadUIntValue(WriteContext _dat, ref uint valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922894101), micro);
    valptr = (uint)tmp;
  }

  public static void ReadUShortValue(WriteContext _dat, ref ushort valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922894101), micro);
    // Convert is used instead of a direct unbox, so any numeric boxed type is accepted. The
    // narrowing cast then keeps only the low 16 bits.
    uint val = System.Convert.ToUInt32(tmp);
    valptr = (ushort)val;
  }

  public static void ReadUIntRaw(WriteContext _dat, ref uint valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922894101), micro);
    valptr = (uint)tmp;
  }

  public static void ReadCharCode(WriteContext _dat, ref char valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(923160805), micro);
    // The long is cut to 16 bits, so 0x10041 becomes 'A' (0x41).
    valptr = (char)System.Convert.ToInt64(tmp);
  }

  public static void ReadCharFlag(WriteContext _dat, ref char valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922928128), micro);
    valptr = (char)System.Convert.ToInt32(tmp);
  }

  public static void ReadUShortField(WriteContext _dat, ref ushort valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922894110), micro);
    valptr = (ushort)tmp;
  }

  public static void ReadUShortCount(WriteContext _dat, ref ushort valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922894110), micro);
    valptr = (ushort)tmp;
  }

  public static void ReadUShortTyped(WriteContext _dat, ref ushort valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922893993), micro);
    // Values outside the ushort range wrap: 70000 becomes 4464.
    valptr = (ushort)System.Convert.ToInt32(tmp);
  }

  public static void ReadShortValue(WriteContext _dat, ref short valptr, int micro)
  {
    object tmp = null;
    ReadTypedField(_dat, ref tmp, StringResources.GetString(922893993), micro);
    // Values outside the short range wrap: 40000 becomes -25536.
    valptr = (short)System.Convert.ToInt32(tmp);
  }

  public static void ReadStringField(WriteContext _dat, ObjectRecord imp, uint hsize, ref string valptr, int micro)
  {
    if (IsAtLeast(FormatVersion.Release13, _dat))
    {
      valptr = null;
      // valptr was just cleared, so Convert.ToInt32 on the null string passes 0.
      qsc((object)StringResources.GetString(922927653), hsize.ToString(), System.Convert.ToInt32(valptr), _dat, imp);
    }

    valptr = PrimitiveReader.ReadFixedText(_dat, hsize);
  }

  public static void ReadStringFallback(WriteContext _dat, ObjectRecord imp, uint hsize, ref string valptr, int micro)
  {
    if (IsAtLeast(FormatVersion.Release13, _dat))
    {
      valptr = null;
      qsc((object)StringResources.GetString(922927653), hsize.ToString(), System.Convert.ToInt32(valptr), _dat, imp);
    }

    valptr = PrimitiveReader.ReadFixedText(_dat, hsize);
  }

  public static int ReadBoundedDouble(ObjectRecord imp, WriteContext _dat, ref double valptr, int micro)
  {
    // The value is stored even when out of bounds; callers tell the cases apart by the 64 return.
    valptr = PrimitiveReader.ReadRawDouble(_dat);
    if (PrimitiveReader.IsOutOfBounds(valptr))
    {
      return 64;
    }

    return 0;
  }

  public static int ReadDoubleWrapper(ref double valptr, int micro, WriteContext _dat)
  {
    return ReadRangedDouble(ref valptr, micro, _dat);
  }

  public static int ReadRangedDouble(ref double valptr, int micro, WriteContext _dat)
  {
    valptr = PrimitiveReader.ReadBitDouble(_dat);
    if (PrimitiveReader.IsOutOfBounds(valptr))
    {
      return 64;
    }

    return 0;
  }

  public static void ReadCharPlain(ref char valptr, int micro, WriteContext _dat)
  {
    valptr = PrimitiveReader.ReadRawChar(_dat);
  }

  public static DwgErrorCode ReadPoint3DWrapper(ref Vector33 pt, int micro, WriteContext _dat)
  {
    return ReadPoint3DChecked(ref pt, micro, _dat);
  }

  public static DwgErrorCode ReadPoint3DChecked(ref Vector33 pt, int micro, WriteContext _dat)
  {
    // err is shared across the three reads. Checking after each coordinate stops early, so later
    // coordinates keep their previous values.
    int err = 0;
    pt.X = PrimitiveReader.ReadBitDouble(_dat, ref err);
    if (err == 1)
    {
      return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
    }

    pt.Y = PrimitiveReader.ReadBitDouble(_dat, ref err);

    if (err == 1)
    {
      return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
    }

    pt.Z = PrimitiveReader.ReadBitDouble(_dat, ref err);
    if (err == 1)
    {
      return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
    }

    if (PrimitiveReader.IsOutOfBounds(pt.X) || PrimitiveReader.IsOutOfBounds(pt.Y) || PrimitiveReader.IsOutOfBounds(pt.Z))
    {
      return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
    }

    return DwgErrorCode.DWG_NOERR;
  }

  public static DwgErrorCode ReadPoint3D(ref Vector33 pt, int micro, WriteContext _dat)
  {
    // Unlike ReadPoint3DChecked, all three coordinates are always read before any bounds check.
    pt.X = PrimitiveReader.ReadBitDouble(_dat);
    pt.Y = PrimitiveReader.ReadBitDouble(_dat);
    pt.Z = PrimitiveReader.ReadBitDouble(_dat);
    if (PrimitiveReader.IsOutOfBounds(pt.X) || PrimitiveReader.IsOutOfBounds(pt.Y) || PrimitiveReader.IsOutOfBounds(pt.Z))
    {
      return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
    }

    return DwgErrorCode.DWG_NOERR;
  }

  public static void ReadNullTerminatedLength(ref uint valptr, string f, int micro, WriteContext _dat)
  {
    // Reading continues while each char equals 1, and every non-zero char adds one to the count. A
    // zero ends the loop with the stream past it. Any other value is counted, then rewound by 8
    // bits so the next read sees it again. For the chars 1, 1, 5 the result is 3, with the reader
    // back at the 5.
    valptr = 0;
    int x = 1;
    while (x == 1)
    {
      char c = PrimitiveReader.ReadRawChar(_dat);
      x = c;
      if (x == 0)
      {
        break;
      }

      valptr += 1;
      if (x != 1)
      {
        PrimitiveReader.SeekBits(_dat, -8L);
      }
    }
  }

  public static void ReadTypedField(WriteContext _dat, ref object valptr, string f, int micro)
  {
    if (f == null)
    {
      return;
    }

    // The format key is compared against each resource string in turn, and the first match picks
    // the PrimitiveReader call. An unknown key leaves valptr unchanged.
    if (f == StringResources.GetString(922894083))
    {
      valptr = PrimitiveReader.ReadRawChar(_dat);
    }
    else if (f == StringResources.GetString(923160805))
    {
      valptr = PrimitiveReader.ReadRawLong(_dat);
    }
    else if (f == StringResources.GetString(922928128))
    {
      valptr = PrimitiveReader.ReadBit(_dat);
    }
    else if (f == StringResources.GetString(922894110))
    {
      valptr = PrimitiveReader.ReadBitShort(_dat);
    }
    else if (f == StringResources.GetString(922894101))
    {
      valptr = PrimitiveReader.ReadBitLong(_dat);
    }
    else if (f == StringResources.GetString(922893993))
    {
      valptr = PrimitiveReader.ReadModularShort(_dat);
    }
    else if (f == StringResources.GetString(922927592))
    {
      valptr = PrimitiveReader.ReadDoubleValue(_dat);
    }
    else if (f == StringResources.GetString(922893828))
    {
      valptr = PrimitiveReader.ReadWideValue(_dat);
    }
    else if (f == StringResources.GetString(922893643))
    {
      valptr = PrimitiveReader.ReadTextField(_dat);
    }
    else if (f == StringResources.GetString(922927145))
    {
      valptr = PrimitiveReader.ReadHandle(_dat);
    }
    else if (f == StringResources.GetString(922927644))
    {
      valptr = PrimitiveReader.ReadHandleStatus(_dat);
    }
  }

  public static void ReadBitShortObject(WriteContext _dat, ref object valptr, string f, int micro)
  {
    // f and micro are ignored; the bit-short key is always used.
    ReadTypedField(_dat, ref valptr, StringResources.GetString(922894110), 0);
  }

  public static void ReadRecordArray(ChannelData dst, int __PRETTY_FUNCTION__, WriteContext _dat, ObjectRecord imp, FontFile src)
  {
    // A count of zero or below reads nothing and keeps the existing array.
    if (dst.AlternateCount > 0)
    {
      // qso receives the array before it is replaced on the next line. Each new element is then
      // filled by reference, with its index passed along.
      qso(dst.AlternateCount, qsq(1), _dat, imp, dst.Alternates);
      dst.Alternates = new Frame2[dst.AlternateCount];
      for (int i = 0; i < dst.AlternateCount; i++)
      {
        qsr(_dat, __PRETTY_FUNCTION__, src, imp, ref dst.Alternates[i], i, 0);
      }
    }
  }

  public static void ReadRecordOptional(ChannelData dst, int __PRETTY_FUNCTION__, WriteContext _dat, ObjectRecord imp, FontFile src)
  {
    // From Release2004 the handle is read only when XDictionaryMissing is zero. Release13 up to
    // Release2004 always reads it, and older files never do.
    if (IsAtLeast(FormatVersion.Release2004, _dat))
    {
      if (dst.XDictionaryMissing == 0)
      {
        qsm(_dat, __PRETTY_FUNCTION__, src, imp, ref dst.XDictionaryHandle, 0);
        return;
      }
    }
    else if (IsAtLeast(FormatVersion.Release13, _dat))
    {
      qsm(_dat, __PRETTY_FUNCTION__, src, imp, ref dst.XDictionaryHandle, 0);
    }
  }

  public static DwgErrorCode ReadPoint2D(ref Vector2d pt2d, WriteContext _dat)
  {
    pt2d.X = PrimitiveReader.ReadBitDouble(_dat);
    pt2d.Y = PrimitiveReader.ReadBitDouble(_dat);
    if (PrimitiveReader.IsOutOfBounds(pt2d.X) || PrimitiveReader.IsOutOfBounds(pt2d.Y))
    {
      return DwgErrorCode.DWG_ERR_VALUEOUTOFBOUNDS;
    }

    return DwgErrorCode.DWG_NOERR;
  }

  public static void ReadTextValue(ref string text, int micro, WriteContext _dat)
  {
    text = PrimitiveReader.ReadText(_dat);
  }

  public static void SkipSections(int loops, ParseState[] curves, int micro)
  {
  }

  public static void SkipMarker(WriteContext _dat, string f, int micro)
  {
    PrimitiveReader.ReadSentinel(_dat);
  }

  public static void ReadCharUnit(WriteContext _dat, ref char valptr, int micro)
  {
    valptr = PrimitiveReader.ReadRawByte(_dat);
  }

  public static void ReadStringRecord(WriteContext _dat, ref string valptr, int micro, WriteContext dat, ObjectRecord imp)
  {
    qrv(_dat, ref valptr, imp, dat, 0);
  }

  public static void ReadVersion13Data(WriteContext _dat, ObjectRecord imp)
  {
    if (IsAtLeast(FormatVersion.Release13, _dat))
    {
      qsf(_dat, imp);
    }
  }

  public static void TraceIntPair(int _v, int _dxf)
  {
    TraceIntPairNamed(_v, _dxf, StringResources.GetString(922894101));
  }

  public static void TraceIntPairNamed(int _v, int _dxf, string _codetypestr)
  {
  }

  public static void ReadUShortDirect(ref ushort valptr, int micro, WriteContext _dat)
  {
    valptr = PrimitiveReader.ReadBitShort(_dat);
  }

  public static void ReadShortDirect(ref short valptr, int micro, WriteContext _dat)
  {
    valptr = (short)PrimitiveReader.ReadBitShort(_dat);
  }

  public static void ReadIntValue(ref int valptr, int micro, WriteContext _dat)
  {
    int val = (int)PrimitiveReader.ReadBitLong(_dat);
    valptr = val;
  }

  public static void ReadIntCast(ref int valptr, int micro, WriteContext _dat)
  {
    valptr = (int)PrimitiveReader.ReadBitLong(_dat);
  }

  public static void ReadUIntBits(ref uint valptr, int micro, WriteContext _dat)
  {
    uint val = PrimitiveReader.ReadBitLong(_dat);
    valptr = val;
  }

  public static void ResolveObjectReference(WriteContext _dat, ChunkTable imp, ref TreeNode4 handleOffset, uint i)
  {
    handleOffset = DwgReader.ReadRecords(_dat, imp, i);
  }

  public static void ReadRecordElement(int micro, ObjectRecord imp, WriteContext _dat, FontFile src, ref Frame2 val, int fmtDoubleField, int fmtIntField)
  {
    qsr(_dat, micro, src, imp, ref val, fmtDoubleField, 0);
  }

  public static void AlignBitReader(WriteContext _dat)
  {
    byte tmp = _dat.Buffer[_dat.BytePosition + _dat.BaseOffset];
    char bits;
    if (_dat.BitPosition < 7)
    {
      // Shift binds tighter than &, so the mask is 0xc0 shifted right by BitPosition. For
      // BitPosition 2 the mask is 0x30, and shifting by 4 yields those two bits.
      bits = (char)((tmp & 0xc0 >> _dat.BitPosition) >> 6 - _dat.BitPosition);
    }
    else
    {
      // At bit 7 the pair spans two bytes, the last bit of this byte and the top bit of the next.
      // The second byte is read only if one remains before Size.
      bits = (char)((tmp & 1) << 1);
      if (_dat.BytePosition < _dat.Size - 1L)
      {
        byte tmp1 = _dat.Buffer[_dat.BytePosition + 1 + _dat.BaseOffset];
        bits = (char)(bits | (ushort)((tmp1 & 128) >> 7));
      }
    }
  }

  public static int ReadBitDouble(ref double val, double omask, WriteContext _dat, int micro)
  {
    // The double uses omask through ReadBitDoubleDefault. Out-of-bounds values are still stored,
    // and 64 is returned.
    AlignBitReader(_dat);
    val = PrimitiveReader.ReadBitDoubleDefault(_dat, omask);
    if (PrimitiveReader.IsOutOfBounds(val))
    {
      return 64;
    }

    return 0;
  }

  public static void ReadPoint2DBits(ref Vector2d val, double offset1, double offset2, WriteContext _dat, int micro)
  {
    // Each coordinate gets its own omask, offset1 for X and offset2 for Y, and Y receives micro
    // plus 10.
    ReadBitDouble(ref val.X, offset1, _dat, micro);
    ReadBitDouble(ref val.Y, offset2, _dat, micro + 10);
  }

  public static void ReadPoint3DBits(WriteContext _dat, ref Vector33 val, int micro)
  {
    PrimitiveReader.ReadPoint3(_dat, ref val.X, ref val.Y, ref val.Z);
  }

  public static void ReadVector3(WriteContext _dat, int micro, ref ScaledSample cpath)
  {
    cpath = PrimitiveReader.ReadScaledSample(_dat);
  }
}
