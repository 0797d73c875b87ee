using System;
using System.Collections.Generic;
using System.Reflection;

namespace devDept;

internal static class ApplicationStartCommon
{
	private static readonly Assembly ownAssembly = typeof(ApplicationStartCommon).Assembly;

	/// <summary>
	/// Other assemblies get their references unchanged. For this assembly, the names from the
	/// resource list come first, in order, and referenced names are appended only when their full
	/// name is not already listed.
	/// </summary>
	internal static AssemblyName[] GetReferencedAssemblies(Assembly assembly)
	{
		AssemblyName[] referencedAssemblies = assembly.GetReferencedAssemblies();
		if (assembly != ownAssembly)
		{
			return referencedAssemblies;
		}
		string[] array = StringResources.GetString(922952616).Split('|');
		List<string> list = new List<string>(referencedAssemblies.Length + array.Length);
		string[] array2 = array;
		foreach (string item in array2)
		{
			list.Add(item);
		}
		AssemblyName[] array3 = referencedAssemblies;
		foreach (AssemblyName assemblyName in array3)
		{
			string fullName = assemblyName.FullName;
			if (!list.Contains(fullName))
			{
				list.Add(fullName);
			}
		}
		int count = list.Count;
		checked
		{
			AssemblyName[] array4 = new AssemblyName[count - 1 + 1];
			int num = 0;
			int count2 = list.Count;
			while (num != count2)
			{
				array4[num] = new AssemblyName(list[num]);
				num++;
			}
			return array4;
		}
	}
}
