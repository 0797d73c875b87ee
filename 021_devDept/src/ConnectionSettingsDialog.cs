/*
 * A modal dialog that shows and edits the network proxy address and its credentials. The
 * constructor reads the current proxy from NetworkSettings, works out which proxy address applies
 * to a destination, and fills the address, user name and password boxes from it. The header strip
 * shows the caller's message, or is hidden and the form shrunk when there is none. Pressing OK
 * builds a new proxy from the text boxes and hands it to NetworkSettings.ApplyProxy. Only a
 * successful apply closes the dialog with DialogResult.OK; an exception is offered to a handler
 * from ContextRegistry first, and shown as an error dialog only if no handler takes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;

/// <summary>
/// Summary description for frmProxySettings.
/// </summary>
internal sealed class ConnectionSettingsDialog : System.Windows.Forms.Form
{
    private GradientPanel contentPanel;
    private Button cancelButton;
    private Button okButton;
    private GroupBox credentialsGroupBox;
    private PromptTextBox userNameTextBox;
    private PromptTextBox addressTextBox;
    private PromptTextBox passwordTextBox;
    private Label noteLabel;
    private PictureBox infoPictureBox;
    private Label passwordLabel;
    private Label userNameLabel;
    private Label addressLabel;
    private GradientPanel headerPanel;
    private PictureBox headerPictureBox;
    private DropShadowLabel headerLabel;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    internal bool IsLoading;

    /// <summary>
    /// address is the destination whose proxy is shown, and null falls back to a fixed probe
    /// address from the string table; a null message hides the header.
    /// </summary>
    public ConnectionSettingsDialog(Uri address, string message)
    {
        // Scaling mode and font are set before InitializeComponent so the designer layout is built
        // under DPI scaling with the message box font.
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Font = SystemFonts.MessageBoxFont;
        InitializeComponent();
        passwordTextBox.MaskChar = '●';
        infoPictureBox.Image = ImageResources.LoadImage12();
        headerPictureBox.Image = ImageResources.LoadImage06();
        if (message != null)
        {
            headerLabel.Text = message;
        }
        else
        {
            headerPanel.Visible = false;
            // Shrinks the content panel and the form to close the gap the hidden header would
            // leave.
            contentPanel.Height -= headerPanel.Height;
            this.Height -= headerLabel.Height;
        }

        headerLabel.Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 11f);
        contentPanel.Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 11f);
        Translator.TranslateControl(this, true, new object[0]);

        // With no proxy configured, the else branch puts a fixed text from the string table into
        // the address box instead.
        IWebProxy proxy = NetworkSettings.GetProxy();
        if (proxy != null)
        {
            if (address == null)
            {
                address = new Uri(StringResolver.Lookup(966157059));
            }

            Uri proxyAddress = proxy.GetProxy(address);
            if (proxyAddress != null)
            {
                // Uri's == compares values, and an IWebProxy returns the destination itself when
                // that destination bypasses the proxy. So the probe address is tried next, and if
                // it is bypassed too no proxy address is shown.
                if (proxyAddress == address)
                {
                    Uri probe = new Uri(StringResolver.Lookup(966157059));
                    proxyAddress = proxy.GetProxy(probe);
                    if (proxyAddress == probe)
                    {
                        proxyAddress = null;
                    }
                }

                if (proxyAddress != null)
                {
                    addressTextBox.Text = proxyAddress.ToString();
                }
            }

            // Credentials are read only once a proxy address is known, because GetCredential is
            // keyed on that address and an authentication type from the string table.
            if (proxy.Credentials != null && proxyAddress != null)
            {
                NetworkCredential credential = proxy.Credentials.GetCredential(proxyAddress, StringResolver.Lookup(966157037));
                // An empty domain shows the bare user name; otherwise domain and user are joined
                // by a format string, which SplitDomainUser in okButton_Click splits back apart.
                if (credential.Domain == null || credential.Domain.Length == 0)
                {
                    userNameTextBox.Text = credential.UserName;
                }
                else
                {
                    userNameTextBox.Text = string.Format(CultureInfo.InvariantCulture, StringResolver.Lookup(966157049), new object[] { credential.Domain, credential.UserName });
                }

                passwordTextBox.Text = credential.Password;
            }
        }
        else
        {
            addressTextBox.Text = StringResolver.Lookup(966140949);
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.contentPanel = new GradientPanel();
        this.addressLabel = new Label();
        this.addressTextBox = new PromptTextBox();
        this.credentialsGroupBox = new GroupBox();
        this.passwordTextBox = new PromptTextBox();
        this.userNameTextBox = new PromptTextBox();
        this.passwordLabel = new Label();
        this.userNameLabel = new Label();
        this.infoPictureBox = new PictureBox();
        this.noteLabel = new Label();
        this.okButton = new ActionButton();
        this.cancelButton = new ActionButton();
        this.headerPanel = new GradientPanel();
        this.headerPictureBox = new PictureBox();
        this.headerLabel = new DropShadowLabel();
        this.contentPanel.SuspendLayout();
        this.credentialsGroupBox.SuspendLayout();
        ((ISupportInitialize)this.infoPictureBox).BeginInit();
        this.headerPanel.SuspendLayout();
        ((ISupportInitialize)this.headerPictureBox).BeginInit();
        this.SuspendLayout();
        //
        // contentPanel
        //
        this.contentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.contentPanel.BackColor = Color.White;
        this.contentPanel.BackgroundImageLayout = ImageLayout.None;
        this.contentPanel.Controls.Add(this.addressLabel);
        this.contentPanel.Controls.Add(this.addressTextBox);
        this.contentPanel.Controls.Add(this.credentialsGroupBox);
        this.contentPanel.Location = new Point(0, 74);
        this.contentPanel.Name = StringResolver.Lookup(966146372);
        this.contentPanel.Size = new Size(443, 243);
        this.contentPanel.TabIndex = 0;
        //
        // addressLabel
        //
        this.addressLabel.AutoSize = true;
        this.addressLabel.Cursor = Cursors.Default;
        this.addressLabel.Location = new Point(15, 14);
        this.addressLabel.Name = StringResolver.Lookup(966157047);
        this.addressLabel.Size = new Size(126, 13);
        this.addressLabel.TabIndex = 0;
        this.addressLabel.Text = StringResolver.Lookup(966157018);
        //
        // addressTextBox
        //
        this.addressTextBox.SetIcon(null);
        this.addressTextBox.Location = new Point(15, 40);
        this.addressTextBox.ButtonImage = null;
        this.addressTextBox.Name = StringResolver.Lookup(966156967);
        this.addressTextBox.PromptText = string.Empty;
        this.addressTextBox.Size = new Size(411, 20);
        this.addressTextBox.TabIndex = 1;
        //
        // credentialsGroupBox
        //
        this.credentialsGroupBox.Controls.Add(this.passwordTextBox);
        this.credentialsGroupBox.Controls.Add(this.userNameTextBox);
        this.credentialsGroupBox.Controls.Add(this.passwordLabel);
        this.credentialsGroupBox.Controls.Add(this.userNameLabel);
        this.credentialsGroupBox.Controls.Add(this.infoPictureBox);
        this.credentialsGroupBox.Controls.Add(this.noteLabel);
        this.credentialsGroupBox.FlatStyle = FlatStyle.System;
        this.credentialsGroupBox.Location = new Point(15, 76);
        this.credentialsGroupBox.Name = StringResolver.Lookup(966156982);
        this.credentialsGroupBox.Size = new Size(411, 148);
        this.credentialsGroupBox.TabIndex = 2;
        this.credentialsGroupBox.TabStop = false;
        this.credentialsGroupBox.Text = StringResolver.Lookup(966146367);
        //
        // passwordTextBox
        //
        this.passwordTextBox.SetIcon(null);
        this.passwordTextBox.Location = new Point(15, 101);
        this.passwordTextBox.ButtonImage = null;
        this.passwordTextBox.Name = StringResolver.Lookup(966146194);
        this.passwordTextBox.PromptText = string.Empty;
        this.passwordTextBox.Size = new Size(161, 20);
        this.passwordTextBox.TabIndex = 3;
        //
        // userNameTextBox
        //
        this.userNameTextBox.SetIcon(null);
        this.userNameTextBox.Location = new Point(15, 47);
        this.userNameTextBox.ButtonImage = null;
        this.userNameTextBox.Name = StringResolver.Lookup(966146146);
        this.userNameTextBox.PromptText = string.Empty;
        this.userNameTextBox.Size = new Size(161, 20);
        this.userNameTextBox.TabIndex = 1;
        //
        // passwordLabel
        //
        this.passwordLabel.AutoSize = true;
        this.passwordLabel.Cursor = Cursors.Default;
        this.passwordLabel.Location = new Point(15, 80);
        this.passwordLabel.Name = StringResolver.Lookup(966146309);
        this.passwordLabel.Size = new Size(77, 13);
        this.passwordLabel.TabIndex = 2;
        this.passwordLabel.Text = StringResolver.Lookup(966146280);
        //
        // userNameLabel
        //
        this.userNameLabel.AutoSize = true;
        this.userNameLabel.Cursor = Cursors.Default;
        this.userNameLabel.Location = new Point(15, 26);
        this.userNameLabel.Name = StringResolver.Lookup(966146299);
        this.userNameLabel.Size = new Size(79, 13);
        this.userNameLabel.TabIndex = 0;
        this.userNameLabel.Text = StringResolver.Lookup(966146254);
        //
        // infoPictureBox
        //
        this.infoPictureBox.Location = new Point(198, 50);
        this.infoPictureBox.Name = StringResolver.Lookup(966146257);
        this.infoPictureBox.Size = new Size(16, 17);
        this.infoPictureBox.TabIndex = 12;
        this.infoPictureBox.TabStop = false;
        //
        // noteLabel
        //
        this.noteLabel.Cursor = Cursors.Default;
        this.noteLabel.Location = new Point(220, 47);
        this.noteLabel.Name = StringResolver.Lookup(966146215);
        this.noteLabel.Size = new Size(176, 77);
        this.noteLabel.TabIndex = 4;
        this.noteLabel.Text = StringResolver.Lookup(966146186);
        //
        // okButton
        //
        this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.okButton.Location = new Point(221, 324);
        this.okButton.Name = StringResolver.Lookup(966146415);
        this.okButton.Size = new Size(100, 28);
        this.okButton.TabIndex = 1;
        this.okButton.Text = StringResolver.Lookup(966146425);
        this.okButton.UseVisualStyleBackColor = false;
        this.okButton.Click += new EventHandler(this.okButton_Click);
        //
        // cancelButton
        //
        this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(327, 324);
        this.cancelButton.Name = StringResolver.Lookup(966146422);
        this.cancelButton.Size = new Size(100, 28);
        this.cancelButton.TabIndex = 2;
        this.cancelButton.Text = StringResolver.Lookup(966140851);
        this.cancelButton.UseVisualStyleBackColor = false;
        //
        // headerPanel
        //
        this.headerPanel.BackColor = Color.FromArgb(0, 128, 192);
        this.headerPanel.GradientColor = Color.FromArgb(0, 153, 204);
        this.headerPanel.BackgroundImageLayout = ImageLayout.None;
        this.headerPanel.Controls.Add(this.headerPictureBox);
        this.headerPanel.Controls.Add(this.headerLabel);
        this.headerPanel.Dock = DockStyle.Top;
        this.headerPanel.GradientAngle = -90f;
        this.headerPanel.Location = new Point(0, 0);
        this.headerPanel.Name = StringResolver.Lookup(966156934);
        this.headerPanel.Size = new Size(443, 74);
        this.headerPanel.TabIndex = 3;
        //
        // headerPictureBox
        //
        this.headerPictureBox.BackColor = Color.Transparent;
        this.headerPictureBox.Location = new Point(12, 12);
        this.headerPictureBox.Name = StringResolver.Lookup(966146065);
        this.headerPictureBox.Size = new Size(48, 48);
        this.headerPictureBox.TabIndex = 6;
        this.headerPictureBox.TabStop = false;
        //
        // headerLabel
        //
        this.headerLabel.BackColor = Color.Transparent;
        this.headerLabel.ForeColor = Color.White;
        this.headerLabel.Location = new Point(66, 12);
        this.headerLabel.Name = StringResolver.Lookup(966158467);
        this.headerLabel.Size = new Size(360, 48);
        this.headerLabel.TabIndex = 5;
        this.headerLabel.Text = StringResolver.Lookup(966152678);
        this.headerLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // ConnectionSettingsDialog
        //
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(443, 362);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.contentPanel);
        this.Controls.Add(this.headerPanel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringResolver.Lookup(966156905);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = StringResolver.Lookup(966156921);
        this.contentPanel.ResumeLayout(false);
        this.contentPanel.PerformLayout();
        this.credentialsGroupBox.ResumeLayout(false);
        this.credentialsGroupBox.PerformLayout();
        ((ISupportInitialize)this.infoPictureBox).EndInit();
        this.headerPanel.ResumeLayout(false);
        ((ISupportInitialize)this.headerPictureBox).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Each time the form becomes visible it is raised above other windows.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (this.Visible)
        {
            this.BringToFront();
        }
    }

    /// <summary>
    /// An empty address box applies the empty proxy, so requests go direct; otherwise the user text
    /// is split into user and domain before the proxy is built.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        try
        {
            if (addressTextBox.Text.Length == 0)
            {
                NetworkSettings.ApplyProxy(GlobalProxySelection.GetEmptyWebProxy());
            }
            else
            {
                string userName, domain;
                CompatibilityHelper.SplitDomainUser(userNameTextBox.Text, out userName, out domain);
                NetworkSettings.ApplyProxy(CompatibilityHelper.CreateProxy(addressTextBox.Text, userName, passwordTextBox.Text, domain));
            }

            // DialogResult is set only after ApplyProxy returns, so a failure leaves the dialog
            // open for correction.
            this.DialogResult = DialogResult.OK;
        }
        catch (Exception ex)
        {
            // A handler registered for the current context can mark the failure handled and
            // suppress the error dialog.
            ResultArgs args = new ResultArgs(ContextRegistry.GetContext());
            ContextRegistry.Raise(args);
            if (!args.IsHandled())
            {
                MessageDialog.ShowError(this, null, ex);
            }
        }
    }
}
