/// <summary>
/// Runs one page of a license activation wizard. The page builds a side panel and a content panel
/// of controls. BindPageData fills those controls from the ActivationLicense. LoadItemsAndProgress
/// adds Cancel and Continue, may start a one-second countdown that holds Continue and navigation
/// disabled, and draws a label and progress bar for each license component. Submit, alternate,
/// verify and recovery-help actions each start a named request through RunRequest, and their
/// callbacks finish the page with Success or Failure. countdownTimer and countdownSeconds are
/// shared between LoadItemsAndProgress and OnCountdownTick.
/// </summary>
internal sealed class AuthenticationPage : PageBase
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private TransparentPanel licensePanel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button verifyButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ShadowLabel titleLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ActionButton alternateButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ActionButton submitButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button continueButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ShadowLabel descriptionLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ShadowLabel helpLinkLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ShadowLabel recoveryLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SkinnedPanel machinePanel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Label machineNameLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.TextBox machineNameTextBox;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ShadowLabel noteLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Timer countdownTimer;

    /// <summary>
    /// Seconds left before Continue can be re-enabled; set from the license usage count and lowered
    /// by one on each timer tick.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int countdownSeconds;

    public AuthenticationPage(ActivationLicense license)
        : base((LicenseComponent)license)
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // The timer is only created lazily in LoadItemsAndProgress, so it may still be null when
        // the page is disposed.
        if (countdownTimer != null)
        {
            countdownTimer.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Every control name and most texts come from StringTable; layout is suspended on all panels
    /// while properties are set and resumed at the end.
    /// </summary>
    private void InitializeComponent()
    {
        licensePanel = new TransparentPanel();
        verifyButton = new System.Windows.Forms.Button();
        titleLabel = new ShadowLabel();
        submitButton = new ActionButton();
        alternateButton = new ActionButton();
        descriptionLabel = new ShadowLabel();
        noteLabel = new ShadowLabel();
        helpLinkLabel = new ShadowLabel();
        recoveryLabel = new ShadowLabel();
        machinePanel = new SkinnedPanel();
        machineNameLabel = new System.Windows.Forms.Label();
        machineNameTextBox = new System.Windows.Forms.TextBox();
        SidePanel.SuspendLayout();
        ContentPanel.SuspendLayout();
        machinePanel.SuspendLayout();
        base.SuspendLayout();
        SidePanel.Controls.Add(licensePanel);
        SidePanel.Controls.Add(verifyButton);
        SidePanel.Location = new System.Drawing.Point(0, 0);
        SidePanel.Size = new System.Drawing.Size(170, 421);
        SidePanel.Controls.SetChildIndex(verifyButton, 0);
        SidePanel.Controls.SetChildIndex(licensePanel, 0);
        ContentPanel.Controls.Add(machinePanel);
        ContentPanel.Controls.Add(recoveryLabel);
        ContentPanel.Controls.Add(helpLinkLabel);
        ContentPanel.Controls.Add(noteLabel);
        ContentPanel.Controls.Add(descriptionLabel);
        ContentPanel.Controls.Add(alternateButton);
        ContentPanel.Controls.Add(submitButton);
        ContentPanel.Controls.Add(titleLabel);
        ContentPanel.Location = new System.Drawing.Point(170, 0);
        ContentPanel.Size = new System.Drawing.Size(514, 421);
        licensePanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        licensePanel.BackColor = System.Drawing.Color.Transparent;
        licensePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        licensePanel.Location = new System.Drawing.Point(20, 141);
        licensePanel.Name = StringTable.GetString(-908949577);
        licensePanel.Size = new System.Drawing.Size(130, 217);
        licensePanel.TabIndex = 4;
        verifyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        verifyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        verifyButton.Location = new System.Drawing.Point(20, 364);
        verifyButton.Name = StringTable.GetString(-908949598);
        verifyButton.Size = new System.Drawing.Size(130, 23);
        verifyButton.TabIndex = 0;
        verifyButton.Text = StringTable.GetString(-908949616);
        verifyButton.UseVisualStyleBackColor = false;
        verifyButton.Click += OnVerifyClick;
        titleLabel.AutoEllipsis = true;
        titleLabel.Location = new System.Drawing.Point(14, 16);
        titleLabel.Name = StringTable.GetString(-908942267);
        titleLabel.Size = new System.Drawing.Size(482, 34);
        titleLabel.TabIndex = 0;
        titleLabel.Text = StringTable.GetString(-908935853);
        titleLabel.Aliases = new string[2]
        {
            StringTable.GetString(-908942190),
            StringTable.GetString(-908942081)
        };
        titleLabel.Alignment = LabelAlignment.Center;
        submitButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        submitButton.Cursor = System.Windows.Forms.Cursors.Hand;
        submitButton.Location = new System.Drawing.Point(16, 204);
        submitButton.Name = StringTable.GetString(-908949515);
        submitButton.DrawBorder = false;
        submitButton.Size = new System.Drawing.Size(482, 36);
        submitButton.TabIndex = 0;
        submitButton.Text = StringTable.GetString(-908949533);
        submitButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        submitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        submitButton.UseVisualStyleBackColor = false;
        submitButton.Click += delegate
        {
            SubmitMachineName();
        };
        alternateButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        alternateButton.Cursor = System.Windows.Forms.Cursors.Hand;
        alternateButton.Location = new System.Drawing.Point(16, 256);
        alternateButton.Name = StringTable.GetString(-908949564);
        alternateButton.DrawBorder = false;
        alternateButton.Size = new System.Drawing.Size(482, 36);
        alternateButton.TabIndex = 1;
        alternateButton.Text = StringTable.GetString(-908949972);
        alternateButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        alternateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        alternateButton.UseVisualStyleBackColor = false;
        alternateButton.Click += OnAlternateClick;
        descriptionLabel.Location = new System.Drawing.Point(16, 50);
        descriptionLabel.Name = StringTable.GetString(-908949993);
        descriptionLabel.Size = new System.Drawing.Size(482, 54);
        descriptionLabel.TabIndex = 0;
        descriptionLabel.Alignment = LabelAlignment.Top;
        noteLabel.Location = new System.Drawing.Point(13, 367);
        noteLabel.Name = StringTable.GetString(-908935624);
        noteLabel.Size = new System.Drawing.Size(482, 17);
        noteLabel.TabIndex = 15;
        noteLabel.Text = StringTable.GetString(-908950011);
        noteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        helpLinkLabel.Location = new System.Drawing.Point(21, 309);
        helpLinkLabel.Name = StringTable.GetString(-908949932);
        helpLinkLabel.Size = new System.Drawing.Size(261, 16);
        helpLinkLabel.TabIndex = 17;
        helpLinkLabel.Text = StringTable.GetString(-908949947);
        helpLinkLabel.Url = StringTable.GetString(-908949856);
        helpLinkLabel.Click += OnHelpLinkClick;
        recoveryLabel.Location = new System.Drawing.Point(13, 392);
        recoveryLabel.Name = StringTable.GetString(-908949864);
        recoveryLabel.Size = new System.Drawing.Size(482, 17);
        recoveryLabel.TabIndex = 18;
        recoveryLabel.Text = StringTable.GetString(-908949761);
        recoveryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        recoveryLabel.Url = StringTable.GetString(-908949856);
        recoveryLabel.Click += OnRecoveryHelpClick;
        machinePanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        machinePanel.BackColor = System.Drawing.Color.Transparent;
        machinePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        machinePanel.Controls.Add(machineNameLabel);
        machinePanel.Controls.Add(machineNameTextBox);
        machinePanel.Location = new System.Drawing.Point(13, 106);
        machinePanel.Name = StringTable.GetString(-908949794);
        machinePanel.PaintParentBackground = true;
        machinePanel.Size = new System.Drawing.Size(488, 87);
        machinePanel.TabIndex = 19;
        machineNameLabel.AutoSize = true;
        machineNameLabel.Location = new System.Drawing.Point(15, 15);
        machineNameLabel.Name = StringTable.GetString(-908949817);
        machineNameLabel.Size = new System.Drawing.Size(164, 15);
        machineNameLabel.TabIndex = 2;
        machineNameLabel.Text = StringTable.GetString(-908950228);
        machineNameTextBox.Location = new System.Drawing.Point(15, 37);
        machineNameTextBox.Name = StringTable.GetString(-908950259);
        machineNameTextBox.Size = new System.Drawing.Size(458, 23);
        machineNameTextBox.TabIndex = 1;
        base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
        base.Name = StringTable.GetString(-908950151);
        SidePanel.ResumeLayout(false);
        ContentPanel.ResumeLayout(false);
        machinePanel.ResumeLayout(false);
        machinePanel.PerformLayout();
        base.ResumeLayout(false);
    }

    protected internal override void BindPageData(LicenseValidator validator)
    {
        base.BindPageData(validator);
        ActivationLicense license = GetLicense() as ActivationLicense;
        // PageImage is only replaced when the license reports a product version; otherwise the
        // base page image stays.
        if (license.GetProductVersion() != null)
        {
            PageImage = SupportUtilities.LoadImage(license.GetProductVersion(), validator);
        }
        // Both texts format a StringTable template with the product name taken from the wizard
        // validator's properties.
        descriptionLabel.Text = ResourceFormatter.Format(StringTable.GetString(-908935750), GetWizard().GetValidator().GetProperties().GetProductName());
        titleLabel.Text = ResourceFormatter.Format(StringTable.GetString(-908935853), GetWizard().GetValidator().GetProperties().GetProductName());
        machineNameTextBox.Font = GetWizard().GetTextBoxFont();
        // The box is prefilled with the machine name of the first valid entry, or with
        // Environment.MachineName when there are no entries or the first has none; an
        // InvalidOperationException leaves the box unchanged.
        try
        {
            NamedItemCollection entries = license.GetValidEntries();
            if (entries.Count > 0 && entries[0].GetMachineName() != null)
            {
                machineNameTextBox.Text = entries[0].GetMachineName();
            }
            else
            {
                machineNameTextBox.Text = System.Environment.MachineName;
            }
        }
        catch (System.InvalidOperationException)
        {
        }
        submitButton.Image = ImageResources.GetImage09();
        alternateButton.Image = ImageResources.GetImage09();
        noteLabel.Image = ImageResources.GetImage12();
        recoveryLabel.Image = ImageResources.GetImage12();
        helpLinkLabel.Visible = license.GetSupportOptions().HasHelpLink();
        // With an empty revision collection, submit is hidden and alternate moves up into its
        // slot: 256 - 52 = 204, which is submit's Top.
        if (license.GetRevision().Count == 0)
        {
            submitButton.Enabled = false;
            submitButton.Visible = false;
            alternateButton.Top -= 52;
        }
        // The alternate option is removed when the license is disabled or allows downgrade.
        if (!license.GetIsEnabled() || license.GetAllowsDowngrade())
        {
            alternateButton.Enabled = false;
            alternateButton.Visible = false;
        }
    }

    protected internal override void LoadItemsAndProgress()
    {
        System.Windows.Forms.Button button = AddButton(StringTable.GetString(-908950169));
        button.Click += OnCancelClick;
        // The Cancel button is also registered as the wizard's CancelButton.
        base.Wizard.CancelButton = button;
        continueButton = AddButton(StringTable.GetString(-908950192));
        continueButton.Click += OnContinueClick;
        ActivationLicense license = GetLicense() as ActivationLicense;
        // Continue stays hidden without the required attribute. Otherwise a positive usage count
        // starts the countdown: with 5, the ticks show 4, 3, 2 and 1, and the fifth tick reaches 0
        // and unlocks the button.
        if (!license.HasRequiredAttribute(base.Wizard.GetValidator()))
        {
            continueButton.Visible = false;
            continueButton.Enabled = false;
        }
        else if (license.GetUsageCount() > 0)
        {
            // The timer is reused on later calls, so the Tick handler is attached only once.
            if (countdownTimer == null)
            {
                countdownTimer = new System.Windows.Forms.Timer();
                countdownTimer.Tick += OnCountdownTick;
            }
            countdownTimer.Interval = 1000;
            countdownSeconds = license.GetUsageCount();
            countdownTimer.Start();
            continueButton.Enabled = false;
            SetNavigationEnabled(enabled: false);
        }
        // flag records whether any component is a trial; num is the running vertical offset inside
        // licensePanel.
        bool flag = false;
        int num = 0;
        // Clearing first lets a repeated call rebuild the rows instead of stacking new ones on old
        // ones.
        licensePanel.Controls.Clear();
        LicenseComponent[] components = ((ActivationLicense)GetLicense()).GetCollection(StringTable.GetString(-908938498)).GetComponents();
        if (components != null)
        {
            foreach (LicenseComponent component in components)
            {
                ILicenseInfo info = (ILicenseInfo)(object)component;
                int offset;
                int limit;
                int remaining;
                info.GetLimits(base.Wizard.GetValidator(), out offset, out limit, out remaining);
                string text = info.GetProductCode(base.Wizard.GetValidator());
                if (text != null)
                {
                    ShadowLabel label = new ShadowLabel();
                    label.Width = licensePanel.Width;
                    label.Top = num;
                    // With fewer than four components, rows are taller: labels are 43 and bars 24,
                    // against 30 and 16 otherwise. Only label heights are multiplied by the
                    // scaling factor.
                    if (components.Length < 4)
                    {
                        label.Height = (int)(43f * ScalingHolder.scalingSize.Height);
                        label.Alignment = LabelAlignment.Top;
                    }
                    else
                    {
                        label.Height = (int)(30f * ScalingHolder.scalingSize.Height);
                    }
                    label.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
                    label.Text = text;
                    label.BackColor = System.Drawing.Color.Transparent;
                    licensePanel.Controls.Add(label);
                    // The next control starts 4 pixels below this one.
                    num = label.Bottom + 4;
                    label.BringToFront();
                }
                // A bar is drawn only when remaining is non-negative and limit is positive. For
                // example, offset 0, limit 30 and remaining 12 give Maximum 30 and Value 18.
                if (remaining >= 0 && limit > 0)
                {
                    System.Windows.Forms.ProgressBar progressBar = new System.Windows.Forms.ProgressBar();
                    progressBar.Width = licensePanel.Width;
                    progressBar.Top = num;
                    if (components.Length < 4)
                    {
                        progressBar.Height = 24;
                    }
                    else
                    {
                        progressBar.Height = 16;
                    }
                    progressBar.Minimum = 0;
                    progressBar.Maximum = limit - offset;
                    progressBar.Value = System.Math.Max(limit - remaining, offset);
                    progressBar.Step = 1;
                    progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
                    licensePanel.Controls.Add(progressBar);
                    num = progressBar.Bottom + 4;
                    progressBar.BringToFront();
                }
                flag |= info.IsTrial();
            }
        }
        // Verify is shown only when some component is a trial and the license does not allow
        // offline use.
        verifyButton.Visible = flag && !license.GetIsOfflineAllowed();
        RefreshLayout();
    }

    protected internal override void OnFocusChanged(bool focused)
    {
        base.OnFocusChanged(focused);
        // Moves focus to the next tab stop after descriptionLabel, wrapping around.
        SelectNextControl(descriptionLabel, forward: true, tabStopOnly: true, nested: true, wrap: true);
        // The message appears only when the page gains focus, is interactive and the license has
        // credentials.
        if (((ActivationLicense)GetLicense()).HasCredentials() && focused && IsInteractive)
        {
            ShowMessage(StringTable.GetString(-908950088), null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }
    }

    protected void ContinueWithLicense()
    {
        ActivationLicense license = GetLicense() as ActivationLicense;
        // Without the required attribute Continue does nothing, and the page stays open.
        if (license.HasRequiredAttribute(base.Wizard.GetValidator()))
        {
            Complete(ResultCode.Success);
        }
    }

    protected void SubmitMachineName()
    {
        // The text box value is written into the validator's values before the request starts, so
        // the request sees the current machine name. Results other than Success or Failure leave
        // the page open.
        GetWizard().GetValidator().GetValues()[StringTable.GetString(-908936867)] = machineNameTextBox.Text;
        RunRequest(StringTable.GetString(-908950545), delegate(ResultCode result)
        {
            switch (result)
            {
            case ResultCode.Success:
                Complete(ResultCode.Success);
                break;
            case ResultCode.Failure:
                Complete(ResultCode.Failure);
                break;
            }
        }, false);
    }

    protected void SubmitAlternateRequest()
    {
        // This uses the same value key as SubmitMachineName; only the request name and the
        // callback differ.
        GetWizard().GetValidator().GetValues()[StringTable.GetString(-908936867)] = machineNameTextBox.Text;
        RunRequest(StringTable.GetString(-908950656), OnAlternateRequestCompleted, false);
    }

    private void OnAlternateRequestCompleted(ResultCode result)
    {
        switch (result)
        {
        case ResultCode.Success:
            Complete(ResultCode.Success);
            break;
        case ResultCode.Failure:
            Complete(ResultCode.Failure);
            break;
        }
    }

    protected void StartVerificationCheck()
    {
        // The request runs only when the components overload called with true returns at least one
        // entry; null or empty does nothing.
        LicenseComponent[] components = ((ActivationLicense)GetLicense()).GetCollection(StringTable.GetString(-908938498)).GetComponents(true);
        if (components != null && components.Length != 0)
        {
            RunRequest(StringTable.GetString(-908950592), OnVerificationCompleted);
        }
    }

    private void OnVerificationCompleted(ResultCode result)
    {
        switch (result)
        {
        case ResultCode.Success:
            // A successful verification does not close the page; it only re-enables Continue when
            // the license has the required attribute.
            continueButton.Enabled = ((ActivationLicense)GetLicense()).HasRequiredAttribute(base.Wizard.GetValidator());
            break;
        case ResultCode.Failure:
            Complete(ResultCode.Failure);
            break;
        }
    }

    protected void ShowRecoveryHelp()
    {
        // No callback is passed, so the request's result does not change this page.
        RunRequest(StringTable.GetString(-908950572), null);
    }

    private void OnCountdownTick(object sender, System.EventArgs e)
    {
        countdownSeconds--;
        if (countdownSeconds > 0)
        {
            // While seconds remain, Continue's label shows the formatted count.
            continueButton.Text = string.Format(StringTable.GetString(-908950116), ResourceFormatter.Format(StringTable.GetString(-908950132)), countdownSeconds);
            return;
        }
        countdownTimer.Stop();
        // When the countdown ends, Continue is re-enabled only with the required attribute, its
        // plain label is restored and wizard navigation is unlocked.
        continueButton.Enabled = ((ActivationLicense)GetLicense()).HasRequiredAttribute(base.Wizard.GetValidator());
        continueButton.Text = ResourceFormatter.Format(StringTable.GetString(-908950132));
        SetNavigationEnabled(enabled: true);
    }

    private void OnContinueClick(object sender, System.EventArgs e)
    {
        ContinueWithLicense();
    }

    private void OnCancelClick(object sender, System.EventArgs e)
    {
        Complete(ResultCode.Failure);
    }

    private void OnVerifyClick(object sender, System.EventArgs e)
    {
        StartVerificationCheck();
    }

    private void OnRecoveryHelpClick(object sender, System.EventArgs e)
    {
        ShowRecoveryHelp();
    }

    private void OnAlternateClick(object sender, System.EventArgs e)
    {
        SubmitAlternateRequest();
    }

    protected internal override void OnThemeChanged()
    {
        base.OnThemeChanged();
        // Fonts are reapplied so both action buttons follow the wizard's current button font.
        submitButton.Font = GetWizard().GetButtonFont();
        alternateButton.Font = GetWizard().GetButtonFont();
    }

    protected internal override void HandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        // F6 runs the verify check whether or not verifyButton is visible and marks the key
        // handled. F7 runs the alternate request only when the license is enabled. In both cases
        // the key is still passed on to the base handler.
        switch (e.KeyCode)
        {
        case System.Windows.Forms.Keys.F6:
            e.Handled = true;
            OnVerifyClick(verifyButton, System.EventArgs.Empty);
            break;
        case System.Windows.Forms.Keys.F7:
            if (((ActivationLicense)GetLicense()).GetIsEnabled())
            {
                OnAlternateClick(alternateButton, System.EventArgs.Empty);
            }
            break;
        }
        base.HandleKeyDown(sender, e);
    }

    private void OnHelpLinkClick(object sender, System.EventArgs e)
    {
        OpenHelpLink();
    }
}
