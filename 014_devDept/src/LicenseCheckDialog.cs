/*
 * A panel that runs one LicenseCheckEntry per license item and turns their combined results into
 * an outcome. RefreshStatus, called when the panel becomes visible with dij set and again after
 * Retry, creates entries whose checkers report through one shared completion delegate. A checker
 * counts as pending while its dwb() returns false. The last one to finish picks djb with
 * Incomplete or Retry, a success layout, or the error panel. The progress bar runs as a marquee,
 * or through a one-second timer when the marquee style cannot be set.
 */
using System;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

sealed class LicenseCheckDialog : BasePanel
{
	LicenseCheckEntry[] entries;
	LicenseItem[] items;
	System.Windows.Forms.Timer progressTimer;
	Button closeButton;
	Button laterButton;
	Button retryButton;

	/// <summary>
	/// True only when every item passes the first IItem test; an empty list leaves it true, and it
	/// chooses the status and message texts.
	/// </summary>
	bool allItemsReady;
	ProgressBar progressBar;
	TextLabel statusLabel;
	Panel errorPanel;
	TextLabel messageLabel;
	Button detailsButton;
	PictureBox iconPicture;
	TextLabel successLabel;

	public LicenseCheckDialog( LicenseItem[] list )
		: base( null )
	{
		InitializeComponent();
		// If setting Marquee throws, the fallback timer steps the bar once a second, and whether
		// it exists later decides how OnRetryClick restarts the animation.
		try
		{
			progressBar.Style = ProgressBarStyle.Marquee;
		}
		catch
		{
			progressTimer = new System.Windows.Forms.Timer();
			progressTimer.Interval = 1000;
			progressTimer.Tick += new EventHandler( OnTimerTick );
		}

		iconPicture.Image = ImageResources2.erw();
		items = list;
		allItemsReady = true;
		foreach ( LicenseItem t in list )
		{
			if ( ! ( (IItem)t ).__n98d46a7b7a627059f5007d70() )
			{
				allItemsReady = false;
				break;
			}
		}
	}

	protected override void Dispose( bool disposing )
	{
		base.Dispose( disposing );
	}

	/// <summary>
	/// errorPanel and successLabel start hidden, and the bar's Maximum of 10 sets how long the
	/// timer fallback takes to wrap.
	/// </summary>
	void InitializeComponent()
	{
		progressBar = new ProgressBar();
		statusLabel = new TextLabel();
		errorPanel = new Panel();
		iconPicture = new PictureBox();
		detailsButton = new ActionButton();
		messageLabel = new TextLabel();
		successLabel = new TextLabel();
		errorPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// progressBar
		// 
		progressBar.Location = new System.Drawing.Point( 146, 160 );
		progressBar.Maximum = 10;
		progressBar.Name = StringTable.cyu(1542156502);
		progressBar.Size = new System.Drawing.Size( 392, 23 );
		progressBar.TabIndex = 0;
		// 
		// statusLabel
		// 
		statusLabel.AutoSize = true;
		statusLabel.Location = new System.Drawing.Point( 143, 131 );
		statusLabel.Name = StringTable.cyu(1542137428);
		statusLabel.Size = new System.Drawing.Size( 4, 17 );
		statusLabel.TabIndex = 1;
		statusLabel.rdk( LabelFontStyle.Bold );
		statusLabel.BackColor = System.Drawing.Color.Transparent;
		// 
		// errorPanel
		// 
		errorPanel.BackColor = System.Drawing.Color.Transparent;
		errorPanel.Controls.Add( iconPicture );
		errorPanel.Controls.Add( detailsButton );
		errorPanel.Controls.Add( messageLabel );
		errorPanel.Location = new System.Drawing.Point( 146, 212 );
		errorPanel.Name = StringTable.cyu(1542156525);
		errorPanel.Size = new System.Drawing.Size( 395, 116 );
		errorPanel.TabIndex = 3;
		errorPanel.Visible = false;
		// 
		// iconPicture
		// 
		iconPicture.Location = new System.Drawing.Point( 0, 0 );
		iconPicture.Name = StringTable.cyu(1542156435);
		iconPicture.Size = new System.Drawing.Size( 48, 48 );
		iconPicture.TabIndex = 6;
		iconPicture.TabStop = false;
		// 
		// detailsButton
		// 
		detailsButton.Location = new System.Drawing.Point( 297, 88 );
		detailsButton.Name = StringTable.cyu(1542156417);
		detailsButton.Size = new System.Drawing.Size( 95, 26 );
		detailsButton.TabIndex = 5;
		detailsButton.Text = StringTable.cyu(1542156464);
		detailsButton.Click += new EventHandler( OnDetailsClick );
		// 
		// messageLabel
		// 
		messageLabel.Location = new System.Drawing.Point( 54, 0 );
		messageLabel.Name = StringTable.cyu(1542156454);
		messageLabel.Size = new System.Drawing.Size( 341, 72 );
		messageLabel.TabIndex = 2;
		messageLabel.rdk( LabelFontStyle.Bold );
		// 
		// successLabel
		// 
		successLabel.AutoSize = true;
		successLabel.Location = new System.Drawing.Point( 144, 131 );
		successLabel.Name = StringTable.cyu(1542156650);
		successLabel.Size = new System.Drawing.Size( 122, 17 );
		successLabel.TabIndex = 4;
		successLabel.Text = StringTable.cyu(1542137471);
		successLabel.rdk( LabelFontStyle.Bold );
		successLabel.Visible = false;
		successLabel.BackColor = System.Drawing.Color.Transparent;
		// 
		// Scale
		// 
		successLabel.Scale( Metrics.Scale );
		// 
		// LicenseCheckDialog
		// 
		this.Controls.Add( successLabel );
		this.Controls.Add( errorPanel );
		this.Controls.Add( statusLabel );
		this.Controls.Add( progressBar );
		this.Name = StringTable.cyu(1542137370);
		errorPanel.ResumeLayout( false );
		this.ResumeLayout( false );
		this.PerformLayout();

	}

