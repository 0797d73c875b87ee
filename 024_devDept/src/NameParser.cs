/*
 * Reads a name token that starts with byte 47 ('/'), collecting bytes until a delimiter and
 * turning '#' plus two hex digits into one byte. When the first byte is not 47 it returns false
 * without reading. Bytes gather in a pooled buffer that goes back to the pool after use. The bytes
 * are decoded as UTF-8 when they form valid UTF-8 and as ISO-8859-1 otherwise, then wrapped in an
 * InternedString.
 */
using System.IO;

using System.Text;

internal sealed class NameParser : IValueReader
{
    private readonly bool _isEnabled = true;

    public NameParser()
    {
    }

    private static readonly ObjectPool<byte> _pool = new ObjectPool<byte>(10);

    public bool IsAtEnd()
    {
        return _isEnabled;
    }

    public bool TryReadValue(byte b, IByteStream2 reader, out Expression2 value)
    {
        value = null;
        if (b != 47)
        {
            return false;
        }
        var num = 0;

        var encoder = _pool.Take();

        var encoard = false;

        // Holds the hex digits seen after '#'; num counts them and is 0 or 1 between loop passes.
        var chArray = new char[2];

        while (reader.CanRead())
        {
            var b1 = reader.ReadByte();
            if (b1 == 35)
            {
                encoard = true;
            }
            else if (encoard)
            {
                if (CharClass.IsHex((char)b1))
                {
                    chArray[num] = (char)b1;
                    num++;

                    if (num != 2)
                    {
                        continue;
                    }

                    // Two digits complete an escape: '#4A' stores the single byte 0x4A.
                    var b3 = (byte)System.Convert.ToInt32(new string(chArray), 16);
                    encoder.Add(b3);

                    encoard = false;

                    num = 0;
                }
                else
                {
                    // A non-hex byte after '#' keeps the escape literally: '#' and any single
                    // digit already read are stored unchanged.
                    encoder.Add(35);

                    if (num == 1)
                    {
                        encoder.Add((byte)chArray[0]);
                    }

                    // Whitespace or a delimiter still ends the token inside a broken escape, and
                    // that byte is not stored.
                    if (CharClass.IsDelimiter(b1))
                    {
                        break;
                    }

                    // The offending byte is stored as well, and normal reading resumes.
                    encoder.Add(b1);
                    encoard = false;
                    num = 0;
                }
            }
            else
            {
                if (CharClass.IsDelimiter(b1))
                {
                    break;
                }

                encoder.Add(b1);
            }
        }

        // If input ends during an escape, the '#' and any lone digit are not stored.
        byte[] numArray = encoder.ToArray();

        // The buffer goes back to the pool only after its bytes have been taken with ToArray.
        _pool.Pass(encoder);

        var empty = CharClass.IsUTF8(numArray) ? Encoding.UTF8.GetString(numArray) : Encoding.GetEncoding("ISO-8859-1").GetString(numArray);

        value = InternedString.Create(empty);

        return true;
    }
}
