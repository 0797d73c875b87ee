using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

public class FaceEntityTests
{
    [Fact]
    public void RegenGivesTheUnitNormalOfTheWinding()
    {
        Triangle tri = new Triangle(new Point3D(0, 0, 0), new Point3D(2, 0, 0), new Point3D(0, 2, 0));
        Assert.Null(tri.Normal);
        tri.Regen(0);
        Assert.Equal(1, tri.Normal.Z, 9);

        // Clockwise seen from +Z, so the normal points down.
        Quad quad = new Quad(0, 0, 0, 0, 3, 0, 3, 3, 0, 3, 0, 0);
        quad.Regen(0);
        Assert.Equal(-1, quad.Normal.Z, 9);
        Assert.Equal(0, quad.Normal.X, 9);
    }

    [Fact]
    public void Area2DIsSignedByOrientation()
    {
        Assert.Equal(2, Triangle.Area2D(0, 0, 2, 0, 0, 2), 9);
        Assert.Equal(-2, Triangle.Area2D(0, 0, 0, 2, 2, 0), 9);
        Assert.Equal(0, Triangle.Area2D(0, 0, 1, 1, 2, 2), 9);
    }

    [Fact]
    public void QualityIsOneForEquilateralAndZeroForDegenerate()
    {
        Assert.Equal(1, Triangle.Quality(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0.5, System.Math.Sqrt(3) / 2, 0)), 9);
        Assert.Equal(0, Triangle.Quality(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(2, 0, 0)), 9);
    }
}
