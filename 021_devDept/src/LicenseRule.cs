/*
 * A serializable license item whose rule can either be deferred to a licensing task or validated
 * through a fixed chain. It has two flags, which are written to XML as attributes only when true,
 * so a missing attribute reads back as false. Validate and ValidateOnce mark the item's path in
 * the validator's custom data, so ValidateOnce runs its body only once per validator.
 */
using System;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
internal abstract class LicenseRule : LicenseItem
{
    private bool requiresLicense;
    private bool allowsTrial;

    protected internal abstract ValidationResult ValidateRule(LicenseValidator2 validator);

    protected LicenseRule()
    {
    }

    public bool GetRequiresLicense()
    {
        return requiresLicense;
    }

    public void SetRequiresLicense(bool value)
    {
        AssertNotReadOnly();
        if (requiresLicense != value)
        {
            requiresLicense = value;
            OnChanged(StringResolver.Lookup(966144846));
        }
    }

    public bool GetAllowsTrial()
    {
        return allowsTrial;
    }

    public void SetAllowsTrial(bool value)
    {
        AssertNotReadOnly();
        if (allowsTrial != value)
        {
            allowsTrial = value;
            OnChanged(StringResolver.Lookup(966144852));
        }
    }

    /// <summary>
    /// Each attribute is written only when its flag is true; ReadStateAttributes treats anything
    /// else as false.
    /// </summary>
    protected override bool WriteStateAttributes(XmlWriter writer, SerializationContext context)
    {
        if (requiresLicense)
        {
            writer.WriteAttributeString(StringResolver.Lookup(966144831), StringResolver.Lookup(966142221));
        }
        if (allowsTrial)
        {
            writer.WriteAttributeString(StringResolver.Lookup(966144773), StringResolver.Lookup(966142221));
        }
        return true;
    }

    protected override bool ReadStateAttributes(XmlReader reader)
    {
        requiresLicense = reader.GetAttribute(StringResolver.Lookup(966144831)) == StringResolver.Lookup(966142221);
        allowsTrial = reader.GetAttribute(StringResolver.Lookup(966144773)) == StringResolver.Lookup(966142221);
        return true;
    }

    /// <summary>
    /// A license-required rule in an attended run returns Valid without running the chain, unless
    /// no context is registered and no validation methods are named.
    /// </summary>
    public override ValidationResult Validate(LicenseValidator2 validator)
    {
        if (requiresLicense && !validator.GetOptions().IsUnattended())
        {
            if (!ContextRegistry.IsInitialized())
            {
                if (GetValidationMethodNames() == null || GetValidationMethodNames().Count == 0)
                {
                    return validator.ReportError(StringResolver.Lookup(966144736), this, new object[0]);
                }
            }
            return ValidationResult.Valid;
        }
        return ValidateChain(validator);
    }

    /// <summary>
    /// Marks the path first, then runs ValidateRule, base Validate and ValidateExtra in order; the
    /// first failure defers validation and is returned.
    /// </summary>
    internal ValidationResult ValidateChain(LicenseValidator2 validator)
    {
        validator.GetCustomData()[GetPath() + StringResolver.Lookup(966144704)] = new object();

        ValidationResult result = ValidateRule(validator);
        if (result != ValidationResult.Valid)
        {
            validator.DeferValidation();
            return result;
        }

        result = base.Validate(validator);
        if (result != ValidationResult.Valid)
        {
            validator.DeferValidation();
            return result;
        }

        result = ValidateExtra(validator);
        if (result != ValidationResult.Valid)
        {
            validator.DeferValidation();
            return result;
        }

        return base.ValidateOnce(validator);
    }

    /// <summary>
    /// The path key makes the body run once; later calls with the same validator return Valid.
    /// </summary>
    public override ValidationResult ValidateOnce(LicenseValidator2 validator)
    {
        if (validator.GetCustomData()[GetPath() + StringResolver.Lookup(966144704)] != null)
        {
            return ValidationResult.Valid;
        }

        validator.GetCustomData()[GetPath() + StringResolver.Lookup(966144704)] = new object();

        if (requiresLicense && !validator.GetOptions().IsUnattended())
        {
            // The licensing task starts unless a trial is allowed and the license has limits.
            if (!allowsTrial || GetLicense().Limits == null || GetLicense().Limits.Count == 0)
            {
                validator.StartTask(this);
            }
            return ValidationResult.Valid;
        }

        ValidationResult result = ValidateExtra(validator);
        if (result != ValidationResult.Valid)
        {
            return result;
        }
        return base.ValidateOnce(validator);
    }

    /// <summary>
    /// Extra check for subclasses, run by both ValidateChain and ValidateOnce; Valid by default.
    /// </summary>
    protected virtual ValidationResult ValidateExtra(LicenseValidator2 validator)
    {
        return ValidationResult.Valid;
    }
}
