/*
 * Expands byte-code ranges into per-code string entries on a ResultBuilder. For each of
 * operand.GetCount() ranges, Handle reads a start and an end byte string from the source. It then
 * reads a target, which is either a command list with one entry per code or a single byte string
 * that is incremented alongside the code. Increment and Compare treat byte lists as big-endian
 * counters, so the walk visits every code from start to end in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ByteRangeVisitor : IMessageHandler<NumericObject>
{
    public ByteRangeVisitor()
    {
    }

    public void Handle(NumericObject operand, IResultSource source, ResultBuilder builder)
    {
        for (int index = 0; index < operand.GetCount(); index++)
        {
            TextItem start;
            // Both bounds are read before the target. A missing bound stops the whole operand with
            // an exception naming the current source item.
            if (!source.TryGetValue<TextItem>(out start))
                throw new DateRangeException(string.Format(ResourceStrings.GetString(984646971), source.GetCurrent()));

            TextItem end;
            if (!source.TryGetValue<TextItem>(out end))
                throw new DateRangeException(string.Format(ResourceStrings.GetString(984647108), source.GetCurrent()));

            if (!source.IsSuccess())
                throw new DateRangeException(ResourceStrings.GetString(984647056));

            List<byte> destination = null;
            ReadOnlyCommandList commands = null;
            Expression2 current = source.GetCurrent();
            if (current is ReadOnlyCommandList commandList)
                commands = commandList;
            else if (current is TextItem text)
                destination = text.GetBytes().ToList();
            else if (current is NumericObject)
                throw new NotImplementedException(ResourceStrings.GetString(984647255));
            else
                throw new InvalidOperationException();

            bool done = false;
            var code = new List<byte>(start.GetBytes());
            IReadOnlyList<byte> last = end.GetBytes();

            if (commands != null)
            {
                int offset = 0;
                while (!done)
                {
                    // The check comes before the entry is written, so the code equal to last is
                    // still emitted and the range is inclusive.
                    if (Compare(code, last) >= 0)
                        done = true;

                    // The entry at offset pairs with the offset-th code after start. Items that
                    // are neither a name nor a byte string are skipped but still use up a code.
                    Expression2 item = commands.GetValue()[offset];
                    if (item is ComponentTypes name)
                        builder.SetStringFromBytes(code, name.GetValue());
                    else if (item is TextItem itemText)
                        builder.SetStringFromBytes(code, itemText.GetBytes());

                    Increment(code, code.Count - 1);
                    offset++;
                }
            }
            else
            {
                // The code and the target advance together. Start 00, end 02 and target 0041 yield
                // 00→0041, 01→0042 and 02→0043.
                while (!done)
                {
                    if (Compare(code, last) >= 0)
                        done = true;

                    builder.SetStringFromBytes(code, destination);
                    Increment(code, code.Count - 1);
                    Increment(destination, destination.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Adds one at index, carrying into the byte before it: [0x00, 0xFF] becomes [0x01, 0x00].
    /// </summary>
    private static void Increment(IList<byte> bytes, int index)
    {
        if (index > 0 && bytes[index] == 255)
        {
            bytes[index] = 0;
            Increment(bytes, index - 1);
            return;
        }
        bytes[index] = (byte)(bytes[index] + 1);
    }

    /// <summary>
    /// Big-endian comparison over left's length that reads right at the same positions, so right
    /// needs at least as many bytes as left.
    /// </summary>
    private static int Compare(IReadOnlyList<byte> left, IReadOnlyList<byte> right)
    {
        for (int i = 0; i < left.Count; i++)
        {
            if (left[i] != right[i])
            {
                if (left[i] < right[i])
                    return -1;
                return 1;
            }
        }
        return 0;
    }
}
