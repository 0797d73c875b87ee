using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Graphics;

internal sealed class AssemblyComparer : System.Collections.IComparer
{
    public AssemblyComparer()
    {
    }

    /// <summary>
    /// Nulls sort first. After that the order is by name, then version, then assemblies without a
    /// key pair before those with one, then code base with a missing code base first. Both
    /// arguments must be Assembly, or GetName throws.
    /// </summary>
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
        if (y == null)
        {
            return 1;
        }
        if (x == y)
        {
            return 0;
        }
        System.Reflection.AssemblyName otherName;
        int result;
        System.Reflection.AssemblyName name;
        string codeBase, otherCodeBase;
        System.Reflection.Assembly assembly = x as System.Reflection.Assembly;
        System.Reflection.Assembly otherAssembly = y as System.Reflection.Assembly;
        name = assembly.GetName();
        otherName = otherAssembly.GetName();
        result = name.Name.CompareTo(otherName.Name);
        if (result != 0)
        {
            return result;
        }
        result = name.Version.CompareTo(otherName.Version);
        if (result != 0)
        {
            return result;
        }
        if (name.KeyPair == null && otherName.KeyPair != null)
        {
            return -1;
        }
        if (name.KeyPair != null && otherName.KeyPair == null)
        {
            return 1;
        }
        codeBase = name.CodeBase;
        otherCodeBase = otherName.CodeBase;
        if (codeBase == null)
        {
            if (otherCodeBase != null)
            {
                return -1;
            }
            return 0;
        }
        if (otherCodeBase == null)
        {
            return 1;
        }
        return codeBase.CompareTo(otherCodeBase);
    }
}
