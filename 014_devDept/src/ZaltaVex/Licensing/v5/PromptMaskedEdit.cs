using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections;
using System.Security.Permissions;

namespace ZaltaVex.Licensing.v5
{
 [Serializable]
	internal class PromptMaskedEdit : Control
	{
		// === MEMBERS ===
		#region Members

		private struct MaskChar
		{
			public char Character;
			public bool IsConstant;
			public CharacterCasing Casing;
			public CharMatcher Matcher;

			public MaskChar(char character, bool isConstant, CharacterCasing casing)
			{
				Character = character;
				IsConstant = isConstant;
				Casing = casing;
				Matcher = null;
			}

			public MaskChar(char character, bool isConstant, CharacterCasing casing, CharMatcher matcher)
				: this(character, isConstant, casing)
			{
				Matcher = matcher;
			}
		}

		private enum SearchMode
		{
			Constant = 0,
			Editable = 1,
			EmptyEditable = 2,
			FilledEditable = 3
		}

		private const int WM_SETFOCUS = 0x0007;
		private const int WM_CTLCOLOREDIT = 0x0133;
		private const int EM_SCROLLCARET = 0x00B7;
		private const int EM_LIMITTEXT = 0x00C5;
		private const int EM_UNDO = 0x00C7;
		private const int WM_CUT = 0x0300;
		private const int WM_COPY = 0x0301;
		private const int WM_PASTE = 0x0302;
		private const int WM_CLEAR = 0x0303;
		private const int WM_UNDO = 0x0304;

		/// <summary>
		/// Returns whether c fits a position. It may rewrite c to the casing asked for.
		/// </summary>
		internal delegate bool CharMatcher(ref char c, CharacterCasing casing);
		/// <summary>
		/// Returns true if the character is a letter or digit.
		/// </summary>
		/// <param name="c">The character to check.</param> 
		/// <param name="casing">The casing to apply.</param> 
		private static bool MatchLetterOrDigit(ref char c, CharacterCasing casing) 
		{
			if(!char.IsLetterOrDigit(c))
				return false;

			switch(casing)
			{
				case CharacterCasing.Upper:
					c = char.ToUpper(c);
					break;

				case CharacterCasing.Lower:
					c = char.ToLower(c);
					break;
			}
			return true;
		}
		private static CharMatcher _letterOrDigitMatcher = new CharMatcher(MatchLetterOrDigit);


		/// <summary>
		/// Returns true if the character is anything we accept.
		/// </summary>
		private static bool MatchAny(ref char c, CharacterCasing casing)
		{
			switch(casing)
			{
				case CharacterCasing.Upper:
					c = char.ToUpper(c);
					break;
				case CharacterCasing.Lower:
					c = char.ToLower(c);
					break;
			}
			return true;
		}
		private static CharMatcher _anyMatcher = new CharMatcher(MatchAny);


		/// <summary>
		/// Casing is ignored; digits have no case.
		/// </summary>
		private static bool MatchDigit(ref char c, CharacterCasing casing)
		{
			return char.IsDigit(c);
		}
		private static CharMatcher _digitMatcher = new CharMatcher(MatchDigit);


		/// <summary>
		/// Returns true if the character is a digit, a sign or a decimal point.
		/// </summary>
		private static bool MatchNumeric(ref char c, CharacterCasing casing)
		{
			// Each character is checked on its own, so signs and points may appear at any numeric
			// position and any number of times.
			if(char.IsDigit(c))
				return true;

			switch(c)
			{
				case '+':
				case '-':
				case '.':
					return true;
				default:
					return false;
			}
		}
		private static CharMatcher _numericMatcher = new CharMatcher(MatchNumeric);

		private Bitmap _back;
		private IntPtr _backBrush;
		private StringBuilder _output;
        private MaskTextBox _textBox;
		private Color _backFadeColor;
		private string _prompt;
		private Font _promptFont;
		private Color _promptColor;
		private string _mask;
		private string _displayMask;
		private MaskChar[] _parsedMask;
		private char _defaultPromptChar = 'X';
		private Color _maskColor;
		private bool _hideMaskOnleave;
		private bool _allowSpace;
		private bool _beepOnError = true;
		#endregion



		// Constructor
		//
		public PromptMaskedEdit()
		{
			_textBox = new MaskTextBox( this );
			_textBox.Dock = DockStyle.Fill;
			Height = _textBox.PreferredHeight;
			HookTextBoxResize();
			Controls.Add( _textBox );

			SetStyle(ControlStyles.ResizeRedraw|ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint, true);
			BackColor = SystemColors.Window;
		}



		// Override BackColor and ResetBackColor() so we can hook into setting the backcolor and keep it up to date with the text box
		//
		protected override void Dispose( bool disposing )
		{
			// The base is disposed first. The back image and brush are released after it, even
			// when disposing is false.
			base.Dispose( disposing );
			if( _back != null )
				_back.Dispose();
			vq.gdb( _backBrush );
		}
		public override Color BackColor
		{
			get 
			{
				return base.BackColor;
			}
			set 
			{
				// Color.Empty maps to the window colour, so resetting through the property keeps
				// the control opaque.
				if( value == Color.Empty )
					value = SystemColors.Window;
				base.BackColor = value;
			}
		}
		
		private void ResetBackColor()
		{
			BackColor = SystemColors.Window;
			_textBox.BackColor = Color.Empty;
		}
		private bool ShouldSerializeBackColor()
		{
			return this.BackColor != SystemColors.Window;
		}
		

		// Override ForeColor and ResetForeColor() so we can hook into setting the forecolor and keep it up to date with the text box
		//
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				if( value == Color.Empty )
					value = SystemColors.ControlText;
				base.ForeColor = value;
				_textBox.ForeColor = value;
			}
		}

		private void ResetForeColor()
		{
			this.ForeColor = SystemColors.ControlText;
			_textBox.ForeColor = Color.Empty;
		}
		private bool ShouldSerializeForeColor()
		{
			return this.ForeColor != SystemColors.ControlText;
		}



		// The amount of fading of the backcolor to anchor the text into the base surface
		//
public Color GetBackFadeColor()
		{
		 return _backFadeColor;
		}
public void SetBackFadeColor(Color value)
		{
		 _backFadeColor = value;
			Redraw();
		}

		private bool ShouldSerializeBackFadeColor()
		{
			return _backFadeColor != Color.Empty;
		}

		private void ResetBackFadeColor()
		{
			_backFadeColor = Color.Empty;
			Redraw();
		}



		// Border style of this control
		//
public BorderStyle GetBorderStyle()
		{
			return _textBox.BorderStyle;
		}
