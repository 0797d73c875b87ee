/*
 * Holds the face, edge and vertex arrays together with separate counts, and nothing here ties a
 * count to its array length.
 */
namespace devDept.Eyeshot
{
	internal sealed class MeshData
	{
		public uint FaceCount;

		public FrameRecord[] Faces;

		public uint EdgeCount;

		public GroupRecord[] Edges;

		public uint VertexCount;

		public BlockInfo[] Vertices;
	}
}
