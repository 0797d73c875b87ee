/*
 * Built from a ConfigRecord whose ffr(0, 0) gives the index and ffo(0) the name; ResolveState
 * looks up that index with lqf and, when found, casts it to ReferenceEntity and resolves that
 * child at once.
 */
using System.Collections;

internal sealed class NestedSectionReference : Element2
{
    internal ReferenceEntity childSection;
    private string name;
    private int sectionIndex = -1;

    internal NestedSectionReference(ConfigRecord record, Hashtable table)
        : base(record.ffa, record.fez, string.Empty, table)
    {
        sectionIndex = record.ffr(0, 0);
        name = record.ffo(0);
    }

    internal override void ResolveState()
    {
        Element2 found = lqf(sectionIndex, lpx);
        if (found != null)
        {
            childSection = found as ReferenceEntity;
            childSection.ResolveState();
        }
    }
}
