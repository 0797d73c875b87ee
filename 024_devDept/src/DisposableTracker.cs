using System.Runtime.InteropServices;
internal sealed class DisposableTracker : ComBase {
	private global::System.Collections.Generic.List<object> items;
	public DisposableTracker() {}
	public int GetTrackedCount() {
		return items == null ? 0 : items.Count;
	}
	/// <summary>
	/// Walks from the end so RemoveAt never shifts unvisited items, and the most recently tracked
	/// item is released first. IDisposable items are disposed only when disposing is true. Every
	/// other item is passed to NativeMemory.Free either way.
	/// </summary>
	public void DisposeAll(bool disposing) {
		if (items == null) {
			return;
		}
		for (int index = items.Count - 1; index >= 0; index--) {
			object item = items[index];
			if (item is global::System.IDisposable disposable) {
				if (disposing) {
					disposable.Dispose();
				}
			} else {
				NativeMemory.Free((nint)item);
			}
			items.RemoveAt(index);
		}
		items.Clear();
	}
	/// <summary>
	/// The list is dropped afterwards; a later Track call creates a new one.
	/// </summary>
	protected override void ReleaseResources(bool disposeManagedResources) {
		DisposeAll(disposeManagedResources);
		items = null;
	}
	/// <summary>
	/// Accepts only IDisposable values or nint; any nint must also pass NativeMemory.IsAligned with 16,
	/// or ArgumentException is thrown. Null and zero are returned without being tracked, and a
	/// value already tracked is not added twice.
	/// </summary>
	public T Track<T>(T value) {
		if (!(value is global::System.IDisposable) && !(value is nint)) {
			throw new global::System.ArgumentException(StringTable.GetString(873898600));
		}
		if (value is nint && !NativeMemory.IsAligned((nint)(object)value, 16)) {
			throw new global::System.ArgumentException(StringTable.GetString(873898677));
		}
		if (!object.Equals(value, default(T))) {
			if (items == null) {
				items = new global::System.Collections.Generic.List<object>();
			}
			if (!items.Contains(value)) {
				items.Add(value);
			}
		}
		return value;
	}
	/// <summary>
	/// Does nothing, not even disposal, when nothing has ever been tracked. Otherwise the value is
	/// untracked, released and the caller's variable reset to default, even if it was not tracked.
	/// </summary>
	public void Release<T>(ref T value) {
		if (items != null) {
			Untrack(value);
			if (value is global::System.IDisposable disposable) {
				disposable.Dispose();
			} else {
				NativeMemory.Free((nint)(object)value);
			}
			value = default(T);
		}
	}
	public void Untrack<T>(T value) {
		if (items != null && items.Contains(value)) {
			items.Remove(value);
		}
	}
}
