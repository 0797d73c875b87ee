/*
 * Parses a comma-separated assembly display string into a name, a version, a culture and a public
 * key token, lets callers change each one, and turns the values back into a
 * System.Reflection.AssemblyName or a display string. The constructor does all of the parsing.
 * ToAssemblyName and ToDisplayName read the current values through the getters, so changes made
 * with the setters after construction appear in both.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;

sealed class AssemblyReference
{
    #region Instance Data Members

    private string name;
    private Version version;
    private string culture;
    private string publicKeyToken;

    #endregion

    public AssemblyReference(string assemblyName)
    {
        ArgumentGuard.NotNull(assemblyName, "The assemblyName should not be null.");

        string[] parts = assemblyName.Split(',');
        foreach (string part in parts)
        {
            int index = part.IndexOf('=');
            if (index == -1)
            {
                this.name = part.Trim();
                continue;
            }

            string token = part.Substring(0, index).ToLower(CultureInfo.InvariantCulture).Trim();
            switch (token)
            {
                case "version":
                    this.version = new Version(part.Substring(index + 1).Trim());
                    continue;
                case "culture":
                    this.culture = part.Substring(index + 1).Trim();
                    continue;
                case "publickeytoken":
                    this.publicKeyToken = part.Substring(index + 1).Trim();
                    continue;
                default:
                    throw new NotSupportedException();
            }
        }
    }

    #region GetName()

    public string GetName()
    {
        return this.name;
    }

    #endregion

    #region SetName(value)

    public void SetName(string value)
    {
        this.name = value;
    }

    #endregion

    #region GetVersion()

    public Version GetVersion()
    {
        return this.version;
    }

    #endregion

    #region SetVersion(value)

    public void SetVersion(Version value)
    {
        this.version = value;
    }

    #endregion

    #region GetCulture()

    public string GetCulture()
    {
        return this.culture;
    }

    #endregion

    #region SetCulture(value)

    public void SetCulture(string value)
    {
        this.culture = value;
    }

    #endregion

    #region GetPublicKeyToken()

    public string GetPublicKeyToken()
    {
        return this.publicKeyToken;
    }

    #endregion

    #region SetPublicKeyToken(value)

    public void SetPublicKeyToken(string value)
    {
        this.publicKeyToken = value;
    }

    #endregion

    #region ToAssemblyName()

    /// <summary>
    /// A null or empty culture leaves CultureInfo unset. The word "neutral", in any letter case,
    /// maps to the invariant culture, and any other name is passed to new CultureInfo.
    /// </summary>
    public AssemblyName ToAssemblyName()
    {
        AssemblyName an = new AssemblyName();
        an.Name = this.GetName();
        an.Version = this.GetVersion();
        if (this.GetCulture() != null && this.GetCulture() != "")
        {
            an.CultureInfo = string.Equals(this.GetCulture(), "neutral", StringComparison.OrdinalIgnoreCase)
                ? CultureInfo.InvariantCulture
                : new CultureInfo(this.GetCulture());
        }
        if (this.GetPublicKeyToken() != null && !string.Equals(this.GetPublicKeyToken(), "null", StringComparison.OrdinalIgnoreCase))
        {
            // A token that is null, or the word "null" in any letter case, leaves the key token
            // unset. Otherwise each two hex characters become one byte: characters 0 and 1 fill
            // byte 0, characters 2 and 3 fill byte 1, and so on, into an eight-byte array.
            byte[] tokenBytes = new byte[8];
            for (int i = 0; i < this.GetPublicKeyToken().Length; i += 2)
            {
                var tokenByte = (byte)Convert.ToInt32(this.GetPublicKeyToken().Substring(i, 2), 16);
                tokenBytes[i >> 1] = tokenByte;
            }
            an.SetPublicKeyToken(tokenBytes);
        }
        return an;
    }

    #endregion

    #region ToDisplayName()

    public string ToDisplayName()
    {
        StringBuilder displayName = new StringBuilder();
        if (this.GetName() != null)
        {
            displayName.Append(this.GetName());
            if (this.GetVersion() != null && this.GetCulture() != null && this.GetPublicKeyToken() != null)
            {
                displayName.Append(",");
                if (this.GetVersion() != null)
                {
                    displayName.Append("version=");
                    displayName.Append(this.GetVersion().ToString());
                }
                displayName.Append(",");
                if (this.GetCulture() != null)
                {
                    displayName.Append("culture=");
                    displayName.Append(this.GetCulture());
                }
                displayName.Append(",");
                if (this.GetPublicKeyToken() != null)
                {
                    displayName.Append("PublicKeyToken=");
                    displayName.Append(this.GetPublicKeyToken());
                }
            }
        }
        return displayName.ToString();
    }

    #endregion
}
