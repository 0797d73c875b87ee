/*
 * Declares five sealed, internal data holders with public fields and no methods, so callers read
 * and write the fields directly and no call order is involved. ConfigBlock2, SensorReading and
 * LinkSegment derive from MarkerBase, RangeBounds derives from RecordBase, and DeviceStatus has no
 * base class.
 */
#pragma warning disable 0219, 1573, 1572, 1591

#pragma warning disable CS1591, CS0612, CS3021, IDE1006

    internal sealed class ConfigBlock2 : MarkerBase
    {

#region Fields

      public ushort Flags;

      public char Marker;

      public char Tag;

      public char Suffix;

      public char Kind;

      public char Mode;

      public char Code;

      public short Offset;

      public ushort Length;

      public  Frame2 Origin;

      public  Frame2 Minimum;

      public  Frame2 Maximum;

      public  Frame2 Scale;

      /// <summary>
      /// Settings is the only initialized field in ConfigBlock2, so each new instance gets its own
      /// TextStyle2 object, while every other field starts at its type's default.
      /// </summary>
      public  TextStyle2 Settings = new  TextStyle2();
#endregion

    }

    internal sealed class DeviceStatus
    {

#region Fields

      public uint Value1;

      public uint Value2;

      public uint Value3;

      public int Value4;

      public int Value5;

      public int Value6;

      public uint Value7;

      public uint Value8;

      public ulong Value9;

      public ulong Value10;

      public uint Value11;

      public uint Value12;

      public uint Value13;

      public uint Value14;

      public uint Value15;

      public uint Value16;

      public ulong Value17;

      public int Value18;

      public uint Value19;

      public uint Value20;

      public uint Value21;

      public uint Value22;

      public uint Value23;

      public uint Value24;

      public uint Value25;

      public uint Value26;

      /// <summary>
      /// Text1 and Text2 each start as a separate 12-element array of '\0' characters per instance;
      /// being public fields, they can still be replaced by arrays of another length.
      /// </summary>
      public char[] Text1 = new char[12] {default,default,default,default,default,default,default,default,default,default,default,default};

      public char[] Text2 = new char[12] {default,default,default,default,default,default,default,default,default,default,default,default};
#endregion

    }

    internal sealed class SensorReading : MarkerBase
    {

#region Fields

      public  Vector33 Minimum;

      public  Vector33 Extent;

      public  Vector33 Center;

      public double Value;

      public ushort Channel;

      public  Frame2 Position;

      public  Frame2 Orientation;

      public ushort Quality;

      /// <summary>
      /// Samples has no initializer, so it is null until a caller assigns an array.
      /// </summary>
      public  ResourceKey[] Samples;
#endregion

    }

    internal sealed class LinkSegment : MarkerBase
    {

#region Fields

      public char Category;

      public  Frame2 Start;

      public  Frame2 End;

      public ushort Weight;

      public ushort Cost;

      public ushort Flags;
#endregion

    }

    internal sealed class RangeBounds : RecordBase
    {

#region Fields

      public  Frame2 Lower;

      public  Frame2 Upper;
#endregion

    }

