/*
 * Reads a LAS point-cloud stream on a background worker and turns it into one FastPointCloud
 * entity, optionally colored by RGB, intensity or classification. DoWork hands off to DoWorkOld,
 * which checks the LASF signature, reads the header field by field, lets ptOff scan the variable
 * length records and restore the stream position, skips ahead to the point data, and decodes each
 * fixed-length point record. Every point goes into the float array pointArrayFast, and also into
 * the Coordinates, Colors, Intensities and Classifications arrays when they are requested or
 * forced by the format type. getColors then turns the array chosen by the format type into
 * per-point colors for getFastPointCloud. GetFastPointCloudAsBlock and the
 * AddToSceneAsSingleObject overloads work from the arrays of a previous read, so they give useful
 * output only after one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
	/// <summary>Enables to read LAS files.</summary>
	/// <example><b>Example: </b>Loading a LAS file in a scene. <br /><br /><img src="Translators_ReadLAS.jpg" width="350" /></example>
	public class ReadLAS : ReadFileAsync
	{
		/// <summary>Format (Plain, Colors, Intensity, Classification).</summary>
		public enum formatType { Plain, Colors, Intensity, Classification };
		
		/// <summary>
		/// Chosen at construction; it picks which array colors the cloud and forces DoWorkOld to
		/// fill that array even when the matching Fill flag is false.
		/// </summary>
		private formatType formatTypeValue;

		/// <summary>
		/// Largest and smallest intensity seen while parsing, passed to UtilityEx.Remap when the
		/// cloud is colored by intensity; the minimum starts at ushort.MaxValue so the first
		/// intensity read replaces it.
		/// </summary>
		private ushort intensityMax;
		/// <summary>
		/// Always filled while reading, as x, y, z float triples, whether or not FillCoordinates is
		/// set; starts empty so the cloud and block builders see zero points before a read.
		/// </summary>
		private float[] pointArrayFast = new float[0];
		private ushort intensityMin = ushort.MaxValue;
		/// <summary>
		/// The three tables are indexed together by classification, with 11 entries each, so
		/// getColors clamps classes above 10 to index 10.
		/// </summary>
		private byte[] colorClassificationArrayR = new byte[] { 0, 255, 0, 0, 255, 255, 0, 255, 255, 255, 255 };
		private byte[] colorClassificationArrayG = new byte[] { 0, 0, 255, 0, 255, 0, 255, 255, 255, 255, 255 };
		private byte[] colorClassificationArrayB = new byte[] { 0, 0, 0, 255, 0, 255, 255, 255, 255, 255, 255 };

		/// <summary>Constructor.</summary>
		/// <param name="fileName">Path of the file.</param>
		/// <param name="formatType">The format specifies how to display the PointCloud (Plain, Colors, Intensity, Classification).</param>
		public ReadLAS(string fileName, formatType formatType = formatType.Plain) : base(fileName)
		{
			// Both constructors only store the format; all reading happens later in DoWork.
			formatTypeValue = formatType;
		}

		/// <summary>Constructor.</summary>
		/// <param name="stream">Stream that contains the LAS data to be imported.</param>
		/// <param name="formatType">The format specifies how to display the PointCloud (Plain, Colors, Intensity, Classification).</param>
		public ReadLAS(Stream stream, formatType formatType = formatType.Plain) : base(stream)
		{
			formatTypeValue = formatType;
		}

		/// <summary>Gets the linear units type that the translator supports.</summary>
		/// <value>Linear units type.</value>
		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			// Any unit is accepted; coordinates are used exactly as scaled and offset from the
			// file.
			get { return supportedLinearUnitsType.Any; }
		}


		/// <summary>Gets the internal array of coordinates.</summary>
		/// <value>[x0][y0][z0][x1][y1][z1]...[xN][yN][zN]</value>
		public double[] Coordinates { get; private set; }

		/// <summary>
		/// The private setters let DoWorkOld allocate each public array once, sized to the point
		/// count; the properties stay null until a read fills them.
		/// </summary>
		private void setCoordinates(double[] value)
		{
			Coordinates = value;
		}


		/// <summary>Gets the internal array of colors.</summary>
		/// <value>[r0][g0][b0][r1][g1][b1]...[rN][gN][bN]</value>
		public byte[] Colors { get; private set; }

		private void setColors(byte[] value)
		{
			Colors = value;
		}


		/// <summary>Gets the internal array of intensities.</summary>
		/// <value>[i0][i1]...[iN]</value>
		public ushort[] Intensities { get; private set; }

		private void setIntensities(ushort[] value)
		{
			Intensities = value;
		}


		/// <summary>Gets the internal array of classifications.</summary>
		/// <value>[c0][c1]...[cN]</value>
		public byte[] Classifications { get; private set; }

		private void setClassifications(byte[] value)
		{
			Classifications = value;
		}


		/// <summary>Gets and/or sets if it should fill the <see cref="Coordinates"/> array with the points coordinates. Default value is false.</summary>
		public bool FillCoordinates { get; set; }

		/// <summary>Gets and/or sets if it should fill the <see cref="Colors"/> array with the points color. Default value is false.</summary>
		public bool FillColors { get; set; }

		/// <summary>Gets and/or sets if it should fill the <see cref="Intensities"/> array with the points intensities. Default value is false.</summary>
		public bool FillIntensities { get; set; }
		
		/// <summary>Gets and/or sets if it should fill the <see cref="Classifications"/> array with the points classifications. Default value is false.</summary>
		public bool FillClassifications { get; set; }


		/// <summary>
		/// Logs through EventLogger and then runs the actual reader, DoWorkOld, on the worker
		/// thread.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", null);
			DoWorkOld(worker, doWorkEventArgs);
		}
		
		

		/// <summary>
		/// Each overload builds a block whose points are centered on their midpoint, registers it
		/// in environment.Blocks, and places a BlockReference at that midpoint so the points appear
		/// at their original positions.
		/// </summary>
		public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
		{
			Point3D insertionPoint;
			// Requires a completed read, since the block is built from pointArrayFast and, if
			// filled, Coordinates.
			var block = GetFastPointCloudAsBlock(formatTypeValue, out insertionPoint, blockName);
			environment.Blocks.Add(block);
			environment.Entities.Add(new BlockReference(insertionPoint, block.Name, 0), layerName);
		}

		public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
		{
			Point3D insertionPoint;
			var block = GetFastPointCloudAsBlock(formatTypeValue, out insertionPoint, blockName);
			environment.Blocks.Add(block);
			environment.Entities.Add(new BlockReference(insertionPoint, block.Name, 0), layerName, color);
		}

		public override void AddToSceneAsSingleObject(Environment environment, string blockName, Color color)
		{
			Point3D insertionPoint;
			var block = GetFastPointCloudAsBlock(formatTypeValue, out insertionPoint, blockName);
			environment.Blocks.Add(block);
			environment.Entities.Add(new BlockReference(insertionPoint, block.Name, 0), color);
		}

		[Obsolete("Use the method that accepts the layer name instead.")]
		public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
		{
			Point3D insertionPoint;
			var block = GetFastPointCloudAsBlock(formatTypeValue, out insertionPoint, blockName);
			environment.Blocks.Add(block);
			// The obsolete index overloads look up the layer name by index, so an index outside
			// environment.Layers fails on that lookup.
			environment.Entities.Add(new BlockReference(insertionPoint, block.Name, 0), environment.Layers[layerIndex].Name);
		}

		[Obsolete("Use the method that accepts the layer name instead.")]
		public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
		{
			base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
			Point3D insertionPoint;
			var block = GetFastPointCloudAsBlock(formatTypeValue, out insertionPoint, blockName);
			environment.Blocks.Add(block);
			environment.Entities.Add(new BlockReference(insertionPoint, block.Name, 0), environment.Layers[layerIndex].Name, color);
		}

		/// <summary>
		/// Any exception raised while parsing, including a bad signature or an invalid point count,
		/// is caught below, written to errorLog and turned into Result = false; the stream is
		/// closed in every case.
		/// </summary>
		private void DoWorkOld(BackgroundWorker worker, DoWorkEventArgs e)
		{
			try
			{
				// A format type that needs an array forces that array to be filled, on top of the
				// public Fill flags.
				var fillClassifications = FillClassifications || formatTypeValue == formatType.Classification;
				var fillIntensities = FillIntensities || formatTypeValue == formatType.Intensity;
				var fillColors = FillColors || formatTypeValue == formatType.Colors;

				// pointMaxValue is lowered to each smaller coordinate and so ends up holding the
				// minimum, while pointMinValue is raised and ends up holding the maximum; they are
				// assigned the other way round to MinValues and MaxValues below.
				var pointMaxValue = Point3D.MaxValue;
				var pointMinValue = Point3D.MinValue;

				int pointFormatId = 0;

				// The reader is left undisposed here; the stream is closed by CloseStream in the
				// finally block.
				var br = new BinaryReader(Stream);

				// Read header section
				LasHeader hdr = new LasHeader();
				// The first four bytes must read as the ASCII text LASF, otherwise the else branch
				// throws.
				hdr.FileSignature = br.ReadBytes(4); // 4

				if (Encoding.ASCII.GetString(hdr.FileSignature) == "LASF")
				{
					if (!UpdateProgressAndCheckCancelled(0, 100, ReadingText, worker, e, false))
						Result = false;

					hdr.FileSourceId = br.ReadUInt16(); // 2
					hdr.GlobalEncoding = br.ReadUInt16(); // 2
					hdr.ProjectIdPart1 = br.ReadUInt32(); // 4
					hdr.ProjectIdPart2 = br.ReadUInt16(); // 2
					hdr.ProjectIdPart3 = br.ReadUInt16(); // 2
					hdr.ProjectIdPart4 = br.ReadBytes(8); // 8
					hdr.VersionMajor = br.ReadByte();
					hdr.VersionMinor = br.ReadByte();
					// Combines the file version into one number, for example version 1.4 gives 1 *
					// 10 + 4 = 14, which decides the extra header fields read below.
					pointFormatId = hdr.VersionMajor * 10 + hdr.VersionMinor;
					hdr.SystemIdentifier = br.ReadBytes(32); // 32
					hdr.GeneratorSoftware = br.ReadBytes(32); // 32
					hdr.CreationDay = br.ReadUInt16(); // 2
					hdr.CreationYear = br.ReadUInt16(); // 2
					hdr.HeaderSize = br.ReadUInt16(); // 2
					hdr.OffsetToPointData = br.ReadUInt32(); // 4
					hdr.VariableRecordCount = br.ReadUInt32(); // 4
					hdr.PointFormatId = br.ReadByte(); // 1
					hdr.PointRecordLength = br.ReadUInt16(); // 2
					hdr.LegacyPointCount = br.ReadUInt32(); // 4
					hdr.LegacyPointsByReturn1 = br.ReadUInt32(); // 4
					hdr.LegacyPointsByReturn2 = br.ReadUInt32(); // 4
					hdr.LegacyPointsByReturn3 = br.ReadUInt32(); // 4
					hdr.LegacyPointsByReturn4 = br.ReadUInt32(); // 4
					hdr.LegacyPointsByReturn5 = br.ReadUInt32(); // 4
					hdr.ScaleX = br.ReadDouble(); // 8
					hdr.ScaleY = br.ReadDouble(); // 8
					hdr.ScaleZ = br.ReadDouble(); // 8
					hdr.OffsetX = br.ReadDouble(); // 8
					hdr.OffsetY = br.ReadDouble(); // 8
					hdr.OffsetZ = br.ReadDouble(); // 8
					hdr.MaxX = br.ReadDouble(); // 8
					hdr.MinX = br.ReadDouble(); // 8
					hdr.MaxY = br.ReadDouble(); // 8
					hdr.MinY = br.ReadDouble(); // 8
					hdr.MaxZ = br.ReadDouble(); // 8
					hdr.MinZ = br.ReadDouble(); // 8

					// Versions 1.3 and 1.4 carry an extra 8-byte field after the bounds; version
					// 1.4 adds the further fields read next.
					if (pointFormatId == 13 || pointFormatId == 14)
					{
						hdr.LargePointCount = br.ReadUInt64(); // 8
					}

					if (pointFormatId == 14)
					{
						hdr.LargePointCountPart = br.ReadUInt64(); // 8
						hdr.ExtendedVlrCount = br.ReadUInt32(); // 4
						hdr.ExtendedPointCount = br.ReadUInt64(); // 8
						hdr.LargePointsByReturn = new UInt64[15];
						for (int i = 0; i <= 14; i++) // 15 x 8 bytes
						{
							hdr.LargePointsByReturn[i] = br.ReadUInt64();
						}
						// When a 1.4 file leaves the 32-bit count at zero, the 64-bit count is
						// used instead, capped at 2147483646 so the later Convert.ToInt32 cannot
						// overflow.
						if (hdr.LegacyPointCount == 0 && hdr.ExtendedPointCount > 0)
						{
							if (hdr.ExtendedPointCount >= 2147483646)
								hdr.LegacyPointCount = 2147483646;
							else
								hdr.LegacyPointCount = Convert.ToUInt32(hdr.ExtendedPointCount);
						}
					}

					// The warning texts produced by ptOff are left unused by this method.
					string offsetWarning;
					string vlrWarning;
					// a projection record only geo-references the points: it is no error, and is skipped with the other records below
					ptOff(br, hdr.OffsetToPointData, hdr.VariableRecordCount, hdr.HeaderSize, out offsetWarning, out vlrWarning);
					// skip the variable length records up to the point data
					if ((hdr.OffsetToPointData - hdr.HeaderSize) > 0)
					{
						// Reads and keeps every byte from the end of the header to the start of
						// the point data, so the next read starts at the first point record.
						hdr.ExtraBytes = br.ReadBytes(Convert.ToInt32(hdr.OffsetToPointData - hdr.HeaderSize));
					}

					// Points are decoded only for point formats 0 to 10 with a nonzero count;
					// otherwise the cloud is built from whatever pointArrayFast already holds.
					if (hdr.LegacyPointCount > 0 && hdr.PointFormatId >= 0 && hdr.PointFormatId <= 10)
					{
						// Byte offset of the classification inside one point record: 15 for
						// formats 0 to 5 and 16 for formats 6 to 10.
						int classificationPos = 15;
						if (hdr.PointFormatId >= 6 && hdr.PointFormatId <= 10)
							classificationPos = 16;

						// Byte offsets of the 16-bit red, green and blue values inside a point
						// record, depending on the point format.
						int redPos = 0;
						int greenPos = 0;
						int bluePos = 0;
						switch (hdr.PointFormatId)
						{
							// point format 2
							case 2:
								redPos = 20;
								greenPos = 22;
								bluePos = 24;
								break;
							// point formats 3 and 5
							case 3:
							case 5:
								redPos = 28;
								greenPos = 30;
								bluePos = 32;
								break;
							// point formats 7, 8 and 10
							case 7:
							case 8:
							case 10:
								redPos = 30;
								greenPos = 32;
								bluePos = 34;
								break;
							default:
								// Point formats without RGB fields turn color reading off, so the
								// Colors array is never allocated for them.
								fillColors = false;
								break;
						}

						// A count above int.MaxValue makes Convert.ToInt32 throw an
						// OverflowException, which the catch records as an error.
						var numPoints = Convert.ToInt32(hdr.LegacyPointCount);
						// every point record holds at least the X, Y and Z values and must lie within the stream
						if (hdr.PointRecordLength < 12 || numPoints > int.MaxValue / 3 ||
							(long)numPoints * hdr.PointRecordLength > Stream.Length - Stream.Position)
						{
							// For example, 1000 points with 20-byte records need 20000 bytes left
							// in the stream; the int.MaxValue / 3 bound keeps numPoints * 3 from
							// overflowing in the allocations below.
							throw new EyeshotException("Invalid LAS file");
						}

						// Coordinates is allocated only on request, while pointArrayFast is always
						// allocated; both hold three values per point in the same order.
						if (FillCoordinates)
							setCoordinates(new double[numPoints * 3]);

						pointArrayFast = new float[numPoints * 3];
						int fastArrayIndex = 0;

						// Intensities and Classifications hold one value per point, Colors three
						// bytes per point, laid out like the coordinate triples.
						if (fillIntensities)
							setIntensities(new ushort[numPoints]);

						if (fillClassifications)
							setClassifications(new byte[numPoints]);

						if (fillColors)
							setColors(new byte[numPoints * 3]);


						byte[] tmpArray;
						int bufferSize;
						// One whole point record is read per iteration, so fields past byte 12
						// that are not decoded are still consumed and the next record starts at
						// the right offset.
						bufferSize = hdr.PointRecordLength;
						tmpArray = new byte[bufferSize - 1 + 1];

						for (var i = 0; i < Convert.ToInt32(hdr.LegacyPointCount); i++)
						{
							tmpArray = br.ReadBytes(bufferSize);
							// Raw 32-bit integers are scaled and offset as the header says; for
							// example a raw X of 12345 with scale 0.01 and offset 1000 gives
							// 1123.45.
							var x = BitConverter.ToInt32(tmpArray, 0) * hdr.ScaleX + hdr.OffsetX;
							var y = BitConverter.ToInt32(tmpArray, 4) * hdr.ScaleY + hdr.OffsetY;
							var z = BitConverter.ToInt32(tmpArray, 8) * hdr.ScaleZ + hdr.OffsetZ;

							// Keeps running bounds of the decoded points; the header's own MinX to
							// MaxZ values are read but these computed bounds are the ones used.
							if (x < pointMaxValue.X)
								pointMaxValue.X = x;

							if (y < pointMaxValue.Y)
								pointMaxValue.Y = y;

							if (z < pointMaxValue.Z)
								pointMaxValue.Z = z;

							if (x > pointMinValue.X)
								pointMinValue.X = x;

							if (y > pointMinValue.Y)
								pointMinValue.Y = y;

							if (z > pointMinValue.Z)
								pointMinValue.Z = z;

							// Index of this point's X in every three-values-per-point array,
							// reused for Coordinates and Colors after the float writes have moved
							// fastArrayIndex on.
							var fastIndex = fastArrayIndex;
							pointArrayFast[fastArrayIndex++] = (float)x;
							pointArrayFast[fastArrayIndex++] = (float)y;
							pointArrayFast[fastArrayIndex++] = (float)z;
							// Coordinates keeps the full double values, while pointArrayFast holds
							// them cast to float.
							if (FillCoordinates)
							{
								var i3 = fastIndex;
								Coordinates[i3] = x;
								Coordinates[i3 + 1] = y;
								Coordinates[i3 + 2] = z;
							}

							if (fillIntensities)
							{
								// Intensity is the 16-bit value at byte 12 in every point format
								// read here; the running minimum and maximum feed the intensity
								// coloring.
								var intensity = BitConverter.ToUInt16(tmpArray, 12);
								Intensities[i] = intensity;
								if (intensity > intensityMax)
									intensityMax = intensity;
								if (intensity < intensityMin)
									intensityMin = intensity;
							}

							if (fillClassifications)
							{
								// Only the low 5 bits are kept, so a stored byte of 0x85 gives
								// class 5.
								Classifications[i] = Convert.ToByte(tmpArray[classificationPos] & 0x1F); // assing 5 bit class mask
							}

							if (fillColors)
							{
								// Each 16-bit channel is reduced to one byte by MakeByte before it
								// is stored.
								var red = MakeByte(BitConverter.ToUInt16(tmpArray, redPos));
								var green = MakeByte(BitConverter.ToUInt16(tmpArray, greenPos));
								var blue = MakeByte(BitConverter.ToUInt16(tmpArray, bluePos));

								if (red > 255)
									red = 255;
								if (green > 255)
									green = 255;
								if (blue > 255)
									blue = 255;

								Colors[fastIndex+0] = Convert.ToByte(red);
								Colors[fastIndex+1] = Convert.ToByte(green);
								Colors[fastIndex+2] = Convert.ToByte(blue);
							}

							// Progress is reported for every point; on cancel the method returns
							// with Result = false and no entity, and the finally block still
							// closes the stream.
							if (!UpdateProgressAndCheckCancelled(i, numPoints, ParsingText, worker, e, false))
							{
								Result = false;
								return;
							}

						}
					}

					Entity[] entities;
					// Builds the single cloud from pointArrayFast and the colors of the chosen
					// format; a required array that was never filled makes this fail and the catch
					// records it.
					var pointCloud = GetFastPointCloud(formatTypeValue);
					// These are the computed minimum and maximum explained at the start of the
					// method.
					pointCloud.MinValues = pointMaxValue;
					pointCloud.MaxValues= pointMinValue;

					pointCloud.UpdateBoundingBoxSphere();

					// The cloud is set to compile only, and the reader exposes it as its only
					// entity.
					pointCloud.RegenMode = regenType.CompileOnly;
					entities = new Entity[] { pointCloud };

					Entities = entities;

					Result = true;
					UpdateProgressTo100(ParsingText, worker);
				}
				else
				{
					// Thrown inside the try, so a wrong signature ends up in errorLog with Result
					// = false rather than escaping.
					throw new EyeshotException("Invalid LAS file");
				}
			}
			catch (Exception ex)
			{
				// The message plus a blank line is appended, so messages from several failures
				// stay apart.
				errorLog.AppendLine(ex.Message);
				errorLog.AppendLine();
				Result = false;

			}
			finally
			{
				CloseStream();
			}
		}

		/// <summary>
		/// An empty color array, as returned for Plain, selects the constructor without colors;
		/// otherwise the colors are passed along with the coordinates.
		/// </summary>
		private FastPointCloud getFastPointCloud(float[] coordinates, formatType formatType)
		{
			byte[] colors = getColors(formatType);

			FastPointCloud fastPointCloud;
			if (colors.Length == 0)
			{
				fastPointCloud = new FastPointCloud(coordinates);
			}
			else
			{
				fastPointCloud = new FastPointCloud(coordinates, colors);
			}

			return fastPointCloud;
		}

		/// <summary>
		/// Wraps the raw pointArrayFast without centering, unlike GetFastPointCloudAsBlock.
		/// </summary>
		public FastPointCloud GetFastPointCloud(formatType formatType)
		{
			return getFastPointCloud(pointArrayFast, formatType);
		}


		/// <summary>
		/// Shared by all instances, so default block names continue counting from one reader to the
		/// next: PointCloud1, PointCloud2 and so on.
		/// </summary>
		private static int blockIndex = 1;

		/// <summary>
		/// Centers the points on the middle of their bounding box so the float values stay small,
		/// where single precision is finer, and returns that middle as the insertion point. For
		/// example X from 500000 to 500010 gives an offset of 500005 and stored values from -5 to
		/// 5.
		/// </summary>
		public Block GetFastPointCloudAsBlock(formatType formatType, out Point3D insertionPoint,
			string blockName = null)
		{
			double xMin = double.MaxValue;
			double yMin = double.MaxValue;
			double zMin = double.MaxValue;
			double xMax = -double.MaxValue;
			double yMax = -double.MaxValue;
			double zMax = -double.MaxValue;

			// The body moves i on twice more, so each iteration handles one x, y, z triple; the
			// double Coordinates are preferred when they were filled.
			for (int i = 0; i < pointArrayFast.Length; i++)
			{
				double x, y, z;
				// The null-conditional comparison is false when Coordinates is null, so the float
				// array is used then.
				if (Coordinates?.Length > 0)
				{
					x = Coordinates[i++];
					y = Coordinates[i++];
					z = Coordinates[i];
				}
				else
				{
					x = pointArrayFast[i++];
					y = pointArrayFast[i++];
					z = pointArrayFast[i];
				}

				if (xMin > x)
					xMin = x;
				if (yMin > y)
					yMin = y;
				if (zMin > z)
					zMin = z;
				if (xMax < x)
					xMax = x;
				if (yMax < y)
					yMax = y;
				if (zMax < z)
					zMax = z;
			}

			// With no points the bounds stay at their starting values and each offset is (MaxValue
			// - MaxValue) / 2 = 0.
			double xOffset = (xMin + xMax) / 2.0;
			double yOffset = (yMin + yMax) / 2.0;
			double zOffset = (zMin + zMax) / 2.0;

			// Same length and triple layout as pointArrayFast; j writes one slot for each slot i
			// reads.
			float[] coordinates = new float[pointArrayFast.Length];
			int j = 0;
			for (int i = 0; i < pointArrayFast.Length; i++)
			{
				if (Coordinates?.Length > 0)
				{
					coordinates[j++] = Convert.ToSingle(Coordinates[i++] - xOffset);
					coordinates[j++] = Convert.ToSingle(Coordinates[i++] - yOffset);
					coordinates[j++] = Convert.ToSingle(Coordinates[i] - zOffset);
				}
				else
				{
					coordinates[j++] = Convert.ToSingle(pointArrayFast[i++] - xOffset);
					coordinates[j++] = Convert.ToSingle(pointArrayFast[i++] - yOffset);
					coordinates[j++] = Convert.ToSingle(pointArrayFast[i] - zOffset);
				}
			}

			// Colors come from the stored arrays unchanged, since centering moves positions only.
			FastPointCloud fastPointCloud = getFastPointCloud(coordinates, formatType);

			insertionPoint = new Point3D(xOffset, yOffset, zOffset);

			// A null or empty name is replaced by the next generated name; a caller-given name is
			// used as it stands.
			if (string.IsNullOrEmpty(blockName))
				blockName = $"PointCloud{blockIndex++}";

			return new Block(blockName) { Entities = { fastPointCloud } };
		}


		/// <summary>
		/// Returns an empty array for Plain, one RGB triple per point for Colors and
		/// Classification, and one byte per point for Intensity, each after checking its source
		/// array matches the point count.
		/// </summary>
		private byte[] getColors(formatType formatType)
		{
			byte[] colors = new byte[0];

			switch (formatType)
			{
				// Colors must hold three bytes per point, so its length is compared with the whole
				// coordinate array and not with the point count.
				case formatType.Colors:
					if (pointArrayFast.Length != Colors.Length)
					{
						throw new EyeshotException(
							"Array Colors doesn't contain the same number of elements of Intensities.\r\nCheck that the File has been created with ReadLAS.formatType.Colors and that fillColors had been set to true before reading the file.");
					}
					else
					{
						colors = Colors;
					}

					break;
				case formatType.Classification:
					// If Classifications was never filled it is null and this line throws instead
					// of the check below.
					int classificationsLength = Classifications.Length;
					if (pointArrayFast.Length / 3 != classificationsLength)
					{
						throw new EyeshotException(
							"Array Classifications doesn't contain the same number of elements of PointCloud.\r\nCheck that the File has been created with FillClassifications set to true before reading the file.");
					}
					else
					{
						colors = new byte[classificationsLength * 3];
						int index = 0;
						for (int i = 0; i < classificationsLength; i++)
						{
							var classification = Classifications[i];
							// Classes above 10 share the last table entry, so class 17 is colored
							// like class 10.
							if (classification > 10)
								classification = 10;

							colors[index++] = colorClassificationArrayR[classification];
							colors[index++] = colorClassificationArrayG[classification];
							colors[index++] = colorClassificationArrayB[classification];
						}
					}

					break;
				case formatType.Intensity:
					// Intensities is compared against the point count, pointArrayFast.Length / 3.
					int intensitiesLength = Intensities.Length;
					if (pointArrayFast.Length / 3 != intensitiesLength)
					{
						throw new EyeshotException(
							"Array Intensities doesn't contain the same number of elements of PointCloud.\r\nCheck that the File has been created with setIntensities set to true before reading the file.");
					}
					else
					{
						// One byte per point, unlike the three-byte layouts of the other formats.
						colors = new byte[intensitiesLength];
						for (int i = 0; i < intensitiesLength; i++)
						{
							// Each intensity goes through UtilityEx.Remap with the minimum and
							// maximum recorded during parsing.
							colors[i] = UtilityEx.Remap((Intensities[i]), intensityMin, intensityMax);
						}
					}

					break;
				case formatType.Plain:
					break;
				default:
					// Reached only by a formatType value outside the four named members.
					throw new ArgumentOutOfRangeException();
			}

			return colors;
		}

		/// <summary>
		/// Scans the variable length records and tells whether a projection record with data is present. The stream position is restored afterwards.
		/// </summary>
		private bool ptOff(BinaryReader br, uint pointByte, uint numVlRs, ushort headerSize, out string maxIDTxt, out string maxWKTTxt)
		{
			// Saved so the stream can be put back; the caller then skips the variable length
			// records itself.
			var filePos = Stream.Position;
			maxIDTxt = string.Empty;
			maxWKTTxt = string.Empty;

			// Bytes consumed past the header so far; pointByte - sum - headerSize is the number of
			// bytes left before the point data.
			uint sum = 0;
			var buffer_tmp = new byte[32];
			var maxIDSeqFound = false;
			if (numVlRs != 0)
			{
				for (var j = 0; j < numVlRs; j++)
				{
					// Each record starts with a 54-byte header: 2 reserved, 16 user ID, 2 record
					// ID, 2 length and 32 description bytes.
					var pPRec = new VariableRecord();
					// check there are enough bytes left for the record header
					if ((int)pointByte - sum - headerSize < 54)
					{
						maxIDTxt = $"Read {(int)pointByte - sum - headerSize}bytes past end of VLR {j} but should have {numVlRs}. Will proceed";
						numVlRs = (uint)j;
						break;
					}

					// Every read that returns fewer bytes than asked ends the scan with a warning
					// in maxWKTTxt.
					if (br.Read(buffer_tmp, 0, 2) != 2)
					{
						maxWKTTxt = $"VLR {j}: reserved field missing or unreadable. File may be corrupted";
						break;
					}
					pPRec.Reserved = BitConverter.ToUInt16(buffer_tmp, 0);
					// UserId and Description are preallocated with 16 and 32 bytes, so they can be
					// filled directly.
					if (br.Read(pPRec.UserId, 0, 16) != 16)
					{
						maxWKTTxt = $"VLR {j}: userID field missing or unreadable. File may be corrupted";
						break;
					}
					if (br.Read(buffer_tmp, 0, 2) != 2)
					{
						maxWKTTxt = $"VLR {j}: recordID field field missing or unreadable. File may be corrupted";
						break;
					}
					pPRec.RecordId = BitConverter.ToUInt16(buffer_tmp, 0);
					if (br.Read(buffer_tmp, 0, 2) != 2)
					{
						maxWKTTxt = $"VLR {j}: recordLength field missing or unreadable. File may be corrupted";
						break;
					}
					pPRec.RecordLength = BitConverter.ToUInt16(buffer_tmp, 0);
					if (br.Read(pPRec.Description, 0, 32) != 32)
					{
						maxWKTTxt = $"VLR {j}: description field missing or unreadable. File may be corrupted";
						break;
					}

					// The header bytes are counted before the payload so the bounds check below
					// sees only the bytes left for the payload.
					sum += 54u; //increase by # bytes in Variable Length Record
					if (pPRec.Reserved != 0xAABB)
					{
						maxIDTxt = $"VLR {j}: Suspect header as reserved value is {pPRec.Reserved:X}, not 0xAABB.Continue anyway";
					}
					// A payload longer than the bytes left before the point data is shortened to
					// what remains, with a warning.
					if ((int)pointByte - sum - headerSize < pPRec.RecordLength)
					{
						maxIDTxt = $"Hit EOF at {(int)pointByte - sum - headerSize} when reading VLR {j} with numbytes={pPRec.RecordLength}. Possible corrupted file?";
						pPRec.RecordLength = (ushort)(pointByte - sum - headerSize);
					}
					// The user ID is read as text up to the first zero byte or all 16 bytes.
					var recordString = string.Empty;
					for (var k = 0; k < pPRec.UserId.Length; k++)
					{
						if (pPRec.UserId[k] == 0)
							break;
						recordString += ((char)pPRec.UserId[k]);
					}
					// A projection record with a payload ends the scan at once with true, before
					// its payload is read.
					if (pPRec.RecordLength != 0)
					{
						if (recordString == "LASF_Projection")
						{
							maxIDSeqFound = true;
							break;
						}
						pPRec.Data = new byte[pPRec.RecordLength];
						if (br.Read(pPRec.Data, 0, pPRec.RecordLength) != pPRec.RecordLength)
						{
							maxWKTTxt = $"VLR {j}: unable to read {pPRec.RecordLength} bytes after description field. File may be corrupted";
							break;
						}
					}
					else
					{
						pPRec.Data = null;
					}
					// When a read inside the payload fails, the loop breaks before this line, so
					// sum counts only fully read records.
					sum += pPRec.RecordLength;

					// a projection record is not counted
					if (recordString == "LASF_Projection")
					{
						// Only a zero-length projection record reaches here; taking its bytes out
						// of both pointByte and sum leaves the bytes-left value unchanged, and
						// stepping j back gives the next record the same index while the record
						// count shrinks by one.
						pointByte -= (54u + pPRec.RecordLength);
						sum -= (54u + pPRec.RecordLength);
						j -= 1;
						numVlRs -= 1;
					}
				}

			}
			// Whatever was read, the stream goes back to the end of the fixed header.
			Stream.Position = filePos;
			return maxIDSeqFound;
		}


		/// <summary>
		/// Returns the low byte of the value unless it is zero, then the high byte; on a
		/// little-endian machine 0xFF00 gives 0xFF and 0x1234 gives 0x34.
		/// </summary>
		private static byte MakeByte(ushort value)
		{
			var aBytes = BitConverter.GetBytes(value);
			if (aBytes[0] == 0)
				return aBytes[1];
			return aBytes[0];
		}

		/// <summary>Internal function used to resize an array, optionally keeping the data of the original one.</summary>
		/// <param name="arr">Input array to be resized.</param>
		/// <param name="newSize">Required size for the new array.</param>
		/// <param name="saveOldData">If true retains data of the original array.</param>
		internal static void ResizeArray<T>(ref T[] arr, int newSize, bool saveOldData)
		{

			// When saveOldData is true all of arr is copied, so newSize must be at least
			// arr.Length and arr must not be null.
			T[] newArr = new T[newSize];
			if (saveOldData) 
				System.Array.Copy(arr, newArr, arr.Length); 
			
			arr = newArr;
		}


		/// <summary>
		/// One variable length record as read by ptOff; Data stays null for a zero-length payload.
		/// </summary>
		internal sealed class VariableRecord
		{
			// 2 bytes
			public ushort Reserved;
			public ushort RecordId;
			public ushort RecordLength;
			public byte[] Data;
			public byte[] UserId = new byte[16];
			public byte[] Description = new byte[32];
		}


		/// <summary>
		/// Filled in DoWorkOld in file order; the version 1.3 and 1.4 fields at the end stay at
		/// their defaults for earlier versions, and ExtraBytes is set only when point data starts
		/// after the header.
		/// </summary>
		internal struct LasHeader
		{
			public byte[] FileSignature; // 4 bytes
			public ushort FileSourceId; // 2 bytes
			public ushort GlobalEncoding; // 2 bytes
			public uint ProjectIdPart1; // 4 bytes
			public ushort ProjectIdPart2; // 2 bytes
			public ushort ProjectIdPart3; // 2 bytes
			public byte[] ProjectIdPart4; // 8 bytes
			public byte VersionMajor; // 1 byte
			public byte VersionMinor; // 1 byte
			public byte[] SystemIdentifier; // 32 bytes
			public byte[] GeneratorSoftware; // 32 bytes
			public ushort CreationDay; // 2 bytes
			public ushort CreationYear; // 2 bytes
			public ushort HeaderSize; // 2 bytes
			public uint OffsetToPointData; // 4 bytes
			public uint VariableRecordCount; // 4 bytes
			public byte PointFormatId; // 1 byte
			public ushort PointRecordLength; // 2 bytes
			public uint LegacyPointCount; // 4 bytes
			public uint LegacyPointsByReturn1; // 4 bytes
			public uint LegacyPointsByReturn2; // 4 bytes
			public uint LegacyPointsByReturn3; // 4 bytes
			public uint LegacyPointsByReturn4; // 4 bytes
			public uint LegacyPointsByReturn5; // 4 bytes
			public double ScaleX; // 8 bytes
			public double ScaleY; // 8 bytes
			public double ScaleZ; // 8 bytes
			public double OffsetX; // 8 bytes
			public double OffsetY; // 8 bytes
			public double OffsetZ; // 8 bytes
			public double MaxX; // 8 bytes
			public double MinX; // 8 bytes
			public double MaxY; // 8 bytes
			public double MinY; // 8 bytes
			public double MaxZ; // 8 bytes
			public double MinZ; // 8 bytes
			public byte[] ExtraBytes; // bytes between the header and the point data
			public ulong LargePointCount; // 8 bytes, only in versions 1.3 and 1.4
			public ulong LargePointCountPart; // 8 bytes, only in version 1.4
			public uint ExtendedVlrCount; // 4 bytes, only in version 1.4
			public ulong ExtendedPointCount; // 8 bytes, only in version 1.4
			public ulong[] LargePointsByReturn; // 15 x 8 bytes, only in version 1.4
		}
	}
}
