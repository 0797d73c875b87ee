/*
 * Holds a licensed feature's settings and build-number bookkeeping, and validates it against the
 * association IDs held in its change notifier. Each setter calls EnsureWritable and raises a
 * property notification only when the value actually changes. XML reading and writing drop default
 * values on the way out and restore them on the way in. The build number, base build number and
 * default are cached in fields where -1 means not yet read. They are loaded lazily through
 * GetValue and written back through SetValue; CommitBuild, ResetTo and ApplyCode all update these
 * caches. Validation sends every component's build numbers with the request and commits the
 * returned number under a shared lock.
 */
using System;
using System.Threading;
using System.Xml;

using ZaltaVex.Licensing.v5;

internal abstract class LicenseFeatureBase : AttributedElement, CountHolder, INamed, IIndexedValue, IResetter
{
	bool _enabled;
	bool _activated;
	/// <summary>
	/// The notifier's contents are the association IDs that RunValidation iterates. Its change
	/// events are forwarded as an item-changed notification on this object.
	/// </summary>
	readonly ChangeNotifier _notifier;
	bool _persistent;
	int _index;
	bool _hidden;
	string _tag;
	CodeAlgorithm _codeAlgorithm;
	bool _locked;
	string _name;
	int _buildNumber;

	public abstract string GetProductKey(LicenseSession session);

	int _step = 1;
	/// <summary>
	/// A value of -1 marks each cache as unread. Setters, commits and resets go back to -1, or to a
	/// new value, so the next read reloads.
	/// </summary>
	int _cachedBuildNumber = -1;
	int _cachedBaseBuildNumber = -1;
	int _cachedDefault = -1;

	protected LicenseFeatureBase()
	{
		this._notifier = new ChangeNotifier();
		this._notifier.AddChangedHandler(new ChangeEventHandler(this.OnNotifierChanged));
	}

	public static readonly string[] DefaultKeys = new string[] { StringLookup.GetString(1159761880), StringLookup.GetString(1159786409) };

	void OnNotifierChanged(object sender, CollectionChangeArgs e)
	{
		NotifyItemChanged(sender, StringLookup.GetString(1159760854), e);
	}

	public bool IsLive
	{
		get
		{
			return _enabled && _activated;
		}
	}

	public bool IsEnabled()
	{
		return _enabled;
	}

	public void SetEnabled(bool value)
	{
		// The writability check runs before the equality test, so it applies even when the
		// assigned value equals the current one.
		EnsureWritable();

		if (_enabled != value)
		{
			_enabled = value;
			NotifyPropertyChanged(StringLookup.GetString(1159786425));
		}
	}

	public bool IsActivated
	{
		get
		{
			return _activated;
		}
		set
		{
			EnsureWritable();

			if (_activated != value)
			{
				_activated = value;
				NotifyPropertyChanged(StringLookup.GetString(1159786439));
			}
		}
	}

	public int Step
	{
		get
		{
			return this._step;
		}
		set
		{
			EnsureWritable();

			if (this._step != value)
			{
				this._step = value;
				NotifyPropertyChanged(StringLookup.GetString(1159786455));
			}
		}
	}

	public ChangeNotifier GetMode()
	{
		return this._notifier;
	}

	public bool IsPersistent
	{
		get
		{
			return this._persistent;
		}
		set
		{
			EnsureWritable();

			if (this._persistent != value)
			{
				this._persistent = value;
				NotifyPropertyChanged(StringLookup.GetString(1159786493));
			}
		}
	}

	public int GetIndex()
	{
		return _index;
	}

	public void SetIndex(int value)
	{
		EnsureWritable();

		if (_index != value)
		{
			_index = value;
			NotifyPropertyChanged(StringLookup.GetString(1159760460));
		}
	}

	public bool IsHidden
	{
		get
		{
			return _hidden;
		}
		set
		{
			EnsureWritable();

			if (_hidden != value)
			{
				_hidden = value;
				NotifyPropertyChanged(StringLookup.GetString(1159785998));
			}
		}
	}

