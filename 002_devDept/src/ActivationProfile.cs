/*
 * Holds one activation slot of a license: its key, a key override, the key it is bound to, an
 * instance id, grace days, a machine kind and an ActivationList2 of machine entries. Setters
 * guarded by EnsureWritable throw once IChangeNotifier.Reset has locked the object, and they
 * notify subscribers only when the value really changes. Validate checks that a key, a store and a
 * matching machine kind are present, rejects keys found among the store's stored keys, and then
 * compares the key or override with a profile built from the entries, within the grace days.
 * Activate and Register rewrite the binding fields, and ReadXml and WriteXml persist them as
 * attributes with entry child elements.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;

[System.Serializable]
internal sealed class ActivationProfile : IChangeNotifier
{
	/// <summary>
	/// Set only by IChangeNotifier.Reset; after that every setter that calls EnsureWritable throws.
	/// </summary>
	private bool isLocked;
	/// <summary>
	/// Set by Activate and CopyFrom and never read from or written to XML; in Validate it turns
	/// recalcTrialSeed off.
	/// </summary>
	private bool wasActivated;
	private ItemChangedHandler changed;
	private bool floating;
	private MachineKind machineKind;
	private bool blocked;
	private string key;
	private string keyOverride;
	private string cachedKey;
	private string boundTo;
	private string instanceId;
	internal int number;
	private string displayName;
	private string alias;
	internal ActivationLicense store;
	private int graceDays = 3;
	/// <summary>
	/// -1 means no override: GetEffectiveGrace then falls back to graceDays, and WriteXml leaves
	/// the attribute out.
	/// </summary>
	private int graceOverride = -1;
	private ActivationList2 activations = ExtendedDiagnostics.GetDefault().CreateEntries();
	/// <summary>
	/// MinValue stands for unset; WriteXml omits it and ReadXml restores it when the attribute is
	/// absent.
	/// </summary>
	private System.DateTime activatedAt = System.DateTime.MinValue;

	public ActivationProfile()
	{
	}

	/// <summary>
	/// Lock-free add: it takes a snapshot of the delegate, combines it with the handler and retries
	/// if another thread replaced the field before CompareExchange, so no subscription is lost
	/// under concurrent calls.
	/// </summary>
	public void Subscribe(ItemChangedHandler handler)
	{
		ItemChangedHandler snapshot;
		do
		{
			snapshot = this.changed;
		}
		while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.changed, (ItemChangedHandler)Delegate.Combine(snapshot, handler), snapshot), snapshot));
	}

	public void Unsubscribe(ItemChangedHandler handler)
	{
		ItemChangedHandler snapshot;
		do
		{
			snapshot = this.changed;
		}
		while (!object.ReferenceEquals(Interlocked.CompareExchange(ref this.changed, (ItemChangedHandler)Delegate.Remove(snapshot, handler), snapshot), snapshot));
	}

	private void OnChanged(ChangedEventArgs args)
	{
		if (changed != null)
		{
			changed(this, args);
		}
	}

	public int GetGraceDays()
	{
		return this.graceDays;
	}

	/// <summary>
	/// The lock check comes before the comparison, so a locked profile throws even when the value
	/// would not change.
	/// </summary>
	public void SetGraceDays(int value)
	{
		this.EnsureWritable();

		if (this.graceDays != value)
		{
			this.graceDays = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950021), this));
		}
	}

	/// <summary>
	/// With graceOverride 5 and graceDays 3 this returns 5; with graceOverride -1 it returns 3.
	/// </summary>
	public int GetEffectiveGrace()
	{
		if (this.graceOverride != -1)
		{
			return this.graceOverride;
		}
		return this.graceDays;
	}

	public void SetGraceOverride(int value)
	{
		this.EnsureWritable();

		if (this.graceOverride != value)
		{
			this.graceOverride = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950037), this));
		}
	}

	public bool GetFloating()
	{
		return this.floating;
	}

	public void SetFloating(bool value)
	{
		this.EnsureWritable();

		if (this.floating != value)
		{
			this.floating = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950067), this));
		}
	}

	public ActivationList2 GetActivations()
	{
		return this.activations;
	}

	public MachineKind GetMachineKind()
	{
		return this.machineKind;
	}

	/// <summary>
	/// Unlike the other setters, this neither checks the lock nor raises a change notification.
	/// </summary>
	public void SetMachineKind(MachineKind value)
	{
		this.machineKind = value;
	}

	public bool GetBlocked()
	{
		return this.blocked;
	}

	public void SetBlocked(bool value)
	{
		this.EnsureWritable();

		if (this.blocked != value)
		{
			this.blocked = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950478), this));
		}
	}

	/// <summary>
	/// A non-null keyOverride hides key, so callers see the override first.
	/// </summary>
	public string GetKey()
	{
		if (this.keyOverride != null)
		{
			return this.keyOverride;
		}
		return this.key;
	}

	public void SetKey(string value)
	{
		this.EnsureWritable();

		// The comparison runs before whitespace is turned into null, so a blank value still counts
		// as a change against a null key.
		if (this.key != value)
		{
			if (value != null && value.Trim().Length == 0)
			{
				value = null;
			}

			// When the store's license uses instance ids, every key change creates a new GUID, and
			// clearing the key clears the id.
			if (this.store != null && this.store.GetLicense() != null && this.store.GetLicense().UsesInstanceIds())
			{
				this.instanceId = value == null ? null : System.Guid.NewGuid().ToString(StringTable.Get(-908950506));
			}

			this.key = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950514), this));
			// Runs after the key notification, so a new key always drops an old override and fires
			// a second notification if one was set.
			this.SetKeyOverride(null);
		}
	}

	public string GetKeyOverride()
	{
		return this.keyOverride;
	}

	public void SetKeyOverride(string value)
	{
		this.EnsureWritable();

		if (this.keyOverride != value)
		{
			if (value != null && value.Trim().Length == 0)
			{
				value = null;
			}

			this.keyOverride = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908947550), this));
		}
	}

	/// <summary>
	/// The lookup goes cachedKey, then keyOverride, then key, through GetKey.
	/// </summary>
	public string GetCachedKey()
	{
		if (this.cachedKey != null)
		{
			return this.cachedKey;
		}
		return this.GetKey();
	}

	public void SetCachedKey(string value)
	{
		this.EnsureWritable();

		if (this.cachedKey != value)
		{
			this.cachedKey = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950527), this));
		}
	}

	public string GetBoundTo()
	{
		return this.boundTo;
	}

	public void SetBoundTo(string value)
	{
		this.EnsureWritable();

		if (this.boundTo != value)
		{
			if (value != null && value.Trim().Length == 0)
			{
				value = null;
			}

			this.boundTo = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908947535), this));
		}
	}

	public string GetInstanceId()
	{
		return this.instanceId;
	}

	public void SetInstanceId(string value)
	{
		this.EnsureWritable();

		if (this.instanceId != value)
		{
			this.instanceId = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950418), this));
		}
	}

	public System.DateTime GetActivatedAt()
	{
		return this.activatedAt;
	}

	public void SetActivatedAt(System.DateTime value)
	{
		this.EnsureWritable();

		if (this.activatedAt != value)
		{
			this.activatedAt = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950441), this));
		}
	}

	public int GetNumber()
	{
		return this.number;
	}

	public string GetDisplayName()
	{
		// The fallback name is formatted from a resource whose key is the table string followed by
		// the machine kind name, with number as its argument.
		return this.displayName ?? ResourceFormatter.Format(StringTable.Get(-908950464) + this.machineKind.ToString(), this.number);
	}

	public void SetDisplayName(string value)
	{
		this.EnsureWritable();

		if (this.displayName != value)
		{
			this.displayName = value;
			this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950352), this));
		}
	}

	public string GetAlias()
	{
		return this.alias;
	}

	/// <summary>
	/// An alias equal to the display name is stored as null; the value is trimmed only after that
	/// comparison, and no lock check or notification takes place.
	/// </summary>
	public void SetAlias(string value)
	{
		if (value == null || value == this.GetDisplayName())
		{
			this.alias = null;
			return;
		}
		this.alias = value.Trim();
	}

	public ActivationLicense GetStore()
	{
		return this.store;
	}

	public bool HasNoKey()
	{
		// Reads the raw fields, so it is true exactly when GetKey would return null.
		return key == null && keyOverride == null;
	}

	/// <summary>
	/// Locks the profile for writing and resets its entry list.
	/// </summary>
	void IChangeNotifier.Reset()
	{
		this.isLocked = true;
		this.activations.Reset();
	}

	private void EnsureWritable()
	{
		if (this.isLocked)
		{
			throw new LicensingException(StringTable.Get(-908950357), StringTable.Get(-908950382));
		}
	}

	public bool Validate(LicenseValidator validator, bool reportErrors)
	{
		// Every call traces its inputs first; the first three failure paths below return false
		// without adding a failure.
		validator.Trace(StringTable.Get(-908950278), this.number, this.machineKind, this.GetKey(), this.GetKeyOverride(), this.GetBoundTo());

		if (this.key == null && this.keyOverride == null)
		{
			return false;
		}

		if (this.store == null)
		{
			return false;
		}

		if (!this.IsMachineMatch())
		{
			validator.Trace(StringTable.Get(-908944603));
			return false;
		}

		// recalcTrialSeed is true unless the license settings report IsolatedStorage, and it is
		// forced off after an activation in this instance; only then do the blocked check and the
		// recalc flag passed to Compare take effect.
		bool recalcTrialSeed = !(this.store.GetLicense().GetSettings().GetStatus() == LicenseStatus.IsolatedStorage);
		if (recalcTrialSeed && this.wasActivated)
		{
			recalcTrialSeed = false;
		}

		validator.Trace(StringTable.Get(-908944625), recalcTrialSeed, this.wasActivated, this.blocked);

		if (recalcTrialSeed && this.blocked)
		{
			if (reportErrors)
			{
				validator.AddFailure(StringTable.Get(-908944563), this, null, ErrorSeverity.Normal, this);
			}

			return false;
		}

		System.String[] trialSeedVariations = null;
		if (this.store != null)
		{
			// LoadStoredKeys may return null; the trace then joins an empty array.
			trialSeedVariations = this.store.LoadStoredKeys();
		}

		validator.Trace(StringTable.Get(-908944470), string.Join(StringTable.Get(-908939506), trialSeedVariations ?? new string[] { }));

		// A bound profile (boundTo set by Activate) is checked against its activation key and
		// keyOverride; an unbound one against its instanceId and key.
		if (this.boundTo != null)
		{
			validator.Trace(StringTable.Get(-908944494));

			if (trialSeedVariations != null)
			{
				foreach (System.String cS in trialSeedVariations)
				{
					// A stored entry matches when it starts with the table prefix and its text
					// after the first three characters equals boundTo, ignoring case, over
					// boundTo's length.
					if (cS.StartsWith(StringTable.Get(-908948001)) && string.Compare(cS, 3, this.boundTo, 0, this.boundTo.Length, true) == 0)
					{
						validator.Trace(StringTable.Get(-908944398));

						if (reportErrors)
						{
							validator.AddFailure(StringTable.Get(-908944836), this, null, ErrorSeverity.Low, this);
						}

						return false;
					}
				}
			}

			System.DateTime expiration;

			// The expiration read here is not used; only success or failure of reading the bound
			// key matters.
			if (!validator.TryReadKey(this.boundTo, this.store, this, null, out expiration))
			{
				validator.Trace(StringTable.Get(-908944862));

				if (reportErrors)
				{
					validator.AddFailure(StringTable.Get(-908944894), this, null, this);
				}

				return false;
			}
			else
			{
				ExtendedDiagnostics trial = new ExtendedDiagnostics(this.activations);
				// The grace limit here is graceDays, not GetEffectiveGrace; for example a Compare
				// result of 4 with graceDays 3 fails, while 3 passes, unless the floating check
				// succeeds first.
				if (!this.MatchesFloatingProfile(recalcTrialSeed, trial) && ExtendedDiagnostics.Compare(this.keyOverride, trial, recalcTrialSeed) > this.graceDays)
				{
					validator.Trace(StringTable.Get(-908944802), this.keyOverride, trial.Describe());

					if (reportErrors)
					{
						validator.AddFailure(StringTable.Get(-908944742), this, null, this, this.keyOverride);
					}
					return false;
				}
			}
		}
		else
		{
			validator.Trace(StringTable.Get(-908944641));

			// Without an instance id an unbound profile cannot be validated and fails without a
			// reported failure.
			if (this.instanceId == null)
			{
				validator.Trace(StringTable.Get(-908944673));
				return false;
			}

			if (trialSeedVariations != null)
			{
				System.String m = this.instanceId;
				foreach (System.String cS in trialSeedVariations)
				{
					if (cS.StartsWith(StringTable.Get(-908947995)) && string.Compare(cS, 3, m, 0, m.Length, true) == 0)
					{
						validator.Trace(StringTable.Get(-908945127), this.instanceId);

						if (reportErrors)
						{
							validator.AddFailure(StringTable.Get(-908944836), this, null, ErrorSeverity.Low, this);
						}

						return false;
					}
				}
			}

			ExtendedDiagnostics trial = new ExtendedDiagnostics(this.activations);

			// The same distance test as the bound branch, but against key instead of keyOverride.
			if (!this.MatchesFloatingProfile(recalcTrialSeed, trial) && ExtendedDiagnostics.Compare(this.key, trial, recalcTrialSeed) > this.graceDays)
			{
				validator.Trace(StringTable.Get(-908945074), this.key, trial.Describe());

				if (reportErrors)
				{
					validator.AddFailure(StringTable.Get(-908944742), this, null, this, this.key);
				}

				return false;
			}
		}

		validator.Trace(StringTable.Get(-908945005));
		return true;
	}

	/// <summary>
	/// Desktop accepts any machine here, while CanUseOn rejects laptop hashes for Desktop; a kind
	/// not listed returns false.
	/// </summary>
	public bool IsMachineMatch()
	{
		if (this.machineKind == MachineKind.Any)
		{
			return true;
		}
		else if (this.machineKind == MachineKind.Virtual)
		{
			return ExtendedDiagnostics.IsVirtualMachine();
		}
		else if (this.machineKind == MachineKind.Physical)
		{
			return !ExtendedDiagnostics.IsVirtualMachine();
		}
		else if (this.machineKind == MachineKind.Laptop)
		{
			return ExtendedDiagnostics.IsLaptop();
		}
		else if (this.machineKind == MachineKind.Desktop)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only floating profiles can match; the cached key (or its GetKey fallback) must be within the
	/// effective grace of the current profile, and on success the current hash replaces cachedKey
	/// directly, skipping EnsureWritable, so this also works on a locked profile.
	/// </summary>
	private bool MatchesFloatingProfile(bool recalc, ExtendedDiagnostics profile)
	{
		if (this.floating)
		{
			if (this.GetCachedKey() == null || ExtendedDiagnostics.Compare(this.GetCachedKey(), profile, recalc) > this.GetEffectiveGrace())
			{
				return false;
			}
			else
			{
				string hash = profile.GetHash(false, null);
				// Compares with the field rather than GetCachedKey, so a match reached through the
				// key fallback still stores the new hash.
				if (hash != this.cachedKey)
				{
					this.cachedKey = hash;
					this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950527), this));
				}
			}
		}
		else
			return false;
		return true;
	}

	public bool Validate(LicenseValidator validator)
	{
		return Validate(validator, false);
	}

	/// <summary>
	/// Reads attributes of the current element; missing optional ones go back to their defaults,
	/// and a missing number returns false after displayName has already been assigned.
	/// </summary>
	internal bool ReadXml(System.Xml.XmlReader reader)
	{
		ArgumentGuard.NotNull(reader, StringTable.Get(-908944902));

		this.displayName = reader.GetAttribute(StringTable.Get(-908944913));

		string h = reader.GetAttribute(StringTable.Get(-908944926));

		if (h == null)
		{
			return false;
		}

		this.number = SupportUtilities.ParseDigits(h);

		h = reader.GetAttribute(StringTable.Get(-908944938));

		if (h != null)
		{
			this.graceDays = SupportUtilities.ParseDigits(h);
		}
		else
		{
			this.graceDays = 3;
		}

		h = reader.GetAttribute(StringTable.Get(-908944954));
		if (h != null)
		{
			this.graceOverride = SupportUtilities.ParseDigits(h);
		}
		else
		{
			this.graceOverride = -1;
		}

		h = reader.GetAttribute(StringTable.Get(-908945368));

		if (h != null)
		{
			this.machineKind = (MachineKind)SupportUtilities.ParseDigits(h);
		}
		else
		{
			this.machineKind = MachineKind.Any;
		}

		h = reader.GetAttribute(StringTable.Get(-908945382));

		if (h != null)
		{
			// Blocked and floating are true only when the attribute equals that exact table
			// string; any other text gives false.
			this.blocked = h == StringTable.Get(-908947495);
		}
		else
		{
			this.blocked = false;
		}

		this.key = reader.GetAttribute(StringTable.Get(-908945282));
		this.instanceId = reader.GetAttribute(StringTable.Get(-908945295));
		this.boundTo = reader.GetAttribute(StringTable.Get(-908945318));
		this.keyOverride = reader.GetAttribute(StringTable.Get(-908945333));
		this.cachedKey = reader.GetAttribute(StringTable.Get(-908945228));
		this.floating = reader.GetAttribute(StringTable.Get(-908945247)) == StringTable.Get(-908947495);
		this.alias = reader.GetAttribute(StringTable.Get(-908945274));

		h = reader.GetAttribute(StringTable.Get(-908945167));

		if (h != null)
		{
			this.activatedAt = SupportUtilities.ParseUtcTimestamp(h);
		}
		else
		{
			this.activatedAt = System.DateTime.MinValue;
		}

		this.activations.Clear();

		// Moves past the profile's start element; if an entry element follows, entries are read
		// until the first node that is not a start element, which is consumed, and foreign
		// elements are skipped.
		reader.Read();

		if (reader.IsStartElement() && reader.Name == StringTable.Get(-908945182))
		{
			while (!reader.EOF)
			{
				if (reader.IsStartElement())
				{
					if (reader.Name == StringTable.Get(-908945182))
					{
						ProfileEntry time = new ProfileEntry();
						time.ReadXml(reader);
						this.activations.AddItem(time);
					}
					else
					{
						reader.Skip();
					}
				}
				else
				{
					reader.Read();
					break;
				}
			}
		}
		else if (this.activations.Count == 0)
		{
			this.activations = ExtendedDiagnostics.GetDefault().CreateEntries();
		}

		return true;
	}

	/// <summary>
	/// number and graceDays are always written and defaults are left out; alias, keyOverride,
	/// boundTo, activatedAt and cachedKey are written only in the full format, so other formats do
	/// not keep the binding.
	/// </summary>
	internal void WriteXml(System.Xml.XmlWriter writer, IXmlContext format)
	{
		ArgumentGuard.NotNull(writer, StringTable.Get(-908945194));

		writer.WriteStartElement(StringTable.Get(-908950626));

		writer.WriteAttributeString(StringTable.Get(-908944926), this.number.ToString());
		writer.WriteAttributeString(StringTable.Get(-908944938), this.graceDays.ToString());
		if (this.graceOverride != -1)
		{
			writer.WriteAttributeString(StringTable.Get(-908944954), this.graceOverride.ToString());
		}

		if (this.floating)
		{
			writer.WriteAttributeString(StringTable.Get(-908945247), StringTable.Get(-908947495));
		}

		if (this.displayName != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908944913), this.displayName);
		}

		if (this.machineKind != MachineKind.Any)
		{
			writer.WriteAttributeString(StringTable.Get(-908945368), ((System.Int32)this.machineKind).ToString());
		}

		if (this.blocked)
		{
			writer.WriteAttributeString(StringTable.Get(-908945382), StringTable.Get(-908947495));
		}

		if (this.key != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908945282), this.key);
		}

		if (this.instanceId != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908945295), this.instanceId);
		}

		if (format == IXmlContext.FormatType_Full && this.alias != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908945274), this.alias);
		}

		if (format == IXmlContext.FormatType_Full && this.keyOverride != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908945333), this.keyOverride);
		}

		if (format == IXmlContext.FormatType_Full && this.boundTo != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908945318), this.boundTo);
		}

		if (format == IXmlContext.FormatType_Full && this.activatedAt != System.DateTime.MinValue)
		{
			writer.WriteAttributeString(StringTable.Get(-908945167), SupportUtilities.FormatTimestamp(this.activatedAt));
		}

		if (format == IXmlContext.FormatType_Full && this.cachedKey != null)
		{
			writer.WriteAttributeString(StringTable.Get(-908945228), this.cachedKey);
		}

		if (!ExtendedDiagnostics.IsEmpty(this.activations))
		{
			foreach (ProfileEntry time in this.activations)
			{
				time.WriteXml(writer);
			}
		}

		writer.WriteEndElement();
	}

	public ExtendedDiagnostics CreateMachineInfo()
	{
		return new ExtendedDiagnostics(this.activations);
	}

	public bool Activate(LicenseValidator validator, string activationKey)
	{
		return Activate(validator, activationKey, null);
	}

	/// <summary>
	/// Refuses an activation key that matches a stored key entry using the same prefix test as
	/// Validate; machineHash defaults to the hash of the current entry profile.
	/// </summary>
	internal bool Activate(LicenseValidator validator, string activationKey, string machineHash)
	{
		ArgumentGuard.NotNull(activationKey, StringTable.Get(-908945318));

		if (this.store != null)
		{
			System.String[] ids = this.store.LoadStoredKeys();
			if (ids != null)
			{
				foreach (System.String cN in ids)
				{
					if (cN.StartsWith(StringTable.Get(-908948001)) && string.Compare(cN, 3, activationKey, 0, activationKey.Length, true) == 0)
					{
						return false;
					}
				}
			}
		}

		if (machineHash == null)
		{
			machineHash = this.CreateMachineInfo().GetHash(false, null);
		}

		System.DateTime expiration;

		if (!validator.TryReadKey(activationKey, this.store, this, machineHash, out expiration))
		{
			return false;
		}

		// The key's expiration must not be earlier than the validator's expiry time; for example a
		// key expiring a day before it is refused.
		if (expiration < validator.GetExpiryTime())
		{
			return false;
		}

		// These fields are written directly without EnsureWritable; the override becomes the
		// machine hash and the activation key becomes the binding, which is what the bound branch
		// of Validate later checks.
		this.keyOverride = machineHash;
		this.boundTo = activationKey;
		this.activatedAt = validator.GetExpiryTime();
		this.cachedKey = null;
		this.wasActivated = true;

		// Stored before the notification is raised, so subscribers see the persisted state.
		this.GetStore().StoreEntryKeys(validator, this);
		this.OnChanged(new ChangedEventArgs(StringTable.Get(-908937176), this));

		return true;
	}

	/// <summary>
	/// The new key itself is passed to CanUseOn as the hash to test against the machine kind.
	/// </summary>
	public bool Register(string newKey, ILicenseDetails details)
	{
		this.EnsureWritable();

		if (!this.CanUseOn(newKey))
		{
			return false;
		}

		this.boundTo = null;
		this.keyOverride = null;
		this.cachedKey = null;

		// With no details, the activation time is the current UTC time and the alias is cleared.
		this.activatedAt = details == null ? System.DateTime.UtcNow : details.GetExpiryDate();
		this.alias = details == null ? null : details.GetIssuer();

		// A new instance id is set even when SetKey below finds the same key and changes nothing;
		// SetKey may also replace it again for licenses that use instance ids.
		this.instanceId = System.Guid.NewGuid().ToString(StringTable.Get(-908950506));
		this.SetKey(newKey);
		return true;
	}

	public bool Register(string newKey)
	{
		return this.Register(newKey, null);
	}

	/// <summary>
	/// Desktop rejects laptop hashes, Laptop requires them, and every other kind accepts any hash.
	/// </summary>
	public bool CanUseOn(string hash)
	{
		switch (this.machineKind)
		{
			case MachineKind.Desktop:
				if (ExtendedDiagnostics.IsLaptopHash(hash))
				{
					return false;
				}
				break;
			case MachineKind.Laptop:
				if (!ExtendedDiagnostics.IsLaptopHash(hash))
				{
					return false;
				}
				break;
		}

		return true;
	}

	internal void CopyFrom(ActivationProfile other)
	{
		// Takes the other profile's effective key, so its override if one is set, clears the
		// binding, and raises one key notification without a lock check.
		this.key = other.GetKey();
		this.boundTo = null;
		this.keyOverride = null;
		this.cachedKey = null;

		this.activatedAt = other.activatedAt;
		this.graceDays = other.graceDays;
		this.instanceId = other.instanceId;
		this.wasActivated = true;

		this.OnChanged(new ChangedEventArgs(StringTable.Get(-908950514), this));
	}

	public override string ToString()
	{
		string qtySpecifier = null;

		if (this.displayName != null)
		{
			qtySpecifier = string.Format(StringTable.Get(-908950116), this.displayName, this.number);
		}
		else
		{
			qtySpecifier = ResourceFormatter.Format(StringTable.Get(-908950464) + this.machineKind.ToString(), this.number);
		}

		// The suffix is appended only when a key or override is present.
		if (this.HasNoKey())
		{
			return qtySpecifier;
		}
		return qtySpecifier + StringTable.Get(-908943050);
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
	public void ResetBinding()
	{
		// Clears only binding state without a lock check or notification; key and instanceId stay,
		// so Validate takes the unbound branch afterwards.
		this.boundTo = null;
		this.activatedAt = System.DateTime.MinValue;
		this.keyOverride = null;
		this.cachedKey = null;
	}
}
