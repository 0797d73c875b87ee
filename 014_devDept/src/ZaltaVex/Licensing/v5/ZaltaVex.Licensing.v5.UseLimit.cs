/*
 * Enforces a limit on the number of uses, built on DurationLimit, with the inherited Limit value
 * acting as the use count. Each limit's UseState is cached in License.Session under its unique id
 * plus "||USESTATE" and created lazily by GetUseState. Validate and NotifyValidationSucceeded both
 * consult the use state and may run the use prequalification event. NotifyValidationSucceeded can
 * additionally mark an automatic use, at most once per session if configured. Stored cumulative
 * use is read and written through untrusted properties that only certain callers may read
 * directly. The XML form holds the use type, three flags and FileLocation entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
    [Serializable]
    internal sealed class UseLimit : DurationLimit
    {
        /// <summary>
        /// Excluded from serialization, so GetUseState rebuilds it from the session after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private UseState _useState;

        /// <summary>
        /// The defaults (cumulative counting, auto-use on) match what the XML reader assumes when
        /// the optional attributes are absent.
        /// </summary>
        private UseLimitType _useLimitType = UseLimitType.Cumulative;
        private bool _autoUseOnValidate = true;
        private bool _autoUseOncePerSession;
        private bool _allowUseRemove;

        public UseLimit()
        {
        }

        [SpecialName]
        public override string GetShortName()
        {
            return LicenseUtil.GetText(ValidationRecord2.Name_GenericUse);
        }

        [SpecialName]
        public override string GetDefaultErrorMessage()
        {
            return ValidationRecord2.BadUseInformation;
        }

        public UseLimitType UseLimitType
        {
            get { return _useLimitType; }
            set
            {
                DisallowSecureOperation();

                if (_useLimitType != value)
                {
                    _useLimitType = value;
                    OnPropertyChanged("UseLimitType");
                }
            }
        }

        public int NumUses
        {
            // A view of the inherited Limit. Negative values are rejected and zero is allowed.
            get { return (int)Limit; }
            set
            {
                DisallowSecureOperation();

                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("NumUses", value,
                        LicenseUtil.GetText(ValidationRecord2.ErrorRangeSpecificErrorNameSeverityNotNetValueNet,
                        "NumUses", 0)
                        );
                }

                if (Limit != value)
                {
                    Limit = value;
                    OnPropertyChanged("NumUses");
                }
            }
        }

        public bool AutoUseOnValidate
        {
            get { return _autoUseOnValidate; }
            set
            {
                DisallowSecureOperation();

                if (_autoUseOnValidate != value)
                {
                    _autoUseOnValidate = value;
                    OnPropertyChanged("AutoUseOnValidate");
                }
            }
        }

        public bool AutoUseOncePerSession
        {
            get { return _autoUseOncePerSession; }
            set
            {
                DisallowSecureOperation();

                if (_autoUseOncePerSession != value)
                {
                    _autoUseOncePerSession = value;
                    OnPropertyChanged("AutoUseOncePerSession");
                }
            }
        }

        public bool AllowUseRemove
        {
            get { return _allowUseRemove; }
            set
            {
                DisallowSecureOperation();

                if (_allowUseRemove != value)
                {
                    _allowUseRemove = value;
                    OnPropertyChanged("AllowUseRemove");
                }
            }
        }

        [SpecialName]
        public override string GetStatus()
        {
            // Produces, for example, "5 Cumulative" for five uses of the cumulative type.
            return string.Format("{0} {1}", this.NumUses, _useLimitType);
        }

        public UseState GetUseState()
        {
            // Each instance resolves its state once and then keeps using the cached reference.
            if (_useState == null)
            {
                _useState = License.Session[GetUniqueId() + "||USESTATE"] as UseState;
                if (_useState == null)
                {
                    // The new state is stored in the session before Use runs. Use calls
                    // GetUseState again, and by then _useState is already set, so the nested call
                    // returns at once.
                    _useState = new UseState(this);
                    License.Session[GetUniqueId() + "||USESTATE"] = _useState;
                    ValidationContext vc = ValidationContext.Current;
                    if (vc != null)
                    {
                        Use(vc);
                    }
                }
                else
                {
                    // A state found in the session may have been created by another instance with
                    // the same unique id, so its Host is rebound to this instance.
                    _useState.Host = this;
                }
            }
            return _useState;
        }

        protected override bool XmlDeserializeInnerXml(XmlReader reader)
        {
            if (!base.XmlDeserializeInnerXml(reader))
            {
                return false;
            }

            // The use type attribute is required. Without it the whole limit fails to load.
            string stringLimitType = reader.GetAttribute("DL_UL_UT");
            if (stringLimitType == null)
            {
                return false;
            }
            _useLimitType = (UseLimitType)ConvertUtil.ToInt32(stringLimitType);

            // AU is on unless the attribute is exactly "0". OS and UR are on only when their
            // attribute is "2.2". These mirror the writer below.
            this._autoUseOnValidate = (reader.GetAttribute("DL_UL_AU") != "0");
            this._autoUseOncePerSession = (reader.GetAttribute("DL_UL_OS") == "2.2");
            this._allowUseRemove = (reader.GetAttribute("DL_UL_UR") == "2.2");

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }
            // External source checking is turned off while stored FileLocation entries are added,
            // and turned back on after the loop.
            ExternalSources.ValidateExternalSources = false;

            reader.Read();

            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    string strElementName = reader.Name;

                    switch (strElementName)
                    {
                        // Each FileLocation element must carry a Location attribute, otherwise
                        // loading fails.
                        case "FileLocation":
                            stringLimitType = reader.GetAttribute("Location");
                            if (stringLimitType == null)
                            {
                                return false;
                            }

                            ExternalSources.Add(stringLimitType);

                            reader.Read();
                            break;
                        case KeyXmlTag:
                            // The key element is handed to _loadInnerXml, which must leave the
                            // reader past that element.
                            if (!_loadInnerXml(reader))
                            {
                                return false;
                            }
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else
                {
                    reader.Read();
                    break;
                }
            }
            ExternalSources.ValidateExternalSources = true;
            return true;
        }

        protected override bool XmlSerializeInnerXml(XmlWriter writer, FormatterAssemblyStyle assemblyFormat)
        {
            // The base attributes are written first, so all attributes come before any
            // FileLocation child element.
            if (!base.XmlSerializeInnerXml(writer, assemblyFormat))
            {
                return false;
            }

            writer.WriteAttributeString("DL_UL_UT", ((int)_useLimitType).ToString());
            // Flags are written only when they differ from their defaults, which is why the reader
            // treats a missing attribute as the default.
            if (!_autoUseOnValidate)
            {
                writer.WriteAttributeString("DL_UL_AU", "0");
            }
            if (_autoUseOncePerSession)
            {
                writer.WriteAttributeString("DL_UL_OS", "2.2");
            }
            if (_allowUseRemove)
            {
                writer.WriteAttributeString("DL_UL_UR", "2.2");
            }

            foreach (string s in (IEnumerable)ExternalSources)
            {
                writer.WriteStartElement("FileLocation");
                writer.WriteAttributeString("Location", s);
                writer.WriteEndElement();
            }
            return true;
        }

        public override ValidationResult Validate(ValidationContext context)
        {
            // Ensures the use state exists before CheckIfUseTypeAllowed dereferences _useState.
            DoInitializations(context);

            ValidationUtil.CheckArgumentNull(context, "context");

            GetUseState();

            // Prequalification runs only when the use type check fails. Invalid becomes an
            // ExternalSourcesNotConfigured error, Retry and Canceled are passed straight back, and
            // any other result continues to the base checks.
            if (!this.CheckIfUseTypeAllowed())
            {
                ValidationResult prequalification = OnUseEventPrequalification(context);
                switch (prequalification)
                {
                    case ValidationResult.Invalid:
                        return context.CreateErrorRecord(ValidationRecord3.ExternalSourcesNotConfigured, this);
                    case ValidationResult.Retry:
                    case ValidationResult.Canceled:
                        return prequalification;
                }
            }
            return base.Validate(context);
        }

        public override ValidationResult NotifyValidationSucceeded(ValidationContext context)
        {
            ValidationUtil.CheckArgumentNull(context, "context");

            GetUseState();

            if (!this.CheckIfUseTypeAllowed())
            {
                ValidationResult prequalification = OnUseEventPrequalification(context);
                switch (prequalification)
                {
                    case ValidationResult.Invalid:
                        return context.CreateErrorRecord(ValidationRecord3.ExternalSourcesNotConfigured, this);
                    case ValidationResult.Retry:
                    case ValidationResult.Canceled:
                        return prequalification;
                }
            }

            if (AutoUseOnValidate)
            {
                // The AUTOUSED session marker is tested only for being non-null. With
                // AutoUseOncePerSession off, the marker is ignored and auto-use is considered on
                // every successful validation.
                if (!AutoUseOncePerSession || License.Session[GetSessionKey() + "|AUTOUSED"] == null)
                {
                    if (!_useState.IsUsed)
                    {
                        // Auto-use is attempted only when the state is not yet marked used, and it
                        // goes through the same prequalification mapping as above.
                        ValidationResult autoUsePrequalification = OnUseEventPrequalification(context);
                        switch (autoUsePrequalification)
                        {
                            case ValidationResult.Invalid:
                                return context.CreateErrorRecord(ValidationRecord3.ExternalSourcesNotConfigured, this);
                            case ValidationResult.Retry:
                            case ValidationResult.Canceled:
                                return autoUsePrequalification;
                        }

                        // Setting the marker only after prequalification passes keeps a cancelled
                        // or retried attempt from counting as the session's auto-use.
                        License.Session[GetSessionKey() + "|AUTOUSED"] = this;
                    }
                }
            }

            return base.NotifyValidationSucceeded(context);
        }

        /// <summary>
        /// Returns true when CanUse(-1) fails, false when auto-use is on, and otherwise true only
        /// if NumUses is 0. Example: CanUse(-1) true, auto-use off and 3 uses gives false, so
        /// callers run prequalification.
        /// </summary>
        private bool CheckIfUseTypeAllowed()
        {
            if (!_useState.CanUse(-1))
            {
                return true;
            }
            if (this.AutoUseOnValidate)
            {
                return false;
            }
            return this.NumUses == 0;
        }

        public override UseResult Use(ValidationContext context)
        {
            GetUseState();
            // The outcomes are NotUsed when the state rejects the check, RefusedWithoutContext
            // when use is disallowed or unavailable, and Used otherwise. No count is changed at
            // this level.
            if (!_useState.CanUse(-1))
            {
                return UseResult.NotUsed;
            }
            if (!IsUseAllowed() || !IsUseAvailable())
            {
                return UseResult.RefusedWithoutContext;
            }
            return UseResult.Used;
        }

        protected override int GetCurrentUse()
        {
            return GetUseState().UsedCount;
        }

        protected override bool TryConsumeUse(int amount)
        {
            // Reports the state's answer for the requested amount.
            if (GetUseState().CanUse(amount))
            {
                return true;
            }
            return false;
        }

        internal int ReadStoredUse()
        {
            // Callers other than UseState or internal code get UseCount instead of the stored
            // value.
            if (!ValidationUtil.IsCalledFrom(typeof(UseState)) && !ValidationUtil.IsInternalCall())
            {
                return UseCount;
            }
            // Only cumulative limits keep a stored value, and any other type reads 0. The stored
            // object must be a boxed int for the cast to succeed.
            if (_useLimitType == UseLimitType.Cumulative)
            {
                object storedUse = ReadUntrustedProperty(UseState.ElapsedTimeIdentifier);
                if (storedUse != null)
                {
                    return (int)storedUse;
                }
            }
            return 0;
        }

        internal void WriteStoredUse(int use)
        {
            if (!ValidationUtil.IsCalledFrom(typeof(UseState)))
            {
                // Callers other than UseState cannot lower the stored value: writing 5 when
                // UseCount is 7 stores 7.
                use = Math.Max(use, UseCount);
            }
            if (_useLimitType == UseLimitType.Cumulative)
            {
                WriteUntrustedProperty(UseState.ElapsedTimeIdentifier, use);
            }
        }

        public override string GetStatusDescription(ValidationContext context)
        {
            // Called first so the use state is loaded. Its return value is not used.
            GetCurrentUse();
            int consumed = Consumed;
            int limit = Limit;
            // The first value is clamped at zero: limit 10 with 12 used gives 0. The second, limit
            // minus Consumed, is not clamped.
            return LicenseUtil.GetText(ValidationRecord2.InformationRemainingLimitFreeToUseUsedByApplicationLimitApplicationUse,
                Math.Max(0, limit - GetUseState().UsedCount), limit - consumed);
        }

        // This is primarily used for the reset utility
        public override void RemoveUsage(ValidationContext context, int useUnitLeft)
        {
            // Other callers return silently without changing anything.
            if (!ValidationUtil.IsCalledFrom(typeof(ResetUtility)) && !ValidationUtil.IsInternalCall())
            {
                return;
            }

            base.RemoveUsage(context, useUnitLeft);

            // Clears the stored cumulative value, then rebinds the cached state to this instance.
            WriteUntrustedProperty(UseState.ElapsedTimeIdentifier, null);

            GetUseState().Host = this;
        }
    }
}
