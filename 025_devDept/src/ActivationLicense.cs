#pragma warning disable 1591

using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ZaltaVex.Licensing.v5;
using Microsoft.Win32;

/// <summary>
/// Serialization goes through the class's own XML string, so binary or remoting serialization
/// carries exactly what SerializeToString writes and nothing more.
/// </summary>
[Serializable]
[ComVisible( true )]
internal sealed class ActivationLicense : License
, ISerializable
, IEventSource
   {
#region ISerializable
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   internal bool isFlagged = false;

   /// <summary>
   /// Stores the whole license as one string value, written without a private key: an existing
   /// encrypted section is copied as it is, and otherwise the inner section is written in plain
   /// form. The deserializing constructor reads it back under the same looked-up name, so the two
   /// lookups must stay identical.
   /// </summary>
   [System.Security.SecurityCritical]
   [System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter )]
   void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
      {
      info.AddValue( StringLookup.GetString( 1159775549 ), this.SerializeToString() );
      }

   /// <summary>
   /// Rebuilds state from the string written by GetObjectData. LoadFromString parses it with no
   /// private key, so an encrypted inner section stays encrypted after deserialization.
   /// </summary>
   private ActivationLicense( SerializationInfo a, StreamingContext b )
      {
      this.licenses = new ItemTree( this, this );
      this.LoadFromString( a.GetValue( StringLookup.GetString( 1159775549 ), typeof( string ) ) as string );
      }

