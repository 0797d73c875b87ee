/*
 * Panel inside an owner dialog that shows an image for the owner's yax value or, when there is
 * none, a formatted label, and that manages a close button. __n99553ddac551acc93c318dd2 creates
 * the button and makes it both the accept and the cancel button. When owner.yaz() is positive, it
 * disables the button and starts a one-second timer that counts down on the button text, then
 * re-enables the button and calls mdr(true). Clicking the button ends the dialog through mdy with
 * TaskOutcome.Success.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

internal sealed class TrialCountdownPanel : ConfigEntry
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Timer countdownTimer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int secondsLeft;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Button closeButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private IContainer components;

    public TrialCountdownPanel(cba owner)
      : base(owner)
    {
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // Child components are released only when disposing is true, and base.Dispose runs in both
        // cases.
        bool flag = disposing;
        if (flag)
        {
            bool flag2 = this.components != null;
            if (flag2)
            {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.Name = StringResolver.GetString(-436522492);
        this.DockPadding.All = 0;
        this.ResumeLayout(false);
    }

    protected internal override void OnPaint(Document document)
    {
        base.OnPaint(document);
        // The panel expects mdo() to return a cba, because owner is dereferenced directly. Each
        // call adds a new child control and leaves earlier ones in place.
        cba owner = this.mdo() as cba;
        Image image = xb.isk(owner.yax(), document);
        bool flag = image != null;
        if (flag)
        {
            dje_z4P9HPXJXPF84LVSAJSCBHFKFPATXUBXT42_ejd pictureBox = new dje_z4P9HPXJXPF84LVSAJSCBHFKFPATXUBXT42_ejd();
            pictureBox.SetBounds(0, 0, this.Width, this.Height);
            pictureBox.Image = image;
            pictureBox.BackColor = Color.Transparent;
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.Controls.Add(pictureBox);
        }
        else
        {
            StyledLabel label = new StyledLabel();
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = StringFormatter.mxk(StringResolver.GetString(-436522442), new object[]
            {
                owner.yax()
            });
            label.Dock = DockStyle.Fill;
            label.BackColor = Color.Transparent;
            this.Controls.Add(label);
        }
    }

    protected internal override void __n99553ddac551acc93c318dd2()
    {
        this.closeButton = this.mdt(StringResolver.GetString(-436522542));
        this.closeButton.Click += new EventHandler(this.OnCloseClick);
        this.mdf.AcceptButton = this.closeButton;
        this.mdf.CancelButton = this.closeButton;
        cba owner = this.mdo() as cba;
        bool flag = owner.yaz() > 0;
        if (flag)
        {
            // The Tick handler is attached only on the first call with a positive count. Later
            // calls reuse the timer and only reset the interval and the count, so the handler is
            // never attached twice.
            bool flag2 = this.countdownTimer == null;
            if (flag2)
            {
                this.countdownTimer = new Timer();
                this.countdownTimer.Tick += delegate (object sender, EventArgs e)
                {
                    // The count drops before it is tested. For example, a start of 3 shows 2 and
                    // then 1 on the button, and the third tick, about three seconds in, enables
                    // it.
                    this.secondsLeft--;
                    bool flag3 = this.secondsLeft > 0;
                    if (flag3)
                    {
                        this.closeButton.Text = string.Format(StringResolver.GetString(-436486799), StringFormatter.mxk(StringResolver.GetString(-436522553), Array.Empty<object>()), this.secondsLeft);
                    }
                    else
                    {
                        this.countdownTimer.Stop();
                        this.closeButton.Enabled = true;
                        this.closeButton.Text = StringFormatter.mxk(StringResolver.GetString(-436522553), Array.Empty<object>());
                        this.mdr(true);
                    }
                };
            }
            this.countdownTimer.Interval = 1000;
            this.secondsLeft = owner.yaz();
            this.countdownTimer.Start();
            // The button stays disabled and mdr(false) holds until the countdown ends. With a zero
            // or negative count neither step runs, and the button stays enabled.
            this.closeButton.Enabled = false;
            this.mdr(false);
        }
    }

    private void OnCloseClick(object sender, EventArgs e)
    {
        this.mdy(TaskOutcome.Success);
    }
}
