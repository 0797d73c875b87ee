using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

sealed class PageEditorControl : PageControlBase
{
	public PageEditorControl(IPageContext pageContext, PageHostContext hostContext)
		: base(null)
	{
        ArgumentCheck.NotNull(pageContext, StringResolver.GetString(-436485591));
        ArgumentCheck.NotNull(hostContext, StringResolver.GetString(-436525846));

        InitializeComponent();

        hostContext_ = hostContext;
        pageContext_ = pageContext;
	}

	protected override void Dispose( bool disposing )
	{
        base.Dispose(disposing);
	}

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	void InitializeComponent()
	{
        label1 = new StyledLabel();
        detailsPanel_ = new DetailsPanel();
        hintLabel_ = new HintLabel();
        nameTextBox_ = new EntryTextBox();
        descriptionLabel_ = new StyledLabel();
        groupBoxContainer.SuspendLayout();
        detailsPanel_.SuspendLayout();
        SuspendLayout();
        // 
        // panel1
        // 
        panel1.Location = new System.Drawing.Point(0, 0);
        panel1.Size = new System.Drawing.Size(170, 421);
        panel1.TabIndex = 0;
        // 
        // groupBox
        // 
        groupBoxContainer.Controls.Add(descriptionLabel_);
        groupBoxContainer.Controls.Add(detailsPanel_);
        groupBoxContainer.Controls.Add(label1);
        groupBoxContainer.Location = new System.Drawing.Point(170, 0);
        groupBoxContainer.Size = new System.Drawing.Size(514, 421);
        // 
        // label1
        // 
        label1.Location = new System.Drawing.Point(14, 16);
        label1.Name = StringResolver.GetString(-436525950);
        label1.Size = new System.Drawing.Size(482, 34);
        label1.TabIndex = 0;
        label1.Text = StringResolver.GetString(-436525898);
        label1.TextParts = new string[] { StringResolver.GetString(-436495233), StringResolver.GetString(-436495342) };
        // 
        // detailsPanel_
        // 
        detailsPanel_.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        detailsPanel_.BackColor = System.Drawing.Color.Transparent;
        detailsPanel_.BackgroundImageLayout = ImageLayout.None;
        detailsPanel_.Controls.Add(hintLabel_);
        detailsPanel_.Controls.Add(nameTextBox_);
        detailsPanel_.Location = new System.Drawing.Point(13, 132);
        detailsPanel_.Name = StringResolver.GetString(-436525905);
        detailsPanel_.DrawBorder = true;
        detailsPanel_.Size = new System.Drawing.Size(488, 90);
        detailsPanel_.TabIndex = 0;
        // 
        // hintLabel_
        // 
        hintLabel_.AutoSize = true;
        hintLabel_.Location = new System.Drawing.Point(15, 15);
        hintLabel_.Name = StringResolver.GetString(-436526013);
        hintLabel_.Size = new System.Drawing.Size(147, 15);
        hintLabel_.TabIndex = 1;
        hintLabel_.Text = StringResolver.GetString(-436525961);
        hintLabel_.Kind = LabelKind.Heading;
        // 
        // nameTextBox_
        // 
        nameTextBox_.SetGroupName(null);
        nameTextBox_.Location = new System.Drawing.Point(15, 37);
        nameTextBox_.PromptText = null;
        nameTextBox_.Name = StringResolver.GetString(-436501850);
        nameTextBox_.Suggestions = null;
        nameTextBox_.Size = new System.Drawing.Size(458, 23);
        nameTextBox_.TabIndex = 0;
        // 
        // descriptionLabel_
        // 
        descriptionLabel_.Location = new System.Drawing.Point(16, 49);
        descriptionLabel_.Name = StringResolver.GetString(-436526060);
        descriptionLabel_.Size = new System.Drawing.Size(482, 80);
        descriptionLabel_.TabIndex = 13;
        descriptionLabel_.Text = StringResolver.GetString(-436526069);
        descriptionLabel_.Kind = LabelKind.Description;
        // 
        // PageEditorControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        Name = StringResolver.GetString(-436526045);
        groupBoxContainer.ResumeLayout(false);
        detailsPanel_.ResumeLayout(false);
        detailsPanel_.PerformLayout();
        ResumeLayout(false);

    }
    #endregion

    public IPageContext GetHost()
    {
        return pageContext_;
    }

