/*
 * Implements a license limit that is satisfied by a serial number that decodes through the
 * validation context and whose decoded seed falls inside the SerialNumberInfo's seed range and
 * step. Validate looks for that serial number in three places, in order: the upgrade codes in the
 * context options, the config values keyed by the application's assembly name, and a value cached
 * in settings under a key built from the product code. Every successful decode writes the serial
 * number back to that cached setting unless developer mode is on. Error-change notifications from
 * the embedded SerialNumberInfo are forwarded as this limit's own. The mask, the extensions flag
 * and the serial number round-trip through XML.
 */
using System;
using System.Text;
using System.Xml;
using System.Web;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	internal sealed partial class UpgradeLimit : Limit
	{		
		/// <summary>
		/// Written to XML and exposed as a property; the validation path here never reads it.
		/// </summary>
		private string _serialNumberMask;
        /// <summary>
        /// Holds the current serial number, its decoded seed and the seed range. It is created in
        /// the constructor, so the rest of the class never null-checks it.
        /// </summary>
        private SerialNumberInfo _serialNumberInfo;
		private bool _originalUsedExtensions;

		public UpgradeLimit() : base()
		{
            _serialNumberInfo = new SerialNumberInfo(null);
            // Forwarding lets anyone listening to this limit also see errors raised on the serial
            // number info.
            _serialNumberInfo.UriErrorsChanged += new EventHandler<System.ComponentModel.DataErrorsChangedEventArgs>(_serialNumberInfo_ErrorsChanged);
		}

        private void _serialNumberInfo_ErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            OnErrorsChanged(e);
        }
		
		public override string DisplayName { get { return LocalizedString.Instance.GetString("UpgradeLimitName"); } }			
		public override string Key { get { return SerialNumberInfo.UPG_KEY; } }

		/// <summary>
		/// Like the other setters, this one refuses changes once the limit is read-only and raises
		/// errors-changed only when the value actually differs.
		/// </summary>
		public string SerialNumberMask { get { return _serialNumberMask; } set { CheckReadOnly(); if (_serialNumberMask != value) {_serialNumberMask = value; OnErrorsChanged(UpgradeLimit.PROP_SerialNumberMask);} } }
        /// <summary>
        /// This setter skips CheckReadOnly and writes straight into the SerialNumberInfo.
        /// </summary>
        public string SerialNumber { get { return _serialNumberInfo.SerialNumber; } set { _serialNumberInfo.SerialNumber = value; } }
        public SerialNumberInfo SerialNumberInfo { get { return _serialNumberInfo; } }

		public bool OriginalUsedExtensions { get { return _originalUsedExtensions; } set { CheckReadOnly(); if (_originalUsedExtensions != value) {_originalUsedExtensions = value; OnErrorsChanged(UpgradeLimit.PROP_OriginalUsedExtensions);} } }
		
		public override string UserMessage { get { return SerialNumberInfo.UserMessage; } }				

		public override ValidationResult Validate(IValidationContext context)
		{			
			// The search branch runs when floating is allowed, when no serial number is set yet,
			// or when the current one came from a license key. Otherwise the fixed serial number
			// is checked directly.
			if (context.Options.AllowFloating || this._serialNumberInfo.SerialNumber == null || _serialNumberInfo.IsFromLicenseKey)
			{
				string cachedSN = GetFirstValidSerialNumber(context);
	            // The flag is true only for a serial number found among upgrade codes or config
	            // values, not one found in the local cache.
	            bool fromLicenseKey = cachedSN != null;
				if (cachedSN == null)
				{
			        string localSN = this.GetValue(Enums.SERIALNUMBER_KEY + this.License.LicenseFile.ProductCode, SettingLocation.SharedOrUser) as string;
			        if (ValidateSerialNumber(context, localSN) == ValidationResult.Valid) cachedSN = localSN;
				}
				// An empty cached string counts as not found. For example, with floating on and
				// nothing found, the result is FloatingLicenseInUse at Low severity rather than
				// LicenseKeyNotFound.
				if (cachedSN == null || cachedSN.Length == 0)
				{
					return context.NewResult(context.Options.AllowFloating ? LicenseErrors.FloatingLicenseInUse : LicenseErrors.LicenseKeyNotFound, this, null, ErrorSeverity.Low);
				}
				// The field is assigned only on a change, so the origin flag is left alone when
				// the same serial number is found again.
				if (_serialNumberInfo.SerialNumber != cachedSN)
				{
		            _serialNumberInfo.SerialNumber = cachedSN;
					_serialNumberInfo.IsFromLicenseKey = fromLicenseKey;
				}
			}
			else
			{
                // Developer mode never reads the cached setting, so a serial number must already
                // be set.
                if (_serialNumberInfo.SerialNumber == null && !context.Options.DeveloperMode)
                {
					string localSN = this.GetValue(Enums.SERIALNUMBER_KEY + this.License.LicenseFile.ProductCode, SettingLocation.SharedOrUser) as string;
                    if (ValidateSerialNumber(context, localSN) == ValidationResult.Valid) _serialNumberInfo.SerialNumber = localSN;
                }
                if (_serialNumberInfo.SerialNumber == null)
                {
				    return context.NewResult(LicenseErrors.LicenseKeyNotFound, this, null, ErrorSeverity.Low);
                }
                // The serial number is decoded again even if it was just loaded, so a value
                // assigned through the property is checked on every call.
                ValidationResult result = ValidateSerialNumber(context, _serialNumberInfo.SerialNumber);
                if (result != ValidationResult.Valid) return result;
			}
			
			return base.Validate(context);
		}
		
        /// <summary>
        /// The decoded seed is written straight into the SerialNumberInfo. Example: with
        /// MinimumSeed 100, MaximumSeed 200 and SeedStep 10, seed 130 passes, while 135 (remainder
        /// 5) and 210 (above the maximum) fail.
        /// </summary>
        private ValidationResult Decrypt(IValidationContext context, string s)
        {
            byte[] salt;
            if (!context.DecodeString(s, _serialNumberInfo, out _serialNumberInfo._seed, out salt))
				return context.NewResult(LicenseErrors.InvalidLicenseFile, this, new object[]{SecureLicense.GetProtectedValue(s)});

			if (_serialNumberInfo._seed < _serialNumberInfo.MinimumSeed || _serialNumberInfo._seed > _serialNumberInfo.MaximumSeed || (_serialNumberInfo._seed - _serialNumberInfo.MinimumSeed) % _serialNumberInfo.SeedStep != 0)
                return context.NewResult(LicenseErrors.InvalidLicenseFile, this, new object[] { SecureLicense.GetProtectedValue(s) });

			// cache it
            if (!context.Options.DeveloperMode)
				SetValue(Enums.SERIALNUMBER_KEY + this.License.LicenseFile.ProductCode, s, SettingLocation.SharedOrUser);

			return ValidationResult.Valid;
        }

        /// <summary>
        /// Every caller goes through here, so each successful probe, including those from
        /// IsValidSerialNumber and GetFirstValidSerialNumber, also updates the seed and the cached
        /// setting.
        /// </summary>
        protected ValidationResult ValidateSerialNumber(IValidationContext context, string value)
        {
			return Decrypt(context, value);
        }

        /// <summary>
        /// Returns the first candidate that decodes, or null. Null entries are skipped, and so is
        /// the current serial number unless it came from a license key.
        /// </summary>
        public string GetFirstValidSerialNumber(IValidationContext context)
        {
			string valid = null;
			string[] vals = context.Options.UpgradeCodes;
			if (vals != null)
				foreach (string val in vals)
				{
					if (val != null)
						if (_serialNumberInfo.IsFromLicenseKey || val != _serialNumberInfo.SerialNumber) 
							if (ValidateSerialNumber(context, val) == ValidationResult.Valid)
							{
								valid = val;
								break;
							}
				}

			if (valid == null) // Check for application level SN as a convenience
			{
				// Config values are consulted only when no upgrade code from the options decodes.
				vals = ValidationContext.GetConfigValues(context.Application.Assembly.GetName().Name);
				if (vals != null)
					foreach (string val in vals)
					{			
						if (val != null)
							if (_serialNumberInfo.IsFromLicenseKey || val != _serialNumberInfo.SerialNumber)
								if (ValidateSerialNumber(context, val) == ValidationResult.Valid)
								{
									valid = val;
									break;
								}
					}
			}
			return valid;
        }

        /// <summary>
        /// Only a value that decodes is stored. The IsFromLicenseKey flag is left unchanged.
        /// </summary>
        public bool TrySetSerialNumber(IValidationContext context, string value)
        {
			if (ValidateSerialNumber(context, value) == ValidationResult.Valid)
			{
				_serialNumberInfo.SerialNumber = value;
				return true;
			}
			return false;
        }

        public bool IsValidSerialNumber(IValidationContext context, string value)
        {
			return ValidateSerialNumber(context, value) == ValidationResult.Valid;
        }

		protected override bool ReadXml(XmlReader textReader)
		{			
			// Reset clears any earlier serial number so that nothing from a previous read remains.
			_serialNumberInfo.Reset();

			_serialNumberMask = textReader.GetAttribute(UpgradeLimit.ATT_SerialNumberMask);
			// An absent attribute reads as false, which matches WriteXml omitting it when false.
			_originalUsedExtensions = textReader.GetAttribute(UpgradeLimit.ATT_OriginalUsedExtensions) == Enums.XML_TRUE;

			// An empty element is consumed and counts as success, leaving no serial number.
			if (textReader.IsEmptyElement) {textReader.Read(); return true;}
			textReader.Read(); // move down one

			while (!textReader.EOF)
			{
				if (textReader.IsStartElement())
				{					
					string name = textReader.Name;
					switch (name)
					{							
						case Enums.SERIALNUMBER_KEY:
							// If the serial number child fails to read, the whole limit read
							// fails.
							if (!_serialNumberInfo.ReadXml(textReader)) return false;
							break;
						default:
							// Skip unexpected elements
							textReader.Skip();
							break;
					}
				}
				else
				{
					// The first node that is not a start element is taken as this element's end
					// tag; it is consumed and the loop ends.
					textReader.Read();
					break;
				}
			}
			return true;
		}
		
		protected override bool WriteXml(XmlWriter textWriter, FileFormatVersion version)
		{			
			// Attributes are written before the serial number child, because an XmlWriter cannot
			// add attributes after element content has started.
			if (_serialNumberMask != null)
				textWriter.WriteAttributeString(UpgradeLimit.ATT_SerialNumberMask, _serialNumberMask);
			
			if (OriginalUsedExtensions)
				textWriter.WriteAttributeString(UpgradeLimit.ATT_OriginalUsedExtensions, Enums.XML_TRUE);

			_serialNumberInfo.WriteXml(textWriter, version);
			return true;
		}
	}
}
