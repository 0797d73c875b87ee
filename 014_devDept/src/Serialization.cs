/*
 * Typed list wrappers and a node descriptor that holds properties, child nodes, attributes, an
 * optional detail node and an icon path, and saves or loads them as XML. Each sub-collection's
 * change event goes through a descriptor handler that pushes the sender, tags the event with a
 * property name, and re-raises it on the descriptor's own event unless a BeginUpdate/EndUpdate
 * batch is open. Seal locks the descriptor, and later ReadXml or SetDetailNode calls throw.
 * ReadXml clears the current state before it fills it again, and WriteXml emits an element only
 * when HasContent finds something to save. NameList reads and writes flat lists of name elements
 * and can look names up without regard to case.
 */
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Xml;
using System;
using System.Drawing;
using System.Threading;

[Serializable]
internal sealed class NamedNodeCollection : ObjectListBase
{
    public NamedNodeCollection() : base() { }

    [System.Runtime.CompilerServices.IndexerName("IndexerEx")]
    public NamedNode this[int index]
    {
        get { return GetItems()[index] as NamedNode; }
        set { GetItems()[index] = value; }
    }

    /// <summary>
    /// Returns the first node whose GetName matches case-insensitively, or null when none matches
    /// or the list is empty.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("IndexerEx")]
    public NamedNode this[string name]
    {
        get
        {
            foreach(NamedNode a in (IEnumerable)this)
                if(string.Compare(a.GetName(), name, true) == 0)
                    return a;
            return null;
        }
    }

    public void AppendItem(NamedNode a)
    {
        GetItems().Add(a);
    }

    public void InsertItemAt(int index, NamedNode a)
    {
        GetItems().Insert(index, a);
    }

    public void RemoveItem(NamedNode a)
    {
        GetItems().Remove(a);
    }

    public void CopyItemsTo(NamedNode[] array, int index)
    {
        GetItems().CopyTo(array, index);
    }

    public int IndexOfItem(NamedNode a)
    {
        return GetItems().IndexOf(a);
    }

    public bool ContainsItem(NamedNode a)
    {
        return (GetItems().Contains(a));
    }
}

[Serializable]
internal sealed class NodeDescriptor : NodeBase, IXmlPersistable
{
    /// <summary>
    /// Combined delegate of all subscribers, changed only by the compare-exchange loops below.
    /// </summary>
    private ItemChangedHandler changed;
    private object icon;
    private string iconPath;
    private DetailNode detailNode;
    private int updateCount;
    private bool isSealed;
    private readonly ChildNodes childNodes = new ChildNodes();
    private readonly NodeProperties nodeProperties = new NodeProperties();
    private readonly NodeAttributes nodeAttributes = new NodeAttributes();

    public static readonly Color DefaultColor = Color.FromArgb(55, 106, 162);

    /// <summary>
    /// Hooks the three sub-collections so that any change inside them reaches this descriptor's
    /// subscribers.
    /// </summary>
    public NodeDescriptor()
    {
        childNodes.AddChanged(new ItemChangedHandler(OnChildNodesChanged));
        nodeProperties.AddChanged(new ItemChangedHandler(OnPropertiesChanged));
        nodeAttributes.AddChanged(new ItemChangedHandler(OnAttributesChanged));
    }

    /// <summary>
    /// Passes overwrite as true, so the given color replaces whatever the new, empty properties
    /// hold.
    /// </summary>
    public NodeDescriptor(Color color) : this()
    {
        SetColor(color, true);
    }

