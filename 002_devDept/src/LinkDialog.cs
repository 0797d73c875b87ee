/*
 * Dialog view that shows a title text filling the panel, a close button and, when an issue link is
 * given, a clickable label for that link. The constructor stores the link and the text.
 * OnUnsupported later adds the buttons and labels and wires their click handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

sealed class LinkDialog : ViewControl
{
    IContainer components;
    TextHostControl textHost;
    Uri issueUri;

    #region public LinkDialog(String title, Uri issueUri)

    /// <summary>
    /// The title must be non-null, but issueUri may be null, in which case no link label is shown.
    /// Padding of 8 on each side and 32 at the bottom keeps the filled text host off the lower
    /// edge.
    /// </summary>
    public LinkDialog(String title, Uri issueUri)
        : base(null)
    {
        ArgumentGuard.NotNull(title, "the window's title string cannot be null");
        InitializeComponent();

        this.DockPadding.All = 8;
        this.DockPadding.Bottom = 32;
        this.issueUri = issueUri;
        textHost.Text = title;
    }

    #endregion

    #region protected override void Dispose(bool disposing)

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region void InitializeComponent()

    void InitializeComponent()
    {
        this.textHost = new TextHostControl();
        this.SuspendLayout();

        this.textHost.BackColor = Color.Transparent;
        this.textHost.Dock = DockStyle.Fill;
        this.textHost.Location = new Point(8, 8);
        this.textHost.Name = nameof(textHost);
        this.textHost.Size = new Size(674, 381);
        this.textHost.TabIndex = 0;

        this.Controls.Add(this.textHost);
        this.Name = nameof(LinkDialog);

        this.ResumeLayout(false);
    }

    #endregion

    #region protected internal override void OnUnsupported()

    /// <summary>
    /// When a link is clicked and SupportUtilities counts its Url as an absolute resource URI, a
    /// nested LinkDialog opens, titled with that Url and with no link of its own. Any other Url
    /// goes to ClipboardHelper.OpenLink. The close button reports ResultCode.Success and is made
    /// both the accept and the cancel button of the context.
    /// </summary>
    protected internal override void OnUnsupported()
    {
        Button closeButton = CreateButton("Ţţŧŝş");
        closeButton.Click += (sender, e) => {
            RequestAction(ResultCode.Success);
        };

        if (issueUri != null)
        {
            var linkLabel = CreateLabel(issueUri.ToString(), issueUri.ToString(), ImageResources.GetImage18());
            linkLabel.Click += (sender, e) => {
                ImageLabel label = (ImageLabel)sender;

                if (SupportUtilities.IsAbsoluteResourceUri(label.Url))
                {
                    NavigateNext(new LinkDialog(label.Url, null), null);
                    return;
                }

                ClipboardHelper.OpenLink(label.Url, true);
            };
        }

        closeButton.Focus();
        Context.AcceptButton = closeButton;
        Context.CancelButton = closeButton;
    }

    #endregion

    #region protected internal override void ApplyTheme()

    protected internal override void ApplyTheme()
    {
        base.ApplyTheme();

        textHost.Font = Context.GetDialogFont();
        textHost.ForeColor = GetThemeColor(Color.White, "", Array.Empty<string>());
    }

    #endregion
}
