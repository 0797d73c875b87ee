/*
 * Exports visible entities on visible layers as STL. The text form is written through each
 * entity's WriteTriangleRecords; the binary form is assembled here from triangle coordinate
 * arrays. The constructors only record the output target, the ASCII flag and an optional
 * deviation, and DoWork picks the writer by that flag. The binary path gathers every entity's
 * triangles first, so the total count is known before the header, then writes one record per
 * triangle.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using Environment = devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Translators
{
	public class WriteSTL:WriteFileAsync
    {
        /// <summary>
        /// Fixed at construction; false, the default in every constructor, selects binary output.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool asciiFormat;

        #region Constructors

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(Environment environment, string fileName, bool ascii=false, bool selectedOnly=false) 
			: base(environment, fileName, selectedOnly)
		{
			asciiFormat = ascii;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(Environment environment, Stream stream, bool ascii=false, bool selectedOnly=false) 
			: base(environment, stream, selectedOnly)
		{
			asciiFormat = ascii;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(Environment environment, string fileName, double deviation, bool ascii=false, bool selectedOnly=false)
			: base(environment, fileName, selectedOnly)
		{
			Deviation=deviation;
			asciiFormat = ascii;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(Environment environment, Stream stream, double deviation, bool ascii=false, bool selectedOnly=false)
			: base(environment, stream, selectedOnly)
		{
			Deviation=deviation;
			asciiFormat = ascii;
		}

		public WriteSTL(WriteParams writeParams, string fileName, bool ascii = false)
			: base(writeParams, fileName)
        {
	        asciiFormat = ascii;
        }

		public WriteSTL(WriteParams writeParams, Stream stream, bool ascii = false)
			: base(writeParams, stream)
        {
	        asciiFormat = ascii;
        }

		public WriteSTL(WriteParams writeParams, string fileName, double deviation, bool ascii = false)
			: base(writeParams, fileName)
        {
	        Deviation = deviation;
	        asciiFormat = ascii;
        }

		public WriteSTL(WriteParams writeParams, Stream stream, double deviation, bool ascii = false)
			: base(writeParams, stream)
        {
	        Deviation = deviation;
	        asciiFormat = ascii;
        }

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string,Block> blockDict, string fileName, bool selectedOnly=false) 
			: base(entList, layerList, blockDict, fileName)
		{
			this.selectedOnly=selectedOnly;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string,Block> blockDict, Stream stream, bool selectedOnly=false) 
			: base(entList, layerList, blockDict, stream)
		{
			this.selectedOnly=selectedOnly;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName, double deviation, bool ascii=false, bool selectedOnly=false) 
			: base(entList, layerList, blockDict, fileName)
		{
			this.selectedOnly=selectedOnly;
			Deviation=deviation;
			asciiFormat = ascii;
		}

		[Obsolete("Use the constructor that accepts the WriteParams instead.")]
		public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false) 
			: base(entList, layerList, blockDict, stream)
		{
			this.selectedOnly=selectedOnly;
			Deviation=deviation;
			asciiFormat = ascii;
		}

		#endregion		//Constructors

        /// <summary>
        /// Only millimeters are reported as supported for STL output.
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.millimeters;

		protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
            EmbeddedResources.GetSharedSource().dji(EmbeddedResources.GetResourceStream(), "", null);

			// After either writer returns, including on cancellation, DoWork sets progress to 100
			// and closes the stream.
			if (asciiFormat)
				WriteAscii(worker, doWorkEventArgs);
			else
				WriteBinary(worker, doWorkEventArgs);

			UpdateProgressTo100(ComposingText, worker);
			CloseStream();
		}

		private void WriteAscii(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int itemCounter;
			Entity ent;

			// Stream takes priority over FileName, as in the binary writer; the text is ASCII
			// encoded.
			TextWriter writer = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
			SetWriter(writer);
			itemCounter = 0;

			var entities = GetEntities();
			var entitiesCount = entities.Count;

		    if (layers.Count == 0)
		        return;

            for (int i = 0; i < entitiesCount; i++)
			{
				ent = entities[i];
                if (ent.Visible)
                {
                    if (!selectedOnly || ent.Selected)
                    {
						Layer layer;
						// This is the same visibility, selection and visible-layer test as in
						// binary mode. Each passing entity writes its own triangle records,
						// numbered by itemCounter.
						if (layers.TryGetValue(ent.LayerName, out layer) && layer.Visible)
							ent.WriteTriangleRecords(writer, itemCounter++, Deviation, Angle, blocks);
					}
				}

				if (!UpdateProgressAndCheckCancelled(++itemCounter, entitiesCount, ComposingText, worker, doWorkEventArgs))
					return;
			}
		
			UpdateProgressTo100(ComposingText, worker);
		}

		private void WriteBinary(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			int i;
			double[,] trianglesArray;
			// Without a caller stream, the file is created or overwritten.
			BinaryWriter writer = new BinaryWriter(Stream ?? File.Open(FileName, FileMode.Create));
			SetWriter(writer);

			int entitiesCount;

			devDept.Geometry.Point3D v1;
			devDept.Geometry.Point3D v2;
			devDept.Geometry.Point3D v3;
			devDept.Geometry.Vector3D normal;
			Entity ent;
			int arrayLength;
			int k;

			var entities = GetEntities();
			entitiesCount = entities.Count;

			// Each passing entity contributes an array with one triangle per row and nine
			// coordinates per row; k sums the rows to size the combined array.
			List<double[,]> trianglesArrayList = new List<double[,]>();

			// loop for entities

			k = 0;

            // With no layers, no entity can pass the layer lookup, so the method returns before
            // any header is written.
            if (layers.Count == 0)
                return;
            
            for (int j = 0; j < entitiesCount; j++)
			{
				ent = entities[j];
                if (ent.Visible)
                {
                    if (!selectedOnly || ent.Selected)
                    {
						Layer layer;
						if (layers.TryGetValue(ent.LayerName, out layer) && layer.Visible)
						{
							trianglesArray = ent.GetTriangleCoordinates(Deviation, Angle, blocks);
							trianglesArrayList.Add(trianglesArray);
							k += trianglesArray.GetLength(0);
						}
					}
                }

				// This progress covers gathering; writing the triangles reports separately under
				// WritingText.
				if (!UpdateProgressAndCheckCancelled(j, entitiesCount, ComposingEntitiesText, worker, doWorkEventArgs))
					return;
			}
			UpdateProgressTo100(ComposingEntitiesText, worker);

			// k is reused: first as the total row count, then as a flat element offset. Array.Copy
			// treats multidimensional arrays as flat in row-major order, so copying array.Length
			// elements at offset k appends whole rows. E.g. arrays of 2 and 3 triangles fill rows
			// 0-1, then 2-4, copied at offsets 0 and 18.
			trianglesArray = new double [k, 3 * 3];
            k = 0;
            foreach (double[,] array in trianglesArrayList)
            {
                System.Array.Copy(array, 0, trianglesArray, k, array.Length);
                k += array.Length;
            }

			arrayLength = trianglesArray.GetLength(0);

			// Binary STL starts with an 80-byte header. The ASCII label, padded to 80 characters,
			// takes one byte per character under BinaryWriter's default UTF-8 encoding, and the
			// triangle count follows as a 4-byte little-endian integer.
			char[] c = "Creo STL".PadRight(80).ToCharArray();
			writer.Write(c);
			int ui32 = arrayLength;
			writer.Write(ui32);

			v1 = Point3D.Origin;
			v2 = Point3D.Origin;
			v3 = Point3D.Origin;

			// read triangles
			for(i = 0; i < arrayLength; i++)
			{
				// Columns 0-2, 3-5 and 6-8 of a row hold the three vertices.
				v1.X = trianglesArray[i, 0];
				v1.Y = trianglesArray[i, 1];
				v1.Z = trianglesArray[i, 2];

				v2.X = trianglesArray[i, 3];
				v2.Y = trianglesArray[i, 4];
				v2.Z = trianglesArray[i, 5];

				v3.X = trianglesArray[i, 6];
				v3.Y = trianglesArray[i, 7];
				v3.Z = trianglesArray[i, 8];

				normal = new Vector3D(v1, v2, v3);

                // When the vector built from the three vertices is zero, (1,0,0) is written
                // instead.
                if (normal.IsZero)
                    normal = new Vector3D(1,0,0);

					// Each record follows the binary STL layout: the normal, the three vertices,
					// then a two-byte attribute count written as 0.
					normal.WriteAsFloat(writer);
        
				v1.WriteAsFloat(writer);
				v2.WriteAsFloat(writer);
				v3.WriteAsFloat(writer);

				writer.Write((short)0);

				// On cancellation the loop breaks, the remaining triangles are not written, and
				// progress is still set to 100 afterwards.
				if (!UpdateProgressAndCheckCancelled(i, arrayLength, WritingText, worker, doWorkEventArgs))
					break;
			}

			UpdateProgressTo100(WritingText, worker);
		}
	}		//Class
}		//Namespace
