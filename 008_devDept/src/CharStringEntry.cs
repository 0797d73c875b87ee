/*
 * Immutable record of one charstring or subroutine: its bytes, number, name and kind. The
 * two-argument constructor makes a Subroutine whose name comes from a resource string. The
 * three-argument constructor makes a Charstring.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed class CharStringEntry
{
    private readonly IReadOnlyList<byte> bytes;
    private readonly int number;
    private readonly string name;
    private readonly CharStringEntry.CharStringKind kind;

    public CharStringEntry(IReadOnlyList<byte> bytes, int number)
    {
        // Both constructors throw ArgumentNullException for a null byte list and keep a reference
        // to the given list itself.
        this.bytes = bytes ?? throw new ArgumentNullException(ResourceStrings.GetString(984707949));
        this.number = number;
        name = ResourceStrings.GetString(984692743);
        kind = CharStringEntry.CharStringKind.Subroutine;
    }

    public CharStringEntry(string name, IReadOnlyList<byte> bytes, int number)
    {
        this.bytes = bytes ?? throw new ArgumentNullException(ResourceStrings.GetString(984707942));
        this.number = number;
        // A null name falls back to the number in invariant culture, so a null name with number 42
        // gives the name "42".
        this.name = name ?? number.ToString(CultureInfo.InvariantCulture);
        kind = CharStringEntry.CharStringKind.Charstring;
    }

    public IReadOnlyList<byte> GetBytes()
    {
        return bytes;
    }

    public int GetNumber()
    {
        return number;
    }

    public string GetName()
    {
        return name;
    }

    public CharStringEntry.CharStringKind GetKind()
    {
        return kind;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984707867), new object[] { GetName(), GetKind(), GetNumber(), GetBytes().Count });
    }

    public enum CharStringKind : int
    {
        Subroutine = 0,
        Charstring = 1,
    }
}
