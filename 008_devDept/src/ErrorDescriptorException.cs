/*
 * An ErrorBase exception that also requires a description, throwing ArgumentNullException when it
 * is null; ToString formats that description together with the base's xxf() and xxc() values.
 */
using System;
using System.Collections.Generic;

sealed class ErrorDescriptorException : ErrorBase
{
	readonly string description;

	public ErrorDescriptorException(string message, int line, LayerOptions location, IReadOnlyList<ErrorDetail> stack, string description)
		: base(message, line, location, stack)
	{
		this.description = description ?? throw new ArgumentNullException(ResourceStrings.GetString(984654414));
	}

	public string GetDescription() => description;

	public override string ToString() => string.Format(ResourceStrings.GetString(984654403), GetDescription(), xxf(), xxc());
}
