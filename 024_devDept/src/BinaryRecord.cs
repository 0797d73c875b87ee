using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenGL;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;

internal class BinaryRecord : ExtendedTable
{
    private readonly short shortOne;
    private readonly short shortTwo;
    private readonly ushort ushortOne;
    private readonly ushort ushortTwo;
    private readonly ushort ushortThree;

    public BinaryRecord(
        FourCcChunk chunk,
        ushort field1,
        short field2,
        ushort field3,
        ushort field4,
        ushort field5,
        short field6,
        short field7,
        short field8,
        short field9,
        short field10,
        short field11,
        short field12,
        short field13,
        short field14,
        short field15,
        short field16,
        IReadOnlyList<byte> field17,
        IReadOnlyList<uint> field18,
        string field19,
        ushort field20,
        ushort field21,
        ushort field22,
        short field23,
        short field24,
        short field25,
        ushort field26,
        ushort field27,
        uint field28,
        uint field29,
        short shortOne,
        short shortTwo,
        ushort ushortOne,
        ushort ushortTwo,
        ushort ushortThree
    )
        : base(chunk, field1, field2, field3, field4, field5, field6, field7, field8, field9, field10, field11, field12, field13, field14, field15, field16, field17, field18, field19, field20, field21, field22, field23, field24, field25, field26, field27, field28, field29)
    {
        this.shortOne = shortOne;
        this.shortTwo = shortTwo;
        this.ushortOne = ushortOne;
        this.ushortTwo = ushortTwo;
        this.ushortThree = ushortThree;
    }

    public short GetShortOne() => shortOne;
    public short GetShortTwo() => shortTwo;
    public ushort GetUshortOne() => ushortOne;
    public ushort GetUshortTwo() => ushortTwo;
    public ushort GetUshortThree() => ushortThree;

    /// <summary>
    /// The base fields go first, then two shorts and three ushorts in exactly this order. A reader
    /// must consume them in the same sequence.
    /// </summary>
    public override void Write(Stream stream)
    {
        base.Write(stream);

        BinaryHelper.WriteInt16BigEndian(stream, GetShortOne());
        BinaryHelper.WriteInt16BigEndian(stream, GetShortTwo());
        BinaryHelper.WriteUInt16BigEndianSigned(stream, GetUshortOne());
        BinaryHelper.WriteUInt16BigEndianSigned(stream, GetUshortTwo());
        BinaryHelper.WriteUInt16BigEndianSigned(stream, GetUshortThree());
    }
}
