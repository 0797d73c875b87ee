/*
 * An IEncryptor that never becomes ready: isReady keeps its default of false, and Decode always
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;

internal sealed class UnsupportedByteConverter : IEncryptor
{
  readonly bool isReady;

  public UnsupportedByteConverter() { }

  public bool IsReady()
  {
    return isReady;
  }

  public byte[] Decode(IReadOnlyList<byte> rawData, PdfDictionary dictionary, int handle)
  { throw new NotSupportedException(StringTable.plg(-908916120)); }
}
