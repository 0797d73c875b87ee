/*
 * Reads a whitespace-separated text mesh into a single FemMesh, in millimetres. DoWork_ reads the
 * stream line by line and uses each non-comment line's token count to decide whether it is a node
 * or a tetrahedron. The mesh is built only after the whole stream parses; otherwise the exception
 * message is logged, and the stream is closed in both cases.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Eyeshot.Fem;

namespace devDept.Eyeshot.Translators
{
	public class ReadMedit : ReadFileAsync
	{
		public ReadMedit(string fileName)
			: base(fileName) {}

		public ReadMedit(Stream stream)
			: base(stream) {}


		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				return supportedLinearUnitsType.Millimeters;
			}
		}

		protected internal override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			DoWork_(worker, doWorkEventArgs);
		}


		private void DoWork_(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			try
			{
				string line;
				List<Point3D> nodeList = new List<Point3D>();
				List<Eyeshot.Fem.Element> elementList = new List<Eyeshot.Fem.Element>();

				// Coordinates are parsed with the invariant culture; any parse error ends up in the log.
				TextReader tr = new StreamReader(Stream, Encoding.ASCII);

				// Lines starting with "#" are skipped, and so is any line whose token count
				// matches none of the branches below, such as a keyword or a count line.
				while ((line = tr.ReadLine()) != null)
				{
					if (!line.StartsWith("#"))
					{
						var values = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

						// A node's index is the order in which it appears, starting at 0, and
						// element lines subtract 1 from each reference to match. On a four-token
						// node line that does not start with "E", the fourth token is dropped.
						if (values.Length == 3)
						{
							nodeList.Add(new Eyeshot.Fem.Node(Double.Parse(values[0], CultureInfo.InvariantCulture), Double.Parse(values[1], CultureInfo.InvariantCulture), Double.Parse(values[2], CultureInfo.InvariantCulture)));
						}
						else if ((values.Length == 4) && (values[0] != "E"))
						{
							nodeList.Add(new Eyeshot.Fem.Node(Double.Parse(values[0], CultureInfo.InvariantCulture), Double.Parse(values[1], CultureInfo.InvariantCulture), Double.Parse(values[2], CultureInfo.InvariantCulture)));
						}
						else if (values.Length == 5)
						{
							// Five tokens ending in "10" make a four-node tetrahedron with the
							// last two corners swapped, so "5 7 9 12 10" gives Tetra4(4, 6, 11,
							// 8). Otherwise, a line starting with "E" takes tokens 1 to 4 in
							// order.
							if (values[4] == "10")
							{
								elementList.Add(new Eyeshot.Fem.Tetra4(int.Parse(values[0]) - 1, int.Parse(values[1]) - 1, int.Parse(values[3]) - 1, int.Parse(values[2]) - 1, Material.Aluminium)); // different order 
							}
							else if (values[0] == "E")
							{
                                elementList.Add(new Eyeshot.Fem.Tetra4(int.Parse(values[1]) - 1, int.Parse(values[2]) - 1, int.Parse(values[3]) - 1, int.Parse(values[4]) - 1, Material.Aluminium));
                            }
						}
						else if ((values.Length == 11) && (values[0] == "E"))
						{
                            // An "E" line with ten references makes a ten-node tetrahedron, with
                            // the references passed in file order. Every element gets
                            // Material.Aluminium.
                            elementList.Add(new Eyeshot.Fem.Tetra10(
								int.Parse(values[1]) - 1,
								int.Parse(values[2]) - 1,
								int.Parse(values[3]) - 1,
								int.Parse(values[4]) - 1,
								int.Parse(values[5]) - 1,
								int.Parse(values[6]) - 1,
								int.Parse(values[7]) - 1,
								int.Parse(values[8]) - 1,
								int.Parse(values[9]) - 1,
								int.Parse(values[10]) - 1,
								Material.Aluminium));
						}
					}
				}

				Entities = new Entity[] { new FemMesh(nodeList, elementList) };
			}
			catch (Exception ex)
			{
				log.AppendLine(ex.Message);
				log.AppendLine();
			}
			finally
			{
				CloseStream();
			}
		}
	}
}
