/*
 * Panel that runs a license operation in two asynchronous phases and shows the outcome. When it
 * becomes visible with success, it checks the activation with rsl and rsw, then starts the
 * CheckPermission phase through rtu with OperationFinished as the callback. A valid result starts
 * the Commit phase through the same callback, and a second valid result shows the requested
 * permission with approve and copy buttons. Any other result shows the failure view. The progress
 * bar animates in Marquee style, or through a 500 ms timer if setting that style throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

internal sealed class LicenseDeactivationPanel : BasePanel
{
    public LicenseDeactivationPanel(LicenseActivation activation)
        : base(activation)
    {
        // The check runs after the base constructor, which has already received the value.
        if (activation == null)
            throw new ArgumentNullException("activation");
        jslInInitializeComponent();
        try
        {
            this.pgsStatus.Style = ProgressBarStyle.Marquee;
        }
        catch (Exception ex2)
        {
            // Created here but started only in OnActivated; jslTmrStatus_Tick then steps the bar
            // by hand.
            this.tmrStatus = new Timer();
            this.tmrStatus.Interval = 500;
            this.tmrStatus.Tick += new EventHandler(this.jslTmrStatus_Tick);
        }
    }
    /// <summary>
    /// Null unless setting the Marquee style failed; OnActivated checks for null before enabling
    /// it.
    /// </summary>
    private Timer tmrStatus;
    private TextLabel lblStatus;
    private ProgressBar pgsStatus;
    private ContainerPanel grbMessage;
    private TextLabel lblMessage;
    private PictureWidget picIcon;
    private ActionButton btnUserApproval;
    /// <summary>
    /// Read in OperationFinished to decide between starting Commit and showing the result.
    /// </summary>
    private DeactivationPhase phase;
    private LicenseValidator OperationResult;
    /// <summary>
    /// grbMessage and btnUserApproval start hidden. Layout is suspended while the controls are
    /// configured and resumed once at the end.
    /// </summary>
    private void jslInInitializeComponent()
    {
        this.lblStatus = new TextLabel();
        this.pgsStatus = new ProgressBar();
        this.grbMessage = new ContainerPanel();
        this.btnUserApproval = new ActionButton();
        this.lblMessage = new TextLabel();
        this.picIcon = new PictureWidget();
        this.grbMessage.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
        this.SuspendLayout();
        // 
        // lblStatus
        // 
        this.lblStatus.AutoSize = true;
        this.lblStatus.Location = new Point(115, 133);
        this.lblStatus.Name = "lblStatus";
        this.lblStatus.Size = new Size(131, 15);
        this.lblStatus.TabIndex = 6;
        this.lblStatus.Text = "Licensing in Progress...";
        this.lblStatus.rdk((dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)(2));
        // 
        // pgsStatus
        // 
        this.pgsStatus.Location = new Point(113, 159);
        this.pgsStatus.Maximum = 10;
        this.pgsStatus.Name = "pgsStatus";
        this.pgsStatus.Size = new Size(465, 23);
        this.pgsStatus.TabIndex = 5;
        // 
        // grbMessage
        // 
        this.grbMessage.BackColor = Color.Transparent;
        this.grbMessage.BackgroundImageLayout = ImageLayout.None;
        this.grbMessage.Controls.Add(this.btnUserApproval);
        this.grbMessage.Controls.Add(this.lblMessage);
        this.grbMessage.Controls.Add(this.picIcon);
        this.grbMessage.Location = new Point(98, 120);
        this.grbMessage.Name = "grbMessage";
        this.grbMessage.sls(true);
        this.grbMessage.Size = new Size(488, 165);
        this.grbMessage.TabIndex = 9;
        this.grbMessage.Visible = false;
        // 
        // btnUserApproval
        // 
        this.btnUserApproval.Location = new Point(375, 122);
        this.btnUserApproval.Name = "btnUserApproval";
        this.btnUserApproval.slg(false);
        this.btnUserApproval.Size = new Size(95, 26);
        this.btnUserApproval.TabIndex = 5;
        this.btnUserApproval.Text = "Approve";
        this.btnUserApproval.UseVisualStyleBackColor = false;
        this.btnUserApproval.Visible = false;
        this.btnUserApproval.Click += new EventHandler(this.jslBtnUserApproval_Click);
        // 
        // lblMessage
        // 
        this.lblMessage.Location = new Point(70, 15);
        this.lblMessage.Name = "lblMessage";
        this.lblMessage.Size = new Size((Int32)(400 / Metrics.Scale.Width), 78);
        this.lblMessage.TabIndex = 1;
        this.lblMessage.Text = "Adding permission to track license use";
        this.lblMessage.rdi(new string[] { "No license is committed or formed when you use this utility." });
        this.lblMessage.rdk((dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)(2));
        // 
        // picIcon
        // 
        this.picIcon.BackColor = Color.Transparent;
        this.picIcon.BackgroundImageLayout = ImageLayout.None;
        this.picIcon.Location = new Point(15, 15);
        this.picIcon.Name = "picIcon";
        this.picIcon.rcs(false);
        this.picIcon.Size = new Size(48, 48);
        this.picIcon.SizeMode = PictureBoxSizeMode.Zoom;
        this.picIcon.TabIndex = 0;
        this.picIcon.TabStop = false;
        // 
        // ProgressForm
        // 
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.Controls.Add(this.grbMessage);
        this.Controls.Add(this.lblStatus);
        this.Controls.Add(this.pgsStatus);
        this.Name = "ProgressForm";
        this.grbMessage.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    protected internal override void OnStyleChanged(ValidationContext activation)
    {
        base.OnStyleChanged(activation);
        // Refreshes the icon after the base class has applied the style change.
        this.picIcon.Image = ImageResources2.erx();
    }
    protected internal override void OnActivated()
    {
        // With Marquee working, tmrStatus is null and this method enables nothing.
        if (!this.dij)
            return;
        if (this.tmrStatus != null)
            this.tmrStatus.Enabled = true;
    }
    protected internal override void OnVisibilityChanged(bool success)
    {
        base.OnVisibilityChanged(success);
        // If rsl or rsw returns false, the panel ends at once with Failure instead of starting the
        // operation.
        if (!this.dij || !success)
            return;
        LicenseActivation activation = this.diq() as LicenseActivation;
        if (!activation.rsl() || !activation.rsw())
        {
            this.djb(ResultCode.Failure);
            return;
        }
        lock (this)
        {
            // phase is set before rtu starts, so a callback finds CheckPermission already in
            // place.
            this.phase = DeactivationPhase.CheckPermission;
            this.OperationResult = activation.rtu(HostContext.fjq(), true, DeactivationPhase.CheckPermission, new EventHandler(this.OperationFinished));
        }
    }
    private void AddRequestedPermission(LicenseActivation activation)
    {
        // Adds at most one label per activation: a child whose Tag is this activation ends the
        // method. The label goes 8 pixels below lblMessage, sized by the display scale, and the
        // box grows by 29 pixels.
        Label lblPermission;
        foreach (object oControl in this.grbMessage.Controls)
        {
            if ((oControl as Control).Tag as LicenseItem == activation)
                return;
        }
        Int32 top = this.lblMessage.Bottom + 8;

        String requestedPermission = HostContext.fjq().eez(activation);
        lblPermission = new Label();
        lblPermission.Font = new Font("Tahoma", 12f, FontStyle.Regular);
        lblPermission.ForeColor = this.djj(Color.Black, "No license is committed or formed when you use this utility.", new string[] { "No license is committed or formed when you use this utility." });
        lblPermission.SetBounds(16, top, (Int32)(433 * Metrics.Scale.Width), (Int32)(33 * Metrics.Scale.Height));
        lblPermission.BackColor = Color.Transparent;
        lblPermission.Text = requestedPermission;
        lblPermission.TextAlign = ContentAlignment.MiddleCenter;
        lblPermission.Tag = (Object)activation;
        top = lblPermission.Bottom + 8;
        this.grbMessage.Controls.Add(lblPermission);
        this.grbMessage.Height += 29;
    }
    private void OperationFinished(Object sender, EventArgs e)
    {
        // UI changes go through Invoke so that they run on the panel's thread even if the callback
        // arrives on another.
        if ((sender as LicenseValidator).dwf() != ValidationResult.Valid)
        {
            this.Invoke(new MethodInvoker(this.ProcessFinished));
            return;
        }
        if (this.phase == DeactivationPhase.CheckPermission)
        {
            this.phase = DeactivationPhase.Commit;
            this.OperationResult = ((LicenseActivation)this.diq()).rtu(HostContext.fjq(), true, this.phase, new EventHandler(this.OperationFinished));
            return;
        }
        this.Invoke(new MethodInvoker(() => {
            // Scales the height first and centers with the scaled value: 165 at scale 1.25 becomes
            // 206, giving a top of 147 in a 500-pixel parent.
            this.grbMessage.Height = (Int32)(this.grbMessage.Height * Metrics.Scale.Height);
            this.grbMessage.Top = (this.Parent.Height - this.grbMessage.Height) / 2;
            this.AddRequestedPermission(this.diq() as LicenseActivation);
            this.djh((ControlState)TriBoolValue.Default, new Control[3] { this.grbMessage, this.pgsStatus, this.lblStatus });
            this.diz();
            // Buttons are fetched by name through diw. btnApprove becomes the form's AcceptButton
            // and takes focus, so Enter approves.
            Button btnApprove = this.diw("btnApprove");
            btnApprove.Click += new EventHandler(this.btnApprove_Click);
            this.dip().AcceptButton = (IButtonControl)btnApprove;
            btnApprove.Select();

            Button btnCopy = this.diw("btnCopy");
            btnCopy.Click += new EventHandler(this.btnCopy_Click);
        } ));
    }
    private void jslTmrStatus_Tick(Object sender, EventArgs e)
    {
        // Wraps to Minimum on reaching Maximum (10), so the animation loops every 10 ticks, or 5
        // seconds at 500 ms.
        this.pgsStatus.Increment(1);
        if (this.pgsStatus.Value >= this.pgsStatus.Maximum)
            this.pgsStatus.Value = this.pgsStatus.Minimum;
    }
    private void ProcessFinished()
    {
        // Failure view: the box is centered using its scaled height, and btnUserApproval sits 24
        // scaled pixels above the box bottom. The btnApprove handler attached here ends with
        // Cancel instead of Success.
        this.lblMessage.Text = MessageFormatter.gqd("etAcceptPermissionTitle", new object[0]);
        this.picIcon.Image = ImageResources2.erw();
        this.grbMessage.Top = (this.Parent.Height - (Int32)(this.grbMessage.Height * Metrics.Scale.Height)) / 2;
        this.btnUserApproval.Top = this.grbMessage.Height - (Int32)(this.btnUserApproval.Height * Metrics.Scale.Height) - (Int32)(24 * Metrics.Scale.Height);
        
        this.djh((ControlState)TriBoolValue.Default, new Control[4] { this.grbMessage, this.pgsStatus, this.lblStatus, this.btnUserApproval });
        this.diz();

        this.diw("btnApprove").Click += new EventHandler(this.btnApprove_Click_Cancel);
    }

    private void btnApprove_Click_Cancel(Object sender, EventArgs e)
    {
        this.djb(ResultCode.Cancel);
    }

    private void btnCopy_Click(Object sender, EventArgs e)
    {
        try
        {
            // Copies the permission text plus a line break; any exception goes to
            // ErrorReporter.hxs instead of leaving the click handler.
            System.Text.StringBuilder requestedDescriptions = new System.Text.StringBuilder();
            requestedDescriptions.AppendLine(HostContext.fjq().eez(this.diq() as LicenseActivation));

            ClipboardHelper.hqh(DataFormats.Text, requestedDescriptions.ToString());
            this.djg("Accepted", "AcceptedReason", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        catch (Exception exc)
        {
            ErrorReporter.hxs(exc);
        }
    }

    private void btnApprove_Click(Object sender, EventArgs e)
    {
        this.djb(ResultCode.Success);
    }

    private void jslBtnUserApproval_Click(Object sender, EventArgs e)
    {
        // A support message is shown only when eub returns false; its callback, ApproveUtilityUse,
        // ends the panel with Cancel.
        SupportRequest request = new SupportRequest(HostContext.fjq().ecj(), HostContext.fjq(), HostContext.fjq().eci());
        LicenseManager.dti(request);
        if (!request.eub())
        {
            this.djd(new SupportMessage(null, null, this.lblMessage.Text, new ErrorDetailsStore(new dje_zX4AQDAQ7TEYPPBBB9MB69QFAG5NQ_ejd[] { HostContext.fjq().eci() }), true), new ResultCallback(this.ApproveUtilityUse));
        }
    }
    void ApproveUtilityUse(ResultCode result)
    {
        // The received result is ignored; this always ends with Cancel.
        this.djb(ResultCode.Cancel);
    }
}
