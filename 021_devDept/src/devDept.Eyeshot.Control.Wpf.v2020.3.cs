/*
 * Shows a wizard page where the user enters a license key for one activation item, then checks
 * that key against the host product license. On load it scans the item's lease nodes to derive a
 * key format and a store prefix, and prefills the box from the validator's option values.
 * OnNotSupported creates the OK and Cancel buttons: OK runs Confirm, and Cancel sets a Failure
 * result. A stored key from the validator is filled in only while the box is still empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class RenameDialog : ImagePanel
{
    private ProductLicense _host;
    private Button _okButton;
    private DropShadowLabel _titleLabel;
    private SkinnedPanel _keyPanel;
    private KeyTextBox _keyBox;
    private HyperlinkLabel _keyLink;
    private DropShadowLabel _noteLabel;
    private ActivationLicense _item;
    /// <summary>
    /// Both arguments are required; a null one throws before any control is built.
    /// </summary>
    public RenameDialog(ActivationLicense item, ProductLicense host) : base((LicenseComponent2)null)
    {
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
    public ActivationLicense GetItem()
    {
        return _item;
    }
    protected internal override void OnLoadRequested(LicenseSession validator)
    {
        base.OnLoadRequested(validator);
        // The large icon changes only when the host reports an icon path.
        if (_host.GetIconPath() != null)
        {
            LargeIcon = SecurityConfig.LoadImage(_host.GetIconPath(), validator);
        }
        string key = null;
        string storeId = null;
        LeaseNode license;
        // A format and prefix are kept only if every lease node agrees. With nodes (store A, key
        // K) and (A, K), the result is storeId A and key K. If a later node has store B or a
        // different key, both become null and the loop stops.
        foreach (LicenseComponent2 entry in _item.GetLicenseSet().FindAll(typeof(LeaseNode), true))
        {
            license = (LeaseNode)entry;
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
        // The font is 14 pt when no key was derived or the key is shorter than 41 characters, so a
        // 45-character key gets 10 pt.
        _keyBox.Font = new Font(StringResolver.Lookup(966151428), (float)(key == null || key.Length < 41 ? 14 : 10), FontStyle.Regular);
        _keyBox.AutoFormat = true;
        // Any exception from the lookup or the assignment is ignored, and the box keeps its
        // current text.
        try
        {
            _keyBox.Text = validator.GetOptions().GetValues()[StringResolver.Lookup(966165792)];
        }
        catch
        {
        }
    }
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
        // The trimmed text is written back, so input of only whitespace counts as empty and
        // reaches the later lookup without padding.
        _keyBox.Text = _keyBox.Text.Trim();
        if (_keyBox.Text.Length == 0)
        {
            ShowMessage(Translator.Translate(StringResolver.Lookup(966163322), new object[] { Translator.Translate(StringResolver.Lookup(966179353), new object[0]) }), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            _keyBox.Select();
            return;
        }
        LeaseNode license = _host.FindLicense(Session.GetValidator(), _item, _keyBox.Text);
        // Success needs both a license that the host finds for this item and text that license
        // accepts. Otherwise an error message is shown and the page stays open.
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
    /// Returns early when the box already has text, so typed or prefilled input is not overwritten.
    /// An ArgumentOutOfRangeException from the assignment leaves the box empty.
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
        // Runs on every activation, in addition to FocusDefaultButton(true).
        FillStoredKey();
    }
    protected internal override void RefreshTheme()
    {
        base.RefreshTheme();
        // Each theme refresh copies the session's header font to the title.
        _titleLabel.Font = GetSession().GetHeaderFont();
    }
}
