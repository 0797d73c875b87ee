/*
 * A licensable item that keeps its settings and a usage counter, raises a property change on each
 * edit and round-trips the settings through XML attributes. The counter lives in three layers: the
 * serialized counter field; the cachedCounter, cachedMinimum and cachedFallback fields, where -1
 * means not loaded; and persistent values written by ApplyCounter, ResetCounter and
 * TryLoadCounter. Validation sends each license item's counter and fallback to the configured
 * servers in turn. On a successful reply that contains this item, it accepts the server's counter
 * through ApplyCounter. ValidateWithFallback chooses between this server path and a UI flow.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal abstract class LicensedComponent : AttributedNode, ILicensable, FlagHolder, ILicense, ILicenseLimit
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool registered;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isEnabled;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly FeatureList servers;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isTrial;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int tier;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isExpiring;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string licenseKey;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CodeAlgorithm algorithm;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isOffline;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string productName;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int counter;

	public abstract string GetMessage(LicenseValidator2 validator);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int step = 1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cachedCounter = -1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cachedMinimum = -1;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int cachedFallback = -1;

	protected LicensedComponent()
	{
		servers = new FeatureList();
		// Changes to the server list are forwarded as a collection change under a fixed property
		// name.
		servers.SetChangeHandler(new ChangeHandler((object sender, CollectionChangeEventArgs e) =>
		{
			OnCollectionChanged(sender, StringResolver.Lookup(966136838), e);
		}));
	}

	public static readonly string[] Endpoints = new string[] { StringResolver.Lookup(966139644), StringResolver.Lookup(966150263) };

	public bool IsReady
	{
		get { return registered && isEnabled; }
	}

	/// <summary>
	/// This setter and the property setters below all call EnsureWritable first. They raise a
	/// change notification only when the value actually differs.
	/// </summary>
	public void SetRegistered(bool value)
	{
		EnsureWritable();
		if (registered != value)
		{
			registered = value;
			OnPropertyChanged(StringResolver.Lookup(966150215));
		}
	}

	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			EnsureWritable();
			if (isEnabled != value)
			{
				isEnabled = value;
				OnPropertyChanged(StringResolver.Lookup(966150189));
			}
		}
	}

	public int Step
	{
		get { return step; }
		set
		{
			EnsureWritable();
			if (step != value)
			{
				step = value;
				OnPropertyChanged(StringResolver.Lookup(966150205));
			}
		}
	}

	public FeatureList Servers
	{
		get { return servers; }
	}

	public bool IsTrial
	{
		get { return isTrial; }
		set
		{
			EnsureWritable();
			if (isTrial != value)
			{
				isTrial = value;
				OnPropertyChanged(StringResolver.Lookup(966150147));
			}
		}
	}

	public int Tier
	{
		get { return tier; }
		set
		{
			EnsureWritable();
			if (tier != value)
			{
				tier = value;
				OnPropertyChanged(StringResolver.Lookup(966137788));
			}
		}
	}

	public bool IsExpiring
	{
		get { return isExpiring; }
		set
		{
			EnsureWritable();
			if (isExpiring != value)
			{
				isExpiring = value;
				OnPropertyChanged(StringResolver.Lookup(966150164));
			}
		}
	}

	public string LicenseKey
	{
		get { return licenseKey; }
		set
		{
			EnsureWritable();
			if (licenseKey != value)
			{
				licenseKey = value;
				OnPropertyChanged(StringResolver.Lookup(966137748));
			}
		}
	}

	public CodeAlgorithm Algorithm
	{
		get
		{
			// An unset algorithm (0) reads as Advanced. ReadXml also defaults to Advanced, and
			// WriteXml omits both values.
			if (algorithm != 0)
				return algorithm;
			return CodeAlgorithm.Advanced;
		}
		set
		{
			EnsureWritable();
			if (algorithm != value)
			{
				algorithm = value;
				OnPropertyChanged(StringResolver.Lookup(966137728));
			}
		}
	}

	public bool IsOffline
	{
		get { return isOffline; }
		set
		{
			EnsureWritable();
			if (isOffline != value)
			{
				isOffline = value;
				OnPropertyChanged(StringResolver.Lookup(966151163));
			}
		}
	}

	public string GetProductName()
	{
		return productName;
	}

	public void SetProductName(string value)
	{
		EnsureWritable();
		if (productName != value)
		{
			// The text is validated before it is stored or announced.
			ClipboardHelper.ValidateText(value, true);
			productName = value;
			OnPropertyChanged(StringResolver.Lookup(966151104));
		}
	}

	int FlagHolder.GetCounter()
	{
		// Without a license, or with a read-only one, the serialized field is used. Otherwise the
		// persistent value is loaded once, with the field as its default.
		if (GetLicense() == null || GetLicense().IsReadOnly())
			return counter;

		if (cachedCounter == -1)
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966151122), new object[0]);
			object stored = GetPersistentValue(StringResolver.Lookup(966151065), counter, LicenseScope.SharedOrUser);
			if (stored == null)
				cachedCounter = counter;
			else
				cachedCounter = (int)stored;
		}

		LicenseValidator2.WriteLog(StringResolver.Lookup(966151023), new object[] { cachedCounter, counter });
		return cachedCounter;
	}

	void FlagHolder.SetCounter(int value)
	{
		LicenseValidator2.WriteLog(StringResolver.Lookup(966150952), new object[] { value });
		EnsureWritable();
		if (counter != value)
		{
			counter = value;
			// Invalidating the cache makes the next GetCounter read the store again.
			cachedCounter = -1;
			OnPropertyChanged(StringResolver.Lookup(966151065));
		}
	}

	int FlagHolder.GetMaximum()
	{
		return int.MaxValue;
	}

	int FlagHolder.GetMinimum()
	{
		// The persistent minimum is loaded once and defaults to 0.
		if (cachedMinimum == -1)
		{
			object stored = GetPersistentValue(StringResolver.Lookup(966150925), 0, LicenseScope.SharedOrUser);
			if (stored != null)
				cachedMinimum = (int)stored;
			else
				cachedMinimum = 0;
		}
		return cachedMinimum;
	}

	int FlagHolder.ComputeFallback()
	{
		return ComputeFallback();
	}

	protected virtual int ComputeFallback()
	{
		// When the caller check fails, the fallback is GetMaximum, which is int.MaxValue.
		if (!CallerGuard.CallerIsAssignable())
			return ((FlagHolder)this).GetMaximum();

		if (cachedFallback == -1)
		{
			// The persistent fallback is used if present, otherwise the current minimum.
			object stored = GetPersistentValue(StringResolver.Lookup(966150934));
			if (stored != null)
				cachedFallback = (int)stored;
			else
				cachedFallback = ((FlagHolder)this).GetMinimum();
		}
		return cachedFallback;
	}

	public virtual bool TryActivate(LicenseValidator2 validator, string code)
	{
		int value;
		// Short-circuit: the counter is applied only when the code was read successfully, and it
		// is never persisted into the field.
		return validator.TryReadExpiringCode(code, this, out value) && ApplyCounter(value, false);
	}

	private bool ApplyCounter(int value, bool persist)
	{
		// When the caller check fails, this reports success without changing any state.
		if (!CallerGuard.CallerIsAssignable())
		{
			LicenseValidator2.WriteLog(StringResolver.Lookup(966150905), new object[0]);
			return true;
		}

		LicenseValidator2.WriteLog(StringResolver.Lookup(966150873), new object[] { value, persist });
		LicenseValidator2.WriteLog(StringResolver.Lookup(966150814), new object[] { ((FlagHolder)this).GetCounter(), ((FlagHolder)this).GetMaximum() });

		// Only a strictly higher counter passes. With a current counter of 5, a value of 5 is
		// rejected and 6 goes on to the range check.
		if (value <= ((FlagHolder)this).GetCounter() || value > ((FlagHolder)this).GetMaximum())
			return false;

		LicenseValidator2.WriteLog(StringResolver.Lookup(966150725), new object[0]);

		if (IsOutOfRange(value))
			return false;

		// The minimum is raised to the fallback computed before the new counter is stored.
		cachedMinimum = ComputeFallback();
		cachedCounter = value;

		// With persist, the field takes the value and the persistent override is cleared, so
		// GetCounter falls back to the field. Otherwise only the override holds the value.
		if (persist)
		{
			counter = value;
			OnPropertyChanged(StringResolver.Lookup(966151065));
			SetPersistentValue(StringResolver.Lookup(966151065), null);
		}
		else
		{
			SetPersistentValue(StringResolver.Lookup(966151065), value);
		}

		SetPersistentValue(StringResolver.Lookup(966150925), cachedMinimum);
		LicenseValidator2.WriteLog(StringResolver.Lookup(966150693), new object[0]);
		return true;
	}

	public virtual void ResetCounter(LicenseValidator2 validator, int value)
	{
		// Only callers assignable to ProxyItemGroup, or passing the general caller check, may
		// reset.
		if (!CallerGuard.CallerIsAssignableTo(typeof(ProxyItemGroup)) && !CallerGuard.CallerIsAssignable())
			return;

		cachedMinimum = -1;
		cachedCounter = -1;

		// A value of -1 removes both stored values. Any other value stores the counter and clears
		// the minimum.
		if (value == -1)
		{
			SetPersistentValue(StringResolver.Lookup(966151065), null);
			SetPersistentValue(StringResolver.Lookup(966150925), null);
			return;
		}

		SetPersistentValue(StringResolver.Lookup(966151065), value);
		SetPersistentValue(StringResolver.Lookup(966150925), null);
	}

	public virtual bool TryLoadCounter(LicenseValidator2 validator, string code, int offset)
	{
		CallerGuard.ThrowIfNull(code, StringResolver.Lookup(966150657));

		if (!CallerGuard.CallerInCallingAssembly())
			return false;

		if (!isEnabled || !registered)
			return false;

		int length;
		byte[] data;
		if (!validator.TryReadCode(code, GetLicense().GetCodeKey(), out length, out data))
			return false;

		// The mask keeps the low 27 bits: raw bytes reading 0xFFFFFFFF give 134217727. The data
		// must hold four bytes at offset.
		int value = BitConverter.ToInt32(data, offset) & 0x7FFFFFF;
		cachedCounter = value;
		cachedMinimum = 0;
		SetPersistentValue(StringResolver.Lookup(966151065), cachedCounter);
		SetPersistentValue(StringResolver.Lookup(966150925), cachedMinimum);
		return true;
	}

	public ValidationResult Validate(LicenseValidator2 validator, bool reportErrors)
	{
		return RunValidation(validator, reportErrors, null);
	}

	private ValidationResult RunValidation(LicenseValidator2 validator, bool reportErrors, object[] args)
	{
		// Errors are gathered under one node and handed to the validator only when reportErrors is
		// true.
		ValidationErrorNode errors = new ValidationErrorNode(StringResolver.Lookup(966150676), this, null, ErrorSeverity.Normal, new object[0]);

		try
		{
			// With no servers there is nothing to ask, so a low-severity error is added and the
			// result is Invalid.
			if (Servers.Count == 0)
			{
				errors.GetChildren().Add(StringResolver.Lookup(966142171), this, null, ErrorSeverity.Low, new object[0]);
			}
			else
			{
				foreach (string server in Servers)
				{
					LicenseRequest request = new LicenseRequest();
					// Every item in the license, not just this one, sends its counter and fallback
					// under its id plus a fixed suffix. Each item must implement FlagHolder for
					// the cast to succeed.
					LicenseItem[] items = GetLicense().GetItems().ToArray();

					if (items != null)
					{
						foreach (LicenseItem item in items)
						{
							FlagHolder holder = (FlagHolder)item;
							item.Initialize(validator);
							request[item.GetId() + StringResolver.Lookup(966149617)] = holder.GetCounter().ToString();
							request[item.GetId() + StringResolver.Lookup(966149592)] = holder.ComputeFallback().ToString();
						}
					}

					validator.LogMessage(StringResolver.Lookup(966149548), new object[0]);
					ActivationResult result = validator.DispatchToServer(StringResolver.Lookup(966141204), server, this, null, request, false);
					validator.LogMessage(StringResolver.Lookup(966149533), new object[] { result.Succeeded(), result.ShouldRetry() });

					if (result.Succeeded())
					{
						// A retry request ends validation at once, before any counter is applied.
						if (result.ShouldRetry())
							return ValidationResult.Retry;

						FlagHolder match = result.GetLicense().GetItems().Find(GetId()) as FlagHolder;

						// If the reply has no item with this id, the whole returned document is
						// applied and its result is returned.
						if (match == null)
							return validator.ApplyLicenseDocument(result.GetLicense().GetDocument(), result.GetLicense().GetSource());

						validator.LogMessage(StringResolver.Lookup(966149494), new object[0]);

						// The reply is marked loaded and its counter applied under the shared
						// registry lock. On success the serial number is copied from the server's
						// item.
						lock (ContextRegistry.SyncRoot)
						{
							result.GetLicense().SetLoaded(true);

							if (ApplyCounter(match.GetCounter(), true))
							{
								validator.LogMessage(StringResolver.Lookup(966149469), new object[0]);
								GetLicense().SetSerialNumber(match.GetLicense().GetSerialNumber());
								return ValidationResult.Valid;
							}
						}

						// A rejected counter falls through to the exception check and then to the
						// next server.
						validator.LogMessage(StringResolver.Lookup(966149410), new object[0]);
					}

					if (result.GetException() != null)
					{
						LocalizedException localized = result.GetException() as LocalizedException;

						// A LocalizedException supplies its own message key. Other exceptions use
						// a generic key with the server as the argument.
						if (localized == null)
							errors.GetChildren().Add(StringResolver.Lookup(966142028), this, result.GetException(), ErrorSeverity.High, new object[] { server });
						else
							errors.GetChildren().Add(localized.GetMessageKey(), this, result.GetException(), ErrorSeverity.High, new object[] { server });
					}
				}
			}
		}
		catch (ThreadAbortException ex)
		{
			errors.GetChildren().Add(StringResolver.Lookup(966141998), this, ex, ErrorSeverity.Low, new object[0]);
		}

		if (reportErrors)
			validator.ReportError(errors);

		// Every path that does not return earlier ends as Invalid.
		return ValidationResult.Invalid;
	}

	public BackgroundTask BeginValidate(LicenseValidator2 validator, bool reportErrors, EventHandler callback)
	{
		// The same validation runs through a BackgroundTask, which receives the callback.
		return new BackgroundTask(new InvocationTarget(RunValidation), validator, reportErrors, null, callback);
	}

	/// <summary>
	/// Reads the counter and fallback that RunValidation put into the request, using the same key
	/// suffixes. Missing entries keep the field's counter and a fallback of 0.
	/// </summary>
	public virtual void LoadState(LicenseRequest request, int increment)
	{
		EnsureWritable();

		int storedCounter = counter;
		int storedFallback = 0;

		if (request[GetId() + StringResolver.Lookup(966149617)] != null)
			storedCounter = int.Parse(request[GetId() + StringResolver.Lookup(966149617)]);

		if (request[GetId() + StringResolver.Lookup(966149592)] != null)
			storedFallback = int.Parse(request[GetId() + StringResolver.Lookup(966149592)]);

		if (increment == -1)
			increment = -step;

		LicenseValidator2.WriteLog(StringResolver.Lookup(966149394), new object[] { storedCounter, storedFallback, increment });

		// With step 3, an increment of -1 becomes -3. With a fallback of 10 the counter becomes
		// 13. With step 1, -1 is not below -1, so a stored counter of 7 becomes 6.
		if (increment < -1 && storedFallback > 0)
		{
			counter = storedFallback + -increment;
			return;
		}

		counter = storedCounter + increment;
	}

	protected virtual bool IsOutOfRange(int value)
	{
		int fallback = ComputeFallback();
		LicenseValidator2.WriteLog(StringResolver.Lookup(966149290), new object[] { value });
		LicenseValidator2.WriteLog(StringResolver.Lookup(966149253), new object[] { fallback, ((FlagHolder)this).GetMinimum() });
		// With a fallback of 4 and a minimum of 2, a value of 3 is out of range because 4 > 3.
		return fallback > value || fallback < ((FlagHolder)this).GetMinimum();
	}

	protected override bool ReadXml(XmlReader reader)
	{
		// A flag is true only when its attribute equals one fixed string. An absent attribute
		// reads as false.
		registered = reader.GetAttribute(StringResolver.Lookup(966149236)) == StringResolver.Lookup(966142221);
		isEnabled = reader.GetAttribute(StringResolver.Lookup(966149210)) == StringResolver.Lookup(966142221);
		isTrial = reader.GetAttribute(StringResolver.Lookup(966149162)) == StringResolver.Lookup(966142221);

		string text = reader.GetAttribute(StringResolver.Lookup(966142471));
		// Missing numeric attributes default to 0, except step (1) and algorithm (Advanced).
		if (text != null)
			tier = CompatibilityHelper.ParseDigits(text);
		else
			tier = 0;

		isOffline = reader.GetAttribute(StringResolver.Lookup(966149179)) == StringResolver.Lookup(966142221);
		productName = reader.GetAttribute(StringResolver.Lookup(966149120));
		isExpiring = reader.GetAttribute(StringResolver.Lookup(966149138)) == StringResolver.Lookup(966142221);
		licenseKey = reader.GetAttribute(StringResolver.Lookup(966141435));

		text = reader.GetAttribute(StringResolver.Lookup(966150137));
		if (text != null)
			counter = CompatibilityHelper.ParseDigits(text);
		else
			counter = 0;

		text = reader.GetAttribute(StringResolver.Lookup(966150095));
		if (text != null)
			step = CompatibilityHelper.ParseDigits(text);
		else
			step = 1;

		text = reader.GetAttribute(StringResolver.Lookup(966150101));
		if (text != null)
			algorithm = (CodeAlgorithm)CompatibilityHelper.ParseDigits(text);
		else
			algorithm = CodeAlgorithm.Advanced;

		return base.ReadXml(reader);
	}

	protected override bool WriteXml(XmlWriter writer, SerializationContext context)
	{
		// Only values that differ from ReadXml's defaults are written, so a round trip restores
		// the omitted ones.
		if (counter != 0)
			writer.WriteAttributeString(StringResolver.Lookup(966150137), counter.ToString());

		if (registered)
			writer.WriteAttributeString(StringResolver.Lookup(966149236), StringResolver.Lookup(966142221));

		if (isEnabled)
			writer.WriteAttributeString(StringResolver.Lookup(966149210), StringResolver.Lookup(966142221));

		if (isOffline)
			writer.WriteAttributeString(StringResolver.Lookup(966149179), StringResolver.Lookup(966142221));

		if (isTrial)
			writer.WriteAttributeString(StringResolver.Lookup(966149162), StringResolver.Lookup(966142221));

		if (tier > 0)
			writer.WriteAttributeString(StringResolver.Lookup(966142471), tier.ToString());

		if (step != 1)
			writer.WriteAttributeString(StringResolver.Lookup(966150095), step.ToString());

		if (isExpiring)
			writer.WriteAttributeString(StringResolver.Lookup(966149138), StringResolver.Lookup(966142221));

		if (licenseKey != null)
			writer.WriteAttributeString(StringResolver.Lookup(966141435), licenseKey);

		if (algorithm != 0 && algorithm != CodeAlgorithm.Advanced)
			writer.WriteAttributeString(StringResolver.Lookup(966150101), ((int)algorithm).ToString());

		if (productName != null)
			writer.WriteAttributeString(StringResolver.Lookup(966149120), productName);

		return base.WriteXml(writer, context);
	}

	/// <summary>
	/// Returns the minimum, the current counter and the fallback, each through its caching getter.
	/// </summary>
	public virtual void GetCounterRange(LicenseValidator2 validator, out int minimum, out int current, out int fallback)
	{
		minimum = ((FlagHolder)this).GetMinimum();
		current = ((FlagHolder)this).GetCounter();
		fallback = ComputeFallback();
	}

	protected override ThemedUserControl CreateAction(string name, LicenseValidator2 validator)
	{
		// Built-in actions apply only when no attribute overrides the name. Otherwise the base
		// class handles it.
		if (Attributes()[name] == null)
		{
			if (name == StringResolver.Lookup(966150073) || name == StringResolver.Lookup(966150028))
				return new LicenseActivationForm(new LicenseItem[] { this });

			if (name == StringResolver.Lookup(966150045))
				return new EntryPickerPage(true, GetLicense().GetItems().ToArray(true));

			// A null name also opens the picker for this item alone.
			if (name == null || name == StringResolver.Lookup(966141204) || name == StringResolver.Lookup(966142188))
				return new EntryPickerPage(true, new LicenseItem[] { this });
		}

		return base.CreateAction(name, validator);
	}

	protected void ValidateDependencies(LicenseValidator2 validator)
	{
		if (validator == null || validator.GetOptions() == null)
			return;

		// Activation codes are tried only when the item is ready. Each code's result is ignored.
		if (validator.GetOptions().GetActivationCodes() == null || !IsReady)
			return;

		foreach (string code in validator.GetOptions().GetActivationCodes())
			TryActivate(validator, code);
	}

	protected ValidationResult ValidateWithFallback(LicenseValidator2 validator)
	{
		// The trial branch runs once per validator, because a flag is stored in its custom data.
		if (IsTrial && validator.GetCustomData()[GetUniqueKey() + StringResolver.Lookup(966149997)] == null)
		{
			validator.GetCustomData()[GetUniqueKey() + StringResolver.Lookup(966149997)] = true;

			// The UI is used when the handler agrees, UI is allowed and a form is open. Results
			// other than Success and Retry fall through to the general UI step below.
			if (InvokeHandler(validator) && validator.ShouldShowLicenseUi() && validator.IsFormOpen())
			{
				switch (ResolveTarget(validator, StringResolver.Lookup(966150028)))
				{
					case ResultCode.Success:
						return ValidationResult.Valid;
					case ResultCode.Retry:
						return ValidationResult.Retry;
				}
			}
			else
			{
				ValidationResult result = Validate(validator, true);
				// A server result of Invalid falls through to the general UI step.
				if (result != ValidationResult.Invalid)
					return result;
			}
		}

		// The general UI step runs for trial and non-trial items alike.
		if (InvokeHandler(validator) && validator.ShouldShowLicenseUi())
		{
			switch (ResolveTarget(validator, StringResolver.Lookup(966142188)))
			{
				case ResultCode.Success:
					return ValidationResult.Valid;
				case ResultCode.Retry:
					return ValidationResult.Retry;
			}
		}

		return ValidationResult.Invalid;
	}

	protected override bool CheckCondition(LicenseValidator2 validator)
	{
		// The condition holds only for an item that is both expiring and enabled.
		return IsExpiring && IsEnabled;
	}

	public sealed class PlaceholderState
	{
		public PlaceholderState()
		{
		}
	}
}
