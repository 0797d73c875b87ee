using System;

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
