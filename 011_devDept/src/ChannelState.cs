/// <summary>
/// Data holder only: every field is public and unchecked, and the key lives behind GetKey and
/// SetKey rather than a property.
/// </summary>
internal sealed class ChannelState : ICurveKeyAccessor
{
    #region Fields
    /// <summary>
    /// Starts null; GetKey returns null until SetKey has been called.
    /// </summary>
    private ChannelData key;
    public Track Envelope;
    public char Symbol;
    public Frame2 Modulation;
    public uint Bank;
    public char Channel;
    public uint Program;
    public Vector33 Attack;
    public Vector33 Decay;
    public char Trigger;
    public double Velocity;
    public Vector33 Sustain;
    public char Mute;
    public uint Transpose;
    public ushort Detune;
    public Vector33 Release;
    public uint Start;
    public uint End;
    public ulong Mask;
    /// <summary>
    /// Array fields start null and are never allocated here, so callers must check before indexing.
    /// </summary>
    public double[] Curve;
    public double[] Gains;
    public HeaderRecord[] Ranges;
    public char Pan;
    public uint Tempo;
    public char Flagged;
    public char Locked;
    public ushort Order;
    public double Weight;
    public double Offset;
    public char Hidden;
    public char Solo;
    public char Armed;
    public ushort Index;
    public ushort Depth;
    public ushort Level;
    public Frame2 Lower;
    public Frame2 Upper;
    public Frame2 ModulationC;
    public double Gain;
    public double Cutoff;
    public double Resonance;
    public char Enabled;
    public uint Phase;
    public char Looped;
    public uint Loop;
    public ushort Mapping;
    public ushort Bend;
    public ushort Vibrato;
    public ushort Tremolo;
    public ushort Pulse;
    public ushort Glide;
    public ushort Sweep;
    public ushort Shape;
    public ushort Warp;
    public ushort Smoothing;
    public ushort Ratio;
    public ushort Threshold;
    public ushort Knee;
    public ushort Drive;
    public ushort Saturation;
    public ushort Feedback;
    public ushort Damping;
    public ushort Spread;
    public char Marker;
    public uint Stamp;
    public ushort Quantize;
    public ushort Swing;
    public ushort Humanize;
    public ushort Accent;
    public ushort Rate;
    public ushort Steps;
    public ushort Taps;
    public ushort Bins;
    public ushort Window;
    public ushort Stride;
    public ushort Lag;
    public ushort Lead;
    public ushort Gate;
    public ushort Trim;
    public ushort Fade;
    public ushort Clip;
    public ushort Limit;
    public ushort Boost;
    public Frame2 Source;
    public Frame2 Target;
    public Frame2 Route;
    public Frame2[] Routes;
    public Frame2 Tap;
    public Frame2 Bus;
    public Frame2 Send;
    public Frame2 Return;
    public ushort Insert;
    public Vector33 Anchor;
    public uint Position;
    public uint Frame;
    public uint Block;
    public double Scale;
    public uint Length;
    public uint Capacity;
    public uint Total;
    public Record[] Sequences;
    public uint Revision;
    public ListEntry[] Modifiers;
    /// <summary>
    /// Each Step field gets its own TextStyle2 instance per ChannelState, so editing one step never
    /// affects another step or another object.
    /// </summary>
    public TextStyle2 Step01 = new TextStyle2 ();
    public TextStyle2 Step02 = new TextStyle2 ();
    public TextStyle2 Step03 = new TextStyle2 ();
    public TextStyle2 Step04 = new TextStyle2 ();
    public TextStyle2 Step05 = new TextStyle2 ();
    public TextStyle2 Step06 = new TextStyle2 ();
    public TextStyle2 Step07 = new TextStyle2 ();
    public TextStyle2 Step08 = new TextStyle2 ();
    public TextStyle2 Step09 = new TextStyle2 ();
    public TextStyle2 Step10 = new TextStyle2 ();
    public TextStyle2 Step11 = new TextStyle2 ();
    public TextStyle2 Step12 = new TextStyle2 ();
    public TextStyle2 Step13 = new TextStyle2 ();
    public TextStyle2 Step14 = new TextStyle2 ();
    public TextStyle2 Step15 = new TextStyle2 ();
    public TextStyle2 Step16 = new TextStyle2 ();
    public TextStyle2 Step17 = new TextStyle2 ();
    public TextStyle2 Step18 = new TextStyle2 ();
    public TextStyle2 Step19 = new TextStyle2 ();
    public TextStyle2 Step20 = new TextStyle2 ();
    public TextStyle2 Step21 = new TextStyle2 ();
    public TextStyle2 Step22 = new TextStyle2 ();
    public TextStyle2 Step23 = new TextStyle2 ();
    public TextStyle2 Step24 = new TextStyle2 ();

    #endregion

    #region Constructors
    #endregion

    #region Methods
    /// <summary>
    /// Returns the stored reference itself, so changes made through it are seen by every holder
    /// sharing that key.
    /// </summary>
    public ChannelData GetKey()
    {
        return key;
    }

    /// <summary>
    /// Overwrites without checks; null is accepted and replaces any previous key.
    /// </summary>
    public void SetKey(ChannelData value)
    {
        key = value;
    }
    #endregion
}
