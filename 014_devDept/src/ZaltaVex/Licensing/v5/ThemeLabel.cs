/*
 * A Windows Forms label painted by a Theme2D renderer instead of the native label, with a
 * transparent default background, a text/image relation, image padding, and separate offsets for
 * the text and the image. Setting a non-empty Url turns it into a link: outside design mode the
 * cursor becomes a hand, painting underlines the text, and clicks raise LinkClicked.
 * GetTextFormatFlags feeds both painting and GetPreferredSize, so drawing and measuring agree on
 * alignment, prefix and ellipsis handling.
 */
namespace ZaltaVex.Licensing.v5 {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Security.Permissions;
	using System.Drawing;

	[Serializable]
	class ThemeLabel: Label
	{
		TextImageRelation _textImageRelation = TextImageRelation.ImageBeforeText;
		string[] _themeColor;
		string _url;

		ThemeFont _themeFont;
		int _imagePadding;
		public event EventHandler LinkClicked;
		Point _textOffset;
		Point _imageOffset;

		public ThemeLabel()
		{
			// SupportsTransparentBackColor has to be enabled before Transparent is assigned, or
			// the Control BackColor setter rejects the value.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}
		public string[] GetThemeColor()
		{ return _themeColor; }

		public void SetThemeColor(string[] value)
		{ _themeColor = value; }

		public ThemeFont GetThemeFont()
		{ return _themeFont; }
		public void SetThemeFont(ThemeFont value)
		{
			_themeFont = value;
			// Only Title turns AutoEllipsis on; other values leave it as it was.
			if (value == ThemeFont.Title)
				AutoEllipsis = true;
		}

		public int GetImagePadding()
		{ return _imagePadding; }
		public void SetImagePadding(int value)
		{
			_imagePadding = value;
			Invalidate(); }

		public Point GetTextOffset()
		{ return _textOffset; }
		public void SetTextOffset(Point value)
		{
			_textOffset = value;
			Invalidate();
		}
		/// <summary>
		/// Found by the designer through naming convention. Note that the matching Reset does not
		/// invalidate the control.
		/// </summary>
		bool ShouldSerializeTextOffset()
		{ return !_textOffset.IsEmpty; }
		void ResetTextOffset()
		{ _textOffset = Point.Empty; }

		public Point GetImageOffset()
		{ return _imageOffset; }
		public void SetImageOffset(Point value)
		{
			_imageOffset = value;
			Invalidate();
		}
		bool ShouldSerializeImageOffset()
		{ return !_imageOffset.IsEmpty; }
		void ResetImageOffset()
		{ _imageOffset = Point.Empty; }


		public TextImageRelation GetTextImageRelation()
		{ return _textImageRelation; }

		public void SetTextImageRelation(TextImageRelation value)
		{
			_textImageRelation = value;
			Invalidate();
		}

		public string GetUrl()
		{ return _url; }
		public void SetUrl(string value)
		{
			// An empty string is stored as null, so serialization, the cursor and clicks all treat
			// it as no link.
			if (value != null && value.Length == 0)
				value = null;
			_url = value;
			SetLinkState();
		}
		bool ShouldSerializeUrl()
		{ return _url != null; }

		[Browsable(false)]
		public override Cursor Cursor {
			get { return base.Cursor; }
			set { base.Cursor = value; }
		}
		/// <summary>
		/// The cursor follows from Url, so it is hidden from the designer and never serialized.
		/// </summary>
		bool ShouldSerializeCursor()
		{ return false; }

		public override Color BackColor {
			get { return base.BackColor; }
			set {
				// Color.Empty becomes Transparent, so clearing the color keeps the label
				// transparent.
				if (value == Color.Empty)
					value = Color.Transparent;
				base.BackColor = value;
			}
		}

		bool ShouldSerializeBackColor()
		{
			return BackColor != Color.Transparent;
		}
		void ResetBackColor()
		{
			BackColor = Color.Transparent;
		}

		protected override CreateParams CreateParams {
			[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
			get {
				CreateParams createParams = base.CreateParams;
				// Clearing ClassName creates the window without the base label's native class,
				// which leaves all drawing to OnPaint.
				createParams.ClassName = null; // Don't use the Label's class
				return createParams;
			}
		}

		void OnLinkClicked(EventArgs e)
		{
			if (LinkClicked != null)
				LinkClicked(this, e);
		}

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			// The base always raises Click; LinkClicked fires only when a Url is set.
			if (_url != null)
				OnLinkClicked(e);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged (e);
			SetLinkState();
		}

		void SetLinkState()
		{
			// In design mode the cursor is left alone.
			if (!DesignMode)
				Cursor = _url == null ? Cursors.Default : Cursors.Hand;
		}

		protected override void WndProc(ref Message msg)
		{
			// When the label shows the hand cursor and WindowsAPI.WmNcHitTestHandled returns true,
			// the message skips base processing.
			if (Cursor == Cursors.Hand && WindowsAPI.WmNcHitTestHandled(ref msg))
				return;

			base.WndProc(ref msg);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Only the background is painted by the base; Theme2D draws the text and image.
			base.OnPaintBackground(e);

			var control2D = Create2DControl();
			control2D.Draw(e.Graphics);
			// Create2DControl creates a separate underlined Font when a Url is set, and that font
			// is disposed here after drawing.
			if (control2D.Font.Font != this.Font)
				control2D.Font.Font.Dispose();
		}

		internal virtual Theme2D Create2DControl()
		{
			Font font = GetUrl() != null ? new Font(Font, Font.Style | FontStyle.Underline) : Font;
			Theme2D control2D = new Theme2D();
			control2D.Bounds = ClientRectangle;
			control2D.TextImageRelation = GetTextImageRelation();
			control2D.Font.Text = Text;
			control2D.Font.ForeColor = ForeColor;
			control2D.Font.Font = font;
			control2D.Font.TextAlign = TextAlign;
			control2D.Font.TextFlags = GetTextFormatFlags();
			control2D.Font.Offset = GetTextOffset();
			control2D.Image.Image = Image;
			control2D.Image.ImagePadding = GetImagePadding();
			control2D.Image.ImageOffset = GetImageOffset();
			return control2D;
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			if (Text == null || Text.Length == 0)
				return base.GetPreferredSize(proposedSize);

			TextFormatFlags textFormatFlags = GetTextFormatFlags();

			// Text is measured without constraints. With text 80x16, a 16x16 image and padding 4,
			// ImageBeforeText gives 100x16 and ImageAboveText gives 80x36. Any other relation
			// returns the text size alone.
			Size size = TextRenderer.MeasureText(Text, Font, new Size(Int32.MaxValue, Int32.MaxValue), textFormatFlags);

			// Account for the image size and padding
			if (Image != null) {
				switch (GetTextImageRelation()) {
					case TextImageRelation.ImageAboveText:
					case TextImageRelation.TextAboveImage:
						size.Width = Math.Max(Image.Width, size.Width);
						size.Height += Image.Height + GetImagePadding();
						break;
					case TextImageRelation.ImageBeforeText:
					case TextImageRelation.TextBeforeImage:
						size.Width += Image.Width + GetImagePadding();
						size.Height = Math.Max(size.Height, Image.Height);
						break;
				}
			}
			return size;
		}
		internal TextFormatFlags GetTextFormatFlags()
		{
			// AutoSize forces MiddleLeft alignment no matter what TextAlign is.
			TextFormatFlags textFormatFlags = FormControlPaint.TranslateAlignment(AutoSize ? ContentAlignment.MiddleLeft : TextAlign, AutoSize);
			if (!this.UseMnemonic)
				textFormatFlags |= TextFormatFlags.NoPrefix;

			if (AutoEllipsis) {
				// The ellipsis needs single-line, clipped text, so word breaking and NoClipping
				// are removed.
				textFormatFlags &= ~(TextFormatFlags.WordBreak | TextFormatFlags.NoClipping);
				textFormatFlags |= TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
			}
			return textFormatFlags;
		}
	}}
