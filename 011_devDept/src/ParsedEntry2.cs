using System.Collections.Generic;

internal sealed class StepRegionEntry : Element2 {
    public int index;
    public bool isFlagged;
    public CompositeStepEntity linkedItem;
    public StepRegionEntry(int id, string name, string text, Dictionary<int, Element2> entries, ref int position, bool strict) : base(id, name, text, entries, ref position, strict) {
        index = -1;
        isFlagged = false;
        linkedItem = null;
        Reset(entries, strict);
    }
    /// <summary>
    /// Steps through Initial, Parsed and Resolved: first parsing the text, then looking up the
    /// linked entry. Visited is true only once the link is found.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> entries, bool strict) {
        Visited = false;
        switch (Kind) {
        default:
            return;
        case ParseState2.Unparsed:
            string remaining = Text;
            string token = string.Empty;
            StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
            StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
            token = token.Trim();
            // Drops the leading character of the second field before parsing the number. An empty
            // field makes Remove throw, and a failed parse leaves index 0.
            token = token.Remove(0, 1);
            int.TryParse(token, out index);
            StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
            token = token.Trim();
            if (token == StringResources.GetString(923167562)) {
                isFlagged = true;
            } else {
                isFlagged = false;
            }
            Visited = false;
            Kind = ParseState2.Parsed;
            return;
        case ParseState2.Parsed:
            linkedItem = Element2.Find(index, entries) as CompositeStepEntity;
            // When the lookup fails, the entry stays Parsed, so a later Update retries it.
            if (linkedItem != null) {
                Visited = true;
                Kind = ParseState2.Resolved;
                return;
            }
            break;
        case ParseState2.Resolved:
            Visited = true;
            break;
        }
    }
}
