/*
 * Holds one activation slot of a license: the hardware hash taken at activation, an optional
 * unlock code with its own unlock hash and date, a server activation id, difference tolerances and
 * a required machine type. Setters refuse edits once ILocking.SetReadOnly has run, and they raise
 * Changed, naming the property, only when the value really differs. VerifyHash wraps the stored
 * hardware entries in a Hardware object and counts differences from the unlock hash when an unlock
 * code exists, or from the plain hash otherwise. A cumulative hash within its own tolerance can
 * pass in place of that count. AddAdditionalMachine, Deactivate and RefreshFrom move the profile
 * between activated and deactivated states, and ReadXml and WriteXml persist it as an activation
 * element with nested hw entries.
 */
using System;
using System.Xml;
namespace ZaltaVex.Licensing.v5
{
	[System.Serializable()]
	internal sealed class ActivationProfile : ZaltaVex.Licensing.v5.ILocking
	{
		private bool _isReadOnly = false;
		/// <summary>
		/// Set by AddAdditionalMachine and RefreshFrom; while true, VerifyHash treats the license
		/// files as unmoved, so a profile activated in this run is not rejected by the moved-files
		/// rule.
		/// </summary>
		private bool _activatedThisTime = false;

		internal int _referenceId;
		private string _name = null;
		/// <summary>
		/// Most hardware differences VerifyHash accepts; 3 is the default here and is also what
		/// ReadXml restores when the tolerance attribute is absent.
		/// </summary>
		private int _tolerance = 3;
		/// <summary>
		/// -1 means unset: GetCumulativeTolerance then falls back to _tolerance, and WriteXml omits
		/// the cTolerance attribute.
		/// </summary>
		private int _cumulativeTolerance = -1;
		private string _hash = null;
		private string _unlockHash = null;
		private string _cumulativeHash = null;

		private string _unlockCode = null;
		private string _serverActivationId = null;
		
		private DateTime _unlockDate = DateTime.MinValue;
		public event ZaltaVex.Licensing.v5.ChangedEventHandler Changed;
		private bool _allowCumulativeChanges = false;
		private MachineType _machineType = MachineType.Any;
		/// <summary>
		/// Starts as the current machine's profile; ReadXml clears it and refills it from hw child
		/// elements.
		/// </summary>
		private MachineProfileEntryCollection _hardware = Hardware.GetInstance().GetMachineProfile();
		private bool _invalidOnFileMoved = false;
		private string _assignedName;
		/// <summary>
		/// Owning limit; VerifyHash fails while it is null, and it supplies the license state and
		/// the denied id list.
		/// </summary>
		internal ActivationLimit _limit;
		
		public ActivationProfile() {}
		
		private void OnChanged(ChangedEventArgs e) {
			if (Changed != null) {
				Changed(this, e);
			}
		}
		public int GetTolerance() {
			return _tolerance;
		}

		public void SetTolerance(int value) {
			ThrowIfReadOnly();

			if (_tolerance != value) {
				_tolerance = value;
				
				OnChanged(new ChangedEventArgs("Tolerance", this));
			}
		}

		/// <summary>
		/// Example: with _cumulativeTolerance at -1 and _tolerance at 3 this returns 3; after
		/// SetCumulativeTolerance(5) it returns 5.
		/// </summary>
		public int GetCumulativeTolerance() {
			if (_cumulativeTolerance != -1) {
				return _cumulativeTolerance;
			}

			return _tolerance;
		}
		public void SetCumulativeTolerance(int value) {
			ThrowIfReadOnly();

			if (_cumulativeTolerance != value) {
				_cumulativeTolerance = value;
				
				OnChanged(new ChangedEventArgs("CumulativeTolerance", this));
			}
		}

		public bool HasCumulativeChanges() {
			return _allowCumulativeChanges;
		}
		public void SetHasCumulativeChanges(bool value) {
			ThrowIfReadOnly();

			if (_allowCumulativeChanges != value) {
				_allowCumulativeChanges = value;

				OnChanged(new ChangedEventArgs("HasCumulativeChanges", this));
			}
		}

		public MachineProfileEntryCollection GetHardware() {
			return _hardware;
		}

		public MachineType GetMachineType() {
			return _machineType;
		}

		public void SetMachineType(MachineType value) {
			_machineType = value;
		}

		public bool IsInvalidOnFileMoved() {
			return _invalidOnFileMoved;
		}

