/*
 * Base for processors that read one column of archived data. The static factory looks up the
 * archive node named by the first attribute's description and returns the concrete processor that
 * matches the node's kind. For interval kinds, the unsigned storage type widens with the bit count
 * derived from the value range. Ranged and scalar nodes each map to a single processor type.
 * Subclasses then bind inputs, report work size, read blocks, execute and write diagnostics
 * through the abstract members.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal abstract class ColumnSource
{
    /// <summary>
    /// Set once by the constructor and returned unchanged by GetBitWidth.
    /// </summary>
    protected uint bitWidth;

    public abstract void BindInputs(List<BufferAttribute> attributes);
    public abstract ulong GetWorkSize();
    public abstract ulong ReadBlock(byte[] buffer, ulong length);
    public abstract void Execute();
    public abstract void WriteDiagnostics(int indent, TextWriter writer);

    public ColumnSource(uint width)
    {
        bitWidth = width;
    }

    public uint GetBitWidth()
    {
        return bitWidth;
    }

    /// <summary>
    /// Only attributes[0] is consulted, so the list must hold at least one entry. Every processor
    /// created here receives the context's data offset as its base. Any node kind other than the
    /// four handled throws a plain Exception.
    /// </summary>
    public static ColumnSource CreateProcessor(uint width, SourceContext context, List<BufferAttribute> attributes, string name)
    {
        ArchiveNode root = context.GetPrototype();
        ScaledRange scaledRange;
        ulong baseOffset;
        IntervalValue interval;
        ArchiveNode node;
        uint intervalBits, scaledBits;
        string description = attributes[0].GetDescription();
        node = root.ResolveChild(description);
        baseOffset = (ulong)context.GetDataOffset();
        ValueKind kind = node.GetKind();
        switch (kind)
        {
        case ValueKind.Interval:
            interval = node as IntervalValue;
            // The FloorLog2 result for the minimum and maximum selects the storage: 0 gives a
            // StubEntity, up to 8 a byte, up to 16 a ushort, up to 32 a uint, and anything larger
            // a ulong. For example, a result of 12 selects SampleUnpacker<ushort>. Plain intervals
            // pass the flag false with scale 1 and offset 0.
            intervalBits = node.GetArchive().FloorLog2(interval.GetMinimum(), interval.GetMaximum());
            if (intervalBits == 0)
            {
                return new StubEntity(false, width, attributes[0], interval.GetMinimum(), 1d, 0d, baseOffset);
            }
            if (intervalBits <= 8)
            {
                return new SampleUnpacker<byte>(false, width, attributes[0], interval.GetMinimum(), interval.GetMaximum(), 1d, 0d, baseOffset, StringResources.GetString(922957945));
            }
            if (intervalBits <= 16)
            {
                return new SampleUnpacker<ushort>(false, width, attributes[0], interval.GetMinimum(), interval.GetMaximum(), 1d, 0d, baseOffset, StringResources.GetString(922957933));
            }
            if (intervalBits <= 32)
            {
                return new SampleUnpacker<uint>(false, width, attributes[0], interval.GetMinimum(), interval.GetMaximum(), 1d, 0d, baseOffset, StringResources.GetString(922957920));
            }
            return new SampleUnpacker<ulong>(false, width, attributes[0], interval.GetMinimum(), interval.GetMaximum(), 1d, 0d, baseOffset, StringResources.GetString(922957907));
        case ValueKind.ScaledInterval:
            scaledRange = node as ScaledRange;
            scaledBits = node.GetArchive().FloorLog2(scaledRange.GetMinIndex(), scaledRange.GetMaxIndex());
            // Scaled ranges use the same thresholds but pass the flag true along with the range's
            // own scale and offset.
            if (scaledBits == 0)
            {
                return new StubEntity(true, width, attributes[0], scaledRange.GetMinIndex(), scaledRange.GetScale(), scaledRange.GetOffset(), baseOffset);
            }
            if (scaledBits <= 8)
            {
                return new SampleUnpacker<byte>(true, width, attributes[0], scaledRange.GetMinIndex(), scaledRange.GetMaxIndex(), scaledRange.GetScale(), scaledRange.GetOffset(), baseOffset, StringResources.GetString(922957945));
            }
            if (scaledBits <= 16)
            {
                return new SampleUnpacker<ushort>(true, width, attributes[0], scaledRange.GetMinIndex(), scaledRange.GetMaxIndex(), scaledRange.GetScale(), scaledRange.GetOffset(), baseOffset, StringResources.GetString(922957933));
            }
            if (scaledBits <= 32)
            {
                return new SampleUnpacker<uint>(true, width, attributes[0], scaledRange.GetMinIndex(), scaledRange.GetMaxIndex(), scaledRange.GetScale(), scaledRange.GetOffset(), baseOffset, StringResources.GetString(922957920));
            }
            return new SampleUnpacker<ulong>(true, width, attributes[0], scaledRange.GetMinIndex(), scaledRange.GetMaxIndex(), scaledRange.GetScale(), scaledRange.GetOffset(), baseOffset, StringResources.GetString(922957907));
        case ValueKind.Ranged:
            RangedOperand operand = node as RangedOperand;
            return new SampleReader(width, attributes[0], operand.ReadClampMode(), baseOffset);
        case ValueKind.Scalar:
            return new LengthPrefixedStringBlock(width, attributes[0], baseOffset);
        default:
            throw new Exception();
        }
    }
}
