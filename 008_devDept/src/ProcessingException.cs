using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

/// <summary>A custom exception class for distinguishing such exceptions from others.</summary>
[Serializable]
internal sealed class ProcessingException : Exception
{
	/// <summary>Initializes a new instance of the <see cref="ProcessingException" /> class.</summary>
	public ProcessingException()
	{
	}

	/// <summary>Initializes a new instance of the <see cref="ProcessingException" /> class with the specified error message.</summary>
	/// <param name="message">The message that describes the error.</param>
	public ProcessingException(string message)
		: base(message)
	{
	}

	/// <summary>Initializes a new instance of the <see cref="ProcessingException" /> class with the specified error message and a reference to the inner exception that is the cause of this exception.</summary>
	/// <param name="message">The message that describes the error.</param>
	/// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference (<see langword="null" />), the current exception is raised in a <see langword="catch" /> block that handles the inner exception.</param>
	public ProcessingException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	/// <summary>Initializes a new instance of the <see cref="ProcessingException" /> class with serialized data.</summary>
	/// <param name="info">The object that holds the serialized object data.</param>
	/// <param name="context">The contextual information about the source or destination.</param>
	protected ProcessingException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}
}
