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
