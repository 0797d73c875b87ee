/*
 * Enforces a license limit that requires an acceptable upgrade serial number and keeps the
 * accepted number in a SerialNumberInfo. Validate looks for a candidate in three places, in order:
 * the serial numbers supplied with the current operation, then the numbers ENV.FindLicense returns
 * for the application's assembly name, then a value persisted earlier under the SerialNumberInfo
 * XML tag plus the license file's client id. Every candidate goes through ValidateUpgradeInfo.
 * That method parses the number into the info's seed, checks the seed against the info's range and
 * step, and, outside inspect operations, writes the number back under that same key. XML
 * serialization stores the mask, the extensions flag and the SerialNumberInfo child element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
    #region Limits

    /// <summary>
    /// Upgrade check that runs before the common Limit checks. The serial number state lives in the
    /// shared SerialNumberInfo, not in fields of this class.
    /// </summary>
    [Serializable]
    internal sealed class UpgradeLimit : Limit
    {
        /// <summary>
        /// Written as the SerialNumberMask attribute only when non-null, and read back as null when
        /// that attribute is absent.
        /// </summary>
        private string _serialNumberMask;
        private SerialNumberInfo _serialNumberInfo;
        /// <summary>
        /// Persisted as the O_E_USED_EXTENSIONS attribute with the value "2.2". Any other attribute
        /// value, or no attribute, reads back as false.
        /// </summary>
        private bool _originalUsedExtensions;

        public UpgradeLimit()
        {
            // The info is subscribed once here. Its CustomDataChanged events are re-raised as this
            // limit's PropertyChanged, so listeners on the limit also see serial number changes.
            _serialNumberInfo = new SerialNumberInfo(null);
            _serialNumberInfo.CustomDataChanged += this._serialNumberInfo_CustomDataChanged;
        }

        private void _serialNumberInfo_CustomDataChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e);
        }

        [SpecialName]
        public override string GetShortName()
        {
            return LicenseUtil.GetText(ValidationRecord2.Name_RequiredUpgradeInformation);
        }

        [SpecialName]
        public override string GetDefaultErrorMessage()
        {
            return ValidationRecord2.BadUpgradeInformation;
        }

        public string SerialNumberMask
        {
            get { return _serialNumberMask; }
            set
            {
                // Runs before the equality test, so even assigning the current value goes through
                // the secure-operation check.
                DisallowSecureOperation();
                if (_serialNumberMask != value)
                {
                    _serialNumberMask = value;
                    OnPropertyChanged("SerialNumberMask");
                }
            }
        }

        public string LastUpgradeSerialNumber
        {
            get { return _serialNumberInfo.LastSerialNumber; }
            // Passes straight through to the info, with no secure-operation check or change
            // notification at this level.
            set
            {
                _serialNumberInfo.LastSerialNumber = value;
            }
        }

        public SerialNumberInfo SerialNumberInfo
        {
            get { return _serialNumberInfo; }
        }

        public bool OriginalUsedExtensions
        {
            get { return _originalUsedExtensions; }
            set
            {
                DisallowSecureOperation();
                if (_originalUsedExtensions != value)
                {
                    _originalUsedExtensions = value;
                    OnPropertyChanged("OriginalUsedExtensions");
                }
            }
        }

        [SpecialName]
        public override string GetStatus()
        {
            return this.SerialNumberInfo.Status;
        }

        /// <summary>
        /// The first branch handles validation operations, a missing last serial, or a serial that
        /// was inferred through extensions, and it searches for a fresh number. The second branch
        /// re-checks the serial that is already stored.
        /// </summary>
        public override ValidationResult Validate(ValidationContext context)
        {
            if (context.Operation.IsValidation || _serialNumberInfo.LastSerialNumber == null || _serialNumberInfo.IsUsingExtensions)
            {
                string lastValidatedSerialNumber = FallbackReadLastValidatedSerialNumber(context);
                // A number found by the fallback search counts as inferred. A number taken from
                // the persisted property does not.
                bool lastValidatedSerialNumberIsInferred = (lastValidatedSerialNumber != null);
                if (lastValidatedSerialNumber == null)
                {
                    // A non-string stored value becomes null through the "as" cast.
                    string fallbackSerialNumber = ReadUntrustedProperty(
                        SerialNumberInfo.XmlTag + License.File.ClientID,
                        DataLocation.SharedOrUser) as string;
                    if (ValidateUpgradeInfo(context, fallbackSerialNumber) == ValidationResult.Valid)
                    {
                        lastValidatedSerialNumber = fallbackSerialNumber;
                    }
                }

                // An empty string is treated the same as no number. Validation operations report
                // MissingUpgradeInfo, and all other operations report BadUpgradeInformation.
                if (lastValidatedSerialNumber == null || lastValidatedSerialNumber.Length == 0)
                {
                    return context.CreateErrorRecord(
                        context.Operation.IsValidation ?
                        ValidationRecord2.MissingUpgradeInfo :
                        ValidationRecord2.BadUpgradeInformation,
                        this,
                        (Exception)null,
                        ErrorSeverity.Low
                    );
                }

                // The info is updated only when the number changed. IsUsingExtensions then records
                // whether the number came from the fallback search (true) or from the persisted
                // property (false).
                if (_serialNumberInfo.LastSerialNumber != lastValidatedSerialNumber)
                {
                    _serialNumberInfo.LastSerialNumber = lastValidatedSerialNumber;
                    _serialNumberInfo.IsUsingExtensions = lastValidatedSerialNumberIsInferred;
                }
            }
            else
            {
                if (_serialNumberInfo.LastSerialNumber == null && !context.Operation.IsInspect)
                {
                    string fallbackSerialNumber = ReadUntrustedProperty(
                        SerialNumberInfo.XmlTag + License.File.ClientID,
                        DataLocation.SharedOrUser) as string;

                    if (ValidateUpgradeInfo(context, fallbackSerialNumber) == ValidationResult.Valid)
                    {
                        _serialNumberInfo.LastSerialNumber = fallbackSerialNumber;
                    }
                }
                if (_serialNumberInfo.LastSerialNumber == null)
                {
                    return context.CreateErrorRecord(
                        ValidationRecord2.BadUpgradeInformation,
                        this,
                        (Exception)null,
                        ErrorSeverity.Low
                    );
                }
                else
                {
                    // Every validation re-checks the stored serial, and any error record it
                    // produces is returned unchanged.
                    ValidationResult ruvr = ValidateUpgradeInfo(context,
                        _serialNumberInfo.LastSerialNumber);
                    if (ruvr != ValidationResult.Valid)
                    {
                        return ruvr;
                    }
                }
            }
            // The base Limit checks run only after the upgrade checks have passed.
            return base.Validate(context);
        }

        /// <summary>
        /// The seed is passed as an out argument straight into the info's field, so every call
        /// overwrites _seed, including calls whose number is then rejected.
        /// </summary>
        private ValidationResult ValidateUpgradeInfo(ValidationContext context, string serialNumber)
        {
            byte[] newSerialRaw;
            if (!context.ParseSerialNumber(
                    serialNumber, this._serialNumberInfo,
                    out _serialNumberInfo._seed, out newSerialRaw
                )
            )
            {
                return context.CreateErrorRecord(ValidationRecord3.SerialNumberParseError,
                    this, SecureLicense.SerializeTrustedData(serialNumber));
            }

            // The seed must lie within [StartOfRange, EndOfRange] and sit on an Increment step
            // from the start. With start 1000, end 2000 and increment 10: 1050 passes, 1055 fails
            // (55 % 10 = 5), and 2010 fails as out of range.
            if (_serialNumberInfo._seed < _serialNumberInfo.StartOfRange
                || _serialNumberInfo._seed > _serialNumberInfo.EndOfRange
                || (_serialNumberInfo._seed - _serialNumberInfo.StartOfRange) % _serialNumberInfo.Increment != 0)
            {
                return context.CreateErrorRecord(ValidationRecord3.SerialNumberParseError,
                    this, SecureLicense.SerializeTrustedData(serialNumber));
            }

            // An accepted number is persisted under the key that Validate reads as its last
            // fallback. Inspect operations skip this write, so they leave storage as it was.
            if (!context.Operation.IsInspect)
            {
                WriteUntrustedProperty(
                    SerialNumberInfo.XmlTag + License.File.ClientID,
                    serialNumber,
                    DataLocation.SharedOrUser
                );
            }

            return ValidationResult.Valid;
        }

        /// <summary>
        /// Same result and side effects as ValidateUpgradeInfo, including the persisted write.
        /// </summary>
        protected ValidationResult ValidateUpgradeInfoPublic(ValidationContext context, string serialNumber)
        {
            return ValidateUpgradeInfo(context, serialNumber);
        }

        /// <summary>
        /// Returns the first candidate that validates, or null if none does. Null entries are
        /// skipped. The current LastSerialNumber is also skipped unless it was inferred through
        /// extensions. Each attempt can overwrite the seed and, when accepted, persist the number.
        /// </summary>
        public string FallbackReadLastValidatedSerialNumber(ValidationContext context)
        {
            string lastValidatedSerialNumber = null;

            string[] upgradeNumbers = context.Operation.UpgradeSerialNumbers;
            if (upgradeNumbers != null)
            {
                for (int i = 0; i < upgradeNumbers.Length; i++)
                {
                    if (upgradeNumbers[i] != null && (
                            this._serialNumberInfo.IsUsingExtensions
                            || upgradeNumbers[i] != this._serialNumberInfo.LastSerialNumber
                            )
                        )
                    {
                        ValidationResult rr = ValidateUpgradeInfo(context, upgradeNumbers[i]);
                        if (rr == ValidationResult.Valid)
                        {
                            lastValidatedSerialNumber = upgradeNumbers[i];
                            break;
                        }
                    }
                }
            }

            if (lastValidatedSerialNumber == null)
            {
                // Second source, consulted only when the operation's own numbers gave no valid
                // candidate. It is looked up by the assembly's simple name.
                upgradeNumbers = ENV.FindLicense(context.AppSettings.Assembly.GetName().Name);
                if (upgradeNumbers != null)
                {
                    for (int i = 0; i < upgradeNumbers.Length; i++)
                    {
                        if (upgradeNumbers[i] != null && (
                                this._serialNumberInfo.IsUsingExtensions
                                || upgradeNumbers[i] != this._serialNumberInfo.LastSerialNumber
                            )
                        )
                        {
                            ValidationResult rr = ValidateUpgradeInfo(context, upgradeNumbers[i]);
                            if (rr == ValidationResult.Valid)
                            {
                                lastValidatedSerialNumber = upgradeNumbers[i];
                                break;
                            }
                        }
                    }
                }
            }
            return lastValidatedSerialNumber;
        }

        /// <summary>
        /// Stores the number only when it validates. IsUsingExtensions is left as it was.
        /// </summary>
        public bool UseLastAcceptableUpgradeSerialNumber(ValidationContext context, string serialNumber)
        {
            if (this.ValidateUpgradeInfo(context, serialNumber) == ValidationResult.Valid)
            {
                this._serialNumberInfo.LastSerialNumber = serialNumber;
                return true;
            }
            return false;
        }

        public bool IsUpgradeSerialNumberAcceptable(ValidationContext context, string serialNumber)
        {
            // Not a pure query: an accepted number is also persisted outside inspect operations.
            return this.ValidateUpgradeInfo(context, serialNumber) == ValidationResult.Valid;
        }

        protected override bool XmlDeserializeInnerXml(XmlReader reader)
        {
            // Resets the info first, so an element without a SerialNumberInfo child ends up with
            // defaults rather than earlier data.
            _serialNumberInfo.InitializeToDefault();

            _serialNumberMask = reader.GetAttribute("SerialNumberMask");

            _originalUsedExtensions = (reader.GetAttribute("O_E_USED_EXTENSIONS") == "2.2");

            // The attributes are read above, while the reader is still on the start element. An
            // empty element is consumed here and needs no end tag.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }
            reader.Read();

            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    string strElementName = reader.Name;

                    switch (strElementName)
                    {
                        case SerialNumberInfo.XmlTag:
                            if (!_serialNumberInfo.XmlDeserialize(reader))
                            {
                                return false;
                            }
                            break;
                        default:
                            // Unknown child elements are skipped as whole subtrees.
                            reader.Skip();
                            break;
                    }
                }
                else
                {
                    // The first node that is not a start element, normally the closing tag, is
                    // consumed and ends the loop.
                    reader.Read();
                    break;
                }
            }
            return true;
        }

        protected override bool XmlSerializeInnerXml(XmlWriter writer, FormatterAssemblyStyle assemblyFormat)
        {
            // XmlWriter requires attributes before child content, so both attributes are written
            // before the info's element.
            if (_serialNumberMask != null)
            {
                writer.WriteAttributeString("SerialNumberMask", _serialNumberMask);
            }

            if (_originalUsedExtensions)
            {
                writer.WriteAttributeString("O_E_USED_EXTENSIONS", "2.2");
            }

            _serialNumberInfo.XmlSerialize(writer, assemblyFormat);
            return true;
        }
    }

    #endregion
}
