/*
 * Finds the last match of startXrefBytes near the end of the stream, then reads the number after
 * it through the item reader. FindLastStartXref scans a tail window, doubling it until a match
 * appears. ReadStartXref checks the marker at the match before returning the first numeric item.
 */
using System;
using System.Collections.Generic;

internal static class PdfStartXrefReader
{
	private static readonly byte[] startXrefBytes = new byte[] { 115, 116, 97, 114, 116, 120, 114, 101, 102 };

	public static long ReadStartXref(IByteStream2 stream, IBaseCommon reader, bool strict)
	{
		if (stream == null)
        { throw new ArgumentNullException(StringTable.lha(873958125)); }

		if (reader == null)
        { throw new ArgumentNullException(StringTable.lha(873958104)); }

		var length = stream.GetPosition();
		var windowSize = ((length < 2048L) ? ((int)length) : 2048);
		var offset = FindLastStartXref(stream, windowSize);
		reader.SetPosition(offset);
		// The item at the found offset must be an EndMarker with the expected StringTable value.
		// Anything else throws InvalidOperationException naming the offset.
		if (!((IItemSource)reader).TryGetItem<EndMarker>(out var tag) || tag.GetValue() != StringTable.lha(873958087))
		{
			throw new InvalidOperationException(string.Format(StringTable.lha(873958199), new object[] { offset, reader.GetItem() }));
		}
		NumericObject number = null;
		while (reader.HasItem())
		{
			NumericObject candidate = reader.GetItem() as NumericObject;
			if (candidate != null)
			{
				number = candidate;
				break;
			}
			// PdfKeyword items do not end the search, but any other non-numeric item throws
			// ParseException.
			if (!(reader.GetItem() is PdfKeyword))
			{
				throw new ParseException(string.Format(StringTable.lha(873958235), reader.GetItem()));
			}
		}
        if (number == null)
        { 
	        throw new ParseException(string.Format(StringTable.lha(873958295), offset)); 
        }
        return number.ToLong();
	}

	private static long FindLastStartXref(IByteStream2 stream, int windowSize)
	{
		var offsets = new List<int>();
		int matched = 0;
		long length = stream.GetPosition();
		int factor = 1;
		long start = Math.Max(0L, length - windowSize * factor);
		do
		{
			// Each pass scans from start to the end, then widens the window. For length 10000 and
			// window 2048, passes start at 7952, 5904 and 1808 and stop once the next start is 0
			// or a match has been found.
			factor *= 2;
			stream.SetPosition(start);
			while (stream.CanRead())
			{
				if (stream.ReadByte() == startXrefBytes[matched])
				{
					matched++;
				}
				else
				{
					matched = 0;
				}
				if (matched == startXrefBytes.Length)
				{
					offsets.Add((int)stream.GetLength() - startXrefBytes.Length);
					matched = 0;
				}
			}
			start = Math.Max(0L, length - windowSize * factor);
		}
		while (offsets.Count == 0 && start > 0L);
        if (offsets.Count == 0)
        { 
	        throw new ParseException(string.Format(StringTable.lha(873957426), windowSize)); 
        }
        // The last offset in the list is the match nearest the end within the pass that found
        // matches.
        return offsets[offsets.Count - 1];
	}
}
