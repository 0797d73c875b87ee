/*
 * TryAccumulate scans paired entries of two Bounds2 objects, keeps the smallest signed weighted
 * value in MAX and, depending on each entry's sign, passes context rows to ContourOps calls that
 * write into TMP; it succeeds only when that minimum is positive and finite. ModelBase holds
 * shared inputs for a one-parameter objective. Objective(u) builds a point from Start and u,
 * refreshes Data from Basis and the context, and returns minus half the log of a product, or a
 * large penalty when a value is too small. ProjectedModel overrides Objective.
 */
using System;

internal sealed class ScoreHelper
{
    public bool TryAccumulate(Context2 solid, Bounds2 edgeDerivs, Bounds2 solidDerivs, double Gram, double[] TMP, ref double MAX)
    {
        double num;
        double num4;
        uint num3;
        uint num7;
        uint num8;
        uint item = solidDerivs.__n3db1bf75c6db1c774521b348();
        num8 = solidDerivs.zuw();
        num7 = edgeDerivs.zuw();
        // TMP is filled with 0.0 and MAX starts at double.MaxValue so the first smaller value
        // replaces it.
        ArrayCopier.aavi(0.0, TMP);
        MAX = double.MaxValue;
        for (num3 = 0; num3 < item; num3++)
        {
            num = solidDerivs.zvd(num8);
            double num6 = edgeDerivs.zvd(num7);
            // num squared times num6, sign-flipped when num is negative; e.g. num = -2 and num6 =
            // 3 give 12, then -12.
            num4 = (num * num) * num6;
            if (num < 0.0)
            {
                num4 = -num4;
            }
            if (num4 < MAX)
            {
                MAX = num4;
            }
            // Positive entries use the call scaled by 1/num only while MAX is positive; other
            // entries use the second call only when their value equals the current minimum.
            if ((num > 0.0) && (MAX > 0.0))
            {
                ContourOps.lle(1.0 / num, solid.aenl(num3), solid, 0, TMP);
            }
            else if ((num <= 0.0) && (num4 == MAX))
            {
                ContourOps.lll(solid.aenl(num3), solid, 0, TMP);
            }
            num8++;
            num7++;
        }
        // False when there were no entries (MAX still MaxValue) or when the minimum is zero or
        // negative.
        return ((MAX > 0.0) && (MAX < double.MaxValue));
    }

    internal class ModelBase
    {
        public readonly Context2 Context;
        public readonly Bounds2 Weights;
        public readonly Bounds2 Basis;
        public Bounds2 Data;
        public readonly double Scale;
        public readonly double[] Start;
        public double[] Buffer = new double[3];

        /// <summary>
        /// Lets subclasses skip the shared inputs; the readonly fields then keep their defaults.
        /// </summary>
        protected ModelBase()
        {
            
        }

        public ModelBase(Context2 solid, Bounds2 edge1Der, Bounds2 edge2Der, Bounds2 crossDer, double gramian, double[] sumSqU2V2, double[] TMP)
        {
            this.Context = solid;
            this.Weights = edge1Der;
            this.Basis = edge2Der;
            this.Data = crossDer;
            this.Scale = gramian;
            this.Start = sumSqU2V2;
            this.Buffer = TMP;
        }

        public virtual double Objective(double u)
        {
            double num4;
            uint num;
            uint num2;
            double num5;
            double num6;
            uint num3;
            double[] Px = BufferPool.adim(0, this.Buffer);
            double num8 = 1.0;
            uint item = this.Data.__n3db1bf75c6db1c774521b348();
            num2 = this.Data.zuw();
            num = this.Weights.zuw();
            // Smallest normal double, used as the cut-off for values too small to use.
            double num9 = 2.2250738585072014E-308;
            ContourOps.lma(u, 0, this.Start, 0, Px);
            ContourOps.lln(this.Basis, this.Data);
            Integrator2.myd(this.Context, Px, this.Data, 1);
            num5 = ArrayCopier.aawh(this.Data);
            if (num5 > num9)
            {
                for (num3 = 0; num3 < item; num3++)
                {
                    num4 = this.Data.zvd(num2);
                    num6 = this.Weights.zvd(num);
                    // Multiplies Data[i] squared times Weights[i] times Scale over all entries;
                    // e.g. Data 2 and 1 with weights 1 and Scale 1 give 4, so the result is -0.5
                    // ln 4, about -0.693.
                    num8 *= (num4 * this.Data.zvd(num2)) * (num6 * this.Scale);
                    num2++;
                    num++;
                }
            }
            if ((num5 > num9) && (num8 > num9))
            {
                num8 = -0.5 * Math.Log(num8);
            }
            else
            {
                // The penalty grows with the magnitude of num5; num5 = 0 gives 1e12.
                num8 = (1.0 + Math.Abs(num5)) * 1E+12;
            }
            return num8;
        }
    }
}
