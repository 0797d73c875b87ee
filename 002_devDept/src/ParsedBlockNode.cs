/*
 * Parses a node's body text into a list of referenced node ids and an optional paragraph id, then
 * resolves those ids into typed node lists. Resolve acts on Kind. An Unparsed node is parsed and
 * moved to Parsed, a Parsed node looks up each id in Registry and files it, and a Resolved node is
 * only marked active. The constructor calls Resolve once, so each further step needs another
 * Resolve call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ParsedBlockNode : CachedNode
{

    /// <summary>
    /// Id of the root block named in a NUMBERED field; it stays -1 when the body has none.
    /// </summary>
    private Int32 mParagraph;

    /// <summary>
    /// Ids read from the body, in order; resolution in the Parsed state turns each into at most one
    /// typed entry.
    /// </summary>
    internal List<Int32> Indices;
    internal List<CompoundRecord> TextNodes;
    internal List<Marker2> MarkerNodes;
    internal List<DataNode> DataNodes;
    internal List<ParsedEntry2> ValueNodes;
    internal List<Header> RunNodes;
    internal List<StyleNode> StyleNodes;
    internal BlockNode RootBlock;
    internal List<BlockNode> BlockNodes;
    internal ParsedBlockNode(Int32 startIndex, String startSymbol, String startString, Hashtable symbolTable) : base(startIndex, startSymbol, startString, symbolTable)
    {
        this.Indices = new List<Int32>();
        this.mParagraph = -1;
        this.RootBlock = null;
        this.TextNodes = new List<CompoundRecord>();
        this.MarkerNodes = new List<Marker2>();
        this.DataNodes = new List<DataNode>();
        this.ValueNodes = new List<ParsedEntry2>();
        this.RunNodes = new List<Header>();
        this.StyleNodes = new List<StyleNode>();
        this.Resolve();
    }

    /// <summary>
    /// Counts non-overlapping matches by skipping past each hit: in aaaa, aa is found twice, not
    /// three times.
    /// </summary>
    public static Int32 CountOccurrences(String streamData, String lookupData)
    {
        Int32 num = 0;
        if (streamData.Contains(lookupData))
        {
            for (Int32 i = 0; i < streamData.Length; i++)
            {
                if (streamData.Substring(i).Length >= lookupData.Length && streamData.Substring(i, lookupData.Length).Equals(lookupData))
                {
                    num++;
                    i += lookupData.Length - 1;
                }
            }
        }
        return num;
    }

    internal override void Resolve()
    {
        // IsActive is cleared on every call and set again only for a Resolved node.
        this.IsActive = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                var dataString = this.Body;
                var startIndex = dataString.IndexOf("\"");
                var numStart = dataString.IndexOf("\",");
                if (numStart < 0)
                {
                    numStart = dataString.IndexOf(",");
                }
                // rest is the text after the first quote up to the first quote-comma pair, or up
                // to the first comma when there is no such pair.
                var rest = dataString.Substring(startIndex + 1, numStart - startIndex - 1);

                var n1 = CountOccurrences(rest, "\",\"");

                string valueString = String.Empty;
                Int32 number = -1;

                // More than four quoted separators means four quoted fields come before the
                // numbers; otherwise two plain fields are skipped. Each field is trimmed and has
                // its first character dropped before use.
                if (n1 > 4)
                {
                    ArgumentText.TakeQuotedPrefix(ref rest, ref valueString);
                    ArgumentText.TakeQuotedPrefix(ref rest, ref valueString);
                    valueString = valueString.Trim();
                    valueString = valueString.Remove(0, 1);

                    ArgumentText.TakeQuotedPrefix(ref rest, ref valueString);
                    ArgumentText.TakeQuotedPrefix(ref rest, ref valueString);
                    valueString = valueString.Trim();
                    valueString = valueString.Remove(0, 1);

                    ArgumentText.SplitFirstField(ref rest, ref valueString);
                }
                else
                {
                    ArgumentText.SplitFirstField(ref rest, ref valueString);
                    valueString = valueString.Trim();
                    valueString = valueString.Remove(0, 1);

                    ArgumentText.SplitFirstField(ref rest, ref valueString);
                    valueString = valueString.Trim();
                    valueString = valueString.Remove(0, 1);
                }

                ArgumentText.SplitFirstField(ref rest, ref valueString);
                valueString = valueString.Trim();
                valueString = valueString.Remove(0, 1);

                // A field that does not parse adds 0, since TryParse sets number to 0 on failure.
                Int32.TryParse(valueString, out number);
                this.Indices.Add(number);

                ArgumentText.SplitFirstField(ref rest, ref valueString);
                valueString = valueString.Trim();
                valueString = valueString.Remove(0, 1);

                Int32.TryParse(valueString, out number);
                this.Indices.Add(number);

                startIndex = dataString.IndexOf("\",");
                if (startIndex < 0)
                {
                    startIndex = dataString.IndexOf(",");
                }

                // Drops everything through the first field separator, then checks the next
                // comma-terminated chunk for a NUMBERED marker.
                dataString = dataString.Remove(0, startIndex + 1);
                dataString = dataString.Trim();

                numStart = dataString.IndexOf(",");
                String numResult = dataString.Substring(0, numStart + 1);
                if (numResult.Contains("NUMBERED"))
                {
                    startIndex = numResult.IndexOf("\"");
                    numStart = numResult.IndexOf(",");
                    // Takes the text between the chunk's first quote and its comma, trimmed and
                    // without its first character, as the paragraph id.
                    numResult = numResult.Substring(startIndex + 1, numStart - startIndex - 1);
                    numResult = numResult.Trim();
                    numResult = numResult.Remove(0, 1);
                    Int32.TryParse(numResult, out number);
                    this.mParagraph = number;
                }

                this.IsActive = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                //Populate child collection.
                if (this.Indices.Count > 0)
                {
                    for (Int32 countStyle = 0; countStyle < this.Indices.Count; countStyle++)
                    {
                        // Ids that are not found, or that belong to other node types, are skipped;
                        // each list keeps the order of Indices.
                        CachedNode section = FindById(this.Indices[countStyle], this.Registry);

                        if (section is CompoundRecord localTextNode)
                        {
                            this.TextNodes.Add(localTextNode);
                        }
                        else if (section is Marker2 localMarker)
                        {
                            this.MarkerNodes.Add(localMarker);
                        }
                        else if (section is DataNode localData)
                        {
                            this.DataNodes.Add(localData);
                        }
                        else if (section is ParsedEntry2 localValue)
                        {
                            this.ValueNodes.Add(localValue);
                        }
                        else if (section is Header localRun)
                        {
                            this.RunNodes.Add(localRun);
                        }
                        else if (section is StyleNode localStyle)
                        {
                            this.StyleNodes.Add(localStyle);
                        }
                    }
                }

                // RootBlock stays null unless the id finds a BlockNode.
                this.RootBlock = (FindById(this.mParagraph, this.Registry) as BlockNode);

                break;
            case ParseState2.Resolved:
                this.IsActive = true;
                break;
        }
    }
}
