/*
 * Builds the bytes of a character map as a sequence of PDF-style objects. It writes a fixed header
 * of names, table text, a dictionary and the two hex byte strings "00" and "FF". Then it writes
 * one entry per dictionary pair, giving the value as one hex byte followed by the char as a
 * two-byte hex code. Fixed closing text ends the map. Every write goes to one MemoryStream, and
 * its bytes are copied out before the using block disposes it.
 */
using System.Collections.Generic;
using System.IO;

internal static class CharMapSerializer
{
    public static IReadOnlyList<byte> SerializeCharMap(IReadOnlyDictionary<char, byte> charWidths)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            ValueSerializer.WriteValue(PdfName.rum, stream);
            ValueSerializer.WriteValue(PdfName.sgl, stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-909065442), true);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908895203), false);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteDecimal(stream, 12m);
            StreamWriterExtensions.WriteSeparator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908895184), true);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908895203), false);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-909065463), false);
            StreamWriterExtensions.WriteTerminator(stream);

            ValueSerializer.WriteValue(PdfName.rup, stream);
            ValueSerializer.WriteValue(
                new PdfDictionary(
                    new Dictionary<PdfName, Expression2>
                    {
                        { PdfName.shd, new ITextArgument(StringTable.plg(-909076896), ITextArgument.StringEncoding.Default) },
                        { PdfName.sfc, new ITextArgument(StringTable.plg(-909065351), ITextArgument.StringEncoding.Default) },
                        { PdfName.sje, new ArgumentNode(decimal.Zero) }
                    }),
                stream);
            StreamWriterExtensions.WriteSeparator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908895189), false);
            StreamWriterExtensions.WriteTerminator(stream);

            ValueSerializer.WriteValue(PdfName.ruv, stream);
            ValueSerializer.WriteValue(PdfName.Create(StringTable.plg(-909065357)), stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908895189), false);
            StreamWriterExtensions.WriteTerminator(stream);

            ValueSerializer.WriteValue(PdfName.ruw, stream);
            StreamWriterExtensions.WriteNamedDecimal(stream, 2m, StringTable.plg(-908895189));
            StreamWriterExtensions.WriteNamedDecimal(stream, decimal.One, StringTable.plg(-909075017));
            ValueSerializer.WriteValue(new ByteStringValue(new[] { '0', '0' }), stream);
            ValueSerializer.WriteValue(new ByteStringValue(new[] { 'F', 'F' }), stream);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-909055869), false);
            StreamWriterExtensions.WriteTerminator(stream);

            // The count written here equals the number of entries the loop emits. An empty map
            // writes 0 and no entries.
            StreamWriterExtensions.WriteNamedDecimal(stream, charWidths.Count, StringTable.plg(-909075047));

            // Entries are written in the dictionary's enumeration order. Keys are unique, so no
            // char code repeats.
            foreach (KeyValuePair<char, byte> kv in charWidths)
            {
                char ch = kv.Key;

                // The byte cast keeps the low 8 bits of the 16-bit char and the shift gives the
                // high 8. For 0x20AC with value 0x80, upperChar is 0x20 and lowerChar is 0xAC. The
                // representation is the hex of 0x80, and the code is the hex of 0x20 then 0xAC,
                // high byte first.
                byte lowerChar = (byte)ch;
                byte upperChar = (byte)(ch >> 8);
                string representation = HexEncoder.ToHexString(new byte[] { kv.Value });
                string code = HexEncoder.ToHexString(new byte[] { upperChar, lowerChar });

                // The one-byte value is written before the two-byte char code, and a terminator
                // closes each pair.
                ValueSerializer.WriteValue(new ByteStringValue(representation.ToCharArray()), stream);
                ValueSerializer.WriteValue(new ByteStringValue(code.ToCharArray()), stream);

                StreamWriterExtensions.WriteTerminator(stream);
            }

            StreamWriterExtensions.WriteText(stream, StringTable.plg(-909077083), false);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-909077099), false);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-909065388), false);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908898136), false);
            StreamWriterExtensions.WriteTerminator(stream);
            StreamWriterExtensions.WriteText(stream, StringTable.plg(-908898136), false);
            StreamWriterExtensions.WriteTerminator(stream);

            return stream.ToArray();
        }
    }
}
