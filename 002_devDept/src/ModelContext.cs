/*
 * Bundles the data for one indexed item: a PDF dictionary, geometry with its size captured as
 * scale values, layout, settings, a body object, shared tables and options. Most list queries
 * forward to the body object. GetText builds its string once, on first use, by concatenating the
 * text of each body entry. The nested ModelAccessor shares the owner's body and tables. It exposes
 * annotations and tables, and it collects matching feature nodes from the body's tree, keyed by a
 * value each item supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class ModelContext
{
    private readonly ta tables;
    internal readonly IPersistentStore Options;
    private readonly Lazy<string> text;
    private readonly PdfDictionary document;
    private readonly int index;
    private readonly ValueHolder layout;
    private readonly PaperSize2 geometry;
    private readonly sl body;
    private readonly ceg settings;
    private readonly double scaleX;
    private readonly double scaleY;
    private readonly PaperSize bounds;
    private readonly ModelAccessor accessor;

    internal ModelContext(int index, PdfDictionary document, PaperSize2 geometry, ValueHolder layout, ceg settings, sl body, ta tables, IPersistentStore options)
    {
        // Index must be 1 or more; zero or a negative value throws.
        if (index <= 0)
        {
            throw new ArgumentOutOfRangeException(StringTable.plg(-908907947), StringTable.plg(-908907960));
        }

        // Only document and options are checked for null. Geometry is dereferenced a few lines
        // later, so it must be non-null too.
        this.document = document ?? throw new ArgumentNullException(StringTable.plg(-908907869));
        this.index = index;
        this.geometry = geometry;
        this.layout = layout;
        this.settings = settings;
        this.body = body;
        // Lazy defers the text scan to the first GetText call, and the string is then cached for
        // the life of this object.
        text = new Lazy<string>(ComputeText);
        // Scale values are the geometry's width and height as read at construction; later changes
        // to the geometry are not seen.
        scaleX = geometry.GetSize().Width;
        scaleY = geometry.GetSize().Height;
        bounds = yf.iza(geometry.GetSize());
        accessor = new ModelAccessor(this, tables);
        this.tables = tables;
        Options = options ?? throw new ArgumentNullException(StringTable.plg(-908907882));
    }

    public PdfDictionary GetDocument()
    {
        return document;
    }

    public int GetIndex()
    {
        return index;
    }

    public ValueHolder GetLayout()
    {
        return layout;
    }

    public PaperSize2 GetGeometry()
    {
        return geometry;
    }

    internal sl GetBody()
    {
        return body;
    }

    public ceg GetSettings()
    {
        return settings;
    }

    public IReadOnlyList<Annotation2> GetEntries()
    {
        // A null body or a null entry list yields an empty array. GetCount, GetChildren,
        // GetSegments and GetFeatures instead require a non-null body.
        return GetBody()?.hsi() ?? new Annotation2[0];
    }

    public string GetText()
    {
        return text.Value;
    }

    public double GetScaleX()
    {
        return scaleX;
    }

    public double GetScaleY()
    {
        return scaleY;
    }

    public PaperSize GetBounds()
    {
        return bounds;
    }

    public int GetCount()
    {
        return GetBody().hsk();
    }

    public IReadOnlyList<IReportExporter> GetChildren()
    {
        return GetBody().hsh();
    }

    [NonLocalized]
    public ModelAccessor Accessor
    {
        get { return accessor; }
    }

    private static string BuildText(sl body)
    {
        if (body?.hsi() == null)
        {
            return string.Empty;
        }

        var builder = new StringBuilder();
        for (int i = 0; i < body.hsi().Count; i++)
        {
            builder.Append(body.hsi()[i].hio());
        }
        return builder.ToString();
    }

    public IEnumerable<SourceRow> Enumerate()
    {
        return Enumerate(bvr.woj());
    }

    public IEnumerable<SourceRow> Enumerate(IRowConverter converter)
    {
        // A null converter falls back to the same default that the parameterless overload uses.
        return (converter ?? bvr.woj()).ConvertRows(GetEntries());
    }

    public IReadOnlyList<aev> GetViews()
    {
        return ayu.pww(this, Options, tables);
    }

    public IEnumerable<IInfoReader> GetSegments()
    {
        return GetBody().hsl();
    }

    public IReadOnlyList<LicensedNode> GetFeatures()
    {
        return GetBody().hsm();
    }

    private string ComputeText()
    {
        return BuildText(GetBody());
    }

    public sealed class ModelAccessor
    {
        private readonly ModelContext owner;
        private readonly ta tables;

        internal ModelAccessor(ModelContext owner, ta tables)
        {
            this.owner = owner;
            this.tables = tables;
        }

        public IReadOnlyList<FilterableList> GetAnnotations()
        {
            return owner.GetBody()?.hsj() ?? new List<FilterableList>();
        }

        public IEnumerable<ahx> GetTables()
        {
            return tables.htz();
        }

        public IReadOnlyDictionary<string, IReadOnlyList<bfx>> GroupByLayer()
        {
            var items = new List<bfx>();
            Collect(owner.GetBody()?.hsm(), ref items);
            // Items with equal keys end up in one list, in collection order. A null key would make
            // ToDictionary throw.
            return items
                .GroupBy(item => item.snx())
                .ToDictionary(group => group.Key, group => (IReadOnlyList<bfx>)group.ToList());
        }

        private void Collect(IReadOnlyList<LicensedNode> nodes, ref List<bfx> items)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            foreach (LicensedNode node in nodes)
            {
                // A node whose type matches the string-table value becomes an item, and its
                // children are not searched. Any other node with children is searched recursively,
                // depth first.
                if (node.lpq() == StringTable.plg(-908907940))
                {
                    items.Add(new bfx(node, owner.Options));
                }
                else if (node.lpt()?.Count > 0)
                {
                    Collect(node.lpt(), ref items);
                }
            }
        }
    }
}
