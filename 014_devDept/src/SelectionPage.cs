/*
 * Shows the applicable license items, lets the user type a value for each into masked input boxes,
 * and applies those values. The constructor keeps only items whose IsApplicable returns true.
 * PopulateView derives flags from those items to pick the heading and recommendation texts and the
 * sidebar buttons, then builds the rows in importPanel. The page is completed by a successful
 * Validate, by a Success or Failure from the license check dialog, or by the back button. The
 * copy-all button joins layerMessage's text with each row's value box (found by its IItem Tag),
 * puts the result on the clipboard and confirms with a message. ResetValues fills empty input
 * boxes from host state after loading and each time the page becomes active.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

internal sealed class SelectionPage : ImageSidebarPanel
{
    /// <summary>
    /// When true, PopulateView adds no back button and never sets the host's CancelButton.
    /// </summary>
    private readonly bool readOnly;

    private ContainerPanel editorsPanel;
    private TextLabel layerRecommendation;
    private TextLabel innerRecommendation;
    private TransparentPanel importPanel;
    private EditBox layerTitle;
    private EditBox layerMessage;
    private ActionButton detailsButton;
    private TextLabel innerTitle;
    private ActionButton copyAllButton;
    /// <summary>
    /// Only the applicable items; every other method iterates this array. It may be empty, and then
    /// no input rows are built and layerMessage gets its fallback text.
    /// </summary>
    private LicenseItem[] items;

    /// <summary>
    /// The base panel gets a null item; this page's data comes from its own items array.
    /// </summary>
    public SelectionPage(bool readOnly, params LicenseItem[] licenseItems) : base((LicenseItem)null)
    {
        this.readOnly = readOnly;
        this.InitializeComponent();
        this.editorsPanel.DockPadding.All = 15;
        ArrayList arrayList = new ArrayList();
        // foreach casts each LicenseItem to IItem, so an element that does not implement IItem
        // throws InvalidCastException here.
        foreach (IItem item in licenseItems)
        {
            if (item.IsApplicable())
            {
                arrayList.Add(item);
            }
        }
        // May be empty if no item applies.
        this.items = arrayList.ToArray(typeof(LicenseItem)) as LicenseItem[];
    }

    // initialize the components
    private void InitializeComponent()
    {
        this.editorsPanel = new ContainerPanel();
        this.layerTitle = new EditBox();
        this.layerMessage = new EditBox();
        this.importPanel = new TransparentPanel();
        this.layerRecommendation = new TextLabel();
        this.innerTitle = new TextLabel();
        this.innerRecommendation = new TextLabel();
        this.copyAllButton = new ActionButton();
        this.detailsButton = new ActionButton();
        base.Sidebar.SuspendLayout();
        base.Content.SuspendLayout();
        this.editorsPanel.SuspendLayout();
        base.SuspendLayout();
        base.Sidebar.Controls.Add(this.copyAllButton);
        base.Sidebar.Controls.Add(this.detailsButton);
        base.Sidebar.Location = new System.Drawing.Point(0, 0);
        base.Sidebar.Size = new System.Drawing.Size(170, 421);
        base.Sidebar.TabIndex = 0;
        base.Sidebar.Controls.SetChildIndex(this.detailsButton, 0);
        base.Sidebar.Controls.SetChildIndex(this.copyAllButton, 0);
        base.Content.Controls.Add(this.innerRecommendation);
        base.Content.Controls.Add(this.layerRecommendation);
        base.Content.Controls.Add(this.innerTitle);
        base.Content.Controls.Add(this.editorsPanel);
        base.Content.Location = new System.Drawing.Point(170, 0);
        base.Content.Size = new System.Drawing.Size(514, 421);
        this.editorsPanel.BackColor = System.Drawing.Color.Transparent;
        this.editorsPanel.BackgroundImageLayout = ImageLayout.None;
        this.editorsPanel.Controls.Add(this.layerTitle);
        this.editorsPanel.Controls.Add(this.layerMessage);
        this.editorsPanel.Controls.Add(this.importPanel);
        this.editorsPanel.Location = new System.Drawing.Point(13, 176);
        this.editorsPanel.Name = StringTable.Get(1542138770);
        this.editorsPanel.SetPaintParentBackground(true);
        this.editorsPanel.Size = new System.Drawing.Size(488, 226);
        this.editorsPanel.TabIndex = 1;
        this.layerTitle.Location = new System.Drawing.Point(13, 13);
        this.layerTitle.Name = StringTable.Get(1542156854);
        this.layerTitle.Size = new System.Drawing.Size(300, 20);
        this.layerTitle.TabIndex = 3;
        this.layerTitle.Text = StringTable.Get(1542157023);
        this.layerTitle.SetStyle(DesignButtonType.STYLE_TITLE);
        this.layerMessage.Location = new System.Drawing.Point(28, 34);
        this.layerMessage.Name = StringTable.Get(1542156998);
        this.layerMessage.Size = new System.Drawing.Size(445, 33);
        this.layerMessage.TabIndex = 2;
        this.layerMessage.SetLines(new string[]
        {
            StringTable.Get(1542155659),
            StringTable.Get(1542155701)
        });
        this.importPanel.AutoScroll = true;
        this.importPanel.BackColor = System.Drawing.Color.Transparent;
        this.importPanel.BackgroundImageLayout = ImageLayout.None;
        this.importPanel.Location = new System.Drawing.Point(15, 74);
        this.importPanel.Name = StringTable.Get(1542138757);
        this.importPanel.Size = new System.Drawing.Size(458, 136);
        this.importPanel.TabIndex = 0;
        this.layerRecommendation.Location = new System.Drawing.Point(16, 111);
        this.layerRecommendation.Name = StringTable.Get(1542138799);
        this.layerRecommendation.Size = new System.Drawing.Size(482, 58);
        this.layerRecommendation.TabIndex = 15;
        this.layerRecommendation.SetStyle(DesignButtonType.STYLE_STANDARD_BOLD);
        this.innerTitle.Location = new System.Drawing.Point(14, 16);
        this.innerTitle.Name = StringTable.Get(1542137942);
        this.innerTitle.Size = new System.Drawing.Size(482, 34);
        this.innerTitle.TabIndex = 14;
        this.innerTitle.SetLines(new string[]
        {
            StringTable.Get(1542155401),
            StringTable.Get(1542155442)
        });
        this.innerRecommendation.Location = new System.Drawing.Point(16, 50);
        this.innerRecommendation.Name = StringTable.Get(1542137976);
        this.innerRecommendation.Size = new System.Drawing.Size(482, 61);
        this.innerRecommendation.TabIndex = 15;
        this.innerRecommendation.SetStyle(DesignButtonType.STYLE_STANDARD_BOLD);
        this.copyAllButton.Location = new System.Drawing.Point(20, 179);
        this.copyAllButton.Name = StringTable.Get(1542156980);
        this.copyAllButton.SetMinimalMode(false);
        this.copyAllButton.Size = new System.Drawing.Size(130, 25);
        this.copyAllButton.TabIndex = 3;
        this.copyAllButton.Text = StringTable.Get(1542157151);
        this.copyAllButton.UseVisualStyleBackColor = true;
        this.copyAllButton.Click += new EventHandler(delegate(object sender, EventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (object widget in this.importPanel.Controls)
            {
                EditBox editBox = widget as EditBox;
                if (editBox != null && editBox.Tag is IItem)
                {
                    stringBuilder.AppendLine(StringFormatter.FormatPlaceholders(StringTable.Get(1542139577), CopyTemplate.Placeholders,
                        new string[] { this.layerMessage.Text, editBox.Text }));
                }
            }
            ClipboardHelper.SetData(DataFormats.Text, stringBuilder.ToString());
            this.ShowMessage(StringTable.Get(1542157238), StringTable.Get(1542156377), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        });
        this.detailsButton.Location = new System.Drawing.Point(20, 148);
        this.detailsButton.Name = StringTable.Get(1542137965);
        this.detailsButton.SetMinimalMode(false);
        this.detailsButton.Size = new System.Drawing.Size(130, 25);
        this.detailsButton.TabIndex = 4;
        this.detailsButton.UseVisualStyleBackColor = true;
        this.detailsButton.Click += new EventHandler(this.detailsButton_Click);
        base.AutoScaleDimensions = new SizeF(96f, 96f);
        base.SetDpiScaling(true);
        base.Name = StringTable.Get(1542137885);
        base.Sidebar.ResumeLayout(false);
        base.Content.ResumeLayout(false);
        this.editorsPanel.ResumeLayout(false);
        base.ResumeLayout(false);
    }

    /// <summary>
    /// Returns the page's own array rather than a copy, so a caller's changes show up in the page.
    /// </summary>
    public LicenseItem[] GetItems()
    {
        return this.items;
    }

    /// <summary>
    /// Tag holds a string only when PopulateView found an error text; otherwise the button is
    /// hidden and the cast yields null.
    /// </summary>
    protected override void OpenHelpLink()
    {
        ClipboardHelper.OpenLink(this.detailsButton.Tag as string, true);
    }

    /// <summary>
    /// Opens the check dialog over the same items; its outcome comes back through OnCheckCompleted.
    /// </summary>
    protected void RunLicenseCheck()
    {
        this.ShowPanel(new LicenseCheckDialog(this.items), new ResultCallback(this.OnCheckCompleted));
    }

    /// <summary>
    /// Success and Failure close the page with the same code; any other result leaves the page
    /// open.
    /// </summary>
    private void OnCheckCompleted(ResultCode result)
    {
        switch (result)
        {
        case ResultCode.Success:
            this.Complete(ResultCode.Success);
            return;
        case ResultCode.Failure:
            this.Complete(ResultCode.Failure);
            return;
        default:
            return;
        }
    }

    /// <summary>
    /// An entry counts as changed only when it is non-empty and differs from its format's default
    /// text. Each changed entry goes to TryApply. A false return or any exception clears allApplied
    /// but does not stop the loop, so every changed box is tried. The page completes only if at
    /// least one entry changed and all of them applied; otherwise an error box is shown.
    /// </summary>
    protected void Validate()
    {
        MaskedInputBox inputBox;
        string text;
        bool allApplied = true;
        bool changed = false;
        foreach (object widget in this.importPanel.Controls)
        {
            inputBox = widget as MaskedInputBox;
            if (inputBox != null)
            {
                try
                {
                    IItem item = inputBox.Tag as IItem;
                    // If Tag is not an IItem, item is null and this call throws, which the catch
                    // below counts as a failure.
                    if (!(inputBox.Text.Length == 0) && !(inputBox.Text == item.GetDefinition().GetFormat().GetDefaultText()))
                    {
                        changed = true;
                        if (!item.TryApply(HostContext.GetState(), inputBox.Text))
                        {
                            allApplied = false;
                        }
                    }
                }
                catch
                {
                    allApplied = false;
                }
            }
        }
        if (allApplied && changed)
        {
            this.Complete(ResultCode.Success);
            return;
        }
        if (changed)
        {
            text = MessageFormatter.Format(StringTable.Get(1542137862), new object[0]);
            // The host's last-error help link is appended only when such an error exists.
            if (this.GetHost().GetState().GetLastError() != null)
            {
                text = text + StringTable.Get(1542137889) + this.GetHost().GetState().GetLastError().GetHelpLink();
            }
        }
        else
        {
            text = StringTable.Get(1542138069);
        }
        this.ShowMessage(text, StringTable.Get(1542138100), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// The first pass sets flags. isVerification is set if host state reports any item missing.
    /// showWriteLabel stays true only if every item is valid. showDeliverance is set if any item
    /// has dependents, and canActivate if any item can activate. text holds the error details of
    /// the first item that has an error.
    /// </summary>
    protected internal override void PopulateView()
    {
        Button designButton;
        int yPos;
        bool showWriteLabel = true;
        bool showDeliverance = false;
        bool canActivate = false;
        string text = null;
        bool isVerification = false;
        foreach (LicenseItem licenseItem in this.items)
        {
            IItem item = (IItem)licenseItem;
            if (item.IsApplicable())
            {
                if (this.GetHost().GetState().IsMissing(item))
                {
                    isVerification = true;
                }
                if (!item.IsValid())
                {
                    showWriteLabel = false;
                }
                if (item.GetDependents().Count > 0 && item.IsApplicable())
                {
                    showDeliverance = true;
                }
                if (item.CanActivate())
                {
                    canActivate = true;
                }
                if (text == null && item.GetLastError() != null)
                {
                    text = ExceptionDetailsFormatter.Format(item.GetLastError(), HostContext.GetState()).ToString();
                }
            }
        }
        this.innerRecommendation.Visible = isVerification;
        // When innerRecommendation is hidden, layerRecommendation moves up into its slot and
        // editorsPanel grows upward with its bottom fixed. Example: the top becomes 50, so
        // layerRecommendation's bottom is 108; editorsPanel's top goes from 176 to 118 and its
        // height from 226 to 284, keeping the bottom at 402.
        if (!this.innerRecommendation.Visible)
        {
            this.layerRecommendation.Top = this.innerRecommendation.Top;
            int num = this.editorsPanel.Bottom;
            this.editorsPanel.Top = this.layerRecommendation.Bottom + 10;
            this.editorsPanel.Height += num - this.editorsPanel.Bottom;
        }
        // showWriteLabel selects one of two text sets; within each, showDeliverance and
        // canActivate give a three-way choice.
        if (showWriteLabel)
        {
            this.innerTitle.Text = MessageFormatter.Format(StringTable.Get(1542137995), new object[0]);
            this.innerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138038), new object[] { HostContext.GetState().GetProduct().GetName() });
            if (showDeliverance & canActivate)
            {
                this.layerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138195), new object[0]);
            }
            else if (showDeliverance)
            {
                this.layerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138239), new object[0]);
            }
            else
            {
                this.layerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138129), new object[0]);
            }
        }
        else
        {
            this.innerTitle.Text = MessageFormatter.Format(StringTable.Get(1542138165), new object[0]);
            this.innerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138334), new object[] { HostContext.GetState().GetProduct().GetName() });
            if (showDeliverance & canActivate)
            {
                this.layerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138308), new object[0]);
            }
            else if (showDeliverance)
            {
                this.layerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138349), new object[0]);
            }
            else
            {
                this.layerRecommendation.Text = MessageFormatter.Format(StringTable.Get(1542138240), new object[0]);
            }
        }
        // Uses the first item's description, or a fallback when there are no items or the
        // description is null.
        this.layerMessage.Text = (this.items.Length == 0 || this.items[0].GetDefinition().GetDescription() == null) ? MessageFormatter.Format(StringTable.Get(1542138273), new object[0]) : this.items[0].GetDefinition().GetDescription();
        // The details button is shown only when an error text exists; its Tag carries that text to
        // OpenHelpLink.
        if (text != null)
        {
            this.detailsButton.Tag = text;
            this.detailsButton.Text = showWriteLabel ? MessageFormatter.Format(StringTable.Get(1542139468), new object[0]) : MessageFormatter.Format(StringTable.Get(1542139484), new object[0]);
        }
        else
        {
            this.detailsButton.Visible = false;
        }
        // Buttons are added in this order: apply (also the host's accept button), check, then back
        // (also the host's cancel button).
        if (canActivate)
        {
            designButton = this.AddButton(showWriteLabel ? StringTable.Get(1542139423) : StringTable.Get(1542139502));
            designButton.Click += new EventHandler(this.validateButton_Click);
            HostContext.AcceptButton = designButton;
        }
        if (showDeliverance)
        {
            designButton = this.AddButton(showWriteLabel ? StringTable.Get(1542139446) : StringTable.Get(1542139407), 30);
            designButton.Click += new EventHandler(this.checkButton_Click);
        }
        if (!this.readOnly)
        {
            designButton = this.AddButton(StringTable.Get(1542139608));
            designButton.Image = ImageResources2.GetBackImage();
            designButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            designButton.Click += new EventHandler(this.cancelButton_Click);
            HostContext.CancelButton = designButton;
        }

        // write the entries in the text area
        yPos = 0;
        // Each row has three parts. A value box is right-aligned and shows the current display
        // value, with a label 8 px to its left. A caption on the left gives a status word, the
        // display name (or the name if that is null) and the status text. Below them is a
        // full-width masked input. Example: with value box and input both 20 px tall at scale 1.0,
        // yPos advances by 23 and then 36, so 59 per row.
        foreach (LicenseItem licenseItem in this.items)
        {
            IItem item = (IItem)licenseItem;
            if (!item.IsApplicable())
            {
                continue;
            }
            EditBox valueBox = new EditBox();
            valueBox.SetLines(new string[]
            {
                StringTable.Get(1542155659),
                StringTable.Get(1542155701),
                StringTable.Get(1542155442)
            });
            valueBox.AutoSize = true;
            valueBox.Font = this.GetHost().GetInputFont();
            valueBox.Text = HostContext.GetState().GetDisplayValue(item);
            // The Tag lets copy-all find this box; the label and caption carry no Tag and are
            // skipped there.
            valueBox.Tag = item;
            this.importPanel.Controls.Add(valueBox);
            valueBox.Location = new System.Drawing.Point(this.importPanel.Width - valueBox.Width, yPos);
            valueBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            EditBox withLabel = new EditBox();
            withLabel.Text = MessageFormatter.Format(StringTable.Get(1542139593), new object[0]);
            withLabel.AutoSize = true;
            withLabel.SetStyle(DesignButtonType.STYLE_TITLE);
            this.importPanel.Controls.Add(withLabel);
            withLabel.Location = new System.Drawing.Point(valueBox.Left - withLabel.Width - 8, yPos + 3);
            withLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            EditBox captionLabel = new EditBox();
            captionLabel.Text = string.Format(StringTable.Get(1542139644),
                showWriteLabel ? MessageFormatter.Format(StringTable.Get(1542139541), new object[0]) : MessageFormatter.Format(StringTable.Get(1542139616), new object[0]),
                licenseItem.GetDisplayName() ?? licenseItem.GetName(),
                item.GetStatusText(HostContext.GetState()));
            captionLabel.SetStyle(DesignButtonType.STYLE_TITLE);
            captionLabel.Location = new System.Drawing.Point(0, yPos + 3);
            captionLabel.AutoSize = true;
            this.importPanel.Controls.Add(captionLabel);
            yPos += valueBox.Height + 3;
            ValueInputBox inputBox = new ValueInputBox();
            inputBox.Font = this.GetHost().GetInputFont();
            inputBox.SetEditMask(item.GetEditMask());
            inputBox.SetHidePromptOnLeave(true);
            // The item Tag links the input box back to its item for Validate and ResetValues.
            inputBox.Tag = item;
            inputBox.BackColor = Color.Transparent;
            inputBox.SetPlaceholder(item.GetDefinition().GetFormat().GetPrompt());
            inputBox.SetBounds(0, yPos, this.importPanel.Width, inputBox.Height);
            inputBox.BackColor = SystemColors.Window;
            inputBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.importPanel.Controls.Add(inputBox);
            yPos += (int)((inputBox.Height + 16) * Metrics.Scale.Height);
        }
        // Shrinks the panels when the rows leave room. Example: yPos 59 and height 226 give 147 <
        // 226, so importPanel becomes 43 px tall and editorsPanel 131 px.
        if (yPos + 88 < this.editorsPanel.Height)
        {
            this.importPanel.SetBounds(15, (int)(70f * Metrics.Scale.Height), this.importPanel.Width, yPos - 16);
            this.editorsPanel.Height = yPos + 72;
        }
        // Index 1 is layerMessage, the second child added in InitializeComponent.
        if (this.editorsPanel.Controls.Count > 1)
        {
            this.editorsPanel.Controls[1].Select();
        }
    }

    private void validateButton_Click(object sender, EventArgs e)
    {
        this.Validate();
    }

    private void detailsButton_Click(object sender, EventArgs e)
    {
        this.OpenHelpLink();
    }

    private void checkButton_Click(object sender, EventArgs e)
    {
        this.RunLicenseCheck();
    }

    /// <summary>
    /// Leaving through the back button completes the page as Incomplete.
    /// </summary>
    private void cancelButton_Click(object sender, EventArgs e)
    {
        this.Complete(ResultCode.Incomplete);
    }

    /// <summary>
    /// The title font is set after the base theme so that the base does not overwrite it.
    /// </summary>
    protected internal override void ApplyTheme()
    {
        base.ApplyTheme();
        this.innerTitle.Font = this.GetHost().GetTitleFont();
    }

    /// <summary>
    /// Deactivation only runs the base; activation refills empty boxes and then focuses the first
    /// masked input box in control order.
    /// </summary>
    protected internal override void OnSetActive(bool active)
    {
        base.OnSetActive(active);
        if (!active)
        {
            return;
        }
        this.ResetValues();
        foreach (object widget in this.importPanel.Controls)
        {
            MaskedInputBox inputBox = widget as MaskedInputBox;
            if (inputBox != null)
            {
                inputBox.Focus();
                return;
            }
        }
    }

    /// <summary>
    /// Only empty boxes are filled, so text the user typed is kept. An ArgumentOutOfRangeException
    /// from GetValue leaves the box empty. Returns early when importPanel has not been created.
    /// </summary>
    private void ResetValues()
    {
        if (this.importPanel == null)
        {
            return;
        }
        foreach (object widget in this.importPanel.Controls)
        {
            MaskedInputBox inputBox = widget as MaskedInputBox;
            if (inputBox != null && inputBox.Text.Length <= 0)
            {
                IItem item = inputBox.Tag as IItem;
                try
                {
                    inputBox.Text = this.GetHost().GetState().GetValue(item);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Fills the input boxes once loading is complete, the same way as on activation.
    /// </summary>
    protected internal override void OnLoadComplete()
    {
        base.OnLoadComplete();
        this.ResetValues();
    }
}
