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

    internal override TextImageLayout CreateRenderer() {
        TextImageLayout renderer = base.CreateRenderer();
        renderer.SetAttributes(this.dropShadow);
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
