/*
 * Represents a grid entity for a conic given by the coefficients of a general second-degree
 * equation plus two extra parameters. The full constructor stores these values, sets fixed flag
 * and label values, and picks a tag from ClassifyConic. ProcessChildren reads eleven split fields,
 * starting at index 1, into the fields in declaration order. WriteFlagEntry writes eleven values
 * after the base entry in the same order, with zero in the seventh slot and ';' after the last.
 * WriteSection emits one record carrying the start index, a child's number and the running
 * sequence number.
 */
using System.Collections.Generic;

sealed partial class QuadricCurve : GridEntity
{
    double coefA;
    double coefB;
    double coefC;
    double coefD;
    double coefE;
    double coefF;
    /// <summary>
    /// This is the seventh parsed value; the full constructor leaves it at zero.
    /// </summary>
    double coefReserved;
    double coefG;
    double coefH;
    double paramU;
    double paramV;

    public QuadricCurve(
        double a, double b, double c, double d, double e, double f, double g, double h,
        double u, double v,
        double[,] p,
        bool mk_l,
        string name,
        System.Drawing.Color ncolor,
        bool z
    ) : base(p, mk_l, name, ncolor)
    {
        coefA = a;
        coefB = b;
        coefC = c;
        coefD = d;
        coefE = e;
        coefF = f;
        coefG = g;
        coefH = h;
        paramU = u;
        paramV = v;
        isFlagged = 104;
        label = StringResources.GetString(923234235);
        // Tag 1, 2 or 3 follows the three classified kinds; BD_TYPE_UNDEF leaves tag at its base
        // value.
        switch (ClassifyConic())
        {
            case BodyType.BD_TYPE_IL:
                tag = 1;
                break;
            case BodyType.BD_TYPE_NL:
                tag = 2;
                break;
            case BodyType.BD_TYPE_IP:
                tag = 3;
                break;
        }
    }

    public QuadricCurve(int a, int b, int c, int d,
                    bool snap, bool grid, int ot)
        : base(a, b, c, d, snap, grid, ot)
    {
    }

    public void GetCoefficients(out double a, out double b, out double c, out double d,
                            out double e, out double f, out double g, out double h)
    {
        a = coefA;
        b = coefC;
        c = coefF;
        d = coefReserved;
        e = coefG;
        f = coefH;
        g = paramU;
        h = paramV;
    }

    public override void ProcessChildren(string buffer, List<Entity2> astNodes)
    {
        // Index 0 is skipped, so the buffer must split into at least 12 fields or the indexing
        // throws.
        string[] item = Entity2.SplitFields(buffer);

        coefA = global::devDept.Geometry.Utility.DoubleParse(item[1]);
        coefB = global::devDept.Geometry.Utility.DoubleParse(item[2]);
        coefC = global::devDept.Geometry.Utility.DoubleParse(item[3]);
        coefD = global::devDept.Geometry.Utility.DoubleParse(item[4]);
        coefE = global::devDept.Geometry.Utility.DoubleParse(item[5]);
        coefF = global::devDept.Geometry.Utility.DoubleParse(item[6]);
        coefReserved = global::devDept.Geometry.Utility.DoubleParse(item[7]);
        coefG = global::devDept.Geometry.Utility.DoubleParse(item[8]);
        coefH = global::devDept.Geometry.Utility.DoubleParse(item[9]);
        paramU = global::devDept.Geometry.Utility.DoubleParse(item[10]);
        paramV = global::devDept.Geometry.Utility.DoubleParse(item[11]);
    }

    public override void WriteFlagEntry(Dictionary<string, int> table)
    {
        base.WriteFlagEntry(table);
        AppendFloat(coefA, ',');
        AppendFloat(coefB, ',');
        AppendFloat(coefC, ',');
        AppendFloat(coefD, ',');
        AppendFloat(coefE, ',');
        AppendFloat(coefF, ',');
        AppendFloat(0, ',');
        AppendFloat(coefG, ',');
        AppendFloat(coefH, ',');
        AppendFloat(paramU, ',');
        AppendFloat(paramV, ';');
    }

    /// <summary>
    /// Applies the standard conic tests to Ax²+Bxy+Cy²+Dx+Ey+F, using the 3x3 determinant, the
    /// determinant of its upper 2x2 block and A+C. The first branch is the real-ellipse test, the
    /// second the hyperbola test and the third the parabola test, with degenerate cases left
    /// undefined. For example, x²+y²−1 gives a 2x2 determinant of 1, a 3x3 determinant of −1 and a
    /// trace of 2, so the first branch applies.
    /// </summary>
    public BodyType ClassifyConic()
    {
        double s_uppLeftDet = Utility3D.Determinant3(new[,]{
                                        {coefA, coefB/2, coefD/2},
                                        {coefB/2, coefC, coefE/2},
                                        {coefD/2, coefE/2, coefF}
                                    });
        double s_minQDet = Utility3D.Determinant2(new[,]{
                                        {coefA, coefB/2},
                                        {coefB/2, coefC}
                                    });
        double s_trace = coefA + coefC;

        BodyType bodyType = BodyType.BD_TYPE_UNDEF;

        if (s_minQDet > 0 && s_uppLeftDet * s_trace < 0)
        {
            bodyType = BodyType.BD_TYPE_IL;
        }
        else
        if (s_minQDet < 0 && s_uppLeftDet != 0)
        {
            bodyType = BodyType.BD_TYPE_NL;
        }
        else
        if (s_minQDet == 0 && s_uppLeftDet != 0)
        {
            bodyType = BodyType.BD_TYPE_IP;
        }
        return bodyType;
    }

    public override void WriteSection(global::System.IO.TextWriter tw, ref int entitySequenceNumber)
    {
        // The flag stays 0 when there are no children. With hasCopies set, the second child's
        // number is used, which needs at least two children.
        int flags = 0;
        if (children != null)
        {
            if (hasCopies)
            {
                flags = children[1].GetNumber();
            }
            else
            {
                flags = children[0].GetNumber();
            }
        }
        WriteRecords(tw,
            startIndex,
            0,
            0,
            0,
            flags,
            0,
            entitySequenceNumber,
            0,
            0);

        // Advances the caller's counter by two for each section written.
        entitySequenceNumber += 2;
    }

}
