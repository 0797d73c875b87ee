using System.Collections.Generic;
using RawGeometry;

/// <summary>
/// Resolves the render pass and its drawable, viewport and visibility from a component's stored
/// value dictionary, logging a warning and falling back to defaults when an entry is malformed.
/// </summary>
internal sealed class AttributeBinder : SessionBase
{
    private readonly ComponentKind kind;
    private readonly ClipState clipState;
    private readonly IFontCatalog fontCatalog;
    private readonly IItemSource itemSource;
    private readonly ILogSink log;

    public AttributeBinder(ComponentKind kind, ClipState clipState, IFontCatalog fontCatalog, IItemSource itemSource, ILogSink log)
    {
        this.clipState = clipState;
        this.fontCatalog = fontCatalog;
        this.itemSource = itemSource;
        this.kind = kind;
        this.log = log;
    }

    private RenderPassDescriptor BuildRenderPass(int id, IReadOnlyList<byte> data, Drawable drawable, Visibility visibility, Rotation rotation, Viewport2 viewport, CompileOptions options)
    {
        // The items and the runner share the same id; the runner's Run is given that id again
        // together with the items read from data.
        IReadOnlyList<ExportBase> items = itemSource.GetItems(id, new ByteSequenceReader(data), options.GetErrorHandler());
        SessionRunner runner = new SessionRunner(id, clipState, visibility, viewport, drawable, rotation, kind, itemSource, fontCatalog, options);
        return runner.Run(id, items);
    }

    private static Visibility ReadVisibility(ValueDictionary values)
    {
        // Stays at the default when the entry is missing or is not a NumericObject; no warning is
        // logged in either case.
        Visibility result = Visibility.Default;
        Expression2 entry;
        if (values.TryGetEntry(ComponentTypes.Visibility, out entry))
        {
            NumericObject number = (object)entry as NumericObject;
            if (number != null)
            {
                result = new Visibility(number.ToInt());
            }
        }
        return result;
    }

    /// <summary>
    /// The viewport parameter is needed only for the fallbacks, so the viewport has to be resolved
    /// before this method is called.
    /// </summary>
    private Drawable ResolveDrawable(ValueDictionary values, WorkState state, Viewport2 viewport)
    {
        Expression2 entry;
        ReadOnlyCommandList commands;
        Drawable result;
        if (values.TryGetEntry(ComponentTypes.DrawableCommands, out entry) && TypeCastResolver.TryCast<ReadOnlyCommandList>(entry, kind, out commands))
        {
            // The drawable commands must hold exactly four elements; any other count is logged and
            // replaced by the viewport's default drawable, not by the state's drawable.
            if (commands.GetCount() != 4)
            {
                log.Warn(string.Format(ResourceStrings.GetString(984658192), values, commands));
                result = new Drawable(viewport.GetDefault());
                return result;
            }
            result = new Drawable(ArrayReader.Read(commands, kind));
        }
        else
        {
            // Without a usable entry, the state's drawable wins, and the viewport default is used
            // only when the state has none.
            result = state.GetDrawable() ?? new Drawable(viewport.GetDefault());
        }
        return result;
    }

    private Viewport2 ResolveViewport(int id, ValueDictionary values, WorkState state)
    {
        Expression2 entry;
        ReadOnlyCommandList commands;
        Viewport2 result;
        if (values.TryGetEntry(ComponentTypes.ViewportCommands, out entry) && TypeCastResolver.TryCast<ReadOnlyCommandList>(entry, kind, out commands))
        {
            // A command list whose count is not four yields Viewport2.Invalid instead of a partial
            // box.
            if (commands.GetCount() != 4)
            {
                log.Warn(string.Format(ResourceStrings.GetString(984658417), values, commands));
                result = Viewport2.Invalid;
                return result;
            }
            result = new Viewport2(new PdfRectangle?(ArrayReader.Read(commands, kind)));
        }
        else
        {
            // Without an entry, the work state's context is used; when that is null too, the id is
            // logged and Invalid is returned.
            result = state.GetContext();
            if (result == null)
            {
                log.Warn(string.Format(ResourceStrings.GetString(984658504), id));
                result = Viewport2.Invalid;
            }
        }
        return result;
    }
}
