/// <summary>
/// Chooses between an at-a-time limit and a cumulative one, with zero meaning at-a-time.
/// </summary>
internal enum LimitMode
{
    AtATime = 0,
    Cumulative = 1,
}
