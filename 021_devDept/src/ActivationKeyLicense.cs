/*
 * Holds a product activation key for one license item: a plain key string, a trial flag and a
 * LicenseKey store, whose change events are passed on as this item's own changes. Validate chooses
 * which key data the store ends up with: in online mode, with an empty store or with a protected
 * store, it searches candidate keys and then falls back to a last-good key saved in settings;
 * otherwise it checks the data already stored. Every candidate goes through CheckKey, which
 * decodes it with the validator, checks the decoded ID against the store's range and step, and
 * saves a passing key as the last good one. ReadFromXml and WriteToXml round-trip the key, the
 * trial flag and the store's own XML.
 */
using System;
using System.Xml;
using System.Security;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class ActivationKeyLicense : LicenseItem
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _key;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] private LicenseKey _keyStore;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _trial;

	public ActivationKeyLicense() {
		// The store starts with null data, and its Changed event is forwarded, so edits made
		// through SetStoredKey or Validate raise OnChanged just as SetKey does.
		_keyStore = new LicenseKey(null);

		((IFreezable)_keyStore).Changed += (object sender, ChangeArgs e) => OnChanged(e);
	}

	public override string GetDisplayName() { return Translator.Translate(StringResolver.Lookup(966179703), new object[0]); }
	public override string GetTypeName() { return StringResolver.Lookup(966152356); }

	public string GetKey() {
		return _key;
	}

	public void SetKey(string value) {
		this.AssertNotLocked();
		if (_key != value) {
			_key = value;
			OnChanged(StringResolver.Lookup(966163500));
		}
	}

	public string GetStoredKey() {
		return _keyStore.GetData();
	}

	public void SetStoredKey(string value) {
		_keyStore.SetData(value);
	}

	public LicenseKey GetKeyStore() {
		return _keyStore;
	}

	public bool IsTrial() {
		return _trial;
	}

	public void SetTrial(bool value) {
		this.AssertNotLocked();
		if (_trial != value) {
			_trial = value;
			OnChanged(StringResolver.Lookup(966179671));
		}
	}

	public override string GetKeyIdentifier() {
		return GetKeyStore().GetIdentifier();
	}

	public override ValidationResult Validate(LicenseValidator2 validator) {
		// The search branch runs when the validator is online, when the store is empty or when it
		// is protected; otherwise the stored data is only re-checked.
		if (validator.GetOptions().IsOnline() || _keyStore.GetData() == null || _keyStore.IsProtected()) {
			string keyData = this.FindValidKey(validator);
			// Only a key found among the candidates marks the store as protected; a key recovered
			// from settings is stored unprotected.
			bool madeProtected = keyData != null;
			if (keyData == null) {
				// The setting name is a fixed prefix plus the file kind, so each kind of file
				// keeps its own last good key; CheckKey writes under the same name.
				string lastGoodKey = LoadSetting(StringResolver.Lookup(966139644) + GetDocument().GetFile().GetKind().ToString(), LicenseScope.SharedOrUser) as string;
				if (this.ValidateKey(validator, lastGoodKey) == ValidationResult.Valid) {
					keyData = lastGoodKey;
				}
			}
			if (keyData == null || keyData.Length == 0) {
				return validator.ReportError(validator.GetOptions().IsOnline() ? StringResolver.Lookup(966160609) : StringResolver.Lookup(966179636), this, null, ErrorSeverity.Low, new object[0]);
			} else {
				// The store is written only when the data differs, so revalidating the same key
				// raises no change event.
				if (_keyStore.GetData() != keyData) {
					_keyStore.SetData(keyData);
					_keyStore.SetProtectData(madeProtected);
				}
			}
		} else {
			// Dev mode skips the settings fallback, so an empty store there fails straight away.
			if (_keyStore.GetData() == null && !validator.GetOptions().IsDevMode()) {
				string lastGoodKey = LoadSetting(StringResolver.Lookup(966139644) + GetDocument().GetFile().GetKind().ToString(), LicenseScope.SharedOrUser) as string;
				if (this.ValidateKey(validator, lastGoodKey) == ValidationResult.Valid) {
					_keyStore.SetData(lastGoodKey);
				}
			}
			if (_keyStore.GetData() == null) {
				return validator.ReportError(StringResolver.Lookup(966179636), this, null, ErrorSeverity.Low, new object[0]);
			}
			// Re-checking refreshes IDx from the stored data and, outside dev mode, saves that
			// data again as the last good key.
			ValidationResult keyResult = this.ValidateKey(validator, _keyStore.GetData());
			if (keyResult != ValidationResult.Valid) {
				return keyResult;
			}
		}

		return base.Validate(validator);
	}

	private ValidationResult CheckKey(LicenseValidator2 validator, string data) {
		byte[] payloadBytes;
		bool success = validator.TryReadCode(data, _keyStore, out _keyStore.IDx, out payloadBytes);
		if (!success) {
			return validator.ReportError(StringResolver.Lookup(966163987), this, new object[] {DocumentItem.Truncate(data)});
		} else {
			// Example: with min 100, max 200 and step 10, an ID of 130 passes, 135 fails because
			// 35 % 10 is 5, and 210 fails the range check.
			if (_keyStore.IDx < _keyStore.GetIdMin() || _keyStore.IDx > _keyStore.GetIdMax() || (_keyStore.IDx - _keyStore.GetIdMin()) % _keyStore.GetIdStep() != 0) {
				return validator.ReportError(StringResolver.Lookup(966163987), this, new object[] {DocumentItem.Truncate(data)});
			}
			if (!validator.GetOptions().IsDevMode()) {
				// Every successful check runs this save outside dev mode, so IsValidKey,
				// TryActivate and the candidate search all update the stored setting as well.
				SaveSetting(StringResolver.Lookup(966139644) + GetDocument().GetFile().GetKind().ToString(), data, LicenseScope.SharedOrUser);
			}
		}
		return ValidationResult.Valid;
	}

	protected ValidationResult ValidateKey(LicenseValidator2 validator, string data) { return CheckKey(validator, data); }

	public string FindValidKey(LicenseValidator2 validator) {
		string goodKey = null;

		string[] keys = validator.GetOptions().GetKeys();
		if (keys != null) {
			foreach (string key in keys) {
				// A key equal to the current data is skipped unless the store is protected, and
				// the first valid key wins; keys from options are tried before header values.
				if (key != null && (_keyStore.IsProtected() || key != _keyStore.GetData())) {
					if (this.ValidateKey(validator, key) == ValidationResult.Valid) {
						goodKey = key;
						break;
					}
				}
			}
		}

		if (goodKey == null) {
			// The second source is looked up by the assembly name of the validator's target type.
			keys = NetworkSettings.GetHeaderValues(validator.GetTargetType().Assembly.GetName().Name);
			if (keys != null) {
				foreach (string key in keys) {
					if (key != null && (_keyStore.IsProtected() || key != _keyStore.GetData())) {
						if (this.ValidateKey(validator, key) == ValidationResult.Valid) {
							goodKey = key;
							break;
						}
					}
				}
			}
		}

		return goodKey;
	}

	public bool TryActivate(LicenseValidator2 validator, string data) {
		if (ValidateKey(validator, data) == ValidationResult.Valid) {
			// Unlike Validate, activation sets the data but leaves the protect flag as it was.
			_keyStore.SetData(data);
			return true;
		}
		return false;
	}

	public bool IsValidKey(LicenseValidator2 validator, string data) {
		return ValidateKey(validator, data) == ValidationResult.Valid;
	}

	protected override bool ReadFromXml(XmlReader reader) {
		// The store is cleared first, so data from an earlier read does not survive when this
		// element has no key child.
		_keyStore.Clear();

		_key = reader.GetAttribute(StringResolver.Lookup(966179607));
		// The flag is true only when the attribute equals that exact value; a missing attribute
		// reads as false.
		_trial = reader.GetAttribute(StringResolver.Lookup(966179554)) == StringResolver.Lookup(966142221);

		if (reader.IsEmptyElement) {
			reader.Read();
			return true;
		}

		reader.Read();
		// Each child element named like the key element is read by the store, and any other is
		// skipped; the first node that is not a start element is consumed and ends the loop.
		while (!reader.EOF) {
			if (reader.IsStartElement()) {
				string name = reader.Name;
				if (name != null && name == StringResolver.Lookup(966139644)) {
					if (!_keyStore.ReadXml(reader))
						return false;
				} else {
					reader.Skip();
				}
			} else {
				reader.Read();
				break;
			}
		}
		return true;
	}

	protected override bool WriteToXml(XmlWriter writer, SerializationContext info) {
		// Attributes are written before the store's content, because XmlWriter needs them before
		// any child nodes; a null key or a false flag is left out, which reads back as the same
		// value.
		if (_key != null) {
			writer.WriteAttributeString(StringResolver.Lookup(966179607), _key);
		}
		if (_trial) {
			writer.WriteAttributeString(StringResolver.Lookup(966179554), StringResolver.Lookup(966142221));
		}

		_keyStore.WriteXml(writer, info);

		return true;
	}
}
