using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal sealed class ResourceUriHandler : IWebLink
{
	public ResourceUriHandler()
	{
	}

	[SpecialName]
	public string GetAddress()
	{
		return StringLookup.GetString(1159762790);
	}

	[SpecialName]
	public bool IsEnabled()
	{
		return true;
	}

	public bool Accepts(Uri uri)
	{
		if (uri == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159762811));
		}
		return true;
	}

	public Stream OpenResourceStream(Uri uri)
	{
		if (uri == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159762830));
		}
		Assembly assembly = null;
		// If Assembly.Load fails, the search falls back to assemblies already loaded, matching the
		// host without regard to case. Any failure in that search returns null.
		try
		{
			assembly = Assembly.Load(uri.Host);
			if (assembly == null)
			{
				return null;
			}
		}
		catch
		{
			try
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 0; i < assemblies.Length; i++)
				{
					Assembly candidate = assemblies[i];
					if (string.Compare(uri.Host, candidate.GetName().Name, true) == 0)
					{
						assembly = candidate;
						break;
					}
				}
				if (assembly == null)
				{
					return null;
				}
			}
			catch
			{
				return null;
			}
		}
		// Skips leading slashes and backslashes, then turns path separators into dots to form a
		// manifest resource name. Example: "/Img/a.png" becomes "Img.a.png".
		int start = 0;
		while (uri.PathAndQuery.Length > start && (uri.PathAndQuery[start] == '/' || uri.PathAndQuery[start] == '\\'))
		{
			start++;
		}
		string resourceName = uri.PathAndQuery.Substring(start);
		resourceName = resourceName.Replace('/', '.');
		resourceName = resourceName.Replace('\\', '.');
		Stream manifestResourceStream = assembly.GetManifestResourceStream(resourceName);
		if (manifestResourceStream != null)
		{
			return manifestResourceStream;
		}
		// If the exact name is missing, the first resource whose name ends with resourceName,
		// ignoring case, is returned.
		foreach (string candidateName in ResourceFinder.yaz(assembly))
		{
			if (candidateName.Length >= resourceName.Length && string.Compare(candidateName, candidateName.Length - resourceName.Length, resourceName, 0, resourceName.Length, true) == 0)
			{
				return assembly.GetManifestResourceStream(candidateName);
			}
		}
		return null;
	}
}
