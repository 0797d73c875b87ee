/*
 * A licensing wizard page that reports an activation result. The constructor builds the fixed
 * layout and uses its flag to show or hide the detail controls. ShowResult fills the caption with
 * the product name and adds bullet labels below it. When details are enabled, it also shows an
 * icon and a key description. BindEvents adds one button that closes the form with a success code,
 * then wires the base page's default handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

sealed class ActivationPanel : PageBase
{
    /// <summary>
    /// Holds the constructor flag. ShowResult reads it to decide whether to load the reason icon
    /// and the key description text.
    /// </summary>
    private bool showDetails;

    private ShadowLabel lblCaption;

    private ShadowLabel lnkDetails;

    private ShadowLabel lblReason;

    private TransparentPictureBox picReason;

    private ShadowLabel lblTitle;

    /// <summary>
    /// The running vertical distance below lblCaption.Bottom where the next bullet goes. Only
    /// AddBullet changes it, increasing it by each bullet's height plus 4 pixels, so calling
    /// ShowResult again stacks new bullets under the earlier ones.
    /// </summary>
    private int bulletOffset;

    public ActivationPanel(ActivationLicense license, bool details) : base(license)
    {
        InitializeComponent();
        // The icon, the detail text and the reason label all follow the same flag. They stay in
        // pnlContent either way.
        picReason.Visible = details;
        lnkDetails.Visible = details;
        showDetails = details;
        lblReason.Visible = details;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// The side panel is 170 by 421 at the origin, and the content panel is 514 by 421 starting at
    /// x 170. Layout stays suspended while children are added and is resumed with false, so no
    /// layout pass is forced here.
    /// </summary>
    private void InitializeComponent()
    {
        lblTitle = new ShadowLabel();
        lblCaption = new ShadowLabel();
        lnkDetails = new ShadowLabel();
        lblReason = new ShadowLabel();
        picReason = new TransparentPictureBox();
        pnlContent.SuspendLayout();
        ((ISupportInitialize)picReason).BeginInit();
        SuspendLayout();
        pnlSide.Location = new Point(0, 0);
        pnlSide.Size = new Size(170, 421);
        pnlContent.Controls.Add(picReason);
        pnlContent.Controls.Add(lnkDetails);
        pnlContent.Controls.Add(lblCaption);
        pnlContent.Controls.Add(lblReason);
        pnlContent.Controls.Add(lblTitle);
        pnlContent.Location = new Point(170, 0);
        pnlContent.Size = new Size(514, 421);
        lblTitle.Location = new Point(14, 16);
        lblTitle.Name = StringTable.Get(-908942267);
        lblTitle.Size = new Size(482, 34);
        lblTitle.TabIndex = 1;
        lblTitle.Text = StringTable.Get(-908935188);
        lblTitle.Aliases = new string[] { StringTable.Get(-908942190), StringTable.Get(-908942081) };
        lblCaption.Location = new Point(16, 50);
        lblCaption.Name = StringTable.Get(-908935213);
        lblCaption.Size = new Size(482, 151);
        lblCaption.TabIndex = 2;
        lblCaption.Alignment = LabelAlignment.Center;
        lnkDetails.Location = new Point(38, 356);
        lnkDetails.Name = StringTable.Get(-908935624);
        lnkDetails.Size = new Size(463, 52);
        lnkDetails.TabIndex = 2;
        lblReason.Location = new Point(38, 337);
        lblReason.Name = StringTable.Get(-908935641);
        lblReason.Size = new Size(463, 19);
        lblReason.TabIndex = 1;
        lblReason.Text = StringTable.Get(-908935668);
        picReason.BackColor = Color.Transparent;
        picReason.BackgroundImageLayout = ImageLayout.None;
        picReason.Location = new Point(16, 340);
        picReason.Name = StringTable.Get(-908935573);
        picReason.AlignBackgroundToForm = false;
        picReason.Size = new Size(16, 16);
        picReason.TabIndex = 3;
        picReason.TabStop = false;
        AutoScaleDimensions = new SizeF(96f, 96f);
        PageTitle = StringTable.Get(-908935593);
        Name = StringTable.Get(-908935503);
        pnlContent.ResumeLayout(false);
        ((ISupportInitialize)picReason).EndInit();
        ResumeLayout(false);
    }

    protected internal override void BindEvents()
    {
        // The click handler closes the hosting form with ResultCode.Success. The default handlers
        // are bound after the button exists.
        AddButton(StringTable.Get(-908935266)).Click += delegate
        {
            CloseForm(ResultCode.Success);
        };
        BindDefaultEvents();
    }

    protected internal override void ShowResult(LicenseValidator validator)
    {
        lblCaption.Text = ResourceFormatter.Format(StringTable.Get(-908935525), new object[] { validator.GetProperties().GetProductName() });
        // The page's component is read as an ActivationLicense. It feeds both the key description
        // and the check that decides the last bullet.
        ActivationLicense license = GetComponent() as ActivationLicense;
        if (showDetails)
        {
            picReason.Image = ImageResources.GetImage12();
            lnkDetails.Text = ActivationLicense.BuildKeyDescription(license, validator);
        }

        // Bullets stack in the order they are added. The first three are always added, and the
        // fourth only when the license reports itself active.
        AddBullet(ResourceFormatter.Format(StringTable.Get(-908935429), Array.Empty<object>()));
        AddBullet(ResourceFormatter.Format(StringTable.Get(-908935461), Array.Empty<object>()));
        AddBullet(ResourceFormatter.Format(StringTable.Get(-908935884), Array.Empty<object>()));
        if (license.GetIsActive())
        {
            AddBullet(ResourceFormatter.Format(StringTable.Get(-908935918), Array.Empty<object>()));
        }
    }

    protected internal override void ApplyFonts()
    {
        base.ApplyFonts();
        lblTitle.Font = GetContext().GetTitleFont();
        lblReason.Font = AppContext.GetBoldFont();
    }

    void AddBullet(string text)
    {
        ShadowLabel label = new ShadowLabel
        {
            Image = ImageResources.GetImage07(),
            BackColor = Color.Transparent,
            ForeColor = GetThemeColor(Color.White, StringTable.Get(-908942081), Array.Empty<string>()),
            AutoSize = true,
            Text = text,
            TextAlign = ContentAlignment.TopLeft,
            TextOffset = new Point(0, -1)
        };
        // x is 16 and y is the caption bottom plus the running offset. With the designer layout
        // the caption bottom is 50 + 151 = 201, so the first bullet sits at y 201. The width limit
        // is 514 - 62 = 452.
        label.SetBounds(16, lblCaption.Bottom + bulletOffset, pnlContent.Width - 62, 0);
        pnlContent.Controls.Add(label);
        // An auto-sized label wider than the limit is switched to a fixed size. Its height is set
        // to twice its one-line height and its width is clamped to the limit, so the text gets two
        // lines.
        if (label.Width > pnlContent.Width - 62)
        {
            int height = label.Height;
            label.AutoSize = false;
            label.Height = height * 2;
            label.Width = pnlContent.Width - 62;
        }

        // For example, a label 17 pixels high moves the next bullet down by 21.
        bulletOffset += label.Height + 4;
    }
}
