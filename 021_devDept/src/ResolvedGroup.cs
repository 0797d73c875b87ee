/*
 * A parsed element that names one target list element and a set of flag references by id.
 * ResolveState follows the same Initial, Parsed, Resolved steps as other Element2 types. Initial
 * parses the target id and the child id list from the line text. Parsed looks them up, and only a
 * found target moves the element to Resolved; the children may still be partial.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ResolvedGroup : Element2
{
    internal ComponentListParser target;
    internal List<FlagReference> children;

    private int targetId;
    private List<int> childIds;

    internal ResolvedGroup(int id, string typeName, string lineFragment, Hashtable pm) :
        base(id, typeName, lineFragment, pm)
    {
        targetId = -1;
        target = null;
        children = new List<FlagReference>();
        childIds = null;

        ResolveState();
    }

    internal override void ResolveState()
    {
        IsResolved = false;

        switch (State)
        {
            case ParseState.Initial:
                string temp = LineFragment;
                string str2 = string.Empty;
                ValueTextHelper.SplitTopLevelComma(ref temp, ref str2);

                str2 = str2.Trim();
                // The first character of the field is dropped before parsing, and an id that fails
                // to parse becomes -1.
                str2 = str2.Remove(0, 1);

                int i_p1;
                if (Int32.TryParse(str2, out i_p1))
                {
                    targetId = i_p1;
                }
                else
                {
                    targetId = -1;
                }

                int index = temp.IndexOf(StringResolver.Lookup(966134208));
                // Characters are dropped from the front until the looked-up text no longer occurs,
                // which cuts everything up to the first character of its last occurrence.
                while (index > -1)
                {
                    temp = temp.Remove(0, 1);
                    index = temp.IndexOf(StringResolver.Lookup(966134208));
                }

                index = temp.IndexOf(StringResolver.Lookup(966134232));
                // Then the first character of each occurrence of the second looked-up text is
                // removed wherever it is.
                while (index > -1)
                {
                    temp = temp.Remove(index, 1);
                    index = temp.IndexOf(StringResolver.Lookup(966134232));
                }

                childIds = new List<int>();

                while (temp.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref temp, ref str2);

                    str2 = str2.Trim();
                    str2 = str2.Remove(0, 1);
                    // An unparsable child id is kept as -1, so the list keeps one entry per field.
                    if (Int32.TryParse(str2, out i_p1))
                    {
                        int x = i_p1;
                        childIds.Add(x);
                    }
                    else
                    {
                        int x = -1;
                        childIds.Add(x);
                    }
                }

                IsResolved = false;
                State = ParseState.Parsed;
                break;
            case ParseState.Parsed:

                // A target that exists but is not a ComponentListParser counts as not found.
                target = FindElement(targetId, ElementTable) as ComponentListParser;

                // Children are rebuilt on every pass through Parsed, so repeated passes before the
                // target resolves do not add the same child again.
                children.Clear();
                for (int j = 0; j < childIds.Count; j++)
                {
                    int childId = childIds[j];

                    FlagReference pj =
                        FindElement(childId, ElementTable) as FlagReference;
                    // Ids with no matching FlagReference, including -1, are skipped, so children
                    // can be shorter than childIds.
                    if (pj != null)
                    {
                        children.Add(pj);
                    }
                }

                if (target != null)
                {
                    IsResolved = true;
                    State = ParseState.Resolved;
                }

                break;
            case ParseState.Resolved:
                IsResolved = true;
                break;
        }
    }
}
