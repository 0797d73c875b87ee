/*
 * Writes a boundary-representation record as a tree of numbered child records. Prepare numbers the
 * models table, then the vertices array, then each face and one block per face array, adding each
 * to children and keeping the block numbers in Indices. WriteFlagEntry writes those numbers with
 * flip flags, and ProcessChildren reads the same field layout back into Indices and
 * vertexIndexesFlip. Prepare or ProcessChildren must run before WriteFlagEntry, which reads
 * Indices[0].
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

internal sealed class BrepEntityRecord : Entity2 {
	/// <summary>
	/// One block number per face array; vertexIndexesFlip holds the matching flag at the same
	/// position.
	/// </summary>
	public int[] Indices;
	public bool[] vertexIndexesFlip;

	private PointCloudRecord UmodelsTable;
	private CompositeEntity UverticesArrays;
	private FaceEntity2[][] modelVertices;
	
	/// <summary>
	/// Used when reading a record back; ProcessChildren then fills Indices and vertexIndexesFlip.
	/// </summary>
	public BrepEntityRecord(int blockIndex, int nEntityDataindex, int propertyListIndex, int blockForPropertyListIndex, bool fillMode, bool hidden, int geometryLayerIndex)
		: base (blockIndex, nEntityDataindex, propertyListIndex, blockForPropertyListIndex, fillMode, hidden, geometryLayerIndex) {
	}
	/// <summary>
	/// Used when writing; the table, vertices array and face arrays are numbered later, by Prepare.
	/// </summary>
	public BrepEntityRecord(PointCloudRecord modelsTable, CompositeEntity verticesArrays, FaceEntity2[][] modelVertices, bool fillMode, string uniqueId, System.Drawing.Color color)
		: base (StringResources.GetString(923233388), fillMode, uniqueId, color) {
		this.UmodelsTable = modelsTable;
		this.UverticesArrays = verticesArrays;
		this.modelVertices = modelVertices;

		this.isFlagged = 186;
		this.label = StringResources.GetString(923233373);
	}

	#region Methods

	public override void Prepare(ref int index, string stringForUString) {
		base.Prepare(ref index, stringForUString);

		// Taken before the table is numbered and passed to UverticesArrays.SetAllCoordinates, so
		// the vertices array gets the index as it stood for the table.
		int UmodelsTableIndex = index;

		UmodelsTable.AssignNumber(ref index);
		UmodelsTable.SetName(StringResources.GetString(923229361));
		children.Add(UmodelsTable);

		UverticesArrays.SetAllCoordinates(UmodelsTableIndex);
		UverticesArrays.Prepare(ref index, stringForUString);

		int UverticesArraysIndex = index;

		UverticesArrays.AssignNumber(ref index);
		UverticesArrays.SetName(StringResources.GetString(923229361));
		children.Add(UverticesArrays);

		Indices = new int[modelVertices.Length];
		vertexIndexesFlip = new bool[modelVertices.Length];

		for (int nPolylineArray = 0; nPolylineArray < modelVertices.Length; nPolylineArray++) {

			Indices[nPolylineArray] = writePolylineArray(modelVertices[nPolylineArray], ref index, UverticesArraysIndex);
			// Prepare sets every flip flag to true; only ProcessChildren can bring in false.
			vertexIndexesFlip[nPolylineArray] = true;
		}
	}

	/// <summary>
	/// Prepares and numbers each face in turn. It tags each face with the vertices array index and
	/// records its Reversed flag and the index after its Prepare. An ElementBlock then gathers
	/// those indices and flags, and the index taken before the block is numbered is returned.
	/// </summary>
	private int writePolylineArray(FaceEntity2[] polylineArray, ref int index , int UverticesArraysIndex) {
		int numberOfVertices = polylineArray.Length;
		int[] faceIndexes = new int[numberOfVertices];
		bool[] reversedFlags = new bool[numberOfVertices];
		for (int nVertex = 0; nVertex < numberOfVertices; nVertex++) {
			FaceEntity2 face = polylineArray[nVertex];
			face.Level = UverticesArraysIndex;
			reversedFlags[nVertex] = face.Reversed;
			face.Prepare(ref index, suffix);
			faceIndexes[nVertex] = index;
			face.AssignNumber(ref index);
			face.SetName(StringResources.GetString(923229361));
			children.Add(face);
		}

		ElementBlock vertexIndexesBList = new ElementBlock(faceIndexes, reversedFlags, suffix);

		int startIndex = index;

		vertexIndexesBList.AssignNumber(ref index);
		vertexIndexesBList.SetName(StringResources.GetString(923229361));
		children.Add(vertexIndexesBList);

		return startIndex;
	}

	public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> theIndices) {
		base.WriteFlagEntry(theIndices);

		// Layout: the first index and flip, the count of the remaining arrays, then an index and
		// flip for each; the last field ends with ';'. Three arrays give I0,F0,2,I1,F1,I2,F2; and
		// one array gives I0,F0,0;
		AppendNumber(this.Indices[0], ',');
		AppendNumber(Convert.ToByte(this.vertexIndexesFlip[0]), ',');

		AppendNumber(this.Indices.Length - 1, this.Indices.Length > 1 ? ',' : ';');
		int numberOfArrays = this.Indices.Length;
		for (int nPolyLineArray = 1; nPolyLineArray < numberOfArrays - 1; nPolyLineArray++) {
			AppendNumber(this.Indices[nPolyLineArray], ',');
			AppendNumber(Convert.ToByte(this.vertexIndexesFlip[nPolyLineArray]), ',');
		}

		if (numberOfArrays > 1) {
			AppendNumber(this.Indices[numberOfArrays - 1], ',');
			AppendNumber(Convert.ToByte(this.vertexIndexesFlip[numberOfArrays - 1]), ';');
		}
	}

	public override void ProcessChildren(string undoString, List<Entity2> entities) {
		// The pre-increments skip strings[0]; the fields are read in the order WriteFlagEntry
		// writes them.
		string[] strings = SplitFields(undoString);

		int baseIndex = 0;

		int firstIndex = StringCodec.ParseLengthPrefix(strings[++baseIndex]);
		bool firstFlip = StringCodec.ParseLengthPrefix(strings[++baseIndex]) == 1;

		int numberOfPolyline = StringCodec.ParseLengthPrefix(strings[++baseIndex]);
		Indices = new int[numberOfPolyline + 1];
		vertexIndexesFlip = new bool[numberOfPolyline + 1];

		Indices[0] = firstIndex;
		vertexIndexesFlip[0] = firstFlip;

		for (int nIndex = 0; nIndex < numberOfPolyline; nIndex++) {
			Indices[nIndex + 1] = StringCodec.ParseLengthPrefix(strings[++baseIndex]);
			vertexIndexesFlip[nIndex + 1] = StringCodec.ParseLengthPrefix(strings[++baseIndex]) == 1;
		}
	}
	#endregion
}
