/*
 * Keeps a license document made of activation licenses, attribute and note maps, relations, an
 * optional credential and a read-only payload, and stores it as XML. The XML is written either as
 * plain text or encrypted, to the file system or to isolated storage. Changes in any child
 * collection or item are passed to the document's single changed event, and each hop pushes its
 * sender onto the event's source stack. Loading runs LoadWithFallback, then LoadFile, LoadStream
 * and ReadXml; saving runs Commit or Save, then SaveToPath, WriteToStream and ToXml. A failed save
 * moves to a local cache copy and then to isolated storage, and a stored fingerprint lets a later
 * load report whether the file was altered.
 */
#region usings
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;
#endregion

/// <summary>
/// Persistent license document with its product licenses, activations and credential.
/// </summary>
[ComVisible(true), Serializable]
internal sealed class LicenseDocument : IDisposable, ICloneable, IEventSource
{
	/// <summary>
	/// Set once the document must no longer be changed.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isLocked;

	/// <summary>
	/// Subscribers to the document's change event. They are added and removed under lock(this), but
	/// the event is raised without that lock.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StatusChangedHandler changed;

	/// <summary>
	/// Created on the first Add and then reused, so the same delegate can later be removed from an
	/// item.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StatusChangedHandler itemChangedHandler;

	/// <summary>
	/// Guards Dispose against being re-entered while the contained licenses are being disposed.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool disposing;

	/// <summary>
	/// Its changes are raised under the same property name as the element that ToXml writes the map
	/// under.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ObservableStringDictionary attributes;

	/// <summary>
	/// File name.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string location;

	/// <summary>
	/// Physical path of the file kept in isolated storage.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string storagePhysicalPath;

	/// <summary>
	/// Value from GetFileFingerprint, kept in the XML. Zero means none, and LoadStream then reports
	/// LocationState.Unknown.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ulong fileFingerprint;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string title;

	/// <summary>
	/// Earlier location of the file, recorded when a save had to go elsewhere. DeleteFiles removes
	/// it too when asked.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string fallbackPath;

	/// <summary>
	/// Used by Commit as the target name in place of a generated one when saving to the data
	/// directory.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string alternatePath;

	/// <summary>
	/// Flags. SharedFolder makes Commit save under the storage path.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SaveLocations options;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ActivationLicenseCollection items;

	/// <summary>
	/// Outcome of the fingerprint comparison made by the last load. Commit sets it to Unaltered
	/// after writing.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LocationState loadState;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int revision;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EntryCollection relations;

	/// <summary>
	/// The Embedded flag makes IsReadOnly true and changes GetDisplayName.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LocationDispositions capabilities;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private VisualStyle credential;

	/// <summary>
	/// A license held read-only and written inside its own wrapper element.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ActivationLicense payload;

	/// <summary>
	/// New GUID, formatted with a format string from the string table.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string identifier = Guid.NewGuid ().ToString (StringTable.Get (-908950506));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ObservableStringDictionary notes = new ObservableStringDictionary ();

	/// <summary>
	/// Written to the XML only when false.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool enabled = true;

	/// <summary>
	/// Each collection gets a handler so its changes reach the document's listeners. The other
	/// constructors chain here before loading, so the handlers already exist when ReadXml fills the
	/// collections.
	/// </summary>
	public LicenseDocument ()
	{
		items = new ActivationLicenseCollection (this);
		items.AddChangedHandler (new ChangeEventHandler (OnItemsChanged));

		attributes = new ObservableStringDictionary ();
		attributes.AddItemChangedHandler (new ChangeEventHandler (OnAttributesChanged));

		relations = new EntryCollection ();
		relations.AddChangedHandler (new ChangeEventHandler (OnRelationsChanged));
	}

	/// <summary>
	/// Creates a new document and
	/// initializes it with the specified file.
	/// </summary>
	public LicenseDocument (string fileName)
		: this ()
	{
		LoadFile (fileName);
	}

	/// <summary>
	/// Creates a new document and
	/// initializes it with the specified file.
	/// </summary>
	public LicenseDocument (string fileName, bool preferStorage)
		: this ()
	{
		LoadWithFallback (fileName, preferStorage);
	}

	void IEventSource.AddHandler(StatusChangedHandler handler)
	{
		lock (this) { changed += handler; }
	}

	void IEventSource.RemoveHandler(StatusChangedHandler handler)
	{
		lock (this) { changed -= handler; }
	}

	/// <summary>
	/// Forwards an event whose source stack a child has already filled.
	/// </summary>
	private void OnChanged(ChangedEventArgs e)
	{
		if (changed != null)
			changed (this, e);
	}

	/// <summary>
	/// Pushes the collection that changed, so listeners can see which collection raised the event.
	/// </summary>
	private void OnChanged(object sender, string propertyName, object item, CollectionChangeAction action)
	{
		if (changed != null)
		{
			var nc = new ChangedEventArgs (propertyName, this, item, action);
			nc.GetSourceStack ().Push (sender);
			changed (this, nc);
		}
	}

	/// <summary>
	/// Used for the document's own properties, so the document itself is the first entry on the
	/// stack.
	/// </summary>
	private void OnChanged(string propertyName)
	{
		if (changed != null)
		{
			var nc = new ChangedEventArgs (propertyName, this);
			nc.GetSourceStack ().Push (this);
			changed (this, nc);
		}
	}

	/// <summary>
	/// The event is raised first, then the subscription to the element is updated.
	/// </summary>
	private void OnRelationsChanged(object sender, CollectionChangeArgs e)
	{
		OnChanged (sender, StringTable.Get (-908920540), e.GetElement (), e.GetChangeAction ());
		TrackItem (e);
	}

	private void OnItemsChanged(object sender, CollectionChangeArgs e)
	{
		OnChanged (sender, StringTable.Get (-908920556), e.GetElement (), e.GetChangeAction ());
		TrackItem (e);
	}

	/// <summary>
	/// Subscribes to added elements so their own changes bubble up, and unsubscribes removed ones.
	/// Elements are used as IEventSource, and any other action leaves the subscriptions as they
	/// are.
	/// </summary>
	private void TrackItem(CollectionChangeArgs e)
	{
		var notifier = e.GetElement () as IEventSource;
		if (e.GetChangeAction () == CollectionChangeAction.Add)
		{
			if (itemChangedHandler == null)
				itemChangedHandler = new StatusChangedHandler (OnItemChanged);
			notifier.AddHandler (itemChangedHandler);
		}
		else if (e.GetChangeAction () == CollectionChangeAction.Remove)
			notifier.RemoveHandler (itemChangedHandler);
	}

