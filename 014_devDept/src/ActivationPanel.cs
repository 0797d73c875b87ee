/*
 * Runs a license activation and shows its progress, then switches the panel to a success view or
 * an error view depending on the validator's outcome. OnActivationChanged calls StartValidation
 * the first time the panel is visible. StartValidation calls Activate with a completion callback
 * and keeps the returned validator in activationResult, which the cancel button, the timer and
 * DestroyHandle all query. The callback posts its UI changes with BeginInvoke and uses the buttons
 * made in CreateActionButtons, so those must exist before a result arrives. If the marquee style
 * can't be set, a one-second timer steps the bar instead.
 */
using System;
using ZaltaVex.Licensing.v5;

internal sealed class ActivationProgressPanel : BasePanel
{
    /// <summary>
    /// Null until StartValidation first runs, and replaced on every retry. cancelButton_Click and
    /// progressTimer_Tick dereference it without a null check, so they rely on validation having
    /// started.
    /// </summary>
    private LicenseValidator activationResult;
    /// <summary>
    /// Created only when the marquee style throws in the constructor; when it stays null, the other
    /// methods use the marquee style.
    /// </summary>
    private System.Windows.Forms.Timer progressTimer;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.ProgressBar progressBar;
    private TextLabel offlineCueLabel;
    private System.Windows.Forms.Panel errorPanel;
    private TextLabel errorCodeCueLabel;
    private System.Windows.Forms.Button sendErrorButton;
    private System.Windows.Forms.Button moreInfoButton;
    private System.Windows.Forms.PictureBox msgPictureBox;
    private TextLabel riskMatrix2;

