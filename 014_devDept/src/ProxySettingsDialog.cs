/*
 * Lets the user view and change the proxy used for outbound requests. The constructor pre-fills
 * the URL and credentials from the proxy returned by AssemblyKeyLookup.GetProxy, resolved for
 * intendedDestination. When there is no proxy, the URL box shows the literal "IE". offButton, the
 * accept button labelled SwitchOff, installs either an empty proxy or one built from the fields,
 * then closes with OK. onButton closes with Cancel and saves nothing.
 */
using System;
using System.Globalization;
using System.Net;


/// <summary>
/// Dialog for the proxy server settings.
/// </summary>
internal sealed class ProxySettingsDialog : System.Windows.Forms.Form
{
    private GradientPanel contentPanel;
    private System.Windows.Forms.Button onButton;
    private System.Windows.Forms.Button offButton;
    private System.Windows.Forms.GroupBox accessGroupBox;
    private InputTextBox userNameText;
    private InputTextBox proxyUrlText;
    private InputTextBox passwordText;
    private System.Windows.Forms.Label description;
    private System.Windows.Forms.PictureBox lockPictureBox;
    private System.Windows.Forms.Label useIECredentialsLabel;
    private System.Windows.Forms.Label userNameLabel;
    private System.Windows.Forms.Label passwordLabel;
    private GradientPanel headerUserControl;
    private System.Windows.Forms.PictureBox displayPictureBox1;
    private TextLabel infoLabel;
    private System.ComponentModel.IContainer components;
    internal bool proxyChanged;

