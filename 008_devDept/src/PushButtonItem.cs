using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal sealed class PushButtonItem : DescriptorBase
{
    private readonly CommandTarget _command;

    #region Constructors and Destructors

    public PushButtonItem(
        ValueDictionary document, 
        string name, 
        CommandTarget command, 
        LabelInfo label, 
        int? index, 
        PdfRectangle? bounds) : base(document,
                       name,
                       (uint)command,
                       FormFieldKind.PushButton,
                       label,
                       index,
                       bounds) =>
                                    _command = command;

    #endregion

    #region Methods

    public CommandTarget GetCommand()
    {
        return _command;
    }

    #endregion
}
