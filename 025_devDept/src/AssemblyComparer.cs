/*
 * Orders assemblies for sorting: nulls first, then by simple name, then version, then presence of
 * a key pair, then code base.
 */
using System;
using System.Collections;
using System.Reflection;

internal sealed class AssemblyComparer : IComparer
{
	public AssemblyComparer()
	{
	}

	public int Compare(object x, object y)
	{
		if (x == null)
		{
			if (y != null)
			{
				return -1;
			}
			return 0;
		}
		else
		{
			if (y == null)
			{
				return 1;
			}
			// The same reference compares equal before any name is read.
			if (x == y)
			{
				return 0;
			}
			Assembly assembly = x as Assembly;
			Assembly assembly2 = y as Assembly;
			AssemblyName name = assembly.GetName();
			AssemblyName name2 = assembly2.GetName();
			int result = name.Name.CompareTo(name2.Name);
			if (result != 0)
			{
				return result;
			}
			result = name.Version.CompareTo(name2.Version);
			if (result != 0)
			{
				return result;
			}
			// A missing key pair sorts before a present one. When both are present they are not
			// compared further, and the code base decides.
			if (name.KeyPair == null && name2.KeyPair != null)
			{
				return -1;
			}
			if (name.KeyPair != null && name2.KeyPair == null)
			{
				return 1;
			}
			string codeBase = name.CodeBase;
			string codeBase2 = name2.CodeBase;
			// A null code base sorts before a non-null one, and two nulls are equal.
			if (codeBase == null)
			{
				if (codeBase2 != null)
				{
					return -1;
				}
				return 0;
			}
			else
			{
				if (codeBase2 == null)
				{
					return 1;
				}
				return codeBase.CompareTo(codeBase2);
			}
		}
	}
}
