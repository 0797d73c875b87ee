/*
 * A license component made of a key string and a revoked flag. Each setter calls EnsureEditable
 * and raises a property-changed notification only on a real change. Validation fails at once for a
 * revoked feature; otherwise it passes the key to the validator's special-value check. XML
 * attributes for the key and the revoked state are written only when set and read back
 * symmetrically.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ZaltaVex.Licensing.v5;

sealed class LicenseFeature : LicenseComponent
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string key;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool revoked;

    public LicenseFeature()
    {
    }

    [SpecialName]
    public override string GetTypeTag()
    {
        return ResourceFormatter.Format(StringTable.Get(-908920298), Array.Empty<object>());
    }

    public string GetKey()
    {
        return key;
    }

    public void SetKey(string value)
    {
        // The editability check runs before the comparison, so assigning the current value still
        // goes through it.
        EnsureEditable();
        if (key != value)
        {
            key = value;
            // The notification fires only when the stored value actually changes.
            RaisePropertyChanged(StringTable.Get(-908947018));
        }
    }

    [SpecialName]
    public override string GetName2()
    {
        return StringTable.Get(-908920202);
    }

    public bool GetRevoked()
    {
        return revoked;
    }

    public void SetRevoked(bool value)
    {
        EnsureEditable();
        if (revoked != value)
        {
            revoked = value;
            RaisePropertyChanged(StringTable.Get(-908920220));
        }
    }

    public override ValidationResult Validate(LicenseValidator context)
    {
        // A revoked feature returns Invalid without consulting the validator.
        if (revoked)
        {
            return ValidationResult.Invalid;
        }
        // A null key is replaced by a formatted table string before it is handed to the validator.
        return context.SpecialValueValidator(StringTable.Get(-908920235), this, new object[] { key ?? ResourceFormatter.Format(StringTable.Get(-908920134), Array.Empty<object>()) });
    }

    /// <summary>
    /// Performs the same check as Validate.
    /// </summary>
    public override ValidationResult ValidateTree(LicenseValidator context)
    {
        if (revoked)
        {
            return ValidationResult.Invalid;
        }
        return context.SpecialValueValidator(StringTable.Get(-908920235), this, new object[] { key ?? ResourceFormatter.Format(StringTable.Get(-908920134), Array.Empty<object>()) });
    }

    protected override bool WriteXml(XmlWriter w, IXmlContext context)
    {
        // An absent key writes no attribute and reads back as null. The revoked attribute is
        // written only when true.
        if (key != null)
        {
            w.WriteAttributeString(StringTable.Get(-908947406), key);
        }
        if (revoked)
        {
            w.WriteAttributeString(StringTable.Get(-908920169), StringTable.Get(-908947495));
        }
        return true;
    }

    protected override bool ReadXml(XmlReader rd)
    {
        key = rd.GetAttribute(StringTable.Get(-908947406));
        // The flag is set only when the attribute exactly matches the written marker string.
        // String == is an ordinal, case-sensitive comparison, and a missing attribute gives false.
        revoked = rd.GetAttribute(StringTable.Get(-908920169)) == StringTable.Get(-908947495);
        // The value returned by reading child elements becomes the result of the whole read.
        return ReadChildren(rd);
    }
}
