/*
 * Describes a cone that widens from its tip to radius Tolerance2, half of MinBound, at height
 * Clearance above the tip, so tan(Angle) = Tolerance2 / Clearance. ComputeFacetHit offers a tip
 * candidate and a rim candidate per triangle to the tracked point. DrawFace and CheckShaft find
 * contacts with the edges of a SegmentSet and pass them to the Boundary through TestConeBase and
 * TestConeEdge. GetHeightOffset and GetEdgeHalfWidth convert between radius and height on the same
 * cone.
 */
using System;
using devDept.Eyeshot;

internal sealed class ConeSurface : TriangleHitTester
{
    protected double Angle;

    public ConeSurface()
    {
    }

    /// <summary>
    /// For caliber 10 and angle π/4 (tan = 1): Tolerance2 = 5, Clearance = 5, Radius3 = 15 with the
    /// default a, Slope = 5 and Span = 5.25.
    /// </summary>
    public ConeSurface(double caliber, double angle, double a = 10)
    {
        MinBound = caliber;
        Tolerance2 = MinBound / 2;
        Angle = angle;
        Radius3 = Tolerance2 / Math.Tan(Angle) + a;
        Clearance = Tolerance2 / Math.Tan(Angle);
        Slope = Tolerance2;
        Intercept = 0;
        Span = Tolerance2 + Tolerance2 / 20;
    }

    /// <summary>
    /// The variant keeps Angle and widens the caliber by 2·a, so a = 1 turns caliber 10 into 12.
    /// </summary>
    public override TriangleHitTester CreateVariant(double a)
    {
        return new PlateGeometry(2 * a, MinBound + 2 * a, Angle);
    }

    public override bool ComputeFacetHit(TrackedPoint p, Triangle2 s)
    {
        Coord3 np = s.GetAbsoluteNormal();
        ColoredPoint3D ip, ip2;
        bool result = false;
        if (NumericHelpers.IsNearZero(np.Z))
        {
            return false;
        }

        if (NumericHelpers.IsNearZero(np.X) && NumericHelpers.IsNearZero(np.Y))
        {
            // horizontal face: only the tip can touch it
            ip = new ColoredPoint3D(p.X, p.Y, s.Vertices[0].Z, TopologyKind.FACET_TIP);
            return p.TryUpdateFromCandidate(ip.Z, ip, s);
        }

        // With Ax + By + Cz + D = 0 through the first vertex, z = (−D − Ax − By) / C gives the
        // face height under any XY; the vertical-face check above keeps C away from zero.
        double A = np.X;
        double B = np.Y;
        double C = np.Z;
        double D = -np.Dot(s.Vertices[0]);
        np.Normalize2D();
        // ip lies Tolerance2 from p against the normal's horizontal direction; its face height
        // minus Clearance is the rim candidate, because the rim sits Clearance above the tip,
        // while ip2 below is the face point straight under p for the tip.
        ip = new ColoredPoint3D(p - Tolerance2 * np);
        ip.Z = 1 / C * (-D - A * ip.X - B * ip.Y);

        double ip_z = ip.Z - Clearance;
        ip.Style = TopologyKind.FACET_CYL;
        ip2 = new ColoredPoint3D(p.X, p.Y, 0);
        ip2.Z = 1 / C * (-D - A * ip2.X - B * ip2.Y);

        double ip2_z = ip2.Z;
        ip2.Style = TopologyKind.FACET_TIP;

        // The tip candidate is tried first, then the rim candidate is always tried as well.
        result |= p.TryUpdateFromCandidate(ip2_z, ip2, s);
        result |= p.TryUpdateFromCandidate(ip_z, ip, s);
        return result;
    }

    public override string ToString()
    {
        string toString = "_CylindricalFacet (c[" +
            MinBound + "]" + ";k[" + Angle + "]" + ";h[" + Radius3 + "])";
        return toString;
    }

