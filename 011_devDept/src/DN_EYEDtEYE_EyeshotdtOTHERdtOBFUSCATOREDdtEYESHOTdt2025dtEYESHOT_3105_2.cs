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
      /// Settings is created with the block, so it is never null on a fresh ConfigBlock2; only the
      /// Frame2 fields start at their default value.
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
      /// Text1 always starts as a fresh 12-element array of '\0' characters, so a new DeviceStatus
      /// never holds a null here.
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
      /// Samples starts as null, not as an empty array, so check it before reading its length or
      /// enumerating it.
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

    /// <summary>
    /// Trajectory keeps its ChannelData behind GetKey and SetKey for ICurveKeyAccessor; the key is
    /// null until SetKey is called.
    /// </summary>
    internal sealed class Trajectory: ICurveKeyAccessor
    {

#region Fields
      public  Vector33 Origin;

      public double Duration;

      public double Speed;

      public  Vector33 Target;

      private  ChannelData key;

      public  ChannelData GetKey()
      {
         return this.key;
      }

      /// <summary>
      /// SetKey does no checking, so null is accepted and later calls simply replace the earlier
      /// key.
      /// </summary>
      public  void SetKey(ChannelData value)
      {
         this.key = value;
      }
#endregion
    }

    internal sealed class RangeBounds : RecordBase
    {

#region Fields

      public  Frame2 Lower;

      public  Frame2 Upper;
#endregion

    }

    /// <summary>
    /// SettingsHandle is a struct, so copies share nothing: SetKey on a copy, or on an element read out of
    /// a collection by value, leaves the original's key unchanged.
    /// </summary>
    internal struct SettingsHandle: ICurveKeyAccessor
    {

      /// <summary>
      /// The key is hidden from the debugger, so it will not show up when a SettingsHandle is expanded, and
      /// a SettingsHandle nested in ChannelData.Slots.Settings is not expanded there either.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      private  ChannelData key;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public  Frame2 Owner;

      /// <summary>
      /// GetKey is marked readonly so it can be called on a readonly SettingsHandle without the compiler
      /// making a defensive copy first.
      /// </summary>
      public readonly  ChannelData GetKey()
      {
         return this.key;
      }

      /// <summary>
      /// SetKey is not readonly, so it only takes effect when called on a variable, field or array
      /// element, not on a temporary copy.
      /// </summary>
      public  void SetKey(ChannelData value)
      {
         this.key = value;
      }
    }

    /// <summary>
    /// ChannelData refers back to Trajectory and SettingsHandle through Slots, and both of those hold a
    /// ChannelData key, so the object graph can form cycles; any code that walks it must guard
    /// against revisiting.
    /// </summary>
    internal sealed class ChannelData
    {

      /// <summary>
      /// Slots is a struct held as a field, so assigning ChannelData.Slots to a local copies every
      /// slot; changes to that copy do not reach the ChannelData.
      /// </summary>
      public  struct ChannelSlots
      {

        /// <summary>
        /// Every slot is hidden from the debugger, so Slots shows up empty in watch windows even
        /// when its members are set.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Placeholder5 Alpha;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  GlyphInfo Beta;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  MeasurementSet2 Gamma;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ParticleEmitter Delta;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  LabelHolder Epsilon;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  OverlayCanvas Zeta;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  KeyedRecord Eta;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  LayoutBlock Theta;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  CameraRig Iota;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ChannelTransform Kappa;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Cursor2 Lambda;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Link Mu;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ReferenceHolder Nu;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ColorPalette Xi;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Keyframe Omicron;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  CharPair Pi;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  OffsetData Rho;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  KeyedRecord2 Sigma;

        /// <summary>
        /// Tau holds a Trajectory, whose own key can point back to a ChannelData, and that may be
        /// this same instance.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Trajectory Tau;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Segment3 Upsilon;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  FontCollectionEntry Phi;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Segment5 Chi;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Segment4 Psi;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  SectionRecord2 Omega;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  QuadPoints Sample;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  OffsetTable Offsets;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  LimitTable Limits;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Boundary2 Ranges;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Light Gains;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  LevelTable Levels;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  PointTriple Filters;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ColorMap Colors;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  WeightedPoint Biases;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Bone Steps;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ScaleSetting Counts;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ShipmentRecord Spans;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  MotionData Holds;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  FontFile2 Shifts;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Material2 Rates;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ScoreRecord Marks;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  BandRecord Bands;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  OrderRecord Slopes;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  StrokeStyle Curves;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Sprite Trims;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  NamedEntry2 Pads;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  BoundedRecord Extents;

        /// <summary>
        /// Settings here is the SettingsHandle struct stored inline, not a reference, so it always exists;
        /// only its key and Owner can be unset.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  SettingsHandle Settings;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  LayoutNode Profiles;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Curve2 Matrices;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ConfigBlock3 Vectors;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Envelope Grids;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  Command2 Nodes;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  EdgeTable Edges;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  MeshData Paths;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public  ItemLink Routes;
      }
#region Fields
      /// <summary>
      /// Identifier starts at zero, like every other numeric field, until it is assigned.
      /// </summary>
      public uint Identifier;

      public ChannelData.ChannelSlots Slots;

      public FontFile Header;

      public uint Checksum;

      /// <summary>
      /// Segments starts as null, not as an empty array.
      /// </summary>
      public  ChunkItem[] Segments;

      public char Flag1;

      public char Flag2;

      public ulong Timestamp;

      /// <summary>
      /// Description starts as null, not as an empty string.
      /// </summary>
      public string Description;

      public char Flag3;

      public uint Count;

      public char Flag4;

      public char Flag5;

      public char Flag6;

      public char Flag7;

      public double Weight;

      public char Flag8;

      public char Flag9;

      public char Flag10;

      public char Flag11;

      public char Flag12;

      public char Flag13;

      public char Flag14;

      public ushort Value1;

      public char Code;

      public char Flag15;

      public ushort Value2;

      public ushort Value3;

      public char Flag16;

      public ushort Value4;

      public char Flag17;

      public ushort Value5;

      public double Factor1;

      public double Factor2;

      public ushort Value6;

      public uint Revision;

      public  Frame2 Primary;

      /// <summary>
      /// Alternates is never allocated here, so it is null until assigned; check it before reading
      /// its length.
      /// </summary>
      public  Frame2[] Alternates;

      public  Frame2 Anchor1;

      public  Frame2 Anchor2;

      public  Frame2 Anchor3;

      public  Frame2 Anchor4;

      public  Frame2 Maximum;

      public  Frame2 Minimum;

      public  Frame2 Anchor5;

      public  Frame2 Origin;

      public  Frame2 Anchor6;

      public  Frame2 Anchor7;

      public  Frame2 Anchor8;

      /// <summary>
      /// Settings is created with the record, so a new ChannelData never has a null Settings; every
      /// other reference field here starts as null until assigned.
      /// </summary>
      public  TextStyle2 Settings = new  TextStyle2();
#endregion

    }
