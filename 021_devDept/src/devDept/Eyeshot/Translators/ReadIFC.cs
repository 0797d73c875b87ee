/*
 * Reads an IFC STEP stream, plain or as a single-entry zip archive, into Eyeshot entities, blocks
 * and layers. The text is joined into statement lines and loaded into a GeometryGym DatabaseIfc.
 * The reader then walks down from the project: spatial elements become a tree of IfcContainer
 * objects keyed by GlobalId, grids and annotations become block references, and each top-level
 * element becomes a mesh, solid or block reference with its openings cut out. Several fields carry
 * state through the pass: release and angleUnit from parsing, the staircase flag, and readBlocks,
 * which collects the output for Entities. Most failures are logged to errorLog and only the
 * offending object is skipped.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Threading;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using GeometryGym.Ifc;
using Region = devDept.Eyeshot.Entities.Region;
using Solid = devDept.Eyeshot.Entities.Solid;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using Text = devDept.Eyeshot.Entities.Text;
using Arc = devDept.Eyeshot.Entities.Arc;
using Circle = devDept.Eyeshot.Entities.Circle;
using Ellipse = devDept.Eyeshot.Entities.Ellipse;
using Curve = devDept.Eyeshot.Entities.Curve;
using Line = devDept.Eyeshot.Entities.Line;
using Color = System.Drawing.Color;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Opens a stream using the read() method. The default version of file to be read is the last version supported by GeometryGym.
	/// </summary>
	public class ReadIFC:ReadFileAsyncWithBlocksAndLayers
	{
		#region private members

		///<summary>Version of IFC file (STEP21 release)</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ReleaseVersion release;
		/// <summary>
		/// Angle unit of the project. getUnits sets it to Degrees only when it finds a
		/// conversion-based plane angle unit. It is then used to turn revolve angles and circle or
		/// ellipse trim parameters into radians.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		angleUnitType angleUnit;
		/// <summary>
		/// Fallback colors keyed by IFC keyword. getGeneral applies them to wrappers whose color is
		/// still black after materials are read; a keyword not in the table gets Beige.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Dictionary<string, Color> defaultColors;
		/// <summary>
		/// Per-layer counters used by pairDuplicates. The field is static, so all instances share
		/// it, and each constructor call replaces it with an empty dictionary.
		/// </summary>
		static Dictionary<string, int> duplicates;
		/// <summary>
		/// GeometryGym database created and filled by parseStream_ and parseLines, then queried for
		/// the project, release and all IFC objects.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		DatabaseIfc db;
		/// <summary>
		/// True while the element being converted is an IfcStairFlight. It is only reassigned when
		/// an element has a representation, so later code sees the value left by the last such
		/// element. It multiplies the deviation by ten and sets a smoothing angle on meshes.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		bool staircase;
		/// <summary>
		/// Root of the container tree; parseStream_ replaces it with a new container on every read.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		IfcContainer project;
		/// <summary>
		/// Every spatial container except the project, keyed by GlobalId. Elements, grids and
		/// annotations are linked to a container by looking up the GlobalId of their relating
		/// structure here.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Dictionary<string, IfcContainer> containers;
		/// <summary>
		/// getDeviation uses this value directly only when it is positive. For zero or a negative
		/// value, each region gets one hundredth of its own bounding-box diagonal.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		double deviation;
		/// <summary>
		/// Collects every top-level output entity in creation order; parseStream_ copies it into
		/// Entities when all elements are done.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		List<Entity> readBlocks= new List<Entity>();

		/// <summary>
		/// getUnits resets the value to Radians before it examines the units.
		/// </summary>
		enum angleUnitType { Radians = 0, Degrees = 1 }
		#endregion

		/// <summary>
		/// Opens a file using the Read() method. The default version of file to be read is the last version supported by GeometryGym.
		/// </summary>
		/// <param name="fileName">Full path of the file to be opened.</param>
		/// <param name="deviation">If negative defaults to the 1/100th of the bounding box diagonal, if zero estimates value.</param>
		public ReadIFC(string fileName, double deviation = 0.0) : base(fileName) 
		{
			construct(deviation); 
		}

		///<summary>Stream reader constructor</summary>
		///<param name="stream">Stream to be Read</param>
		///<param name="deviation">If negative defaults to the 1/100th of the bounding box diagonal, if zero estimates value.</param>
		public ReadIFC(System.IO.Stream stream, double deviation = 0.0) : base(stream) 
		{ 
			construct(deviation); 
		}

		/// <summary>
		/// Gets the type of supported linear units
		/// </summary>
		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			// Any linear unit is accepted, because getUnits maps both SI prefixes and
			// conversion-based unit names onto linearUnitsType.
			get { return supportedLinearUnitsType.All; }
		}

		/// <see cref="ReadFileAsync.DoWork(BackgroundWorker, DoWorkEventArgs)"/>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// The spatial reference systems are initialized before any parsing, on the worker
			// thread. parseStream_ then does all the reading and always closes the stream.
			Program.initializeSpatialReferenceSystems();
			parseStream_(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Shared by both constructors. It stores the deviation and creates fresh container,
		/// duplicate-counter and default-color tables. The colors are ARGB, and entries with an
		/// alpha below 255 make those element types default to translucent.
		/// </summary>
		private void construct(double deviation)
		{
			this.deviation = deviation;
			containers = new Dictionary<string, IfcContainer>();
			duplicates = new Dictionary<string, int>();
			defaultColors = new Dictionary<string, Color>()
			{
				{ IfcPropertySetCommon.IfcCurtainWall, Color.FromArgb(255, 150, 150, 150) },
				{ IfcPropertySetCommon.IfcCovering, Color.FromArgb(255, 246, 233, 186) },
				{ IfcPropertySetCommon.IfcDoor, Color.FromArgb(255, 246, 233, 186) },
				{ IfcPropertySetCommon.IfcFlowFitting, Color.FromArgb(255, 204, 255, 255) },
				{ IfcPropertySetCommon.IfcFlowSegment, Color.FromArgb(255, 80, 80, 100) },
				{ IfcPropertySetCommon.IfcFlowTerminal, Color.FromArgb(65, 204, 204, 255) },
				{ IfcPropertySetCommon.IfcFurnishingElement, Color.FromArgb(255, 80, 80, 100) },
				{ IfcPropertySetCommon.IfcFurniture, Color.FromArgb(65, 204, 204, 255) },
				{ IfcPropertySetCommon.IfcMember, Color.FromArgb(255, 200, 200, 200) },
				{ IfcPropertySetCommon.IfcPlate, Color.FromArgb(255, 150, 150, 150) },
				{ IfcPropertySetCommon.IfcRailing, Color.FromArgb(65, 204, 204, 255) },
				{ IfcPropertySetCommon.IfcRamp, Color.FromArgb(50, 153, 204, 0) },
				{ IfcPropertySetCommon.IfcRampFlight, Color.FromArgb(255, 86, 170, 198) },
				{ IfcPropertySetCommon.IfcRoof, Color.FromArgb(255, 153, 155, 255) },
				{ IfcPropertySetCommon.IfcSIUnit, Color.FromArgb(255, 255, 100, 0) },
				{ IfcPropertySetCommon.IfcSpace, Color.FromArgb(255, 255, 100, 0) },
				{ IfcPropertySetCommon.IfcStairFlight, Color.FromArgb(255, 255, 50, 150) },
				{ IfcPropertySetCommon.IfcWall, Color.FromArgb(255, 80, 80, 100) },
				{ IfcPropertySetCommon.IfcWallStandardCase, Color.FromArgb(255, 80, 80, 100) }
			};
		}

		/// <summary>
		/// Default colors.
		/// </summary>
		public Dictionary<string, Color> DefaultColors
		{
			get { return defaultColors; }
		}

		/// <summary>
		/// Project Container
		/// </summary>
		public IfcContainer Project
		{
			// parseStream_ overwrites this with a new container at the start of each read, so a
			// value assigned earlier is lost.
			set { project = value; }
			get { return project; }
		}

		/// <summary>
		/// Containers that are not project.
		/// </summary>
		public Dictionary<string, IfcContainer> Containers
		{
			// getGeneral and getSpatialElementProduct call Add on whatever dictionary is assigned
			// here. A repeated GlobalId makes Add throw, and the surrounding try blocks log it.
			set { containers = value; }
			get { return containers; }
		}

		/// <summary>
		/// Deviation
		/// </summary>
		public double Deviation
		{
			// A value set before DoWork runs applies to every getDeviation call during the read.
			set { deviation = value; }
			get { return deviation; }
		}

		/// <summary>
		/// Parsing method
		/// </summary>
		/// <param name="worker"></param>
		/// <param name="doWorkEventArgs"></param>
		void parseStream_(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// Any failure inside this try is logged and leaves Result unset. The finally block
			// closes the stream on every path, including the early returns.
			try
			{
				// The first two bytes are read and the stream is rewound, so whichever reader is
				// chosen starts at offset zero. The stream must therefore be seekable.
				var bytes = new byte[2];
				Stream.Read(bytes, 0, 2);
				Stream.Seek(0, System.IO.SeekOrigin.Begin);
				TextReader stepReader;
				// When the two leading bytes, read as a little-endian Int16, equal the tested zip
				// signature value, the stream is opened as a zip archive. Otherwise the stream
				// itself is read as ASCII text.
				if (BitConverter.ToInt16(bytes, 0) == 0x4B50)
				{
					ZipArchive archive = new ZipArchive(Stream, ZipArchiveMode.Read);
					errorLog.AppendLine("Warning: Zip archive, reading first file only");
					// An archive with zero entries or with more than one stops the read, with
					// Result still false.
					if (archive.Entries.Count != 1)
					{
						errorLog.AppendLine("Error in zip archive, number of entries is not 1");
						return;
					}
					stepReader = new StreamReader(archive.Entries[0].Open(), Encoding.ASCII);
				}
				else
					stepReader = new StreamReader(Stream, Encoding.ASCII);

				// A fresh database is created for each read, and parseLines must fill it before
				// any project object is queried.
				db = new DatabaseIfc();
				parseLines(stepReader, worker, doWorkEventArgs);

				// A project library context reaches its project through HasContext; any other
				// context uses the database's own Project.
				IfcProjectLibrary pl = db.Context as IfcProjectLibrary;
				IfcProject ifcProject;
				if (pl != null)
				{
					ifcProject = pl.HasContext.RelatingContext as IfcProject;
				}
				else
					ifcProject = db.Project;

				// The release must be stored before elements are converted, because
				// getOpeningProduct uses it to decide which openings may cut through.
				release = db.Release;

				// Layers are cleared and the container tree is rebuilt. getGeneral(project,
				// ifcProject) fills the root's identity and properties. getGeneral(ifcProject)
				// then builds the spatial children, and it reads Project.GUID, so the root must
				// exist first.
				Layers.Clear();
				project = new IfcContainer();
				getGeneral(project, ifcProject);
				getGeneral(ifcProject);
				// Units are read before grids, annotations and elements, because angleUnit affects
				// the trimmed curves and revolved solids inside all of them.
				getUnits(ifcProject);
				getGrids(ifcProject);
				getAnnotations(ifcProject);

				// Each element is converted inside its own try, so one bad element only logs an
				// error, and progress still advances.
				List<IfcElement> elements = ifcProject.Extract<IfcElement>();
				int count = elements.Count;
				for (int i = 0; i < count; i++)
				{
					try
					{
						IfcElement ie = elements[i];
						// Openings are skipped, because hosts consume them when cutting. Elements
						// that are parts of another element are skipped too, since the parent
						// reaches them through getElementProduct's recursion. Parts whose whole is
						// the project itself count as top level.
						if (!(ie is IfcOpeningElement) && (ie.Decomposes == null || ie.Decomposes.RelatingObject is IfcProject))
						{
							IIfcEntity ii = getElementProduct(ie);
							if (ii != null)
							{
								readBlocks.Add((Entity)ii);
								if (ie.ContainedinStructure != null)
								{
									// The lookup key is the GlobalId of the relating spatial
									// structure, which matches the keys getSpatialElementProduct
									// and getGeneral store in containers.
									string node = ie.ContainedinStructure.RelatingStructure.GlobalId;
									ii.Parent = node;
									IfcContainer cont;
									containers.TryGetValue(node, out cont);
									cont.ContainedElements.Add(ii.GUID);
								}
							}
							else
							{
								errorLog.AppendLine("Error in IFC object: " + ie.KeyWord + " #" + ie.GlobalId);
								errorLog.AppendLine();
							}
						}
					}
					catch (Exception ex)
					{
						errorLog.AppendLine(ex.Message);
						errorLog.AppendLine("Error in IFC object: " + elements[i].KeyWord + " #" + elements[i].GlobalId);
						errorLog.AppendLine();
					}
					// Progress is reported after every element, including failed ones. A
					// cancellation returns without setting Entities or Result.
					if (!UpdateProgressAndCheckCancelled(i, count, ParsingEntitiesText, worker, doWorkEventArgs, false))
						return;
				}

				UpdateProgressTo100(ParsingEntitiesText, worker);

				// Entities is assigned only after every element has been processed, including
				// grids and annotations added earlier to readBlocks.
				Entities = readBlocks.ToArray();

				// completed
				Result = true;
				return;
			}
			catch (Exception ex)
			{
				errorLog.AppendLine(ex.Message);
				errorLog.AppendLine();
			}
			finally
			{
				CloseStream();
			}

		}

		/// <summary>
		/// Splits the line on single quotes. Text outside quotes loses every '#'. Each quoted piece
		/// is wrapped as \U2.…\ and the quote marks themselves are dropped. Example: #1=X('ab',#2);
		/// becomes 1=X(\U2.ab\,2);. With an odd number of quotes, the loop stops early, so the last
		/// piece keeps its '#' characters and is not wrapped.
		/// </summary>
		string fixAccents(string line)
		{
			var arr = line.Split('\'');
			arr[0] = arr[0].Replace("#", String.Empty);
			for (int i = 1; i < arr.Length - 1; i += 2)
			{
				arr[i] = @"\U2." + arr[i] + @"\" ;
				arr[i + 1] = arr[i + 1].Replace("#", String.Empty);
			}
			return String.Concat(arr);
		}

		/// <summary>
		/// Splits the text into statements. Physical lines are concatenated, with no separator,
		/// until the result ends with ';' or the input runs out. Each statement goes through
		/// fixAccents, and the list is handed to the overload below. EndsWith tests the raw text,
		/// so trailing spaces after ';' make the next line join the same statement.
		/// </summary>
		void parseLines(TextReader tr, BackgroundWorker worker, DoWorkEventArgs args)
        {
            // An empty reader returns before anything is interpreted, which leaves the database
            // empty.
            if (tr.Peek() < 0)
				return;
			List<string> lines = new List<string>();
			string line = tr.ReadLine();
			if (line == null)
				return;
			while (line != null)
			{
				while (!line.EndsWith(";"))
				{
					string str = tr.ReadLine();
					if (str == null)
						break;
					line = line + str;
				}
				line = fixAccents(line);
				lines.Add(line);
				line = tr.ReadLine();
			}
			parseLines(lines, worker, args);
        }

		/// <summary>
		/// Interprets the statements in two passes. The first pass filters section markers,
		/// rebuilds statements that lack ';', sends lines starting with 'F' to setFileLine, drops
		/// lines starting with 'E', and queues everything else. The second pass interprets each
		/// queued line and stores the result in db under its index. Owner-history generation and
		/// the thread culture are switched only for this work.
		/// </summary>
		void parseLines(IEnumerable<string> lines, BackgroundWorker worker, DoWorkEventArgs args)
		{
			// The release is preset here, before any line is handed to the database.
			db.Release = GeometryGym.Ifc.ReleaseVersion.IFC2x3;
			bool generateOwnerHistory = db.Factory.Options.GenerateOwnerHistory;
			db.Factory.Options.GenerateOwnerHistory = false;
			// The en-US culture makes numeric text parse with '.' as the decimal separator
			// whatever the machine culture is. The original culture is put back after the
			// interpretation pass.
			CultureInfo origCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			// A line is skipped as a section marker only when it is shorter than 20 characters
			// and, upper-cased, equals one of these words exactly.
			HashSet<string> terminate = new HashSet<string>() { "DATA", "HEADER", "ENDSEC", "ENDFILE", "END-ISO-10303-21" };
			List<string> assignedLines = new List<string>();
			int count = lines.Count();
			for (int i=0; i<count; i++)
			{
				string assline = lines.ElementAt(i);
				if (!String.IsNullOrEmpty(assline) && (assline.Length >= 20 || !terminate.Contains(assline.ToUpper())))
				{
					// A line without a trailing ';' is treated as an incomplete statement. It is
					// rebuilt from the following lines before it is classified.
					if (!assline.EndsWith(";"))
					{
						// When the line contains '_', the text from that '_' up to the next single
						// quote, plus one character after the quote, is removed, reading ahead
						// over later lines until one has a quote. Example: 12=F_X followed by
						// abc',5); gives 12=F5);. If the input ends without a quote, index2_ stays
						// -1, and all but the first character of the last line read is appended.
						int index_ = assline.IndexOf('_');
						if(index_ >= 0)
						{
							string str = "";
							string line = assline;
							if (index_ > 0)
								str = assline.Substring(0, index_);
							int index2_ = line.IndexOf('\'');
							while(index2_ < 0)
							{
								if (i + 1 >= count)
									break;
								line = lines.ElementAt(++i);
								if (!String.IsNullOrEmpty(line))
									index2_ = line.IndexOf('\'');
							}
							assline = str;
							if(assline != null)
								if(index2_ + 2 < line.Length)
									assline += line.Substring(index2_ + 2);
						}
						// The rebuilt text is trimmed, and if nothing is left the line is dropped.
						string str2 = assline;
						str2 = str2.Trim();
						if (String.IsNullOrEmpty(str2))
							continue;
						// If there is still no ';', later non-empty lines are appended, each with
						// the same '_'-to-quote removal. This stops once the text ends with ';' or
						// the input is exhausted.
						if (!str2.EndsWith(";"))
						{
							while (i + 1 < count)
							{
								assline = lines.ElementAt(++i);
								if (!String.IsNullOrEmpty(assline))
								{
									index_ = assline.IndexOf('_');
									if (index_ >= 0)
									{
										string str = "";
										string line = assline;
										if (index_ > 0)
											str = assline.Substring(0, index_);
										int index2_ = line.IndexOf('\'');
										while (index2_ < 0)
										{
											if (i + 1 >= count)
												break;
											line = lines.ElementAt(++i);
											while (String.IsNullOrEmpty(line))
											{
												if (i + 1 >= count)
													break;
												line = lines.ElementAt(++i);
											}
											index2_ = line.IndexOf('\'');
										}
										assline = str;
										if (!String.IsNullOrEmpty(line) && index2_ + 2 < line.Length)
											assline += line.Substring(index2_ + 2);
									}
									str2 += assline;
								}
								if (str2.EndsWith(";"))
									break;
							}
						}
						assline = str2;
					}
					// Lines are classified by their first character, upper-cased. Because
					// fixAccents removed every '#', data lines now start with their number and
					// fall into the queued group.
					char ch = Char.ToUpper(assline[0]);
					if (ch == 'F')
						db.setFileLine(assline);
					else if (ch != 'E')
						assignedLines.Add(assline);
            	}
			}
			// Each queued line is interpreted on its own, so a line that throws is logged and
			// skipped. A non-null result is stored in db under its own Index.
			int count2 = assignedLines.Count;
            for (int j = 0; j < count2; j++)
			{
				string aline = assignedLines[j];
				try
				{
					BaseClassIfc entity = db.interpretLine(aline);
					if (entity != null)
						db[entity.Index] = entity;
				}
				catch(Exception ex)
				{
					errorLog.AppendLine("Cannot parse line: " + aline + " message: " + ex.Message);
                }
				// A cancellation returns straight from this pass.
				if (!UpdateProgressAndCheckCancelled(j, count2, ReadingText, worker, args, false))
					return;
			}
			UpdateProgressTo100(ReadingText, worker);
			Thread.CurrentThread.CurrentCulture = origCulture;
			// postImport is called only after every line has been stored, and owner-history
			// generation is restored after it.
			db.postImport();
			db.Factory.Options.GenerateOwnerHistory = generateOwnerHistory;
		}

		/// <summary>
		/// Builds the first level of the container tree. Each spatial element aggregated directly
		/// by the project becomes an IfcContainer, is parented to Project, registered in Containers
		/// and listed in Project.Childs; getSpatialElementProduct handles deeper levels. Aggregated
		/// objects that are not spatial are ignored here. A failure in one child, including a
		/// repeated GlobalId, is logged and the other children continue.
		/// </summary>
		void getGeneral(IfcProject project)
		{
			foreach(IfcRelAggregates aggregates in project.IsDecomposedBy)
			{
				foreach(IfcObjectDefinition child in aggregates.RelatedObjects)
				{
					IfcSpatialElement ise = child as IfcSpatialElement;
					if (ise != null)
					{
						try
						{
							IfcContainer container = getSpatialElementProduct(ise);
							container.Parent = Project.GUID;
							Containers.Add(container.GUID, container);
							Project.Childs.Add(container.GUID);
						}
						catch(Exception ex)
						{
							errorLog.AppendLine(ex.Message);
							errorLog.AppendLine("Error in IFC object: " + ise.KeyWord + " #" + ise.GlobalId);
							errorLog.AppendLine();
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the project's length unit onto Units and detects degree angles. Only named units
		/// are examined. Without UnitsInContext, Units keeps its previous value and angles stay in
		/// radians. If several length units appear, the last one wins.
		/// </summary>
		void getUnits(IfcProject project)
		{
			angleUnit = angleUnitType.Radians;
			if (project.UnitsInContext != null)
				foreach (IfcUnit unit in project.UnitsInContext.Units)
					if (unit is IfcNamedUnit)
					{
						IfcNamedUnit nu = (IfcNamedUnit)unit;
						if (nu.UnitType == IfcUnitEnum.LENGTHUNIT)
						{
							if (nu is IfcSIUnit)
							{
								// Each listed SI prefix maps to the matching metric unit; any
								// other prefix falls back to USSurveyFeet. Each continue moves on
								// to the next unit in the foreach.
								switch (((IfcSIUnit)nu).Prefix)
								{
									case IfcSIPrefix.NANO:
										Units = linearUnitsType.Nanometers;
										continue;
									case IfcSIPrefix.MILLI:
										Units = linearUnitsType.Millimeters;
										continue;
									case IfcSIPrefix.CENTI:
										Units = linearUnitsType.Centimeters;
										continue;
									case IfcSIPrefix.DECI:
										Units = linearUnitsType.Decimeters;
										continue;
									case IfcSIPrefix.NONE:
										Units = linearUnitsType.Meters;
										continue;
									case IfcSIPrefix.DECA:
										Units = linearUnitsType.Decameters;
										continue;
									case IfcSIPrefix.HECTO:
										Units = linearUnitsType.Hectometers;
										continue;
									case IfcSIPrefix.KILO:
										Units = linearUnitsType.Kilometers;
										continue;
									case IfcSIPrefix.GIGA:
										Units = linearUnitsType.Gigameters;
										continue;
									default:
										Units = linearUnitsType.USSurveyFeet;
										continue;
								}
							}
							else if (nu is IfcConversionBasedUnit)
							{
								// Conversion-based length units are matched by their lower-cased
								// name. Any name outside the four listed falls back to
								// USSurveyFeet.
								string name = ((IfcConversionBasedUnit)nu).Name.ToLower();
								switch (name)
								{
									case "inch":
										Units = linearUnitsType.Inches;
										continue;
									case "foot":
										Units = linearUnitsType.Feet;
										continue;
									case "yard":
										Units = linearUnitsType.Yards;
										continue;
									case "mile":
										Units = linearUnitsType.Miles;
										continue;
								}
								Units = linearUnitsType.USSurveyFeet;
							}
							else
								errorLog.AppendLine("Warning: IfcConversionBasedUnit defined but type not recognized");
						}
						else if (nu.UnitType == IfcUnitEnum.PLANEANGLEUNIT && nu is IfcConversionBasedUnit)
							angleUnit = angleUnitType.Degrees;
					}
		}

		/// <summary>
		/// Turns each grid into a block of its U, V and W axis curves, already moved by the grid's
		/// global placement. A block reference then carries the grid's identity and properties on
		/// layer '0'. The same transformations are also stored on the reference through
		/// LocalTransformation and GlobalTransformation.
		/// </summary>
		void getGrids(IfcProject project)
		{
			foreach (IfcGrid grid in project.Extract<IfcGrid>())
			{
				Transformation local = new Identity();
				Transformation global = new Identity();
				if (grid.Placement != null)
					global = getPlacementTransformation(grid.Placement, out local);
				// The block name uses the grid's database index, so each grid gets its own block.
				Block block = new Block("IfcGrid_" + grid.Index.ToString());
				foreach (IEnumerable<IfcGridAxis> gridAxes in new IEnumerable<IfcGridAxis>[] { grid.UAxes, grid.VAxes, grid.WAxes })
				{
					foreach (IfcGridAxis gridAxis in gridAxes)
					{
						Entity axis = (Entity)getCurve(gridAxis.AxisCurve);
						axis.TransformBy(global);
						// EntityData holds the axis index and its tag as a pair, so each axis can
						// be identified after reading.
						axis.EntityData = new KeyValuePair<int, string>(gridAxis.Index, gridAxis.AxisTag);
						block.Entities.Add(axis);
					}
				}
				Blocks.Add(block);
				IfcBlockReference br = new IfcBlockReference(block.Name);
				getGeneral(br, grid);
				br.LocalTransformation = local;
				br.GlobalTransformation = global;
				// The reference is linked only when the container is found in Containers;
				// otherwise its Parent stays as getGeneral left it.
				if (grid.ContainedinStructure != null)
				{
					string node = grid.ContainedinStructure.RelatingStructure.GlobalId;
					IfcContainer cont;
					if (Containers.TryGetValue(node, out cont))
					{
						br.Parent = node;
						cont.ContainedElements.Add(br.GUID);
					}
				}
				if (!Layers.Contains("0"))
					Layers.Add(new Layer("0"));
				br.LayerName = "0";
				readBlocks.Add(br);
			}
		}

		/// <summary>
		/// Converts annotations into blocks and block references on layer '0', the same way
		/// getGrids does. Only the first item of the first representation is read, and it must be a
		/// geometric curve set or a text literal with extent. Annotations without a representation
		/// are skipped silently. Any other item type is logged and skipped, with no block made.
		/// </summary>
		void getAnnotations(IfcProject project)
		{
			foreach (IfcAnnotation annotation in project.Extract<IfcAnnotation>())
			{
				Transformation local = new Identity();
				Transformation global = new Identity();
				if (annotation.Placement != null)
					global = getPlacementTransformation(annotation.Placement, out local);
				if (annotation.Representation == null)
					continue;
				Block block = new Block("IfcAnnotation_" + annotation.Index.ToString());
				IfcRepresentationItem item = annotation.Representation.Representations[0].Items[0];
				IfcGeometricCurveSet curveSet = item as IfcGeometricCurveSet;
				if (curveSet != null)
				{
					foreach (IfcGeometricSetSelect element in curveSet.Elements)
					{
						// Points in the curve set are skipped; only curve members become entities.
						if (!(element is IfcPoint) && element is IfcCurve)
						{
							Entity curve = (Entity)getCurve((IfcCurve)element);
							curve.TransformBy(global);
							block.Entities.Add(curve);
						}
					}
				}
				else
				{
					IfcTextLiteralWithExtent literal = item as IfcTextLiteralWithExtent;
					if (literal == null)
					{
						errorLog.AppendLine(item.KeyWord + " annotation item not supported");
						errorLog.AppendLine("Skipping annotation #" + annotation.GlobalId);
						errorLog.AppendLine();
						continue;
					}
					// The text plane comes from a 2D or 3D placement and defaults to world XY. The
					// text height is fixed at 1.0, and the string is taken from the literal's
					// Description.
					Plane plane = Plane.XY;
					IfcAxis2Placement2D placement2D = literal.Placement as IfcAxis2Placement2D;
					if (placement2D != null)
						plane = getPlane(placement2D);
					else
					{
						IfcAxis2Placement3D placement3D = literal.Placement as IfcAxis2Placement3D;
						if (placement3D != null)
							plane = getPlane(placement3D);
					}
					Text text = new Text(plane, literal.Description, 1.0, getAlignment(literal.BoxAlignment));
					text.TransformBy(global);
					block.Entities.Add(text);
				}
				Blocks.Add(block);
				IfcBlockReference br = new IfcBlockReference(block.Name);
				getGeneral(br, annotation);
				br.LocalTransformation = local;
				br.GlobalTransformation = global;
				if (annotation.ContainedinStructure != null)
				{
					string node = annotation.ContainedinStructure.RelatingStructure.GlobalId;
					// Unlike getGrids, Parent is set even when no matching container is found.
					br.Parent = node;
					IfcContainer cont;
					if (Containers.TryGetValue(node, out cont))
						cont.ContainedElements.Add(br.GUID);
				}
				if (!Layers.Contains("0"))
					Layers.Add(new Layer("0"));
				br.LayerName = "0";
				readBlocks.Add(br);
			}
		}

		/// <summary>
		/// A null or unlisted alignment string falls through the switch to BottomLeft, the same
		/// result as 'bottom-left'.
		/// </summary>
		static Text.alignmentType getAlignment(string boxAlignment)
		{
			switch (boxAlignment)
			{
				case "top-left":
					return Text.alignmentType.TopLeft;
				case "top-middle":
					return Text.alignmentType.TopCenter;
				case "top-right":
					return Text.alignmentType.TopRight;
				case "middle-left":
					return Text.alignmentType.MiddleLeft;
				case "center":
					return Text.alignmentType.MiddleCenter;
				case "middle-right":
					return Text.alignmentType.MiddleRight;
				case "bottom-left":
					return Text.alignmentType.BottomLeft;
				case "bottom-middle":
					return Text.alignmentType.BottomCenter;
				case "bottom-right":
					return Text.alignmentType.BottomRight;
			}
			return Text.alignmentType.BottomLeft;
		}

		/// <summary>
		/// Builds the cutting solid of each extruded operand by extruding its profile along its
		/// direction; operands that are not extruded already hold a solid. For an operand flagged
		/// as an opening, the profile is tested against the host's face planes. It cuts through
		/// only if it is parallel to some face and its first vertex lies within the tolerance of
		/// that face.
		/// </summary>
		void writeSurface(Solid box, List<SecondOperand> second)
		{
			foreach (SecondOperand op in second)
			{
				if (!op.extruded)
					continue;
				bool through = op.opening;
				// The stored region is cloned, so the translation below does not shift the
				// operand's own profile.
				Region surface = (Region)op.surface.Clone();
				if (op.opening)
				{
					bool onFace = false;
					surface.Regen(op.dev);
					Point3D min, max;
					Utility.ComputeBoundingBox(surface.EstimateBoundingBox(null, null), out min, out max);
					// The tolerance is a thousandth of the profile's box diagonal. Example: a
					// diagonal of 2.0 allows a distance of 0.002 between the first vertex and a
					// face plane.
					double tolerance = new Size3D(min, max).Diagonal / 1000.0;
					foreach (Solid.Portion portion in box.Portions)
					{
						for (int i = 1; i <= portion.faceCount; i++)
						{
							Plane facePlane = new Plane(portion.planes[i].ToArray());
							if (Vector3D.AreParallel(surface.Plane.AxisZ, facePlane.AxisZ) && Math.Abs(facePlane.DistanceTo(surface.Vertices[0])) < tolerance)
							{
								onFace = true;
								break;
							}
						}
						if (onFace)
							break;
					}
					// An operand not flagged as an opening never cuts through. A flagged one cuts
					// through only when a matching face was found.
					through = onFace;
				}
				// A through cut is moved back one depth and extruded three depths. Example: depth
				// 0.2 gives a tool running from -0.2 to +0.4 along the direction, so it reaches
				// past both sides of the face.
				double depth = op.depth;
				if (through)
				{
					surface.Translate(op.direction * -depth);
					depth *= 3;
				}
				op.solid = surface.ExtrudeAsSolid(op.direction * depth, op.dev);
			}
		}	

		/// <summary>
		/// A single solid is returned as it is. Several solids are converted to meshes and merged
		/// into one mesh, so the result type depends on the count. Callers must pass at least one
		/// solid.
		/// </summary>
		Entity unwrap(Solid[] solids)
		{
			if (solids.Length <= 1)
				return solids[0];
			Mesh mesh = solids[0].ConvertToMesh(true);
			for (int i = 1; i < solids.Length; i++)
				mesh.MergeWith(solids[i].ConvertToMesh(true), true, true);
			return mesh;
		}

		/// <summary>
		/// Subtracts check from every solid in orig with zero tolerance and concatenates all the
		/// pieces. A solid that cannot be cut is returned whole by the single-solid overload.
		/// </summary>
		Solid[] cut_(Solid[] orig, Solid check, string id)
		{
			List<Solid> solids = new List<Solid>();
			foreach (Solid sol in orig)
				solids.AddRange(cut_(sol, check, id, 0));
			return solids.ToArray();
		}

		/// <summary>
		/// A non-empty result from the first subtraction is returned directly. An empty array skips
		/// the retry. A null result triggers one retry on normalized copies with tolerance 0.5, and
		/// its pieces are restored to the original coordinates. Any other outcome returns orig
		/// unchanged, so callers always get at least one solid.
		/// </summary>
		Solid[] cut_(Solid orig, Solid check, string id, double dev)
		{
			Solid[] parts = Solid.Difference(orig, check, dev);
			if (parts != null)
			{
				if (parts.Length > 0)
					return parts;
			}
			else
			{
				Point3D min, max;
				// One normalizer is built on the box around both operands, so the same mapping is
				// applied to both copies, and Restore reverses it on each piece.
				Utility.ComputeBoundingBox(new Point3D[] { orig.BoxMin, orig.BoxMax, check.BoxMin, check.BoxMax }, out min, out max);
				SolidNormalizer normalizer = new SolidNormalizer(524288, min, max);
				// Copies are normalized, so the caller's solids keep their coordinates if this
				// attempt fails.
				Solid origCopy = (Solid)orig.Clone();
				Solid checkCopy = (Solid)check.Clone();
				normalizer.Normalize(origCopy);
				normalizer.Normalize(checkCopy);
				parts = Solid.Difference(origCopy, checkCopy, 0.5);
				if (parts != null)
				{
					if (parts.Length > 0)
					{
						foreach (Solid part in parts)
							normalizer.Restore(part);
						return parts;
					}
				}
				else
					errorLog.AppendLine("Failed cut external to opening element id:" + id);
			}
			return new Solid[] { orig };
		}


		/// <summary>
		/// Collects cutting operands from every opening that voids the element, then cuts them out
		/// of first through addFinish. Each opening that yields operands also adds its own display
		/// mesh to openings. With no operands, the entity is returned uncut and a warning is
		/// logged.
		/// </summary>
		Entity getOpeningProduct(Entity first, IfcElement element, out List<IfcMesh> openings)
		{
			Entity ent = first;
			openings = new List<IfcMesh>();
			List<SecondOperand> second = new List<SecondOperand>();
			foreach (IfcRelVoidsElement rve in element.HasOpenings)
			{
				List<SecondOperand> so;
				IfcMesh im;
				if (getOpeningProduct((IfcOpeningElement)rve.RelatedOpeningElement, out so, out im))
				{
					second.AddRange(so);
					openings.Add(im);
				}
			}
			if(second.Count > 0)
				ent = addFinish(first, second, element.GlobalId);
			else
				errorLog.AppendLine("Warning: Opening found but no 3D shape");
			return ent;
		}

		/// <summary>
		/// Applies the opening cuts and restores the original color, color method and layer. A
		/// solid is cut directly. A mesh is split into disjoint parts, each converted, cut and
		/// merged back. A block reference has every entity of its block definition cut recursively,
		/// so all references to that block show the cut. Other types pass through unchanged.
		/// </summary>
		Entity addFinish(Entity first, List<SecondOperand> second, string id)
		{
			Entity ent = first;
			Mesh[] meshes;
			Color color = first.Color;
			colorMethodType colorMethod = first.ColorMethod;
			string layerName = first.LayerName;
			if (first is Solid)
			{
				ent = firstWork((Solid)first, second, id);
			}
			else if (first is Mesh)
			{
				meshes = ((Mesh)first).SplitDisjoint();
				for (int i = 0; i < meshes.Length; i++)
				{
					Entity en = firstWork(meshes[i].ConvertToSolid(), second, id);
					Solid sol = en as Solid;
					if (sol != null)
						meshes[i] = sol.ConvertToMesh(true); // update elptical cyliner's normals by value (from uv to xyz coordinates)
					else
						meshes[i] = (Mesh)en;
					// The parts take their color from the merged mesh, and the merged mesh
					// receives first's color at the end.
					meshes[i].ColorMethod = colorMethodType.byParent;
				}
				ent = meshes[0];
				for (int i = 1; i < meshes.Length; i++)
					((Mesh)ent).MergeWith(meshes[i], true, true);
			}
			else if (first is BlockReference)
			{
				BlockReference br = (BlockReference)first;
				Block block;
				Blocks.TryGetValue(br.BlockName, out block);
				for (int i = 0; i < block.Entities.Count; i++)
					block.Entities[i] = addFinish(block.Entities[i], second, id);
				ent = first;
			}
			ent.Color = color;
			ent.ColorMethod = colorMethod;
			ent.LayerName = layerName;
			return ent;
		}

		/// <summary>
		/// Subtracts every operand in turn. Each step cuts all the pieces left by the previous
		/// step, and unwrap merges the final pieces.
		/// </summary>
		Entity firstWork(Solid orig, List<SecondOperand> second, string id)
		{
			Solid[] ans = new Solid[] { orig };
			// writeSurface must run first, because extruded operands have no solid until it builds
			// one. It runs again for each mesh part, so the through test is redone against that
			// part.
			writeSurface(orig, second);
			foreach (SecondOperand op in second)
				ans = cut_(ans, op.solid, id);
			return unwrap(ans);
		}

		/// <summary>
		/// Turns one opening's Body representations into cutting operands and a display mesh.
		/// SweptSolid items give extruded operands, whose solids writeSurface builds later. Brep,
		/// mapped and other items give operands with a solid built from a mesh right away. Every
		/// successful item is also merged into first, which is returned as an IfcMesh. The return
		/// value is true only when at least one operand was made.
		/// </summary>
		bool getOpeningProduct(IfcOpeningElement opening, out List<SecondOperand> second, out IfcMesh im)
		{
			second = new List<SecondOperand>();
			devDept.Geometry.Transformation add = new Identity();
			devDept.Geometry.Transformation mod = new Identity();
			Mesh first = new Mesh(0, 0, Mesh.natureType.Plain);
			bool keep;
			// keep decides whether an extruded operand may cut through. For IFC2x3 it is true when
			// ObjectType is anything but 'OPENING'. For later releases it is true only when the
			// predefined type is OPENING.
			if (release == ReleaseVersion.IFC2x3)
				keep = !opening.ObjectType.Equals("OPENING");
			else
				keep = opening.PredefinedType == IfcOpeningElementTypeEnum.OPENING;
			if (opening is IfcOpeningStandardCase)
				errorLog.AppendLine("Warning: IfcOpeningStandardCase will not be part of graphics product");
			// add is the opening's global placement and is applied to all of its geometry. mod
			// only becomes the local transformation of the display mesh.
			if (opening.Placement != null)
				add = getPlacementTransformation(opening.Placement, out mod);
			if (opening.Representation != null)
			{
				foreach (IfcRepresentation rep in opening.Representation.Representations)
				{
					if (rep.RepresentationIdentifier.Equals("Body"))
					{
						string type = rep.RepresentationType;
						switch (type)
						{
							case "SweptSolid":
								{
									foreach (IfcRepresentationItem item in rep.Items)
									{
										SecondOperand op = new SecondOperand(keep, true);
										// Each item is cast to an extruded area solid. Any other
										// swept type throws out of this method and ends the host
										// element's conversion in parseStream_'s try.
										IfcExtrudedAreaSolid solid = (IfcExtrudedAreaSolid)item;
										Plane p = getPlane(solid.Position);
										Align3D align = new Align3D(Plane.XY, p);
										Point3D origin;
										Region s = getSurface(solid.SweptArea, out origin);
										if (s != null)
										{
											// The profile is moved by the item's position and then
											// by the opening's placement. The extrusion direction
											// gets the same two transforms in the same order.
											s.TransformBy(align);
											s.TransformBy(add);
											op.surface = s;
											IfcDirection id = solid.ExtrudedDirection;
											Vector3D direction = new Vector3D(id.DirectionRatioX, id.DirectionRatioY, id.DirectionRatioZ);
											direction.TransformBy(align);
											direction.TransformBy(add);
											op.direction = direction;
											op.depth = solid.Depth;
											op.dev = getDeviation(s);
											// The display mesh extrudes exactly one depth. Only
											// the cutting solid may be lengthened later by
											// writeSurface.
											Mesh mesh = s.ExtrudeAsMesh(direction * op.depth, op.dev, Mesh.natureType.Plain);
											first.MergeWith(mesh, true, true);
											second.Add(op);
										}
									}
									break;
								}
							case "Brep":
									foreach(IfcRepresentationItem item in rep.Items)
									{
										SecondOperand op = new SecondOperand(keep, false);
										IfcFacetedBrep brep = (IfcFacetedBrep)item;
										// The Brep faces are combined into one mesh and welded at
										// a millionth of its box diagonal before it becomes a
										// solid.
										Mesh s = Mesh.Combine(getRepresentation(brep.Outer).ToArray(), false, 0);
										s.Weld(weldValue(s));
										op.solid = s.ConvertToSolid();
										op.solid.TransformBy(add);
										s.TransformBy(add);
										first.MergeWith(s, true, true);
										second.Add(op);
								}
								break;
							case "MappedRepresentation":
								{
									foreach(IfcRepresentationItem item in rep.Items)
									{
										SecondOperand op = new SecondOperand(keep, false);
										IfcMappedItem mapped = (IfcMappedItem)item;
										IfcRepresentationMap map = mapped.MappingSource;

										Entity pack = getRepresentation(map.MappedRepresentation);
										Mesh m = pack as Mesh;
										if (m != null)
										{
											// pack and m are the same object. The mesh is aligned
											// from world XY to the mapping origin and then moved
											// by the mapping target. A result that is not a mesh
											// is logged and the item is skipped.
											Plane from = getPlane((IfcPlacement)map.MappingOrigin);
											Align3D align = new Align3D(Plane.XY, from);
											m.TransformBy(align);
											Transformation fix = getMappedTransformation(mapped);
											pack.TransformBy(fix);
											op.solid = m.ConvertToSolid();
											op.solid.TransformBy(add);
											m.TransformBy(add);
											first.MergeWith(m, true, true);
											second.Add(op);
											continue;
										}
										errorLog.AppendLine("Opening representation failed, did not retrieve mesh type, id # " + opening.Index.ToString());
                                    }
								}
								break;
							default:
								{
									foreach(IfcRepresentationItem item in rep.Items)
									{
										SecondOperand op = new SecondOperand(keep, false);
										Mesh m1 = getRepresentation(item) as Mesh;
										if (m1 != null)
										{
											op.solid = m1.ConvertToSolid();
											op.solid.TransformBy(add);
											m1.TransformBy(add);
											first.MergeWith(m1, true, true);
											second.Add(op);
											continue;
										}
										errorLog.AppendLine("Opening representation failed, did not retrieve mesh type, id # " + opening.Index.ToString());
									}
								}
								break;
						}
					}
				}
			}
			// first is wrapped as an IfcMesh even when no item produced geometry, so an empty mesh
			// can appear in openings.
			im = (IfcMesh)getProduct(first, opening, mod, add, null);
			return second.Count > 0;
		}

		/// <summary>
		/// Returns the world transformation of a placement and passes its own relative
		/// transformation out as local. For a local placement, local aligns world XY to the
		/// relative plane, and the result is the parent chain's world transformation times local,
		/// recursing until PlacementRelTo is null. Example: a storey at z 3 inside a building at x
		/// 10 gives translate(10,0,0) * translate(0,0,3). Grid placements throw; other types return
		/// null with an identity local.
		/// </summary>
		Transformation getPlacementTransformation(IfcObjectPlacement placement, out Transformation local)
		{
			IfcLocalPlacement localPlacement = placement as IfcLocalPlacement;
			if (localPlacement != null)
			{
				Plane plane = getPlane((IfcPlacement)localPlacement.RelativePlacement);
				local = new Align3D(Plane.XY, plane);
				if (localPlacement.PlacementRelTo == null)
					return local;
				Transformation parentLocal;
				return getPlacementTransformation(localPlacement.PlacementRelTo, out parentLocal) * local;
			}
			if (placement is IfcGridPlacement)
				throw new Exception("IfcGridPlacement not supported");
			local = new Identity();
			return null;
		}

		/// <summary>
		/// Builds a plane from an IFC placement. An axis-1 placement gives origin and normal. A 2D
		/// placement uses RefDirection as X, default (1,0,0), with Y equal to world Z × X. A 3D
		/// placement uses RefDirection and Axis, defaults X and Z, and sets Y = Z × X, then X = Y ×
		/// Z, which removes any tilt of RefDirection. Example: Axis (0,0,1) and RefDirection
		/// (1,0,1) give Y (0,1,0) and X (1,0,0).
		/// </summary>
		Plane getPlane(IfcPlacement a)
		{
			IfcAxis2Placement3D i3d;
			Point3D origin = getCartesianPoint(a.Location);
			Vector3D x = null;
			Vector3D z = null;
			Vector3D y = null;
			if (a is IfcAxis1Placement)
			{
				IfcAxis1Placement i3d2 = (IfcAxis1Placement)a;
				if (i3d2.Axis != null)
					z = new Vector3D(i3d2.Axis.DirectionRatioX, i3d2.Axis.DirectionRatioY, i3d2.Axis.DirectionRatioZ);
				else
					z = new Vector3D(0, 0, 1);
				return new Plane(origin, z);
			}
			else if (a is IfcAxis2Placement2D)
			{
				IfcAxis2Placement2D i2d = (IfcAxis2Placement2D)a;
				if (i2d.RefDirection != null)
					x = new Vector3D(i2d.RefDirection.DirectionRatioX, i2d.RefDirection.DirectionRatioY, i2d.RefDirection.DirectionRatioZ);
				else
					x = new Vector3D(1, 0, 0);
				y = Vector3D.Cross(Plane.XY.AxisZ, x);
			}
			else if (a is IfcAxis2Placement3D)
			{
				i3d = (IfcAxis2Placement3D)a;
				if (i3d.RefDirection != null)
					x = new Vector3D(i3d.RefDirection.DirectionRatioX, i3d.RefDirection.DirectionRatioY, i3d.RefDirection.DirectionRatioZ);
				else
					x = new Vector3D(1, 0, 0);
				// A zero RefDirection is replaced by world X, so the cross products below have a
				// defined direction.
				if (x.IsZero)
					x = new Vector3D(1, 0, 0);				
				if (i3d.Axis != null)
					z = new Vector3D(i3d.Axis.DirectionRatioX, i3d.Axis.DirectionRatioY, i3d.Axis.DirectionRatioZ);
				else
					z = new Vector3D(0, 0, 1);
				y = Vector3D.Cross(z, x);
				x = Vector3D.Cross(y, z);
			}
			return new Plane(origin, x, y);

		}

		/// <summary>
		/// Turns a spatial element into an IfcContainer with its identity, properties and
		/// placement. It recurses into the spatial elements it aggregates, registering each in
		/// Containers with this container as parent. The element's own body geometry, if any,
		/// becomes a separate child entity in readBlocks, listed in ContainedElements. Any
		/// exception is logged, and the partly filled container is still returned.
		/// </summary>
		IfcContainer getSpatialElementProduct(IfcSpatialElement element)
		{
			IfcContainer product = new IfcContainer();
			try
			{
				getGeneral(product, element);
				Transformation local = new Identity();
				Transformation global = new Identity();
				if (element.Placement != null)
					global = getPlacementTransformation(element.Placement, out local);
				product.LocalTransformation = local;
				product.GlobalTransformation = global;
				if (element.Representation != null)
				{
					try
					{
						List<ICurve> axes;
						Entity entity = getRepresentation(element.Representation, out axes);
						if (entity != null)
						{
							// The geometry and axes are moved into world coordinates before
							// wrapping; the wrapper also records both transformations.
							entity.TransformBy(global);
							foreach (ICurve curve in axes)
								((Entity)curve).TransformBy(global);
							IIfcEntity child = getProduct(entity, element, local, global, axes);
							child.Parent = product.GUID;
							readBlocks.Add((Entity)child);
							product.ContainedElements.Add(child.GUID);
						}
						else
						{
							errorLog.AppendLine("IFC Type not recognized: " + element.KeyWord + " #" + element.GlobalId + " - No geometry to show");
							errorLog.AppendLine();
						}
					}
					catch(Exception ex)
					{
						errorLog.AppendLine(ex.Message);
						errorLog.AppendLine("IFC Type not recognized: " + element.KeyWord + " #" + element.GlobalId + " - No geometry to show");
						errorLog.AppendLine();
					}
				}
				// Only aggregated spatial elements become child containers; other aggregated
				// objects are ignored.
				foreach (IfcRelAggregates aggregates in element.IsDecomposedBy)
					foreach (IfcObjectDefinition o in aggregates.RelatedObjects)
					{
						IfcSpatialElement ise = o as IfcSpatialElement;
						if (ise != null)
						{
							IfcContainer container = getSpatialElementProduct(ise);
							container.Parent = product.GUID;
							Containers.Add(container.GUID, container);
							product.Childs.Add(container.GUID);
						}
					}
			}
			catch(Exception ex)
			{
				errorLog.AppendLine(ex.Message);
				errorLog.AppendLine("Error in IFC object: " + element.KeyWord + " #" + element.GlobalId);
				errorLog.AppendLine();
			}
			return product;
		}

		/// <summary>
		/// Turns one element into an output entity, or returns null when nothing could be built.
		/// The body is placed in world coordinates. An element with parts becomes a block holding
		/// its body plus one reference per aggregation relation. An element with no geometry that
		/// fills a void borrows the opening's shape. Openings are then cut, and getProduct wraps
		/// the result with the element's identity.
		/// </summary>
		IIfcEntity getElementProduct(IfcElement element)
		{
			Entity first = null;
			Transformation local = new Identity();
			Transformation global = new Identity();
			List<ICurve> axes = null;
			if (element.Placement != null)
				global = getPlacementTransformation(element.Placement, out local);
			if (element.Representation != null)
			{
				// The flag is set before getRepresentation, so a stair flight's whole geometry
				// uses the coarser deviation and the smoothing angle.
				staircase = element.KeyWord.Equals("IfcStairFlight");
				first = getRepresentation(element.Representation, out axes);
				foreach (ICurve curve in axes)
					((Entity)curve).TransformBy(global);
			}

			// The body is moved by the global placement once, here. Parts are placed by their own
			// recursive calls.
			if (first != null)
				first.TransformBy(global);
			if (element.IsDecomposedBy.Count > 0)
			{
				Block block = new Block(element.KeyWord + "_Connected_" + element.Index);
				if (first != null)
				{
					first.EntityData = element.Representation.Index;
					block.Entities.Add(first);
				}
				foreach (IfcRelAggregates aggregates in element.IsDecomposedBy)
				{
					// Each aggregation relation gets its own block, named from the relation's
					// index. Parts are converted recursively and their Parent is set to this
					// element's GlobalId. A relation that yields no parts adds no block.
					Block child = new Block("RelAgg" + aggregates.Index);
					foreach (IfcElement ic in aggregates.RelatedObjects)
					{
						IIfcEntity ii = getElementProduct(ic);
						if (ii != null)
						{
							child.Entities.Add((Entity)ii);
							ii.Parent = element.GlobalId;
						}
					}
					if(child.Entities.Count > 0)
					{
						Blocks.Add(child);
						BlockReference bf = new BlockReference(child.Name);
						block.Entities.Add(bf);
					}
				}
				Blocks.Add(block);
				// The element is now represented by a reference to the combined block instead of
				// its body entity.
				first = new IfcBlockReference(block.Name);
			}
			// Only the first FillsVoids relation is used. The borrowed shape is placed by the
			// opening's own placement, not by the element's.
			if (first == null && element.FillsVoids.Count > 0)
			{
				IfcOpeningElement ioe = element.FillsVoids[0].RelatingOpeningElement;
				if (ioe.Representation != null)
				{
					Transformation openingGlobal = new Identity();
					Transformation openingLocal;
					if (ioe.Placement != null)
						openingGlobal = getPlacementTransformation(ioe.Placement, out openingLocal);
					List<ICurve> curves2;
					first = getRepresentation(ioe.Representation, out curves2);
					if (first != null)
						first.TransformBy(openingGlobal);
				}
			}
			if(first != null)
			{
				// openings stays null when the element has no openings, so Openings is null rather
				// than empty in that case.
				List<IfcMesh> openings = null;
				if(element.HasOpenings.Count > 0)
					first = getOpeningProduct(first, element, out openings);
				IIfcEntity ice;
				ice = getProduct(first, element, local, global, axes);
				ice.Openings = openings;
				return ice;
			}
			return null;
		}

		/// <summary>
		/// Wraps an entity as an IIfcEntity. An IfcBlockReference is used as it is and a LinearPath
		/// becomes an IfcLinearPath. A solid or mesh becomes an IfcMesh built from its vertices and
		/// triangles, copying color, color method and layer. Any other type, including a plain
		/// BlockReference, is logged and gives null. getGeneral then fills identity and properties,
		/// and the transformations and any non-empty axes are stored.
		/// </summary>
		IIfcEntity getProduct(Entity entity, IfcObjectDefinition product, Transformation localT, Transformation globalT, List<ICurve> axes)
		{
			IIfcEntity ice = null;

			IfcBlockReference ib = entity as IfcBlockReference;
			if (ib != null)
				ice = ib;
			else
			{
				LinearPath polyline = entity as LinearPath;
				if (polyline != null)
					ice = new IfcLinearPath(polyline);
				else
				{
					Mesh ms;
					Solid solid = entity as Solid;
					if (solid != null)
						ms = solid.ConvertToMesh(true);// update elptical cyliner's normals by value(from uv to xyz coordinates)
					else
					{
						Mesh mesh = entity as Mesh;
						if (mesh != null)
							ms = mesh;
						else
						{
							errorLog.AppendLine("Unrecognize entity type: " + product.Index.ToString() + ", still developing this portion of the translator");
							return null;
						}
					}
					IfcMesh im = new IfcMesh(ms.Vertices, ms.Triangles);
					if (staircase)
						im.SmoothingAngle = 0.8;
					ice = im;
					ice.Color = entity.Color;
					ice.ColorMethod = entity.ColorMethod;
					ice.LayerName = entity.LayerName;
				}
			}
			getGeneral(ice, product);
			ice.LocalTransformation = localT;
			ice.GlobalTransformation = globalT;
			if(axes != null)
			{
				if(axes.Count > 0)
				ice.Axes = axes;
			}
			return ice;
		}

		/// <summary>
		/// Collects a product's body geometry. Representations whose identifier starts with 'Body'
		/// or equals 'Facetation' are converted. 'Axis' representations add their curves to axes,
		/// and anything else is logged. One body entity is returned directly, several are grouped
		/// in a block returned as a reference, and none gives null. axes is always a new list.
		/// </summary>
		Entity getRepresentation(IfcProductRepresentation product, out List<ICurve> axes)
		{
			List<Entity> entities = new List<Entity>();
			axes = new List<ICurve>();
			foreach(IfcRepresentation rep in product.Representations)
				if (rep.RepresentationIdentifier.StartsWith("Body") || rep.RepresentationIdentifier.Equals("Facetation"))
				{
					Entity entity = getRepresentation(rep);
					if (entity != null)
					{
						entity.EntityData = rep.Index;
						entities.Add(entity);
					}
				}
				else if(rep.RepresentationIdentifier.Equals("Axis"))
				{
					foreach(IfcRepresentationItem item in rep.Items)
					{
						IfcCurve curve = item as IfcCurve;
						if (curve != null)
							axes.Add(getCurve(curve));
					}
				}
				else
				{
					errorLog.AppendLine("Warning: Representation key word not recognized: " + rep.RepresentationIdentifier);
				}
			// The block name uses the product representation's index. Each grouped entity's
			// EntityData holds its own representation index.
			if (entities.Count > 1)
			{
				Block block = new Block("IfcProductRepresentation_" + product.Index.ToString());
				foreach (Entity entity in entities)
					block.Entities.Add(entity);
				Blocks.Add(block);
				return new IfcBlockReference(block.Name);
			}
			else if (entities.Count > 0)
				return entities[0];
			return null;
		}

		/// <summary>
		/// Converts every item of a representation. A cached block with this representation's name
		/// is reused without converting again. Only the several-item case creates that block, so a
		/// single-item representation is converted again on each call.
		/// </summary>
		Entity getRepresentation(IfcRepresentation rep)
		{
			Entity picked;
			List<Entity> entities = new List<Entity>();
			string blockName = "Block_From_Rep_" + rep.Index.ToString();
			if (Blocks.Contains(blockName))
				return new IfcBlockReference(blockName);
			foreach (IfcRepresentationItem item in rep.Items)
			{
				picked = getRepresentation(item);
				if (picked != null)
				{
					picked.EntityData = item.Index;
					// Only entities still on the default layer are reassigned, so a layer taken
					// from the item's own assignment is kept. The representation's first
					// assignment is used if there is one, otherwise layer '0'.
					if (picked.LayerName.Equals( Layer.DefaultLayerName ))
					{
						if (rep.LayerAssignments.Count > 0)
							set(picked, rep.LayerAssignments[0]);
						else
						{
							if (!Layers.Contains("0"))
								Layers.Add(new Layer("0"));
							picked.LayerName = "0";
						}
					}
					entities.Add(picked);
				}
			}

			if (entities.Count > 1)
			{
				Block block = new Block(blockName);
				foreach (Entity entity in entities)
					block.Entities.Add(entity);
				Blocks.Add(block);
				return new IfcBlockReference(block.Name) { ColorMethod = colorMethodType.byParent };
			}
			else if (entities.Count > 0)
				return entities[0];
			return null;
		}

		/// <summary>
		/// Turns one geometric item into a mesh, solid, curve or block reference, depending on its
		/// type, then applies the item's style color and its first layer assignment. Exceptions are
		/// logged and leave the entity null, which is reported as a warning, as are unsupported
		/// types. The early returns below skip styling and the warning.
		/// </summary>
		Entity getRepresentation(IfcRepresentationItem item)
		{
			Entity entity = null;
			Color color;
			try
			{
				if (item is IfcBooleanClippingResult)
				{
					IfcBooleanClippingResult result = (IfcBooleanClippingResult)item;
					entity = getBooleanProduct(result);
				}
				else if(item is IfcBooleanResult)
				{
					// Both operands are converted recursively and turned into solids. A DIFFERENCE
					// goes through cut_, which keeps the first solid when cutting fails.
					// INTERSECTION and UNION use zero tolerance, and a null answer leaves no
					// entity.
					Solid firstSolid = null;
					Solid secondSolid = null;
					IfcBooleanResult result = (IfcBooleanResult)item;
					Entity first = getRepresentation((IfcRepresentationItem)result.FirstOperand);
					if (first != null)
					{
						if (first is Mesh)
							firstSolid = ((Mesh)first).ConvertToSolid();
						else
							firstSolid = (Solid)first;
					}
					first = getRepresentation((IfcRepresentationItem)result.SecondOperand);
					if (first != null)
					{
						if (first is Mesh)
							secondSolid = ((Mesh)first).ConvertToSolid();
						else
							secondSolid = (Solid)first;
					}
					if (firstSolid == null || secondSolid == null)
						return null;
					Solid[] answers = null;
					switch (result.Operator)
					{
						case IfcBooleanOperator.DIFFERENCE:
							answers = cut_(firstSolid, secondSolid, result.Index.ToString(), 0);
							break;
						case IfcBooleanOperator.INTERSECTION:
							answers = Solid.Intersection(firstSolid, secondSolid, 0.0);
							break;
						case IfcBooleanOperator.UNION:
							answers = Solid.Union(firstSolid, secondSolid, 0.0);
							break;
					}
					if(answers != null)
						entity = unwrap(answers);
				}
				else if(item is IfcCurve)
				{
					entity = (Entity)getCurve((IfcCurve)item);
				}
				else if (item is IfcSweptAreaSolid)
				{
					// The profile region is placed by the solid's Position before the sweep, and
					// the deviation is measured on the placed region.
					IfcSweptAreaSolid solid = (IfcSweptAreaSolid)item;
					Plane p1 = getPlane(solid.Position);
					Align3D zeroPoint = new Align3D(Plane.XY, p1);
					Point3D b;
					Region r = getSurface(solid.SweptArea, out b); 
					if (r != null)
					{
						r.TransformBy(zeroPoint);
						double dev = getDeviation(r);
						if (solid is IfcExtrudedAreaSolid)
						{
							IfcExtrudedAreaSolid ex = (IfcExtrudedAreaSolid)solid;
							IfcDirection id = ex.ExtrudedDirection;
							// The direction gets the same alignment as the profile and is then
							// scaled by Depth. Example: direction (0,0,1), depth 3 and an identity
							// position extrude 3 units along Z.
							Vector3D dir = new Vector3D(id.DirectionRatioX, id.DirectionRatioY, id.DirectionRatioZ);
							dir.TransformBy(zeroPoint);
							entity = r.ExtrudeAsMesh(dir * ex.Depth, dev, Mesh.natureType.Plain);
						}
						else if (solid is IfcRevolvedAreaSolid)
						{
							IfcRevolvedAreaSolid rev = (IfcRevolvedAreaSolid)solid;
							IfcAxis1Placement iap = rev.Axis;
							Point3D loc = getCartesianPoint(iap.Location);
							loc.TransformBy(zeroPoint);
							Vector3D ax;
							if (iap.Axis != null)
								ax = new Vector3D(iap.Axis.DirectionRatioX, iap.Axis.DirectionRatioY, iap.Axis.DirectionRatioZ);
							else
								ax = new Vector3D(0, 0, 1);
							ax.TransformBy(zeroPoint);
							// The angle is converted from degrees only when getUnits found a
							// degree unit.
							double angle = rev.Angle;
							if (angleUnit == angleUnitType.Degrees)
								angle = Utility.DegToRad( rev.Angle);
							// The segment count is derived from the distance between the profile
							// origin and the axis point, the sweep angle and the deviation, with
							// π/4 as the last argument.
							entity = r.RevolveAsMesh(0, angle, ax, loc, Utility.NumberOfSegments(b.DistanceTo(loc), angle, dev, Math.PI / 4.0), dev, Mesh.natureType.Plain);
						}
						else if (solid is IfcSurfaceCurveSweptAreaSolid)
						{
							IfcSurfaceCurveSweptAreaSolid sc = (IfcSurfaceCurveSweptAreaSolid)solid;
							ICurve ic = getCurve(sc.Directrix);
							((Entity)ic).TransformBy(zeroPoint);
							// Only the first mesh of the sweep result is kept.
							entity = r.SweepAsMesh(ic, dev, true, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Plain)[0];
						}
						else if (solid is IfcFixedReferenceSweptAreaSolid)
							errorLog.AppendLine(item.KeyWord + " not yet supported, sorry");
						if (staircase)
							((Mesh)entity).SmoothingAngle = 0.8;
					}
				}
				else if (item is IfcSweptDiskSolid)
				{
					IfcSweptDiskSolid disk = (IfcSweptDiskSolid)item;
					ICurve ic = getCurve(disk.Directrix);
					// Each trim position is the domain's low end plus its length times the
					// parameter. The start trim reads the domain after the end trim has been
					// applied.
					if(!Double.IsNaN(disk.EndParam))
						ic.TrimAt(ic.Domain.Low + ic.Domain.Length * disk.EndParam, false);
					if (!Double.IsNaN(disk.StartParam))
						ic.TrimAt(ic.Domain.Low + ic.Domain.Length * disk.StartParam, true);
					// The disk lies in a plane at the trimmed start point, normal to the start
					// tangent. A NaN inner radius gives a full circle; otherwise the region is a
					// ring.
					Plane pl = new Plane(ic.StartPoint, ic.StartTangent);
					Region surface;
					if (Double.IsNaN(disk.InnerRadius))
						surface = Region.CreateCircle(pl, disk.Radius);
					else
					{
						Circle outer = new Circle(pl, disk.Radius);
						Circle inner = new Circle(pl, disk.InnerRadius);
						surface = new Region(outer, inner);
					}
					double dev = getDeviation(surface);
					entity = surface.SweepAsMesh(ic, dev, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Plain);
					if (staircase)
						((Mesh)entity).SmoothingAngle = 0.8;
				}
				else if(item is IfcFaceBasedSurfaceModel)
				{
					// The faces of all face sets are combined into one mesh and welded at a
					// millionth of its box diagonal.
					ReadOnlyCollection<IfcConnectedFaceSet> rocfs = ((IfcFaceBasedSurfaceModel)item).FbsmFaces;
					int cnt = rocfs.Count;
					List<Mesh> meshes = new List<Mesh>();
					for (int i = 0; i < cnt; i++)
					{
						IfcConnectedFaceSet set = rocfs[i];
						meshes.AddRange(getRepresentation(set));
					}
					entity = Mesh.Combine(meshes.ToArray(), false, 0);
					((Mesh)entity).Weld(weldValue(entity));
				}
				else if(item is IfcFacetedBrep)
				{
					IfcFacetedBrep fbr = (IfcFacetedBrep)item;
					entity = Mesh.Combine(getRepresentation(fbr.Outer).ToArray(), false, 0);
					((Mesh)entity)?.Weld(weldValue(entity));
				}
				else if(item is IfcMappedItem)
				{
					// The mapped representation is converted once per mapping source and cached as
					// a block. Its geometry is aligned from world XY to the mapping origin and put
					// back on the default layer. Every mapped item then gets its own
					// IfcBlockReference with its mapping target transformation. A failed
					// conversion returns null before styling.
					IfcMappedItem mapped = (IfcMappedItem)item;
					string key = "Folded_Mapped_Block_" + mapped.MappingSource.Index;
					if(!Blocks.Contains(key))
					{
						IfcRepresentationMap map = mapped.MappingSource;
						Entity e = getRepresentation(map.MappedRepresentation);
						Block block = new Block(key);
						if(e != null)
						{
							e.EntityData = map.MappedRepresentation.Index;
							e.LayerName = Layer.DefaultLayerName;
							Plane from = getPlane((IfcPlacement)map.MappingOrigin);
							Align3D align = new Align3D(Plane.XY, from);
							e.TransformBy(align);
							block.Entities.Add(e);
							Blocks.Add(block);
						}
						else
						{
							errorLog.AppendLine("IfcMappedItem could not be created, representation string was not recognized: " + mapped.MappingSource.Index);
							return null;
					    }
	                }
					entity = new IfcBlockReference(getMappedTransformation(mapped), key);
				}
				else if(item is IfcShellBasedSurfaceModel)
				{
					// Each shell is cast to a connected face set, and its faces become one welded
					// mesh, as in the face-based case.
					ReadOnlyCollection<IfcShell> rois = ((IfcShellBasedSurfaceModel)item).SbsmBoundary;
					int cnt = rois.Count;
					List<Mesh> meshes = new List<Mesh>();
					for(int i=0; i<cnt; i++)
					{
						IfcConnectedFaceSet set = (IfcConnectedFaceSet)rois[i];
						meshes.AddRange(getRepresentation(set));
					}
					entity = Mesh.Combine(meshes.ToArray(), false, 0);
					((Mesh)entity).Weld(weldValue(entity));
				}
				else if(item is IfcTessellatedFaceSet)
				{
					// The coordinates become vertices in list order. IFC indices start at 1, so
					// each index is reduced by one. Example: CoordIndex (1,2,3) becomes triangle
					// 0,1,2.
					Tuple<double, double, double>[] coordinates;
					coordinates = ((IfcCartesianPointList3D)((IfcTessellatedFaceSet)item).Coordinates).CoordList;
					Point3D[] vertices = new Point3D[coordinates.Length];
					for (int i = 0; i < coordinates.Length; i++)
						vertices[i] = new Point3D(coordinates[i].Item1, coordinates[i].Item2, coordinates[i].Item3);
					IfcTriangulatedFaceSet tris = item as IfcTriangulatedFaceSet;
					if (tris != null)
					{
						IndexTriangle[] trio = new IndexTriangle[tris.CoordIndex.Count];
						for (int i = 0; i < tris.CoordIndex.Count; i++)
							trio[i] = new SmoothTriangle(tris.CoordIndex[i].Item1 - 1, tris.CoordIndex[i].Item2 - 1, tris.CoordIndex[i].Item3 - 1);
						entity = new Mesh(vertices.ToList(), trio.ToList());
					}
					else
					{
						// Each polygonal face is closed by repeating its first point. Any inner
						// loops are closed the same way and passed as holes. Each face is
						// triangulated as a planar mesh, and the meshes are combined and welded.
						ReadOnlyCollection<IfcIndexedPolygonalFace> rof = (item as IfcPolygonalFaceSet).Faces;
						List<Mesh> meshes = new List<Mesh>(rof.Count);
						foreach (IfcIndexedPolygonalFace iipf in rof)
						{
							Point3D[] vertices2 = new Point3D[iipf.CoordIndex.Count + 1];
							Point3D[][] holes = new Point3D[0][];

							for (int i = 0; i < iipf.CoordIndex.Count; i++)
							{
								int j = iipf.CoordIndex[i] - 1;
								vertices2[i] = (Point3D)vertices[j].Clone();
							}
							vertices2[iipf.CoordIndex.Count] = (Point3D)vertices2[0].Clone();

							IfcIndexedPolygonalFaceWithVoids iipfwv = iipf as IfcIndexedPolygonalFaceWithVoids;
							if (iipfwv != null)
							{
								ReadOnlyCollection<ReadOnlyCollection<int>> rici = iipfwv.InnerCoordIndices;
								holes = new Point3D[rici.Count][];
								for (int i = 0; i < rici.Count; i++)
								{
									ReadOnlyCollection<int> rlf = rici[i];
									holes[i] = new Point3D[rlf.Count + 1];
									for (int k = 0; k < rlf.Count; k++)
									{
										int kVal = rlf[k] - 1;
										holes[i][k] = (Point3D)vertices[kVal].Clone();
									}
									holes[i][rlf.Count] = (Point3D)holes[i][0].Clone();
								}
							}

							meshes.Add(Mesh.CreatePlanar(vertices2.ToList(), holes, Mesh.natureType.Plain));
						}
						Mesh disp = Mesh.Combine(meshes.ToArray(), false, 0);
						disp.Weld();
						entity = disp;
					}
				}
			}
			catch (Exception ex)
			{
				errorLog.AppendLine(ex.Message);
			}

			if (entity != null)
			{
				// A style on the item sets a by-entity color; otherwise the color comes from the
				// parent. getStyledItem returns true even when it found no color, in which case
				// black is set.
				if (getStyledItem(item, out color))
				{
					entity.ColorMethod = colorMethodType.byEntity;
					entity.Color = color;
				}
				else
					entity.ColorMethod = colorMethodType.byParent;
				if (item.LayerAssignments.Count > 0)
					set(entity, item.LayerAssignments[0]);
			}
			else
			    errorLog.AppendLine("Warning: Could not create geom entity, IFC type: " + item.KeyWord + ", id: " + item.Index);
			return entity;
		}

		/// <summary>
		/// Turns each face of a connected face set into a planar mesh; any other topological item
		/// gives null. A face with one bound uses it as the outline. With several bounds, the
		/// outer-bound entry is the outline and the rest are holes. Every loop is reversed before
		/// use. A face whose outline is missing or invalid is skipped.
		/// </summary>
		List<Mesh> getRepresentation(IfcTopologicalRepresentationItem item)
		{
			if(item is IfcConnectedFaceSet)
			{
				ReadOnlyCollection<IfcFace> rof = ((IfcConnectedFaceSet)item).CfsFaces;
				int cnt = rof.Count;
				List<Mesh> meshes = new List<Mesh>(cnt);
				for(int i=0; i<cnt; i++)
				{
					IfcFace plf = rof[i];
					Point3D[] poly = null;
					List<IList<Point3D>> holes = new List<IList<Point3D>>();
					if (plf.Bounds.Count == 1)
					{
						poly = getLoop(plf.Bounds[0].Bound);
						if (poly != null)
							Array.Reverse(poly);
					}
					else
						foreach(IfcFaceBound pfb in plf.Bounds)
						{
							IfcFaceOuterBound pfob = pfb as IfcFaceOuterBound;
							if (pfob != null)
							{
								poly = getLoop(pfb.Bound);
								if (poly == null)
									break;
								Array.Reverse(poly);
							}
							else
							{
								Point3D[] t = getLoop(pfb.Bound);
								if (t != null)
								{
									Array.Reverse(t);
									holes.Add(t.ToList());
								}
							}
						}
					if (poly != null)
					{
						Plane p = Utility.GetContourPlane(poly);
						double f = getContourWeldValue(poly);
						// A hole is kept only if the cross product of the outline normal and the
						// hole's flipped normal has absolute components summing below f, and
						// Utility.Compare of f with the outline-normal offset between the plane
						// origins returns 0. Every other hole is dropped. Example: an outline box
						// diagonal of 5 gives f 0.05.
						for (int k = holes.Count - 1; k >= 0; k--)
						{
							Plane p2 = Utility.GetContourPlane(holes[k]);
							p2.Flip();
							Vector3D v = Vector3D.Cross(p.AxisZ, p2.AxisZ);
							double x = v.X >= 0 ? v.X : -v.X;
							double y = v.Y >= 0 ? v.Y : -v.Y;
							double z = v.Z >= 0 ? v.Z : -v.Z;
							if(x + y + z < f)
							{
								if (Utility.Compare(f, p.AxisZ * Vector3D.Subtract(p2.Origin, p.Origin), 0) == 0)
									continue;
							}
							holes.RemoveAt(k);
						}
						Mesh mesh = Mesh.CreatePlanar(p, poly.ToList(), holes, Mesh.natureType.Smooth);
						meshes.Add(mesh);
					}
				}
				return meshes;
			}
			return null;
		}

		/// <summary>
		/// Turns a polyloop into a closed point array without consecutive duplicates. Only
		/// polyloops are accepted; any other loop type fails the cast. Fewer than three input
		/// points, or three or fewer points after closing, return null. A result therefore has at
		/// least three corners plus the closing point.
		/// </summary>
		Point3D[] getLoop(IfcLoop loop)
		{
			IfcPolyloop il = (IfcPolyloop)loop;
			ReadOnlyCollection<IfcCartesianPoint> points = il.Polygon;
			int count = points.Count;
			if (count < 3)
				return null;
			List<Point3D> dumper = new List<Point3D>(count);
			dumper.Add(getCartesianPoint(points[0]));
			for(int i=1; i<count; i++)
			{
				Point3D p = getCartesianPoint(points[i]);
				if (!p.Equals(dumper.Last()))
					dumper.Add(p);
			}
			int max = dumper.Count - 1;
			if(!dumper[0].Equals(dumper[max]))
				if (dumper.Count > 3)
				{
					Segment3D first = new Segment3D(dumper[0], dumper[1]);
					Segment3D last = new Segment3D(dumper[max], dumper[max - 1]);
					// When the test succeeds and its two output points lie within a millionth of
					// the shorter edge, the last point is snapped onto the first. Example: a
					// shorter edge of 2 allows 2E-6.
					if(Segment3D.Intersection(first, last, false, out Point3D p1, out Point3D p2))
					{
						double minLength = first.Length < last.Length ? first.Length : last.Length;
						if (Point3D.Distance(p1, p2) < minLength * 1E-6)
							dumper[max] = (Point3D)dumper[0].Clone();
					}
				}
			// Otherwise the loop is closed by appending a copy of the first point.
			if(!dumper[0].Equals(dumper[max]))
				dumper.Add((Point3D)dumper[0].Clone());
			if (dumper.Count <= 3)
				return null;
			return dumper.ToArray();
		}

		Point3D getCartesianPoint(IfcCartesianPoint point)
		{
			return new Point3D(point.Coordinates.Item1, point.Coordinates.Item2, point.Coordinates.Item3);
		}

		/// <summary>
		/// Turns an IFC curve into an Eyeshot curve according to its type, recursing for composite
		/// and trimmed curves. Types it cannot build are logged and give null.
		/// </summary>
		ICurve getCurve(IfcCurve curve)
		{
			//Curve2D - these subtypes allow for the definition of a bounded, unbounded, closed, and self-intersecting curve in 2 dimensions
			// these subtypes curve3d extend these types in 3d
			ICurve output = null;
			IfcConic conic = curve as IfcConic;
			if (conic != null)
			{
				// The conic's position defines the plane. Circles and ellipses are centered at its
				// origin with the given radius or semi-axes.
				Plane p = getPlane((IfcPlacement)conic.Position);
				if(conic is IfcCircle)
				{
					output = new Circle(p, ((IfcCircle)conic).Radius);
				}
				else
				{
					IfcEllipse e2 = (IfcEllipse)conic;
					output = new Ellipse(p, p.Origin, e2.SemiAxis1, e2.SemiAxis2);
				}
			}
			else if(curve is IfcLine)
			{
				IfcLine il = (IfcLine)curve;
				Point3D p1 = getCartesianPoint(il.Pnt);
				IfcVector iv = il.Dir;
				// The line is bounded by one vector: from Pnt to Pnt plus the normalized
				// orientation times Magnitude. Example: Pnt (0,0,0), orientation (0,2,0) and
				// magnitude 5 give a line to (0,5,0).
				Vector3D dir = new Vector3D(iv.Orientation.DirectionRatioX, iv.Orientation.DirectionRatioY, iv.Orientation.DirectionRatioZ);
				dir.Normalize();
				dir = dir * (double)iv.Magnitude;
				Point3D p2 = p1 + dir;
				output = new Line(p1, p2);
			}
			else if(curve is IfcPolyline)
			{
				IfcPolyline il = (IfcPolyline)curve;
				output = polyline(il.Points);
			}
			else if(curve is IfcCompositeCurve)
			{
				IfcCompositeCurve composite = (IfcCompositeCurve)curve;
				//uses IfcCompositeCurveSegment - a curve built up from segments, where the segments themselves are built from bounded curves.
				//If an individual segment has a sense opposite to that of the overall composite curve, then its sense is reversed before it is added to the list. 
				CompositeCurve cc = new CompositeCurve();
				foreach (IfcCompositeCurveSegment icc in composite.Segments)
				{
					ICurve c = getCurve(icc.ParentCurve);
					if (c != null)
					{
						// Segments whose parent curve cannot be converted are left out of the
						// composite.
						if (!icc.SameSense)
							c.Reverse();
						cc.CurveList.Add(c);
					}
				}
				output = cc;
			}
			else if(curve is IfcTrimmedCurve)
			{
				IfcTrimmedCurve ic = (IfcTrimmedCurve)curve;
				ICurve basis = getCurve(ic.BasisCurve);
				if (basis != null)
				{
					double dub, dub2;
					// Parameter trimming is used unless Cartesian trimming is preferred or the
					// first parameter is NaN. Both parameters go through toInternalParameter. With
					// sense agreement the curve runs from dub to dub2; without it, from dub2 to
					// dub, and is then reversed.
					if (ic.MasterRepresentation != IfcTrimmingPreference.CARTESIAN && !Double.IsNaN(ic.IfcParameterValue1))
					{
						dub = toInternalParameter(basis, ic.IfcParameterValue1);
						dub2 = toInternalParameter(basis, ic.IfcParameterValue2);
						if (ic.SenseAgreement)
						{
							basis.SubCurve(dub, dub2, out output);
							// For a circle or ellipse whose start exceeds its end, a null SubCurve
							// is retried with the start lowered by 2π to cross the seam. Example:
							// 300° to 60° in degree units becomes 5.24 to 1.05 radians, then -1.05
							// to 1.05.
							if(output == null && dub > dub2 && (basis is Circle || basis is Ellipse))
							{
								dub = dub - 2 * Math.PI;
								basis.SubCurve(dub, dub2, out output);
							}
						}
						else
						{
							basis.SubCurve(dub2, dub, out output);
							if(output == null && dub2 > dub)
							{
								if(basis is Circle || basis is Ellipse)
								{
									dub2 = dub2 - 2 * Math.PI;
									basis.SubCurve(dub2, dub, out output);
								}
							}
							output.Reverse();
						}
					}
					else
					{
						// Cartesian trimming finds the parameters of both trim points with
						// ClosestPointTo and cuts between them, reversing the result when the
						// senses disagree.
						Point3D p1 = getCartesianPoint(ic.IfcCartesianPoint1);
						Point3D p2 = getCartesianPoint(ic.IfcCartesianPoint2);
						basis.ClosestPointTo(p1, out double t1);
						basis.ClosestPointTo(p2, out double t2);
						if (ic.SenseAgreement)
							basis.SubCurve(t1, t2, out output);
						else
						{
							basis.SubCurve(t2, t1, out output);
							output.Reverse();
						}
						// For a line basis, a result shorter than 1E-12 is replaced by a new line
						// between the points at the two projected parameters.
						if(basis is Line)
						if(output.Length() < 1E-12)
						{
							basis.Project(p1, out double oneTime);
							basis.Project(p2, out double twoTime);
							output = new Line(basis.PointAt(oneTime), basis.PointAt(twoTime));
						}
					}
				}
			}
			else if(curve is IfcIndexedPolyCurve)
			{
				//basis curve is polyline, this indexes the points and allows for break and no break arcs
				IfcIndexedPolyCurve ipc = (IfcIndexedPolyCurve)curve;
				IfcCartesianPoint[] points;

				// The points are copied into temporary IfcCartesianPoint objects with a null
				// database, and 2D lists get z 0.
				IfcCartesianPointList2D iCPL2D = ipc.Points as IfcCartesianPointList2D;
				if (iCPL2D != null)
				{
					points = new IfcCartesianPoint[iCPL2D.CoordList.Length];
					for (int i = 0; i < iCPL2D.CoordList.Length; i++)
					{
						Tuple<double, double> coord = iCPL2D.CoordList[i];
						points[i] = new IfcCartesianPoint((DatabaseIfc)null, coord.Item1, coord.Item2, 0);
					}
				}
				else
				{
					IfcCartesianPointList3D iCPL3D = ipc.Points as IfcCartesianPointList3D;
					points = new IfcCartesianPoint[iCPL3D.CoordList.Length];
					for (int i = 0; i < iCPL3D.CoordList.Length; i++)
					{
						Tuple<double, double, double> coord = iCPL3D.CoordList[i];
						points[i] = new IfcCartesianPoint((DatabaseIfc)null, coord.Item1, coord.Item2, coord.Item3);
					}
				}
				// Indices are 1-based. A line index with two points becomes a Line and one with
				// more becomes a polyline; an arc index becomes an Arc through its three points.
				// Without segments, all the points form one polyline.
				if(ipc.Segments != null && ipc.Segments.Count > 0)
				{
					ReadOnlyCollection<IfcSegmentIndexSelect> segments = ipc.Segments;
					List<ICurve> dump = new List<ICurve>(segments.Count);
					for (int i = 0; i < segments.Count; i++)
					{
						IfcSegmentIndexSelect seg = segments[i];
						IfcLineIndex li = seg as IfcLineIndex;
						if (li != null)
						{
							List<int> li2 = li.Indices;
							IfcCartesianPoint[] ii2 = new IfcCartesianPoint[li2.Count];
							for (int k = 0; k < li2.Count; k++)
								ii2[k] = points[li2[k] - 1];
							if (ii2.Length == 2)
								dump.Add(new Line(getCartesianPoint(ii2[0]), getCartesianPoint(ii2[1])));
							else
							{
								ICurve d = polyline(ii2);
								if (d != null)
									dump.Add(d);
							}
						}
						else
						{
							IfcArcIndex ai = (IfcArcIndex)seg;
							dump.Add(new Arc(getCartesianPoint(points[ai.mA - 1]), getCartesianPoint(points[ai.mB - 1]), getCartesianPoint(points[ai.mC - 1])));
						}
					}
					// A single segment is returned on its own; several are joined into a composite
					// curve.
					output = dump.Count > 1 ? new CompositeCurve(dump) : dump[0];
				}
				else
					output = polyline(points);
			}
			if(output == null)
				errorLog.AppendLine("Could not create polyline from " + curve.KeyWord + ", returning null");
			return output;
		}

		/// <summary>
		/// Builds a LinearPath, dropping consecutive duplicate points; at least one point must be
		/// given. Fewer than two distinct points give null. Example: (0,0), (0,0), (1,0) becomes a
		/// two-point path.
		/// </summary>
		ICurve polyline(ICollection<IfcCartesianPoint> points)
		{
			int count = points.Count;
			List<Point3D> dump = new List<Point3D>(count);
			dump.Add(getCartesianPoint(points.ElementAt(0)));
			for(int i=1; i<count; i++)
			{
				Point3D p = getCartesianPoint(points.ElementAt(i));
				if(!dump[dump.Count - 1].Equals(p))
					dump.Add(p);
            }
			if (dump.Count <= 1)
				return null;
			return new LinearPath(dump);
		}

		/// <summary>
		/// Evaluates a clipping boolean. The first operand becomes a solid, recursively for nested
		/// clipping results, and null if it fails. A polygonal bounded half-space becomes a prism
		/// cut by its base plane and then subtracted. A plain half-space cuts the solid directly by
		/// its plane. A boxed half-space is not applied.
		/// </summary>
		Solid getBooleanProduct(IfcBooleanClippingResult result)
		{
			Solid solid1 = null;
			Solid solid2 = null;
			Entity entity;
			if(result.FirstOperand is IfcBooleanClippingResult)
				solid1 = getBooleanProduct((IfcBooleanClippingResult)result.FirstOperand);
			else
			{
				entity = getRepresentation((IfcRepresentationItem)result.FirstOperand);
				if (entity != null)
				{
					if (entity is Mesh)
						solid1 = ((Mesh)entity).ConvertToSolid();
					else
						solid1 = (Solid)entity;
				}
			}
			if (solid1 == null)
				return null;
			if (result.SecondOperand is IfcPolygonalBoundedHalfSpace)
			{
				IfcPolygonalBoundedHalfSpace bhs = (IfcPolygonalBoundedHalfSpace)result.SecondOperand;
				IfcPlane from = (IfcPlane)bhs.BaseSurface;
				Plane b1 = getPlane(from.Position);
				Plane b2 = getPlane(bhs.Position);
				Align3D align = new Align3D(Plane.XY, b2);
				ICurve curve = getCurve(bhs.PolygonalBoundary);
                if (curve != null)
                {
                    if (curve.IsClosed)
                    {
                        Region region = new Region(curve);
                        region.TransformBy(align);
                        Vector3D vector = b2.AxisZ;
                        // The prism spans ±1.5 times the first solid's largest box size. Example:
                        // a largest size of 4 gives dub 6, so the prism starts 6 behind the
                        // boundary plane and is 12 long.
                        double dub = solid1.BoxSize.Max * 1.5;
                        region.Translate(vector * -dub);
                        solid2 = region.ExtrudeAsSolid(vector * dub * 2, getDeviation(region));
                        if (solid2 != null)
                        {
                            // A false AgreementFlag flips the base plane before the prism is cut
                            // by it.
                            if (!bhs.AgreementFlag)
                                b1.Flip();
                            if (solid2.CutBy(b1) != booleanFailureType.Success)
                                errorLog.AppendLine("Failed to cut solid in IfcPolygonalBoundedHalfSpace: #" + result.SecondOperand.Index);
                        }
                    }
                }
			}
			else if(result.SecondOperand is IfcBoxedHalfSpace)
			{
				errorLog.AppendLine("Warning: IfcBoxedHalfSpace not yet supported, not censoring geometry");
			}
			else if(result.SecondOperand is IfcHalfSpaceSolid)
			{
				IfcHalfSpaceSolid hss = (IfcHalfSpaceSolid)result.SecondOperand;
				IfcPlane from = (IfcPlane)hss.BaseSurface;
				Plane to = getPlane(from.Position);
				// Here a true AgreementFlag flips the plane, and solid1 is cut in place and
				// returned.
				if (hss.AgreementFlag)
					to.Flip();
				if(solid1.CutBy(to) != booleanFailureType.Success)
					errorLog.AppendLine("Failed to cut solid in IfcHalfSpaceSolid: #" + result.SecondOperand.Index);
				return solid1;
			}
			// With no second solid, as for a boxed half-space, an open or missing boundary, or a
			// failed extrusion, the first solid is returned uncut.
			if (solid2 == null)
				return solid1;
			// If the cut splits into several pieces, unwrap merges them into a mesh, which is
			// converted back into a single solid.
			Solid[] output = cut_(solid1, solid2, result.Index.ToString(), 0);
			Entity check = unwrap(output);
			Mesh mesh = check as Mesh;
			if (mesh != null)
				return mesh.ConvertToSolid();
			return (Solid)check;
		}

		/// <summary>
		/// Returns the positive user deviation. Otherwise it returns one hundredth of the region's
		/// estimated box diagonal, ten times more for stair flights. Example: a 3 by 4 profile
		/// gives 0.05, or 0.5 while staircase is set.
		/// </summary>
		double getDeviation(Region reg)
		{
			if (deviation > 0)
				return deviation;
			double baseDeviation = getContourWeldValue(reg.EstimateBoundingBox(null, null));
			if (staircase)
				return baseDeviation * 10;
			return baseDeviation;
		}

		/// <summary>
		/// One hundredth of the points' bounding-box diagonal. It serves as the default deviation,
		/// as the hole-plane tolerance and as the center-line offset tolerance.
		/// </summary>
		static double getContourWeldValue(IList<Point3D> vertices)
		{
			Utility.ComputeBoundingBox(vertices, out Point3D min, out Point3D max);
			Size3D box = new Size3D(min, max);
			return box.Diagonal / 100.0;
		}

		/// <summary>
		/// A millionth of the vertices' box diagonal, used to weld coincident mesh vertices.
		/// Example: a diagonal of 10 welds within 1E-5.
		/// </summary>
		double weldValue(Entity entity)
		{
			Utility.ComputeBoundingBox(entity.Vertices, out Point3D min, out Point3D max);
			Size3D box = new Size3D(min, max);
			return box.Diagonal * 1E-6;
		}

		/// <summary>
		/// Builds a planar region for an IFC profile. Parameterized shapes are built around the
		/// origin and then moved by the profile's Position. Arbitrary closed profiles come from
		/// their curves, center-line profiles are thickened, and derived profiles transform their
		/// container profile. origin gets the Position origin, or for arbitrary profiles the center
		/// of the outer curve's box; otherwise it stays at the world origin.
		/// </summary>
		Region getSurface(IfcProfileDef profile, out Point3D origin)
		{
			Point2D[] poly;
			Region output = null;
			origin = Point3D.Origin;
			
			if (profile is IfcParameterizedProfileDef)
			{
				IfcParameterizedProfileDef ip = (IfcParameterizedProfileDef)profile;
				IfcCircleProfileDef cpd = profile as IfcCircleProfileDef;
				if (cpd != null)
					output = new CircularRegion(cpd.Radius);
				else if(profile is IfcCShapeProfileDef)
				{
					IfcCShapeProfileDef cprof = (IfcCShapeProfileDef)profile;
					// Width is stored in length and Depth in width. The six points form an open
					// C-shaped path, inset by WallThickness from the outer extents, with lip ends
					// placed Girth from the bottom and top. OffsetToRegion then gives it the wall
					// thickness, after fillets are added when InternalFilletRadius is not zero.
					double length = cprof.Width;
					double width = cprof.Depth;
					double thickness = cprof.WallThickness;
					double girth = cprof.Girth;
					double radius = cprof.InternalFilletRadius;
					Point3D[] vertices = new Point3D[6];
					vertices[0] = new Point3D(length - thickness, width - girth);
					vertices[1] = new Point3D(length - thickness, width - thickness);
					vertices[2] = new Point3D(thickness, width - thickness);
					vertices[3] = new Point3D(thickness, thickness);
					vertices[4] = new Point3D(length - thickness, thickness);
					vertices[5] = new Point3D(length - thickness, girth);
					if (radius == 0)
						output = new LinearPath(Plane.XY, vertices).OffsetToRegion(thickness, 0.1, true);
					else
					{
						Line one = new Line(vertices[0], vertices[1]);
						Line two = new Line(vertices[1], vertices[2]);
						Line three = new Line(vertices[2], vertices[3]);
						Line four = new Line(vertices[3], vertices[4]);
						Line five = new Line(vertices[4], vertices[5]);
						Curve.Fillet(one, two, radius, false, false, true, true, out Arc fillA);
						Curve.Fillet(two, three, radius, false, false, true, true, out Arc fillB);
						Curve.Fillet(three, four, radius, false, false, true, true, out Arc fillC);
						Curve.Fillet(four, five, radius, false, false, true, true, out Arc fillD);
						CompositeCurve c = new CompositeCurve(one, fillA, two, fillB, three, fillC, four, fillD, five);
						output = c.OffsetToRegion(thickness, 0.1, true);
					}
					// The result is moved by half the width and depth, so the outer box is
					// centered on the origin.
					output.Translate(-length / 2.0, -width / 2.0, 0);
				}
				else if(profile is IfcIShapeProfileDef)
				{
					IfcIShapeProfileDef iShape = (IfcIShapeProfileDef)profile;
					double xExtent = iShape.OverallWidth / 2.0;
					double yExtent = iShape.OverallDepth / 2.0;
					poly = new Point2D[13];
					poly[0] = new Point2D(-xExtent, -yExtent);
					poly[1] = new Point2D(xExtent, -yExtent);
					poly[2] = new Point2D(xExtent, -yExtent + iShape.FlangeThickness);
					poly[3] = new Point2D(iShape.WebThickness / 2.0, -yExtent + iShape.FlangeThickness);
					poly[4] = new Point2D(iShape.WebThickness / 2.0, yExtent - iShape.FlangeThickness);
					poly[5] = new Point2D(xExtent, yExtent - iShape.FlangeThickness);
					poly[6] = new Point2D(xExtent, yExtent);
					poly[7] = new Point2D(-xExtent, yExtent);
					poly[8] = new Point2D(-xExtent, yExtent - iShape.FlangeThickness);
					poly[9] = new Point2D(-iShape.WebThickness / 2.0, yExtent - iShape.FlangeThickness);
					poly[10] = new Point2D(-iShape.WebThickness / 2.0, -yExtent + iShape.FlangeThickness);
					poly[11] = new Point2D(-xExtent, -yExtent + iShape.FlangeThickness);
					poly[12] = new Point2D(-xExtent, -yExtent);

					// A NaN fillet gives the sharp polygon. Otherwise the four web-to-flange
					// corners become arcs of that radius, and the outline is rebuilt from two
					// paths, two web lines and the four arcs.
					double fillet = iShape.FilletRadius;
					if (Double.IsNaN(fillet))
						output = new Region(new LinearPath(Plane.XY, poly));
					else
					{
						Arc arcOne = new Arc(Plane.XY, poly[3] + new Vector2D(fillet, fillet), fillet, Math.PI, 3 * Math.PI / 2.0);
						arcOne.Reverse();
						Arc arcTwo = new Arc(Plane.XY, poly[4] + new Vector2D(fillet, -fillet), fillet, Math.PI / 2.0, Math.PI);
						arcTwo.Reverse();
						Arc arcThree = new Arc(Plane.XY, poly[9] + new Vector2D(-fillet, -fillet), fillet, 0, Math.PI / 2.0);
						arcThree.Reverse();
						Arc arcFour = new Arc(Plane.XY, poly[10] + new Vector2D(-fillet, fillet), fillet, 3 * Math.PI / 2.0, 2 * Math.PI);
						arcFour.Reverse();
						LinearPath pathOne = new LinearPath(Plane.XY, poly[10] + new Vector2D(-fillet, 0), poly[11], poly[0], poly[1], poly[2], poly[3] + new Vector2D(fillet, 0));
						Line lineOne = new Line(new Point3D(poly[3].X, poly[3].Y + fillet), new Point3D(poly[4].X, poly[4].Y - fillet));
						LinearPath pathTwo = new LinearPath(Plane.XY, poly[4] + new Vector2D(fillet, 0), poly[5], poly[6], poly[7], poly[8], poly[9] + new Vector2D(-fillet, 0));
						Line lineTwo = new Line(new Point3D(poly[9].X, poly[9].Y - fillet), new Point3D(poly[10].X, poly[10].Y + fillet));
						output = new Region(new CompositeCurve(pathOne, arcOne, lineOne, arcTwo, pathTwo, arcThree, lineTwo, arcFour));
					}
				}
				else if(profile is IfcLShapeProfileDef)
				{
					IfcLShapeProfileDef l = (IfcLShapeProfileDef)profile;
					// Depth and Width are halved so the L is centered, and a NaN Width makes both
					// legs equal. Each leg has Thickness, and the corner is at the bottom-left.
					double depth = l.Depth / 2.0;
					double width;
					if (Double.IsNaN(l.Width))
						width = depth;
					else
						width = l.Width / 2.0;
					double thick = l.Thickness;
					Point2D[] dump = new Point2D[7];
					dump[0] = new Point2D(-width, -depth);
					dump[1] = new Point2D(width, -depth);
					dump[2] = new Point2D(width, -depth + thick);
					dump[3] = new Point2D(-width + thick, -depth + thick);
					dump[4] = new Point2D(-width + thick, depth);
					dump[5] = new Point2D(-width, depth);
					dump[6] = new Point2D(-width, -depth);
					output = new Region(new LinearPath(Plane.XY, dump));
				}
				else if(profile is IfcTShapeProfileDef)
				{
					IfcTShapeProfileDef tShape = (IfcTShapeProfileDef)profile;
					poly = new Point2D[9];
					// Nine points trace the T with the flange on top and the web centered below
					// it; the shape is centered on the depth, not on its area.
					poly[0] = new Point2D(tShape.FlangeWidth / 2.0, tShape.Depth / 2.0);
					poly[1] = new Point2D(-tShape.FlangeWidth / 2.0, tShape.Depth / 2.0);
					poly[2] = new Point2D(-tShape.FlangeWidth / 2.0, tShape.Depth / 2.0 - tShape.FlangeThickness);
					poly[3] = new Point2D(-tShape.WebThickness / 2.0, tShape.Depth / 2.0 - tShape.FlangeThickness);
					poly[4] = new Point2D(-tShape.WebThickness / 2.0, -tShape.Depth / 2.0);
					poly[5] = new Point2D(tShape.WebThickness / 2.0, -tShape.Depth / 2.0);
					poly[6] = new Point2D(tShape.WebThickness / 2.0, tShape.Depth / 2.0 - tShape.FlangeThickness);
					poly[7] = new Point2D(tShape.FlangeWidth / 2.0, tShape.Depth / 2.0 - tShape.FlangeThickness);
					poly[8] = new Point2D(tShape.FlangeWidth / 2.0, tShape.Depth / 2.0);
					output = new Region(new LinearPath(Plane.XY, poly));
				}
				else if(profile is IfcUShapeProfileDef)
				{
					IfcUShapeProfileDef uShape = (IfcUShapeProfileDef)profile;
					// The flanges are at the top and bottom, and the web of width WebThickness
					// runs along the left side.
					double yExtent = uShape.Depth / 2.0;
					double xExtent = uShape.FlangeWidth / 2.0;
					poly = new Point2D[9];
					poly[0] = new Point2D(-xExtent, -yExtent);
					poly[1] = new Point2D(xExtent, -yExtent);
					poly[2] = new Point2D(xExtent, -yExtent + uShape.FlangeThickness);
					poly[3] = new Point2D(-xExtent + uShape.WebThickness, -yExtent + uShape.FlangeThickness);
					poly[4] = new Point2D(-xExtent + uShape.WebThickness, yExtent - uShape.FlangeThickness);
					poly[5] = new Point2D(xExtent, yExtent - uShape.FlangeThickness);
					poly[6] = new Point2D(xExtent, yExtent);
					poly[7] = new Point2D(-xExtent, yExtent);
					poly[8] = new Point2D(-xExtent, -yExtent);
					output = new Region(new LinearPath(Plane.XY, poly));
				}
				else if(profile is IfcRectangleHollowProfileDef)
				{
					// In the IFC schema the hollow rectangle derives from the plain rectangle, so
					// it is tested first to keep it out of the rectangle branch.
					IfcRectangleHollowProfileDef r = (IfcRectangleHollowProfileDef)profile;
					CompositeCurve outer;
					if (Double.IsNaN(r.OuterFilletRadius))
						outer = CompositeCurve.CreateRectangle(r.XDim, r.YDim, true);
					else
						outer = CompositeCurve.CreateRoundedRectangle(r.XDim, r.YDim, r.OuterFilletRadius, true);
					// The inner rectangle is the outer one shrunk by twice WallThickness on each
					// axis. Example: 100 by 50 with a wall of 5 gives 90 by 40. Each fillet radius
					// is used only when it is not NaN.
					CompositeCurve inner;
					if (Double.IsNaN(r.InnerFilletRadius))
						inner = CompositeCurve.CreateRectangle(r.XDim - r.WallThickness * 2, r.YDim - r.WallThickness * 2, true);
					else
						inner = CompositeCurve.CreateRoundedRectangle(
							r.XDim - r.WallThickness * 2.0, r.YDim - r.WallThickness * 2, r.InnerFilletRadius, true);
					output = new Region(outer, inner);
				}
				else if(ip is IfcRectangleProfileDef)
				{
					IfcRectangleProfileDef rpd = (IfcRectangleProfileDef)ip;
					output = new RectangularRegion(rpd.XDim, rpd.YDim, true);
				}
				else
					errorLog.AppendLine("Reading Profile type not yet supported: " + profile.KeyWord);
				// Position moves the finished region away from the origin, and its origin is
				// reported back to the caller.
				if(ip.Position != null && output != null)
				{
					Plane effect = getPlane(ip.Position);
					origin = effect.Origin;
					Align3D zeroPoint = new Align3D(Plane.XY, effect);
					output.TransformBy(zeroPoint);
				}
			}
			else
			{
				//IfcArbitraryClosedProfileDef - defined by an arbitrary but closed curve
				//IfcArbitraryClosedProfileDefWithVoids - same as above with further holes in two dimensions
				//IfcCenterLineProfileDef - "by center line" is defined by a IfcArbitraryOpenProfilrDef, with a thickness to be applied on either side of the center line
				//IfcDerivedProfileDef - is based upon an existing parameterized profile but with an additional IfcCartesianTransformationOperator2D transformation.
				if(profile is IfcArbitraryClosedProfileDef)
				{
					IfcArbitraryClosedProfileDef arbitrary = (IfcArbitraryClosedProfileDef)profile;
					List<ICurve> curves = new List<ICurve>();
					ICurve curve = getCurve(arbitrary.OuterCurve);
					if (curve != null)
					{
						Utility.ComputeBoundingBox(((Entity)curve).EstimateBoundingBox(null, null), out Point3D min, out Point3D max);
						origin = Point3D.MidPoint(min, max);
						// The outer curve counts as closed when the gap between its ends is under
						// 0.1% of its box diagonal. Example: a diagonal of 10 allows a gap below
						// 0.01. Void curves use the same test.
						if (Point3D.Distance(curve.StartPoint, curve.EndPoint) / new Size3D(min, max).Diagonal < 0.001)
						{
							// A polyline with fewer than four vertices, the closing point
							// included, is rejected, and the method returns null before the
							// general warning.
							if (curve is LinearPath && ((LinearPath)curve).Vertices.Length < 4)
							{
								errorLog.AppendLine("Warning: Arbitrary closed profile #" + arbitrary.Index + " has too few points and cannot be extruded, not rendering");
								errorLog.AppendLine("Warning: Interesting IFC Region: " + profile.KeyWord + ", not implemented");
								return null;
							}
							curves.Add(curve);
							if (profile is IfcArbitraryProfileDefWithVoids)
								foreach (IfcCurve voidCurves in ((IfcArbitraryProfileDefWithVoids)profile).InnerCurves)
								{
									ICurve dump = getCurve(voidCurves);
									if (dump != null)
									{
										Utility.ComputeBoundingBox(((Entity)dump).EstimateBoundingBox(null, null), out min, out max);
										if (Point3D.Distance(dump.StartPoint, dump.EndPoint) / new Size3D(min, max).Diagonal < 0.001)
											curves.Add(dump);
										else
											errorLog.AppendLine("Warning: Arbitrary closed profile #" + arbitrary.Index + " is supposed to contain a void but the endpoints are too distant, not rendering void");
									}
								}
							output = new Region(curves);
						}
						else
							errorLog.AppendLine("Warning: Arbitrary closed profile #" + arbitrary.Index + " is not closed, endpoints are beyond tolerance");
					}
				}
				else if(profile is IfcCenterLineProfileDef)
				{
					IfcCenterLineProfileDef clpd = (IfcCenterLineProfileDef)profile;
					ICurve curve = getCurve(clpd.Curve);
					double width = clpd.Thickness;
					double dub = getContourWeldValue(((Entity)curve).Vertices);
					// The center line is offset by half the thickness to one side, and that offset
					// curve is then thickened to a region of full thickness. The tolerance is a
					// hundredth of the curve's box diagonal.
					output = curve.Offset(-width / 2.0, Vector3D.AxisZ, dub, true).OffsetToRegion(width, dub, true);
				}
				else if(profile is IfcDerivedProfileDef)
				{
					IfcDerivedProfileDef prof = (IfcDerivedProfileDef)profile;
					Point3D placement;
					// The container profile's own origin is discarded, and the operator's
					// transformation is applied to its region.
					output = getSurface(prof.ContainerProfile, out placement);
					output.TransformBy(getOperator(prof.Operator));
				}
			}
			if (output == null)
				errorLog.AppendLine("Warning: Interesting IFC Region: " + profile.KeyWord + ", not implemented");
			return output;
		}

		/// <summary>
		/// Builds the matrix of a 2D Cartesian operator: origin LocalOrigin, axes Axis1 and Axis2
		/// defaulting to X and Y, and world Z as the third axis.
		/// </summary>
		Transformation getOperator(IfcCartesianTransformationOperator2D op)
		{
			double scale;
			IfcCartesianTransformationOperator2DnonUniform iCTO2DnU;
			Point3D p1 = getCartesianPoint(op.LocalOrigin);
			Vector3D v1, v2;
			if (op.Axis1 != null)
				v1 = new Vector3D(op.Axis1.DirectionRatioX, op.Axis1.DirectionRatioY, op.Axis1.DirectionRatioZ);
			else
				v1 = new Vector3D(1, 0, 0);
			if (op.Axis2 != null)
				v2 = new Vector3D(op.Axis2.DirectionRatioX, op.Axis2.DirectionRatioY, op.Axis2.DirectionRatioZ);
			else
				v2 = new Vector3D(0, 1, 0);
			// Non-uniform operators scale the first axis by Scale, 1 when NaN, and the second by
			// Scale2, falling back to the first scale. Uniform operators multiply by a uniform
			// scaling of Scale, 1 when NaN.
			iCTO2DnU = op as IfcCartesianTransformationOperator2DnonUniform;
			Transformation output;
			if (iCTO2DnU != null)
			{
				if (Double.IsNaN(iCTO2DnU.Scale))
					scale = 1;
				else
					scale = iCTO2DnU.Scale;
				v1 *= scale;
				if (Double.IsNaN(iCTO2DnU.Scale2))
					v2 *= scale;
				else
					v2 *= iCTO2DnU.Scale2;
				output = new Transformation(p1, v1, v2, Vector3D.AxisZ);
            }
			else
			{
				if (Double.IsNaN(op.Scale))
					scale = 1;
				else
					scale = op.Scale;
				output = new Transformation(p1, v1, v2, Vector3D.AxisZ) * new Scaling(scale);
			}
			return output;
		}

		/// <summary>
		/// The 3D counterpart of getOperator for the mapping target, with axis defaults X, Y and Z.
		/// The cast requires a 3D operator.
		/// </summary>
		Transformation getMappedTransformation(IfcMappedItem map)
		{
			IfcCartesianTransformationOperator3D target = (IfcCartesianTransformationOperator3D)map.MappingTarget;
			Vector3D v1, v2, v3;
			IfcCartesianTransformationOperator3DnonUniform iCTO3DnU;
			Point3D p1 = getCartesianPoint(target.LocalOrigin);
			if (target.Axis1 != null)
				v1 = new Vector3D(target.Axis1.DirectionRatioX, target.Axis1.DirectionRatioY, target.Axis1.DirectionRatioZ);
			else
				v1 = new Vector3D(1, 0, 0);
			if (target.Axis2 != null)
				v2 = new Vector3D(target.Axis2.DirectionRatioX, target.Axis2.DirectionRatioY, target.Axis2.DirectionRatioZ);
			else
				v2 = new Vector3D(0, 1, 0);
			if (target.Axis3 != null)
				v3 = new Vector3D(target.Axis3.DirectionRatioX, target.Axis3.DirectionRatioY, target.Axis3.DirectionRatioZ);
			else
				v3 = new Vector3D(0, 0, 1);
			// Scale2 and Scale3 fall back to Scale, which itself falls back to 1. Example: Scale 2
			// with Scale2 and Scale3 NaN scales all three axes by 2.
			if (target is IfcCartesianTransformationOperator3DnonUniform)
			{
				iCTO3DnU = (IfcCartesianTransformationOperator3DnonUniform)target;
				double scale;
				if (Double.IsNaN(iCTO3DnU.Scale))
					scale = 1;
				else
					scale = iCTO3DnU.Scale;
				v1 *= scale;
				if (Double.IsNaN(iCTO3DnU.Scale2))
					v2 *= scale;
				else
					v2 *= iCTO3DnU.Scale2;
				if (Double.IsNaN(iCTO3DnU.Scale3))
					v3 *= scale;
				else
					v3 *= iCTO3DnU.Scale3;
				return new Transformation(p1, v1, v2, v3);
            }
			else
			{
				double scale;
				if (Double.IsNaN(target.Scale))
					scale = 1;
				else
					scale = target.Scale;
				return new Transformation(p1, v1, v2, v3) * new Scaling(scale);
			}
		}

		/// <summary>
		/// Converts an IFC trim parameter into the parameter passed to SubCurve. Circles and
		/// ellipses take angles, converted from degrees when needed. A Line scales its domain
		/// length by the parameter. Any other unlisted type is logged and returns the input
		/// unchanged.
		/// </summary>
		double toInternalParameter(ICurve curve, double param)
		{
			if(curve is Circle || curve is Ellipse)
			{
				if (angleUnit != angleUnitType.Degrees)
					return param;
				return Utility.DegToRad(param);
			}
			else
			{
				LinearPath lp = curve as LinearPath;
				if(lp != null)
				{
					// For a LinearPath, the integer part counts whole segments and the fraction
					// takes a share of the next segment, summing lengths. Example: 1.5 on (0,0),
					// (2,0), (2,4) gives 2 + 0.5·4 = 4.
					int cnt = (int)param;
					double per = param - cnt;
					double total = 0;
					int i=0;
					for (; i < cnt; i++)
						total += Point3D.Distance(lp.Vertices[i], lp.Vertices[i + 1]);
					if (per > 0)
					{
						double other = Point3D.Distance(lp.Vertices[i], lp.Vertices[i + 1]);
						total += other * per;
					}
					return total;
				}
				else
				{
					Line l = curve as Line;
					if(l != null)
					{
						Interval interval = l.Domain;
						return interval.Length * param;
					}
					else
					{
						// A composite walks its member curves. Each member whose external length
						// does not reach the parameter adds its full domain length and consumes
						// that external length. The first member that reaches it converts the
						// rest.
						CompositeCurve cc = curve as CompositeCurve;
						if (cc != null)
						{
							double full = 0;
							foreach (ICurve ic in cc.CurveList)
							{
								double test = toExternalParameter(ic, ic.Domain.Length);
								if (test >= param)
								{
									full += toInternalParameter(ic, param);
									return full;
								}
								else
								{
									full += ic.Domain.Length;
									param -= test;
								}
							}
							return full;
						}
						else
							errorLog.AppendLine("Error in converting parameter along path to its internal parameter, fix toInternalParameter");
					}
				}
				return param;
			}
        }

		/// <summary>
		/// Gives the external IFC measure of a curve; toInternalParameter uses it to find how much
		/// of a composite parameter each member consumes. Circles and ellipses give angles, in
		/// degrees when needed. Composites add up their members. A Line, or any other type, logs
		/// and returns param unchanged.
		/// </summary>
		double toExternalParameter(ICurve curve, double param)
		{
			if(curve is Circle || curve is Ellipse)
			{
				if (angleUnit != angleUnitType.Degrees)
					return param;
				return Utility.RadToDeg(param);
			}
			else
			{
				if(curve is LinearPath)
				{
					// A LinearPath gives its segment count whatever param is, which matches the
					// segment-index convention of toInternalParameter.
					return ((LinearPath)curve).Vertices.Length - 1;
				}
				else
				{
					CompositeCurve cc = curve as CompositeCurve;
					if(cc != null)
					{
						double total = 0;
						foreach(ICurve ic in cc.CurveList)
						{
							if(ic.Domain.Length >= param)
							{
								total += toExternalParameter(ic, param);
								return total;
							}
							else
							{
								total += toExternalParameter(ic, ic.Domain.Length);
								param -= ic.Domain.Length;
							}
						}
					}
					errorLog.AppendLine("Error in converting parameter along path to its internal parameter, fix toExternalParameter");
				}
				return param;
            }
		}

		/// <summary>
		/// Reads the color from the item's first style assignment. For a presentation style
		/// assignment, the first style that yields a color wins. It returns true whenever the item
		/// has a styled item, even if no color was found and black was kept.
		/// </summary>
		bool getStyledItem(IfcRepresentationItem item, out Color color)
		{
			color = Color.Black;
			if(item.StyledByItem != null)
			{
				IfcStyleAssignmentSelect assign = item.StyledByItem.Styles[0];
				IfcPresentationStyleAssignment pres = assign as IfcPresentationStyleAssignment;
				if (pres != null)
				{
					foreach (IfcPresentationStyleSelect style in pres.Styles)
						if (getStyledItem((IfcPresentationStyle)style, out color))
							break;
				}
				else
				{
					IfcPresentationStyle style = assign as IfcPresentationStyle;
					getStyledItem(style, out color);
                }
				return true;
			}
			return false;
			
		}

		/// <summary>
		/// Only surface styles are read, and only their first element. Rendering turns transparency
		/// into alpha; example: 0.25 gives Convert.ToInt32(191.25), which is 191. Shading keeps
		/// alpha 255.
		/// </summary>
		bool getStyledItem(IfcPresentationStyle style, out Color color)
		{
			color = Color.Black;
			if(style is IfcSurfaceStyle)
			{
				IfcSurfaceStyle rep = (IfcSurfaceStyle)style;
				IfcSurfaceStyleElementSelect iSES = rep.Styles[0];
				int alpha = 255;
				if (iSES is IfcSurfaceStyleRendering)
				{
					IfcSurfaceStyleRendering iSR = (IfcSurfaceStyleRendering)iSES;
					if (!Double.IsNaN(iSR.Transparency))
						alpha = Convert.ToInt32((1 - iSR.Transparency) * 255);
					color = Color.FromArgb(alpha, iSR.SurfaceColour.Colour);
					return true;
				}
				else if (iSES is IfcSurfaceStyleShading)
				{
					IfcSurfaceStyleShading iSS = (IfcSurfaceStyleShading)iSES;
					color = Color.FromArgb(alpha, iSS.SurfaceColour.Colour);
					return true;
				}
				errorLog.AppendLine("Warning: Style item not handled, ignoring and defaulting to black");
			}
			return false;
		}

		/// <summary>
		/// Copies identity, properties, materials and colors from an IFC object onto its wrapper.
		/// GUID, name and keyword always go in. Entities get the database index in EntityData, and
		/// other wrappers a Source note. Definitions that are neither a project nor an object
		/// return after that.
		/// </summary>
		void getGeneral(IEyeIfcObject front, IfcObjectDefinition back)
		{
			front.GUID = back.GlobalId;
			front.Identification.Add(SimplicialConstants.Name, back.Name);
			front.Identification.Add(IfcPropertySetCommon.KeyWord, back.KeyWord);
			Entity ent = front as Entity;
			if (ent != null)
				ent.EntityData = back.Index;
			else
				front.Identification.Add("Source", "Block from IfcMappedItem with ID: " + back.Index);
			ReadOnlyCollection<IfcRelDefinesByProperties> rcrdbp;
			// Properties come from IsDefinedBy and then from the type's property sets, and the
			// first value stored for each name is kept.
			if (back is IfcProject)
				rcrdbp = ((IfcProject)back).IsDefinedBy;
			else if(back is IfcObject)
				rcrdbp = ((IfcObject)back).IsDefinedBy;
			else
				return;
			foreach(IfcRelDefinesByProperties val in rcrdbp)
				setProperties(val.RelatingPropertyDefinition, front.Properties, back.GlobalId);

			IfcObject model = back as IfcObject;
			if (model != null && model.IsTypedBy != null)
				foreach (IfcPropertySetDefinition ipsd in model.IsTypedBy.RelatingType.HasPropertySets)
					setProperties(ipsd, front.Properties, back.GlobalId);

			IfcElement e = back as IfcElement;
			if(e != null)
			{
				IIfcEntity iEntity = (IIfcEntity)front;
				// Elements switch to by-entity color before their material colors are read.
				// Non-elements have Parent cleared, so callers set Parent only after this call.
				iEntity.ColorMethod = colorMethodType.byEntity;
				IfcMaterialSelect dump = e.MaterialSelect;
				if(dump != null)
				{
					IfcMaterialLayerSetUsage mlsu = dump as IfcMaterialLayerSetUsage;
					IfcMaterialList iml2 = dump as IfcMaterialList;
					IfcMaterial iml3 = dump as IfcMaterial;
					if (mlsu != null)
					{
						// Layer materials are keyed by position and name joined with
						// DirectorySplit, with the layer thickness as value. Each material's
						// rendering overwrites the color, so the last layer that has a color wins.
						// Lists use only the primary material, and single materials get a NaN
						// thickness.
						ReadOnlyCollection<IfcMaterialLayer> iml = mlsu.ForLayerSet.MaterialLayers;
						for (int i=0; i<iml.Count; i++)
						{
							IfcMaterial im = iml[i].Material;
							iEntity.Materials.Add(i.ToString() + SimplicialConstants.DirectorySplit + im.Name, iml[i].LayerThickness);
							getColor(iEntity, im.HasRepresentation);
						}
					}
					else if(iml2 != null)
					{
						IfcMaterial im = iml2.PrimaryMaterial;
						iEntity.Materials.Add(im.Name, Double.NaN);
						getColor(iEntity, im.HasRepresentation);
					}
					else if(iml3 != null)
					{
						iEntity.Materials.Add(iml3.Name, Double.NaN);
						getColor(iEntity, iml3.HasRepresentation);
					}
					else
						errorLog.AppendLine("Failed providing material for IfcElement: " + e.Index + ". Type not supported, not explored yet");
				}
			}
			else
				front.Parent = null;
			// A wrapper still black after materials gets the default color for its keyword, or
			// Beige for a keyword not in the table.
			if(front is IIfcEntity)
			{
				IIfcEntity ice = (IIfcEntity)front;
				if(ice.Color == Color.Black)
				{
					ice.ColorMethod = colorMethodType.byEntity;
					Color defaultColor;
					if (defaultColors.TryGetValue(back.KeyWord, out defaultColor))
						ice.Color = defaultColor;
					else
						ice.Color = Color.Beige;
				}
			}
		}

		/// <summary>
		/// Merges one property or quantity set into source under the set's name, reusing an
		/// existing entry with that name. An existing key is never overwritten. Repeated properties
		/// are skipped silently, while repeated quantities are logged.
		/// </summary>
		void setProperties(IfcPropertySetDefinition ipsd, Dictionary<string, Dictionary<string, object>> source, string gid)
		{
			object o = null;
			Dictionary<string, object> repeated;
			string name = ipsd.Name;
			if (source.ContainsKey(name))
				repeated = source[name];
			else
			{
				repeated = new Dictionary<string, object>();
				source.Add(name, repeated);
			}

			if(ipsd is IfcPropertySet)
			{
				ReadOnlyDictionary<string, IfcProperty> rod = ((IfcPropertySet)ipsd).HasProperties;
				foreach(KeyValuePair<string, IfcProperty> kvp in rod)
				{
					string temp = kvp.Key;
					if (!repeated.ContainsKey(temp))
					{
						o = null;
						IfcProperty ip = kvp.Value;
						if(ip is IfcPropertySingleValue)
						{
							IfcPropertySingleValue ipsv = (IfcPropertySingleValue)ip;
							if(ipsv.NominalValue != null)
								o = ipsv.NominalValue.Value;
						}
						else if(ip is IfcPropertyEnumeratedValue)
						{
							IfcPropertyEnumeratedValue ipev = (IfcPropertyEnumeratedValue)ip;
							if(ipev.EnumerationValues.Count > 0)
							{
								// Enumerated and list values are stored as a typed List, built
								// from the runtime type of the first value.
								Type m = ipev.EnumerationValues[0].Value.GetType();
								IList d = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m));
								foreach(IfcValue iv in ipev.EnumerationValues)
									d.Add(iv.Value);
								o = d;
							}
						}
						else if(ip is IfcPropertyListValue)
						{
							IfcPropertyListValue iplv = (IfcPropertyListValue)ip;
							if(iplv.NominalValue.Count > 0)
							{
								Type m = iplv.NominalValue[0].Value.GetType();
								IList d = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m));
								foreach(IfcValue iv in iplv.NominalValue)
									d.Add(iv.Value);
								o = d;
							}
						}
						else
							errorLog.AppendLine("IFC Property Type not supported, developer working on it");
						repeated.Add(temp, o);
					}
				}
			}
			else if(ipsd is IfcElementQuantity)
			{
				ReadOnlyCollection<IfcPhysicalQuantity> ircpq = ((IfcElementQuantity)ipsd).Quantities;
				foreach(var quantity in ircpq)
				{
					if(quantity != null)
					{
						string key = quantity.Name;
						o = null;
						if(quantity is IfcQuantityArea)
							o = ((IfcQuantityArea)quantity).AreaValue;
						else if(quantity is IfcQuantityLength)
							o = ((IfcQuantityLength)quantity).LengthValue;
						else if(quantity is IfcQuantityVolume)
							o = ((IfcQuantityVolume)quantity).VolumeValue;
						else if(quantity is IfcQuantityWeight)
							o = ((IfcQuantityWeight)quantity).WeightValue;
						else if(quantity is IfcQuantityCount)
							o = ((IfcQuantityCount)quantity).CountValue;
						else
							errorLog.AppendLine("IFC Quantity Type not supported, developer working on it");
						// A quantity of unsupported type is still stored, with a null value, when
						// its key is new.
						if (!repeated.ContainsKey(key))
							repeated.Add(key, o);
						else
							errorLog.AppendLine(String.Format("There is already a quantity with the key {0}. Skipping duplicated {1} of element #{2}.", key, o, gid));
					}
				}
			}
			else
				errorLog.AppendLine("IFCPropertySet type not supported, developer working on it");
		}

		/// <summary>
		/// Walks every styled representation of a material down to its surface style renderings and
		/// sets the entity color from each one in turn, so the last rendering found decides. Alpha
		/// follows transparency as in getStyledItem.
		/// </summary>
		void getColor(IIfcEntity ee, IfcMaterialDefinitionRepresentation imdr)
		{
			if (imdr != null)
				foreach (IfcStyledRepresentation isr in imdr.Representations)
					foreach (IfcStyledItem isi in isr.Items)
						foreach (IfcStyleAssignmentSelect iSAS in isi.Styles)
						{
							IfcPresentationStyleAssignment ipsa = iSAS as IfcPresentationStyleAssignment;
							if (ipsa != null)
							{
								foreach (IfcPresentationStyleSelect iPSS in ipsa.Styles)
								{
									IfcSurfaceStyle iss = iPSS as IfcSurfaceStyle;
									if (iss != null)
									{
										foreach (IfcSurfaceStyleElementSelect iSSES in iss.Styles)
										{
											IfcSurfaceStyleRendering issr = iSSES as IfcSurfaceStyleRendering;
											if (issr != null)
											{
												int alpha;
												if (Double.IsNaN(issr.Transparency))
													alpha = 255;
												else
													alpha = Convert.ToInt32((1 - issr.Transparency) * 255);
												ee.Color = Color.FromArgb(alpha, issr.SurfaceColour.Colour);
											}
										}
									}
								}
							}
						}
		}

		/// <summary>
		/// Returns the layer name with TableSplit and a per-name counter appended. The first call
		/// for a name gives 0, and later calls give 1, 2 and so on.
		/// </summary>
		string pairDuplicates(string layer)
		{
			int integer = 0;
			if (duplicates.TryGetValue(layer, out integer))
			{
				integer++;
				duplicates[layer] = integer;
			}
			else
				duplicates.Add(layer, integer);
			return layer + SimplicialConstants.TableSplit + integer.ToString();
		}

		/// <summary>
		/// Puts the entity on the assignment's layer and creates that layer only once.
		/// </summary>
		void set(Entity picked, IfcPresentationLayerAssignment ipla)
		{
			IfcLayer layer;
			string name2 = ipla.Name;
			picked.LayerName = name2;
			// An existing layer with the same name is left as it is, including its color and
			// description.
			if (Layers.Contains(name2))
				return;
			layer = new IfcLayer(name2);
			layer.Description = ipla.Description;
			layer.Identifier = ipla.Identifier;
			if (ipla is IfcPresentationLayerWithStyle)
			{
				foreach (IfcPresentationStyle ips in ((IfcPresentationLayerWithStyle)ipla).LayerStyles)
				{
					if (ips is IfcSurfaceStyle)
					{
						foreach (IfcSurfaceStyleElementSelect iss in ((IfcSurfaceStyle)ips).Styles)
							if (iss is IfcSurfaceStyleRendering)
							{
								IfcSurfaceStyleRendering issr = (IfcSurfaceStyleRendering)iss;
								int alpha = Double.IsNaN(issr.Transparency) ? 255 : Convert.ToInt32((1 - issr.Transparency) * 255);
								layer.Color = Color.FromArgb(alpha, issr.SurfaceColour.Colour);
							}
					}
					else
						errorLog.AppendLine("Still working on IfcPresentationLayerWithStyle components");
				}
			}
			Layers.Add(layer);
		}

		/// <summary>
		/// One cutting tool taken from an opening. opening marks a tool that may cut through when
		/// its profile lies on a host face. extruded marks a tool whose solid writeSurface builds
		/// later from surface, direction, depth and dev; other tools carry a solid that is already
		/// built.
		/// </summary>
		private sealed class SecondOperand
		{
			public readonly bool opening;
			public readonly bool extruded;
			public Solid solid;
			public Region surface;
			public Vector3D direction;
			public double depth;
			public double dev;

			public SecondOperand(bool opening, bool extruded)
			{
				this.opening = opening;
				this.extruded = extruded;
			}
		}
	}
}
