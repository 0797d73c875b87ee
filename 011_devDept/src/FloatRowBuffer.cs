/*
 * Sets up per-row storage for a DataBlock2. The constructor checks the block's axis modes, resets
 * its X, Y and Z bounds to the widest float range, and switches any X or Y mode that is not Fixed
 * to Automatic. It then allocates only the arrays whose Has flag on block.Effect is set, each
 * sized block.Timestamp, so unrequested arrays stay null. The parameterless constructor allocates
 * nothing and leaves initialized false.
 */
using System;

internal sealed class FloatRowBuffer
{
    public float[] Values;
    public float[] Minimums;
    public float[] Maximums;
    public byte[] Flags8;
    public double[] DoubleData;
    public byte[] Bytes2;
    public ushort[] Shorts1;
    public byte[] Bytes3;
    public ushort[] Shorts2;
    public ushort[] Shorts3;
    public float[] FloatsA;
    public float[] FloatsB;
    public float[] FloatsC;
    public byte[] BytesD;
    public int[] IntsA;
    public int[] IntsB;
    public byte[] BytesE;
    public byte[] BytesF;
    public double[] DoublesB;
    public byte[] BytesG;
    public float[] FloatsD;
    public float[] FloatsE;
    public float[] FloatsF;

    private readonly bool initialized;

    public FloatRowBuffer()
    {
    }

    public FloatRowBuffer(DataBlock2 block)
    {
        initialized = true;
        // Runs before the mode rewrite below; otherwise a None mode would be turned into Automatic
        // and never rejected.
        ValidateHeader(block);
        // 3.4028234663852886E+38 is float.MaxValue, so the bounds start open on every axis; the Z
        // mode is left as it is.
        block.Effect.SetMinimumX(-3.4028234663852886E+38);
        block.Effect.SetMaximumX(3.4028234663852886E+38);
        block.Effect.SetMinimumY(-3.4028234663852886E+38);
        block.Effect.SetMaximumY(3.4028234663852886E+38);
        block.Effect.SetMinimumZ(-3.4028234663852886E+38);
        block.Effect.SetMaximumZ(3.4028234663852886E+38);
        if (block.Effect.GetModeX() != FrameKind.Fixed)
        {
            block.Effect.SetModeX(FrameKind.Automatic);
        }
        if (block.Effect.GetModeY() != FrameKind.Fixed)
        {
            block.Effect.SetModeY(FrameKind.Automatic);
        }
        long count = block.Timestamp;
        // Values, Minimums, Maximums, FloatsD, FloatsE and FloatsF share one rule: with a count of
        // 0 they get a single entry holding a fixed value instead of an empty array. Every other
        // array is simply empty when count is 0.
        if (block.Effect.HasValues())
        {
            Values = new float[count];
            if (count == 0L)
            {
                // This replaces the zero-length array made just above, so these six arrays always
                // have at least one element.
                Values = new float[count + 1L];
                Values[0] = -4.2201683e+37f;
            }
        }
        if (block.Effect.HasMinimums())
        {
            Minimums = new float[count];
            if (count == 0L)
            {
                Minimums = new float[count + 1L];
                Minimums[0] = -4.2201683e+37f;
            }
        }
        if (block.Effect.HasMaximums())
        {
            Maximums = new float[count];
            if (count == 0L)
            {
                Maximums = new float[count + 1L];
                Maximums[0] = -4.2201683e+37f;
            }
        }
        if (block.Effect.HasFlags8())
        {
            Flags8 = new byte[count];
        }
        if (block.Effect.HasDoubleData())
        {
            DoubleData = new double[count];
        }
        if (block.Effect.HasBytes2())
        {
            Bytes2 = new byte[count];
        }
        if (block.Effect.HasShorts1())
        {
            Shorts1 = new ushort[count];
        }
        if (block.Effect.HasShorts2())
        {
            Shorts2 = new ushort[count];
        }
        if (block.Effect.HasShorts3())
        {
            Shorts3 = new ushort[count];
        }
        if (block.Effect.HasBytes3())
        {
            Bytes3 = new byte[count];
        }
        if (block.Effect.HasFloatsA())
        {
            FloatsA = new float[count];
        }
        if (block.Effect.HasFloatsB())
        {
            FloatsB = new float[count];
        }
        if (block.Effect.HasFloatsC())
        {
            FloatsC = new float[count];
        }
        if (block.Effect.HasBytesD())
        {
            BytesD = new byte[count];
        }
        if (block.Effect.HasIntsA())
        {
            IntsA = new int[count];
        }
        if (block.Effect.HasIntsB())
        {
            IntsB = new int[count];
        }
        if (block.Effect.HasBytesE())
        {
            BytesE = new byte[count];
        }
        if (block.Effect.HasBytesF())
        {
            BytesF = new byte[count];
        }
        if (block.Effect.HasDoublesB())
        {
            DoublesB = new double[count];
        }
        if (block.Effect.HasBytesG())
        {
            BytesG = new byte[count];
        }
        if (block.Effect.HasFloatsD())
        {
            FloatsD = new float[count];
            if (count == 0L)
            {
                FloatsD = new float[count + 1L];
                FloatsD[0] = -4.2201683e+37f;
            }
        }
        if (block.Effect.HasFloatsE())
        {
            FloatsE = new float[count];
            if (count == 0L)
            {
                FloatsE = new float[count + 1L];
                FloatsE[0] = -4.2201683e+37f;
            }
        }
        if (block.Effect.HasFloatsF())
        {
            FloatsF = new float[count];
            if (count == 0L)
            {
                FloatsF = new float[count + 1L];
                FloatsF[0] = -4.2201683e+37f;
            }
        }
    }

    public void ValidateHeader(DataBlock2 block)
    {
        // Throws a plain Exception with no message when either the X or the Y mode is None; the Z
        // mode is not checked.
        if (block.Effect.GetModeX() == FrameKind.None)
        {
            throw new Exception();
        }
        if (block.Effect.GetModeY() == FrameKind.None)
        {
            throw new Exception();
        }
    }
}
