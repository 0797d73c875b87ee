/*
 * Reads a text deck into one FemMesh in three passes. Lines not starting with a skip prefix are
 * collected, lines carrying either continuation token are joined with the line after them, and
 * each resulting record is parsed as a node or a tetrahedron by its leading token. Node records
 * are space-separated, element records comma-separated, and element node numbers are 1-based and
 * become 0-based positions in the node list. DoWork forwards to DoWork1, which sets Entities on
 * success, logs the exception's message otherwise and always closes the stream.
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
    public class ReadNastran : ReadFileAsync
    {
        /// <summary>
        /// Constructor using filename
        /// </summary>
        public ReadNastran(string fileName) : base(fileName) { }

        /// <summary>
        /// Constructor using a Stream
        /// </summary>
        public ReadNastran(Stream stream) : base(stream) { }

        #region Properties

        public override supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Millimeters;

        #endregion

        #region Methods

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // Neither the worker nor the event arguments are used, so no progress or cancellation
            // is reported.
            DoWork1(worker, doWorkEventArgs);
        }

        void DoWork1(BackgroundWorker worker, DoWorkEventArgs e)
        {
            try
            {
                TextReader tr = new StreamReader(this.Stream, Encoding.ASCII);

                List<Point3D> nodes = new List<Point3D>();
                List<Element> elements = new List<Element>();

                // The whole stream is buffered first because the joining pass needs to look one
                // line ahead.
                List<string> allLines = new List<string>();
                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    if (!line.StartsWith(aa.bbz(42052677)))
                    {
                        allLines.Add(line);
                    }
                }

                List<string> formattedStrings = new List<string>();
                for (int i = 0; i < allLines.Count; i++)
                {
                    // The token is removed from both lines and the halves are concatenated with no
                    // separator, and i++ skips the consumed line. If the last line contains a
                    // token, allLines[i + 1] is out of range and the read ends in the error log.
                    if (allLines[i].Contains(aa.bbz(42277521)))
                    {
                        formattedStrings.Add(allLines[i].Replace(aa.bbz(42277521), string.Empty) + allLines[i + 1].Replace(aa.bbz(42277521), string.Empty));
                        i++;
                    }
                    else if (allLines[i].Contains(aa.bbz(42277512)))
                    {
                        formattedStrings.Add(allLines[i].Replace(aa.bbz(42277512), string.Empty) + allLines[i + 1].Replace(aa.bbz(42277512), string.Empty));
                        i++;
                    }
                    else
                        formattedStrings.Add(allLines[i]);
                }

				foreach (string l in formattedStrings)
				{
                    if (l.StartsWith(aa.bbz(42277507)))
                    {
                        string[] values = l.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only five-field node records count. Fields 2 to 4 are x, y, z and the id
                        // in field 1 is not read, so nodes are stored in file order and element
                        // numbers must follow that order.
                        if (values.Length == 5)
                            nodes.Add(new Node(double.Parse(values[2], CultureInfo.InvariantCulture), double.Parse(values[3], CultureInfo.InvariantCulture), double.Parse(values[4], CultureInfo.InvariantCulture)));
                    }
                    else if (l.StartsWith(aa.bbz(42277623)))
                    {
                        string[] values = l.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        // Seven fields give a Tetra4 from fields 3 to 6. Thirteen give a reordered
                        // Tetra10, so fields 3 to 12 holding 1 to 10 yield Tetra10(0, 4, 1, 5, 2,
                        // 6, 7, 8, 9, 3). Other counts are skipped.
                        if (values.Length == 7)
                            elements.Add(new Tetra4(int.Parse(values[3]) - 1, int.Parse(values[4]) - 1, int.Parse(values[5]) - 1, int.Parse(values[6]) - 1, Material.Aluminium));
                        else if (values.Length == 13)
                            elements.Add(new Tetra10(int.Parse(values[3]) - 1, int.Parse(values[7]) - 1, int.Parse(values[4]) - 1, int.Parse(values[8]) - 1,
                                                     int.Parse(values[5]) - 1, int.Parse(values[9]) - 1, int.Parse(values[10]) - 1, int.Parse(values[11]) - 1, int.Parse(values[12]) - 1, int.Parse(values[6]) - 1, Material.Aluminium));
                    }
                }

                // Every element gets Material.Aluminium, and the mesh is built even if no record
                // matched.
                this.Entities = new Entity[] { new FemMesh(nodes, elements) };
            }
            catch (Exception ex)
            {
                // Only the message is kept, followed by a blank separator line, and Entities stays
                // unset.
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
