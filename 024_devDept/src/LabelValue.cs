using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
#nullable enable
#pragma warning disable 0618
#pragma warning disable 1587

/// <summary>
/// Single shared instance. The private constructor prevents others, so reference equality
/// identifies this command.
/// </summary>
internal sealed class LabelValue : IBlobSerializer
{
    public const string Symbol = "ET";
    private LabelValue() { }
    public static readonly LabelValue Instance = new LabelValue();

    public string GetText() => StringTable.lha(873882428);

    /// <summary>
    /// Applies the same matrix through two separate state calls, in this order.
    /// </summary>
    public void SaveTo(IDrawingContext context)
    {
        context.GetCurrentState().SetTextMatrix(TransformMatrix.Identity);
        context.GetCurrentState().SetLineMatrix(TransformMatrix.Identity);
    }

    /// <summary>
    /// Writes the command text, then the terminator written by abgz.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873882428), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }
    public override string ToString() => StringTable.lha(873882428);
}
