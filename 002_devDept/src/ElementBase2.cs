using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// An IGES entity: the fields of its directory entry, the text of its parameter data record and the
/// entities it owns. Parameter data starts with the entity type number; subclasses append their own
/// fields with WriteValue and read them back from the fields SplitFields returns.
/// </summary>
internal class ElementBase2
{
    #region Directory entry

    /// <summary>IGES entity type number (110 line, 128 rational B-spline surface ...).</summary>
    public int EntityType;

    /// <summary>Entity label written in the directory entry.</summary>
    public string EntityLabel = string.Empty;

    public int FormNumber;

    public int ParameterPointer;

    public int LineCount;

    public int Level;

    public bool Hidden;

    public bool Subordinate;

    /// <summary>Sequence number of the directory entry, set by Assign; 0 until then.</summary>
    public int Pointer;

    protected string elementName = string.Empty;

    protected string LayerName = string.Empty;

    protected Color Color = Color.Black;

    string group = string.Empty;

    bool marked;

    #endregion

    /// <summary>
    /// Entities built for this one while resolving; they are written after it.
    /// </summary>
    protected readonly List<ElementBase2> Children = new List<ElementBase2>();

    readonly StringBuilder parameters = new StringBuilder();

    #region Constructors

    /// <summary>
    /// An entity built for writing.
    /// </summary>
    public ElementBase2(string elementName, bool hidden, string layerName, Color color)
    {
        this.elementName = elementName ?? string.Empty;
        Hidden = hidden;
        LayerName = layerName ?? string.Empty;
        Color = color;
    }

    /// <summary>
    /// An entity read from a directory entry, before its parameter data is read.
    /// </summary>
    public ElementBase2(int typeNumber, int parameterPointer, int lineCount, int formNumber, bool hidden, bool subordinate, int level)
    {
        EntityType = typeNumber;
        ParameterPointer = parameterPointer;
        LineCount = lineCount;
        FormNumber = formNumber;
        Hidden = hidden;
        Subordinate = subordinate;
        Level = level;
    }

    #endregion

    #region Resolving

    /// <summary>
    /// Builds the entities this one depends on; index is the next free directory sequence number.
    /// </summary>
    public virtual void Resolve(ref int index, string prefix)
    {
        Children.Clear();
    }

    /// <summary>
    /// Gives this entity the next directory sequence number. A directory entry takes two lines, so
    /// the numbers go 1, 3, 5 ...
    /// </summary>
    public void Assign(ref int index)
    {
        Pointer = index;
        index += 2;
    }

    public void SetGroup(string value)
    {
        group = value;
        Subordinate = !string.IsNullOrEmpty(value);
    }

    public string GetGroup() => group;

    public IReadOnlyList<ElementBase2> GetChildren() => Children;

    #endregion

    #region Reading

    /// <summary>
    /// Reads the entity's parameter data; field 0 is the entity type number.
    /// </summary>
    public virtual void ReadParameters(string text, List<ElementBase2> elements)
    {
    }

    /// <summary>
    /// Marks the entity a directory pointer names as used by another one. Pointers are odd
    /// sequence numbers, so pointer / 2 is the entity's position in elements; 0 names none.
    /// </summary>
    protected void Link(int pointer, List<ElementBase2> elements)
    {
        if (pointer <= 0) return;
        elements[pointer / 2].SetMarked(true);
    }

    public void SetMarked(bool value) => marked = value;

    public bool IsMarked() => marked;

    /// <summary>
    /// Splits a parameter data record into its fields. The record ends at ';'; a Hollerith string
    /// (nHtext) is one field even when its text holds a separator.
    /// </summary>
    public static string[] SplitFields(string text)
    {
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (c == ',' || c == ';')
            {
                fields.Add(field.ToString().Trim());
                field.Clear();
                i++;
                if (c == ';') return fields.ToArray();
                continue;
            }

            if ((c == 'H' || c == 'h') && field.Length > 0 && int.TryParse(field.ToString().Trim(), out int length) && i + 1 + length <= text.Length)
            {
                field.Clear();
                field.Append(text, i + 1, length);
                i += 1 + length;
                continue;
            }

            field.Append(c);
            i++;
        }

        if (field.Length > 0) fields.Add(field.ToString().Trim());
        return fields.ToArray();
    }

    #endregion

    #region Writing

    /// <summary>
    /// Starts the parameter data record with the entity type number; subclasses append their
    /// fields after calling this.
    /// </summary>
    public virtual void WriteParameters(Dictionary<string, int> map)
    {
        parameters.Clear();
        WriteValue(EntityType, ',');
    }

    public string GetParameters() => parameters.ToString();

    protected void WriteValue(int value, char separator)
    {
        parameters.Append(value.ToString(CultureInfo.InvariantCulture)).Append(separator);
    }

    protected void WriteValue(double value, char separator)
    {
        parameters.Append(value.ToString("R", CultureInfo.InvariantCulture)).Append(separator);
    }

    protected void WriteValue(bool value, char separator)
    {
        WriteValue(value ? 1 : 0, separator);
    }

    /// <summary>
    /// Writes text as a Hollerith string: its length, H, then the text.
    /// </summary>
    protected void AppendText(string value, char separator)
    {
        value = value ?? string.Empty;
        parameters.Append(value.Length.ToString(CultureInfo.InvariantCulture)).Append('H').Append(value).Append(separator);
    }

    /// <summary>
    /// Writes the two lines of the directory entry and advances the line counter past them.
    /// </summary>
    public virtual void WriteOutput(TextWriter output, ref int offset)
    {
        string status = (Hidden ? "01" : "00") + (Subordinate ? "01" : "00") + "0000";
        output.WriteLine("{0,8}{1,8}{2,8}{3,8}{4,8}{5,8}{6,8}{7,8}{8,8}D{9,7}",
            EntityType, ParameterPointer, 0, 0, Level, 0, 0, 0, status, offset);
        output.WriteLine("{0,8}{1,8}{2,8}{3,8}{4,8}{5,8}{6,8}{7,8}{8,8}D{9,7}",
            EntityType, 0, 0, LineCount, FormNumber, "", "", EntityLabel.Length > 8 ? EntityLabel.Substring(0, 8) : EntityLabel, 0, offset + 1);
        offset += 2;
    }

    #endregion
}
