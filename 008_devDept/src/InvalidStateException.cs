/*
 * An exception that carries an ErrorDescriptor and mirrors its code in HResult. Constructors that
 * take no code fall back to ResourceOwner.adot, and formatted messages use the invariant culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;

class InvalidStateException : Exception
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	ErrorDescriptor descriptor;

	public InvalidStateException()
		: base(ResourceStrings.GetString(984742553))
	{
		descriptor = ErrorDescriptor.ysq(ResourceOwner.adot);
		HResult = (int)ResourceOwner.adot;
	}

	/// <summary>
	/// The chained constructor first sets HResult from the descriptor's ysd(); this body then
	/// overwrites it with code itself.
	/// </summary>
	public InvalidStateException(ResourceOwner code)
		: this(ErrorDescriptor.ysq(code))
	{
		HResult = (int)code;
	}

	/// <summary>
	/// The message is the descriptor's ToString, and HResult comes from ysd(), the same value
	/// GetErrorCode returns.
	/// </summary>
	public InvalidStateException(ErrorDescriptor descriptor)
		: base(descriptor.ToString())
	{
		this.descriptor = descriptor;
		HResult = (int)descriptor.ysd();
	}

	public InvalidStateException(ResourceOwner code, string message)
		: base(message)
	{
		descriptor = ErrorDescriptor.ysq(code);
		HResult = (int)code;
	}

	/// <summary>
	/// A mismatch between format and args throws FormatException from string.Format before this
	/// body runs.
	/// </summary>
	public InvalidStateException(ResourceOwner code, string format, params object[] args)
		: base(string.Format(CultureInfo.InvariantCulture, format, args))
	{
		descriptor = ErrorDescriptor.ysq(code);
		HResult = (int)code;
	}

	/// <summary>
	/// Uses ResourceOwner.adot as the code, the same default as the parameterless and
	/// inner-exception constructors.
	/// </summary>
	public InvalidStateException(string format, params object[] args)
		: this(ResourceOwner.adot, format, args)
	{
	}

	public InvalidStateException(string format, Exception innerException, params object[] args)
		: base(string.Format(CultureInfo.InvariantCulture, format, args), innerException)
	{
		descriptor = ErrorDescriptor.ysq(ResourceOwner.adot);
		HResult = (int)ResourceOwner.adot;
	}

	public ResourceOwner GetErrorCode() => descriptor.ysd();

	public ErrorDescriptor GetErrorDescriptor() => descriptor;
}
