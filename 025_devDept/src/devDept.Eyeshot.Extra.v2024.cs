/*
 * Builds and caches a per-assembly metadata profile and defines a base class for a tree of scene
 * nodes. GetSettings takes the profile from this assembly-level attribute when it is present, or
 * from defaults when it is not. It then fills any missing company, product and identifier from the
 * standard assembly attributes, turns empty strings into null, and stores the result keyed by
 * assembly name. SourceSceneNode keeps shared drawing state and pushes each setter's value down
 * through its Children, and subclasses override its empty virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

#nullable disable

/// <summary>
/// Only one instance is allowed per target; GetSettings looks for it on the assembly, not on
/// classes.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
sealed internal class AssemblyMetadataOverrideAttribute : Attribute
{
    /// <summary>
    /// The profile behind every property of this attribute; GetSettings returns it as the
    /// assembly's settings when the attribute is found.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal LicenseProfile Values;

    /// <summary>
    /// Defaults are applied first, so named arguments in the attribute usage only override the
    /// fields they name.
    /// </summary>
    public AssemblyMetadataOverrideAttribute()
    {
        this.Values = new LicenseProfile();
        this.Values.SetDefaults();
    }

    #region static fields

    /// <summary>
    /// Maps an assembly's FullName to its resolved LicenseProfile, so later lookups skip
    /// reflection.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static System.Collections.Hashtable Cache = new System.Collections.Hashtable();


    #endregion

    #region properties

    /// <summary>
    /// Each property below only forwards to the matching getter or setter on Values, so values set
    /// in the attribute usage end up in the profile GetSettings returns.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Description
    {
        get
        {
            return this.Values.GetDescription();
        }
        set
        {
            this.Values.SetDescription(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Copyright
    {
        get
        {
            return this.Values.GetCopyright();
        }
        set
        {
            this.Values.SetCopyright(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Company
    {
        get
        {
            return this.Values.GetCompany();
        }
        set
        {
            this.Values.SetCompany(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Configuration
    {
        get
        {
            return this.Values.GetConfiguration();
        }
        set
        {
            this.Values.SetConfiguration(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Product
    {
        get
        {
            return this.Values.GetProduct();
        }
        set
        {
            this.Values.SetProduct(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Identifier
    {
        get
        {
            return this.Values.GetIdentifier();
        }
        set
        {
            this.Values.SetIdentifier(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEnabled
    {
        get
        {
            return this.Values.GetIsEnabled();
        }
        set
        {
            this.Values.SetIsEnabled(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Culture
    {
        get
        {
            return this.Values.GetCulture();
        }
        set
        {
            this.Values.SetCulture(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRequired
    {
        get
        {
            return this.Values.GetIsRequired();
        }
        set
        {
            this.Values.SetIsRequired(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsDebug
    {
        get
        {
            return this.Values.GetIsDebug();
        }
        set
        {
            this.Values.SetIsDebug(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsVerbose
    {
        get
        {
            return this.Values.GetIsVerbose();
        }
        set
        {
            this.Values.SetIsVerbose(value);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsHidden
    {
        get
        {
            return this.Values.GetIsHidden();
        }
        set
        {
            this.Values.SetIsHidden(value);
        }
    }

    /// <summary>
    /// Resolution order: cache hit, then this attribute or defaults, then Company, Product and
    /// Identifier fallbacks, then empty-string cleanup, then caching.
    /// </summary>
    private static LicenseProfile GetSettings(System.Reflection.Assembly assembly)
    {
        object cachedValue;

        if (assembly != null)
        {
            cachedValue = Cache[assembly.FullName];
            if (cachedValue != null)
                return (LicenseProfile)cachedValue;
        }


        LicenseProfile temp = new LicenseProfile();
        // A null assembly yields a fresh profile without defaults, and it is not cached.
        if (assembly == null)
        {
            return temp;
        }

        try
        {
            // inherit is false, so only an attribute declared on this assembly itself counts.
            AssemblyMetadataOverrideAttribute other = Attribute.GetCustomAttribute(assembly, typeof(AssemblyMetadataOverrideAttribute), false) as AssemblyMetadataOverrideAttribute;
            if (other != null)
            {
                temp = other.Values;
            }
            else
            {
                temp.SetDefaults();
            }
            // Only a null company triggers the fallback; an empty string set through the attribute
            // is kept as is.
            if (temp.GetCompany() == null)
            {
                AssemblyCompanyAttribute cpAtt = Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute), false) as AssemblyCompanyAttribute;
                // An AssemblyCompanyAttribute with an empty Company is treated like a missing one.
                if (cpAtt != null && cpAtt.Company != null && cpAtt.Company.Length > 0)
                {
                    temp.SetCompany(cpAtt.Company);
                }
                else
                {
                    temp.SetCompany(Formatter.FormatMessage(StringLookup.GetString(1159783356), new object[] { }));
                }
            }
        }

        catch
        {
            // If any reflection step above throws, earlier changes are discarded by resetting to
            // defaults and then setting the company from the lookup string.
            temp.SetDefaults();
            temp.SetCompany(Formatter.FormatMessage(StringLookup.GetString(1159783356), new object[] { }));
        }

        // AssemblyProduct

        if (temp.GetProduct() == null)
        {
            // Failures while reading product metadata are swallowed, leaving Product as it was.
            try
            {
                // Product
                AssemblyProductAttribute productAtt = Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute), true) as AssemblyProductAttribute;

                if (productAtt != null)
                {
                    temp.SetProduct(productAtt.Product);
                }
                if (temp.GetProduct() == null || temp.GetProduct().Length == 0)
                {
                    // Title
                    AssemblyTitleAttribute titleAtt = Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute), true) as AssemblyTitleAttribute;

                    if (titleAtt != null)
                    {
                        temp.SetProduct(titleAtt.Title);
                    }
                    if (temp.GetProduct() == null || temp.GetProduct().Length == 0)
                    {
                        temp.SetProduct(assembly.GetName().Name);
                    }
                }
            }
            catch
            {
            }
        }

        // version

        if (temp.GetIdentifier() == null)
        {
            // Only filled when no identifier was given, using the version string from TypeResolver
            // for this assembly.
            temp.SetIdentifier(TypeResolver.GetVersion(assembly).ToString());
        }

        if (temp.GetConfiguration() != null && temp.GetConfiguration().Length == 0)
        {
            temp.SetConfiguration(null);
        }

        if (temp.GetCopyright() != null && temp.GetCopyright().Length == 0)
        {
            temp.SetCopyright(null);
        }

        if (temp.GetDescription() != null && temp.GetDescription().Length == 0)
        {
            temp.SetDescription(null);
        }

        // The profile is cached only after all fallbacks and normalisation have run.
        Cache[assembly.FullName] = temp;

        return temp;
    }

    /// <summary>
    /// A null type gives an empty profile, and any exception during resolution also yields a new
    /// empty profile instead of propagating.
    /// </summary>
    public static LicenseProfile GetSettings(Type type)
    {
        try
        {
            return GetSettings(type == null ? null : type.Assembly);
        }
        catch
        {
            return new LicenseProfile();
        }
    }

    #endregion
}

/// <summary>
/// Holds state shared by a node and its descendants; subclasses implement Update() and whichever
/// virtual hooks they need.
/// </summary>
abstract internal class SourceSceneNode : IDisposable
{
    #region protected fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected double Scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected IPoint Context;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected Context Target;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected DataSource Source;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected ItemList<ItemRecord2> Items;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected uint Offset;

    #endregion

    public abstract void Update();

    #region protected List<SourceSceneNode> Children - List containing the components

    /// <summary>
    /// Child nodes that receive every value pushed by the Set methods below.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<SourceSceneNode> Children = new System.Collections.Generic.List<SourceSceneNode>();

    #endregion

    #region SourceSceneNode()

    public SourceSceneNode()
    {

    }
    #endregion

    /// <summary>
    /// Does nothing here, and it does not dispose Children.
    /// </summary>
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Each child receives this node's value and then passes it to its own children, so one call
    /// updates the whole subtree.
    /// </summary>
    public virtual void SetTarget(Context context)
    {
        this.Target = context;

        foreach (SourceSceneNode item in this.Children)
        {
            item.SetTarget((Context)this.Target);
        }
    }

    public virtual void SetContext(IPoint point)
    {
        this.Context = (IPoint)point;

        foreach (SourceSceneNode item in this.Children)
        {
            item.SetContext(this.Context);
        }
    }

    public void SetOffset(uint value)
    {
        this.Offset = value;

        foreach (SourceSceneNode item in this.Children)
        {
            item.SetOffset((uint)this.Offset);
        }
    }
    /// <summary>
    /// Offset is stored as uint and cast to int here, so a stored value above 2147483647 reads back
    /// as negative.
    /// </summary>
    public int GetOffset()
    {
        return (int)this.Offset;
    }
    public int GetFlags()
    {
        return (int)this.Flags;
    }
    /// <summary>
    /// Like SetOffset, this overwrites the flags of every descendant rather than combining with
    /// them.
    /// </summary>
    public void SetFlags(uint value)
    {
        this.Flags = value;

        foreach (SourceSceneNode item in this.Children)
        {
            item.SetFlags((uint)this.Flags);
        }
    }

    /// <summary>
    /// No setter exists in this class; Depth stays 0 unless a subclass assigns it.
    /// </summary>
    public int GetDepth()
    {
        return this.Depth;
    }

    /// <summary>
    /// Virtual, so an override may change how the scale reaches the children.
    /// </summary>
    public virtual void SetScale(double value)
    {
        this.Scale = value;

        foreach (SourceSceneNode item in this.Children)
        {
            item.SetScale((double)this.Scale);
        }
    }

    public virtual double GetScale()
    {
        return this.Scale;
    }

    public virtual void Update(ControlPoint point)
    {
    }

    public virtual void Update(Item2 item)
    {
    }
    public virtual void Reset()
    {
    }
    /// <summary>
    /// The base returns a new empty list, so callers can iterate without a null check.
    /// </summary>
    public virtual System.Collections.Generic.List<ControlPoint> GetItems()
    {
        return new System.Collections.Generic.List<ControlPoint>();
    }
    public virtual void Initialize()
    {
    }

    public virtual void RemoveItem(ControlPoint point)
    {
    }

    public virtual void Validate()
    {
    }

    public virtual void Refresh()
    {
    }
    public virtual void Attach(Item2 item)
    {
    }

    /// <summary>
    /// Unlike GetItems, the base returns null, so callers must check for null before using the
    /// result.
    /// </summary>
    public virtual System.Collections.Generic.List<Item2> GetLayouts()
    {
        return null;
    }
}
