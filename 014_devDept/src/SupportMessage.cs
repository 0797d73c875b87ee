/*
 * Shows an error message inside a sidebar panel, with an optional details view. The constructor
 * stores the errors, title and message and puts the text into label1. OnFormReady adds the OK
 * button and, when hit allows it, a details button, and it expands right away if the constructor
 * was told to. ExpandPane fills the tabs only once, guarded by expanded. It builds a tree of
 * errors through the recursive LoadMessages, a list of loaded assemblies and an exception text,
 * and it moves panel1 into the sidebar. label3 copies the formatted details to the clipboard, and
 * label4 sends them through LicenseActivator.fzb.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

internal sealed class SupportMessage : ImageSidebarPanel
{
    private string title;
    private string message;
    private Button detailsButton;
    /// <summary>
    /// Only stored here. OnFormReady calls ExpandPane when this is true.
    /// </summary>
    private bool expand;
    private ErrorDetailsStore errors;
    /// <summary>
    /// These bitmaps are static, so every instance shares them after the static constructor loads
    /// them once. LoadMessages uses them as severity icons.
    /// </summary>
    private static readonly Bitmap error;
    private static readonly Bitmap warning;
    private static readonly Bitmap success;
    private TextLabel label1;
    private InfoPanelBase infoPanel;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage1a;
    private TabPage tabPage1c;
    private ListView listView1;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader5;
    private TextBox textBox2;
    private dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd panel1;
    private TextLabel label2;
    private TextLabel label4;
    private TextLabel label3;
    private ColumnHeader columnHeader4;
    private IContainer components;
    /// <summary>
    /// Set at the end of ExpandPane, so later clicks on details do not add the errors and
    /// assemblies a second time.
    /// </summary>
    private bool expanded = false;

    public SupportMessage(string title, string message, string text, ErrorDetailsStore errors)
        : this(title, message, text, errors, false)
    {
    }

    public SupportMessage(string title, string message, string text, ErrorDetailsStore errors, bool expand)
        : base((LicenseItem)null)
    {
        // Must run first, because the lines below use tabPage1, tabPage1a, tabPage1c and label1.
        InitializeComponent();

        tabPage1.DockPadding.All = 3;
        tabPage1.DockPadding.Top = 8;
        tabPage1a.DockPadding.All = 3;
        tabPage1c.DockPadding.Top = 10;

        // Replaces the designer text of label1. Both link handlers later pass label1.Text into fsu
        // as the message to copy or send.
        label1.Text = text;
        this.errors = errors;
        this.title = title;
        this.message = message;
        __nf90f13efed4031ae7614d531(true);

        // Acted on in OnFormReady, after detailsButton exists, so that ExpandPane can hide that
        // button.
        this.expand = expand;
    }

    static SupportMessage()
    {
        // The cast with as gives null rather than throwing if a resource is not a Bitmap.
        error = ImageResources2.esb() as Bitmap;
        warning = ImageResources2.esk() as Bitmap;
        success = ImageResources2.esf() as Bitmap;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// tabControl1 starts hidden, and panel1 starts at the same location inside Content until
    /// ExpandPane moves it into Sidebar.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new TextLabel();
        this.infoPanel = new InfoPanelBase();
        this.tabControl1 = new System.Windows.Forms.TabControl();
        this.tabPage1 = new System.Windows.Forms.TabPage();
        this.tabPage1a = new System.Windows.Forms.TabPage();
        this.listView1 = new System.Windows.Forms.ListView();
        this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
        this.tabPage1c = new System.Windows.Forms.TabPage();
        this.textBox2 = new System.Windows.Forms.TextBox();
        this.panel1 = new dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd();
        this.label4 = new TextLabel();
        this.label3 = new TextLabel();
        this.label2 = new TextLabel();
        this.Content.SuspendLayout();
        this.tabControl1.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.tabPage1a.SuspendLayout();
        this.tabPage1c.SuspendLayout();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // Sidebar
        // 
        this.Sidebar.Location = new System.Drawing.Point(0, 0);
        this.Sidebar.Size = new System.Drawing.Size(170, 421);
        // 
        // Content
        // 
        this.Content.Controls.Add(this.panel1);
        this.Content.Controls.Add(this.tabControl1);
        this.Content.Controls.Add(this.label1);
        this.Content.Location = new System.Drawing.Point(170, 0);
        this.Content.Size = new System.Drawing.Size(514, 421);
        // 
        // label1
        // 
        this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.label1.Location = new System.Drawing.Point(16, 16);
        this.label1.Name = StringTable.cyu(1542136654);
        this.label1.Size = new System.Drawing.Size(482, 71);
        this.label1.TabIndex = 11;
        this.label1.Text = StringTable.cyu(1542136690);
        this.label1.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Emphasized);
        // 
        // infoPanel
        // 
        this.infoPanel.BackColor = System.Drawing.SystemColors.Window;
        this.infoPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        this.infoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.infoPanel.Location = new System.Drawing.Point(0, 0);
        this.infoPanel.Margin = new System.Windows.Forms.Padding(0);
        this.infoPanel.Name = StringTable.cyu(1542136687);
        this.infoPanel.Size = new System.Drawing.Size(474, 290);
        this.infoPanel.TabIndex = 12;
        // 
        // tabControl1
        // 
        this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.tabControl1.Controls.Add(this.tabPage1);
        this.tabControl1.Controls.Add(this.tabPage1a);
        this.tabControl1.Controls.Add(this.tabPage1c);
        this.tabControl1.Location = new System.Drawing.Point(16, 87);
        this.tabControl1.Name = StringTable.cyu(1542136594);
        this.tabControl1.SelectedIndex = 0;
        this.tabControl1.Size = new System.Drawing.Size(482, 318);
        this.tabControl1.TabIndex = 14;
        this.tabControl1.Visible = false;
        // 
        // tabPage1
        // 
        this.tabPage1.BackColor = System.Drawing.SystemColors.Window;
        this.tabPage1.Controls.Add(this.infoPanel);
        this.tabPage1.Location = new System.Drawing.Point(4, 24);
        this.tabPage1.Margin = new System.Windows.Forms.Padding(0);
        this.tabPage1.Name = StringTable.cyu(1542136577);
        this.tabPage1.Size = new System.Drawing.Size(474, 290);
        this.tabPage1.TabIndex = 0;
        this.tabPage1.Text = StringTable.cyu(1542136628);
        // 
        // tabPage1a
        // 
        this.tabPage1a.BackColor = System.Drawing.SystemColors.Window;
        this.tabPage1a.Controls.Add(this.listView1);
        this.tabPage1a.Location = new System.Drawing.Point(4, 24);
        this.tabPage1a.Margin = new System.Windows.Forms.Padding(0);
        this.tabPage1a.Name = StringTable.cyu(1542136793);
        this.tabPage1a.Size = new System.Drawing.Size(474, 290);
        this.tabPage1a.TabIndex = 1;
        this.tabPage1a.Text = StringTable.cyu(1542136771);
        // 
        // listView1
        // 
        this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
        this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.listView1.FullRowSelect = true;
        this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this.listView1.Location = new System.Drawing.Point(0, 0);
        this.listView1.Margin = new System.Windows.Forms.Padding(0);
        this.listView1.Name = StringTable.cyu(1542136811);
        this.listView1.Size = new System.Drawing.Size(474, 290);
        this.listView1.TabIndex = 0;
        this.listView1.UseCompatibleStateImageBehavior = false;
        this.listView1.View = System.Windows.Forms.View.Details;
        // 
        // columnHeader1
        // 
        this.columnHeader1.Text = StringTable.cyu(1542136735);
        this.columnHeader1.Width = 200;
        // 
        // columnHeader2
        // 
        this.columnHeader2.Text = StringTable.cyu(1542136718);
        this.columnHeader2.Width = 90;
        // 
        // columnHeader3
        // 
        this.columnHeader3.Text = StringTable.cyu(1542136760);
        this.columnHeader3.Width = 110;
        // 
        // columnHeader4
        // 
        this.columnHeader4.Text = StringTable.cyu(1542136751);
        this.columnHeader4.Width = 37;
        // 
        // columnHeader5
        // 
        this.columnHeader5.Text = StringTable.cyu(1542135898);
        this.columnHeader5.Width = 300;
        // 
        // tabPage1c
        // 
        this.tabPage1c.BackColor = System.Drawing.SystemColors.Window;
        this.tabPage1c.Controls.Add(this.textBox2);
        this.tabPage1c.Location = new System.Drawing.Point(4, 24);
        this.tabPage1c.Name = StringTable.cyu(1542135893);
        this.tabPage1c.Size = new System.Drawing.Size(474, 290);
        this.tabPage1c.TabIndex = 2;
        this.tabPage1c.Text = StringTable.cyu(1542135935);
        // 
        // textBox2
        // 
        this.textBox2.BackColor = System.Drawing.SystemColors.Window;
        this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.textBox2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBox2.Location = new System.Drawing.Point(0, 0);
        this.textBox2.Multiline = true;
        this.textBox2.Name = StringTable.cyu(1542135911);
        this.textBox2.ReadOnly = true;
        this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.textBox2.Size = new System.Drawing.Size(474, 290);
        this.textBox2.TabIndex = 0;
        // 
        // panel1
        // 
        this.panel1.BackColor = System.Drawing.Color.Transparent;
        this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        this.panel1.Controls.Add(this.label4);
        this.panel1.Controls.Add(this.label3);
        this.panel1.Controls.Add(this.label2);
        this.panel1.Location = this.tabControl1.Location;
        this.panel1.Name = StringTable.cyu(1542135829);
        this.panel1.SetPaintParentBackground(true);
        this.panel1.Size = new System.Drawing.Size(379, 86);
        this.panel1.TabIndex = 17;
        // 
        // label4
        // 
        this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(15, 55);
        this.label4.Name = StringTable.cyu(1542135871);
        this.label4.Size = new System.Drawing.Size(184, 15);
        this.label4.TabIndex = 22;
        this.label4.Text = StringTable.cyu(1542135854);
        this.label4.rdo(new System.Drawing.Point(0, -2));
        this.label4.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Emphasized);
        this.label4.rdu(StringTable.cyu(1542147739));
        this.label4.Click += new System.EventHandler(this.label4_Click);
        // 
        // label3
        // 
        this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(15, 29);
        this.label3.Name = StringTable.cyu(1542136000);
        this.label3.Size = new System.Drawing.Size(159, 15);
        this.label3.TabIndex = 20;
        this.label3.Text = StringTable.cyu(1542136050);
        this.label3.rdo(new System.Drawing.Point(0, -2));
        this.label3.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Emphasized);
        this.label3.rdu(StringTable.cyu(1542147739));
        this.label3.Click += new System.EventHandler(this.label3_Click);
        // 
        // label2
        // 
        this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(0, 0);
        this.label2.Name = StringTable.cyu(1542135955);
        this.label2.Size = new System.Drawing.Size(82, 15);
        this.label2.TabIndex = 16;
        this.label2.Text = StringTable.cyu(1542135941);
        this.label2.rdo(new System.Drawing.Point(0, -2));
        this.label2.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Emphasized);
        // 
        // form
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.SetImageKey(StringTable.cyu(1542135977));
        this.Name = StringTable.cyu(1542136130);
        this.Content.ResumeLayout(false);
        this.tabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.tabPage1a.ResumeLayout(false);
        this.tabPage1c.ResumeLayout(false);
        this.tabPage1c.PerformLayout();
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.ResumeLayout(false);
    }

    private void ExpandPane()
    {
        if (!expanded)
        {
            // Top-level errors go straight into the info panel's collection, and LoadMessages then
            // recurses into their children.
            LoadMessages(errors, infoPanel.gpi(), true);

            ListViewItem item;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Sorting with AssemblyComparer makes the list order depend on that comparer, not on
            // the order of loading.
            Array.Sort(assemblies, new AssemblyComparer());
            // The assembly tab needs both hiv and hit. Otherwise it is removed rather than left
            // empty.
            if (dip().fjq().ecf().hiv() && dip().fjq().ecf().hit())
            {
                foreach (Assembly asm in assemblies)
                {
                    item = new ListViewItem();
                    // Must be false, or the bold name and the gray version set on single subitems
                    // would be ignored.
                    item.UseItemStyleForSubItems = false;
                    try
                    {
                        AssemblyName assemblyName = asm.GetName();

                        item.Text = assemblyName.Name;

                        // Names that start with none of these four prefixes are drawn in bold.
                        if (!item.Text.StartsWith(StringTable.cyu(1542136181)) && !item.Text.StartsWith(StringTable.cyu(1542136164)) && !item.Text.StartsWith(StringTable.cyu(1542136081)) && !item.Text.StartsWith(StringTable.cyu(1542136070)))
                        {
                            item.SubItems[0].Font = new Font(this.Font, FontStyle.Bold);
                        }
                        AssemblyInfo information = AssemblyInspector.fgt(asm);
                        item.SubItems.Add(assemblyName.Version.ToString(), SystemColors.GrayText, Color.Empty, null);
                        item.SubItems.Add(information.ToString());
                        item.SubItems.Add(information.gtt(StringTable.cyu(1542136115)));

                        // The following IF block avoids the ArgumentException: Parameter name: path - 
                        // Illegal characters in path exception and the NotSupportedException error for dynamically
                        // created assemblies (DynamicAssembly)
                        if (!(asm is System.Reflection.Emit.AssemblyBuilder) && asm.GetType().Name != StringTable.cyu(1542136107))
                        {
                            // GAC assemblies get a fixed label. Otherwise the first 7 characters
                            // of CodeBase are compared case-insensitively with a string-table
                            // entry: on a match the Location path is shown, else the raw CodeBase.
                            if (asm.GlobalAssemblyCache)
                            {
                                item.SubItems.Add(StringTable.cyu(1542136277));
                            }
                            else if (string.Compare(StringTable.cyu(1542136259), 0, asm.CodeBase, 0, 7, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                item.SubItems.Add(asm.Location);
                            }
                            else
                            {
                                item.SubItems.Add(asm.CodeBase);
                            }
                        }
                        else
                        {
                            item.SubItems.Add(MessageFormatter.gqd(StringTable.cyu(1542136317), new object[0]), SystemColors.GrayText, Color.Empty, null);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Subitems added before the failure stay in place. The item is still
                        // added, but with an error text in red.
                        item.Text = StringTable.cyu(1542136293) + ex.Message;
                        item.ForeColor = Color.Red;
                    }
                    listView1.Items.Add(item);
                }
                // In the ListView, -1 sizes a column to its longest item and -2 sizes it to its
                // header, while columnHeader4 keeps its width of 37.
                columnHeader1.Width = -1;
                columnHeader2.Width = -1;
                columnHeader3.Width = -2;
                columnHeader5.Width = -1;
            }
            else
            {
                tabControl1.TabPages.Remove(tabPage1a);
            }

            if (dip().fjq().ecf().hix() && dip().fjq().ecf().hit())
            {
                textBox2.Text = ExceptionDetailsFormatter.fss();
            }
            else
            {
                tabControl1.TabPages.Remove(tabPage1c);
            }

            // panel1 moves from Content into Sidebar. Its 160x250 size is scaled by Metrics.Scale,
            // so a scale of 1.5 gives 240x375.
            Sidebar.Controls.Add(panel1);
            panel1.SetBounds(0, 135, (int)(160f * Metrics.Scale.Width), (int)(250f * Metrics.Scale.Height));
            panel1.SetPaintParentBackground(false);

            label3.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Normal);
            // Setting Font to null makes the label use its parent's font again, after the style
            // change.
            label3.Font = null;
            label3.Text = MessageFormatter.gqd(StringTable.cyu(1542136338), new object[0]);

            label4.rdk(dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Normal);
            label4.Font = null;
            label4.Text = MessageFormatter.gqd(StringTable.cyu(1542136215), new object[0]);

            label2.Left += 10;

            expanded = true;

            tabControl1.Visible = true;

            // detailsButton is null when hit was false in OnFormReady, so the null check is
            // needed.
            if (detailsButton != null) detailsButton.Visible = false;
        }
    }

    /// <summary>
    /// Each error becomes a TreeNodeItem in items, and its children from sjz go into that item's
    /// own collection with isTopLevel false. fvm is therefore true only for top-level errors whose
    /// severity is not Low. High takes the error icon, Normal the warning icon, and NotSet or Low
    /// the success icon.
    /// </summary>
    private void LoadMessages(ErrorDetailsStore errors, ItemCollection items, bool isTopLevel)
    {
        TreeNodeItem item;
        foreach (dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd err in errors)
        {
            item = new TreeNodeItem();
            item.fvj(err.sjs());
            item.fvm(isTopLevel && err.sjv() != ErrorSeverity.Low);
            items.gqm(item);
            switch (err.sjv())
            {
                case ErrorSeverity.High:
                    item.fvq(error);
                    break;
                case ErrorSeverity.Normal:
                    item.fvq(warning);
                    break;
                case ErrorSeverity.NotSet:
                case ErrorSeverity.Low:
                    item.fvq(success);
                    break;
            }

            LoadMessages(err.sjz(), item.fvk(), false);
        }
    }

    protected internal override void OnFormReady()
    {
        // Creates the Ok button
        Button btnOk = diw(StringTable.cyu(1542148588));
        // Binds a custom method to the Click event
        btnOk.Click += new EventHandler(btnOk_Click);

        btnOk.Focus();

        // The same OK button serves as both the accept button and the cancel button, so either
        // path reaches btnOk_Click.
        HostContext.AcceptButton = btnOk;
        HostContext.CancelButton = btnOk;

        // Without hit there is no details button and panel1 is hidden. Both detail tabs also need
        // hit, so expanding then shows only the info tab.
        if (dip().fjq().ecf().hit())
        {
            detailsButton = diw(StringTable.cyu(1542136248));
            detailsButton.Click += new EventHandler(btnDetails_Click);
        }
        else
        {
            panel1.Visible = false;
        }

        // Runs after detailsButton is created, so that ExpandPane can hide it.
        if (expand) ExpandPane();

        if (title != null)
            dja(title, message);

        label3.Image = ImageResources2.esa();
        label4.Image = ImageResources2.esa();
        label2.Image = ImageResources2.esd();

        // If the user does not have access to the exception mail, do not show the send info button
        if (dip().fjq().ecf().hih() == null)
            label4.Visible = false;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        djb(ResultCode.Success);
    }

    private void btnDetails_Click(object sender, EventArgs e)
    {
        ExpandPane();
    }

    private void label4_Click(object sender, EventArgs e)
    {
        // Builds the same formatted details as label3_Click from label1's text, the errors and
        // dip().fjq().
        string str = ExceptionDetailsFormatter.fsu(this.label1.Text, errors, dip().fjq());
        try
        {
            // A false result from fzb shows a warning box. Exceptions go to ErrorReporter.hxs
            // instead of leaving the click handler.
            if (!LicenseActivator.fzb(dip().fjq().ecf().hih(), null, MessageFormatter.gqd(StringTable.cyu(1542136237), new object[0]), str, null, null))
            {
                djg(StringTable.cyu(1542156330), null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        catch (Exception ex)
        {
            ErrorReporter.hxs(ex);
        }
    }

    private void label3_Click(object sender, EventArgs e)
    {
        string text = ExceptionDetailsFormatter.fsu(this.label1.Text, errors, dip().fjq());
        try
        {
            // The confirmation box appears only if copying to the clipboard did not throw.
            ClipboardHelper.hqh(DataFormats.Text, text);
            djg(StringTable.cyu(1542157238), StringTable.cyu(1542156377), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        catch (Exception ex)
        {
            ErrorReporter.hxs(ex);
        }
    }
}