	/// <summary>
	/// Adds the item to the stack the item started, so the stack shows the path from the item up to
	/// the document.
	/// </summary>
	private void OnItemChanged(object sender, ChangedEventArgs e)
	{
		e.GetSourceStack ().Push (sender);
		OnChanged (e);
	}

	private void OnAttributesChanged(object sender, CollectionChangeArgs e)
	{
		OnChanged (sender, StringTable.Get (-908920565), e.GetElement (), e.GetChangeAction ());
	}

	/// <summary>
	/// Disposes the contained licenses and empties the collection.
	/// </summary>
	public void Dispose()
	{
		// Disposes every license and then empties the collection. The flag makes a nested call
		// return at once.
		if (disposing)
			return;

		disposing = true;
		foreach (ActivationLicense license in items)
			license.Dispose ();
		items.Clear ();
		GC.SuppressFinalize (this);
		disposing = false;
	}

	public string GetIdentifier() { return identifier; }

	/// <summary>
	/// Throws once the document is locked, and raises the change only when the value really
	/// differs.
	/// </summary>
	public void SetIdentifier(string value)
	{
		EnsureWritable ();
		if (identifier != value)
		{
			identifier = value;
			OnChanged (StringTable.Get (-908920460));
		}
	}

	/// <summary>
	/// True when capabilities holds Embedded, which ApplyCapabilityFlag sets on a restricted
	/// runtime.
	/// </summary>
	public bool IsReadOnly() { return (capabilities & LocationDispositions.Embedded) != 0; }

	public ObservableStringDictionary GetAttributeMap() { return attributes; }

	public ObservableStringDictionary GetNotes() { return notes; }

	public string GetLocation() { return location; }

	public string GetTitle() { return title; }

	/// <summary>
	/// Has no EnsureWritable call, so the title can still change after Clear2 has locked the
	/// document.
	/// </summary>
	public void SetTitle(string value)
	{
		if (value == title)
			return;

		title = value;
		OnChanged (StringTable.Get (-908920467));
	}

	/// <summary>
	/// Checked in order: with no location a fixed message is returned; when capabilities equals
	/// exactly Embedded a second message is returned; otherwise the path is returned.
	/// </summary>
	public string GetDisplayName()
	{
		if (location == null)
			return Formatter.FormatMessage (StringTable.Get (-908924939), Array.Empty<object> ());
		if (capabilities == LocationDispositions.Embedded)
			return Formatter.FormatMessage (StringTable.Get (-908920477), Array.Empty<object> ());
		return location;
	}

	public string GetFallbackPath() { return fallbackPath; }

	public void SetFallbackPath(string value)
	{
		if (fallbackPath != value)
		{
			fallbackPath = value;
			OnChanged (StringTable.Get (-908920501));
		}
	}

	public string GetAlternatePath() { return alternatePath; }

	public void SetAlternatePath(string value)
	{
		if (alternatePath != value)
		{
			alternatePath = value;
			OnChanged (StringTable.Get (-908920398));
		}
	}

	public SaveLocations GetOptions() { return options; }

	public void SetOptions(SaveLocations value)
	{
		EnsureWritable ();
		if (options != value)
		{
			options = value;
			OnChanged (StringTable.Get (-908920426));
		}
	}

	public ActivationLicenseCollection GetItems() { return items; }

	/// <summary>
	/// Returns the same live collection as GetItems.
	/// </summary>
	public ActivationLicenseCollection GetItemsView() { return GetItems (); }

	public LocationState GetLoadState() { return loadState; }

	public int GetRevision() { return revision; }

	public void SetRevision(int value)
	{
		EnsureWritable ();
		if (revision != value)
		{
			revision = value;
			OnChanged (StringTable.Get (-908920437));
		}
	}

	public bool IsEnabled() { return enabled; }

	public void SetEnabled(bool value)
	{
		EnsureWritable ();
		if (enabled != value)
		{
			enabled = value;
			OnChanged (StringTable.Get (-908920336));
		}
	}

	public EntryCollection GetRelations() { return relations; }

	public LocationDispositions GetCapabilities() { return capabilities; }

	/// <summary>
	/// Gets the associated credential, creating a default one when missing.
	/// </summary>
	public VisualStyle GetCredential()
	{
		// A missing credential is created as a default one through AttachCredential(null), and no
		// change event is raised for it.
		if (credential == null)
			AttachCredential (null);
		return credential;
	}

	/// <summary>
	/// Sets the associated credential.
	/// </summary>
	public void SetCredential(VisualStyle value)
	{
		EnsureWritable ();
		// Compares by reference, so handing back the same instance raises nothing.
		if (ReferenceEquals (credential, value) is false)
		{
			AttachCredential (value);
			OnChanged (StringTable.Get (-908920366));
		}
	}

	/// <summary>
	/// Replaces the credential and moves the subscription, so the old credential no longer raises
	/// changes into this document. A null value becomes a new credential with the default color.
	/// </summary>
	private void AttachCredential(VisualStyle value)
	{
		if (value == null)
			value = new VisualStyle (VisualStyle.DefaultColor);

		if (credential != null)
			credential.Unsubscribe (new ItemChangedHandler (OnCredentialChanged));

		credential = value;
		credential.Subscribe (new ItemChangedHandler (OnCredentialChanged));
	}

	/// <summary>
	/// Sets the credential property name when the child left it empty, then forwards the event.
	/// </summary>
	private void OnCredentialChanged(object sender, ChangedEventArgs e)
	{
		e.GetSourceStack ().Push (sender);
		if (e.GetPropertyName () == null)
		{
			e.SetPropertyName (StringTable.Get (-908920366));
		}
		OnChanged (e);
	}

	public ActivationLicense GetPayload() { return payload; }

	/// <summary>
	/// Throws when locked. The old payload's handler is removed first. The new payload is made
	/// read-only and pointed back at this document before the document subscribes to it.
	/// </summary>
	public void SetPayload(ActivationLicense value)
	{
		EnsureWritable ();
		if (!ReferenceEquals (payload, value))
		{
			if (payload != null)
				((IEventSource)payload).RemoveHandler (new StatusChangedHandler (OnPayloadChanged));

			payload = value;
			if (value != null)
				value.SetReadOnly (true);

			if (payload != null)
			{
				payload.document = this;
				((IEventSource)payload).AddHandler (new StatusChangedHandler (OnPayloadChanged));
			}
			OnChanged (StringTable.Get (-908920769));
		}
	}

