/*
 * Reads one chunk descriptor from a Reader and keeps its header or body. A value of 9.0 or above
 * from the reader selects the newer layout: a leading Int32 that must equal 1, an Int64, then
 * either a BodyData or a HeaderData. Below that, the leading Int32 must also be 1 and is followed
 * by an Int32 and a CompactHeader.
 */
using System;
using System.Text;

using devDept.Geometry;
using System.Runtime.CompilerServices;

internal sealed class ChunkInfo
{
    #region [      Private variables    ]

    private HeaderData primaryBlock;
    private BodyData secondaryBlock;

    #endregion

    #region    [      Constructors       ]

    public ChunkInfo(Int32 _version, Int32 _value, CompactHeader _compact)
    {
    }

    public ChunkInfo(Int32 _version, Int64 _size, HeaderData _header, BodyData _body)
    {
        primaryBlock = _header;
        secondaryBlock = _body;
    }

    #endregion

    #region [      Properties       ]

    public HeaderData GetPrimaryBlock()
    {
        return primaryBlock;
    }

    public BodyData GetSecondaryBlock()
    {
        return secondaryBlock;
    }

    #endregion

    #region [      Public methods      ]

    public static ChunkInfo ReadChunkInfo(Reader _importer)
    {
        // With all flags off, a header is read, not a body.
        return ReadChunkInfo(_importer, false, false, false);
    }

    public static ChunkInfo ReadChunkInfo(Reader _importer, Boolean content, Boolean disc, Boolean layer)
    {
        ByteReader _reader = _importer.__na67338dfc74f6f6cb8ebfb4f();
        if (_importer.__n64db0980a9193c3c67f8eb50() >= 9.0)
        {
            Int32 num = _reader.hss();
            if (num != 1)
            {
                // Any leading value other than 1 stops the read with an ArgumentException whose
                // message ends with the value read.
                throw new ArgumentException(StringLookup.GetString(1159824834) + num.ToString());
            }

            Int64 num2 = _reader.hst();
            HeaderData header = null;
            BodyData body = null;
            // content selects the body. Otherwise hsx(2) is called on the byte reader and a header
            // is read, so only one of header and body is read.
            if (content)
            {
                body = BodyData.jzb(_importer, disc);
            }
            else
            {
                _reader.hsx(2);
                header = HeaderData.abva(_importer, disc);
            }
            return new ChunkInfo(num, num2, header, body);
        }
        else
        {
            Int32 num3 = _reader.hss();
            if (num3 != 1)
            {
                throw new ArgumentException(StringLookup.GetString(1159824834) + num3.ToString());
            }

            Int32 valueIn = _reader.hsr();
            CompactHeader compactIn = CompactHeader.abwn(_importer);
            return new ChunkInfo(num3, valueIn, compactIn);
        }
    }

    #endregion

}
