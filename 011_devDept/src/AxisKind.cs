/// <summary>
/// The parameter direction an edge or cutting line runs along: U (horizontal in the parameter
/// plane) or V (vertical).
/// </summary>
internal enum AxisKind
{
    U,
    V
}
