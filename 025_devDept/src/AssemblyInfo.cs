using System;
using System.Text;
sealed class AssemblyInfo : IFormattable, System.IComparable {
	public AssemblyInfo(string version) {
		Parse(version);
	}
	public AssemblyInfo(System.Version version) {
		major = version.Major;
		minor = version.Minor;
		build = version.Build;
		revision = version.Revision;
		platformName = GetPlatformNameForBuild(build);
	}
	public int GetMajor() {
		return major;
	}
	public void SetMajor(int value) {
		major = value;
	}
	public int GetMinor() {
		return minor;
	}
	public void SetMinor(int value) {
		minor = value;
	}
	public int GetBuild() {
		return build;
	}
	public void SetBuild(int value) {
		build = value;
	}
	public int GetRevision() {
		return revision;
	}
	public void SetRevision(int value) {
		revision = value;
	}
	public string GetPlatformName() {
		return platformName;
	}
	public string GetExtraInfo() {
		return extraInfo;
	}
	public void SetExtraInfo(string value) {
		extraInfo = value;
	}
	public string GetRawVersion() {
		return rawVersion;
	}
	public void SetRawVersion(string value) {
		Parse(value);
	}
	public void Parse(string version) {
		major = -1;
		minor = -1;
		build = -1;
		revision = -1;
		platformName = null;
		extraInfo = null;
		rawVersion = version;
		if (version != null && version.Length > 0) {
			string[] parts = version.Split(new char[]{'.', ' ', '\t'});
			try {
				for (int index = 0; index < parts.Length; index++) {
					string part = parts[index].Trim();
					if (part.Length != 0) {
						if (major == -1) {
							major = SecurityConfig.ParseInt(part);
						} else if (minor == -1) {
							minor = SecurityConfig.ParseInt(part);
						} else {
							if (part.Length > 0 && (part[0] == 'R' || part[0] == 'r')) {
								if (part.Length == 1) {
									index++;
									for (; index < parts.Length; index++) {
										part = parts[index].Trim();
										if (part.Length != 0) {
											break;
										}
									}
									if (part.Length > 0) {
										revision = SecurityConfig.ParseInt(part);
									}
								} else {
									revision = SecurityConfig.ParseInt(part.Substring(1));
								}
								continue;
							}
							if (build == -1) {
								build = SecurityConfig.ParseInt(part);
								platformName = GetPlatformNameForBuild(build);
							} else if (revision == -1) {
								revision = SecurityConfig.ParseInt(part);
							} else {
								if (extraInfo != null) {
									extraInfo += StringLookup.GetString(1159766025);
								}
								extraInfo += part;
							}
						}
					}
				}
			} catch (System.Exception e) {
				throw new LicensingException(StringLookup.GetString(1159777559), e, new object[]{version});
			}
		}
	}
	static string GetPlatformNameForBuild(int buildNumber) {
		switch (buildNumber) {
		case 1000:
		case 3300:
			{
				return StringLookup.GetString(1159777595);
			}
		case 1100:
		case 5000:
			{
				return StringLookup.GetString(1159777613);
			}
		case 2000:
		case 3600:
		case 50727:
			{
				return StringLookup.GetString(1159777607);
			}
		case 3000:
		case 4506:
		case 6920:
			{
				return StringLookup.GetString(1159777625);
			}
		case 3500:
		case 21022:
		case 30729:
			{
				return StringLookup.GetString(1159777619);
			}
		case 4000:
		case 30319:
			{
				return StringLookup.GetString(1159777637);
			}
		default:
			{
				return null;
			}
		}
	}
	public override string ToString() {
		return ToString(null, null);
	}
	public string ToFormattedString(string format) {
		return ToString(format, null);
	}
	public string ToString(string format, System.IFormatProvider provider) {
		StringBuilder builder = new StringBuilder(16);
		if (format == null) {
			format = StringLookup.GetString(1159777663);
		}
		for (int index = 0; index < format.Length; index++) {
			char symbol = format[index];
			switch (symbol) {
			case 'M':
				{
					builder.Append(System.Math.Max(major, 0));
					break;
				}
			case 'm':
				{
					builder.Append(System.Math.Max(minor, 0));
					break;
				}
			case 'b':
				{
					builder.Append(System.Math.Max(build, 0));
					break;
				}
			case 'r':
				{
					builder.Append(System.Math.Max(revision, 0));
					break;
				}
			case 'x':
				{
					builder.Append(extraInfo);
					break;
				}
			case 'f':
				{
					builder.Append(platformName);
					break;
				}
			case 'v':
				{
					builder.Append(rawVersion);
					break;
				}
			case 'p':
				{
					AppendPadded(builder, major);
					builder.Append('.');
					AppendPadded(builder, minor);
					builder.Append('.');
					AppendPadded(builder, build);
					builder.Append('.');
					AppendPadded(builder, revision);
					if (extraInfo == null) {
						break;
					}
					builder.Append(' ');
					builder.Append(extraInfo);
					break;
				}
			case 'd':
				{
					if (major >= 0) {
						builder.Append(major);
						if (minor >= 0) {
							builder.Append('.');
							builder.Append(minor);
							if (platformName != null || build < 0) {
								if (revision >= 0) {
									builder.Append(StringLookup.GetString(1159777655));
									builder.Append(revision);
								}
							} else if (build >= 0) {
								builder.Append('.');
								builder.Append(build);
								if (revision >= 0) {
									builder.Append('.');
									builder.Append(revision);
								}
							}
						}
					}
					if (extraInfo == null) {
						break;
					}
					builder.Append(' ');
					builder.Append(extraInfo);
					break;
				}
			case '\\':
				{
					if (index + 1 < format.Length) {
						builder.Append(format[index + 1]);
					}
					index++;
					break;
				}
			default:
				{
					builder.Append(symbol);
					break;
				}
			}
		}
		return builder.ToString();
	}
	static void AppendPadded(StringBuilder builder, int value) {
		if (value >= 0) {
			string text = StringLookup.GetString(1159777672);
			text += value.ToString();
			builder.Append(text, text.Length - 8, 8);
		} else {
			builder.Append(StringLookup.GetString(1159777695));
		}
	}
	public int CompareToVersion(AssemblyInfo other) {
		return this.CompareTo(other);
	}
	public int CompareToSystemVersion(System.Version other) {
		return this.CompareTo(other);
	}
	public int CompareTo(object obj) {
		if (obj == null) {
			return 1;
		}
		AssemblyInfo other = obj as AssemblyInfo;
		if (other == null) {
			if (obj is string) {
				try {
					other = new AssemblyInfo(obj as string);
				} catch {
					return 1;
				}
			} else if (obj is System.Version) {
				try {
					other = new AssemblyInfo((System.Version)obj);
				} catch {
					return 1;
				}
			}
			if (other == null) {
				return 1;
			}
		}
		int result = GetMajor().CompareTo(other.GetMajor());
		if (result != 0) {
			return result;
		}
		result = GetMinor().CompareTo(other.GetMinor());
		if (result != 0) {
			return result;
		}
		result = GetBuild().CompareTo(other.GetBuild());
		if (result != 0) {
			return result;
		}
		result = GetRevision().CompareTo(other.GetRevision());
		if (result != 0) {
			return result;
		}
		if (GetExtraInfo() == null) {
			if (other.GetExtraInfo() != null) {
				return -1;
			}
			return 0;
		}
		return GetExtraInfo().CompareTo(other.GetExtraInfo());
	}
	public System.Version ToSystemVersion() {
		return new System.Version(rawVersion);
	}
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] int major;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] int minor;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] int build;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] int revision;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] string platformName;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] string extraInfo;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] string rawVersion;
}
