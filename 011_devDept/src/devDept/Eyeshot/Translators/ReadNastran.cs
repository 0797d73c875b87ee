/*
 * Reads finite-element bulk data cards (GRID, MAT1, element, PROD, FORCE, SPC, SPCADD, LOAD and
 * SUBCASE lines) from a text stream and turns them into one FemMesh per element property id.
 * DoWork hands off to DoWorkInternal, which first strips comments and joins continuation lines
 * into one logical record per card. A first pass then collects nodes, materials, links from
 * property to material, rod areas, raw force and constraint sets, and the load and constraint ids
 * named by subcases. The selected load and constraint sets are applied to the nodes, and a second
 * pass builds elements grouped by property id. GetLineElements splits free (comma) or fixed-width
 * fields, and GetValueFromLine parses numbers, including exponents written without an E.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	public class ReadNastran : ReadFileAsyncWithMaterials
	{
		/// <summary>
		/// Load set to apply; a value of 0 or less is replaced after the first pass by an id picked
		/// from the file, and the stream constructor always leaves it at 0.
		/// </summary>
		private int _loadSetId;
		/// <summary>
		/// Constraint set to apply, resolved after the first pass in the same way as the load set
		/// but with fewer fallbacks.
		/// </summary>
		private int _constraintSetId;
		/// <summary>
		/// Gives the MAT1 values that blank fields fall back to, supplies the yield strength of
		/// every MAT1 material, and is the material of any element whose property has no resolved
		/// MAT1.
		/// </summary>
		private readonly Material _material = Material.StructuralSteel;
		/// <summary>
		/// Colors are taken in MAT1 card order and wrap around, so the ninth material gets the
		/// first color again (8 % 8 = 0).
		/// </summary>
		private readonly Color[] _colorSet = new[]
		{
			Color.FromArgb( 102, 194, 165 ),
			Color.FromArgb( 252, 141, 98 ),
			Color.FromArgb( 141, 160, 203 ),
			Color.FromArgb( 231, 138, 195 ),
			Color.FromArgb( 166, 216, 84 ),
			Color.FromArgb( 255, 217, 47 ),
			Color.FromArgb( 229, 196, 148 ),
			Color.FromArgb( 179, 179, 179 )
		};

		/// <summary>
		/// Set ids of 0 (the defaults) let the reader choose the load and constraint sets from the
		/// file's contents.
		/// </summary>
		public ReadNastran(string filePath, int constraintSetId = 0, int loadSetId = 0) : base(filePath)
		{
			_loadSetId = loadSetId;
			_constraintSetId = constraintSetId;
		}

		public ReadNastran(Stream stream) : base(stream)
		{	
		}

		/// <summary>
		/// Coordinates and values are kept as read; this reader applies no unit scaling.
		/// </summary>
		public override supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Unitless;

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{ 
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), nameof(ReadNastran), new object[] { 4, this, true });
			DoWorkInternal( worker, doWorkEventArgs );
		}

		/// <summary>
		/// Runs the whole import. Result is true only when both passes finish without cancellation
		/// and false on cancellation; on an exception Result is not assigned here and the message
		/// goes to the log instead. The stream is closed in every case.
		/// </summary>
		private void DoWorkInternal(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{

			try
			{
				TextReader reader = new StreamReader(Stream, Encoding.ASCII);
				// Counts MAT1 cards so that each new material takes the next color in _colorSet.
				var principalMatIndex = 0;
				// Maps a file GRID id to its zero-based index in nodeList, in order of appearance:
				// GRID ids 10, 20 and 35 map to 0, 1 and 2. A repeated GRID id repoints the entry
				// to the newer node, but the older node stays in nodeList.
				var nodeMapReduced = new Dictionary<int, int>();
				int id = 0;
				var nodeList = new List<Point3D>();
				// Elements grouped by field 2 of their card; each group becomes a separate mesh.
				var elementLists = new Dictionary<int, List<Element>>();
				// Filled with field 1 to field 2 of PROD, CPLSTN, CPLSTS and CTETRA cards, and
				// read back through GetMaterial with field 2 of the element cards.
				var elementMatMap = new Dictionary<int, int>();
				var matMap = new Dictionary<int, Material>();
				// A CROD whose field 2 has no entry here throws KeyNotFoundException, which ends
				// the import through the catch block.
				var lengthMap = new Dictionary<int, double>();
				// FORCE and SPC cards are kept as raw fields, grouped by their set id in field 1,
				// because the set to apply is only known once the whole first pass is done.
				var forceSetMap = new Dictionary<int, List<string[]>>();
				var bcSetMap = new Dictionary<int, List<string[]>>();
				// A later LOAD or SPCADD card with the same set id replaces the earlier one.
				var loadIdSetMap = new Dictionary<int, string[]>();
				var constraintIdSetMap = new Dictionary<int, string[]>();
				
				// Set ids pulled from SUBCASE lines; they drive the automatic choice of load and
				// constraint set.
				var constraintIdList = new List<int>();
				var loadIdList = new List<int>();

				string line;

				// Read all lines 
				var linesTemp = new List<string>();

				// An animation is used rather than a percentage because the line count is unknown
				// until the whole stream has been read.
				StartContinuousAnimation(ReadingText, worker);

				// Lines starting with '$' and blank lines are dropped, text after an inline '$' is
				// removed, and everything is uppercased so that card-name tests match whatever
				// case the file uses.
				while ((line = reader.ReadLine()) != null)
                {
                    if (!line.StartsWith("$") && !string.IsNullOrWhiteSpace(line))
                    {
                        if (line.Contains("$"))
                            line = line.Split('$')[0];

                        linesTemp.Add(line.ToUpper());
                    }
                }

                // Create lines

                var lines = new List<string>();

                // An empty file makes linesTemp[0] throw, and the catch block turns that into a
                // log entry. A leading apostrophe is removed from each line before it is joined.
                if (Regex.IsMatch(linesTemp[0], @"^'"))
					linesTemp[0] = Regex.Replace(linesTemp[0], @"^'", string.Empty);

				// The first surviving line always starts a new record.
				lines.Add(linesTemp[0]);

				for (var i = 1; i < linesTemp.Count; i++)
				{
					if (Regex.IsMatch(linesTemp[i], @"^'"))
						linesTemp[i] = Regex.Replace(linesTemp[i], @"^'", string.Empty);

					// A record that ends with a comma continues in free format, so the next
					// physical line is appended whole, whatever it starts with.
					if (lines[^1].EndsWith(","))
						lines[^1] += linesTemp[i];
					else
					{
						// The first character of the physical line decides whether it starts a new
						// card or continues the current record.
						switch (linesTemp[i][0])
						{
							case ',':
							{
								lines[^1] += linesTemp[i];
								break;
							}
							// Large-field continuation: the current record is padded so its fields
							// after the name field fill whole 16-character slots, then the
							// continuation is appended without its own 8-character marker field.
							// For example, a 48-character record starting with a letter gives (48
							// - 8) % 16 = 8, so it is padded to 56.
							case '*':
							{
								// A record that starts with a letter has an 8-character name field
								// to skip; one that starts otherwise is aligned from column 0.
								var startPointer = char.IsLetter(lines[^1][0]) ? 8 : 0;
								if ((lines[^1].Length - startPointer) % 16 != 0)
									lines[^1] = lines[^1].PadRight(lines[^1].Length + 16 - (lines[^1].Length - startPointer) % 16);

								lines[^1] += linesTemp[i][8..];
								break;
							}
							// An indented or '+' line whose first non-blank character is a letter
							// is a new card. Otherwise it is a small-field continuation: the
							// record is padded to a multiple of 8 (30 becomes 32) and the line is
							// appended from column 9.
							case ' ':
							case '+':
							{
								if (char.IsLetter(linesTemp[i].Trim()[0]))
									lines.Add(linesTemp[i]);
								else
								{
									if (lines[^1].Length % 8 != 0)
										lines[^1] = lines[^1].PadRight(lines[^1].Length + 8 - lines[^1].Length % 8);

									lines[^1] += linesTemp[i][8..];
								}

								break;
							}
							default:
							{
								lines.Add(linesTemp[i]);
								break;
							}
						}
					}
				}

				StopContinuousAnimation(worker);

				// Both passes share one counter against a total of twice the record count, so each
				// pass covers half of the progress bar.
				var progress = 0;
				var completed = true;
				foreach (var currentLine in lines)
				{
					// GRID uses field 1 as the id and fields 3 to 5 as X, Y and Z; field 2 is not
					// read. When field 7 is present, its digits 1, 2 and 3 set restraints on X, Y
					// and Z.
					if (currentLine.StartsWith("GRID") || currentLine.StartsWith("GRID*") || currentLine.StartsWith("GRID "))
					{
						var lineElements = GetLineElements(currentLine);

						// Get id
						nodeMapReduced[int.Parse(lineElements[1])] = id;
						// The counter rises once per GRID card, so it always equals the node's
						// index in nodeList.
						id++;

						// X,Y,Z
						var newPoint = new Node(GetValueFromLine(lineElements[3]), GetValueFromLine(lineElements[4]), GetValueFromLine(lineElements[5]));

						if (lineElements.Length >= 8)
						{
							// Digits are matched anywhere in the field, so "123" fixes all three
							// directions and "13" fixes only X and Z.
							var isX = lineElements[7].Contains('1');
							var isY = lineElements[7].Contains('2');
							var isZ = lineElements[7].Contains('3');

							newPoint.SetRestraint(isX, isY, isZ);
						}

						nodeList.Add(newPoint);
					}
					// Parse MAT
					else if (currentLine.StartsWith("MAT1") || currentLine.StartsWith("MAT1*") || currentLine.StartsWith("MAT1 "))
					{
						var lineElements = GetLineElements(currentLine);
						// Fields 2 to 6 fill these five defaults in order; a blank field keeps the
						// value taken from _material.
						var materialDefaultValues = new[] {_material.Young, _material.ShearModulus, _material.Poisson, _material.Density, _material.CoeffOfThermalExp};

						// The loop stops at whichever runs out first, the card's fields or the
						// five defaults, so a short card changes only the values it supplies.
						for (int j = 2, k = 0; j < lineElements.Length && k < materialDefaultValues.Length; j++, k++)
                        {
                            if (!string.IsNullOrWhiteSpace(lineElements[j]))
								materialDefaultValues[k] = GetValueFromLine(lineElements[j]);
						}

						var matId = int.Parse(lineElements[1]);

						var currentMat = new Material("MAT1_" + matId.ToString(), _colorSet[principalMatIndex % _colorSet.Length], materialDefaultValues[0], materialDefaultValues[2], _material.YieldStrength, materialDefaultValues[3], materialDefaultValues[4]);

						principalMatIndex++;
						matMap[matId] = currentMat;

						Materials.Add(currentMat);
					}
					// Parse Element and their associated Mat ID
					else if (currentLine.StartsWith("CPLSTN") || currentLine.StartsWith("CPLSTN*") || currentLine.StartsWith("CPLSTN ") ||
							 currentLine.StartsWith("CPLSTS") || currentLine.StartsWith("CPLSTS*") || currentLine.StartsWith("CPLSTS ") ||
							 currentLine.StartsWith("CTETRA") || currentLine.StartsWith("CTETRA*") || currentLine.StartsWith("CTETRA "))
					{
						// The link is recorded only for a positive field 2; CTETRA cards are read
						// again in the second pass to build the elements themselves.
						var lineElements = GetLineElements(currentLine);

						var matId = int.Parse(lineElements[2]);
						if (matId > 0)
							elementMatMap[int.Parse(lineElements[1])] = matId;
					}
					// Parse Truss Properties
					else if (currentLine.StartsWith("PROD") || currentLine.StartsWith("PROD*") || currentLine.StartsWith("PROD "))
					{
						var lineElements = GetLineElements(currentLine);

						var matId = int.Parse(lineElements[2]);
						if (matId > 0)
							elementMatMap[int.Parse(lineElements[1])] = matId;
	
						// The value in field 3 is stored as the PROD section area, keyed by field 1.
						// The second pass looks it up by the CROD's field 2.
						lengthMap[int.Parse(lineElements[1])] = GetValueFromLine(lineElements[3]);
					}
					else if (currentLine.StartsWith("FORCE") || currentLine.StartsWith("FORCE*") || currentLine.StartsWith("FORCE "))
					{
						// The whole card is kept as raw fields; field 2 (grid), field 4
						// (magnitude) and fields 5 to 7 (direction) are read when the load set is
						// applied.
						var lineElements = GetLineElements(currentLine);

						var sid = int.Parse(lineElements[1]);

						if (!forceSetMap.ContainsKey(sid))
							forceSetMap[sid] = new List<string[]>();

						forceSetMap[sid].Add(lineElements);
					}
					// Continuation lines are not currently support for SPC
					else if ((currentLine.StartsWith("SPC") || currentLine.StartsWith("SPC*") || currentLine.StartsWith("SPC ")) && !currentLine.Contains('=') && !currentLine.StartsWith("SPCADD"))
					{
						var lineElements = GetLineElements(currentLine);

						var sid = int.Parse(lineElements[1]);

						if (!bcSetMap.ContainsKey(sid))
							bcSetMap[sid] = new List<string[]>();

						bcSetMap[sid].Add(lineElements);
					}
					else if (currentLine.StartsWith("SPCADD") || currentLine.StartsWith("SPCADD*") || currentLine.StartsWith("SPCADD "))
					{
						// Field 1 is the combined set id; fields 2 onward list the SPC set ids it
						// gathers.
						var lineElements = GetLineElements(currentLine);
						constraintIdSetMap[int.Parse(lineElements[1])] = lineElements;
					}
					// Continuation lines are not currently support for LOAD
					else if ((currentLine.StartsWith("LOAD") || currentLine.StartsWith("LOAD*") || currentLine.StartsWith("LOAD ")) && !currentLine.Contains('='))
					{
						var lineElements = GetLineElements(currentLine);
						var sid = int.Parse(lineElements[1]);

						loadIdSetMap[sid] = lineElements;
					}
					else if (currentLine.Contains("SUBCASE")
						&& (currentLine.Contains('=')))
					{
						// The lookbehind needs exactly one space on each side of '=', and both
						// assignments must sit on the same record as SUBCASE to be found.
						Match matchLoad = Regex.Match(currentLine, @"(?<=LOAD = )\d+");

						if (matchLoad.Success)
							loadIdList.Add(int.Parse(matchLoad.Value));

						Match matchSpc = Regex.Match(currentLine, @"(?<=SPC = )\d+");

						if (matchSpc.Success)
							constraintIdList.Add(int.Parse(matchSpc.Value));
					}

					// A false return means the user cancelled; the pass stops and completed stays
					// false, so no entities are produced.
					if (!UpdateProgressAndCheckCancelled(progress, lines.Count * 2, ParsingText, worker, doWorkEventArgs))
                    {
                        completed = false;
						break;
					}
					progress++;
				}

				// With no load set given: a single subcase load id is used, or the smallest LOAD
				// card id if no subcase names one. With two or more subcase ids the set stays at 0
				// and no forces are applied.
				if (_loadSetId <= 0 && loadIdList.Count == 1)
					_loadSetId = loadIdList[0];
				else if (_loadSetId <= 0 && loadIdList.Count == 0 && loadIdSetMap.Keys.Count > 0)
					_loadSetId = loadIdSetMap.Keys.Min();

				// LOAD holds an overall scale S in field 2, then pairs of scale Si and FORCE set
				// id from field 3 on; the loop bound ensures each pair is complete. Each component
				// is N * S * Si * F, so S = 2, Si = 0.5, F = 100 and direction (1, 0, 0) give X =
				// 100. A FORCE set id with no FORCE cards throws KeyNotFoundException.
				if (_loadSetId > 0 && loadIdSetMap.ContainsKey(_loadSetId))
				{
					var set = loadIdSetMap[_loadSetId];
					var outline = GetValueFromLine(set[2]);

					for (int i = 3; i < set.Length - 1; i += 2)
					{
						var scale = GetValueFromLine(set[i]);
						foreach (var forceLine in forceSetMap[int.Parse(set[i + 1])])
						{
							var forceId = int.Parse(forceLine[2]);
							var magnitude = GetValueFromLine(forceLine[4]);

							var xComp = GetValueFromLine(forceLine[5]) * outline * scale * magnitude;
							var yComp = GetValueFromLine(forceLine[6]) * outline * scale * magnitude;
							var zComp = GetValueFromLine(forceLine[7]) * outline * scale * magnitude;

							((Node)nodeList[nodeMapReduced[forceId]]).SetForce(xComp, yComp, zComp);
						}
					}
				}

				// A constraint set is chosen automatically only when exactly one subcase names
				// one; unlike loads, there is no fallback to the smallest id.
				if (_constraintSetId <= 0 && constraintIdList.Count == 1)
					_constraintSetId = constraintIdList[0];

				var constraintSetIds = new List<int>();

				// An id naming an SPCADD card expands to the SPC sets it lists; any other id is
				// used directly as an SPC set id. Blank or non-numeric SPCADD fields make
				// int.Parse throw.
				if (constraintIdSetMap.ContainsKey(_constraintSetId))
				{
					var constraintLine = constraintIdSetMap[_constraintSetId];
					for (var i = 2; i < constraintIdSetMap[_constraintSetId].Length; i++)
						constraintSetIds.Add(int.Parse(constraintLine[i]));
				}
				else
					constraintSetIds.Add(_constraintSetId);

				// Non-positive ids, including the default 0 when nothing was selected, apply no
				// restraints.
				foreach (var j in constraintSetIds)
				{
					if (j > 0 && bcSetMap.ContainsKey(j))
					{
						foreach (var bcLine in bcSetMap[j])
						{
							// SPC fields are read in groups of three from field 2: grid id, then
							// component digits. "SPC,1,5,123,0.0" fixes node 5 in X, Y and Z.
							for (int i = 2; i < bcLine.Length; i += 3)
							{
								var isX = bcLine[i + 1].Contains('1');
								var isY = bcLine[i + 1].Contains('2');
								var isZ = bcLine[i + 1].Contains('3');

								// Update node restraints
								((Node)nodeList[nodeMapReduced[int.Parse(bcLine[i])]]).SetRestraint(isX, isY, isZ);
							}
						}
					}
				}

				// Create entities
				foreach (var currentLine in lines)
				{
					if (currentLine.StartsWith("CTRIA3") || currentLine.StartsWith("CTRIA3*") || currentLine.StartsWith("CTRIA3 "))
					{
						var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);

                        if (!elementLists.ContainsKey(principalID))
                            elementLists[principalID] = new List<Element>();

                        var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						elementLists[principalID].Add(new Tria3(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[5])], mat));
					}
					else if (currentLine.StartsWith("CTRIA6") || currentLine.StartsWith("CTRIA6*") || currentLine.StartsWith("CTRIA6 "))
					{
						var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);

						if (!elementLists.ContainsKey(principalID))
							elementLists[principalID] = new List<Element>();

						var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						// Corner fields 3 to 5 and midside fields 6 to 8 are passed interleaved as
						// corner, midside, corner, and so on.
						elementLists[principalID].Add(new Tria6(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[6])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[7])], nodeMapReduced[int.Parse(lineElements[5])], nodeMapReduced[int.Parse(lineElements[8])], mat));
					}
					else if (currentLine.StartsWith("CQUAD4") || currentLine.StartsWith("CQUAD4*") || currentLine.StartsWith("CQUAD4 "))
					{
						var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);

						if (!elementLists.ContainsKey(principalID))
							elementLists[principalID] = new List<Element>();

						var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						elementLists[principalID].Add(new Quad4(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[5])], nodeMapReduced[int.Parse(lineElements[6])], mat));
					}
					else if (currentLine.StartsWith("CQUAD8") || currentLine.StartsWith("CQUAD8*") || currentLine.StartsWith("CQUAD8 "))
					{
						var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);

						if (!elementLists.ContainsKey(principalID))
							elementLists[principalID] = new List<Element>();

						var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						// Corners in fields 3 to 6 and midsides in fields 7 to 10 are passed
						// interleaved, as for CTRIA6.
						elementLists[principalID].Add(new Quad8(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[7])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[8])], nodeMapReduced[int.Parse(lineElements[5])], nodeMapReduced[int.Parse(lineElements[9])], nodeMapReduced[int.Parse(lineElements[6])], nodeMapReduced[int.Parse(lineElements[10])], mat));
					}
					// Parse Truss Elements
					else if (currentLine.StartsWith("CROD") || currentLine.StartsWith("CROD*") || currentLine.StartsWith("CROD "))
                    {
                        var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);

						if (!elementLists.ContainsKey(principalID))
							elementLists[principalID] = new List<Element>();

						var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						// The section area comes from lengthMap with the same field 2 key, so a
						// CROD needs a PROD with a matching field 1.
						elementLists[principalID].Add(new Truss(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[4])], mat, lengthMap[int.Parse(lineElements[2])]));
					}
					else if (currentLine.StartsWith("CTETRA") || currentLine.StartsWith("CTETRA*") || currentLine.StartsWith("CTETRA "))
					{
						var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);

						if (!elementLists.ContainsKey(principalID))
							elementLists[principalID] = new List<Element>();

						var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						// A non-blank field 12 means the card lists ten nodes and becomes a
						// 10-node tetra; otherwise only fields 3 to 6 are used.
						if (lineElements.Length >= 13 && !string.IsNullOrWhiteSpace(lineElements[12]))
							elementLists[principalID].Add(new Tetra10(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[7])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[8])], nodeMapReduced[int.Parse(lineElements[5])], nodeMapReduced[int.Parse(lineElements[9])], nodeMapReduced[int.Parse(lineElements[10])], nodeMapReduced[int.Parse(lineElements[11])], nodeMapReduced[int.Parse(lineElements[12])], nodeMapReduced[int.Parse(lineElements[6])], mat));
						else
							elementLists[principalID].Add(new Tetra4(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[5])], nodeMapReduced[int.Parse(lineElements[6])], mat));
					}
					else if (currentLine.StartsWith("CPENTA") || currentLine.StartsWith("CPENTA*") || currentLine.StartsWith("CPENTA "))
                    {
                        var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);
                        if (!elementLists.ContainsKey(principalID))
                            elementLists[principalID] = new List<Element>();

                        var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						// A non-blank field 17 selects the 15-node wedge; otherwise the six nodes
						// in fields 3 to 8 form a 6-node wedge.
						if (lineElements.Length >= 18 && !string.IsNullOrWhiteSpace(lineElements[17]))
							elementLists[principalID].Add(new Penta15(nodeMapReduced[int.Parse(lineElements[3])],
								nodeMapReduced[int.Parse(lineElements[9])],
								nodeMapReduced[int.Parse(lineElements[4])],
								nodeMapReduced[int.Parse(lineElements[10])],
								nodeMapReduced[int.Parse(lineElements[5])],
								nodeMapReduced[int.Parse(lineElements[11])],
								nodeMapReduced[int.Parse(lineElements[12])],
								nodeMapReduced[int.Parse(lineElements[13])],
								nodeMapReduced[int.Parse(lineElements[14])],
								nodeMapReduced[int.Parse(lineElements[6])],
								nodeMapReduced[int.Parse(lineElements[15])],
								nodeMapReduced[int.Parse(lineElements[7])],
								nodeMapReduced[int.Parse(lineElements[16])],
								nodeMapReduced[int.Parse(lineElements[8])],
								nodeMapReduced[int.Parse(lineElements[17])],
								mat));
						else
							elementLists[principalID].Add(new Penta6(nodeMapReduced[int.Parse(lineElements[3])], nodeMapReduced[int.Parse(lineElements[4])], nodeMapReduced[int.Parse(lineElements[5])], nodeMapReduced[int.Parse(lineElements[6])], nodeMapReduced[int.Parse(lineElements[7])], nodeMapReduced[int.Parse(lineElements[8])], mat));
					}
					else if (currentLine.StartsWith("CHEXA") || currentLine.StartsWith("CHEXA*") || currentLine.StartsWith("CHEXA "))
					{
						var lineElements = GetLineElements(currentLine);

						var principalID = int.Parse(lineElements[2]);
						if (!elementLists.ContainsKey(principalID))
							elementLists[principalID] = new List<Element>();

						var mat = GetMaterial(_material, elementMatMap, matMap, principalID);
						// A non-blank field 22 selects the 20-node brick. In both branches the
						// node order passed starts from field 6, not field 3.
						if (lineElements.Length >= 23 && !string.IsNullOrWhiteSpace(lineElements[22]))
							elementLists[principalID].Add(new Hexa20(nodeMapReduced[int.Parse(lineElements[6])],
								nodeMapReduced[int.Parse(lineElements[14])],
								nodeMapReduced[int.Parse(lineElements[3])],
								nodeMapReduced[int.Parse(lineElements[11])],
								nodeMapReduced[int.Parse(lineElements[4])],
								nodeMapReduced[int.Parse(lineElements[12])],
								nodeMapReduced[int.Parse(lineElements[5])],
								nodeMapReduced[int.Parse(lineElements[13])],
								nodeMapReduced[int.Parse(lineElements[18])],
								nodeMapReduced[int.Parse(lineElements[15])],
								nodeMapReduced[int.Parse(lineElements[16])],
								nodeMapReduced[int.Parse(lineElements[17])],
								nodeMapReduced[int.Parse(lineElements[10])],
								nodeMapReduced[int.Parse(lineElements[22])],
								nodeMapReduced[int.Parse(lineElements[7])],
								nodeMapReduced[int.Parse(lineElements[19])],
								nodeMapReduced[int.Parse(lineElements[8])],
								nodeMapReduced[int.Parse(lineElements[20])],
								nodeMapReduced[int.Parse(lineElements[9])],
								nodeMapReduced[int.Parse(lineElements[21])],
								mat));
						else
							elementLists[principalID].Add(new Hexa8(nodeMapReduced[int.Parse(lineElements[6])],
								nodeMapReduced[int.Parse(lineElements[3])],
								nodeMapReduced[int.Parse(lineElements[4])],
								nodeMapReduced[int.Parse(lineElements[5])],
								nodeMapReduced[int.Parse(lineElements[10])],
								nodeMapReduced[int.Parse(lineElements[7])],
								nodeMapReduced[int.Parse(lineElements[8])],
								nodeMapReduced[int.Parse(lineElements[9])],
								mat));
					}
					// Cancellation is checked after every record of the second pass as well.
					if (!UpdateProgressAndCheckCancelled(progress, lines.Count * 2, ParsingText, worker, doWorkEventArgs))
					{
						completed = false;
						break;
					}
					progress++;
				}

				var entities = new List<Entity>();

                // Each property group becomes a mesh built on the whole node list, and
                // DeleteUnusedNodes then drops the nodes its elements do not use.
                if (completed)
				{
					foreach (var key in elementLists.Values)
					{
						var mesh = new FemMesh(nodeList, key);
						mesh.DeleteUnusedNodes();

						entities.Add(mesh);
					}

					Entities = entities.ToArray();

					UpdateProgressTo100(ParsingText, worker);
				}

				Result = completed;
			}
			catch (Exception ex)
			{
				// The exception message and a blank line go to the log, and the import ends
				// without setting Entities.
				log.AppendLine(ex.Message);
				log.AppendLine();
			}
			finally
			{
				// The stream is closed after success, cancellation or an exception alike.
				CloseStream();
			}
		}

		/// <summary>
		/// A record with any comma is split on commas after trimming, keeping blank fields.
		/// Otherwise the first 8 characters form element 0 and the rest is cut into 16-wide fields
		/// for large-field records or 8-wide fields for small-field ones. A fixed-format record
		/// shorter than 8 characters makes Substring(8) throw.
		/// </summary>
		private string[] GetLineElements(string line)
		{
			if (line.Contains(','))
				return line.Trim().Split(',');

			var MyList = new List<string>();

			var myString = line.Substring(8);
			// Fixed format: the first 8 characters are the name field. The remaining fields are 16
			// wide when the name field holds '*' or the line starts with '*' or '+', otherwise 8.
			var largeLine = Regex.IsMatch(line, "^[*+]") || line.Substring(0, 8).Contains('*');

			MyList.Add(line.Substring(0, 8));
			SplitInParts(myString, largeLine ? 16 : 8, MyList);

			return MyList.ToArray();
		}

		/// <summary>
		/// Appends consecutive slices of partLength characters, with only the last slice possibly
		/// shorter: 20 characters at width 8 give slices of 8, 8 and 4.
		/// </summary>
		private void SplitInParts(string s, int partLength, IList<string> myStringArray)
		{
			var currentLength = partLength;

			for (var i = 0; i < s.Length; i += partLength)
			{
				if (i + partLength > s.Length)
					currentLength = s.Length - i;

				myStringArray.Add(s.Substring(i, currentLength));
			}
		}

		/// <summary>
		/// Standard invariant parsing is tried first. Failing that, the text is read as a mantissa
		/// followed by a signed exponent with no E: "1.5-3" becomes 1.5e-3 and "-2.0+2" becomes
		/// -200. The leading minus is removed first so it is not mistaken for the exponent sign. An
		/// empty string throws at value[0], and text with no exponent sign throws
		/// ArgumentException.
		/// </summary>
		private double GetValueFromLine(string value)
		{
			// Remove new line and leading spaces
			value = value.Trim();

            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double newValue))
                return newValue;

            var isNegative = value[0] == '-';

            if (isNegative)
				value = value.Substring(1);

			if (value.Contains('-'))
			{
				var index = value.IndexOf('-');

				var value3 = value.Substring(index + 1, value.Length - index - 1);

				value = value.Substring(0, index);
				return Utility.DoubleParse(value) * Math.Pow(10, -int.Parse(value3)) * (isNegative ? -1 : 1);
			}

			if (value.Contains('+'))
			{
				var index = value.IndexOf('+');

				var value3 = value.Substring(index + 1, value.Length - index - 1);

				value = value.Substring(0, index);
				return Utility.DoubleParse(value) * Math.Pow(10, int.Parse(value3)) * (isNegative ? -1 : 1);
			}

			throw new ArgumentException($"Invalid {value} input");
        }

		/// <summary>
		/// Two lookups, property id to MAT1 id and then MAT1 id to material; if either is missing
		/// the default material is returned.
		/// </summary>
		private Material GetMaterial(Material defaultMat, Dictionary<int, int> elementMatMap, Dictionary<int, Material> matMap, int pid)
		{
			if (elementMatMap.ContainsKey(pid) && matMap.ContainsKey(elementMatMap[pid]))
				return matMap[elementMatMap[pid]];

			return defaultMat;
		}
	}
}
