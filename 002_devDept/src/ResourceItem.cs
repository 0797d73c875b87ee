using System;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// Holds one named resource whose bytes come from inline data, stored text, an address or a file.
/// Once frozen through IChangeNotifier.Reset, every setter that calls ThrowIfFrozen throws.
/// </summary>
[Serializable]
internal sealed class ResourceItem : IChangeNotifier
{
	#region Constructors

	public ResourceItem()
	{
	}

	public ResourceItem(string name, byte[] data)
	{
		this.name = name;
		this.data = data;
	}

	#endregion

	#region Data Members

	// Set once the item has been locked against further changes.
	private bool frozen;

	private string name;

	// Raw data.
	private byte[] data;

	// Stored form of the data, either plain text or Base64.
	private string storedText;

	// Whether the data is text.
	private bool isText;

	// Decoded text.
	private string text;

	// Optional file to read the raw data from.
	private string filename;

	// Optional address to read the raw data from.
	private string url;

	#endregion

	#region Events

	private event ItemChangedHandler Changed;

	/// <summary>
	/// Adds a handler that is called when this instance changes.
	/// </summary>
	/// <param name="handler">The handler to add.</param>
	public void Subscribe(ItemChangedHandler handler)
	{
		Changed += handler;
	}

	/// <summary>
	/// Removes a handler previously added with <see cref="Subscribe">Subscribe</see>.
	/// </summary>
	/// <param name="handler">The handler to remove.</param>
	public void Unsubscribe(ItemChangedHandler handler)
	{
		Changed -= handler;
	}

	private void OnChanged(ChangedEventArgs e)
	{
		if (Changed != null)
			Changed(this, e);
	}

	#endregion

	#region Get/Set Name

	/// <summary>
	/// Gets the name of this <see cref="ResourceItem">ResourceItem</see> object.
	/// </summary>
	/// <returns>The string name of the resource.</returns>
	public string GetName()
	{
		return name;
	}

	/// <summary>
	/// Sets the name of this <see cref="ResourceItem">ResourceItem</see> object.
	/// </summary>
	/// <param name="name">The string name of the resource.</param>
	public void SetName(string name)
	{
		ThrowIfFrozen();
		if (this.name != name)
		{
			this.name = name;
			OnChanged(new ChangedEventArgs(StringTable.plg(-908950352), this));
		}
	}

	#endregion

	#region Get/Set Data

	/// <summary>
	/// Gets the raw data.
	/// </summary>
	/// <returns>The raw data as a byte array.</returns>
	public byte[] GetData()
	{
		// Loads lazily and caches the result in data. The order is address, then stored text, then
		// file. A file path therefore only takes effect while data, storedText and url are all
		// null.
		if (data == null)
		{
			if (url != null)
			{
				data = SupportUtilities.ReadAllBytes(url);
			}
			else if (storedText != null)
			{
				// isText chooses how storedText is decoded: UTF-8 for text, Base64 otherwise. Text
				// that is not valid Base64 makes Convert throw a FormatException.
				if (isText)
					data = Encoding.UTF8.GetBytes(storedText);
				else
					data = Convert.FromBase64String(storedText);
			}
			else if (filename != null)
			{
				// If filename is set, try to load it.
				try
				{
					// Any file error is swallowed, so the method returns null. Because data stays
					// null, the next call tries the file again.
					using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
					{
						data = new byte[fileStream.Length];
						fileStream.Read(data, 0, data.Length);
					}
				}
				catch { }
			}
		}

		return data;
	}

	/// <summary>
	/// Sets the raw data. All other redundant data is cleared.
	/// </summary>
	/// <param name="data">The data to be set as a byte array.</param>
	public void SetData(byte[] data)
	{
		ThrowIfFrozen();
		// This is a reference comparison, so changing the same array in place raises no event.
		// Clearing the other forms makes this array the only source.
		if (this.data != data)
		{
			this.data = data;
			this.text = null;
			this.storedText = null;
			url = null;
			filename = null;
			OnChanged(new ChangedEventArgs(StringTable.plg(-908919093), this));
		}
	}

	#endregion

	#region Get/Set Text

	/// <summary>
	/// Gets whether the data is text.
	/// </summary>
	/// <returns>True if the data is text, otherwise false.</returns>
	public bool GetIsText()
	{
		return isText;
	}

	/// <summary>
	/// Sets whether the data is text.
	/// </summary>
	/// <param name="isText">True if the data is text.</param>
	public void SetIsText(bool isText)
	{
		ThrowIfFrozen();
		if (this.isText != isText)
		{
			this.isText = isText;
			OnChanged(new ChangedEventArgs(StringTable.plg(-908919490), this));
		}
	}

	/// <summary>
	/// Gets the data as text.
	/// </summary>
	/// <returns>The text, or null if the data is not text.</returns>
	public string GetText()
	{
		if (!isText)
			return null;

		if (text == null)
		{
			// Without an address, storedText already is the text. Otherwise the bytes are decoded,
			// and they are cached by the first GetData call.
			if (url == null && storedText != null)
				text = storedText;
			else if (GetData() != null)
				text = Encoding.UTF8.GetString(GetData());
		}

		return text;
	}

	/// <summary>
	/// Sets the data as text. All other redundant data is cleared.
	/// </summary>
	/// <param name="text">The text to be set.</param>
	public void SetText(string text)
	{
		ThrowIfFrozen();
		// Comparing against GetText may load the data first. This uses the same property key as
		// SetData.
		if (text != GetText())
		{
			isText = true;
			data = null;
			storedText = text;
			this.text = text;
			url = null;
			filename = null;
			OnChanged(new ChangedEventArgs(StringTable.plg(-908919093), this));
		}
	}

