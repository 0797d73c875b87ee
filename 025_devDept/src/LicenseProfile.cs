/*
 * Holds four name strings, two label strings, a memo, four allow flags and an enabled flag as
 * plain get/set fields, with nothing validating or linking them. ResetAll returns most of them to
 * their defaults. Copy and ICloneable.Clone make a member-wise copy. FillMissingFrom lets one
 * profile take the names and labels it lacks from another.
 */
using System;
using System.Diagnostics;

internal sealed class LicenseProfile : ICloneable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string primaryName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string secondaryName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string tertiaryName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string quaternaryName;

    /// <summary>
    /// The four allow flags start true, so a new profile permits each action until a setter turns
    /// it off; ResetAll turns all four back on.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool allowCopy = true;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string labelText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string altLabel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string memo;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool allowPaste = true;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool allowCut = true;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool allowDelete = true;

    /// <summary>
    /// isEnabled starts false and is the one field ResetAll leaves as it is, so a reset profile
    /// keeps its enabled state.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool isEnabled;

    /// <summary>
    /// Initializes class instance.
    /// </summary>
    public LicenseProfile()
    {
    }

    /// <summary>
    /// Resets to default.
    /// </summary>
    public void ResetAll()
    {
        primaryName = null;
        quaternaryName = null;
        tertiaryName = null;
        secondaryName = null;
        allowCopy = true;
        allowCut = true;
        allowPaste = true;
        allowDelete = true;
        altLabel = null;
        labelText = null;
        memo = null;
    }

    public String GetPrimaryName() { return primaryName; }

    public void SetPrimaryName(String value) { primaryName = value; }

    public String GetSecondaryName() { return secondaryName; }

    public void SetSecondaryName(String value) { secondaryName = value; }

    public String GetTertiaryName() { return tertiaryName; }

    public void SetTertiaryName(String value) { tertiaryName = value; }

    public String GetQuaternaryName() { return quaternaryName; }

    public void SetQuaternaryName(String value) { quaternaryName = value; }

    public bool GetAllowCopy() { return allowCopy; }

    public void SetAllowCopy(bool value) { allowCopy = value; }

    public String GetLabelText() { return labelText; }

    public void SetLabelText(String value) { labelText = value; }

    public String GetAltLabel() { return altLabel; }

    public void SetAltLabel(String value) { altLabel = value; }

    public String GetMemo() { return memo; }

    public void SetMemo(String value) { memo = value; }

    public bool GetAllowPaste() { return allowPaste; }

    public void SetAllowPaste(bool value) { allowPaste = value; }

    public bool GetAllowCut() { return allowCut; }

    public void SetAllowCut(bool value) { allowCut = value; }

    public bool GetAllowDelete() { return allowDelete; }

    public void SetAllowDelete(bool value) { allowDelete = value; }

    public bool GetIsEnabled() { return isEnabled; }

    public void SetIsEnabled(bool value) { isEnabled = value; }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public LicenseProfile Copy()
    {
        // MemberwiseClone copies every field into a new object; the fields are strings and bools,
        // so a later setter call on either copy leaves the other unchanged.
        return this.MemberwiseClone() as LicenseProfile;
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    object ICloneable.Clone()
    {
        return Copy();
    }

    /// <summary>
    /// Copies unset values from other.
    /// </summary>
    public void FillMissingFrom(LicenseProfile other)
    {
        // Only the four names and two labels are filled, and only where this profile holds null;
        // memo and the flags are never taken from other, and other is read only for fields that
        // are null here. Example: with primaryName null and labelText set here, primaryName is
        // copied from other and labelText is kept.
        if (GetAltLabel() == null)
            SetAltLabel(other.GetAltLabel());

        if (GetPrimaryName() == null)
            SetPrimaryName(other.GetPrimaryName());

        if (GetQuaternaryName() == null)
            SetQuaternaryName(other.GetQuaternaryName());

        if (GetLabelText() == null)
            SetLabelText(other.GetLabelText());

        if (GetSecondaryName() == null)
            SetSecondaryName(other.GetSecondaryName());

        if (GetTertiaryName() == null)
            SetTertiaryName(other.GetTertiaryName());
    }
}
