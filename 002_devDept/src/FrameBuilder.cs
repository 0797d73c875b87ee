/*
 * Builds one rendered Frame for a page index. BuildFrame reads the page's exporters from its raw
 * bytes, then hands the crop box, material, options, enabled flag and page size to a
 * FrameRenderer, which does the rendering. The Read helpers take these inputs from a page
 * dictionary. A CropBox or MediaBox array must have exactly four entries; otherwise a warning is
 * logged and a fallback is used. ReadCropBox falls back to the page size, so the page size has to
 * be read before the crop box.
 */
using System;
using System.Text;
using System.Collections.Generic;

internal sealed class SelectionFrameBuilder : ISelectionBuilder
{
    private readonly IPersistentStore store;
    private readonly IDrawableRegistry registry;
    private readonly IDrawableSource drawableSource;
    private readonly IFeatureProvider featureProvider;
    private readonly ILogger logger;

    public SelectionFrameBuilder(IPersistentStore store, IDrawableRegistry registry, IDrawableSource drawableSource,
       IFeatureProvider featureProvider, ILogger logger)
    {
        this.registry = registry;
        this.drawableSource = drawableSource;
        this.featureProvider = featureProvider;
        this.logger = logger;
        this.store = store;
    }

    private Frame BuildFrame(int index, IReadOnlyList<byte> data, ValueHolder cropBox, Material material, FrameOptions options, bool enabled, PaperSize2 pageSize)
    {
        // The raw page bytes are wrapped in a MemoryReader so the feature provider can parse the
        // exporters for this index; those exporters are then passed to Render.
        IReadOnlyList<IReportExporter> exporters = featureProvider.ReadExporters(index, new MemoryReader(data), logger);
        // The crop box is unwrapped from its holder here, and the page size reaches the renderer
        // only as a width/height vector.
        FrameRenderer renderer = new FrameRenderer(cropBox.GetValue(), registry, material, options, store, featureProvider, drawableSource, logger, enabled,
            new Vector2D2(pageSize.GetSize().GetWidth(), pageSize.GetSize().GetHeight()));
        return renderer.Render(index, exporters);
    }

    private static Material ReadMaterial(PdfDictionary values)
    {
        // Stays Default when there is no Material entry, or when the entry is not an ArgumentNode.
        Material material = Material.Default;
        Expression2 element;
        if (values.TryGetValue3(PdfName.Material, out element))
        {
            // Casting through object with "as" gives null for any other expression kind instead of
            // throwing.
            ArgumentNode node = (object)element as ArgumentNode;
            if (node != null)
                material = new Material(node.GetColor());
        }
        return material;
    }

    private ValueHolder ReadCropBox(PdfDictionary values, PendingRequestState state, PaperSize2 pageSize)
    {
        Expression2 element;
        ExpressionList list;
        ValueHolder result;
        // TryResolve goes through the store, so a CropBox given as a reference to an array is
        // still accepted.
        if (values.TryGetValue3(PdfName.CropBox, out element) && ObjectResolver.TryResolve<ExpressionList>(element, store, out list))
        {
            // A box needs four numbers; a three-entry array, for example, logs a warning and falls
            // back to the full page size.
            if (list.Count() != 4)
            {
                logger.LogWarning(string.Format(StringTable.GetString(-909080793), values, list));
                result = new ValueHolder(pageSize.GetSize());
                return result;
            }
            result = new ValueHolder(ListExtensions.ToBox(list, store));
        }
        else
        {
            // With no usable CropBox, the state's default result wins, and the full page size is
            // used only when that is null.
            result = state.GetDefaultResult() ?? new ValueHolder(pageSize.GetSize());
        }
        return result;
    }

    private PaperSize2 ReadPageSize(int index, PdfDictionary values, PendingRequestState state)
    {
        Expression2 element;
        ExpressionList list;
        PaperSize2 result;
        if (values.TryGetValue3(PdfName.MediaBox, out element) && ObjectResolver.TryResolve<ExpressionList>(element, store, out list))
        {
            // A MediaBox of the wrong length falls back to Letter, not to any inherited size.
            if (list.Count() != 4)
            {
                logger.LogWarning(string.Format(StringTable.GetString(-909080762), values, list));
                result = PaperSize2.Letter;
                return result;
            }
            result = new PaperSize2(new PdfRectangle?(ListExtensions.ToBox(list, store)));
        }
        else
        {
            // With no usable MediaBox, the size is taken from the pending state; Letter is the
            // last fallback, and a warning names the page index.
            result = state.GetSession();
            if (result == null)
            {
                logger.LogWarning(string.Format(StringTable.GetString(-909080609), index));
                result = PaperSize2.Letter;
            }
        }
        return result;
    }
}
