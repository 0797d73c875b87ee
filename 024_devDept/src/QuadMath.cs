/// <summary>
/// Maps the four corners of a rotated rectangle through three affine matrices applied in turn, then
/// builds a new rectangle from the mapped corners.
/// </summary>
static class QuadMath
{
    /// <summary>
    /// Every corner goes through transform1, then transform2, then transform3, so the argument
    /// order matters. Each step computes x' = A·x + C·y + E and y' = B·x + D·y + F. For example,
    /// corner (1, 2) under A=2, B=0, C=0, D=3, E=10, F=0 becomes (12, 6) before the next matrix is
    /// applied. The corners keep their first-to-fourth order in the result.
    /// </summary>
    public static RotatedRectangle TransformQuad(TransformMatrix transform1, TransformMatrix transform2, TransformMatrix transform3, RotatedRectangle rect)
    {
        double px;
        double py;
        DoublePoint point1 = rect.FirstCorner();
        DoublePoint point2 = rect.SecondCorner();
        DoublePoint point3 = rect.ThirdCorner();
        DoublePoint point4 = rect.FourthCorner();
        // Both new coordinates are computed from these saved originals, so the x and y of each
        // step always come from the same input point.
        px = point1.GetX();
        py = point1.GetY();
        point1 = new DoublePoint(transform1.A * px + transform1.C * py + transform1.E,
        transform1.B * px + transform1.D * py + transform1.F);
        point1 = new DoublePoint(transform2.A * point1.GetX() + transform2.C * point1.GetY() + transform2.E,
        transform2.B * point1.GetX() + transform2.D * point1.GetY() + transform2.F);
        point1 = new DoublePoint(transform3.A * point1.GetX() + transform3.C * point1.GetY() + transform3.E,
        transform3.B * point1.GetX() + transform3.D * point1.GetY() + transform3.F);
        px = point2.GetX();
        py = point2.GetY();
        point2 = new DoublePoint(transform1.A * px + transform1.C * py + transform1.E,
        transform1.B * px + transform1.D * py + transform1.F);
        point2 = new DoublePoint(transform2.A * point2.GetX() + transform2.C * point2.GetY() + transform2.E,
        transform2.B * point2.GetX() + transform2.D * point2.GetY() + transform2.F);
        point2 = new DoublePoint(transform3.A * point2.GetX() + transform3.C * point2.GetY() + transform3.E,
        transform3.B * point2.GetX() + transform3.D * point2.GetY() + transform3.F);
        px = point3.GetX();
        py = point3.GetY();
        point3 = new DoublePoint(transform1.A * px + transform1.C * py + transform1.E,
        transform1.B * px + transform1.D * py + transform1.F);
        point3 = new DoublePoint(transform2.A * point3.GetX() + transform2.C * point3.GetY() + transform2.E,
        transform2.B * point3.GetX() + transform2.D * point3.GetY() + transform2.F);
        point3 = new DoublePoint(transform3.A * point3.GetX() + transform3.C * point3.GetY() + transform3.E,
        transform3.B * point3.GetX() + transform3.D * point3.GetY() + transform3.F);
        px = point4.GetX();
        py = point4.GetY();
        point4 = new DoublePoint(transform1.A * px + transform1.C * py + transform1.E,
        transform1.B * px + transform1.D * py + transform1.F);
        point4 = new DoublePoint(transform2.A * point4.GetX() + transform2.C * point4.GetY() + transform2.E,
        transform2.B * point4.GetX() + transform2.D * point4.GetY() + transform2.F);
        point4 = new DoublePoint(transform3.A * point4.GetX() + transform3.C * point4.GetY() + transform3.E,
        transform3.B * point4.GetX() + transform3.D * point4.GetY() + transform3.F);
        return new RotatedRectangle(point1, point2, point3, point4);
    }
}
