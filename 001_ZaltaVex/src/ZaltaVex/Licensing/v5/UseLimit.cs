/*
 * Implements an activatable license limit that counts uses against a maximum stored in base.Value.
 * A runtime UseToken is created lazily and kept in License.Cache under the limit's Id plus a
 * suffix, so it survives this object. Validate, Granted and ActivationCheck each make sure the
 * token exists before they call IgnoreValidation or probe the token directly. For the Cumulative
 * type, the recorded count is kept in a setting under GET_PERSISTED. Configuration and product
 * URIs round-trip through XML, and only non-default flags are written.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	internal sealed partial class UseLimit : ActivatableLimit
	{
		/// <summary>
		/// The token is not serialized; CreateUseToken rebuilds it or fetches it from the license
		/// cache.
		/// </summary>
		[NonSerialized]
		private UseToken _runtimeToken;

		/// <summary>
		/// These defaults match ReadXml: auto-use is on unless explicitly false, and the other
		/// flags are off unless explicitly true.
		/// </summary>
		private UseLimitType _useLimitType = UseLimitType.Cumulative;
		private bool _autoUseOnValidate = true;
		private bool _autoUseOncePerSession;
		private bool _allowUseRemove;

		public UseLimit() : base()
		{
		}

		public override string DisplayName { get { return LocalizedString.Instance.GetString("UseLimitName"); } }		
		public override string Key { get { return USE_KEY; } }
		public UseLimitType UseLimitType { get { return _useLimitType; } set {CheckReadOnly(); if (_useLimitType != value) {_useLimitType = value; OnErrorsChanged(UseLimit.PROP_UseLimitType);}} }
		/// <summary>
		/// Stored in base.Value. Negative values throw; zero is accepted, and IgnoreValidation
		/// treats zero specially when auto-use is off.
		/// </summary>
		public int Limit { get { return base.Value; } set {CheckReadOnly(); if (value < 0) throw new ArgumentOutOfRangeException(Enums.IDS_USELIMIT, value, LocalizedString.Instance.GetString(Enums.IDE_INVALID, Enums.IDS_USELIMIT, 0)); if (base.Value != value) {base.Value = value; OnErrorsChanged(Enums.IDS_USELIMIT);}}}
		public bool AutoUseOnValidate { get { return _autoUseOnValidate; } set {CheckReadOnly(); if (_autoUseOnValidate != value) {_autoUseOnValidate = value; OnErrorsChanged(UseLimit.PROP_AutoUseOnValidate);}}}
		public bool AutoUseOncePerSession { get { return _autoUseOncePerSession; } set {CheckReadOnly(); if (_autoUseOncePerSession != value) {_autoUseOncePerSession = value; OnErrorsChanged(UseLimit.PROP_AutoUseOncePerSession);}}}
		public bool AllowUseRemove { get { return _allowUseRemove; } set {CheckReadOnly(); if (_allowUseRemove != value) {_allowUseRemove = value; OnErrorsChanged(UseLimit.PROP_AllowUseRemove);}}}

		public override string UserMessage { get { return string.Format(LocalizedString.Instance.GetString("UseLimitMessage"), this.Limit, _useLimitType); } }

		/// <summary>
		/// First call on this object: reuse a token from the license cache and reapply this limit
		/// to it, or create one, cache it and run an activation check if a context is attached.
		/// Later calls return the field.
		/// </summary>
		public UseToken CreateUseToken()
		{
			if (_runtimeToken == null)
			{
				_runtimeToken = this.License.Cache[this.Id + Enums.CACHE_USE_LIMIT] as UseToken;
				if (_runtimeToken == null)
				{
					_runtimeToken = new UseToken(this);
					this.License.Cache[this.Id + Enums.CACHE_USE_LIMIT] = _runtimeToken;
					IValidationContext ctx = ValidationContext.Attached;
					if (ctx != null)
						ActivationCheck(ctx);
				}
				else
					_runtimeToken.HandleLimit(this);
			}
			return _runtimeToken;
		}

		protected override bool ReadXml(XmlReader textReader)
		{
			// The base attributes must parse first, and a missing use-limit type attribute fails
			// the read.
			if (!base.ReadXml(textReader)) return false;

			string s;
			s = textReader.GetAttribute(XML_USELIMIT_TYPE);
			if (s == null) return false;
			_useLimitType = (UseLimitType)Utility.Parse(s);
			_autoUseOnValidate = textReader.GetAttribute(UseLimit.ATT_AutoUseOnValidate) != Enums.XML_FALSE;
			_autoUseOncePerSession = textReader.GetAttribute(UseLimit.ATT_AutoUseOncePerSession) == Enums.XML_TRUE;
			_allowUseRemove = textReader.GetAttribute(UseLimit.ATT_AllowUseRemove) == Enums.XML_TRUE;

			if (textReader.IsEmptyElement) {textReader.Read(); return true;}
			// Product URIs in the file are loaded without URL checks; the check is switched back
			// on after the loop.
			this.ProductUris.VerifyUrls = false;
			textReader.Read(); // move down one

			while (!textReader.EOF)
			{
				if (textReader.IsStartElement())
				{
					
					string name = textReader.Name;
					switch (name)
					{
						case XML_PRODUCT_URI_COLLECTION:
							s = textReader.GetAttribute(XML_VALUE);
							if (s == null) return false;
							ProductUris.Add(s);
							// Each product URI element carries its value as an attribute, so one
							// Read moves past it.
							textReader.Read();
							break;
						case XML_SIGNATURE:
							if (!ReadSignature(textReader)) return false;
							break;
						default:
							// Skip unexpected elements
							textReader.Skip();
							break;
					}
				}
				else
				{
					textReader.Read();
					break;
				}
			}
			ProductUris.VerifyUrls = true;
			return true;
		}

		protected override bool WriteXml(XmlWriter textWriter, FileFormatVersion version)
		{
			if (!base.WriteXml(textWriter, version)) return false;

			// The type is written as its integer value, which ReadXml parses back with
			// Utility.Parse.
			textWriter.WriteAttributeString(XML_USELIMIT_TYPE, ((int)_useLimitType).ToString());			
			if (!_autoUseOnValidate)
				textWriter.WriteAttributeString(ATT_AutoUseOnValidate, Enums.XML_FALSE);
			if (_autoUseOncePerSession)
				textWriter.WriteAttributeString(ATT_AutoUseOncePerSession, Enums.XML_TRUE);
			if (_allowUseRemove)
				textWriter.WriteAttributeString(ATT_AllowUseRemove, Enums.XML_TRUE);

			
			foreach (string s in ProductUris)
			{
				textWriter.WriteStartElement(XML_PRODUCT_URI_COLLECTION);
				textWriter.WriteAttributeString(XML_VALUE, s);
				textWriter.WriteEndElement();
			}

			return true;
		}		

		public override ValidationResult Validate(IValidationContext context)
		{
			// Runs activation checking before the token is ensured and before expiration is
			// tested.
			CheckActivation(context);

			ValidationContext.AssertNotNull(context, nameof(context));
			
			CreateUseToken(); // Make sure token is there...

			if (!IgnoreValidation())
			{
				ValidationResult result = this.ValidateExpiration(context);
				// An Invalid expiration is reported as IgnoreValidation, Retry and Canceled pass
				// through unchanged, and Valid falls through to the base check.
				if (result == ValidationResult.Invalid) return context.NewResult(LicenseErrors.IgnoreValidation, this);
				if (result == ValidationResult.Retry || result == ValidationResult.Canceled) return result;
			}

			return base.Validate(context);
		}

		public override ValidationResult Granted(IValidationContext context)
		{
			ValidationContext.AssertNotNull(context, nameof(context));

			CreateUseToken();

			ValidationResult result;
			if (!IgnoreValidation())
			{
				result = this.ValidateExpiration(context);
				if (result == ValidationResult.Invalid) return context.NewResult(LicenseErrors.IgnoreValidation, this);
				if (result == ValidationResult.Retry || result == ValidationResult.Canceled) return result;
			}

			if (_autoUseOnValidate)
			{
				// With once-per-session set, the session marker in License.Cache makes later
				// grants skip the auto-use step.
				bool skip = _autoUseOncePerSession && this.License.Cache[this.SessionKey + Enums.CACHE_USELIMIT_PROCESSED] != null;
				if (!skip)
				{
					if (!_runtimeToken.Filled)
					{
						result = this.ValidateExpiration(context);
						if (result == ValidationResult.Invalid) return context.NewResult(LicenseErrors.IgnoreValidation, this);
						if (result == ValidationResult.Retry || result == ValidationResult.Canceled) return result;
						// The marker is set only after an unfilled token passes the expiration
						// check.
						this.License.Cache[this.SessionKey + Enums.CACHE_USELIMIT_PROCESSED] = this;
					}
				}
			}

			return base.Granted(context);
		}

		/// <summary>
		/// Returns true when the token's Decrement(-1) probe fails. Otherwise it returns false
		/// whenever auto-use is on, and true only when Limit is 0. The callers must have created
		/// the token first.
		/// </summary>
		private bool IgnoreValidation()
		{
			if (!_runtimeToken.Decrement(-1))
				return true;
			if (_autoUseOnValidate)
				return false;
			return this.Limit == 0;
		}

		/// <summary>
		/// Checked in order: a failed token probe means Exhausted, then a missing or invalid
		/// activation means Required, otherwise Activated.
		/// </summary>
		public override ActivationType ActivationCheck(IValidationContext context)
		{
			CreateUseToken();
			if (!_runtimeToken.Decrement(-1))
				return ActivationType.Exhausted;
			if (!IsActivated || !HasValidActivation)
				return ActivationType.Required;
			return ActivationType.Activated;
		}

		
		protected override int GetTokenRemaining()
		{
			return CreateUseToken().Count;
		}

		protected override bool UseTokenRemove(int id)
		{
			if (CreateUseToken().Decrement(id)) return true;
			return false;
		}

		
		internal int GetPersisted()
		{
			// When neither the UseToken runtime type nor runtime settings are available, this
			// falls back to the base maximum recorded count. Non-Cumulative limits otherwise
			// return 0.
			if (!ValidationContext.RuntimeType(typeof(UseToken)) && !ValidationContext.RuntimeSettingsAvailable) return base.MaximumRecordedCount;
			object o;
			if (_useLimitType == UseLimitType.Cumulative)
			{
				o = GetValue(GET_PERSISTED);
				if (o != null)
					return (int)o;
			}
			return 0;
		}

		internal void Adjust(int value)
		{
			// Example: without the UseToken runtime type, Adjust(3) with MaximumRecordedCount 5
			// stores 5. Nothing is stored unless the type is Cumulative.
			if (!ValidationContext.RuntimeType(typeof(UseToken)))
				value = Math.Max(value, base.MaximumRecordedCount);
			if (_useLimitType == UseLimitType.Cumulative)
			{
				SetValue(GET_PERSISTED, value);
			}
		}

		public override string StatusMessage(IValidationContext context)
		{
			// Called for its side effect of creating the token. Example: Value 10, token Count 4
			// and CurrentCount 6 give the arguments 6 and 4. A Count of 12 would clamp the first
			// argument to 0.
			GetTokenRemaining();
			int i = base.CurrentCount;
			int d = base.Value;
			return LocalizedString.Instance.GetString("UseLimitStatus", Math.Max(0, d - CreateUseToken().Count), d - i);
		}

		public override void ValidationComplete(IValidationContext context, int id)
		{
			if (!ValidationContext.RuntimeType(typeof(ActivationToken)) && !ValidationContext.RuntimeSettingsAvailable)
			{
				return;
			}
			base.ValidationComplete(context, id);
			// The persisted count is cleared after the base completion, and the limit is then
			// reapplied to the token.
			SetValue(GET_PERSISTED, null);
			CreateUseToken().HandleLimit(this);
		}
	}
}
