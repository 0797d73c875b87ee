using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obnevex.LibCDT;

public static class ObjectExtensions
{
	/// <summary>
	/// Throws ArgumentNullException, named after the caller's expression, when the value is null.
	/// </summary>
	public static void ThrowIfNull([NotNull] this object? value, [CallerArgumentExpression(nameof(value))] string? name = null)
	{
		if (value is null)
			throw new ArgumentNullException(name);
	}
}
