/// <summary>
/// Wizard page that validates a set of licenses in the background and then shows either a
/// completion message or an error panel with retry and alternate choices. The constructor records
/// whether every license is offline, and that flag selects the status and error texts.
/// RefreshStatus starts a LicenseCheck for each license that has validation items; each check calls
/// OnCheckFinished when its task ends, and that method acts only once no check is still running.
/// OnNotSupported creates the cancel, retry and alternate buttons, which the later result and click
/// handlers rely on. Unfinished checks are cancelled by the Cancel button and when the handle is
/// destroyed.
/// </summary>
internal sealed class LicenseActivationForm : ThemedUserControl {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private LicenseActivationForm.LicenseCheck[] checks;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private LicenseItem[] licenses = null;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Timer progressTimer = null;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button cancelButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button alternateButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button retryButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool allOffline = false;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.ProgressBar progressBar;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private DropShadowLabel statusLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Panel errorPanel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private DropShadowLabel errorLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button reportButton;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Windows.Forms.PictureBox errorIcon;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private DropShadowLabel completedLabel;

    public LicenseActivationForm(LicenseItem[] items) : base((LicenseItem) null)
    {
        this.InitializeComponent();
        // If setting the marquee style throws, a one-second timer animates the bar by hand
        // instead, and later code checks progressTimer for null to choose which kind of animation
        // to use.
        try
        {
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        }
        catch
        {
            this.progressTimer = new System.Windows.Forms.Timer();

            this.progressTimer.Interval = 1000;

            this.progressTimer.Tick += new System.EventHandler(this.OnTimerTick);
        }
        this.errorIcon.Image = ImageResources.LoadImage03();

        this.licenses = items;

        // Starts true and is cleared at the first license that is not offline; returning early is
        // enough because nothing follows the loop.
        this.allOffline = true;

        foreach (LicenseItem item in items)
        {
            if (!((FlagHolder) ((object) item)).IsOffline)
            {
                this.allOffline = false;

                return;
            }
        }

        return;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the page controls; errorPanel and completedLabel start hidden and are shown later by
    /// the result handlers, and the progress bar Maximum of 10 is where the timer animation wraps
    /// around.
    /// </summary>
    private void InitializeComponent()
    {
        this.progressBar = new System.Windows.Forms.ProgressBar();

        this.statusLabel = new DropShadowLabel();

        this.errorPanel = new System.Windows.Forms.Panel();

        this.errorIcon = new System.Windows.Forms.PictureBox();

        this.reportButton = new ActionButton();

        this.errorLabel = new DropShadowLabel();

        this.completedLabel = new DropShadowLabel();

        this.errorPanel.SuspendLayout();

        this.SuspendLayout();

        this.progressBar.Location = new System.Drawing.Point(146, 160);

        this.progressBar.Maximum = 10;

        this.progressBar.Name = StringResolver.Lookup(966139535);

        this.progressBar.Size = new System.Drawing.Size(392, 23);

        this.progressBar.TabIndex = 0;

        this.statusLabel.AutoSize = true;

        this.statusLabel.Location = new System.Drawing.Point(143, 131);

        this.statusLabel.Name = StringResolver.Lookup(966150452);

        this.statusLabel.Size = new System.Drawing.Size(4, 17);

        this.statusLabel.TabIndex = 1;

        this.statusLabel.ShadowStyle = LabelShadowStyle.Soft;

        this.statusLabel.BackColor = System.Drawing.Color.Transparent;

        this.errorPanel.BackColor = System.Drawing.Color.Transparent;

        this.errorPanel.Controls.Add((System.Windows.Forms.Control) this.errorIcon);

        this.errorPanel.Controls.Add((System.Windows.Forms.Control) this.reportButton);

        this.errorPanel.Controls.Add((System.Windows.Forms.Control) this.errorLabel);

        this.errorPanel.Location = new System.Drawing.Point(146, 212);

        this.errorPanel.Name = StringResolver.Lookup(966139514);

        this.errorPanel.Size = new System.Drawing.Size(395, 116);

        this.errorPanel.TabIndex = 3;

        this.errorPanel.Visible = false;

        this.errorIcon.Location = new System.Drawing.Point(0, 0);

        this.errorIcon.Name = StringResolver.Lookup(966139468);

        this.errorIcon.Size = new System.Drawing.Size(48, 48);

        this.errorIcon.TabIndex = 6;

        this.errorIcon.TabStop = false;

        this.reportButton.Location = new System.Drawing.Point(297, 88);

        this.reportButton.Name = StringResolver.Lookup(966139486);

        this.reportButton.Size = new System.Drawing.Size(95, 26);

        this.reportButton.TabIndex = 5;

        this.reportButton.Text = StringResolver.Lookup(966139437);

        this.reportButton.Click += new System.EventHandler(this.OnReportClick);

        this.errorLabel.Location = new System.Drawing.Point(54, 0);

        this.errorLabel.Name = StringResolver.Lookup(966139455);

        this.errorLabel.Size = new System.Drawing.Size(341, 72);

        this.errorLabel.TabIndex = 2;

        this.errorLabel.ShadowStyle = LabelShadowStyle.Soft;

        this.completedLabel.AutoSize = true;

        this.completedLabel.Location = new System.Drawing.Point(144, 131);

        this.completedLabel.Name = StringResolver.Lookup(966138339);

        this.completedLabel.Size = new System.Drawing.Size(122, 17);

        this.completedLabel.TabIndex = 4;

        this.completedLabel.Text = StringResolver.Lookup(966150427);

        this.completedLabel.ShadowStyle = LabelShadowStyle.Soft;

        this.completedLabel.Visible = false;

        this.completedLabel.BackColor = System.Drawing.Color.Transparent;

        this.completedLabel.Scale(ScaleHelper.ScalingLevel);

        this.Controls.Add((System.Windows.Forms.Control) this.completedLabel);

        this.Controls.Add((System.Windows.Forms.Control) this.errorPanel);

        this.Controls.Add((System.Windows.Forms.Control) this.statusLabel);

        this.Controls.Add((System.Windows.Forms.Control) this.progressBar);

        this.Name = StringResolver.Lookup(966150374);

        this.errorPanel.ResumeLayout(false);

        this.ResumeLayout(false);

        this.PerformLayout();
    }

    /// <summary>
    /// Any validation that is still running is cancelled once the handle is gone, so no check is
    /// left working for a page that has been torn down.
    /// </summary>
    protected override void DestroyHandle()
    {
        base.DestroyHandle();

        if (this.checks != null)
        {
            foreach (LicenseActivationForm.LicenseCheck check in this.checks)
            {
                if (check != null && check.validation != null && !check.validation.IsFinished())
                {
                    check.validation.Cancel();
                }
            }
        }
    }

    public void RefreshStatus()
    {
        this.statusLabel.Text = Translator.Translate(
            this.allOffline?StringResolver.Lookup(966150317):StringResolver.Lookup(966150350),
            new object[0]);

        if (this.checks == null)
        {
            // The array is allocated once, sized to the license list, and kept across retries, so
            // checks that already succeeded are not run again.
            this.checks = new LicenseActivationForm.LicenseCheck[this.licenses.Length];
        }

        for (int index = 0; index < this.licenses.Length; index++)
        {
            // Licenses with no validation items get no check; their slot stays null, and every
            // loop over checks treats a null slot as finished.
            if (((object) this.licenses[index] as FlagHolder).GetValidationItems().Count != 0
            )
            {
                // Because && binds tighter than ||, a new check starts when the slot is empty, has
                // no task, or its task finished with a result other than Valid or Retry; for
                // example, a finished Invalid check is restarted, while a running one or a
                // finished Valid one is kept.
                if (this.checks[index] == null || this.checks[index].validation == null ||
                    this.checks[index].validation.IsFinished() &&
                     this.checks[index].result != ZaltaVex.Licensing.v5.ValidationResult.Valid &&
                     this.checks[index].result != ZaltaVex.Licensing.v5.ValidationResult.Retry)
                {
                    // The LicenseCheck constructor starts validation at once, so assigning the
                    // slot begins the work.
                    this.checks[index] = new LicenseActivationForm.LicenseCheck(
                        (FlagHolder) ((object) this.licenses[index]),
                        this.Session.GetValidator(),
                        new System.EventHandler(this.OnCheckFinished));
                }
            }
        }
    }

    protected internal override void OnNotSupported()
    {
        // The timer exists only when the marquee style could not be set, so the fallback animation
        // starts here.
        if (this.progressTimer != null)
        {
            this.progressTimer.Enabled = true;
        }

        this.errorLabel.Text = Translator.Translate(
            this.allOffline?StringResolver.Lookup(966150250):StringResolver.Lookup(966150283),
            new object[0]);

        // The footer setting chooses the cancel caption; the second caption is also what the
        // failure path sets again later.
        if (this.GetFooterShown())
        {
            this.cancelButton = this.CreateButton(StringResolver.Lookup(966138269), 30);
        }
        else
        {
            this.cancelButton = this.CreateButton(StringResolver.Lookup(966138219), 30);
        }

        this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);

        this.retryButton = this.CreateButton(StringResolver.Lookup(966138235));

        this.retryButton.Click += new System.EventHandler(this.OnRetryClick);

        // Retry and alternate stay hidden while the footer is shown; the failure path makes them
        // visible.
        this.retryButton.Visible = !this.GetFooterShown();

        this.alternateButton = this.CreateButton(StringResolver.Lookup(966139833));

        this.alternateButton.Image = ImageResources.LoadImage01();

        this.alternateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;

        this.alternateButton.Click += new System.EventHandler(this.OnAlternateClick);

        this.alternateButton.Visible = !this.GetFooterShown();

        // Binds the Escape and Enter keys of the session to cancel and retry.
        this.GetSession().CancelButton = this.cancelButton;

        this.GetSession().AcceptButton = this.retryButton;
    }

