/*
 * Parses a list of element references from raw record text and resolves them in stages, then
 * gathers the resolved shapes and their flags. Each Reset call advances Kind by one step. The
 * Unparsed step reads the ids between two markers into Indices, the Parsed step looks each id up
 * in the id map, and the Resolved step only marks the object as visited. CollectEntities reads the
 * references list built by the Parsed step.
 */
using System.Collections.Generic;

internal sealed class BoundaryProvider : Element2
{
    public List<int> Indices;
    private List<Element2> references;

    public BoundaryProvider(int id, string typeName, string entityType, Dictionary<int, Element2> referIdsList, ref int resRelCount, bool bSetUp)
        : base(id, typeName, entityType, referIdsList, ref resRelCount, bSetUp)
    {
        // Reset runs immediately, so the first parsing step already happens during construction.
        Indices = null;
        Reset(referIdsList, bSetUp);
    }

    /// <summary>
    /// Builds a provider straight from ids, keeping their order and any duplicates.
    /// </summary>
    public BoundaryProvider(params int[] ids)
    {
        Indices = new List<int>();
        foreach (int item in ids) {
            Indices.Add(item);
        }
    }

    internal override void Reset(Dictionary<int, Element2> referIdsList, bool bSetUp)
    {
        Visited = false;
        string subEntityStr;
        int attrListCounter;
        string rawEntityStr;
        int pos1;
        int intValue;
        ParseState2 state = Kind;

        switch (state) {
            case ParseState2.Unparsed:
                rawEntityStr = Text;
                // pos1 and pos2End locate two marker strings, and the text strictly between them
                // is the reference list. If the first marker is missing, Indices stays empty.
                pos1 = rawEntityStr.IndexOf(StringResources.GetString(923163388));
                int pos2End = rawEntityStr.IndexOf(StringResources.GetString(923163380));

                Indices = new List<int>();

                if (pos1 != -1) {
                    string att = rawEntityStr.Substring(pos1 + 1, pos2End - pos1 - 1);

                    subEntityStr = string.Empty;
                    int referenceValue = -1;

                    /*split referenced attributes and get their IDs*/
                    while (att.Length > 0) {
                        // Each pass cuts the next top-level item off att, trims it and drops its
                        // first character. An item whose remaining text is 12 adds 12, and any
                        // non-numeric remainder adds -1.
                        StepValueHelper.SplitTopLevelComma(ref att, ref subEntityStr);
                        subEntityStr = subEntityStr.Trim();
                        subEntityStr = subEntityStr.Remove(0, 1);
                        if (int.TryParse(subEntityStr, out referenceValue)) {
                            intValue = referenceValue;
                        } else {
                            intValue = -1;/*null reference*/
                        }
                        Indices.Add(intValue);
                    }
                }

                Visited = false;
                Kind = ParseState2.Parsed;
                break;

            case ParseState2.Parsed:
                // Whatever Find returns for each index is added, so references keeps the same
                // count and order as Indices.
                references = new List<Element2>();
                for (attrListCounter = 0; attrListCounter < Indices.Count; attrListCounter++) {
                    /*reference object*/
                    Element2 referenceObject = Element2.Find(Indices[attrListCounter], referIdsList);
                    references.Add(referenceObject);
                }

                // With no indices the state stays Parsed, so a later Reset tries again.
                if (references.Count > 0) {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                break;

            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    /// <summary>
    /// Each reference is tested both as a section and as a shape. A section with a target adds that
    /// target and its primary flag, and a shape adds itself and its flag, so shapes and flags grow
    /// in step. flags is appended to, never cleared.
    /// </summary>
    internal void CollectEntities(out ElementShape[] shapes, ref List<bool> flags)
    {
        int i;
        SectionRecord section;
        ElementShape shape;
        int nbObjects = references.Count;

        List<ElementShape> collected = new List<ElementShape>(nbObjects);

        for (i = 0; i < nbObjects; i++) {
            section = references[i] as SectionRecord;
            if (null != section && null != section.Target) {
                collected.Add(section.Target);
                flags.Add(section.IsPrimary);
            }

            shape = references[i] as ElementShape;
            if (null != shape) {
                collected.Add(shape);
                flags.Add(shape.isFlagged);
            }
        }

        shapes = collected.ToArray();
    }
}
