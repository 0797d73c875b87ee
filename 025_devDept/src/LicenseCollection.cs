[System.Serializable]
internal sealed class LicenseCollection : LicenseComponent2 {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private EntryCollection2 entries;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ServerTypes serviceMode;
    public LicenseCollection() {
        entries = new EntryCollection2();
        entries.AddChangedHandler(new ChangeEventHandler(OnEntriesChanged));
    }

    private void OnEntriesChanged(object sender, CollectionChangeArgs args) {
        NotifyItemChanged(sender, StringLookup.GetString(1159733260), args);
    }

    public EntryCollection2 GetEntries() {
        return entries;
    }

    public ServerTypes GetServiceMode() {
        return serviceMode;
    }

    public void SetServiceMode(ServerTypes mode) {
        EnsureWritable();
        if (serviceMode != mode) {
            serviceMode = mode;
            NotifyPropertyChanged(StringLookup.GetString(1159787215));
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetProductCode() {
        return Formatter.FormatMessage(StringLookup.GetString(1159733279), new object[0]);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDefaultName() {
        return StringLookup.GetString(1159789703);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetSubtitle() {
        return serviceMode.ToString();
    }

    /// <summary>
    /// The entries name host processes. A match is either an exact name, ignoring case, or an entry
    /// with a four-character suffix that begins with the process name.
    /// </summary>
    protected ServerTypes DetectServiceMode(LicenseSession session) {
        if (entries.Count > 0) {
            System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            string processName = null;
            if (entryAssembly != (System.Reflection.Assembly)null) {
                processName = System.IO.Path.GetFileNameWithoutExtension(entryAssembly.Location);
            }
            // If the entry assembly gives no name, the first command-line argument is tried. Any
            // failure there leaves the name unset.
            if (processName == null || processName.Length == 0) {
                try {
                    processName = System.Environment.GetCommandLineArgs()[0];
                    if (processName != null && processName.Length == 0) {
                        processName = null;
                    } else {
                        processName = System.IO.Path.GetFileNameWithoutExtension(processName);
                    }
                } catch {
                }
            }
            if (processName != null) {
                foreach (string item in entries) {
                    if (string.Compare(item, processName, ignoreCase: true) == 0) {
                        return ServerTypes.Custom;
                    }
                    if (item.Length > 4 && string.Compare(item, item.Length - 4, StringLookup.GetString(1159786240), 0, 4, ignoreCase: true) == 0 && string.Compare(item, 0, processName, 0, processName.Length, ignoreCase: true) == 0) {
                        return ServerTypes.Custom;
                    }
                }
            }
        }
        // With no match, the session decides between NTService and NotService.
        if (session.IsCompromisedB()) {
            return ServerTypes.NTService;
        }
        return ServerTypes.NotService;
    }

    protected bool CheckServiceMode(LicenseSession session, bool reportErrors) {
        // Modes are flags. The check passes when the detected mode shares any bit with the
        // configured one.
        if ((DetectServiceMode(session) & serviceMode) != 0) {
            return true;
        }
        if (reportErrors) {
            if (serviceMode == ServerTypes.NotService) {
                session.ReportError(StringLookup.GetString(1159733311), this, new object[0]);
            } else if ((serviceMode & ServerTypes.NotService) == 0) {
                session.ReportError(StringLookup.GetString(1159733338), this, new object[] { SecurityConfig.EnumToFlagsString(serviceMode, null) });
            } else {
                session.ReportError(StringLookup.GetString(1159733371), this, new object[0]);
            }
        }
        return false;
    }

    /// <summary>
    /// Validate reports the reason for a failure. GetValidationOutcome checks the same rule
    /// silently.
    /// </summary>
    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession session) {
        if (CheckServiceMode(session, reportErrors: true)) {
            return base.Validate(session);
        }
        return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
    }

    public override ValidationStatus GetValidationOutcome(LicenseSession session) {
        if (!CheckServiceMode(session, reportErrors: false)) {
            return ValidationStatus.EditionNotSupported;
        }
        return base.GetValidationOutcome(session);
    }

    protected override bool WriteSpecificContent(System.Xml.XmlWriter writer, SaveOptions options) {
        // The mode attribute is written only when it is non-zero. When reading, a missing
        // attribute becomes NotSet.
        if ((int)serviceMode != 0) {
            writer.WriteAttributeString(StringLookup.GetString(1159733403), ((int)serviceMode).ToString());
        }
        entries.WriteEntries(writer, null, StringLookup.GetString(1159789703), StringLookup.GetString(1159763770));
        return true;
    }

    protected override bool ReadSpecificContent(System.Xml.XmlReader reader) {
        // Entries are cleared first, so reading replaces the list instead of adding to it.
        entries.Clear();
        string attribute = reader.GetAttribute(StringLookup.GetString(1159733403));
        if (attribute != null) {
            serviceMode = (ServerTypes)SecurityConfig.ParseInt(attribute);
        } else {
            serviceMode = ServerTypes.NotSet;
        }
        if (reader.IsEmptyElement) {
            reader.Read();
            return true;
        }
        reader.Read();
        // Unknown child elements are skipped. The first node that is not a start element is
        // consumed and ends the loop.
        while (!reader.EOF) {
            if (reader.IsStartElement()) {
                string name = reader.Name;
                if (name == StringLookup.GetString(1159789703)) {
                    if (!entries.ReadEntries(reader, null, StringLookup.GetString(1159789703), StringLookup.GetString(1159763770), false)) {
                        return false;
                    }
                } else if (name == StringLookup.GetString(1159765095)) {
                    if (!ReadChild(reader)) {
                        return false;
                    }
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
}
