/*
 * Holds a list of mixed values and carries it through a comma-separated record. WriteFlagEntry
 * writes the count and then each value by its type, ending with ';'. ProcessChildren reads the
 * values back as strings. CreateLayer turns the values and the record's color reference into a
 * Layer.
 */
using System;
using System.Collections.Generic;
internal class ValueListEntity : Entity2 {
    public object[] Values;
    public ValueListEntity(object[] a, string b) : base(StringResources.GetString(923233276), false, b, System.Drawing.Color.Black) {
        this.Values = a;
        this.isFlagged = 406;
        this.label = StringResources.GetString(923233261);
    }
    public ValueListEntity(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g) {
    }
    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> a) {
        base.WriteFlagEntry(a);
        AppendNumber(Values.Length, ',');

        System.Int32 c;
        // Every value but the last is written here so that the last can end with ';'; an empty
        // array fails at Values[-1] below. A boxed type other than string, double or int throws
        // InvalidCastException at the int unbox.
        for (c=0; c < Values.Length - 1; c++) {
            
            if (Values[c] is string) {
                AppendText((System.String)Values[c], ',');
            } else if (Values[c] is System.Double) {
                AppendFloat((System.Double)Values[c], ',');
            } else {
                AppendNumber((System.Int32)Values[c], ',');
            }
        }
        System.Int32 lastIndex = Values.Length - 1;
        if (Values[lastIndex] is string) {
            AppendText((System.String)Values[lastIndex], ';');
        } else if (Values[lastIndex] is System.Double) {
            AppendFloat((System.Double)Values[lastIndex], ';');
        } else {
            AppendNumber((System.Int32)Values[lastIndex], ';');
        }
    }

    public override void ProcessChildren(string a, System.Collections.Generic.List<Entity2> b) {
        string[] c = a.TrimEnd(';').Split(new[] { ',' }, System.StringSplitOptions.None);
        int d = StringCodec.ParseLengthPrefix(c[1]);
        // Values becomes a string[], so numbers come back as strings and are written as text next
        // time, and storing a non-string into this array later throws ArrayTypeMismatchException.
        // The loop runs to d, so a count above the fields present throws IndexOutOfRangeException.
        this.Values = new string[Math.Min(d, c.Length - 2)];
        for (int i = 0; i < d; i++) {
            Values[i] = Entity2.StripHeaderPrefix(c[2 + i]);
        }
    }

    /// <summary>
    /// The layer a level function property (form 3) names: its description, the value after the
    /// function code at valueIndex (or that value alone), with the color of the record's color
    /// definition when it points to one.
    /// </summary>
    public devDept.Eyeshot.Layer CreateLayer(System.Collections.Generic.List<Entity2> entities, int valueIndex) {
        if (Values == null || Values.Length <= valueIndex)
            return null;
        // Convert.ToString of a null value gives an empty string, which makes the method return
        // null below.
        string name = System.Convert.ToString(Values.Length > valueIndex + 1 ? Values[valueIndex + 1] : Values[valueIndex], System.Globalization.CultureInfo.InvariantCulture);
        if (string.IsNullOrEmpty(name))
            return null;
        System.Drawing.Color color = System.Drawing.Color.Black;
        int colorNumber = GetPosition();
        // A negative number points into entities at -n/2 (for example, -6 reads entities[3]) and
        // is used only if that entry is a ColorElement. Positive numbers map through
        // ColorFromIndex, and zero or any other miss keeps black.
        if (colorNumber < 0 && -colorNumber / 2 < entities.Count && entities[-colorNumber / 2] is ColorElement colorElement)
            color = colorElement.Color;
        else if (colorNumber > 0)
            color = ColorFromIndex(colorNumber);
        return new devDept.Eyeshot.Layer(name, color, true);
    }
}
