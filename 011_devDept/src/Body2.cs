/*
 * Resolves a record's text into a link to one of three element kinds held in a shared id-keyed
 * dictionary. Reset works as a small state machine driven by Kind. An Unparsed call reads a
 * reference id out of Text, a Parsed call looks that id up and stores the element in the field
 * that matches its type, and a Resolved call only sets Visited. Each call moves at most one state,
 * so callers repeat Reset to go from text to a resolved link; the constructor makes the first
 * call.
 */
using System.Collections.Generic;

internal sealed class Body2 : Element2
{
    private int referenceId;
    internal PairReference ShapeNode;
    internal IndexPairRecord ModelNode;
    internal EntityReferenceStep ThemeNode;

    internal Body2(int id, string name, string text, Dictionary<int, Element2> db, ref int versionCounter, bool s)
        : base(id, name, text, db, ref versionCounter, s)
    {
        // -1 means no id has been read yet; the three node fields stay null until a Parsed pass
        // finds a matching element.
        referenceId = -1;
        ShapeNode = null;
        ModelNode = null;
        ThemeNode = null;
        Reset(db, s);
    }

    internal override void Reset(Dictionary<int, Element2> db, bool s)
    {
        Visited = false;
        string value;
        Element2 element;
        string text;
        ParseState2 state = Kind;
        switch (state)
        {
            default:
                return;
            case ParseState2.Unparsed:
                text = Text;
                value = string.Empty;
                int first = -1;
                int second = -1;
                // Both helpers advance text, and only the field left in value after the comma
                // split is parsed.
                StepValueHelper.ReadOptionalValue(ref text, ref value);
                StepValueHelper.SplitTopLevelComma(ref text, ref value);
                value = value.Trim();
                // Drops the first character of the trimmed field so only the digits reach
                // int.TryParse; a field such as "#12" gives 12.
                value = value.Remove(0, 1);
                int.TryParse(value, out first);
                referenceId = first;
                // A failed parse also yields 0, so a zero or non-numeric first field falls back to
                // the next comma field.
                if (referenceId == 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref text, ref value);
                    value = value.Trim();
                    value = value.Remove(0, 1);
                    int.TryParse(value, out second);
                    referenceId = second;
                }
                Visited = false;
                Kind = ParseState2.Parsed;
                return;
            case ParseState2.Parsed:
                element = Element2.Find(referenceId, db);
                // Types are compared exactly, so a subclass of any of the three kinds matches no
                // branch.
                if (element.GetType() == typeof(PairReference))
                {
                    ShapeNode = Element2.Find(referenceId, db) as PairReference;
                    ModelNode = null;
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                if (element.GetType() == typeof(EntityReferenceStep))
                {
                    ThemeNode = Element2.Find(referenceId, db) as EntityReferenceStep;
                    ShapeNode = null;
                    ModelNode = null;
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                if (element.GetType() == typeof(IndexPairRecord))
                {
                    ModelNode = Element2.Find(referenceId, db) as IndexPairRecord;
                    ShapeNode = null;
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                // With no matching type, Kind stays Parsed and Visited stays false, so a later
                // Reset tries the lookup again.
                break;
            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }
}
