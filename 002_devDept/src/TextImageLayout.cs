using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.IO;
using ContentAlignment = System.Drawing.ContentAlignment;

/// <summary>
/// Lays out and paints a caption and an icon inside GetBounds(). Paint must be given the Graphics
/// to draw on.
/// </summary>
internal sealed class TextImageLayout
{
    private TextImageLayout.TextOptions textOptions;
    private TextImageLayout.ImageOptions imageOptions;
    private TextImageRelation relation = TextImageRelation.Overlay;
    private Graphics graphics;
    private DropShadow attributes;
    private Rectangle bounds;
    private bool disabled;

    public TextImageLayout()
    {
        this.SetTextOptions(new TextImageLayout.TextOptions());
        this.SetImageOptions(new TextImageLayout.ImageOptions());
    }

    public TextImageLayout.TextOptions GetTextOptions() => this.textOptions;

    private void SetTextOptions(TextImageLayout.TextOptions value) => this.textOptions = value;

    public TextImageLayout.ImageOptions GetImageOptions() => this.imageOptions;

    private void SetImageOptions(TextImageLayout.ImageOptions value) => this.imageOptions = value;

    public TextImageRelation GetRelation() => this.relation;

    public void SetRelation(TextImageRelation value) => this.relation = value;

    public Graphics GetGraphics() => this.graphics;

    private void SetGraphics(Graphics value) => this.graphics = value;

    public DropShadow GetAttributes()
    {
        return this.attributes;
    }

    public void SetAttributes(DropShadow value) => this.attributes = value;

    public Rectangle GetBounds() => this.bounds;

    public void SetBounds(Rectangle value) => this.bounds = value;

    public bool IsDisabled() => this.disabled;

    public void SetDisabled(bool value) => this.disabled = value;

    public void Paint(Graphics graphics)
    {
        if (graphics == null)
            throw new ArgumentNullException(StringTable.GetString(-908983556));
        this.SetGraphics(graphics);
        // Nothing to draw counts as a normal case and returns quietly, before the font and bounds
        // checks. An empty caption with no image therefore never throws for a missing font.
        if ((this.GetTextOptions().GetText() == null || this.GetTextOptions().GetText().Length == 0) && this.GetImageOptions().GetImage() == null)
            return;
        if (this.GetTextOptions().GetFont() == null)
            throw new ArgumentNullException(StringTable.GetString(-908983561), StringTable.GetString(-908983574));
        if (this.GetBounds() == Rectangle.Empty)
            throw new ArgumentNullException(StringTable.GetString(-908983598), StringTable.GetString(-908983609));
        // Zero flags means none were set, so they are derived from the text alignment. Once
        // derived, they are stored and reused on later paints even if the alignment changes.
        if (this.GetTextOptions().GetFlags() == 0)
            this.GetTextOptions().SetFlags(ImageEffects.ToTextFormatFlags(this.GetTextOptions().GetAlignment(), false));
        TextImageLayout.LayoutResult layout = this.CalculateLayout();
        Image image = this.GetImageOptions().GetImage();
        try
        {
            // The disabled image is a new copy, which the finally block disposes. The caller's
            // image is never disposed here.
            if (this.IsDisabled() && image != null)
                image = ImageEffects.CreateDisabledImage(image, 80);
            ImageEffects.DrawWithShadow(graphics, image, this.GetAttributes(), layout.ImageBounds);
            Color color = this.GetTextOptions().GetColor();
            // Disabled text keeps its hue at alpha 128, about half opacity.
            if (this.IsDisabled())
                color = Color.FromArgb(128, color);
            ImageEffects.DrawShadowedText(graphics, this.GetTextOptions().GetText(), this.GetTextOptions().GetFont(), color, layout.TextBounds, this.GetAttributes(), this.GetTextOptions().GetFlags());
        }
        finally
        {
            // Only a copy made above differs from the stored image. When not disabled, the two are
            // the same reference, including both being null, so nothing is disposed.
            if (image != this.GetImageOptions().GetImage())
                image.Dispose();
        }
    }

