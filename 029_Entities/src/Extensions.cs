/// <summary>
/// Extension overloads on Element that fill in rendering defaults and all end in executing a
/// LayerRenderCommand on the viewport. Overloads without a Paint use PaintDefaults.InModelCS(), and
/// transparency defaults to false. Overloads without explicit background bounds use bounds covering
/// the full image and pass through the size-and-bounds overload. That overload builds a
/// RenderOptions and hands it to Render(RenderOptions). The viewportFraction overload builds the
/// same options but calls Execute directly with the extra fraction argument.
/// </summary>
internal static class Extensions
{
    public static Element Render(this Element viewport, ImageSize s)
    {
        return viewport.Render(s.GetWidth(), s.GetHeight(), PaintDefaults.InModelCS(), false);
    }

    public static Element Render(this Element viewport, ImageSize s, bool transparent)
    {
        return viewport.Render(s.GetWidth(), s.GetHeight(), PaintDefaults.InModelCS(), transparent);
    }

    public static Element Render(this Element viewport, int pixelWidth, int pixelHeight)
    {
        return viewport.Render(pixelWidth, pixelHeight, PaintDefaults.InModelCS(), false);
    }

    public static Element Render(this Element viewport, int pixelWidth, int pixelHeight, bool transp)
    {
        return viewport.Render(pixelWidth, pixelHeight, PaintDefaults.InModelCS(), transp);
    }

    public static Element Render(this Element viewport, int pixelWidth, int pixelHeight, Paint cs)
    {
        return viewport.Render(pixelWidth, pixelHeight, cs, false);
    }

    public static Element Render(this Element viewport, ImageSize s, Paint cs, bool transparent)
    {
        // Background bounds span the whole image; for an 800x600 size they are (0, 0, 800, 600).
        return viewport.Render(s.GetWidth(), s.GetHeight(), cs, new AnimationOptions(0, 0, s.GetWidth(), s.GetHeight()), transparent);
    }

    public static Element Render(this Element viewport, int pixelWidth, int pixelHeight, Paint cs, bool trans)
    {
        return viewport.Render(pixelWidth, pixelHeight, cs, new AnimationOptions(0, 0, pixelWidth, pixelHeight), trans);
    }

    public static Element Render(this Element viewport, int pixelWidth, int pixelHeight, Paint cs, AnimationOptions viewportFraction, AnimationOptions backgroundBounds, bool transp)
    {
        RenderOptions opt = new RenderOptions();
        opt.ImageSize = new ImageSize(pixelWidth, pixelHeight);
        // Display mode is fixed to Shaded here and at the matching line below; only
        // Render(RenderOptions) lets a caller choose another mode.
        opt.DisplayMode = RenderMode.Shaded;
        opt.CurrentCS = cs;
        // Wrapping in Nullable means BackgroundBounds always has a value on this path.
        opt.BackgroundBounds = new System.Nullable<AnimationOptions>(backgroundBounds);
        opt.Transparent = transp;
        RenderOptions options = opt;
        // Unlike the overload below, viewportFraction is passed to Execute alongside the command.
        return viewport.Execute(new LayerRenderCommand(options, viewport.GetRenderContext()), viewportFraction);
    }

    public static Element Render(this Element viewport, int pixelWidth, int pixelHeight, Paint cs, AnimationOptions backgroundBounds, bool transparent)
    {
        RenderOptions opt = new RenderOptions();
        opt.ImageSize = new ImageSize(pixelWidth, pixelHeight);
        opt.DisplayMode = RenderMode.Shaded;
        opt.CurrentCS = cs;
        opt.BackgroundBounds = new System.Nullable<AnimationOptions>(backgroundBounds);
        opt.Transparent = transparent;
        RenderOptions options = opt;
        return viewport.Render(options);
    }

    public static Element Render(this Element viewport, RenderOptions options)
    {
        // The render context is fetched from this same viewport on every call.
        return viewport.Execute(new LayerRenderCommand(options, viewport.GetRenderContext()));
    }
}
