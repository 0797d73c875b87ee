/*
 * Deserialize only creates an empty dictionary and delegates the walk to the base class's
 * ParseInto. ApplyCommand switches on the operator code, and code 12 is the CFF escape whose
 * second byte picks an extended entry. String entries are resolved through ReadString with the
 * supplied string list. Plain numbers come from the first operand, and offsets and counts go
 * through ReadInt. Unknown codes, escaped or not, are ignored, so unrecognised entries never stop
 * parsing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Parses a compact font top dictionary into a FontTopDictionary, one operator at a time with its collected
/// operands.
/// </summary>
internal sealed class RecordReplayer : DictionaryParser<FontTopDictionary, FontTopDictionary>
{
    public override FontTopDictionary Deserialize(FontDataReader reader, IReadOnlyList<string> strings)
    {
        FontTopDictionary result = new FontTopDictionary();
        ParseInto(result, reader, strings);
        return result;
    }

    protected override void ApplyCommand(FontTopDictionary target, List<Operand> operands, OperatorKey key, IReadOnlyList<string> strings)
    {
        // Entries that read operands[0] need at least one operand; an empty list makes the list
        // indexer throw.
        switch (key.GetCode())
        {
            case 0:
                target.SetVersion(ReadString(operands, strings));
                return;
            case 1:
                target.SetNotice(ReadString(operands, strings));
                return;
            case 2:
                target.SetFullName(ReadString(operands, strings));
                return;
            case 3:
                target.SetFamilyName(ReadString(operands, strings));
                return;
            case 4:
                target.SetWeight(ReadString(operands, strings));
                return;
            case 5:
                target.SetBoundingBox(ReadRectangle(operands));
                return;
            case 12:
                // Code 12 without a second byte cannot be identified, so it is rejected.
                if (!key.GetEscapedCode().HasValue)
                {
                    throw new InvalidOperationException(StringTable.GetString(873870854));
                }

                switch (key.GetEscapedCode().Value)
                {
                    case 0:
                        target.SetCopyright(ReadString(operands, strings));
                        return;
                    case 1:
                        // Only an operand exactly equal to 1 sets fixed pitch; 0, 2 or any other
                        // value gives false.
                        target.SetIsFixedPitch(operands[0].GetValue() == decimal.One);
                        return;
                    case 2:
                        target.SetItalicAngle(operands[0].GetValue());
                        return;
                    case 3:
                        target.SetUnderlinePosition(operands[0].GetValue());
                        return;
                    case 4:
                        target.SetUnderlineThickness(operands[0].GetValue());
                        return;
                    case 5:
                        target.SetPaintType(operands[0].GetValue());
                        return;
                    case 6:
                        // The integer read is cast straight to TokenKind without a range check.
                        target.SetCharstringType((TokenKind)ReadInt(operands, 2));
                        return;
                    case 7:
                        decimal[] matrix = ReadNumbers(operands);
                        // Only 4 or 6 numbers are accepted; the common 0.001 0 0 0.001 0 0 has
                        // six. Casting the array to object makes it a single format argument
                        // instead of spreading it as params.
                        if (matrix.Length == 4 || matrix.Length == 6)
                        {
                            target.SetFontMatrix(TransformMatrix.FromValues(matrix));
                            return;
                        }

                        throw new InvalidOperationException(string.Format(StringTable.GetString(873870940), (object)matrix));
                    case 8:
                        target.SetStrokeWidth(operands[0].GetValue());
                        return;
                    case 20:
                        target.SetSyntheticBase(ReadInt(operands, 0));
                        return;
                    case 21:
                        target.SetPostScript(ReadString(operands, strings));
                        return;
                    case 22:
                        target.SetBaseFontName(ReadString(operands, strings));
                        return;
                    case 23:
                        target.SetBaseFontBlend(ReadDeltas(operands));
                        return;
                    case 30:
                        // ROS holds registry, ordering and supplement in that order. Removing the
                        // first operand after each string read moves the next value to the front.
                        string registry = ReadString(operands, strings);
                        operands.RemoveAt(0);
                        string ordering = ReadString(operands, strings);
                        operands.RemoveAt(0);
                        int supplement = ReadInt(operands, 0);
                        CidInfo cidInfo = target.GetCidInfo();
                        RangeSource range = new RangeSource();
                        range.SetRegistry(registry);
                        range.SetOrdering(ordering);
                        range.SetSupplement(supplement);
                        cidInfo.SetRos(range);
                        // Seeing ROS marks the font as CID-keyed.
                        target.SetIsCid(true);
                        return;
                    case 31:
                        target.GetCidInfo().SetCidFontVersion(ReadInt(operands, 0));
                        return;
                    case 32:
                        target.GetCidInfo().SetCidFontRevision(ReadInt(operands, 0));
                        return;
                    case 33:
                        target.GetCidInfo().SetCidFontType(ReadInt(operands, 0));
                        return;
                    case 34:
                        target.GetCidInfo().SetCidCount(ReadInt(operands, 0));
                        return;
                    case 35:
                        target.GetCidInfo().SetUidBase(ReadInt(operands, 0));
                        return;
                    case 36:
                        target.GetCidInfo().SetFdArrayOffset(ReadInt(operands, 0));
                        return;
                    case 37:
                        target.GetCidInfo().SetFdSelectOffset(ReadInt(operands, 0));
                        return;
                    case 38:
                        target.GetCidInfo().SetFontName(ReadString(operands, strings));
                        return;
                    default:
                        return;
                }
            case 13:
                // UniqueID tolerates a missing operand by storing zero, unlike the other
                // single-number entries.
                target.SetUniqueId(operands.Count > 0 ? operands[0].GetValue() : decimal.Zero);
                return;
            case 14:
                // XUID keeps every operand as an array of numbers.
                target.SetXuid(ReadNumbers(operands));
                return;
            case 15:
                target.SetCharsetOffset(ReadInt(operands, 0));
                return;
            case 16:
                target.SetEncodingOffset(ReadInt(operands, 0));
                return;
            case 17:
                target.SetCharStringsOffset(ReadInt(operands, 0));
                return;
            case 18:
                // Private takes size then offset, consumed from the front as with ROS.
                int privateSize = ReadInt(operands, 0);
                operands.RemoveAt(0);
                int privateOffset = ReadInt(operands, 0);
                target.SetPrivate(new FontTopDictionary.PrivateRange(privateSize, privateOffset));
                return;
            // Unhandled codes fall through here and leave the dictionary unchanged.
            default:
                return;
        }
    }
}
