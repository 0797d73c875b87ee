/*
 * Builds and drives a confirmation page inside a paged host window. InitializeComponent lays out a
 * title, a description, a footer and a hidden warning icon with its label. ApplyPageData builds
 * the page's data from the host's source and reveals the warning pair when the host reports
 * warnings. OnPageLoaded fills in the product name and adds cancel, confirm and back buttons.
 * Confirming asks a yes/no question, runs a task and ends the page with that task's outcome;
 * cancelling ends it with Failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ConfirmationPage : PageControlBase
{

    private StyledLabel titleLabel;
    private StyledLabel descriptionLabel;
    private StyledLabel footerLabel;
    private ImageBox warningImage;
    private StyledLabel warningLabel;

    public ConfirmationPage(PageHost host) : base(host)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Layout is suspended on the content panel and the page, and the image box is wrapped in
    /// BeginInit/EndInit, so all bounds are set first and laid out once at the end; the warning
    /// icon and label start hidden.
    /// </summary>
    private void InitializeComponent()
    {

        titleLabel = new StyledLabel();
        descriptionLabel = new StyledLabel();
        footerLabel = new StyledLabel();
        warningLabel = new StyledLabel();
        warningImage = new ImageBox();

        ContentPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)warningImage).BeginInit();
        this.SuspendLayout();

        SidePanel.Location = new Point(0, 0);
        SidePanel.Size = new Size(170, 421);

        ContentPanel.Controls.Add(warningImage);
        ContentPanel.Controls.Add(warningLabel);
        ContentPanel.Controls.Add(footerLabel);
        ContentPanel.Controls.Add(descriptionLabel);
        ContentPanel.Controls.Add(titleLabel);
        ContentPanel.Location = new Point(170, 0);
        ContentPanel.Size = new Size(514, 421);

        titleLabel.Location = new Point(14, 16);
        titleLabel.Name = StringResolver.GetString(-436495192);
        titleLabel.Size = new Size(482, 34);
        titleLabel.TabIndex = 0;
        titleLabel.Text = StringResolver.GetString(-436490464);
        titleLabel.Keywords = new string[] { StringResolver.GetString(-436495233), StringResolver.GetString(-436495342) };

        descriptionLabel.Location = new Point(16, 50);
        descriptionLabel.Name = StringResolver.GetString(-436486406);
        descriptionLabel.Size = new Size(482, 117);
        descriptionLabel.TabIndex = 0;
        descriptionLabel.Style = LabelStyle.Description;

        footerLabel.Location = new Point(16, 357);
        footerLabel.Name = StringResolver.GetString(-436490534);
        footerLabel.Size = new Size(482, 48);
        footerLabel.TabIndex = 13;
        footerLabel.Text = StringResolver.GetString(-436490549);
        footerLabel.TextAlign = ContentAlignment.BottomLeft;

        warningLabel.Location = new Point(38, 168);
        warningLabel.Name = StringResolver.GetString(-436490514);
        warningLabel.Size = new Size(460, 40);
        warningLabel.TabIndex = 14;
        warningLabel.Text = StringResolver.GetString(-436490622);
        warningLabel.Visible = false;

        warningImage.BackColor = Color.Transparent;
        warningImage.BackgroundImageLayout = ImageLayout.None;
        warningImage.Location = new Point(16, 168);
        warningImage.Name = StringResolver.GetString(-436490585);
        warningImage.Selectable = false;
        warningImage.Size = new Size(16, 16);
        warningImage.TabIndex = 15;
        warningImage.TabStop = false;
        warningImage.Visible = false;

        this.AutoScaleDimensions = new SizeF(96f, 96f);
        this.Name = StringResolver.GetString(-436490657);

        ContentPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)warningImage).EndInit();
        this.ResumeLayout(false);
    }

    protected internal override void ApplyPageData(Document document)
    {
        // Base Method
        base.ApplyPageData(document);

        PageHost host = GetHost() as PageHost;

        if (host.GetSource() != null)
            PageData = PageDataBuilder.Build(host.GetSource(), document);

        // The warning controls are only switched on here, and nothing in this page hides them
        // again.
        if (host.GetWarnings().Count > 0)
        {
            warningImage.Visible = true;
            warningImage.Image = EmbeddedImages.GetEmbeddedImage16();
            warningLabel.Visible = true;
        }
    }

    protected void ReturnToPrevious()
    {
        NavigateTo(StringResolver.GetString(-436487367), null);
    }

    protected internal override void OnPageLoaded()
    {

        descriptionLabel.Text = StringFormatter.Format(StringResolver.GetString(-436490633), new object[] { GetContext().GetProduct().GetInfo().GetName() });
        Button button = AddButton(StringResolver.GetString(-436486774), 30);
        button.Click += new System.EventHandler(OnCancelClick);
        // As the form's CancelButton and AcceptButton, these buttons also respond to Escape and
        // Enter.
        HostForm.CancelButton = button;
        button = AddButton(StringResolver.GetString(-436490733));
        button.Click += new System.EventHandler(OnConfirmClick);
        HostForm.AcceptButton = button;
        AddImageButton(StringResolver.GetString(-436490746), StringResolver.GetString(-436486579), EmbeddedImages.GetEmbeddedImage12()).Click += new System.EventHandler(OnBackClick);
        CompleteLoad();
    }

    private void OnConfirmClick(object sender, System.EventArgs e)
    {
        // Only a Yes answer starts the task, and OnTaskCompleted passes its outcome straight to
        // Finish.
        if (ShowMessage(StringFormatter.Format(StringResolver.GetString(-436490716), new object[] { GetContext().GetProduct().GetInfo().GetName() }), StringResolver.GetString(-436502208), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            RunTask(new HostConfigEntry(GetHost() as PageHost), new EntityCallback(OnTaskCompleted), true);
    }

    private void OnTaskCompleted(TaskOutcome outcome)
    {
        Finish(outcome);
    }

    private void OnCancelClick(object sender, System.EventArgs e)
    {
        Finish(TaskOutcome.Failure);
    }

    private void OnBackClick(object sender, System.EventArgs e)
    {
        ReturnToPrevious();
    }

    protected internal override void ApplyFont()
    {
        // Base method
        base.ApplyFont();

        titleLabel.Font = GetContext().GetTitleFont();
    }

    protected override void NavigateBack()
    {
        NavigateTo(StringResolver.GetString(-436490810), null);
    }
}
