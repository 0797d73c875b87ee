/*
 * Builds a page where the user enters license keys for each enabled entry, then either checks the
 * keys locally or hands the entries to an activation form. The constructor keeps only enabled
 * items. OnNotSupported reads flags from those items to pick the title, notice and instruction
 * texts and to decide which buttons to create. It then lays out one row of labels and a masked key
 * box per entry inside entriesList. FillEmptyEntries pre-fills empty boxes with saved keys, and
 * ValidateEntries walks the same boxes, using each box's Tag to find its entry and report a
 * result.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;

internal sealed class EntryPickerPage : ImagePanel
{
    /// <summary>
    /// noCancel suppresses the cancel button built later in OnNotSupported. Items are filtered once
    /// here, so entries never holds a disabled item, and an empty items array yields an empty,
    /// non-null array.
    /// </summary>
    public EntryPickerPage(bool noCancel, params LicenseItem[] items)
        : base(null)
    {
        this.noCancel = noCancel;
        this.InitializeComponent();
        this.entriesPanel.DockPadding.All = 15;
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        // The loop variable is typed FlagHolder, so each item is cast on iteration, and an item
        // that is not a FlagHolder throws InvalidCastException here.
        foreach (FlagHolder item in items)
        {
            if (item.IsEnabled) arrayList.Add(item);
        }
        this.entries = arrayList.ToArray(typeof(LicenseItem)) as LicenseItem[];
    }

    /// <summary>
    /// Creates the child controls and places them at fixed pixel bounds for a 96 DPI design, with
    /// layout suspended on all four containers until every bound is set. OnNotSupported later moves
    /// and resizes entriesPanel and entriesList starting from these bounds.
    /// </summary>
    private void InitializeComponent()
    {
        this.entriesPanel = new SkinnedPanel();
        this.ownerCaptionLabel = new HyperlinkLabel();
        this.ownerLabel = new HyperlinkLabel();
        this.entriesList = new ScrollPanel();
        this.instructionsLabel = new DropShadowLabel();
        this.titleLabel = new DropShadowLabel();
        this.noticeLabel = new DropShadowLabel();
        this.copyButton = new ActionButton();
        this.infoButton = new ActionButton();
        this.sidebar.SuspendLayout();
        this.contentPanel.SuspendLayout();
        this.entriesPanel.SuspendLayout();
        base.SuspendLayout();
        this.sidebar.Controls.Add(this.copyButton);
        this.sidebar.Controls.Add(this.infoButton);
        this.sidebar.Location = new global::System.Drawing.Point(0, 0);
        this.sidebar.Size = new global::System.Drawing.Size(170, 421);
        this.sidebar.TabIndex = 0;
        this.sidebar.Controls.SetChildIndex(this.infoButton, 0);
        this.sidebar.Controls.SetChildIndex(this.copyButton, 0);
        this.contentPanel.Controls.Add(this.noticeLabel);
        this.contentPanel.Controls.Add(this.instructionsLabel);
        this.contentPanel.Controls.Add(this.titleLabel);
        this.contentPanel.Controls.Add(this.entriesPanel);
        this.contentPanel.Location = new global::System.Drawing.Point(170, 0);
        this.contentPanel.Size = new global::System.Drawing.Size(514, 421);
        this.entriesPanel.BackColor = global::System.Drawing.Color.Transparent;
        this.entriesPanel.BackgroundImageLayout = ImageLayout.None;
        this.entriesPanel.Controls.Add(this.ownerCaptionLabel);
        this.entriesPanel.Controls.Add(this.ownerLabel);
        this.entriesPanel.Controls.Add(this.entriesList);
        this.entriesPanel.Location = new global::System.Drawing.Point(13, 176);
        this.entriesPanel.Name = StringResolver.Lookup(966150014);
        this.entriesPanel.ShowBorder = true;
        this.entriesPanel.Size = new global::System.Drawing.Size(488, 226);
        this.entriesPanel.TabIndex = 1;
        this.ownerCaptionLabel.Location = new global::System.Drawing.Point(13, 13);
        this.ownerCaptionLabel.Name = StringResolver.Lookup(966139055);
        this.ownerCaptionLabel.Size = new global::System.Drawing.Size(300, 20);
        this.ownerCaptionLabel.TabIndex = 3;
        this.ownerCaptionLabel.Text = StringResolver.Lookup(966139016);
        this.ownerCaptionLabel.TextStyle = TextStyle.Small;
        this.ownerLabel.Location = new global::System.Drawing.Point(28, 34);
        this.ownerLabel.Name = StringResolver.Lookup(966139039);
        this.ownerLabel.Size = new global::System.Drawing.Size(445, 33);
        this.ownerLabel.TabIndex = 2;
        this.ownerLabel.HighlightWords = new string[] { StringResolver.Lookup(966139204), StringResolver.Lookup(966139170) };
        this.entriesList.AutoScroll = true;
        this.entriesList.BackColor = global::System.Drawing.Color.Transparent;
        this.entriesList.BackgroundImageLayout = ImageLayout.None;
        this.entriesList.Location = new global::System.Drawing.Point(15, 74);
        this.entriesList.Name = StringResolver.Lookup(966149957);
        this.entriesList.Size = new global::System.Drawing.Size(458, 136);
        this.entriesList.TabIndex = 0;
        this.instructionsLabel.Location = new global::System.Drawing.Point(16, 111);
        this.instructionsLabel.Name = StringResolver.Lookup(966149931);
        this.instructionsLabel.Size = new global::System.Drawing.Size(482, 58);
        this.instructionsLabel.TabIndex = 15;
        this.instructionsLabel.TextStyle = TextStyle.Medium;
        this.titleLabel.Location = new global::System.Drawing.Point(14, 16);
        this.titleLabel.Name = StringResolver.Lookup(966149938);
        this.titleLabel.Size = new global::System.Drawing.Size(482, 34);
        this.titleLabel.TabIndex = 14;
        this.titleLabel.HighlightWords = new string[] { StringResolver.Lookup(966132294), StringResolver.Lookup(966132267) };
        this.noticeLabel.Location = new global::System.Drawing.Point(16, 50);
        this.noticeLabel.Name = StringResolver.Lookup(966149912);
        this.noticeLabel.Size = new global::System.Drawing.Size(482, 61);
        this.noticeLabel.TabIndex = 15;
        this.noticeLabel.TextStyle = TextStyle.Medium;
        this.copyButton.Location = new global::System.Drawing.Point(20, 179);
        this.copyButton.Name = StringResolver.Lookup(966138913);
        this.copyButton.IsPrimary = false;
        this.copyButton.Size = new global::System.Drawing.Size(130, 25);
        this.copyButton.TabIndex = 3;
        this.copyButton.Text = StringResolver.Lookup(966138888);
        this.copyButton.UseVisualStyleBackColor = true;
        this.copyButton.Click += this.CopyButton_Click;
        this.infoButton.Location = new global::System.Drawing.Point(20, 148);
        this.infoButton.Name = StringResolver.Lookup(966149869);
        this.infoButton.IsPrimary = false;
        this.infoButton.Size = new global::System.Drawing.Size(130, 25);
        this.infoButton.TabIndex = 4;
        this.infoButton.UseVisualStyleBackColor = true;
        this.infoButton.Click += this.InfoButton_Click;
        this.AutoScaleDimensions = new global::System.Drawing.SizeF(96f, 96f);
        this.EnableDpiScaling(true);
        this.Name = StringResolver.Lookup(966149885);
        this.sidebar.ResumeLayout(false);
        this.contentPanel.ResumeLayout(false);
        this.entriesPanel.ResumeLayout(false);
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Returns the filtered array itself, not a copy, so a caller that changes its elements changes
    /// what this page submits.
    /// </summary>
    public LicenseItem[] GetEntries()
    {
        return this.entries;
    }

    protected override void ShowDetails()
    {
        // The URL comes from infoButton.Tag, which is set by OnNotSupported. When no entry has a
        // product name, the button is hidden and its Tag is never set.
        ClipboardHelper.Open(this.infoButton.Tag as string, true);
    }

    protected void Submit()
    {
        // Passes the whole entries array to the activation form and routes that form's outcome
        // back through OnSubmitResult.
        this.SwitchTo(new LicenseActivationForm(this.entries), new ResultCallback(this.OnSubmitResult));
    }

    /// <summary>
    /// Only Success and Failure are forwarded to SetAction. Any other result is ignored, so no
    /// action is set for it.
    /// </summary>
    private void OnSubmitResult(ResultCode result)
    {
        switch (result)
        {
        case ResultCode.Success:
            this.SetAction(ResultCode.Success);
            return;
        case ResultCode.Failure:
            this.SetAction(ResultCode.Failure);
            return;
        default:
            return;
        }
    }

    /// <summary>
    /// A box counts as entered when its text is non-empty and differs from its format's
    /// placeholder, and every entered box must activate for the page to succeed. Blank boxes are
    /// skipped, so one blank box plus one valid key still gives Success. The loop keeps going after
    /// a failure, so every entered key is tried.
    /// </summary>
    protected void ValidateEntries()
    {
        bool allValid = true;
        bool anyEntered = false;
        foreach (object obj in this.entriesList.Controls)
        {
            MaskedEntryBox box = obj as MaskedEntryBox;
            if (box != null)
            {
                try
                {
                    FlagHolder holder = box.Tag as FlagHolder;
                    if (box.Text.Length != 0 && box.Text != holder.GetKeyInfo().GetKeyFormat().GetPlaceholder())
                    {
                        anyEntered = true;
                        if (!holder.TryActivate(this.Session.GetLicenseHost(), box.Text))
                        {
                            allValid = false;
                        }
                    }
                }
                catch
                {
                    // Any exception, including a box whose Tag is not a FlagHolder, marks the
                    // whole set invalid instead of stopping the loop.
                    allValid = false;
                }
            }
        }
        if (allValid && anyEntered)
        {
            this.SetAction(ResultCode.Success);
            return;
        }
        // When something was entered, the text is a translated failure message, with the host's
        // last error appended after a separator when one exists. When nothing was entered, a
        // fixed, untranslated text is used.
        string message;
        if (anyEntered)
        {
            message = Translator.Translate(StringResolver.Lookup(966149826), new object[0]);
            if (this.GetSession().GetLicenseHost().GetLastError() != null)
            {
                message = message + StringResolver.Lookup(966149793) + this.GetSession().GetLicenseHost().GetLastError().GetText();
            }
        }
        else
        {
            message = StringResolver.Lookup(966149813);
        }
        this.ShowMessage(message, StringResolver.Lookup(966149780), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// allOffline stays true only if every enabled entry is offline, and it is also true when there
    /// are no entries. hasServers is set when any entry has at least one server, anyReady when any
    /// entry is ready, and anyNotice when the host shows a notice for any entry. url comes from the
    /// first entry that has a product name.
    /// </summary>
    protected internal override void OnNotSupported()
    {
        bool allOffline = true;
        bool hasServers = false;
        bool anyReady = false;
        string url = null;
        bool anyNotice = false;
        foreach (FlagHolder holder in this.entries)
        {
            if (holder.IsEnabled)
            {
                if (this.GetSession().GetLicenseHost().ShowsNotice(holder)) anyNotice = true;
                if (!holder.IsOffline) allOffline = false;
                if (holder.Servers.Count > 0 && holder.IsEnabled) hasServers = true;
                if (holder.IsReady) anyReady = true;
                if (url == null && holder.GetProductName() != null)
                    url = CompatibilityHelper.BuildResourceUri(holder.GetProductName(), this.Session.GetLicenseHost()).ToString();
            }
        }
        this.noticeLabel.Visible = anyNotice;
        // With the notice hidden, the instructions move into its slot and entriesPanel moves to 10
        // px below them, growing by the distance moved so its bottom edge stays put. At the
        // designer bounds, the instructions move from y 111 to y 50, and the panel moves from top
        // 176, height 226 to top 118, height 284, keeping its bottom at 402.
        if (!this.noticeLabel.Visible)
        {
            this.instructionsLabel.Top = this.noticeLabel.Top;
            int bottom = this.entriesPanel.Bottom;
            this.entriesPanel.Top = this.instructionsLabel.Bottom + 10;
            this.entriesPanel.Height += bottom - this.entriesPanel.Bottom;
        }
        // Each branch picks one of three instruction texts: one for servers plus a ready entry,
        // one for servers only, and one for everything else. A ready entry with no servers
        // therefore falls to the third text.
        if (allOffline)
        {
            this.titleLabel.Text = Translator.Translate(StringResolver.Lookup(966149751), new object[0]);
            this.noticeLabel.Text = Translator.Translate(StringResolver.Lookup(966149714), new object[] { this.Session.GetLicenseHost().GetProduct().GetName() });
            if (hasServers && anyReady)
                this.instructionsLabel.Text = Translator.Translate(StringResolver.Lookup(966149695), new object[0]);
            else if (hasServers)
                this.instructionsLabel.Text = Translator.Translate(StringResolver.Lookup(966149659), new object[0]);
            else
                this.instructionsLabel.Text = Translator.Translate(StringResolver.Lookup(966148593), new object[0]);
        }
        else
        {
            this.titleLabel.Text = Translator.Translate(StringResolver.Lookup(966148565), new object[0]);
            this.noticeLabel.Text = Translator.Translate(StringResolver.Lookup(966148538), new object[] { this.Session.GetLicenseHost().GetProduct().GetName() });
            if (hasServers && anyReady)
                this.instructionsLabel.Text = Translator.Translate(StringResolver.Lookup(966148484), new object[0]);
            else if (hasServers)
                this.instructionsLabel.Text = Translator.Translate(StringResolver.Lookup(966148461), new object[0]);
            else
                this.instructionsLabel.Text = Translator.Translate(StringResolver.Lookup(966148416), new object[0]);
        }
        // Only entries[0] is consulted. A translated fallback is shown when the list is empty or
        // that entry's owner is null.
        this.ownerLabel.Text = this.entries.Length == 0 || this.entries[0].GetKeyInfo().GetOwner() == null ? Translator.Translate(StringResolver.Lookup(966148385), new object[0]) : this.entries[0].GetKeyInfo().GetOwner();
        if (url != null)
        {
            this.infoButton.Tag = url;
            this.infoButton.Text = (allOffline ? Translator.Translate(StringResolver.Lookup(966148364), new object[0]) : Translator.Translate(StringResolver.Lookup(966148412), new object[0]));
        }
        else
        {
            this.infoButton.Visible = false;
        }
        // The accept button runs local validation and becomes the session's default accept button,
        // but it exists only when some entry is ready.
        if (anyReady)
        {
            Button acceptButton = this.CreateButton(allOffline ? StringResolver.Lookup(966148347) : StringResolver.Lookup(966148330));
            acceptButton.Click += (object sender, EventArgs e) => this.ValidateEntries();
            this.Session.AcceptButton = acceptButton;
        }
        // Submit is created only when some entry has servers, and it opens the activation form
        // instead of validating locally.
        if (hasServers)
        {
            Button submitButton = this.CreateButton((allOffline ? StringResolver.Lookup(966148306) : StringResolver.Lookup(966148299)), 30);
            submitButton.Click += this.SubmitButton_Click;
        }
        // The cancel button reports Incomplete through SetAction and becomes the session's cancel
        // button.
        if (!this.noCancel)
        {
            Button cancelButton = this.CreateButton(StringResolver.Lookup(966148280));
            cancelButton.Image = ImageResources.LoadImage01();
            cancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            cancelButton.Click += this.CancelButton_Click;
            this.Session.CancelButton = cancelButton;
        }
        // top accumulates the height of each row as it is laid out. Each row holds a right-aligned
        // title link, a caption placed 8 px to its left, a status label at the left edge, and
        // beneath them a key box spanning the list's width.
        int top = 0;
        foreach (FlagHolder holder in this.entries)
        {
            if (holder.IsEnabled)
            {
                HyperlinkLabel linkLabel = new HyperlinkLabel();
                linkLabel.HighlightWords = new string[] { StringResolver.Lookup(966139204), StringResolver.Lookup(966139170), StringResolver.Lookup(966132267) };
                linkLabel.AutoSize = true;
                linkLabel.Font = this.GetSession().GetInputFont();
                linkLabel.Text = this.Session.GetLicenseHost().GetEntryTitle(holder);
                // This Tag lets CopyButton_Click tell title labels from caption and status labels,
                // which get no Tag.
                linkLabel.Tag = holder;
                this.entriesList.Controls.Add(linkLabel);
                linkLabel.Location = new global::System.Drawing.Point(this.entriesList.Width - linkLabel.Width, top);
                linkLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                HyperlinkLabel captionLabel = new HyperlinkLabel();
                captionLabel.Text = Translator.Translate(StringResolver.Lookup(966148233), new object[0]);
                captionLabel.AutoSize = true;
                captionLabel.TextStyle = TextStyle.Small;
                this.entriesList.Controls.Add(captionLabel);
                captionLabel.Location = new global::System.Drawing.Point(linkLabel.Left - captionLabel.Width - 8, top + 3);
                linkLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                HyperlinkLabel statusLabel = new HyperlinkLabel();
                // The status text fills a format with three values. The first is one of two
                // translated texts chosen by allOffline, the second is the entry's caption or its
                // title when the caption is null, and the third is the host's message for this
                // entry.
                statusLabel.Text = string.Format(StringResolver.Lookup(966148252), (object)(allOffline ? Translator.Translate(StringResolver.Lookup(966148213), new object[0]) : Translator.Translate(StringResolver.Lookup(966148192), new object[0])), (object)(((LicenseItem)(object)holder).GetCaption() ?? ((LicenseItem)(object)holder).GetTitle()), (object)holder.GetMessage(this.Session.GetLicenseHost()));
                statusLabel.TextStyle = TextStyle.Small;
                statusLabel.Location = new global::System.Drawing.Point(0, top + 3);
                statusLabel.AutoSize = true;
                this.entriesList.Controls.Add(statusLabel);
                top += linkLabel.Height + 3;
                LicenseKeyBox keyBox = new LicenseKeyBox();
                keyBox.Font = this.GetSession().GetInputFont();
                keyBox.Mask = holder.LicenseKey;
                keyBox.HideMaskOnLeave = true;
                // ValidateEntries and FillEmptyEntries both find a box's entry through this Tag.
                keyBox.Tag = holder;
                keyBox.BackColor = global::System.Drawing.Color.Transparent;
                keyBox.SetFormat(holder.GetKeyInfo().GetKeyFormat().GetPattern());
                keyBox.SetBounds(0, top, this.entriesList.Width, keyBox.Height);
                keyBox.BackColor = global::System.Drawing.SystemColors.Window;
                keyBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                this.entriesList.Controls.Add(keyBox);
                // The 16 px gap is scaled by the vertical DPI factor. For example, a 20 px box
                // advances top by 36 at a factor of 1.0 and by 54 at 1.5.
                top += (int)((keyBox.Height + 16) * ScaleHelper.ScalingLevel.Height);
            }
        }
        // When the rows leave spare room, the list shrinks to fit them and the panel is cut to top
        // + 72. For one row ending at top 60 in a 226-high panel, 148 < 226, so the list becomes
        // 44 high at y 70 and the panel 132 high. Otherwise the list keeps its size and scrolls.
        if (top + 88 < this.entriesPanel.Height)
        {
            this.entriesList.SetBounds(15, (int)(70f * ScaleHelper.ScalingLevel.Height), this.entriesList.Width, top - 16);
            this.entriesPanel.Height = top + 72;
        }
        // By the add order in InitializeComponent, index 1 is ownerLabel.
        if (this.entriesPanel.Controls.Count > 1)
        {
            this.entriesPanel.Controls[1].Select();
        }
    }

    private void InfoButton_Click(object sender, EventArgs e)
    {
        this.ShowDetails();
    }
    private void SubmitButton_Click(object sender, EventArgs e)
    {
        this.Submit();
    }
    private void CancelButton_Click(object sender, EventArgs e)
    {
        this.SetAction(ResultCode.Incomplete);
    }
    /// <summary>
    /// Builds one line per title label by filling a template with the owner text and the label
    /// text. It copies the result as plain text and then shows a confirmation.
    /// </summary>
    private void CopyButton_Click(object sender, EventArgs e)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        foreach (object obj in this.entriesList.Controls)
        {
            HyperlinkLabel label = obj as HyperlinkLabel;
            if (label != null && label.Tag is FlagHolder)
                stringBuilder.AppendLine(TextFormatter.FormatTemplate(StringResolver.Lookup(966148185), LicensedComponent.Endpoints, new string[]
                {
                    this.ownerLabel.Text,
                    label.Text
                }));
        }
        ClipboardHelper.SetData(DataFormats.Text, stringBuilder.ToString());
        this.ShowMessage(StringResolver.Lookup(966139695), StringResolver.Lookup(966139702), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    protected internal override void RefreshTheme()
    {
        // The title font is set after the base refresh, so this page's title ends up with the
        // session's title font.
        base.RefreshTheme();
        this.titleLabel.Font = this.GetSession().GetTitleFont();
    }

    /// <summary>
    /// On gaining focus, empty boxes are filled with saved keys and the first key box found
    /// receives focus. When focus is false, only the base behaviour runs.
    /// </summary>
    protected internal override void FocusDefaultButton(bool focus)
    {
        base.FocusDefaultButton(focus);
        if (!focus)
        {
            return;
        }
        this.FillEmptyEntries();
        foreach (object obj in this.entriesList.Controls)
        {
            MaskedEntryBox box = obj as MaskedEntryBox;
            if (box != null)
            {
                box.Focus();
                return;
            }
        }
    }

    /// <summary>
    /// Only boxes with no text are filled, so a key the user typed is never overwritten. An
    /// ArgumentOutOfRangeException from the lookup leaves that box empty and moves on, while other
    /// exceptions propagate.
    /// </summary>
    private void FillEmptyEntries()
    {
        if (this.entriesList == null)
        {
            return;
        }
        var enumerator = this.entriesList.Controls.GetEnumerator();
        while (enumerator.MoveNext())
        {
            MaskedEntryBox box = enumerator.Current as MaskedEntryBox;
            if (box != null && box.Text.Length <= 0)
            {
                FlagHolder holder = box.Tag as FlagHolder;
                try
                {
                    box.Text = this.GetSession().GetLicenseHost().GetSavedKey(holder);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Refills on every activation, leaving any box that already holds text untouched.
    /// </summary>
    protected internal override void OnActivated()
    {
        base.OnActivated();
        this.FillEmptyEntries();
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool noCancel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SkinnedPanel entriesPanel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel instructionsLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel noticeLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ScrollPanel entriesList;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private HyperlinkLabel ownerCaptionLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private HyperlinkLabel ownerLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActionButton infoButton;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DropShadowLabel titleLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActionButton copyButton;

    /// <summary>
    /// Holds enabled entries only, in constructor order. Row layout and submission both follow this
    /// order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LicenseItem[] entries;
}
