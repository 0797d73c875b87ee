using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class CoordinateRecord2 : Element2
{
    private int _frameIndex;
    internal double X;
    internal double Y;
    internal CoordinateFrame Shape;
    internal CoordinateRecord2(int code, string rawValue, string layerName, Hashtable variables)
      : base(code, rawValue, layerName, variables)
    {
        _frameIndex = -1;
        X = 0.0;
        Y = 0.0;
        Shape = null;
        ResolveState();
    }
    public CoordinateRecord2(CoordinateFrame shape, double x, double y)
    {
        Shape = shape;
        X = x;
        Y = y;
    }
    /// <summary>
    /// This is a state machine that advances one stage per call. Initial parses the raw text,
    /// Synchronized resolves the frame index against Variables, and Executed only reports success.
    /// Success stays false until the referenced frame is found.
    /// </summary>
    internal override void ResolveState()
    {
        base.Success = false;
        switch (base._state)
        {
            case ParseState.Initial:
                {
                    string str = _rawValue;
                    int index = str.IndexOf(StringResolver.Lookup(966134208));
                    // This strips the first character of the text on each pass for as long as the
                    // first marker appears anywhere in it. It is not only a leading trim.
                    while (index > -1)
                    {
                        str = str.Remove(0, 1);
                        index = str.IndexOf(StringResolver.Lookup(966134208));
                    }
                    // Every occurrence of the second marker is removed wherever it appears.
                    index = str.IndexOf(StringResolver.Lookup(966134232));
                    while (index > -1)
                    {
                        str = str.Remove(index, 1);
                        index = str.IndexOf(StringResolver.Lookup(966134232));
                    }
                    string s = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref str, ref s);
                    s = s.Trim();
                    // The first character of the first field is dropped before parsing the index.
                    // If the rest is not an integer, the index becomes -1.
                    s = s.Remove(0, 1);
                    int result;
                    if (int.TryParse(s, out result))
                    {
                        _frameIndex = result;
                    }
                    else
                    {
                        _frameIndex = -1;
                    }
                    string val2 = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref str, ref val2);
                    val2 = val2.Trim();
                    X = devDept.Geometry.Utility.DoubleParse(val2);
                    string val3 = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref str, ref val3);
                    val3 = val3.Trim();
                    Y = devDept.Geometry.Utility.DoubleParse(val3);
                    // Parsing alone never counts as success. A second call is needed to resolve
                    // the frame.
                    base.Success = false;
                    _state = ParseState.Synchronized;
                    break;
                }
            case ParseState.Synchronized:
                {
                    // The state stays Synchronized while the lookup returns null or something
                    // other than a CoordinateFrame. Later calls retry the lookup.
                    Shape = GetData(_frameIndex, Variables) as CoordinateFrame;
                    if (Shape != null)
                    {
                        base.Success = true;
                        _state = ParseState.Executed;
                    }
                    break;
                }
            case ParseState.Executed:
                {
                    base.Success = true;
                    break;
                }
        }
    }
    internal int Report()
    {
        int result = 0;
        if (this != null)
        {
            string text = string.Empty;
            result = ModelExporter.BeginRecord(StringResolver.Lookup(966214758), ref text);
            // Shape must be resolved before this point. The frame number written to the output
            // comes from it.
            int num = Shape.WriteFrame();
            // X and Y are formatted with the invariant culture, so the decimal separator does not
            // depend on the user's locale.
            string val = string.Format(StringResolver.Lookup(966217520), num, X.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat), Y.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));
            text += val;
            ModelExporter.GetOutput().WriteLine(text);
        }
        return result;
    }
}