	public string Tag
	{
		get
		{
			return _tag;
		}
		set
		{
			EnsureWritable();

			if (_tag != value)
			{
				_tag = value;
				NotifyPropertyChanged(StringLookup.GetString(1159760484));
			}
		}
	}

	public CodeAlgorithm CodeAlgorithm
	{
		get
		{
			// The default (zero) algorithm reads as Advanced. WriteSpecificContent omits both, so
			// the two stay equivalent across a save and load.
			if (_codeAlgorithm != default(CodeAlgorithm))
				return _codeAlgorithm;

			return CodeAlgorithm.Advanced;
		}
		set
		{
			EnsureWritable();

			if (_codeAlgorithm != value)
			{
				_codeAlgorithm = value;
				NotifyPropertyChanged(StringLookup.GetString(1159760472));
			}
		}
	}

	public bool IsLocked
	{
		get
		{
			return _locked;
		}
		set
		{
			EnsureWritable();

			if (_locked != value)
			{
				_locked = value;
				NotifyPropertyChanged(StringLookup.GetString(1159786005));
			}
		}
	}

	public string GetName2()
	{
		return _name;
	}

	public void SetName(string value)
	{
		EnsureWritable();

		if (_name != value)
		{
			// The name is checked only when it actually changes.
			ArgumentGuard.CheckUrl(value, true);

			_name = value;
			NotifyPropertyChanged(StringLookup.GetString(1159786018));
		}
	}

	int CountHolder.BuildNumber
	{
		get
		{
			// With no design file, or with a template, the raw field is the answer. Otherwise the
			// stored value is read once, with the field as fallback, and cached.
			if (DesignFile == null || DesignFile.IsTemplate())
				return _buildNumber;

			if (_cachedBuildNumber == -1)
			{
				LicenseSession.WriteLog(StringLookup.GetString(1159786060), new object[0]);

				object value = GetValue(StringLookup.GetString(1159786107), _buildNumber, AccessMode.SharedOrUser);
				if (value == null)
				{
					_cachedBuildNumber = _buildNumber;
				}
				else
				{
					_cachedBuildNumber = (int)value;
				}
			}

			LicenseSession.WriteLog(StringLookup.GetString(1159786113), new object[] { _cachedBuildNumber, _buildNumber });

			return _cachedBuildNumber;
		}
		set
		{
			LicenseSession.WriteLog(StringLookup.GetString(1159786186), new object[] { value });

			EnsureWritable();

			if (_buildNumber != value)
			{
				_buildNumber = value;
				// Clearing the cache makes the next read fetch the stored value again.
				_cachedBuildNumber = -1;
				NotifyPropertyChanged(StringLookup.GetString(1159786107));
			}
		}
	}

	int CountHolder.MaxBuildNumber
	{
		get
		{
			// Since no int exceeds this value, the upper-bound test in CommitBuild never rejects a
			// number.
			return Int32.MaxValue;
		}
	}

	int CountHolder.BaseBuildNumber
	{
		get
		{
			if (_cachedBaseBuildNumber == -1)
			{
				object storedValue = GetValue(StringLookup.GetString(1159786215), 0, AccessMode.SharedOrUser);
				if (storedValue != null)
				{
					_cachedBaseBuildNumber = (int)storedValue;
				}
				else
				{
					_cachedBaseBuildNumber = 0;
				}
			}

			return _cachedBaseBuildNumber;
		}
	}

	int CountHolder.ComputeDefault()
	{
		return ComputeDefault();
	}

	protected virtual int ComputeDefault()
	{
		// When the caller check fails, the answer is int.MaxValue rather than a stored or cached
		// value, and the cache is left untouched.
		if (!CallerGuard.IsCallerSubtype())
			return ((CountHolder)this).MaxBuildNumber;

		if (_cachedDefault == -1)
		{
			object storedValue = GetValue(StringLookup.GetString(1159785736));
			if (storedValue != null)
			{
				_cachedDefault = (int)storedValue;
			}
			else
			{
				// With no stored default, the base build number stands in. That value is itself 0
				// when nothing is stored.
				_cachedDefault = ((CountHolder)this).BaseBuildNumber;
			}
		}

		return _cachedDefault;
	}

