using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;

/// <summary>
/// Node in an export tree that collects its data into text lines no longer than 64 characters and
/// writes them out as numbered records.
/// </summary>
internal class Entity2
{
    public Color Color;
    protected int depth;
    protected bool isVisible;
    public int position;
    protected int offset;
    public int extent;
    protected int number;
    protected int isFlagged;
    protected string label;
    protected int startIndex;
    protected List<string> lines;
    public List<Entity2> children;
    protected string name;
    protected int tag;
    public bool hasCopies;
    public string suffix;
    public int baseIndex;
    private bool marked;
    private bool locked;
    private string comment;
    public Entity2(string text, bool visible, string color, Color netColor)
    {
        // Always starts with one empty line, so GetLastLine always has a line to work on.
        lines = new List<string>
            { string.Empty };
        name = text;
        hasCopies = visible;
        suffix = color;
        Color = netColor;
        tag = 0;
        children = new List<Entity2>();
    }
    /// <summary>
    /// This constructor does not create lines or children, so the writing methods fail on nodes
    /// built this way.
    /// </summary>
    internal Entity2(int index, int level, int nodeIndex, int parentIndex, bool hasKids, bool read, int tableIndex)
    {
        depth = index;
        position = level;
        offset = nodeIndex;
        extent = parentIndex;
        isVisible = read;
        tag = tableIndex;
        SetMarked(hasKids);
    }
    public int GetPosition()
    {
        return position;
    }
    public int GetOffset()
    {
        return offset;
    }
    public string GetName()
    {
        return name;
    }
    public void SetName(string s)
    {
        name = s;
    }
    public int GetTag()
    {
        return tag;
    }
    public void MarkHalfway(int d, List<Entity2> root)
    {
        int index = d / 2;
        if (index < root.Count)
            root[index].SetMarked(true);
    }

    public void SelectHalfway(int d, List<Entity2> root)
    {
        // Has no bounds check, unlike MarkHalfway.
        root[d / 2].SetLocked(true);
    }
    public int GetNumber()
    {
        return number;
    }
    public void SetNumber(int i)
    {
        number = i;
    }
    internal int GetIndex()
    {
        return position;
    }
    public bool GetVisible()
    {
        return isVisible;
    }
    public void SetVisible(bool b)
    {
        isVisible = b;
    }
    public bool GetMarked()
    {
        return marked;
    }
    public void SetMarked(bool b)
    {
        marked = b;
    }
    public bool GetLocked()
    {
        return locked;
    }
    public void SetLocked(bool b)
    {
        locked = b;
    }
    public int GetDepth()
    {
        return depth;
    }
    public void SetDepth(int i)
    {
        depth = i;
    }
    public string GetComment()
    {
        return comment;
    }
    public void SetComment(string value)
    {
        comment = value;
    }
    /// <summary>
    /// Every assigned number takes two slots, so values step by 2.
    /// </summary>
    public void AssignNumber(ref int bitpos)
    {
        number = bitpos;
        bitpos += 2;
    }
    /// <summary>
    /// Walks children before the node itself, so a parent follows all of its descendants in the
    /// list.
    /// </summary>
    public void CollectInto(IList<Entity2> objectsList)
    {
        if (children != null)
        {
            foreach (Entity2 node in children)
                node.CollectInto(objectsList);
        }
        objectsList.Add(this);
    }
    public virtual void Prepare(ref int nodeIndex, string typeString)
    {
        AddCopy(ref nodeIndex);
    }
    protected void AddCopy(ref int nodeIndex)
    {
        if (hasCopies)
        {
            Entity2 nodeColorLayer = new ColorElement(Color, suffix);
            nodeColorLayer.AssignNumber(ref nodeIndex);
            children.Add(nodeColorLayer);
        }
    }

    public virtual void WriteSection(TextWriter writer, ref int nodeIndex)
    {
        WriteRecords(writer, startIndex,
           0,
           0,
           0,
           0,
           0,
           nodeIndex,
           0,
           0);

        // A section uses two record lines, matching the two WriteLine calls in WriteRecords.
        nodeIndex += 2;
    }

    protected void WriteRecords(TextWriter writer, int stringsIndex,
        int mainDataIndex, int extDataIndex, int xDataIndex, int graphicsDataIndex,
        int entColProxyIndex, int bitProxyIndex, int jumplex, int dependentIndex)
    {
        int nColorIndex = 0;
        // The first child is the colour entity added by AddCopy, and it is referenced through its
        // number negated.
        if (hasCopies && children.Count > 0)
            nColorIndex = -children[0].GetNumber();

        writer.WriteLine(string.Format(StringResources.GetString(923234162), isFlagged,
                                    stringsIndex,
                                    mainDataIndex,
                                    extDataIndex,
                                    baseIndex + 1,
                                    xDataIndex,
                                    graphicsDataIndex,
                                    entColProxyIndex,
                                    name,
                                    bitProxyIndex));

        writer.WriteLine(string.Format(StringResources.GetString(923234162), isFlagged,
                                    jumplex,
                                    nColorIndex,
                                    lines.Count,
                                    tag,
                                    string.Empty,
                                    string.Empty,
                                    label,
                                    dependentIndex,
                                    bitProxyIndex + 1));
    }

