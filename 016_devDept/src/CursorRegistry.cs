/*
 * Keeps two parallel sets of cursors for a workspace. The base dictionary maps each cursorType to
 * a WPF cursor, and a separate map, supplied through SetCursorMap, maps the same types to Windows
 * Forms cursors. LoadCursors builds the built-in cursors and fills the Forms map, and the Set
 * methods later replace entries from caller streams. Each stream-built cursor is wrapped in a
 * holder that owns a copy of the bytes; the holders are tracked in two lists, so a replaced cursor
 * can be released and all of them are freed at Dispose. The Forms side is touched only when
 * workspace.ijb() returns false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;

internal sealed class CursorRegistry : Dictionary<cursorType, System.Windows.Input.Cursor>, IDisposable
{
    /// <summary>
    /// The five cursors below are created by LoadCursors and disposed by Dispose. DefaultCursor is
    /// instead set by SetDefaultCursorFromStream, and its holder owns it.
    /// </summary>
    internal Cursor ZoomWindowCursor;
    internal Cursor ZoomCursor;
    internal Cursor PanCursor;
    internal Cursor RotateCursor;
    internal Cursor DefaultCursor;
    internal Cursor PickCursor;
    private Workspace workspace;
    // Custom Cursors
    private Dictionary<cursorType, Cursor> cursorMap = null;
    private List<WinFormsCursorHolder> formsCursors = new List<WinFormsCursorHolder>();
    private List<WpfCursorHolder> wpfCursors = new List<WpfCursorHolder>();

    /// <param name="workspace">The Workspace parent</param>
    public CursorRegistry(Workspace workspace)
    {
        this.workspace = workspace;
    }

    /// <summary>
    /// Disposes the loaded built-in cursors, then every tracked holder, which also disposes the
    /// cursor it wraps. The lists are left empty, so a second Dispose finds no holders to dispose
    /// again.
    /// </summary>
    public void Dispose()
    {
        if (ZoomWindowCursor != null) ZoomWindowCursor.Dispose();
        if (ZoomCursor != null) ZoomCursor.Dispose();
        if (PanCursor != null) PanCursor.Dispose();
        if (RotateCursor != null) RotateCursor.Dispose();
        if (PickCursor != null) PickCursor.Dispose();

        for (int i = 0; i < formsCursors.Count; i++) formsCursors[i].Dispose();
        formsCursors.Clear();

        for (int i = 0; i < wpfCursors.Count; i++) wpfCursors[i].Dispose();
        wpfCursors.Clear();
    }

    /// <summary>
    /// Returns null until SetCursorMap has run, and FillCursorMap, GetCursor, ReplaceCursor and
    /// SetCursor all depend on the map having been set.
    /// </summary>
    internal Dictionary<cursorType, Cursor> GetCursorMap()
    {
        return cursorMap;
    }

    internal void SetCursorMap(Dictionary<cursorType, Cursor> map)
    {
        cursorMap = map;
    }

    /// <param name="cj">Zoom Window cursor</param>
    /// <param name="ck">Zoom cursor</param>
    /// <param name="cl">Pan cursor</param>
    /// <param name="cm">Rotate cursor</param>
    public void LoadCursors(Uri cj, Uri ck, Uri cl, Uri cm)
    {
        ZoomWindowCursor = new Cursor(System.Windows.Application.GetResourceStream(cj).Stream);
        ZoomCursor = new Cursor(System.Windows.Application.GetResourceStream(ck).Stream);
        PanCursor = new Cursor(System.Windows.Application.GetResourceStream(cl).Stream);
        RotateCursor = new Cursor(System.Windows.Application.GetResourceStream(cm).Stream);
        PickCursor = new Cursor(workspace.__n1db1a4174270705b6a3fd332());
        FillCursorMap();
    }

    /// <summary>
    /// Uses Add, so it throws ArgumentException if any of these types is already in the map;
    /// calling LoadCursors twice on the same map fails at the first key. DefaultCursor is stored as
    /// whatever it holds at that moment, which is null unless SetDefaultCursorFromStream ran first.
    /// </summary>
    private void FillCursorMap()
    {
        // Adding the Cursors to CursorTypes Dictionary
        GetCursorMap().Add(cursorType.Default, DefaultCursor);
        GetCursorMap().Add(cursorType.ZoomWindow, ZoomWindowCursor);
        GetCursorMap().Add(cursorType.Zoom, ZoomCursor);
        GetCursorMap().Add(cursorType.Pan, PanCursor);
        GetCursorMap().Add(cursorType.Rotate, RotateCursor);
        GetCursorMap().Add(cursorType.Pick, PickCursor);
        GetCursorMap().Add(cursorType.Cross, System.Windows.Forms.Cursors.Cross);
        GetCursorMap().Add(cursorType.Arrow, System.Windows.Forms.Cursors.Arrow);
        GetCursorMap().Add(cursorType.Hand, System.Windows.Forms.Cursors.Hand);
        GetCursorMap().Add(cursorType.Help, System.Windows.Forms.Cursors.Help);
        GetCursorMap().Add(cursorType.IBeam, System.Windows.Forms.Cursors.IBeam);
        GetCursorMap().Add(cursorType.No, System.Windows.Forms.Cursors.No);
        GetCursorMap().Add(cursorType.UpArrow, System.Windows.Forms.Cursors.UpArrow);
        GetCursorMap().Add(cursorType.AppStarting, System.Windows.Forms.Cursors.AppStarting);
        GetCursorMap().Add(cursorType.Wait, System.Windows.Forms.Cursors.WaitCursor);
    }

    /// <param name="ct">The cursor type to set</param>
    /// <param name="co">The cursor object to set</param>
    internal System.Windows.Forms.Cursor ReplaceCursor(cursorType ct, System.Windows.Forms.Cursor co)
    {
        // The previous cursor is returned, not disposed, so the caller decides what to do with it.
        // If the type was absent, Cursors.Default comes back and the indexer then adds the new
        // entry.
        System.Windows.Forms.Cursor oldCursor = GetCursor(ct);
        GetCursorMap()[ct] = co;
        return oldCursor;
    }

    /// <param name="ct">The cursor type to retrieve</param>
    internal System.Windows.Forms.Cursor GetCursor(cursorType ct)
    {
        System.Windows.Forms.Cursor cursor;
        // A type missing from the map falls back to the system default cursor rather than
        // throwing.
        if (GetCursorMap().TryGetValue(ct, out cursor)) return cursor;

        return System.Windows.Forms.Cursors.Default;
    }

    public void SetCursor(cursorType cursorType, System.IO.Stream stream)
    {
        // The base indexer throws KeyNotFoundException when no WPF cursor is registered for this
        // type yet. Only cursors this class built from a stream have a holder and get disposed;
        // any other cursor is simply replaced.
        RemoveWpfCursor(base[cursorType]);

        // The holder puts the stream back at its earlier position after copying, so the same
        // stream can be read again below for the Forms cursor.
        var custCursor = new WpfCursorHolder(stream);
        
        base[cursorType] = custCursor.WpfCursor;
        wpfCursors.Add(custCursor);

        if (!workspace.ijb())
        {
            RemoveFormsCursor(GetCursorMap()[cursorType]);
            // A fresh Forms cursor is read from the caller stream, and the holder added next owns
            // it, so it is disposed when it is replaced or at Dispose.
            GetCursorMap()[cursorType] = new Cursor(stream);
            formsCursors.Add(new WinFormsCursorHolder(GetCursorMap()[cursorType], stream));
        }
    }

    private void RemoveFormsCursor(Cursor cursor)
    {
        List<WinFormsCursorHolder> holders = formsCursors;
        WinFormsCursorHolder custCur = FindFormsHolder(holders, cursor);
        DisposeAndRemove<WinFormsCursorHolder>(holders, custCur);
    }

    /// <summary>
    /// Does nothing for a null holder, which is what the Find methods return when the cursor was
    /// not built from a stream.
    /// </summary>
    private static void DisposeAndRemove<T>(IList<T> holders, T custCur) where T : IDisposable
    {
        if (custCur != null)
        {
            custCur.Dispose();
            holders.Remove(custCur);
        }
    }

    private static WinFormsCursorHolder FindFormsHolder(IList<WinFormsCursorHolder> holders, Cursor cursor)
    {
        for (int i = 0; i < holders.Count; i++)
        {
            if (holders[i].FormsCursor == cursor) return holders[i];
        }

        return null;
    }

    private void RemoveWpfCursor(System.Windows.Input.Cursor cursor)
    {
        WpfCursorHolder custCur = FindWpfHolder(cursor);
        DisposeAndRemove<WpfCursorHolder>(wpfCursors, custCur);
    }

    public WpfCursorHolder FindWpfHolder(System.Windows.Input.Cursor cursor)
    {
        var holders = wpfCursors;
        for (int i = 0; i < holders.Count; i++)
        {
            if (holders[i].WpfCursor == cursor) return holders[i];
        }

        return null;
    }

    ///<summary>Sets the cursor to new cursor object.</summary>  
    
    /// <param name="newCursor">The new stream that will define the cursor.</param>  
    public void SetDefaultCursorFromStream(System.IO.Stream newCursor)
    {
        // Releases the holder of the previous default WPF cursor, if it came from a stream, before
        // the new one takes its place.
        RemoveWpfCursor(workspace.gwd);

        var custCursor = new WpfCursorHolder(newCursor);
        workspace.gwd = custCursor.WpfCursor;
        wpfCursors.Add(custCursor);

        if (workspace.CursorTypes != null) workspace.hqu(cursorType.Default, workspace.gwd, true);

        if (!workspace.ijb())
        {
            RemoveFormsCursor(DefaultCursor);
            var custCur = new WinFormsCursorHolder(newCursor);
            DefaultCursor = custCur.FormsCursor;
            formsCursors.Add(custCur);

            // Writes the new Forms default into the map under cursorType.Default. The returned old
            // cursor has already been disposed by RemoveFormsCursor if it had a holder.
            ReplaceCursor(cursorType.Default, DefaultCursor);
        }

        if (workspace.ActionMode == actionType.None)
        {
            if (!workspace.ijb() && workspace.ihr != null)
            {
                workspace.ihr.Cursor = DefaultCursor;
            }

            ((FrameworkElement)workspace).Cursor = workspace.gwd;
        }
    }

    /// <param name="newCursor">The new stream that will define the cursor.</param>  
    public void SetWorkspaceCursor(System.IO.Stream newCursor)
    {
        // The current cursor is released only when it is not the default, so the default's holder
        // and cursor stay usable.
        if (((FrameworkElement)workspace).Cursor != workspace.gwd) RemoveWpfCursor(((FrameworkElement)workspace).Cursor);

        var custCursor = new WpfCursorHolder(newCursor);
        ((FrameworkElement)workspace).Cursor = custCursor.WpfCursor;
        wpfCursors.Add(custCursor);

        if (!workspace.ijb())
        {
            if (workspace.ihr.Cursor != DefaultCursor) RemoveFormsCursor(workspace.ihr.Cursor);
            workspace.ihr.Cursor = new Cursor(newCursor);
            formsCursors.Add(new WinFormsCursorHolder(workspace.ihr.Cursor, newCursor));
        }
    }

    /// <summary>
    /// Pairs a Forms cursor with a copy of its source bytes; disposing the holder closes the copy
    /// and disposes the cursor.
    /// </summary>
    internal sealed class WinFormsCursorHolder : CursorStreamBase
    {
        public Cursor FormsCursor;

        public WinFormsCursorHolder(Cursor newCursor, System.IO.Stream stream) : base(stream)
        {
            FormsCursor = newCursor;
        }

        public WinFormsCursorHolder(System.IO.Stream stream) : base(stream)
        {
            FormsCursor = new Cursor(CursorData);
        }

        public override void Dispose()
        {
            base.Dispose();
            FormsCursor.Dispose();
        }
    };

    internal class CursorStreamBase : IDisposable
    {
        public System.IO.MemoryStream CursorData;

        /// <summary>
        /// Copies the rest of the stream into memory and restores the source position, so other
        /// readers of the same stream start at the same point. Example: with position 10 on a
        /// 100-byte stream, 90 bytes are copied, and CursorData.Position is set to 0, the first of
        /// those 90 bytes.
        /// </summary>
        public CursorStreamBase(System.IO.Stream stream)
        {
            CursorData = new System.IO.MemoryStream();
            long p = stream.Position;
            stream.CopyTo(CursorData);
            stream.Position = p;
            CursorData.Position = 0;
        }

        public virtual void Dispose()
        {
            CursorData.Close();
        }
    }

    /// <summary>
    /// Pairs a WPF cursor, read from the holder's copy of the bytes, with that copy; disposing the
    /// holder closes the copy and disposes the cursor.
    /// </summary>
    internal sealed class WpfCursorHolder : CursorStreamBase
    {
        public System.Windows.Input.Cursor WpfCursor;

        public WpfCursorHolder(System.IO.Stream stream) : base(stream)
        {
            WpfCursor = new System.Windows.Input.Cursor(CursorData);
        }

        public override void Dispose()
        {
            base.Dispose();
            WpfCursor.Dispose();
        }
    };
}
