using System;
using System.Collections.Generic;

internal sealed class IndexedSection : Element2
{
    private System.Collections.Generic.List<int> indices;

    public System.Collections.Generic.List<Element2> Sections;

    public IndexedSection(int h, string k, string v, System.Collections.Generic.Dictionary<int, Element2> d, ref int LastH, bool IsNewA2010SummaryInfoAtom) : base(h, k, v, d, ref LastH, IsNewA2010SummaryInfoAtom)
    {
        this.indices = null;
        // The constructor runs one resolution step right away, using the current Kind.
        this.Reset(d, IsNewA2010SummaryInfoAtom);
    }

    internal void GetSections(ref System.Collections.Generic.List<Element2> container)
    {
        // This hands out the list itself, not a copy, and it stays null until references have been
        // resolved.
        container = this.Sections;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> l, bool cIsNewA2010SummaryInfoAtom)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                var chParse = this.Text;
                // The list of references lies between these two markers; if either is missing,
                // IndexOf returns -1 and Substring receives bad bounds.
                int endHPos = chParse.IndexOf(StringResources.GetString(923163388));
                int endPos = chParse.IndexOf(StringResources.GetString(923163380));
                this.indices = new System.Collections.Generic.List<int>();
                var h = chParse.Substring(endHPos + 1, endPos - endHPos - 1);
                string av = string.Empty;
                int vResult = -1;
                // Each pass splits off one top-level comma item, so the loop ends once h has been
                // used up.
                while (h.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref h, ref av);
                    av = av.Trim();
                    // The first character of each item is dropped before parsing; an empty item
                    // makes Remove throw.
                    av = av.Remove(0, 1);
                    // Items that do not parse as integers are stored as -1 so that positions stay
                    // aligned with the source list.
                    this.indices.Add(int.TryParse(av, out vResult) ? vResult : -1);
                }
                this.Visited = false;
                // Parsing and lookup take place on separate calls: this call only moves the state
                // to Parsed, and a later call builds Sections.
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                // Sections is rebuilt on each Parsed call, and the lookup result for every index
                // is added as returned.
                this.Sections = new System.Collections.Generic.List<Element2>();
                for (int i = 0; i < this.indices.Count; i++)
                {
                    int newIndex = this.indices[i];
                    Element2 felement = Element2.Find(newIndex, l);
                    this.Sections.Add(felement);
                }
                // With no references the state stays Parsed and Visited stays false, so a later
                // call will try to resolve again.
                if (this.Sections.Count > 0)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
            default:
                break;
        }
    }
}
