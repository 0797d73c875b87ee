/*
 * Gathers quality statistics over the three-cornered cells of a ContourData. It tracks edge
 * lengths, twice-area, an altitude measure, an aspect measure, and the smallest and largest angle.
 * It also fills three 60-bin histograms of 3 degrees each: one for all corners, one for each
 * cell's smallest corner and one for each cell's largest corner. Angles are handled as squared
 * cosines plus the sign of a dot product, and the extremes become degrees, lengths or areas only
 * after the loop. ComputeTriangleAngles applies the same squared-cosine test to one three-point
 * cell and writes its results into the caller's array.
 */
using System;

internal sealed class TriangleStatistics
{
    private double minEdge;
    private double maxEdge;
    private double minRatio;
    private double maxRatio;
    private double minArea;
    private double maxArea;
    private double maxAngleCos;
    private double minAngleCos;
    private int[] angleBins;
    private int[] maxAngleBins;
    private int[] minAngleBins;

    public TriangleStatistics(){}

    public static long TrackedCount1 = 0L;
    public static long TrackedCount2 = 0L;
    public static long TrackedCount3 = 0L;
    public static long TrackedCount4 = 0L;
    public static long TrackedCount5 = 0L;
    public static long TrackedCount6 = 0L;
    public static long TrackedCount7 = 0L;
    public static long TrackedCount8 = 0L;
    public static long TrackedCount9 = 0L;

    private static readonly int[] NextIndex = new int[3] { 1, 2, 0 };
    private static readonly int[] PreviousIndex = new int[3] { 2, 0, 1 };

    public double GetMinCosSq() { return this.minEdge; }

    public double GetMaxCosSq() { return this.maxEdge; }

    public double GetMinRatio() { return this.minRatio; }

    public double GetMaxRatio() { return this.maxRatio; }

    public double GetMinArea() { return this.minArea; }

    public double GetMaxArea() { return this.maxArea; }

    public double GetMaxAngleCos() { return this.maxAngleCos; }

    public double GetMinAngleCos() { return this.minAngleCos; }

    public int[] GetAngleBins() { return this.angleBins; }

    public int[] GetMaxAngleBins() { return this.maxAngleBins; }

    public int[] GetMinAngleBins() { return this.minAngleBins; }

