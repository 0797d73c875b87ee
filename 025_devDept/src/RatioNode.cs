/*
 * Takes a ratio from a parsed function call: from the first child with a given name when there are
 * children, otherwise from the call's own first value, and leaves -1 when no child matches.
 */
using System.Collections.Generic;

internal class RatioNode :
    ParsedRecord
{
    internal RatioNode(FunctionCall data, Dictionary<int, ParsedRecord> handles, ref int groupCodeOffset, bool checkOwner) : base(data.Index, data.Name, string.Empty, handles, ref groupCodeOffset, checkOwner)
    {
        if (data.Children.Count > 0)
        {
            foreach (FunctionCall child in data.Children)
            {
                if (child.Name == StringLookup.GetString(1159747681))
                {
                    this.Ratio = child.GetDouble(0, 0);
                    this.Source = null;
                    // Stops at the first matching child; later matches are ignored.
                    return;
                }
            }
        }
        else
        {
            this.Ratio = data.GetDouble(0, 0);
            this.Source = null;
        }
    }

    internal SourceRef Source;
    internal double Ratio = -1.0;
}
