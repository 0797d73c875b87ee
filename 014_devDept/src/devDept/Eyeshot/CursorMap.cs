/*
 * Keeps two cursor tables keyed by cursorType: the inherited dictionary holds WPF cursors, and a
 * separate Windows Forms dictionary, supplied through SetCursorMap, holds the Forms counterparts.
 * LoadCursors builds the five fixed cursors and then fills the Forms table. It must follow
 * SetCursorMap, because until then GetCursorMap returns null. Cursors set from streams are wrapped
 * in entry objects that copy the stream into their own buffer. The two entry lists own those
 * cursors, so replacing a cursor first disposes the entry that created the old one. Forms-side
 * updates run only while environment.mgs() returns false, and Dispose releases the loaded cursors
 * and every entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;


#pragma warning disable 1591


namespace devDept.Eyeshot
{
    /// <summary>
    /// Deriving from Dictionary makes base[type] the WPF lookup, while cursorMap answers the same
    /// keys with Forms cursors.
    /// </summary>
    internal sealed class CursorMap : System.Collections.Generic.Dictionary<devDept.Eyeshot.cursorType, System.Windows.Input.Cursor>, System.IDisposable
    {
        internal System.Windows.Forms.Cursor ZoomWindowCursor;
        internal System.Windows.Forms.Cursor ZoomCursor;
        internal System.Windows.Forms.Cursor PanCursor;
        internal System.Windows.Forms.Cursor RotateCursor;
        internal System.Windows.Forms.Cursor PickCursor;
        /// <summary>
        /// DefaultCursor is not disposed directly by Dispose; when SetDefaultCursor creates it, a
        /// Forms entry owns it and releases it.
        /// </summary>
        internal System.Windows.Forms.Cursor DefaultCursor;
        private devDept.Eyeshot.Environment environment;

        /// <summary>
        /// Stays null until SetCursorMap runs, and every GetCursorMap caller dereferences it.
        /// </summary>
        private System.Collections.Generic.Dictionary<devDept.Eyeshot.cursorType, System.Windows.Forms.Cursor> cursorMap;
        /// <summary>
        /// Only cursors in these lists are owned here; built-in Cursors values are never found in
        /// them, so they are never disposed.
        /// </summary>
        private System.Collections.Generic.List<CursorMap.FormsCursorEntry> formsEntries = new System.Collections.Generic.List<CursorMap.FormsCursorEntry>();
        private System.Collections.Generic.List<CursorMap.WpfCursorEntry> wpfEntries = new System.Collections.Generic.List<CursorMap.WpfCursorEntry>();

        public CursorMap(devDept.Eyeshot.Environment environment)
        {
            this.environment = environment;
        }

        /// <summary>
        /// Releases the five loaded cursors and every entry's cursor and buffer.
        /// </summary>
        public void Dispose()
        {
            if (this.ZoomWindowCursor != null)
            {
                this.ZoomWindowCursor.Dispose();
            }
            if (this.ZoomCursor != null)
            {
                this.ZoomCursor.Dispose();
            }
            if (this.PanCursor != null)
            {
                this.PanCursor.Dispose();
            }
            if (this.RotateCursor != null)
            {
                this.RotateCursor.Dispose();
            }
            if (this.PickCursor != null)
            {
                this.PickCursor.Dispose();
            }
            System.Int32 i;

            for (i = 0; i < this.formsEntries.Count; i++)
            {
                this.formsEntries[i].Dispose();
            }
            // Clearing the lists means a repeated Dispose finds no entries to dispose again.
            this.formsEntries.Clear();
            for (i = 0; i < this.wpfEntries.Count; i++)
            {
                this.wpfEntries[i].Dispose();
            }
            this.wpfEntries.Clear();
        }

        internal System.Collections.Generic.Dictionary<devDept.Eyeshot.cursorType, System.Windows.Forms.Cursor> GetCursorMap()
        {
            return this.cursorMap;
        }

        internal void SetCursorMap(System.Collections.Generic.Dictionary<devDept.Eyeshot.cursorType, System.Windows.Forms.Cursor> map)
        {
            this.cursorMap = map;
        }

        /// <summary>
        /// Each resource stream goes straight into a Forms Cursor and is not kept. Call this once
        /// per map: FillCursorMap uses Add, which throws ArgumentException when a key already
        /// exists.
        /// </summary>
        public void LoadCursors(System.Uri zoomWindow, System.Uri zoom, System.Uri pan, System.Uri rotate)
        {
            this.ZoomWindowCursor = new System.Windows.Forms.Cursor(System.Windows.Application.GetResourceStream(zoomWindow).Stream);
            this.ZoomCursor = new System.Windows.Forms.Cursor(System.Windows.Application.GetResourceStream(zoom).Stream);
            this.PanCursor = new System.Windows.Forms.Cursor(System.Windows.Application.GetResourceStream(pan).Stream);
            this.RotateCursor = new System.Windows.Forms.Cursor(System.Windows.Application.GetResourceStream(rotate).Stream);
            this.PickCursor = new System.Windows.Forms.Cursor(this.environment.LoadPickCursor());

            this.FillCursorMap();
        }

        private void FillCursorMap()
        {
            // DefaultCursor may still be null here, and the key is stored anyway. GetCursor then
            // returns that null, because TryGetValue finds the key and the Cursors.Default
            // fallback is not used.
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Default, this.DefaultCursor);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.ZoomWindow, this.ZoomWindowCursor);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Zoom, this.ZoomCursor);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Pan, this.PanCursor);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Rotate, this.RotateCursor);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Pick, this.PickCursor);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Cross, System.Windows.Forms.Cursors.Cross);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Arrow, System.Windows.Forms.Cursors.Arrow);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Hand, System.Windows.Forms.Cursors.Hand);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Help, System.Windows.Forms.Cursors.Help);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.IBeam, System.Windows.Forms.Cursors.IBeam);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.No, System.Windows.Forms.Cursors.No);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.UpArrow, System.Windows.Forms.Cursors.UpArrow);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.AppStarting, System.Windows.Forms.Cursors.AppStarting);
            this.GetCursorMap().Add(devDept.Eyeshot.cursorType.Wait, System.Windows.Forms.Cursors.WaitCursor);
        }

        /// <summary>
        /// The previous value comes from GetCursor, so a missing key returns Cursors.Default rather
        /// than null. The indexer set adds the key or overwrites it.
        /// </summary>
        internal System.Windows.Forms.Cursor SwapCursor(devDept.Eyeshot.cursorType type, System.Windows.Forms.Cursor cursor)
        {
            System.Windows.Forms.Cursor previous = this.GetCursor(type);

            this.GetCursorMap()[type] = cursor;

            return previous;
        }

        internal System.Windows.Forms.Cursor GetCursor(devDept.Eyeshot.cursorType type)
        {
            System.Windows.Forms.Cursor cursor;

            if (this.GetCursorMap().TryGetValue(type, out cursor))
            {
                return cursor;
            }
            return System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Reading base[type] and GetCursorMap()[type] throws KeyNotFoundException unless both
        /// tables already hold the key. The old WPF cursor is disposed only if an entry created it.
        /// </summary>
        public void SetCursor(devDept.Eyeshot.cursorType type, System.IO.Stream stream)
        {
            this.RemoveWpfEntry(base[type]);

            CursorMap.WpfCursorEntry entry = new CursorMap.WpfCursorEntry(stream);

            base[type] = entry.WpfCursor;
            this.wpfEntries.Add(entry);

            if (!this.environment.mgs())
            {
                this.RemoveFormsEntry(this.GetCursorMap()[type]);

                this.GetCursorMap()[type] = new System.Windows.Forms.Cursor(stream);

                // This constructor wraps the cursor already built from the stream and copies the
                // stream only to fill its buffer, so disposing the entry also disposes that
                // cursor.
                this.formsEntries.Add(new CursorMap.FormsCursorEntry(this.GetCursorMap()[type], stream));
            }
        }

        private void RemoveFormsEntry(System.Windows.Forms.Cursor cursor)
        {
            System.Collections.Generic.List<CursorMap.FormsCursorEntry> entries = this.formsEntries;

            CursorMap.FormsCursorEntry entry = CursorMap.FindFormsEntry(entries, cursor);

            CursorMap.DisposeAndRemove<CursorMap.FormsCursorEntry>(entries, entry);
        }

        /// <summary>
        /// A null item, meaning the cursor had no entry, is ignored. Otherwise the item is disposed
        /// and its first occurrence removed.
        /// </summary>
        private static void DisposeAndRemove<T>(System.Collections.Generic.IList<T> list, T item) where T : System.IDisposable
        {
            if (item != null)
            {
                item.Dispose();
                list.Remove(item);
            }
        }

        /// <summary>
        /// Linear search that returns the first entry whose cursor compares equal, or null when no
        /// entry owns it.
        /// </summary>
        private static CursorMap.FormsCursorEntry FindFormsEntry(System.Collections.Generic.IList<CursorMap.FormsCursorEntry> entries, System.Windows.Forms.Cursor cursor)
        {
            for (System.Int32 i = 0; i < entries.Count; i++)
            {
                if (entries[i].FormsCursor == cursor)
                {
                    return entries[i];
                }
            }

            return null;
        }

        private void RemoveWpfEntry(System.Windows.Input.Cursor cursor)
        {
            CursorMap.WpfCursorEntry entry = this.FindWpfEntry(cursor);

            CursorMap.DisposeAndRemove<CursorMap.WpfCursorEntry>(this.wpfEntries, entry);
        }

        /// <summary>
        /// Returns null for a cursor that no entry created, such as a built-in one.
        /// </summary>
        public CursorMap.WpfCursorEntry FindWpfEntry(System.Windows.Input.Cursor cursor)
        {
            System.Collections.Generic.List<CursorMap.WpfCursorEntry> entries = this.wpfEntries;

            for (System.Int32 i = 0; i < entries.Count; i++)
            {
                if (entries[i].WpfCursor == cursor)
                {
                    return entries[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the environment's ActiveCursor and disposes the old one if an entry owns it.
        /// The Forms side swaps the Default key to the new DefaultCursor. It is shown at once only
        /// when no action mode is running.
        /// </summary>
        public void SetDefaultCursor(System.IO.Stream stream)
        {
            this.RemoveWpfEntry(this.environment.ActiveCursor);

            CursorMap.WpfCursorEntry entry = new CursorMap.WpfCursorEntry(stream);

            this.environment.ActiveCursor = entry.WpfCursor;
            this.wpfEntries.Add(entry);

            if (this.environment.CursorTypes != null)
            {
                // ReplaceCursor is skipped while the environment's CursorTypes is null.
                this.environment.ReplaceCursor(devDept.Eyeshot.cursorType.Default, this.environment.ActiveCursor);
            }
            if (!this.environment.mgs())
            {
                this.RemoveFormsEntry(this.DefaultCursor);

                // Unlike SetCursor, this entry builds its Forms cursor from its own buffer.
                CursorMap.FormsCursorEntry formsEntry = new CursorMap.FormsCursorEntry(stream);
                this.DefaultCursor = formsEntry.FormsCursor;
                this.formsEntries.Add(formsEntry);
                this.SwapCursor(devDept.Eyeshot.cursorType.Default, this.DefaultCursor);
            }
            if (this.environment.ActionMode == devDept.Eyeshot.actionType.None)
            {
                // mfk is checked for null here, but SetEnvironmentCursor uses it whenever mgs() is
                // false.
                if (!this.environment.mgs() && this.environment.mfk != null)
                {
                    this.environment.mfk.Cursor = this.DefaultCursor;
                }
                this.environment.Cursor = this.environment.ActiveCursor;
            }
        }

        public void SetEnvironmentCursor(System.IO.Stream stream)
        {
            if (this.environment.Cursor != this.environment.ActiveCursor)
            {
                this.RemoveWpfEntry(this.environment.Cursor);
            }

            CursorMap.WpfCursorEntry entry = new CursorMap.WpfCursorEntry(stream);
            this.environment.Cursor = entry.WpfCursor;
            this.wpfEntries.Add(entry);
            if (!this.environment.mgs())
            {
                if (this.environment.mfk.Cursor != this.DefaultCursor)
                {
                    this.RemoveFormsEntry(this.environment.mfk.Cursor);
                }

                this.environment.mfk.Cursor = new System.Windows.Forms.Cursor(stream);

                this.formsEntries.Add(new CursorMap.FormsCursorEntry(this.environment.mfk.Cursor, stream));
            }
        }

        internal sealed class WpfCursorEntry : CursorMap.CursorStreamEntry
        {
            // Fields
            public System.Windows.Input.Cursor WpfCursor;

            // Constructors
            public WpfCursorEntry(System.IO.Stream stream) : base(stream)
            {
                // The base constructor has already filled Buffer and rewound it to 0, so the WPF
                // cursor reads the whole copy.
                this.WpfCursor = new System.Windows.Input.Cursor(this.Buffer);
            }

            // Methods
            public override void Dispose()
            {
                base.Dispose();
                this.WpfCursor.Dispose();
            }
        }

        internal sealed class FormsCursorEntry : CursorMap.CursorStreamEntry
        {
            // Fields
            public System.Windows.Forms.Cursor FormsCursor;

            // Constructors
            public FormsCursorEntry(System.Windows.Forms.Cursor cursor, System.IO.Stream stream) : base(stream)
            {
                this.FormsCursor = cursor;
            }

            public FormsCursorEntry(System.IO.Stream stream) : base(stream)
            {
                this.FormsCursor = new System.Windows.Forms.Cursor(this.Buffer);
            }

            // Methods
            public override void Dispose()
            {
                base.Dispose();
                this.FormsCursor.Dispose();
            }
        }

        /// <summary>
        /// The source stream must support seeking, since its Position is read and then restored.
        /// The copy runs from the current position to the end. Example: a 100-byte stream at
        /// position 10 gives a 90-byte buffer, and the stream is left at 10.
        /// </summary>
        internal class CursorStreamEntry : System.IDisposable
        {
            // Fields
            public System.IO.MemoryStream Buffer;

            // Constructors
            public CursorStreamEntry(System.IO.Stream stream)
            {
                this.Buffer = new System.IO.MemoryStream();

                System.Int64 position = stream.Position;
                stream.CopyTo(this.Buffer);
                stream.Position = position;
                this.Buffer.Position = 0;
            }

            // Methods
            public virtual void Dispose()
            {
                this.Buffer.Close();
            }
        }
    }
}