    /// <summary>
    /// Treats the cone axis as X = Y = 0 and the edge as running at Y = A.Y with slope k = dZ/dX,
    /// and returns the contact X with the tip height there, on the flank or on the rim.
    /// </summary>
    protected override Tuple<double, double> ComputeClipRange(Coord3 A, Coord3 B)
    {
        double Xf;
        double Yf = A.Y;
        double k;
        Coord3 AB = B - A;
        k = AB.Z / AB.X;
        // C is the half chord of the rim circle at distance A.Y from the axis, so |A.Y| must not
        // exceed Tolerance2; since C² + Yf² = Tolerance2², DD equals Clearance·C / Tolerance2².
        double C = Math.Sqrt(NumericHelpers.Square(Tolerance2) - NumericHelpers.Square(A.Y));
        double DD = Clearance / Tolerance2 * C / Math.Sqrt(NumericHelpers.Square(C) + NumericHelpers.Square(Yf));

        // With Tolerance2 = Clearance = 5 and A.Y = 3: C = 4 and DD = 0.8; k = 0.5 takes the flank
        // branch with Xf = √(56.25 / 18.75) = √3, while k = 1 takes the rim branch with Xf = 4.
        bool Condition = Math.Abs(k) <= Math.Abs(DD);
        if (Condition)
        {
            Xf = Math.Sign(k) * Math.Sqrt(NumericHelpers.Square(Tolerance2) * NumericHelpers.Square(k) * NumericHelpers.Square(Yf)
                / (NumericHelpers.Square(Clearance) - NumericHelpers.Square(Tolerance2) * NumericHelpers.Square(k)));
        }
        else
        {
            Xf = Math.Sign(k) * C;
        }

        Coord3 V = new Coord3(Xf, Yf, 0);

        V.AdjustZAlong(A, AB);
        double Zf;
        // On the flank the drop below V.Z is Clearance − (Tolerance2 − r)/tan(Angle) =
        // r/tan(Angle), which is GetHeightOffset(r) for r the distance of (Xf, Yf) from the axis.
        if (Condition)
        {
            Zf = V.Z - Clearance + (Tolerance2 - Math.Sqrt(NumericHelpers.Square(Xf) + NumericHelpers.Square(Yf))) / Math.Tan(Angle);
        }
        else
        {
            Zf = V.Z - Clearance;
        }
        return new Tuple<double, double>(Xf, Zf);
    }

    #region Collision stuff

    /// <summary>
    /// Both projections always run, the second raised by Clearance with Slope, and either one
    /// reporting an intersection makes the result true.
    /// </summary>
    public override bool DrawFace(SegmentSet r, Boundary a, Triangle2 c)
    {
        bool GotAnIntsec = false;
        if (ProjectFacePlane(0.0, 0.0, 0.0, r, a, c))
        {
            GotAnIntsec = true;
        }
        if (ProjectFacePlane(0.0, Clearance, Slope, r, a, c))
        {
            GotAnIntsec = true;
        }
        return GotAnIntsec;
    }

