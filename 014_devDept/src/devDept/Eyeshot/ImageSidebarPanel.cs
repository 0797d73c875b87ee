/*
 * Lays out a gradient sidebar docked left, showing either a small or a large image, with a content
 * panel filling the rest. NameEditPanel extends it with a name input. Images set before the window
 * handle exists are held as pending values and applied in OnHandleCreated. ApplyTheme takes
 * colours and images from HostContext lookups and picks an image from imageKey only when no caller
 * has supplied one. NameEditPanel fills its field from values shared by all StoredLicense items.
 * It accepts the trimmed text only when the provider's result confirms it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


#pragma warning disable 1591


namespace devDept.Eyeshot
{
    /// <summary>
    /// The two image boxes are kept exclusive: while the large box is visible, the small one is
    /// hidden.
    /// </summary>
    internal class ImageSidebarPanel : BasePanel
    {
        /// <summary>
        /// Protected so that subclasses reposition Sidebar and put their controls into Content.
        /// </summary>
        protected GradientPanel Sidebar;
        protected dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd Content;
        private System.Windows.Forms.PictureBox smallImageBox;
        private PictureWidget largeImageBox;
        private GradientPanel separator;
        /// <summary>
        /// Set instead of the boxes while no handle exists; the getters return them until the
        /// handle is created.
        /// </summary>
        private System.Drawing.Image pendingSmallImage;
        private System.Drawing.Image pendingLargeImage;
        /// <summary>
        /// True only while the current image was chosen by ApplyTheme. Each SetSmallImage or
        /// SetLargeImage clears it, so a caller's image is not replaced on the next theme pass.
        /// </summary>
        private System.Boolean defaultImageLoaded;
        /// <summary>
        /// A comma-separated key list. ApplyTheme splits it and looks an image up by its first key.
        /// </summary>
        private System.String imageKey = StringTable.cyu(1542176882);

        /// <summary>
        /// The Paint handler is attached after InitializeComponent because Sidebar does not exist
        /// before it.
        /// </summary>
        protected ImageSidebarPanel(LicenseItem owner) : base(owner)
        {
            this.DockPadding.All = 0;

            this.InitializeComponent();

            this.Sidebar.BackgroundImageLayout = ImageLayout.None;
            this.Content.BackgroundImageLayout = ImageLayout.None;

            this.Sidebar.SetAbsoluteImage(true);

            this.Sidebar.Paint += new PaintEventHandler(this.OnSidebarPaint);
        }

        /// <summary>
        /// Design-time only: at run time the chained constructor has already run before
        /// NotSupportedException is thrown.
        /// </summary>
        private ImageSidebarPanel() : this(null)
        {
            if (System.ComponentModel.LicenseManager.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime)
            {
                throw new System.NotSupportedException(StringTable.cyu(1542176864));
            }
        }

        private void OnSidebarPaint(System.Object sender, PaintEventArgs e)
        {
            if (this.DesignMode)
            {
                // The strip is 170 pixels wide, the sidebar's width, and 21 pixels high along its
                // bottom edge.
                e.Graphics.FillRectangle(Brushes.Black, new System.Drawing.Rectangle(0, this.Height - 21, 170, 21));
            }
        }

        /// <summary>
        /// Docking is laid out from the last control in a Controls collection to the first.
        /// Sidebar, added after Content, claims the left edge before Content fills what is left.
        /// Inside the sidebar, separator is a 1-pixel strip docked right.
        /// </summary>
        private void InitializeComponent()
        {
            this.Sidebar = new GradientPanel();
            this.largeImageBox = new PictureWidget();
            this.smallImageBox = new System.Windows.Forms.PictureBox();
            this.separator = new GradientPanel();
            this.Content = new ImageSidebarPanel.ContentPanel();
            this.Sidebar.SuspendLayout();
            this.SuspendLayout();

            this.Sidebar.SetGradientColor(System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(91)))), ((System.Int32)(((System.Byte)(151)))), ((System.Int32)(((System.Byte)(226))))));
            this.Sidebar.Controls.Add(this.largeImageBox);
            this.Sidebar.Controls.Add(this.smallImageBox);
            this.Sidebar.Controls.Add(this.separator);
            this.Sidebar.Dock = DockStyle.Left;
            this.Sidebar.SetGradientOffset(new System.Drawing.Point(0, 30));
            this.Sidebar.SetGradientScale(new System.Drawing.Point(200, 75));
            this.Sidebar.SetGradientStyle((dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd)2);
            this.Sidebar.SetImage(null);
            this.Sidebar.SetImageOffset(new System.Drawing.Point(15, 45));
            this.Sidebar.Location = new System.Drawing.Point(8, 8);
            this.Sidebar.Name = StringTable.cyu(1542176977);
            this.Sidebar.Size = new System.Drawing.Size(170, 405);
            this.Sidebar.TabIndex = 1;

            this.largeImageBox.BackColor = System.Drawing.Color.Transparent;
            this.largeImageBox.Location = new System.Drawing.Point(20, 20);
            this.largeImageBox.Name = StringTable.cyu(1542176961);
            this.largeImageBox.rcs(false);
            this.largeImageBox.Size = new System.Drawing.Size(130, 115);
            this.largeImageBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.largeImageBox.TabIndex = 3;
            this.largeImageBox.TabStop = false;
            this.largeImageBox.Visible = false;

            this.smallImageBox.BackColor = System.Drawing.Color.Transparent;
            this.smallImageBox.Location = new System.Drawing.Point(92, 30);
            this.smallImageBox.Name = StringTable.cyu(1542149956);
            this.smallImageBox.Size = new System.Drawing.Size(48, 48);
            this.smallImageBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;

            this.smallImageBox.TabIndex = 1;
            this.smallImageBox.TabStop = false;
            this.smallImageBox.Visible = false;

            this.separator.SetGradientColor(System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(233)))), ((System.Int32)(((System.Byte)(253)))), ((System.Int32)(((System.Byte)(255))))));
            this.separator.Dock = DockStyle.Right;
            this.separator.SetGradientAngle(90F);
            this.separator.SetGradientOffset(new System.Drawing.Point(0, 25));
            this.separator.SetGradientScale(new System.Drawing.Point(100, 75));
            this.separator.SetGradientStyle((dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd)1);
            this.separator.SetImage(null);
            this.separator.SetImageOffset(new System.Drawing.Point(0, 0));
            this.separator.Location = new System.Drawing.Point(169, 0);
            this.separator.Name = StringTable.cyu(1542177021);
            this.separator.Size = new System.Drawing.Size(1, 405);
            this.separator.TabIndex = 0;

            this.Content.Dock = DockStyle.Fill;
            this.Content.Location = new System.Drawing.Point(178, 8);
            this.Content.Name = StringTable.cyu(1542176993);
            this.Content.Size = new System.Drawing.Size(498, 405);
            this.Content.TabIndex = 0;

            this.Controls.Add(this.Content);
            this.Controls.Add(this.Sidebar);

            this.Name = StringTable.cyu(1542176913);
            this.Size = new System.Drawing.Size(684, 421);
            this.Sidebar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public System.Drawing.Image GetSmallImage()
        {
            if (!this.IsHandleCreated)
            {
                return this.pendingSmallImage;
            }
            else
            {
                return this.smallImageBox.Image;
            }
        }

        /// <summary>
        /// A non-null small image clears and hides the large image, so the image set last wins. A
        /// null small image leaves the large one untouched.
        /// </summary>
        public void SetSmallImage(System.Drawing.Image image)
        {
            if (this.IsHandleCreated)
            {
                this.smallImageBox.Image = this.dip().flc(image, this.smallImageBox.Image);
                if (image != null)
                {
                    this.largeImageBox.Visible = false;
                    this.largeImageBox.Image = this.dip().flc(null, this.largeImageBox.Image);
                }
                this.smallImageBox.Visible = !this.largeImageBox.Visible && this.smallImageBox.Image != null;
            }
            else
            {
                // Without a handle, only the pending value changes and the boxes keep their
                // images.
                this.pendingSmallImage = image;
            }
            this.defaultImageLoaded = false;
        }

        public System.Drawing.Image GetLargeImage()
        {
            if (!this.IsHandleCreated)
            {
                return this.pendingLargeImage;
            }
            else
            {
                return this.largeImageBox.Image;
            }
        }

        /// <summary>
        /// Visibility follows whether the image is non-null. The small image is kept, so clearing
        /// the large image brings back a small image set earlier.
        /// </summary>
        public void SetLargeImage(System.Drawing.Image image)
        {
            if (this.IsHandleCreated)
            {
                this.largeImageBox.Image = this.dip().flc(image, this.largeImageBox.Image);
                this.largeImageBox.Visible = image != null;
                this.smallImageBox.Visible = !largeImageBox.Visible && smallImageBox.Image != null;
            }
            else
            {
                this.pendingLargeImage = image;
            }
            this.defaultImageLoaded = false;
        }

        public System.String GetImageKey()
        {
            return this.imageKey;
        }

        public void SetImageKey(System.String key)
        {
            this.imageKey = key;
        }

        /// <summary>
        /// Pending images are applied small first, then large. When both are set, SetSmallImage
        /// clears the large box, SetLargeImage then shows the large image, and the small image ends
        /// up hidden.
        /// </summary>
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);

            if (this.pendingSmallImage != this.smallImageBox.Image)
            {
                this.SetSmallImage(this.pendingSmallImage);
            }
            if (this.pendingLargeImage != this.largeImageBox.Image)
            {
                this.SetLargeImage(this.pendingLargeImage);
            }
            // Small visibility is recomputed from pendingSmallImage, not from the box's image.
            this.smallImageBox.Visible = !this.largeImageBox.Visible && this.pendingSmallImage != null;
        }

        protected internal override void ApplyTheme()
        {
            base.ApplyTheme();

            this.Sidebar.BackColor = HostContext.fjr().sdt()[StringTable.cyu(1542176977), new System.String[] { StringTable.cyu(1542146974), StringTable.cyu(1542146954) }];
            this.Sidebar.SetGradientColor(HostContext.fjr().sdt()[StringTable.cyu(1542176902), new System.String[] { StringTable.cyu(1542150339) }]);

            this.separator.SetGradientColor(HostContext.fjr().sdt()[StringTable.cyu(1542176945), new System.String[] { StringTable.cyu(1542146227) }]);

            this.separator.BackColor = HostContext.fjr().sdt()[StringTable.cyu(1542146184), new System.String[] { StringTable.cyu(1542176977), StringTable.cyu(1542146974), StringTable.cyu(1542146954) }];

            System.Drawing.Bitmap watermark = HostContext.fjr().sdo()[StringTable.cyu(1542147014)];

            // With a watermark, it becomes the sidebar background and the separator is hidden;
            // without one, the separator shows.
            if (watermark == null)
            {
                this.separator.Visible = true;
                this.Sidebar.BackgroundImage = null;
            }
            else
            {
                this.separator.Visible = false;
                this.Sidebar.BackgroundImage = this.dip().flc(watermark, this.Sidebar.BackgroundImage);
            }

            this.Sidebar.SetImage(this.dip().flc(HostContext.fjr().sdo()[StringTable.cyu(1542176932)], this.Sidebar.GetImage()));

            // A default is chosen when the current image came from this method, or when no image
            // exists, either shown or pending.
            if (this.defaultImageLoaded || this.largeImageBox.Image == null && this.smallImageBox.Image == null && this.pendingLargeImage == null && this.pendingSmallImage == null)
            {
                if (this.imageKey != null)
                {
                    System.String[] keys = this.imageKey.Split(new System.Char[]
                    {
                        ','
                    });
                    // The lookup gets the first key and the whole key array. An image wider or
                    // taller than 48 pixels goes to the large box, and anything within 48×48 to
                    // the small one. Example: a 64×32 image is over 48 in width, so it goes to the
                    // large box.
                    System.Drawing.Image image = HostContext.fjr().sdo()[keys[0], keys];
                    if (image != null)
                    {
                        if (image.Width > 48 || image.Height > 48)
                        {
                            this.SetLargeImage(image);
                        }
                        else
                        {
                            this.SetSmallImage(image);
                        }
                    }
                    else
                    {
                        // When the lookup finds nothing, each key picks one of three built-in
                        // images. The loop stops at the first key that leaves a small image.
                        // GetSmallImage also reports the pending value, so this holds before the
                        // handle exists too.
                        for (System.Int32 i = 0; i < keys.Length; i++)
                        {
                            if (keys[i] == StringTable.cyu(1542177108))
                            {
                                this.SetSmallImage(ImageResources2.erx());
                            }
                            else if (keys[i] == StringTable.cyu(1542177150))
                            {
                                this.SetSmallImage(ImageResources2.erz());
                            }
                            else
                            {
                                this.SetSmallImage(ImageResources2.ery());
                            }
                            if (this.GetSmallImage() != null)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    this.SetSmallImage(ImageResources2.ery());
                }
                // Set after the Set calls, because they clear the flag.
                this.defaultImageLoaded = true;
            }
        }

        /// <summary>
        /// Paints through the parent's div on a Graphics shifted by -Left and -Top. With Left =
        /// 178, a point the parent draws at x = 178 lands at x = 0 here. The saved state is
        /// restored so later painting is not shifted.
        /// </summary>
        private sealed class ContentPanel : dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd
        {
            public ContentPanel()
            {
            }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                BasePanel parentPanel = this.Parent as BasePanel;

                if (parentPanel != null)
                {
                    System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();

                    e.Graphics.TranslateTransform((System.Single)(-this.Left), (System.Single)(-this.Top));

                    parentPanel.div(e);

                    e.Graphics.Restore(state);
                }
                else
                {
                    base.OnPaint(e);
                }
            }
        }
    }
}

namespace devDept.Eyeshot
{
    /// <summary>
    /// Holds the item container and provider, and finishes the panel through djb with Success or
    /// Failure.
    /// </summary>
    internal sealed class NameEditPanel : ImageSidebarPanel
    {
        private ItemProvider provider;
        private System.Windows.Forms.Button acceptButton;

        private TextLabel titleLabel;
        private ContainerPanel inputPanel;
        private dje_z2G7SS42WJ3GT4X9XWV2UTR3NERRMTH4QFZ_ejd nameField;
        private EditBox nameCaption;
        private TextLabel descriptionLabel;

        private ItemContainer container;

        /// <summary>
        /// The base receives a null owner, and both arguments pass through ArgumentGuard.gpn before
        /// any control is built.
        /// </summary>
        public NameEditPanel(ItemContainer container, ItemProvider provider) : base(null)
        {
            ArgumentGuard.gpn(container, StringTable.cyu(1542140784));
            ArgumentGuard.gpn(provider, StringTable.cyu(1542182029));

            this.InitializeComponent();

            this.provider = provider;

            this.container = container;
        }

        protected override void Dispose(System.Boolean disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sidebar and Content already exist from the base constructor's InitializeComponent and
        /// are only resized here. inputPanel is anchored to the bottom and left.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new TextLabel();
            this.inputPanel = new ContainerPanel();
            this.nameCaption = new EditBox();
            this.nameField = new dje_z2G7SS42WJ3GT4X9XWV2UTR3NERRMTH4QFZ_ejd();
            this.descriptionLabel = new TextLabel();
            this.Content.SuspendLayout();
            this.inputPanel.SuspendLayout();
            this.SuspendLayout();

            this.Sidebar.Location = new System.Drawing.Point(0, 0);
            this.Sidebar.Size = new System.Drawing.Size(170, 421);
            this.Sidebar.TabIndex = 0;

            this.Content.Controls.Add(this.descriptionLabel);
            this.Content.Controls.Add(this.inputPanel);
            this.Content.Controls.Add(this.titleLabel);
            this.Content.Location = new System.Drawing.Point(170, 0);
            this.Content.Size = new System.Drawing.Size(514, 421);

            this.titleLabel.Location = new System.Drawing.Point(14, 16);
            this.titleLabel.Name = StringTable.cyu(1542182069);
            this.titleLabel.Size = new System.Drawing.Size(482, 34);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = StringTable.cyu(1542182233);
            this.titleLabel.rdi(new System.String[] { StringTable.cyu(1542155401), StringTable.cyu(1542155442) });

            this.inputPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.inputPanel.BackColor = System.Drawing.Color.Transparent;
            this.inputPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.inputPanel.Controls.Add(this.nameCaption);
            this.inputPanel.Controls.Add(this.nameField);
            this.inputPanel.Location = new System.Drawing.Point(13, 132);
            this.inputPanel.Name = StringTable.cyu(1542182208);
            this.inputPanel.SetPaintParentBackground(true);
            this.inputPanel.Size = new System.Drawing.Size(488, 90);
            this.inputPanel.TabIndex = 0;

            this.nameCaption.AutoSize = true;
            this.nameCaption.Location = new System.Drawing.Point(15, 15);
            this.nameCaption.Name = StringTable.cyu(1542182260);
            this.nameCaption.Size = new System.Drawing.Size(147, 15);
            this.nameCaption.TabIndex = 1;
            this.nameCaption.Text = StringTable.cyu(1542182168);
            this.nameCaption.rdk((dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)1);

            this.nameField.rcj(null);
            this.nameField.Location = new System.Drawing.Point(15, 37);
            this.nameField.rjk(null);
            this.nameField.Name = StringTable.cyu(1542156998);
            this.nameField.rje(null);
            this.nameField.Size = new System.Drawing.Size(458, 23);
            this.nameField.TabIndex = 0;

            this.descriptionLabel.Location = new System.Drawing.Point(16, 49);
            this.descriptionLabel.Name = StringTable.cyu(1542182203);
            this.descriptionLabel.Size = new System.Drawing.Size(482, 80);
            this.descriptionLabel.TabIndex = 13;
            this.descriptionLabel.Text = StringTable.cyu(1542182188);
            this.descriptionLabel.rdk((dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd)2);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Name = StringTable.cyu(1542182356);
            this.Content.ResumeLayout(false);
            this.inputPanel.ResumeLayout(false);
            this.inputPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        public ItemContainer GetContainer()
        {
            return this.container;
        }

        /// <summary>
        /// commonKind and commonValue survive only if every stored item yields the same rvp() and
        /// skh() values. The first mismatch in either clears both and ends the loop, and no items
        /// leaves both null. A null value counts as not set yet, so the next item's value is taken.
        /// </summary>
        protected internal override void LoadItemData(ValidationContext context)
        {
            base.LoadItemData(context);

            if (this.provider.gef() != null)
            {
                this.SetLargeImage(ExceptionDetailsFormatter.frz(this.provider.gef(), context));
            }

            System.String commonValue = null;
            System.String commonKind = null;

            foreach (LicenseItem item in this.container.rxl().scc(typeof (StoredLicense), true))
            {
                StoredLicense license = (StoredLicense)item;

                if (commonKind == null)
                {
                    commonKind = license.skl().rvp();
                }
                else if (commonKind != license.skl().rvp())
                {
                    commonKind = null;
                    commonValue = null;
                    break;
                }
                if (commonValue == null)
                {
                    commonValue = license.skh();
                }
                else if (commonValue != license.skh())
                {
                    commonKind = null;
                    commonValue = null;
                    break;
                }
            }

            this.nameField.rjk(commonValue);
            this.nameField.rcj(commonKind);

            // Example: a 45-character value gets size 10, while a null or shorter value gets 14.
            this.nameField.Font = new System.Drawing.Font(StringTable.cyu(1542136395), (commonValue == null || commonValue.Length < 41) ? 14 : 10);

            this.nameField.rjr(true);

            // Any exception from reading the saved text is swallowed, leaving the field as set
            // above.
            try
            {
                this.nameField.Text = context.ece().eog()[StringTable.cyu(1542187554)];
            }
            catch
            {
            }
        }

        protected internal override void CreateDialogButtons()
        {
            // Each button is created through diw and registered with HostContext as its cancel or
            // accept button.
            System.Windows.Forms.Button cancelButton = this.diw(StringTable.cyu(1542156786), 30);

            cancelButton.Click += new System.EventHandler(OnCancelClick);
            HostContext.CancelButton = cancelButton;

            this.acceptButton = this.diw(StringTable.cyu(1542133662), 30);

            this.acceptButton.Click += new System.EventHandler(OnAcceptClick);
            HostContext.AcceptButton = this.acceptButton;
        }

        /// <summary>
        /// The trimmed text is written back before checking. Empty text shows a message, refocuses
        /// the field and stops. Otherwise the text is accepted only if provider.gey returns an item
        /// and its skr call returns true. The text is then stored and the panel ends with Success.
        /// Any other result shows an error and keeps the panel open.
        /// </summary>
        protected void SubmitInput()
        {
            this.nameField.Text = this.nameField.Text.Trim();

            if (this.nameField.Text.Length == 0)
            {
                this.djg(MessageFormatter.gqd(StringTable.cyu(1542132784), new object[]
                {
                    MessageFormatter.gqd(StringTable.cyu(1542182395), new System.Object[]
                {})
                }), null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

                this.nameField.Select();
                return;
            }
            StoredLicense license = this.provider.gey(HostContext.fjq(), this.container, this.nameField.Text);

            if (license != null && license.skr(HostContext.fjq(), this.nameField.Text))
            {
                HostContext.fjq().ece().eog()[StringTable.cyu(1542132189)] = this.nameField.Text;

                this.djb(ResultCode.Success);
                return;
            }

            this.djg(MessageFormatter.gqd(StringTable.cyu(1542132851), new System.Object[]
            {}), null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

        private void OnAcceptClick(System.Object sender, System.EventArgs e)
        {
            this.SubmitInput();
        }

        private void OnCancelClick(System.Object sender, System.EventArgs e)
        {
            this.djb(ResultCode.Failure);
        }

        protected internal override void OnActivated(System.Boolean activated)
        {
            base.OnActivated(activated);

            // Moves focus to the next tab-stop control after inputPanel, searching nested controls
            // and wrapping around.
            this.SelectNextControl(this.inputPanel, true, true, true, true);

            if (activated)
            {
                this.FillDefaultName();
            }
        }

        /// <summary>
        /// Runs from both OnActivated and OnReady but writes only into an empty field, so existing
        /// text is kept. An ArgumentOutOfRangeException from setting the text is swallowed.
        /// </summary>
        private void FillDefaultName()
        {
            if (this.nameField.Text.Length != 0)
            {
                return;
            }

            System.String defaultName = this.dip().fjq().eff();

            if (defaultName != null)
            {
                try
                {
                    this.nameField.Text = defaultName;
                }
                catch (System.ArgumentOutOfRangeException)
                {
                }
            }
        }

        protected internal override void OnReady()
        {
            base.OnReady();

            this.FillDefaultName();
        }

        protected internal override void ApplyTheme()
        {
            base.ApplyTheme();

            this.titleLabel.Font = this.dip().fjx();
        }
    }
}