    PageHostContext hostContext_;
    Button okButton_;
    StyledLabel label1;
    DetailsPanel detailsPanel_;
    EntryTextBox nameTextBox_;
    HintLabel hintLabel_;
    StyledLabel descriptionLabel_;
    IPageContext pageContext_;

    protected internal override void OnPopulate(Document document)
    {
        base.OnPopulate(document);

        if (hostContext_.GetTemplate() != null)
        {
            Header = HeaderBuilder.Build(hostContext_.GetTemplate(), document);
        }

        string title = null;
        string category = null;
        // Fields a single category and title from every PageEntry under the root (true is passed
        // to FindControls). The first entry whose category or title differs clears both and stops
        // the scan, so the prompt and group name are only set when all entries agree. For example,
        // categories A, A, B end with both null.
        foreach (ControlBase control in pageContext_.GetRoot().FindControls(typeof(PageEntry), true))
        {
            PageEntry entry = (PageEntry)(object)control;

            if (category == null)
            {
                category = entry.GetCategory().GetName();
            }
            else if (category != entry.GetCategory().GetName())
            {
                category = null;
                title = null;
                break;
            }

            if (title == null)
            {
                title = entry.GetTitle();
            }
            else if (title != entry.GetTitle())
            {
                category = null;
                title = null;
                break;
            }
        }

        nameTextBox_.PromptText = title;
        nameTextBox_.SetGroupName(category);
        // The font size is 14 when there is no common title or the title is shorter than 41
        // characters, and 10 otherwise. For example, a 50-character title gets 10.
        nameTextBox_.Font = new System.Drawing.Font(StringResolver.GetString(-436481219), title == null || title.Length < 41 ? 14 : 10, System.Drawing.FontStyle.Regular);
        nameTextBox_.SelectAllOnFocus = true;

        // Any exception while reading the metadata value is swallowed, which leaves the text box
        // as it was.
        try
        {
            nameTextBox_.Text = document.GetMetadata().GetValues()[StringResolver.GetString(-436528215)];
        }
        catch
        {
        }
    }

    /// <summary>
    /// Registering the buttons as the host form's CancelButton and AcceptButton makes Escape and
    /// Enter trigger them as well as clicks.
    /// </summary>
    protected internal override void AddCustomControls()
    {
        Button cancelButton = AddButton(StringResolver.GetString(-436500654), 30);
        cancelButton.Click += new EventHandler(cancelButton_Click);
        HostForm.CancelButton = cancelButton;

        okButton_ = AddButton(StringResolver.GetString(-436476339), 30);
        okButton_.Click += new EventHandler(okButton_Click);
        HostForm.AcceptButton = okButton_;
    }

