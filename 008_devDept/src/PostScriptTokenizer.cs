/*
 * Turns the bytes of a PostScript font program into tokens, one at a time. The constructor reads
 * the first token, so GetCurrentToken is valid at once, and each NextToken call replaces it; at
 * end of input the token becomes null. ReadToken dispatches on the first byte to helpers that read
 * strings, numbers, names, comments and binary charstrings. The helpers share the reader's
 * position and rewind it where a number turns out not to be one. Comments are not returned as
 * tokens but collected into the list GetComments exposes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Splits a PostScript font program into tokens
/// </summary>
internal sealed class PostScriptTokenizer
{
    private readonly ByteReader _reader;
    private readonly List<string> _comments;
    /// <summary>
    /// Nesting level of parentheses inside the current string literal. It returns to 0 when a
    /// string closes normally.
    /// </summary>
    private int _depth;
    /// <summary>
    /// Token that was current when ReadToken began. It supplies the byte count before a charstring
    /// keyword.
    /// </summary>
    private PostScriptToken _previousToken;
    private PostScriptToken _currentToken;
    private readonly StringBuilder _commentBuilder = new StringBuilder();
    private readonly StringBuilder _nameBuilder = new StringBuilder();
    private readonly StringBuilder _stringBuilder = new StringBuilder();

    public PostScriptTokenizer(ByteReader reader)
    {
        _reader = reader;
        _comments = new List<string>();
        SetCurrentToken(ReadToken());
    }

    public PostScriptToken GetCurrentToken()
    {
        return _currentToken;
    }

    private void SetCurrentToken(PostScriptToken token)
    {
        _currentToken = token;
    }

    public IReadOnlyList<string> GetComments()
    {
        return _comments;
    }

    public PostScriptToken NextToken()
    {
        SetCurrentToken(ReadToken());
        return GetCurrentToken();
    }

    private PostScriptToken ReadToken()
    {
        // Captured before the scan, so that by the time a name is read it holds the token just
        // before it.
        _previousToken = GetCurrentToken();
        bool skipped;
        do
        {
            skipped = false;
            while (_reader.Advance())
            {
                byte value = _reader.GetCurrentByte();
                char c = (char)value;
                switch (c)
                {
                    case '%':
                        // A comment is read up to its terminator and stored, and scanning goes on
                        // toward the next real token.
                        _comments.Add(ReadComment());
                        break;
                    case '(':
                        return ReadString();
                    case ')':
                        // A closing parenthesis outside a string has no opener, so it throws.
                        throw new InvalidOperationException(ResourceStrings.GetString(984697803));
                    case '[':
                        return new PostScriptToken(c, PostScriptToken.TokenKind.StartArray);
                    case ']':
                        return new PostScriptToken(c, PostScriptToken.TokenKind.EndArray);
                    case '{':
                        return new PostScriptToken(c, PostScriptToken.TokenKind.StartProc);
                    case '}':
                        return new PostScriptToken(c, PostScriptToken.TokenKind.EndProc);
                    case '/':
                        // The slash is dropped, so /Foo yields a Literal token with the text Foo.
                        return new PostScriptToken(ReadName(null), PostScriptToken.TokenKind.Literal);
                    case '<':
                        // A doubled << or >> is consumed as one dictionary token. A single angle
                        // bracket becomes a one-character Name token, and the next byte is left
                        // unread.
                        if (_reader.PeekNext() == '<')
                        {
                            _reader.Advance();
                            return new PostScriptToken(ResourceStrings.GetString(984697741), PostScriptToken.TokenKind.StartDict);
                        }
                        return new PostScriptToken(c, PostScriptToken.TokenKind.Name);
                    case '>':
                        if (_reader.PeekNext() == '>')
                        {
                            _reader.Advance();
                            return new PostScriptToken(ResourceStrings.GetString(984697732), PostScriptToken.TokenKind.EndDict);
                        }
                        return new PostScriptToken(c, PostScriptToken.TokenKind.Name);
                    default:
                        // Whitespace and NUL bytes are skipped, and the scan moves to the next
                        // byte.
                        if (TokenReader.IsWhitespace(value) || value == 0)
                        {
                            skipped = true;
                        }
                        else
                        {
                            PostScriptToken number;
                            // A number is tried first. If that fails, the reader has been rewound
                            // and the same bytes are read again as a name.
                            if (TryReadNumber(c, out number))
                                return number;

                            string name = ReadName(c);
                            if (name == null)
                                throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984697791), _reader.GetPosition()));

                            // A name matching either string (the first compared
                            // case-insensitively) switches to binary reading. The previous token
                            // must be a non-negative Integer, which gives the byte count;
                            // otherwise an exception reports the name and position.
                            if (name.Equals(ResourceStrings.GetString(984708325), StringComparison.OrdinalIgnoreCase) || name.Equals(ResourceStrings.GetString(984708252)))
                            {
                                if (_previousToken.yin() == PostScriptToken.TokenKind.Integer && _previousToken.yip() >= 0)
                                    return ReadCharstring(_previousToken.yip());

                                throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984697974), name, _reader.GetPosition()));
                            }

                            return new PostScriptToken(name, PostScriptToken.TokenKind.Name);
                        }
                        break;
                }
            }
        } while (skipped);

        return null;
    }

    private PostScriptToken ReadString()
    {
        _stringBuilder.Clear();
        while (_reader.Advance())
        {
            char c = (char)_reader.GetCurrentByte();
            switch (c)
            {
                // Unescaped parentheses nest: in (a(b)c) the inner pair raises and lowers the
                // depth, so the token text is a(b)c.
                case '(':
                    _depth++;
                    _stringBuilder.Append('(');
                    break;
                case ')':
                    // Only a ')' at depth 0 ends the string. If none comes, input runs out and
                    // null is returned.
                    if (_depth == 0)
                        return new PostScriptToken(_stringBuilder.ToString(), PostScriptToken.TokenKind.String);

                    _stringBuilder.Append(')');
                    _depth--;
                    break;
                case '\\':
                    char escaped = ReadEscapedChar();
                    switch (escaped)
                    {
                        // Both \n and \r escapes produce a newline. Escaped characters that are
                        // neither listed nor digits add nothing.
                        case 'n':
                        case 'r':
                            _stringBuilder.Append('\n');
                            break;
                        case 't':
                            _stringBuilder.Append('\t');
                            break;
                        case 'b':
                            _stringBuilder.Append('\b');
                            break;
                        case 'f':
                            _stringBuilder.Append('\f');
                            break;
                        case '\\':
                            _stringBuilder.Append('\\');
                            break;
                        case '(':
                            _stringBuilder.Append('(');
                            break;
                        case ')':
                            _stringBuilder.Append(')');
                            break;
                    }

                    // Octal character code
                    if (char.IsDigit(escaped))
                    {
                        int code = Convert.ToInt32(new string(new char[] { escaped, ReadEscapedChar(), ReadEscapedChar() }), 8);
                        _stringBuilder.Append((char)code);
                    }
                    break;
                case '\n':
                // Each raw CR or LF becomes a newline, so a CR LF pair adds two.
                case '\r':
                    _stringBuilder.Append('\n');
                    break;
                default:
                    _stringBuilder.Append(c);
                    break;
            }
        }

        return null;
    }

    private bool TryReadNumber(char c, out PostScriptToken token)
    {
        token = null;
        // Saved so every failed path can rewind the reader to where the number started.
        long start = _reader.GetPosition();
        StringBuilder digits = new StringBuilder();
        StringBuilder radix = null;
        bool hasDigits = false;

        if (c == '+' || c == '-')
        {
            digits.Append(c);
            c = ReadNumberChar();
        }

        while (char.IsDigit(c))
        {
            digits.Append(c);
            c = ReadNumberChar();
            hasDigits = true;
        }

        if (c == '.')
        {
            digits.Append(c);
            c = ReadNumberChar();
        }
        else if (c == '#')
        {
            // What came before '#' is the radix, and the digits after it are the value.
            radix = digits;
            digits = new StringBuilder();
            c = ReadNumberChar();
        }
        else
        {
            // A sign with no digits, such as a lone '-', is not a number and is handed back to be
            // read as a name.
            if (digits.Length == 0 || !hasDigits)
            {
                _reader.Seek(start);
                return false;
            }

            // Stepping back one byte leaves the character that ended the number to be read next,
            // so "123 " gives Integer 123 with the space still pending.
            _reader.Seek(_reader.GetPosition() - 1L);
            token = new PostScriptToken(digits.ToString(), PostScriptToken.TokenKind.Integer);
            return true;
        }

        // The part after '.' or '#' must start with a decimal digit, so "1." followed by a space,
        // or 16#FF, rewinds and fails.
        if (!char.IsDigit(c))
        {
            _reader.Seek(start);
            return false;
        }

        while (char.IsDigit(c))
        {
            digits.Append(c);
            c = ReadNumberChar();
        }

        // An exponent is taken only after a '.' or '#' part, and only as an uppercase E with an
        // optional minus, so "1.5E-3" gives Real 1.5E-3.
        if (c == 'E')
        {
            digits.Append(c);
            c = ReadNumberChar();

            if (c == '-')
            {
                digits.Append(c);
                c = ReadNumberChar();
            }

            if (!char.IsDigit(c))
            {
                _reader.Seek(start);
                return false;
            }

            while (char.IsDigit(c))
            {
                digits.Append(c);
                c = ReadNumberChar();
            }
        }

        _reader.Seek(_reader.GetPosition() - 1L);

        if (radix != null)
        {
            // Convert.ToInt32 accepts only bases 2, 8, 10 and 16. For example, "8#17" gives 15,
            // stored as the Integer text 15.
            int value = Convert.ToInt32(digits.ToString(), int.Parse(radix.ToString(), CultureInfo.InvariantCulture));
            token = new PostScriptToken(value.ToString(), PostScriptToken.TokenKind.Integer);
        }
        else
        {
            // A number with a '.' part is kept as unparsed text in a Real token.
            token = new PostScriptToken(digits.ToString(), PostScriptToken.TokenKind.Real);
        }

        return true;
    }

    private string ReadName(char? first)
    {
        _nameBuilder.Clear();
        if (first.HasValue)
            _nameBuilder.Append(first.Value);

        do
        {
            // Peeking rather than advancing leaves the delimiter that ends the name for the next
            // ReadToken call.
            byte? next = _reader.PeekNext();
            if (!next.HasValue)
                break;

            char c = (char)next.Value;
            if (char.IsWhiteSpace(c) || c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' || c == '{' || c == '}' || c == '/' || c == '%')
                break;

            _nameBuilder.Append(c);
        } while (_reader.Advance());

        string name = _nameBuilder.ToString();
        // An empty name, as from a '/' followed directly by a delimiter, yields null.
        return name.Length != 0 ? name : null;
    }

    private string ReadComment()
    {
        _commentBuilder.Clear();
        while (_reader.Advance())
        {
            char c = (char)_reader.GetCurrentByte();
            // The terminator that ends the comment is consumed, and the leading '%' is not part of
            // the text.
            if (TokenReader.IsTerminator(c))
                break;

            _commentBuilder.Append(c);
        }

        return _commentBuilder.ToString();
    }

    private BinaryToken ReadCharstring(int length)
    {
        // One byte after the keyword is skipped before the data bytes are read. Fewer bytes than
        // the count throws EndOfStreamException.
        _reader.Advance();
        List<byte> data = new List<byte>();
        for (int i = 0; i < length; i++)
        {
            if (!_reader.Advance())
                throw new EndOfStreamException();
            data.Add(_reader.GetCurrentByte());
        }

        return new BinaryToken(PostScriptToken.TokenKind.Charstring, data.ToArray());
    }

    private char ReadEscapedChar()
    {
        _reader.Advance();
        return (char)_reader.GetCurrentByte();
    }

    private char ReadNumberChar()
    {
        _reader.Advance();
        return (char)_reader.GetCurrentByte();
    }
}
