using System;
using System.Xml;
using ZaltaVex.Licensing.v5;

/// <summary>
/// A license component that holds a product key and checks it against the allowed versions.
/// </summary>
[Serializable]
internal sealed class ProductLicense2 : LicenseComponent {

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string licenseName;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private KeyStorage storage;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool isEvaluation;


	///<summary>
	/// Creates an instance of the ProductLicense2.
	/// </summary>
	public ProductLicense2() {
		// Storage changes are forwarded as this component's own property-change notifications.
		storage = new KeyStorage(null);
		((IChangeNotifier) storage).Subscribe(new ItemChangedHandler(OnStorageChanged));
	}

	private void OnStorageChanged(object sender, ChangedEventArgs e) {
		OnPropertyChanged(e);
	}

	/// <summary>
	///The tag name of this component.
	/// </summary>
	public override string GetTypeTag() {
		return ResourceFormatter.Format("supportedLocale", new object[0]);
	}

	/// <summary>
	///The XML namespace.
	/// </summary>
	public override string GetName2() {
		return "http://zaltavex.com/doc/license/manager/5.0/";
	}

	///<summary>
	///The name of the license.
	/// </summary>
	public string GetLicenseName() {
		return this.licenseName;
	}

	///<summary>
	///Sets the name of the license.
	/// </summary>
	public void SetLicenseName(string value) {
		EnsureEditable();

		if (this.licenseName != value) {
			this.licenseName = value;

			OnPropertyChanged("PickerName");
		}
	}

	/// <summary>
	/// The current key.
	///</summary>
	public string GetKey() {
		return this.storage.GetValue();
	}

	/// <summary>
	/// Sets the current key.
	///</summary>
	public void SetKey(string value) {
		this.storage.SetValue(value);
	}

	///<summary>
	/// The object that stores the key.
	///</summary>
	public KeyStorage GetStorage() {
		return this.storage;
	}

	///<summary>
	/// Whether the license is an evaluation.
	///</summary>
	public bool IsEvaluation() {
		return this.isEvaluation;
	}

	///<summary>
	/// Sets whether the license is an evaluation.
	///</summary>
	public void SetEvaluation(bool value) {
		EnsureEditable();

		if (this.isEvaluation != value) {
			this.isEvaluation = value;

			OnPropertyChanged("IsDefault");
		}
	}

	/// <summary>
	/// The suffix of the stored key.
	/// </summary>
	public override string GetSuffix() {
		return GetStorage().GetSuffix();
	}

	/// <summary>
	/// Finds or loads a key, checks it and then validates the base component.
	/// </summary>
	/// <param name="validator">The validator performing the check.</param>
	/// <returns>The result of the validation.</returns>
	public override ValidationResult Validate(LicenseValidator validator) {
		// A new search runs when searching is enabled, when no key is stored, or when the stored
		// key was detected rather than set directly.
		if (validator.GetOptions().ShouldSearchKeys() || storage.GetValue() == null || storage.IsDetected()) {
			string key = FindValidKey(validator);
			// Only keys found by the search are marked as detected. A key that comes from saved
			// settings counts as not detected.
			bool detected = key != null;

			if (key == null) {
				// The last good key is saved per license file revision, so a new revision does not
				// reuse an older key.
				string savedKey = GetSetting("localeId" + GetLicense().GetLicenseFile().GetRevision().ToString(), SettingsScope.SharedOrUser) as string;

				if (ValidateKey(validator, savedKey) == ValidationResult.Valid)
					key = savedKey;
			}

			if (key == null || key.Length == 0)
				return validator.AddError(validator.GetOptions().ShouldSearchKeys() ? "No valid key could be found." : "No supported locale ID has been specified.", this, null, ErrorSeverity.Low, new object[0]);

			// Storage is written only when the key changed, which avoids a change notification on
			// every validation.
			if (storage.GetValue() != key) {
				storage.SetValue(key);
				storage.SetDetected(detected);
			}
		}
		else {
			// In developer mode the saved setting is not read, so a key must be supplied
			// explicitly.
			if (storage.GetValue() == null && !validator.GetOptions().IsDeveloperMode()) {
				string savedKey = GetSetting("localeId" + GetLicense().GetLicenseFile().GetRevision().ToString(), SettingsScope.SharedOrUser) as string;

				if (ValidateKey(validator, savedKey) == ValidationResult.Valid)
					storage.SetValue(savedKey);
			}

			if (storage.GetValue() == null)
				return validator.AddError("No supported locale ID has been specified.", this, null, ErrorSeverity.Low, new object[0]);

			ValidationResult result = ValidateKey(validator, storage.GetValue());

			if (result != ValidationResult.Valid)
				return result;
		}

		return base.Validate(validator);
	}

