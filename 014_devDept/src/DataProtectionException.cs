/*
 * Exception type with only the three standard constructors, each passing its message and inner
 * exception straight to Exception.
 */
using System;

internal class DataProtectionException : Exception
{
	public DataProtectionException()
	{
	}

	public DataProtectionException(string message)
		: base(message)
	{
	}

	public DataProtectionException(string message, Exception innerException)
		: base(message, innerException)
	{
	}	
}
