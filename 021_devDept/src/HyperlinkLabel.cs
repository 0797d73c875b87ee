/// <summary>
/// A WinForms label that works as a hyperlink once a non-empty Url is set: it switches to a hand
/// cursor, draws its text underlined and raises LinkClicked after each click. Painting bypasses the
/// base label and goes through a fresh TextImageLayout built by CreateRenderer from the current
/// text, font, colour, alignment, format flags, image, spacing and offsets. The layout setters
/// invalidate the control so the next paint picks up the change. GetPreferredSize uses the same
/// GetTextFormatFlags result as painting and adds the image footprint according to
/// TextImageRelation. The background defaults to transparent, and the BackColor override and
/// designer helpers keep it that way.
/// </summary>
[System.Serializable]
internal class HyperlinkLabel : System.Windows.Forms.Label {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string[] arguments;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string url;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private LabelTextMode textMode;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int imageSpacing;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Drawing.Point textOffset;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Drawing.Point imageOffset;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.EventHandler linkClicked;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.TextImageRelation textImageRelation =
        System.Windows.Forms.TextImageRelation.ImageBeforeText;

    public HyperlinkLabel() {
        // Control rejects a transparent BackColor unless this style is enabled, so the style has
        // to be set before the next line.
        this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
        this.BackColor = System.Drawing.Color.Transparent;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.DefaultValue((string) null)]
    public string[] Arguments {
        get { return this.arguments; }
        set { this.arguments = value; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.DefaultValue(LabelTextMode.None)]
    [System.ComponentModel.Category("Appearance")]
    public LabelTextMode TextMode {
        get { return this.textMode; }
        set {
            this.textMode = value;
            // Choosing HTML turns AutoEllipsis on, which GetTextFormatFlags turns into single-line
            // text with an end ellipsis; switching to another mode later leaves AutoEllipsis as it
            // is.
            if (value == LabelTextMode.HTML)
                this.AutoEllipsis = true;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.DefaultValue(0)]
    [System.ComponentModel.Category("Appearance")]
    public int ImageSpacing {
        get { return this.imageSpacing; }
        set {
            this.imageSpacing = value;
            // Repaint so that OnPaint builds a new renderer with the changed spacing.
            this.Invalidate();
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public System.Drawing.Point TextOffset {
        get { return this.textOffset; }
        set {
            this.textOffset = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// A Point cannot be given as a constant DefaultValue, so the designer uses this pair to
    /// persist only non-zero offsets and to reset to (0,0).
    /// </summary>
    private bool ShouldSerializeTextOffset() {
        return !this.textOffset.IsEmpty;
    }

    private void ResetTextOffset() {
        this.textOffset = System.Drawing.Point.Empty;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public System.Drawing.Point ImageOffset {
        get { return this.imageOffset; }
        set {
            this.imageOffset = value;
            this.Invalidate();
        }
    }

    private bool ShouldSerializeImageOffset() {
        return !this.imageOffset.IsEmpty;
    }

    private void ResetImageOffset() {
        this.imageOffset = System.Drawing.Point.Empty;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.DefaultValue(
         System.Windows.Forms.TextImageRelation.ImageBeforeText)]
    public System.Windows.Forms.TextImageRelation TextImageRelation {
        get { return this.textImageRelation; }
        set {
            this.textImageRelation = value;
            this.Invalidate();
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Behavior")]
    [System.ComponentModel.DefaultValue((string) null)]
    public string Url {
        get { return this.url; }
        set {
            // An empty string is treated like null, so "no link" has one form and every link check
            // can simply test for null.
            if (value != null && value.Length == 0) value = null;
            this.url = value;
            this.UpdateCursor();
        }
    }

    /// <summary>
    /// The designer writes Url only when a link is actually set.
    /// </summary>
    private bool ShouldSerializeUrl() {
        return this.url != null;
    }

    /// <summary>
    /// The cursor is derived from Url by UpdateCursor, so it is hidden from the property grid and
    /// never serialized.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public override System.Windows.Forms.Cursor Cursor {
        get { return base.Cursor; }
        set { base.Cursor = value; }
    }

    private bool ShouldSerializeCursor() {
        return false;
    }

    public override System.Drawing.Color BackColor {
        get { return base.BackColor; }
        set {
            // Color.Empty, the usual "reset" value, becomes Transparent here instead of falling
            // back to the parent's colour.
            if (value == System.Drawing.Color.Empty)
                value = System.Drawing.Color.Transparent;
            base.BackColor = value;
        }
    }

    private bool ShouldSerializeBackColor() {
        // Only a non-transparent colour differs from the default, so only such a colour is written
        // by the designer.
        return this.BackColor != System.Drawing.Color.Transparent;
    }

    private void ResetBackColor() {
        this.BackColor = System.Drawing.Color.Transparent;
    }

    protected override System.Windows.Forms.CreateParams CreateParams {
        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.LinkDemand,
             Flags =
                 System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        get {
            System.Windows.Forms.CreateParams x = base.CreateParams;
            // With no class name, the handle is created from the default control window class
            // instead of any native class named in the base parameters, so drawing is left to
            // OnPaint.
            x.ClassName = null;
            return x;
        }
    }

    [System.ComponentModel.Category("Action")]
    public event System.EventHandler LinkClicked {
        add {
            // Lock-free subscribe: combine with a snapshot, then store the result only if the
            // field still holds that snapshot; if another thread changed it in between,
            // CompareExchange returns the new value and the loop retries with it.
            System.EventHandler current = this.linkClicked;
            System.EventHandler previous;
            do {
                previous = current;
                System.EventHandler combined =
                    (System.EventHandler) System.Delegate.Combine(previous, value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(
                    ref this.linkClicked, combined, previous);
            } while ((object) current != (object) previous);
        }
        remove {
            // Same retry loop as add; removing a handler that is not subscribed leaves the list
            // unchanged.
            System.EventHandler current = this.linkClicked;
            System.EventHandler previous;
            do {
                previous = current;
                System.EventHandler remaining =
                    (System.EventHandler) System.Delegate.Remove(previous, value);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(
                    ref this.linkClicked, remaining, previous);
            } while ((object) current != (object) previous);
        }
    }

    private void OnLinkClicked(System.EventArgs e) {
        // Raises with this label as sender; does nothing when there are no subscribers.
        if (this.linkClicked != null)
            this.linkClicked(this, e);
    }

    protected override void OnClick(System.EventArgs e) {
        // Ordinary Click handlers run first; LinkClicked follows only when a link is set.
        base.OnClick(e);
        if (this.url != null) this.OnLinkClicked(e);
    }

    protected override void OnParentChanged(System.EventArgs e) {
        base.OnParentChanged(e);
        // Re-applies the Url-based cursor when the label gets a new parent.
        this.UpdateCursor();
    }

    private void UpdateCursor() {
        // In the designer the cursor is left alone so the design surface keeps its own cursors.
        if (!this.DesignMode) {
            this.Cursor =
                ((this.url == null)
                     ? (System.Windows.Forms.Cursors.Default)
                     : (System.Windows.Forms.Cursors.Hand));
        }
    }

    protected override void WndProc(ref System.Windows.Forms.Message m) {
        // While the hand cursor is shown, NativeMethods.HandleSetCursor gets the message first;
        // when it returns true, the base processing is skipped.
        if (this.Cursor == System.Windows.Forms.Cursors.Hand &&
            NativeMethods.HandleSetCursor(ref m))
            return;
        base.WndProc(ref m);
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
        // The base Label paint is not called, so the background has to be drawn here before the
        // text and image.
        this.OnPaintBackground(e);
        // A new renderer on each paint, so current property values always apply.
        TextImageLayout renderer = this.CreateRenderer();
        renderer.Paint(e.Graphics);
        // The renderer's font is either the control's own Font or an underlined copy made by
        // CreateRenderer. Comparing references picks out the copy, which is disposed here; the
        // control's Font itself must stay alive.
        if (((object) renderer.GetTextOptions().GetFont() != (object) this.Font))
            renderer.GetTextOptions().GetFont().Dispose();
    }

    internal virtual TextImageLayout CreateRenderer() {
        // With a link, the underline is added to the existing style, e.g. Bold becomes Bold |
        // Underline; OnPaint disposes this copy after painting.
        System.Drawing.Font font = ((this.Url == null))
                                       ? (this.Font)
                                       : (new System.Drawing.Font(this.Font,
                                                                  this.Font.Style |
                                                                  System.Drawing.FontStyle.Underline));
        TextImageLayout renderer = new TextImageLayout();
        renderer.SetBounds(this.ClientRectangle);
        renderer.SetRelation(this.TextImageRelation);
        renderer.GetTextOptions().SetText(this.Text);
        renderer.GetTextOptions().SetColor(this.ForeColor);
        renderer.GetTextOptions().SetFont(font);
        renderer.GetTextOptions().SetAlignment(this.TextAlign);
        // These are the same flags GetPreferredSize measures with, so the measured and painted
        // text agree.
        renderer.GetTextOptions().SetFlags(this.GetTextFormatFlags());
        renderer.GetTextOptions().SetOffset(this.TextOffset);
        renderer.GetImageOptions().SetImage(this.Image);
        renderer.GetImageOptions().SetSpacing(this.ImageSpacing);
        renderer.GetImageOptions().SetOffset(this.ImageOffset);
        return renderer;
    }

    public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) {
        // With no text, sizing is left entirely to the base label.
        if (((this.Text == null) || (this.Text.Length == 0)))
            return base.GetPreferredSize(proposedSize);
        System.Windows.Forms.TextFormatFlags flags = this.GetTextFormatFlags();
        // An unbounded proposed size measures the text at its natural width, so only explicit line
        // breaks add lines.
        System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(
            this.Text, this.Font, new System.Drawing.Size(int.MaxValue, int.MaxValue), flags);
        if (this.Image != null) {
            System.Windows.Forms.TextImageRelation relation = this.TextImageRelation;
            // Example: text 80x15, image 16x16, spacing 4. Stacked relations give width
            // max(16,80)=80 and height 15+16+4=35; side-by-side relations give width 80+16+4=100
            // and height max(15,16)=16. Any other relation keeps the text size alone.
            if (relation == System.Windows.Forms.TextImageRelation.ImageAboveText ||
                relation == System.Windows.Forms.TextImageRelation.TextAboveImage) {
                size.Width = System.Math.Max(this.Image.Width, size.Width);
                size.Height += this.Image.Height + this.ImageSpacing;
            } else if (relation == System.Windows.Forms.TextImageRelation.ImageBeforeText ||
                       relation == System.Windows.Forms.TextImageRelation.TextBeforeImage) {
                size.Width += this.Image.Width + this.ImageSpacing;
                size.Height = System.Math.Max(size.Height, this.Image.Height);
            }
        }
        return size;
    }

    internal System.Windows.Forms.TextFormatFlags GetTextFormatFlags() {
        // When AutoSize is on, the label fits its content, so MiddleLeft is used in place of
        // TextAlign.
        System.Windows.Forms.TextFormatFlags flags = ImageEffects.ToTextFormatFlags(
            ((this.AutoSize)
                 ? (System.Drawing.ContentAlignment.MiddleLeft)
                 : (this.TextAlign)),
            this.AutoSize);
        // NoPrefix makes an ampersand show literally instead of underlining the next character.
        if (!this.UseMnemonic)
            flags |= System.Windows.Forms.TextFormatFlags.NoPrefix;
        if (this.AutoEllipsis) {
            // For ellipsis, wrapping and no-clipping are removed and single-line with an end
            // ellipsis is forced, so overflowing text is cut with "..." on one line.
            flags &= ~(System.Windows.Forms.TextFormatFlags.WordBreak |
                       System.Windows.Forms.TextFormatFlags.NoClipping);
            flags |=
                System.Windows.Forms.TextFormatFlags.SingleLine |
                System.Windows.Forms.TextFormatFlags.EndEllipsis;
        }
        return flags;
    }
}
