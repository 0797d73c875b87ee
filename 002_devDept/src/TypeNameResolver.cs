/*
 * Resolves type names to Type objects and formats assembly names without their version.
 * ResolveType tries the framework lookup first, then loads or finds a named assembly, or searches
 * every loaded assembly, each time optionally retrying under a default namespace.
 * GetAssemblyVersion prefers the file-version attribute, then the file's version info, then the
 * assembly name's version, and finally a zero version.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

internal sealed class TypeNameResolver
{
	private TypeNameResolver()
	{
	}

	public static string ToSimpleName(Assembly assembly)
	{
		return ToSimpleName(assembly.FullName);
	}

	/// <summary>
	/// Removes the Version part together with its comma: "Lib, Version=x, Culture=neutral" becomes
	/// "Lib, Culture=neutral". A name without Version= comes back unchanged, and null is returned
	/// when no comma comes before it.
	/// </summary>
	public static string ToSimpleName(string fullName)
	{
		int index = fullName.IndexOf("Version=");
		if (index == -1)
		{
			return fullName;
		}
		index = fullName.LastIndexOf(',', index);
		if (index == -1)
		{
			return null;
		}
		int next = fullName.IndexOf(',', index + 1);
		if (next == -1)
		{
			return fullName.Substring(0, index);
		}
		return fullName.Substring(0, index) + fullName.Substring(next);
	}

	public static string GetQualifiedName(Type type)
	{
		return type.FullName + ", " + ToSimpleName(type.Assembly);
	}

	/// <summary>
	/// All lookups ignore case and exceptions from the first lookup are swallowed. A comma splits
	/// the name, so "A.B, Lib" looks for A.B in Lib. If every search fails and throwOnError is set,
	/// a last Type.GetType call throws the framework's own exception.
	/// </summary>
	public static Type ResolveType(string typeName, bool throwOnError, string defaultNamespace)
	{
		Type type = null;
		try
		{
			type = Type.GetType(typeName, throwOnError: false, ignoreCase: true);
		}
		catch (Exception)
		{
		}
		if (type == null)
		{
			// Accepts the namespace with or without its final dot: "My.Ns" and "My.Ns." both
			// become "My.Ns.".
			if (defaultNamespace != null && defaultNamespace[defaultNamespace.Length - 1] != '.')
			{
				defaultNamespace += ".";
			}
			int index = typeName.IndexOf(',');
			Assembly assembly;
			if (index > -1)
			{
				string shortName = typeName.Substring(0, index);
				string assemblyName = typeName.Substring(index + 1).Trim();
				assembly = null;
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
				if (assembly == null)
				{
					try
					{
						assemblyName = Regex.Replace(assemblyName, ",.*? ", ", ");
						assembly = Assembly.Load(assemblyName);
					}
					catch
					{
					}
				}
				// Only a bare simple name is compared, without regard to case, against assemblies
				// that are already loaded.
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
					type = assembly.GetType(shortName, throwOnError, true);
					if (type == null && defaultNamespace != null)
					{
						type = assembly.GetType(defaultNamespace + shortName, throwOnError, true);
					}
				}
			}
			else
			{
				// Without an assembly name, loaded assemblies are tried in turn and the first
				// match wins; in each one the plain name is checked before the namespaced name.
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly loaded in assemblies)
				{
					type = loaded.GetType(typeName, throwOnError: false, ignoreCase: true);
					if (type != null)
					{
						break;
					}
					if (defaultNamespace != null)
					{
						type = loaded.GetType(defaultNamespace + typeName, throwOnError: false, ignoreCase: true);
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
			type = Type.GetType(typeName, throwOnError: true, ignoreCase: true);
		}
		return type;
	}

	public static Type ResolveType(string typeName, bool throwOnError)
	{
		return ResolveType(typeName, throwOnError, null);
	}

	public static RuntimeVersion GetAssemblyVersion(Assembly assembly)
	{
		ArgumentGuard.vlq(assembly, "assembly");
		AssemblyFileVersionAttribute assemblyFileVersionAttribute = Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute), inherit: true) as AssemblyFileVersionAttribute;
		if (assemblyFileVersionAttribute == null)
		{
			try
			{
				return ReadFileVersion(assembly);
			}
			catch
			{
			}
		}
		else
		{
			return new RuntimeVersion(assemblyFileVersionAttribute.Version);
		}
		return new RuntimeVersion(new System.Version());
	}

	/// <summary>
	/// The builder checks come first, so &amp;&amp; stops before CodeBase is read for those
	/// assemblies. Only "file", the first four characters, is compared. Exceptions thrown here are
	/// caught by GetAssemblyVersion, which then returns a zero version.
	/// </summary>
	private static RuntimeVersion ReadFileVersion(Assembly assembly)
	{
		FileVersionInfo fileVersionInfo = null;
		if (!(assembly is System.Reflection.Emit.AssemblyBuilder) && assembly.GetType().Name != "InMemoryAssemblyBuilder" && string.Compare("file:///", 0, assembly.CodeBase, 0, 4, ignoreCase: true, System.Globalization.CultureInfo.InvariantCulture) == 0)
		{
			fileVersionInfo = FileVersionInfo.GetVersionInfo(new Uri(assembly.CodeBase).LocalPath);
			if (fileVersionInfo != null)
			{
				return new RuntimeVersion(fileVersionInfo.FileVersion);
			}
		}
		return new RuntimeVersion(assembly.GetName().Version.ToString());
	}
}
