/*
 * Builds a tree of rendered elements from nested begin and end calls, using a stack of open
 * groups. The top of the stack is also held in current. Segments, paths and images are added to
 * the innermost open group, and they are dropped silently when no group is open. When a nested
 * group ends, its built element is added to its parent's element list. Only the outermost EndGroup
 * returns an element to the caller.
 */
using System;
using System.Collections.Generic;

internal sealed class ElementGroupBuilder
{
    private ElementGroup current;
    private readonly Stack<ElementGroup> groups = new Stack<ElementGroup>();
    /// <summary>
    /// Starts at -1, so the first top-level group gets index 0.
    /// </summary>
    private int groupIndex = -1;

    public ElementGroupBuilder()
    {
    }

    public bool HasGroup()
    {
        return current != null;
    }

    /// <summary>
    /// The index only advances when no group is open. Nested groups therefore share their top-level
    /// group's index. For example, Begin A gives 0, Begin B gives 0, End B, End A, then Begin C
    /// gives 1.
    /// </summary>
    public void BeginGroup(ComponentTypes type, ValueDictionary properties)
    {
        if (groups.Count == 0)
        {
            groupIndex++;
        }
        current = new ElementGroup(groupIndex, type, properties);
        groups.Push(current);
    }

    /// <summary>
    /// Pops and builds the innermost group. If a parent group is still open, the element is
    /// appended to the parent and null is returned. Otherwise current is reset and the element is
    /// returned. Calling this with no open group throws, because Stack.Pop throws on an empty
    /// stack.
    /// </summary>
    public RenderedElement EndGroup(ComponentKind kind)
    {
        RenderedElement element = groups.Pop().Build(kind);
        if (groups.Count > 0)
        {
            current = groups.Peek();
            current.GetElements().Add(element);
            return null;
        }
        current = null;
        return element;
    }

    /// <summary>
    /// Builds the innermost group without popping it, so the group stays open and can still receive
    /// content. This throws when no group is open.
    /// </summary>
    public RenderedElement BuildTop(ComponentKind kind)
    {
        return groups.Peek().Build(kind);
    }

    public void AddSegment(ShapeElement segment)
    {
        current?.AddSegment(segment);
    }

    public void AddPath(EntryGroup path)
    {
        current?.AddPath(path);
    }

    public void AddImage(aue image)
    {
        current?.AddImage(image);
    }

    /// <summary>
    /// The operation is added only while a group is open and the context's scope is 0. It goes into
    /// the same images list that AddImage fills.
    /// </summary>
    public void AddOperation(ContextBundle context, ComponentKind kind, IFontCatalog fonts, ClipState clip)
    {
        if (current != null && (int)context.GetScope() == 0)
        {
            IndirectObject operation = OperationFactory.jll(context, kind, fonts, clip);
            current.AddImage(operation);
        }
    }

    /// <summary>
    /// Collects the content of one open group and turns it into a RenderedElement, or into a
    /// TypedElement when its type is sud.
    /// </summary>
    private sealed class ElementGroup
    {
        private readonly int index;
        private readonly ComponentTypes type;
        private readonly ValueDictionary properties;
        private readonly List<ShapeElement> segments = new List<ShapeElement>();
        private readonly List<EntryGroup> paths = new List<EntryGroup>();
        private readonly List<aue> images = new List<aue>();
        private readonly List<RenderedElement> elements = new List<RenderedElement>();

        public ElementGroup(int index, ComponentTypes type, ValueDictionary properties)
        {
            this.index = index;
            this.type = type;
            // A null property dictionary is replaced by an empty one, so the lookups in Build need
            // no null checks.
            this.properties = properties ?? new ValueDictionary((IReadOnlyDictionary<ComponentTypes, Expression2>)new Dictionary<ComponentTypes, Expression2>());
        }

        public List<RenderedElement> GetElements()
        {
            return elements;
        }

        public void AddSegment(ShapeElement segment)
        {
            segments.Add(segment);
        }

