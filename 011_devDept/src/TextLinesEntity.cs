/*
 * Stores multi-line text as one PolylinePoint per line and carries it through a comma-separated
 * record. WriteFlagEntry writes the line count and then twelve fields per line, with the text
 * last. ProcessChildren reads the same layout back from field 2 on. WriteSection writes a record
 * whose value comes from one of two children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
internal sealed class TextLinesEntity : GridEntity {
    public System.Collections.Generic.List<PolylinePoint> Lines;
    public TextLinesEntity(string a, double b, double c, double[,] d, bool e, string f, System.Drawing.Color g) : base(d, e, f, g) {
        // Split uses Environment.NewLine, so where that is \r\n a bare \n stays inside one line;
        // an empty string gives one empty line.
        string[] LinesEnv = a.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

        this.Lines = new List<PolylinePoint>();

        foreach (var ln in LinesEnv) {
            this.Lines.Add(
                new PolylinePoint(ln, b, c));
        }
        this.isFlagged = 212;
        this.label = StringResources.GetString(923223133);
    }
    public TextLinesEntity(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g) {
    }
    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> a) {
        base.WriteFlagEntry(a);
        var im = Lines.Count;
        AppendNumber(im,  ',');
        for (int i = 0; i < im; i++) {
            var f = Lines[i];
            AppendNumber(f.Text.Length, ',');
            AppendFloat(f.Width, ',');
            AppendFloat(f.Height, ',');
            AppendNumber(f.Layer, ',');
            AppendFloat(f.Rotation, ',');
            AppendFloat(f.Tilt, ',');
            AppendNumber(f.Flags, ',');
            AppendNumber(f.Anchor, ',');
            AppendFloat(f.Position.X, ',');
            AppendFloat(f.Position.Y, ',');
            AppendFloat(f.Position.Z, ',');
            // Only the last line's text ends with ';'; with zero lines only the count is written
            // and no ';' follows.
            if (i == im - 1) {
                AppendText(f.Text, ';');
            } else {
                AppendText(f.Text, ',');
            }
        }
    }
    public override void ProcessChildren(string a, System.Collections.Generic.List<Entity2> b) {
        string[] c = Entity2.SplitFields(a);
        int e = StringCodec.ParseLengthPrefix(c[1]);
        // Capacity is capped by the fields actually present, so a large count costs no large
        // allocation: 26 fields give (26-2)/12 = 2. A negative count makes the List constructor
        // throw, outside the try.
        this.Lines = new List<PolylinePoint>(Math.Min(e, (c.Length - 2) / 12));
        // Running out of fields or a bad number ends the loop here, keeping the lines already
        // added and dropping the rest without any signal.
        try {
            for (int i = 0; i < e; i++) {
                string j0 = c[2 + i * 12];
                string j1 = c[3 + i * 12];
                string j2 = c[4 + i * 12];
                string j3 = c[5 + i * 12];
                string j4 = c[6 + i * 12];
                string j5 = c[7 + i * 12];
                string j6 = c[8 + i * 12];
                string j7 = c[9 + i * 12];
                string j8 = c[10 + i * 12];
                string j9 = c[11 + i * 12];
                string j10 = c[12 + i * 12];
                string j11 = c[13 + i * 12];
                PolylinePoint h = new PolylinePoint();
                h.TextLength = StringCodec.ParseLengthPrefix(j0);
                h.Width = Utility.DoubleParse(j1);
                h.Height = Utility.DoubleParse(j2);
                h.Layer = string.IsNullOrEmpty(j3) ? 0 : StringCodec.ParseLengthPrefix(j3);
                h.Rotation = string.IsNullOrEmpty(j4) ? 0d : Utility.DoubleParse(j4);
                h.Tilt = string.IsNullOrEmpty(j5) ? 0d : Utility.DoubleParse(j5);
                h.Flags = string.IsNullOrEmpty(j6) ? 0 : StringCodec.ParseLengthPrefix(j6);
                h.Anchor = string.IsNullOrEmpty(j7) ? 0 : StringCodec.ParseLengthPrefix(j7);
                h.Position = new devDept.Geometry.Point3D(Utility.DoubleParse(j8), Utility.DoubleParse(j9), Utility.DoubleParse(j10));
                h.Text = j11;
                this.Lines.Add(h);
            }

        } catch (System.Exception) {
        }
    }
    public override void WriteSection(System.IO.TextWriter a, ref int b) {
        int c = 0;
        if (Values != null) {
            if (hasCopies) {
                c = children[1].GetNumber();
            } else {
                c = children[0].GetNumber();
            }
        }
        WriteRecords(a, startIndex, 0, 0, 0, c, 0, b, 0, 0);
        // b goes to WriteRecords before the increase and is then advanced by two for the caller.
        b = b + 2;
    }
}
