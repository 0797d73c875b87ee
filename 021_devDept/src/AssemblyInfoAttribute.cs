/*
 * Holds assembly-level metadata in an AssemblyMetadata instance and resolves a complete set for
 * any assembly. Every property of the attribute reads and writes through Info, so values given in
 * the attribute declaration end up in that object. LoadInfo first looks in a static Hashtable
 * keyed by the assembly's full name. On a miss it takes the attribute's own Info if the assembly
 * carries one, fills the company, product and version slots that are still null from the standard
 * assembly attributes, turns empty trademark, culture and description strings into null, and
 * stores the result.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
internal sealed class AssemblyInfoAttribute : Attribute
{
    /// <summary>
    /// Created with the attribute and passed through fmb in the constructor; LoadInfo hands out
    /// this same object and fills its null slots, so later reads of the attribute's properties see
    /// those values.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AssemblyMetadata Info = new AssemblyMetadata();
    /// <summary>
    /// Maps Assembly.FullName to the AssemblyMetadata built for it; nothing removes entries, so
    /// after the first store later calls for that name return the stored object.
    /// </summary>
    private static Hashtable cache = new Hashtable();

    public AssemblyInfoAttribute()
    {
        this.Info.fmb();
    }

    private static AssemblyMetadata LoadInfo(Assembly a)
    {
        // A null assembly skips the cache and gets a fresh, uncached AssemblyMetadata from the
        // early return below, so the FullName read at the end is never taken from null.
        if (a != null)
        {
            object obj2 = cache[a.FullName];
            if (obj2 != null)
            {
                return (AssemblyMetadata) obj2;
            }
        }
        AssemblyMetadata ru2 = new AssemblyMetadata();
        if (a == null)
        {
            return ru2;
        }
        try
        {
            AssemblyInfoAttribute attribute = System.Attribute.GetCustomAttribute(a, typeof(AssemblyInfoAttribute), false) as AssemblyInfoAttribute;
            if (attribute != null)
            {
                ru2 = attribute.Info;
            }
            else
            {
                ru2.fmb();
            }
            // Company comes from AssemblyCompanyAttribute only when that text is non-empty, else
            // from a translated default string; the same default is used when reading the
            // attributes throws.
            if (ru2.fmc() == null)
            {
                AssemblyCompanyAttribute attribute2 = System.Attribute.GetCustomAttribute(a, typeof(AssemblyCompanyAttribute), false) as AssemblyCompanyAttribute;
                if ((attribute2 != null) && ((attribute2.Company != null) && (attribute2.Company.Length > 0)))
                {
                    ru2.fmd(attribute2.Company);
                }
                else
                {
                    ru2.fmd(Translator.Translate(StringResolver.Lookup(966154295), new object[0]));
                }
            }
        }
        catch
        {
            ru2.fmb();
            ru2.fmd(Translator.Translate(StringResolver.Lookup(966154295), new object[0]));
        }
        // Product takes the first non-empty of AssemblyProductAttribute, AssemblyTitleAttribute
        // and the simple assembly name, so an assembly with neither attribute gets its bare name.
        // Any exception here is swallowed and leaves the value as it stands.
        if (ru2.fmq() == null)
        {
            try
            {
                AssemblyProductAttribute attribute3 = System.Attribute.GetCustomAttribute(a, typeof(AssemblyProductAttribute), true) as AssemblyProductAttribute;
                if (attribute3 != null)
                {
                    ru2.fmr(attribute3.Product);
                }
                if ((ru2.fmq() == null) || (ru2.fmq().Length == 0))
                {
                    AssemblyTitleAttribute attribute4 = System.Attribute.GetCustomAttribute(a, typeof(AssemblyTitleAttribute), true) as AssemblyTitleAttribute;
                    if (attribute4 != null)
                    {
                        ru2.fmr(attribute4.Title);
                    }
                    if ((ru2.fmq() == null) || (ru2.fmq().Length == 0))
                    {
                        ru2.fmr(a.GetName().Name);
                    }
                }
            }
            catch
            {
            }
        }
        // With no build version set, the text of AssemblyTypeHelper.GetAssemblyVersion for the
        // assembly is used.
        if (ru2.fms() == null)
        {
            ru2.fmt(AssemblyTypeHelper.GetAssemblyVersion(a).ToString());
        }
        // Empty trademark, culture and description strings become null, so from here on each of
        // those slots is either null or holds text.
        if ((ru2.fmg() != null) && (ru2.fmg().Length == 0))
        {
            ru2.fmh(null);
        }
        if ((ru2.fme() != null) && (ru2.fme().Length == 0))
        {
            ru2.fmf(null);
        }
        if ((ru2.fmi() != null) && (ru2.fmi().Length == 0))
        {
            ru2.fmj(null);
        }
        cache[a.FullName] = ru2;
        return ru2;
    }

    /// <summary>
    /// Any exception, including one from the Assembly overload, yields a fresh AssemblyMetadata
    /// that is not cached.
    /// </summary>
    public static AssemblyMetadata LoadInfo(Type a)
    {
        try
        {
            return LoadInfo((a == null) ? null : a.Assembly);
        }
        catch
        {
            return new AssemblyMetadata();
        }
    }

    /// <summary>
    /// Each property below passes straight through to one getter and setter pair on Info, e.g.
    /// Description reads fmi and writes fmj; a value set in the attribute declaration is what
    /// LoadInfo later starts from for that assembly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Description
    {
        get =>
            this.Info.fmi();
        set
        {
            this.Info.fmj(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Culture
    {
        get =>
            this.Info.fme();
        set
        {
            this.Info.fmf(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Company
    {
        get =>
            this.Info.fmc();
        set
        {
            this.Info.fmd(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Trademark
    {
        get =>
            this.Info.fmg();
        set
        {
            this.Info.fmh(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Product
    {
        get =>
            this.Info.fmq();
        set
        {
            this.Info.fmr(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string BuildVersion
    {
        get =>
            this.Info.fms();
        set
        {
            this.Info.fmt(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool EnableLogging
    {
        get =>
            this.Info.fmk();
        set
        {
            this.Info.fml(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Copyright
    {
        get =>
            this.Info.fmm();
        set
        {
            this.Info.fmn(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDebug
    {
        get =>
            this.Info.fmo();
        set
        {
            this.Info.fmp(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool ShowDialog
    {
        get =>
            this.Info.fmu();
        set
        {
            this.Info.fmv(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEnabled
    {
        get =>
            this.Info.fmw();
        set
        {
            this.Info.fmx(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool UseCache
    {
        get =>
            this.Info.fmy();
        set
        {
            this.Info.fmz(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsReadOnly
    {
        get =>
            this.Info.fna();
        set
        {
            this.Info.fnb(value);
        }
    }
}
