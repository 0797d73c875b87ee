/*
 * Hosts a fixed-size wizard dialog that shows one BasePanel page at a time in a center area,
 * framed by an optional header, a bottom toolbar and a hover-expanding info strip. ApplyPage swaps
 * pages; with push it saves the displaced page on pageStack and the theme on themeStack, and
 * CloseWithResult later pops pages back, runs any callback set by AwaitPageResult and decides
 * whether to reshow the page or end the dialog. When host.ecf().hin() is true and
 * ExceptionDetailsFormatter.fro() is false, page, header and dialog changes are animated by
 * capturing bitmaps and handing them to the overlay. Theme changes are debounced by a timer and
 * applied by ApplyTheme. Calls from other threads are marshalled to the UI thread with Invoke or
 * BeginInvoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

internal sealed class MainForm: Form {
/// <summary>
/// Window class style bit that CreateParams adds only when the reported Windows version is XP or
/// 2003.
/// </summary>
private const int CsDropShadow=0x20000;
readonly HomePage homePage;
readonly TransitionOverlay overlay;
/// <summary>
/// Themes saved by pushing ApplyPage calls; each non-push ApplyPage pops one and restores it.
/// </summary>
readonly Stack themeStack=new Stack();
BasePanel currentPage;
GradientPanel infoPanel;
GradientPanel infoInnerPanel;
TextLabel infoLabel;
GradientPanel headerPanel;
GradientPanel separatorPanel;
TextLabel nameLabel;
TextLabel descriptionLabel;
dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd centerPanel;
dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd topPanel;
GradientPanel bottomPanel;
GradientPanel bottomInnerPanel;
/// <summary>
/// Starts as a default-colored theme; SetTheme(null) also falls back to a new instance of this.
/// </summary>
dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd theme=new dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd(dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd.DefaultColor);
LogoPictureBox titlePicture;
ActionButton backButton;
System.Threading.Timer refreshTimer;
readonly ValidationContext host;
/// <summary>
/// Pages whose one-time __n550989a00d39d5dbcd5d64b6 setup has run; Dispose disposes each of them.
/// </summary>
readonly ArrayList initializedPages=new ArrayList();
/// <summary>
/// Pages displaced by a pushing ApplyPage; CloseWithResult pops them and AwaitPageResult waits on
/// the top one.
/// </summary>
readonly Stack pageStack=new Stack();
Font largeFont;
Font extraLargeFont;
Font codeFont;
Font headingFont;
Font subHeadingFont;
Font boldFont;
/// <summary>
/// Distance from the right edge of bottomInnerPanel where AddToolbarControl places the next
/// control; ResetToolbar sets it back to 8.
/// </summary>
int toolbarOffset=8;
private LayoutMetrics pageMetrics;
private ResultCode lastResult;
/// <summary>
/// Set by the first OnActivated and cleared by the DestroyHandle override, so activation is forced
/// again after that.
/// </summary>
bool activated;
/// <summary>
/// A page request held while the form is hidden; SetVisibleCore replays it with pendingPush once
/// the form is shown.
/// </summary>
BasePanel pendingPage;
bool pendingPush;
private ResultCode awaitedResult;
/// <summary>
/// One entry per running AwaitPageResult loop; OnPageResult pops one, which ends the loop whose
/// entry count changed.
/// </summary>
readonly Stack waitStack=new Stack();
/// <summary>
/// True once the dialog has ended with DialogResult.OK; it stops wait loops and makes close
/// handlers skip the result bookkeeping.
/// </summary>
bool completed;
/// <summary>
/// Set when ApplyPage gets a null page, so the next ApplyPage call never pushes.
/// </summary>
bool skipPush;
/// <summary>
/// Cleared at each ApplyPage and set by SetHeader; the header is shown after a page change only if
/// this is set and some header text exists.
/// </summary>
bool headerRequested;
bool infoInitialized;
bool infoPinned;
System.Windows.Forms.Timer collapseTimer;
readonly List<Image> images=new List<Image>();
/// <summary>
/// Builds the form for the given context: picks a UI font, lays out controls, adds the transition
/// overlay and the home page, sets the title and wires theme updates. If neither font family
/// exists, TryCreateFont returns null and the existing Font is kept.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public MainForm(ValidationContext context) {
host=context;
AutoScaleMode=AutoScaleMode.Dpi;
Font=TryCreateFont(9f, FontStyle.Regular, new string[] { StringTable.Lookup(1542178324), StringTable.Lookup(1542178311) })??Font;
InitializeComponent();
AutoScaleMode=AutoScaleMode.Dpi;
BackColor=dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd.DefaultColor;
Icon=ImageResources2.esj();
// The overlay covers the whole client area, follows resizes through its anchors and stays hidden
// until a transition uses it.
overlay=new TransitionOverlay();
overlay.SetBounds(0, 0, topPanel.Width, topPanel.Height);
overlay.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
overlay.Visible=false;
// Runs the two steps that ApplyPage's non-animated branch performs right after adding a page; the
// animated branch leaves them to this handler.
overlay.ghy(delegate(object sender, EventArgs e) {
if(currentPage!=null) {
currentPage.__n47524f68e774517198c8501c(true);
currentPage.dij=false;
}
});
Controls.Add(overlay);
// The home page is the first current page; ApplyPage never pushes a HomePage onto pageStack.
currentPage=(homePage=new HomePage {
dig=this
});
centerPanel.Controls.Add(homePage);
// The title comes from context.ecf().hip() only when both context and ecf() are non-null.
if(context!=null&&context.ecf()!=null) {
Text=context.ecf().hip();
}
else {
Text=null;
}
theme.AddChanged(new ItemChangedHandler(OnThemeChanged));
backButton.Image=ImageResources2.esd();
// Runs after InitializeComponent because it sizes and fills infoPanel and reads bottomPanel's
// position.
InitializeInfoPanel();
}
private void OnThemeChanged(object sender, ItemData e) {
// The timer is created once in a dormant state (due time -1). Each change restarts a 100 ms
// one-shot, so a burst of changes within 100 ms causes a single ApplyTheme on a pool thread, which
// ApplyTheme then marshals to the UI thread.
if(refreshTimer==null) {
refreshTimer=new System.Threading.Timer(delegate(object state) {
ApplyTheme();
}, null, -1, -1);
}
refreshTimer.Change(100, -1);
}
protected override void Dispose(bool disposing) {
// Off the UI thread, the dispose is re-posted with BeginInvoke and returns at once, so the work is
// finished later.
if(InvokeRequired) {
if(IsDisposed) {
return;
}
BeginInvoke(new DisposeDelegate(Dispose), disposing);
}
else {
if(IsDisposed) {
return;
}
// The finalizer path (disposing false) releases only base resources; pages, cached fonts and
// images are disposed only on explicit disposal.
if(!disposing) {
base.Dispose(disposing);
return;
}
foreach(object page in initializedPages) {
((IDisposable)page).Dispose();
}
largeFont?.Dispose();
subHeadingFont?.Dispose();
headingFont?.Dispose();
extraLargeFont?.Dispose();
codeFont?.Dispose();
boldFont?.Dispose();
foreach(Image image in images) {
image.Dispose();
}
// base.DestroyHandle is called directly because this class overrides DestroyHandle to only clear
// the activated flag.
base.DestroyHandle();
base.Dispose(disposing);
}
}
/// <summary>
/// Builds the control tree for a 684x463 client at 96 DPI: topPanel fills the form and holds
/// centerPanel (fill), headerPanel (top, hidden at first), bottomPanel (bottom) with the toolbar
/// strip, and infoPanel anchored bottom-left. Layout is suspended during setup and resumed without
/// forcing a layout pass. The back button passes the current page to LicenseManager.dtm, and key
/// events go to OnFormKeyDown and OnFormKeyUp because KeyPreview is on.
/// </summary>
private void InitializeComponent() {
titlePicture=new LogoPictureBox();
topPanel=new dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd();
infoPanel=new GradientPanel();
infoInnerPanel=new GradientPanel();
infoLabel=new TextLabel();
centerPanel=new dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd();
headerPanel=new GradientPanel();
descriptionLabel=new TextLabel();
separatorPanel=new GradientPanel();
nameLabel=new TextLabel();
bottomPanel=new GradientPanel();
bottomInnerPanel=new GradientPanel();
backButton=new ActionButton();
((System.ComponentModel.ISupportInitialize)titlePicture).BeginInit();
topPanel.SuspendLayout();
infoPanel.SuspendLayout();
infoInnerPanel.SuspendLayout();
headerPanel.SuspendLayout();
bottomPanel.SuspendLayout();
bottomInnerPanel.SuspendLayout();
SuspendLayout();
titlePicture.BackColor = System.Drawing.Color.Transparent;
titlePicture.Location = new System.Drawing.Point(3, 3);
titlePicture.Name = StringTable.Lookup(1542178352);
titlePicture.Size = new System.Drawing.Size(134, 27);
titlePicture.TabIndex = 1;
titlePicture.TabStop = false;
titlePicture.Click += new System.EventHandler(OnTitleClick);
titlePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
topPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
topPanel.Controls.Add(infoPanel);
topPanel.Controls.Add(centerPanel);
topPanel.Controls.Add(headerPanel);
topPanel.Controls.Add(bottomPanel);
topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
topPanel.Location = new System.Drawing.Point(0, 0);
topPanel.Name = StringTable.Lookup(1542178337);
topPanel.Size = new System.Drawing.Size(684, 463);
topPanel.TabIndex = 0;
infoPanel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
infoPanel.SetGradientColor(System.Drawing.Color.FromArgb(183, 213, 251));
infoPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
infoPanel.Controls.Add(infoInnerPanel);
infoPanel.SetGradientAngle(135f);
infoPanel.Location = new System.Drawing.Point(0, 401);
infoPanel.Name = StringTable.Lookup(1542178516);
infoPanel.Size = new System.Drawing.Size(170, 19);
infoPanel.TabIndex = 5;
infoInnerPanel.SetGradientColor(System.Drawing.Color.FromArgb(55, 88, 148));
infoInnerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
infoInnerPanel.Controls.Add(infoLabel);
infoInnerPanel.SetGradientOffset(new System.Drawing.Point(140, 0));
infoInnerPanel.SetGradientScale(new System.Drawing.Point(25, 0));
infoInnerPanel.Location = new System.Drawing.Point(0, 1);
infoInnerPanel.Name = StringTable.Lookup(1542178552);
infoInnerPanel.Size = new System.Drawing.Size(170, 20);
infoInnerPanel.TabIndex = 1;
infoLabel.ForeColor = System.Drawing.Color.White;
infoLabel.Location = new System.Drawing.Point(7, 1);
infoLabel.Name = StringTable.Lookup(1542178532);
infoLabel.Size = new System.Drawing.Size(90, 15);
infoLabel.TabIndex = 1;
infoLabel.Text = StringTable.Lookup(1542178440);
infoLabel.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Left);
centerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
centerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
centerPanel.Location = new System.Drawing.Point(0, 59);
centerPanel.Name = StringTable.Lookup(1542178482);
centerPanel.Size = new System.Drawing.Size(684, 362);
centerPanel.TabIndex = 0;
headerPanel.BackColor = System.Drawing.Color.FromArgb(1, 53, 103);
headerPanel.SetGradientColor(System.Drawing.Color.FromArgb(1, 36, 71));
headerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
headerPanel.Controls.Add(descriptionLabel);
headerPanel.Controls.Add(separatorPanel);
headerPanel.Controls.Add(nameLabel);
headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
headerPanel.SetGradientAngle(90f);
headerPanel.SetGradientOffset(new System.Drawing.Point(0, 10));
headerPanel.SetGradientStyle(dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Linear);
headerPanel.Location = new System.Drawing.Point(0, 0);
headerPanel.Name = StringTable.Lookup(1542178467);
headerPanel.Size = new System.Drawing.Size(684, 59);
headerPanel.TabIndex = 1;
headerPanel.Visible = false;
descriptionLabel.ForeColor = System.Drawing.Color.White;
descriptionLabel.Location = new System.Drawing.Point(18, 29);
descriptionLabel.Name = StringTable.Lookup(1542178646);
descriptionLabel.Size = new System.Drawing.Size(660, 23);
descriptionLabel.TabIndex = 1;
separatorPanel.BackColor = System.Drawing.Color.FromArgb(64, 105, 174);
separatorPanel.SetGradientColor(System.Drawing.Color.FromArgb(183, 213, 251));
separatorPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
separatorPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
separatorPanel.SetGradientStyle(dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Linear);
separatorPanel.Location = new System.Drawing.Point(0, 57);
separatorPanel.Name = StringTable.Lookup(1542178683);
separatorPanel.Size = new System.Drawing.Size(684, 2);
separatorPanel.TabIndex = 0;
nameLabel.ForeColor = System.Drawing.Color.White;
nameLabel.Location = new System.Drawing.Point(9, 8);
nameLabel.Name = StringTable.Lookup(1542178662);
nameLabel.Size = new System.Drawing.Size(669, 30);
nameLabel.TabIndex = 0;
nameLabel.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.BottomLeft);
bottomPanel.BackColor = System.Drawing.Color.White;
bottomPanel.SetGradientColor(System.Drawing.Color.FromArgb(204, 204, 220));
bottomPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
bottomPanel.Controls.Add(bottomInnerPanel);
bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
bottomPanel.SetGradientAngle(90f);
bottomPanel.Location = new System.Drawing.Point(0, 421);
bottomPanel.Name = StringTable.Lookup(1542129465);
bottomPanel.Size = new System.Drawing.Size(684, 42);
bottomPanel.TabIndex = 0;
bottomInnerPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
bottomInnerPanel.BackColor = System.Drawing.Color.FromArgb(204, 204, 220);
bottomInnerPanel.SetGradientColor(System.Drawing.Color.White);
bottomInnerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
bottomInnerPanel.Controls.Add(backButton);
bottomInnerPanel.SetGradientAngle(-90f);
bottomInnerPanel.Location = new System.Drawing.Point(0, 5);
bottomInnerPanel.Name = StringTable.Lookup(1542178580);
bottomInnerPanel.Size = new System.Drawing.Size(684, 32);
bottomInnerPanel.TabIndex = 0;
backButton.sli(false);
backButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
backButton.Location = new System.Drawing.Point(6, 4);
backButton.Name = StringTable.Lookup(1542178616);
backButton.slg(false);
backButton.Size = new System.Drawing.Size(24, 24);
backButton.TabIndex = 0;
backButton.UseVisualStyleBackColor=true;
backButton.Visible=false;
backButton.Click+=delegate {
if(currentPage!=null)LicenseManager.dtm(new EventInfo(currentPage));
};
AutoScaleDimensions=new System.Drawing.SizeF(96f, 96f);
AutoScaleMode=AutoScaleMode.Dpi;
AutoSize=true;
ClientSize=new System.Drawing.Size(684, 463);
Controls.Add(topPanel);
FormBorderStyle=FormBorderStyle.FixedDialog;
KeyPreview=true;
MaximizeBox=false;
MinimizeBox=false;
Name=StringTable.Lookup(1542178600);
StartPosition=FormStartPosition.CenterScreen;
this.KeyDown+=new System.Windows.Forms.KeyEventHandler(OnFormKeyDown);
this.KeyUp+=new System.Windows.Forms.KeyEventHandler(OnFormKeyUp);
((System.ComponentModel.ISupportInitialize)titlePicture).EndInit();
topPanel.ResumeLayout(false);
infoPanel.ResumeLayout(false);
infoInnerPanel.ResumeLayout(false);
headerPanel.ResumeLayout(false);
bottomPanel.ResumeLayout(false);
bottomInnerPanel.ResumeLayout(false);
ResumeLayout(false);
}
public ValidationContext GetHost() {
return host;
}
public dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd GetTheme() {
return theme;
}
/// <summary>
/// A null value becomes a new default theme. Identity is compared through object casts, so the
/// handler moves and ApplyTheme runs at once only when a different instance is given.
/// </summary>
public void SetTheme(dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd value) {
if(value==null) {
value=new dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd(dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd.DefaultColor);
}
if((object)theme!=(object)value) {
theme.RemoveChanged(new ItemChangedHandler(OnThemeChanged));
theme=value;
theme.AddChanged(new ItemChangedHandler(OnThemeChanged));
ApplyTheme();
}
}
/// <summary>
/// Derived fonts are built on first use from the form's Font, cached, and disposed in Dispose; with
/// a 9 pt Font this one is 12 pt, the extra-large 13 pt, the sub-heading 11 pt bold and the heading
/// 15 pt bold.
/// </summary>
public Font GetLargeFont() {
if(largeFont==null) {
largeFont=new Font(Font.FontFamily, Font.Size+3f, Font.Style);
}
return largeFont;
}
public Font GetExtraLargeFont() {
if(extraLargeFont==null) {
extraLargeFont=new Font(Font.FontFamily, Font.Size+4f, Font.Style);
}
return extraLargeFont;
}
public Font GetCodeFont() {
if(codeFont==null) {
// Tries three families at 16 pt and falls back to the generic monospace family if none exists.
codeFont=TryCreateFont(16f, FontStyle.Regular, new string[] { StringTable.Lookup(1542178776), StringTable.Lookup(1542136395), StringTable.Lookup(1542129294) })??new Font(FontFamily.GenericMonospace, 16f, FontStyle.Regular);
}
return codeFont;
}
/// <summary>
/// GDI+ substitutes another family when the requested one is missing, so the created font's Name is
/// compared with the request, case-insensitively. Each non-matching font is disposed, and null is
/// returned when no candidate matches or the array is empty.
/// </summary>
internal static Font TryCreateFont(float size, FontStyle style, string[] families) {
foreach(string family in families) {
Font font=new Font(family, size, style);
if(string.Compare(font.Name, family, StringComparison.OrdinalIgnoreCase)==0) {
return font;
}
font.Dispose();
}
return null;
}
public Font GetHeadingFont() {
if(headingFont==null) {
// The form's own font name is the last candidate, tried after the three looked-up families.
headingFont=TryCreateFont(Font.Size+6f, FontStyle.Bold, new string[] { StringTable.Lookup(1542178763), StringTable.Lookup(1542178324), StringTable.Lookup(1542178311), Font.Name });
}
return headingFont;
}
public Font GetSubHeadingFont() {
if(subHeadingFont==null) {
subHeadingFont=new Font(Font.FontFamily, Font.Size+2f, Font.Style|FontStyle.Bold);
}
return subHeadingFont;
}
public Font GetBoldFont() {
return boldFont??(boldFont=new Font(Font, Font.Style|FontStyle.Bold));
}
/// <summary>
/// Built once with the values 19, 2 and 2 through rnl, rnh and rnf, then shared by every caller.
/// </summary>
public LayoutMetrics GetPageMetrics() {
if(pageMetrics==null) {
LayoutMetrics metrics=new LayoutMetrics();
metrics.rnl(19);
metrics.rnh(2);
metrics.rnf(2);
pageMetrics=metrics;
}
return pageMetrics;
}
protected override CreateParams CreateParams {
[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
get {
CreateParams createParams=base.CreateParams;
if(ListItem.egq().egm()==WindowsVersion.WindowsXP||ListItem.egq().egm()==WindowsVersion.Windows2003) {
createParams.ClassStyle|=CsDropShadow;
}
return createParams;
}
}
internal ResultCode GetLastResult() {
return lastResult;
}
public BasePanel GetCurrentPage() {
return currentPage;
}
/// <summary>
/// Does not call the base method; it only clears activated so the next OnActivated calls Activate
/// again.
/// </summary>
protected override void DestroyHandle() {
activated=false;
}
protected override void OnLoad(System.EventArgs e) {
base.OnLoad(e);
}
protected override void OnLayout(LayoutEventArgs e) {
base.OnLayout(e);
}
protected override void OnActivated(EventArgs e) {
base.OnActivated(e);
// The flag keeps Activate from being called again from the Activated event it may raise; after
// that the current page is notified on every activation.
if(!activated) {
activated=true;
Activate();
}
if(currentPage!=null) {
currentPage.__n38aabaec493f3c43788e2668();
}
}
protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
base.OnClosing(e);
// The current page can veto closing when dit() returns false. Otherwise, if the dialog has not
// completed, the stack is cleared and CloseWithResult records Closed and, with nothing left on the
// stack, ends the dialog.
if(currentPage!=null&&!currentPage.dit()) {
e.Cancel=true;
}
else if(!completed) {
pageStack.Clear();
CloseWithResult(ResultCode.Closed|ResultCode.DontReshowPanel);
}
}
protected override void SetVisibleCore(bool visible) {
// With host.ecf().hin() true, hiding goes through a non-public Control method found by reflection
// with arguments 2 and false instead of the base call; if that throws, the error is reported and
// the base hide runs.
if(host.ecf().hin()) {
if(!visible) {
try {
typeof(System.Windows.Forms.Control).GetMethod(StringTable.Lookup(1542178812), BindingFlags.Instance|BindingFlags.NonPublic).Invoke(this, new object[] { 2, false });
return;
}
catch(Exception ex) {
ErrorReporter.hxs(ex);
}
}
else {
Activate();
// The form is made visible before replaying the deferred page so ApplyPage's Visible check passes,
// and StartPosition becomes Manual so later shows keep the current position.
if(pendingPage!=null) {
base.SetVisibleCore(visible);
ApplyPage(pendingPage, pendingPush);
StartPosition=FormStartPosition.Manual;
return;
}
}
}
base.SetVisibleCore(visible);
}
protected override void OnClosed(EventArgs e) {
base.OnClosed(e);
// A close that did not go through CloseWithResult leaves Closed as the result; the page is then
// cleared.
if(!completed) {
pageStack.Clear();
lastResult=ResultCode.Closed;
}
ApplyPage(null, false);
}
private void OnTitleClick(object sender, EventArgs e) {
// The Tag is a Uri only when ApplyTheme set one from the theme; its text is passed to
// ClipboardHelper.hqg.
if(titlePicture.Tag is Uri uri) {
ClipboardHelper.hqg(uri.ToString(), true);
}
}
public void ShowPage(BasePanel page) {
ApplyPage(page, false);
}
internal void ApplyPage(BasePanel page, bool push) {
// While hidden, and either with no host or with host.ecf().hin() true, the request is only stored,
// and a later one overwrites it.
if(!Visible&&(host==null||host.ecf().hin())) {
pendingPage=page;
pendingPush=push;
return;
}
pendingPage=null;
Bitmap before;
bool animate;
// The thread priority is raised for the whole swap, and the disposable from fsw is released in the
// finally block.
IDisposable priority=ExceptionDetailsFormatter.fsw(ThreadPriority.Highest);
try {
Thread.CurrentThread.Priority=ThreadPriority.Highest;
before=null;
Bitmap after=null;
// Calls from other threads run the whole method again on the UI thread; the visibility check above
// has already run on the calling thread.
if(InvokeRequired) {
Invoke(new ShowPageDelegate(ApplyPage), new object[] { page, push });
}
else {
// skipPush is consumed once: right after a null page, the next page replaces the current one
// without saving it.
if(skipPush) {
push=false;
skipPush=false;
}
animate=host.ecf().hin()&&!ExceptionDetailsFormatter.fro();
if(animate) {
before=CaptureSnapshot();
}
// Moves focus out of the toolbar before ResetToolbar clears the controls that hold it.
if(bottomInnerPanel.ContainsFocus) {
SelectNextControl(bottomInnerPanel, true, true, true, true);
}
// Push saves the page now in centerPanel so CloseWithResult can return to it; a HomePage is never
// saved.
if(push && centerPanel.Controls.Count>0 && !(centerPanel.Controls[0] is HomePage)) {
pageStack.Push(centerPanel.Controls[0]);
}
if(centerPanel.ContainsFocus) {
SelectNextControl(centerPanel, true, true, true, true);
}
headerRequested=false;
// The overlay shows the old image while the page, toolbar and theme are rebuilt underneath.
if(animate&&before!=null) {
overlay.gid(before, null, 0);
}
// The current theme is saved and sealed. Stack.ToArray lists the top first, so the last element is
// the earliest saved theme: after saving A and then B the array is [B, A] and A is applied.
if(push) {
themeStack.Push(theme);
theme.Seal();
if(themeStack.Count>1) {
object[] array=themeStack.ToArray();
SetTheme(array[array.Length-1] as dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd);
}
}
else if(themeStack.Count>0) {
dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd previous=themeStack.Pop() as dje_zPATS77UJV6NNV9MRSQ76NK28WFWPDTABSW_ejd;
if((object)previous!=(object)theme) {
SetTheme(previous);
}
}
AcceptButton=null;
CancelButton=null;
// The toolbar is reset before the page is set up, so controls the page adds go onto a clean strip.
// DialogResult is then cleared on toolbar buttons so a click does not close the dialog, and the
// theme is applied after the page's controls exist.
if(page!=null) {
currentPage=page;
ResetToolbar();
page.dig=this;
if(!initializedPages.Contains(page)) {
initializedPages.Add(page);
page.__n550989a00d39d5dbcd5d64b6(GetHost());
}
page.Dock=DockStyle.Fill;
page.__na32d6d17e55ae6965bd37cf1();
foreach(Control control in bottomInnerPanel.Controls) {
if(control is Button) {
((Button)control).DialogResult=DialogResult.None;
}
}
ApplyTheme();
MessageFormatter.gqf(page, true);
// Each page decides whether the info strip stays open; unpinned pages collapse it right away.
SetInfoPinned(page.__n67b78774cab5001fe24be674());
if(!page.__n67b78774cab5001fe24be674()) {
CollapseInfoPanel();
}
}
// With both header labels empty the header hides; otherwise it shows only if SetHeader ran during
// this page change.
if(nameLabel.Text.Length==0 && descriptionLabel.Text.Length==0) {
headerPanel.Visible=false;
}
else {
headerPanel.Visible=headerRequested;
}
if(page!=null) {
// Animated: the page is added, the new state is captured and the overlay moves from the before
// image to the after image with 65 as its third argument.
if(animate&&before!=null) {
centerPanel.Controls.Clear();
centerPanel.Controls.Add(page);
page.__n47524f68e774517198c8501c(false);
after=CaptureSnapshot();
overlay.gid(before, after, 65);
}
else {
centerPanel.Controls.Clear();
centerPanel.Controls.Add(page);
page.__n47524f68e774517198c8501c(false);
page.__n47524f68e774517198c8501c(true);
page.dij=false;
}
// Showing a page reopens the flow, so wait loops and close handlers treat the dialog as not
// finished.
completed=false;
}
else {
skipPush=true;
currentPage=null;
}
}
}
finally {
if(priority!=null) {
priority.Dispose();
}
}
}
/// <summary>
/// Returns a new bitmap of topPanel, or null if none could be captured; when the info strip is
/// visible it is also captured and drawn onto the result at its location. The caller owns the
/// returned bitmap.
/// </summary>
private Bitmap CaptureSnapshot() {
using(ExceptionDetailsFormatter.fsw(ThreadPriority.Highest)) {
Bitmap snapshot=ExceptionDetailsFormatter.fsf(topPanel);
if(snapshot==null) {
return null;
}
if(infoPanel.Visible) {
using(Bitmap info=ExceptionDetailsFormatter.fsf(infoPanel)) {
using(Graphics graphics=Graphics.FromImage(snapshot)) {
graphics.DrawImage(info, infoPanel.Location);
}
}
}
return snapshot;
}
}
/// <summary>
/// With saved pages, the top one gets OnPageResult as its callback and the loop pumps messages
/// every 10 ms until that callback pops the wait entry, the form is disposed or the dialog
/// completes. If it ends for one of the last two reasons, awaitedResult keeps whatever was stored
/// before. With no saved pages, lastResult is returned at once.
/// </summary>
internal ResultCode AwaitPageResult() {
if(pageStack.Count>0) {
BasePanel page=pageStack.Peek() as BasePanel;
page.did=new ResultCallback(OnPageResult);
waitStack.Push(page);
int count=waitStack.Count;
while(waitStack.Count==count&&!IsDisposed&&!completed) {
Application.DoEvents();
Thread.Sleep(10);
}
return awaitedResult;
}
return lastResult;
}
private void OnPageResult(ResultCode result) {
waitStack.Pop();
awaitedResult=result;
}
internal void CloseWithResult(ResultCode result) {
// From another thread, a disposed form is just marked completed; otherwise the call is repeated
// synchronously on the UI thread.
if(InvokeRequired) {
if(IsDisposed) {
completed=true;
DialogResult=DialogResult.OK;
}
else {
Invoke(new CloseDelegate(CloseWithResult), result);
}
return;
}
// The DontReshowPanel flag is split off before storing: Closed|DontReshowPanel stores Closed and
// keeps the popped page hidden.
bool keepHidden=(result&ResultCode.DontReshowPanel)!=0;
result&=~ResultCode.DontReshowPanel;
lastResult=result;
if(pageStack.Count>0) {
BasePanel page=pageStack.Pop() as BasePanel;
// The callback is cleared before it runs so it fires only once. If running it changed the page
// below, that new top is replaced by the popped page and nothing is shown.
if(page.did!=null) {
ResultCallback callback=page.did;
page.did=null;
object next=null;
if(pageStack.Count>0) {
next=pageStack.Peek();
}
callback.Invoke(result);
if(next!=null || pageStack.Count>0) {
if(pageStack.Count>0 && pageStack.Peek()!=next) {
pageStack.Pop();
pageStack.Push(page);
return;
}
}
}
// Retry clears the page and ends the dialog instead of returning to the saved page.
if(result==ResultCode.Retry) {
ApplyPage(null, false);
completed=true;
DialogResult=DialogResult.OK;
return;
}
// For pages with die set, Success also keeps the page hidden.
if(page.die) {
keepHidden|=result==ResultCode.Success;
}
if(!keepHidden) {
ApplyPage(page, false);
}
}
else {
ApplyPage(null, false);
completed=true;
DialogResult=DialogResult.OK;
}
}
/// <summary>
/// Places controls right to left along the toolbar. With the strip's right edge at 684, offset 8
/// and a 75-pixel control, Left is 601. A spacing of -1 means 8, so at scale 1.0 the offset becomes
/// 91 and the next 75-pixel control goes to 518. A control with Top 0 is centered: (32-23)/2 gives
/// 4.
/// </summary>
internal void AddToolbarControl(Control control, int spacing) {
if(control is TextLabel label) {
label.rea().rnd(false);
}
bottomInnerPanel.Controls.Add(control);
control.Left=bottomInnerPanel.Right-toolbarOffset-control.Width;
if(spacing==-1) {
spacing=8;
}
spacing=(int)Math.Round((double)(spacing*Metrics.Scale.Width));
toolbarOffset+=spacing+control.Width;
if(control.Top==0) {
control.Top=(bottomInnerPanel.Height-control.Height)/2;
}
// Focusable controls are brought to the front with TabIndex 0, so later additions come first in
// tab order.
if(control.TabStop) {
control.BringToFront();
control.TabIndex=0;
}
control.Anchor=AnchorStyles.Top|AnchorStyles.Right;
}
/// <summary>
/// Leaves only the title picture, plus the back button when host.ebs() is true, and places the
/// title after the button with a gap of 8 plus its own top margin.
/// </summary>
internal void ResetToolbar() {
bottomInnerPanel.Controls.Clear();
bottomInnerPanel.Controls.Add(titlePicture);
backButton.Visible=host.ebs();
if(host.ebs()) {
bottomInnerPanel.Controls.Add(backButton);
titlePicture.Left=backButton.Right+8+titlePicture.Top;
}
else {
titlePicture.Left=titlePicture.Top;
}
toolbarOffset=8;
}
/// <summary>
/// Returns the right edge of the leftmost toolbar items, or 6 when neither the title picture nor
/// the back button is shown.
/// </summary>
internal int GetToolbarEdge() {
if(titlePicture.Visible&&titlePicture.Image!=null) {
return titlePicture.Right;
}
return backButton.Visible?backButton.Right:6;
}
internal void SetHeader(string name, string description) {
headerRequested=true;
// The animated toggle is used only when the header's visibility actually changes, the form is
// shown, the overlay reports no busy state through gic() and the page's dis() is false; otherwise
// the header is set directly.
if(Visible&&headerPanel.Visible!=(name!=null)&&!overlay.gic()&&currentPage!=null&&!currentPage.dis()) {
SetControlsVisible((ControlState)(name!=null), new Control[] { headerPanel, nameLabel, descriptionLabel });
}
else {
headerPanel.Visible=name!=null;
}
nameLabel.Text=MessageFormatter.gqd(name);
descriptionLabel.Text=MessageFormatter.gqd(description);
// With Metrics.Scale.Height at 1.25, the name label is 22 pixels high with a description and 37
// without.
if(description!=null) {
nameLabel.Height=(int)(18f*Metrics.Scale.Height);
descriptionLabel.Visible=true;
}
else {
descriptionLabel.Visible=false;
nameLabel.Height=(int)(30f*Metrics.Scale.Height);
}
}
internal DialogResult ShowDialogForm(Form form) {
ArgumentGuard.gpn(form, StringTable.Lookup(1542178799));
// A ProxySettingsDialog is scaled only once, tracked by proxyChanged; any other form is scaled on
// every call.
if(form is ProxySettingsDialog dialog) {
if(!dialog.proxyChanged) {
dialog.Scale(Metrics.Scale);
dialog.proxyChanged=true;
}
}
else {
form.Scale(Metrics.Scale);
}
// Without animation the form is shown modally on the thread that owns it; from another thread, a
// form without a handle is handed to the UI thread first.
if(!host.ecf().hin()||ExceptionDetailsFormatter.fro()) {
if(form.InvokeRequired) {
return (DialogResult)form.Invoke(new ShowDialogDelegate(form.ShowDialog));
}
if(InvokeRequired) {
if(!form.IsHandleCreated) {
return (DialogResult)Invoke(new ShowDialogFormDelegate(ShowDialogForm), form);
}
return form.ShowDialog(this);
}
return form.ShowDialog(this);
}
if(InvokeRequired&&!form.IsHandleCreated) {
return (DialogResult)Invoke(new ShowDialogFormDelegate(ShowDialogForm), form);
}
// The backdrop is queued with BeginInvoke so it runs once the modal loop is pumping. The owner is
// this form only on the UI thread, and afterwards the overlay is reset to the saved snapshot and
// hidden.
using (Bitmap bitmap=CaptureSnapshot()) {
BeginInvoke(new MethodInvoker(ShowDimmedBackdrop));
DialogResult result=((!form.InvokeRequired) ? form.ShowDialog((!InvokeRequired) ? this : null) : ((DialogResult)form.Invoke(new ShowDialogDelegate(form.ShowDialog))));
overlay.gid(bitmap, null, 0);
if(overlay.InvokeRequired) {
overlay.Invoke(new MethodInvoker(overlay.Update));
overlay.Invoke(new MethodInvoker(overlay.Hide));
}
else {
overlay.Update();
overlay.Hide();
}
return result;
}
}
internal void SetControlsVisible(ControlState state, Control[] controls) {
if(InvokeRequired) {
Invoke(new SetControlsDelegate(SetControlsVisible), new object[] { state, controls });
return;
}
Bitmap before;
bool animate = host.ecf().hin() && !ExceptionDetailsFormatter.fro();
before = null;
Bitmap after = null;
if(animate) {
before=CaptureSnapshot();
if(before!=null) {
overlay.gid(before, null, 0);
}
}
// ControlState cast from TriBoolValue.Default flips each control's visibility; any other state is
// turned into one bool by sbh(true) and applied to all of them.
if(state==(ControlState)ZaltaVex.Licensing.v5.TriBoolValue.Default) {
foreach(Control control in controls) {
control.Visible=!control.Visible;
}
}
else {
bool visible=state.sbh(true);
foreach(Control control in controls) {
control.Visible=visible;
}
}
if(animate) {
after=CaptureSnapshot();
overlay.gid(before, after, 100);
}
}
/// <summary>
/// Lets the dialog appear, then blurs a snapshot with a 6f setting and tints it with a theme color
/// at alpha 64, about 25 percent, before fading the overlay from the plain to the dimmed image.
/// </summary>
internal void ShowDimmedBackdrop() {
if(!host.ecf().hin()) {
return;
}
Thread.Sleep(10);
Application.DoEvents();
using(ExceptionDetailsFormatter.fsw(ThreadPriority.Highest)) {
Bitmap snapshot = CaptureSnapshot();
Bitmap blurred = ImageEffects.fym(snapshot, ImageEffects.fyq(6f));
using(Graphics graphics = Graphics.FromImage(blurred)) {
using(SolidBrush brush = new SolidBrush(Color.FromArgb(64, GetTheme().GetNodeProperties()[StringTable.Lookup(1542150280)]))) {
graphics.FillRectangle(brush, 0, 0, blurred.Width, blurred.Height);
}
}
overlay.gid(snapshot, blurred, 50, true);
}
}
private void InitializeInfoPanel() {
if(infoInitialized) {
return;
}
infoInitialized=true;
if(InvokeRequired) {
Invoke(new MethodInvoker(InitializeInfoPanel));
return;
}
bool hasItems=false;
infoPanel.Height+=8;
// Up to three items are stacked: product text (large font and spacing 8 when under 20 characters),
// a help link and a location whose first 7 characters are dropped when it starts with the
// looked-up prefix.
if(host.ecf().hif()!=null) {
TextLabel productLabel=new TextLabel();
productLabel.Text=host.ecf().hif();
if(productLabel.Text.Length<20) {
productLabel.Font=GetLargeFont();
AddInfoItem(productLabel, null, 8);
}
else {
AddInfoItem(productLabel, null, 0);
}
hasItems=true;
}
if(host.ecf().hih()!=null) {
TextLabel helpLabel=new TextLabel();
helpLabel.Text=MessageFormatter.gqd(StringTable.Lookup(1542157633));
helpLabel.rdu(string.Format(StringTable.Lookup(1542178714), host.ecf().hih()));
AddInfoItem(helpLabel, host.ecf().hih(), 0);
hasItems=true;
}
if(host.ecf().hid()!=null) {
TextLabel locationLabel=new TextLabel();
string location=host.ecf().hid();
locationLabel.Text=MessageFormatter.gqd(StringTable.Lookup(1542157598));
locationLabel.rdu(location);
if(location.StartsWith(StringTable.Lookup(1542146936))) {
location=location.Substring(7);
}
AddInfoItem(locationLabel, location, 0);
hasItems=true;
}
// The full bounds are saved in Tag for ExpandInfoPanel, and the collapse timer is created only
// here, so the hover handlers and ExpandInfoPanel depend on this branch having run.
if(hasItems) {
MessageFormatter.gqf(infoPanel, true);
infoPanel.Top=bottomPanel.Top-infoPanel.Height;
infoPanel.Tag=infoPanel.Bounds;
CollapseInfoPanel();
infoPanel.MouseEnter+=OnInfoMouseEnter;
infoLabel.MouseEnter+=OnInfoMouseEnter;
infoInnerPanel.MouseEnter+=OnInfoMouseEnter;
infoPanel.MouseLeave+=OnInfoMouseLeave;
infoLabel.MouseLeave+=OnInfoMouseLeave;
infoInnerPanel.MouseLeave+=OnInfoMouseLeave;
collapseTimer=new System.Windows.Forms.Timer();
collapseTimer.Interval=100;
collapseTimer.Tick += delegate {
CollapseInfoPanel();
};
}
else {
infoPanel.Visible=false;
}
}
/// <summary>
/// Unpinning does not collapse the strip; ApplyPage collapses it for unpinned pages, and so does a
/// later mouse leave.
/// </summary>
internal void SetInfoPinned(bool pinned) {
infoPinned=pinned;
if(pinned) {
ExpandInfoPanel();
}
}
/// <summary>
/// Each item is placed at the current bottom and grows the strip by its scaled height plus spacing.
/// A detail line sits just above the new bottom: with Font 9, scale 1 and height 60, its Top is 54,
/// and the strip then grows to its bottom plus 10.
/// </summary>
private void AddInfoItem(Control control, string detail, int spacing) {
control.BackColor=System.Drawing.Color.Transparent;
control.Left=8;
control.Top=infoPanel.Height;
control.Width=infoPanel.Width-16;
control.Height=(int)(control.Height*Metrics.Scale.Height);
infoPanel.Height+=control.Height+(int)(spacing*Metrics.Scale.Height);
infoPanel.Controls.Add(control);
control.MouseEnter+=OnInfoMouseEnter;
control.MouseLeave+=OnInfoMouseLeave;
if(control is System.Windows.Forms.Label label && label is TextLabel textLabel) {
textLabel.rdv(new EventHandler(OnInfoLinkClick));
textLabel.rea().rnl(32);
}
if(detail!=null) {
System.Windows.Forms.Label detailLabel=new System.Windows.Forms.Label();
detailLabel.Text=detail;
detailLabel.Font=new System.Drawing.Font(Font.FontFamily, 7.5f, System.Drawing.FontStyle.Regular);
detailLabel.Left=16;
detailLabel.Top=(int)((float)infoPanel.Height-Font.Size*Metrics.Scale.Height+3f);
detailLabel.Width=infoPanel.Width-24;
detailLabel.BackColor=System.Drawing.Color.Transparent;
detailLabel.ForeColor=System.Drawing.Color.White;
infoPanel.Height=detailLabel.Bottom+(int)(10f*Metrics.Scale.Height);
infoPanel.Controls.Add(detailLabel);
detailLabel.BringToFront();
detailLabel.MouseEnter+=OnInfoMouseEnter;
detailLabel.MouseLeave+=OnInfoMouseLeave;
}
}
/// <summary>
/// Only the inner strip plus one pixel stays visible, bottom-aligned to bottomPanel: with the inner
/// panel 20 high, the strip is 21 high.
/// </summary>
private void CollapseInfoPanel() {
infoPanel.SetBounds(0, bottomPanel.Top-infoInnerPanel.Height-1, infoPanel.Width, infoInnerPanel.Height+1);
}
/// <summary>
/// Restores the saved size but aligns it to bottomPanel's current top, and stops any pending
/// collapse.
/// </summary>
private void ExpandInfoPanel() {
if(infoPanel.Tag != null) {
System.Drawing.Rectangle rectangle=(System.Drawing.Rectangle)infoPanel.Tag;
infoPanel.SetBounds(rectangle.X, bottomPanel.Top-rectangle.Height, rectangle.Width, rectangle.Height);
collapseTimer.Stop();
collapseTimer.Interval=100;
}
}
private void OnInfoMouseEnter(object sender, System.EventArgs e) {
ExpandInfoPanel();
collapseTimer.Stop();
}
/// <summary>
/// Leaving starts a 100 ms collapse; entering another info control before it fires stops the timer
/// again.
/// </summary>
private void OnInfoMouseLeave(object sender, System.EventArgs e) {
if(!infoPinned) {
collapseTimer.Start();
}
}
private void OnInfoLinkClick(object sender, System.EventArgs e) {
ClipboardHelper.hqg((sender as TextLabel).rdt(), true);
}
/// <summary>
/// Reads colors through keys with fallback key lists, so a missing entry uses the next key. Text
/// smoothing is off only when a theme attribute equals the looked-up value, and an empty outline
/// color defaults to black.
/// </summary>
private void ApplyTheme() {
if(InvokeRequired) {
Invoke(new MethodInvoker(ApplyTheme));
return;
}
bool smoothText=true;
if(theme.GetNodeAttributes()[StringTable.Lookup(1542178699)]==StringTable.Lookup(1542145080)) {
smoothText=false;
}
Color color = theme.GetNodeProperties()[StringTable.Lookup(1542178736)];
if(color==Color.Empty) {
color=Color.Black;
}
Icon=theme.GetIcon();
headerPanel.BackColor=theme.GetNodeProperties()[StringTable.Lookup(1542177882), new string[] { StringTable.Lookup(1542150297) }];
headerPanel.SetGradientColor(theme.GetNodeProperties()[StringTable.Lookup(1542177879), new string[] { StringTable.Lookup(1542150280) }]);
infoLabel.Font=GetBoldFont();
infoLabel.rea().rnd(smoothText);
infoLabel.rea().rnj(color);
nameLabel.Font=GetSubHeadingFont();
nameLabel.rea().rnd(smoothText);
nameLabel.rea().rnj(color);
infoInnerPanel.BackColor=theme.GetNodeProperties()[StringTable.Lookup(1542177860), new string[] { StringTable.Lookup(1542146954) }];
infoInnerPanel.SetGradientColor(theme.GetNodeProperties()[StringTable.Lookup(1542177899), new string[] { StringTable.Lookup(1542150297) }]);
infoPanel.BackColor=theme.GetNodeProperties()[StringTable.Lookup(1542177810), new string[] { StringTable.Lookup(1542146954) }];
infoPanel.SetGradientColor(theme.GetNodeProperties()[StringTable.Lookup(1542177793), new string[] { StringTable.Lookup(1542150191) }]);
separatorPanel.SetGradientColor(theme.GetNodeProperties()[StringTable.Lookup(1542177832), new string[] { StringTable.Lookup(1542150390) }]);
separatorPanel.BackColor=theme.GetNodeProperties()[StringTable.Lookup(1542178013), new string[] { StringTable.Lookup(1542177882), StringTable.Lookup(1542150297) }];
nameLabel.ForeColor=theme.GetNodeProperties()[StringTable.Lookup(1542178042), new string[] { StringTable.Lookup(1542146420), StringTable.Lookup(1542155442) }];
descriptionLabel.ForeColor=theme.GetNodeProperties()[StringTable.Lookup(1542178026), new string[] { StringTable.Lookup(1542178042), StringTable.Lookup(1542146420), StringTable.Lookup(1542155442) }];
descriptionLabel.rea().rnd(smoothText);
descriptionLabel.rea().rnj(color);
infoLabel.ForeColor=theme.GetNodeProperties()[StringTable.Lookup(1542146381), new string[] { StringTable.Lookup(1542146420), StringTable.Lookup(1542155442) }];
EditBox editBox;
TextLabel textLabel;
TextLabel toolbarLabel;
Color itemColor = theme.GetNodeProperties()[StringTable.Lookup(1542177945), new string[] { StringTable.Lookup(1542155442) }];
foreach(Control control in infoPanel.Controls) {
if(control is System.Windows.Forms.Label && control != infoLabel) {
control.ForeColor=itemColor;
textLabel=control as TextLabel;
if(textLabel!=null) {
textLabel.rea().rnd(smoothText);
textLabel.rea().rnj(color);
}
}
}
BackColor=theme.GetNodeProperties()[StringTable.Lookup(1542146974), new string[] { StringTable.Lookup(1542146954) }];
foreach(Control control in bottomInnerPanel.Controls) {
if(control is ActionButton) {
((ActionButton)control).skw(theme.GetDetailNode());
}
// Only labels are recolored: EditBoxes with rdh() use that key list, those with rdt() use a link
// color, and other labels use the plain toolbar color.
if(!(control is System.Windows.Forms.Label)) {
continue;
}
editBox=control as EditBox;
if(editBox==null || editBox.rdh()==null) {
if(editBox==null || editBox.rdt()==null) {
control.ForeColor=theme.GetNodeProperties()[StringTable.Lookup(1542150335), new string[] { StringTable.Lookup(1542155442) }];
}
else {
control.ForeColor=theme.GetNodeProperties()[StringTable.Lookup(1542177920), new string[] { StringTable.Lookup(1542150335), StringTable.Lookup(1542155442) }];
}
}
else {
control.ForeColor=theme.GetNodeProperties()[StringTable.Lookup(1542177973), editBox.rdh()];
}
toolbarLabel=control as TextLabel;
if(toolbarLabel!=null) {
toolbarLabel.rea().rnd(smoothText);
toolbarLabel.rea().rnj(color);
}
}
infoPanel.BackgroundImage=PickImage(theme.GetChildNodes()[StringTable.Lookup(1542177965)], infoPanel.BackgroundImage);
infoInnerPanel.BackgroundImage=PickImage(theme.GetChildNodes()[StringTable.Lookup(1542178143)], infoInnerPanel.BackgroundImage);
// A header image replaces the separator line; without one the separator shows.
Image image=theme.GetChildNodes()[StringTable.Lookup(1542177882)];
if(image!=null) {
separatorPanel.Visible=false;
headerPanel.BackgroundImage=PickImage(image, headerPanel.BackgroundImage);
}
else {
separatorPanel.Visible=true;
}
Image bottomImage=theme.GetChildNodes()[StringTable.Lookup(1542150316)];
// With a bottom image the strip becomes transparent so the stretched image shows through;
// otherwise both panels take the theme's gradient colors.
if(bottomImage!=null) {
bottomInnerPanel.BackColor=Color.Transparent;
bottomInnerPanel.SetGradientColor(Color.Empty);
bottomPanel.BackgroundImageLayout=ImageLayout.Stretch;
}
else {
bottomPanel.BackColor=theme.GetNodeProperties()[StringTable.Lookup(1542150316)];
bottomPanel.SetGradientColor(theme.GetNodeProperties()[StringTable.Lookup(1542150489)]);
bottomInnerPanel.BackColor=bottomPanel.BackColor;
bottomInnerPanel.SetGradientColor(bottomPanel.GetGradientColor());
}
bottomPanel.BackgroundImage=PickImage(bottomImage, bottomPanel.BackgroundImage);
titlePicture.Image=PickImage(theme.GetChildNodes()[StringTable.Lookup(1542178115)], titlePicture.Image);
if(titlePicture.Image!=null) {
titlePicture.Visible=true;
if(theme.GetNodeAttributes()[StringTable.Lookup(1542178160)]!=null) {
titlePicture.Tag=ExceptionDetailsFormatter.fse(theme.GetNodeAttributes()[StringTable.Lookup(1542178160)], host);
}
else {
titlePicture.Tag=null;
}
// The title is capped at 134x27 and centered vertically: a 200x40 image gets height 27, margin
// (32-27)/2 = 2 and width 134.
int height=Math.Min(27, titlePicture.Image.Height);
int margin=(bottomInnerPanel.Height-height)/2;
titlePicture.SetBounds((backButton.Visible?(backButton.Right+8):0)+margin, margin, Math.Min(134, titlePicture.Image.Width), height);
}
else {
titlePicture.Visible=false;
}
titlePicture.Cursor=((titlePicture.Tag==null)?Cursors.Default:System.Windows.Forms.Cursors.Hand);
if(currentPage!=null) {
currentPage.__nfda1033d50a47a506ef495f2(EventArgs.Empty);
}
}
/// <summary>
/// Returns the new image unchanged, so a null theme image clears the control's image.
/// </summary>
internal System.Drawing.Image PickImage(System.Drawing.Image image, System.Drawing.Image current) {
return image;
}
private void OnFormKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
// The page sees keys first; if it handles one, the form's shortcuts are skipped.
if(currentPage!=null) {
currentPage.__nd0a6c4848f45d20f80723614(sender, e);
}
if(e.Handled) {
return;
}
switch(e.KeyData) {
// F8 puts the text returned by fsu on the clipboard; Ctrl+F7 opens a ProxySettingsDialog through
// ShowDialogForm. Errors from either are reported with hxs rather than thrown.
case System.Windows.Forms.Keys.F8:
e.Handled=true;
try {
ClipboardHelper.hqh(System.Windows.Forms.DataFormats.Text, ExceptionDetailsFormatter.fsu(string.Empty, host.ech(), host));
}
catch(Exception ex) {
ErrorReporter.hxs(ex);
}
break;
case (System.Windows.Forms.Keys.Control|System.Windows.Forms.Keys.F7):
e.Handled=true;
try {
using(ProxySettingsDialog dialog=new ProxySettingsDialog(null, StringTable.Lookup(1542178145))) {
ShowDialogForm(dialog);
}
}
catch(Exception ex) {
ErrorReporter.hxs(ex);
}
break;
}
}
private void OnFormKeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
}
/// <summary>
/// Delegate types used to re-run these methods on the UI thread through Invoke or BeginInvoke.
/// </summary>
private delegate void DisposeDelegate(bool disposing);
private delegate void CloseDelegate(ResultCode result);
private delegate void ShowPageDelegate(BasePanel page, bool push);
private delegate System.Windows.Forms.DialogResult ShowDialogDelegate();
private delegate void SetControlsDelegate(ControlState state, params System.Windows.Forms.Control[] controls);
private delegate System.Windows.Forms.DialogResult ShowDialogFormDelegate(System.Windows.Forms.Form form);
}
