using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
/// <summary>
/// Single shared instance, like LabelValue.
/// </summary>
internal sealed class FlagValue : IBlobSerializer
{
    public const string Symbol = "b*";
    private FlagValue() { }
    public static readonly FlagValue Instance = new FlagValue();

    public string GetText() => StringTable.lha(873885174);
    public void SaveTo(IDrawingContext context) { context.DrawImageScaled(BooleanFormat.EvenOdd, true); }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885174), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }
    public override string ToString() => StringTable.lha(873885174);
}
