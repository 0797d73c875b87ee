/*
 * Returns the names of the assemblies that an assembly references; any other assembly gets the
 * runtime list as is. For the assembly holding this class, names from a '|'-separated resource
 * string come first. Each runtime reference whose full name is not already listed follows, and all
 * are rebuilt as AssemblyName objects.
 */
using System.Collections.Generic;
using System.Reflection;

internal static class ReferencedAssemblies
{
	private static readonly Assembly thisAssembly;

	static ReferencedAssemblies()
	{
		thisAssembly = typeof(ReferencedAssemblies).Assembly;
	}

	internal static AssemblyName[] GetReferencedAssemblyNames(Assembly assembly)
	{
		var referencedAssemblies = assembly.GetReferencedAssemblies();
		if ((object)assembly != (object)thisAssembly)
		{
			return referencedAssemblies;
		}

		var additionalNames = ResourceStrings.GetString(-532726).Split('|');
		var names = new List<string>(referencedAssemblies.Length + additionalNames.Length);
		foreach (var name in additionalNames)
		{
			names.Add(name);
		}

		foreach (var referencedAssembly in referencedAssemblies)
		{
			var fullName = referencedAssembly.FullName;
			if (!names.Contains(fullName))
			{
				names.Add(fullName);
			}
		}

		var count = names.Count;
		var result = new AssemblyName[count];
		for (int i = 0; i != count; i++)
		{
			result[i] = new AssemblyName(names[i]);
		}
		return result;
	}
}
