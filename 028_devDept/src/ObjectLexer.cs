/*
 * Splits a PostScript-style byte stream into tokens: numbers, strings, literal and executable
 * names, array, procedure and dictionary delimiters, and binary charstrings. The constructor reads
 * the first token, and each call to Next replaces the current token. The token before it is kept
 * as previous, which lets a charstring take its byte count from a preceding integer. Comments are
 * collected in order as they are skipped. Numbers are read speculatively: the reader position is
 * saved and restored when the text turns out not to be a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal sealed class ObjectLexer
{
	private readonly IByteStreamReader reader;

	private readonly List<string> comments;

	private int depth;

	private PsToken previous;

	private PsToken current;

	private readonly StringBuilder commentBuilder = new StringBuilder();

	private readonly StringBuilder nameBuilder = new StringBuilder();

	private readonly StringBuilder stringBuilder = new StringBuilder();

	public ObjectLexer(IByteStreamReader reader)
	{
		this.reader = reader;
		comments = new List<string>();
		SetCurrent(ReadToken());
	}

	public PsToken GetCurrent()
	{
		return current;
	}

	private void SetCurrent(PsToken token)
	{
		current = token;
	}

	public IReadOnlyList<string> GetComments()
	{
		return comments;
	}

	public PsToken Next()
	{
		SetCurrent(ReadToken());
		return GetCurrent();
	}

	/// <summary>
	/// Whitespace and zero bytes are skipped, and comments are collected, until a token starts; at
	/// end of input the method returns null.
	/// </summary>
	private PsToken ReadToken()
	{
		previous = GetCurrent();
		bool skipped;
		do
		{
			skipped = false;
			while (reader.ReadFlag())
			{
				byte value = reader.ReadByte();
				char c = (char)value;
				byte? next;
				switch (c)
				{
					case '%':
						comments.Add(ReadComment());
						break;
					case '(':
						return ReadString();
					case ')':
						throw new InvalidOperationException(StringResolver.GetString(-436572635));
					case '[':
						return new PsToken(c, PsToken.TokenKind.StartArray);
					case ']':
						return new PsToken(c, PsToken.TokenKind.EndArray);
					case '{':
						return new PsToken(c, PsToken.TokenKind.StartProc);
					case '}':
						return new PsToken(c, PsToken.TokenKind.EndProc);
					case '/':
						return new PsToken(ReadName(null), PsToken.TokenKind.Literal);
					case '<':
						next = reader.PeekByte();
						// The second '<' or '>' is consumed only when it is present; a single one
						// is returned as a name token.
						if (next.HasValue && next.Value == '<')
						{
							reader.ReadFlag();
							return new PsToken(StringResolver.GetString(-436572673), PsToken.TokenKind.StartDict);
						}
						return new PsToken(c, PsToken.TokenKind.Name);
					case '>':
						next = reader.PeekByte();
						if (next.HasValue && next.Value == '>')
						{
							reader.ReadFlag();
							return new PsToken(StringResolver.GetString(-436572698), PsToken.TokenKind.EndDict);
						}
						return new PsToken(c, PsToken.TokenKind.Name);
					default:
						if (CharClass.IsWhiteSpace(value))
						{
							skipped = true;
						}
						else if (value == 0)
						{
							skipped = true;
						}
						else
						{
							PsToken number;
							if (TryReadNumber(c, out number))
							{
								return number;
							}
							string name = ReadName(c);
							if (name == null)
							{
								throw new InvalidOperationException(string.Format(StringResolver.GetString(-436572783), reader.ReadInt64()));
							}
							// When one of the two marker names follows a non-negative integer,
							// that integer gives the number of raw bytes to read as a charstring.
							// Any other case, or input that ends too early, throws.
							if (name.Equals(StringResolver.GetString(-436574980), StringComparison.OrdinalIgnoreCase) || name.Equals(StringResolver.GetString(-436575001)))
							{
								if (previous.GetKind() == PsToken.TokenKind.Integer && previous.GetIntValue() >= 0)
								{
									BinaryCharstring charstring = ReadCharstring(previous.GetIntValue());
									if (charstring != null)
									{
										return charstring;
									}
								}
								throw new InvalidOperationException(string.Format(StringResolver.GetString(-436572840), name, reader.ReadInt64()));
							}
							return new PsToken(name, PsToken.TokenKind.Name);
						}
						break;
				}
			}
		}
		while (skipped);
		return null;
	}

	/// <summary>
	/// depth counts unescaped '(' inside the string so that balanced parentheses stay in the text,
	/// and only a ')' at depth zero ends the string. The method returns null if input ends first.
	/// </summary>
	private PsToken ReadString()
	{
		stringBuilder.Clear();
		while (reader.ReadFlag())
		{
			char c = (char)reader.ReadByte();
			switch (c)
			{
				case '(':
					depth++;
					stringBuilder.Append('(');
					break;
				case ')':
					if (depth == 0)
					{
						return new PsToken(stringBuilder.ToString(), PsToken.TokenKind.String);
					}
					stringBuilder.Append(')');
					depth--;
					break;
				case '\\':
					char escaped = NextStringChar();
					switch (escaped)
					{
						case 'n':
						case 'r':
							stringBuilder.Append('\n');
							break;
						case 't':
							stringBuilder.Append('\t');
							break;
						case 'b':
							stringBuilder.Append('\b');
							break;
						case 'f':
							stringBuilder.Append('\f');
							break;
						case '\\':
							stringBuilder.Append('\\');
							break;
						case '(':
							stringBuilder.Append('(');
							break;
						case ')':
							stringBuilder.Append(')');
							break;
					}
					// A digit escape always takes three octal digits, so \101 becomes (char)65.
					// Other escape characters not listed above add nothing.
					if (char.IsDigit(escaped))
					{
						int code = Convert.ToInt32(new string(new char[] { escaped, NextStringChar(), NextStringChar() }), 8);
						stringBuilder.Append((char)code);
					}
					break;
				// A raw CR and a raw LF are both stored as a newline.
				case '\n':
				case '\r':
					stringBuilder.Append('\n');
					break;
				default:
					stringBuilder.Append(c);
					break;
			}
		}
		return null;
	}

	/// <summary>
	/// Accepts an optional sign and digits, then either a '.' fraction or a radix prefix. For
	/// example, 8#17 becomes the integer token 15; the digits after '#' must be decimal. A real
	/// number may take an uppercase 'E' exponent with an optional minus. The value from ReadInt64
	/// is passed back to Seek to rewind when the text is not a number.
	/// </summary>
	private bool TryReadNumber(char c, out PsToken token)
	{
		token = null;
		long start = reader.ReadInt64();
		StringBuilder builder = new StringBuilder();
		StringBuilder radix = null;
		bool hasDigits = false;
		if (c == '+' || c == '-')
		{
			builder.Append(c);
			c = NextChar();
		}
		while (char.IsDigit(c))
		{
			builder.Append(c);
			c = NextChar();
			hasDigits = true;
		}
		if (c == '.')
		{
			builder.Append(c);
			c = NextChar();
		}
		else if (c == '#')
		{
			radix = builder;
			builder = new StringBuilder();
			c = NextChar();
		}
		else
		{
			// A bare sign, or text with no leading digits, is rewound so that ReadName can read it
			// instead. Stepping back one byte lets the character that ended the integer start the
			// next token.
			if (builder.Length == 0 || !hasDigits)
			{
				reader.Seek(start);
				return false;
			}
			reader.Seek(reader.ReadInt64() - 1L);
			token = new PsToken(builder.ToString(), PsToken.TokenKind.Integer);
			return true;
		}
		// A '.' or '#' must be followed by a digit, so text such as '3.' is not taken as a number.
		if (!char.IsDigit(c))
		{
			reader.Seek(start);
			return false;
		}
		while (char.IsDigit(c))
		{
			builder.Append(c);
			c = NextChar();
		}
		if (c == 'E')
		{
			builder.Append(c);
			c = NextChar();
			if (c == '-')
			{
				builder.Append(c);
				c = NextChar();
			}
			if (!char.IsDigit(c))
			{
				reader.Seek(start);
				return false;
			}
			while (char.IsDigit(c))
			{
				builder.Append(c);
				c = NextChar();
			}
		}
		reader.Seek(reader.ReadInt64() - 1L);
		if (radix != null)
		{
			int value = Convert.ToInt32(builder.ToString(), int.Parse(radix.ToString(), CultureInfo.InvariantCulture));
			token = new PsToken(value.ToString(), PsToken.TokenKind.Integer);
		}
		else
		{
			token = new PsToken(builder.ToString(), PsToken.TokenKind.Real);
		}
		return true;
	}

	/// <summary>
	/// Stops before whitespace or a delimiter without consuming it, and returns null when the name
	/// is empty.
	/// </summary>
	private string ReadName(char? first)
	{
		nameBuilder.Clear();
		if (first.HasValue)
		{
			nameBuilder.Append(first.Value);
		}
		do
		{
			byte? next = reader.PeekByte();
			if (!next.HasValue)
			{
				break;
			}
			char c = (char)next.Value;
			if (char.IsWhiteSpace(c) || c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' || c == '{' || c == '}' || c == '/' || c == '%')
			{
				break;
			}
			nameBuilder.Append(c);
		}
		while (reader.ReadFlag());
		string name = nameBuilder.ToString();
		if (name.Length != 0)
		{
			return name;
		}
		return null;
	}

	/// <summary>
	/// The end-of-line byte is consumed but not kept.
	/// </summary>
	private string ReadComment()
	{
		commentBuilder.Clear();
		while (reader.ReadFlag())
		{
			char c = (char)reader.ReadByte();
			if (CharClass.IsEndOfLine(c))
			{
				break;
			}
			commentBuilder.Append(c);
		}
		return commentBuilder.ToString();
	}

	private BinaryCharstring ReadCharstring(int length)
	{
		// The first ReadFlag advances past one byte before counting starts. The method returns
		// null if fewer than length bytes remain.
		reader.ReadFlag();
		List<byte> data = new List<byte>();
		for (int i = 0; i < length; i++)
		{
			if (!reader.ReadFlag())
			{
				return null;
			}
			data.Add(reader.ReadByte());
		}
		return new BinaryCharstring(PsToken.TokenKind.Charstring, data.ToArray());
	}

	private char NextStringChar()
	{
		reader.ReadFlag();
		return (char)reader.ReadByte();
	}

	private char NextChar()
	{
		reader.ReadFlag();
		return (char)reader.ReadByte();
	}
}
