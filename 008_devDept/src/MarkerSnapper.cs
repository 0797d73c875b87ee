/*
 * Validates a byte offset by parsing at it through the clock source, and when that fails replaces
 * it with the nearest candidate position found by scanning the reader. SnapPosition tries the
 * offset in place and otherwise falls back to Relocate. Relocate asks FindNearest for the closest
 * entry from two candidate lists that are built lazily. Each list is scanned from byte 6 once per
 * instance and shrinks as candidates are handed out, so repeated relocations return different
 * positions. Each scan restores the reader's position when it finishes.
 */
using System;
using System.Collections.Generic;

internal sealed class MarkerSnapper
{
	private readonly ILogSink log;

	/// <summary>
	/// Null until the first FindNearest call. A chosen entry is removed, so each one is returned at
	/// most once.
	/// </summary>
	private List<long> keywordOffsets;

	private List<long> headerOffsets;

	private static readonly long minimumOffset = 6L;

	public MarkerSnapper(ILogSink log)
	{
		this.log = log;
	}

	public long SnapPosition(long offset, IClockSource source, ByteReader reader, bool enabled)
	{
		if (!enabled)
		{
			return offset;
		}
		// An offset at or past the end cannot be parsed there, so it goes straight to relocation.
		if (offset >= reader.GetLength())
		{
			return Relocate(offset, source, reader);
		}
		source.SetTicks(offset);
		source.IsSuccess();
		// If the expression at the offset is aidu, the offset is kept. Otherwise a positive offset
		// is verified, and an offset of zero or below returns -1.
		if (source.GetExpression() == Identifier2.aidu)
		{
			return offset;
		}
		if (offset > 0)
		{
			if (Verify(offset, source, true))
			{
				return offset;
			}
			return Relocate(offset, source, reader);
		}
		return -1L;
	}

	private long Relocate(long offset, IClockSource source, ByteReader reader)
	{
		// A negative offset is logged and replaced by 0 without scanning. A search that finds
		// nothing also yields 0.
		if (offset < 0)
		{
			log.__n34f0d28fe476fe6d0a6f71f4(string.Format(ResourceStrings.GetString(984661040), offset));
			return 0L;
		}
		long nearest = FindNearest(offset, source, reader);
		if (nearest > -1)
		{
			log.__nf122e3c00cc087bcb5ea377a(string.Format(ResourceStrings.GetString(984661225), offset, nearest));
			return nearest;
		}
		log.__n34f0d28fe476fe6d0a6f71f4(string.Format(ResourceStrings.GetString(984661174), offset));
		return 0L;
	}

	private long FindNearest(long offset, IClockSource source, ByteReader reader)
	{
		long result = -1L;
		long keywordCandidate = -1L;
		long headerCandidate = -1L;
		CollectKeywordOffsets(reader);
		CollectHeaderOffsets(reader);
		if (keywordOffsets != null)
		{
			keywordCandidate = FindClosest(keywordOffsets, offset);
		}
		if (headerOffsets != null)
		{
			headerCandidate = FindClosest(headerOffsets, offset);
		}
		// When both lists have a candidate, the one at the smaller absolute distance wins and ties
		// go to the keyword list. For example, offset 100 with keyword 90 and header 105 gives
		// distances 10 and -5, so 105 is chosen and removed from headerOffsets.
		if (keywordCandidate > -1 && headerCandidate > -1)
		{
			long keywordDistance = offset - keywordCandidate;
			long headerDistance = offset - headerCandidate;
			if (Math.Abs(keywordDistance) > Math.Abs(headerDistance))
			{
				result = headerCandidate;
				headerOffsets.Remove(headerCandidate);
			}
			else
			{
				result = keywordCandidate;
				keywordOffsets.Remove(keywordCandidate);
			}
		}
		else if (keywordCandidate > -1)
		{
			result = keywordCandidate;
			keywordOffsets.Remove(keywordCandidate);
		}
		else if (headerCandidate > -1)
		{
			result = headerCandidate;
			headerOffsets.Remove(headerCandidate);
		}
		return result;
	}

	private void CollectKeywordOffsets(ByteReader reader)
	{
		if (keywordOffsets != null)
		{
			return;
		}
		keywordOffsets = new List<long>();
		long start = reader.GetPosition();
		reader.Seek(minimumOffset);
		// Each time the marker string appears ahead, its position is recorded only if the byte
		// before it is whitespace. The scan then jumps 4 bytes past it.
		while (reader.Advance() && !reader.IsAtEnd())
		{
			if (TokenReader.MatchesAhead(reader, ResourceStrings.GetString(984655334)))
			{
				long position = reader.GetPosition();
				reader.Seek(position - 1);
				if (TokenReader.IsWhitespace(reader.GetCurrentByte()))
				{
					keywordOffsets.Add(position);
				}
				reader.Seek(position + 4);
			}
		}
		reader.Seek(start);
	}

