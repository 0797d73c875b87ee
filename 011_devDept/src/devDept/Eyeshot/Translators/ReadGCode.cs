/*
 * Reads a G-code program from the reader's stream and turns it into Toolpath entities, one for
 * each run of blocks that use the same tool. ReadBlocks resets a DialectManager to its default
 * dialect and configures a Parser with it. ParseProgram then splits the text into sections and
 * blocks, carrying modal state (position, plane, motion kind, feed, tool, rotation) from one block
 * to the next. CreateEntity takes each resulting Block2, gets a Line, Arc or LinearPath for every
 * motion from CreateEntityCurve (which itself uses Arc and ArcingArc), and wraps them as Toolpath
 * motions. ToMotionType's last type and the static arc step carry over between motions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadGCode : ReadFileAsync
	{
		/// <summary>
		/// Divisor that the ARC_CW and ARC_CCW cases of CreateEntityCurve apply to
		/// MotionBlock.sweepAngle when they derive arcQuality.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static readonly float pi2appr = 2.0f;

		/// <summary>
		/// When true, CreateEntityCurve draws a rapid move that has no rotary word as a
		/// three-segment LinearPath instead of a single Line. Either constructor sets it once.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool dogLeg;

		// Constructor
		public ReadGCode(string filePath, bool dogLeg = true)
			: base(filePath)
		{
			this.dogLeg = dogLeg;
		}

		// Constructor
		public ReadGCode(Stream stream, bool dogLeg = true)
			: base(stream)
		{
			this.dogLeg = dogLeg;
		}

		/// <summary>
		/// The unit of measurement in which geometry is defined in the file being translated. Set it to Unitless if it's unknown.
		/// </summary>
		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				return supportedLinearUnitsType.Unitless;
			}
		}

		/// <summary>
		/// Does the actual work of reading.
		/// </summary>
		/// <param name="worker">
		/// Required for calling worker.ReportProgress(int) to report job progress,
		/// worker.CancellationPending to check if the user canceled job,
		/// and e.Cancel = true to confirm that job has been canceled.
		/// </param>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			// ReadBlocks does all the work and reports its outcome through Result and Entities,
			// not through the event arguments.
			ReadBlocks(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Gets the G-code blocks read from the file.
		/// </summary>
		public string[] Blocks { get { return blocks.ToArray(); } }

		/// <summary>
		/// Source text of every block that produced a motion, in parse order, with one entry
		/// appended per CreateMotion call. ReadBlocks assigns a new list on every read, and Blocks
		/// hands out a copy.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> blocks;

		/// <summary>
		/// The machine definition.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private DialectManager machineDefinition;

		/// <summary>
		/// Parses the whole stream first, then converts each tool block into one Toolpath entity.
		/// Any exception from parsing or conversion is caught, for example int.Parse on a malformed
		/// dialect word or section number. Its message goes to log and Result stays false. The
		/// finally block closes the stream on every path.
		/// </summary>
		private void ReadBlocks(BackgroundWorker worker, DoWorkEventArgs e)
		{
			bool res = false;

			try
			{
				// Recreated on each read, so Blocks never mixes lines from an earlier run with the
				// current one.
				blocks = new List<string>();

				List<Entity> entityList = new List<Entity>();

				Parser readGCode = new Parser();

				// Reset the current machine
				machineDefinition = new DialectManager();
				// Reset leaves exactly one dialect, the defaults from AddDefaults, and selects it,
				// so current is non-null when it reaches Configure.
				machineDefinition.Reset();

				// Configure must run before ParseProgram: it stores the dialect and compiles
				// regMatchWords and regNewGWord, which ParseProgram and ParseSection both use.
				readGCode.Configure(machineDefinition.current);

				List<Block2> parsedBlocks = new List<Block2>();
				// Fills parsedBlocks with one Block2 per tool change and appends the source text
				// of each motion-producing block to blocks. The StreamReader wraps the base
				// Stream, and CloseStream in the finally block releases it.
				readGCode.ParseProgram(new StreamReader(Stream), parsedBlocks, blocks);

				bool cancelled = false;

				int blockCount = parsedBlocks.Count;

				for (int idxBlock = 0; idxBlock < blockCount; idxBlock++)
				{
					Block2 workBlock = parsedBlocks[idxBlock];

					// CreateEntity returns null when none of the block's motions yields a drawable
					// curve, such as a block made only of zero-length rapid moves. Those blocks
					// add no entity.
					Entity eg = CreateEntity(workBlock.motions);

					if (eg != null)
					{
						// Storing the tool number as entity data lets callers read back which tool
						// made each Toolpath.
						eg.EntityData = workBlock.toolNumber;
						entityList.Add(eg);
					}

					// A false result is treated as a user cancel: the loop stops at once and
					// Entities is left untouched.
					if (!UpdateProgressAndCheckCancelled(idxBlock, blockCount, ParsingText, worker, e, false, Array.Empty<string>()))
					{
						cancelled = true;
						break;
					}
				}

				// Entities is assigned only after every block has converted, so a cancelled read
				// publishes nothing and Result stays false.
				if (!cancelled)
				{
					this.Entities = entityList.ToArray();
					res = true;
				}
			}
			catch (Exception ex)
			{
				log.AppendLine(ex.Message);
				log.AppendLine(string.Empty);
			}
			finally
			{
				CloseStream();
			}

			Result = res;
		}

		/// <summary>
		/// Clamps the requested number of segments per full turn to 16..720 and stores the matching
		/// angular step. For example, value 180 gives approximationStepRadians = 2π/180, one degree
		/// per segment, and value 5 is raised to 16, giving π/8.
		/// </summary>
		[Description("Sets the quality of arcs. >=16 AND <=720")]
		[Category("Custom")]
		[DefaultValue(16)]
		private static int arcQuality
		{
			set
			{
				// Set min/max quality
				if (value < 16)
					value = 16;

				if (value > 720)
					value = 720;

				approximationStepRadians = 2 * (float)Math.PI / value;
			}
		}

		/// <summary>
		/// Angular length of one segment when Arc or ArcingArc approximates with points. It starts
		/// at π/8, and arcQuality clamps every value it writes, which keeps the step between 2π/720
		/// and π/8. Because the field is static, the last value written by any reader is seen by
		/// all of them.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static float approximationStepRadians = (float)(Math.PI / 8);

		/// <summary>
		/// Gets the toolpath entity from a collection of parsed motions.
		/// </summary>
		/// <param name="parsedLineSegments">The parsed motions.</param>
		/// <returns>The toolpath with motion data for simulation.</returns>
		private Entity CreateEntity(List<MotionBlock> parsedLineSegments)
		{
			// Each MotionBlock becomes Toolpath motions. A Line gives one LinearMotion, an Arc
			// gives one CircularMotion, and a LinearPath gives one LinearMotion per consecutive
			// vertex pair. A null curve adds nothing.
			Entity entity = null;

			var machineMotions = new List<Toolpath.Motion>(parsedLineSegments.Count);

			foreach (var lineSegment in parsedLineSegments)
			{
				var curve = CreateEntityCurve(lineSegment);

				Line l = curve as Line;
				if (l != null)
				{
					machineMotions.Add(new Toolpath.LinearMotion(l.StartPoint, l.EndPoint, ToMotionType(lineSegment), lineSegment.spindleSpeed, lineSegment.feedRate, lineSegment.sourceText));
				}
				else
				{
					Arc a = curve as Arc;
					if (a != null)
					{
						var circularMotion = new Toolpath.CircularMotion(a.Plane, a.Radius, a.Domain, ToMotionType(lineSegment), lineSegment.spindleSpeed, lineSegment.feedRate, lineSegment.sourceText);

						if (a.EntityData != null)
							circularMotion.Depth = Convert.ToDouble(a.EntityData);

						machineMotions.Add(circularMotion);
					}
					else
					{
						LinearPath p = curve as LinearPath;
						if (p != null)
						{
							for (int i = 0; i < p.Vertices.Length - 1; i++)
							{
								// The start is a clone while the end is the vertex itself, so two
								// adjacent motions never share one Point3D instance at their
								// common point.
								Point3D start = p.Vertices[i].Clone() as Point3D;
								Point3D end = p.Vertices[i + 1];

								machineMotions.Add(new Toolpath.LinearMotion(start, end, ToMotionType(lineSegment), lineSegment.spindleSpeed, lineSegment.feedRate, lineSegment.sourceText));
							}
						}
					}
				}
			}

			// parsedLineSegments is not empty here, because the Parser creates each Block2 only
			// just before adding a motion to it. The tool number here, and the color below, both
			// come from the block's first motion.
			var entityToolpath = new Toolpath(machineMotions, (int)parsedLineSegments[0].toolNumber);

			// A Toolpath without any motion is discarded, and the method returns null.
			if (machineMotions.Count > 0)
				entity = entityToolpath;

			if (entity != null)
			{
				entity.ColorMethod = colorMethodType.byEntity;
				entity.Color = parsedLineSegments[0].color;
			}

			return entity;
		}

		#region Motion Type
		/// <summary>
		/// Last result of ToMotionType, shared across motions and entities. ReadBlocks does not
		/// reset it, so the first uncoded motion of a read inherits whatever the previous read
		/// ended with.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private motionType toolMotionType;

		private motionType ToMotionType(MotionBlock lineSegment)
		{
			int gCodeType = FindGCodeCurveType(lineSegment.sourceText);

			// Starting from the previous type means that a block whose text names no recognized
			// code continues the last motion type. The -1 result matches no case below.
			motionType motionType = toolMotionType;

			switch (gCodeType)
			{
				case 0: motionType = motionType.G00; break;
				case 1: motionType = motionType.G01; break;
				case 2: motionType = motionType.G02; break;
				case 3: motionType = motionType.G03; break;
				case 81: motionType = motionType.G81; break;
				case 82: motionType = motionType.G82; break;
				case 83: motionType = motionType.G83; break;
				case 84: motionType = motionType.G84; break;
			}

			toolMotionType = motionType;

			return motionType;
		}

		/// <summary>
		/// Find first recognized GCode
		/// </summary>
		/// <param name="block"></param>
		/// <returns>Returns -1 if G code is not supported</returns>
		private int FindGCodeCurveType(string block)
		{
			// Split up line first
			string[] words = block.Split(' ');

			int gCode;

			// Words are split on single spaces only, so a code written directly against the next
			// word stays inside that word and is cut off by the digit scan below.
			foreach (string word in words)
			{
				if (word.StartsWith(StringResources.GetString(923160835)))
				{
					// indexEnd ends up as the number of consecutive digits after the first
					// character and is used as a Substring length. For example, in a word whose
					// first non-digit after index 0 sits at index 3, indexEnd is 2, and
					// Substring(1, 2) takes the two digits.
					int indexEnd = 0;
					for (int i = 1; i < word.Length; ++i)
					{
						if (!char.IsDigit(word[i]))
						{
							indexEnd = i - 1;
							break;
						}
					}
					// A zero here means the scan met no non-digit, so the digits run to the end of
					// the word. For a word of four characters, that gives indexEnd 3.
					if (indexEnd == 0)
						indexEnd = word.Length - 1;

					gCode = int.Parse(word.Substring(1, indexEnd));

					// Only these eight codes count. Any other code word is passed over and the
					// search moves on, so the first recognized code in the text wins.
					if (gCode == 0 || gCode == 1 || gCode == 2 || gCode == 3 || gCode == 81 || gCode == 82 || gCode == 83 || gCode == 84)
						return gCode;
				}
			}

			return -1;
		}
		#endregion

		/// <summary>
		/// Creates the shape to be displayed for a parsed motion.
		/// </summary>
		/// <param name="ls">The parsed motion.</param>
		/// <returns>The curve.</returns>
		private ICurve CreateEntityCurve(MotionBlock ls)
		{
			// A rapid move that ends where it starts yields no curve, and CreateEntity skips it.
			if (ls.kind == eMoveCommand.GO && ls.startX == ls.endX && ls.startY == ls.endY && ls.startZ == ls.endZ)
				return null;

			ICurve curve = null;

			int dirX = 0;
			int dirY = 0;
			int dirZ = 0;

			float dX = 0;
			float dY = 0;
			float dZ = 0;

			float middleX = 0;
			float middleY = 0;
			float middleZ = 0;
			float middleX2 = 0;
			float middleY2 = 0;
			float middleZ2 = 0;

			switch (ls.kind)
			{
				case eMoveCommand.GO:
				{
					// Rapid and feed moves that carry a rotary word are drawn by ArcingArc as a
					// polyline around the machine's rotary axis, whatever dogLeg says.
					if (ls.hasRotation)
					{
						curve = ArcingArc(ls.endX, ls.startX, ls.endY, ls.startY, ls.endZ, ls.startZ, ls.startRotation, ls.endRotation, ls.rotationDirection, ls.sourceText);
					}
					else
					{
						// The dog-leg splits a rapid into three legs: every moving axis first
						// travels by the smallest delta, the remaining axes then travel by the
						// middle delta, and the last axis finishes alone. For example, start
						// (0,0,0) and end (3,2,1) give dZ ≤ dY ≤ dX, so the legs pass through
						// (1,1,1) and (2,2,1) before (3,2,1).
						if (dogLeg)
						{
							// ∆X direction
							dirX = Math.Sign(ls.endX - ls.startX);
							dirY = Math.Sign(ls.endY - ls.startY);
							dirZ = Math.Sign(ls.endZ - ls.startZ);

							// ∆X size
							dX = Math.Abs(ls.endX - ls.startX);
							dY = Math.Abs(ls.endY - ls.startY);
							dZ = Math.Abs(ls.endZ - ls.startZ);

							// The six branches cover every ordering of dX, dY and dZ. Ties go to
							// the first branch that matches, which can make some legs zero-length.
							if (dX <= dY && dY <= dZ)
							{
								middleX = ls.endX;
								middleY = ls.startY + dX * dirY;
								middleZ = ls.startZ + dX * dirZ;
								middleX2 = ls.endX;
								middleY2 = ls.endY;
								middleZ2 = ls.startZ + dY * dirZ;
							}
							else if (dX <= dZ && dZ <= dY)
							{
								middleX = ls.endX;
								middleY = ls.startY + dX * dirY;
								middleZ = ls.startZ + dX * dirZ;
								middleX2 = ls.endX;
								middleY2 = ls.startY + dZ * dirY;
								middleZ2 = ls.endZ;
							}
							else if (dZ <= dY && dY <= dX)
							{
								middleX = ls.startX + dZ * dirX;
								middleY = ls.startY + dZ * dirY;
								middleZ = ls.endZ;
								middleX2 = ls.startX + dY * dirX;
								middleY2 = ls.endY;
								middleZ2 = ls.endZ;
							}
							else if (dZ <= dX && dX <= dY)
							{
								middleX = ls.startX + dZ * dirX;
								middleY = ls.startY + dZ * dirY;
								middleZ = ls.endZ;
								middleX2 = ls.endX;
								middleY2 = ls.startY + dX * dirY;
								middleZ2 = ls.endZ;
							}
							else if (dY <= dZ && dZ <= dX)
							{
								middleX = ls.startX + dY * dirX;
								middleY = ls.endY;
								middleZ = ls.startZ + dY * dirZ;
								middleX2 = ls.startX + dZ * dirX;
								middleY2 = ls.endY;
								middleZ2 = ls.endZ;
							}
							else if (dY <= dX && dX <= dZ)
							{
								middleX = ls.startX + dY * dirX;
								middleY = ls.endY;
								middleZ = ls.startZ + dY * dirZ;
								middleX2 = ls.endX;
								middleY2 = ls.endY;
								middleZ2 = ls.startZ + dX * dirZ;
							}

							curve = new LinearPath(new[]
							{
								new Point3D(ls.startX, ls.startY, ls.startZ), new Point3D(middleX, middleY, middleZ), new Point3D(middleX2, middleY2, middleZ2),
								new Point3D(ls.endX, ls.endY, ls.endZ)
							});
						}
						else
						{
							curve = new Line(new Point3D(ls.startX, ls.startY, ls.startZ), new Point3D(ls.endX, ls.endY, ls.endZ));
						}
					}
					break;
				}

				// Drilling cycles are drawn as a LinearPath. DRILL travels at ls.arcRadius, which
				// CreateMotion fills from the parser's drillClearance, then drops to clearanceZ
				// (the R value plus offset) and finally to endZ. DRILL_R first rises from startZ
				// to clearanceZ, travels there, and then drops to endZ.
				case eMoveCommand.DRILL: case eMoveCommand.DRILL_R:
				{
					List<Point3D> path = new List<Point3D>();

					// ∆X direction
					dirX = Math.Sign(ls.endX - ls.startX);
					dirY = Math.Sign(ls.endY - ls.startY);

					// ∆X size
					dX = Math.Abs(ls.endX - ls.startX);
					dY = Math.Abs(ls.endY - ls.startY);

					// With a rotary word, the travel is an ArcingArc polyline held at the cycle's
					// travel height, followed by a point at clearanceZ above the target. The casts
					// hold because ArcingArc always returns a LinearPath.
					if (ls.hasRotation)
					{
						LinearPath rotaryPath;

						if (ls.kind == eMoveCommand.DRILL)
							rotaryPath = (LinearPath)ArcingArc(ls.endX, ls.startX, ls.endY, ls.startY, ls.arcRadius, ls.arcRadius, ls.startRotation, ls.endRotation, ls.rotationDirection, ls.sourceText);
						else
							rotaryPath = (LinearPath)ArcingArc(ls.endX, ls.startX, ls.endY, ls.startY, ls.clearanceZ, ls.clearanceZ, ls.startRotation, ls.endRotation, ls.rotationDirection, ls.sourceText);

						path.AddRange(rotaryPath.Vertices);
						path.Add(new Point3D(ls.endX, ls.endY, ls.clearanceZ));
					}
					else
					{
						// The horizontal travel goes diagonally by the smaller of dX and dY, then
						// straight along the other axis. When the two deltas are equal, both
						// branches give the same point. For example, going from (0,0) to (4,1)
						// passes through (1,1).
						if (dX <= dY)
						{
							middleX = ls.startX + dX * dirX;
							middleY = ls.startY + dX * dirY;
						}
						if (dX >= dY)
						{
							middleX = ls.startX + dY * dirX;
							middleY = ls.startY + dY * dirY;
						}

						if (ls.kind == eMoveCommand.DRILL)
						{
							path.Add(new Point3D(ls.startX, ls.startY, ls.arcRadius));
							path.Add(new Point3D(middleX, middleY, ls.arcRadius));
							path.Add(new Point3D(ls.endX, ls.endY, ls.arcRadius));
							path.Add(new Point3D(ls.endX, ls.endY, ls.clearanceZ));
						}
						else
						{
							path.Add(new Point3D(ls.startX, ls.startY, ls.startZ));
							path.Add(new Point3D(ls.startX, ls.startY, ls.clearanceZ));
							path.Add(new Point3D(middleX, middleY, ls.clearanceZ));
							path.Add(new Point3D(ls.endX, ls.endY, ls.clearanceZ));
						}
					}
					// Every drilling path ends at endZ directly over the target point.
					path.Add(new Point3D(ls.endX, ls.endY, ls.endZ));
					curve = new LinearPath(path);
					break;
				}
				case eMoveCommand.FEED:
				{
					if (ls.hasRotation)
					{
						curve = ArcingArc(ls.endX, ls.startX, ls.endY, ls.startY, ls.endZ, ls.startZ, ls.startRotation, ls.endRotation, ls.rotationDirection, ls.sourceText);
					}
					else
					{
						curve = new Line(new Point3D(ls.startX, ls.startY, ls.startZ), new Point3D(ls.endX, ls.endY, ls.endZ));
					}
					break;
				}
				case eMoveCommand.ARC_CCW:
					// ls.sweepAngle holds the radius that ComputeArcCenter produced, because
					// CreateMotion copies radius into it, and Arc receives the same value as its
					// radius. With 1.0, the segment count is (1/2)·360 = 180 per turn before
					// clamping. This changes the shared static step for this arc and every later
					// approximation.
					arcQuality = (int)(((ls.sweepAngle / pi2appr) * 360));

					// The plane comes back from the int that the Parser stored in workPlane.
					// Inside Arc, GO selects XY, FEED selects XZ and any other code selects YZ.
					curve = Arc(ls.centerX, ls.centerY, ls.centerZ, ls.endX, ls.startX, ls.endY, ls.startY, ls.endZ, ls.startZ, ls.sweepAngle, ls.startAngle, ls.endAngle, 1, (eMoveCommand)ls.workPlane);
					break;
				case eMoveCommand.ARC_CW:
					arcQuality = (int)(((ls.sweepAngle / pi2appr) * 360));

					curve = Arc(ls.centerX, ls.centerY, ls.centerZ, ls.endX, ls.startX, ls.endY, ls.startY, ls.endZ, ls.startZ, ls.sweepAngle, ls.startAngle, ls.endAngle, -1, (eMoveCommand)ls.workPlane);
					break;
			}

			// The color is copied onto each curve, but CreateEntity uses only the first motion's
			// color for the whole Toolpath.
			if (curve != null)
			{
				((Entity)curve).ColorMethod = colorMethodType.byEntity;
				((Entity)curve).Color = ls.color;
			}

			return curve;
		}

		/// <summary>
		/// Returns the arc, or its approximation when it spans more than a full turn.
		/// </summary>
		/// <returns>The arc, or a series of line segments to display.</returns>
		/// <param name="arcCenterX">First Coordinate of the center of the arc.</param>
		/// <param name="arcCenterY">Second Coordinate of the center of the arc.</param>
		/// <param name="arcCenterZ">Third Coordinate of the center of the arc.</param>
		/// <param name="destX">Destination first Coordinate.</param>
		/// <param name="sourceX">Source first Coordinate.</param>
		/// <param name="destY">Destination second Coordinate.</param>
		/// <param name="sourceY">Source second Coordinate.</param>
		/// <param name="destZ">Destination third Coordinate.</param>
		/// <param name="sourceZ">Source third Coordinate.</param>
		/// <param name="radius">Radius of the arc.</param>
		/// <param name="startAngle">Angle of the beginning of the arc.</param>
		/// <param name="endAngle">Angle of the end of the arc.</param>
		/// <param name="direction">Counterclockwise (1) or clockwise (-1) arc.</param>
		/// <param name="plane">The plane of the arc.</param>
		private ICurve Arc(float arcCenterX, float arcCenterY, float arcCenterZ, float destX, float sourceX, float destY, float sourceY, float destZ, float sourceZ,
							float radius, float startAngle, float endAngle, int direction, eMoveCommand plane)
		{
			// A zero radius, which IJK offsets of all zeros produce in ComputeArcCenter, gives no
			// curve, and CreateEntity skips the motion.
			if (radius == 0)
				return null;

			// The center lies at the source coordinate along the axis normal to the plane
			switch (plane)
			{
				case eMoveCommand.GO: arcCenterZ = sourceZ; break; // XY plane
				case eMoveCommand.FEED: arcCenterY = sourceY; break; // XZ plane
				case eMoveCommand.ARC_CW: arcCenterX = sourceX; break; // YZ plane
			}

			// totalAngle is the sweep. FinishBlock has already added 2π to startAngle or endAngle
			// where needed, so that the difference follows the arc's direction.
			float totalAngle = Math.Abs(startAngle - endAngle);

			// Sweeps up to one full turn, within the alsn tolerance, become a true Arc. Longer
			// sweeps fall through to the point approximation.
			if (Math.Abs(totalAngle) < 2 * Math.PI + devDept.Geometry.Utility.alsn)
			{
				Plane arcPlane;
				double startParam;
				double endParam;

				Point3D center = new Point3D(arcCenterX, arcCenterY, arcCenterZ);
				Point3D startPoint = new Point3D(sourceX, sourceY, sourceZ);
				Point3D endPoint = new Point3D(destX, destY, destZ);

				switch (plane)
				{
					case eMoveCommand.GO: arcPlane = Plane.XY; break;
					case eMoveCommand.FEED: arcPlane = Plane.XZ; break;
					default: arcPlane = Plane.YZ; break;
				}

				// The arc is first built as a full circle so that Project can return the curve
				// parameters of the start and end points. SetAngles then trims it to the motion.
				Arc arc = new Arc(arcPlane, center, radius, 0, 2 * Math.PI);
				arc.Project(startPoint, out startParam);
				arc.Project(endPoint, out endParam);

				// These map the circle's seam so that a start on the seam reads as 0 and an end on
				// it reads as 2π. This keeps the start parameter below the end parameter for the
				// span passed to SetAngles.
				if (devDept.Geometry.Utility.AreEqual(startParam, 2 * Math.PI, 2 * Math.PI))
					startParam = 0;

				if (devDept.Geometry.Utility.AreEqual(endParam, 0, 2 * Math.PI))
					endParam = 2 * Math.PI;

				// For clockwise arcs, the two parameters are swapped so SetAngles still receives
				// the counter-clockwise span from end to start. Reverse below then restores travel
				// from source to destination.
				if (direction < 0)
					devDept.Geometry.Utility.Swap(ref startParam, ref endParam);

				arc.SetAngles(startParam, endParam);

				// Reversing if needed.
				if (direction < 0)
					arc.Reverse();

				// EntityData carries the travel along the axis normal to the plane, that is, the
				// helical depth. CreateEntity copies it into CircularMotion.Depth.
				switch (plane)
				{
					case eMoveCommand.GO: arc.EntityData = destZ - sourceZ; break;
					case eMoveCommand.FEED: arc.EntityData = destY - sourceY; break;
					default: arc.EntityData = destX - sourceX; break;
				}

				return arc;
			}
			else
			{
				int i = 0;
				int steps = 0;
				float travelStep = 0;
				float angleStep = 0;

				// With the step at most π/8, as arcQuality keeps it, and a sweep over 2π, steps is
				// at least 16. pts gets steps + 2 slots: the source, steps interior points and the
				// destination. For example, a 4π sweep at the π/8 step gives 32 steps of π/8,
				// signed by direction.
				steps = (int)(totalAngle / approximationStepRadians); // Calculate steps for arc
				angleStep = direction * (totalAngle / steps);

				// Pre-define points for all the steps
				Point3D[] pts = new Point3D[steps + 2];
				// First point is in the beginning
				pts[0] = new Point3D(sourceX, sourceY, sourceZ);

				switch (plane)
				{
					case eMoveCommand.GO:
						// Travel along the normal axis is spread evenly over the steps, which
						// makes a helix. The other two coordinates follow the circle from
						// startAngle.
						travelStep = (destZ - sourceZ) / steps;
						// Add points along the "arc-line"
						for (i = 1; i <= steps; i++)
						{
							pts[i] = new Point3D(arcCenterX + (float)(radius * Math.Cos(i * angleStep + startAngle)),
												 arcCenterY + (float)(radius * Math.Sin(i * angleStep + startAngle)),
												 sourceZ + travelStep * i);
						}
						break;
					case eMoveCommand.FEED:
						travelStep = (destY - sourceY) / steps;
						// Add points along the "arc-line"
						for (i = 1; i <= steps; i++)
						{
							pts[i] = new Point3D(arcCenterX + (float)(radius * Math.Cos(i * angleStep + startAngle)),
												 sourceY + travelStep * i,
												 arcCenterZ + (float)(radius * Math.Sin(i * angleStep + startAngle)));
						}
						break;
					case eMoveCommand.ARC_CW:
						travelStep = (destX - sourceX) / steps;
						// Add points along the "arc-line"
						for (i = 1; i <= steps; i++)
						{
							pts[i] = new Point3D(sourceX + travelStep * i,
												 arcCenterY + (float)(radius * Math.Cos(i * angleStep + startAngle)),
												 arcCenterZ + (float)(radius * Math.Sin(i * angleStep + startAngle)));
						}
						break;
				}

				// Last point is the destination
				pts[pts.Length - 1] = new Point3D(destX, destY, destZ);

				return new LinearPath(pts);
			}
		}

		/// <summary>
		/// Returns the approximated path of a motion that rotates around a rotary axis.
		/// </summary>
		/// <returns>The path as a series of line segments.</returns>
		/// <param name="destX">Destination first Coordinate.</param>
		/// <param name="sourceX">Source first Coordinate.</param>
		/// <param name="destY">Destination second Coordinate.</param>
		/// <param name="sourceY">Source second Coordinate.</param>
		/// <param name="destZ">Destination third Coordinate.</param>
		/// <param name="sourceZ">Source third Coordinate.</param>
		/// <param name="startRotation">Rotation at the beginning of the motion.</param>
		/// <param name="endRotation">Rotation at the end of the motion.</param>
		/// <param name="direction">Direction of the rotation.</param>
		/// <param name="code">The G-code block of the motion.</param>
		private ICurve ArcingArc(float destX, float sourceX, float destY, float sourceY, float destZ, float sourceZ,
								 float startRotation, float endRotation, float direction, string code)
		{
			// Builds a polyline around the rotary axis. The angular travel is cut into steps of
			// approximationStepRadians, while the linear axis and the depth advance by equal
			// amounts per step.
			int i = 0;
			int steps = 0;
			float angleStep;
			float distance;
			int sign;
			float linearStep = 0;
			float depthStep = 0;
			angleStep = 0;
			float angleTravelled = 0;
			distance = 0;

			// In LINEAR angle mode, the end rotation is unwrapped so the travel has the sign of
			// direction. For direction -1 the end moves one turn down; for direction 1 it wraps
			// past 2π when it lies below the start. For example, start 3π/2, end π/2 and direction
			// 1 give an end of 5π/2 and a travel of π. The default dialect uses MODULO, so it
			// skips this step.
			if (machineDefinition.current.ArcAngleMode == eArcAngleMode.LINEAR)
			{
				if (direction == -1)
					endRotation -= 2 * (float)Math.PI;
				else if (direction == 1 & endRotation < startRotation)
					endRotation = 2 * (float)Math.PI + endRotation;
			}

			// Calculate steps for arc
			angleTravelled = endRotation - startRotation;
			// If the travel is shorter than one step, steps is 0. pts then holds only the source
			// point and no loop runs, so the path has a single vertex and CreateEntity adds no
			// motion for it.
			steps = (int)Math.Abs(angleTravelled / approximationStepRadians);

			Point3D[] pts = new Point3D[steps + 1];
			// First point is in the beginning
			pts[0] = new Point3D(sourceX, sourceY, sourceZ);

			// sign sets the orientation of the angle mapping for the A and B axes below.
			sign = -1;

			switch (machineDefinition.current.RotaryAxis)
			{
				case eRotaryAxis.A:
					// For the A axis, the start angle is combined with the angle of the source
					// point in the Y-Z plane, taken from AngleOf. Each point sits at its distance
					// from the X axis, with the depth interpolated, and X advances by linearStep.
					startRotation = (startRotation + GeometryMath.AngleOf(sourceZ, sourceY, false) * sign) * sign;
					angleStep = angleTravelled / steps * sign;
					linearStep = (destX - sourceX) / steps;
					depthStep = (destZ - sourceZ) / steps;

					// Add points along the "arc-line"
					for (i = 1; i <= steps; i++)
					{
						distance = GeometryMath.Distance3D(0, sourceY, sourceZ + depthStep * i, 0, 0, 0);
						pts[i] = new Point3D(sourceX + linearStep * i,
											 (float)(distance * Math.Sin(i * angleStep + startRotation)),
											 (float)(distance * Math.Cos(i * angleStep + startRotation)));
					}
					break;
				case eRotaryAxis.B:
					// The B case mirrors the A case about Y. It uses the angle in the X-Z plane,
					// sines go to X, and Y advances by linearStep.
					startRotation = (startRotation - GeometryMath.AngleOf(sourceZ, sourceX, false) * sign) * -sign;
					angleStep = angleTravelled / steps * -sign;
					linearStep = (destY - sourceY) / steps;
					depthStep = (destZ - sourceZ) / steps;

					// Add points along the "arc-line"
					for (i = 1; i <= steps; i++)
					{
						distance = GeometryMath.Distance3D(sourceX, 0, sourceZ + depthStep * i, 0, 0, 0);
						pts[i] = new Point3D((float)(distance * Math.Sin(i * angleStep + startRotation)),
											 sourceY + linearStep * i,
											 (float)(distance * Math.Cos(i * angleStep + startRotation)));
					}
					break;
				case eRotaryAxis.C:
					break;
			}

			return new LinearPath(pts);
		}

		#region Machine definition

		/// <summary>
		/// The machine definitions.
		/// </summary>
		private sealed class DialectManager
		{
			/// <summary>
			/// The selected machine.
			/// </summary>
			public Dialect current;

			/// <summary>
			/// The available machines.
			/// </summary>
			private List<Dialect> dialects = new List<Dialect>();

			public DialectManager() { }

			/// <summary>
			/// Gets the selected machine name.
			/// </summary>
			public string GetCurrentName() { return current.Name; }

			/// <summary>
			/// Selects the machine.
			/// </summary>
			public void SelectByName(string name)
			{
				// Names are compared without regard to case, and the scan does not stop at a
				// match. If two dialects share a name, the later one is selected; if none matches,
				// current is unchanged.
				foreach (Dialect m in dialects)
				{
					if (String.Compare(name, m.Name, true) == 0)
						current = m;
				}
			}

			/// <summary>
			/// Removes the selected machine.
			/// </summary>
			public void RemoveCurrent(string name)
			{
				dialects.Remove(current);
			}

			/// <summary>
			/// Adds a new machine and selects it.
			/// </summary>
			public void AddDialect(Dialect dialect)
			{
				// The added dialect becomes current at once.
				dialects.Add(dialect);
				current = dialect;
			}

			/// <summary>
			/// Use the default settings.
			/// </summary>
			public void Reset()
			{
				// Clearing first means that dialects added through AddDialect are dropped by
				// Reset.
				dialects.Clear();
				AddDefaults();
				current = dialects[0];
			}

			/// <summary>
			/// Adds the default settings for a machine.
			/// </summary>
			private void AddDefaults()
			{
				// Builds the only built-in dialect. Parser.ParseProgram later splits each word
				// string into a letter and an integer code, so each must be a letter followed by
				// digits.
				Dialect machineA = new Dialect();

				#region  default settings
				machineA.Name = StringResources.GetString(923216085);
				machineA.ProgramStart = StringResources.GetString(923216074);
				machineA.AbsoluteArcCenter = false;
				machineA.UseSubroutines = false;
				machineA.UseMacros = false;
				machineA.CommentDelimiters = StringResources.GetString(923168615);
				machineA.SpecialCharacters = StringResources.GetString(923216054);
				machineA.EndOfProgramWord = StringResources.GetString(923216044);
				machineA.PositioningMode = eMachineType.MILL;
				machineA.RotaryAxis = eRotaryAxis.A;
				machineA.ArcDirection = eArcDirection.CLOCKWISE;
				// ParseNumber uses this count for coordinates, offsets and R values written
				// without the decimal separator.
				machineA.ImplicitDecimals = 4;
				machineA.SectionWord = StringResources.GetString(923216034);
				machineA.ProgramNumberWord = StringResources.GetString(923216024);
				machineA.AngleDecimals = 4;
				// MODULO mode makes FinishBlock infer the rotary direction from the angles, and
				// ArcingArc skips its LINEAR unwrapping.
				machineA.ArcAngleMode = eArcAngleMode.MODULO;
				machineA.Signature = StringResources.GetString(923216085);
				machineA.DefaultOffset[0] = 315;
				machineA.DefaultOffset[1] = 0;
				machineA.DefaultOffset[2] = 315;
				// AxisOffset is added to every X, Y and Z that CreateMotion copies into a
				// MotionBlock. Zeros keep the program's coordinates as written.
				machineA.AxisOffset[0] = 0;
				machineA.AxisOffset[1] = 0;
				machineA.AxisOffset[2] = 0;
				machineA.IncrementalWord = StringResources.GetString(923216014);
				machineA.AbsoluteWord = StringResources.GetString(923216004);
				machineA.CcwWord = StringResources.GetString(923215994);
				machineA.CwWord = StringResources.GetString(923215984);
				machineA.AuxiliaryWord = StringResources.GetString(923160765);
				machineA.CycleWords[0] = StringResources.GetString(923215974);
				machineA.CycleWords[1] = StringResources.GetString(923215964);
				machineA.CycleWords[2] = StringResources.GetString(923215954);
				machineA.CycleWords[3] = StringResources.GetString(923215944);
				machineA.CycleWords[4] = StringResources.GetString(923215934);
				machineA.CycleWords[5] = StringResources.GetString(923215924);
				machineA.CycleWords[6] = StringResources.GetString(923215914);
				machineA.CycleWords[7] = StringResources.GetString(923215904);
				machineA.CycleWords[8] = StringResources.GetString(923215894);
				// ParseProgram registers only cycle words longer than two characters, so this
				// empty slot stays a default Word with value 0, which ApplyWord filters out.
				machineA.CycleWords[9] = string.Empty;
				machineA.LinearWord = StringResources.GetString(923215884);
				machineA.RapidWord = StringResources.GetString(923215874);
				machineA.CutterCompWords[0] = StringResources.GetString(923215864);
				machineA.CutterCompWords[1] = StringResources.GetString(923215854);
				machineA.MotionModeWord = StringResources.GetString(923160805);
				machineA.PlaneXYWord = StringResources.GetString(923215844);
				machineA.PlaneZXWord = StringResources.GetString(923215834);
				machineA.PlaneYZWord = StringResources.GetString(923215824);
				machineA.SubprogramCallWord = StringResources.GetString(923215814);
				machineA.ProgramStop = StringResources.GetString(923160904);
				#endregion  default settings

				dialects.Add(machineA);
			}

			/// <summary>
			/// Guesses the machine to translate based on the signature found at the start of the file.
			/// </summary>
			/// <param name="path">The file being read and translated.</param>
			public void SelectFromFile(string path)
			{
				// Reads at most the first 50 lines, joined without line breaks, and selects the
				// first dialect in list order whose Signature occurs in that text. If none does,
				// current stays as it was; with no dialects at all, current becomes null.
				int readLines = 0;
				StringBuilder sb = new StringBuilder();
				string text = null;
				StreamReader sr = null;

				if (dialects.Count == 0)
				{
					this.current = null;
					return;
				}

				sr = new StreamReader(path);
				while (sr.Peek() >= 0)
				{
					if (readLines >= 50)
						break;
					else
					{
						sb.Append(sr.ReadLine());
						readLines++;
					}
				}
				sr.Close();

				text = sb.ToString();

				// Find the machine signature
				foreach (Dialect m in dialects)
				{
					if (text.Contains(m.Signature))
					{
						this.current = m;
						return;
					}
				}
			}
		}

		/// <summary>
		/// A machine type.
		/// </summary>
		private sealed class Dialect
		{
			/// <summary>
			/// Plain settings record. The Parser reads its word strings as a letter plus an integer
			/// code, and the other fields steer number parsing, positioning and rotation.
			/// </summary>
			public string Name;
			public string ProgramStart;
			public string SectionWord;
			public string SubprogramCallWord;
			public string ProgramStop;
			public string ProgramNumberWord;
			public string EndOfProgramWord;
			public string CommentDelimiters;
			public string SpecialCharacters;
			public eMachineType PositioningMode;
			public bool UseSubroutines;
			public bool UseMacros;
			public bool AbsoluteArcCenter;
			public int ImplicitDecimals;
			public string Signature;
			public string AuxiliaryWord;
			public string RapidWord;
			public string LinearWord;
			public string CcwWord;
			public string CwWord;
			public string AbsoluteWord;
			public string IncrementalWord;
			public string PlaneXYWord;
			public string PlaneZXWord;
			public string PlaneYZWord;
			public string MotionModeWord;
			public eArcDirection ArcDirection;
			public eRotaryAxis RotaryAxis;
			public eArcAngleMode ArcAngleMode;
			public int AngleDecimals;
			/// <summary>
			/// Fixed sizes: ten cycle words, two words that ApplyWord uses to set retractMode, and
			/// three values per axis for the offsets.
			/// </summary>
			public string[] CycleWords = new string[10];
			public string[] CutterCompWords = new string[2];
			public float[] DefaultOffset = new float[3];
			public float[] AxisOffset = new float[3];

			public Dialect(string name)
			{
				Name = name;
			}

			public Dialect()
			{
			}
		}
		#endregion // Machine definition

		private sealed class GeometryMath
		{
			public GeometryMath() { }

			/// <summary>
			/// Euclidean distance, computed in double and returned as float. ArcingArc calls it
			/// with one point at the origin to get a distance from the rotary axis.
			/// </summary>
			public static float Distance3D(float x1, float y1, float z1, float x2, float y2, float z2)
			{
				return (float)Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2) + Math.Pow(z1 - z2, 2));
			}

			public static float AngleOf(float f, float c, bool degrees)
			{
				// Returns the polar angle of the vector (f, c) in [0, 2π). The quadrant tests add
				// π or 2π to Atan(c / f), and the axis cases below cover zero components. For
				// example, AngleOf(-1, 1) = Atan(-1) + π = 3π/4, and a zero vector returns 0.
				float a = 0f;
				if (f > 0 & c > 0)
				{
					a = (float)Math.Atan(c / f);
				}
				else if (f < 0 & c > 0)
				{
					a = (float)(Math.Atan(c / f) + Math.PI);
				}
				else if (f < 0 & c < 0)
				{
					a = (float)(Math.Atan(c / f) + Math.PI);
				}
				else if (f > 0 & c < 0)
				{
					a = (float)(Math.Atan(c / f) + (2 * Math.PI));
				}

				// These cases are needed because the quadrant tests above use strict comparisons
				// and so skip any vector with a zero component.
				if (f > 0 & c == 0)
				{
					a = 0f;
				}
				else if (f == 0 & c > 0)
				{
					a = (float)Math.PI * 0.5F;
				}
				else if (f < 0 & c == 0)
				{
					a = (float)Math.PI;
				}
				else if (f == 0 & c < 0)
				{
					a = (float)(1.5 * Math.PI);
				}

				// The radian result is converted on request, for example π/2 becomes 90.
				if (degrees)
					a = (float)(a * (180 / Math.PI));

				return a;
			}
		}

		/// <summary>
		/// A parsed motion.
		/// </summary>
		private sealed class MotionBlock
		{
			/// <summary>
			/// Snapshot of the parser state for one motion, with axis offsets applied. sweepAngle
			/// receives the arc radius, arcRadius receives the drilling travel height, and
			/// workPlane holds the plane code cast to int.
			/// </summary>
			public string sourceText;
			public eMoveCommand kind;
			public int sequence;
			public float startX;
			public float startY;
			public float startZ;
			public float endX;
			public float endY;
			public float endZ;
			public float clearanceZ;
			public float sweepAngle;
			public float startAngle;
			public float endAngle;
			public float centerX;
			public float centerY;
			public float centerZ;
			public System.Drawing.Color color;
			public float toolNumber;
			public float spindleSpeed;
			public float feedRate;
			public bool newPath;
			public bool hasRotation;
			public float startRotation;
			public float endRotation;
			public int rotationDirection;
			public int workPlane;
			public float arcRadius;
			public bool flagged;

			public MotionBlock() { }
		}

		/// <summary>
		/// Turns program text into Block2 groups of MotionBlock. Its fields hold modal state kept
		/// across blocks (position, plane, motion, feed, speed, tool, rotation) and per-block
		/// values (I/J/K offsets, seen letters) that are cleared after each block.
		/// </summary>
		private sealed class Parser
		{
			private Regex regNewGWord;
			private Regex regMatchWords;
			/// <summary>
			/// The plane is stored as an eMoveCommand code: GO means XY, FEED means XZ and ARC_CW
			/// means YZ.
			/// </summary>
			private eMoveCommand plane;
			/// <summary>
			/// Travel height for drilling motions, set from lastFeedZ or the R value when a cycle
			/// word is applied.
			/// </summary>
			private float drillClearance;
			private int colorIndex;
			/// <summary>
			/// Z reached by the last non-rapid motion. Drilling cycles use it as a travel or
			/// retract height.
			/// </summary>
			private float lastFeedZ;
			private string endOfProgramText;
			private string callText;
			private string stopText;
			private string numberPrefix;
			private float startAngle;
			private float radius;
			private float endAngle;
			private float centerY;
			private float centerX;
			private float centerZ;
			private float offsetJ;
			private float offsetI;
			private float offsetK;
			private float newY;
			private float newX;
			private float newZ;
			private float oldY;
			private float oldX;
			private float oldZ;
			/// <summary>
			/// Rotation at the start of the current block. FinishBlock sets it to rotation after
			/// each motion.
			/// </summary>
			private float previousRotation;
			private float rotation;
			private int rotationDirection;
			private bool hasRotation;
			/// <summary>
			/// Last R value. ApplyWord stores it here, where it serves as drilling clearance, and
			/// also in radiusWord, where it serves R-format arcs.
			/// </summary>
			private float rValue;
			private eMoveCommand retractMode;
			private float radiusWord;
			private float feed;
			private float speed;
			private float tool;
			private float lastTool;
			private eMoveCommand motion;
			private bool absoluteMode;
			private string blockText;
			private int lineCount;
			/// <summary>
			/// Length of the section text being parsed, passed to positionCallback.
			/// </summary>
			private int lastTokenLength;
			/// <summary>
			/// A struct field: SetLetter and the assignments in ParseSection change it in place
			/// because it is reached as a field, not through a property.
			/// </summary>
			private Word currentWord;
			private bool newPath;
			private MotionBlock currentMotion;
			private List<Block2> convertedBlocks;
			private Block2 currentBlock;
			public Dialect dialect;
			private PositionCallback positionCallback;
			private ProgressCallback progressCallback;
			/// <summary>
			/// Static, so every Parser instance shares it.
			/// </summary>
			private static eMoveCommand previousMotion;
			/// <summary>
			/// WordTable holds Word structs. Calling SetLetter on its fields and array elements
			/// changes them in place, which ParseProgram relies on; if they were properties, those
			/// calls would act on copies.
			/// </summary>
			private WordTable wordTable = new WordTable();
			/// <summary>
			/// One flag per WordLetter value, A through Z plus ANY at index 26. The flags are
			/// cleared at each block separator.
			/// </summary>
			private bool[] seenLetters = new bool[27];
			private List<Section> sections = new List<Section>();
			/// <summary>
			/// A fixed seed makes the random motion colors repeat identically for the same program.
			/// </summary>
			private System.Random random = new System.Random(5);

			public Parser() { }

			public void AddPositionListener(PositionCallback callback)
			{
				// Lock-free add: the new delegate is combined with the current one and published
				// only if the field still holds that delegate. Otherwise CompareExchange returns
				// the newer value and the loop retries with it.
				PositionCallback ch = this.positionCallback;
				PositionCallback old;
				do
				{
					old = ch;
					PositionCallback combined = (PositionCallback)Delegate.Combine(old, callback);
					ch = System.Threading.Interlocked.CompareExchange(ref this.positionCallback, combined, old);
				} while ((object)ch != old);
			}

			public void RemovePositionListener(PositionCallback callback)
			{
				// Same retry loop as AddPositionListener, using Delegate.Remove.
				PositionCallback ch = this.positionCallback;
				PositionCallback old;
				do
				{
					old = ch;
					PositionCallback removed = (PositionCallback)Delegate.Remove(old, callback);
					ch = System.Threading.Interlocked.CompareExchange(ref this.positionCallback, removed, old);
				} while ((object)ch != old);
			}

			public void AddProgressListener(ProgressCallback callback)
			{
				// Same retry loop, for the progress delegate.
				ProgressCallback ch = this.progressCallback;
				ProgressCallback old;
				do
				{
					old = ch;
					ProgressCallback combined = (ProgressCallback)Delegate.Combine(old, callback);
					ch = System.Threading.Interlocked.CompareExchange(ref this.progressCallback, combined, old);
				} while ((object)ch != old);
			}

			public void RemoveProgressListener(ProgressCallback callback)
			{
				// Same retry loop, removing from the progress delegate.
				ProgressCallback ch = this.progressCallback;
				ProgressCallback old;
				do
				{
					old = ch;
					ProgressCallback removed = (ProgressCallback)Delegate.Remove(old, callback);
					ch = System.Threading.Interlocked.CompareExchange(ref this.progressCallback, removed, old);
				} while ((object)ch != old);
			}

			/// <summary>
			/// Computes center, radius and start/end angles of the current arc in the active plane.
			/// </summary>
			private void ComputeArcCenter()
			{
				// Each plane accepts two forms: an R word (radius form) for arc motions, or I/J/K
				// offsets from the start point. The results go to centerX/Y/Z, radius, startAngle
				// and endAngle, which CreateMotion copies into the motion.
				float angle;
				float shift;
				float apothem = 0f;
				float midU = 0f;
				float midV = 0f;
				angle = 0f;
				shift = 0f;

				switch (plane)
				{
					case eMoveCommand.GO: // XY plane
						// In the R form, the center lies on the chord's perpendicular, apothem
						// away from the chord midpoint, and the sign of R picks the side through
						// shift. For example, (0,0) to (2,0) with R ≈ 1.414, counter-clockwise:
						// angle is 0 - π/2, which becomes 3π/2. The apothem is 1 and the center
						// (1,1). Start is 5π/4 and end 7π/4, a quarter turn.
						if (seenLetters[(int)WordLetter.R] & motion > eMoveCommand.FEED)
						{
							shift = (float)Math.PI * 0.5f;
							if (radiusWord < 0)
								shift = -shift;
							if (oldX == newX & oldY == newY)
								shift = 0;
							radius = Math.Abs(radiusWord);
							// Distance from the chord midpoint to the center
							apothem = (float)Math.Abs(Math.Pow(radius, 2) - Math.Pow(GeometryMath.Distance3D(oldX, oldY, 0, newX, newY, 0) / 2f, 2));
							apothem = (float)Math.Sqrt(apothem);
							midU = (oldX + newX) / 2f;
							midV = (oldY + newY) / 2f;
							if (motion == eMoveCommand.ARC_CCW)
							{
								angle = GeometryMath.AngleOf(newX - oldX, newY - oldY, false) - shift;
								if (angle < 0)
									angle = 2 * (float)Math.PI + angle;
							}
							if (motion == eMoveCommand.ARC_CW)
							{
								angle = GeometryMath.AngleOf(newX - oldX, newY - oldY, false) + shift;
								if (angle > 2 * (float)Math.PI)
									angle -= 2 * (float)Math.PI;
							}
							centerX = (float)(midU - apothem * Math.Cos(angle));
							centerY = (float)(midV - apothem * Math.Sin(angle));
							startAngle = GeometryMath.AngleOf(oldX - centerX, oldY - centerY, false);
							endAngle = GeometryMath.AngleOf(newX - centerX, newY - centerY, false);
							return;
						}
						// With AbsoluteArcCenter, the words give the center itself, so subtracting
						// the start point turns them into offsets.
						if (dialect.AbsoluteArcCenter)
						{
							offsetI -= oldX;
							offsetJ -= oldY;
						}
						// For example, I=3 and J=4 from (0,0) give radius 5 and center (3,4).
						radius = (float)Math.Sqrt(Math.Pow(offsetI, 2) + Math.Pow(offsetJ, 2));
						centerX = oldX + offsetI;
						centerY = oldY + offsetJ;
						centerZ = oldZ + offsetK;
						startAngle = GeometryMath.AngleOf(oldX - centerX, oldY - centerY, false);
						endAngle = GeometryMath.AngleOf(newX - centerX, newY - centerY, false);
						return;

					case eMoveCommand.FEED: // XZ plane
						// Same construction as the XY case, with Z taking the place of Y.
						if (seenLetters[(int)WordLetter.R] & motion > eMoveCommand.FEED)
						{
							shift = (float)Math.PI * 0.5f;
							if (radiusWord < 0)
								shift = -shift;
							if (oldX == newX & oldZ == newZ)
								shift = 0;
							radius = Math.Abs(radiusWord);
							apothem = (float)Math.Abs(Math.Pow(radius, 2) - Math.Pow(GeometryMath.Distance3D(oldX, oldZ, 0, newX, newZ, 0) / 2f, 2));
							apothem = (float)Math.Sqrt(apothem);
							midU = (oldX + newX) / 2f;
							midV = (oldZ + newZ) / 2f;
							if (motion == eMoveCommand.ARC_CCW)
							{
								angle = GeometryMath.AngleOf(newX - oldX, newZ - oldZ, false) - shift;
								if (angle < 0)
									angle = 2 * (float)Math.PI + angle;
							}
							if (motion == eMoveCommand.ARC_CW)
							{
								angle = GeometryMath.AngleOf(newX - oldX, newZ - oldZ, false) + shift;
								if (angle > 2 * (float)Math.PI)
									angle -= 2 * (float)Math.PI;
							}
							centerX = (float)(midU - apothem * Math.Cos(angle));
							centerZ = (float)(midV - apothem * Math.Sin(angle));
							startAngle = GeometryMath.AngleOf(oldX - centerX, oldZ - centerZ, false);
							endAngle = GeometryMath.AngleOf(newX - centerX, newZ - centerZ, false);
							return;
						}
						if (dialect.AbsoluteArcCenter)
						{
							offsetI -= oldX;
							offsetK -= oldZ;
						}
						radius = (float)Math.Sqrt(Math.Pow(offsetI, 2) + Math.Pow(offsetK, 2));
						centerX = oldX + offsetI;
						centerY = oldY + offsetJ;
						centerZ = oldZ + offsetK;
						startAngle = GeometryMath.AngleOf(oldX - centerX, oldZ - centerZ, false);
						endAngle = GeometryMath.AngleOf(newX - centerX, newZ - centerZ, false);
						return;

					case eMoveCommand.ARC_CW: // YZ plane
						// Same construction, with Y and Z taking the places of X and Y.
						if (seenLetters[(int)WordLetter.R] & motion > eMoveCommand.FEED)
						{
							shift = (float)Math.PI * 0.5f;
							if (radiusWord < 0)
								shift = -shift;
							if (oldY == newY & oldZ == newZ)
								shift = 0;
							radius = Math.Abs(radiusWord);
							apothem = (float)Math.Abs(Math.Pow(radius, 2) - Math.Pow(GeometryMath.Distance3D(oldY, oldZ, 0, newY, newZ, 0) / 2f, 2));
							apothem = (float)Math.Sqrt(apothem);
							midU = (oldY + newY) / 2f;
							midV = (oldZ + newZ) / 2f;
							if (motion == eMoveCommand.ARC_CCW)
							{
								angle = GeometryMath.AngleOf(newY - oldY, newZ - oldZ, false) - shift;
								if (angle < 0)
									angle = 2 * (float)Math.PI + angle;
							}
							if (motion == eMoveCommand.ARC_CW)
							{
								angle = GeometryMath.AngleOf(newY - oldY, newZ - oldZ, false) + shift;
								if (angle > 2 * (float)Math.PI)
									angle -= 2 * (float)Math.PI;
							}
							centerY = (float)(midU - apothem * Math.Cos(angle));
							centerZ = (float)(midV - apothem * Math.Sin(angle));
							startAngle = GeometryMath.AngleOf(oldY - centerY, oldZ - centerZ, false);
							endAngle = GeometryMath.AngleOf(newY - centerY, newZ - centerZ, false);
							return;
						}
						if (dialect.AbsoluteArcCenter)
						{
							offsetJ -= oldY;
							offsetK -= oldZ;
						}
						radius = (float)Math.Sqrt(Math.Pow(offsetJ, 2) + Math.Pow(offsetK, 2));
						centerX = oldX + offsetI;
						centerY = oldY + offsetJ;
						centerZ = oldZ + offsetK;
						startAngle = GeometryMath.AngleOf(oldY - centerY, oldZ - centerZ, false);
						endAngle = GeometryMath.AngleOf(newY - centerY, newZ - centerZ, false);
						return;

					default:
						return;
				}
			}

			/// <summary>
			/// Creates a motion from the parsed block and adds it to the current block list.
			/// </summary>
			private void CreateMotion(IList<string> blocks)
			{
				// Copies the current parser state into a new MotionBlock and adds the dialect's
				// AxisOffset to every coordinate. currentBlock must already exist; FinishBlock
				// guarantees this by opening a Block2 on the first block.
				currentMotion = new MotionBlock();
				currentMotion.newPath = newPath;
				currentMotion.workPlane = (int)plane;
				currentMotion.toolNumber = tool;
				// Each motion draws the next color from the seeded generator, so colors depend
				// only on motion order.
				currentMotion.color = devDept.Geometry.Utility.GetRandomColor(random);
				currentMotion.startY = oldY + dialect.AxisOffset[1];
				currentMotion.centerY = centerY + dialect.AxisOffset[1];
				currentMotion.endY = newY + dialect.AxisOffset[1];
				currentMotion.sourceText = blockText;
				// blocks gets the source text exactly once per created motion, so its entries line
				// up with the motions across all Block2s.
				blocks.Add(blockText);
				currentMotion.kind = motion;
				currentMotion.clearanceZ = rValue + dialect.AxisOffset[2];
				// arcRadius carries the drilling travel height that CreateEntityCurve uses for
				// DRILL paths.
				currentMotion.arcRadius = drillClearance;
				currentMotion.startX = oldX + dialect.AxisOffset[0];
				currentMotion.endX = newX + dialect.AxisOffset[0];
				// The arc radius travels in sweepAngle, and CreateEntityCurve passes it to Arc as
				// the radius.
				currentMotion.sweepAngle = radius;
				currentMotion.centerX = centerX + dialect.AxisOffset[0];
				currentMotion.startZ = oldZ + dialect.AxisOffset[2];
				currentMotion.endZ = newZ + dialect.AxisOffset[2];
				currentMotion.centerZ = centerZ + dialect.AxisOffset[2];
				currentMotion.hasRotation = hasRotation;
				currentMotion.endRotation = rotation;
				currentMotion.startRotation = previousRotation;
				currentMotion.rotationDirection = rotationDirection;
				currentMotion.spindleSpeed = speed;
				currentMotion.feedRate = feed;
				currentMotion.startAngle = startAngle;
				currentMotion.endAngle = endAngle;
				currentBlock.motions.Add(currentMotion);
			}

			/// <summary>
			/// Reads a number, applying the implicit decimal places when no decimal separator is present.
			/// </summary>
			private float ParseNumber(string text, int numDecPlaces)
			{
				// Text containing the separator resource is parsed as written; otherwise the
				// implied decimals apply. For example, "12345" with 4 places gives 12345 × 10^-4 =
				// 1.2345.
				if (text.Contains(StringResources.GetString(923163917)))
					return devDept.Geometry.Utility.FloatParse(text);

				return (float)(devDept.Geometry.Utility.FloatParse(text) * Math.Pow(10, -numDecPlaces));
			}

			/// <summary>
			/// Parses a toolpath program and fills the block list.
			/// </summary>
			/// <param name="sr">A supplied text reader.</param>
			public void ParseProgram(TextReader sr, List<Block2> convList, IList<string> blocks)
			{
				// Each dialect word is split into a letter, which becomes the Word's letter, and
				// an integer tail, which becomes its value. An empty string or a non-numeric tail
				// throws, and ReadBlocks catches and logs that.
				convertedBlocks = convList;

				// Apply settings
				wordTable.lineNumberWordEntry.SetLetter(dialect.SubprogramCallWord[0]);
				// This entry is filled from SubprogramCallWord, and ParseSection treats a word
				// that matches it as a call to another section.
				wordTable.lineNumberWordEntry.value = int.Parse(dialect.SubprogramCallWord.Substring(1));
				wordTable.programNumberWordEntry.SetLetter(dialect.ProgramNumberWord[0]);
				wordTable.programNumberWordEntry.value = int.Parse(dialect.ProgramNumberWord.Substring(1));
				wordTable.incrementalWord.SetLetter(dialect.IncrementalWord[0]);
				wordTable.incrementalWord.value = int.Parse(dialect.IncrementalWord.Substring(1));
				wordTable.ccwWord.SetLetter(dialect.CcwWord[0]);
				wordTable.ccwWord.value = int.Parse(dialect.CcwWord.Substring(1));
				wordTable.cwWord.SetLetter(dialect.CwWord[0]);
				wordTable.cwWord.value = int.Parse(dialect.CwWord.Substring(1));
				wordTable.absoluteWord.SetLetter(dialect.AbsoluteWord[0]);
				wordTable.absoluteWord.value = int.Parse(dialect.AbsoluteWord.Substring(1));
				wordTable.linearWord.SetLetter(dialect.LinearWord[0]);
				wordTable.linearWord.value = int.Parse(dialect.LinearWord.Substring(1));
				wordTable.rapidWord.SetLetter(dialect.RapidWord[0]);
				wordTable.rapidWord.value = int.Parse(dialect.RapidWord.Substring(1));
				wordTable.motionModeWord.SetLetter(dialect.MotionModeWord[0]);
				// Only the letter of the motion-mode and auxiliary words is used. Their value
				// stays 0, and seenLetters tracks the motion-mode letter.
				wordTable.motionModeWord.value = 0f;
				wordTable.auxiliaryWord.SetLetter(dialect.AuxiliaryWord[0]);
				wordTable.auxiliaryWord.value = 0f;
				wordTable.planeWords[0].SetLetter(dialect.PlaneXYWord[0]);
				wordTable.planeWords[0].value = int.Parse(dialect.PlaneXYWord.Substring(1));
				wordTable.planeWords[1].SetLetter(dialect.PlaneZXWord[0]);
				wordTable.planeWords[1].value = int.Parse(dialect.PlaneZXWord.Substring(1));
				wordTable.planeWords[2].SetLetter(dialect.PlaneYZWord[0]);
				wordTable.planeWords[2].value = int.Parse(dialect.PlaneYZWord.Substring(1));
				wordTable.cutterCompWords[0].SetLetter(dialect.CutterCompWords[0][0]);
				wordTable.cutterCompWords[0].value = int.Parse(dialect.CutterCompWords[0].Substring(1));
				wordTable.cutterCompWords[1].SetLetter(dialect.CutterCompWords[1][0]);
				wordTable.cutterCompWords[1].value = int.Parse(dialect.CutterCompWords[1].Substring(1));

				Section section;
				int i;
				for (i = 0; i <= wordTable.cycleWords.Length - 1; i++)
				{
					// Cycle words of two characters or fewer, such as the empty tenth entry, stay
					// unregistered.
					if (dialect.CycleWords[i].Length > 2)
					{
						wordTable.cycleWords[i].SetLetter(dialect.CycleWords[i][0]);
						wordTable.cycleWords[i].value = int.Parse(dialect.CycleWords[i].Substring(1));
					}
				}

				// Modal state starts fresh for each program: position at the origin, no rotation,
				// absolute mode, rapid motion. lastTool is -1 so that the first finished block
				// sees a tool change and opens a Block2.
				convertedBlocks.Clear();
				colorIndex = 0;
				lastTool = -1;
				newX = 0;
				newY = 0;
				newZ = 0;
				oldX = 0;
				oldY = 0;
				oldZ = 0;
				previousRotation = 0;
				rotation = 0;
				rValue = 0;
				speed = 0;
				feed = 0;
				drillClearance = 0;
				lastFeedZ = 0;
				rotationDirection = 1;
				absoluteMode = true;
				motion = eMoveCommand.GO;
				retractMode = eMoveCommand.GO;

				// Milling machines start in the XY plane, the others in the XZ plane
				if (dialect.PositioningMode == eMachineType.MILL)
					plane = eMoveCommand.GO;
				else
					plane = eMoveCommand.FEED;

				endOfProgramText = dialect.EndOfProgramWord.Trim();
				callText = dialect.SubprogramCallWord.Trim();
				stopText = dialect.ProgramStop.Trim();

				// Comments are removed from the whole text before sectioning, so sections and
				// words are found in comment-free text.
				string parsedText = StripComments(sr.ReadToEnd());

				sections.Clear();

				int startPosition = -1;
				int endPosition = -1;
				section = null;

				// Split the program into sections
				foreach (Match match in regNewGWord.Matches(parsedText))
				{
					// A match starts a new section only if its first character appears in
					// SectionWord. Each section's text runs from its own match to the next
					// section's match, and the section is flagged as end of program if its text
					// contains EndOfProgramWord.
					if (dialect.SectionWord.Contains(match.Value[0].ToString()))
					{
						endPosition = match.Index;
						if (startPosition > -1)
						{
							sections[sections.Count - 1].text = parsedText.Substring(startPosition, endPosition - startPosition).TrimEnd();
							if (sections[sections.Count - 1].text.Contains(dialect.EndOfProgramWord))
								sections[sections.Count - 1].isEndOfProgram = true;
						}

						section = new Section();
						section.isEndOfProgram = false;
						section.position = endPosition;
						section.letter = char.ToUpper(match.Value[0]).ToString();
						// Group 1 of the section regex holds the section number, which FindSection
						// uses for lookups.
						section.number = int.Parse(match.Groups[1].Value);
						sections.Add(section);

						startPosition = match.Index;
					}
				}

				lineCount = 1;

				// A program without section words is parsed as one section, numbered 0, that
				// covers the whole text.
				if (sections.Count == 0)
				{
					section = new Section();
					section.isEndOfProgram = true;
					section.position = 0;
					section.letter = StringResources.GetString(923216359);
					section.number = 0;
					section.text = parsedText;
					sections.Add(section);

					lastTokenLength = parsedText.Length;

					ParseSection(section, blocks);
					return;
				}

				// The last section runs to the end of the text.
				sections[sections.Count - 1].text = parsedText.Substring(startPosition).TrimEnd();
				if (sections[sections.Count - 1].text.Contains(dialect.EndOfProgramWord))
					sections[sections.Count - 1].isEndOfProgram = true;

				// Sections are parsed in file order, so a section already reached through a call
				// is parsed again when its own turn comes.
				foreach (Section s in sections)
				{
					lastTokenLength = s.text.Length;
					ParseSection(s, blocks);
				}
			}

			/// <summary>
			/// Finds the section with the given number.
			/// </summary>
			private Section FindSection(int number)
			{
				foreach (Section s in sections)
				{
					if (s.number == number)
						return s;
				}
				return null;
			}

			/// <summary>
			/// Parses the words of a section, following subprogram calls.
			/// </summary>
			private void ParseSection(Section section, IList<string> blocks)
			{
				// visitCount counts every entry into the section, calls included, and bounds the
				// recursion below.
				section.visitCount++;
				int indexStart = 0;

				foreach (Match m1 in regMatchWords.Matches(section.text))
				{
					// A separator match ends a block: the text since the previous separator
					// becomes blockText, FinishBlock turns the collected words into a motion, and
					// the per-block letter flags are cleared.
					if (m1.Value == StringResources.GetString(923156690))
					{
						lineCount++;

						// The block text ends at the separator match, without a trailing carriage
						// return.
						blockText = section.text.Substring(indexStart, m1.Index - indexStart).TrimEnd('\r');
						FinishBlock(blocks);

						if (positionCallback != null)
							positionCallback(m1.Index, lastTokenLength);

						System.Array.Clear(seenLetters, 0, 27);
						// The next block's text begins one character past the separator's index.
						indexStart = m1.Index + 1;
					}
					else if (IsComment(m1))
					{
						// A comment match may span lines, and each newline inside it advances
						// lineCount.
						lineCount += m1.Value.Split('\n').Length - 1;
					}
					else
					{
						// A lone comment delimiter counts as a line and is otherwise ignored.
						if (dialect.CommentDelimiters.Contains(m1.Value[0].ToString()))
						{
							lineCount++;
						}
						else
						{
							currentWord.SetLetter(char.ToUpper(m1.Value[0]));
							currentWord.text = m1.Groups[1].Value;
							// value is parsed only when the word carries a number; otherwise it
							// keeps the previous word's value, and ApplyWord ignores the word.
							if (!string.IsNullOrEmpty(currentWord.text))
								currentWord.value = devDept.Geometry.Utility.FloatParse(m1.Groups[1].Value);

							// A call word jumps to the section whose number is in group 1 of the
							// following match, which is parsed recursively before this loop
							// continues. Modal state carries straight through the call.
							if (currentWord.Matches(wordTable.lineNumberWordEntry))
							{
								Section next = FindSection(int.Parse(m1.NextMatch().Groups[1].Value));

								// Unknown section numbers are ignored. Once the target has been
								// entered more than 100 times, return ends the current section's
								// parse as well.
								if (next != null)
								{
									// Sanity check to prevent endless recursion
									if (next.visitCount > 100)
										return;

									ParseSection(next, blocks);
								}
							}
							else
								ApplyWord();
						}
					}
				}
			}

			/// <summary>
			/// Completes the current block and creates its motion.
			/// </summary>
			private void FinishBlock(IList<string> blocks)
			{
				// A block whose words set no flag, such as a blank line, produces no motion and no
				// Blocks entry.
				if (!seenLetters[(int)WordLetter.ANY])
					return;

				if (seenLetters[(int)WordLetter.X])
				{
					// Incremental values are added to the previous end point. With LATHE_DIAMETER,
					// the resulting X is then halved.
					if (!absoluteMode)
						newX += oldX;
					if (dialect.PositioningMode == eMachineType.LATHE_DIAMETER)
						newX /= 2f;
				}
				if (seenLetters[(int)WordLetter.Y] && !absoluteMode)
					newY += oldY;
				if (seenLetters[(int)WordLetter.Z] && !absoluteMode)
					newZ += oldZ;

				// A word with the motion-mode letter marks the block as rotary. In LINEAR mode, an
				// incremental angle is added to the previous one. In modulo incremental mode, the
				// increment's sign gives the direction. In modulo absolute mode, the start shifts
				// by a turn when the two angles lie in different halves, and the direction follows
				// which angle is larger.
				if (seenLetters[(int)wordTable.motionModeWord.code])
				{
					hasRotation = true;
					if (dialect.ArcAngleMode == eArcAngleMode.LINEAR)
					{
						if (!absoluteMode)
							rotation += previousRotation;
					}
					else if (!absoluteMode)
					{
						rotationDirection = Math.Sign(rotation);
						rotation += previousRotation;
					}
					else
					{
						// For example, previous π/6 and new 5π/3: the new angle is past π and the
						// previous one below it, so previous becomes π/6 + 2π. That is larger than
						// the new angle, so the direction is -1.
						if (Math.Abs(rotation % (2 * (float)Math.PI)) > Math.PI && Math.Abs(previousRotation % (2 * (float)Math.PI)) < Math.PI)
							previousRotation += 2 * (float)Math.PI;
						else if (Math.Abs(rotation % (2 * (float)Math.PI)) < Math.PI && Math.Abs(previousRotation % (2 * (float)Math.PI)) > Math.PI)
							previousRotation -= 2 * (float)Math.PI;

						if (rotation < previousRotation)
							rotationDirection = -1;
						else
							rotationDirection = 1;
					}
				}

				// A clockwise arc needs startAngle above endAngle, so 2π is added when it is not,
				// and the difference is then the clockwise sweep. For example, start 0 and end π/2
				// become start 2π, a sweep of 3π/2.
				if (motion == eMoveCommand.ARC_CW)
				{
					ComputeArcCenter();
					if (startAngle <= endAngle)
						startAngle += 2 * (float)Math.PI;
					// Helical motion in the XY plane
					if (offsetK > 0f & plane == eMoveCommand.GO)
					{
						// K is scaled by the sweep as the Z rise per full turn. For example, K 2
						// over a half turn adds 1 to newZ.
						if (startAngle == endAngle)
							newZ += offsetK;
						else
							newZ += offsetK * Math.Abs(startAngle - endAngle) / (2 * (float)Math.PI);
					}
				}

				// A counter-clockwise arc needs endAngle above startAngle, hence this mirror-image
				// adjustment.
				if (motion == eMoveCommand.ARC_CCW)
				{
					ComputeArcCenter();
					if (endAngle <= startAngle)
						endAngle += 2 * (float)Math.PI;
					// Helical motion in the XY plane
					if (offsetK > 0f & plane == eMoveCommand.GO)
					{
						if (startAngle == endAngle)
							newZ += offsetK;
						else
							newZ += offsetK * Math.Abs(startAngle - endAngle) / (2 * (float)Math.PI);
					}
				}

				// A tool change starts a new block
				if (lastTool != tool)
				{
					// Every Block2 is created here and gets its first motion from the CreateMotion
					// call below, so no Block2 is ever empty.
					currentBlock = new Block2(tool);
					convertedBlocks.Add(currentBlock);
					newPath = true;

					// colorIndex runs 10, 11 and so on up to 15, then wraps to 1.
					if (colorIndex == 0)
						colorIndex = 9;
					colorIndex++;
					if (colorIndex > 15)
						colorIndex = 1;

					if (progressCallback != null)
						progressCallback(tool);
				}

				// Switching between rapid and non-rapid motion also starts a new path.
				if (previousMotion == eMoveCommand.GO & motion > eMoveCommand.GO | previousMotion > eMoveCommand.GO & motion == eMoveCommand.GO)
					newPath = true;

				// A non-rapid move records its final Z, which drilling cycles and the first cycle
				// word in ApplyWord read.
				if (motion > eMoveCommand.GO)
					lastFeedZ = newZ;

				CreateMotion(blocks);

				// Prepare next
				previousMotion = eMoveCommand.GO;
				// Recording the tool here is what lets a later T word with a different value open
				// a new Block2.
				lastTool = tool;
				hasRotation = false;
				previousRotation = rotation;
				// Clearing the offsets stops an I, J or K from carrying into the next block, while
				// the end point becomes the next block's start.
				offsetI = 0f;
				offsetJ = 0f;
				offsetK = 0f;
				oldX = newX;
				oldY = newY;
				oldZ = newZ;
			}

			/// <summary>
			/// Applies the current word to the parser state.
			/// </summary>
			private void ApplyWord()
			{
				// A word without a number is ignored entirely and sets no flag.
				if (string.IsNullOrEmpty(currentWord.text))
					return;

				int i = 0;
				// The letter is flagged before the switch, so a word using the motion-mode letter
				// already finds its own flag set and is read by the rotation branch of the default
				// case.
				seenLetters[(int)currentWord.code] = true;

				switch (currentWord.code)
				{
					case WordLetter.X:
						seenLetters[(int)WordLetter.ANY] = true;
						// Coordinates use the dialect's implicit decimals, while S, F and T below
						// take the word's plain value.
						newX = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						return;
					case WordLetter.Y:
						seenLetters[(int)WordLetter.ANY] = true;
						newY = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						return;
					case WordLetter.Z:
						seenLetters[(int)WordLetter.ANY] = true;
						newZ = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						return;
					case WordLetter.I:
						seenLetters[(int)WordLetter.ANY] = true;
						offsetI = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						if (dialect.PositioningMode == eMachineType.LATHE_DIAMETER && dialect.AbsoluteArcCenter)
							offsetI /= 2f;
						return;
					case WordLetter.J:
						seenLetters[(int)WordLetter.ANY] = true;
						offsetJ = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						return;
					case WordLetter.K:
						seenLetters[(int)WordLetter.ANY] = true;
						offsetK = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						return;
					case WordLetter.R:
						seenLetters[(int)WordLetter.ANY] = true;
						rValue = ParseNumber(currentWord.text, dialect.ImplicitDecimals);
						radiusWord = rValue;
						return;
					case WordLetter.S:
						seenLetters[(int)WordLetter.ANY] = true;
						speed = currentWord.value;
						return;
					case WordLetter.F:
						seenLetters[(int)WordLetter.ANY] = true;
						feed = currentWord.value;
						return;
					case WordLetter.T:
						seenLetters[(int)WordLetter.ANY] = true;
						tool = currentWord.value;
						return;
					default:
						// Once the motion-mode letter has appeared in the block, every word that
						// reaches the default case is read as an angle in degrees, using
						// AngleDecimals, and converted to radians. A text starting with the
						// resource prefix sets the direction to -1.
						if (seenLetters[(int)wordTable.motionModeWord.code])
						{
							seenLetters[(int)WordLetter.ANY] = true;
							rotation = (float)devDept.Geometry.Utility.DegToRad(ParseNumber(currentWord.text, dialect.AngleDecimals));
							if (currentWord.text.StartsWith(StringResources.GetString(923172393)))
								rotationDirection = -1;
							return;
						}

						if (currentWord.Matches(wordTable.incrementalWord))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							absoluteMode = true;
							return;
						}
						if (currentWord.Matches(wordTable.absoluteWord))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							absoluteMode = false;
							return;
						}
						if (currentWord.Matches(wordTable.rapidWord))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							motion = eMoveCommand.GO;
							return;
						}
						if (currentWord.Matches(wordTable.linearWord))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							motion = eMoveCommand.FEED;
							return;
						}
						// Arc directions are swapped in the XZ plane
						if (currentWord.Matches(wordTable.cwWord))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							if (plane == eMoveCommand.FEED)
								motion = eMoveCommand.ARC_CCW;
							else
								motion = eMoveCommand.ARC_CW;
							return;
						}
						if (currentWord.Matches(wordTable.ccwWord))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							if (plane == eMoveCommand.FEED)
								motion = eMoveCommand.ARC_CW;
							else
								motion = eMoveCommand.ARC_CCW;
							return;
						}
						// The first cycle word switches motion back to rapid and moves Z to
						// lastFeedZ or to the R value, depending on retractMode.
						if (currentWord.Matches(wordTable.cycleWords[0]))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							motion = eMoveCommand.GO;
							if (retractMode == eMoveCommand.GO)
								newZ = lastFeedZ;
							else
								newZ = rValue;
							return;
						}
						// The two retract words choose between lastFeedZ (GO) and the R value
						// (FEED). A drilling motion already in force is switched to DRILL or
						// DRILL_R to match.
						if (currentWord.Matches(wordTable.cutterCompWords[0]))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							retractMode = eMoveCommand.GO;
							if (motion > eMoveCommand.ARC_CCW)
								motion = eMoveCommand.DRILL + (int)retractMode;
							return;
						}
						if (currentWord.Matches(wordTable.cutterCompWords[1]))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							retractMode = eMoveCommand.FEED;
							if (motion > eMoveCommand.ARC_CCW)
								motion = eMoveCommand.DRILL + (int)retractMode;
							return;
						}
						if (currentWord.Matches(wordTable.planeWords[0]))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							plane = eMoveCommand.GO;
							return;
						}
						if (currentWord.Matches(wordTable.planeWords[1]))
						{
							seenLetters[(int)WordLetter.ANY] = true;
							plane = eMoveCommand.FEED;
							return;
						}
						if (currentWord.Matches(wordTable.planeWords[2]))
						{
							plane = eMoveCommand.ARC_CW;
							seenLetters[(int)WordLetter.ANY] = true;
							return;
						}

						// The remaining cycle words start drilling. The value check skips
						// unregistered slots, which keep letter A and value 0 and would otherwise
						// match an A word with value 0.
						for (i = 1; i <= wordTable.cycleWords.Length - 1; i++)
						{
							if (wordTable.cycleWords[i].value != 0f && currentWord.Matches(wordTable.cycleWords[i]))
							{
								// Retract mode GO gives DRILL, which travels at lastFeedZ; FEED
								// gives DRILL_R, which travels at the R value.
								motion = eMoveCommand.DRILL + (int)retractMode;
								if (motion == eMoveCommand.DRILL)
									drillClearance = lastFeedZ;
								if (motion == eMoveCommand.DRILL_R)
									drillClearance = rValue;
								seenLetters[(int)WordLetter.ANY] = true;
								return;
							}
						}
						break;
				}
			}

			internal bool IsComment(Match match)
			{
				// A comment is a match whose named comment group succeeded; the group name comes
				// from the resources.
				return match.Groups[StringResources.GetString(923154072)].Success;
			}

			/// <summary>
			/// Sets the machine and compiles the matching regular expressions.
			/// </summary>
			public void Configure(Dialect mad)
			{
				// The dialect is stored even when null, in which case no regex is built.
				// ParseProgram needs a non-null dialect and both regexes.
				dialect = mad;

				if (mad == null)
					return;

				string specialCharsInHeaderCode = string.Empty;
				string sectionChars;

				// Each comment delimiter is escaped, so characters that have a meaning in regex
				// syntax match literally.
				foreach (char c in dialect.CommentDelimiters.ToCharArray())
				{
					specialCharsInHeaderCode += Regex.Escape(c.ToString());
				}

				BuildNumberPrefix();

				// Compile the matching regex
				regMatchWords = new Regex(GetNumberPrefix() + StringResources.GetString(923207695) + specialCharsInHeaderCode + StringResources.GetString(923216348),
					RegexOptions.IgnoreCase | RegexOptions.Compiled);

				// Compile the section regex
				sectionChars = Regex.Escape(dialect.SectionWord);
				// Section matching is case-sensitive, unlike word matching, and uses the escaped
				// SectionWord characters.
				regNewGWord = new Regex(GetNumberPrefix() + StringResources.GetString(923207695) + sectionChars + StringResources.GetString(923216300),
					RegexOptions.Compiled);
			}

			private string GetNumberPrefix()
			{
				// A non-empty number prefix is followed by a resource separator, and an empty
				// prefix adds nothing to either regex.
				if (numberPrefix.Length > 0)
					return numberPrefix + StringResources.GetString(923195525);

				return string.Empty;
			}

			private void BuildNumberPrefix()
			{
				// Adds one pattern fragment for each special character the dialect lists, with a
				// resource separator between fragments, and three of the fragments also get the
				// shared suffix. A non-empty result is wrapped in resource-provided opening and
				// closing strings.
				string suffix = StringResources.GetString(923216284);
				numberPrefix = string.Empty;
				string chars = dialect.SpecialCharacters;

				if (chars.Contains(StringResources.GetString(923216275)) | chars.Contains(StringResources.GetString(923216265)))
					numberPrefix = StringResources.GetString(923216256);

				if (chars.Contains(StringResources.GetString(923216239)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix += StringResources.GetString(923216230);
				}

				if (chars.Contains(StringResources.GetString(923162127)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix += StringResources.GetString(923216215);
				}

				if (chars.Contains(StringResources.GetString(923188917)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix += StringResources.GetString(923216199);
				}

				if (chars.Contains(StringResources.GetString(923216183)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix += StringResources.GetString(923216174);
				}

				if (chars.Contains(StringResources.GetString(923196362)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix = numberPrefix + StringResources.GetString(923216163) + suffix;
				}

				if (chars.Contains(StringResources.GetString(923144987)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix = numberPrefix + StringResources.GetString(923216153) + suffix;
				}

				if (chars.Contains(StringResources.GetString(923163797)))
				{
					if (numberPrefix.Length > 0)
						numberPrefix += StringResources.GetString(923195525);
					numberPrefix = numberPrefix + StringResources.GetString(923216143) + suffix;
				}

				if (numberPrefix.Length > 0)
					numberPrefix = StringResources.GetString(923216133) + numberPrefix + StringResources.GetString(923163380);
			}

			public string StripComments(string text)
			{
				// Removes every match of the resource pattern from the whole text before it is
				// split into sections.
				return Regex.Replace(text, StringResources.GetString(923216115), string.Empty, RegexOptions.Compiled);
			}

			/// <summary>
			/// A numbered part of the program.
			/// </summary>
			internal sealed class Section
			{
				/// <summary>
				/// letter and number come from the section match, and position is the match's index
				/// in the stripped text.
				/// </summary>
				public bool isEndOfProgram;
				public string letter;
				public int number;
				public int position;
				public string text;
				/// <summary>
				/// Counts entries across the whole program and is what the recursion limit in
				/// ParseSection checks.
				/// </summary>
				public int visitCount;

				public Section() { }
			}

			/// <summary>
			/// Called with the new tool number whenever FinishBlock opens a Block2.
			/// </summary>
			public delegate void ProgressCallback(float tool);

			/// <summary>
			/// The values index seenLetters directly, and ANY at 26 flags a block in which any word
			/// was applied.
			/// </summary>
			public enum WordLetter : int
			{
				A = 0,
				B = 1,
				C = 2,
				D = 3,
				E = 4,
				F = 5,
				G = 6,
				H = 7,
				I = 8,
				J = 9,
				K = 10,
				L = 11,
				M = 12,
				N = 13,
				O = 14,
				P = 15,
				Q = 16,
				R = 17,
				S = 18,
				T = 19,
				U = 20,
				V = 21,
				W = 22,
				X = 23,
				Y = 24,
				Z = 25,
				ANY = 26,
			}

			/// <summary>
			/// Receives the separator's index within the section text and the section's text
			/// length.
			/// </summary>
			public delegate void PositionCallback(int position, int length);
		}

		/// <summary>
		/// The words recognized by the parser.
		/// </summary>
		private sealed class WordTable
		{
			/// <summary>
			/// ParseProgram fills these from the dialect. Array slots it skips keep the default
			/// Word, with code A and value 0.
			/// </summary>
			public Word auxiliaryWord;
			public Word rapidWord;
			public Word linearWord;
			public Word ccwWord;
			public Word cwWord;
			public Word absoluteWord;
			public Word incrementalWord;
			public Word motionModeWord;
			public Word lineNumberWordEntry;
			public Word programNumberWordEntry;
			public Word[] cycleWords = new Word[10];
			public Word[] cutterCompWords = new Word[2];
			public Word[] planeWords = new Word[3];

			public WordTable() { }
		}

		/// <summary>
		/// The motions of a tool.
		/// </summary>
		private sealed class Block2
		{
			/// <summary>
			/// toolNumber is the tool that was active when the block opened, and CreateEntity
			/// stores it as the entity's data.
			/// </summary>
			public float toolNumber;
			public List<MotionBlock> motions;

			public Block2(float toolNumber)
			{
				this.toolNumber = toolNumber;
				motions = new List<MotionBlock>();
			}
		}

		/// <summary>
		/// A parsed word of a line.
		/// </summary>
		private struct Word
		{
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			private char letter;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public float value;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public string text;
			[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
			public Parser.WordLetter code;

			/// <summary>
			/// Gets the letter of the word.
			/// </summary>
			public char GetLetter() { return letter; }

			/// <summary>
			/// Sets the letter of the word.
			/// </summary>
			public void SetLetter(char newLetter)
			{
				letter = newLetter;
				// code is the WordLetter named by the letter, and Enum.Parse throws when no member
				// has that name.
				code = (Parser.WordLetter)Enum.Parse(typeof(Parser.WordLetter), letter.ToString());
			}

			/// <summary>
			/// Checks another word for the same letter and value.
			/// </summary>
			public bool Matches(Word other)
			{
				// Two words match when both the letter code and the numeric value are equal. The
				// text is not compared, so codes written with and without leading zeros match
				// alike.
				return other.code == code & other.value == value;
			}
		}
	}
}
