using System;
using System.Diagnostics;
using OpenGL;

namespace devDept.Graphics
{
	/// <summary>
	/// Owns up to three buffer objects. One holds vertices, normals and texture coordinates back to
	/// back, one holds indices and one holds colors. A handle stays 0 when its buffer is unused.
	/// </summary>
	public class OGLEntityBuffer : IDisposable
	{
		/// <summary>
		/// Gets the handle of the VBO containing vertices.
		/// </summary>
		public int vertexBuffer = 0;

		/// <summary>
		/// Gets the handle of the VBO containing colors.
		/// </summary>
		public int colorBuffer = 0;

		/// <summary>
		/// Gets the handle of the VBO containing indexes.
		/// </summary>
		public int indexBuffer = 0;

		/// <summary>
		/// Gets the streamed vertices size.
		/// </summary>
		public int verticesSize = 0;
		
		/// <summary>
		/// Gets the streamed vertices normals size.
		/// </summary>
		public int normalsSize = 0;

		/// <summary>
		/// Gets the indices count.
		/// </summary>
		public int indicesCount = 0;

		/// <summary>
		/// Gets the texture coordinates size.
		/// </summary>
		public int textureCoordsSize = 0;

		public int texCoordComponents;

		public int nVertices;

		public int numberOfCoordPerVertex;

		public int coordinateType;

		public primitiveType elementMode;

		/// <summary>
		/// Gets the component per color count.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int colorCount = 0;

		/// <summary>
		/// Use constant colors.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool ignoreColorBuffer = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="OGLEntityBuffer"/> class.
		/// </summary>
		public OGLEntityBuffer()
		{
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// OpenGL ignores zero handles, so buffers that were never created need no check here.
			gl.DeleteBuffersARB(new int[] { this.vertexBuffer, this.indexBuffer, this.colorBuffer });
			this.vertexBuffer = 0;
			this.indexBuffer = 0;
			this.colorBuffer = 0;
		}

		internal void UpdateData(VBOParamsBase vboParams)
		{
			// No buffers are generated here. Vertex and color data are written into the existing
			// storage, so they must not exceed the sizes allocated by CreateBuffers.
			AddStreamed(vboParams, true, false);
		}

		internal void CreateBuffers(VBOParamsBase vboParams, bool dynamic)
		{
			AddStreamed(vboParams, dynamic, true);
		}

		/// <summary>
		/// https://www.khronos.org/opengl/wiki/VBO_-_The_Code
		/// </summary>
		/// <param name="vboParams"></param>
		/// <param name="dynamic"></param>
		/// <param name="staticDraw"></param>
		private void AddStreamed(VBOParamsBase vboParams, bool dynamic, bool staticDraw)
		{
			this.coordinateType = gl.FLOAT;

			this.numberOfCoordPerVertex = vboParams.numberOfCoordPerVertex;
			this.elementMode = vboParams.primitiveMode;

			int countIndex = 0;
			int count = 1;

			var useIndices = vboParams.indices != null;
			var useColors = false;
			var useTextureCoords = false;

			// The vertex buffer always exists. Index and color buffers are added only when their
			// data is present.
			if (useIndices)
				count++;

			// Vertices are counted as triples of floats, so 12 floats give 4 vertices.
			this.nVertices = vboParams.vertices.Length / 3;

			// count what we want
			if (vboParams is VBOParams && ((VBOParams)vboParams).colors != null)
			{
				useColors = true;
				count++;
			}
			else if (vboParams is VBOParamsTexture && ((VBOParamsTexture)vboParams).TextureCoordinates != null)
			{
				useTextureCoords = true;

				var textureCnt = ((VBOParamsTexture)vboParams).TextureCoordinates.Length;

				this.textureCoordsSize = textureCnt * 4;

				// There must be 1 or 2 floats per vertex. For example, 8 floats for 4 vertices
				// give 2 components. This needs at least one vertex.
				this.texCoordComponents = textureCnt / this.nVertices;

				if (textureCnt != this.nVertices && textureCnt != 2 * this.nVertices)
					throw new GraphicsException("TextureCoordinates array length incorrect");
			}

			countIndex = 0;

			int[] ids = null;

			// generate GL objects
			if (staticDraw)
			{
				ids = gl.GenBuffersARB(count);

				this.vertexBuffer = ids[countIndex++];
				if (useIndices)
					this.indexBuffer = ids[countIndex++];
				if (useColors)
					this.colorBuffer = ids[countIndex++];
			}

			// Step 2: bind and load the index array
			if (useIndices)
			{
				this.indicesCount = vboParams.indices.Length;

				gl.BindBufferARB(gl.ELEMENT_ARRAY_BUFFER_ARB, this.indexBuffer);
				gl.BufferData(gl.ELEMENT_ARRAY_BUFFER_ARB, vboParams.indices.Length * sizeof(int), vboParams.indices, dynamic ? gl.STREAM_DRAW_ARB : gl.STATIC_DRAW_ARB);
				gl.BindBufferARB(gl.ELEMENT_ARRAY_BUFFER_ARB, 0);
			}

			this.verticesSize = vboParams.vertices.Length * sizeof(float);
			this.normalsSize = vboParams.normals == null ? 0 : vboParams.normals.Length * sizeof(float);

			// Step 3: bind and load the vertices and the normals
			gl.BindBufferARB(gl.ARRAY_BUFFER, this.vertexBuffer);
			// Storage is sized for all three blocks at once. For 4 vertices, vertices and normals
			// take 48 bytes each, so the texture coordinates start at byte 96.
			if (staticDraw)
				gl.BufferData(gl.ARRAY_BUFFER, this.verticesSize + this.normalsSize + this.textureCoordsSize, IntPtr.Zero, dynamic ? gl.STREAM_DRAW_ARB : gl.STATIC_DRAW_ARB);
			gl.BufferSubData(gl.ARRAY_BUFFER, 0, this.verticesSize, vboParams.vertices);
			// With no normals the size is 0 and nothing is written.
			gl.BufferSubData(gl.ARRAY_BUFFER, this.verticesSize, this.normalsSize, vboParams.normals);

			// Here also the texture coordinates are loaded in the same VBO
			if (useTextureCoords)
				gl.BufferSubData(gl.ARRAY_BUFFER, this.verticesSize + this.normalsSize, this.textureCoordsSize, ((VBOParamsTexture)vboParams).TextureCoordinates);
			// load the color data
			else if (useColors)
			{
				gl.BindBufferARB(gl.ARRAY_BUFFER, this.colorBuffer);
				var colors = ((VBOParams)vboParams).colors;
				if (staticDraw)
					gl.BufferData(gl.ARRAY_BUFFER, colors.Length, colors, dynamic ? gl.STREAM_DRAW_ARB : gl.STATIC_DRAW_ARB);
				else
					gl.BufferSubData(gl.ARRAY_BUFFER, 0, colors.Length, colors);
				// Colors are bytes, so this is components per vertex: 400 bytes for 100 vertices
				// gives 4. Render uses the color array only when this is at least 3.
				this.colorCount = colors.Length / this.nVertices;
			}

			gl.BindBufferARB(gl.ARRAY_BUFFER, 0);
		}

