/*
 * Shows the progress and outcome of a license validation run inside a hosted dialog view.
 * StartValidation begins an asynchronous validation through the host LicenseFeature2, keeps the
 * returned worker in activation, and registers ActivationStateChanged as its callback. That
 * callback either swaps in a close button on success, reveals a failure panel with retry and order
 * buttons, or asks the host to retry or stop. OnActivated starts validation when the toolbar flag
 * is set, button6 restarts it after a failure, and DestroyHandle cancels a worker that is still
 * running.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

internal sealed class ActivationDialog : ViewControl
{
	#region Constructors

	/// <summary>
	/// Initialization
	/// </summary>
	public ActivationDialog(LicenseFeature2 license, PropertyBag properties)
		: base((LicenseComponent)license)
	{
		InitializeComponent();
		this.properties = properties;

		// Setting the Marquee style can throw, so the catch falls back to a one-second timer that
		// steps the bar by hand through timer1_Tick.
		try
		{
			this.progressBar1.Style = ProgressBarStyle.Marquee;
		}
		catch
		{
			timer1 = new System.Windows.Forms.Timer();
			timer1.Interval = 1000;
			timer1.Tick += new EventHandler(this.timer1_Tick);
		}
		this.pictureBox1.Image = ImageResources.GetImage03();
	}

	#endregion // Constructor

	#region Methods

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing"></param>
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	/// <summary>
	/// Initialization
	/// </summary>
	private void InitializeComponent()
	{
		this.progressBar1 = new System.Windows.Forms.ProgressBar();
		this.lblActivation = new ShadowLabel();
		this.panel1 = new System.Windows.Forms.Panel();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		this.button2 = new ActionButton();
		this.lblMessage = new ShadowLabel();
		this.lblTimer3 = new ShadowLabel();
		this.panel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// progressBar1
		// 
		this.progressBar1.Location = new System.Drawing.Point(146, 160);
		this.progressBar1.Maximum = 10;
		this.progressBar1.Name = "progressBar1";
		this.progressBar1.Size = new System.Drawing.Size(392, 23);
		this.progressBar1.TabIndex = 0;
		// 
		// lblActivation
		// 
		this.lblActivation.AutoSize = true;
		this.lblActivation.BackColor = System.Drawing.Color.Transparent;
		this.lblActivation.Location = new System.Drawing.Point(147, 131);
		this.lblActivation.Name = "lblActivation";
		this.lblActivation.Size = new System.Drawing.Size(0, 13);
		this.lblActivation.TabIndex = 1;
		this.lblActivation.Alignment = LabelAlignment.Center;
		// 
		// panel1
		// 
		this.panel1.BackColor = System.Drawing.Color.Transparent;
		this.panel1.Controls.Add(this.pictureBox1);
		this.panel1.Controls.Add(this.button2);
		this.panel1.Controls.Add(this.lblMessage);
		this.panel1.Location = new System.Drawing.Point(146, 212);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(395, 116);
		this.panel1.TabIndex = 3;
		this.panel1.Visible = false;
		// 
		// pictureBox1
		// 
		this.pictureBox1.Location = new System.Drawing.Point(0, 0);
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.Size = new System.Drawing.Size(48, 48);
		this.pictureBox1.TabIndex = 6;
		this.pictureBox1.TabStop = false;
		// 
		// button2
		// 
		this.button2.Location = new System.Drawing.Point(297, 88);
		this.button2.Name = "button2";
		this.button2.Size = new System.Drawing.Size(95, 26);
		this.button2.TabIndex = 5;
		this.button2.Text = "OK";
		this.button2.Click += new System.EventHandler(this.button2_Click);
		// 
		// lblMessage
		// 
		this.lblMessage.Location = new System.Drawing.Point(54, 0);
		this.lblMessage.Name = "lblMessage";
		this.lblMessage.Size = new System.Drawing.Size(341, 72);
		this.lblMessage.TabIndex = 2;
		this.lblMessage.Text = "Unable to connect.  Some product features may not work.";
		this.lblMessage.Alignment = LabelAlignment.Center;
		// 
		// lblTimer3
		// 
		this.lblTimer3.AutoSize = true;
		this.lblTimer3.BackColor = System.Drawing.Color.Transparent;
		this.lblTimer3.Location = new System.Drawing.Point(147, 131);
		this.lblTimer3.Name = "lblTimer3";
		this.lblTimer3.Size = new System.Drawing.Size(126, 15);
		this.lblTimer3.TabIndex = 4;
		this.lblTimer3.Text = "Activation on progress";
		this.lblTimer3.Alignment = LabelAlignment.Center;
		this.lblTimer3.Visible = false;
		// 
		// ActiveLicenseForm
		// 
		this.Controls.Add(this.lblActivation);
		this.Controls.Add(this.lblTimer3);
		this.Controls.Add(this.panel1);
		this.Controls.Add(this.progressBar1);
		this.Name = "ActiveLicenseForm";
		this.panel1.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	/// <summary>
	/// Destroy handle.
	/// </summary>
	protected override void DestroyHandle()
	{
		base.DestroyHandle();

		// A worker that is still running is cancelled once the window handle is gone, so it is not
		// left working after the view has been torn down.
		if (activation != null && !activation.IsFinished()) activation.Cancel();
	}

	/// <summary>
	/// Starts the license validation.
	/// </summary>
	protected void StartValidation()
	{
		LicenseFeature2 license = GetHost() as LicenseFeature2;
		lblActivation.Text = ResourceFormatter.Format(StringTable.Get(-908928001));
		// The worker returned here is the one that every handler below checks through IsFinished,
		// GetResult and Cancel, so handlers that use it rely on this method having run.
		activation = license.BeginValidate(GetContext().GetLicense(), true, properties, new EventHandler(this.ActivationStateChanged));

		if (timer1 != null)
			timer1.Enabled = true;
	}

	/// <summary>
	/// Creates the dialog buttons.
	/// </summary>
	protected internal override void OnUnsupported()
	{
		if (GetShowToolbar())
			this.button1 = CreateButton("&Modify Activation...", 30);
		else
			this.button1 = CreateButton(StringTable.Get(-908935233), 30);

		button1.Click += new EventHandler(this.button1_Click);

		button6 = CreateButton("&Reseller Info...");
		button6.Click += new System.EventHandler(button6_Click);
		button6.Visible = !GetShowToolbar();

		button5 = CreateButton("&Order Info...");
		button5.Image = ImageResources.GetImage01();
		button5.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		button5.Click += new System.EventHandler(button5_Click);
		button5.Visible = !GetShowToolbar();

		// Escape is routed to the abort/modify button, and Enter to the reseller button.
		GetContext().CancelButton = button1;
		GetContext().AcceptButton = button6;
	}

	/// <summary>
	/// Handler for the end of the validation.
	/// </summary>
	private void ActivationStateChanged(object sender, System.EventArgs e)
	{
		// A callback that arrives after the view has been detached from its parent is ignored.
		if (this.Parent == null)
			return;
		// The Valid and failure branches touch controls, so they are marshalled onto the UI thread
		// with BeginInvoke, while the Retry and Canceled branches hand control straight to the
		// host through RequestAction.
		if (activation.GetResult() == ValidationResult.Valid)
			BeginInvoke(new MethodInvoker(this.ActivationSucceeded));
		else if (activation.GetResult() == ValidationResult.Retry)
			RequestAction(ResultCode.Retry);
		else if (activation.GetResult() == ValidationResult.Canceled)
			RequestAction(ResultCode.Incomplete);
		else
			BeginInvoke(new MethodInvoker(this.ActivationFailed));
	}

	/// <summary>
	/// Handles successful attempt to activate.
	/// </summary>
	private void ActivationSucceeded()
	{
		// The progress controls and the abort button are passed with Default before a single close
		// button is built, and that close button reports Success when clicked.
		AddControls((ControlGroup)TriBoolValue.Default, new Control[] { lblTimer3, progressBar1, button1, lblActivation });

		ResetLayout();

		Button buttonClose = CreateButton(StringTable.Get(-908935266));
		buttonClose.Click += new EventHandler(delegate(object o, EventArgs e) { RequestAction(ResultCode.Success); });
		GetContext().AcceptButton = buttonClose;
		buttonClose.Select();
	}

	/// <summary>
	/// Handles unsuccessful attempt to activate.
	/// </summary>
	private void ActivationFailed()
	{
		button1.Text = ResourceFormatter.Format(StringTable.Get(-908935233));
		// This reveals the failure panel and the retry and order buttons, and the Marquee
		// animation stops by switching the bar to Blocks.
		AddControls((ControlGroup)TriBoolValue.Yes, new Control[] { panel1, button6, button5 });
		button6.Select();
		progressBar1.Style = ProgressBarStyle.Blocks;
	}

	/// <summary>
	/// Restarts the validation.
	/// </summary>
	private void button6_Click(object sender, EventArgs e)
	{
		button1.Text = ResourceFormatter.Format("&Modify Activation...");
		// These are the same three controls that ActivationFailed passes with Yes, but here they
		// are passed with No before the animation resumes and validation reruns.
		AddControls((ControlGroup)TriBoolValue.No, new Control[] { panel1, button6, button5 });

		if (timer1 != null)
			timer1.Enabled = true;
		else
			progressBar1.Style = ProgressBarStyle.Marquee;

		StartValidation();
	}

	/// <summary>
	/// Shows the validation errors.
	/// </summary>
	private void button2_Click(object sender, EventArgs e)
	{
		// The status event lets an outside handler take over, and the built-in error dialog
		// listing the license info is shown only when nobody marks the event handled.
		PayloadEventArgs args = new PayloadEventArgs(GetHost().GetFeatureName(), Context.GetLicense(), Context.GetLicense().GetLicenseInfo());
		CachingLicenseProvider.RaiseStatus(args);

		if (args.IsHandled())
			return;

		ErrorList errors = new ErrorList(new ErrorRecord[] { Context.GetLicense().GetLicenseInfo() });
		NavigateNext(new DialogForm((string)null, (string)null, ResourceFormatter.Format(StringTable.Get(-908935278)), errors, true), null);
	}

	/// <summary>
	/// Aborts activation
	/// </summary>
	private void button1_Click(object sender, EventArgs e)
	{
		// Once the worker has finished, this button leaves the dialog as Incomplete, and while it
		// is still running the button cancels the worker instead.
		if (activation.IsFinished())
		{
			RequestAction(ResultCode.Incomplete);
			return;
		}

		activation.Cancel();
	}

	private void timer1_Tick(object sender, EventArgs e)
	{
		// With Maximum 10, the bar fills one step per tick and wraps to Minimum on reaching 10, so
		// one cycle takes ten seconds. It is reset and the timer stops as soon as the worker
		// finishes.
		progressBar1.Increment(1);
		if (progressBar1.Value == progressBar1.Maximum)
		{
			progressBar1.Value = progressBar1.Minimum;
		}

		if (activation.IsFinished())
		{
			timer1.Enabled = false;
			progressBar1.Value = progressBar1.Minimum;
		}
	}

	private void button5_Click(object sender, EventArgs e)
	{
		RequestAction(ResultCode.Incomplete);
	}

	protected internal override void OnActivated(bool active)
	{
		base.OnActivated(active);

		// Validation starts automatically only when the view becomes active and the toolbar flag
		// is set. Otherwise it starts through button6.
		if (ShowToolbar && active)
			StartValidation();
	}

	#endregion // Methods

	#region Fields

	private PropertyBag properties;
	/// <summary>
	/// This stays null until StartValidation runs.
	/// </summary>
	private ValidationWorker activation;
	/// <summary>
	/// This stays null unless the Marquee style failed in the constructor.
	/// </summary>
	private System.Windows.Forms.Timer timer1;
	private System.Windows.Forms.Button button1;
	private System.Windows.Forms.Button button5;
	private System.Windows.Forms.Button button6;
	private System.Windows.Forms.ProgressBar progressBar1;
	private ShadowLabel lblActivation;
	private System.Windows.Forms.Panel panel1;
	private ShadowLabel lblMessage;
	private System.Windows.Forms.Button button2;
	private System.Windows.Forms.PictureBox pictureBox1;
	private ShadowLabel lblTimer3;
	#endregion // Fields
}
