/// <summary>
/// Two kinds numbered from 1, so zero has no named member.
/// </summary>
internal enum PartKind
{
    Type1 = 1,
    Type2 = 2,
}