    /// <summary>
    /// PtK is where the HelpPtP–HelpPtK line reaches the edge height r.Start.Z and PtP where it
    /// reaches Clearance higher, then dropped to that height; a line with no height change gives no
    /// contact.
    /// </summary>
    protected override bool CheckShaft(SegmentSet r, Boundary x, Coord3 HelpPtP, Coord3 HelpPtK)
    {
        Coord3 PtP;
        double lambdaP;
        Coord3 PtK;
        bool gotAnIntsec = false;
        if (NumericHelpers.IsNearZero(HelpPtK.Z - HelpPtP.Z))
        {
            return gotAnIntsec;
        }

        double gamma = (r.Start.Z - HelpPtP.Z) / (HelpPtK.Z - HelpPtP.Z);
        PtK = HelpPtP + gamma * (HelpPtK - HelpPtP);
        double gammaP = (r.Start.Z + Clearance - HelpPtP.Z) / (HelpPtK.Z - HelpPtP.Z);
        PtP = HelpPtP + gammaP * (HelpPtK - HelpPtP);
        PtP.Z = r.Start.Z;

        lambdaP = (PtP - PtK).Length2D();

        // CALIBER CALCULATIONS+EDGES
        if (!NumericHelpers.IsNearZero(r.Start.X - r.End.X) || !NumericHelpers.IsNearZero(r.Start.Y - r.End.Y))
        {
            double llr;
            llr = PtP.DistanceToLine(r.Start, r.End);
            if (llr <= Tolerance2)
            {
                double a, b, d, e;
                double lrt;
                double d2;
                double xp, yp;
                double dx = r.End.X - r.Start.X;
                double dy = r.End.Y - r.Start.Y;
                // The circle of radius Tolerance2 about PtP is cut with the edge's line: d2 is the
                // cross product of the endpoints taken relative to PtP and lrt the discriminant,
                // so lrt = 0 yields one tangent point and lrt > 0 two, each tried by TestConeBase
                // as an edge parameter.
                d = Math.Sqrt(NumericHelpers.Square(dx) + NumericHelpers.Square(dy));
                d2 = (r.Start.X - PtP.X) * (r.End.Y - PtP.Y) - (r.End.X - PtP.X) * (r.Start.Y - PtP.Y);

                lrt = NumericHelpers.Square(Tolerance2) * NumericHelpers.Square(d) - NumericHelpers.Square(d2);
                if (lrt >= 0)
                {
                    if (lrt == 0)
                    {
                        xp = d2 * dy / NumericHelpers.Square(d);
                        yp = -(d2 * dx) / NumericHelpers.Square(d);
                        Coord3 Pt = new Coord3(xp + PtP.X, yp + PtP.Y);

                        e = r.ComputeParameter(Pt);
                        if (TestConeBase(e, HelpPtP, HelpPtK, r, x))
                        {
                            gotAnIntsec = true;
                        }
                    }
                    else
                    {
                        // 2 points of intersection
                        double sign = dy < 0 ? -1 : 1;
                        xp = (d2 * dy + sign * dx * Math.Sqrt(lrt)) / NumericHelpers.Square(d);
                        yp = (-d2 * dx + Math.Abs(dy) * Math.Sqrt(lrt)) / NumericHelpers.Square(d);
                        Coord3 DXT = new Coord3(xp + PtP.X, yp + PtP.Y);

                        a = r.ComputeParameter(DXT);

                        xp = (d2 * dy - sign * dx * Math.Sqrt(lrt)) / NumericHelpers.Square(d);
                        yp = (-d2 * dx - Math.Abs(dy) * Math.Sqrt(lrt)) / NumericHelpers.Square(d);
                        Coord3 SXT = new Coord3(xp + PtP.X, yp + PtP.Y);
                        b = r.ComputeParameter(SXT);
                        if (TestConeBase(a, HelpPtP, HelpPtK, r, x))
                        {
                            gotAnIntsec = true;
                        }

                        if (TestConeBase(b, HelpPtP, HelpPtK, r, x))
                        {
                            gotAnIntsec = true;
                        }
                    }
                }
            }
        }

        // The rim circle about PtP is met with the circle on diameter PtP–PtK; their crossings are
        // the points where lines from PtK touch the rim circle, looked for only when lambdaP
        // exceeds Tolerance2.
        if (lambdaP > Tolerance2)
        {
            Coord3 M = 0.5 * (PtP + PtK);
            M.Z = r.Start.Z;
            double a = lambdaP / 2;

            Coord3 Pr = M - PtP;
            Pr.Z = 0;
            double z = Pr.Length2D();

            bool x0 = NumericHelpers.IsNearZero(z) &&
                            NumericHelpers.IsNearZero(Math.Abs(Tolerance2 - a));
            bool x1 = z > Tolerance2 + a;
            bool x2 = z < Math.Abs(Tolerance2 - a);
            bool x3 = NumericHelpers.IsNearZero(z - (Tolerance2 + a));
            bool X = x0 || x1 || x2 || x3;
            if (!X)
            {
                bool c1, c2;

                // Since M is the midpoint, z equals a; with Tolerance2 = 5 and lambdaP = 8, a = z
                // = 4, s = 25/8 = 3.125 and b ≈ 3.90, laid across Pr by Dzior.
                double s = (-NumericHelpers.Square(a) + NumericHelpers.Square(Tolerance2) + NumericHelpers.Square(z)) / (2 * z);
                Coord3 KktRzutHor = PtP + s / z * Pr;

                double b = Math.Sqrt(NumericHelpers.Square(Tolerance2) - NumericHelpers.Square(s));

                Coord3 Dzior = new Coord3(-Pr.Y * (b / z), Pr.X * (b / z));
                Coord3 what1 = KktRzutHor + Dzior;
                Coord3 what2 = KktRzutHor - Dzior;

                c1 = TestConeEdge(what1, PtK, PtP, HelpPtP, HelpPtK, r, x);
                if (c1)
                {
                    gotAnIntsec = true;
                }

                c2 = TestConeEdge(what2, PtK, PtP, HelpPtP, HelpPtK, r, x);
                if (c2)
                {
                    gotAnIntsec = true;
                }
            }
        }

        return gotAnIntsec;
    }

