/*
 * Displays a license error report in a panel. The constructor stores the report text, the mail
 * address, the heading and the error collection. OnNotSupported then adds the close and details
 * buttons. ShowDetails builds the details lazily, either from the details button or at once when
 * showDetailsNow is set. It fills the error tree recursively through AddErrors, lists the loaded
 * assemblies, writes the environment text and moves the links panel into the sidebar. The copy and
 * email links each rebuild a text report from the header text, the stored errors and the session's
 * validator, then send it to the clipboard or to MAPI mail.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal sealed class ErrorReportDialog : ImagePanel
{
    /// <summary>
    /// Optional extra text. When it is not null, OnNotSupported adds it as a text item together
    /// with mailTo.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string reportText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string mailTo;

    /// <summary>
    /// Stays null unless the product info's fmu() is true when OnNotSupported runs. ShowDetails
    /// hides it once the details are shown.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Button detailsButton;

    /// <summary>
    /// Assigned at the end of the constructor and read only in OnNotSupported, where it triggers
    /// ShowDetails straight away.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool showDetailsNow;

    /// <summary>
    /// Error collection that AddErrors walks into the tree. The copy and email handlers also pass
    /// it to BuildErrorReport.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActivationRequest errors;

    /// <summary>
    /// The three icons are loaded once by the static constructor and shared by every instance.
    /// AddErrors picks one of them by severity.
    /// </summary>
    private static readonly Bitmap errorIcon;

    private static readonly Bitmap warningIcon;

    private static readonly Bitmap infoIcon;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel headerLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ReportTreeView errorTree;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabControl tabControl;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabPage errorsPage;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabPage assembliesPage;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabPage systemPage;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ListView assembliesList;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ColumnHeader nameColumn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ColumnHeader versionColumn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ColumnHeader fileVersionColumn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ColumnHeader locationColumn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TextBox systemInfoText;

    /// <summary>
    /// Starts inside the content panel at the tab control's location, so it fills the area where
    /// the hidden tabs later appear. ShowDetails moves it into the sidebar.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd linksPanel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel supportLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel emailLink;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel copyLink;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ColumnHeader buildColumn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IContainer components;

    /// <summary>
    /// Set at the end of ShowDetails and checked at its start, so the details are built at most
    /// once per dialog.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool detailsShown;

    public ErrorReportDialog(string text, string mailto, string key, ActivationRequest licenseException) : this(text, mailto, key, licenseException, false)
    {
    }

    /// <summary>
    /// Passes a null LicenseItem to the base panel.
    /// </summary>
    public ErrorReportDialog(string text, string mailto, string key, ActivationRequest licenseException, bool showDetailsNow) : base((LicenseItem)null)
    {
        // Must run first, because the lines below set padding and text on controls that it
        // creates.
        InitializeComponent();
        // Setting All to 3 and then Top to 8 gives the errors page 3 pixels on three sides and 8
        // on top.
        errorsPage.DockPadding.All = 3;
        errorsPage.DockPadding.Top = 8;
        assembliesPage.DockPadding.All = 3;
        systemPage.DockPadding.Top = 10;
        // Replaces the heading text set in InitializeComponent. The copy and email reports later
        // read the heading back from this label.
        headerLabel.Text = key;
        errors = licenseException;
        reportText = text;
        mailTo = mailto;
        __nb36ed6adcd1aef571ccff0db(true);
        this.showDetailsNow = showDetailsNow;
    }
    static ErrorReportDialog()
    {
        // Each cast with as yields null if the loaded resource is not a Bitmap, and the matching
        // tree nodes then get a null icon.
        errorIcon = ImageResources.LoadImage08() as Bitmap;
        warningIcon = ImageResources.LoadImage17() as Bitmap;
        infoIcon = ImageResources.LoadImage12() as Bitmap;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Suspends layout, builds the controls and resumes layout at the end. The sidebar is 170 wide
    /// and the content panel starts at x 170 with width 514. The header sits at (16,16) with size
    /// 482 by 71. The tab control starts at y 87, which is 16 plus 71, just below the header, and
    /// it starts hidden.
    /// </summary>
    private void InitializeComponent()
    {
        headerLabel = new DropShadowLabel();
        errorTree = new ReportTreeView();
        tabControl = new TabControl();
        errorsPage = new TabPage();
        assembliesPage = new TabPage();
        assembliesList = new ListView();
        nameColumn = new ColumnHeader();
        versionColumn = new ColumnHeader();
        fileVersionColumn = new ColumnHeader();
        buildColumn = new ColumnHeader();
        locationColumn = new ColumnHeader();
        systemPage = new TabPage();
        systemInfoText = new TextBox();
        linksPanel = new dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd();
        emailLink = new DropShadowLabel();
        copyLink = new DropShadowLabel();
        supportLabel = new DropShadowLabel();
        this.contentPanel.SuspendLayout();
        this.tabControl.SuspendLayout();
        this.errorsPage.SuspendLayout();
        this.assembliesPage.SuspendLayout();
        this.systemPage.SuspendLayout();
        this.linksPanel.SuspendLayout();
        base.SuspendLayout();
        this.sidebar.Location = new Point(0, 0);
        this.sidebar.Size = new Size(170, 421);
        this.contentPanel.Controls.Add(this.linksPanel);
        this.contentPanel.Controls.Add(this.tabControl);
        this.contentPanel.Controls.Add(this.headerLabel);
        this.contentPanel.Location = new Point(170, 0);
        this.contentPanel.Size = new Size(514, 421);
        this.headerLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        this.headerLabel.Location = new Point(0x10, 0x10);
        this.headerLabel.Name = StringResolver.Lookup(966151175);
        this.headerLabel.Size = new Size(0x1e2, 0x47);
        this.headerLabel.TabIndex = 11;
        this.headerLabel.Text = StringResolver.Lookup(966152171);
        this.headerLabel.wyr = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Value2;
        this.errorTree.BackColor = SystemColors.Window;
        this.errorTree.BackgroundImageLayout = ImageLayout.None;
        this.errorTree.Dock = DockStyle.Fill;
        this.errorTree.Location = new Point(0, 0);
        this.errorTree.Margin = new System.Windows.Forms.Padding(0);
        this.errorTree.Name = StringResolver.Lookup(966152184);
        this.errorTree.Size = new Size(0x1d2, 290);
        this.errorTree.TabIndex = 12;
        this.tabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.tabControl.Controls.Add(this.errorsPage);
        this.tabControl.Controls.Add(this.assembliesPage);
        this.tabControl.Controls.Add(this.systemPage);
        this.tabControl.Location = new Point(0x10, 0x57);
        this.tabControl.Name = StringResolver.Lookup(966152139);
        this.tabControl.SelectedIndex = 0;
        this.tabControl.Size = new Size(0x1e2, 0x13e);
        this.tabControl.TabIndex = 14;
        this.tabControl.Visible = false;
        this.errorsPage.BackColor = SystemColors.Window;
        this.errorsPage.Controls.Add(this.errorTree);
        this.errorsPage.Location = new Point(4, 0x18);
        this.errorsPage.Margin = new System.Windows.Forms.Padding(0);
        this.errorsPage.Name = StringResolver.Lookup(966152158);
        this.errorsPage.Size = new Size(0x1d2, 290);
        this.errorsPage.TabIndex = 0;
        this.errorsPage.Text = StringResolver.Lookup(966152097);
        this.assembliesPage.BackColor = SystemColors.Window;
        this.assembliesPage.Controls.Add(this.assembliesList);
        this.assembliesPage.Location = new Point(4, 0x18);
        this.assembliesPage.Margin = new System.Windows.Forms.Padding(0);
        this.assembliesPage.Name = StringResolver.Lookup(966152118);
        this.assembliesPage.Size = new Size(0x1d2, 290);
        this.assembliesPage.TabIndex = 1;
        this.assembliesPage.Text = StringResolver.Lookup(966152092);
        this.assembliesList.BorderStyle = BorderStyle.None;
        this.assembliesList.Columns.AddRange(new ColumnHeader[] { this.nameColumn, this.versionColumn, this.fileVersionColumn, this.buildColumn, this.locationColumn });
        this.assembliesList.Dock = DockStyle.Fill;
        this.assembliesList.FullRowSelect = true;
        this.assembliesList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        this.assembliesList.Location = new Point(0, 0);
        this.assembliesList.Margin = new System.Windows.Forms.Padding(0);
        this.assembliesList.Name = StringResolver.Lookup(966152036);
        this.assembliesList.Size = new Size(0x1d2, 290);
        this.assembliesList.TabIndex = 0;
        this.assembliesList.UseCompatibleStateImageBehavior = false;
        this.assembliesList.View = View.Details;
        this.nameColumn.Text = StringResolver.Lookup(966152008);
        this.nameColumn.Width = 200;
        this.versionColumn.Text = StringResolver.Lookup(966152007);
        this.versionColumn.Width = 90;
        this.fileVersionColumn.Text = StringResolver.Lookup(966152021);
        this.fileVersionColumn.Width = 110;
        this.buildColumn.Text = StringResolver.Lookup(966151992);
        this.buildColumn.Width = 0x25;
        this.locationColumn.Text = StringResolver.Lookup(966151987);
        this.locationColumn.Width = 300;
        this.systemPage.BackColor = SystemColors.Window;
        this.systemPage.Controls.Add(this.systemInfoText);
        this.systemPage.Location = new Point(4, 0x18);
        this.systemPage.Name = StringResolver.Lookup(966151938);
        this.systemPage.Size = new Size(0x1d2, 290);
        this.systemPage.TabIndex = 2;
        this.systemPage.Text = StringResolver.Lookup(966151912);
        this.systemInfoText.BackColor = SystemColors.Window;
        this.systemInfoText.BorderStyle = BorderStyle.None;
        this.systemInfoText.Dock = DockStyle.Fill;
        this.systemInfoText.Location = new Point(0, 0);
        this.systemInfoText.Multiline = true;
        this.systemInfoText.Name = StringResolver.Lookup(966151920);
        this.systemInfoText.ReadOnly = true;
        this.systemInfoText.ScrollBars = ScrollBars.Both;
        this.systemInfoText.Size = new Size(0x1d2, 290);
        this.systemInfoText.TabIndex = 0;
        this.linksPanel.BackColor = Color.Transparent;
        this.linksPanel.BackgroundImageLayout = ImageLayout.None;
        this.linksPanel.Controls.Add(this.emailLink);
        this.linksPanel.Controls.Add(this.copyLink);
        this.linksPanel.Controls.Add(this.supportLabel);
        this.linksPanel.Location = this.tabControl.Location;
        this.linksPanel.Name = StringResolver.Lookup(966151874);
        this.linksPanel.xbo = true;
        this.linksPanel.Size = new Size(0x17b, 0x56);
        this.linksPanel.TabIndex = 0x11;
        this.emailLink.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        this.emailLink.AutoSize = true;
        this.emailLink.Location = new Point(15, 0x37);
        this.emailLink.Name = StringResolver.Lookup(966151848);
        this.emailLink.Size = new Size(0xb8, 15);
        this.emailLink.TabIndex = 0x16;
        this.emailLink.Text = StringResolver.Lookup(966151847);
        this.emailLink.wyt = new Point(0, -2);
        this.emailLink.wyr = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Value2;
        this.emailLink.wyw = StringResolver.Lookup(966140020);
        this.emailLink.Click += this.OnEmailClick;
        this.copyLink.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        this.copyLink.AutoSize = true;
        this.copyLink.Location = new Point(15, 0x1d);
        this.copyLink.Name = StringResolver.Lookup(966151837);
        this.copyLink.Size = new Size(0x9f, 15);
        this.copyLink.TabIndex = 20;
        this.copyLink.Text = StringResolver.Lookup(966151787);
        this.copyLink.wyt = new Point(0, -2);
        this.copyLink.wyr = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Value2;
        this.copyLink.wyw = StringResolver.Lookup(966140020);
        this.copyLink.Click += this.OnCopyClick;
        this.supportLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        this.supportLabel.AutoSize = true;
        this.supportLabel.Location = new Point(0, 0);
        this.supportLabel.Name = StringResolver.Lookup(966151756);
        this.supportLabel.Size = new Size(0x52, 15);
        this.supportLabel.TabIndex = 0x10;
        this.supportLabel.Text = StringResolver.Lookup(966151762);
        this.supportLabel.wyt = new Point(0, -2);
        this.supportLabel.wyr = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Value2;
        this.AutoScaleDimensions = new SizeF(96f, 96f);
        this.IconName = StringResolver.Lookup(966151718);
        this.Name = StringResolver.Lookup(966151707);
        this.contentPanel.ResumeLayout(false);
        this.tabControl.ResumeLayout(false);
        this.errorsPage.ResumeLayout(false);
        this.assembliesPage.ResumeLayout(false);
        this.systemPage.ResumeLayout(false);
        this.systemPage.PerformLayout();
        this.linksPanel.ResumeLayout(false);
        this.linksPanel.PerformLayout();
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Does nothing after the first call. The tabs and the links panel change together here, so
    /// calling it twice would add duplicate tree nodes and duplicate assembly rows.
    /// </summary>
    private void ShowDetails()
    {
        if (!this.detailsShown)
        {
            // Top-level errors are added with expand true. AddErrors passes false for every nested
            // level.
            this.AddErrors(this.errors, this.errorTree.itd(), true);
            ListViewItem listViewItem;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // The assemblies are sorted with AssemblyComparer before the list is filled, so the
            // rows follow that comparer's order.
            Array.Sort(assemblies, new AssemblyComparer());
            // The assemblies tab is kept only when both fmw() and fmu() return true. Otherwise the
            // tab page is removed.
            if (this.GetSession().lih().GetProductInfo().fmw() && this.GetSession().lih().GetProductInfo().fmu())
            {
                foreach (Assembly assembly in assemblies)
                {
                    listViewItem = new ListViewItem();
                    // Turned off so that the gray version cell and the bold name cell keep their
                    // own styles.
                    listViewItem.UseItemStyleForSubItems = false;
                    try
                    {
                        AssemblyName name = assembly.GetName();
                        listViewItem.Text = name.Name;
                        // Names that start with none of the four looked-up prefixes are shown in
                        // bold.
                        if (!listViewItem.Text.StartsWith(StringResolver.Lookup(966150626)) && !listViewItem.Text.StartsWith(StringResolver.Lookup(966132795)) && !listViewItem.Text.StartsWith(StringResolver.Lookup(966150641)) && !listViewItem.Text.StartsWith(StringResolver.Lookup(966150594)))
                        {
                            listViewItem.SubItems[0].Font = new Font(this.Font, FontStyle.Bold);
                        }
                        VersionInfo versionInfo = AssemblyTypeHelper.GetAssemblyVersion(assembly);
                        // The columns are filled in order: the assembly version in gray, then the
                        // file version, then the build from the formatted file version, then the
                        // location.
                        listViewItem.SubItems.Add(name.Version.ToString(), SystemColors.GrayText, Color.Empty, null);
                        listViewItem.SubItems.Add(versionInfo.ToString());
                        listViewItem.SubItems.Add(versionInfo.ToFormattedString(StringResolver.Lookup(966150623)));
                        // Dynamic assemblies, either an AssemblyBuilder or a runtime type whose
                        // name matches the looked-up string, get a translated gray placeholder
                        // instead of a location.
                        if (!(assembly is AssemblyBuilder) && assembly.GetType().Name != StringResolver.Lookup(966150615))
                        {
                            if (assembly.GlobalAssemblyCache)
                            {
                                listViewItem.SubItems.Add(StringResolver.Lookup(966150581));
                            }
                            else if (string.Compare(StringResolver.Lookup(966150543), 0, assembly.CodeBase, 0, 7, true, CultureInfo.InvariantCulture) == 0)
                            {
                                listViewItem.SubItems.Add(assembly.Location);
                            }
                            else
                            {
                                listViewItem.SubItems.Add(assembly.CodeBase);
                            }
                        }
                        else
                        {
                            listViewItem.SubItems.Add(Translator.Translate(StringResolver.Lookup(966150557), new object[0]), SystemColors.GrayText, Color.Empty, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        listViewItem.Text = StringResolver.Lookup(966150501) + ex.Message;
                        listViewItem.ForeColor = Color.Red;
                    }
                    this.assembliesList.Items.Add(listViewItem);
                }
                // A width of -1 sizes a column to its longest item and -2 sizes it to fit its
                // header. The build column keeps its fixed width of 37.
                this.nameColumn.Width = -1;
                this.versionColumn.Width = -1;
                this.fileVersionColumn.Width = -2;
                this.locationColumn.Width = -1;
            }
            else
            {
                this.tabControl.TabPages.Remove(this.assembliesPage);
            }
            // The system tab is kept only when both fmy() and fmu() are true.
            if (this.GetSession().lih().GetProductInfo().fmy() && this.GetSession().lih().GetProductInfo().fmu())
            {
                this.systemInfoText.Text = CompatibilityHelper.BuildEnvironmentReport();
            }
            else
            {
                this.tabControl.TabPages.Remove(this.systemPage);
            }
            this.sidebar.Controls.Add(this.linksPanel);
            // Sizes the panel to 160 by 250 scaled by ScalingLevel. For example, a scale of 1.5
            // gives 240 by 375, placed 135 pixels from the top.
            this.linksPanel.SetBounds(0, 135, (int)(160f * ScaleHelper.ScalingLevel.Width), (int)(250f * ScaleHelper.ScalingLevel.Height));
            this.linksPanel.xbo = false;
            this.copyLink.wyr = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Value0;
            this.copyLink.Font = null;
            this.copyLink.Text = Translator.Translate(StringResolver.Lookup(966151371), new object[0]);
            this.emailLink.wyr = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Value0;
            this.emailLink.Font = null;
            this.emailLink.Text = Translator.Translate(StringResolver.Lookup(966150515), new object[0]);
            this.supportLabel.Left += 10;
            this.detailsShown = true;
            this.tabControl.Visible = true;
            // The details button is null when fmu() was false, so this check is needed. When
            // ShowDetails runs from OnNotSupported, the button already exists and is hidden here.
            if (this.detailsButton != null)
            {
                this.detailsButton.Visible = false;
            }
        }
    }

    /// <summary>
    /// Recursive. Each entry becomes a node appended to items, and its children are added under
    /// that node. Only top-level calls pass expand true, so the visibility flag is true only for
    /// top-level entries whose severity is not Low. Nested entries always get false. High severity
    /// gets the error icon and Normal gets the warning icon. NotSet and Low get the info icon. Any
    /// other severity gets no icon.
    /// </summary>
    private void AddErrors(ActivationRequest licenseException, EntityList2 items, bool expand)
    {
        foreach (dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd current in licenseException)
        {
            TextBlock treeViewItem = new TextBlock();
            treeViewItem.SetText(current.GetDisplayMessage());
            treeViewItem.SetVisible(expand && current.GetSeverity() != ZaltaVex.Licensing.v5.ErrorSeverity.Low);
            items.AppendEntity(treeViewItem);
            switch (current.GetSeverity())
            {
                case ZaltaVex.Licensing.v5.ErrorSeverity.High:
                    treeViewItem.SetIcon(ErrorReportDialog.errorIcon);
                    break;
                case ZaltaVex.Licensing.v5.ErrorSeverity.Normal:
                    treeViewItem.SetIcon(ErrorReportDialog.warningIcon);
                    break;
                case ZaltaVex.Licensing.v5.ErrorSeverity.NotSet:
                case ZaltaVex.Licensing.v5.ErrorSeverity.Low:
                    treeViewItem.SetIcon(ErrorReportDialog.infoIcon);
                    break;
            }
            this.AddErrors(current.GetChildren(), treeViewItem.GetChildren(), false);
        }
    }

    protected internal override void OnNotSupported()
    {
        // One button serves as both AcceptButton and CancelButton, so Enter and Escape both close
        // with Success.
        Button button = CreateButton(StringResolver.Lookup(966146425));
        button.Click += OnCloseClick;
        button.Focus();
        base.Session.AcceptButton = button;
        base.Session.CancelButton = button;
        // Without fmu() there is no details button and the links panel is hidden, so copy and
        // email are not offered.
        if (this.GetSession().lih().GetProductInfo().fmu())
        {
            this.detailsButton = this.CreateButton(StringResolver.Lookup(966150488));
            this.detailsButton.Click += this.OnDetailsClick;
        }
        else
        {
            this.linksPanel.Visible = false;
        }
        // Runs after the details button is created, so ShowDetails can hide it.
        if (this.showDetailsNow)
        {
            this.ShowDetails();
        }
        if (this.reportText != null)
        {
            this.AddTextItem(this.reportText, this.mailTo);
        }
        this.copyLink.Image = ImageResources.LoadImage07();
        this.emailLink.Image = ImageResources.LoadImage07();
        this.supportLabel.Image = ImageResources.LoadImage10();
        // fmi() is the recipient passed to SendMail. When it is null the email link is hidden.
        if (this.GetSession().lih().GetProductInfo().fmi() == null)
        {
            this.emailLink.Visible = false;
        }
    }

    private void OnCloseClick(object sender, EventArgs e)
    {
        this.SetAction(ResultCode.Success);
    }

    private void OnDetailsClick(object sender, EventArgs e)
    {
        this.ShowDetails();
    }

    private void OnCopyClick(object sender, EventArgs e)
    {
        // The report is built outside the try block, so a failure in BuildErrorReport is not
        // caught here. Only a clipboard failure is shown through MessageDialog.
        string text = CompatibilityHelper.BuildErrorReport(this.headerLabel.Text, this.errors, this.GetSession().lih());
        try
        {
            ClipboardHelper.dzr(DataFormats.Text, text);
            this.ShowMessage(StringResolver.Lookup(966139695), StringResolver.Lookup(966139702), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        catch (Exception exception)
        {
            MessageDialog.ShowError(exception);
        }
    }

    private void OnEmailClick(object sender, EventArgs e)
    {
        // As with copying, only failures in the mail call are caught.
        string aux = CompatibilityHelper.BuildErrorReport(this.headerLabel.Text, this.errors, this.GetSession().lih());
        try
        {
            // A false return from SendMail shows a warning. An exception goes to MessageDialog
            // instead.
            if (!MapiMailer.SendMail(this.GetSession().lih().GetProductInfo().fmi(), null, Translator.Translate(StringResolver.Lookup(966150445), new object[0]), aux, null, null))
            {
                this.ShowMessage(StringResolver.Lookup(966139555), null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        catch (Exception exception)
        {
            MessageDialog.ShowError(exception);
        }
    }
}
