/*
 * Shows a dialog that works in one of two ways: it relaunches a configured helper program with
 * elevation, or it collects a user name and password, logs that account on and impersonates it if
 * it is an administrator. The constructor chooses the mode from the operating system family and
 * from whether the validator's options carry a helper path. OnOkClick then performs the relaunch
 * or the logon. Elevate shows the form through the validator and copies the form's impersonation
 * context and relaunch flag into the caller's scope.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

internal sealed class ElevationPromptForm : Form
{
	private const uint BCM_SETSHIELD = 0x160C;
	private const int LOGON32_LOGON_INTERACTIVE = 2;
	private const int LOGON32_PROVIDER_DEFAULT = 0;
	private const int SecurityImpersonation = 2;

	private LicenseValidator2 validator;
	private Button cancelButton;
	private Button okButton;
	private PictureBox iconPictureBox;
	private DropShadowLabel messageLabel;
	private GroupBox credentialsGroupBox;
	private DropShadowLabel passwordLabel;
	private DropShadowLabel userNameLabel;
	private PictureBox warningPictureBox;
	private DropShadowLabel hintLabel;
	private CueTextBox passwordTextBox;
	private CueTextBox userNameTextBox;
	private GradientPanel headerPanel;
	private DropShadowLabel infoLabel;
	private IContainer components;
	private bool relaunch;
	private WindowsImpersonationContext impersonationContext;

	public ElevationPromptForm(LicenseValidator2 validator)
	{
		AutoScaleMode = AutoScaleMode.Dpi;
		Font = SystemFonts.MessageBoxFont;
		InitializeComponent();
		this.validator = validator;
		passwordTextBox.MaskChar = '●';
		warningPictureBox.Image = ImageResources.LoadImage12();
		iconPictureBox.Image = ImageResources.LoadImage06();
		messageLabel.Text = Translator.Translate(StringResolver.Lookup(966147615), new object[] { validator.GetProductInfo().GetName() });
		Translator.TranslateControl(this, true, new object[0]);

		int family = (int)OperatingSystemInfo.GetCurrent().GetFamily();
		// Families 81 through 95 keep the credential fields and hide the info label. Outside that
		// range, the form offers a relaunch if a helper path exists; otherwise it hides OK and
		// shows an explanation chosen by which side of the range the family lies on.
		if (family >= 96 || family <= 80)
		{
			if (validator.GetOptions().GetHelperPath() != null)
			{
				relaunch = true;
				okButton.Text = Translator.Translate(StringResolver.Lookup(966146556), new object[0]);
				infoLabel.Text = Translator.Translate(StringResolver.Lookup(966146511), new object[0]);
				okButton.FlatStyle = FlatStyle.System;
				// BCM_SETSHIELD with a nonzero lParam makes the button draw the elevation shield,
				// which needs FlatStyle.System to be set first.
				NativeMethods.SendMessage(okButton.Handle, BCM_SETSHIELD, IntPtr.Zero, new IntPtr(1));
				return;
			}
			okButton.Visible = false;
			cancelButton.Text = Translator.Translate(StringResolver.Lookup(966146473), new object[0]);
			infoLabel.Text = Translator.Translate(StringResolver.Lookup(family >= 96 ? 966146488 : 966146436), new object[0]);
			return;
		}
		infoLabel.Visible = false;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		okButton = new ActionButton();
		cancelButton = new ActionButton();
		headerPanel = new GradientPanel();
		credentialsGroupBox = new GroupBox();
		passwordLabel = new DropShadowLabel();
		userNameLabel = new DropShadowLabel();
		warningPictureBox = new PictureBox();
		hintLabel = new DropShadowLabel();
		passwordTextBox = new CueTextBox();
		userNameTextBox = new CueTextBox();
		infoLabel = new DropShadowLabel();
		messageLabel = new DropShadowLabel();
		iconPictureBox = new PictureBox();
		headerPanel.SuspendLayout();
		credentialsGroupBox.SuspendLayout();
		SuspendLayout();
		// 
		// okButton
		// 
		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		okButton.Location = new Point(215, 224);
		okButton.Name = StringResolver.Lookup(966146415);
		okButton.Size = new Size(100, 26);
		okButton.TabIndex = 1;
		okButton.Text = StringResolver.Lookup(966146425);
		okButton.Click += new EventHandler(OnOkClick);
		// 
		// cancelButton
		// 
		cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(321, 224);
		cancelButton.Name = StringResolver.Lookup(966146422);
		cancelButton.Size = new Size(100, 26);
		cancelButton.TabIndex = 2;
		cancelButton.Text = StringResolver.Lookup(966140851);
		// 
		// headerPanel
		// 
		headerPanel.BackColor = Color.White;
		headerPanel.Controls.Add(infoLabel);
		headerPanel.Controls.Add(messageLabel);
		headerPanel.Controls.Add(iconPictureBox);
		headerPanel.Controls.Add(credentialsGroupBox);
		headerPanel.Dock = DockStyle.Top;
		headerPanel.Location = new Point(0, 0);
		headerPanel.Name = StringResolver.Lookup(966146372);
		headerPanel.Size = new Size(429, 216);
		headerPanel.TabIndex = 0;
		// 
		// credentialsGroupBox
		// 
		credentialsGroupBox.Controls.Add(passwordLabel);
		credentialsGroupBox.Controls.Add(userNameLabel);
		credentialsGroupBox.Controls.Add(warningPictureBox);
		credentialsGroupBox.Controls.Add(hintLabel);
		credentialsGroupBox.Controls.Add(passwordTextBox);
		credentialsGroupBox.Controls.Add(userNameTextBox);
		credentialsGroupBox.FlatStyle = FlatStyle.System;
		credentialsGroupBox.Location = new Point(73, 75);
		credentialsGroupBox.Name = StringResolver.Lookup(966146391);
		credentialsGroupBox.Size = new Size(346, 125);
		credentialsGroupBox.TabIndex = 8;
		credentialsGroupBox.TabStop = false;
		credentialsGroupBox.Text = StringResolver.Lookup(966146367);
		// 
		// passwordLabel
		// 
		passwordLabel.AutoSize = true;
		passwordLabel.Location = new Point(12, 68);
		passwordLabel.Name = StringResolver.Lookup(966146309);
		passwordLabel.Size = new Size(74, 15);
		passwordLabel.TabIndex = 2;
		passwordLabel.Text = StringResolver.Lookup(966146280);
		// 
		// userNameLabel
		// 
		userNameLabel.AutoSize = true;
		userNameLabel.Location = new Point(12, 19);
		userNameLabel.Name = StringResolver.Lookup(966146299);
		userNameLabel.Size = new Size(76, 15);
		userNameLabel.TabIndex = 0;
		userNameLabel.Text = StringResolver.Lookup(966146254);
		// 
		// warningPictureBox
		// 
		warningPictureBox.Location = new Point(198, 38);
		warningPictureBox.Name = StringResolver.Lookup(966146257);
		warningPictureBox.Size = new Size(16, 17);
		warningPictureBox.TabIndex = 12;
		warningPictureBox.TabStop = false;
		// 
		// hintLabel
		// 
		hintLabel.Location = new Point(220, 35);
		hintLabel.Name = StringResolver.Lookup(966146215);
		hintLabel.Size = new Size(120, 52);
		hintLabel.TabIndex = 4;
		hintLabel.Text = StringResolver.Lookup(966146186);
		// 
		// passwordTextBox
		// 
		passwordTextBox.SetImage(null);
		passwordTextBox.Location = new Point(15, 87);
		passwordTextBox.CueFont = null;
		passwordTextBox.Name = StringResolver.Lookup(966146194);
		passwordTextBox.CueText = string.Empty;
		passwordTextBox.Size = new Size(161, 20);
		passwordTextBox.TabIndex = 3;
		// 
		// userNameTextBox
		// 
		userNameTextBox.SetImage(null);
		userNameTextBox.Location = new Point(15, 38);
		userNameTextBox.CueFont = null;
		userNameTextBox.Name = StringResolver.Lookup(966146146);
		userNameTextBox.CueText = string.Empty;
		userNameTextBox.Size = new Size(161, 20);
		userNameTextBox.TabIndex = 1;
		// 
		// infoLabel
		// 
		infoLabel.Location = new Point(73, 75);
		infoLabel.Name = StringResolver.Lookup(966146162);
		infoLabel.Size = new Size(346, 125);
		infoLabel.TabIndex = 9;
		infoLabel.Text = StringResolver.Lookup(966146117);
		// 
		// messageLabel
		// 
		messageLabel.Location = new Point(70, 12);
		messageLabel.Name = StringResolver.Lookup(966146080);
		messageLabel.Size = new Size(349, 57);
		messageLabel.TabIndex = 7;
		messageLabel.Text = StringResolver.Lookup(966146099);
		// 
		// iconPictureBox
		// 
		iconPictureBox.BackColor = Color.Transparent;
		iconPictureBox.Location = new Point(12, 12);
		iconPictureBox.Name = StringResolver.Lookup(966146065);
		iconPictureBox.Size = new Size(48, 48);
		iconPictureBox.TabIndex = 6;
		iconPictureBox.TabStop = false;
		// 
		// ElevationPromptForm
		// 
		AcceptButton = (IButtonControl)okButton;
		CancelButton = (IButtonControl)cancelButton;
		ClientSize = new Size(429, 258);
		Controls.Add(okButton);
		Controls.Add(cancelButton);
		Controls.Add(headerPanel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringResolver.Lookup(966147053);
		StartPosition = FormStartPosition.CenterParent;
		Text = StringResolver.Lookup(966147016);
		headerPanel.ResumeLayout(false);
		credentialsGroupBox.ResumeLayout(false);
		credentialsGroupBox.PerformLayout();
		ResumeLayout(false);
	}

	public bool IsRelaunchAllowed()
	{
		return relaunch;
	}

	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);
		userNameTextBox.Select();
	}

	private void OnOkClick(object sender, EventArgs e)
	{
		if (relaunch)
		{
			Process process = null;
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = true;
				string location = typeof(DocumentItem).Assembly.Location;
				if (location != null)
				{
					startInfo.WorkingDirectory = Path.GetDirectoryName(location);
					startInfo.Arguments = string.Format(StringResolver.Lookup(966147025), location);
				}
				startInfo.Verb = StringResolver.Lookup(966146989);
				startInfo.FileName = validator.GetOptions().GetHelperPath();
				process = Process.Start(startInfo);
				// Waits at most 30 seconds; a helper that is still running or exits with a nonzero
				// code counts as a failure, and the dialog stays open.
				if (process.WaitForExit(30000) && process.ExitCode == 0)
				{
					DialogResult = DialogResult.OK;
				}
				else
				{
					MessageDialog.Show(this, StringResolver.Lookup(966147001), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch (Win32Exception)
			{
				// Process.Start throws Win32Exception itself, for example when the elevation
				// prompt is declined; in that case process is still null and nothing is shown.
				if (process != null)
				{
					MessageDialog.Show(this, process.StandardOutput.ToString());
				}
			}
			return;
		}

		if (userNameTextBox.Text.Length == 0 || passwordTextBox.Text.Length == 0)
		{
			MessageDialog.Show(this, StringResolver.Lookup(966146971), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}

		IntPtr token = IntPtr.Zero;
		IntPtr duplicateToken = IntPtr.Zero;
		try
		{
			string user, domain;
			CompatibilityHelper.SplitDomainUser(userNameTextBox.Text, out user, out domain);
			// If no domain was split off and the name is not in user@domain form, the domain is
			// taken from an environment variable.
			if (domain == null && user.IndexOf('@') < 0)
			{
				domain = Environment.GetEnvironmentVariable(StringResolver.Lookup(966146928));
			}
			// An interactive logon gives a primary token, and DuplicateToken turns it into an
			// impersonation-level token that WindowsIdentity can use.
			if (NativeMethods.LogonUser(user, domain, passwordTextBox.Text, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref token))
			{
				if (NativeMethods.DuplicateToken(token, SecurityImpersonation, ref duplicateToken))
				{
					WindowsIdentity identity = new WindowsIdentity(duplicateToken);
					// Valid credentials without the Administrators role are rejected; returning
					// here still runs the finally block, so both handles are closed.
					if (!new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
					{
						MessageDialog.Show(this, Translator.Translate(StringResolver.Lookup(966146881), new object[] { userNameTextBox.Text }), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
					// WindowsIdentity holds its own copy of the token, so impersonation continues
					// after the handles are closed below.
					impersonationContext = identity.Impersonate();
				}
			}
			else
			{
				// The last Win32 error is read first, before any other call can overwrite it.
				int errorCode = Marshal.GetLastWin32Error();
				Win32Exception error = new Win32Exception(errorCode);
				MessageDialog.Show(this, string.Format(StringResolver.Lookup(966146857), Translator.Translate(StringResolver.Lookup(966146869), new object[0]), errorCode, error.ToString()), null, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, DialogOptions.SupportButtons);
				return;
			}
		}
		finally
		{
			if (token != IntPtr.Zero)
			{
				NativeMethods.CloseHandle(token);
			}
			if (duplicateToken != IntPtr.Zero)
			{
				NativeMethods.CloseHandle(duplicateToken);
			}
		}
		DialogResult = DialogResult.OK;
	}

	internal static bool Elevate(LicenseValidator2 validator, ref ImpersonationScope scope)
	{
		using (ElevationPromptForm form = new ElevationPromptForm(validator))
		{
			if (validator.ShowFormDialog(form) == DialogResult.OK)
			{
				scope.impersonation = form.impersonationContext;
				// On any result other than OK the scope keeps what was passed in; the return value
				// comes from scope.IsImpersonating in either case.
				scope.impersonated = form.IsRelaunchAllowed();
			}
		}
		return scope.IsImpersonating();
	}
}