    /// <summary>
    /// Produces final image and text rectangles within GetBounds(). Relation, alignment flags,
    /// spacing and offsets all feed in. Paint must set the flags first, because every Align call
    /// here reads them.
    /// </summary>
    private TextImageLayout.LayoutResult CalculateLayout()
    {
        TextImageLayout.LayoutResult result = new TextImageLayout.LayoutResult();
        result.ImageBounds = this.GetBounds();
        result.TextBounds = this.GetBounds();
        TextImageLayout.LayoutResult layout = result;
        // Relation value 0 is Overlay. Overlay, a missing image, a zero-size image or empty text
        // all skip side-by-side arrangement. Each present item is then aligned on its own within
        // the whole bounds, so the two can overlap.
        if (this.GetImageOptions().GetImage() == null || this.GetImageOptions().GetImage().Size == Size.Empty || (this.GetTextOptions().GetText() == null || this.GetTextOptions().GetText().Length == 0) || this.GetRelation() == 0)
        {
            if (this.GetImageOptions().GetImage() != null)
                layout.ImageBounds = TextImageLayout.Align(this.GetImageOptions().GetImage().Size, this.GetBounds(), this.GetTextOptions().GetFlags());
            if (this.GetTextOptions().GetText() != null)
                layout.TextBounds = TextImageLayout.Align(TextRenderer.MeasureText(this.GetTextOptions().GetText(), this.GetTextOptions().GetFont(), this.GetBounds().Size, this.GetTextOptions().GetFlags()), this.GetBounds(), this.GetTextOptions().GetFlags());
            return layout;
        }
        // Text is measured in the room left after the image and spacing are removed. Wrapping
        // flags then break lines at that reduced width, not at the full control width.
        Rectangle rectangle = this.GetTextArea();
        Size size = TextRenderer.MeasureText(this.GetTextOptions().GetText(), this.GetTextOptions().GetFont(), rectangle.Size, this.GetTextOptions().GetFlags());
        layout.TextBounds = new Rectangle(0, 0, size.Width, size.Height);
        layout.ImageBounds = new Rectangle(0, 0, this.GetImageOptions().GetImage().Width, this.GetImageOptions().GetImage().Height);
        // Order matters here. ArrangeRelation positions the items from their measured sizes, and
        // ApplyOffsets then shifts the aligned result. Swapping the calls would let alignment
        // overwrite the offsets.
        this.ArrangeRelation(layout);
        this.ApplyOffsets(layout);
        return layout;
    }

    private void ApplyOffsets(TextImageLayout.LayoutResult layout)
    {
        layout.ImageBounds.Offset(this.GetImageOptions().GetOffset());
        layout.TextBounds.Offset(this.GetTextOptions().GetOffset());
    }

    private void ArrangeRelation(TextImageLayout.LayoutResult layout)
    {
        // An empty image rectangle means there is nothing to arrange around, so the measured sizes
        // stay at the origin.
        if (layout.ImageBounds == Rectangle.Empty)
            return;
        Rectangle content = this.GetContentBounds(layout);
        switch (this.GetRelation())
        {
            case TextImageRelation.ImageBeforeText:
                // The image is placed first because the text's X depends on the final image width.
                // Example: content X 10, image 16 wide, spacing 4 gives a text column starting at
                // X 30.
                layout.ImageBounds = TextImageLayout.Align(layout.ImageBounds.Size, new Rectangle(content.X, content.Y, layout.ImageBounds.Width, content.Height), this.GetTextOptions().GetFlags());
                layout.TextBounds = TextImageLayout.Align(layout.TextBounds.Size, new Rectangle(content.X + layout.ImageBounds.Width + this.GetImageOptions().GetSpacing(), content.Y, layout.TextBounds.Width, content.Height), this.GetTextOptions().GetFlags());
                break;
            case TextImageRelation.TextBeforeImage:
                // Here the image column starts after the measured text width plus spacing. The
                // text stays at content.X, so both calls read the measured TextBounds width before
                // it is replaced.
                layout.ImageBounds = TextImageLayout.Align(layout.ImageBounds.Size, new Rectangle(content.X + layout.TextBounds.Width + this.GetImageOptions().GetSpacing(), content.Y, layout.ImageBounds.Width, content.Height), this.GetTextOptions().GetFlags());
                layout.TextBounds = TextImageLayout.Align(layout.TextBounds.Size, new Rectangle(content.X, content.Y, layout.TextBounds.Width, content.Height), this.GetTextOptions().GetFlags());
                break;
            case TextImageRelation.ImageAboveText:
                layout.ImageBounds = TextImageLayout.Align(layout.ImageBounds.Size, new Rectangle(content.X, content.Y, content.Width, layout.ImageBounds.Height), this.GetTextOptions().GetFlags());
                // Vertical stacking uses the full content width for both rows, so the alignment
                // flags also center or right-align each row horizontally.
                layout.TextBounds = TextImageLayout.Align(layout.TextBounds.Size, new Rectangle(content.X, content.Y + layout.ImageBounds.Height + this.GetImageOptions().GetSpacing(), content.Width, layout.TextBounds.Height), this.GetTextOptions().GetFlags());
                break;
            case TextImageRelation.TextAboveImage:
                layout.ImageBounds = TextImageLayout.Align(layout.ImageBounds.Size, new Rectangle(content.X, content.Y + layout.TextBounds.Height + this.GetImageOptions().GetSpacing(), content.Width, layout.ImageBounds.Height), this.GetTextOptions().GetFlags());
                layout.TextBounds = TextImageLayout.Align(layout.TextBounds.Size, new Rectangle(content.X, content.Y, content.Width, layout.TextBounds.Height), this.GetTextOptions().GetFlags());
                break;
        }
    }

