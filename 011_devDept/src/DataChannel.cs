/*
 * Wraps a FeatureFile opened from a path and options, and forwards each call to it unchanged.
 * Several names differ from what they return: GetPosition gives the layer count, GetLength the
 * item count, Accept writes a header, Configure reads an item into a block and Bind reads item
 * metadata. Both OpenStream overloads create a feature set for an index and key, one from a row
 * buffer and one from column buffers.
 */
#pragma warning disable 1591

internal sealed class DataChannel {

	#region Fields (public only)
	protected FeatureFile engine;
	#endregion Fields (public only)

	#region Constructors
	public DataChannel(string path, ReaderOptions options) {
		engine = new FeatureFile(path, options);
	}
	#endregion Constructors

	#region Methods

	#region Methods (public)

	public bool IsActive() {
		return engine.IsArchiveValid();
	}

	public long GetPosition() {
		return engine.GetLayerCount();
	}

	public long GetLength() {
		return engine.GetItemCount();
	}

	public bool Accept(AppSettings settings) {
		return engine.WriteHeader(settings);
	}

	public bool Configure(int index, DataBlock2 block) {
		return engine.ReadItem(index, block);
	}

	public FeatureSet OpenStream(int index, ulong key, FloatRowBuffer buffer) {
		return engine.CreateFeatureSet(index, key, buffer);
	}

	public FeatureSet OpenStream(int index, ulong key, ColumnBuffers buffers) {
		return engine.CreateFeatureSet(index, key, buffers);
	}

	public bool Bind(int index, ProjectRecord record) {
		return engine.ReadItemMeta(index, record);
	}

	public bool ReadRecord(int index, out ChunkRef chunk, out ExtentKind kind, out long start, out long length, out long size, out ExtentKind first, out ExtentKind second) {
		return engine.TryReadGeometry(index, out chunk, out kind, out start, out length, out size, out first, out second);
	}

	public long WriteRecord(int index, ChunkRef chunk, ExtentKind kind, byte[] data, int count, long position) {
		return engine.WriteGeometry(index, chunk, kind, data, count, position);
	}
	#endregion Methods (public)

	#endregion Methods
}
