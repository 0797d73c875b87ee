/*
 * Runs a fixed-size licensing dialog that shows one page control (ViewControl) at a time inside
 * contentPanel, framed by a themed header, a collapsible vendor info panel and a bottom button
 * bar. ShowPageCore swaps pages: on a push it saves the outgoing page on pageStack and the theme
 * on themeStack, rebuilds the button bar and, when effects are on, animates the change by
 * capturing mainPanel before and after and handing both bitmaps to previewPanel. CloseWithResult
 * pops pageStack and then either runs the popped page's NextItem callback, returns to that page,
 * or ends the dialog with DialogResult.OK. WaitForPageResult pumps messages until such a callback
 * fires. Theme changes are batched by a timer and applied on the UI thread by ApplyTheme, and most
 * entry points re-invoke themselves on the UI thread before touching controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

#region LicenseForm

/// <summary>
/// All page content lives in contentPanel. previewPanel sits directly on the form over mainPanel
/// and stays hidden except while it shows captured images during a transition.
/// </summary>
internal sealed class LicenseForm : Form
{
	#region LicenseForm(LicenseValidator)

	/// <summary>
	/// The validator may be null here; the window title is then null as well.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public LicenseForm(LicenseValidator a0)
	{
		validator = a0;

		AutoScaleMode = AutoScaleMode.Dpi;
		// The font is set before InitializeComponent so the controls it creates pick it up.
		// FindFont returns the first installed family from the list, and when none is installed
		// the form keeps its inherited Font.
		Font = FindFont(9, FontStyle.Regular, new string[] { StringTable.GetString(-908980366), StringTable.GetString(-908980383), }) ?? Font;

		InitializeComponent();

		AutoScaleMode = AutoScaleMode.Dpi;


		BackColor = Theme.Default;

		Icon = ImageResources.GetIcon16();

		// previewPanel is sized to mainPanel and anchored on all sides so it keeps covering it.
		// Its transition-completed event finishes the activation of the current page.
		previewPanel = new PreviewPanel();
		previewPanel.SetBounds(0, 0, mainPanel.Width, mainPanel.Height);
		previewPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
			| AnchorStyles.Left)
			| AnchorStyles.Right)));
		previewPanel.Visible = false;
		previewPanel.AddTransitionCompleted(new EventHandler(OnPreviewCompleted));
		Controls.Add(previewPanel);

		// This placeholder is the first current page. ShowPageCore never pushes a PageView onto
		// pageStack, so a later close never returns to this page.
		defaultPage = new PageView();
		defaultPage.Context = this;
		currentPage = defaultPage;
		contentPanel.Controls.Add(defaultPage);

		if ((a0 != null) && (a0.GetProperties() != null))
		{
			Text = a0.GetProperties().GetTitle();
		}

		else
		{
			Text = null;
		}

		// This subscription is tied to the initial theme; SetTheme moves it whenever the theme
		// object is replaced.
		theme.Subscribe(new ItemChangedHandler(OnThemeItemChanged));
		supportButton.Image = ImageResources.GetImage10();

		InitializeInfoPanel();
	}

	#endregion  
	#region defaultPage
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly PageView defaultPage;
	#endregion  
	#region previewPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly PreviewPanel previewPanel;
	#endregion  
	#region currentPage
	/// <summary>
	/// Holds the page last shown by ShowPageCore, or null after ShowPageCore(null). Key, activation
	/// and theme events are forwarded to it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ViewControl currentPage;
	#endregion  
	#region infoPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PanelControl infoPanel;
	#endregion  
	#region infoHeaderPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PanelControl infoHeaderPanel;
	#endregion  
	#region infoLabel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ShadowLabel infoLabel;
	#endregion  
	#region headerPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PanelControl headerPanel;
	#endregion  
	#region headerLine
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PanelControl headerLine;
	#endregion  
	#region titleLabel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ShadowLabel titleLabel;
	#endregion  
	#region subtitleLabel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ShadowLabel subtitleLabel;
	#endregion  
	#region contentPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HostPanel contentPanel;
	#endregion  
	#region mainPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private HostPanel mainPanel;
	#endregion  
	#region buttonBarPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PanelControl buttonBarPanel;
	#endregion  
	#region buttonPanel
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PanelControl buttonPanel;
	#endregion  
	#region logoPicture
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LogoPicture logoPicture;
	#endregion  
	#region supportButton
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ActionButton supportButton;
	#endregion  
	#region themeTimer
	/// <summary>
	/// Created on the first theme change. It is a one-shot timer, so a burst of changes ends in one
	/// ApplyTheme call. Its callback runs on a thread-pool thread, which is why ApplyTheme marshals
	/// itself.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Threading.Timer themeTimer;
	#endregion  
	#region validator
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly LicenseValidator validator;
	#endregion  
	#region themeStack
	/// <summary>
	/// Themes saved by push shows; a non-push show pops one and restores it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Stack themeStack = new Stack();
	#endregion  
	#region theme
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Theme theme = new Theme(Theme.Default);
	#endregion  
	#region subtitleFont
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Font subtitleFont;
	#endregion  
	#region headingFont
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Font headingFont;
	#endregion  
	#region monospaceFont
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Font monospaceFont;
	#endregion  
	#region boldFont
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Font boldFont;
	#endregion  
	#region italicFont
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Font italicFont;
	#endregion  
	#region boldItalicFont
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Font boldItalicFont;
	#endregion  
	#region defaultPadding
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ImageDrawAttributes defaultPadding;
	#endregion  
	#region result
	/// <summary>
	/// The last code passed to CloseWithResult, without the DontReshowPanel flag, or Closed when
	/// the form closed some other way.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ResultCode result;
	#endregion  
	#region activated
	/// <summary>
	/// Cleared by the DestroyHandle override, so OnActivated makes its extra Activate call once per
	/// handle.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool activated;
	#endregion  
	#region pendingPage
	/// <summary>
	/// Set when a page is shown while the form is hidden and effects are on. SetVisibleCore replays
	/// it once the form becomes visible.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ViewControl pendingPage;
	#endregion  
	#region pendingPush
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool pendingPush;
	#endregion  
	#region attachedPages
	/// <summary>
	/// Every page that has been given OnWorkspaceAttached. Each page is stored once and disposed
	/// with the form.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ArrayList attachedPages = new ArrayList();
	#endregion  
	#region pageStack
	/// <summary>
	/// Pages that were replaced by a push show. CloseWithResult pops this stack to return to a page
	/// or to deliver a result.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Stack pageStack = new Stack();
	#endregion  
	#region skipNextPush
	/// <summary>
	/// Set by ShowPageCore(null). The next push show then runs as a non-push show and clears the
	/// flag.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool skipNextPush;
	#endregion  
	#region closed
	/// <summary>
	/// True once CloseWithResult has ended the dialog. This stops the WaitForPageResult loop and
	/// keeps OnClosing and OnClosed from closing a second time.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool closed;
	#endregion  
	#region waitStack
	/// <summary>
	/// One entry per active WaitForPageResult call. Each result callback pops one entry, which ends
	/// the innermost wait loop.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Stack waitStack = new Stack();
	#endregion  
	#region waitResult
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ResultCode waitResult;
	#endregion  
	#region buttonOffset
	/// <summary>
	/// Distance from buttonPanel's right edge to the left edge of the button added last. AddButton
	/// grows it and RebuildButtonBar resets it to 8.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int buttonOffset = 8;
	#endregion  
	#region headerRequested
	/// <summary>
	/// Cleared at the start of each ShowPageCore call and set by SetMessage. The header stays
	/// visible only if SetMessage runs before ShowPageCore checks this flag.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool headerRequested;
	#endregion  
	#region infoPanelInitialized
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool infoPanelInitialized;
	#endregion  
	#region infoPanelTimer
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Timer infoPanelTimer;
	#endregion  
	#region infoLocked
	/// <summary>
	/// While true, leaving the info panel with the mouse does not start the collapse timer.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool infoLocked;
	#endregion  
	#region ownedImages
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly List<Image> ownedImages = new List<Image>();
	#endregion  


	#region OnThemeItemChanged(object, ChangedEventArgs)

	/// <summary>
	/// Each change restarts a 100 ms one-shot countdown. For example, changes at 0 ms and 50 ms
	/// lead to a single ApplyTheme call at about 150 ms.
	/// </summary>
	private void OnThemeItemChanged(object a, ChangedEventArgs b)
	{
		if (themeTimer == null)
		{
			themeTimer = new System.Threading.Timer(new TimerCallback(OnThemeTimer), null, Timeout.Infinite, Timeout.Infinite)
			;
		}

		themeTimer.Change(100, Timeout.Infinite);
	}

	#endregion  
	#region OnThemeTimer(object)

	private void OnThemeTimer(object a)
	{
		ApplyTheme();
	}

	#endregion  
	#region Dispose(bool)

	/// <summary>
	/// When called from another thread, disposal is queued with BeginInvoke and this call returns
	/// before anything is disposed. With a false, only the base class is disposed.
	/// </summary>
	protected override void Dispose(bool a)
	{
		if (InvokeRequired)
		{
			if (this.IsDisposed) { return; }

			BeginInvoke(new DisposeDelegate(Dispose),
			a);

			return;
		}

		if (this.IsDisposed) { return; }

		if (!a)
		{
			base.Dispose(a);
			return;
		}

		// Every attached page, the cached fonts and the images in ownedImages are disposed before
		// the window handle is destroyed.
		foreach (var b in attachedPages)
		{
			((IDisposable)b).Dispose();
		}

		if (subtitleFont != null) { subtitleFont.Dispose(); }
		if (italicFont != null) { italicFont.Dispose(); }
		if (boldFont != null) { boldFont.Dispose(); }
		if (headingFont != null) { headingFont.Dispose(); }
		if (monospaceFont != null) { monospaceFont.Dispose(); }
		if (boldItalicFont != null) { boldItalicFont.Dispose(); }

		foreach (Image im in ownedImages)
		{
			im.Dispose();
		}

		// This calls Form's DestroyHandle directly. The override in this class only resets
		// activated and does not destroy the handle.
		base.DestroyHandle();

		base.Dispose(a);
	}

	#endregion  
	#region InitializeComponent()

	/// <summary>
	/// Builds the layout for 96 DPI. Inside mainPanel, docking follows reverse add order:
	/// buttonBarPanel is docked to the bottom first, then headerPanel to the top, and contentPanel
	/// fills what is left. infoPanel is anchored rather than docked and sits on top of the content.
	/// headerPanel and supportButton start hidden, and KeyPreview makes OnFormKeyDown see keys
	/// before the focused control does.
	/// </summary>
	private void InitializeComponent()
	{
		logoPicture = new LogoPicture();
		mainPanel = new HostPanel();
		infoPanel = new PanelControl();
		infoHeaderPanel = new PanelControl();
		infoLabel = new ShadowLabel();
		contentPanel = new HostPanel();
		headerPanel = new PanelControl();
		subtitleLabel = new ShadowLabel();
		headerLine = new PanelControl();
		titleLabel = new ShadowLabel();
		buttonBarPanel = new PanelControl();
		buttonPanel = new PanelControl();
		supportButton = new ActionButton();
		((System.ComponentModel.ISupportInitialize)(logoPicture))
		.BeginInit();
		mainPanel.SuspendLayout
		();
		infoPanel.SuspendLayout
		();
		infoHeaderPanel.SuspendLayout
		();
		headerPanel.SuspendLayout
		();
		buttonBarPanel.SuspendLayout
		();
		buttonPanel.SuspendLayout
		();
		SuspendLayout();

		// 
		// logoPicture
		// 
		logoPicture.BackColor = Color.Transparent;
		logoPicture.Location = new Point(3, 3);
		logoPicture.Name = StringTable.GetString(-908980394);
		logoPicture.Size = new Size(134, 27);
		logoPicture.TabIndex = 1;
		logoPicture.TabStop = false;
		logoPicture.Click += new EventHandler(OnLogoClick);
		logoPicture.SizeMode = PictureBoxSizeMode.Zoom;

		// 
		// mainPanel
		// 
		mainPanel.BackgroundImageLayout = ImageLayout.None;
		mainPanel.Controls.Add(infoPanel);
		mainPanel.Controls.Add(contentPanel);
		mainPanel.Controls.Add(headerPanel);
		mainPanel.Controls.Add(buttonBarPanel);
		mainPanel.Dock = DockStyle.Fill;
		mainPanel.Location = new Point(0, 0);
		mainPanel.Name = StringTable.GetString(-908980409);
		mainPanel.Size = new Size(684, 463);
		mainPanel.TabIndex = 0;

		// 
		// infoPanel
		// 
		infoPanel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
		infoPanel.GradientColor = Color.FromArgb(183, 213, 251);
		infoPanel.BackgroundImageLayout = ImageLayout.None;
		infoPanel.Controls.Add(infoHeaderPanel);
		infoPanel.GradientAngle = 135F;
		infoPanel.Location = new Point(0, 401);
		infoPanel.Name = StringTable.GetString(-908980302);
		infoPanel.Size = new Size(170, 19);
		infoPanel.TabIndex = 5;

		// 
		// infoHeaderPanel
		// 
		infoHeaderPanel.GradientColor = Color.FromArgb(55, 88, 148);
		infoHeaderPanel.BackgroundImageLayout = ImageLayout.None;
		infoHeaderPanel.Controls.Add(infoLabel);
		infoHeaderPanel.GradientStartOffset = new Point(140, 0);
		infoHeaderPanel.GradientEndOffset = new Point(25, 0);
		infoHeaderPanel.Location = new Point(0, 1);
		infoHeaderPanel.Name = StringTable.GetString(-908980322);
		infoHeaderPanel.Size = new Size(170, 20);
		infoHeaderPanel.TabIndex = 1;

		// 
		// infoLabel
		// 
		infoLabel.ForeColor = Color.White;
		infoLabel.Location = new Point(7, 1);
		infoLabel.Name = StringTable.GetString(-908980350);
		infoLabel.Size = new Size(90, 15);
		infoLabel.TabIndex = 1;
		infoLabel.Text = StringTable.GetString(-908980242);
		infoLabel.Alignment = LabelAlignment.TopLeft;

		// 
		// contentPanel
		// 
		contentPanel.BackgroundImageLayout = ImageLayout.None;
		contentPanel.Dock = DockStyle.Fill;
		contentPanel.Location = new Point(0, 59);
		contentPanel.Name = StringTable.GetString(-908980268);
		contentPanel.Size = new Size(684, 362);
		contentPanel.TabIndex = 0;

		// 
		// headerPanel
		// 
		headerPanel.BackColor = Color.FromArgb(1, 53, 103);
		headerPanel.GradientColor = Color.FromArgb(1, 36, 71);
		headerPanel.BackgroundImageLayout = ImageLayout.None;
		headerPanel.Controls.Add(subtitleLabel);
		headerPanel.Controls.Add(headerLine);
		headerPanel.Controls.Add(titleLabel);
		headerPanel.Dock = DockStyle.Top;
		headerPanel.GradientAngle = 90F;
		headerPanel.GradientStartOffset = new Point(0, 10);
		headerPanel.GradientStyle = PanelGradientStyle.Linear;
		headerPanel.Location = new Point(0, 0);
		headerPanel.Name = StringTable.GetString(-908980283);
		headerPanel.Size = new Size(684, 59);
		headerPanel.TabIndex = 1;
		headerPanel.Visible = false;

		// 
		// subtitleLabel
		// 
		subtitleLabel.ForeColor = Color.White;
		subtitleLabel.Location = new Point(18, 29);
		subtitleLabel.Name = StringTable.GetString(-908980688);
		subtitleLabel.Size = new Size(660, 23);
		subtitleLabel.TabIndex = 1;

		// 
		// headerLine
		// 
		headerLine.BackColor = Color.FromArgb(64, 105, 174);
		headerLine.GradientColor = Color.FromArgb(183, 213, 251);
		headerLine.BackgroundImageLayout = ImageLayout.None;
		headerLine.Dock = DockStyle.Bottom;
		headerLine.GradientStyle = PanelGradientStyle.Linear;
		headerLine.Location = new Point(0, 57);
		headerLine.Name = StringTable.GetString(-908980707);
		headerLine.Size = new Size(684, 2);
		headerLine.TabIndex = 0;

		// 
		// titleLabel
		// 
		titleLabel.ForeColor = Color.White;
		titleLabel.Location = new Point(9, 8);
		titleLabel.Name = StringTable.GetString(-908980736);
		titleLabel.Size = new Size(669, 30);
		titleLabel.TabIndex = 0;
		titleLabel.Alignment = LabelAlignment.MiddleLeft;

		// 
		// buttonBarPanel
		// 
		buttonBarPanel.BackColor = Color.White;
		buttonBarPanel.GradientColor = Color.FromArgb(204, 204, 220);
		buttonBarPanel.BackgroundImageLayout = ImageLayout.None;
		buttonBarPanel.Controls.Add(buttonPanel);
		buttonBarPanel.Dock = DockStyle.Bottom;
		buttonBarPanel.GradientAngle = 90F;
		buttonBarPanel.Location = new Point(0, 421);
		buttonBarPanel.Name = StringTable.GetString(-908931401);
		buttonBarPanel.Size = new Size(684, 42);
		buttonBarPanel.TabIndex = 0;

		// 
		// buttonPanel
		// 
		buttonPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left)
			| AnchorStyles.Right))));
		buttonPanel.BackColor = Color.FromArgb(204, 204, 220);
		buttonPanel.GradientColor = Color.White;
		buttonPanel.BackgroundImageLayout = ImageLayout.None;
		buttonPanel.Controls.Add(supportButton);
		buttonPanel.GradientAngle = ((float)(-90));
		buttonPanel.Location = new Point(0, 5);
		buttonPanel.Name = StringTable.GetString(-908980622);
		buttonPanel.Size = new Size(684, 32);
		buttonPanel.TabIndex = 0;

		// 
		// supportButton
		// 
		supportButton.DrawBorder = false;
		supportButton.FlatStyle = FlatStyle.Flat;
		supportButton.Location = new Point(6, 4);
		supportButton.Name = StringTable.GetString(-908980642);
		supportButton.DrawFocusRectangle = false;
		supportButton.Size = new Size(24, 24);
		supportButton.TabIndex = 0;
		supportButton.UseVisualStyleBackColor = true;
		supportButton.Visible = false;
		supportButton.Click += new System.EventHandler(OnSupportButtonClick);

		// 
		// LicenseForm
		// 
		AutoScaleDimensions = new SizeF(96F, 96F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		AutoSize = true;
		ClientSize = new Size(684, 463);
		Controls.Add(mainPanel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		KeyPreview = true;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringTable.GetString(-908980658);
		StartPosition = FormStartPosition.CenterScreen;
		KeyDown += new KeyEventHandler(OnFormKeyDown);
		KeyUp += new KeyEventHandler(OnFormKeyUp);
		((System.ComponentModel.ISupportInitialize)(logoPicture))
		.EndInit();
		mainPanel.ResumeLayout
		(false);
		infoPanel.ResumeLayout
		(false);
		infoHeaderPanel.ResumeLayout
		(false);
		headerPanel.ResumeLayout
		(false);
		buttonBarPanel.ResumeLayout
		(false);
		buttonPanel.ResumeLayout
		(false);
		ResumeLayout(false);
	}

	#endregion  
	#region GetContext()

	/// <summary>
	/// Returns the validator passed to the constructor, which may be null.
	/// </summary>
	public LicenseValidator GetContext()
	{
		return validator;
	}

	#endregion  
	#region GetTheme()

	public Theme GetTheme()
	{
		return theme;
	}

	#endregion  
	#region SetTheme(Theme)

	/// <summary>
	/// A null argument is replaced by a fresh copy of Theme.Default. Passing the current instance
	/// does nothing. A replacement is applied at once rather than through the timer.
	/// </summary>
	public void SetTheme(Theme a)
	{
		if (a == null)
		{
			a = new Theme(Theme.Default);
		}

		if (!ReferenceEquals(theme, a))
		{
			theme.Unsubscribe(new ItemChangedHandler(OnThemeItemChanged));
			theme = a;
			theme.Subscribe(new ItemChangedHandler(OnThemeItemChanged));
			ApplyTheme();
		}
	}

	#endregion  
	#region GetSubtitleFont()

	/// <summary>
	/// This font and the other cached fonts are built from the form's Font on first use, so later
	/// changes to Font do not reach them. Each one is disposed with the form. This one is 3 points
	/// larger than Font, for example 12 pt from 9 pt.
	/// </summary>
	public Font GetSubtitleFont()
	{
		if (subtitleFont == null)
		{
			subtitleFont = new Font(Font.FontFamily, (Font.Size + 3F), Font.Style);
		}

		return subtitleFont;
	}

	#endregion  
	#region GetHeadingFont()

	/// <summary>
	/// 4 points larger than Font, same family and style.
	/// </summary>
	public Font GetHeadingFont()
	{
		if (headingFont == null)
		{
			headingFont = new Font(Font.FontFamily, (Font.Size + 4F), Font.Style);
		}

		return headingFont;
	}

	#endregion  
	#region GetMonospaceFont()

	/// <summary>
	/// A 16 pt regular font from the first installed family in the list, else the generic monospace
	/// family.
	/// </summary>
	public Font GetMonospaceFont()
	{
		if (monospaceFont == null)
		{
			monospaceFont = FindFont(16, FontStyle.Regular, new string[] { StringTable.GetString(-908980546), StringTable.GetString(-908923952), StringTable.GetString(-908931136), }) ?? new Font(FontFamily.GenericMonospace, 16, FontStyle.Regular);
		}

		return monospaceFont;
	}

	#endregion  
	#region FindFont(float, FontStyle, string[])

	/// <summary>
	/// When the requested family is not installed, the created font carries a substitute family's
	/// name, and the case-insensitive name check detects that. For example, with {"A", "B"} and A
	/// missing, the font for A is disposed and B is tried next. The caller owns the font returned;
	/// an empty list returns null.
	/// </summary>
	internal static Font FindFont(float a, FontStyle b, string[] c)
	{
		foreach (var d in c)
		{
			var e = new Font(d, a, b);
			if (string.Compare(e.Name, d, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return e;
			}

			e.Dispose();
		}

		return null;
	}

	#endregion  
	#region GetBoldFont()

	/// <summary>
	/// Bold at Font.Size + 6, for example 15 pt from 9 pt. The list ends with the current font's
	/// own name as a last choice, and null is still returned if no name matches.
	/// </summary>
	public Font GetBoldFont()
	{
		if (boldFont == null)
		{
			boldFont = FindFont((Font.Size + 6F), FontStyle.Bold, new string[] { StringTable.GetString(-908980563), StringTable.GetString(-908980366), StringTable.GetString(-908980383), Font.Name, });
		}

		return boldFont;
	}

	#endregion  
	#region GetItalicFont()

	/// <summary>
	/// Despite its name, this font is bold (not italic) at Font.Size + 2. ApplyTheme uses it for
	/// the title label.
	/// </summary>
	public Font GetItalicFont()
	{
		if (italicFont == null)
		{
			italicFont = new Font(Font.FontFamily, (Font.Size + 2F), (Font.Style | FontStyle.Bold));
		}

		return italicFont;
	}

	#endregion  
	#region GetBoldItalicFont()

	/// <summary>
	/// The form's font at the same size with Bold added. ApplyTheme uses it for the info header
	/// label.
	/// </summary>
	public Font GetBoldItalicFont()
	{
		if (boldItalicFont == null)
		{
			boldItalicFont = new Font(Font, (Font.Style | FontStyle.Bold));
		}

		return boldItalicFont;
	}

	#endregion  
	#region GetDefaultPadding()

	/// <summary>
	/// Builds one shared instance on first call: 19 left, 2 top and 2 bottom.
	/// </summary>
	public ImageDrawAttributes GetDefaultPadding()
	{
		return defaultPadding ?? (defaultPadding = new ImageDrawAttributes()
				   {
					   Left = 19,
					   Top = 2,
					   Bottom = 2
				   });
	}

	#endregion  
	#region CreateParams

	protected override System.Windows.Forms.CreateParams CreateParams
	{
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		get
		{
			System.Windows.Forms.CreateParams ret_val = base.CreateParams;
			// The class style is changed only on the XP and 2003 families; on other systems the
			// base parameters pass through unchanged.
			if (OperatingSystemInfo.GetCurrent().GetFamily() == (WindowsVersion.WindowsXP) || OperatingSystemInfo.GetCurrent().GetFamily() == (WindowsVersion.Windows2003))
			{
				ret_val.ClassStyle |= 0x20000; // CS_DROPSHADOW =  0x00020000
			}

			return ret_val;
		}
	}

	#endregion  
	#region GetResult()

	internal ResultCode GetResult()
	{
		return result;
	}

	#endregion  
	#region GetCurrentPage()

	public ViewControl GetCurrentPage()
	{
		return currentPage;
	}

	#endregion  
	#region DestroyHandle()

	/// <summary>
	/// Does not call the base, so the handle is not destroyed here; Dispose destroys it through the
	/// base class.
	/// </summary>
	protected override void DestroyHandle()
	{
		activated = false;
	}

	#endregion  
	#region OnLoad(System.EventArgs)

	protected override void OnLoad(System.EventArgs a)
	{
		base.OnLoad(a);
	}

	#endregion  
	#region OnLayout(LayoutEventArgs)

	protected override void OnLayout(LayoutEventArgs a)
	{
		base.OnLayout(a);
	}

	#endregion  
	#region OnActivated(System.EventArgs)

	protected override void OnActivated(System.EventArgs a)
	{
		base.OnActivated(a);
		// The first activation after a handle is created calls Activate once more.
		if (!activated)
		{
			activated = true;

			Activate();
		}

		// OnInitialized runs on every activation, including each time the form regains focus.
		if (currentPage != null)
		{
			currentPage.OnInitialized();
		}
	}

	#endregion  
	#region OnClosing(System.ComponentModel.CancelEventArgs)

	protected override void OnClosing(CancelEventArgs a)
	{
		base.OnClosing(a);

		// A current page whose GetAllowSave is false cancels the close.
		if ((currentPage != null) && (!currentPage.GetAllowSave()))
		{
			a.Cancel = true;
			return;
		}

		// The cleared stack sends CloseWithResult to its ending branch, which sets DialogResult.OK
		// and records Closed as the result.
		if (!closed)
		{
			pageStack.Clear();
			CloseWithResult(ResultCode.Closed | ResultCode.DontReshowPanel);
		}
	}

	#endregion  
	#region SetVisibleCore(bool)

	protected override void SetVisibleCore(bool a)
	{
		// Only the effects path changes the default behaviour.
		if (validator.GetProperties().GetUseEffects())
		{
			if (!a)
			{
				try
				{
					// Hiding goes through a non-public Control method called by reflection with
					// (2, false). If that call throws, the error is logged and the normal hide
					// below runs.
					typeof(Control).GetMethod(StringTable.GetString(-908980582), BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[] { 2, false });
					return;
				}

				catch (Exception e)
				{
					ErrorLogger.Log(e);
				}
			}

			else
			{
				Activate();

				// A page queued while the form was hidden is shown once the form is visible, so
				// ShowPageCore no longer queues it. StartPosition switches to Manual afterwards so
				// later shows keep the window where it is.
				if (pendingPage != null)
				{
					base.SetVisibleCore(a);
					ShowPageCore(pendingPage, pendingPush);
					StartPosition = FormStartPosition.Manual;
					return;
				}
			}
		}

		base.SetVisibleCore(a);
	}

	#endregion  
	#region OnClosed(System.EventArgs)

	protected override void OnClosed(System.EventArgs a)
	{
		base.OnClosed(a);
		// A close that did not come from CloseWithResult is recorded as Closed.
		if (!closed)
		{
			pageStack.Clear();
			result = ResultCode.Closed;
		}

		// Clearing the page sets currentPage to null and makes the next push show act as a plain
		// show.
		ShowPageCore(null, false);
	}

	#endregion  
	#region OnLogoClick(object, EventArgs)

	private void OnLogoClick(object a, EventArgs b)
	{
		// ApplyTheme sets Tag to a Uri only when the theme supplies a logo link.
		var u = logoPicture.Tag as Uri;
		if (u != null)
		{
			ClipboardHelper.OpenUrl(u.ToString(), true);
		}
	}

	#endregion  
	#region ShowPage(ViewControl)

	/// <summary>
	/// A plain show: the outgoing page is not put on pageStack, and one saved theme is popped and
	/// restored.
	/// </summary>
	public void ShowPage(ViewControl a)
	{
		ShowPageCore(a, false);
	}

	#endregion  
	#region ShowPageCore(ViewControl, bool)

	internal void ShowPageCore(ViewControl a, bool b)
	{
		// While the form is hidden with effects on, or with no validator, only the latest request
		// is kept; an earlier pending page is overwritten.
		if (!Visible && (validator == null || validator.GetProperties().GetUseEffects()))
		{
			pendingPage = a;
			pendingPush = b;
			return;
		}

		pendingPage = null;

		// Thread priority is raised for the duration of the captures and layout.
		using (var priority = SupportUtilities.TemporaryThreadPriority(ThreadPriority.Highest))
		{
			System.Threading.Thread.CurrentThread.Priority = ThreadPriority.Highest;
			Bitmap bb = null;
			Bitmap c = null;
			// Calls from another thread are re-run on the UI thread. pendingPage has already been
			// cleared before this point.
			if (InvokeRequired)
			{
				Invoke(new ShowPageDelegate(ShowPageCore), a, b);
				return;
			}

			if (skipNextPush)
			{
				b = false;
				skipNextPush = false;
			}

			// Transitions are animated only when effects are on and the system is not Windows CE.
			var d = validator.GetProperties().GetUseEffects() && (SupportUtilities.IsWindowsCe() == false);

			if (d)
			{
				// c is the "before" image of the whole mainPanel.
				c = CaptureMainPanel();
			}

			// Focus leaves the button panel before RebuildButtonBar clears its controls.
			if (buttonPanel.ContainsFocus)
			{
				SelectNextControl(buttonPanel, true, true, true, true);
			}

			// Only a real page is stacked; the PageView placeholder is never returned to.
			if (b && contentPanel.Controls.Count > 0 && !(contentPanel.Controls[0] is PageView))
			{
				pageStack.Push(contentPanel.Controls[0]);
			}

			if (contentPanel.ContainsFocus)
			{
				SelectNextControl(contentPanel, true, true, true, true);
			}

			headerRequested = false;

			// The "before" image is shown at once so the swap of controls below happens behind a
			// still image.
			if (d && c != null) { previewPanel.ShowTransition(c, null, 0); }

			// The current theme is saved and then reset. When more than one theme is saved,
			// Stack.ToArray lists the top first, so the last element is the first theme ever
			// pushed, and that theme becomes current. For example, with the stack holding T2 over
			// T1, the array is {T2, T1} and SetTheme(T1) runs.
			if (b)
			{
				themeStack.Push(theme);
				theme.Reset();

				if (themeStack.Count > 1)
				{
					object[] m = themeStack.ToArray();
					SetTheme(m[m.Length - 1] as Theme);
				}
			}

			else if (themeStack.Count > 0)
			{
				var n = themeStack.Pop() as Theme;
				if (!ReferenceEquals(n, theme))
				{
					SetTheme(n);
				}
			}

			// Accept and cancel buttons are cleared; a new page must set its own.
			AcceptButton = null;
			CancelButton = null;

			if (a != null)
			{
				currentPage = a;
				// ActivationForm2 pages hide the info header label; every other page restores it.
				if (a is ActivationForm2)
				{
					if (infoHeaderPanel.Controls.Contains(infoLabel))
					{
						infoHeaderPanel.Controls.Remove(infoLabel);
					}
				}

				else if (!infoHeaderPanel.Controls.Contains(infoLabel))
				{
					infoHeaderPanel.Controls.Add(infoLabel);
				}

				// The bar is rebuilt before the page is attached and made active, so buttons the
				// page adds through AddButton start again from offset 8.
				RebuildButtonBar();

				a.Context = this;
				// OnWorkspaceAttached runs only the first time a given page instance is shown.
				if (!attachedPages.Contains(a))
				{
					attachedPages.Add(a);
					a.OnWorkspaceAttached(GetContext());
				}

				a.Dock = DockStyle.Fill;
				a.OnUnsupported();
				// Buttons are given DialogResult.None so clicking one does not close the modal
				// form by itself.
				foreach (System.Windows.Forms.Control o in buttonPanel.Controls)
				{
					var button = o as System.Windows.Forms.Button;
					if (button != null)
					{
						button.DialogResult = DialogResult.None;
					}
				}

				ApplyTheme();
				ResourceFormatter.FormatControlText(a, true);
				// A busy page keeps the info panel expanded; any other page collapses it.
				SetInfoLocked(a.GetIsBusy());
				if (!a.GetIsBusy())
				{
					CollapseInfoPanel();
				}
			}

			// The header is shown only when it has text and SetMessage asked for it during this
			// show.
			if (titleLabel.Text.Length == 0 && subtitleLabel.Text.Length == 0)
			{
				headerPanel.Visible = false;
			}
			else
			{
				headerPanel.Visible = headerRequested;
			}

			if (a != null)
			{
				// With animation, the page gets OnActivated(false) now, then the "after" image is
				// captured and a transition runs with the value 65. OnActivated(true) follows in
				// OnPreviewCompleted.
				if (d && c != null)
				{
					contentPanel.Controls.Clear();
					contentPanel.Controls.Add(a);
					a.OnActivated(false);
					bb = CaptureMainPanel();
					previewPanel.ShowTransition(c, bb, 65);
				}

				else
				{
					contentPanel.Controls.Clear();
					contentPanel.Controls.Add(a);
					a.OnActivated(false);
					a.OnActivated(true);
					a.ShowToolbar = false;
				}
				// Showing a page marks the dialog as open again for WaitForPageResult and
				// OnClosing.
				closed = false;
				return;
			}

			else
			{
				// A null show leaves the old content in place but drops currentPage.
				skipNextPush = true;
				currentPage = null;
			}
		}
	}
	#endregion  

	#region OnPreviewCompleted(object, EventArgs)

	/// <summary>
	/// Completes the activation that ShowPageCore began before the animation.
	/// </summary>
	private void OnPreviewCompleted(object a, EventArgs b)
	{
		if (currentPage != null)
		{
			currentPage.OnActivated(true);
			currentPage.ShowToolbar = false;
		}
	}

	#endregion  
	#region CaptureMainPanel()

	/// <summary>
	/// Returns null if the capture fails; otherwise the caller owns the bitmap.
	/// </summary>
	private Bitmap CaptureMainPanel()
	{
		using (var priority = SupportUtilities.TemporaryThreadPriority(ThreadPriority.Highest))
		{
			var bitmap = SupportUtilities.CaptureControlBitmap(mainPanel);
			if (bitmap == null) { return null; }

			// infoPanel overlaps mainPanel's content, so it is captured on its own and drawn over
			// the snapshot at its own location.
			if (infoPanel.Visible)
			{
				using (var infoBitmap = SupportUtilities.CaptureControlBitmap(infoPanel))
				using (var graphics = Graphics.FromImage(bitmap))
				{
					graphics.DrawImage(infoBitmap, infoPanel.Location);
				}
			}
			return bitmap;
		}
	}

	#endregion  
	#region WaitForPageResult()

	/// <summary>
	/// Waits for a result for the page at the top of pageStack by attaching a callback that
	/// CloseWithResult runs. For example, with page A stacked: waitStack grows to 1,
	/// CloseWithResult(Success) pops A and runs the callback, waitStack drops to 0, and Success is
	/// returned. With an empty stack, the current result is returned immediately.
	/// </summary>
	internal ResultCode WaitForPageResult()
	{
		if (pageStack.Count > 0)
		{
			var b = pageStack.Peek() as ViewControl; b.NextItem = new ResultCallback(s =>
			{
				waitStack.Pop();
				waitResult = s;
			}
			);
			waitStack.Push(b);
			var c = waitStack.Count;
			// Pumps messages every 10 ms until a callback pops the entry or the form is disposed
			// or closed. In the last two cases, whatever waitResult last held is returned.
			while ((waitStack.Count == c) && (IsDisposed == false) && (closed == false))
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}

			return waitResult;
		}
		return result;
	}

	#endregion  
	#region CloseWithResult(ResultCode)

	internal void CloseWithResult(ResultCode a)
	{
		// On a disposed form, a call from another thread only marks the dialog closed.
		if (InvokeRequired)
		{
			if (this.IsDisposed == true)
			{
				closed = true;
				DialogResult = DialogResult.OK;
				return;
			}

			Invoke(new CloseResultDelegate(CloseWithResult), a);
			return;
		}

		// The DontReshowPanel flag is read and then removed. For example, Closed | DontReshowPanel
		// gives b true and a stored result of Closed.
		bool b = (a & ResultCode.DontReshowPanel) != 0;
		a &= ~ResultCode.DontReshowPanel;

		result = a;
		if (pageStack.Count > 0)
		{
			var c = pageStack.Pop() as ViewControl;
			// The callback is cleared before it runs so it fires once. The page below is noted
			// first: if the callback leaves a different page on top, that entry is replaced by the
			// popped page and nothing else happens.
			if (c.NextItem != null)
			{
				var d = c.NextItem;
				c.NextItem = null;
				var e = null as object;
				if (pageStack.Count > 0)
				{
					e = pageStack.Peek();
				}

				d(a);

				if (e != null || pageStack.Count > 0)
				{
					if (pageStack.Count > 0 && pageStack.Peek() != e)
					{
						pageStack.Pop();
						pageStack.Push(c);
						return;
					}
				}
			}

			// Retry clears the page and ends the dialog whatever is stacked.
			if (a == ResultCode.Retry)
			{
				ShowPageCore(null, false);
				closed = true;
				DialogResult = DialogResult.OK;
				return;
			}

			// For a page marked NextAsDialog, Success also keeps that page from being shown again.
			if (c.NextAsDialog)
			{
				b |= (a == ResultCode.Success);
			}

			// Otherwise the dialog returns to the popped page with a plain show. When b is set,
			// the current page stays and the dialog stays open.
			if (!b)
			{
				ShowPageCore(c, false);
				return;
			}
		}

		else
		{
			// With nothing stacked, the dialog ends; setting DialogResult closes the modal form.
			ShowPageCore(null, false);
			closed = true;
			DialogResult = DialogResult.OK;
		}
	}

	#endregion  
	#region AddButton(Control, int)

	/// <summary>
	/// Lays buttons out from right to left. For example, with a panel 684 wide, offset 8, a button
	/// 75 wide and b = ~0 (the default gap of 8) at scale 1.0: Left is 601 and the offset becomes
	/// 91, so the next button 60 wide is placed at 533.
	/// </summary>
	internal void AddButton(Control a, int b)
	{
		var c = a as ShadowLabel;
		if (c != null)
		{
			c.DropShadow.Enabled = false;
		}

		buttonPanel.Controls.Add(a);
		// The position uses the unscaled offset; only the gap is scaled below.
		a.Left = buttonPanel.Right - buttonOffset - a.Width;

		if (b == ~0) { b = 8; }

		b = (Int32)Math.Round(b * ScalingHolder.scalingSize.Width, 0);

		buttonOffset += b + a.Width;

		// A control is centred vertically only if its Top is still 0.
		if (a.Top == 0) { a.Top = (buttonPanel.Height - a.Height) / 2; }
		// Focusable controls get tab index 0 and are brought to the front, so the button added
		// last comes first in tab order.
		if (a.TabStop)
		{
			a.BringToFront();
			a.TabIndex = 0;
		}

		a.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
	}

	#endregion  
	#region RebuildButtonBar()

	internal void RebuildButtonBar()
	{
		// All page buttons are removed, leaving only the logo and, when support is enabled, the
		// support button.
		buttonPanel.Controls.Clear();
		buttonPanel.Controls.Add(logoPicture);
		supportButton.Visible = validator.IsSupportEnabled();
		if (validator.IsSupportEnabled())
		{
			buttonPanel.Controls.Add(supportButton);
			// The logo's Top doubles as its left margin, either after the support button plus 8 or
			// from the panel edge.
			logoPicture.Left = supportButton.Right + 8 + logoPicture.Top;
		}

		else
		{
			logoPicture.Left = logoPicture.Top;
		}

		buttonOffset = 8;
	}

	#endregion  
	#region GetButtonBarEdge()

	/// <summary>
	/// Returns the right edge of the left-hand items: the logo when it shows an image, else the
	/// support button, else 6.
	/// </summary>
	internal int GetButtonBarEdge()
	{
		if (!logoPicture.Visible || logoPicture.Image == null)
		{
			if (!supportButton.Visible) { return 6; }
			return supportButton.Right;
		}

		return logoPicture.Right;
	}

	#endregion  
	#region SetMessage(string, string)

	internal void SetMessage(string a, string b)
	{
		headerRequested = true;
		// The header is animated only when the visible state changes, the form is visible, no
		// transition is running and the current page has no toolbar. Otherwise it is set directly;
		// a null title hides it.
		if (Visible && (headerPanel.Visible != (a != null)) && (previewPanel.IsAnimating() == false) && (currentPage != null) && (currentPage.GetShowToolbar() == false))
		{
			SetControlsVisible((ControlGroup)(a != null), new Control[] { headerPanel, titleLabel, subtitleLabel });
		}

		else
		{
			headerPanel.Visible = (a != null);
		}

		titleLabel.Text = ResourceFormatter.Format(a);
		subtitleLabel.Text = ResourceFormatter.Format(b);
		// With a subtitle the title is 18 scaled pixels tall, without one 30. At scale 1.5 that is
		// 27 or 45.
		if (b != null)
		{
			titleLabel.Height = (int)(18F * ScalingHolder.scalingSize.Height);
			subtitleLabel.Visible = true;
		}

		else
		{
			subtitleLabel.Visible = false;
			titleLabel.Height = (int)(30F * ScalingHolder.scalingSize.Height);
		}
	}

	#endregion  
	#region ShowDialogForm(Form)

	internal System.Windows.Forms.DialogResult ShowDialogForm(System.Windows.Forms.Form a)
	{
		// A MessageForm is scaled to the current DPI once, tracked by IsScaled. Any other form is
		// scaled on every call.
		ArgumentGuard.NotNull(a, StringTable.GetString(-908980599));
		var messageForm = a as MessageForm;
		if (messageForm != null)
		{
			if (messageForm.IsScaled == false)
			{
				messageForm.Scale(ScalingHolder.scalingSize);
				messageForm.IsScaled = true;
			}
		}

		else
		{
			a.Scale(ScalingHolder.scalingSize);
		}

		// Without effects, the form is shown modally and the call is moved to whichever thread
		// owns it or this form.
		if ((validator.GetProperties().GetUseEffects() == false) || (SupportUtilities.IsWindowsCe() == true))
		{
			if (a.InvokeRequired)
			{
				return (DialogResult)a.Invoke(new ShowModalDelegate(a.ShowDialog));
			}

			if (InvokeRequired)
			{
				if (!a.IsHandleCreated)
				{
					return (System.Windows.Forms.DialogResult)(Invoke(new ShowDialogFormDelegate(ShowDialogForm), a));
				}

				return a.ShowDialog(this);
			}

			return a.ShowDialog(this);
		}

		// A form with no handle yet is shown from this form's thread.
		if (InvokeRequired && !a.IsHandleCreated)
		{
			return (System.Windows.Forms.DialogResult)(Invoke(new ShowDialogFormDelegate(ShowDialogForm), a));
		}

		using (var snapshot = CaptureMainPanel())
		{
			// The blur overlay is queued with BeginInvoke so it runs once the modal loop below
			// starts pumping.
			BeginInvoke(new MethodInvoker(ApplyBlurOverlay));

			System.Windows.Forms.DialogResult c = DialogResult.None;
			if (a.InvokeRequired)
			{
				c = (DialogResult)a.Invoke(new ShowModalDelegate(a.ShowDialog));
			}

			else
			{
				c = a.ShowDialog(InvokeRequired ? null : this);
			}

			// After the child closes, the unblurred snapshot is put back instantly and
			// previewPanel is hidden.
			previewPanel.ShowTransition(snapshot, null, 0);
			if (previewPanel.InvokeRequired)
			{
				previewPanel.Invoke(new MethodInvoker(previewPanel.Update));
				previewPanel.Invoke(new MethodInvoker(previewPanel.Hide));
			}

			else
			{
				previewPanel.Update();
				previewPanel.Hide();
			}

			return c;
		}
	}
	#endregion  

	#region SetControlsVisible(ControlGroup, Control[])

	internal void SetControlsVisible(ControlGroup a, Control[] b)
	{
		if (InvokeRequired)
		{
			Invoke(new SetControlsVisibleDelegate(SetControlsVisible), a, b);
			return;
		}

		// With effects on, the "before" image covers the panel while visibility changes and is
		// then animated to the "after" image with the value 100.
		var f = validator.GetProperties().GetUseEffects() && !SupportUtilities.IsWindowsCe();
		Bitmap before = null;
		Bitmap after = null;
		if (f)
		{
			before = CaptureMainPanel();
			if (before != null)
			{
				previewPanel.ShowTransition(before, null, 0);
			}
		}

		// The Default value toggles each control; any other value sets all of them to
		// a.ToBoolean(true).
		if (a == (ControlGroup)ZaltaVex.Licensing.v5.TriBoolValue.Default)
		{
			foreach (Control control in b)
			{
				control.Visible = !control.Visible;
			}
		}

		else
		{
			bool visible = a.ToBoolean(true);
			foreach (Control control in b)
			{
				control.Visible = visible;
			}
		}

		if (f)
		{
			after = CaptureMainPanel();
			previewPanel.ShowTransition(before, after, 100);
		}
	}

	#endregion  
	#region ApplyBlurOverlay()

	internal void ApplyBlurOverlay()
	{
		if (!validator.GetProperties().GetUseEffects()) { return; }

		// The short sleep and DoEvents let pending paints finish, so the capture shows the current
		// state.
		System.Threading.Thread.Sleep(10);
		Application.DoEvents();

		using (var priority = SupportUtilities.TemporaryThreadPriority(ThreadPriority.Highest))
		{
			Bitmap snapshot = CaptureMainPanel();
			// The snapshot is blurred with a kernel of 6, then tinted with a theme colour at alpha
			// 64, and previewPanel moves from the sharp image to the tinted one with the value 50.
			Bitmap blurred = ColorConverter.ApplyFilter(snapshot, ColorConverter.CreateBlurKernel(6));

			using (var graphics = Graphics.FromImage(blurred))
			using (var brush = new SolidBrush(Color.FromArgb(64, GetTheme().GetColorMap()[StringTable.GetString(-908947311)])))
			{
				graphics.FillRectangle(brush, 0, 0, blurred.Width, blurred.Height);
			}
			previewPanel.ShowTransition(snapshot, blurred, 50, true);
		}
	}

	#endregion  
	#region ShowHelp()

	/// <summary>
	/// Starts a help target under the install folder. Its arguments depend on whether the current
	/// page is a DialogForm, whose help request is cleared first. If anything throws, a fixed
	/// fallback target is started instead.
	/// </summary>
	private void ShowHelp()
	{
		try
		{
			string a = Path.Combine(devDept.Eyeshot.Environment.GetInstallFolder(), StringTable.GetString(-908980484));
			var b = new ProcessStartInfo();
			b.FileName = a + StringTable.GetString(-908980496);

			var c = GetCurrentPage() as DialogForm;
			if (c != null)
			{
				c.SetHelpRequested(false);
				b.Arguments = StringTable.GetString(-908980520);
			}

			else
			{
				b.Arguments = StringTable.GetString(-908980931);
			}

			System.Diagnostics.Process.Start(b);
		}

		catch
		{
			System.Diagnostics.Process.Start(StringTable.GetString(-908980948));
		}
	}

	#endregion  
	#region OnHelpLinkClicked(object, EventArgs)

	private void OnHelpLinkClicked(object a, EventArgs b)
	{
		ShowHelp();
	}

	#endregion  
	#region InitializeInfoPanel()

	private void InitializeInfoPanel()
	{
		// The flag is set before the thread check and makes every later call return at once.
		if (infoPanelInitialized) { return; }

		infoPanelInitialized = true;

		if (InvokeRequired)
		{
			Invoke(new MethodInvoker(InitializeInfoPanel));
			return;
		}

		bool a = false;
		// Adds 8 pixels of padding above the first item.
		infoPanel.Height += 8;
		if (validator.GetProperties().GetVendorName() != null)
		{
			var b = new ShadowLabel();
			b.Text = validator.GetProperties().GetVendorName();
			// A vendor name shorter than 20 characters uses the subtitle font and gets an 8-pixel
			// gap below it.
			if (b.Text.Length < 20)
			{
				b.Font = GetSubtitleFont();
				AddInfoControl(b, null, 8, false);
			}

			else
			{
				AddInfoControl(b, null, 0, false);
			}

			a = true;
		}

		if (validator.GetProperties().GetVendorUrl() != null)
		{
			var c = new ShadowLabel();
			string d = validator.GetProperties().GetVendorUrl();
			c.Text = ResourceFormatter.Format(StringTable.GetString(-908938461));
			c.Url = d;
			// The vendor URL is stored on the label, but the true flag wires its click to
			// ShowHelp.
			AddInfoControl(c, null, 0, true);
			a = true;
		}

		if (a)
		{
			ResourceFormatter.FormatControlText(infoPanel, true);
			infoPanel.Top = buttonBarPanel.Top - infoPanel.Height;
			// The full bounds are stored in Tag before collapsing. ExpandInfoPanel restores them
			// and does nothing while Tag is null.
			infoPanel.Tag = infoPanel.Bounds;
			CollapseInfoPanel();
			infoPanel.MouseEnter += new EventHandler(OnInfoPanelMouseEnter);
			infoLabel.MouseEnter += new EventHandler(OnInfoPanelMouseEnter);
			infoHeaderPanel.MouseEnter += new EventHandler(OnInfoPanelMouseEnter);
			infoPanel.MouseLeave += new EventHandler(OnInfoPanelMouseLeave);
			infoLabel.MouseLeave += new EventHandler(OnInfoPanelMouseLeave);
			infoHeaderPanel.MouseLeave += new EventHandler(OnInfoPanelMouseLeave);
			// The timer is created stopped; a mouse leave starts it.
			infoPanelTimer = new System.Windows.Forms.Timer();
			infoPanelTimer.Interval = 100;
			infoPanelTimer.Tick += new EventHandler(OnInfoPanelTimerTick);
			return;
		}

		// With neither vendor name nor URL, the info panel is hidden.
		infoPanel.Visible = false;
	}

	#endregion  
	#region SetInfoLocked(bool)

	/// <summary>
	/// Locking expands the panel. Unlocking does not collapse it; ShowPageCore does that for pages
	/// that are not busy.
	/// </summary>
	internal void SetInfoLocked(bool a)
	{
		infoLocked = a;
		if (a)
		{
			ExpandInfoPanel();
		}
	}

	#endregion  
	#region AddInfoControl(Control, string, int, bool)

	/// <summary>
	/// Stacks the control at the current bottom of infoPanel and grows the panel by the scaled
	/// control height plus the scaled gap c. For example, at a panel height of 27, a 15-pixel label
	/// and c = 8 at scale 1.0, the label's Top is 27 and the panel grows to 50.
	/// </summary>
	private void AddInfoControl(Control a, string b, int c, bool d)
	{
		a.BackColor = Color.Transparent;
		a.Left = 8;
		a.Top = infoPanel.Height;
		a.Width = infoPanel.Width - 16;
		a.Height = (int)(a.Height * ScalingHolder.scalingSize.Height);
		infoPanel.Height += a.Height + (int)(c * ScalingHolder.scalingSize.Height);
		infoPanel.Controls.Add(a);
		a.MouseEnter += new EventHandler(OnInfoPanelMouseEnter);
		a.MouseLeave += new EventHandler(OnInfoPanelMouseLeave);
		var label = a as Label;
		if (label != null)
		{
			var shadowLabel = label as ShadowLabel;
			if (shadowLabel != null)
			{
				// d chooses the link handler: true opens help, false opens the label's own Url.
				if (d)
				{
					shadowLabel.LinkClicked += new EventHandler(OnHelpLinkClicked);
				}

				else
				{
					shadowLabel.LinkClicked += new EventHandler(OnInfoLinkClicked);
				}

				shadowLabel.DropShadow.Opacity = 32;
			}
		}

		// An optional note in 7.5 pt is placed just below the control, and the panel ends 10
		// scaled pixels under it.
		if (b != null)
		{
			var note = new Label();
			note.Text = b;
			note.Font = new Font(Font.FontFamily, 7.5F, FontStyle.Regular);
			note.Left = 16;
			note.Top = (int)(infoPanel.Height - Font.Size * ScalingHolder.scalingSize.Height + 3F);
			note.Width = infoPanel.Width - 24;
			note.BackColor = Color.Transparent;
			note.ForeColor = Color.White;
			infoPanel.Height = note.Bottom + (int)(10F * ScalingHolder.scalingSize.Height);
			infoPanel.Controls.Add(note);
			note.BringToFront();
			note.MouseEnter += new EventHandler(OnInfoPanelMouseEnter);
			note.MouseLeave += new EventHandler(OnInfoPanelMouseLeave);
		}
	}

	#endregion  
	#region CollapseInfoPanel()

	private void CollapseInfoPanel()
	{
		// Shrinks the panel to its header height plus 1, with its bottom against the button bar.
		infoPanel.SetBounds(0, buttonBarPanel.Top - infoHeaderPanel.Height - 1, infoPanel.Width, infoHeaderPanel.Height + 1);
	}

	#endregion  
	#region ExpandInfoPanel()

	private void ExpandInfoPanel()
	{
		if (infoPanel.Tag != null)
		{
			var bounds = (Rectangle)infoPanel.Tag;
			// Restores the stored height, again bottom-aligned to the button bar, and cancels any
			// pending collapse.
			infoPanel.SetBounds(bounds.X, buttonBarPanel.Top - bounds.Height, bounds.Width, bounds.Height);
			infoPanelTimer.Stop();
			infoPanelTimer.Interval = 100;
		}
	}

	#endregion  
	#region OnInfoPanelMouseEnter(object, EventArgs)

	private void OnInfoPanelMouseEnter(object a, EventArgs b)
	{
		ExpandInfoPanel();
		// Moving between child controls fires leave then enter, so a collapse started by the leave
		// is cancelled here.
		infoPanelTimer.Stop();
	}

	#endregion  
	#region OnInfoPanelMouseLeave(object, EventArgs)

	private void OnInfoPanelMouseLeave(object a, EventArgs b)
	{
		if (!infoLocked)
		{
			// The timer keeps ticking every 100 ms, collapsing the panel on each tick, until an
			// enter or expand stops it.
			infoPanelTimer.Start();
		}
	}

	#endregion  
	#region OnInfoPanelTimerTick(object, EventArgs)

	private void OnInfoPanelTimerTick(object a, EventArgs b)
	{
		CollapseInfoPanel();
	}

	#endregion  
	#region OnInfoLinkClicked(object, EventArgs)

	private void OnInfoLinkClicked(object a, EventArgs b)
	{
		ClipboardHelper.OpenUrl((a as ShadowLabel).Url, true);
	}

	#endregion  
	#region ApplyTheme()

	/// <summary>
	/// Each colour lookup passes a primary key plus a list of further keys. Drop shadows are turned
	/// off when one icon-map entry matches a set value, and the shadow colour falls back to black
	/// when the map has none.
	/// </summary>
	private void ApplyTheme()
	{
		if (InvokeRequired)
		{
			Invoke(new MethodInvoker(ApplyTheme));
			return;
		}

		Color h;
		bool d = true;
		if (theme.GetIconMap()[StringTable.GetString(-908980983)] == StringTable.GetString(-908948479)) { d = false; }

		h = theme.GetColorMap()[StringTable.GetString(-908980878)];
		if (h == Color.Empty) { h = Color.Black; }

		Icon = theme.GetIcon();
		headerPanel.BackColor = theme.GetColorMap()[StringTable.GetString(-908980904), new string[] { StringTable.GetString(-908947294), }];
		headerPanel.GradientColor = theme.GetColorMap()[StringTable.GetString(-908980915), new string[] { StringTable.GetString(-908947311), }];
		infoLabel.Font = GetBoldItalicFont();
		infoLabel.DropShadow.Enabled = d;
		infoLabel.DropShadow.Color = h;
		titleLabel.Font = GetItalicFont();
		titleLabel.DropShadow.Enabled = d;
		titleLabel.DropShadow.Color = h;
		infoHeaderPanel.BackColor = theme.GetColorMap()[StringTable.GetString(-908980802), new string[] { StringTable.GetString(-908951145), }];
		infoHeaderPanel.GradientColor = theme.GetColorMap()[StringTable.GetString(-908980823), new string[] { StringTable.GetString(-908947294), }];
		infoPanel.BackColor = theme.GetColorMap()[StringTable.GetString(-908980848), new string[] { StringTable.GetString(-908951145), }];
		infoPanel.GradientColor = theme.GetColorMap()[StringTable.GetString(-908980861), new string[] { StringTable.GetString(-908947348), }];
		headerLine.GradientColor = theme.GetColorMap()[StringTable.GetString(-908980758), new string[] { StringTable.GetString(-908947269), }];
		headerLine.BackColor = theme.GetColorMap()[StringTable.GetString(-908980777), new string[] { StringTable.GetString(-908980904), StringTable.GetString(-908947294), }];
		titleLabel.ForeColor = theme.GetColorMap()[StringTable.GetString(-908981192), new string[] { StringTable.GetString(-908949707), StringTable.GetString(-908942081), }];
		subtitleLabel.ForeColor = theme.GetColorMap()[StringTable.GetString(-908981208), new string[] { StringTable.GetString(-908981192), StringTable.GetString(-908949707), StringTable.GetString(-908942081), }];
		subtitleLabel.DropShadow.Enabled = d;
		subtitleLabel.DropShadow.Color = h;
		infoLabel.ForeColor = theme.GetColorMap()[StringTable.GetString(-908951346), new string[] { StringTable.GetString(-908949707), StringTable.GetString(-908942081), }];
		var labelColor = theme.GetColorMap()[StringTable.GetString(-908981221), new string[] { StringTable.GetString(-908942081), }];
		foreach (Control infoControl in infoPanel.Controls)
		{
			if (infoControl is Label && infoControl != infoLabel)
			{
				infoControl.ForeColor = labelColor;
				ShadowLabel shadowLabel = infoControl as ShadowLabel;
				if (shadowLabel != null)
				{
					shadowLabel.DropShadow.Enabled = d;
					shadowLabel.DropShadow.Color = h;
				}
			}
		}

		BackColor = theme.GetColorMap()[StringTable.GetString(-908951133), new string[] { StringTable.GetString(-908951145), }];
		foreach (Control barControl in buttonPanel.Controls)
		{
			if (barControl is ActionButton)
			{
				(barControl as ActionButton).SubStyle = theme.GetSubStyle();
			}
			// Labels with Aliases take their colour from those alias keys, labels with a Url use
			// the link colour, and all others use the plain bar text colour.
			if (barControl is Label)
			{
				var imageLabel = barControl as ImageLabel;
				if (imageLabel == null || imageLabel.Aliases == null)
				{
					if (imageLabel == null || imageLabel.Url == null)
					{
						barControl.ForeColor = theme.GetColorMap()[StringTable.GetString(-908947204), new string[] { StringTable.GetString(-908942081), }];
					} else
					{
						barControl.ForeColor =
						theme.GetColorMap()[StringTable.GetString(-908981246), new string[] { StringTable.GetString(-908947204), StringTable.GetString(-908942081), }];
					}
				} else { barControl.ForeColor = theme.GetColorMap()[StringTable.GetString(-908981137), imageLabel.Aliases]; }
				ShadowLabel shadowLabel = barControl as ShadowLabel;
				if (shadowLabel != null)
				{
					shadowLabel.DropShadow.Enabled = d;
					shadowLabel.DropShadow.Color = h;
				}
			}
		}
		infoPanel.BackgroundImage = PickImage(theme.GetLabelMap()[StringTable.GetString(-908981145)], infoPanel.BackgroundImage);
		infoHeaderPanel.BackgroundImage = PickImage(theme.GetLabelMap()[StringTable.GetString(-908981163)], infoHeaderPanel.BackgroundImage);
		var headerImage = theme.GetLabelMap()[StringTable.GetString(-908980904)];
		// A header image replaces the thin header line.
		if (headerImage != null)
		{
			headerLine.Visible = false;
			headerPanel.BackgroundImage = PickImage(headerImage, headerPanel.BackgroundImage);
		}

		else { headerLine.Visible = true; }
		var footerImage = theme.GetLabelMap()[StringTable.GetString(-908947219)];
		// A footer image makes buttonPanel transparent and stretches the image across the bar;
		// without one, both panels take the footer colours from the theme.
		if (footerImage != null)
		{
			buttonPanel.BackColor = Color.Transparent;
			buttonPanel.GradientColor = System.Drawing.Color.Empty;
			buttonBarPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
		} else
		{
			buttonBarPanel.BackColor = theme.GetColorMap()[StringTable.GetString(-908947219)];
			buttonBarPanel.GradientColor = theme.GetColorMap()[StringTable.GetString(-908947230)];
			buttonPanel.BackColor = buttonBarPanel.BackColor;
			buttonPanel.GradientColor = buttonBarPanel.GradientColor;
		}

		buttonBarPanel.BackgroundImage = PickImage(footerImage, buttonBarPanel.BackgroundImage);
		logoPicture.Image = PickImage(theme.GetLabelMap()[StringTable.GetString(-908981183)], logoPicture.Image);
		// The logo is at most 27 high and 134 wide and centred vertically. For a 32-pixel panel
		// and a 40-pixel image: height 27, margin 2.
		if (logoPicture.Image != null)
		{
			logoPicture.Visible = true;
			if (theme.GetIconMap()[StringTable.GetString(-908981070)] != null) { logoPicture.Tag = SupportUtilities.BuildResourceUri(theme.GetIconMap()[StringTable.GetString(-908981070)], validator); }

			else { logoPicture.Tag = null; }
			var logoHeight = System.Math.Min(27, logoPicture.Image.Height);
			var logoMargin = (buttonPanel.Height - logoHeight) / 2;
			logoPicture.SetBounds((supportButton.Visible ? supportButton.Right + 8 : 0) + logoMargin, logoMargin, System.Math.Min(134, logoPicture.Image.Width), logoHeight);
		} else
		{
			logoPicture.Visible = false;
		}
		// A hand cursor appears only when the logo has a link.
		logoPicture.Cursor = logoPicture.Tag == null ? Cursors.Default : Cursors.Hand;
		if (currentPage != null)
		{
			currentPage.OnThemeChanged(EventArgs.Empty);
		}
	}

	#endregion  
	#region PickImage(Image, Image)

	/// <summary>
	/// Always returns the theme's image, so a theme without one clears the control's image.
	/// </summary>
	internal Image PickImage(Image a, Image b)
	{
		return a;
	}

	#endregion  
	#region OnFormKeyDown(object, KeyEventArgs)

	private void OnFormKeyDown(object a, KeyEventArgs b)
	{
		if (currentPage != null)
		{
			// The current page gets the key first and can mark it handled to skip the shortcuts
			// below.
			currentPage.OnKeyDownPreview(a, b);
		}

		if (!b.Handled)
		{
			// KeyData holds the whole key combination, so F8 with a modifier does not match.
			switch (b.KeyData)
			{
				case Keys.F8:
				{
					b.Handled = true;
					try
					{
						// F8 copies a diagnostic report built from the validator's error log to
						// the clipboard; failures are only logged.
						ClipboardHelper.SetData(System.Windows.Forms.DataFormats.Text, SupportUtilities.BuildDiagnosticReport(string.Empty, validator.GetErrorLog(), validator));
					}

					catch (Exception g)
					{
						ErrorLogger.Log(g);
					}
				}
				break;

				case Keys.Control | Keys.F7:
				{
					b.Handled = true;
					try
					{
						// Ctrl+F7 shows a message form through ShowDialogForm, so the blur and
						// scaling rules apply.
						using (var messageForm = new MessageForm(null, StringTable.GetString(-908981085)))
						{
							ShowDialogForm(messageForm);
						}
					} catch (Exception ex)
					{
						ErrorLogger.Log(ex);
					}
				}
				break;
			}
		}
	}

	#endregion  
	#region OnFormKeyUp(object, KeyEventArgs)

	private void OnFormKeyUp(object a, KeyEventArgs b)
	{
	}

	#endregion  


	#region OnSupportButtonClick(object, EventArgs)

	private void OnSupportButtonClick(object a, EventArgs b)
	{
		if (currentPage != null)
		{
			// Raises a usage event carrying the current page; nothing happens when no page is
			// shown.
			CachingLicenseProvider.RaiseUsage(new ValidationEventArgs(currentPage));
		}
	}

	#endregion  


	#region SetControlsVisibleDelegate

	/// <summary>
	/// These delegates let methods re-run themselves on the UI thread through Invoke and
	/// BeginInvoke.
	/// </summary>
	private delegate void SetControlsVisibleDelegate(ControlGroup a0, params System.Windows.Forms.Control[] a1);

	#endregion  
	#region ShowPageDelegate

	private delegate void ShowPageDelegate(ViewControl a, bool b);

	#endregion  
	#region DisposeDelegate

	private delegate void DisposeDelegate(bool a);

	#endregion  
	#region ShowModalDelegate

	private delegate DialogResult ShowModalDelegate();

	#endregion  
	#region CloseResultDelegate

	private delegate void CloseResultDelegate(ResultCode a);

	#endregion  
	#region ShowDialogFormDelegate

	private delegate DialogResult ShowDialogFormDelegate(System.Windows.Forms.Form a);

	#endregion  
}

#endregion  
