/*
 * Precomputes 257-entry cosine and sine tables for a tilt and a turn angle and looks them up by
 * scaled integer indices. The turn angle rises linearly from 0 to 0.615479709 rad across the
 * entries. The tilt angle is asin(tan(...)) of that range taken in reverse, so entry 256 has tilt
 * 0 (cos 1, sin 0).
 */
using System;

internal sealed class TrigTable
{
    private double[] cosTilt;
    private double[] sinTilt;
    private double[] cosTurn;
    private double[] sinTurn;

    public TrigTable()
    {
        int length = 0x100;
        this.cosTilt = new double[length + 1];
        this.sinTilt = new double[length + 1];
        this.cosTurn = new double[length + 1];
        this.sinTurn = new double[length + 1];
        double num4 = 0.615479709;
        for (int i = 0; i <= length; i++)
        {
            double num2 = Math.Asin(Math.Tan((num4 * (length - i)) / length));
            double num3 = num4 * ((double) i / length);
            this.cosTilt[i] = Math.Cos(num2);
            this.sinTilt[i] = Math.Sin(num2);
            this.cosTurn[i] = Math.Cos(num3);
            this.sinTurn[i] = Math.Sin(num3);
        }
    }

    public Bounds GetRotation(long a, long b, long c)
    {
        // a and b are shifted left by 8 - c into the 0..256 table range; c 6 and a 3 give index
        // 12, and results above 256 fall outside the tables.
        long num = 8L - c;
        long index = ((int) a << (int) num) & 0xffffffffL;
        long num3 = ((int) b << (int) num) & 0xffffffffL;
        return new Bounds(this.cosTilt[(int) index], this.sinTilt[(int) index], this.cosTurn[(int) num3], this.sinTurn[(int) num3]);
    }
}
