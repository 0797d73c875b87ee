/*
 * Groups helpers around a record-chain walker. JumpChainResolver.Resolve starts at an aligned
 * offset and follows links from block to block or record to record. EdgeMatcher.Align corrects
 * each offset, BlockParser and TryReadRecord read what is found, and FindFirstRecord recovers when
 * a record cannot be read. Results gather in a SegmentBuilder and are checked by ChainValidator.
 * The other types stand apart: a labelled-range table, a comparer on two sort-key fields, a static
 * name-to-index table, a bit set and small value holders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

/// <summary>
/// Registers each column's start, end and label with the inherited SetMessage in list order, and
/// keeps the given list itself for GetEntries.
/// </summary>
internal abstract class TableBase : ErrorMessageTable
{
	private readonly IReadOnlyList<TableColumn> entries;

	protected TableBase(IReadOnlyList<TableColumn> setup)
	{
		this.entries = setup;

		foreach (TableColumn attrMask in setup)
		{
			this.SetMessage(attrMask.GetStart(), attrMask.GetEnd(), attrMask.GetLabel());
		}
	}

	public IReadOnlyList<TableColumn> GetEntries() => entries;

	/// <summary>
	/// Immutable range-and-label entry read by TableBase's constructor.
	/// </summary>
	public sealed class TableColumn
	{
		private readonly int start;
		private readonly int end;
		private readonly string label;

		public TableColumn(int start, int end, string label)
		{
			this.start = start;
			this.end = end;
			this.label = label;
		}

		public int GetStart() => start;
		public int GetEnd() => end;
		public string GetLabel() => label;
	}
}

/// <summary>
/// Applies EdgeMatcher.Align: any result above -1 replaces the offset, anything else keeps the
/// caller's value. Example: Align returning -1 leaves 500 as 500; returning 512 gives 512.
/// </summary>
internal sealed class OffsetAdjuster
{
	private readonly EdgeMatcher edgeMatcher;

	public OffsetAdjuster(EdgeMatcher materialAttributesLookup)
	{
		this.edgeMatcher = materialAttributesLookup;
	}

	public long AdjustOffset(long offset, IBinaryStore attachedBuffer, IStreamReader fileReader, bool suppressErrors)
	{
		long newOffset = this.edgeMatcher.Align(offset, attachedBuffer, fileReader, suppressErrors);
		if (newOffset > -1)
		{
			offset = newOffset;
		}

		return offset;
	}
}

/// <summary>
/// Orders points by wss.oas and then by wss.oar, returning 0 only when both match; no other Point3
/// data takes part.
/// </summary>
internal sealed class SortKeyComparer : IComparer<Point3>
{
	public int Compare(Point3 x, Point3 y)
	{
		SortKey vx = x.wss;
		SortKey vy = y.wss;

		if (vx.oas < vy.oas)
		{
			return -1;
		}
		else if (vx.oas > vy.oas)
		{
			return 1;
		}
		else if (vx.oar < vy.oar)
		{
			return -1;
		}
		else if (vx.oar > vy.oar)
		{
			return 1;
		}

		return 0;
	}
}

/// <summary>
/// Builds a fixed list of token names and a reverse map from each name to its position, once, in
/// the static constructor.
/// </summary>
internal static class StandardGlyphNameTable
{
	public static readonly int TokenCount;

	public static readonly IReadOnlyList<string> TokenNames;

	public static readonly IReadOnlyDictionary<string, int> TokenIndexes;

	static StandardGlyphNameTable()
    {
		// 0x102 is 258; the index loop below reads this many entries, so the array must hold at
		// least that many.
		TokenCount = 0x102;
		TokenNames = new string[] {
			StringTable.plg(-908918652), StringTable.plg(-908895963), StringTable.plg(-908895975), StringTable.plg(-908916831), StringTable.plg(-908911391), StringTable.plg(-908911402), StringTable.plg(-908911419), StringTable.plg(-908913866), StringTable.plg(-908913877), StringTable.plg(-908913895), StringTable.plg(-908914633), StringTable.plg(-908913798), StringTable.plg(-908913814), StringTable.plg(-908913829), StringTable.plg(-908913846), StringTable.plg(-908917182),
			StringTable.plg(-908917066), StringTable.plg(-908917077), StringTable.plg(-908913731), StringTable.plg(-908913743), StringTable.plg(-908913756), StringTable.plg(-908913762), StringTable.plg(-908913776), StringTable.plg(-908913788), StringTable.plg(-908913665), StringTable.plg(-908913678), StringTable.plg(-908913692), StringTable.plg(-908913704), StringTable.plg(-908913716), StringTable.plg(-908917427), StringTable.plg(-908917439), StringTable.plg(-908913721),
			StringTable.plg(-908914118), StringTable.plg(-908914130), StringTable.plg(-908914148), StringTable.plg(-908914157), StringTable.plg(-908914172), StringTable.plg(-908915465), StringTable.plg(-908915615), StringTable.plg(-908978099), StringTable.plg(-908914052), StringTable.plg(-908978041), StringTable.plg(-908914060), StringTable.plg(-908957961), StringTable.plg(-908914068), StringTable.plg(-908914076), StringTable.plg(-908914084), StringTable.plg(-908915473),
			StringTable.plg(-908958074), StringTable.plg(-908950506), StringTable.plg(-908914092), StringTable.plg(-908908889), StringTable.plg(-908914100), StringTable.plg(-908914108), StringTable.plg(-908913988), StringTable.plg(-908977998), StringTable.plg(-908913996), StringTable.plg(-908914004), StringTable.plg(-908915564), StringTable.plg(-908919118), StringTable.plg(-908978014), StringTable.plg(-908914012), StringTable.plg(-908914020), StringTable.plg(-908914034),
			StringTable.plg(-908913922), StringTable.plg(-908913943), StringTable.plg(-908913957), StringTable.plg(-908912782), StringTable.plg(-908914380), StringTable.plg(-908914388), StringTable.plg(-908924173), StringTable.plg(-908933860), StringTable.plg(-908914396), StringTable.plg(-908923125), StringTable.plg(-908942919), StringTable.plg(-908914404), StringTable.plg(-908980154), StringTable.plg(-908914412), StringTable.plg(-908914420), StringTable.plg(-908904339),
			StringTable.plg(-908914428), StringTable.plg(-908914308), StringTable.plg(-908924181), StringTable.plg(-908914316), StringTable.plg(-908914324), StringTable.plg(-908904331), StringTable.plg(-908924189), StringTable.plg(-908914332), StringTable.plg(-908969067), StringTable.plg(-908924197), StringTable.plg(-908904347), StringTable.plg(-908867091), StringTable.plg(-908914340), StringTable.plg(-908914348), StringTable.plg(-908914356), StringTable.plg(-908914244),
			StringTable.plg(-908914250), StringTable.plg(-908914265), StringTable.plg(-908913225), StringTable.plg(-908913260), StringTable.plg(-908913155), StringTable.plg(-908913172), StringTable.plg(-908913548), StringTable.plg(-908913592), StringTable.plg(-908913418), StringTable.plg(-908891347), StringTable.plg(-908891268), StringTable.plg(-908891358), StringTable.plg(-908891380), StringTable.plg(-908891291), StringTable.plg(-908891279), StringTable.plg(-908891302),
			StringTable.plg(-908891319), StringTable.plg(-908891240), StringTable.plg(-908891202), StringTable.plg(-908891224), StringTable.plg(-908891251), StringTable.plg(-908891172), StringTable.plg(-908891262), StringTable.plg(-908891156), StringTable.plg(-908891183), StringTable.plg(-908891194), StringTable.plg(-908891627), StringTable.plg(-908891589), StringTable.plg(-908891611), StringTable.plg(-908891638), StringTable.plg(-908891540), StringTable.plg(-908891581),
			StringTable.plg(-908891551), StringTable.plg(-908891565), StringTable.plg(-908914618), StringTable.plg(-908913365), StringTable.plg(-908914303), StringTable.plg(-908914188), StringTable.plg(-908914222), StringTable.plg(-908914560), StringTable.plg(-908914544), StringTable.plg(-908912987), StringTable.plg(-908913396), StringTable.plg(-908913312), StringTable.plg(-908912904), StringTable.plg(-908912794), StringTable.plg(-908912752), StringTable.plg(-908893903),
			StringTable.plg(-908913103), StringTable.plg(-908913143), StringTable.plg(-908893920), StringTable.plg(-908912926), StringTable.plg(-908893929), StringTable.plg(-908893945), StringTable.plg(-908914197), StringTable.plg(-908913017), StringTable.plg(-908893838), StringTable.plg(-908893860), StringTable.plg(-908932399), StringTable.plg(-908893876), StringTable.plg(-908893883), StringTable.plg(-908913110), StringTable.plg(-908913033), StringTable.plg(-908893772),
			StringTable.plg(-908913054), StringTable.plg(-908912961), StringTable.plg(-908912889), StringTable.plg(-908914288), StringTable.plg(-908913002), StringTable.plg(-908893784), StringTable.plg(-908914211), StringTable.plg(-908893794), StringTable.plg(-908893816), StringTable.plg(-908914676), StringTable.plg(-908912839), StringTable.plg(-908912858), StringTable.plg(-908896000), StringTable.plg(-908913241), StringTable.plg(-908913272), StringTable.plg(-908913491),
			StringTable.plg(-908913026), StringTable.plg(-908912980), StringTable.plg(-908914607), StringTable.plg(-908913092), StringTable.plg(-908914655), StringTable.plg(-908914483), StringTable.plg(-908913980), StringTable.plg(-908913911), StringTable.plg(-908912954), StringTable.plg(-908893700), StringTable.plg(-908891483), StringTable.plg(-908913464), StringTable.plg(-908917096), StringTable.plg(-908914240), StringTable.plg(-908914568), StringTable.plg(-908914588),
			StringTable.plg(-908917508), StringTable.plg(-908917515), StringTable.plg(-908914501), StringTable.plg(-908914517), StringTable.plg(-908914443), StringTable.plg(-908914462), StringTable.plg(-908912875), StringTable.plg(-908913339), StringTable.plg(-908913183), StringTable.plg(-908913328), StringTable.plg(-908913197), StringTable.plg(-908913213), StringTable.plg(-908913616), StringTable.plg(-908913627), StringTable.plg(-908913641), StringTable.plg(-908913657),
			StringTable.plg(-908913559), StringTable.plg(-908913570), StringTable.plg(-908893723), StringTable.plg(-908913480), StringTable.plg(-908913513), StringTable.plg(-908913532), StringTable.plg(-908913434), StringTable.plg(-908913061), StringTable.plg(-908912806), StringTable.plg(-908912821), StringTable.plg(-908912705), StringTable.plg(-908912724), StringTable.plg(-908912736), StringTable.plg(-908912761), StringTable.plg(-908912646), StringTable.plg(-908912664),
			StringTable.plg(-908912677), StringTable.plg(-908912696), StringTable.plg(-908913132), StringTable.plg(-908913078), StringTable.plg(-908913502), StringTable.plg(-908891521), StringTable.plg(-908891336), StringTable.plg(-908891499), StringTable.plg(-908913349), StringTable.plg(-908912920), StringTable.plg(-908970856), StringTable.plg(-908913445), StringTable.plg(-908891472), StringTable.plg(-908912942), StringTable.plg(-908913384), StringTable.plg(-908913283),
			StringTable.plg(-908913295), StringTable.plg(-908912385), StringTable.plg(-908912407), StringTable.plg(-908912421), StringTable.plg(-908912589), StringTable.plg(-908912190), StringTable.plg(-908912607), StringTable.plg(-908895889), StringTable.plg(-908895901), StringTable.plg(-908895920), StringTable.plg(-908895931), StringTable.plg(-908895818), StringTable.plg(-908895835), StringTable.plg(-908895852), StringTable.plg(-908895863), StringTable.plg(-908895746),
			StringTable.plg(-908895757), StringTable.plg(-908895776)};

        Dictionary<string, int> preRefChgHashtable = new Dictionary<string, int>(StandardGlyphNameTable.TokenCount);

        // Indexer assignment means a name appearing twice maps to its last position instead of
        // throwing.
        for (int i = 0; i < StandardGlyphNameTable.TokenCount; i++)
		{
			preRefChgHashtable[TokenNames[i]] = i;
		}

        TokenIndexes = preRefChgHashtable;
	}
}

internal sealed class JumpChainResolver
{
	private readonly ILogger logger;

	private readonly EdgeMatcher edgeMatcher;

	private readonly SegmentFactory segmentFactory;

    public JumpChainResolver(ILogger stlFacetGen, EdgeMatcher materialAttributesLookup, SegmentFactory modelObjectFactory)
	{
		this.logger = stlFacetGen;
		this.edgeMatcher = materialAttributesLookup;
		this.segmentFactory = modelObjectFactory;
	}

    /// <summary>
    /// Offsets read from blocks and records are relative and are made absolute by adding
    /// initialRelativeOffset; a negative next offset is left as is and ends the walk.
    /// EdgeMatcher.Align may move any offset and reports no correction with -1 or less. The walk
    /// stops at offset 0 or below, at the end of the file, or after 100 consecutive steps that read
    /// neither a block nor a record.
    /// </summary>
    public ChainResult Resolve(IStreamReader fileReader, bool suppressErrors, long offsetFromDatablockStart, long initialRelativeOffset, IPersistentStore recordReader, IBinaryStore attachedBuffer)
	{
		{
			// The start offset is aligned first, and this corrected value is also what vug
			// receives after the loop.
			long correctedOffset = this.edgeMatcher.Align(offsetFromDatablockStart, attachedBuffer, fileReader, suppressErrors);
			if (correctedOffset > -1)
			{
				offsetFromDatablockStart = correctedOffset;
				logger.LogInfo(string.Format(StringTable.plg(-909069108), correctedOffset));
			}
		}

		long offsetArg0 = offsetFromDatablockStart;
		int counter = 0;
		SegmentBuilder vcgRef = new SegmentBuilder();
		// Holds the next offset after each successful step; meeting one again means the chain
		// loops back, and an ItemException is thrown.
		HashSet<long> visitedRooms = new HashSet<long>();

		while (offsetArg0 > 0 && counter < 100)
		{
			logger.LogInfo(string.Format(StringTable.plg(-909079790), offsetArg0));

			if (offsetArg0 >= fileReader.GetLength())
			{
				// Don't want to go further than the file
				break;
			}

			attachedBuffer.SetPosition(offsetArg0);
			attachedBuffer.__n2fd0d8001a7f10a7b54e4b53();
			OperatorToken objTag = attachedBuffer.__n3fb26c9a953871d99a3cc56c() as OperatorToken;
			// An operator token with this text marks a block: BlockParser reads it, its vca value
			// gives the next link and counter is reset.
			if (objTag != null && objTag.GetItem() == StringTable.plg(-909079720))
			{
				counter = 0;
				logger.LogInfo(StringTable.plg(-909079725));
				CharStringResult objAtom = BlockParser.ParseBlock(attachedBuffer, offsetArg0, suppressErrors);
				long nextRef = objAtom.vca();
				// We must translate the nextRef to an absolute position in the file
				if (nextRef >= 0)
				{
					nextRef += initialRelativeOffset;
				}
				offsetArg0 = nextRef;

				PdfDictionary data = objAtom.vbw();
				CharStringResult previously = null;
				// A slx entry in the block's dictionary is taken as the offset of one more record.
				// If Align moves that offset, the dictionary and the block result are rebuilt with
				// the new value, so the stored block matches the offset actually read.
				if (data.ContainsKey2(PdfName.slx))
				{
					logger.LogInfo(StringTable.plg(-909079644));
					int materialLocation = ((ArgumentNode)data.GetItem()[(string)PdfName.slx]).GetInt();
					long correctedMaterialLoc = this.edgeMatcher.Align(materialLocation, attachedBuffer, fileReader, suppressErrors);
					if (correctedMaterialLoc > -1 && correctedMaterialLoc != materialLocation)
					{
						logger.LogDebug(string.Format(StringTable.plg(-909079596), materialLocation, correctedMaterialLoc));
						materialLocation = (int)correctedMaterialLoc;
						data = data.With(PdfName.slx, new ArgumentNode((decimal)materialLocation));
						objAtom = new CharStringResult(objAtom.vbs(), materialLocation, objAtom.vbv(), data, objAtom.vby());
					}

					if (materialLocation > 0)
					{
						try
						{
							// An InvalidOperationException here is logged and skipped when
							// suppressErrors is set, otherwise rethrown; a location of 0 or less
							// is handled the same way, with a warning or an ItemException.
							this.TryReadRecord(materialLocation, recordReader, out previously);
						}
						catch (InvalidOperationException e)
						{
							if (suppressErrors)
							{
								logger.LogWarning(StringTable.plg(-909080035) + materialLocation.ToString(), e);
							}
							else
							{
								throw;
							}
						}
					}
					else
					{
						if (suppressErrors)
						{
							logger.LogWarning(StringTable.plg(-909079945) + materialLocation.ToString());
						}
						else
						{
							throw new ItemException(StringTable.plg(-909079945) + materialLocation.ToString());
						}
					}
				}
				// The block is added before its linked record, so the builder receives them in
				// that order.
				vcgRef.vuf(objAtom);

				if (previously != null)
				{
					vcgRef.vuf(previously);
				}
			}
			else if (attachedBuffer.__n3fb26c9a953871d99a3cc56c() is ArgumentNode)
			{
				logger.LogInfo(StringTable.plg(-909079998));
				counter = 0;
				attachedBuffer.SetPosition(offsetArg0);

				bool gotValidRecord = this.TryReadRecord(offsetArg0, recordReader, out CharStringResult validRecord);

				// On a failed read FindFirstRecord looks for a nearby record start; the walk jumps
				// there and counts the step toward the limit of 100, or throws when nothing is
				// found.
				if (!gotValidRecord)
				{
					long correctedOffset;
					bool success = this.FindFirstRecord(fileReader, offsetArg0, out correctedOffset);
					if (!success)
					{
						throw new ItemException();
					}
					offsetArg0 = correctedOffset;
					counter++;
					continue;
				}

				vcgRef.vuf(validRecord);

				// vbv gives the next link; after it is made absolute and aligned, a changed offset
				// is written back into the record through vbz.
				offsetArg0 = validRecord.vbv();
				if (offsetArg0 >= 0)
				{
					offsetArg0 += initialRelativeOffset;
				}

				if (offsetArg0 > 0)
				{
					long correctedOffset = this.edgeMatcher.Align(offsetArg0, attachedBuffer, fileReader, suppressErrors);
					if (correctedOffset > -1 && correctedOffset != offsetArg0)
					{
						offsetArg0 = correctedOffset;
						validRecord.vbz(offsetArg0);
					}
				}
			}
			else
			{
				// Anything else is logged and skipped: the walk continues from the buffer's
				// current position and counter grows, so a run of unknown data ends after 100
				// steps.
				logger.LogInfo(string.Format(StringTable.plg(-909079916), offsetArg0) + string.Format(StringTable.plg(-909079865), attachedBuffer.__n3fb26c9a953871d99a3cc56c(), attachedBuffer.GetPosition()));
				offsetArg0 = attachedBuffer.GetPosition();
				counter++;
				continue;
			}

			// Only steps that read a block or record reach this check; the continue paths above
			// are bounded by counter instead.
			if (visitedRooms.Contains(offsetArg0))
			{
				throw new ItemException(StringTable.plg(-909080318));
			}
			visitedRooms.Add(offsetArg0);
		}

		// counter reaches 100 only through the loop limit, so this throws only when the walk gave
		// up, not when it stopped at offset 0 or at the file end.
		if (counter == 100)
		{
			throw new ItemException(StringTable.plg(-909080242));
		}

		var result = vcgRef.vug(offsetFromDatablockStart, logger);
		// When ChainValidator.hcs returns false, the result is rebuilt with the fixedPrerefs it
		// produced in place of the second constructor argument; the other parts are kept.
		if (!ChainValidator.hcs(fileReader, result, logger, out IReadOnlyDictionary<CompositeKey, long> fixedPrerefs))
		{
			result = new ChainResult(result.wbm(), fixedPrerefs, result.amle, result.amlf);
		}
		return result;
	}

	/// <summary>
	/// Positions recordReader at offset and expects a PdfObject wrapping a PdfStream there;
	/// anything else logs a warning and returns false with materialRecord null. On success
	/// segmentFactory.laj builds the record from the offset and the stream.
	/// </summary>
	private bool TryReadRecord(long offset, IPersistentStore recordReader, out CharStringResult materialRecord)
	{
		materialRecord = null;
		recordReader.__n848bcc63ef29f4324e27308b(offset);
		recordReader.__n2fd0d8001a7f10a7b54e4b53();
		PdfObject bcocoTag = (PdfObject)recordReader.__n3fb26c9a953871d99a3cc56c();
		PdfStream matAtom;
        if (bcocoTag == null || (matAtom = bcocoTag.GetItem() as PdfStream) == null)
		{
			logger.LogWarning(string.Format(StringTable.plg(-909080153), bcocoTag?.GetItem()));
			return false;
		}
		materialRecord = this.segmentFactory.laj(offset, matAtom);
		return true;
	}

	/// <summary>
	/// Looks for a record start near offset, first scanning forward while the stream allows and
	/// then stepping backwards from offset - 1. Returns false, with correctedOffset still equal to
	/// offset, when neither scan finds one.
	/// </summary>
	private bool FindFirstRecord(IStreamReader fileReader, long offset, out long correctedOffset)
	{
		correctedOffset = offset;
		fileReader.Seek(offset - 1);

		byte prev = fileReader.ReadByte();

		while (fileReader.CanSeek())
		{
			byte curr = prev;
			prev = fileReader.ReadByte();
			// curr is the byte read just before prev. A hit needs byte 120 to follow a byte
			// accepted by IsWhitespace, and then the expected text.
			if (prev == 120 && CharUtil.IsWhitespace(curr))
			{
				if (CharUtil.MatchToken(fileReader, StringTable.plg(-909079720)))
				{
					// A forward hit reports the position after MatchToken has run, not the start
					// of the match.
					correctedOffset = fileReader.GetPosition();
					return true;
				}
			}
		}

		// Search backwards in 4-byte chunks
		long backwardsOffset = offset - 1;
		if (backwardsOffset < 0)
		{
			return false;
		}
		fileReader.Seek(backwardsOffset);
		const int WINDOW_SIZE = 4;
		byte[] window = new byte[WINDOW_SIZE + 1];
		// The scan ends when a read returns fewer than five bytes.
		while (fileReader.Read(window, null) == window.Length)
		{
			for (int i = 1; i < window.Length; i++)
			{
				byte prevInWindow = window[i - 1];
				byte currInWindow = window[i];
				// In both cases possibleAt is the position just after the byte 120, since
				// window[i] lies at backwardsOffset + i. Example: backwardsOffset 995 with 120 at
				// window[2] and 114 at window[3] gives i = 3 and possibleAt 998.
				bool lookForwardOneByte = currInWindow == 120 && CharUtil.IsWhitespace(prevInWindow);
				if ((prevInWindow == 120 && currInWindow == 114) || lookForwardOneByte)
				{
					long possibleAt = backwardsOffset + i + (lookForwardOneByte ? 1 : 0);
					fileReader.Seek(possibleAt);
					if (CharUtil.MatchToken(fileReader, StringTable.plg(-909079720)))
					{
						correctedOffset = possibleAt;
						return true;
					}
				}
			}

			// The step back is one byte less than the window length of 5 bytes, so each pair of
			// adjacent windows shares a byte and a pair straddling their edge is still tested.
			backwardsOffset -= WINDOW_SIZE;
			if (backwardsOffset < 0)
			{
				break;
			}
			fileReader.Seek(backwardsOffset);
		}

		// Set the stream position back for the caller
		fileReader.Read(window, null);
		return false;
	}
}

/// <summary>
/// Bit set over a list of longs that uses 32 bits per entry: bit n lives in entry n &gt;&gt; 5 at
/// position n % 32, and the upper 32 bits of each long stay unused. Example: bit 70 is entry 2 with
/// mask 1 &lt;&lt; 6 = 64.
/// </summary>
internal sealed class LongBitSet : List<long>
{
	public LongBitSet()
	{
	}

	public LongBitSet(LongBitSet previousVector)
	{
	}

    /// <summary>
    /// Adds size zero entries, each worth 32 more clear bits.
    /// </summary>
    public void AppendZeros(int size)
    {
		for (int i = 0; i < size; i++)
		{
			Add(0L);
		}
	}

	/// <summary>
	/// A bit past the end of the list reads as clear rather than throwing.
	/// </summary>
	public bool TestBit(int inBit)
	{
        long l = 1L;
        int index = inBit >> 5;
		if (index >= Count)
		{
			return false;
		}

		long value = base[index];
        int bit = inBit % 32;
		l <<= bit;
		long num = value & l;
		return num != 0;
	}

    /// <summary>
    /// Grows the list with zero entries until it covers the bit, then ORs the bit in; setting a bit
    /// that is already set changes nothing.
    /// </summary>
    public void SetBit(int inBit)
	{
		int num = inBit >> 5;
		if (num >= Count)
		{
			while (Count < num + 1)
			{
				Add(0L);
			}
		}
		long value = base[num];
		int num2 = inBit % 32;
		long num3 = 1L << num2;
		base[num] = value | num3;
	}
}

/// <summary>
/// Mutable holder for three strings; the constructor stores them through the setters.
/// </summary>
internal sealed class NamedTriple
{
	private string primary;
	private string secondary;
	private string tertiary;

	public NamedTriple(string keyType, string keyObject, string keyPrimitive)
	{
		this.SetPrimary(keyType);
		this.SetSecondary(keyObject);
		this.SetTertiary(keyPrimitive);
	}

	public string GetPrimary() => primary;
	public void SetPrimary(string keyType) => primary = keyType;

	public string GetSecondary() => secondary;
	public void SetSecondary(string keyObject) => secondary = keyObject;

	public string GetTertiary() => tertiary;
	public void SetTertiary(string keyPrimitive) => tertiary = keyPrimitive;
}

internal sealed class BlockSlots
{
	public OwnedTreeNode PrimaryBlock;
	public OwnedTreeNode SecondaryBlock;

	public OwnedTreeNode TertiaryBlock;
	public int StartIndex;
	public int EndIndex;
}

/// <summary>
/// Reads the slk entry of the given dictionary, which must be an expression list of at least three
/// items, and keeps its first three integers. A null dictionary throws ArgumentNullException, and a
/// missing, non-list or short entry throws ItemException; items past the third are ignored.
/// </summary>
internal sealed class ExtentSet
{
	private readonly int first;
	private readonly int second;
	private readonly int third;
	private readonly int total;

	public ExtentSet(PdfDictionary vcgJoinStencil)
	{
		if (vcgJoinStencil == null)
		{
			throw new ArgumentNullException(StringTable.plg(-909080925));
		}

		Expression2 stencilSizeAttr;
		ExpressionList stencilSizeList;
		if (!vcgJoinStencil.TryGetValue3(PdfName.slk, out stencilSizeAttr) || (stencilSizeList = stencilSizeAttr as ExpressionList) == null)
		{
			throw new ItemException(string.Format(StringTable.plg(-909080938), stencilSizeAttr));
		}
		if (stencilSizeList.GetItem().Count < 3)
		{
			throw new ItemException(string.Format(StringTable.plg(-909080879), stencilSizeList));
		}
		this.first = ListExtensions.GetItemChecked(stencilSizeList, 0).GetInt();
		this.second = ListExtensions.GetItemChecked(stencilSizeList, 1).GetInt();
		this.third = ListExtensions.GetItemChecked(stencilSizeList, 2).GetInt();
		// The total is computed once here; for example, extents 2, 3 and 4 give 9.
		this.total = GetFirstExtent() + GetSecondExtent() + GetThirdExtent();
	}

	public int GetFirstExtent() => first;
	public int GetSecondExtent() => second;
	public int GetThirdExtent() => third;

	public int GetTotalExtent() => total;
}

/// <summary>
/// Integer wrapper whose constructor accepts only values of 1 or more, and One is a ready-made
/// instance. default(PositiveCount) bypasses the constructor and holds 0.
/// </summary>
internal readonly struct PositiveCount
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int value;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly PositiveCount One = new PositiveCount(1);

	public PositiveCount(int value)
	{
		if (value <= 0)
		{
			throw new ArgumentOutOfRangeException(StringTable.plg(-909070589) + value.ToString());
		}
		this.value = value;
	}

	public int GetValue() => value;

	/// <summary>
	/// Formats with the invariant culture, so the text does not depend on the current thread's
	/// culture.
	/// </summary>
	public override string ToString() => this.GetValue().ToString(CultureInfo.InvariantCulture);
}

/// <summary>
/// Attribute that may be applied several times to a method or parameter, carrying a label, a
/// priority and a description as plain settable properties.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true)]
internal sealed class MetadataAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string label;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int priority;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string description;

	public MetadataAttribute()
	{
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DebugHidden]
	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Priority
	{
		get
		{
			return priority;
		}
		set
		{
			priority = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DebugHidden]
	public string Description
	{
		get
		{
			return description;
		}
		set
		{
			description = value;
		}
	}
}
