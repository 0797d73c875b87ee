/*
 * Tokenizes a content stream read from an IStreamReader, one token per IsValid call, and stores
 * each token as the holder along with its start position. Each byte goes first to a handler
 * registered for it with WriteValue, else to a built-in handler chosen by the character. The mode
 * lets ']' end an array parse or a second '>' end a dictionary parse. After a particular pair of
 * operators, inline image bytes are read raw and stored as a ByteSequenceKey instead of being
 * tokenized.
 */
using System;
using System.Collections.Generic;

internal sealed class ContentStreamParser : IBinaryStore, IDescriptorHolder
{
	private readonly ParseMode mode;

	private readonly IStreamReader reader;

	private long tokenStart;

	private Expression2 holder;

	/// <summary>
	/// Set from the last handler's CanEdit after a token; it is one of the two conditions that keep
	/// the IsValid loop running.
	/// </summary>
	private bool resumePending;

	private bool inInlineImage;

	private readonly OperandHandler operandHandler = new OperandHandler();

	private readonly NumberHandler numberHandler = new NumberHandler();

	private readonly LiteralStringParser literalStringParser = new LiteralStringParser();

	/// <summary>
	/// Registered handlers keyed by byte; they are searched in order before the built-in choice, so
	/// the first match for a byte wins.
	/// </summary>
	private readonly List<ValueTuple<byte, IVisibilityTester>> handlers = new List<ValueTuple<byte, IVisibilityTester>>();

	private static readonly ArrayHandler arrayHandler = new ArrayHandler();

	private static readonly CommentHandler commentHandler = new CommentHandler();

	private static readonly DictionaryParser dictionaryParser = new DictionaryParser();

	private static readonly EnclosedTokenReader enclosedTokenReader = new EnclosedTokenReader();

	private static readonly NameHandler nameHandler = new NameHandler();

	public ContentStreamParser(IStreamReader reader, ParseMode mode = default(ParseMode))
	{
		this.mode = mode;
		this.reader = reader ?? throw new ArgumentNullException(StringTable.plg(-909054646));
	}

	public long GetPosition2()
	{
		return tokenStart;
	}

	private void SetTokenStart(long position)
	{
		tokenStart = position;
	}

	public Expression2 GetHolder()
	{
		return holder;
	}

	private void SetHolder(Expression2 value)
	{
		holder = value;
	}

	public long GetPosition()
	{
		return reader.GetPosition();
	}

	public long GetLength()
	{
		return reader.GetLength();
	}

	/// <summary>
	/// Advances by one token before testing its type, so a failed type test still consumes that
	/// token.
	/// </summary>
	public bool TryGetHolder<T>(out T result) where T : class, Expression2
	{
		result = null;
		if (!IsValid()) {
			return false;
		}
		T current = GetHolder() as T;
		if (current != null) {
			result = current;
			return true;
		}
		return false;
	}

	public void SetPosition(long position)
	{
		reader.Seek(position);
	}

