/*
 * A Panel that draws its background in one of two ways. It can draw the matching slice of a
 * background image, placed relative to the enclosing form. Or it can have the parent paint itself
 * underneath this control. ParentRelativeBackground and InheritParentBackground switch the modes
 * on, and OnPaintBackground picks between them. Nested instances chain through
 * PaintChildBackground, so each level paints in its own coordinates before the child draws on top.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[Serializable()]
internal class A_MyTransparentCtrl : System.Windows.Forms.Panel
{        
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool A_WPFBack;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool A_TransparentMode;

    public A_MyTransparentCtrl()
    {
        // Double buffering, with all painting done in WM_PAINT, keeps the replayed parent drawing
        // and this control's own drawing from flickering as separate passes.
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        // ImageLayout.None stops the base class from tiling or stretching the image; in
        // parent-relative mode the image is cut by offset in OnPaintBackground instead.
        BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
    }

    [ System.ComponentModel.DefaultValue(false)]
    [Category("Appearance")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool ParentRelativeBackground
    {
        get
        {
            return A_WPFBack;
        }
        set
        {
            A_WPFBack = value;
            this.Invalidate();
        }
    }

    [ DefaultValue(false)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool InheritParentBackground
    {
        get
        {
            return A_TransparentMode;
        }
        set
        {
            A_TransparentMode = value;
            // Invalidate(true) also repaints child controls, because a transparent child gets its
            // background from this control's painting.
            this.Invalidate(true);
        }
    }

    protected override void OnCreateControl()
    {
        base.OnCreateControl();

        // When the runtime's major version is below 2, the mode falls back to a Transparent
        // BackColor and the flag is cleared, so OnPaintBackground later takes the base path.
        if (A_TransparentMode && System.Environment.Version.Major < 2)
        {
            this.BackColor = System.Drawing.Color.Transparent;
            A_TransparentMode = false;
        }
    }

    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pEvent)
    {
        if (BackgroundImage != null && A_WPFBack)
        {
            // The offset sums Left/Top of this control and each ancestor below the first Form. For
            // example, a panel at Left 10 inside a container at Left 20 reads the image from x =
            // 30. The Form's own position is never added.
            int locOffsetX = Left;
            int locOffsetY = Top;
            for (System.Windows.Forms.Control locControl = Parent; locControl != null && !(locControl is System.Windows.Forms.Form); locControl = locControl.Parent)
            {
                locOffsetX += locControl.Left;
                locOffsetY += locControl.Top;
            }

            pEvent.Graphics.DrawImage(BackgroundImage, 0, 0, new System.Drawing.Rectangle(locOffsetX, locOffsetY, Width, Height), System.Drawing.GraphicsUnit.Pixel);
        }
        else if(A_TransparentMode)
        {
            // A transparent parent paints itself shifted by this control's position; if that
            // parent is also in transparent mode, its OnPaintBackground repeats the step one level
            // up.
            if (Parent is A_MyTransparentCtrl)
                ((A_MyTransparentCtrl)Parent).PaintChildBackground(pEvent, this);
            else if (Parent is ConfigEntry)
            {
                System.Drawing.Drawing2D.GraphicsState state = pEvent.Graphics.Save();
                // Shifting by -Left,-Top makes the parent's drawing land under this control.
                // Saving and restoring the state keeps the shift from leaking into this control's
                // own painting.
                pEvent.Graphics.TranslateTransform(-Left, -Top);
                ((ConfigEntry)Parent).MyPaint(pEvent);
                pEvent.Graphics.Restore(state);
            }
            else
                base.OnPaintBackground(pEvent);
        }
        else
        {
            base.OnPaintBackground(pEvent);
        }
    }

    public void PaintChildBackground(System.Windows.Forms.PaintEventArgs pEvent, System.Windows.Forms.Control pCtl)
    {
        System.Drawing.Drawing2D.GraphicsState state = pEvent.Graphics.Save();
        // Background goes before OnPaint so the parent's foreground ends up on top, matching what
        // would show through on screen.
        pEvent.Graphics.TranslateTransform(-pCtl.Left, -pCtl.Top);
        OnPaintBackground(pEvent);            
        OnPaint(pEvent);

        pEvent.Graphics.Restore(state);
    }
}

