/// <summary>
/// Extends the image label with a drop shadow described by an ImageDrawAttributes object.
/// CreateRenderer passes that object into the base layout, so the shadow is drawn by the same paint
/// path as text and image. The label subscribes to the object's change notifications and
/// invalidates itself whenever the shadow settings change. The designer persists the object only
/// when it differs from its defaults.
/// </summary>
[System.Serializable]
internal sealed class ShadowLabel : ImageLabel
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ImageDrawAttributes dropShadow;

    public ShadowLabel()
    {
        // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes OnPaint do all
        // drawing into a buffer, and ResizeRedraw repaints the whole label on every resize.
        this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.SupportsTransparentBackColor | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.CacheText | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
        // The overridden BackColor setter turns Empty into Transparent.
        this.BackColor = System.Drawing.Color.Empty;
        // Passing null installs a fresh default object, so dropShadow is never null after
        // construction; ShouldSerializeDropShadow and ResetDropShadow depend on this.
        this.DropShadow = null;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.Category("Appearance")]
    public ImageDrawAttributes DropShadow
    {
        get
        {
            return this.dropShadow;
        }

        set
        {
            if (this.dropShadow != null)
            {
                // Unhooks the old object first, so a replaced shadow can no longer invalidate this
                // label.
                this.dropShadow.RemoveChangedHandler(new System.EventHandler(this.OnDropShadowChanged));
            }
            if (value == null)
            {
                value = new ImageDrawAttributes();
            }
            this.dropShadow = value;
            this.dropShadow.AddChangedHandler(new System.EventHandler(this.OnDropShadowChanged));
            this.Invalidate();
        }
    }

    protected override System.Windows.Forms.CreateParams CreateParams
    {
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        get
        {
            System.Windows.Forms.CreateParams createParams = base.CreateParams;
            // Clears the native class name, as ImageLabel does, for the same reason.
            createParams.ClassName = null;
            return createParams;
        }
    }

    internal override TextImageLayout CreateRenderer()
    {
        TextImageLayout layout = base.CreateRenderer();
        layout.SetAttributes(this.dropShadow);
        return layout;
    }

    private void OnDropShadowChanged(object sender, System.EventArgs e)
    {
        this.Invalidate();
    }

    private bool ShouldSerializeDropShadow()
    {
        // Only a shadow that reports changes from its defaults is serialized.
        return this.dropShadow.IsModified();
    }

    private void ResetDropShadow()
    {
        // Resets the existing object in place, so the same instance and its change subscription
        // stay in effect.
        this.dropShadow.Reset();
    }
}