	public virtual bool TryLoadValue(LicenseSession session, string associationId)
	{
		int build;
		// The commit runs only when parsing succeeds. It is a non-offline commit, so the result
		// lands in stored values, not in the serialized field.
		return session.TryParseDate(associationId, (CountHolder)this, out build) && CommitBuild(build, false);
	}

	bool CommitBuild(int buildNumber, bool offlineCommit)
	{
		// When the caller check fails, the method reports success without changing anything.
		if (!CallerGuard.IsCallerSubtype())
		{
			LicenseSession.WriteLog(StringLookup.GetString(1159785755), new object[0]);
			return true;
		}

		LicenseSession.WriteLog(StringLookup.GetString(1159785787), new object[] { buildNumber, offlineCommit });
		LicenseSession.WriteLog(StringLookup.GetString(1159785840), new object[] { ((CountHolder)this).BuildNumber, ((CountHolder)this).MaxBuildNumber });

		// The candidate must strictly exceed the current build number. With a current value of 5,
		// a candidate of 5 is rejected and 6 passes this check.
		if (buildNumber <= ((CountHolder)this).BuildNumber || buildNumber > ((CountHolder)this).MaxBuildNumber)
			return false;

		LicenseSession.WriteLog(StringLookup.GetString(1159785919), new object[0]);

		if (IsOutOfRange(buildNumber))
			return false;

		// The base cache takes the current default before the new build is stored, and that base
		// is then persisted below.
		_cachedBaseBuildNumber = ComputeDefault();
		_cachedBuildNumber = buildNumber;

		// An offline commit moves the number into the serialized field and clears the stored
		// override. Otherwise only the stored value changes and the field keeps its old number.
		if (offlineCommit)
		{
			_buildNumber = buildNumber;
			NotifyPropertyChanged(StringLookup.GetString(1159786107));
			SetValue(StringLookup.GetString(1159786107), null);
		}
		else
		{
			SetValue(StringLookup.GetString(1159786107), buildNumber);
		}

		SetValue(StringLookup.GetString(1159786215), _cachedBaseBuildNumber);

		LicenseSession.WriteLog(StringLookup.GetString(1159785951), new object[0]);

		return true;
	}

	public virtual void ResetTo(LicenseSession session, int baseBuildNo)
	{
		if (!CallerGuard.IsCallerOfType(typeof(ProtectedType)) && !CallerGuard.IsCallerSubtype())
			return;

		// Both caches are invalidated, so the next reads go back to storage or fall back to the
		// field.
		_cachedBaseBuildNumber = -1;
		_cachedBuildNumber = -1;

		// A value of -1 clears both stored values. Any other value becomes the stored build
		// number, and the stored base is cleared.
		if (baseBuildNo == -1)
		{
			SetValue(StringLookup.GetString(1159786107), null);
			SetValue(StringLookup.GetString(1159786215), null);
		}
		else
		{
			SetValue(StringLookup.GetString(1159786107), baseBuildNo);
			SetValue(StringLookup.GetString(1159786215), null);
		}
	}

	public virtual bool ApplyCode(LicenseSession session, string associationId, int offset)
	{
		CallerGuard.ThrowIfNull(associationId, StringLookup.GetString(1159785955));

		if (!CallerGuard.IsCallingAssemblyAllowed())
			return false;

		// Codes apply only to a feature that is both enabled and activated.
		if (!_activated || !_enabled)
			return false;

		int toolId;
		byte[] extraBytes;
		if (!session.TryParseCode(associationId, DesignFile.GetCodeKey(), out toolId, out extraBytes))
			return false;

		// Four bytes at offset in the parsed payload are read with BitConverter in machine byte
		// order and then masked. The read throws if fewer than four bytes remain.
		int baseBuildNumber = BitConverter.ToInt32(extraBytes, offset) & 0x7FFFFFF;

		_cachedBuildNumber = baseBuildNumber;
		// Applying a code resets the base to 0 and persists both values, bypassing the
		// strict-increase and range checks in CommitBuild.
		_cachedBaseBuildNumber = 0;

		SetValue(StringLookup.GetString(1159786107), _cachedBuildNumber);
		SetValue(StringLookup.GetString(1159786215), _cachedBaseBuildNumber);

		return true;
	}

