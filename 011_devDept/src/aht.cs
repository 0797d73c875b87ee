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
		return (b.jif(a) >= c[0]) && (b.jif(a + 1) >= c[1]) && (b.jif(a + 2) >= c[2]) && (b.jif(a) <= c[3]) && (b.jif(a + 1) <= c[4]) && (b.jif(a + 2) <= c[5]);
	}

}

internal sealed class GlyphRecord {

	public HatchData Style;

	public char StartChar;

	public char EndChar;

	public Point2D3 Origin;

	public Point2D3 Advance;

	public Point2D3 Extent;

	public double Ascent;

	public double Descent;

	public double Width;

	public char Kind;

	public Point2D3 Outline;

	public double Scale;

	public uint Flags;

	public char Left;

	public char Right;

	public uint PointCount;

	public uint DataOffset;

	public double[] Coordinates;

	public RunEntry[] Segments;

	public uint Tag;

	public Point2D3[] Points;

	public Point2D3 Minimum;

	public Point2D3 Maximum;

	public GlyphRecord() {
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


internal sealed class VersionedHeader : ICountable {

	private int count;

	public VersionedHeader(int a, int b, long c) : base() {
		this.count = a;
	}

	public static VersionedHeader Read(ParameterBlock a) {
		ByteBuffer b = a.GetSource();
		int e = b.ReadAlignedInt();
		int c = -1;

		// From scale 9 on, a version short equal to 1 and two padding bytes come before the
		// trailing unsigned value; older data goes straight to it.
		if (a.GetScale() >= 9) {
			c = b.ReadAlignedShort();

			if (c != 1) {
				throw new System.ArgumentException(StringResources.GetString(923153188) + c.ToString());
			}

			b.ReadAlignedBytes(2);
		}

		// Only the first integer is kept as the count; the version and this value are passed to
		// the constructor but not stored.
		long d = b.ReadAlignedUInt();
		return new VersionedHeader(e, c, d);
	}

	public int Count() {
		return this.count;
	}

}

internal static class MathUtilities {

	/// <summary>
	/// Cofactor expansion along column 0 of the 3×3 matrix.
	/// </summary>
	public static double Determinant3x3(Matrix2 a) {
		double b = a.uya(1, 1);
		double c = a.uya(0, 1);
		double d = a.uya(2, 1);
		double e = a.uya(2, 2);
		double f = a.uya(1, 2);
		double g = a.uya(0, 2);
		return (((a.uya(0, 0) * ((b * e) - (d * f))) - (a.uya(1, 0) * ((c * e) - (d * g)))) + (a.uya(2, 0) * ((c * f) - (b * g))));
	}

	public static uint MaxDepth(PixelGrid a) {
		uint b = 0;

		if (a.HasContiguousRows()) {
			b = VectorMath.Min(a);
		} else {
			MathUtilities.UpdateMaxDepth(a, ref b);
		}

		return b;
	}

	public static void UpdateMaxDepth(PixelGrid a, ref uint b) {
		for (uint c = a.GetBaseOffset(); c < a.GetEndOffset(); c++) {
			uint d = MathUtilities.MaxDepth(a);
			b = System.Math.Max(b, d);
		}

	}

}

internal sealed class TransformedShape : GraphNode {

	private ShapeInfo shape;

	private int version;

	private devDept.Geometry.Transformation transformation;

	public TransformedShape(ShapeInfo a, int b, devDept.Geometry.Transformation c) {
		this.shape = a;
		this.version = b;
		this.transformation = c;
	}

	public override int Count() {
		return this.shape.Count();
	}

	public override int[] GetShape() {
		return new System.Int32[0];
	}

	public override int[] GetStrides() {
		return new System.Int32[0];
	}

	public devDept.Geometry.Transformation GetTransformation() {
		return this.transformation;
	}

	public override GraphNode CloneWith(GraphNode a) {
		TransformedShape b = new TransformedShape(this.shape.CloneWith(), this.version, (devDept.Geometry.Transformation)this.transformation.Clone());
		b.SetDependencies(this.GetDependencies());
		b.__n003764cfeacd6104e9086361(this.__nadde2a13a737439ad35409eb());
		b.__n660c11a203f6d9dc850feeca(a);

		foreach (GraphNode c in this.__n26a10fe0dceac3296ebf6991()) {
			b.AddChild(c.CloneWith(b));
		}

		return b;
	}

	public static TransformedShape Read(ParameterBlock a, int b) {
		ByteBuffer h = a.GetSource();
		int i = h.GetPosition();
		ShapeInfo j = ShapeInfo.gnf(a);
		int k = -1;

		// The version short is present only when the scale is at least 9.5; otherwise k stays -1
		// and is passed on as the version.
		if (a.GetScale() >= 9.5) {
			k = h.ReadAlignedShort();

			if (k != 1) {
				throw new System.ArgumentException(StringResources.GetString(923153188) + k.ToString());
			}
		}

		int l = h.ReadAlignedUShort();
		// Elements whose flag bit is clear keep their identity value, so a flag word of zero
		// yields the identity transformation.
		float[] m = new float[] {1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1};
		// Bytes of the record still unread after the shape info, optional version and flag word,
		// given that b is the record's total size.
		int n = b - (h.GetPosition() - i);
		int o = 0;
		bool p = false;
		int q = l;

		// Counts the set bits among the top 16 of the flag word, one per matrix element the record
		// stores.
		for (int r = 0; r < m.Length; r++) {
			if ((q & 32768) != 0) {
				o++;
			}

			q <<= 1;
		}

		// Eight bytes per present element means the record holds doubles; any other remaining size
		// is read as four-byte floats. For example, with 3 flag bits set and 24 bytes left,
		// doubles are read.
		if (n == (8 * o)) {
			p = true;
		}

		// Walks the flag bits from bit 15 downward in step with the elements; shifting l left each
		// time keeps the tested bit at 32768.
		for (int g = 0; g < m.Length; g++) {
			if ((l & 32768) != 0) {
				if (p) {
					m[g] = (float)h.ReadAlignedDouble();
				} else {
					m[g] = h.ReadAlignedFloat();
				}

			}

			l <<= 1;
		}

		// Element g of the file array becomes row g%4, column g/4 of the transformation, so the
		// sixteen values are stored column by column; flag bit 15 maps to element 0.
		devDept.Geometry.Transformation bd = new devDept.Geometry.Transformation(new System.Double[] {m[0], m[4], m[8], m[12], m[1], m[5], m[9], m[13], m[2], m[6], m[10], m[14], m[3], m[7], m[11], m[15]}, true);
		return new TransformedShape(j, k, bd);
	}

}
