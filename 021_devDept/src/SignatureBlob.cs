using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class SignatureBlob
{
    private TableSet _table;
    public SignatureBlob(TableSet table, int version, long handle) : this(table, version, handle, -1, (DeviceKey[])null, (int[])null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (int[])null)
    {
    }
    public SignatureBlob(TableSet table, int version, long handle, int numEntries, DeviceKey[] keys, int[] codes, IList<IList<int>> firstLists, IList<IList<int>> secondLists, IList<IList<int>> thirdLists, IList<IList<int>> fourthLists, IList<IList<int>> fifthLists, IList<IList<int>> sixthLists, int[] counts)
    {
        _table = table;
    }
    public TableSet GetTable()
    {
        return _table;
    }
    public static SignatureBlob Read(EntitySnapshot snapshot, bool limitInfoPresent)
    {
        string msg;
        ByteBuffer buffer = snapshot.GetSource();
        TableSet table = TableSet.FromSnapshot(snapshot, limitInfoPresent);
        int version = buffer.ReadUShortCount();
        // Only version 1 is accepted. Any other value throws, with the version appended to the
        // message.
        if (version != 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966225575) + version.ToString());
        }
        ulong handle = (ulong)buffer.ReadLongValue();
        // The top bit of the handle decides the layout. When it is clear, the record ends here and
        // the blob is built from the table, version and handle only. When it is set, an entry
        // count and the entry list follow in the buffer.
        if ((handle & 9223372036854775808uL) == 0uL)
        {
            return new SignatureBlob(table, version, (long)handle);
        }
        int num = (int)buffer.ReadUInt32();
        // The count is read unsigned and cast to int. Values above int.MaxValue become negative
        // and are rejected here, before any list is allocated.
        if (num < 0)
        {
            throw new ArgumentException("Entry count out of range: " + num.ToString());
        }
        List<DeviceKey> keys = new List<DeviceKey>();
        List<int> codes = new List<int>();
        List<IList<int>> list = new List<IList<int>>();
        List<IList<int>> list2 = new List<IList<int>>();
        List<IList<int>> list3 = new List<IList<int>>();
        List<IList<int>> list4 = new List<IList<int>>();
        List<IList<int>> list5 = new List<IList<int>>();
        List<IList<int>> list6 = new List<IList<int>>();
        List<int> array = new List<int>();
        // Each entry is read strictly in this order: a device key, a one-byte code, then a number
        // of index lists set by that code, then a trailing count. Reading any of these out of
        // order shifts every later field in the buffer.
        for (int i = 0; i < num; i++)
        {
            keys.Add(DeviceKey.Read(snapshot));
            codes.Add(buffer.ReadByteValue());
            {
                int num5 = DataConversion.GetValue(codes[i]);
                // The code's mapped value gives how many index groups follow. A value of zero
                // means no lists are read for this entry, and the trailing count comes next.
                for (int j = 0; j < num5; j++)
                {
                    msg = DataConversion.GetName(codes[i]);
                    // Names starting with 'F' fill the first three collections and all other names
                    // fill the last three. Specific names add one or two more lists per group, so
                    // one group consumes between one and three index lists.
                    if (msg[0] == 'F')
                    {
                        list.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        if (msg.Equals(StringResolver.Lookup(966224219)))
                        {
                            list2.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                        if (msg.Equals(StringResolver.Lookup(966224213)) || msg.Equals(StringResolver.Lookup(966224219)))
                        {
                            list3.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                    }
                    else
                    {
                        list4.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        if (msg.Equals(StringResolver.Lookup(966224175)) || msg.Equals(StringResolver.Lookup(966224185)) || msg.Equals(StringResolver.Lookup(966224179)) || msg.Equals(StringResolver.Lookup(966224141)))
                        {
                            list5.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                        if (msg.Equals(StringResolver.Lookup(966224179)) || msg.Equals(StringResolver.Lookup(966224141)))
                        {
                            list6.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                    }
                }
            }
            array.Add(buffer.ReadCount());
        }
        return new SignatureBlob(table, version, (long)handle, num, keys.ToArray(), codes.ToArray(), list, list2, list3, list4, list5, list6, array.ToArray());
    }
}
