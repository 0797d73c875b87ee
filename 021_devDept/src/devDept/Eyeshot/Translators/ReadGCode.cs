/*
 * Reads a G-code program from a file or stream and turns it into Eyeshot Toolpath entities, at
 * most one per tool group. ReadToolpaths loads the default machine profile, configures GCodeParser
 * with it and lets ParseProgram split the text into program lines and blocks. CompleteBlock turns
 * each finished block into a MotionRecord and opens a new ToolGroup whenever the tool number
 * changes. CreateToolpath then converts each group's records to curves through CreateCurve, which
 * hands arcs to CreateArc and rotary moves to CreateRotaryPath, and maps those curves to linear or
 * circular motions. The static angleStep, set through ArcQuality from each arc's radius, controls
 * how densely arcs and rotary paths are tessellated and is shared by all readers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadGCode : ReadFileAsync
	{
		/// <summary>
		/// Reads from a named file; dogLeg chooses whether rapid moves are drawn as the three-leg
		/// path built in CreateCurve or as one straight line.
		/// </summary>
		public ReadGCode(string fileName, bool dogLeg = true) : base(fileName)
		{
			dogLegMoves = dogLeg;
		}
		/// <summary>
		/// Same as the file constructor but reads from an already open stream, which ReadToolpaths
		/// closes through CloseStream when done.
		/// </summary>
		public ReadGCode(Stream stream, bool dogLeg = true) : base(stream)
		{
			dogLegMoves = dogLeg;
		}
		/// <summary>
		/// Divides the arc radius before CreateCurve scales it by 360, so the requested quality is
		/// radius * 180; for example a radius of 0.5 asks for 90 steps per full turn.
		/// </summary>
		private readonly static float arcDivisor = 2f;
		/// <summary>
		/// Angle in radians between polyline vertices of tessellated arcs and rotary moves; the
		/// starting value equals 2π/16, which is what ArcQuality gives for its minimum of 16. Being
		/// static, it is shared by every reader and keeps whatever value the last arc set.
		/// </summary>
		private static float angleStep = 0.3926991f;
		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				return supportedLinearUnitsType.Millimeters;
			}
		}
		/// <summary>
		/// Entry point run by the background worker; the parsing itself happens in ReadToolpaths.
		/// </summary>
		public override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
		{
			EmbeddedResources.GetSharedSource().dji(EmbeddedResources.GetResourceStream(), "", null);
			ReadToolpaths(worker, doWorkEventArgs);
		}
		/// <summary>
		/// Parses the whole stream into tool groups first and only then builds entities, reporting
		/// progress once per group. Entities is assigned only when the loop finishes without
		/// cancellation; on cancellation, or on any exception (whose message goes to errorLog),
		/// Result stays false. The stream is closed in every case.
		/// </summary>
		private void ReadToolpaths(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs eventArgs)
		{
			bool success = false;
			try
			{
				List<Entities.Entity> result = [];
				GCodeParser parser = new();
				// A fresh ProfileSet with the defaults is loaded for each read, so the active
				// profile is the first default profile; Configure must run before ParseProgram
				// because ParseProgram reads the parser's Machine and regular expressions.
				profileSet = new ProfileSet();
				profileSet.LoadDefaults();
				parser.Configure(profileSet.Active);
				List<ToolGroup> groups = [];
				parser.ParseProgram(new StreamReader(Stream), groups);
				bool cancelled = false;
				int count = groups.Count;
				for (int i = 0; i < count; i++)
				{
					ToolGroup group = groups[i];
					// CreateToolpath returns null when the group produced no motions, for example
					// when it holds only zero-length rapids; such groups are dropped.
					Entities.Entity entity = CreateToolpath(group.Motions);
					if (entity is not null)
					{
						// The tool number is stored on the entity as a boxed float.
						entity.EntityData = group.ToolNumber;
						result.Add(entity);
					}
					// A false return signals cancellation; the entities gathered so far are then
					// discarded.
					if (!base.UpdateProgressAndCheckCancelled(i, count, base.ParsingText, worker, eventArgs, false))
					{
						cancelled = true;
						break;
					}
				}
				if (!cancelled)
				{
					Entities = new Entities.Entity[result.Count];
					for (int i = 0; i < result.Count; i++)
					{
						Entities[i] = result[i];
					}
					success = true;
				}
			}
			catch (Exception e)
			{
				errorLog.AppendLine(e.Message);
				errorLog.AppendLine();
			}
			finally
			{
				base.CloseStream();
			}
			base.Result = success;
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ProfileSet profileSet;

		/// <summary>
		/// Converts a steps-per-turn count into angleStep, clamping the count to 16..720. Example:
		/// 180 gives angleStep = 2π/180, about 0.0349 rad, and 1000 is clamped to 720. Only a
		/// setter exists, so the count itself is not kept.
		/// </summary>
		[System.ComponentModel.Category("Custom")]
		[System.ComponentModel.Description("Sets the quality of arcs. >=16 AND <=720")]
		[System.ComponentModel.DefaultValue(16)]
		private static int ArcQuality
		{
			set
			{
				if (value < 16)
				{
					value = 16;
				}
				if (value > 720)
				{
					value = 720;
				}
				angleStep = 6.2831855f / value;
			}
		}
		/// <summary>
		/// Converts one tool group's records to toolpath motions in order. A Line or an Arc becomes
		/// one LinearMotion or CircularMotion. A LinearPath, as produced for dog-leg rapids, cycles
		/// and tessellated arcs, becomes one LinearMotion per pair of consecutive vertices, so n
		/// vertices give n-1 motions. Null curves match none of the cases and are skipped. Each
		/// motion carries the record's spindle speed, feed rate and block text.
		/// </summary>
		private Entities.Entity CreateToolpath(List<MotionRecord> records)
		{
			int i = 0;
			Entities.Entity entity = null;
			List<Entities.Toolpath.Motion> list = new(records.Count);
			for (; i < records.Count; i++)
			{
				// asArc is true here, so planar arcs come back as Arc entities rather than
				// polylines.
				Entities.ICurve curve = CreateCurve(records[i], true);
				if (curve is Entities.Line line)
				{
					list.Add(new Entities.Toolpath.LinearMotion(line.StartPoint, line.EndPoint, GetMotionType(records[i]), records[i].SpindleSpeed, records[i].FeedRate, records[i].Command));
				}
				else
				{
					if (curve is Entities.Arc arc)
					{
						list.Add(new Entities.Toolpath.CircularMotion(arc.Plane, arc.Radius, arc.Domain, GetMotionType(records[i]), records[i].SpindleSpeed, records[i].FeedRate, records[i].Command));
					}
					else
					{
						if (curve is Entities.LinearPath vertices)
						{
							for (int j = 0; j < vertices.Vertices.Length - 1; j++)
							{
								var p1 = vertices.Vertices[j];
								var p2 = vertices.Vertices[j + 1];

								list.Add(new Entities.Toolpath.LinearMotion(p1, p2, GetMotionType(records[i]), records[i].SpindleSpeed, records[i].FeedRate, records[i].Command));
							}
						}
					}
				}
			}
			// records[0] always exists, because CompleteBlock creates a group and adds its first
			// record in the same call; the tool number and color of that first record apply to the
			// whole toolpath.
			Entities.Toolpath toolpath = new(list, (int)records[0].ToolNumber);
			if (list.Count > 0)
			{
				entity = toolpath;
			}
			if (entity is not null)
			{
				entity.ColorMethod = colorMethodType.byEntity;
				entity.Color = records[0].DisplayColor;

			}
			return entity;
		}
		/// <summary>
		/// Takes the motion type from the first recognized G word in the record's block text; when
		/// the block has none (ParseMotionCode returns -1), the previous type is kept.
		/// lastMotionType carries over between records and groups, so a block holding only
		/// coordinates inherits the type of the block before it.
		/// </summary>
		private motionType GetMotionType(MotionRecord record)
		{
			int code = ParseMotionCode(record.Command);
			motionType type = this.lastMotionType;
			switch (code)
			{
				case 0:
					type = motionType.G00;
					break;
				case 1:
					type = motionType.G01;
					break;
				case 2:
					type = motionType.G02;
					break;
				case 3:
					type = motionType.G03;
					break;
				case 81:
					type = motionType.G81;
					break;
				case 82:
					type = motionType.G82;
					break;
				case 83:
					type = motionType.G83;
					break;
				case 84:
					type = motionType.G84;
					break;
			}
			this.lastMotionType = type;
			return type;
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private motionType lastMotionType;
		/// <summary>
		/// Splits the block on spaces and reads the digits after each word that starts with G.
		/// Example: "G01" has no non-digit, so end becomes Length-1 = 2 and Substring(1, 2) gives
		/// "01", code 1; "G1X" stops at X with end = 1 and gives "1". Returns the first code among
		/// 0-3 and 81-84, or -1. A G followed directly by a non-digit or by nothing makes int.Parse
		/// throw, which ReadToolpaths catches and logs.
		/// </summary>
		private int ParseMotionCode(string command)
		{
			string[] words = command.Split((char[])[' ']);
			for (int i = 0; i < words.Length; i++)
			{
				if (words[i].StartsWith("G"))
				{
					int end = 0;
					for (int j = 1; j < words[i].Length; j++)
					{
						if (!char.IsDigit(words[i][j]))
						{
							end = j - 1;
							break;
						}
					}
					if (end == 0)
					{
						end = words[i].Length - 1;
					}
					int code = int.Parse(words[i].Substring(1, end));
					if (code is 0 or 1 or 2 or 3 or 81 or 82 or 83 or 84)
					{
						return code;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Builds the geometry for one record by its Kind: rapids (G0), linear moves (G1), arcs (G2
		/// passes direction -1 and G3 passes 1 to CreateArc) and the two cycle kinds G4 and G5.
		/// Rotary records of the non-arc kinds go through CreateRotaryPath. Each returned curve
		/// gets the record's color, and null means there is nothing to draw.
		/// </summary>
		private Entities.ICurve CreateCurve(MotionRecord record, bool asArc)
		{
			// A rapid that does not move is dropped; zero-length moves of other kinds still
			// produce a curve.
			if (record.Kind == MotionKind.G0 & ((record.StartX == record.EndX) & (record.StartY == record.EndY) & (record.StartZ == record.EndZ)))
			{
				return (null);
			}

			Entities.ICurve curve = null;
			float
				dx = 0f,
				dy = 0f,
				dz = 0f;
			switch (record.Kind)
			{
				case MotionKind.G0:
					if (record.IsHelical)
					{
						curve = CreateRotaryPath(record.EndX, record.StartX, record.EndY, record.StartY, record.EndZ, record.StartZ, record.AngleStart, record.AngleDelta, record.Direction, record.Command);
					}
					else if (dogLegMoves)
					{
						// Dog-leg rapid: all moving axes advance together by the same distance
						// until the axis with the shortest travel arrives, then the other two go
						// on together until the middle one arrives, and the last axis finishes
						// alone. Example: from (0,0,0) to (3,5,10), dx ≤ dy ≤ dz, so the corners
						// are (3,3,3) and (3,5,5) before the end point (3,5,10).
						int signX = Math.Sign(record.EndX - record.StartX);
						int signY = Math.Sign(record.EndY - record.StartY);
						int signZ = Math.Sign(record.EndZ - record.StartZ);
						dx = Math.Abs(record.EndX - record.StartX);
						dy = Math.Abs(record.EndY - record.StartY);
						dz = Math.Abs(record.EndZ - record.StartZ);

						float x2 = 0, y2 = 0, z2 = 0, x3 = 0, y3 = 0, z3 = 0;

						// The six branches cover every ordering of dx, dy and dz; with ties the
						// earlier branch wins and some legs have zero length.
						if ((dx <= dy) & (dy <= dz))
						{
							x2 = record.EndX;
							y2 = record.StartY + (dx * signY);
							z2 = record.StartZ + (dx * signZ);

							x3 = record.EndX;
							y3 = record.EndY;
							z3 = record.StartZ + (dy * signZ);
						}
						else if ((dx <= dz) & (dz <= dy))
						{
							x2 = record.EndX;
							y2 = record.StartY + (dx * signY);
							z2 = record.StartZ + (dx * signZ);

							x3 = record.EndX;
							y3 = record.StartY + (dz * signY);
							z3 = record.EndZ;
						}
						else if ((dz <= dy) & (dy <= dx))
						{
							x2 = record.StartX + (dz * signX);
							y2 = record.StartY + (dz * signY);
							z2 = record.EndZ;

							x3 = record.StartX + (dy * signX);
							y3 = record.EndY;
							z3 = record.EndZ;
						}
						else if ((dz <= dx) & (dx <= dy))
						{
							x2 = record.StartX + (dz * signX);
							y2 = record.StartY + (dz * signY);
							z2 = record.EndZ;

							x3 = record.EndX;
							y3 = record.StartY + (dx * signY);
							z3 = record.EndZ;
						}
						else if ((dy <= dz) & (dz <= dx))
						{
							x2 = record.StartX + (dy * signX);
							y2 = record.EndY;
							z2 = record.StartZ + (dy * signZ);

							x3 = record.StartX + (dz * signX);
							y3 = record.EndY;
							z3 = record.EndZ;
						}
						else if ((dy <= dx) & (dx <= dz))
						{
							x2 = record.StartX + (dy * signX);
							y2 = record.EndY;
							z2 = record.StartZ + (dy * signZ);

							x3 = record.EndX;
							y3 = record.EndY;
							z3 = record.StartZ + (dx * signZ);
						}

						curve = new Entities.LinearPath(
							new Geometry.Point3D(record.StartX, record.StartY, record.StartZ),
							new Geometry.Point3D(x2, y2, z2),
							new Geometry.Point3D(x3, y3, z3),
							new Geometry.Point3D(record.EndX, record.EndY, record.EndZ));
					}
					else
					{
						curve = (new Entities.Line(new Geometry.Point3D(record.StartX, record.StartY, record.StartZ), new Geometry.Point3D(record.EndX, record.EndY, record.EndZ)));
					}
					break;
				// ApplyWord sets motion to 4 + returnMode, so G4 is the cycle kind while
				// returnMode is G0 and G5 while it is G1.
				case MotionKind.G4:
				case MotionKind.G5:
					List<Geometry.Point3D> vertices = new();

					float xCross = 0f, yCross = 0f;

					int stepX = Math.Sign(record.EndX - record.StartX);
					int stepY = Math.Sign(record.EndY - record.StartY);

					dx = Math.Abs(record.EndX - record.StartX);
					dy = Math.Abs(record.EndY - record.StartY);

					if (record.IsHelical)
					{
						// The rotary part runs at a fixed height, ReferenceZ for G4 and RetractZ
						// for G5, and a vertical leg to RetractZ is appended. CreateRotaryPath
						// always returns a LinearPath, so the cast holds.
						Entities.LinearPath linearPath;

						if (record.Kind == MotionKind.G4)
						{
							linearPath = (Entities.LinearPath)(CreateRotaryPath(record.EndX, record.StartX, record.EndY, record.StartY, record.ReferenceZ, record.ReferenceZ, record.AngleStart, record.AngleDelta, record.Direction, record.Command));
						}
						else
						{
							linearPath = (Entities.LinearPath)(CreateRotaryPath(record.EndX, record.StartX, record.EndY, record.StartY, record.RetractZ, record.RetractZ, record.AngleStart, record.AngleDelta, record.Direction, record.Command));
						}

						vertices.AddRange(linearPath.Vertices);

						vertices.Add(new Geometry.Point3D(record.EndX, record.EndY, record.RetractZ));
					}
					else
					{
						// The XY move is split into a 45-degree leg that covers the shorter axis
						// distance and a straight leg along the longer axis. Example: from (0,0)
						// to (4,10) the cross point is (4,4); when dx equals dy both branches give
						// the end point itself.
						if (dx <= dy)
						{
							xCross = (record.StartX + (dx * stepX));
							yCross = (record.StartY + (dx * stepY));
						}

						if (dx >= dy)
						{
							xCross = (record.StartX + (dy * stepX));
							yCross = (record.StartY + (dy * stepY));
						}

						// G4 travels at ReferenceZ and then drops to RetractZ over the target; G5
						// first rises from StartZ to RetractZ and travels at that height. Both
						// paths end at the record's EndZ, which is appended below.
						if (record.Kind == MotionKind.G4)
						{
							vertices.Add(new Geometry.Point3D(record.StartX, record.StartY, record.ReferenceZ));
							vertices.Add(new Geometry.Point3D(xCross, yCross, record.ReferenceZ));
							vertices.Add(new Geometry.Point3D(record.EndX, record.EndY, record.ReferenceZ));
							vertices.Add(new Geometry.Point3D(record.EndX, record.EndY, record.RetractZ));
						}
						else
						{
							vertices.Add(new Geometry.Point3D(record.StartX, record.StartY, record.StartZ));
							vertices.Add(new Geometry.Point3D(record.StartX, record.StartY, record.RetractZ));
							vertices.Add(new Geometry.Point3D(xCross, yCross, record.RetractZ));
							vertices.Add(new Geometry.Point3D(record.EndX, record.EndY, record.RetractZ));
						}
					}

					vertices.Add(new Geometry.Point3D(record.EndX, record.EndY, record.EndZ));
					curve = new Entities.LinearPath(vertices);
					break;
				case MotionKind.G1:
					if (record.IsHelical)
					{
						curve = CreateRotaryPath(record.EndX, record.StartX, record.EndY, record.StartY, record.EndZ, record.StartZ, record.AngleStart, record.AngleDelta, record.Direction, record.Command);
					}
					else
					{
						curve = (new Entities.Line(new Geometry.Point3D(record.StartX, record.StartY, record.StartZ), new Geometry.Point3D(record.EndX, record.EndY, record.EndZ)));
					}
					break;
				case MotionKind.G3:
					// Arc density follows the radius: radius / 2 * 360, clamped by ArcQuality to
					// 16..720. Example: radius 0.1 gives 18 steps per turn, while radius 5 gives
					// 900, which is clamped to 720.
					ArcQuality = (int)(record.Radius / arcDivisor * 360f);
					// record.Plane holds the parser plane as a MotionKind value, which CreateArc
					// reads as G0 = XY, G1 = XZ, G2 = YZ.
					curve = CreateArc(record.CenterX, record.CenterY, record.CenterZ, record.EndX, record.StartX, record.EndY, record.StartY, record.EndZ, record.StartZ, record.Radius, record.StartAngle, record.EndAngle, 1, (MotionKind)record.Plane, asArc);
					break;
				case MotionKind.G2:
					ArcQuality = (int)(record.Radius / arcDivisor * 360f);
					curve = CreateArc(record.CenterX, record.CenterY, record.CenterZ, record.EndX, record.StartX, record.EndY, record.StartY, record.EndZ, record.StartZ, record.Radius, record.StartAngle, record.EndAngle, -1, (MotionKind)record.Plane, asArc);
					break;
				default:
					break;
			}

			if (curve != null)
			{
				((Entities.Entity)curve).ColorMethod = colorMethodType.byEntity;
				((Entities.Entity)curve).Color = record.DisplayColor;
			}
			return curve;
		}
		/// <summary>
		/// Returns an Arc entity when asArc is set and the axis normal to the arc plane does not
		/// change. Otherwise, including for helical arcs, it returns a polyline that steps by
		/// angleStep around the center while the normal axis moves linearly from start to end. A
		/// zero radius yields null. The center's coordinate on the normal axis is replaced by the
		/// start value, so the arc lies at the start height.
		/// </summary>
		private Entities.ICurve CreateArc(float centerX, float centerY, float centerZ, float endX, float startX, float endY, float startY, float endZ, float startZ, float radius, float startAngle, float endAngle, int direction, MotionKind arcPlane, bool asArc)
		{
			if (radius == 0f)
				return null;

			bool planar = false;
			switch (arcPlane)
			{
				case MotionKind.G0:
					planar = endZ == startZ;
					centerZ = startZ;
					break;
				case MotionKind.G1:
					planar = endY == startY;
					centerY = startY;
					break;
				case MotionKind.G2:
					planar = endX == startX;
					centerX = startX;
					break;
			}

			Geometry.Plane plane;
			// CompleteBlock has already added 2π where needed so that the angle order matches the
			// direction, and a full circle arrives here as a sweep of 2π.
			float sweep = Math.Abs(startAngle - endAngle);
			if (asArc & planar)
			{
				Geometry.Point3D center = new(centerX, centerY, centerZ);
				Geometry.Point3D startPoint = new(startX, startY, startZ);
				Geometry.Point3D endPoint = new(endX, endY, endZ);
				plane = arcPlane switch
				{
					MotionKind.G0 => Geometry.Plane.XY,
					MotionKind.G1 => Geometry.Plane.XZ,
					_ => Geometry.Plane.YZ,
				};
				// A full turn is returned as a whole circle, because projecting identical start
				// and end points would give an empty domain.
				if (Math.Abs(sweep - (Math.PI * 2)) < 0.000001)
				{
					return new Entities.Arc(plane, center, radius, 0.0, Math.PI * 2);
				}
				// Projects start and end onto a full circle to get their parameters, then fixes
				// the wrap: a start that projects to 2π becomes 0 and an end that projects to 0
				// becomes 2π. Example: a start at 3π/2 and an end at 0 give the domain [3π/2, 2π].
				Entities.Arc arc = new(plane, center, radius, 0.0, Math.PI * 2);
				_ = arc.Project(startPoint, out double startParam);
				_ = arc.Project(endPoint, out double endParam);
				if (Geometry.Utility.AreEqual(startParam, Math.PI * 2, Math.PI * 2))
				{
					startParam = 0.0;
				}
				if (Geometry.Utility.AreEqual(endParam, 0.0, Math.PI * 2))
				{
					endParam = Math.PI * 2;
				}
				// For direction -1 the parameters are swapped so that the domain still increases,
				// running from the end point back to the start point.
				if (direction < 0)
				{
					Geometry.Utility.Swap(ref startParam, ref endParam);
				}
				arc.Domain = new Geometry.Interval(startParam, endParam);
				return arc;
			}
			List<Geometry.Point3D> list = [new Geometry.Point3D(startX, startY, startZ)];
			int i = 0;
			int segments = 0;
			float increment = 0f;
			float step = 0f;
			// The segment count truncates toward zero. Example: a sweep of π with angleStep 2π/180
			// gives 90 segments. When the sweep is smaller than one step, segments is 0; the float
			// divisions then give infinities, but the loops never run, so the path is only the
			// start and end points.
			segments = (int)(sweep / angleStep);
			step = direction * (sweep / segments);

			switch (arcPlane)
			{
				// In XY, X and Y follow the circle and Z is interpolated; in XZ, X and Z follow
				// the circle and Y is interpolated; in YZ, Y and Z follow the circle and X is
				// interpolated.
				case MotionKind.G0:
					increment = (endZ - startZ) / segments;
					i = 1;
					while (i <= segments)
					{
						list.Add(new Geometry.Point3D(centerX + (float)(radius * Math.Cos(i * step + startAngle)), centerY + (float)(radius * Math.Sin(i * step + startAngle)), startZ + (increment * i)));
						i++;
					}
					break;
				case MotionKind.G1:
					increment = (endY - startY) / segments;
					i = 1;
					while (i <= segments)
					{
						list.Add(new Geometry.Point3D(centerX + (float)(radius * Math.Cos(i * step + startAngle)), startY + (increment * i), centerZ + (float)(radius * Math.Sin(i * step + startAngle))));
						i++;
					}
					break;
				case MotionKind.G2:
					increment = (endX - startX) / segments;
					i = 1;
					while (i <= segments)
					{
						list.Add(new Geometry.Point3D(startX + (increment * i), centerY + (float)(radius * Math.Cos(i * step + startAngle)), centerZ + (float)(radius * Math.Sin(i * step + startAngle))));
						i++;
					}
					break;
			}
			// The exact end point is appended so that the next move starts where this path ends,
			// whatever the rounding of the last step.
			list.Add(new Geometry.Point3D(endX, endY, endZ));
			return new Entities.LinearPath(list);
		}
		/// <summary>
		/// Tessellates a move that combines linear travel with a rotation about a machine axis,
		/// chosen by the active profile's Plane. Pagoda rotates about X and produces Y and Z from a
		/// distance and an angle; turret rotates about Y and produces X and Z. The linear axis and
		/// the distance from the rotation axis change by equal steps per segment. For any other
		/// Plane value only the start and end points are emitted.
		/// </summary>
		private Entities.ICurve CreateRotaryPath(float endX, float startX, float endY, float startY, float endZ, float startZ, float startAngle, float endAngle, float direction, string command)
		{
			float sweep = endAngle - startAngle;
			// Uses whatever angleStep the last arc left; the count truncates, so a sweep smaller
			// than one step adds no intermediate points.
			int segments = (int)Math.Abs(sweep / angleStep);
			List<Geometry.Point3D> list = [new Geometry.Point3D(startX, startY, startZ)];
			int sign = -1;
			switch (profileSet.Active.Plane)
			{
				case PlaneSelection.pagoda:
					// Both angles are shifted by the polar angle of the start point around X,
					// which Angle2D measures from Z toward Y, and then mirrored through sign = -1.
					startAngle = (startAngle + GeometryMath.Angle2D(startZ, startY, false) * sign) * sign;
					endAngle = (endAngle + GeometryMath.Angle2D(startZ, startY, false) * sign) * sign;
					float stepAngle = sweep / segments * sign;
					float stepX = (endX - startX) / segments;
					float stepZ = (endZ - startZ) / segments;
					float distance = GeometryMath.Distance3(0f, startY, startZ, 0f, 0f, 0f);
					int k = 1;
					while (k <= segments)
					{
						// The distance from the X axis is recomputed at each step from the
						// interpolated Z, so the radius follows the change in Z.
						distance = GeometryMath.Distance3(0f, startY, startZ + stepZ * k, 0f, 0f, 0f);
						list.Add(new Geometry.Point3D(startX + stepX * k, (float)(distance * Math.Sin(k * stepAngle + startAngle)), (float)(distance * Math.Cos(k * stepAngle + startAngle))));
						k++;
					}
					break;
				case PlaneSelection.turret:
					// The turret branch shifts the angles by the polar angle of the start point
					// around Y, measured from Z toward X, and mirrors them the other way through
					// -sign.
					startAngle = (startAngle - GeometryMath.Angle2D(startZ, startX, false) * sign) * -sign;
					endAngle = (endAngle - GeometryMath.Angle2D(startZ, startX, false) * sign) * -sign;
					float turretStepAngle = sweep / segments * -sign;
					float stepY = (endY - startY) / segments;
					float turretStepZ = (endZ - startZ) / segments;
					float turretDistance = GeometryMath.Distance3(startX, 0f, startZ, 0f, 0f, 0f);
					int n = 1;
					while (n <= segments)
					{
						turretDistance = GeometryMath.Distance3(startX, 0f, startZ + turretStepZ * n, 0f, 0f, 0f);
						list.Add(new Geometry.Point3D((float)(turretDistance * Math.Sin(n * turretStepAngle + startAngle)), startY + stepY * n, (float)(turretDistance * Math.Cos(n * turretStepAngle + startAngle))));
						n++;
					}
					break;
			}
			list.Add(new Geometry.Point3D(endX, endY, endZ));
			return (new Entities.LinearPath(list));
		}
		/// <summary>
		/// Set once by the constructors and read by CreateCurve for rapid moves.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool dogLegMoves;

		/// <summary>
		/// Holds machine profiles and the Active one that GCodeParser is configured with. Active
		/// starts null, so LoadDefaults or another selecting call must run before Active is read.
		/// </summary>
		private sealed class ProfileSet
		{
			public MachineProfile Active;
			private readonly List<MachineProfile> profiles = [];

			public string GetActiveName()
			{
				return Active.Name;
			}
			/// <summary>
			/// The comparison ignores case; when several profiles share a name the last one wins,
			/// and an unknown name leaves Active unchanged.
			/// </summary>
			public void SelectByName(string name)
			{
				foreach (MachineProfile current in profiles)
				{
					if (string.Compare(name, current.Name, true) == 0)
					{
						Active = current;
					}
				}
			}
			public void RemoveActive(string name)
			{
				profiles.Remove(Active);
			}
			public void AddAndActivate(MachineProfile profile)
			{
				profiles.Add(profile);
				Active = profile;
			}
			/// <summary>
			/// Replaces any profiles with the built-in list and activates its first entry, so the
			/// default is the profile created in AddDefaultProfiles.
			/// </summary>
			public void LoadDefaults()
			{
				profiles.Clear();
				AddDefaultProfiles();
				Active = profiles[0];
			}
			private void AddDefaultProfiles()
			{
				// ParseProgram reads each command word as a letter, taken with [0], followed by an
				// integer, taken with Substring(1). UserWords of two characters or fewer, such as
				// the empty last entry, are not loaded. With Options "M03M04", BuildStopPattern
				// produces "(M03|M04)".
				MachineProfile item = new()
				{
					Name = "HAAS TC",
					ProgramStart = "M30",
					CenterIsRelative = false,
					Inches = false,
					IsScaled = false,
					IgnoredLetters = "NM",
					Options = "M03M04",
					EndOfProgram = "M00",
					DistanceMode = CoordinateMode.Metric,
					Plane = PlaneSelection.pagoda,
					RotationDirection = RotationSense.noMirror,
					Precision = 4,
					WordLetters = "M06",
					ToolWord = "M01",
					AnglePrecision = 4,
					ArcMode = RotationMode.Clockwise,
					DetectionText = "HAAS TC",
					HomePosition =
					{
						[0] = 315f,
						[1] = 0f,
						[2] = 315f
					},
					AxisOffset =
					{
						[0] = 0f,
						[1] = 0f,
						[2] = 0f
					},
					IncrementalWord = "G80",
					AbsoluteWord = "G81",
					Arc3Word = "G83",
					Arc2Word = "G82",
					FeedWord = "M98",
					UserWords =
					{
						[0] = "G00",
						[1] = "G01",
						[2] = "G02",
						[3] = "G03",
						[4] = "G31",
						[5] = "G33",
						[6] = "G84",
						[7] = "G92",
						[8] = "G76",
						[9] = string.Empty
					},
					LinearWord = "G73",
					RapidWord = "G74",
					ArcModeWords =
					{
						[0] = "G40",
						[1] = "G49"
					},
					CoordinateWord = "G50",
					PlaneXYWord = "G90",
					PlaneZXWord = "G91",
					PlaneYZWord = "G93",
					SubprogramWord = "G98",
					SpindleWord = "G99"
				};
				profiles.Add(item);
			}
			/// <summary>
			/// Selects the first profile whose DetectionText occurs in the first 50 lines of the
			/// file. The lines are joined without separators, so a match can span a line break.
			/// With no profiles Active becomes null; when nothing matches it stays as it was.
			/// </summary>
			public void DetectProfile(string path)
			{
				int lineCount = 0;
				System.Text.StringBuilder stringBuilder = new();
				string text;
				if (profiles.Count == 0)
				{
					Active = null;
				}
				else
				{
					StreamReader streamReader = new(path);
					while (streamReader.Peek() >= 0)
					{
						if (lineCount >= 50)
						{
							break;
						}
						stringBuilder.Append(streamReader.ReadLine());
						lineCount++;
					}
					streamReader.Close();
					text = stringBuilder.ToString();
					foreach (MachineProfile current in profiles)
					{
						if (text.Contains(current.DetectionText))
						{
							Active = current;
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// The motions of one continuous run of blocks that share a tool number; a new group opens
		/// on every tool change, so the same tool can appear in several groups.
		/// </summary>
		private sealed class ToolGroup(float toolNumber)
		{
			public readonly float ToolNumber = toolNumber;
			public readonly List<MotionRecord> Motions = [];
		}
		/// <summary>
		/// Parsed forms of the profile's command words, filled by ParseProgram, against which
		/// ApplyWord compares each incoming word. Slots that are never filled keep Value 0, which
		/// the user-slot loop in ApplyWord uses to skip them.
		/// </summary>
		private sealed class CommandSlots
		{
			public readonly WordToken[] UserSlots = new WordToken[10];
			public readonly WordToken[] ArcModeSlots = new WordToken[2];
			public WordToken FeedSlot;
			public WordToken RapidSlot;
			public WordToken LinearSlot;
			public WordToken Arc3Slot;
			public WordToken Arc2Slot;
			public WordToken AbsoluteSlot;
			public WordToken IncrementalSlot;
			public readonly WordToken[] PlaneSlots = new WordToken[3];
			public WordToken CoordinateSlot;
			public WordToken SubprogramSlot;
			public WordToken ToolSlot;
		}
		private sealed class GeometryMath
		{
			public static float Distance3(float x1, float y1, float z1, float x2, float y2, float z2)
			{
				return (float)Math.Sqrt(Math.Pow(x1 - x2, 2.0) + Math.Pow(y1 - y2, 2.0) + Math.Pow(z1 - z2, 2.0));
			}
			/// <summary>
			/// Returns the polar angle of (x, y) in [0, 2π), choosing the quadrant from the signs,
			/// and optionally converts it to degrees. Example: (-1, 1) gives atan(-1) + π = 3π/4.
			/// Points on an axis are set by the second chain, and the origin gives 0.
			/// </summary>
			public static float Angle2D(float x, float y, bool inDegrees)
			{
				float angle = 0f;
				if (x > 0f & y > 0f)
				{
					angle = (float)Math.Atan(y / x);
				}
				else
				{
					if (x < 0f & y > 0f)
					{
						angle = (float)(Math.Atan(y / x) + Math.PI);
					}
					else
					{
						if (x < 0f & y < 0f)
						{
							angle = (float)(Math.Atan(y / x) + Math.PI);
						}
						else
						{
							if (x > 0f & y < 0f)
							{
								angle = (float)(Math.Atan(y / x) + 2 * Math.PI);
							}
						}
					}
				}
				if (x > 0f & y == 0f)
				{
					angle = 0f;
				}
				else
				{
					if (x == 0f & y > 0f)
					{
						angle = (float)(Math.PI / 2);
					}
					else
					{
						if (x < 0f & y == 0f)
						{
							angle = (float)Math.PI;
						}
						else
						{
							if (x == 0f & y < 0f)
							{
								angle = 4.712389f;
							}
						}
					}
				}
				if (inDegrees)
				{
					angle = (float)(angle * (180.0 / Math.PI));
				}
				return angle;
			}
		}
		/// <summary>
		/// A letter-and-number word. Address is derived from the letter, so the letter must be set
		/// through SetLetter; a character that is not one of the single-letter names in letters
		/// makes Enum.Parse throw.
		/// </summary>
		private struct WordToken
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private char letter;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public float Value;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string Text;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public GCodeParser.letters Address;
			public char GetLetter()
			{
				return this.letter;
			}
			public void SetLetter(char value)
			{
				this.letter = value;
				this.Address = (GCodeParser.letters)Enum.Parse(typeof(GCodeParser.letters), this.letter.ToString());
			}
			/// <summary>
			/// Compares only the address and the numeric value, so "G1" and "G01" match the same
			/// slot.
			/// </summary>
			public bool Matches(WordToken other)
			{
				return other.Address == this.Address & other.Value == this.Value;
			}
		}
		/// <summary>
		/// One completed block. Positions are the parser's values plus Machine.AxisOffset, except
		/// ReferenceZ, which is copied without the offset. Plane stores the parser plane as the int
		/// of a MotionKind.
		/// </summary>
		private sealed class MotionRecord
		{
			public string Command;

			public MotionKind Kind;

			public int Sequence;

			public float StartX;

			public float StartY;

			public float StartZ;

			public float EndX;

			public float EndY;

			public float EndZ;

			public float RetractZ;

			public float Radius;

			public float StartAngle;

			public float EndAngle;

			public float CenterX;

			public float CenterY;

			public float CenterZ;

			public System.Drawing.Color DisplayColor;

			public float ToolNumber;

			public float SpindleSpeed;

			public float FeedRate;

			public bool StartsGroup;

			public bool IsHelical;

			public float AngleStart;

			public float AngleDelta;

			public int Direction;

			public int Plane;

			public float ReferenceZ;

			public bool HasExtra;
		}
		/// <summary>
		/// A modal parser: coordinates, motion kind, plane, feed, speed and tool persist from block
		/// to block, and a block changes only the values it sets. Configure must be called first to
		/// build the regexes. ParseProgram then resets the state and drives ProcessLine, which
		/// feeds words to ApplyWord and hands finished blocks to CompleteBlock.
		/// </summary>
		private sealed class GCodeParser
		{
			private Regex programRegex;
			private Regex wordRegex;
			private MotionKind plane;
			private float cycleZ;
			private int colorIndex;
			private float lastZ;
			private string endOfProgram;
			private string subprogramWord;
			private string spindleWord;
			private string stopPattern;
			private float startAngle;
			private float radius;
			private float endAngle;
			private float centerY;
			private float centerX;
			private float centerZ;
			private float offsetJ;
			private float offsetI;
			private float offsetK;
			private float targetY;
			private float targetX;
			private float targetZ;
			private float currentY;
			private float currentX;
			private float currentZ;
			private float startRotation;
			private float rotation;
			private int rotationDirection;
			private bool isRotary;
			private float retractZ;
			private MotionKind returnMode;
			private float arcRadius;
			private float feedRate;
			private float spindleSpeed;
			private float toolNumber;
			private float lastToolNumber;
			private MotionKind motion;
			private bool isAbsolute;
			private string blockText;
			private int lineNumber;
			private int textLength;
			private CommandSlots slots = new();
			private WordToken word;
			private bool startsGroup;
			private MotionRecord record;
			private List<ToolGroup> groups;
			private ToolGroup currentGroup;
			public MachineProfile Machine;
			/// <summary>
			/// One flag per letters value, A to Z plus ANY at index 26, which marks that the
			/// current block set something CompleteBlock should act on; ProcessLine clears it after
			/// each block.
			/// </summary>
			private bool[] seen = new bool[27];
			private readonly List<CodeLine> lines = [];
			/// <summary>
			/// The fixed seed gives the same record colors every time the same program is read.
			/// </summary>
			private readonly Random random = new(5);
			private PositionHandler positionHandler;
			private ToolChangeHandler toolChangeHandler;
			/// <summary>
			/// Static, so shared by every parser instance.
			/// </summary>
			private static MotionKind lastMotion;

			/// <summary>
			/// Adds a handler without a lock: it combines the handler with the current delegate and
			/// publishes the result with CompareExchange, retrying if another thread changed the
			/// field in between. The other three add and remove methods follow the same pattern.
			/// </summary>
			public void AddPositionHandler(PositionHandler handler)
			{
				PositionHandler current = this.positionHandler;
				PositionHandler previous;
				do
				{
					previous = current;
					PositionHandler combined = (PositionHandler)Delegate.Combine(previous, handler);
					current = Interlocked.CompareExchange<PositionHandler>(ref this.positionHandler, combined, previous);
				}
				while ((object)current != previous);
			}
			public void RemovePositionHandler(PositionHandler handler)
			{
				PositionHandler current = this.positionHandler;
				PositionHandler previous;
				do
				{
					previous = current;
					PositionHandler combined = (PositionHandler)Delegate.Remove(previous, handler);
					current = Interlocked.CompareExchange<PositionHandler>(ref this.positionHandler, combined, previous);
				}
				while ((object)current != previous);
			}
			public void AddToolChangeHandler(ToolChangeHandler handler)
			{
				ToolChangeHandler current = this.toolChangeHandler;
				ToolChangeHandler previous;
				do
				{
					previous = current;
					ToolChangeHandler combined = (ToolChangeHandler)Delegate.Combine(previous, handler);
					current = Interlocked.CompareExchange<ToolChangeHandler>(ref this.toolChangeHandler, combined, previous);
				}
				while ((object)current != previous);
			}
			public void RemoveToolChangeHandler(ToolChangeHandler handler)
			{
				ToolChangeHandler current = this.toolChangeHandler;
				ToolChangeHandler previous;
				do
				{
					previous = current;
					ToolChangeHandler combined = (ToolChangeHandler)Delegate.Remove(previous, handler);
					current = Interlocked.CompareExchange<ToolChangeHandler>(ref this.toolChangeHandler, combined, previous);
				}
				while ((object)current != previous);
			}
			/// <summary>
			/// Sets radius, center, startAngle and endAngle for the current arc in the active plane
			/// (G0 = XY, G1 = XZ, G2 = YZ). With an R word in an arc block, the center lies on the
			/// chord's perpendicular at distance sqrt(r² − (chord/2)²) from the chord midpoint, on
			/// the side chosen by the arc direction and the sign of R. Otherwise the center is the
			/// current point plus the I, J and K offsets.
			/// </summary>
			private void ComputeArc()
			{
				float angle,
					quarter;
				float distance = 0f;
				float midA = 0f;
				float midB = 0f;
				angle = 0f;
				quarter = 0f;

				switch (plane)
				{
					case MotionKind.G0:
						// Example in XY: from (0,0) to (10,0) with R13 and G3, the chord is 10,
						// distance = sqrt(169 − 25) = 12, and angle = 0 − π/2, wrapped to 3π/2, so
						// the center is (5 − 12·cos(3π/2), 0 − 12·sin(3π/2)) = (5, 12).
						if (seen[(int)letters.R] & motion > MotionKind.G1)
						{
							quarter = 1.5707964f;
							if (arcRadius < 0f)
							{
								quarter = -quarter;
							}
							// When start and end coincide the chord has no direction, so no
							// quarter turn is applied.
							if (currentX == targetX & currentY == targetY)
							{
								quarter = 0f;
							}
							radius = Math.Abs(arcRadius);
							// Math.Abs keeps the square root defined when R is shorter than half
							// the chord.
							distance = (float)Math.Abs(Math.Pow(radius, 2.0) - Math.Pow(GeometryMath.Distance3(currentX, currentY, 0f, targetX, targetY, 0f) / 2f, 2.0));
							distance = (float)Math.Sqrt(distance);
							midA = (currentX + targetX) / 2f;
							midB = (currentY + targetY) / 2f;
							if (motion == MotionKind.G3)
							{
								angle = (GeometryMath.Angle2D(targetX - currentX, targetY - currentY, false) - quarter);
								if (angle < 0f)
								{
									angle = 6.2831855f + angle;
								}
							}
							if (motion == MotionKind.G2)
							{
								angle = (GeometryMath.Angle2D(targetX - currentX, targetY - currentY, false) + quarter);
								if (angle > 6.2831855f)
								{
									angle -= 6.2831855f;
								}
							}
							centerX = (float)(midA - distance * Math.Cos(angle));
							centerY = (float)(midB - distance * Math.Sin(angle));
							startAngle = GeometryMath.Angle2D(currentX - centerX, currentY - centerY, false);
							endAngle = GeometryMath.Angle2D(targetX - centerX, targetY - centerY, false);
							return;
						}
						else
						{
							if (Machine.CenterIsRelative)
							{
								offsetI -= currentX;
								offsetJ -= currentY;
							}
							radius = (float)Math.Sqrt(Math.Pow(offsetI, 2.0) + Math.Pow(offsetJ, 2.0));
							centerX = currentX + offsetI;
							centerY = currentY + offsetJ;
							centerZ = currentZ + offsetK;
							startAngle = GeometryMath.Angle2D(currentX - centerX, currentY - centerY, false);
							endAngle = GeometryMath.Angle2D(targetX - centerX, targetY - centerY, false);
							return;
						}
					case MotionKind.G1:
						if (seen[(int)letters.R] & motion > MotionKind.G1)
						{
							quarter = 1.5707964f;
							if (arcRadius < 0f)
							{
								quarter = -quarter;
							}
							if (currentX == targetX & currentZ == targetZ)
							{
								quarter = 0f;
							}
							radius = Math.Abs(arcRadius);
							distance = (float)Math.Abs(Math.Pow(radius, 2.0) - Math.Pow(GeometryMath.Distance3(currentX, currentZ, 0f, targetX, targetZ, 0f) / 2f, 2.0));
							distance = (float)Math.Sqrt(distance);
							midA = (currentX + targetX) / 2f;
							midB = (currentZ + targetZ) / 2f;
							if (motion == MotionKind.G3)
							{
								angle = (GeometryMath.Angle2D(targetX - currentX, targetZ - currentZ, false) - quarter);
								if (angle < 0f)
								{
									angle = 6.2831855f + angle;
								}
							}
							if (motion == MotionKind.G2)
							{
								angle = GeometryMath.Angle2D(targetX - currentX, targetZ - currentZ, false) + quarter;
								if (angle > 6.2831855f)
								{
									angle -= 6.2831855f;
								}
							}
							centerX = (float)(midA - distance * Math.Cos(angle));
							centerZ = (float)(midB - distance * Math.Sin(angle));
							startAngle = GeometryMath.Angle2D(currentX - centerX, currentZ - centerZ, false);
							endAngle = GeometryMath.Angle2D(targetX - centerX, targetZ - centerZ, false);
							return;
						}
						else
						{
							if (Machine.CenterIsRelative)
							{
								offsetI -= currentX;
								offsetK -= currentZ;
							}
							radius = (float)Math.Sqrt(Math.Pow(offsetI, 2.0) + Math.Pow(offsetK, 2.0));
							centerX = currentX + offsetI;
							centerY = currentY + offsetJ;
							centerZ = currentZ + offsetK;
							startAngle = GeometryMath.Angle2D(currentX - centerX, currentZ - centerZ, false);
							endAngle = GeometryMath.Angle2D(targetX - centerX, targetZ - centerZ, false);
							return;
						}
					case MotionKind.G2:
						if (seen[(int)letters.R] & motion > MotionKind.G1)
						{
							quarter = 1.5707964f;
							if (arcRadius < 0f)
							{
								quarter = -quarter;
							}
							if (currentY == targetY & currentZ == targetZ)
							{
								quarter = 0f;
							}
							radius = Math.Abs(arcRadius);
							distance = (float)Math.Abs(Math.Pow(radius, 2.0) - Math.Pow(GeometryMath.Distance3(currentY, currentZ, 0f, targetY, targetZ, 0f) / 2f, 2.0));
							distance = (float)Math.Sqrt(distance);
							midA = (currentY + targetY) / 2f;
							midB = (currentZ + targetZ) / 2f;
							if (motion == MotionKind.G3)
							{
								angle = (GeometryMath.Angle2D(targetY - currentY, targetZ - currentZ, false) - quarter);
								if (angle < 0f)
								{
									angle = 6.2831855f + angle;
								}
							}
							if (motion == MotionKind.G2)
							{
								angle = GeometryMath.Angle2D(targetY - currentY, targetZ - currentZ, false) + quarter;
								if (angle > 6.2831855f)
								{
									angle -= 6.2831855f;
								}
							}
							centerY = (float)(midA - distance * Math.Cos(angle));
							centerZ = (float)(midB - distance * Math.Sin(angle));
							startAngle = GeometryMath.Angle2D(currentY - centerY, currentZ - centerZ, false);
							endAngle = GeometryMath.Angle2D(targetY - centerY, targetZ - centerZ, false);
							return;
						}
						else
						{
							if (Machine.CenterIsRelative)
							{
								offsetJ -= currentY;
								offsetK -= currentZ;
							}
							radius = (float)Math.Sqrt(Math.Pow(offsetJ, 2.0) + Math.Pow(offsetK, 2.0));
							centerX = currentX + offsetI;
							centerY = currentY + offsetJ;
							centerZ = currentZ + offsetK;
							startAngle = GeometryMath.Angle2D(currentY - centerY, currentZ - centerZ, false);
							endAngle = GeometryMath.Angle2D(targetY - centerY, targetZ - centerZ, false);
							return;
						}
				}
			}
			/// <summary>
			/// Snapshots the parser state into a new MotionRecord on the current group, shifting
			/// positions by the profile's AxisOffset; each record draws its color from the seeded
			/// random generator.
			/// </summary>
			private void AddRecord()
			{
				record = new MotionRecord
				{
					StartsGroup = this.startsGroup,
					Plane = (int)plane,
					ToolNumber = toolNumber,
					DisplayColor = Geometry.Utility.GetRandomColor(random),
					StartY = (currentY + Machine.AxisOffset[1]),
					CenterY = (centerY + Machine.AxisOffset[1]),
					EndY = (targetY + Machine.AxisOffset[1]),
					Command = blockText,
					Kind = motion,
					RetractZ = (retractZ + Machine.AxisOffset[2]),
					ReferenceZ = cycleZ,
					StartX = (currentX + Machine.AxisOffset[0]),
					EndX = (targetX + Machine.AxisOffset[0]),
					Radius = radius,
					CenterX = (centerX + Machine.AxisOffset[0]),
					StartZ = (currentZ + Machine.AxisOffset[2]),
					EndZ = (targetZ + Machine.AxisOffset[2]),
					CenterZ = (centerZ + Machine.AxisOffset[2]),
					IsHelical = isRotary,
					AngleDelta = rotation,
					AngleStart = startRotation,
					Direction = rotationDirection,
					SpindleSpeed = spindleSpeed,
					FeedRate = feedRate,
					StartAngle = startAngle,
					EndAngle = endAngle
				};
				currentGroup.Motions.Add(this.record);
			}
			/// <summary>
			/// Coordinates without a decimal point are read as integers scaled by 10^-precision.
			/// Example: "12345" with precision 4 gives 1.2345, while "1.5" gives 1.5.
			/// </summary>
			private float ParseCoordinate(string text, int precision)
			{
				if (text.Contains("."))
				{
					return Geometry.Utility.FloatParse(text);
				}
				return (float)(Geometry.Utility.FloatParse(text) * Math.Pow(10, -precision));
			}
			/// <summary>
			/// Builds the command slots from the profile, resets the modal state and strips
			/// comments, then splits the text into CodeLines at every programRegex match whose
			/// first character is one of WordLetters; each line's text runs up to the next such
			/// match. The lines are processed in order, and if none is found the whole text is
			/// processed as one line. A profile word that is empty, or whose tail is not an
			/// integer, makes the indexer or Convert.ToInt32 throw.
			/// </summary>
			public void ParseProgram(TextReader reader, List<ToolGroup> toolGroups)
			{
				groups = toolGroups;
				slots.SubprogramSlot.SetLetter(Machine.SubprogramWord[0]);
				slots.SubprogramSlot.Value = Convert.ToInt32(Machine.SubprogramWord.Substring(1));
				slots.ToolSlot.SetLetter(Machine.ToolWord[0]);
				slots.ToolSlot.Value = Convert.ToInt32(Machine.ToolWord.Substring(1));
				slots.IncrementalSlot.SetLetter(Machine.IncrementalWord[0]);
				slots.IncrementalSlot.Value = Convert.ToInt32(Machine.IncrementalWord.Substring(1));
				slots.Arc3Slot.SetLetter(Machine.Arc3Word[0]);
				slots.Arc3Slot.Value = Convert.ToInt32(Machine.Arc3Word.Substring(1));
				slots.Arc2Slot.SetLetter(Machine.Arc2Word[0]);
				slots.Arc2Slot.Value = Convert.ToInt32(Machine.Arc2Word.Substring(1));
				slots.AbsoluteSlot.SetLetter(Machine.AbsoluteWord[0]);
				slots.AbsoluteSlot.Value = Convert.ToInt32(Machine.AbsoluteWord.Substring(1));
				slots.LinearSlot.SetLetter(Machine.LinearWord[0]);
				slots.LinearSlot.Value = Convert.ToInt32(Machine.LinearWord.Substring(1));
				slots.RapidSlot.SetLetter(Machine.RapidWord[0]);
				slots.RapidSlot.Value = Convert.ToInt32(Machine.RapidWord.Substring(1));
				slots.CoordinateSlot.SetLetter(Machine.CoordinateWord[0]);
				slots.CoordinateSlot.Value = 0f;
				slots.FeedSlot.SetLetter(Machine.FeedWord[0]);
				slots.FeedSlot.Value = 0f;
				slots.PlaneSlots[0].SetLetter(Machine.PlaneXYWord[0]);
				slots.PlaneSlots[0].Value = Convert.ToInt32(Machine.PlaneXYWord.Substring(1));
				slots.PlaneSlots[1].SetLetter(Machine.PlaneZXWord[0]);
				slots.PlaneSlots[1].Value = Convert.ToInt32(Machine.PlaneZXWord.Substring(1));
				slots.PlaneSlots[2].SetLetter(Machine.PlaneYZWord[0]);
				slots.PlaneSlots[2].Value = Convert.ToInt32(Machine.PlaneYZWord.Substring(1));
				slots.ArcModeSlots[0].SetLetter(Machine.ArcModeWords[0][0]);
				slots.ArcModeSlots[0].Value = Convert.ToInt32(Machine.ArcModeWords[0].Substring(1));
				slots.ArcModeSlots[1].SetLetter(Machine.ArcModeWords[1][0]);
				slots.ArcModeSlots[1].Value = Convert.ToInt32(Machine.ArcModeWords[1].Substring(1));

				// Only user words longer than two characters are loaded; the others keep a default
				// slot with Value 0.
				for (int i = 0; i <= slots.UserSlots.Length - 1; i++)
				{
					if (Machine.UserWords[i].Length > 2)
					{
						slots.UserSlots[i].SetLetter(Machine.UserWords[i][0]);
						slots.UserSlots[i].Value = Convert.ToInt32(Machine.UserWords[i].Substring(1));
					}
				}
				// The caller's list is emptied here, so groups from an earlier parse do not
				// survive.
				groups.Clear();
				colorIndex = 0;
				lastToolNumber = -1f;
				targetX = 0f;
				targetY = 0f;
				targetZ = 0f;
				currentX = 0f;
				currentY = 0f;
				currentZ = 0f;
				startRotation = 0f;
				rotation = 0f;
				retractZ = 0f;
				spindleSpeed = 0f;
				feedRate = 0f;
				cycleZ = 0f;
				lastZ = 0f;
				rotationDirection = 1;
				isAbsolute = true;
				motion = MotionKind.G0;
				returnMode = MotionKind.G0;
				// A Metric profile starts in the XY plane, any other in XZ.
				if (Machine.DistanceMode == CoordinateMode.Metric)
				{
					plane = MotionKind.G0;
				}
				else
				{
					plane = MotionKind.G1;
				}
				endOfProgram = Machine.EndOfProgram.Trim();
				subprogramWord = Machine.SubprogramWord.Trim();
				spindleWord = Machine.SpindleWord.Trim();
				string text = StripIgnored(reader.ReadToEnd());

				this.lines.Clear();
				int previousIndex = -1;
				int index = -1;
				CodeLine line = null;
				foreach (Match match in programRegex.Matches(text))
				{
					if (Machine.WordLetters.Contains(match.Value[0].ToString()))
					{
						index = match.Index;
						if (previousIndex > -1)
						{
							// The previous line's text ends where this match starts; HasEndMarker
							// records whether that text contains the profile's EndOfProgram.
							lines[lines.Count - 1].Text = text.Substring(previousIndex, index - previousIndex).TrimEnd();
							if (lines[lines.Count - 1].Text.Contains(Machine.EndOfProgram))
							{
								this.lines[lines.Count - 1].HasEndMarker = true;
							}
						}
						line = new CodeLine
						{
							HasEndMarker = false,
							StartIndex = index,
							Letter = char.ToUpper(match.Value[0]).ToString(),
							Number = int.Parse(match.Groups[1].Value)
						};
						lines.Add(line);
						previousIndex = match.Index;
					}
				}
				this.lineNumber = 1;
				if (lines.Count == 0)
				{
					line = new CodeLine
					{
						HasEndMarker = true,
						StartIndex = 0,
						Letter = "NO_MAIN_PROGRAM",
						Number = 0,
						Text = text
					};
					lines.Add(line);
					this.textLength = text.Length;
					ProcessLine(line);
					return;
				}
				// The last line runs to the end of the text.
				lines[lines.Count - 1].Text = text.Substring(previousIndex).TrimEnd();
				if (lines[lines.Count - 1].Text.Contains(Machine.EndOfProgram))
				{
					lines[lines.Count - 1].HasEndMarker = true;
				}
				foreach (CodeLine current in lines)
				{
					textLength = current.Text.Length;
					ProcessLine(current);
				}
			}
			private CodeLine FindLine(int number)
			{
				foreach (CodeLine current in this.lines)
				{
					if (current.Number == number)
					{
						return current;
					}
				}
				return null;
			}
			/// <summary>
			/// Walks the word matches of one line in order. An M17 match ends a block: the text
			/// since the previous block end becomes blockText, CompleteBlock records the block, the
			/// position handler reports progress and seen is cleared. A word matching
			/// SubprogramSlot processes the line whose number follows in the next match,
			/// recursively; once that line has been visited more than 100 times, the current line
			/// stops. Every other word goes to ApplyWord.
			/// </summary>
			private void ProcessLine(CodeLine line)
			{
				CodeLine subprogram;
				line.VisitCount++;
				int blockStart = 0;
				foreach (Match match in wordRegex.Matches(line.Text))
				{
					if (match.Value == "M17")
					{
						lineNumber++;
						blockText = line.Text.Substring(blockStart, match.Index - blockStart - 1);
						CompleteBlock();
						if (positionHandler is not null)
						{
							this.positionHandler(match.Index, this.textLength);
						}
						Array.Clear(seen, 0, 27);
						blockStart = match.Index + 1;
					}
					else
					{
						if (IsCommentMatch(match))
						{
							lineNumber += match.Value.Split('\n').Length - 1;
						}
						else
						{
							if (Machine.IgnoredLetters.Contains(match.Value[0].ToString()))
							{
								lineNumber++;
							}
							else
							{
								word.SetLetter(char.ToUpper(match.Value[0]));
								word.Text = match.Groups[1].Value;
								if (!string.IsNullOrEmpty(word.Text))
								{
									word.Value = Geometry.Utility.FloatParse(match.Groups[1].Value);
								}
								if (word.Matches(slots.SubprogramSlot))
								{
									// Convert.ChangeType throws if the next match has no integer
									// value; FindLine returns null for an unknown number, and such
									// calls are skipped.
									subprogram = FindLine((int)Convert.ChangeType(match.NextMatch().Groups[1].Value, typeof(int)));
									if (subprogram is not null)
									{
										if (subprogram.VisitCount > 100)
										{
											break;
										}
										ProcessLine(subprogram);
									}
								}
								else
								{
									ApplyWord();
								}
							}
						}
					}
				}
			}
			/// <summary>
			/// Turns the words gathered since the last block into a record, ignoring blocks that
			/// set nothing (seen[ANY] false). The order matters: targets are made absolute first,
			/// then rotation and arc data are derived from current and target, the tool group is
			/// switched if needed and the record is added. Only then does the current position move
			/// to the target.
			/// </summary>
			private void CompleteBlock()
			{
				if (!seen[(int)letters.ANY])
				{
					return;
				}
				if (seen[(int)letters.X])
				{
					if (!isAbsolute)
					{
						targetX += currentX;
					}
					// In Imperial mode X is halved after any incremental sum.
					if (Machine.DistanceMode == CoordinateMode.Imperial)
					{
						targetX /= 2f;
					}
				}
				if (seen[(int)letters.Y] & !isAbsolute)
				{
					targetY += currentY;
				}
				if (seen[(int)letters.Z] && !isAbsolute)
				{
					targetZ += currentZ;
				}
				// Rotation is handled when the CoordinateSlot's letter was seen in the block.
				// Example for the absolute branch: startRotation 0.5 and rotation 4 lie on
				// opposite sides of π, so startRotation becomes 0.5 + 2π ≈ 6.78, which exceeds 4
				// and gives rotationDirection -1.
				if (seen[(int)slots.CoordinateSlot.Address])
				{
					isRotary = true;
					if (Machine.ArcMode == RotationMode.CounterClockwise)
					{
						if (!isAbsolute)
						{
							rotation += startRotation;
						}
					}
					else
					{
						if (!isAbsolute)
						{
							rotationDirection = Math.Sign(rotation);
							rotation += startRotation;
						}
						else
						{
							if (Math.Abs(rotation % 6.2831855f) > Math.PI & Math.Abs(startRotation % 6.2831855f) < Math.PI)
							{
								startRotation += 6.2831855f;
							}
							else if (Math.Abs(rotation % 6.2831855f) < Math.PI &
								Math.Abs(startRotation % 6.2831855f) > Math.PI)
							{
								startRotation -= 6.2831855f;
							}
							if (rotation < startRotation)
							{
								rotationDirection = -1;
							}
							else
							{
								rotationDirection = 1;
							}
						}
					}
				}
				// For G2, startAngle is raised by 2π when needed so that it lies above endAngle
				// and the angle decreases along the arc; equal angles become a full turn. Example:
				// start 0 and end π/2 become start 2π, a sweep of 3π/2.
				if (motion == MotionKind.G2)
				{
					this.ComputeArc();
					if (startAngle <= endAngle)
					{
						startAngle += 6.2831855f;
					}
					// For a helical arc in XY, K is the Z rise per full turn, applied in
					// proportion to the sweep. Example: K = 2 and a sweep of π raise targetZ by 1.
					if (offsetK > 0f & plane == MotionKind.G0)
					{
						if (startAngle == this.endAngle)
						{
							targetZ += offsetK;
						}
						else
						{
							targetZ += offsetK * Math.Abs(startAngle - this.endAngle) / 6.2831855f;
						}
					}
				}
				// G3 mirrors the G2 case, raising endAngle above startAngle instead.
				if (motion == MotionKind.G3)
				{
					this.ComputeArc();
					if (endAngle <= startAngle)
					{
						endAngle += 6.2831855f;
					}
					if (offsetK > 0f & plane == MotionKind.G0)
					{
						if (startAngle == endAngle)
						{
							targetZ += offsetK;
						}
						else
						{
							targetZ += offsetK * Math.Abs(startAngle - this.endAngle) / 6.2831855f;
						}
					}
				}
				// A changed tool number opens a new group and notifies the tool-change handler;
				// lastToolNumber starts at -1, so the first recorded block always opens a group.
				if (lastToolNumber != toolNumber)
				{
					currentGroup = new ToolGroup(toolNumber);
					this.groups.Add(this.currentGroup);
					this.startsGroup = true;
					// colorIndex goes from 0 to 10, then counts up to 15 and wraps to 1.
					if (this.colorIndex == 0)
					{
						this.colorIndex = 9;
					}
					this.colorIndex++;
					if (this.colorIndex > 15)
					{
						this.colorIndex = 1;
					}
					if (toolChangeHandler is not null)
					{
						this.toolChangeHandler(toolNumber);
					}
				}
				// A switch between a rapid and a non-rapid move marks startsGroup on the record.
				if (lastMotion == MotionKind.G0 & motion > MotionKind.G0 | lastMotion > MotionKind.G0 & motion == MotionKind.G0)
				{
					startsGroup = true;
				}
				// lastZ keeps the last Z of a non-rapid move; ApplyWord uses it as the return
				// height for UserSlots[0] and as the reference height of G4 cycles.
				if (motion > MotionKind.G0)
				{
					lastZ = targetZ;
				}
				AddRecord();
				lastMotion = MotionKind.G0;
				lastToolNumber = toolNumber;
				isRotary = false;
				// Per-block values are reset and the target becomes the new current point, so the
				// next block starts where this one ended; incremental coordinates rely on this.
				startRotation = rotation;
				offsetI = 0f;
				offsetJ = 0f;
				offsetK = 0f;
				currentX = this.targetX;
				currentY = this.targetY;
				currentZ = this.targetZ;
			}
			/// <summary>
			/// Applies one word to the modal state and marks its letter in seen. X, Y, Z, I, J, K,
			/// R, S, F and T store values; any other letter is compared, in the order below,
			/// against the command slots. A word with no number is ignored entirely.
			/// </summary>
			private void ApplyWord()
			{
				if (string.IsNullOrEmpty(word.Text))
				{
					return;
				}
				int index = 0;
				seen[(int)word.Address] = true;
				switch (word.Address)
				{
					case letters.X:
						seen[(int)letters.ANY] = true;
						// X, Y and Z are stored as written; CompleteBlock adds the current
						// position when the mode is incremental.
						targetX = ParseCoordinate(word.Text, Machine.Precision);
						return;
					case letters.Y:
						seen[(int)letters.ANY] = true;
						targetY = ParseCoordinate(word.Text, Machine.Precision);
						return;
					case letters.Z:
						seen[(int)letters.ANY] = true;
						targetZ = ParseCoordinate(word.Text, Machine.Precision);
						return;
					case letters.I:
						seen[(int)letters.ANY] = true;
						offsetI = ParseCoordinate(word.Text, Machine.Precision);
						if (Machine.DistanceMode == CoordinateMode.Imperial && Machine.CenterIsRelative)
						{
							offsetI /= 2f;
							return;
						}
						break;
					case letters.J:
						seen[(int)letters.ANY] = true;
						offsetJ = ParseCoordinate(word.Text, Machine.Precision);
						return;
					case letters.K:
						seen[(int)letters.ANY] = true;
						offsetK = ParseCoordinate(word.Text, Machine.Precision);
						return;
					case letters.R:
						seen[(int)letters.ANY] = true;
						// R sets both the cycle retract height and the arc radius; ComputeArc uses
						// it as a radius only when the block is an arc.
						retractZ = ParseCoordinate(word.Text, Machine.Precision);
						arcRadius = retractZ;
						return;
					case letters.S:
						seen[(int)letters.ANY] = true;
						spindleSpeed = word.Value;
						return;
					case letters.F:
						seen[(int)letters.ANY] = true;
						feedRate = word.Value;
						return;
					case letters.T:
						seen[(int)letters.ANY] = true;
						toolNumber = word.Value;
						return;
					default:
						// Once the CoordinateSlot's letter is flagged in seen, the word is read as
						// an angle in degrees with AnglePrecision and converted to radians; a
						// leading '+' sets the direction to -1.
						if (seen[(int)slots.CoordinateSlot.Address])
						{
							seen[(int)letters.ANY] = true;
							rotation = ParseCoordinate(word.Text, Machine.AnglePrecision) * 0.01745329f;
							if (word.Text.StartsWith("+"))
							{
								rotationDirection = -1;
							}
						}
						else if (word.Matches(slots.IncrementalSlot))
						{
							seen[(int)letters.ANY] = true;
							isAbsolute = true;
						}
						else if (word.Matches(slots.AbsoluteSlot))
						{
							seen[(int)letters.ANY] = true;
							isAbsolute = false;
						}
						else if (word.Matches(slots.RapidSlot))
						{
							seen[(int)letters.ANY] = true;
							motion = MotionKind.G0;
						}
						else if (word.Matches(slots.LinearSlot))
						{
							seen[(int)letters.ANY] = true;
							motion = MotionKind.G1;
						}
						else if (word.Matches(slots.Arc2Slot))
						{
							seen[(int)letters.ANY] = true;
							if (plane == MotionKind.G1)
							{
								motion = MotionKind.G3;
							}
							else
							{
								motion = MotionKind.G2;
							}
						}
						else if (word.Matches(slots.Arc3Slot))
						{
							seen[(int)letters.ANY] = true;
							if (plane == MotionKind.G1)
							{
								motion = MotionKind.G2;
							}
							else
							{
								motion = MotionKind.G3;
							}
						}
						else if (this.word.Matches(slots.UserSlots[0]))
						{
							seen[(int)letters.ANY] = true;
							motion = MotionKind.G0;
							if (returnMode == MotionKind.G0)
							{
								targetZ = lastZ;
							}
							else
							{
								targetZ = retractZ;
							}
						}
						else if (word.Matches(slots.ArcModeSlots[0]))
						{
							seen[(int)letters.ANY] = true;
							returnMode = MotionKind.G0;
							if (motion > MotionKind.G3)
							{
								motion = (MotionKind)(4 + (int)returnMode);
							}
						}
						else if (word.Matches(slots.ArcModeSlots[1]))
						{
							seen[(int)letters.ANY] = true;
							returnMode = MotionKind.G1;
							if (motion > MotionKind.G3)
							{
								motion = (MotionKind)(4 + (int)returnMode);
							}
						}
						else if (word.Matches(slots.PlaneSlots[0]))
						{
							seen[(int)letters.ANY] = true;
							plane = MotionKind.G0;
						}
						else if (word.Matches(slots.PlaneSlots[1]))
						{
							seen[(int)letters.ANY] = true;
							plane = MotionKind.G1;
						}
						else if (word.Matches(slots.PlaneSlots[2]))
						{
							plane = MotionKind.G2;
							seen[(int)letters.ANY] = true;
						}
						else
						{
							// The remaining user words start a cycle: motion becomes G4 or G5 from
							// returnMode, and cycleZ is taken from lastZ or retractZ. Slots with
							// Value 0 are skipped, so slots that were never filled never match.
							index = 1;
							while (index <= this.slots.UserSlots.Length - 1)
							{
								if (slots.UserSlots[index].Value != 0f && word.Matches(slots.UserSlots[index]))
								{
									motion = (MotionKind)(4 + (int)returnMode);
									if (motion == MotionKind.G4)
									{
										cycleZ = lastZ;
									}
									if (motion == MotionKind.G5)
									{
										cycleZ = retractZ;
									}
									seen[(int)letters.ANY] = true;
									break;
								}
								else
								{
									index++;
								}
							}
						}
						break;
				}
			}
			internal bool IsCommentMatch(Match match)
			{
				return match.Groups["COMMENT"].Success;
			}
			/// <summary>
			/// Stores the profile and builds both regexes from it; with a null profile Machine
			/// becomes null and no regex is built. Each regex puts the stop pattern first as an
			/// alternative, so at any position a stop word is tried before an ordinary word.
			/// </summary>
			public void Configure(MachineProfile profile)
			{
				Machine = profile;
				if (profile is null)
				{
					return;
				}
				string pattern = string.Empty;
				char[] ignored = Machine.IgnoredLetters.ToCharArray();
				for (int i = 0; i < ignored.Length; i++)
				{
					char value = ignored[i];
					pattern += Regex.Escape(value.ToString());
				}
				BuildStopPattern();
				// With the default profile this becomes "(M03|M04)|([NM]+[0-9.-]+)", matched
				// without regard to case.
				wordRegex = new Regex(GetStopPrefix() + "([" + pattern + "]+[0-9.-]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				string str = Regex.Escape(Machine.WordLetters);
				// With the default profile this becomes "(M03|M04)|([M06][0-9]+)".
				programRegex = new Regex(GetStopPrefix() + "([" + str + "][0-9]+)", RegexOptions.Compiled);
			}
			private string GetStopPrefix()
			{
				if (stopPattern.Length > 0)
				{
					return stopPattern + "|";
				}
				return string.Empty;
			}
			/// <summary>
			/// Example with the default Options "M03M04": the first check gives "M03", the second
			/// appends "|M04", and the result is wrapped as "(M03|M04)".
			/// </summary>
			private void BuildStopPattern()
			{
				string number = "[0-9]+[.]?[0-9]*";
				stopPattern = string.Empty;
				string options = Machine.Options;
				if (options.Contains("M3") | options.Contains("M03"))
				{
					stopPattern = "M03";
				}
				if (options.Contains("M03M04"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern += "M04";
				}
				if (options.Contains("M5"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern += "M05";
				}
				if (options.Contains("M02"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern += "M02";
				}
				if (options.Contains("M30"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern += "M30";
				}
				if (options.Contains("M17"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern = stopPattern + "(M17.{1," + number;
				}
				if (options.Contains("M47"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern = stopPattern + "(M47.{1," + number;
				}
				if (options.Contains("M97"))
				{
					if (stopPattern.Length > 0)
					{
						stopPattern += "|";
					}
					stopPattern = stopPattern + "(M97.{1," + number;
				}
				if (stopPattern.Length > 0)
				{
					stopPattern = "(" + stopPattern + ")";
				}
			}
			/// <summary>
			/// Removes a parenthesized run, or a run starting with ';', that reaches a line break
			/// or the end of the text, together with that break character.
			/// </summary>
			public string StripIgnored(string text)
			{
				return Regex.Replace(text, "(\\(.*?\\)|;.*?)($|\\r|\\n)", string.Empty, RegexOptions.Compiled);
			}

			public enum letters
			{
				A,
				B,
				C,
				D,
				E,
				F,
				G,
				H,
				I,
				J,
				K,
				L,
				M,
				N,
				O,
				P,
				Q,
				R,
				S,
				T,
				U,
				V,
				W,
				X,
				Y,
				Z,
				ANY
			}
			/// <summary>
			/// A program line found by ParseProgram: its letter and number, its start in the
			/// stripped text, its text, and VisitCount, which ProcessLine checks before following a
			/// subprogram call into it.
			/// </summary>
			internal sealed class CodeLine
			{
				public bool HasEndMarker;

				public string Letter;

				public int Number;

				public int StartIndex;

				public string Text;

				public int VisitCount;
			}
			/// <summary>
			/// ProcessLine calls it with the match index within the current line's text and that
			/// line's length.
			/// </summary>
			public delegate void PositionHandler(int p0, int p1);
			public delegate void ToolChangeHandler(float p0);
		}
		/// <summary>
		/// Settings that drive the parser. Command words are a letter followed by an integer, and
		/// the fixed-size arrays are readonly, filled through indexer initializers.
		/// </summary>
		private sealed class MachineProfile
		{
			public MachineProfile(string name)
			{
				Name = name;
			}
			public MachineProfile()
			{
			}
			public string Name;
			public string ProgramStart;
			public string WordLetters;
			public string SubprogramWord;
			public string SpindleWord;
			public string ToolWord;
			public string EndOfProgram;
			public string IgnoredLetters;
			public string Options;
			public CoordinateMode DistanceMode;
			public bool Inches;
			public bool IsScaled;
			public bool CenterIsRelative;
			public int Precision;
			public string DetectionText;
			public string FeedWord;
			public string RapidWord;
			public string LinearWord;
			public string Arc3Word;
			public string Arc2Word;
			public string AbsoluteWord;
			public string IncrementalWord;
			public string PlaneXYWord;
			public string PlaneZXWord;
			public string PlaneYZWord;
			public string CoordinateWord;
			public RotationSense RotationDirection;
			public PlaneSelection Plane;
			public RotationMode ArcMode;
			public int AnglePrecision;
			public readonly string[] UserWords = new string[10];
			public readonly string[] ArcModeWords = new string[2];
			public readonly float[] HomePosition = new float[3];
			public readonly float[] AxisOffset = new float[3];
		}
	}
}
