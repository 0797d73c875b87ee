/*
 * Reads one element record in stages, with each Reset call moving Kind one step from Unparsed to
 * Parsed to Resolved. Parsing pulls three reference numbers and a flag out of Text. Resolving
 * looks those numbers up in the shared elements dictionary and keeps the first two only if they
 * are ReferenceHolder2 objects. Visited ends true only once the shape is resolved.
 */
using System.Collections.Generic;

internal sealed class ElementShape : Element2
{
    /// <summary>
    /// −1 marks a reference that has not been parsed yet or whose token failed to parse.
    /// </summary>
    private int firstIndex = -1;

    private int secondIndex = -1;

    private int thirdIndex = -1;

    internal ReferenceHolder2 firstRef;

    internal ReferenceHolder2 secondRef;

    internal Element2 thirdRef;

    public bool isFlagged;

    /// <summary>
    /// isFlagged is cleared before the first Reset step, which may set it again from the text.
    /// </summary>
    internal ElementShape(int id, string type, string text, Dictionary<int, Element2> elements, ref int count, bool flag)
        : base(id, type, text, elements, ref count, flag)
    {
        isFlagged = false;
        Reset(elements, flag);
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool flag)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                {
                    string str = Text;
                    // Drops leading characters until the first marker no longer occurs, removing
                    // everything up to the last marker.
                    int num = str.IndexOf(StringResources.GetString(923163388));
                    while (num > -1)
                    {
                        str = str.Remove(0, 1);
                        num = str.IndexOf(StringResources.GetString(923163388));
                    }

                    // Removes the second marker one match at a time until none is left.
                    num = str.IndexOf(StringResources.GetString(923163380));
                    while (num > -1)
                    {
                        str = str.Remove(num, 1);
                        num = str.IndexOf(StringResources.GetString(923163380));
                    }

                    string token = string.Empty;
                    StepValueHelper.SplitTopLevelComma(ref str, ref token);
                    token = token.Trim();
                    // Each reference token loses its first character before it is read as an int.
                    // A token that fails to parse leaves the index at −1.
                    token = token.Remove(0, 1);
                    if (int.TryParse(token, out var result))
                    {
                        firstIndex = result;
                    }
                    else
                    {
                        firstIndex = -1;
                    }

                    StepValueHelper.SplitTopLevelComma(ref str, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    if (int.TryParse(token, out result))
                    {
                        secondIndex = result;
                    }
                    else
                    {
                        secondIndex = -1;
                    }

                    StepValueHelper.SplitTopLevelComma(ref str, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    if (int.TryParse(token, out result))
                    {
                        thirdIndex = result;
                    }
                    else
                    {
                        thirdIndex = -1;
                    }

                    // The fourth token sets isFlagged only on an exact match with the resource
                    // string. Any other text clears it.
                    StepValueHelper.SplitTopLevelComma(ref str, ref token);
                    token = token.Trim();
                    if (token == StringResources.GetString(923167562))
                    {
                        isFlagged = true;
                    }
                    else
                    {
                        isFlagged = false;
                    }

                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                }
            case ParseState2.Parsed:
                // thirdRef may resolve to any element or to null. Only the first two references
                // must be found for the shape to become Resolved; otherwise Kind stays Parsed and
                // a later Reset retries.
                firstRef = Element2.Find(firstIndex, elements) as ReferenceHolder2;
                secondRef = Element2.Find(secondIndex, elements) as ReferenceHolder2;
                thirdRef = Element2.Find(thirdIndex, elements);
                if (firstRef != null && secondRef != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }

                break;
            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }
}
