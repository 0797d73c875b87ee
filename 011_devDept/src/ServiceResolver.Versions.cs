/// <summary>
/// Release tests of the record readers and writers: each compares the release a stream is read or
/// written for (WriteContext.LeftTree) with the given one. FormatVersion lists the releases in
/// order, so they compare by value.
/// </summary>
internal sealed partial class ServiceResolver
{
	/// <summary>The stream's release is the given one or a later one.</summary>
	public static bool IsAtLeast(FormatVersion version, WriteContext context)
	{
		return context.LeftTree >= version;
	}

	/// <summary>The stream's release is later than the given one (strict).</summary>
	public static bool IsAbove(FormatVersion version, WriteContext context)
	{
		return context.LeftTree > version;
	}

	/// <summary>The stream's release is the given one or an earlier one.</summary>
	public static bool IsAtMost(FormatVersion version, WriteContext context)
	{
		return context.LeftTree <= version;
	}

	/// <summary>The stream's release is earlier than the given one (strict).</summary>
	public static bool IsBefore(FormatVersion version, WriteContext context)
	{
		return context.LeftTree < version;
	}

	/// <summary>The stream's release is exactly the given one.</summary>
	public static bool IsExactly(FormatVersion version, WriteContext context)
	{
		return context.LeftTree == version;
	}

	/// <summary>The stream's release lies from first to last, both included.</summary>
	public static bool IsBetween(FormatVersion first, FormatVersion last, WriteContext context)
	{
		return context.LeftTree >= first && context.LeftTree <= last;
	}
}