internal sealed class SignatureBlob
{
    private TableSet _table;
    public SignatureBlob(TableSet table, int version, long handle) : this(table, version, handle, -1, (DeviceKey[])null, (int[])null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (IList<IList<int>>)null, (int[])null)
    {
    }
    public SignatureBlob(TableSet table, int version, long handle, int numEntries, DeviceKey[] keys, int[] codes, IList<IList<int>> firstLists, IList<IList<int>> secondLists, IList<IList<int>> thirdLists, IList<IList<int>> fourthLists, IList<IList<int>> fifthLists, IList<IList<int>> sixthLists, int[] counts)
    {
        _table = table;
    }
    public TableSet GetTable()
    {
        return _table;
    }
    public static SignatureBlob Read(EntitySnapshot snapshot, bool limitInfoPresent)
    {
        string msg;
        ByteBuffer buffer = snapshot.GetSource();
        TableSet table = TableSet.FromSnapshot(snapshot, limitInfoPresent);
        int version = buffer.ReadUShortCount();
        // Only version 1 is accepted. Any other value throws, with the version appended to the
        // message.
        if (version != 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966225575) + version.ToString());
        }
        ulong handle = (ulong)buffer.ReadLongValue();
        // The top bit of the handle decides the layout. When it is clear, the record ends here and
        // the blob is built from the table, version and handle only. When it is set, an entry
        // count and the entry list follow in the buffer.
        if ((handle & 9223372036854775808uL) == 0uL)
        {
            return new SignatureBlob(table, version, (long)handle);
        }
        int num = (int)buffer.ReadUInt32();
        // The count is read unsigned and cast to int. Values above int.MaxValue become negative
        // and are rejected here, before any list is allocated.
        if (num < 0)
        {
            throw new ArgumentException("Entry count out of range: " + num.ToString());
        }
        List<DeviceKey> keys = new List<DeviceKey>();
        List<int> codes = new List<int>();
        List<IList<int>> list = new List<IList<int>>();
        List<IList<int>> list2 = new List<IList<int>>();
        List<IList<int>> list3 = new List<IList<int>>();
        List<IList<int>> list4 = new List<IList<int>>();
        List<IList<int>> list5 = new List<IList<int>>();
        List<IList<int>> list6 = new List<IList<int>>();
        List<int> array = new List<int>();
        // Each entry is read strictly in this order: a device key, a one-byte code, then a number
        // of index lists set by that code, then a trailing count. Reading any of these out of
        // order shifts every later field in the buffer.
        for (int i = 0; i < num; i++)
        {
            keys.Add(DeviceKey.Read(snapshot));
            codes.Add(buffer.ReadByteValue());
            {
                int num5 = DataConversion.GetValue(codes[i]);
                // The code's mapped value gives how many index groups follow. A value of zero
                // means no lists are read for this entry, and the trailing count comes next.
                for (int j = 0; j < num5; j++)
                {
                    msg = DataConversion.GetName(codes[i]);
                    // Names starting with 'F' fill the first three collections and all other names
                    // fill the last three. Specific names add one or two more lists per group, so
                    // one group consumes between one and three index lists.
                    if (msg[0] == 'F')
                    {
                        list.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        if (msg.Equals(StringResolver.Lookup(966224219)))
                        {
                            list2.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                        if (msg.Equals(StringResolver.Lookup(966224213)) || msg.Equals(StringResolver.Lookup(966224219)))
                        {
                            list3.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                    }
                    else
                    {
                        list4.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        if (msg.Equals(StringResolver.Lookup(966224175)) || msg.Equals(StringResolver.Lookup(966224185)) || msg.Equals(StringResolver.Lookup(966224179)) || msg.Equals(StringResolver.Lookup(966224141)))
                        {
                            list5.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                        if (msg.Equals(StringResolver.Lookup(966224179)) || msg.Equals(StringResolver.Lookup(966224141)))
                        {
                            list6.Add(IndexReader.ReadMasked16Indices(snapshot, ElementKind2.Reference));
                        }
                    }
                }
            }
            array.Add(buffer.ReadCount());
        }
        return new SignatureBlob(table, version, (long)handle, num, keys.ToArray(), codes.ToArray(), list, list2, list3, list4, list5, list6, array.ToArray());
    }
}

internal sealed class StreamHeader
{
    private SplineData _spline;
    private int _firstCode;
    private int _secondCode;
    private int _thirdCode;
    private IntQuad _quad;
    public StreamHeader(SplineData spline, int firstCode, int secondCode, int thirdCode, IntQuad quad)
    {
        _spline = spline;
        _firstCode = firstCode;
        _secondCode = secondCode;
        _thirdCode = thirdCode;
        _quad = quad;
    }
    public StreamHeader(SplineData spline, int version, long offset, IntQuad quad, long extra)
    {
        _spline = spline;
        _quad = quad;
    }
    public int GetCodeCount()
    {
        return _spline.Id();
    }
    public int[] GetIndexList()
    {
        return _spline.GetEmptyIndices();
    }
    public int[] GetOffsetList()
    {
        return _spline.GetIndices();
    }
    public StreamHeader Clone()
    {
        return new StreamHeader(_spline.Clone(), _firstCode, _secondCode, _thirdCode, _quad != null ? _quad.Clone() : null);
    }
    public static StreamHeader Read(EntitySnapshot snapshot, bool skipCodes)
    {
        ByteBuffer buffer = snapshot.GetSource();
        int version, first, second, third;
        SplineData spline = SplineData.Read(snapshot);
        long extra;
        IntQuad quad;
        // Snapshots at scale 9.0 or above use a newer layout: a version from 0 to 2, an offset,
        // bounds, and an extra long that is present unless the version is 1. Older snapshots use
        // three codes and a quad instead.
        if (snapshot.GetScale() >= 9.0)
        {
            version = buffer.ReadUShortCount();
            if (version < 0 || version > 2)
            {
                throw new ArgumentException(StringResolver.Lookup(966225575) + version.ToString());
            }
            long offset = buffer.ReadLongValue();
            IntQuad bounds = IntQuad.ReadFrom(snapshot);
            extra = -1L;
            if (version != 1)
            {
                extra = buffer.ReadLongValue();
            }
            return new StreamHeader(spline, version, offset, bounds, extra);
        }
        first = -1;
        second = -1;
        third = -1;
        quad = null;
        // When skipCodes is set, nothing past the spline is read. The codes stay at -1 and the
        // quad stays null, and Clone allows for a null quad.
        if (!skipCodes)
        {
            first = buffer.ReadCount();
            // Each of the three codes must be between 0 and 3 inclusive. A value outside that
            // range stops the read with an exception.
            if (first < 0 || first > 3)
            {
                throw new ArgumentException(StringResolver.Lookup(966223935) + first.ToString());
            }
            second = buffer.ReadCount();
            if (second < 0 || second > 3)
            {
                throw new ArgumentException(StringResolver.Lookup(966223892) + second.ToString());
            }
            third = buffer.ReadCount();
            if (third < 0 || third > 3)
            {
                throw new ArgumentException(StringResolver.Lookup(966224837) + third.ToString());
            }
            quad = IntQuad.ReadFrom(snapshot);
        }
        return new StreamHeader(spline, first, second, third, quad);
    }
}

internal sealed class LinkRecord : Element2
{
    private int _contentIndex;
    internal IndexedSection Content;
    internal LinkRecord(int code, string rawValue, string layerName, Hashtable variables) : base(code, rawValue, layerName, variables)
    {
        _contentIndex = -1;
        Content = null;
        ResolveState();
    }
    internal override void ResolveState()
    {
        base.Success = false;
        switch (base._state)
        {
            case ParseState.Initial:
                {
                    string text = _rawValue;
                    string s = string.Empty;
                    int result = -1;
                    ValueTextHelper.SplitTopLevelComma(ref text, ref s);
                    s = s.Trim();
                    // The first field is split off and discarded. Only the second field, minus its
                    // first character, is parsed as the content index.
                    s = s.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref text, ref s);
                    s = s.Trim();
                    s = s.Remove(0, 1);
                    // If parsing fails, TryParse sets the result to 0, not -1. That 0 becomes the
                    // index looked up in Synchronized.
                    int.TryParse(s, out result);
                    _contentIndex = result;
                    base.Success = false;
                    _state = ParseState.Synchronized;
                    break;
                }
            case ParseState.Synchronized:
                {
                    // The record reaches Executed only once the index resolves to an
                    // IndexedSection. Until then it stays Synchronized.
                    Content = GetData(_contentIndex, Variables) as IndexedSection;
                    if (Content != null)
                    {
                        base.Success = true;
                        _state = ParseState.Executed;
                    }
                    break;
                }
            case ParseState.Executed:
                {
                    base.Success = true;
                    break;
                }
        }
    }
}

