/*
 * Plain field container for one header record, with no behavior of its own. The TextStyle2 fields
 * and Extras are created with the record, so their members can be set right away; strings and
 * arrays such as Label, Title and Items start null.
 */
using System;

internal sealed class HeaderRecord
{
    public ushort Version;
    public char KindCode;
    public char SubKindCode;
    public char ClassCode;
    public uint Offset;
    public uint Length;
    public double Scale;
    public string Label;
    public Frame2 Primary;
    public double Weight;
    public char Status;
    public ushort Mark;
    public string Title;
    public char Tag1;
    public uint Stamp;
    public char Tag2;
    public ushort Group;
    public char Tag3;
    public Frame2 Child;
    public double Ratio;
    public ushort Width;
    public TextStyle2 Header = new TextStyle2();
    public TextStyle2 Body = new TextStyle2();
    public ushort Height;
    public TextStyle2 Footer = new TextStyle2();
    public ushort Depth;
    public ushort Rank;
    public TextStyle2 Margin = new TextStyle2();
    public ushort Slot;
    public ushort Cell;
    public ushort Index16;
    public ushort Count16;
    public uint Span;
    public Frame2 Parent;
    public ushort Count;
    /// <summary>
    /// Items is neither sized nor checked against Count here; whoever fills the record must keep
    /// the two consistent.
    /// </summary>
    public ElementRecord3[] Items;
    public TextStyle2 Padding = new TextStyle2();
    public Frame2 Left;
    public Frame2 Right;
    public dje_zXSQ79KGSD2W8EHME96WBNP9PWP7A_ejd Root;
    public TextStyle2 Border = new TextStyle2();
    public DataHeader Extras = new DataHeader();
    public HeaderRecord()
    {
    }
}
