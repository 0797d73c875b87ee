/*
 * Hosts a docked inner TextBox and keeps its text within an edit mask. ParseMaskString turns the
 * mask string into an array of MaskElement entries, each a literal or an editable slot with a
 * casing and a validator. It also builds maskLiterals, the hint text painted behind positions the
 * user has not filled yet. Typing, deleting, cutting and pasting in InnerTextBox copy the current
 * Text into the shared maskedValue buffer. They run TryPlaceText, TestSetMaskedText or TestClear
 * on that buffer and write it back only when the operation succeeds. OnPaintBackground renders
 * into a cached bitmap and turns it into a pattern brush, which the WM_CTLCOLOREDIT handler gives
 * to the child edit so both windows show one image.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

[Serializable]
internal partial class MaskedEditBox : System.Windows.Forms.Control {

    /// <summary>
    /// Off-screen image of the painted background at the control's size. OnResize discards it, and
    /// the next OnPaintBackground rebuilds it at the new size.
    /// </summary>
    private Bitmap _EditBitmap;
    /// <summary>
    /// GDI pattern brush built from _EditBitmap at the end of every background paint and handed to
    /// the child edit on WM_CTLCOLOREDIT. It is IntPtr.Zero until the first paint and again after
    /// each resize.
    /// </summary>
    private IntPtr _backBrush;
    /// <summary>
    /// Scratch buffer shared by every masked edit. Each operation copies Text into it, changes it
    /// and assigns it back. It is created only in SetEditMask when a mask is accepted, so the
    /// masked paths that use it depend on a mask having been set first.
    /// </summary>
    private StringBuilder maskedValue;
    private InnerTextBox textBox;
    private Color _BackFadeColor;
    private string _Prompt;
    private Font _PromptFont;
    private Color _PromptColor;
    /// <summary>
    /// The raw mask string, or null when no mask is active. SetEditMask turns empty and
    /// whitespace-only values into null, and the Text setter, OnKeyDown, OnKeyPress and the inner
    /// WndProc all test it.
    /// </summary>
    private string _Mask;
    /// <summary>
    /// Holds one character per mask element: the literal itself for literal slots, or the prompt
    /// character in effect at that point for editable slots. The painter draws the part of it that
    /// starts at the typed text's length.
    /// </summary>
    private string maskLiterals;
    private MaskElement[] _MaskElements;
    private Color _MaskColor;
    private bool _HidePromptOnLeave;
    private bool _AllowSpaceInput;
    /// <summary>
    /// Prompt character that ParseMaskString writes into maskLiterals for editable slots, unless an
    /// '&amp;' in the mask switches it for the slots that follow.
    /// </summary>
    private char _PromptChar = 'X';
    private bool _BeepOnError = true;

    /// <summary>
    /// Validators are static, so one delegate instance per rule is shared by every MaskElement of
    /// every control.
    /// </summary>
    private static CharValidator isLetterOrDigit = new CharValidator(IsLetterOrDigitChar);
    private static CharValidator isAnyChar = new CharValidator(IsAnyChar);
    private static CharValidator isDigit = new CharValidator(IsDigitChar);
    private static CharValidator isSignedNumber = new CharValidator(IsSignedNumberChar);

    public MaskedEditBox() {

        // The inner box fills the whole control. The outer window mainly supplies the background
        // image and forwards properties.
        textBox = new InnerTextBox(this);
        textBox.Dock = DockStyle.Fill;
        // Height is taken from the inner box's preferred height, and SetBoundsCore keeps it that
        // way on every later bounds change.
        Height = textBox.PreferredHeight;
        HookTextBoxEvents();
        Controls.Add(textBox);
        SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
        // Goes through the BackColor override, so the designer default matches what
        // ShouldSerializeBackColor compares against.
        BackColor = SystemColors.Window;

    } // MaskedEditBox

    protected override void Dispose(bool disposing) {

        // The framework disposes the child controls. The bitmap and the raw GDI brush are released
        // here because only this class holds them.
        base.Dispose(disposing);

        if (_EditBitmap != null)
            _EditBitmap.Dispose();

        NativeMethods2.DeleteObject(_backBrush);

    } // Dispose

    public override Color BackColor {

        get { return base.BackColor; }

        set {

            // reject attempts to set back color to an emtpy color by mapping it to the default

            if (value == Color.Empty)
                value = SystemColors.Window;

            // The inner box's own BackColor is not set here. The child edit gets its background
            // from _backBrush through WM_CTLCOLOREDIT.
            base.BackColor = value;

        } // set BackColor

    } // BackColor

    /// <summary>
    /// Sets Color.Empty on the inner box so it no longer holds an explicit color of its own.
    /// </summary>
    private void ResetBackColor() {

        // reset back color to default for the class itself and base.textBox
        BackColor = SystemColors.Window;
        ((System.Windows.Forms.TextBoxBase)textBox).BackColor = Color.Empty;

    } // ResetBackColor

    private bool ShouldSerializeBackColor() {

        // The designer persists BackColor only when it differs from the default that the setter
        // maps Color.Empty to.
        return BackColor != SystemColors.Window;

    } // ShouldSerializeBackColor

    public override Color ForeColor {

        get { return base.ForeColor; }

        set {

            // reject attempts to set fore color to an emtpy color by mapping it to the default
            if (value == Color.Empty)
                value = SystemColors.ControlText;

            // Unlike BackColor, the fore color is also pushed to the inner box, because the native
            // edit draws the typed text itself.
            base.ForeColor = value;
            ((System.Windows.Forms.TextBoxBase)textBox).ForeColor = value;

        } // set ForeColor

    } // ForeColor

    private void ResetForeColor() {

        // The outer control goes back to ControlText, and the inner box's explicit value is
        // cleared.
        ForeColor = SystemColors.ControlText;
        ((System.Windows.Forms.TextBoxBase)textBox).ForeColor = Color.Empty;

    } // ResetForeColor

    private bool ShouldSerializeForeColor() {

        return ForeColor != SystemColors.ControlText;

    } // ShouldSerializeForeColor

    public Color GetBackFadeColor() {

        return _BackFadeColor;

    } // GetBackFadeColor

    public void SetBackFadeColor(Color value) {

        // The painter uses this color as one end of a vertical gradient over the client area.
        // Empty or Transparent turns the gradient off.
        _BackFadeColor = value;
        InvalidateAll();

    } // SetBackFadeColor

    private bool ShouldSerializeBackFadeColor() {

        return this._BackFadeColor != Color.Empty;

    } // ShouldSerializeBackFadeColor

    private void ResetBackFadeColor() {

        this._BackFadeColor = Color.Empty;
        InvalidateAll();

    } // ResetBackFadeColor

    public BorderStyle GetBorderStyle() {

        // The border belongs to the inner box. OnPaintBackground reads it to offset the prompt and
        // the mask hint.
        return textBox.BorderStyle;

    } // GetBorderStyle

    public void SetBorderStyle(BorderStyle value) {

        textBox.BorderStyle = value;
        InvalidateAll();

    } // SetBorderStyle

    private bool ShouldSerializeBorderStyle() {

        // Fixed3D is treated as the default border, so only other styles are persisted.
        return textBox.BorderStyle != BorderStyle.Fixed3D;

    } // ShouldSerializeBorderStyle

    private void ResetBorderStyle() {

        textBox.BorderStyle = BorderStyle.Fixed3D;
        InvalidateAll();

    } // ResetBorderStyle

    protected override CreateParams CreateParams {

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        get {

            CreateParams cp = base.CreateParams;
            // A null ClassName makes the outer window use the standard Control window class. The
            // edit behaviour comes from the child.
            cp.ClassName = null;

            return cp;

        } // get CreateParams

    } // CreateParams

    public override Font Font {

        set {

            base.Font = value;
            // The inner box's preferred height depends on its font, and SetBoundsCore uses that
            // height to size this control.
            textBox.Font = value;

        } // set Font

        get { return base.Font; }

    } // Font

    public override string Text {

        // Returns the inner box's text, which includes any literal characters already written into
        // it.
        get { return textBox.Text; }

        set {

            // A null value is treated as empty. Without a mask this simply clears the box.
            if (value == null) value = string.Empty;

            // if we don't have a mask, redirect to base.textBox Text
            if (_Mask == null || _Mask.Length == 0) {
                textBox.Text = value;
                return;
            }

            // Reuses the shared buffer. TryPlaceText only reads from it, and ApplyMaskUpdateText
            // rewrites it from index 0.
            maskedValue.Length = 0;
            maskedValue.Append(value);
            int nextTestPos;

            // if not valid then throw an exception
            if (!TryPlaceText(maskedValue, value, 0, out nextTestPos))
                throw new ArgumentOutOfRangeException(StringTable.GetString(1542155442), value, null);

            // Writes the value with casing applied and literals inserted. With mask "##-##" and
            // value "1234", '3' is rejected at the '-' slot, so '-' is written there, '3' lands at
            // index 3 and '4' is appended, giving "12-34".
            ApplyMaskUpdateText(maskedValue, value, 0);

            textBox.Text = maskedValue.ToString();
            textBox.SelectionLength = 0;
            // The caret goes to the end of the new text, and the undo snapshot is dropped so that
            // undo cannot restore the text from before the assignment.
            textBox.SelectionStart = textBox.Text.Length;

            InvalidateAll();
            textBox.ClearUndoState();

        } // set Text

    } // Text

    public string GetPromptText() {

        return _Prompt;

    } // GetPromptText

    public void SetPromptText(string value) {

        _Prompt = value;
        InvalidateAll();

    } // SetPromptText

    public Font GetPromptFont() {

        // The font falls back in order: the explicit prompt font, the parent's font, the ambient
        // font from the site, and finally this control's own Font.
        Font font = _PromptFont;
        if (font != null)
            return font;

        //we'll inherit from our Parent
        Font parentFont = (Parent != null ? Parent.Font : null);
        if (parentFont != null)
            return parentFont;

        //have an Ambient go at it
        if (Site != null) {

            AmbientProperties ap = Site.GetService(typeof(AmbientProperties)) as AmbientProperties;
            if (ap != null && ap.Font != null)
                return ap.Font;

        } // if

        //We'll just use our own Font
        return Font;

    } // GetPromptFont

    public void SetPromptFont(Font value) {

        this._PromptFont = value;
        InvalidateAll();

    } // SetPromptFont

    private void ResetPromptFont() {

        this._PromptFont = null;
        InvalidateAll();

    } // ResetPromptFont

    private bool ShouldSerializePromptFont() {

        return this._PromptFont != null;

    } // ShouldSerializePromptFont

    public Color GetPromptColor() {

        return _PromptColor;

    } // GetPromptColor

    public void SetPromptColor(Color value) {

        _PromptColor = value;
        InvalidateAll();

    } // SetPromptColor

    private bool ShouldSerializePromptColor() {

        return _PromptColor != Color.Empty;

    } // ShouldSerializePromptColor

    private void ResetPromptColor() {

        _PromptColor = Color.Empty;
        InvalidateAll();

    } // ResetPromptColor

    public string GetEditMask() {

        return _Mask;

    } // GetEditMask

    public void SetEditMask(string value) {

        // A whitespace-only mask counts as no mask.
        if (value != null && value.Trim().Length == 0)
            value = null;

        _Mask = value;

        // ParseMaskString returns false only for a null or empty string, so the else branch runs
        // exactly when value is null, and all mask state is cleared together.
        if (value != null && ParseMaskString(value)) {

            // The buffer is allocated once and sized to the first mask. A StringBuilder grows on
            // demand, so later, longer masks still fit.
            if (maskedValue == null)
                maskedValue = new StringBuilder(_MaskElements.Length);

        }
        else {

            _MaskElements = null;
            maskLiterals = null;
            _Mask = null;

        } // else 

        InvalidateAll();

    } // SetEditMask

    public int GetMaskLength() {

        if (_MaskElements != null)
            return _MaskElements.Length;

        // int.MaxValue stands for "no limit" when no mask is set.
        return int.MaxValue;

    } // GetMaskLength

    public char GetPromptCharacter() {

        return _PromptChar;

    } // GetPromptCharacter

    public void SetPromptCharacter(char value) {

        _PromptChar = value;

        // Reparses so that maskLiterals shows the new prompt character. An '&' inside the mask
        // still overrides it for the slots that follow.
        if (_Mask != null)
            ParseMaskString(_Mask);

        InvalidateAll();

    } // SetPromptCharacter

    public Color GetMaskColor() {

        return _MaskColor;

    } // GetMaskColor

    public void SetMaskColor(Color value) {

        _MaskColor = value;
        InvalidateAll();

    } // SetMaskColor

    private bool ShouldSerializeMaskColor() {

        return _MaskColor != Color.Empty;

    } // ShouldSerializeMaskColor

    private void ResetMaskColor() {

        _MaskColor = Color.Empty;
        InvalidateAll();

    } // ResetMaskColor

    public bool GetHidePromptOnLeave() {

        return _HidePromptOnLeave;

    } // GetHidePromptOnLeave

    public void SetHidePromptOnLeave(bool value) {

        // When true, the painter leaves out the unfilled mask hint while the inner box does not
        // have focus.
        _HidePromptOnLeave = value;
        InvalidateAll();

    } // SetHidePromptOnLeave

    public int GetSelectionStart() {

        return textBox.SelectionStart;

    } // GetSelectionStart

    public void SetSelectionStart(int value) {

        textBox.SelectionStart = value;

    } // SetSelectionStart

    private bool ShouldSerializeSelectionStart() {

        // Selection state is runtime-only, so the designer never writes it out.
        return false;

    } // ShouldSerializeSelectionStart

    public int GetSelectionLength() {

        return textBox.SelectionLength;

    } // GetSelectionLength

    public void SetSelectionLength(int value) {

        textBox.SelectionLength = value;

    } // SetSelectionLength

    private bool ShouldSerializeSelectionLength() {

        return false;

    } // ShouldSerializeSelectionLength

    public string GetSelectedText() {

        return textBox.SelectedText;

    } // GetSelectedText

    public void SetSelectedText(string value) {

        // if we don't have a mask
        if (_Mask == null || _Mask.Length == 0) {
            textBox.SelectedText = value;
        }
        else {

            // Masked text goes through TryPasteText, which trims and validates it and replaces the
            // current selection. Its bool result is not checked here, so rejected text leaves the
            // box unchanged without an error.
            textBox.TryPasteText(value);

        } // else

        // Both the native undo buffer and InnerTextBox's own snapshot are cleared, so undo cannot
        // reach the text from before this call.
        textBox.ClearUndo();
        textBox.ClearUndoState();

    } // SetSelectedText

    private bool ShouldSerializeSelectedText() {

        return false;

    } // ShouldSerializeSelectedText

    public bool GetReadOnly() {

        return textBox.ReadOnly;

    } // GetReadOnly

    public void SetReadOnly(bool value) {

        textBox.ReadOnly = value;
        InvalidateAll();

    } // SetReadOnly

    public bool GetAllowSpaceInput() {

        return _AllowSpaceInput;

    } // GetAllowSpaceInput

    public void SetAllowSpaceInput(bool value) {

        // When set, TryAcceptChar accepts a space at any editable slot before that slot's
        // validator runs.
        _AllowSpaceInput = value;

    } // SetAllowSpaceInput

    public bool GetBeepOnError() {

        return _BeepOnError;

    } // GetBeepOnError

    public void SetBeepOnError(bool value) {

        // Read by InnerTextBox.HandleInvalidChar whenever an edit is rejected.
        _BeepOnError = value;

    } // SetBeepOnError

    public char GetPasswordChar() {

        return textBox.PasswordChar;

    } // GetPasswordChar

    public void SetPasswordChar(char value) {

        // The mask hint is painted only while PasswordChar is '\0', so hidden text never gets hint
        // characters drawn after it.
        textBox.PasswordChar = value;
        InvalidateAll();

    } // SetPasswordChar

    private void ResetPasswordChar() {

        textBox.PasswordChar = '\0';
        InvalidateAll();

    } // ResetPasswordChar

    private bool ShouldSerializePasswordChar() {

        return textBox.PasswordChar != '\0';

    } // ShouldSerializePasswordChar

    public bool GetUseSystemPasswordChar() {

        return textBox.UseSystemPasswordChar;

    } // GetUseSystemPasswordChar

    public void SetUseSystemPasswordChar(bool value) {

        textBox.UseSystemPasswordChar = value;

    } // SetUseSystemPasswordChar

    public CharacterCasing GetCharacterCasing() {

        return textBox.CharacterCasing;

    } // GetCharacterCasing

    public void SetCharacterCasing(CharacterCasing value) {

        textBox.CharacterCasing = value;

    } // SetCharacterCasing


    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    protected override void WndProc(ref Message msg) {

        switch (msg.Msg) {

            // Focus given to the outer window is passed straight on to the child edit, and the
            // message is marked handled.
            case 0x0007: //WM_SETFOCUS:

                //make sure we give focus to the edit control that is our child
                textBox.Focus();

                msg.Result = new IntPtr(1);
                return;

            // The child edit sends this before it paints, with its DC in WParam. Selecting the
            // pattern brush and setting TRANSPARENT background mode, then returning the brush,
            // makes the edit fill its background from the cached image.
            case 0x0133: //WM_CTLCOLOREDIT:
                if (_backBrush != IntPtr.Zero) {
                    NativeMethods2.SelectObject(msg.WParam, _backBrush);
                    NativeMethods2.SetBkMode(msg.WParam, 1); // TRANSPARENT
                    msg.Result = _backBrush;
                    return;
                }
                // If no brush exists yet, which is the case before the first paint and after a
                // resize, default handling supplies the colours.
                break;

        } // switch

        base.WndProc(ref msg);

    } // WndProc

    protected override void OnResize(EventArgs eventargs) {

        base.OnResize(eventargs);

        // The bitmap and brush match the old size, so both are dropped. Zeroing the handle makes
        // WM_CTLCOLOREDIT use default handling until the next paint rebuilds them.
        if (_EditBitmap != null)
            _EditBitmap.Dispose();

        NativeMethods2.DeleteObject(_backBrush);
        _backBrush = IntPtr.Zero;
        _EditBitmap = null;

    } // method - OnResize

    protected override void OnGotFocus(EventArgs e) {

        // make sure the text box gets focused.
        textBox.Focus();

    } // OnGotFocus


    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {

        // whenever our height is set, always override to our preferred height
        height = textBox.PreferredHeight;

        base.SetBoundsCore(x, y, width, height, specified);

    } // SetBoundsCore

    public override string ToString() {

        // Delegates to the inner TextBox's own ToString.
        return textBox.ToString();

    } // ToString

    #region Overrides - Behaviors

    /// <summary>
    /// Builds the full background in _EditBitmap: the base background, the optional fade gradient,
    /// and then either the prompt or the unfilled mask hint. The bitmap is then drawn to the screen
    /// and turned into the brush used for WM_CTLCOLOREDIT.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent) {

        // if the control is reduced to a width or height of 0 then do not paint
        if (Width <= 0 || Height <= 0)
            return;

        // Created lazily at the current size. OnResize nulls it so that the next paint allocates
        // one at the new size.
        if (_EditBitmap == null)
            _EditBitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);

        Graphics memoryGraphics;
        string text;              // то, что пользователь ввёл

        // Offset for the prompt text: 0 for Fixed3D and None, 1 for FixedSingle. The prompt is
        // drawn at (edge-1, edge+1), so (-1,1) with Fixed3D and (0,2) with FixedSingle.
        int edge = 0;

        if (textBox.BorderStyle == BorderStyle.Fixed3D)
            edge = 0;
        else if (textBox.BorderStyle == BorderStyle.FixedSingle)
            edge = 1;

        text = textBox.Text;

        memoryGraphics = Graphics.FromImage(_EditBitmap);
        try {

            // The base background is painted into the memory bitmap instead of onto the screen, by
            // wrapping the bitmap's Graphics in new PaintEventArgs.
            PaintEventArgs pe = new PaintEventArgs(memoryGraphics, ClientRectangle);
            base.OnPaintBackground(pe);

            if (this.GetBackFadeColor() != Color.Transparent && this.GetBackFadeColor() != Color.Empty) {

                // Blends vertically from transparent to the fade color over the client rectangle,
                // on top of the base background.
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, Color.Transparent, this.GetBackFadeColor(), -90f, true)) {
                    memoryGraphics.FillRectangle(brush, ClientRectangle);
                }

            }

            // если задана подсказка и нет пользовательского ввода 
            if (_Prompt != null && _Prompt.Length > 0 && text.Length == 0 && textBox.Focused == false) {

                // With no prompt color set, the prompt uses the fore color at alpha 128, which
                // makes it half transparent.
                Color brushHintColor = (_PromptColor == Color.Empty) ? Color.FromArgb(128, ForeColor) : _PromptColor;
                using (SolidBrush brush = new SolidBrush(brushHintColor)) {
                    memoryGraphics.DrawString(_Prompt, GetPromptFont(), brush, edge - 1, edge + 1);
                }

            }
            else if (_Mask != null && this.GetPasswordChar() == '\0') {

                if (textBox.Focused || _HidePromptOnLeave == false) {

                    // если пользователь ввел не все символы
                    if (text.Length < _Mask.Length) {

                        // Drawing uses GDI through an HDC with the control's Font rather than the
                        // prompt font, so that GetTextExtentPoint32 measures the typed text with
                        // the same font used to draw the hint after it.
                        IntPtr hfont = Font.ToHfont();
                        IntPtr hdcMask = memoryGraphics.GetHdc();
                        if (hfont != new IntPtr(-1) && hdcMask != new IntPtr(-1)) {

                            int rightEdge = 1;
                            int higherEdge = 1;

                            // These offsets move the hint to line up with the edit's text: 0,0 for
                            // None, 1,1 for Fixed3D and 2,2 for FixedSingle.
                            switch (this.GetBorderStyle()) {
                                case BorderStyle.None:
                                    rightEdge = higherEdge = 0;
                                    break;
                                case BorderStyle.FixedSingle:
                                    ++higherEdge;
                                    ++rightEdge;
                                    break;
                            }

                            // fill the device context with the current bitmap
                            IntPtr patternBitmap = _EditBitmap.GetHbitmap();
                            // Fills the HDC with a pattern brush made from a GDI copy of the
                            // bitmap, so everything GDI+ has drawn so far is on the surface before
                            // GDI text goes on top. The temporary HBITMAP is deleted once the
                            // brush exists.
                            IntPtr patternBrush = NativeMethods2.CreatePatternBrush(patternBitmap);
                            NativeMethods2.DeleteObject(patternBitmap);
                            if (patternBrush != new IntPtr(-1)) {
                                // Sixteen bytes laid out as the four 32-bit ints of a rectangle,
                                // as FillRect takes it. Left and top stay 0, right is Width and
                                // bottom is Height, covering the whole bitmap.
                                byte[] dsc = new byte[16];

                                Array.Copy(BitConverter.GetBytes(Width), 0, dsc, 8, 4);
                                Array.Copy(BitConverter.GetBytes(Height), 0, dsc, 12, 4);

                                NativeMethods2.FillRect(hdcMask, dsc, patternBrush);

                                NativeMethods2.DeleteObject(patternBrush);
                            }

                            // prepare color to write remaining elements with
                            Color maskColor = this.GetMaskColor();
                            // With no mask color set, each channel is (4 × back + fore) / 5. For
                            // example, a white background (255) and black text (0) give 204 per
                            // channel, a light grey.
                            if (maskColor == Color.Empty) {
                                maskColor = BackColor;
                                Color foreColor = ForeColor;
                                maskColor = Color.FromArgb((maskColor.R + maskColor.R + maskColor.R + maskColor.R + foreColor.R) / 5,
                                  (maskColor.G + maskColor.G + maskColor.G + maskColor.G + foreColor.G) / 5,
                                  (maskColor.B + maskColor.B + maskColor.B + maskColor.B + foreColor.B) / 5);
                            }

                            // Packs the color in GDI COLORREF order, with blue in the high byte
                            // and red in the low byte.
                            NativeMethods2.SetTextColor(hdcMask, maskColor.B << 16 | maskColor.G << 8 | maskColor.R);
                            NativeMethods2.SelectObject(hdcMask, hfont);
                            NativeMethods2.SetBkMode(hdcMask, 1); // TRANSPARENT

                            byte[] sizeArr = new byte[8];
                            // Fills a SIZE structure whose first int is the pixel width of the
                            // typed text. That width is where the hint starts.
                            NativeMethods2.GetTextExtentPoint32(hdcMask, text, text.Length, sizeArr);
                            int iDebugger = BitConverter.ToInt32(sizeArr, 0);

                            // Draws the hint from the index that equals the typed length. With
                            // mask "##-##" maskLiterals is "XX-XX", so after typing "12" the
                            // string "-XX" is drawn just right of "12".
                            NativeMethods2.TextOut(hdcMask, iDebugger + rightEdge, higherEdge,
                                maskLiterals.Substring(text.Length), maskLiterals.Length - text.Length);

                            // The font handle is deleted and the HDC released before the Graphics
                            // is disposed in the finally block.
                            NativeMethods2.DeleteObject(hfont);
                            memoryGraphics.ReleaseHdc(hdcMask);

                        } // handle check

                    } // if text.

                } // if focused

            } // if

        } // try
        finally {

            if (memoryGraphics != null)
                memoryGraphics.Dispose();

        } // finally


        // if we had an old brush then delete it
        if (_backBrush != IntPtr.Zero)
            NativeMethods2.DeleteObject(_backBrush);

        // Rebuilt on every background paint so that the child edit's background always matches the
        // latest image.
        IntPtr backBitmap = _EditBitmap.GetHbitmap();
        _backBrush = NativeMethods2.CreatePatternBrush(backBitmap);
        NativeMethods2.DeleteObject(backBitmap);
        pevent.Graphics.DrawImage(_EditBitmap, 0, 0);

    } // OnPaintBackground


    #endregion


    #region Mask execution logic


    /// <summary>
    /// Insert-mode placement. Validates the input at testPosition, moves the characters already
    /// typed from that point rightwards by the input's length, then writes the input. The out
    /// position is the last mask index the input occupies. On failure it is the index that rejected
    /// a shifted character, or the mask length when there was no room.
    /// </summary>
    private bool TestSetMaskedText(StringBuilder buffer, string input, int testPosition, out int position) {

        if (input == null)
            throw new ArgumentNullException(StringTable.GetString(1542130733));

        position = testPosition;

        // A start outside the mask fails, and the out position is left at testPosition.
        if (testPosition < 0 || testPosition >= _MaskElements.Length)
            return false;

        // Empty input is a successful no-op.
        if (input.Length == 0)
            return true;

        if (!TryPlaceText(buffer, input, testPosition, out position))
            return false;

        // prev is the first editable slot at or after the insertion point. found tells whether any
        // typed character lies between it and the end of the input, which means existing text has
        // to move.
        int prev = FindPosition(buffer, testPosition, true);

        bool found = FindPosition(buffer, prev, position, true, SearchMode.Assigned) != -1;
        // Index of the last editable slot that already holds a typed character, found by searching
        // backwards over the whole buffer.
        int currentAssignedPosition = FindPosition(buffer, 0, buffer.Length, false, SearchMode.Assigned);

        // The input already ends on the last mask slot, so typed text that has to move has nowhere
        // to go.
        if (found && position == _MaskElements.Length - 1) {
            position = _MaskElements.Length;
            return false;
        }

        // First destination for the displaced characters: the editable slot after the input's end.
        int nextPossibleAssignedPosition = FindPosition(buffer, position + 1, true);

        // check that the assigned characters can be moved right to make room for the input
        if (found) {

            // Dry run. Each typed character from prev through the last typed slot is paired with
            // its destination, both advancing over editable slots in step, and each must be
            // accepted there before anything is written.
            while (true) {

                if (nextPossibleAssignedPosition == -1) {
                    position = _MaskElements.Length;
                    return false;
                }

                if (buffer.Length > prev) {

                    char temp = buffer[prev];
                    if (!TryAcceptChar(ref temp, nextPossibleAssignedPosition)) {
                        position = nextPossibleAssignedPosition;
                        return false;
                    }

                } // if

                if (prev == currentAssignedPosition)
                    break;

                // Both cursors advance together, so every character moves by the same number of
                // editable slots.
                prev = FindPosition(buffer, prev + 1, true);
                nextPossibleAssignedPosition = FindPosition(buffer, nextPossibleAssignedPosition + 1, true);

            } // while

        } // if

        if (found) {

            // this will shift the assigned characters to the right so that input can take its position.

            for (; prev >= testPosition; prev = FindPosition(buffer, 0, prev - 1, false, SearchMode.Editable)) {

                if (!_MaskElements[prev].isLiteral && buffer.Length > prev)
                    ApplyMaskChar(buffer, buffer[prev], nextPossibleAssignedPosition);

                nextPossibleAssignedPosition = FindPosition(buffer, 0, nextPossibleAssignedPosition - 1, false, SearchMode.Editable);

            }

        }

        // The input is written last, over the slots that the shift has made free.
        ApplyMaskUpdateText(buffer, input, testPosition);

        return true;

    } // TestSetMaskedText


    /// <summary>
    /// Replace mode, used for typing over a selection and for pasting. The range
    /// testPosition..endPosition is inclusive. An endPosition of -1 means overwrite at testPosition
    /// without moving the following text. The out position is the last index written, or the
    /// failing index.
    /// </summary>
    private bool TestSetMaskedText(StringBuilder buffer, string input, int testPosition, int endPosition, out int position) {

        if (buffer == null)
            throw new ArgumentNullException(StringTable.GetString(1542130904));

        if (input == null)
            throw new ArgumentNullException(StringTable.GetString(1542130903));

        // overwrite without moving the following characters
        if (endPosition == -1) {

            if (!TryPlaceText(buffer, input, testPosition, out position))
                return false;

            ApplyMaskUpdateText(buffer, input, testPosition);
            return true;

        } // if

        position = testPosition;
        // A range that ends beyond the mask fails, and that end becomes the out position.
        if (endPosition > _MaskElements.Length) {
            position = endPosition;
            return false;
        }

        if (testPosition < 0 || testPosition > endPosition)
            return false;

        // Empty input simply clears the range.
        if (input.Length == 0)
            return TestClear(buffer, testPosition, endPosition, out position, false);

        if (!TryPlaceText(buffer, input, testPosition, out position))
            return false;

        // The input is shorter than the range, so the unused part of the range is cleared and the
        // later text is pulled left.
        if (position < endPosition) {

            // the input is shorter than the replaced range: clear the rest
            int clearPosition;
            if (!TestClear(buffer, position + 1, endPosition, out clearPosition, false)) {
                position = clearPosition;
                return false;
            }

        }
        else if (position > endPosition) {

            // the input is longer than the replaced range: move the following characters to the right
            int lastAssignedPosition = FindPosition(buffer, 0, buffer.Length, false, SearchMode.Assigned);
            int targetPosition = position + 1;
            int sourcePosition = endPosition + 1;

            // Example with mask "######": buffer "12345", range 1..2, input "789". The input ends
            // at 3, so '4' moves from 3 to 4 and '5' from 4 to 5. Writing the input then gives
            // "178945".
            while (lastAssignedPosition != -1 && buffer.Length > sourcePosition) {

                sourcePosition = FindPosition(buffer, sourcePosition, true);
                targetPosition = FindPosition(buffer, targetPosition, true);
                // Stops checking once there are no more sources or targets.
                if (targetPosition == -1 || sourcePosition == -1 || buffer.Length <= sourcePosition)
                    break;

                char temp = buffer[sourcePosition];
                if (!TryAcceptChar(ref temp, targetPosition)) {
                    position = targetPosition;
                    return false;
                }

                if (sourcePosition == lastAssignedPosition)
                    break;

                ++sourcePosition;
                ++targetPosition;

            } // while

            // Copies backwards so that every source is read before any copy can overwrite it.
            while (lastAssignedPosition > -1 && targetPosition > position) {

                if (sourcePosition >= 0 && buffer.Length > sourcePosition)
                    ApplyMaskChar(buffer, buffer[sourcePosition], targetPosition);

                sourcePosition = FindPosition(buffer, 0, sourcePosition - 1, false, SearchMode.Editable);
                targetPosition = FindPosition(buffer, 0, targetPosition - 1, false, SearchMode.Editable);

            } // while

        } // else

        ApplyMaskUpdateText(buffer, input, testPosition);
        return true;

    } // TestSetMaskedText


    /// <summary>
    /// Removes the editable content in position..length, where length is an inclusive end index
    /// rather than a count, and pulls later typed characters left into the freed slots. With
    /// testOnly set, it only checks whether the move is possible. The out testPosition is where the
    /// caret should go, or the failing index.
    /// </summary>
    private bool TestClear(StringBuilder buffer, int position, int length, out int testPosition, bool testOnly) {

        if (buffer == null)
            throw new ArgumentNullException(StringTable.GetString(1542130882));

        testPosition = position;
        if (length > _MaskElements.Length) {

            testPosition = length;
            return false;

        } // if

        if (position < 0 || position > length)
            return false;

        // Index of the last editable slot that holds a typed character, or -1 if nothing is typed.
        int assignedPosition = FindPosition(buffer, 0, buffer.Length, false, SearchMode.Assigned);

        // First editable slot inside the range. If there is none, or it comes at or after the last
        // typed slot, nothing typed follows the range and the text can simply be cut.
        int currLastAssignedPosition = FindPosition(buffer, position, length, true, SearchMode.Editable);
        if (currLastAssignedPosition == -1 || currLastAssignedPosition >= assignedPosition) {

            if (buffer.Length > position) {

                // Removes text from position onwards, then runs whatever remains after the cut
                // through the mask again from position.
                buffer.Remove(position, Math.Min(length, buffer.Length - position));
                ApplyMaskUpdateText(buffer, buffer.ToString(position, buffer.Length - position), position);
                testPosition = FindPosition(buffer, length, true);

            }

            return true;
        }

        // Typed text follows the range. Example with mask "#####": buffer "12345", clear 1..2. '4'
        // moves to 1 and '5' to 2, giving "14545". The buffer is then cut to 3 characters, "145".
        if (length <= assignedPosition) {

            int nextAssignedPosition = FindPosition(buffer, length + 1, true);
            int sucAssignedPosition = nextAssignedPosition;

            position = currLastAssignedPosition;


            // Dry run: every character after the range must be accepted at the slot it will move
            // to.
            while (nextAssignedPosition != -1) {

                if (buffer.Length > nextAssignedPosition) {

                    char temp = buffer[nextAssignedPosition];
                    if (!TryAcceptChar(ref temp, currLastAssignedPosition)) {

                        testPosition = currLastAssignedPosition;
                        return false;
                    }

                }

                if (nextAssignedPosition == assignedPosition)
                    break;

                nextAssignedPosition = FindPosition(buffer, nextAssignedPosition + 1, true);
                currLastAssignedPosition = FindPosition(buffer, currLastAssignedPosition + 1, true);
            }


            // Callers that only want to know whether the clear is possible stop here, with the
            // buffer untouched.
            if (testOnly)
                return true;


            nextAssignedPosition = sucAssignedPosition;

            currLastAssignedPosition = position;


            // Copies from left to right. This is safe because every destination lies to the left
            // of its source.
            while (nextAssignedPosition >= 0 && buffer.Length > nextAssignedPosition) {

                ApplyMaskChar(buffer, buffer[nextAssignedPosition], currLastAssignedPosition);

                if (nextAssignedPosition == assignedPosition)
                    break;

                nextAssignedPosition = FindPosition(buffer, nextAssignedPosition + 1, true);
                currLastAssignedPosition = FindPosition(buffer, currLastAssignedPosition + 1, true);

            }


            // Unless the range ended exactly on the last typed slot, the new end of the text is
            // just after the last slot written.
            if (length != assignedPosition)
                position = currLastAssignedPosition + 1;

            buffer.Length = Math.Min(assignedPosition, position);
            testPosition = buffer.Length;
        }

        if (position <= length)
            buffer.Length = Math.Min(buffer.Length, position);

        return true;

    } // TestClear

    /// <summary>
    /// Writes input into buffer from position without validating the whole string first. A
    /// character the current slot rejects is taken to belong at the next editable slot: literal
    /// characters are written up to that slot, and the character goes there. Callers check the
    /// input with TryPlaceText beforehand.
    /// </summary>
    private void ApplyMaskUpdateText(StringBuilder buffer, string input, int position) {

        string temp = input;

        for (int index = 0; index < temp.Length; index++) {

            char pass = temp[index];

            // TryAcceptChar also applies casing through ref, so the character written may differ
            // from the one passed in.
            if (!TryAcceptChar(ref pass, position)) {

                int assigned = FindPosition(buffer, position, true);
                while (position < assigned) {

                    if (buffer.Length > position)
                        buffer[position] = _MaskElements[position++].character;
                    else
                        buffer.Append(_MaskElements[position++].character);

                } // while

                // This call only applies the target slot's casing. Its result is not used.
                TryAcceptChar(ref pass, position);

            } // if

            // The buffer may be shorter than position, so the character either overwrites or is
            // appended.
            if (buffer.Length > position)
                buffer[position] = pass;
            else
                buffer.Append(pass);

            ++position;

        } // for

    } // ApplyMaskUpdateText


    /// <summary>
    /// Puts one character at a mask index. If the buffer ends before that index, the gap is filled
    /// with literal characters for literal slots and spaces for editable slots. Casing is applied,
    /// but the character is written even if it is rejected.
    /// </summary>
    private void ApplyMaskChar(StringBuilder buffer, char simpleChar, int position) {

        if (buffer.Length <= position) {

            while (buffer.Length < position) {

                if (_MaskElements[buffer.Length].isLiteral)
                    buffer.Append(_MaskElements[buffer.Length].character);
                else
                    buffer.Append(' ');
            }

            // at this point we can simply apply the char
            TryAcceptChar(ref simpleChar, position);
            buffer.Append(simpleChar);

        }
        else {

            TryAcceptChar(ref simpleChar, position);
            buffer[position] = simpleChar;

        } // if

    } // ApplyMaskChar


    /// <summary>
    /// Searches the mask indexes from position to testPosition, both inclusive: forward from the
    /// start or backward from the end. It returns the first index that matches the mode, or -1. A
    /// -1 argument gives -1, and testPosition is clamped to the last element. With mask "##-##" and
    /// buffer "12-3", a forward Editable search from 2 returns 3.
    /// </summary>
    private int FindPosition(StringBuilder buffer, int position, int testPosition, bool forward, SearchMode which) {

        if (position == -1 || testPosition == -1)
            return -1;

        if (testPosition >= _MaskElements.Length)
            testPosition = _MaskElements.Length - 1;

        if (position > testPosition)
            return -1;

        int checkPos = forward ? position : testPosition;

        do {

            switch (which) {

                case SearchMode.Literal:

                    if (_MaskElements[checkPos].isLiteral)
                        return checkPos;

                    break;

                case SearchMode.Editable:

                    if (_MaskElements[checkPos].isLiteral == false)
                        return checkPos;

                    break;

                case SearchMode.Unassigned:     // editable position beyond the buffer

                    if (_MaskElements[checkPos].isLiteral == false) {

                        // Assigned and Unassigned compare the slot with the buffer length, or with
                        // the inner box's text length when no buffer is given. An editable slot
                        // counts as typed exactly when it lies inside that length.
                        if (((buffer == null) ? this.textBox.Text.Length : buffer.Length) <= checkPos)
                            return checkPos;

                    } // if

                    break;

                case SearchMode.Assigned:     // editable position within the buffer

                    if (_MaskElements[checkPos].isLiteral == false) {

                        if (((buffer == null) ? this.textBox.Text.Length : buffer.Length) > checkPos)
                            return checkPos;
                    }

                    break;

            } // switch


            if (forward)
                ++checkPos;
            else
                --checkPos;

        } while (checkPos >= position && checkPos <= testPosition);


        return -1;

    } // FindPosition


    /// <summary>
    /// With forward set, returns the first editable slot at or after position. Otherwise it returns
    /// the last editable slot from position to the end of the mask.
    /// </summary>
    public int FindPosition(StringBuilder buffer, int position, bool forward) {

        return FindPosition(buffer, position, _MaskElements.Length, forward, SearchMode.Editable);

    } // FindPosition


    /// <summary>
    /// Produces one MaskElement per visible character of the mask, and a maskLiterals string of the
    /// same length. For example, "(###) ##" gives 8 elements and the hint "(XXX) XX". "&amp;_##"
    /// gives 2 editable elements and the hint "__". Only a null or empty string returns false.
    /// </summary>
    private bool ParseMaskString(string value) {

        if (value == null || value.Length == 0)
            return false;

        char c;
        int i;

        ArrayList maskItems = new ArrayList();
        StringBuilder newMaskLiterals = new StringBuilder(value.Length);
        bool escaped;
        char currentPromptChar = _PromptChar;

        // &  the next character becomes the prompt character
        // \  the next character is a literal
        // X  letter or digit, upper case
        // x  letter or digit
        // ?  any character, upper case
        // *  any character
        // #  digit
        // .  digit, sign or decimal point

        for (i = 0; i < value.Length; i++) {

            c = value[i];
            // escaped set to true marks that an editable element was added, so the current prompt
            // character is appended to maskLiterals for it. The '&', '\' and literal branches
            // clear it.
            escaped = true;

            switch (c) {

                case '&':

                    // Consumes the next character as the new prompt character without adding an
                    // element. The for loop's own increment then skips past it. A trailing '&' has
                    // no effect.
                    ++i;
                    if (i < value.Length)
                        currentPromptChar = value[i];
                    escaped = false;
                    break;

                case '\\':

                    // The escaped character becomes a literal even if it is a mask code. A
                    // trailing backslash adds nothing.
                    ++i;
                    if (i < value.Length) {

                        maskItems.Add(new MaskElement(value[i], true, CharacterCasing.Normal));
                        newMaskLiterals.Append(value[i]);

                    } // if

                    escaped = false;
                    break;

                case 'X':

                    maskItems.Add(new MaskElement(c, false, CharacterCasing.Upper, isLetterOrDigit));
                    break;

                case 'x':

                    maskItems.Add(new MaskElement(c, false, CharacterCasing.Normal, isLetterOrDigit));
                    break;

                case '?':

                    maskItems.Add(new MaskElement(c, false, CharacterCasing.Upper, isAnyChar));
                    break;

                case '*':

                    maskItems.Add(new MaskElement(c, false, CharacterCasing.Normal, isAnyChar));
                    break;

                case '#':

                    maskItems.Add(new MaskElement(c, false, CharacterCasing.Normal, isDigit));
                    break;

                case '.':

                    maskItems.Add(new MaskElement(c, false, CharacterCasing.Normal, isSignedNumber));
                    break;

                default:

                    // Characters that are not built-in codes are offered to FindCustomValidator. A
                    // validator makes the character editable, upper-cased if the code letter is
                    // upper case; null makes it a literal.
                    CharValidator isMaskChar = FindCustomValidator(c, i);
                    if (isMaskChar != null) {

                        maskItems.Add(new MaskElement(c, false, char.IsUpper(c) ? CharacterCasing.Upper : CharacterCasing.Normal, isMaskChar));

                    }
                    else {

                        maskItems.Add(new MaskElement(c, true, CharacterCasing.Normal));
                        newMaskLiterals.Append(c);
                        escaped = false;

                    } // if

                    break;

            } // switch


            if (escaped)
                newMaskLiterals.Append(currentPromptChar);

        } // for


        // The result replaces the previous elements and hint in one step, after the whole string
        // has been read.
        _MaskElements = maskItems.ToArray(typeof(MaskElement)) as MaskElement[];
        maskLiterals = newMaskLiterals.ToString();

        return true;

    } // ParseMaskString

    /// <summary>Accepts letters and digits, applying the requested casing</summary>
    private static bool IsLetterOrDigitChar(ref char input, CharacterCasing casing) {

        // Rejects anything that is not a letter or digit before applying casing, so the casing
        // step only sees accepted characters.
        if (!char.IsLetterOrDigit(input))
            return false;

        switch (casing) {

            case CharacterCasing.Upper:
                input = char.ToUpper(input); // culture sensitive
                break;

            case CharacterCasing.Lower:
                input = char.ToLower(input); // culture sensitive
                break;

        } // switch

        return true;

    } // IsLetterOrDigitChar

    /// <summary>Accepts any character, applying the requested casing</summary>
    private static bool IsAnyChar(ref char input, CharacterCasing casing) {

        // Every character is accepted; only its case is changed.
        switch (casing) {

            case CharacterCasing.Upper:
                input = char.ToUpper(input);
                break;

            case CharacterCasing.Lower:
                input = char.ToLower(input);
                break;

        } // switch

        return true;

    } // IsAnyChar

    /// <summary>Only digits</summary>
    private static bool IsDigitChar(ref char input, CharacterCasing casing) {

        // Casing is ignored because digits have no case.
        return char.IsDigit(input);

    } // IsDigitChar

    /// <summary>Digits, +, - and .</summary>
    private static bool IsSignedNumberChar(ref char input, CharacterCasing casing) {

        // Each character is judged on its own: the number or position of signs and points in the
        // text is not checked.
        if (char.IsDigit(input))
            return true;

        switch (input) {

            case '+':
            case '-':
            case '.':
                return true;

        } // switch

        return false;

    } // IsSignedNumberChar

    /// <summary>Checks whether the character can be placed at the position, adjusting its casing</summary>
    protected bool TryAcceptChar(ref char input, int position) {

        // Returns false past the end of the mask, which is how a full mask rejects input.
        if (position >= _MaskElements.Length)
            return false;

        // Get the expected character from the list
        MaskElement item = _MaskElements[position];

        // a literal only accepts its own character
        if (item.isLiteral) {

            // A literal matches regardless of case, and the input is rewritten to the literal's
            // own case. For example, literal 'T' accepts 't' and turns it into 'T'. Characters
            // with no case, such as '-', compare through ToLower unchanged.
            if (char.IsUpper(item.character)) {

                // for culture sensitive char comparison
                char toUpper = char.ToUpper(input);
                if (toUpper == item.character) {

                    input = toUpper;
                    return true;
                }

            } // if
            else {

                char toLower = char.ToLower(input);
                if (toLower == item.character) {

                    input = toLower;
                    return true;

                } // if

            } // else
            return false;

        } // if

        //if we allow spaces *and* incoming char is a space, accept it
        if (_AllowSpaceInput && input == ' ')
            return true;

        // The validator both decides acceptance and may rewrite the character's case through ref.
        if (item.validator != null)
            return item.validator(ref input, item.casing);

        // An editable element without a validator accepts only its own character.
        return (item.character == input);

    } // TryAcceptChar

    /// <summary>Checks whether the position holds a literal</summary>
    protected bool IsLiteralPosition(int pos) {

        // Indexes past the mask count as not literal.
        if (pos >= _MaskElements.Length)
            return false;

        return _MaskElements[pos].isLiteral;

    } // IsLiteralPosition

    /// <summary>
    /// Checks input against the mask from pos without writing to buffer. If a character meets a
    /// literal slot that does not match it, the character skips ahead to the next editable slot. A
    /// matching character at a literal slot is consumed as that literal. On success the out value
    /// is the last index used, or pos for empty input. On failure it is the failing index, or the
    /// mask length on overflow.
    /// </summary>
    public bool TryPlaceText(StringBuilder buffer, string input, int pos, out int nextTestPosBack) {

        nextTestPosBack = pos;

        if (input != null && input.Length > 0) {

            // Each character advances at least one slot, so the input cannot take more slots than
            // there are elements.
            foreach (char c in input) {

                // there is no more room in the mask
                if (nextTestPosBack >= _MaskElements.Length)
                    return false;

                char workValue = c;

                // a literal that doesn't match moves the character to the next editable position
                if (IsLiteralPosition(nextTestPosBack)) {
                    if (!TryAcceptChar(ref workValue, nextTestPosBack)) {

                        // if we don't have a buffer we need to create a new buffer at this point
                        if (buffer == null) {

                            buffer = new StringBuilder(pos);
                            buffer.Append(' ', pos);
                            buffer.Append(input);

                        } // if

                        nextTestPosBack = FindPosition(buffer, nextTestPosBack, true);
                        if (nextTestPosBack == -1) {

                            nextTestPosBack = _MaskElements.Length;
                            return false;
                        }

                    } // if

                } // if

                // This char doesn't match the mask specs
                if (!TryAcceptChar(ref workValue, nextTestPosBack))
                    return false;

                nextTestPosBack = nextTestPosBack + 1;
            }   // foreach

            // Moves back by one so that the result is the last slot used rather than the next free
            // one.
            nextTestPosBack = nextTestPosBack - 1;
        }   // endif

        return true;

    }   // TryPlaceText


    /// <summary>
    /// Returning null makes ParseMaskString treat every unknown mask character as a literal. A
    /// derived class can override this to make more characters editable.
    /// </summary>
    internal virtual CharValidator FindCustomValidator(char c, int pos) {

        return null;

    } // FindCustomValidator


    #endregion

    private void HookTextBoxEvents() {

        // Keeps the outer control the same size as the inner box, for example when a font change
        // alters its height.
        textBox.Resize += new EventHandler(OnTextBoxResize);

    } // HookTextBoxEvents

    private void OnTextBoxResize(object sender, EventArgs e) {

        Size = textBox.Size;
        InvalidateAll();

    } // OnTextBoxResize

    private void InvalidateAll() {

        // Both windows are invalidated because the outer one paints the background image and the
        // inner one draws over it with the brush derived from that image.
        Invalidate();
        textBox.Invalidate();

    } // InvalidateAll


    /// <summary>
    /// The native edit that receives all input. When a mask is active, it takes over typing,
    /// deletion, clipboard and undo, and runs each of them through the outer control's mask
    /// routines.
    /// </summary>
    private sealed class InnerTextBox : TextBox {

        private MaskedEditBox _MaskedEdit;
        /// <summary>
        /// Toggled by the Insert key. When true, typed characters replace the slot at the caret
        /// instead of pushing later text right.
        /// </summary>
        private bool _overwriteMode;
        /// <summary>
        /// Caret index computed by the last masked edit. OnKeyPress places the caret one past it.
        /// </summary>
        private int _preMaskedTextCursorPos;
        /// <summary>
        /// A single undo snapshot of the text and selection. EM_UNDO and WM_UNDO swap the current
        /// text with it.
        /// </summary>
        private string _savedUndoText;
        private int _savedUndoStart;
        private int _savedUndoLength;
        /// <summary>
        /// Cleared in OnKeyDown for keys whose following KeyPress must be ignored, such as Return,
        /// Escape and Ctrl+letter. OnKeyPress sets it back after skipping one press.
        /// </summary>
        private bool _processKeyPress = true;
        /// <summary>
        /// Groups undo: a snapshot is taken only when switching between typing and deleting, so one
        /// undo reverts a whole run of the same kind.
        /// </summary>
        private bool _lastEditWasTyping = true;

        public InnerTextBox(MaskedEditBox maskedEdit) : base() {
            this._MaskedEdit = maskedEdit;
        }

        /// <summary>Places a typed character into the mask</summary>
        private bool SetMaskedChar(char input, int position, int testPosition, bool overwrite) {

            // testPosition here carries the selection length: a selection means replace, otherwise
            // overwrite or insert depending on the mode. With no room left in the mask, the method
            // returns false and the caller beeps.
            _preMaskedTextCursorPos = position;

            if (position < _MaskedEdit._MaskElements.Length) {

                _MaskedEdit.maskedValue.Length = 0;
                _MaskedEdit.maskedValue.Append(Text);

                if (testPosition > 0) {

                    // Inclusive end index of the selection.
                    int end = position + testPosition - 1;

                    if (!_MaskedEdit.TestSetMaskedText(_MaskedEdit.maskedValue, input.ToString(), position, end, out _preMaskedTextCursorPos))
                        return false;

                } // if
                else if (overwrite) {

                    if (!_MaskedEdit.TestSetMaskedText(_MaskedEdit.maskedValue, input.ToString(), position, -1, out _preMaskedTextCursorPos))
                        return false;
                }
                else if (!_MaskedEdit.TestSetMaskedText(_MaskedEdit.maskedValue, input.ToString(), position, out _preMaskedTextCursorPos))
                    return false;

                // The character landed at the end of the text, so the caret moves past it and any
                // literals that follow are appended. With mask "##-##", typing '2' after "1" gives
                // "12-", and the cursor index becomes 3.
                if (_preMaskedTextCursorPos + 1 == _MaskedEdit.maskedValue.Length) {
                    _preMaskedTextCursorPos++;

                    while (_preMaskedTextCursorPos < _MaskedEdit._MaskElements.Length && _MaskedEdit._MaskElements[_preMaskedTextCursorPos].isLiteral)
                        _MaskedEdit.maskedValue.Append(_MaskedEdit._MaskElements[_preMaskedTextCursorPos++].character);
                }

                // A snapshot is taken only when the previous edit was a deletion.
                if (!_lastEditWasTyping)
                    SetTextSavingUndo(_MaskedEdit.maskedValue.ToString(), false);
                else
                    this.Text = _MaskedEdit.maskedValue.ToString();

                _lastEditWasTyping = true;

                return true;
            }
            else
                return false;

        } // SetMaskedChar

        // Summary:
        //    removes the selected text as part of an edit mask operation
        //
        // this function is specialized based upon
        // 1) whether or not the selection length is 0
        // 2) <Del> vs <Backspace>
        //
        private bool TextBoxModifyOperation(Keys key, int selectionStart, int selectionLength, bool forceUndo) {

            // Starts from a fresh copy of the text in the shared buffer, and the caret defaults to
            // the start of the selection.
            _preMaskedTextCursorPos = selectionStart;

            _MaskedEdit.maskedValue.Length = 0;
            _MaskedEdit.maskedValue.Append(this.Text);

            int testPosition;

            if (selectionLength == 0) {

                if (key == Keys.Back) {

                    // Backspace at index 0 with no selection does nothing and counts as success.
                    if (selectionStart == 0)
                        return true;

                    // Backspace targets the nearest editable slot before the caret. If only
                    // literals lie before it, the range becomes 0 to the caret instead.
                    testPosition = _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, 0, selectionStart - 1, false, SearchMode.Editable);
                    if (testPosition == -1) {

                        selectionLength += selectionStart + 1;
                        selectionStart = 0;

                    }
                    else {

                        selectionStart = testPosition;
                        // At index 0 with nothing typed after index 1, two slots are cleared.
                        if (selectionStart == 0 && _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, 1, _MaskedEdit.maskedValue.Length, true, SearchMode.Assigned) == -1)
                            selectionLength = 2;

                    } // else
                }
                else if (selectionStart + selectionLength == _MaskedEdit._MaskElements.Length)
                    return true;

            } // if 

            // Inclusive end index for TestClear. With no selection, the range is just the slot at
            // selectionStart.
            int testPos = selectionLength > 0 ? selectionStart + selectionLength - 1 : selectionStart;
            if (_MaskedEdit.TestClear(_MaskedEdit.maskedValue, selectionStart, testPos, out testPosition, false)) {

                if (_MaskedEdit.maskedValue.ToString() != Text) {

                    // The text is written with a snapshot when switching from typing to deleting,
                    // or when the caller forces one, as paste of empty text does.
                    if (_lastEditWasTyping || forceUndo) {

                        SetTextSavingUndo(_MaskedEdit.maskedValue.ToString(), false);
                        _lastEditWasTyping = false;

                    }
                    else
                        this.Text = _MaskedEdit.maskedValue.ToString();

                    _preMaskedTextCursorPos = selectionStart;

                }
                else if (selectionLength > 0)
                    _preMaskedTextCursorPos = testPosition;
                else if (key == Keys.Delete)
                    _preMaskedTextCursorPos = _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, selectionStart, true);
                else if (key == Keys.Back)
                    _preMaskedTextCursorPos = _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, 0, selectionStart, false, SearchMode.Editable);

                if (_preMaskedTextCursorPos == -1)
                    _preMaskedTextCursorPos = _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, selectionStart, true);

            }
            else
                return false;

            if (_preMaskedTextCursorPos != -1) {

                // The caret is snapped onto the next editable slot if there is one, so it never
                // rests on a literal.
                int nextPossibleAssigned = _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, _preMaskedTextCursorPos, true);
                if (nextPossibleAssigned == -1)
                    this.Select(_preMaskedTextCursorPos, 0);
                else
                    this.Select(nextPossibleAssigned, 0);

            } // if

            _MaskedEdit.InvalidateAll();

            return true;

        } // TextBoxModifyOperation

        internal bool TryPasteText(string input) {

            // Captured before any change, because the replace range is the selection at the time
            // of the call.
            int start = this.SelectionStart;
            int selectionLength = this.SelectionLength;

            try {

                // Leading and trailing whitespace is dropped, and text that is empty after
                // trimming deletes the selection instead.
                if (input != null)
                    input = input.Trim();

                if (input == null || input.Length == 0) {

                    if (!TextBoxModifyOperation(Keys.Delete, start, selectionLength, true))
                        return false;

                } // if
                else {

                    _MaskedEdit.maskedValue.Length = 0;
                    _MaskedEdit.maskedValue.Append(this.Text);
                    int testPosition;
                    // With no selection, the range is the single slot at start, so the pasted text
                    // replaces that slot and pushes later typed text right as needed.
                    if (!_MaskedEdit.TestSetMaskedText(_MaskedEdit.maskedValue, input, start, selectionLength > 0 ? start + selectionLength - 1 : start, out testPosition))
                        return false;

                    SetTextSavingUndo(_MaskedEdit.maskedValue.ToString(), false);
                    this.Text = _MaskedEdit.maskedValue.ToString();
                    // The caret goes to the first editable slot after the last pasted index, or 0
                    // if there is none.
                    this.SelectionStart = Math.Max(0, _MaskedEdit.FindPosition(_MaskedEdit.maskedValue, testPosition + 1, true));
                    this.SelectionLength = 0;

                } // else

                _MaskedEdit.InvalidateAll();

            } // try
            finally {
                // Runs on success and on failure, so the next deletion always takes an undo
                // snapshot.
                _lastEditWasTyping = true;
            }

            return true;

        } // TryPasteText

        /// <summary>
        /// Handles KeyDown event, and does masked text processing.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e) {

            // Base handlers run first, and without a mask the native edit behaves normally.
            base.OnKeyDown(e);

            // if we don't have a mask
            if (_MaskedEdit._Mask == null || _MaskedEdit._Mask.Length == 0)
                return;

            Keys key = e.KeyCode;


            // These keys also produce a KeyPress character, which must not be run through the
            // mask.
            if (key == Keys.Return || key == Keys.Escape)
                _processKeyPress = false;

            if (key == Keys.Insert && e.Modifiers == Keys.None) {
                _overwriteMode = !_overwriteMode;
                return;
            }

            // Key codes A to Z equal the character codes 'A' to 'Z', so this detects Ctrl+letter.
            // Ctrl+H becomes Backspace. For any other letter the KeyPress that follows is skipped,
            // so its control character is not typed into the mask.
            if (((e.Control) && (Char.IsLetter((char)key)))) {

                // map CTRL-H to BACK
                if (key == Keys.H) {
                    key = Keys.Back;
                }
                else {
                    _processKeyPress = false;
                    return;
                }

            } // if

            if (key == Keys.Delete || key == Keys.Back) {

                if (this.ReadOnly == false) {

                    int selectionStart = SelectionStart;
                    int selectionLength = SelectionLength;

                    switch (e.Modifiers) {

                        // Shift+Delete acts like Backspace.
                        case Keys.Shift:
                            if (key == Keys.Delete)
                                key = Keys.Back;
                            break;

                        case Keys.Control:

                            // With no selection, Ctrl+Delete clears from the caret to the end of
                            // the mask, and Ctrl+Backspace clears from 0 through the caret. For
                            // example, a caret at 3 clears slots 0 to 3.
                            if (selectionLength == 0) {

                                if (key == Keys.Delete)
                                    selectionLength = _MaskedEdit._MaskElements.Length - selectionStart;
                                else {

                                    selectionLength = (selectionStart == _MaskedEdit._MaskElements.Length) ? selectionStart : selectionStart + 1;
                                    selectionStart = 0;

                                }

                            } // if

                            break;

                    } // switch

                    // Resets a flag left over from an earlier skipped key so that the next typed
                    // character is processed.
                    if (!_processKeyPress)
                        _processKeyPress = true;

                    if (TextBoxModifyOperation(key, selectionStart, selectionLength, false) == false)
                        HandleInvalidChar();

                    // Suppressing the KeyPress keeps the native edit from deleting again, and
                    // keeps the '\b' character out of OnKeyPress.
                    e.SuppressKeyPress = true;

                } // if

            } // if

        }  // OnKeyDown


        protected override void OnKeyPress(KeyPressEventArgs e) {

            base.OnKeyPress(e);

            // if we don't have a mask
            if (_MaskedEdit._Mask == null || _MaskedEdit._Mask.Length == 0)
                return;

            // skip the key press that follows a key handled in OnKeyDown
            if (!_processKeyPress) {
                _processKeyPress = true;
                return;
            }

            if (ReadOnly == false) {

                int selectionStart = this.SelectionStart;
                int selectionLength = this.SelectionLength;

                // The character goes into the mask at the caret in selection, overwrite or insert
                // mode. On success the caret goes just past where it landed.
                if (SetMaskedChar(e.KeyChar, selectionStart, selectionLength, _overwriteMode)) {

                    this.SelectionStart = _preMaskedTextCursorPos + 1;
                    if (selectionLength > 0)
                        this.SelectionLength = 0;

                } // if
                else
                    HandleInvalidChar();

                // Always marked handled, whether or not the character fit, so the native edit
                // never inserts characters on its own.
                e.Handled = true;
                _MaskedEdit.InvalidateAll();

            } // endif

        }  // OnKeyPress

        /// <summary>
        /// Leaves the Return key to the dialog key processing.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys key) {

            // Return is not claimed as an input key, so the form's dialog-key processing still
            // receives it.
            if ((key & Keys.KeyCode) == Keys.Return)
                return false;

            return base.IsInputKey(key);

        }  // IsInputKey

        protected override void OnTextChanged(EventArgs e) {

            base.OnTextChanged(e);
            // Re-raises the change on the outer control, so handlers attached to MaskedEditBox see
            // every edit.
            _MaskedEdit.OnTextChanged(e);

        } // OnTextChanged

        protected override bool ProcessCmdKey(ref Message m, Keys keyData) {

            bool ret = base.ProcessCmdKey(ref m, keyData);
            // Ctrl+A selects everything when the base class did not handle it.
            if (!ret && keyData == (Keys.A | Keys.Control)) {
                this.SelectAll();
                ret = true;
            }

            return ret;
        }


        #region Overrides / Event handlers for Undo behavior


        /// <summary>Save off the Undo context</summary>
        protected override void OnGotFocus(EventArgs e) {

            base.OnGotFocus(e);

            // Entering the box takes a fresh undo snapshot, so undo returns to the text as it was
            // on entry.
            SaveUndoText();

            _MaskedEdit.InvalidateAll();

        } // OnGotFocus

        /// <summary>Repaint because we may have changed state</summary>
        protected override void OnLostFocus(EventArgs e) {

            base.OnLostFocus(e);
            // The prompt and the mask hint depend on focus, so the whole control is repainted.
            _MaskedEdit.InvalidateAll();

        } // OnLostFocus


        protected override void WndProc(ref Message msg) {

            // These messages are intercepted only while a mask is active. Otherwise the native
            // edit handles all of them.
            if (_MaskedEdit._Mask != null) {
                switch (msg.Msg) {

                    case 0x00b7:                    // EM_SCROLLCARET
                    case 0x00c5:                    // EM_LIMITTEXT
                        // Both messages are dropped entirely while a mask is active.
                        return;

                    case 0x00c7:                    // EM_UNDO
                    case 0x0304:                    // WM_UNDO

                        // Swaps the current text with the snapshot, because SetTextSavingUndo
                        // saves the current text first. A second undo therefore brings the text
                        // back.
                        SetTextSavingUndo(_savedUndoText, true);
                        return;

                    // Copy the selection to clipboard, and then delete the selection
                    case 0x0300:                    // WM_CUT
                        // Cut copies and then deletes through the mask, so later text shifts left.
                        // It beeps if the box is read-only or the delete is rejected.
                        if (ReadOnly == false && CopyToClipboard()) {
                            if (!Delete())
                                HandleInvalidChar();
                            return;
                        }

                        HandleInvalidChar();
                        return;

                    // Copy works even when the box is read-only.
                    case 0x0301:                    // WM_COPY
                        CopyToClipboard();
                        return;

                    // Copy clipboard contents into control
                    case 0x0302:                    // WM_PASTE
                        // Paste is routed through TryPasteText, so clipboard text is validated
                        // against the mask.
                        if (!PasteFromClipboard())
                            HandleInvalidChar();
                        return;

                    // Delete Selection 
                    case 0x0303:                    // WM_CLEAR
                        if (!Delete())
                            HandleInvalidChar();
                        return;

                } // switch

            } // if

            base.WndProc(ref msg);

        } // WndProc

        /// <summary>Perform delete</summary>
        private bool Delete() {

            if (ReadOnly == false) {

                int start = SelectionStart;
                int selectionLength = SelectionLength;
                // Deletes the current selection, or the slot at the caret, as the Delete key
                // would.
                return TextBoxModifyOperation(Keys.Delete, start, selectionLength, false);

            }

            return false;

        } // Delete

        /// <summary>Copy the selection to the clipboard</summary>
        private bool CopyToClipboard() {

            string selection = SelectedText;

            // An empty selection passes null to the clipboard helper instead of an empty string.
            if (selection.Length == 0)
                ClipboardHelper.SetData(DataFormats.Text, null);
            else
                ClipboardHelper.SetData(DataFormats.Text, selection);

            return true;
        }


        /// <summary>Paste</summary>
        private bool PasteFromClipboard() {

            if (ReadOnly == false) {

                // only handle strings in the clipboard
                string pasteString = ClipboardHelper.GetData(DataFormats.Text) as string;
                if (pasteString != null && TryPasteText(pasteString)) {
                    // Replaces the selection length in the snapshot taken by TryPasteText. After
                    // undo, the restored text is selected from the old start for as many
                    // characters as were pasted.
                    _savedUndoLength = pasteString.Length;
                    return true;
                }

            } // if

            return false;

        } // PasteFromClipboard

        /// <summary>Beep</summary>
        private void HandleInvalidChar() {

            if (_MaskedEdit._BeepOnError) {
                // beep to notify user of invalid input.
                NativeMethods2.MessageBeep(-1);
            }

        } // HandleInvalidChar

        /// <summary>Forget the saved undo text</summary>
        internal void ClearUndoState() {

            // With no snapshot, a later undo has nothing saved to return to.
            _savedUndoText = null;

        } // ClearUndoState

        /// <summary>Sets the text after saving the current undo context</summary>
        /// <param name="text"></param>
        /// <param name="setSelection"></param>
        private void SetTextSavingUndo(string text, bool setSelection) {

            // The previous snapshot's selection is read before SaveUndoText overwrites it. Only
            // undo passes setSelection, so that the earlier selection comes back with the earlier
            // text.
            int start = _savedUndoStart;
            int len = _savedUndoLength;

            SaveUndoText();

            this.Text = text;
            if (setSelection) {
                this.SelectionStart = start;
                this.SelectionLength = len;
            }

            _MaskedEdit.InvalidateAll();

        } // SetTextSavingUndo

        /// <summary>Save off the undo context</summary>
        private void SaveUndoText() {

            // Records the text and the selection together, so that undo can restore both.
            _savedUndoText = this.Text;
            _savedUndoStart = SelectionStart;
            _savedUndoLength = SelectionLength;

        } // SaveUndoText


        #endregion

    } // InnerTextBox

    /// <summary>
    /// One mask slot. For literals, character is the text shown and validator is null. For editable
    /// slots, character is the mask code, casing is passed to the validator, and the validator
    /// decides what the slot accepts.
    /// </summary>
    private struct MaskElement {

        public char character;
        public bool isLiteral;
        public CharacterCasing casing;
        public CharValidator validator;

        public MaskElement(char sChar, bool litChar, CharacterCasing c) {

            character = sChar;
            isLiteral = litChar;
            casing = c;
            validator = null;

        } // MaskElement

        public MaskElement(char sChar, bool litChar, CharacterCasing c, CharValidator validator) : this(sChar, litChar, c) {

            this.validator = validator;

        } // MaskElement

    } // struct - MaskElement

    /// <summary>
    /// Decides whether a character is accepted, and may rewrite it through ref, for example to
    /// change its case for the given CharacterCasing.
    /// </summary>
    internal delegate bool CharValidator(ref char ch, CharacterCasing cc);

}   // class - MaskedEditBox
