/*
 * Exception type with the three usual constructors and a private serialization constructor, so the
 * Serializable type can be rebuilt from SerializationInfo.
 */
using System;

[System.Serializable]
internal sealed class ProcessingException : System.Exception
{
    public ProcessingException()
    {
    }

    public ProcessingException(string message) : base(message)
    {
    }

    public ProcessingException(string message, System.Exception innerException) : base(message, innerException)
    {
    }

    private ProcessingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}
