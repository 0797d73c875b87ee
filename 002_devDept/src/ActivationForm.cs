/*
 * Runs a two-step deactivation of the hosted licence while a progress bar is shown, then swaps in
 * a result panel. When the page becomes active, OnActivated starts BeginDeactivate in the check
 * phase. mAsyncValidator_Recalculate receives each result and starts the commit phase after a
 * valid check. A valid commit hands over to Success, and any invalid result hands over to Failure,
 * both through Invoke. Those two lay out FeaturesPanel, add finish and copy or retry buttons, and
 * map the user's choice to RequestAction codes. mPhase and mValidator are the state shared between
 * the start call and the completion callback.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

internal sealed class ActivationForm : ViewControl
{
    /// <summary>
    /// Created only when the progress bar rejects Marquee style; otherwise it stays null, and
    /// OnUnsupported then has nothing to start.
    /// </summary>
    private System.Windows.Forms.Timer mMoveProgressBarTimer;
    private ShadowLabel LicenceStatusLabel;
    private ProgressBar LicenceProgressBar;
    private SkinnedPanel FeaturesPanel;
    private ShadowLabel ProductLabel;
    private TransparentPictureBox LicenceIconPictureBox;
    private ActionButton RetryButton;
    /// <summary>
    /// Which deactivation step the pending request belongs to; the callback reads it to decide
    /// whether to commit or finish.
    /// </summary>
    private DeactivationPhase mPhase;
    private ValidationWorker mValidator;

    public ActivationForm(ActivationLicense parent) : base(parent)
    {
        if (parent == null)
        {
            throw new ArgumentNullException(nameof(parent));
        }
        this.InitializeComponent();
        // Setting Marquee can throw; in that case a 500 ms timer steps the bar by hand instead,
        // and OnUnsupported enables it.
        try
        {
            this.LicenceProgressBar.Style = ProgressBarStyle.Marquee;
        }
        catch
        {
            this.mMoveProgressBarTimer = new System.Windows.Forms.Timer();
            this.mMoveProgressBarTimer.Interval = 500;
            this.mMoveProgressBarTimer.Tick += this.mMoveProgressBarTimer_Tick;
        }
    }

    /// <summary>
    /// The status label and progress bar start visible, while FeaturesPanel and RetryButton start
    /// hidden. ProductLabel's width is 400 divided by the horizontal scale factor, so at a factor
    /// of 1.25 it becomes 320.
    /// </summary>
    private void InitializeComponent()
    {
        this.LicenceStatusLabel = new ShadowLabel();
        this.LicenceProgressBar = new ProgressBar();
        this.FeaturesPanel = new SkinnedPanel();
        this.RetryButton = new ActionButton();
        this.ProductLabel = new ShadowLabel();
        this.LicenceIconPictureBox = new TransparentPictureBox();
        this.FeaturesPanel.SuspendLayout();
        ((ISupportInitialize)(this.LicenceIconPictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // LicenceStatusLabel
        // 
        this.LicenceStatusLabel.AutoSize = true;
        this.LicenceStatusLabel.Location = new System.Drawing.Point(115, 133);
        this.LicenceStatusLabel.Name = "LicenceStatusLabel";
        this.LicenceStatusLabel.Size = new System.Drawing.Size(131, 15);
        this.LicenceStatusLabel.TabIndex = 6;
        this.LicenceStatusLabel.Text = "Requesting remote licence...";
        this.LicenceStatusLabel.Alignment = LabelAlignment.Center;
        // 
        // LicenceProgressBar
        // 
        this.LicenceProgressBar.Location = new System.Drawing.Point(113, 159);
        this.LicenceProgressBar.Maximum = 10;
        this.LicenceProgressBar.Name = "LicenceProgressBar";
        this.LicenceProgressBar.Size = new System.Drawing.Size(465, 23);
        this.LicenceProgressBar.TabIndex = 5;
        // 
        // FeaturesPanel
        // 
        this.FeaturesPanel.BackColor = System.Drawing.Color.Transparent;
        this.FeaturesPanel.BackgroundImageLayout = ImageLayout.None;
        this.FeaturesPanel.Controls.Add(this.RetryButton);
        this.FeaturesPanel.Controls.Add(this.ProductLabel);
        this.FeaturesPanel.Controls.Add(this.LicenceIconPictureBox);
        this.FeaturesPanel.Location = new System.Drawing.Point(98, 120);
        this.FeaturesPanel.Name = "FeaturesPanel";
        this.FeaturesPanel.PaintParentBackground = true;
        this.FeaturesPanel.Size = new System.Drawing.Size(488, 165);
        this.FeaturesPanel.TabIndex = 9;
        this.FeaturesPanel.Visible = false;
        // 
        // RetryButton
        // 
        this.RetryButton.Location = new System.Drawing.Point(375, 122);
        this.RetryButton.Name = "RetryButton";
        this.RetryButton.IsPrimary = false;
        this.RetryButton.Size = new System.Drawing.Size(95, 26);
        this.RetryButton.TabIndex = 5;
        this.RetryButton.Text = "Retry";
        this.RetryButton.UseVisualStyleBackColor = false;
        this.RetryButton.Visible = false;
        this.RetryButton.Click += this.RetryButton_Click;
        // 
        // ProductLabel
        // 
        this.ProductLabel.Location = new System.Drawing.Point(70, 15);
        this.ProductLabel.Name = "ProductLabel";
        this.ProductLabel.Size = new Size((Int32)(400f / ScalingHolder.scalingSize.Width), 78);
        this.ProductLabel.TabIndex = 1;
        this.ProductLabel.Text = "Deactivate";
        this.ProductLabel.Aliases = new[] { "Segoe UI" };
        this.ProductLabel.Alignment = LabelAlignment.Center;
        // 
        // LicenceIconPictureBox
        // 
        this.LicenceIconPictureBox.BackColor = System.Drawing.Color.Transparent;
        this.LicenceIconPictureBox.BackgroundImageLayout = ImageLayout.None;
        this.LicenceIconPictureBox.Location = new System.Drawing.Point(15, 15);
        this.LicenceIconPictureBox.Name = "LicenceIconPictureBox";
        this.LicenceIconPictureBox.AlignBackgroundToForm = false;
        this.LicenceIconPictureBox.Size = new System.Drawing.Size(48, 48);
        this.LicenceIconPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        this.LicenceIconPictureBox.TabIndex = 0;
        this.LicenceIconPictureBox.TabStop = false;
        // 
        // DeactivationPage
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.Controls.Add(this.FeaturesPanel);
        this.Controls.Add(this.LicenceStatusLabel);
        this.Controls.Add(this.LicenceProgressBar);
        this.Name = "DeactivationPage";
        this.FeaturesPanel.ResumeLayout(false);
        ((ISupportInitialize)(this.LicenceIconPictureBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected internal override void OnWorkspaceAttached(LicenseValidator validator)
    {
        base.OnWorkspaceAttached(validator);
        this.LicenceIconPictureBox.Image = ImageResources.GetImage04();
    }

    protected internal override void OnUnsupported()
    {
        // Does nothing unless the toolbar is shown, and only has an effect when the timer fallback
        // was created.
        if (!this.ShowToolbar)
        {
            return;
        }
        if (this.mMoveProgressBarTimer != null)
        {
            this.mMoveProgressBarTimer.Enabled = true;
        }
    }

    protected internal override void OnActivated(bool active)
    {
        base.OnActivated(active);            
        if (!this.ShowToolbar || !active)
        {
            return;
        }
        var remoteValidationObject = this.GetHost() as ActivationLicense;
        // Without stored credentials or an active licence the page reports Failure at once, and no
        // request is started.
        if (!remoteValidationObject.HasCredentials() || !remoteValidationObject.GetIsActive())
        {
            this.RequestAction(ResultCode.Failure);
            return;
        }
        lock (this)
        {
            this.mPhase = DeactivationPhase.CheckPermission;
            // Starts the first step; its completion arrives in mAsyncValidator_Recalculate, which
            // relies on mPhase having been set before this call.
            this.mValidator = remoteValidationObject.BeginDeactivate(AppContext.GetValidator(), true, DeactivationPhase.CheckPermission, this.mAsyncValidator_Recalculate);
        }
    }

    /// <summary>
    /// Adds one centred label under ProductLabel showing the validator's code for the element. It
    /// does nothing if a control tagged with that element already exists, so repeated calls add the
    /// label only once, and each added label grows the panel by 29 pixels.
    /// </summary>
    private void AddFeatureLabel(ActivationLicense element)
    {
        foreach (Control control in this.FeaturesPanel.Controls)
        {
            if (control.Tag as LicenseComponent == element)
            {
                return;
            }
        }
        Int32 top = this.ProductLabel.Bottom + 8;
        {
            String text = AppContext.GetValidator().CreateCode(element);
            Label label = new Label();
            label.Font = new System.Drawing.Font("Segoe UI", 12F);
            label.ForeColor = this.GetThemeColor(Color.Black, "ContractsType", new[] { "Segoe UI" });
            label.SetBounds(16, top, (Int32)(433f * ScalingHolder.scalingSize.Width), (Int32)(33f * ScalingHolder.scalingSize.Height));
            label.BackColor = Color.Transparent;
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Tag = element;
            top = label.Bottom + 8;
            this.FeaturesPanel.Controls.Add(label);
            this.FeaturesPanel.Height += 29;
        }
    }

    private void mAsyncValidator_Recalculate(Object sender, EventArgs e)
    {
        // Any result other than Valid, in either step, ends in Failure; Invoke runs it on the
        // control's UI thread because it changes controls.
        ValidationResult result = (sender as ValidationWorker).GetResult();
        if (result != ValidationResult.Valid)
        {
            this.Invoke(new MethodInvoker(this.Failure));
            return;
        }
        // A valid check moves to Commit and starts the second request with this same callback; a
        // valid commit ends in Success.
        if (this.mPhase == DeactivationPhase.CheckPermission)
        {
            this.mPhase = DeactivationPhase.Commit;
            this.mValidator = ((ActivationLicense)(this.GetHost())).BeginDeactivate(AppContext.GetValidator(), true, this.mPhase, mAsyncValidator_Recalculate);
        }
        else
        {
            this.Invoke(new MethodInvoker(this.Success));
        }
    }

    private void mMoveProgressBarTimer_Tick(Object sender, EventArgs e)
    {
        // With Maximum 10 and Minimum 0, the bar shows 1 to 9 and wraps to 0 on the tenth tick, so
        // at 500 ms one sweep takes five seconds.
        this.LicenceProgressBar.Increment(1);
        if (LicenceProgressBar.Value >= LicenceProgressBar.Maximum)
        {
            LicenceProgressBar.Value = LicenceProgressBar.Minimum;
        }
    }

    private void Failure()
    {
        this.ProductLabel.Text = ResourceFormatter.Format("License_FailureText", Array.Empty<Object>());
        this.LicenceIconPictureBox.Image = ImageResources.GetImage03();
        // Centres the panel vertically using its scaled height: with a parent 400 high, a panel
        // 165 high and a scale of 1, Top is (400 - 165) / 2 = 117.
        this.FeaturesPanel.Top = (this.Parent.Height - (Int32)(this.FeaturesPanel.Height * ScalingHolder.scalingSize.Height)) / 2;
        // Places the retry button 24 scaled pixels above the panel's bottom edge, allowing for the
        // button's own scaled height.
        this.RetryButton.Top = (this.FeaturesPanel.Height - (Int32)(this.RetryButton.Height * ScalingHolder.scalingSize.Height) - ((Int32)(24 * ScalingHolder.scalingSize.Height)));
        this.AddControls(ControlGroup.Default, new Control[] { this.FeaturesPanel, this.LicenceProgressBar, this.LicenceStatusLabel, this.RetryButton });
        this.ResetLayout();
        // Finishing after a failure reports Cancelled, not Failure.
        this.CreateButton("finish").Click += (Object sender, EventArgs e1) => this.RequestAction(ResultCode.Cancelled);
    }

    private void RetryButton_Click(Object sender, EventArgs e)
    {
        // Status listeners get the validator's owner and last error first; only when none marks
        // the event handled does the page open an error dialog with the failure text.
        PayloadEventArgs args = new PayloadEventArgs(AppContext.GetValidator().GetOwner(), AppContext.GetValidator(), AppContext.GetValidator().GetLastError());
        CachingLicenseProvider.RaiseStatus(args);
        if (!args.IsHandled())
        {
            this.NavigateNext(new DialogForm((String)null, (String)null, this.ProductLabel.Text, new ErrorList(new ValidationError[] { AppContext.GetValidator().GetLastError() }), true), new ResultCallback(this.RetryDialog_Closed));
        }
    }

    private void RetryDialog_Closed(ResultCode result)
    {
        // The dialog's result is ignored; closing it always cancels the page.
        this.RequestAction(ResultCode.Cancelled);
    }

    private void Success()
    {
        // Scales the designer height once, then centres the panel before AddFeatureLabel adds its
        // own 29 pixels.
        this.FeaturesPanel.Height = (Int32)(this.FeaturesPanel.Height * ScalingHolder.scalingSize.Height);
        this.FeaturesPanel.Top = (this.Parent.Height - this.FeaturesPanel.Height) / 2;
        this.AddFeatureLabel(this.GetHost() as ActivationLicense);
        this.AddControls(ControlGroup.Default, new Control[] { this.FeaturesPanel, this.LicenceProgressBar, this.LicenceStatusLabel });
        this.ResetLayout();
        // The finish button becomes the accept button and takes focus, so Enter completes with
        // Success.
        Button closeButton = this.CreateButton("finish");
        closeButton.Click += ((Object sender, EventArgs e) => this.RequestAction(ResultCode.Success));
        this.GetContext().AcceptButton = closeButton;
        closeButton.Select();
        this.CreateButton("copy").Click += ((Object sender, EventArgs e) =>
        {
            try
            {
                // Copies the same code text that AddFeatureLabel shows, followed by a line break;
                // clipboard or message failures are logged instead of escaping the click handler.
                System.Text.StringBuilder data = new System.Text.StringBuilder();
                data.AppendLine(AppContext.GetValidator().CreateCode(this.GetHost() as ActivationLicense));
                ClipboardHelper.SetData(System.Windows.Forms.DataFormats.Text, data.ToString());
                this.ShowMessage("Copy Successful!", "The results were successfully copied to the clipboard.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ex);
            }
        });
    }
}
