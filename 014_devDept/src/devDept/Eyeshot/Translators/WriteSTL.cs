/*
 * Exports the visible entities of a scene to STL, either as ASCII facets or as a binary triangle
 * list. The constructors only record the target (a file name or a stream), the deviation and the
 * ascii flag. DoWork later opens the writer, filters entities by visibility, selection and layer
 * visibility, and sends each accepted entity either to its own facet writer or to its triangle
 * extractor. The binary path gathers all triangles first because the triangle count must come
 * before the records, then writes the header, the count and one record per triangle. Progress is
 * reported through the base worker, and the stream is closed at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators.Interop;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators {

    /// <summary>
    /// Serializes an Entity collection to a .stl file.
    /// </summary>
    public class WriteSTL : WriteFileAsync {

        /// <summary>
        /// The constructors without a deviation argument leave Deviation at whatever value the base
        /// class sets.
        /// </summary>
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(Environment environment, string fileName, bool ascii = false, bool selectedOnly = false)
            : base(environment, fileName, selectedOnly) {
            this.ascii = ascii;
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(Environment environment, Stream stream, bool ascii = false, bool selectedOnly = false)
            : base(environment, stream, selectedOnly) {
            this.ascii = ascii;
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(Environment environment, string fileName, double deviation, bool ascii = false, bool selectedOnly = false)
            : base(environment, fileName, selectedOnly) {
            Deviation = deviation;
            this.ascii = ascii;
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(Environment environment, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false)
            : base(environment, stream, selectedOnly) {
            Deviation = deviation;
            this.ascii = ascii;
        }

        /// <summary>
        /// Initialize a new instance of the translator using default deviation.
        /// </summary>
        public WriteSTL(WriteParams writeParams, string fileName, bool ascii = false)
            : base(writeParams, fileName) { // default
            this.ascii = ascii;
        }

        /// <summary>
        /// Initialize a new instance of the translator using default deviation.
        /// </summary>
        public WriteSTL(WriteParams writeParams, Stream stream, bool ascii = false)
            : base(writeParams, stream) { // default
            this.ascii = ascii;
        }

        /// <summary>
        /// Initialize a new instance of the translator.
        /// </summary>
        /// <param name="writeParams"></param>
        /// <param name="fileName"></param>
        /// <param name="deviation">The maximum distance allowed between the regenerated surface and the theoretical one. If set to zero every Mesh object will use its default internal RegenParams (BoundingBox diagonal / 1000).</param>
        /// <param name="ascii">If <c>true</c> writes an ascii file.</param>
        public WriteSTL(WriteParams writeParams, string fileName, double deviation, bool ascii = false)
            : base(writeParams, fileName) { 
            Deviation = deviation;
            this.ascii = ascii;
        }

        /// <summary>
        /// Initialize a new instance of the translator.
        /// </summary>
        /// <param name="writeParams"></param>
        /// <param name="stream"></param>
        /// <param name="deviation">The maximum distance allowed between the regenerated surface and the theoretical one. If set to zero every Mesh object will use its default internal RegenParams (BoundingBox diagonal / 1000).</param>
        /// <param name="ascii">If <c>true</c> writes an ascii file.</param>
        public WriteSTL(WriteParams writeParams, Stream stream, double deviation, bool ascii = false)
            : base(writeParams, stream) { 
            Deviation = deviation;
            this.ascii = ascii;
        }

        /// <summary>
        /// These have no ascii parameter, so ascii stays false and they always produce binary STL.
        /// selectedOnly is assigned after the base constructor has run.
        /// </summary>
        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName, bool selectedOnly = false)
            : base(entList, layerList, blockDict, fileName) {
            this.selectedOnly = selectedOnly;
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, bool selectedOnly = false)
            : base(entList, layerList, blockDict, stream) {
            this.selectedOnly = selectedOnly;
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string fileName, double deviation, bool ascii = false, bool selectedOnly = false)
            : base(entList, layerList, blockDict, fileName) {
            this.selectedOnly = selectedOnly;
            Deviation = deviation;
            this.ascii = ascii;
        }

        [Obsolete("Use the constructor that accepts the WriteParams instead.")]
        public WriteSTL(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream, double deviation, bool ascii = false, bool selectedOnly = false)
            : base(entList, layerList, blockDict, stream) {
            this.selectedOnly = selectedOnly;
            Deviation = deviation;
            this.ascii = ascii;
        }

        #region Units

        /// <summary>
        /// Supported linear units (<c>supportedLinearUnitsType</c> flags)
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.Unitless; } }

        #endregion

        /// <summary>
        /// Fixed at construction. DoWork reads it to choose between the text writer and the binary
        /// writer.
        /// </summary>
        private readonly bool ascii;

        /// <summary>
        /// Worker method writing the STL .
        /// </summary> 
        protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
            LicenseService.GetInstance().Check(LicenseService.GetKey(), "", null);
            // Both paths can return early, on an empty layer table or on cancellation. In either
            // case control comes back here, where progress is set to 100 and the stream is closed.
            if(ascii) DoWorkForAscii(worker, doWorkEventArgs);
            else DoWorkForBinary(worker, doWorkEventArgs);
            UpdateProgressTo100(ComposingText, worker);
            CloseStream();
        }

        private void DoWorkForAscii(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
            int progr = 0;

            // A caller-supplied Stream takes precedence. Otherwise the file is created, or
            // truncated if it exists, and text is encoded as ASCII.
            TextWriter tw = new StreamWriter(Stream?? File.Open(FileName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
            SetWriter(tw);

            int entCount = entities.Count;
            // With an empty layer table every layer lookup would fail, so the method returns
            // before writing any facet.
            if (layers.Count == 0)
                return;
            for (int i = 0; i < entCount; i++) {
                Entity ent = entities[i];
                // An entity is written only if it is visible, passes the selection filter when
                // selectedOnly is set, and sits on a layer that exists and is visible. An entity
                // whose LayerName is not in the table is skipped.
                if (ent.Visible && (!selectedOnly || ent.Selected))
                {
                    if (layers.TryGetValue(ent.LayerName, out Layer lay) && lay.Visible)
                    {
                        // The entity writes its own facets and normals straight into the text
                        // writer. It tessellates with Deviation and Angle and resolves block
                        // references through blocks.
                        ent.WriteFaceNormals(tw, progr++, Deviation, Angle, blocks);
                    }
                }

                // On cancellation the method returns at once, and DoWork still closes the stream
                // afterwards.
                if (!UpdateProgressAndCheckCancelled(++progr, entCount, ComposingText, worker, doWorkEventArgs))
                    return;
            }

            UpdateProgressTo100(ComposingText, worker);
        }

        /// <summary>
        /// Works in two passes. The first tessellates every accepted entity into an array with one
        /// row of nine coordinates per triangle. The second joins those arrays and writes them. The
        /// count goes into the output before any record, so it has to be known up front.
        /// </summary>
        private void DoWorkForBinary(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs) {
            int progr;

            BinaryWriter bw = new BinaryWriter(Stream?? File.Open(FileName, FileMode.Create));
            SetWriter(bw);

            int entCount = entities.Count;
            List<double[,]> triList = new List<double[,]>();
            int totNumTriangles = 0;
            if (layers.Count == 0)
                return;
            for (int i = 0; i < entCount; i++) {
                Entity ent = entities[i];
                if (ent.Visible && (!selectedOnly || ent.Selected))
                {
                    if (layers.TryGetValue(ent.LayerName, out Layer lay) && lay.Visible)
                    {
                        double[,] tri = ent.GetTriangleCoordinates(Deviation, Angle, blocks);
                        triList.Add(tri);
                        // GetLength(0) is the number of rows, one per triangle, so totNumTriangles
                        // ends as the sum over all accepted entities.
                        totNumTriangles += tri.GetLength(0);
                    }
                }

                // Cancellation here returns before the header is written, so nothing has been
                // written to the opened target.
                if (!UpdateProgressAndCheckCancelled(i, entCount, ComposingEntitiesText, worker, doWorkEventArgs))
                    return;
            }

            UpdateProgressTo100(ComposingEntitiesText, worker);

            double[,] tris = new double[totNumTriangles, 9];
            progr = 0;
            foreach (var tri in triList) {
                // Array.Copy treats both rectangular arrays as flat row-major sequences, so progr
                // counts doubles, not triangles. For example, with entities of 2 and 3 triangles,
                // the first copy fills 18 values at offset 0 and the second fills 27 values from
                // offset 18, giving 5 rows of 9.
                Array.Copy(tri, 0, tris, progr, tri.Length);
                progr += tri.Length;
            }

            int numTri = tris.GetLength(0);

            // The binary format starts with an 80-byte header. The text is padded with spaces to
            // 80 characters, and since all of them are ASCII, the writer's default UTF-8 encoding
            // emits exactly one byte per character.
            char[] c = "XYZDXDYDZD".PadRight(80).ToCharArray();
            bw.Write(c);

            int tot = numTri;
            // Written as a 4-byte int directly after the header, which is where the format expects
            // the triangle count.
            bw.Write(tot);

            // The three points are reused for every triangle and refilled from columns 0-2, 3-5
            // and 6-8 of its row.
            Point3D p1 = Point3D.Origin, p2 = Point3D.Origin, p3=Point3D.Origin;
            for (int i = 0; i < numTri; i++)
            {
                p1.X = tris[i, 0];
                p1.Y = tris[i, 1];
                p1.Z = tris[i, 2];

                p2.X = tris[i, 3];
                p2.Y = tris[i, 4];
                p2.Z = tris[i, 5];

                p3.X = tris[i, 6];
                p3.Y = tris[i, 7];
                p3.Z = tris[i, 8];

                Vector3D norm = new Vector3D(p1, p2, p3);
                // If the vector built from the three corners is zero, the X axis is used instead,
                // so a record never carries a zero normal.
                if (norm.IsZero)
                    norm = new Vector3D(1 , 0 , 0);

                // Writes the standard record layout: the normal, then the three corners, then the
                // 2-byte attribute field below.
                norm.WriteAsFloat(bw);
                p1.WriteAsFloat(bw);
                p2.WriteAsFloat(bw);
                p3.WriteAsFloat(bw);

                // The attribute byte count, which is always zero here.
                bw.Write((short)0);

                // On cancellation the loop breaks instead of returning, so progress is still set
                // to 100 below. Records already written stay in the stream.
                if (!UpdateProgressAndCheckCancelled(i, numTri, WritingText, worker, doWorkEventArgs))
                    break;
            }

            UpdateProgressTo100(WritingText, worker);
        }
    }
}
