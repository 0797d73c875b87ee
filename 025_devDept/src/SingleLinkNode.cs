/*
 * Record node pointing at one other record by index, taken from the call's first integer.
 * ClearDirty looks it up, stores it as a LinkedRecord and forwards ClearDirty to it. If no record
 * has the index, Target stays unchanged.
 */
using System;
using System.Collections.Generic;

internal sealed class SingleLinkNode : ParsedRecord
{
	internal SingleLinkNode(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(call.Index, call.Name, string.Empty, records, ref position, flag)
	{
		this.targetIndex = call.GetInt(0, 0);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		ParsedRecord record = this.FindByIndex(this.targetIndex, records);
		if (record != null)
		{
			this.Target = (record as LinkedRecord);
			this.Target.ClearDirty(records, flag);
		}
	}

	internal LinkedRecord Target;

	private int targetIndex = -1;
}
