/*
 * Parses a raw value into two element indices, then on later calls binds the element at the first
 * index as either a RefBlock or a FallbackEntity. Each ResolveState call advances one state:
 * Initial parses, Parsed looks in the shared element table, and Resolved only reports success. The
 * constructor runs the first step.
 */
using System.Collections;

internal sealed class LinkedRecord : Element2
{
    private int primaryIndex;
    private int secondaryIndex;
    internal RefBlock PrimaryTarget;
    internal FallbackEntity SecondaryTarget;

    internal LinkedRecord(int id, string keyword, string value, Hashtable elements)
        : base(id, keyword, value, elements)
    {
        secondaryIndex = -1;
        SecondaryTarget = null;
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
                    string reference = string.Empty;
                    string rest = string.Empty;
                    int value = -1;

                    ValueTextHelper.SplitAtOpenParen(ref text, ref reference);
                    ValueTextHelper.SplitTopLevelComma(ref text, ref rest);
                    ValueTextHelper.SplitAtCloseParen(ref rest, ref reference);

                    // Each trimmed piece loses its first character before parsing, so it must not
                    // be empty or Remove throws; when int.TryParse fails, the index becomes 0.
                    reference = reference.Trim();
                    reference = reference.Remove(0, 1);
                    int.TryParse(reference, out value);
                    primaryIndex = value;

                    text = text.Trim();
                    text = text.Remove(0, 1);
                    int.TryParse(text, out value);
                    secondaryIndex = value;

                    isResolved = false;
                    parseState = ParseState.Parsed;
                    return;
                }

            case ParseState.Parsed:
                PrimaryTarget = (object)FindElement(primaryIndex, elementTable) as RefBlock;
                // If either cast succeeds, the record moves to Resolved; if neither does, it stays
                // Parsed and the next call tries the lookup again.
                if (PrimaryTarget != null)
                {
                    isResolved = true;
                    parseState = ParseState.Resolved;
                }

                SecondaryTarget = (object)FindElement(primaryIndex, elementTable) as FallbackEntity;
                if (SecondaryTarget != null)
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
}
