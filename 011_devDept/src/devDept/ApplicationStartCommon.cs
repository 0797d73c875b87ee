/*
 * Supplies the referenced-assembly list for an assembly, and enlarges it only for the assembly
 * that holds this class. In that case, names from a '|'-separated resource string come first. Each
 * real reference follows unless its full name is already listed, and every entry is rebuilt as an
 * AssemblyName.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace devDept;

internal static class ApplicationStartCommon
{
	private static readonly Assembly ownAssembly = typeof(ApplicationStartCommon).Assembly;

	internal static AssemblyName[] GetReferencedAssemblies(Assembly assembly)
	{
		AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
		if (assembly != ownAssembly)
		{
			return referencedAssemblies;
		}
		// Extra entries are not checked against each other for repeats; only the real references
		// are filtered against the growing list.
		string[] extraNames = StringResources.GetString(922952616).Split('|');
		List<string> fullNames = new List<string>(referencedAssemblies.Length + extraNames.Length);
		string[] extras = extraNames;
		foreach (string item in extras)
		{
			fullNames.Add(item);
		}
		AssemblyName[] references = referencedAssemblies;
		foreach (AssemblyName assemblyName in references)
		{
			string fullName = assemblyName.FullName;
			if (!fullNames.Contains(fullName))
			{
				fullNames.Add(fullName);
			}
		}
		int count = fullNames.Count;
		checked
		{
			AssemblyName[] assemblyNames = new AssemblyName[count - 1 + 1];
			int index = 0;
			int nameCount = fullNames.Count;
			while (index != nameCount)
			{
				assemblyNames[index] = new AssemblyName(fullNames[index]);
				index++;
			}
			return assemblyNames;
		}
	}
}