public void SetBorderStyle(BorderStyle value)
		{
			_textBox.BorderStyle = value;
			Redraw();
		}

		private bool ShouldSerializeBorderStyle()
		{
			return this._textBox.BorderStyle != BorderStyle.Fixed3D;
		}

		private void ResetBorderStyle()
		{
			_textBox.BorderStyle = BorderStyle.Fixed3D;
			Redraw();
		}


		// CreateParams
		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.LinkDemand,Flags=SecurityPermissionFlag.UnmanagedCode)]
			get
			{
				CreateParams c = base.CreateParams;
				c.ClassName = null;
				return c;
			}
		}



		// Font
		public override Font Font
		{
			get 
			{
				return base.Font;
			}
			set 
			{
				base.Font = value;
				_textBox.Font = value;
			}
		}



		// The unmasked text property
		//
		public override string Text
		{
			get
			{
				return _textBox.Text;
			}
			set
			{
				if( value == null )
					value = string.Empty;

				// No mask, don't continue
				//
				if( _mask == null || _mask.Length == 0 )
					_textBox.Text = value;
				else
				{
					// Mask match the text
					//
					_output.Length = 0;
					_output.Append( value );
					int firstMatch;

					// A value that does not fit the mask throws instead of being truncated.
					// Afterwards the caret goes to the end and the saved undo text is cleared, so
					// undo cannot bring back text from before the assignment.
					if( !GetMatch(_output, value, 0, out firstMatch) )
						throw new ArgumentOutOfRangeException( av.awg(-124345682), value, null );
					
					FillOutput(_output, value, 0);
					_textBox.Text = _output.ToString();
					_textBox.SelectionLength = 0;
					_textBox.SelectionStart = _textBox.Text.Length;
					Redraw();
					_textBox.ResetUndoText();
				}
			}
		}



		// Currently just a prompt drawn above the text area when no text has been keyed and it does not have focus
		//
public string GetPrompt()
		{
			return _prompt;
		}
public void SetPrompt( string value )
		{
			_prompt = value;
			Redraw();
		}



		// Prompt font - by default the parent's font, form's font, or this control's font
		//
public Font GetPromptFont()
		{
			Font a = _promptFont;
			if( a != null )
				return a;
			Font b = Parent != null ? Parent.Font : null;
			if( b != null )
				return b;
			if( this.Site != null )
			{
				AmbientProperties c = this.Site.GetService( typeof( AmbientProperties ) ) as AmbientProperties;
				if( c != null && c.Font != null )
					return c.Font;
			}
			return Font;
		}
public void SetPromptFont( Font value )
		{
			_promptFont = value;
			Redraw();
		}
		private void ResetPromptFont()
		{
			_promptFont = null;
			Redraw();
		}
		private bool ShouldSerializePromptFont()
		{
			return _promptFont != null;
		}



		// Color of the prompt (defaults to fore color with 50% alpha)
		//
public Color GetPromptColor()
		{
			return _promptColor;
		}
public void SetPromptColor( Color value )
		{
			this._promptColor = value;
			Redraw();
		}
		private bool ShouldSerializePromptColor()
		{
			return _promptColor != Color.Empty;
		}

		private void ResetPromptColor()
		{
			_promptColor = Color.Empty;
			Redraw();
		}



		// Mask used to define the text inside this box
		//
public string GetMask()
		{
			return _mask;
		}
public void SetMask( string value )
		{
			// A mask of only whitespace counts as no mask. If parsing fails, the mask fields are
			// all cleared together so they never disagree.
			if( value != null && value.Trim().Length == 0 )
				value = null;

			_mask = value;
			if( value != null && ParseMask(value) )
			{
				// One StringBuilder is shared by all edit operations and reused across mask
				// changes. Each operation resets its length before use.
				if( _output == null )
					_output = new StringBuilder( _parsedMask.Length );
			}
			else
			{
				_parsedMask = null;
				_displayMask = null;
				_mask = null;
			}

			Redraw();
		}



		// Max length of this text
		//
public int GetMaxLength()
		{
			// With a mask, the maximum length is the number of mask positions; escapes and prompt
			// switches add none.
			if( _parsedMask != null ) 
				return _parsedMask.Length;
			else
				return Int32.MaxValue;
		}



		public char GetPromptChar()
		{
			return _defaultPromptChar;
		}
public void SetPromptChar( char value )
		{
			_defaultPromptChar = value;
			// The prompt character is built into the display mask, so changing it means parsing
			// the mask again.
			if( _mask != null )
				ParseMask(_mask);

			Redraw();
		}
		


		public Color GetMaskColor()
		{
			return _maskColor;
		}
public void SetMaskColor( Color value )
		{
			this._maskColor = value;
			Redraw();
		}
		private bool ShouldSerializeMaskColor()
		{
			return _maskColor != Color.Empty;
		}
		private void ResetMaskColor()
		{
			_maskColor = Color.Empty;
			Redraw();
		}



		public bool GetHideMaskOnLeave()
		{
			return _hideMaskOnleave;
		}
public void SetHideMaskOnLeave( bool value )
		{
			this._hideMaskOnleave = value;
			Redraw();
		}



        // Charater location properties
        //
public int GetSelectionStart()
		{
			return _textBox.SelectionStart;
		}
public void SetSelectionStart( int value )
		{
			_textBox.SelectionStart = value;
		}
		private bool ShouldSerializeSelectionStart()
		{
			return false;
		}



		public int GetSelectionLength()
		{
			return _textBox.SelectionLength;
		}
public void SetSelectionLength( int value )
		{
			_textBox.SelectionLength = value;
		}
		private bool ShouldSerializeSelectionLength()
		{
			return false;
		}



		public string GetSelectedText()
		{
			return _textBox.SelectedText;
		}
public void SetSelectedText( string value )
		{
			if( _mask == null || _mask.Length == 0 )
				_textBox.SelectedText = value;
			else
				_textBox.InsertText(value);

			_textBox.ClearUndo();
			_textBox.ResetUndoText();
		}
		private bool ShouldSerializeSelectedText()
		{
			return false;
		}



		public bool GetReadOnly()
		{
			return _textBox.ReadOnly;
		}
public void SetReadOnly( bool value )
		{
			_textBox.ReadOnly = value;
			Redraw();
		}



		// If true, user can add spaces which will not be considered
		//
public bool GetAllowSpace()
		{
			return _allowSpace;
		}
public void SetAllowSpace( bool value )
		{
			_allowSpace = value;
		}



		// Beep on error or not
		//
public bool GetBeepOnError()
		{
			return _beepOnError;
		}
public void SetBeepOnError( bool value )
		{
			_beepOnError = value;
		}



		public char GetPasswordChar()
		{
			return _textBox.PasswordChar;
		}
public void SetPasswordChar( char value )
		{
			_textBox.PasswordChar = value;
			Redraw();
		}
		private void ResetPasswordChar()
		{
			_textBox.PasswordChar = '\0';
			Redraw();
		}
		private bool ShouldSerializePasswordChar()
		{
			return _textBox.PasswordChar != '\0';
		}



		public bool GetUseSystemPasswordChar()
		{
			return _textBox.UseSystemPasswordChar;
		}
