/*
 * Finds the last occurrence of a marker byte sequence near the end of a stream and returns the
 * long value that follows it. FindLastMarker scans a window at the stream's tail, doubling the
 * window until it finds a match or the next start reaches 0, and returns the match nearest the
 * end. ReadStartXrefOffset positions the token store there, checks that an operator token with the
 * expected text comes first, skips string tokens, and returns the first argument node's long
 * value.
 */
using System;
using System.Collections.Generic;

internal static class StartXrefReader
{
    /// <summary>
    /// Incoming bytes are compared with this sequence one at a time, and its length is subtracted
    /// to turn the end of a match into its start offset.
    /// </summary>
    private static readonly byte[] StartXrefMarker = new byte[] { 115, 116, 97, 114, 116, 120, 114, 101, 102 };

    public static long ReadStartXrefOffset(IStreamReader reader, IBinaryStore store, bool reserved)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(StringTable.plg(-909078819));
        }

        if (store == null)
        {
            throw new ArgumentNullException(StringTable.plg(-909078832));
        }

        long offset;
        ArgumentNode node;
        long length = reader.GetLength();
        // The first window is 2048 bytes, or the whole stream when it is shorter.
        long windowSize = (long)(length < (long)2048 ? (int)length : 2048);
        offset = StartXrefReader.FindLastMarker(reader, (int)windowSize);
        store.SetPosition(offset);
        OperatorToken token;
        // The token at the offset must be an operator whose item equals the expected text.
        // Anything else throws, and the message carries the offset and the actual token.
        if (!((IDescriptorHolder)store).TryGetHolder<OperatorToken>(out token) || token.GetItem() != StringTable.plg(-909078837))
        {
            throw new InvalidOperationException(string.Format(StringTable.plg(-909079237), offset, store.GetHolder()));
        }
        node = null;
        // Tokens up to the first argument node must be string tokens. Any other token type throws
        // ItemException.
        while (store.IsValid())
        {
            node = store.GetHolder() as ArgumentNode;
            if (node != null)
            {
                break;
            }

            if (!(store.GetHolder() is StringToken))
            {
                throw new ItemException(string.Format(StringTable.plg(-909079209), store.GetHolder()));
            }
        }

        if (node == null)
        {
            throw new ItemException(string.Format(StringTable.plg(-909079141), offset));
        }

        return node.GetLong();
    }

    private static long FindLastMarker(IStreamReader reader, int windowSize)
    {
        int matched;
        List<int> positions = new List<int>();
        matched = 0;
        long length = reader.GetLength();
        int factor = 1;
        // For a stream of length 10000 and a window of 2048, successive passes start at 7952, 5904
        // and 1808. The loop ends when a pass has found a match or the next start computes to 0.
        long start = Math.Max(0, (long)(length - windowSize * factor));
        do
        {
            factor *= 2;
            reader.Seek(start);
            while (reader.CanSeek())
            {
                // matched counts how many consecutive bytes agree with the marker so far; any
                // mismatch resets it to 0.
                if (reader.ReadByte() != StartXrefReader.StartXrefMarker[matched])
                {
                    matched = 0;
                }
                else
                {
                    matched++;
                }

                if (matched != StartXrefReader.StartXrefMarker.Length)
                {
                    continue;
                }

                // The position just after the last matched byte, minus the marker length, gives
                // the offset where the marker starts.
                positions.Add((int)reader.GetPosition() - StartXrefReader.StartXrefMarker.Length);
                matched = 0;
            }
            start = Math.Max(0, (long)(length - windowSize * factor));
        }
        while (positions.Count == 0 && start > (long)0);

        if (positions.Count == 0)
        {
            // No match in any window is an error, and the message reports the initial window size.
            throw new ItemException(string.Format(StringTable.plg(-909079490), windowSize));
        }

        // Matches are recorded in increasing position, so the last one is nearest the end of the
        // stream.
        return (long)positions[positions.Count - 1];
    }
}
