using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

internal static class AssemblyInfoHelper
{
	private static readonly System.Reflection.Assembly ownAssembly;

	static AssemblyInfoHelper()
	{
		ownAssembly = typeof(AssemblyInfoHelper).Assembly;
	}

	/// <summary>
	/// Manifest resource names are returned as is for other assemblies. For this helper's own
	/// assembly the '|'-separated extra names are appended after the real ones, with no duplicate
	/// check.
	/// </summary>
	private static string[] MergeResourceNames(System.Reflection.Assembly assembly)
	{
		var isOwnAssembly = assembly == ownAssembly;
		var names = assembly.GetManifestResourceNames();
		if (!isOwnAssembly)
		{
			return names;
		}
		string[] extraNames;
		int realCount;
		int extraCount;
		{
			var splitNames = ResourceStrings.GetString(984958252 /*0x3ae85ccc*/).Split('|');
			extraNames = splitNames;
			realCount = names.Length;
			extraCount = extraNames.Length;
			// Growing in place keeps the real names at indexes 0..realCount-1. With 3 real and 2 extra
			// names, the new length is 5 and the extras land at 3 and 4.
			Array.Resize(ref names, realCount + extraCount);
		}
		for (var i = 0; i != extraCount; i++)
		{
			names[realCount + i] = extraNames[i];
		}
		return names;
	}

	internal static string[] GetResourceNames(System.Reflection.Assembly assembly)
	{
		return MergeResourceNames(assembly);
	}

	/// <summary>
	/// Only the assembly that holds this helper gets extra names; any other assembly's references
	/// come back unchanged. The extra names go first and keep their order. A real reference is
	/// appended only if its full name is not already in the list, so a name in both places appears
	/// once, in the extra name's slot.
	/// </summary>
	internal static System.Reflection.AssemblyName[] GetReferencedAssemblyNames(System.Reflection.Assembly assembly)
	{
		var isOwnAssembly = assembly == ownAssembly;
		var referencedAssemblies = assembly.GetReferencedAssemblies();
		if (!isOwnAssembly)
		{
			return referencedAssemblies;
		}
		var extraNames = ResourceStrings.GetString(984958241 /*0x3ae85c9f*/).Split('|');
		var fullNames = new List<string>(referencedAssemblies.Length + extraNames.Length);
		var extras = extraNames;
		foreach (var item in extras)
		{
			fullNames.Add(item);
		}
		var references = referencedAssemblies;
		foreach (var assemblyName in references)
		{
			var fullName = assemblyName.FullName;
			// List.Contains compares whole strings, ordinally, so a full name that differs only in
			// case or spacing still counts as new.
			if (!fullNames.Contains(fullName))
			{
				fullNames.Add(fullName);
			}
		}
		var count = fullNames.Count;
		var assemblyNames = new System.Reflection.AssemblyName[count];
		for (var j = 0; j != count; j++)
		{
			// Each entry is parsed back into an AssemblyName; an extra name that is not a valid
			// display name throws here.
			assemblyNames[j] = new System.Reflection.AssemblyName(fullNames[j]);
		}
		return assemblyNames;
	}
}