		internal void Render(OglRenderContext renderContext, primitiveType primitiveMode, uint? startIndex, uint? count)
		{
			if (primitiveMode == primitiveType.noType)
				primitiveMode = this.elementMode;

			int mode;
			switch (primitiveMode)
			{
				case primitiveType.points:
					mode = gl.POINTS;
					break;
				case primitiveType.lines:
					mode = gl.LINES;
					break;
				case primitiveType.triangles:
					mode = gl.TRIANGLES;
					break;
				case primitiveType.lineStrip:
					mode = gl.LINE_STRIP;
					break;
				default:
					throw new GraphicsException("Unsupported primitive type");
			}
			
			gl.BindBufferARB(gl.ARRAY_BUFFER, this.vertexBuffer);

			gl.EnableClientState(gl.VERTEX_ARRAY);
			gl.VertexPointer(this.numberOfCoordPerVertex, this.coordinateType, 0, 0);

			if (this.normalsSize > 0)
			{
				gl.EnableClientState(gl.NORMAL_ARRAY);
				gl.NormalPointer(this.coordinateType, 0, this.verticesSize);
			}

			// Saved so the mode switched for per-vertex colors can be restored after the draw.
			var cmm = renderContext.ColorMaterialMode;

			if (this.textureCoordsSize > 0)
			{
				gl.EnableClientState(gl.TEXTURE_COORD_ARRAY);
				gl.TexCoordPointer(this.texCoordComponents, this.coordinateType, 0, this.verticesSize + this.normalsSize);
			}

			if (this.colorBuffer > 0 && !this.ignoreColorBuffer && colorCount >= 3)
			{
				gl.EnableClientState(gl.COLOR_ARRAY);
				gl.BindBufferARB(gl.ARRAY_BUFFER, this.colorBuffer);
				gl.ColorPointer(this.colorCount, gl.UNSIGNED_BYTE, 0, 0);
				renderContext.ColorMaterialMode = colorMaterialType.ambientAndDiffuse;
			}

			var isRange = count.HasValue && startIndex.HasValue;

			if (this.indexBuffer > 0)
			{
				gl.BindBufferARB(gl.ELEMENT_ARRAY_BUFFER_ARB, this.indexBuffer);
				// The offset is in bytes and indices are 4-byte ints, so a startIndex of 6 starts
				// at byte 24. A range is used only when both values are given.
				gl.DrawElements(mode, isRange ? (int)count.Value : this.indicesCount, gl.UNSIGNED_INT, (isRange ? (int)startIndex.Value : 0) * 4);
			}
			else
				gl.DrawArrays(mode, isRange ? (int)startIndex.Value : 0, isRange ? (int)count.Value : this.nVertices);

			// All four arrays are disabled even if they were not enabled, so no later draw reads
			// pointers into this buffer.
			gl.DisableClientState(gl.VERTEX_ARRAY);
			gl.DisableClientState(gl.NORMAL_ARRAY);
			gl.DisableClientState(gl.TEXTURE_COORD_ARRAY);
			gl.DisableClientState(gl.COLOR_ARRAY);

			if (cmm != renderContext.ColorMaterialMode)
				renderContext.ColorMaterialMode = cmm;

			gl.BindBufferARB(gl.ARRAY_BUFFER, 0);
			gl.BindBufferARB(gl.ELEMENT_ARRAY_BUFFER_ARB, 0);
		}
	}
}
