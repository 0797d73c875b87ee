/// <summary>
/// Parses this node's text in two stages and then looks up the parsed indexes in Table, moving one
/// step per ResolveState call according to State. On the first step it reads a comma-separated list
/// of integer indexes between two delimiters, plus one return index after a separator, and marks
/// the node Parsed. On a later step it turns each index into an element through FindElement, fills
/// elements and callNodes, and finds resultNode. The node reaches Resolved only when the list was
/// non-empty and the return index matched an element; otherwise it stays Parsed and the lookup can
/// be tried again.
/// </summary>
internal sealed class BracketedListNode : Element2 {
    internal System.Collections.Generic.List<int> indexes;

    internal int returnIndex;

    internal System.Collections.Generic.List<Element2> elements;

    internal Element2 resultNode;

    internal ValueParser argumentNode;

    internal ResolvedGroup expressionNode;

    internal Binding constantNode;

    internal CoordinateFrame identifierNode;

    internal Assembly2 callNode;

    internal System.Collections.Generic.List<ValueParser> argumentNodes;

    internal System.Collections.Generic.List<Binding> constantNodes;

    internal System.Collections.Generic.List<CoordinateFrame> identifierNodes;

    internal System.Collections.Generic.List<Element2> elementNodes;

    internal System.Collections.Generic.List<Assembly2> callNodes;

    internal BracketedListNode(int id, string name, string text, System.Collections.Hashtable table) : base(id, name, text, table)
    {
        this.indexes = null;

        this.returnIndex = -1;

        this.elements = null;

        this.resultNode = null;

        // The constructor only starts the state machine, so at least one more call is needed after
        // parsing before the elements are looked up.
        this.ResolveState();
    }

    internal override void ResolveState()
    {
        // Cleared on entry so that only the Resolved outcomes leave the flag set.
        this.IsResolved = false;

        string text, token;

        int position, index;

        Element2 element;

        int open, close;

        ParseState state = this.State;

        switch (state)
        {
            default:

                return;

            case ParseState.Unparsed:
                text = this.Text;

                // Both delimiters must be present with the opening one first; if either is
                // missing, the Substring below gets a negative start or length and throws.
                open = text.IndexOf(StringResolver.Lookup(966134208));

                close = text.IndexOf(StringResolver.Lookup(966134232));

                this.indexes = new System.Collections.Generic.List<int>();

                string list = text.Substring(open + 1, close - open - 1);

                token = string.Empty;

                index = -1;

                // Each pass moves the next top-level item out of list into token, so the loop ends
                // once every item has been consumed.
                while (list.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref list, ref token);

                    token = token.Trim();

                    // Every item loses its first character, so the number must follow a
                    // one-character prefix; for example, an item whose prefix is followed by 12
                    // gives index 12.
                    token = token.Remove(0,
                        1);

                    // A failed parse sets index to 0, and that 0 is still added, so malformed
                    // items become index 0 rather than being skipped.
                    int.TryParse(token, out index);

                    this.indexes.Add(index);
                }

                // Cuts off everything through the closing delimiter, so the separator search only
                // sees the text after the list.
                text = text.Remove(0,close + 1);

                int separator = text.IndexOf(StringResolver.Lookup(966162395));

                // If no separator is found, IndexOf returns -1 and Remove(0, 0) leaves the text
                // unchanged.
                text = text.Remove(0, separator + 1);

                text = text.Trim();

                // Only the first top-level item after the separator is used, with the same prefix
                // removal; if parsing fails, returnIndex becomes 0.
                ValueTextHelper.SplitTopLevelComma(ref text, ref token);

                token = token.Trim();

                token = token.Remove(0, 1);

                int.TryParse(token, out this.returnIndex);

                this.IsResolved = false;

                // The node is parsed but not resolved; the next call performs the table lookups.
                this.State = ParseState.Parsed;

                return;

            case ParseState.Parsed:

                // The lists are recreated on every Parsed pass, so a retried lookup does not
                // collect duplicates from earlier attempts.
                this.elements = new System.Collections.Generic.List<Element2>();

                this.argumentNodes = new System.Collections.Generic.List<ValueParser>();

                this.constantNodes = new System.Collections.Generic.List<Binding>();

                this.elementNodes = new System.Collections.Generic.List<Element2>();

                this.identifierNodes = new System.Collections.Generic.List<CoordinateFrame>();

                this.callNodes = new System.Collections.Generic.List<Assembly2>();

                for (position = 0; position < this.indexes.Count; position++)
                {
                    index = this.indexes[position];

                    element = this.FindElement(index,this.Table);

                    this.elements.Add(element);

                    // Elements of type Assembly2 are also gathered in callNodes, and callNode
                    // keeps the last one found.
                    if (((object) element) is Assembly2)
                    {
                        this.callNode = ((object) element) as Assembly2;

                        this.callNodes.Add(this.callNode);
                    }
                }

                this.resultNode = this.FindElement(this.returnIndex, this.Table);

                // For example, indexes [3, 5] with a return index that matches an element resolve
                // the node, while an empty index list keeps it Parsed even if resultNode was
                // found.
                if (this.elements.Count > 0 && this.resultNode != null)
                {
                    this.IsResolved = true;

                    this.State = ParseState.Resolved;
                }

                return;

            case ParseState.Resolved:
                // An already resolved node only has its flag set again.
                this.IsResolved = true;

                break;
        }
    }
}
