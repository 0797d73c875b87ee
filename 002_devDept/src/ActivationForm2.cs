/*
 * Runs a license validation in the background on a wizard page and changes the page to match the
 * result. OnActivated starts the validation through StartValidation when the toolbar is shown.
 * StartValidation stores the returned worker in m_activator and passes DoValidationResult as the
 * callback. That callback shows a success button, hands a result to the wizard, or shows the
 * safe-mode panel, whose retry button calls StartValidation again. OnUnsupported creates the
 * buttons, and the result and click handlers rely on it having run first. The progress bar runs as
 * a marquee, or a one-second timer steps it when that style can't be set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

internal sealed class ActivationForm2 : ViewControl
{
	/// <summary>
	/// Worker returned by BeginValidate; it stays null until StartValidation runs and is replaced
	/// on each retry.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ValidationWorker m_activator;
	/// <summary>
	/// Created only when the marquee style can't be set, so a non-null value is how other methods
	/// tell timer mode from marquee mode.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Timer _asynctimer;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Button _stoplink;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Button _okbutton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Button _continuebutton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.ProgressBar _activateprogress;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ShadowLabel _activatelabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Panel _continuepanel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ShadowLabel _continuelabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Button _detailsbutton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.PictureBox pictureBox1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ShadowLabel _watermarkLabel;

	public ActivationForm2(ActivationLicense activator)
		: base(activator)
	{
		InitializeComponent();
		// If setting Marquee throws, the catch falls back to a timer that steps the bar by hand.
		try
		{
			_activateprogress.Style = ProgressBarStyle.Marquee;
		}
		catch
		{
			_asynctimer = new System.Windows.Forms.Timer();
			_asynctimer.Interval = 1000;
			_asynctimer.Tick += asynctimer_Tick;
		}
		pictureBox1.Image = ImageResources.GetImage03();
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this._activateprogress = new System.Windows.Forms.ProgressBar();
		this._activatelabel = new ShadowLabel();
		this._continuepanel = new System.Windows.Forms.Panel();
		this.pictureBox1 = new System.Windows.Forms.PictureBox();
		this._detailsbutton = new ActionButton();
		this._continuelabel = new ShadowLabel();
		this._watermarkLabel = new ShadowLabel();
		this._continuepanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
		this.SuspendLayout();
		// 
		// _activateprogress
		// 
		this._activateprogress.Location = new System.Drawing.Point(146, 160);
		this._activateprogress.Maximum = 10;
		this._activateprogress.Name = "_activateprogress";
		this._activateprogress.Size = new System.Drawing.Size(392, 23);
		this._activateprogress.Scale(ScalingHolder.scalingSize);
		this._activateprogress.TabIndex = 0;
		// 
		// _activatelabel
		// 
		this._activatelabel.AutoSize = true;
		this._activatelabel.BackColor = System.Drawing.Color.Transparent;
		this._activatelabel.Location = new System.Drawing.Point(147, 131);
		this._activatelabel.Name = "_activatelabel";
		this._activatelabel.Size = new System.Drawing.Size(0, 13);
		this._activatelabel.TabIndex = 1;
		this._activatelabel.Alignment = TextColor.Normal;
		this._activatelabel.Scale(ScalingHolder.scalingSize);
		// 
		// _continuepanel
		// 
		this._continuepanel.BackColor = System.Drawing.Color.Transparent;
		this._continuepanel.Controls.Add(this.pictureBox1);
		this._continuepanel.Controls.Add(this._detailsbutton);
		this._continuepanel.Controls.Add(this._continuelabel);
		this._continuepanel.Location = new System.Drawing.Point(146, 212);
		this._continuepanel.Name = "_continuepanel";
		this._continuepanel.Size = new System.Drawing.Size(395, 116);
		this._continuepanel.TabIndex = 3;
		this._continuepanel.Scale(ScalingHolder.scalingSize);
		this._continuepanel.Visible = false;
		// 
		// pictureBox1
		// 
		this.pictureBox1.Location = new System.Drawing.Point(0, 0);
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.Size = new System.Drawing.Size(48, 48);
		this.pictureBox1.TabIndex = 6;
		this.pictureBox1.TabStop = false;
		// 
		// _detailsbutton
		// 
		this._detailsbutton.Location = new System.Drawing.Point(297, 88);
		this._detailsbutton.Name = "_detailsbutton";
		this._detailsbutton.Size = new System.Drawing.Size(95, 26);
		this._detailsbutton.TabIndex = 5;
		this._detailsbutton.Text = "Details >>";
		this._detailsbutton.Click += new System.EventHandler(detailsbutton_Click);
		this._detailsbutton.Scale(ScalingHolder.scalingSize);
		// 
		// _continuelabel
		// 
		this._continuelabel.Cursor = System.Windows.Forms.Cursors.Default;
		this._continuelabel.Location = new System.Drawing.Point(54, 0);
		this._continuelabel.Name = "_continuelabel";
		this._continuelabel.Size = new System.Drawing.Size(341, 72);
		this._continuelabel.TabIndex = 2;
		this._continuelabel.Text = "Due to a temporary error we can not verify your software license. Your software has been allowed to activate temporarily in safe mode.";
		this._continuelabel.Url = null;
		this._continuelabel.Alignment = TextColor.Normal;
		this._continuelabel.Scale(ScalingHolder.scalingSize);
		// 
		// _watermarklabel
		// 
		this._watermarkLabel.AutoSize = true;
		this._watermarkLabel.BackColor = System.Drawing.Color.Transparent;
		this._watermarkLabel.Location = new System.Drawing.Point(147, 131);
		this._watermarkLabel.Name = "_continuelabel";
		this._watermarkLabel.Size = new System.Drawing.Size(115, 15);
		this._watermarkLabel.TabIndex = 4;
		this._watermarkLabel.Text = "Continue in Demo";
		this._watermarkLabel.Alignment = TextColor.Normal;
		this._watermarkLabel.Visible = false;
		// 
		// ActivationForm2
		// 
		this.Controls.Add(this._watermarkLabel);
		this.Controls.Add(this._continuepanel);
		this.Controls.Add(this._activatelabel);
		this.Controls.Add(this._activateprogress);
		this.Name = "WatermarkActivationPage";
		this._continuepanel.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	protected override void DestroyHandle()
	{
		base.DestroyHandle();
		// If the handle is destroyed while validation is still running, the worker is cancelled
		// instead of being left to run on.
		if (m_activator != null && !m_activator.IsFinished())
		{
			m_activator.Cancel();
		}
	}

	protected void StartValidation()
	{
		ActivationLicense activator = GetHost() as ActivationLicense;
		_activatelabel.Text = ResourceFormatter.Format(StringTable.GetString(-908935319));
		// DoValidationResult is called when the worker completes; the worker replaces any previous
		// one in m_activator.
		this.m_activator = activator.BeginValidate(GetContext().GetProduct(), true, null, DoValidationResult);
		// Only timer mode needs starting here, because a marquee animates on its own.
		if (_asynctimer != null)
		{
			_asynctimer.Enabled = true;
		}
	}

	protected internal override void OnUnsupported()
	{
		if (GetShowToolbar())
		{
			// The label of the Cancel-role button depends on the toolbar mode.
			_continuebutton = CreateButton(StringTable.GetString(-908935351), 30);
		}
		else
		{
			_continuebutton = CreateButton(StringTable.GetString(-908935233), 30);
		}
		// The handler names don't match the field names: _okbutton retries through stoplink_Click
		// and _stoplink exits through exitbutton_Click.
		_continuebutton.Click += cancelbutton_Click;
		_okbutton = CreateButton(StringTable.GetString(-908935249));
		_okbutton.Click += stoplink_Click;
		// With the toolbar shown, the retry and exit buttons start hidden, and TempActivation
		// reveals them.
		_okbutton.Visible = !GetShowToolbar();
		_stoplink = CreateButton(StringTable.GetString(-908936851));
		_stoplink.Image = ImageResources.GetImage01();
		_stoplink.TextImageRelation = TextImageRelation.ImageBeforeText;
		_stoplink.Click += exitbutton_Click;
		_stoplink.Visible = !GetShowToolbar();
		GetContext().CancelButton = _continuebutton;
		GetContext().AcceptButton = _okbutton;
	}

	private void DoValidationResult(object sender, EventArgs e)
	{
		// A page already removed from its parent ignores the result.
		if (base.Parent == null)
		{
			return;
		}
		// Valid and the fallback case change controls and are posted to the page's thread with
		// BeginInvoke; Retry and Canceled pass a result straight to the wizard.
		switch (m_activator.GetResult())
		{
			case ZaltaVex.Licensing.v5.ValidationResult.Valid:
				BeginInvoke(new MethodInvoker(OfflineActivation));
				break;
			case ZaltaVex.Licensing.v5.ValidationResult.Retry:
				RequestAction(ResultCode.Retry);
				break;
			case ZaltaVex.Licensing.v5.ValidationResult.Canceled:
				RequestAction(ResultCode.Incomplete);
				break;
			// Any result other than the three above leads to the temporary safe-mode panel.
			default:
				BeginInvoke(new MethodInvoker(TempActivation));
				break;
		}
	}

	private void OfflineActivation()
	{
		// Passes the progress bar, label, watermark and continue button to AddControls with
		// ControlGroup.Toggle, then adds a button that reports Success and becomes the accept
		// button.
		AddControls(ControlGroup.Toggle, new Control[] { _watermarkLabel, _activateprogress, _continuebutton, _activatelabel });

		ResetLayout();
		System.Windows.Forms.Button button = CreateButton(StringTable.GetString(-908935266));
		button.Click += delegate
		{
			RequestAction(ResultCode.Success);
		};
		GetContext().AcceptButton = button;
		button.Select();
	}

	private void TempActivation()
	{
		// The continue button gets the same text OnUnsupported gives it when the toolbar is
		// hidden.
		_continuebutton.Text = ResourceFormatter.Format(StringTable.GetString(-908935233));
		AddControls(ControlGroup.Show, new Control[] { _continuepanel, _okbutton, _stoplink });
		_okbutton.Select();

		// The Blocks style stops the marquee animation, and stoplink_Click restores Marquee on
		// retry.
		_activateprogress.Style = ProgressBarStyle.Blocks;
	}

	private void stoplink_Click(object sender, EventArgs e)
	{
		// Undoes TempActivation: it restores the toolbar-mode cancel label, hides the panel and
		// both buttons, restarts the progress animation and starts a new validation.
		_continuebutton.Text = ResourceFormatter.Format(StringTable.GetString(-908935351));

		AddControls(ControlGroup.Hide, new Control[] { _continuepanel, _okbutton, _stoplink });

		// In timer mode Marquee can't be set, so the timer is restarted instead.
		if (_asynctimer != null)
		{
			_asynctimer.Enabled = true;
		}
		else
		{
			_activateprogress.Style = ProgressBarStyle.Marquee;
		}
		StartValidation();
	}

	private void detailsbutton_Click(object sender, EventArgs e)
	{
		// Raises a status event that carries the host's licenses, the product and its activation;
		// if a handler marks it handled, the built-in dialog is skipped.
		PayloadEventArgs args = new PayloadEventArgs(GetHost().GetLicenses(), Context.GetProduct(), Context.GetProduct().GetActivation());
		CachingLicenseProvider.RaiseStatus(args);
		if (args.IsHandled())
		{
			return;
		}
		ErrorList errors = new ErrorList(new ActivationToken[] { Context.GetProduct().GetActivation() });
		// Otherwise the wizard navigates to a dialog page that lists the product's single
		// activation in an ErrorList.
		NavigateNext(new DialogForm(null, null, ResourceFormatter.Format(StringTable.GetString(-908935278)), errors, true), null);
	}

	private void cancelbutton_Click(object sender, EventArgs e)
	{
		// Once the worker has finished, this button leaves the page; while it is still running,
		// the click only cancels it.
		if (m_activator.IsFinished())
		{
			RequestAction(ResultCode.Incomplete);
		}
		else
		{
			m_activator.Cancel();
		}
	}

	private void asynctimer_Tick(object sender, EventArgs e)
	{
		// Steps the bar one unit per tick and wraps it back to Minimum at Maximum, so with Maximum
		// 10 and a 1000 ms interval a full sweep takes about ten seconds.
		_activateprogress.Increment(1);
		if (_activateprogress.Value == _activateprogress.Maximum)
		{
			_activateprogress.Value = _activateprogress.Minimum;
		}
		// When the worker has finished, the timer stops itself and clears the bar, so the bar
		// moves only during a validation.
		if (m_activator.IsFinished())
		{
			_asynctimer.Enabled = false;

			_activateprogress.Value = _activateprogress.Minimum;
		}
	}

	private void exitbutton_Click(object sender, EventArgs e)
	{
		RequestAction(ResultCode.Incomplete);
	}

	protected internal override void OnActivated(bool visible)
	{
		base.OnActivated(visible);
		// Activation starts validation only when the toolbar is shown and the page is becoming
		// visible; within this class it otherwise starts only from stoplink_Click.
		if (ShowToolbar && visible)
		{
			StartValidation();
		}
	}
}