public void SetUseSystemPasswordChar( bool value )
		{
			_textBox.UseSystemPasswordChar = value;
		}
		


		public CharacterCasing GetCharacterCasing()
		{
            return _textBox.CharacterCasing;
		}
public void SetCharacterCasing( CharacterCasing value )
		{
            _textBox.CharacterCasing = value;
		}




		// === OTHER / PUBLIC ===
		#region Other members/Event handlers
		
		// Override this to manually paint the background of this control
		//
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				// Focus arriving at the outer window is passed straight to the inner text box,
				// which does all the editing.
				case WM_SETFOCUS:
					_textBox.Focus();
					m.Result = (IntPtr)1;
					return;

				// The inner edit paints its background with a brush made from this control's back
				// image, so the fade, prompt and mask show through behind the typed text.
				case WM_CTLCOLOREDIT:
					if( _backBrush != IntPtr.Zero )
					{
						vq.gcx( m.WParam, _backBrush ); // Set the back color to the back brush
						vq.gcy( m.WParam, 1 );    // Set transparent
						m.Result = _backBrush;
						return;
					}
					break;
			}
			base.WndProc(ref m);
		}



		// Force recreate of back image on resize
		//
		protected override void OnResize(EventArgs e)
		{
			base.OnResize( e );
			// The back image and brush depend on the control's size. They are dropped here and
			// rebuilt at the next paint, when _back is null.
			if( _back != null )
				_back.Dispose();
			vq.gdb( _backBrush );
			_backBrush = IntPtr.Zero;
			_back = null;
		}



		// Forward focus to textbox
		//
		protected override void OnGotFocus(EventArgs e)
		{
			_textBox.Focus();
		}



		// Height cannot be changed
		//
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Height is always forced to the inner box's preferred height, whatever the caller or
			// designer asks for.
			height = _textBox.PreferredHeight;
			base.SetBoundsCore (x, y, width, height, specified);
		}
		

        // Unmasked text
        //
        public override string ToString()
		{
			return _textBox.ToString();
		}



		// Handles the background painting of the text box
		//
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if( Width <= 0 || Height <= 0 )
				return;

			if( _back == null )
				_back = new Bitmap( Width, Height, PixelFormat.Format32bppArgb );

			IntPtr hFont, hDC;

			int leftIndent = 0;
			
            if (_textBox.BorderStyle == BorderStyle.Fixed3D)
				leftIndent = ( 0 );
			else if( _textBox.BorderStyle == BorderStyle.FixedSingle )
				leftIndent = ( 1 );

			string text = _textBox.Text;
			Graphics g = Graphics.FromImage( _back );
			try
			{
                //
                // Draw back color behind everything (normal painting)
                //
                StringFormat format = new StringFormat( StringFormat.GenericTypographic );
				format.Trimming = StringTrimming.None;
				format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

				PaintEventArgs pea = new PaintEventArgs(g, ClientRectangle);
				base.OnPaintBackground (pea);
				

				//
				// Draw back color behind and some fading to anchor text into place
				//
				if( GetBackFadeColor() != Color.Transparent && GetBackFadeColor() != Color.Empty )
				{
					LinearGradientBrush fade = new LinearGradientBrush(ClientRectangle, Color.Transparent, GetBackFadeColor(), -90, true);
					try
					{
						g.FillRectangle( fade, ClientRectangle );
					}
					finally
					{
						fade.Dispose();
					}
				}

				//
				// Draw prompt string
				//
				if( _prompt != null && _prompt.Length > 0 && text.Length == 0 && !_textBox.Focused )
				{
					Color c = _promptColor;
					if( c == Color.Empty )
						c = Color.FromArgb( 128, ForeColor );

					Brush b = new SolidBrush( c );
					try
					{
						g.DrawString( _prompt, GetPromptFont(), b, leftIndent - 1, leftIndent + 1 );				
					}
					finally
					{
						b.Dispose();
					}
				}
				
				
				//
				// Draw mask string over the retained unfilled portion of this text box				
				//
				else if( _mask != null && GetPasswordChar() == '\0' )
				{
					if( _textBox.Focused || !_hideMaskOnleave )
					{
						if( text.Length < _mask.Length )
						{
							hFont = Font.ToHfont();

							hDC = g.GetHdc();
							if(hFont != new IntPtr(-1) && hDC != new IntPtr(-1))
							{
								// Text origin inside the border: 1 for Fixed3D, 2 for FixedSingle
								// and 0 for None. It has to match where the inner text box draws
								// its text, or the mask and the typed text would not line up.
								int x = 1;
								int y = 1;

								switch( GetBorderStyle() )
								{
									case BorderStyle.FixedSingle:
										y ++;
										x ++;
										break;
									
									case BorderStyle.None:
										x = 0;
										y = 0;
										break;
								}

								IntPtr clientHbitmap = _back.GetHbitmap();
								IntPtr clientBitmap = vq.gda( clientHbitmap );
								vq.gdb( clientHbitmap );
								if(clientBitmap != new IntPtr(-1))
								{
									// Sixteen bytes laid out as four 32-bit ints: 0, 0, Width,
									// Height. Only the last two are written, so the first two stay
									// zero.
									byte[] clientInfo = new byte[16];
									Array.Copy( BitConverter.GetBytes( Width ), 0, clientInfo, 8, 4 );
									Array.Copy( BitConverter.GetBytes( Height ), 0, clientInfo, 12, 4 );
									vq.gdg( hDC, clientInfo, clientBitmap );
									vq.gdb( clientBitmap );
								}

								Color c = _maskColor;
								if( c == Color.Empty )
								{
									Color r1 = BackColor;
									Color r2 = ForeColor;

									// Default mask colour is four parts back colour to one part
									// fore colour. For white on black each channel is (255*4 +
									// 0)/5 = 204, a light grey.
									c = Color.FromArgb(	(r1.R+r1.R+r1.R+r1.R+r2.R)/5,
																(r1.G+r1.G+r1.G+r1.G+r2.G)/5,
																(r1.B+r1.B+r1.B+r1.B+r2.B)/5 );
								}

								// Packs the colour as 0x00BBGGRR, blue in the high byte and red in
								// the low byte, the reverse of Color.ToArgb.
								vq.gdd( hDC, ( c.B << 16 ) + ( c.G << 8 ) + ( c.R ) );
								vq.gcx( hDC, hFont );
								vq.gcy( hDC, 1 );

								byte[] getTextExtentPoint32Result =  new byte[8];
								vq.gde( hDC, text, text.Length, getTextExtentPoint32Result );
								// The first four bytes of the result are read as the width of the
								// typed text. The unfilled part of the mask is drawn starting at
								// that offset.
								int offset = BitConverter.ToInt32( getTextExtentPoint32Result, 0 );

								// Draws only the part of the display mask that the text does not
								// cover yet. With display "XXXXX-XXXXX" and three typed
								// characters, "XX-XXXXX" is drawn after them.
								vq.gdc( hDC, offset + x, y, _displayMask.Substring(text.Length), _displayMask.Length - text.Length );
								vq.gdb( hFont );

								g.ReleaseHdc( hDC );
							}
						}
					}
				}
			}
			finally
			{
				if( g != null )
					g.Dispose();
			}

			//
			// Draw back buffer onto this control
			//
			if( _backBrush != IntPtr.Zero )
				vq.gdb( _backBrush );
			
			IntPtr backHbitmap = _back.GetHbitmap();
			_backBrush = vq.gda( backHbitmap );
			vq.gdb( backHbitmap );
			e.Graphics.DrawImage( _back, 0, 0 );
			return;
		}



        // If the input string matches, fills 'output' with result, returns 'true'
		// If the input string does not match, outputs the first mismatch position in 'firstMatch', returns 'false'
		// Treats empty string as success
		//
		private bool InsertMatch( StringBuilder output, string input, int start, out int firstMatch )
		{
			if( input == null ) throw new ArgumentNullException( av.awg(-124337304) );

            firstMatch = start;
			if( start < 0 || start >= _parsedMask.Length )
				return false;
			else if( input.Length == 0 )
				return true;
			else if( !GetMatch(output, input, start, out firstMatch) )
				return false;

			int indexInput = FindPosition(output, start, true);											// First editable position at start
			// True when filled editable positions lie between the insert point and the end of the
			// match. The existing text must then shift right to make room instead of being
			// overwritten.
			bool constant = FindPosition(output, indexInput, firstMatch, true, SearchMode.FilledEditable) != -1;	// Filled positions between start and match
			int lastAssigned = FindPosition(output, 0, output.Length, false, SearchMode.FilledEditable);		// Find the last assigned position in output
			// The match ends on the last mask position, so shifted text would have nowhere to go.
			// Reporting the mask length as the mismatch tells the caller the box is full.
			if( constant && firstMatch == _parsedMask.Length - 1 )					// Failure condition: no room to shift the existing text
			{
				firstMatch = _parsedMask.Length;
				return false;
			}

			int indexOutput = FindPosition(output, firstMatch + 1, true);

            //
			// Make sure after the match we do not force the other characters into a corrupt state
			//
			if(constant)
			{
				while(true)
				{
					if( indexOutput == -1 )												// Past end of array
					{
						firstMatch = _parsedMask.Length;
						return false;
					}

					if( output.Length > indexInput )									// Check the shifted character fits
					{
						char previousConstant = output[indexInput];
						if( !IsMatch(ref previousConstant, indexOutput) )
						{
							firstMatch = indexOutput;
							return false;
						}
					}

					if( indexInput == lastAssigned )									// At the end of the string
						break;

					indexInput = FindPosition(output, indexInput + 1, true);							// Else keep testing
					indexOutput = FindPosition(output, indexOutput + 1, true);
				}
			}


			//
			// Force everything into a valid state after match
			//
			if( constant )		
			{
				// Characters are moved from the last one backwards. Each write lands on a position
				// that has already been read, so no character is overwritten before it is copied.
				for( ; indexInput >= start; indexInput = FindPosition(output, 0, indexInput - 1, false, SearchMode.Editable) )
				{
					if( !_parsedMask[indexInput].IsConstant && output.Length > indexInput )					// Shift editable characters
					{
						SetCharAt(output, output[indexInput], indexOutput);
					}

					indexOutput = FindPosition(output, 0, indexOutput - 1, false, SearchMode.Editable);	// Keep index in sync
				}
			}


			FillOutput(output, input, start);	// Fill constant pos
			return true;
		}



        // If the input string matches, fills 'output' with result, returns 'true'
        // If the input string does not match, outputs the first mismatch position or the last changed position in 'firstMatch', returns 'false'
        // Handles removal of existing text in the range from 'start' to 'end'
        //
        private bool ReplaceMatch( StringBuilder output, string input, int start, int end, out int firstMatch )
		{
            if( output == null ) throw new ArgumentNullException( av.awg(-124337513) );
			if( input == null ) throw new ArgumentNullException( av.awg(-124337534) );

            //
            // Easy case
            //
            if( end == -1 )
			{
				if( !GetMatch(output, input, start, out firstMatch) )
					return false;
				FillOutput(output, input, start);
				return true;
			}

			firstMatch = start;
			if( end > _parsedMask.Length )
			{
				firstMatch = end;
				return false;
			}
			else if( start < 0 || start > end )
				return false;
			else if( input.Length == 0 )
				return RemoveRange(output, start, end, out firstMatch, false);
			else if( !GetMatch(output, input, start, out firstMatch) )
				return false;

			//
			// Remove the rest of the replaced range
			//
			int indexOutput;
			// The input was shorter than the replaced range, so the rest of the range is removed
			// and the characters after it are pulled back.
			if( firstMatch < end )
			{
				if( !RemoveRange(output, firstMatch + 1, end, out indexOutput, false) )
				{
					firstMatch = indexOutput;
					return false;
				}
			}

			//
			// Shift the end of the string
			//
			else if( firstMatch > end )
			{
				int lastAssigned = FindPosition(output, 0, output.Length, false, SearchMode.FilledEditable);
				indexOutput = firstMatch + 1;
				int indexInput = end + 1;

				while( lastAssigned != -1 && output.Length > indexInput )
				{
					indexInput = FindPosition(output, indexInput, true);
					indexOutput = FindPosition(output, indexOutput, true);
					if( indexOutput == -1 )
						break;

					// Fail if the character does not fit its new position
					//
					char previousConstant = output[indexInput];
					if( !IsMatch(ref previousConstant, indexOutput) )
					{
						firstMatch = indexOutput;
						return false;
					}

					if( indexInput == lastAssigned )
						break;

					indexInput ++;
					indexOutput ++;
				}

				while( lastAssigned > -1 && indexOutput > firstMatch )			// Move the following characters to their new positions
				{
					if( output.Length > indexInput )
						SetCharAt(output, output[indexInput], indexOutput);

					indexInput = FindPosition(output, 0, indexInput - 1, false, SearchMode.Editable);
					indexOutput = FindPosition(output, 0, indexOutput - 1, false, SearchMode.Editable);	
				}
			}


			FillOutput(output, input, start);	// Fill constant pos
			return true;
		}



		// Removes the characters from 'start' to 'end', moving the following editable characters back
		// If 'validateOnly' is true, the following characters are only checked, not moved
		//
		private bool RemoveRange( StringBuilder output, int start, int end, out int firstMatch, bool validateOnly )
		{
			if( output == null ) throw new ArgumentNullException( av.awg(-124337527) );
            firstMatch = start;
			if( end > _parsedMask.Length )							// Invalid string
			{
				firstMatch = end;
				return false;
			}
			else if( start < 0 || start > end )             // Invalid parameters
				return false;

			int lastAssigned = FindPosition(output, 0, output.Length, false, SearchMode.FilledEditable);
			int indexOut = FindPosition(output, start, end, true, SearchMode.Editable);

			// Easy case: everything falls beyond the edited range
			//
			if( indexOut == -1 || indexOut >= lastAssigned )		// The rest of the string is gone, constants and all
			{
				if( output.Length > start )
				{
					output.Remove( start, Math.Min(end, output.Length - start) );
					FillOutput( output, output.ToString(start, output.Length - start), start );
					firstMatch = FindPosition(output, end, true);
				}
				return true;
			}


			// Check that the following characters fit their new positions
			//
			if( end <= lastAssigned )
			{								
				int indexConstant = FindPosition(output, end + 1, true);
				int aux = indexConstant;
				start = indexOut;

				while(indexConstant != -1)
				{
					if( output.Length > indexConstant )
					{
						char previousConstant = output[indexConstant];		// Fail if the character is not valid wrt mask
						if( !IsMatch(ref previousConstant, indexOut) )
						{
							firstMatch = indexOut;
							return false;
						}
					}
					
					if(indexConstant == lastAssigned)
						break;

					indexConstant = FindPosition(output, indexConstant + 1, true);
					indexOut = FindPosition(output, indexOut + 1, true);
				}

				if( validateOnly )
					return true;

                // Move the following characters back
				//
				indexConstant = aux;
				indexOut = start;
				while(indexConstant >= 0 && output.Length > indexConstant)
				{
					SetCharAt(output, output[indexConstant], indexOut);
					if( indexConstant == lastAssigned )
						break;
					indexConstant = FindPosition(output, indexConstant + 1, true);
					indexOut = FindPosition(output, indexOut + 1, true);
				}
				if( end != lastAssigned )
					start = indexOut + 1;

				// Trims the leftover tail after the shift. The first position after the moved
				// characters becomes the new end.
				output.Length = Math.Min( lastAssigned, start );
				firstMatch = output.Length;
			}


			// Truncate
            //
			if( start <= end )
				output.Length = Math.Min( output.Length, start );

			return true;
		}
        


		// Inserts 'input' at position 'start'
		//
		private void FillOutput(StringBuilder output, string input, int start)
		{
			foreach( char c in input )										// Try each input character
			{
                char c2 = c;
				if( !IsMatch(ref c2, start) )
				{
					// Since c2 is not allowed here just jump past ahead, filling in the constants
					//
					int next = FindPosition(output, start, true);
					// Writes mask constants up to the next editable position, growing output when
					// it is shorter. Typing "12" into "#-#" gives "1-2".
					while( start < next)
					{
						// Fill in a constant value to jump past this spot using the mask itself for constant character if the string cannot be expanded
						//
						if( output.Length > start )
							output[start] = _parsedMask[start++].Character;
						else
							output.Append( _parsedMask[start++].Character );
					}

					// Try to assign again
					//
					IsMatch(ref c2, start);
				}
				// Fill in output
				//
				if( output.Length > start )
					output[start] = c2;
				else
					output.Append( c2 );

				start ++;
			}
		}



		// Sets a 'character' at 'position', filling constants before it as needed
		//
		private void SetCharAt( StringBuilder output, char c, int position )
		{
			if( output.Length > position )
			{
				IsMatch(ref c, position);
				output[position] = c;
				return;
			}

			// Gaps before the target are padded with spaces at editable positions and the mask
			// character at constant ones, so output never has a hole.
			while( output.Length < position )				// Expand the output array as necessary
			{
				// Fill space/constants
				//
				if( _parsedMask[output.Length].IsConstant )
					output.Append( _parsedMask[output.Length].Character );
				else
					output.Append( ' ' );
			}

			IsMatch(ref c, position);
			output.Append(c);
		}



		// Helper function: Position search
		// Returns the first position between 'start' and 'end' that fits 'mode', searching forwards from 'start' or backwards from 'end'
		// Returns -1 if there is none
		//
		private int FindPosition(StringBuilder output, int start, int end, bool forward, SearchMode mode)
		{
			// -1 from an earlier search passes through as -1, so chained searches need no checks
			// in between.
			if( start == -1 || end == -1 )
				return -1;
				
			// End is clamped to the last mask position. The shorthand below passes the mask
			// length, which this clamp brings back in range.
			if( end >= _parsedMask.Length )
				end = _parsedMask.Length - 1;
			if( start > end )
				return -1;

			int i = forward ? start : end;
			do
			{
				switch( mode )
				{
					case SearchMode.Constant:
						if( _parsedMask[i].IsConstant )
							return i;
						break;
				
					case SearchMode.Editable:
						if( !_parsedMask[i].IsConstant )
							return i;
						break;
							
					case SearchMode.EmptyEditable:
						if( !_parsedMask[i].IsConstant )
						{
							// With no builder, the inner box's current text length decides whether
							// a position counts as filled.
							if( (output == null ? _textBox.Text.Length : output.Length) <= i )
								return i;
						}
						break;
				
					case SearchMode.FilledEditable:
						if( !_parsedMask[i].IsConstant )
						{
							if( (output == null ? _textBox.Text.Length : output.Length) > i )
								return i;
						}
						break;	
				}

				if( forward )
					i ++;
				else
					i --;
			}
			while( i >= start && i <= end );

			return -1;
		}



		// Short hand for searching
		//
		public int FindPosition(StringBuilder output, int start, bool forward)
		{
			// Searches from start to the end of the mask for an editable position and returns -1
			// if there is none.
			return FindPosition( output, start, _parsedMask.Length, forward, SearchMode.Editable );
		}



		// Create an internal representation of a given string (to avoid reparsing it every keystroke)
		//
		private bool ParseMask( string mask )
		{
			if( mask == null || mask.Length == 0 )
                return false;

    		ArrayList ar = new ArrayList();
			StringBuilder display = new StringBuilder( mask.Length );
			bool append;

			char promptChar = _defaultPromptChar;
			char c;
			
			
			// Parse the conditions into the array
			//
			for( int i = 0; i < mask.Length; i ++ )
			{
				c = mask[i];
				append = true;

				switch( c )
				{
					// '&' sets the prompt character for the positions that follow and takes up no
					// position itself. "X&_XX" shows as "X__" and still has three positions.
					case '&':							// Next character is the prompt character
						i ++;
						if( i < mask.Length )
							promptChar = mask[i];
						append = false;
						break;

					// A backslash makes the next character a literal constant, even a mask code
					// such as '#'. A trailing '&' or backslash with nothing after it is dropped.
					case '\\':							// Next character is a constant
						i ++;
						if( i < mask.Length )
						{
                            ar.Add( new MaskChar( mask[i], true, CharacterCasing.Normal ) );
							display.Append( mask[i] );
						}
						append = false;
						break;

					case 'X':							// Letter or digit (force upper)
						ar.Add( new MaskChar( c, false, CharacterCasing.Upper, _letterOrDigitMatcher ) );
						break;
					
					case 'x':							// Letter or digit
						ar.Add( new MaskChar( c, false, CharacterCasing.Normal, _letterOrDigitMatcher ) );
						break;

					case '?':							// Anything (force upper)
						ar.Add( new MaskChar( c, false, CharacterCasing.Upper, _anyMatcher ) );
						break;

					case '*':							// Anything
						ar.Add( new MaskChar( c, false, CharacterCasing.Normal, _anyMatcher ) );
						break;
				
					case '#':							// Digit
						ar.Add( new MaskChar( c, false, CharacterCasing.Normal, _digitMatcher ) );
						break;

					case '.':							// Digit, sign or decimal point
						ar.Add( new MaskChar( c, false, CharacterCasing.Normal, _numericMatcher ) );
						break;

					default:							// Custom matcher or constant
						CharMatcher matchesDelegate = GetCustomMatcher( c, i );
						if( matchesDelegate != null )
						{
							// Custom matchers force upper case when the mask letter is upper case,
							// as 'X' and '?' do.
							ar.Add( new MaskChar( c, false, char.IsUpper( c ) ? CharacterCasing.Upper : CharacterCasing.Normal, matchesDelegate ) );
						}
						else
						{
							ar.Add( new MaskChar( c, true, CharacterCasing.Normal ) );
							display.Append( c );
							append = false;
						}
						break;
				}

				// Editable positions show the current prompt character. Constants already appended
				// their own character, so the display mask has one character per parsed position.
				if( append )
					display.Append( promptChar );
			}

			_parsedMask = ar.ToArray(typeof(MaskChar)) as MaskChar[];
			_displayMask = display.ToString();
			
			return true;
		}



		#region Overloadables

		/// <summary>
		/// Returns true if the character may be placed at the given position, adjusting its case
		/// </summary>
		protected bool IsMatch(ref char c, int index)
		{
			//
			// Bounds-check
			//
			if(index >= _parsedMask.Length) return false;

			MaskChar arg = _parsedMask[index];

			//
			// Is this a constant character?
			//
			if(arg.IsConstant)
			{
				 // Compare using the case of the constant
				 //
				 char check;
				 // A constant is compared in its own case, so typing 'a' against constant 'A'
				 // matches and the character is rewritten to 'A'.
				 if(char.IsUpper(arg.Character))
				 {
					check = char.ToUpper(c);
					if(check == arg.Character)
					{
						c = check;
						return true;
					}
				 }
				 else
				 {
					check = char.ToLower(c);
					if(check == arg.Character)
					{
						c = check;
						return true;
					}
				 }

                 // Return false if char does not match
                 //
                 return false;
			}

			//
			// AllowSpace property == true?
			// The space is a special case character
			// 
			if(_allowSpace && c == ' ')
				return true;

			// Not a constant, call the delegate function to evaluate the character
			// The delegate also applies the casing
            //
            if( arg.Matcher != null )
				return arg.Matcher( ref c, arg.Casing );
			else
				return arg.Character == c;
		}



		/// <summary>
		/// Returns true if the position holds a constant character
		/// </summary>
		protected bool IsConstantAt(int index)
		{
			if(index >= _parsedMask.Length)
				return false;
			
			return _parsedMask[index].IsConstant;
		}

		#endregion



		// Match input to format and return filled positions
        // If the input matches, set 'output', return 'true'
        //
        public bool GetMatch(StringBuilder output, string input, int start, out int firstMatch)
		{
			firstMatch = start;

			if( input == null || input.Length <= 0 )
				return true;

            foreach( char current in input )			// Check each character for a match
			{
				// Input longer than the mask's remaining positions fails instead of being cut
				// short.
				if( firstMatch >= _parsedMask.Length )	// Do not accept unmatchable characters
					return false;

                char current2 = current;
				// A character that does not fit a constant position is not rejected. The constant
				// is skipped and the character is tried at the next editable position, so users
				// need not type separators.
				if( IsConstantAt(firstMatch) && !IsMatch(ref current2, firstMatch) )
				{
					if(output == null)					// Case the very first char doesn't match
					{
						// When no builder is given, one is built with start spaces before the
						// input so that position searches have a length to work from.
						output = new StringBuilder( start );
						output.Append( ' ', start );
						output.Append( input );
					}

					firstMatch = FindPosition(output, firstMatch, true);	// Skip the constant
					if(firstMatch == -1)				// No more input may be sent in
					{
						firstMatch = _parsedMask.Length;
						return false;
					}
				}
				
				// Current character does not match its position
				if( !IsMatch(ref current2, firstMatch) )
					return false;

				firstMatch ++;
			}
			
			// The loop leaves firstMatch one past the last filled position, so this steps back to
			// that last position. For mask "XX-XX" and input "ABC" from 0: A goes to 0, B to 1, C
			// skips the constant at 2 and lands on 3, the loop ends at 4 and this returns 3.
			// Callers place the cursor at firstMatch + 1.
			firstMatch --;								// Back up one to allow for DEL or BKSP with calling code
			return true;
		}
        /// <summary>
        /// Returns null by default, so unknown mask characters become constants. Overrides may
        /// supply a matcher for extra mask letters.
        /// </summary>
        internal virtual CharMatcher GetCustomMatcher(char c, int index)
        {
            return null;
        }
        private void HookTextBoxResize()
        {
            // The outer control follows the inner box's size, so a font or border change that
            // resizes the box also resizes this control.
            _textBox.Resize += (a, b) =>
                {
                    this.Size = _textBox.Size;
                    Redraw();
                };
        }
        private void Redraw()
        {
            Invalidate();
            _textBox.Invalidate();
        }
        sealed class MaskTextBox : TextBox
        {
            public MaskTextBox( PromptMaskedEdit parent )
            {
                _parent = parent;
            }
            /// <summary>
            /// _overwrite toggles with Insert. _acceptKeyPress drops the KeyPress that follows keys
            /// handled in OnKeyDown.
            /// </summary>
            bool _overwrite;
            bool _acceptKeyPress = true;
            int _cursor;
            string _undoText;
            int _undoStart;
            int _undoLength;
            /// <summary>
            /// When false, the last edit was a delete whose text was already saved for undo. The
            /// next insert then saves again before replacing, so undo goes back to the text after
            /// the delete.
            /// </summary>
            bool _pushUndo = true;
            PromptMaskedEdit _parent;


            // Handles a single character as input from user typing
            //
            bool InsertChar(char key, int start, int length, bool overwrite)
            {
                _cursor = start;
                // Typing at or past the last mask position is refused and the caller beeps.
                if (start >= _parent._parsedMask.Length)
                    return false;

                // Create the operation string for processing
                //
                _parent._output.Length = 0;
                _parent._output.Append(Text);

                // Range overwrite mode
                //
                if (length > 0)
                {
                    // A selection is replaced as one range. Its last index is start + length - 1.
                    int end = (start + length) - 1;
                    if (!_parent.ReplaceMatch(_parent._output, key.ToString(), start, end, out _cursor))
                        return false;
                }

                else if (overwrite)
                {
                    if (!_parent.ReplaceMatch(_parent._output, key.ToString(), start, -1, out _cursor))
                        return false;
                }
                // Insert mode
                //
                else if (!_parent.InsertMatch(_parent._output, key.ToString(), start, out _cursor))
                    return false;

                // The typed character landed on the last filled position. The cursor moves past it
                // and any constants that follow are appended right away. With mask "XX-XX" and "A"
                // at 0 then "B" at 1, the text becomes "AB-" and the cursor sits on 3.
                if (_cursor + 1 == _parent._output.Length)
                {
                    _cursor ++;    // Move the cursor past the end and append the constants that follow
                    while (_cursor < _parent._parsedMask.Length && _parent._parsedMask[_cursor].IsConstant)
                        _parent._output.Append(_parent._parsedMask[_cursor++].Character);
                }

                // Do a preemptive update so that undo can work
                //
                if (!_pushUndo)
                    ReplaceText(_parent._output.ToString(), false);
                else
                    Text = _parent._output.ToString();

                _pushUndo = true;
                return true;
            }



            // Deletes the selected range of characters, replacing them with constants
            //
            bool DeleteRange(Keys key, int start, int length, bool allowUndo)
            {
                _cursor = start;
                _parent._output.Length = 0;
                _parent._output.Append(Text);

                int end;
                if (length == 0)                           // Single character or cursor control commands (CTRL-BKSP)
                {
                    if (key == Keys.Back)
                    {
                        // Backspace at position 0 has nothing to remove and counts as success, so
                        // no beep.
                        if (start == 0)
                            return true;

                        end = _parent.FindPosition(_parent._output, 0, start - 1, false, SearchMode.Editable);   // Find where to delete from
                        if (end == -1)
                        {
                            // No editable position lies before the cursor, so everything from 0
                            // through the cursor is cleared.
                            length += start + 1;                                    // Select everything up to the cursor
                            start = 0;
                        }
                        else
                        {
                            start = end;
                            if (start == 0 && _parent.FindPosition(_parent._output, 1, _parent._output.Length, true, SearchMode.FilledEditable) == -1)
                                length = 2;                                         // Extend the selection to 2 at the start of the string
                        }
                    }
                    else if (start + length == _parent._parsedMask.Length)           // DEL at the end of the string
                        return true;
                }

                int finalEnd = length > 0 ? (start + length) - 1 : start;       // Clear a range
                if (_parent.RemoveRange(_parent._output, start, finalEnd, out end, false))
                {
                    if (_parent._output.ToString() != Text)
                    {
                        // Deletes save undo text through ReplaceText, then clear _pushUndo so the
                        // next insert saves again.
                        if (_pushUndo | allowUndo)
                        {
                            ReplaceText(_parent._output.ToString(), false);
                            _pushUndo = false;
                        }
                        else
                        {
                            Text = _parent._output.ToString();
                        }
                        _cursor = start;
                    }
                    else if (length > 0)
                    {
                        _cursor = end;
                    }
                    else if (key == Keys.Delete)
                    {
                        _cursor = _parent.FindPosition(_parent._output, start, true);            // Move the cursor to the next editable position since no length was deleted
                    }
                    else if (key == Keys.Back)
                    {
                        _cursor = _parent.FindPosition(_parent._output, 0, start, false, SearchMode.Editable);   // Move to the previous editable position
                    }
                    // If the cursor could not be placed, it falls back to the next editable
                    // position from start. The block below then moves it onto an editable slot
                    // when one exists.
                    if (_cursor == -1)
                        _cursor = _parent.FindPosition(_parent._output, start, true);
                }
                else
                    return false;

                // Update to a valid display position
                //
                if (_cursor != -1)
                {
                    int editPos = _parent.FindPosition(_parent._output, _cursor, true);
                    if (editPos == -1)
                        Select(_cursor, 0);
                    else
                        Select(editPos, 0);
                }

                _parent.Redraw();
                return true;
            }



            // Programmatically insert a value at the selection
            //
            internal bool InsertText(string value)
            {
                int start = SelectionStart;
                int length = SelectionLength;
                try
                {
                    // Pasted or assigned text is trimmed, and an empty result deletes the
                    // selection instead.
                    if (value != null)
                        value = value.Trim();

                    // Delete selection
                    //
                    if (value == null || value.Length == 0)
                    {
                        if (!DeleteRange(Keys.Delete, start, length, true))
                            return false;
                    }
                    else
                    {

                        // Combine new value with entire string
                        //
                        _parent._output.Length = 0;
                        _parent._output.Append(Text);

                        int end;
                        if (!_parent.ReplaceMatch(_parent._output, value, start, length > 0 ? (start + length) - 1 : start, out end))
                            return false;

                        // Do a preemptive update so that undo can work
                        //
                        ReplaceText(_parent._output.ToString(), false);
                        Text = _parent._output.ToString();
                        // The caret goes to the first editable position after the inserted text,
                        // or to 0 when there is none.
                        SelectionStart = Math.Max((int)0, _parent.FindPosition(_parent._output, end + 1, true));
                        SelectionLength = 0;
                    }

                    _parent.Redraw();
                }
                finally
                {
                    // Always reset, so the next typed character replaces the text without saving
                    // another undo step.
                    _pushUndo = true;
                }
                return true;
            }



            // Keys affecting text
            //
            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                if (_parent._mask == null || _parent._mask.Length == 0)
                    return;

                Keys key = e.KeyCode;

                // Keys whose key press is ignored
                //
                switch (key)
                {
                    // Return and Escape mark the next KeyPress to be dropped, so their control
                    // characters are never matched against the mask.
                    case Keys.Return:
                        _acceptKeyPress = false;
                        break;
                    case Keys.Escape:
                        _acceptKeyPress = false;
                        break;
                }


                if (key == Keys.Insert && e.Modifiers == 0)      // Toggle overwrite
                {
                    _overwrite = !_overwrite;
                    return;
                }

                else if (e.Control && char.IsLetter((char)key))       // CTRL-H means backspace
                {
                    if (key == Keys.H)
                        key = Keys.Back;
                    else
                    {
                        _acceptKeyPress = false;
                        return;
                    }
                }

                if (key == Keys.Delete || key == Keys.Back)            // Handle Delete and Backspace gestures
                {
                    if (!this.ReadOnly)
                    {
                        // Harvest character keys
                        //
                        int start = this.SelectionStart;
                        int length = this.SelectionLength;
                        switch (e.Modifiers)
                        {
                            // Shift+Delete becomes backspace here. Cut arrives separately as
                            // WM_CUT.
                            case Keys.Shift:                            // SHIFT-DEL acts as backspace
                                if (key == Keys.Delete)
                                    key = Keys.Back;
                                break;

                            case Keys.Control:
                                if (length == 0)
                                {
                                    // Ctrl+Delete with no selection clears from the cursor to the
                                    // end of the mask.
                                    if (key == Keys.Delete)               //CTRL-DEL means delete everything past the cursor
                                        length = _parent._parsedMask.Length - start;
                                    else                                                // CTRL-BKSP means delete everything before the cursor
                                    {
                                        // Ctrl+Backspace clears from 0 through the cursor. At the
                                        // end of the mask, the length is the cursor index so the
                                        // range stays inside the mask.
                                        length = (start == _parent._parsedMask.Length) ? start : start + 1;
                                        start = 0;
                                    }
                                }
                                break;
                        }

                        // Accept key presses again
                        //
                        if (!_acceptKeyPress)
                            _acceptKeyPress = true;

                        if (!DeleteRange(key, start, length, false))
                            Beep();

                        // The key is fully handled here, so no KeyPress follows to insert a
                        // character.
                        e.SuppressKeyPress = true;
                    }
                }
            }
            protected override void OnKeyPress(KeyPressEventArgs e)
            {
                base.OnKeyPress(e);
                if (_parent._mask == null || _parent._mask.Length == 0)
                    return;

                // Drops exactly one KeyPress after a key marked in OnKeyDown, then accepts again.
                if (!_acceptKeyPress)
                {
                    _acceptKeyPress = true;
                    return;
                }

                // Process input from any text source
                //
                if (!this.ReadOnly)
                {
                    int start = this.SelectionStart;
                    int length = this.SelectionLength;
                    if (InsertChar(e.KeyChar, start, length, _overwrite))
                    {
                        // InsertChar leaves _cursor on the last changed position, or past added
                        // constants. The caret goes right after it and any selection is cleared.
                        this.SelectionStart = _cursor + 1;
                        if (length > 0)
                            this.SelectionLength = 0;
                    }
                    else
                        Beep();

                    e.Handled = true;
                    _parent.Redraw();
                }
            }


            protected override bool IsInputKey(Keys keyData)
            {
                // Return is not treated as an input key, so the form's default button still gets
                // it.
                if ((keyData & Keys.KeyCode) == Keys.Return)
                    return false;

                return base.IsInputKey(keyData);
            }
            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                // Text changes in the inner box are raised as this control's TextChanged.
                _parent.OnTextChanged(e);
            }
            protected override bool ProcessCmdKey(ref Message m, Keys keyData)
            {
                bool handled = base.ProcessCmdKey(ref m, keyData);
                if (!handled && keyData == (Keys.A | Keys.Control))
                {
                    this.SelectAll();
                    handled = true;
                }

                return handled;
            }
            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                // The text on gaining focus is the first undo point.
                SaveUndoState();
                _parent.Redraw();
            }
            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                _parent.Redraw();
            }



            // Handle trapping clipboard commands and neutralizing them (or customizing them for more control)
            //
            protected override void WndProc(ref Message m)
            {
                // While a mask is set, clipboard and undo messages are handled here instead of by
                // the native edit. Caret-scroll and length-limit messages are swallowed.
                if (_parent._mask != null)
                {
                    switch (m.Msg)
                    {
                        // Ignored while a mask is set
                        //
                        case EM_SCROLLCARET:
                        case EM_LIMITTEXT:
                            break;

                        // Undo restores the saved text and selection
                        //
                        case EM_UNDO:
                        case WM_UNDO:
                            // ReplaceText saves the current text before restoring the saved one,
                            // so a second undo returns to where the first one started.
                            ReplaceText(_undoText, true);
                            break;
                        

                        case WM_CUT:
                            // Cut clears the selection only when it is not read-only and the copy
                            // step reports success.
                            if (!this.ReadOnly && CopySelection())
                            {
                                if (!ClearSelection())
                                    Beep();
                            }
                            else
                                Beep();
                            break;

                        case WM_COPY:
                            CopySelection();
                            break;

                        case WM_PASTE:
                            if (!Paste())
                                Beep();
                            break;

                        case WM_CLEAR:
                            if (!ClearSelection())
                                Beep();
                            break;

                        default:
                            base.WndProc(ref m);
                            break;
                    }
                    return;
                }


                base.WndProc(ref m);
            }



            // Clears the selected text
            //
            bool ClearSelection()
            {
                // Save old start and length
                //
                if (!this.ReadOnly)
                {
                    int start = this.SelectionStart;
                    int length = this.SelectionLength;
                    return DeleteRange(Keys.Delete, start, length, false);
                }
                return false;
            }



            // Copy to clipboard
            //
            bool CopySelection()
            {
                string selected = this.SelectedText;
                if (selected.Length == 0)
                    dg.bkw(DataFormats.Text, null);
                else
                    dg.bkw(DataFormats.Text, selected);

                return true;
            }



            // Paste from clipboard
            //
            new bool Paste()
            {
                if (!this.ReadOnly)
                {
                    string paste = dg.bkx(DataFormats.Text) as string;
                    if (paste != null && InsertText(paste))
                    {
                        // The undo selection length is set to the pasted length, so undo selects
                        // that many characters.
                        _undoLength = paste == null ? 0 : paste.Length;
                        return true;
                    }
                }
                return false;
            }



            // Beeps if is allowed to
            //
            void Beep()
            {
                // Beeps only when BeepOnError is set. Every failed edit goes through here.
                if (_parent._beepOnError)
                    vq.gdf(-1);
            }



            // Clears the saved undo text
            //
            internal void ResetUndoText()
            {
                _undoText = null;
            }



            // Wraps undo stack with a preemptive push of the current text
            //
            void ReplaceText(string newText, bool restoreSelection)
            {
                // The saved selection is read before SaveUndoState overwrites it, so undo restores
                // the earlier selection and not the current one.
                int start = _undoStart;
                int length = _undoLength;

                // Replace the current text with the new text
                //
                SaveUndoState();
                this.Text = newText;

                if (restoreSelection)
                {
                    this.SelectionStart = start;
                    this.SelectionLength = length;
                }

                _parent.Redraw();
            }

            void SaveUndoState()
            {
                // Saves text and selection together; undo restores all three.
                _undoText = this.Text;
                _undoStart = this.SelectionStart;
                _undoLength = this.SelectionLength;
            }
        }
        #endregion
    }
}
