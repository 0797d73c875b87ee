/// <summary>
/// Shows a confirmation screen for a license item. InitializeComponent lays out a title, message,
/// footer and a hidden warning row in the inherited sidebar and content panel. On load, the item's
/// server address supplies the large icon, and a non-empty feature list reveals the warning row.
/// OnNotSupported fills in the message and adds a cancel button, an accept button and a link. The
/// accept button asks Yes/No before switching to a DeactivationForm, whose result goes to
/// SetAction.
/// </summary>
internal sealed class ConfirmDialog : ImagePanel {
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private DropShadowLabel titleLabel;
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private DropShadowLabel messageLabel;
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private DropShadowLabel footerLabel;
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private IconBox warningIcon;
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private DropShadowLabel warningLabel;
	public ConfirmDialog(LicenseItem model) : base((LicenseComponent2)model) {
		this.InitializeComponent();
	}
	private void InitializeComponent() {
		this.titleLabel = new DropShadowLabel();
		this.messageLabel = new DropShadowLabel();
		this.footerLabel = new DropShadowLabel();
		this.warningLabel = new DropShadowLabel();
		this.warningIcon = new IconBox();
		this.contentPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.warningIcon)).BeginInit();
		this.SuspendLayout();
		this.sidebar.Location = new System.Drawing.Point( 0, 0 );
		this.sidebar.Size = new System.Drawing.Size( 170, 421 );
		this.contentPanel.Controls.Add( this.warningIcon );
		this.contentPanel.Controls.Add( this.warningLabel );
		this.contentPanel.Controls.Add( this.footerLabel );
		this.contentPanel.Controls.Add( this.messageLabel );
		this.contentPanel.Controls.Add( this.titleLabel );
		this.contentPanel.Location = new System.Drawing.Point( 170, 0 );
		this.contentPanel.Size = new System.Drawing.Size( 514, 421 );
		this.titleLabel.Location = new System.Drawing.Point( 14, 16 );
		this.titleLabel.Name = StringResolver.Lookup( 966132369 );
		this.titleLabel.Size = new System.Drawing.Size( 482, 34 );
		this.titleLabel.TabIndex = 0;
		this.titleLabel.Text = StringResolver.Lookup( 966144281 );
		this.titleLabel.wyq = new string[]{ StringResolver.Lookup( 966132294 ), StringResolver.Lookup( 966132267 ) };
		this.messageLabel.Location = new System.Drawing.Point( 16, 50 );
		this.messageLabel.Name = StringResolver.Lookup( 966140099 );
		this.messageLabel.Size = new System.Drawing.Size( 482, 117 );
		this.messageLabel.TabIndex = 0;
		this.messageLabel.TextMode = LabelTextMode.Multiline;
		this.footerLabel.Location = new System.Drawing.Point( 16, 357 );
		this.footerLabel.Name = StringResolver.Lookup( 966144227 );
		this.footerLabel.Size = new System.Drawing.Size( 482, 48 );
		this.footerLabel.TabIndex = 13;
		this.footerLabel.Text = StringResolver.Lookup( 966144242 );
		this.footerLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		this.warningLabel.Location = new System.Drawing.Point( 38, 168 );
		this.warningLabel.Name = StringResolver.Lookup( 966144215 );
		this.warningLabel.Size = new System.Drawing.Size( 460, 40 );
		this.warningLabel.TabIndex = 14;
		this.warningLabel.Text = StringResolver.Lookup( 966144187 );
		this.warningLabel.Visible = false;
		this.warningIcon.BackColor = System.Drawing.Color.Transparent;
		this.warningIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		this.warningIcon.Location = new System.Drawing.Point( 16, 168 );
		this.warningIcon.Name = StringResolver.Lookup( 966144158 );
		this.warningIcon.ShowShadow = false;
		this.warningIcon.Size = new System.Drawing.Size( 16, 16 );
		this.warningIcon.TabIndex = 15;
		this.warningIcon.TabStop = false;
		this.warningIcon.Visible = false;
		this.AutoScaleDimensions = new System.Drawing.SizeF( 96f, 96f );
		this.Name = StringResolver.Lookup( 966144102 );
		this.contentPanel.ResumeLayout( false );
		((System.ComponentModel.ISupportInitialize)(this.warningIcon)).EndInit();
		this.ResumeLayout( false );
	}
	protected internal override void OnLoadRequested(LicenseSession caller) {
		base.OnLoadRequested( caller );
		LicenseItem license = this.GetModel() as LicenseItem;
		if( license.GetServerAddress() != null ) {
			LargeIcon = SecurityConfig.LoadImage( license.GetServerAddress(), caller );
		}
		// The warning icon and label start hidden and are shown together only when the item has at
		// least one feature.
		if( license.GetFeatures().Count > 0 ) {
			this.warningIcon.Visible = true;
			this.warningIcon.Image = ImageResources.LoadImage17();
			this.warningLabel.Visible = true;
		}
	}
	protected void Dismiss() {
		this.Navigate( StringResolver.Lookup( 966141184 ), (ResultCallback)null );
	}
	protected internal override void OnNotSupported() {
		this.messageLabel.Text = Translator.Translate( StringResolver.Lookup( 966144078 ), new object[]{ this.GetSession().lih().GetProductInfo().fmq() } );
		System.Windows.Forms.Button button = this.CreateButton( StringResolver.Lookup( 966140851 ), 30 );
		button.Click += new System.EventHandler( this.OnCancelClick );
		this.Session.CancelButton = button;
		button = this.CreateButton( StringResolver.Lookup( 966144042 ) );
		button.Click += new System.EventHandler( delegate(object sender, System.EventArgs e)
		{
			if( this.ShowMessage( Translator.Translate( StringResolver.Lookup( 966144029 ), new object[]{ this.GetSession().lih().GetProductInfo().fmq() } ), StringResolver.Lookup( 966139769 ), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation ) == System.Windows.Forms.DialogResult.Yes ) {
				// Switching happens only after a Yes answer; the form's result code comes back
				// through OnSwitchResult.
				this.SwitchTo( new DeactivationForm( this.GetModel() as LicenseItem ), new ResultCallback( this.OnSwitchResult ), true );
			}
		} );
		this.Session.AcceptButton = button;
		this.CreateLabel( StringResolver.Lookup( 966144063 ), StringResolver.Lookup( 966140020 ), ImageResources.LoadImage12() ).Click += new System.EventHandler( this.OnLinkClick );
		this.AddHelpLabel();
	}
	private void OnSwitchResult( ResultCode result ) {
		this.SetAction( result );
	}
	private void OnCancelClick( object sender, System.EventArgs e ) {
		// Cancelling reports Failure as this screen's outcome.
		this.SetAction( ResultCode.Failure );
	}
	private void OnLinkClick( object sender, System.EventArgs e ) {
		this.Dismiss();
	}
	protected internal override void RefreshTheme() {
		base.RefreshTheme();
		// The title font is set after the base refresh, so the session's font stays on the title
		// after each theme change.
		this.titleLabel.Font = this.GetSession().lio();
	}
	protected override void OpenHelp() {
		this.Navigate( StringResolver.Lookup( 966145023 ), (ResultCallback)null );
	}
}
