/*
 * Holds a named piece of content whose bytes can come from a byte array, stored text or base64, a
 * file path or a source URL, and builds those bytes on demand. Each setter first checks the
 * read-only flag, then replaces one source and raises a change notification only when the value
 * differs. WriteXml writes the name, path and URL, then writes the content as CDATA text or base64
 * and keeps that encoded form in mEncodedData. ReadXml restores these fields but not the bytes,
 * which GetData rebuilds later. Once Clear2 runs, every setter and ReadXml throw.
 */
#pragma warning disable 1591

[System.Serializable()]
internal sealed class DataEntry : IEventSource
{
	/// <summary>
	/// Set only by Clear2 and never reset here; ThrowIfReadOnly checks it.
	/// </summary>
	private bool mReadOnly;
	private StatusChangedHandler mChanged;
	private string mName;
	private byte[] mData;
	/// <summary>
	/// Content in serialized form: plain text when mIsText is set, otherwise base64; null when
	/// there is none.
	/// </summary>
	private string mEncodedData;
	private bool mIsText;
	/// <summary>
	/// Cached decoded text, filled by GetText and cleared by SetData.
	/// </summary>
	private string mText;
	private string mFilePath;
	private string mSourceUrl;

	public DataEntry()
	{
	}

	public DataEntry(string name, byte[] data)
	{
		mName = name;
		mData = data;
	}

	/// <summary>
	/// Compare-and-swap loop: combines the handler with a snapshot of the chain and retries if
	/// another thread replaced mChanged in between, so concurrent adds are not lost.
	/// </summary>
	public void AddHandler(StatusChangedHandler value)
	{
		StatusChangedHandler prev_value;
		StatusChangedHandler curr_value = mChanged;
		do
		{
			prev_value = curr_value;
			StatusChangedHandler new_value = (StatusChangedHandler)System.Delegate.Combine(prev_value, value);
			curr_value = System.Threading.Interlocked.CompareExchange(ref mChanged, new_value, prev_value);
		} while ((object)curr_value != (object)prev_value);
	}

	/// <summary>
	/// Same retry loop as AddHandler; removing a handler that is not in the chain leaves the chain
	/// as it was.
	/// </summary>
	public void RemoveHandler(StatusChangedHandler value)
	{
		StatusChangedHandler prev_value;
		StatusChangedHandler curr_value = mChanged;
		do
		{
			prev_value = curr_value;
			StatusChangedHandler new_value = (StatusChangedHandler)System.Delegate.Remove(prev_value, value);
			curr_value = System.Threading.Interlocked.CompareExchange(ref mChanged, new_value, prev_value);
		} while ((object)curr_value != (object)prev_value);
	}

	private void OnChanged(ChangedEventArgs e)
	{
		if (mChanged != null)
		{
			mChanged(this, e);
		}
	}

	public string GetName()
	{
		return mName;
	}

