/// <summary>
/// Paints a panel background by slicing a skin bitmap into a nine-part grid. The four corners are
/// cropped and drawn at their natural size. The four edges are stretched along one axis and the
/// centre along both, so the border keeps its thickness at any panel size. With no skin assigned, a
/// bitmap loaded once by the static constructor is used, and ResizeRedraw makes each resize repaint
/// the whole grid.
/// </summary>
[System.Serializable]
internal sealed class SkinnedPanel : PanelBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly System.Drawing.Bitmap DefaultSkin;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Drawing.Bitmap skin;

    public SkinnedPanel()
    {
        this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
    }

    static SkinnedPanel()
    {
        DefaultSkin = ImageResources.GetImage13() as System.Drawing.Bitmap;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public System.Drawing.Bitmap Skin
    {
        get
        {
            // A null field means "use the shared default", so callers never get null from this
            // getter.
            return this.skin ?? SkinnedPanel.DefaultSkin;
        }

        set
        {
            // Compares references, so assigning the bitmap already in use does not repaint.
            if (this.skin == value)
            {
                return;
            }
            this.skin = value;
            this.Invalidate();
        }
    }

    private bool ShouldSerializeSkin()
    {
        // Only a custom bitmap is persisted; null and the shared default both count as the
        // default.
        return this.skin != null && this.skin != SkinnedPanel.DefaultSkin;
    }

    private void ResetSkin()
    {
        // Clearing the field makes Skin fall back to the shared default bitmap.
        this.skin = null;
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
        base.OnPaint(e);
        System.Drawing.Graphics graphics = e.Graphics;
        // Border sizes are fixed in pixels and used for both the skin source and the panel
        // destination, so the skin must have borders of exactly these sizes.
        int rightWidth = 16;
        int leftWidth = 16;
        int topHeight = 16;
        int bottomHeight = 20;
        System.Drawing.Bitmap skinImage = this.Skin;
        // These clamps keep each slice at least one pixel thick if the sizes above are changed.
        if (leftWidth < 1)
        {
            leftWidth = 1;
        }
        if (rightWidth < 1)
        {
            rightWidth = 1;
        }
        if (topHeight < 1)
        {
            topHeight = 1;
        }
        if (bottomHeight < 1)
        {
            bottomHeight = 1;
        }
        // A panel narrower than left plus right (for example 31 < 16 + 16), or shorter than top
        // plus bottom (36), gets only the base painting.
        if (base.ClientRectangle.Width < leftWidth + rightWidth)
        {
            return;
        }
        if (base.ClientRectangle.Height < topHeight + bottomHeight)
        {
            return;
        }
        // Each corner is cropped into a new 32-bit ARGB image, drawn without scaling and disposed
        // in finally, because a new crop is made on every paint.
        System.Drawing.Image image = ColorConverter.Crop(skinImage, new System.Drawing.Rectangle(0, 0, leftWidth, topHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try
        {
            graphics.DrawImage(image, 0, 0);
        }
        finally
        {
            if (image != null)
            {
                image.Dispose();
            }
        }
        // The top-right corner comes from the skin's right edge and is aligned to the panel's
        // right edge.
        System.Drawing.Image image2 = ColorConverter.Crop(skinImage, new System.Drawing.Rectangle(skinImage.Width - rightWidth, 0, rightWidth, topHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try
        {
            graphics.DrawImage(image2, this.ClientRectangle.Right - rightWidth, 0);
        }
        finally
        {
            if (image2 != null)
            {
                image2.Dispose();
            }
        }
        System.Drawing.Image image3 = ColorConverter.Crop(skinImage, new System.Drawing.Rectangle(skinImage.Width - rightWidth, skinImage.Height - bottomHeight, rightWidth, bottomHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try
        {
            graphics.DrawImage(image3, this.ClientRectangle.Right - rightWidth, this.ClientRectangle.Bottom - bottomHeight);
        }
        finally
        {
            if (image3 != null)
            {
                image3.Dispose();
            }
        }
        System.Drawing.Image image4 = ColorConverter.Crop(skinImage, new System.Drawing.Rectangle(0, skinImage.Height - bottomHeight, leftWidth, bottomHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try
        {
            graphics.DrawImage(image4, 0, this.ClientRectangle.Bottom - bottomHeight);
        }
        finally
        {
            if (image4 != null)
            {
                image4.Dispose();
            }
        }
        // The top edge is stretched horizontally. Example: with a 64-pixel-wide skin and a
        // 200-pixel panel, source x 16, width 64−16−16−1 = 31, is drawn into x 16, width 168.
        // Every edge and centre source rectangle here is one pixel shorter than the gap between
        // corners.
        graphics.DrawImage(skinImage, new System.Drawing.RectangleF((float)leftWidth, 0f, (float)(this.ClientRectangle.Width - leftWidth - rightWidth), (float)topHeight), new System.Drawing.RectangleF((float)leftWidth, 0f, (float)(skinImage.Width - leftWidth - rightWidth - 1), (float)topHeight), System.Drawing.GraphicsUnit.Pixel);
        // The bottom edge uses the bottom strip of the skin, stretched the same way across the
        // panel's bottom strip.
        graphics.DrawImage(skinImage, new System.Drawing.RectangleF((float)leftWidth, (float)(this.ClientRectangle.Bottom - bottomHeight), (float)(this.ClientRectangle.Width - leftWidth - rightWidth), (float)bottomHeight), new System.Drawing.RectangleF((float)leftWidth, (float)(skinImage.Height - bottomHeight), (float)(skinImage.Width - leftWidth - rightWidth - 1), (float)bottomHeight), System.Drawing.GraphicsUnit.Pixel);
        // The left edge is stretched vertically between the top and bottom corners.
        graphics.DrawImage(skinImage, new System.Drawing.RectangleF(0f, (float)topHeight, (float)leftWidth, (float)(this.ClientRectangle.Height - topHeight - bottomHeight)), new System.Drawing.RectangleF(0f, (float)topHeight, (float)leftWidth, (float)(skinImage.Height - topHeight - bottomHeight - 1)), System.Drawing.GraphicsUnit.Pixel);
        graphics.DrawImage(skinImage, new System.Drawing.RectangleF((float)(this.ClientRectangle.Right - rightWidth), (float)topHeight, (float)rightWidth, (float)(this.ClientRectangle.Height - topHeight - bottomHeight)), new System.Drawing.RectangleF((float)(skinImage.Width - rightWidth), (float)topHeight, (float)rightWidth, (float)(skinImage.Height - topHeight - bottomHeight - 1)), System.Drawing.GraphicsUnit.Pixel);
        // The centre is stretched both ways. Its width uses Right rather than Width, which is the
        // same value because ClientRectangle starts at 0.
        graphics.DrawImage(skinImage, new System.Drawing.RectangleF((float)leftWidth, (float)topHeight, (float)(this.ClientRectangle.Right - rightWidth - leftWidth), (float)(this.ClientRectangle.Height - topHeight - bottomHeight)), new System.Drawing.RectangleF((float)leftWidth, (float)topHeight, (float)(skinImage.Width - rightWidth - leftWidth - 1), (float)(skinImage.Height - topHeight - bottomHeight - 1)), System.Drawing.GraphicsUnit.Pixel);
    }
}
