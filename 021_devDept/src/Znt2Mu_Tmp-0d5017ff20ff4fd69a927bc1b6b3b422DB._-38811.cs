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
            // HTML mode turns AutoEllipsis on, which forces single-line text with an end ellipsis
            // in GetTextFormatFlags; switching away does not turn it off.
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
            // An empty string is stored as null so that serialization, the cursor and the click
            // check all treat it as having no link.
            if (value != null && value.Length == 0) value = null;
            this.url = value;
            this.UpdateCursor();
        }
    }

    private bool ShouldSerializeUrl() {
        return this.url != null;
    }

    [System.ComponentModel.Browsable(false)]
    public override System.Windows.Forms.Cursor Cursor {
        get { return base.Cursor; }
        set { base.Cursor = value; }
    }

    /// <summary>
    /// The cursor follows the Url and is never saved by the designer.
    /// </summary>
    private bool ShouldSerializeCursor() {
        return false;
    }

    public override System.Drawing.Color BackColor {
        get { return base.BackColor; }
        set {
            // Empty is mapped to Transparent so resetting the colour keeps the see-through default
            // rather than inheriting the parent's colour.
            if (value == System.Drawing.Color.Empty)
                value = System.Drawing.Color.Transparent;
            base.BackColor = value;
        }
    }

    private bool ShouldSerializeBackColor() {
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
            // Clearing the class name keeps the control from being created as the native static
            // control, so painting stays in managed code.
            x.ClassName = null;
            return x;
        }
    }

    [System.ComponentModel.Category("Action")]
    public event System.EventHandler LinkClicked {
        // Compare-and-swap loop: the handler list is replaced only if no other thread changed it
        // meanwhile, otherwise the combine is retried on the newer list.
        add {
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

    /// <summary>
    /// Only the null check and the call read the field, so a handler removed on another thread
    /// between them can still fire once.
    /// </summary>
    private void OnLinkClicked(System.EventArgs e) {
        if (this.linkClicked != null)
            this.linkClicked(this, e);
    }

    protected override void OnClick(System.EventArgs e) {
        base.OnClick(e);
        // The click event is raised only when a Url is set; a plain click on a label without one
        // raises only Click.
        if (this.url != null) this.OnLinkClicked(e);
    }

    protected override void OnParentChanged(System.EventArgs e) {
        base.OnParentChanged(e);
        this.UpdateCursor();
    }

    private void UpdateCursor() {
        if (!this.DesignMode) {
            this.Cursor =
                ((this.url == null)
                     ? (System.Windows.Forms.Cursors.Default)
                     : (System.Windows.Forms.Cursors.Hand));
        }
    }

    protected override void WndProc(ref System.Windows.Forms.Message m) {
        // While the hand cursor is shown, the cursor message may be handled natively and never
        // reach the base window procedure.
        if (this.Cursor == System.Windows.Forms.Cursors.Hand &&
            NativeMethods.HandleSetCursor(ref m))
            return;
        base.WndProc(ref m);
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
        this.OnPaintBackground(e);
        LabelRenderer renderer = this.CreateRenderer();
        renderer.Render(e.Graphics);
        // The renderer holds a separate underlined font only when a Url is set; that font is
        // created per paint and must be disposed here, while the control's own Font must not be.
        if (((object) renderer.GetTextInfo().GetFont() != (object) this.Font))
            renderer.GetTextInfo().GetFont().Dispose();
    }

    internal virtual LabelRenderer CreateRenderer() {
        System.Drawing.Font font = ((this.Url == null))
                                       ? (this.Font)
                                       : (new System.Drawing.Font(this.Font,
                                                                  this.Font.Style |
                                                                  System.Drawing.FontStyle.Underline));
        LabelRenderer renderer = new LabelRenderer();
        renderer.SetBounds(this.ClientRectangle);
        renderer.SetTextImageRelation(this.TextImageRelation);
        renderer.GetTextInfo().SetText(this.Text);
        renderer.GetTextInfo().SetForeColor(this.ForeColor);
        renderer.GetTextInfo().SetFont(font);
        renderer.GetTextInfo().SetAlignment(this.TextAlign);
        renderer.GetTextInfo().SetFormatFlags(this.GetTextFormatFlags());
        renderer.GetTextInfo().SetOffset(this.TextOffset);
        renderer.GetImageInfo().SetImage(this.Image);
        renderer.GetImageInfo().SetSpacing(this.ImageSpacing);
        renderer.GetImageInfo().SetOffset(this.ImageOffset);
        return renderer;
    }

    public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) {
        if (((this.Text == null) || (this.Text.Length == 0)))
            return base.GetPreferredSize(proposedSize);
        System.Windows.Forms.TextFormatFlags flags = this.GetTextFormatFlags();
        // Text is measured without any width limit, so the preferred size is one unwrapped block
        // of text.
        System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(
            this.Text, this.Font, new System.Drawing.Size(int.MaxValue, int.MaxValue), flags);
        if (this.Image != null) {
            System.Windows.Forms.TextImageRelation relation = this.TextImageRelation;
            // Stacked layouts add the image height and spacing below or above the text; with text
            // 80x16, image 16x16 and spacing 4 this gives 80x36.
            if (relation == System.Windows.Forms.TextImageRelation.ImageAboveText ||
                relation == System.Windows.Forms.TextImageRelation.TextAboveImage) {
                size.Width = System.Math.Max(this.Image.Width, size.Width);
                size.Height += this.Image.Height + this.ImageSpacing;
            } else if (relation == System.Windows.Forms.TextImageRelation.ImageBeforeText ||
                       relation == System.Windows.Forms.TextImageRelation.TextBeforeImage) {
                // Side-by-side layouts add image width and spacing; the same values give 100x16.
                // Overlay does not grow the text size.
                size.Width += this.Image.Width + this.ImageSpacing;
                size.Height = System.Math.Max(size.Height, this.Image.Height);
            }
        }
        return size;
    }

    internal System.Windows.Forms.TextFormatFlags GetTextFormatFlags() {
        System.Windows.Forms.TextFormatFlags flags = ImageEffects.ToTextFormatFlags(
            ((this.AutoSize)
                 ? (System.Drawing.ContentAlignment.MiddleLeft)
                 : (this.TextAlign)),
            this.AutoSize);
        if (!this.UseMnemonic)
            flags |= System.Windows.Forms.TextFormatFlags.HidePrefix;
        if (this.AutoEllipsis) {
            // Ellipsis needs clipping and a single line, so word wrapping and no-clipping are
            // removed first.
            flags &= ~(System.Windows.Forms.TextFormatFlags.WordBreak |
                       System.Windows.Forms.TextFormatFlags.NoClipping);
            flags |=
                System.Windows.Forms.TextFormatFlags.SingleLine |
                System.Windows.Forms.TextFormatFlags.EndEllipsis;
        }
        return flags;
    }
}

