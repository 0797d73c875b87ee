/*
 * Measures and draws a text block with an optional icon to its left using GDI+, taking its font
 * from a TextStyle2 that can be inherited from a parent block. The constructor hands
 * OnBehaviorsChanged to the behaviors list's amdb. When the changed value is a TextBlock, that
 * handler makes this block the value's parent and passes it this block's style.
 */
using System.Drawing;

internal sealed class TextBlock
{
    private string text;

    private HandlerList behaviors;

    private bool enabled;

    internal TextStyle2 Style;

    internal TextBlock Parent;

    private Bitmap icon;

    internal Rectangle Bounds =
        Rectangle.Empty;

    public TextBlock()
    {
        behaviors =
            new
                HandlerList();
        behaviors.amdb(OnBehaviorsChanged);
    }

    public TextBlock(string text)
        : this()
    {
        this.text = text;
    }

    /// <summary>
    /// Overwrites any style the child already had with this block's current style, which may be
    /// null.
    /// </summary>
    private void OnBehaviorsChanged(object sender, CollectionChangedArgs e)
    {
        if (e.GetValue() is TextBlock child)
        {
            child.Parent = this;
            child.Style =
                GetStyle();
        }
    }

    public string GetText()
    {
        return
            text;
    }

    public void SetText(string value)
    {
        text = value;
    }

    public HandlerList GetBehaviors()
    {
        return
            behaviors;
    }

    public bool GetEnabled()
    {
        return
            enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    /// <summary>
    /// The parent's style is copied into Style on first use and kept, so a later change to the
    /// parent's style does not reach this block; with no style and no parent, it returns null.
    /// </summary>
    public TextStyle2 GetStyle()
    {
        if (Style == null && Parent != null)
        {
            Style =
                Parent.GetStyle();
        }

        return
            Style;
    }

    public TextBlock GetParent()
    {
        return
            Parent;
    }

    public Bitmap GetIcon()
    {
        return
            icon;
    }

    public void SetIcon(Bitmap value)
    {
        icon = value;
    }

    /// <summary>
    /// Returns an empty size when no style resolves. The icon and a 2-pixel gap are taken off the
    /// width before wrapping, so the returned width covers only the text.
    /// </summary>
    public SizeF MeasureText(Graphics graphics, float width)
    {
        if (GetStyle() == null)
        {
            return
                SizeF.Empty;
        }

        if (icon != null)
        {
            width -= icon.Width + 2;
        }

        using (StringFormat format =
                   new
                       StringFormat(
                           StringFormat.GenericTypographic))
        {
            // Clears NoWrap so text wraps at the given width, while the float.MaxValue height lets
            // it grow as tall as needed.
            format.FormatFlags &=
                ~StringFormatFlags.NoWrap;
            var size =
                graphics.MeasureString(
                    text
                    ==
                    null
                    ?
                    string.Empty
                    :
                    text,
                    GetStyle().Font,
                    new
                        SizeF(width,
                              float.MaxValue),
                    format);
            // Raised to the icon height so a one-line label beside a taller icon still reserves
            // room for it.
            if (icon != null && size.Height < icon.Height)
            {
                size.Height = icon.Height;
            }

            return
                size;
        }
    }

    public SizeF DrawText(Graphics graphics, RectangleF bounds)
    {
        if (GetStyle() == null)
        {
            return
                SizeF.Empty;
        }

        var value =
            text;
        if (value == null)
        {
            value = string.Empty;
        }

        // Passes the full bounds width; MeasureText removes the icon width itself, which matches
        // the offset applied below.
        var size =
            MeasureText(graphics, bounds.Width);
        var offset =
            0;
        if (icon != null)
        {
            // The icon is drawn one pixel above the top of bounds, and the text starts after the
            // icon width plus 2 pixels.
            graphics.DrawImage(icon,
                        bounds.X + offset,
                        bounds.Y -
                        1f);
            offset += icon.Width + 2;
        }

        using (StringFormat format =
                   new
                       StringFormat(
                           StringFormat.GenericTypographic))
        {
            format.FormatFlags &=
                ~StringFormatFlags.NoWrap;
            graphics.DrawString(value,
                         GetStyle().Font,
                         SystemBrushes
                             .WindowText,
                         new
                             RectangleF(bounds
                                            .X + offset,
                                        bounds.Y,
                                        size.Width,
                                        int
                                            .MaxValue),
                         format);
            return
                size;
        }
    }
}
