/*
 * A WinForms control that shows a string either in a ContentView child or in a TextLabel child,
 * and ExceptionDetailsFormatter.frx picks which one on each runtime Text assignment. Both children
 * are created on demand, docked to fill and left in Controls, so the setter only brings the chosen
 * one to the front. showingContent tells the getter which child to read. At design time the text
 * stays on the base class and OnPaint draws it itself, while WndProc and OnPaint together pass
 * WM_PRINT on to the content child.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

sealed class DualTextControl : Control
{
    ContentView contentView;
    Label textLabel;
    /// <summary>
    /// True after a runtime assignment went to contentView; both the getter and OnPaint read it.
    /// </summary>
    bool showingContent;
    /// <summary>
    /// Set by WndProc and cleared by the next OnPaint.
    /// </summary>
    bool printPending;

    public DualTextControl()
    {
        this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
    }

    /// <summary>
    /// Base disposal runs first, then both children are released whatever disp is, and the fields
    /// are nulled so that the getter falls through to null; any exception from disposing
    /// contentView is discarded.
    /// </summary>
    protected override void Dispose(bool disp)
    {
        base.Dispose(disp);

        if (contentView != null)
        {
            try
            {
                contentView.Dispose();
                contentView = null;
            }
            catch
            {
            }
        }
        if (textLabel != null)
        {
            textLabel.Dispose();
            textLabel = null;
        }
    }

    public override string Text
    {
        get
        {
            // At run time the text comes from whichever child is active, and it is null until a
            // runtime assignment has created one.
            if (this.DesignMode)
            {
                return base.Text;
            }
            else if (showingContent && contentView != null)
            {
                return contentView.gns();
            }
            else if (textLabel != null)
            {
                return textLabel.Text;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if (this.DesignMode)
            {
                base.Text = value;
                this.Invalidate();
            }
            else
            {
                lock (this)
                {
                    // A ContentView created earlier is reused when frx is true again; a hidden
                    // child stays in Controls beneath the visible one.
                    if (ExceptionDetailsFormatter.frx(value))
                    {
                        if (!showingContent && (contentView == null))
                        {
                            contentView = new ContentView();
                            contentView.Dock = System.Windows.Forms.DockStyle.Fill;
                            this.Controls.Add(contentView);
                        }
                        showingContent = true;
                        contentView.BringToFront();
                        // The child receives the string form of fse's result, not value itself.
                        contentView.gnw(ExceptionDetailsFormatter.fse(value, ValidationContext.ect()).ToString());
                    }
                    else
                    {
                        EnsureTextLabel();
                        showingContent = false;
                        textLabel.BringToFront();
                        textLabel.Text = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Created once: BackColor, ForeColor and Font are copied now, and later only ForeColor and
    /// Font are passed on by the change overrides.
    /// </summary>
    void EnsureTextLabel()
    {
        if (textLabel == null)
        {
            textLabel = new TextLabel();
            textLabel.BackColor = this.BackColor;
            textLabel.ForeColor = this.ForeColor;
            textLabel.Font = this.Font;
            textLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(textLabel);
        }
    }

    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
        // This only flags the message before normal handling; the forwarding happens in OnPaint.
        if (m.Msg == 791) // WM_PRINT
        {
            printPending = true;
        }
        base.WndProc(ref m);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        if (printPending)
        {
            if (showingContent)
            {
                // The paint Graphics' device context goes to the content child in a message 791
                // send and is released straight after, because a Graphics cannot draw while its
                // HDC is held.
                IntPtr hDC = e.Graphics.GetHdc();

                NativeMethods2.gyy(contentView.Handle, 791, hDC, (IntPtr)(22));
                e.Graphics.ReleaseHdc(hDC);
            }
            // Cleared even when the label is active, so one WM_PRINT forwards at most once.
            printPending = false;
        }

        if (this.DesignMode)
        {
            // In design mode Text is base.Text; text for which frx is true shows as a fixed table
            // string, and other text is drawn wrapped to the client rectangle.
            if (ExceptionDetailsFormatter.frx(this.Text))
            {
                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                {
                    e.Graphics.DrawString(StringTable.cyu(1542140596), this.Font, brush, 0.0f, 0.0f, StringFormat.GenericDefault);
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                {
                    e.Graphics.DrawString(this.Text, this.Font, brush, new RectangleF(0.0f, 0.0f, this.Width, this.Height), StringFormat.GenericDefault);
                }
            }
        }
    }

    /// <summary>
    /// A label created later copies the color in EnsureTextLabel instead.
    /// </summary>
    protected override void OnForeColorChanged(EventArgs e)
    {
        if (textLabel != null)
        {
            textLabel.ForeColor = this.ForeColor;
        }
        base.OnForeColorChanged(e);
    }

    protected override void OnFontChanged(EventArgs e)
    {
        if (textLabel != null)
        {
            textLabel.Font = this.Font;
        }
        base.OnFontChanged(e);
    }
}