	private ValidationResult CheckKey(LicenseValidator validator, string key) {
		byte[] code;

		// Reading the key also writes the decoded version into storage.Version.
		if (!validator.TryReadCode(key, storage, out storage.Version, out code))
			return validator.AddError("The key '{0}' is not valid.", this, new object[] { ProductLicense.FormatKey(key) });

		// The version must lie within the inclusive range and on the step grid from the minimum.
		// For example, with min 10, max 20 and step 5, only 10, 15 and 20 pass.
		if (storage.Version < storage.GetMinVersion() || storage.Version > storage.GetMaxVersion() || (storage.Version - storage.GetMinVersion()) % storage.GetVersionStep() != 0)
			return validator.AddError("The key '{0}' is not valid.", this, new object[] { ProductLicense.FormatKey(key) });

		// Valid keys are saved for later runs, except in developer mode.
		if (!validator.GetOptions().IsDeveloperMode())
			SetSetting("localeId" + GetLicense().GetLicenseFile().GetRevision().ToString(), key, SettingsScope.SharedOrUser);

		return ValidationResult.Valid;
	}

	/// <summary>
	/// Checks whether the key is valid for this component.
	/// </summary>
	protected ValidationResult ValidateKey(LicenseValidator validator, string key) {
		return CheckKey(validator, key);
	}

	/// <summary>
	/// Searches the configured keys and the keys found for the target assembly for a valid one.
	/// </summary>
	/// <returns>The first valid key, or null if none was found.</returns>
	public string FindValidKey(LicenseValidator validator) {
		string found = null;
		string[] keys = validator.GetOptions().GetKeys();

		if (keys != null) {
			foreach (string key in keys) {
				if (key != null) {
					// This skips a key equal to the one already stored, unless that key was
					// detected, so a directly set key is not checked twice.
					if (storage.IsDetected() || key != storage.GetValue()) {
						if (ValidateKey(validator, key) == ValidationResult.Valid) {
							found = key;
							break;
						}
					}
				}
			}
		}

		// Keys located from the target assembly's name are tried only when none of the configured
		// keys is valid.
		if (found == null) {
			keys = DirectoryLocator.FindKeys(validator.GetTargetType().Assembly.GetName().Name);

			if (keys != null) {
				foreach (string key in keys) {
					if (key != null) {
						if (storage.IsDetected() || key != storage.GetValue()) {
							if (ValidateKey(validator, key) == ValidationResult.Valid) {
								found = key;
								break;
							}
						}
					}
				}
			}
		}

		return found;
	}

	/// <summary>
	/// Stores the key if it is valid.
	/// </summary>
	/// <returns>True if the key was valid and stored.</returns>
	public bool TrySetKey(LicenseValidator validator, string key) {
		if (ValidateKey(validator, key) == ValidationResult.Valid) {
			storage.SetValue(key);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks whether the key is valid without storing it.
	/// </summary>
	public bool IsValidKey(LicenseValidator validator, string key) {
		return ValidateKey(validator, key) == ValidationResult.Valid;
	}

	/// <summary>
	/// Reads the data of the component from the specified XmlReader object.
	/// </summary>
	/// <param name="r">The XmlReader object from which to read.</param>
	/// <returns>True if the operation completed successfully.</returns>
	protected override bool ReadXml(XmlReader r) {
		this.storage.BeginRead();

		this.licenseName = r.GetAttribute("pickerName");
		this.isEvaluation = (r.GetAttribute("isDefault") == "true");

		// An empty element has no child nodes. Reading past it leaves the reader on the next node.
		if (r.IsEmptyElement) {
			r.Read();

			return true;
		}

		r.Read();

		while (!r.EOF) {
			if (r.IsStartElement()) {
				switch (r.Name) {
					case "localeId":
						if (!this.storage.ReadXml(r))
							return false;
						break;
					default:
						r.Skip();
						break;
				}
			}
			else {
				r.Read();
				break;
			}
		}

		return true;
	}

	/// <summary>
	/// Writes the data of the component to the specified XmlWriter object.
	/// </summary>
	/// <param name="w">The XmlWriter object to which to write.</param>
	/// <param name="context">The context the data is written in.</param>
	/// <returns>True if the operation completed successfully, false if
	/// any errors were encountered.</returns>
	protected override bool WriteXml(XmlWriter w, IXmlContext context) {
		// Null names and false evaluation flags are omitted, and ReadXml reads an absent attribute
		// back as null or false.
		if (this.licenseName != null)
			w.WriteAttributeString("pickerName", this.licenseName);

		if (this.isEvaluation)
			w.WriteAttributeString("isDefault", "true");

		this.storage.WriteXml(w, context);

		return true;
	}
}
