/*
 * A license settings node holding an edition string, a non-negative quantity and enabled and
 * floating flags. Each setter rejects read-only nodes and raises OnChanged only when the value
 * actually changes. ReadXml and WriteXml map the four values to attributes, and only non-default
 * values are written. During validation, Validate resolves an action target when InvokeHandler
 * succeeds and the license UI may be shown. For a floating license it then stores a persistent
 * flag that makes CheckCondition return false. CreateAction supplies a CountdownPanel for that
 * action name.
 */
using System;
using System.Diagnostics;
using System.Xml;

[Serializable]
internal sealed class LicenseSettings : AttributedNode
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isFloating;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string edition;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int quantity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isEnabled = true;

    public LicenseSettings()
    {
    }

    public bool IsEnabled3()
    {
        return isEnabled;
    }

    public void SetEnabled(bool value)
    {
        AssertNotReadOnly();
        if (isEnabled != value)
        {
            isEnabled = value;
            OnChanged(StringResolver.Lookup(966175850));
        }
    }

    public bool IsFloating()
    {
        return isFloating;
    }

    public void SetFloating(bool value)
    {
        AssertNotReadOnly();
        if (isFloating != value)
        {
            isFloating = value;
            OnChanged(StringResolver.Lookup(966175865));
        }
    }

    public string GetEdition()
    {
        return edition;
    }

    public void SetEdition(string value)
    {
        AssertNotReadOnly();
        if (edition != value)
        {
            // The value is checked before it is stored, so if EnsureValid throws, the old edition
            // and the change notification are both left as they were.
            ClipboardHelper.EnsureValid(value, true);
            edition = value;
            OnChanged(StringResolver.Lookup(966175809));
        }
    }

    public int GetQuantity()
    {
        return quantity;
    }

    public void SetQuantity(int value)
    {
        AssertNotReadOnly();
        // The range check runs before the equality test, so a negative value is rejected even when
        // nothing would change.
        CallerGuard.RequireGreaterOrEqual(value, 0, StringResolver.Lookup(966137689));
        if (quantity != value)
        {
            quantity = value;
            OnChanged(StringResolver.Lookup(966137689));
        }
    }

    public override string Title
    {
        get { return Translator.Translate(StringResolver.Lookup(966175830), new object[0]); }
    }

    public override string Identifier
    {
        get { return StringResolver.Lookup(966152424); }
    }

    public override bool IsPersistent
    {
        get { return true; }
    }

    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 context)
    {
        // Both checks must pass before the action is resolved. A Retry result is passed on as
        // Retry, and any other non-success result becomes Invalid, skipping base.Validate. On
        // success a floating license records true in the SharedOrUser scope, the value
        // CheckCondition reads.
        if (InvokeHandler(context) && context.ShouldShowLicenseUi())
        {
            ResultCode result = ResolveTarget(context, StringResolver.Lookup(966142188));
            if (result != ResultCode.Success)
            {
                if (result == ResultCode.Retry)
                    return ZaltaVex.Licensing.v5.ValidationResult.Retry;
                return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
            }
            if (isFloating)
                SetPersistentData(StringResolver.Lookup(966175797), true, LicenseScope.SharedOrUser);
        }
        return base.Validate(context);
    }

    protected override bool CheckCondition(LicenseValidator2 context)
    {
        // IsEnabled() is the inherited method, not the isEnabled field. When it is true and either
        // field is set, the result is false. Otherwise a floating license with the stored flag
        // also gives false. Example: IsEnabled() false, isFloating true and the stored flag true
        // give false. With the stored flag still at its default false, the result is true.
        if (IsEnabled())
        {
            if (isEnabled || isFloating)
                return false;
        }
        if (isFloating && (bool)GetPersistentData(StringResolver.Lookup(966175797), false, LicenseScope.SharedOrUser))
            return false;
        return true;
    }

    public override ValidationStatus GetStatus(LicenseValidator2 context)
    {
        // Whenever InvokeHandler returns true, the status is Pending and the base status is not
        // consulted.
        if (InvokeHandler(context))
            return ValidationStatus.Pending;
        return base.GetStatus(context);
    }

    protected override bool ReadXml(XmlReader reader)
    {
        // A missing edition attribute yields null, and a missing quantity yields 0. These match
        // WriteXml, which omits a null edition and a zero quantity, so values survive a round
        // trip.
        edition = reader.GetAttribute(StringResolver.Lookup(966175745));
        string value = reader.GetAttribute(StringResolver.Lookup(966141386));
        if (value != null)
            quantity = CompatibilityHelper.ParseDigits(value);
        else
            quantity = 0;
        // The defaults are asymmetric. Enabled is true unless the attribute equals one specific
        // value, and floating is false unless the attribute equals another.
        isEnabled = reader.GetAttribute(StringResolver.Lookup(966175766)) != StringResolver.Lookup(966142677);
        isFloating = reader.GetAttribute(StringResolver.Lookup(966176741)) == StringResolver.Lookup(966142221);
        // Children are read only after the base attributes load successfully. A base failure
        // returns false before any child is read.
        if (!base.ReadXml(reader))
            return false;
        return ReadChildren(reader);
    }

    protected override bool WriteXml(XmlWriter writer, SerializationContext context)
    {
        if (edition != null)
            writer.WriteAttributeString(StringResolver.Lookup(966175745), edition);
        if (quantity > 0)
            writer.WriteAttributeString(StringResolver.Lookup(966141386), quantity.ToString());
        if (!isEnabled)
            writer.WriteAttributeString(StringResolver.Lookup(966175766), StringResolver.Lookup(966142677));
        if (isFloating)
            writer.WriteAttributeString(StringResolver.Lookup(966176741), StringResolver.Lookup(966142221));
        return base.WriteXml(writer, context);
    }

    protected override ThemedUserControl CreateAction(string name, LicenseValidator2 context)
    {
        // A CountdownPanel is created only when no attribute exists for that name and the name is
        // the looked-up action or null. Every other case goes to the base.
        if (Attributes()[name] == null)
        {
            if (name == StringResolver.Lookup(966142188) || name == null)
                return new CountdownPanel(this);
        }
        return base.CreateAction(name, context);
    }
}
