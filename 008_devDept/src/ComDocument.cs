/*
 * Wraps a native document handle. One constructor adopts an existing pointer. The others start
 * from a zero pointer and let Session.CreateDocument build the document from a PipelineConfig and
 * optional handle ranges, filling this instance. GetData reads the configuration back through
 * ReadData, and GetValueHighAndLow uses it to resolve property values.
 */
using System.Runtime.InteropServices;

[Guid("6f15aaf2-d208-4e89-9ab4-489535d34f9c")]
internal partial class ComDocument : Key2
{
    public ComDocument(System.IntPtr pointer) : base(pointer)
    {
    }

    public ComDocument(Session session, PipelineConfig config) : base(System.IntPtr.Zero) => session.CreateDocument(ref config, null, this);

    public ComDocument(Session session, PipelineConfig config, params HandleRange[] ranges) : base(System.IntPtr.Zero)
    {
        HandleRangeData[] rangeData = null;
        // A null or empty params array is passed on as null rather than as a zero-length array, so
        // CreateDocument gets the same input as from the two-argument constructor.
        if (ranges != null && ranges.Length != 0)
        {
            rangeData = new HandleRangeData[ranges.Length];
            for (int index = 0; index < rangeData.Length; ++index)
            {
                rangeData[index].Handle = ranges[index].Handle;
                rangeData[index].Length = ranges[index].Length;
            }
        }
        session.CreateDocument(ref config, rangeData, this);
    }

    public ComDocument(Session session, PipelineConfig config, HandleRangeData[] ranges) : base(System.IntPtr.Zero) => session.CreateDocument(ref config, ranges, this);

    public static explicit operator ComDocument(System.IntPtr ptr) => !(ptr == System.IntPtr.Zero) ? new ComDocument(ptr) : null;

    public PipelineConfig GetData()
    {
      PipelineConfig data;
      this.ReadData(out data);
      return data;
    }

    public override int GetValueHighAndLow(int PropId, int KitValueHigh, out int KitValueLow)
    {
      PipelineConfig config = this.GetData();
      KitValueLow = Key2.ResolveLow(PropId, config.IndexCount);
      return Key2.ResolveHigh(PropId, KitValueHigh, config.InstanceCount);
    }
}