[System.Serializable]
internal sealed class DropShadowLabel : HyperlinkLabel {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private DropShadow dropShadow;

    public DropShadowLabel() {
        this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint |
                      System.Windows.Forms.ControlStyles.ResizeRedraw |
                      System.Windows.Forms.ControlStyles.
                          SupportsTransparentBackColor |
                      System.Windows.Forms.ControlStyles.
                          AllPaintingInWmPaint |
                      System.Windows.Forms.ControlStyles.CacheText |
                      System.Windows.Forms.ControlStyles.
                          OptimizedDoubleBuffer, true);
        // Setting Empty goes through the BackColor override and ends up Transparent.
        this.BackColor = System.Drawing.Color.Empty;
        // Passing null installs a fresh default shadow, so the field is never null after
        // construction.
        this.DropShadow = null;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public DropShadow DropShadow {
        get { return this.dropShadow; }
        set {
            // The old shadow is unsubscribed first so it cannot keep invalidating this label after
            // being replaced.
            if ((this.dropShadow != null))
                this.dropShadow.RemoveChangedHandler(this.OnDropShadowChanged);
            if ((value == null))
                value = new DropShadow();
            this.dropShadow = value;
            this.dropShadow.AddChangedHandler(this.OnDropShadowChanged);
            this.Invalidate();
        }
    }

