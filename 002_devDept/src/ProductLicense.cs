/*
 * Represents one license entry that can be read from and written to XML, with its settings, key
 * info and components optionally held as a base64 encrypted block that is decrypted only when a
 * caller supplies the key. Every setter and every child collection feeds into RaiseChanged, which
 * decides from the property name whether the entry becomes dirty and whether its cached cipher
 * text must be rebuilt on the next WriteXml. Validate ties the parts together: it prepares
 * per-instance stores, picks and checks a key, checks the target against the allowed assemblies,
 * validates the components and remembers accepted keys. Those stores are hashtables that are
 * serialized, encrypted and written as registry values through native key calls, cached per
 * instance id, and written out by Flush from Dispose, shutdown events or SaveIfDirty.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using ZaltaVex.Licensing.v5;
using Microsoft.Win32;

/// <summary>
/// Serializes as one XML string: GetObjectData saves the ToXmlString output and the private
/// constructor reads it back through LoadFromString, so only state written by WriteXml in context 0
/// survives the round trip.
/// </summary>
[Serializable, ComVisible(true)]
internal sealed class ProductLicense : License, ISerializable, IChangeNotifier
{
	/// <summary>
	/// Base64 cipher text of the content block, either read from XML or produced by WriteXml; it is
	/// set to null whenever content changes, so the next keyed write re-encrypts instead of reusing
	/// stale text.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string encryptedData;

	/// <summary>
	/// Marks that a commit of the license file is still owed; RaiseChanged sets it for validator
	/// and notice changes or during validation, and Flush, OnShutdown, Dispose and SaveIfDirty
	/// check it together with storeDirty.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool needsCommit;

	/// <summary>
	/// When non-null and non-empty, RaiseChanged treats every change as dirtying and ignores its
	/// property-name exemptions.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal ArrayList pendingChanges;

	/// <summary>
	/// Bytes decoded from the current key by TryReadCode; ValidateKey walks them in 4-byte groups
	/// from index 1, and HasCategory reads byte 0 as a bit mask.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] serialData;

	/// <summary>
	/// Set by StoreValue when a store entry changes; Flush writes the loaded stores and then clears
	/// it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool storeDirty;

	/// <summary>
	/// When set, SaveStore writes nothing and StoreValue does not mark the stores dirty; Validate
	/// ORs in the validator's header option and no code here resets it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool suppressStorage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal bool reservedFlag;

	/// <summary>
	/// Name of the lock that ValidateAndStore holds around the license file commit; Validate copies
	/// it from the validator each run.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string lockName;

	/// <summary>
	/// Subscribers added through IChangeNotifier.Subscribe; RaiseChanged calls them after it has
	/// updated the dirty state.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ItemChangedHandler changed;

	/// <summary>
	/// Built once and reused, so OnComponentsChanged removes the same delegate it added when a
	/// component leaves the collection.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ItemChangedHandler childChangedHandler;

	/// <summary>
	/// Non-null means OnShutdown is attached to domain unload, process exit and application exit;
	/// HookShutdown checks it so the handler is never attached twice.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EventHandler shutdownHandler;

	/// <summary>
	/// Read from the XML attribute and written back only in context 0 for format version 3 or
	/// lower; GetPreviousKey returns the license file title in preference to it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string previousKey;

	/// <summary>
	/// A null id makes HasNoProductKey true and forces Validate to return Invalid; the store
	/// accessors and GetCacheEntryTable set it to null when their checks fail.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string productId;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string notes;

	/// <summary>
	/// Owning document; Validate, Deactivate, CreateLicense and FindLicenseFeature call into it
	/// directly, so it must be set before they run.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal SecureDocument licenseFile;

	/// <summary>
	/// Created in Initialize with this entry as owner; its change handler calls EnsureWritable, so
	/// adding or removing components while encrypted throws.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ComponentCollection components;

	/// <summary>
	/// Names checked by IsAssemblyAllowed; an empty list lets every target through.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StringList assemblies;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PropertyBag features;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PropertyBag validators;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PropertyBag notices;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ActivationList usageRecords;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string customerName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string customerEmail;

	/// <summary>
	/// Set by PrepareStorage before the shared store is loaded and passed as the create flag when
	/// GetSharedStore reloads.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool allowCreateStore;

	/// <summary>
	/// Result of the administrator role check in PrepareStorage, forced to true after elevation;
	/// OpenNativeKey uses it to choose create over open, and SaveToRegistry applies a security
	/// descriptor only when it is set.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isAdministrator;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LicenseKeyInfo keyInfo;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isActivated;

	/// <summary>
	/// True while the content block is held only as cipher text; every getter that calls
	/// EnsureDecrypted throws until TryLoadEncrypted succeeds.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isEncrypted;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isTrial;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CacheEntry cacheEntry;

	/// <summary>
	/// Set by IChangeNotifier.Reset, after which EnsureWritable throws for any change; Dispose
	/// clears it again.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isDisposing;

	/// <summary>
	/// Tick stamp taken by IChangeNotifier.Reset; while it is zero, Validate returns Invalid and
	/// SaveToRegistry writes nothing, so Reset must run before either can succeed.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private long resetTicks;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isDisposed;

	/// <summary>
	/// Set whenever a key other than the current one is accepted; Validate then deactivates sibling
	/// entries and remembers the key, and IsKeyChangedPending reports it only while
	/// NeedsActivationCheck holds.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool keyChangedPending;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool evaluationMode;

	/// <summary>
	/// True only inside Validate; while set, RaiseChanged dirties the entry for every change name.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isValidating;

	/// <summary>
	/// Set only while TryLoadEncrypted reads decrypted content; it mutes RaiseChanged and
	/// EnsureWritable, so loading neither dirties the entry nor notifies subscribers.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool suppressChanges;

	/// <summary>
	/// The store GetStore picked for SharedOrUser scope, cached so the shared-or-user choice is
	/// made once per object.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Hashtable combinedStore;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Hashtable sharedStore;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Hashtable userStore;

	/// <summary>
	/// Starts true so a new entry is treated as changed; ReadXml and ReadContent clear it after a
	/// successful read.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isDirty = true;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Version formatVersion = CurrentVersion;

	/// <summary>
	/// Random GUID formatted with a StringTable format; it keys the process-wide cache entry, both
	/// stores, the machine marker and the mirror registry path, so changing it points all of these
	/// at different data.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string instanceId = Guid.NewGuid().ToString(StringTable.Get(-908950506));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PropertyBag metadata = new PropertyBag();

	/// <summary>
	/// Mode 1 is the default: WriteXml omits the attribute for it and ReadContent resets to it;
	/// mode 0 makes PrepareStorage skip store setup entirely.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ValidationMode validationMode = (ValidationMode)1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool allowOffline = true;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool allowNetwork = true;

	/// <summary>
	/// Mode 2 is the default; when no store can be opened, ReadStoredValue returns null for mode 0,
	/// throws for mode 2, and for mode 1 throws unless the host is disabled or non-interactive.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StorageMode storageMode = (StorageMode)2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool requireSignature = true;

	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Version Version3;

	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Version Version4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static readonly Version Version5;

	/// <summary>
	/// ReadXml requires the version attribute to equal one of these exactly; other 3.x versions are
	/// normalized to Version3, e.g. 3.1 becomes 3.0, while 6.0 or 2.0 is rejected.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Version[] SupportedVersions;

	/// <summary>
	/// Upper bound for SetFormatVersion and the version every new entry starts with.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly Version CurrentVersion;

	/// <summary>
	/// Set to 26 in the static constructor; LooksLikeKey requires exactly this length and MaskKey
	/// cuts candidates to it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static int keyLength;

	/// <summary>
	/// Process-wide table of CacheEntry objects keyed by instance id, shared by every
	/// ProductLicense and pruned in GetCacheEntryTable.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static Hashtable cacheEntries;

	/// <summary>
	/// Expected leading bytes of decrypted content; OpenEncryptedReader returns null on a mismatch,
	/// which callers treat as a failed decryption.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly byte[] rootHeader;

	/// <summary>
	/// Process-wide cache of loaded stores, keyed by instance id for the shared store and by a
	/// prefixed id for the user store; after a failed load a plain object is cached, which the
	/// as-casts turn into null.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static Hashtable storeCache;

	public ProductLicense()
	{
		// Initialize must run before any state is read so that every child collection already
		// reports its changes here.
		Initialize();
	}

	/// <summary>
	/// Deserialization path: rebuilds the entry from the XML string saved by GetObjectData with no
	/// key, so an encrypted block stays encrypted.
	/// </summary>
	private ProductLicense(SerializationInfo info, StreamingContext context)
	{
		Initialize();
		LoadFromString(info.GetValue(StringTable.Get(-908930816), typeof(string)) as string);
	}

	void IChangeNotifier.Subscribe(ItemChangedHandler handler)
	{
		// Subscriptions are made under a lock on this object so concurrent add and remove calls do
		// not lose delegates.
		lock (this)
		{
			changed += handler;
		}
	}

	void IChangeNotifier.Unsubscribe(ItemChangedHandler handler)
	{
		lock (this)
		{
			changed -= handler;
		}
	}

	/// <summary>
	/// Builds args that carry the changed value and action and pushes the immediate sender onto the
	/// source stack; with no subscribers nothing is raised, so the dirty tracking in the overload
	/// below does not run either.
	/// </summary>
	private void RaiseChanged(object sender, string name, object value, CollectionChangeAction action)
	{
		if (changed != null)
		{
			ChangedEventArgs args = new ChangedEventArgs(name, this, value, action);
			args.GetSourceStack().Push(sender);
			RaiseChanged(args);
		}
	}

	/// <summary>
	/// Name-only change with no value; like the overload above, it does nothing when there are no
	/// subscribers.
	/// </summary>
	private void RaiseChanged(string name)
	{
		if (changed != null)
		{
			ChangedEventArgs e = new ChangedEventArgs(name, this);
			RaiseChanged(e);
		}
	}

	/// <summary>
	/// Central dirty-tracking step. During validation or with pending changes, every change dirties
	/// the entry; otherwise two names (the ones raised for validators and notices) only set
	/// needsCommit, four others (including both raised by SetProductId) change nothing, and any
	/// other name sets isDirty and drops the cached cipher text.
	/// </summary>
	private void RaiseChanged(ChangedEventArgs args)
	{
		if (suppressChanges)
		{
			return;
		}
		if (isValidating || (pendingChanges != null && pendingChanges.Count > 0))
		{
			isDirty = true;
			encryptedData = null;
			needsCommit = true;
		}
		else
		{
			string text = args.GetPropertyName();
			bool skip = false;
			if (text != null)
			{
				if (text == StringTable.Get(-908920565) || text == StringTable.Get(-908930708))
				{
					needsCommit = true;
					skip = true;
				}
				else if (text == StringTable.Get(-908919281) || text == StringTable.Get(-908930725) || text == StringTable.Get(-908930741) || text == StringTable.Get(-908920467))
				{
					skip = true;
				}
			}
			if (!skip)
			{
				isDirty = true;
				encryptedData = null;
			}
		}
		// Subscribers are notified in every case that passes the suppressChanges check, whether or
		// not the change dirtied the entry.
		if (changed != null)
		{
			changed(this, args);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void ResetKeyInfo()
	{
		encryptedData = null;
	}

	/// <summary>
	/// Attaches OnShutdown to all three exit events once, so owed commits and store saves are still
	/// written if the process ends without Dispose.
	/// </summary>
	private void HookShutdown()
	{
		if (shutdownHandler == null)
		{
			shutdownHandler = OnShutdown;
			AppDomain.CurrentDomain.DomainUnload += shutdownHandler;
			AppDomain.CurrentDomain.ProcessExit += shutdownHandler;
			Application.ApplicationExit += shutdownHandler;
		}
	}

	/// <summary>
	/// Components and usage records call EnsureWritable in their handlers and pass on to
	/// OnComponentsChanged so each added child gets the child-changed subscription; features,
	/// validators, notices and assemblies only raise a named change.
	/// </summary>
	private void Initialize()
	{
		components = new ComponentCollection(this, this);
		components.AddChangedHandler(delegate(object sender, CollectionChangedArgs args)
		{
			EnsureWritable();
			RaiseChanged(sender, StringTable.Get(-908922776), args.GetValue(), args.GetAction());
			OnComponentsChanged(args);
		});
		features = new PropertyBag();
		features.AddChangedHandler(delegate(object sender, CollectionChangedArgs args)
		{
			RaiseChanged(sender, StringTable.Get(-908922293), args.GetValue(), args.GetAction());
		});
		validators = new PropertyBag();
		validators.AddChangedHandler(OnValidatorsChanged);
		notices = new PropertyBag();
		notices.AddChangedHandler(OnNoticesChanged);
		assemblies = new StringList();
		assemblies.AddChangedHandler(OnAssembliesChanged);
		usageRecords = new ActivationList();
		usageRecords.AddChangedHandler(OnUsageRecordsChanged);
		keyInfo = new LicenseKeyInfo(this);
		((IChangeNotifier)keyInfo).Subscribe(OnKeyInfoChanged);
	}

	/// <summary>
	/// Pushes the key info as sender before forwarding, so subscribers can follow the chain of
	/// sources that led to the change.
	/// </summary>
	private void OnKeyInfoChanged(object sender, ChangedEventArgs args)
	{
		args.GetSourceStack().Push(sender);
		RaiseChanged(args);
	}

	private void OnNoticesChanged(object sender, CollectionChangedArgs args)
	{
		RaiseChanged(sender, StringTable.Get(-908930708), args.GetValue(), args.GetAction());
	}

	/// <summary>
	/// Same forwarding as for key info, used for every component subscribed through
	/// OnComponentsChanged.
	/// </summary>
	private void OnChildChanged(object sender, ChangedEventArgs args)
	{
		args.GetSourceStack().Push(sender);
		RaiseChanged(args);
	}

	private void OnValidatorsChanged(object sender, CollectionChangedArgs args)
	{
		RaiseChanged(sender, StringTable.Get(-908920565), args.GetValue(), args.GetAction());
	}

	private void OnAssembliesChanged(object sender, CollectionChangedArgs args)
	{
		RaiseChanged(sender, StringTable.Get(-908930625), args.GetValue(), args.GetAction());
	}

	private void OnUsageRecordsChanged(object sender, CollectionChangedArgs args)
	{
		EnsureWritable();
		RaiseChanged(sender, StringTable.Get(-908920540), args.GetValue(), args.GetAction());
		OnComponentsChanged(args);
	}

	public override void Dispose()
	{
		if (!storeDirty && !needsCommit)
		{
			AppDomain.CurrentDomain.DomainUnload -= shutdownHandler;
			AppDomain.CurrentDomain.ProcessExit -= shutdownHandler;
			Application.ApplicationExit -= shutdownHandler;
		}
		else
		{
			Flush(false);
		}
		// Components are disposed only if TryAcquire succeeds; while the provider is shutting down
		// it keeps retrying until it does, and in other cases a failed attempt leaves the entry
		// undisposed.
		lock (CachingLicenseProvider.syncRoot)
		{
			bool acquired = components.TryAcquire();
			if (!acquired && CachingLicenseProvider.IsShuttingDown())
			{
				while (!acquired)
				{
					acquired = components.TryAcquire();
				}
			}
			if (acquired)
			{
				SetIsDisposed(true);
				isDisposing = false;
				productId = null;
				foreach (object item in (IEnumerable)components)
				{
					((LicenseComponent)item).Dispose();
				}
				components.Clear();
				GC.SuppressFinalize(this);
			}
		}
	}

	/// <summary>
	/// Detaches itself from all three events before flushing, so it runs at most once per
	/// HookShutdown.
	/// </summary>
	private void OnShutdown(object sender, EventArgs e)
	{
		AppDomain.CurrentDomain.DomainUnload -= shutdownHandler;
		AppDomain.CurrentDomain.ProcessExit -= shutdownHandler;
		Application.ApplicationExit -= shutdownHandler;
		if (storeDirty || needsCommit)
		{
			Flush(false);
		}
	}

	/// <summary>
	/// Prefers the license file title; falls back to the XML attribute when there is no file or the
	/// title is null.
	/// </summary>
	public string GetPreviousKey()
	{
		if (GetLicenseFile() != null)
		{
			string result = GetLicenseFile().GetTitle();
			if (result == null)
			{
				return previousKey;
			}
			return result;
		}
		return previousKey;
	}

	public string GetProductId()
	{
		return productId;
	}

	/// <summary>
	/// Raises one name on any change and a second only for a non-null id; outside validation both
	/// names are exempt from dirtying in RaiseChanged, and no EnsureWritable call is made, so an
	/// encrypted entry can still change its id.
	/// </summary>
	public void SetProductId(string value)
	{
		if (productId != value)
		{
			productId = value;
			RaiseChanged(StringTable.Get(-908930725));
			if (productId != null)
			{
				RaiseChanged(StringTable.Get(-908930741));
			}
		}
	}

	public Version GetFormatVersion()
	{
		return formatVersion;
	}

	/// <summary>
	/// Rejects anything outside [Version3, CurrentVersion]; e.g. 4.0 is accepted, while 2.9 or 6.0
	/// throws with the current version in the message.
	/// </summary>
	public void SetFormatVersion(Version value)
	{
		EnsureWritable();
		if (value < Version3 || value > CurrentVersion)
		{
			throw new LicensingException(StringTable.Get(-908930643), CurrentVersion);
		}
		if (formatVersion != value)
		{
			formatVersion = value;
			RaiseChanged(StringTable.Get(-908924525));
		}
	}

	public string GetNotes()
	{
		return notes;
	}

	public void SetNotes(string value)
	{
		// EnsureWritable runs before the equality check, so even setting the same notes marks the
		// entry dirty.
		EnsureWritable();
		if (notes != value)
		{
			notes = value;
			RaiseChanged(StringTable.Get(-908930668));
		}
	}

	/// <summary>
	/// A null license gives an empty string; otherwise its ToString text is masked.
	/// </summary>
	internal static string MaskKey(ProductLicense license)
	{
		if (license == null)
		{
			return string.Empty;
		}
		return MaskKey(license.ToString());
	}

	/// <summary>
	/// For text longer than keyLength, the first regex match with keyLength characters of room
	/// after its position is cut out as the candidate; shorter or equal text is itself the
	/// candidate.
	/// </summary>
	internal static string MaskKey(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		string original = text;
		string candidate = text;
		if (text.Length > keyLength)
		{
			foreach (Match match in Regex.Matches(original, StringTable.Get(-908930677)))
			{
				if (match.Success)
				{
					string value = match.Value;
					int start = text.IndexOf(value);
					int end = start + keyLength;
					if (end <= text.Length)
					{
						candidate = text.Substring(start, end - start);
						text = candidate;
						break;
					}
				}
			}
		}
		// If the candidate looks like a key, it is replaced inside the original text by a format
		// that keeps only its first 16 characters; e.g. a 40-character message holding a
		// 26-character key at index 10 comes back with only those 26 characters replaced.
		if (LooksLikeKey(text))
		{
			// LooksLikeKey has already required exactly keyLength (26) characters, so taking the
			// first 16 stays in range.
			string masked = string.Format(StringTable.Get(-908930616), text.Substring(0, 16));
			if (!string.IsNullOrEmpty(original))
			{
				return original.Replace(candidate, masked);
			}
			return masked;
		}
		return original;
	}

	private static bool LooksLikeKey(string text)
	{
		// Requires exactly keyLength characters and a separator from StringTable before either
		// pattern is tried.
		if (string.IsNullOrEmpty(text) || text.Length != keyLength || !text.Contains(StringTable.Get(-908932717)))
		{
			return false;
		}
		if (new Regex(StringTable.Get(-908931020)).IsMatch(text))
		{
			return true;
		}
		if (new Regex(StringTable.Get(-908931054)).IsMatch(text))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decodes UTF-8 and removes from the first start marker up to, but not including, the first
	/// end marker; text without both markers is returned unchanged.
	/// </summary>
	internal static string StripKeyBlock(byte[] data)
	{
		string text = Encoding.UTF8.GetString(data);
		string text2 = StringTable.Get(-908930968);
		string text3 = StringTable.Get(-908930977);
		if (text.Contains(text2) && text.Contains(text3))
		{
			int startIndex = text.IndexOf(text2);
			int num = text.IndexOf(text3);
			// The removal count is the distance between the markers, so the end marker is expected
			// after the start marker.
			text = text.Remove(startIndex, num - startIndex);
		}
		return text;
	}

	public SecureDocument GetLicenseFile()
	{
		return licenseFile;
	}

	/// <summary>
	/// Owner name and email are stored in the notices bag under StringTable keys, so they sit
	/// outside the encrypted block and need no decryption.
	/// </summary>
	public string GetOwnerName()
	{
		return GetNotices()[StringTable.Get(-908950352)];
	}

	public void SetOwnerName(string value)
	{
		GetNotices()[StringTable.Get(-908950352)] = value;
	}

	public string GetOwnerEmail()
	{
		return GetNotices()[StringTable.Get(-908927414)];
	}

	public void SetOwnerEmail(string value)
	{
		GetNotices()[StringTable.Get(-908927414)] = value;
	}

	public string GetInstanceId()
	{
		return instanceId;
	}

	/// <summary>
	/// Null is rejected only when it differs from the current id; if ReadXml left the id null,
	/// setting null is a no-op.
	/// </summary>
	public void SetInstanceId(string value)
	{
		EnsureWritable();
		if (instanceId != value)
		{
			if (value == null)
			{
				string message = ResourceFormatter.Format(StringTable.Get(-908922869), StringTable.Get(-908935837));
				throw new ArgumentNullException(StringTable.Get(-908935837), message);
			}
			instanceId = value;
			RaiseChanged(StringTable.Get(-908935837));
		}
	}

	public override string LicenseKey
	{
		// Without a license file this is the entry's own keyless XML, so an encrypted block stays
		// as cipher text; with a file it is the whole file's XML.
		get
		{
			if (licenseFile == null)
			{
				return ToXmlString();
			}
			return licenseFile.ToXml();
		}
	}

	/// <summary>
	/// Components, features, usage records, storage mode, key info and activation live in the
	/// encrypted block, so their getters call EnsureDecrypted; assemblies, validators, metadata and
	/// notices are written outside it and do not.
	/// </summary>
	public ComponentCollection GetComponents()
	{
		EnsureDecrypted();
		return components;
	}

	public StringList GetAssemblies()
	{
		return assemblies;
	}

	public PropertyBag GetFeatures()
	{
		EnsureDecrypted();
		return features;
	}

	public PropertyBag GetValidators()
	{
		return validators;
	}

	public PropertyBag GetMetadata()
	{
		return metadata;
	}

	public PropertyBag GetNotices()
	{
		return notices;
	}

	public ActivationList GetUsageRecords()
	{
		EnsureDecrypted();
		return usageRecords;
	}

	public string GetCustomerName()
	{
		return customerName;
	}

	public void SetCustomerName(string value)
	{
		// The name text is checked by ClipboardHelper.CheckText before it is stored; an unchanged
		// value skips the check.
		EnsureWritable();
		if (!(customerName == value))
		{
			ClipboardHelper.CheckText(value, true);
			customerName = value;
			RaiseChanged(StringTable.Get(-908931000));
		}
	}

	/// <summary>
	/// Unlike the customer name, the email getter requires a decrypted entry.
	/// </summary>
	public string GetCustomerEmail()
	{
		EnsureDecrypted();
		return customerEmail;
	}

	public void SetCustomerEmail(string value)
	{
		EnsureWritable();
		if (!(customerEmail == value))
		{
			customerEmail = value;
			// Two change names are raised for one email change.
			RaiseChanged(StringTable.Get(-908921219));
			RaiseChanged(StringTable.Get(-908934419));
		}
	}

	/// <summary>
	/// Alias for the customer email pair.
	/// </summary>
	public string GetContactEmail()
	{
		return GetCustomerEmail();
	}

	public void SetContactEmail(string value)
	{
		SetCustomerEmail(value);
	}

	public ValidationMode GetValidationMode()
	{
		return validationMode;
	}

	public void SetValidationMode(ValidationMode value)
	{
		EnsureWritable();
		if (validationMode != value)
		{
			validationMode = value;
			RaiseChanged(StringTable.Get(-908930886));
		}
		validationMode = value;
	}

	public bool GetAllowOffline()
	{
		return allowOffline;
	}

	public void SetAllowOffline(bool value)
	{
		EnsureWritable();
		if (allowOffline != value)
		{
			allowOffline = value;
			RaiseChanged(StringTable.Get(-908930920));
		}
	}

	public bool GetAllowNetwork()
	{
		return allowNetwork;
	}

	public void SetAllowNetwork(bool value)
	{
		EnsureWritable();
		if (allowNetwork != value)
		{
			allowNetwork = value;
			RaiseChanged(StringTable.Get(-908930823));
		}
	}

	public StorageMode GetStorageMode()
	{
		EnsureDecrypted();
		return storageMode;
	}

	public void SetStorageMode(StorageMode value)
	{
		EnsureWritable();
		if (storageMode != value)
		{
			storageMode = value;
			RaiseChanged(StringTable.Get(-908930853));
		}
	}

	/// <summary>
	/// Key info is read and written inside the encrypted block, so decryption is required.
	/// </summary>
	public LicenseKeyInfo GetKeyInfo()
	{
		EnsureDecrypted();
		return keyInfo;
	}

	public string GetKeyValue()
	{
		EnsureDecrypted();
		return keyInfo.GetKey();
	}

	/// <summary>
	/// No EnsureWritable here; the key info raises its own change, which reaches RaiseChanged
	/// through OnKeyInfoChanged.
	/// </summary>
	public void SetKeyValue(string value)
	{
		keyInfo.SetKey(value);
	}

	public bool GetIsActivated()
	{
		EnsureDecrypted();
		return isActivated;
	}

	public void SetIsActivated(bool value)
	{
		EnsureWritable();
		if (isActivated != value)
		{
			isActivated = value;
			RaiseChanged(StringTable.Get(-908929222));
		}
	}

	public bool GetRequireSignature()
	{
		return requireSignature;
	}

	public void SetRequireSignature(bool value)
	{
		EnsureWritable();
		if (requireSignature != value)
		{
			requireSignature = value;
			RaiseChanged(StringTable.Get(-908929241));
		}
	}

	public bool GetIsEncrypted()
	{
		return isEncrypted;
	}

	public bool GetIsTrial()
	{
		return isTrial;
	}

	public void SetIsTrial(bool value)
	{
		EnsureWritable();
		if (isTrial != value)
		{
			isTrial = value;
			RaiseChanged(StringTable.Get(-908929276));
		}
	}

	/// <summary>
	/// Looks up or creates this instance's shared CacheEntry; when a new entry pushes the table
	/// past 20, entries unused for 60 minutes are removed, e.g. the 21st instance triggers a sweep
	/// that may still leave more than 20 entries.
	/// </summary>
	public Hashtable GetCacheEntryTable()
	{
		if (cacheEntry == null)
		{
			CacheEntry entry = cacheEntries[instanceId] as CacheEntry;
			if (entry == null)
			{
				entry = new CacheEntry();
				cacheEntries[instanceId] = entry;
				if (cacheEntries.Count > 20)
				{
					int maxAgeMinutes = 60;
					ArrayList expired = new ArrayList();
					foreach (DictionaryEntry item in cacheEntries)
					{
						if (((CacheEntry)item.Value).LastUsed.AddMinutes((double)maxAgeMinutes) < DateTime.UtcNow)
						{
							expired.Add(item.Key);
						}
					}
					foreach (object key in expired)
					{
						cacheEntries.Remove(key);
					}
				}
			}
			cacheEntry = entry;
		}
		// Every call refreshes LastUsed, so an entry in use never ages out of the sweep above.
		cacheEntry.LastUsed = DateTime.UtcNow;
		// Gives null and clears productId when neither the type check nor the caller check passes,
		// which also makes later validation return Invalid.
		if (!ArgumentGuard.IsTrustedType(typeof(LicenseComponent)) && !ArgumentGuard.IsTrustedCaller())
		{
			productId = null;
			return null;
		}
		return cacheEntry.Values;
	}

	/// <summary>
	/// Reports the license file's read-only state; an entry without a file gives false.
	/// </summary>
	public bool IsRevalidationDue()
	{
		if (licenseFile != null)
		{
			return licenseFile.IsReadOnly();
		}
		return false;
	}

	public bool GetIsDisposing()
	{
		return isDisposing;
	}

	public bool GetIsDisposed()
	{
		return isDisposed;
	}

	private void SetIsDisposed(bool value)
	{
		isDisposed = value;
	}

	public bool HasNoProductKey()
	{
		return productId == null;
	}

	/// <summary>
	/// The true flag passed to Find is also passed by the other component lookups here.
	/// </summary>
	public bool HasActivationComponent()
	{
		return GetComponents().Find(typeof(ActivationLimit), true) != null;
	}

	public bool HasUsageComponent()
	{
		return GetComponents().Find(typeof(ProductLicense2), true) != null;
	}

	/// <summary>
	/// True only for an activated entry whose key is set and differs from the key info's default
	/// key.
	/// </summary>
	public bool NeedsActivationCheck()
	{
		EnsureDecrypted();
		return GetIsActivated() && GetKeyValue() != null && GetKeyValue() != GetKeyInfo().GetDefaultKey();
	}

	public bool IsKeyChangedPending()
	{
		if (NeedsActivationCheck())
		{
			return keyChangedPending;
		}
		return false;
	}

	/// <summary>
	/// True when at least one ActivationLicense component has credentials; Flush uses this to
	/// decide whether an owed commit is made.
	/// </summary>
	public bool HasTrialComponent()
	{
		LicenseComponent[] array = GetComponents().FindAll(typeof(ActivationLicense), true);
		if (array == null || array.Length == 0)
		{
			return false;
		}
		foreach (LicenseComponent component in array)
		{
			if (((ActivationLicense)(object)component).HasCredentials())
			{
				return true;
			}
		}
		return false;
	}

	public bool HasRegisteredComponent()
	{
		if (GetComponents()[typeof(ActivationLicense)] != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Either the explicit flag or the trial flag read from XML turns evaluation mode on.
	/// </summary>
	public bool IsEvaluationMode()
	{
		if (!evaluationMode)
		{
			return isTrial;
		}
		return true;
	}

	public void SetEvaluationMode(bool value)
	{
		evaluationMode = value;
	}

	/// <summary>
	/// For activated entries, a key is chosen first: when options are expanded or the current key
	/// is missing or temporary, candidates are tried from option values, then from keys found for
	/// the target assembly name, then for the properties' assembly name, then a key remembered in
	/// the store under the key element name plus the file revision; otherwise the current key is
	/// validated again.
	/// </summary>
	internal ValidationResult Validate(LicenseValidator validator)
	{
		EnsureDecrypted();
		isValidating = true;
		string originalKey = null;
		// Original key and temporary flag are captured so a key switch can be undone when
		// validation does not end Valid.
		bool originalTemporary = GetKeyInfo().IsTemporary();
		bool temporary = false;
		lockName = validator.GetLockName();
		// Attached here so that owed commits are flushed at exit once validation has touched any
		// state.
		HookShutdown();
		try
		{
			// Component validation state is reset so results from an earlier run do not carry
			// over.
			components.ResetValidation();
			using (ElevationContext context = PrepareStorage(validator))
			{
				// A null context means the stores could not be prepared even after trying to
				// elevate.
				if (context == null)
				{
					LicenseValidator.Trace(StringTable.Get(-908929163));
					validator.ReportError(StringTable.Get(-908929204), this);
					return ValidationResult.Invalid;
				}
				if (components.GetOwner() == null)
				{
					components.SetOwner(this);
				}
				originalKey = keyInfo.GetKey();
				if (isActivated)
				{
					if (validator.GetOptions().IsExpanded() || keyInfo.GetKey() == null || keyInfo.IsTemporary())
					{
						string found = null;
						string[] candidates = validator.GetOptions().GetValues();
						if (candidates != null)
						{
							foreach (string candidate in candidates)
							{
								// A candidate equal to the current key is skipped unless that key
								// is temporary; a match becomes temporary unless the options are
								// locked.
								if (candidate != null && (keyInfo.IsTemporary() || candidate != keyInfo.GetKey()) && ValidateKey(validator, candidate) == ValidationResult.Valid)
								{
									found = candidate;
									temporary = !validator.GetOptions().IsLocked();
									break;
								}
							}
						}
						if (found == null)
						{
							candidates = DirectoryLocator.FindKeys(validator.GetTargetType().Assembly.GetName().Name);
							if (candidates == null && validator.GetProperties().GetAssemblyName() != null)
							{
								candidates = DirectoryLocator.FindKeys(validator.GetProperties().GetAssemblyName());
							}
							if (candidates != null)
							{
								foreach (string candidate in candidates)
								{
									if (candidate != null && (keyInfo.IsTemporary() || candidate != keyInfo.GetKey()) && ValidateKey(validator, candidate) == ValidationResult.Valid)
									{
										found = candidate;
										temporary = !validator.GetOptions().IsLocked();
										break;
									}
								}
							}
						}
						// The remembered key is tried only when options are neither expanded nor
						// visible but selectable, and it must differ from a StringTable sentinel
						// value and from the current key.
						if (found == null && !validator.GetOptions().IsExpanded() && !validator.GetOptions().IsVisible() && validator.GetOptions().IsSelectable())
						{
							string prefix = StringTable.Get(-908937176);
							int revision = GetLicenseFile().GetRevision();
							string stored = ReadStoredValue(null, prefix + revision.ToString(), SettingsScope.SharedOrUser) as string;
							if (stored != null && stored != StringTable.Get(-908929102) && stored != keyInfo.GetKey() && ValidateKey(validator, stored) == ValidationResult.Valid)
							{
								found = stored;
							}
						}
						if (found == null || found.Length == 0)
						{
							// Avoids reporting a second error when the last one is already the
							// invalid-key message that ValidateKey reports.
							if (validator.GetLastError() == null || validator.GetLastError().GetMessage() != StringTable.Get(-908928873))
							{
								return validator.ReportError(validator.GetOptions().IsExpanded() ? StringTable.Get(-908929147) : StringTable.Get(-908929119), this, (Exception)null, ErrorSeverity.Low);
							}
							return ValidationResult.Invalid;
						}
						// A switch sets keyChangedPending, which the post-validation step uses to
						// deactivate siblings and remember the key.
						if (keyInfo.GetKey() != found)
						{
							keyInfo.SetKey(found);
							keyInfo.SetTemporary(temporary);
							keyChangedPending = true;
						}
					}
					else
					{
						if (keyInfo.GetKey() == null)
						{
							return validator.ReportError(StringTable.Get(-908929119), this, (Exception)null, ErrorSeverity.Low);
						}
						ValidationResult keyResult = ValidateKey(validator, keyInfo.GetKey());
						if (keyResult != ValidationResult.Valid)
						{
							return keyResult;
						}
					}
				}
				// Validate passes the target type's full name, so the list must hold type names or
				// the fixed entry that IsAssemblyAllowed accepts.
				if (!IsAssemblyAllowed(validator.GetTargetType().FullName))
				{
					return validator.ReportError(StringTable.Get(-908929049), this, validator.GetTargetType());
				}
				ValidationResult result = components.Validate(validator);
				// Without a product id or a Reset stamp the result is forced to Invalid and any
				// key switch is undone, even if the components passed.
				if (productId == null || resetTicks == 0L)
				{
					needsCommit = false;
					if (keyInfo.GetKey() != originalKey)
					{
						keyInfo.SetKey(originalKey);
						keyInfo.SetTemporary(originalTemporary);
					}
					return ValidationResult.Invalid;
				}
				// After a successful switch, other entries in the same file that the validator
				// accepts are deactivated without saving, and the key is remembered under the
				// element name plus revision, with null stored for a temporary key.
				if (keyChangedPending && result == ValidationResult.Valid)
				{
					string prefix = StringTable.Get(-908937176);
					int revision = GetLicenseFile().GetRevision();
					string storeKey = prefix + revision.ToString();
					foreach (ProductLicense other in (IEnumerable)GetLicenseFile().GetItems())
					{
						if (validator.ValidateItem(other) && (object)other != (object)this)
						{
							other.Deactivate(false);
						}
					}
					isDirty = true;
					if (!validator.GetOptions().IsVisible() && validator.GetOptions().IsSelectable())
					{
						StoreValue(null, storeKey, keyInfo.IsTemporary() ? null : keyInfo.GetKey(), SettingsScope.SharedOrUser);
					}
				}
				else if ((int)result == 0 || result == ValidationResult.Canceled)
				{
					needsCommit = false;
					if (keyInfo.GetKey() != originalKey)
					{
						keyInfo.SetKey(originalKey);
					}
				}
				suppressStorage |= validator.GetOptions().IsHeaderEnabled();
				return result;
			}
		}
		finally
		{
			isValidating = false;
		}
	}

	/// <summary>
	/// Decodes into locals and updates keyInfo.Version and serialData only on success, so a failed
	/// read keeps the earlier data; the error report includes those earlier values.
	/// </summary>
	internal bool LoadValidationData(LicenseValidator validator, string key)
	{
		int code;
		byte[] data;
		if (!validator.TryReadCode(key, keyInfo, out code, out data))
		{
			validator.ReportError(StringTable.Get(-908929084), this, serialData, keyInfo.Version);
			return false;
		}
		keyInfo.Version = code;
		serialData = data;
		return true;
	}

	/// <summary>
	/// Decodes straight into keyInfo.Version and serialData, so even a rejected key overwrites
	/// them; the code must lie in [min, max] on the step grid, e.g. with min 10, max 50 and step 5,
	/// code 25 passes and 27 fails.
	/// </summary>
	private ValidationResult ValidateKey(LicenseValidator validator, string key)
	{
		if (!validator.TryReadCode(key, keyInfo, out keyInfo.Version, out serialData))
		{
			validator.ReportError(StringTable.Get(-908929084), this, serialData, keyInfo.Version);
			return validator.ReportError(StringTable.Get(-908928873), this, MaskKey(key));
		}
		if (keyInfo.Version < keyInfo.GetMinCode() || keyInfo.Version > keyInfo.GetMaxCode() || (keyInfo.Version - keyInfo.GetMinCode()) % keyInfo.GetCodeStep() != 0)
		{
			validator.Log(StringTable.Get(-908929533), this, keyInfo.Version, keyInfo.GetMinCode(), keyInfo.GetMaxCode());
			return validator.ReportError(StringTable.Get(-908928873), this, MaskKey(key));
		}
		// Keys already in the stored accepted list, compared case-insensitively, are Valid without
		// any component checks.
		string[] accepted = ReadStoredValue(null, StringTable.Get(-908929463), SettingsScope.SharedOrUser) as string[];
		if (accepted != null)
		{
			foreach (string item in accepted)
			{
				if (string.Compare(item, key, true) == 0)
				{
					if (key != keyInfo.GetKey())
					{
						keyChangedPending = true;
					}
					return ValidationResult.Valid;
				}
			}
		}
		byte[] data = serialData;
		if (data != null)
		{
			// Each non-zero 4-byte group names a component index in the top five bits of its last
			// byte, e.g. last byte 40 >> 3 selects component 5, which must implement ILicenseInfo
			// and accept the key at that group's offset; the data is expected to be 1 + 4n bytes
			// long because each group reads three bytes past its index.
			for (int index = 1; index < data.Length; index += 4)
			{
				if (data[index] != 0 || data[index + 1] != 0 || data[index + 2] != 0 || data[index + 3] != 0)
				{
					LicenseComponent component = GetComponents().GetByIndex(data[index + 3] >> 3);
					if (!((object)component is ILicenseInfo))
					{
						return validator.ReportError(StringTable.Get(-908929358), this);
					}
					if (!((ILicenseInfo)(object)component).Validate(validator, key, index))
					{
						return validator.ReportError(StringTable.Get(-908929358), this);
					}
				}
			}
		}
		// A newly accepted key is appended by building a new array; StoreValue compares by
		// reference, so the new array always counts as a change and is saved.
		if (accepted == null)
		{
			StoreValue(null, StringTable.Get(-908929463), new string[] { key }, SettingsScope.SharedOrUser);
		}
		else
		{
			string[] updated = new string[accepted.Length + 1];
			Array.Copy(accepted, updated, accepted.Length);
			updated[updated.Length - 1] = key;
			StoreValue(null, StringTable.Get(-908929463), updated, SettingsScope.SharedOrUser);
		}
		if (key != keyInfo.GetKey())
		{
			keyChangedPending = true;
		}
		return ValidationResult.Valid;
	}

	/// <summary>
	/// Returns true when storage cannot be prepared or when any component that contains expired
	/// data reports status 0 or 4; otherwise false.
	/// </summary>
	internal bool CanRunWithoutValidation(LicenseValidator validator)
	{
		using (ElevationContext context = PrepareStorage(validator))
		{
			if (context == null)
			{
				return true;
			}
			foreach (LicenseComponent component in (IEnumerable)components)
			{
				if (component.ContainsExpired())
				{
					ValidationStatus status = component.GetStatus(validator);
					if ((int)status == 0 || status == (ValidationStatus)4)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Mode 0 returns a fresh context at once; other modes prepare storage when the mode is 2 or
	/// the host is not disabled, with the shared store loaded with creation allowed.
	/// </summary>
	private ElevationContext PrepareStorage(LicenseValidator validator)
	{
		ElevationContext context = new ElevationContext();
		if ((int)validationMode != 0)
		{
			if (validationMode == (ValidationMode)2 || !SupportUtilities.IsDisabledHost())
			{
				allowCreateStore = true;
				WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
				isAdministrator = principal.IsInRole(WindowsBuiltInRole.Administrator);
				validator.Log(StringTable.Get(-908929403), isAdministrator);
				if (GetSharedStore(true) == null)
				{
					validator.Log(StringTable.Get(-908929294));
					// Elevation is tried at most once per validator, and not while it is already
					// retrying or elevating.
					if (!validator.IsRetrying() && !validator.IsElevating())
					{
						validator.SetElevating(true);
						if (ElevationHelper.TryElevate(validator, ref context))
						{
							// Elevation was accepted but did not complete in this process, so the
							// validator is told that a restart is needed.
							if (!context.GetSucceeded())
							{
								validator.SetRestartRequired(true);
							}
							isAdministrator = true;
						}
					}
					if (!context.GetSucceeded())
					{
						return null;
					}
					// After elevation the shared store is loaded again; the data directory is
					// created if missing and then handed to ShellDeletePath.
					GetSharedStore(true);
					if (!Directory.Exists(DirectoryLocator.GetDataDirectory()))
					{
						Directory.CreateDirectory(DirectoryLocator.GetDataDirectory());
					}
					SupportUtilities.ShellDeletePath(DirectoryLocator.GetDataDirectory());
				}
			}
		}
		return context;
	}

	/// <summary>
	/// Only activated entries with non-blank keys qualify; the current key is only decoded again
	/// into locals, leaving keyInfo and serialData untouched, while a different key must pass
	/// ValidateKey before it replaces the current one.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public bool TryActivateKey(LicenseValidator validator, string key)
	{
		EnsureDecrypted();
		if (!isActivated)
		{
			return false;
		}
		if (key == null || key.Trim().Length == 0)
		{
			return false;
		}
		if (key == keyInfo.GetKey())
		{
			int code;
			byte[] data;
			return validator.TryReadCode(key, keyInfo, out code, out data);
		}
		if (ValidateKey(validator, key) == ValidationResult.Valid)
		{
			keyInfo.SetKey(key);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the remembered key for this file revision and the key itself when activated, has
	/// every ActivationLicense save its keys, repeats on the entry with the same instance id in the
	/// fallback file if that file exists, and saves the license file only when asked.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void Deactivate(bool save)
	{
		needsCommit = false;
		if (GetIsActivated())
		{
			string prefix = StringTable.Get(-908937176);
			int revision = GetLicenseFile().GetRevision();
			StoreValue(null, prefix + revision.ToString(), null, SettingsScope.SharedOrUser);
			SetKeyValue(null);
		}
		LicenseComponent[] activations = GetComponents().FindAll(typeof(ActivationLicense), true);
		if (activations != null)
		{
			foreach (LicenseComponent item in activations)
			{
				((ActivationLicense)(object)item).SaveKeys();
			}
		}
		if (GetLicenseFile().GetFallbackPath() != null && File.Exists(GetLicenseFile().GetFallbackPath()))
		{
			SecureDocument fallback = new SecureDocument(GetLicenseFile().GetFallbackPath(), false);
			ProductLicense license = fallback.GetItems()[instanceId];
			if (license != null)
			{
				license.Deactivate(save);
			}
		}
		if (save)
		{
			GetLicenseFile().SaveToPath(GetLicenseFile().GetLocation(), true, (IXmlContext)0, true, true);
		}
	}

	/// <summary>
	/// Reads the required version attribute, product id, previous key and instance id, then the
	/// child elements; assemblies, validators, metadata and notices are read outside the
	/// encryption.
	/// </summary>
	internal void ReadXml(XmlReader reader, byte[] key)
	{
		ArgumentGuard.NotNull(reader, StringTable.Get(-908944902));
		EnsureWritable();
		try
		{
			reader.MoveToContent();
			string version = reader.GetAttribute(StringTable.Get(-908932811));
			if (version == null)
			{
				throw new LicensingException(StringTable.Get(-908930643));
			}
			// An unparsable version string throws here and ends up wrapped in the common
			// LicensingException by the catch below.
			formatVersion = new Version(version);
			bool supported = false;
			foreach (Version candidate in SupportedVersions)
			{
				supported |= candidate == formatVersion;
			}
			if (!supported)
			{
				if (formatVersion.Major == 3)
				{
					formatVersion = Version3;
				}
				else
				{
					throw new LicensingException(StringTable.Get(-908930643));
				}
			}
			productId = reader.GetAttribute(StringTable.Get(-908929325));
			previousKey = reader.GetAttribute(StringTable.Get(-908918853));
			instanceId = reader.GetAttribute(StringTable.Get(-908929341));
			// Steps past the outer start element so the loop starts at its first child.
			reader.Read();
			reader.MoveToContent();
			while (!reader.EOF)
			{
				reader.MoveToContent();
				if (reader.IsStartElement())
				{
					string name = reader.Name;
					if (name != null)
					{
						if (name == StringTable.Get(-908919093))
						{
							// The cipher text is kept either way; with a key it is decrypted and
							// read in place, and a header mismatch leaves the entry encrypted
							// without error.
							encryptedData = reader.ReadElementString();
							isEncrypted = true;
							if (key != null)
							{
								XmlReader inner = OpenEncryptedReader(key);
								if (inner != null)
								{
									isEncrypted = false;
									if (!ReadContent(inner))
									{
										throw new LicensingException(StringTable.Get(-908929753), (Exception)null, ErrorSeverity.Normal);
									}
								}
								if (inner != null)
								{
									inner.Close();
								}
								continue;
							}
							reader.Read();
							continue;
						}
						if (name == StringTable.Get(-908929741))
						{
							version = reader.GetAttribute(StringTable.Get(-908944913));
							if (version != null && version.Length > 0)
							{
								assemblies.AddString(version);
							}
							reader.Skip();
							continue;
						}
						if (name == StringTable.Get(-908920565))
						{
							validators.ReadXml(reader);
							continue;
						}
						if (name == StringTable.Get(-908919281))
						{
							metadata.ReadXml(reader);
							continue;
						}
						if (name == StringTable.Get(-908930708))
						{
							notices.ReadXml(reader);
							continue;
						}
						// Meeting another outer start element, the name WriteXml opens every entry
						// with, means this entry had no more children, so reading stops there.
						if (name == StringTable.Get(-908919192))
						{
							isDirty = false;
							return;
						}
					}
					// Any other element is taken as plaintext content; reading it ends this entry.
					isEncrypted = false;
					isDirty = false;
					if (!ReadContent(reader))
					{
						throw new LicensingException(StringTable.Get(-908929753), (Exception)null, ErrorSeverity.Normal);
					}
					return;
				}
				// The first node that is not a start element ends the scan.
				reader.Read();
				break;
			}
			isDirty = false;
		}
		catch (Exception ex)
		{
			// Every failure is reported with one message template; an exception that already
			// carries it is rethrown as is, others are wrapped as the inner cause.
			LicensingException licensingError = ex as LicensingException;
			if (licensingError != null && licensingError.GetMessageTemplate() == StringTable.Get(-908929753))
			{
				throw;
			}
			throw new LicensingException(StringTable.Get(-908929753), ex, ErrorSeverity.Normal);
		}
	}

	/// <summary>
	/// The decoded blob holds one leading byte, a 16-byte IV at offset 1 and cipher text from
	/// offset 17, the layout WriteXml builds; e.g. a 65-byte blob gives 65 - 16 - 1 = 48 bytes of
	/// cipher text.
	/// </summary>
	private XmlReader OpenEncryptedReader(byte[] key)
	{
		if (key != null)
		{
			byte[] data = Convert.FromBase64String(encryptedData);
			// Scramble is applied before the IV is read, reversing the call WriteXml makes after
			// building the blob.
			ClipboardHelper.Scramble(data);
			byte[] iv = new byte[16];
			Buffer.BlockCopy(data, 1, iv, 0, 16);
			using (SymmetricAlgorithm algorithm = SupportUtilities.CreateSymmetricAlgorithm(false))
			{
				algorithm.IV = iv;
				algorithm.Key = key;
				data = algorithm.CreateDecryptor().TransformFinalBlock(data, 17, data.Length - 16 - 1);
			}
			// A plaintext no longer than the header skips the check; a mismatch returns null so
			// callers treat the key as wrong.
			if (data.Length > rootHeader.Length)
			{
				for (int index = 0; index < rootHeader.Length; index++)
				{
					if (data[index] != rootHeader[index])
					{
						return null;
					}
				}
			}
			XmlTextReader reader = new XmlTextReader(new MemoryStream(data, 0, data.Length, false, false));
			// External resolution is turned off before parsing the decrypted text.
			reader.XmlResolver = null;
			reader.MoveToContent();
			// Positions the reader past the wrapping root element WriteXml adds, so ReadContent
			// starts at the settings.
			reader.Read();
			return reader;
		}
		return null;
	}

	/// <summary>
	/// Resets the encrypted-side fields first so values missing from the XML do not survive from an
	/// earlier read; allowNetwork, requireSignature and the assembly list are not reset here.
	/// </summary>
	private bool ReadContent(XmlReader reader)
	{
		features.ClearValues();
		keyInfo.Clear();
		components.Clear();
		customerName = null;
		customerEmail = null;
		notes = null;
		validationMode = (ValidationMode)1;
		allowOffline = true;
		storageMode = (StorageMode)2;
		isTrial = false;
		isActivated = false;
		reader.MoveToContent();
		// The loop ends when an end node brings the reader back to or above this starting depth.
		int depth = reader.Depth;
		while (!reader.EOF)
		{
			reader.MoveToContent();
			if (reader.IsStartElement())
			{
				string name = reader.Name;
				if (name != null)
				{
					if (name == StringTable.Get(-908937176))
					{
						if (keyInfo.ReadXml(reader))
						{
							continue;
						}
						return false;
					}
					if (name == StringTable.Get(-908933706))
					{
						customerName = reader.GetAttribute(StringTable.Get(-908929782));
						customerEmail = reader.GetAttribute(StringTable.Get(-908922625));
						string value = reader.GetAttribute(StringTable.Get(-908929676));
						if (value != null)
						{
							validationMode = (ValidationMode)SupportUtilities.ParseDigits(value);
						}
						// allowOffline, allowNetwork and requireSignature stay true unless the
						// attribute equals one fixed value; activated and trial are true only for
						// another, so a missing attribute gives the default.
						allowOffline = reader.GetAttribute(StringTable.Get(-908929689)) != StringTable.Get(-908948479);
						allowNetwork = reader.GetAttribute(StringTable.Get(-908929713)) != StringTable.Get(-908948479);
						value = reader.GetAttribute(StringTable.Get(-908929613));
						if (value != null)
						{
							storageMode = (StorageMode)SupportUtilities.ParseDigits(value);
						}
						isActivated = reader.GetAttribute(StringTable.Get(-908929646)) == StringTable.Get(-908947495);
						isTrial = reader.GetAttribute(StringTable.Get(-908929662)) == StringTable.Get(-908947495);
						requireSignature = reader.GetAttribute(StringTable.Get(-908929549)) != StringTable.Get(-908948479);
						reader.Skip();
						continue;
					}
					if (name == StringTable.Get(-908929741))
					{
						string value = reader.GetAttribute(StringTable.Get(-908944913));
						if (value != null && value.Length > 0)
						{
							assemblies.AddString(value);
						}
						reader.Skip();
						continue;
					}
					if (name == StringTable.Get(-908930668))
					{
						notes = reader.ReadElementString();
						continue;
					}
					if (name == StringTable.Get(-908922293))
					{
						features.ReadXml(reader);
						continue;
					}
					if (name == StringTable.Get(-908919281))
					{
						metadata.ReadXml(reader);
						continue;
					}
					if (name == StringTable.Get(-908920565))
					{
						validators.ReadXml(reader);
						continue;
					}
					if (name == StringTable.Get(-908930708))
					{
						notices.ReadXml(reader);
						continue;
					}
					if (name == StringTable.Get(-908920540))
					{
						usageRecords.ReadXml(reader);
						continue;
					}
					if (name == StringTable.Get(-908950644))
					{
						// A component that fails to read makes the whole read fail rather than
						// being skipped.
						LicenseComponent component = LicenseComponent.ReadComponent(reader, this);
						if (component != null)
						{
							components.Add(component);
							continue;
						}
						return false;
					}
				}
				reader.Read();
			}
			else
			{
				reader.Read();
				if (reader.Depth <= depth)
				{
					break;
				}
			}
		}
		isDirty = false;
		return true;
	}

	public bool LoadEncrypted(byte[] key)
	{
		return TryLoadEncrypted(key, false);
	}

	/// <summary>
	/// A null key succeeds only if the entry is already decrypted; an unencrypted entry gives true;
	/// an encrypted one without cipher text, with a header mismatch or with a failed content read
	/// gives false and stays encrypted.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool TryLoadEncrypted(byte[] key, bool throwOnError)
	{
		if (key == null)
		{
			return !isEncrypted;
		}
		if (isEncrypted)
		{
			try
			{
				if (encryptedData == null)
				{
					return false;
				}
				using (XmlReader reader = OpenEncryptedReader(key))
				{
					if (reader != null)
					{
						// Reading runs with changes suppressed so loading neither dirties the
						// entry nor notifies subscribers.
						suppressChanges = true;
						try
						{
							if (ReadContent(reader))
							{
								isEncrypted = false;
								return true;
							}
						}
						finally
						{
							suppressChanges = false;
						}
						return false;
					}
				}
			}
			catch (CryptographicException)
			{
				// Cryptographic failures, typically from a wrong key, are returned as false unless
				// the caller asked for them to be thrown.
				if (throwOnError)
				{
					throw;
				}
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Context 0 is the full form with product id, previous key, validators, notices and metadata;
	/// with a key, it writes the content into a separate buffer, encrypts it and emits it as the
	/// encrypted element, while other contexts write the content inline.
	/// </summary>
	public bool WriteXml(XmlWriter writer, IXmlContext context, byte[] key)
	{
		if (GetIsDisposed())
		{
			throw new LicensingException(StringTable.Get(-908929584));
		}
		ArgumentGuard.NotNull(writer, StringTable.Get(-908945194));
		// Contexts other than 0 first try to decrypt so the content can be written as plain XML;
		// if the key is wrong the entry stays encrypted and its cipher text is copied instead.
		if ((int)context != 0 && isEncrypted && key != null)
		{
			LoadEncrypted(key);
		}
		writer.WriteStartElement(StringTable.Get(-908919192));
		writer.WriteAttributeString(StringTable.Get(-908932811), formatVersion.ToString());
		if ((int)context == 0 && previousKey != null && previousKey.Length > 0 && GetFormatVersion() <= Version3)
		{
			writer.WriteAttributeString(StringTable.Get(-908918853), previousKey);
		}
		// An id left null by ReadXml is regenerated so every written entry carries one.
		if (instanceId == null)
		{
			instanceId = Guid.NewGuid().ToString(StringTable.Get(-908950506));
		}
		writer.WriteAttributeString(StringTable.Get(-908929341), instanceId);
		if ((int)context == 0 && productId != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908929325), productId);
		}
		if (!isEncrypted)
		{
			StringWriter buffer = null;
			XmlWriter target;
			if ((int)context == 0 && key != null)
			{
				buffer = new StringWriter();
				target = new XmlTextWriter(buffer)
				{
					Formatting = Formatting.Indented,
					Indentation = 1,
					IndentChar = '\t'
				};
				target.WriteStartElement(StringTable.Get(-908929998));
			}
			else
			{
				target = writer;
			}
			// A decrypted entry with cached cipher text and no key re-emits that cache rather than
			// writing plaintext.
			if (encryptedData != null && key == null)
			{
				writer.WriteStartElement(StringTable.Get(-908919093));
				writer.WriteString(encryptedData);
				writer.WriteEndElement();
			}
			else
			{
				target.WriteStartElement(StringTable.Get(-908933706));
				if (isTrial)
				{
					target.WriteAttributeString(StringTable.Get(-908929662), StringTable.Get(-908947495));
				}
				if (isActivated)
				{
					target.WriteAttributeString(StringTable.Get(-908929646), StringTable.Get(-908947495));
				}
				if (customerEmail != null && customerEmail.Length > 0)
				{
					target.WriteAttributeString(StringTable.Get(-908922625), customerEmail);
				}
				if (!requireSignature)
				{
					target.WriteAttributeString(StringTable.Get(-908929549), StringTable.Get(-908948479));
				}
				if (customerName != null)
				{
					target.WriteAttributeString(StringTable.Get(-908929782), customerName);
				}
				if (validationMode != (ValidationMode)1)
				{
					target.WriteAttributeString(StringTable.Get(-908929676), ((int)validationMode).ToString());
				}
				if (!allowOffline)
				{
					target.WriteAttributeString(StringTable.Get(-908929689), StringTable.Get(-908948479));
				}
				if (!allowNetwork)
				{
					target.WriteAttributeString(StringTable.Get(-908929713), StringTable.Get(-908948479));
				}
				if (storageMode != (StorageMode)2)
				{
					target.WriteAttributeString(StringTable.Get(-908929613), ((int)storageMode).ToString());
				}
				target.WriteEndElement();
				keyInfo.WriteXml(target, context);
				foreach (object item in (IEnumerable)components)
				{
					if (!((LicenseComponent)item).WriteXml2(target, context))
					{
						return false;
					}
				}
				features.WriteXml(target, StringTable.Get(-908922293));
				if (notes != null && notes.Length > 0)
				{
					target.WriteStartElement(StringTable.Get(-908930668));
					target.WriteCData(notes);
					target.WriteEndElement();
				}
				usageRecords.WriteXml(target, context);
				if ((object)writer != (object)target)
				{
					target.WriteEndElement();
					if (isDirty && key == null)
					{
						throw new LicensingException(StringTable.Get(-908930011));
					}
					string content = buffer.ToString();
					// Re-encrypts only when dirty or when no cipher text is cached; otherwise the
					// cached text is reused, so an unchanged entry writes the same output each
					// time.
					if (isDirty || encryptedData == null)
					{
						if (key != null)
						{
							byte[] data = Encoding.UTF8.GetBytes(content);
							using (SymmetricAlgorithm algorithm = SupportUtilities.CreateSymmetricAlgorithm(false))
							{
								algorithm.Key = key;
								// A fresh IV is generated for each encryption and written after a
								// 255 marker byte, so OpenEncryptedReader finds it at offset 1.
								algorithm.GenerateIV();
								using (MemoryStream stream = new MemoryStream())
								{
									data = algorithm.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
									byte[] iv = algorithm.IV;
									algorithm.Clear();
									stream.WriteByte(255);
									stream.Write(iv, 0, iv.Length);
									stream.Write(data, 0, data.Length);
									data = stream.ToArray();
									ClipboardHelper.Scramble(data);
								}
							}
							string encoded = Convert.ToBase64String(data);
							StringBuilder builder = new StringBuilder(encoded.Length);
							// Splits the base64 text into chunks of 80, each preceded by a
							// StringTable prefix, with a suffix at the end; e.g. 200 characters
							// give chunks of 80, 80 and 40.
							for (int offset = 0; offset < encoded.Length; offset += 80)
							{
								builder.Append(StringTable.Get(-908930045));
								builder.Append(encoded, offset, Math.Min(encoded.Length - offset, 80));
							}
							builder.Append(StringTable.Get(-908929929));
							encryptedData = builder.ToString();
							isDirty = false;
						}
					}
					writer.WriteStartElement(StringTable.Get(-908919093));
					writer.WriteString(encryptedData);
					writer.WriteEndElement();
				}
			}
		}
		else
		{
			writer.WriteStartElement(StringTable.Get(-908919093));
			writer.WriteString(encryptedData);
			writer.WriteEndElement();
		}
		// Assemblies are written in every context, outside the encrypted block.
		foreach (string assembly in (IEnumerable)assemblies)
		{
			writer.WriteStartElement(StringTable.Get(-908929741));
			writer.WriteAttributeString(StringTable.Get(-908944913), assembly);
			writer.WriteEndElement();
		}
		if ((int)context == 0)
		{
			validators.WriteXml(writer, StringTable.Get(-908920565));
			notices.WriteXml(writer, StringTable.Get(-908930708));
			metadata.WriteXml(writer, StringTable.Get(-908919281));
		}
		writer.WriteEndElement();
		// A dirty entry drops its cached cipher text so the next write re-encrypts; context 2
		// leaves isDirty set and every other context clears it.
		if (isDirty)
		{
			encryptedData = null;
		}
		if ((int)context != 2)
		{
			isDirty = false;
		}
		return true;
	}

	public void LoadFromString(string text)
	{
		// Parses an element fragment with external resolution off and no key, so an encrypted
		// block stays encrypted until TryLoadEncrypted is called.
		XmlTextReader reader = new XmlTextReader(text, XmlNodeType.Element, null);
		reader.XmlResolver = null;
		ReadXml(reader, null);
		reader.Close();
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public string ToXmlString(byte[] key)
	{
		StringWriter output = new StringWriter();
		XmlTextWriter writer = new XmlTextWriter(output);
		writer.Formatting = Formatting.Indented;
		writer.IndentChar = '\t';
		writer.Indentation = 1;
		WriteXml(writer, (IXmlContext)0, key);
		writer.Close();
		return output.ToString();
	}

	public string ToXmlString()
	{
		return ToXmlString((byte[])null);
	}

	public override string ToString()
	{
		// Uses the customer email or, when it is blank, the instance id as the name.
		string name = customerEmail == null || customerEmail.Trim().Length == 0 ? instanceId : customerEmail;
		// Checked first because GetKeyValue would throw for an encrypted entry; encrypted entries
		// get a format without the key.
		if (isEncrypted)
		{
			return string.Format(StringTable.Get(-908929942), name);
		}
		string key = GetKeyValue() == null ? GetKeyInfo().GetDefaultKey() : GetKeyValue();
		if (key == null)
		{
			return name;
		}
		return string.Format(StringTable.Get(-908950116), name, key);
	}

	/// <summary>
	/// Blocks further edits through EnsureWritable, stamps resetTicks, which Validate and
	/// SaveToRegistry require to be non-zero, and resets every child collection, the license file
	/// and each component.
	/// </summary>
	void IChangeNotifier.Reset()
	{
		isDisposing = true;
		resetTicks = DateTime.Now.Ticks;
		assemblies.Reset();
		((IChangeNotifier)features).Reset();
		usageRecords.Reset();
		((IChangeNotifier)keyInfo).Reset();
		if (licenseFile != null)
		{
			licenseFile.Reset();
		}
		components.Reset();
		foreach (object item in (IEnumerable)components)
		{
			((LicenseComponent)item).Reset();
		}
	}

	/// <summary>
	/// Gate that every setter passes: silent during suppressed reads, throws once Reset has run,
	/// throws for encrypted entries unless allowEncrypted is true, and otherwise marks the entry
	/// dirty up front even if the setter then finds no change.
	/// </summary>
	internal void EnsureWritable(bool allowEncrypted)
	{
		if (suppressChanges)
		{
			return;
		}
		if (isDisposing)
		{
			throw new LicensingException(StringTable.Get(-908945435));
		}
		if (isEncrypted && !allowEncrypted && !suppressChanges)
		{
			throw new LicensingException(StringTable.Get(-908929970));
		}
		isDirty = true;
	}

	internal void EnsureWritable()
	{
		EnsureWritable(false);
	}

	/// <summary>
	/// Lets the current provider session validate, and thereby possibly decrypt, this entry,
	/// ignoring anything it throws; throws if the entry is still encrypted afterwards.
	/// </summary>
	private void EnsureDecrypted()
	{
		if (isEncrypted)
		{
			try
			{
				if (CachingLicenseProvider.GetCurrentSession() != null)
				{
					CachingLicenseProvider.GetCurrentSession().ValidateItem(this);
				}
			}
			catch (Exception)
			{
			}
			if (isEncrypted)
			{
				throw new LicensingException(StringTable.Get(-908929970));
			}
		}
	}

	public void SaveIfDirty()
	{
		// Holds the provider guard lock so concurrent callers do not flush the same stores at
		// once.
		lock (CachingLicenseProvider.guard)
		{
			if (storeDirty || needsCommit)
			{
				Flush(false);
			}
		}
	}

	/// <summary>
	/// Commits the license file under the named lock when the entry is dirty, forced or owes a
	/// commit; needsCommit is cleared even when no commit was made.
	/// </summary>
	internal void ValidateAndStore(LicenseValidator validator, bool force)
	{
		LicenseValidator.Trace(true, StringTable.Get(-908929876), force, isDirty, needsCommit);
		if (isDirty | force || needsCommit)
		{
			using (CachingLicenseProvider.EnterNamedLock(lockName))
			{
				licenseFile.Commit(validator, true);
			}
		}
		needsCommit = false;
	}

	/// <summary>
	/// Keys are the plain name, or component id plus separator plus name for component values,
	/// matching the keys StoreValue writes.
	/// </summary>
	internal object ReadStoredValue(LicenseComponent component, string name, SettingsScope scope)
	{
		Hashtable store;
		try
		{
			store = GetStore(scope);
		}
		catch (Exception ex)
		{
			// Any error while opening a store is reported as a high-severity LicensingException.
			throw new LicensingException(StringTable.Get(-908929821), ex, ErrorSeverity.High);
		}
		if (store == null)
		{
			switch (storageMode)
			{
			case (StorageMode)0:
				return null;
			case (StorageMode)2:
				throw new LicensingException(StringTable.Get(-908929821));
			case (StorageMode)1:
				if (!SupportUtilities.IsDisabledHost() && !SupportUtilities.IsNonInteractive())
				{
					throw new LicensingException(StringTable.Get(-908929821));
				}
				break;
			}
			return null;
		}
		if (component == null)
		{
			return store[name];
		}
		return store[component.Id() + StringTable.Get(-908939513) + name];
	}

	/// <summary>
	/// When storage is not allowed, clears productId, which later forces Validate to Invalid, and
	/// returns null.
	/// </summary>
	private Hashtable GetSharedStore(bool reload)
	{
		if (!ArgumentGuard.IsStorageAllowed())
		{
			LicenseValidator.Trace(StringTable.Get(-908973286));
			productId = null;
			return null;
		}
		if (sharedStore == null)
		{
			string id = instanceId;
			object cached = storeCache[id];
			// Every caller here passes reload true, so the cached entry is bypassed while
			// sharedStore is still null; once loaded, the field is returned directly on later
			// calls.
			if (cached == null | reload)
			{
				LicenseValidator.Trace(true, StringTable.Get(-908973195), reload);
				sharedStore = LoadStore(StringTable.Get(-908973235) + StringTable.Get(-908973248) + id, allowCreateStore, false);
				if (sharedStore == null)
				{
					LicenseValidator.Trace(StringTable.Get(-908973128));
					storeCache[id] = new object();
				}
				else
				{
					storeCache[id] = sharedStore;
				}
			}
			else
			{
				sharedStore = cached as Hashtable;
			}
		}
		return sharedStore;
	}

	/// <summary>
	/// Same value name as the shared store but read from the current-user hive without creation; a
	/// failed load is cached as a placeholder and not retried.
	/// </summary>
	private Hashtable GetUserStore()
	{
		if (!ArgumentGuard.IsStorageAllowed())
		{
			productId = null;
			return null;
		}
		if (userStore == null)
		{
			string id = instanceId;
			string cacheKey = StringTable.Get(-908973168) + id;
			object cached = storeCache[cacheKey];
			if (cached == null)
			{
				userStore = LoadStore(StringTable.Get(-908973235) + StringTable.Get(-908973248) + id, false, true);
				if (userStore == null)
				{
					storeCache[cacheKey] = new object();
				}
				else
				{
					storeCache[cacheKey] = userStore;
				}
			}
			else
			{
				userStore = cached as Hashtable;
			}
		}
		return userStore;
	}

	/// <summary>
	/// SharedOrUser prefers the shared store and falls back to the user store, caching the choice;
	/// Shared and User go straight to one store, and any other scope gives null.
	/// </summary>
	private Hashtable GetStore(SettingsScope scope)
	{
		Hashtable store = null;
		LicenseValidator.Trace(StringTable.Get(-908973179), scope);
		switch (scope)
		{
		case SettingsScope.SharedOrUser:
			store = combinedStore;
			if (store == null)
			{
				store = GetSharedStore(true);
				LicenseValidator.Trace(StringTable.Get(-908973088), store);
				if (store == null)
				{
					store = GetUserStore();
					LicenseValidator.Trace(StringTable.Get(-908973109), store);
				}
				else
				{
					LicenseValidator.Trace(StringTable.Get(-908973540));
				}
				combinedStore = store;
			}
			else
			{
				LicenseValidator.Trace(StringTable.Get(-908973563));
			}
			break;
		case SettingsScope.Shared:
			store = GetSharedStore(true);
			break;
		case SettingsScope.User:
			store = GetUserStore();
			break;
		}
		return store;
	}

	/// <summary>
	/// First commits the license file if a commit is owed and an ActivationLicense has credentials,
	/// then writes each loaded store and clears storeDirty.
	/// </summary>
	internal void Flush(bool create)
	{
		if (needsCommit && HasTrialComponent())
		{
			ValidateAndStore(null, true);
		}
		if (!storeDirty)
		{
			return;
		}
		if (sharedStore != null)
		{
			SaveStore(StringTable.Get(-908973235) + StringTable.Get(-908973248) + instanceId, sharedStore, create, false);
		}
		if (userStore != null)
		{
			SaveStore(StringTable.Get(-908973235) + StringTable.Get(-908973248) + instanceId, userStore, create, true);
		}
		storeDirty = false;
	}

	/// <summary>
	/// Write errors are traced and swallowed, so Flush clears storeDirty even after a failed save.
	/// </summary>
	private void SaveStore(string name, Hashtable store, bool create, bool userHive)
	{
		if (suppressStorage)
		{
			return;
		}
		try
		{
			using (new DisposableGuard())
			{
				SaveToRegistry(name, userHive, create, store);
			}
		}
		catch (Exception ex)
		{
			LicenseValidator.Trace(StringTable.Get(-908973467), ex.Message);
		}
	}

	/// <summary>
	/// Writes nothing unless storage is allowed and Reset has stamped resetTicks.
	/// </summary>
	private void SaveToRegistry(string name, bool userHive, bool create, Hashtable store)
	{
		if (!ArgumentGuard.IsStorageAllowed() || resetTicks == 0L)
		{
			return;
		}
		string path = ClipboardHelper.Unscramble(StringTable.Get(-908973383));
		try
		{
			using (RegistryKey root = Registry.CurrentUser.OpenSubKey(ClipboardHelper.Unscramble(StringTable.Get(-908973428)), true))
			{
				string subName = StringTable.Get(-908973368);
				RegistryKey openedParent = root.OpenSubKey(subName, true);
				RegistryKey parent = openedParent;
				try
				{
					if (parent == null)
					{
						parent = root.CreateSubKey(subName);
					}
					RegistryKey openedMarkers = parent.OpenSubKey(StringTable.Get(-908973795), true);
					RegistryKey markers = openedMarkers;
					try
					{
						if (markers == null)
						{
							markers = parent.CreateSubKey(StringTable.Get(-908973795));
						}
						// LoadFromRegistry later looks for a marker value of this name to tell a
						// store that was saved before from one that never existed.
						string marker = ClipboardHelper.Unscramble(GetMachineMarker());
						if (markers.GetValue(marker) == null)
						{
							// Bytes 0 and 5 hold fixed values and bytes 8 to 15 the current local
							// ticks; the other bytes stay zero.
							byte[] value = new byte[16];
							value[0] = 1;
							value[5] = 6;
							Buffer.BlockCopy(BitConverter.GetBytes(DateTime.Now.Ticks), 0, value, 8, 8);
							markers.SetValue(marker, value, RegistryValueKind.Binary);
						}
					}
					finally
					{
						if (openedMarkers != null)
						{
							openedMarkers.Dispose();
						}
					}
				}
				finally
				{
					if (openedParent != null)
					{
						openedParent.Dispose();
					}
				}
			}
		}
		catch (Exception ex)
		{
			LicenseValidator.Trace(StringTable.Get(-908973807), ex.Message);
		}
		// Errors in the marker step above are only traced, so the store write below still runs.
		IntPtr handle = OpenNativeKey(userHive ? RegistryHive.CurrentUser : RegistryHive.LocalMachine, path, create);
		try
		{
			if (handle != IntPtr.Zero)
			{
				// As administrator, a security descriptor built from a StringTable format and the
				// current user's SID is applied to the key before the value is written.
				if (isAdministrator)
				{
					IntPtr descriptor = IntPtr.Zero;
					string sddl = string.Format(StringTable.Get(-908927778), NativeMethods.GetCurrentUserSid());
					try
					{
						ulong size;
						if (NativeMethods.ConvertStringSecurityDescriptor(sddl, 1, out descriptor, out size))
						{
							NativeMethods.SetKeySecurity(handle, 4, descriptor);
						}
					}
					finally
					{
						if (descriptor != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(descriptor);
						}
					}
				}
				NativeMethods.UnicodeString valueName = new NativeMethods.UnicodeString(name);
				try
				{
					byte[] data = SerializeStore(store);
					NativeMethods.SetValueKey(handle, valueName.GetPointer(), 0, 3, data, data.Length);
				}
				finally
				{
					((IDisposable)valueName).Dispose();
				}
			}
		}
		finally
		{
			if (handle != IntPtr.Zero)
			{
				NativeMethods.CloseHandle(handle);
			}
		}
	}

	/// <summary>
	/// BinaryFormatter output is encrypted with an IV and key copied from the first 16 and the next
	/// 32 bytes of a fixed resource, the same bytes DeserializeStore uses to reverse it.
	/// </summary>
	private byte[] SerializeStore(Hashtable store)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, store);
			stream.Flush();
			byte[] data = stream.ToArray();
			using (SymmetricAlgorithm algorithm = SupportUtilities.CreateSymmetricAlgorithm(false))
			{
				algorithm.IV = new byte[16];
				algorithm.Key = new byte[32];
				Buffer.BlockCopy(ImageResources.ImageData14, 0, algorithm.IV, 0, algorithm.IV.Length);
				Buffer.BlockCopy(ImageResources.ImageData14, algorithm.IV.Length, algorithm.Key, 0, algorithm.Key.Length);
				data = algorithm.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
			}
			return data;
		}
	}

	/// <summary>
	/// Combines the system folder path, OS platform, a version part, the instance id and the
	/// machine name, so each instance on each machine gets its own marker name.
	/// </summary>
	private string GetMachineMarker()
	{
		string version = string.Empty;
		if (Environment.OSVersion.Version.Major >= 6)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.Get(-908973717), false))
			{
				Version current = new Version(key.GetValue(StringTable.Get(-908973642)) as string);
				// From major version 6 on, the version part comes from registry values, with major
				// plus 65 and minor plus 97; e.g. 10.0 gives 75 and 97.
				version = string.Format(StringTable.Get(-908973661), 65 + current.Major, 97 + current.Minor, key.GetValue(StringTable.Get(-908973683)));
			}
		}
		else
		{
			version = string.Format(StringTable.Get(-908973661), 65 + Environment.OSVersion.Version.Major, 97 + Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.Revision);
		}
		string machine;
		try
		{
			// A StringTable name stands in when the machine name cannot be read.
			machine = Environment.MachineName;
		}
		catch (InvalidOperationException)
		{
			machine = StringTable.Get(-908973578);
		}
		return string.Format(StringTable.Get(-908973596), Environment.GetFolderPath(Environment.SpecialFolder.System), Environment.OSVersion.Platform, version, instanceId, machine);
	}

	/// <summary>
	/// Traces and rethrows, so errors reach GetStore callers, which wrap them in a
	/// LicensingException.
	/// </summary>
	private Hashtable LoadStore(string name, bool create, bool userHive)
	{
		try
		{
			using (new DisposableGuard())
			{
				LicenseValidator.Trace(StringTable.Get(-908973630));
				return LoadFromRegistry(userHive, create, name);
			}
		}
		catch (Exception ex)
		{
			LicenseValidator.Trace(StringTable.Get(-908974041), ex.Message);
			throw;
		}
	}

	private Hashtable LoadFromRegistry(bool userHive, bool create, string name)
	{
		LicenseValidator.Trace(StringTable.Get(-908973848), userHive, create, name);
		string path = ClipboardHelper.Unscramble(StringTable.Get(-908973383));
		LicenseValidator.Trace(StringTable.Get(-908972228), path);
		// The first query passes no buffer so the returned status and size decide which path is
		// taken.
		IntPtr handle = OpenNativeKey(userHive ? RegistryHive.CurrentUser : RegistryHive.LocalMachine, path, create);
		try
		{
			if (handle == IntPtr.Zero)
			{
				LicenseValidator.Trace(StringTable.Get(-908972378));
				return null;
			}
			LicenseValidator.Trace(StringTable.Get(-908972248), handle, name);
			byte[] data = null;
			NativeMethods.UnicodeString valueName = new NativeMethods.UnicodeString(name);
			try
			{
				LicenseValidator.Trace(StringTable.Get(-908972283), name, valueName.GetPointer());
				int size;
				int status = NativeMethods.QueryValueKey(handle, valueName.GetPointer(), 2, null, 0, out size);
				LicenseValidator.Trace(StringTable.Get(-908972189), status);
				// Status -1073741772 leads to the missing-store path: if a marker shows that a
				// store was saved before, the missing data is reported to the current session, and
				// null is returned unless its options are visible.
				if (status == -1073741772)
				{
					LicenseValidator.Trace(StringTable.Get(-908972218));
					try
					{
						using (RegistryKey root = Registry.CurrentUser.OpenSubKey(ClipboardHelper.Unscramble(StringTable.Get(-908973428))))
						{
							if (root != null)
							{
								string markerPath = ClipboardHelper.Unscramble(StringTable.Get(-908972123));
								using (RegistryKey markers = root.OpenSubKey(markerPath))
								{
									if (markers != null)
									{
										string marker = ClipboardHelper.Unscramble(GetMachineMarker());
										if (markers.GetValue(marker) != null)
										{
											LicenseValidator.Trace(StringTable.Get(-908972048));
											// For the user hive the machine hive is checked
											// recursively, and a store found there means nothing
											// is missing.
											bool missing = !userHive;
											if (userHive)
											{
												missing = LoadFromRegistry(false, create, name) == null;
											}
											if (missing)
											{
												LicenseValidator session = CachingLicenseProvider.GetCurrentSession();
												if (session == null)
												{
													return null;
												}
												session.ReportError(StringTable.Get(-908972079), this);
												if (!session.GetOptions().IsVisible())
												{
													return null;
												}
												session.ReportError(new ValidationError(StringTable.Get(-908972489), this, (Exception)null, ErrorSeverity.Low));
											}
										}
									}
								}
							}
						}
					}
					catch
					{
					}
					// With no marker, a visible session, or an error in the marker check, an empty
					// store is created and saved at once.
					Hashtable store = new Hashtable();
					SaveStore(name, store, create, userHive);
					return store;
				}
				// Only status -1073741789 goes on to allocate a buffer of the reported size and
				// read the value again; any other status gives null.
				if (status != -1073741789)
				{
					return null;
				}
				LicenseValidator.Trace(StringTable.Get(-908972523), size);
				data = new byte[size];
				status = NativeMethods.QueryValueKey(handle, valueName.GetPointer(), 2, data, data.Length, out size);
				LicenseValidator.Trace(StringTable.Get(-908972435), status);
				if (status != 0)
				{
					LicenseValidator.Trace(StringTable.Get(-908972465), status);
					return null;
				}
			}
			finally
			{
				((IDisposable)valueName).Dispose();
			}
			// Cipher text starts at offset 12 of the query buffer; the bytes before it are
			// skipped.
			return DeserializeStore(data, 12);
		}
		catch (Exception ex)
		{
			LicenseValidator.Trace(StringTable.Get(-908972295), ex.ToString());
			return null;
		}
		finally
		{
			if (handle != IntPtr.Zero)
			{
				NativeMethods.CloseHandle(handle);
			}
		}
	}

	private Hashtable DeserializeStore(byte[] data, int offset)
	{
		LicenseValidator.Trace(StringTable.Get(-908972337));
		using (SymmetricAlgorithm algorithm = SupportUtilities.CreateSymmetricAlgorithm(false))
		{
			algorithm.IV = new byte[16];
			algorithm.Key = new byte[32];
			Buffer.BlockCopy(ImageResources.ImageData14, 0, algorithm.IV, 0, algorithm.IV.Length);
			Buffer.BlockCopy(ImageResources.ImageData14, algorithm.IV.Length, algorithm.Key, 0, algorithm.Key.Length);
			data = algorithm.CreateDecryptor().TransformFinalBlock(data, offset, data.Length - offset);
		}
		// Decrypted data is read through StoreBinder, so only the types it permits can be created.
		using (MemoryStream stream = new MemoryStream(data, 0, data.Length, false, true))
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new StoreBinder();
			object store = formatter.Deserialize(stream) as Hashtable;
			LicenseValidator.Trace(StringTable.Get(-908972757), store);
			return store as Hashtable;
		}
	}

	/// <summary>
	/// Tries the full path in one call first: with create set and no administrator rights it only
	/// opens, otherwise it creates.
	/// </summary>
	private IntPtr OpenNativeKey(RegistryHive hive, string path, bool create)
	{
		int disposition = 0;
		NativeMethods.ObjectAttributes attributes = new NativeMethods.ObjectAttributes();
		try
		{
			string hivePath = GetHivePath(hive);
			LicenseValidator.Trace(StringTable.Get(-908972778), hivePath, path);
			IntPtr parent = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			// Access bit 256 is added when the OS family value is above 80.
			uint wowFlag = (uint)((int)OperatingSystemInfo.GetCurrent().GetFamily() > 80 ? 256 : 0);
			LicenseValidator.Trace(StringTable.Get(-908972689), wowFlag);
			attributes.Initialize(hivePath + StringTable.Get(-908951051) + path, 64u, parent, new IntPtr(-1));
			int status;
			if (create && !isAdministrator)
			{
				status = NativeMethods.OpenKey(out key, 983103u | wowFlag, attributes.GetPointer());
				LicenseValidator.Trace(StringTable.Get(-908972714), status);
			}
			else
			{
				status = NativeMethods.CreateKey(ref key, 983103u | wowFlag, attributes.GetPointer(), 0, IntPtr.Zero, 0, ref disposition);
				LicenseValidator.Trace(StringTable.Get(-908972639), status);
			}
			if (status == 0)
			{
				return key;
			}
			// On failure, the first path segment is created under the hive with a different access
			// mask, then each later segment is opened or created under the previous one, with the
			// full mask only on the last.
			string[] parts = path.Split(new char[] { '\\' });
			string rootPath = hivePath + StringTable.Get(-908951051) + parts[0];
			LicenseValidator.Trace(StringTable.Get(-908972557), rootPath);
			attributes.Initialize(rootPath, 64u, IntPtr.Zero, IntPtr.Zero);
			status = NativeMethods.CreateKey(ref parent, 2147614745u | wowFlag, attributes.GetPointer(), 0, IntPtr.Zero, 0, ref disposition);
			LicenseValidator.Trace(StringTable.Get(-908972605), status);
			// Status -1073741811, or -1073741772 without create, gives a zero handle; other
			// negative statuses are thrown through ThrowExceptionForHR.
			if (status == -1073741811)
			{
				return IntPtr.Zero;
			}
			if (status == -1073741772 && !create)
			{
				return IntPtr.Zero;
			}
			if (status < 0)
			{
				Marshal.ThrowExceptionForHR(status);
			}
			for (int index = 1; index < parts.Length; index++)
			{
				string part = parts[index];
				LicenseValidator.Trace(StringTable.Get(-908973029), part);
				attributes.Initialize(part, 64u, parent, new IntPtr(-1));
				if (create && !isAdministrator)
				{
					status = NativeMethods.OpenKey(out key, (uint)(index == parts.Length - 1 ? 983103 : 131097) | wowFlag, attributes.GetPointer());
					LicenseValidator.Trace(StringTable.Get(-908972936), status);
				}
				else
				{
					status = NativeMethods.CreateKey(ref key, (uint)(index == parts.Length - 1 ? 983103 : 131097) | wowFlag, attributes.GetPointer(), 0, IntPtr.Zero, 0, ref disposition);
					LicenseValidator.Trace(StringTable.Get(-908972957), status);
				}
				// A failure on any segment closes the parent handle and returns zero; on success
				// the parent is closed and replaced by the new key, so only the last handle stays
				// open.
				if (status < 0)
				{
					NativeMethods.CloseHandle(parent);
					return IntPtr.Zero;
				}
				NativeMethods.CloseHandle(parent);
				parent = key;
			}
			return key;
		}
		finally
		{
			((IDisposable)attributes).Dispose();
		}
	}

	/// <summary>
	/// Maps the hive to a native root path; the current user is a StringTable prefix followed by
	/// the current user's SID, and other hives give null.
	/// </summary>
	private static string GetHivePath(RegistryHive hive)
	{
		switch (hive)
		{
		case RegistryHive.LocalMachine:
			return StringTable.Get(-908972986);
		case RegistryHive.Users:
			return StringTable.Get(-908972882);
		case RegistryHive.CurrentUser:
			return StringTable.Get(-908972901) + NativeMethods.GetCurrentUserSid();
		default:
			return null;
		}
	}

	internal void StoreValue(LicenseComponent component, string name, object value, SettingsScope scope)
	{
		// Keys and string values are masked before tracing.
		LicenseValidator.Trace(StringTable.Get(-908972927), component, MaskKey(name), value is string ? MaskKey((string)value) : value, scope);
		if (!ArgumentGuard.IsStorageAllowed())
		{
			LicenseValidator.Trace(StringTable.Get(-908973286));
			return;
		}
		// Scope 0 is treated as SharedOrUser.
		if (scope == 0)
		{
			scope = SettingsScope.SharedOrUser;
		}
		Hashtable store;
		try
		{
			LicenseValidator.Trace(StringTable.Get(-908975312));
			store = GetStore(scope);
			// A missing store drops the write silently; unlike ReadStoredValue, storageMode is not
			// consulted.
			if (store == null)
			{
				return;
			}
		}
		catch (Exception ex)
		{
			throw new LicensingException(StringTable.Get(-908929821), ex, ErrorSeverity.High);
		}
		string key = component == null ? name : component.Id() + StringTable.Get(-908939513) + name;
		// Values are compared by reference, so an equal string in a new instance still counts as a
		// change.
		if (store[key] != value)
		{
			store[key] = value;
			LicenseValidator active = LicenseValidator.GetActive();
			if (!suppressStorage)
			{
				// The change is saved at once unless saving is suppressed or the active validator
				// is visible with headers enabled, in which case it waits for the next Flush.
				if (active == null || !active.GetOptions().IsVisible() || !active.GetOptions().IsHeaderEnabled())
				{
					storeDirty = true;
					SaveIfDirty();
				}
			}
		}
		// The value is also copied as base64 Unicode text to a per-instance registry key, in the
		// machine hive if it opens there, else the user hive; null deletes the value, and every
		// error here is swallowed.
		try
		{
			string registryPath = GetRegistryPath();
			RegistryKey registryKey = null;
			try
			{
				IntPtr handle = OpenNativeKey(RegistryHive.LocalMachine, registryPath, true);
				if (handle == IntPtr.Zero)
				{
					handle = OpenNativeKey(RegistryHive.CurrentUser, registryPath, false);
					if (handle != IntPtr.Zero)
					{
						NativeMethods.CloseHandle(handle);
						registryKey = Registry.CurrentUser.OpenSubKey(registryPath, true);
					}
				}
				else
				{
					NativeMethods.CloseHandle(handle);
					registryKey = Registry.LocalMachine.OpenSubKey(registryPath, true);
				}
				if (registryKey != null)
				{
					// The value name is the hash code of the name formatted with a StringTable
					// format.
					string valueName = name.GetHashCode().ToString(StringTable.Get(-908919118));
					if (value == null)
					{
						registryKey.DeleteValue(valueName);
					}
					else
					{
						registryKey.SetValue(valueName, Convert.ToBase64String(Encoding.Unicode.GetBytes(value.ToString())));
					}
				}
			}
			finally
			{
				if (registryKey != null)
				{
					registryKey.Close();
				}
			}
		}
		catch
		{
		}
	}

	private string GetRegistryPath()
	{
		return ClipboardHelper.Unscramble(StringTable.Get(-908975347)) + GetInstanceId();
	}

	/// <summary>
	/// Removes every cache key that does not start with a StringTable prefix; keys are copied first
	/// because a Hashtable cannot be changed while its keys are enumerated.
	/// </summary>
	internal void ClearCache()
	{
		ArgumentGuard.DemandAssembly(typeof(ProductLicense).Assembly);
		needsCommit = false;
		string[] keys = new string[GetCacheEntryTable().Keys.Count];
		GetCacheEntryTable().Keys.CopyTo(keys, 0);
		foreach (string key in keys)
		{
			if (!key.StartsWith(StringTable.Get(-908949856)))
			{
				GetCacheEntryTable().Remove(key);
			}
		}
	}

	/// <summary>
	/// Null when the id does not name a UsageTimeLimit component.
	/// </summary>
	public ExpirationTimer GetExpirationTimer(string id)
	{
		UsageTimeLimit limit = (object)GetComponents()[id] as UsageTimeLimit;
		if (limit == null)
		{
			return null;
		}
		return limit.GetTracker();
	}

	public ExpirationTimer GetExpirationTimer()
	{
		UsageTimeLimit limit = (object)GetComponents().Find(typeof(UsageTimeLimit), true) as UsageTimeLimit;
		if (limit == null)
		{
			return null;
		}
		return limit.GetTracker();
	}

	public UsageCounter GetUsageCounter(string id)
	{
		LicenseCountedItem item = (object)GetComponents()[id] as LicenseCountedItem;
		if (item == null)
		{
			return null;
		}
		return item.ResolveHost();
	}

	/// <summary>
	/// Uses the three-argument Find, like HasFlag, unlike the timer lookup.
	/// </summary>
	public UsageCounter GetUsageCounter()
	{
		LicenseCountedItem item = (object)GetComponents().Find(typeof(LicenseCountedItem), true, true) as LicenseCountedItem;
		if (item == null)
		{
			return null;
		}
		return item.ResolveHost();
	}

	/// <summary>
	/// Subscribes the shared child handler to each added item and removes it from removed items, so
	/// component changes travel up through OnChildChanged; other actions are ignored, and both
	/// values must implement IChangeNotifier.
	/// </summary>
	public void OnComponentsChanged(CollectionChangedArgs args)
	{
		IChangeNotifier notifier = args.GetValue() as IChangeNotifier;
		if (args.GetAction() == CollectionChangeAction.Add)
		{
			if (childChangedHandler == null)
			{
				childChangedHandler = new ItemChangedHandler(OnChildChanged);
			}
			notifier.Subscribe(childChangedHandler);
			return;
		}
		if (args.GetAction() == CollectionChangeAction.Remove)
		{
			notifier.Unsubscribe(childChangedHandler);
		}
	}

	/// <summary>
	/// All bits of the requested category must be set in byte 0; e.g. byte 0 = 6 gives true for
	/// category 4 and false for category 5, and no key or no decoded data gives false.
	/// </summary>
	public bool HasCategory(LicenseCategory category)
	{
		EnsureDecrypted();
		if (keyInfo.GetKey() == null || serialData == null)
		{
			return false;
		}
		return (serialData[0] & (int)category) == (int)category;
	}

	/// <summary>
	/// The name's position in the key info's category list picks the bit, e.g. index 2 tests mask
	/// 4; an unknown name gives false.
	/// </summary>
	public bool HasCategory(string name)
	{
		EnsureDecrypted();
		int index = keyInfo.GetCategoryNames().IndexOfString(name);
		if (index == -1)
		{
			return false;
		}
		return HasCategory((LicenseCategory)(1 << index));
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static Stream OpenLicenseStream(ref string path)
	{
		return SupportUtilities.OpenResourceStream(ref path, (LicenseValidator)null);
	}

	public bool HasFlag(string text)
	{
		return HasFlag(text, false);
	}

	/// <summary>
	/// Only validated flag components count; a single component decides with the given mode.
	/// </summary>
	public bool HasFlag(string text, bool bCheckAll)
	{
		if (text == null || text.Length == 0)
		{
			return false;
		}
		LicenseComponent[] array = GetComponents().FindAll(typeof(FlagSetting), true, true);
		if (array == null || array.Length == 0)
		{
			return false;
		}
		if (array.Length == 1)
		{
			return array[0].IsValidated() && ((FlagSetting)(object)array[0]).Matches(text, bCheckAll);
		}
		// With several components and bCheckAll, one component matching the whole text is enough.
		if (bCheckAll)
		{
			foreach (FlagSetting setting in array)
			{
				if (setting.IsValidated() && setting.Matches(text, true))
				{
					return true;
				}
			}
			return false;
		}
		// Otherwise the text is split on a separator and each part needs some matching component;
		// e.g. A and B separated need one component matching A and one, possibly the same,
		// matching B.
		string[] parts = text.Split(new string[] { StringTable.Get(-908930337) }, StringSplitOptions.RemoveEmptyEntries);
		bool[] found = new bool[parts.Length];
		for (int index = 0; index < parts.Length; index++)
		{
			foreach (FlagSetting setting in array)
			{
				if (setting.IsValidated() && setting.Matches(parts[index], true))
				{
					found[index] = true;
					break;
				}
			}
		}
		foreach (bool item in found)
		{
			if (!item)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Requires an instance or a type, and the type defaults to the instance's type; every entry of
	/// the license file is run through the new validator before a feature is looked up.
	/// </summary>
	public ProductLicense CreateLicense(object componentInstance, Type baseLicenseType, ElementSettings creationOptions)
	{
		if (baseLicenseType == null && componentInstance == null)
		{
			throw new ArgumentNullException(StringTable.Get(-908975249));
		}
		if (baseLicenseType == null)
		{
			baseLicenseType = componentInstance.GetType();
		}
		LicenseValidator validator = null;
		try
		{
			validator = new LicenseValidator(LicenseManager.CurrentContext, baseLicenseType, componentInstance, creationOptions, new StackTrace(1, false));
			foreach (ProductLicense parentLicense in (IEnumerable)GetLicenseFile().GetItems())
			{
				validator.ValidateItem(parentLicense);
			}
			LicenseFeature2 feature = FindLicenseFeature();
			if (feature == null)
			{
				return null;
			}
			// Without given inputs, notices are copied in without overriding existing inputs and
			// one input is cleared; the current key is always passed as an input.
			if (creationOptions == null || creationOptions.GetInputs().Count == 0)
			{
				foreach (DictionaryEntry entry in GetNotices())
				{
					if (!validator.GetOptions().GetInputs().ContainsKey(entry.Key as string))
					{
						validator.GetOptions().GetInputs()[entry.Key as string] = entry.Value as string;
					}
				}
				validator.GetOptions().GetInputs()[StringTable.Get(-908975262)] = (string)null;
			}
			validator.GetOptions().GetInputs()[StringTable.Get(-908975292)] = GetKeyValue();
			validator.GetState()[StringTable.Get(-908927342)] = true;
			return CachingLicenseProvider.RequestLicenseFromProvider(feature, null, componentInstance, baseLicenseType, creationOptions, validator);
		}
		finally
		{
			// ValidateAll runs on the validator in every case, including when no feature was
			// found.
			if (validator != null)
			{
				validator.ValidateAll();
			}
		}
	}

	/// <summary>
	/// Uses this entry's LicenseFeature2, or, for an activated entry without one, the first one
	/// held by a non-activated sibling in the same file.
	/// </summary>
	private LicenseFeature2 FindLicenseFeature()
	{
		LicenseFeature2 feature = (object)GetComponents()[typeof(LicenseFeature2)] as LicenseFeature2;
		if (feature == null && GetIsActivated())
		{
			foreach (ProductLicense license in (IEnumerable)GetLicenseFile().GetItems())
			{
				if (!license.GetIsActivated())
				{
					feature = (object)license.GetComponents()[typeof(LicenseFeature2)] as LicenseFeature2;
					if (feature != null)
					{
						break;
					}
				}
			}
		}
		if (feature == null)
		{
			return null;
		}
		return feature;
	}

	/// <summary>
	/// The extender must be one of this entry's components, matched by id, and is cast to
	/// LicenseComponent for that check.
	/// </summary>
	public ProductLicense CreateExtendedLicense(ISettingsStore itcLicenseExtender, string user, object extendeeInstance, Type baseLicenseType, ElementSettings creationOptions)
	{
		if (itcLicenseExtender == null)
		{
			throw new ArgumentNullException(StringTable.Get(-908975193));
		}
		if (GetComponents().FindById(((LicenseComponent)(object)itcLicenseExtender).Id()) == null)
		{
			throw new LicensingException(StringTable.Get(-908975206));
		}
		return CachingLicenseProvider.RequestLicenseFromProvider(itcLicenseExtender, user, extendeeInstance, baseLicenseType, creationOptions, null);
	}

	/// <summary>
	/// A missing component or one that is not an ISettingsStore becomes null, which the other
	/// overload rejects with ArgumentNullException.
	/// </summary>
	public ProductLicense CreateExtendedLicense(Type itcLicenseExtenderType, string user, object extendeeInstance, Type baseLicenseType, ElementSettings creationOptions)
	{
		if (itcLicenseExtenderType == null)
		{
			throw new ArgumentNullException(StringTable.Get(-908975114));
		}
		return CreateExtendedLicense((object)GetComponents().Find(itcLicenseExtenderType, true) as ISettingsStore, user, extendeeInstance, baseLicenseType, creationOptions);
	}

	/// <summary>
	/// Allowed when the list is empty, holds a fixed StringTable entry, or holds the exact name
	/// passed in.
	/// </summary>
	internal bool IsAssemblyAllowed(string name)
	{
		return assemblies.Count == 0 || assemblies.ContainsString(StringTable.Get(-908943050)) || assemblies.ContainsString(name);
	}

	[SecurityCritical]
	[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
	void ISerializable.GetObjectData(SerializationInfo si, StreamingContext context)
	{
		// Only the keyless XML string is stored, so an encrypted block stays encrypted after
		// deserialization.
		si.AddValue(StringTable.Get(-908930816), ToXmlString());
	}

	/// <summary>
	/// Versions 3.0 to 5.0 are supported with 5.0 current; the process-wide caches start empty.
	/// </summary>
	static ProductLicense()
	{
		Version3 = new Version(3, 0);
		Version4 = new Version(4, 0);
		Version5 = new Version(5, 0);
		SupportedVersions = new Version[3] { Version3, Version4, Version5 };
		CurrentVersion = Version5;
		keyLength = 26;
		cacheEntries = new Hashtable();
		rootHeader = new byte[6] { 60, 82, 111, 111, 116, 62 };
		storeCache = new Hashtable();
	}

	/// <summary>
	/// Per-instance value table with a last-used time that GetCacheEntryTable refreshes and prunes
	/// by.
	/// </summary>
	private sealed class CacheEntry
	{
		public Hashtable Values = new Hashtable();

		public DateTime LastUsed = DateTime.UtcNow;
	}

	private sealed class StoreBinder : SerializationBinder
	{
		/// <summary>
		/// Only types whose innermost element type is a primitive, object, string, DateTime,
		/// TimeSpan, decimal, Guid or Hashtable are allowed, arrays included; any other or
		/// unresolvable type throws, so a store holding a List of strings cannot be read back.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null)
			{
				throw new SerializationException(typeName);
			}
			Type element = type;
			while (element.IsArray)
			{
				element = element.GetElementType();
			}
			if (element.IsPrimitive || element == typeof(object) || element == typeof(string) || element == typeof(DateTime) || element == typeof(TimeSpan) || element == typeof(decimal) || element == typeof(Guid) || element == typeof(Hashtable))
			{
				return type;
			}
			throw new SerializationException(typeName);
		}
	}
}
