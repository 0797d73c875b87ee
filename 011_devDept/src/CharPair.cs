using System;

internal sealed class CharPair : IRecord
{
    public char FirstChar;
    public char SecondChar;
}
