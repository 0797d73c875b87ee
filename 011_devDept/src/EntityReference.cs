/*
 * Holds a reference from one parsed element to another, resolved in stages by repeated Reset
 * calls. Each call advances Kind at most one step: Unparsed splits Text into a name, a Category
 * and a target number, Parsed looks that number up in the element table, and Resolved only marks
 * the entry visited. The first constructor runs Reset once after the base constructor.
 */
using System;
using System.Collections.Generic;

internal sealed class EntityReference : Element2
{
    private string name;
    public string Category;
    public Element2 Target;
    /// <summary>
    /// Stays -1 until Text is parsed; if the third field is not an integer, TryParse sets it to 0.
    /// </summary>
    private int targetIndex = -1;

    public EntityReference(int id, string keyword, string text, System.Collections.Generic.Dictionary<System.Int32, Element2> elements, ref System.Int32 position, bool strict) : base(id, keyword, text, elements, ref position, strict) { this.Reset(elements, strict); }

    public EntityReference(Element2 target) { Target = target; }

    internal override void Reset(System.Collections.Generic.Dictionary<System.Int32, Element2> elements, bool strict) {
        Visited = false;
        switch (Kind) {
            case ParseState2.Unparsed: {
                    System.String rest = Text;
                    System.String field = System.String.Empty;
                    StepValueHelper.SplitTopLevelComma(ref rest, ref field);
                    field = field.Trim();
                    name = field;
                    StepValueHelper.SplitTopLevelComma(ref rest, ref field);
                    field = field.Trim();
                    Category = field;
                    StepValueHelper.SplitTopLevelComma(ref rest, ref field);
                    field = field.Trim();
                    // Drops the field's first character before parsing, so a field "#12" yields
                    // 12.
                    field = field.Remove(0, 1);
                    System.Int32.TryParse(field, out targetIndex);
                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                }
            case ParseState2.Parsed: {
                    // If the lookup finds nothing, Kind stays Parsed and Visited stays false, so a
                    // later Reset tries again.
                    Target = Element2.Find(targetIndex, elements);
                    if (Target != null) {
                        Visited = true;
                        Kind = ParseState2.Resolved;
                    }
                    break;
                }
            case ParseState2.Resolved: {
                    Visited = true;
                    break;
                }
        }
    }
}
