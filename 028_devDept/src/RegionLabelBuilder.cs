/*
 * Builds a label for each link feature whose link resolves to a string value: it gathers the image
 * cells that ocf matches against an area derived from the feature's bounds, runs a labeler over
 * them, and joins the returned texts.
 */
using System.Collections.Generic;
using System.Linq;

internal static class RegionLabelBuilder
{
    public static IReadOnlyList<RegionLabel> BuildRegionLabels(ImageSource image, IPageWriter writer, FeatureSource source)
    {
        List<Cell2> cells;
        List<RegionLabel> labels = new List<RegionLabel>();
        foreach (MapFeature feature in source.fpn())
        {
            LinkRecord link;
            Box bounds;
            IEnumerable<ItemResult> results;
            string text;
            Binding binding;
            IKeyedValue<string> value;
            // Every check must pass or the feature is skipped; through the && chain each resolve
            // runs only after the previous one succeeds, and the resolved binding must equal
            // Binding.uoh, the key then used to fetch the value.
            if (feature.GetKind() == FeatureKind.Link && ByteChainExtensions.TryResolve<LinkRecord>(feature.Source, Binding.tuy, writer, out link) && ByteChainExtensions.TryResolve<Binding>(link, Binding.ule, writer, out binding) && !(binding != Binding.uoh) && ByteChainExtensions.TryResolve<IKeyedValue<string>>(link, Binding.uoh, writer, out value))
            {
                Coordinate corner;
                bounds = feature.GetBounds();
                corner = bounds.tig();
                // The area's two corners come from the bounds' coordinates passed through xkm with
                // -0.5 and 0.5 on both axes.
                Coordinate min = corner.xkm(-0.5, -0.5);
                corner = bounds.tie();
                Box area = new Box(min, corner.xkm(0.5, 0.5));
                // A fresh list per feature keeps each label's cells separate.
                cells = new List<Cell2>();
                foreach (Cell2 cell in image.tbr())
                {
                    if (Geometry2.ocf(area, cell.zpi(), true))
                    {
                        cells.Add(cell);
                    }
                }
                results = LabelerFactory.kgk().__nc5e0100f5e4b7b689f0d96e4(cells);
                text = string.Join(StringResolver.GetString(-436482089), from t in results
                    select t.tjk());
                // The label stores the original bounds, not the derived area.
                labels.Add(new RegionLabel(bounds, cells, text, value.GetValue(), feature));
            }
        }
        // With no matching features this is an empty list, not null.
        return labels;
    }
}
