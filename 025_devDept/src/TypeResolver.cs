/*
 * Resolves type names to Type objects and derives assembly names and versions through reflection.
 * ResolveType tries Type.GetType first, then loads or searches assemblies named by the text after
 * the first comma, optionally retrying with a default namespace. GetAssemblyVersion prefers
 * AssemblyFileVersionAttribute, then the file's version resource, then the version in the assembly
 * name.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
internal sealed class TypeResolver
{
	private TypeResolver()
	{
	}
	public static string ShortName(Assembly assembly)
	{
		return ShortName(assembly.FullName);
	}
	/// <summary>
	/// Removes the comma-separated part that contains the lookup marker, cutting from the comma
	/// before it to the next comma: with the marker in the second part, "T, A, B" becomes "T, B".
	/// Returns the input when the marker is absent, and null when no comma precedes it.
	/// </summary>
	public static string ShortName(string fullName)
	{
		int start = fullName.IndexOf(StringLookup.GetString(1159778027));
		if (start == -1)
		{
			return fullName;
		}
		start = fullName.LastIndexOf(',', start);
		if (start == -1)
		{
			return null;
		}
		int end = fullName.IndexOf(',', start + 1);
		if (end == -1)
		{
			return fullName.Substring(0, start);
		}
		return fullName.Substring(0, start) + fullName.Substring(end);
	}
	public static string QualifiedName(Type type)
	{
		return type.FullName + StringLookup.GetString(1159768716) + ShortName(type.Assembly);
	}
	/// <summary>
	/// Failures of the early attempts are swallowed so later strategies can run. If nothing is
	/// found and throwOnError is set, a final Type.GetType call with throwing enabled raises the
	/// error.
	/// </summary>
	public static Type ResolveType(string name, bool throwOnError, string defaultNamespace)
	{
		Type type = null;
		try
		{
			type = Type.GetType(name, false, true);
		}
		catch (Exception)
		{
		}
		if (type == null)
		{
			// A separator from the lookup table is appended unless the namespace already ends with
			// '.'.
			if (defaultNamespace != null && defaultNamespace[defaultNamespace.Length - 1] != '.')
			{
				defaultNamespace += StringLookup.GetString(1159769408);
			}
			int separator = name.IndexOf(',');
			if (separator > -1)
			{
				string typeName = name.Substring(0, separator);
				string assemblyName = name.Substring(separator + 1).Trim();
				Assembly assembly = null;
				try
				{
					assembly = Assembly.Load(assemblyName);
				}
				catch
				{
				}
				if (assembly == null)
				{
					try
					{
						assembly = Assembly.Load(assemblyName);
					}
					catch
					{
					}
				}
				// The third attempt loads the assembly name after a regex rewrite taken from the
				// lookup table.
				if (assembly == null)
				{
					try
					{
						assemblyName = Regex.Replace(assemblyName, StringLookup.GetString(1159737588), StringLookup.GetString(1159775992));
						assembly = Assembly.Load(assemblyName);
					}
					catch
					{
					}
				}
				// A simple name with no further comma is matched case-insensitively against the
				// assemblies already loaded in the current AppDomain.
				if (assembly == null && assemblyName.IndexOf(',') < 0)
				{
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					foreach (Assembly loaded in assemblies)
					{
						if (string.Compare(loaded.GetName().Name, assemblyName, ignoreCase: true) == 0)
						{
							assembly = loaded;
							break;
						}
					}
				}
				if (assembly != null)
				{
					type = assembly.GetType(typeName, throwOnError, ignoreCase: true);
					if (type == null && defaultNamespace != null)
					{
						type = assembly.GetType(defaultNamespace + typeName, throwOnError, ignoreCase: true);
					}
				}
			}
			else
			{
				// Without an assembly part, each loaded assembly is tried in turn, with the plain
				// name first and then with the default namespace; the first match wins.
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly candidate in assemblies)
				{
					type = candidate.GetType(name, throwOnError: false, ignoreCase: true);
					if (type != null)
					{
						break;
					}
					if (defaultNamespace != null)
					{
						type = candidate.GetType(defaultNamespace + name, throwOnError: false, ignoreCase: true);
					}
					if (type != null)
					{
						break;
					}
				}
			}
		}
		if (type == null & throwOnError)
		{
			type = Type.GetType(name, throwOnError: true, ignoreCase: true);
		}
		return type;
	}
	public static Type ResolveType(string name, bool throwOnError)
	{
		return ResolveType(name, throwOnError, null);
	}
	/// <summary>
	/// Without the file-version attribute, falls back to GetFileVersion; any exception there yields
	/// an AssemblyInfo built from an empty Version.
	/// </summary>
	public static AssemblyInfo GetAssemblyVersion(Assembly assembly)
	{
		CallerGuard.ThrowIfNull(assembly, StringLookup.GetString(1159728912));
		if (Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute), inherit: true) is AssemblyFileVersionAttribute assemblyFileVersionAttribute)
		{
			return new AssemblyInfo(assemblyFileVersionAttribute.Version);
		}
		try
		{
			return GetFileVersion(assembly);
		}
		catch
		{
			return new AssemblyInfo(new Version());
		}
	}
	private static AssemblyInfo GetFileVersion(Assembly assembly)
	{
		System.Diagnostics.FileVersionInfo fileVersionInfo = null;
		// The version resource is read only for non-dynamic assemblies whose runtime type name is
		// not the excluded one and whose CodeBase starts with the four-character prefix from the
		// lookup table. Every other case uses the assembly name's version.
		if (!(assembly is System.Reflection.Emit.AssemblyBuilder) && assembly.GetType().Name != StringLookup.GetString(1159734768) && string.Compare(StringLookup.GetString(1159739514), 0, assembly.CodeBase, 0, 4, ignoreCase: true, CultureInfo.InvariantCulture) == 0)
		{
			fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(new Uri(assembly.CodeBase).LocalPath);
			if (fileVersionInfo != null)
			{
				return new AssemblyInfo(fileVersionInfo.FileVersion);
			}
		}
		return new AssemblyInfo(assembly.GetName().Version.ToString());
	}
}
