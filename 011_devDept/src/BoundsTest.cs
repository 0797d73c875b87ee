internal sealed class BoundsTest {

	public BoundsTest() {
	}

	public static bool IsWithinBounds(uint a, Geometry2 b, double[] c) {
		// c holds minimum x, y, z then maximum x, y, z; a is the index of the x coordinate, with y
		// and z directly after it. Both limits are inclusive.
		return (b[a] >= c[0]) && (b[a + 1] >= c[1]) && (b[a + 2] >= c[2]) && (b[a] <= c[3]) && (b[a + 1] <= c[4]) && (b[a + 2] <= c[5]);
	}

}
