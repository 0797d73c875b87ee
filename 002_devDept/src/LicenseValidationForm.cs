/*
 * Shows a license-check view for a set of license components and runs one background validation
 * per component. It then switches the view between a waiting layout, a valid layout and an invalid
 * layout according to the results. The constructor stores the components and sets
 * renewalRequested, which picks the message texts. RefreshValidation fills the workers array, and
 * every worker reports to OnWorkerCompleted. That handler does nothing until no validator is still
 * running, then requests an action or queues a layout change. The workers array is shared by the
 * timer, the click handlers and DestroyHandle.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

internal sealed class LicenseValidationForm : ViewControl
{
  /// <summary>
  /// Index-aligned with components; null until RefreshValidation first runs, and a slot stays null
  /// when its component's GetRevision() count is zero.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private LicenseValidationForm.ValidationWorker[] workers;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private LicenseComponent[] components;
  /// <summary>
  /// Non-null only when setting the Marquee style failed in the constructor; in that case the bar
  /// is stepped by hand in OnTimerTick.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Timer progressTimer;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Button activateButton;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Button infoButton;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Button laterButton;
  /// <summary>
  /// True only when every component passes the check in the constructor; with an empty array it
  /// stays true.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool renewalRequested;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ProgressBar progressBar;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ShadowLabel messageLabel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Panel instructionsPanel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ShadowLabel instructionsLabel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private Button remindButton;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private PictureBox iconPictureBox;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ShadowLabel loadingLabel;

  public LicenseValidationForm(LicenseComponent[] licenseComponents)
    : base((LicenseComponent) null)
  {
    this.InitializeComponent();
    // If assigning Marquee throws, a one-second timer is created but not enabled; OnUnsupported
    // and OnLaterClick enable it later.
    try
    {
      this.progressBar.Style = ProgressBarStyle.Marquee;
    }
    catch
    {
      this.progressTimer = new Timer();
      this.progressTimer.Interval = 1000;
      this.progressTimer.Tick += new EventHandler(this.OnTimerTick);
    }
    this.iconPictureBox.Image = ImageResources.GetImage03();
    this.components = licenseComponents;
    this.renewalRequested = true;
    // With three components where the second fails the check, the loop stops at the second one and
    // the flag ends up false.
    foreach (LicenseComponent component in licenseComponents)
    {
      if (!((ILicenseInfo) (object) component).__n530b4dece885e2753a6eed7c())
      {
        this.renewalRequested = false;
        break;
      }
    }
  }

  protected override void Dispose(bool disposing) => base.Dispose(disposing);

  private void InitializeComponent()
  {
    this.progressBar = new ProgressBar();
    this.messageLabel = new ShadowLabel();
    this.instructionsPanel = new Panel();
    this.iconPictureBox = new PictureBox();
    this.remindButton = (Button) new ActionButton();
    this.instructionsLabel = new ShadowLabel();
    this.loadingLabel = new ShadowLabel();
    this.instructionsPanel.SuspendLayout();
    this.SuspendLayout();
    this.progressBar.Location = new Point(146, 160);
    this.progressBar.Maximum = 10;
    this.progressBar.Name = "rql";
    this.progressBar.Size = new Size(392, 23);
    this.progressBar.TabIndex = 0;
    this.messageLabel.AutoSize = true;
    this.messageLabel.Location = new Point(143, 131);
    this.messageLabel.Name = "rqm";
    this.messageLabel.Size = new Size(4, 17);
    this.messageLabel.TabIndex = 1;
    this.messageLabel.Alignment = (dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd) 2;
    this.messageLabel.BackColor = Color.Transparent;
    this.instructionsPanel.BackColor = Color.Transparent;
    this.instructionsPanel.Controls.Add((Control) this.iconPictureBox);
    this.instructionsPanel.Controls.Add((Control) this.remindButton);
    this.instructionsPanel.Controls.Add((Control) this.instructionsLabel);
    this.instructionsPanel.Location = new Point(146, 212);
    this.instructionsPanel.Name = "rqn";
    this.instructionsPanel.Size = new Size(395, 116);
    this.instructionsPanel.TabIndex = 3;
    this.instructionsPanel.Visible = false;
    this.iconPictureBox.Location = new Point(0, 0);
    this.iconPictureBox.Name = "rqq";
    this.iconPictureBox.Size = new Size(48, 48);
    this.iconPictureBox.TabIndex = 6;
    this.iconPictureBox.TabStop = false;
    this.remindButton.Location = new Point(297, 88);
    this.remindButton.Name = "rqp";
    this.remindButton.Size = new Size(95, 26);
    this.remindButton.TabIndex = 5;
    this.remindButton.Text = "Remind me later";
    this.remindButton.Click += new EventHandler(this.OnRemindClick);
    this.instructionsLabel.Location = new Point(54, 0);
    this.instructionsLabel.Name = "rqo";
    this.instructionsLabel.Size = new Size(341, 72);
    this.instructionsLabel.TabIndex = 2;
    this.instructionsLabel.Alignment = (dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd) 2;
    this.loadingLabel.AutoSize = true;
    this.loadingLabel.Location = new Point(144, 131);
    this.loadingLabel.Name = "rqr";
    this.loadingLabel.Size = new Size(122, 17);
    this.loadingLabel.TabIndex = 4;
    this.loadingLabel.Text = "Loading license... ";
    this.loadingLabel.Alignment = (dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd) 2;
    this.loadingLabel.Visible = false;
    this.loadingLabel.BackColor = Color.Transparent;
    this.loadingLabel.Scale(ScalingHolder.scalingSize);
    this.Controls.Add((Control) this.loadingLabel);
    this.Controls.Add((Control) this.instructionsPanel);
    this.Controls.Add((Control) this.messageLabel);
    this.Controls.Add((Control) this.progressBar);
    this.Name = "MainUILicenseCheckFormFloating";
    this.instructionsPanel.ResumeLayout(false);
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  /// <summary>
  /// Runs after the base handle is destroyed and cancels only validators that have not finished
  /// yet.
  /// </summary>
  protected override void DestroyHandle()
  {
    base.DestroyHandle();
    if (this.workers == null)
      return;
    foreach (LicenseValidationForm.ValidationWorker worker in this.workers)
    {
      if (worker.Validator != null && !worker.Validator.IsFinished())
        worker.Validator.Cancel();
    }
  }

  public void RefreshValidation()
  {
    this.messageLabel.Text = ResourceFormatter.vmg(this.renewalRequested ? "An error occurred while retrieving new licensing instructions.\r\nPlease contact support@jalvidex.com for assistance with licensing this product." : "The evaluation period for this particular software is over, and full commercial licenses for this software are required. Follow the instructions below; fetching new licensing instructions may take a couple of seconds.", Array.Empty<object>());
    // The array is sized once from components and reused on later calls, so each slot keeps its
    // earlier worker.
    if (this.workers == null)
      this.workers = new LicenseValidationForm.ValidationWorker[this.components.Length];
    for (int index = 0; index < this.components.Length; ++index)
    {
      // A worker is replaced only if the component has a nonzero revision count and its slot is
      // empty, has no validator, or finished with a result other than Valid or Retry. Workers that
      // are still running or that ended Valid or Retry are left alone, so repeated calls do not
      // restart them.
      if (((object) this.components[index] as ILicenseInfo).GetRevision().Count != 0 && (this.workers[index] == null || this.workers[index].Validator == null || this.workers[index].Validator.IsFinished() && this.workers[index].Result != ValidationResult.Valid && this.workers[index].Result != ValidationResult.Retry))
        this.workers[index] = new LicenseValidationForm.ValidationWorker((ILicenseInfo) (object) this.components[index], this.Context.zhq(), new EventHandler(this.OnWorkerCompleted));
    }
  }

  /// <summary>
  /// Starts the fallback animation if one exists and builds the action buttons. Their labels and
  /// visibility depend on GetShowToolbar.
  /// </summary>
  protected internal override void OnUnsupported()
  {
    if (this.progressTimer != null)
      this.progressTimer.Enabled = true;
    this.instructionsLabel.Text = ResourceFormatter.vmg(this.renewalRequested ? "The full license had expired for this particular software, and a new license code had been requested. Follow the instructions below to apply the new license code." : "The evaluation period for this particular software is over, and full commercial licenses for this software are required. Follow the instructions below to apply the license key obtained from sales@jalvidex.com.", Array.Empty<object>());
    if (this.GetShowToolbar())
      this.activateButton = this.CreateButton("Fetch New License...", 30);
    else
      this.activateButton = this.CreateButton("Activate Now...", 30);
    this.activateButton.Click += new EventHandler(this.OnActivateClick);
    this.laterButton = this.CreateButton("Activate Later");
    this.laterButton.Click += new EventHandler(this.OnLaterClick);
    this.laterButton.Visible = !this.GetShowToolbar();
    this.infoButton = this.CreateButton("License Information");
    this.infoButton.Image = ImageResources.GetImage01();
    this.infoButton.TextImageRelation = TextImageRelation.ImageBeforeText;
    this.infoButton.Click += new EventHandler(this.OnInfoClick);
    this.infoButton.Visible = !this.GetShowToolbar();
    // activateButton becomes the context's cancel button and laterButton its accept button.
    this.GetContext().CancelButton = (IButtonControl) this.activateButton;
    this.GetContext().AcceptButton = (IButtonControl) this.laterButton;
  }

  private void OnWorkerCompleted(object sender, EventArgs e)
  {
    // Completions that arrive after the view is detached from its parent are ignored.
    if (this.Parent == null)
      return;
    bool allValid = true;
    bool anyCanceled = false;
    bool anyRetry = false;
    foreach (LicenseValidationForm.ValidationWorker worker in this.workers)
    {
      if (worker != null)
      {
        // Returns while any validator is still running, so the outcome is decided once, by the
        // last one to finish.
        if (worker.Validator != null && !worker.Validator.IsFinished())
          return;
        anyCanceled |= worker.Result == ValidationResult.Canceled;
        anyRetry |= worker.Result == ValidationResult.Retry;
        // Retry counts as valid here, but the Retry branch below is checked first.
        allValid &= worker.Result == ValidationResult.Retry || worker.Result == ValidationResult.Valid;
      }
    }
    // Precedence is Canceled, then Retry, then all-valid. For example, results Valid, Retry and
    // Invalid give anyRetry and request Retry. With no non-null workers, allValid stays true and
    // the valid layout is shown.
    if (anyCanceled)
      this.RequestAction(ResultCode.Incomplete);
    else if (anyRetry)
      this.RequestAction(ResultCode.Retry);
    else if (allValid)
      this.BeginInvoke((Delegate) new MethodInvoker(this.ShowValidState));
    else
      this.BeginInvoke((Delegate) new MethodInvoker(this.ShowInvalidState));
  }

  private void ShowValidState()
  {
    // Moves the waiting controls into the Default group, then adds a Cancel button that requests
    // code 524289 and becomes the accept button.
    this.AddControls((ControlGroup) TriBoolValue.Default, new Control[] { this.loadingLabel, this.progressBar, this.activateButton, this.messageLabel });
    this.ResetLayout();
    Button buttonControl = this.CreateButton("Cancel");
    buttonControl.Click += (EventHandler) ((sender, e) => this.RequestAction((ResultCode) 524289));
    this.GetContext().AcceptButton = (IButtonControl) buttonControl;
    buttonControl.Select();
  }

  private void ShowInvalidState()
  {
    this.activateButton.Text = ResourceFormatter.vmg("Activate Now...", Array.Empty<object>());
    this.AddControls((ControlGroup) TriBoolValue.Yes, new Control[] { this.instructionsPanel, this.laterButton, this.infoButton });
    this.laterButton.Select();
    // Switching to Blocks stops the marquee animation.
    this.progressBar.Style = ProgressBarStyle.Blocks;
  }

  private void OnActivateClick(object sender, EventArgs e)
  {
    // Every slot must hold a worker with a validator here.
    bool flag = true;
    foreach (LicenseValidationForm.ValidationWorker worker in this.workers)
      flag &= worker.Validator.IsFinished();
    // If every validator has finished, the click requests code 524290; otherwise it cancels all of
    // them.
    if (flag)
    {
      this.RequestAction((ResultCode) 524290);
    }
    else
    {
      foreach (LicenseValidationForm.ValidationWorker worker in this.workers)
        worker.Validator.Cancel();
    }
  }

  private void OnTimerTick(object sender, EventArgs e)
  {
    // With Maximum 10, the bar wraps back to Minimum every ten ticks, which is ten seconds at the
    // one-second interval.
    this.progressBar.Increment(1);
    if (this.progressBar.Value == this.progressBar.Maximum)
      this.progressBar.Value = this.progressBar.Minimum;
    foreach (LicenseValidationForm.ValidationWorker worker in this.workers)
    {
      if (worker.Validator != null && !worker.Validator.IsFinished())
        return;
    }
    // Runs only once no validator is running. The timer then stops and the bar is reset.
    this.progressTimer.Enabled = false;
    this.progressBar.Value = this.progressBar.Minimum;
  }

  private void OnInfoClick(object sender, EventArgs e) => this.RequestAction(ResultCode.Incomplete);

  private void OnLaterClick(object sender, EventArgs e)
  {
    // Restores the fetch label, restarts the animation with the timer or marquee, and re-runs
    // validation for components whose earlier result was not Valid or Retry.
    this.activateButton.Text = ResourceFormatter.vmg("Fetch New License...", Array.Empty<object>());
    this.AddControls((ControlGroup) TriBoolValue.No, new Control[] { this.instructionsPanel, this.laterButton, this.infoButton });
    if (this.progressTimer != null)
    {
      this.progressTimer.Enabled = true;
    }
    else
    {
      this.progressBar.Style = ProgressBarStyle.Marquee;
    }
    this.RefreshValidation();
  }

  private void OnRemindClick(object sender, EventArgs e)
  {
    // Wraps the single value taken from the context in an ErrorList and passes it to a
    // confirmation DialogForm.
    ErrorList errorList = new ErrorList(new dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd[1]
    {
      this.GetContext().zhq().ohc()
    });
    this.NavigateNext((ViewControl) new DialogForm((string) null, (string) null, ResourceFormatter.vmg("By requesting the Deactivation Code and entering it on a computer with restricted access, you will be allowing other persons to run the software on this computer. There is no guarantee that the software locking mechanism will always work on that computer though.\r\nAre you sure you want to create a Deactivation Code?", Array.Empty<object>()), errorList, true), (ResultCallback) null);
  }

  protected internal override void OnActivated(bool active)
  {
    base.OnActivated(active);
    // The non-short-circuit & requires both the toolbar to be shown and the view to be active
    // before validation refreshes.
    if (!(this.ShowToolbar & active))
      return;
    this.RefreshValidation();
  }

  /// <summary>
  /// Starts one validator in its constructor and keeps its result. Result stays Invalid until the
  /// validator completes.
  /// </summary>
  private sealed class ValidationWorker
  {
    public global::ValidationWorker Validator;
    public ValidationResult Result;
    private EventHandler completed;

    public ValidationWorker(ILicenseInfo license, LicenseValidator context, EventHandler callback)
    {
      this.Result = ValidationResult.Invalid;
      this.completed = callback;
      this.Validator = license.BeginActivation(context, true, new EventHandler(this.OnValidatorCompleted));
    }

    /// <summary>
    /// Stores the validator's result before forwarding the original sender and arguments to the
    /// form's handler.
    /// </summary>
    public void OnValidatorCompleted(object sender, EventArgs e)
    {
      this.Result = this.Validator.GetResult();
      if (this.completed == null)
        return;
      this.completed(sender, e);
    }
  }
}
