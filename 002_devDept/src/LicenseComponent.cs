/*
 * Defines the abstract base for every node in a license's component tree and gives each node its
 * identity, children, change notifications, validation, XML persistence, cloning and creation by
 * name. Changes flow upward: a child's changed event is subscribed when it joins its parent's
 * collection, so one edit is raised again at every ancestor. XML is the single persisted form:
 * WriteXml2 writes the common attributes and then the subclass body and children, and ReadXml2
 * checks the element and restores them, so binary serialization, cloning and structural comparison
 * all go through this round trip. Create maps a name to a new instance by trying a registered
 * factory, then a fixed table of built-in names, then reflection. AttachRoot must run before a
 * node reads stored values or checks editability, because both depend on the attached
 * ProductLicense.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
[ComVisible(true)]
internal abstract class LicenseComponent : IDisposable, IChangeNotifier, IComparable, ICloneable, ISerializable, IXmlPersistable
{
    /// <summary>
    /// Root license of the tree, set only through AttachRoot. It is not serialized, so a
    /// deserialized node has no license until it is attached again.
    /// </summary>
    [NonSerialized]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProductLicense license;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string typeName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ItemChangedHandler changed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isDisposed;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string title;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string path;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ComponentCollection children;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ItemChangedHandler childChangedHandler;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ComponentCollection siblings;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool validated;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static IComponentFactory factory;
    public abstract string GetTypeTag();
    public abstract string GetName2();
    protected abstract bool WriteXml(XmlWriter writer, IXmlContext context);
    protected abstract bool ReadXml(XmlReader reader);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string uniqueKey = Guid.NewGuid().ToString();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string id = Guid.NewGuid().ToString(StringTable.Get(-908950506));
    protected LicenseComponent()
    {
    }
    /// <summary>
    /// Rebuilds a node from the XML text that GetObjectData stored under the component element
    /// name. DTD processing is prohibited before the text is parsed.
    /// </summary>
    private LicenseComponent(SerializationInfo info, StreamingContext context)
    {
        XmlTextReader reader = new XmlTextReader(info.GetString(
            StringTable.Get(-908950644)), XmlNodeType.Element, null);
        reader.DtdProcessing = DtdProcessing.Prohibit;
        ReadXml2(reader);
    }
    /// <summary>
    /// The lock serializes concurrent subscriptions to the multicast delegate. Raising the event
    /// does not take this lock.
    /// </summary>
    void IChangeNotifier.Subscribe(ItemChangedHandler handler)
    {
        lock (this)
        {
            changed += handler;
        }
    }
    void IChangeNotifier.Unsubscribe(ItemChangedHandler handler)
    {
        lock (this)
        {
            changed -= handler;
        }
    }
    /// <summary>
    /// Raises this node's changed event with the collection's value and action. The license is
    /// notified separately, only when the affected item is itself a change notifier and the node is
    /// attached to a license.
    /// </summary>
    protected void OnChildChanged(object sender, string propertyName, CollectionChangedArgs e)
    {
        if (changed != null)
        {
            ChangedEventArgs n = new ChangedEventArgs(propertyName, this, e.GetValue(), e.GetAction());
            changed(this, n);
        }
        if (e.GetValue() is IChangeNotifier && license != null)
        {
            License.OnComponentsChanged(e);
        }
    }
    protected void OnChanged(string propertyName)
    {
        if (changed != null)
        {
            ChangedEventArgs e = new ChangedEventArgs(propertyName, this);
            changed(this, e);
        }
    }
    protected void OnChanged(ChangedEventArgs e)
    {
        if (changed != null)
        {
            changed(this, e);
        }
    }
    /// <summary>
    /// DisposeCore marks this node and recursively every existing child. Suppressing finalization
    /// keeps the finalizer from running that cascade a second time.
    /// </summary>
    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void DisposeCore(bool disposing)
    {
        isDisposed = true;
        // HasChildren is checked first so that disposing does not create an empty child collection
        // through GetChildren.
        if (HasChildren())
        {
            foreach (LicenseComponent entity in GetChildren())
            {
                entity.DisposeCore(disposing);
            }
        }
    }
    /// <summary>
    /// Gives code in the same assembly a way to run the disposal cascade without suppressing
    /// finalization.
    /// </summary>
    internal void DisposeTree(bool disposing)
    {
        DisposeCore(disposing);
    }
    ~LicenseComponent()
    {
        DisposeCore(false);
    }
    public bool IsDisposed()
    {
        return isDisposed;
    }
    /// <summary>
    /// The base node has no expiry of its own, so the result is true only if some descendant
    /// reports expired. A leaf with no override always returns false.
    /// </summary>
    public virtual bool ContainsExpired()
    {
        if (HasChildren())
        {
            foreach (LicenseComponent entity in GetChildren())
            {
                if (entity.ContainsExpired())
                    return true;
            }
        }
        return false;
    }
    public string Title
    {
        get { return title; }
        // Title changes are not gated by EnsureEditable, unlike Id. Setting the same value raises
        // no change event.
        set
        {
            if (title == value) return;
            title = value;
            OnChanged(StringTable.Get(-908922860));
        }
    }
    public string Id
    {
        get { return id; }
        // Setting a different id requires the attached license to be editable; a null id is
        // rejected. Setting the current value neither checks editability nor raises an event.
        set
        {
            EnsureEditable();
            if (id != value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException(ResourceFormatter.Format(StringTable.Get(-908922869),
                                                                             new object[] { StringTable.Get(-908935827) }));
                }
                id = value;
                OnChanged(StringTable.Get(-908935827));
            }
        }
    }
    /// <summary>
    /// Joins the license instance id and this node's id with a separator. The result is cached on
    /// first call, so later changes to Id or to the license do not change it. A license must be
    /// attached when it is first called.
    /// </summary>
    public string BuildPath()
    {
        if (path == null)
        {
            path = License.GetInstanceId() + StringTable.Get(-908939513) + id;
        }
        return path;
    }
    public ProductLicense License
    {
        get { return license; }
    }
    /// <summary>
    /// Editability is checked against the currently attached license before it is replaced. The
    /// change event is raised before the new root is pushed down to the children.
    /// </summary>
    public void AttachRoot(ProductLicense root)
    {
        EnsureEditable();
        license = root;
        OnChanged(StringTable.Get(-908919192));
        OnAttachRoot(root);
    }
    /// <summary>
    /// Gives the child collection and every existing child the new root. Each child runs through
    /// its own AttachRoot, so the whole subtree is updated recursively.
    /// </summary>
    protected virtual void OnAttachRoot(ProductLicense root)
    {
        if (children != null)
        {
            children.SetLicense(root);
            foreach (LicenseComponent e in children)
            {
                e.AttachRoot(root);
            }
        }
    }
    /// <summary>
    /// Prefers the name the node was created from; otherwise returns the assembly-qualified name of
    /// the runtime type.
    /// </summary>
    public virtual string GetTypeName()
    {
        if (typeName != null)
            return typeName;
        return GetType().AssemblyQualifiedName;
    }
    /// <summary>
    /// On first call, creates the collection and hooks its change handler. Each added child's
    /// changed event is then forwarded through OnChildItemChanged, and a removed child is unhooked.
    /// The child collection is reset whenever it is fetched while the license is disposing and the
    /// collection is writable.
    /// </summary>
    public ComponentCollection GetChildren()
    {
        if (children == null)
        {
            children = new ComponentCollection(license, this);
            children.AddChangedHandler(new ResultEventHandler(
                delegate(object sender, CollectionChangedArgs e)
                {
                    // The collection event itself is raised first; the child is subscribed or
                    // unsubscribed afterwards.
                    OnChildChanged(sender, StringTable.Get(-908922776), e);
                    IChangeNotifier entity = e.GetValue() as IChangeNotifier;
                    if (e.GetAction() == CollectionChangeAction.Add)
                    {
                        if (childChangedHandler == null) childChangedHandler = new ItemChangedHandler(OnChildItemChanged);
                        entity.Subscribe(childChangedHandler);
                    }
                    else if (e.GetAction() == CollectionChangeAction.Remove)
                    {
                        entity.Unsubscribe(childChangedHandler);
                    }
                }));
        }
        if (license != null && license.GetIsDisposing() && !children.IsReadOnly)
        {
            children.Reset();
        }
        return children;
    }
    private void OnChildItemChanged(object sender, ChangedEventArgs e)
    {
        OnChanged(e);
    }
    public ComponentCollection GetSiblings()
    {
        return siblings;
    }
    /// <summary>
    /// Does not create the collection, unlike GetChildren, so it is safe to call during disposal or
    /// traversal without side effects.
    /// </summary>
    public bool HasChildren()
    {
        return children != null && children.Count > 0;
    }
    public virtual string GetSuffix()
    {
        return null;
    }
    /// <summary>
    /// GetSuffix is called twice, so an override should return the same value each time.
    /// </summary>
    public string GetDisplayName()
    {
        string s1 = GetNameWithKey();
        if (GetSuffix() == null) return s1;
        return string.Format(StringTable.Get(-908922787), s1, GetSuffix());
    }
    /// <summary>
    /// When the title already contains the name (case-insensitive), the title is used alone.
    /// Otherwise the two are combined through a format string. With no title, only the name is
    /// returned.
    /// </summary>
    public string GetNameWithKey()
    {
        if (title != null)
        {
            if (title.IndexOf(GetName2(), StringComparison.OrdinalIgnoreCase) != -1)
                return title;
            return string.Format(StringTable.Get(-908950116), title, GetName2());
        }
        return GetName2();
    }
    public bool IsValidated()
    {
        return validated;
    }
    public virtual string GetNotes()
    {
        return null;
    }
    public virtual IList<string> GetWarnings()
    {
        return null;
    }
    [DebuggerStepThrough]
    [DebuggerHidden]
    public virtual ValidationResult Validate(LicenseValidator validator)
    {
        ArgumentGuard.NotNull(validator, StringTable.Get(-908922802));
        return ValidateChildren(validator);
    }
    private ValidationResult ValidateChildren(LicenseValidator validator)
    {
        ArgumentGuard.NotNull(validator, StringTable.Get(-908922802));
        if (!HasChildren())
            return ValidationResult.Valid;
        return children.Validate(validator);
    }
    /// <summary>
    /// Validates the subtree depth-first in child order, tracing before and after each child. It
    /// stops at the first result that is not Valid.
    /// </summary>
    public virtual ValidationResult ValidateTree(LicenseValidator validator)
    {
        ArgumentGuard.NotNull(validator, StringTable.Get(-908922802));
        return ValidateTreeChildren(validator);
    }
    private ValidationResult ValidateTreeChildren(LicenseValidator validator)
    {
        if (HasChildren())
        {
            foreach (LicenseComponent child in children)
            {
                validator.Trace(StringTable.Get(-908922692), new object[] { child, child.Id });
                ValidationResult result = child.ValidateTree(validator);
                validator.Trace(StringTable.Get(-908922717), new object[] { child, child.Id, result });
                // Children after the failing one are not visited, and their validated flag keeps
                // whatever value it had before.
                if (result != ValidationResult.Valid)
                    return result;
                child.validated = true;
            }
        }
        return ValidationResult.Valid;
    }
    /// <summary>
    /// The base node's status is its child collection's status, or Valid when it has no children.
    /// </summary>
    public virtual ValidationStatus GetStatus(LicenseValidator validator)
    {
        return GetChildrenStatus(validator);
    }
    private ValidationStatus GetChildrenStatus(LicenseValidator validator)
    {
        if (HasChildren())
            return children.GetStatus(validator);
        return ValidationStatus.Valid;
    }
    /// <summary>
    /// Writes one component element: the element-name attribute, an optional type attribute, the
    /// id, the title in Normal context only, then the subclass body and the children. Returning
    /// false leaves the element unclosed, so callers should treat the writer's output as unusable.
    /// </summary>
    internal bool WriteXml2(XmlWriter writer, IXmlContext context)
    {
        ArgumentGuard.NotNull(writer, StringTable.Get(-908945194));
        writer.WriteStartElement(StringTable.Get(-908950644));
        writer.WriteAttributeString(StringTable.Get(-908922625), GetXmlElementName());
        // The type attribute is needed only for nodes that Create cannot rebuild from the element
        // name alone: those created under a recorded name, or types from another assembly.
        if (typeName != null || GetType().Assembly.FullName != typeof(LicenseComponent).Assembly.FullName)
        {
            if (GetTypeName() != null)
                writer.WriteAttributeString(StringTable.Get(-908922638), GetTypeName());
        }
        writer.WriteAttributeString(StringTable.Get(-908918974), id);
        if (context == IXmlContext.Normal && title != null && title.Length > 0)
        {
            writer.WriteAttributeString(StringTable.Get(-908922656), title);
        }
        if (!WriteXml(writer, context))
            return false;
        if (!WriteChildren(writer, context))
            return false;
        writer.WriteEndElement();
        return true;
    }
    protected virtual bool WriteChildren(XmlWriter writer, IXmlContext context)
    {
        if (HasChildren())
        {
            foreach (LicenseComponent child in children)
            {
                if (!child.WriteXml2(writer, context))
                    return false;
            }
        }
        return true;
    }
    bool IXmlPersistable.WriteXml(XmlWriter writer, IXmlContext context)
    {
        return WriteXml2(writer, context);
    }
    /// <summary>
    /// Restores only the common attributes and then hands over to the subclass's ReadXml. Children
    /// come back only if that override reads them, for example through ReadChildren. Fields are set
    /// directly, so no editability check or change event happens here.
    /// </summary>
    internal bool ReadXml2(XmlReader reader)
    {
        ArgumentGuard.NotNull(reader, StringTable.Get(-908944902));
        reader.MoveToContent();
        // A different element returns false rather than throwing. A missing or mismatched type
        // attribute throws instead.
        if (reader.Name != StringTable.Get(-908950644))
            return false;
        string type = reader.GetAttribute(StringTable.Get(-908922625));
        if (type == null)
        {
            throw new LicensingException(StringTable.Get(-908919456),
                                         new object[] { StringTable.Get(-908922625), StringTable.Get(-908950644) });
        }
        // The comparison is case-sensitive and culture-invariant, so the stored element name must
        // match GetXmlElementName exactly.
        if (string.Compare(type, GetXmlElementName(), false, CultureInfo.InvariantCulture) != 0)
        {
            throw new LicensingException(StringTable.Get(-908922665), new object[] { type, StringTable.Get(-908922625) });
        }
        // A stored document without an id still gets a fresh GUID, so every node read has a
        // non-null id.
        id = reader.GetAttribute(StringTable.Get(-908918974));
        if (id == null)
        {
            id = Guid.NewGuid().ToString(StringTable.Get(-908950506));
        }
        title = reader.GetAttribute(StringTable.Get(-908922656));
        if (!ReadXml(reader))
            return false;
        return true;
    }
    bool IXmlPersistable.ReadXml(XmlReader reader)
    {
        return ReadXml2(reader);
    }
    /// <summary>
    /// Creates the child through ReadComponent with this node's license already attached, then adds
    /// it to the collection. Adding it also subscribes to the child's change events.
    /// </summary>
    protected bool ReadChild(XmlReader reader)
    {
        LicenseComponent child = ReadComponent(reader, license);
        if (child != null)
        {
            GetChildren().Add(child);
            return true;
        }
        return false;
    }
    /// <summary>
    /// An empty element is consumed and counts as success. Otherwise the reader moves inside and
    /// reads each nested component element as a child. Other start tags are stepped over one node
    /// at a time. The first node that is not a start tag, normally the parent's end tag, is
    /// consumed and ends the loop.
    /// </summary>
    protected bool ReadChildren(XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }
        reader.Read();
        reader.MoveToContent();
        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                if (reader.Name == StringTable.Get(-908950644))
                {
                    if (!ReadChild(reader))
                        return false;
                }
                else
                {
                    reader.Read();
                }
            }
            else
            {
                reader.Read();
                break;
            }
        }
        return true;
    }
    /// <summary>
    /// The type attribute wins over the element-name attribute, matching what WriteXml2 emits.
    /// Returns null when the reader is not on a component element, no name is present, or Create or
    /// ReadXml2 fails; exceptions from Create still propagate.
    /// </summary>
    public static LicenseComponent ReadComponent(XmlReader reader, ProductLicense root)
    {
        reader.MoveToContent();
        if (reader.IsStartElement() && reader.Name == StringTable.Get(-908950644))
        {
            string name = reader.GetAttribute(StringTable.Get(-908922638));
            if (name == null)
                name = reader.GetAttribute(StringTable.Get(-908922625));
            if (name == null)
                return null;
            LicenseComponent component = Create(name);
            // The root is attached before reading, so a subclass's ReadXml can already reach
            // License and its stored values.
            if (component != null)
                component.AttachRoot(root);
            if (component == null || !component.ReadXml2(reader))
                return null;
            return component;
        }
        return null;
    }
    /// <summary>
    /// For a type whose name ends with the component element name, five characters are cut from the
    /// end of the type name. Any other type uses GetName2 with one substring removed.
    /// </summary>
    protected internal virtual string GetXmlElementName()
    {
        string s = GetType().Name;
        if (s.EndsWith(StringTable.Get(-908950644)))
            return s.Substring(0, (s.Length - 5));
        return GetName2().Replace(StringTable.Get(-908921030), string.Empty);
    }
    /// <summary>
    /// Only the suffix is shortened; the name part is never truncated. For example, with a suffix
    /// of 10 characters and maxLength 6, the first 3 characters are kept and a marker string is
    /// appended. When maxLength is 3 or less, the suffix is cut to exactly maxLength characters.
    /// </summary>
    public virtual string GetDisplayNameTruncated(int maxLength)
    {
        string name = GetNameWithKey();
        string suffix = GetSuffix();
        if (suffix == null)
            return name;
        if (suffix.Length > maxLength)
        {
            suffix = maxLength > 3 ? suffix.Substring(0, maxLength - 3) + StringTable.Get(-908921038) : suffix.Substring(0, maxLength);
        }
        return string.Format(StringTable.Get(-908922787), name, suffix);
    }
    /// <summary>
    /// A detached node is always editable; an attached one defers to its license, which may throw.
    /// </summary>
    protected void EnsureEditable()
    {
        if (license != null)
        {
            license.EnsureEditable();
        }
    }
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public int GetTreeIndex()
    {
        int depth = 0;
        if (license == null) return -1;
        return GetTreeIndex(license.GetComponents(), this, ref depth);
    }
    private static int GetTreeIndex(ComponentCollection components, LicenseComponent element,
                                    ref int depth)
    {
        foreach (LicenseComponent n in components)
        {
            if (n == element)
                return depth;

            // The counter advances once per node passed, before its subtree is searched, which
            // yields the pre-order numbering.
            ++depth;

            if (n.HasChildren())
            {
                int recursiveResult = GetTreeIndex(n.GetChildren(), element, ref depth);
                if (recursiveResult != -1)
                    return recursiveResult;
            }
        }
        return -1;
    }
    public static IComponentFactory GetFactory()
    {
        return factory;
    }
    public static void SetFactory(IComponentFactory creator)
    {
        factory = creator;
    }
    [ReflectionPermission(SecurityAction.Demand)]
    public static LicenseComponent Create(string name)
    {
        ArgumentGuard.NotNull(name, StringTable.Get(-908944913));
        // The assembly is scanned once for the first concrete factory type. If none is found,
        // NullComponentFactory is stored, so later calls skip the scan and go straight to the
        // later stages.
        if (GetFactory() == null)
        {
            Type[] types;
            try
            {
                types = typeof(LicenseComponent).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the types that did load are still scanned; failed
                // entries are null and the loop skips them.
                types = e.Types;
            }
            foreach (Type type in types)
            {
                if (type != null && !type.IsAbstract && !type.IsInterface &&
                    type != typeof(NullComponentFactory) &&
                    typeof(IComponentFactory).IsAssignableFrom(type))
                {
                    SetFactory(Activator.CreateInstance(type) as IComponentFactory);
                    break;
                }
            }
            if (GetFactory() == null)
            {
                SetFactory(new NullComponentFactory());
            }
        }
        LicenseComponent el = GetFactory().Create(name);
        if (el != null)
        {
            el.typeName = name;
            return el;
        }
        if (name != null)
        {
            // Built-in names map straight to their classes without reflection, and typeName stays
            // null for them. One name is rejected with NotSupportedException.
            if (name == StringTable.Get(-908938990)) return new ActivationLicense();
            if (name == StringTable.Get(-908944223)) return new SemaphoreLicense();
            if (name == StringTable.Get(-908921052)) return new LicenseValidator4();
            if (name == StringTable.Get(-908947063)) return new LicenseLimit();
            if (name == StringTable.Get(-908921070)) throw new NotSupportedException(StringTable.Get(-908921275));
            if (name == StringTable.Get(-908946336)) return new LicenseCheckState();
            if (name == StringTable.Get(-908921087)) return new LicenseConstraint();
            if (name == StringTable.Get(-908925487)) return new FlagSetting();
            if (name == StringTable.Get(-908920969)) return new LicenseRestriction();
            if (name == StringTable.Get(-908920202)) return new LicenseFeature();
            if (name == StringTable.Get(-908920989)) return new IpAddressComparer();
            if (name == StringTable.Get(-908921005)) return new LicenseRecord();
            if (name == StringTable.Get(-908920897)) return new LicenseCondition();
            if (name == StringTable.Get(-908920916)) return new MarkerAttribute();
            if (name == StringTable.Get(-908920923)) return new LicenseSetting();
            if (name == StringTable.Get(-908920930)) return new LicenseOption();
            if (name == StringTable.Get(-908920946)) return new LicenseFeature2();
            if (name == StringTable.Get(-908920839)) return new LicenseValidator2();
            if (name == StringTable.Get(-908920859)) return new HostComponent();
            if (name == StringTable.Get(-908920871)) return new LicenseExtension();
            if (name == StringTable.Get(-908920882)) return new LicenseActivator();
            if (name == StringTable.Get(-908921284)) return new LicenseGate();
            if (name == StringTable.Get(-908921295)) return new FeatureListRule();
            if (name == StringTable.Get(-908921307)) return new UsageTimeLimit();
            if (name == StringTable.Get(-908921320)) return new NetworkTimeLicenseRule();
            if (name == StringTable.Get(-908921335)) return new LicensePolicy();
            if (name == StringTable.Get(-908921219)) return new LicenseLocation();
            if (name == StringTable.Get(-908921232)) return new ProductLicense2();
            if (name == StringTable.Get(-908921242)) return new LicenseCountedItem();
            if (name == StringTable.Get(-908924525)) return new VersionRangeLicense();
            if (name == StringTable.Get(-908921256)) return new LicenseFilter();
        }
        LicenseComponent component = null;
        bool resolvedByName = false;
        try
        {
            Type type = null;
            // A name without a dot is first tried as a type in this class's namespace, with a
            // fixed suffix, looked up case-insensitively. It is tried in the executing assembly
            // first, then by an assembly-qualified name.
            if (name.IndexOf('.') == -1)
            {
                type = Assembly.GetExecutingAssembly().GetType(typeof(LicenseComponent).Namespace + StringTable.Get(-908939513) + name + StringTable.Get(-908950644), false, true);
                if (type == null)
                {
                    type = Type.GetType(typeof(LicenseComponent).Namespace + StringTable.Get(-908939513) + name + StringTable.Get(-908921174) + Assembly.GetExecutingAssembly().GetName().Name, false, true);
                }
            }
            if (type == null)
            {
                string fullName = name;
                // Names with one particular prefix are rewritten before resolution. On runtime
                // version 4.0 only, an alternate form is tried first, and the rewritten name is
                // the fallback.
                if (name.StartsWith(StringTable.Get(-908921185)))
                {
                    fullName = name.Replace(StringTable.Get(-908921089), StringTable.Get(-908921103));
                    fullName = fullName.Replace(StringTable.Get(-908921109), StringTable.Get(-908921132));
                    fullName = fullName.Replace(StringTable.Get(-908921147), StringTable.Get(-908921132));
                    if (Environment.Version.Major == 4 && Environment.Version.Minor == 0)
                    {
                        type = TypeNameResolver.ResolveType(fullName.Replace(StringTable.Get(-908921132), StringTable.Get(-908921546)), false) ?? TypeNameResolver.ResolveType(fullName, true);
                    }
                    else
                    {
                        type = TypeNameResolver.ResolveType(fullName, true);
                    }
                }
                else
                {
                    type = TypeNameResolver.ResolveType(fullName, true);
                }
                // Set whenever this fallback stage ran, so the created node remembers the exact
                // name it was asked for.
                resolvedByName = true;
            }
            if (type == null || !typeof(LicenseComponent).IsAssignableFrom(type))
            {
                // A resolved type that is not a component gets a specific error if any base type
                // has one particular full name; otherwise the generic not-found error is thrown.
                for (Type baseType = type; baseType != null; baseType = baseType.BaseType)
                {
                    if (baseType.FullName == StringTable.Get(-908921561))
                        throw new LicensingException(StringTable.Get(-908921599), new object[] { type });
                }
                throw new LicensingException(StringTable.Get(-908921489), new object[] { name });
            }
            object instance = Activator.CreateInstance(type);
            component = instance as LicenseComponent;
            if (resolvedByName && component != null)
            {
                component.typeName = name;
            }
            if (component == null)
            {
                throw new LicensingException(StringTable.Get(-908921489), new object[] { name });
            }
        }
        catch (LicenseException)
        {
            throw;
        }
        catch (LicensingException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new LicensingException(StringTable.Get(-908921489), e, new object[] { name });
        }
        return component;
    }
    /// <summary>
    /// With no license attached, a non-null default is returned and a null default throws. With a
    /// license, the stored value is traced, and a null stored value falls back to the default.
    /// </summary>
    protected object ReadValue(string key, object defaultValue, SettingsScope scope)
    {
        if (License == null)
        {
            if (defaultValue != null)
                return defaultValue;
            throw new LicensingException(StringTable.Get(-908922869), new object[] { StringTable.Get(-908919192) });
        }
        object value = License.ReadStoredValue(this, key, scope);
        LicenseValidator.TraceGlobal(StringTable.Get(-908921519),
                                     new object[] { ProductLicense.FormatKey(key), defaultValue, scope, value });
        if (value == null) return defaultValue;
        return value;
    }
    protected object ReadValue(string key, SettingsScope scope)
    {
        return ReadValue(key, null, scope);
    }
    protected object ReadValue(string key)
    {
        return ReadValue(key, null, SettingsScope.SharedOrUser);
    }
    /// <summary>
    /// A license must be attached. Null is accepted. Otherwise only primitives, strings and arrays
    /// of either may be stored: an int[] passes, while a DateTime or decimal throws, since neither
    /// is primitive.
    /// </summary>
    protected void WriteValue(string key, object value, SettingsScope scope)
    {
        if (License == null)
        {
            throw new LicensingException(StringTable.Get(-908922869), new object[] { StringTable.Get(-908919192) });
        }
        if (value != null)
        {
            Type type = value.GetType();
            if (!type.IsPrimitive && !(value is string))
            {
                if (!type.IsArray || (!type.GetElementType().IsPrimitive && type.GetElementType() != typeof(string)))
                {
                    throw new LicensingException(StringTable.Get(-908921471));
                }
            }
        }
        License.StoreValue(this, key, value, scope);
    }
    protected void WriteValue(string key, object value)
    {
        WriteValue(key, value, SettingsScope.SharedOrUser);
    }
    void IChangeNotifier.Reset()
    {
        Reset();
    }
    /// <summary>
    /// The base node only cascades the reset to its existing children.
    /// </summary>
    protected internal virtual void Reset()
    {
        if (HasChildren())
        {
            foreach (LicenseComponent entity in children)
            {
                entity.Reset();
            }
        }
    }
    /// <summary>
    /// Has no effect on a detached node. Throws when the attached license's format version is lower
    /// than the minimum. The overload below also names the feature in the message.
    /// </summary>
    protected void RequireVersion(Version minimumVersion)
    {
        if (License == null) return;
        if (License.GetFormatVersion() < minimumVersion)
        {
            throw new LicensingException(StringTable.Get(-908921377), new object[] { GetName2(), minimumVersion });
        }
    }
    protected void RequireVersion(Version minimumVersion, string featureName)
    {
        if (License == null) return;
        if (License.GetFormatVersion() < minimumVersion)
        {
            throw new LicensingException(StringTable.Get(-908921796), new object[] { featureName, GetName2(), minimumVersion });
        }
    }
    public override string ToString()
    {
        return GetDisplayName();
    }
    /// <summary>
    /// Components of unrelated types are ordered by their position in the license's top-level
    /// component list when both share a license, and otherwise by GetName2. Related types are
    /// compared by their XML text after certain spans are cut out.
    /// </summary>
    public virtual int CompareStructure(LicenseComponent other)
    {
        if (!GetType().IsAssignableFrom(other.GetType()))
        {
            if (other.License == License && License != null)
            {
                return License.GetComponents().IndexOf(this).CompareTo(License.GetComponents().IndexOf(other));
            }
            return GetName2().CompareTo(other.GetName2());
        }
        int index;
        StringBuilder first;
        StringBuilder second = new StringBuilder();
        StringBuilder builder3 = new StringBuilder();
        using (StringWriter swf = new StringWriter(second))
        {
            XmlTextWriter writerf = new XmlTextWriter(swf);
            WriteXml2(writerf, IXmlContext.Normal);
            writerf.Close();
        }
        using (StringWriter sws = new StringWriter(builder3))
        {
            XmlTextWriter writers = new XmlTextWriter(sws);
            other.WriteXml2(writers, IXmlContext.Normal);
            writers.Close();
        }
        first = second;
        // The loop runs exactly twice: once over this node's XML, then over the other node's, and
        // it stops once both have been processed. Each span from the opening marker through the
        // next closing marker is removed, so differences inside those spans do not affect the
        // order.
        while (true)
        {
            string firstS = first.ToString();
            index = firstS.IndexOf(StringTable.Get(-908921832));
            while (index > -1)
            {
                int end = firstS.IndexOf(StringTable.Get(-908921844), index + 5);
                if (end != -1)
                {
                    first.Remove(index, (end - index) + 1);
                    firstS = first.ToString();
                }
                else
                    index += 5;
                index = firstS.IndexOf(StringTable.Get(-908921832), index);
            }
            if (first == builder3)
                break;
            first = builder3;
        }
        // The final order is a culture-sensitive comparison of the two stripped XML strings.
        return second.ToString().CompareTo(builder3.ToString());
    }
    int IComparable.CompareTo(object obj)
    {
        // A null argument sorts before this node. A non-component argument throws
        // InvalidCastException instead of returning an order.
        if (obj == null) return 1;
        if (!(obj is LicenseComponent))
            throw new InvalidCastException();
        return CompareStructure(obj as LicenseComponent);
    }
    object ICloneable.Clone()
    {
        return CloneTree();
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual LicenseComponent CloneTree()
    {
        LicenseComponent clone = Activator.CreateInstance(GetType()) as LicenseComponent;
        StringBuilder xmlString = new StringBuilder();
        using (StringWriter stringWriter = new StringWriter(xmlString))
        {
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            WriteXml2(writer, IXmlContext.Normal);
            writer.Close();
        }
        XmlTextReader reader = new XmlTextReader(xmlString.ToString(), XmlNodeType.Element, null);
        // The clone's ReadXml2 result is ignored, and any children must be rebuilt by the
        // subclass's ReadXml.
        clone.ReadXml2(reader);
        reader.Close();
        RegenerateIds(clone);
        Dictionary<int, LicenseComponent> orgMap = new Dictionary<int, LicenseComponent>();
        Dictionary<int, LicenseComponent> cloMap = new Dictionary<int, LicenseComponent>();
        int counterA = 0;
        MapTree(orgMap, this, ref counterA);
        counterA = 0;
        MapTree(cloMap, clone, ref counterA);
        Dictionary<LicenseComponent, LicenseComponent> dictionary =
            new Dictionary<LicenseComponent, LicenseComponent>();
        foreach (KeyValuePair<int, LicenseComponent> pair in orgMap)
        {
            // The pairing relies on both trees having the same shape, so pre-order index n in one
            // tree is the matching node in the other. The map's key is the clone and its value is
            // the original.
            dictionary[cloMap[pair.Key]] = pair.Value;
        }
        foreach (KeyValuePair<LicenseComponent, LicenseComponent> setClonePair in dictionary)
        {
            setClonePair.Key.OnTreeCloned(dictionary);
        }
        return clone;
    }
    /// <summary>
    /// Numbers nodes in pre-order: the node gets the current counter and then each child subtree
    /// follows in collection order.
    /// </summary>
    private void MapTree(IDictionary<int, LicenseComponent> dictionary,
                         LicenseComponent element, ref int counter)
    {
        dictionary[counter++] = element;
        if (!element.HasChildren()) return;
        foreach (LicenseComponent entity in element.GetChildren())
        {
            MapTree(dictionary, entity, ref counter);
        }
    }
    /// <summary>
    /// Lets a subclass rewire references inside the cloned tree, using the map from clone to
    /// original. The base node does nothing.
    /// </summary>
    protected virtual void OnTreeCloned(IDictionary<LicenseComponent, LicenseComponent> ids)
    {
    }
    /// <summary>
    /// Goes through the Id setter, so each clone raises a change event; editability checks are
    /// no-ops because clones have no license.
    /// </summary>
    private void RegenerateIds(LicenseComponent element)
    {
        element.Id = Guid.NewGuid().ToString(StringTable.Get(-908950506));
        if (element.HasChildren())
        {
            foreach (LicenseComponent entity in element.GetChildren())
            {
                RegenerateIds(entity);
            }
        }
    }
    [SecurityCritical]
    [SecurityPermission(SecurityAction.LinkDemand,
        Flags = SecurityPermissionFlag.SerializationFormatter)]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        using (StringWriter stringWriter = new StringWriter())
        {
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            WriteXml2(writer, IXmlContext.Normal);
            info.AddValue(StringTable.Get(-908950644), stringWriter.ToString());
        }
    }
    /// <summary>
    /// Stored as the shared factory when no other factory type exists. Its null result sends Create
    /// on to the built-in table and reflection.
    /// </summary>
    private sealed class NullComponentFactory : IComponentFactory
    {
        public NullComponentFactory()
        {
        }
        public LicenseComponent Create(string name)
        {
            return null;
        }
    }
    /// <summary>
    /// A factory returns null for names it does not handle, which lets Create fall back to its
    /// other lookups.
    /// </summary>
    public interface IComponentFactory
    {
        LicenseComponent Create(string name);
    }
}