	public bool IsValid()
	{
		// Counts '>' bytes within this call only; in dictionary mode the second one makes the call
		// return false.
		int closingCount = 0;
		// Set after '<<' or after a failed token; while set, non-whitespace bytes other than '>'
		// are skipped until whitespace clears it.
		bool skipping = false;
		while (resumePending && !reader.CanRead() || reader.CanSeek()) {
			resumePending = false;
			byte current = reader.ReadByte();
			char symbol = (char) current;
			IVisibilityTester handler = null;
			foreach (ValueTuple<byte, IVisibilityTester> entry in handlers) {
				if (current == entry.Item1) {
					handler = entry.Item2;
					break;
				}
			}
			if (handler == null) {
				if (CharUtil.IsWhitespace(current)) {
					skipping = false;
					continue;
				}
				if (skipping && symbol != '>') {
					continue;
				}
				switch (symbol) {
					case '(':
						handler = literalStringParser;
						break;
					case '<':
						if (reader.PeekByte() == '<') {
							skipping = true;
							handler = dictionaryParser;
						}
						else {
							handler = enclosedTokenReader;
						}
						break;
					case '>':
						if (mode == ParseMode.Dictionary) {
							closingCount++;
							if (closingCount == 2) {
								return false;
							}
						}
						else {
							handler = operandHandler;
						}
						break;
					case '[':
						handler = arrayHandler;
						break;
					case ']':
						if (mode == ParseMode.Array) {
							return false;
						}
						handler = operandHandler;
						break;
					case '/':
						handler = nameHandler;
						break;
					case '%':
						handler = commentHandler;
						break;
					case '+':
					case '-':
					case '.':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						handler = numberHandler;
						break;
					default:
						handler = operandHandler;
						break;
				}
			}
			// The byte that picked the handler has already been read, hence the minus one;
			// GetPosition2 reports this start.
			SetTokenStart(reader.GetPosition() - 1L);
			Expression2 element;
			// A failed or missing handler does not end the call; the loop goes on in skipping
			// mode.
			if (handler == null || !handler.TryGetEntry(current, reader, out element)) {
				skipping = true;
				resumePending = false;
			}
			else {
				OperatorToken token = element as OperatorToken;
				if (token != null) {
					// One operator turns inline-image mode on; a second operator while that mode
					// is on makes the raw bytes that follow the token's value.
					if (token.GetItem() == StringTable.plg(-909073971)) {
						inInlineImage = true;
					}
					else if (inInlineImage && token.GetItem() == StringTable.plg(-909074375)) {
						IReadOnlyList<byte> data = ReadInlineImageData();
						inInlineImage = false;
						SetHolder(new ByteSequenceKey(data));
						resumePending = false;
						return true;
					}
				}
				SetHolder(element);
				resumePending = handler.CanEdit();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds a handler for a byte; the same byte can be registered more than once, but only the
	/// earliest entry is used.
	/// </summary>
	public void WriteValue(byte key, IVisibilityTester handler)
	{
		if (handler == null) {
			throw new ArgumentNullException(StringTable.plg(-909054531));
		}
		handlers.Add(new ValueTuple<byte, IVisibilityTester>(key, handler));
	}

	public void ReadValue(IVisibilityTester handler)
	{
		handlers.RemoveAll(entry => ReferenceEquals(entry.Item2, handler));
	}

	/// <summary>
	/// Expects byte 69 and then byte 73 at position, throwing ItemException with the position and
	/// the byte found otherwise. After each check the next byte read is added, and the image data
	/// follows.
	/// </summary>
	public IReadOnlyList<byte> ReadEndInlineImage(long position)
	{
		List<byte> result = new List<byte>();
		reader.Seek(position);
		if (!reader.CanSeek() || reader.ReadByte() != 69) {
			throw new ItemException(string.Format(StringTable.plg(-909054544), position) + string.Format(StringTable.plg(-909054494), reader.ReadByte()));
		}
		result.Add(reader.ReadByte());
		if (!reader.CanSeek() || reader.ReadByte() != 73) {
			throw new ItemException(string.Format(StringTable.plg(-909054544), position) + string.Format(StringTable.plg(-909054925), reader.ReadByte()));
		}
		result.Add(reader.ReadByte());
		result.AddRange(ReadImageData(position));
		reader.CanSeek();
		return result;
	}

	private IReadOnlyList<byte> ReadInlineImageData()
	{
		if (!CharUtil.IsWhitespace(reader.ReadByte())) {
			throw new ItemException(string.Format(StringTable.plg(-909054871), reader.GetPosition()));
		}
		// start is used only in the error message raised when no end is found.
		long start = reader.GetPosition() - 2L;
		return ReadImageData(start);
	}

	private List<byte> ReadImageData(long start)
	{
		List<byte> data = new List<byte>();
		byte previous = 0;
		while (reader.CanSeek()) {
			// A possible end is a 73 after a 69. The next six bytes are read ahead, and the reader
			// is moved back afterwards whatever the outcome.
			if (reader.ReadByte() == 73 && previous == 69) {
				byte[] buffer = new byte[6];
				long position = reader.GetPosition();
				int read = reader.Read(buffer, null);
				bool isEnd = true;
				// Fewer than six bytes count as an end. Six bytes count only if at least one is
				// whitespace and none is above 127 or a control byte other than 13, 10 and 9.
				if (read == buffer.Length) {
					bool hasWhitespace = false;
					for (int i = 0; i < buffer.Length; i++) {
						byte value = buffer[i];
						if (CharUtil.IsWhitespace(value)) {
							hasWhitespace = true;
						}
						else {
							if (value > 127) {
								isEnd = false;
								break;
							}
							if (value < 32 && value != 13 && value != 10 && value != 9) {
								isEnd = false;
								break;
							}
						}
					}
					if (!hasWhitespace) {
						isEnd = false;
					}
				}
				reader.Seek(position);
				if (isEnd) {
					// The last byte collected is dropped before returning.
					data.RemoveAt(data.Count - 1);
					return data;
				}
			}
			data.Add(reader.ReadByte());
			previous = reader.ReadByte();
		}
		throw new ItemException(string.Format(StringTable.plg(-909054826), start));
	}
}
