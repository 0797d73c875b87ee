/// <summary>
/// How far a record read from an exchange file has got: its text not read yet, its own values read
/// (references to other records still to look up), or fully resolved.
/// </summary>
internal enum ParseState2
{
    Unparsed,
    Parsed,
    Resolved
}