    /// <summary>
    /// Runs as each check finishes, but acts only after the last running check has completed.
    /// </summary>
    private void OnCheckFinished(object sender, System.EventArgs e)
    {
        // A page that has already been removed from its parent ignores late completions.
        if (this.Parent == null)
        {
            return;
        }

        bool allValid = true;

        bool canceled = false;

        bool retry = false;

        foreach (LicenseActivationForm.LicenseCheck check in this.checks)
        {
            if (check != null)
            {
                if (check.validation != null && !check.validation.IsFinished())
                {
                    return;
                }

                canceled |= check.result == ZaltaVex.Licensing.v5.ValidationResult.Canceled;

                retry |= check.result == ZaltaVex.Licensing.v5.ValidationResult.Retry;

                // Retry counts toward allValid, but the retry flag is tested first; for example,
                // Valid and Retry lead to the Retry action, while Valid and Invalid show the error
                // panel.
                allValid &= check.result == ZaltaVex.Licensing.v5.ValidationResult.Retry ||
                      check.result == ZaltaVex.Licensing.v5.ValidationResult.Valid;
            }
        }

        // Priority order: any cancellation, then any retry, then success or failure.
        if (canceled)
        {
            this.SetAction(ResultCode.Incomplete);

            return;
        }

        if (retry)
        {
            this.SetAction(ResultCode.Retry);

            return;
        }

        if (allValid)
        {
            // BeginInvoke places the UI changes on the control's thread instead of running them
            // directly from the callback.
            this.BeginInvoke(
                (System.Delegate)
                new System.Windows.Forms.MethodInvoker(
                    this.ShowCompleted));
        }
        else
        {
            this.BeginInvoke(
                (System.Delegate)
                new System.Windows.Forms.MethodInvoker(
                    delegate
                    {
                        this.cancelButton.Text = Translator.Translate(StringResolver.Lookup(966138219), new object[0]);

                        this.AddItems(
                            ControlState.Visible,
                            new System.Windows.Forms.Control[]
                            {
                                this.errorPanel,this.retryButton,
                                this.alternateButton
                            });

                        this.retryButton.Select();

                        // Switching to Blocks stops the marquee animation while the error is
                        // shown.
                        this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                    }));
        }
    }

