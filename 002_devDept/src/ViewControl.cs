/*
 * Serves as the base user control for views hosted in a LicenseForm, held in Context. Layout,
 * dialogs, busy state and navigation are all passed on to Context, so most helpers need Context to
 * be set before they are called. Theme colours, fonts and skins are read from the Context theme's
 * maps, and each has a built-in fallback. The change event and the message dialogs switch to the
 * UI thread through Invoke. Keyboard shortcuts either load a license file from disk or reapply the
 * current one with diagnostics on, and both then request a retry.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Base control which is extended by most of the other controls in the library.
/// </summary>
internal class ViewControl : UserControl
{
    /// <summary>
    /// NavigateNext sets NextItem and NextAsDialog just before it shows the next view.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResultCallback NextItem;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boolean NextAsDialog;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler changed;
    /// <summary>
    /// The hosting form. ApplyTheme, GetThemeColor, GetText, PaintBackdrop and SetIsBusy check it
    /// for null. Most other helpers call into it directly and throw if it is missing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal LicenseForm Context;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LicenseComponent host;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Boolean isBusy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Boolean ShowToolbar = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Boolean allowSave = true;

    protected ViewControl(LicenseComponent m)
    {
        Application.EnableVisualStyles();
        host = m;
        // The control paints itself with double buffering. Because of AllPaintingInWmPaint, the
        // background is not painted separately, which is why OnPaint goes through PaintBackdrop to
        // paint it.
        SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        Size = new Size(684, 421);
        BackColor = ThemeProvider.DefaultBackColor;
        DockPadding.All = 8;
        // This is applied after the first SetStyle call, so the control does not accept a
        // transparent BackColor.
        SetStyle(ControlStyles.SupportsTransparentBackColor, false);
        this.BackgroundImageLayout = ImageLayout.None;
        AutoScaleMode = AutoScaleMode.Dpi;
        // CreateFont is given two candidate family names. If it returns null, the inherited font
        // is kept.
        this.Font = LicenseForm.CreateFont(9.0f, FontStyle.Regular, new string[] { StringTable.GetString(-908980366), StringTable.GetString(-908980383) }) ?? this.Font;
    }

    /// <summary>
    /// This constructor passes a null host, so GetHost returns null for controls built this way.
    /// </summary>
    private ViewControl() : this(null)
    {
    }

    #region Event

    /// <summary>
    /// Adds the handler without a lock. It combines the handler with a snapshot of the field and
    /// publishes the result only if the field still equals that snapshot. If another thread changed
    /// it in the meantime, the loop tries again with the new value.
    /// </summary>
    public void AddChanged(EventHandler handler)
    {
        EventHandler handler2;
        EventHandler compareHandler = changed;
        do
        {
            handler2 = compareHandler;
            EventHandler temp = (EventHandler)Delegate.Combine(handler2, handler);
            compareHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref changed, temp, handler2);
        }
        while (compareHandler != handler2);
    }

    /// <summary>
    /// Removes the handler the same way as AddChanged. Removing a handler that was never added
    /// leaves the list as it was.
    /// </summary>
    public void RemoveChanged(EventHandler handler)
    {
        EventHandler handler2;
        EventHandler compareHandler = changed;
        do
        {
            handler2 = compareHandler;
            EventHandler temp = (EventHandler)Delegate.Remove(handler2, handler);
            compareHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref changed, temp, handler2);
        }
        while (compareHandler != handler2);
    }

    protected internal virtual void OnViewChanged(EventArgs e)
    {
        // Invoke is synchronous, so a background caller waits until the theme update and the
        // handlers have run on the UI thread.
        if (InvokeRequired)
        {
            Invoke(new EventHandler(RaiseChanged), new object[] { this, e });
        }
        else
        {
            RaiseChanged(this, e);
        }
    }

    private void RaiseChanged(object sender, EventArgs e)
    {
        // The theme is applied before the handlers run, so they see the new colours.
        // Invalidate(true) then repaints this control and all its children.
        ApplyTheme();
        if (changed != null) { changed(this, e); }
        Invalidate(true);
    }
    #endregion

    #region Public properties

    public LicenseForm GetContext() { return Context; }

    public LicenseComponent GetHost() { return host; }

    public virtual Boolean GetIsBusy() { return isBusy; }

    public virtual void SetIsBusy(Boolean value)
    {
        isBusy = value;
        // The busy state is copied to Context only when a Context exists.
        if (this.Context != null) { this.Context.SetBusy(value); }
    }

    public Boolean GetShowToolbar() { return ShowToolbar; }
    public Boolean GetAllowSave() { return allowSave; }
    public void SetAllowSave(Boolean i) { allowSave = i; }
    #endregion

    /// <summary>
    /// Paints the background for the control and sets the outside part.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pe)
    {
        PaintBackdrop(pe);
    }

    internal void PaintBackdrop(PaintEventArgs pe)
    {
        // The base background and paint are drawn first, so the image or gradient below is drawn
        // on top of them.
        base.OnPaintBackground(pe);
        base.OnPaint(pe);

        Image img = null;
        if (this.Context != null && this.Context.GetTheme() != null)
        {
            img = this.Context.GetBackgroundImage(this.Context.GetTheme().GetLabelMap()[StringTable.GetString(-908951133), new string[] { StringTable.GetString(-908951145) }], null);
        }

        if (img != null)
        {
            // The source rectangle starts at the parent's location, or at this control's own
            // location when there is no parent. This draws the part of the shared background image
            // that lies under that position.
            Point location = Parent == null ? Location : Parent.Location;
            pe.Graphics.DrawImage(img, 0, 0, new Rectangle(location.X, location.Y, Width, Height), GraphicsUnit.Pixel);
        }
        else
        {
            // Without an image, a 700×600 ellipse is filled with a radial gradient. On the default
            // 684×421 control, the ellipse starts at (284,121) and is centred at (634,421), near
            // the bottom-right corner. Only its upper-left part is visible, fading from the centre
            // colour to transparent.
            Rectangle rectangle = new Rectangle(Width - 400, Height - 300, 700, 600);

            using (var gp = new System.Drawing.Drawing2D.GraphicsPath())
            {
                gp.AddEllipse(rectangle);
                using (var brush = new System.Drawing.Drawing2D.PathGradientBrush(gp))
                {
                    brush.CenterColor = GetThemeColor(Color.FromArgb(119, 145, 191), StringTable.GetString(-908947245), new string[] { StringTable.GetString(-908947332), StringTable.GetString(-908951145) });
                    brush.SurroundColors = new Color[] { Color.Transparent };

                    pe.Graphics.FillPath(brush, gp);
                }
            }
        }

        // At design time, a black 170×21 strip is drawn at the bottom-left corner.
        if (DesignMode)
            pe.Graphics.FillRectangle(Brushes.Black, new Rectangle(0, Height - 21, 170, 21));
    }

    protected internal virtual void OnWorkspaceAttached(LicenseValidator validator)
    {
    }

    protected internal virtual void OnUnsupported()
    {
        // Throws NotSupportedException unless a subclass overrides it.
        throw new NotSupportedException(StringTable.GetString(-908983528));
    }

    protected internal virtual void OnActivated(Boolean visible)
    {
        // Requires Context. The accept button gets focus only when it is a Control.
        var txt = Context.AcceptButton as Control;
        if (txt != null) { txt.Focus(); }
    }

    protected Button CreateButton(String a, Int32 b)
    {
        // The height is 27 pixels times the vertical scaling factor.
        ActionButton button = new ActionButton { Height = (Int32)(27 * ScalingHolder.scalingSize.Height), Top = 2, Name = a, Text = ResourceFormatter.Format(a, Array.Empty<object>()) };

        using (Bitmap i = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
        using (Graphics g = Graphics.FromImage(i))
        {
            StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
            sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            // The text is measured typographically with the hotkey prefix shown, and the layout
            // width is limited to the Context's width.
            SizeF sz = g.MeasureString(button.Text, this.Font, GetContext().Width, sf);
            // Text wider than 95 scaled pixels gets its rounded-up width plus 20 scaled pixels of
            // padding; narrower text gets the 95-pixel minimum. At a scale of 1, a width of 130.2
            // gives 151 and a width of 60 gives 95.
            float minWidth = 95 * ScalingHolder.scalingSize.Width;
            if (sz.Width > minWidth)
                button.Width = (Int32)Math.Ceiling(sz.Width) + (Int32)(20 * ScalingHolder.scalingSize.Width);
            else
                button.Width = (Int32)minWidth;
        }

        AddControl(button, b);

        return button;
    }

    protected Button CreateButton(String a)
    {
        return CreateButton(a, -1);
    }

    protected Label CreateLabel(String a, String b, Image c, Int32 d)
    {
        ImageLabel text = new ImageLabel();

        // When a is null, the label shows b, the Url value, as is. Otherwise a is formatted
        // through ResourceFormatter.
        text.Text = a == null ? b : ResourceFormatter.Format(a, Array.Empty<object>());
        text.Url = b;

        text.Image = c;
        text.AutoSize = true;
        text.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        text.BackColor = System.Drawing.Color.Transparent;
        text.Aliases = new String[] { StringTable.GetString(-908981246), StringTable.GetString(-908947204) };
        text.Top = -1;

        ImageLabel nt = text;

        // The label must be added before its auto-size width is read. After that, AutoSize is
        // turned off and the size is fixed at 32 pixels high and 8 pixels wider; an auto width of
        // 100 becomes 108.
        AddControl(nt, d);

        Int32 width = nt.Width;

        nt.AutoSize = false;
        nt.Height = 32;
        nt.Width = width + 8;
        nt.Top = 0;

        return nt;
    }

    protected Label CreateLabel(String a, String b, Image c)
    {
        return CreateLabel(a, b, c, -1);
    }

    protected void AddControl(Control a, Int32 b)
    {
        GetContext().AddControl(a, b);
    }

    protected void AddControl(Control a)
    {
        GetContext().AddControl(a, -1);
    }

    protected void ResetLayout()
    {
        GetContext().ResetLayout();
    }

    protected void SetFooter(String a, String b)
    {
        GetContext().SetFooter(a, b);
    }

    protected void RequestAction(ResultCode a)
    {
        GetContext().RequestAction(a);
    }

    public void Navigate(String a, ResultCallback b, Boolean c)
    {
        // The host is passed as an ISettingsStore, which is null when the host does not implement
        // that interface.
        NavigateTo(GetHost() as ISettingsStore, a, b, c);
    }

    public void Navigate(String a, ResultCallback b)
    {
        Navigate(a, b, false);
    }

    public void NavigateTo(ISettingsStore store, String a, ResultCallback b, Boolean c)
    {
        GetContext().GetWorkspace().Navigate(store, a, b, c);
    }

    protected void NavigateNext(ViewControl ug, ResultCallback callback, Boolean j)
    {
        // The callback and the dialog flag are stored before the view is shown, so they are
        // already set when it becomes visible.
        NextItem = callback;
        NextAsDialog = j;
        GetContext().ShowView(ug, true);
    }

    protected void NavigateNext(ViewControl ug, ResultCallback callback)
    {
        NavigateNext(ug, callback, false);
    }

    protected internal virtual void OnInitialized()
    {
    }

    /// <summary>
    /// Like MessageBox but considers the predefined palette
    /// </summary>
    protected DialogResult ShowForm(Form f)
    {
        return GetContext().ShowDialogForm(f);
    }

    protected DialogResult ShowError(String e, Exception f, String k, DialogOptions h, MessageBoxButtons d)
    {
        // This call runs on the calling thread. When Invoke re-enters from another thread, it runs
        // again on the UI thread.
        GetContext().PrepareMessage();

        if (InvokeRequired)
        {
            return (DialogResult)Invoke(new ShowErrorDelegate(ShowError), new object[] { e, f, k, h, d });
        }
        else
        {
            ErrorLogger ac = ErrorLogger.Create(this, e, f, k, h, d);
            ac.SetModal(true);
            return ShowForm(ac);
        }
    }

    /// <summary>
    /// Like MessageBox but considers the predefined palette
    /// </summary>
    protected DialogResult ShowMessage(String a, String b, String y, MessageBoxButtons c, MessageBoxIcon d, MessageBoxDefaultButton mbDefaultButton, DialogOptions mbRuleset, Object mbInfo)
    {
        // Returns None without showing anything when this control or Context has been disposed.
        // This check happens before any switch to the UI thread.
        if (this.IsDisposed || this.GetContext().IsDisposed)
            return DialogResult.None;

        // A null caption is replaced before the thread switch, so the re-entered call already sees
        // the default.
        if (y == null)
            y = StringTable.GetString(-908936787);

        if (InvokeRequired)
        {
            return (DialogResult)Invoke(new ShowMessageDelegate(ShowMessage), new object[] { a, b, y, c, d, mbDefaultButton, mbRuleset, mbInfo });
        }
        else
        {
            // The dialog is disposed once ShowForm returns.
            using (ErrorLogger ac = new ErrorLogger(a, b, y, c, d, mbDefaultButton, mbRuleset, mbInfo))
            {
                ac.SetModal(true);
                return ShowForm(ac);
            }
        }
    }

    /// <summary>
    /// Like MessageBox but considers the predefined palette
    /// </summary>
    protected DialogResult ShowMessage(String a, String b, MessageBoxButtons t, MessageBoxIcon i)
    {
        // Each argument moves one place along: a becomes the second argument and b the third, with
        // a null first argument. Button1 is the default button, SupportButtons the options, and no
        // info object is passed.
        return ShowMessage(null, a, b, t, i, MessageBoxDefaultButton.Button1, DialogOptions.SupportButtons, null);
    }

    /// <summary>
    /// Like MessageBox but considers the predefined palette
    /// </summary>
    protected DialogResult ShowMessage(String a)
    {
        return ShowMessage(a, null, MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    protected void AddControls(ControlGroup group, Control[] controlsToMove)
    {
        GetContext().AddControls(group, controlsToMove);
    }

    protected internal virtual void ApplyTheme()
    {
        // Does nothing when there is no Context or no theme.
        if (Context == null || Context.GetTheme() == null) { return; }

        this.BackColor = Context.GetTheme().GetColorMap()[StringTable.GetString(-908951133), new string[] { StringTable.GetString(-908951145) }];

        ApplyThemeToControls(this.Controls, this, false);
    }

    /// <summary>
    /// Labels, radio buttons and check boxes at the top level default to White, or to the theme
    /// colour for the first key. Inside a SkinnedPanel they default to Black, or to the theme
    /// colour for the second key. Once recursive is set, it stays set for every nested panel.
    /// </summary>
    private void ApplyThemeToControls(Control.ControlCollection controls, Control parentControl, bool recursive)
    {
        // Set labels ForeColor
        Color defaultTextColor = GetThemeColor(Color.White, StringTable.GetString(-908942081), new string[] { });
        if (parentControl is SkinnedPanel || recursive)
        {
            defaultTextColor = GetThemeColor(Color.Black, StringTable.GetString(-908936202), new string[] { });
            recursive = true;
        }

        foreach (Control cntrl in controls)
        {
            ImageLabel textCntrl = cntrl as ImageLabel;
            if (textCntrl != null)
            {
                cntrl.ForeColor = defaultTextColor;

                // The font comes from Context according to the label's style; Default keeps the
                // current font.
                switch (textCntrl.Alignment)
                {
                    case LabelFontStyle.Title:
                        cntrl.Font = Context.GetTitleFont();
                        break;

                    case LabelFontStyle.Heading:
                        cntrl.Font = Context.GetHeadingFont();
                        break;

                    case LabelFontStyle.Subtitle:
                        cntrl.Font = Context.GetSubtitleFont();
                        break;

                    case LabelFontStyle.Large:
                        cntrl.Font = Context.GetLargeFont();
                        break;

                    case LabelFontStyle.Small:
                        cntrl.Font = Context.GetSmallFont();
                        break;

                    case LabelFontStyle.Default:
                        break;
                }

                // The first alias is the colour name to look up and the full alias list is the
                // fallback, with the default text colour used when neither matches.
                if (textCntrl.Aliases != null && textCntrl.Aliases.Length > 0)
                    cntrl.ForeColor = GetThemeColor(defaultTextColor, textCntrl.Aliases[0], textCntrl.Aliases);
                var shadowCntrl = textCntrl as ShadowLabel;
                if (shadowCntrl != null)
                {
                    // The drop shadow is turned off when the icon-map text matches one specific
                    // value. Otherwise its colour comes from the theme.
                    if (GetText(StringTable.GetString(-908980983), StringTable.GetString(-908947495)) == StringTable.GetString(-908948479)) shadowCntrl.DropShadow.Enabled = false;
                    else shadowCntrl.DropShadow.Color = GetThemeColor(Color.Black, StringTable.GetString(-908980878), new string[] { });
                }
            }

            if (cntrl is RadioButton)
            {
                cntrl.ForeColor = defaultTextColor;
            }
            else if (cntrl is CheckBox)
            {
                cntrl.ForeColor = defaultTextColor;
            }

            // The ActionButton check comes first. Any Panel is recursed into, but only a
            // SkinnedPanel also gets a skin.
            if (cntrl is ActionButton)
            {
                (cntrl as ActionButton).SubStyle = Context.GetTheme().GetSubStyle();
            }
            else if (cntrl is Panel)
            {
                SkinnedPanel gp = cntrl as SkinnedPanel;
                if (gp != null && Context != null)
                {
                    gp.Skin = Context.GetTheme().GetLabelMap()[StringTable.GetString(-908983469)];
                }

                // The panel is passed as the new parent, so a SkinnedPanel switches its
                // descendants to the nested default colour.
                ApplyThemeToControls(cntrl.Controls, cntrl, recursive);
            }
        }
    }

    protected Color GetThemeColor(Color defaultColor, String name, String[] frameworkColors)
    {
        if (Context == null || Context.GetTheme() == null)
            return defaultColor;
        else
        {
            // Search for name in custom palette
            Color foundColor = Context.GetTheme().GetColorMap()[name, frameworkColors];

            // Color.Empty means the lookup found no match, so the caller's default is used
            // instead.
            if (foundColor == Color.Empty) { return defaultColor; }
            else { return foundColor; }
        }
    }

    protected String GetText(String name, String defaultValue)
    {
        // If custom palette is null return default value
        if (Context == null) { return defaultValue; }

        // Returns the icon-map entry when its keys contain name. This check needs Context to have
        // a theme.
        if (Context.GetTheme().GetIconMap().GetKeys().Contains(name)) { return Context.GetTheme().GetIconMap()[name]; }
        else { return defaultValue; }
    }

    protected internal virtual void OnPreviewKeyDown(Object sender, KeyEventArgs e)
    {
        // Ctrl+Alt+F10 loads a license file and Ctrl+Alt+F11 retries with diagnostics. All other
        // keys are ignored.
        if (e.KeyData == (Keys.F10 | Keys.Control | Keys.Alt))
        {
            OpenProjectFile();
        }
        else if (e.KeyData == (Keys.F11 | Keys.Control | Keys.Alt))
        {
            RetryWithDiagnostics();
        }
    }

    protected virtual void RetryWithDiagnostics()
    {
        // Runs only when there is a host whose license info holds a document.
        if (GetHost() != null && GetHost().GetLicenseInfo().HasDocument())
        {
            LicenseValidator validator = GetContext().GetWorkspace();

            // Diagnostics are turned on and the cache is bypassed before the document is
            // reapplied, and then a retry is requested.
            validator.GetOptions().SetDiagnostics(true);
            validator.SetUseCache(false);

            validator.ApplyLicense(GetHost().GetLicenseInfo().GetDocument(), null);
            RequestAction(ResultCode.Retry);
        }
    }

    protected virtual void OpenProjectFile()
    {
        // The dialog is disposed in finally, so it is released on every path, including the early
        // returns.
        OpenFileDialog openFileDialog = new OpenFileDialog();
        try
        {
            openFileDialog.Title = ResourceFormatter.Format(StringTable.GetString(-908983368), Array.Empty<object>());
            openFileDialog.Filter = String.Format(StringTable.GetString(-908983389), ResourceFormatter.Format(StringTable.GetString(-908983299), Array.Empty<object>()));
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    SecureDocument k = new SecureDocument(openFileDialog.FileName);
                    // The file is copied into the data directory under its original file name.
                    String destFileName = Path.Combine(DirectoryLocator.GetDataDirectory(), Path.GetFileName(openFileDialog.FileName));
                    // If a file with that name already exists, any answer other than Yes,
                    // including No or Cancel, stops before anything is saved.
                    if (File.Exists(destFileName) && ShowMessage(StringTable.GetString(-908983317), null, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) != DialogResult.Yes) { return; }
                    // The file is saved first, then the license is applied, and then a retry is
                    // requested.
                    k.SaveToPath(destFileName, false, default(IXmlContext), false, true);
                    GetContext().GetWorkspace().ApplyLicense(k, null);
                    RequestAction(ResultCode.Retry);

                    return;
                }
                catch (Exception ex)
                {
                    // Any failure in loading, saving or applying the file is shown in an error
                    // dialog, and the method then returns normally.
                    ShowError(null, ex, null, DialogOptions.SupportButtons, MessageBoxButtons.OK);
                }
            }
        }
        finally
        {
            openFileDialog.Dispose();
        }
    }

    protected virtual void ShowAbout()
    {
        Navigate(StringTable.GetString(-908946133), null);
    }

    protected void AddHelpLink()
    {
        // Does nothing when the license info has no notice.
        if (GetHost().GetLicenseInfo().GetNotice() == null)
            return;

        Label licensingInfo = CreateLabel(StringTable.GetString(-908983346), StringTable.GetString(-908949856), ImageResources.GetImage11());
        // The label is placed 4 pixels to the right of the toolbar.
        licensingInfo.Left = Context.GetToolbarRight() + 4;
        licensingInfo.BringToFront();
        licensingInfo.Click += LicensingInfo_Click;
    }

    private void LicensingInfo_Click(object sender, EventArgs e)
    {
        ShowAbout();
    }

    protected virtual void SendDiagnostics()
    {
        // Runs only when the host implements ILabelHolder; the URI that is built is copied to the
        // clipboard as text.
        if (GetHost() is ILabelHolder)
        {
            ClipboardHelper.CopyText(SupportUtilities.BuildResourceUri(((ILabelHolder)GetHost()).GetValue(), Context.GetWorkspace()).ToString(), true);
        }
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.AutoSize = true;
        this.Name = StringTable.GetString(-908983760);
        this.ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// These delegates match the signatures of ShowMessage and ShowError so that Invoke can
    /// re-enter those methods on the UI thread.
    /// </summary>
    private delegate DialogResult ShowMessageDelegate(String a, String b, String c, MessageBoxButtons d, MessageBoxIcon e, MessageBoxDefaultButton mbDefaultButton, DialogOptions mbRuleset, Object mbInfo);

    private delegate DialogResult ShowErrorDelegate(String s, Exception ex, String d, DialogOptions f, MessageBoxButtons g);
}
