/// <summary>
/// Holds a list of CartesianPointData that is either resolved from entity text or given directly.
/// Reset moves through three states. The first pass parses reference numbers from Text, a later
/// pass looks them up in the shared element dictionary, and once any point is found the entry stays
/// resolved. WriteReport writes every point before this entity and lists the ids those writes
/// return.
/// </summary>
internal sealed class IndexListEntry : Element2
{
    private string label;
    public System.Collections.Generic.List<int> indices;
    public System.Collections.Generic.List<CartesianPointData> items;
    internal IndexListEntry(int id, string name, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int counter, bool flag) : base(id, name, text, elements, ref counter, flag)
    {
        indices = null;
        this.Reset(elements, flag);
    }
    public IndexListEntry(System.Collections.Generic.List<CartesianPointData> points)
    {
        // Copies the caller's points into a new list, so later changes to the caller's list do not
        // reach this entry.
        items = new System.Collections.Generic.List<CartesianPointData>();
        foreach (CartesianPointData point in points)
        {
            items.Add(point);
        }
    }
    public string GetLabel()
    {
        return label;
    }
    public void SetLabel(string value)
    {
        label = value;
    }
    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool flag)
    {
        Visited = false;
        string token;
        int index = 0;
        int parsed = 0;
        int openIndex = 0;
        int reference = 0;
        ParseState2 state = this.Kind;
        switch (state)
        {
            case ParseState2.Unparsed:
                {
                    string source = this.Text;
                    openIndex = source.IndexOf(StringResources.GetString(923163388));
                    int closeIndex = source.IndexOf(StringResources.GetString(923163380));
                    indices = new System.Collections.Generic.List<int>();
                    string remaining = source.Substring(openIndex + 1, closeIndex - openIndex - 1);
                    token = string.Empty;
                    parsed = -1;
                    while (remaining.Length > 0)
                    {
                        // Each call is expected to cut the next token off remaining; the loop ends
                        // only when remaining is empty.
                        StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                        token = token.Trim();
                        // Drops each token's first character before parsing, so a token such as
                        // #12 yields 12; a token that still fails to parse is stored as -1.
                        token = token.Remove(0, 1);
                        if (int.TryParse(token, out parsed))
                        {
                            reference = parsed;
                        }
                        else
                        {
                            reference = -1;
                        }

                        indices.Add(reference);
                    }

                    Visited = false;
                    this.Kind = ParseState2.Parsed;
                    break;
                }

            case ParseState2.Parsed:
                {
                    // Rebuilds items on every Parsed pass; because the cast uses as, any lookup
                    // that is not a CartesianPointData adds null.
                    items = new System.Collections.Generic.List<CartesianPointData>();
                    for (index = 0; index < indices.Count; index++)
                    {
                        parsed = indices[index];
                        CartesianPointData point = Element2.Find(parsed, elements) as CartesianPointData;
                        items.Add(point);
                    }

                    // With no items, the state stays Parsed and Visited stays false, so the next
                    // Reset tries the lookup again.
                    if (items.Count > 0)
                    {
                        Visited = true;
                        this.Kind = ParseState2.Resolved;
                    }

                    break;
                }

            case ParseState2.Resolved:
                {
                    Visited = true;
                    break;
                }
        }
    }
    public int WriteReport(StepExporter exporter)
    {
        string line;
        System.Collections.Generic.List<int> references = new System.Collections.Generic.List<int>();
        int reference;
        string list;
        foreach (CartesianPointData point in items)
        {
            reference = 0;
            reference = CartesianPointData.Write(point.GetPoint(), exporter);
            references.Add(reference);
        }

        line = string.Empty;
        // WriteEntity returns this entity's id and fills line with its start; the reference list
        // and the closing text are appended before the single WriteLine.
        int id = exporter.WriteEntity(StringResources.GetString(923166364), ref line);
        list = string.Empty;
        StepValueHelper.AppendEntityReferences(references, ref list);
        line = line + list;
        line = line + StringResources.GetString(923167892);
        exporter.GetWriter().WriteLine(line);
        return id;
    }
}
