/*
 * Reads a ratio, a layer name and a source index from argument 0 of a step. Later it resolves that
 * index against the parsed records to set Source.
 */
using System.Collections.Generic;
using Xbim.Common;

namespace devDept.Eyeshot
{
	internal sealed class ReferenceResolver : RatioNode
	{
		internal string LayerName;

		private int sourceIndex = -1;

		internal ReferenceResolver(FunctionCall sourceStep, Dictionary<int, ParsedRecord> routesFound, ref int numSteps, bool oldReadRules)
			: base(sourceStep, routesFound, ref numSteps, oldReadRules)
		{
			Ratio = sourceStep.GetDouble(0, 0);
			LayerName = sourceStep.GetArgument(0);
			// Ratio, LayerName and the index all read argument 0.
			sourceIndex = sourceStep.GetInt(0, 0);
		}

		internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool force)
		{
			ParsedRecord parsedRecord = FindByIndex(sourceIndex, records);
			if (parsedRecord != null)
			{
				// Source stays unchanged when the index is not found; the as-cast sets it to null
				// when the record is not a SourceRef.
				Source = parsedRecord as SourceRef;
			}
		}
	}
}