	private void OnPayloadChanged(object sender, ChangedEventArgs e)
	{
		e.GetSourceStack ().Push (sender);
		OnChanged (e);
	}

	/// <summary>
	/// Locks the document for good, and every setter that calls EnsureWritable then throws. No
	/// member shown unlocks it.
	/// </summary>
	public void Clear2() { isLocked = true; }

	internal void ApplyCapabilityFlag()
	{
		if (ArgumentGuard.IsRestrictedRuntime ())
			capabilities |= LocationDispositions.Embedded;
	}

	/// <summary>
	/// Throws a LicensingException while the document is locked.
	/// </summary>
	private void EnsureWritable()
	{
		if (isLocked)
			throw new LicensingException (StringTable.Get (-908950357), new object[] { StringTable.Get (-908920795) });
	}

	/// <summary>
	/// Gets the licenses of this document that allow the specified assembly.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public ICollection FindItems(string assemblyName)
	{
		var collection = new ArrayList ();
		foreach (ActivationLicense license in items)
		{
			if (license.IsAssemblyTrusted (assemblyName))
				collection.Add (license);
		}

		return collection;
	}

	/// <summary>
	/// Resets the document.
	/// </summary>
	public void Reset2()
	{
		// Clears only attributes, items, location, options, revision and capabilities. ReadXml
		// clears relations and the credential on its own.
		attributes.Clear ();
		items.Clear ();
		location = null;
		options = 0;
		revision = 0;
		capabilities = 0;
	}

	/// <summary>
	/// Loads the file, first trying isolated storage and the local cache when asked to.
	/// </summary>
	public void LoadWithFallback(string fileName, bool preferStorage)
	{
		if (fileName == null)
			throw new ArgumentNullException (StringTable.Get (-908920809));

		// A name that already carries the storage prefix goes straight to LoadFile.
		if (preferStorage && !fileName.StartsWith (StringTable.Get (-908920822)))
		{
			// Made a full path so the storage hash and the cache name match the ones SaveToPath
			// built from the full path.
			fileName = Path.GetFullPath (fileName);
			if (StorageFileExists (fileName))
			{
				try
				{
					LoadFile (StringTable.Get (-908920822) + fileName);
					return;
				}
				catch { }
			}

			// A path that already lies in the cache isn't looked up in the cache again.
			if (!IsLocalCachePath (fileName))
			{
				string cacheFile = GetTempFilePath (fileName);
				if (File.Exists (cacheFile))
				{
					try
					{
						LoadFile (cacheFile);
						return;
					}
					catch { }
				}
			}
		}

		LoadFile (fileName);
	}

	/// <summary>
	/// Loads the specified file from isolated storage or the file system.
	/// </summary>
	public void LoadFile(string fileName)
	{
		if (fileName == null)
			throw new ArgumentNullException (StringTable.Get (-908920710));

		try {
			if (fileName.StartsWith (StringTable.Get (-908920822)))
			{
				#region From IsolatedStorage

				// Isolated storage is refused when SecurityConfig reports Rijndael unavailable.
				if (SecurityConfig.IsRijndaelUnavailable ())
					throw new LicensingException (StringTable.Get (-908920723));

				IsolatedStorageFileStream iss = null;
				try
				{
					// Drops the first nine characters, which the code removes as the prefix, and
					// hashes the rest into the stored file name.
					string actualStorageFileName = GetStorageFileName (fileName.Substring (9));
					IsolatedStorageFile file = GetStorage ();
					iss = new IsolatedStorageFileStream (actualStorageFileName, FileMode.Open, FileAccess.Read, file);
					LoadStream (iss);
					// the full scheme identifies a file kept in IsolatedStorage
					location = fileName;
					// Reset before the lookup, so it stays null when the field can't be read.
					storagePhysicalPath = null;
					try
					{
						// obtain the physical path of the file from within IsolatedStorageFileStream
						string str = iss.GetType ().InvokeMember (StringTable.Get (-908920752),
							BindingFlags.Instance
							| BindingFlags.NonPublic
							| BindingFlags.GetField, null, iss, new object[0]) as string;
						if (str != null)
						{
							storagePhysicalPath = str;
						}
					}
					catch
					{
					}
				}
				finally
				{
					if (iss != null)
						iss.Close ();
				}
				#endregion
			}
			else
			{
				#region From Working Directory File System
				FileStream fs = new FileStream (fileName, FileMode.Open, FileAccess.Read);
				try {
					LoadStream (fs);
				} finally {
					fs.Close ();
				}
				// The location is set only after LoadStream has succeeded, so a failed load leaves
				// it as Reset2 left it.
				location = Path.GetFullPath (fileName);
				#endregion
			}
		} catch (Exception ex) {
			var licensingError = ex as LicensingException;
			if (licensingError != null)
				throw new LicensingException (StringTable.Get (-908920767), ex, licensingError.GetSeverity (), Array.Empty<object> ());
			throw new LicensingException (StringTable.Get (-908920767), ex);
		}
	}

	/// <summary>
	/// Loads the document from the supplied <see cref="Stream"/>,
	/// either encrypted or as plain XML.
	/// </summary>
	public void LoadStream(Stream source)
	{
		if (source == null)
			throw new ArgumentNullException (StringTable.Get (-908920671));

		// Clears the earlier content first, so a failed parse leaves the document partly emptied
		// rather than mixed with old data.
		Reset2 ();

		XmlTextReader reader;
		int firstByte = source.ReadByte ();
		// A first byte of 88 marks the encrypted form written by WriteToStream: a four-byte length
		// in BitConverter order, then that many bytes of ciphertext.
		if (firstByte == 88)
		{
			byte[] lengthBytes = new byte[4];
			source.Read (lengthBytes, 0, lengthBytes.Length);
			byte[] data = new byte[BitConverter.ToInt32 (lengthBytes, 0)];
			source.Read (data, 0, data.Length);
			using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm (false))
			{
				// The IV is the first 16 bytes of ImageResources.ImageData14 and the key the next
				// 32 bytes, exactly as WriteToStream uses them, so the two must stay in step.
				algorithm.IV = new byte[16];
				algorithm.Key = new byte[32];
				Buffer.BlockCopy (ImageResources.ImageData14, 0, algorithm.IV, 0, algorithm.IV.Length);
				Buffer.BlockCopy (ImageResources.ImageData14, algorithm.IV.Length, algorithm.Key, 0, algorithm.Key.Length);
				data = algorithm.CreateDecryptor ().TransformFinalBlock (data, 0, data.Length);
			}
			reader = new XmlTextReader (new MemoryStream (data, 0, data.Length, false, false));
		}
		else
		{
			// In plain XML, any bytes before the first '<' are skipped, and the stream is then
			// moved back one byte so the reader starts on '<'. This needs a seekable stream.
			while (firstByte != '<' && firstByte != -1)
				firstByte = source.ReadByte ();

			source.Seek (-1, SeekOrigin.Current);
			reader = new XmlTextReader (source);
		}
		// With no resolver, external entities and DTDs aren't fetched.
		reader.XmlResolver = null;

