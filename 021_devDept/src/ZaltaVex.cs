/*
 * Runs a two-step license deactivation in the background and then shows either a failure panel or
 * the resulting activation code. FocusDefaultButton checks the model license and starts
 * BeginDeactivate in the CheckPermission phase. OnDeactivationCompleted is the callback for both
 * steps: after a Valid CheckPermission result it starts the Commit phase, and after Commit it
 * moves to the UI thread with Invoke to show success or failure. The deactivationPhase field is
 * shared between these calls and decides which step a completion belongs to. The OK, copy and
 * report buttons then end the page through SetAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class DeactivationForm : ThemedUserControl
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Timer progressTimer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private DropShadowLabel processingLabel;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ProgressBar progressBar;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private SkinnedPanel errorPanel;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private DropShadowLabel errorLabel;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private IconBox errorIcon;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ActionButton reportButton;

	/// <summary>
	/// Tells OnDeactivationCompleted whether the step that just finished was CheckPermission, which
	/// means Commit must follow, or Commit, which means the flow is finished.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ZaltaVex.Licensing.v5.DeactivationPhase deactivationPhase;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ValidationWorker deactivationTask;

	/// <summary>
	/// The base constructor receives the cast license before the null check below runs.
	/// </summary>
	public DeactivationForm(LicenseItem a) : base((LicenseComponent2) a)
	{
		if (a == null)
		{
			throw new System.ArgumentNullException("info");
		}
		InitializeComponent();
		// If Marquee is rejected, a 500 ms timer is built to step the bar by hand; it is not
		// started here but in OnNotSupported.
		try
		{
			progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
		}
		catch
		{
			progressTimer = new System.Windows.Forms.Timer();
			progressTimer.Interval = 500;
			progressTimer.Tick += new System.EventHandler(OnTimerTick);
		}
	}

	private void InitializeComponent()
	{
		this.processingLabel = new DropShadowLabel();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.errorPanel = new SkinnedPanel();
		this.reportButton = new ActionButton();
		this.errorLabel = new DropShadowLabel();
		this.errorIcon = new IconBox();
		this.errorPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.errorIcon)).BeginInit();
		this.SuspendLayout();
		this.processingLabel.AutoSize = true;
		this.processingLabel.Location = new System.Drawing.Point(115, 133);
		this.processingLabel.Name = "label1";
		this.processingLabel.Size = new System.Drawing.Size(131, 15);
		this.processingLabel.TabIndex = 6;
		this.processingLabel.Text = "Processing, please wait...";
		this.processingLabel.ShadowStyle = TextShadowStyle.Soft;
		this.progressBar.Location = new System.Drawing.Point(113, 159);
		this.progressBar.Maximum = 10;
		this.progressBar.Name = "progressBar1";
		this.progressBar.Size = new System.Drawing.Size(465, 23);
		this.progressBar.TabIndex = 5;
		this.errorPanel.BackColor = System.Drawing.Color.Transparent;
		this.errorPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.errorPanel.Controls.Add(this.reportButton);
		this.errorPanel.Controls.Add(this.errorLabel);
		this.errorPanel.Controls.Add(this.errorIcon);
		this.errorPanel.Location = new System.Drawing.Point(98, 120);
		this.errorPanel.Name = "shapedPanel3";
		this.errorPanel.DrawBorder = true;
		this.errorPanel.Size = new System.Drawing.Size(488, 165);
		this.errorPanel.TabIndex = 9;
		this.errorPanel.Visible = false;
		this.reportButton.Location = new System.Drawing.Point(375, 122);
		this.reportButton.Name = "shapedButton2";
		this.reportButton.IsPrimary = false;
		this.reportButton.Size = new System.Drawing.Size(95, 26);
		this.reportButton.TabIndex = 5;
		this.reportButton.Text = "Copy to clipboard";
		this.reportButton.UseVisualStyleBackColor = false;
		this.reportButton.Visible = false;
		this.reportButton.Click += new System.EventHandler(this.OnReportClick);
		this.errorLabel.Location = new System.Drawing.Point(70, 15);
		this.errorLabel.Name = "shapedLabel1";
		this.errorLabel.Size = new System.Drawing.Size((int) (400f / ScaleHelper.ScalingLevel.Width), 78);
		this.errorLabel.TabIndex = 1;
		this.errorLabel.Text = "{error}";
		this.errorLabel.ColorKeys = new string[] {""};
		this.errorLabel.ShadowStyle = TextShadowStyle.Soft;
		this.errorIcon.BackColor = System.Drawing.Color.Transparent;
		this.errorIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.errorIcon.Location = new System.Drawing.Point(15, 15);
		this.errorIcon.Name = "error";
		this.errorIcon.ShowShadow = false;
		this.errorIcon.Size = new System.Drawing.Size(48, 48);
		this.errorIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		this.errorIcon.TabIndex = 0;
		this.errorIcon.TabStop = false;
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.Controls.Add(this.errorPanel);
		this.Controls.Add(this.processingLabel);
		this.Controls.Add(this.progressBar);
		this.Name = "Status";
		this.errorPanel.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize) (this.errorIcon)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	protected internal override void OnLoadRequested(LicenseSession a)
	{
		base.OnLoadRequested(a);
		this.errorIcon.Image = ImageResources.LoadImage04();
	}

	protected internal override void OnNotSupported()
	{
		// The fallback timer starts only while the footer is shown and only if the constructor
		// created it.
		if (!this.FooterShown)
		{
			return;
		}
		if (progressTimer != null)
		{
			progressTimer.Enabled = true;
		}
	}

	protected internal override void FocusDefaultButton(bool a)
	{
		base.FocusDefaultButton(a);
		if (!this.FooterShown || !a)
		{
			return;
		}
		// The model is expected to be a LicenseItem. If it is not, the cast yields null and
		// the next line throws.
		LicenseItem license = GetModel() as LicenseItem;
		// A license with no limit, or one not activated, fails at once without starting any
		// deactivation.
		if (!license.HasAnyLimit() || !license.GetIsActivated())
		{
			SetAction(ResultCode.Failure);
			return;
		}
		lock (this)
		{
			// The phase is set before BeginDeactivate so the first completion is read as
			// CheckPermission.
			deactivationPhase = ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission;
			deactivationTask = license.BeginDeactivate(Session.GetValidator(), true, ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission, new System.EventHandler(OnDeactivationCompleted));
		}
	}

	/// <summary>
	/// Adds one centred label with the generated code under the error text, tagged with the license
	/// so a second call for the same license returns early. Each added label makes the panel 29 px
	/// taller.
	/// </summary>
	private void AddActivationCode(LicenseItem a)
	{
		System.Windows.Forms.Label label = null;
		foreach (object control in this.errorPanel.Controls)
		{
			if ((object) ((control as System.Windows.Forms.Control).Tag as LicenseComponent2) == (object) a)
			{
				return;
			}
		}
		// With the designer layout, errorLabel.Bottom is 15 + 78 = 93, so the label starts at 101.
		int top = this.errorLabel.Bottom + 8;
		string code = Session.GetValidator().GenerateActivationCode(a);
		label = new System.Windows.Forms.Label();
		label.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular);
		label.ForeColor = GetThemeColor(System.Drawing.Color.Black, "ForeColor", new string[] {""});
		label.SetBounds(16, top, (int) (433f * ScaleHelper.ScalingLevel.Width), (int) (33f * ScaleHelper.ScalingLevel.Height));
		label.BackColor = System.Drawing.Color.Transparent;
		label.Text = code;
		label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		label.Tag = a;
		top = label.Bottom + 8;
		this.errorPanel.Controls.Add(label);
		this.errorPanel.Height += 29;
	}

	private void OnDeactivationCompleted(object sender, System.EventArgs e)
	{
		ValidationWorker task = sender as ValidationWorker;
		// Any result other than Valid, in either phase, ends the flow on the failure panel.
		if (task.WaitForResult() != ZaltaVex.Licensing.v5.ValidationResult.Valid)
		{
			this.Invoke(new System.Windows.Forms.MethodInvoker(this.ShowFailure));
			return;
		}
		// A Valid CheckPermission result starts Commit with the same handler; a Valid Commit
		// result shows success.
		if (deactivationPhase == ZaltaVex.Licensing.v5.DeactivationPhase.CheckPermission)
		{
			deactivationPhase = ZaltaVex.Licensing.v5.DeactivationPhase.Commit;
			deactivationTask = ((LicenseItem) GetModel()).BeginDeactivate(Session.GetValidator(), true, deactivationPhase, new System.EventHandler(OnDeactivationCompleted));
			return;
		}
		this.Invoke(new System.Windows.Forms.MethodInvoker(this.ShowSuccess));
	}

	/// <summary>
	/// With Maximum 10 and the default Minimum of 0, the bar wraps after 10 ticks, which is 5
	/// seconds at 500 ms.
	/// </summary>
	private void OnTimerTick(object sender, System.EventArgs e)
	{
		this.progressBar.Increment(1);
		if (this.progressBar.Value >= this.progressBar.Maximum)
		{
			this.progressBar.Value = this.progressBar.Minimum;
		}
	}

	private void ShowFailure()
	{
		this.errorLabel.Text = Translator.Translate("licenseValidationFailedTx", new object[0]);
		this.errorIcon.Image = ImageResources.LoadImage03();
		// Centres the panel using its scaled height; with a parent 400 high, a panel 165 high and
		// scaling 1.0, Top is 117.
		this.errorPanel.Top = (this.Parent.Height - (int) (this.errorPanel.Height * ScaleHelper.ScalingLevel.Height)) / 2;
		// Places the button 24 scaled pixels above the panel bottom; with a panel 165 high and a
		// button 26 high, Top is 115.
		this.reportButton.Top = this.errorPanel.Height - (int) (this.reportButton.Height * ScaleHelper.ScalingLevel.Height) - (int) (24f * ScaleHelper.ScalingLevel.Height);
		this.AddItems(ControlState.Default, new System.Windows.Forms.Control[] {this.errorPanel, this.progressBar, this.processingLabel, this.reportButton});
		this.ResetPage();
		// OK on the failure page ends with Canceled.
		this.CreateButton("okButton").Click += new System.EventHandler(this.OnFailureOkClick);
	}

	private void OnFailureOkClick(object sender, System.EventArgs e)
	{
		SetAction(ResultCode.Canceled);
	}

	private void ShowSuccess()
	{
		// The panel height is scaled before it is centred; AddActivationCode then adds 29 px after
		// the centring.
		this.errorPanel.Height = (int) (this.errorPanel.Height * ScaleHelper.ScalingLevel.Height);
		this.errorPanel.Top = (this.Parent.Height - this.errorPanel.Height) / 2;
		this.AddActivationCode(GetModel() as LicenseItem);
		this.AddItems(ControlState.Default, new System.Windows.Forms.Control[] {this.errorPanel, this.progressBar, this.processingLabel});
		this.ResetPage();
		System.Windows.Forms.Button okButton = this.CreateButton("okButton");
		okButton.Click += new System.EventHandler(this.OnOkClick);
		// Making OK the accept button and selecting it lets Enter finish with Success.
		this.GetSession().AcceptButton = okButton;
		okButton.Select();
		this.CreateButton("copy").Click += new System.EventHandler(this.OnCopyClick);
	}

	private void OnCopyClick(object sender, System.EventArgs e)
	{
		try
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			// The code is generated again here instead of being read from the label; any exception
			// is shown by MessageDialog.ShowError.
			builder.AppendLine(Session.GetValidator().GenerateActivationCode(GetModel() as LicenseItem));
			ClipboardHelper.SetData(System.Windows.Forms.DataFormats.Text, builder.ToString());
			this.ShowMessage("licenseInfoCopiedToClipboard", "copy", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
		}
		catch (System.Exception ex)
		{
			MessageDialog.ShowError(ex);
		}
	}

	private void OnOkClick(object sender, System.EventArgs e)
	{
		SetAction(ResultCode.Success);
	}

	private void OnReportClick(object sender, System.EventArgs e)
	{
		// Listeners registered with ContextRegistry get the first chance to handle the report.
		// Only if none marks the args handled does the page switch to ErrorReportDialog with the
		// error text and the last validation record, and OnReportClosed then ends with Canceled.
		ResultArgs args = new ResultArgs(Session.GetValidator().GetActiveComponent(), Session.GetValidator(), Session.GetValidator().GetLastValidation());
		ContextRegistry.Notify(args);
		if (!args.IsHandled())
		{
			SwitchTo(new ErrorReportDialog(null, null, this.errorLabel.Text, new DiagnosticList(new ValidationRecord[] {Session.GetValidator().GetLastValidation()}), true), new ResultCallback(this.OnReportClosed));
			return;
		}
	}

	private void OnReportClosed(ResultCode a)
	{
		this.SetAction(ResultCode.Canceled);
	}
}
