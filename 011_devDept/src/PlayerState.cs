internal sealed class PlayerState : MarkerBase
{
    public double PosX;

    public double PosY;

    public double PosZ;

    public Point2D3 Hitbox;

    public Vector33 Forward;

    public Vector33 Up;

    public double Speed;

    public double Stamina;

    public double Health;

    public double Mana;

    public char KeyUp;

    public char KeyDown;

    public char KeyLeft;

    public char KeyRight;

    public double Scale;

    public double Rotation;

    public Point2D3 Sensor;

    public Point2D3 Spawn;

    public char Mode;

    public ushort Level;

    public char Stage;

    public char Phase;

    public char Tier;

    public Point2D3 Target;

    public char Symbol;

    public char Glyph;

    public ushort Score;

    public double Momentum;

    public Point2D3 Spawn2;

    public Point2D3 Exit;

    public char Shading;

    public char Tint;

    public Vector33 Offset;

    public Vector33 Offset2;

    public Vector33 Offset3;

    public double Elapsed;

    public ushort Lives;

    public ushort Bonus;

    public ushort Credits;

    public Frame2 Bounds;

    public Frame2 Area;

    public Frame2 Region;

    public Frame2 Zone;

    public Frame2 Extent;

    /// <summary>
    /// Each instance gets its own TextStyle2, so Settings is never null after construction and is
    /// never shared between players.
    /// </summary>
    public TextStyle2 Settings = new TextStyle2();

    public PlayerState()
    {
    }
}
