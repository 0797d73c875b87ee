using System;

internal sealed class ProjectedEntity : HiddenLineWireData {

	public ProjectedEntity() : base() {
	}

	public ProjectedEntity(devDept.Eyeshot.Entities.Entity a, System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> b) : base(a, b) {
	}

	internal void SetAllZ(double a) {
		// The first dimension of ScreenVertices is the vertex count and column 2 is the depth,
		// which is flattened to a.
		int b = this.ScreenVertices.GetLength(0);

		for (int c = 0; c < b; c++) {
			this.ScreenVertices[c, 2] = a;
		}
	}

}

internal sealed class BoundsTest {

	public BoundsTest() {
	}

	public static bool IsWithinBounds(uint a, Geometry2 b, double[] c) {
		// c holds minimum x, y, z then maximum x, y, z; a is the index of the x coordinate, with y
		// and z directly after it. Both limits are inclusive.
		return (b[a] >= c[0]) && (b[a + 1] >= c[1]) && (b[a + 2] >= c[2]) && (b[a] <= c[3]) && (b[a + 1] <= c[4]) && (b[a + 2] <= c[5]);
	}

}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
internal sealed class FileHeader {

	public PageKind Signature = PageKind.Header;

	public byte[] Reserved = new byte[7];

	public ulong FirstOffset;

	public ulong SecondOffset;

	public ulong ThirdOffset;

	public FileHeader() {
	}

	public void Validate(ulong a) {
		if (this.Signature != PageKind.Header) {
			throw new System.Exception();
		}

		for (int b = 0; b < this.Reserved.Length; b++) {
			if (this.Reserved[b] != 0) {
				throw new System.Exception();
			}
		}

		// The first offset must be a multiple of 4.
		if ((this.FirstOffset & (ulong)3) != 0) {
			throw new System.Exception();
		}

		// An upper bound of zero turns off the range checks on the offsets.
		if ((a > (ulong)0) && (this.FirstOffset >= a)) {
			throw new System.Exception();
		}

		if ((a > (ulong)0) && (this.ThirdOffset >= a)) {
			throw new System.Exception();
		}
	}

}
