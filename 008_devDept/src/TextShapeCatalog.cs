/// <summary>
/// Turns a sequence of ResourceSource into at most one ResourceRecord. Null or empty input gives
/// the shared empty list; otherwise acp builds one record over the whole sequence, titled and
/// described from the options.
/// </summary>
internal sealed class TextShapeCatalog : ISequenceConverter
{
    private readonly CatalogOptions options;

    public TextShapeCatalog() : this(new CatalogOptions())
    {
    }

    public TextShapeCatalog(CatalogOptions a)
    {
        // Options are held by reference, so setter calls made later change the output of later
        // MapToList calls.
        options = a ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984732392));
    }

    /// <summary>
    /// Shared instance built with default options.
    /// </summary>
    static readonly TextShapeCatalog instance = new TextShapeCatalog();

    public static TextShapeCatalog GetInstance()
    {
        return instance;
    }

    public System.Collections.Generic.IReadOnlyList<ResourceRecord> MapToList(System.Collections.Generic.IEnumerable<ResourceSource> a)
    {
        return a == null || !System.Linq.Enumerable.Any(a)
            ? EmptyCollections<ResourceRecord>.GetEmpty()
            : new System.Collections.Generic.List<ResourceRecord> { new ResourceRecord(new acp(a).nbx(options.GetTitle()), options.GetDescription()) };
    }

    public sealed class CatalogOptions : IDisplayInfo, ILevelCounter
    {
        /// <summary>
        /// The level starts at -1; the title and description start from the same resource ids that
        /// StreamWriterExtensions encodes into trueByte and falseByte.
        /// </summary>
        int level = -1;
        string title = ResourceStrings.GetString(984740881);
        string description = ResourceStrings.GetString(984734448);

        public CatalogOptions()
        {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetLevel()
        {
            return level;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetLevel(int a)
        {
            level = a;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetTitle()
        {
            return title;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetTitle(string a)
        {
            title = a;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetDescription()
        {
            return description;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetDescription(string a)
        {
            description = a;
        }
    }
}
