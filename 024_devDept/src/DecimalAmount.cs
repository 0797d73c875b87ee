using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot;
using System.IO;
using devDept.Eyeshot.Control;
internal sealed class DecimalAmount : IBlobSerializer
{
    public const string Symbol = "G";
    private readonly decimal amount;

    public DecimalAmount(decimal amount) { this.amount = amount; }

    public string GetText() => StringTable.lha(873913532);
    public decimal GetAmount() => amount;
    public void SaveTo(IDrawingContext context) { context.__ne6ba878e92080abeb2e8c1e4().sta().__n71ce751c7f409bfe2fc8baaa(GetAmount()); }

    /// <summary>
    /// Writes the amount followed by its command text.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteNamedDecimal(stream, GetAmount(), StringTable.lha(873913532));
    }

    public override string ToString() => string.Format(StringTable.lha(873896162), GetAmount(), StringTable.lha(873913532));
}
