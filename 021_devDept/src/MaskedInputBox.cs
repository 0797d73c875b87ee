using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

[Serializable]
internal partial class MaskedInputBox : global::System.Windows.Forms.Control
{
	private const int WM_SETFOCUS = 0x0007;
	private const int WM_CTLCOLOREDIT = 0x0133;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private global::System.Drawing.Bitmap backBitmap;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IntPtr hGlobalDDBPtr;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StringBuilder stringBuilder;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private InnerTextBox maskedTextBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private global::System.Drawing.Color backFadeColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string promptText;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private global::System.Drawing.Font promptFont;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private global::System.Drawing.Color promptColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string mask;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string maskDisplay;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private MaskChar[] parsedMask;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private global::System.Drawing.Color maskColor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool hideMaskOnLeave;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool allowSpace;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private char promptChar = 'X';

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool beepOnError = true;

	/// <summary>
	/// Constructs a new MaskedInputBox instance.
	/// </summary>
	public MaskedInputBox()
	{
		this.maskedTextBox = new InnerTextBox(this);
		this.maskedTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
		this.Height = this.maskedTextBox.PreferredHeight;
		hookUpControlEvents();
		this.Controls.Add(this.maskedTextBox);
		SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.SupportsTransparentBackColor | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
		BackColor = System.Drawing.SystemColors.Window;
	}

	static CharValidator letterOrDigitValidator = new CharValidator(isLetterOrDigit);
	static CharValidator anyCharValidator = new CharValidator(applyCasingOnly);
	static CharValidator digitValidator = new CharValidator(isDigit);
	static CharValidator numericValidator = new CharValidator(isNumeric);

	/// <summary>
	/// Disposes this instance of a <see cref="MaskedInputBox"/>.
	/// </summary>
	/// <param name="disposing"> Flag for disposing.</param>
	protected override void Dispose(bool disposing)
	{
		// Native handles held by this control are released after base disposal.
		base.Dispose(disposing);
		if (this.backBitmap != null)
		{
			this.backBitmap.Dispose();
		}

		NativeMethods.jah(this.hGlobalDDBPtr);
	}

	/// <summary>
	/// Gets or sets the background color for the control.
	/// </summary>
	public override global::System.Drawing.Color BackColor
	{
		get
		{
			return base.BackColor;
		}

		set
		{
			// Color.Empty resets to the default, so BackColor is never empty.
			if (value == global::System.Drawing.Color.Empty)
			{
				value = global::System.Drawing.SystemColors.Window;
			}

			base.BackColor = value;
		}
	}

	private bool ShouldSerializeBackColor()
	{
		return this.BackColor != global::System.Drawing.SystemColors.Window;
	}

	private void ResetBackColor()
	{
		this.BackColor = global::System.Drawing.SystemColors.Window;
		this.maskedTextBox.BackColor = global::System.Drawing.Color.Empty;
	}

	/// <summary>
	/// Gets or sets the foreground color of the control.
	/// </summary>
	public override global::System.Drawing.Color ForeColor
	{
		get
		{
			return base.ForeColor;
		}

		set
		{
			if (value == global::System.Drawing.Color.Empty)
			{
				value = global::System.Drawing.SystemColors.ControlText;
			}

			base.ForeColor = value;
			this.maskedTextBox.ForeColor = value;
		}
	}

	private bool ShouldSerializeForeColor()
	{
		return this.ForeColor != global::System.Drawing.SystemColors.ControlText;
	}

	private void ResetForeColor()
	{
		this.ForeColor = global::System.Drawing.SystemColors.ControlText;
		this.maskedTextBox.ForeColor = global::System.Drawing.Color.Empty;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NotifyParentProperty(true)]
	[global::System.ComponentModel.Description("The BackFadeColor value.")]
	[Category("Appearance")]
	public global::System.Drawing.Color BackFadeColor
	{
		get
		{
			return this.backFadeColor;
		}

		set
		{
			this.backFadeColor = value;
			OnAppearanceUpdated();
		}
	}

	private bool ShouldSerializeBackFadeColor()
	{
		return this.backFadeColor != global::System.Drawing.Color.Empty;
	}

	private void ResetBackFadeColor()
	{
		this.backFadeColor = global::System.Drawing.Color.Empty;
		OnAppearanceUpdated();
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NotifyParentProperty(true)]
	[Category("Appearance")]
	[global::System.ComponentModel.Description("The BorderStyle value.")]
	public global::System.Windows.Forms.BorderStyle BorderStyle
	{
		get
		{
			return this.maskedTextBox.BorderStyle;
		}

		set
		{
			this.maskedTextBox.BorderStyle = value;
			OnAppearanceUpdated();
		}
	}

	private bool ShouldSerializeBorderStyle()
	{
		return this.maskedTextBox.BorderStyle != global::System.Windows.Forms.BorderStyle.Fixed3D;
	}

	private void ResetBorderStyle()
	{
		this.maskedTextBox.BorderStyle = global::System.Windows.Forms.BorderStyle.Fixed3D;
		OnAppearanceUpdated();
	}

	/// <summary>
	/// Gets the required creation parameters when the handle to the control is created.
	/// </summary>
	protected override System.Windows.Forms.CreateParams CreateParams
	{
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		get
		{
			global::System.Windows.Forms.CreateParams createParams = base.CreateParams;
			// A null class name registers a plain window rather than a built-in control class.
			createParams.ClassName = null;
			return createParams;
		}
	}

	/// <summary>
	/// Gets or sets the current font used to display text in the control.
	/// </summary>
	public override global::System.Drawing.Font Font
	{
		get
		{
			return base.Font;
		}

		set
		{
			base.Font = value;
			this.maskedTextBox.Font = value;
		}
	}

