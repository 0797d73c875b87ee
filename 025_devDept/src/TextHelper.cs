/*
 * Gathers small string, char-array and byte-array routines with several unrelated geometry and
 * parsing types. TextHelper's copy methods take the target by ref so that Array.Resize can hand a
 * larger array back to the caller. ResolvedValueSource resolves two stored record indices into a
 * line or an arc and copies text and numbers from it. BracketSolver finds a root of a three-pole
 * rational function inside a bracket, using instance scratch arrays that each call overwrites. The
 * FluxSolver apply methods add up edge lengths and per-node edge counts, and NormalizeByWeights
 * can then turn those sums into per-node averages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal sealed class TextHelper
{
	public TextHelper()
	{
	}

	public static bool StartsWithText(string text, string prefix)
	{
		// The length test runs first, so Substring inside PrefixMismatch never sees a text shorter
		// than the prefix. The comparison is ordinal and case-sensitive.
		return text.Length >= prefix.Length && !TextHelper.PrefixMismatch(text, prefix, prefix.Length);
	}

	public static bool PrefixMismatch(string text, string prefix, int length)
	{
		return !string.Equals(text.Substring(0, length), prefix);
	}

	/// <summary>
	/// Each char is cast to byte, so only its low 8 bits count. The sums also ignore order: "ab"
	/// and "ba" give equal sums and are reported as matching.
	/// </summary>
	public static bool CharSumMismatch(char[] chars, string text, int length)
	{
		int firstSum = 0;
		int secondSum = 0;
		for (int i = 0; i < length; i++)
		{
			firstSum += (int)((byte)chars[i]);
			secondSum += (int)((byte)text[i]);
		}
		return firstSum != secondSum;
	}

	/// <summary>
	/// Both arrays must hold at least length bytes. As with CharSumMismatch, equal sums from
	/// different orders count as a match.
	/// </summary>
	public static bool ByteSumMismatch(byte[] first, byte[] second, int length)
	{
		int firstSum = 0;
		int secondSum = 0;
		for (int i = 0; i < length; i++)
		{
			firstSum += (int)first[i];
			secondSum += (int)second[i];
		}
		return firstSum != secondSum;
	}

	public static string ReturnEmptyString(string text, string marker, string unused)
	{
		// The result of SuffixFromFirstChar is discarded, so only an exception it throws can
		// affect the caller.
		TextHelper.SuffixFromFirstChar(text, marker);
		return string.Empty;
	}

	public static string SuffixFromFirstChar(string text, string marker)
	{
		string pattern = marker;
		string result = string.Empty;
		if (pattern.Contains(marker))
		{
			// Only the first char of marker is searched for. A match at position 0 gives an empty
			// result: for text "ab:c" and marker ":", index is 2 and the result is ":c", but for
			// ":c" the result is "".
			int index = text.IndexOf(marker[0]);
			if (index > 0)
			{
				result = text.Substring(index, text.Length - index);
			}
		}
		return result;
	}

	public static int CompareEquality(string first, string second)
	{
		if (!first.Equals(second))
		{
			return 1;
		}
		return 0;
	}

	public static bool AreEqual(string first, string second)
	{
		return TextHelper.CompareEquality(first, second) == 0;
	}

	public static int IndexOfText(string text, string value)
	{
		return text.IndexOf(value);
	}

	public static bool EqualsIgnoreCase(string first, string second)
	{
		return first.Equals(second, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Behaves like a C string compare over at most count chars. It returns 0 when the first count
	/// chars match, otherwise the code difference at the first mismatch: "abc" against "abd" with
	/// count 3 stops at index 2 and returns 'c' - 'd' = -1.
	/// </summary>
	public static int CompareFirstChars(string first, string second, uint count)
	{
		char[] firstChars = first.ToCharArray();
		char[] secondChars = second.ToCharArray();
		int index = 0;
		while (count != 0U && first != string.Empty && firstChars[index] == secondChars[index])
		{
			index++;
			count -= 1U;
		}
		if (count == 0U)
		{
			return 0;
		}
		return Convert.ToInt32(firstChars[index]) - Convert.ToInt32(secondChars[index]);
	}

	public static bool MatchesExactly(string first, string second)
	{
		return TextHelper.CompareEquality(first, second) == 0;
	}

	/// <summary>
	/// The value is narrowed to a byte before comparing, and the scanned range is data[start] up to
	/// but not including data[start + count].
	/// </summary>
	public static bool ContainsByteInRange(byte[] data, char value, int start, int count)
	{
		for (int i = start; i < start + count; i++)
		{
			if (data[i] == (byte)value)
			{
				return true;
			}
		}
		return false;
	}

	public static void ResizeCharBuffer(ref char[] buffer, int lastIndex)
	{
		// The new length is lastIndex + 1, so lastIndex becomes the last valid index. A smaller
		// lastIndex truncates the buffer.
		Array.Resize<char>(ref buffer, lastIndex + 1);
	}

	/// <summary>
	/// When resizing, Array.Resize keeps the existing contents, and the new length covers
	/// targetIndex plus count.
	/// </summary>
	public static void CopyCharsResizing(ref char[] target, int targetIndex, char[] source, int sourceIndex, int count)
	{
		// The array only ever grows. For example, a length of 4 with targetIndex 2 and count 5
		// needs 7 slots, so it is resized to 7 first.
		if (target.Length < targetIndex + count)
		{
			Array.Resize<char>(ref target, targetIndex + count);
			Array.Copy(source, sourceIndex, target, targetIndex, count);
			return;
		}
		Array.Copy(source, sourceIndex, target, targetIndex, count);
	}

	public static void CopyStringChars(ref char[] target, int targetIndex, string source, int sourceIndex, int count)
	{
		// Uses the same growth rule as CopyCharsResizing, but copies one char at a time because
		// Array.Copy cannot read from a string. Only the local sourceIndex is advanced.
		if (target.Length < targetIndex + count)
		{
			Array.Resize<char>(ref target, targetIndex + count);
			for (int i = targetIndex; i < targetIndex + count; i++)
			{
				target[i] = source[sourceIndex];
				sourceIndex++;
			}
			return;
		}
		for (int j = targetIndex; j < targetIndex + count; j++)
		{
			target[j] = source[sourceIndex];
			sourceIndex++;
		}
	}

	public static void ValidateSubstring(string target, int targetIndex, string source, int sourceIndex, int count)
	{
		// The only effect is Substring's argument check, which throws ArgumentOutOfRangeException
		// when sourceIndex and count fall outside source. target and targetIndex are not used.
		source.Substring(sourceIndex, count);
	}

	/// <summary>
	/// Array.Copy between byte[] and char[] widens bytes to chars. The reverse direction, in
	/// CopyCharsToBytes, is not a widening, so the chars are narrowed to bytes first.
	/// </summary>
	public static void CopyBytesToChars(ref char[] target, int targetIndex, byte[] source, int sourceIndex, int count)
	{
		// The growth test compares the length with count alone, not with targetIndex + count as
		// CopyCharsResizing does.
		if (target.Length < count)
		{
			Array.Resize<char>(ref target, count);
			Array.Copy(source, sourceIndex, target, targetIndex, count);
			return;
		}
		Array.Copy(source, sourceIndex, target, targetIndex, count);
	}

	public static void CopyCharsToBytes(ref byte[] target, int targetIndex, char[] source, int sourceIndex, int count)
	{
		if (target.Length < targetIndex + count)
		{
			Array.Resize<byte>(ref target, targetIndex + count);
			// ConvertAll narrows the whole source array to bytes, keeping the low 8 bits of each
			// char, and only then is the requested slice copied.
			Array.Copy(Array.ConvertAll(source, c => (byte)c), sourceIndex, target, targetIndex, count);
			return;
		}
		Array.Copy(Array.ConvertAll(source, c => (byte)c), sourceIndex, target, targetIndex, count);
	}

	public static void CopyBytesResizing(ref byte[] target, int targetIndex, byte[] source, int sourceIndex, int count)
	{
		// As in CopyBytesToChars, the target grows to count rather than to targetIndex + count.
		if (target.Length < count)
		{
			Array.Resize<byte>(ref target, count);
			Array.Copy(source, sourceIndex, target, targetIndex, count);
			return;
		}
		Array.Copy(source, sourceIndex, target, targetIndex, count);
	}

	/// <summary>
	/// Copies the half-open range from start to end at the same indices in both arrays.
	/// </summary>
	public static void CopyUShorts(ushort[] target, ushort[] source, int start, int end)
	{
		for (int i = start; i < end; i++)
		{
			target[i] = source[i];
		}
	}

	/// <summary>
	/// Each byte widens to the char with the same code, so 0x41 becomes 'A'.
	/// </summary>
	public static void WidenBytesToChars(char[] target, byte[] source, int start, int end)
	{
		for (int i = start; i < end; i++)
		{
			target[i] = (char)source[i];
		}
	}

	public static int GetLength(string text)
	{
		return text.Length;
	}

	public static string CopyString(string text)
	{
		return new string(text.ToCharArray());
	}

	public static string RemoveLeading(string text, int count)
	{
		return text.Remove(0, count);
	}

	public static bool IsNotEqual(string first, string second)
	{
		return TextHelper.CompareEquality(first, second) != 0;
	}

	/// <summary>
	/// The count argument is overwritten, so the whole buffer is always filled. Up to 32 chars are
	/// written one by one, then the filled prefix is block-copied after itself with the block size
	/// doubling each time. For length 100: fill 32, copy 32 chars to 32, then copy min(64, 36) = 36
	/// chars to 64.
	/// </summary>
	public static void FillCharsDoubling(ref char[] buffer, char value, int count)
	{
		if (buffer == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159858946));
		}
		int blockSize = 32;
		int filled = 0;
		count = Math.Min(blockSize, buffer.Length);
		while (filled < count)
		{
			buffer[filled++] = value;
		}
		count = buffer.Length;
		while (filled < count)
		{
			// Buffer.BlockCopy works in bytes, hence the sizeof(char) factors. filled equals
			// blockSize at every copy, so the source prefix is always fully written and never
			// overlaps the destination.
			Buffer.BlockCopy(buffer, 0, buffer, filled * sizeof(char), Math.Min(blockSize, count - filled) * sizeof(char));
			filled += blockSize;
			blockSize *= 2;
		}
	}

	/// <summary>
	/// Starts at start and fills count chars.
	/// </summary>
	public static void FillCharRange(ref char[] buffer, int start, char value, int count)
	{
		// Nothing is resized, so the buffer must already be at least start + count long.
		for (int i = start; i < start + count; i++)
		{
			buffer[i] = value;
		}
	}

	/// <summary>
	/// Every numeric field gets the same value, and Buffer is allocated with value chars. The int
	/// parameter is ignored, and Id takes value through an int cast.
	/// </summary>
	public static void InitializeBufferState(ref DwgObjectHeader header, uint value, int unused)
	{
		header.Id = (int)value;
		header.Flags = value;
		header.Handle = value;
		header.Width = value;
		header.Height = value;
		header.Depth = value;
		header.Stride = value;
		header.Buffer = new char[value];
		header.txt = value;
		header.Length = value;
		header.Capacity = value;
		header.Revision = value;
		header.Checksum = value;
	}

	/// <summary>
	/// Sets all 34 counters to the same value.
	/// </summary>
	public static void InitializeLongState(ref CounterBlock block, long value)
	{
		block.Counter1 = value;
		block.Counter2 = value;
		block.Counter3 = value;
		block.Counter4 = value;
		block.Counter5 = value;
		block.Counter6 = value;
		block.Counter7 = value;
		block.Counter8 = value;
		block.Counter9 = value;
		block.Counter10 = value;
		block.Counter11 = value;
		block.Counter12 = value;
		block.Counter13 = value;
		block.Counter14 = value;
		block.Counter15 = value;
		block.Counter16 = value;
		block.Counter17 = value;
		block.Counter18 = value;
		block.Counter19 = value;
		block.Counter20 = value;
		block.Counter21 = value;
		block.Counter22 = value;
		block.Counter23 = value;
		block.Counter24 = value;
		block.Counter25 = value;
		block.Counter26 = value;
		block.Counter27 = value;
		block.Counter28 = value;
		block.Counter29 = value;
		block.Counter30 = value;
		block.Counter31 = value;
		block.Counter32 = value;
		block.Counter33 = value;
		block.Counter34 = value;
	}

	/// <summary>
	/// Collects whitespace, digits and '-' from start and stops at the first other char. '\n' is
	/// dropped but other whitespace is kept: " 12\n3x" collects " 123". A looked-up regex then
	/// extracts the match, and if any '-' was collected, another looked-up string is put in front
	/// of it.
	/// </summary>
	public static string ExtractNumberText(char[] chars, int start, int count)
	{
		string text = string.Empty;
		for (int i = start; i < start + count; i++)
		{
			if (!char.IsWhiteSpace(chars[i]) && !char.IsDigit(chars[i]) && chars[i] != '-')
			{
				break;
			}
			if (chars[i] != '\n')
			{
				text += chars[i].ToString();
			}
		}
		if (text.Contains('-'))
		{
			text = Regex.Match(text, StringLookup.GetString(1159858965)).Value;
			text = StringLookup.GetString(1159788250) + text;
		}
		else
		{
			text = Regex.Match(text, StringLookup.GetString(1159858965)).Value;
		}
		return text;
	}

	/// <summary>
	/// Scans to the end of the array or the first ',' and keeps only digits, '.' and '-'. Other
	/// chars are skipped, not treated as a stop: "x1.5y,2" gives "1.5".
	/// </summary>
	public static string ExtractNumberField(char[] chars, int start)
	{
		string text = string.Empty;
		for (int i = start; i < chars.Length; i++)
		{
			if (char.IsDigit(chars[i]) || chars[i] == '.' || chars[i] == '-')
			{
				text += chars[i].ToString();
			}
			else if (chars[i] == ',')
			{
				break;
			}
		}
		return text;
	}

	public static ushort GetUnitValue()
	{
		return 1;
	}

	/// <summary>
	/// Each byte is appended as its decimal number, not as a character, so bytes {1, 23} give
	/// "123". Convert.ToUInt64 throws OverflowException if the concatenated digits exceed the ulong
	/// range.
	/// </summary>
	public static ulong ParseUnsignedDigits(byte[] data, int start, int count)
	{
		string text = string.Empty;
		for (int i = start; i < start + count; i++)
		{
			text += data[i].ToString();
		}
		if (text[0] == '-')
		{
			text = new string(text.Where(char.IsDigit).ToArray<char>());
			text = StringLookup.GetString(1159788250) + text;
			return (ulong)Convert.ToInt64(text);
		}
		text = new string(text.Where(char.IsDigit).ToArray<char>());
		return Convert.ToUInt64(text);
	}

	public static char[] SelectSecond(char[] first, char[] second)
	{
		return second;
	}

	public static void CopyChars(char[] source, char[] target, int count)
	{
		for (int i = 0; i < count; i++)
		{
			target[i] = source[i];
		}
	}

	/// <summary>
	/// Keeps only the low 8 bits of each char.
	/// </summary>
	public static void NarrowCharsToBytes(char[] source, byte[] target, int count)
	{
		for (int i = 0; i < count; i++)
		{
			target[i] = (byte)source[i];
		}
	}

	public static string ConcatStrings(string first, string second)
	{
		return first + second;
	}

	/// <summary>
	/// The result is the prefix chars followed by source[start] up to but not including
	/// source[start + count].
	/// </summary>
	public static string BuildStringFromChars(char[] prefix, char[] source, int start, int count)
	{
		string text = string.Empty;
		for (int i = start; i < start + count; i++)
		{
			text += source[i].ToString();
		}
		return TextHelper.ConcatStrings(new string(prefix), text);
	}

	public static string IndexOfCharAsString(string text, char value)
	{
		// Returns "-1" when the char is absent.
		return Convert.ToString(text.IndexOf(value));
	}

	public static bool CheckBoundary(DwgVersion version, StreamCursor cursor)
	{
		// Stores the version in a static field of ChartSetup before comparing, so each call
		// changes that shared state even when the result is false.
		ChartSetup.poy = version;
		return (int)cursor.LeftNode < (int)version;
	}

	public static void StoreCounter(StreamCursor cursor)
	{
		// Writes LeftNode into a static field of ControlObjectWriter that other code can read.
		ControlObjectWriter.ojq = (uint)cursor.LeftNode;
	}

	public static void BlockCopyChars(char[] target, int targetIndex, char[] source, int sourceIndex, int count)
	{
		// Offsets and count are given in chars and converted to bytes for Buffer.BlockCopy.
		// Nothing is resized.
		Buffer.BlockCopy(source, sourceIndex * sizeof(char), target, targetIndex * sizeof(char), count * sizeof(char));
	}

	public static void TrimAtNull(ref char[] buffer)
	{
		// Removes as many chars as there are nulls in the whole buffer, starting at the first
		// null. "ab\0\0cd" becomes "abcd", while "ab\0c\0" removes "\0c" and leaves "ab\0".
		if (buffer.Contains('\0'))
		{
			string text = new string(buffer);
			int index = text.IndexOf('\0');
			text = text.Remove(index, (from t in text.ToCharArray()
			where t == '\0'
			select t).Count<char>());
			buffer = text.ToCharArray();
		}
	}

	public static int GetClassesNotFoundCode()
	{
		return Convert.ToInt32(DwgErrorCode.DWG_ERR_CLASSESNOTFOUND);
	}

	public static double ScaleToDegrees(double value)
	{
		// The divisor is a static field of VersionCheck read on each call, so the result follows
		// that field's current value.
		return value * 90.0 / VersionCheck.tfm;
	}

	public static bool IsNullOrEmpty(string[] values)
	{
		// Treats both null and a zero-length array as empty.
		return values == null || values.Length < 1;
	}

	public static void AppendElement(DecodeState state, ref uint count, BlockInfo[] items, BlockInfo item)
	{
		// The item is stored at the old count and count then rises by one, so count tracks the
		// number of filled slots.
		Array.Resize<BlockInfo>(ref items, (int)(count + 1U));
		items[(int)count] = item;
		count += 1U;
	}
}

internal sealed class ResolvedValueSource : ParsedRecord
{
	/// <summary>
	/// Exactly one of Curve or Surface is set by ClearDirty, depending on which kind of record the
	/// indices resolve to.
	/// </summary>
	internal LineEntity Curve;
	internal ArcEntity Surface;
	private int firstIndex = -1;
	private int secondIndex = -1;

	internal ResolvedValueSource(FunctionCall call, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(call.Index, call.Name, string.Empty, records, ref position, flag)
	{
		// Reads the first two call arguments as record indices, replacing the -1 field defaults.
		this.firstIndex = call.GetInt(0, 0);
		this.secondIndex = call.GetInt(1, 0);
		this.values = new double[3];
	}

	/// <summary>
	/// Searches in a fixed order: a line at firstIndex, then a line at secondIndex, then an arc at
	/// firstIndex, then an arc at secondIndex. A line copies its Comment and three doubles into
	/// values, while an arc copies only xcg text and leaves values unchanged. If nothing matches,
	/// no field changes.
	/// </summary>
	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		LineEntity firstLine = this.FindByIndex(this.firstIndex, records) as LineEntity;
		LineEntity secondLine = this.FindByIndex(this.secondIndex, records) as LineEntity;
		ArcEntity firstArc = this.FindByIndex(this.firstIndex, records) as ArcEntity;
		ArcEntity secondArc = this.FindByIndex(this.secondIndex, records) as ArcEntity;
		if (firstLine != null)
		{
			this.Curve = firstLine;
			if (this.Curve != null)
			{
				this.valueText = this.Curve.Comment;
				this.values[0] = this.Curve.uks;
				this.values[1] = this.Curve.ukt;
				this.values[2] = this.Curve.uku;
				return;
			}
		}
		else if (secondLine != null)
		{
			this.Curve = secondLine;
			if (this.Curve != null)
			{
				this.valueText = this.Curve.Comment;
				this.values[0] = this.Curve.uks;
				this.values[1] = this.Curve.ukt;
				this.values[2] = this.Curve.uku;
				return;
			}
		}
		else
		{
			if (firstArc != null)
			{
				this.Surface = firstArc;
				this.valueText = this.Surface.xcg;
				return;
			}
			if (secondArc != null)
			{
				this.Surface = secondArc;
				this.valueText = this.Surface.xcg;
			}
		}
	}
}

/// <summary>
/// Plain data holder. History starts as a fresh EntryRecord, while Owner and Item start as null.
/// </summary>
internal sealed class CandidateRecord
{
	public cfv Owner;

	public double Weight;

	public EntryRecord History = new EntryRecord();

	public short Rank;

	public BlockInfo Item;
}

internal sealed class BracketSolver
{

	private Evaluator2 evaluator;

	/// <summary>
	/// Scaled copies of the three poles and weights, rewritten by every SolveRoot call, so
	/// concurrent calls on one instance would overwrite each other's data.
	/// </summary>
	private double[] scaledPoles = new double[3];

	private double[] scaledWeights = new double[3];

	public BracketSolver(Evaluator2 evaluator)
	{
		this.evaluator = evaluator;
	}

	/// <summary>
	/// Builds a private evaluator graph in which one fresh SettingsStore is shared by the edge,
	/// series, vertex and topology objects.
	/// </summary>
	public BracketSolver()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore store = new SettingsStore();
		EdgeTable edges = new EdgeTable(store);
		SeriesSolver series = new SeriesSolver(store);
		VertexTable vertices = new VertexTable(store);
		TopologyContext topology = new TopologyContext(store, edges, series, vertices);
		Evaluator2 created = new Evaluator2(comparer, topology);
		this.evaluator = created;
	}

	/// <summary>
	/// Solves f(x) = initialValue + x * sum of w_i / (d_i * (d_i - x)) = 0 for the three poles d
	/// and weights w. The root is bracketed between poles 2 and 3 when useUpperPair is set,
	/// otherwise between poles 1 and 2. info is set to 1 when 40 iterations do not meet the
	/// tolerance.
	/// </summary>
	public void SolveRoot(int iteration, bool useUpperPair, double rho, double[] poles, int poleStart, double[] weights, int weightStart, double initialValue, ref double root, ref int info)
	{
		int poleBase = 0;
		int scaledPoleBase = -1;
		double quadA = 0.0;
		double quadC = 0.0;
		double quadB = 0.0;
		double step = 0.0;
		double value = 0.0;
		double errorBound = 0.0;
		int weightBase = 0;
		double epsilon = 0.0;
		double radix = 0.0;
		double derivative = 0.0;
		double sum = 0.0;
		double secondDerivative = 0.0;
		int scaledWeightBase = -1;
		double term1 = 0.0;
		double term2 = 0.0;
		double term3 = 0.0;
		double term = 0.0;
		int index = 0;
		int iterationCount = 0;
		double scaleInverse = 0.0;
		double temp = 0.0;
		double scaleFactor = 0.0;
		// Converts to one-based indexing, so poles[poleStart] through poles[poleStart + 2] are
		// read, and the weights likewise.
		poleBase = poleStart - 1;
		weightBase = weightStart - 1;
		info = 0;
		double lower;
		double upper;
		if (useUpperPair)
		{
			lower = poles[2 + poleBase];
			upper = poles[3 + poleBase];
		}
		else
		{
			lower = poles[1 + poleBase];
			upper = poles[2 + poleBase];
		}
		// f(0) equals initialValue, so its sign shows which side of zero holds the root. A
		// negative value raises lower to 0, otherwise upper drops to 0.
		if (initialValue < 0.0)
		{
			lower = 0.0;
		}
		else
		{
			upper = 0.0;
		}
		iterationCount = 1;
		root = 0.0;
		// Only iteration 2 builds a starting guess; otherwise the search starts at 0. The two
		// bracketing poles are kept exactly, and the third pole's term is frozen at the bracket
		// midpoint, giving a quadratic.
		if (iteration == 2)
		{
			if (useUpperPair)
			{
				temp = (poles[3 + poleBase] - poles[2 + poleBase]) / 2.0;
				quadC = rho + weights[1 + weightBase] / (poles[1 + poleBase] - poles[2 + poleBase] - temp);
				quadA = quadC * (poles[2 + poleBase] + poles[3 + poleBase]) + weights[2 + weightBase] + weights[3 + weightBase];
				quadB = quadC * poles[2 + poleBase] * poles[3 + poleBase] + weights[2 + weightBase] * poles[3 + poleBase] + weights[3 + weightBase] * poles[2 + poleBase];
			}
			else
			{
				temp = (poles[1 + poleBase] - poles[2 + poleBase]) / 2.0;
				quadC = rho + weights[3 + weightBase] / (poles[3 + poleBase] - poles[2 + poleBase] - temp);
				quadA = quadC * (poles[1 + poleBase] + poles[2 + poleBase]) + weights[1 + weightBase] + weights[2 + weightBase];
				quadB = quadC * poles[1 + poleBase] * poles[2 + poleBase] + weights[1 + weightBase] * poles[2 + poleBase] + weights[2 + weightBase] * poles[1 + poleBase];
			}
			// Dividing by the largest coefficient keeps the squares in the discriminant from
			// overflowing.
			temp = Math.Max(Math.Abs(quadA), Math.Max(Math.Abs(quadB), Math.Abs(quadC)));
			quadA /= temp;
			quadB /= temp;
			quadC /= temp;
			if (quadC == 0.0)
			{
				root = quadB / quadA;
			}
			else if (quadA <= 0.0)
			{
				root = (quadA - Math.Sqrt(Math.Abs(quadA * quadA - 4.0 * quadB * quadC))) / (2.0 * quadC);
			}
			else
			{
				root = 2.0 * quadB / (quadA + Math.Sqrt(Math.Abs(quadA * quadA - 4.0 * quadB * quadC)));
			}
			if (root < lower || root > upper)
			{
				root = (lower + upper) / 2.0;
			}
			// A guess that lands exactly on a pole would divide by zero, so the search restarts
			// from 0.
			if (poles[1 + poleBase] == root || poles[2 + poleBase] == root || poles[3 + poleBase] == root)
			{
				root = 0.0;
			}
			else
			{
				temp = initialValue + root * weights[1 + weightBase] / (poles[1 + poleBase] * (poles[1 + poleBase] - root)) + root * weights[2 + weightBase] / (poles[2 + poleBase] * (poles[2 + poleBase] - root)) + root * weights[3 + weightBase] / (poles[3 + poleBase] * (poles[3 + poleBase] - root));
				if (temp <= 0.0)
				{
					lower = root;
				}
				else
				{
					upper = root;
				}
				// The guess is kept only if |f| there is smaller than |f(0)|, which is
				// |initialValue|.
				if (Math.Abs(initialValue) <= Math.Abs(temp))
				{
					root = 0.0;
				}
			}
		}
		// The evaluator supplies, through looked-up keys, the values stored as epsilon and radix
		// plus a small magnitude. small1 is a power of radix near the cube root of that magnitude:
		// with radix 2 and 2^-1022, the exponent is trunc(-1022 / 3) = -340.
		epsilon = this.evaluator.abue(StringLookup.GetString(1159766057));
		radix = this.evaluator.abue(StringLookup.GetString(1159773333));
		double small1 = Math.Pow(radix, (double)Convert.ToInt32(Math.Truncate(Math.Log(this.evaluator.abue(StringLookup.GetString(1159773352))) / Math.Log(radix) / 3.0)));
		double inverse1 = 1.0 / small1;
		double small2 = small1 * small1;
		double inverse2 = inverse1 * inverse1;
		if (useUpperPair)
		{
			temp = Math.Min(Math.Abs(poles[2 + poleBase] - root), Math.Abs(poles[3 + poleBase] - root));
		}
		else
		{
			temp = Math.Min(Math.Abs(poles[1 + poleBase] - root), Math.Abs(poles[2 + poleBase] - root));
		}
		bool scaled = false;
		// When the guess is within small1 of a bracketing pole, the terms 1/(d - x) could
		// overflow. Poles, weights, root and bracket are then all multiplied by one factor, which
		// leaves every term x*w/(d*(d-x)) and so f unchanged.
		if (temp <= small1)
		{
			scaled = true;
			if (temp <= small2)
			{
				scaleFactor = inverse2;
				scaleInverse = small2;
			}
			else
			{
				scaleFactor = inverse1;
				scaleInverse = small1;
			}
			for (index = 1; index <= 3; index++)
			{
				this.scaledPoles[index + scaledPoleBase] = poles[index + poleBase] * scaleFactor;
				this.scaledWeights[index + scaledWeightBase] = weights[index + weightBase] * scaleFactor;
			}
			root *= scaleFactor;
			lower *= scaleFactor;
			upper *= scaleFactor;
		}
		else
		{
			for (index = 1; index <= 3; index++)
			{
				this.scaledPoles[index + scaledPoleBase] = poles[index + poleBase];
				this.scaledWeights[index + scaledWeightBase] = weights[index + weightBase];
			}
		}
		// Besides f, this computes the sums of w/(d-x)^2 and w/(d-x)^3 that the local model below
		// needs.
		sum = 0.0;
		derivative = 0.0;
		secondDerivative = 0.0;
		for (index = 1; index <= 3; index++)
		{
			temp = 1.0 / (this.scaledPoles[index + scaledPoleBase] - root);
			term1 = this.scaledWeights[index + scaledWeightBase] * temp;
			term2 = term1 * temp;
			term3 = term2 * temp;
			sum += term1 / this.scaledPoles[index + scaledPoleBase];
			derivative += term2;
			secondDerivative += term3;
		}
		value = initialValue + root * sum;
		// An exact zero at the start skips the iteration, and the root is returned as it is.
		if (!(Math.Abs(value) <= 0.0))
		{
			if (value <= 0.0)
			{
				lower = root;
			}
			else
			{
				upper = root;
			}
			bool converged = false;
			// iterationCount starts at 1, so at most 39 refinement steps run.
			for (iterationCount++; iterationCount <= 40; iterationCount++)
			{
				if (useUpperPair)
				{
					term1 = this.scaledPoles[2 + scaledPoleBase] - root;
					term2 = this.scaledPoles[3 + scaledPoleBase] - root;
				}
				else
				{
					term1 = this.scaledPoles[1 + scaledPoleBase] - root;
					term2 = this.scaledPoles[2 + scaledPoleBase] - root;
				}
				// Fits a model that again keeps the two bracketing poles exactly, matching f and
				// the two sums at the current root, and takes the step from its quadratic.
				quadA = (term1 + term2) * value - term1 * term2 * derivative;
				quadB = term1 * term2 * value;
				quadC = value - (term1 + term2) * derivative + term1 * term2 * secondDerivative;
				temp = Math.Max(Math.Abs(quadA), Math.Max(Math.Abs(quadB), Math.Abs(quadC)));
				quadA /= temp;
				quadB /= temp;
				quadC /= temp;
				if (quadC == 0.0)
				{
					step = quadB / quadA;
				}
				else if (quadA <= 0.0)
				{
					step = (quadA - Math.Sqrt(Math.Abs(quadA * quadA - 4.0 * quadB * quadC))) / (2.0 * quadC);
				}
				else
				{
					step = 2.0 * quadB / (quadA + Math.Sqrt(Math.Abs(quadA * quadA - 4.0 * quadB * quadC)));
				}
				// The bracket updates raise lower where value is at most 0, so the root lies
				// opposite to value's sign. A step with the same sign as value would move away
				// from it, so a Newton-style step replaces it.
				if (value * step >= 0.0)
				{
					step = -value / derivative;
				}
				root += step;
				// A step that leaves the bracket falls back to bisection.
				if (root < lower || root > upper)
				{
					root = (lower + upper) / 2.0;
				}
				sum = 0.0;
				errorBound = 0.0;
				derivative = 0.0;
				secondDerivative = 0.0;
				for (index = 1; index <= 3; index++)
				{
					temp = 1.0 / (this.scaledPoles[index + scaledPoleBase] - root);
					term1 = this.scaledWeights[index + scaledWeightBase] * temp;
					term2 = term1 * temp;
					term3 = term2 * temp;
					term = term1 / this.scaledPoles[index + scaledPoleBase];
					sum += term;
					errorBound += Math.Abs(term);
					derivative += term2;
					secondDerivative += term3;
				}
				value = initialValue + root * sum;
				// Estimates the rounding error in f from the magnitudes of its terms. Convergence
				// means |f| is within epsilon times that bound.
				errorBound = 8.0 * (Math.Abs(initialValue) + Math.Abs(root) * errorBound) + Math.Abs(root) * derivative;
				if (Math.Abs(value) <= epsilon * errorBound)
				{
					converged = true;
					break;
				}
				if (value <= 0.0)
				{
					lower = root;
				}
				else
				{
					upper = root;
				}
			}
			// On failure the root keeps its last iterate, and only info reports the problem.
			if (!converged)
			{
				info = 1;
			}
		}
		if (scaled)
		{
			// Undoes the earlier scaling so the root is returned in the caller's units.
			root *= scaleInverse;
		}
	}
}

internal sealed class ChangeQueue : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public List<ParametricCurve> Entries = new List<ParametricCurve>();

	public ChangeQueue()
	{
	}

	/// <summary>
	/// other is ignored, so the new queue starts empty.
	/// </summary>
	public ChangeQueue(ChangeQueue other)
	{
	}

	public void Dispose()
	{
	}

	public void QueueWj(wj item)
	{
		// Each item is wrapped in an adapter, so Entries holds ParametricCurve objects in the
		// order they were queued.
		this.Entries.Add(new VectorAdapter(item));
	}

	public void QueueAxz(axz item)
	{
		this.Entries.Add(new aev(item));
	}
}



internal class FluxSolver
{

	/// <summary>
	/// Stored for subclasses. The parameterless constructor sets it to 4.0.
	/// </summary>
	protected double Factor;

	public FluxSolver()
	{
		this.Factor = 4.0;
	}

	public FluxSolver(double factor)
	{
		this.Factor = factor;
	}

	/// <summary>
	/// Each matrix row gives two node indices at offset and offset + 1. Self-loops are skipped.
	/// Every other edge adds its length to both endpoints' accumulated bounds and increments both
	/// endpoints' counts.
	/// </summary>
	protected static void ApplyIndexedFlux(Context2 context, DenseMatrix matrix, Bounds2 bounds, IndexedSequence counts)
	{
		if (matrix.IsEmpty())
		{
			return;
		}
		uint rowCount = matrix.hpj();
		uint row = 0U;
		while (row < rowCount)
		{
			uint offset = matrix.hpf(row);
			uint first = matrix.GetAt(offset);
			uint second = matrix.GetAt(offset + 1U);
			if (first != second)
			{
				double length = Edge4.ComputeLength(context, first, second);
				double firstValue = bounds.zvd(first);
				bounds.zuu(first, firstValue + length);
				double secondValue = bounds.zvd(second);
				bounds.zuu(second, secondValue + length);
				double firstCount = counts.GetAt(first);
				firstCount += 1.0;
				// The count passes through a double and is cast back to uint when stored.
				counts.SetAt(first, (uint)firstCount);
				double secondCount = counts.GetAt(second);
				secondCount += 1.0;
				counts.SetAt(second, (uint)secondCount);
			}
			row += 1U;
		}
	}

	/// <summary>
	/// Accumulates the same sums as ApplyIndexedFlux, but the edges come from the surface
	/// enumerator, which refills the one reused Edge4 until pns returns false.
	/// </summary>
	protected static void ApplyEnumeratedFlux(Context2 context, SurfaceData surface, Bounds2 bounds, IndexedSequence counts)
	{
		Edge4 edge = new Edge4();
		while (surface.pns(edge))
		{
			uint first = edge.GetNode(0U);
			uint second = edge.GetNode(1U);
			if (first != second)
			{
				double length = Edge4.ComputeLength(context, first, second);
				bounds.zuu(first, bounds.zvd(first) + length);
				bounds.zuu(second, bounds.zvd(second) + length);
				counts.SetAt(first, counts.GetAt(first) + 1U);
				counts.SetAt(second, counts.GetAt(second) + 1U);
			}
		}
	}

	/// <summary>
	/// Walks bounds from zuw() and weights from GetStartIndex() in step for Length() entries,
	/// dividing each sum by its count. An edge-length total of 6.0 over 3 edges becomes 2.0.
	/// Entries with a zero count are left unchanged.
	/// </summary>
	protected static void NormalizeByWeights(Bounds2 bounds, IndexedSequence weights)
	{
		uint count = bounds.Length();
		uint position = bounds.zuw();
		uint weightIndex = weights.GetStartIndex();
		uint processed = 0U;
		while (processed < count)
		{
			if (weights.GetAt(weightIndex) != 0U)
			{
				bounds.zuu(position, bounds.zvd(position) / weights.GetAt(weightIndex));
			}
			processed += 1U;
			position += 1U;
			weightIndex += 1U;
		}
	}
}