	public void SetName(string value)
	{
		ThrowIfReadOnly();

		if(mName != value)
		{
			mName = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764963), this));
		}
	}

	/// <summary>
	/// Sources are tried in order: URL, then encoded data (UTF-8 when text, base64 otherwise), then
	/// file path. The result is cached in mData, and an exception while opening or reading the file
	/// leaves it null.
	/// </summary>
	public byte[] GetData()
	{
		if (mData == null)
		{
			if (mSourceUrl != null)
				mData = SecurityConfig.ReadAllBytes(mSourceUrl);
			else if (mEncodedData != null)
			{
				if (mIsText)
					mData = System.Text.Encoding.UTF8.GetBytes(mEncodedData);
				else
					mData = System.Convert.FromBase64String(mEncodedData);
			}
			else if (mFilePath != null)
			{
				try
				{
					using (System.IO.FileStream fileStream = new System.IO.FileStream(mFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					{
						mData = new byte[fileStream.Length];
						fileStream.Read(mData, 0, mData.Length);
					}
				}
				catch
				{
				}
			}
		}

		return mData;
	}

	public void SetData(byte[] value)
	{
		ThrowIfReadOnly();

		// This is a reference comparison, so passing the same array again after editing its
		// contents raises no notification.
		if(mData != value)
		{
			mData = value;
			// Clearing the other sources keeps GetText and WriteXml from returning stale content;
			// mIsText is kept, so a text entry decodes the new bytes as UTF-8.
			mText = null;
			mEncodedData = null;
			mSourceUrl = null;
			mFilePath = null;

			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159783364), this));
		}
	}

	public bool GetIsText()
	{
		return mIsText;
	}

	public void SetIsText(bool value)
	{
		ThrowIfReadOnly();

		if (mIsText != value)
		{
			mIsText = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159783391), this));
		}
	}

	public string GetText()
	{
		if (!mIsText)
			return null;

		if (mText == null)
		{
			// Stored text is used directly unless a URL is set, in which case the bytes fetched by
			// GetData are decoded.
			if (mSourceUrl == null && mEncodedData != null)
			{
				mText = mEncodedData;
			}
			else if (GetData() != null)
			{
				mText = System.Text.Encoding.UTF8.GetString(GetData());
			}
		}

		return mText;
	}

	public void SetText(string value)
	{
		ThrowIfReadOnly();

		// GetText may load data from a URL or file just for this comparison.
		if (value != GetText())
		{
			mIsText = true;

			// Nulling mData makes GetData rebuild the bytes from the new text as UTF-8.
			mData = null;

			mEncodedData = value;
			mText = value;
			mSourceUrl = null;
			mFilePath = null;

			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159783364), this));
		}
	}

	public string GetFilePath()
	{
		return mFilePath;
	}

	public void SetFilePath(string value)
	{
		ThrowIfReadOnly();

		if (mFilePath != value)
		{
			mFilePath = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159783404), this));
		}
	}

	public string GetSourceUrl()
	{
		return mSourceUrl;
	}

	public void SetSourceUrl(string value)
	{
		ThrowIfReadOnly();

		if (mSourceUrl != value)
		{
			// Validation runs only when the URL actually changes.
			ArgumentGuard.Validate(value, true);

			mSourceUrl = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159768407), this));
		}
	}

	public string GetEffectiveSource()
	{
		// A URL takes precedence over a file path, the same order GetData uses.
		if (mSourceUrl != null)
		{
			return mSourceUrl;
		}
		else
		{
			return mFilePath;
		}
	}

	/// <summary>
	/// Writes to XmlWriter
	/// </summary>
	/// <param name="writer">Represents a writer that provides fast, noncached, forward-only access to XML data.</param>
	public void WriteXml(System.Xml.XmlWriter writer, SaveOptions sc)
	{
		CallerGuard.ThrowIfNull(writer, StringLookup.GetString(1159763521));
		writer.WriteStartElement(StringLookup.GetString(1159783393));

		// The start element has already been written when this throws, so the writer holds an
		// unfinished element.
		if (mName == null)
			throw new LicensingException(StringLookup.GetString(1159783408), new object[] { StringLookup.GetString(1159764963), GetType() });

		writer.WriteAttributeString(StringLookup.GetString(1159763770), mName);

		// Re-reads the file so the output matches it; the failure is rethrown only when no earlier
		// content exists to write instead.
		if (sc == SaveOptions.WriteFiles && mFilePath != null)
		{
			try
			{
				using (System.IO.FileStream fileStream = new System.IO.FileStream(mFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
				{
					mData = new byte[fileStream.Length];
					mEncodedData = null;
					fileStream.Read(mData, 0, mData.Length);
				}
			}
			catch
			{
				if (mData == null && mEncodedData == null)
					throw;
			}
		}

		if (mFilePath != null)
			writer.WriteAttributeString(StringLookup.GetString(1159782943), mFilePath);

		if (mSourceUrl != null)
			writer.WriteAttributeString(StringLookup.GetString(1159765021), mSourceUrl);

		// Text is written as CDATA with two marker attributes, and anything else as base64; either
		// encoded form stays cached for later writes.
		if (mIsText)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159782956), StringLookup.GetString(1159758045));
			writer.WriteAttributeString(StringLookup.GetString(1159765011), StringLookup.GetString(1159765027));
			if (mData != null || mEncodedData != null)
			{
				if (mEncodedData == null)
					mEncodedData = System.Text.Encoding.UTF8.GetString(mData);

				writer.WriteCData(mEncodedData);
			}
		}
		else if(mData != null || mEncodedData != null)
		{
			if(mEncodedData == null)
				mEncodedData = System.Convert.ToBase64String(mData);

			writer.WriteString(mEncodedData);
		}

		writer.WriteEndElement();
	}

	/// <summary>
	/// Read data from XmlReader
	/// </summary>
	/// <param name="reader">Represents a reader that provides fast, noncached, forward-only access to XML data.</param>
	public void ReadXml(System.Xml.XmlReader reader)
	{
		CallerGuard.ThrowIfNull(reader, StringLookup.GetString(1159763749));

		ThrowIfReadOnly();

		// Only the byte array and encoded data are cleared here; mText keeps its earlier cached
		// value.
		mData = null;
		mEncodedData = null;

		mName = reader.GetAttribute(StringLookup.GetString(1159763770));
		mFilePath = reader.GetAttribute(StringLookup.GetString(1159782943));
		if (mName == null)
		{
			if (mFilePath == null)
			{
				throw new LicensingException(StringLookup.GetString(1159782945), new object[] { StringLookup.GetString(1159763770), reader.Name });
			}

			// Falls back to the file name from the path, e.g. "docs/a.txt" gives "a.txt".
			mName = System.IO.Path.GetFileName(mFilePath);
		}

		var a = reader.GetAttribute(StringLookup.GetString(1159782956));
		// Text mode is set only when the attribute exactly equals the looked-up value.
		mIsText = (a != null && a == StringLookup.GetString(1159758045));
		mSourceUrl = reader.GetAttribute(StringLookup.GetString(1159765021));

		mEncodedData = reader.ReadElementString();
		// Empty content is stored as null, so GetData moves on to the file path.
		if (mEncodedData.Length == 0)
			mEncodedData = null;
	}

	/// <summary>
	/// Makes the entry read-only for good, since nothing here clears the flag.
	/// </summary>
	void IEventSource.Clear2()
	{
		mReadOnly = true;
	}

	private void ThrowIfReadOnly()
	{
		if (mReadOnly)
		{
			throw new LicensingException(StringLookup.GetString(1159764982), new object[] { StringLookup.GetString(1159782981) });
		}
	}
}

#pragma warning restore 1591
