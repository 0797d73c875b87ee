using System;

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
		return this.shape.GetKind();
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
		TransformedShape b = new TransformedShape(this.shape.Copy(), this.version, (devDept.Geometry.Transformation)this.transformation.Clone());
		b.SetDependencies(this.GetDependencies());
		b.SetMappings(this.GetMappings());
		b.SetParent(a);

		foreach (GraphNode c in this.GetChildren()) {
			b.AddChild(c.CloneWith(b));
		}

		return b;
	}

	public static TransformedShape Read(ParameterBlock a, int b) {
		ByteBuffer h = a.GetSource();
		int i = h.GetPosition();
		ShapeInfo j = ShapeInfo.Read(a);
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
		devDept.Geometry.Transformation bd = new devDept.Geometry.Transformation(new System.Double[] {m[0], m[4], m[8], m[12], m[1], m[5], m[9], m[13], m[2], m[6], m[10], m[14], m[3], m[7], m[11], m[15]});
		return new TransformedShape(j, k, bd);
	}

}
