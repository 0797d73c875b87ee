/// <summary>
/// Pairs a Vector2 buffer with a flag, both set by the constructor.
/// </summary>
sealed class ParamHit
{
    public bool Flagged;

    public Vector2 Buffer = new Vector2(2);

    public ParamHit (Vector2 buffer, bool flagged)
    {
        Buffer = buffer;
        Flagged = flagged;
    }
}