    /// <summary>
    /// Adds every key and value from the source's three tables into this descriptor's own tables,
    /// which this() has already hooked. The source's subscribers are not carried over. The icon is
    /// not copied and loads lazily from the copied path.
    /// </summary>
    public NodeDescriptor(NodeDescriptor source, Color color) : this()
    {
        foreach(DictionaryEntry entry in source.nodeProperties.GetTable())
            nodeProperties.GetTable().Add(entry.Key, entry.Value);
        foreach(DictionaryEntry entry in source.childNodes.GetTable())
            childNodes.GetTable().Add(entry.Key, entry.Value);
        foreach(DictionaryEntry entry in source.nodeAttributes.GetTable())
            nodeAttributes.GetTable().Add(entry.Key, entry.Value);

        if(source.detailNode != null)
            detailNode = new DetailNode(source.detailNode);

        // Color.Empty means keep the color copied from the source, and any other color is applied
        // with overwrite false.
        if(color != Color.Empty)
            SetColor(color, false);

        iconPath = source.iconPath;
    }

    /// <summary>
    /// Lock-free subscribe: if another thread swapped the delegate between the read and the
    /// exchange, CompareExchange returns that newer value and the loop combines again on top of it,
    /// so no subscriber is lost.
    /// </summary>
    public void AddChanged(ItemChangedHandler handler)
    {
        ItemChangedHandler current = changed;
        while(true)
        {
            ItemChangedHandler expected = current;
            ItemChangedHandler combined = (ItemChangedHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref changed, combined, expected);
            if(current == expected)
                break;
        }
    }

    /// <summary>
    /// Same retry loop as AddChanged, using Delegate.Remove instead.
    /// </summary>
    public void RemoveChanged(ItemChangedHandler handler)
    {
        ItemChangedHandler current = changed;
        while(true)
        {
            ItemChangedHandler expected = current;
            ItemChangedHandler reduced = (ItemChangedHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref changed, reduced, expected);
            if(current == expected)
                break;
        }
    }

    /// <summary>
    /// Copying to a local makes the null check and the call see the same delegate. Events raised
    /// while updateCount is above zero are dropped, not queued, and EndUpdate sends one refresh in
    /// their place.
    /// </summary>
    private void RaiseChanged(ItemData e)
    {
        ItemChangedHandler handler = changed;
        if(handler != null && updateCount == 0)
            handler(this, e);
    }

    /// <summary>
    /// Pushing the sender records the path from the inner collection up to this descriptor, and the
    /// property name tells listeners which sub-collection changed. The two handlers below work the
    /// same way.
    /// </summary>
    private void OnAttributesChanged(object sender, ItemData e)
    {
        e.GetSenderStack().Push(sender);
        e.SetPropertyName(StringTable.Get(1542130920));
        RaiseChanged(e);
    }

    private void OnPropertiesChanged(object sender, ItemData e)
    {
        e.GetSenderStack().Push(sender);
        e.SetPropertyName(StringTable.Get(1542150167));
        RaiseChanged(e);
    }

    private void OnChildNodesChanged(object sender, ItemData e)
    {
        e.GetSenderStack().Push(sender);
        e.SetPropertyName(StringTable.Get(1542139264));
        RaiseChanged(e);
    }

    public ChildNodes GetChildNodes()
    {
        return childNodes;
    }

    public Icon GetIcon()
    {
        // Lazy cache: the icon loads on first use and stays until SetIconPath or ReadXml resets
        // the field to null.
        return (icon ?? (icon = LoadIcon())) as Icon;
    }

    public string GetIconPath()
    {
        return iconPath;
    }

    public void SetIconPath(string path)
    {
        // Returns without any effect or event once sealed, unlike SetDetailNode and ReadXml, which
        // throw.
        if(iconPath == path || isSealed)
            return;

        iconPath = path;
        icon = null;
        RaiseChanged(new ItemData(StringTable.Get(1542179559), this));
    }

    /// <summary>
    /// Falls back to the default icon when no path is set or OpenStream yields no stream.
    /// </summary>
    private object LoadIcon()
    {
        if(iconPath != null)
        {
            // OpenStream takes the path by ref, so a local copy keeps iconPath itself unchanged.
            string path = iconPath;
            using(Stream stream = ExceptionDetailsFormatter.OpenStream(ref path, (ValidationContext)null))
            {
                if(stream != null)
                    return new Icon(stream);
            }
        }
        return ImageResources2.GetDefaultIcon();
    }