	public ProxySettingsDialog(Uri intendedDestination, string intendedDestinationText)
	{
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		Font = System.Drawing.SystemFonts.MessageBoxFont;
		InitializeComponent();
		passwordText.SetPasswordChar('\u25CF');
		lockPictureBox.Image = ImageResources2.Lock();
		displayPictureBox1.Image = ImageResources2.Information();
		// A null destination text hides the header. The content panel then shrinks by the header's
		// height (74 at design time), and the form shrinks by the info label's height (48).
		if (intendedDestinationText != null)
		{
			infoLabel.Text = intendedDestinationText;
		}
		else
		{
			headerUserControl.Visible = false;
			contentPanel.Height -= headerUserControl.Height;
			Height -= infoLabel.Height;
		}
		infoLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 11);
		contentPanel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.MessageBoxFont.FontFamily, 11);
		MessageFormatter.AddLogo(this, true);
		IWebProxy proxy = AssemblyKeyLookup.GetProxy();
		if (proxy != null)
		{
			// The proxy configured in IE should be for this specific destination
			if (intendedDestination == null)
				return;
			Uri uri = proxy.GetProxy(intendedDestination);
			if (uri != null)
			{
				if (uri == intendedDestination)
				{
					// Globally set proxy
					Uri empty = new Uri("http://");
					uri = proxy.GetProxy(empty);
					if (uri == empty)
						uri = null;
				}
				if (uri != null)
					proxyUrlText.Text = uri.ToString();
			}
			if (proxy.Credentials != null && uri != null)
			{
				var credential = proxy.Credentials.GetCredential(uri, "Basic");
				if (credential.Domain == null || credential.Domain.Length == 0)
				{
					userNameText.Text = credential.UserName;
				}
				else
				{
					userNameText.Text = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", credential.Domain, credential.UserName);
				}
				passwordText.Text = credential.Password;
			}
		}
		else
		{
			proxyUrlText.Text = "IE";			// Deliberately not translated
		}
	}

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        this.contentPanel = new GradientPanel();
        this.passwordLabel = new System.Windows.Forms.Label();
        this.proxyUrlText = new InputTextBox();
        this.accessGroupBox = new System.Windows.Forms.GroupBox();
        this.passwordText = new InputTextBox();
        this.userNameText = new InputTextBox();
        this.useIECredentialsLabel = new System.Windows.Forms.Label();
        this.userNameLabel = new System.Windows.Forms.Label();
        this.lockPictureBox = new System.Windows.Forms.PictureBox();
        this.description = new System.Windows.Forms.Label();
        this.offButton = new ActionButton();
        this.onButton = new ActionButton();
        this.headerUserControl = new GradientPanel();
        this.displayPictureBox1 = new System.Windows.Forms.PictureBox();
        this.infoLabel = new TextLabel();
        this.contentPanel.SuspendLayout();
        this.accessGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.lockPictureBox)).BeginInit();
        this.headerUserControl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.displayPictureBox1)).BeginInit();
        this.SuspendLayout();
        // 
        // contentPanel
        // 
        this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                    | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right));
        this.contentPanel.BackColor = System.Drawing.Color.White;
        this.contentPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        this.contentPanel.Controls.Add(this.passwordLabel);
        this.contentPanel.Controls.Add(this.proxyUrlText);
        this.contentPanel.Controls.Add(this.accessGroupBox);
        this.contentPanel.Location = new System.Drawing.Point(0, 74);
        this.contentPanel.Name = "contentPanel";
        this.contentPanel.Size = new System.Drawing.Size(443, 243);
        this.contentPanel.TabIndex = 0;
        // 
        // passwordLabel
        // 
        this.passwordLabel.AutoSize = true;
        this.passwordLabel.Cursor = System.Windows.Forms.Cursors.Default;
        this.passwordLabel.Location = new System.Drawing.Point(15, 14);
        this.passwordLabel.Name = "passwordLabel";
        this.passwordLabel.Size = new System.Drawing.Size(126, 13);
        this.passwordLabel.TabIndex = 0;
        this.passwordLabel.Text = Strings.ProxyUrlColon;
        // 
        // proxyUrlText
        // 
        this.proxyUrlText.SetIcon(null);
        this.proxyUrlText.Location = new System.Drawing.Point(15, 40);
        this.proxyUrlText.SetTooltip(null);
        this.proxyUrlText.Name = "proxyUrlText";
        this.proxyUrlText.SetCueText(string.Empty);
        this.proxyUrlText.Size = new System.Drawing.Size(411, 20);
        this.proxyUrlText.TabIndex = 1;
        // 
        // accessGroupBox
        // 
        this.accessGroupBox.Controls.Add(this.passwordText);
        this.accessGroupBox.Controls.Add(this.userNameText);
        this.accessGroupBox.Controls.Add(this.useIECredentialsLabel);
        this.accessGroupBox.Controls.Add(this.userNameLabel);
        this.accessGroupBox.Controls.Add(this.lockPictureBox);
        this.accessGroupBox.Controls.Add(this.description);
        this.accessGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.accessGroupBox.Location = new System.Drawing.Point(15, 76);
        this.accessGroupBox.Name = "accessGroupBox";
        this.accessGroupBox.Size = new System.Drawing.Size(411, 148);
        this.accessGroupBox.TabIndex = 2;
        this.accessGroupBox.TabStop = false;
        this.accessGroupBox.Text = Strings.AccessCredentials;
        // 
        // passwordText
        // 
        this.passwordText.SetIcon(null);
        this.passwordText.Location = new System.Drawing.Point(15, 101);
        this.passwordText.SetTooltip(null);
        this.passwordText.Name = "passwordText";
        this.passwordText.SetCueText(string.Empty);
        this.passwordText.Size = new System.Drawing.Size(161, 20);
        this.passwordText.TabIndex = 3;
        // 
        // userNameText
        // 
        this.userNameText.SetIcon(null);
        this.userNameText.Location = new System.Drawing.Point(15, 47);
        this.userNameText.SetTooltip(null);
        this.userNameText.Name = "domainText";
        this.userNameText.SetCueText(string.Empty);
        this.userNameText.Size = new System.Drawing.Size(161, 20);
        this.userNameText.TabIndex = 1;
        // 
        // useIECredentialsLabel
        // 
        this.useIECredentialsLabel.AutoSize = true;
        this.useIECredentialsLabel.Cursor = System.Windows.Forms.Cursors.Default;
        this.useIECredentialsLabel.Location = new System.Drawing.Point(15, 80);
        this.useIECredentialsLabel.Name = "useIECredentialsLabel";
        this.useIECredentialsLabel.Size = new System.Drawing.Size(77, 13);
        this.useIECredentialsLabel.TabIndex = 2;
        this.useIECredentialsLabel.Text = Strings.PasswordColon;
        // 
        // userNameLabel
        // 
        this.userNameLabel.AutoSize = true;
        this.userNameLabel.Cursor = System.Windows.Forms.Cursors.Default;
        this.userNameLabel.Location = new System.Drawing.Point(15, 26);
        this.userNameLabel.Name = "userNameLabel";
        this.userNameLabel.Size = new System.Drawing.Size(79, 13);
        this.userNameLabel.TabIndex = 0;
        this.userNameLabel.Text = Strings.UserNameColon;
        // 
        // lockPictureBox
        // 
        this.lockPictureBox.Location = new System.Drawing.Point(198, 50);
        this.lockPictureBox.Name = "lockPictureBox";
        this.lockPictureBox.Size = new System.Drawing.Size(16, 17);
        this.lockPictureBox.TabIndex = 12;
        this.lockPictureBox.TabStop = false;
        // 
        // description
        // 
        this.description.Cursor = System.Windows.Forms.Cursors.Default;
        this.description.Location = new System.Drawing.Point(220, 47);
        this.description.Name = "description";
        this.description.Size = new System.Drawing.Size(176, 77);
        this.description.TabIndex = 4;
        this.description.Text = Strings.ProxyDescription;
        // 
        // offButton
        // 
        this.offButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
        this.offButton.Location = new System.Drawing.Point(221, 324);
        this.offButton.Name = "offButton";
        this.offButton.Size = new System.Drawing.Size(100, 28);
        this.offButton.TabIndex = 1;
        this.offButton.Text = Strings.SwitchOff;
        this.offButton.UseVisualStyleBackColor = false;
        this.offButton.Click += new System.EventHandler(this.offButton_Click);
        // 
        // onButton
        // 
        this.onButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
        this.onButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.onButton.Location = new System.Drawing.Point(327, 324);
        this.onButton.Name = "onButton";
        this.onButton.Size = new System.Drawing.Size(100, 28);
        this.onButton.TabIndex = 2;
        this.onButton.Text = Strings.OK0;
        this.onButton.UseVisualStyleBackColor = false;
        // 
        // headerUserControl
        // 
        this.headerUserControl.BackColor = System.Drawing.Color.FromArgb(0, 128, 192);
        this.headerUserControl.SetGradientColor(System.Drawing.Color.FromArgb(0, 153, 204));
        this.headerUserControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        this.headerUserControl.Controls.Add(this.displayPictureBox1);
        this.headerUserControl.Controls.Add(this.infoLabel);
        this.headerUserControl.Dock = System.Windows.Forms.DockStyle.Top;
        this.headerUserControl.SetGradientAngle(-90f);
        this.headerUserControl.Location = new System.Drawing.Point(0, 0);
        this.headerUserControl.Name = "headerUserControl";
        this.headerUserControl.Size = new System.Drawing.Size(443, 74);
        this.headerUserControl.TabIndex = 3;
        // 
        // displayPictureBox1
        // 
        this.displayPictureBox1.BackColor = System.Drawing.Color.Transparent;
        this.displayPictureBox1.Location = new System.Drawing.Point(12, 12);
        this.displayPictureBox1.Name = "displayPictureBox1";
        this.displayPictureBox1.Size = new System.Drawing.Size(48, 48);
        this.displayPictureBox1.TabIndex = 6;
        this.displayPictureBox1.TabStop = false;
        // 
        // infoLabel
        // 
        this.infoLabel.BackColor = System.Drawing.Color.Transparent;
        this.infoLabel.ForeColor = System.Drawing.Color.White;
        this.infoLabel.Location = new System.Drawing.Point(66, 12);
        this.infoLabel.Name = "infoLabel";
        this.infoLabel.Size = new System.Drawing.Size(360, 48);
        this.infoLabel.TabIndex = 5;
        this.infoLabel.Text = "infoLabel";
        this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // ProxyForm
        // 
        this.AcceptButton = this.offButton;
        this.CancelButton = this.onButton;
        this.ClientSize = new System.Drawing.Size(443, 362);
        this.Controls.Add(this.offButton);
        this.Controls.Add(this.onButton);
        this.Controls.Add(this.contentPanel);
        this.Controls.Add(this.headerUserControl);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ProxyForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = Strings.ProxyServerSettings;
        this.contentPanel.ResumeLayout(false);
        this.contentPanel.PerformLayout();
        this.accessGroupBox.ResumeLayout(false);
        this.accessGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.lockPictureBox)).EndInit();
        this.headerUserControl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.displayPictureBox1)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        // Only showing the form raises it; hiding it doesn't.
        if (Visible)
        {
            BringToFront();
        }
    }

    #region ProxySnippet
    private void offButton_Click(object sender, System.EventArgs e)
    {
        try
        {
            // An empty URL installs an empty proxy, so requests go direct.
            if (proxyUrlText.Text.Length == 0)
            {
                AssemblyKeyLookup.SetProxy(GlobalProxySelection.GetEmptyWebProxy());                // bypass proxy
            }
            else
            {
                string domainPart, passwordPart;
                // The user name text is split into two parts, which go to CreateProxy together
                // with the URL and the password.
                ExceptionDetailsFormatter.SplitCredentials(userNameText.Text, out domainPart, out passwordPart);
                AssemblyKeyLookup.SetProxy(ExceptionDetailsFormatter.CreateProxy(proxyUrlText.Text, domainPart, passwordText.Text, passwordPart));
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        catch (Exception ex)
        {
            SupportRequest request = new SupportRequest(LicenseManager.GetSupportContext());
            LicenseManager.Populate(request);
            if (!request.IsHandled())
            {
                ErrorReporter.ShowException(this, null, ex);
            }
        }
    }
    #endregion
}
