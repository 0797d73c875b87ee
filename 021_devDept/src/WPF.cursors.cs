/*
 * Caches the viewer's cursors by cursorType in two maps: the dictionary base holds WPF cursors,
 * and a separate map, supplied through SetCursorMap, holds WinForms cursors. The WinForms side is
 * updated only when the environment does not use the native renderer. Each cursor built from a
 * caller's stream is recorded in an entry that owns a memory copy of that stream. Replacing a
 * cursor disposes the entry that created the old one, and Dispose releases the loaded cursors and
 * all remaining entries. SetCursorMap must run before LoadCursors, because the defaults are added
 * straight into that map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using devDept.Eyeshot;
using Cursor = System.Windows.Input.Cursor;
using Environment = devDept.Eyeshot.Environment;
using WinForms = System.Windows.Forms;

internal sealed class CursorCache : Dictionary<cursorType, Cursor>, IDisposable
{
	#region Properties Definition

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal WinForms.Cursor ZoomWindowCursor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal WinForms.Cursor ZoomCursor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal WinForms.Cursor PanCursor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal WinForms.Cursor RotateCursor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal WinForms.Cursor PickCursor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal WinForms.Cursor DefaultCursor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Environment environment;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Dictionary<cursorType, WinForms.Cursor> cursorMap;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<FormsCursorEntry> formsEntries = new List<FormsCursorEntry>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<WpfCursorEntry> wpfEntries = new List<WpfCursorEntry>();

	#endregion

	#region Constructors

	public CursorCache(Environment environment)
	{
		this.environment = environment;
	}

	#endregion

	#region Methods

	/// <summary>
	/// DefaultCursor is not disposed directly; when SetDefaultCursor created it, its
	/// FormsCursorEntry disposes it in the loop below. Clearing both lists keeps a later
	/// replacement from finding entries that are already disposed.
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

		for (int i = 0; i < this.formsEntries.Count; i++)
		{
			this.formsEntries[i].Dispose();
		}

		this.formsEntries.Clear();

		for (int j = 0; j < this.wpfEntries.Count; j++)
		{
			this.wpfEntries[j].Dispose();
		}

		this.wpfEntries.Clear();
	}

	internal Dictionary<cursorType, WinForms.Cursor> GetCursorMap()
	{
		return this.cursorMap;
	}

	internal void SetCursorMap(Dictionary<cursorType, WinForms.Cursor> map)
	{
		this.cursorMap = map;
	}

	public void LoadCursors(Uri zoomWindowUri, Uri zoomUri, Uri panUri, Uri rotateUri)
	{
		this.ZoomWindowCursor = new WinForms.Cursor(System.Windows.Application.GetResourceStream(zoomWindowUri).Stream);
		this.ZoomCursor = new WinForms.Cursor(System.Windows.Application.GetResourceStream(zoomUri).Stream);
		this.PanCursor = new WinForms.Cursor(System.Windows.Application.GetResourceStream(panUri).Stream);
		this.RotateCursor = new WinForms.Cursor(System.Windows.Application.GetResourceStream(rotateUri).Stream);
		this.PickCursor = new WinForms.Cursor(environment.LoadPickCursor());
		// Dictionary.Add throws ArgumentException on a key that already exists, so this works only
		// on a map that lacks these keys.
		this.AddDefaultCursors();
	}

	private void AddDefaultCursors()
	{
		// Stores whatever DefaultCursor holds at this moment, which is null unless it was assigned
		// earlier. GetCursor then returns that null, because TryGetValue succeeds.
		this.GetCursorMap().Add(cursorType.Default, this.DefaultCursor);
		this.GetCursorMap().Add(cursorType.ZoomWindow, this.ZoomWindowCursor);
		this.GetCursorMap().Add(cursorType.Zoom, this.ZoomCursor);
		this.GetCursorMap().Add(cursorType.Pan, this.PanCursor);
		this.GetCursorMap().Add(cursorType.Rotate, this.RotateCursor);
		this.GetCursorMap().Add(cursorType.Pick, this.PickCursor);
		this.GetCursorMap().Add(cursorType.Cross, WinForms.Cursors.Cross);
		this.GetCursorMap().Add(cursorType.Arrow, WinForms.Cursors.Arrow);
		this.GetCursorMap().Add(cursorType.Hand, WinForms.Cursors.Hand);
		this.GetCursorMap().Add(cursorType.Help, WinForms.Cursors.Help);
		this.GetCursorMap().Add(cursorType.IBeam, WinForms.Cursors.IBeam);
		this.GetCursorMap().Add(cursorType.No, WinForms.Cursors.No);
		this.GetCursorMap().Add(cursorType.UpArrow, WinForms.Cursors.UpArrow);
		this.GetCursorMap().Add(cursorType.AppStarting, WinForms.Cursors.AppStarting);
		this.GetCursorMap().Add(cursorType.Wait, WinForms.Cursors.WaitCursor);
	}

	/// <summary>
	/// The previous value comes from GetCursor, so a type absent from the map reports
	/// Cursors.Default while the indexer adds the new key.
	/// </summary>
	internal WinForms.Cursor ReplaceCursor(cursorType type, WinForms.Cursor cursor)
	{
		var previous = this.GetCursor(type);
		this.GetCursorMap()[type] = cursor;
		return previous;
	}

	internal WinForms.Cursor GetCursor(cursorType type)
	{
		WinForms.Cursor cursor;
		if (this.GetCursorMap().TryGetValue(type, out cursor))
		{
			return cursor;
		}

		return WinForms.Cursors.Default;
	}

	/// <summary>
	/// Reading this[type] throws KeyNotFoundException unless the type already has a WPF cursor. The
	/// old entry is disposed only if this cache created that cursor.
	/// </summary>
	public void SetCursor(cursorType type, Stream stream)
	{
		this.RemoveWpfEntry(this[type]);
		var entry = new WpfCursorEntry(stream);
		this[type] = entry.WpfCursor;
		this.wpfEntries.Add(entry);

		if (!environment.UsesNativeRenderer())
		{
			this.RemoveFormsEntry(this.GetCursorMap()[type]);
			// The WpfCursorEntry constructor restored the stream's position, so this cursor reads
			// the same bytes. The two-argument entry then ties it to a further buffer copy so both
			// are disposed on the next replacement.
			this.GetCursorMap()[type] = new WinForms.Cursor(stream);
			this.formsEntries.Add(new FormsCursorEntry(this.GetCursorMap()[type], stream));
		}
	}

	private void RemoveFormsEntry(WinForms.Cursor cursor)
	{
		var entries = this.formsEntries;
		var entry = CursorCache.FindFormsEntry(entries, cursor);
		CursorCache.DisposeAndRemove<FormsCursorEntry>(entries, entry);
	}

	/// <summary>
	/// A null item means the cursor came from no entry, so nothing is disposed. ReferenceEquals
	/// works for any T and skips any overloaded equality.
	/// </summary>
	private static void DisposeAndRemove<T>(IList<T> list, T item) where T : IDisposable
	{
		if (!ReferenceEquals(item, null))
		{
			item.Dispose();
			list.Remove(item);
		}
	}

	/// <summary>
	/// Returns the first entry whose cursor compares equal with ==, or null when none matches.
	/// </summary>
	private static FormsCursorEntry FindFormsEntry(IList<FormsCursorEntry> entries, WinForms.Cursor cursor)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			if (entries[i].FormsCursor == cursor)
			{
				return entries[i];
			}
		}

		return null;
	}

	private void RemoveWpfEntry(Cursor cursor)
	{
		var entry = this.FindWpfEntry(cursor);
		CursorCache.DisposeAndRemove<WpfCursorEntry>(this.wpfEntries, entry);
	}

	/// <summary>
	/// Matches by reference identity only; a cursor assigned from elsewhere yields null.
	/// </summary>
	public WpfCursorEntry FindWpfEntry(Cursor cursor)
	{
		var entries = this.wpfEntries;
		for (int i = 0; i < entries.Count; i++)
		{
			if (ReferenceEquals(entries[i].WpfCursor, cursor))
			{
				return entries[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Replaces the selection cursor and, unless the native renderer is used, the WinForms default,
	/// then updates the Default slot of the map.
	/// </summary>
	public void SetDefaultCursor(Stream stream)
	{
		this.RemoveWpfEntry(this.environment.selectionCursor);
		var entry = new WpfCursorEntry(stream);
		this.environment.selectionCursor = entry.WpfCursor;
		this.wpfEntries.Add(entry);

		if (this.environment.CursorTypes != null)
		{
			// Done only when the environment already has cursor types, so early calls skip the
			// swap.
			this.environment.SwapCursorType(cursorType.Default, this.environment.selectionCursor);
		}

		if (!this.environment.UsesNativeRenderer())
		{
			this.RemoveFormsEntry(this.DefaultCursor);
			var formsEntry = new FormsCursorEntry(stream);
			this.DefaultCursor = formsEntry.FormsCursor;
			this.formsEntries.Add(formsEntry);
			this.ReplaceCursor(cursorType.Default, this.DefaultCursor);
		}

		// While an action mode is active its cursor stays visible; the new default shows once the
		// mode returns to None.
		if (environment.ActionMode == actionType.None)
		{
			if (!environment.UsesNativeRenderer() && environment.winFormsControl != null)
			{
				this.environment.winFormsControl.Cursor = this.DefaultCursor;
			}

			this.environment.Cursor = this.environment.selectionCursor;
		}
	}

	public void SetEnvironmentCursor(Stream stream)
	{
		// The current cursor's entry is kept when it is the selection cursor, because
		// SetDefaultCursor owns that entry and disposing it would break the default.
		if (!ReferenceEquals(this.environment.Cursor, this.environment.selectionCursor))
		{
			this.RemoveWpfEntry(this.environment.Cursor);
		}

		var entry = new WpfCursorEntry(stream);
		this.environment.Cursor = entry.WpfCursor;
		this.wpfEntries.Add(entry);

		if (!environment.UsesNativeRenderer())
		{
			// DefaultCursor is skipped for the same reason, since its entry belongs to
			// SetDefaultCursor.
			if (environment.winFormsControl.Cursor != this.DefaultCursor)
			{
				this.RemoveFormsEntry(this.environment.winFormsControl.Cursor);
			}

			this.environment.winFormsControl.Cursor = new WinForms.Cursor(stream);
			this.formsEntries.Add(new FormsCursorEntry(this.environment.winFormsControl.Cursor, stream));
		}
	}

	#endregion

	/// <summary>
	/// Gives each cursor a memory copy of its source, so the cursor stays independent of the
	/// caller's stream after construction. Dispose closes that copy.
	/// </summary>
	internal class StreamBuffer : IDisposable
	{
		#region Properties Definition

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public MemoryStream Buffer;

		#endregion

		#region Constructors

		/// <summary>
		/// Copies from the current position onward, then restores the source position so the
		/// caller's stream can be read again. The buffer is rewound to 0 so it is read from its
		/// start.
		/// </summary>
		public StreamBuffer(Stream stream)
		{
			this.Buffer = new MemoryStream();
			var position = stream.Position;
			stream.CopyTo(this.Buffer);
			stream.Position = position;
			this.Buffer.Position = 0;
		}

		#endregion

		#region Methods

		public virtual void Dispose()
		{
			this.Buffer.Close();
		}

		#endregion
	}

	internal sealed class FormsCursorEntry : StreamBuffer
	{
		#region Properties Definition

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public WinForms.Cursor FormsCursor;

		#endregion

		#region Constructors

		/// <summary>
		/// Takes a cursor that the caller built and pairs it with a buffer copy, so both are
		/// released together.
		/// </summary>
		public FormsCursorEntry(WinForms.Cursor cursor, Stream stream) : base(stream)
		{
			this.FormsCursor = cursor;
		}

		/// <summary>
		/// Builds the cursor from this entry's own buffer rather than from the caller's stream.
		/// </summary>
		public FormsCursorEntry(Stream stream) : base(stream)
		{
			this.FormsCursor = new WinForms.Cursor(this.Buffer);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Releases both the buffer and the cursor, since the entry owns each.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			this.FormsCursor.Dispose();
		}

		#endregion
	}

	internal sealed class WpfCursorEntry : StreamBuffer
	{
		#region Properties Definition

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Cursor WpfCursor;

		#endregion

		#region Constructors

		public WpfCursorEntry(Stream stream) : base(stream)
		{
			// The WPF cursor reads from the entry's buffer, which stays open until the entry is
			// disposed.
			this.WpfCursor = new Cursor(this.Buffer);
		}

		#endregion

		#region Methods

		public override void Dispose()
		{
			base.Dispose();
			this.WpfCursor.Dispose();
		}

		#endregion
	}
}