    /// <summary>
    /// Computes the size of the combined image-plus-text block and aligns it inside the bounds. For
    /// example, side by side with image 16x16, spacing 4 and text 60x13, the block is 80x16. With
    /// VerticalCenter in a 24-high area, the block gets Y + 4.
    /// </summary>
    private Rectangle GetContentBounds(TextImageLayout.LayoutResult layout)
    {
        Size size = Size.Empty;
        switch (this.GetRelation())
        {
            case TextImageRelation.ImageBeforeText:
            case TextImageRelation.TextBeforeImage:
                size = new Size(layout.ImageBounds.Width + this.GetImageOptions().GetSpacing() + layout.TextBounds.Width, Math.Max(layout.ImageBounds.Height, layout.TextBounds.Height));
                break;
            case TextImageRelation.ImageAboveText:
            case TextImageRelation.TextAboveImage:
                size = new Size(Math.Max(layout.ImageBounds.Width, layout.TextBounds.Width), layout.ImageBounds.Height + layout.TextBounds.Height + this.GetImageOptions().GetSpacing());
                break;
            case TextImageRelation.Overlay:
                size = new Size(Math.Max(layout.ImageBounds.Width, layout.TextBounds.Width), Math.Max(layout.ImageBounds.Height, layout.TextBounds.Height));
                break;
        }
        // Any relation not listed leaves the size empty, so the block collapses to the alignment
        // point.
        return TextImageLayout.Align(size, this.GetBounds(), this.GetTextOptions().GetFlags());
    }

    /// <summary>
    /// Shrinks only the axis the items share. Example: width 200, image 32 wide, spacing 4 leaves
    /// 164 for text. The area can go negative when the image plus spacing exceed the bounds.
    /// </summary>
    private Rectangle GetTextArea()
    {
        Rectangle area = this.GetBounds();
        if (this.GetImageOptions().GetImage() != null)
        {
            switch (this.GetRelation())
            {
                case TextImageRelation.ImageAboveText:
                case TextImageRelation.TextAboveImage:
                    area.Height -= this.GetImageOptions().GetImage().Height + this.GetImageOptions().GetSpacing();
                    break;
                case TextImageRelation.ImageBeforeText:
                case TextImageRelation.TextBeforeImage:
                    area.Width -= this.GetImageOptions().GetImage().Width + this.GetImageOptions().GetSpacing();
                    break;
            }
        }
        return area;
    }

    /// <summary>
    /// Starts at the area's top-left corner and shifts by flag. Example: area width 100, size 40
    /// with HorizontalCenter gives X + 30; with Right it gives X + 60. Integer division truncates
    /// odd differences toward zero. A size larger than the area gives a negative shift, so the item
    /// spills out on the left or top.
    /// </summary>
    private static Rectangle Align(Size size, Rectangle area, TextFormatFlags flags)
    {
        Rectangle rectangle = new Rectangle(area.X, area.Y, size.Width, size.Height);
        if ((flags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter)
            rectangle.X += (area.Width - rectangle.Width) / 2;
        if ((flags & TextFormatFlags.Right) == TextFormatFlags.Right)
            rectangle.X += area.Width - rectangle.Width;
        if ((flags & TextFormatFlags.VerticalCenter) == TextFormatFlags.VerticalCenter)
            rectangle.Y += (area.Height - rectangle.Height) / 2;
        if ((flags & TextFormatFlags.Bottom) == TextFormatFlags.Bottom)
            rectangle.Y += area.Height - rectangle.Height;
        return rectangle;
    }

    public sealed class ImageOptions
    {
        private Image image;
        private ContentAlignment alignment;
        private int spacing;
        private Point offset;

        public ImageOptions()
        {
        }

        public Image GetImage() => this.image;

        public void SetImage(Image value) => this.image = value;

        public ContentAlignment GetAlignment() => this.alignment;

        public void SetAlignment(ContentAlignment value) => this.alignment = value;

        public int GetSpacing() => this.spacing;

        public void SetSpacing(int value) => this.spacing = value;

        public Point GetOffset() => this.offset;

        public void SetOffset(Point value) => this.offset = value;
    }

    public sealed class TextOptions
    {
        private string text;
        private Color color = Color.Empty;
        private Font font = null;
        private Point offset = Point.Empty;
        private ContentAlignment alignment;
        private TextFormatFlags flags;

        public TextOptions()
        {
        }

        public string GetText() => this.text;

        public void SetText(string value) => this.text = value;

        public Color GetColor() => this.color;

        public void SetColor(Color value) => this.color = value;

        public Font GetFont() => this.font;

        public void SetFont(Font value) => this.font = value;

        public Point GetOffset() => this.offset;

        public void SetOffset(Point value) => this.offset = value;

        public ContentAlignment GetAlignment() => this.alignment;

        public void SetAlignment(ContentAlignment value) => this.alignment = value;

        public TextFormatFlags GetFlags() => this.flags;

        public void SetFlags(TextFormatFlags value) => this.flags = value;
    }

    private sealed class LayoutResult
    {
        public Rectangle TextBounds;
        public Rectangle ImageBounds;

        public LayoutResult()
        {
        }
    }
}
