using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenGL;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
internal sealed class TextRotationValue : IBlobSerializer
{
    public const string Symbol = "Ts";
    private readonly decimal value;
    public TextRotationValue(decimal value) { this.value = value; }
    public string GetText() => StringTable.lha(873881725);
    public decimal GetValue() => value;
    /// <summary>
    /// The decimal is converted to double for the context, so digits beyond double precision are
    /// lost.
    /// </summary>
    public void SaveTo(IDrawingContext context) { context.Rotate((double) GetValue()); }

    /// <summary>
    /// Writes the value followed by its command text.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamEncoder.abhb(stream, GetValue(), StringTable.lha(873881725));
    }

    public override string ToString() => string.Format(StringTable.lha(873896162), GetValue(), StringTable.lha(873881725));
}
