/*
 * Splits a string into newline, whitespace, comment and text tokens and reports each to an
 * ITokenHandler in input order. Tokenize builds a Tokenizer that walks the string with a single
 * index. Run picks a reader from the current character, and each reader consumes one token and
 * leaves the index on the first character of the next. Past the end, character reads return an EOT
 * sentinel instead of throwing. For a {b}%c followed by CR LF, the handler receives text a, one
 * space, text {, text b, text }, comment %c, then newline CR LF.
 */
using System.Text;

internal sealed class TokenParser
{
    /// <summary>
    /// The private constructor means the type is used only through the static Tokenize.
    /// </summary>
    private TokenParser()
    {
    }

    public static void Tokenize(string data, ITokenHandler handler)
    {
        // A null data string fails with NullReferenceException when Run reads its length; an empty
        // string produces no callbacks.
        Tokenizer tokenizer = new Tokenizer(data, handler);
        tokenizer.Run();
    }

    private enum LineReadMode
    {
        EndOfLine,
        Space,
        CommentText,
        NormalText
    }

    internal sealed class Tokenizer
    {
        private const char EOT = '\u0004';

        private readonly string data;
        private int startIndex;
        private readonly ITokenHandler handler;
        /// <summary>
        /// The initial Space value is always overwritten by DetectLineReadMode before Run reads it.
        /// </summary>
        private LineReadMode lineMode = LineReadMode.Space;
        /// <summary>
        /// One builder is reused for every token, and Run clears it before each read.
        /// </summary>
        private readonly StringBuilder stringBuilder = new StringBuilder();

        internal Tokenizer(string data, ITokenHandler handler)
        {
            this.data = data;
            this.handler = handler;
        }

        private bool Streaming => startIndex < data.Length;

        private char CurrentChar => data[startIndex];

        /// <summary>
        /// Advances first, then returns the new current character, or EOT once the index has moved
        /// past the end.
        /// </summary>
        private char NextChar()
        {
            ++startIndex;
            if (Streaming == false)
                return EOT;

            return CurrentChar;
        }

        /// <summary>
        /// Peeks one character ahead without moving, and returns EOT when already on the last
        /// character.
        /// </summary>
        private char LaChar()
        {
            if (startIndex < data.Length - 1)
                return data[startIndex + 1];

            return EOT;
        }

        /// <summary>
        /// The current character alone selects the token kind. '%' starts a comment only at the
        /// start of a token, because ReadText does not stop on it, so a%b is one text token.
        /// </summary>
        private LineReadMode DetectLineReadMode()
        {
            switch (CurrentChar)
            {
                case '\n':
                case '\r':
                case '\f':
                    lineMode = LineReadMode.EndOfLine;
                    break;
                case '\0':
                case '\t':
                case ' ':
                    lineMode = LineReadMode.Space;
                    break;
                case '%':
                    lineMode = LineReadMode.CommentText;
                    break;
                default:
                    lineMode = LineReadMode.NormalText;
                    break;
            }

            return lineMode;
        }

        internal void Run()
        {
            while (Streaming)
            {
                // Each reader advances at least one character, which is what guarantees this loop
                // ends.
                stringBuilder.Length = 0;

                DetectLineReadMode();

                switch (lineMode)
                {
                    case LineReadMode.EndOfLine:
                        ReadEoL();
                        break;
                    case LineReadMode.Space:
                        ReadWhiteSpaces();
                        break;
                    case LineReadMode.CommentText:
                        ReadComment();
                        break;
                    default:
                        ReadText();
                        break;
                }
            }
        }

        private void ReadEoL()
        {
            var c = CurrentChar;
            stringBuilder.Append(c);

            // CR followed by LF is consumed as one newline token; a lone CR, LF or form feed is a
            // token of its own, so LF CR gives two tokens.
            if (c == '\r' && LaChar() == '\n')
            {
                stringBuilder.Append(NextChar());
            }

            handler.OnNewline(stringBuilder.ToString());                
            // Steps past the last newline character so the next token starts after it.
            NextChar();
        }

        private void ReadWhiteSpaces()
        {
            stringBuilder.Append(CurrentChar);

            bool cond = true;
            while (Streaming && cond)
            {
                var c = NextChar();

                switch (c)
                {
                    case '\0':
                    case '\t':
                    case ' ':
                        stringBuilder.Append(c);
                        break;
                    default:
                        cond = false;
                        // continue is used because break would only leave the switch; with cond
                        // false, the while loop then exits with the index on the terminating
                        // character.
                        continue;
                }
            }
            
            // NUL characters count as whitespace and are included in the reported text.
            handler.OnWhitespace(stringBuilder.ToString());
        }

        private void ReadComment()
        {
            stringBuilder.Append(CurrentChar);

            bool cond = true;
            while (Streaming && cond)
            {
                var c = NextChar();

                switch (c)
                {
                    case '\n':
                    case '\f':
                    case '\r':
                        // The line break ends the comment but is not consumed, so it is reported
                        // next as its own newline token.
                        cond = false;
                        continue;
                    default:
                        stringBuilder.Append(c);
                        break;
                }
            }

            handler.OnComment(stringBuilder.ToString());                
        }

        private void ReadText()
        {
            var c = CurrentChar;
            stringBuilder.Append(c);

            // Braces are always single-character tokens, whether they start a token or end one.
            if (c == '{' || c == '}')
            {
                handler.OnText(stringBuilder.ToString());
                NextChar();
                return;
            }

            bool cond = true;
            while (Streaming && cond)
            {
                c = NextChar();
                switch (c)
                {
                    case '\0':
                    // EOT also ends text, both as the end-of-data sentinel and when a U+0004
                    // character appears inside the data.
                    case EOT:
                    case '\t':
                    case '\n':
                    case '\f':
                    case '\r':
                    case ' ':
                    case '{':
                    case '}':
                        cond = false;
                        continue;
                    default:
                        stringBuilder.Append(c);
                        break;
                }
            }

            handler.OnText(stringBuilder.ToString());
        }
    }

    /// <summary>
    /// Handler base that passes on only text; comments, newlines and whitespace are discarded by
    /// these non-virtual, empty methods.
    /// </summary>
    public abstract class TokenHandlerBase : ITokenHandler
    {
        public abstract void OnText(string text);

        protected TokenHandlerBase()
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnNewline(string text)
        {                
        }

        public void OnWhitespace(string text)
        {
        }
    }

    /// <summary>
    /// Calls arrive in input order, and concatenating every received string reproduces the input
    /// exactly.
    /// </summary>
    public interface ITokenHandler
    {
        void OnNewline(string text);
        void OnWhitespace(string text);
        void OnText(string text);
        void OnComment(string text);
    }
}
