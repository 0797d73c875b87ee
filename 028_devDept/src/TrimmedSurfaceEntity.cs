/// <summary>
/// Writes and reads an IGES type 144 trimmed surface entity. On export, CreateChildren must run
/// before BuildParameterString. It numbers each boundary entity, wraps each one in an
/// AssociatedEntity tied to SourceIndex, and records the wrappers' numbers: ClosingIndex for the
/// first boundary and ChildIndices for the rest. ReadParameterData fills the same fields from
/// parsed parameters and passes each referenced index to MarkDependent.
/// </summary>
internal sealed class TrimmedSurfaceEntity : devDept.Eyeshot.Iges.Entity {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int SourceIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int[] ChildIndices;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsFlagged;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	int childCount;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int ClosingIndex;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	devDept.Eyeshot.Iges.Entity[] boundaryEntities;
	public TrimmedSurfaceEntity(int sourceIndex, devDept.Eyeshot.Iges.Entity[] entities, bool flag, string name, System.Drawing.Color color)
		: base(StringResolver.GetString(-436470304), flag, name, color) {
		SourceIndex = sourceIndex;
		boundaryEntities = entities;
		// The first boundary entity fills the closing slot, so one slot is kept for each boundary
		// after it.
		ChildIndices = new int[entities.Length - 1];
		entityTypeNumber = 144;
		entityLabel = StringResolver.GetString(-436278093);
	}

	public TrimmedSurfaceEntity(int a, int p, int fg, int clr, bool s, bool b7, int size) : base(a, p, fg, clr, s, b7, size) { }

	/// <summary>
	/// Writes SourceIndex, the constant 1, the number of child indices, ClosingIndex and then each
	/// child index, with ';' after whichever comes last. Example: with three children, the third
	/// child takes the ';', and with none, ClosingIndex takes it.
	/// </summary>
	public override void BuildParameterString(System.Collections.Generic.Dictionary<string, int> i) {
		base.BuildParameterString(i);
		AddIntegerParameter(SourceIndex, ',');
		AddIntegerParameter(1, ',');
		AddIntegerParameter(ChildIndices.Length, ',');
		if (ChildIndices.Length != 0) AddIntegerParameter(ClosingIndex, ',');
		else AddIntegerParameter(ClosingIndex, ';');
		int m = ChildIndices.Length - 1;
		if (ChildIndices.Length > 1) {
			for (int n = 0; n < ChildIndices.Length - 1; n++) {
				AddIntegerParameter(ChildIndices[n], ',');
			}

			AddIntegerParameter(ChildIndices[m], ';');
		} else if (ChildIndices.Length == 1) {
			AddIntegerParameter(ChildIndices[m], ';');
		}
	}

	public override void CreateChildren(ref int sequence, string endOfLine) {
		base.CreateChildren(ref sequence, endOfLine);

		var begin = boundaryEntities[0];
		begin.CreateChildren(ref sequence, endOfLine);
		// Read after the boundary's own children are numbered but before AssignID, so this is the
		// number the boundary itself receives, which the wrapper then references.
		var beginSequence = sequence;
		begin.AssignID(ref sequence);
		begin.StatusNumber = StringResolver.GetString(-436284990);
		children.Add(begin);
		var pa = new AssociatedEntity(SourceIndex, 0, beginSequence, endOfLine);
		pa.CreateChildren(ref sequence, endOfLine);
		// Taken just before the wrapper's AssignID, so ClosingIndex names the wrapper rather than
		// the boundary entity.
		ClosingIndex = sequence;
		pa.AssignID(ref sequence);
		pa.StatusNumber = StringResolver.GetString(-436284990);
		children.Add(pa);
		for (int w = 1; w < boundaryEntities.Length; w++) {
			var im = boundaryEntities[w];
			im.CreateChildren(ref sequence, endOfLine);
			var imSequence = sequence;
			im.AssignID(ref sequence);
			im.StatusNumber = StringResolver.GetString(-436284990);
			children.Add(im);
			var ce = new AssociatedEntity(SourceIndex, 0, imSequence, endOfLine);
			ce.CreateChildren(ref sequence, endOfLine);
			// Boundary w goes into slot w - 1 because boundaryEntities[0] was used for the closing
			// boundary.
			ChildIndices[w - 1] = sequence;
			ce.AssignID(ref sequence);
			ce.StatusNumber = StringResolver.GetString(-436284990);
			children.Add(ce);
		}
	}

	public override void ReadParameterData(string data, System.Collections.Generic.List<devDept.Eyeshot.Iges.Entity> arg) {
		string[] datas = devDept.Eyeshot.Iges.Entity.ajnm(data);
		SourceIndex = IntParser.jif(datas[1]);
		MarkDependent(SourceIndex, arg);
		// Only the value 1 sets the flag.
		IsFlagged = IntParser.jif(datas[2]) == 1 ? true : false;
		childCount = IntParser.jif(datas[3]);
		ClosingIndex = IntParser.jif(datas[4]);
		MarkDependent(ClosingIndex, arg);
		// Rejects a count larger than the remaining fields; for example, eight fields allow at
		// most three child indices, at positions 5 to 7.
		if (childCount > datas.Length - 5) throw new System.IndexOutOfRangeException();
		ChildIndices = new int[childCount];
		if (childCount > 0) {
			for (int w = 0; w < ChildIndices.Length; w++) {
				ChildIndices[w] = IntParser.jif(datas[5 + w]);
				MarkDependent(ChildIndices[w], arg);
			}
		}
	}
}
