/*
 * Reads a frame header from a Reader as a RecordSource followed by six integers, each narrowed to
 * Int16, and exposes the source's count.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel.Dispatcher;
using System.Runtime.CompilerServices;

using devDept.Geometry;

internal sealed class FrameHeader : ICounter
{
    #region [      Private variables    ]

    private RecordSource source;

    #endregion

    #region [      Constructors    ]

    public FrameHeader(RecordSource _source, Int16 _first, Int16 _second, Int16 _third, Int16 _fourth, Int16 _fifth, Int16 _sixth)
    {
        source = _source;
    }

    #endregion

    #region    [      Properties       ]

    [SpecialName]
    public Int32 GetCount()
    {
        // Forwards to the source on every call; nothing is cached.
        return source.__nf2e5e84e2ea7aec499933d53();
    }

    #endregion

    #region [      Public methods      ]

    public static FrameHeader ReadFrameHeader(Reader _importer)
    {
        ByteReader _reader = _importer.__na67338dfc74f6f6cb8ebfb4f();
        // Arguments are evaluated left to right, so the source is read before the six hss values,
        // which arrive in parameter order. The Int16 cast drops high bits of values outside its
        // range.
        return new FrameHeader(RecordSource.wyj(_importer), (Int16)_reader.hss(), (Int16)_reader.hss(), (Int16)_reader.hss(), (Int16)_reader.hss(), (Int16)_reader.hss(), (Int16)_reader.hss());
    }

    #endregion

}