	public ValidationResult Validate(LicenseSession session, bool reportErrors)
	{
		return RunValidation(session, reportErrors, null);
	}

	ValidationResult RunValidation(LicenseSession session, bool reportErrors, object[] parameters)
	{
		FeatureResult validationData;
		ExceptionInformation logError = new ExceptionInformation(StringLookup.GetString(1159785486), this, null, ErrorSeverity.Normal, new object[0]);
		try
		{
			// With no association IDs, only a low-severity message is added, and the method falls
			// through to Invalid.
			if (GetMode().Count == 0)
			{
				logError.GetInnerMessages().AddMessage(StringLookup.GetString(1159765789), this, null, ErrorSeverity.Low, new object[0]);
			}
			else
			{
				foreach (string associationId in GetMode())
				{
					ObservableStringDictionary parameterList = new ObservableStringDictionary();

					LicenseComponent2[] components = this.DesignFile.GetComponents().GetAll();
					if (components != null)
					{
						foreach (LicenseComponent2 component in components)
						{
							CountHolder build = (CountHolder)component;
							component.GetValidationOutcome(session);

							// These keys are the component identifier plus a suffix.
							// ApplyBuildParameters reads the same two keys to rebuild the numbers.
							parameterList[component.GetIdentifier() + StringLookup.GetString(1159785491)] = build.BuildNumber.ToString();
							parameterList[component.GetIdentifier() + StringLookup.GetString(1159785530)] = build.ComputeDefault().ToString();
						}
					}

					session.LogMessage(StringLookup.GetString(1159785542), new object[0]);
					validationData = session.SendLicenseRequest(StringLookup.GetString(1159785591), associationId, this, null, parameterList, false);
					session.LogMessage(StringLookup.GetString(1159785604), new object[] { validationData.IsSuccess(), validationData.ShouldRetry() });

					if (validationData.IsSuccess())
					{
						// A successful response that asks for a retry wins over everything else.
						if (validationData.ShouldRetry())
						{
							return ValidationResult.Retry;
						}

						// The returned license is searched for the component matching this
						// feature's identifier.
						CountHolder builder = validationData.GetLicense().GetComponents().Find(GetIdentifier()) as CountHolder;
						if (builder != null)
						{
							session.LogMessage(StringLookup.GetString(1159785661), new object[0]);

							// Marking the license committed, committing the build and copying
							// license data all happen under the shared lock, so they occur
							// together.
							lock (LicenseCache.ContextLock)
							{
								validationData.GetLicense().SetCommitted(true);

								// If the commit is rejected, control continues to the exception
								// check and then to the next association ID.
								if (CommitBuild(builder.BuildNumber, true))
								{
									session.LogMessage(StringLookup.GetString(1159785668), new object[0]);

									this.DesignFile.SetLicenseData(builder.DesignFile.GetLicenseData());

									return ValidationResult.Valid;
								}
							}

							session.LogMessage(StringLookup.GetString(1159785681), new object[0]);
						}
						else
						{
							// When the returned license has no matching component, its document is
							// applied instead and that result is returned directly.
							return session.ApplyDocument(validationData.GetLicense().GetDocument(), validationData.GetLicense().GetLocation());
						}
					}

					if (validationData.GetException() != null)
					{
						// The message comes from a LicensingException when there is one, and is a
						// generic message otherwise. Errors from every ID collect into one report.
						LicensingException ex = validationData.GetException() as LicensingException;
						if (ex == null)
							logError.GetInnerMessages().AddMessage(StringLookup.GetString(1159765843), this, validationData.GetException(), ErrorSeverity.High, new object[] { associationId });
						else
							logError.GetInnerMessages().AddMessage(ex.GetRawMessage(), this, validationData.GetException(), ErrorSeverity.High, new object[] { associationId });
					}
				}
			}
		}
		catch (ThreadAbortException x)
		{
			logError.GetInnerMessages().AddMessage(StringLookup.GetString(1159765901), this, x, ErrorSeverity.Low, new object[0]);
		}

		if (reportErrors)
			session.ReportError(logError);

		return ValidationResult.Invalid;
	}

