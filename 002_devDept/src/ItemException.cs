using System;

/// <summary>
/// Thrown when a PDF file breaks the syntax the reader expects (a missing keyword, a wrong token,
/// a bad offset).
/// </summary>
internal sealed class ItemException : Exception
{
    public ItemException()
    {
    }

    public ItemException(string message) : base(message)
    {
    }
}