internal sealed class RenameDialog : ImagePanel
{
    private ActivationHost _host;
    private Button _okButton;
    private DropShadowLabel _titleLabel;
    private SkinnedPanel _keyPanel;
    private KeyTextBox _keyBox;
    private HyperlinkLabel _keyLink;
    private DropShadowLabel _noteLabel;
    private DocumentItem _item;
    public RenameDialog(DocumentItem item, ActivationHost host) : base((LicenseItem)null)
    {
        // Both arguments are required. Null values throw before any controls are built.
        CallerGuard.ThrowIfNull(item, StringResolver.Lookup(966155280));
        CallerGuard.ThrowIfNull(host, StringResolver.Lookup(966179535));
        InitializeComponent();
        _host = host;
        _item = item;
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        _titleLabel = new DropShadowLabel();
        _keyPanel = new SkinnedPanel();
        _keyLink = new HyperlinkLabel();
        _keyBox = new KeyTextBox();
        _noteLabel = new DropShadowLabel();
        contentPanel.SuspendLayout();
        _keyPanel.SuspendLayout();
        SuspendLayout();
        sidebar.Location = new Point(0, 0);
        sidebar.Size = new Size(170, 421);
        sidebar.TabIndex = 0;
        contentPanel.Controls.Add(_noteLabel);
        contentPanel.Controls.Add(_keyPanel);
        contentPanel.Controls.Add(_titleLabel);
        contentPanel.Location = new Point(170, 0);
        contentPanel.Size = new Size(514, 421);
        _titleLabel.Location = new Point(14, 16);
        _titleLabel.Name = StringResolver.Lookup(966179543);
        _titleLabel.Size = new Size(482, 34);
        _titleLabel.TabIndex = 0;
        _titleLabel.Text = StringResolver.Lookup(966179515);
        _titleLabel.Lines = new string[] { StringResolver.Lookup(966132294), StringResolver.Lookup(966132267) };
        _keyPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        _keyPanel.BackColor = Color.Transparent;
        _keyPanel.BackgroundImageLayout = ImageLayout.None;
        _keyPanel.Controls.Add(_keyLink);
        _keyPanel.Controls.Add(_keyBox);
        _keyPanel.Location = new Point(13, 132);
        _keyPanel.Name = StringResolver.Lookup(966179458);
        _keyPanel.ShowBorder = true;
        _keyPanel.Size = new Size(488, 90);
        _keyPanel.TabIndex = 0;
        _keyLink.AutoSize = true;
        _keyLink.Location = new Point(15, 15);
        _keyLink.Name = StringResolver.Lookup(966179478);
        _keyLink.Size = new Size(147, 15);
        _keyLink.TabIndex = 1;
        _keyLink.Text = StringResolver.Lookup(966179450);
        _keyLink.Style = LabelStyle.Emphasis;
        _keyBox.SetPrefix(null);
        _keyBox.Location = new Point(15, 37);
        _keyBox.KeyFormat = null;
        _keyBox.Name = StringResolver.Lookup(966139039);
        _keyBox.KeyPattern = null;
        _keyBox.Size = new Size(458, 23);
        _keyBox.TabIndex = 0;
        _noteLabel.Location = new Point(16, 49);
        _noteLabel.Name = StringResolver.Lookup(966179417);
        _noteLabel.Size = new Size(482, 80);
        _noteLabel.TabIndex = 13;
        _noteLabel.Text = StringResolver.Lookup(966179374);
        _noteLabel.Style = LabelStyle.Secondary;
        AutoScaleDimensions = new SizeF(96f, 96f);
        Name = StringResolver.Lookup(966179382);
        contentPanel.ResumeLayout(false);
        _keyPanel.ResumeLayout(false);
        _keyPanel.PerformLayout();
        ResumeLayout(false);
    }
    public DocumentItem GetItem()
    {
        return _item;
    }
    protected internal override void OnLoadRequested(LicenseValidator2 validator)
    {
        base.OnLoadRequested(validator);
        if (_host.GetIconPath() != null)
        {
            LargeIcon = CompatibilityHelper.LoadImage(_host.GetIconPath(), validator);
        }
        string key = null;
        string storeId = null;
        ActivationKeyLicense license;
        // The key and store are prefilled only when every activation-key license in the set shares
        // the same store id and the same key. The first mismatch clears both and stops the scan.
        // With no licenses, both stay null.
        foreach (LicenseItem entry in _item.GetLicenseSet().FindAll(typeof(ActivationKeyLicense), true))
        {
            license = (ActivationKeyLicense)entry;
            if (storeId == null)
            {
                storeId = license.GetKeyStore().GetId();
            }
            else if (storeId != license.GetKeyStore().GetId())
            {
                storeId = null;
                key = null;
                break;
            }
            if (key == null)
            {
                key = license.GetKey();
            }
            else if (key != license.GetKey())
            {
                storeId = null;
                key = null;
                break;
            }
        }
        _keyBox.KeyFormat = key;
        _keyBox.SetPrefix(storeId);
        // Keys of 41 characters or more use the smaller 10pt font so they fit the box. Missing or
        // shorter keys use 14pt.
        _keyBox.Font = new Font(StringResolver.Lookup(966151428), (float)(key == null || key.Length < 41 ? 14 : 10), FontStyle.Regular);
        _keyBox.AutoFormat = true;
        // Any failure while reading the stored value, including a missing entry, leaves the box as
        // it was.
        try
        {
            _keyBox.Text = validator.GetOptions().GetValues()[StringResolver.Lookup(966165792)];
        }
        catch
        {
        }
    }
    /// <summary>
    /// This adds cancel and OK buttons and registers them as the session's cancel and accept
    /// buttons, so Escape and Enter trigger them.
    /// </summary>
    protected internal override void OnNotSupported()
    {
        Button cancelButton = CreateButton(StringResolver.Lookup(966138219), 30);
        cancelButton.Click += new EventHandler(OnCancelClick);
        Session.CancelButton = cancelButton;
        _okButton = CreateButton(StringResolver.Lookup(966162436), 30);
        _okButton.Click += new EventHandler(OnOkClick);
        Session.AcceptButton = _okButton;
    }
    protected void Confirm()
    {
        // The trimmed text is written back, so the value checked and saved has no surrounding
        // spaces.
        _keyBox.Text = _keyBox.Text.Trim();
        // An empty key shows an error and returns focus to the box without contacting the host.
        if (_keyBox.Text.Length == 0)
        {
            ShowMessage(Translator.Translate(StringResolver.Lookup(966163322), new object[] { Translator.Translate(StringResolver.Lookup(966179353), new object[0]) }), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            _keyBox.Select();
            return;
        }
        ActivationKeyLicense license = _host.FindLicense(Session.GetValidator(), _item, _keyBox.Text);
        // The key is saved to the validator options only when a license is found and accepts it.
        // Otherwise the page stays open and shows an error.
        if (license != null && license.IsValidKey(Session.GetValidator(), _keyBox.Text))
        {
            Session.GetValidator().GetOptions().GetValues()[StringResolver.Lookup(966164039)] = _keyBox.Text;
            SetAction(ResultCode.Success);
            return;
        }
        ShowMessage(Translator.Translate(StringResolver.Lookup(966163385), new object[0]), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
    private void OnOkClick(object sender, EventArgs e)
    {
        Confirm();
    }
    private void OnCancelClick(object sender, EventArgs e)
    {
        SetAction(ResultCode.Failure);
    }
    /// <summary>
    /// Focus is moved into the key panel. The stored key is filled in only when activating.
    /// </summary>
    protected internal override void FocusDefaultButton(bool activate)
    {
        base.FocusDefaultButton(activate);
        SelectNextControl(_keyPanel, true, true, true, true);
        if (activate)
        {
            FillStoredKey();
        }
    }
    /// <summary>
    /// This never overwrites text the user has already typed.
    /// </summary>
    private void FillStoredKey()
    {
        if (_keyBox.Text.Length != 0)
        {
            return;
        }
        string key = GetSession().GetValidator().FindLicenseKey();
        if (key != null)
        {
            // An out-of-range error while assigning the stored key is ignored, which leaves the
            // box empty.
            try
            {
                _keyBox.Text = key;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
    }
    protected internal override void OnActivated()
    {
        base.OnActivated();
        FillStoredKey();
    }
    protected internal override void RefreshTheme()
    {
        base.RefreshTheme();
        _titleLabel.Font = GetSession().GetHeaderFont();
    }
}