		ReadXml (reader);

		// The current fingerprint is compared with the stored one. A stored zero gives Unknown, an
		// equal value gives Unaltered, and anything else gives Altered. Because non-file streams
		// always yield zero, a memory stream with a stored nonzero value comes out Altered.
		ulong fingerprint = GetFileFingerprint (source);
		if (fileFingerprint != 0)
			loadState = fileFingerprint == fingerprint ? LocationState.Unaltered : LocationState.Altered;
		else
			loadState = LocationState.Unknown;
	}

	/// <summary>
	/// Saves the document to a file, falling back to the local cache or isolated storage.
	/// </summary>
	internal void SaveToPath(string fileName, bool useFallback, SaveOptions context, bool hideFile, bool updateFingerprint)
	{
		// Records whether the target is the loaded file, compared without regard to case. A null
		// name means the current location, or ArgumentNullException when there is none.
		bool matched = false;
		if (fileName == null)
		{
			if (this.location != null && this.location.Length > 0)
			{
				fileName = this.location;
				matched = true;
			}
			else
			{
				throw new ArgumentNullException (StringTable.Get (-908920684));
			}
		}
		else
		{
			matched = string.Compare (fileName, this.location, true) == 0;
		}
		// A dot anywhere in the path, directory names included, counts as an extension.
		if (fileName.IndexOf ('.') == -1)
		{
			fileName = Path.ChangeExtension (fileName, StringTable.Get (-908920689));
		}
		if (!fileName.StartsWith (StringTable.Get (-908920822)))
		{
			fileName = Path.GetFullPath (fileName);
		}
		// Refuses to overwrite its own location while locked unless the fingerprint is being
		// updated. This comparison is case-sensitive, unlike the one above.
		if (this.location != null && string.Compare (fileName, this.location) == 0 && !updateFingerprint && isLocked)
		{
			throw new LicensingException (StringTable.Get (-908920702));
		}
		// The matching WriteLog call with false sits at the end and is skipped when an exception
		// escapes.
		LicenseSession.WriteLog (true, StringTable.Get (-908920614), new object[]
		{
			fileName
		});
		if (fileName.StartsWith (StringTable.Get (-908920822)))
		{
			#region Save to IsolatedStorage

			if (SecurityConfig.IsRijndaelUnavailable ())
				throw new LicensingException (StringTable.Get (-908920723));
			IsolatedStorageFileStream iss = null;
			try
			{
				string storageFileName = GetStorageFileName (fileName.Substring (9));
				IsolatedStorageFile file = GetStorage ();
				try
				{
					// Clears the attributes a hidden save left on the physical file, so it can be
					// opened for writing again.
					if (matched && storagePhysicalPath != null && hideFile)
					{
						File.SetAttributes (storagePhysicalPath, FileAttributes.Normal);
					}
					// Each source directory gets its own storage directory, named by a hash of its
					// path.
					file.CreateDirectory (GetStorageDirectory (Path.GetDirectoryName (fileName.Substring (9))));
					try
					{
						iss = new IsolatedStorageFileStream (storageFileName, FileMode.OpenOrCreate, FileAccess.Write, file);
					}
					catch (UnauthorizedAccessException)
					{
						// Retries once after 15 seconds when access is denied; a second failure
						// propagates.
						Thread.Sleep (TimeSpan.FromSeconds (15.0));
						iss = new IsolatedStorageFileStream (storageFileName, FileMode.OpenOrCreate, FileAccess.Write, file);
					}
					WriteToStream (iss, false, updateFingerprint, context);
					storagePhysicalPath = null;
					try
					{
						// obtain the physical path of the saved file from within IsolatedStorageFileStream
						string str = iss.GetType ().InvokeMember (StringTable.Get (-908920752),
							BindingFlags.Instance
							| BindingFlags.NonPublic
							| BindingFlags.GetField, null, iss, new object[0]) as string;
						if (str != null)
						{
							storagePhysicalPath = str;

							// Hiding marks the stored file read-only and system.
							if (hideFile)
								File.SetAttributes (str, FileAttributes.ReadOnly | FileAttributes.System);
						}
					}
					catch (Exception error)
					{
						var validator = LicenseSession.GetCurrentSession (); if (validator != null && validator.GetLicenseSettings ().IsDiagnosticsEnabled ()) validator.ReportError (StringTable.Get (-908918981), this, error, ErrorSeverity.Low, Array.Empty<object> ());
					}
				}
				finally
				{
					if (file != null)
						((IDisposable)file).Dispose ();
				}
				// the full scheme identifies a file kept in IsolatedStorage
				location = fileName;
			}
			finally
			{
				if (iss != null)
					iss.Close ();
			}
			#endregion
		}
		else
		{
			try
			{
				fileName = Path.GetFullPath (fileName);

				// A rejected name throws into the catch below, so it leads to the fallback when
				// useFallback is set.
				if (!IsStorableFileName (fileName))
					throw new Exception (StringTable.Get (-908919016));

				if (File.Exists (fileName))
				{
					// Clears read-only and hidden attributes left by an earlier hidden save, which
					// would otherwise make the FileStream open fail.
					File.SetAttributes (fileName, FileAttributes.Normal);
				}
				string directory = Path.GetDirectoryName (fileName);
				if (!Directory.Exists (directory))
				{
					Directory.CreateDirectory (directory);
					SecurityConfig.ExecuteFileOperation (directory);
				}

				// OpenOrCreate doesn't truncate, so WriteToStream trims or overwrites whatever
				// lies past the new end.
				FileStream fs = new FileStream (fileName, FileMode.OpenOrCreate, FileAccess.Write);
				try
				{
					WriteToStream (fs, false, updateFingerprint, context);

					if (hideFile)
					{
						try
						{
							SecurityConfig.ExecuteFileOperation (fileName);
							File.SetAttributes (fileName, FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);
						}
						catch (Exception error)
						{
							var validator = LicenseSession.GetCurrentSession (); if (validator != null && validator.GetLicenseSettings ().IsDiagnosticsEnabled ()) validator.ReportError (StringTable.Get (-908918981), this, error, ErrorSeverity.Low, Array.Empty<object> ());
						}
					}
				}
				finally
				{
					fs.Close ();
				}
				location = Path.GetFullPath (fileName);
			}
			catch (Exception error)
			{
				var validator = LicenseSession.GetCurrentSession (); if (validator != null && validator.GetLicenseSettings ().IsDiagnosticsEnabled ()) validator.ReportError (StringTable.Get (-908918981), this, error, ErrorSeverity.Low, Array.Empty<object> ());

				// First tries the local cache copy, unless the failed path is already in the
				// cache, and then isolated storage under the prefixed name. Both recursive calls
				// pass useFallback false, so they can't loop. An existing original file is
				// recorded as fallbackPath.
				if (useFallback)
				{
					try
					{
						if (!IsLocalCachePath (fileName))
						{
							if (File.Exists (fileName))
							{
								fallbackPath = fileName;
							}
							EnsureLocalCacheDirectory ();
							SaveToPath (GetTempFilePath (fileName), false, context, hideFile, updateFingerprint);
							return;
						}
					}
					catch (Exception cacheError)
					{
						var cacheValidator = LicenseSession.GetCurrentSession ();
						if (cacheValidator != null && cacheValidator.GetLicenseSettings ().IsDiagnosticsEnabled ())
							cacheValidator.ReportError (StringTable.Get (-908918981), this, cacheError, ErrorSeverity.Normal, Array.Empty<object> ());
					}
					if (fileName != null && fileName.Length > 0 && !fileName.StartsWith (StringTable.Get (-908920822)) && File.Exists (fileName))
					{
						fallbackPath = fileName;
					}
					SaveToPath (StringTable.Get (-908920822) + fileName, false, context, hideFile, updateFingerprint);
				}
				else
				{
					// Rethrows with the original stack when no fallback was requested.
					throw;
				}
			}
		}
		LicenseSession.WriteLog (false, StringTable.Get (-908918939), Array.Empty<object> ());
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void Save(string fileName, bool useFallback, SaveOptions context)
	{
		SaveToPath (fileName, useFallback, context, false, false);
	}

	/// <summary>
	/// Saves the document to a <see cref="Stream"/>.
	/// </summary>
	public void SaveStream(Stream target, bool plainText)
	{
		WriteToStream (target, plainText, false, SaveOptions.Full);
	}

	/// <summary>
	/// The fingerprint is taken before ToXml runs, so the new value is already part of the XML
	/// written next.
	/// </summary>
	private void WriteToStream(Stream target, bool plainText, bool updateFingerprint, SaveOptions context)
	{
		if (updateFingerprint)
			fileFingerprint = GetFileFingerprint (target);

		string xmlText = ToXml (context);

		if (plainText)
		{
			StreamWriter writer = new StreamWriter (target, new UTF8Encoding (false));
			writer.Write (xmlText);
			writer.Flush ();
			// When a longer file is overwritten, the leftover tail is cut off. If SetLength isn't
			// supported, the tail is overwritten with zero bytes instead.
			if (target.Length - target.Position > 0)
			{
				try
				{
					target.SetLength (target.Position);
				}
				catch
				{
					byte[] buffer = new byte[target.Length - target.Position];
					target.Write (buffer, 0, buffer.Length);
					writer.Close ();
				}
			}
		}
		else
		{
			// The marker byte that LoadStream checks to choose the encrypted path.
			target.WriteByte ((byte) 88);
			byte[] rawBytes = Encoding.UTF8.GetBytes (xmlText);

			byte[] encryptedRawBytes;
			using (SymmetricAlgorithm algorithm = SecurityConfig.CreateSymmetricAlgorithm (false))
			{
				algorithm.IV = new byte[16];
				algorithm.Key = new byte[32];
				Buffer.BlockCopy (ImageResources.ImageData14, 0, algorithm.IV, 0, algorithm.IV.Length);
				Buffer.BlockCopy (ImageResources.ImageData14, algorithm.IV.Length, algorithm.Key, 0, algorithm.Key.Length);
				encryptedRawBytes = algorithm.CreateEncryptor ().TransformFinalBlock (rawBytes, 0, rawBytes.Length);
			}
			// Zeroes the plaintext copy once it has been encrypted.
			Array.Clear (rawBytes, 0, rawBytes.Length);

			// The length is written in machine byte order, and LoadStream reads it back with
			// BitConverter.ToInt32.
			var encryptedRawBytesLengthBytes = BitConverter.GetBytes (encryptedRawBytes.Length);

			target.Write (encryptedRawBytesLengthBytes, 0, encryptedRawBytesLengthBytes.Length);
			target.Write (encryptedRawBytes, 0, encryptedRawBytes.Length);

			if (target.Length - target.Position > 0)
			{
				try
				{
					target.SetLength (target.Position);
				}
				catch
				{
					// In the encrypted form, a tail that can't be cut off is overwritten with
					// random bytes.
					byte[] padBuff = new byte[target.Length - target.Position];
					new Random ().NextBytes (padBuff);
					target.Write (padBuff, 0, padBuff.Length);
				}
			}
		}
	}

	/// <summary>
	/// Saves the document encrypted to the specified stream.
	/// </summary>
	public void SaveStream(Stream target) { SaveStream (target, false); }

	/// <summary>
	/// Pads the file to at least 1024 bytes and returns the first cluster
	/// of its on-disk location, or zero when unavailable.
	/// </summary>
	private static ulong GetFileFingerprint(Stream target)
	{
		// Works only for a FileStream; for an isolated storage stream the inner FileStream is
		// found through reflection. The handle is queried with NtFsControlFile. Status zero
		// returns outBuffer[3], and one particular status causes a single retry after padding. Any
		// other status, a missing handle or an exception gives zero.
		try
		{
			FileStream fileStream = target as FileStream;
			if (fileStream != null)
			{
				// The first pass queries without padding. The second pass runs only when the first
				// status equals 0xC0000011u.
				for (int i = 0; i < 2; i++)
				{
					if (i == 1)
					{
						#region Pad File
						long pos = target.Position;
						// Pads with random bytes up to 1024 bytes, and only when the stream is
						// writable. For example, a 300-byte file gets 724 bytes appended, and the
						// position is then restored.
						long toPad = 1024L - target.Length;
						if (toPad > 0 && target.CanWrite)
						{
							byte[] padding = new byte[toPad];
							new Random ().NextBytes (padding);
							fileStream.Seek (0, SeekOrigin.End);
							fileStream.Write (padding, 0, padding.Length);
							fileStream.Seek (pos, SeekOrigin.Begin);
						}
						#endregion
					}

					// Flushes so that data already written reaches the file before the query.
					fileStream.Flush ();
					byte[] ioStatusBlock = new byte[16];
					byte[] inBuffer = new byte[8];
					ulong[] outBuffer = new ulong[16];
					uint status = 0;

					#region Get File Info
					IntPtr fileHandle = IntPtr.Zero;
					IsolatedStorageFileStream iss = fileStream as IsolatedStorageFileStream;
					if (iss != null)
					{
						FieldInfo fieldInfo = iss.GetType ().GetField (StringTable.Get (-908918961), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField);
						if (fieldInfo != null)
						{
							FileStream innerStream = fieldInfo.GetValue (iss) as FileStream;
							if (innerStream != null)
							{
								fileHandle = innerStream.Handle;
							}
						}
					}
					else
					{
						fileHandle = fileStream.Handle;
					}
					// With no handle, status stays zero and outBuffer[3] is returned unfilled, so
					// the result is zero.
					if (fileHandle != IntPtr.Zero)
					{
						status = NativeMethods.NtFsControlFile (fileHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ioStatusBlock, 0x90073u, inBuffer, (uint) inBuffer.Length, outBuffer, (uint) (outBuffer.Length * 8));
					}
					#endregion
					if (status != 0xC0000011u)
					{
						if (status == 0)
						{
							return outBuffer[3];
						}
						return 0;
					}
				}
			}
		}
		catch
		{
		}
		return 0;
	}

	public void Save(string fileName) { Save (fileName, false, SaveOptions.Full); }

	/// <summary>
	/// Saves to the current location. With no location, SaveToPath throws ArgumentNullException.
	/// </summary>
	public void Save() { Save ((string) null); }

	public void Save(bool useFallback) { Save (null, useFallback, SaveOptions.Full); }

	/// <summary>
	/// Deletes the stored file and, when asked, the fallback file and the licenses' activations.
	/// </summary>
	public void DeleteFiles(bool includeFallback, bool deactivate)
	{
		// Does nothing when the document has no location. Files are deleted only for names that
		// IsStorableFileName accepts. Licenses are deactivated next, and then the fallback
		// document is loaded and deleted recursively.
		string path = location;
		if (path == null)
			return;

		if (IsStorableFileName (path))
		{
			if (path.StartsWith (StringTable.Get (-908920822)))
			{
				if (!SecurityConfig.IsRijndaelUnavailable ())
				{
					using (new ScopeGuard ())
					{
						// Uses the physical path recorded at load or save when that file exists,
						// and otherwise deletes by the hashed directory and file name.
						if (storagePhysicalPath != null && File.Exists (storagePhysicalPath))
						{
							SecurityConfig.ExecuteFileOperation (storagePhysicalPath);
							File.SetAttributes (storagePhysicalPath, FileAttributes.Normal);
							File.Delete (storagePhysicalPath);
						}
						else
						{
							string storageFileName = GetStorageFileName (path.Substring (9));
							using (IsolatedStorageFile file = GetStorage ())
							{
								file.DeleteFile (Path.Combine (GetStorageDirectory (Path.GetDirectoryName (path.Substring (9))), storageFileName));
							}
						}
					}
				}
			}
			else
			{
				using (new ScopeGuard ())
				{
					if (File.Exists (path))
					{
						SecurityConfig.ExecuteFileOperation (path);
						File.SetAttributes (path, FileAttributes.Normal);
					}
					// File.Delete doesn't throw for a missing file, so this also runs when the
					// existence check was false.
					File.Delete (path);
				}
			}
		}

		if (deactivate)
		{
			foreach (ActivationLicense license in items)
				license.Deactivate (false);
		}

		if (includeFallback && fallbackPath != null)
		{
			try
			{
				LicenseDocument fallback = new LicenseDocument (fallbackPath, true);
				fallback.DeleteFiles (true, deactivate);
			}
			catch (LicensingException ex)
			{
				// A fallback that can't be loaded fails with LoadFile's fixed message and is
				// ignored; any other error is rethrown.
				if (ex.GetRawMessage () != StringTable.Get (-908920767))
					throw;
			}
		}
	}

	/// <summary>
	/// Serializes the document to XML.
	/// </summary>
	public string ToXml()
	{
		return ToXml (SaveOptions.Full);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string ToXml(SaveOptions context)
	{
		using (var ms = new MemoryStream (1024))
		{
			// Open a XML stream on the memory stream.
			XmlTextWriter writer = new XmlTextWriter (ms, new UTF8Encoding (false));
			writer.WriteStartDocument ();
			// Enable indenting.
			writer.Indentation = 1;
			writer.IndentChar = '\t';
			writer.Formatting = Formatting.Indented;
			// Write the root element.
			writer.WriteStartElement (StringTable.Get (-908920556));
			// Write attributes
			writer.WriteAttributeString (StringTable.Get (-908918974), identifier.ToString ());
			if (title != null)
				writer.WriteAttributeString (StringTable.Get (-908918853), title);
			if (options != 0)
				writer.WriteAttributeString (StringTable.Get (-908918871), ((int) options).ToString ());
			if (revision != 0)
				writer.WriteAttributeString (StringTable.Get (-908918882), revision.ToString ());
			if (!enabled)
				writer.WriteAttributeString (StringTable.Get (-908918900), StringTable.Get (-908948479));

			// Encoded through ArgumentGuard.Encode. ReadXml decodes it with ArgumentGuard.Decode
			// and the same parameter 9, so the two calls must stay matched.
			if (fileFingerprint != 0)
				writer.WriteAttributeString (StringTable.Get (-908918802), ArgumentGuard.Encode (BitConverter.GetBytes (fileFingerprint), null, 9, 0, 8, true));

			if (fallbackPath != null)
				writer.WriteAttributeString (StringTable.Get (-908918813), fallbackPath);

			if (alternatePath != null)
				writer.WriteAttributeString (StringTable.Get (-908918838), alternatePath);
			// Write each license.
			foreach (ActivationLicense license in items)
			{
				if (!license.WriteXml (writer, SaveOptions.Full, null))
					throw new LicensingException (StringTable.Get (-908919250), null, ErrorSeverity.Normal, new object [] { license });
			}
			attributes.WriteXml (writer, StringTable.Get (-908920565));
			notes.WriteXml (writer, StringTable.Get (-908919281));
			// Write the credential.
			if (credential != null)
			{
				credential.WriteXml (writer, context);
			}
			// Write the activations.
			relations.WriteXml (writer, context);
			// Write the payload.
			if (payload != null)
			{
				writer.WriteStartElement (StringTable.Get (-908919175));
				payload.WriteXml (writer, SaveOptions.Full, null);
				writer.WriteEndElement ();
			}
			// Closing flushes the writer into the memory stream before its bytes are read out.
			writer.Close ();

			return Encoding.UTF8.GetString (ms.ToArray ());
		}
	}

	/// <summary>
	/// Loads the document from an XML string.
	/// </summary>
	public void FromXml(string source)
	{
		// Parses the string as an element fragment. Reset2 isn't called, because ReadXml clears
		// the collections itself.
		XmlTextReader reader = new XmlTextReader (source, XmlNodeType.Element, null);
		reader.XmlResolver = null;
		ReadXml (reader);
		reader.Close ();
	}

	/// <summary>
	/// Accepts either a full document root or a single license element; any other root leaves the
	/// document empty. Unknown children are skipped, and the loop stops at the first end tag.
	/// </summary>
	private void ReadXml(XmlReader reader)
	{
		items.Clear ();
		attributes.Clear ();
		relations.Clear ();
		if (credential != null)
		{
			credential.Unsubscribe (new ItemChangedHandler (OnItemChanged));
			credential = null;
		}

		EnsureWritable ();

		reader.MoveToContent ();
		if (reader.EOF)
			return;

		if (reader.Name == StringTable.Get (-908920556))
		{	// complete document found
			// A missing identifier gets a new GUID, so an older file still receives a unique one.
			identifier = reader.GetAttribute (StringTable.Get (-908918974));
			if (identifier == null)
				identifier = Guid.NewGuid ().ToString (StringTable.Get (-908950506));

			title = reader.GetAttribute (StringTable.Get (-908918853));

			string value = reader.GetAttribute (StringTable.Get (-908918871));
			if (value != null)
			{
				options = (SaveLocations) SecurityConfig.ParseInt (value);
			}
			else
			{
				options = 0;
			}
			value = reader.GetAttribute (StringTable.Get (-908918802));
			if (value != null)
			{
				fileFingerprint = BitConverter.ToUInt64 (ArgumentGuard.Decode (value, null, 9), 0);
			}
			else
			{
				fileFingerprint = 0;
			}
			value = reader.GetAttribute (StringTable.Get (-908918882));
			if (value != null)
			{
				revision = SecurityConfig.ParseInt (value);
			}
			else
			{
				revision = 0;
			}

			// Enabled becomes false only when the attribute equals the exact value ToXml writes.
			enabled = reader.GetAttribute (StringTable.Get (-908918900)) != StringTable.Get (-908948479);
			fallbackPath = reader.GetAttribute (StringTable.Get (-908918813));
			alternatePath = reader.GetAttribute (StringTable.Get (-908918838));
			reader.Read ();	// Move to the first child node.
			while (!reader.EOF)
			{
				reader.MoveToContent ();
				// Reaching the root's end tag consumes it and ends the loop.
				if (!reader.IsStartElement ())
				{
					reader.Read ();
					break;
				}

				string name = reader.Name;
				if (name == StringTable.Get (-908919192))
				{
					// The license points at this document before LoadFromXml runs, so it can reach
					// the document while loading.
					ActivationLicense license = new ActivationLicense ();
					license.document = this;
					license.LoadFromXml (reader, null);
					items.AddItem (license);
					continue;
				}
				if (name == StringTable.Get (-908920565))
				{
					attributes.ReadXml (reader);
					continue;
				}
				if (name == StringTable.Get (-908919281))
				{
					notes.ReadXml (reader);
					continue;
				}
				if (name == StringTable.Get (-908920540))
				{
					relations.ReadXml (reader);
					continue;
				}
				if (name == StringTable.Get (-908919202))
				{
					VisualStyle newCredential = new VisualStyle ();
					newCredential.ReadXml (reader);
					// A credential with no content is dropped, and GetCredential later creates a
					// default one.
					if (!newCredential.HasContent ())
						continue;
					credential = newCredential;
					credential.Subscribe (new ItemChangedHandler (OnItemChanged));
					continue;
				}
				if (name == StringTable.Get (-908919175))
				{
					// Steps into the payload wrapper. When the next element isn't a license, the
					// outer loop handles it.
					reader.Read ();
					if (!reader.IsStartElement (StringTable.Get (-908919192)))
						continue;
					ActivationLicense newPayload = new ActivationLicense ();
					newPayload.document = this;
					newPayload.LoadFromXml (reader, new byte[32]);
					payload = newPayload;
					payload.document = this;
					continue;
				}
				reader.Skip ();
			}
		}
		else if (reader.Name == StringTable.Get (-908919192))
		{	// single license found
			ActivationLicense license = new ActivationLicense ();
			license.LoadFromXml (reader, null);
			items.AddItem (license);
		}

		// When no title was stored, the first license's previous key becomes the title.
		if (title == null && GetItems ().Count > 0)
			title = GetItems () [0].GetPreviousKey ();
	}

	/// <summary>
	/// Writes the document back to its location, or to the data directory when it can't stay where it is.
	/// </summary>
	internal void Commit(LicenseSession validator, bool hideFile)
	{
		// Runs under the shared LicenseCache.ContextLock. It first tracks every license with the
		// validator, then picks a target, saves with fallback enabled and the fingerprint updated,
		// and marks the document Unaltered.
		LicenseSession.WriteLog (true, StringTable.Get (-908919214), Array.Empty<object> ());
		lock (LicenseCache.ContextLock)
		{
			if (validator != null)
			{
				foreach (ActivationLicense license in items)
					validator.Track (license);
			}

			bool useDataDirectory = (this.options & SaveLocations.SharedFolder) != 0;
			// Even without SharedFolder, a read-only document with no options whose location lies
			// outside the storage path is moved to the data directory.
			if (!useDataDirectory && this.options == 0 && this.location != null && IsReadOnly () && !this.location.StartsWith (SettingsCache.GetStoragePath (), StringComparison.InvariantCultureIgnoreCase))
			{
				useDataDirectory = true;
			}

			if (useDataDirectory)
			{
				string fileName = this.alternatePath;
				if (fileName == null)
				{
					// The name comes from alternatePath, or else from the location's base name or
					// a new GUID under the storage path; the extension is then forced.
					fileName = Path.Combine (SettingsCache.GetStoragePath (), (this.location != null) ? Path.GetFileNameWithoutExtension (this.location) : Guid.NewGuid ().ToString (StringTable.Get (-908950506)));
				}

				if (Path.GetExtension (fileName) != StringTable.Get (-908920689))
				{
					fileName += StringTable.Get (-908920689);
				}
				// The original location is kept as the fallback, so DeleteFiles can still remove
				// it.
				if (this.fallbackPath == null)
				{
					this.fallbackPath = this.location;
				}
				// The file is hidden only when hideFile is set and SecurityConfig.IsReservedFlag
				// is false.
				SaveToPath (fileName, true, SaveOptions.Full, !SecurityConfig.IsReservedFlag () && hideFile, true);
			}
			else if (this.location != null)
			{
				// A document with no location that isn't redirected isn't saved at all, but is
				// still marked Unaltered.
				SaveToPath (this.location, true, SaveOptions.Full, !SecurityConfig.IsReservedFlag () && hideFile, true);
			}
			this.loadState = LocationState.Unaltered;
		}
	}

	internal static string GetStorageDirectory(string path)
	{
		// Hashes the full path with a stable hash, so the same directory maps to the same storage
		// name on every run.
		return ArgumentGuard.GetStableHash (Path.GetFullPath (path)).ToString (StringTable.Get (-908919118), CultureInfo.InvariantCulture);
	}

	internal static string GetStorageFileName(string fileName)
	{
		// The name is lowercased before hashing, so names that differ only in case map to one
		// entry; an empty name hashes the empty string. Directory names aren't lowercased.
		if (fileName == null || fileName.Length == 0)
			return ArgumentGuard.GetStableHash (string.Empty).ToString (StringTable.Get (-908919118), CultureInfo.InvariantCulture);
		else
			return ArgumentGuard.GetStableHash (Path.GetFullPath (fileName.ToLower (CultureInfo.InvariantCulture))).ToString (StringTable.Get (-908919118), CultureInfo.InvariantCulture);
	}

	internal static bool StorageFileExists(string fileName)
	{
		// Checks the storage directory first, and any error counts as not found.
		if (SecurityConfig.IsRijndaelUnavailable ())
			return false;

		try
		{
			if (!StorageDirectoryExists (Path.GetDirectoryName (fileName)))
				return false;

			using (IsolatedStorageFile file = GetStorage ())
			{
				return file.GetFileNames (GetStorageFileName (fileName)).Length != 0;
			}
		}
		catch { }
		return false;
	}

	internal static bool StorageDirectoryExists(string path)
	{
		if (SecurityConfig.IsRijndaelUnavailable ())
			return false;

		try
		{
			using (IsolatedStorageFile file = GetStorage ())
			{
				return file.GetDirectoryNames (GetStorageDirectory (path)).Length != 0;
			}
		}
		catch { }
		return false;
	}

	internal static IsolatedStorageFile GetStorage()
	{
		// Tries the per-assembly user store and probes it at once so a failure shows here, then
		// falls back to the per-domain store. Callers dispose the result.
		try
		{
			IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForAssembly ();
			isf.GetDirectoryNames (StringTable.Get (-908919126));
			return isf;
		}
		catch { }
		return IsolatedStorageFile.GetUserStoreForDomain ();
	}

	/// <summary>
	/// Path of the local cache copy of the specified file.
	/// </summary>
	internal static string GetTempFilePath(string file)
	{
		// Combines the base name with a hash of the lowercased path, so files of the same name in
		// different directories get different cache names.
		string nameNoExt = Path.GetFileNameWithoutExtension (file);
		return Path.Combine (SettingsCache.GetStoragePath (),
			string.Format (StringTable.Get (-908919137), nameNoExt, file.ToLower ().GetHashCode ()));
	}

	private static bool IsLocalCachePath(string file)
	{
		string cacheDirectory = Path.Combine (SettingsCache.GetStoragePath (), StringTable.Get (-908919166));
		// Prefix comparison against the cache directory, without regard to case.
		return string.Compare (file, 0, cacheDirectory, 0, cacheDirectory.Length, true) == 0;
	}

	/// <summary>
	/// Checks whether the file name has the number of dot-separated parts that excludes it from storage.
	/// </summary>
	private static bool IsStorableFileName(string file)
	{
		// Returns false when the name has exactly the accepted number of dot-separated parts. For
		// example, a name of the form a.ext splits into two parts and gives false, while a.b.ext
		// gives true; when the name contains either table string, three parts give false.
		string fil = Path.GetFileName (file);
		string[] splitFil = fil.Split ('.');
		int acceptedNumberOfSplits = 2;

		if (fil.ToLower ().Contains (StringTable.Get (-908919049)) || fil.ToLower ().Contains (StringTable.Get (-908919063)))
			acceptedNumberOfSplits = 3;

		if (splitFil.Length == acceptedNumberOfSplits)
			return false;

		return true;
	}

	private static void EnsureLocalCacheDirectory()
	{
		string cacheDirectory = Path.Combine (SettingsCache.GetStoragePath (), StringTable.Get (-908919166));
		if (!Directory.Exists (cacheDirectory))
			Directory.CreateDirectory (cacheDirectory);
	}

	/// <summary>
	/// Returns a copy of the current object.
	/// </summary>
	public object Clone()
	{
		// Location and identifier are shared with the copy. Licenses are deep-copied through a
		// string round trip, and relation entries are added as the same objects. Notes, payload,
		// paths, revision and enabled aren't copied.
		LicenseDocument copy = new LicenseDocument ();

		copy.capabilities = this.capabilities;
		copy.location = this.location;
		copy.attributes = new ObservableStringDictionary ();

		copy.options = this.options;

		copy.identifier = this.identifier;
		copy.title = this.title;
		if (credential != null)
			copy.credential = new VisualStyle (this.credential, this.credential.GetColorMap () [StringTable.Get (-908951145)]);

		if (this.relations != null)
		{
			copy.relations = new EntryCollection ();
			foreach (DataEntry activation in relations)
				copy.relations.Add3 (activation);
		}

		foreach (DictionaryEntry de in this.attributes)
			copy.attributes.Add (de.Key as string, de.Value as string);

		foreach (ActivationLicense license in this.items)
		{
			ActivationLicense newLicense = new ActivationLicense ();
			newLicense.LoadFromString (license.SerializeToString ());
			copy.GetItems ().AddItem (newLicense);
		}

		return copy;
	}
}