#endregion

   /// <summary>
   /// Initialize creates every collection and the key store and wires their change events. The
   /// field initializers have already set the defaults, such as a new instance id and the latest
   /// format version.
   /// </summary>
   public ActivationLicense()
      {
      Initialize();
      }

   /// <summary>
   /// These object-attribute, access-mask, status and value-type constants are passed to or
   /// compared with results of the MemoryProtection calls in OpenRegistryKey, LoadFromRegistry and
   /// SaveToRegistry.
   /// </summary>
   private const uint ObjCaseInsensitive = 64u;
   private const uint KeyAllAccess = 983103u;
   private const uint KeyRead = 131097u;
   private const uint KeyReadGeneric = 2147614745u;
   private const int KeyWow64_64Key = 256;
   private const int StatusObjectNameNotFound = -1073741772;
   private const int StatusBufferTooSmall = -1073741789;
   private const int StatusInvalidParameter = -1073741811;
   private const int KeyValuePartialInformation = 2;
   private const int RegBinary = 3;
   private const int DaclSecurityInformation = 4;

   /// <summary>
   /// SetFormatVersion checks only the range from FormatVersion3 through LatestVersion. For
   /// example, 4.5 passes that check even though it is not one of the entries in SupportedVersions.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   [EditorBrowsable( EditorBrowsableState.Never )]
   public static readonly Version FormatVersion3 = new Version( 3, 0 );
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   [EditorBrowsable( EditorBrowsableState.Never )]
   public static readonly Version FormatVersion4 = new Version( 4, 0 );
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   [EditorBrowsable( EditorBrowsableState.Never )]
   public static readonly Version FormatVersion5 = new Version( 5, 0 );
   /// <summary>
   /// LoadFromXml compares the parsed version for exact equality against each entry here. An
   /// unlisted 3.x version is then set to 3.0, and any other unlisted version is rejected.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   [EditorBrowsable( EditorBrowsableState.Never )]
   public static readonly Version[] SupportedVersions = new Version[] {
                                                         FormatVersion3
                                                         , FormatVersion4
                                                         , FormatVersion5
                                                         };
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   public static readonly Version LatestVersion = FormatVersion5;

   /// <summary>
   /// True when the inner section has changed since it was last read or written. WriteXml refuses
   /// to build encrypted text without a key while this is set, and drops cached encrypted text if
   /// it is still set after writing. It starts true, so a new instance counts as unsaved.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isModified = true;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private Version formatVersion = LatestVersion;

   /// <summary>
   /// Base64 text of the encrypted inner section, as read from XML or as last built by WriteXml.
   /// Every content change clears it, so while it is present it still matches the current content
   /// and can be written back unchanged.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string encryptedKey;
   /// <summary>
   /// Set when lifetime items, properties or validation-time state change. Dispose, OnDomainUnload,
   /// SaveIfNeeded and SaveToStore check it together with tablesDirty to decide whether a save is
   /// needed.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool keyDirty = false;

   /// <summary>
   /// Process-wide map from instance id to CacheEntry, so instances with the same id share one
   /// cache table. GetCacheTable prunes it when it grows past 20 entries.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private static System.Collections.Hashtable cacheEntries = new System.Collections.Hashtable();

   /// <summary>
   /// While this list holds any entries, OnChanged treats every change as a content change,
   /// whatever the property name.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   internal ArrayList pendingChanges;
   /// <summary>
   /// Bytes decoded from the last parsed serial. ValidateSerial reads 4-byte records starting at
   /// index 1, and HasFlag reads flag bits from byte 0.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private byte[] codeData;
   /// <summary>
   /// WriteStoredValue sets this when a stored table entry changes. SaveToStore writes the tables
   /// and clears it.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool tablesDirty;
   /// <summary>
   /// While set, WriteTable skips every write. ValidateLicense only ever ORs the session's
   /// update-allowed setting into it, so within this class it never goes back to false.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool storageReadOnly = false;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   internal bool isCached;
   /// <summary>
   /// Encoded public key taken from the session at the start of ValidateLicense. PersistRecord uses
   /// it to choose the context mutex it holds while committing.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string publicKey;

   /// <summary>
   /// Subscribers added through IEventSource. Adding and removing them both lock on this instance.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private StatusChangedHandler changed;

   void IEventSource.AddHandler( StatusChangedHandler value )
      {
      lock( this )
         changed += value;
      }

   void IEventSource.RemoveHandler( StatusChangedHandler value )
      {
      lock( this )
         changed -= value;
      }

   /// <summary>
   /// Builds event arguments for a collection change and pushes the originating collection onto the
   /// source stack. When no subscriber is attached it returns before OnChanged(ChangedEventArgs)
   /// runs, so the isModified and keyDirty bookkeeping there is skipped as well.
   /// </summary>
   private void OnChanged( object component, string propertyName, object value, System.ComponentModel.CollectionChangeAction action )
      {
      if( changed != null )
          {
          ChangedEventArgs eventArgs = new ChangedEventArgs( propertyName, this, value, action );
          eventArgs.GetSourceStack().Push( component );
          OnChanged( eventArgs );
          }
      }

   /// <summary>
   /// Raises a plain property change for this instance. Like the overload above, it does nothing at
   /// all while there are no subscribers.
   /// </summary>
   private void OnChanged( string propertyName )
      {
      if( changed != null )
          {
          ChangedEventArgs eventArgs = new ChangedEventArgs( propertyName, this );
          OnChanged( eventArgs );
          }
      }

   /// <summary>
   /// Classifies a change by its property name to decide which cached state it invalidates, then
   /// passes the same arguments on to subscribers.
   /// </summary>
   private void OnChanged( ChangedEventArgs e )
      {
      // While TryLoadEncrypted is re-reading decrypted content, changes neither mark any state nor
      // reach subscribers.
      if( suppressChanges ) return;

      // During ValidateLicense, or while pendingChanges holds entries, every change counts as both
      // a content change and a key change.
      if( isValidating || (pendingChanges != null && pendingChanges.Count > 0) )
          {
          isModified = true;
          encryptedKey = null;
          keyDirty = true;
          }
      else
         {
         string name = e.GetPropertyName();
         // The names raised for lifetime items and properties only mark key state dirty. WriteXml
         // writes those collections outside the encrypted section, so encryptedKey stays valid.
         // The next group of names, which includes those SetUserKey raises and the
         // custom-properties element name, changes no flag here.
         if( name == StringLookup.GetString( 1159783998 ) || name == StringLookup.GetString( 1159775561 ) )
            {
            keyDirty = true;
            }
         else if( name == StringLookup.GetString( 1159783208 ) || name == StringLookup.GetString( 1159775568 ) || name == StringLookup.GetString( 1159775584 ) || name == StringLookup.GetString( 1159784000 ) ) 
            {
            // NOOP
            }
         else
            {
            // Any other property belongs to the inner section, so the cached encrypted text is
            // dropped and the next keyed WriteXml encrypts the section again.
            isModified = true;
            encryptedKey = null;
            }
         }

      // Subscribers are notified after the flags are updated, so a handler that saves sees the new
      // dirty state.
      if ( changed != null ) changed( this, e );
      }

   /// <summary>
   /// Forces the next keyed WriteXml to encrypt the inner section again instead of reusing the
   /// cached text.
   /// </summary>
   [EditorBrowsable( EditorBrowsableState.Never )]
   public void ClearCachedKey()
      {
      encryptedKey = null;
      }

   /// <summary>
   /// Set by Clear2; after that EnsureEditable throws. Dispose resets it to false once the tree is
   /// released, and IsDisposed reports its value.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isSealed;
   /// <summary>
   /// Local-time ticks of the last Clear2 call. While it is zero, ValidateLicense returns Invalid
   /// after checking the tree, and SaveToRegistry writes nothing.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private long clearedTicks;
   /// <summary>
   /// One delegate registered for both DomainUnload and ProcessExit, kept so that the same instance
   /// can be removed from both events later.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private EventHandler unloadHandler;

   /// <summary>
   /// The null check lets ValidateLicense call this on every run without subscribing the handler
   /// more than once.
   /// </summary>
   private void HookUnload()
      {
      if( unloadHandler != null ) return;
      unloadHandler = new EventHandler( OnDomainUnload );
      AppDomain.CurrentDomain.DomainUnload += unloadHandler;
      AppDomain.CurrentDomain.ProcessExit += unloadHandler;
      }

   /// <summary>
   /// Each collection's change event is connected to OnChanged under its own looked-up property
   /// name. That name is what OnChanged uses to decide what gets invalidated, so a handler must
   /// keep the name that matches its collection.
   /// </summary>
   private void Initialize()
      {
      licenses = new ItemTree( this, this );
      licenses.AddChangedHandler( new ChangeEventHandler((a, b) =>
         {
         // EnsureEditable throws for a sealed or still-encrypted license, so a tree edit fails
         // before any event is raised or any node is tracked.
         this.EnsureEditable();
         this.OnChanged(a, StringLookup.GetString( 1159789945 ), b.GetElement(), b.GetChangeAction());
         // Starts or stops listening to the added or removed node's own change events, so changes
         // inside nodes also reach OnChanged.
         this.TrackComponent(b);
         }
         ));

      // Extra items raise changes without calling EnsureEditable first, unlike the license tree
      // and the components collection.
      extraItems = new ObservableStringDictionary();
      extraItems.AddItemChangedHandler( new ChangeEventHandler((a,b)
         =>
         {
         this.OnChanged( a, StringLookup.GetString( 1159790404 ), b.GetElement(), b.GetChangeAction() );
         } ) );

      lifetimeItems = new ObservableStringDictionary();
      lifetimeItems.AddItemChangedHandler( new ChangeEventHandler(OnLifetimeItemsChanged) );

      properties = new ObservableStringDictionary();
      properties.AddItemChangedHandler( new ChangeEventHandler(OnPropertiesChanged) );

      trustedAssemblies = new EntryCollection2();
      trustedAssemblies.AddChangedHandler( new ChangeEventHandler(OnTrustedAssembliesChanged) );

      components = new EntryCollection();
      components.AddChangedHandler( new ChangeEventHandler(OnComponentsChanged) );

      // The key store reports its own changes through IEventSource. OnKeyStoreChanged pushes the
      // key store onto the source stack and forwards the arguments.
      keyStore = new LicenseInformation( this );
      ( (IEventSource)keyStore ).AddHandler(
         new StatusChangedHandler( OnKeyStoreChanged ) );
      }

   private void OnKeyStoreChanged( object a, ChangedEventArgs b )
      {
      b.GetSourceStack().Push( a );
      OnChanged( b );
      }

   private void OnPropertiesChanged( object a, CollectionChangeArgs b )
      {
      OnChanged( a, StringLookup.GetString(1159775561), b.GetElement(), b.GetChangeAction() );
      }

   /// <summary>
   /// Receives events from nodes subscribed through TrackComponent. Each node pushes itself onto
   /// the source stack before forwarding, so nested changes build up the chain of sources.
   /// </summary>
   private void OnComponentChanged( object a, ChangedEventArgs b )
      {
      b.GetSourceStack().Push( a );
      OnChanged( b );
      }

   private void OnLifetimeItemsChanged( object a, CollectionChangeArgs b )
      {
      OnChanged( a, StringLookup.GetString(1159783998), b.GetElement(), b.GetChangeAction() );
      }

   private void OnTrustedAssembliesChanged( object a, CollectionChangeArgs b )
      {
      OnChanged( a, StringLookup.GetString(1159775604), b.GetElement(), b.GetChangeAction() );
      }

   /// <summary>
   /// Has the same editability check and node tracking as the license-tree handler in Initialize,
   /// but raises the components property name.
   /// </summary>
   private void OnComponentsChanged( object a, CollectionChangeArgs b )
      {
      this.EnsureEditable();
      this.OnChanged( a, StringLookup.GetString(1159783967), b.GetElement(), b.GetChangeAction());
      this.TrackComponent(b);
      }

   /// <summary>
   /// Saves pending table or key changes, then tries to release the license tree, and disposes its
   /// nodes only if the release succeeds.
   /// </summary>
   public override void Dispose()
      {
      // The unload handlers are removed only when nothing is pending. Otherwise SaveToStore runs
      // now and the handlers stay registered.
      if( !tablesDirty && !keyDirty )
         {
         AppDomain.CurrentDomain.DomainUnload -= unloadHandler;
         AppDomain.CurrentDomain.ProcessExit -= unloadHandler;
         }
      else SaveToStore( false );

      // Release happens under the cache's lock. If EndUse reports that the tree is not yet
      // released, the instance is left as it is, unless the cache has started shutting down; then
      // EndUse is called again until it reports release.
      lock( LicenseCache.SyncRoot )
         {
         bool released = licenses.EndUse();
         if( !released && LicenseCache.IsShutdownStarted() )
            {
            while( !released )
               released = licenses.EndUse();
            }

         // Only after release are the user key cleared, every node disposed, the tree emptied and
         // finalization suppressed.
         if( released )
            {
            SetDisposing( true );
            isSealed = false;
            userKey = null;
            foreach( LicenseComponent2 component in licenses )
               component.Dispose();
            licenses.Clear();
            GC.SuppressFinalize( this );
            }
         }
      }

   /// <summary>
   /// Runs at domain unload or process exit. It unsubscribes from both events first so that it runs
   /// at most once, then writes any dirty state.
   /// </summary>
   private void OnDomainUnload( object sender, EventArgs e )
      {
      AppDomain.CurrentDomain.DomainUnload -= unloadHandler;
      AppDomain.CurrentDomain.ProcessExit -= unloadHandler;
      if( tablesDirty || keyDirty ) SaveToStore( false );
      }

   /// <summary>
   /// Key text from the root element's attribute. WriteXml writes it back only for full saves in
   /// format version 3 or older.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string licenseKey = null;
   /// <summary>
   /// Cleared by Dispose and whenever a caller check fails in GetCacheTable, GetSharedTable or
   /// GetUserTable. ValidateLicense returns Invalid while it is null.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string userKey = null;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string notes = null;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   internal LicenseDocument document;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private ItemTree licenses;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private EntryCollection2 trustedAssemblies;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private ObservableStringDictionary extraItems;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private ObservableStringDictionary lifetimeItems;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private ObservableStringDictionary customProperties = new ObservableStringDictionary();
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private ObservableStringDictionary properties;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private EntryCollection components;

   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string publisherName = null;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string displayName = null;
   /// <summary>
   /// Identifies this license in the static caches and in the names of stored tables and registry
   /// paths. It is a fresh GUID, formatted with a looked-up format string, until XML supplies a
   /// value. LoadFromXml may set it to null when the attribute is absent, and WriteXml then
   /// generates a new one.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private string instanceId = Guid.NewGuid().ToString( StringLookup.GetString( 1159766508 ) );
   /// <summary>
   /// Set by AcquireActivation when protection applies; GetSharedTable passes it to LoadTable.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool useMachineStore;
   /// <summary>
   /// Whether the current Windows identity is in the Administrators role. OpenRegistryKey uses it
   /// to choose between opening and creating keys, and SaveToRegistry uses it to decide whether to
   /// apply a security descriptor.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isAdministrator;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private LicenseInformation keyStore;

   /// <summary>
   /// WriteXml omits each of these attributes whenever its value equals the default given here, so
   /// the written element records only the differences.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private ProtectionLevel protectionLevel = ProtectionLevel.Automatic;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool allowOffline = true;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool allowNetwork = true;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private FallbackMode fallbackMode = FallbackMode.Required;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool allowSave = true;

   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isActivated;
   /// <summary>
   /// True while the inner section is held only as encryptedKey text. EnsureUnlocked and
   /// EnsureEditable refuse access until TryLoadEncrypted succeeds or the license context unlocks
   /// the license.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isEncrypted;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isReadOnly = false;

   /// <summary>
   /// Leading bytes that every decrypted inner section must start with. DecryptKey compares against
   /// them to detect a wrong key.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private static readonly byte[] rootPrefix = new byte[] {
                                                   (byte)'<',
                                                   (byte)'R',
                                                   (byte)'o',
                                                   (byte)'o',
                                                   (byte)'t',
                                                   (byte)'>'
                                                   };

   /// <summary>
   /// Process-wide cache of loaded tables, keyed by instance id for shared tables and by a prefixed
   /// id for user tables. A plain object stored as a placeholder records a failed load; casting it
   /// to Hashtable gives null.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private static System.Collections.Hashtable storageTables = new System.Collections.Hashtable();
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private CacheEntry cacheEntry;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isDisposing = false;
   /// <summary>
   /// Set when a serial other than the current alias validates. ValidateLicense then deactivates
   /// the sibling licenses and records the serial.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool keyChanged = false;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool forcedValid;
   /// <summary>
   /// True for the whole of ValidateLicense, and reset in its finally block even after an early
   /// return or an exception.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool isValidating = false;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private bool suppressChanges;
   /// <summary>
   /// The table chosen the first time SharedOrUser access finds one. Later calls reuse it without
   /// checking again which store it came from.
   /// </summary>
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private Hashtable activeTable;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private Hashtable sharedTable;
   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private Hashtable userTable;

   /// <summary>
   /// Prefers the owning document's title. It falls back to licenseKey when there is no document or
   /// the title is null.
   /// </summary>
   public string GetLicenseKeyOrDefault()
      {
      string key;
      if( GetDocument() != null )
         {
         key = GetDocument().GetTitle();
         if( key == null ) return licenseKey;
         }
      else key = licenseKey;
      return key;
      }

   public string GetUserKey()
      {
      return userKey;
      }

   /// <summary>
   /// Raises the user-key change name and, when the new value is not null, a second name as well;
   /// OnChanged ignores both for dirty tracking. Unlike most setters, it does not call
   /// EnsureEditable.
   /// </summary>
   public void SetUserKey( string value )
      {
      if( userKey != value )
         {
         userKey = value;
         OnChanged( StringLookup.GetString( 1159775568 ) );
         if( userKey != null ) OnChanged( StringLookup.GetString( 1159775584 ) );
         }
      }

   public Version GetFormatVersion()
      {
      return formatVersion;
      }

   /// <summary>
   /// Accepts any version from 3.0 through LatestVersion. For example, 2.0 or 6.0 throws, and the
   /// exception carries LatestVersion.
   /// </summary>
   public void SetFormatVersion( Version value )
      {
      EnsureEditable();
      if( value < FormatVersion3 || value > LatestVersion ) throw new LicensingException( StringLookup.GetString( 1159775626 ), LatestVersion );
      if( formatVersion != value )
         {
         formatVersion = value;
         OnChanged( StringLookup.GetString( 1159789739 ) );
         }
      }

   public string GetNotesText()
      {
      return notes;
      }

   public void SetNotesText( string value )
      {
      EnsureEditable();
      if( notes != value )
         {
         notes = value;
         OnChanged( StringLookup.GetString( 1159775633 ) );
         }
      }

   /// <summary>
   /// Masks the text produced by ToString; a null license gives an empty string.
   /// </summary>
   internal static string MaskKey( ActivationLicense license )
      {
      if( license == null ) return string.Empty;
      return MaskKey( license.ToString() );
      }

   /// <summary>
   /// For text longer than 26 characters, the first regex match that leaves at least 26 characters
   /// from its start selects a 26-character segment to examine. Shorter text, or text with no such
   /// match, is examined whole.
   /// </summary>
   internal static string MaskKey( string key )
      {
      if( string.IsNullOrEmpty( key ) ) return key;

      string original = key;
      string segment = key;
      string masked;
      if( key.Length > 26 )
         {
         foreach( Match match in Regex.Matches( original, StringLookup.GetString( 1159775648 ) ) )
            {
            if( match.Success )
               {
               int start = key.IndexOf( match.Value );
               int end = start + 26;
               if( end <= key.Length )
                  {
                  segment = key.Substring( start, end - start );
                  key = segment;
                  break;
                  }
               }
            }
         }

      // The logger's invoke result decides whether to mask. If it does, only the first 16
      // characters of the segment go into the formatted mask, and that mask replaces the segment
      // inside the original text.
      if( (bool)EventLogger.GetInstance().Invoke( EventLogger.GetTarget(), "", new object[] { key } ) )
         {
         masked = string.Format( StringLookup.GetString( 1159775696 ), key.Substring( 0, 16 ) );
         if( !string.IsNullOrEmpty( original ) ) return original.Replace( segment, masked );
         return masked;
         }

      // When no masking applies, the input is returned exactly as given.
      return original;
      }

   /// <summary>
   /// Decodes the bytes as UTF-8 and removes everything from the first start marker up to, but not
   /// including, the first end marker, so the end marker stays. If either marker is missing, the
   /// whole text is returned.
   /// </summary>
   internal static string RemoveMarkedSection( byte[] data )
      {
      string text = Encoding.UTF8.GetString( data );
      string startMarker = StringLookup.GetString( 1159775740 );
      string endMarker = StringLookup.GetString( 1159775731 );
      if( text.Contains( startMarker ) && text.Contains( endMarker ) )
         {
         int start = text.IndexOf( startMarker );
         int end = text.IndexOf( endMarker );
         text = text.Remove( start, end - start );
         }
      return text;
      }

   public LicenseDocument GetDocument()
      {
      return document;
      }

   /// <summary>
   /// The label and category are stored in the properties dictionary under looked-up keys. Setting
   /// them raises a properties change, which marks only key state dirty.
   /// </summary>
   public string GetLabel()
      {
      return GetProperties()[StringLookup.GetString( 1159764963 )];
      }

   public void SetLabel( string value )
      {
      GetProperties()[StringLookup.GetString( 1159764963 )] = value;
      }

   public string GetCategory()
      {
      return GetProperties()[StringLookup.GetString( 1159775260 )];
      }

   public void SetCategory( string value )
      {
      GetProperties()[StringLookup.GetString( 1159775260 )] = value;
      }

   public string GetInstanceId()
      {
      return instanceId;
      }

   /// <summary>
   /// The null check runs only when the value differs from the current id. For example, setting
   /// null over an existing id throws ArgumentNullException, and neither the id nor any event
   /// changes.
   /// </summary>
   public void SetInstanceId( string value )
      {
      EnsureEditable();
      if( instanceId != value )
         {
         if( value == null ) throw new ArgumentNullException( StringLookup.GetString( 1159761429 ), Formatter.FormatMessage( StringLookup.GetString( 1159789908 ), StringLookup.GetString( 1159761429 ) ) );
         instanceId = value;
         OnChanged( StringLookup.GetString( 1159761429 ) );
         }
      }

   /// <summary>
   /// With no owning document the license serializes itself without a private key. Otherwise the
   /// XML of the whole document is returned.
   /// </summary>
   public override string LicenseKey
      {
      get
         {
         if( document == null ) return SerializeToString();
         return document.ToXml();
         }
      }

   /// <summary>
   /// Getters that call EnsureUnlocked throw for an encrypted license unless the current context
   /// can unlock it. Trusted assemblies, lifetime items and the property dictionaries are reachable
   /// while encrypted, because WriteXml stores them outside the encrypted section.
   /// </summary>
   public ItemTree GetLicenses()
      {
      EnsureUnlocked();
      return licenses;
      }

   public EntryCollection2 GetTrustedAssemblies()
      {
      return trustedAssemblies;
      }

   public ObservableStringDictionary GetExtraItems()
      {
      EnsureUnlocked();
      return extraItems;
      }

   public ObservableStringDictionary GetLifetimeItems()
      {
      return lifetimeItems;
      }

   public ObservableStringDictionary GetCustomProperties()
      {
      return customProperties;
      }

   public ObservableStringDictionary GetProperties()
      {
      return properties;
      }

   public EntryCollection GetComponents()
      {
      EnsureUnlocked();
      return components;
      }

   public string GetPublisherName()
      {
      return publisherName;
      }

   public void SetPublisherName( string value )
      {
      EnsureEditable();
      if( publisherName != value )
         {
         ArgumentGuard.ValidateText( value, true );
         publisherName = value;
         OnChanged( StringLookup.GetString( 1159775279 ) );
         }
      }

   public string GetDisplayName()
      {
      EnsureUnlocked();
      return displayName;
      }

   /// <summary>
   /// Raises two property names for one change, so listeners watching either name are notified.
   /// GetTitle and SetTitle are aliases for this pair.
   /// </summary>
   public void SetDisplayName( string value )
      {
      EnsureEditable();
      if( displayName != value )
         {
         displayName = value;
         OnChanged( StringLookup.GetString( 1159789679 ) );
         OnChanged( StringLookup.GetString( 1159786781 ) );
         }
      }

   public string GetTitle()
      {
      return GetDisplayName();
      }

   public void SetTitle( string value )
      {
      SetDisplayName( value );
      }

   public ProtectionLevel GetProtectionLevel()
      {
      return protectionLevel;
      }

   public void SetProtectionLevel( ProtectionLevel value )
      {
      EnsureEditable();
      if( protectionLevel != value )
         {
         protectionLevel = value;
         OnChanged( StringLookup.GetString( 1159775289 ) );
         }
      protectionLevel = value;
      }

   public bool GetAllowOffline()
      {
      return allowOffline;
      }

   public void SetAllowOffline( bool value )
      {
      EnsureEditable();
      if( allowOffline != value )
         {
         allowOffline = value;
         OnChanged( StringLookup.GetString( 1159775327 ) );
         }
      }

   public bool GetAllowNetwork()
      {
      return allowNetwork;
      }

   public void SetAllowNetwork( bool value )
      {
      EnsureEditable();
      if( allowNetwork != value )
         {
         allowNetwork = value;
         OnChanged( StringLookup.GetString( 1159775352 ) );
         }
      }

   public FallbackMode GetFallbackMode()
      {
      EnsureUnlocked();
      return fallbackMode;
      }

   public void SetFallbackMode( FallbackMode value )
      {
      EnsureEditable();
      if( fallbackMode != value )
         {
         fallbackMode = value;
         OnChanged( StringLookup.GetString( 1159775386 ) );
         }
      }

   public LicenseInformation GetKeyStore()
      {
      EnsureUnlocked();
      return keyStore;
      }

   public string GetStoredKey()
      {
      EnsureUnlocked();
      return keyStore.GetAlias();
      }

   /// <summary>
   /// Needs no unlock or editability check. The key store raises its own change event, which
   /// reaches OnChanged through OnKeyStoreChanged.
   /// </summary>
   public void SetStoredKey( string value )
      {
      keyStore.SetAlias( value );
      }

   public bool IsActivated()
      {
      EnsureUnlocked();
      return isActivated;
      }

   public void SetActivated( bool value )
      {
      EnsureEditable();
      if( isActivated != value )
         {
         isActivated = value;
         OnChanged( StringLookup.GetString( 1159775417 ) );
         }
      }

   public bool GetAllowSave()
      {
      return allowSave;
      }

   public void SetAllowSave( bool value )
      {
      EnsureEditable();
      if( allowSave != value )
         {
         allowSave = value;
         OnChanged( StringLookup.GetString( 1159775430 ) );
         }
      }

   public bool IsEncrypted()
      {
      return isEncrypted;
      }

   public bool IsReadOnly()
      {
      return isReadOnly;
      }

   public void SetReadOnly( bool value )
      {
      EnsureEditable();
      if( isReadOnly != value )
         {
         isReadOnly = value;
         OnChanged( StringLookup.GetString( 1159775467 ) );
         }
      }

   /// <summary>
   /// Finds or creates the CacheEntry for this instance id in the static map and keeps a reference
   /// to it. Each call refreshes the entry's last-access time, even when the caller is then
   /// refused.
   /// </summary>
   public Hashtable GetCacheTable()
      {
      if( cacheEntry == null )
         {
         CacheEntry entry = cacheEntries[instanceId] as CacheEntry;
         if( entry == null )
            {
            entry = new CacheEntry();
            cacheEntries[instanceId] = entry;
            // Pruning runs only when adding a new entry pushes the count above 20. It removes
            // entries not accessed for more than 60 minutes; an entry last used 61 minutes ago
            // goes, and one used 59 minutes ago stays.
            if( cacheEntries.Count > 20 )
               {
               ArrayList expired;
               int minutes = 60;
               expired = new ArrayList();
               foreach( DictionaryEntry item in cacheEntries )
                  if( ( (CacheEntry)item.Value ).LastAccess.AddMinutes( minutes ) < DateTime.UtcNow ) expired.Add( item.Key );

               foreach( object key in expired )
                  cacheEntries.Remove( key );
               }
            }
         cacheEntry = entry;
         }

      cacheEntry.LastAccess = DateTime.UtcNow;
      // Callers other than LicenseComponent2 or a subtype get null, and the user key is cleared,
      // which makes a later ValidateLicense return Invalid.
      if( !CallerGuard.IsCallerOfType( typeof( LicenseComponent2 ) ) && !CallerGuard.IsCallerSubtype() )
         {
         userKey = null;
         return null;
         }

      return cacheEntry.Table;
      }

   public bool HasValidDocument()
      {
      return document != null && document.IsReadOnly();
      }

   /// <summary>
   /// Reports whether Clear2 has sealed the instance, not whether Dispose ran.
   /// </summary>
   public bool IsDisposed()
      {
      return isSealed;
      }

   public bool IsDisposing()
      {
      return isDisposing;
      }

   private void SetDisposing( bool value )
      {
      isDisposing = value;
      }

   public bool IsUserKeyEmpty()
      {
      return userKey == null;
      }

   public bool HasLicenseCheck()
      {
      return GetLicenses().FindFirst( typeof( LicenseItem ), true ) != null;
      }

   public bool HasLicenseMarker()
      {
      return GetLicenses().FindFirst( typeof( LeaseNode ), true ) != null;
      }

   /// <summary>
   /// True when the license is activated, has a stored alias, and that alias differs from the key
   /// store's name.
   /// </summary>
   public bool IsKeyMismatched()
      {
      EnsureUnlocked();
      return IsActivated() && GetStoredKey() != null && GetStoredKey() != GetKeyStore().GetName();
      }

   public bool ShouldPersistKey()
      {
      return IsKeyMismatched() && keyChanged;
      }

   /// <summary>
   /// True only when at least one LicenseItem in the tree has activated records. SaveToStore uses
   /// it to decide whether dirty key state is worth committing.
   /// </summary>
   public bool HasRequirementAttribute()
      {
      LicenseComponent2[] items = GetLicenses().GetAllOfType( typeof( LicenseItem ), true );
      if( items == null || items.Length == 0 ) return false;

      foreach( LicenseComponent2 item in items )
         if( ( (LicenseItem)item ).HasActivatedRecords() ) return true;

      return false;
      }

   public bool HasDocumentAttribute()
      {
      return GetLicenses()[typeof( LicenseItem )] != null;
      }

   public bool IsForcedOrReadOnly()
      {
      return forcedValid || isReadOnly;
      }

   public void SetForcedValid( bool value )
      {
      forcedValid = value;
      }

   /// <summary>
   /// Checks this license for a session. It prepares storage access, finds and checks a serial when
   /// activated, checks the target type against the trusted assemblies, validates the tree, and
   /// finally records or rolls back any change of key.
   /// </summary>
   internal ValidationResult ValidateLicense( LicenseSession session )
      {
      EnsureUnlocked();
      isValidating = true;
      int index;
      string serial;
      string[] serials;
      ValidationResult result;
      string originalKey = null;
      string stored;
      bool transient = false;
      ImpersonationScope state;
      // The key store's alias and enabled flag are captured here so that a failed validation can
      // restore them.
      bool originalTransient = GetKeyStore().GetEnabled();
      publicKey = session.GetEncodedPublicKey();
      HookUnload();
      try
         {
         licenses.ResetValidation();
         // A null scope means storage could not be made available, and that is reported as an
         // error. A using block over null is legal in C#, so the early return needs no extra
         // guard.
         state = AcquireActivation( session );
         using( state )
            {
            if( state == null )
               {
               LicenseSession.WriteLog( StringLookup.GetString( 1159775476 ) );
               session.ReportError( StringLookup.GetString( 1159774995 ), this );
               return ValidationResult.Invalid;
               }

            if( licenses.GetOwner() == null ) licenses.SetOwner( this );
            originalKey = keyStore.GetAlias();

            if( isActivated )
               {
               // A new serial is searched for when diagnostics are enabled, no alias is stored
               // yet, or the key store is enabled. Otherwise only the existing alias is checked
               // again, in the else branch.
               if( session.GetLicenseSettings().IsDiagnosticsEnabled() || keyStore.GetAlias() == null || keyStore.GetEnabled() )
                  {
                  serial = null;
                  serials = session.GetLicenseSettings().GetEntries();
                  if( serials != null )
                     {
                     foreach( string candidate in serials )
                        {
                        // A candidate equal to the current alias is skipped unless the key store
                        // is enabled. The first candidate that validates wins, and it is marked
                        // transient unless the settings are in hosted mode.
                        if( candidate != null && ( keyStore.GetEnabled() || candidate != keyStore.GetAlias() ) && ValidateSerial( session, candidate ) == ValidationResult.Valid )
                           {
                           serial = candidate;
                           transient = !session.GetLicenseSettings().IsHostedMode();
                           break;
                           }
                        }
                     }

                  if( serial == null )
                     {
                     // Header values are looked up by the target type's assembly name first, and
                     // by the profile's assembly name only when the first lookup gives nothing.
                     serials = SettingsCache.GetHeaderValues( session.GetTargetType().Assembly.GetName().Name );
                     if( serials == null && session.GetLicenseProfile().GetAssemblyName() != null )
                        serials = SettingsCache.GetHeaderValues( session.GetLicenseProfile().GetAssemblyName() );

                     if( serials != null )
                        {
                        foreach( string candidate in serials )
                           {
                           if( candidate != null && ( keyStore.GetEnabled() || candidate != keyStore.GetAlias() ) && ValidateSerial( session, candidate ) == ValidationResult.Valid )
                              {
                              serial = candidate;
                              transient = !session.GetLicenseSettings().IsHostedMode();
                              break;
                              }
                           }
                        }
                     }

                  // In server mode, with diagnostics off and settings not activated, a serial
                  // stored under a looked-up name plus the document revision is tried. For
                  // example, revision 3 reads the name followed by "3".
                  if( serial == null && !session.GetLicenseSettings().IsDiagnosticsEnabled() && !session.GetLicenseSettings().IsActivated() && session.GetLicenseSettings().IsServerMode() )
                     {
                     string keyName = StringLookup.GetString( 1159761880 );
                     index = GetDocument().GetRevision();
                     stored = ReadStoredValue( null, keyName + index.ToString(), AccessMode.SharedOrUser ) as string;
                     if( stored != null && stored != StringLookup.GetString( 1159775025 ) && stored != keyStore.GetAlias() && ValidateSerial( session, stored ) == ValidationResult.Valid )
                        serial = stored;
                     }

                  // When no candidate worked, a low-severity error is reported unless the last
                  // error already carries the code that ValidateSerial reports on a bad serial. In
                  // that case the earlier report stands and Invalid is returned.
                  if( serial == null || serial.Length == 0 )
                     {
                     if( session.GetLastValidationError() == null || session.GetLastValidationError().GetCode() != StringLookup.GetString( 1159776594 ) )
                        return session.ReportError( session.GetLicenseSettings().IsDiagnosticsEnabled() ? StringLookup.GetString( 1159775076 ) : StringLookup.GetString( 1159775040 ), this, null, ErrorSeverity.Low );

                     return ValidationResult.Invalid;
                     }

                  // Adopting a different serial sets keyChanged, which leads to the commit steps
                  // below if the tree then validates.
                  if( keyStore.GetAlias() != serial )
                     {
                     keyStore.SetAlias( serial );
                     keyStore.SetEnabled( transient );
                     keyChanged = true;
                     }
                  }
               else
                  {
                  // Without a search, a missing alias is reported as an error, and an existing
                  // alias must pass ValidateSerial again.
                  if( keyStore.GetAlias() == null )
                     return session.ReportError( StringLookup.GetString( 1159775040 ), this, null, ErrorSeverity.Low );

                  result = ValidateSerial( session, keyStore.GetAlias() );
                  if( result != ValidationResult.Valid ) return result;
                  }
               }

            // IsAssemblyTrusted treats an empty list as trusting every type, so this check fails
            // only when the list has entries that do not match.
            if( !IsAssemblyTrusted( session.GetTargetType().FullName ) )
               return session.ReportError( StringLookup.GetString( 1159775110 ), this, session.GetTargetType() );

            result = licenses.ValidateAll( session );
            // With no user key, or before any Clear2 has set clearedTicks, the result is Invalid
            // whatever the tree returned, and any alias change made above is undone.
            if( userKey == null || clearedTicks == 0L )
               {
               keyDirty = false;
               if( keyStore.GetAlias() != originalKey )
                  {
                  keyStore.SetAlias( originalKey );
                  keyStore.SetEnabled( originalTransient );
                  }
               return ValidationResult.Invalid;
               }

            // On success with a new key, every other license in the document that the session can
            // unlock is deactivated. In server mode, with settings not activated, the alias is
            // stored under the revision-based name, or null when the key store is enabled.
            if( keyChanged && result == ValidationResult.Valid )
               {
               string keyName = StringLookup.GetString( 1159761880 );
               index = GetDocument().GetRevision();
               string storeName = keyName + index.ToString();
               foreach( ActivationLicense other in GetDocument().GetItems() )
                  if( session.TryUnlockComponent( other ) && other != this ) other.Deactivate( false );

               isModified = true;
               if( !session.GetLicenseSettings().IsActivated() && session.GetLicenseSettings().IsServerMode() )
                  WriteStoredValue( null, storeName, keyStore.GetEnabled() ? null : keyStore.GetAlias(), AccessMode.SharedOrUser );
               }
            else if( result == ValidationResult.Invalid || result == ValidationResult.Canceled )
               {
               // On Invalid or Canceled only the alias is restored; the enabled flag keeps
               // whatever value was set above.
               keyDirty = false;
               if( keyStore.GetAlias() != originalKey ) keyStore.SetAlias( originalKey );
               }

            // OR-ing in the session's setting means that once updates are allowed, storage stays
            // read-only for this instance.
            storageReadOnly |= session.GetLicenseSettings().IsUpdateAllowed();
            return result;
            }
         }
      finally
         {
         // Runs on every exit path, including the early returns inside the using block.
         isValidating = false;
         }
      }

   /// <summary>
   /// Parses into local variables and stores the version and data only on success, unlike
   /// ValidateSerial, which writes straight into keyStore.version and codeData.
   /// </summary>
   internal bool TryReadKeyData( LicenseSession session, string serial )
      {
      int code;
      byte[] data;
      if( !session.TryParseCode( serial, keyStore, out code, out data ) )
         {
         session.ReportError( StringLookup.GetString( 1159775147 ), this, codeData, keyStore.version );
         return false;
         }

      keyStore.version = code;
      codeData = data;
      return true;
      }

   /// <summary>
   /// A serial must parse, and its code must lie on the key store's grid of ordinal, limit and
   /// step. It is then either already in the stored list, or its data records must be accepted by
   /// the count holders they address, after which it is added to that list.
   /// </summary>
   private ValidationResult ValidateSerial( LicenseSession session, string serial )
      {
      if( !session.TryParseCode( serial, keyStore, out keyStore.version, out codeData ) )
         {
         session.ReportError( StringLookup.GetString( 1159775147 ), this, codeData, keyStore.version );
         return session.ReportError( StringLookup.GetString( 1159776594 ), this, MaskKey( serial ) );
         }

      // For example, with ordinal 10, limit 40 and step 5, code 25 passes, 27 fails because
      // (27−10) % 5 is 2, and 45 fails because it is above the limit.
      if( keyStore.version < keyStore.GetOrdinal() || keyStore.version > keyStore.GetLimit() || ( keyStore.version - keyStore.GetOrdinal() ) % keyStore.GetStep() != 0 )
         {
         session.LogMessage( StringLookup.GetString( 1159775202 ), this, keyStore.version, keyStore.GetOrdinal(), keyStore.GetLimit() );
         return session.ReportError( StringLookup.GetString( 1159776594 ), this, MaskKey( serial ) );
         }

      // Serials already in the stored list are accepted, compared case-insensitively, without
      // their data being applied again.
      string[] known = ReadStoredValue( null, StringLookup.GetString( 1159774760 ), AccessMode.SharedOrUser ) as string[];
      if( known != null )
         {
         foreach( string entry in known )
            {
            if( string.Compare( entry, serial, true ) == 0 )
               {
               if( serial != keyStore.GetAlias() ) keyChanged = true;
               return ValidationResult.Valid;
               }
            }
         }

      byte[] data = codeData;
      if( data != null )
         {
         // The data is read as 4-byte records starting at index 1, and an all-zero record is
         // skipped. Otherwise the fourth byte shifted right by 3 selects a node by flat index; for
         // example, 0x2A gives 42 >> 3 = 5.
         for( int i = 1; i < data.Length; i += 4 )
            {
            if( data[i] != 0 || data[i + 1] != 0 || data[i + 2] != 0 || data[i + 3] != 0 )
               {
               LicenseComponent2 component = GetLicenses().GetAtFlatIndex( data[i + 3] >> 3 );
               if( !( component is CountHolder ) ) return session.ReportError( StringLookup.GetString( 1159774769 ), this );
               // The addressed node must be a CountHolder and must accept the serial at record
               // offset i. Otherwise the serial is rejected without being added to the stored
               // list.
               if( !( (CountHolder)component ).ApplyCode( session, serial, i ) ) return session.ReportError( StringLookup.GetString( 1159774769 ), this );
               }
            }
         }

      // The serial is appended to the stored list. WriteStoredValue may mark the tables dirty and
      // save them right away.
      if( known == null )
         WriteStoredValue( null, StringLookup.GetString( 1159774760 ), new string[] { serial }, AccessMode.SharedOrUser );
      else
         {
         string[] updated = new string[known.Length + 1];
         Array.Copy( known, updated, known.Length );
         updated[updated.Length - 1] = serial;
         WriteStoredValue( null, StringLookup.GetString( 1159774760 ), updated, AccessMode.SharedOrUser );
         }

      if( serial != keyStore.GetAlias() ) keyChanged = true;
      return ValidationResult.Valid;
      }

   /// <summary>
   /// Returns true when storage cannot be set up, or when a node with an invalid descendant reports
   /// Unknown or Retry; it returns false in every other case.
   /// </summary>
   internal bool CheckValidity( LicenseSession session )
      {
      using( ImpersonationScope state = AcquireActivation( session ) )
         {
         if( state == null ) return true;

         foreach( LicenseComponent2 component in licenses )
            {
            if( component.HasInvalidDescendant() )
               {
               ValidationStatus status = component.GetValidationOutcome( session );
               if( status == ValidationStatus.Unknown || status == ValidationStatus.Retry ) return true;
               }
            }
         }

      return false;
      }

   /// <summary>
   /// On Windows, when protection is not None and either protection is Always or the reserved flag
   /// is clear, it switches to machine storage and probes the shared table. If that fails it
   /// escalates the session, tries to elevate, reloads the table and makes sure the storage
   /// directory exists. It returns null only when elevation fails.
   /// </summary>
   private ImpersonationScope AcquireActivation( LicenseSession session )
      {
      ImpersonationScope state = new ImpersonationScope();
      if( PlatformInfo.IsWindows() && protectionLevel != ProtectionLevel.None )
         {
         if( protectionLevel == ProtectionLevel.Always || !SecurityConfig.IsReservedFlag() )
            {
            useMachineStore = true;
            WindowsPrincipal principal = new WindowsPrincipal( WindowsIdentity.GetCurrent() );
            isAdministrator = principal.IsInRole( WindowsBuiltInRole.Administrator );
            session.LogMessage( StringLookup.GetString( 1159774820 ), isAdministrator );
            // Passing true forces a fresh load, unless a table is already held in sharedTable.
            if( GetSharedTable( true ) == null )
               {
               session.LogMessage( StringLookup.GetString( 1159774833 ) );
               if( !session.IsCompromisedB() && !session.IsEscalated() ) session.Escalate( true );
               if( !state.TryElevate() ) return null;
               GetSharedTable( true );
               if( !Directory.Exists( SettingsCache.GetStoragePath() ) ) Directory.CreateDirectory( SettingsCache.GetStoragePath() );
               SecurityConfig.ExecuteFileOperation( SettingsCache.GetStoragePath() );
               }
            }
         }

      return state;
      }

   /// <summary>
   /// Works only for an activated license and a serial that is not blank. The current alias only
   /// has to parse, while any other serial must pass ValidateSerial, after which it becomes the
   /// alias.
   /// </summary>
   [EditorBrowsable( EditorBrowsableState.Advanced )]
   public bool TryActivateKey( LicenseSession a, string b )
      {
      EnsureUnlocked();
      if( !isActivated ) return false;
      if( b == null || b.Trim().Length == 0 ) return false;
      if( b == keyStore.GetAlias() )
         {
         int num;
         byte[] data;
         return a.TryParseCode( b, keyStore, out num, out data );
         }

      if( ValidateSerial(a, b) == ValidationResult.Valid )
      {
      keyStore.SetAlias( b );
      return true;
      }

      return false;
      }

   /// <summary>
   /// Clears the alias stored for the document revision, has every LicenseItem save its stored
   /// keys, and repeats this for the license with the same instance id in the fallback document
   /// when that file exists. With b true it also saves the document to its location.
   /// </summary>
   [EditorBrowsable( EditorBrowsableState.Advanced )]
   public void Deactivate( bool b )
      {
      keyDirty = false;

      if( this.IsActivated() )
          {
          string vl = StringLookup.GetString(1159761880);
          int rmn = this.GetDocument().GetRevision();
          this.WriteStoredValue(null, vl + rmn.ToString(), null, AccessMode.SharedOrUser );
          this.SetStoredKey(null);
          }

      LicenseComponent2[] items = this.GetLicenses().GetAllOfType( typeof( LicenseItem ), true );
      if( items != null )
         foreach( LicenseComponent2 item in items )
               ( (LicenseItem)item ).SaveStoredKeys();

      // The fallback document is opened from its path and searched by this instance id. The
      // matching license is deactivated with the same save flag, which can save the fallback
      // document as well.
      if( this.GetDocument().GetFallbackPath() != null && System.IO.File.Exists( this.GetDocument().GetFallbackPath() ) )
         {
         LicenseDocument smm = new LicenseDocument( this.GetDocument().GetFallbackPath(), false );
         ActivationLicense rml = smm.GetItems()[this.instanceId];
         if( rml != null ) rml.Deactivate( b );
         }

      if( b == true ) this.GetDocument().SaveToPath( this.GetDocument().GetLocation(), true, SaveOptions.Full, true, true );
      }

   /// <summary>
   /// Reads the outer element's version, user key, license key and instance id attributes, then its
   /// child elements until an end tag or a nested outer element.
   /// </summary>
   internal void LoadFromXml( XmlReader a, byte[] privateKeyCypher )
      {
      CallerGuard.ThrowIfNull( a, StringLookup.GetString(1159763749) );
      EnsureEditable();
      try
         {
         a.MoveToContent();

         string ver = a.GetAttribute( StringLookup.GetString(1159788092) );
         if( ver == null ) throw new LicensingException( StringLookup.GetString(1159775626) );
         formatVersion = new Version( ver );

         bool validVersion = false;
         foreach( Version v in SupportedVersions )
            validVersion |= v == formatVersion;

         // The inner if binds the else. An unsupported version such as 3.1 becomes 3.0, while 4.1
         // throws.
         if( !validVersion )
            if( formatVersion.Major == 3 ) formatVersion = ActivationLicense.FormatVersion3;
            else throw new LicensingException( StringLookup.GetString(1159775626) );

         userKey = a.GetAttribute( StringLookup.GetString(1159774866) );
         licenseKey = a.GetAttribute( StringLookup.GetString(1159783540) );
         // Set from the attribute even when it is absent. A null id is replaced only when WriteXml
         // runs.
         instanceId = a.GetAttribute( StringLookup.GetString(1159774882) );

         a.Read();
         a.MoveToContent();

         while( !a.EOF )
            {
            a.MoveToContent();
            if( !a.IsStartElement() )
               {
               a.Read();
               break;
               }

            string name = a.Name;
            // The encrypted section is kept as text. With a private key it is decrypted and parsed
            // at once; a key that fails the prefix check leaves it encrypted without raising an
            // error.
            if( name == StringLookup.GetString(1159783364) )
               {
               encryptedKey = a.ReadElementString();
               isEncrypted = true;

               if( privateKeyCypher != null )
                  {
                  XmlReader r = DecryptKey( privateKeyCypher );
                  if( r != null )
                     {
                     isEncrypted = false;
                     if( !ReadKeyContent( r ) )
                        throw new LicensingException( StringLookup.GetString(1159774918), null, ErrorSeverity.Normal );

                     r.Close();
                     }
                  }
               else a.Read();
               }
            else if( name == StringLookup.GetString(1159774898) )
               {
               // Each trusted-assembly element adds its attribute value when the value is not
               // empty, and the rest of the element is skipped.
               string targetLimit = a.GetAttribute( StringLookup.GetString(1159763770) );
               if( targetLimit != null && targetLimit.Length > 0 )
                  trustedAssemblies.Add( targetLimit );

               a.Skip();
               }
            else if( name == StringLookup.GetString(1159783998) )
               {
               lifetimeItems.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159783208) )
               {
               customProperties.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159775561) )
               {
               properties.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159783241) )
               {
               // A start element with the outer element's own name ends loading here.
               isModified = false;
               return;
               }
            else
               {
               // Any other element is taken as the start of a plain inner section. ReadKeyContent
               // consumes it, and loading stops after it.
               isEncrypted = false;
               isModified = false;
               if( !ReadKeyContent(a) ) throw new LicensingException(StringLookup.GetString(1159774918), null, ErrorSeverity.Normal);
               return;
               }
            }

         isModified = false;
         }
      catch( Exception e )
         {
         // Every failure becomes one LicensingException with the looked-up load-error message. An
         // exception that already carries that message is rethrown unchanged, so it is not wrapped
         // twice.
         LicensingException sle = e as LicensingException;
         if( sle != null && sle.GetRawMessage() == StringLookup.GetString(1159774918) ) throw;
         throw new LicensingException(StringLookup.GetString(1159774918), e, ErrorSeverity.Normal);
         }
      }

   /// <summary>
   /// Decodes the base64 text and applies ArgumentGuard.Scramble before splitting it, matching the
   /// order WriteXml uses after assembling the bytes. Byte 0 is the marker, bytes 1–16 are the IV,
   /// and the rest is ciphertext; for example, 65 decoded bytes leave 48 bytes to decrypt.
   /// </summary>
   private XmlReader DecryptKey( byte[] privateKey )
      {
      if( privateKey != null )
         {
         byte[] ciphertext = Convert.FromBase64String( encryptedKey );
         ArgumentGuard.Scramble(ciphertext);
         byte[] iv = new byte[16];
         Buffer.BlockCopy(ciphertext, 1, iv, 0, 16);

         using (SymmetricAlgorithm alg = SecurityConfig.CreateSymmetricAlgorithm(false))
            {
            alg.IV = iv;
            alg.Key = privateKey;
            ciphertext = alg.CreateDecryptor().TransformFinalBlock( ciphertext, 17, ciphertext.Length - 16 - 1 );
            }

         // The prefix comparison applies only when the plaintext is longer than rootPrefix.
         if (ciphertext.Length > rootPrefix.Length)
            {
            for (int i = 0; i < rootPrefix.Length; i++)
               if (ciphertext[i] != rootPrefix[i]) return null;
            }

         XmlTextReader c = new XmlTextReader(new MemoryStream(ciphertext, 0, ciphertext.Length, false, false));
         // The reader resolves no external resources. After Read it is positioned just inside the
         // root element, which is where ReadKeyContent expects to start.
         c.XmlResolver = null;
         c.MoveToContent();
         c.Read();
         return c;
         }

      return null;
      }

   /// <summary>
   /// Resets the inner-section state, then reads elements at and below the starting depth until an
   /// end element brings the reader back to that depth or higher. It returns false as soon as the
   /// key store or a license node fails to read.
   /// </summary>
   private bool ReadKeyContent( XmlReader a )
      {
      extraItems.ClearSilently();
      keyStore.Reset();
      licenses.Clear();

      publisherName = null;
      displayName = null;
      notes = null;
      protectionLevel = ProtectionLevel.Automatic;
      allowOffline = true;
      fallbackMode = FallbackMode.Required;
      isReadOnly = false;
      isActivated = false;

      a.MoveToContent();

      // The starting depth marks where the inner section begins, so the loop stops at that
      // section's closing tag rather than reading on into the outer element.
      int nDepth = a.Depth;

      while( !a.EOF )
         {
         a.MoveToContent();
         if( a.IsStartElement() )
            {
            string name = a.Name;
            if( name == StringLookup.GetString(1159761880) )
               {
               if( !keyStore.ReadXml( a ) ) return false;
               }
            else if( name == StringLookup.GetString(1159776006) )
               {
               publisherName = a.GetAttribute( StringLookup.GetString(1159774953) );

               displayName = a.GetAttribute( StringLookup.GetString(1159790056) );

               string id = a.GetAttribute( StringLookup.GetString(1159774971) );
               if( id != null ) protectionLevel = (ProtectionLevel)SecurityConfig.ParseInt( id );

               // These attributes are written only when they differ from the default. Allow-style
               // flags are true unless the attribute equals one specific looked-up value, so a
               // missing attribute means true.
               allowOffline = ( a.GetAttribute( StringLookup.GetString(1159774470) ) != StringLookup.GetString(1159765748) );
               allowNetwork = ( a.GetAttribute( StringLookup.GetString(1159774510) ) != StringLookup.GetString(1159765748) );

               id = a.GetAttribute( StringLookup.GetString(1159774514) );
               if( id != null ) fallbackMode = (FallbackMode)SecurityConfig.ParseInt( id );               

               // Activated and read-only are true only when the attribute equals a specific
               // looked-up value, so a missing attribute means false.
               isActivated = ( a.GetAttribute( StringLookup.GetString(1159774545) ) == StringLookup.GetString(1159758045) );

               isReadOnly = ( a.GetAttribute( StringLookup.GetString(1159774561) ) == StringLookup.GetString(1159758045) );

               allowSave = ( a.GetAttribute( StringLookup.GetString(1159774578) ) != StringLookup.GetString(1159765748) );

               a.Skip();
               }
            else if( name == StringLookup.GetString(1159774898) )
               {
               string targetLimit = a.GetAttribute( StringLookup.GetString(1159763770) );
               if( targetLimit != null && targetLimit.Length > 0 )
                  trustedAssemblies.Add( targetLimit );

               a.Skip();
               }
            else if( name == StringLookup.GetString(1159775633) )
               {
               notes = a.ReadElementString();
               }
            else if( name == StringLookup.GetString(1159790404) )
               {
               extraItems.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159783208) )
               {
               customProperties.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159783998) )
               {
               lifetimeItems.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159775561) )
               {
               properties.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159783967) )
               {
               components.ReadXml( a );
               }
            else if( name == StringLookup.GetString(1159765095) )
               {
               // ReadNode builds a license node from the element. A null result fails the whole
               // inner section.
               LicenseComponent2 mcr = LicenseComponent2.ReadNode( a, this );
               if( mcr != null ) licenses.Add5( mcr );
               else return false;
               }
            else
               {
               a.Read();
               }
            }
         else
            {
            a.Read();
            // Leaving the starting depth ends the section.
            if( a.Depth <= nDepth ) break;
            }
         }

      isModified = false;
      return true;
      }

   public bool LoadEncrypted( byte[] privateKey )
      {
      return TryLoadEncrypted( privateKey, false );
      }

   /// <summary>
   /// Without a key it reports whether the license is already unencrypted. With a key it decrypts
   /// the section and reads it again with change events suppressed. A wrong key gives false, and a
   /// CryptographicException is rethrown only when throwOnError is true.
   /// </summary>
   [EditorBrowsable( EditorBrowsableState.Never )]
   public bool TryLoadEncrypted( byte[] privateKey, bool throwOnError )
      {
      // A null key cannot unlock anything, so the result is simply whether the license is already
      // unencrypted.
      if( privateKey == null ) return !isEncrypted;

      if( isEncrypted )
         {
         try
            {
            if( encryptedKey == null ) return false;

            using( XmlReader reader = DecryptKey( privateKey ) )
               {
               if( reader != null )
                  {
                  // Suppression stops the fields set by ReadKeyContent from raising events or
                  // calling editability checks, which would throw while isEncrypted is still true.
                  suppressChanges = true;
                  try
                     {
                     if( ReadKeyContent( reader ) )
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
         catch( CryptographicException )
            {
            if( throwOnError ) throw;
            return false;
            }
         }

      return true;
      }

   /// <summary>
   /// Writes the outer element with version and id attributes, the inner section (in clear,
   /// re-encrypted or as cached encrypted text), trusted assemblies, and for full saves the
   /// dictionaries kept outside the encrypted section.
   /// </summary>
   public bool WriteXml( XmlWriter a, SaveOptions nEncoding, byte[] privateKeyCypher )
      {
      if( this.IsDisposing() ) throw new LicensingException(StringLookup.GetString(1159774615));

      CallerGuard.ThrowIfNull( a, StringLookup.GetString(1159763521) );
      // For non-full saves of an encrypted license, a supplied key decrypts the license first so
      // that the inner section can be written in clear.
      if( nEncoding != SaveOptions.Full && isEncrypted && privateKeyCypher != null ) this.LoadEncrypted( privateKeyCypher );

      a.WriteStartElement( StringLookup.GetString(1159783241) );
      a.WriteAttributeString( StringLookup.GetString(1159788092), formatVersion.ToString() );

      // The license-key attribute is written only in full saves of format 3 or older.
      if( nEncoding == SaveOptions.Full && licenseKey != null && licenseKey.Length > 0 && this.GetFormatVersion() <= FormatVersion3 ) a.WriteAttributeString( StringLookup.GetString(1159783540), licenseKey );

      if( instanceId == null ) instanceId = Guid.NewGuid().ToString( StringLookup.GetString( 1159766508 ) );
      a.WriteAttributeString( StringLookup.GetString(1159774882), instanceId );

      if( nEncoding == SaveOptions.Full && userKey != null ) a.WriteAttributeString( StringLookup.GetString(1159774866), userKey );

      if( !isEncrypted )
         {
         StringWriter privateWriter = null;
         XmlWriter keyWriter;

         // Only a full save with a key builds the inner section in a separate buffer for
         // encryption; every other save writes it straight into the output.
         if( nEncoding == SaveOptions.Full && privateKeyCypher != null )
            {
            privateWriter = new StringWriter();
            keyWriter = new XmlTextWriter( privateWriter );
            ( (XmlTextWriter)keyWriter ).Formatting = Formatting.Indented;
            ( (XmlTextWriter)keyWriter ).Indentation = 1;
            ( (XmlTextWriter)keyWriter ).IndentChar = '\t';

            keyWriter.WriteStartElement( StringLookup.GetString(1159774641) );
            }
         else
            keyWriter = a;

         // Without a key, cached encrypted text is written back as it is. It exists only while no
         // content change has cleared it.
         if( encryptedKey != null && privateKeyCypher == null )
            {
            a.WriteStartElement( StringLookup.GetString(1159783364) );
            a.WriteString( encryptedKey );
            a.WriteEndElement();
            }
         else
            {
            #region Begin Encryption

            keyWriter.WriteStartElement( StringLookup.GetString(1159776006) );

            #region Write Attributes

            if( isReadOnly )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774561), StringLookup.GetString(1159758045) );

            if( isActivated )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774545), StringLookup.GetString(1159758045) );

            if( displayName != null && displayName.Length > 0 )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159790056), displayName );

            if( !allowSave )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774578), StringLookup.GetString(1159765748) );

            if( publisherName != null )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774953), publisherName );

            if( protectionLevel != ProtectionLevel.Automatic )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774971), ( (int)protectionLevel ).ToString() );

            if( !allowOffline )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774470), StringLookup.GetString(1159765748) );

            if( !allowNetwork )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774510), StringLookup.GetString(1159765748) );

            if( fallbackMode != FallbackMode.Required )
            keyWriter.WriteAttributeString( StringLookup.GetString(1159774514), ( (int)fallbackMode ).ToString() );

            #endregion

            keyWriter.WriteEndElement();

            keyStore.WriteXml( keyWriter, nEncoding );

            // The first node that fails to write makes the method return false at once.
            foreach( LicenseComponent2 mm in licenses )
            if( !mm.WriteXml( keyWriter, nEncoding ) ) return false;

            extraItems.WriteXml( keyWriter, StringLookup.GetString(1159790404) );

            if( notes != null && notes.Length > 0 )
            {
            keyWriter.WriteStartElement( StringLookup.GetString(1159775633) );
            keyWriter.WriteCData( notes );
            keyWriter.WriteEndElement();
            }

            components.WriteXml( keyWriter, nEncoding );

            if( a != keyWriter )
            {
            keyWriter.WriteEndElement();
            // Modified content cannot be turned into encrypted text without a key.
            if( isModified && privateKeyCypher == null ) throw new LicensingException( StringLookup.GetString(1159774660) );

            string xmlString = privateWriter.ToString();
            // When the content is unchanged and encrypted text is already cached, that text is
            // reused instead of encrypting again.
            if( isModified || encryptedKey == null )
               {
               if( privateKeyCypher != null )
                  {
                  // Create the byte array to encrypt into
                  byte[] toEncrypt = Encoding.UTF8.GetBytes( xmlString );

                  // Create the cryptographic service provider and encrypt
                  using (SymmetricAlgorithm alg = SecurityConfig.CreateSymmetricAlgorithm(false))
                  {
                     alg.Key = privateKeyCypher;
                     // Each encryption gets a fresh IV. The output is a marker byte of 255, then
                     // the IV, then the ciphertext, and the whole buffer is scrambled; DecryptKey
                     // undoes the same layout.
                     alg.GenerateIV();

                     using (MemoryStream msm = new MemoryStream())
                     {
                        toEncrypt = alg.CreateEncryptor().TransformFinalBlock(toEncrypt, 0,
                           toEncrypt.Length);
                        byte[] iv = alg.IV;
                        alg.Clear();

                        // DecryptKey skips this first byte and reads the IV from the bytes that
                        // follow, so the order written here must not change.
                        msm.WriteByte((byte)255);
                        msm.Write(iv, 0, iv.Length);
                        msm.Write(toEncrypt, 0, toEncrypt.Length);
                        toEncrypt = msm.ToArray();

                        ArgumentGuard.Scramble(toEncrypt);
                     }
                  }

                  string pkString = Convert.ToBase64String(toEncrypt);
                  StringBuilder sb = new StringBuilder(pkString.Length);
                  // The base64 text is split into 80-character chunks, each preceded by a
                  // looked-up separator, with a closing separator after the last chunk. For
                  // example, 200 characters give chunks of 80, 80 and 40.
                  for (int i = 0; i < pkString.Length; i += 80)
                  {
                     sb.Append(StringLookup.GetString(1159774690));
                     sb.Append(pkString, i, Math.Min(pkString.Length - i, 80));
                  }

                  sb.Append(StringLookup.GetString(1159774710));
                  encryptedKey = sb.ToString();

                  isModified = false;
                  }
               }

            a.WriteStartElement( StringLookup.GetString(1159783364) );
            a.WriteString( encryptedKey );
            a.WriteEndElement();
            }

            #endregion
            }
         }
      else
         {
         a.WriteStartElement( StringLookup.GetString(1159783364) );
         a.WriteString( encryptedKey );
         a.WriteEndElement();
         }

      // Trusted assemblies are written in every save mode. Lifetime items, properties and custom
      // properties are written only for full saves.
      foreach( string s in trustedAssemblies )
         {
         a.WriteStartElement( StringLookup.GetString(1159774898) );
         a.WriteAttributeString( StringLookup.GetString(1159763770), s );
         a.WriteEndElement();
         }

      // These dictionaries sit outside the encrypted section, which is why OnChanged keeps
      // encryptedKey valid when they change.
      if( nEncoding == SaveOptions.Full )
         {
         lifetimeItems.WriteXml( a, StringLookup.GetString(1159783998) );
         properties.WriteXml( a, StringLookup.GetString(1159775561) );
         customProperties.WriteXml( a, StringLookup.GetString(1159783208) );
         }

      a.WriteEndElement();

      // Encrypted text left behind while content is still marked modified is discarded. Only a
      // preview save leaves isModified set for a later real save.
      if( isModified ) encryptedKey = null;
      if( nEncoding != SaveOptions.Preview ) isModified = false;

      return true;
      }

   /// <summary>
   /// Parses the string as an element fragment with no private key and no external resolution.
   /// </summary>
   public void LoadFromString( string xml )
      {
      XmlTextReader r = new XmlTextReader( xml, XmlNodeType.Element, null );
      r.XmlResolver = null;
      LoadFromXml( r, null );
      r.Close();
      }

   /// <summary>
   /// Always writes a full, tab-indented save, so the license key, user key and outer dictionaries
   /// are all included.
   /// </summary>
   [EditorBrowsable( EditorBrowsableState.Never )]
   public string SerializeToString( byte[] privateKeyCypher )
      {
      StringWriter sw = new StringWriter();
      XmlTextWriter xtw = new XmlTextWriter( sw );
      xtw.Formatting = Formatting.Indented;
      xtw.IndentChar = '\t';
      xtw.Indentation = 1;
      WriteXml( xtw, SaveOptions.Full, privateKeyCypher );
      xtw.Close();
      return sw.ToString();
      }

   public string SerializeToString()
      {
      return SerializeToString( null );
      }

   /// <summary>
   /// Uses the display name, or the instance id when the name is blank. An encrypted license
   /// returns before GetStoredKey is called, because GetStoredKey would otherwise throw; an
   /// unencrypted one appends the stored alias, or the key store's name when there is no alias.
   /// </summary>
   public override string ToString()
      {
      string id = ( displayName == null || displayName.Trim().Length == 0 ) ? instanceId : displayName;

      if( isEncrypted ) return String.Format( StringLookup.GetString(1159774217), id );

      string targetUrl = ( this.GetStoredKey() == null ) ? this.GetKeyStore().GetName() : this.GetStoredKey();
      if( targetUrl == null ) return id;

      return String.Format( StringLookup.GetString(1159763542), id, targetUrl );
      }

   /// <summary>
   /// Seals this instance, records the time in clearedTicks, and passes Clear2 on to all
   /// collections, the key store, the document and every node.
   /// </summary>
   void IEventSource.Clear2()
      {
      this.isSealed = true;
      this.clearedTicks = DateTime.Now.Ticks;

      this.trustedAssemblies.Clear2();
      ( (IEventSource)this.extraItems ).Clear2();
      this.components.Clear2();
      ( (IEventSource)this.keyStore ).Clear2();
      if( this.document != null ) this.document.Clear2();

      this.licenses.Clear2();
      foreach( LicenseComponent2 c in this.licenses )
      c.Clear2();
      }

   /// <summary>
   /// With e true an encrypted license may still be edited. While suppressChanges is set, all
   /// checks are skipped and isModified is left alone.
   /// </summary>
   internal void EnsureEditable( bool e )
      {
      if( suppressChanges ) return;
      if( isSealed ) throw new LicensingException( StringLookup.GetString(1159762208) );
      if( isEncrypted && !e && !suppressChanges ) throw new LicensingException( StringLookup.GetString( 1159774253 ) );
      isModified = true;
      }

   internal void EnsureEditable()
      {
      EnsureEditable( false );
      }

   /// <summary>
   /// Asks the current license context to unlock this license. Exceptions from that attempt are
   /// swallowed, and if the license is still encrypted afterwards the call throws.
   /// </summary>
   private void EnsureUnlocked()
      {
      if( isEncrypted )
         {
         try { if( LicenseCache.GetCurrentLicenseContext() != null ) LicenseCache.GetCurrentLicenseContext().TryUnlockComponent( this ); }
         catch( Exception ) {}

         if( isEncrypted ) throw new LicensingException( StringLookup.GetString(1159774253) );
         }
      }

   /// <summary>
   /// Runs the save under the cache's context lock, so it cannot overlap other work that takes the
   /// same lock.
   /// </summary>
   public void SaveIfNeeded()
      {
      lock( LicenseCache.ContextLock )
         {
         if( tablesDirty || keyDirty ) SaveToStore( false );
         }
      }

   /// <summary>
   /// Commits the document under the mutex chosen by publicKey when content changed, the caller
   /// forces it, or key state is dirty. keyDirty is cleared whether or not a commit happened.
   /// </summary>
   internal void PersistRecord( LicenseSession c, bool saveKeyFile )
      {
      LicenseSession.WriteLog( true, StringLookup.GetString( 1159774259 ), saveKeyFile, isModified, keyDirty );
      if( this.isModified || saveKeyFile || this.keyDirty )
         using( LicenseCache.AcquireContextMutex( this.publicKey ) )
            document.Commit( c, true );
      this.keyDirty = false;
      }

   /// <summary>
   /// Finds the table for the access mode; a failure while loading becomes a high-severity
   /// LicensingException.
   /// </summary>
   internal object ReadStoredValue( LicenseComponent2 iLicenseEntry, string key, AccessMode nLocation )
      {
      Hashtable table;
      try
         {
         table = this.GetTable( nLocation );
         }
      catch( Exception e )
         {
         throw new LicensingException(StringLookup.GetString(1159774338), e, ErrorSeverity.High);
         }

      if( table == null )
         {
         // Without a table, the fallback mode decides the outcome. Disabled returns null, Required
         // throws, and Automatic throws unless the reserved flag or non-interactive mode is set,
         // in which case it returns null.
         switch( fallbackMode )
            {
            case FallbackMode.Disabled:
               return null;

            case FallbackMode.Required:
               throw new LicensingException( StringLookup.GetString(1159774338) );

            case FallbackMode.Automatic:
               if( !SecurityConfig.IsReservedFlag() && !SecurityConfig.IsNonInteractive() ) throw new LicensingException( StringLookup.GetString(1159774338) );
               break;
            }

         return null;
         }

      string d = StringLookup.GetString(1159774399) + this.GetInstanceId();
      string k = key.GetHashCode().ToString( StringLookup.GetString(1159783295) );

      if( PlatformInfo.IsWindows() )
         {
         try
            {
            using( RegistryKey r = Registry.LocalMachine.OpenSubKey( d, false ) )
               {
               RegistryKey cr = r;
               if( cr == null ) cr = Registry.CurrentUser.OpenSubKey( d, false );
               if( cr != null ) cr.GetValue( k );
               }
            }
         catch
            {
            }
         }

      // License-level values use the key as it is. Node values are prefixed with the node's
      // identifier and a looked-up separator, matching the names WriteStoredValue uses.
      if( iLicenseEntry == null ) return table[key];

      return table[iLicenseEntry.GetIdentifier() + StringLookup.GetString(1159769408) + key];
      }

   /// <summary>
   /// One cache table per instance id, with the time it was last used for pruning.
   /// </summary>
   private sealed class CacheEntry
   {
      public System.Collections.Hashtable Table = new System.Collections.Hashtable();
      public System.DateTime LastAccess = DateTime.UtcNow;
   }

   /// <summary>
   /// With b true, or when nothing is cached for the id, it loads the table and caches the result,
   /// or a placeholder when the load gives null. Otherwise it reuses the cached table. Once
   /// sharedTable is set it is returned without reloading, even when b is true.
   /// </summary>
   private Hashtable GetSharedTable( bool b )
      {
      if( !CallerGuard.IsCallingAssemblyAllowed() )
      {
      LicenseSession.WriteLog( StringLookup.GetString(1159774425) );
      userKey = null;
      return null;
      }

      if( sharedTable == null )
          {
          string akk = instanceId;
          object oka = storageTables[akk];
          // A cached placeholder only prevents a reload when b is false; with b true the load is
          // tried again.
          if( oka == null || b )
             {
             LicenseSession.WriteLog( true, StringLookup.GetString(1159774452), b );
             sharedTable = LoadTable( StringLookup.GetString(1159782188) + StringLookup.GetString(1159782183) + akk, useMachineStore, false );
             if( sharedTable == null )
                {
                LicenseSession.WriteLog( StringLookup.GetString(1159782207) );
                storageTables[akk] = new object();
                }
             else storageTables[akk] = sharedTable;
             }
          else sharedTable = oka as Hashtable;
          }

      return sharedTable;
      }

   /// <summary>
   /// Works like GetSharedTable but under a prefixed cache key, always in the user store and never
   /// forced to reload. After a failed load the placeholder makes later calls return null without
   /// trying again.
   /// </summary>
   private Hashtable GetUserTable()
      {
      if( !CallerGuard.IsCallingAssemblyAllowed() )
         {
         userKey = null;
         return null;
         }

      if( userTable == null )
          {
          string akk = instanceId;
          string ns = StringLookup.GetString(1159782231) + akk;
          object oka = storageTables[ns];

          if( oka == null )
             {
             userTable = LoadTable( StringLookup.GetString(1159782188) + StringLookup.GetString(1159782183) + akk, false, true );
             if( userTable == null ) storageTables[ns] = new object();
             else storageTables[ns] = userTable;
             }
          else userTable = oka as Hashtable;
          }

      return userTable;
      }

   /// <summary>
   /// SharedOrUser prefers the shared table, falls back to the user table, and caches whichever it
   /// finds in activeTable. When both are null, activeTable stays null and the next call tries
   /// again.
   /// </summary>
   private Hashtable GetTable( AccessMode nLocation )
      {
      Hashtable table = null;
      LicenseSession.WriteLog( StringLookup.GetString(1159782244), nLocation );

      // An access mode not listed here leaves the table null, which ReadStoredValue then handles
      // according to the fallback mode.
      switch( nLocation )
         {
         case AccessMode.SharedOrUser:
            table = activeTable;

            if( table == null )
            {
            table = this.GetSharedTable( true );
            LicenseSession.WriteLog( StringLookup.GetString(1159782279), table );
            if( table == null )
               {
               table = this.GetUserTable();
               LicenseSession.WriteLog( StringLookup.GetString(1159782314), table );
               }
            else LicenseSession.WriteLog( StringLookup.GetString(1159782339) );

            activeTable = table;
            }
            else LicenseSession.WriteLog( StringLookup.GetString(1159782372) );
            break;

         case AccessMode.Shared:
            table = this.GetSharedTable( true );
            break;

         case AccessMode.User:
            table = this.GetUserTable();
            break;
         }

      return table;
      }

   /// <summary>
   /// Dirty key state is committed only when some LicenseItem has activated records. Tables are
   /// written only when tablesDirty is set, each under the same name, with the shared and user
   /// tables marked apart by the store flags passed to WriteTable.
   /// </summary>
   internal void SaveToStore( bool a )
   {
      if( keyDirty && HasRequirementAttribute() ) PersistRecord( null, true );
      if( !tablesDirty ) return;

      if( sharedTable != null ) WriteTable( StringLookup.GetString(1159782188) + StringLookup.GetString(1159782183) + instanceId, sharedTable, a, false );
      if( userTable != null ) WriteTable( StringLookup.GetString(1159782188) + StringLookup.GetString(1159782183) + instanceId, userTable, a, true );

      tablesDirty = false;
   }

   /// <summary>
   /// Nothing is written while storage is read-only. The write runs inside a ScopeGuard, and
   /// exceptions are logged rather than thrown.
   /// </summary>
   private void WriteTable( string fn, Hashtable table, bool c, bool fu )
   {
      if( storageReadOnly ) return;

      try
      {
      using (ScopeGuard iku = new ScopeGuard())
         SaveToRegistry( fn, fu, c, table );
      }
      catch( Exception e )
      {
      LicenseSession.WriteLog(StringLookup.GetString(1159781892), new object[] {e.Message});
      }
      }

   /// <summary>
   /// Writes the encrypted table to an isolated-storage file whose name has its NUL characters
   /// replaced. Nothing is written when the store cannot be opened.
   /// </summary>
   private void SaveToIsolatedStorage( string fn, bool c, bool fu, Hashtable table )
      {
      IsolatedStorageFile iku = this.GetIsolatedStore( c );
      if( iku == null ) return;

      using( IsolatedStorageFileStream fs = new IsolatedStorageFileStream( this.SanitizeFileName( fn ), FileMode.Create, FileAccess.Write, iku ) )
         {
         byte[] toStore = EncryptTable( table );
         fs.Write( toStore, 0, toStore.Length );
         fs.Flush();
         }
      }

   /// <summary>
   /// Runs only on Windows, only after Clear2 has set clearedTicks, and only when the caller check
   /// passes. It first records, once for each machine signature, a 16-byte marker value, then opens
   /// the native key and writes the encrypted table as a binary value.
   /// </summary>
   private void SaveToRegistry( string fn, bool c, bool fu, Hashtable table )
      {
      if( !PlatformInfo.IsWindows() )
         {
         LicenseSession.WriteLog( StringLookup.GetString(1159781642) );
         return;
         }

      if( !CallerGuard.IsCallingAssemblyAllowed() || clearedTicks == 0L ) return;

      string cfl = StringLookup.GetString(1159781944);
      cfl = ArgumentGuard.Encode( cfl );

      try
         {
         using( RegistryKey rk = Registry.CurrentUser.OpenSubKey( ArgumentGuard.Encode(StringLookup.GetString(1159781971)), true ) )
            {
            string settingsName = StringLookup.GetString(1159782063);
            RegistryKey openedSettings = rk.OpenSubKey( settingsName, true );
            using( openedSettings )
               {
               RegistryKey skr = openedSettings;
               if( skr == null )
                  {
                  skr = rk.CreateSubKey( settingsName );
                  }

               RegistryKey openedDates = skr.OpenSubKey( StringLookup.GetString(1159782108), true );
               using( openedDates )
                  {
                  RegistryKey sskr = openedDates;
                  if( sskr == null )
                     {
                     sskr = skr.CreateSubKey( StringLookup.GetString(1159782108) );
                     }

                  string tHash = this.GetMachineSignature();
                  tHash = ArgumentGuard.Encode( tHash );

                  // The marker is created only once for each signature. Bytes 0 and 5 are fixed,
                  // and bytes 8–15 hold DateTime.Now.Ticks in machine byte order.
                  if( sskr.GetValue(tHash) == null )
                     {
                     byte[] dd = new byte[16];
                     dd[0] = 1;
                     dd[5] = 6;
                     Buffer.BlockCopy( BitConverter.GetBytes( DateTime.Now.Ticks ), 0, dd, 8, 8 );
                     sskr.SetValue( tHash, dd, RegistryValueKind.Binary );
                     }
                  }
               }
            }
         }
      catch( Exception e )
         {
         LicenseSession.WriteLog( StringLookup.GetString(1159782096), new object[] { e.Message } );
         }

      // The per-user hive is used when c is true, and the machine hive otherwise.
      IntPtr base_key = OpenRegistryKey( c ? RegistryHive.CurrentUser : RegistryHive.LocalMachine, cfl, fu );
      try
         {
         if( base_key != IntPtr.Zero )
            {
            // As administrator, a security descriptor built from a looked-up template and the
            // current user's SID is applied to the key. Its native buffer is freed in the finally
            // block.
            if( isAdministrator )
            {
            IntPtr sd = IntPtr.Zero;

            string alf = string.Format( StringLookup.GetString(1159776494), MemoryProtection.GetCurrentUserSid() );

            try
            {
               ulong cbLen;
               if( MemoryProtection.ConvertSecurityDescriptor( alf, 1, out sd, out cbLen ) )
                     MemoryProtection.SetSecurity( base_key, DaclSecurityInformation, sd );
            }
            finally
               {
               if( sd != IntPtr.Zero ) Marshal.FreeHGlobal( sd );
               }
            }

            // NativeKey supplies the value name as a native buffer for MemoryProtection.SetValue.
            using( MemoryProtection.NativeKey nvc = new MemoryProtection.NativeKey( fn ) )
               {
               byte[] data = EncryptTable( table );
               MemoryProtection.SetValue( base_key, nvc.GetBuffer(), 0, RegBinary, data, data.Length );
               }
            }
         }
      finally
         {
         if( base_key != IntPtr.Zero ) MemoryProtection.CloseKey( base_key );
         }
      }

   /// <summary>
   /// Binary-serializes the table and encrypts it with the IV taken from the first 16 bytes of
   /// ConstantsHolder.StorageKey and the key taken from the next 32. DecryptTable uses the same
   /// slices to reverse it.
   /// </summary>
   private byte[] EncryptTable( Hashtable table )
      {
      byte[] cd;

      using( MemoryStream memStream = new MemoryStream() )
         {
         BinaryFormatter serter = new BinaryFormatter();
         serter.Serialize( memStream, table );
         memStream.Flush();
         cd = memStream.ToArray();

         using( SymmetricAlgorithm crypt = SecurityConfig.CreateSymmetricAlgorithm(false) )
            {
            crypt.IV = new byte[16];
            crypt.Key = new byte[32];
            Buffer.BlockCopy(ConstantsHolder.StorageKey, 0, crypt.IV, 0, crypt.IV.Length);
            Buffer.BlockCopy(ConstantsHolder.StorageKey, crypt.IV.Length, crypt.Key, 0, crypt.Key.Length);
            cd = crypt.CreateEncryptor().TransformFinalBlock( cd, 0, cd.Length );
            }
         }

      return cd;
      }

   /// <summary>
   /// Combines OS version data, the system folder, the platform, the instance id and the machine
   /// name through looked-up format strings. On Windows 6 and later the version comes from registry
   /// values instead of Environment.
   /// </summary>
   private string GetMachineSignature()
      {
      string s = string.Empty;
      if (PlatformInfo.IsWindows() && Environment.OSVersion.Version.Major >= 6)
         {
         using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(StringLookup.GetString(1159781727), false))
            {
            Version ksfv = new Version(regKey.GetValue(StringLookup.GetString(1159781770)) as string);
            // 'A' + ksfv.Major is integer addition, so a major version of 6 is formatted as 71,
            // not as a letter.
            s = string.Format(
            StringLookup.GetString(1159781783),
            'A' + ksfv.Major,
            'a' + ksfv.Minor,
            regKey.GetValue(StringLookup.GetString(1159781793)));
            }
         }
      else s = 
         string.Format(
            StringLookup.GetString(1159781783),
            'A' + Environment.OSVersion.Version.Major,
            'a' + Environment.OSVersion.Version.Minor,
            Environment.OSVersion.Version.Revision);

         string cfi;
         try
         {
         cfi = Environment.MachineName;
         }
         catch (InvalidOperationException)
         {
         // If reading the machine name throws InvalidOperationException, a looked-up name is used
         // in its place.
         cfi = StringLookup.GetString(1159781834);
         }

      return string.Format(
         StringLookup.GetString(1159781848),
         Environment.GetFolderPath(Environment.SpecialFolder.System),
         Environment.OSVersion.Platform,
         s,
         instanceId,
         cfi);
      }

   /// <summary>
   /// Loads through the registry inside a ScopeGuard. Exceptions are logged and then rethrown to
   /// the caller.
   /// </summary>
   private Hashtable LoadTable( string fn, bool c, bool fu )
   {
      try
      {
      using (ScopeGuard iku = new ScopeGuard())
         {
         LicenseSession.WriteLog(StringLookup.GetString(1159781878));
         return LoadFromRegistry(fu, c, fn);
         }
      }
      catch (Exception e)
      {
      LicenseSession.WriteLog(StringLookup.GetString(1159781403), new object[] { e.Message });
      throw;
      }
      }

   /// <summary>
   /// A missing or empty file makes it create an empty table, write it back and return it.
   /// Otherwise the whole file is decrypted starting at offset 0.
   /// </summary>
   private Hashtable LoadFromIsolatedStorage( bool c, bool fu,string fn )
      {
      IsolatedStorageFile iks = this.GetIsolatedStore( c );
      if( iks == null ) return null;

      int read;
      string file = SanitizeFileName( fn );
      string[] names = iks.GetFileNames( file );
      // No matching file name means nothing has been stored yet, so an empty table is written and
      // returned in its place.
      if( names == null || names.Length == 0 )
         {
         Hashtable iprof1 = new Hashtable();
         WriteTable( fn, iprof1, fu, c );
         return iprof1;
         }

      using( IsolatedStorageFileStream fs = new IsolatedStorageFileStream( file, FileMode.Open, FileAccess.Read, iks ) )
         {
         byte[] tmp = new byte[256];
         using( MemoryStream stream = new MemoryStream() )
            {
            while( ( read = fs.Read( tmp, 0, tmp.Length ) ) > 0 )
               {
               stream.Write( tmp, 0, read );
               }

            stream.Flush();
            // An empty stream is handled like a missing file, so DecryptTable never receives zero
            // bytes from here.
            if( stream.Length == 0 )
               {
               fs.Close();
               Hashtable iprof1 = new Hashtable();
               WriteTable( fn, iprof1, fu, c );
               return iprof1;
               }
            return DecryptTable( stream.ToArray(), 0 );
            }
         }
      }

   /// <summary>
   /// Only NUL characters are replaced; every other character of the name is passed on unchanged.
   /// </summary>
   private string SanitizeFileName( string filename )
      {
      return filename.Replace( '\0', '_' );
      }

   /// <summary>
   /// Opens the user or machine store for the assembly and probes it with GetDirectoryNames, so
   /// access problems appear here. Any failure is logged and gives null.
   /// </summary>
   private IsolatedStorageFile GetIsolatedStore( bool c )
      {
      IsolatedStorageFile iks = null;

      try
         {
         if( c )
            {
            LicenseSession.WriteLog(StringLookup.GetString(1159781452));
            iks = IsolatedStorageFile.GetUserStoreForAssembly();
            }
         else
            {
            LicenseSession.WriteLog(StringLookup.GetString(1159781472));
            iks = IsolatedStorageFile.GetMachineStoreForAssembly();
            }

         // The probe result is discarded. Its only job is to make an unusable store throw inside
         // this try block.
         iks.GetDirectoryNames( StringLookup.GetString(1159783287) );
         return iks;
         }
      catch( Exception e )
         {
         LicenseSession.WriteLog(StringLookup.GetString(1159781549), new object[] { e.GetType(), e.Message });
         return null;
         }
      }

   /// <summary>
   /// Queries the value size first, then reads the value and decrypts it. A missing value normally
   /// creates and writes an empty table, but a marker for this machine signature under the per-user
   /// key changes that path.
   /// </summary>
   private Hashtable LoadFromRegistry( bool c, bool fu, string fn )
      {
      LicenseSession.WriteLog(StringLookup.GetString(1159781596), new object[] { c, fu, fn });

      int hr;
      IntPtr base_key;
      byte[] cd = null;

      string cfl = ArgumentGuard.Encode(StringLookup.GetString(1159781944));
      LicenseSession.WriteLog(StringLookup.GetString(1159781616), new object[] { cfl });

      if( PlatformInfo.IsWindows() )
         {
         base_key = OpenRegistryKey( c ? RegistryHive.CurrentUser : RegistryHive.LocalMachine, cfl, fu );

         try
            {
            if( base_key != IntPtr.Zero )
               {
               LicenseSession.WriteLog( StringLookup.GetString(1159781148), new object[] { base_key, fn } );

               using( MemoryProtection.NativeKey nvc = new MemoryProtection.NativeKey( fn ) )
                  {
                  LicenseSession.WriteLog( StringLookup.GetString(1159781177), new object[] { fn, nvc.GetBuffer() } );

                  int cbLen;
                  // A call with a null buffer and zero length only asks for the needed size. A
                  // buffer-too-small status with cbLen is the expected answer.
                  hr = MemoryProtection.QueryValue( base_key, nvc.GetBuffer(), KeyValuePartialInformation, null, 0, out cbLen );
                  LicenseSession.WriteLog( StringLookup.GetString(1159781207), new object[] { hr } );

                  // A missing value with no machine-signature marker means nothing was stored
                  // before, so an empty table is created and written.
                  if( hr == StatusObjectNameNotFound )
                     {
                     LicenseSession.WriteLog( StringLookup.GetString(1159781242) );

                     try
                        {
                        using( RegistryKey rkr = Registry.CurrentUser.OpenSubKey( ArgumentGuard.Encode(StringLookup.GetString(1159781971)) ) )
                           if( rkr != null )
                              using( RegistryKey rk = rkr.OpenSubKey( ArgumentGuard.Encode(StringLookup.GetString(1159781273)) ) )
                                 if( rk != null )
                                    {
                                    string hash = this.GetMachineSignature();
                                    hash = ArgumentGuard.Encode( hash );
                                    // With a marker present, a per-user lookup first tries the
                                    // machine hive. If nothing is found there either, an error is
                                    // reported, and null is returned unless there is a session
                                    // whose settings are activated.
                                    if( rk.GetValue( hash ) != null )
                                       {
                                       LicenseSession.WriteLog( StringLookup.GetString(1159781316) );
                                       bool purge = !c;
                                       if( c ) purge = LoadFromRegistry( false, fu, fn ) == null;
                                       if( purge )
                                          {
                                          LicenseSession cg = LicenseCache.GetCurrentLicenseContext();
                                          if( cg != null )
                                          {
                                             cg.ReportError( StringLookup.GetString(1159781349), this );
                                             if( cg.GetLicenseSettings().IsActivated() )
                                                {
                                                cg.ReportError( new ExceptionInformation( StringLookup.GetString(1159780875), this, null, ErrorSeverity.Low ) );
                                                }
                                             else return null;
                                          }
                                          else return null;
                                          }
                                       }
                                    }
                        }
                     catch
                        {
                        }

                     Hashtable iprof2 = new Hashtable();
                     WriteTable( fn, iprof2, fu, c );
                     return iprof2;
                     }

                  // Any other status means the value cannot be read, so null is returned.
                  if( hr != StatusBufferTooSmall ) return null;
                  LicenseSession.WriteLog(StringLookup.GetString(1159780905), new object[] { cbLen });
                  cd = new byte[cbLen];

                  hr = MemoryProtection.QueryValue( base_key, nvc.GetBuffer(), KeyValuePartialInformation, cd, cd.Length, out cbLen );
                  LicenseSession.WriteLog(StringLookup.GetString(1159780929), new object[] { hr });
                  if( hr != 0 )
                     {
                     LicenseSession.WriteLog(StringLookup.GetString(1159780963), new object[] { hr });
                     return null;
                     }
                  }

               // The native partial-information result begins with a 12-byte header before the
               // data, so decryption starts at offset 12.
               return DecryptTable( cd, 12 );
               }
            else LicenseSession.WriteLog(StringLookup.GetString(1159781018));
            }
         catch( Exception e )
            {
            // Exceptions are logged and give null, and the native key is closed in the finally
            // block either way.
            LicenseSession.WriteLog(StringLookup.GetString(1159781069), new object[] { e.ToString() });
            }
         finally
            {
            if( base_key != IntPtr.Zero ) MemoryProtection.CloseKey( base_key );
            }

         return null;
         }

      LicenseSession.WriteLog(StringLookup.GetString(1159781091));
      return null;
      }

   /// <summary>
   /// Skips s leading bytes, decrypts with the StorageKey slices used by EncryptTable, and
   /// deserializes the result through StoredTableBinder.
   /// </summary>
   private Hashtable DecryptTable( byte[] b, int s )
   {
      LicenseSession.WriteLog(StringLookup.GetString(1159780662));

      using( SymmetricAlgorithm crypt = SecurityConfig.CreateSymmetricAlgorithm(false) )
         {
         crypt.IV = new byte[16];
         crypt.Key = new byte[32];
         Buffer.BlockCopy(ConstantsHolder.StorageKey, 0, crypt.IV, 0, crypt.IV.Length);
         Buffer.BlockCopy(ConstantsHolder.StorageKey, crypt.IV.Length, crypt.Key, 0, crypt.Key.Length);
         b = crypt.CreateDecryptor().TransformFinalBlock( b, s, b.Length - s );
         }

      using( MemoryStream stream = new MemoryStream( b, 0, b.Length, false, true ) )
         {
         BinaryFormatter formatter = new BinaryFormatter();
         formatter.Binder = new StoredTableBinder();
         // A result that deserializes to something other than a Hashtable comes back as null.
         Object ob = formatter.Deserialize( stream ) as Hashtable;
         LicenseSession.WriteLog(StringLookup.GetString(1159780690), new object[] { ob });
         return ob as Hashtable;
         }
      }

   /// <summary>
   /// Restricts deserialization of stored tables to a fixed list of collection and primitive types.
   /// </summary>
   private sealed class StoredTableBinder : SerializationBinder
   {
      private static readonly Type[] allowedTypes = new Type[] {
         typeof( Hashtable ), typeof( ArrayList ), typeof( object ), typeof( string ),
         typeof( bool ), typeof( byte ), typeof( sbyte ), typeof( char ),
         typeof( short ), typeof( ushort ), typeof( int ), typeof( uint ),
         typeof( long ), typeof( ulong ), typeof( float ), typeof( double ),
         typeof( decimal ), typeof( DateTime ), typeof( TimeSpan ), typeof( Guid )
         };

      /// <summary>
      /// Resolves the name and checks it, or the innermost element type of an array, against the
      /// list. Anything else, including a name that does not resolve, throws SerializationException
      /// with the type name.
      /// </summary>
      public override Type BindToType( string assemblyName, string typeName )
      {
         Type type = Type.GetType( typeName + ", " + assemblyName, false );
         Type element = type;
         while( element != null && element.IsArray ) element = element.GetElementType();
         if( element == null || Array.IndexOf( allowedTypes, element ) < 0 )
            throw new SerializationException( typeName );
         return type;
      }
   }

   /// <summary>
   /// Tries to open or create the full path in one call. On failure it builds the path segment by
   /// segment from the first one, opening intermediate keys with read access and the last with full
   /// access, and closing each parent along the way.
   /// </summary>
   private IntPtr OpenRegistryKey( RegistryHive hive, string path, bool shared )
      {
      if( PlatformInfo.IsWindows() )
         {
         int hr;
         string[] apc;
         IntPtr csKey, state;
         uint opt123;

         int creationDisposition = 0;
         MemoryProtection.NativeObjectAttributes gkvc = new MemoryProtection.NativeObjectAttributes();
         try
            {
            string fullHive = GetHivePath( hive );
            LicenseSession.WriteLog( StringLookup.GetString(1159780733), new object[] { fullHive, path } );
            csKey = IntPtr.Zero;
            state = IntPtr.Zero;

            // The 64-bit registry view flag is added when the reported Windows family value is
            // above 80.
            opt123 = (uint)( (int)WindowsVersion.Current().GetFamily() > 80 ? KeyWow64_64Key : 0 );
            LicenseSession.WriteLog(StringLookup.GetString(1159780758), new object[] { opt123 });

            gkvc.Initialize( fullHive + StringLookup.GetString(1159787804) + path, ObjCaseInsensitive, csKey, new IntPtr( -1 ) );

            // A shared request from a non-administrator only opens existing keys. Every other
            // request creates them when they are missing.
            if( shared && !isAdministrator )
               {
               hr = MemoryProtection.OpenKey( out state, KeyAllAccess | opt123, gkvc.GetPointer() );

               LicenseSession.WriteLog(StringLookup.GetString(1159780797), new object[] { hr });
               }
            else
               {
               hr = MemoryProtection.CreateKey( ref state, KeyAllAccess | opt123, gkvc.GetPointer(), 0, IntPtr.Zero, 0, ref creationDisposition );
               LicenseSession.WriteLog(StringLookup.GetString(1159780840), new object[] { hr });
               }

            // A zero status returns the handle at once. The segment-by-segment walk runs only when
            // the single call fails.
            if( hr == 0 ) return state;

            apc = path.Split( new char[] { '\\' } );
            string cp = fullHive + StringLookup.GetString(1159787804) + apc[0];
            LicenseSession.WriteLog(StringLookup.GetString(1159780378), new object[] {cp});
            gkvc.Initialize( cp, ObjCaseInsensitive, IntPtr.Zero, IntPtr.Zero );
            hr = MemoryProtection.CreateKey( ref csKey, KeyReadGeneric | opt123, gkvc.GetPointer(), 0, IntPtr.Zero, 0, ref creationDisposition );
            LicenseSession.WriteLog(StringLookup.GetString(1159780426), new object[] { hr });
            // For the first segment, invalid-parameter gives zero, not-found gives zero for
            // non-shared requests, and any other negative status throws through
            // ThrowExceptionForHR.
            if( hr == StatusInvalidParameter ) return IntPtr.Zero;
            if( ( hr == StatusObjectNameNotFound ) && !shared ) return IntPtr.Zero;
            if( hr < 0 ) Marshal.ThrowExceptionForHR( hr );

            // Each later segment is opened relative to the parent handle, and the access mask
            // widens only for the last segment.
            for( int i = 1; i < apc.Length; i++ )
               {
               string ns = apc[i];
               LicenseSession.WriteLog(StringLookup.GetString(1159780450), new object[] { ns });
               gkvc.Initialize( ns, ObjCaseInsensitive, csKey, new IntPtr( -1 ) );

               if( shared && !isAdministrator )
                  {
                  hr = MemoryProtection.OpenKey( out state, ( i == apc.Length - 1 ? KeyAllAccess : KeyRead ) | opt123, gkvc.GetPointer() );
                  LicenseSession.WriteLog(StringLookup.GetString(1159780487), new object[] { hr });
                  }
               else
                  {
                  hr = MemoryProtection.CreateKey( ref state, ( i == apc.Length - 1 ? KeyAllAccess : KeyRead ) | opt123, gkvc.GetPointer(), 0, IntPtr.Zero, 0, ref creationDisposition );
                  LicenseSession.WriteLog(StringLookup.GetString(1159780522), new object[] { hr });
                  }

               // A failed segment closes its parent and returns zero. The caller must check for
               // IntPtr.Zero before using the handle.
               if( hr < 0 )
                  {
                  MemoryProtection.CloseKey( csKey );
                  return IntPtr.Zero;
                  }

               MemoryProtection.CloseKey( csKey );
               csKey = state;
               }

            return state;
            }
         finally
         {
         gkvc.Dispose();
            }
         }
      LicenseSession.WriteLog( StringLookup.GetString(1159780557) );
      return IntPtr.Zero;
      }

   /// <summary>
   /// The machine and users hives map to fixed looked-up paths, the current user maps to a
   /// looked-up prefix plus the user's SID, and any other hive gives null.
   /// </summary>
   private static string GetHivePath( RegistryHive hive )
   {
      if( !PlatformInfo.IsWindows() ) return null;

      switch( hive )
         {
         case RegistryHive.LocalMachine:
            return StringLookup.GetString(1159780103);
         case RegistryHive.Users:
            return StringLookup.GetString(1159780143);
         case RegistryHive.CurrentUser:
            return StringLookup.GetString(1159780148) + MemoryProtection.GetCurrentUserSid();
         default:
            return null;
         }
   }

   /// <summary>
   /// Logs masked values, stores the value in the resolved table, saves when the value changed, and
   /// mirrors the value into a registry value named from the key's hash code.
   /// </summary>
   internal void WriteStoredValue( LicenseComponent2 iLicenseEntry, string key, object value, AccessMode nLocation )
      {
      LicenseSession.WriteLog(StringLookup.GetString(1159780162), new object[] { iLicenseEntry, MaskKey( key ), value is string ? MaskKey( (string)value ) : value, nLocation });

      if( !CallerGuard.IsCallingAssemblyAllowed() ) 
      {
      LicenseSession.WriteLog(StringLookup.GetString(1159774425));
      return;
      }

      Hashtable hashTable;
      string ns;

      // NotSet is treated as SharedOrUser, so a caller can leave the location unspecified.
      if( nLocation == AccessMode.NotSet ) nLocation = AccessMode.SharedOrUser;

      try
         {
         LicenseSession.WriteLog(StringLookup.GetString(1159780241));
         hashTable = this.GetTable( nLocation );
         if( hashTable == null ) return;
         }
      catch( Exception e )
         {
         throw new LicensingException(StringLookup.GetString(1159774338), e, ErrorSeverity.High);
         }

      ns = iLicenseEntry == null ? key : iLicenseEntry.GetIdentifier() + StringLookup.GetString(1159769408) + key;

      // Both sides are typed object, so this compares references. An equal but distinct string
      // still counts as a change.
      if( hashTable[ns] != value )
         {
         hashTable[ns] = value;

         LicenseSession iksi = LicenseSession.GetActiveSession();

         if (!this.storageReadOnly)
         {
         // Storage is saved right away unless it is read-only, or the active session's settings
         // are both activated and allow updates.
         if (iksi == null || (!iksi.GetLicenseSettings().IsActivated() || !iksi.GetLicenseSettings().IsUpdateAllowed()))
            {
            tablesDirty = true;
            SaveIfNeeded();
            }
         }
      }

      // The mirror goes to the machine hive when the native open succeeds there, and to the
      // current user otherwise. Any failure is ignored.
      if( PlatformInfo.IsWindows() )
         {
         try
            {
            string ks = this.GetRegistryPath();
            RegistryKey rk = null;

            try
               {
               IntPtr base_key = OpenRegistryKey( RegistryHive.LocalMachine, ks, true );
               if( base_key == IntPtr.Zero )
                  {
                  base_key = OpenRegistryKey( RegistryHive.CurrentUser, ks, false );
                  if( base_key != IntPtr.Zero )
                     {
                     MemoryProtection.CloseKey( base_key );
                     rk = Registry.CurrentUser.OpenSubKey( ks, true );
                     }
                  }
               else
                  {
                  MemoryProtection.CloseKey( base_key );
                  rk = Registry.LocalMachine.OpenSubKey( ks, true );
                  }

               if( rk != null )
                  {
                  string cfi = key.GetHashCode().ToString( StringLookup.GetString(1159783295) );

                  // A null value deletes the mirrored entry. Any other value is stored as base64
                  // of its UTF-16 text.
                  if( value == null )
                     rk.DeleteValue( cfi );
                  else
                     rk.SetValue( cfi, Convert.ToBase64String( Encoding.Unicode.GetBytes( value.ToString() ) ) );
                  }
               }
            finally
               {
               if( rk != null ) rk.Close();
               }
            }
         catch
            {
            }
         }
      }

   /// <summary>
   /// A looked-up path passed through ArgumentGuard.Encode, followed by this license's instance id.
   /// </summary>
   private string GetRegistryPath()
   {
         return ArgumentGuard.Encode(StringLookup.GetString(1159780302)) + GetInstanceId();
   }

   /// <summary>
   /// Removes every cache-table key that does not start with a looked-up prefix. The keys are
   /// copied first because a Hashtable cannot be changed while it is being enumerated.
   /// </summary>
   internal void ClearCachedEntries()
      {
      CallerGuard.IsCallerFromAssembly( typeof( ActivationLicense ).Assembly );

      keyDirty = false;

      string[] keys = new string[this.GetCacheTable().Keys.Count];
      this.GetCacheTable().Keys.CopyTo( keys, 0 );

      foreach( string key in keys )
         if( !key.StartsWith( StringLookup.GetString(1159780328) ) ) this.GetCacheTable().Remove( key );
      }

   /// <summary>
   /// Looks up a product license node by name. A missing node, or one of another type, gives null.
   /// </summary>
   public LicenseDetails GetLicenseInfo( string name )
   {
      ProductLicense2 a = this.GetLicenses()[name] as ProductLicense2;
      return a == null ? null : a.GetDetails();
   }

   public LicenseDetails GetLicenseInfo()
   {
      ProductLicense2 a = this.GetLicenses().FindFirst( typeof( ProductLicense2 ), true ) as ProductLicense2;
      return a == null ? null : a.GetDetails();
   }

   public ProgressTracker GetFeatureDetails( string name )
   {
      UsageLimit a = this.GetLicenses()[name] as UsageLimit;
      return a == null ? null : a.GetUsageTracker();
   }

   public ProgressTracker GetFeatureDetails()
   {
      UsageLimit a = this.GetLicenses().FindFirst( typeof( UsageLimit ), true, true ) as UsageLimit;
      return a == null ? null : a.GetUsageTracker();
   }

   [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
   private StatusChangedHandler componentChangedHandler;

   /// <summary>
   /// One handler instance is shared by all nodes, so RemoveHandler matches what AddHandler
   /// registered. The element must implement IEventSource.
   /// </summary>
   public void TrackComponent( CollectionChangeArgs e )
      {
      IEventSource tns = e.GetElement() as IEventSource;
      if( e.GetChangeAction() == System.ComponentModel.CollectionChangeAction.Add )
      {
         if( this.componentChangedHandler == null ) this.componentChangedHandler = new StatusChangedHandler( this.OnComponentChanged );
         tns.AddHandler( this.componentChangedHandler );
         }
      else if( e.GetChangeAction() == System.ComponentModel.CollectionChangeAction.Remove )
         {
         tns.RemoveHandler( this.componentChangedHandler );
         }
      }

   /// <summary>
   /// Every bit of layers must be set in byte 0 of the code data. For example, layers 0b0101 with
   /// byte 0b0111 gives true, and with 0b0001 gives false. No alias or no data gives false.
   /// </summary>
   public bool HasFlag( LicenseFlags layers )
      {
      EnsureUnlocked();

      if( this.keyStore.GetAlias() == null || codeData == null )
         return false;

      return ( codeData[0] & (int)layers ) == (int)layers;
      }

   /// <summary>
   /// The name's position among the key store's values picks the bit. For example, index 2 tests
   /// flag value 4, and a name that is not found gives false.
   /// </summary>
   public bool HasFlagByName( string name )
      {
      EnsureUnlocked();

      int i = ((System.Collections.IList)this.keyStore.GetValues()).IndexOf( name );
      if( i == -1 ) return false;
      return this.HasFlag( (LicenseFlags)( 1 << i ) );
      }

   [EditorBrowsable( EditorBrowsableState.Never )]
   public static Stream OpenLicenseStream( ref string url )
      {
      return SecurityConfig.OpenLocalizedStream( ref url, null );
      }

   public bool IsNamedItemValid( string features )
      {
      return IsNamedItemValid(features, false);
      }
   

   /// <summary>
   /// With a single feature set the whole string is delegated to it. With several and a true, any
   /// single validated set that passes the whole string is enough. Otherwise the string is split on
   /// a looked-up separator, and each part must be satisfied by some validated set.
   /// </summary>
   public bool IsNamedItemValid( string features, bool a )
      {
      if( features == null || features.Length == 0 ) return false;

      LicenseComponent2[] lics = GetLicenses().GetAllOfType( typeof( FeatureSet ), true, true );
      if( lics == null || lics.Length == 0 ) return false;
      if( lics.Length == 1 )
         {
         return lics[0].IsValidated() && ( (FeatureSet)lics[0] ).TestFlags( features, a );
         }

      if( a )
         {
         foreach( FeatureSet f in lics )
            if( f.IsValidated() && f.TestFlags( features, true ) ) return true;

         return false;
         }

      string[] fs = features.Split( new string[] { StringLookup.GetString(1159775992) }, StringSplitOptions.RemoveEmptyEntries );


      bool[] lfs = new bool[fs.Length];
      for( int fc = 0; fc < fs.Length; fc++ )
         foreach( FeatureSet f in lics )
            if( f.IsValidated() && f.TestFlags( fs[fc], true ) )
                  {
                  lfs[fc] = true;
                  break;
                  }

      foreach( bool b in lfs )
         if( !b ) return false;

      return true;
      }

   /// <summary>
   /// An empty list trusts every type name. A looked-up catch-all entry, or an exact match of the
   /// full type name, also counts as trusted.
   /// </summary>
   internal bool IsAssemblyTrusted( string t )
   {
      return trustedAssemblies.Count == 0 ||
         trustedAssemblies.Contains(StringLookup.GetString(1159767720)) ||
         trustedAssemblies.Contains(t);
   }
   }
#pragma warning restore 1591
