/*
 * Resolves a reference to a PatternRecord in steps. Each ResolveState call moves AnalyzeMember
 * from StatementName to OuterReference to ValuesFinished, and Resets reports whether the
 * referenced record has been found. The constructor runs only one step, so when the state starts
 * at StatementName the lookup waits for a later call.
 */
using System;
using System.Collections;

/// <summary>
/// Provides an object source for an already resolved outer reference. 
/// </summary>
internal sealed class ActivationState : Element2 {
	private int _outerHashCode;
	internal PatternRecord _objectStoreOuterReference;

	internal ActivationState(int stateId, string name, string customMembers, Hashtable tracker) : base(stateId, name, customMembers, tracker) {
		_outerHashCode = -1;
		_objectStoreOuterReference = null;
		ResolveState();
	}

	internal override void ResolveState()
	{
		Resets = false;
		ParseState analyzeMember = AnalyzeMember;
		switch (analyzeMember) {
			case ParseState.StatementName:
			{
				string name = Name;
				string result = string.Empty;
				int temp_3 = -1;
				ValueTextHelper.SplitTopLevelComma(ref name, ref result);
				result = result.Trim();
				result = result.Remove(0, 1);
				ValueTextHelper.SplitTopLevelComma(ref name, ref result);
				result = result.Trim();
				result = result.Remove(0, 1);
				// If parsing fails, TryParse writes 0, so the -1 default is replaced either way.
				int.TryParse(result, out temp_3);
				_outerHashCode = temp_3;
				Resets = false;
				AnalyzeMember = ParseState.OuterReference;
				break;
			}
			case ParseState.OuterReference:
			{
				_objectStoreOuterReference = GetState(_outerHashCode, CustomMembers) as PatternRecord;
				if (_objectStoreOuterReference != null) {
					Resets = true;
					AnalyzeMember = ParseState.ValuesFinished;
					break;
				}
				break;
			}
			case ParseState.ValuesFinished:
				Resets = true;
				break;
		}
	}
}
