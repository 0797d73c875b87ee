/*
 * Node that lists other cached nodes by id and resolves those ids into child nodes in stages.
 * Resolve moves Kind at most one stage per call, from Unparsed to Parsed to Resolved. Because of
 * this, children are built only on the call that finds Kind already Parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

sealed class NestedGroup : CachedNode
{
    List<int> indices;

    public List<CachedNode> children;

    #region Instance Constructor

    public NestedGroup(int lineNumber, string itemNamePath, string declaration, Hashtable hashtable)
        : base(lineNumber, itemNamePath, declaration, hashtable)
    {
        this.indices = null;

        this.Resolve();
    }

    public NestedGroup(List<CachedNode> elements)
    {
        this.children = new List<CachedNode>();
        foreach (CachedNode ise in elements)
        {
            this.children.Add(ise);
        }
    }

    #endregion

    #region GetChildren

    /// <summary>
    /// Hands out the live children list rather than a copy, so changes made through isens also
    /// change this group.
    /// </summary>
    internal void GetChildren(ref List<CachedNode> isens)
    {
        isens = this.children;
    }

    #endregion

    #region Resolve

    /// <summary>
    /// In the Unparsed stage it reads the text between the first "[" and the first "]" of Body.
    /// Each field that SplitFirstField yields is trimmed, loses its first character and is parsed,
    /// so "#5" gives 5 and "#x" gives -1. In the Parsed stage it looks up each id with FindById in
    /// Registry. Only a non-empty result moves the node to Resolved and sets IsActive; otherwise
    /// the next call tries again.
    /// </summary>
    internal override void Resolve()
    {
        this.IsActive = false;

        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                string detected = this.Body;
                int index = detected.IndexOf(value: "[");
                int lastIndex = detected.IndexOf(value: "]");
                this.indices = new List<int>();

                string masdar = detected.Substring(startIndex: index + 1, length: lastIndex - index - 1);
                string value = string.Empty;
                int i = -1;
                int result;
                while (masdar.Length > 0)
                {
                    ArgumentText.SplitFirstField(ref masdar, ref value);
                    value = value.Trim();
                    value = value.Remove(0, 1);

                    if (Int32.TryParse(value, out i))
                    {
                        result = i;
                    }
                    else
                    {
                        result = -1;
                    }
                    this.indices.Add(result);
                }

                this.IsActive = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                this.children = new List<CachedNode>();

                for (int j = 0; j < this.indices.Count; j++)
                {
                    int id = this.indices[j];
                    CachedNode element = this.FindById(id, this.Registry);

                    this.children.Add(element);
                }

                if (this.children.Count > 0)
                {
                    this.IsActive = true;
                    this.Kind = ParseState2.Resolved;
                }

                break;
            case ParseState2.Resolved:
                this.IsActive = true;
                break;
        }
    }

    #endregion
}
