/*
 * Abstract base for named key/value bags whose subclasses supply XML reading and writing. Values
 * live in a case-insensitive Hashtable, and SetValue raises Changed unless updates are suspended.
 * SuspendUpdates and ResumeUpdates nest through a counter, and the last resume emits a single
 * Refresh event.
 */
using System.Collections;
using System.Xml;
using System;
using System.Threading;
namespace ZaltaVex.Licensing.v5
{
	[System.Serializable()]
	internal abstract class Bag : ILocking, IBag
	{
		private bool _isReadOnly = false;
		private readonly string _name;
		private int _suspendUpdates = 0;
		public event ZaltaVex.Licensing.v5.ChangedEventHandler Changed;
		
		/// <summary>
		/// Keys ignore case, so "Name" and "name" address the same entry.
		/// </summary>
		private readonly Hashtable _items = new Hashtable(new System.Collections.CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
		
		protected Bag(string name) {
			_name = name;
		}

		public IDictionary GetMembers() {
			return _items;
		}

		
		private void OnChanged(ChangedEventArgs e) {
			if (_suspendUpdates > 0) {
				return;
			}
			
			if (Changed != null) {
				Changed(this, e);
			}
		}
		
		/// <summary>
		/// Tries the primary key, then each alternate key in order; returns null when none has a
		/// value.
		/// </summary>
		protected virtual object GetValue(string key, string[] altKeys) {
			object v = _items[key];
			
			if (v != null) {
				return v;
			}

			if (altKeys != null) {
				foreach (string key2 in altKeys) {
					v = _items[key2];
					if (v != null) {
						return v;
					}
				}
			}

			return v;
		}
		
		/// <summary>
		/// A null value removes the key. The event reports the Add action for both storing and
		/// removal.
		/// </summary>
		protected void SetValue(string key, object value) {
			ThrowIfReadOnly();
			
			if (value == null) {
				_items.Remove(key);
			}
			else {
				_items[key] = value;
			}
			
			OnChanged(new ChangedEventArgs((string)null, this, key, System.ComponentModel.CollectionChangeAction.Add));
		}
		
		/// <summary>
		/// Clears all entries without raising Changed.
		/// </summary>
		public void Clear() {
			ThrowIfReadOnly();

			_items.Clear();
		}

		protected void ThrowIfReadOnly() {
			if (_isReadOnly) {
				throw new InvalidOperationException(Strings.GetWords("EDITABLECLONE1", _name + "/methods"));
			}
		}

		public void SetReadOnly() {
			_isReadOnly = true;
		}

		bool IBag.WriteXml(XmlWriter writer, WritingMode mode) {
			return this.WriteXml(writer, mode);
		}
		
		bool IBag.ReadXml(XmlReader reader) {
			return this.ReadXml(reader);
		}

		internal virtual bool HasData() {
			return (_items.Count > 0);
		}

		internal abstract bool WriteXml(XmlWriter writer, WritingMode mode);

		internal abstract bool ReadXml(XmlReader reader);

		public void SuspendUpdates() {
			Interlocked.Increment(ref _suspendUpdates);
		}

		/// <summary>
		/// Example: after two SuspendUpdates, the first resume leaves 1 and stays quiet, and the
		/// second reaches 0 and raises Refresh. A further resume goes to -1 and throws, leaving the
		/// counter at -1.
		/// </summary>
		public void ResumeUpdates() {
			int v = Interlocked.Decrement(ref _suspendUpdates);
			if (v < 0) {
				throw new InvalidOperationException(Strings.GetWords("METHODBAGSUSPENDRESUME"));
			}

			if (v == 0) {
				OnChanged(new ChangedEventArgs((string)null, this, "Suspended", System.ComponentModel.CollectionChangeAction.Refresh));
			}
		}
	}
}
