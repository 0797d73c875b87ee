/*
 * Validates a license group by delegating to its child components and returning the first child
 * result that is not the default value. The child that matched last is tried first. Its identifier
 * is kept in the owner's lifetime items under a key built from this group's qualified id. The
 * remaining children are then tried in three tiers chosen by each child's validation outcome. The
 * group's own outcome is the highest child status, and it stops early on Invalid. An enabled flag
 * is saved as an XML attribute only when it is false.
 */
using System;
using System.Collections;
using System.ComponentModel;

[System.Serializable()]
internal sealed class ItemNode : LicenseComponent2 {
    
    /// <summary>
    /// Starts as true in the constructor. Setting it raises a property-changed notification, and it
    /// is saved to XML only when false.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool enabled;

    /// <summary>Constructor that takes no arguments.</summary>
    public ItemNode() {
        this.enabled = true;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override string GetProductCode() {
        return Formatter.FormatMessage(StringLookup.GetString(1159777868), System.Array.Empty<object>());
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override string GetDefaultName() {
        return StringLookup.GetString(1159789364);
    }
    
    /// <summary>Returns whether this group is enabled.</summary>
    public bool IsEnabled() {
        return this.enabled;
    }
    
    /// <summary>Sets whether this group is enabled.</summary>
    public void SetEnabled(bool value) {
        // The writability check runs before the comparison, so it applies even when the value
        // would not change. The notification is raised only on a real change.
        this.EnsureWritable();
        if ((this.enabled != value)) {
            this.enabled = value;
            this.NotifyPropertyChanged(StringLookup.GetString(1159777879));
        }
    }
    
    /// <summary>Performs checks for the validation of this key using the specified session.</summary>
    public override ZaltaVex.Licensing.v5.ValidationResult ValidateInOrder(LicenseSession session) {
        // Validate and ValidateInOrder share one routine. The flag picks which child method is
        // called in every tier.
        return this.ValidateChildren(session, true);
    }
    
    /// <summary>Validates the children of this group, starting with the one that matched last.</summary>
    private ZaltaVex.Licensing.v5.ValidationResult ValidateChildren(LicenseSession session, bool inOrder) {
        // start with the last

        string lastMatch;
        // The key includes this group's qualified id, so each group keeps its own remembered match
        // in the owner's lifetime items.
        string matchKey = this.GetQualifiedId() + StringLookup.GetString(1159777913);
        lastMatch = this.Owner.GetLifetimeItems()[matchKey];
        LicenseComponent2 lastComponent;
        ZaltaVex.Licensing.v5.ValidationResult lastResult;
        
        // If the remembered child gives only the default result, control falls through to the full
        // scan, which tries that child again in its tier.
        if ((lastMatch != null)) {
            lastComponent = this.GetChildren()[lastMatch];
            if ((lastComponent != null)) {
                if (inOrder) {
                    lastResult = lastComponent.ValidateInOrder(session);
                }
                else {
                    lastResult = lastComponent.Validate(session);
                }
                if ((lastResult != default(ZaltaVex.Licensing.v5.ValidationResult))) {
                    return lastResult;
                }
            }
        }

        // Check all components.

        System.Collections.ArrayList secondPassKeys = new System.Collections.ArrayList();
        System.Collections.ArrayList lastPassKeys = new System.Collections.ArrayList();
        // A child with no owner is given this group's owner before its outcome is queried or it is
        // validated.
        foreach (LicenseComponent2 key in (System.Collections.IEnumerable)this.GetChildren()) {
            if (key.Owner == null) {
                key.SetOwner(this.Owner);
            }

            // Unknown and InternalError children are put off to the last tier, and
            // PointUnsupported children to the second. Every other child is validated right away
            // in child order.
            switch (key.GetValidationOutcome(session)) {
                case ValidationStatus.Unknown:
                case ValidationStatus.InternalError:
                    lastPassKeys.Add(key);
                    break;

                case ValidationStatus.PointUnsupported:
                    secondPassKeys.Add(key);
                    break;

                default:
                    ZaltaVex.Licensing.v5.ValidationResult returnVal;

                    // Normal check.
                    if (inOrder) {
                        returnVal = key.ValidateInOrder(session);
                    }
                    else {
                        returnVal = key.Validate(session);
                    }
                    if (returnVal != default(ZaltaVex.Licensing.v5.ValidationResult)) {

                        // Remember this key as the last match.
                        if ((key.GetIdentifier() != lastMatch)) {
                            this.Owner.GetLifetimeItems()[matchKey] = key.GetIdentifier();
                        }

                        return returnVal;
                    }
                    break;
            }
        }

        // This tier runs only when no child in the first scan returned a non-default result.
        foreach (LicenseComponent2 key in secondPassKeys) {
            // Normal check.
            ZaltaVex.Licensing.v5.ValidationResult returnVal;
            if (inOrder) {
                returnVal = key.ValidateInOrder(session);
            }
            else {
                returnVal = key.Validate(session);
            }
            if (returnVal != default(ZaltaVex.Licensing.v5.ValidationResult)) {

                // Remember this key as the last match.
                if ((key.GetIdentifier() != lastMatch)) {
                    this.Owner.GetLifetimeItems()[matchKey] = key.GetIdentifier();
                }

                return returnVal;
            }
        }

        foreach (LicenseComponent2 key in lastPassKeys) {
            // Normal check.
            ZaltaVex.Licensing.v5.ValidationResult returnVal;
            if (inOrder) {
                returnVal = key.ValidateInOrder(session);
            }
            else {
                returnVal = key.Validate(session);
            }
            if (returnVal != default(ZaltaVex.Licensing.v5.ValidationResult)) {

                // Remember this key as the last match.
                if ((key.GetIdentifier() != lastMatch)) {
                    this.Owner.GetLifetimeItems()[matchKey] = key.GetIdentifier();
                }

                return returnVal;
            }
        }
        // The error is returned when the child list is empty or when every tier produced only
        // default results.
        return session.ReportError(StringLookup.GetString(1159777933), this, System.Array.Empty<object>());
    }
    
    /// <summary>Performs checks for the validation of this key using the specified session.</summary>
    public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession session) {
        return this.ValidateChildren(session, false);
    }
    
    /// <summary>Determines the highest validation status of the children of this group, stopping at the first invalid one.</summary>
    public override ValidationStatus GetValidationOutcome(LicenseSession session) {
        // A group with no children counts as Invalid. This matches ValidateChildren, which reports
        // an error in that case.
        if (!this.HasChildren()) {
            return ValidationStatus.Invalid;
        }

        ValidationStatus childState;
        ValidationStatus returnVal = ValidationStatus.Unknown;

        foreach (object child in (System.Collections.IEnumerable)this.GetChildren()) {
            childState = ((LicenseComponent2)child).GetValidationOutcome(session);

            // The comparison uses the enum's underlying order. The result is the largest status
            // seen, starting from Unknown.
            if (childState > returnVal) {
                returnVal = childState;
            }

            // Invalid returns at once, so later children are not queried. For example, if the
            // second of three children is Invalid, the third is never checked.
            if (childState == ValidationStatus.Invalid) {
                return childState;
            }
        }
        return returnVal;
    }
    
    protected override bool ReadSpecificContent(System.Xml.XmlReader reader) {
        // The flag becomes false only when the attribute equals that exact string. A missing
        // attribute reads as null, so the group stays enabled.
        this.enabled = (reader.GetAttribute(StringLookup.GetString(1159777936)) != StringLookup.GetString(1159765748));
        return this.ReadChildren(reader);
    }
    
    protected override bool WriteSpecificContent(System.Xml.XmlWriter writer, SaveOptions options) {
        // Only the disabled state is written, because the reader treats a missing attribute as
        // enabled.
        if (!this.enabled) {
            writer.WriteAttributeString(StringLookup.GetString(1159777936), StringLookup.GetString(1159765748));
        }
        return true;
    }
}