	/// <summary>
	/// Once the handle is gone, dwe is called on each checker that is still pending.
	/// </summary>
	protected override void DestroyHandle()
	{
		base.DestroyHandle();

		if ( entries != null )
		{
			foreach ( LicenseCheckEntry t in entries )
			{
				if ( t != null && t.checker != null && ! t.checker.dwb() )
				{
					t.checker.dwe();
				}
			}
		}
	}

	public void RefreshStatus()
	{
		statusLabel.Text = MessageFormatter.gqd( allItemsReady ? StringTable.cyu(1542137389) : StringTable.cyu(1542137346), new object[0] );

		// Allocated once with items.Length slots and reused afterward, so a retry keeps the
		// earlier results.
		if ( entries == null )
		{
			entries = new LicenseCheckEntry[ items.Length ];

		}
		for ( int i = 0; i < items.Length; i++ )
		{
			// Items whose collection is empty get no entry, and their null slots are skipped by
			// every loop; if all are empty, no checker starts and the delegate never runs.
			if ( ( items[ i ] as IItem ).__n5b241f53cc23564a06725f5e().Count != 0 )
			{
				// && binds tighter than ||, so a slot is rebuilt when it is empty, has no checker,
				// or has a finished checker whose result is neither Valid nor Retry; pending
				// checks and Valid or Retry results are kept.
				if ( entries[ i ] == null || entries[ i ].checker == null || entries[ i ].checker.dwb() && entries[ i ].Result != ValidationResult.Valid && entries[ i ].Result != ValidationResult.Retry )
				{
					entries[ i ] = new LicenseCheckEntry( (IItem)items[ i ], HostContext.fjq(), delegate( object sender, EventArgs e )
					{
						if ( Parent == null )
						{
							return;

						}
						bool valid = true;
						bool cancel = false;
						bool retry = false;
						foreach ( LicenseCheckEntry t in entries )
						{
							if ( t != null )
							{
								// A single pending checker makes this return, so only the last
								// completion decides.
								if ( t.checker != null && ! t.checker.dwb() )
								{
									return;

								}
								cancel |= t.Result == ValidationResult.Canceled;
								retry |= t.Result == ValidationResult.Retry;
								valid = valid && ( t.Result == ValidationResult.Retry || t.Result == ValidationResult.Valid );
							}
						}
						// Cancel outranks Retry, and Retry outranks success: Valid with Retry
						// gives djb(Retry), while Valid with Invalid falls through to the error
						// branch.
						if ( cancel )
						{
							djb( ResultCode.Incomplete );
						}
						else if ( retry )
						{
							djb( ResultCode.Retry );
						}
						else if ( valid )
						{
							// Layout changes are passed to the panel's thread with BeginInvoke.
							BeginInvoke( (MethodInvoker)delegate()
							{
								djh( (ControlState)TriBoolValue . Default , new Control[] { successLabel, progressBar, closeButton, statusLabel } );
								diz();
								Button tmp = diw( StringTable.cyu(1542156701) );
								tmp.Click += new EventHandler( OnDoneClick );
								dip().AcceptButton = tmp;
								tmp.Select();
							} );
						}
						else
						{
							// Passes Yes to djh for errorPanel, retryButton and laterButton, for
							// which OnRetryClick passes No, and Blocks ends the marquee.
							BeginInvoke( (MethodInvoker)delegate()
							{
								closeButton.Text = MessageFormatter.gqd( StringTable.cyu(1542156786), new object[0] );

								djh( (ControlState)TriBoolValue . Yes , new Control[] { errorPanel, retryButton, laterButton } );
								retryButton.Select();

								progressBar.Style = ProgressBarStyle.Blocks;

							} );
						}
					} );
				}
			}
		}
	}

