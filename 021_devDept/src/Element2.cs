/// <summary>
/// A parsed element that registers itself by id in a shared table, which later lookups resolve
/// against.
/// </summary>
internal class Element2
{
    internal string valueUnit = string.Empty;
    public string label;
    internal global::ParseState state;
    public int id;
    protected string typeName;
    public string prefix;
    protected string text;
    protected bool resolved;
    protected global::System.Collections.Hashtable elements;
    private global::CompositeEntry context;
    public global::NodeGroup group;
    internal static int nextId;
    public double[] values;
    internal bool hasValues;
    internal Element2()
    {
    }

    static Element2()
    {
    }

    /// <summary>
    /// Text starting with either of two markers has its first value split off into the prefix, and
    /// the rest is kept as the text. Otherwise the untrimmed text is kept and the prefix is empty.
    /// </summary>
    internal Element2(int id, string typeName, string text, global::System.Collections.Hashtable elements)
    {
        this.state = (global::ParseState)0;
        this.id = id;
        this.typeName = typeName;
        string trimmed = text.Trim();
        if (trimmed.IndexOf(global::StringResolver.Lookup(966135370)) == 0 || trimmed.IndexOf(global::StringResolver.Lookup(966184104)) == 0)
        {
            string extracted = string.Empty;
            global::ValueTextHelper.ExtractNextValue(ref trimmed, ref extracted);
            this.prefix = extracted;
            this.text = trimmed;
        }
        else
        {
            this.text = text;
            this.prefix = string.Empty;
        }
        this.resolved = false;
        this.elements = null;
        // An id of -1 asks for an automatic id taken from the static counter, which is decremented
        // first and is not thread-safe.
        if (this.id == -1)
        {
            this.id = global::Element2.nextId = global::Element2.nextId - 1;
        }
        // If the id is already taken, the first element registered under it stays in the table,
        // and this instance is not reachable by id.
        if (!elements.Contains((object)this.id))
        {
            elements.Add((object)this.id, (object)this);
        }
        this.elements = elements;
    }

    public bool TryGetId(ref int result)
    {
        if (this.id != -1)
        {
            result = this.id;
            return true;
        }
        return false;
    }

    internal virtual void ResolveState()
    {
        this.resolved = false;
    }

    protected internal Element2 FindElement(int elementId, global::System.Collections.Hashtable table)
    {
        Element2 found = null;
        // Negative ids are never looked up, so elements with automatic ids cannot be found through
        // this method.
        if (elementId < 0)
        {
            return found;
        }
        found = table[(object)elementId] as Element2;
        return found;
    }

    internal void Configure(global::ConfigRecord record)
    {
    }

    internal virtual void AddChild(global::Element2 child)
    {
    }

    internal virtual void SetContext(global::CompositeEntry context)
    {
        this.context = context;
    }

    internal virtual void Traverse(global::NodeGroup group)
    {
        this.group = group;
    }

    /// <summary>
    /// Copies exactly the first three values, so the input array must have at least three entries.
    /// </summary>
    internal virtual void ApplyValues(double[] values, string unit)
    {
        this.hasValues = true;
        this.values = new double[3];
        this.values[0] = values[0];
        this.values[1] = values[1];
        this.values[2] = values[2];
        this.valueUnit = unit;
    }

    /// <summary>
    /// The caller supplies an array of at least three entries. ApplyValues must have run first, or
    /// values is null.
    /// </summary>
    public void GetValues(ref double[] result, ref string unit)
    {
        result[0] = this.values[0];
        result[1] = this.values[1];
        result[2] = this.values[2];
        unit = this.valueUnit;
    }

    /// <summary>
    /// Collapses a knot vector into (value, multiplicity) pairs. The last knot is compared with the
    /// first one, so the list is treated as cyclic. For example, [0,0,1,1] gives (0,2) and (1,2).
    /// An empty list adds nothing, and a list of all equal knots adds nothing either, because the
    /// run never ends.
    /// </summary>
    internal void CollectKnots(global::System.Collections.Generic.List<double> knots, ref global::System.Collections.Generic.List<global::KnotEntry> entries)
    {
        int count = knots.Count;
        int multiplicity = 0;
        for (int index = 0; index < count; index++)
        {
            double current = knots[index];
            double next;
            if (index == count - 1)
            {
                next = knots[0];
            }
            else
            {
                next = knots[index + 1];
            }
            if (current == next)
            {
                multiplicity++;
            }
            else
            {
                multiplicity++;
                global::KnotEntry entry;
                entry = new global::KnotEntry();
                entry.lkq = current;
                entry.lkr = multiplicity;
                entries.Add(entry);
                multiplicity = 0;
            }
        }
    }
}