    private void ShowCompleted()
    {
        // Toggle switches visibility, so completedLabel, which starts hidden, is shown while the
        // bar, status label and cancel button change state.
        this.AddItems(
            ControlState.Toggle,
            new System.Windows.Forms.Control[]
            {
                this.completedLabel, this.progressBar, this.cancelButton,this.statusLabel
            });

        this.ResetPage();

        System.Windows.Forms.Button finishButton = this.CreateButton(StringResolver.Lookup(966138186));

        finishButton.Click += new System.EventHandler(this.OnFinishClick);

        this.GetSession().AcceptButton = finishButton;

        finishButton.Select();
    }

    private void OnFinishClick(object sender, System.EventArgs e)
    {
        this.SetAction(ResultCode.Exit);
    }

    /// <summary>
    /// When nothing is running, Cancel moves the wizard on with Next; otherwise it only cancels the
    /// running validations, and their finish callbacks decide the outcome.
    /// </summary>
    private void OnCancelClick(object sender, System.EventArgs e)
    {
        bool allFinished = true;

        foreach (LicenseActivationForm.LicenseCheck check in this.checks)
        {
            // Null slots and checks without a task count as finished.
            allFinished &= check == null || check.validation == null || check.validation.IsFinished();
        }

        if (allFinished)
        {
            this.SetAction(ResultCode.Next);
        }
        else
        {
            foreach (LicenseActivationForm.LicenseCheck check in this.checks)
            {
                if (check != null && check.validation != null)
                {
                    check.validation.Cancel();
                }
            }
        }
    }

