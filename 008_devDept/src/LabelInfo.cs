using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class LabelInfo
{
    private NodeKey? _severity;
    private readonly string _caption;
    private readonly string _description;
    private readonly string _note;

    #region Constructors and Destructors

    public LabelInfo(NodeKey? severity, string caption, string description, string note)
    {
        SetSeverity(severity: severity);
        _caption = caption;
        _description = description;
        _note = note;
    }

    #endregion

    #region Property Methods

    public NodeKey? GetSeverity()
    {
        return _severity;
    }

    public void SetSeverity(NodeKey? severity)
    {
        _severity = severity;
    }

    [DisplayAttribute]
    public string Caption => _caption;

    [DisplayAttribute]
    public string Description => _description;

    [DisplayAttribute]
    public string Note => _note;

    #endregion

    #region Methods

    /// <summary>
    /// Each part is added only when its value is non-null, and a separator is placed between parts.
    /// </summary>
    public override string ToString()
    {
        var text = string.Empty;
        if (GetSeverity().HasValue)
        {
            text += string.Format(ResourceStrings.GetString(984740771), GetSeverity());
        }

        text = AppendPart(value: Caption, label: ResourceStrings.GetString(984740940), text: text);
        text = AppendPart(value: Description, label: ResourceStrings.GetString(984740985), text: text);
        text = AppendPart(value: Note, label: ResourceStrings.GetString(984740964), text: text);
        return text;
    }

    #endregion

    internal static string AppendPart(string value, string label, string text)
    {
        if (value == null)
        {
            return text;
        }

        // No separator goes before the first part.
        if (text.Length > 0)
        {
            text += ResourceStrings.GetString(984740881);
        }

        text = text + label + ResourceStrings.GetString(984740873) + value + ResourceStrings.GetString(984722594);
        return text;
    }
}
