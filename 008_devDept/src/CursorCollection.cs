/*
 * Keeps two parallel cursor tables keyed by cursorType for a workspace. The dictionary itself
 * holds WPF cursors, and cursorMap holds the WinForms cursors used when the workspace is not
 * WPF-only. LoadCursors fills the WinForms table from resource streams and stock cursors, and
 * needs SetCursorMap to have supplied a map first. The Set*FromStream methods copy each input
 * stream into an entry that owns both the copy and the cursor built from it. These entries sit in
 * two lists, so a replaced cursor, and every entry left at Dispose, can be released.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using System.Windows;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;

internal sealed class CursorCollection : Dictionary<cursorType, Cursor>, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Windows.Forms.Cursor ZoomWindowCursor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Windows.Forms.Cursor ZoomCursor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Windows.Forms.Cursor PanCursor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Windows.Forms.Cursor RotateCursor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Windows.Forms.Cursor PickCursor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal System.Windows.Forms.Cursor DefaultCursor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Workspace workspace;

    /// <summary>
    /// WinForms cursor per type; it stays null until SetCursorMap runs, and every method that reads
    /// it expects it to be set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Dictionary<cursorType, System.Windows.Forms.Cursor> cursorMap;

    /// <summary>
    /// Owned WinForms cursors with their copied streams; a replaced cursor is disposed only if it
    /// is listed here or in inputEntries.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<FormsCursorEntry> formsEntries = new List<FormsCursorEntry>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<InputCursorEntry> inputEntries = new List<InputCursorEntry>();

    public CursorCollection(Workspace workspace)
    {
        this.workspace = workspace;
    }

    /// <summary>
    /// Releases the resource and pick cursors, then every owned entry; the lists are cleared so
    /// those entries are not disposed again.
    /// </summary>
    public void Dispose()
    {
        if (ZoomWindowCursor != (System.Windows.Forms.Cursor)null)
            ZoomWindowCursor.Dispose();
        if (ZoomCursor != (System.Windows.Forms.Cursor)null)
            ZoomCursor.Dispose();
        if (PanCursor != (System.Windows.Forms.Cursor)null)
            PanCursor.Dispose();
        if (RotateCursor != (System.Windows.Forms.Cursor)null)
            RotateCursor.Dispose();
        if (PickCursor != (System.Windows.Forms.Cursor)null)
            PickCursor.Dispose();
        for (int index = 0; index < formsEntries.Count; ++index)
            formsEntries[index].Dispose();
        formsEntries.Clear();
        for (int index = 0; index < inputEntries.Count; ++index)
            inputEntries[index].Dispose();
        inputEntries.Clear();
    }

    internal Dictionary<cursorType, System.Windows.Forms.Cursor> GetCursorMap()
    {
        return cursorMap;
    }

    internal void SetCursorMap(Dictionary<cursorType, System.Windows.Forms.Cursor> cursorTypes)
    {
        cursorMap = cursorTypes;
    }

    /// <summary>
    /// The four URIs are resolved through the WPF application's resource streams and the pick
    /// cursor comes from the workspace. All are registered with Add, so calling this twice on the
    /// same map throws on the duplicate keys.
    /// </summary>
    public void LoadCursors(Uri zoomWindowUri, Uri zoomUri, Uri panUri, Uri rotateUri)
    {
        ZoomWindowCursor = new System.Windows.Forms.Cursor(Application.GetResourceStream(zoomWindowUri).Stream);
        ZoomCursor = new System.Windows.Forms.Cursor(Application.GetResourceStream(zoomUri).Stream);
        PanCursor = new System.Windows.Forms.Cursor(Application.GetResourceStream(panUri).Stream);
        RotateCursor = new System.Windows.Forms.Cursor(Application.GetResourceStream(rotateUri).Stream);
        PickCursor = new System.Windows.Forms.Cursor(workspace.GetCursorStream());
        AddDefaultCursors();
    }

    /// <summary>
    /// If SetDefaultCursor has not run yet, DefaultCursor is still null and the Default key is
    /// mapped to null.
    /// </summary>
    private void AddDefaultCursors()
    {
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

    /// <summary>
    /// Returns the previous cursor, or Cursors.Default when the type was absent, and leaves its
    /// disposal to the caller; the new value is stored either way.
    /// </summary>
    internal System.Windows.Forms.Cursor ReplaceCursor(cursorType type, System.Windows.Forms.Cursor value)
    {
        System.Windows.Forms.Cursor cursor = GetCursor(type);
        GetCursorMap()[type] = value;
        return cursor;
    }

    /// <summary>
    /// Unlike the indexer, a missing type falls back to Cursors.Default instead of throwing, but a
    /// type mapped to null still returns null.
    /// </summary>
    internal System.Windows.Forms.Cursor GetCursor(cursorType type)
    {
        System.Windows.Forms.Cursor cursor;
        if (GetCursorMap().TryGetValue(type, out cursor))
            return cursor;
        return System.Windows.Forms.Cursors.Default;
    }

    /// <summary>
    /// The type must already exist in both tables, because the indexers are read before they are
    /// written. InputCursorEntry restores the input position after copying, so the WinForms cursor
    /// is then read from the same bytes.
    /// </summary>
    public void SetCursorFromStream(cursorType type, Stream input)
    {
        // Disposes the old WPF cursor only if this collection created it.
        RemoveInputCursor(this[type]);
        InputCursorEntry entry = new InputCursorEntry(input);
        this[type] = entry.InputCursor;
        inputEntries.Add(entry);
        if (!workspace.IsWpfOnly())
        {
            RemoveFormsCursor(GetCursorMap()[type]);
            GetCursorMap()[type] = new System.Windows.Forms.Cursor(input);
            formsEntries.Add(new FormsCursorEntry(GetCursorMap()[type], input));
        }
    }

    private void RemoveFormsCursor(System.Windows.Forms.Cursor cursor)
    {
        List<FormsCursorEntry> entries = formsEntries;
        FormsCursorEntry entry = FindFormsEntry(entries, cursor);
        DisposeEntry(entries, entry);
    }

    /// <summary>
    /// A null entry means the cursor was not owned here, so nothing is disposed or removed.
    /// </summary>
    private static void DisposeEntry<T>(IList<T> entries, T entry) where T : IDisposable
    {
        if (entry != null)
        {
            entry.Dispose();
            entries.Remove(entry);
        }
    }

    private static FormsCursorEntry FindFormsEntry(IList<FormsCursorEntry> entries, System.Windows.Forms.Cursor cursor)
    {
        for (int index = 0; index < entries.Count; ++index)
        {
            if (entries[index].Cursor == cursor)
                return entries[index];
        }
        return null;
    }

    private void RemoveInputCursor(Cursor cursor)
    {
        InputCursorEntry entry = FindInputEntry(cursor);
        DisposeEntry(inputEntries, entry);
    }

    public InputCursorEntry FindInputEntry(Cursor cursor)
    {
        List<InputCursorEntry> entries = inputEntries;
        for (int index = 0; index < entries.Count; ++index)
        {
            if (entries[index].InputCursor == cursor)
                return entries[index];
        }
        return null;
    }

    /// <summary>
    /// Replaces the default cursor in both tables after releasing the old owned ones. The new
    /// cursor is applied to the workspace and its host at once only when no action mode is active;
    /// otherwise it is only stored.
    /// </summary>
    public void SetDefaultCursor(Stream input)
    {
        RemoveInputCursor(workspace.CurrentCursor);
        InputCursorEntry entry = new InputCursorEntry(input);
        workspace.CurrentCursor = entry.InputCursor;
        inputEntries.Add(entry);
        // SetCursorType runs only when the workspace already has a CursorTypes table.
        if (workspace.CursorTypes != null)
            workspace.SetCursorType(cursorType.Default, workspace.CurrentCursor);
        if (!workspace.IsWpfOnly())
        {
            RemoveFormsCursor(DefaultCursor);
            FormsCursorEntry formsEntry = new FormsCursorEntry(input);
            DefaultCursor = formsEntry.Cursor;
            formsEntries.Add(formsEntry);
            ReplaceCursor(cursorType.Default, DefaultCursor);
        }
        if (workspace.ActionMode == actionType.None)
        {
            if (!workspace.IsWpfOnly() && workspace.FormsHost != null)
                workspace.FormsHost.Cursor = DefaultCursor;
            workspace.Cursor = workspace.CurrentCursor;
        }
    }

    /// <summary>
    /// Shows a cursor from the stream without registering it under any type. The previous active
    /// cursor is released only when it is neither the default nor a value held in a table, so
    /// shared cursors survive. Outside WPF-only mode FormsHost must be set.
    /// </summary>
    public void SetActiveCursorFromStream(Stream input)
    {
        if (workspace.Cursor != workspace.CurrentCursor && !ContainsValue(workspace.Cursor))
            RemoveInputCursor(workspace.Cursor);
        InputCursorEntry entry = new InputCursorEntry(input);
        workspace.Cursor = entry.InputCursor;
        inputEntries.Add(entry);
        if (!workspace.IsWpfOnly())
        {
            if (workspace.FormsHost.Cursor != DefaultCursor && !GetCursorMap().ContainsValue(workspace.FormsHost.Cursor))
                RemoveFormsCursor(workspace.FormsHost.Cursor);
            workspace.FormsHost.Cursor = new System.Windows.Forms.Cursor(input);
            formsEntries.Add(new FormsCursorEntry(workspace.FormsHost.Cursor, input));
        }
    }

    /// <summary>
    /// Owns a WinForms cursor and a stream copy; the one-argument constructor builds the cursor
    /// from that copy.
    /// </summary>
    internal sealed class FormsCursorEntry : CursorStreamEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public System.Windows.Forms.Cursor Cursor;

        public FormsCursorEntry(System.Windows.Forms.Cursor cursor, Stream input)
            : base(input)
        {
            Cursor = cursor;
        }

        public FormsCursorEntry(Stream input)
            : base(input)
        {
            Cursor = new System.Windows.Forms.Cursor(Stream);
        }

        public override void Dispose()
        {
            base.Dispose();
            Cursor.Dispose();
        }
    }

    /// <summary>
    /// Owns a WPF cursor built from its own copy of the input stream.
    /// </summary>
    internal sealed class InputCursorEntry : CursorStreamEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cursor InputCursor;

        public InputCursorEntry(Stream input)
            : base(input)
        {
            InputCursor = new Cursor(Stream);
        }

        public override void Dispose()
        {
            base.Dispose();
            InputCursor.Dispose();
        }
    }

    /// <summary>
    /// Copies the input from its current position to the end into a MemoryStream, then restores the
    /// input position so the caller can read the same bytes again. The copy is rewound to 0 for the
    /// cursor constructor. Because Position is set, the input must be seekable.
    /// </summary>
    internal class CursorStreamEntry : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public MemoryStream Stream;

        public CursorStreamEntry(Stream input)
        {
            Stream = new MemoryStream();
            long position = input.Position;
            input.CopyTo(Stream);
            input.Position = position;
            Stream.Position = 0;
        }

        public virtual void Dispose()
        {
            Stream.Close();
        }
    }
}