	public ValidationWorker CreateValidationTask(LicenseSession session, bool reportErrors, EventHandler callback)
	{
		// The worker runs the same validation with null parameters and invokes the callback when
		// done.
		return new ValidationWorker(new ValidationCallback(RunValidation), session, reportErrors, null, callback);
	}

	public virtual void ApplyBuildParameters(ObservableStringDictionary parameterList, int baseBuildNo)
	{
		EnsureWritable();

		int defaultBuildNumber = _buildNumber;
		int defaultBaseBuildNumber = 0;

		if (parameterList[GetIdentifier() + StringLookup.GetString(1159785491)] != null)
		{
			defaultBuildNumber = Int32.Parse(parameterList[GetIdentifier() + StringLookup.GetString(1159785491)]);
		}

		if (parameterList[GetIdentifier() + StringLookup.GetString(1159785530)] != null)
		{
			defaultBaseBuildNumber = Int32.Parse(parameterList[GetIdentifier() + StringLookup.GetString(1159785530)]);
		}

		// A baseBuildNo of -1 becomes minus the step. With step 3 it becomes -3, and a stored base
		// of 100 then yields a build of 103.
		if (baseBuildNo == -1)
			baseBuildNo = -_step;

		LicenseSession.WriteLog(StringLookup.GetString(1159785217), new object[] { defaultBuildNumber, defaultBaseBuildNumber, baseBuildNo });

		// Without a positive base, the offset is added to the default build instead. With step 1,
		// -1 stays -1, so the build becomes the default build minus 1.
		if (baseBuildNo < -1 && defaultBaseBuildNumber > 0)
		{
			_buildNumber = defaultBaseBuildNumber + -baseBuildNo;
		}
		else
		{
			_buildNumber = defaultBuildNumber + baseBuildNo;
		}
	}

	protected virtual bool IsOutOfRange(int buildNumber)
	{
		int maxBuild = ComputeDefault();

		LicenseSession.WriteLog(StringLookup.GetString(1159785305), new object[] { buildNumber });
		LicenseSession.WriteLog(StringLookup.GetString(1159785356), new object[] { maxBuild, ((CountHolder)this).BaseBuildNumber });

		// Out of range means the default is above the candidate or below the base. With a default
		// of 10 and a base of 0, a candidate of 8 is rejected and 12 is accepted.
		return maxBuild > buildNumber || maxBuild < ((CountHolder)this).BaseBuildNumber;
	}