    /// <summary>
    /// The text is trimmed back into the box first, so an all-whitespace name counts as empty: an
    /// error is shown, focus returns to the box and the page stays open. Otherwise the host creates
    /// an entry from the document, page context and name. The name is written to document metadata
    /// and the page ends with Success only when that entry is non-null and TryApply returns true;
    /// any other result shows an error and keeps the page open.
    /// </summary>
    protected void SaveEntry()
    {
        nameTextBox_.Text = nameTextBox_.Text.Trim();

        if (nameTextBox_.Text.Length == 0)
        {
            ShowMessage(StringFormatter.Format(StringResolver.GetString(-436476525), new object[] { StringFormatter.Format(StringResolver.GetString(-436524076), Array.Empty<object>()) }), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            nameTextBox_.Select();
            return;
        }

        PageEntry entry = hostContext_.CreateEntry(HostForm.GetDocument(), pageContext_, nameTextBox_.Text);
        if (entry != null && entry.TryApply(HostForm.GetDocument(), nameTextBox_.Text))
        {
            HostForm.GetDocument().GetMetadata().GetValues()[StringResolver.GetString(-436477810)] = nameTextBox_.Text;
            End(TaskOutcome.Success);
            return;
        }

        ShowMessage(StringFormatter.Format(StringResolver.GetString(-436476464), Array.Empty<object>()), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    void okButton_Click(object sender, EventArgs e)
    {
        SaveEntry();
    }

    void cancelButton_Click(object sender, EventArgs e)
    {
        End(TaskOutcome.Failure);
    }

    protected internal override void OnActivatedChanged(bool activated)
    {
        base.OnActivatedChanged(activated);

        // Focus moves to the next tab stop after detailsPanel_, searching nested controls and
        // wrapping, on both activation and deactivation.
        SelectNextControl(detailsPanel_, true, true, true, true);

        if (activated)
        {
            FillSuggestedName();
        }
    }

    /// <summary>
    /// Leaves any existing text, typed or loaded from metadata, untouched. A null suggestion is
    /// ignored, and an ArgumentOutOfRangeException from assigning it is swallowed.
    /// </summary>
    void FillSuggestedName()
    {
        if (nameTextBox_.Text.Length != 0)
        {
            return;
        }

        string suggestedName = GetDialog().GetDocument().GetSuggestedName();
        if (suggestedName != null)
        {
            try
            {
                nameTextBox_.Text = suggestedName;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
    }

    protected internal override void OnReloaded()
    {
        base.OnReloaded();
        // A reload applies the same rule, so it only fills the box when it is empty.
        FillSuggestedName();
    }

    protected internal override void OnFontChanged()
    {
        base.OnFontChanged();
        // label1 takes the dialog's font rather than inheriting this control's.
        label1.Font = GetDialog().GetDialogFont();
    }
}


/// <summary>
/// Holds a contiguous run of 16-bit values starting at a first code, read from and written to
/// binary streams in the layout of a TrueType trimmed-table (format 6) subtable.
/// </summary>
sealed class TrimmedTableSubtable : IShapeInfo, IStreamWriter
{
    readonly int IndexCount;
    readonly ushort[] values_;
    readonly TrueTypeFont font_;
    readonly ushort code_;
    readonly int StartIndex;
    readonly int EndIndex;

    public TrimmedTableSubtable(TrueTypeFont font, ushort code, int startIndex, int indexCount, ushort[] values)
    {
        StartIndex = startIndex;
        IndexCount = indexCount;
        values_ = values ?? throw new ArgumentNullException(StringResolver.GetString(-436568113));
        // EndIndex is inclusive: a start of 32 with 3 entries gives 34, and zero entries give one
        // below the start.
        EndIndex = startIndex + indexCount - 1;
        font_ = font;
        code_ = code;
    }

    public TrueTypeFont GetFont() => font_;
    public ushort GetCode() => code_;
    public int GetFirstCode() => StartIndex;

    public int GetLastCode() => EndIndex;

    /// <summary>
    /// Maps a code to its stored value by subtracting the first code, and returns 0 for anything
    /// out of range. For example, with first code 32 and values {5, 7}: 33 gives local index 1 and
    /// returns 7, while 31 returns 0.
    /// </summary>
    public int GetShift(int globalId)
    {
        if (globalId < GetFirstCode() || globalId > GetFirstCode() + IndexCount) return 0;

        int localId = globalId - GetFirstCode();

        if (localId < 0 || localId >= values_.Length) return 0;

        return values_[localId];
    }

    public static TrimmedTableSubtable ReadTrimmedTable(ByteReader reader, TrueTypeFont font, ushort code)
    {
        // The two leading 16-bit fields are read only to advance the reader and are not kept.
        reader.ReadUInt16();
        reader.ReadUInt16();
        var firstCode = reader.ReadUInt16();
        var entryCount = reader.ReadUInt16();

        // Exactly entryCount values follow the header, so IndexCount and the array length start
        // out equal.
        var indices = reader.ReadUInt16Array(entryCount);

        return new TrimmedTableSubtable(font, code, firstCode, entryCount, indices);
    }

    /// <summary>
    /// Writes format 6, a length of 10 header bytes plus 2 per value, a zero field, the first code,
    /// the value count and then each value. For example, 3 values give a length of 16.
    /// </summary>
    public void Write(Stream output)
    {
        BinaryIO.Write(output, (ushort)6);
        ushort length = (ushort)(10 + 2 * values_.Length);
        BinaryIO.Write(output, length);
        BinaryIO.Write(output, (ushort)0);
        BinaryIO.Write(output, GetFirstCode());
        BinaryIO.Write(output, values_.Length);

        for (int i = 0; i < values_.Length; i++)
        {
            BinaryIO.Write(output, values_[i]);
        }
    }
}

/// <summary>
/// Can be applied to a class several times, and each instance carries one string.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple=true)]
sealed class StringTagAttribute : System.Attribute
{
    public StringTagAttribute([Bindable] string tagValue)
    {
        TagValue = tagValue;
    }

    [Bindable]
    public string TagValue { get; private set; }
}
