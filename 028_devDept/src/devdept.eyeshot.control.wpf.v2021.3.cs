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
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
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
            // Only this control is invalidated, while InheritParentBackground also invalidates
            // children, because nested transparent children paint through this one.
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
            this.Invalidate(true);
        }
    }

    protected override void OnCreateControl()
    {
        base.OnCreateControl();

        // On a runtime with major version below 2, transparency uses BackColor.Transparent and the
        // flag is cleared, so OnPaintBackground uses the base painting from then on.
        if (A_TransparentMode && System.Environment.Version.Major < 2)
        {
            this.BackColor = System.Drawing.Color.Transparent;
            A_TransparentMode = false;
        }
    }

    /// <summary>
    /// Copies the part of BackgroundImage that lies behind this panel, so the panel looks
    /// see-through when the image is also the background of an ancestor up to the form.
    /// </summary>
    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pEvent)
    {
        if (BackgroundImage != null && A_WPFBack)
        {
            // Offsets add up the panel's own position and each parent's Left/Top until the
            // enclosing Form. The Form's own position is not added, because the image is taken to
            // be in form client coordinates.
            int locOffsetX = Left;
            int locOffsetY = Top;
            for (System.Windows.Forms.Control locControl = Parent; locControl != null && !(locControl is System.Windows.Forms.Form); locControl = locControl.Parent)
            {
                locOffsetX += locControl.Left;
                locOffsetY += locControl.Top;
            }

            // The source rectangle is the panel's area in image pixels, for example an offset of
            // (30, 40) with a size of 100x50 copies image pixels 30..129 by 40..89 to (0,0).
            pEvent.Graphics.DrawImage(BackgroundImage, 0, 0, new System.Drawing.Rectangle(locOffsetX, locOffsetY, Width, Height), System.Drawing.GraphicsUnit.Pixel);
        }
        else if(A_TransparentMode)
        {
            // Transparent mode hands painting to the parent, shifted so the parent's pixels behind
            // this control land at (0,0). Other parents fall back to the normal background.
            if (Parent is A_MyTransparentCtrl)
                ((A_MyTransparentCtrl)Parent).PaintChildBackground(pEvent, this);
            else if (Parent is ConfigEntry)
            {
                // The graphics state is saved and restored around the shift, so later painting of
                // this control is not offset.
                System.Drawing.Drawing2D.GraphicsState state = pEvent.Graphics.Save();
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

    /// <summary>
    /// Paints this control's background and content into a child's PaintEventArgs, shifted by the
    /// child's location. This can recurse up a chain of nested transparent panels.
    /// </summary>
    public void PaintChildBackground(System.Windows.Forms.PaintEventArgs pEvent, System.Windows.Forms.Control pCtl)
    {
        System.Drawing.Drawing2D.GraphicsState state = pEvent.Graphics.Save();
        pEvent.Graphics.TranslateTransform(-pCtl.Left, -pCtl.Top);
        OnPaintBackground(pEvent);            
        OnPaint(pEvent);

        pEvent.Graphics.Restore(state);
    }
}

[Serializable()]
internal sealed class DelimitedStringList : ItemListBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool validatePaths;
    public DelimitedStringList()
    {
        SetValidatePaths(true);
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly String[] DefaultKeys =
    {
    StringResolver.GetString(-436524046), StringResolver.GetString(-436524033)
    };

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly String[] ExtendedKeys =
    {
    StringResolver.GetString(-436524046), StringResolver.GetString(-436491736), StringResolver.GetString(-436485584), StringResolver.GetString(-436524033), StringResolver.GetString(-436519088), StringResolver.GetString(-436524053)
    };

    [IndexerName("StringValue")]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string this[int ndx]
    {
        get { return GetList()[ndx] as string; }
        set { GetList()[ndx] = value; }
    }

    public bool GetValidatePaths()
    {
        return validatePaths;
    }

    public void SetValidatePaths(bool validatePaths)
    {
        this.validatePaths = validatePaths;
    }

    /// <summary>
    /// When path validation is on, every value set through the base list is checked before it is
    /// stored. Validation is on from construction onward.
    /// </summary>
    protected override void ApplyEntry(CollectionChangeArgs args)
    {
        string str = args.GetValue() as string;

        if (GetValidatePaths())
            PathValidator.Validate(str, true);

        base.ApplyEntry(args);
    }

    public int AddValue(string value)
    {
        return GetList().Add(value);
    }

    public void AddValues(string[] value)
    {
        if (value == null)
        {
            return;
        }

        foreach (string item in value)
        {
            AddValue(item);
        }
    }

    /// <summary>
    /// Empty or whitespace-only segments are skipped, but the kept segments are not trimmed, so "
    /// a" is stored with its leading space.
    /// </summary>
    public void AddDelimited(string delimitedStr)
    {
        if (delimitedStr == null || delimitedStr.Length == 0)
        {
            return;
        }

        String[] pairs = delimitedStr.Split(new char[] { '|' });
        foreach (string pair in pairs)
        {
            if (pair.Trim().Length == 0)
            {
                continue;
            }

            AddValue(pair);
        }
    }

    public void AddValues(DelimitedStringList value)
    {
        if (value == null)
        {
            return;
        }

        foreach (string item in value)
        {
            AddValue(item);
        }
    }

    public void InsertValue(int index, string value)
    {
        GetList().Insert(index, value);
    }

    public void RemoveValue(string value)
    {
        GetList().Remove(value);
    }

    public void CopyValuesTo(string[] array, int index)
    {
        GetList().CopyTo(array, index);
    }

    public int IndexOfValue(string value)
    {
        return GetList().IndexOf(value);
    }

    public bool ContainsValue(string value)
    {
        return GetList().Contains(value);
    }

    /// <summary>
    /// Returns null rather than "" for an empty list, so it round-trips with Parse, which returns
    /// null for empty input. Values that contain '|' would split into several items on a later
    /// Parse.
    /// </summary>
    public string ToDelimitedString()
    {
        if (Count == 0)
        {
            return null;
        }

        StringBuilder builder = new StringBuilder();
        foreach (string item in this)
        {
            if (builder.Length > 0)
            {
                builder.Append('|');
            }
            builder.Append(item);
        }

        return builder.ToString();
    }

    public static DelimitedStringList Parse(string str)
    {
        if (str == null || str.Length == 0)
        {
            return null;
        }

        // Unlike AddDelimited, this trims each segment. It validates before the empty check, so
        // blank segments are validated too. For example "a| b ||" gives ["a","b"].
        string[] strings = str.Split(new char[] { '|' });
        DelimitedStringList list = new DelimitedStringList();
        foreach (string item in strings)
        {
            string temp = item.Trim();
            PathValidator.Validate(temp, true);
            if (temp.Length == 0)
            {
                continue;
            }
            list.AddValue(temp);
        }
        // A list that would be empty is reported as null, so callers never receive an empty
        // instance from Parse.
        if(list.Count == 0)
        {
            return null;
        }
        return list;
    }
    public override string ToString()
    {
        return ToDelimitedString();
    }
}