	#endregion

	#region Get/Set Source

	/// <summary>
	/// Gets the file the raw data is read from.
	/// </summary>
	/// <returns>The file path.</returns>
	public string GetFilePath()
	{
		return filename;
	}

	/// <summary>
	/// Sets the file the raw data is read from.
	/// </summary>
	/// <param name="filename">The file path.</param>
	public void SetFilePath(string filename)
	{
		ThrowIfFrozen();
		if (this.filename != filename)
		{
			this.filename = filename;
			OnChanged(new ChangedEventArgs(StringTable.plg(-908919501), this));
		}
	}

	/// <summary>
	/// Gets the address the raw data is read from.
	/// </summary>
	/// <returns>The address.</returns>
	public string GetUrl()
	{
		return url;
	}

	/// <summary>
	/// Sets the address the raw data is read from.
	/// </summary>
	/// <param name="url">The address.</param>
	public void SetUrl(string url)
	{
		ThrowIfFrozen();
		if (this.url != url)
		{
			ClipboardHelper.vzw(url, true);
			this.url = url;
			OnChanged(new ChangedEventArgs(StringTable.plg(-908939409), this));
		}
	}

	/// <summary>
	/// Gets the address if set, otherwise the file path.
	/// </summary>
	/// <returns>The source of the raw data.</returns>
	public string GetSource()
	{
		// The address wins over the file, in the same order GetData uses.
		if (url != null)
			return url;

		return filename;
	}

	#endregion

	#region Write/Read

	/// <summary>
	/// Writes this instance to an <see cref="XmlWriter">XmlWriter</see>.
	/// </summary>
	/// <param name="xw">XmlWriter to write into.</param>
	/// <param name="mode">The binary data mode to use.</param>
	public void WriteXml(XmlWriter xw, IXmlContext mode)
	{
		ArgumentGuard.vlq(xw, StringTable.plg(-908945194));

		xw.WriteStartElement(StringTable.plg(-908919520));

		// A missing name is derived from the file, e.g. "C:\img\logo.png" gives "logo.png". The
		// field is changed without a Changed event.
		if (name == null && filename != null)
			name = Path.GetFileName(filename);

		if (name == null)
			throw new LicensingException(StringTable.plg(-908919529), new object[] { StringTable.plg(-908950352), GetType() });

		xw.WriteAttributeString(StringTable.plg(-908944913), name);

		// Embedding re-reads the file and drops storedText, so it is re-encoded from the fresh
		// bytes. If the read fails, the content already held is written instead. The error is
		// rethrown only when there is nothing to write.
		if (mode == IXmlContext.EmbedData && filename != null)
		{
			try
			{
				using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					data = new byte[fileStream.Length];
					storedText = null;
					fileStream.Read(data, 0, data.Length);
				}
			}
			catch
			{
				if (data == null && storedText == null)
					throw;
			}
		}

		if (filename != null)
			xw.WriteAttributeString(StringTable.plg(-908919426), filename);

		if (url != null)
			xw.WriteAttributeString(StringTable.plg(-908950678), url);

		// Text is written as CDATA and binary as Base64. In both cases the encoded form is kept in
		// storedText for later writes.
		if (isText)
		{
			xw.WriteAttributeString(StringTable.plg(-908919437), StringTable.plg(-908947495));
			xw.WriteAttributeString(StringTable.plg(-908950696), StringTable.plg(-908950712));

			if (data != null || storedText != null)
			{
				if (storedText == null)
					storedText = Encoding.UTF8.GetString(data);

				xw.WriteCData(storedText);
			}
		}
		else if (data != null || storedText != null)
		{
			if (storedText == null)
				storedText = Convert.ToBase64String(data);

			xw.WriteString(storedText);
		}

		xw.WriteEndElement();
	}

	/// <summary>
	/// Reads from an <see cref="XmlReader">XmlReader</see> into this instance.
	/// </summary>
	/// <param name="xr">XmlReader to read from.</param>
	/// <remarks>
	/// When the name is missing, it is taken from the filename.
	/// </remarks>
	public void ReadXml(XmlReader xr)
	{
		ArgumentGuard.vlq(xr, StringTable.plg(-908944902));

		ThrowIfFrozen();

		// Both are cleared first so GetData re-derives the content from this element.
		data = null;
		storedText = null;

		name = xr.GetAttribute(StringTable.plg(-908944913));

		filename = xr.GetAttribute(StringTable.plg(-908919426));

		if (name == null)
		{
			if (filename == null)
				throw new LicensingException(StringTable.plg(-908919456), new object[] { StringTable.plg(-908944913), xr.Name });
			name = Path.GetFileName(filename);
		}

		string textAttribute = xr.GetAttribute(StringTable.plg(-908919437));
		// Only an exact match marks the data as text. A missing attribute means binary.
		isText = textAttribute != null && textAttribute == StringTable.plg(-908947495);

		url = xr.GetAttribute(StringTable.plg(-908950678));

		// An empty element leaves storedText null. GetData then falls through to the file when no
		// address is set.
		storedText = xr.ReadElementString();
		if (storedText.Length == 0)
			storedText = null;
	}

	#endregion

	/// <summary>
	/// Nothing in this class clears frozen again.
	/// </summary>
	void IChangeNotifier.Reset()
	{
		frozen = true;
	}

	private void ThrowIfFrozen()
	{
		if (frozen)
			throw new LicensingException(StringTable.plg(-908950357), new object[] { StringTable.plg(-908919484) });
	}
}
