/*
 * Holds an identifier made of one 32-bit value, two 16-bit values and eight bytes, read in that
 * order from a snapshot's buffer. It prints as eleven hyphen-joined fields, each formatted with
 * the same looked-up format string.
 */
using System.Text;

internal sealed class DeviceKey {
	private long _a;
	private int _b;
	private int _c;
	private int _d;
	private int _e;
	private int _f;
	private int _g;
	private int _h;
	private int _i;
	private int _j;
	private int _k;

	public DeviceKey(long a, int b, int c, int d, int e, int f, int g, int h, int i, int j, int k) {
		_a = a;
		_b = b;
		_c = c;
		_d = d;
		_e = e;
		_f = f;
		_g = g;
		_h = h;
		_i = i;
		_j = j;
		_k = k;
	}

	public override string ToString() {
		StringBuilder builder = new StringBuilder();
		builder.Append(_a.ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append(_b.ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append(_c.ToString(StringResolver.Lookup(966225704))).Append('-');
		// Only the low 8 bits of the eight byte fields are printed, so a stored -1 prints as 255
		// rather than a negative number; _a, _b and _c are printed unmasked.
		builder.Append((_d & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_e & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_f & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_g & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_h & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_i & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_j & 0xff).ToString(StringResolver.Lookup(966225704))).Append('-');
		builder.Append((_k & 0xff).ToString(StringResolver.Lookup(966225704)));
		return builder.ToString();
	}

	public static DeviceKey Read(EntitySnapshot snapshot) {
		ByteBuffer buffer = snapshot.GetSource();
		// C# evaluates arguments left to right, so the buffer is read in parameter order, and
		// moving one argument would shift every later field.
		return new DeviceKey(buffer.ReadUInt32(), buffer.ReadUShort(), buffer.ReadUShort(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue(), buffer.ReadByteValue());
	}
}
