/// <summary>
/// Wraps a three-state licensing flag (Yes, No, or Default meaning unset) in a value type that
/// converts to and from bool, int and the underlying enum. Unset values sort before set ones, and
/// equality compares only the stored enum. Parse maps text to one of the three states. The implicit
/// bool conversion requires a set value, while ToBoolOrDefault lets callers supply a fallback
/// instead.
/// </summary>
[System.Serializable]
[System.ComponentModel.TypeConverter(typeof(TriBoolConverter))]
internal struct LicenseTriBool : System.IFormattable, System.IComparable {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ZaltaVex.Licensing.v5.TriBoolValue _value;

    public LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue value)
    {
        this._value = value;
    }

    public LicenseTriBool(bool value)
    {
        this._value = value ? ZaltaVex.Licensing.v5.TriBoolValue.Yes : ZaltaVex.Licensing.v5.TriBoolValue.No;
    }

    public ZaltaVex.Licensing.v5.TriBoolValue GetValue()
    {
        return this._value;
    }

    public void SetValue(ZaltaVex.Licensing.v5.TriBoolValue value)
    {
        this._value = value;
    }

    /// <summary>
    /// True for Yes or No. Default is the single unset state that CompareTo, the bool conversion
    /// and ToBoolOrDefault all test for.
    /// </summary>
    public bool HasValue()
    {
        return this._value != ZaltaVex.Licensing.v5.TriBoolValue.Default;
    }

    /// <summary>
    /// The direct cast throws for null or any other type. Unset values rank lowest: two unset
    /// values compare as 0, and unset against set gives -1 (or 1 when reversed). Two set values
    /// follow the enum's own ordering.
    /// </summary>
    public int CompareTo(object obj)
    {
        LicenseTriBool other = (LicenseTriBool)obj;
        if (!this.HasValue() && !other.HasValue())
        {
            return 0;
        }

        if (!this.HasValue())
        {
            return -1;
        }

        if (!other.HasValue())
        {
            return 1;
        }

        return this.GetValue().CompareTo(other.GetValue());
    }

    public override string ToString()
    {
        return this.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Format and provider are ignored, so the result is always the enum member's name.
    /// </summary>
    public string ToString(string format, System.IFormatProvider formatProvider)
    {
        return this.GetValue().ToString();
    }

    /// <summary>
    /// For example, Default with true returns true, while No returns false whatever the fallback
    /// is.
    /// </summary>
    public bool ToBoolOrDefault(bool defaultValue)
    {
        if (this._value == ZaltaVex.Licensing.v5.TriBoolValue.Default)
        {
            return defaultValue;
        }

        return this._value == ZaltaVex.Licensing.v5.TriBoolValue.Yes;
    }

    /// <summary>
    /// Goes through Equals, so two Default values are equal, which matches CompareTo returning 0
    /// for them.
    /// </summary>
    public static bool operator ==(LicenseTriBool left, LicenseTriBool right)
    {
        return left.Equals(right);
    }

    public static bool operator <(LicenseTriBool left, LicenseTriBool right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >(LicenseTriBool left, LicenseTriBool right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator !=(LicenseTriBool left, LicenseTriBool right)
    {
        return !left.Equals(right);
    }

    /// <summary>
    /// Throws LicensingException for Default instead of treating it as false. Callers that need a
    /// fallback use ToBoolOrDefault.
    /// </summary>
    public static implicit operator bool(LicenseTriBool value)
    {
        if (!value.HasValue())
        {
            throw new LicensingException(StringLookup.GetString(1159737732));
        }

        return value.GetValue() == ZaltaVex.Licensing.v5.TriBoolValue.Yes;
    }

    public static implicit operator LicenseTriBool(bool value)
    {
        return new LicenseTriBool(value ? ZaltaVex.Licensing.v5.TriBoolValue.Yes : ZaltaVex.Licensing.v5.TriBoolValue.No);
    }

    /// <summary>
    /// Only 1 and 0 map to Yes and No. Any other int, such as -1 or 2, becomes Default rather than
    /// failing.
    /// </summary>
    public static implicit operator LicenseTriBool(int value)
    {
        if (value == 1)
        {
            return new LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue.Yes);
        }

        if (value == 0)
        {
            return new LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue.No);
        }

        return new LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue.Default);
    }

    /// <summary>
    /// Returns the enum's underlying number. Converting back through the int operator gives Yes or
    /// No only when that number is 1 or 0.
    /// </summary>
    public static implicit operator int(LicenseTriBool value)
    {
        return (int)value.GetValue();
    }

    public static implicit operator LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue value)
    {
        return new LicenseTriBool(value);
    }

    public static implicit operator ZaltaVex.Licensing.v5.TriBoolValue(LicenseTriBool value)
    {
        return value.GetValue();
    }

    /// <summary>
    /// Null or empty text gives Default. Otherwise the text is checked against looked-up strings
    /// for Default, then Yes, then No, and the first match wins. Some strings are compared ignoring
    /// case and others exactly. Unmatched text throws InvalidCastException.
    /// </summary>
    public static LicenseTriBool Parse(string text)
    {
        if (text == null || text.Length == 0 || string.Compare(text, StringLookup.GetString(1159737744), true) == 0 || text == StringLookup.GetString(1159773040))
        {
            return new LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue.Default);
        }

        if (string.Compare(text, StringLookup.GetString(1159737766), true) == 0 || string.Compare(text, StringLookup.GetString(1159737784), true) == 0 || text == StringLookup.GetString(1159766264) || text == StringLookup.GetString(1159773215) || text == StringLookup.GetString(1159772818))
        {
            return new LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue.Yes);
        }

        if (string.Compare(text, StringLookup.GetString(1159737779), true) == 0 || string.Compare(text, StringLookup.GetString(1159737796), true) == 0 || text == StringLookup.GetString(1159766119) || text == StringLookup.GetString(1159767917) || text == StringLookup.GetString(1159766508))
        {
            return new LicenseTriBool(ZaltaVex.Licensing.v5.TriBoolValue.No);
        }

        throw new System.InvalidCastException();
    }

    /// <summary>
    /// A null or non-LicenseTriBool argument gives false rather than throwing, unlike CompareTo.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is LicenseTriBool))
        {
            return false;
        }

        LicenseTriBool other = (LicenseTriBool)obj;
        return this._value == other.GetValue();
    }

    /// <summary>
    /// Hashing the enum keeps values that Equals treats as equal in the same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
        return this._value.GetHashCode();
    }
}