		public void SetIsInvalidOnFileMoved(bool value) {
			ThrowIfReadOnly();

			if (_invalidOnFileMoved != value) {
				_invalidOnFileMoved = value;
				
				OnChanged(new ChangedEventArgs("IsInvalidOnFileMoved", this));
			}
		}

		/// <summary>
		/// The unlock hash takes precedence, so once an unlock code is recorded callers see the
		/// hash that code was verified against, not the original activation hash.
		/// </summary>
		public string GetHash() {
			if (_unlockHash != null) {
				return _unlockHash;
			}

			return _hash;
		}
		/// <summary>
		/// Whitespace-only input is stored as null. For a trial license the server activation id is
		/// regenerated as a 32-digit hex Guid, or cleared along with the hash. The Hash event fires
		/// before SetUnlockHash clears the unlock hash, which can raise a second Changed event.
		/// </summary>
		public void SetHash(string value) {
			ThrowIfReadOnly();

			if (_hash != value) {
				if (value != null && value.Trim().Length == 0) {
					value = null;
				}

				if (_limit != null && _limit.GetLicense() != null && _limit.GetLicense().IsTrial()) {
					_serverActivationId = (value == null ? null : System.Guid.NewGuid().ToString("n"));
				}
				
				_hash = value;
				
				OnChanged(new ChangedEventArgs("Hash", this));

                SetUnlockHash(null);
			}
		}

		public string GetUnlockHash() {
			return _unlockHash;
		}
		public void SetUnlockHash(string value) {
			ThrowIfReadOnly();
			if (_unlockHash != value) {
				if (value != null && value.Trim().Length == 0) {
					value = null;
				}

				_unlockHash = value;
				OnChanged(new ChangedEventArgs("UnlockHash", this));
			}
		}

		/// <summary>
		/// Falls back through GetHash, so the chain is cumulative hash, then unlock hash, then
		/// plain hash.
		/// </summary>
		public string GetCumulativeHash() {
			if (_cumulativeHash != null) {
				return _cumulativeHash;
			}

			return GetHash();
		}
		public void SetCumulativeHash(string value) {
			ThrowIfReadOnly();

			if (_cumulativeHash != value) {
				_cumulativeHash = value;
				
				OnChanged(new ChangedEventArgs("CumulativeHash", this));
			}
		}

		public string GetUnlockCode() {
			return _unlockCode;
		}
		public void SetUnlockCode(string value) {
			ThrowIfReadOnly();

			if (_unlockCode != value) {
				if (value != null && value.Trim().Length == 0) {
					value = null;
				}

				_unlockCode = value;
				
				OnChanged(new ChangedEventArgs("UnlockCode", this));
			}
		}
		
