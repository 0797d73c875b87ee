/*
 * Reads a dictionary that opens with two 0x3C bytes from a byte stream and collects the tokens
 * that a ContentStreamParser yields. It then pairs those tokens into name-to-value entries and
 * wraps them in a PdfDictionary. TryGetEntry handles the stream, and BuildDictionary does the
 * pairing, using PeekNext to look one token ahead.
 */
using System.Collections.Generic;

/// <summary>
/// Parses a dictionary from a token stream into a PdfDictionary.
/// </summary>
sealed class DictionaryParser : IVisibilityTester
{
    #region Instance Data Members

    readonly bool canEdit;

    #endregion

    #region Class Constructor and Default Members

    public DictionaryParser()
    {
    }

    #endregion

    #region Data Members Access Methods

    public bool CanEdit() => this.canEdit;

    #endregion

    #region Instance Methods

    /// <summary>
    /// Returns false, with value null, when the lookahead byte is not 0x3C or when the next
    /// non-whitespace byte peeked from input is not a second 0x3C. Only after both checks pass is
    /// the parser created. StringToken holders are dropped before pairing.
    /// </summary>
    public bool TryGetEntry(byte lookahead, IStreamReader input, out Expression2 value)
    {
        value = null;

        if (lookahead != 0x3C) return false;

        bool hasSemicolon = false;
        while (input.CanSeek())
            if (input.Peek() == 0x3C)
            {
                hasSemicolon = true;
                break;
            }
            else if (!CharUtil.IsWhitespace(input.Peek()))
                break;

        if (!hasSemicolon) return false;

        ContentStreamParser parser = new ContentStreamParser(input, ParseMode.Dictionary);

        List<Expression2> entries = new List<Expression2>();
        while (parser.IsValid())
        {
            if (!(parser.GetHolder() is StringToken))
                entries.Add(parser.GetHolder());
        }

        var dic = BuildDictionary(entries);

        value = new PdfDictionary(dic);

        return true;
    }

    /// <summary>
    /// Tokens alternate key then value, and a non-name token where a key is expected throws
    /// ItemException. Two ArgumentNode tokens followed by OperatorToken.Reference, as in 12 0 plus
    /// the reference operator, become a PdfReference with key (12, 0), and the loop skips the two
    /// extra tokens. A Terminator after a value is skipped, and a repeated key keeps its last
    /// value.
    /// </summary>
    private static Dictionary<PdfName, Expression2> BuildDictionary(List<Expression2> entries)
    {
        Dictionary<PdfName, Expression2> result = new Dictionary<PdfName, Expression2>();

        PdfName key = null;

        for (int i = 0; i < entries.Count; i++)
        {
            Expression2 token = entries[i];

            if (key == null) // we expect a identifier token
            {
                if (token is PdfName keyToken)
                {
                    key = keyToken;
                }
                else
                {
                    throw new ItemException("identifier expected, but found a token " + token);
                }
            }
            else
            {
                if (token is ArgumentNode valueToken
                    && PeekNext(entries, i) is ArgumentNode nextToken)
                {
                    if (PeekNext(entries, i + 1) == OperatorToken.Reference)
                    {
                        result[key] = new PdfReference(new CompositeKey(valueToken.GetLong(), nextToken.GetInt()));

                        i += 2;
                    }
                }
                else
                {
                    result[key] = token;
                }

                if (PeekNext(entries, i) == OperatorToken.Terminator)
                {
                    i++;
                }

                key = null;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the token after index, or null when index is at or past the last position, so with
    /// three tokens index 2 gives null.
    /// </summary>
    private static Expression2 PeekNext(IReadOnlyList<Expression2> tokens, int index)
    {
        if (tokens.Count - 1 < (index + 1))
        {
            return null;
        }
        return tokens[index + 1];
    }

    #endregion
}