	/// <summary>
	/// Gets or sets the text displayed in the control. This value includes prompt and literal characters.
	/// </summary>
	public override string Text
	{
		get
		{
			return this.maskedTextBox.Text;
		}

		set
		{
			if (value == null)
			{
				value = string.Empty;
			}

			// Without a mask the text is passed through unchecked.
			if ((this.mask == null) || (this.mask.Length == 0))
			{
				this.maskedTextBox.Text = value;
			}
			else
			{
				this.stringBuilder.Length = 0;
				this.stringBuilder.Append(value);

				int pos;
				// Masked text must fit from position 0. Text that does not fit throws instead of
				// being cut short.
				if (!TryMatch(this.stringBuilder, value, 0, out pos))
				{
					throw new ArgumentOutOfRangeException(StringResolver.Lookup(966132267), value, null);
				}

				WriteAt(this.stringBuilder, value, 0);
				this.maskedTextBox.Text = this.stringBuilder.ToString();
				this.maskedTextBox.SelectionLength = 0;
				// The caret is placed at the end of the new text.
				this.maskedTextBox.SelectionStart = this.maskedTextBox.Text.Length;
				OnAppearanceUpdated();
				// Setting the text from code drops the saved undo text, so an undo cannot bring
				// back earlier input.
				this.maskedTextBox.ClearSavedState();
			}
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Appearance")]
	public string PromptText
	{
		get
		{
			return this.promptText;
		}

		set
		{
			this.promptText = value;
			OnAppearanceUpdated();
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Appearance")]
	public global::System.Drawing.Font PromptFont
	{
		get
		{
			// Fallback order for the prompt font: the explicit font, the parent's font, the
			// designer's ambient font, then this control's own font.
			global::System.Drawing.Font result = this.promptFont;
			if (result != null)
			{
				return result;
			}
			else if (Parent != null)
			{
				global::System.Drawing.Font font = Parent.Font;
				if (font != null)
				{
					return font;
				}
			}

			if (this.Site != null)
			{
				AmbientProperties ap = this.Site.GetService(typeof(AmbientProperties)) as AmbientProperties;
				if ((ap != null) && (ap.Font != null))
				{
					return ap.Font;
				}
			}

			return Font;
		}

		set
		{
			this.promptFont = value;
			OnAppearanceUpdated();
		}
	}

	private void ResetPromptFont()
	{
		this.promptFont = null;
		OnAppearanceUpdated();
	}

	private bool ShouldSerializePromptFont()
	{
		return this.promptFont != null;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.Description("The PromptColor value.")]
	[Category("Appearance")]
	public global::System.Drawing.Color PromptColor
	{
		get
		{
			return this.promptColor;
		}

		set
		{
			this.promptColor = value;
			OnAppearanceUpdated();
		}
	}

	private bool ShouldSerializePromptColor()
	{
		return this.promptColor != global::System.Drawing.Color.Empty;
	}

	private void ResetPromptColor()
	{
		this.promptColor = global::System.Drawing.Color.Empty;
		OnAppearanceUpdated();
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Appearance")]
	public string Mask
	{
		get
		{
			return this.mask;
		}

		set
		{
			// A whitespace-only mask counts as no mask. A mask that parses to nothing also clears
			// the display and the parsed positions.
			if ((value != null) && (value.Trim().Length == 0))
			{
				value = null;
			}

			this.mask = value;
			if ((value != null) && UpdateMaskInformation(value))
			{
				// The shared builder is created only once. Its capacity is just a starting size.
				if (this.stringBuilder == null)
				{
					this.stringBuilder = new System.Text.StringBuilder(this.parsedMask.Length);
				}
			}
			else
			{
				this.parsedMask = null;
				this.maskDisplay = null;
				this.mask = null;
			}

			OnAppearanceUpdated();
		}
	}

	/// <summary>
	///     Gets the maximum length of the input mask that the user can enter, in characters.
	/// </summary>
	/// <returns>
	///     The number of characters the user can enter, in characters. The default value, if no mask is set, is
	///     <see cref="F:System.Int32.MaxValue" />.
	/// </returns>
	public int MaskLength()
	{
		if (this.parsedMask != null)
		{
			return this.parsedMask.Length;
		}

		// With no mask the length is unbounded.
		return int.MaxValue;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DefaultValue('X')]
	[NotifyParentProperty(true)]
	[global::System.ComponentModel.Description("The character to display to indicate a value is needed.")]
	[Category("Appearance")]
	public char PromptChar
	{
		get
		{
			return this.promptChar;
		}

		set
		{
			this.promptChar = value;
			// The prompt character is baked into the display template, so the mask is parsed again
			// when it changes.
			if (this.mask != null)
			{
				UpdateMaskInformation(this.mask);
			}

			OnAppearanceUpdated();
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.Description("The MaskColor value.")]
	[Category("Appearance")]
	public global::System.Drawing.Color MaskColor
	{
		get
		{
			return this.maskColor;
		}

		set
		{
			this.maskColor = value;
			OnAppearanceUpdated();
		}
	}

	private bool ShouldSerializeMaskColor()
	{
		return this.maskColor != global::System.Drawing.Color.Empty;
	}

	private void ResetMaskColor()
	{
		this.maskColor = global::System.Drawing.Color.Empty;
		OnAppearanceUpdated();
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DefaultValue(false)]
	[Category("Behavior")]
	public bool HideMaskOnLeave
	{
		get
		{
			return this.hideMaskOnLeave;
		}

		set
		{
			this.hideMaskOnLeave = value;
			OnAppearanceUpdated();
		}
	}

	/// <summary>
	/// Gets the current position of the cursor within the control.
	/// </summary>
	public int GetSelectionStart()
	{
		return this.maskedTextBox.SelectionStart;
	}

	/// <summary>
	/// Sets the current position of the cursor within the control.
	/// </summary>
	public void SetSelectionStart(int value)
	{
		this.maskedTextBox.SelectionStart = value;
	}

	private bool ShouldSerializeSelectionStart()
	{
		return false;
	}

	/// <summary>
	/// Gets the number of characters selected in the control's text.
	/// </summary>
	public int GetSelectionLength()
	{
		return this.maskedTextBox.SelectionLength;
	}

	/// <summary>
	/// Sets the number of characters selected in the control's text.
	/// </summary>
	public void SetSelectionLength(int value)
	{
		this.maskedTextBox.SelectionLength = value;
	}

	private bool ShouldSerializeSelectionLength()
	{
		return false;
	}

	/// <summary>
	/// Gets the characters currently selected in the masked textbox.
	/// </summary>
	public string GetSelectedText()
	{
		return this.maskedTextBox.SelectedText;
	}

	/// <summary>
	/// Replaces the characters currently selected in the masked textbox.
	/// </summary>
	public void SetSelectedText(string value)
	{
		if ((this.mask == null) || (this.mask.Length == 0))
		{
			this.maskedTextBox.SelectedText = value;
		}
		else
		{
			this.maskedTextBox.TryPasteText(value);
		}

		// Setting the selection from code is not undoable.
		this.maskedTextBox.ClearUndo();
		this.maskedTextBox.ClearSavedState();
	}

	private bool ShouldSerializeSelectedText()
	{
		return false;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Behavior")]
	[DefaultValue(false)]
	public bool IsReadOnly
	{
		get
		{
			return this.maskedTextBox.ReadOnly;
		}

		set
		{
			this.maskedTextBox.ReadOnly = value;
			OnAppearanceUpdated();
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DefaultValue(false)]
	[global::System.ComponentModel.Description("Indicates if space characters are always accepted as valid characters.")]
	[Category("Behavior")]
	public bool AllowSpace
	{
		get
		{
			return this.allowSpace;
		}

		set
		{
			this.allowSpace = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.Description("Indicates if an audible alert should be played when an invalid operation is attempted.")]
	[DefaultValue(true)]
	[Category("Behavior")]
	public bool BeepOnError
	{
		get
		{
			return this.beepOnError;
		}

		set
		{
			this.beepOnError = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Behavior")]
	public char PasswordChar
	{
		get
		{
			return this.maskedTextBox.PasswordChar;
		}

		set
		{
			this.maskedTextBox.PasswordChar = value;
			OnAppearanceUpdated();
		}
	}

	private void ResetPasswordChar()
	{
		this.maskedTextBox.PasswordChar = '\0';
		OnAppearanceUpdated();
	}

	private bool ShouldSerializePasswordChar()
	{
		return this.maskedTextBox.PasswordChar != 0;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DefaultValue(false)]
	[Category("Behavior")]
	public bool UseSystemPasswordChar
	{
		get
		{
			return this.maskedTextBox.UseSystemPasswordChar;
		}

		set
		{
			this.maskedTextBox.UseSystemPasswordChar = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Behavior")]
	[DefaultValue(global::System.Windows.Forms.CharacterCasing.Normal)]
	public global::System.Windows.Forms.CharacterCasing CharacterCasing
	{
		get
		{
			return this.maskedTextBox.CharacterCasing;
		}

		set
		{
			this.maskedTextBox.CharacterCasing = value;
		}
	}

	/// <summary>
	/// Processes window messages.
	/// </summary>
	/// <param name="m"> The window message.</param>
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
	protected override void WndProc(ref System.Windows.Forms.Message m)
	{
		switch (m.Msg)
		{
			// When a background handle is cached, the edit child's background request is answered
			// with it and the default handling is skipped.
			case WM_CTLCOLOREDIT:
				if (this.hGlobalDDBPtr != IntPtr.Zero)
				{
					NativeMethods.jad(m.WParam, this.hGlobalDDBPtr);
					NativeMethods.jae(m.WParam, 1);
					m.Result = this.hGlobalDDBPtr;
					return;
				}

				break;
			// Focus sent to the outer control is handed on to the inner edit box, which does the
			// real editing.
			case WM_SETFOCUS:
				this.maskedTextBox.Focus();
				m.Result = (IntPtr)1;

				return;
		}

		base.WndProc(ref m);
	}

	/// <summary>
	/// The control has been resized. The backBitmap must be regenerated.
	/// </summary>
	/// <param name="e">A EventArgs that contains the event data.</param>
	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		if (this.backBitmap != null)
		{
			this.backBitmap.Dispose();
		}

		// The cached handle belongs to the old size, so it is released and zeroed together with
		// the bitmap.
		NativeMethods.jah(this.hGlobalDDBPtr);
		this.hGlobalDDBPtr = IntPtr.Zero;
		this.backBitmap = null;
	}

	/// <summary>
	/// Passes the focus to the edit control.
	/// </summary>
	/// <param name="e">A EventArgs that contains the event data.</param>
	protected override void OnGotFocus(EventArgs e)
	{
		this.maskedTextBox.Focus();
	}

	/// <summary>
	/// Don't let a specified height actually set the height.
	/// </summary>
	/// <param name="x">The new left property.</param>
	/// <param name="y">The new top property.</param>
	/// <param name="width">The new width property.</param>
	/// <param name="height">The new height property.</param>
	/// <param name="specified">A value representing the Bounds value.</param>
	protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
	{
		// Height always follows the inner text box's preferred height, whatever the caller asks
		// for.
		height = this.maskedTextBox.PreferredHeight;
		base.SetBoundsCore(x, y, width, height, specified);
	}

	/// <summary>
	/// Returns the string representation of the inner text box.
	/// </summary>
	public override string ToString()
	{
		return this.maskedTextBox.ToString();
	}

	/// <summary>
	/// Paints the background, the prompt text or the remaining mask characters.
	/// </summary>
	/// <param name="pevent"> The paint event.</param>
	protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
	{
		// A zero-sized control cannot back a Bitmap, so painting stops here.
		if ((this.Width <= 0) || (this.Height <= 0))
		{
			return;
		}

		// The background bitmap is reused between paints. OnResize discards it so it is rebuilt at
		// the new size.
		if (this.backBitmap == null)
		{
			this.backBitmap = new global::System.Drawing.Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
		}

		System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(this.backBitmap);

		int borderSpace = 0;
		LinearGradientBrush lgb;
		if (this.maskedTextBox.BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D)
		{
			borderSpace = 0;
		}
		else if (this.maskedTextBox.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
		{
			borderSpace = 1;
		}

		StringFormat sf = new System.Drawing.StringFormat(StringFormat.GenericTypographic);
		sf.Trimming = StringTrimming.None;
		sf.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
		string text = this.maskedTextBox.Text;

		try
		{
			PaintEventArgs pe = new System.Windows.Forms.PaintEventArgs(graphics, ClientRectangle);
			base.OnPaintBackground(pe);
			if ((this.backFadeColor != global::System.Drawing.Color.Transparent) && (this.backFadeColor != global::System.Drawing.Color.Empty))
			{
				lgb = new LinearGradientBrush(ClientRectangle, global::System.Drawing.Color.Transparent, this.backFadeColor, -90.0F, true);
				try
				{
					graphics.FillRectangle(lgb, ClientRectangle);
				}
				finally
				{
					((global::System.IDisposable)(lgb)).Dispose();
				}
			}

			// The prompt text appears only when the box is empty and unfocused, so it never
			// overlaps typing.
			if ((this.promptText != null) && (this.promptText.Length > 0) && (text.Length == 0) && !this.maskedTextBox.Focused)
			{
				global::System.Drawing.Color color = this.promptColor;
				if (color == global::System.Drawing.Color.Empty)
				{
					color = global::System.Drawing.Color.FromArgb(128, this.ForeColor);
				}

				Brush b = new SolidBrush(color);
				try
				{
					graphics.DrawString(this.promptText, this.PromptFont, b, borderSpace - 1, borderSpace + 1);
				}
				finally
				{
					((global::System.IDisposable)(b)).Dispose();
				}
			}
			else if ((this.mask != null) && (this.PasswordChar == 0))
			{
				if (this.maskedTextBox.Focused || !this.hideMaskOnLeave)
				{
					// The remaining template is shown only while the text is shorter than the
					// mask. Password mode never shows it, so the hint cannot reveal how many
					// characters are left.
					if (text.Length < this.mask.Length)
					{
						IntPtr fontHandle = this.Font.ToHfont();
						IntPtr graphicsDeviceContext = graphics.GetHdc();

						if ((fontHandle != new IntPtr(-1)) && (graphicsDeviceContext != new IntPtr(-1)))
						{
							int offsetDueToBorder = 1;
							int verticalOffset = 1;
							switch (this.BorderStyle)
							{
								case (System.Windows.Forms.BorderStyle.None):
									offsetDueToBorder = 0;
									verticalOffset = 0;
									break;
								case (System.Windows.Forms.BorderStyle.FixedSingle):
									{
										verticalOffset++;
										offsetDueToBorder++;
										break;
									}
							}

							IntPtr hBitmap = this.backBitmap.GetHbitmap();
							IntPtr hGlobalDDB = NativeMethods.jag(hBitmap);
							NativeMethods.jah(hBitmap);
							if (hGlobalDDB != new IntPtr(-1))
							{
								byte[] dibSectionInfo = new byte[16];
								Array.Copy(BitConverter.GetBytes(this.Width), 0, dibSectionInfo, 8, 4);
								Array.Copy(BitConverter.GetBytes(this.Height), 0, dibSectionInfo, 12, 4);
								NativeMethods.jam(graphicsDeviceContext, dibSectionInfo, hGlobalDDB);
								NativeMethods.jah(hGlobalDDB);
							}

							global::System.Drawing.Color backGroundColor = this.maskColor;
							if (backGroundColor == global::System.Drawing.Color.Empty)
							{
								global::System.Drawing.Color back = BackColor;
								global::System.Drawing.Color fore = ForeColor;
								// With no MaskColor, the hint colour is four parts back colour to
								// one part fore colour. For example, a white back and black fore
								// give (255*4+0)/5 = 204 per channel.
								backGroundColor = global::System.Drawing.Color.FromArgb((back.R * 4 + fore.R) / 5, (back.G * 4 + fore.G) / 5, (back.B * 4 + fore.B) / 5);
							}

							// Win32 COLORREF values put red in the low byte, hence the B<<16 |
							// G<<8 | R order.
							NativeMethods.jaj(graphicsDeviceContext, (backGroundColor.B << 16) | (backGroundColor.G << 8) | backGroundColor.R);
							NativeMethods.jad(graphicsDeviceContext, fontHandle);
							NativeMethods.jae(graphicsDeviceContext, 1);
							byte[] abc = new byte[8];
							NativeMethods.jak(graphicsDeviceContext, text, text.Length, abc);
							int width = BitConverter.ToInt32(abc, 0);
							// The rest of the template is drawn starting just past the measured
							// width of the typed text, so the hint continues where the user's
							// input stops.
							NativeMethods.jai(graphicsDeviceContext, width + offsetDueToBorder, verticalOffset, this.maskDisplay.Substring(text.Length), this.maskDisplay.Length - text.Length);
							NativeMethods.jah(fontHandle);
							graphics.ReleaseHdc(graphicsDeviceContext);
						}
					}
				}
			}
		}
		finally
		{
			if (graphics != null)
			{
				((global::System.IDisposable)(graphics)).Dispose();
			}
		}

		// The previous handle is released before a new one is taken from the freshly painted
		// bitmap, so only one is held between paints.
		if (this.hGlobalDDBPtr != IntPtr.Zero)
		{
			NativeMethods.jah(this.hGlobalDDBPtr);
		}

		IntPtr backHBitmap = this.backBitmap.GetHbitmap();
		this.hGlobalDDBPtr = NativeMethods.jag(backHBitmap);
		NativeMethods.jah(backHBitmap);

		pevent.Graphics.DrawImage(this.backBitmap, 0, 0);
	}

	/// <summary>
	/// Inserts text at the specified position, shifting the following characters to the right.
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="text">The String to insert</param>
	/// <param name="startPosition">position where to start inserting</param>
	/// <param name="testPosition">The current position in the test string</param>
	/// <returns>true if text was added successfully otherwise false</returns>
	private bool InsertAt(System.Text.StringBuilder sb, string text, int startPosition, out int testPosition)
	{
		if (text == null)
		{
			throw new ArgumentNullException(StringResolver.Lookup(966157175));
		}

		testPosition = startPosition;
		if ((startPosition < 0) || (startPosition >= this.parsedMask.Length))
		{
			return false;
		}

		if (text.Length == 0)
		{
			return true;
		}

		if (!TryMatch(sb, text, startPosition, out testPosition))
		{
			return false;
		}

		// Every assigned character from the insertion point onward must move one editable slot to
		// the right. They are all validated against their target slots first, so a rejected shift
		// leaves the builder untouched.
		int strp = FindPosition(sb, startPosition, true);
		bool foundEditPosition = FindPosition(sb, strp, testPosition, true, SearchMode.Assigned) != -1;
		int lastAssigned = FindPosition(sb, 0, sb.Length, false, SearchMode.Assigned);

		// When characters are assigned after the insertion point and the new text ends at the last
		// mask position, nothing can shift right, so the insert is refused.
		if (foundEditPosition && (testPosition == this.parsedMask.Length - 1))
		{
			testPosition = this.parsedMask.Length;
			return false;
		}

		int maskp = FindPosition(sb, testPosition + 1, true);

		if (foundEditPosition)
		{
			while (true)
			{
				if (maskp == -1)
				{
					testPosition = this.parsedMask.Length;
					return false;
				}

				if (sb.Length > strp)
				{
					char c = sb[strp];
					if (!ValidateCharAt(ref c, maskp))
					{
						testPosition = maskp;
						return false;
					}
				}

				if (strp == lastAssigned)
				{
					break;
				}

				strp = FindPosition(sb, strp + 1, true);
				maskp = FindPosition(sb, maskp + 1, true);
			}
		}

		if (foundEditPosition)
		{
			// The shift runs backwards from the last assigned character, so no character is
			// overwritten before it has been copied.
			for (; strp >= startPosition; strp = FindPosition(sb, 0, strp - 1, false, SearchMode.Editable))
			{
				if (!this.parsedMask[strp].IsLiteral && (sb.Length > strp))
				{
					PlaceCharAt(sb, sb[strp], maskp);
				}

				maskp = FindPosition(sb, 0, maskp - 1, false, SearchMode.Editable);
			}
		}

		// The new text is written only after the tail has been moved, into the slots that moving
		// freed.
		WriteAt(sb, text, startPosition);

		return true;
	}

	/// <summary>
	/// Replaces the text between two positions. An end position of -1 overwrites from the start position.
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="text">The String to insert</param>
	/// <param name="startPosition">position where to start inserting</param>
	/// <param name="endPosition">position where the replaced range ends</param>
	/// <param name="rejectInputPosition">position of where method failed</param>
	/// <returns>true if method was successful otherwise false</returns>
	private bool ReplaceAt(System.Text.StringBuilder sb, string text, int startPosition, int endPosition, out int rejectInputPosition)
	{
		if (sb == null)
		{
			throw new ArgumentNullException(StringResolver.Lookup(966157122));
		}

		if (text == null)
		{
			throw new ArgumentNullException(StringResolver.Lookup(966157149));
		}

		// An end of -1 means overwrite: the text replaces characters in place and nothing after it
		// is shifted.
		if (endPosition == -1)
		{
			if (!TryMatch(sb, text, startPosition, out rejectInputPosition))
			{
				return false;
			}

			WriteAt(sb, text, startPosition);
			return true;
		}

		rejectInputPosition = startPosition;

		if (endPosition > this.parsedMask.Length)
		{
			rejectInputPosition = endPosition;
			return false;
		}

		if ((startPosition < 0) || (startPosition > endPosition))
		{
			return false;
		}

		if (text.Length == 0)
		{
			return RemoveAt(sb, startPosition, endPosition, out rejectInputPosition, false);
		}

		if (!TryMatch(sb, text, startPosition, out rejectInputPosition))
		{
			return false;
		}

		// When the new text is shorter than the selected range, the leftover selected characters
		// are removed and the tail closes up.
		if (rejectInputPosition < endPosition)
		{
			int removePosition;
			if (!RemoveAt(sb, rejectInputPosition + 1, endPosition, out removePosition, false))
			{
				rejectInputPosition = removePosition;
				return false;
			}
		}
		else if (rejectInputPosition > endPosition)
		{
			// the new text is longer than the replaced range: test the shifted characters first
			int lastAssigned = FindPosition(sb, 0, sb.Length, false, SearchMode.Assigned);
			// readPosition is the first slot after the new text and writePosition is the first
			// slot after the replaced range. Each character still to be kept must validate at its
			// shifted slot.
			int readPosition = rejectInputPosition + 1;
			int writePosition = endPosition + 1;

			while ((lastAssigned != -1) && (sb.Length > writePosition))
			{
				writePosition = FindPosition(sb, writePosition, true);
				readPosition = FindPosition(sb, readPosition, true);
				if (readPosition == -1)
				{
					break;
				}

				char c = sb[writePosition];
				if (!ValidateCharAt(ref c, readPosition))
				{
					rejectInputPosition = readPosition;
					return false;
				}

				if (writePosition == lastAssigned)
				{
					break;
				}

				writePosition++;
				readPosition++;
			}

			// The copy runs backwards for the same reason as in InsertAt, so the shifted tail does
			// not overwrite itself.
			while ((lastAssigned > -1) && (readPosition > rejectInputPosition))
			{
				if (sb.Length > writePosition)
				{
					PlaceCharAt(sb, sb[writePosition], readPosition);
				}

				writePosition = FindPosition(sb, 0, writePosition - 1, false, SearchMode.Editable);
				readPosition = FindPosition(sb, 0, readPosition - 1, false, SearchMode.Editable);
			}
		}

		WriteAt(sb, text, startPosition);

		return true;
	}

	/// <summary>
	/// Method removes the characters in a range of positions.   Number of characters
	/// in the string builder cannot be guaranteed to match that of the mask.
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="startPosition">position where to start removing</param>
	/// <param name="endPosition">position where to end removing</param>
	/// <param name="testPosition">postion of where test failed</param>
	/// <param name="testOnly">flag identifying that this operation is a test if true otherwise false</param>
	/// <returns>true if method is successful otherwise false</returns>
	private bool RemoveAt(System.Text.StringBuilder sb, int startPosition, int endPosition, out int testPosition, bool testOnly)
	{
		if (sb == null)
		{
			throw new ArgumentNullException(StringResolver.Lookup(966157096));
		}

		testPosition = startPosition;
		if (endPosition > this.parsedMask.Length)
		{
			testPosition = endPosition;
			return false;
		}

		if ((startPosition < 0) || (startPosition > endPosition))
		{
			return false;
		}

		// If the range holds no editable position, or starts at or after the last assigned one,
		// nothing needs to shift left and a plain cut is enough.
		int lastAssigned = FindPosition(sb, 0, sb.Length, false, SearchMode.Assigned);
		int firstEditable = FindPosition(sb, startPosition, endPosition, true, SearchMode.Editable);
		if ((firstEditable == -1) || (firstEditable >= lastAssigned))
		{
			if (sb.Length > startPosition)
			{
				// remove the data and rewrite the remainder
				sb.Remove(startPosition, Math.Min(endPosition, sb.Length - startPosition));
				WriteAt(sb, sb.ToString(startPosition, sb.Length - startPosition), startPosition);

				testPosition = FindPosition(sb, endPosition, true);
			}

			return true;
		}

		// Characters after the range are pulled left into the first editable slot of the range,
		// and each one is validated at its new slot before anything is written.
		if (endPosition <= lastAssigned)
		{
			int readPosition = FindPosition(sb, endPosition + 1, true);
			int truncatePosition = readPosition;

			startPosition = firstEditable;

			while (readPosition != -1)
			{
				if (sb.Length > readPosition)
				{
					char c = sb[readPosition];
					if (!ValidateCharAt(ref c, firstEditable))
					{
						testPosition = firstEditable;
						return false;
					}
				}

				if (readPosition == lastAssigned)
				{
					break;
				}

				readPosition = FindPosition(sb, readPosition + 1, true);
				firstEditable = FindPosition(sb, firstEditable + 1, true);
			}

			// With testOnly set, only the validation pass runs and the builder is left unchanged.
			if (testOnly)
			{
				return true;
			}

			readPosition = truncatePosition;
			firstEditable = startPosition;

			while ((readPosition >= 0) && (sb.Length > readPosition))
			{
				PlaceCharAt(sb, sb[readPosition], firstEditable);

				if (readPosition == lastAssigned)
				{
					break;
				}

				readPosition = FindPosition(sb, readPosition + 1, true);
				firstEditable = FindPosition(sb, firstEditable + 1, true);
			}

			if (endPosition != lastAssigned)
			{
				startPosition = firstEditable + 1;
			}

			// drop last
			sb.Length = Math.Min(lastAssigned, startPosition);
			testPosition = sb.Length;
		}

		if (startPosition <= endPosition)
		{
			// drop last
			sb.Length = Math.Min(sb.Length, startPosition);
		}

		return true;
	}

	/// <summary>
	/// Method writes text into the string builder at a given index, filling skipped literals.
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="appendString">string to insert</param>
	/// <param name="index">index where the string is to be inserted</param>
	private void WriteAt(System.Text.StringBuilder sb, string appendString, int index)
	{
		string text = appendString;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			// A character that fails here is treated as belonging to the next editable slot. The
			// literals before that slot are written out and the character is placed there after
			// its casing is applied.
			if (!ValidateCharAt(ref c, index))
			{
				int firstMaskp = FindPosition(sb, index, true);
				while (index < firstMaskp)
				{
					if (sb.Length > index)
					{
						sb[index] = this.parsedMask[index++].Character;
					}
					else
					{
						sb.Append(this.parsedMask[index++].Character);
					}
				}

				ValidateCharAt(ref c, index);
			}

			if (sb.Length > index)
			{
				sb[index] = c;
			}
			else
			{
				sb.Append(c);
			}

			index++;
		}
	}

	/// <summary>
	/// Method places a character at an index, padding the string builder when needed
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="c">character to be placed</param>
	/// <param name="index">index where to place the character</param>
	private void PlaceCharAt(System.Text.StringBuilder sb, char c, int index)
	{
		if (sb.Length > index)
		{
			// simply place the value
			ValidateCharAt(ref c, index);
			sb[index] = c;
			return;
		}

		// Positions between the current end and the index are padded: literals get their mask
		// character and editable slots get a space, so indices keep lining up with the mask.
		for (int i = sb.Length; i < index; i++)
		{
			if (this.parsedMask[i].IsLiteral)
			{
				sb.Append(this.parsedMask[i].Character);
			}
			else
			{
				sb.Append(' ');
			}
		}

		ValidateCharAt(ref c, index);
		sb.Append(c);
	}

	/// <summary>
	/// Searches the mask for a position of the given kind.
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="lStartPos">starting position</param>
	/// <param name="lLastPos">last position to check</param>
	/// <param name="findForward">flag to identify if the search moves forward or backward</param>
	/// <param name="findPosition">the kind of position to find</param>
	/// <returns>-1 if not found otherwise returns a number</returns>
	private int FindPosition(System.Text.StringBuilder sb, int lStartPos, int lLastPos, bool findForward, SearchMode findPosition)
	{
		if ((lStartPos == -1) || (lLastPos == -1))
		{
			return -1;
		}

		// just in case we got an index for the length.
		if (lLastPos >= this.parsedMask.Length)
		{
			lLastPos = this.parsedMask.Length - 1;
		}

		// started past the end?
		if (lStartPos > lLastPos)
		{
			return -1;
		}

		int iDir = findForward ? lStartPos : lLastPos;
		do
		{
			switch (findPosition)
			{
				case (SearchMode.Literal):
					if (this.parsedMask[iDir].IsLiteral)
					{
						return iDir;
					}

					break;
				case (SearchMode.Editable):
					if (!this.parsedMask[iDir].IsLiteral)
					{
						return iDir;
					}

					break;
				case (SearchMode.Unassigned):
					if (!this.parsedMask[iDir].IsLiteral)
					{
						// Assigned and Unassigned mean inside or past the current text length. A
						// null builder falls back to the text box's text.
						if ((sb == null ? this.maskedTextBox.Text.Length : sb.Length) <= iDir)
						{
							return iDir;
						}
					}

					break;
				case (SearchMode.Assigned):
					if (!this.parsedMask[iDir].IsLiteral)
					{
						if ((sb == null ? this.maskedTextBox.Text.Length : sb.Length) > iDir)
						{
							return iDir;
						}
					}

					break;
			}

			if (findForward)
			{
				iDir++;
			}
			else
			{
				iDir--;
			}
		}
		while ((iDir >= lStartPos) && (iDir <= lLastPos));

		return -1;
	}

	/// <summary>
	/// Finds the first editable position of the mask starting at the given position.
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="lStartPos">startPosition</param>
	/// <param name="findForward">flag to identify if the search moves forward or backward</param>
	/// <returns>returns the first editable position from the start position</returns>
	public int FindPosition(System.Text.StringBuilder sb, int lStartPos, bool findForward)
	{
		// Passing the full mask length as the last position is safe because the overload clamps
		// it.
		return FindPosition(sb, lStartPos, this.parsedMask.Length, findForward, SearchMode.Editable);
	}

	/// <summary>
	/// Parses an input mask into its characters and builds the displayed mask template
	/// </summary>
	/// <param name="mask">input mask value</param>
	/// <returns>false if the mask is empty otherwise true</returns>
	private bool UpdateMaskInformation(string mask)
	{
		if ((mask == null) || (mask.Length == 0))
		{
			return false;
		}

		char c;
		int i;
		System.Collections.ArrayList pm = new System.Collections.ArrayList();
		System.Text.StringBuilder builder = new System.Text.StringBuilder(mask.Length);

		bool litPassed;
		char nextLitChar = this.promptChar;

		for (i = 0; i < mask.Length; i++)
		{
			c = mask[i];
			litPassed = true;

			switch (c)
			{
				// '&' produces no mask position. The next mask character becomes the prompt shown
				// for the editable positions that follow. A trailing '&' with nothing after it is
				// ignored.
				case ('&'):
					{
						i++;
						if (i < mask.Length)
						{
							nextLitChar = mask[i];
						}

						litPassed = false;
						break;
					}

				// A backslash makes the next character a literal even if it is a placeholder. A
				// trailing backslash adds nothing.
				case ('\\'):
					{
						i++;
						if (i < mask.Length)
						{
							pm.Add(new MaskChar(mask[i], true, global::System.Windows.Forms.CharacterCasing.Normal));
							builder.Append(mask[i]);
						}

						litPassed = false;
						break;
					}

				case ('X'):
					pm.Add(new MaskChar(c, false, global::System.Windows.Forms.CharacterCasing.Upper, letterOrDigitValidator));
					break;
				case ('x'):
					pm.Add(new MaskChar(c, false, global::System.Windows.Forms.CharacterCasing.Normal, letterOrDigitValidator));
					break;
				case ('?'):
					pm.Add(new MaskChar(c, false, global::System.Windows.Forms.CharacterCasing.Upper, anyCharValidator));
					break;
				case ('*'):
					pm.Add(new MaskChar(c, false, global::System.Windows.Forms.CharacterCasing.Normal, anyCharValidator));
					break;
				case ('#'):
					pm.Add(new MaskChar(c, false, global::System.Windows.Forms.CharacterCasing.Normal, digitValidator));
					break;
				case ('.'):
					pm.Add(new MaskChar(c, false, global::System.Windows.Forms.CharacterCasing.Normal, numericValidator));
					break;
				// Characters that the virtual ResolveMaskChar does not claim become literals,
				// shown as themselves in the display template.
				default:
					CharValidator validator = ResolveMaskChar(c, i);
					if (validator != null)
					{
						pm.Add(new MaskChar(c, false, char.IsUpper(c) ? global::System.Windows.Forms.CharacterCasing.Upper : global::System.Windows.Forms.CharacterCasing.Normal, validator));
					}
					else
					{
						pm.Add(new MaskChar(c, true, global::System.Windows.Forms.CharacterCasing.Normal));
						builder.Append(c);
						litPassed = false;
					}

					break;
			}

			if (litPassed)
			{
				builder.Append(nextLitChar);
			}
		}

		// The template has one character per mask position. With prompt 'X', "(###)" gives "(XXX)"
		// and a parsedMask of length 5.
		this.parsedMask = pm.ToArray(typeof(MaskChar)) as MaskChar[];
		this.maskDisplay = builder.ToString();
		return true;
	}

	static bool isLetterOrDigit(ref char c, global::System.Windows.Forms.CharacterCasing cs)
	{
		if (!char.IsLetterOrDigit(c))
		{
			return false;
		}

		switch (cs)
		{
			case global::System.Windows.Forms.CharacterCasing.Upper:
				c = char.ToUpper(c);
				break;
			case global::System.Windows.Forms.CharacterCasing.Lower:
				c = char.ToLower(c);
				break;
		}

		return true;
	}

	static bool applyCasingOnly(ref char c, global::System.Windows.Forms.CharacterCasing cs)
	{
		switch (cs)
		{
			case global::System.Windows.Forms.CharacterCasing.Upper:
				c = char.ToUpper(c);
				break;
			case global::System.Windows.Forms.CharacterCasing.Lower:
				c = char.ToLower(c);
				break;
		}

		return true;
	}

	static bool isDigit(ref char c, global::System.Windows.Forms.CharacterCasing cs)
	{
		return char.IsDigit(c);
	}

	static bool isNumeric(ref char c, global::System.Windows.Forms.CharacterCasing cs)
	{
		if (char.IsDigit(c))
		{
			return true;
		}

		switch (c)
		{
			case '+':
			case '-':
			case '.':
				return true;
		}

		return false;
	}

	/// <summary>
	/// Tests a character against the mask at the given position and applies its casing
	/// </summary>
	/// <param name="c">character to transform</param>
	/// <param name="pos">position of the mask to test against</param>
	/// <returns>true if the character is accepted otherwise false</returns>
	protected bool ValidateCharAt(ref char c, int pos)
	{
		if (pos >= this.parsedMask.Length)
		{
			return false;
		}

		MaskChar mc = this.parsedMask[pos];
		// A literal matches its input ignoring case, and the input is rewritten to the literal's
		// own case.
		if (mc.IsLiteral)
		{
			// a literal must match, ignoring case
			char usrChar;
			if (char.IsUpper(mc.Character))
			{
				usrChar = char.ToUpper(c);
				if (usrChar == mc.Character)
				{
					c = usrChar;
					return true;
				}
			}
			else
			{
				usrChar = char.ToLower(c);
				if (usrChar == mc.Character)
				{
					c = usrChar;
					return true;
				}
			}

			return false;
		}

		// With AllowSpace set, a space is accepted at any editable position and no casing is
		// applied.
		if (this.allowSpace && (c == ' '))
		{
			return true;
		}

		if (mc.Validator != null)
		{
			return mc.Validator(ref c, mc.Casing);
		}

		// A position with no validator only accepts its own mask character.
		return mc.Character == c;
	}

	/// <summary>
	/// Identifies a position of the mask as literal or not
	/// </summary>
	/// <param name="pos">The index to test</param>
	/// <returns>true if a literal exists at the given position otherwise false</returns>
	protected bool IsLiteralAt(int pos)
	{
		if (pos >= this.parsedMask.Length)
		{
			return false;
		}

		return this.parsedMask[pos].IsLiteral;
	}

	/// <summary>
	/// Tests whether the characters of a string fit the mask from a given position
	/// </summary>
	/// <param name="sb">StringBuilder to be used</param>
	/// <param name="str">string to be tested</param>
	/// <param name="pos">position where to start testing</param>
	/// <param name="failedTestPos">Position of the last tested character</param>
	/// <returns>Returns false if the string does not fit otherwise true</returns>
	public bool TryMatch(System.Text.StringBuilder sb, string str, int pos, out int failedTestPos)
	{
		failedTestPos = pos;

		if ((str != null) && (str.Length > 0))
		{
			foreach (char c in str)
			{
				if (failedTestPos >= this.parsedMask.Length)
				{
					return false;
				}

				char tChar = c;
				if (IsLiteralAt(failedTestPos) && !ValidateCharAt(ref tChar, failedTestPos))
				{
					if (sb == null)
					{
						// FindPosition reads only the mask when searching for editable positions,
						// so this padded copy only needs to exist and be non-null.
						sb = new System.Text.StringBuilder(pos);
						sb.Append(' ', pos);
						sb.Append(str);
					}

					failedTestPos = FindPosition(sb, failedTestPos, true);

					if (failedTestPos == -1)
					{
						failedTestPos = this.parsedMask.Length;
						return false;
					}
				}

				if (!ValidateCharAt(ref tChar, failedTestPos))
				{
					return false;
				}

				failedTestPos++;
			}

			// On success the out value is the position of the last character tested, not one past
			// it. In the example above it ends as 3, not 4.
			failedTestPos--;
		}

		return true;
	}

	/// <summary>
	/// Override point for extra placeholder characters. Returning null makes the character a
	/// literal.
	/// </summary>
	internal virtual CharValidator ResolveMaskChar(char c, int position)
	{
		return null;
	}

	private void hookUpControlEvents()
	{
		// When the inner box resizes, the outer control takes its size and repaints.
		this.maskedTextBox.Resize += (s, e) =>
		{
			Size = this.maskedTextBox.Size;
			OnAppearanceUpdated();
		};
	}

	private void OnAppearanceUpdated()
	{
		Invalidate();
		this.maskedTextBox.Invalidate();
	}

	#region Nested type: MaskChar

	/// <summary>
	/// One parsed mask position: its character, whether it is fixed, the casing to apply, and an
	/// optional validator.
	/// </summary>
	private struct MaskChar
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public char Character;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsLiteral;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public global::System.Windows.Forms.CharacterCasing Casing;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public CharValidator Validator;

		public MaskChar(char character, bool isLiteral, global::System.Windows.Forms.CharacterCasing casing)
		{
			this.Character = character;
			this.IsLiteral = isLiteral;
			this.Casing = casing;
			this.Validator = null;
		}

		public MaskChar(char character, bool isLiteral, global::System.Windows.Forms.CharacterCasing casing, CharValidator validator) : this(character, isLiteral, casing)
		{
			this.Validator = validator;
		}
	}

	#endregion

	/// <summary>
	/// The edit box that does the typing. It routes every edit through the parent's mask operations
	/// and keeps one level of undo text.
	/// </summary>
	private sealed class InnerTextBox : global::System.Windows.Forms.TextBox
	{
		private const int EM_SCROLLCARET = 0x00B7;
		private const int EM_LIMITTEXT = 0x00C5;
		private const int EM_UNDO = 0x00C7;
		private const int WM_CUT = 0x0300;
		private const int WM_COPY = 0x0301;
		private const int WM_PASTE = 0x0302;
		private const int WM_CLEAR = 0x0303;
		private const int WM_UNDO = 0x0304;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MaskedInputBox parent;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool overwriteMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int keyEditPosition;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string priorText;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int priorSelectionStart;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int priorSelectionLength;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool shouldProcessChar = true;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool shouldProcessText = true;

		public InnerTextBox(MaskedInputBox value)
		{
			this.parent = value;
		}

		private bool InsertChar(char input, int position, int selectionLength, bool overwrite)
		{
			this.keyEditPosition = position;

			// Typing past the end of the mask is rejected.
			if (position < this.parent.parsedMask.Length)
			{
				this.parent.stringBuilder.Length = 0;
				this.parent.stringBuilder.Append(this.Text);

				if (selectionLength > 0)
				{
					// replace selection case
					int selectionEndPosition = position + selectionLength - 1;
					if (!this.parent.ReplaceAt(this.parent.stringBuilder, input.ToString(), position, selectionEndPosition, out this.keyEditPosition))
					{
						return false;
					}
				}
				else if (overwrite)
				{
					if (!this.parent.ReplaceAt(this.parent.stringBuilder, input.ToString(), position, -1, out this.keyEditPosition))
					{
						return false;
					}
				}
				else if (!this.parent.InsertAt(this.parent.stringBuilder, input.ToString(), position, out this.keyEditPosition))
				{
					// char rejected
					return false;
				}

				// append the literals that directly follow the accepted character
				if (this.keyEditPosition + 1 == this.parent.stringBuilder.Length)
				{
					this.keyEditPosition++;
					while ((this.keyEditPosition < this.parent.parsedMask.Length) && this.parent.parsedMask[this.keyEditPosition].IsLiteral)
					{
						this.parent.stringBuilder.Append(this.parent.parsedMask[this.keyEditPosition++].Character);
					}
				}

				if (!this.shouldProcessText)
				{
					RestoreText(this.parent.stringBuilder.ToString(), false);
				}
				else
				{
					this.Text = this.parent.stringBuilder.ToString();
				}

				this.shouldProcessText = true;

				return true;
			}

			return false;
		}

		private bool RemoveChars(Keys key, int startPosition, int selectionLength, bool force)
		{
			this.keyEditPosition = startPosition;

			this.parent.stringBuilder.Length = 0;
			this.parent.stringBuilder.Append(this.Text);
			int position;

			if (selectionLength == 0)
			{
				if (key == Keys.Back)
				{
					if (startPosition == 0)
					{
						return true;
					}

					// Backspace steps back to the previous editable slot. If none exists,
					// everything from 0 up to the caret is removed.
					int backSpace = this.parent.FindPosition(this.parent.stringBuilder, 0, startPosition - 1, false, SearchMode.Editable);
					if (backSpace == -1)
					{
						selectionLength = startPosition + 1;
						startPosition = 0;
					}
					else
					{
						startPosition = backSpace;
						// When nothing is assigned after slot 0, backspacing into it widens the
						// removal to two positions so that the character at 0 itself is removed.
						if ((startPosition == 0) && (this.parent.FindPosition(this.parent.stringBuilder, 1, this.parent.stringBuilder.Length, true, SearchMode.Assigned) == -1))
						{
							selectionLength = 2;
						}
					}
				}
				else if ((startPosition + selectionLength) == this.parent.parsedMask.Length)
				{
					return true;
				}
			}

			int endPosition = selectionLength > 0 ? startPosition + selectionLength - 1 : startPosition;
			if (this.parent.RemoveAt(this.parent.stringBuilder, startPosition, endPosition, out position, false))
			{
				if (this.parent.stringBuilder.ToString() != this.Text)
				{
					if (this.shouldProcessText || force)
					{
						RestoreText(this.parent.stringBuilder.ToString(), false);
						this.shouldProcessText = false;
					}
					else
					{
						this.Text = this.parent.stringBuilder.ToString();
					}

					this.keyEditPosition = startPosition;
				}
				else if (selectionLength > 0)
				{
					// selected chars
					this.keyEditPosition = position;
				}
				else if (key == Keys.Delete)
				{
					// single delete
					this.keyEditPosition = this.parent.FindPosition(
							this.parent.stringBuilder, startPosition, true);
				}
				else if (key == Keys.Back)
				{
					// single backspace
					this.keyEditPosition = this.parent.FindPosition(
							this.parent.stringBuilder, 0, startPosition, false, SearchMode.Editable);
				}

				if (this.keyEditPosition == -1)
				{
					this.keyEditPosition = this.parent.FindPosition(
							this.parent.stringBuilder, startPosition, true);
				}
			}
			else
			{
				return false;
			}

			if (this.keyEditPosition != -1)
			{
				// The caret is placed on the next editable slot, or stays put when there is none.
				int nextEditable = this.parent.FindPosition(this.parent.stringBuilder, this.keyEditPosition, true);
				if (nextEditable == -1)
				{
					Select(this.keyEditPosition, 0);
				}
				else
				{
					Select(nextEditable, 0);
				}
			}

			// refresh the display
			this.parent.OnAppearanceUpdated();
			return true;
		}

		internal bool TryPasteText(string value)
		{
			int tmp1 = SelectionStart;
			int tmp2 = SelectionLength;

			try
			{
				if (value != null)
				{
					// Pasted text is trimmed. A paste that is empty after trimming acts as a
					// Delete of the selection.
					value = value.Trim();
				}

				if ((value == null) || (value.Length == 0))
				{
					// clearing the value is a delete
					if (!RemoveChars(Keys.Delete, tmp1, tmp2, true))
					{
						return false;
					}
				}
				else
				{
					// replacement case, need to test
					this.parent.stringBuilder.Length = 0;
					this.parent.stringBuilder.Append(this.Text);
					int endOfEditPosition;
					if (!(tmp2 > 0 ? this.parent.ReplaceAt(this.parent.stringBuilder, value, tmp1, tmp1 + tmp2 - 1, out endOfEditPosition) : this.parent.InsertAt(this.parent.stringBuilder, value, tmp1, out endOfEditPosition)))
					{
						return false;
					}

					// The text before the paste is saved through RestoreText, so the paste can be
					// undone.
					RestoreText(this.parent.stringBuilder.ToString(), false);
					this.Text = this.parent.stringBuilder.ToString();
					// The caret goes to the first editable slot after the pasted text, never below
					// 0.
					this.SelectionStart = Math.Max(0, this.parent.FindPosition(this.parent.stringBuilder, endOfEditPosition + 1, true));
					this.SelectionLength = 0;
				}

				// refresh the display
				this.parent.OnAppearanceUpdated();
			}
			finally
			{
				// shouldProcessText is reset even when the paste fails or throws.
				this.shouldProcessText = true;
			}

			return true;
		}

		/// <summary>
		/// Handles Insert, Delete and Backspace so that
		/// text replacement follows the mask.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// if the mask is empty, stay out of the way
			if ((this.parent.mask == null) || (this.parent.mask.Length == 0))
			{
				return;
			}

			Keys key = e.KeyCode;

			// Return and Escape set a flag so that the KeyPress that follows is ignored and no
			// mask character is inserted.
			if ((key == Keys.Return) || (key == Keys.Escape))
			{
				this.shouldProcessChar = false;
			}

			if ((key == Keys.Insert) && (e.Modifiers == Keys.None))
			{
				// toggle overwrite mode
				this.overwriteMode = !this.overwriteMode;
				return;
			}
			else if (e.Control && char.IsLetter((char)key))
			{
				if (key == Keys.H)
				{
					// translate control+H to backspace
					key = Keys.Back;
				}
				else
				{
					this.shouldProcessChar = false;
					return;
				}
			}

			if ((key == Keys.Delete) || (key == Keys.Back))
			{
				if (!this.ReadOnly)
				{
					int tmp1 = SelectionStart;
					int tmp2 = SelectionLength;
					Keys modifiers = e.Modifiers;

					if (modifiers == Keys.Shift)
					{
						// Shift+Delete is handled as Backspace.
						if (Keys.Delete == key)
						{
							key = Keys.Back;
						}
					}
					else if (modifiers == Keys.Control && tmp2 == 0)
					{
						if (key == Keys.Delete)
						{
							// delete to the end
							tmp2 = this.parent.parsedMask.Length - tmp1;
						}
						else
						{
							tmp2 = tmp1 == this.parent.parsedMask.Length ? tmp1 : tmp1 + 1;
							tmp1 = 0;
						}
					}

					if (this.shouldProcessChar == false)
					{
						this.shouldProcessChar = true;
					}

					if (!RemoveChars(key, tmp1, tmp2, false))
					{
						SignalError();
					}

					// The key press is suppressed so the edit box does not also delete on its own.
					e.SuppressKeyPress = true;
				}
			}
		}

		/// <summary>
		/// Handles character input according to the mask
		/// and the overwrite mode.
		/// </summary>
		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

			// if the mask is empty, stay out of the way
			if ((this.parent.mask == null) || (this.parent.mask.Length == 0))
			{
				return;
			}

			// This consumes the one KeyPress that was flagged in OnKeyDown.
			if (this.shouldProcessChar == false)
			{
				this.shouldProcessChar = true;
				return;
			}

			// a normal character is pressed
			if (!this.ReadOnly)
			{
				int tmp1 = SelectionStart;
				int tmp2 = SelectionLength;
				if (InsertChar(e.KeyChar, tmp1, tmp2, this.overwriteMode))
				{
					// The caret goes after the accepted character and any literals that were added
					// with it.
					SelectionStart = this.keyEditPosition + 1;

					if (tmp2 > 0)
					{
						SelectionLength = 0;
					}
				}
				else
				{
					SignalError();
				}

				// The key press is always marked handled, so the edit box never inserts the raw
				// character itself.
				e.Handled = true;
				this.parent.OnAppearanceUpdated();
			}
		}

		/// <summary>
		/// Determines what keys are valid.
		/// <c>Return</c> is left to the containing control.
		/// </summary>
		/// <param name="keyData"> The key to test.</param>
		/// <returns>false for <c>Return</c>, otherwise the base result.</returns>
		protected override bool IsInputKey(Keys keyData)
		{
			// Return is left to the form, for example a default button.
			if ((keyData & Keys.KeyCode) == Keys.Return)
			{
				return false;
			}

			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// See <see cref="M:Control.OnTextChanged" />.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			this.parent.OnTextChanged(e);
		}

		/// <summary>Processes a command key.</summary>
		/// <returns>true if the keystroke was processed and consumed; otherwise, false.</returns>
		/// <param name="msg">A Message, passed by reference, that represents the window message to process.</param>
		/// <param name="keyData">One of the Keys values that specify the key to process.</param>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			bool handled = base.ProcessCmdKey(ref msg, keyData);
			// Ctrl+A selects all only when no other handler claimed the key.
			if (!handled && (keyData == (Keys.A | Keys.Control)))
			{
				SelectAll();
				handled = true;
			}

			return handled;
		}

		/// <summary>
		/// See <see cref="M:Control.OnGotFocus" />.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// The text on entry is saved so that undo can return to it.
			SaveState();
			this.parent.OnAppearanceUpdated();
		}

		/// <summary>
		/// See <see cref="M:Control.OnLostFocus" />.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			this.parent.OnAppearanceUpdated();
		}

		/// <summary>
		/// Handles clipboard and undo messages according to the mask.
		/// </summary>
		/// <param name="m">The windows message.</param>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (this.parent.mask != null)
			{
				switch (m.Msg)
				{
					// While a mask is set, these edit messages are swallowed and never reach the
					// edit box.
					case EM_SCROLLCARET:
					case EM_LIMITTEXT:
						return;
					case EM_UNDO:
					case WM_UNDO:
						// Undo swaps in the saved text. RestoreText saves the current text first,
						// so a second undo swaps back.
						RestoreText(this.priorText, true);
						return;
					case WM_CUT:
						// Cut copies first and deletes only if the copy returned true. A read-only
						// box signals an error instead.
						if (!this.ReadOnly && CopyToClipboard())
						{
							if (!DeleteSelection())
							{
								SignalError();
							}

							return;
						}

						SignalError();
						return;
					case WM_COPY:
						CopyToClipboard();
						return;
					case WM_PASTE:
						if (!PasteClipboard())
						{
							SignalError();
						}

						return;
					case WM_CLEAR:
						if (!DeleteSelection())
						{
							SignalError();
						}

						return;
				}
			}

			base.WndProc(ref m);
		}

		private bool DeleteSelection()
		{
			if (!this.ReadOnly)
			{
				int tmp1 = this.SelectionStart;
				int tmp2 = this.SelectionLength;
				return RemoveChars(Keys.Delete, tmp1, tmp2, false);
			}

			return false;
		}

		private bool CopyToClipboard()
		{
			string selectedText = this.SelectedText;
			if (selectedText.Length == 0)
			{
				ClipboardHelper.dzr(System.Windows.Forms.DataFormats.Text, null);
			}
			else
			{
				ClipboardHelper.dzr(System.Windows.Forms.DataFormats.Text, selectedText);
			}

			return true;
		}

		private bool PasteClipboard()
		{
			if (!this.ReadOnly)
			{
				string pastedText = ClipboardHelper.dzs(System.Windows.Forms.DataFormats.Text) as string;
				if ((pastedText != null) && TryPasteText(pastedText))
				{
					// After a paste, the saved selection length becomes the pasted length, which
					// is what undo reselects.
					this.priorSelectionLength = pastedText.Length;
					return true;
				}
			}

			return false;
		}

		private void SignalError()
		{
			if (this.parent.beepOnError)
			{
				NativeMethods.jal(-1);
			}
		}

		internal void ClearSavedState()
		{
			this.priorText = null;
		}

		private void RestoreText(string value, bool makeReselection)
		{
			// The earlier selection is read before SaveState overwrites it, so reselection uses
			// the state from before this change.
			int tmp1 = this.priorSelectionStart;
			int tmp2 = this.priorSelectionLength;
			SaveState();
			this.Text = value;

			if (makeReselection)
			{
				this.SelectionStart = tmp1;
				this.SelectionLength = tmp2;
			}

			this.parent.OnAppearanceUpdated();
		}

		private void SaveState()
		{
			this.priorText = this.Text;
			this.priorSelectionStart = this.SelectionStart;
			this.priorSelectionLength = this.SelectionLength;
		}
	}

	/// <summary>
	/// A validator may rewrite the character, for example to apply casing, and returns whether the
	/// character is accepted.
	/// </summary>
	internal delegate bool CharValidator(ref char c, global::System.Windows.Forms.CharacterCasing casing);
}