    protected override System.Windows.Forms.CreateParams CreateParams {
        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.LinkDemand,
             Flags =
                 System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        get {
            System.Windows.Forms.CreateParams x = base.CreateParams;
            x.ClassName = null;
            return x;
        }
    }

    internal override LabelRenderer CreateRenderer() {
        LabelRenderer renderer = base.CreateRenderer();
        renderer.SetDropShadow(this.dropShadow);
        return renderer;
    }

    private void OnDropShadowChanged(object sender, System.EventArgs e) {
        this.Invalidate();
    }

    private bool ShouldSerializeDropShadow() {
        // Relies on the field never being null, which the DropShadow setter guarantees.
        return this.dropShadow.IsNonDefault();
    }

    private void ResetDropShadow() {
        this.dropShadow.Reset();
    }
}

[System.Serializable]
internal sealed class IPAddressRange : IFreezable {
    internal RangeOptions options;

    private bool locked;

    private ChangeHandler2 changed;

    private System.Net.IPAddress startAddress;

    private System.Net.IPAddress endAddress;

    public IPAddressRange() {
    }

    public IPAddressRange(System.Net.IPAddress start, System.Net.IPAddress end) {
        CallerGuard.ThrowIfNull(start, StringResolver.Lookup(966155724));
        CallerGuard.ThrowIfNull(end, StringResolver.Lookup(966155736));
        if (start.AddressFamily != end.AddressFamily)
            throw new LocalizedException(StringResolver.Lookup(966155731));
        if (start == System.Net.IPAddress.None || start == System.Net.IPAddress.IPv6None ||
            end == System.Net.IPAddress.None || end == System.Net.IPAddress.IPv6None)
            throw new LocalizedException(StringResolver.Lookup(966155710));
        if (IpAddressLicense.CompareAddresses(start, end) > 0) {
            this.startAddress = end;
            this.endAddress = start;
            return;
        }
        this.startAddress = start;
        this.endAddress = end;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void AddChangeHandler(ChangeHandler2 handler) {
        ChangeHandler2 current = this.changed;
        ChangeHandler2 previous;
        do {
            previous = current;
            ChangeHandler2 combined = (ChangeHandler2) System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.changed,
                                                                   combined,
                                                                   previous);
        } while ((object) current != (object) previous);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void RemoveChangeHandler(ChangeHandler2 handler) {
        ChangeHandler2 current = this.changed;
        ChangeHandler2 previous;
        do {
            previous = current;
            ChangeHandler2 remaining = (ChangeHandler2) System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.changed,
                                                                   remaining,
                                                                   previous);
        } while ((object) current != (object) previous);
    }

    private void OnChanged(ChangeArgs e) {
        if (this.changed != null)
            this.changed(this, e);
    }

    public System.Net.IPAddress GetStart() {
        return this.startAddress;
    }

    /// <summary>
    /// Unlike the constructor, this setter does not check the address family or order against the
    /// end, so Contains can see a start above the end and match nothing.
    /// </summary>
    public void SetStart(System.Net.IPAddress address) {
        this.EnsureNotLocked();
        // Only the start setter honours the read-only option; the end setter checks just the lock.
        if (((this.options != null) &&
             this.options.IsReadOnly))
            throw new LocalizedException(StringResolver.Lookup(966144305));
        if ((address == System.Net.IPAddress.None) || (address == System.Net.IPAddress.IPv6None))
            throw new LocalizedException(StringResolver.Lookup(966155710));
        // Comparison is by reference, so an equal address in a new instance still raises the
        // change event.
        if ((this.startAddress != address)) {
            this.startAddress = address;
            this.OnChanged(new ChangeArgs(StringResolver.Lookup(966155653), this));
        }
    }