    public void ComputeQualityStats(ContourData m, int edgeangle)
    {
        int i;
        PlanePoint[] mloop = new PlanePoint[3];

        // The argument is overwritten, so every run uses 60 bins; idealangle then holds 29
        // thresholds, and anglestep is 3 degrees.
        edgeangle = 60;

        double e;
        int bin;
        int next, prev;

        double[] idealangle = new double[edgeangle / 2 - 1];
        double anglestep = Math.PI / edgeangle;
        double radtodeg = 57.29577951308232;

        double[] l2 = new double[3];
        double[] x = new double[3];
        double[] y = new double[3];

        this.angleBins = new int[edgeangle];
        this.maxAngleBins = new int[edgeangle];
        this.minAngleBins = new int[edgeangle];

        // populate the list of ideal angles
        for(i = 0; i < (edgeangle / 2) - 1; i++)
        {
            // Thresholds are the squared cosines of 3, 6, … 87 degrees and fall as i grows;
            // idealangle[0] is cos² 3°, about 0.9973.
            idealangle[i] = Math.Cos(anglestep * (i + 1));
            idealangle[i] *= idealangle[i];
        }

        for(i = 0; i < edgeangle; i++){ this.angleBins[i] = 0;}    // initialize the histogram

        // (width + height)² of the bounds exceeds any squared edge, twice-area or squared altitude
        // inside them, so it is a safe starting value for every minimum.
        this.minRatio = m.Bounds.GetWidth() + m.Bounds.GetHeight();
        this.minRatio *= this.minRatio;
        this.maxRatio = 0;
        this.minEdge = this.minRatio;
        this.maxEdge = 0;
        this.minArea = this.minRatio;
        this.maxArea = 0;
        this.maxAngleCos = 0;
        this.minAngleCos = 2.0;

        bool firstAcute = true;
        bool noAcute = true;
        double triangleCos = 1.0;

        double maxl2, area2, ratio, aspect, dot, triangleMaxCos;

        foreach(GraphNode2 loop in m.Cells)
        {
            triangleMaxCos = 0;
            triangleCos = 1.0;

            mloop[0] = loop.elements[0];
            mloop[1] = loop.elements[1];
            mloop[2] = loop.elements[2];

            maxl2 = 0;
            for(i = 0; i < 3; i++)
            {
                next = NextIndex[i];
                prev = PreviousIndex[i];
                x[i] = mloop[next].X - mloop[prev].X;
                y[i] = mloop[next].Y - mloop[prev].Y;
                l2[i] = x[i] * x[i] + y[i] * y[i];
                if(l2[i] > maxl2) maxl2 = l2[i];

                if(l2[i] > this.maxEdge)
                    this.maxEdge = l2[i];

                if(l2[i] < this.minEdge)
                    this.minEdge = l2[i];
            }

            // This cross-product magnitude is twice the triangle's area; it is halved after the
            // loop.
            area2 = Math.Abs((mloop[2].X - mloop[0].X) * (mloop[1].Y - mloop[0].Y) - (mloop[1].X - mloop[0].X) * (mloop[2].Y - mloop[0].Y));

            // determine area statistics
            if(area2 < this.minArea)
                this.minArea = area2;

            if(area2 > this.maxArea)
                this.maxArea = area2;

            // area2 divided by the longest edge is the altitude to that edge, so ratio is that
            // altitude squared. A degenerate cell gives 0 here and an infinite or NaN aspect
            // below.
            ratio = area2 * area2 / maxl2;

            if(ratio < this.minRatio)
                this.minRatio = ratio;

            // Longest edge squared over its altitude squared; both ratio figures get a square root
            // at the end.
            aspect = maxl2 / ratio;
            if(aspect > this.maxRatio)
                this.maxRatio = aspect;

            for(i = 0; i < 3; i++)
            {
                next = NextIndex[i];
                prev = PreviousIndex[i];
                // x[next] and x[prev] are the edges meeting at corner i, one pointing into it and
                // one away, so dot ≤ 0 means the corner is at most 90 degrees. e is that corner's
                // squared cosine.
                dot = x[next] * x[prev] + y[next] * y[prev];
                e = dot * dot / (l2[next] * l2[prev]);

                // Finds the smallest k with e above idealangle[k], or 29 if there is none. A 10°
                // corner has e ≈ 0.9698, which is above cos² 12° but not cos² 9°, so bin is 3,
                // covering 9 to 12 degrees.
                bin = edgeangle / 2 - 1;
                for(int k = bin - 1; k >= 0; k--)
                {
                    if (e > idealangle[k])
                        bin = k;
                }

                // Non-obtuse corners are binned from the low end. maxAngleCos keeps the largest e,
                // which is the smallest angle seen. Until an obtuse corner appears, minAngleCos
                // keeps the smallest e, which is the widest acute angle.
                if(dot <= 0)
                {
                    this.angleBins[bin]++;

                    if(e > this.maxAngleCos)
                        this.maxAngleCos = e;

                    if(firstAcute && e < this.minAngleCos)
                        this.minAngleCos = e;

                    if(e > triangleMaxCos)
                        triangleMaxCos = e;

                    if(noAcute && e < triangleCos)
                        triangleCos = e;
                }
                else
                {
                    // An obtuse corner has the same e as its supplement, so the bin is mirrored: a
                    // 170° corner shares e with 10° and lands in bin 56, covering 168 to 171
                    // degrees.
                    this.angleBins[edgeangle - bin - 1]++;

                    // The first obtuse corner replaces minAngleCos outright and clears firstAcute.
                    // After that, minAngleCos keeps the largest e among obtuse corners, which is
                    // the widest angle.
                    if(firstAcute || e > this.minAngleCos)
                    { this.minAngleCos = e; firstAcute = false; }

                    if(noAcute || e > triangleCos)
                    { triangleCos = e; noAcute = false; }
                }
            }

            // triangleMaxCos is the squared cosine of this cell's smallest corner, binned from the
            // low end.
            bin = edgeangle / 2 - 1;
            for(int k = bin - 1; k >= 0; k--)
            {
                if(triangleMaxCos > idealangle[k])
                    bin = k;
            }

            this.maxAngleBins[bin]++;

            bin = edgeangle / 2 - 1;
            for(int k = bin - 1; k >= 0; k--)
            {
                if(triangleCos > idealangle[k])
                    bin = k;
            }

            // triangleCos describes this cell's widest corner and is mirrored into the upper half
            // when that corner is obtuse.
            if(noAcute){ this.minAngleBins[bin]++;}
            else{ this.minAngleBins[edgeangle - bin - 1]++;}

            // Only noAcute needs resetting here: triangleMaxCos and triangleCos are reset at the
            // top of the loop, while firstAcute carries across cells.
            noAcute = true;    // reuse the variable
        }

        // re-assign since we were using squared lengths
        this.minEdge = Math.Sqrt(this.minEdge);
        this.maxEdge = Math.Sqrt(this.maxEdge);

        // The square roots give the shortest altitude to a longest edge and the largest ratio of
        // longest edge to its altitude.
        this.minRatio = Math.Sqrt(this.minRatio);
        this.maxRatio = Math.Sqrt(this.maxRatio);

        this.minArea *= 0.5;
        this.maxArea *= 0.5;

        // maxAngleCos becomes the smallest angle in degrees, and an e of 1 means a zero angle.
        // With no cells it stays 0 and becomes 90.
        if(this.maxAngleCos >= 1) this.maxAngleCos = 0;
        else{ this.maxAngleCos = radtodeg * Math.Acos(Math.Sqrt(this.maxAngleCos));}

        // minAngleCos becomes the largest angle. It is read directly when no corner was obtuse,
        // and otherwise as 180 minus the acute angle with that squared cosine. With no cells, the
        // starting 2.0 gives 180.
        if(this.minAngleCos >= 1){ this.minAngleCos = 180;}
        else if(firstAcute)
        {
            this.minAngleCos = radtodeg * Math.Acos(Math.Sqrt(this.minAngleCos));
        }
        else{ this.minAngleCos = 180 - radtodeg * Math.Acos(Math.Sqrt(this.minAngleCos));}
    }

