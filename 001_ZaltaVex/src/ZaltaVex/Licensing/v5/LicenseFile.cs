/*
 * Loads, holds and saves a set of secure licenses together with metadata, resources, a form theme
 * and an optional template license, and re-raises change notifications from all of them as one
 * event stream. Reading accepts either plain XML or a leading byte 'X' followed by a length and a
 * symmetrically encrypted XML body; writing produces the same layout, with text output only on
 * request. Locations are either physical paths or 'isolated:'-prefixed names mapped to hashed
 * isolated-storage entries. Opening and saving can fall back from the given path to an
 * application-data copy and then to isolated storage. Update re-saves under a global lock, and
 * Remove deletes the stored copies and optionally the licenses' own storage.
 */
using System;
using System.IO;
using System.Collections;
using System.IO.IsolatedStorage;
using System.Xml;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace ZaltaVex.Licensing.v5 {
	/// <summary>
	/// Most setters call _checkReadOnly and raise a named change so listeners can track edits;
	/// SetKeyName and the two location setters skip the read-only check.
	/// </summary>
	[Serializable, ComVisible(true)]
	internal sealed class LicenseFile : IDisposable, ICloneable, IChangeable {
		/// <summary>
		/// Its length of 9 is why names are stripped with Substring(9), e.g. 'isolated:C:\a.dlx'
		/// becomes 'C:\a.dlx'.
		/// </summary>
		private const string IsolatedStorageScheme = "isolated:";

		/// <summary>
		/// Each child collection's adds and removes are re-raised as changes of 'licenses',
		/// 'resources' or 'metaValues'; license and resource additions also get the bubbling
		/// handler through _trackChild, so edits inside an item reach this file's listeners.
		/// </summary>
		public LicenseFile() {
			_licenses = new SecureLicenseCollection(this);
			_licenses.AddChangedHandler(delegate(object value, CollectionEventArgs e) {
				_raiseChanged(value, "licenses", e.GetChangedObject(), e.GetAction());
				_trackChild(e);
			});
			_metaValues = new MetaDataCollection();
			_metaValues.AddChangedHandler(new CollectionEventHandler(_onMetaValuesChanged));
			_resources = new LicenseResourceCollection();
			_resources.AddChangedHandler(new CollectionEventHandler(_onResourcesChanged));
		}

		/// <summary>
		/// Opens the exact location; any read failure surfaces as a LicensingException keyed
		/// 'FileNotFound'.
		/// </summary>
		public LicenseFile(string location) : this() {
			Open(location);
		}

		/// <summary>
		/// With autoFind, an isolated-storage or application-data copy of the same path is
		/// preferred over the path itself.
		/// </summary>
		public LicenseFile(string location, bool autoFind) : this() {
			Open(location, autoFind);
		}

		private bool _isReadOnly;
		/// <summary>
		/// Null until a handler is added, which is why every raise checks it first.
		/// </summary>
		private CollectionChangedHandler _changed;

		/// <summary>
		/// Set only while Dispose runs, so a re-entrant call made during the loop returns at once.
		/// </summary>
		private bool _disposing;
		private MetaDataCollection _metaValues;
		internal string _location;
		/// <summary>
		/// Physical path behind the isolated-storage stream, read by reflection after open or save;
		/// used to reset attributes before overwriting and to delete directly in Remove. Null when
		/// unknown.
		/// </summary>
		private string _isfLocation;
		/// <summary>
		/// Stored in the XML 'fileId' attribute; zero means none. Open compares it with the value
		/// of the file just read to set _locationState.
		/// </summary>
		private ulong _fileId;

		/// <summary>
		/// New files get a random 32-hex-digit id; _readXml replaces it with the stored id or a
		/// fresh one.
		/// </summary>
		private string _id = Guid.NewGuid().ToString("N");
		private string _keyName;
		private string _originalLocation;
		private string _suggestedSaveLocation;
		/// <summary>
		/// Bit flags; Update treats SharedFolder, or an unset value on an embedded file outside the
		/// common data path, as a request to save under the shared location.
		/// </summary>
		private SaveLocations _saveTo;
		private SecureLicenseCollection _licenses;
		/// <summary>
		/// Set by Open to Initial, Rereleased or Unknown, and by Update to Unaltered.
		/// </summary>
		private LocationState _locationState;
		private int _releaseVersion;
		private bool _autoIncrementReleaseVersion = true;
		private LicenseResourceCollection _resources;

		/// <summary>
		/// Only UpdateEmbeddedDisposition adds Embedded; Clear resets it to NotSet.
		/// </summary>
		private LocationDispositions _disposition;

		private SuperFormTheme _superFormTheme;
		private SecureLicense _templateLicense;
		/// <summary>
		/// Persisted as the 'editorState' element but, unlike _metaValues, not wired to change
		/// events.
		/// </summary>
		private MetaDataCollection _editorState = new MetaDataCollection();

		void IChangeable.AddChangedEventHandler(CollectionChangedHandler value){
			lock(this)
				_changed += value;
		}
			
		void IChangeable.RemoveChangedEventHandler(CollectionChangedHandler value){
			lock(this)
				_changed -= value;
		}			

		private void _raiseChanged(CollectionChangedArgs e){
			if(_changed != null){
				_changed(this, e);
			}
		}

		/// <summary>
		/// propertyName names the collection and obj is the item added or removed; the collection
		/// itself is pushed as the first path element.
		/// </summary>
		private void _raiseChanged(object valueWithEvents, string propertyName, object obj, CollectionChangeAction action){
			if(_changed != null){
				CollectionChangedArgs e = new CollectionChangedArgs(propertyName, this, obj, action);
				e.GetPropertyPath().Push(valueWithEvents);
				_changed(this, e);
			}
		}

		/// <summary>
		/// The file itself is pushed as the path root, so listeners can tell a direct property
		/// change from a bubbled child event.
		/// </summary>
		private void _raiseChanged(string propertyName){
			if(_changed != null){
				CollectionChangedArgs e = new CollectionChangedArgs(propertyName, this);
				e.GetPropertyPath().Push(this);
				_changed(this, e);
			}
		}
		
		private void _onResourcesChanged(object value, CollectionEventArgs e){
			_raiseChanged(value, "resources", e.GetChangedObject(), e.GetAction());
			_trackChild(e);
		}

		/// <summary>
		/// The bubble handler is created once and reused, so removal matches the same delegate that
		/// was added. Actions other than Add and Remove are ignored.
		/// </summary>
		private void _trackChild(CollectionEventArgs e){
			IChangeable child = e.GetChangedObject() as IChangeable;
			if(e.GetAction() == CollectionChangeAction.Add){
				if(_bubbleHandler == null)
					_bubbleHandler = new CollectionChangedHandler(_onChildChanged);
				child.AddChangedEventHandler(_bubbleHandler);
			} else if(e.GetAction() == CollectionChangeAction.Remove)
				child.RemoveChangedEventHandler(_bubbleHandler);
		}

		private CollectionChangedHandler _bubbleHandler;
		/// <summary>
		/// Pushes the child that raised the change, so the path reads from leaf towards this file,
		/// then re-raises the same event object.
		/// </summary>
		private void _onChildChanged(object sender, CollectionChangedArgs e){
			e.GetPropertyPath().Push(sender);
			_raiseChanged(e);
		}

		private void _onMetaValuesChanged(object value, CollectionEventArgs e){
			_raiseChanged(value, "metaValues", e.GetChangedObject(), e.GetAction());
		}

		/// <summary>
		/// The flag is reset at the end, so a later call disposes again any licenses added since.
		/// </summary>
		public void Dispose(){
			if(_disposing)
				return;
			_disposing = true;
			
			foreach(SecureLicense lic in _licenses)
				lic.Dispose();
			_licenses.Clear();
			GC.SuppressFinalize(this);
			_disposing = false;
		}

		public string GetID(){
			return _id;
		}

		/// <summary>
		/// Read-only files reject the change; assigning the same id raises nothing.
		/// </summary>
		public void SetID(string id){
			_checkReadOnly();
			
			if(_id != id){
				_id = id;
				
				_raiseChanged("id");
			}
		}

		/// <summary>
		/// Tests only the Embedded bit, whereas GetDisplayLocation requires the disposition to be
		/// exactly Embedded.
		/// </summary>
		public bool IsEmbedded(){
			return (_disposition & LocationDispositions.Embedded) != 0;
		}

		public MetaDataCollection GetMetaValues(){ return _metaValues; }
		public MetaDataCollection GetEditorState(){ return _editorState; }

		public string GetLocation(){ return _location; }
			
		public string GetKeyName(){ return _keyName; }
		
		public void SetKeyName(string keyName){
			if(keyName == _keyName) return;
			
			_keyName = keyName;
			
			_raiseChanged("keyName");
		}

		/// <summary>
		/// Order matters: an unsaved file reports 'Unsaved' even when embedded; only a saved file
		/// whose disposition is exactly Embedded shows the new-file caption; otherwise the stored
		/// path or isolated name is returned.
		/// </summary>
		public string GetDisplayLocation(){
			if(_location == null)
				return Strings.GetString("Unsaved");
			if(_disposition == LocationDispositions.Embedded)
				return Strings.GetString("NewLicenseFile");
			return _location;
		}

		public string GetOriginalLocation(){
			return _originalLocation;
		}
		
		/// <summary>
		/// Records where the file lived before a fallback save moved it; Remove uses it to delete
		/// that copy too.
		/// </summary>
		public void SetOriginalLocation(string value){
			if(_originalLocation != value){
				_originalLocation = value;
				
				_raiseChanged("originalLocation");
			}
		}

		public string GetSuggestedSaveLocation(){
			return _suggestedSaveLocation;
		}
			
		/// <summary>
		/// Used by Update as the target when the file must move to the shared location.
		/// </summary>
		public void SetSuggestedSaveLocation(string value){
			if(_suggestedSaveLocation != value){
				_suggestedSaveLocation = value;
				
				_raiseChanged("suggestedSaveLocation");
			}
		}

		public SaveLocations GetSaveTo(){ return _saveTo; }
		
		public void SetSaveTo(SaveLocations value){
			_checkReadOnly();
			
			if(_saveTo != value){
				_saveTo = value;
				
				_raiseChanged("saveTo");
			}
		} 

		public SecureLicenseCollection GetLicenses(){ return _licenses; }

		public SecureLicenseCollection GetLicenseCollection(){ return GetLicenses(); }

		public LocationState GetLocationState(){ return _locationState; }
			
		public int GetReleaseVersion(){ return _releaseVersion; }
		
		public void SetReleaseVersion(int value){
			_checkReadOnly();
			if(_releaseVersion != value){
				_releaseVersion = value;
			
				_raiseChanged("releaseVersion");
			}
		}

		public bool GetAutoIncrementReleaseVersion(){ return _autoIncrementReleaseVersion; }
			
		public void SetAutoIncrementReleaseVersion(bool value){
			_checkReadOnly();
			
			if(_autoIncrementReleaseVersion != value){
				_autoIncrementReleaseVersion = value;
				
				_raiseChanged("autoIncrementReleaseVersion");
			}
		}

		public LicenseResourceCollection GetResources(){ return _resources; }

		public LocationDispositions GetDisposition(){ return _disposition; }

		/// <summary>
		/// Lazily installs a default theme without raising a change, so callers never receive null.
		/// </summary>
		public SuperFormTheme GetSuperFormTheme(){
			if(_superFormTheme == null)
				_setSuperFormTheme(null);
			return _superFormTheme;
		}
		
		/// <summary>
		/// Compares by reference, so an equal but distinct theme is still swapped in and raises
		/// 'superFormTheme'; null installs a fresh default.
		/// </summary>
		public void SetSuperFormTheme(SuperFormTheme value){
			_checkReadOnly();
			
			if((object)_superFormTheme != (object)value){
				_setSuperFormTheme(value);
				
				_raiseChanged("superFormTheme");
			}
		}
		
		/// <summary>
		/// Moves the change subscription from the old theme to the new one; removing with a new
		/// delegate works because delegates with the same target and method compare equal.
		/// </summary>
		private void _setSuperFormTheme(SuperFormTheme value){
			if(value == null)
				value = new SuperFormTheme(SuperFormTheme.DefaultTheme);
			
			if(_superFormTheme != null)
				_superFormTheme.RemoveChangedEventHandler(new CollectionChangedHandler(_onSuperFormThemeChanged));
			_superFormTheme = value;
			
			_superFormTheme.AddChangedEventHandler(new CollectionChangedHandler(_onSuperFormThemeChanged));			
		}
		
		/// <summary>
		/// The name 'superFormTheme' is applied only when the theme did not set a friendly name
		/// itself.
		/// </summary>
		private void _onSuperFormThemeChanged(object sender, CollectionChangedArgs e){
			e.GetPropertyPath().Push(sender);
			if(e.GetFriendlyPropertyName() == null)
				e.SetFriendlyPropertyName("superFormTheme");
			_raiseChanged(e);
		}	

		public SecureLicense GetTemplateLicense(){ return _templateLicense; }
		
		/// <summary>
		/// The new license is flagged as a template, pointed back at this file and subscribed to;
		/// the previous template is unsubscribed but keeps its template flag.
		/// </summary>
		public void SetTemplateLicense(SecureLicense value){
			_checkReadOnly();
			
			if((object)_templateLicense != (object)value){
				if(_templateLicense != null)
					((IChangeable)_templateLicense).RemoveChangedEventHandler(new CollectionChangedHandler(_onTemplateLicenseChanged));
				_templateLicense = value;
				if(value != null)
					value.SetIsTemplate(true);
				if(_templateLicense != null){
					_templateLicense._licenseFile = this;
					((IChangeable)_templateLicense).AddChangedEventHandler(new CollectionChangedHandler(_onTemplateLicenseChanged));
				}
				
				_raiseChanged("templateLicense");
			}
		}
		
		private void _onTemplateLicenseChanged(object sender, CollectionChangedArgs e){
			e.GetPropertyPath().Push(sender);
			_raiseChanged(e);
		}	

		public void MakeReadOnly(){ _isReadOnly = true; }

		/// <summary>
		/// Only ever adds the Embedded bit, and only when the assembly context reports embedding.
		/// </summary>
		internal void UpdateEmbeddedDisposition(){
			if(AssemblyContext.IsEmbedded())
				_disposition |= LocationDispositions.Embedded;
		}

		/// <summary>
		/// Once MakeReadOnly has been called this always throws; nothing clears the flag.
		/// </summary>
		private void _checkReadOnly(){
			if(_isReadOnly)
				throw new LicensingException("ObjectReadOnly", new object[]{"setting property"});
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ICollection FindLicenses(string releaseType){
			ArrayList arr = new ArrayList();
			foreach(SecureLicense lic in _licenses)
				if(lic.IsReleaseType(releaseType))
					arr.Add(lic);
			return arr;
		}

		/// <summary>
		/// Resets content and location but keeps the id, key name, resources, theme and template;
		/// Open(Stream) relies on it before reading.
		/// </summary>
		public void Clear(){
			_metaValues.Clear();
			_licenses.Clear();
			
			_location = null;
			_saveTo = SaveLocations.NotSet;
			_releaseVersion = 0;
			_disposition = LocationDispositions.NotSet;
		}

		/// <summary>
		/// Lookup order with autoFind: an isolated-storage entry keyed by the full path, then the
		/// application-data copy named by _getAppDataLocation, then the path itself. Failures of
		/// the first two are swallowed so the next candidate is tried; an 'isolated:' location
		/// skips the search.
		/// </summary>
		public void Open(string location, bool autoFind){
			if(location == null)
				throw new ArgumentNullException("location");

			if(autoFind && !location.StartsWith(IsolatedStorageScheme)){
				// Relative paths are made absolute so the isolated-storage hash and the
				// application-data name match those computed at save time.
				location = Path.GetFullPath(location);
				
				if(_isIsolatedStoragePath(location)){
					try{
						Open(IsolatedStorageScheme + location);
						return;
					}catch{}
				}
				
				// A path already inside the application-data folder is its own fallback, so that
				// lookup is skipped.
				if(!_isInAppData(location)){
					string appDataLocation = _getAppDataLocation(location);
					if(File.Exists(appDataLocation)){
						try{
							Open(appDataLocation);
							return;
						}catch{}
					}
				}
			}
			
			Open(location);
		}

		/// <summary>
		/// The location is recorded only after a successful parse. Every failure is wrapped as
		/// 'FileNotFound', keeping the inner severity when the cause was already a
		/// LicensingException.
		/// </summary>
		public void Open(string location){
			if(location == null)
				throw new ArgumentNullException("location");

			try{
				if(location.StartsWith(IsolatedStorageScheme)){
					if(Toolbox.IsVirtualized())
						throw new LicensingException("CannotUseIsolatedStorageInVirtualizedApplication");
					
					IsolatedStorageFileStream iss = null;
					try{
						// The name after the 9-character prefix is hashed into the entry name;
						// e.g. 'isolated:C:\Data\a.dlx' opens the entry named by the hash of the
						// full form of 'c:\data\a.dlx'.
						string pathName = _getIsolatedStoragePathName(location.Substring(9));
						IsolatedStorageFile isf = _getIsolatedStorageFile();
						iss = new IsolatedStorageFileStream(pathName, FileMode.Open, FileAccess.Read, isf);
						Open(iss);
						_location = location;
						_isfLocation = null;
						
						try{
							// Reads the stream's non-public full-path field by reflection; if the
							// runtime lacks it, the failure is ignored and _isfLocation stays
							// null.
							string returnValue = iss.GetType().InvokeMember("m_FullPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField, null, iss, new object[0]) as string;
							if(returnValue != null)
								_isfLocation = returnValue;
						}catch{}
					}finally{
						if(iss != null)
							iss.Close();
					}
				} else {
					FileStream fs = new FileStream(location, FileMode.Open, FileAccess.Read);
					try{
						Open(fs);
					}finally{
						fs.Close();
					}
					
					_location = Path.GetFullPath(location);
				}
			}catch(Exception e){
				LicensingException le = e as LicensingException;
				if(le != null)
					throw new LicensingException("FileNotFound", e, le.GetSeverity(), new object[0]);
				else
					throw new LicensingException("FileNotFound", e);
			}
		}

		/// <summary>
		/// Accepts a leading 'X' byte, a 4-byte length in the platform's byte order and an
		/// encrypted body, or plain text skipped up to the first '&lt;'. Existing content is
		/// cleared first, and afterwards the stream's file id decides _locationState.
		/// </summary>
		public void Open(Stream reader){
			if(reader == null)
				throw new ArgumentNullException("reader");

			Clear();

			XmlTextReader xmlReader;
			int num = reader.ReadByte();
			if(num == 'X'){
				byte[] lenBytes = new byte[4];
				reader.Read(lenBytes, 0, lenBytes.Length);
				int encryptedLength = BitConverter.ToInt32(lenBytes, 0);
				// Negative lengths, and on seekable streams lengths beyond the remaining bytes,
				// are rejected before allocating; e.g. 100 bytes left and a stored length of 4096
				// throws InvalidDataException.
				if(encryptedLength < 0 || (reader.CanSeek && encryptedLength > reader.Length - reader.Position))
					throw new InvalidDataException();
				byte[] encryptedBytes = new byte[encryptedLength];
				reader.Read(encryptedBytes, 0, encryptedBytes.Length);
				SymmetricAlgorithm algorithm = Toolbox.CreateSymmetricAlgorithm(false);
				try{
					algorithm.IV = new byte[16];
					algorithm.Key = new byte[32];
					// The IV comes from the first 16 bytes of the key material and the key from
					// the next 32, so the material must hold at least 48 bytes; Save uses the
					// identical split.
					Buffer.BlockCopy(KeyMaterial.LicenseFileKey, 0, algorithm.IV, 0, algorithm.IV.Length);
					Buffer.BlockCopy(KeyMaterial.LicenseFileKey, algorithm.IV.Length, algorithm.Key, 0, algorithm.Key.Length);
					encryptedBytes = algorithm.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
				}finally{
					if(algorithm != null) ((IDisposable)algorithm).Dispose();
				}
				xmlReader = new XmlTextReader(new MemoryStream(encryptedBytes, 0, encryptedBytes.Length, false, false));
			}else{
				// Skips any leading bytes such as a byte-order mark; the seek back by one needs a
				// seekable stream and lets the XML reader see the '<' again.
				while(num != '<' && num != -1)
					num = reader.ReadByte();
				reader.Seek(-1L, SeekOrigin.Current);
				
				xmlReader = new XmlTextReader(reader);
			}
			// A null resolver stops the reader from fetching external DTDs or entities named in
			// the document.
			xmlReader.XmlResolver = null;
			_readXml(xmlReader);
			
			// Equal ids give Initial, different ids give Rereleased, and no stored id gives
			// Unknown; streams that are not files yield 0, so a stored id then reads as
			// Rereleased.
			ulong fileId = _getFileId(reader);
			if(_fileId != 0)
				_locationState = _fileId == fileId ? LocationState.Initial : LocationState.Rereleased;
			else
				_locationState = LocationState.Unknown;
		}

		/// <summary>
		/// A null location means the current one, and names without any dot get '.dlx', even where
		/// the dot sits in a folder name. On a disk failure with autoFallback, the save is retried
		/// once at the application-data location and, if that fails or the path is already there,
		/// under the 'isolated:' form of the path. The recursive calls pass autoFallback false, so
		/// the chain cannot loop.
		/// </summary>
		internal void Save(string location, bool autoFallback, LicenseCodec codec, bool allowHidden, bool isDistributable){
			ReportingAgent agent;
			bool isCurrentLocation = false;
			// isCurrentLocation compares without case; it decides whether the previously hidden
			// isolated-storage file gets its attributes reset.
			if(location == null){
				if(_location != null && _location.Length > 0){
					location = _location;
					isCurrentLocation = true;
				}else
					throw new ArgumentNullException("location");
			}else
				isCurrentLocation = String.Compare(location, _location, true) == 0;

			// by default, license files are saved with the ".dlx" extension
			if(location.IndexOf('.') == -1)
				location = Path.ChangeExtension(location, ".dlx");
			
			if(!location.StartsWith(IsolatedStorageScheme))
				location = Path.GetFullPath(location);
						
			// Re-saving a read-only file to its own location is refused unless the save is
			// distributable, as Update's saves are.
			if(_location != null && String.Compare(location, _location) == 0 && !isDistributable && _isReadOnly)
				throw new LicensingException("LicenseFileClosedForMoreLicenses");
			
			ReportingAgent.WriteIf(true, "LicenseFile: Saving file, Location = {0}", new object[]{location});
			if(location.StartsWith(IsolatedStorageScheme)){
				if(Toolbox.IsVirtualized())
					throw new LicensingException("CannotUseIsolatedStorageInVirtualizedApplication");
				
				IsolatedStorageFileStream iss = null;
				try{
					// The directory and the entry are separate hashes: the directory from the
					// path's folder, the entry from the whole lowercased path.
					string pathName = _getIsolatedStoragePathName(location.Substring(9));
					IsolatedStorageFile isf = _getIsolatedStorageFile();
					try{
						// A hidden file from an earlier save carries ReadOnly and System
						// attributes, which would block opening it for write, so they are reset
						// first.
						if(isCurrentLocation && _isfLocation != null && allowHidden)
							File.SetAttributes(_isfLocation, FileAttributes.Normal);
						isf.CreateDirectory(_getIsolatedStorageDirName(Path.GetDirectoryName(location.Substring(9))));
						
						try{
							// A denied open is retried once after 15 seconds; a second denial
							// propagates to the caller.
							iss = new IsolatedStorageFileStream(pathName, FileMode.OpenOrCreate, FileAccess.Write, isf);
						}catch(UnauthorizedAccessException){
							System.Threading.Thread.Sleep(TimeSpan.FromSeconds(15));
							iss = new IsolatedStorageFileStream(pathName, FileMode.OpenOrCreate, FileAccess.Write, isf);
						}
						Save(iss, false, isDistributable, codec);
						_isfLocation = null;
						try{
							string returnValue = iss.GetType().InvokeMember("m_FullPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField, null, iss, new object[0]) as string;
							if(returnValue != null){
								_isfLocation = returnValue;
								// With allowHidden the backing file is marked ReadOnly and System;
								// failure to find or mark it is only reported.
								if(allowHidden)
									File.SetAttributes(returnValue, FileAttributes.ReadOnly | FileAttributes.System);
							}
						}catch(Exception gee){
							agent = ReportingAgent.GetCurrent();
							if(agent != null && agent.GetSettings().IsReportingEnabled())
								agent.ReportException("LicenseFile: Exception trying to save to appdata directory", this, gee, ErrorSeverity.Low, new object[0]);
						}
					}finally{
						if(isf != null)
							((IDisposable)isf).Dispose();
					}
					
					_location = location;
				}finally{
					if(iss != null) iss.Close();
				}
			} else {
				try{
					location = Path.GetFullPath(location);

					// The exception thrown here is caught below and, with autoFallback, sends the
					// save to application data or isolated storage.
					if(!_allowPhysical(location))
						throw new Exception("PhysicalDisallowed");
					
					// Unset ReadOnly attribute
					if(File.Exists(location))
						File.SetAttributes(location, FileAttributes.Normal);

					string directoryName = Path.GetDirectoryName(location);
					// Only newly created directories are passed to MakeSureNotEncrypted; existing
					// ones are left as they are.
					if(!Directory.Exists(directoryName)){
						Directory.CreateDirectory(directoryName);
						
						//makes sure the directory is not encrypted
						Toolbox.MakeSureNotEncrypted(directoryName);
					}
					
					// OpenOrCreate does not truncate, so the stream Save trims or overwrites any
					// tail left by an older, longer file.
					FileStream fs = new FileStream(location, FileMode.OpenOrCreate, FileAccess.Write);
					try{
						Save(fs, false, isDistributable, codec);

						// Hidden marking is best effort: failures are reported and the save still
						// counts as done.
						if(allowHidden){
							try{
								Toolbox.MakeSureNotEncrypted(location);
								File.SetAttributes(location, FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);
							}catch(Exception gee){
								agent = ReportingAgent.GetCurrent();
								if(agent != null && agent.GetSettings().IsReportingEnabled())
									agent.ReportException("LicenseFile: Exception trying to save to appdata directory", this, gee, ErrorSeverity.Low, new object[0]);
							}
						}
					}finally{
						fs.Close();
					}

					_location = Path.GetFullPath(location);
				}catch(Exception ex){
					agent = ReportingAgent.GetCurrent();
					if(agent != null && agent.GetSettings().IsReportingEnabled())
						agent.ReportException("LicenseFile: Exception trying to save to appdata directory", this, ex, ErrorSeverity.Low, new object[0]);
						
					// Without autoFallback the original exception is rethrown unchanged.
					if(autoFallback){
						try{
							// The physical path becomes the original location only if a file
							// exists there, so Remove can later delete it as well.
							if(!_isInAppData(location)){
								if(File.Exists(location))
									_originalLocation = location;
								
								_makesureappdirexists();
								Save(_getAppDataLocation(location), false, codec, allowHidden, isDistributable);
								return;
							}
						}catch(Exception gee){
							agent = ReportingAgent.GetCurrent();
							if(agent != null && agent.GetSettings().IsReportingEnabled())
								agent.ReportException("LicenseFile: Exception trying to save to appdata directory", this, gee, ErrorSeverity.Normal, new object[0]);
						}
						// Reached when the path is already in application data or the
						// application-data save failed; the isolated-storage save has no further
						// fallback, so its failures propagate.
						if(location != null && location.Length > 0 && !location.StartsWith(IsolatedStorageScheme) && File.Exists(location))
							_originalLocation = location;
						Save(IsolatedStorageScheme + location, false, codec, allowHidden, isDistributable);
					}else
						throw;
				}
			}
			
			ReportingAgent.WriteIf(false, "LicenseFile: End save method", new object[0]);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Save(string location, bool autoFallback, LicenseCodec codec){
			Save(location, autoFallback, codec, false, false);
		}

		public void Save(Stream outputStream, bool forceText){
			Save(outputStream, forceText, false, LicenseCodec.Default);
		}

		/// <summary>
		/// With forceText the XML is written as UTF-8 without a BOM; otherwise 'X', the 4-byte
		/// ciphertext length and the ciphertext follow. Either way the stream is then cut at the
		/// current position or, if it cannot be resized, the stale tail is overwritten with zeros
		/// for text or random bytes for the encrypted form.
		/// </summary>
		private void Save(Stream outputStream, bool forceText, bool computeFileId, LicenseCodec codec){
			if(computeFileId)
				_fileId = _getFileId(outputStream);
			
			string xml = getXml(codec);
			if(forceText){
				StreamWriter sw = new StreamWriter(outputStream, new UTF8Encoding(false));

				sw.Write(xml);
				sw.Flush();
				// E.g. an older file of 2000 bytes overwritten with 1500 leaves 500 stale bytes;
				// SetLength(1500) removes them.
				if(outputStream.Length - outputStream.Position > 0){
					try{
						outputStream.SetLength(outputStream.Position);
					}catch{
						byte[] junkBytes = new byte[outputStream.Length - outputStream.Position];
						outputStream.Write(junkBytes, 0, junkBytes.Length);
						sw.Close();
					}
				}
			}else{
				outputStream.WriteByte((byte)'X');

				byte[] stringBytes = System.Text.Encoding.UTF8.GetBytes(xml);
				byte[] encryptedBytes;

				SymmetricAlgorithm algorithm = Toolbox.CreateSymmetricAlgorithm(false);
				try{
					algorithm.IV = new byte[16];
					algorithm.Key = new byte[32];
					Buffer.BlockCopy(KeyMaterial.LicenseFileKey, 0, algorithm.IV, 0, algorithm.IV.Length);
					Buffer.BlockCopy(KeyMaterial.LicenseFileKey, algorithm.IV.Length, algorithm.Key, 0, algorithm.Key.Length);
					encryptedBytes = algorithm.CreateEncryptor().TransformFinalBlock(stringBytes, 0, stringBytes.Length);
				}finally{
					if(algorithm != null) ((IDisposable)algorithm).Dispose();
				}
				
				// The plaintext byte copy is zeroed once encrypted; the xml string itself stays in
				// memory.
				Array.Clear(stringBytes, 0, stringBytes.Length);
				
				// write the length of the encrypted string
				byte[] stringLength = BitConverter.GetBytes(encryptedBytes.Length);
				outputStream.Write(stringLength, 0, stringLength.Length);
				
				outputStream.Write(encryptedBytes, 0, encryptedBytes.Length);

				if(outputStream.Length - outputStream.Position > 0){
					try{
						outputStream.SetLength(outputStream.Position);
					}catch{
						byte[] junkBytes = new byte[outputStream.Length - outputStream.Position];
						// Open reads only the declared length, so this filler is ignored when the
						// file is read back.
						new Random().NextBytes(junkBytes);
						outputStream.Write(junkBytes, 0, junkBytes.Length);
					}
				}
			}
		}

		public void Save(Stream outputStream){
			Save(outputStream, false);
		}

		/// <summary>
		/// Returns a value from the file system's retrieval-pointer query for the file behind the
		/// stream, or 0 when the stream is not a FileStream, no handle is found, or the query
		/// fails. When the first query reports end of file, the second attempt pads a writable file
		/// to 1024 bytes with random data and asks again.
		/// </summary>
		private static ulong _getFileId(Stream fs){
			const uint FSCTL_GET_RETRIEVAL_POINTERS = 0x00090073;
			const uint STATUS_END_OF_FILE = 0xC0000011;
			try{
				FileStream fs2 = fs as FileStream;
				if(fs2 != null){
					for(int attempt = 0;attempt < 2;attempt++){
						if(attempt == 1){
							long pos = fs.Position;
							// E.g. a 300-byte file gets 724 random bytes appended and its position
							// restored; files of 1024 bytes or more, or read-only streams, are
							// queried again unchanged.
							long extra = 1024 - fs.Length;
							if(extra > 0 && fs.CanWrite){
								byte[] extraBytes = new byte[extra];
								new Random().NextBytes(extraBytes);
								fs2.Seek(0, SeekOrigin.End);
								fs2.Write(extraBytes, 0, extraBytes.Length);
								fs2.Seek(pos, SeekOrigin.Begin);
							}
						}
						
						fs2.Flush();
						byte[] ioStatus = new byte[16];
						byte[] startingVcn = new byte[8];
						ulong[] data = new ulong[16];
						uint status = 0;
						IntPtr fileHandle = IntPtr.Zero;
						
						// Isolated-storage streams wrap an inner FileStream reached through a
						// non-public field; if that field is absent the handle stays zero and no
						// query is made.
						IsolatedStorageFileStream iss = fs2 as IsolatedStorageFileStream;
						if(iss != null){
							FieldInfo fi = iss.GetType().GetField("m_OSFileHandle", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
							if(fi != null){
								FileStream fs3 = fi.GetValue(iss) as FileStream;
								if(fs3 != null)
									fileHandle = fs3.Handle;
							}
						}else
							fileHandle = fs2.Handle;
						
						if(fileHandle != IntPtr.Zero)
							status = NativeFunctions.NtFsControlFile(fileHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ioStatus, FSCTL_GET_RETRIEVAL_POINTERS, startingVcn, (uint)startingVcn.Length, data, (uint)(data.Length * 8));
						
						// Any status other than end of file ends the loop: success returns the
						// fourth 64-bit word of the output buffer and failure returns 0. A zero
						// handle leaves status 0 and the buffer empty, so 0 comes back then too.
						if(status != STATUS_END_OF_FILE){
							if(status == 0)
								return data[3];
							return 0;
						}
					}
				}
			}catch{}
			return 0;
		}

		public void Save(string location){
			Save(location, false, LicenseCodec.Default);
		}

		/// <summary>
		/// Re-saves to the current location; throws ArgumentNullException if the file was never
		/// opened or saved.
		/// </summary>
		public void Save(){
			Save((string)null);
		}
		
		/// <summary>
		/// Re-saves in place, falling back to application data or isolated storage on failure when
		/// autoFallback is set.
		/// </summary>
		public void Save(bool autoFallback){
			Save(null, autoFallback, LicenseCodec.Default);
		}

		/// <summary>
		/// The current file is deleted whenever it has a location and its name passes
		/// _allowPhysical; deleteFile only decides whether the copy at the original location is
		/// opened and removed too, recursively with the same flags.
		/// </summary>
		public void Remove(bool deleteFile, bool removeLicenses){
			string location = _location;
			
			if(location == null)
				return;
			
			if(_allowPhysical(location)){
				if(location.StartsWith(IsolatedStorageScheme)){
					if(!Toolbox.IsVirtualized()){
						FileAccessScope isg = new FileAccessScope();
						try{
							// The known backing file is deleted directly after its hidden
							// attributes are cleared; otherwise the entry is deleted through the
							// store by directory hash combined with entry hash.
							if(_isfLocation != null && File.Exists(_isfLocation)){
								Toolbox.MakeSureNotEncrypted(_isfLocation);

								File.SetAttributes(_isfLocation, FileAttributes.Normal);
								File.Delete(_isfLocation);
							} else {
								string pathName = _getIsolatedStoragePathName(location.Substring(9));
								IsolatedStorageFile isf = _getIsolatedStorageFile();
								try{
									isf.DeleteFile(Path.Combine(_getIsolatedStorageDirName(Path.GetDirectoryName(location.Substring(9))), pathName));
								}finally{
									if(isf != null)
										((IDisposable)isf).Dispose();
								}
							}
						}finally{
							((IDisposable)isg).Dispose();
						}
					}
				} else {
					FileAccessScope allowFile = new FileAccessScope();
					try{
						if(File.Exists(location)){
							// Unset ReadOnly attribute so file can be deleted
							Toolbox.MakeSureNotEncrypted(location);
							File.SetAttributes(location, FileAttributes.Normal);
						}
						File.Delete(location);
					}finally{
						if(allowFile != null)
							((IDisposable)allowFile).Dispose();
					}
				}
			}
			
			if(removeLicenses){
				foreach(SecureLicense lic in _licenses)
					lic.RemoveFromStorage(false);
			}

			if(deleteFile && _originalLocation != null){
				// Also remove file at the original location
				try{
					// autoFind lets this pick up a relocated copy of the original file; a missing
					// file is tolerated, and any other licensing error propagates.
					LicenseFile lf = new LicenseFile(_originalLocation, true);
					if(lf != null)
						lf.Remove(true, removeLicenses);
				}catch(LicensingException ex){
					if(ex.GetExceptionKey() != "FileNotFound") throw;
				}
			}
		}

		/// <summary>
		/// The parameterless form uses the full codec, whereas the Save overloads default to
		/// LicenseCodec.Default.
		/// </summary>
		public string getXml(){ return getXml(LicenseCodec.Full); }
			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string getXml(LicenseCodec codec){
			MemoryStream ms = new MemoryStream(1024);
			string ret;
			try{
				XmlTextWriter writer = new XmlTextWriter(ms, new UTF8Encoding(false));
				writer.WriteStartDocument();
				writer.Indentation = 1;
				writer.IndentChar = '\t';
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.WriteStartElement("licenses");
				writer.WriteAttributeString("id", _id);
				if(_keyName != null)
					writer.WriteAttributeString("keyName", _keyName);
				if(_saveTo != 0)
					writer.WriteAttributeString("saveTo", ((int)_saveTo).ToString());
				if(_releaseVersion != 0)
					writer.WriteAttributeString("releaseVersion", _releaseVersion.ToString());
				if(!_autoIncrementReleaseVersion)
					writer.WriteAttributeString("autoIncrementReleaseVersion", "false");
				if(_fileId != 0)
					writer.WriteAttributeString("fileId", DataEncoding.Encode(BitConverter.GetBytes(_fileId), null, 9, 0, 8, true));
				if(_originalLocation != null)
					writer.WriteAttributeString("originalLocation", _originalLocation);
				if(_suggestedSaveLocation != null)
					writer.WriteAttributeString("suggestedSaveLocation", _suggestedSaveLocation);

				foreach(SecureLicense lic in _licenses){
					if(!lic.writeXML(writer, LicenseCodec.Default, null)){
						throw new LicensingException("CannotWriteSuperLicense", null, ErrorSeverity.Normal, new object[]{lic});
					}
				}
				_metaValues.WriteXml(writer, "metaValues");
				_editorState.WriteXml(writer, "editorState");
				if(_superFormTheme != null)
					_superFormTheme.Write(writer, codec);
				_resources.Write(writer, codec);
				if(_templateLicense != null){
					writer.WriteStartElement("template");
					_templateLicense.writeXML(writer, LicenseCodec.Default, null);
					writer.WriteEndElement();
				}
				
				writer.Close();
				// The writer must be closed first so all buffered output reaches the memory stream
				// before its bytes are decoded.
				ret = System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}finally{
				ms.Dispose();
			}
			return ret;
		}

		/// <summary>
		/// Parses the string as an element fragment, so no XML declaration is needed; unlike Open
		/// it does not call Clear, so location and disposition are left untouched.
		/// </summary>
		public void LoadXml(string xml){
			System.Xml.XmlTextReader xmlTextReader = new XmlTextReader(xml, XmlNodeType.Element, null);
			xmlTextReader.XmlResolver = null;
			_readXml(xmlTextReader);
			xmlTextReader.Close();
		}

		/// <summary>
		/// Replaces content from a 'licenses' root (attributes, then child elements) or from a
		/// single 'lic' element. Missing attributes fall back to defaults, unknown elements are
		/// skipped, and the key name defaults to that of the first license.
		/// </summary>
		private void _readXml(XmlReader xmlTextReader){
			_licenses.Clear();
			_metaValues.Clear();
			_resources.Clear();
			if(_superFormTheme != null){
				_superFormTheme.RemoveChangedEventHandler(new CollectionChangedHandler(_onChildChanged));
				_superFormTheme = null;
			}
			
			_checkReadOnly();

			xmlTextReader.MoveToContent();
			if(xmlTextReader.EOF)
				return;

			if(xmlTextReader.Name == "licenses") {
				_id = xmlTextReader.GetAttribute("id");
				if(_id == null)
					_id = Guid.NewGuid().ToString("N");
				
				_keyName = xmlTextReader.GetAttribute("keyName");
				
				string temp = xmlTextReader.GetAttribute("saveTo");
				if(temp != null)
					_saveTo = (SaveLocations)Toolbox.ParseInt(temp);
				else
					_saveTo = SaveLocations.NotSet;
				
				temp = xmlTextReader.GetAttribute("fileId");
				if(temp != null)
					_fileId = BitConverter.ToUInt64(DataEncoding.Decode(temp, null, 9), 0);
				else
					_fileId = 0;
				
				temp = xmlTextReader.GetAttribute("releaseVersion");
				if(temp != null)
					_releaseVersion = Toolbox.ParseInt(temp);
				else
					_releaseVersion = 0;
				
				// Any value other than the exact string 'false', including a missing attribute,
				// means true.
				_autoIncrementReleaseVersion = xmlTextReader.GetAttribute("autoIncrementReleaseVersion") != "false";
				
				_originalLocation = xmlTextReader.GetAttribute("originalLocation");
				_suggestedSaveLocation = xmlTextReader.GetAttribute("suggestedSaveLocation");

				xmlTextReader.Read();
				// Each child reader is expected to consume its element; the first node that is not
				// a start element, normally the closing 'licenses' tag, ends the loop.
				while(!xmlTextReader.EOF){
					xmlTextReader.MoveToContent();
					if(xmlTextReader.IsStartElement()){
						switch(xmlTextReader.Name){
							case "lic":
								SecureLicense license = new SecureLicense();
								license._licenseFile = this;
								license.Read(xmlTextReader, null);
								_licenses.AddInternal(license);
								break;
							case "metaValues":
								_metaValues.ReadXml(xmlTextReader);
								break;
							case "editorState":
								_editorState.ReadXml(xmlTextReader);
								break;
							case "resources":
								_resources.Read(xmlTextReader);
								break;
							case "superFormTheme":
								SuperFormTheme sfTheme = new SuperFormTheme();
								sfTheme.Initialize(xmlTextReader);
								// Invalid themes are dropped, which leaves the lazy default from
								// GetSuperFormTheme.
								if(sfTheme.IsValid()){
									_superFormTheme = sfTheme;
									_superFormTheme.AddChangedEventHandler(new CollectionChangedHandler(_onChildChanged));
								}
								break;
							case "template":
								// Steps into the template element; any child other than 'lic'
								// leaves the template unset.
								xmlTextReader.Read();
								if(xmlTextReader.IsStartElement("lic")){
									SecureLicense tempLicense = new SecureLicense();
									tempLicense._licenseFile = this;
									tempLicense.Read(xmlTextReader, new byte[32]);
									_templateLicense = tempLicense;
									_templateLicense._licenseFile = this;
								}
								break;
							default:
								xmlTextReader.Skip();
								break;
						}
					} else {
						xmlTextReader.Read();
						break;
					}
				}
			} else if(xmlTextReader.Name == "lic") {
				SecureLicense license = new SecureLicense();
				license.Read(xmlTextReader, null);
				_licenses.AddInternal(license);
			}
			
			if(_keyName == null && GetLicenses().Count > 0)
				_keyName = GetLicenses()[0].GetKeyName();
		}

		/// <summary>
		/// The reporting agent inspects each license first; the file is then re-saved with
		/// fallback, as distributable, and marked hidden only outside restricted environments. The
		/// global lock keeps concurrent updates from interleaving their saves.
		/// </summary>
		internal void Update(ReportingAgent reportingAgent, bool allowHidden){
			ReportingAgent.WriteIf(true, "LicenseFile: Begin update", new object[0]);
			
			lock(Global.LockObj){
				if(reportingAgent != null){
					foreach(SecureLicense lic in _licenses){
						reportingAgent.AnalyzeLicense(lic);
					}
				}
				
				bool locIsSpecial = (_saveTo & SaveLocations.SharedFolder) != 0;
				// An embedded file with no save target that lives outside the common data path is
				// also moved, e.g. one opened from an application folder.
				if(!locIsSpecial && _saveTo == 0 && _location != null && IsEmbedded() && !_location.StartsWith(SharedFolders.GetCommonDataPath(), StringComparison.InvariantCultureIgnoreCase))
					locIsSpecial = true;
				
				if(locIsSpecial){
					string saveLoc = _suggestedSaveLocation;

					// The default target is the common data path plus the current file name
					// without its extension, or a new GUID for an unsaved file; e.g.
					// 'C:\App\keys.lic' becomes 'keys.dlx' there.
					if(saveLoc == null)
						saveLoc = Path.Combine(SharedFolders.GetCommonDataPath(), _location != null ? Path.GetFileNameWithoutExtension(_location) : Guid.NewGuid().ToString("N"));
					
					if(Path.GetExtension(saveLoc) != ".dlx")
						saveLoc = saveLoc + ".dlx";
					// The first move records where the file came from; later moves keep that first
					// value.
					if(_originalLocation == null)
						_originalLocation = _location;
					Save(saveLoc, true, LicenseCodec.Default, !Toolbox.IsRestrictedEnvironment() && allowHidden, true);
				} else if(_location != null)
					Save(_location, true, LicenseCodec.Default, !Toolbox.IsRestrictedEnvironment() && allowHidden, true);
				
				// Set even when neither branch saved, i.e. for a file with no location and no
				// shared target.
				_locationState = LocationState.Unaltered;
			}
		}
	
		internal static string _getIsolatedStorageDirName(string id){
			return DataEncoding.Hash(Path.GetFullPath(id)).ToString("X", System.Globalization.CultureInfo.InvariantCulture);
		}
		
		/// <summary>
		/// Lowercases before hashing, so entry names ignore path case; null or empty hashes the
		/// empty string instead of calling GetFullPath, which would throw.
		/// </summary>
		internal static string _getIsolatedStoragePathName(string id){
			if(id == null || id.Length == 0)
				return DataEncoding.Hash(String.Empty).ToString("X", System.Globalization.CultureInfo.InvariantCulture);
			return DataEncoding.Hash(Path.GetFullPath(id.ToLower(System.Globalization.CultureInfo.InvariantCulture))).ToString("X", System.Globalization.CultureInfo.InvariantCulture);
		}
		
		/// <summary>
		/// True only when the directory hash exists as a directory in the store and the path's
		/// entry hash matches a file name there; any error, or a virtualized host, gives false.
		/// </summary>
		internal static bool _isIsolatedStoragePath(string path){
			if(Toolbox.IsVirtualized())
				return false;
			try{
				if(!_isValidIsolatedStorageDirName(Path.GetDirectoryName(path)))
					return false;
				using(IsolatedStorageFile isf = _getIsolatedStorageFile())
					return isf.GetFileNames(_getIsolatedStoragePathName(path)).Length > 0;
			}catch{}
			return false;
		}

		internal static bool _isValidIsolatedStorageDirName(string dirName){
			if(Toolbox.IsVirtualized())
				return false;
			try{
				using(IsolatedStorageFile isf = _getIsolatedStorageFile())
					return isf.GetDirectoryNames(_getIsolatedStorageDirName(dirName)).Length > 0;
			}catch{}
			return false;
		}

		/// <summary>
		/// Prefers the per-assembly user store; listing its directories makes any access failure
		/// surface here, so the per-domain store can be returned instead.
		/// </summary>
		internal static IsolatedStorageFile _getIsolatedStorageFile(){
			try{
				IsolatedStorageFile isg = IsolatedStorageFile.GetUserStoreForAssembly();
				isg.GetDirectoryNames("*");
				return isg;
			}catch{}
			return IsolatedStorageFile.GetUserStoreForDomain();
		}

		/// <summary>
		/// Appends the hash of the lowercased path to the file name, so the name depends on the
		/// folder too; e.g. 'C:\A\keys.lic' becomes 'keys-&lt;hash&gt;.dlx' under the common data
		/// path.
		/// </summary>
		internal static string _getAppDataLocation(string id){
			string filenameOnly = Path.GetFileNameWithoutExtension(id);
			return Path.Combine(SharedFolders.GetCommonDataPath(), String.Format("{0}-{1}.dlx", filenameOnly, id.ToLower().GetHashCode()));
		}

		/// <summary>
		/// Case-insensitive prefix match against the product folder under the common data path.
		/// </summary>
		private static bool _isInAppData(string fileName){
			string appDataDir = Path.Combine(SharedFolders.GetCommonDataPath(), "ZaltaVex");
			return String.Compare(fileName, 0, appDataDir, 0, appDataDir.Length, true) == 0;
		}

		/// <summary>
		/// Returns false when the file name splits on dots into exactly the disallowed count: 2
		/// normally, e.g. 'keys.dlx', or 3 when the lowercase name contains one of the two marker
		/// strings. Names with any other part count, such as 'keys.v2.dlx' in the normal case, are
		/// allowed.
		/// </summary>
		private static bool _allowPhysical(string location){
			string fileName = Path.GetFileName(location);
			string[] parts = fileName.Split(new char[]{'.'});
			int disallowedPartCount = 2;
			if(fileName.ToLower().Contains("<unknown-a>") || fileName.ToLower().Contains("<unknown-b>"))
				disallowedPartCount = 3;
			if(parts.Length == disallowedPartCount)
				return false;
			return true;
		}

		private static void _makesureappdirexists(){
			string appDataDir = Path.Combine(SharedFolders.GetCommonDataPath(), "ZaltaVex");
			if(!Directory.Exists(appDataDir))
				Directory.CreateDirectory(appDataDir);
		}

		/// <summary>
		/// Only the fields assigned below carry over; release version, original and suggested
		/// locations, file id, editor state and template start fresh. Each license is written to a
		/// memory stream and read into a new instance, so the clone holds distinct license objects;
		/// the theme is rebuilt with its 'upgrade' warning.
		/// </summary>
		public object Clone(){
			LicenseFile clone = new LicenseFile();
			clone._disposition = _disposition;
			clone._location = _location;
			clone._metaValues = new MetaDataCollection();
			clone._saveTo = _saveTo;
			clone._id = _id;
			clone._keyName = _keyName;
			if(_superFormTheme != null)
				clone._superFormTheme = new SuperFormTheme(_superFormTheme, _superFormTheme.GetWarnings()["upgrade"]);
			if(_resources != null){
				clone._resources = new LicenseResourceCollection();
				foreach(LicenseResource resource in _resources)
					clone._resources.AddInternal(resource);
			}
			foreach(DictionaryEntry de in _metaValues)
				clone._metaValues.Add(de.Key as string, de.Value as string);
			foreach(SecureLicense lic in _licenses){
				SecureLicense cloneLic = new SecureLicense();
				cloneLic.Initialize(lic.WriteToMemoryStream());
				clone.GetLicenses().AddInternal(cloneLic);
			}
			return clone;
		}
	}
}