    public NodeProperties GetNodeProperties()
    {
        return nodeProperties;
    }

    public DetailNode GetDetailNode()
    {
        return detailNode;
    }

    /// <summary>
    /// Unhooks the old node first so its later edits stop raising events here. Replacing the node
    /// raises no event of its own.
    /// </summary>
    public void SetDetailNode(DetailNode node)
    {
        if(isSealed)
            throw new InvalidOperationException(MessageFormatter.Format(StringTable.Get(1542147302), new object[] { StringTable.Get(1542141646) }));

        if(detailNode != null)
            detailNode.RemoveModified(new EventHandler(OnDetailNodeChanged));

        detailNode = node;

        if(node != null)
            detailNode.AddModified(new EventHandler(OnDetailNodeChanged));
    }

    private void OnDetailNodeChanged(object sender, EventArgs e)
    {
        RaiseChanged(new ItemData(StringTable.Get(1542179470), this));
    }

    public NodeAttributes GetNodeAttributes()
    {
        return nodeAttributes;
    }

    /// <summary>
    /// The counter nests: Begin, Begin, End leaves 1 with no event, and the second End reaches 0
    /// and raises a single refresh.
    /// </summary>
    public void BeginUpdate()
    {
        Interlocked.Increment(ref updateCount);
    }

    public void EndUpdate()
    {
        int count = Interlocked.Decrement(ref updateCount);
        // Going below zero means EndUpdate was called more often than BeginUpdate.
        if(count < 0)
            throw new InvalidOperationException(MessageFormatter.Format(StringTable.Get(1542150973), new object[0]));
        if(count == 0)
            RaiseChanged(new ItemData(StringTable.Get(1542141646), this, StringTable.Get(1542151130), CollectionChangeAction.Refresh));
    }

    public void SetColor(Color color, bool overwrite)
    {
        nodeProperties.SetColor(color, overwrite);
    }

    /// <summary>
    /// Seals the three collections, freezes the detail node and sets the flag.
    /// </summary>
    public void Seal()
    {
        childNodes.Seal();
        nodeProperties.Seal();
        nodeAttributes.Seal();
        if(detailNode != null)
            detailNode.Freeze();
        isSealed = true;
    }

    /// <summary>
    /// Returns true without writing anything when there is no content, so an empty descriptor
    /// leaves no element in the output.
    /// </summary>
    public bool WriteXml(XmlWriter writer, LicenseOptions options)
    {
        ArgumentGuard.NotNull(writer, StringTable.Get(1542148437));

        if(!HasContent())
            return true;

        writer.WriteStartElement(StringTable.Get(1542141646));

        if(iconPath != null)
            writer.WriteAttributeString(StringTable.Get(1542179519), iconPath);

        // Writes properties, child nodes, attributes and then the detail node; ReadXml picks its
        // children by name, so it does not depend on this order.
        nodeProperties.WriteXml(writer, options);
        childNodes.WriteXml(writer, options);
        nodeAttributes.WriteXml(writer, options);

        if(detailNode != null)
            detailNode.WriteXml(writer, options);

        writer.WriteEndElement();
        return true;
    }

    public bool HasContent()
    {
        return nodeProperties.ShouldSerialize()
            || childNodes.ShouldSerialize()
            || nodeAttributes.ShouldSerialize()
            || (detailNode != null && detailNode.HasContent(true))
            || iconPath != null;
    }

