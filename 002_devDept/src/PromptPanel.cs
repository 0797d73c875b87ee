/*
 * Shows a wizard page with either a configured image or the product name, description and version,
 * and builds its buttons when OnUnsupported runs. OnUnsupported can start a one-second countdown
 * that keeps OK and saving disabled. It also fills pnlProgressBars with a label and a usage bar
 * for each child license component. Each tick writes the remaining count back to the validator
 * settings, so a page shown again resumes from that count. Buttons route to RequestAction,
 * Navigate, NavigateNext or NavigateTo, and the result callbacks check CanContinue again before
 * enabling OK or completing.
 */
#pragma warning disable 109

using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class PromptPanel : PageBase {

	private TransparentPictureBox leftPictureBox;
	private ShadowLabel mainLabel;
	private ActionButton nextRightButton;
	private ShadowLabel valueLabel;
	private ShadowLabel subLabel;
	private TransparentPanel pnlProgressBars;
	private ShadowLabel messageLabel;
	private System.Windows.Forms.Timer autoCloseTimer;
	/// <summary>
	/// Seconds left in the countdown. It is set from settings or the configured delay and
	/// decremented by autoCloseTimer_Tick.
	/// </summary>
	private int remainingCloseTime;
	/// <summary>
	/// Created only in OnUnsupported; OnDownloadCompleted, the timer tick and OnPageKeyDown paths
	/// use it afterwards.
	/// </summary>
	private Button nextButton;


	public PromptPanel(LicensePromptComponent owner) : base(owner) {
		InitializeComponent();
	}
	/// <summary>
	/// Designer-only constructor; it skips InitializeComponent, so the child controls stay null.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public PromptPanel() : base(null) { }

	/// <summary>
	/// The timer is created in code rather than through a designer container, so it is disposed
	/// here explicitly.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (autoCloseTimer != null) autoCloseTimer.Dispose();
		base.Dispose(disposing);

	}

	#region DesignerCode
	private void InitializeComponent() {
		this.leftPictureBox = new TransparentPictureBox();
		this.mainLabel = new ShadowLabel();
		this.nextRightButton = new ActionButton();
		this.subLabel = new ShadowLabel();
		this.valueLabel = new ShadowLabel();
		this.pnlProgressBars = new TransparentPanel();
		this.messageLabel = new ShadowLabel();
		this.leftPanel.SuspendLayout();
		this.innerPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.leftPictureBox)).BeginInit();
		this.SuspendLayout();
		// 
		// leftPanel
		// 
		this.leftPanel.Controls.Add(this.pnlProgressBars);
		this.leftPanel.Controls.Add(this.nextRightButton);
		this.leftPanel.Location = new System.Drawing.Point(0, 0);
		this.leftPanel.Size = new System.Drawing.Size(170, 421);
		this.leftPanel.Controls.SetChildIndex(this.nextRightButton, 0);
		this.leftPanel.Controls.SetChildIndex(this.pnlProgressBars, 0);
		// 
		// innerPanel
		// 
		this.innerPanel.Controls.Add(this.messageLabel);
		this.innerPanel.Controls.Add(this.valueLabel);
		this.innerPanel.Controls.Add(this.subLabel);
		this.innerPanel.Controls.Add(this.mainLabel);
		this.innerPanel.Controls.Add(this.leftPictureBox);
		this.innerPanel.Location = new System.Drawing.Point(170, 0);
		this.innerPanel.Size = new System.Drawing.Size(514, 421);
		// 
		// leftPictureBox
		// 
		this.leftPictureBox.BackColor = System.Drawing.Color.Transparent;
		this.leftPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.leftPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
		this.leftPictureBox.Location = new System.Drawing.Point(0, 0);
		this.leftPictureBox.Name = "leftPictureBox";
		this.leftPictureBox.AlignBackgroundToForm = false;
		this.leftPictureBox.Size = new System.Drawing.Size(514, 421);
		this.leftPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		this.leftPictureBox.TabIndex = 0;
		this.leftPictureBox.TabStop = false;
		// 
		// mainLabel
		// 
		this.mainLabel.AutoEllipsis = true;
		this.mainLabel.Location = new System.Drawing.Point(40, 48);
		this.mainLabel.Name = "mainLabel";
		this.mainLabel.Size = new System.Drawing.Size(452, 87);
		this.mainLabel.TabIndex = 1;
		this.mainLabel.Text = "Dicom 2d Image";
		this.mainLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		this.mainLabel.Alignment = LabelAlignment.Right;
		// 
		// nextRightButton
		// 
		this.nextRightButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.nextRightButton.Location = new System.Drawing.Point(20, 364);
		this.nextRightButton.Name = "nextRightButton";
		this.nextRightButton.IsPrimary = false;
		this.nextRightButton.Size = new System.Drawing.Size(130, 23);
		this.nextRightButton.TabIndex = 3;
		this.nextRightButton.Text = "Close";
		this.nextRightButton.UseVisualStyleBackColor = false;
		this.nextRightButton.Click += new System.EventHandler(this.nextRightButton_Click);
		// 
		// subLabel
		// 
		this.subLabel.Location = new System.Drawing.Point(107, 135);
		this.subLabel.Name = "subLabel";
		this.subLabel.Size = new System.Drawing.Size(184, 39);
		this.subLabel.TabIndex = 3;
		this.subLabel.Text = "Invocation:";
		this.subLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		this.subLabel.Alignment = LabelAlignment.Center;
		// 
		// valueLabel
		// 
		this.valueLabel.Location = new System.Drawing.Point(107, 174);
		this.valueLabel.Name = "valueLabel";
		this.valueLabel.Size = new System.Drawing.Size(184, 23);
		this.valueLabel.TabIndex = 4;
		// 
		// pnlProgressBars
		// 
		this.pnlProgressBars.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
		this.pnlProgressBars.BackColor = System.Drawing.Color.Transparent;
		this.pnlProgressBars.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.pnlProgressBars.Location = new System.Drawing.Point(20, 141);
		this.pnlProgressBars.Name = "pnlProgressBars";
		this.pnlProgressBars.Size = new System.Drawing.Size(130, 217);
		this.pnlProgressBars.TabIndex = 4;
		// 
		// messageLabel
		// 
		this.messageLabel.Location = new System.Drawing.Point(19, 321);
		this.messageLabel.Name = "messageLabel";
		this.messageLabel.Size = new System.Drawing.Size(482, 84);
		this.messageLabel.TabIndex = 4;
		this.messageLabel.Text = "If the Thumbnail is not showing, double-click the generated image to show it in a" +
