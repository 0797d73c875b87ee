using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class WorkState
{
    private Viewport2 _context;
    private int _priority;
    private readonly Queue<ValueDictionary> _pendingItems = new Queue<ValueDictionary>();

    #region Property Methods

    /// <summary>
    /// Always returns null.
    /// </summary>
    public Drawable GetDrawable()
	{
	    return null;
	}

    public Viewport2 GetContext()
    {
        return _context;
    }

    public void SetContext(Viewport2 context)
    {
        _context = context;
    }

    public int GetPriority()
    {
        return _priority;
    }

    public void SetPriority(int priority)
    {
        _priority = priority;
    }

    public Queue<ValueDictionary> GetPendingItems()
    {
        return _pendingItems;
    }

    #endregion
}