    public System.Net.IPAddress GetEnd() {
        return this.endAddress;
    }

    public void SetEnd(System.Net.IPAddress address) {
        this.EnsureNotLocked();
        if ((address == System.Net.IPAddress.None) || (address == System.Net.IPAddress.IPv6None))
            throw new LocalizedException(StringResolver.Lookup(966155710));
        if ((this.endAddress != address)) {
            this.endAddress = address;
            this.OnChanged(new ChangeArgs(StringResolver.Lookup(966155665), this));
        }
    }

    /// <summary>
    /// Both bounds are inclusive; on a range built with the parameterless constructor the bounds
    /// are null and the comparison receives null.
    /// </summary>
    public bool Contains(System.Net.IPAddress address) {
        if (IpAddressLicense.CompareAddresses(address, this.startAddress) >= 0 &&
            IpAddressLicense.CompareAddresses(address, this.endAddress) <= 0)
            return true;
        return false;
    }

    public override string ToString() {
        if (this.startAddress != null && this.endAddress != null)
            return this.startAddress.ToString() + StringResolver.Lookup(966155628) +
                   this.endAddress.ToString();
        return base.ToString();
    }

    /// <summary>
    /// Locking is one-way; nothing in this type clears the flag, and every later setter call
    /// throws.
    /// </summary>
    void IFreezable.Lock() {
        this.locked = true;
    }

    private void EnsureNotLocked() {
        if (this.locked)
            throw new LocalizedException(StringResolver.Lookup(966140543), StringResolver.Lookup(966155622));
    }
}

[System.Serializable]
internal sealed class IconMap : StateBag {
    private readonly System.Collections.Hashtable imageCache =
        new System.Collections.Hashtable();

    public IconMap() : base(StringResolver.Lookup(966155636)) {
    }

    public System.Drawing.Bitmap this[string key] {
        get {
            return this.GetValue(key, new string[0]) as System.Drawing.Bitmap;
        }
        set {
            // Replacing an entry drops any cached bitmap for its old path, so a later lookup
            // cannot return the stale image.
            string path = this.GetPath(key, new string[0]);
            if ((path != null))
                this.imageCache.Remove(path);
            this.SetValue(key, value);
        }
    }

    public System.Drawing.Bitmap this[string key, string[] fallbackKeys] {
        get {
            return this.GetValue(key, fallbackKeys) as System.Drawing.Bitmap;
        }
    }