    /// <summary>
    /// Shows the progress of a product's activation.
    /// </summary>
    /// <param name="product">The product to activate.</param>
    public ActivationProgressPanel(LicenseActivation product) : base(product)
    {
        InitializeComponent();

        // If the marquee style is rejected, the bar is driven by a one-second timer instead (see
        // progressTimer_Tick). The timer is only created here; StartValidation and
        // moreInfoButton_Click enable it.
        try
        {
            progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        }
        catch
        {
            progressTimer = new System.Windows.Forms.Timer();
            progressTimer.Interval = 1000;
            progressTimer.Tick += progressTimer_Tick;
        }
        msgPictureBox.Image = ImageResources2.Warning48x48();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        this.progressBar = new System.Windows.Forms.ProgressBar();
        this.offlineCueLabel = new TextLabel();
        this.errorPanel = new System.Windows.Forms.Panel();
        this.msgPictureBox = new System.Windows.Forms.PictureBox();
        this.sendErrorButton = new ActionButton();
        this.errorCodeCueLabel = new TextLabel();
        this.riskMatrix2 = new TextLabel();
        this.errorPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.msgPictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // progressBar
        // 
        this.progressBar.Location = new System.Drawing.Point(146, 160);
        this.progressBar.Maximum = 10;
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new System.Drawing.Size(392, 23);
        this.progressBar.Scale(Metrics.Scale);
        this.progressBar.TabIndex = 0;
        // 
        // offlineCueLabel
        // 
        this.offlineCueLabel.AutoSize = true;
        this.offlineCueLabel.BackColor = System.Drawing.Color.Transparent;
        this.offlineCueLabel.Location = new System.Drawing.Point(147, 131);
        this.offlineCueLabel.Name = "offlineCueLabel";
        this.offlineCueLabel.Size = new System.Drawing.Size(0, 13);
        this.offlineCueLabel.TabIndex = 1;
        this.offlineCueLabel.SetLabelFont(LabelFont.Medium);
        this.offlineCueLabel.Scale(Metrics.Scale);
        // 
        // errorPanel
        // 
        this.errorPanel.BackColor = System.Drawing.Color.Transparent;
        this.errorPanel.Controls.Add(this.msgPictureBox);
        this.errorPanel.Controls.Add(this.sendErrorButton);
        this.errorPanel.Controls.Add(this.errorCodeCueLabel);
        this.errorPanel.Location = new System.Drawing.Point(146, 212);
        this.errorPanel.Name = "errorPanel";
        this.errorPanel.Size = new System.Drawing.Size(395, 116);
        this.errorPanel.TabIndex = 3;
        this.errorPanel.Scale(Metrics.Scale);
        this.errorPanel.Visible = false;
        // 
        // msgPictureBox
        // 
        this.msgPictureBox.Location = new System.Drawing.Point(0, 0);
        this.msgPictureBox.Name = "msgPictureBox";
        this.msgPictureBox.Size = new System.Drawing.Size(48, 48);
        this.msgPictureBox.TabIndex = 6;
        this.msgPictureBox.TabStop = false;
        // 
        // sendErrorButton
        // 
        this.sendErrorButton.Location = new System.Drawing.Point(297, 88);
        this.sendErrorButton.Name = "sendErrorButton";
        this.sendErrorButton.Size = new System.Drawing.Size(95, 26);
        this.sendErrorButton.TabIndex = 5;
        this.sendErrorButton.Text = Strings.SendReport;
        this.sendErrorButton.Click += new System.EventHandler(this.sendReportButton_Click);
        this.sendErrorButton.Scale(Metrics.Scale);
        // 
        // errorCodeCueLabel
        // 
        this.errorCodeCueLabel.Cursor = System.Windows.Forms.Cursors.Default;
        this.errorCodeCueLabel.Location = new System.Drawing.Point(54, 0);
        this.errorCodeCueLabel.Name = "errorCodeCueLabel";
        this.errorCodeCueLabel.Size = new System.Drawing.Size(341, 72);
        this.errorCodeCueLabel.TabIndex = 2;
        this.errorCodeCueLabel.Text = @"CueLabel";
        this.errorCodeCueLabel.SetLink(null);
        this.errorCodeCueLabel.SetLabelFont(LabelFont.Medium);
        this.errorCodeCueLabel.Scale(Metrics.Scale);
        // 
        // riskMatrix2
        // 
        this.riskMatrix2.AutoSize = true;
        this.riskMatrix2.BackColor = System.Drawing.Color.Transparent;
        this.riskMatrix2.Location = new System.Drawing.Point(147, 131);
        this.riskMatrix2.Name = "riskMatrix2";
        this.riskMatrix2.Size = new System.Drawing.Size(115, 15);
        this.riskMatrix2.TabIndex = 4;
        this.riskMatrix2.Text = Strings.MustActivate;
        this.riskMatrix2.SetLabelFont(LabelFont.Medium);
        this.riskMatrix2.Visible = false;
        // 
        // ActivationForm
        // 
        this.Controls.Add(this.riskMatrix2);
        this.Controls.Add(this.errorPanel);
        this.Controls.Add(this.offlineCueLabel);
        this.Controls.Add(this.progressBar);
        this.Name = "ActivationForm";
        this.errorPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.msgPictureBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// An activation that is still running when the handle is destroyed is cancelled rather than
    /// left going.
    /// </summary>
    protected override void DestroyHandle()
    {
        base.DestroyHandle();
        if (activationResult != null && !activationResult.IsCompleted())
        {
            activationResult.CancelActivation();
        }
    }

    #region ActivationSnippet
    /// <summary>
    /// Starts the activation process and shows its progress.
    /// </summary>
    protected void StartValidation()
    {
        LicenseActivation validatableProduct = GetProduct() as LicenseActivation;
        offlineCueLabel.Text = MessageFormatter.Translate(Strings.ContactingServer);
        // The Parent check drops any result that arrives after the panel has been removed from its
        // container.
        activationResult = validatableProduct.Activate(GetHostForm().GetProductInfo(), true, null, (object sender, EventArgs e) => {
            if (this.Parent == null)
                return;
            switch (activationResult.GetResult())
            {
                // On success, the progress controls are hidden and a new OK button is created.
                // That button ends the panel with ResultCode.Success and becomes the host's accept
                // button.
                case ZaltaVex.Licensing.v5.ValidationResult.Valid:
                    this.BeginInvoke(new System.Windows.Forms.MethodInvoker((() =>
                    {
                        HideControls(TriBoolValue.Default, new System.Windows.Forms.Control[] { riskMatrix2, progressBar, cancelButton, offlineCueLabel });
                        HandleValidActivation();
                        var button = CreateButton(Strings.OK);
                        button.Click += okButton_Click;
                        GetHostForm().AcceptButton = button;
                        button.Select();
                    })));
                    break;
                // Retry and Canceled end the panel at once, with Retry and Incomplete
                // respectively. Unlike the other cases, BeginEnd is called here without
                // BeginInvoke.
                case ZaltaVex.Licensing.v5.ValidationResult.Retry:
                    BeginEnd(ResultCode.Retry);
                    break;
                case ZaltaVex.Licensing.v5.ValidationResult.Canceled:
                    BeginEnd(ResultCode.Incomplete);
                    break;
                // Any other result shows the error view. Cancel becomes Exit, the error panel and
                // both extra buttons are passed with TriBoolValue.Yes, and the Blocks style stops
                // the marquee animation.
                default:
                    this.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate ()
                    {
                        cancelButton.Text = MessageFormatter.Translate(Strings.Exit);
                        HideControls(TriBoolValue.Yes, new System.Windows.Forms.Control[] { errorPanel, okButton, moreInfoButton });
                        okButton.Select();

                        progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                    }));
                    break;
            }
        });
        // The timer runs only in the fallback case; with the marquee style nothing more is needed.
        if (progressTimer != null)
        {
            progressTimer.Enabled = true;
        }
    }
    #endregion

    #region AcceptanceButtonSnippet
    /// <summary>
    /// The names don't match the roles. okButton shows MoreInfo text and retries the activation
    /// through moreInfoButton_Click, while moreInfoButton ends the panel with Incomplete through
    /// showMoreInfo. Both are hidden in a modal host. Cancel reads Cancel when modal and Exit
    /// otherwise.
    /// </summary>
    protected internal override void CreateActionButtons()
    {
        if (IsModal())
        {
            cancelButton = CreateButton(Strings.Cancel, 30);
        }
        else
        {
            cancelButton = CreateButton(Strings.Exit, 30);
        }
        cancelButton.Click += cancelButton_Click;

        okButton = CreateButton(Strings.MoreInfo);
        okButton.Click += moreInfoButton_Click;
        okButton.Visible = !IsModal();

        moreInfoButton = CreateButton(Strings.MoreInfoDots);
        moreInfoButton.Image = ImageResources2.More();
        moreInfoButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        moreInfoButton.Click += showMoreInfo;
        moreInfoButton.Visible = !IsModal();

        GetHostForm().CancelButton = cancelButton;
        GetHostForm().AcceptButton = okButton;
    }
    #endregion

    /// <summary>
    /// Retries after an error. It passes the same three controls that the error case passed with
    /// Yes, this time with TriBoolValue.No. It then restarts either the timer or the marquee and
    /// starts a new activation, which replaces activationResult.
    /// </summary>
    private void moreInfoButton_Click(object sender, System.EventArgs e)
    {
        cancelButton.Text = MessageFormatter.Translate(Strings.Cancel);
        HideControls(TriBoolValue.No, new System.Windows.Forms.Control[] { errorPanel, okButton, moreInfoButton });

        if (progressTimer != null)
        {
            progressTimer.Enabled = true;
        }
        else
        {
            progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        }
        StartValidation();
    }

    private void sendReportButton_Click(object sender, System.EventArgs e)
    {
        // LicenseManager.Populate gets the first chance to handle the report. The troubleshooting
        // dialog is shown only if the request is still unhandled.
        SupportRequest request = new SupportRequest(GetProduct().GetValidatableCode(), HostContext.GetProductInfo(), HostContext.GetProductInfo().GetDetailsKey());
        LicenseManager.Populate(request);
        if (request.IsHandled())
            return;

        ErrorDetailsStore details = new ErrorDetailsStore(new ErrorDetailsKey[] { HostContext.GetProductInfo().GetDetailsKey() });
        ShowDialog(new SupportMessage(null, null, MessageFormatter.Translate(Strings.TroubleshootSendingReport), details, true), null);
    }

    /// <summary>
    /// Once the activation has finished, this closes the panel with Incomplete. While it is still
    /// running, it only asks the validator to cancel and leaves the panel open.
    /// </summary>
    private void cancelButton_Click(object sender, System.EventArgs e)
    {
        if (activationResult.IsCompleted())
        {
            BeginEnd(ResultCode.Incomplete);
        }
        else
        {
            activationResult.CancelActivation();
        }
    }

    /// <summary>
    /// With Maximum 10 and a 1000 ms interval, the bar climbs one step per second. On the tenth
    /// tick Value reaches 10, equals Maximum and wraps back to Minimum. When the activation
    /// completes, the timer stops and the bar resets.
    /// </summary>
    private void progressTimer_Tick(object sender, System.EventArgs e)
    {
        progressBar.Increment(1);
        if (progressBar.Value == progressBar.Maximum)
        {
            progressBar.Value = progressBar.Minimum;
        }
        if (activationResult.IsCompleted())
        {
            progressTimer.Enabled = false;
            progressBar.Value = progressBar.Minimum;
        }
    }

    private void okButton_Click(object sender, System.EventArgs e)
    {
        BeginEnd(ResultCode.Success);
    }

    private void showMoreInfo(object sender, System.EventArgs e)
    {
        BeginEnd(ResultCode.Incomplete);
    }

    protected internal override void OnActivationChanged(bool firstTime)
    {
        base.OnActivationChanged(firstTime);
        // Validation starts only on the first activation while the panel is visible, so later
        // activations don't start a second run.
        if (visible && firstTime)
        {
            StartValidation();
        }
    }
}
