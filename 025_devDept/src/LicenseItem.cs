/*
 * Represents one activatable license element that keeps a list of activation records and a list of
 * activation server URLs, along with flags and texts that are read from and written to XML.
 * Validation first looks for a local record that licenses the session, which can involve restoring
 * a rehost code and fingerprint kept in stored values. If none does, it contacts the servers to
 * activate, and falls back to validating child components through named stages. Commit and
 * component validation send a request to each server URL in turn. Their synchronous and
 * ValidationWorker forms share Core methods that take the stage boxed in an object array.
 * TryMatchRecord writes the matched flag and matched record, Validate and ValidateInOrder write
 * the current stage, and GetSubtitle reports that stage.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// Every record added to this element gets a product id and a back reference through
/// OnRecordsChanged, and every change to the records or the URLs is raised as an item change on
/// this element.
/// </summary>
[Serializable]
internal sealed class LicenseItem : AttributedElement, IIndexedValue
{
	/// <summary>
	/// Set to true only by TryMatchRecord when a record licenses the session, and set back to false
	/// only by SaveStoredKeys. Validate reads it after activation to learn whether the server round
	/// trip produced a match, and ValidateInOrder uses it to skip matching again.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _isMatched;

	/// <summary>
	/// Holds the three stage names built in the static constructor. IsStageEnabled and
	/// GetComponents reject any other name. Entry 0 is the stage used after a record matches, entry
	/// 1 is the starting and default stage, and entry 2 is used when activation fails but the child
	/// components validate.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly List<string> _stages;

	/// <summary>
	/// GetCustomMessage returns this while no custom message is stored, and SetCustomMessage turns
	/// this exact value back into null so that it is never written to XML.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string DefaultCustomMessage;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string[] ReservedKeys;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string[] KnownKeys;

	/// <summary>
	/// Written to XML only when it is greater than zero, and read back as 0 when the attribute is
	/// missing.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _index;

	/// <summary>
	/// NotSet means that no algorithm was chosen. The getter reports ActivationCode in that case,
	/// and WriteSpecificContent omits both values.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CodeAlgorithm _codeAlgorithm;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _licenseId;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _requiresOnline;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _revision;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _usageCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _allowsUpgrade;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _autoRenew;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _isActive;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _allowsCancel;

	/// <summary>
	/// A null value means that the default message applies. Only a non-null value is written as a
	/// CDATA child element.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _customMessage;

	/// <summary>
	/// Holds the record found by the latest successful TryMatchRecord, either directly or after
	/// restoring stored values.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private KeyInfo _matchedRecord;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _warningText;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _helpText;

	/// <summary>
	/// Holds one of the _stages names while validation runs. It stays null until Validate or
	/// ValidateInOrder sets it, and GetSubtitle then reports stage entry 1.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _currentStage;

	/// <summary>
	/// ShouldHandle uses this policy to decide whether activation should run. Only a policy other
	/// than Always is written to XML, as its integer value.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ActivationMode _activationPolicy = ActivationMode.Always;

	/// <summary>
	/// Holds at least one record after construction and after ReadSpecificContent, because both add
	/// an empty KeyInfo when the list would otherwise be empty.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private RecordCollection _records = new RecordCollection();

	/// <summary>
	/// Holds the activation server URLs as strings. GetMode returns this collection itself, so
	/// edits made through it raise OnServerUrlsChanged.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ChangeNotifier _serverUrls = new ChangeNotifier();

	/// <summary>
	/// Defaults to true and is written to XML only when it is false, using the same value that the
	/// reader compares against.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _isStandalone = true;

	/// <summary>
	/// Defaults to true. Under the original file format it decides whether stage entry 0 draws on
	/// the children, and it lets EnsureComponentGroup wrap the children before an indexed save.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _allowsComponentFallback = true;

	public LicenseItem()
	{
		// The handler is attached before the first record is added, so that default record also
		// gets a product id and its source set by OnRecordsChanged.
		this._records.AddChangedHandler(new ChangeEventHandler(this.OnRecordsChanged));
		this._records.AddItem(new KeyInfo());
		this._serverUrls.AddChangedHandler(new ChangeEventHandler(this.OnServerUrlsChanged));
	}

	/// <summary>
	/// Builds all string tables through StringLookup once per type. The order in which the three
	/// stage names are added gives _stages its meaning for the rest of the class.
	/// </summary>
	static LicenseItem()
	{
		LicenseItem.DefaultCustomMessage = Formatter.FormatMessage(StringLookup.GetString(1159761841), new object[0]);
		LicenseItem.ReservedKeys = new string[]
		{
			StringLookup.GetString(1159761880),
			StringLookup.GetString(1159761899),
			StringLookup.GetString(1159761909)
		};
		LicenseItem.KnownKeys = new string[]
		{
			StringLookup.GetString(1159761415),
			StringLookup.GetString(1159761429),
			StringLookup.GetString(1159761445),
			StringLookup.GetString(1159761484),
			StringLookup.GetString(1159761494),
			StringLookup.GetString(1159761531),
			StringLookup.GetString(1159761549),
			StringLookup.GetString(1159761557),
			StringLookup.GetString(1159761588),
			StringLookup.GetString(1159761620),
			StringLookup.GetString(1159761880),
			StringLookup.GetString(1159761634),
			StringLookup.GetString(1159761899),
			StringLookup.GetString(1159761167),
			StringLookup.GetString(1159761175),
			StringLookup.GetString(1159761228),
			StringLookup.GetString(1159761246),
			StringLookup.GetString(1159761259),
			StringLookup.GetString(1159761294),
			StringLookup.GetString(1159761320),
			StringLookup.GetString(1159761334),
			StringLookup.GetString(1159761347),
			StringLookup.GetString(1159761390),
			StringLookup.GetString(1159761396),
			StringLookup.GetString(1159760903),
			StringLookup.GetString(1159760932),
			StringLookup.GetString(1159760945),
			StringLookup.GetString(1159760989),
			StringLookup.GetString(1159761000),
			StringLookup.GetString(1159761015),
			StringLookup.GetString(1159761026),
			StringLookup.GetString(1159761065),
			StringLookup.GetString(1159761100),
			StringLookup.GetString(1159761107),
			StringLookup.GetString(1159761138),
			StringLookup.GetString(1159760664),
			StringLookup.GetString(1159760679),
			StringLookup.GetString(1159760688),
			StringLookup.GetString(1159760723),
			StringLookup.GetString(1159760760),
			StringLookup.GetString(1159760769)
		};
		LicenseItem._stages = new List<string>();
		LicenseItem._stages.Add(StringLookup.GetString(1159760786));
		LicenseItem._stages.Add(StringLookup.GetString(1159760802));
		LicenseItem._stages.Add(StringLookup.GetString(1159760844));
	}

	/// <summary>
	/// Raises a URL collection change as a change of this element under a fixed name, so that
	/// listeners see one notification for the element.
	/// </summary>
	private void OnServerUrlsChanged(object sender, CollectionChangeArgs e)
	{
		this.NotifyItemChanged(sender, StringLookup.GetString(1159760854), e);
	}

	/// <summary>
	/// Runs for every change to the records. On an add it gives the new record a unique product id
	/// and points it back at this element, then raises the change and lets the owner track it.
	/// </summary>
	private void OnRecordsChanged(object sender, CollectionChangeArgs e)
	{
		// Only additions are adjusted. For removals and other changes, the notification and owner
		// tracking below still run.
		if (e.GetChangeAction() == System.ComponentModel.CollectionChangeAction.Add)
		{
			KeyInfo record = e.GetElement() as KeyInfo;
			// A product id of 0 means that none was assigned. The new id is one more than the
			// highest id in the collection: with existing ids 1 and 4, the loop ends with num = 5,
			// whatever position the new record holds.
			if (record.productId == 0)
			{
				int num = 0;
				IEnumerator enumerator = ((IEnumerable)this._records).GetEnumerator();
				{
					while (enumerator.MoveNext())
					{
						if (((KeyInfo)enumerator.Current).productId >= num)
						{
							num = ((KeyInfo)enumerator.Current).productId + 1;
						}
					}
				}
				record.productId = num;
			}
			// Sets the back reference on every added record, including one that already had an id,
			// so that records read from XML or copied in point at this element.
			record.source = this;
		}
		this.NotifyItemChanged(sender, StringLookup.GetString(1159760868), e);
		// Owner can be null, for example before the element is attached, so only the notification
		// is raised in that case.
		if (this.Owner != null)
		{
			this.Owner.TrackComponent(e);
		}
	}

	[SpecialName]
	public override string GetProductCode()
	{
		return Formatter.FormatMessage(StringLookup.GetString(1159760891), new object[0]);
	}

	[SpecialName]
	public override string GetDefaultName()
	{
		return StringLookup.GetString(1159760406);
	}

	public ActivationMode GetActivationPolicy()
	{
		return this._activationPolicy;
	}

	/// <summary>
	/// Each setter in this class follows the same rule: EnsureWritable runs before anything else,
	/// and a property change is raised only when the value actually differs. Assigning the current
	/// value therefore raises nothing.
	/// </summary>
	public void SetActivationPolicy(ActivationMode value)
	{
		this.EnsureWritable();
		if (this._activationPolicy != value)
		{
			this._activationPolicy = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760423));
		}
	}

	public RecordCollection GetRecords()
	{
		return this._records;
	}

	[SpecialName]
	public ChangeNotifier GetMode()
	{
		return this._serverUrls;
	}

	[SpecialName]
	public int GetIndex()
	{
		return this._index;
	}

	[SpecialName]
	public void SetIndex(int value)
	{
		this.EnsureWritable();
		if (this._index != value)
		{
			this._index = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760460));
		}
	}

	/// <summary>
	/// Maps NotSet to ActivationCode, so callers never see NotSet even though it is the stored
	/// value after reading XML that has no algorithm attribute.
	/// </summary>
	public CodeAlgorithm GetCodeAlgorithm()
	{
		if (this._codeAlgorithm != CodeAlgorithm.NotSet)
		{
			return this._codeAlgorithm;
		}
		return CodeAlgorithm.ActivationCode;
	}

	public void SetCodeAlgorithm(CodeAlgorithm value)
	{
		this.EnsureWritable();
		if (this._codeAlgorithm != value)
		{
			this._codeAlgorithm = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760472));
		}
	}

	public string GetLicenseId()
	{
		return this._licenseId;
	}

	public void SetLicenseId(string value)
	{
		this.EnsureWritable();
		if (this._licenseId != value)
		{
			this._licenseId = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760484));
		}
	}

	public bool GetRequiresOnline()
	{
		return this._requiresOnline;
	}

	public void SetRequiresOnline(bool value)
	{
		this.EnsureWritable();
		if (this._requiresOnline != value)
		{
			this._requiresOnline = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760507));
		}
	}

	/// <summary>
	/// Counts a record as activated when it carries either a fingerprint or a rehost fingerprint.
	/// ReportNotActivated uses the answer to choose between its two error messages.
	/// </summary>
	public bool HasActivatedRecords()
	{
		foreach (object obj in ((IEnumerable)this.GetRecords()))
		{
			KeyInfo record = (KeyInfo)obj;
			if (record.GetFingerprint() != null || record.GetRehostFingerprint() != null)
			{
				return true;
			}
		}
		return false;
	}

	public string GetRevision()
	{
		return this._revision;
	}

	public void SetRevision(string value)
	{
		this.EnsureWritable();
		if (this._revision != value)
		{
			// The string is validated only when it differs from the current one. Setting the same
			// value again skips the check and raises no notification.
			ArgumentGuard.ValidateString(value, true);
			this._revision = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760518));
		}
	}

	public int GetUsageCount()
	{
		return this._usageCount;
	}

	public void SetUsageCount(int value)
	{
		this.EnsureWritable();
		// The range check runs before the equality test, so a negative count throws even when
		// nothing would change. The same name is used for both the check and the notification.
		CallerGuard.ThrowIfLessThan(value, 0, StringLookup.GetString(1159760529));
		if (this._usageCount != value)
		{
			this._usageCount = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760529));
		}
	}

	public bool GetAllowsUpgrade()
	{
		return this._allowsUpgrade;
	}

	public void SetAllowsUpgrade(bool value)
	{
		this.EnsureWritable();
		if (this._allowsUpgrade != value)
		{
			this._allowsUpgrade = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760573));
		}
	}

	public bool GetAutoRenew()
	{
		return this._autoRenew;
	}

	public void SetAutoRenew(bool value)
	{
		this.EnsureWritable();
		if (this._autoRenew != value)
		{
			this._autoRenew = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760580));
		}
	}

	public bool GetIsStandalone()
	{
		return this._isStandalone;
	}

	public void SetIsStandalone(bool value)
	{
		this.EnsureWritable();
		if (this._isStandalone != value)
		{
			this._isStandalone = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760595));
		}
	}

	public bool GetIsActive()
	{
		return this._isActive;
	}

	public void SetIsActive(bool value)
	{
		this.EnsureWritable();
		if (this._isActive != value)
		{
			this._isActive = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760635));
		}
	}

	public bool GetAllowsCancel()
	{
		return this._allowsCancel;
	}

	public void SetAllowsCancel(bool value)
	{
		this.EnsureWritable();
		if (this._allowsCancel != value)
		{
			this._allowsCancel = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760135));
		}
	}

	public bool GetAllowsComponentFallback()
	{
		return this._allowsComponentFallback;
	}

	public void SetAllowsComponentFallback(bool value)
	{
		this.EnsureWritable();
		if (this._allowsComponentFallback != value)
		{
			this._allowsComponentFallback = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760160));
		}
	}

	public string GetCustomMessage()
	{
		if (this._customMessage != null)
		{
			return this._customMessage;
		}
		return LicenseItem.DefaultCustomMessage;
	}

	/// <summary>
	/// The comparison with the default is an ordinary string value comparison. Setting text equal
	/// to DefaultCustomMessage clears the field, so later saves omit the element.
	/// </summary>
	public void SetCustomMessage(string value)
	{
		this.EnsureWritable();
		if (this._customMessage != value)
		{
			if (value == LicenseItem.DefaultCustomMessage)
			{
				value = null;
			}
			this._customMessage = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159760216));
		}
	}

	public KeyInfo GetMatchedRecord()
	{
		return this._matchedRecord;
	}

	/// <summary>
	/// Starts from DateTime.MinValue and keeps the latest date found. If no record has a later
	/// date, MinValue is returned.
	/// </summary>
	public DateTime GetLatestActivationDate()
	{
		DateTime dateTime = DateTime.MinValue;
		foreach (object obj in ((IEnumerable)this._records))
		{
			KeyInfo record = (KeyInfo)obj;
			if (record.GetActivationDate() > dateTime)
			{
				dateTime = record.GetActivationDate();
			}
		}
		return dateTime;
	}

	public string GetWarningText()
	{
		if (this._warningText != null)
		{
			return this._warningText;
		}
		return StringLookup.GetString(1159760226);
	}

	/// <summary>
	/// Works like SetCustomMessage, with the default looked up on each call instead of held in a
	/// field.
	/// </summary>
	public void SetWarningText(string value)
	{
		this.EnsureWritable();
		if (this._warningText != value)
		{
			if (value == StringLookup.GetString(1159760226))
			{
				value = null;
			}
			this._warningText = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159758166));
		}
	}

	public string GetHelpText()
	{
		if (this._helpText != null)
		{
			return this._helpText;
		}
		return StringLookup.GetString(1159758207);
	}

	/// <summary>
	/// Works like SetWarningText, with its own default text and notification name.
	/// </summary>
	public void SetHelpText(string value)
	{
		this.EnsureWritable();
		if (this._helpText != value)
		{
			if (value == StringLookup.GetString(1159758207))
			{
				value = null;
			}
			this._helpText = value;
			this.NotifyPropertyChanged(StringLookup.GetString(1159758294));
		}
	}

	/// <summary>
	/// Returns the shared static list, not a copy. It is the same list that IsStageEnabled and
	/// GetComponents check, so any change made through it affects every instance.
	/// </summary>
	[SpecialName]
	public override IList<string> GetFeatures()
	{
		return LicenseItem._stages;
	}

	/// <summary>
	/// Before validation has set a stage, this reports stage entry 1, the same stage that
	/// validation starts from.
	/// </summary>
	[SpecialName]
	public override string GetSubtitle()
	{
		return this._currentStage ?? StringLookup.GetString(1159760802);
	}

	/// <summary>
	/// Validates in three possible ways. If a record already licenses the session, stage 0 is
	/// validated. Otherwise activation is attempted through the servers. Failing that, the children
	/// are validated and a not-activated error is raised. The finally block runs on every path,
	/// including the early returns.
	/// </summary>
	public override ValidationResult Validate(LicenseSession session)
	{
		ValidationResult result;
		try
		{
			this._currentStage = StringLookup.GetString(1159760802);
			this.GetValidationOutcome(session);
			// On a local match, validation moves to stage 0. If that stage has no components, the
			// result is CaptiveRuntime instead of a child validation.
			if (this.TryMatchRecord(session))
			{
				this._currentStage = StringLookup.GetString(1159760786);
				result = (this.IsStageEnabled(this._currentStage) ? base.Validate(session) : ValidationResult.CaptiveRuntime);
			}
			else
			{
				// TryActivateRecords can contact the servers, and a successful server round trip
				// runs TryMatchRecord again, which sets _isMatched.
				ValidationResult validationResult = this.TryActivateRecords(session);
				// Retry is passed straight through, and the element is marked as not validated so
				// that a later call runs the whole sequence again.
				if (validationResult == ValidationResult.Retry)
				{
					this.SetValidated(false);
					result = validationResult;
				}
				else
				{
					if (validationResult == ValidationResult.Valid)
					{
						// Activation returned Valid and also produced a match, so the element
						// continues exactly like the local-match branch above.
						if (this._isMatched)
						{
							this._currentStage = StringLookup.GetString(1159760786);
							return this.IsStageEnabled(this._currentStage) ? base.Validate(session) : ValidationResult.CaptiveRuntime;
						}
						// Valid without a match can still end here as Valid, but only when
						// SecurityConfig.IsReservedFlag is set and the session's custom data maps
						// this element's identifier plus a suffix to this very instance.
						if (SecurityConfig.IsReservedFlag() && session.GetCustomData()[this.GetIdentifier() + StringLookup.GetString(1159758329)] == this)
						{
							return ValidationResult.Valid;
						}
					}
					// Any other outcome, including Invalid and a Valid that was not resolved
					// above, falls back to the child components, provided that there are any.
					if (this.HasChildren())
					{
						validationResult = base.Validate(session);
						if (validationResult != ValidationResult.Valid)
						{
							result = validationResult;
						}
						else
						{
							// The children validated under the current stage, so the check is
							// repeated under stage entry 2. The not-activated error is still
							// reported, but when that stage has components its own validation
							// result is returned instead.
							this._currentStage = StringLookup.GetString(1159760844);
							if (this.IsStageEnabled(this._currentStage))
							{
								this.ReportNotActivated(session);
								result = base.Validate(session);
							}
							else
							{
								result = this.ReportNotActivated(session);
							}
						}
					}
					else
					{
						// Without children there is nothing to fall back on, so the not-activated
						// error decides the result.
						result = this.ReportNotActivated(session);
					}
				}
			}
		}
		finally
		{
			// When the element is flagged, this stores a shared or per-user value. ShouldHandle
			// reads the same key under the FirstTimeOnly policy, so the value means that
			// activation has already been offered.
			if (this.IsFlagged)
			{
				this.SetValue(StringLookup.GetString(1159757830), true, AccessMode.SharedOrUser);
			}
		}
		return result;
	}

	/// <summary>
	/// Reports one of two errors through the session and returns whatever result the session gives
	/// for that error.
	/// </summary>
	private ValidationResult ReportNotActivated(LicenseSession session)
	{
		if (this.HasActivatedRecords())
		{
			return session.ReportError(StringLookup.GetString(1159757846), this, new object[0]);
		}
		return session.ReportError(StringLookup.GetString(1159757886), this, new object[0]);
	}

	/// <summary>
	/// A lighter form of Validate. It reuses an earlier match without checking the records again,
	/// never contacts a server, and returns Valid, not CaptiveRuntime, when stage 0 has no
	/// components.
	/// </summary>
	public override ValidationResult ValidateInOrder(LicenseSession session)
	{
		this._currentStage = StringLookup.GetString(1159760802);
		if (this._isMatched || this.TryMatchRecord(session))
		{
			this._currentStage = StringLookup.GetString(1159760786);
			if (!this.IsStageEnabled(this._currentStage))
			{
				return ValidationResult.Valid;
			}
			return base.ValidateInOrder(session);
		}
		else
		{
			// No match was found, so the children are validated first. Only when they pass does
			// the element switch to stage entry 2 and report that it is not activated.
			ValidationResult result = base.ValidateInOrder(session);
			if (result != ValidationResult.Valid)
			{
				return result;
			}
			this._currentStage = StringLookup.GetString(1159760844);
			if (this.IsStageEnabled(this._currentStage))
			{
				this.ReportNotActivated(session);
				return base.ValidateInOrder(session);
			}
			return this.ReportNotActivated(session);
		}
	}

	/// <summary>
	/// Returns false when a record already matches, when the session settings suppress activation,
	/// or when the policy is Never. Always returns true. FirstTimeOnly returns true until the flag
	/// stored by Validate exists, and once it does, the last clause is false for that policy. The
	/// two component policies compare against HasRequiredComponent: WhenComponentLicensed with a
	/// required component returns true.
	/// </summary>
	protected override bool ShouldHandle(LicenseSession session)
	{
		return !this.TryMatchRecord(session) && !session.GetLicenseSettings().IsActivationSuppressed() && this._activationPolicy != ActivationMode.Never && (this._activationPolicy == ActivationMode.Always || (this._activationPolicy == ActivationMode.FirstTimeOnly && !(bool)this.GetValue(StringLookup.GetString(1159757830), false, AccessMode.SharedOrUser)) || (this.HasRequiredComponent(session) ? (this._activationPolicy == ActivationMode.WhenComponentLicensed) : (this._activationPolicy == ActivationMode.WhenComponentNotLicensed)));
	}

	/// <summary>
	/// Without a match, the outcome is Runtime when the handler runs, LicenseServer when a licensed
	/// counting component exists, and NotLicensed otherwise. Only a matched element defers to the
	/// base outcome.
	/// </summary>
	public override ValidationStatus GetValidationOutcome(LicenseSession session)
	{
		if (!this.TryMatchRecord(session))
		{
			if (this.InvokeHandler(session))
			{
				return ValidationStatus.Runtime;
			}
			if (this.HasRequiredComponent(session))
			{
				return ValidationStatus.LicenseServer;
			}
			return ValidationStatus.NotLicensed;
		}
		else
		{
			return base.GetValidationOutcome(session);
		}
	}

	/// <summary>
	/// First checks each record in order and takes the first one that licenses the session. If none
	/// does, it may try to restore each record from the stored rehost code and fingerprint, then
	/// check again. Either kind of success sets _isMatched and _matchedRecord.
	/// </summary>
	protected bool TryMatchRecord(LicenseSession session)
	{
		session.LogMessage(StringLookup.GetString(1159757890), new object[0]);
		foreach (object obj in ((IEnumerable)this._records))
		{
			KeyInfo record = (KeyInfo)obj;
			if (record.IsLicensed(session))
			{
				this._isMatched = true;
				this._matchedRecord = record;
				return true;
			}
		}
		// The restore pass runs only when the cache check is not disabled, secure mode is off, and
		// key storage is allowed. It also needs the owner's cache table to have no marker for this
		// element, so a failed pass is not repeated against the same cache table.
		if (!session.GetLicenseSettings().IsCacheCheckDisabled() && this.Owner.GetCacheTable()[this.GetIdentifier() + StringLookup.GetString(1159757935)] == null && !session.GetLicenseSettings().IsSecureMode() && session.GetLicenseSettings().AllowsKeyStorage())
		{
			foreach (object obj2 in ((IEnumerable)this._records))
			{
				KeyInfo storedRecord = (KeyInfo)obj2;
				// Both stored-value keys are built as prefix + product id + document revision with
				// no separator. For example, id 3 and revision 7 give the prefix followed by "37".
				// SaveRecordState writes these same keys and SaveStoredKeys clears them.
				string storedCode = this.GetValue(StringLookup.GetString(1159757941) + storedRecord.GetProductId().ToString() + this.Owner.GetDocument().GetRevision().ToString(), null, AccessMode.SharedOrUser) as string;
				string storedKey = this.GetValue(StringLookup.GetString(1159757958) + storedRecord.GetProductId().ToString() + this.Owner.GetDocument().GetRevision().ToString(), null, AccessMode.SharedOrUser) as string;
				if (storedCode != null && storedKey != null && storedRecord.Rehost(session, storedCode, storedKey) && storedRecord.IsLicensed(session))
				{
					this._isMatched = true;
					this._matchedRecord = storedRecord;
					return true;
				}
			}
			// The marker is set only after every stored record has failed, because a success
			// returns before this point.
			this.Owner.GetCacheTable()[this.GetIdentifier() + StringLookup.GetString(1159757935)] = new object();
		}
		return false;
	}

	/// <summary>
	/// Tries to activate the element. It returns an error when no record can be activated,
	/// otherwise it reaches the servers when that is allowed, and then it falls back to the session
	/// state and the counting components. The custom-data entry set below is present only while
	/// this method runs, because the finally block clears it on every path.
	/// </summary>
	public ValidationResult TryActivateRecords(LicenseSession session)
	{
		ValidationResult result;
		try
		{
			bool flag = false;
			// Looks only for whether any record is activatable. The first one found stops the
			// loop.
			foreach (object obj in ((IEnumerable)this.GetRecords()))
			{
				if (((KeyInfo)obj).IsActivatable())
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				result = session.ReportError(StringLookup.GetString(1159757975), this, new object[]
				{
					ApplicationInfo.GetProductName()
				});
			}
			else
			{
				// Records that carry a fingerprint are checked again with the second argument set
				// to true before any server is asked.
				foreach (object obj2 in ((IEnumerable)this._records))
				{
					KeyInfo record = (KeyInfo)obj2;
					if (record.GetFingerprint() != null || record.GetRehostFingerprint() != null)
					{
						record.IsLicensed(session, true);
					}
				}
				session.GetCustomData()[StringLookup.GetString(1159758028)] = StringLookup.GetString(1159758045);
				// Servers are contacted when the element requires online activation, or when the
				// owner property holds the same value that XML writes for set flags and at least
				// one URL exists.
				if (this._requiresOnline || (this.Owner.GetProperties()[StringLookup.GetString(1159758032)] == StringLookup.GetString(1159758045) && this._serverUrls.Count > 0))
				{
					// Errors are reported only when InvokeHandler returns false. An Invalid result
					// from the servers does not return here but falls through to the checks below.
					ValidationResult validationResult = this.ActivateWithRecord(session, !this.InvokeHandler(session), null);
					if (validationResult == ValidationResult.Valid)
					{
						return ValidationResult.Valid;
					}
					if (validationResult == ValidationResult.Retry)
					{
						return validationResult;
					}
				}
				// After no server success, the result is Invalid when the session reports
				// IsCompromisedB or IsNeverCompromised. Otherwise it is Valid only when a licensed
				// counting component exists.
				if (!session.IsCompromisedB())
				{
					if (session.IsNeverCompromised())
					{
						result = ValidationResult.Invalid;
					}
					else
					{
						if (!this.HasRequiredComponent(session))
						{
							return ValidationResult.Invalid;
						}
						result = ValidationResult.Valid;
					}
				}
				else
				{
					result = ValidationResult.Invalid;
				}
			}
		}
		finally
		{
			session.GetCustomData()[StringLookup.GetString(1159758028)] = null;
		}
		return result;
	}

	/// <summary>
	/// Wraps the record in an object array so that the work runs through the same Core shape used
	/// by the other server operations.
	/// </summary>
	public ValidationResult ActivateWithRecord(LicenseSession session, bool reportErrors, KeyInfo record)
	{
		return this.ActivateWithRecordCore(session, reportErrors, new object[]
		{
			record
		});
	}

	/// <summary>
	/// Asks each server URL in order to activate one record, and stops at the first server that
	/// answers. A failed server adds an error to the report and the next URL is tried. If every
	/// server fails, or there are no URLs, the report is raised when reportErrors is true and
	/// Invalid is returned.
	/// </summary>
	private ValidationResult ActivateWithRecordCore(LicenseSession session, bool reportErrors, object[] args)
	{
		ValidationReport report = new ValidationReport(StringLookup.GetString(1159758076), this, null, ErrorSeverity.Normal, new object[0]);
		try
		{
			if (this._serverUrls.Count == 0)
			{
				report.GetErrors().Add(StringLookup.GetString(1159765789), this, null, ErrorSeverity.Low, new object[0]);
			}
			else
			{
				// The record is chosen from the argument first, then from the session's custom
				// data under the same key that names the product id parameter.
				KeyInfo record = args[0] as KeyInfo;
				if (record == null)
				{
					record = (session.GetCustomData()[StringLookup.GetString(1159765798)] as KeyInfo);
				}
				if (record == null)
				{
					RecordCollection activeRecords = this.CollectActiveRecords();
					// With several activatable records, the best ranked record from
					// CollectActiveRecords is sent only when IsEnvironmentUnsafe is false. With
					// exactly one record it is always sent. Otherwise the product id is sent as
					// null.
					if (activeRecords.Count > 0 && session.GetCustomData()[StringLookup.GetString(1159765798)] == null && (activeRecords.Count == 1 || !session.IsEnvironmentUnsafe()))
					{
						record = activeRecords[0];
					}
				}
				ObservableStringDictionary parameters = new ObservableStringDictionary();
				parameters[StringLookup.GetString(1159765798)] = ((record == null) ? null : record.GetProductId().ToString());
				parameters[StringLookup.GetString(1159765810)] = (session.GetCustomData()[StringLookup.GetString(1159765810)] as string);
				foreach (object obj in ((IEnumerable)this._serverUrls))
				{
					string serverUrl = (string)obj;
					// Each request uses the same parameters. Only the server URL changes between
					// iterations.
					FeatureResult response = session.SendLicenseRequest(StringLookup.GetString(1159765852), serverUrl, this, null, parameters, false);
					if (response.IsSuccess())
					{
						// A successful response can still ask for a retry, which is returned to
						// the caller before anything is changed locally.
						if (response.ShouldRetry())
						{
							return ValidationResult.Retry;
						}
						// The returned license is searched for an element with this identifier. A
						// result that is not a LicenseItem is treated as missing.
						LicenseItem returnedItem = response.GetLicense().GetLicenses().FindByName(this.GetIdentifier()) as LicenseItem;
						if (returnedItem != null)
						{
							KeyInfo latestRecord = null;
							// Keeps the returned record with the latest activation date. When two
							// dates are equal, the earlier record stays.
							foreach (object obj2 in ((IEnumerable)returnedItem.GetRecords()))
							{
								KeyInfo candidate = (KeyInfo)obj2;
								if (latestRecord == null || latestRecord.GetActivationDate() < candidate.GetActivationDate())
								{
									latestRecord = candidate;
								}
							}
							KeyInfo localRecord = null;
							// Finds the local record with the same product id. If ids repeat, the
							// last record in the list wins.
							foreach (object obj3 in ((IEnumerable)this._records))
							{
								KeyInfo existing = (KeyInfo)obj3;
								if (existing.productId == latestRecord.productId)
								{
									localRecord = existing;
								}
							}
							if (localRecord != null)
							{
								// The copy and the owner's user key are updated together under the
								// shared cache lock, so readers holding that lock never see one
								// without the other.
								lock (LicenseCache.ContextLock)
								{
									localRecord.CopyFrom(latestRecord);
									this.Owner.SetUserKey(response.GetLicense().GetUserKey());
								}
								session.GetCustomData()[StringLookup.GetString(1159758028)] = StringLookup.GetString(1159758045);
								// The updated record has to license the session now. If it does
								// not, the report gains the same not-activated message that
								// ReportNotActivated uses, and the result is Invalid.
								if (!this.TryMatchRecord(session))
								{
									report.GetErrors().Add(StringLookup.GetString(1159757846), this, null, ErrorSeverity.Normal, new object[0]);
									if (reportErrors)
									{
										session.ReportError(report);
									}
									return ValidationResult.Invalid;
								}
								// If the owner still does not validate after a local update, the
								// whole returned document is applied instead.
								if (session.ValidateObject(this.Owner) != LicenseCheckState.Valid)
								{
									return session.ApplyDocument(response.GetLicense().GetDocument(), response.GetLicense().GetInstanceId());
								}
								return ValidationResult.Valid;
							}
						}
						// Reached when the response has no matching element or no local record
						// with that product id. The returned document is then applied as a whole.
						return session.ApplyDocument(response.GetLicense().GetDocument(), response.GetLicense().GetInstanceId());
					}
					else
					{
						LicensingException licensingException = response.GetException() as LicensingException;
						// The raw exception message is used only for a LicensingException outside
						// secure mode. Any other failure gets a generic message that carries the
						// server URL.
						if (licensingException == null || session.GetLicenseSettings().IsSecureMode())
						{
							report.GetErrors().Add(StringLookup.GetString(1159765843), this, response.GetException(), ErrorSeverity.High, new object[]
							{
								serverUrl
							});
						}
						else
						{
							report.GetErrors().Add(licensingException.GetRawMessage(), this, null, ErrorSeverity.High, new object[]
							{
								serverUrl
							});
						}
					}
				}
			}
		}
		catch (ThreadAbortException ex)
		{
			// An aborted thread is recorded as a low-severity error in the report.
			report.GetErrors().Add(StringLookup.GetString(1159765901), this, ex, ErrorSeverity.Low, new object[0]);
		}
		if (reportErrors)
		{
			session.ReportError(report);
		}
		return ValidationResult.Invalid;
	}

	/// <summary>
	/// Returns true as soon as the given record accepts the code, without running TryMatchRecord.
	/// If it does not, the first other record that accepts the code leads to a full TryMatchRecord,
	/// and if none accepts it, the result is false.
	/// </summary>
	public bool MatchesRecord(LicenseSession session, string code, KeyInfo record)
	{
		if (!record.Rehost(session, code))
		{
			foreach (object obj in ((IEnumerable)this._records))
			{
				KeyInfo other = (KeyInfo)obj;
				if (other != record && other.Rehost(session, code))
				{
					return this.TryMatchRecord(session);
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when the stage entry 1 components, searched with the recursive flag set, include
	/// at least one CountHolder, and the base outcome is neither Runtime nor NotLicensed.
	/// </summary>
	public bool HasRequiredComponent(LicenseSession session)
	{
		if (!this.HasChildren())
		{
			return false;
		}
		// An element without children was already answered above. Here, a null or empty result
		// also means that there is no required component.
		LicenseComponent2[] array = this.GetComponents(StringLookup.GetString(1159760802)).GetAllOfType(typeof(CountHolder), true);
		if (array == null || array.Length == 0)
		{
			return false;
		}
		ValidationStatus status = base.GetValidationOutcome(session);
		return status != ValidationStatus.Runtime && status != ValidationStatus.NotLicensed;
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public ValidationResult Commit(LicenseSession session, bool reportErrors, PermissionStage stage)
	{
		return this.CommitCore(session, reportErrors, new object[]
		{
			stage
		});
	}

	/// <summary>
	/// Refuses an inactive element. In the Commit stage it clears the stored keys and records,
	/// generates the license key, and saves the owner at the end. Any exception is turned into
	/// Invalid, with an error reported when reportErrors is true.
	/// </summary>
	private ValidationResult CommitCore(LicenseSession session, bool reportErrors, object[] args)
	{
		if (!this._isActive)
		{
			if (reportErrors)
			{
				session.ReportError(StringLookup.GetString(1159765915), this, null, ErrorSeverity.High, new object[0]);
			}
			return ValidationResult.Invalid;
		}
		try
		{
			// The stage arrives boxed in the argument array, so that BeginCommit can run this same
			// method through ValidationWorker.
			PermissionStage stage = (PermissionStage)args[0];
			if (stage == PermissionStage.Commit)
			{
				this.SaveStoredKeys();
				session.GenerateLicenseKey(this);
			}
			if (this._serverUrls.Count > 0)
			{
				ValidationResult validationResult = this.ValidateComponents(session, reportErrors, stage);
				// A failed server check stops the process only in the Check stage, and even then
				// Canceled is let through when cancelling is allowed. For example, Check with
				// _allowsCancel set and a Canceled result continues and returns Valid.
				if (validationResult != ValidationResult.Valid && stage == PermissionStage.Check && (!this._allowsCancel || validationResult != ValidationResult.Canceled))
				{
					return validationResult;
				}
			}
			if (stage == PermissionStage.Commit)
			{
				this.Owner.SaveIfNeeded();
			}
		}
		catch (Exception ex)
		{
			if (reportErrors)
			{
				session.ReportError(StringLookup.GetString(1159765948), this, ex, ErrorSeverity.High, new object[0]);
			}
			return ValidationResult.Invalid;
		}
		return ValidationResult.Valid;
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public ValidationWorker BeginCommit(LicenseSession session, bool reportErrors, PermissionStage stage, EventHandler completed)
	{
		// ValidationWorker later calls CommitCore with these arguments and invokes the completed
		// handler. The stage is boxed once here.
		return new ValidationWorker(new ValidationCallback(this.CommitCore), session, reportErrors, new object[]
		{
			stage
		}, completed);
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public ValidationResult ValidateComponents(LicenseSession session, bool reportErrors, PermissionStage stage)
	{
		return this.ValidateComponentsCore(session, reportErrors, new object[]
		{
			stage
		});
	}

	/// <summary>
	/// Sends the generated license key and the stage name to each server until one succeeds.
	/// Canceled is returned only when every failed server reported a cancel. Because flag starts as
	/// true, an inactive element or one with no URLs also returns Canceled.
	/// </summary>
	private ValidationResult ValidateComponentsCore(LicenseSession session, bool reportErrors, object[] args)
	{
		ValidationReport report = new ValidationReport(StringLookup.GetString(1159765959), this, null, ErrorSeverity.Normal, new object[0]);
		// Combined with each failed response's cancel state. For example, a canceled first server
		// followed by an uncanceled second server leaves it false, which gives Invalid.
		bool flag = true;
		ValidationResult result;
		try
		{
			if (!this._isActive)
			{
				report.GetErrors().Add(StringLookup.GetString(1159765915), this, null, ErrorSeverity.Low, new object[0]);
			}
			else if (this._serverUrls.Count == 0)
			{
				report.GetErrors().Add(StringLookup.GetString(1159765789), this, null, ErrorSeverity.Low, new object[0]);
			}
			else
			{
				ObservableStringDictionary parameters = new ObservableStringDictionary();
				// The license key is generated once before the loop and shared by every request.
				parameters[StringLookup.GetString(1159765986)] = session.GenerateLicenseKey(this);
				parameters[StringLookup.GetString(1159765513)] = ((PermissionStage)args[0]).ToString();
				foreach (object obj in ((IEnumerable)this._serverUrls))
				{
					string text = (string)obj;
					session.LogMessage(StringLookup.GetString(1159765521), new object[]
					{
						text,
						args[0]
					});
					FeatureResult response = session.SendLicenseRequest(StringLookup.GetString(1159765572), text, this, null, parameters, false);
					session.LogMessage(StringLookup.GetString(1159765589), new object[]
					{
						response
					});
					// The first success returns Valid straight away, so errors collected from
					// earlier servers are not reported.
					if (response.IsSuccess())
					{
						return ValidationResult.Valid;
					}
					flag &= response.IsCanceled();
					LicensingException licensingException = response.GetException() as LicensingException;
					if (licensingException == null || session.GetLicenseSettings().IsSecureMode())
					{
						report.GetErrors().Add(StringLookup.GetString(1159765843), this, response.GetException(), ErrorSeverity.High, new object[]
						{
							text
						});
					}
					else
					{
						report.GetErrors().Add(licensingException.GetRawMessage(), this, response.GetException(), ErrorSeverity.High, new object[]
						{
							text
						});
					}
				}
			}
		}
		catch (ThreadAbortException ex)
		{
			report.GetErrors().Add(StringLookup.GetString(1159765901), this, ex, ErrorSeverity.Low, new object[0]);
		}
		if (reportErrors)
		{
			session.ReportError(report);
		}
		if (!flag)
		{
			result = ValidationResult.Invalid;
		}
		else
		{
			result = ValidationResult.Canceled;
		}
		return result;
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public ValidationWorker BeginValidateComponents(LicenseSession session, bool reportErrors, PermissionStage stage, EventHandler completed)
	{
		return new ValidationWorker(new ValidationCallback(this.ValidateComponentsCore), session, reportErrors, new object[]
		{
			stage
		}, completed);
	}

	/// <summary>
	/// An allowed calling assembly gets the stored array read from the shared or per-user values.
	/// Any other caller gets a list built from the records, with each license id and rehost code
	/// placed after its own prefix.
	/// </summary>
	internal string[] GetStoredKeys()
	{
		// CallerGuard decides which of the two sources answers, so the two kinds of caller can
		// receive different arrays.
		if (CallerGuard.IsCallingAssemblyAllowed())
		{
			return this.GetValue(StringLookup.GetString(1159765646), AccessMode.SharedOrUser) as string[];
		}
		ArrayList arrayList = new ArrayList();
		foreach (object obj in ((IEnumerable)this._records))
		{
			KeyInfo record = (KeyInfo)obj;
			if (record.GetLicenseId() != null)
			{
				arrayList.Add(StringLookup.GetString(1159765656) + record.GetLicenseId());
			}
			if (record.GetRehostCode() != null)
			{
				arrayList.Add(StringLookup.GetString(1159765650) + record.GetRehostCode());
			}
		}
		return arrayList.ToArray(typeof(string)) as string[];
	}

	/// <summary>
	/// Moves each record's license id and rehost code into the stored array and clears the record's
	/// activation. It also removes the per-record stored values that TryMatchRecord could restore
	/// from, and resets the match flag.
	/// </summary>
	public void SaveStoredKeys()
	{
		// The records are cleared below, so an earlier match no longer holds and the next
		// validation has to search again.
		this._isMatched = false;
		string[] array = this.GetValue(StringLookup.GetString(1159765646), AccessMode.SharedOrUser) as string[];
		EntryCollection2 entries = new EntryCollection2();
		// Entries already in the stored array are kept, and the current records' values are added
		// after them.
		if (array != null && array.Length != 0)
		{
			entries.AddEntries(array);
		}
		foreach (object obj in ((IEnumerable)this._records))
		{
			KeyInfo record = (KeyInfo)obj;
			this.SetValue(StringLookup.GetString(1159757941) + record.GetProductId().ToString() + this.Owner.GetDocument().GetRevision().ToString(), null, AccessMode.SharedOrUser);
			this.SetValue(StringLookup.GetString(1159757958) + record.GetProductId().ToString() + this.Owner.GetDocument().GetRevision().ToString(), null, AccessMode.SharedOrUser);
			// The rehost code and license id are read before ClearActivation runs on the record.
			if (record.GetRehostCode() != null)
			{
				entries.Add(StringLookup.GetString(1159765650) + record.GetRehostCode());
			}
			if (record.GetLicenseId() != null)
			{
				entries.Add(StringLookup.GetString(1159765656) + record.GetLicenseId());
			}
			record.ClearActivation();
		}
		// The array is written back only when there is at least one entry. With nothing stored and
		// no ids or codes on the records, no value is created.
		if (entries.Count > 0)
		{
			array = new string[entries.Count];
			entries.CopyTo(array, 0);
			this.SetValue(StringLookup.GetString(1159765646), array, AccessMode.SharedOrUser);
		}
	}

	/// <summary>
	/// Saves the record's rehost code and rehost fingerprint under the keys that TryMatchRecord
	/// reads back. This happens only for an allowed caller, with secure mode off and key storage
	/// allowed.
	/// </summary>
	internal void SaveRecordState(LicenseSession session, KeyInfo record)
	{
		if (!CallerGuard.IsCallingAssemblyAllowed())
		{
			return;
		}
		if (!session.GetLicenseSettings().IsSecureMode() && session.GetLicenseSettings().AllowsKeyStorage())
		{
			this.SetValue(StringLookup.GetString(1159757941) + record.GetProductId().ToString() + this.Owner.GetDocument().GetRevision().ToString(), record.GetRehostCode());
			this.SetValue(StringLookup.GetString(1159757958) + record.GetProductId().ToString() + this.Owner.GetDocument().GetRevision().ToString(), record.GetRehostFingerprint());
		}
	}

	/// <summary>
	/// Writes this element as XML. Every attribute has to come before base.WriteSpecificContent,
	/// because XmlWriter does not allow attributes after child content has started. After the
	/// attributes come the records, then one element per server URL, then any non-default texts as
	/// CDATA.
	/// </summary>
	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
	{
		// An indexed save may restructure the children through EnsureComponentGroup before
		// anything is written.
		if (options == SaveOptions.Indexed)
		{
			this.EnsureComponentGroup();
		}
		// Every record must have the same number of rules as the first record, with the same kind
		// at each position. Otherwise the save throws a LicensingException.
		if (this._records.Count > 1)
		{
			KeyInfo first = this._records[0];
			for (int i = 1; i < this._records.Count; i++)
			{
				KeyInfo other = this._records[i];
				if (other.GetRules().Count != first.GetRules().Count)
				{
					throw new LicensingException(StringLookup.GetString(1159765668));
				}
				for (int j = 0; j < first.GetRules().Count; j++)
				{
					if (first.GetRules()[j].GetKind() != other.GetRules()[j].GetKind())
					{
						throw new LicensingException(StringLookup.GetString(1159765668));
					}
				}
			}
		}
		// For owner formats up to the previous one, any record whose machine kind is greater than
		// 2 calls RequireVersion.
		if (this.Owner != null && this.Owner.GetFormatVersion() <= ActivationLicense.PreviousFormat)
		{
			IEnumerator enumerator = ((IEnumerable)this._records).GetEnumerator();
			{
				while (enumerator.MoveNext())
				{
					if ((int)((KeyInfo)enumerator.Current).GetMachineKind() > 2)
					{
						this.RequireVersion(ActivationLicense.PreviousFormat, StringLookup.GetString(1159765701));
					}
				}
			}
		}
		// Each flag is written only when it differs from its default, and reading treats a missing
		// attribute as that default.
		if (!this._isStandalone)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765740), StringLookup.GetString(1159765748));
		}
		if (this._isActive)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765256), StringLookup.GetString(1159758045));
		}
		if (this._allowsCancel)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765268), StringLookup.GetString(1159758045));
		}
		if (this._activationPolicy != ActivationMode.Always)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765301), ((int)this._activationPolicy).ToString());
		}
		if (this._allowsUpgrade)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765314), StringLookup.GetString(1159758045));
		}
		if (this._autoRenew)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765353), StringLookup.GetString(1159758045));
		}
		if (!this._allowsComponentFallback)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765360), StringLookup.GetString(1159765748));
		}
		if (this._requiresOnline)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765403), StringLookup.GetString(1159758045));
		}
		if (this._index > 0)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765414), this._index.ToString());
		}
		// Omitting both ActivationCode and NotSet means that either reads back as NotSet, which
		// GetCodeAlgorithm then reports as ActivationCode.
		if (this._codeAlgorithm != CodeAlgorithm.ActivationCode && this._codeAlgorithm != CodeAlgorithm.NotSet)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765426), ((int)this._codeAlgorithm).ToString());
		}
		if (this._licenseId != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765442), this._licenseId);
		}
		if (this._usageCount != 0)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765457), this._usageCount.ToString());
		}
		if (this._revision != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765501), this._revision.ToString());
		}
		// When the base writer fails, nothing else is written and the failure is passed up.
		if (!base.WriteSpecificContent(writer, options))
		{
			return false;
		}
		foreach (object obj in ((IEnumerable)this._records))
		{
			KeyInfo record = (KeyInfo)obj;
			record.WriteXml(writer, options);
		}
		foreach (object obj2 in ((IEnumerable)this._serverUrls))
		{
			string text = (string)obj2;
			writer.WriteStartElement(StringLookup.GetString(1159765000));
			writer.WriteAttributeString(StringLookup.GetString(1159765021), text);
			writer.WriteEndElement();
		}
		// Only an explicitly set text is written, and CDATA keeps its content as written.
		if (this._customMessage != null)
		{
			writer.WriteStartElement(StringLookup.GetString(1159760216));
			writer.WriteAttributeString(StringLookup.GetString(1159765011), StringLookup.GetString(1159765027));
			writer.WriteCData(this._customMessage);
			writer.WriteEndElement();
		}
		if (this._warningText != null)
		{
			writer.WriteStartElement(StringLookup.GetString(1159758166));
			writer.WriteAttributeString(StringLookup.GetString(1159765011), StringLookup.GetString(1159765027));
			writer.WriteCData(this._warningText);
			writer.WriteEndElement();
		}
		if (this._helpText != null)
		{
			writer.WriteStartElement(StringLookup.GetString(1159765042));
			writer.WriteAttributeString(StringLookup.GetString(1159765011), StringLookup.GetString(1159765027));
			writer.WriteCData(this._helpText);
			writer.WriteEndElement();
		}
		return true;
	}

	/// <summary>
	/// Under any owner format except the original, and when fallback is allowed, this wraps all
	/// existing children in one new ComponentGroup tagged with stage entry 1, unless a group
	/// already exists. For example, children A and B become a single group that contains A and B.
	/// </summary>
	private void EnsureComponentGroup()
	{
		if (this.Owner != null && this.Owner.GetFormatVersion() == ActivationLicense.OriginalFormat)
		{
			return;
		}
		// Elements without children, or with fallback turned off, are left unchanged.
		if (this.HasChildren() && this._allowsComponentFallback)
		{
			bool flag = false;
			IEnumerator enumerator = ((IEnumerable)this.GetChildren()).GetEnumerator();
			{
				while (enumerator.MoveNext())
				{
					if ((LicenseComponent2)enumerator.Current is ComponentGroup)
					{
						flag = true;
						break;
					}
				}
			}
			// The children are copied into the group before the list is cleared, so that no
			// component is lost during the move.
			if (!flag)
			{
				ComponentGroup group = new ComponentGroup();
				group.GetStages().Add(StringLookup.GetString(1159760802));
				foreach (object obj in this.GetChildren())
				{
					LicenseComponent2 component = (LicenseComponent2)obj;
					group.GetChildren().Add5(component);
				}
				this.GetChildren().Clear();
				this.GetChildren().Add5(group);
			}
		}
	}

	/// <summary>
	/// Reads the attributes first, resetting each field to its default when its attribute is
	/// missing. It then reads child elements until the closing tag. A false return from the base
	/// read, a record read, a child read, or a URL element without its attribute stops the read at
	/// once.
	/// </summary>
	protected override bool ReadSpecificContent(XmlReader reader)
	{
		// Any value other than the false marker, including a missing attribute, keeps the element
		// standalone.
		this._isStandalone = (reader.GetAttribute(StringLookup.GetString(1159765740)) != StringLookup.GetString(1159765748));
		this._isActive = (reader.GetAttribute(StringLookup.GetString(1159765256)) == StringLookup.GetString(1159758045));
		this._allowsCancel = (reader.GetAttribute(StringLookup.GetString(1159765268)) == StringLookup.GetString(1159758045));
		this._allowsUpgrade = (reader.GetAttribute(StringLookup.GetString(1159765314)) == StringLookup.GetString(1159758045));
		this._autoRenew = (reader.GetAttribute(StringLookup.GetString(1159765353)) == StringLookup.GetString(1159758045));
		// The fallback attribute is honoured only under the original format. Every other format
		// forces fallback on.
		if (this.Owner != null && this.Owner.GetFormatVersion() == ActivationLicense.OriginalFormat)
		{
			this._allowsComponentFallback = (reader.GetAttribute(StringLookup.GetString(1159765360)) != StringLookup.GetString(1159765748));
		}
		else
		{
			this._allowsComponentFallback = true;
		}
		this._licenseId = reader.GetAttribute(StringLookup.GetString(1159765442));
		// The records and URLs are emptied before the children are read, so the loaded content
		// replaces the old content. Adding records later runs OnRecordsChanged for each of them.
		this._customMessage = null;
		this._records.Clear();
		this._requiresOnline = (reader.GetAttribute(StringLookup.GetString(1159765403)) == StringLookup.GetString(1159758045));
		this._serverUrls.Clear();
		// Numeric attributes are parsed with SecurityConfig.ParseInt.
		string attribute = reader.GetAttribute(StringLookup.GetString(1159765414));
		if (attribute != null)
		{
			this._index = SecurityConfig.ParseInt(attribute);
		}
		else
		{
			this._index = 0;
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159765426));
		if (attribute != null)
		{
			this._codeAlgorithm = (CodeAlgorithm)SecurityConfig.ParseInt(attribute);
		}
		else
		{
			this._codeAlgorithm = CodeAlgorithm.NotSet;
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159765301));
		if (attribute != null)
		{
			this._activationPolicy = (ActivationMode)SecurityConfig.ParseInt(attribute);
		}
		else
		{
			this._activationPolicy = ActivationMode.Always;
		}
		attribute = reader.GetAttribute(StringLookup.GetString(1159765457));
		if (attribute != null)
		{
			this._usageCount = SecurityConfig.ParseInt(attribute);
		}
		else
		{
			this._usageCount = 0;
		}
		this._revision = reader.GetAttribute(StringLookup.GetString(1159765501));
		if (!base.ReadSpecificContent(reader))
		{
			return false;
		}
		if (!reader.IsEmptyElement)
		{
			// URL entry validation is turned off while the stored URLs are loaded, and turned back
			// on after the loop finishes normally.
			this._serverUrls.SetValidateEntries(false);
			reader.Read();
			while (!reader.EOF)
			{
				// Reaching an end tag means this element's children are done, so the reader moves
				// past that tag and the loop stops.
				if (!reader.IsStartElement())
				{
					reader.Read();
					break;
				}
				string name = reader.Name;
				if (name == StringLookup.GetString(1159765073))
				{
					KeyInfo record = new KeyInfo();
					if (!record.ReadXml(reader))
					{
						return false;
					}
					this._records.AddItem(record);
				}
				else if (name == StringLookup.GetString(1159765000))
				{
					attribute = reader.GetAttribute(StringLookup.GetString(1159765021));
					if (attribute == null)
					{
						return false;
					}
					this._serverUrls.AddName(attribute);
					reader.Read();
				}
				else if (name == StringLookup.GetString(1159765095))
				{
					if (!this.ReadChild(reader))
					{
						return false;
					}
				}
				else if (name == StringLookup.GetString(1159760216))
				{
					// The first Read steps inside the element, ReadString takes its text or CDATA,
					// and the second Read moves past the end tag.
					reader.Read();
					this._customMessage = reader.ReadString();
					reader.Read();
				}
				else if (name == StringLookup.GetString(1159758166))
				{
					reader.Read();
					this._warningText = reader.ReadString();
					reader.Read();
				}
				else if (name == StringLookup.GetString(1159765042))
				{
					reader.Read();
					this._helpText = reader.ReadString();
					reader.Read();
				}
				else
				{
					// Unknown child elements are skipped whole, so that content added later does
					// not break reading.
					reader.Skip();
				}
			}
			this._serverUrls.SetValidateEntries(true);
		}
		else
		{
			reader.Read();
		}
		// Keeps the rule that at least one record always exists, even when the XML had none.
		if (this._records.Count == 0)
		{
			this._records.AddItem(new KeyInfo());
		}
		return true;
	}

	/// <summary>
	/// Clears the base state first, then both collections through their own Clear2 methods.
	/// </summary>
	protected internal override void Clear2()
	{
		base.Clear2();
		this._records.Clear2();
		this._serverUrls.Clear2();
	}

	/// <summary>
	/// Builds a message for the session's license profile. Without a required component it uses a
	/// message containing the profile name. Otherwise it joins the product key of every CountHolder
	/// in stage entry 1, putting a connector word between them, and adds a closing phrase.
	/// </summary>
	public static string DescribeValidation(LicenseItem item, LicenseSession session)
	{
		StringBuilder sb = new StringBuilder();
		if (!item.HasRequiredComponent(session))
		{
			sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159765115), new object[]
			{
				session.GetLicenseProfile().GetName()
			}));
		}
		else
		{
			ItemTree components = item.GetComponents(StringLookup.GetString(1159760802));
			string text;
			// The connector word depends on whether any ItemNode appears among the stage
			// components.
			if (components.FindFirst(typeof(ItemNode), true) == null)
			{
				text = Formatter.FormatMessage(StringLookup.GetString(1159765163), new object[0]);
			}
			else
			{
				text = Formatter.FormatMessage(StringLookup.GetString(1159765143), new object[0]);
			}
			foreach (object obj in components.GetTypedItems())
			{
				CountHolder holder = (CountHolder)obj;
				// The connector is added only once the text is non-empty. For example, three keys
				// K1, K2 and K3 with the connector T give "K1 T K2 T K3".
				if (sb.Length > 0)
				{
					sb.Append(' ');
					sb.Append(text);
					sb.Append(' ');
				}
				sb.Append(holder.GetProductKey(session));
			}
			sb.Append(Formatter.FormatMessage(StringLookup.GetString(1159765182), new object[0]));
		}
		return Formatter.FormatMessage(StringLookup.GetString(1159765209), new object[]
		{
			sb,
			session.GetLicenseProfile().GetName()
		});
	}

	/// <summary>
	/// Returns the activatable records in their original order, with the best one moved to the
	/// front. The first activatable record starts as the best. A later record that is not permanent
	/// replaces it when its code rank is strictly lower than the best rank so far.
	/// </summary>
	public RecordCollection CollectActiveRecords()
	{
		RecordCollection activeRecords = new RecordCollection();
		KeyInfo bestRecord = null;
		int num = int.MaxValue;
		IEnumerator enumerator = ((IEnumerable)this.GetRecords()).GetEnumerator();
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				KeyInfo record = (KeyInfo)obj;
				if (record.IsActivatable())
				{
					activeRecords.AddItem(record);
					if (bestRecord == null)
					{
						bestRecord = record;
						if (!bestRecord.IsPermanent())
						{
							// A permanent first record leaves the rank at int.MaxValue, so any
							// later record that is not permanent and has a lower rank replaces it.
							// For example, A permanent, B rank 3 and C rank 1 give C, A, B.
							num = ApplicationInfo.GetCodeRank(record.GetFingerprint(), record.GetCurrentFingerprint(), false);
						}
					}
					else if (!record.IsPermanent())
					{
						int num2 = ApplicationInfo.GetCodeRank(record.GetFingerprint(), record.GetCurrentFingerprint(), false);
						if (num2 < num)
						{
							num = num2;
							bestRecord = record;
						}
					}
				}
			}
		}
		// Remove followed by insert moves the chosen record to index 0 and keeps the others in
		// order.
		if (bestRecord != null)
		{
			activeRecords.RemoveItem(bestRecord);
			activeRecords.InsertItem(0, bestRecord);
		}
		return activeRecords;
	}

	/// <summary>
	/// Throws for a null, empty or unknown stage name. Under the original format, stage entry 0 is
	/// enabled only when fallback is off and there are children, and every other stage is enabled
	/// whenever there are children. Under newer formats, a stage is enabled only when some child
	/// ComponentGroup lists it.
	/// </summary>
	public bool IsStageEnabled(string stage)
	{
		if (stage == null || stage.Length == 0)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159765233));
		}
		if (!LicenseItem._stages.Contains(stage))
		{
			throw new LicensingException(StringLookup.GetString(1159764740), new object[]
			{
				stage,
				this.GetDisplayName()
			});
		}
		// With fallback on, stage entry 0 passes through the checks below without returning, and
		// so ends in the false at the bottom.
		if (this.Owner.GetFormatVersion() == ActivationLicense.OriginalFormat)
		{
			if (stage == StringLookup.GetString(1159760786))
			{
				if (!this._allowsComponentFallback)
				{
					return this.GetChildren().Count > 0;
				}
			}
			else
			{
				return this.GetChildren().Count > 0;
			}
		}
		else
		{
			// Only direct ComponentGroup children are checked. Components outside a group never
			// enable a stage.
			foreach (object obj in ((IEnumerable)this.GetChildren()))
			{
				LicenseComponent2 component = (LicenseComponent2)obj;
				ComponentGroup group = component as ComponentGroup;
				if (group != null && group.GetStages().Contains(stage))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Rejects stage names the same way IsStageEnabled does. Under the original format it returns
	/// all children, or none for stage entry 0 while fallback is on. Under newer formats it returns
	/// what FilterByName gives for null, followed by what it gives for the stage.
	/// </summary>
	public ItemTree GetComponents(string stage)
	{
		if (stage == null || stage.Length == 0)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159764779));
		}
		if (!LicenseItem._stages.Contains(stage))
		{
			throw new LicensingException(StringLookup.GetString(1159764740), new object[]
			{
				stage,
				this.GetDisplayName()
			});
		}
		ItemTree tree = new ItemTree();
		if (this.Owner.GetFormatVersion() == ActivationLicense.OriginalFormat)
		{
			if (stage == StringLookup.GetString(1159760786))
			{
				if (!this._allowsComponentFallback)
				{
					this.AddAll(tree, this.GetChildren());
				}
			}
			else
			{
				this.AddAll(tree, this.GetChildren());
			}
		}
		else
		{
			this.AddAll(tree, this.GetChildren().FilterByName(null));
			this.AddAll(tree, this.GetChildren().FilterByName(stage));
		}
		return tree;
	}

	/// <summary>
	/// Adds each item to the tree in enumeration order. Every item must be a LicenseComponent2, or
	/// the cast throws.
	/// </summary>
	private void AddAll(ItemTree target, IEnumerable items)
	{
		foreach (object obj in items)
		{
			LicenseComponent2 component = (LicenseComponent2)obj;
			target.Add5(component);
		}
	}
}
