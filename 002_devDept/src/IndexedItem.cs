using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.IO;
using ContentAlignment = System.Drawing.ContentAlignment;

/// <summary>
/// Index starts at -1 until SetIndex assigns one.
/// </summary>
internal abstract class IndexedItem
{
    private int index = -1;

    protected IndexedItem()
    {
    }

    public int GetIndex() => this.index;

    public void SetIndex(int value) => this.index = value;
}
