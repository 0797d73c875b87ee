/*
 * Reads a 3D Studio binary stream into Eyeshot meshes and materials. OpenStream checks the main
 * header, then walks the chunk tree. Each chunk starts with a 16-bit id and a 32-bit length that
 * counts its own 6-byte header, and each reader either parses the children it knows or skips the
 * body by that length. Material chunks fill Materials, and triangle object chunks build meshes
 * into _entities and into block entries keyed by object name. Keyframer chunks copy the name,
 * pivot and last track values into those same entries through tempBlockRef; since both paths look
 * up or create entries in blockReferenceBag, either kind of chunk may come first.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Imports a 3DS file.
	/// <a href="http://www.the3dstudio.com/_3d_studio_release_/3d_studio_file_format/3d_studio__file_format.aspx">3D Studio File Format</a>
	/// </summary>
	public partial class Read3DS : ReadFileAsyncWithMaterials
	{
		#region Constructors
		/// <summary>
		/// Creates new instance of Read3DS class.
		/// </summary>
		/// <param name="fileName">File name.</param>
		public Read3DS(string fileName) : base(fileName) { }

		/// <summary>
		/// Creates new instance of Read3DS class.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="smoothingAngle">Angle between normals expressed in radians.</param>
		public Read3DS(string fileName, double smoothingAngle) : base(fileName)
		{
			SmoothingAngle = smoothingAngle;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Angle between normals expressed in radians.
		/// Default is 0.5
		/// </summary>
		public double SmoothingAngle
		{
			// Copied onto each Mesh built in _readTriObjChunk, so it has to be set before DoWork
			// runs.
			get { return smoothingAngle; }
			set { smoothingAngle = value; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Runs on the background worker; all parsing happens in OpenStream on the inherited
		/// Stream.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", null);
			OpenStream(Stream, worker, doWorkEventArgs);
		}

		private void OpenStream(Stream message, BackgroundWorker worker, DoWorkEventArgs e)
		{
			try
			{
				// The encoding only matters for character reads; names are read byte by byte in
				// _readString instead.
				using (BinaryReader reader = new BinaryReader(message, Encoding.ASCII))
				{
					long length = reader.BaseStream.Length;

					// The file must open with the main chunk id, and its length field must equal
					// the whole stream length; otherwise Result is false and nothing is parsed.
					if (_readUInt16(reader) == ChunkId.MAIN_3DS)  // "MM" -> Main chunk
					{
						if (_readUInt32(reader) != length)
						{
							errorLog.AppendLine(Strings.FileSizeMismatch);
							Result = false;
							return;
						}
					}
					else
					{
						errorLog.AppendLine(Strings.NotAValidMainChunk);
						Result = false;
						return;
					}

					bool result = true;

					// Top-level loop. Known container chunks are handed to their readers, which
					// read their body. EDIT_3DS is not skipped, so its children are read by this
					// same loop as if they were top-level chunks.
					while (reader.BaseStream.Position < reader.BaseStream.Length)
					{
						ChunkId chunkID = _readUInt16(reader);
						int length2 = _readUInt32(reader);

						switch (chunkID)
						{
							case ChunkId.EDIT_MATERIAL: // subchunk
								_readMaterialChunk(reader, length2);
								break;
							case ChunkId.NAMED_OBJECT: // subchunk
								_readNamedObjectChunk(reader, length2, worker);
								break;
							case ChunkId.KEYF_3DS: // subchunk
								_readMainChunk(reader, length2, worker);
								break;
							case ChunkId.EDIT_3DS: // subchunk
								break;
							default:
								// length2 counts the 6 header bytes already read, so only the
								// remaining body is skipped.
								_readUnsupportedChunk(reader, length2 - 6);
								break;
						}

						// A false return means the run was cancelled: Result becomes false, but
						// the meshes read so far are still published below.
						if (!UpdateProgressAndCheckCancelled((int)reader.BaseStream.Position, (int)reader.BaseStream.Length, ParsingText, worker, e, false))
						{
							result = false;
							break;
						}
					}
					UpdateProgressTo100(ParsingText, worker);

					// Holds every mesh built, whether or not it also went into a block entry.
					Entities = _entities.ToArray();

					Result = result;
				}
			}
			catch (Exception ex)
			{
				// A parse error only logs its message; Result is not set here, so it keeps the
				// value it already had.
				errorLog.AppendLine(ex.Message);
				errorLog.AppendLine();
			}
			finally
			{
				// Runs on both success and failure, so the input stream is released either way.
				CloseStream();
			}
		}

		private ChunkId _readUInt16(BinaryReader reader)
		{
			return (ChunkId)reader.ReadUInt16();
		}

		private int _readUInt32(BinaryReader reader)
		{
			return (int)reader.ReadUInt32();
		}

		/// <summary>
		/// Skips count bytes; every caller in this class drops the returned array.
		/// </summary>
		private byte[] _readUnsupportedChunk(BinaryReader reader, int count)
		{
			return reader.ReadBytes(count);
		}

		/// <summary>
		/// Reads the keyframer chunk.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="length">The length.</param>
		/// <param name="worker"></param>
		private void _readMainChunk(BinaryReader reader, int length, BackgroundWorker worker)
		{
			// bytesRead starts at 6 because length includes the parent header already consumed;
			// each child then adds its own full length.
			int bytesRead = 6;

			while (bytesRead < length)
			{
				ChunkId id = _readUInt16(reader);
				int chunkLen = _readUInt32(reader);

				bytesRead += chunkLen;

				switch (id)
				{
					case ChunkId.KEYF_OBJDES:
						_readKeyframeChunk(reader, chunkLen);
						// Each object description is merged into blockReferenceBag right after it
						// is parsed, while tempBlockRef still holds it.
						addBlockReference();
						break;
					default:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
				}
			}
		}

		/// <summary>
		/// Copies the keyframe data in tempBlockRef onto an existing entry with the same block
		/// name, or adds tempBlockRef itself as a new top-level entry. A missing pivot becomes the
		/// origin first.
		/// </summary>
		private void addBlockReference()
		{
			if (tempBlockRef.Position == null)
			{
				tempBlockRef.Position = new Point3D();
			}

			if (blockReferenceBag.ContainsKey(tempBlockRef.BlockName))
			{
				blockReferenceBag[tempBlockRef.BlockName].Flags = tempBlockRef.Flags;
				blockReferenceBag[tempBlockRef.BlockName].InstanceId = tempBlockRef.InstanceId;
				blockReferenceBag[tempBlockRef.BlockName].Position = tempBlockRef.Position;
				blockReferenceBag[tempBlockRef.BlockName].Translate = tempBlockRef.Translate;
				blockReferenceBag[tempBlockRef.BlockName].Rotate = tempBlockRef.Rotate;
				blockReferenceBag[tempBlockRef.BlockName].Scale = tempBlockRef.Scale;

				// An instance number of -1 marks the entry as top level; other values leave
				// IsTopLevel as it was.
				if (tempBlockRef.InstanceId == -1)
				{
					blockReferenceBag[tempBlockRef.BlockName].IsTopLevel = true;
				}
			}
			else
			{
				tempBlockRef.IsTopLevel = true;
				blockReferenceBag.Add(tempBlockRef.BlockName, tempBlockRef);
			}
		}

		/// <summary>
		/// Parses one object description into a fresh tempBlockRef. It also writes each value
		/// straight into the bag entry named by the last MESH_NAME, when such an entry exists.
		/// </summary>
		private void _readKeyframeChunk(BinaryReader reader, int length)
		{
			int bytesRead = 6;
			string name = null;
			int nodeId = 0;
			int itemInstanceNbr = 0;
			tempBlockRef = new BlockDefinition();

			while (bytesRead < length)
			{
				ChunkId id = _readUInt16(reader);
				int chunkLen = _readUInt32(reader);

				bytesRead += chunkLen;

				switch(id)
				{
					case ChunkId.MESH_NAME:
						name = _readString(reader);
						// Two 16-bit values are skipped, and the third becomes the instance
						// number. Flags takes nodeId, which is still 0 unless a hierarchy chunk
						// came earlier in this object.
						reader.ReadInt16();
						reader.ReadInt16();
						itemInstanceNbr = reader.ReadInt16();

						if (blockReferenceBag.ContainsKey(name))
						{
							blockReferenceBag[name].Flags = nodeId;
							blockReferenceBag[name].InstanceId = itemInstanceNbr;
						}

						tempBlockRef.BlockName = name;
						tempBlockRef.InstanceId = itemInstanceNbr;
						break;
					case ChunkId.MESH_NAME_2:
						string n2 = _readString(reader);
						
						if (chunkLen - (n2.Length + 1) > 0)
						{
							// Skips whatever follows the name inside this chunk.
							_readUnsupportedChunk(reader, chunkLen - (n2.Length + 1) - 6);
						}
						tempBlockRef.BlockName = n2;
						break;
					case ChunkId.EDITKEY_PIVOT:
						float piX = reader.ReadSingle();
						float piY = reader.ReadSingle();
						float piZ = reader.ReadSingle();

						if (blockReferenceBag.ContainsKey(name))
						{
							Point3D p = new Point3D(piX, piY, piZ);
							blockReferenceBag[name].Position = p;
						}
						tempBlockRef.Position = new Point3D(piX, piY, piZ);
						break;
					case ChunkId.EDITKEY_POS_TRACK://Translation
						// Skipping chunkLen - 18 leaves exactly 12 bytes of body, so only the last
						// three floats, the final key's position, are read. For a 40-byte chunk: 6
						// header bytes are already read, 22 are skipped and 12 are read.
						reader.ReadBytes(chunkLen - 18);
						float posX = reader.ReadSingle();
						float posY = reader.ReadSingle();
						float posZ = reader.ReadSingle();

						Translation tran = new Translation(posX, posY, posZ);
						if (blockReferenceBag.ContainsKey(name))
						{
							blockReferenceBag[name].Translate = tran;
						}
						tempBlockRef.Translate = tran;
						break;
					case ChunkId.KEYFRAME_MORPH_SMOOTH:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
					case ChunkId.EDITKEY_ROT_TRACK:
						// Same idea with 16 trailing bytes. For a 50-byte chunk, 6 header bytes
						// are gone and 28 are skipped, then the angle and the three axis floats of
						// the last key are read.
						reader.ReadBytes(chunkLen - 4 - 18);
						float angle = BitConverter.ToSingle(reader.ReadBytes(4), 0);
						float rotX = reader.ReadSingle();
						float rotY = reader.ReadSingle();
						float rotZ = reader.ReadSingle();

						Rotation r = new Rotation(angle, new Vector3D(rotX, rotY, rotZ));
						if (blockReferenceBag.ContainsKey(name))
						{
							blockReferenceBag[name].Rotate = r;
						}
						tempBlockRef.Rotate = r;
						break;
					case ChunkId.EDITKEY_SCL_TRACK:
						// As with position, only the final 12 bytes, the last key's three scale
						// factors, are read.
						reader.ReadBytes(chunkLen - 18);
						float sX = reader.ReadSingle();
						float sY = reader.ReadSingle();
						float sZ = reader.ReadSingle();

						Scaling scaling = new Scaling(sX, sY, sZ);
						if (blockReferenceBag.ContainsKey(name))
						{
							blockReferenceBag[name].Scale = scaling;
						}
						tempBlockRef.Scale = scaling;
						break;
					case ChunkId.INSTANCE_NAME:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
					case ChunkId.EDITKEY_HIERARCHYPOS://hierarchy
						// The node id is stored on tempBlockRef and is also kept for a later
						// MESH_NAME in the same object.
						nodeId = reader.ReadUInt16();
						tempBlockRef.Flags = nodeId;
						break;
					default:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
				}
			}
		}

		/// <summary>
		/// Reads one named object: first its zero-terminated name, then its children. Only triangle
		/// meshes are parsed, and they are tagged with this name.
		/// </summary>
		private void _readNamedObjectChunk(BinaryReader reader, int length, BackgroundWorker worker)
		{
			// begins with an ASCIIZ string
			var bytesRead = 6;

			string name = _readString(reader);

			// The name and its terminating zero are part of this chunk's body.
			bytesRead += name.Length + 1;

			while (bytesRead < length)
			{
				var id = _readUInt16(reader);
				var chunkLen = _readUInt32(reader);

				bytesRead += chunkLen;

				switch (id)
				{
					case ChunkId.N_TRI_OBJECT:
						_readTriObjChunk(reader, chunkLen, name);
						break;
					default:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
				}
			}
		}

		/// <summary>
		/// Reads bytes up to, and not including, a zero byte, one char per byte; if no zero comes
		/// before the end of the stream, the read throws.
		/// </summary>
		private string _readString(BinaryReader reader)
		{
			var str = new StringBuilder();

			while (true)
			{
				var ch = (char)reader.ReadByte();
				if (ch == 0)
				{
					break;
				}

				str.Append(ch);
			}

			return str.ToString();
		}

		/// <summary>
		/// Collects the parts of one triangle object, then turns them into Mesh entities. It builds
		/// one mesh for all faces when there are no material groups, and otherwise one mesh per
		/// material group that has faces.
		/// </summary>
		private void _readTriObjChunk(BinaryReader reader, int length, string name)
		{
			var bytesRead = 6;

			List<Point3D> vertexList = null;
			List<int> faceList = null;
			List<PointF> texturePoint = null;
			Transformation local = null;
			List<FaceMaterialGroup> materialBag = null;

			while (bytesRead < length)
			{
				var id = _readUInt16(reader);
				var chunkLen = _readUInt32(reader);

				bytesRead += chunkLen;

				switch (id)
				{
					case ChunkId.N_TRI_MESH:
						vertexList = _readTriMesh(reader);
						break;
					case ChunkId.FACE_LIST:
						faceList = _readFaceList(reader);
						// The face list takes 2 bytes for the count plus 8 per face; subtracting
						// these leaves the part of the chunk that holds material group subchunks.
						// With 4 faces, Count is 12 and 34 bytes are removed.
						chunkLen -= faceList.Count / 3 * 8 + 2;
						materialBag = _readMatFacesList(reader, chunkLen - 6);
						break;
					case ChunkId.MAPPING_COORD_LIST:
						texturePoint = _readMappingCoordList(reader);
						break;
					case ChunkId.LOCAL_COORD_SYSTEM:
						local = _readLocalCoordSystem(reader);
						break;
					default:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
				}
			}


			// Without faces no mesh is created, even if vertices were read.
			if (faceList == null)
			{
				return;
			}

			if (materialBag == null || materialBag.Count == 0)
			{
				int vertexCount;
				int[] indexTranslation;
				List<IndexTriangle> surfaceList;
				// Compacts the vertices to those the faces use; indexTranslation maps old vertex
				// indices to new ones, with -1 for unused vertices.
				ComputeWithoutSmoothing(null, faceList, vertexList.Count, out vertexCount, out indexTranslation, out surfaceList);

				Point3D[] vertexArray = new Point3D[vertexCount];
				for (int i = 0; i < vertexList.Count; i++)
				{
					if (indexTranslation[i] != -1)
					{
						vertexArray[indexTranslation[i]] = (Point3D)vertexList[i].Clone();
					}
				}

				var meshObj = new Mesh(vertexArray, surfaceList) { SmoothingAngle = SmoothingAngle };
				BlockDefinition tempBagItem = new BlockDefinition();

				// The mesh goes into the shared entity list and into the block for this object
				// name, creating that block entry if the keyframer has not already made one.
				if (blockReferenceBag.ContainsKey(name))
				{
					_entities.Add(meshObj);
					blockReferenceBag[name].BlockContent.Entities.Add(meshObj);
				}
				else
				{
					tempBagItem.BlockName = name;
					tempBagItem.BlockContent = new Block(name);
					_entities.Add(meshObj);
					tempBagItem.BlockContent.Entities.Add(meshObj);
					blockReferenceBag.Add(name, tempBagItem);
				}
				return;
			}
			foreach (FaceMaterialGroup tempMatBag in materialBag)
			{
				int vertexCount;
				int[] indexTranslation;
				List<IndexTriangle> surfaceList;
				// Only the faces listed for this group are used, so each group gets its own
				// compacted vertex array.
				ComputeWithoutSmoothing(tempMatBag.GetFaceIndices(), faceList, vertexList.Count, out vertexCount, out indexTranslation, out surfaceList);

				Point3D[] vertexArray = new Point3D[vertexCount];
				for (int i = 0; i < vertexList.Count; i++)
				{
					if (indexTranslation[i] != -1)
					{
						vertexArray[indexTranslation[i]] = (Point3D)vertexList[i].Clone();
					}

				}

				Material mat = null;
				// The group's material is applied only if a material chunk with that name was read
				// earlier into Materials.
				if (Materials.Contains(tempMatBag.GetMaterialName()))
				{
					mat = Materials[tempMatBag.GetMaterialName()];
				}

				// A group that yields no triangles produces no mesh.
				if (surfaceList.Count != 0)
				{
					var meshObj = new Mesh(vertexArray, surfaceList) { SmoothingAngle = SmoothingAngle };


					if (texturePoint != null)
					{
						// Texture coordinates are stored per original vertex, so they are remapped
						// with the same translation as the vertices.
						PointF[] textureArray = new PointF[vertexCount];
						for (int i = 0; i < vertexList.Count; i++)
						{
							if (indexTranslation[i] != -1)
								textureArray[indexTranslation[i]] = texturePoint[i];
						}

						meshObj.TextureCoords = textureArray;
					}

					if (mat != null)
					{
						meshObj.MaterialName = mat.Name;
						meshObj.ColorMethod = colorMethodType.byEntity;
					}

					// The local coordinate system is not applied to the mesh; its presence is only
					// noted in the log, once per mesh.
					if (local != null)
					{
						errorLog.AppendLine(Strings.LocalCoordinateSystemNotSupported);
						errorLog.AppendLine();
					}

					BlockDefinition tempBagItem = new BlockDefinition();

					if (blockReferenceBag.ContainsKey(name))
					{
						_entities.Add(meshObj);
						blockReferenceBag[name].BlockContent.Entities.Add(meshObj);
					}
					else
					{
						tempBagItem.BlockName = name;
						tempBagItem.BlockContent = new Block(name);
						_entities.Add(meshObj);
						tempBagItem.BlockContent.Entities.Add(meshObj);
						blockReferenceBag.Add(name, tempBagItem);
					}
				}
			}
		}

		/// <summary>
		/// Reads three axis vectors and an origin, 48 bytes in all, and logs a message when they
		/// differ from the identity.
		/// </summary>
		private Transformation _readLocalCoordSystem(BinaryReader reader)
		{
			var col1 = _readPoint(reader);
			var col2 = _readPoint(reader);
			var col3 = _readPoint(reader);


			var offset = _readPoint(reader).AsPoint;

			Transformation transformation = new Transformation(offset, col1, col2, col3);
			
			if (!transformation.IsIdentity())
				errorLog.AppendLine(Strings.LocalCoordinateSystemNotSupported);

			return transformation;
		}

		/// <summary>
		/// Skips a 6-byte subchunk header and four 16-bit values, 14 bytes in all, then reads the
		/// zero-terminated file name and skips the rest of length. With length 30 and a
		/// five-character name: 30 - 14 - 6 = 10 bytes are skipped.
		/// </summary>
		private string _readChunkProperties(BinaryReader reader, int length)
		{
			_readUInt16(reader);
			_readUInt32(reader);

			reader.ReadUInt16();
			reader.ReadUInt16();
			reader.ReadUInt16();
			reader.ReadUInt16();

			length -= 14;

			var filename = _readString(reader);
			length -= filename.Length + 1;
			_readUnsupportedChunk(reader, length);
			return filename;
		}

		/// <summary>
		/// Reads the material chunks
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="length">The length.</param>
		private void _readMaterialChunk(BinaryReader reader, int length)
		{
			// Colors start as Transparent and stay that way if their chunk is missing or not in
			// byte RGB form.
			var mat = new Material();
			int bytesRead = 6;
			string name = null;
			Color ambient = Color.Transparent;
			Color diffuse = Color.Transparent;
			Color specular = Color.Transparent;
			float shininess = 0;
			string filename = null;

			while (bytesRead < length)
			{
				var id = _readUInt16(reader);
				var chunkLen = _readUInt32(reader);

				bytesRead += chunkLen;

				switch (id)
				{
					case ChunkId.MAT_NAME://material name
						name = _readString(reader);
						break;
					case ChunkId.MAT_AMBIENT://ambient
						ambient = _readColor(reader);
						break;
					case ChunkId.MAT_DIFFUSE://diffuse
						diffuse = _readColor(reader);
						break;
					case ChunkId.MAT_SPECULAR://specular
						specular = _readColor(reader);
						break;
					case ChunkId.MAT_SHININESS:
						// The percentage becomes a factor from 0 to 1: 40 gives 0.4.
						shininess = _readPercentage(reader) / 100.0f;
						break;
					case ChunkId.MAT_TEXMAP:
						filename = _readChunkProperties(reader, chunkLen - 6);
						break;
					case ChunkId.MAT_SHADING:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
					case ChunkId.MAT_ALPHA:
						// Replaces the alpha of the diffuse color read so far; a diffuse chunk
						// read after this one resets it to opaque.
						diffuse = Color.FromArgb(_readAlpha(reader), diffuse);
						break;
					default:
						_readUnsupportedChunk(reader, chunkLen - 6);
						break;
				}
			}
			// A texture file name is resolved against the model's folder, with .tga swapped for
			// .png. The image is loaded only if the resolved path stays inside that folder and
			// exists; otherwise the colors are used, so a material with a loaded texture gets no
			// colors.
			if (filename != null)
			{
				string ext = System.IO.Path.GetExtension(filename);
				if (ext != null)
					ext = ext.ToLower();
				if (ext == ".tga")
					filename = System.IO.Path.ChangeExtension(filename, ".png");
				var modelDir = System.IO.Path.GetDirectoryName(FileName);
				var combPath = System.IO.Path.Combine(modelDir, filename);

				if(_isInsideFolder(modelDir, combPath) && File.Exists(combPath))
				{
					mat.TextureImage = Utility.LoadBitmapWithoutLockingFile(combPath);
				}
				else
				{
					mat.Diffuse = diffuse;
					mat.Specular = specular;
					mat.Ambient = ambient;
					mat.Shininess = shininess;
				}
			}
			else
			{
				mat.Diffuse = diffuse;
				mat.Specular = specular;
				mat.Ambient = ambient;
				mat.Shininess = shininess;
			}
			// Materials without a name chunk are dropped.
			if (name != null)
			{
				mat.Name = name;
				Materials.Add(mat);
			}
		}

		/// <summary>
		/// Compares full paths, adding a separator to the base so that a sibling folder sharing its
		/// prefix, such as models2 against models, does not match. Any path error counts as
		/// outside.
		/// </summary>
		private static bool _isInsideFolder(string folder, string path)
		{
			try
			{
				// An empty or null folder stands for the current directory.
				string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
				if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
					baseFull += System.IO.Path.DirectorySeparatorChar;
				string full = System.IO.Path.GetFullPath(path);
				return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads one color subchunk. Only byte RGB is decoded, into an opaque color; float colors
		/// and other ids are skipped and yield Transparent.
		/// </summary>
		private Color _readColor(BinaryReader reader)
		{
			var id = _readUInt16(reader);
			var chunkLen = _readUInt32(reader);

			if (id == ChunkId.COLOR_FLOAT)
			{
				_readUnsupportedChunk(reader, chunkLen - 6);
				return Color.Transparent;
			}

			if (id == ChunkId.RGB_COLOR)
			{
				byte r = reader.ReadByte();
				byte g = reader.ReadByte();
				byte b = reader.ReadByte();

				return Color.FromArgb(255, r, g, b);
			}

			_readUnsupportedChunk(reader, chunkLen - 6);
			return Color.Transparent;
		}

		/// <summary>
		/// Returns 255 minus the stored 16-bit value, or 255 when the subchunk is not a percentage.
		/// A stored 30 gives alpha 225.
		/// </summary>
		private int _readAlpha(BinaryReader reader)
		{
			var id = _readUInt16(reader);
			var rlen = _readUInt32(reader);

			int pct = 255;

			if (id == ChunkId.INT_PERCENTAGE || id == ChunkId.FLOAT_PERCENTAGE)
			{
				pct = reader.ReadUInt16();
				pct = 255 - pct;
			}
			else
				_readUnsupportedChunk(reader, rlen - 6);

			return pct;
		}

		/// <summary>
		/// Returns the stored 16-bit value, or 100 when the subchunk is not a percentage.
		/// </summary>
		private int _readPercentage(BinaryReader reader)
		{
			var id = _readUInt16(reader);
			var rlen = _readUInt32(reader);
			var pct = 100;

			if (id == ChunkId.INT_PERCENTAGE || id == ChunkId.FLOAT_PERCENTAGE)
				pct = reader.ReadUInt16();
			else
				_readUnsupportedChunk(reader, rlen - 6);

			return pct;
		}

		/// <summary>
		/// Each face is four 16-bit values. The first three are vertex indices kept in the flat
		/// list, and the fourth is read and dropped; this 8-byte size is what _readTriObjChunk
		/// subtracts.
		/// </summary>
		private List<int> _readFaceList(BinaryReader reader)
		{
			var num = reader.ReadUInt16();

			var faceList = new List<int>(num * 3);

			for (var i = 0; i < num; i++)
			{
				faceList.Add(reader.ReadUInt16());
				faceList.Add(reader.ReadUInt16());
				faceList.Add(reader.ReadUInt16());
				reader.ReadUInt16();
			}

			return faceList;
		}

		/// <summary>
		/// Each material group gives a material name and the indices of the faces, not vertices,
		/// that use it; every other subchunk is skipped.
		/// </summary>
		private List<FaceMaterialGroup> _readMatFacesList(BinaryReader reader, int length)
		{
			int bytesRead = 6;
			List<FaceMaterialGroup> item = new List<FaceMaterialGroup>();

			while (bytesRead < length)
			{
				ChunkId id = _readUInt16(reader);
				int chunkLen = _readUInt32(reader);

				bytesRead += chunkLen;

				if (id == ChunkId.MSH_MAT_GROUP)
				{
					string matName = _readString(reader);
					int matFaces = reader.ReadUInt16();
					List<int> faceRange = new List<int>();
					for (int i = 0; i < matFaces; i++)
					{
						faceRange.Add(reader.ReadUInt16());
					}

					FaceMaterialGroup tempItem = new FaceMaterialGroup();
					tempItem.SetMaterialName(matName);
					tempItem.SetFaceIndices(faceRange);
					item.Add(tempItem);
				}
				else if (id == ChunkId.MSH_BOXMAP)
				{
					_readUnsupportedChunk(reader, chunkLen - 6);
				}
				else
				{
					_readUnsupportedChunk(reader, chunkLen - 6);
				}
			}
			return item;
		}

		/// <summary>
		/// One UV pair per vertex, indexed like the vertex list.
		/// </summary>
		private List<PointF> _readMappingCoordList(BinaryReader reader)
		{
			int num = reader.ReadUInt16();
			var texturePoints = new List<PointF>(num);
			for (int i = 0; i < num; i++)
			{
				float pointX = reader.ReadSingle();
				float pointY = reader.ReadSingle();
				texturePoints.Add(new System.Drawing.PointF(pointX, pointY));
			}

			return texturePoints;
		}

		/// <summary>
		/// Renumbers vertices in order of first use by the chosen faces. For faces (5,2,7) and
		/// (2,7,9), vertex 5 becomes 0, 2 becomes 1, 7 becomes 2 and 9 becomes 3, so numVertex is 4
		/// and the triangles are (0,1,2) and (1,2,3). With matList null every face is used;
		/// otherwise matList holds face numbers, each addressing three entries of faceIndeces.
		/// </summary>
		private static void ComputeWithoutSmoothing(List<int> matList,
			List<int> faceIndeces, int vertexCount,
			out int numVertex,
			out int[] indexTranslation,
			out List<IndexTriangle> surfaceList)
		{
			RichSmoothTriangle t;

			if (matList != null)
			{
				surfaceList = new List<IndexTriangle>(matList.Count);

				indexTranslation = new int[vertexCount];
				for (int i = 0; i < indexTranslation.Length; ++i)
					indexTranslation[i] = -1;

				int vAll = 0;

				for (int i = 0; i < matList.Count; ++i)
				{
					int index = matList[i];
					if (indexTranslation[faceIndeces[index * 3]] == -1)
					{
						indexTranslation[faceIndeces[index * 3]] = vAll;
						++vAll;
					}

					if (indexTranslation[faceIndeces[index * 3 + 1]] == -1)
					{
						indexTranslation[faceIndeces[index * 3 + 1]] = vAll;
						++vAll;
					}

					if (indexTranslation[faceIndeces[index * 3 + 2]] == -1)
					{
						indexTranslation[faceIndeces[index * 3 + 2]] = vAll;
						++vAll;
					}

					t = new RichSmoothTriangle(indexTranslation[faceIndeces[index * 3]], indexTranslation[faceIndeces[index * 3 + 1]],
											indexTranslation[faceIndeces[index * 3 + 2]]);
					// Texture indices equal the vertex indices, because texture coordinates are
					// remapped into the same compacted order.
					t.T1 = t.V1;
					t.T2 = t.V2;
					t.T3 = t.V3;
					surfaceList.Add(t);
				}

				numVertex = vAll;
			}
			else
			{
				surfaceList = new List<IndexTriangle>(faceIndeces.Count / 3);

				indexTranslation = new int[vertexCount];
				for (int i = 0; i < indexTranslation.Length; ++i)
					indexTranslation[i] = -1;

				int vAll = 0;
				for (int i = 0; i < faceIndeces.Count / 3; ++i)
				{
					if (indexTranslation[faceIndeces[i * 3]] == -1)
					{
						indexTranslation[faceIndeces[i * 3]] = vAll;
						++vAll;
					}

					if (indexTranslation[faceIndeces[i * 3 + 1]] == -1)
					{
						indexTranslation[faceIndeces[i * 3 + 1]] = vAll;
						++vAll;
					}

					if (indexTranslation[faceIndeces[i * 3 + 2]] == -1)
					{
						indexTranslation[faceIndeces[i * 3 + 2]] = vAll;
						++vAll;
					}

					t = new RichSmoothTriangle(indexTranslation[faceIndeces[i * 3]], indexTranslation[faceIndeces[i * 3 + 1]],
											indexTranslation[faceIndeces[i * 3 + 2]]);
					t.T1 = t.V1;
					t.T2 = t.V2;
					t.T3 = t.V3;
					surfaceList.Add(t);
				}

				numVertex = vAll;
			}
		}

		private Vector3D _readPoint(BinaryReader reader)
		{
			var x = reader.ReadSingle();
			var y = reader.ReadSingle();
			var z = reader.ReadSingle();

			return new Vector3D(x, y, z);
		}

		/// <summary>
		/// Reads the vertex count, then that many xyz float triples.
		/// </summary>
		private List<Point3D> _readTriMesh(BinaryReader reader)
		{
			// read the number of points
			var num = reader.ReadUInt16();
			var pointArray = new List<Point3D>(num);

			for (var i = 0; i < num; i++)
			{
				var x = reader.ReadSingle();
				var y = reader.ReadSingle();
				var z = reader.ReadSingle();

				pointArray.Add(new Point3D(x, y, z));
			}

			return pointArray;
		}

		/// <summary>
		/// Data gathered per block name: the block holding its meshes, plus the pivot, last-key
		/// transforms, flags and instance number from the keyframer.
		/// </summary>
		private sealed class BlockDefinition
		{
			public Block BlockContent;
			public String BlockName;
			public bool IsTopLevel;
			public int Flags;
			public int InstanceId;
			public Point3D Position;
			public Translation Translate;
			public Rotation Rotate;
			public Scaling Scale;
		}

		/// <summary>
		/// Pairs a material name with the face numbers assigned to it.
		/// </summary>
		private sealed class FaceMaterialGroup
		{
			private List<int> faceIndex;
			private string materialID;

			public FaceMaterialGroup()
			{
			}

			public List<int> GetFaceIndices()
			{
				return faceIndex;
			}

			public void SetFaceIndices(List<int> faceList)
			{
				faceIndex = faceList;
			}

			public string GetMaterialName()
			{
				return materialID;
			}

			public void SetMaterialName(string faceName)
			{
				materialID = faceName;
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// Keyed by object name. Both mesh reading and keyframe reading fill it, in whichever order
		/// their chunks appear.
		/// </summary>
		private readonly Dictionary<string, BlockDefinition> blockReferenceBag = new Dictionary<string, BlockDefinition>();
		/// <summary>
		/// Recreated for each object description and consumed by addBlockReference.
		/// </summary>
		private BlockDefinition tempBlockRef;
		private double smoothingAngle = 0.5;
		/// <summary>
		/// Every mesh built, published to Entities at the end of OpenStream.
		/// </summary>
		private readonly List<Entity> _entities = new List<Entity>();

		#endregion
	}
}
