/*
 * Parses one text record into a layer number and a primary flag, then links it to the element with
 * that number. Reset advances the record one stage per call, from Unparsed to Parsed to Resolved,
 * so a record needs repeated calls to resolve. Visited ends true only once a target is found.
 */
using System.Collections.Generic;

internal sealed class SectionRecord : Element2
{
    internal int ParentId;

    internal int LayerNumber;

    internal bool IsPrimary;

    internal ElementShape Target;

    /// <summary>
    /// The base constructor runs first; Reset then advances the record one stage from whatever Kind
    /// the base leaves.
    /// </summary>
    public SectionRecord(int id, string keyword, string text, Dictionary<int, Element2> elements, ref int position, bool resolve) : base(id, keyword, text, elements, ref position, resolve)
    {
        this.LayerNumber = -1;
        this.IsPrimary = false;
        this.Target = null;

        Reset(elements, resolve);
    }

    public SectionRecord(int parentId, int layerNumber, bool isPrimary)
    {
        this.ParentId = parentId;
        this.LayerNumber = layerNumber;
        this.IsPrimary = isPrimary;
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool resolve)
    {
        this.Visited = false;
        switch (base.Kind)
        {
            case ParseState2.Unparsed:
                {
                    var s = this.Text;

                    // Drops characters from the front until the token no longer appears, which
                    // removes everything through the start of its last occurrence.
                    int prefixIndex = s.IndexOf(StringResources.GetString(923163388));
                    while (prefixIndex > -1)
                    {
                        s = s.Remove(0, 1);
                        prefixIndex = s.IndexOf(StringResources.GetString(923163388));
                    }

                    // Deletes a character at each occurrence of the second token until none
                    // remain.
                    int suffixIndex = s.IndexOf(StringResources.GetString(923163380));
                    while (suffixIndex > -1)
                    {
                        s = s.Remove(suffixIndex, 1);
                        suffixIndex = s.IndexOf(StringResources.GetString(923163380));
                    }

                    string word = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref s, ref word);
                    StepValueHelper.SplitTopLevelComma(ref s, ref word);
                    StepValueHelper.SplitTopLevelComma(ref s, ref word);

                    // The third extracted field loses its surrounding spaces and its first
                    // character before it is parsed.
                    word = word.Trim();
                    word = word.Remove(0, 1);

                    // When parsing fails, TryParse sets LayerNumber to 0.
                    int.TryParse(word, out this.LayerNumber);

                    StepValueHelper.SplitTopLevelComma(ref s, ref word);
                    word = word.Trim();

                    if (word == StringResources.GetString(923167562))
                    {
                        this.IsPrimary = true;
                    }
                    else
                    {
                        this.IsPrimary = false;
                    }

                    this.Visited = false;
                    base.Kind = ParseState2.Parsed;
                    break;
                }
            case ParseState2.Parsed:
                // A missing element, or one of another type, leaves Target null. The record then
                // stays Parsed and is tried again on the next Reset.
                this.Target = Element2.Find(this.LayerNumber, elements) as ElementShape;
                if (this.Target != null)
                {
                    this.Visited = true;
                    base.Kind = ParseState2.Resolved;
                    break;
                }
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
            default:
                break;
        }
    }
}
