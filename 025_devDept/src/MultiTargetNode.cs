/*
 * Record node pointing at one other record by index, taken from the call's first integer. Unlike
 * the expression-parsing nodes, its constructor does not resolve anything. ClearDirty must be
 * called once the target is present in `records`.
 */
using System;
using System.Collections.Generic;

internal sealed class MultiTargetNode : ParsedRecord
{
	internal MultiTargetNode(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(call.Index, call.Name, string.Empty, records, ref position, flag)
	{
		this.targetIndex = call.GetInt(0, 0);
	}

	/// <summary>
	/// Takes the first type that matches, in the order ValueRecord, PairedReference,
	/// ResolvedValueSource. It stores the target in that field and forwards ClearDirty to it. The
	/// other fields are left as they were. If nothing matches, or the index is absent, nothing
	/// happens.
	/// </summary>
	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		ValueRecord valueRecord = this.FindByIndex(this.targetIndex, records) as ValueRecord;
		PairedReference pairedReference = this.FindByIndex(this.targetIndex, records) as PairedReference;
		ResolvedValueSource valueSource = this.FindByIndex(this.targetIndex, records) as ResolvedValueSource;
		if (valueRecord != null)
		{
			this.FirstTarget = valueRecord;
			this.FirstTarget.ClearDirty(records, flag);
			return;
		}
		if (pairedReference != null)
		{
			this.SecondTarget = pairedReference;
			this.SecondTarget.ClearDirty(records, flag);
			return;
		}
		if (valueSource != null)
		{
			this.ThirdTarget = valueSource;
			this.ThirdTarget.ClearDirty(records, flag);
		}
	}

	internal ValueRecord FirstTarget;

	internal PairedReference SecondTarget;

	internal ResolvedValueSource ThirdTarget;

	private int targetIndex = -1;
}
