/*
 * Represents a page node that adds a kind, name, description, an optional rectangle and a list of
 * feature names to the base node data. The constructor passes the shared data to the base with a
 * fixed true flag. It stores a null feature list as an empty one. Each HasFeature check scans that
 * list.
 */
using System.Collections.Generic;

internal sealed class PageSheet : LicensedNode
{
    public enum PageKind
    {
        Unknown,
        Pagination,
        Layout,
        Page,
        Background
    }

    private readonly PageKind kind;
    private readonly string name;
    private readonly string description;

    private readonly PdfRectangle? mode;

    private IReadOnlyList<PdfName> features;

    internal PageSheet(int handle, PdfName type, PdfDictionary values, string path, string linetypeName, string layerName, string colorName,
            PageKind kind, string name, string description, PdfRectangle? mode,
        IReadOnlyList<PdfName> features, IReadOnlyList<LicensedNode> nodes, IReadOnlyList<Annotation2> annotations,
        IReadOnlyList<FilterableList> lists, IReadOnlyList<IInfoReader> readers, int ownerHandle) :
        base(handle, type, values, path, linetypeName, layerName, colorName, true, nodes, annotations, lists, readers, ownerHandle)
    {
        this.kind = kind;
        this.name = name;
        this.description = description;
        this.mode = mode;

        // A sheet built without features therefore gets an empty list and reports false for every
        // feature check.
        SetFeatures(features ?? EmptyArray<PdfName>.Get());
    }

    public PageKind GetKind()
    {
        return this.kind;
    }

    public string GetName()
    {
        return this.name;
    }

    public string GetDescription()
    {
        return this.description;
    }

    public PdfRectangle? GetMode()
    {
        return this.mode;
    }

    public IReadOnlyList<PdfName> GetFeatures()
    {
        return this.features;
    }

    public void SetFeatures(IReadOnlyList<PdfName> value)
    {
        this.features = value;
    }

    public bool HasFeatureOne()
    {
        return HasFeature(PdfName.FeatureOne);
    }

    public bool HasFeatureTwo()
    {
        return HasFeature(PdfName.FeatureTwo);
    }

    public bool HasFeatureThree()
    {
        return HasFeature(PdfName.FeatureThree);
    }

    public bool HasFeatureFour()
    {
        return HasFeature(PdfName.FeatureFour);
    }

    private bool HasFeature(PdfName featureToCheck)
    {
        // Scans linearly and compares with ==, returning at the first match; an empty list returns
        // false.
        foreach (PdfName feature in this.GetFeatures())
        {
            if (feature == featureToCheck)
            {
                return true;
            }
        }

        return false;
    }
}
