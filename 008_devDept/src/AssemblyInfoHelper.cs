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
		var flag = assembly == ownAssembly;
		var array = assembly.GetManifestResourceNames();
		if (!flag)
		{
			return array;
		}
		string[] array2;
		int num;
		int num2;
		{
			var array3 = ResourceStrings.GetString(984958252 /*0x3ae85ccc*/).Split('|');
			array2 = array3;
			num = array.Length;
			num2 = array2.Length;
			// Growing in place keeps the real names at indexes 0..num-1. With 3 real and 2 extra
			// names, the new length is 5 and the extras land at 3 and 4.
			Array.Resize(ref array, num + num2);
		}
		for (var i = 0; i != num2; i++)
		{
			array[num + i] = array2[i];
		}
		return array;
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
		var flag = assembly == ownAssembly;
		var referencedAssemblies = assembly.GetReferencedAssemblies();
		if (!flag)
		{
			return referencedAssemblies;
		}
		var array = ResourceStrings.GetString(984958241 /*0x3ae85c9f*/).Split('|');
		var list = new List<string>(referencedAssemblies.Length + array.Length);
		var array2 = array;
		foreach (var item in array2)
		{
			list.Add(item);
		}
		var array3 = referencedAssemblies;
		foreach (var assemblyName in array3)
		{
			var fullName = assemblyName.FullName;
			// List.Contains compares whole strings, ordinally, so a full name that differs only in
			// case or spacing still counts as new.
			if (!list.Contains(fullName))
			{
				list.Add(fullName);
			}
		}
		var count = list.Count;
		var array4 = new System.Reflection.AssemblyName[count];
		for (var j = 0; j != count; j++)
		{
			// Each entry is parsed back into an AssemblyName; an extra name that is not a valid
			// display name throws here.
			array4[j] = new System.Reflection.AssemblyName(list[j]);
		}
		return array4;
	}
}
