/*
 * A licensing panel built on ImagePanel shows branding and per-item limits for a LicenseEntry and
 * decides when the user may continue. InitializeComponent lays out the sidebar and content
 * controls. OnLoadRequested then shows either a logo image or the product, company and version
 * labels. OnNotSupported adds the buttons and rebuilds the limits list, and may start a one-second
 * countdown. That countdown stores each new value in the session's custom data and keeps the
 * continue button disabled until it reaches zero. Button handlers end the panel through SetAction
 * or move to other pages through Navigate and SwitchTo.
 */
#pragma warning disable 618
#pragma warning disable 168
#pragma warning disable 1591
internal sealed class WizardForm : global::ImagePanel
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::IconBox logoBox;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::DropShadowLabel productLabel;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::ActionButton extensionButton;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::DropShadowLabel versionLabel;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::DropShadowLabel companyLabel;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd limitsPanel;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::DropShadowLabel noticeLabel;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::System.Windows.Forms.Timer countdownTimer;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private int secondsRemaining;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private global::System.Windows.Forms.Button continueButton;
    /// <summary>
    /// The entry becomes the base model; later methods get it back by casting GetModel() to
    /// LicenseEntry.
    /// </summary>
    public WizardForm(global::LicenseEntry entry) : base((global::LicenseComponent2)entry)
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Does not run InitializeComponent, so every control field stays null on an instance built
    /// this way.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public WizardForm() : base((global::LicenseComponent2)null)
    {
    }

    protected override void Dispose(bool disposing)
    {
        // The timer exists only if OnNotSupported reached the trial branch.
        if (this.countdownTimer != null)
        {
            this.countdownTimer.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The sidebar (170 px at x=0) and content panel (514 px at x=170) are both 421 px tall, giving
    /// a 684 by 421 layout. The two SetChildIndex calls to 0 leave limitsPanel at index 0 and
    /// extensionButton at index 1.
    /// </summary>
    private void InitializeComponent()
    {
        this.logoBox = new global::IconBox();
        this.productLabel = new global::DropShadowLabel();
        this.extensionButton = new global::ActionButton();
        this.companyLabel = new global::DropShadowLabel();
        this.versionLabel = new global::DropShadowLabel();
        this.limitsPanel = new global::dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd();
        this.noticeLabel = new global::DropShadowLabel();
        this.sidebar.SuspendLayout();
        this.contentPanel.SuspendLayout();
        ((global::System.ComponentModel.ISupportInitialize)this.logoBox).BeginInit();
        this.SuspendLayout();
        this.sidebar.Controls.Add((global::System.Windows.Forms.Control)this.limitsPanel);
        this.sidebar.Controls.Add((global::System.Windows.Forms.Control)this.extensionButton);
        this.sidebar.Location = new global::System.Drawing.Point(0, 0);
        this.sidebar.Size = new global::System.Drawing.Size(170, 421);
        this.sidebar.Controls.SetChildIndex((global::System.Windows.Forms.Control)this.extensionButton, 0);
        this.sidebar.Controls.SetChildIndex((global::System.Windows.Forms.Control)this.limitsPanel, 0);
        this.contentPanel.Controls.Add((global::System.Windows.Forms.Control)this.noticeLabel);
        this.contentPanel.Controls.Add((global::System.Windows.Forms.Control)this.versionLabel);
        this.contentPanel.Controls.Add((global::System.Windows.Forms.Control)this.companyLabel);
        this.contentPanel.Controls.Add((global::System.Windows.Forms.Control)this.productLabel);
        this.contentPanel.Controls.Add((global::System.Windows.Forms.Control)this.logoBox);
        this.contentPanel.Location = new global::System.Drawing.Point(170, 0);
        this.contentPanel.Size = new global::System.Drawing.Size(514, 421);
        this.logoBox.BackColor = global::System.Drawing.Color.Transparent;
        this.logoBox.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.None;
        this.logoBox.Dock = global::System.Windows.Forms.DockStyle.Fill;
        this.logoBox.Location = new global::System.Drawing.Point(0, 0);
        this.logoBox.Name = global::StringResolver.Lookup(966179101);
        this.logoBox.ShowShadow = false;
        this.logoBox.Size = new global::System.Drawing.Size(514, 421);
        this.logoBox.SizeMode = global::System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.logoBox.TabIndex = 0;
        this.logoBox.TabStop = false;
        this.productLabel.AutoEllipsis = true;
        this.productLabel.Location = new global::System.Drawing.Point(40, 48);
        this.productLabel.Name = global::StringResolver.Lookup(966179055);
        this.productLabel.Size = new global::System.Drawing.Size(452, 87);
        this.productLabel.TabIndex = 1;
        this.productLabel.Text = global::StringResolver.Lookup(966179059);
        this.productLabel.TextAlign = global::System.Drawing.ContentAlignment.BottomLeft;
        this.productLabel.wyr = (global::dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)3;
        this.extensionButton.Anchor = global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left;
        this.extensionButton.Location = new global::System.Drawing.Point(20, 364);
        this.extensionButton.Name = global::StringResolver.Lookup(966140278);
        this.extensionButton.IsPrimary = false;
        this.extensionButton.Size = new global::System.Drawing.Size(130, 23);
        this.extensionButton.TabIndex = 3;
        this.extensionButton.Text = global::StringResolver.Lookup(966140228);
        this.extensionButton.UseVisualStyleBackColor = false;
        this.extensionButton.Click += new global::System.EventHandler(this.extensionButton_Click);
        this.companyLabel.Location = new global::System.Drawing.Point(107, 135);
        this.companyLabel.Name = global::StringResolver.Lookup(966179015);
        this.companyLabel.Size = new global::System.Drawing.Size(184, 39);
        this.companyLabel.TabIndex = 3;
        this.companyLabel.Text = global::StringResolver.Lookup(966178987);
        this.companyLabel.TextAlign = global::System.Drawing.ContentAlignment.BottomLeft;
        this.companyLabel.wyr = (global::dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)2;
        this.versionLabel.Location = new global::System.Drawing.Point(107, 174);
        this.versionLabel.Name = global::StringResolver.Lookup(966179001);
        this.versionLabel.Size = new global::System.Drawing.Size(184, 23);
        this.versionLabel.TabIndex = 4;
        this.limitsPanel.Anchor = global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left;
        this.limitsPanel.BackColor = global::System.Drawing.Color.Transparent;
        this.limitsPanel.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.None;
        this.limitsPanel.Location = new global::System.Drawing.Point(20, 141);
        this.limitsPanel.Name = global::StringResolver.Lookup(966140259);
        this.limitsPanel.Size = new global::System.Drawing.Size(130, 217);
        this.limitsPanel.TabIndex = 4;
        this.noticeLabel.Location = new global::System.Drawing.Point(19, 321);
        this.noticeLabel.Name = global::StringResolver.Lookup(966178957);
        this.noticeLabel.Size = new global::System.Drawing.Size(482, 84);
        this.noticeLabel.TabIndex = 4;
        this.noticeLabel.Text = global::StringResolver.Lookup(966178961);
        this.noticeLabel.TextAlign = global::System.Drawing.ContentAlignment.BottomLeft;
        this.AutoScaleDimensions = new global::System.Drawing.SizeF(96f, 96f);
        this.Name = global::StringResolver.Lookup(966178940);
        this.sidebar.ResumeLayout(false);
        this.contentPanel.ResumeLayout(false);
        ((global::System.ComponentModel.ISupportInitialize)this.logoBox).EndInit();
        this.ResumeLayout(false);
    }

    protected internal override void OnLoadRequested(global::LicenseSession validator)
    {
        base.OnLoadRequested(validator);
        // The result is dereferenced without a null check, so the model must be a LicenseEntry.
        global::LicenseEntry entry = this.GetModel() as global::LicenseEntry;
        if (entry.GetWebsite() != null)
        {
            this.LargeIcon = global::SecurityConfig.LoadImage(entry.GetWebsite(), validator);
        }
        if (entry.GetEdition() != null)
        {
            this.logoBox.Image = this.GetSession().ljt(global::SecurityConfig.LoadImage(entry.GetEdition(), validator), this.logoBox.Image);
        }
        // Either a logo image is shown and all four text labels are hidden, or the logo is hidden
        // and the labels are filled from the validator's product info.
        if (this.logoBox.Image == null)
        {
            this.logoBox.Visible = false;
            this.productLabel.Text = validator.GetProductInfo().fmq();
            if (validator.GetProductInfo().fmc() != null)
            {
                this.companyLabel.Text = validator.GetProductInfo().fmc();
            }
            else
            {
                this.companyLabel.Visible = false;
            }
            // The version text is built from a looked-up format string, a translated word and the
            // product info's fms value.
            this.versionLabel.Text = string.Format(global::StringResolver.Lookup(966172254), (object)global::Translator.Translate(global::StringResolver.Lookup(966178893), new object[0]), (object)validator.GetProductInfo().fms());
        }
        else
        {
            this.productLabel.Visible = false;
            this.companyLabel.Visible = false;
            this.versionLabel.Visible = false;
            this.noticeLabel.Visible = false;
        }
    }

    protected override void OnParentChanged(global::System.EventArgs e)
    {
        base.OnParentChanged(e);
        // Stopping on detach keeps ticks from decrementing and writing the stored seconds while
        // the panel is not shown.
        if (this.Parent == null && this.countdownTimer != null)
        {
            this.countdownTimer.Stop();
        }
    }

    protected internal override void OnNotSupported()
    {
        global::System.Windows.Forms.ProgressBar progressBar;
        global::DropShadowLabel limitLabel;
        global::LicenseEntry entry;
        // Cancel and continue are created for every entry; activate, details and info are added
        // only when their conditions below hold.
        global::System.Windows.Forms.Button button = this.CreateButton(global::StringResolver.Lookup(966140851), 30);
        button.Click += new global::System.EventHandler(this.cancelButton_Click);
        // Registering these as the session's cancel and accept buttons lets the host's
        // default-button handling reach them.
        this.Session.CancelButton = (global::System.Windows.Forms.IButtonControl)button;
        this.continueButton = this.CreateButton(global::StringResolver.Lookup(966178910));
        this.continueButton.Click += new global::System.EventHandler(this.continueButton_Click);
        this.Session.AcceptButton = (global::System.Windows.Forms.IButtonControl)this.continueButton;
        entry = this.GetModel() as global::LicenseEntry;
        // The activate button appears only for a shared entry whose host chain has an
        // ProductLicense.
        if (entry.GetShared() && entry.__n0d70da8223797edb6b81640b().whi().wmc(typeof(global::ProductLicense), true) != null)
        {
            button = this.CreateButton(global::StringResolver.Lookup(966162436));
            button.Click += new global::System.EventHandler(this.activateButton_Click);
        }
        int top;
        global::LicenseComponent2[] items;
        object storedSeconds;
        // There are three outcomes. An invalid entry keeps continue disabled with no countdown. A
        // valid entry with a positive trial value starts the countdown. Any other valid entry
        // leaves continue enabled.
        if (!entry.IsValidFor(this.Session.lih()))
        {
            this.continueButton.Enabled = false;
        }
        else if (entry.GetTrialDays() > 0)
        {
            storedSeconds = this.Session.lih().GetCustomData()[(object)global::StringResolver.Lookup(966178860)];
            if (storedSeconds == null)
            {
                // The unboxing cast below requires a boxed int, which is also what the tick
                // handler stores. Although the value comes from GetTrialDays, it is counted down
                // once per 1000 ms tick, so 5 gives a five-second wait.
                storedSeconds = entry.GetTrialDays();
            }
            // Reusing an existing timer avoids attaching a second Tick handler when this method
            // runs again.
            if (this.countdownTimer == null)
            {
                this.countdownTimer = new global::System.Windows.Forms.Timer();
                this.countdownTimer.Tick += new global::System.EventHandler(this.countdownTimer_Tick);
            }
            this.countdownTimer.Interval = 1000;
            this.secondsRemaining = (int)storedSeconds;
            this.countdownTimer.Start();
            this.continueButton.Enabled = false;
            // The header stays hidden while counting; the tick handler shows it again when the
            // count ends.
            this.SetHeaderShown(false);
        }
        if (entry.GetProductName() != null)
        {
            button = this.CreateButton(global::StringResolver.Lookup(966148412));
            button.Click += new global::System.EventHandler(this.detailsButton_Click);
        }
        if (entry.GetLicenseKey() != null || entry.GetCompanyName() != null)
        {
            button = this.CreateButton(global::StringResolver.Lookup(966178877));
            button.Click += new global::System.EventHandler(this.infoButton_Click);
        }
        bool anyEnabled = false;
        top = 0;
        // Clearing first keeps a repeated call from stacking old rows under new ones.
        this.limitsPanel.Controls.Clear();
        items = this.GetModel().vrl().wmk();
        if (items != null)
        {
            global::FlagHolder holder;
            foreach (global::LicenseComponent2 item in items)
            {
                holder = (global::FlagHolder)(object)item;
                int high;
                int low, remaining;
                holder.__neab79f48c3241b41b902cdea(this.Session.lih(), out low, out high, out remaining);
                string message = holder.GetMessage(this.Session.lih());
                if (message != null)
                {
                    limitLabel = new global::DropShadowLabel();
                    limitLabel.Width = this.limitsPanel.Width;
                    limitLabel.Top = top;
                    // Row size depends on the total item count, not on how many rows are actually
                    // shown. Below four items a label is 43 units times the scaling height; at a
                    // 1.5 scale, 64.5 converts to 64 because Convert.ToInt32 rounds halves to
                    // even.
                    if (items.Length < 4)
                    {
                        limitLabel.Height = global::System.Convert.ToInt32((float)43 * global::ScaleHelper.ScalingLevel.Height);
                        limitLabel.wyr = (global::dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)2;
                    }
                    else
                    {
                        limitLabel.Height = global::System.Convert.ToInt32((float)30 * global::ScaleHelper.ScalingLevel.Height);
                    }
                    limitLabel.TextAlign = global::System.Drawing.ContentAlignment.BottomLeft;
                    limitLabel.Text = message;
                    limitLabel.BackColor = global::System.Drawing.Color.Transparent;
                    this.limitsPanel.Controls.Add((global::System.Windows.Forms.Control)limitLabel);
                    // Each row starts 4 px below the bottom of the previous control.
                    top = limitLabel.Bottom + 4;
                    limitLabel.BringToFront();
                }
                // A bar is drawn only for items reporting a non-negative remaining count and a
                // positive upper bound.
                if (remaining >= 0 && high > 0)
                {
                    progressBar = new global::System.Windows.Forms.ProgressBar();
                    progressBar.Width = this.limitsPanel.Width;
                    progressBar.Top = top;
                    if (items.Length < 4)
                    {
                        progressBar.Height = 24;
                    }
                    else
                    {
                        progressBar.Height = 16;
                    }
                    progressBar.Minimum = 0;
                    // With low 0, high 10 and remaining 3, the bar spans 0 to 10 and is set to 7,
                    // meaning the amount used.
                    progressBar.Maximum = high - low;
                    progressBar.Value = global::System.Math.Max(high - remaining, low);
                    progressBar.Step = 1;
                    progressBar.Style = global::System.Windows.Forms.ProgressBarStyle.Continuous;
                    this.limitsPanel.Controls.Add((global::System.Windows.Forms.Control)progressBar);
                    top = progressBar.Bottom + 4;
                    progressBar.BringToFront();
                }
                // The extension button appears if at least one item is enabled and the entry is
                // not offline.
                anyEnabled |= holder.IsEnabled;
            }
        }
        this.extensionButton.Visible = anyEnabled && !entry.GetOffline();
        this.continueButton.Focus();
    }

    protected void ShowExtension()
    {
        global::LicenseComponent2[] items = this.GetModel().vrl().wmk(true);
        // Navigation happens only when the wmk(true) list has at least one item.
        if (items == null || items.Length == 0)
        {
            return;
        }
        this.Navigate(global::StringResolver.Lookup(966141204), new global::ResultCallback(this.OnExtensionResult));
    }
    private void OnExtensionResult(global::ResultCode result)
    {
        // Only a successful extension re-checks validity and may enable continue; any other result
        // leaves the button as it was.
        if (result == global::ResultCode.Success)
        {
            this.continueButton.Enabled = ((global::LicenseEntry)(object)this.GetModel()).IsValidFor(this.Session.lih());
            return;
        }
    }

    protected void ShowLicenseInfo()
    {
        global::LicenseEntry entry = this.GetModel() as global::LicenseEntry;
        // With neither value set there is nothing to show. With only a company name, the message
        // form shows the resource URI as its text; with a key, it shows the key and links the URI.
        if (entry.GetLicenseKey() == null && entry.GetCompanyName() == null)
        {
            return;
        }
        if (entry.GetLicenseKey() == null)
        {
            this.SwitchTo((global::ThemedUserControl)new global::MessageForm(global::SecurityConfig.BuildResourceUri(entry.GetCompanyName(), this.Session.lih()).ToString(), null), (global::ResultCallback)null);
            return;
        }
        this.SwitchTo((global::ThemedUserControl)new global::MessageForm(entry.GetLicenseKey(), global::SecurityConfig.BuildResourceUri(entry.GetCompanyName(), this.Session.lih())), (global::ResultCallback)null);
    }

    protected void ContinueTrial()
    {
        // A click while the entry is invalid does nothing, so the panel stays open.
        if (((global::LicenseEntry)(object)this.GetModel()).IsValidFor(this.Session.lih()))
        {
            this.SetAction(global::ResultCode.Success);
        }
    }

    protected void StartActivation()
    {
        // This is the same host lookup that decides whether OnNotSupported adds the activate
        // button.
        global::ProductLicense host = this.GetModel().__n0d70da8223797edb6b81640b().whi().wmc(typeof(global::ProductLicense), true) as global::ProductLicense;
        if (host != null)
        {
            // Set before Navigate so the activation page replaces this one rather than stacking on
            // it.
            this.ReplaceCurrent = true;
            this.Navigate((global::ILicenseHost)host, (string)null, new global::ResultCallback((global::ResultCode result) =>
            {
                // Success and Retry are passed through as this panel's action; any other result
                // leaves the panel open.
                if (result != global::ResultCode.Success)
                {
                    if (result == global::ResultCode.Retry)
                    {
                        this.SetAction(global::ResultCode.Retry);
                        return;
                    }
                }
                else
                {
                    this.SetAction(global::ResultCode.Success);
                }
            }), true);
        }
    }

    private void detailsButton_Click(object sender, global::System.EventArgs e)
    {
        this.ShowDetails();
    }

    private void infoButton_Click(object sender, global::System.EventArgs e)
    {
        this.ShowLicenseInfo();
    }

    private void continueButton_Click(object sender, global::System.EventArgs e)
    {
        this.ContinueTrial();
    }

    private void countdownTimer_Tick(object sender, global::System.EventArgs e)
    {
        // The count is decremented before it is stored and shown. Starting from 3, the button
        // shows 2, then 1, and the third tick stops the timer.
        this.secondsRemaining--;
        this.Session.lih().GetCustomData()[(object)global::StringResolver.Lookup(966178860)] = (object)this.secondsRemaining;
        if (this.secondsRemaining > 0)
        {
            this.continueButton.Text = string.Format(global::StringResolver.Lookup(966140744), (object)global::Translator.Translate(global::StringResolver.Lookup(966163455), new object[0]), (object)this.secondsRemaining);
        }
        else
        {
            this.countdownTimer.Stop();
            // Even after the wait, continue is enabled only if the entry is still valid for the
            // session.
            this.continueButton.Enabled = ((global::LicenseEntry)(object)this.GetModel()).IsValidFor(this.Session.lih());
            this.continueButton.Text = global::Translator.Translate(global::StringResolver.Lookup(966163455), new object[0]);
            this.SetHeaderShown(true);
        }
    }

    private void cancelButton_Click(object sender, global::System.EventArgs e)
    {
        this.SetAction(global::ResultCode.Failure);
    }

    private void extensionButton_Click(object sender, global::System.EventArgs e)
    {
        this.ShowExtension();
    }

    private void activateButton_Click(object sender, global::System.EventArgs e)
    {
        this.StartActivation();
    }

    protected internal override void RefreshTheme()
    {
        base.RefreshTheme();
        // The base pass reapplies the theme colour, and this sets it to half alpha (128) each
        // time, so repeated refreshes do not compound.
        this.noticeLabel.ForeColor = global::System.Drawing.Color.FromArgb(128, this.noticeLabel.ForeColor);
    }

    protected internal override void HandleKeyDown(object sender, global::System.Windows.Forms.KeyEventArgs e)
    {
        if (e.KeyCode == global::System.Windows.Forms.Keys.F6)
        {
            e.Handled = true;
            // F6 goes through the same ShowExtension check as a click on the extension button.
            this.extensionButton_Click((object)this.extensionButton, global::System.EventArgs.Empty);
        }
        base.HandleKeyDown(sender, e);
    }
}
#pragma warning restore 1591
#pragma warning restore 168
#pragma warning restore 618
