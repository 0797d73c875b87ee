/// <summary>
/// Maps the four corners of a PdfRectangle through three affine matrices, first a, then b, then c,
/// and builds a new PdfRectangle from the results. The result can be a general quadrilateral rather
/// than an axis-aligned box. fX/fY through iX/iY hold the corners, while eX/eY are scratch space,
/// so a corner's new x cannot spoil its y calculation. The order matters: with a shifting x by 1
/// and b scaling by 2, (3,4) becomes (4,4) and then (8,8), but swapping them gives (7,8).
/// </summary>
static class QuadTransform
{
    public static PdfRectangle TransformQuad(PdfMatrix a, PdfMatrix b, PdfMatrix c, PdfRectangle d)
    {
        var e = d.TopLeft;
        var f = d.TopRight;
        var g = d.BottomLeft;
        var h = d.BottomRight;

        double eX, eY;
        double fX = e.X, fY = e.Y;
        double gX = f.X, gY = f.Y;
        double hX = g.X, hY = g.Y;
        double iX = h.X, iY = h.Y;

        // x' = A*x + C*y + E, y' = B*x + D*y + F. With A=D=2, E=1 and the rest
        // 0, (3,4) becomes (7,8).
        eX = a.A * fX + a.C * fY + a.E;
        eY = a.B * fX + a.D * fY + a.F;
        fX = eX; fY = eY;
        eX = a.A * gX + a.C * gY + a.E;
        eY = a.B * gX + a.D * gY + a.F;
        gX = eX; gY = eY;
        eX = a.A * hX + a.C * hY + a.E;
        eY = a.B * hX + a.D * hY + a.F;
        hX = eX; hY = eY;
        eX = a.A * iX + a.C * iY + a.E;
        eY = a.B * iX + a.D * iY + a.F;
        iX = eX; iY = eY;

        eX = b.A * fX + b.C * fY + b.E;
        eY = b.B * fX + b.D * fY + b.F;
        fX = eX; fY = eY;
        eX = b.A * gX + b.C * gY + b.E;
        eY = b.B * gX + b.D * gY + b.F;
        gX = eX; gY = eY;
        eX = b.A * hX + b.C * hY + b.E;
        eY = b.B * hX + b.D * hY + b.F;
        hX = eX; hY = eY;
        eX = b.A * iX + b.C * iY + b.E;
        eY = b.B * iX + b.D * iY + b.F;
        iX = eX; iY = eY;

        eX = c.A * fX + c.C * fY + c.E;
        eY = c.B * fX + c.D * fY + c.F;
        fX = eX; fY = eY;
        eX = c.A * gX + c.C * gY + c.E;
        eY = c.B * gX + c.D * gY + c.F;
        gX = eX; gY = eY;
        eX = c.A * hX + c.C * hY + c.E;
        eY = c.B * hX + c.D * hY + c.F;
        hX = eX; hY = eY;
        eX = c.A * iX + c.C * iY + c.E;
        eY = c.B * iX + c.D * iY + c.F;
        iX = eX; iY = eY;

        // The third corner came from BottomLeft and the fourth from BottomRight.
        return new PdfRectangle(new Point2(fX, fY), new Point2(gX, gY), new Point2(hX, hY), new Point2(iX, iY));
    }
}
