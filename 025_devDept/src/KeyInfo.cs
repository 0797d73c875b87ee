/*
 * Holds one product registration key that binds a product id to a machine fingerprint, and decides
 * whether that binding still holds on the running machine. Setters that call EnsureWritable throw
 * once the IEventSource Clear2 call has locked the key, and raise Changed only when the value
 * really changes. IsLicensed checks the machine kind, the product build status and the entries
 * from source.GetStoredKeys(). It then counts differences between the stored fingerprint and an
 * ApplicationInfo built from rules, and when adaptive fingerprinting is on it may move
 * currentFingerprint along with the machine. ReadXml and WriteXml round-trip the same attributes
 * and rules, and Rehost, Bind, CopyFrom and ClearActivation change the binding state as a group.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Xml.Schema;
using System.Runtime.Serialization;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Represents a registration key, which is the information required to register a product for a user.
/// </summary>
[Serializable]
internal sealed class KeyInfo : IEventSource {
	/// <summary>
	/// Set only by Clear2; after that, every setter that calls EnsureWritable throws.
	/// </summary>
	bool isLocked;
	/// <summary>
	/// Set by Rehost and CopyFrom and never written to XML; IsLicensed uses it to treat a key on a
	/// non-current build as current.
	/// </summary>
	bool isRehosted;

	#region Events

	/// <summary>
	/// Occurs when any change occurrs to any data in this KeyInfo.
	/// </summary>
	event StatusChangedHandler Changed;

	public void AddHandler(StatusChangedHandler handler) {
		Changed += handler;
	}

	public void RemoveHandler(StatusChangedHandler handler) {
		Changed -= handler;
	}

	/// <summary>
	/// Raises the event only when at least one handler has been added through AddHandler.
	/// </summary>
	void OnChanged(ChangedEventArgs e) {
		if (Changed != null)
			Changed(this, e);
	}

	bool adaptiveFingerprint = false;
	MachineKind machineKind;
	bool isSimulated;
	string fingerprint;	
	string rehostFingerprint;
	string currentFingerprint;
	string rehostCode;
	string licenseId;
	internal int productId;
	string name;
	string checksum;
	internal LicenseItem source;
	/// <summary>
	/// Largest number of fingerprint value differences IsLicensed accepts; the comparison is "&gt;
	/// tolerance", so with 3, three differences pass and four fail.
	/// </summary>
	int tolerance = 3;
	/// <summary>
	/// -1 means unset, so GetUpdateTolerance falls back to tolerance.
	/// </summary>
	int updateTolerance = -1;
	/// <summary>
	/// Starts with the current application's default rule set; ReadXml may replace it, and WriteXml
	/// omits it while it is still the default.
	/// </summary>
	ElementCollection rules = ApplicationInfo.GetCurrent().CreateRules();

	/// <summary>
	/// MinValue stands for no activation, and WriteXml skips the attribute in that case.
	/// </summary>
	DateTime activationDate = DateTime.MinValue;

	#endregion

	#region Constructors

	public KeyInfo() {
	}

	#endregion

	#region Properties

	public int GetTolerance() { return tolerance; }
	public void SetTolerance(int value) {
		EnsureWritable();
		if (tolerance != value) {
			tolerance = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764798), this));
		}
	}

	/// <summary>
	/// Returns the override when one is set; for example, updateTolerance -1 with tolerance 3 gives
	/// 3.
	/// </summary>
	public int GetUpdateTolerance() {
		if (updateTolerance != -1)
			return updateTolerance;
		else
			return tolerance;
	}

	public void SetUpdateTolerance(int value) {
		EnsureWritable();
		if (updateTolerance != value) {
			updateTolerance = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764814), this));
		}
	}

	public bool GetAdaptiveFingerprint() { return adaptiveFingerprint; }
	public void SetAdaptiveFingerprint(bool value) {
		EnsureWritable();
		if (adaptiveFingerprint != value) {
			adaptiveFingerprint = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764816), this));
		}
	}

	/// <summary>
	/// The list of ProductBindingRules for this KeyInfo.
	/// </summary>
	public ElementCollection GetRules() { return rules; }

	/// <summary>
	/// Gets the machine kind for this KeyInfo.
	/// </summary>
	public  MachineKind GetMachineKind() { return machineKind; }
	/// <summary>
	/// Sets the machine kind for this KeyInfo.
	/// </summary>
	public  void SetMachineKind(MachineKind value) {
		machineKind = value;
	}

	public bool IsSimulated() {
		return isSimulated;
	}
	public void SetSimulated(bool value) {
		EnsureWritable();
		if (isSimulated != value) {
			isSimulated = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764853), this));
		}
	}

	/// <summary>
	/// A rehost fingerprint takes precedence over the original one, so after a rehost this returns
	/// the new machine's value.
	/// </summary>
	public string GetFingerprint() {
		if (this.rehostFingerprint != null)
			return this.rehostFingerprint;
		else
			return fingerprint;
	}
	/// <summary>
	/// A whitespace-only value is stored as null, and the check against the old value happens
	/// before that step, so passing "  " while the field is null still raises Changed. When the
	/// owner assigns license ids, a new Guid is issued for each non-null fingerprint and the id is
	/// cleared for null. Any rehost fingerprint is cleared afterwards.
	/// </summary>
	public void SetFingerprint(string value) {
		EnsureWritable();
		if (this.fingerprint != value) {
			if (value != null && value.Trim().Length == 0)
				value = null;
			if (source != null && source.Owner != null && source.Owner.AssignsLicenseIds())
				licenseId = value == null ? null : Guid.NewGuid().ToString(StringLookup.GetString(1159766508));
			fingerprint = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764889), this));
			SetRehostFingerprint(null);
		}
	}

	public string GetRehostFingerprint() { return rehostFingerprint; }
	public void SetRehostFingerprint(string value) {
		EnsureWritable();
		if (rehostFingerprint != value) {
			if (value != null && value.Trim().Length == 0)
				value = null;
			rehostFingerprint = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159757958), this));
		}
	}

	/// <summary>
	/// Falls back through rehostFingerprint and then fingerprint, so it is null only when all three
	/// are null.
	/// </summary>
	public string GetCurrentFingerprint() {
		if (currentFingerprint != null)
			return currentFingerprint;
		else
			return GetFingerprint();
	}
	public void SetCurrentFingerprint(string value) {
		EnsureWritable();
		if (currentFingerprint != value) {
			currentFingerprint = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764908), this));
		}
	}

	public string GetRehostCode() { return rehostCode; }
	public void SetRehostCode(string value) {
		EnsureWritable();
		if (rehostCode != value) {
			if (value != null && value.Trim().Length == 0)
				value = null;
			rehostCode = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159757941), this));
		}
	}

	/// <summary>
	/// Gets the license id.
	/// </summary>
	public string GetLicenseId() {
		return licenseId;
	}
	/// <summary>
	/// Sets the license id.
	/// </summary>
	public void SetLicenseId(string value) {
		EnsureWritable();
		if (licenseId != value) {
			licenseId = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764921), this));
		}
	}

	public DateTime GetActivationDate() {
		return activationDate;
	}
	public void SetActivationDate(DateTime value) {
		EnsureWritable();
		if (activationDate != value) {
			activationDate = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764930), this));
		}
	}

	public int GetProductId() {
		return productId;
	}

	/// <summary>
	/// With no explicit name, builds one from a format chosen by machineKind and filled with
	/// productId.
	/// </summary>
	public string GetName() {
		return name ?? Formatter.FormatMessage(StringLookup.GetString(1159764947) + machineKind.ToString(), productId);
	}
	public void SetName(string value) {
		EnsureWritable();
		if (name != value) {
			name = value;
			OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764963), this));
		}
	}

	public string GetChecksum() {
		return checksum;
	}
	/// <summary>
	/// Does not call EnsureWritable. The field becomes null when value is null or when the stored
	/// checksum equals GetName(); otherwise the trimmed value is stored.
	/// </summary>
	public void SetChecksum(string value) {
		if (value == null || checksum == GetName())
			checksum = null;
		else
			checksum = value.Trim();
	}

	public LicenseItem GetSource() {
		return source;
	}

	/// <summary>
	/// Looks only at the bound and rehost fingerprints; currentFingerprint and licenseId do not
	/// count.
	/// </summary>
	public bool IsEmpty() {
		return fingerprint == null && rehostFingerprint == null;
	}

	/// <summary>
	/// Locks this key and passes the call on to the rule collection.
	/// </summary>
	void IEventSource.Clear2() {
		isLocked = true;
		rules.Clear2();
	}

	void EnsureWritable() {
		if (isLocked)
			throw new LicensingException(StringLookup.GetString(1159764982), StringLookup.GetString(1159764509));
	}
	#endregion

	#region Methods

	#region IsLicensed
	/// <summary>
	/// Checks validity of the key against the local system.
	/// </summary>
	/// <param name="session">The session to check against.</param>
	/// <param name="raiseError">Indicates whether or not to report the reason why it's not licensed, if possible.</param>
	public bool IsLicensed(LicenseSession session, bool raiseError) { 
		// The log uses GetFingerprint, which may be the rehost value, while the checks below read
		// the fields directly.
		session.LogMessage(StringLookup.GetString(1159764517), productId, machineKind, GetFingerprint(), GetRehostFingerprint(), GetRehostCode());
		if (this.fingerprint == null && this.rehostFingerprint == null)
			return false;
		if (source == null)
			return false;
		if (!MatchesMachineKind()) {
			session.LogMessage(StringLookup.GetString(1159764592));				
			return false;
		}
		// A key is treated as belonging to an old build whenever the owning product's status is
		// not Current, unless the key was rehosted.
		bool oldBuild = !(source.Owner.GetProduct().GetStatus() == ProductStatus.Current);
		if (oldBuild && isRehosted)
			oldBuild = false;
		session.LogMessage(StringLookup.GetString(1159764634), oldBuild, this.isRehosted, this.isSimulated);
		// A simulated key is refused on an old build before any fingerprint comparison.
		if (oldBuild && this.isSimulated) {
			if (raiseError)
				session.ReportError(StringLookup.GetString(1159764696), this, null, ErrorSeverity.Normal, new object[] {this});
			return false;
		}
		string[] addedSignings = null;
		if (source != null) {
			addedSignings = source.GetStoredKeys();
		}

		session.LogMessage(StringLookup.GetString(1159764725), string.Join(StringLookup.GetString(1159768716), addedSignings ?? new string[] {}));

		if (rehostCode != null) {
			session.LogMessage(StringLookup.GetString(1159764253));                
			if (addedSignings != null)
			{
				foreach (string day in addedSignings)
				{
					// An entry counts as a match when it starts with the lookup prefix and its
					// characters from index 3 onward, over the code's length, equal the rehost
					// code ignoring case. For example, an 8-character code is compared with entry
					// characters 3 to 10, so a longer entry whose text starts that way also
					// matches.
					if (day.StartsWith(StringLookup.GetString(1159765650)) && string.Compare(day, 3, this.rehostCode, 0, this.rehostCode.Length, true) == 0)
					{
						session.LogMessage(StringLookup.GetString(1159764285));
						if (raiseError)
							session.ReportError(StringLookup.GetString(1159764335), this, null, ErrorSeverity.Low, new object[] {this});
						return false;
					}
				}
			}
			DateTime buildDate;
			// The rehost code is validated without a fingerprint; the build date it returns is not
			// used here.
			if (!session.TryValidateCode(rehostCode, source, this, null, out buildDate)) {
				session.LogMessage(StringLookup.GetString(1159764365));
				if (raiseError)
					session.ReportError(StringLookup.GetString(1159764397), this, new object[] {null, this});
				return false;
			}
			ApplicationInfo er = new ApplicationInfo(this.rules);
			// When adaptive matching accepts the machine, the tolerance check is skipped.
			// Otherwise the rehost fingerprint is compared with the live values, and more than
			// tolerance differences means refusal.
			if (!TryUpdateFingerprint(oldBuild, er) && ApplicationInfo.CountDifferences(rehostFingerprint, er, oldBuild) > tolerance)
			{
				session.LogMessage(StringLookup.GetString(1159764425), rehostFingerprint, er.GetValuesText());
				if (raiseError)
					session.ReportError(StringLookup.GetString(1159763973), this, new object[] {null, this, rehostFingerprint});
				return false;
			}
		}
		else {
			session.LogMessage(StringLookup.GetString(1159764010));
			// Without a rehost code the key needs a license id, because the stored-key check below
			// matches against it.
			if (licenseId == null)
			{
				session.LogMessage(StringLookup.GetString(1159764042));
				return false;
			}
			if (addedSignings != null) {
				string xx = licenseId;
				foreach (string day in addedSignings) {
					// Same prefix and offset-3 comparison as the rehost branch, but with a
					// different prefix and against licenseId.
					if (day.StartsWith(StringLookup.GetString(1159765656)) && string.Compare(day, 3, xx, 0, xx.Length, true) == 0) {
						session.LogMessage(StringLookup.GetString(1159764100), licenseId);
						if (raiseError)
							session.ReportError(StringLookup.GetString(1159764335), this, null, ErrorSeverity.Low, new object[] { this });
						return false;
					}
				}
			}
			ApplicationInfo er = new ApplicationInfo(this.rules);
			// Compares the original fingerprint field, not the rehost one, since this branch runs
			// only when no rehost code is present.
			if (!TryUpdateFingerprint(oldBuild, er) && ApplicationInfo.CountDifferences(this.fingerprint, er, oldBuild) > tolerance)
			{
				session.LogMessage(StringLookup.GetString(1159764185), fingerprint, er.GetValuesText());
				if (raiseError)
					session.ReportError(StringLookup.GetString(1159763973), this, new object[] {null, this, fingerprint});
				return false;                   
			}
		}
		session.LogMessage(StringLookup.GetString(1159763742));
		return true;
	}

	/// <summary>
	/// Desktop always matches here; Desktop and Laptop are told apart at Bind time through
	/// IsCompatibleFingerprint. An unrecognised kind returns false.
	/// </summary>
	public bool MatchesMachineKind() {
		if (this.machineKind == MachineKind.Any)
			return true;
		if (this.machineKind == MachineKind.Virtual)
			return ApplicationInfo.IsVirtualMachine();
		else if (this.machineKind == MachineKind.Physical)
			return !ApplicationInfo.IsVirtualMachine();
		else if (this.machineKind == MachineKind.Laptop)
			return ApplicationInfo.IsLaptop();
		else if (this.machineKind == MachineKind.Desktop)
			return true;
		return false;
	}

	/// <summary>
	/// Returns true only when adaptive fingerprinting is on and the current fingerprint is within
	/// the update tolerance of the live values. In that case it records the machine's fresh
	/// fingerprint as currentFingerprint, setting the field directly with no lock check, so small
	/// hardware drift builds up step by step instead of being measured from the first binding.
	/// </summary>
	private bool TryUpdateFingerprint(bool oldBuild, ApplicationInfo anchorDate) {
		if (this.adaptiveFingerprint) {
			if (GetCurrentFingerprint() == null || ApplicationInfo.CountDifferences(GetCurrentFingerprint(), anchorDate, oldBuild) > GetUpdateTolerance())
				return false;
			string newDate = anchorDate.GetFingerprint(false, null);
			if (newDate != currentFingerprint) {
				currentFingerprint = newDate;
				OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764908), this));
			}
		}
		else return false;
		return true;
	}

	public bool IsLicensed(LicenseSession session) {
		return this.IsLicensed(session, false);
	}
	#endregion

	#region Xml

	/// <summary>
	/// Assigns fields directly, with no events or lock check. It returns false without reading
	/// further when the product id attribute is missing, though the name has already been taken by
	/// then. Missing optional attributes reset to the same defaults that WriteXml omits.
	/// </summary>
	internal bool ReadXml(XmlReader reader) {
		CallerGuard.ThrowIfNull((object)reader, StringLookup.GetString(1159763749));
		this.name = reader.GetAttribute(StringLookup.GetString(1159763770));
		string s = reader.GetAttribute(StringLookup.GetString(1159763789));
		if (s == null) return false;
		productId = SecurityConfig.ParseInt(s);
		s = reader.GetAttribute(StringLookup.GetString(1159763777));
		if (s != null) {
			tolerance = SecurityConfig.ParseInt(s);
		}
		else {
			tolerance = 3;
		}
		s = reader.GetAttribute(StringLookup.GetString(1159763793));
		if (s != null) {
			updateTolerance = SecurityConfig.ParseInt(s);
		}
		else {
			updateTolerance = -1;
		}
		s = reader.GetAttribute(StringLookup.GetString(1159763835));
		if (s != null) {
			machineKind = (MachineKind)SecurityConfig.ParseInt(s);
		}
		else {
			machineKind = MachineKind.Any;
		}
		s = reader.GetAttribute(StringLookup.GetString(1159763845));
		if (s != null) {
			// Any text other than the lookup value, including a different letter case, reads as
			// false.
			isSimulated = s == StringLookup.GetString(1159758045);
		}
		else {
			isSimulated = false;
		}
		this.fingerprint = reader.GetAttribute(StringLookup.GetString(1159763881));	
		this.licenseId = reader.GetAttribute(StringLookup.GetString(1159763900));
		this.rehostCode = reader.GetAttribute(StringLookup.GetString(1159763909));
		this.rehostFingerprint = reader.GetAttribute(StringLookup.GetString(1159763926));
		this.currentFingerprint = reader.GetAttribute(StringLookup.GetString(1159763943));
		this.adaptiveFingerprint = reader.GetAttribute(StringLookup.GetString(1159763468)) == StringLookup.GetString(1159758045);
		this.checksum = reader.GetAttribute(StringLookup.GetString(1159763473));
		s = reader.GetAttribute(StringLookup.GetString(1159763516));
		if (s != null) {
			activationDate = SecurityConfig.ParseUtcDateTime(s);
		}
		else {
			activationDate = DateTime.MinValue;
		}
		rules.Clear();
		// Moves past the key element's start tag. If the next element is a rule, consecutive rule
		// elements are read and other elements skipped until an end tag, which is consumed before
		// the loop stops.
		reader.Read();
		if(reader.IsStartElement() && reader.Name == StringLookup.GetString(1159763533)) {
			while (!reader.EOF) {
				if (reader.IsStartElement()) {
					if (reader.Name == StringLookup.GetString(1159763533)) {
						ProductBindingRule pbr = new ProductBindingRule();
						pbr.ReadXml(reader);
						rules.Add4(pbr);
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
		else if (rules.Count == 0) { // need at least one rule
			rules = ApplicationInfo.GetCurrent().CreateRules();
		}
		return true;
	}

	/// <summary>
	/// Product id and tolerance are always written; other attributes appear only when they differ
	/// from the defaults ReadXml restores.
	/// </summary>
	internal void WriteXml(XmlWriter writer, SaveOptions options) {
		CallerGuard.ThrowIfNull(writer, StringLookup.GetString(1159763521));
		writer.WriteStartElement(StringLookup.GetString(1159765073));
		writer.WriteAttributeString(StringLookup.GetString(1159763789), productId.ToString());
		writer.WriteAttributeString(StringLookup.GetString(1159763777), tolerance.ToString());
		if (updateTolerance != -1)
			writer.WriteAttributeString(StringLookup.GetString(1159763793), updateTolerance.ToString());
		if (adaptiveFingerprint)
			writer.WriteAttributeString(StringLookup.GetString(1159763468), StringLookup.GetString(1159758045));
		if (name != null)
			writer.WriteAttributeString(StringLookup.GetString(1159763770), name);
		if (machineKind != MachineKind.Any)
			writer.WriteAttributeString(StringLookup.GetString(1159763835), ((int)machineKind).ToString());
		if (isSimulated)
			writer.WriteAttributeString(StringLookup.GetString(1159763845), StringLookup.GetString(1159758045));
		if (fingerprint != null)
			writer.WriteAttributeString(StringLookup.GetString(1159763881), fingerprint);
		if (licenseId != null)
			writer.WriteAttributeString(StringLookup.GetString(1159763900), licenseId);
		// Activation state is written only for Full saves, so any other option loses the checksum,
		// rehost data, activation date and current fingerprint when the key is read back.
		if (options == SaveOptions.Full) {
			if (checksum != null)
				writer.WriteAttributeString(StringLookup.GetString(1159763473), checksum);
			if (rehostFingerprint != null)
				writer.WriteAttributeString(StringLookup.GetString(1159763926), rehostFingerprint);
			if (rehostCode != null)
				writer.WriteAttributeString(StringLookup.GetString(1159763909), rehostCode);
			if (activationDate != DateTime.MinValue)
				writer.WriteAttributeString(StringLookup.GetString(1159763516), SecurityConfig.FormatDateTime(activationDate));
			if (currentFingerprint != null)
				writer.WriteAttributeString(StringLookup.GetString(1159763943), currentFingerprint);
		}
		if (!ApplicationInfo.IsDefaultRules(rules)) {
			foreach (ProductBindingRule rule in rules)
				rule.WriteXml(writer);
		}
		writer.WriteEndElement();
	}

	#endregion

	/// <summary>
	/// Captures the running machine's values as selected by this key's rules.
	/// </summary>
	public ApplicationInfo CreateMachineInfo() {
		return new ApplicationInfo(rules);
	}

	#region Rehosting

	public bool Rehost(LicenseSession session, string code) {
		return Rehost(session, code, null);
	}

	/// <summary>
	/// Throws on a null code and refuses a code already listed in the stored keys, using the same
	/// test as IsLicensed. Without an explicit fingerprint it uses this machine's. A code whose
	/// build date is earlier than the session issue time is also refused.
	/// </summary>
	internal bool Rehost(LicenseSession session, string code, string newFingerprint) {
		CallerGuard.ThrowIfNull(code, StringLookup.GetString(1159763909));
		if (source != null) {
			string[] addedSignings = source.GetStoredKeys();
			if (addedSignings != null) {
				foreach (string day in addedSignings) {
					if (day.StartsWith(StringLookup.GetString(1159765650)) && string.Compare(day, 3, code, 0, code.Length, true) == 0) {
						return false;
					}
				}
			}
		}
		if (newFingerprint == null)
			newFingerprint = CreateMachineInfo().GetFingerprint(false, null);
		DateTime buildDate;
		if (!session.TryValidateCode(code, source, this, newFingerprint, out buildDate))
			return false;
		if (buildDate < session.GetIssueTime())
			return false;
		// Fields are set directly, without EnsureWritable, and currentFingerprint is cleared so
		// adaptive tracking starts again from the new rehost fingerprint.
		rehostFingerprint = newFingerprint;
		rehostCode = code;
		activationDate = session.GetIssueTime();
		currentFingerprint = null;
		isRehosted = true;
		// Saves through the source item, so this path expects source to be set.
		GetSource().SaveRecordState(session, this);
		OnChanged(new ChangedEventArgs(StringLookup.GetString(1159761880), this));
		return true;
	}

	/// <summary>
	/// Clears all rehost state, then takes the activation date and checksum from licenseInfo, or
	/// uses UtcNow and null. SetFingerprint runs last, so it may replace the fresh license id when
	/// the owner assigns ids. If the fingerprint is unchanged, SetFingerprint does nothing, and no
	/// Changed event reflects the other fields reset here.
	/// </summary>
	public bool Bind(string finalKeyOverride, ILicenseSummary licenseInfo) {
		EnsureWritable();
		if (!IsCompatibleFingerprint(finalKeyOverride))
			return false;
		rehostCode = null;
		rehostFingerprint = null;
		currentFingerprint = null;
		activationDate = licenseInfo == null ? DateTime.UtcNow : licenseInfo.GetExpiration();
		checksum = licenseInfo == null ? null : licenseInfo.GetChecksum();
		licenseId = Guid.NewGuid().ToString(StringLookup.GetString(1159766508));
		SetFingerprint(finalKeyOverride);
		return true;
	}

	public bool Bind(string finalKeyOverride) {
		return Bind(finalKeyOverride, (ILicenseSummary)null);
	}

	/// <summary>
	/// Desktop keys reject laptop fingerprints and Laptop keys require them; every other kind
	/// accepts any fingerprint.
	/// </summary>
	public bool IsCompatibleFingerprint(string finalKeyOverride) {
		if (machineKind == MachineKind.Desktop) {
			if (ApplicationInfo.IsLaptopFingerprint(finalKeyOverride))
				return false;
		}
		else if (machineKind == MachineKind.Laptop) {
			if (!ApplicationInfo.IsLaptopFingerprint(finalKeyOverride))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Takes the original key's effective fingerprint, which is its rehost value when present, as
	/// the new base fingerprint. It also copies activation date, tolerance and license id, and
	/// marks this key rehosted so IsLicensed treats it as current.
	/// </summary>
	internal void CopyFrom(KeyInfo originalKey) {
		fingerprint = originalKey.GetFingerprint();
		rehostCode = null;
		rehostFingerprint = null;
		currentFingerprint = null;
		activationDate = originalKey.activationDate;
		tolerance = originalKey.tolerance;
		licenseId = originalKey.licenseId;
		isRehosted = true;
		OnChanged(new ChangedEventArgs(StringLookup.GetString(1159764889), this));        
	}

	#endregion

	public override String ToString() {
		string ret = null;
		if (name != null)
			ret = string.Format(StringLookup.GetString(1159763542), name, productId) ;
		else
			ret = Formatter.FormatMessage(StringLookup.GetString(1159764947) + machineKind.ToString(), productId);
		// A suffix is appended only when the key is bound to a fingerprint.
		if (IsEmpty()) return ret;
		return ret + StringLookup.GetString(1159767720);
	}

	#endregion				


	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void ClearActivation() {
		rehostCode = null;
		activationDate = DateTime.MinValue;
		rehostFingerprint = null;
		currentFingerprint = null;
	}


}
