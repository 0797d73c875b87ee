/*
 * Parses a raw value into two element indices, skipping pieces that parse to zero, and later binds
 * them to an ActivationState and to any element of the shared table. Each ResolveState call
 * advances at most one state, and resolution needs both lookups to succeed.
 */
using System.Collections;

internal sealed class PairedRecord : Element2
{
    private int primaryIndex;
    private int secondaryIndex;
    internal ActivationState PrimaryLink;
    internal Element2 SecondaryLink;

    internal PairedRecord(int id, string keyword, string value, Hashtable elements)
        : base(id, keyword, value, elements)
    {
        primaryIndex = -1;
        secondaryIndex = -1;
        PrimaryLink = null;
        ResolveState();
    }

    internal override void ResolveState()
    {
        isResolved = false;

        switch (parseState)
        {
            case ParseState.Initial:
                {
                    string text = rawValue;
                    string part = string.Empty;
                    int value = -1;

                    // The first comma piece is trimmed and stripped but then overwritten by the
                    // next split, so parsing starts from the second piece.
                    ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);

                    ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);
                    int.TryParse(part, out value);

                    // Skips the zero references until the first valid one.
                    while (value == 0 && !string.IsNullOrEmpty(text))
                    {
                        // remaining records the length before the split; if the split leaves text
                        // no shorter, the loop stops so it cannot spin forever. A piece that fails
                        // to parse also yields 0 and is skipped, and the Length check keeps Remove
                        // from throwing on an empty piece. Example: pieces parsing to 0, 0, 12, 7
                        // give primaryIndex 12 and secondaryIndex 7.
                        int remaining = text.Length;
                        ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                        part = part.Trim();
                        if (part.Length > 0)
                            part = part.Remove(0, 1);
                        int.TryParse(part, out value);

                        if (text != null && text.Length >= remaining)
                            break;
                    }

                    primaryIndex = value;

                    ValueTextHelper.SplitTopLevelComma(ref text, ref part);
                    part = part.Trim();
                    part = part.Remove(0, 1);
                    int.TryParse(part, out value);
                    secondaryIndex = value;

                    isResolved = false;
                    parseState = ParseState.Parsed;
                    return;
                }

            case ParseState.Parsed:
                PrimaryLink = (object)FindElement(primaryIndex, elementTable) as ActivationState;
                SecondaryLink = FindElement(secondaryIndex, elementTable);

                // If either lookup misses, the state stays Parsed and a later call retries both.
                if (PrimaryLink != null && SecondaryLink != null)
                {
                    isResolved = true;
                    parseState = ParseState.Resolved;
                }
                break;

            case ParseState.Resolved:
                isResolved = true;
                break;
        }
    }

    public override string ToString()
    {
        return StringResolver.Lookup(966216528) + label;
    }
}
