using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class AssemblyNameParser
{
	private string simpleName;
	private Version version;
	private string culture;
	private string publicKey;

	public AssemblyNameParser(string a)
	{
		CallerGuard.ThrowIfNull((object)a, "assemblyReference");
		int separator;
		string key;
		// A part without '=' is taken as the simple name. If several such parts appear, the last
		// one wins.
		foreach (string part in a.Split(','))
		{
			separator = part.IndexOf('=');
			if (separator == -1)
			{
				simpleName = part.Trim();
			}
			else
			{
				// Keys are compared case-insensitively, and any key other than version, culture or
				// publickeytoken throws NotSupportedException.
				key = part.Substring(0, separator).ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
				switch (key)
				{
					case "version":
						version = new Version(part.Substring(separator + 1).Trim());
						break;
					case "culture":
						culture = part.Substring(separator + 1).Trim();
						break;
					case "publickeytoken":
						publicKey = part.Substring(separator + 1).Trim();
						break;
					default:
						throw new System.NotSupportedException();
				}
			}
		}
	}

	public string GetSimpleName()
	{
		return simpleName;
	}

	public void SetSimpleName(string a)
	{
		simpleName = a;
	}

	public Version GetVersion()
	{
		return version;
	}

	public void SetVersion(Version a)
	{
		version = a;
	}

	public string GetCulture()
	{
		return culture;
	}

	public void SetCulture(string a)
	{
		culture = a;
	}

	public string GetPublicKey()
	{
		return publicKey;
	}

	public void SetPublicKey(string a)
	{
		publicKey = a;
	}

	public System.Reflection.AssemblyName ToAssemblyName()
	{
		System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
		assemblyName.Name = GetSimpleName();
		assemblyName.Version = GetVersion();
		// A culture of "neutral" is left unset, so the name stays culture-invariant.
		if (GetCulture() != null && GetCulture() != "neutral")
		{
			assemblyName.CultureInfo = new System.Globalization.CultureInfo(GetCulture());
		}
		if (GetPublicKey() != null && GetPublicKey() != "null")
		{
			// The token buffer is fixed at 8 bytes, which means 16 hex characters. A longer string
			// overruns the buffer, and an odd length fails in Substring.
			byte[] token = new byte[8];
			for (int i = 0; i < GetPublicKey().Length; i += 2)
			{
				byte value = (byte) System.Convert.ToInt32(GetPublicKey().Substring(i, 2), 16);
				token[i >> 1] = value;
			}
			assemblyName.SetPublicKeyToken(token);
		}
		return assemblyName;
	}

	public string Format()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (simpleName != null)
		{
			builder.Append(simpleName);
			// The qualifiers are written only when all three are present. In any other case the
			// result is just the simple name.
			if (version != (Version) null && culture != null && publicKey != null)
			{
				builder.Append(", ");
				if (version != (Version) null)
				{
					builder.Append("Version=");
					builder.Append(version.ToString());
				}
				builder.Append(", ");
				if (culture != null)
				{
					builder.Append("Culture=");
					builder.Append(culture);
				}
				builder.Append(", ");
				if (publicKey != null)
				{
					builder.Append("PublicKeyToken=");
					builder.Append(publicKey);
				}
			}
		}
		return builder.ToString();
	}
}
