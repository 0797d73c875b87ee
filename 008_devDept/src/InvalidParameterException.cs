using System;
using System.Runtime.Serialization;
using devDept.Geometry;

[Serializable]
internal sealed class InvalidParameterException : Exception
{
	#region Fields

	/// <summary>
	/// Set only by the internal constructors. The deserialization constructor does not restore it,
	/// so it is null after a serialization round trip.
	/// </summary>
	private readonly KeyExchangeParameters details;

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance
	/// </summary>
	public InvalidParameterException()
	{
	}


	/// <summary>
	/// Initializes a new instance with the specified message
	/// </summary>
	/// <param name="message"> The message string.</param>
	public InvalidParameterException(string message) : base(message)
	{
	}


	/// <summary>
	/// Initializes a new instance with the specified message and inner exception
	/// </summary>
	/// <param name="message">The message</param>
	/// <param name="inner">The inner reference</param>
	public InvalidParameterException(string message, System.Exception inner) : base(message, inner)
	{
	}


	internal InvalidParameterException(string message, KeyExchangeParameters details) : base(message)
	{
		this.details = details;
	}


	internal InvalidParameterException(string message, KeyExchangeParameters details, System.Exception inner) : base(message, inner)
	{
		this.details = details;
	}


	/// <summary>
	/// Constructor used for deserialization.
	/// </summary>
	/// <param name="info"> The SerializationInfo.</param>
	/// <param name="context">The StreamingContext.</param>
	protected InvalidParameterException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}

	#endregion

	#region Internal Methods

	/// <summary>
	/// Null when the exception was built through a public constructor.
	/// </summary>
	internal KeyExchangeParameters GetDetails()
	{
		return details;
	}

	#endregion
}
