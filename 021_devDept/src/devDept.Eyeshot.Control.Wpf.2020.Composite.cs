internal sealed class ItemShape : Element2 {
	internal double X;
	internal double Y;
	internal double Z;
	internal ItemShape( ConfigRecord _model, System.Collections.Hashtable drawingParams ) : base( _model.ffa, _model.fez, string.Empty, drawingParams ) {
		// The position is taken from row 0 of the record, with columns 0, 1 and 2 giving X, Y and
		// Z.
		lpu = _model.ffo( 0 );
		X = _model.ffq( 0, 0 );
		Y = _model.ffq( 0, 1 );
		Z = _model.ffq( 0, 2 );
	}
}
internal sealed class PointSet : ProfileBase {
	public System.Collections.Generic.List<LabelInfo> Points = default( System.Collections.Generic.List<LabelInfo> );
	public PointSet( string text, double width, double textHeight, double[,] plane, bool isVisible, string layer, System.Drawing.Color color ) : base( plane, isVisible, layer, color ) {
		// StringSplitOptions.None keeps empty lines, so a blank line still produces its own label.
		string[] array = text.Split( new string[]{ System.Environment.NewLine }, System.StringSplitOptions.None );
		this.Points = new System.Collections.Generic.List<LabelInfo>();
		for( int i = 0; i < array.Length; i++ ) {
			string text2 = array[ i ];
			this.Points.Add( new LabelInfo( text2, width, textHeight ) );
		}
		this.fdd = 212;
		this.fde = StringResolver.Lookup( 966132267 );
	}
	public PointSet( int code, int textCount, int linesPerText, int septetsPerText, bool hasZValues, bool hasPlane, int n32 ) : base( code, textCount, linesPerText, septetsPerText, hasZValues, hasPlane, n32 ) {
	}
	public override void __naa05eddb6fd2209db336fa15( System.Collections.Generic.Dictionary<string, int> dictionary ) {
		base.__naa05eddb6fd2209db336fa15( dictionary );
		int count = this.Points.Count;
		this.fer( count, ',' );
		for( int i = 0; i < count; i++ ) {
			LabelInfo _text = this.Points[ i ];
			// The field order here must match the 12-field layout that Load indexes. Text goes
			// last, after its length.
			this.fer( _text.text.Length, ',' );
			this.fet( _text.width, ',' );
			this.fet( _text.height, ',' );
			this.fer( _text.lineCount, ',' );
			this.fet( _text.angle, ',' );
			this.fet( _text.offset, ',' );
			this.fer( _text.horizontalAlign, ',' );
			this.fer( _text.verticalAlign, ',' );
			this.fet( _text.origin.X, ',' );
			this.fet( _text.origin.Y, ',' );
			this.fet( _text.origin.Z, ',' );
			// Only the final label's text is terminated with ';'. Every other field ends with ','.
			// A reader relies on the ';' to find the end of the record.
			if( i == count - 1 ) {
				this.feu( _text.text, ';' );
			} else {
				this.feu( _text.text, ',' );
			}
		}
	}
	public override void Load( string line, System.Collections.Generic.List<EntityBase> mirroredEntities ) {
		string[] array = EntityBase.few( line );
		// Index 1 holds the label count written first by the serializer. It also sets the list
		// capacity.
		int num = StringUtility.ParseCount( array[ 1 ] );
		this.Points = new System.Collections.Generic.List<LabelInfo>( num );
		try {
			for( int i = 0; i < num; i++ ) {
				// Each label takes 12 consecutive fields starting at index 2, in the order the
				// writer emits them. For label i=1 the fields run from index 14 to 25, with the
				// text at 13 + 12 = 25.
				string s = array[ 5 + i * 12 ];
				string s2 = array[ 6 + i * 12 ];
				string s3 = array[ 7 + i * 12 ];
				string s4 = array[ 8 + i * 12 ];
				// The five optional fields may be empty and then fall back to 0. The other seven
				// fields are parsed without that guard.
				string s5 = array[ 9 + i * 12 ];
				LabelInfo item = new LabelInfo {
					textLength = StringUtility.ParseCount( array[ 2 + i * 12 ] ),
					width = devDept.Geometry.Utility.DoubleParse( array[ 3 + i * 12 ] ),
					height = devDept.Geometry.Utility.DoubleParse( array[ 4 + i * 12 ] ),
					lineCount = ( string.IsNullOrEmpty( s ) ? 0 : StringUtility.ParseCount( s ) ),
					angle = ( string.IsNullOrEmpty( s2 ) ? 0.0 : devDept.Geometry.Utility.DoubleParse( s2 ) ),
					offset = ( string.IsNullOrEmpty( s3 ) ? 0.0 : devDept.Geometry.Utility.DoubleParse( s3 ) ),
					horizontalAlign = ( string.IsNullOrEmpty( s4 ) ? 0 : StringUtility.ParseCount( s4 ) ),
					verticalAlign = ( string.IsNullOrEmpty( s5 ) ? 0 : StringUtility.ParseCount( s5 ) ),
					origin = new devDept.Geometry.Point3D( devDept.Geometry.Utility.DoubleParse( array[ 10 + i * 12 ] ), devDept.Geometry.Utility.DoubleParse( array[ 11 + i * 12 ] ), devDept.Geometry.Utility.DoubleParse( array[ 12 + i * 12 ] ) ),
					text = array[ 13 + i * 12 ]
				};
				this.Points.Add( item );
			}
		} catch( System.Exception ) {
		}
	}
	public override void WriteTo( System.IO.TextWriter fileStr, ref int nLines ) {
		int num = 0;
		if( this.flh != null ) {
			if( this.fdk ) {
				num = this.fdh[ 1 ].fdx();
			} else {
				num = this.fdh[ 0 ].fdx();
			}
		}
		this.feo( fileStr, this.fdf, 0, 0, 0, num, 0, nLines, 0, 0 );
		// The caller's line counter is advanced by two for this entity.
		nLines += 2;
	}
}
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
	public ConfirmDialog(ProductLicense2 model) : base((LicenseItem)model) {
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
		this.messageLabel.wyr = LabelTextMode.Multiline;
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
		this.warningIcon.wym = false;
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
	protected internal override void OnLoadRequested(LicenseValidator2 caller) {
		base.OnLoadRequested( caller );
		ProductLicense2 license = this.GetModel() as ProductLicense2;
		if( license.GetServerAddress() != null ) {
			LargeIcon = CompatibilityHelper.LoadImage( license.GetServerAddress(), caller );
		}
		// The warning icon and label stay hidden unless the license reports at least one feature.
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
		// This button is registered as the session's cancel button, and clicking it reports
		// Failure.
		System.Windows.Forms.Button button = this.CreateButton( StringResolver.Lookup( 966140851 ), 30 );
		button.Click += new System.EventHandler( this.OnCancelClick );
		this.Session.CancelButton = button;
		// The accept button asks a Yes/No question first and only switches to the deactivation
		// form on Yes.
		button = this.CreateButton( StringResolver.Lookup( 966144042 ) );
		button.Click += new System.EventHandler( delegate(object sender, System.EventArgs e)
		{
			if( this.ShowMessage( Translator.Translate( StringResolver.Lookup( 966144029 ), new object[]{ this.GetSession().lih().GetProductInfo().fmq() } ), StringResolver.Lookup( 966139769 ), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation ) == System.Windows.Forms.DialogResult.Yes ) {
				this.SwitchTo( new DeactivationForm( this.GetModel() as ProductLicense2 ), new ResultCallback( this.OnSwitchResult ), true );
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
		this.SetAction( ResultCode.Failure );
	}
	private void OnLinkClick( object sender, System.EventArgs e ) {
		this.Dismiss();
	}
	protected internal override void RefreshTheme() {
		base.RefreshTheme();
		this.titleLabel.Font = this.GetSession().lio();
	}
	protected override void OpenHelp() {
		this.Navigate( StringResolver.Lookup( 966145023 ), (ResultCallback)null );
	}
}
internal sealed class IntegerArray : EntityBase {
	public int Count;
	public int[] Values;
	private int reserved;
	public IntegerArray( int mirrOption, int[] entities, bool isVisible, string layer, System.Drawing.Color color ) : base( StringResolver.Lookup( 966157161 ), isVisible, layer, color ) {
		this.Count = mirrOption;
		this.Values = entities;
		this.fdd = 143;
		this.fde = StringResolver.Lookup( 965886528 );
	}
	public IntegerArray( int code, int textCount, int linesPerText, int septetsPerText, bool hasZValues, bool hasPlane, int n32 ) : base( code, textCount, linesPerText, septetsPerText, hasZValues, hasPlane, n32 ) {
	}
	public override void __naa05eddb6fd2209db336fa15( System.Collections.Generic.Dictionary<string, int> dictionary ) {
		base.__naa05eddb6fd2209db336fa15( dictionary );
		// A leading 0 is written first, and Load reads it back into reserved at index 1. Count
		// follows, then the number of values, then the values.
		this.fer( 0, ',' );
		this.fer( this.Count, ',' );
		int num = this.Values.Length;
		this.fer( num, ',' );
		for( int i = 0; i < num; i++ ) {
			if( i == num - 1 ) {
				this.fer( this.Values[ i ], ';' );
			} else {
				this.fer( this.Values[ i ], ',' );
			}
		}
	}
	public override void Load( string line, System.Collections.Generic.List<EntityBase> mirroredEntities ) {
		string[] array = EntityBase.few( line );
		this.reserved = StringUtility.ParseCount( array[ 1 ] );
		this.Count = StringUtility.ParseCount( array[ 2 ] );
		base.fdv( this.Count, mirroredEntities );
		// The number of values comes from index 3, and the values themselves start at index 4.
		this.Values = new int[ StringUtility.ParseCount( array[ 3 ] ) ];
		if( this.Values.Length != 0 ) {
			for( int i = 0; i < this.Values.Length; i++ ) {
				this.Values[ i ] = StringUtility.ParseCount( array[ 4 + i ] );
				base.fdv( this.Values[ i ], mirroredEntities );
			}
		}
	}
}
internal sealed class ReadResult {
	public ReadResult( int x, int y ) {
	}
	public static ReadResult Read( EntitySnapshot reader ) {
		ByteBuffer buffer = reader.GetSource();
		int num = buffer.ReadUShortCount();
		// Only counts 1 and 2 are accepted. Any other value throws, with the value appended to the
		// message.
		if( num != 1 && num != 2 ) {
			throw new System.ArgumentException( StringResolver.Lookup( 966225575 ) + num );
		}
		int x = buffer.ReadCount();
		return new ReadResult( num, x );
	}
}
internal sealed class SingleValue {
	public SingleValue( int x ) {
	}
	public static SingleValue Read( EntitySnapshot reader ) {
		return new SingleValue( reader.GetSource().ReadUShortCount() );
	}
}