    /// <summary>
    /// Throws if sealed. Otherwise it unhooks and drops the old detail node and clears all three
    /// tables before reading. If a sub-reader returns false, it returns false at once and keeps
    /// whatever was read so far.
    /// </summary>
    public bool ReadXml(XmlReader reader)
    {
        if(isSealed)
            throw new InvalidOperationException(MessageFormatter.Format(StringTable.Get(1542147302), new object[] { StringTable.Get(1542141646) }));

        if(detailNode != null)
            detailNode.RemoveModified(new EventHandler(OnDetailNodeChanged));
        detailNode = null;

        nodeProperties.GetTable().Clear();
        childNodes.GetTable().Clear();
        nodeAttributes.GetTable().Clear();

        reader.MoveToContent();
        iconPath = reader.GetAttribute(StringTable.Get(1542179519));
        icon = null;

        // If the reader is on a different or empty element, it only steps past it and the
        // collections stay empty.
        if(reader.Name == StringTable.Get(1542141646) && !reader.IsEmptyElement)
        {
            reader.Read();
            while(!reader.EOF)
            {
                reader.MoveToContent();
                // An end tag finishes this element; it is consumed before the loop stops.
                if(!reader.IsStartElement())
                {
                    reader.Read();
                    break;
                }

                string name = reader.Name;
                if(name == StringTable.Get(1542150167))
                {
                    if(!nodeProperties.ReadXml(reader))
                        return false;
                }
                else if(name == StringTable.Get(1542139264))
                {
                    if(!childNodes.ReadXml(reader))
                        return false;
                }
                else if(name == StringTable.Get(1542130920))
                {
                    if(!nodeAttributes.ReadXml(reader))
                        return false;
                }
                else if(name == StringTable.Get(1542192422))
                {
                    // The new detail node is hooked only after it has read successfully, so its
                    // loading raises no events here.
                    detailNode = new DetailNode();
                    if(!detailNode.ReadXml(reader))
                        return false;
                    detailNode.AddModified(new EventHandler(OnDetailNodeChanged));
                }
                else
                    reader.Skip();
            }
        }
        else
            reader.Read();

        // A missing color (Empty) becomes DefaultColor, RGB 55, 106, 162; any other color is set
        // again with overwrite false.
        Color color = nodeProperties[StringTable.Get(1542146954)];
        if(color == Color.Empty)
            nodeProperties.SetColor(DefaultColor, false);
        else
            nodeProperties.SetColor(color, false);

        return true;
    }
}

[Serializable]
internal class NameList : ObjectListBase
{
    /// <summary>
    /// Affects only IndexOfName and ContainsName; RemoveName relies on the list's own Remove.
    /// </summary>
    private bool caseSensitive;

    public NameList() : base() { }

    [System.Runtime.CompilerServices.IndexerName("IndexerEx")]
    public string this[int index]
    {
        get { return GetItems()[index] as string; }
        set { GetItems()[index] = value; }
    }

    public bool IsCaseSensitive()
    {
        return caseSensitive;
    }

    public void SetCaseSensitive(bool value)
    {
        caseSensitive = value;
    }

    public int AddName(string value)
    {
        return GetItems().Add(value);
    }

    public void AddRange(string[] value)
    {
        if(value == null)
            return;
        foreach(string s in value)
            AddName(s);
    }

    public void AddRange(NameList value)
    {
        if(value == null)
            return;
        foreach(string s in (IEnumerable)value)
            AddName(s);
    }

    public void InsertName(int index, string value)
    {
        GetItems().Insert(index, value);
    }

    public void RemoveName(string value)
    {
        GetItems().Remove(value);
    }

    public void CopyNamesTo(string[] array, int index)
    {
        GetItems().CopyTo(array, index);
    }

    /// <summary>
    /// Tries an exact IndexOf first and scans without regard to case only if that misses and case
    /// sensitivity is off. For the list ["Alpha"], "alpha" returns 0 when case-insensitive and -1
    /// when case-sensitive.
    /// </summary>
    public int IndexOfName(string value)
    {
        int i = GetItems().IndexOf(value);
        if(caseSensitive || i >= 0)
            return i;
        for(i = 0; i < Count; i++)
            if(string.Compare(GetItems()[i] as string, value, true) == 0)
                return i;
        return -1;
    }

    public bool ContainsName(string value)
    {
        return (IndexOfName(value) >= 0);
    }

