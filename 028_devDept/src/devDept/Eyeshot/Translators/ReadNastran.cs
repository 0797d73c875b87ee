/*
 * Reads the GRID and CTETRA records of a Nastran bulk file into a single FemMesh, in millimetres.
 * DoWork_ makes three passes: it drops "$" comment lines, merges each continued line with the one
 * after it, and then turns GRID records into nodes and CTETRA records into four- or ten-node
 * tetrahedra. The mesh is built only if every pass completes; otherwise the exception message is
 * logged, and the stream is closed in both cases.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Eyeshot.Fem;

namespace devDept.Eyeshot.Translators
{
	public class ReadNastran : ReadFileAsync
	{
		public ReadNastran(string fileName)
			: base(fileName) {}

		public ReadNastran(Stream stream)
			: base(stream) {}


		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				return supportedLinearUnitsType.Millimeters;
			}
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			DoWork_(worker,doWorkEventArgs);
		}


		private void DoWork_(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			try
			{
				string line;
				List<Point3D> nodeList = new List<Point3D>();
				List<Eyeshot.Fem.Element> elementList = new List<Eyeshot.Fem.Element>();


				TextReader tr = new StreamReader(Stream, Encoding.ASCII);

				List<string> linesWithoutComments = new List<string>();

				while ((line = tr.ReadLine()) != null)
				{
					if (!line.StartsWith("$"))
						linesWithoutComments.Add(line);
				}

				List<string> finalLines = new List<string>();
				// Each join consumes exactly one following line, because i is advanced past it,
				// and the two halves are concatenated with no separator. The "*" check runs first,
				// so a line holding both markers is joined on "*" and keeps its "+" characters.
				for (int i = 0; i < linesWithoutComments.Count; i++)
				{
					if (linesWithoutComments[i].Contains("*"))
					{
						// A line containing "*" or a "+" marker is joined with the next one after stripping
						// those markers. A continuation on the last line throws, which ends up in
						// the log.
						finalLines.Add(linesWithoutComments[i].Replace("*", string.Empty) + linesWithoutComments[i + 1].Replace("*", string.Empty));
						i++;
					}
					else if (HasContinuationMarker(linesWithoutComments[i]))
					{
						finalLines.Add(linesWithoutComments[i].Replace("+", string.Empty) + linesWithoutComments[i + 1].Replace("+", string.Empty));
						i++;
					}
					else
						finalLines.Add(linesWithoutComments[i]);
				}


				foreach (string currLine in finalLines)
				{
					// GRID lines are split on spaces and must give exactly five tokens: keyword,
					// id and three coordinates. The id is not used, so a node's index is its
					// position among the GRID lines. Because element references subtract 1, they
					// line up only when ids run from 1 in file order.
					if (currLine.StartsWith("GRID"))
					{
						var values = currLine.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

						if (values.Length == 5)
							nodeList.Add(new Eyeshot.Fem.Node(Double.Parse(values[2], CultureInfo.InvariantCulture), Double.Parse(values[3], CultureInfo.InvariantCulture), Double.Parse(values[4], CultureInfo.InvariantCulture)));
					}
					else if (currLine.StartsWith("CTETRA"))
					{
						// CTETRA lines are split on commas. Seven fields give a Tetra4 from fields
						// 3 to 6. Thirteen fields give a Tetra10 that takes fields 3, 7, 4, 8, 5,
						// 9, 10, 11, 12, 6 in that order. Lines with any other field count are
						// skipped.
						var values = currLine.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						
						switch (values.Length)
						{
							case 7:
							elementList.Add(new Eyeshot.Fem.Tetra4(
								int.Parse(values[3]) - 1,
								int.Parse(values[4]) - 1,
								int.Parse(values[5]) - 1,
								int.Parse(values[6]) - 1,
								Material.Aluminium));
							break;
							case 13:
								elementList.Add(new Eyeshot.Fem.Tetra10(
									int.Parse(values[3]) - 1,
									int.Parse(values[7]) - 1,
									int.Parse(values[4]) - 1,
									int.Parse(values[8]) - 1,
									int.Parse(values[5]) - 1,
									int.Parse(values[9]) - 1,
									int.Parse(values[10]) - 1,
									int.Parse(values[11]) - 1,
									int.Parse(values[12]) - 1,
									int.Parse(values[6]) - 1,
									Material.Aluminium));
							break;
						}
					}
					//esistono anche le CHEXA e le CPENTA non gestito per semplicità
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

		// True when the line holds a standalone "+" continuation marker rather than a sign or exponent.
		private static bool HasContinuationMarker(string s)
		{
			// A '+' counts only when it starts a token and is not followed by a digit or '.'. So
			// "+2.5" is a sign and the '+' in "1.0E+3" sits mid-token, while a trailing "+" or
			// "+A1" marks a continuation.
			for (int j = 0; j < s.Length; j++)
			{
				if (s[j] != '+')
					continue;
				bool startsToken = j == 0 || char.IsWhiteSpace(s[j - 1]) || s[j - 1] == ',';
				bool numeric = j + 1 < s.Length && (char.IsDigit(s[j + 1]) || s[j + 1] == '.');
				if (startsToken && !numeric)
					return true;
			}
			return false;
		}
	}
}