	/// <summary>
	/// The timer fallback starts here. When dis() is true, close gets another caption and Retry and
	/// Later are hidden; close and Retry become dip()'s cancel and accept buttons.
	/// </summary>
	protected internal override void InitializeButtons()
	{
		if ( progressTimer != null )
		{
			progressTimer.Enabled = true;
		}

		messageLabel.Text = MessageFormatter.gqd( allItemsReady ? StringTable.cyu(1542137582) : StringTable.cyu(1542137551), new object[0] );
		if ( dis() )
		{
			closeButton = diw( StringTable.cyu(1542156736), 30 );
		}
		else
		{
			closeButton = diw( StringTable.cyu(1542156786), 30 );
		}
		closeButton.Click += new EventHandler( OnCloseClick );
		retryButton = diw( StringTable.cyu(1542156770) );
		retryButton.Click += new EventHandler( OnRetryClick );
		retryButton.Visible = ! dis();
		laterButton = diw( StringTable.cyu(1542157100) );
		laterButton.Image = ImageResources2.eru();
		laterButton.TextImageRelation = TextImageRelation.ImageBeforeText;
		laterButton.Click += new EventHandler( OnLaterClick );
		laterButton.Visible = ! dis();
		dip().CancelButton = closeButton;
		dip().AcceptButton = retryButton;
	}

	void OnDoneClick( object sender, EventArgs e )
	{
		djb( ResultCode.Success );
	}

	/// <summary>
	/// Ends with Canceled only when no checker is pending, which also holds when there are none;
	/// otherwise it calls dwe on every checker and leaves the panel open.
	/// </summary>
	void OnCloseClick( object sender, EventArgs e )
	{
		bool result = true;
		foreach ( LicenseCheckEntry t in entries )
		{
			if ( t != null && t.checker != null )
			{
				result &= t.checker.dwb();
			}
		}

		if ( result )
		{
			djb( ResultCode.Canceled );
		}
		else
		{
			foreach ( LicenseCheckEntry t in entries )
			{
				if ( t != null && t.checker != null )
				{
					t.checker.dwe();
				}
			}
		}
	}

	/// <summary>
	/// With Maximum 10 the bar wraps, so at 9 the increment reaches 10 and the value resets to
	/// Minimum; the timer stops once nothing is pending.
	/// </summary>
	void OnTimerTick( object sender, EventArgs e )
	{
		progressBar.Increment( 1 );
		if ( progressBar.Value == progressBar.Maximum )
		{
			progressBar.Value = progressBar.Minimum;

		}
		foreach ( LicenseCheckEntry t in entries )
		{
			if ( t != null && t.checker != null && ! t.checker.dwb() )
			{
				return;

			}
		}
		progressTimer.Enabled = false;
		progressBar.Value = progressBar.Minimum;
	}

	void OnLaterClick( object sender, EventArgs e )
	{
		djb( ResultCode.Incomplete );
	}

	/// <summary>
	/// Restarts the animation in the way the constructor chose, and RefreshStatus then rebuilds
	/// only the entries that failed.
	/// </summary>
	void OnRetryClick( object sender, EventArgs e )
	{
		closeButton.Text = MessageFormatter.gqd( StringTable.cyu(1542156736), new object[0] );

		djh( (ControlState)TriBoolValue . No , new Control[] { errorPanel, retryButton, laterButton } );
		if ( progressTimer != null )
		{
			progressTimer.Enabled = true;
		}
		else
		{
			progressBar.Style = ProgressBarStyle.Marquee;

		}
		RefreshStatus();
	}

	void OnDetailsClick( object sender, EventArgs e )
	{
		ErrorDetailsStore details = new ErrorDetailsStore( new[] { dip().fjq().eci() } );
		djd( new SupportMessage( null, null, MessageFormatter.gqd( StringTable.cyu(1542156681), new object[0] ), details, true ), null );
	}

	protected internal override void OnVisibleChangedCore( bool visible )
	{
		base.OnVisibleChangedCore( visible );
		// Non-short-circuit &: this refreshes only when dij and visible are both true.
		if ( dij & visible )
		{
			RefreshStatus();
		}
	}

	/// <summary>
	/// Result stays Invalid until the checker reports, and the callback stores dwf() before
	/// invoking the dialog's delegate so that delegate sees this result.
	/// </summary>
	sealed class LicenseCheckEntry
	{
		public LicenseValidator checker;
		public ValidationResult Result;
		EventHandler completed;

		public LicenseCheckEntry( IItem item, ValidationContext context, EventHandler onCompleted )
		{
			Result = ValidationResult.Invalid;
			completed = onCompleted;
			checker = item.__n2bf48e38f3f97773638a8d4d( context, true, delegate( object sender, EventArgs e )
			{
				Result = checker.dwf();
				if ( completed != null )
				{
					completed( sender, e );
				}
			} );
		}
	}
}
