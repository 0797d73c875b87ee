/*
 * Plain Exception subclass whose three constructors pass message and inner exception to the base.
 */
using System;

internal class StreamException : Exception
{
	public StreamException()
	{
	}

	public StreamException(string message)
		: base(message)
	{
	}

	public StreamException(string message, Exception innerException)
		: base(message, innerException)
	{
	}
}