    protected bool TestConeBase(double parameter, Coord3 ZcoordPoint, Coord3 helppkp, SegmentSet segment, Boundary boundary)
    {
        Coord3 gamma = helppkp - ZcoordPoint;
        // The point where the ZcoordPoint–helppkp line reaches segment.Start.Z + Clearance is
        // offered to the boundary at the given edge parameter.
        double d1 = (segment.Start.Z + Clearance - ZcoordPoint.Z) / (helppkp.Z - ZcoordPoint.Z);
        ColoredPoint3D lambda = new ColoredPoint3D(ZcoordPoint + d1 * gamma);
        lambda.Style = TopologyKind.EDGE_CONE_BASE;
        return boundary.TryExtendOnEdge(parameter, lambda, ZcoordPoint, gamma, true);
    }

    protected bool TestConeEdge(
        Coord3 what1,
        Coord3 helppkp,
        Coord3 PtP,
        Coord3 ZcoordPoint,
        Coord3 HelpPoint,
        SegmentSet segment,
        Boundary boundary)
    {
        double s;
        ColoredPoint3D lambda;
        double GAMMA;
        Coord3 gamma;

        GAMMA = 0;
        s = 0;
        bool testresulttt = NumericHelpers.IntersectSegments(
            segment.Start, segment.End,
            ref GAMMA, what1,
            helppkp,
            ref s);
        // Only s in [0, 1] counts; the point at fraction s from PtP to helppkp then takes its Z
        // from the line through ZcoordPoint along gamma.
        if (testresulttt && s >= 0 && s <= 1)
        {
            gamma = HelpPoint - ZcoordPoint;
            lambda = new ColoredPoint3D(PtP + s * (helppkp - PtP));

            lambda.AdjustZAlong(ZcoordPoint, gamma);
            lambda.Style = TopologyKind.EDGE_CONE;
            return boundary.TryExtendOnEdge(GAMMA, lambda, ZcoordPoint, gamma, true);
        }
        return false;
    }

    #endregion

    public override double GetHeightOffset(double radius)
    {
        return radius / Math.Tan(Angle);
    }

    /// <summary>
    /// Inverse of GetHeightOffset up to Clearance and constant Tolerance2 above it: with both 5 at
    /// π/4, height 2 gives 2 and height 7 gives 5.
    /// </summary>
    public override double GetEdgeHalfWidth(double height)
    {
        return height < Clearance ? height * Math.Tan(Angle) : Tolerance2;
    }
}
