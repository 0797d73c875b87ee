using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

/// <summary>
/// A timestamp paired with a non-null target.
/// </summary>
internal struct TimestampedValue
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly long timestamp;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Identifier2 target;

	public TimestampedValue(long timestamp, Identifier2 target)
	{
		this.timestamp = timestamp;
		this.target = target ?? throw new ArgumentNullException(ResourceStrings.GetString(984650194));
	}

	public long GetTimestamp()
	{
		return timestamp;
	}

	public Identifier2 GetTarget()
	{
		return target;
	}

	/// <summary>Returns a string representation of this value.</summary>
	/// <returns>The structure's contents, including timestamp and target.</returns>
	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984740899), GetTimestamp(), GetTarget());
	}
}
