/*
 * Runs one license validation as a background task on a themed wizard page and shows its progress,
 * then either a continue step or a failure panel with retry and skip. The constructor builds the
 * controls and picks the progress animation: a marquee style, or a one-second timer when the
 * marquee cannot be set. OnNotSupported creates the footer buttons. FocusDefaultButton starts
 * validation when the footer is shown, and OnRetryClick starts it again after a failure.
 * StartValidation stores the task in validationTask, and OnValidationCompleted reads its result to
 * choose the next state. DestroyHandle, the cancel button and the timer tick all check that same
 * task.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using ZaltaVex.Licensing.v5;

internal sealed class ActivationDialog : ThemedUserControl
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LicenseRequest request;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BackgroundTask validationTask;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Timer progressTimer;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button cancelButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button skipButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button retryButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.ProgressBar progressBar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel progressLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Panel statusPanel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel statusLabel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.Button retryTrialButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Windows.Forms.PictureBox shield;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel protectLabel;

    public ActivationDialog(ActivationHost tContainer, LicenseRequest activationData)
        : base(tContainer)
    {
        InitializeComponent();

        request = activationData;

        try
        {
            // If setting the marquee style throws, the catch creates a timer that steps the bar
            // instead. progressTimer therefore stays null unless the marquee failed, and later
            // code checks it for null to decide which animation to restart.
            progressBar.Style = ProgressBarStyle.Marquee;
        }
        catch
        {
            progressTimer = new System.Windows.Forms.Timer();
            progressTimer.Interval = 1000;
            progressTimer.Tick += new EventHandler(OnTimerTick);
        }

        shield.Image = ImageResources.LoadImage03();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the page's own controls. statusPanel and protectLabel start hidden. The cancel, retry
    /// and skip buttons are not made here but in OnNotSupported. progressBar.Maximum of 10 is the
    /// limit OnTimerTick wraps at.
    /// </summary>
    private void InitializeComponent()
    {
        progressBar = new ProgressBar();
        progressLabel = new DropShadowLabel();
        statusPanel = new Panel();
        shield = new PictureBox();
        retryTrialButton = new ActionButton();
        statusLabel = new DropShadowLabel();
        protectLabel = new DropShadowLabel();
        statusPanel.SuspendLayout();
        SuspendLayout();
        // 
        // progressBar
        // 
        progressBar.Location = new Point(146, 160);
        progressBar.Maximum = 10;
        progressBar.Name = StringResolver.Lookup(966139535);
        progressBar.Size = new Size(392, 23);
        progressBar.TabIndex = 0;
        // 
        // progressLabel
        // 
        progressLabel.AutoSize = true;
        progressLabel.BackColor = Color.Transparent;
        progressLabel.Location = new Point(147, 131);
        progressLabel.Name = StringResolver.Lookup(966163831);
        progressLabel.Size = new Size(0, 13);
        progressLabel.TabIndex = 1;
        progressLabel.TextStyle = LabelTextStyle.Normal;
        // 
        // statusPanel
        // 
        statusPanel.BackColor = Color.Transparent;
        statusPanel.Controls.Add(shield);
        statusPanel.Controls.Add(retryTrialButton);
        statusPanel.Controls.Add(statusLabel);
        statusPanel.Location = new Point(146, 212);
        statusPanel.Name = StringResolver.Lookup(966139514);
        statusPanel.Size = new Size(395, 116);
        statusPanel.TabIndex = 3;
        statusPanel.Visible = false;
        // 
        // shield
        // 
        shield.Location = new Point(0, 0);
        shield.Name = StringResolver.Lookup(966139468);
        shield.Size = new Size(48, 48);
        shield.TabIndex = 6;
        shield.TabStop = false;
        // 
        // retryTrialButton
        // 
        retryTrialButton.Location = new Point(297, 88);
        retryTrialButton.Name = StringResolver.Lookup(966139486);
        retryTrialButton.Size = new Size(95, 26);
        retryTrialButton.TabIndex = 5;
        retryTrialButton.Text = StringResolver.Lookup(966139437);
        retryTrialButton.Click += new EventHandler(OnRetryTrialClick);
        // 
        // statusLabel
        // 
        statusLabel.Location = new Point(54, 0);
        statusLabel.Name = StringResolver.Lookup(966139455);
        statusLabel.Size = new Size(341, 72);
        statusLabel.TabIndex = 2;
        statusLabel.Text = StringResolver.Lookup(966163792);
        statusLabel.TextStyle = LabelTextStyle.Normal;
        // 
        // protectLabel
        // 
        protectLabel.AutoSize = true;
        protectLabel.BackColor = Color.Transparent;
        protectLabel.Location = new Point(147, 131);
        protectLabel.Name = StringResolver.Lookup(966138339);
        protectLabel.Size = new Size(126, 15);
        protectLabel.TabIndex = 4;
        protectLabel.Text = StringResolver.Lookup(966163763);
        protectLabel.TextStyle = LabelTextStyle.Normal;
        protectLabel.Visible = false;
        // 
        // ValidatingContainer
        // 
        Controls.Add(progressLabel);
        Controls.Add(protectLabel);
        Controls.Add(statusPanel);
        Controls.Add(progressBar);
        Name = StringResolver.Lookup(966163729);
        statusPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Once the window handle is destroyed, a validation that is still running is cancelled, so it
    /// does not keep working for a page that no longer exists.
    /// </summary>
    protected override void DestroyHandle()
    {
        base.DestroyHandle();

        if (validationTask != null && !validationTask.IsFinished())
        {
            validationTask.Cancel();
        }
    }

    /// <summary>
    /// Starts the task on the host model with OnValidationCompleted as its callback and keeps it in
    /// validationTask. The timer is enabled only in the fallback case where it exists.
    /// </summary>
    protected void StartValidation()
    {
        ActivationHost c = GetModel() as ActivationHost;

        progressLabel.Text = Translator.Translate(StringResolver.Lookup(966163707));

        validationTask = c.BeginValidation(GetSession().GetLicenseContext(), true, request, new EventHandler(OnValidationCompleted));

        if (progressTimer != null)
        {
            progressTimer.Enabled = true;
        }
    }

    /// <summary>
    /// The cancel button's caption depends on whether the footer is shown. Retry and skip are
    /// hidden while the footer is shown and made visible only in the failure branch of
    /// OnValidationCompleted. Cancel and retry are then set as the session's cancel and accept
    /// buttons.
    /// </summary>
    protected internal override void OnNotSupported()
    {
        if (GetFooterShown())
        {
            cancelButton = CreateButton(StringResolver.Lookup(966138269), 30);
        }
        else
        {
            cancelButton = CreateButton(StringResolver.Lookup(966138219), 30);
        }

        cancelButton.Click += new EventHandler(OnCancelClick);

        retryButton = CreateButton(StringResolver.Lookup(966138235));
        retryButton.Click += new EventHandler(OnRetryClick);
        retryButton.Visible = !GetFooterShown();

        skipButton = CreateButton(StringResolver.Lookup(966139833));
        skipButton.Image = ImageResources.LoadImage01();
        skipButton.TextImageRelation = TextImageRelation.ImageBeforeText;
        skipButton.Click += new EventHandler(OnSkipClick);
        skipButton.Visible = !GetFooterShown();

        GetSession().CancelButton = cancelButton;
        GetSession().AcceptButton = retryButton;
    }

    /// <summary>
    /// Returns at once when the page has no parent any more. For Valid and for other failures the
    /// UI changes are queued with BeginInvoke, while Retry and Canceled report a result directly
    /// through SetAction.
    /// </summary>
    private void OnValidationCompleted(object sender, EventArgs e)
    {
        if (this.Parent == null)
        {
            return;
        }

        switch (validationTask.WaitForResult())
        {
            case ValidationResult.Valid:
                BeginInvoke(new MethodInvoker(ShowSuccess));
                break;
            case ValidationResult.Retry:
                SetAction(ResultCode.Retry);
                break;
            case ValidationResult.Canceled:
                SetAction(ResultCode.Incomplete);
                break;
            default:
                // On failure the cancel button is relabelled and the status panel, retry and skip
                // are passed with Yes, the same three controls OnRetryClick passes with No. Retry
                // gets focus, and the Blocks style stops the marquee animation.
                BeginInvoke(new MethodInvoker(() => {
                    cancelButton.Text = Translator.Translate(StringResolver.Lookup(966138219));

                    AddItems((ControlState)TriBoolValue.Yes, statusPanel, retryButton, skipButton);

                    retryButton.Select();

                    progressBar.Style = ProgressBarStyle.Blocks;
                }));
                break;
        }
    }

    /// <summary>
    /// Passes the progress controls and the cancel button to AddItems and resets the page. It then
    /// adds a continue button, which becomes the accept button and reports Success when clicked.
    /// </summary>
    private void ShowSuccess()
    {
        AddItems((ControlState)TriBoolValue.Default, protectLabel, progressBar, cancelButton, progressLabel);

        ResetPage();

        Button continueButton = CreateButton(StringResolver.Lookup(966138186));

        continueButton.Click += new EventHandler(OnContinueClick);

        GetSession().AcceptButton = continueButton;
        continueButton.Select();
    }

    /// <summary>
    /// Undoes the failure layout and restarts whichever animation is in use, the timer or the
    /// marquee, before starting a new validation.
    /// </summary>
    private void OnRetryClick(object sender, EventArgs e)
    {
        cancelButton.Text = Translator.Translate(StringResolver.Lookup(966138269));

        AddItems((ControlState)TriBoolValue.No, statusPanel, retryButton, skipButton);

        if (progressTimer != null)
        {
            progressTimer.Enabled = true;
        }
        else
        {
            progressBar.Style = ProgressBarStyle.Marquee;
        }

        StartValidation();
    }

    private void OnRetryTrialClick(object sender, EventArgs e)
    {
        // Sends a ResultArgs built from the request info and the current license through
        // ContextRegistry, so a listener can handle the case before the error-report page is
        // shown.
        ResultArgs requestCode = new ResultArgs(GetModel().GetRequestInfo(), Session.GetLicenseContext(), Session.GetLicenseContext().GetLicense());
        ContextRegistry.Notify(requestCode);

        // 已处理则不再弹出界面
        if (requestCode.IsHandled())
        {  return;}

        ActivationRequest activationRequest = new ActivationRequest(Session.GetLicenseContext().GetLicense());
        SwitchTo(new ErrorReportDialog(null, null, Translator.Translate(StringResolver.Lookup(966138182)), activationRequest, true), null);
    }

    private void OnContinueClick(object sender, EventArgs e)
    {
        SetAction(ResultCode.Success);
    }

    /// <summary>
    /// While the task is running, the first click only cancels it, and the completion callback then
    /// reports Canceled as Incomplete. Once the task has finished, the click closes the page with
    /// Incomplete.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e)
    {
        if (validationTask.IsFinished())
        {
            SetAction(ResultCode.Incomplete);
        }
        else
        {
            validationTask.Cancel();
        }
    }

    /// <summary>
    /// With Maximum 10 and the default Minimum of 0, the bar counts 1 through 9; when it reaches 10
    /// it drops back to 0, so it cycles. When the task has finished, the timer stops and the bar is
    /// reset.
    /// </summary>
    private void OnTimerTick(object sender, EventArgs e)
    {
        progressBar.Increment(1);

        if (progressBar.Value == progressBar.Maximum)
        {
            progressBar.Value = progressBar.Minimum;
        }

        if (validationTask.IsFinished())
        {
            progressTimer.Enabled = false;
            progressBar.Value = progressBar.Minimum;
        }
    }

    private void OnSkipClick(object sender, EventArgs e)
    {
        SetAction(ResultCode.Incomplete);
    }

    /// <summary>
    /// Validation starts automatically only when the footer is shown and the flag passed in is
    /// true.
    /// </summary>
    protected internal override void FocusDefaultButton(bool A_1)
    {
        base.FocusDefaultButton(A_1);

        if (FooterShown && A_1)
        {
            StartValidation();
        }
    }
}