		public string GetServerActivationId() {
			return _serverActivationId;
		}
		public void SetServerActivationId(string value) {
			ThrowIfReadOnly();

			if (_serverActivationId != value) {
				_serverActivationId = value;

				OnChanged(new ChangedEventArgs("ServerActivationId", this));
			}
		}
		public DateTime GetUnlockDate() {
			return _unlockDate;
		}
		public void SetUnlockDate(DateTime value) {
			ThrowIfReadOnly();

			if (_unlockDate != value) {
				_unlockDate = value;

				OnChanged(new ChangedEventArgs("UnlockDate", this));
			}
		}
		public int GetReferenceId() {
			return _referenceId;
		}
		/// <summary>
		/// Without an explicit name, the machine type is appended to a localized format and the
		/// reference id is filled into it.
		/// </summary>
		public string GetName() {
			return (_name == null ? Strings.GetWords(" - {0}" + _machineType.ToString(), _referenceId) : _name);
		}
		public void SetName(string value) {
			ThrowIfReadOnly();

			if (_name != value) {
				_name = value;
				
				OnChanged(new ChangedEventArgs("Name", this));
			}
		}
		public string GetAssignedName() {
			return _assignedName;
		}
		/// <summary>
		/// A null value clears the stored name, and so does a stored assigned name already equal to
		/// GetName(); otherwise the value is kept trimmed. No read-only check or Changed event
		/// happens here.
		/// </summary>
		public void SetAssignedName(string value) {
			if (value == null || _assignedName == GetName()) {
				_assignedName = null;
				return;
			}

			_assignedName = value.Trim();
		}
		public ActivationLimit GetLimit() {
			return _limit;
		}
		/// <summary>
		/// True only when neither the activation hash nor the unlock hash is set; ToString uses
		/// this to decide whether to add its suffix.
		/// </summary>
		public bool IsEmpty() {
			return (_hash == null && _unlockHash == null);
		}
		/// <summary>
		/// Also locks the hardware entry collection, so the profile's stored machine data cannot
		/// change afterwards either.
		/// </summary>
		void ILocking.SetReadOnly() {
			_isReadOnly = true;
			_hardware.SetReadOnly();
		}
		private void ThrowIfReadOnly() {
			if (_isReadOnly) {
				throw new LocalizedException("EDITABLECLONE1", new object[] { "PROFILE" });
			}
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure returns false: a hash present, a limit
		/// present, the machine type, the moved-files rule, the denied id list, then unlock code
		/// validity and hardware differences. Errors go to the logger only when fireErrors is true.
		/// </summary>
		public bool VerifyHash(ILogger logger, bool fireErrors) {
			logger.LogDebugInformation("VerifyHash: {0}, {1}, {2}, {3}, {4}", _referenceId, _machineType, GetHash(), GetUnlockHash(), GetUnlockCode() == null ? null : "****");

			if (_hash == null && _unlockHash == null) {
				return false;
			}

			if (_limit == null) {
				return false;
			}

			if (!VerifyMachineType()) {
				logger.LogDebugInformation("Invalid Machine Type");

				return false;
			}

			// Moved files count as allowed whenever the license's file location state is anything
			// other than Unaltered.
			bool allowMovedFiles = !(_limit.GetLicense().GetState().GetFiles() == LocationState.Unaltered);

			
			if (allowMovedFiles && _activatedThisTime) {
				allowMovedFiles = false;
			}
			
			logger.LogDebugInformation("allowMovedFiles: {0}, _activatedThisTime: {1}, _invalidOnFileMoved: {2}", allowMovedFiles, _activatedThisTime, _invalidOnFileMoved);
			// Profiles flagged invalid-on-file-move fail outright when files have moved in a run
			// where this profile was not just activated.
			if (allowMovedFiles && _invalidOnFileMoved) {
				if (fireErrors) {
					logger.LogInternalError("NoAssemblyFilesMoved", this, null, ErrorSeverity.Normal, new object[]
					{
						this
					});
				}

				return false;
			}

			string[] deniedMdids = null;
			if (_limit != null) {
				deniedMdids = _limit.GetDeniedMdids();
			}
			
			logger.LogDebugInformation("deniedMdids: {0}", string.Join("|", deniedMdids != null ? deniedMdids : new string[0]));

			// Entries starting with "u:" are matched against the unlock code. Comparison starts at
			// character index 3 of the entry and covers the code's length, ignoring case.
			if (_unlockCode != null) {
				logger.LogDebugInformation("Has Unlock Code");
				if (deniedMdids != null) {
					foreach (string id in deniedMdids) {
						if (id.StartsWith("u:") && string.Compare(id, 3, _unlockCode, 0, _unlockCode.Length, true) == 0) {
							logger.LogDebugInformation("Unlock Code Denied");

							if (fireErrors) {
								logger.LogInternalError("MachineIdDenied", this, null, ErrorSeverity.Low, new object[]
								{
									this
								});
							}

							return false;
						}
					}
				}

				DateTime unlockDate;
				// The unlock date returned here is not used; only the validity of the code
				// decides.
				if (!logger.VerifyUnlockCode(_unlockCode, _limit, this, null, out unlockDate)) {
					logger.LogDebugInformation("Unlock Code Invalid");

					if (fireErrors) {
						logger.LogInternalError("InvalidActivation", this, new object[]
						{
							null,
							this
						});
					}

					return false;
				}

				Hardware hw = new Hardware(_hardware);
				// The profile passes if the cumulative check succeeds or at most _tolerance
				// entries differ from the unlock hash. Example: with tolerance 3, four differences
				// fail unless the cumulative hash accepts the machine.
				if (!CheckCumulativeHash(allowMovedFiles, hw) && Hardware.GetDifferenceCount(_unlockHash, hw, allowMovedFiles) > _tolerance) {
					logger.LogDebugInformation("Hardware mismatch: {0}\r\n{1}", _unlockHash, hw.GetCurrentHash());

					if (fireErrors) {
						logger.LogInternalError("HardwareChanges", this, new object[]
						{
							null,
							this,
							_unlockHash
						});
					}

					return false;
				}
			}
			else {
				logger.LogDebugInformation("Has Server Activation Id");
				
				// Without an unlock code, a server activation id is required, and it is matched
				// against the "s:" entries of the denied list.
				if (_serverActivationId == null) {
                    logger.LogDebugInformation("No Server Activation");
                    return false;
                }

				if (deniedMdids != null) {
					string id = _serverActivationId;
					foreach (string id2 in deniedMdids) {
						if (id2.StartsWith("s:") && string.Compare(id2, 3, id, 0, id.Length, true) == 0) {
							logger.LogDebugInformation("ServerActivationId Denied: {0}", _serverActivationId);

							if (fireErrors) {
								logger.LogInternalError("MachineIdDenied", this, null, ErrorSeverity.Low, new object[]
								{
									this
								});
							}
							
							return false;
						}
					}
				}
				
				Hardware hw = new Hardware(_hardware);
				// This branch compares against the original activation hash, not the unlock hash.
				if (!CheckCumulativeHash(allowMovedFiles, hw) && Hardware.GetDifferenceCount(_hash, hw, allowMovedFiles) > _tolerance) {
					logger.LogDebugInformation("Hardware mismatch: {0} {1}", _hash, hw.GetCurrentHash());

					if (fireErrors) {
						logger.LogInternalError("HardwareChanges", this, new object[]
						{
							null,
							this,
							_hash
						});
					}

					return false;
				}
			}

			logger.LogDebugInformation("GOOD!");
			
			return true;
		}

		/// <summary>
		/// Any always passes; Virtual and Physical depend on virtual machine detection, and Laptop
		/// on laptop detection. Any other value passes only if it is Desktop.
		/// </summary>
		public bool VerifyMachineType() {
			if (_machineType == MachineType.Any) {
				return true;
			}

			if (_machineType == MachineType.Virtual) {
				return Hardware.IsInVirtualMachine();
			}
			if (_machineType == MachineType.Physical) {
				return !Hardware.IsInVirtualMachine();
			}
			if (_machineType == MachineType.Laptop) {
				return Hardware.IsLaptopMachine();
			}

			return _machineType == MachineType.Desktop;
		}

		/// <summary>
		/// Used only when cumulative changes are allowed. The baseline must exist and lie within
		/// the cumulative tolerance. The baseline is then moved to the current hardware hash, so
		/// small changes spread over several runs can add up past _tolerance without failing.
		/// </summary>
		private bool CheckCumulativeHash(bool allowMovedFiles, Hardware hw) {
			if (_allowCumulativeChanges) {
				if (GetCumulativeHash() == null || Hardware.GetDifferenceCount(GetCumulativeHash(), hw, allowMovedFiles) > GetCumulativeTolerance()) {
					return false;
				}

				string newCumul = hw.GetHash(false, null);
				if (newCumul != _cumulativeHash) {
					_cumulativeHash = newCumul;

					OnChanged(new ChangedEventArgs("CumulativeHash", this));
				}
			}
			else {
				return false;
			}

			return true;
		}

		public bool VerifyHash(ILogger logger) {
			return VerifyHash(logger, false);
		}

		/// <summary>
		/// Returns false when refid is missing. Every absent attribute resets to its default, so a
		/// reused instance keeps no stale values from an earlier read.
		/// </summary>
		internal bool ReadXml(XmlReader reader) {
			Domain.ThrowIfNull(reader, "reader");

			_name = reader.GetAttribute("name");

			string value = reader.GetAttribute("refid");
			if (value == null) {
				return false;
			}
			_referenceId = Utility.Parse(value);

			value = reader.GetAttribute("tolerance");
			if (value != null) {
				_tolerance = Utility.Parse(value);
			}
			else {
				_tolerance = 3;
			}

			value = reader.GetAttribute("cTolerance");
			if (value != null) {
				_cumulativeTolerance = Utility.Parse(value);
			}
			else {
				_cumulativeTolerance = -1;
			}

			value = reader.GetAttribute("machineType");
			if (value != null) {
				_machineType = (MachineType)Utility.Parse(value);
			}
			else {
				_machineType = MachineType.Any;
			}

			value = reader.GetAttribute("invalidOnFileMove");
			if (value != null) {
				_invalidOnFileMoved = (value == "1");
			}
			else {
				_invalidOnFileMoved = false;
			}

			_hash = reader.GetAttribute("hash");

			_serverActivationId = reader.GetAttribute("serverId");

			_unlockCode = reader.GetAttribute("unlockCode");

			_unlockHash = reader.GetAttribute("unlockHash");

			_cumulativeHash = reader.GetAttribute("cumulativeHash");
			_allowCumulativeChanges = reader.GetAttribute("allowCumulative") == "1";

			_assignedName = reader.GetAttribute("assignedName");
			value = reader.GetAttribute("unlockDate");
			if (value != null) {
				_unlockDate = Utility.ParseUTCDateTime(value);
			}
			else {
				_unlockDate = DateTime.MinValue;
			}

			_hardware.Clear();

			// Steps into the first child. The loop reads consecutive hw elements, skips any other
			// element, and stops after consuming the first node that is not a start element.
			reader.Read();
			if (reader.IsStartElement() && reader.Name == "hw") {
				while(!reader.EOF) {
					if (reader.IsStartElement()) {
						if (reader.Name == "hw") {
							MachineProfileEntry mpe = new MachineProfileEntry();
							mpe.ReadXml(reader);
							_hardware.Add(mpe);
						}
						else {
							reader.Skip();
						}
					}
					else {
						reader.Read();
						break;
					}
				}

			}
			else if (_hardware.Count == 0) {
				// With no hw children and nothing stored, the current machine's profile is
				// captured again so verification has entries to compare.
				_hardware = Hardware.GetInstance().GetMachineProfile();
			}

			return true;
		}

		/// <summary>
		/// Attributes holding their default values are omitted, matching the defaults ReadXml
		/// applies. Assigned name, unlock hash, unlock code, unlock date and cumulative hash are
		/// written only in Full mode.
		/// </summary>
		internal void WriteXml(XmlWriter writer, WritingMode mode) {
			Domain.ThrowIfNull(writer, "writer");

			writer.WriteStartElement("activation");
			writer.WriteAttributeString("refid", _referenceId.ToString());
			
			writer.WriteAttributeString("tolerance", _tolerance.ToString());
			if (_cumulativeTolerance != -1) {
				writer.WriteAttributeString("cTolerance", _cumulativeTolerance.ToString());
			}

			if (_allowCumulativeChanges) {
				writer.WriteAttributeString("allowCumulative", "1");
			}

			if (_name != null) {
				writer.WriteAttributeString("name", _name);
			}

			if (_machineType != MachineType.Any) {
				writer.WriteAttributeString("machineType", ((int)_machineType).ToString());
			}

			if (_invalidOnFileMoved) {
				writer.WriteAttributeString("invalidOnFileMove", "1");
			}
			if (_hash != null) {
				writer.WriteAttributeString("hash", _hash);
			}

			if (_serverActivationId != null) {
				writer.WriteAttributeString("serverId", _serverActivationId);
			}

			if (mode == WritingMode.Full && _assignedName != null) {
				writer.WriteAttributeString("assignedName", _assignedName);
			}
			if (mode == WritingMode.Full && _unlockHash != null) {
				writer.WriteAttributeString("unlockHash", _unlockHash);
			}
			if (mode == WritingMode.Full && _unlockCode != null) {
				writer.WriteAttributeString("unlockCode", _unlockCode);
			}
			
			if (mode == WritingMode.Full && _unlockDate != DateTime.MinValue) {
				writer.WriteAttributeString("unlockDate", Utility.Format(_unlockDate));
			}

			if (mode == WritingMode.Full && _cumulativeHash != null) {
				writer.WriteAttributeString("cumulativeHash", _cumulativeHash);
			}

			// Hardware entries are written only when Hardware.HasData returns false for the
			// collection.
			if (!Hardware.HasData(_hardware)) {
				foreach (MachineProfileEntry mpe in _hardware) {
					mpe.WriteXml(writer);
				}
			}

			writer.WriteEndElement();
		}

		public Hardware GetMachineProfile() {
			return new Hardware(_hardware);
		}

        public bool AddAdditionalMachine(ILogger logger, string unlockCode) {
			return AddAdditionalMachine(logger, unlockCode, null);
		}
		/// <summary>
		/// Rejects denied or invalid unlock codes and unlock dates earlier than the logger's
		/// verified date. It then stores the past hash as the unlock hash, clears the cumulative
		/// baseline and records a use on the limit before raising Changed.
		/// </summary>
		internal bool AddAdditionalMachine(ILogger logger, string unlockCode, string pastCumulativeHash) {
			Domain.ThrowIfNull(unlockCode, "unlockCode");

			if (_limit != null) {
				string[] deniedMdids = _limit.GetDeniedMdids();
				if (deniedMdids != null) {
					foreach (string id in deniedMdids) {
						if (id.StartsWith("u:") && string.Compare(id, 3, unlockCode, 0, unlockCode.Length, true) == 0) {
							return false;
						}
					}
				}
			}

			// By default the code is checked against the hash of the stored hardware profile.
			if (pastCumulativeHash == null) {
				pastCumulativeHash = GetMachineProfile().GetHash(false, null);
			}

			DateTime unlockDate;
			if (!logger.VerifyUnlockCode(unlockCode, _limit, this, pastCumulativeHash, out unlockDate)) {
				return false;
			}

			// Example: a code whose unlock date is a day before the logger's verified date is
			// refused.
			if (unlockDate < logger.GetVerifiedDate()) {
				return false;
			}
			
			_unlockHash = pastCumulativeHash;

			_unlockCode = unlockCode;

			_unlockDate = logger.GetVerifiedDate();

			_cumulativeHash = null;

			_activatedThisTime = true;

			GetLimit().AddUsed(logger, this);
			
			OnChanged(new ChangedEventArgs("AddAdditionalMachine", this));

			return true;
		}

		/// <summary>
		/// The new hash must suit the machine type. Unlock state is then cleared without events,
		/// and a fresh server id is issued; the deactivation date and name come from the bag, or
		/// default to UtcNow and null. SetHash runs last so one Hash event reports the result.
		/// </summary>
		public bool Deactivate(string newHash, ActivationBag bag) {
			ThrowIfReadOnly();

			if (!CheckNewHash(newHash)) {
				return false;
			}

			_unlockCode = null;
			_unlockHash = null;
			_cumulativeHash = null;

			_unlockDate = (bag == null ? DateTime.UtcNow : bag.GetDeactivateDate());
			_assignedName = (bag == null ? null : bag.GetDeactivateName());

			_serverActivationId = System.Guid.NewGuid().ToString("n");

			SetHash(newHash);

			return true;
		}

		public bool Deactivate(string newHash) {
			return Deactivate(newHash, null);
		}

		/// <summary>
		/// Desktop profiles refuse laptop hashes, Laptop profiles require one, and every other type
		/// accepts any hash.
		/// </summary>
		public bool CheckNewHash(string newHash) {
			MachineType machineType = _machineType;
			if (machineType == MachineType.Desktop) {
				if (Hardware.IsLaptopHash(newHash)) {
					return false;
				}
			}
			else if (machineType == MachineType.Laptop) {
				if (!Hardware.IsLaptopHash(newHash)) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Copies the other profile's effective hash, meaning its unlock hash if it has one, plus
		/// its date, tolerance and server id. Local unlock state is dropped and the profile is
		/// marked as activated this run.
		/// </summary>
		internal void RefreshFrom(ActivationProfile profile) {
			_hash = profile.GetHash();
			_unlockCode = null;
			_unlockHash = null;
			_cumulativeHash = null;
			_unlockDate = profile._unlockDate;
			_tolerance = profile._tolerance;
			_serverActivationId = profile._serverActivationId;
			
			_activatedThisTime = true;

			OnChanged(new ChangedEventArgs("Hash", this));
		}
		/// <summary>
		/// Non-empty profiles get a fixed suffix in place of any hash or code, so logging a profile
		/// never prints them.
		/// </summary>
		public override string ToString() {
			string final = null;
			
			if (_name != null) {
				final = string.Format("{0}({1})", _name, _referenceId);
			}
			else {
				final = Strings.GetWords(" - {0}" + _machineType.ToString(), _referenceId);
			}

			if (IsEmpty()) {
				return final;
			}

			return (final + ": **OBFUSCATED**");
		}

		/// <summary>
		/// Resets unlock data without the read-only check and without raising Changed.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public void ClearUnlockOrDeactivation() {
			_unlockCode = null;
			_unlockDate = DateTime.MinValue;
			_unlockHash = null;
			_cumulativeHash = null;
		}
	}
}