	protected override bool ReadSpecificContent(XmlReader reader)
	{
		// A flag is true only when its attribute equals one looked-up string. A missing attribute
		// reads as false.
		_enabled = reader.GetAttribute(StringLookup.GetString(1159785379)) == StringLookup.GetString(1159758045);
		_activated = reader.GetAttribute(StringLookup.GetString(1159785417)) == StringLookup.GetString(1159758045);
		_persistent = reader.GetAttribute(StringLookup.GetString(1159785433)) == StringLookup.GetString(1159758045);

		string value = reader.GetAttribute(StringLookup.GetString(1159765414));
		if (value != null)
			_index = SecurityConfig.ParseInt(value);
		else
			_index = 0;

		_locked = reader.GetAttribute(StringLookup.GetString(1159785450)) == StringLookup.GetString(1159758045);
		_name = reader.GetAttribute(StringLookup.GetString(1159785463));
		_hidden = reader.GetAttribute(StringLookup.GetString(1159784961)) == StringLookup.GetString(1159758045);
		_tag = reader.GetAttribute(StringLookup.GetString(1159765442));

		value = reader.GetAttribute(StringLookup.GetString(1159785000));
		if (value != null)
			_buildNumber = SecurityConfig.ParseInt(value);
		else
			_buildNumber = 0;

		value = reader.GetAttribute(StringLookup.GetString(1159785014));
		if (value != null)
			this._step = SecurityConfig.ParseInt(value);
		else
			this._step = 1;

		value = reader.GetAttribute(StringLookup.GetString(1159785052));
		if (value != null)
			_codeAlgorithm = (CodeAlgorithm)SecurityConfig.ParseInt(value);
		else
			_codeAlgorithm = CodeAlgorithm.Advanced;

		return base.ReadSpecificContent(reader);
	}

	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
	{
		// Only values that differ from the reader's defaults are written, so a value equal to its
		// default, such as step 1 or build 0, survives a round trip without an attribute.
		if (_buildNumber != 0)
			writer.WriteAttributeString(StringLookup.GetString(1159785000), _buildNumber.ToString());

		if (_enabled)
			writer.WriteAttributeString(StringLookup.GetString(1159785379), StringLookup.GetString(1159758045));
		if (_activated)
			writer.WriteAttributeString(StringLookup.GetString(1159785417), StringLookup.GetString(1159758045));
		if (_locked)
			writer.WriteAttributeString(StringLookup.GetString(1159785450), StringLookup.GetString(1159758045));

		if (_persistent)
			writer.WriteAttributeString(StringLookup.GetString(1159785433), StringLookup.GetString(1159758045));
		if (_index > 0)
			writer.WriteAttributeString(StringLookup.GetString(1159765414), _index.ToString());
		if (_step != 1)
			writer.WriteAttributeString(StringLookup.GetString(1159785014), _step.ToString());

		if (_hidden)
			writer.WriteAttributeString(StringLookup.GetString(1159784961), StringLookup.GetString(1159758045));
		if (_tag != null)
			writer.WriteAttributeString(StringLookup.GetString(1159765442), _tag);
		if (_codeAlgorithm != default(CodeAlgorithm) && _codeAlgorithm != CodeAlgorithm.Advanced)
			writer.WriteAttributeString(StringLookup.GetString(1159785052), ((int)_codeAlgorithm).ToString());

		if (_name != null)
			writer.WriteAttributeString(StringLookup.GetString(1159785463), _name);

		return base.WriteSpecificContent(writer, options);
	}

	public virtual void GetValues(LicenseSession session, out int currentBaseBuildNumber, out int buildNumber, out int defaultBuildNumber)
	{
		// Reading these triggers the same lazy loads and caching as the individual getters.
		currentBaseBuildNumber = ((CountHolder)this).BaseBuildNumber;
		buildNumber = ((CountHolder)this).BuildNumber;
		defaultBuildNumber = ComputeDefault();
	}

	protected void ApplyTags(LicenseSession session)
	{
		// Nothing is loaded unless the session, its settings and the ID list all exist and the
		// feature is both enabled and activated.
		if (session == null || session.GetLicenseSettings() == null)
			return;

		if (session.GetLicenseSettings().GetAssociationIds() == null || !IsLive)
			return;

		foreach (string associationId in session.GetLicenseSettings().GetAssociationIds())
		{
			// Each ID gets a try and results are ignored. Since commits need a strictly higher
			// number, later IDs can only raise the build.
			TryLoadValue(session, associationId);
		}
	}

	protected ValidationResult ValidateOnce(LicenseSession session)
	{
		// A persistent feature validates at most once per session. A custom-data entry keyed by
		// its qualified ID marks the first attempt before validation starts.
		if (IsPersistent && session.GetCustomData()[GetQualifiedId() + StringLookup.GetString(1159785064)] == null)
		{
			session.GetCustomData()[GetQualifiedId() + StringLookup.GetString(1159785064)] = true;

			if (!InvokeHandler(session) || !session.IsEnvironmentUnsafe())
			{
				ValidationResult result = Validate(session, true);
				// Only a non-default result ends the method early. Otherwise it falls through to
				// Invalid.
				if (result != default(ValidationResult))
					return result;
			}
		}

		if (InvokeHandler(session))
			session.IsEnvironmentUnsafe();

		return ValidationResult.Invalid;
	}

	protected override bool ShouldHandle(LicenseSession session)
	{
		// Handling applies only to features that are both hidden and activated.
		return IsHidden && IsActivated;
	}

	public sealed class Marker2
	{
		public Marker2()
		{
		}
	}
}
