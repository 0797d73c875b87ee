/*
 * A mutable three-component vector and point used for 3D arithmetic and for 2D tests in the XY
 * plane. The operators and the Cross, Perpendicular and projection helpers return new objects.
 * Normalize, the rotations, ApplyMatrix, AdjustZAlong and CopyFrom change the instance in place,
 * so code that shares a reference sees those changes. Many helpers use only X and Y: DistanceTo,
 * Length2D, DistanceToLine, IsLeftOfEdge, IsZero and ClosestPointOn2DLine. The == operator
 * compares the three components exactly, not by reference, and this also affects CopyFrom and
 * IsSameAs.
 */
using devDept.Geometry;
using System;
using System.Linq;

internal class Coord3
{
    public double X;
    public double Y;
    public double Z;
	
    #region 构造函数

    public Coord3()
    {
        X = 0;
        Y = 0;
        Z = 0;
    }

    public Coord3(double a, double b, double c)
    {
        X = a;
        Y = b;
        Z = c;
    }

    /// <summary>
    /// 默认Vector3(a,b,0)
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    public Coord3(double a, double b)
    {
        X = a;
        Y = b;
        Z = 0;
    }

    public Coord3(Coord3 a)
    {
        X = a.X;
        Y = a.Y;
        Z = a.Z;
    }

    #endregion

    /// <summary>
    /// 三维向量点积
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public double Dot(Coord3 a)
    {
        double b = X * a.X + Y * a.Y + Z * a.Z;

        return b;
    }

    /// <summary>
    /// 三维向量叉积
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public Coord3 Cross(Coord3 a)
    {
        // Components of the cross product; for example (1,0,0) × (0,1,0) gives (0,0,1).
        double x1 = Y * a.Z - Z * a.Y;

        double x2 = Z * a.X - X * a.Z;

        double x3 = X * a.Y - Y * a.X;

        Coord3 v = new Coord3(x1, x2, x3);

        return v;
    }

    /// <summary>
    /// 三维向量长度
    /// </summary>
    /// <returns></returns>
    public double Length()
    {
        double a = Math.Sqrt(NumericHelpers.Square(X) + NumericHelpers.Square(Y) + NumericHelpers.Square(Z));

        return a;
    }

    /// <summary>
    /// 归一化(三维向量)
    /// </summary>
    public void Normalize()
    {
        // A zero-length vector is left unchanged instead of being divided by zero.
        if (Length() != 0)
        {
            double a = Length();

            this.X = this.X * (1 / a);

            this.Y = this.Y * (1 / a);

            this.Z = this.Z * (1 / a);
        }
    }

    /// <summary>
    /// 向量间二维距离
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public double DistanceTo(Coord3 a)
    {
        // Only X and Y take part, so Z is ignored. For example, the distance from (0,0,5) to
        // (3,4,0) is 5.
        double x = (this - a).Length2D();

        return x;
    }

    /// <summary>
    /// 二维向量长度
    /// </summary>
    /// <returns></returns>
    public double Length2D()
    {
        double x = Math.Sqrt(NumericHelpers.Square(X) + NumericHelpers.Square(Y));

        return x;
    }

    /// <summary>
    /// 归一化 
    /// </summary>
    public void Normalize2D()
    {
        // Only X and Y are scaled and Z keeps its value, so the result has unit length in the XY
        // plane but not in 3D.
        if (Length2D() != 0)
        {
            double a = Length2D();

            this.X = this.X * (1 / a);

            this.Y = this.Y * (1 / a);
        }
    }

    /// <summary>
    /// 逆时针旋转向量90度后的向量
    /// </summary>
    /// <returns></returns>
    public Coord3 Perpendicular()
    {
        // (x, y, z) becomes (-y, x, z); for example (1,0,7) gives (0,1,7).
        Coord3 a = new Coord3(-Y, X, Z);

        return a;
    }

    /// <summary>
    /// 根据x=ax+t*cx,y=ay+t*cy 计算t
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    public void AdjustZAlong(Coord3 a, Coord3 b)
    {
        // Treats this point as lying on the line a + t·b and solves for t using whichever of b.X
        // and b.Y is larger in magnitude. For example, with a = (0,0,1), b = (2,1,4) and X = 1, t
        // is 0.5 and Z becomes 1 + 0.5·4 = 3.
        double x = Math.Abs(b.X) > Math.Abs(b.Y) ? (this.X - a.X) / b.X : (this.Y - a.Y) / b.Y;

        Z = a.Z + x * b.Z;
    }

