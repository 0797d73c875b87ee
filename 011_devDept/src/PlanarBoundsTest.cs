/// <summary>
/// The two-dimensional form of BoundsTest, used by NearestNeighborIndex for planar point sets.
/// </summary>
internal sealed class PlanarBoundsTest {

	public PlanarBoundsTest() {
	}

	public static bool IsWithinBounds(uint a, Geometry2 b, double[] c) {
		// c holds minimum x, y then maximum x, y; a is the index of the x coordinate, with y
		// directly after it. Both limits are inclusive.
		return (b[a] >= c[0]) && (b[a + 1] >= c[1]) && (b[a] <= c[2]) && (b[a + 1] <= c[3]);
	}

}