    /// <summary>
    /// Each one-second tick advances the bar by 1 and wraps it; for example, 9 goes to 10, which
    /// equals Maximum, and the bar resets to Minimum. The timer stops once no check is running.
    /// </summary>
    private void OnTimerTick(object sender, System.EventArgs e)
    {
        this.progressBar.Increment(1);

        if (this.progressBar.Value == this.progressBar.Maximum)
        {
            this.progressBar.Value = this.progressBar.Minimum;
        }

        foreach (LicenseActivationForm.LicenseCheck check in this.checks)
        {
            if (check != null && check.validation != null && !check.validation.IsFinished())
            {
                return;
            }
        }

        this.progressTimer.Enabled = false;

        this.progressBar.Value = this.progressBar.Minimum;
    }

    private void OnAlternateClick(object sender, System.EventArgs e)
    {
        this.SetAction(ResultCode.Incomplete);
    }

    private void OnRetryClick(object sender, System.EventArgs e)
    {
        // Restores the cancel caption used while validation is in progress.
        this.cancelButton.Text = Translator.Translate(StringResolver.Lookup(966138269), new object[0]);

        this.AddItems(
            ControlState.Hidden,
            new System.Windows.Forms.Control[]
            {
                this.errorPanel,this.retryButton,
                this.alternateButton
            });

        if (this.progressTimer != null)
        {
            this.progressTimer.Enabled = true;
        }
        else
        {
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        }

        // Only failed checks are restarted, following the rule in RefreshStatus.
        this.RefreshStatus();
    }

    private void OnReportClick(object sender, System.EventArgs e)
    {
        // The report carries only the validator's last validation, not one record for each
        // license.
        ActivationRequest request =
            new ActivationRequest(
            new ValidationRecord[]
            {this.GetSession().GetValidator().GetLastValidation()});

        this.SwitchTo(
            new ErrorReportDialog(
                (string) null,
                (string) null,
                Translator.Translate(
                    StringResolver.Lookup(966138182),
                    new object[0]),
                request,
                true),
            (ResultCallback) null);
    }

    protected internal override void FocusDefaultButton(bool focus)
    {
        base.FocusDefaultButton(focus);

        // Validation is refreshed only when the footer is shown and the page is gaining focus.
        if (this.FooterShown & focus)
        {
            this.RefreshStatus();
        }
    }

    /// <summary>
    /// Holds one license's background validation and its result, which stays Invalid until the task
    /// completes.
    /// </summary>
    private sealed class LicenseCheck
    {
        public BackgroundTask validation;
        public ZaltaVex.Licensing.v5.ValidationResult result;
        private System.EventHandler callback;

        public LicenseCheck(FlagHolder license, LicenseValidator2 validator, System.EventHandler finished)
        {
            this.result = ZaltaVex.Licensing.v5.ValidationResult.Invalid;

            this.callback = finished;

            this.validation = license.BeginValidate(
                validator,
                true,
                new System.EventHandler(this.OnValidationFinished));
        }

        public void OnValidationFinished(object sender, System.EventArgs e)
        {
            // The task has already finished when this runs, so WaitForResult collects its outcome
            // before the page callback reads result.
            this.result = this.validation.WaitForResult();

            if (this.callback != null)
            {
                this.callback(sender, e);
            }
        }
    }
}
