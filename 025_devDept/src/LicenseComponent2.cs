/*
 * Holds the common state and behaviour of nodes in a license tree: an id, an optional title, an
 * owner license and a child collection created on first use. Property and child changes go to
 * listeners through one delegate, and each added child gets a shared handler so its events are
 * passed up the tree. Nodes persist as one XML element each: WriteXml writes the common
 * attributes, then subclass content, then the children, and ReadNode, Create and ReadXml rebuild
 * them, with Create turning a type string into a concrete class. Cloning, structural comparison
 * and binary serialization all go through this XML form. Stored values are read and written
 * through the owner, so it must be set before they are used.
 */
#region Using directives

using System;
using System.Collections;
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

#endregion

/// <summary>
/// Binary serialization goes through the custom ISerializable path, which stores the node as XML,
/// not through field-by-field serialization.
/// </summary>
[Serializable()]
[ComVisible(true)]
internal abstract class LicenseComponent2 : IDisposable, IEventSource, IComparable, ICloneable, ISerializable, IXmlContent
{
    #region Abstract members

    public abstract string GetProductCode();

    /// <summary>
    /// Fallback name used by GetTitleOrDefault, GetXmlName, version-check messages and comparisons
    /// between unrelated node types.
    /// </summary>
    public abstract string GetDefaultName();

    /// <summary>
    /// WriteXml calls this after the common attributes and before the children. Returning false
    /// stops the whole write with the element still open.
    /// </summary>
    protected abstract bool WriteSpecificContent(XmlWriter writer, SaveOptions options);

    /// <summary>
    /// ReadXml calls this with the reader still on the element's start tag once the common
    /// attributes are taken. ReadXml does not move past the element itself, so this method must
    /// consume it, for example through ReadChildren. A false result makes ReadXml fail.
    /// </summary>
    protected abstract bool ReadSpecificContent(XmlReader reader);

    #endregion

    #region Constructors

    /// <summary>
    /// Concrete subclasses need a public parameterless constructor, because Create and CloneDeep
    /// build instances with Activator.CreateInstance.
    /// </summary>
    protected LicenseComponent2()
    { }

    /// <summary>
    /// Pairs with GetObjectData. The whole node was stored as one XML string under a single key,
    /// and that string is parsed here as an element fragment and loaded through ReadXml. The owner
    /// is not restored, so a node built this way has none until SetOwner is called.
    /// </summary>
    private LicenseComponent2(SerializationInfo info, StreamingContext context)
    {
        XmlTextReader xmlTextReader = new XmlTextReader(info.GetString(StringLookup.GetString(1159765095)), XmlNodeType.Element, null);
        ReadXml(xmlTextReader);
    }

    #endregion Constructors

    #region Events

    void IEventSource.AddHandler(StatusChangedHandler listener)
    {
        // Locking on this instance keeps concurrent adds and removes from losing a combined
        // delegate.
        lock (this)
        {
            _listeners += listener;
        }
    }

    void IEventSource.RemoveHandler(StatusChangedHandler listener)
    {
        lock (this)
        {
            _listeners -= listener;
        }
    }

    /// <summary>
    /// Handles changes to the child collection. Listeners receive an event that names the changed
    /// element and the action. When that element can raise events itself and an owner exists, the
    /// owner is also asked to track the change.
    /// </summary>
    protected void NotifyItemChanged(object sender, string propertyName, CollectionChangeArgs e)
    {
        if (_listeners != null)
        {
            ChangedEventArgs evt = new ChangedEventArgs(propertyName, this, e.GetElement(), e.GetChangeAction());
            _listeners(this, evt);
        }

        if (e.GetElement() is IEventSource && _owner != null)
        {
            Owner.TrackComponent(e);
        }
    }

    /// <summary>
    /// Builds the event only when at least one listener is attached.
    /// </summary>
    protected void NotifyPropertyChanged(string propertyName)
    {
        if (_listeners != null)
        {
            ChangedEventArgs evt = new ChangedEventArgs(propertyName, this);
            _listeners(this, evt);
        }
    }

    /// <summary>
    /// Raises an existing event object again with this node as the sender; UpdateChild uses this to
    /// relay child events up the tree.
    /// </summary>
    protected void NotifyPropertyChanged(ChangedEventArgs evt)
    {
        if (_listeners != null)
        {
            _listeners(this, evt);
        }
    }

    #endregion

    #region IDisposable methods