    /// <summary>
    /// values needs at least six entries. Slots 0 to 2 first get the corner dot products and slots
    /// 3 to 5 their squared cosines; then slots 0 to 2 are overwritten with the results.
    /// </summary>
    public static void ComputeTriangleAngles(IIndexedValues bm, double[] values)
    {
        double cosSq, mina, dot;
        int i;

        TaggedPlanePoint a, b, c;

        double dxA, dyA, dxB, dyB, dxC, dyC;
        bool noAcute;

        double minala = 0;
        mina = 1;

        a = bm.GetPoint(0);
        b = bm.GetPoint(1);
        c = bm.GetPoint(2);

        dxA = b.X - c.X;
        dyA = b.Y - c.Y;
        double lenA = dxA * dxA + dyA * dyA;

        dxB = c.X - a.X;
        dyB = c.Y - a.Y;
        double lenB = dxB * dxB + dyB * dyB;

        dxC = a.X - b.X;
        dyC = a.Y - b.Y;
        double lenC = dxC * dxC + dyC * dyC;

        // (c − a)·(a − b) is negative when corner a is acute, matching the sign rule in
        // ComputeQualityStats; the same holds for b and c.
        values[0] = dot = dxB * dxC + dyB * dyC;
        double dotA = dot;

        values[1] = dot = dxC * dxA + dyC * dyA;
        double dotB = dot;

        values[2] = dot = dxA * dxB + dyA * dyB;
        double dotC = dot;

        values[3] = (dotA * dotA) / (lenB * lenC);
        values[4] = (dotB * dotB) / (lenC * lenA);
        values[5] = (dotC * dotC) / (lenA * lenB);

        noAcute = true;

        // minala ends as the largest squared cosine among non-obtuse corners, which is the
        // smallest angle. mina tracks the widest corner the same way ComputeQualityStats tracks
        // minAngleCos.
        for(i = 0; i < 3; i++)
        {
            double e = values[i];
            cosSq = values[3 + i];

            if(e <= 0)
            {
                if(cosSq > minala)
                    minala = cosSq;

                if(noAcute && cosSq < mina)
                    mina = cosSq;
            }
            else if(noAcute || cosSq > mina)
                { mina = cosSq; noAcute = false; }
        }

        values[0] = minala;
        values[1] = mina;
        // 1 means no corner was obtuse and mina is read directly; -1 means mina belongs to an
        // obtuse corner. An equilateral cell gives 0.25, 0.25 and 1.
        values[2] = noAcute ? 1 : -1;
    }
}
