/// <summary>
/// Resolves a URI to an in-memory stream of bytes taken from the effective license of a
/// LicenseValidator. The host, compared case-insensitively with two table strings, selects either
/// the license's usage records or its license file's resources. The local path, with leading
/// slashes and backslashes removed, is the lookup key. Null is returned when no validator or
/// license exists, the host matches neither, or no data is found.
/// </summary>
internal sealed class ProjectResourceHandler : IUriValidator
{
	public ProjectResourceHandler()
    {
    }

	[System.Runtime.CompilerServices.SpecialName]
	public string GetFileName()
	{
		return StringTable.Get(-908920099);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsValid()
	{
		return true;
	}

	public bool IsAccessible(System.Uri uri)
	{
		ArgumentGuard.NotNull(uri, StringTable.Get(-908920110));
		return true;
	}

	public System.IO.Stream OpenStream(System.Uri uri, LicenseValidator validator)
	{
		ArgumentGuard.NotNull(uri, StringTable.Get(-908920110));
		if (validator == null)
		{
			validator = LicenseValidator.GetCurrent();
		}

		if (validator == null || validator.GetEffectiveLicense() == null)
		{
			return null;
		}

		ProductLicense license = validator.GetEffectiveLicense();
		int start = 0;
		// For example, a local path "/\a/b" starts at index 2 and becomes "a/b"; a path made only
		// of separators becomes empty.
		while (uri.LocalPath.Length > start && (uri.LocalPath[start] == '/' || uri.LocalPath[start] == '\\'))
		{
			start++;
		}

		string path = uri.LocalPath.Substring(start);
		byte[] data;
		if (string.Compare(uri.Host, StringTable.Get(-908920124), true) == 0)
		{
			data = license.GetUsageRecords().GetData(path);
		}
		else
		{
			if (license.GetLicenseFile() == null || string.Compare(uri.Host, StringTable.Get(-908920518), true) != 0)
			{
				return null;
			}

			data = license.GetLicenseFile().GetResources().GetData(path);
		}

		if (data != null)
		{
			return new System.IO.MemoryStream(data);
		}

		return null;
	}

	/// <summary>
	/// Uses the caching provider's current session; if that is null, the other overload falls back
	/// to LicenseValidator.GetCurrent.
	/// </summary>
	public System.IO.Stream OpenStream(System.Uri uri)
	{
		return OpenStream(uri, CachingLicenseProvider.GetCurrentSession());
	}
}
