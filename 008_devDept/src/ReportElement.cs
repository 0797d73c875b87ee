/*
 * Holds one report element's inputs and derived layout values. The constructor checks its
 * arguments, clips the metrics bounds to the theme bounds, and computes the two extents and an
 * ExtentTransform from the result. Most getters return stored values or forward to the
 * ReportModel. The nested GroupingView reads the same owner's model and provider.
 */
using System;
using System.Collections.Generic;

internal sealed class ReportElement
{
    internal readonly ContentProvider Provider;
    internal readonly ComponentKind Host;
    private readonly Lazy<string> name;
    private readonly ValueDictionary options;
    private readonly int capacity;
    private readonly Drawable metrics;
    private readonly Viewport2 theme;
    private readonly ReportModel model;
    private readonly LayoutOrientation orientation;
    private readonly double primaryExtent;
    private readonly double secondaryExtent;
    private readonly ExtentTransform transform;
    private readonly GroupingView grouping;

    internal ReportElement(
      int capacity,
      ValueDictionary options,
      Viewport2 theme,
      Drawable metrics,
      LayoutOrientation orientation,
      ReportModel model,
      ContentProvider provider,
      ComponentKind host)
    {
      // Capacity must be at least 1; zero or a negative value throws before any field is set.
      if (capacity <= 0)
        throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984730092), ResourceStrings.GetString(984730081));
      this.options = options ?? throw new ArgumentNullException(ResourceStrings.GetString(984730042));
      this.capacity = capacity;
      this.theme = theme;
      this.metrics = metrics;
      this.orientation = orientation;
      this.model = model;
      // Building the name is deferred until the first GetName call, and the result is then cached
      // for the life of this element.
      this.name = new Lazy<string>(new Func<string>(this.CreateName));
      System.Nullable<PdfRectangle> nullable = BoundsHelper.Intersect(theme.GetBounds(), metrics.GetBounds());
      // When Intersect returns no value, the full metrics bounds are used instead of the
      // intersection.
      PdfRectangle bounds = nullable.HasValue ? nullable.GetValueOrDefault() : metrics.GetBounds();
      // Vertical orientation measures the primary extent along the height, and otherwise along the
      // width. For bounds 100 wide and 40 high, vertical gives primary 40 and secondary 100, and
      // horizontal gives the reverse.
      this.primaryExtent = orientation.IsVertical() ? bounds.GetHeight() : bounds.GetWidth();
      this.secondaryExtent = orientation.IsVertical() ? bounds.GetWidth() : bounds.GetHeight();
      ExtentTransform extentTransform = ExtentTransformFactory.Create(bounds);
      this.transform = extentTransform;
      this.grouping = new GroupingView(this, provider);
      this.Provider = provider;
      // The host is checked last, so a null host throws only after the other fields and the
      // grouping view are set up.
      this.Host = host ?? throw new ArgumentNullException(ResourceStrings.GetString(984730031));
    }

    public ValueDictionary GetOptions() => this.options;

    public int GetCapacity() => this.capacity;

    public Drawable GetMetrics() => this.metrics;

    public Viewport2 GetTheme() => this.theme;

    internal ReportModel GetModel() => this.model;

    public LayoutOrientation GetOrientation() => this.orientation;

    /// <summary>
    /// Returns an empty array when there is no model or the model returns no elements, so callers
    /// can iterate without null checks.
    /// </summary>
    public IReadOnlyList<ShapeElement> GetElements() => this.GetModel()?.GetElements() ?? new ShapeElement[0];

    public string GetName() => this.name.Value;

    public double GetPrimaryExtent() => this.primaryExtent;

    public double GetSecondaryExtent() => this.secondaryExtent;

    public ExtentTransform GetTransform() => this.transform;

    public int GetCount() => this.GetModel().GetCount();

    public IReadOnlyList<ExportBase> GetStyles() => this.GetModel().GetStyles();

    [Preserve]
    public GroupingView Grouping => this.grouping;

    private static string BuildName(ReportModel model)
    {
      // A null model or a null element list gives an empty name. Otherwise labels are joined with
      // no separator, so labels A and B give AB.
      if (model?.GetElements() == null)
        return string.Empty;
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      for (int index = 0; index < model.GetElements().Count; ++index)
        stringBuilder.Append(model.GetElements()[index].GetLabel());
      return stringBuilder.ToString();
    }

    public System.Collections.Generic.IEnumerable<ResourceSource> EnumerateItems() => this.EnumerateItems(ElementConverters.GetDefault());

    /// <summary>
    /// A null converter falls back to the default converter, the same one the parameterless
    /// overload uses.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ResourceSource> EnumerateItems(ElementConverter converter) => (converter ?? ElementConverters.GetDefault()).Convert(this.GetElements());

    public IReadOnlyList<LabelItem> BuildLayout() => LabelLayout.CreateLabelItems(this, this.Host, this.Provider);

    public System.Collections.Generic.IEnumerable<AuxiliaryItem> GetAuxiliaryItems() => this.GetModel().GetAuxiliaryItems();

    public IReadOnlyList<RenderedElement> GetTreeNodes() => this.GetModel().GetTreeNodes();

    private string CreateName() => ReportElement.BuildName(this.GetModel());

    public sealed class GroupingView
    {
      private readonly ReportElement owner;
      private readonly ContentProvider provider;

      internal GroupingView(ReportElement owner, ContentProvider provider)
      {
        this.owner = owner;
        this.provider = provider;
      }

      public IReadOnlyList<EntryGroup> GetBindings() => this.owner.GetModel()?.GetEntryGroups() ?? new System.Collections.Generic.List<EntryGroup>();

      public System.Collections.Generic.IEnumerable<FontFaceInfo> GetSeries() => this.provider.GetFontFaces();

      public System.Collections.Generic.IReadOnlyDictionary<string, IReadOnlyList<GroupedElement>> GetGroupedItems()
      {
        System.Collections.Generic.List<GroupedElement> items = new System.Collections.Generic.List<GroupedElement>();
        this.CollectItems(this.owner.GetModel()?.GetTreeNodes(), ref items);
        // Items are grouped by GetGroupKey, and each list keeps the order in which the depth-first
        // walk found its items.
        return System.Linq.Enumerable.ToDictionary<System.Linq.IGrouping<string, GroupedElement>, string, IReadOnlyList<GroupedElement>>(System.Linq.Enumerable.GroupBy<GroupedElement, string>(items, m => m.GetGroupKey()), g => g.Key, g => System.Linq.Enumerable.ToList<GroupedElement>(g));
      }

      private void CollectItems(
        IReadOnlyList<RenderedElement> nodes,
        ref System.Collections.Generic.List<GroupedElement> items)
      {
        if (nodes == null || nodes.Count == 0)
          return;
        foreach (RenderedElement node in nodes)
        {
          // A node whose type name matches is collected and its children are not visited. Any
          // other node is searched through its children, so matches nested under a match are never
          // collected.
          if (node.GetTypeName() == ResourceStrings.GetString(984730101))
          {
            items.Add(new GroupedElement(node, this.owner.Host));
          }
          else
          {
            if (node.GetChildren()?.Count > 0)
              this.CollectItems(node.GetChildren(), ref items);
          }
        }
      }
    }
}
