/*
 * Exception type with the standard three constructors, adding no members of its own.
 */
using System;

internal class DataFormatException : Exception {
	public DataFormatException() {
	}

	public DataFormatException(string message)
		: base(message) {
	}

	public DataFormatException(string message, Exception innerException)
		: base(message, innerException) {
	}
}
