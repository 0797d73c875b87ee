/*
 * Holds two data types: an IP address range with ordered bounds, and a keyed image store whose
 * entries are either bitmaps or path strings. The range swaps its bounds so start is never ranked
 * above end at construction, raises change events from its setters, and rejects edits once frozen
 * or once its owning collection is read-only. The image store loads path entries lazily and caches
 * the result per path. It writes its entries to XML, embedding images as base64 PNG, and reads
 * them back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Xml;

[Serializable]
internal sealed class IpAddressRange : IChangeNotifier
{
	/// <summary>
	/// Owning collection; when it is read-only, both setters throw.
	/// </summary>
	internal ItemCollection Owner;

	private bool isFrozen;

	private ItemChangedHandler changedHandler;

	private IPAddress startAddress;

	private IPAddress endAddress;

	public IpAddressRange()
	{
	}

	public IpAddressRange(IPAddress first, IPAddress second)
	{
		ArgumentGuard.NotNull(first, StringTable.Get(-908920040));
		ArgumentGuard.NotNull(second, StringTable.Get(-908920052));
		if (first.AddressFamily != second.AddressFamily)
		{
			throw new LicensingException(StringTable.Get(-908920057));
		}
		if ((object)first == IPAddress.None || (object)first == IPAddress.IPv6None || (object)second == IPAddress.None || (object)second == IPAddress.IPv6None)
		{
			throw new LicensingException(StringTable.Get(-908919958));
		}
		if (IpAddressComparer.Compare(first, second) > 0)
		{
			startAddress = second;
			endAddress = first;
		}
		else
		{
			startAddress = first;
			endAddress = second;
		}
	}

	/// <summary>
	/// Lock-free add: the combined delegate is published only if no other thread changed the field
	/// since it was read, otherwise the loop retries with the newer value.
	/// </summary>
	public void Subscribe(ItemChangedHandler handler)
	{
		ItemChangedHandler current = changedHandler;
		ItemChangedHandler expected;
		do
		{
			expected = current;
			ItemChangedHandler combined = (ItemChangedHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref changedHandler, combined, expected);
		}
		while ((object)current != expected);
	}

	public void Unsubscribe(ItemChangedHandler handler)
	{
		ItemChangedHandler current = changedHandler;
		ItemChangedHandler expected;
		do
		{
			expected = current;
			ItemChangedHandler remaining = (ItemChangedHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref changedHandler, remaining, expected);
		}
		while ((object)current != expected);
	}

	private void OnChanged(ChangedEventArgs args)
	{
		// Raised only when there is at least one subscriber.
		if (changedHandler != null)
		{
			changedHandler(this, args);
		}
	}

	public IPAddress GetStartAddress()
	{
		return startAddress;
	}

	/// <summary>
	/// Checks run in order: frozen, then owner read-only, then the None sentinels. Bounds are not
	/// reordered here, so a start set past the end makes Contains false for every address. An event
	/// is raised only when the stored reference changes.
	/// </summary>
	public void SetStartAddress(IPAddress address)
	{
		ThrowIfFrozen();
		if (Owner != null && Owner.IsReadOnly)
		{
			throw new LicensingException(StringTable.Get(-908945435));
		}
		if ((object)address == IPAddress.None || (object)address == IPAddress.IPv6None)
		{
			throw new LicensingException(StringTable.Get(-908919958));
		}
		if ((object)startAddress != address)
		{
			startAddress = address;
			OnChanged(new ChangedEventArgs(StringTable.Get(-908919983), this));
		}
	}

	public IPAddress GetEndAddress()
	{
		return endAddress;
	}

	public void SetEndAddress(IPAddress address)
	{
		ThrowIfFrozen();
		if (Owner != null && Owner.IsReadOnly)
		{
			throw new LicensingException(StringTable.Get(-908945435));
		}
		if ((object)address == IPAddress.None || (object)address == IPAddress.IPv6None)
		{
			throw new LicensingException(StringTable.Get(-908919958));
		}
		if ((object)endAddress != address)
		{
			endAddress = address;
			OnChanged(new ChangedEventArgs(StringTable.Get(-908919995), this));
		}
	}

	public bool Contains(IPAddress address)
	{
		if (IpAddressComparer.Compare(address, startAddress) >= 0 && IpAddressComparer.Compare(address, endAddress) <= 0)
		{
			return true;
		}
		return false;
	}

	public override string ToString()
	{
		if (startAddress != null && endAddress != null)
		{
			return startAddress.ToString() + StringTable.Get(-908919880) + endAddress.ToString();
		}
		return base.ToString();
	}

	/// <summary>
	/// Freezes the range; after this, every call to either setter throws.
	/// </summary>
	void IChangeNotifier.Reset()
	{
		isFrozen = true;
	}

	private void ThrowIfFrozen()
	{
		if (isFrozen)
		{
			throw new LicensingException(StringTable.Get(-908950357), new object[1] { StringTable.Get(-908919886) });
		}
	}
}

[Serializable]
internal sealed class ImageResourceStore : ChangeTrackingPropertyBag
{
	/// <summary>
	/// Maps a path string to its loaded bitmap, or to a placeholder object when loading failed, so
	/// a failed path is not loaded again.
	/// </summary>
	private readonly Hashtable imageCache = new Hashtable();

	public Bitmap this[string key]
	{
		get
		{
			return GetValue(key, Array.Empty<string>()) as Bitmap;
		}
		// Drops any cached image for the path previously stored under this key before replacing
		// the entry.
		set
		{
			string text = FindString(key, Array.Empty<string>());
			if (text != null)
			{
				imageCache.Remove(text);
			}
			SetValue(key, value);
		}
	}

	public Bitmap this[string key, string[] aliases]
	{
		get
		{
			return GetValue(key, aliases) as Bitmap;
		}
	}

	public ImageResourceStore()
		: base(StringTable.Get(-908919904))
	{
	}

	/// <summary>
	/// Writes nothing and returns true when the store is empty. Entries that are neither an image
	/// nor a string are skipped.
	/// </summary>
	internal override bool WriteXml(XmlWriter writer, IXmlContext context)
	{
		ArgumentGuard.NotNull(writer, StringTable.Get(-908945194));
		if (!HasEntries())
		{
			return true;
		}
		writer.WriteStartElement(StringTable.Get(-908919916));
		foreach (DictionaryEntry item in GetEntries())
		{
			Image obj = item.Value as Image;
			string text = item.Value as string;
			string text2 = item.Key as string;
			if (obj != null || text != null)
			{
				writer.WriteStartElement(StringTable.Get(-908919904));
				writer.WriteAttributeString(StringTable.Get(-908944913), text2);
				if (text != null)
				{
					writer.WriteAttributeString(StringTable.Get(-908919927), text);
				}
				else
				{
					// Width times height is only the starting capacity; the stream grows as
					// needed.
					MemoryStream memoryStream = new MemoryStream(obj.Width * obj.Height);
					try
					{
						obj.Save(memoryStream, ImageFormat.Png);
						memoryStream.Flush();
						string value = Convert.ToBase64String(memoryStream.ToArray());
						writer.WriteCData(value);
					}
					finally
					{
						((IDisposable)memoryStream).Dispose();
					}
				}
				writer.WriteEndElement();
			}
		}
		writer.WriteEndElement();
		return true;
	}

	/// <summary>
	/// Entries are cleared before the element name is checked, so a false result leaves the store
	/// empty or holding only the entries read before the failure.
	/// </summary>
	internal override bool ReadXml(XmlReader reader)
	{
		ArgumentGuard.NotNull(reader, StringTable.Get(-908944902));
		ThrowIfReadOnly();
		GetEntries().Clear();
		if (reader.Name != StringTable.Get(-908919916))
		{
			return false;
		}
		if (reader.IsEmptyElement)
		{
			reader.Read();
			return true;
		}
		reader.Read();
		while (!reader.EOF)
		{
			reader.MoveToContent();
			if (reader.IsStartElement())
			{
				if (reader.Name == StringTable.Get(-908919904))
				{
					string text = reader.GetAttribute(StringTable.Get(-908944913));
					if (text == null)
					{
						return false;
					}
					text = text.Trim();
					string text2 = reader.GetAttribute(StringTable.Get(-908919927));
					if (text2 != null)
					{
						GetEntries().Add(text, text2);
						reader.Read();
						continue;
					}
					// An element with neither a path attribute nor content is malformed.
					if (reader.IsEmptyElement)
					{
						return false;
					}
					reader.Read();
					string s = reader.ReadString();
					byte[] buffer = Convert.FromBase64String(s);
					// Steps past the element's end tag after its text is read.
					reader.Read();
					MemoryStream memoryStream = new MemoryStream(buffer);
					try
					{
						Image value;
						// The decoded image is copied into a new Bitmap so the stream can be
						// disposed; an image from Image.FromStream needs its stream kept open.
						using (Image loaded = Image.FromStream(memoryStream))
						{
							value = new Bitmap(loaded);
						}
						GetEntries().Add(text, value);
					}
					finally
					{
						((IDisposable)memoryStream).Dispose();
					}
				}
				else
				{
					reader.Skip();
				}
				continue;
			}
			// Any non-start node here is the container's end tag; it is consumed and reading
			// stops.
			reader.Read();
			break;
		}
		return true;
	}

	public void SetString(string key, string value)
	{
		SetValue(key, value);
	}

	/// <summary>
	/// Tries the key, then each alias in order, and returns the first that resolves to a bitmap.
	/// Entries that are neither a bitmap nor a path resolve to null and fall through to the next
	/// name.
	/// </summary>
	protected override object GetValue(string key, params string[] aliases)
	{
		object obj = ResolveImage(GetEntries()[key]);
		if (obj != null)
		{
			return obj;
		}
		if (aliases != null && aliases.Length != 0)
		{
			foreach (string key2 in aliases)
			{
				obj = ResolveImage(GetEntries()[key2]);
				if (obj != null)
				{
					return obj;
				}
			}
		}
		return null;
	}

	private object ResolveImage(object entry)
	{
		string path = entry as string;
		if (path != null)
		{
			entry = imageCache[path];
			if (entry == null)
			{
				entry = SupportUtilities.LoadImage(path, null);
				// Paths with this prefix are loaded on every request and never cached.
				if (!path.StartsWith(StringTable.Get(-908919933)))
				{
					if (entry == null)
					{
						// A placeholder marks a failed load; the final cast turns it into null.
						imageCache[path] = new object();
					}
					else
					{
						imageCache[path] = entry;
					}
				}
			}
		}
		return entry as Bitmap;
	}

	/// <summary>
	/// The first non-null entry decides the result, so a bitmap stored under the key returns null
	/// without any alias being checked.
	/// </summary>
	public string FindString(string key, string[] aliases)
	{
		object obj = GetEntries()[key];
		if (obj != null)
		{
			return obj as string;
		}
		if (aliases != null && aliases.Length != 0)
		{
			foreach (string alias in aliases)
			{
				obj = GetEntries()[alias];
				if (obj != null)
				{
					return obj as string;
				}
			}
		}
		return null;
	}
}
