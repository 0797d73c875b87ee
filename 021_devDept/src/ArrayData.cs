using System;

internal sealed class ArrayData {
	private IndexRecord record;
	private int[] dimensions;

	public ArrayData(IndexRecord record, int[] dimensions) {
		this.record = record;
		this.dimensions = dimensions;
	}

	public int Rank() {
		return record.GetKind();
	}

	public int[] Dimensions() {
		return dimensions;
	}

	public int[] Strides() {
		return record.GetEntries();
	}

	public ArrayData Clone() {
		return new ArrayData(record.Clone(), DataConversion.CloneArray(dimensions));
	}

	public static ArrayData Read(EntitySnapshot snapshot) {
		ByteBuffer buffer = snapshot.GetSource();
		IndexRecord record = IndexRecord.Read(snapshot);
		int version = -1;

		// A version field is present only when the scale is 9 or more; only version 1 is accepted.
		if (snapshot.GetScale() >= 9d) {
			version = buffer.ReadUShortCount();

			if (version != 1) {
				throw new ArgumentException(StringResolver.Lookup(966225575) + version.ToString());
			}
		}

		// The rank count comes first, followed by one count for each dimension.
		int[] dims = new int[buffer.ReadCount()];

		for (int i = 0; i < dims.Length; i++) {
			dims[i] = buffer.ReadCount();
		}

		return new ArrayData(record, dims);
	}
}