    public void Dispose()
    {
        Dispose2(true);
        // Keeps the finalizer from running the disposal cascade a second time.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The base sets the disposed flag and cascades with the same flag to each child that exists;
    /// it releases nothing else. A child collection that was never created is not touched.
    /// </summary>
    protected virtual void Dispose2(bool disposing)
    {
        _isDisposed = true;

        if (HasChildren())
        {
            foreach (LicenseComponent2 entity in GetChildren())
            {
                entity.Dispose2(disposing);
            }
        }
    }

    /// <summary>
    /// Lets other types in the assembly run the protected disposal path with an explicit flag,
    /// without suppressing finalization.
    /// </summary>
    internal void DisposeInternal(bool disposing)
    {
        Dispose2(disposing);
    }

    ~LicenseComponent2()
    {
        // Runs the cascade with disposing false when Dispose was never called.
        Dispose2(false);
    }

    public bool IsDisposed()
    {
        return _isDisposed;
    }

    /// <summary>
    /// A base node is never invalid itself. The result is true only when an override somewhere in
    /// the subtree reports true; the search is depth first and stops at the first hit.
    /// </summary>
    public virtual bool HasInvalidDescendant()
    {
        if (HasChildren())
        {
            foreach (LicenseComponent2 entity in GetChildren())
            {
                if (entity.HasInvalidDescendant())
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Title and identifier

    public string GetTitle()
    {
        return _name;
    }

    /// <summary>
    /// Raises a change only when the value differs. Unlike SetIdentifier, it skips the owner's
    /// editability check and accepts null.
    /// </summary>
    public void SetTitle(string name)
    {
        if (_name != name)
        {
            _name = name;
            NotifyPropertyChanged(StringLookup.GetString(1159789893));
        }
    }

    public string GetIdentifier()
    {
        return _id;
    }

    public void SetIdentifier(string id)
    {
        // The editability check runs before the comparison, so even setting the same id can throw
        // when the owner refuses edits.
        EnsureWritable();

        if (_id != id)
        {
            // Null is rejected only when it differs from the current id.
            if (id == null) { throw new ArgumentNullException(Formatter.FormatMessage(StringLookup.GetString(1159789908), new object[] { StringLookup.GetString(1159761415) })); }

            _id = id;
            NotifyPropertyChanged(StringLookup.GetString(1159761415));
        }
    }

    #endregion

    #region Owner

    /// <summary>
    /// Filled on the first call to GetQualifiedId and reused after that.
    /// </summary>
    private string _safeId;
    /// <summary>
    /// Joins the owner's instance id and this node's id with a separator string. The result is
    /// computed once, so an owner is required on the first call.
    /// </summary>
    public string GetQualifiedId()
    {
        if (_safeId == null)
        {
            _safeId = Owner.GetInstanceId() + StringLookup.GetString(1159769408) + _id;
        }

        return _safeId;
    }

    public ActivationLicense Owner
    {
        get { return _owner; }
    }

    public void SetOwner(ActivationLicense value)
    {
        // The check uses the previous owner, so a node without an owner can always be attached.
        // Passing null detaches the node.
        EnsureWritable();
        _owner = value;
        NotifyPropertyChanged(StringLookup.GetString(1159783241));
        OnOwnerChanged(value);
    }

    /// <summary>
    /// Pushes the new owner to the child collection and then to each child through SetOwner, so a
    /// whole subtree moves to the new owner in one call. Children that were never requested are
    /// skipped.
    /// </summary>
    protected virtual void OnOwnerChanged(ActivationLicense value)
    {
        if (_children != null)
        {
            _children.SetOwner(value);
            foreach (LicenseComponent2 entity in _children)
            {
                entity.SetOwner(value);
            }
        }
    }

    /// <summary>
    /// Returns the exact string the node was created from when Create recorded it, and otherwise
    /// the assembly-qualified CLR name. WriteXml writes this as the type attribute, which ReadNode
    /// later passes back to Create.
    /// </summary>
    public virtual string GetTypeName()
    {
        if (_categoryName != null)
            return _categoryName;

        return this.GetType().AssemblyQualifiedName;
    }

    #endregion

    #region Children

    /// <summary>
    /// Creates the collection on first use and subscribes to its changes once. Added elements get
    /// this node's shared UpdateChild handler so their events bubble up, and removed elements lose
    /// it.
    /// </summary>
    public ItemTree GetChildren()
    {
        if (_children == null)
        {
            _children = new ItemTree(_owner, this);

            _children.AddChangedHandler(new ChangeEventHandler((object sender, CollectionChangeArgs e) =>
            {
                NotifyItemChanged(sender, StringLookup.GetString(1159789945), e);

                IEventSource listenerItem = e.GetElement() as IEventSource;
                if (e.GetChangeAction() == CollectionChangeAction.Add)
                {
                    // One delegate instance is created and reused, so RemoveHandler removes
                    // exactly the delegate that AddHandler attached.
                    if (_childListener == null)
                        _childListener = new StatusChangedHandler(UpdateChild);
                    listenerItem.AddHandler(_childListener);
                    return;
                }

                if (e.GetChangeAction() == CollectionChangeAction.Remove)
                {
                    listenerItem.RemoveHandler(_childListener);
                }
            }));
        }

        // Once the owner is disposed, a writable collection is emptied on every call, so callers
        // see an empty tree.
        if (_owner != null && _owner.IsDisposed() && !_children.IsReadOnly)
            _children.Clear2();

        return _children;
    }

    private void UpdateChild(object sender, ChangedEventArgs e)
    {
        NotifyPropertyChanged(e);
    }

    /// <summary>
    /// Returns the internal detachedChildren field as it is; this class never assigns it.
    /// </summary>
    public ItemTree GetDetachedChildren()
    {
        return detachedChildren;
    }

    /// <summary>
    /// Does not create the collection, so the recursive walks in this class use it to avoid
    /// creating empty child trees.
    /// </summary>
    public bool HasChildren()
    {
        return _children != null && _children.Count > 0;
    }

    #endregion

    #region Display names

    public virtual string GetSubtitle()
    {
        return null;
    }

    /// <summary>
    /// Puts the title (or the default name) and the subtitle into a format string. With no
    /// subtitle, only the title is returned. ToString uses this.
    /// </summary>
    public string GetDisplayName()
    {
        string name = GetTitleOrDefault();
        if (GetSubtitle() == null)
        {
            return name;
        }

        return string.Format(StringLookup.GetString(1159789966), name, GetSubtitle());
    }

    /// <summary>
    /// A null title gives the default name. A title that already contains the default name,
    /// ignoring case, is used as it is. Any other title is formatted together with the default
    /// name, so the default name appears exactly once in every case. For example, with a default
    /// name of "Lock", "Main lock" comes back unchanged, while "Main" is combined with "Lock".
    /// </summary>
    public string GetTitleOrDefault()
    {
        if (_name == null)
        {
            return this.GetDefaultName();
        }
        if (_name.IndexOf(GetDefaultName(), System.StringComparison.OrdinalIgnoreCase) != -1)
        {
            return _name;
        }

        return string.Format(StringLookup.GetString(1159763542), _name, GetDefaultName());
    }

    #endregion

    /// <summary>
    /// Set by the parent's ValidateInOrder once this node has passed; nothing in this class clears
    /// it.
    /// </summary>
    public bool IsValidated()
    {
        return validated;
    }

    #region Validation

    public virtual string GetDescription()
    {
        return null;
    }

    public virtual IList<string> GetFeatures()
    {
        return null;
    }

    /// <summary>
    /// Hidden from the debugger and stepped over. The base result depends only on the children:
    /// Valid for a leaf, and otherwise whatever the child collection's ValidateAll returns.
    /// </summary>
    [DebuggerHidden]
    [DebuggerStepThrough]
    public virtual ValidationResult Validate(LicenseSession session)
    {
        CallerGuard.ThrowIfNull(session, StringLookup.GetString(1159789983));

        return ValidateCore(session);
    }

    private ValidationResult ValidateCore(LicenseSession session)
    {
        CallerGuard.ThrowIfNull(session, StringLookup.GetString(1159789983));

        if (!HasChildren())
        {
            return ValidationResult.Valid;
        }

        return _children.ValidateAll(session);
    }

    public virtual ValidationResult ValidateInOrder(LicenseSession session)
    {
        CallerGuard.ThrowIfNull(session, StringLookup.GetString(1159789983));

        return ValidateInOrderCore(session);
    }

    /// <summary>
    /// Validates the children one at a time and logs before and after each one. It stops at the
    /// first result that is not Valid and returns it. The recursion goes through the virtual
    /// ValidateInOrder, so subclass overrides take part.
    /// </summary>
    private ValidationResult ValidateInOrderCore(LicenseSession session)
    {
        if (HasChildren())
        {
            foreach (LicenseComponent2 entity in _children)
            {
                session.LogMessage(StringLookup.GetString(1159789997), new object[] { entity, entity.GetIdentifier() });
                ValidationResult result = entity.ValidateInOrder(session);
                session.LogMessage(StringLookup.GetString(1159790028), new object[] { entity, entity.GetIdentifier(), result });
                if (result != ValidationResult.Valid)
                {
                    return result;
                }
                // Set only after a Valid result, so the failing child and any later children keep
                // their previous flag.
                entity.validated = true;
            }
        }

        return ValidationResult.Valid;
    }

    /// <summary>
    /// The base result is Valid for a leaf, and otherwise whatever the child collection's
    /// GetLowestResult returns.
    /// </summary>
    public virtual ValidationStatus GetValidationOutcome(LicenseSession session)
    {
        return GetValidationOutcomeCore(session);
    }

    private ValidationStatus GetValidationOutcomeCore(LicenseSession session)
    {
        if (HasChildren())
        {
            return _children.GetLowestResult(session);
        }

        return ValidationStatus.Valid;
    }
    #endregion

    #region XmlSerialization

    /// <summary>
    /// Writes one element per node. It contains a name attribute from GetXmlName, an optional type
    /// attribute, the id every time, and the title only for SaveOptions.Normal when it is not
    /// empty. Subclass content and the children follow. Any false result returns at once, before
    /// the end tag is written.
    /// </summary>
    internal bool WriteXml(XmlWriter xmlWriter, SaveOptions m)
    {
        CallerGuard.ThrowIfNull(xmlWriter, StringLookup.GetString(1159763521));

        xmlWriter.WriteStartElement(StringLookup.GetString(1159765095));
        xmlWriter.WriteAttributeString(StringLookup.GetString(1159790056), GetXmlName());

        // A node created from a type string, or a class from another assembly, writes its type
        // attribute. Built-in classes created directly leave it out, and ReadNode then falls back
        // to the name attribute.
        if (_categoryName != null || GetType().Assembly.FullName != typeof(LicenseComponent2).Assembly.FullName)
        {
            if (GetTypeName() != null)
            {
                xmlWriter.WriteAttributeString(StringLookup.GetString(1159790051), GetTypeName());
            }
        }

        xmlWriter.WriteAttributeString(StringLookup.GetString(1159783523), _id);
        if (m == SaveOptions.Normal)
        {
            if (_name != null && _name.Length > 0)
            {
                xmlWriter.WriteAttributeString(StringLookup.GetString(1159790065), _name);
            }
        }

        if (!WriteSpecificContent(xmlWriter, m))
        {
            return false;
        }

        if (!WriteChildren(xmlWriter, m))
        {
            return false;
        }

        xmlWriter.WriteEndElement();

        return true;
    }

    /// <summary>
    /// Writes the children depth first. The first child that fails stops the loop, so part of the
    /// output may already be in the writer.
    /// </summary>
    protected virtual bool WriteChildren(XmlWriter xmlWriter, SaveOptions m)
    {
        if (HasChildren())
        {
            foreach (LicenseComponent2 entity in _children)
            {
                if (!entity.WriteXml(xmlWriter, m))
                {
                    return false;
                }
            }
        }

        return true;
    }

    bool IXmlContent.WriteXml(XmlWriter xmlWriter, SaveOptions m)
    {
        return WriteXml(xmlWriter, m);
    }

    /// <summary>
    /// Reads the common attributes from the element the reader is on. A different element name
    /// returns false. A missing or mismatching name attribute throws. A missing id gets a fresh
    /// GUID, and the title may stay null. Everything else, including the children, is left to
    /// ReadSpecificContent.
    /// </summary>
    internal bool ReadXml(XmlReader xmlReader)
    {
        CallerGuard.ThrowIfNull(xmlReader, StringLookup.GetString(1159763749));

        xmlReader.MoveToContent();

        if (xmlReader.Name != StringLookup.GetString(1159765095))
        {
            return false;
        }

        string typeAttribute = xmlReader.GetAttribute(StringLookup.GetString(1159790056));
        if (typeAttribute == null)
        {
            throw new LicensingException(StringLookup.GetString(1159782945), new object[] { StringLookup.GetString(1159790056), StringLookup.GetString(1159765095) });
        }

        // Case-sensitive comparison under the invariant culture. The stored name must equal this
        // class's GetXmlName, so an element cannot be read into a different node type.
        if (string.Compare(typeAttribute, GetXmlName(), false, CultureInfo.InvariantCulture) != 0)
        {
            throw new LicensingException(StringLookup.GetString(1159789568), new object[] { typeAttribute, StringLookup.GetString(1159790056) });
        }

        _id = xmlReader.GetAttribute(StringLookup.GetString(1159783523));
        if (_id == null)
        {
            // Uses the same format string as the field initializer, so read nodes and new nodes
            // get ids in one style.
            _id = Guid.NewGuid().ToString(StringLookup.GetString(1159766508));
        }

        _name = xmlReader.GetAttribute(StringLookup.GetString(1159790065));

        if (!ReadSpecificContent(xmlReader))
        {
            return false;
        }

        return true;
    }

    bool IXmlContent.ReadXml(XmlReader xmlReader)
    {
        return ReadXml(xmlReader);
    }

    /// <summary>
    /// Builds a child from the current element with this node's owner and appends it. It returns
    /// false when no node could be built, and that stops ReadChildren.
    /// </summary>
    protected bool ReadChild(XmlReader xmlReader)
    {
        LicenseComponent2 entity = ReadNode(xmlReader, _owner);

        if (entity != null)
        {
            GetChildren().Add5(entity);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Expects the reader on this node's start tag. An empty element is consumed with one Read.
    /// Otherwise the loop steps inside and parses start tags with the node tag as children. The
    /// first node that is not a start tag ends the loop.
    /// </summary>
    protected bool ReadChildren(XmlReader xmlReader)
    {
        if (xmlReader.IsEmptyElement)
        {
            xmlReader.Read();
            return true;
        }

        xmlReader.Read();
        xmlReader.MoveToContent();

        while (!xmlReader.EOF)
        {
            if (xmlReader.IsStartElement())
            {
                if (xmlReader.Name == StringLookup.GetString(1159765095))
                {
                    if (!ReadChild(xmlReader))
                    {
                        return false;
                    }
                }
                else
                {
                    xmlReader.Read();
                }
            }
            else
            {
                // Consumes that closing node so the caller's reader is left after it.
                xmlReader.Read();
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Prefers the type attribute and falls back to the name attribute, then builds the instance
    /// with Create. It returns null for an element that is not a node, for missing type
    /// information, or for a failed read. Exceptions from Create are passed on.
    /// </summary>
    public static LicenseComponent2 ReadNode(XmlReader xmlReader, ActivationLicense owner)
    {
        xmlReader.MoveToContent();

        if (xmlReader.IsStartElement() && xmlReader.Name == StringLookup.GetString(1159765095))
        {
            string serializeCategoryAttribute = xmlReader.GetAttribute(StringLookup.GetString(1159790051));
            if (serializeCategoryAttribute == null)
            {
                serializeCategoryAttribute = xmlReader.GetAttribute(StringLookup.GetString(1159790056));
            }
            if (serializeCategoryAttribute == null)
            {
                return null;
            }

            LicenseComponent2 entity = Create(serializeCategoryAttribute);
            if (entity != null)
            {
                // The owner is set before ReadXml, so ReadChild inside the subclass read passes
                // the same owner down to grandchildren.
                entity.SetOwner(owner);
            }

            if (entity == null || !entity.ReadXml(xmlReader))
            {
                return null;
            }

            return entity;
        }

        return null;
    }

    /// <summary>
    /// When the class name ends with the node tag string, the last five characters are removed.
    /// Otherwise the default name is used with one lookup string removed. The result is both
    /// written as the name attribute and required to match on read.
    /// </summary>
    protected internal virtual string GetXmlName()
    {
        string className = this.GetType().Name;

        if (className.EndsWith(StringLookup.GetString(1159765095)))
        {
            return className.Substring(0, className.Length - 5);
        }

        return GetDefaultName().Replace(StringLookup.GetString(1159766025), string.Empty);
    }

    /// <summary>
    /// Shortens only the subtitle, never the title. When the subtitle is longer than maxLength, it
    /// keeps maxLength-3 characters plus a marker if maxLength is above 3, and otherwise keeps
    /// maxLength characters. For example, maxLength 10 with a 25-character subtitle keeps 7
    /// characters and the marker; maxLength 2 keeps 2 characters.
    /// </summary>
    public virtual string GetTruncatedDisplayName(int maxLength)
    {
        string name = GetTitleOrDefault();
        string title = GetSubtitle();
        if (title == null)
        {
            return name;
        }

        if (title.Length > maxLength)
        {
            title = maxLength > 3 ? title.Substring(0, maxLength - 3) + StringLookup.GetString(1159789611) : title.Substring(0, maxLength);
        }

        return string.Format(StringLookup.GetString(1159789966), name, title);
    }
    #endregion

    #region DocumentData

    /// <summary>
    /// A node without an owner is always writable; otherwise the owner's EnsureEditable decides.
    /// </summary>
    protected void EnsureWritable()
    {
        if (_owner != null)
            _owner.EnsureEditable();
    }

    /// <summary>
    /// Gives this node's position, counting from 0, in a pre-order walk over all of the owner's
    /// licenses; it returns -1 without an owner or when the node is not found. For example, with
    /// top-level A (children A1 and A2) followed by B, the positions are A=0, A1=1, A2=2 and B=3.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public int GetIndex2()
    {
        int i = 0;
        if (_owner == null)
            return -1;

        return GetIndex2(_owner.GetLicenses(), this, ref i);
    }

    /// <summary>
    /// The counter is shared through ref, so numbering continues across subtrees. A subtree that
    /// does not contain the node leaves the counter advanced past all of its nodes.
    /// </summary>
    private static int GetIndex2(ItemTree children, LicenseComponent2 entity, ref int i)
    {
        foreach (LicenseComponent2 child in children)
        {
            if (child == entity)
            {
                return i;
            }
            else
            {
                i++;
                if (child.HasChildren())
                {
                    int index = GetIndex2(child.GetChildren(), entity, ref i);
                    if (index != -1)
                    {
                        return index;
                    }
                }
            }
        }

        return -1;
    }

    #endregion

    #region Type creation

    public static ITypeResolver GetTypeResolver()
    {
        return _typeResolver;
    }

    /// <summary>
    /// The resolver is shared by every Create call in the process. Setting null makes the next
    /// Create search for one again.
    /// </summary>
    public static void SetTypeResolver(ITypeResolver value)
    {
        _typeResolver = value;
    }

    /// <summary>
    /// Turns a type string into a new node, trying in order the pluggable resolver, a built-in
    /// table and then reflection. Only nodes from the resolver or from TypeResolver-based
    /// reflection record the string in _categoryName and later write it back as their type
    /// attribute.
    /// </summary>
    public static LicenseComponent2 Create(string type)
    {
        CallerGuard.ThrowIfNull(type, StringLookup.GetString(1159763770));

        // Looks for a resolver on first use by taking the first concrete ITypeResolver the scan of
        // this assembly meets, other than the null one. If some types fail to load, it scans the
        // ones that did load. With none found, the null resolver is installed so the scan is not
        // repeated.
        if (GetTypeResolver() == null)
        {
            Type[] types;
            try
            {
                types = typeof(LicenseComponent2).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }

            foreach (var t in types)
            {
                if (t != null && !t.IsAbstract && !t.IsInterface && (t != typeof(NullTypeResolver)) && typeof(ITypeResolver).IsAssignableFrom(t))
                {
                    SetTypeResolver(Activator.CreateInstance(t) as ITypeResolver);
                    break;
                }
            }
            if (GetTypeResolver() == null)
            {
                SetTypeResolver(new NullTypeResolver());
            }
        }

        // A resolver match takes priority over every built-in mapping.
        LicenseComponent2 child = GetTypeResolver().ResolveType(type);
        if (child != null)
        {
            child._categoryName = type;
            return child;
        }

        // The built-in table is keyed first on the string length and, for most lengths, then on
        // one character (the first or the second, depending on the group). A full comparison runs
        // before returning. Strings that do not match fall through to reflection, and nodes built
        // here get no _categoryName.
        switch (type.Length)
        {
            case 10:
                switch (type[0])
                {
                    case 'A':
                        if (type == StringLookup.GetString(1159760406))
                        {
                            return new LicenseItem();
                        }
                        break;
                    case 'D':
                        if (type == StringLookup.GetString(1159762034))
                        {
                            return new ExpiryNode();
                        }
                        break;
                    case 'T':
                        if (type == StringLookup.GetString(1159789629))
                        {
                            return new MeterNode();
                        }
                        break;
                }
                break;

            case 4:
                switch (type[1])
                {
                    case 'e':
                        if (type == StringLookup.GetString(1159762938))
                        {
                            return new LicenseRule();
                        }
                        break;
                    case 'i':
                        if (type == StringLookup.GetString(1159789652))
                        {
                            return new ProductLicense2();
                        }
                        break;
                    case 'y':
                        if (type == StringLookup.GetString(1159789679))
                        {
                            return new TypeFilterSettings();
                        }
                        break;
                }
                break;

            case 7:
                switch (type[0])
                {
                    case 'F':
                        if (type == StringLookup.GetString(1159784855))
                        {
                            return new FeatureSet();
                        }
                        break;
                    case 'I':
                        if (type == StringLookup.GetString(1159784294))
                        {
                            return new LicenseFeature2();
                        }
                        break;
                    case 'R':
                        if (type == StringLookup.GetString(1159789681))
                        {
                            return new VersionNode();
                        }
                        break;
                    case 'S':
                        if (type == StringLookup.GetString(1159789703))
                        {
                            return new LicenseCollection();
                        }
                        break;
                    case 'U':
                        if (type == StringLookup.GetString(1159789717))
                        {
                            return new LeaseNode();
                        }
                        break;
                    case 'V':
                        if (type == StringLookup.GetString(1159789739))
                        {
                            return new LicenseVersionRange();
                        }
                        break;
                    default:
                        break;
                }
                break;

            case 13:
                switch (type[0])
                {
                    case 'F':
                        if (type == StringLookup.GetString(1159789753))
                        {
                            return new LicenseFeatureRule();
                        }
                        break;
                    case 'L':
                        if (type == StringLookup.GetString(1159789765))
                        {
                            return new LicenseComponent();
                        }
                        break;
                    case 'R':
                        if (type == StringLookup.GetString(1159789777))
                        {
                            return new SeatNode();
                        }
                        break;
                }
                break;

            case 9:
                switch (type[0])
                {
                    case 'I':
                        if (type == StringLookup.GetString(1159789821))
                        {
                            return new IpRangeLicense();
                        }
                        break;
                    case 'P':
                        if (type == StringLookup.GetString(1159789325))
                        {
                            return new LockNode();
                        }
                        break;
                }
                break;

            case 6:
                switch (type[1])
                {
                    case 'c':
                        if (type == StringLookup.GetString(1159789330))
                        {
                            return new LicenseValidator();
                        }
                        break;
                    case 'n':
                        if (type == StringLookup.GetString(1159789341))
                        {
                            return new InternetConnectionRule();
                        }
                        break;
                    case 'p':
                        if (type == StringLookup.GetString(1159789351))
                        {
                            return new LicenseOptions();
                        }
                        break;
                }
                break;

            case 2:
                switch (type[1])
                {
                    case 'S':
                        if (type == StringLookup.GetString(1159789389))
                        {
                            return new ProductFilter();
                        }
                        break;
                    case 'r':
                        if (type == StringLookup.GetString(1159789364))
                        {
                            return new ItemNode();
                        }
                        break;
                }
                break;

            case 5:
                switch (type[0])
                {
                    case 'R':
                        if (type == StringLookup.GetString(1159789393))
                        {
                            return new ProtectedType();
                        }
                        break;
                    case 'S':
                        if (type == StringLookup.GetString(1159789413))
                        {
                            return new ComponentGroup();
                        }
                        break;
                    case 'T':
                        if (type == StringLookup.GetString(1159789433))
                        {
                            return new LicenseFeature();
                        }
                        break;
                }
                break;

            case 11:
                if (type == StringLookup.GetString(1159763202))
                {
                    return new SemaphoreLicenseValidator();
                }
                break;

            case 15:
                if (type == StringLookup.GetString(1159789646))
                {
                    return new FeatureNode();
                }
                break;

            case 8:
                if (type == StringLookup.GetString(1159789666))
                {
                    // This one known string is refused outright and never reaches reflection.
                    throw new System.NotSupportedException(StringLookup.GetString(1159789484));
                }
                break;

            case 12:
                if (type == StringLookup.GetString(1159789382))
                {
                    return new ProductLicense();
                }
                break;

            case 3:
                if (type == StringLookup.GetString(1159789453))
                {
                    return new UsageLimit();
                }
                break;

            case 14:
                if (type == StringLookup.GetString(1159789447))
                {
                    return new LicenseStatusCheck();
                }
                break;
        }

        LicenseComponent2 entity = null;
        bool fromTypeResolver = false;

        try
        {
            Type t = null;

            // A name without a dot is first looked up as a class in this class's namespace with
            // the node tag appended, inside this assembly, and then through Type.GetType with an
            // assembly suffix. Both lookups ignore case and return null instead of throwing.
            if (type.IndexOf('.') == -1)
            {
                t = Assembly.GetExecutingAssembly().GetType(typeof(LicenseComponent2).Namespace + StringLookup.GetString(1159769408) + type + StringLookup.GetString(1159765095), false, true);
                if (t == null)
                    t = Type.GetType(typeof(LicenseComponent2).Namespace + StringLookup.GetString(1159769408) + type + StringLookup.GetString(1159789489) + Assembly.GetExecutingAssembly().GetName().Name, false, true);
            }

            if (t == null)
            {
                string st = type;
                // Strings with a certain prefix are rewritten by several replacements before the
                // lookup. On a 4.0 runtime, a further rewrite is tried without throwing before the
                // lookup that does throw.
                if (type.StartsWith(StringLookup.GetString(1159789510)))
                {
                    st = type.Replace(StringLookup.GetString(1159789542), StringLookup.GetString(1159789560));
                    st = st.Replace(StringLookup.GetString(1159789554), StringLookup.GetString(1159789059));
                    st = st.Replace(StringLookup.GetString(1159789100), StringLookup.GetString(1159789059));
                    if (Environment.Version.Major == 4 && Environment.Version.Minor == 0)
                    {
                        t = TypeResolver.ResolveType(st.Replace(StringLookup.GetString(1159789059), StringLookup.GetString(1159789117)), false) ?? TypeResolver.ResolveType(st, true);
                    }
                    else
                    {
                        t = TypeResolver.ResolveType(st, true);
                    }
                }
                else
                {
                    t = TypeResolver.ResolveType(st, true);
                }

                // Set whenever this branch runs, so the original string is kept as the node's type
                // name.
                fromTypeResolver = true;
            }

            // A resolved type outside the node hierarchy throws. A more specific message is used
            // when any type in its base chain has a full name matching a lookup string.
            if (t != null && !typeof(LicenseComponent2).IsAssignableFrom(t))
            {
                for (Type currentType = t; currentType != null; currentType = currentType.BaseType)
                {
                    if (currentType.FullName == StringLookup.GetString(1159789134))
                    {
                        throw new LicensingException(StringLookup.GetString(1159789160), new object[] { t });
                    }
                }

                throw new LicensingException(StringLookup.GetString(1159789174), new object[] { type });
            }

            // Needs a public parameterless constructor. A failure here reaches the general catch
            // and is wrapped.
            object instance = Activator.CreateInstance(t);
            entity = instance as LicenseComponent2;
            if (fromTypeResolver && entity != null)
            {
                entity._categoryName = type;
            }
            if (entity == null)
            {
                throw new LicensingException(StringLookup.GetString(1159789174), new object[] { type });
            }
        }
        catch (System.ComponentModel.LicenseException)
        {
            throw;
        }
        catch (LicensingException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Licensing exceptions of both kinds pass through unchanged above. Any other failure
            // is wrapped, with the type string in the message and the original exception attached.
            throw new LicensingException(StringLookup.GetString(1159789174), ex, new object[] { type });
        }

        return entity;
    }

    #endregion

    #region Stored values

    /// <summary>
    /// Reads a stored value through the owner and returns commit as the default when the stored
    /// value is null. Without an owner, a non-null default is returned, and otherwise the method
    /// throws. Each read through the owner is logged with the value name masked.
    /// </summary>
    protected object GetValue(string valueName, object commit, AccessMode mode)
    {
        if (Owner == null)
        {
            if (commit != null)
            {
                return commit;
            }

            throw new LicensingException(StringLookup.GetString(1159789908), new object[] { StringLookup.GetString(1159783241) });
        }

        object old = Owner.ReadStoredValue(this, valueName, mode);

        LicenseSession.WriteLog(StringLookup.GetString(1159789208), new object[] { ActivationLicense.MaskKey(valueName), commit, mode, old });

        if (old != null)
            return old;

        return commit;
    }

    protected object GetValue(string valueName, AccessMode mode)
    {
        return GetValue(valueName, null, mode);
    }

    protected object GetValue(string valueName)
    {
        return GetValue(valueName, null, AccessMode.SharedOrUser);
    }

    /// <summary>
    /// Requires an owner. Only null, primitives, strings and arrays of primitives or strings are
    /// accepted, and anything else throws before the owner is touched. For example, int[] and
    /// string[] pass, while a DateTime or a List&lt;int&gt; throws.
    /// </summary>
    protected void SetValue(string valueName, object value, AccessMode mode)
    {
        if (Owner == null)
        {
            throw new LicensingException(StringLookup.GetString(1159789908), new object[] { StringLookup.GetString(1159783241) });
        }

        if (value != null)
        {
            Type type = value.GetType();

            if (!type.IsPrimitive && !(value is string))
            {
                if (!type.IsArray || (!type.GetElementType().IsPrimitive && type.GetElementType() != typeof(string)))
                {
                    throw new LicensingException(StringLookup.GetString(1159789288));
                }
            }
        }

        Owner.WriteStoredValue(this, valueName, value, mode);
    }

    protected void SetValue(string valueName, object value)
    {
        // Uses the same default access mode as the short GetValue overloads.
        SetValue(valueName, value, AccessMode.SharedOrUser);
    }

    #endregion

    #region IEventSource Members

    void IEventSource.Clear2()
    {
        Clear2();
    }

    /// <summary>
    /// The base clears nothing itself. It recurses into the children that exist, so overrides run
    /// across the whole subtree.
    /// </summary>
    protected internal virtual void Clear2()
    {
        if (HasChildren())
        {
            foreach (LicenseComponent2 child in _children)
            {
                child.Clear2();
            }
        }
    }

    #endregion

    #region Ensures

    /// <summary>
    /// Throws when the owner's format version is lower than the required version; a node without an
    /// owner always passes. For example, an owner on 2.0 with 2.1 required throws, and equal
    /// versions pass.
    /// </summary>
    protected void RequireVersion(Version version)
    {
        if (Owner == null)
            return;

        if (Owner.GetFormatVersion() < version)
            throw new LicensingException(StringLookup.GetString(1159788806), new object[] { GetDefaultName(), version });
    }

    /// <summary>
    /// The same check, with the caller's message placed first in the formatted error.
    /// </summary>
    protected void RequireVersion(Version version, string message)
    {
        if (Owner == null)
            return;

        if (Owner.GetFormatVersion() < version)
            throw new LicensingException(StringLookup.GetString(1159788843), new object[] { message, GetDefaultName(), version });
    }

    #endregion

    #region ToString

    public override string ToString()
    {
        return GetDisplayName();
    }

    #endregion

    #region IComparable and ICloneable Members

    /// <summary>
    /// When other is not of this node's type, the two nodes are ordered by flat position if they
    /// share an owner, and otherwise by default name. When it is, both are written to XML in Normal
    /// mode and the segments between two lookup markers are removed from each text. The remaining
    /// strings are then compared, so nodes that differ only inside those segments compare equal.
    /// </summary>
    public virtual int CompareStructure(LicenseComponent2 other)
    {
        if (!GetType().IsAssignableFrom(other.GetType()))
        {
            if (other.Owner == Owner && Owner != null)
            {
                return Owner.GetLicenses().IndexOfFlat(this).CompareTo(Owner.GetLicenses().IndexOfFlat(other));
            }
            else
            {
                return GetDefaultName().CompareTo(other.GetDefaultName());
            }
        }
        else
        {
            StringBuilder sb1, sb2;
            string s;

            sb1 = new StringBuilder();
            sb2 = new StringBuilder();

            StringWriter xw1 = new StringWriter(sb1);

            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(xw1))
            {
                WriteXml(xmlTextWriter, SaveOptions.Normal);
                xmlTextWriter.Close();
            }

            StringWriter xw2 = new StringWriter(sb2);

            using (XmlTextWriter xmlTextWriter2 = new XmlTextWriter(xw2))
            {
                other.WriteXml(xmlTextWriter2, SaveOptions.Normal);
                xmlTextWriter2.Close();
            }


            // The loop runs twice, first over sb1 and then over sb2.
            var first = sb1;

            while (true)
            {
                s = first.ToString();

                int index = s.IndexOf(StringLookup.GetString(1159788871));
                while (index > -1)
                {
                    // Looks for the closing marker starting five characters past the opening one.
                    // When there is no closing marker, the search moves on five characters.
                    int lastIndex = s.IndexOf(StringLookup.GetString(1159788891), index + 5);
                    if (lastIndex != -1)
                    {
                        // Removes everything from the opening marker through the first character
                        // of the closing marker. The string is refreshed because the removal
                        // shifts every later index.
                        first.Remove(index, lastIndex - index + 1);
                        s = first.ToString();
                    }
                    else
                    {
                        index += 5;
                    }
                    index = s.IndexOf(StringLookup.GetString(1159788871), index);
                }

                if (first == sb1)
                {
                    first = sb2;
                }
                else
                {
                    break;
                }
            }

            return sb1.ToString().CompareTo(sb2.ToString());
        }
    }

    int IComparable.CompareTo(object obj)
    {
        // Null sorts before any node; an argument that is not a node throws.
        if (obj == null)
        {
            return 1;
        }

        if (!(obj is LicenseComponent2))
        {
            throw new InvalidCastException();
        }

        return CompareStructure(obj as LicenseComponent2);
    }

    object ICloneable.Clone()
    {
        return CloneDeep();
    }

    /// <summary>
    /// Copies the node by an XML round trip into a new instance of the same runtime type, then
    /// gives every node in the copy a new GUID id. The copy has no owner, so SetIdentifier's
    /// editability check never blocks the new ids. Both trees are then numbered in pre-order, and
    /// nodes at the same position are paired. Each copy node gets UpdateReferences with a map from
    /// copy nodes to original nodes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual LicenseComponent2 CloneDeep()
    {
        LicenseComponent2 newEntity = Activator.CreateInstance(this.GetType()) as LicenseComponent2;

        StringBuilder sb1 = new StringBuilder();
        StringWriter xw1 = new StringWriter(sb1);

        using (XmlTextWriter xmlTextWriter = new XmlTextWriter(xw1))
        {
            WriteXml(xmlTextWriter, SaveOptions.Normal);
            xmlTextWriter.Close();
        }

        using (XmlTextReader xmlTextReader = new XmlTextReader(sb1.ToString(), XmlNodeType.Element, null))
        {
            newEntity.ReadXml(xmlTextReader);
            xmlTextReader.Close();
        }

        CreateNewIds(newEntity);

        // The pairing assumes the copy has the same pre-order shape as the source; the dic2 lookup
        // throws if the copy has fewer nodes.
        Dictionary<int, LicenseComponent2> dic1 = new Dictionary<int, LicenseComponent2>();
        int idx = 0;
        CreateIndex(dic1, this, ref idx);
        Dictionary<int, LicenseComponent2> dic2 = new Dictionary<int, LicenseComponent2>();
        idx = 0;
        CreateIndex(dic2, newEntity, ref idx);
        var dicRes = new Dictionary<LicenseComponent2, LicenseComponent2>();
        foreach (var kvp in dic1)
        {
            dicRes[dic2[kvp.Key]] = kvp.Value;
        }

        foreach (var kvp in dicRes)
        {
            kvp.Key.UpdateReferences(dicRes);
        }

        return newEntity;
    }

    /// <summary>
    /// Numbers nodes in pre-order with a shared counter, in the same order GetIndex2 uses.
    /// </summary>
    private void CreateIndex(IDictionary<int, LicenseComponent2> index, LicenseComponent2 item, ref int idx)
    {
        index[idx++] = item;
        if (item.HasChildren())
        {
            foreach (LicenseComponent2 child in item.GetChildren())
            {
                CreateIndex(index, child, ref idx);
            }
        }
    }

    /// <summary>
    /// Called on each node of a new clone with a map from clone node to original node; the base has
    /// nothing to remap.
    /// </summary>
    protected virtual void UpdateReferences(IDictionary<LicenseComponent2, LicenseComponent2> index)
    { }

    /// <summary>
    /// Replaces the ids across the whole subtree, so a clone does not share ids with its source.
    /// </summary>
    private void CreateNewIds(LicenseComponent2 entity)
    {
        entity.SetIdentifier(Guid.NewGuid().ToString(StringLookup.GetString(1159766508)));

        if (entity.HasChildren())
        {
            foreach (LicenseComponent2 child in entity.GetChildren())
            {
                CreateNewIds(child);
            }
        }
    }

    #endregion

    #region ISerializable Members

    [SecurityCritical]
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        using (StringWriter xw1 = new StringWriter())
        {
            XmlTextWriter xmlTextWriter = new XmlTextWriter(xw1);
            WriteXml(xmlTextWriter, SaveOptions.Normal);
            info.AddValue(StringLookup.GetString(1159765095), xw1.ToString());
        }
    }

    #endregion

    #region fields

    /// <summary>
    /// Supplies stored values, editability checks, the qualified id and the format version. It is
    /// set through SetOwner and left out of serialization.
    /// </summary>
    [NonSerialized()]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ActivationLicense _owner;

    /// <summary>
    /// The string Create used when the node came from the resolver or from TypeResolver-based
    /// reflection; otherwise null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string _categoryName;

    /// <summary>
    /// Changed only through the IEventSource add and remove methods.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private StatusChangedHandler _listeners;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isDisposed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _name;

    /// <summary>
    /// Stays null until GetChildren is first called.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ItemTree _children;

    /// <summary>
    /// A single delegate attached to every added child, created on the first add.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private StatusChangedHandler _childListener;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ItemTree detachedChildren;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool validated;

    /// <summary>
    /// Static, so one resolver is shared by all node types.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static ITypeResolver _typeResolver;

    /// <summary>
    /// Set at construction and never changed in this class; unlike _id, it is not read from XML.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string instanceGuid = Guid.NewGuid().ToString();

    /// <summary>
    /// Default id given at construction; ReadXml replaces it with the stored id when there is one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _id = Guid.NewGuid().ToString(StringLookup.GetString(1159766508));
    #endregion

    #region TypeResolver
    /// <summary>
    /// Installed when no other resolver is found. It always returns null, so Create falls through
    /// to its own lookups.
    /// </summary>
    private sealed class NullTypeResolver : ITypeResolver
    {
        public NullTypeResolver()
        { }

        public LicenseComponent2 ResolveType(string type)
        {
            return null;
        }
    }

    /// <summary>
    /// Returning a node claims the type string; returning null leaves the string to Create's
    /// built-in table and reflection.
    /// </summary>
    public interface ITypeResolver
    {
        LicenseComponent2 ResolveType(string type);
    }

    #endregion TypeResolver
}
