using Obnevex.LibCDT.Exceptions;

namespace Obnevex.LibCDT;

/// <summary>
/// Reads a CDT file line by line with one line of look-ahead, so a parser can see which function
/// comes next before it consumes the line.
/// </summary>
public class CDTFileReader
{
	private readonly TextReader _reader;
	private string? _peeked;
	private bool _hasPeeked;

	public CDTFileReader(TextReader reader)
	{
		_reader = reader;
	}

	/// <summary>
	/// Number of lines consumed so far, so the line last read has this number (1-based).
	/// </summary>
	internal int LineNumber { get; private set; }

	/// <summary>
	/// Returns the next line without consuming it, or null at the end of the input.
	/// </summary>
	public string? PeekLine()
	{
		if (!_hasPeeked)
		{
			_peeked = _reader.ReadLine();
			_hasPeeked = true;
		}
		return _peeked;
	}

	/// <summary>
	/// Consumes and returns the next line, or null at the end of the input.
	/// </summary>
	public string? ReadLine()
	{
		var line = PeekLine();
		_hasPeeked = false;
		_peeked = null;
		if (line is not null)
			LineNumber++;
		return line;
	}

	/// <summary>
	/// Like ReadLine, but the end of the input throws with the number of the missing line.
	/// </summary>
	public string ReadLineOrThrow()
	{
		return ReadLine() ?? throw new CdtFileParseException(LineNumber + 1);
	}
}
