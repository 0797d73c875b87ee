/*
 * Attaches license metadata to a class or an assembly and reads that metadata back per assembly,
 * filling gaps from the standard assembly attributes. Each public property forwards to the held
 * AssemblyMetadata through a getter and setter pair. ReadTypeInfo resolves a type's assembly and
 * calls ReadAssemblyInfo. That method checks a static cache keyed by the assembly's full name
 * before reading any attributes, then stores what it built.
 */
using System;
using System.Collections;
using System.Reflection;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false, Inherited = true)]
internal sealed class LicenseAttribute : Attribute
{
    /// <summary>
    /// Every property below reads and writes this object. The constructor calls hia on it before
    /// any property setter runs, because named attribute arguments are applied after construction.
    /// </summary>
    internal AssemblyMetadata Info = new AssemblyMetadata();

    public LicenseAttribute()
    {
        Info.hia();
    }

    /// <summary>
    /// Maps assembly full names to the AssemblyMetadata built by ReadAssemblyInfo.
    /// </summary>
    private static Hashtable Cache = new Hashtable();

    public string Edition
    {
        get { return Info.hih(); }
        set { Info.hii(value); }
    }

    public string Module
    {
        get { return Info.hid(); }
        set { Info.hie(value); }
    }

    public string Company
    {
        get { return Info.hib(); }
        set { Info.hic(value); }
    }

    public string Trademark
    {
        get { return Info.hif(); }
        set { Info.hig(value); }
    }

    public string Product
    {
        get { return Info.hip(); }
        set { Info.hiq(value); }
    }

    public string Copyright
    {
        get { return Info.hir(); }
        set { Info.his(value); }
    }

    public bool IsTrial
    {
        get { return Info.hij(); }
        set { Info.hik(value); }
    }

    public string Serial
    {
        get { return Info.hil(); }
        set { Info.him(value); }
    }

    public bool IsEvaluation
    {
        get { return Info.hin(); }
        set { Info.hio(value); }
    }

    public bool IsLocked
    {
        get { return Info.hit(); }
        set { Info.hiu(value); }
    }

    public bool IsRestricted
    {
        get { return Info.hiv(); }
        set { Info.hiw(value); }
    }

    public bool IsEnabled
    {
        get { return Info.hix(); }
        set { Info.hiy(value); }
    }

    public bool IsDebugBuild
    {
        get { return Info.hiz(); }
        set { Info.hja(value); }
    }

    /// <summary>
    /// Fallback order: a LicenseAttribute declared on the assembly supplies the base metadata.
    /// Company comes from AssemblyCompanyAttribute when it is non-empty, or else from a fixed
    /// formatted default. Product comes from AssemblyProductAttribute, then AssemblyTitleAttribute,
    /// then the assembly's simple name.
    /// </summary>
    private static AssemblyMetadata ReadAssemblyInfo(Assembly assembly)
    {
        if (assembly != null)
        {
            object obj = Cache[assembly.FullName];
            if (obj != null)
            {
                return (AssemblyMetadata)obj;
            }
        }

        AssemblyMetadata info = new AssemblyMetadata();
        // A null assembly returns here with a new AssemblyMetadata, before the cache write below,
        // which reads the assembly's full name.
        if (assembly == null)
            return info;
        try
        {
            object customAttribute = Attribute.GetCustomAttribute(assembly, typeof(LicenseAttribute), false);
            LicenseAttribute info2 = customAttribute as LicenseAttribute;
            if (info2 != null)
            {
                info = info2.Info;
            }
            else
            {
                info.hia();
            }
            if (info.hib() == null)
            {
                AssemblyCompanyAttribute attribute2 =
                    Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute), false) as
                        AssemblyCompanyAttribute;
                if ((attribute2 != null) && (attribute2.Company != null) && (attribute2.Company.Length > 0))
                {
                    info.hic(attribute2.Company);
                }
                else
                {
                    info.hic(MessageFormatter.gqd(StringTable.cyu(1542141771), new object[0]));
                }
            }
        }
        catch
        {
            // Any failure while reading the license or company attribute resets the metadata with
            // hia and applies the default company.
            info.hia();
            info.hic(MessageFormatter.gqd(StringTable.cyu(1542141771), new object[0]));
        }
        if (info.hip() == null)
        {
            // Errors here are swallowed, leaving the product as whatever was set before the
            // failure.
            try
            {
                AssemblyProductAttribute attribute3 =
                    Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute), true) as
                        AssemblyProductAttribute;
                if (attribute3 != null)
                {
                    info.hiq(attribute3.Product);
                }
                if ((info.hip() == null) || (info.hip().Length == 0))
                {
                    AssemblyTitleAttribute attribute4 =
                        Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute), true) as
                            AssemblyTitleAttribute;
                    if (attribute4 != null)
                    {
                        info.hiq(attribute4.Title);
                    }
                    if ((info.hip() == null) || (info.hip().Length == 0))
                    {
                        info.hiq(assembly.GetName().Name);
                    }
                }
            }
            catch
            {
            }
        }
        if (info.hir() == null)
        {
            info.his(AssemblyInspector.fgt(assembly).ToString());
        }
        // Empty Trademark, Module and Edition values, read through hif, hid and hih, are replaced
        // with null, so later null checks treat empty and absent alike.
        if ((info.hif() != null) && (info.hif().Length == 0))
        {
            info.hig(null);
        }
        if ((info.hid() != null) && (info.hid().Length == 0))
        {
            info.hie(null);
        }
        if ((info.hih() != null) && (info.hih().Length == 0))
        {
            info.hii(null);
        }
        // Stored under the full name even when built from fallbacks, so later calls for this
        // assembly return it without reading attributes again.
        Cache[assembly.FullName] = info;
        return info;
    }

    /// <summary>
    /// A null type yields new metadata through the null-assembly path, and any exception also
    /// yields a new AssemblyMetadata, so exceptions do not reach the caller.
    /// </summary>
    public static AssemblyMetadata ReadTypeInfo(Type type)
    {
        try
        {
            return ReadAssemblyInfo((type == null) ? null : type.Assembly);
        }
        catch
        {
            return new AssemblyMetadata();
        }
    }
}