	private void CollectHeaderOffsets(ByteReader reader)
	{
		if (headerOffsets != null)
		{
			return;
		}
		headerOffsets = new List<long>();
		long start = reader.GetPosition();
		reader.Seek(minimumOffset);
		string marker = ResourceStrings.GetString(984661370);
		while (reader.Advance() && !reader.IsAtEnd())
		{
			if (!TokenReader.MatchesAhead(reader, ResourceStrings.GetString(984655334)))
			{
				continue;
			}
			long found = -1L;
			long keywordPosition = reader.GetPosition();
			bool done = false;
			// Searches backwards from the keyword for the second marker in windows of 10 bytes,
			// nearest window first. Step 1 tries keyword-10 to keyword-1 and step 39 tries
			// keyword-390 to keyword-381. Windows starting at or before byte 0 are skipped.
			for (int step = 1; step < 40; step++)
			{
				if (done)
				{
					break;
				}
				long candidate = keywordPosition - step * 10;
				if (candidate <= 0)
				{
					continue;
				}
				reader.Seek(candidate);
				for (int attempt = 0; attempt < 10; attempt++)
				{
					// The first marker match ends the search, even if the checks below fail. A
					// header is accepted when PeekNext reports a digit at candidate-1, candidate-2
					// is a space and at least one more digit comes before it. The recorded
					// position is where the reader lands after one Advance from the first
					// non-digit byte.
					if (TokenReader.MatchesAhead(reader, marker))
					{
						long position = candidate - 1;
						reader.Seek(position);
						byte? previous = reader.PeekNext();
						if (previous.HasValue && TokenReader.IsDigit(previous.Value))
						{
							position--;
							reader.Seek(position);
							if (TokenReader.IsSpace(reader.GetCurrentByte()))
							{
								int digits = 0;
								position--;
								reader.Seek(position);
								while (position > minimumOffset && TokenReader.IsDigit(reader.GetCurrentByte()))
								{
									position--;
									reader.Seek(position);
									digits++;
								}
								if (digits > 0)
								{
									reader.Advance();
									found = reader.GetPosition();
								}
							}
						}
						done = true;
						break;
					}
					candidate++;
					reader.Advance();
				}
			}
			if (found > -1)
			{
				headerOffsets.Add(found);
			}
			// Resumes 5 bytes past the keyword so the same occurrence is not matched again.
			reader.Seek(keywordPosition + 5);
		}
		reader.Seek(start);
	}

	private static long FindClosest(List<long> offsets, long target)
	{
		int closestIndex = -1;
		long result = -1L;
		long? closestDistance = null;
		int count = offsets.Count;
		for (int i = 0; i < count; i++)
		{
			long distance = target - offsets[i];
			// The strict comparison keeps the first of equally close entries, and an empty list
			// leaves the result at -1. For example, target 50 with entries 40 and 60 returns 40.
			if (!closestDistance.HasValue || Math.Abs(closestDistance.Value) > Math.Abs(distance))
			{
				closestDistance = distance;
				closestIndex = i;
			}
		}
		if (closestIndex > -1)
		{
			result = offsets[closestIndex];
		}
		return result;
	}

	private bool Verify(long offset, IClockSource source, bool check)
	{
		if (!check || offset == 0L)
		{
			return true;
		}
		source.SetTicks(offset);
		// Expects a number, another number, the expression KnownIdentifier17, then a dictionary
		// whose tmj entry equals tnw. A missing second number is only logged. Any other mismatch
		// returns false, and exceptions are logged rather than thrown.
		if (source.TryGetValue<NumericObject>(out NumericObject objectNumber))
		{
			try
			{
				if (!source.TryGetValue<NumericObject>(out NumericObject generation))
				{
					log.__nf122e3c00cc087bcb5ea377a(string.Format(ResourceStrings.GetString(984661359), offset, objectNumber, generation));
				}
				source.IsSuccess();
				if (source.GetExpression() != Identifier2.KnownIdentifier17)
				{
					// Ticks are reset to the offset before returning false, so the source is left
					// at the tested position.
					source.SetTicks(offset);
					return false;
				}
				if (!source.TryGetValue<ValueDictionary>(out ValueDictionary dictionary))
				{
					source.SetTicks(offset);
				}
				if (dictionary.TryGetEntry(ComponentTypes.tmj, out Expression2 entry) && ComponentTypes.tnw.Equals(entry))
				{
					return true;
				}
			}
			catch (Exception exception)
			{
				log.__n34f0d28fe476fe6d0a6f71f4(ResourceStrings.GetString(984661467), exception);
			}
		}
		else
		{
			log.__n34f0d28fe476fe6d0a6f71f4(string.Format(ResourceStrings.GetString(984661487), source.GetExpression()));
		}
		return false;
	}
}