    /// <summary>
    /// 旋转由三角函数值规定
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    public void Rotate2D(double a, double b)
    {
        // a is the cosine and b the sine. The new X is kept in te because the new Y must still be
        // computed from the old X. For example, (1,0) with a = 0 and b = 1 becomes (0,1).
        double te = -Y * b + X * a;

        Y = Y * a + X * b;

        X = te;
    }

    /// <summary>
    /// 计算三维向量绕z轴旋转矩阵
    /// </summary>
    /// <param name="a">弧度</param>
    public void Rotate2D(double a)
    {
        // The angle is in radians and turns counterclockwise in the XY plane.
        this.Rotate2D(Math.Cos(a), Math.Sin(a));
    }

    /// <summary>
    /// 计算三维向量绕x轴旋转矩阵
    /// </summary>
    /// <param name="a"></param>
    public void RotateX(double a)
    {
        this.ApplyMatrix(1, 0, 0, 0, Math.Cos(a), -Math.Sin(a), 0, Math.Sin(a), Math.Cos(a));
    }

    /// <summary>
    ///计算三维向量绕y轴旋转矩阵
    /// </summary>
    /// <param name="a"></param>
    public void RotateY(double a)
    {
        ApplyMatrix(Math.Cos(a), 0, Math.Sin(a), 0, 1, 0, -Math.Sin(a), 0, Math.Cos(a));
    }

    /// <summary>
    /// 计算三维向量绕z轴旋转矩阵
    /// </summary>
    /// <param name="a"></param>
    public void RotateZ(double a)
    {
        ApplyMatrix(Math.Cos(a), -Math.Sin(a), 0, Math.Sin(a), Math.Cos(a), 0, 0, 0, 1);
    }

    /// <summary>
    /// 三维向量与三维矩阵相乘
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="e"></param>
    /// <param name="f"></param>
    /// <param name="g"></param>
    /// <param name="h"></param>
    /// <param name="i"></param>
    public void ApplyMatrix(double a, double b, double c, double d, double e, double f, double g, double h, double i)
    {
        double m1 = a * this.X + b * this.Y + c * this.Z;
        double m2 = d * this.X + e * this.Y + f * this.Z;
        double m3 = g * this.X + h * this.Y + i * this.Z;

        this.X = m1;
        this.Y = m2;
        this.Z = m3;
    }

    /// <summary>
    /// 点到直线的距离
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public double DistanceToLine(Coord3 a, Coord3 b)
    {
        // a and b are two points on the line, and v1 is the unit normal of ab in XY. For example,
        // a = (0,0), b = (2,0) and this = (1,3) give v1 = (0,-1), v2 = (-1,-3), and distance 3.
        // When a equals b, the normal stays zero and the result is 0.
        Coord3 v1 = new Coord3(b.Y - a.Y, -(b.X - a.X));
        v1.Normalize2D();

        Coord3 v2 = new Coord3(a.X - this.X, a.Y - this.Y);
        return Math.Abs(v1.Dot(v2));
    }

    /// <summary>
    /// 点到直线上的最近点
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public Coord3 ProjectOntoLine(Coord3 a, Coord3 b)
    {
        // Here b is a direction, not a second point. For example, a = 0, b = (2,0,0) and this =
        // (1,5,0) give t = 2 / 4 = 0.5 and the point (1,0,0).
        double t = (this - a).Dot(b) / b.Dot(b);
        return a + t * b;
    }

    public Coord3 ClosestPointOn2DLine(Coord3 a, Coord3 b)
    {
        double s1x = a.X;
        double s1y = a.Y;
        double s2x = b.X;
        double s2y = b.Y;
        // A near-zero direction returns the origin instead of dividing by zero. The result always
        // has Z set to 0.
        if (NumericHelpers.IsNearZero(s2x) && NumericHelpers.IsNearZero(s2y))
        {
            return new Coord3();
        }
        {
            double t = (((X - s1x) * s2x) + ((Y - s1y) * s2y)) / ((s2x * s2x) + (s2y * s2y));
            double px = s1x + t * s2x;
            double py = s1y + t * s2y;
            return new Coord3(px, py, 0);
        }
    }

