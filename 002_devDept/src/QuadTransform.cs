static class QuadTransform
{
    /// <summary>
    /// Maps the four corners of d through a, then b, then c; affine maps do not commute, so the
    /// order matters.
    /// </summary>
    public static GlyphInfo TransformQuad(Matrix a, Matrix b, Matrix c, GlyphInfo d)
    {
        var e = d.uxm();
        var f = d.uxn();
        var g = d.uxp();
        var h = d.uxo();

        double eX, eY;
        double fX = e.gqz(), fY = e.gra();
        double gX = f.gqz(), gY = f.gra();
        double hX = g.gqz(), hY = g.gra();
        double iX = h.gqz(), iY = h.gra();

        // x' = ney*x + nfa*y + nfc, y' = nez*x + nfb*y + nfd. With ney=nfb=2, nfc=1 and the rest
        // 0, (3,4) becomes (7,8).
        eX = a.ney * fX + a.nfa * fY + a.nfc;
        eY = a.nez * fX + a.nfb * fY + a.nfd;
        // The temporaries make y' use the old x, not the new one.
        fX = eX; fY = eY;
        eX = a.ney * gX + a.nfa * gY + a.nfc;
        eY = a.nez * gX + a.nfb * gY + a.nfd;
        gX = eX; gY = eY;
        eX = a.ney * hX + a.nfa * hY + a.nfc;
        eY = a.nez * hX + a.nfb * hY + a.nfd;
        hX = eX; hY = eY;
        eX = a.ney * iX + a.nfa * iY + a.nfc;
        eY = a.nez * iX + a.nfb * iY + a.nfd;
        iX = eX; iY = eY;

        eX = b.ney * fX + b.nfa * fY + b.nfc;
        eY = b.nez * fX + b.nfb * fY + b.nfd;
        fX = eX; fY = eY;
        eX = b.ney * gX + b.nfa * gY + b.nfc;
        eY = b.nez * gX + b.nfb * gY + b.nfd;
        gX = eX; gY = eY;
        eX = b.ney * hX + b.nfa * hY + b.nfc;
        eY = b.nez * hX + b.nfb * hY + b.nfd;
        hX = eX; hY = eY;
        eX = b.ney * iX + b.nfa * iY + b.nfc;
        eY = b.nez * iX + b.nfb * iY + b.nfd;
        iX = eX; iY = eY;

        eX = c.ney * fX + c.nfa * fY + c.nfc;
        eY = c.nez * fX + c.nfb * fY + c.nfd;
        fX = eX; fY = eY;
        eX = c.ney * gX + c.nfa * gY + c.nfc;
        eY = c.nez * gX + c.nfb * gY + c.nfd;
        gX = eX; gY = eY;
        eX = c.ney * hX + c.nfa * hY + c.nfc;
        eY = c.nez * hX + c.nfb * hY + c.nfd;
        hX = eX; hY = eY;
        eX = c.ney * iX + c.nfa * iY + c.nfc;
        eY = c.nez * iX + c.nfb * iY + c.nfd;
        iX = eX; iY = eY;

        // The third corner came from uxp and the fourth from uxo.
        return new GlyphInfo(new Point2(fX, fY), new Point2(gX, gY), new Point2(hX, hY), new Point2(iX, iY));
    }
}
