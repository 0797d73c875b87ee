/// <summary>
/// Hosts a fixed-size dialog that shows one page at a time in a content area, with a themed header,
/// a footer button bar and a slide-out info panel built from the validator's product info. Pages go
/// through ShowPageCore: it captures the old look, swaps in the new page, restores or saves themes
/// on a stack and crossfades between the two snapshots when the product enables effects. Pages
/// shown with push are kept on pageStack. CloseWithOutcome pops them, hands the outcome to each
/// page's Destination callback and either reshows the page or finishes the dialog, while
/// WaitForOutcome runs a nested message loop until that callback fires. Theme changes are debounced
/// on a timer and applied to every themed control by ApplyTheme, which marshals itself to the UI
/// thread.
/// </summary>
internal sealed class ActivationForm2 : System.Windows.Forms.Form {
    /// <summary>
    /// Placeholder page added to the content area in the constructor; ShowPageCore never pushes it
    /// onto pageStack.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly FillPanel fillPanel;
    
    /// <summary>
    /// Full-window overlay that plays the fades; when a fade completes it focuses the current
    /// page's default button.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly CrossfadeView crossfade;
    
    /// <summary>
    /// Page currently in contentPanel. It is null after ShowPageCore(null, ...) clears the dialog.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ThemedUserControl currentPage;
    
    /// <summary>
    /// Slide-out panel above the footer. Its Tag holds the expanded bounds that ExpandInfoPanel
    /// restores.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private GradientPanel infoPanel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private GradientPanel infoTab;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private DropShadowLabel infoTabLabel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private GradientPanel headerPanel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private GradientPanel headerSeparator;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private DropShadowLabel headerTitleLabel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private DropShadowLabel headerSubtitleLabel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ThemedPanel contentPanel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ThemedPanel rootPanel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private GradientPanel footerPanel;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private GradientPanel buttonBar;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private CursorAwarePictureBox logoPictureBox;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ActionButton actionButton;
    
    /// <summary>
    /// One-shot debounce timer created on the first theme change. It fires on a thread-pool thread,
    /// so ApplyTheme has to marshal.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Threading.Timer themeTimer;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly LicenseValidator2 validator;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Drawing.Font titleFont;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Drawing.Font headingFont;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Drawing.Font codeFont;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Drawing.Font pageTitleFont;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Drawing.Font subheadingFont;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Drawing.Font emphasisFont;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private DropShadow layoutMetrics;
    
    /// <summary>
    /// Outcome of the last CloseWithOutcome call with the DontReshowPanel flag removed. OnClosed
    /// sets it to Closed when the form closes unfinished.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ResultCode lastOutcome;
    
    /// <summary>
    /// Set on the first activation so Activate is forced only once. DestroyHandle clears it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool activated;
    
    /// <summary>
    /// Page and push flag held back while the form is hidden with effects on; SetVisibleCore shows
    /// them once the form becomes visible.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ThemedUserControl pendingPage;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool pendingPush;
    
    /// <summary>
    /// Set after the dialog is cleared with a null page, so the next ShowPageCore does not push; it
    /// is reset right away.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool pagesCleared;
    
    /// <summary>
    /// True once the dialog has produced its final result. It stops WaitForOutcome loops and makes
    /// OnClosing and OnClosed skip their own closing.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool finished;
    
    /// <summary>
    /// Outcome handed over by OnPageResult; WaitForOutcome returns it after its loop ends.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private ResultCode waitOutcome;
    
    /// <summary>
    /// Cleared at the start of each ShowPageCore and set by ShowMessage. The header is shown only
    /// if ShowMessage ran after that reset.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool headerRequested;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool infoBuilt;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private System.Windows.Forms.Timer collapseTimer;
    
    /// <summary>
    /// When true, leaving the info panel with the mouse does not start the collapse timer.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private bool keepInfoOpen;
    
    /// <summary>
    /// Themes saved by pushed pages. Each non-push ShowPageCore pops one and restores it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly System.Collections.Stack themeStack = new System.Collections.Stack();
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private Theme theme = new Theme(Theme.DefaultColor);
    
    /// <summary>
    /// Every page that has received OnLoadRequested. Each is loaded only once and disposed with the
    /// form.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly System.Collections.ArrayList loadedPages = new System.Collections.ArrayList();
    
    /// <summary>
    /// Pages shown before a push, newest on top. CloseWithOutcome pops them to return to the
    /// previous page.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly System.Collections.Stack pageStack = new System.Collections.Stack();
    
    /// <summary>
    /// One entry per active WaitForOutcome. Each nested wait ends when OnPageResult pops its entry.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly System.Collections.Stack waitStack = new System.Collections.Stack();
    
