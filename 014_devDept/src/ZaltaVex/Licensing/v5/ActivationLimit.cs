/*
 * Gates a license on whether the current machine matches one of its activation profiles, and
 * otherwise tries to activate it through a list of servers, an activation form or fallback child
 * limits. Validate and ValidateInstance record one of three states (Activated, Unactivated,
 * ActivationFailed) and pass control to the base limit only when child limits exist for that
 * state. When no profile matches, CheckMachine tries automatic server activation and then the
 * form. ValidateFromServer_internal calls each server in turn, merges the newest returned profile
 * into the matching local profile and checks the machine again. Deactivation erases the persisted
 * activation codes and can contact the servers in phases. Settings round-trip through XML in
 * OnGetValidationKeys and OnSetValidationKeys, and GetSubstitutionStrings fills values that line
 * up index by index with SubstitutionNames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// A limit that can be activated by server.
	/// </summary>
	[Serializable]
	internal sealed class ActivationLimit : LimitBase, IServerLimit
	{
		/// <summary>
		/// The profile handler is attached before the default profile is added, so that first
		/// profile also gets a reference id and a back-reference to this limit.
		/// </summary>
		public ActivationLimit()
		{
            // Runs for every change to the profile collection, but reference ids and ownership are
            // assigned only on Add. The other actions just pass through to the notifications at
            // the end.
            _profiles.CollectionChanged += delegate(object sender, CollectionEventArgs e)
            {
                if (e.Action == CollectionChangeAction.Add)
                {
                    ActivationProfile profile = e.Element as ActivationProfile;
                    // A reference id of 0 counts as unassigned and is replaced with one more than
                    // the largest id present. For example, existing ids 2 and 5 give the new
                    // profile id 6. Nonzero ids, such as ones read from XML, are kept as they are.
                    if (profile._referenceId == 0)
                    {
                        int nextId = 0;
                        foreach (ActivationProfile existing in _profiles)
                        {
                            if (existing._referenceId >= nextId)
                                nextId = existing._referenceId + 1;
                        }
                        profile._referenceId = nextId;
                    }
                    // Every added profile gets this limit as its owner, whether or not its id was
                    // just assigned.
                    profile._limit = this;
                }

                // The change is reported under the "Profiles" name, and it is passed on to the
                // license only when the limit is attached to one.
                OnCollectionChanged(sender, "Profiles", e);

                if (License != null)
                    License.RaiseLimitsChanged(e);
            };

            // A freshly built limit always holds one profile. OnSetValidationKeys restores the
            // same rule after reloading.
            _profiles.Add(new ActivationProfile());

            // Server list changes are passed on through OnServersChanged under the "Servers" name.
            _servers.CollectionChanged += OnServersChanged;
        }        

        /// <summary>
        /// Builds the shared template default and the name and state tables once per type. The
        /// instance code uses them only to read.
        /// </summary>
        static ActivationLimit()
        {
            DefaultUnlockEmailTemplate = LM.Get("activationLimit");

            UnlocalizedSubstitutionNames = new string[]
            {
                "companyName"
              , "endOfLifeDate"
              , "installDate"
            };
            
            // The order and count (41 entries) must match the array built by
            // GetSubstitutionStrings, because names and values are paired by position.
            SubstitutionNames = new string[]
            {
                "limitId"
                , "licenseId"
                , "simpleMacroProductId"
                , "simpleMacroBuildId"
                , "simpleMacroBuildEdition"
                , "productId"
                , "simpleMacroBuildProduct"
                , "simpleMacroBuildVersion"
                , "simpleMacroBuildAssemblyLabel"
                , "simpleMacroCompanyName"
                , "companyName"
                , "simpleMacroEndOfLifeDate"
                , "endOfLifeDate"
                , "simpleMacroActivationInstallStatus"
                , "installProfiles"
                , "simpleMacroActivationCodeMask"
                , "codeMask"
                , "installStatus"
                , "simplemacroPrivateKeyDescription"
                , "productName"
                , "simpleMacroActivateUrl"
                , "activateUrl"
                , "simpleMacroTrialUrl"
                , "trialUrl"
                , "simpleMacroPublisherContactMail"
                , "contactMail"
                , "formColor"
                , "accentColor"
                , "highlightColor"
                , "headerColor"
                , "borderColor"
                , "focusColor"
                , "errorColor"
                , "linkColor"
                , "headerUrl"
                , "formUrl"
                , "logo"
                , "simpleMacroPublisherContactUrl"
                , "FormBackColor"
                , "FormForeColor"
                , "htmlFilter"
            };

            // These three names are the only ones IsStateDefined and GetChildren(string) accept.
            // Any other name makes them throw.
            _activationLimitStates = new List<string>();
            _activationLimitStates.Add("Activated");
            _activationLimitStates.Add("Unactivated");
            _activationLimitStates.Add("ActivationFailed");
        }

		/// <summary>
		/// Set to true once any profile matches the machine, and set back to false only by
		/// DeactivateClient. ValidateInstance uses it to skip checking the profiles again.
		/// </summary>
		bool _validMachine = false;

		/// <summary>
		/// Always is the default. OnGetValidationKeys writes the showForm attribute only for other
		/// values.
		/// </summary>
		ShowFormOption _shouldShowForm = ShowFormOption.Always;
		int _serverRetries;
		/// <summary>
		/// NotSet is stored as is. The CodeAlgorithm getter reports it as ActivationCode.
		/// </summary>
		CodeAlgorithm _codeAlgorithm;
		/// <summary>
		/// Owned by this limit. The constructor's handler sets each added profile's owner and
		/// reference id.
		/// </summary>
		ActivationProfileCollection _profiles = new ActivationProfileCollection();		
		string _codeMask;
		bool _autoActivate ;
		UriCollection _servers = new UriCollection();
		string _logoResource;
		int _continueDelay;
		bool _hideExtendButton ;
		bool _hideManualButton;
		bool _canActivateByCode = true;
		bool _canDeactivate;
		bool _canDeactivateWithoutServer;
		/// <summary>
		/// OnSetValidationKeys forces this to true for any license whose version is not the legacy
		/// one.
		/// </summary>
		bool _dontValidateChildrenWhenActivated = true;		
		/// <summary>
		/// Null means the default template is in use. This keeps the default out of the serialized
		/// XML.
		/// </summary>
		string _unlockEmailTemplate;
        static readonly List<string> _activationLimitStates;
		/// <summary>
		/// The profile that last matched in ValidateInstanceContinue. It stays null until a match
		/// happens.
		/// </summary>
		ActivationProfile _activeProfile;
		/// <summary>
		/// Null here and in the header field means the placeholder token is returned instead.
		/// </summary>
		string _aspNetFormTemplate;
		string _aspNetHeaderTemplate;

        public static readonly string DefaultUnlockEmailTemplate;
        public static readonly string[] UnlocalizedSubstitutionNames;
        public static readonly string[] SubstitutionNames;

        void OnServersChanged(object sender, CollectionEventArgs e)
        {
            OnCollectionChanged(sender, "Servers", e);
        }

        public override string Description
        {
            get { return LM.Get("limitDisplayNameActivation"); }
        }

        public override string Name
        {
            get { return "Activation"; }
        }

		/// <summary>
		/// Every setter in this class follows the same pattern. VerifyIsNotReadOnly is called
		/// first, and a change is stored and announced only when the new value differs, so setting
		/// the same value again does nothing.
		/// </summary>
		public ShowFormOption ShouldShowForm
		{
			get { return _shouldShowForm; }
			set
			{
				VerifyIsNotReadOnly();

				if (_shouldShowForm != value)
				{
					_shouldShowForm = value;
					FirePropertyChanged("ShouldShowForm"); 
				}
			}
		}

		public ActivationProfileCollection Profiles
		{
			get { return _profiles; }
		}

		public UriCollection Servers
		{
			get { return _servers; }
		}

		public int ServerRetries
		{
			get { return _serverRetries; }
			set
			{
				VerifyIsNotReadOnly();

				if (_serverRetries != value)
				{
					_serverRetries = value;
					FirePropertyChanged("ServerRetries");
				}
			}
		}

		/// <summary>
		/// A stored NotSet is reported as ActivationCode, so callers never see NotSet through this
		/// property.
		/// </summary>
		public CodeAlgorithm CodeAlgorithm
		{
			get
            {
                if (_codeAlgorithm != CodeAlgorithm.NotSet)
                    return _codeAlgorithm;
                return CodeAlgorithm.ActivationCode;
            }
			set
			{
				VerifyIsNotReadOnly();

				if (_codeAlgorithm != value)
				{
					_codeAlgorithm = value;
					FirePropertyChanged("CodeAlgorithm");
				}
			}
		}

		public string CodeMask
		{
			get { return _codeMask; }
			set
			{
				VerifyIsNotReadOnly();

				if (_codeMask != value)
				{
					_codeMask = value;
					FirePropertyChanged("CodeMask");
				}
			}
		}

		public bool AutoActivate
		{
			get { return _autoActivate; }
			set
			{
				VerifyIsNotReadOnly();

				if (_autoActivate != value)
				{
					_autoActivate = value;
					FirePropertyChanged("AutoActivate");
				}
			}
		}

		/// <summary>
		/// True when at least one profile has ImportCreds or ImportMachine. ValidateLimits uses
		/// this to choose between the code-not-found and server-not-found messages.
		/// </summary>
		public bool HasImportProfile()
		{
			foreach (ActivationProfile profile in _profiles)
			{
				if (profile.ImportCreds != null || profile.ImportMachine != null)
					return true;
			}

			return false;
		}

		/// <summary>
		/// The new value goes through ResourceUtil.ValidateResource only when it differs from the
		/// stored one, and before it is stored.
		/// </summary>
		public string LogoResource
		{
			get { return _logoResource; }
			set
			{
				VerifyIsNotReadOnly();

				if (_logoResource != value)
				{
					ResourceUtil.ValidateResource(value, true);
					_logoResource = value;
					FirePropertyChanged("LogoResource");
				}
			}
		}

		/// <summary>
		/// The value is passed to Utils.CheckMinimum with a minimum of 0 before the equality check,
		/// so that check runs even when the value is unchanged.
		/// </summary>
		public int ContinueDelay
		{
			get { return _continueDelay; }
			set
			{
				VerifyIsNotReadOnly();
                Utils.CheckMinimum(value, 0, "ContinueDelay");
				if (_continueDelay != value)
				{
					_continueDelay = value;
					FirePropertyChanged("ContinueDelay");
				}
			}
		}

		public bool HideExtendButton
		{
			get { return _hideExtendButton; }
			set
			{
				VerifyIsNotReadOnly();

				if (_hideExtendButton != value)
				{
					_hideExtendButton = value;
					FirePropertyChanged("HideExtendButton");
				}
			}
		}

		public bool HideManualButton
		{
			get { return _hideManualButton; }
			set
			{
				VerifyIsNotReadOnly();

				if (_hideManualButton != value)
				{
					_hideManualButton = value;
					FirePropertyChanged("HideManualButton");
				}
			}
		}

		public bool CanActivateByCode
		{
			get { return _canActivateByCode; }
			set
			{
				VerifyIsNotReadOnly();

				if (_canActivateByCode != value)
				{
					_canActivateByCode = value;
					FirePropertyChanged("CanActivateByCode");
				}
			}
		}

		public bool CanDeactivate
		{
			get { return _canDeactivate; }
			set
			{
				VerifyIsNotReadOnly();

				if (_canDeactivate != value)
				{
					_canDeactivate = value;
					FirePropertyChanged("CanDeactivate");
				}
			}
		}

		public bool CanDeactivateWithoutServer
		{
			get { return _canDeactivateWithoutServer; }
			set
			{
				VerifyIsNotReadOnly();

				if (_canDeactivateWithoutServer != value)
				{
					_canDeactivateWithoutServer = value;
					FirePropertyChanged("CanDeactivateWithoutServer");
				}
			}
		}

		public bool DontValidateChildrenWhenActivated
		{
			get { return _dontValidateChildrenWhenActivated; }
			set
			{
				VerifyIsNotReadOnly();

				if (_dontValidateChildrenWhenActivated != value)
				{
					_dontValidateChildrenWhenActivated = value;
					FirePropertyChanged("DontValidateChildrenWhenActivated");
				}
			}
		}

		/// <summary>
		/// The getter falls back to DefaultUnlockEmailTemplate. The setter stores null when handed
		/// that default, so an unchanged default is never serialized as an override.
		/// </summary>
		public string UnlockEmailTemplate
		{
			get {
				if (_unlockEmailTemplate != null)
					return _unlockEmailTemplate;
				else
					return DefaultUnlockEmailTemplate;
			}
			set
			{
				VerifyIsNotReadOnly();

				if (_unlockEmailTemplate != value)
				{
					// Comparing against the default turns an explicit default back into "not
					// overridden". OnGetValidationKeys then writes no unlockEmailTemplate element.
					if (value == DefaultUnlockEmailTemplate)
						value = null;
					_unlockEmailTemplate = value;
					FirePropertyChanged("unlockEmailTemplate");
				}
			}
		}

		/// <summary>
		/// Read-only outside this class. It is filled only when ValidateInstanceContinue finds a
		/// matching profile.
		/// </summary>
		public ActivationProfile ActiveProfile
		{
			get { return _activeProfile; }
		}	

		/// <summary>
		/// Returns the latest BuildTime among the profiles, or DateTime.MinValue when no profile's
		/// BuildTime is later than that.
		/// </summary>
		public DateTime GetHighestBuildTime()
		{
			DateTime highestBuildTime = DateTime.MinValue;
			foreach (ActivationProfile profile in _profiles)
			{
                if (profile.BuildTime > highestBuildTime)
                    highestBuildTime = profile.BuildTime;
			}
			return highestBuildTime;
		}

        /// <summary>
        /// Uses the same null-means-placeholder rule as UnlockEmailTemplate, with "%ASP_NET_FORM%"
        /// as the placeholder. Assigning the placeholder clears the override.
        /// </summary>
        public string AspNetFormTemplate
        {
            get
            {
                if (_aspNetFormTemplate != null)
                    return _aspNetFormTemplate;
                else
                    return "%ASP_NET_FORM%";
            }
            set
            {
                VerifyIsNotReadOnly();

                if (_aspNetFormTemplate != value)
                {
                    if (value == "%ASP_NET_FORM%")
                        value = null;
                    _aspNetFormTemplate = value;
                    FirePropertyChanged("aspNetFormTemplate");
                }
            }
        }

        /// <summary>
        /// Like AspNetFormTemplate, but with "%ASP_NET_HEADER%" as the placeholder.
        /// </summary>
        public string AspNetHeaderTemplate
        {
            get
            {
                if (_aspNetHeaderTemplate != null)
                    return _aspNetHeaderTemplate;
                else
                    return "%ASP_NET_HEADER%";
            }
            set
            {
                VerifyIsNotReadOnly();

                if (_aspNetHeaderTemplate != value)
                {
                    if (value == "%ASP_NET_HEADER%")
                        value = null;
                    _aspNetHeaderTemplate = value;
                    FirePropertyChanged("AspNetHeaderTemplate");
                }
            }
        }

        #region ILimit Members

        /// <summary>
        /// Null until the first validation call. The State property reports null as "Unactivated".
        /// </summary>
        string _state;

        /// <summary>
        /// Returns the shared static list, so every instance reports the same three states.
        /// </summary>
        public override IList<string> DefinedStates
        {
            get { return _activationLimitStates; }
        }

        public override string State
        {
            get { return _state ?? "Unactivated"; }
        }

        /// <summary>
        /// Resets the state to Unactivated, then tries in turn: an already matching profile,
        /// machine activation through CheckMachine, and finally the child limits. Base validation
        /// runs only when IsStateDefined says the reached state has child limits; otherwise the
        /// result comes from this method alone.
        /// </summary>
        public override ValidationResult Validate(SecureLicenseContext context)
        {
            try
            {
                _state = "Unactivated";

                // The PeekResult is discarded. The call is made for ValidateInstanceContinue's
                // effects on _validMachine, _activeProfile and the transient marker.
                Peek(context);

                // A profile that matches here needs no activation. When the Activated state has no
                // child limits, DoNothing is returned instead of running base validation.
                if (ValidateInstanceContinue(context))
                {
                    _state = "Activated";

                    if (IsStateDefined(_state))
                        return base.Validate(context);
                    else
                        return ValidationResult.DoNothing;
                }

                // Reached only when no profile matches. CheckMachine may contact servers or show
                // the activation form.
                ValidationResult validationResult = CheckMachine(context);
                if (validationResult == ValidationResult.Retry)
                {
                    // A Retry result drops the cached validation first, so the retried pass does
                    // not reuse it.
                    RemoveCachedValidation(false);
                    return validationResult;
                }
                
                // A Valid result from CheckMachine counts as activation only if a profile now
                // matches. Otherwise, in a web request whose SharedData holds this limit under
                // "<id>_ImportMachineFile", Valid is returned without changing the state.
                if (validationResult == ValidationResult.Valid)
                {
                    if (_validMachine)
                    {
                        _state = "Activated";

                        if (IsStateDefined(_state))
                            return base.Validate(context);
                        else
                            return ValidationResult.DoNothing;
                    }
                    else if (Toolbox.IsWebRequest() && context.SharedData[GetUniqueId() + "_ImportMachineFile"] == (object)this)
                        return ValidationResult.Valid;
                }

                // The child limits are the fallback. They must pass base validation before the
                // ActivationFailed state is considered.
                if (MayValidateLimits())
                {
                    validationResult = base.Validate(context);
                    if (validationResult != ValidationResult.Valid)
                        return validationResult;

                    // When ActivationFailed has its own child limits, the activation failure is
                    // still reported through ValidateLimits, but the result returned is that of a
                    // second base validation.
                    _state = "ActivationFailed";
                    if (IsStateDefined(_state))
                    {
                        ValidateLimits(context);
                        return base.Validate(context);
                    }
                }

                // With no fallback available, the result is the failure notification chosen by
                // ValidateLimits.
                return ValidateLimits(context);
            }
            finally
            {
                // Runs on every exit, including exceptions, so the persistent "Validated" flag is
                // written whenever the limit has persistent state.
                if (HasPersistentState)
                    SetPersistentData("Validated", true, PersistentDataLocationType.SharedOrUser);
            }
        }

        /// <summary>
        /// Chooses the failure key by whether any profile carries import data, and returns whatever
        /// NotifyFailure gives back.
        /// </summary>
        ValidationResult ValidateLimits(SecureLicenseContext context)
        {
            if (HasImportProfile())
                return context.NotifyFailure("activationLimitErrorCodeNotFound", this);
            else
                return context.NotifyFailure("activationLimitErrorServerNotFound", this);
        }

        /// <summary>
        /// Like Validate, but it trusts a cached _validMachine without checking the profiles again.
        /// When Activated has no child limits it returns Valid rather than DoNothing.
        /// </summary>
        public override ValidationResult ValidateInstance(SecureLicenseContext context)
        {
            _state = "Unactivated";

            // The || short-circuits, so ValidateInstanceContinue, with its disk lookups, runs only
            // when no match has been cached yet.
            if (_validMachine || ValidateInstanceContinue(context))
            {
                _state = "Activated";

                if (IsStateDefined(_state))
                    return base.ValidateInstance(context);
                else
                    return ValidationResult.Valid;
            }

            // The child limits must validate first. Any non-Valid result from them is returned
            // unchanged.
            ValidationResult validationResult = base.ValidateInstance(context);
            if (validationResult != ValidationResult.Valid)
                return validationResult;

            // The failure is reported either way. Only when ActivationFailed has children is the
            // base result returned instead of the notification's result.
            _state = "ActivationFailed";
            if (IsStateDefined(_state))
            {
                ValidateLimits(context);
                return base.ValidateInstance(context);
            }
            else
                return ValidateLimits(context);
        }

        /// <summary>
        /// Always false for this limit.
        /// </summary>
        protected override bool OmitParentalValidation(SecureLicenseContext context)
        {
            return false;
        }

        /// <summary>
        /// The order of checks matters. A matching profile defers to base.Peek, a form that can be
        /// shown means the user is needed, possible web activation is Unknown, and anything else is
        /// Invalid.
        /// </summary>
        public override PeekResult Peek(SecureLicenseContext context)
        {
            if (ValidateInstanceContinue(context))
                return base.Peek(context);

            if (CanShowForm(context))
                return PeekResult.NeedsUser;

            if (CanActivateByWeb(context))
                return PeekResult.Unknown;

            return PeekResult.Invalid;
        }

        /// <summary>
        /// Checks the profiles in two passes. The first asks each profile's CheckMachine directly.
        /// The second loads persisted import and machine codes for each profile and checks them. A
        /// match in either pass sets _validMachine and _activeProfile and returns true at once.
        /// </summary>
        protected bool ValidateInstanceContinue(SecureLicenseContext context)
        {
            context.WriteDiagnostic("Checking activation profiles.");

            foreach (ActivationProfile profile in _profiles)
            {
                if (profile.CheckMachine(context))
                {
                    _validMachine = true;
                    _activeProfile = profile;
                    return true;
                }
            }

            // The persisted-code pass runs only on a client that can persist, without SkipCache,
            // and while the license's transient marker is absent.
            if (!context.RequestInfo.SkipCache && License.TransientData[GetUniqueId() + "_InstallMachine"] == null
                && !context.RequestInfo.IsServer && context.RequestInfo.CanPersist)
            {
                foreach (ActivationProfile profile in _profiles)
                {
                    // The keys join the prefix, the profile's reference id and the license file
                    // id. For example, reference id 3 and file id "abc" give
                    // "ActivationImport.3abc". UpdateRegisteredUser and DeactivateClient use the
                    // same scheme.
                    string importFile = GetPersistentData("ActivationImport." + profile.ProfileReferenceId.ToString() + License.LicenseFile.Id, null, PersistentDataLocationType.SharedOrUser) as string;
                    string machineFile = GetPersistentData("ActivationMachine." + profile.ProfileReferenceId.ToString() + License.LicenseFile.Id, null, PersistentDataLocationType.SharedOrUser) as string;
                    // Both persisted values must exist and VerifyCode must accept them before
                    // CheckMachine is tried. The && order skips the later checks once one fails.
                    if (importFile != null && machineFile != null && profile.VerifyCode(context, importFile, machineFile) && profile.CheckMachine(context))
                    {
                        _validMachine = true;
                        _activeProfile = profile;
                        return true;
                    }
                }

                // Set only after the whole scan fails, so later calls on this license skip the
                // persisted-code lookup.
                License.TransientData[GetUniqueId() + "_InstallMachine"] = new object();
            }
            return false;
        }

        /// <summary>
        /// Tries to activate the current machine. Machine activation needs at least one profile
        /// that can check the machine. Then come automatic server activation and then, if the
        /// context allows, the activation form or web activation. Invalid is returned when none of
        /// these succeeds.
        /// </summary>
        public ValidationResult CheckMachine(SecureLicenseContext context)
        {
            try
            {
                bool shouldCheck = false;
                foreach (ActivationProfile p in Profiles)
                {
                    if (p.CanCheckMachine())
                    {
                        shouldCheck = true;
                        break;
                    }
                }

                // With no profile able to check the machine, the failure is reported with the
                // current machine type and its result is returned.
                if (!shouldCheck)
                    return context.NotifyFailure("activationLimitErrorNoCountOnly", this, MachineProfile.GetMachineType());

                // Profiles with import data are checked with the second argument set to true. The
                // result is not used here.
                foreach (ActivationProfile profile in _profiles)
                {
                    if (profile.ImportCreds != null || profile.ImportMachine != null)
                        profile.CheckMachine(context, true);
                }

                // Marks activation as in progress for the rest of this call. The finally block
                // clears it on every exit path.
                context.SharedData["ActivationInProgress"] = "true";

                // Auto-activation happens when the AutoActivate property is set, or when the
                // license value AutoActivate is "true" and at least one server is listed.
                if (_autoActivate || (License.Values["AutoActivate"] == "true" && _servers.Count > 0))
                {
                    // Server errors are reported only when no form can be shown. Otherwise the
                    // form gets its chance after an Invalid or Canceled result.
                    ValidationResult validationResult = ValidateFromServer(context, !CanShowForm(context), null);
                    if (validationResult == ValidationResult.Valid)
                        return ValidationResult.Valid;
                    else if (validationResult == ValidationResult.Retry)
                        return validationResult;
                }

                // Automatic and pre-expiration contexts get neither a form nor web activation, and
                // they end with Invalid.
                if (!context.IsAutomatic() && !context.IsPreExpiration())
                {
                    if (CanShowForm(context) && context.IsInteractive())
                    {
                        // Retry from the form is passed up. Success counts only if a profile now
                        // matches or web activation is possible. Any other result falls through to
                        // Invalid.
                        switch (ShowForm(context, "Activation"))
                        {
                            case FormResult.Retry:
                                return ValidationResult.Retry;
                            case FormResult.Success:
                                if (ValidateInstanceContinue(context))
                                    return ValidationResult.Valid;
                                if (CanActivateByWeb(context))
                                    return ValidationResult.Valid;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (CanActivateByWeb(context))
                    {
                        // Valid here does not mean a profile matched. Validate then finds
                        // _validMachine false and moves on to the child-limit fallback.
                        return ValidationResult.Valid;
                    }
                }
            }
            finally
            {
                // Runs even when a server call inside ValidateFromServer has set the flag again,
                // so the flag never outlives this call.
                context.SharedData["ActivationInProgress"] = null;
            }

            return ValidationResult.Invalid;
        }

        /// <summary>
        /// Wraps the profile in an object array so the synchronous and asynchronous entry points
        /// share one worker signature.
        /// </summary>
        public ValidationResult ValidateFromServer(SecureLicenseContext context, bool reportError, ActivationProfile profile)
        {
            return ValidateFromServer_internal(context, reportError, new object[] { profile });
        }

        /// <summary>
        /// Collects every problem as a sub-record of one ValidationRecord. The record is reported
        /// once at the end, and only when reportError is true.
        /// </summary>
        ValidationResult ValidateFromServer_internal(SecureLicenseContext context, bool reportError, object[] args)
        {
            ValidationRecord record = new ValidationRecord("activationLimitErrorActivateFailed", this, null, ErrorSeverity.Normal);
            try
            {
                if (_servers.Count == 0)
                {
                    record.SubRecords.Add("activationLimitErrorNoServers", this, null, ErrorSeverity.Low);
                }
                else
                {
                    // The profile is taken, in order of preference, from the argument, then from a
                    // choice stored in SharedData, and then from GetValidProfiles.
                    ActivationProfile profile = args[0] as ActivationProfile;
                    if (profile == null)
                        profile = context.SharedData["ActivationProfile"] as ActivationProfile;

                    if (profile == null)
                    {
                        ActivationProfileCollection profiles = GetValidProfiles();
                        // The user is prompted only when no choice is stored yet. With no valid
                        // profiles, the profile stays null and the server gets a null
                        // ActivationProfile parameter.
                        if (profiles.Count > 0 && context.SharedData["ActivationProfile"] == null)
                        {
                            // GetValidProfiles puts its preferred profile first, so a single
                            // candidate or a non-interactive context simply takes element 0.
                            if (profiles.Count == 1 || !context.IsInteractive())
                            {
                                profile = profiles[0];
                            }
                            else
                            {
                                // Builds a dialog with a drop-down list of the candidate profiles,
                                // with a 10-pixel spacer panel above it.
                                ComboBox profileList = new ComboBox();
                                MessageBoxEx messageBox = new MessageBoxEx(null, "Please select the type of machine to activate.", "Activation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxExOptions.None, profileList);
                                Panel spacer = new Panel();
                                spacer.Height = 10;
                                messageBox.AddControl(spacer);
                                int selectedIndex = 0;
                                foreach (ActivationProfile candidate in profiles)
                                {
                                    profileList.Items.Add(candidate);
                                    // The default selection is the last Laptop profile in the
                                    // list, or the first entry when there is none.
                                    if (candidate.MachineType == MachineType.Laptop)
                                        selectedIndex = profileList.Items.Count - 1;
                                }
                                if (profileList.Items.Count == 0)
                                    profileList.Items.Add(LM.Get("enumMachineLocked"));
                                profileList.SelectedIndex = selectedIndex;
                                profileList.DropDownStyle = ComboBoxStyle.DropDownList;
                                messageBox.AddControl(profileList);
                                // OK stores the choice in SharedData, so later calls in this
                                // context reuse it without asking again.
                                if (context.ShowDialog(messageBox) == DialogResult.OK)
                                {
                                    context.SharedData["ActivationProfile"] = profileList.SelectedItem;
                                    profile = profileList.SelectedItem as ActivationProfile;
                                }
                                else
                                {
                                    // Cancel returns Canceled at once, without adding a sub-record
                                    // or notifying.
                                    return ValidationResult.Canceled;
                                }
                            }
                        }
                    }

                    // The server receives the profile's reference id as text, or null, and the
                    // serial number from SharedData if it holds a string there.
                    ServerParameters parameters = new ServerParameters();
                    parameters["ActivationProfile"] = profile == null ? null : profile.ProfileReferenceId.ToString();
                    parameters["SerialNumber"] = context.SharedData["SerialNumber"] as string;
                    // Servers are tried in list order. The first successful call decides the
                    // result, and each failed one adds a sub-record.
                    foreach (string server in _servers)
                    {
                        ServerResult result = context.CallServer("Activate", server, this, null, parameters, false);
                        if (result.Success)
                        {
                            // A successful call can still ask for a retry, which is passed up
                            // before the returned license is used.
                            if (result.ShouldRetry)
                                return ValidationResult.Retry;

                            // Looks for the same limit in the returned license by unique id. A
                            // limit that is missing or of another type skips the profile merge.
                            ActivationLimit serverLimit = result.License.FindLimitById(GetUniqueId()) as ActivationLimit;
                            if (serverLimit != null)
                            {
                                // Picks the returned profile with the latest BuildTime. The strict
                                // < keeps the earlier profile on ties.
                                ActivationProfile newestProfile = null;
                                foreach (ActivationProfile candidate in serverLimit.Profiles)
                                {
                                    if (newestProfile == null || newestProfile.BuildTime < candidate.BuildTime)
                                        newestProfile = candidate;
                                }

                                // Matches by reference id against the local profiles. If several
                                // share the id, the last one wins.
                                ActivationProfile localProfile = null;
                                foreach (ActivationProfile candidate in _profiles)
                                {
                                    if (candidate._referenceId == newestProfile._referenceId)
                                        localProfile = candidate;
                                }

                                if (localProfile != null)
                                {
                                    // The profile update and the new license signature are applied
                                    // together under SecureLicenseManager.SyncRoot, so other
                                    // holders of the lock never see one without the other.
                                    lock (SecureLicenseManager.SyncRoot)
                                    {
                                        localProfile.UpdateFrom(newestProfile);
                                        License.UpdateSignature(result.License.Signature);
                                    }

                                    // Sets the in-progress flag again before checking the
                                    // profiles, so the check runs with the flag in place.
                                    context.SharedData["ActivationInProgress"] = "true";
                                    // If the merged profile still does not match this machine, the
                                    // failure is recorded and reported when requested, and Invalid
                                    // is returned.
                                    if (!ValidateInstanceContinue(context))
                                    {
                                        record.SubRecords.Add("activationLimitErrorCodeNotFound", this, null, ErrorSeverity.Normal);
                                        if (reportError)
                                            context.NotifyFailure(record);
                                        return ValidationResult.Invalid;
                                    }

                                    // When this context has not yet validated the license, the
                                    // returned license file is validated and its result returned.
                                    // Otherwise the merge alone gives Valid.
                                    if (context.GetLicenseState(License) != LicenseState.Validated)
                                        return context.ValidateLicense(result.License.LicenseFile, result.License.LicenseId);

                                    return ValidationResult.Valid;
                                }
                            }

                            // Without a matching limit or profile, the outcome is whatever
                            // validating the returned license produces.
                            return context.ValidateLicense(result.License.LicenseFile, result.License.LicenseId);
                        }

                        // On the client a LicenseException's DetailedMessage becomes the
                        // sub-record text. Server contexts and other exception types get the
                        // generic server key with the exception attached.
                        LicenseException serverError = result.Exception as LicenseException;
                        if (serverError == null || context.RequestInfo.IsServer)
                            record.SubRecords.Add("activationLimitErrorServer", this, result.Exception, ErrorSeverity.High, server);
                        else
                            record.SubRecords.Add(serverError.DetailedMessage, this, null, ErrorSeverity.High, server);
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                // An aborted thread adds a low-severity sub-record instead of a per-server error.
                record.SubRecords.Add("activationLimitErrorAborted", this, ex, ErrorSeverity.Low);
            }

            // Reached when no server succeeded or none were listed. The collected record is
            // reported once.
            if (reportError)
                context.NotifyFailure(record);

            return ValidationResult.Invalid;
        }

        /// <summary>
        /// Runs the same worker as ValidateFromServer through AsyncValidationRequest, which calls
        /// onComplete.
        /// </summary>
        public AsyncValidationRequest ValidateFromServerAsync(SecureLicenseContext context, bool reportError, ActivationProfile profile, EventHandler onComplete)
        {
            return new AsyncValidationRequest(ValidateFromServer_internal, context, reportError, new object[] { profile }, onComplete);
        }

        /// <summary>
        /// True when the given profile verifies the code. If another profile verifies it instead,
        /// the result is whether this machine currently matches any profile. If no profile verifies
        /// it, the result is false. The profile must not be null.
        /// </summary>
        public bool IsMachineInstalled(SecureLicenseContext context, string machineCode, ActivationProfile profile)
        {
            // VerifyCode is called with the two-argument form here, unlike the import/machine
            // overload used in ValidateInstanceContinue.
            if (!profile.VerifyCode(context, machineCode))
            {
                foreach (ActivationProfile p2 in _profiles)
                    if (p2 != profile && p2.VerifyCode(context, machineCode))
                        return ValidateInstanceContinue(context);

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Web activation is possible only when the child limits may be validated, at least one
        /// CountLimit exists among the Unactivated children, and base.Peek is neither Invalid nor
        /// NeedsUser.
        /// </summary>
        public bool CanActivateByWeb(SecureLicenseContext context)
        {
            if (!MayValidateLimits())
                return false;

            // The true argument is passed on to GetInstancesOf. A null or empty result means there
            // is no count limit to activate against.
            Limit[] countLimits = GetChildren("Unactivated").GetInstancesOf(typeof(CountLimit), true);

            if (countLimits == null || countLimits.Length == 0)
                return false;

            PeekResult peekResult = base.Peek(context);
            if (peekResult == PeekResult.Invalid || peekResult == PeekResult.NeedsUser)
                return false;

            return true;
        }

		/// <summary>
		/// Wraps the phase in an object array so the synchronous and asynchronous deactivation
		/// paths share Deactivate_internal.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
        public ValidationResult Deactivate(SecureLicenseContext context, bool reportError, DeactivationPhase phase)
		{
			return Deactivate_internal(context, reportError, new object[] { phase });
		}

        /// <summary>
        /// Fails at once when deactivation is disabled. Otherwise the Commit phase clears local
        /// activation and builds a deactivation code, then any listed servers are contacted, and
        /// Commit saves the license state at the end.
        /// </summary>
        ValidationResult Deactivate_internal(SecureLicenseContext context, bool reportError, object[] args)
        {
            if (!_canDeactivate)
            {
                if (reportError)
                    context.NotifyFailure("activationLimitErrorCannotDeactivate", this, null, ErrorSeverity.High);
                return ValidationResult.Invalid;
            }

            try
            {
                // The phase is always the first and only element of args.
                DeactivationPhase phase = (DeactivationPhase)args[0];
                // Local data is wiped before the servers are called, so a Commit whose server call
                // then fails has already lost its activation on this machine.
                if (phase == DeactivationPhase.Commit)
                {
                    DeactivateClient();
                    context.MakeDeactivationCode(this);
                }

                if (_servers.Count > 0)
                {
                    ValidationResult validationResult = DeactivateFromServer(context, reportError, phase);
                    // Only the Single phase stops on a server failure. Other phases go on to the
                    // save step whatever the server result.
                    if (validationResult != ValidationResult.Valid && phase == DeactivationPhase.Single)
                    {
                        // A failure is ignored only when deactivation without a server is allowed
                        // and the result is Canceled, which here means every failing server
                        // reported itself unavailable.
                        if (!_canDeactivateWithoutServer || validationResult != ValidationResult.Canceled)
                            return validationResult;
                    }
                }

                // License.SaveState runs only for Commit, after the local data has been cleared
                // and the servers handled.
                if (phase == DeactivationPhase.Commit)
                    License.SaveState();
            }
            catch (Exception ex)
            {
                // Any exception, including ones from DeactivateClient or SaveState, becomes
                // Invalid and is reported when requested.
                if (reportError)
                    context.NotifyFailure("activationLimitErrorDeactivate", this, ex, ErrorSeverity.High);
                return ValidationResult.Invalid;
            }

            return ValidationResult.Valid;
        }

        /// <summary>
        /// Runs Deactivate_internal through AsyncValidationRequest with the phase wrapped the same
        /// way.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public AsyncValidationRequest DeactivateAsync(SecureLicenseContext context, bool reportError, DeactivationPhase phase, EventHandler onComplete)
        {
            return new AsyncValidationRequest(Deactivate_internal, context, reportError, new object[] { phase }, onComplete);
        }

		/// <summary>
		/// Contacts the servers without touching local activation data. The Commit path in
		/// Deactivate_internal calls this after DeactivateClient.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
        public ValidationResult DeactivateFromServer(SecureLicenseContext context, bool reportError, DeactivationPhase phase)
		{
			return DeactivateFromServer_internal(context, reportError, new object[] { phase });
		}

        /// <summary>
        /// The result is Valid when a server accepts the request, Canceled when every failing
        /// server was unavailable (or none was called), and Invalid otherwise.
        /// </summary>
        ValidationResult DeactivateFromServer_internal(SecureLicenseContext context, bool reportError, object[] args)
        {
            ValidationRecord record = new ValidationRecord("activationLimitErrorDeactivateFailed", this, null, ErrorSeverity.Normal);
            // Starts as true and is ANDed with each failure's ServerUnavailable flag. It stays
            // true only if every failing server was unreachable, and stays true when no server was
            // tried at all.
            bool serverUnavailable = true;
            try
            {
                // These guard branches only add sub-records. They leave serverUnavailable at true,
                // so they end as Canceled.
                if (!_canDeactivate)
                {
                    record.SubRecords.Add("activationLimitErrorCannotDeactivate", this, null, ErrorSeverity.Low);
                }
                else if (_servers.Count == 0)
                {
                    record.SubRecords.Add("activationLimitErrorNoServers", this, null, ErrorSeverity.Low);
                }
                else
                {
                    ServerParameters parameters = new ServerParameters();
                    // A fresh deactivation code is made here for the request, separate from the
                    // one the Commit phase makes in Deactivate_internal.
                    parameters["DeactivationCode"] = context.MakeDeactivationCode(this);
                    // The phase travels to the server as its enum name.
                    parameters["Phase"] = ((DeactivationPhase)args[0]).ToString();
                    // Servers are tried in order, and the first success returns Valid immediately
                    // without reporting the failures already collected.
                    foreach (string server in _servers)
                    {
                        context.WriteDiagnostic("Deactivating at {0} ({1}).", server, args[0]);
                        ServerResult result = context.CallServer("Deactivate", server, this, null, parameters, false);
                        context.WriteDiagnostic("Deactivation result: {0}.", result);
                        if (result.Success)
                            return ValidationResult.Valid;

                        // For example, if the first server is unreachable (true) and the second
                        // rejects the request (false), the flag becomes false and the method
                        // returns Invalid.
                        serverUnavailable &= result.ServerUnavailable;
                        LicenseException serverError = result.Exception as LicenseException;
                        // Same rule as in activation: a client-side LicenseException adds its
                        // DetailedMessage, and everything else uses the generic server key. In
                        // both cases the exception is attached.
                        if (serverError == null || context.RequestInfo.IsServer)
                            record.SubRecords.Add("activationLimitErrorServer", this, result.Exception, ErrorSeverity.High, server);
                        else
                            record.SubRecords.Add(serverError.DetailedMessage, this, result.Exception, ErrorSeverity.High, server);
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                record.SubRecords.Add("activationLimitErrorAborted", this, ex, ErrorSeverity.Low);
            }

            if (reportError)
                context.NotifyFailure(record);

            // Any failure from a reachable server gives Invalid. Canceled is kept for the case
            // where no server could be reached.
            if (!serverUnavailable)
                return ValidationResult.Invalid;

            return ValidationResult.Canceled;
        }

        /// <summary>
        /// Asynchronous form of DeactivateFromServer, sharing the same worker.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public AsyncValidationRequest DeactivateFromServerAsync(SecureLicenseContext context, bool reportError, DeactivationPhase phase, EventHandler onComplete)
        {
            return new AsyncValidationRequest(DeactivateFromServer_internal, context, reportError, new object[] { phase }, onComplete);
        }

		/// <summary>
		/// When Utils.CanPersistData is true, returns the stored "_PreValidate" array, which may be
		/// null. Otherwise builds the list from each profile's Add and Import values.
		/// </summary>
		internal string[] GetPreValidate()
		{
            if (Utils.CanPersistData())
                return GetPersistentData("_PreValidate", PersistentDataLocationType.SharedOrUser) as string[];
        
            // Entries carry a prefix, so a profile whose Add is "k" and Import is "m" yields
            // "Add.k" and "Import.m", in profile order.
            ArrayList preValidateList = new ArrayList();
			foreach (ActivationProfile profile in _profiles)
			{
				if (profile.Add != null)
					preValidateList.Add("Add." + profile.Add);
				if (profile.Import != null)
					preValidateList.Add("Import." + profile.Import);
			}
			return preValidateList.ToArray(typeof(string)) as string[];
		}

		/// <summary>
		/// Drops the cached match, erases every profile's persisted import and machine codes, adds
		/// the profiles' Import and Add entries to the persisted "_PreValidate" list, and calls
		/// each profile's RemoveRegistry.
		/// </summary>
		public void DeactivateClient()
		{
			_validMachine = false;

            // Existing "_PreValidate" entries are kept, and the profiles' entries are added after
            // them.
            string[] values = GetPersistentData("_PreValidate", PersistentDataLocationType.SharedOrUser) as string[];
		    StringCollection preValidateDelete = new StringCollection();
            if (values != null && values.Length > 0)
                preValidateDelete.AddRange(values);

			// The persisted keys are cleared by writing null under the same names that
			// ValidateInstanceContinue reads.
			foreach (ActivationProfile profile in _profiles)
			{
                SetPersistentData("ActivationImport." + profile.ProfileReferenceId.ToString() + License.LicenseFile.Id, null, PersistentDataLocationType.SharedOrUser);
                SetPersistentData("ActivationMachine." + profile.ProfileReferenceId.ToString() + License.LicenseFile.Id, null, PersistentDataLocationType.SharedOrUser);

                if (profile.Import != null)
                    preValidateDelete.Add("Import." + profile.Import);

                if (profile.Add != null)
                    preValidateDelete.Add("Add." + profile.Add);

                profile.RemoveRegistry();
			}

            // The list is written back only when it holds something, so an empty result leaves
            // persistent data untouched.
            if (preValidateDelete.Count > 0)
            {
                values = new string[preValidateDelete.Count];
                preValidateDelete.CopyTo(values, 0);
                SetPersistentData("_PreValidate", values, PersistentDataLocationType.SharedOrUser);
            }
        }

        /// <summary>
        /// Persists a profile's Import and ImportMachine under the keys that
        /// ValidateInstanceContinue reads back. This is skipped when data cannot be persisted, in
        /// server contexts, and when the request cannot persist.
        /// </summary>
        internal void UpdateRegisteredUser(SecureLicenseContext context, ActivationProfile profile)
        {
            if (!Utils.CanPersistData())
                return;

            // Persisting is skipped in server contexts and when the request info does not allow
            // it, so writes happen only on a client that can persist.
            if (!context.RequestInfo.IsServer && context.RequestInfo.CanPersist)
            {
                SetPersistentData("ActivationImport." + profile.ProfileReferenceId.ToString() + License.LicenseFile.Id, profile.Import);
                SetPersistentData("ActivationMachine." + profile.ProfileReferenceId.ToString() + License.LicenseFile.Id, profile.ImportMachine);
            }
        }

        /// <summary>
        /// Serializes the settings. Limits are rearranged and checked first, then attributes are
        /// written only for non-default values, then the base keys, and then the profiles, servers
        /// and template overrides as child elements. The limit's own attributes must come before
        /// any child content of the element.
        /// </summary>
        protected override bool OnGetValidationKeys(XmlWriter writer, ActionType action)
        {
            // Only the Validate action wraps the child limits under a BlanksLimit for the
            // Unactivated state.
            if (action == ActionType.Validate)
                CheckTheirOwnLimits();

            // Every profile must have the same number of limits, with matching recipe ids in the
            // same order as the first profile. For example, [A,B] against [A,C] throws
            // licenseMultiProfileLimitMismatch.
            if (_profiles.Count > 1)
            {
                int i, j;
                ActivationProfile profile1 = _profiles[0];
                for (j = 1; j < _profiles.Count; j++)
                {
                    ActivationProfile profilej = _profiles[j];

                    if (profilej.Limits.Count != profile1.Limits.Count)
                        throw new LicenseException("licenseMultiProfileLimitMismatch");

                    for (i = 0; i < profile1.Limits.Count; i++)
                    {
                        if (profile1.Limits[i].GetRecipeId() != profilej.Limits[i].GetRecipeId())
                            throw new LicenseException("licenseMultiProfileLimitMismatch");
                    }
                }
            }

            // For license versions up to ProfileTypesVersion, any profile whose machine type is
            // above ServerSingle goes through AssertVersion with the fixed-version error key.
            if (License != null && License.Version <= SecureLicense.ProfileTypesVersion)
            {
                foreach (ActivationProfile p in _profiles)
                {
                    if (p.MachineType > MachineType.ServerSingle)
                        AssertVersion(SecureLicense.ProfileTypesVersion, "activationLimitErrorMachineTypeFixedVersion");
                }
            }

            // The booleans are stored so that their defaults write nothing. OnSetValidationKeys
            // reads a missing attribute back as the same default.
            if (!_canActivateByCode)
                writer.WriteAttributeString("noByCode", "true");

            if (_canDeactivate)
                writer.WriteAttributeString("canDeactivate", "true");

            if (_canDeactivateWithoutServer)
                writer.WriteAttributeString("canDeactivateWithoutServer", "true");

            // The enum is written as its integer value, and OnSetValidationKeys casts the parsed
            // integer back.
            if (_shouldShowForm != ShowFormOption.Always)
                writer.WriteAttributeString("showForm", ((int)_shouldShowForm).ToString());

            if (_hideExtendButton)
                writer.WriteAttributeString("hideExtendButton", "true");

            if (_hideManualButton)
                writer.WriteAttributeString("hideManualButton", "true");

            if (!_dontValidateChildrenWhenActivated)
                writer.WriteAttributeString("mightValidateChildren", "true");

            if (_autoActivate)
                writer.WriteAttributeString("autoActivate", "true");

            if (_serverRetries > 0)
                writer.WriteAttributeString("serverRetries", _serverRetries.ToString());

            // NotSet and ActivationCode both write nothing, so a reloaded value becomes NotSet,
            // which the getter still reports as ActivationCode.
            if (_codeAlgorithm != CodeAlgorithm.ActivationCode && _codeAlgorithm != CodeAlgorithm.NotSet)
                writer.WriteAttributeString("codeAlgorithm", ((int)_codeAlgorithm).ToString());

            if (_codeMask != null)
                writer.WriteAttributeString("codeMask", _codeMask);

            if (_continueDelay != 0)
                writer.WriteAttributeString("continueDelay", _continueDelay.ToString());

            if (_logoResource != null)
                writer.WriteAttributeString("logo", _logoResource.ToString());

            // If the base writer refuses, the child elements are not written and false is
            // returned.
            if (!base.OnGetValidationKeys(writer, action))
                return false;

            // Each profile writes its own XML. Read order in OnSetValidationKeys follows element
            // names, not position.
            foreach (ActivationProfile profile in _profiles)
                profile.WriteXml(writer, action);

            foreach (string server in _servers)
            {
                writer.WriteStartElement("server");
                writer.WriteAttributeString("href", server);
                writer.WriteEndElement();
            }

            // Each override is written as CDATA under an element marked exists="true". Templates
            // left at their default write nothing.
            if (_unlockEmailTemplate != null)
            {
                writer.WriteStartElement("unlockEmailTemplate");
                writer.WriteAttributeString("exists", "true");
                writer.WriteCData(_unlockEmailTemplate);
                writer.WriteEndElement();
            }

            if (_aspNetFormTemplate != null)
            {
                writer.WriteStartElement("aspNetFormTemplate");
                writer.WriteAttributeString("exists", "true");
                writer.WriteCData(_aspNetFormTemplate);
                writer.WriteEndElement();
            }

            if (_aspNetHeaderTemplate != null)
            {
                writer.WriteStartElement("aspNetHeaderTemplate");
                writer.WriteAttributeString("exists", "true");
                writer.WriteCData(_aspNetHeaderTemplate);
                writer.WriteEndElement();
            }

            return true;
        }

        /// <summary>
        /// For non-legacy licenses that may validate child limits while skipping children when
        /// activated, moves all current children under one new BlanksLimit tagged "Unactivated". If
        /// a BlanksLimit child is already present, nothing changes, so repeated calls leave the
        /// tree as it is. For example, children [Count, Trial] become [Blanks("Unactivated"){Count,
        /// Trial}].
        /// </summary>
        void CheckTheirOwnLimits()
        {
            // Legacy licenses keep their flat child list. IsStateDefined and GetChildren(string)
            // have a separate legacy branch for it.
            if (License != null && License.Version == SecureLicense.LegacyVersion)
                return;

            // Nothing is wrapped when child limits may not be validated, or when they are meant to
            // run even after activation.
            if (!MayValidateLimits() || !_dontValidateChildrenWhenActivated)
                return;

            bool countsLimits = false;
            foreach (Limit child in GetChildren())
                if (child is BlanksLimit)
                {
                    countsLimits = true;
                    break;
                }

            if (countsLimits)
                return;

            // The children are copied into the wrapper before the original list is cleared, so
            // none are lost.
            BlanksLimit wrap = new BlanksLimit();
            wrap.States.Add("Unactivated");
            foreach (Limit child in GetChildren())
                wrap.GetChildren().Add(child);

            // After this the wrapper is the only direct child, which IsStateDefined checks for in
            // non-legacy licenses.
            GetChildren().Clear();
            GetChildren().Add(wrap);
        }

        /// <summary>
        /// Resets every setting from the attributes, using the default whenever an attribute is
        /// absent, so values from an earlier load do not survive. Then it reads the child elements
        /// and makes sure at least one profile exists.
        /// </summary>
        protected override bool OnSetValidationKeys(XmlReader reader)
        {
            _canActivateByCode = reader.GetAttribute("noByCode") != "true";
            _canDeactivate = reader.GetAttribute("canDeactivate") == "true";
            _canDeactivateWithoutServer = reader.GetAttribute("canDeactivateWithoutServer") == "true";
            _hideExtendButton = reader.GetAttribute("hideExtendButton") == "true";
            _hideManualButton = reader.GetAttribute("hideManualButton") == "true";

            // Only legacy licenses honour mightValidateChildren. All others force the flag to
            // true.
            if (License != null && License.Version == SecureLicense.LegacyVersion)
                _dontValidateChildrenWhenActivated = reader.GetAttribute("mightValidateChildren") != "true";
            else
                _dontValidateChildrenWhenActivated = true;

            // A missing codeMask or logo attribute leaves the field null.
            _codeMask = reader.GetAttribute("codeMask");
            _unlockEmailTemplate = null;
            // The profile list is emptied here and refilled from the activationProfile elements.
            // Each Add goes through the constructor's handler, which sets the profile's owner and
            // reference id.
            _profiles.Clear();
            _autoActivate = reader.GetAttribute("autoActivate") == "true";
            _servers.Clear();

            // Integer attributes are parsed with Toolbox.ParseInt, and an absent attribute falls
            // back to 0, NotSet, Always or 0 respectively.
            var nextAttribute = reader.GetAttribute("serverRetries");
            if (nextAttribute != null)
                _serverRetries = Toolbox.ParseInt(nextAttribute);
            else
                _serverRetries = 0;

            nextAttribute = reader.GetAttribute("codeAlgorithm");
            if (nextAttribute != null)
                _codeAlgorithm = (CodeAlgorithm)Toolbox.ParseInt(nextAttribute);
            else
                _codeAlgorithm = CodeAlgorithm.NotSet;

            nextAttribute = reader.GetAttribute("showForm");
            if (nextAttribute != null)
                _shouldShowForm = (ShowFormOption)Toolbox.ParseInt(nextAttribute);
            else
                _shouldShowForm = ShowFormOption.Always;

            nextAttribute = reader.GetAttribute("continueDelay");
            if (nextAttribute != null)
                _continueDelay = Toolbox.ParseInt(nextAttribute);
            else
                _continueDelay = 0;

            _logoResource = reader.GetAttribute("logo");


            // Base keys are read before the child elements. A false result stops reading and is
            // returned.
            if (!base.OnSetValidationKeys(reader))
                return false;

            // An empty element has no children, so it just advances the reader. Otherwise each
            // child start element is handled by name until the first non-start node, which is
            // consumed to end the loop.
            if (!reader.IsEmptyElement)
            {
                // Server change events are turned off during the bulk load and turned back on
                // after the loop ends.
                _servers.CanFireCollectionChanged = false;
                reader.Read();
                while (!reader.EOF)
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "activationProfile":
                                {
                                    ActivationProfile profile = new ActivationProfile();
                                    // Each profile reads its own element. A failed read makes the
                                    // whole load return false.
                                    if (!profile.ReadXml(reader))
                                        return false;
                                    _profiles.Add(profile);
                                    break;
                                }
                            // A server element without href makes the load fail. Otherwise the URL
                            // is added and the reader moves past the element.
                            case "server":
                                {
                                    nextAttribute = reader.GetAttribute("href");
                                    if (nextAttribute == null)
                                        return false;
                                    _servers.Add(nextAttribute);
                                    reader.Read();
                                    break;
                                }
                            case "limit":
                                {
                                    if (!ReadXmlLimit(reader))
                                        return false;
                                    break;
                                }
                            // The first Read moves into the element's content, ReadString takes
                            // its text or CDATA, and the second Read moves past the end tag. The
                            // other two templates are read the same way.
                            case "unlockEmailTemplate":
                                reader.Read();
                                _unlockEmailTemplate = reader.ReadString();
                                reader.Read();
                                break;
                            case "aspNetFormTemplate":
                                reader.Read();
                                _aspNetFormTemplate = reader.ReadString();
                                reader.Read();
                                break;
                            case "aspNetHeaderTemplate":
                                reader.Read();
                                _aspNetHeaderTemplate = reader.ReadString();
                                reader.Read();
                                break;
                            // Unknown child elements are skipped whole, so unfamiliar elements can
                            // sit between the known ones.
                            default:
                                reader.Skip();
                                break;
                        }
                    }
                    else
                    {
                        // The first non-start node, normally the parent's end tag, is consumed and
                        // the loop stops.
                        reader.Read();
                        break;
                    }
                }
                _servers.CanFireCollectionChanged = true;
            }
            else
                reader.Read();

            // Keeps the rule that the collection is never empty. GetSubstitutionStrings reads
            // _profiles[0] without checking.
            if (_profiles.Count == 0)
                _profiles.Add(new ActivationProfile());

            return true;
        }

        /// <summary>
        /// Besides the base read-only state, the profile and server collections are locked as well.
        /// </summary>
        internal protected override void SetReadOnly()
        {
            base.SetReadOnly();
            _profiles.SetReadOnly();
            _servers.SetReadOnly();
        }

        /// <summary>
        /// The built-in panels are returned only when no custom form is registered under that name.
        /// A null name is treated as "Activation", and unknown names go to the base class.
        /// </summary>
        protected override LimitInitializer GetLimitInitializer(string name, SecureLicenseContext context)
        {
            if (CustomForms[name] == null)
                switch (name)
                {
                    case "ManualActivation":
                        return new ManualActivationPanel(this);
                    case "ActivationInfo":
                        return new ActivationInfoPanel(this);
                    case "ActivationProgress":
                        return new ActivationProgressPanel(this, true);
                    case "TrialLimits":
                        // The trial panel gets a flag that is true when web activation is not
                        // possible, together with the count limits found among the Unactivated
                        // children.
                        return new TrialLimitsPanel(!CanActivateByWeb(context), GetChildren("Unactivated").GetInstancesOf(typeof(CountLimit), true));
                    case "Deactivate":
                        return new DeactivationPanel(this);
                    case "Activation":
                    case null:
                        return new ActivationProgressPanel(this);
                }
            return base.GetLimitInitializer(name, context);
        }

        /// <summary>
        /// Builds the install status text. When web activation is not possible it gives the
        /// unsupported message for the build id. Otherwise it joins each count limit's status with
        /// a connector and adds the suffix, and the result is wrapped in the status-for-build
        /// message.
        /// </summary>
        public static string GetInstallLimitStatus(ActivationLimit limit, SecureLicenseContext context)
        {
            StringBuilder sb = new StringBuilder();

            // Without web activation, no per-limit status is listed.
            if (!limit.CanActivateByWeb(context))
            {
                sb.Append(LM.Get("limitEditCountUnsupportedStandard", new object[] { context.ProductInfo.BuildId }));
            }
            else
            {
                LimitCollection subLimits = limit.GetChildren("Unactivated");
                // The "or" connector is used when an OrLimit appears among the Unactivated
                // children, and the "and" connector otherwise. For count limits A and B this gives
                // "A <connector> B" followed by the suffix.
                string connector = subLimits.GetInstanceOf(typeof(OrLimit), true) == null ? LM.Get("limitEditCountAndConnector") : LM.Get("limitEditCountOrConnector");

                foreach (CountLimit subLimit in subLimits.GetCountLimits())
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(' ');
                        sb.Append(connector);
                        sb.Append(' ');
                    }

                    sb.Append(subLimit.GetStatusText(context));
                }

                // The suffix is added even when no count limit contributed any text.
                sb.Append(LM.Get("limitEditCountSuffix"));
            }

            // The builder and the build id are passed to the message as its two arguments.
            return LM.Get("limitEditStatusForBuildId", new object[] {
                sb,
                context.ProductInfo.BuildId}
                );
        }

        /// <summary>
        /// Returns 41 values that pair by position with SubstitutionNames. With
        /// includeSensitiveStrings the build id, URLs and install status are replaced by %-tokens
        /// instead of real values.
        /// </summary>
        public string[] GetSubstitutionStrings(SecureLicenseContext context, string productId, string productName, bool includeSensitiveStrings)
        {
            // A null context is replaced with one created for this limit's license, so the context
            // members used below are available.
            if (context == null)
                context = SecureLicenseContext.Create(License);

            SuperFormTheme theme;
            string aspLogoUrl;
            string activateUrl;
            StringBuilder profileLimits = new StringBuilder();

            // Adds one HTML line per profile whose machine type is Any or equal to the current
            // machine. Only the first high-availability profile gets the " *" marker. For example,
            // profiles 0 (Any) and 2 (high availability) give "0: …<br />2: … *<br />".
            bool isFirst = false;
            foreach (ActivationProfile profile in _profiles)
            {
                if (profile.MachineType == MachineType.Any || profile.MachineType == MachineProfile.GetMachineType())
                {
                    if (profile.HighAvailability && ! isFirst)
                    {
                        isFirst = true;
                        profileLimits.AppendFormat("{0}: {1} *<br />", profile.ProfileReferenceId, profile.ToString());
                    }
                    else
                        profileLimits.AppendFormat("{0}: {1}<br />", profile.ProfileReferenceId, profile.ToString());
                }
            }

            // When no profile applies to this machine, a single line with id 0 and the
            // enumMachineLocked text is used.
            if (profileLimits.Length == 0)
                profileLimits.AppendFormat("{0}: {1}<br />", 0, LM.Get("enumMachineLocked"));

            // This value fills the contactMail slot. It is either the trial token or the product's
            // ContactUrl.
            if (includeSensitiveStrings)
                activateUrl = @"%OPEN_TRIAL_URL%";
            else
                activateUrl = context.ProductInfo.ContactUrl;

            // A URL without ";user=" gets ";user=%USERNAME%" put in front before it is resolved.
            // For example, "x" becomes ";user=%USERNAME%x".
            if (activateUrl != null)
            {
                if (activateUrl.IndexOf(@";user=") == -1)
                    activateUrl = @";user=%USERNAME%" + activateUrl;
                activateUrl = Toolbox.ResolveUrl(activateUrl, context).ToString();
            }

            // A license file without a theme uses a new theme built from the default theme name.
            theme = License.LicenseFile.Theme;
            if (theme == null)
                theme = new SuperFormTheme(SuperFormTheme.DefaultThemeName);

            aspLogoUrl = null;
            // The configured logo is used only when it starts with one of the two tokens.
            // Otherwise the theme's CompanyLogo URL is used, and "logo.png" when that is null.
            if (_logoResource != null && (_logoResource.StartsWith(@";user=%USERNAME%") || _logoResource.StartsWith("%ASPX_PATH_URL%")))
                aspLogoUrl = _logoResource;
            else
                aspLogoUrl = theme.Images.GetUrl("CompanyLogo");

            if (aspLogoUrl == null)
                aspLogoUrl = "logo.png";

            if (aspLogoUrl != null)
            {
                // The logo slot holds asp:Image markup with the resolved URL, not a bare URL.
                aspLogoUrl = 
                string.Format("<asp:Image id=\"logo\" runat=\"server\" src=\"{0}\" />", Toolbox.ResolveUrl(aspLogoUrl, context));
            }

            // Each image is looked up by a primary name and then by the listed fallback names. A
            // null header becomes "header.png", while a null form URL stays null.
            Uri includeHeaderUrl = Toolbox.ResolveUrl(theme.Images.GetUrl("Header", "HeaderImage"), context);
            Uri includeFormUrl = Toolbox.ResolveUrl(theme.Images.GetUrl("Form", "Panel", "Window", "Default"), context);

            // The end-of-life slot takes the first profile's ProviderTime. The code-mask slot
            // drops '-' and turns 'C' into 'X', so "CC-CC" becomes "XXXX". Each theme color is
            // resolved through the listed fallback names and converted with ColorUtil.ToWebColor.
            return new string[]{
                                   GetUniqueId()
                                   , License.LicenseId
                                   , LM.Get("simpleMacroProductId", new object[]{context.ProductInfo.BuildId})
                                   , LM.Get("simpleMacroBuildId", new object[]{includeSensitiveStrings ? "%BUILD_ID%" : context.ProductInfo.BuildId})
                                   , LM.Get("simpleMacroBuildEdition")
                                   , productId
                                   , LM.Get("simpleMacroBuildProduct").Replace("*", string.Empty)
                                   , LM.Get("simpleMacroBuildVersion")
                                   , LM.Get("simpleMacroBuildAssemblyLabel", new object[]{includeSensitiveStrings ?  "%BUILD_ID%" : context.ProductInfo.BuildId})
                                   , LM.Get("simpleMacroCompanyName")
                                   , License.CompanyName
                                   , LM.Get("simpleMacroEndOfLifeDate")
                                   , _profiles[0].ProviderTime.ToCultureString()
                                   , LM.Get("simpleMacroActivationInstallStatus").Replace("*", string.Empty)
                                   , profileLimits.ToString()
                                   , LM.Get("simpleMacroActivationCodeMask").Replace("*", string.Empty)
                                   , _codeMask == null ? string.Empty : _codeMask.Replace("-", string.Empty).Replace('C', 'X')
                                   , includeSensitiveStrings ? "%INSTALL_STATUS%" : GetInstallLimitStatus(this, context)
                                   , LM.Get("simplemacroPrivateKeyDescription")
                                   , productName
                                   , LM.Get("simpleMacroActivateUrl")
                                   , includeSensitiveStrings ? @"%OPEN_TRIAL_URL%" : context.ProductInfo.ActivateUrl
                                   , LM.Get("simpleMacroTrialUrl")
                                   , includeSensitiveStrings ? @"%OPEN_TRIAL_URL%" : context.ProductInfo.TrialUrl
                                   , LM.Get("simpleMacroPublisherContactMail")
                                   , activateUrl
                                   , ColorUtil.ToWebColor(theme.Colors["Form", new string[]{"Panel", "Window", "Background", "Default"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Accent", new string[]{"Base"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Highlight", new string[]{"Accent", "Selection", "Base"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Header", new string[]{"Form", "Panel", "Window", "Background", "Default"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Border", new string[]{"Accent", "Base"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Focus", new string[]{"Highlight", "Selection", "Base"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Error", new string[]{"Warning", "Alert"}])
                                   , ColorUtil.ToWebColor(theme.Colors["Link", new string[]{"Hyperlink", "Text", "Base"}])
                                   , includeHeaderUrl == (Uri)null ? "header.png" : includeHeaderUrl.ToString()
                                   , includeFormUrl == (Uri)null ? null : includeFormUrl.ToString()
                                   , aspLogoUrl
                                   , LM.Get("simpleMacroPublisherContactUrl", new object[]{includeSensitiveStrings ? @"%OPEN_TRIAL_URL%" : context.ProductInfo.BuildId})
                                   , ColorUtil.ToWebColor(theme.Colors["FormBackColor", new string[]{"Form", "Panel", "Window", "Background", "Default"}])
                                   , ColorUtil.ToWebColor(theme.Colors["FormForeColor", new string[]{"Accent", "Base"}])
                                   , WebFormHelper.GetHtmlFilter(context)
                               };
        }

        /// <summary>
        /// Returns every profile that can check the machine, with the preferred one moved to the
        /// front. That is the non-high-availability profile with the smallest
        /// MachineProfile.GetDistance, and ties keep the earlier profile. For example, [HA P1, P2
        /// distance 5, P3 distance 3] becomes [P3, P1, P2].
        /// </summary>
        public ActivationProfileCollection GetValidProfiles()
        {
            ActivationProfile selectedProfile;
            ActivationProfileCollection profiles = new ActivationProfileCollection();
            selectedProfile = null;
            int smallest = int.MaxValue;

            // A high-availability first candidate is selected while smallest is still
            // int.MaxValue, so any later non-high-availability profile with a distance below that
            // replaces it.
            foreach (ActivationProfile profile in Profiles)
            {
                if (profile.CanCheckMachine())
                {
                    profiles.Add(profile);
                    if (selectedProfile == null)
                    {
                        selectedProfile = profile;
                        if (!selectedProfile.HighAvailability)
                            smallest = MachineProfile.GetDistance(profile.ImportCreds, profile.ProviderTime, false);
                    }
                    else if (! profile.HighAvailability)
                    {
                        int dist = MachineProfile.GetDistance(profile.ImportCreds, profile.ProviderTime, false);
                        if (dist < smallest)
                        {
                            smallest = dist;
                            selectedProfile = profile;
                        }
                    }
                }
            }

            // The remove and insert keep the other profiles in their original relative order.
            if (selectedProfile != null)
            {
                profiles.Remove(selectedProfile);
                profiles.Insert(0, selectedProfile);
            }

            return profiles;
        }

		/// <summary>
		/// A null or empty state throws ArgumentNullException, and a name outside the three defined
		/// states throws a LicenseException.
		/// </summary>
		public bool IsStateDefined( string state )
		{
			if ( state == null || state.Length == 0 )
				throw new ArgumentNullException( "state" );

			if ( !_activationLimitStates.Contains( state ) )
				throw new LicenseException( "argumentException2", new object[]{ state, Name } );

            // In legacy licenses, Activated counts as defined only when children are validated
            // after activation and children exist. The other states count as defined whenever
            // there are any children.
            if (License.Version == SecureLicense.LegacyVersion)
            {
                if (state == "Activated")
                {
                    if (!_dontValidateChildrenWhenActivated)
                        return (GetChildren().Count > 0);
                }
                else
                    return GetChildren().Count > 0;
            }
            else
            {
                // In other licenses a state is defined only when a BlanksLimit child lists it,
                // compared without case. CheckTheirOwnLimits creates such a wrapper for
                // Unactivated.
                foreach(Limit child in GetChildren())
                {
                    BlanksLimit wrap = child as BlanksLimit;
                    if (wrap != null && wrap.States.ContainsIgnoreCase(state))
                        return true;
                }
            }
            

            return false;
		}

        /// <summary>
        /// Returns a new collection holding the child limits that apply to the given state. It
        /// rejects bad names the same way IsStateDefined does.
        /// </summary>
        public LimitCollection GetChildren( string recipeId )
		{
			if ( recipeId == null || recipeId.Length == 0 )
				throw new ArgumentNullException( "recipeId" );

			if ( !_activationLimitStates.Contains( recipeId ) )
				throw new LicenseException( "argumentException2", new object[]{ recipeId, Name } );

            LimitCollection limits = new LimitCollection();

            // The legacy rules mirror IsStateDefined: Activated gets the children only when they
            // are validated after activation, and the other states always get them.
            if (License.Version == SecureLicense.LegacyVersion)
            {
                if (recipeId == "Activated")
                {
                    if (!_dontValidateChildrenWhenActivated)
                        ConcatClone(limits, GetChildren());
                }
                else
                    ConcatClone(limits, GetChildren());
            }
            else
            {
                // The result lists the limits from GetLimitsForState(null) first, then those for
                // the given state.
                ConcatClone(limits, GetChildren().GetLimitsForState(null));
                ConcatClone(limits, GetChildren().GetLimitsForState(recipeId));
            }

            return limits;
		}

        /// <summary>
        /// Appends every item of iter to limits in order, casting each to Limit. The items
        /// themselves are added, not copies.
        /// </summary>
        private void ConcatClone(LimitCollection limits, IEnumerable iter)
        {
            foreach (Limit limit in iter)
            {
                limits.Add(limit);
            }
        }
		#endregion

		public sealed class DesignerMarker
		{
			public DesignerMarker()
			{
			}
		}

		public sealed class EditorMarker
		{
			public EditorMarker()
			{
			}
		}
		
	}
}
