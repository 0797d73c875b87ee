/// <summary>
/// Two item kinds numbered 1 and 2; no member has the value zero.
/// </summary>
internal enum ItemKind
{
    Type1 = 1,
    Type2 = 2,
}
