/*
 * Shows a licence panel that displays an edition image, or translated text naming the edition if
 * no image loads. When the licence is not supported, it adds a close button that sets a Success
 * result and is both the accept and the cancel button. If the options give a positive quantity,
 * that button starts disabled and counts down that many seconds before it becomes enabled.
 * OnNotSupported must run before any timer tick, because the tick handler uses the button and
 * timer it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class CountdownPanel : ThemedUserControl
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Windows.Forms.Timer countdownTimer;

        /// <summary>
        /// Seconds left in the countdown. It is decremented before it is checked, so a quantity of
        /// 3 shows "(2)" and then "(1)", and the button becomes enabled on the third tick, after
        /// about three seconds.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int secondsRemaining;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Windows.Forms.Button closeButton;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The options passed to the base are read back later through GetModel and cast to
        /// LicenseOptions.
        /// </summary>
        public CountdownPanel(LicenseOptions settings) :
                base(settings)
        {

            this.InitializeComponent();
            return;
        }

        protected override void Dispose(bool disposing)
        {

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            return;
        }

        private void InitializeComponent()
        {

            this.SuspendLayout();
            this.Name = "fbbd14a1-5b05-49ab-bedf-d162049ae779";
            this.DockPadding.All = 0;
            this.ResumeLayout(false);
            return;
        }

        protected internal override void OnLoadRequested(LicenseSession validator)
        {
            base.OnLoadRequested(validator);
            LicenseOptions settings = (LicenseOptions)this.GetModel();
            // A null image selects the text label instead.
            System.Drawing.Image image = SecurityConfig.LoadImage(settings.GetEdition(), validator);
            if (image != null)
            {
                IconBox iconBox = new IconBox();
                // The image box covers the panel's size at load time, and CenterImage shows the
                // image unscaled in the middle.
                iconBox.SetBounds(0, 0, this.Width, this.Height);
                iconBox.Image = image;
                iconBox.BackColor = System.Drawing.Color.Transparent;
                iconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.Controls.Add(iconBox);
            }
            else
            {
                DropShadowLabel label = new DropShadowLabel();
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // The edition is passed as the format argument of the translated message.
                label.Text = Translator.Translate("8c630cc1-e7e4-45f3-b679-771a46fd71d6", new object[] { settings.GetEdition() });
                label.Dock = System.Windows.Forms.DockStyle.Fill;
                label.BackColor = System.Drawing.Color.Transparent;
                this.Controls.Add(label);
            }

            return;
        }

        protected internal override void OnNotSupported()
        {
            this.closeButton = this.CreateButton("e57c3df5-7340-4cae-8c83-d5c274117acb");
            this.closeButton.Click += new System.EventHandler(
                    delegate(object sender, System.EventArgs e)
                    {
                        this.SetAction(ResultCode.Success);
                    });
            this.Session.AcceptButton = this.closeButton;
            this.Session.CancelButton = this.closeButton;
            LicenseOptions settings = (LicenseOptions)this.GetModel();
            // A quantity of zero or less skips the countdown, so the button stays enabled from the
            // start.
            if (settings.GetQuantity() > 0)
            {
                // The timer is reused on later calls so that the Tick handler is attached only
                // once.
                if (this.countdownTimer == null)
                {
                    this.countdownTimer = new System.Windows.Forms.Timer();
                    this.countdownTimer.Tick += new System.EventHandler(this.OnCountdownTick);
                }

                this.countdownTimer.Interval = 1000;
                this.secondsRemaining = settings.GetQuantity();
                this.countdownTimer.Start();
                this.closeButton.Enabled = false;
                // The header stays hidden while counting and is shown again when the countdown
                // ends.
                this.SetHeaderShown(false);
            }

            return;
        }

        private void OnCountdownTick(object sender, System.EventArgs e)
        {

            this.secondsRemaining = this.secondsRemaining - 1;
            if (this.secondsRemaining > 0)
            {
                // The count goes before the translated label, as in "(2) label".
                this.closeButton.Text = string.Format("({1}) {0}", Translator.Translate("640aa0f9-3c73-4fc7-8fff-66663dc71a2d", new object[0]),
                        this.secondsRemaining);
            }
            else
            {
                // Stopping here keeps the count from going below zero and gives the button back
                // its plain label.
                this.countdownTimer.Stop();
                this.closeButton.Enabled = true;
                this.closeButton.Text = Translator.Translate("640aa0f9-3c73-4fc7-8fff-66663dc71a2d", new object[0]);
                this.SetHeaderShown(true);
            }

            return;
        }
    }
