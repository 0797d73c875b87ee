/*
 * Builds and parses assembly-qualified type names, resolves types from strings, and reads assembly
 * versions. StripVersion removes one comma-separated part of an assembly full name, and
 * GetQualifiedName uses it to make type strings. ResolveType tries Type.GetType first, then loads
 * or finds the named assembly and looks the type up there, falling back to a default namespace;
 * all its lookups ignore case. GetAssemblyVersion prefers the file-version attribute, then the
 * file's own version info, then the assembly name's version.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

internal sealed class AssemblyTypeHelper
{
    private AssemblyTypeHelper()
    {
    }

    public static string StripVersion(Assembly assembly)
    {
        return StripVersion(assembly.FullName);
    }

    /// <summary>
    /// Finds the looked-up marker text, then the comma before it and the comma after it, and
    /// removes the part in between. For example, if the marker lies in the middle part of "A, P,
    /// C", the result is "A, C". With no marker the name is returned unchanged; with no comma
    /// before the marker the result is null.
    /// </summary>
    public static string StripVersion(string fullName)
    {
        int firstIndex = fullName.IndexOf(StringResolver.Lookup(966156300));

        if (firstIndex == -1) return fullName;

        firstIndex = fullName.LastIndexOf(',', firstIndex);

        if (firstIndex == -1) return null;

        int nextIndex = fullName.IndexOf(',', firstIndex + 1);

        // When the marker is in the last part, everything from the comma before it is dropped.
        if (nextIndex == -1) return fullName.Substring(0, firstIndex);

        return fullName.Substring(0, firstIndex) + fullName.Substring(nextIndex);
    }

    public static string GetQualifiedName(Type type)
    {
        // Joins the type's full name and its version-stripped assembly name with a looked-up
        // separator.
        return type.FullName + StringResolver.Lookup(966134271) + StripVersion(type.Assembly);
    }

    public static Type ResolveType(string typeName, bool bShouldThrow, string defaultNamespace)
    {
        Type t = null;

        try
        {
            // Exceptions from the first attempt are swallowed so the slower fallbacks below can
            // still run.
            t = Type.GetType(typeName, false, true);
        }
        catch (Exception) { }

        if (t == null)
        {
            // Adding '.' when the defaultNamespace does not end with it
            if (defaultNamespace != null && defaultNamespace[defaultNamespace.Length - 1] != '.')
                defaultNamespace += StringResolver.Lookup(966134216);

            Assembly assembly;

            int ix = typeName.IndexOf(',');
            // The name is split at its first comma: the type name comes before it and the assembly
            // name or path comes after.
            if (ix > -1)	// assuming fully qualified type name: [namespace.]typeName, assemblyNameOrPath
            {
                string shortTypeName = typeName.Substring(0, ix);
                string asmName = typeName.Substring(ix + 1).Trim();

                assembly = null;
                try
                {
                    assembly = Assembly.Load(asmName);
                }
                catch { }
                if (assembly == null)
                {
                    try
                    {
                        assembly = Assembly.Load(asmName);
                    }
                    catch { }
                }

                if (assembly == null)
                {
                    try
                    {
                        // As a third attempt, the assembly name is rewritten with a looked-up
                        // pattern and replacement, then loaded again.
                        asmName = Regex.Replace(asmName, StringResolver.Lookup(966178831), StringResolver.Lookup(966162395));
                        assembly = Assembly.Load(asmName);
                    }
                    catch { }
                }

                // Loaded assemblies are searched only for a plain name without commas, compared
                // case-insensitively against each assembly's simple name.
                if (assembly == null && asmName.IndexOf(',') < 0)
                {
                    // search already loaded assemblies by name
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (string.Compare(asm.GetName().Name, asmName, true) == 0)
                        {
                            assembly = asm;
                            break;
                        }
                    }
                }

                if (assembly != null)
                {
                    t = assembly.GetType(shortTypeName, bShouldThrow, true);	// not resolvable by Type.GetType()?
                    if (t == null && defaultNamespace != null)
                        t = assembly.GetType(defaultNamespace + shortTypeName, bShouldThrow, true);
                }
            }
            else						// partial type name
            {
                // Without an assembly part, every loaded assembly is tried in GetAssemblies order,
                // first with the bare name and then with the default-namespace prefix, and the
                // first match wins.
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = asm.GetType(typeName, false, true);
                    if (t != null) break;
                    // not current assembly, try assembly default namespace
                    if (defaultNamespace != null)
                        t = asm.GetType(defaultNamespace + typeName, false, true);
                    if (t != null) break;
                }
            }
        }
        // When a throw was requested and nothing matched, Type.GetType is called again in throwing
        // mode so the caller receives its exception.
        if (t == null && bShouldThrow)
            // in last chance we force throw
            t = Type.GetType(typeName, true, true);

        return t;
    }

    public static Type ResolveType(string typeName, bool bShouldThrow)
    {
        return ResolveType(typeName, bShouldThrow, (string)null);
    }

    /// <summary>
    /// Any exception from the file-version fallback yields a version built from new Version(), that
    /// is 0.0.
    /// </summary>
    public static VersionInfo GetAssemblyVersion(Assembly assembly)
    {
        CallerGuard.ThrowIfNull(assembly, StringResolver.Lookup(966179811));
        AssemblyFileVersionAttribute fileVersionAttr = Attribute.GetCustomAttribute(assembly, typeof(AssemblyFileVersionAttribute), true) as AssemblyFileVersionAttribute;

        if (fileVersionAttr == null) {

            try {
                return GetFileVersion(assembly);
            } catch {
                return new VersionInfo(new Version());
            }
        }

        return new VersionInfo(fileVersionAttr.Version);
    }

    private static VersionInfo GetFileVersion(Assembly assembly)
    {
        System.Diagnostics.FileVersionInfo fileVersionInfo = null;

        // dynamically generated assemblies do not allow this property to be read.
        if (!(assembly is System.Reflection.Emit.AssemblyBuilder) && assembly.GetType().Name != StringResolver.Lookup(966150615) && string.Compare(StringResolver.Lookup(966173061), 0, assembly.CodeBase, 0, 4, true, CultureInfo.InvariantCulture) == 0) {
            fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(new Uri(assembly.CodeBase).LocalPath);

            if (fileVersionInfo != null) {
                return new VersionInfo(fileVersionInfo.FileVersion);
            }
        }

        // Otherwise the version comes from the assembly name.
        return new VersionInfo(assembly.GetName().Version.ToString());
    }
}
