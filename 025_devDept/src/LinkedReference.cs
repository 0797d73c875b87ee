/*
 * Reads three string arguments plus a ratio and a source index from argument 0. ClearDirty later
 * resolves that index in records to set Source.
 */
using System.Collections.Generic;
sealed class LinkedReference : RatioNode {
	string secondArgument;
	string thirdArgument;
	string firstArgument;
	int sourceIndex = -1;
	internal LinkedReference(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(call, records, ref position, flag) {
		firstArgument = call.GetArgument(0);
		secondArgument = call.GetArgument(1);
		thirdArgument = call.GetArgument(2);
		Ratio = call.GetDouble(0, 0);
		sourceIndex = call.GetInt(0, 0);
	}
	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag) {
		ParsedRecord record = FindByIndex(sourceIndex, records);
		// A record that is not a SourceRef sets Source to null; no record leaves Source unchanged.
		if (record != null) {
			Source = (object)record as SourceRef;
		}
	}
}
