using System;

/// <summary>
/// Thrown when a block's padding is not valid on unpadding.
/// </summary>
internal sealed class PaddingException : Exception
{
	public PaddingException(string message)
		: base(message)
	{
	}
}
