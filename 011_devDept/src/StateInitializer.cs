using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
internal sealed class StateInitializer
{
	public StateInitializer()
	{
	}

	/// <summary>
	/// Reads Text, then Value into index and always returns 0. This is the same field order
	/// ApplyDefaults writes.
	/// </summary>
	public static int ResetState(WriteContext context, FontFile file, FontFile.StringIndex index)
	{
		ServiceResolver.ReadTrimmedString(context, ref index.Text, 0);
		ServiceResolver.ReadUShortTyped(context, ref index.Value, 0);
		return 0;
	}

	/// <summary>
	/// Writes Text, then Value under their resource keys, matching the order ResetState reads them.
	/// </summary>
	public static void ApplyDefaults(WriteContext context, FontFile file, FontFile.StringIndex index)
	{
		Emitter.WriteString(StringResources.GetString(922938156), index.Text, context, 0);

		Emitter.WriteValue(StringResources.GetString(922960172), index.Value, context, 0);
	}
}
