/*
 * Reads a text mesh line by line into a single FemMesh. Lines with three or four numeric fields
 * become nodes in file order, and five-field lines that carry one of two marker tokens become
 * four-node tetrahedra. Their 1-based node numbers are shifted to 0-based positions in the node
 * list. DoWork hands off to DoWork1, which fills Entities on success, logs the exception's message
 * to errorLog otherwise, and closes the stream either way.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;

namespace devDept.Eyeshot.Translators
{
    public class ReadMedit : ReadFileAsync
    {
        /// <summary>
        /// Constructor using filename
        /// </summary>
        public ReadMedit(string fileName) : base(fileName) { }

        /// <summary>
        /// Constructor using a Stream
        /// </summary>
        public ReadMedit(Stream stream) : base(stream) { }
        #region Properties

        /// <summary>
        /// The parsed coordinates are not scaled here; they are reported as millimetres.
        /// </summary>
        public override supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Millimeters;

        #endregion

        #region Methods

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // DoWork1 uses neither the worker nor the event arguments, so no progress or
            // cancellation is reported.
            DoWork1(worker, doWorkEventArgs);
        }

        void DoWork1(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                // The stream is decoded as ASCII, and numbers are parsed with the invariant culture.
                TextReader tr = new StreamReader(this.Stream, Encoding.ASCII);

                List<Point3D> nodes = new List<Point3D>();
                List<Element> elements = new List<Element>();

                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    // Lines starting with the skip prefix are ignored; every other line is split
                    // on runs of spaces and classified only by its field count.
                    if (!line.StartsWith(StringTable.GetString(42025084)))
                    {
                        string[] values = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // A four-field line is also a node unless its first field is the element
                        // marker, and its fourth field is dropped.
                        if (values.Length == 3)
                            nodes.Add(new Node(double.Parse(values[0], CultureInfo.InvariantCulture), double.Parse(values[1], CultureInfo.InvariantCulture), double.Parse(values[2], CultureInfo.InvariantCulture)));
                        else if (values.Length == 4 && values[0] != StringTable.GetString(42065807))
                            nodes.Add(new Node(double.Parse(values[0], CultureInfo.InvariantCulture), double.Parse(values[1], CultureInfo.InvariantCulture), double.Parse(values[2], CultureInfo.InvariantCulture)));
                        else if (values.Length == 5)
                        {
                            if (values[4] == StringTable.GetString(42065890)) // Tetra
                                elements.Add(new Tetra4(int.Parse(values[0]) - 1, int.Parse(values[1]) - 1, int.Parse(values[3]) - 1, int.Parse(values[2]) - 1, Material.Aluminium));
                            else if (values[0] == StringTable.GetString(42065807))
                                elements.Add(new Tetra4(int.Parse(values[1]) - 1, int.Parse(values[2]) - 1, int.Parse(values[3]) - 1, int.Parse(values[4]) - 1, Material.Aluminium));
                        }
                    }
                }

                // Every element gets Material.Aluminium. The mesh is built even when no line
                // matched, but a number that fails to parse aborts the read before this point.
                this.Entities = new Entity[] { new FemMesh(nodes, elements) };
            }
            catch (Exception ex)
            {
                // Only the message is kept, followed by a blank line as a separator, and Entities
                // is left unset.
                this.errorLog.AppendLine(ex.Message);
                this.errorLog.AppendLine();
            }
            finally
            {
                CloseStream();
            }
        }

        #endregion
    }
}
