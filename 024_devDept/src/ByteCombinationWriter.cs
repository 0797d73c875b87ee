/// <summary>
/// Expands range records into single code-to-name entries on a PrefixCodeDecoderBuilder. For each
/// of the value's count of ranges, Visit reads a start byte string, an end byte string and a
/// destination from the item source. It then walks codes from start to end with Increment and
/// Compare, adding one entry per code. The destination is either a list whose entries are used one
/// per code, or a single byte string that is itself incremented alongside the code.
/// </summary>
internal sealed class ByteCombinationWriter : IRenderPass<NumericObject>
{
    public ByteCombinationWriter()
    {
    }

    public void Visit(NumericObject value, IItemSource source, PrefixCodeDecoderBuilder builder)
    {
        // value.ToInt() gives the number of ranges; a count of zero or less adds nothing.
        for (int rangeIndex = 0; rangeIndex < value.ToInt(); rangeIndex++)
        {
            if (!source.TryGetItem<ByteStringValue>(out ByteStringValue start))
            {
                throw new DataFormatException(string.Format(StringTable.lha(873967886), source.GetItem()));
            }

            if (!source.TryGetItem<ByteStringValue>(out ByteStringValue end))
            {
                throw new DataFormatException(string.Format(StringTable.lha(873967965), source.GetItem()));
            }

            // The third item, the destination, must be present before GetItem reads it.
            if (!source.HasItem())
            {
                throw new DataFormatException(StringTable.lha(873968017));
            }

            System.Collections.Generic.List<byte> destination = null;
            ReadOnlyCommandList destinations = null;
            Expression2 item = source.GetItem();
            if (item is ReadOnlyCommandList array)
            {
                destinations = array;
            }
            else if (item is ByteStringValue bound)
            {
                destination = System.Linq.Enumerable.ToList(bound.GetBytes());
            }
            else if (item is NumericObject)
            {
                throw new System.NotImplementedException(StringTable.lha(873968082));
            }
            else
            {
                throw new System.InvalidOperationException();
            }

            bool done = false;
            var current = new System.Collections.Generic.List<byte>(start.GetBytes());
            System.Collections.Generic.IReadOnlyList<byte> last = end.GetBytes();

            // A range with an empty start code, or with an empty single byte-string destination,
            // is skipped, although its three items have already been read.
            if (current.Count == 0 || (destinations == null && destination.Count == 0))
            {
                continue;
            }

            if (destinations != null)
            {
                int index = 0;
                var entries = destinations.GetValue();
                while (!done && index < entries.Count)
                {
                    // done is set before the add, so the end code itself is still registered and
                    // the range is inclusive. With a list destination, the walk also stops when
                    // the list runs out, whichever comes first.
                    if (Compare(current, last) >= 0)
                    {
                        done = true;
                    }

                    Expression2 entry = entries[index];
                    // Entries that are neither InternedString nor ByteStringValue add nothing, but
                    // they still advance both the code and the list index.
                    if (entry is InternedString name)
                    {
                        builder.AddName(current, name.GetValue());
                    }
                    else if (entry is ByteStringValue entryBound)
                    {
                        builder.AddName(current, entryBound.GetBytes());
                    }

                    Increment(current, current.Count - 1);
                    index++;
                }

                continue;
            }

            // Example: start <20>, end <22> and destination <0041> add 20→0041, 21→0042 and
            // 22→0043, then stop because comparing 22 with 22 gives 0.
            while (!done)
            {
                if (Compare(current, last) >= 0)
                {
                    done = true;
                }

                builder.AddName(current, destination);
                Increment(current, current.Count - 1);
                Increment(destination, destination.Count - 1);
            }
        }
    }

    /// <summary>
    /// Adds one to a big-endian byte string in place, carrying leftward: 01 FF becomes 02 00.
    /// Position 0 never carries, so FF there wraps to 00 and the length never changes.
    /// </summary>
    private static void Increment(System.Collections.Generic.IList<byte> bytes, int position)
    {
        if (position > 0 && (bytes[position] & 255) == 255)
        {
            bytes[position] = 0;
            Increment(bytes, position - 1);
            return;
        }

        bytes[position] = (byte)(bytes[position] + 1);
    }

    private static int Compare(System.Collections.Generic.IReadOnlyList<byte> left, System.Collections.Generic.IReadOnlyList<byte> right)
    {
        // Only the shared prefix is compared, as unsigned bytes; strings of different lengths that
        // match on that prefix compare as equal.
        int length = System.Math.Min(left.Count, right.Count);
        for (int i = 0; i < length; i++)
        {
            if (left[i] != right[i])
            {
                if ((left[i] & 255) < (right[i] & 255))
                {
                    return -1;
                }

                return 1;
            }
        }

        return 0;
    }
}