    internal override bool WriteXml(System.Xml.XmlWriter writer, SerializationContext context) {
        CallerGuard.ThrowIfNull(writer, StringResolver.Lookup(966147586));
        if (!this.HasItems())
            return true;
        writer.WriteStartElement(StringResolver.Lookup(966155584));
        System.Drawing.Image image;
        System.IO.MemoryStream stream;
        // Entries that are neither an image nor a path string are left out of the output, so they
        // do not survive a save and reload.
        foreach (System.Collections.DictionaryEntry entry in this.GetItems()) {
            image = entry.Value as System.Drawing.Image;
            string path = entry.Value as string;
            string key = entry.Key as string;
            if (image != null || path != null) {
                writer.WriteStartElement(StringResolver.Lookup(966155636));
                writer.WriteAttributeString(StringResolver.Lookup(966147899), key);
                if (path != null) {
                    writer.WriteAttributeString(StringResolver.Lookup(966155613), path);
                } else {
                    // The capacity is only a size hint taken from the pixel count; the stream
                    // grows as the PNG is written.
                    stream = new System.IO.MemoryStream(image.Width * image.Height);
                    try {
                        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        stream.Flush();
                        string data = System.Convert.ToBase64String(stream.ToArray());
                        writer.WriteCData(data);
                    } finally {
                        ((System.IDisposable) stream).Dispose();
                    }
                }
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        return true;
    }

    internal override bool ReadXml(System.Xml.XmlReader reader) {
        CallerGuard.ThrowIfNull(reader, StringResolver.Lookup(966147886));
        this.EnsureNotLocked();
        // Existing items are cleared before the element name is checked, so a reader on the wrong
        // element still leaves the store empty and returns false.
        this.GetItems().Clear();
        if (reader.Name != StringResolver.Lookup(966155584)) {
            return false;
        }
        // An empty container element is consumed so the reader ends past it, as it does after a
        // full read.
        if (reader.IsEmptyElement) {
            reader.Read();
            return true;
        }
        reader.Read();
        while (!reader.EOF) {
            reader.MoveToContent();
            if (reader.IsStartElement()) {
                string name = reader.Name;
                if (name != null && name == StringResolver.Lookup(966155636)) {
                    string key = reader.GetAttribute(StringResolver.Lookup(966147899));
                    // An item without a key stops the read and returns false; items added before
                    // it stay in the store.
                    if ((key == null))
                        return false;
                    key = key.Trim();
                    string path = reader.GetAttribute(StringResolver.Lookup(966155613));
                    if (path == null) {
                        if (reader.IsEmptyElement) return false;
                        reader.Read();
                        // The CDATA body holds a base64 PNG; an empty element with no path
                        // attribute is rejected as malformed rather than read as an empty image.
                        byte[] buffer = System.Convert.FromBase64String(reader.ReadString());
                        reader.Read();
                        System.IO.MemoryStream stream =
                            new System.IO.MemoryStream(buffer);
                        try {
                            System.Drawing.Image image =
                                System.Drawing.Image.FromStream(stream);
                            this.GetItems().Add(key, image);
                        } finally {
                            ((System.IDisposable) stream).Dispose();
                        }
                    } else {
                        this.GetItems().Add(key, path);
                        reader.Read();
                    }
                } else {
                    // Unknown child elements are skipped whole so their content is not read as
                    // items.
                    reader.Skip();
                }
            } else {
                // Reaching the container's end tag consumes it and ends the loop.
                reader.Read();
                break;
            }
        }
        return true;
    }

    public void SetPath(string key, string path) {
        this.SetValue(key, path);
    }

    protected override object GetValue(string key, params string[] fallbackKeys) {
        // Entries hold either a Bitmap or a path string; a path resolves through the cache, and
        // anything else yields null so the fallback keys are tried in order.
        object value = this.ResolveImage(this.GetItems()[key]);
        if (value != null)
            return value;
        if (fallbackKeys != null && fallbackKeys.Length != 0) {
            foreach (string fallbackKey in fallbackKeys) {
                value = this.ResolveImage(this.GetItems()[fallbackKey]);
                if (value != null)
                    return value;
            }
        }
        return null;
    }

    private object ResolveImage(object value) {
        string path = value as string;
        if (path != null) {
            // A cached plain object marks a path that failed to load, so the load is not retried;
            // the final cast turns that marker back into null.
            value = this.imageCache[path];
            if (value == null) {
                value = CompatibilityHelper.LoadImage(path, null);
                // Paths with this prefix are never cached, so each lookup loads them again.
                if (!path.StartsWith(StringResolver.Lookup(966155607))) {
                    if (value == null)
                        this.imageCache[path] = new object();
                    else
                        this.imageCache[path] = value;
                }
            }
        }
        return value as System.Drawing.Bitmap;
    }

    public string GetPath(string key, string[] fallbackKeys) {
        // A non-null entry ends the search even when it is an image rather than a path, so a key
        // holding an image returns null and its fallback keys are not consulted.
        object value = this.GetItems()[key];
        if (value != null)
            return value as string;
        if (fallbackKeys != null && fallbackKeys.Length != 0) {
            foreach (string fallbackKey in fallbackKeys) {
                value = this.GetItems()[fallbackKey];
                if (value != null)
                    return value as string;
            }
        }
        return null;
    }
}