" new window.";
		this.messageLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		// 
		// Dicom2d
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.Name = "Dicom2d";
		this.leftPanel.ResumeLayout(false);
		this.innerPanel.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.leftPictureBox)).EndInit();
		this.ResumeLayout(false);


	}
	#endregion

	/// <summary>
	/// If an image loads, the text labels are hidden. Otherwise the picture box is hidden and the
	/// labels show the product's name, description and version.
	/// </summary>
	protected internal override void OnWorkspaceAttached(LicenseValidator validator) {
		base.OnWorkspaceAttached(validator);
		var owner = GetHost() as LicensePromptComponent;

		if (owner.GetSidebarImagePath() != null)
			SidebarImage = SupportUtilities.LoadImage(owner.GetSidebarImagePath(), validator);

		if (owner.GetImagePath() != null)
			leftPictureBox.Image = GetContext().ReplaceImage(SupportUtilities.LoadImage(owner.GetImagePath(), validator), leftPictureBox.Image);

		// Reached when no image path is configured or loading returned null.
		if (leftPictureBox.Image == null) {
			leftPictureBox.Visible = false;
			mainLabel.Text = validator.GetProperties().GetProductName();
			if (validator.GetProperties().GetDescription() != null)
				subLabel.Text = validator.GetProperties().GetDescription();
			else
				subLabel.Visible = false;
			// Builds the version line from string-table format text.
			valueLabel.Text = string.Format(StringTable.GetString(-908969894), ResourceFormatter.Format(StringTable.GetString(-908976507)), validator.GetProperties().GetVersion());
			return;
		}

		mainLabel.Visible = false;
		subLabel.Visible = false;
		valueLabel.Visible = false;
		messageLabel.Visible = false;
	}

	protected override void OnParentChanged(EventArgs e) {
		base.OnParentChanged(e);
		// Stops ticking once the page is detached; the count already saved in settings lets a
		// later showing resume.
		if (Parent == null && autoCloseTimer != null) autoCloseTimer.Stop();
	}
	
	protected internal override void OnUnsupported() {
		var cancelButton = CreateButton("Cancel", 30);
		cancelButton.Click += new EventHandler(cancelButton_Click);
		this.Context.CancelButton = cancelButton;

		nextButton = CreateButton("OK");

		nextButton.Click += new EventHandler((sender, ev) => { ConfirmAndComplete(); });

		this.Context.AcceptButton = nextButton;

		var owner = GetHost() as LicensePromptComponent;

		// The Activate button appears only when activation is allowed and a LicenseFeature2 exists
		// anywhere under the root. StartActivation looks up the same type.
		if (owner.IsActivationAllowed() && owner.GetRoot().GetComponents().Find(typeof(LicenseFeature2), true) != null) {
			var activateButton = CreateButton(StringTable.GetString(-908927328));
			activateButton.Click += new EventHandler(activateButton_Click);
		}

		// When CanContinue fails, OK stays disabled and no countdown starts. Otherwise a countdown
		// starts only for a positive delay.
		if (!owner.CanContinue(Context.GetValidator())) {
			nextButton.Enabled = false;
		}
		else if (owner.GetAutoCloseDelay() > 0) {
			// A count already stored in settings takes precedence over the configured delay. The
			// (int) cast below requires the stored value to be a boxed int.
			object countdown = Context.GetValidator().GetSettings()[StringTable.GetString(-908976412)];
			if (countdown == null)
				countdown = owner.GetAutoCloseDelay();

			// The timer and its Tick handler are set up once and reused on later calls, so the
			// handler is never attached twice.
			if (autoCloseTimer == null) {
				autoCloseTimer = new Timer();
				autoCloseTimer.Tick += new EventHandler(this.autoCloseTimer_Tick);
			}

			autoCloseTimer.Interval = 1000;
			remainingCloseTime = (int)countdown;
			autoCloseTimer.Start();
			nextButton.Enabled = false;
			SetAllowSave(false);
		}

		if (owner.GetValue() != null) {
			var diagnosticsButton = CreateButton(StringTable.GetString(-908924952));
			diagnosticsButton.Click += new EventHandler(diagnosticsButton_Click);
		}

		if (owner.GetLinkText() != null || owner.GetLinkPath() != null) {
			var reportButton = CreateButton(StringTable.GetString(-908976427));
			reportButton.Click += new EventHandler(reportButton_Click);
		}

		bool hasTrial = false;
		int top = 0;
		// Clearing first keeps a repeated call from stacking duplicate rows.
		pnlProgressBars.Controls.Clear();
		LicenseComponent[] children = GetHost().GetChildren().GetItems();
		if (children != null) {
			foreach (LicenseComponent child in children) {
				var info = (ILicenseInfo)child;
				int minimum, maximum, remaining;
				info.GetLimits(Context.GetValidator(), out minimum, out maximum, out remaining);
				string productCode = info.GetProductCode(Context.GetValidator());

				if (productCode != null) {
					var label = new ShadowLabel();
					label.Width = pnlProgressBars.Width;
					label.Top = top;
					// Fewer than four children get taller, centred rows: labels of 43 × the scale
					// height and 24px bars. Four or more get 30 × scale labels and 16px bars. The
					// count is children.Length, including children without a product code.
					if (children.Length < 4) {
						label.Height = Convert.ToInt32(43f * ScalingHolder.scalingSize.Height);
						label.Alignment = LabelAlignment.Center;
					}
					else {
						label.Height = Convert.ToInt32(30f * ScalingHolder.scalingSize.Height);
					}
					label.TextAlign = ContentAlignment.BottomLeft;
					label.Text = productCode;
					label.BackColor = Color.Transparent;
					pnlProgressBars.Controls.Add(label);
					// Rows stack downward with a 4px gap below each control.
					top = label.Bottom + 4;
					label.BringToFront();
				}

				// A bar is drawn only when remaining is non-negative and maximum is positive. With
				// minimum 0, maximum 30 and remaining 12, the range is 0..30 and the value is 18,
				// the amount used.
				if (remaining >= 0 && maximum > 0) {
					var progressBar = new ProgressBar();
					progressBar.Width = pnlProgressBars.Width;
					progressBar.Top = top;
					if (children.Length < 4)
						progressBar.Height = 24;
					else
						progressBar.Height = 16;
					progressBar.Minimum = 0;
					progressBar.Maximum = maximum - minimum;
					progressBar.Value = Math.Max(maximum - remaining, minimum);
					progressBar.Step = 1;
					progressBar.Style = ProgressBarStyle.Continuous;
					pnlProgressBars.Controls.Add(progressBar);
					top = progressBar.Bottom + 4;
					progressBar.BringToFront();
				}

				// OR-accumulates across children, so a single trial child is enough to show the
				// download button.
				hasTrial |= info.IsTrial();
			}
		}

		nextRightButton.Visible = hasTrial && !owner.IsDownloadHidden();

		nextButton.Focus();
	}

	/// <summary>
	/// Does nothing when there are no child items. Otherwise it navigates, and OnDownloadCompleted
	/// then decides whether OK becomes enabled.
	/// </summary>
	protected void RequestDownload() {
		LicenseComponent[] components = GetHost().GetChildren().GetItems(true);
		if (components == null || components.Length == 0)
			return;

		Navigate(StringTable.GetString(-908950592), new ResultCallback(OnDownloadCompleted));
	}

	/// <summary>
	/// Only Success triggers another CanContinue check; any other result leaves OK as it was.
	/// </summary>
	private void OnDownloadCompleted(ResultCode result) {
		if (result == ResultCode.Success)
			nextButton.Enabled = ((LicensePromptComponent)GetHost()).CanContinue(Context.GetValidator());
	}

	protected void SendReport() {
		var owner = GetHost() as LicensePromptComponent;
		if (owner.GetLinkText() == null && owner.GetLinkPath() == null)
			return;

		// With only a path, the resolved URI string becomes the dialog text and no URI is passed.
		// With link text, the text and the URI are passed separately.
		if (owner.GetLinkText() == null) {
			NavigateNext(new LinkDialog(SupportUtilities.BuildResourceUri(owner.GetLinkPath(), Context.GetValidator()).ToString(), null), null);
			return;
		}

		NavigateNext(new LinkDialog(owner.GetLinkText(), SupportUtilities.BuildResourceUri(owner.GetLinkPath(), Context.GetValidator())), null);
	}

	/// <summary>
	/// Clicking OK does nothing while CanContinue is false.
	/// </summary>
	protected void ConfirmAndComplete() {
		if (((LicensePromptComponent)GetHost()).CanContinue(Context.GetValidator()))
			RequestAction(ResultCode.Success);
	}

	protected void StartActivation() {
		var feature = GetHost().GetRoot().GetComponents().Find(typeof(LicenseFeature2), true) as LicenseFeature2;
		if (feature != null) {
			// NextAsDialog is set before NavigateTo so that the navigation sees it.
			NextAsDialog = true;
			NavigateTo(feature, null, new ResultCallback(OnActivationCompleted), true);
		}
	}

	/// <summary>
	/// Success and Retry are forwarded as results. Any other result leaves this page open.
	/// </summary>
	private void OnActivationCompleted(ResultCode result) {
		if (result == ResultCode.Success)
			RequestAction(ResultCode.Success);
		else if (result == ResultCode.Retry)
			RequestAction(ResultCode.Retry);
	}

	private void diagnosticsButton_Click(object sender, EventArgs e) {
		SendDiagnostics();
	}

	private void reportButton_Click(object sender, EventArgs e) {
		SendReport();
	}

	/// <summary>
	/// Each tick decrements the count, saves it, and shows it on OK. With a delay of 3, the ticks
	/// show 2 and then 1. At 0 the timer stops, OK is re-evaluated, its plain text is restored, and
	/// saving is allowed again.
	/// </summary>
	private void autoCloseTimer_Tick(object sender, EventArgs e) {
		remainingCloseTime--;

		Context.GetValidator().GetSettings()[StringTable.GetString(-908976412)] = remainingCloseTime;

		if (remainingCloseTime > 0) {
			nextButton.Text = string.Format(StringTable.GetString(-908950116), ResourceFormatter.Format(StringTable.GetString(-908927237)), remainingCloseTime);
		}
		else {
			autoCloseTimer.Stop();
			nextButton.Enabled = ((LicensePromptComponent)GetHost()).CanContinue(Context.GetValidator());
			nextButton.Text = ResourceFormatter.Format(StringTable.GetString(-908927237));
			SetAllowSave(true);
		}			
	}

	/// <summary>
	/// Cancel reports Failure to the host.
	/// </summary>
	private void cancelButton_Click(object sender, EventArgs e) {
		RequestAction(ResultCode.Failure);
	}

	private void nextRightButton_Click(object sender, EventArgs e) {
		RequestDownload();
	}

	private void activateButton_Click(object sender, EventArgs e) {
		StartActivation();
	}

	protected internal override void ApplyTheme() {
		base.ApplyTheme();

		// Alpha 128 makes the themed text colour about half transparent. It runs after
		// base.ApplyTheme so it adjusts the colour the theme just set.
		messageLabel.ForeColor = Color.FromArgb(128, messageLabel.ForeColor);
	}

	protected internal override void OnPageKeyDown(object sender, KeyEventArgs e) {
		// F6 runs the same download path as nextRightButton_Click, whether or not that button is
		// visible. The base handler still runs afterwards.
		if (e.KeyCode == Keys.F6) {
			e.Handled = true;
			nextRightButton_Click(nextRightButton, EventArgs.Empty);
		}

		base.OnPageKeyDown(sender, e);
	}



}
