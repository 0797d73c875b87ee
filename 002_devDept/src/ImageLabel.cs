/// <summary>
/// A WinForms label that draws its own text and image and acts as a hyperlink once Url is set. Each
/// paint builds a fresh TextImageLayout in CreateRenderer from the current text, font, colour,
/// alignment, format flags, image, gap and offsets, and paints it. Setters that change layout call
/// Invalidate, so the next OnPaint picks up the new values. A non-null Url switches the cursor to
/// Hand, underlines the font and lets clicks raise LinkClicked. GetPreferredSize measures with the
/// same flags that painting uses, so auto-sizing matches what is drawn. The ShouldSerialize/Reset
/// pairs decide which values the designer writes out.
/// </summary>
[System.Serializable]
internal class ImageLabel : System.Windows.Forms.Label
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string[] aliases;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string url;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private LabelAlignment alignment;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int imageGap;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Drawing.Point textOffset;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Drawing.Point imageOffset;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.TextImageRelation imageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;

    public ImageLabel()
    {
        // SupportsTransparentBackColor has to be on before the next line, because WinForms rejects
        // a transparent BackColor on controls without this style.
        this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
        this.BackColor = System.Drawing.Color.Transparent;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Category("Appearance")]
    public string[] Aliases
    {
        get
        {
            return this.aliases;
        }

        set
        {
            this.aliases = value;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.DefaultValue(LabelAlignment.none)]
    public LabelAlignment Alignment
    {
        get
        {
            return this.alignment;
        }

        set
        {
            this.alignment = value;
            // Choosing centerTop also turns on AutoEllipsis, which GetTextFormatFlags turns into
            // single-line text with an end ellipsis. Picking another alignment later leaves
            // AutoEllipsis on, and this setter does not repaint.
            if (value == LabelAlignment.centerTop)
            {
                base.AutoEllipsis = true;
            }
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.DefaultValue(0)]
    [System.ComponentModel.Category("Appearance")]
    public int ImageGap
    {
        get
        {
            return this.imageGap;
        }

        set
        {
            // The gap is added between text and image in GetPreferredSize along the axis chosen by
            // ImageRelation.
            this.imageGap = value;
            this.Invalidate();
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public System.Drawing.Point TextOffset
    {
        get
        {
            return this.textOffset;
        }

        set
        {
            this.textOffset = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Point has no usable DefaultValue attribute, so this pair tells the designer that Point.Empty
    /// is the default and is not persisted.
    /// </summary>
    private bool ShouldSerializeTextOffset()
    {
        return !this.textOffset.IsEmpty;
    }

    private void ResetTextOffset()
    {
        this.textOffset = System.Drawing.Point.Empty;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public System.Drawing.Point ImageOffset
    {
        get
        {
            return this.imageOffset;
        }

        set
        {
            this.imageOffset = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Same designer pattern as the text offset: only a non-empty image offset is written, and
    /// reset returns it to Point.Empty.
    /// </summary>
    private bool ShouldSerializeImageOffset()
    {
        return !this.imageOffset.IsEmpty;
    }

    private void ResetImageOffset()
    {
        this.imageOffset = System.Drawing.Point.Empty;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.DefaultValue(System.Windows.Forms.TextImageRelation.ImageBeforeText)]
    [System.ComponentModel.Category("Appearance")]
    public System.Windows.Forms.TextImageRelation ImageRelation
    {
        get
        {
            return this.imageRelation;
        }

        set
        {
            this.imageRelation = value;
            this.Invalidate();
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Category("Behavior")]
    public string Url
    {
        get
        {
            return this.url;
        }

        set
        {
            // An empty string is stored as null so that "" and null both mean "no link"; OnClick,
            // ShouldSerializeUrl and CreateRenderer test only for null.
            if (value != null && value.Length == 0)
            {
                value = null;
            }
            this.url = value;
            // The cursor follows the link state at once instead of waiting for the next parent
            // change.
            this.UpdateCursor();
        }
    }

    private bool ShouldSerializeUrl()
    {
        return this.url != null;
    }

    /// <summary>
    /// Hidden from the property grid and never serialized, because UpdateCursor overwrites the
    /// cursor whenever Url or the parent changes.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public override System.Windows.Forms.Cursor Cursor
    {
        get
        {
            return base.Cursor;
        }
        set
        {
            base.Cursor = value;
        }
    }

    private bool ShouldSerializeCursor()
    {
        return false;
    }

    public override System.Drawing.Color BackColor
    {
        get
        {
            return base.BackColor;
        }
        set
        {
            // Color.Empty is turned into Transparent, so assigning Empty (as ShadowLabel's
            // constructor does) gives a see-through background.
            if (value == System.Drawing.Color.Empty)
            {
                value = System.Drawing.Color.Transparent;
            }
            base.BackColor = value;
        }
    }

    /// <summary>
    /// Only a non-transparent colour is persisted; transparent is this control's default.
    /// </summary>
    private bool ShouldSerializeBackColor()
    {
        return this.BackColor != System.Drawing.Color.Transparent;
    }

    private void ResetBackColor()
    {
        this.BackColor = System.Drawing.Color.Transparent;
    }

    protected override System.Windows.Forms.CreateParams CreateParams
    {
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        get
        {
            System.Windows.Forms.CreateParams createParams = base.CreateParams;
            // Clears the native class name the base Label supplies, so the window is not created
            // as that built-in control type.
            createParams.ClassName = null;
            return createParams;
        }
    }

    [System.ComponentModel.Category("Action")]
    public event System.EventHandler LinkClicked;

    private void OnLinkClicked(System.EventArgs e)
    {
        // Only raised through OnClick when a Url is present; without subscribers nothing happens.
        if (this.LinkClicked != null)
        {
            this.LinkClicked(this, e);
        }
    }

    protected override void OnClick(System.EventArgs e)
    {
        base.OnClick(e);
        // A label without a Url still raises Click but never LinkClicked.
        if (this.url != null)
        {
            this.OnLinkClicked(e);
        }
    }

    protected override void OnParentChanged(System.EventArgs e)
    {
        base.OnParentChanged(e);
        // Re-evaluates the cursor when the control is placed in a container, since DesignMode can
        // answer differently then than when Url was assigned.
        this.UpdateCursor();
    }

    private void UpdateCursor()
    {
        // In design mode the cursor is left alone so the designer's own cursor is kept.
        if (!base.DesignMode)
        {
            base.Cursor = ((this.url == null) ? System.Windows.Forms.Cursors.Default : System.Windows.Forms.Cursors.Hand);
        }
    }

    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
        // With the hand cursor showing, NativeMethods.HandleCursorMessage sees the message first;
        // when it returns true the message counts as handled and the base window procedure is
        // skipped.
        if (base.Cursor == System.Windows.Forms.Cursors.Hand && NativeMethods.HandleCursorMessage(ref m))
        {
            return;
        }
        base.WndProc(ref m);
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
        // Paints the background first, so a transparent BackColor shows the parent before the
        // layout draws on top.
        this.OnPaintBackground(e);
        TextImageLayout layout = this.CreateRenderer();
        layout.Paint(e.Graphics);
        // The layout font differs from Font only when CreateRenderer made an underlined copy for a
        // Url. That copy belongs to this paint and is disposed here, while the control's own Font
        // must stay alive.
        if (layout.GetTextOptions().GetFont() != this.Font)
        {
            layout.GetTextOptions().GetFont().Dispose();
        }
    }

    internal virtual TextImageLayout CreateRenderer()
    {
        // A new underlined Font is created on every paint while a Url is set; OnPaint disposes it
        // after drawing.
        System.Drawing.Font font = (this.Url == null) ? this.Font : new System.Drawing.Font(this.Font, this.Font.Style | System.Drawing.FontStyle.Underline);
        TextImageLayout layout = new TextImageLayout();
        layout.SetBounds(base.ClientRectangle);
        layout.SetRelation(this.ImageRelation);
        layout.GetTextOptions().SetText(base.Text);
        layout.GetTextOptions().SetColor(this.ForeColor);
        layout.GetTextOptions().SetFont(font);
        layout.GetTextOptions().SetAlignment(this.TextAlign);
        // The same flags that GetPreferredSize measures with, so painted and measured text agree.
        layout.GetTextOptions().SetFormatFlags(this.GetTextFormatFlags());
        layout.GetTextOptions().SetOffset(this.TextOffset);
        layout.GetImageOptions().SetImage(base.Image);
        layout.GetImageOptions().SetGap(this.ImageGap);
        layout.GetImageOptions().SetOffset(this.ImageOffset);
        return layout;
    }

    public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
    {
        // With no text the base label's sizing is used, and the image is not added.
        if (this.Text == null || this.Text.Length == 0)
        {
            return base.GetPreferredSize(proposedSize);
        }
        System.Windows.Forms.TextFormatFlags textFormatFlags = this.GetTextFormatFlags();
        // Measures against an effectively unbounded size to get the text's natural extent.
        // Example: text 80×15 with a 16×16 image and gap 4 gives 100×16 for ImageBeforeText, and
        // 80×35 for ImageAboveText.
        System.Drawing.Size result = System.Windows.Forms.TextRenderer.MeasureText(this.Text, this.Font, new System.Drawing.Size(int.MaxValue, int.MaxValue), textFormatFlags);
        if (base.Image != null)
        {
            switch (this.ImageRelation)
            {
                case System.Windows.Forms.TextImageRelation.ImageAboveText:
                case System.Windows.Forms.TextImageRelation.TextAboveImage:
                    result.Width = System.Math.Max(base.Image.Width, result.Width);
                    result.Height += base.Image.Height + this.ImageGap;
                    break;
                case System.Windows.Forms.TextImageRelation.ImageBeforeText:
                case System.Windows.Forms.TextImageRelation.TextBeforeImage:
                    result.Width += base.Image.Width + this.ImageGap;
                    result.Height = System.Math.Max(result.Height, base.Image.Height);
                    // Any other relation, such as Overlay, leaves the measured text size
                    // unchanged.
                    break;
            }
        }
        return result;
    }

    internal System.Windows.Forms.TextFormatFlags GetTextFormatFlags()
    {
        // When AutoSize is on, TextAlign is ignored and MiddleLeft is used, and the AutoSize state
        // is passed along to the flag conversion.
        System.Windows.Forms.TextFormatFlags textFormatFlags = ColorConverter.ToTextFormatFlags(base.AutoSize ? System.Drawing.ContentAlignment.MiddleLeft : this.TextAlign, base.AutoSize);
        if (!base.UseMnemonic)
        {
            // Without mnemonics an '&' is drawn literally instead of underlining the next
            // character.
            textFormatFlags |= System.Windows.Forms.TextFormatFlags.NoPrefix;
        }
        if (base.AutoEllipsis)
        {
            // Ellipsis needs clipped single-line text, so WordBreak and NoClipping are removed
            // before EndEllipsis and SingleLine are added.
            textFormatFlags &= ~(System.Windows.Forms.TextFormatFlags.WordBreak | System.Windows.Forms.TextFormatFlags.NoClipping);
            textFormatFlags |= (System.Windows.Forms.TextFormatFlags.EndEllipsis | System.Windows.Forms.TextFormatFlags.SingleLine);
        }
        return textFormatFlags;
    }
}