    /// <summary>
    /// 点在线段ab的右侧
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public bool IsLeftOfEdge(Coord3 a, Coord3 b)
    {
        // v1 is the edge a→b turned clockwise. For example, with a = (0,0) and b = (1,0), the
        // point (0,-1) gives a dot product of 1 and returns true. Points on the line, or within
        // 1e-14 of it, return false.
        Coord3 v1 = new Coord3(b.Y - a.Y, -(b.X - a.X));

        Coord3 v2 = new Coord3(this.X - a.X, this.Y - a.Y);
        double dot = v1.Dot(v2);
        if (dot > 1e-14)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 判断点是否在三角形内
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public bool IsInsideTriangle(Triangle2 e)
    {
        // First rejects points outside the Min/Max bounds of e.Owner, then computes barycentric
        // weights u for vertex 2 and v for vertex 1. Because the tests are strict, points on an
        // edge or a vertex count as outside. For example, vertices (0,0), (1,0), (0,1) and the
        // point (0.25,0.25) give u = v = 0.25, so it is inside.
        if (this.X < e.Owner.Min.X || this.X > e.Owner.Max.X || this.Y < e.Owner.Min.Y || this.Y > e.Owner.Max.Y || this.Z < e.Owner.Min.Z || this.Z > e.Owner.Max.Z)
        {
            return false;
        }

        Coord3 v0 = e.Vertices[2] - e.Vertices[0];
        Coord3 v1 = e.Vertices[1] - e.Vertices[0];
        Coord3 v2 = this - e.Vertices[0];

        double d00 = v0.Dot(v0);
        double d01 = v0.Dot(v1);
        double d02 = v0.Dot(v2);
        double d11 = v1.Dot(v1);
        double d12 = v1.Dot(v2);

        double deno = 1 / (d00 * d11 - d01 * d01);

        double u = (d11 * d02 - d01 * d12) * deno;
        double v = (d00 * d12 - d01 * d02) * deno;

        return u > 0 && v > 0 && u + v < 1;
    }

    /// <summary>
    /// 点的投影是否在线段上
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public bool IsProjectedOnSegment(Coord3 a, Coord3 b)
    {
        Coord3 v1 = this - a;

        // b is the segment from a to a + b, and c is the projection parameter, accepted in [0, 1]
        // including both ends. For example, a = 0, b = (4,0,0) and this = (5,1,0) give c = 1.25,
        // so the result is false.
        double c = v1.Dot(b) / b.Dot(b);
        if (c > 1.0)
        {
            return false;
        }
        else if (c < 0.0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool IsYZValid()
    {
        // True when the vector lies along the X axis, or is near zero, within the NumericHelpers
        // tolerance.
        if (NumericHelpers.IsNearZero(Y) && NumericHelpers.IsNearZero(Z))
        {
            return true;

        }
        else
        {
            return false;
        }
    }

    public bool IsXZValid()
    {
        if (NumericHelpers.IsNearZero(X) && NumericHelpers.IsNearZero(Z))
        {
            return true;

        }
        else
        {
            return false;
        }
    }

    public bool IsZero()
    {
        // Only X and Y are tested, with exact comparison, so (0,0,3) counts as zero.
        if (X != 0)
        {
            return false;
        }
        else if (Y != 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public Coord3 CopyFrom(Coord3 a)
    {
        // The == here is the overloaded value comparison, so a source with equal components
        // returns early. The method returns this so calls can be chained.
        if (this == a)
        {
            return this;
        }
        else
        {
            X = a.X;
            Y = a.Y;
            Z = a.Z;
            return this;
        }
    }

    #region 运算符重载

    /// <summary>
    /// 向量加法
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static Coord3 operator +(Coord3 a, Coord3 b)
    {
        Coord3 c = new Coord3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        return c;
    }

    /// <summary>
    /// 向量减法
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static Coord3 operator -(Coord3 a, Coord3 b)
    {
        Coord3 c = new Coord3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        return c;
    }

    /// <summary>
    /// 向量乘法
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static Coord3 operator *(Coord3 a, double b)
    {
        Coord3 c = new Coord3(a.X * b, a.Y * b, a.Z * b);

        return c;
    }


    /// <summary>
    /// The scalar-first form lets expressions such as t * b in ProjectOntoLine compile.
    /// </summary>
    public static Coord3 operator *(double a, Coord3 b)
    {
        Coord3 c = new Coord3(b.X * a, b.Y * a, b.Z * a);

        return c;
    }

    public static bool operator ==(Coord3 a, Coord3 b)
    {
        // The checks use "is null" rather than == so they do not call this operator again. Two
        // nulls are equal, one null is not, and otherwise the components are compared exactly.
        if (b is null || a is null)
        {
            if (b is null && a is null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }
    }

    /// <summary>
    /// 判断相等
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public bool IsSameAs(Coord3 a, Coord3 b)
    {
        // The receiver is not used; only a and b are compared.
        return a == b || (a.X == b.X && a.Y == b.Y && a.Z == b.Z);
    }

    public static bool operator !=(Coord3 a, Coord3 b)
    {
        return !(a == b);
    }

    #endregion

    public override string ToString()
    {
        string s;
        s = StringResolver.Lookup(966134208) + X.ToString() + StringResolver.Lookup(966134271) + Y.ToString() + StringResolver.Lookup(966134271) + Z.ToString() + StringResolver.Lookup(966134232);
        return s;
    }
}