    public virtual void WriteFlagEntry(Dictionary<string, int> namedTables)
    {
        AppendNumber(isFlagged, ',');
    }
    private string GetLastLine()
    {
        int i = lines.Count - 1;
        return lines[i];
    }
    private void AppendToLastLine(string str)
    {
        int i = lines.Count - 1;
        lines[i] += str;
    }
    protected void AppendFlag(bool value, char ctype)
    {
        AppendNumber(Convert.ToByte(value), ctype);
    }
    protected void AppendNumber(int value, char ctype)
    {
        string valuestr = value.ToString();
        // Opens a new line once adding the value would exceed 63 characters, leaving room for the
        // separator so lines stay within 64.
        if (GetLastLine().Length + valuestr.Length > 63)
            lines.Add(string.Empty);

        AppendToLastLine(valuestr + ctype);
    }
    protected void AppendFloat(double value, char ctype)
    {
        string valuestr = devDept.Geometry.Utility.WriteFloatNumber(value);
        if (GetLastLine().Length + valuestr.Length > 63)
            lines.Add(string.Empty);

        AppendToLastLine(valuestr + ctype);
    }
    protected void AppendText(string data, char ctype)
    {
        string asciiData = StringCodec.PrefixWithLength(data) + ctype;
        // Text that does not fit on the current line is split across new 64-character lines, and
        // the current line is left partly empty.
        if (GetLastLine().Length + asciiData.Length <= 64)
        {
            AppendToLastLine(asciiData);
            return;
        }
        // e.g. 130 characters take ceil(130/64) = 3 lines of 64, 64 and 2.
        int num = (int)Math.Ceiling(asciiData.Length / 64.0);
        for (int i = 0; i < num; i++)
        {
            lines.Add(string.Empty);
            int index = 64 * i;
            int length = index + 64 < asciiData.Length ? 64 : asciiData.Length - index;
            AppendToLastLine(asciiData.Substring(index, length));
        }
    }
    public void AssignStartIndex(ref int bitpos)
    {
        startIndex = bitpos;
        // One record slot is reserved for each line, so lines must not change after this point.
        bitpos += lines.Count;
    }
    public virtual void WriteLines(TextWriter writer, ref int nodeIndex)
    {
        foreach (string text in lines)
            writer.WriteLine(string.Format(StringResources.GetString(923234104),
                text, number, nodeIndex++));
    }

    internal static string[] SplitFields(string data)
    {
        // Drops the final character, the record terminator, before splitting on commas.
        var strings = data.Remove(data.Length - 1, 1).Split(',');

        var decompressed = new List<string>(strings.Length);
        for (int i = 0; i < strings.Length; i++)
        {
            int dataStart = strings[i].IndexOf('H');
            if (dataStart == -1)
            {
                // Fortran-style D exponents are turned into E so .NET can parse them.
                decompressed.Add(strings[i].Replace('D', 'E')); //for double precision
                continue;
            }

            int linecount = StringCodec.ParseLengthPrefix(strings[i].Substring(0, dataStart));

            string datastr = StripHeaderPrefix(strings[i]);
            // Commas inside a counted string cut it up during Split, so the pieces are rejoined
            // until the declared length is reached; i is moved back because the for loop will
            // increment it again.
            if (datastr.Length < linecount)
            {
                i++;
                while (datastr.Length < linecount && i < strings.Length)
                {
                    datastr += StringResources.GetString(923167762) + strings[i++];
                }
                i--;
            }
            decompressed.Add(datastr);
        }

        return decompressed.ToArray();
    }
    internal static string StripHeaderPrefix(string text)
    {
        //Get only the data from the string.
        int n = 0;
        for (; n < text.Length; n++)
        {
            if (text[n] == 'H')
                break;
        }
        // When there is no H the whole text comes back unchanged.
        if (n > text.Length - 1)
            return text;

        return text.Substring(n + 1);
    }
    public virtual void ProcessChildren(string prefix, List<Entity2> nodeList)
    {
    }
    /// <summary>
    /// The label of the record, read from the second directory line of an exchange file.
    /// </summary>
    public string Label
    {
        get { return label; }
        set { label = value; }
    }
    /// <summary>
    /// The entity the record stands for, once the file is read; none for records that are only
    /// data of others (colors, properties, matrices ...).
    /// </summary>
    public virtual devDept.Eyeshot.Entities.Entity CreateEntity(List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify)
    {
        return null;
    }
    /// <summary>
    /// Places the entity made from the record by the transformation matrix record its directory
    /// entry points to, if any.
    /// </summary>
    protected devDept.Eyeshot.Entities.Entity Placed(devDept.Eyeshot.Entities.Entity entity, List<Entity2> entities)
    {
        if (entity != null && extent > 0 && extent / 2 < entities.Count && entities[extent / 2] is TransformationRecord record)
            entity.TransformBy(record.GetTransformation());
        return entity;
    }
    #region Static members
    public static Color ColorFromIndex(int col)
    {
        Color color;
        switch (col)
        {
            case 1: color = Color.Black; break;
            case 2: color = Color.Red; break;
            case 3: color = Color.Green; break;
            case 4: color = Color.Blue; break;
            case 5: color = Color.Yellow; break;
            case 6: color = Color.Magenta; break;
            case 7: color = Color.Cyan; break;
            case 8: color = Color.White; break;
            // Values outside 1 to 8 also map to black.
            default: color = Color.Black; break;
        }
        return color;
    }
    #endregion
}
