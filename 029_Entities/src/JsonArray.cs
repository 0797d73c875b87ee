/*
 * Implements a mutable JSON array node that can wrap parsed element data and build its child list
 * only when needed. Constructors either take child nodes directly, making this array their parent,
 * or store a pending element. ensureItems, reached through ItemList, turns that element into child
 * nodes on first access and then drops it. Each mutator keeps parent links consistent: added,
 * inserted or assigned nodes get this array as parent, and removed or replaced nodes have their
 * parent cleared. WriteTo writes an unexpanded element as is, and otherwise writes each child
 * through the node descriptor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Defines a mutable array of JSON nodes.
/// </summary>
internal sealed partial class JsonArray : JsonNode, IList<JsonNode>
{
    public JsonArray(NodeOptions? options = default) : base(options) { }

    public JsonArray(NodeOptions options, params JsonNode[] items) : base(options)
    {
        initializeItems(items);
    }

    public JsonArray(params JsonNode[] items) : base(default(NodeOptions?))
    {
        initializeItems(items);
    }

    internal JsonArray(JsonElementData element, NodeOptions? options = default) : base(options)
    {
        pendingElement = element;
    }

    private void initializeItems(JsonNode[] array)
    {
        // The list copies the incoming array, so later changes to the caller's array do not reach
        // this node. Null elements stay in place as JSON nulls with no parent.
        List<JsonNode> list = new List<JsonNode>(array);
        for (int i = 0; i < array.Length; i++)
            array[i]?.SetParent(this);

        items = list;
    }

    public static JsonArray FromElement(JsonElementData element, NodeOptions? options)
    {
        // A JSON null yields a null node rather than an empty array. Any kind other than null or
        // array throws.
        if (element.GetValueKind() == ValueKind.Null)
            return null;

        if (element.GetValueKind() == ValueKind.Array)
            return new JsonArray(element, options);

        throw new InvalidOperationException(ErrorText.Format(ErrorText.GetNodeWrongType(), EncodedStrings.Get(-1168403595)));
    }

    [RequiresUnreferencedCode("Creating JsonValue instances with non-primitive types is not compatible with trimming. It can result in non-primitive types being serialized, which may have their members trimmed.")]
    public void AddValue<T>(T value)
    {
        // A null value becomes a null slot. A value that is already a JsonNode is added as is, and
        // anything else is wrapped in a JsonValue<T>.
        if (value == null)
        {
            Add(null);
            return;
        }

        JsonNode node = value as JsonNode;
        if (node == null)
            node = new JsonValue<T>(value, default(NodeOptions?));

        Add(node);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal List<JsonNode> ItemList
    {
        get
        {
            // Every access to the list goes through here, so the pending element is expanded
            // before any read or change.
            ensureItems();
            return items;
        }
    }

    internal JsonNode GetItemAt(int index)
    {
        return ItemList[index];
    }

    internal void SetItemAt(int index, JsonNode value)
    {
        // Moves the parent link from the child currently at this index to the new value.
        value?.SetParent(this);
        detachChild(ItemList[index]);
        ItemList[index] = value;
    }

    internal override void AppendPathTo(List<string> path, JsonNode child)
    {
        if (child != null)
        {
            // The child's index is found by a linear IndexOf and formatted into a path segment.
            // The parent, if any, then adds its own segments.
            int index = ItemList.IndexOf(child);
            path.Add(string.Format(EncodedStrings.Get(-1168631185), index));
        }

        parent?.BuildPath(path, this);
    }

    public override void WriteTo(JsonOutput writer, SerializerOptions options = null)
    {
        if (writer == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168403591));

        // An array that was never expanded is written straight from its element data, so no child
        // nodes are created just to serialize them.
        if (pendingElement.HasValue)
        {
            pendingElement.Value.WriteTo(writer);
            return;
        }

        ensureItems();

        if (options == null)
            options = SerializerOptions.Default;

        writer.WriteStartArray();
        for (int i = 0; i < items.Count; i++)
            NodeDescriptors.GetNodeDescriptor().Write(writer, items[i], options);
        writer.WriteEndArray();
    }

    private void ensureItems()
    {
        if (items == null)
        {
            List<JsonNode> list;
            if (!pendingElement.HasValue)
                list = new List<JsonNode>();
            else
            {
                JsonElementData element = pendingElement.Value;
                // Capacity is preset from the element's array length. Each child is created with
                // this array's options and given this array as parent.
                list = new List<JsonNode>(element.GetArrayLength());
                using (JsonElementData.ArrayEnumerator enumerator = element.EnumerateArray().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        JsonNode node = NodeDescriptors.CreateNode(enumerator.Current, GetOptions());
                        node?.SetParent(this);
                        list.Add(node);
                    }
                }

                // Clearing the pending element makes the expansion happen only once and makes
                // WriteTo use the node list from then on.
                pendingElement = default(JsonElementData?);
            }

            items = list;
        }
    }

    public int Count => ItemList.Count;

    public void Add(JsonNode item)
    {
        if (item != null)
            item.SetParent(this);

        ItemList.Add(item);
    }

    public void Clear()
    {
        // Parents are cleared before the list is emptied, because afterwards the children can no
        // longer be reached from here.
        for (int i = 0; i < ItemList.Count; i++)
            detachChild(ItemList[i]);

        ItemList.Clear();
    }

    public bool Contains(JsonNode item)
    {
        return ItemList.Contains(item);
    }

    public int IndexOf(JsonNode item)
    {
        return ItemList.IndexOf(item);
    }

    public void Insert(int index, JsonNode item)
    {
        item?.SetParent(this);
        ItemList.Insert(index, item);
    }

    public bool Remove(JsonNode item)
    {
        // Only a node that was found and removed has its parent cleared.
        if (ItemList.Remove(item))
        {
            detachChild(item);
            return true;
        }

        return false;
    }

    public void RemoveAt(int index)
    {
        // The item is fetched before removal so its parent can still be cleared afterwards.
        JsonNode item = ItemList[index];
        ItemList.RemoveAt(index);
        detachChild(item);
    }

    void ICollection<JsonNode>.CopyTo(JsonNode[] array, int arrayIndex)
    {
        ItemList.CopyTo(array, arrayIndex);
    }

    public IEnumerator<JsonNode> GetEnumerator()
    {
        return ItemList.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable)ItemList).GetEnumerator();
    }

    bool ICollection<JsonNode>.IsReadOnly => false;

    JsonNode IList<JsonNode>.this[int index]
    {
        get { return GetItemAt(index); }
        set { SetItemAt(index, value); }
    }

    /// <summary>
    /// Clears the parent field directly rather than going through SetParent.
    /// </summary>
    private void detachChild(JsonNode item)
    {
        if (item != null)
            item.parent = null;
    }

    [ExcludeFromCodeCoverage]
    private sealed partial class JsonArrayDebugView
    {
        public JsonArrayDebugView(JsonArray array)
        {
            this.array = array;
        }

        public string GetDebugText()
        {
            return array.ToJsonString(null);
        }

        public string GetDebugSummary()
        {
            return array.GetPath();
        }

        private JsonArrayDebugItem[] GetItems()
        {
            // Builds one debug item for each child so the debugger can show them.
            JsonArrayDebugItem[] result = new JsonArrayDebugItem[array.ItemList.Count];
            for (int i = 0; i < array.ItemList.Count; i++)
                result[i].value = array.ItemList[i];

            return result;
        }

        internal partial struct JsonArrayDebugItem
        {
            public string GetDisplayText()
            {
                // Null children, JSON values, objects and nested arrays are shown differently.
                // Values render as JSON text and containers show their item count. Anything that
                // is not null, a JsonValue or a JsonObject is cast to JsonArray.
                if (value == null)
                    return EncodedStrings.Get(-1168403649);

                if (value is JsonValue)
                    return value.ToJsonString(null);

                JsonObject obj = value as JsonObject;
                if (obj != null)
                    return string.Format(EncodedStrings.Get(-1168403648), obj.Count);

                JsonArray arr = (JsonArray)value;
                return string.Format(EncodedStrings.Get(-1168403618), arr.ItemList.Count);
            }
        }
    }
}
