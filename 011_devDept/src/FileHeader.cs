using System;

internal sealed class ProjectedEntity : HiddenLineWireData {

	public ProjectedEntity() : base() {
	}

	public ProjectedEntity(devDept.Eyeshot.Entities.Entity a, System.Collections.Generic.Stack<devDept.Eyeshot.Entities.BlockReference> b) : base(a, b) {
	}

	/// <summary>
	/// Overwrites the third column of every row in ScreenVertices with a, so all projected vertices
	/// end up at one depth.
	/// </summary>
	internal void SetAllZ(double a) {
		int b = this.ScreenVertices.GetLength(0);

		for (int c = 0; c < b; c++) {
			this.ScreenVertices[c, 2] = a;
		}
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

	/// <summary>
	/// Every failed check throws a plain Exception; when a is zero, only the signature,
	/// reserved-byte and alignment checks run.
	/// </summary>
	public void Validate(ulong a) {
		if (this.Signature != PageKind.Header) {
			throw new System.Exception();
		}

		for (int b = 0; b < this.Reserved.Length; b++) {
			if (this.Reserved[b] != 0) {
				throw new System.Exception();
			}
		}

		// FirstOffset must be a multiple of 4: 12 & 3 is 0 and passes, while 14 & 3 is 2 and
		// throws.
		if ((this.FirstOffset & (ulong)3) != 0) {
			throw new System.Exception();
		}

		if ((a > (ulong)0) && (this.FirstOffset >= a)) {
			throw new System.Exception();
		}

		// SecondOffset is not range-checked here.
		if ((a > (ulong)0) && (this.ThirdOffset >= a)) {
			throw new System.Exception();
		}
	}

}
