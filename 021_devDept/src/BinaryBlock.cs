using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using devDept.Eyeshot.Dicom;
using static devDept.Eyeshot.Environment;
using devDept.Eyeshot;

internal sealed class BinaryBlock
{
    public BinaryBlock(int length, byte[] data)
    {
    }

    public static BinaryBlock ReadBlock(EntitySnapshot snapshot)
    {
        ByteBuffer buffer = snapshot.GetSource();
        int count = buffer.ReadCount();
        byte[] data = buffer.ReadByteArray(count);
        return new BinaryBlock(count, data);
    }
}
