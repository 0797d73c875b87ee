/*
 * Builds a Descriptor from a PDF dictionary in two stages. First, each Read helper pulls one entry
 * and falls back to a default when the entry is missing or has the wrong type. Then the values are
 * fed into a Descriptor.aiw builder, whose lix call produces the result. The only failures are a
 * null dictionary and a font-file entry that is present but is not a reference.
 */
using System;

internal static class DocumentInfoBuilder
{
  public static Descriptor Build(PdfDictionary obj, IPersistentStore store)
  {
    if (obj == null)
      throw new ArgumentNullException(StringTable.plg(-909054160));

    // All entries are read before the builder is created, because its constructor needs the name
    // and the flags.
    PdfName name = ReadName(obj, store);
    string family = ReadFamily(obj);
    buk stretch = ReadStretch(obj);
    FlagBits flags = ReadFlags(obj);
    PdfRectangle box = ReadBox(obj, store);
    string charSet = ReadCharSet(obj);
    wy fontFile = ReadFontFile(obj);

    var tmp = new Descriptor.aiw(name, flags);
    tmp.lhn(family);
    tmp.lhp(stretch);
    tmp.lhr(ReadNumber(obj, PdfName.rzv));
    tmp.lhv(box);
    tmp.lhx(ReadNumber(obj, PdfName.sbo));
    tmp.lhz(ReadNumber(obj, PdfName.rsh));
    tmp.lic(ReadNumber(obj, PdfName.rwh));
    tmp.lie(ReadNumber(obj, PdfName.scf));
    // These two numbers are stored as absolute values, so a negative entry such as -250 is stored
    // as 250.
    tmp.lig(Math.Abs(ReadNumber(obj, PdfName.rtx)));
    tmp.lii(Math.Abs(ReadNumber(obj, PdfName.slt)));
    tmp.lik(ReadNumber(obj, PdfName.sis));
    tmp.lim(ReadNumber(obj, PdfName.sir));
    tmp.lio(ReadNumber(obj, PdfName.rsp));
    tmp.liq(ReadNumber(obj, PdfName.sdi));
    tmp.lis(ReadNumber(obj, PdfName.sdo));
    tmp.amil = fontFile;
    tmp.amim = charSet;
    return tmp.lix();
  }

  /// <summary>
  /// A missing key or a non-numeric value gives zero, so absent numeric entries cannot be told
  /// apart from entries that really hold 0.
  /// </summary>
  private static decimal ReadNumber(PdfDictionary values, PdfName key)
  {
    Expression2 value;
    if (values.TryGetValue3(key, out value))
    {
      ArgumentNode number = value as ArgumentNode;
      if (number != null)
        return number.GetItem();
    }
    return decimal.Zero;
  }

  private static PdfName ReadName(PdfDictionary values, IPersistentStore store)
  {
    PdfName value;
    // If ByteWriter.fmt cannot produce a PdfName through the store, an empty name is used.
    if (!ByteWriter.fmt<PdfName>(values, PdfName.rzt, store, out value))
      value = PdfName.Create(string.Empty);
    return value;
  }

  private static string ReadFamily(PdfDictionary values)
  {
    Expression2 value;
    if (values.TryGetValue3(PdfName.rzo, out value))
    {
      ITextArgument text = value as ITextArgument;
      if (text != null)
        return text.GetItem();
    }
    // A missing or non-text family gives an empty string. The character set below gives null in
    // the same case.
    return string.Empty;
  }

  private static buk ReadStretch(PdfDictionary values)
  {
    Expression2 value;
    if (values.TryGetValue3(PdfName.rzu, out value))
    {
      PdfName name = value as PdfName;
      if (name != null)
        return ze.jeq(name);
    }
    return buk.Normal;
  }

  private static FlagBits ReadFlags(PdfDictionary values)
  {
    // -1 is the fallback for a missing entry and is mapped to 0, so no flag bits are set; a stored
    // value of -1 also ends up as 0.
    int value = ParameterReader.mrr(values, PdfName.rzi, -1);
    if (value == -1)
      value = 0;
    return (FlagBits)value;
  }

  private static PdfRectangle ReadBox(PdfDictionary values, IPersistentStore store)
  {
    Expression2 value;
    if (values.TryGetValue3(PdfName.rzm, out value))
    {
      ExpressionList list = value as ExpressionList;
      if (list != null)
      {
        // Only a four-element array is turned into a rectangle. Any other length, like a missing
        // entry, gives the all-zero rectangle.
        if (list.GetItem().Count != 4)
          return new PdfRectangle((short)0, (short)0, (short)0, (short)0);
        return ListExtensions.tuo(list, store);
      }
    }
    return new PdfRectangle((short)0, (short)0, (short)0, (short)0);
  }

  private static string ReadCharSet(PdfDictionary values)
  {
    Expression2 value;
    if (values.TryGetValue3(PdfName.ruh, out value))
    {
      PdfName name = value as PdfName;
      if (name != null)
        return name.GetItem();
    }
    return null;
  }

  [DebugHidden]
  private static wy ReadFontFile(PdfDictionary values)
  {
    Expression2 value;
    if (values.TryGetValue3(PdfName.rzp, out value))
    {
      PdfReference type1 = value as PdfReference;
      if (type1 == null)
        throw new NotSupportedException(StringTable.plg(-909054165));
      return new wy(type1, wy.wz.Type1);
    }
    if (values.TryGetValue3(PdfName.rzq, out value))
    {
      PdfReference trueType = value as PdfReference;
      if (trueType == null)
        throw new NotSupportedException(StringTable.plg(-909054107));
      return new wy(trueType, wy.wz.TrueType);
    }
    if (values.TryGetValue3(PdfName.rzr, out value))
    {
      PdfReference subtype = value as PdfReference;
      if (subtype == null)
        throw new NotSupportedException(StringTable.plg(-909054048));
      return new wy(subtype, wy.wz.FromSubtype);
    }
    return null;
  }
}