    public void WriteXml(XmlWriter writer, string parentElement, string childElement, string nameAttribute)
    {
        WriteXml(writer, parentElement, childElement, nameAttribute, 0, Count);
    }

    /// <summary>
    /// Writes nothing, not even the parent element, when count is 0 or the list is empty. A null
    /// child element or name attribute falls back to a default name, and a null parent writes the
    /// children without a wrapper.
    /// </summary>
    public virtual void WriteXml(XmlWriter writer, string parentElement, string childElement, string nameAttribute, int startIndex, int count)
    {
        if(count == 0 || Count == 0)
            return;

        ArgumentGuard.NotNull(writer, StringTable.Get(1542148437));

        if(childElement == null)
            childElement = StringTable.Get(1542190468);
        if(nameAttribute == null)
            nameAttribute = StringTable.Get(1542142616);

        if(parentElement != null)
            writer.WriteStartElement(parentElement);

        for(int i = startIndex; i < count; i++)
        {
            writer.WriteStartElement(childElement);
            writer.WriteAttributeString(nameAttribute, this[i]);
            writer.WriteEndElement();
        }

        if(parentElement != null)
            writer.WriteEndElement();
    }

    /// <summary>
    /// With a parent name given, the reader must be on that element or the method returns false
    /// before clearing anything. With no parent, it reads at most one matching child and then
    /// stops.
    /// </summary>
    public virtual bool ReadXml(XmlReader reader, string parentElement, string childElement, string nameAttribute, bool clear)
    {
        ArgumentGuard.NotNull(reader, StringTable.Get(1542149041));

        if(childElement == null)
            childElement = StringTable.Get(1542190468);
        
        if(nameAttribute == null)
            nameAttribute = StringTable.Get(1542142616);

        if(parentElement != null)
        {
            if(reader.Name != parentElement)
                return false;
            else
                reader.Read();
        }

        if(clear)
            Clear();

        while(!reader.EOF)
        {
            reader.MoveToContent();
            if(reader.IsStartElement())
            {
                if(reader.Name == childElement)
                {
                    string s = reader.GetAttribute(nameAttribute);
                    // A child without the name attribute is passed over without adding anything.
                    if(s != null)
                        AddName(s);
                    reader.Read();
                    if(parentElement == null)
                        break;
                }
                else
                    reader.Read();
            }
            else
            {
                reader.Read();
                break;
            }
        }
        // Consumes the parent's closing tag if the reader is positioned on it.
        if(parentElement != null && reader.Name == parentElement)
            reader.Read();
        return true;
    }
}

[Serializable]
internal sealed class ListItemCollection : ObjectListBase
{
    public ListItemCollection() : base() { }

    [System.Runtime.CompilerServices.IndexerName("IndexerEx")]
    public ListItem this[int index]
    {
        get { return GetItems()[index] as ListItem; }
        set { GetItems()[index] = value; }
    }

    public int AddItem(ListItem m)
    {
        return GetItems().Add(m);
    }

    /// <summary>
    /// A null array or collection adds nothing, and the overload below behaves the same way.
    /// </summary>
    public void AddRange(ListItem[] value)
    {
        if(value == null)
            return;
        foreach(ListItem m in value)
            AddItem(m);
    }

    public void AddRange(ListItemCollection value)
    {
        if(value == null)
            return;
        foreach(ListItem m in (IEnumerable)value)
            AddItem(m);
    }

    public void InsertItemAt(int index, ListItem m)
    {
        GetItems().Insert(index, m);
    }

    public void RemoveItem(ListItem m)
    {
        GetItems().Remove(m);
    }

    public void CopyItemsTo(ListItem[] array, int index)
    {
        GetItems().CopyTo(array, index);
    }

    public int IndexOfItem(ListItem m)
    {
        return GetItems().IndexOf(m);
    }

    public bool ContainsItem(ListItem m)
    {
        return GetItems().Contains(m);
    }
}