    /// <summary>
    /// Distance from the button bar's right edge already taken by added buttons. RebuildButtonBar
    /// resets it to 8.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private int buttonOffset = 8;
    
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] 
    private readonly System.Collections.Generic.List<System.Drawing.Image> images = new System.Collections.Generic.List<System.Drawing.Image>();
    
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public ActivationForm2(LicenseValidator2 validator)
	{
		// The validator is read all through the form (product info, effects flag, detached state),
		// so most members assume it is not null.
		this.validator = validator;
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		// The base font is picked before InitializeComponent so that DPI scaling and the lazily
		// derived fonts start from it. It keeps the inherited font if neither family is installed.
		this.Font = CreateFirstAvailableFont(9f, System.Drawing.FontStyle.Regular, new string[]{StringResolver.Lookup(966175094), StringResolver.Lookup(966175045)}) ?? this.Font;
		InitializeComponent();
		// Set again after InitializeComponent, which also assigns AutoScaleMode during layout.
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.BackColor = Theme.DefaultColor;
		this.Icon = ImageResources.LoadIcon();
		crossfade = new CrossfadeView();
		// The overlay covers rootPanel, is anchored on all sides so it resizes with it, and stays
		// hidden until a fade starts.
		crossfade.SetBounds(0, 0, rootPanel.Width, rootPanel.Height);
		crossfade.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		crossfade.Visible = false;
		crossfade.AddCompletedListener(new System.EventHandler((object sender, System.EventArgs e) =>
		{
			// Focus and footer state are reset only after the fade, so the snapshot being shown is
			// not disturbed mid-fade.
			if (currentPage != null)
			{
				currentPage.FocusDefaultButton(true);
				currentPage.FooterShown = false;
			}
		}));
		this.Controls.Add(crossfade);
		fillPanel = new FillPanel();
		// The placeholder starts as the current page, so a first real page never pushes it.
		fillPanel.Session = this;
		currentPage = fillPanel;
		contentPanel.Controls.Add(fillPanel);
		// The title comes from the product info; with no validator or no product info the caption
		// is cleared.
		if (validator != null && validator.GetProductInfo() != null)
		{
			this.Text = validator.GetProductInfo().GetTitle();
		}
		else
		{
			this.Text = null;
		}
		// The handler is attached to the initial theme here; SetTheme moves it when the theme
		// object is replaced.
		theme.AddChangeHandler(new ChangeHandler2(OnThemeChanged));
		actionButton.Image = ImageResources.LoadImage10();
		// Builds the info items from product info once the controls exist.
		BuildInfoPanel();
	}
    
    private void OnThemeChanged(object sender, ChangeArgs e)
	{
		// Created with dueTime -1, so it stays idle until Change arms it.
		if (themeTimer == null)
		{
			themeTimer = new System.Threading.Timer(new System.Threading.TimerCallback((object state) =>
			{
				ApplyTheme();
			}), null, -1, -1);
		}
		// Each change re-arms a single 100 ms shot, so a burst of changes within 100 ms applies
		// the theme once, 100 ms after the last one.
		themeTimer.Change(100, -1);
	}
    
    protected override void Dispose(bool disposing)
	{
		// Calls from another thread are queued to the UI thread with BeginInvoke and return at
		// once, unless the form is already disposed.
		if (this.InvokeRequired)
		{
			if (this.IsDisposed)
			{
				return;
			}
			this.BeginInvoke(new DisposeDelegate(Dispose), new object[]{disposing});
			return;
		}
		if (this.IsDisposed)
		{
			return;
		}
		// Finalizer path: only the base cleanup runs, and no managed objects are touched.
		if (!disposing)
		{
			base.Dispose(disposing);
			return;
		}
		// Pages are owned by the form once loaded, so they are disposed here even if they are not
		// the current page.
		foreach (object page in loadedPages)
		{
			((System.IDisposable) page).Dispose();
		}
		// Fonts are created lazily by the getters, so each may still be null.
		if (titleFont != null)
		{
			titleFont.Dispose();
		}
		if (subheadingFont != null)
		{
			subheadingFont.Dispose();
		}
		if (pageTitleFont != null)
		{
			pageTitleFont.Dispose();
		}
		if (headingFont != null)
		{
			headingFont.Dispose();
		}
		if (codeFont != null)
		{
			codeFont.Dispose();
		}
		if (emphasisFont != null)
		{
			emphasisFont.Dispose();
		}
		foreach (System.Drawing.Image image in images)
		{
			image.Dispose();
		}
		// The DestroyHandle override here only resets the activation flag before the base disposal
		// runs.
		base.DestroyHandle();
		base.Dispose(disposing);
	}
    
    private void InitializeComponent()
	{
		logoPictureBox = new CursorAwarePictureBox();
		rootPanel = new ThemedPanel();
		infoPanel = new GradientPanel();
		infoTab = new GradientPanel();
		infoTabLabel = new DropShadowLabel();
		contentPanel = new ThemedPanel();
		headerPanel = new GradientPanel();
		headerSubtitleLabel = new DropShadowLabel();
		headerSeparator = new GradientPanel();
		headerTitleLabel = new DropShadowLabel();
		footerPanel = new GradientPanel();
		buttonBar = new GradientPanel();
		actionButton = new ActionButton();
		((System.ComponentModel.ISupportInitialize) logoPictureBox).BeginInit();
		rootPanel.SuspendLayout();
		infoPanel.SuspendLayout();
		infoTab.SuspendLayout();
		headerPanel.SuspendLayout();
		footerPanel.SuspendLayout();
		buttonBar.SuspendLayout();
		this.SuspendLayout();
		logoPictureBox.BackColor = System.Drawing.Color.Transparent;
		logoPictureBox.Location = new System.Drawing.Point(3, 3);
		logoPictureBox.Name = StringResolver.Lookup(966175058);
		logoPictureBox.Size = new System.Drawing.Size(134, 27);
		logoPictureBox.TabIndex = 1;
		logoPictureBox.TabStop = false;
		logoPictureBox.Click += new System.EventHandler(OnLogoClick);
		logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		rootPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		rootPanel.Controls.Add(infoPanel);
		rootPanel.Controls.Add(contentPanel);
		rootPanel.Controls.Add(headerPanel);
		rootPanel.Controls.Add(footerPanel);
		rootPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		rootPanel.Location = new System.Drawing.Point(0, 0);
		rootPanel.Name = StringResolver.Lookup(966175011);
		rootPanel.Size = new System.Drawing.Size(684, 463);
		rootPanel.TabIndex = 0;
		infoPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
		infoPanel.GradientColor = System.Drawing.Color.FromArgb(183, 213, 251);
		infoPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		infoPanel.Controls.Add(infoTab);
		infoPanel.GradientAngle = 135f;
		infoPanel.Location = new System.Drawing.Point(0, 401);
		infoPanel.Name = StringResolver.Lookup(966175030);
		infoPanel.Size = new System.Drawing.Size(170, 19);
		infoPanel.TabIndex = 5;
		infoTab.GradientColor = System.Drawing.Color.FromArgb(55, 88, 148);
		infoTab.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		infoTab.Controls.Add(infoTabLabel);
		infoTab.GradientOffset = new System.Drawing.Point(140, 0);
		infoTab.GradientScale = new System.Drawing.Point(25, 0);
		infoTab.Location = new System.Drawing.Point(0, 1);
		infoTab.Name = StringResolver.Lookup(966175002);
		infoTab.Size = new System.Drawing.Size(170, 20);
		infoTab.TabIndex = 1;
		infoTabLabel.ForeColor = System.Drawing.Color.White;
		infoTabLabel.Location = new System.Drawing.Point(7, 1);
		infoTabLabel.Name = StringResolver.Lookup(966174950);
		infoTabLabel.Size = new System.Drawing.Size(90, 15);
		infoTabLabel.TabIndex = 1;
		infoTabLabel.Text = StringResolver.Lookup(966174922);
		infoTabLabel.TextStyle = LabelStyle.Subtle;
		contentPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		contentPanel.Location = new System.Drawing.Point(0, 59);
		contentPanel.Name = StringResolver.Lookup(966174928);
		contentPanel.Size = new System.Drawing.Size(684, 362);
		contentPanel.TabIndex = 0;
		headerPanel.BackColor = System.Drawing.Color.FromArgb(1, 53, 103);
		headerPanel.GradientColor = System.Drawing.Color.FromArgb(1, 36, 71);
		headerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		headerPanel.Controls.Add(headerSubtitleLabel);
		headerPanel.Controls.Add(headerSeparator);
		headerPanel.Controls.Add(headerTitleLabel);
		headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
		headerPanel.GradientAngle = 90f;
		headerPanel.GradientOffset = new System.Drawing.Point(0, 10);
		headerPanel.GradientStyle = GradientMode.Vertical;
		headerPanel.Location = new System.Drawing.Point(0, 0);
		headerPanel.Name = StringResolver.Lookup(966174881);
		headerPanel.Size = new System.Drawing.Size(684, 59);
		headerPanel.TabIndex = 1;
		headerPanel.Visible = false;
		headerSubtitleLabel.ForeColor = System.Drawing.Color.White;
		headerSubtitleLabel.Location = new System.Drawing.Point(18, 29);
		headerSubtitleLabel.Name = StringResolver.Lookup(966174900);
		headerSubtitleLabel.Size = new System.Drawing.Size(660, 23);
		headerSubtitleLabel.TabIndex = 1;
		headerSeparator.BackColor = System.Drawing.Color.FromArgb(64, 105, 174);
		headerSeparator.GradientColor = System.Drawing.Color.FromArgb(183, 213, 251);
		headerSeparator.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		headerSeparator.Dock = System.Windows.Forms.DockStyle.Bottom;
		headerSeparator.GradientStyle = GradientMode.Vertical;
		headerSeparator.Location = new System.Drawing.Point(0, 57);
		headerSeparator.Name = StringResolver.Lookup(966174873);
		headerSeparator.Size = new System.Drawing.Size(684, 2);
		headerSeparator.TabIndex = 0;
		headerTitleLabel.ForeColor = System.Drawing.Color.White;
		headerTitleLabel.Location = new System.Drawing.Point(9, 8);
		headerTitleLabel.Name = StringResolver.Lookup(966174820);
		headerTitleLabel.Size = new System.Drawing.Size(669, 30);
		headerTitleLabel.TabIndex = 0;
		headerTitleLabel.TextStyle = LabelStyle.Title;
		footerPanel.BackColor = System.Drawing.Color.White;
		footerPanel.GradientColor = System.Drawing.Color.FromArgb(204, 204, 220);
		footerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		footerPanel.Controls.Add(buttonBar);
		footerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
		footerPanel.GradientAngle = 90f;
		footerPanel.Location = new System.Drawing.Point(0, 421);
		footerPanel.Name = StringResolver.Lookup(966158435);
		footerPanel.Size = new System.Drawing.Size(684, 42);
		footerPanel.TabIndex = 0;
		buttonBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		buttonBar.BackColor = System.Drawing.Color.FromArgb(204, 204, 220);
		buttonBar.GradientColor = System.Drawing.Color.White;
		buttonBar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		buttonBar.Controls.Add(actionButton);
		buttonBar.GradientAngle = -90f;
		buttonBar.Location = new System.Drawing.Point(0, 5);
		buttonBar.Name = StringResolver.Lookup(966174838);
		buttonBar.Size = new System.Drawing.Size(684, 32);
		buttonBar.TabIndex = 0;
		actionButton.DrawBorder = false;
		actionButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		actionButton.Location = new System.Drawing.Point(6, 4);
		actionButton.Name = StringResolver.Lookup(966174810);
		actionButton.DrawFocus = false;
		actionButton.Size = new System.Drawing.Size(24, 24);
		actionButton.TabIndex = 0;
		actionButton.UseVisualStyleBackColor = true;
		actionButton.Visible = false;
		actionButton.Click += new System.EventHandler(OnActionButtonClick);
		this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.AutoSize = true;
		ClientSize = new System.Drawing.Size(684, 463);
		this.Controls.Add(rootPanel);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		KeyPreview = true;
		MaximizeBox = false;
		MinimizeBox = false;
		this.Name = StringResolver.Lookup(966174762);
		StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.KeyDown += new System.Windows.Forms.KeyEventHandler(OnFormKeyDown);
		this.KeyUp += new System.Windows.Forms.KeyEventHandler(OnFormKeyUp);
		((System.ComponentModel.ISupportInitialize) logoPictureBox).EndInit();
		rootPanel.ResumeLayout(false);
		infoPanel.ResumeLayout(false);
		infoTab.ResumeLayout(false);
		headerPanel.ResumeLayout(false);
		footerPanel.ResumeLayout(false);
		buttonBar.ResumeLayout(false);
		this.ResumeLayout(false);
	}
    
    /// <summary>
    /// Returns the validator passed in; pages receive it through OnLoadRequested.
    /// </summary>
    public LicenseValidator2 GetHostContext()
	{
		return validator;
	}
    
    public Theme GetTheme()
	{
		return theme;
	}
    
    /// <summary>
    /// Null falls back to a fresh default theme. The change handler moves from the old theme to the
    /// new one, which works because delegates compare by target and method. The same reference is
    /// ignored, so no needless repaint happens.
    /// </summary>
    public void SetTheme(Theme value)
	{
		if (value == null)
		{
			value = new Theme(Theme.DefaultColor);
		}
		if ((object) theme != (object) value)
		{
			theme.RemoveChangeHandler(new ChangeHandler2(OnThemeChanged));
			theme = value;
			theme.AddChangeHandler(new ChangeHandler2(OnThemeChanged));
			ApplyTheme();
		}
	}
    
    /// <summary>
    /// Fonts derived from the form font grow by fixed point sizes: title +3, heading +4, subheading
    /// +2 bold, page title +6 bold. With a 9 pt base the title font is 12 pt. Each is cached and
    /// disposed with the form.
    /// </summary>
    public System.Drawing.Font GetTitleFont()
	{
		if (titleFont == null)
		{
			titleFont = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size + 3f, this.Font.Style);
		}
		return titleFont;
	}
    
    public System.Drawing.Font GetHeadingFont()
	{
		if (headingFont == null)
		{
			headingFont = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size + 4f, this.Font.Style);
		}
		return headingFont;
	}
    
    /// <summary>
    /// Uses the first installed family from the list at 16 pt, else the generic monospace family.
    /// </summary>
    public System.Drawing.Font GetCodeFont()
	{
		if (codeFont == null)
		{
			codeFont = CreateFirstAvailableFont(16f, System.Drawing.FontStyle.Regular, new string[]{StringResolver.Lookup(966174778), StringResolver.Lookup(966151428), StringResolver.Lookup(966158612)}) ?? new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 16f, System.Drawing.FontStyle.Regular);
		}
		return codeFont;
	}
    
    /// <summary>
    /// GDI+ quietly substitutes another family when a name is not installed, so the returned font's
    /// Name is compared with the requested name, ignoring case. Fonts that don't match are
    /// disposed, the first match goes to the caller, who owns it, and null means no name matched.
    /// </summary>
    internal static System.Drawing.Font CreateFirstAvailableFont(float size, System.Drawing.FontStyle style, string[] names)
	{
		foreach (string name in names)
		{
			System.Drawing.Font font = new System.Drawing.Font(name, size, style);
			if (string.Compare(font.Name, name, System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return font;
			}
			font.Dispose();
		}
		return null;
	}
    
    public System.Drawing.Font GetPageTitleFont()
	{
		if (pageTitleFont == null)
		{
			// The form font's own name is the last candidate, so a match is found whenever the
			// form font's family is installed.
			pageTitleFont = CreateFirstAvailableFont(this.Font.Size + 6f, System.Drawing.FontStyle.Bold, new string[]{StringResolver.Lookup(966174729), StringResolver.Lookup(966175094), StringResolver.Lookup(966175045), this.Font.Name});
		}
		return pageTitleFont;
	}
    
    public System.Drawing.Font GetSubheadingFont()
	{
		if (subheadingFont == null)
		{
			subheadingFont = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size + 2f, this.Font.Style | System.Drawing.FontStyle.Bold);
		}
		return subheadingFont;
	}
    
    public System.Drawing.Font GetEmphasisFont()
	{
		if (emphasisFont == null)
		{
			emphasisFont = new System.Drawing.Font(this.Font, this.Font.Style | System.Drawing.FontStyle.Bold);
		}
		return emphasisFont;
	}
    
    /// <summary>
    /// Shared shadow settings (opacity 19, offset 2,2), created on first use.
    /// </summary>
    public DropShadow GetLayoutMetrics()
	{
		DropShadow metrics = layoutMetrics;
		if (metrics == null)
		{
			metrics = new DropShadow(){Opacity = 19, OffsetX = 2, OffsetY = 2};
			layoutMetrics = metrics;
		}
		return metrics;
	}
    
    protected override System.Windows.Forms.CreateParams CreateParams
	{
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        get {
		System.Windows.Forms.CreateParams parameters = base.CreateParams;
		// Adds one window-class style bit only when running on the two OS families tested here.
		if (OperatingSystemInfo.GetCurrent().GetFamily() == OsFamily.WindowsXP || OperatingSystemInfo.GetCurrent().GetFamily() == OsFamily.Windows2003)
		{
			parameters.ClassStyle |= 131072;
		}
		return parameters;
	}
      }
    
    internal ResultCode GetLastOutcome()
	{
		return lastOutcome;
	}
    
    public ThemedUserControl GetCurrentPage()
	{
		return currentPage;
	}
    
    /// <summary>
    /// Does not call the base; it only clears the flag so the next activation calls Activate again.
    /// </summary>
    protected override void DestroyHandle()
	{
		activated = false;
	}
    
    protected override void OnLoad(System.EventArgs e)
	{
		base.OnLoad(e);
	}
    
    protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
	{
		base.OnLayout(e);
	}
    
    protected override void OnActivated(System.EventArgs e)
	{
		base.OnActivated(e);
		// The first activation after a handle is created calls Activate once more to bring the
		// form to the front. Every activation is passed on to the current page.
		if (!activated)
		{
			activated = true;
			this.Activate();
		}
		if (currentPage != null)
		{
			currentPage.OnActivated();
		}
	}
    
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
	{
		base.OnClosing(e);
		// Closing is refused while the current page reports its header as not shown.
		if (currentPage != null && !currentPage.GetHeaderShown())
		{
			e.Cancel = true;
			return;
		}
		if (!finished)
		{
			// Clearing the stack first sends CloseWithOutcome into its empty-stack branch, which
			// clears the page, sets finished and sets DialogResult. The DontReshowPanel flag is
			// stripped there, so lastOutcome becomes Closed.
			pageStack.Clear();
			CloseWithOutcome(ResultCode.Closed | ResultCode.DontReshowPanel);
		}
	}
    
    protected override void SetVisibleCore(bool value)
	{
		// With effects on, hiding calls a non-public Control method found by reflection, passing 2
		// and false, in place of the base hide. If that fails, the error is shown and the base
		// hide runs.
		if (validator.GetProductInfo().UseEffects())
		{
			if (!value)
			{
				try
				{
					System.Reflection.MethodInfo method = typeof(System.Windows.Forms.Control).GetMethod(StringResolver.Lookup(966174750), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
					method.Invoke(this, new object[]{2, false});
				}
				catch (System.Exception ex)
				{
					MessageDialog.ShowError(ex);
					base.SetVisibleCore(value);
				}
				return;
			}
			// On show, a page held back by ShowPageCore is displayed only after the base makes the
			// form visible, so the capture and fade have a visible window. StartPosition then
			// switches to Manual so later shows keep the current location.
			this.Activate();
			if (pendingPage != null)
			{
				base.SetVisibleCore(value);
				ShowPageCore(pendingPage, pendingPush);
				this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				return;
			}
		}
		base.SetVisibleCore(value);
	}
    
    protected override void OnClosed(System.EventArgs e)
	{
		base.OnClosed(e);
		// A close that did not come from CloseWithOutcome drops the page stack and records Closed.
		// Clearing the page afterwards also sets pagesCleared.
		if (!finished)
		{
			pageStack.Clear();
			lastOutcome = ResultCode.Closed;
		}
		ShowPageCore(null, false);
	}
    
    private void OnLogoClick(object sender, System.EventArgs e)
	{
		// Tag holds the Uri that ApplyTheme builds from the theme; without one the click does
		// nothing.
		System.Uri uri = logoPictureBox.Tag as System.Uri;
		if (uri != null)
		{
			ClipboardHelper.OpenUrl(uri.ToString(), true);
		}
	}
    
    /// <summary>
    /// Replaces the current page without pushing it, so this page does not return to the previous
    /// one on close.
    /// </summary>
    public void ShowPage(ThemedUserControl page)
	{
		ShowPageCore(page, false);
	}
    
    internal void ShowPageCore(ThemedUserControl page, bool push)
	{
		// While hidden with effects on (or with no validator), the request is only recorded and
		// SetVisibleCore replays it once the form is shown. A later request overwrites an earlier
		// one.
		if (!this.Visible)
		{
			if (validator == null || validator.GetProductInfo().UseEffects())
			{
				pendingPage = page;
				pendingPush = push;
				return;
			}
		}
		pendingPage = null;
		System.Drawing.Bitmap before;
		bool animate;
		// Thread priority is raised for the duration so the snapshot and swap happen with little
		// delay; the finally block disposes the helper.
		System.IDisposable priority = CompatibilityHelper.TemporaryThreadPriority(System.Threading.ThreadPriority.Highest);
		try
		{
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
			before = null;
			System.Drawing.Bitmap after = null;
			// Off the UI thread the whole call is rerun through Invoke. The finally block still
			// runs on this thread.
			if (this.InvokeRequired)
			{
				this.Invoke(new ShowPageDelegate(ShowPageCore), new object[]{page, push});
				return;
			}
			// The first show after the dialog was cleared is never a push, because there is no
			// live page to return to.
			if (pagesCleared)
			{
				push = false;
				pagesCleared = false;
			}
			animate = validator.GetProductInfo().UseEffects() && !CompatibilityHelper.IsWindowsCe();
			if (animate)
			{
				// Snapshot of the old look, taken before any control changes.
				before = CaptureContent();
			}
			// Focus is moved off the button bar and the content before they are rebuilt, so it
			// does not stay on controls about to be removed.
			if (buttonBar.ContainsFocus)
			{
				this.SelectNextControl(buttonBar, true, true, true, true);
			}
			// Only a real page is saved for returning to; the placeholder FillPanel is skipped.
			if (push && contentPanel.Controls.Count > 0 && !(contentPanel.Controls[0] is FillPanel))
			{
				pageStack.Push(contentPanel.Controls[0]);
			}
			if (contentPanel.ContainsFocus)
			{
				this.SelectNextControl(contentPanel, true, true, true, true);
			}
			headerRequested = false;
			if (animate && before != null)
			{
				// The old snapshot is shown at once with no target, masking the rebuild until the
				// second StartFade supplies the new image.
				crossfade.StartFade(before, null, 0);
			}
			if (push)
			{
				// A push saves and locks the current theme. Stack.ToArray lists items from top to
				// bottom, so the last element is the first theme ever pushed. With two or more
				// saved themes, the new page starts from that oldest theme.
				themeStack.Push(theme);
				theme.Lock();
				if (themeStack.Count > 1)
				{
					object[] themes = themeStack.ToArray();
					SetTheme(themes[themes.Length - 1] as Theme);
				}
			}
			else if (themeStack.Count > 0)
			{
				// A non-push show pops one saved theme and restores it, unless it is already
				// current.
				Theme previous = themeStack.Pop() as Theme;
				if ((object) previous != (object) theme)
				{
					SetTheme(previous);
				}
			}
			// Accept and Cancel buttons belong to the old page; the new page's buttons must not
			// inherit them.
			this.AcceptButton = null;
			this.CancelButton = null;
			if (page != null)
			{
				currentPage = page;
				// The button bar is cleared before the page loads, so buttons added through
				// AddButton start again from the right edge.
				RebuildButtonBar();
				page.Session = this;
				// Load happens once per page instance, even if the page is shown many times
				// through the stack.
				if (!loadedPages.Contains(page))
				{
					loadedPages.Add(page);
					page.OnLoadRequested(GetHostContext());
				}
				page.Dock = System.Windows.Forms.DockStyle.Fill;
				page.OnNotSupported();
				foreach (System.Windows.Forms.Control control in buttonBar.Controls)
				{
					// Buttons in the bar get DialogResult None so a click runs the page's handler
					// instead of closing the form.
					if (control is System.Windows.Forms.Button)
					{
						((System.Windows.Forms.Button) control).DialogResult = System.Windows.Forms.DialogResult.None;
					}
				}
				ApplyTheme();
				Translator.TranslateControl(page, true, new object[0]);
				// A locked page keeps the info panel open. Other pages collapse it and let it
				// auto-hide.
				SetAutoHide(page.GetLocked());
				if (!page.GetLocked())
				{
					CollapseInfoPanel();
				}
			}
			// The header stays hidden when both header texts are empty. Otherwise it shows only if
			// ShowMessage ran during this call.
			if (headerTitleLabel.Text.Length == 0 && headerSubtitleLabel.Text.Length == 0)
			{
				headerPanel.Visible = false;
			}
			else
			{
				headerPanel.Visible = headerRequested;
			}
			if (page != null)
			{
				if (animate && before != null)
				{
					// The page has to be in place and focused before the second capture, so the
					// "after" image matches what will remain on screen; 65 is the fade length
					// passed to StartFade.
					contentPanel.Controls.Clear();
					contentPanel.Controls.Add(page);
					page.FocusDefaultButton(false);
					after = CaptureContent();
					crossfade.StartFade(before, after, 65);
				}
				else
				{
					contentPanel.Controls.Clear();
					contentPanel.Controls.Add(page);
					// Without a fade, focus is set at once with both arguments, which is the same
					// work the fade-completed handler does.
					page.FocusDefaultButton(false);
					page.FocusDefaultButton(true);
					page.FooterShown = false;
				}
				// Showing a page reopens the dialog, so later closes go through the normal outcome
				// path again.
				finished = false;
				return;
			}
			// A null page leaves the old controls in contentPanel but clears currentPage and marks
			// the next show as not a push.
			pagesCleared = true;
			currentPage = null;
		}
		finally
		{
			if (priority != null)
			{
				priority.Dispose();
			}
		}
	}
    
    private System.Drawing.Bitmap CaptureContent()
	{
		System.Drawing.Bitmap image;
		System.IDisposable priority = CompatibilityHelper.TemporaryThreadPriority(System.Threading.ThreadPriority.Highest);
		try
		{
			// Returns null if the root panel cannot be captured; callers either skip the fade then
			// or pass null on.
			image = CompatibilityHelper.CaptureControlBitmap(rootPanel);
			if (image == null)
			{
				return null;
			}
			// A separate capture of the visible info panel is drawn at its location on top, so the
			// snapshot includes it as it currently looks.
			if (infoPanel.Visible)
			{
				using (System.Drawing.Bitmap infoImage = CompatibilityHelper.CaptureControlBitmap(infoPanel))
				{
					using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image))
					{
						graphics.DrawImage(infoImage, infoPanel.Location);
					}
				}
			}
			return image;
		}
		finally
		{
			if (priority != null)
			{
				priority.Dispose();
			}
		}
	}
    
    /// <summary>
    /// Works only when a pushed page is waiting. It sets that page's Destination, records a wait
    /// level and pumps messages every 10 ms until OnPageResult pops the level, the form is disposed
    /// or the dialog finishes. Example: with no other waits, depth is 1 and the loop ends when the
    /// count drops back to 0. With an empty page stack it returns the last outcome at once.
    /// </summary>
    internal ResultCode WaitForOutcome()
	{
		if (pageStack.Count > 0)
		{
			ThemedUserControl page = pageStack.Peek() as ThemedUserControl;
			page.Destination = new ResultCallback(OnPageResult);
			waitStack.Push(page);
			int depth = waitStack.Count;
			while (waitStack.Count == depth && !this.IsDisposed && !finished)
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return waitOutcome;
		}
		return lastOutcome;
	}
    
    /// <summary>
    /// Destination callback set by WaitForOutcome. Popping the wait level ends the innermost loop,
    /// which then returns this outcome.
    /// </summary>
    private void OnPageResult(ResultCode outcome)
	{
		waitStack.Pop();
		waitOutcome = outcome;
	}
    
    internal void CloseWithOutcome(ResultCode outcome)
	{
		// Cross-thread calls are marshalled with Invoke. If the form is already disposed, the
		// dialog is only marked finished with DialogResult OK.
		if (this.InvokeRequired)
		{
			if (this.IsDisposed)
			{
				finished = true;
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			}
			this.Invoke(new CloseDelegate(CloseWithOutcome), new object[]{outcome});
			return;
		}
		// DontReshowPanel is a flag bit, not an outcome: it is read here and stripped, so
		// callbacks and lastOutcome see only the outcome itself.
		bool dontReshow = (outcome & ResultCode.DontReshowPanel) != 0;
		outcome &= ~ResultCode.DontReshowPanel;
		lastOutcome = outcome;
		if (pageStack.Count > 0)
		{
			ThemedUserControl page = pageStack.Pop() as ThemedUserControl;
			if (page.Destination != null)
			{
				ResultCallback callback = page.Destination;
				page.Destination = null;
				// The entry below the popped page is recorded before the callback runs. If the
				// callback leaves a different entry on top, that entry is popped, the returned
				// page goes back on the stack and nothing is reshown.
				object top = null;
				if (pageStack.Count > 0)
				{
					top = pageStack.Peek();
				}
				callback.Invoke(outcome);
				if (top != null || pageStack.Count > 0)
				{
					if (pageStack.Count > 0 && pageStack.Peek() != top)
					{
						pageStack.Pop();
						pageStack.Push(page);
						return;
					}
				}
			}
			// Retry ends the dialog right away: the content is cleared, finished is set and
			// DialogResult becomes OK.
			if (outcome == ResultCode.Retry)
			{
				ShowPageCore(null, false);
				finished = true;
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				return;
			}
			// A page marked ReplaceCurrent is not reshown after Success, as if DontReshowPanel had
			// been passed.
			if (page.ReplaceCurrent)
			{
				dontReshow |= outcome == ResultCode.Success;
			}
			// Otherwise the popped page is shown again without pushing. With dontReshow set, the
			// method returns without changing the screen or finishing.
			if (!dontReshow)
			{
				ShowPageCore(page, false);
				return;
			}
		}
		else
		{
			// Nothing is left to return to, so the dialog ends.
			ShowPageCore(null, false);
			finished = true;
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
	}
    
    /// <summary>
    /// Buttons stack from the right edge leftward. Example at scale 1.0: bar Right 684, offset 8, a
    /// 75-wide button gets Left 601. Spacing -1 becomes 8, so the offset grows to 8 + 8 + 75 = 91
    /// and the next 75-wide button lands at 518.
    /// </summary>
    internal void AddButton(System.Windows.Forms.Control button, int spacing)
	{
		DropShadowLabel label = button as DropShadowLabel;
		if (label != null)
		{
			label.Shadow.Visible = false;
		}
		buttonBar.Controls.Add(button);
		button.Left = buttonBar.Right - buttonOffset - button.Width;
		if (spacing == -1)
		{
			spacing = 8;
		}
		// Spacing is scaled by the horizontal DPI factor; the button width is added as it stands.
		spacing = (int) System.Math.Round((double) (spacing * ScaleHelper.ScalingLevel.Width), 0);
		buttonOffset += spacing + button.Width;
		// A button with Top 0 is centered vertically in the bar; any other Top is kept.
		if (button.Top == 0)
		{
			button.Top = (buttonBar.Height - button.Height) / 2;
		}
		// Tab-stop buttons are brought to the front with TabIndex 0, so the last one added leads
		// the tab order.
		if (button.TabStop)
		{
			button.BringToFront();
			button.TabIndex = 0;
		}
		button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
	}
    
    /// <summary>
    /// The logo is always re-added, and the action button only when the validator reports detached.
    /// The logo sits 8 pixels right of the action button, plus its own top margin.
    /// </summary>
    internal void RebuildButtonBar()
	{
		buttonBar.Controls.Clear();
		buttonBar.Controls.Add(logoPictureBox);
		actionButton.Visible = validator.IsDetached();
		if (validator.IsDetached())
		{
			buttonBar.Controls.Add(actionButton);
			logoPictureBox.Left = actionButton.Right + 8 + logoPictureBox.Top;
		}
		else
		{
			logoPictureBox.Left = logoPictureBox.Top;
		}
		buttonOffset = 8;
	}
    
    /// <summary>
    /// X position where free space after the logo starts: the logo's right edge when it shows an
    /// image, else the action button's right edge, else 6.
    /// </summary>
    internal int GetLogoRight()
	{
		if (!logoPictureBox.Visible || logoPictureBox.Image == null)
		{
			if (!actionButton.Visible)
			{
				return 6;
			}
			return actionButton.Right;
		}
		return logoPictureBox.Right;
	}
    
    /// <summary>
    /// A null title hides the header. The change is faded only when the form is visible, the
    /// visibility actually changes, no fade is running and the current page is not showing its
    /// footer; otherwise it is set directly.
    /// </summary>
    internal void ShowMessage(string title, string subtitle)
	{
		headerRequested = true;
		if (this.Visible && headerPanel.Visible != (title != null) && !crossfade.IsFading() && currentPage != null && !currentPage.GetFooterShown())
		{
			SetControlsVisible((ControlState) (title != null), new System.Windows.Forms.Control[]{headerPanel, headerTitleLabel, headerSubtitleLabel});
		}
		else
		{
			headerPanel.Visible = title != null;
		}
		headerTitleLabel.Text = Translator.Translate(title, new object[0]);
		headerSubtitleLabel.Text = Translator.Translate(subtitle, new object[0]);
		// With a subtitle the title is squeezed to 18 scaled pixels; without one it takes the full
		// 30.
		if (subtitle != null)
		{
			headerTitleLabel.Height = (int) (18f * ScaleHelper.ScalingLevel.Height);
			headerSubtitleLabel.Visible = true;
			return;
		}
		headerSubtitleLabel.Visible = false;
		headerTitleLabel.Height = (int) (30f * ScaleHelper.ScalingLevel.Height);
	}
    
    internal System.Windows.Forms.DialogResult ShowModal(System.Windows.Forms.Form form)
	{
		CallerGuard.ThrowIfNull(form, StringResolver.Lookup(966175725));
		// A settings dialog is scaled only on its first use and then marked, so reshowing it does
		// not scale it twice; any other form is scaled every time.
		ConnectionSettingsDialog settingsDialog = form as ConnectionSettingsDialog;
		if (settingsDialog != null)
		{
			if (!settingsDialog.IsLoading)
			{
				settingsDialog.Scale(ScaleHelper.ScalingLevel);
				settingsDialog.IsLoading = true;
			}
		}
		else
		{
			form.Scale(ScaleHelper.ScalingLevel);
		}
		// Without effects, or on Windows CE, the dialog is shown plainly on whichever thread owns
		// its handle. When this form needs Invoke and the dialog has no handle yet, the whole call
		// is moved to this form's thread.
		if (!validator.GetProductInfo().UseEffects() || CompatibilityHelper.IsWindowsCe())
		{
			if (form.InvokeRequired)
			{
				return (System.Windows.Forms.DialogResult) form.Invoke(new ShowDialogDelegate(form.ShowDialog));
			}
			if (this.InvokeRequired)
			{
				if (!form.IsHandleCreated)
				{
					return (System.Windows.Forms.DialogResult) this.Invoke(new ShowModalDelegate(ShowModal), new object[]{form});
				}
				return form.ShowDialog(this);
			}
			return form.ShowDialog(this);
		}
		if (this.InvokeRequired && !form.IsHandleCreated)
		{
			return (System.Windows.Forms.DialogResult) this.Invoke(new ShowModalDelegate(ShowModal), new object[]{form});
		}
		// With effects on, the unblurred snapshot is kept. The blurred backdrop is queued with
		// BeginInvoke so it runs once the modal loop pumps messages. After the dialog closes, the
		// overlay fades from the snapshot and is hidden, on its own thread when needed.
		using (System.Drawing.Bitmap snapshot = CaptureContent())
		{
			this.BeginInvoke(new System.Windows.Forms.MethodInvoker(ShowBlurBackdrop));
			System.Windows.Forms.DialogResult result;
			if (form.InvokeRequired)
			{
				result = (System.Windows.Forms.DialogResult) form.Invoke(new ShowDialogDelegate(form.ShowDialog));
			}
			else
			{
				// Off the UI thread no owner is passed, because the owner must belong to the
				// calling thread.
				result = form.ShowDialog(this.InvokeRequired ? null : this);
			}
			crossfade.StartFade(snapshot, null, 0);
			if (crossfade.InvokeRequired)
			{
				crossfade.Invoke(new System.Windows.Forms.MethodInvoker(crossfade.Update));
				crossfade.Invoke(new System.Windows.Forms.MethodInvoker(crossfade.Hide));
			}
			else
			{
				crossfade.Update();
				crossfade.Hide();
			}
			return result;
		}
	}
    
    /// <summary>
    /// ControlState.Default toggles each control's visibility. Any other state sets every control
    /// to the same value from ToBoolean. With effects on, the before and after snapshots are faded
    /// over 100.
    /// </summary>
    internal void SetControlsVisible(ControlState state, System.Windows.Forms.Control[] controls)
	{
		if (this.InvokeRequired)
		{
			this.Invoke(new SetControlsVisibleDelegate(SetControlsVisible), new object[]{state, controls});
			return;
		}
		System.Drawing.Bitmap before;
		bool animate = validator.GetProductInfo().UseEffects() && !CompatibilityHelper.IsWindowsCe();
		before = null;
		System.Drawing.Bitmap after = null;
		if (animate)
		{
			before = CaptureContent();
			if (before != null)
			{
				crossfade.StartFade(before, null, 0);
			}
		}
		if (state == ControlState.Default)
		{
			foreach (System.Windows.Forms.Control control in controls)
			{
				control.Visible = !control.Visible;
			}
		}
		else
		{
			bool visible = state.ToBoolean(true);
			foreach (System.Windows.Forms.Control control in controls)
			{
				control.Visible = visible;
			}
		}
		if (animate)
		{
			after = CaptureContent();
			crossfade.StartFade(before, after, 100);
		}
	}
    
    /// <summary>
    /// Runs queued from ShowModal. It waits 10 ms and pumps messages so the dialog can appear, then
    /// blurs a snapshot with a radius-6 Gaussian kernel, tints it with a theme color at alpha 64
    /// and fades to it.
    /// </summary>
    internal void ShowBlurBackdrop()
	{
		if (!validator.GetProductInfo().UseEffects())
		{
			return;
		}
		System.Threading.Thread.Sleep(10);
		System.Windows.Forms.Application.DoEvents();
		using (CompatibilityHelper.TemporaryThreadPriority(System.Threading.ThreadPriority.Highest))
		{
			System.Drawing.Bitmap snapshot = CaptureContent();
			System.Drawing.Bitmap blurred = ImageEffects.CloneBitmap(snapshot, ImageEffects.GetGaussianKernel(6f));
			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(blurred))
			{
				using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(64, GetTheme().GetColorMap()[StringResolver.Lookup(966145605)])))
				{
					graphics.FillRectangle(brush, 0, 0, blurred.Width, blurred.Height);
				}
			}
			crossfade.StartFade(snapshot, blurred, 50, true);
		}
	}
    
    private void BuildInfoPanel()
	{
		// The flag is set before the thread check, so only the first call does any work.
		if (infoBuilt)
		{
			return;
		}
		infoBuilt = true;
		if (this.InvokeRequired)
		{
			this.Invoke(new System.Windows.Forms.MethodInvoker(BuildInfoPanel));
			return;
		}
		DropShadowLabel descriptionLabel;
		string website;
		bool hasItems = false;
		// Items are stacked downward from the current panel height; the extra 8 pixels leave room
		// below the tab.
		infoPanel.Height += 8;
		if (validator.GetProductInfo().GetDescription() != null)
		{
			descriptionLabel = new DropShadowLabel();
			descriptionLabel.Text = validator.GetProductInfo().GetDescription();
			// A description shorter than 20 characters uses the larger title font and gets 8
			// pixels of extra spacing below it.
			if (descriptionLabel.Text.Length < 20)
			{
				descriptionLabel.Font = GetTitleFont();
				AddInfoItem(descriptionLabel, null, 8);
			}
			else
			{
				AddInfoItem(descriptionLabel, null, 0);
			}
			hasItems = true;
		}
		if (validator.GetProductInfo().GetSupportAddress() != null)
		{
			DropShadowLabel supportLabel = new DropShadowLabel();
			supportLabel.Text = Translator.Translate(StringResolver.Lookup(966138398), new object[0]);
			supportLabel.Link = string.Format(StringResolver.Lookup(966175736), validator.GetProductInfo().GetSupportAddress());
			AddInfoItem(supportLabel, validator.GetProductInfo().GetSupportAddress(), 0);
			hasItems = true;
		}
		if (validator.GetProductInfo().GetWebsite() != null)
		{
			DropShadowLabel websiteLabel = new DropShadowLabel();
			website = validator.GetProductInfo().GetWebsite();
			websiteLabel.Text = Translator.Translate(StringResolver.Lookup(966137335), new object[0]);
			websiteLabel.Link = website;
			// The display text drops a seven-character prefix when it is present, while Link keeps
			// the full value for opening.
			if (website.StartsWith(StringResolver.Lookup(966140949)))
			{
				website = website.Substring(7);
			}
			AddInfoItem(websiteLabel, website, 0);
			hasItems = true;
		}
		// Once all items are added, the panel is moved so its bottom meets the footer. Its full
		// bounds are saved in Tag for ExpandInfoPanel before it collapses to the tab. Hover
		// handlers and a 100 ms collapse timer are wired only when there is content; with no items
		// the panel is hidden.
		if (hasItems)
		{
			Translator.TranslateControl(infoPanel, true, new object[0]);
			infoPanel.Top = footerPanel.Top - infoPanel.Height;
			infoPanel.Tag = infoPanel.Bounds;
			CollapseInfoPanel();
			infoPanel.MouseEnter += new System.EventHandler(OnInfoMouseEnter);
			infoTabLabel.MouseEnter += new System.EventHandler(OnInfoMouseEnter);
			infoTab.MouseEnter += new System.EventHandler(OnInfoMouseEnter);
			infoPanel.MouseLeave += new System.EventHandler(OnInfoMouseLeave);
			infoTabLabel.MouseLeave += new System.EventHandler(OnInfoMouseLeave);
			infoTab.MouseLeave += new System.EventHandler(OnInfoMouseLeave);
			collapseTimer = new System.Windows.Forms.Timer();
			collapseTimer.Interval = 100;
			collapseTimer.Tick += new System.EventHandler(OnCollapseTimerTick);
			return;
		}
		infoPanel.Visible = false;
	}
    
    /// <summary>
    /// True keeps the info panel expanded and stops mouse-leave from collapsing it; false only
    /// allows collapsing and does not collapse by itself.
    /// </summary>
    internal void SetAutoHide(bool value)
	{
		keepInfoOpen = value;
		if (value)
		{
			ExpandInfoPanel();
		}
	}
    
    /// <summary>
    /// Each item is placed at the current panel bottom and the panel grows by the item's scaled
    /// height plus scaled spacing. Example: an item 20 high at scale 1.25 becomes 25 high and, with
    /// spacing 8, the panel grows by 25 + 10 = 35.
    /// </summary>
    private void AddInfoItem(System.Windows.Forms.Control item, string detail, int spacing)
	{
		item.BackColor = System.Drawing.Color.Transparent;
		item.Left = 8;
		item.Top = infoPanel.Height;
		item.Width = infoPanel.Width - 16;
		item.Height = (int) (item.Height * ScaleHelper.ScalingLevel.Height);
		infoPanel.Height += item.Height + (int) (spacing * ScaleHelper.ScalingLevel.Height);
		infoPanel.Controls.Add(item);
		item.MouseEnter += new System.EventHandler(OnInfoMouseEnter);
		item.MouseLeave += new System.EventHandler(OnInfoMouseLeave);
		System.Windows.Forms.Label label = item as System.Windows.Forms.Label;
		if (label != null)
		{
			DropShadowLabel linkLabel = label as DropShadowLabel;
			if (linkLabel != null)
			{
				linkLabel.LinkClicked += new System.EventHandler(OnInfoLinkClicked);
				linkLabel.Shadow.Opacity = 32;
			}
		}
		// The small detail line starts about one scaled font height above the panel bottom plus 3,
		// so it sits just under the item's text. The panel then ends 10 scaled pixels below it.
		if (detail != null)
		{
			System.Windows.Forms.Label detailLabel = new System.Windows.Forms.Label();
			detailLabel.Text = detail;
			detailLabel.Font = new System.Drawing.Font(this.Font.FontFamily, 7.5f, System.Drawing.FontStyle.Regular);
			detailLabel.Left = 16;
			detailLabel.Top = (int) (infoPanel.Height - this.Font.Size * ScaleHelper.ScalingLevel.Height + 3f);
			detailLabel.Width = infoPanel.Width - 24;
			detailLabel.BackColor = System.Drawing.Color.Transparent;
			detailLabel.ForeColor = System.Drawing.Color.White;
			infoPanel.Height = detailLabel.Bottom + (int) (10f * ScaleHelper.ScalingLevel.Height);
			infoPanel.Controls.Add(detailLabel);
			detailLabel.BringToFront();
			detailLabel.MouseEnter += new System.EventHandler(OnInfoMouseEnter);
			detailLabel.MouseLeave += new System.EventHandler(OnInfoMouseLeave);
		}
	}
    
    /// <summary>
    /// Collapsing leaves only the tab strip, one pixel taller than the tab, resting on the footer.
    /// </summary>
    private void CollapseInfoPanel()
	{
		infoPanel.SetBounds(0, footerPanel.Top - infoTab.Height - 1, infoPanel.Width, infoTab.Height + 1);
	}
    
    /// <summary>
    /// Restores the saved height with the panel's bottom kept on the footer top, and stops any
    /// pending collapse. Without saved bounds nothing changes, because the timer exists only when
    /// Tag was set.
    /// </summary>
    private void ExpandInfoPanel()
	{
		if (infoPanel.Tag != null)
		{
			System.Drawing.Rectangle bounds = (System.Drawing.Rectangle) infoPanel.Tag;
			infoPanel.SetBounds(bounds.X, footerPanel.Top - bounds.Height, bounds.Width, bounds.Height);
			collapseTimer.Stop();
			collapseTimer.Interval = 100;
		}
	}
    
    private void OnInfoMouseEnter(object sender, System.EventArgs e)
	{
		ExpandInfoPanel();
		collapseTimer.Stop();
	}
    
    /// <summary>
    /// Leaving starts the 100 ms timer instead of collapsing at once, so moving between child
    /// controls (leave then enter) cancels it. The timer keeps ticking and collapsing until the
    /// next enter stops it.
    /// </summary>
    private void OnInfoMouseLeave(object sender, System.EventArgs e)
	{
		if (!keepInfoOpen)
		{
			collapseTimer.Start();
		}
	}
    
    private void OnCollapseTimerTick(object sender, System.EventArgs e)
	{
		CollapseInfoPanel();
	}
    
    private void OnInfoLinkClicked(object sender, System.EventArgs e)
	{
		ClipboardHelper.OpenUrl((sender as DropShadowLabel).Link, true);
	}
    
    private void ApplyTheme()
	{
		// Runs on the UI thread only; the debounce timer calls it from a pool thread.
		if (this.InvokeRequired)
		{
			this.Invoke(new System.Windows.Forms.MethodInvoker(ApplyTheme));
			return;
		}
		System.Drawing.Color shadowColor;
		bool useShadow = true;
		// A theme record can turn drop shadows off. A missing shadow color falls back to black.
		if (theme.GetRecordList()[StringResolver.Lookup(966175689)] == StringResolver.Lookup(966142677))
		{
			useShadow = false;
		}
		shadowColor = theme.GetColorMap()[StringResolver.Lookup(966175698)];
		if (shadowColor == System.Drawing.Color.Empty)
		{
			shadowColor = System.Drawing.Color.Black;
		}
		this.Icon = theme.GetIcon();
		// Each color lookup passes a key and a list of further keys to the theme's color map.
		headerPanel.BackColor = theme.GetColorMap()[StringResolver.Lookup(966175672), new string[]{StringResolver.Lookup(966145654)}];
		headerPanel.GradientColor = theme.GetColorMap()[StringResolver.Lookup(966175669), new string[]{StringResolver.Lookup(966145605)}];
		infoTabLabel.Font = GetEmphasisFont();
		infoTabLabel.Shadow.Visible = useShadow;
		infoTabLabel.Shadow.Color = shadowColor;
		headerTitleLabel.Font = GetSubheadingFont();
		headerTitleLabel.Shadow.Visible = useShadow;
		headerTitleLabel.Shadow.Color = shadowColor;
		infoTab.BackColor = theme.GetColorMap()[StringResolver.Lookup(966175622), new string[]{StringResolver.Lookup(966141763)}];
		infoTab.GradientColor = theme.GetColorMap()[StringResolver.Lookup(966175593), new string[]{StringResolver.Lookup(966145654)}];
		infoPanel.BackColor = theme.GetColorMap()[StringResolver.Lookup(966175600), new string[]{StringResolver.Lookup(966141763)}];
		infoPanel.GradientColor = theme.GetColorMap()[StringResolver.Lookup(966175555), new string[]{StringResolver.Lookup(966145720)}];
		headerSeparator.GradientColor = theme.GetColorMap()[StringResolver.Lookup(966175530), new string[]{StringResolver.Lookup(966145647)}];
		headerSeparator.BackColor = theme.GetColorMap()[StringResolver.Lookup(966175551), new string[]{StringResolver.Lookup(966175672), StringResolver.Lookup(966145654)}];
		headerTitleLabel.ForeColor = theme.GetColorMap()[StringResolver.Lookup(966175512), new string[]{StringResolver.Lookup(966140385), StringResolver.Lookup(966132267)}];
		headerSubtitleLabel.ForeColor = theme.GetColorMap()[StringResolver.Lookup(966175464), new string[]{StringResolver.Lookup(966175512), StringResolver.Lookup(966140385), StringResolver.Lookup(966132267)}];
		headerSubtitleLabel.Shadow.Visible = useShadow;
		headerSubtitleLabel.Shadow.Color = shadowColor;
		infoTabLabel.ForeColor = theme.GetColorMap()[StringResolver.Lookup(966141466), new string[]{StringResolver.Lookup(966140385), StringResolver.Lookup(966132267)}];
		System.Drawing.Color infoTextColor = theme.GetColorMap()[StringResolver.Lookup(966175483), new string[]{StringResolver.Lookup(966132267)}];
		// Every label in the info panel except the tab label gets the info text color and the
		// shared shadow settings.
		foreach (System.Windows.Forms.Control control in infoPanel.Controls)
		{
			if (control is System.Windows.Forms.Label && control != infoTabLabel)
			{
				control.ForeColor = infoTextColor;
				DropShadowLabel shadowLabel = control as DropShadowLabel;
				if (shadowLabel != null)
				{
					shadowLabel.Shadow.Visible = useShadow;
					shadowLabel.Shadow.Color = shadowColor;
				}
			}
		}
		this.BackColor = theme.GetColorMap()[StringResolver.Lookup(966141815), new string[]{StringResolver.Lookup(966141763)}];
		// Button-bar labels are colored by kind: a hyperlink label with its own color keys uses
		// them, one with a Link gets a link color, and every other label gets plain text color.
		foreach (System.Windows.Forms.Control control in buttonBar.Controls)
		{
			if (control is ActionButton)
			{
				((ActionButton) control).Style = theme.GetSubSettings();
			}
			if (control is System.Windows.Forms.Label)
			{
				HyperlinkLabel hyperlink = control as HyperlinkLabel;
				if (hyperlink == null || hyperlink.ColorKeys == null)
				{
					if (hyperlink == null || hyperlink.Link == null)
					{
						control.ForeColor = theme.GetColorMap()[StringResolver.Lookup(966145576), new string[]{StringResolver.Lookup(966132267)}];
					}
					else
					{
						control.ForeColor = theme.GetColorMap()[StringResolver.Lookup(966175426), new string[]{StringResolver.Lookup(966145576), StringResolver.Lookup(966132267)}];
					}
				}
				else
				{
					control.ForeColor = theme.GetColorMap()[StringResolver.Lookup(966175447), hyperlink.ColorKeys];
				}
				DropShadowLabel shadowLabel = control as DropShadowLabel;
				if (shadowLabel != null)
				{
					shadowLabel.Shadow.Visible = useShadow;
					shadowLabel.Shadow.Color = shadowColor;
				}
			}
		}
		infoPanel.BackgroundImage = PickImage(theme.GetValueMap()[StringResolver.Lookup(966175407)], infoPanel.BackgroundImage);
		infoTab.BackgroundImage = PickImage(theme.GetValueMap()[StringResolver.Lookup(966175421)], infoTab.BackgroundImage);
		// A header image replaces the drawn separator line.
		System.Drawing.Bitmap headerImage = theme.GetValueMap()[StringResolver.Lookup(966175672)];
		if (headerImage != null)
		{
			headerSeparator.Visible = false;
			headerPanel.BackgroundImage = PickImage(headerImage, headerPanel.BackgroundImage);
		}
		else
		{
			headerSeparator.Visible = true;
		}
		System.Drawing.Bitmap footerImage = theme.GetValueMap()[StringResolver.Lookup(966145593)];
		// With a footer image the button bar becomes transparent so the stretched image shows
		// through; otherwise the bar copies the footer's theme colors.
		if (footerImage != null)
		{
			buttonBar.BackColor = System.Drawing.Color.Transparent;
			buttonBar.GradientColor = System.Drawing.Color.Empty;
			footerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
		}
		else
		{
			footerPanel.BackColor = theme.GetColorMap()[StringResolver.Lookup(966145593)];
			footerPanel.GradientColor = theme.GetColorMap()[StringResolver.Lookup(966145590)];
			buttonBar.BackColor = footerPanel.BackColor;
			buttonBar.GradientColor = footerPanel.GradientColor;
		}
		footerPanel.BackgroundImage = PickImage(footerImage, footerPanel.BackgroundImage);
		// The logo is capped at 27 by 134 and centered vertically in the bar. Example: a 40-high
		// image in the 32-high bar gets height 27 and margin (32 - 27) / 2 = 2, so it sits 2
		// pixels from the top and 2 right of the action button's gap.
		logoPictureBox.Image = PickImage(theme.GetValueMap()[StringResolver.Lookup(966175361)], logoPictureBox.Image);
		if (logoPictureBox.Image != null)
		{
			logoPictureBox.Visible = true;
			if (theme.GetRecordList()[StringResolver.Lookup(966175378)] != null)
			{
				logoPictureBox.Tag = CompatibilityHelper.BuildResourceUri(theme.GetRecordList()[StringResolver.Lookup(966175378)], validator);
			}
			else
			{
				logoPictureBox.Tag = null;
			}
			int height = System.Math.Min(27, logoPictureBox.Image.Height);
			int margin = (buttonBar.Height - height) / 2;
			logoPictureBox.SetBounds((actionButton.Visible ? actionButton.Right + 8 : 0) + margin, margin, System.Math.Min(134, logoPictureBox.Image.Width), height);
		}
		else
		{
			logoPictureBox.Visible = false;
		}
		logoPictureBox.Cursor = logoPictureBox.Tag == null ? System.Windows.Forms.Cursors.Default : System.Windows.Forms.Cursors.Hand;
		// The current page is told last, so it reacts to the fully applied theme.
		if (currentPage != null)
		{
			currentPage.OnContentChanged(System.EventArgs.Empty);
		}
	}
    
    /// <summary>
    /// Returns the new image as given; the current image is not used.
    /// </summary>
    internal System.Drawing.Image PickImage(System.Drawing.Image image, System.Drawing.Image current)
	{
		return image;
	}
    
    private void OnFormKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		// The page sees every key first and can claim it by setting Handled before the form's own
		// shortcuts are checked.
		if (currentPage != null)
		{
			currentPage.HandleKeyDown(sender, e);
		}
		if (e.Handled)
		{
			return;
		}
		switch (e.KeyData)
		{
			// F8 puts an error report built from the validator's error log on the clipboard.
			// Failures are shown, not rethrown.
			case System.Windows.Forms.Keys.F8:
				e.Handled = true;
				try
				{
					ClipboardHelper.SetData(System.Windows.Forms.DataFormats.Text, CompatibilityHelper.BuildErrorReport(string.Empty, validator.GetErrorLog(), validator));
				}
				catch (System.Exception ex)
				{
					MessageDialog.ShowError(ex);
				}
				break;
			// Ctrl+F7 opens the connection settings dialog through ShowModal, so it gets the same
			// scaling and backdrop as other modal dialogs.
			case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F7:
				e.Handled = true;
				try
				{
					using (ConnectionSettingsDialog dialog = new ConnectionSettingsDialog(null, StringResolver.Lookup(966175331)))
					{
						ShowModal(dialog);
					}
				}
				catch (System.Exception ex)
				{
					MessageDialog.ShowError(ex);
				}
				break;
		}
	}
    
    private void OnFormKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
	{
	}
    
    /// <summary>
    /// Publishes the current page to ContextRegistry; the button is visible only when the validator
    /// reports detached.
    /// </summary>
    private void OnActionButtonClick(object sender, System.EventArgs e)
	{
		if (currentPage != null)
		{
			ContextRegistry.Publish(new SceneArgs(currentPage));
		}
	}
    
    /// <summary>
    /// Delegate types used with Invoke and BeginInvoke to rerun the matching methods on the UI
    /// thread.
    /// </summary>
    private delegate System.Windows.Forms.DialogResult ShowDialogDelegate();
    
    private delegate void SetControlsVisibleDelegate(ControlState state, params System.Windows.Forms.Control[] controls);
    
    private delegate void DisposeDelegate(bool disposing);
    
    private delegate void CloseDelegate(ResultCode outcome);
    
    private delegate System.Windows.Forms.DialogResult ShowModalDelegate(System.Windows.Forms.Form form);
    
    private delegate void ShowPageDelegate(ThemedUserControl page, bool push);
}
