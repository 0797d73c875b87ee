/*
 * Builds an activation screen on top of ImagePanel, with a sidebar that lists usage limits and an
 * extend button, and a content area with online and phone registration buttons and an editable
 * machine name. OnLoadRequested fills in text, images and the machine name from the
 * ProductLicense2 model, and hides the options the license does not allow. OnNotSupported adds
 * cancel and continue buttons, may start a one-second countdown that keeps continue disabled, and
 * rebuilds the limits panel. Button clicks and the F6/F7 keys lead to navigation calls whose
 * callbacks close the screen through SetAction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ActivationForm : ImagePanel
{
    private StatusPanel limitsPanel;
    private Button extendButton;
    private DropShadowLabel titleLabel;
    private ActionButton phoneButton;
    private ActionButton onlineButton;
    private Button continueButton;
    private DropShadowLabel descriptionLabel;
    private DropShadowLabel otherOptionsLabel;
    private DropShadowLabel detailsLabel;
    private SkinnedPanel machineNamePanel;
    private Label machineNameLabel;
    private TextBox machineNameTextBox;
    private DropShadowLabel noteLabel;
    /// <summary>
    /// Created only on the first OnNotSupported call that has a positive activation limit, then
    /// reused; secondsRemaining is the countdown it drives.
    /// </summary>
    private Timer countdownTimer;
    private int secondsRemaining;

    public ActivationForm(ProductLicense2 license)
        : base(license)
    {
        InitializeComponent();
    }

    /// <summary>
    /// The timer is not added to any container here, so it is disposed explicitly before the base
    /// class disposes the controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (countdownTimer != null)
        {
            countdownTimer.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates every child control at fixed 96-dpi coordinates; layout stays suspended on each
    /// container while children are added, so only one layout pass runs on resume.
    /// </summary>
    private void InitializeComponent()
    {
        limitsPanel = new StatusPanel();
        extendButton = new Button();
        titleLabel = new DropShadowLabel();
        onlineButton = new ActionButton();
        phoneButton = new ActionButton();
        descriptionLabel = new DropShadowLabel();
        noteLabel = new DropShadowLabel();
        otherOptionsLabel = new DropShadowLabel();
        detailsLabel = new DropShadowLabel();
        machineNamePanel = new SkinnedPanel();
        machineNameLabel = new Label();
        machineNameTextBox = new TextBox();

        sidebar.SuspendLayout();
        contentPanel.SuspendLayout();
        machineNamePanel.SuspendLayout();
        SuspendLayout();

        sidebar.Controls.Add(limitsPanel);
        sidebar.Controls.Add(extendButton);
        sidebar.Location = new Point(0, 0);
        sidebar.Size = new Size(170, 421);
        sidebar.Controls.SetChildIndex(extendButton, 0);
        sidebar.Controls.SetChildIndex(limitsPanel, 0);

        contentPanel.Controls.Add(machineNamePanel);
        contentPanel.Controls.Add(detailsLabel);
        contentPanel.Controls.Add(otherOptionsLabel);
        contentPanel.Controls.Add(noteLabel);
        contentPanel.Controls.Add(descriptionLabel);
        contentPanel.Controls.Add(phoneButton);
        contentPanel.Controls.Add(onlineButton);
        contentPanel.Controls.Add(titleLabel);
        contentPanel.Location = new Point(170, 0);
        contentPanel.Size = new Size(514, 421);

        limitsPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
        limitsPanel.BackColor = Color.Transparent;
        limitsPanel.BackgroundImageLayout = ImageLayout.None;
        limitsPanel.Location = new Point(20, 141);
        limitsPanel.Name = StringResolver.Lookup(966140259);
        limitsPanel.Size = new Size(130, 217);
        limitsPanel.TabIndex = 4;

        extendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        extendButton.FlatStyle = FlatStyle.System;
        extendButton.Location = new Point(20, 364);
        extendButton.Name = StringResolver.Lookup(966140278);
        extendButton.Size = new Size(130, 23);
        extendButton.TabIndex = 0;
        extendButton.Text = StringResolver.Lookup(966140228);
        extendButton.UseVisualStyleBackColor = false;
        extendButton.Click += OnExtendClick;

        titleLabel.AutoEllipsis = true;
        titleLabel.Location = new Point(14, 16);
        titleLabel.Name = StringResolver.Lookup(966132369);
        titleLabel.Size = new Size(482, 34);
        titleLabel.TabIndex = 0;
        titleLabel.Text = StringResolver.Lookup(966138759);
        titleLabel.Keywords = new string[] { StringResolver.Lookup(966132294), StringResolver.Lookup(966132267) };
        titleLabel.TextStyle = LabelTextStyle.Heading;

        onlineButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        onlineButton.Cursor = Cursors.Hand;
        onlineButton.Location = new Point(16, 204);
        onlineButton.Name = StringResolver.Lookup(966140193);
        onlineButton.DrawBorder = false;
        onlineButton.Size = new Size(482, 36);
        onlineButton.TabIndex = 0;
        onlineButton.Text = StringResolver.Lookup(966140215);
        onlineButton.TextAlign = ContentAlignment.MiddleLeft;
        onlineButton.TextImageRelation = TextImageRelation.ImageBeforeText;
        onlineButton.UseVisualStyleBackColor = false;
        onlineButton.Click += OnOnlineClick;

        phoneButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        phoneButton.Cursor = Cursors.Hand;
        phoneButton.Location = new Point(16, 256);
        phoneButton.Name = StringResolver.Lookup(966140176);
        phoneButton.DrawBorder = false;
        phoneButton.Size = new Size(482, 36);
        phoneButton.TabIndex = 1;
        phoneButton.Text = StringResolver.Lookup(966140152);
        phoneButton.TextAlign = ContentAlignment.MiddleLeft;
        phoneButton.TextImageRelation = TextImageRelation.ImageBeforeText;
        phoneButton.UseVisualStyleBackColor = false;
        phoneButton.Click += OnPhoneClick;

        descriptionLabel.Location = new Point(16, 50);
        descriptionLabel.Name = StringResolver.Lookup(966140099);
        descriptionLabel.Size = new Size(482, 54);
        descriptionLabel.TabIndex = 0;
        descriptionLabel.TextStyle = LabelTextStyle.Large;

        noteLabel.Location = new Point(13, 367);
        noteLabel.Name = StringResolver.Lookup(966138092);
        noteLabel.Size = new Size(482, 17);
        noteLabel.TabIndex = 15;
        noteLabel.Text = StringResolver.Lookup(966140113);
        noteLabel.TextAlign = ContentAlignment.MiddleLeft;

        otherOptionsLabel.Location = new Point(21, 309);
        otherOptionsLabel.Name = StringResolver.Lookup(966140032);
        otherOptionsLabel.Size = new Size(261, 16);
        otherOptionsLabel.TabIndex = 17;
        otherOptionsLabel.Text = StringResolver.Lookup(966140049);
        otherOptionsLabel.ToolTipText = StringResolver.Lookup(966140020);
        otherOptionsLabel.Click += (sender, e) => ShowOtherOptions();

        detailsLabel.Location = new Point(13, 392);
        detailsLabel.Name = StringResolver.Lookup(966139980);
        detailsLabel.Size = new Size(482, 17);
        detailsLabel.TabIndex = 18;
        detailsLabel.Text = StringResolver.Lookup(966139947);
        detailsLabel.TextAlign = ContentAlignment.MiddleLeft;
        detailsLabel.ToolTipText = StringResolver.Lookup(966140020);
        detailsLabel.Click += OnDetailsClick;

        machineNamePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        machineNamePanel.BackColor = Color.Transparent;
        machineNamePanel.BackgroundImageLayout = ImageLayout.None;
        machineNamePanel.Controls.Add(machineNameLabel);
        machineNamePanel.Controls.Add(machineNameTextBox);
        machineNamePanel.Location = new Point(13, 106);
        machineNamePanel.Name = StringResolver.Lookup(966139914);
        machineNamePanel.RoundedCorners = true;
        machineNamePanel.Size = new Size(488, 87);
        machineNamePanel.TabIndex = 19;

        machineNameLabel.AutoSize = true;
        machineNameLabel.Location = new Point(15, 15);
        machineNameLabel.Name = StringResolver.Lookup(966139923);
        machineNameLabel.Size = new Size(164, 15);
        machineNameLabel.TabIndex = 2;
        machineNameLabel.Text = StringResolver.Lookup(966140920);

        machineNameTextBox.Location = new Point(15, 37);
        machineNameTextBox.Name = StringResolver.Lookup(966140889);
        machineNameTextBox.Size = new Size(458, 23);
        machineNameTextBox.TabIndex = 1;

        AutoScaleDimensions = new SizeF(96f, 96f);
        Name = StringResolver.Lookup(966140845);

        sidebar.ResumeLayout(false);
        contentPanel.ResumeLayout(false);
        machineNamePanel.ResumeLayout(false);
        machineNamePanel.PerformLayout();
        ResumeLayout(false);
    }

    protected internal override void OnLoadRequested(LicenseValidator2 validator)
    {
        base.OnLoadRequested(validator);
        // The model is the ProductLicense2 passed to the constructor, and every later step reads
        // it.
        ProductLicense2 license = GetModel() as ProductLicense2;

        // The large icon is loaded only when the license carries a server address; otherwise the
        // base icon stays.
        if (license.GetServerAddress() != null)
        {
            LargeIcon = CompatibilityHelper.LoadImage(license.GetServerAddress(), validator);
        }

        descriptionLabel.Text = Translator.Translate(StringResolver.Lookup(966138734), new object[] { GetSession().GetValidator().GetProductInfo().GetProductName() });
        titleLabel.Text = Translator.Translate(StringResolver.Lookup(966138759), new object[] { GetSession().GetValidator().GetProductInfo().GetProductName() });
        machineNameTextBox.Font = GetSession().GetInputFont();

        // The first selectable entry's machine name wins, else the local machine name is used; an
        // InvalidOperationException leaves the text box as it was.
        try
        {
            EntryList entries = license.GetSelectableEntries();
            if (entries.Count > 0 && entries[0].GetMachineName() != null)
            {
                machineNameTextBox.Text = entries[0].GetMachineName();
            }
            else
            {
                machineNameTextBox.Text = Environment.MachineName;
            }
        }
        catch (InvalidOperationException)
        {
        }

        onlineButton.Image = ImageResources.LoadImage09();
        phoneButton.Image = ImageResources.LoadImage09();
        noteLabel.Image = ImageResources.LoadImage12();
        detailsLabel.Image = ImageResources.LoadImage12();

        // The other-options link is shown only when the license reports alternatives.
        otherOptionsLabel.Visible = license.GetLicense().HasAlternatives();

        // With no features the online button is hidden and the phone button moves up 52 pixels,
        // from 256 to 204, into the online button's slot.
        if (license.GetFeatures().Count == 0)
        {
            onlineButton.Enabled = false;
            onlineButton.Visible = false;
            phoneButton.Top -= 52;
        }

        // Phone registration is hidden when the license is disabled or allows transfer.
        if (!license.GetIsEnabled() || license.GetAllowTransfer())
        {
            phoneButton.Enabled = false;
            phoneButton.Visible = false;
        }
    }

    /// <summary>
    /// Called to finish the screen: it adds the footer buttons, sets the continue button's state
    /// and rebuilds the limits panel from the license rules.
    /// </summary>
    protected internal override void OnNotSupported()
    {
        ProductLicense2 license = GetModel() as ProductLicense2;

        Button cancelButton = CreateButton(StringResolver.Lookup(966140851));
        cancelButton.Click += OnCancelClick;
        Session.CancelButton = cancelButton;

        continueButton = CreateButton(StringResolver.Lookup(966140804));
        continueButton.Click += OnContinueClick;

        // Three cases: no activation needed hides continue; a positive limit disables it behind a
        // countdown; otherwise continue stays enabled at once.
        if (!license.RequiresActivation(Session.GetValidator()))
        {
            continueButton.Visible = false;
            continueButton.Enabled = false;
        }
        else if (license.GetActivationLimit() > 0)
        {
            // The timer is reused on repeated calls, so the Tick handler is attached only once.
            if (countdownTimer == null)
            {
                countdownTimer = new Timer();
                countdownTimer.Tick += OnCountdownTick;
            }
            countdownTimer.Interval = 1000;
            // With a limit of 5 the ticks show 4, 3, 2 and 1, and the fifth tick enables the
            // button.
            secondsRemaining = license.GetActivationLimit();
            countdownTimer.Start();
            continueButton.Enabled = false;
            SetHeaderShown(false);
        }

        // top is the running y offset; the panel is cleared first so repeated calls do not stack
        // duplicate controls.
        bool canExtend = false;
        int top = 0;
        limitsPanel.Controls.Clear();

        LicenseItem[] items = license.GetRulesFor(StringResolver.Lookup(966136874)).GetItems();
        if (items != null)
        {
            foreach (LicenseItem item in items)
            {
                FlagHolder holder = (FlagHolder)item;
                int minimum;
                int maximum;
                int remaining;
                holder.GetUsage(Session.GetValidator(), out minimum, out maximum, out remaining);
                string message = holder.GetMessage(Session.GetValidator());

                if (message != null)
                {
                    DropShadowLabel label = new DropShadowLabel();
                    label.Width = limitsPanel.Width;
                    label.Top = top;
                    // Fewer than four items get taller, large-style labels (43 scaled pixels
                    // against 30) because there is more room.
                    if (items.Length < 4)
                    {
                        label.Height = (int)(43f * ScaleHelper.ScalingLevel.Height);
                        label.TextStyle = LabelTextStyle.Large;
                    }
                    else
                    {
                        label.Height = (int)(30f * ScaleHelper.ScalingLevel.Height);
                    }
                    label.TextAlign = ContentAlignment.BottomLeft;
                    label.Text = message;
                    label.BackColor = Color.Transparent;
                    limitsPanel.Controls.Add(label);
                    top = label.Bottom + 4;
                    label.BringToFront();
                }

                // A bar is drawn only for a known remaining count and a positive maximum.
                if (remaining >= 0 && maximum > 0)
                {
                    ProgressBar bar = new ProgressBar();
                    bar.Width = limitsPanel.Width;
                    bar.Top = top;
                    bar.Height = items.Length < 4 ? 24 : 16;
                    bar.Minimum = 0;
                    bar.Maximum = maximum - minimum;
                    // With minimum 0, maximum 10 and remaining 3, the range is 0–10 and the value
                    // is 7; with minimum 2, maximum 10 and remaining 9, the range is 0–8 and the
                    // value is raised from 1 to 2.
                    bar.Value = Math.Max(maximum - remaining, minimum);
                    bar.Step = 1;
                    bar.Style = ProgressBarStyle.Continuous;
                    limitsPanel.Controls.Add(bar);
                    top = bar.Bottom + 4;
                    bar.BringToFront();
                }

                // Extending is offered if any holder is enabled.
                canExtend |= holder.IsEnabled;
            }
        }

        extendButton.Visible = canExtend && !license.GetAllowRenewal();
        AddHelpLabel();
    }

    protected internal override void FocusDefaultButton(bool showNotice)
    {
        base.FocusDefaultButton(showNotice);
        SelectNextControl(descriptionLabel, true, true, true, true);
        // The non-short-circuit & evaluates HasAnyLimit every time; the notice appears only when
        // there is a limit, showNotice is set and the footer is shown.
        if (((ProductLicense2)GetModel()).HasAnyLimit() & showNotice && FooterShown)
        {
            ShowMessage(StringResolver.Lookup(966140780), null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    /// <summary>
    /// Ends the screen with Success only while the model still reports that activation is required;
    /// otherwise the call does nothing.
    /// </summary>
    protected void RetryActivation()
    {
        if (((ProductLicense2)GetModel()).RequiresActivation(Session.GetValidator()))
        {
            SetAction(ResultCode.Success);
        }
    }

    /// <summary>
    /// Stores the typed machine name in the validator's custom data before navigating, with
    /// OnOnlineResult receiving the outcome.
    /// </summary>
    protected void RegisterOnline()
    {
        GetSession().GetValidator().GetCustomData()[StringResolver.Lookup(966139785)] = machineNameTextBox.Text;
        Navigate(StringResolver.Lookup(966141243), new ResultCallback(OnOnlineResult), false);
    }

    /// <summary>
    /// Result codes other than Success and Failure are ignored, which leaves this screen open.
    /// </summary>
    private void OnOnlineResult(ResultCode result)
    {
        switch (result)
        {
            case ResultCode.Success:
                SetAction(ResultCode.Success);
                return;
            case ResultCode.Failure:
                SetAction(ResultCode.Failure);
                return;
        }
    }

    /// <summary>
    /// Same flow as RegisterOnline, on the phone route with OnPhoneResult.
    /// </summary>
    protected void RegisterByPhone()
    {
        GetSession().GetValidator().GetCustomData()[StringResolver.Lookup(966139785)] = machineNameTextBox.Text;
        Navigate(StringResolver.Lookup(966141268), new ResultCallback(OnPhoneResult), false);
    }

    private void OnPhoneResult(ResultCode result)
    {
        switch (result)
        {
            case ResultCode.Success:
                SetAction(ResultCode.Success);
                return;
            case ResultCode.Failure:
                SetAction(ResultCode.Failure);
                return;
        }
    }

    /// <summary>
    /// Does nothing when the limit rules yield no items.
    /// </summary>
    protected void StartTrial()
    {
        LicenseItem[] items = ((ProductLicense2)GetModel()).GetRulesFor(StringResolver.Lookup(966136874)).GetItems(true);
        if (items == null || items.Length == 0)
        {
            return;
        }
        Navigate(StringResolver.Lookup(966141204), new ResultCallback(OnTrialResult));
    }

    private void OnTrialResult(ResultCode result)
    {
        switch (result)
        {
            case ResultCode.Success:
                // After a successful trial extension, continue is enabled again according to
                // RequiresActivation.
                continueButton.Enabled = ((ProductLicense2)GetModel()).RequiresActivation(Session.GetValidator());
                return;
            case ResultCode.Failure:
                SetAction(ResultCode.Failure);
                return;
        }
    }

    protected void ShowDetails2()
    {
        Navigate(StringResolver.Lookup(966141184), null);
    }

    /// <summary>
    /// Each tick counts down by one; at zero the timer stops, the button text loses its count and
    /// the header returns.
    /// </summary>
    private void OnCountdownTick(object sender, EventArgs e)
    {
        secondsRemaining--;
        if (secondsRemaining > 0)
        {
            continueButton.Text = string.Format(StringResolver.Lookup(966140744), Translator.Translate(StringResolver.Lookup(966140760), new object[0]), secondsRemaining);
            return;
        }

        countdownTimer.Stop();
        continueButton.Enabled = ((ProductLicense2)GetModel()).RequiresActivation(Session.GetValidator());
        continueButton.Text = Translator.Translate(StringResolver.Lookup(966140760), new object[0]);
        SetHeaderShown(true);
    }

    private void OnContinueClick(object sender, EventArgs e)
    {
        RetryActivation();
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
        SetAction(ResultCode.Failure);
    }

    private void OnExtendClick(object sender, EventArgs e)
    {
        StartTrial();
    }

    private void OnDetailsClick(object sender, EventArgs e)
    {
        ShowDetails2();
    }

    private void OnOnlineClick(object sender, EventArgs e)
    {
        RegisterOnline();
    }

    private void OnPhoneClick(object sender, EventArgs e)
    {
        RegisterByPhone();
    }

    protected internal override void RefreshTheme()
    {
        base.RefreshTheme();
        onlineButton.Font = GetSession().GetLargeFont();
        phoneButton.Font = GetSession().GetLargeFont();
    }

    /// <summary>
    /// F6 triggers extend even when the extend button is hidden; F7 calls the phone handler only
    /// for an enabled license; the base handler still runs for every key.
    /// </summary>
    protected internal override void HandleKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.F6:
                e.Handled = true;
                OnExtendClick(extendButton, EventArgs.Empty);
                break;
            case Keys.F7:
                if (((ProductLicense2)GetModel()).GetIsEnabled())
                {
                    OnPhoneClick(phoneButton, EventArgs.Empty);
                }
                break;
        }
        base.HandleKeyDown(sender, e);
    }
}