        public void AddImage(aue image)
        {
            images.Add(image);
        }

        public void AddPath(EntryGroup path)
        {
            paths.Add(path);
        }

        public RenderedElement Build(ComponentKind kind)
        {
            // Stays -1 when the properties have no numeric tfl entry.
            int id = -1;
            NumericObject idValue;
            if (LookupExtensions.TryGetTable<NumericObject>(properties, ComponentTypes.tfl, kind, out idValue))
            {
                id = idValue.ogz();
            }

            string first = GetText(ComponentTypes.teb, kind);
            string second = GetText(ComponentTypes.stj, kind);
            string third = GetText(ComponentTypes.stu, kind);
            string fourth = GetText(ComponentTypes.szp, kind);

            // Every type other than sud becomes a plain RenderedElement. The sud type also reads a
            // kind, two more texts, bounds and a name list.
            if (type != ComponentTypes.sud)
            {
                return new RenderedElement(id, type, properties, first, second, third, fourth, false, GetElements(), segments, paths, images, index);
            }

            TypedElement.ElementKind elementKind = TypedElement.ElementKind.Unknown;
            IValueProvider<string> kindValue;
            TypedElement.ElementKind parsedKind;
            // The kind name is matched case-insensitively against ElementKind. A missing or
            // unknown name leaves the kind as Unknown.
            if (LookupExtensions.TryGetTable<IValueProvider<string>>(properties, ComponentTypes.tmj, kind, out kindValue)
                && Enum.TryParse<TypedElement.ElementKind>(kindValue.GetValue(), true, out parsedKind))
            {
                elementKind = parsedKind;
            }

            string fifth = GetText(ComponentTypes.tld, kind);
            string sixth = GetText(ComponentTypes.tgk, kind);

            PdfRectangle? bounds = null;
            ReadOnlyCommandList box;
            if (LookupExtensions.TryGetTable<ReadOnlyCommandList>(properties, ComponentTypes.sut, kind, out box))
            {
                NumericObject left = null;
                NumericObject bottom = null;
                NumericObject right = null;
                NumericObject top = null;
                // A four-item list is read as left, bottom, right, top. A six-item list skips its
                // first two items and reads the last four in that order. Any other count, or any
                // non-numeric item among the four, leaves bounds null.
                if (box.GetCount() == 4)
                {
                    left = box[0] as NumericObject;
                    bottom = box[1] as NumericObject;
                    right = box[2] as NumericObject;
                    top = box[3] as NumericObject;
                }
                else if (box.GetCount() == 6)
                {
                    left = box[2] as NumericObject;
                    bottom = box[3] as NumericObject;
                    right = box[4] as NumericObject;
                    top = box[5] as NumericObject;
                }
                if (left != null && bottom != null && right != null && top != null)
                {
                    bounds = new PdfRectangle(left.ohb(), bottom.ohb(), right.ohb(), top.ohb());
                }
            }

            List<ComponentTypes> names = new List<ComponentTypes>();
            ReadOnlyCommandList nameList;
            // Only entries that are ComponentTypes are kept. Other entries in the list are skipped
            // without error.
            if (properties.TryGetEntryAs<ReadOnlyCommandList>(ComponentTypes.suk, out nameList))
            {
                foreach (Expression2 entry in nameList.GetValue())
                {
                    ComponentTypes name = entry as ComponentTypes;
                    if (!(name is null))
                    {
                        names.Add(name);
                    }
                }
            }

            return new TypedElement(id, type, properties, first, second, third, fourth, elementKind, fifth, sixth, bounds, names, GetElements(), segments, paths, images, index);
        }

        /// <summary>
        /// Returns null when the key is missing or its value does not provide a string.
        /// </summary>
        private string GetText(ComponentTypes key, ComponentKind kind)
        {
            string text = null;
            IValueProvider<string> value;
            if (LookupExtensions.TryGetTable<IValueProvider<string>>(properties, key, kind, out value))
            {
                text = value.GetValue();
            }
            return text;
        }
    }
}
