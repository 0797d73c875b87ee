using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;

[System.Serializable]
internal sealed class LicenseRule : AttributedElement {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool suppressed;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string productKey;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool trial;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string customMessage;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool enabled = true;
    public LicenseRule() {
    }
    public string GetProductKey() {
        return productKey;
    }
    public void SetProductKey(string value) {
        EnsureWritable();
        if (productKey != value) {
            ArgumentGuard.ValidateString(value, true);
            productKey = value;
            NotifyPropertyChanged(StringLookup.GetString(1159762852));
        }
    }
    public bool GetTrial() {
        return trial;
    }
    public void SetTrial(bool value) {
        EnsureWritable();
        if (trial != value) {
            trial = value;
            NotifyPropertyChanged(StringLookup.GetString(1159762868));
        }
    }
    public string GetCustomMessage() {
        return customMessage;
    }
    public void SetCustomMessage(string value) {
        EnsureWritable();
        if (customMessage != value) {
            customMessage = value;
            NotifyPropertyChanged(StringLookup.GetString(1159762887));
        }
    }
    public bool GetEnabled() {
        return enabled;
    }
    public void SetEnabled(bool value) {
        EnsureWritable();
        if (enabled != value) {
            enabled = value;
            NotifyPropertyChanged(StringLookup.GetString(1159760423));
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetProductCode() {
        return Formatter.FormatMessage(StringLookup.GetString(1159762901));
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetDefaultName() {
        return StringLookup.GetString(1159762938);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override bool HasInvalidDescendant() {
        if (enabled) {
            return true;
        }
        return base.HasInvalidDescendant();
    }
    /// <summary>
    /// A rule that is not blocked always fails validation. The message is chosen in order: the
    /// custom message, then the text for no product key, then a text that includes the key.
    /// </summary>
    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession session) {
        if (IsBlockedState(session)) {
            return base.Validate(session);
        }
        if (InvokeHandler(session)) {
            session.IsEnvironmentUnsafe();
        }
        if (customMessage != null) {
            session.ReportError(customMessage, (object)this, new object[]{ZaltaVex.Licensing.v5.ErrorSeverity.Low});
        } else if (productKey == null) {
            session.ReportError(StringLookup.GetString(1159762445), (object)this, (Exception)null, ZaltaVex.Licensing.v5.ErrorSeverity.Low);
        } else {
            session.ReportError(StringLookup.GetString(1159762457), (object)this, (Exception)null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, productKey);
        }
        return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
    }
    protected override bool ShouldHandle(LicenseSession session) {
        return enabled && !suppressed;
    }
    protected override bool ReadSpecificContent(XmlReader reader) {
        // A flag counts as true only when its attribute holds exactly the expected literal. When
        // the attribute is absent the flag reads false, even for enabled, which defaults to true.
        trial = reader.GetAttribute(StringLookup.GetString(1159762464)) == StringLookup.GetString(1159758045);
        enabled = reader.GetAttribute(StringLookup.GetString(1159765301)) == StringLookup.GetString(1159758045);
        productKey = reader.GetAttribute(StringLookup.GetString(1159762483));
        customMessage = reader.GetAttribute(StringLookup.GetString(1159762499));
        if (!base.ReadSpecificContent(reader)) {
            return false;
        }
        return ReadChildren(reader);
    }
    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options) {
        CallerGuard.ThrowIfNull(writer, StringLookup.GetString(1159763521));
        if (productKey != null) {
            writer.WriteAttributeString(StringLookup.GetString(1159762483), productKey);
        }
        if (trial) {
            writer.WriteAttributeString(StringLookup.GetString(1159762464), StringLookup.GetString(1159758045));
        }
        // Flags are written only when they are true, which matches the reader's rule that a
        // missing attribute means false.
        if (enabled) {
            writer.WriteAttributeString(StringLookup.GetString(1159765301), StringLookup.GetString(1159758045));
        }
        if (customMessage != null) {
            writer.WriteAttributeString(StringLookup.GetString(1159762499), customMessage);
        }
        return base.WriteSpecificContent(writer, options);
    }
    /// <summary>
    /// Status values 2 and 4 are the only ones that count as not blocked. Every other status sends
    /// Validate to the base result.
    /// </summary>
    public bool IsBlockedState(LicenseSession session) {
        ValidationStatus status = base.GetValidationOutcome(session);
        if (status == (ValidationStatus)2 || status == (ValidationStatus)4) {
            return false;
        }
        return true;
    }
    public sealed class Marker2 {
        public Marker2() {
        }
    }
}
