/*
 * Builds a tree of nested scopes from paired Begin and End calls. Begin pushes a new Scope and
 * makes it current. Line, text and symbol items go to the current scope and are dropped when no
 * scope is open. End pops the top scope and builds its node: a nested node is added to the
 * enclosing scope's children and null is returned, while the outermost node goes back to the
 * caller. End and Peek throw from Stack when no scope is open.
 */
using System.Collections.Generic;

internal sealed class ScopeTracker
{
    private Scope current;

    private readonly System.Collections.Generic.Stack<Scope> scopes =
        new System.Collections.Generic.Stack<Scope>();

    /// <summary>
    /// The index starts at -1 and grows only when an outermost scope begins, so a root and every
    /// scope nested in it share one index. For example, Begin, Begin, End, End, Begin gives 0, 0,
    /// then 1.
    /// </summary>
    private int scopeIndex = -1;

    public bool HasCurrent() => current != null;
    public void Begin(PdfName type, PdfDictionary properties)
    {
        if (scopes.Count == 0)
        {
            scopeIndex++;
        }

        current = new Scope(scopeIndex, type, properties);
        scopes.Push(current);
    }

    public LicensedNode End(IPersistentStore store)
    {
        LicensedNode node = scopes.Pop().Build(store);
        if (scopes.Count > 0)
        {
            // The enclosing scope becomes current again and takes the built node as a child.
            current = scopes.Peek();
            current.GetChildren().Add(node);
            return null;
        }
        else
        {
            current = null;
            return node;
        }
    }

    /// <summary>
    /// Builds a node from the top scope without popping it, and each call builds a new node.
    /// </summary>
    public LicensedNode Peek(IPersistentStore store) => scopes.Peek().Build(store);

    public void AddLine(Annotation2 line)
    {
        current?.AddLineItem(line);
    }

    public void AddText(FilterableList text)
    {
        current?.AddTextItem(text);
    }

    public void AddSymbol(IInfoReader symbol)
    {
        current?.AddSymbolItem(symbol);
    }

    public void TryAddElement(MarkedElement element, IPersistentStore store, IDrawableSource source, IDrawableRegistry registry)
    {
        // Only elements of kind 0 become symbol items, and only while a scope is open.
        if (current != null && element.GetKind() == 0)
        {
            ImportSettings info = ElementFactory.CreateInfo(element, store, source, registry);
            current?.AddSymbolItem(info);
        }
    }

    private sealed class Scope
    {
        private readonly int index;
        private readonly PdfName elementType;

        private readonly PdfDictionary properties;

        private readonly List<Annotation2> lines =
            new System.Collections.Generic.List<Annotation2>();

        private readonly List<FilterableList> texts = new List<FilterableList>();

        private readonly List<IInfoReader> symbols = new List<IInfoReader>();

        private readonly System.Collections.Generic.List<LicensedNode> children =
            new System.Collections.Generic.List<LicensedNode>();

        public Scope(int scopeIndex, PdfName type, PdfDictionary values)
        {
            index = scopeIndex;
            elementType = type;
            // A null dictionary is replaced with an empty one, so Build always has a dictionary to
            // look keys up in.
            properties = values ?? new PdfDictionary(new Dictionary<PdfName, Expression2>());
        }

        public List<LicensedNode> GetChildren() => children;

        public void AddLineItem(Annotation2 line)
        {
            lines.Add(line);
        }

        public void AddSymbolItem(IInfoReader symbol)
        {
            symbols.Add(symbol);
        }

        public void AddTextItem(FilterableList text)
        {
            texts.Add(text);
        }

        public LicensedNode Build(IPersistentStore store)
        {
            // Stays -1 when the properties hold no StructParent that resolves.
            int structParent = -1;

            if (ByteWriter.TryResolve(properties, PdfName.StructParent, store, out ArgumentNode parentNode))
            {
                structParent = parentNode.GetInt();
            }

            // Each of these is null when its key is missing or does not resolve to a string.
            string title = GetString(PdfName.Title, store);
            string language = GetString(PdfName.Language, store);
            string alternateText = GetString(PdfName.AlternateText, store);
            string actualText = GetString(PdfName.ActualText, store);

            // Only Figure elements get the extra fields and a PageSheet. Every other type becomes
            // a plain LicensedNode with false for its flag.
            if (elementType != PdfName.Figure)
            {
                return new LicensedNode(
                    structParent, elementType,
                    properties, title, language, alternateText, actualText, false,
                    GetChildren(),
                    lines,
                    texts,
                    symbols,
                    index);
            }

            PageSheet.PageKind kind = PageSheet.PageKind.Unknown;
            // Placement is matched against PageKind names without regard to case, and a missing or
            // unmatched name leaves Unknown.
            if (ByteWriter.TryResolve(properties, PdfName.Placement, store, out IEquatableLookup<string> kindName) &&
                System.Enum.TryParse(kindName.GetItem(), true, out PageSheet.PageKind parsedKind))
            {
                kind = parsedKind;
            }

            string summary = GetString(PdfName.Summary, store);
            string scope = GetString(PdfName.Scope, store);

            PdfRectangle? box = null;
            if (ByteWriter.TryResolve(properties, PdfName.BBox, store, out ExpressionList values))
            {
                ArgumentNode left = null;
                ArgumentNode bottom = null;
                ArgumentNode right = null;
                ArgumentNode top = null;

                // Four entries give left, bottom, right and top directly. Six entries use the last
                // four, so [a b c d e f] gives left c, bottom d, right e and top f. Any other
                // count leaves box null.
                if (values.Count() == 4)
                {
                    left = values[0] as ArgumentNode;
                    bottom = values[1] as ArgumentNode;
                    right = values[2] as ArgumentNode;
                    top = values[3] as ArgumentNode;
                }
                else if (values.Count() == 6)
                {
                    left = values[2] as ArgumentNode;
                    bottom = values[3] as ArgumentNode;
                    right = values[4] as ArgumentNode;
                    top = values[5] as ArgumentNode;
                }

                // If any of the four values is not an ArgumentNode, box stays null.
                if (left != null && bottom != null && right != null && top != null)
                {
                    box = new PdfRectangle(
                        left.ToDouble(),
                        bottom.ToDouble(),
                        right.ToDouble(),
                        top.ToDouble());
                }
            }

            List<PdfName> attributes = new List<PdfName>();
            // Unlike the other keys, Attributes is read straight from the dictionary without going
            // through the store, and only its PdfName items are kept.
            if (properties.TryGetValueAs(PdfName.Attributes, out ExpressionList attributeList))
            {
                foreach (Expression2 item in attributeList.GetItem())
                {
                    if (item is PdfName name)
                    {
                        attributes.Add(name);
                    }
                }
            }

            return new PageSheet(
                structParent, elementType,
                properties, title, language, alternateText, actualText, kind, summary, scope, box, attributes,
                GetChildren(),
                lines,
                texts,
                symbols,
                index);
        }

        /// <summary>
        /// Returns null when the key is missing or does not resolve.
        /// </summary>
        private string GetString(PdfName key, IPersistentStore store)
        {
            string result = null;
            if (ByteWriter.TryResolve(properties, key, store, out IEquatableLookup<string> value))
            {
                result = value.GetItem();
            }

            return result;
        }
    }
}
