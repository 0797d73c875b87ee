/*
 * Reads a record that names two other elements and links it to them once both exist as
 * PairReference elements. Reset moves Kind one stage per call: the text stage stores the name and
 * the two element numbers, the next stage resolves them through Element2.Find, and a resolved
 * record only marks itself visited.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexPairRecord : Element2
{
    private int firstIndex;
    private int secondIndex;
    private string name;
    internal PairReference firstItem;
    internal PairReference secondItem;

    internal IndexPairRecord(int id, string kindName, string text, Dictionary<int, Element2> elements, ref int position, bool useAlternateMarkers) : base(id, kindName, text, elements, ref position, useAlternateMarkers)
    {
        this.firstIndex = -1;
        this.secondIndex = -1;
        this.firstItem = null;
        this.secondItem = null;
        this.SetName(string.Empty);
        this.Reset(elements, useAlternateMarkers);
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string value)
    {
        this.name = value;
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool useAlternateMarkers)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                {
                    string text = this.Text;
                    string value = string.Empty;
                    int number = -1;
                    // The first optional value is read and discarded; the second becomes the name.
                    StepValueHelper.ReadOptionalValue(ref text, ref value);
                    string label = string.Empty;
                    StepValueHelper.ReadOptionalValue(ref text, ref label);
                    this.SetName(label);
                    // Each number token is trimmed and loses its leading character before parsing;
                    // if parsing fails, int.TryParse leaves 0, not -1.
                    StepValueHelper.SplitTopLevelComma(ref text, ref value);
                    value = value.Trim();
                    value = value.Remove(0, 1);
                    int.TryParse(value, out number);
                    this.firstIndex = number;
                    StepValueHelper.SplitTopLevelComma(ref text, ref value);
                    value = value.Trim();
                    value = value.Remove(0, 1);
                    int.TryParse(value, out number);
                    this.secondIndex = number;
                    this.Visited = false;
                    this.Kind = ParseState2.Parsed;
                    break;
                }
            case ParseState2.Parsed:
                // Both lookups must yield PairReference elements; otherwise Kind stays Parsed and
                // a later pass tries again.
                this.firstItem = (Element2.Find(this.firstIndex, elements) as PairReference);
                this.secondItem = (Element2.Find(this.secondIndex, elements) as PairReference);
                if (this.firstItem != null && this.secondItem != null)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }
}
