/*
 * Sealed serializable exception with the usual message and inner-exception constructors; the
 * private SerializationInfo constructor lets serialization rebuild it.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class ReaderException : Exception
{
    public ReaderException()
    {
    }

    public ReaderException(string message)
        : base(message)
    {
    }

    public ReaderException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    private ReaderException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
