/*
 * Turns a STEP text stream into entities, blocks and layers. ReadCadFormatAsync reads every line
 * as ASCII and lets a StepModelLoader extract metadata, units and shape structure. It then takes
 * one of three routes: assemblies become blocks linked by transformed BlockReference entities,
 * shape definitions become one block each, and loose geometry becomes top-level entities. Block,
 * B-rep, face and mesh conversion run in Parallel.For loops whose thread-local results are merged
 * under a lock in Id order; each item's log text rides on Description or MaterialName until that
 * merge. DoWork must run first, because the progress callback uses the worker it stores.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Color = System.Drawing.Color;

namespace devDept.Eyeshot.Translators
{
	#region ReadSTEP
	/// <summary>
	/// Class to read files saved using the STEP file format.
	/// The STEP file format is described by ISO 10303 - https://www.iso.org/standard/66654.html.
	/// </summary>
	public partial class ReadSTEP : ReadFileAsyncWithBlocksAndLayers
	{
		/// <summary>
		/// Created anew by each ReadCadFormatAsync call. The progress handler sets its
		/// AbortRequested flag on cancel, so the loader must be assigned before it can report
		/// progress.
		/// </summary>
		private StepModelLoader stepLoader;
		/// <summary>
		/// Saved by DoWork so that stepParser_StatusUpdateRequired, which receives only the
		/// loader's event arguments, can report progress and check cancellation on the right
		/// worker.
		/// </summary>
		private BackgroundWorker postWorker;
		private DoWorkEventArgs postDoWorkEventArgs;

		#region Constructors

		/// <summary>
		/// Creates new instance from an external stream.
		/// </summary>
		/// <param name="stream">Stream.</param>
		public ReadSTEP(Stream stream) : base(stream)
		{
		}

		/// <summary>
		/// Creates new instance of the class.
		/// </summary>
		/// <param name="filePath">File path.</param>
		public ReadSTEP(string filePath) : base(filePath)
		{
		}

		#endregion

		/// <summary>
		/// The possible linear unit types that the entities read by this switch model importer can support.
		/// </summary>
		/// <remarks>
		/// This property is of type supportedLinearUnitsType enumerator that has the "FlagsAttribute", meaning that multiple values from supportedLinearUnitsType enumerator
		/// can be set simultaneously, creating a combined set of units supported by this importer (e.g. inch, foot).
		/// The value of this property is technology (CAD format) specific, thus there is no default value.
		/// The triangulations (meshes) of the geometries, whose edges were added to "entities" list of this importer, inherit linear unit type from this property.
		/// </remarks>
		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get
			{
				// Seven length units are accepted. Unitless is not among them, although
				// ReadCadFormatAsync keeps Units at Unitless until the file's units are known.
				return supportedLinearUnitsType.Inches | supportedLinearUnitsType.Feet | supportedLinearUnitsType.Miles | supportedLinearUnitsType.Millimeters | supportedLinearUnitsType.Centimeters | supportedLinearUnitsType.Meters | supportedLinearUnitsType.Kilometers;
			}
		}

		/// <summary>
		/// Read by the parallel workers and passed down to every static parser. When true, the
		/// surface parsers try Promote and the ellipse parser turns ellipses with equal radii into
		/// circles.
		/// </summary>
		bool simplify = true;
		/// <summary>
		/// Whether or not to attempt to simplify the geometry in order to obtain shapes of higher quality.
		/// </summary>
		public bool Simplify
		{
			get { return simplify; }
			set { simplify = value; }
		}

		/// <summary>
		/// The progress percentage contribution of the file loading operation during the reading process of the file by this translator.
		/// </summary>
		/// <param name="worker">The worker identifier.</param>
		/// <param name="doWorkEventArgs">The do work event of the worker.</param>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			Init(3, worker, doWorkEventArgs);

			// These must be stored before ReadCadFormatAsync starts, because the loader's progress
			// events reach stepParser_StatusUpdateRequired during that call.
			postWorker = worker;
			postDoWorkEventArgs = doWorkEventArgs;

			ReadCadFormatAsync(worker, doWorkEventArgs);
		}

		/// <summary>
		/// Runs the whole import and sets Result, which stays false unless parsing finished without
		/// a cancel or an exception. Header metadata is copied before the header check, so
		/// FileName, Author and the other fields are filled even when ReadHeader fails. Any
		/// exception is caught and its message logged, and the stream is closed in finally.
		/// </summary>
		private void ReadCadFormatAsync(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			bool result = false;
			Stopwatch taskElapsedTime = new Stopwatch(), uelTime = new Stopwatch(), cstTime = new Stopwatch();

			try
			{
				// Starts unitless. The value is replaced by the loader's units once the header is
				// accepted, and again by SetRoot when a shape becomes the root block.
				Units = linearUnitsType.Unitless;

				List<Entity> entList = new List<Entity>();

				stepLoader = new StepModelLoader();
				// Loader progress is forwarded through stepParser_StatusUpdateRequired, which also
				// turns a user cancel into AbortRequested on this loader.
				stepLoader.AddProgressListener(new WorkUnit.ProgressChangedEventHandler(stepParser_StatusUpdateRequired));

				taskElapsedTime.Start();
				// The whole file is held in memory as lines before any parsing starts; the
				// stopwatch around the call measures only this step.
				StringCollection sl = ReadFileInStringCollection();
				taskElapsedTime.Stop();

				// Metadata is read from the same lines and copied into the reader's properties
				// before the header check below.
				stepLoader.ReadFileName(sl, out string _fileName, out DateTime _creationDate, out string _author, out string _organization, out string _preProcessor, out string _originatingSystem);

				FileName = _fileName;
				Timestamp = _creationDate;
				Author = _author;
				Organization = _organization;
				PreProcessor = _preProcessor;
				OriginatingSystem = _originatingSystem;

				uelTime.Start();
				// A false result skips all geometry: Units stays Unitless, Result stays false, and
				// only the loader's log is appended.
				bool ueldone = stepLoader.ReadHeader(sl);
				uelTime.Stop();

				if (ueldone)
				{
					Units = stepLoader.GetLinearUnits();

					// Classify returns the shape definitions. ResolveRelations then fills
					// shellOrSurface and takes the list by ref, so it can replace either one; the
					// route chosen below depends on both.
					List<ModelBuilder> defShapeList = stepLoader.Classify();

					ModelBuilder shellOrSurface = new ModelBuilder();
					stepLoader.ResolveRelations(ref shellOrSurface, ref defShapeList);

					cstTime.Start();

					bool parsed;

					// Three routes follow. If shellOrSurface holds placement groups, the file is
					// treated as an assembly. Otherwise shape definitions or a current shape
					// become blocks. Failing both, loose surfaces, bodies, faces and curves become
					// top-level entities.
					if (shellOrSurface.GetGroups().Count > 0)
					{
						log.AppendLine(StringResources.GetString(923259212));

						// Each shape definition becomes a block in parallel. Keying the SortedList
						// by shape Id keeps the block order the same however the threads finish. A
						// duplicate Id makes SortedList.Add throw, which ends the read through the
						// catch below.
						SortedList<int, Block> outSortedBlocks = new SortedList<int, Block>();
						parsed = ParallelVer_C_4(stepLoader, defShapeList, outSortedBlocks, worker, doWorkEventArgs);

						Blocks = new BlockKeyedCollection(outSortedBlocks.Values, StringComparer.CurrentCultureIgnoreCase);

						// In this route every block entity is moved to the default layer,
						// overriding the captions ConvertAllFaces assigned; no caption layers are
						// registered on this path.
						foreach (var block in Blocks)
							foreach (Entity ent in block.Entities)
								ent.LayerName = Layer.DefaultLayerName;

						// Counts top-level assemblies: shapes that are not attached to a parent
						// and own placement groups. With two or more, each unattached shape is
						// placed at the origin by a BlockReference among the top-level entities.
						// With zero or one, each unattached shape goes to SetRoot instead.
						int cstCount = System.Linq.Enumerable.Count(defShapeList, b => !b.IsAttached() && b.GetGroups().Count > 0);

						foreach (ModelBuilder bg in defShapeList)
						{
							// Adds one transformed BlockReference per placement group into this
							// shape's block, so components are linked inside every block before
							// the top level is arranged.
							TraverseCsh(bg, Blocks);

							if (!bg.IsAttached())
							{
								if (cstCount > 1)
								{
									entList.Add(new BlockReference(0, 0, 0, bg.GetName(), 0));
								}
								else
								{
									SetRoot(bg);
								}
							}
						}
					}
					else if (defShapeList != null && defShapeList.Count > 0 || stepLoader.CurrentShape != null)
					{
						// Layers named by captions must exist before conversion assigns LayerName
						// to entities, so every shape, including the current one, is scanned
						// first.
						if (stepLoader.CurrentShape != null)
							ProductHandling(stepLoader.CurrentShape);

						foreach (ModelBuilder b in defShapeList)
							ProductHandling(b);

						SortedList<int, Block> sortedBlocks = new SortedList<int, Block>();
						// Blocks is replaced by a new collection here, so the current shape's
						// block has to be added after this line.
						parsed = ParallelVer_C_4(stepLoader, defShapeList, sortedBlocks, worker, doWorkEventArgs);
						Blocks = new BlockKeyedCollection(sortedBlocks.Values, StringComparer.CurrentCultureIgnoreCase);

						if (stepLoader.CurrentShape != null)
						{
							// The current shape is converted on this thread, outside the parallel
							// pass. An unnamed current shape is inlined as top-level entities; a
							// named one gets its own block, which becomes the root.
							Block cdsBlock = ConvertAllFaces(stepLoader.CurrentShape, stepLoader.GetAngularUnits(), simplify, log);

							if (stepLoader.CurrentShape.IsUnnamed())
							{
								entList.AddRange(cdsBlock.Entities);
							}
							else
							{
								Blocks.Add(cdsBlock);
								SetRoot(stepLoader.CurrentShape);
							}
						}

						foreach (ModelBuilder defShape in defShapeList)
						{
							// Every shape converted above has a block under its name, and the
							// collection was built with a case-insensitive comparer.
							Block block = Blocks[defShape.GetName()];

							// && binds tighter than ||. The branch runs when the shape has
							// placement groups, or when it is the only shape, nothing is loose yet
							// and no current-shape block was added (Blocks.Count equals
							// defShapeList.Count). For example, one named part with no assembly
							// data takes the second path and becomes the root.
							if (defShape.GetGroups().Count > 0 || defShapeList.Count == 1 && entList.Count == 0 && Blocks.Count == defShapeList.Count)
							{
								foreach (CoordinateSystemInfo mip in defShape.GetGroups())
								{
									// Group references are placed at the origin with no transform.
									// An unnamed shape puts them among the top-level entities; a
									// named one puts them inside its own block.
									BlockReference bf = new BlockReference(0, 0, 0, mip.GetName(), 0);

									if (defShape.IsUnnamed())
									{
										entList.Add(bf);
									}
									else
									{
										block.Entities.Add(bf);
									}
								}

								if (!defShape.IsUnnamed())
								{
									SetRoot(defShape);

									// A single shape already made root needs nothing else, so the
									// top-level reference handling below is skipped for it.
									if (defShapeList.Count == 1)
										continue;
								}
							}

							// A top-level shape without groups is either referenced from the top
							// level or inlined. It is inlined when it is unnamed and neither
							// ShouldAddFaceBRI nor ShouldAddShellBRI holds: its entities move to
							// entList and its block is removed.
							if (!defShape.IsAttached() && defShape.GetGroups().Count == 0)
							{
								if (ShouldAddFaceBRI(defShape) || ShouldAddShellBRI(defShape) || !defShape.IsUnnamed())
								{
									BlockReference bRef = new BlockReference(0, 0, 0, defShape.GetName(), 0);
									entList.Add(bRef);
								}
								else
								{
									// AddRange adds the same entity objects, so removing the block
									// afterwards drops only the container.
									entList.AddRange(block.Entities);
									Blocks.Remove(defShape.GetName());
								}
							}
						}
					}
					else
					{
						// Loose-geometry route. Captions of every tessellated item, body, face and
						// edge-based element are registered as layers before any parsing.
						List<Element2> surfaceList = new List<Element2>();
						stepLoader.GetSurfaceList(ref surfaceList);

						foreach (Element2 item in surfaceList)
						{
							ProductHandling(item);
						}

						List<ModelWriter> shapeList = new List<ModelWriter>();
						stepLoader.GetShapeList(ref shapeList);

						foreach (ModelWriter item in shapeList)
						{
							ProductHandling(item);
						}

						List<ModelWrapper> productList = new List<ModelWrapper>();
						stepLoader.GetProducts(ref productList);

						foreach (ModelWrapper item in productList)
						{
							ProductHandling(item);
						}

						List<Element2> faceList = new List<Element2>();
						stepLoader.CollectFaces(ref faceList);

						foreach (Element2 item in faceList)
						{
							ProductHandling(item);
						}

						SortedList<int, Entity> outSortedEntities = new SortedList<int, Entity>();
						SortedList<int, Entity[]> outSortedFaces = new SortedList<int, Entity[]>();
						SortedList<int, Entity[]> outSortedMeshes = new SortedList<int, Entity[]>();

						// &= on bool does not short-circuit, so all three passes run even after
						// one is cancelled. Each pass checks cancellation itself, and parsed ends
						// false if any pass returned false.
						parsed = ParseBrepsParallel(shapeList, outSortedEntities, stepLoader.GetAngularUnits(), worker, doWorkEventArgs);
						parsed &= ParseFacesParallel(productList, outSortedFaces, stepLoader.GetAngularUnits(), worker, doWorkEventArgs);
						parsed &= ParseMeshesParallel(surfaceList, outSortedMeshes, stepLoader.GetAngularUnits(), worker, doWorkEventArgs);

						// Results are appended by kind and, within each kind, by Id: B-reps, then
						// face surfaces, then meshes, then the remaining curves and points.
						entList.AddRange(outSortedEntities.Values);

						foreach (KeyValuePair<int, Entity[]> keyvalue in outSortedFaces)
						{
							entList.AddRange(keyvalue.Value);
						}

						foreach (KeyValuePair<int, Entity[]> keyvalue in outSortedMeshes)
						{
							entList.AddRange(keyvalue.Value);
						}

						// Points and curves are parsed on this thread with insideBlock false, so
						// an element with context takes its caption as its layer.
						Add_BREP_Default_Entities(faceList, stepLoader.GetAngularUnits(), entList, false, simplify, log);
					}
					cstTime.Stop();

					// On success, entities go into the root block when one was set, leaving
					// Entities empty; otherwise they become the reader's top-level entities. After
					// a cancel, Blocks keeps what was converted, but no entities are published.
					if (parsed)
					{
						if (Blocks.HasRootBlock())
						{
							Blocks.RootBlock.Entities.AddRange(entList);
							Entities = new Entity[] { };
						}
						else
						{
							Entities = entList.ToArray();
						}

						result = true;
					}
				}
				// Loader messages follow the reader's own messages. This line is skipped when an
				// exception was thrown.
				log.AppendLine(stepLoader.Log.ToString());
			}
			catch (Exception ex)
			{
				log.AppendLine(ex.Message);
			}
			finally
			{
				// Runs on success, failure and exception alike, and releases the stream that
				// ReadFileInStringCollection read through.
				CloseStream();
			}

			Result = result;
		}

		/// <summary>
		/// Marks the shape's block as root and adopts the shape's linear units, overriding the
		/// units taken from the header.
		/// </summary>
		private void SetRoot(ModelBuilder bg)
		{
			Blocks.SetRootBlock(bg.GetName());

			Units = bg.LinearUnits;
		}

		/// <summary>
		/// Registers a layer for each non-empty caption among a shape's bodies, items, faces, loop
		/// tables, curve groups and point sections. Only these top-level records are checked, not
		/// the children inside groups, and captions stay unchanged.
		/// </summary>
		private void ProductHandling(ModelBuilder a)
		{
			foreach (ModelWriter body in a.GetBodies())
			{
				if (!String.IsNullOrEmpty(body.Caption))
				{
					Get_Layer_4(body.Caption);
				}
			}

			foreach (Element2 item in a.GetItems())
			{
				if (!String.IsNullOrEmpty(item.Caption))
				{
					Get_Layer_4(item.Caption);
				}
			}

			foreach (ModelWrapper face in a.GetFaces())
			{
				if (!String.IsNullOrEmpty(face.Caption))
				{
					Get_Layer_4(face.Caption);
				}
			}

			foreach (ReportTable table in a.GetLoops())
			{
				if (!String.IsNullOrEmpty(table.Caption))
				{
					Get_Layer_4(table.Caption);
				}
			}

			foreach (ChildNodeGroup group in a.GetCurves())
			{
				if (!String.IsNullOrEmpty(group.Caption))
				{
					Get_Layer_4(group.Caption);
				}
			}

			foreach (IndexedSection section in a.GetPoints())
			{
				if (!String.IsNullOrEmpty(section.Caption))
				{
					Get_Layer_4(section.Caption);
				}
			}
		}

		/// <summary>
		/// Applies only to shapes holding nothing but curve groups or point sections. Each loop
		/// returns on its first element, so only the first curve group decides, or the first point
		/// section when there are no curve groups. A group with three children yields true; one
		/// with a single child yields false.
		/// </summary>
		private bool ShouldAddFaceBRI(ModelBuilder a)
		{
			if ((a.GetCurves().Count > 0 || a.GetPoints().Count > 0) && a.GetBodies().Count == 0 && a.GetFaces().Count == 0 && a.GetLoops().Count == 0)
			{
				foreach (ChildNodeGroup group in a.GetCurves())
				{
					return group.Children.Count > 1;
				}

				foreach (IndexedSection section in a.GetPoints())
				{
					return section.Sections.Count > 1;
				}
			}

			return false;
		}

		private bool ShouldAddShellBRI(ModelBuilder a)
		{
			// True only for shapes whose sole content is one or more loop tables.
			return a.GetCurves().Count == 0 && a.GetPoints().Count == 0 && a.GetBodies().Count == 0 && a.GetFaces().Count == 0 && a.GetLoops().Count > 0;
		}

		/// <summary>
		/// Maps loader progress onto a 0 to 100 scale. When UpdateProgressAndCheckCancelled reports
		/// a cancel, the handler sets a flag on the loader rather than throwing, so the loader
		/// decides where to stop.
		/// </summary>
		private void stepParser_StatusUpdateRequired(object sender, WorkUnit.ProgressChangedEventArgs e)
		{
			if (!UpdateProgressAndCheckCancelled(e.Progress, 100, ReadingText, postWorker, postDoWorkEventArgs, false))
			{
				stepLoader.AbortRequested = true;
			}
		}

		/// <summary>
		/// Reads the stream to its end as lines. ASCII decoding in System.Text turns any byte above
		/// 127 into '?'. The stream itself is closed by CloseStream in ReadCadFormatAsync.
		/// </summary>
		private StringCollection ReadFileInStringCollection()
		{
			StringCollection lines = new StringCollection();
			TextReader reader = new StreamReader(Stream, Encoding.ASCII);
			string line;

			while ((line = reader.ReadLine()) != null)
			{
				lines.Add(line);
			}

			return lines;
		}

		/// <summary>
		/// Converts each element and keys the result by element Id, so callers receive them in Id
		/// order. Elements that fail to convert are logged by ConvertEntity and skipped. Two
		/// elements with the same Id make SortedList.Add throw.
		/// </summary>
		private static void ParseGeometricEntities(List<Element2> items, SortedList<int, Entity> sortedEntities, angularUnitsType unit, bool insideBlock, bool simplify, StringBuilder log)
		{
			foreach (Element2 item in items)
			{
				Entity ent = ConvertEntity(item, unit, simplify, insideBlock, log);

				if (ent != null)
				{
					sortedEntities.Add(item.Id, ent);
				}
			}
		}

		/// <summary>
		/// Dispatches on the element's runtime type: points, trimmed curves, IndexedGroupRecord
		/// through the Bezier surface parser, composite curves, and anything else as a basis curve.
		/// A color found on the element switches the entity to byEntity coloring; otherwise the
		/// entity keeps its default color method.
		/// </summary>
		private static Entity ConvertEntity(Element2 item, angularUnitsType unit, bool simplify, bool insideBlock, StringBuilder log)
		{
			Entity ent = null;
			double[] color = null;

			if (item is CartesianPointData point)
			{
				double[] coordinates = point.GetPoint();

				// Points are drawn with size 4. GetPoint must return at least three coordinates.
				ent = new Point(new Point3D(coordinates[0], coordinates[1], coordinates[2]), 4f);

				if (point.Coordinates != null)
				{
					color = point.Coordinates;
				}
			}
			else if (item is ArrayCell cell)
			{
				// isEdge false keeps the curve in its stored direction instead of applying edge
				// orientation.
				ent = (Entity)ParseTrimmedCurve(new GeometryEntry(cell), unit, simplify, log, false);

				if (ent != null && cell.Coordinates != null)
				{
					color = cell.Coordinates;
				}
			}
			else if (item is IndexedGroupRecord)
			{
				ModelWrapper wrapper = new ModelWrapper(item);

				// No boundary curves are passed, and only the first surface of the returned array
				// is kept.
				ent = ParseBezierSurfaces(wrapper, new ICurve[0], simplify, log)[0];

				if (ent != null && wrapper.Coordinates != null)
				{
					color = wrapper.Coordinates;
				}
			}
			else if (item is ItemGroup pcom)
			{
				List<ICurve> curves = new List<ICurve>();

				// Each member is parsed separately and tagged with its target Id. Members that
				// fail are dropped, and the composite is built only when at least one member
				// survives.
				foreach (EntityReference bp in pcom.items)
				{
					GeometryEntry entry = new GeometryEntry(bp.Target);
					entry.SetSourceIndex(bp.Target.Id);

					ICurve cu = ParseTrimmedCurve(entry, unit, simplify, log, false);

					if (cu != null)
					{
						// Members whose category contains the resource string are reversed before
						// joining the composite.
						if (bp.Category.Contains(StringResources.GetString(923168351)))
							cu.Reverse();

						curves.Add(cu);
					}
				}

				if (curves.Count > 0)
				{
					if (pcom.Coordinates != null)
					{
						color = pcom.Coordinates;
					}

					ent = new CompositeCurve(curves, false);
				}
			}
			else
			{
				ent = (Entity)ParseBasisCurve(new GeometryEntry(item), simplify, log, false);

				if (ent != null && item.Coordinates != null)
				{
					color = item.Coordinates;
				}
			}

			if (ent != null)
			{
				if (color != null)
				{
					ent.ColorMethod = colorMethodType.byEntity;
					ent.Color = ConvertColor(color);
				}

				// Inside a block the layer is left to the caller. Outside, the caption becomes the
				// layer only when the element has context.
				if (item.Context != null && !insideBlock)
					ent.LayerName = item.Caption;

				return ent;
			}

			// The failure is logged with the element Id and reported as null, so callers skip the
			// element.
			log.AppendLine(StringResources.GetString(923259187) + item.Id);

			return null;
		}

		/// <summary>
		/// Builds one block, named after the shape and in its units, in a fixed order: B-reps from
		/// bodies, meshes from tessellated items, surfaces from faces, surfaces from loop tables,
		/// then curves and points. The shape's color is the default for every part; a body's or
		/// item's own color replaces it when its first channel is not -1.
		/// </summary>
		private static Block ConvertAllFaces(ModelBuilder shape, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			Block block = new Block(shape.GetName());
			block.Units = shape.LinearUnits;

			Color defaultColor = ConvertColor(shape.Coordinates);

			foreach (ModelWriter body in shape.GetBodies())
			{
				Color bodyColor = defaultColor;

				if (body.Coordinates != null && body.Coordinates[0] != -1)
				{
					// Channels are stored from 0 to 1 and scaled by 255 with truncation, so 0.5
					// gives 127.
					bodyColor = Color.FromArgb((int)(body.Coordinates[0] * 255), (int)(body.Coordinates[1] * 255), (int)(body.Coordinates[2] * 255));
				}

				// bodyColor is passed by ref. When every face of the body carries the same color,
				// BuildBrep clears the face colors and returns that color here for the whole
				// B-rep.
				Brep brep = BuildBrep(shape, unit, body, ref bodyColor, simplify, log);

				// A body whose edges fail to parse yields null and is left out of the block.
				if (brep != null)
				{
					brep.ColorMethod = colorMethodType.byEntity;
					brep.Color = bodyColor;

					if (body.Caption != null)
					{
						brep.LayerName = body.Caption;
					}

					brep.TranslationID = new TranslationIdentifier(body.Id, body.Tag);
					block.Entities.Add(brep);
				}
			}

			foreach (Element2 item in shape.GetItems())
			{
				Color meshColor = defaultColor;

				if (item.Coordinates != null && item.Coordinates[0] != -1)
				{
					meshColor = Color.FromArgb((int)(item.Coordinates[0] * 255), (int)(item.Coordinates[1] * 255), (int)(item.Coordinates[2] * 255));
				}

				foreach (Mesh mesh in Parse_Meshed_VersionC_4(item))
				{
					mesh.ColorMethod = colorMethodType.byEntity;
					mesh.Color = meshColor;

					if (item.Caption != null)
					{
						mesh.LayerName = item.Caption;
					}

					mesh.TranslationID = new TranslationIdentifier(item.Id, item.Tag);
					block.Entities.Add(mesh);
				}
			}

			SortedList<int, Entity[]> faces = new SortedList<int, Entity[]>();
			// Face surfaces take the shape color. ParseFaces keys them by face Id, so they enter
			// the block in Id order.
			ParseFaces(shape.GetFaces(), faces, unit, defaultColor, simplify, log);

			foreach (KeyValuePair<int, Entity[]> pair in faces)
			{
				block.Entities.AddRange(pair.Value);
			}

			foreach (ReportTable table in shape.GetLoops())
			{
				SortedList<int, Entity[]> tableFaces = new SortedList<int, Entity[]>();
				ParseFaces(table.rows, tableFaces, unit, defaultColor, simplify, log);

				foreach (KeyValuePair<int, Entity[]> pair in tableFaces)
				{
					foreach (Entity ent in pair.Value)
					{
						// A loop table's own color, when present, overrides the shape color on
						// every surface parsed from its rows.
						ApplyColor(ent, table.Coordinates);
					}
				}

				foreach (KeyValuePair<int, Entity[]> pair in tableFaces)
				{
					block.Entities.AddRange(pair.Value);
				}
			}

			List<Element2> elements = new List<Element2>();

			foreach (ChildNodeGroup group in shape.Curves)
			{
				elements.AddRange(group.Children);
			}

			foreach (IndexedSection section in shape.GetPoints())
			{
				elements.AddRange(section.Sections);
			}

			// Curve children and point sections are gathered into one list so that
			// ParseGeometricEntities sorts them together by Id. insideBlock true leaves their
			// layer unset.
			Add_BREP_Default_Entities(elements, unit, block.Entities, true, simplify, log);

			return block;
		}

		/// <summary>
		/// Parses the elements in Id order and appends them to the given list, which may be a
		/// block's entity list or the top-level list.
		/// </summary>
		private static void Add_BREP_Default_Entities(List<Element2> items, angularUnitsType unit, IList<Entity> entList, bool insideBlock, bool simplify, StringBuilder sbLog)
		{
			SortedList<int, Entity> sortedEntities = new SortedList<int, Entity>();

			ParseGeometricEntities(items, sortedEntities, unit, insideBlock, simplify, sbLog);

			foreach (Entity ent in sortedEntities.Values)
			{
				entList.Add(ent);
			}
		}

		/// <summary>
		/// Converts faces one by one on the calling thread. Unlike ParseFacesParallel, it reports
		/// no progress and writes log text directly.
		/// </summary>
		private static void ParseFaces(IList<ModelWrapper> items, SortedList<int, Entity[]> sortedEntities, angularUnitsType unit, Color color, bool simplify, StringBuilder log)
		{
			for (int count = items.Count, i = 0; i < count; i++)
			{
				ModelWrapper item = items[i];
				Entity[] faces = Parse_AdvancedFace_4(item, unit, color, simplify, log);
				sortedEntities.Add(item.Id, faces);
			}
		}

		/// <summary>
		/// Sets the entity color only when a color is present and its first channel is not -1,
		/// scaling channels by 255; the color method is left as it is.
		/// </summary>
		private static void ApplyColor(Entity ent, double[] color)
		{
			if (color != null && color[0] != -1)
			{
				ent.Color = Color.FromArgb((int)(color[0] * 255), (int)(color[1] * 255), (int)(color[2] * 255));
			}
		}

		/// <summary>
		/// Looks up the shape's block by name and appends one BlockReference per placement group,
		/// using the block's units. The block must exist; ParallelVer_C_4 creates one per shape.
		/// </summary>
		void TraverseCsh(ModelBuilder bg, BlockKeyedCollection blocks)
		{
			Block block = blocks[bg.GetName()];

			if (bg.GetGroups().Count > 0)
			{
				foreach (CoordinateSystemInfo info in bg.GetGroups())
				{
					AddBlockReference(info, block.Entities, block.Units, blocks);
				}
			}
		}

		/// <summary>
		/// A first channel of -1 means no color and yields ReadFileAsync.DEFAULT_COLOR. Otherwise
		/// each 0 to 1 channel is multiplied by 255 and truncated (0.5 gives 127), then passed
		/// through Utility.LimitRange with bounds 0 and 255.
		/// </summary>
		private static Color ConvertColor(double[] colorInfo)
		{
			Color color = ReadFileAsync.DEFAULT_COLOR;

			if (colorInfo[0] != -1)
			{
				int red = (int)(colorInfo[0] * 255);
				int green = (int)(colorInfo[1] * 255);
				int blue = (int)(colorInfo[2] * 255);

				Utility.LimitRange(0, ref red, 255);
				Utility.LimitRange(0, ref green, 255);
				Utility.LimitRange(0, ref blue, 255);

				color = Color.FromArgb(red, green, blue);
			}

			return color;
		}

		/// <summary>
		/// Assembles a solid from one body in stages: faces with loops, edges from the vertex map,
		/// a surface per face, then vertices from the entity map. Loop segments first hold raw edge
		/// keys, then dense edge indices after RemapCurveIndices, then compacted indices after edge
		/// compaction, so these steps must stay in order. If any edge curve fails to parse, the
		/// method returns null. shape is read only when the body has neither root-node markers nor
		/// vertices; ParseBrepsParallel passes null for it.
		/// </summary>
		private static Brep BuildBrep(ModelBuilder shape, angularUnitsType unit, ModelWriter body, ref Color color, bool simplify, StringBuilder log)
		{
			List<ModelWrapper> faceItems;

			if (body.RootNode.GetMarkers().Count > 0 || body.GetVertices().Count > 0)
			{
				// Root-node markers take precedence over body vertices. Either list supplies the
				// face records of the outer shell.
				faceItems = body.RootNode.GetMarkers().Count > 0 ? body.RootNode.GetMarkers() : body.GetVertices();
			}
			else
			{
				faceItems = shape.GetFaces();
			}

			// CreateFaces itself removes records without a model from faceItems, which keeps
			// faceItems[h] and outerFaces[h] aligned for AssignFaceSurfaces.
			Brep.Face[] outerFaces = CreateFaces(faceItems, ref color);
			Brep.Face[][] innerFaces = new Brep.Face[body.Nodes.Count][];

			for (int i = 0; i < body.Nodes.Count; i++)
			{
				FaceData node = body.Nodes[i];
				Color shellColor = Color.Empty;
				// Each node is an inner shell. Its shared face color goes into a local variable
				// and is discarded, so only the outer shell's color can reach the body.
				innerFaces[i] = CreateFaces(node.GetMarkers(), ref shellColor);
			}

			Brep.Edge[] edges = new Brep.Edge[body.GetVertexMap().Count];
			int count = 0;

			SortedDictionary<int, GeometryEntry> edgeEntries = new SortedDictionary<int, GeometryEntry>();

			// The vertex map is copied into a SortedDictionary so that edges get dense indices in
			// ascending key order: keys 17, 42 and 90 become edges 0, 1 and 2.
			foreach (DictionaryEntry entry in body.GetVertexMap())
			{
				edgeEntries.Add((int)entry.Key, (GeometryEntry)entry.Value);
			}

			Dictionary<int, int> indexMap = new Dictionary<int, int>();

			foreach (KeyValuePair<int, GeometryEntry> pair in edgeEntries)
			{
				// Edges are parsed with edge orientation. A single failure returns null for the
				// whole body instead of leaving a gap in the edge array.
				ICurve curve = ParseTrimmedCurve(pair.Value, unit, simplify, log, true);

				if (curve == null)
					return null;

				// Indices hold the raw keys of the edge's end points; they are replaced by vertex
				// indices near the end of this method.
				edges[count] = new Brep.Edge(curve, pair.Value.Indices[0], pair.Value.Indices[1]);

				if (!string.IsNullOrEmpty(pair.Value.GetLabel()))
				{
					edges[count].TranslationID = new TranslationIdentifier(pair.Value.GetLabel());
				}

				indexMap.Add(pair.Key, count);
				count++;
			}

			// Must run before AssignFaceSurfaces, which indexes the edges array with CurveIndex.
			RemapCurveIndices(outerFaces, indexMap);

			foreach (Brep.Face[] shell in innerFaces)
			{
				RemapCurveIndices(shell, indexMap);
			}

			AssignFaceSurfaces(0, faceItems, outerFaces, unit, edges, simplify, log);

			// A single face without loops on a sphere or torus is replaced by a closed primitive.
			// The primitive is sized from the surface, moved by aligning XY to the surface plane,
			// and given the face's data. In that case inner shells, edges and vertices are not
			// used.
			if (outerFaces.Length == 1 && outerFaces[0].Loops.Length == 0)
			{
				if (outerFaces[0].Surface is SphericalSurf sphere)
				{
					Brep sphereBrep = Brep.CreateSphere(sphere.Radius, 0);
					sphereBrep.TransformBy(new Align3D(Plane.XY, sphere.Plane));
					sphereBrep.Faces[0].FaceData = outerFaces[0].FaceData;

					return sphereBrep;
				}

				if (outerFaces[0].Surface is ToroidalSurf torus)
				{
					Brep torusBrep = Brep.CreateTorus(torus.MajorRadius, torus.MinorRadius, 0);
					torusBrep.TransformBy(new Align3D(Plane.XY, torus.Plane));
					torusBrep.Faces[0].FaceData = outerFaces[0].FaceData;

					return torusBrep;
				}
			}

			for (int i = 0; i < innerFaces.Length; i++)
			{
				// Inner shells are numbered from 1, because shell 0 is the outer one; the number
				// is stored on each edge the shell uses.
				AssignFaceSurfaces(i + 1, body.Nodes[i].GetMarkers(), innerFaces[i], unit, edges, simplify, log);
			}

			// Runs after every face has dropped its degenerate loops, so edges used only by those
			// loops are dropped as well.
			RemoveUnusedEdges(outerFaces, innerFaces, ref edges);

			// Vertices get dense indices from the entity map in the same way edges did, reusing
			// indexMap after Clear.
			Point3D[] vertices = new Point3D[body.GetEntityMap().Count];
			count = 0;

			Dictionary<int, HomogeneousPoint> points = new Dictionary<int, HomogeneousPoint>();

			foreach (DictionaryEntry entry in body.GetEntityMap())
			{
				points.Add((int)entry.Key, (HomogeneousPoint)entry.Value);
			}

			indexMap.Clear();

			foreach (KeyValuePair<int, HomogeneousPoint> pair in points)
			{
				vertices[count] = new Brep.Vertex(pair.Value.GetCoordinates());
				indexMap.Add(pair.Key, count);
				count++;
			}

			List<int>[] parents = new List<int>[count];

			for (int i = 0; i < parents.Length; i++)
			{
				parents[i] = new List<int>();
			}

			// Edge end keys become vertex indices, and each vertex collects the edges touching it:
			// edge i from vertex 3 to vertex 5 adds i to the parents of both. An end key missing
			// from the entity map makes the dictionary indexer throw.
			for (int i = 0; i < edges.Length; i++)
			{
				Brep.Edge edge = edges[i];

				edge.StartPointIndex = indexMap[edge.StartPointIndex];
				parents[edge.StartPointIndex].Add(i);

				edge.EndPointIndex = indexMap[edge.EndPointIndex];
				parents[edge.EndPointIndex].Add(i);
			}

			for (int i = 0; i < parents.Length; i++)
			{
				((Brep.Vertex)vertices[i]).Parents = parents[i].ToArray();
			}

			// The outer faces and the inner shells are handed to the constructor separately,
			// together with a tolerance of 0.001 and the local log; FixNormals then runs on the
			// result.
			Brep brep = new Brep(vertices, edges, outerFaces, false, innerFaces, true, true, log, 0.001)
			{
				TranslationID = new TranslationIdentifier(body.Id, body.Tag)
			};

			brep.FixNormals();

			return brep;
		}

		/// <summary>
		/// Shrinks the edge array to the edges some loop references and rewrites every segment to
		/// the new positions. With five edges of which 0, 2 and 3 are used, newIndices becomes [0,
		/// -1, 1, 2, -1] and the kept array holds three edges. No segment receives -1, because
		/// segments reference only used edges.
		/// </summary>
		private static void RemoveUnusedEdges(Brep.Face[] outer, Brep.Face[][] inner, ref Brep.Edge[] edges)
		{
			int edgeCount = edges.Length;
			bool[] used = new bool[edgeCount];
			int usedCount = 0;

			MarkUsedEdges(outer, used, ref usedCount);

			foreach (Brep.Face[] shell in inner)
			{
				MarkUsedEdges(shell, used, ref usedCount);
			}

			int[] newIndices = new int[edgeCount];
			int next = 0;

			for (int i = 0; i < edgeCount; i++)
			{
				if (used[i])
				{
					newIndices[i] = next;
					next++;
				}
				else
				{
					newIndices[i] = -1;
				}
			}

			Brep.Edge[] kept = new Brep.Edge[usedCount];

			RemapEdgeIndices(outer, newIndices);

			foreach (Brep.Face[] shell in inner)
			{
				RemapEdgeIndices(shell, newIndices);
			}

			next = 0;

			for (int i = 0; i < edgeCount; i++)
			{
				if (used[i])
				{
					kept[next] = edges[i];
					next++;
				}
			}

			edges = kept;
		}

		/// <summary>
		/// Marks each referenced edge once, so usedCount counts distinct edges even when two faces
		/// share one.
		/// </summary>
		private static void MarkUsedEdges(Brep.Face[] faces, bool[] used, ref int usedCount)
		{
			foreach (Brep.Face face in faces)
			{
				foreach (Brep.Loop loop in face.Loops)
				{
					for (int i = 0; i < loop.Segments.Length; i++)
					{
						int index = loop.Segments[i].CurveIndex;

						if (!used[index])
						{
							used[index] = true;
							usedCount = usedCount + 1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the old-to-new table built by RemoveUnusedEdges to every segment of every loop.
		/// </summary>
		private static void RemapEdgeIndices(Brep.Face[] faces, int[] newIndices)
		{
			foreach (Brep.Face face in faces)
			{
				foreach (Brep.Loop loop in face.Loops)
				{
					for (int i = 0; i < loop.Segments.Length; i++)
					{
						loop.Segments[i].CurveIndex = newIndices[loop.Segments[i].CurveIndex];
					}
				}
			}
		}

		/// <summary>
		/// Replaces raw edge keys in segments with dense edge indices. A key absent from the map
		/// throws KeyNotFoundException.
		/// </summary>
		private static void RemapCurveIndices(Brep.Face[] faces, Dictionary<int, int> indexMap)
		{
			foreach (Brep.Face face in faces)
			{
				foreach (Brep.Loop loop in face.Loops)
				{
					for (int i = 0; i < loop.Segments.Length; i++)
					{
						loop.Segments[i].CurveIndex = indexMap[loop.Segments[i].CurveIndex];
					}
				}
			}
		}

		/// <summary>
		/// Builds faces without surfaces, with oriented loops, from face records, then settles
		/// colors. When every face has the same color, face colors are cleared and that color is
		/// returned through color. When only some faces have colors, those equal to the incoming
		/// color are cleared so they inherit it. Records with a null Model are removed from the
		/// caller's list.
		/// </summary>
		private static Brep.Face[] CreateFaces(List<ModelWrapper> items, ref Color color)
		{
			int count = items.Count;
			List<Brep.Face> faces = new List<Brep.Face>(count);
			int coloredCount = 0;

			for (int i = 0; i < count; i++)
			{
				ModelWrapper item = items[i];

				if (item.Model == null)
				{
					items.RemoveAt(i);
					i--;
					count--;
				}
				else
				{
					// Surface stays null here and is assigned later by AssignFaceSurfaces;
					// FaceData keeps the record's label.
					Brep.Face face = new Brep.Face((AnalyticSurf)null, new Brep.Loop[0], true, (Color?)null, (string)null);
					face.FaceData = item.label;

					// Coordinates must not be null here. A first channel of -1 marks an uncolored
					// face.
					if (item.Coordinates[0] != -1)
					{
						face.Color = ConvertColor(item.Coordinates);
						coloredCount++;
					}

					face.Sense = item.GetOutputFlag();

					List<List<GeometryEntry>> loops = new List<List<GeometryEntry>>();
					// GetElementLoads fills one edge list per loop and returns the position of the
					// outer boundary.
					int outerIndex = item.GetElementLoads(ref loops);
					int loopCount = loops.Count;

					List<Brep.Loop> faceLoops = new List<Brep.Loop>(loopCount);

					for (int j = 0; j < loopCount; j++)
					{
						// An empty edge list yields no Brep loop. outerIndex drops by one for each
						// one skipped before it, so it keeps pointing into the compacted faceLoops list.
						if (loops[j].Count == 0)
						{
							// For loop sizes [3, 0, 4] with outerIndex 2, the empty loop is met
							// while faceLoops holds one loop, so outerIndex becomes 1, the new
							// slot of the 4-edge loop.
							if (faceLoops.Count < outerIndex)
								outerIndex--;
						}
						else
						{
							Brep.OrientedEdge[] segments = new Brep.OrientedEdge[loops[j].Count];

							for (int k = 0; k < loops[j].Count; k++)
							{
								// Segments refer to edges by source index, the vertex-map key that
								// RemapCurveIndices later converts. FlagGroups and ElementFlags
								// are read by the loop's original position j.
								segments[k] = new Brep.OrientedEdge(loops[j][k].GetSourceIndex(), item.FlagGroups[j][k]);
							}

							faceLoops.Add(new Brep.Loop(segments, item.ElementFlags[j]));
						}
					}

					// Moves the outer loop to slot 0 by swapping it with the loop that was first.
					// A negative outerIndex leaves the order unchanged.
					if (outerIndex > 0)
					{
						Brep.Loop first = faceLoops[0];
						faceLoops[0] = faceLoops[outerIndex];
						faceLoops[outerIndex] = first;
					}

					face.Loops = faceLoops.ToArray();
					faces.Add(face);
				}
			}

			// Example: with four red faces, the colors are cleared and color becomes red, so the
			// B-rep is colored once. When fully colored faces differ, all keep their colors. When
			// only some faces have colors, those equal to the incoming color are cleared.
			if (coloredCount == count && count > 0)
			{
				bool sameColor = true;
				Color first = faces.First().Color.Value;

				foreach (Brep.Face face in faces)
				{
					if (face.Color != first)
					{
						sameColor = false;
						break;
					}
				}

				if (sameColor)
				{
					foreach (Brep.Face face in faces)
					{
						face.Color = null;
					}

					color = first;
				}
			}
			else if (coloredCount > 0)
			{
				foreach (Brep.Face face in faces)
				{
					if (face.Color.HasValue && face.Color.Value == color)
					{
						face.Color = null;
					}
				}
			}

			return faces.ToArray();
		}

		/// <summary>
		/// Drops every loop made of a single straight-line edge. It walks backwards so that
		/// removals do not shift loops still to be checked. The dropped loop's edge then counts as
		/// unused unless another loop references it.
		/// </summary>
		private static void RemoveDegenerateLoops(Brep.Face face, Brep.Edge[] edges)
		{
			for (int i = face.Loops.Length - 1; i >= 0; i--)
			{
				Brep.Loop loop = face.Loops[i];

				if (loop.Segments.Length == 1)
				{
					Brep.OrientedEdge segment = loop.Segments[0];

					if (edges[segment.CurveIndex].Curve is Line)
					{
						List<Brep.Loop> loops = new List<Brep.Loop>(face.Loops);
						loops.RemoveAt(i);
						face.Loops = loops.ToArray();
					}
				}
			}
		}

		/// <summary>
		/// Converts each shape definition to a block on parallel threads. Results collect in
		/// thread-local SortedDictionary instances that are merged into sortedBlocks under a lock.
		/// Each block's log text travels in Description and moves to the shared log at merge time,
		/// so the log pieces follow merge order, not Id order. After a cancel the method stops the
		/// loop and returns false.
		/// </summary>
		bool ParallelVer_C_4(StepModelLoader loader, IList<ModelBuilder> defStepList, SortedList<int, Block> sortedBlocks, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			bool output = true;

			int length = defStepList.Count;
			int r = 0;

			Parallel.For(0, length, () =>
			{
				return new SortedDictionary<int, Block>();
			},
			(i, state, localSorted) =>
			{
				ModelBuilder p = defStepList[i];
				StringBuilder row = new StringBuilder();

				Block b = ConvertAllFaces(p, loader.GetAngularUnits(), simplify, row);

				// Description carries the block's log text until the merge below moves it to the
				// shared log and clears it.
				b.Description = row.ToString();

				localSorted.Add(p.Id, b);

				// Interlocked gives each finished item a distinct count, so the count reaches
				// length exactly once.
				int curr = Interlocked.Increment(ref r);

				// Cancellation is checked after each item. state.Stop lets running iterations
				// finish but starts no new ones.
				if (!UpdateProgressAndCheckCancelled(curr, length, ParsingText, worker, doWorkEventArgs, false))
				{
					output = false;

					state.Stop();
				}

				return localSorted;
			},
			(localSorted) =>
			{
				// The lock serialises merges from different threads into the shared SortedList and
				// the shared log.
				lock (sortedBlocks)
				{
					foreach (var item in localSorted)
					{
						sortedBlocks.Add(item.Key, item.Value);

						log.Append(item.Value.Description);
						item.Value.Description = string.Empty;
					}
				}
			});

			// After a cancel, the 100 percent update is skipped and false is returned.
			if (output)
				UpdateProgressTo100(ParsingText, worker);

			return output;
		}

		/// <summary>
		/// Parallel face-to-surface pass for the loose-geometry route. It uses the default color
		/// and keys results by face Id. Log text rides in each surface's MaterialName and is moved
		/// to the shared log and cleared at merge time.
		/// </summary>
		private bool ParseFacesParallel(IList<ModelWrapper> listProd, SortedList<int, Entity[]> completeSet, angularUnitsType unit, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			bool output = true;

			int length = listProd.Count;
			int r = 0;

			Parallel.For(0, length, () =>
			{
				return new SortedList<int, Entity[]>();
			},
			(i, state, localSorted) =>
			{
				ModelWrapper p = listProd[i];
				StringBuilder row = new StringBuilder();

				Entity[] faces = Parse_AdvancedFace_4(p, unit, ReadFileAsync.DEFAULT_COLOR, simplify, row);

				foreach (Entity en in faces)
				{
					// MaterialName serves only as a carrier for this face's log text until the
					// merge below clears it.
					en.MaterialName = row.ToString();
				}

				localSorted.Add(p.Id, faces);

				int curr = Interlocked.Increment(ref r);

				if (!UpdateProgressAndCheckCancelled(curr, length, ParsingText, worker, doWorkEventArgs, false))
				{
					output = false;

					state.Stop();
				}

				return localSorted;
			},
			(localSorted) =>
			{
				lock (completeSet)
				{
					foreach (var item in localSorted)
					{
						completeSet.Add(item.Key, item.Value);

						foreach (var element in item.Value)
						{
							log.Append(element.MaterialName);

							element.MaterialName = null;
						}
					}
				}
			});

			if (output)
				UpdateProgressTo100(ParsingText, worker);

			return output;
		}

		/// <summary>
		/// Parallel pass that turns tessellated elements into meshes keyed by element Id. Each mesh
		/// gets the element's color when one is present, plus a TranslationID from the element.
		/// Merging uses the same MaterialName hand-off as the other passes.
		/// </summary>
		private bool ParseMeshesParallel(IList<Element2> list, SortedList<int, Entity[]> sortedEntities, angularUnitsType unit, BackgroundWorker worker, DoWorkEventArgs doWorkEvenArgs)
		{
			bool output = true;

			int length = list.Count;
			int r = 0;

			Parallel.For(0, length, () =>
			{
				return new SortedList<int, Entity[]>();
			},
			(i, state, localSorted) =>
			{
				Element2 curve = list[i];
				StringBuilder row = new StringBuilder();

				List<Mesh> parts = Parse_Meshed_VersionC_4(curve);

				foreach (Mesh me in parts)
				{
					me.MaterialName = row.ToString();

					if (curve.Coordinates != null && curve.Coordinates[0] != -1)
					{
						me.Color = Color.FromArgb((int)(curve.Coordinates[0] * 255), (int)(curve.Coordinates[1] * 255), (int)(curve.Coordinates[2] * 255));
						me.ColorMethod = colorMethodType.byEntity;
					}

					me.TranslationID = new TranslationIdentifier(curve.Id, curve.Tag);
				}

				localSorted.Add(curve.Id, parts.ToArray());

				int curr = Interlocked.Increment(ref r);

				if (!UpdateProgressAndCheckCancelled(curr, length, ParsingText, worker, doWorkEvenArgs, false))
				{
					output = false;

					state.Stop();
				}

				return localSorted;
			},
			(localSorted) =>
			{
				lock (sortedEntities)
				{
					foreach (var item in localSorted)
					{
						sortedEntities.Add(item.Key, item.Value);

						foreach (var element in item.Value)
						{
							log.Append(element.MaterialName);

							element.MaterialName = null;
						}
					}
				}
			});

			if (output)
				UpdateProgressTo100(ParsingText, worker);

			return output;
		}

		/// <summary>
		/// A PlainRecord's sub-meshes are merged into one mesh with shared vertices. A
		/// StepTessellation yields one mesh per sub-mesh. Any other element yields an empty list.
		/// </summary>
		private static List<Mesh> Parse_Meshed_VersionC_4(Element2 curve)
		{
			List<Mesh> outList = new List<Mesh>();

			if (curve is PlainRecord tri)
			{
				// Equal points share one index. With sub-meshes [p, q, r] and [q, s], the table
				// assigns p 0, q 1, r 2 and s 3, and the second sub-mesh's map is [1, 3].
				Dictionary<Point3D, int> nTable = new Dictionary<Point3D, int>();

				List<IndexTriangle> triangles = new List<IndexTriangle>();

				foreach (MeshEntity sub in tri.GetControlPoints())
				{
					int[] map = new int[sub.GetVertices().Length];

					for (int i = 0; i < sub.GetVertices().Length; i++)
					{
						Point3D po = sub.GetVertices()[i];

						if (nTable.TryGetValue(po, out int nId))
						{
							map[i] = nId;
						}
						else
						{
							map[i] = nTable.Count;
							nTable.Add(po, nTable.Count);
						}
					}

					// C# allows these member assignments on a foreach variable only for a
					// reference type, so the source sub-mesh's triangles are rewritten in place to
					// the merged indices.
					foreach (IndexTriangle face in sub.GetTriangles())
					{
						face.V1 = map[face.V1];
						face.V2 = map[face.V2];
						face.V3 = map[face.V3];

						triangles.Add(face);
					}
				}

				outList.Add(new Mesh(nTable.Keys.ToArray(), triangles));
			}
			else if (curve is StepTessellation tessellation)
			{
				foreach (MeshEntity sub in tessellation.GetControlPoints())
				{
					outList.Add(new Mesh(sub.GetVertices(), sub.GetTriangles()));
				}
			}

			return outList;
		}

		/// <summary>
		/// Parallel pass that builds one B-rep per body for the loose-geometry route, passing null
		/// for the shape. A body's own color takes precedence; otherwise the B-rep gets the common
		/// face color that BuildBrep returned through _faceColor, or the default. Bodies that fail
		/// are skipped but still count toward progress.
		/// </summary>
		private bool ParseBrepsParallel(IList<ModelWriter> list, SortedList<int, Entity> sortedEntities, angularUnitsType unit, BackgroundWorker worker, DoWorkEventArgs doWorkEvenArgs)
		{
			bool result = true;

			int length = list.Count;
			int r = 0;

			Parallel.For(0, length, () =>
			{
				return new SortedList<int, Entity>();
			},
			(i, state, localSorted) =>
			{
				ModelWriter defShape = list[i];

				// Starts at the default and is replaced by BuildBrep when all of the body's faces
				// share one color.
				Color _faceColor = ReadFileAsync.DEFAULT_COLOR;
				StringBuilder row = new StringBuilder();

				Entity outer = BuildBrep(null, unit, defShape, ref _faceColor, simplify, row);

				if (outer != null)
				{
					outer.MaterialName = row.ToString();
					outer.ColorMethod = colorMethodType.byEntity;

					if (defShape.Coordinates != null && defShape.Coordinates[0] != -1)
					{
						outer.Color = ConvertColor(defShape.Coordinates);
					}
					else
						outer.Color = _faceColor;

					localSorted.Add(defShape.Id, outer);
				}

				int curr = Interlocked.Increment(ref r);

				if (!UpdateProgressAndCheckCancelled(curr, length, ParsingText, worker, doWorkEvenArgs, false))
				{
					result = false;

					state.Stop();
				}

				return localSorted;
			},
			(localSorted) =>
			{
				lock (sortedEntities)
				{
					foreach (var item in localSorted)
					{
						sortedEntities.Add(item.Key, item.Value);
						log.Append(item.Value.MaterialName);
						item.Value.MaterialName = null;
					}
				}
			});

			if (result)
				UpdateProgressTo100(ParsingText, worker);

			return result;
		}

		/// <summary>
		/// Gives each face its surface and registers the face with its edges. For face h it drops
		/// degenerate loops and turns each remaining loop into one boundary: a CompositeCurve for
		/// several segments, or the lone curve for one. It also sets each edge's shell number.
		/// items[h] must describe faces[h]. A surface that fails to parse leaves Face.Surface null.
		/// </summary>
		private static void AssignFaceSurfaces(int shellIndex, IList<ModelWrapper> items, IList<Brep.Face> faces, angularUnitsType unit, Brep.Edge[] edges, bool simplify, StringBuilder log)
		{
			int count = items.Count;

			for (int h = 0; h < count; h++)
			{
				ModelWrapper item = items[h];
				Brep.Face face = faces[h];

				List<ICurve> boundaries = new List<ICurve>();

				RemoveDegenerateLoops(face, edges);

				for (int m = 0; m < face.Loops.Length; m++)
				{
					Brep.Loop loop = face.Loops[m];
					ICurve[] curves = new ICurve[loop.Segments.Length];

					for (int l = 0; l < loop.Segments.Length; l++)
					{
						Brep.OrientedEdge segment = loop.Segments[l];
						Brep.Edge edge = edges[segment.CurveIndex];

						edge.ShellIndex = shellIndex;
						curves[l] = edge.Curve;

						// Parents grows by one per use. An edge shared by faces 2 and 5 ends with
						// Parents [2, 5]; an edge used twice by the same face gets h twice.
						if (edge.Parents == null)
						{
							edge.Parents = new int[] { h };
						}
						else
						{
							int length = edge.Parents.Length;
							Array.Resize(ref edge.Parents, length + 1);
							edge.Parents[length] = h;
						}
					}

					if (loop.Segments.Length > 1)
					{
						boundaries.Add(new CompositeCurve(curves, false));
					}
					else if (loop.Segments.Length == 1)
					{
						boundaries.Add(curves[0]);
					}
				}

				// face.Sense is passed by ref because the rational branch may change it when it
				// promotes the surface.
				AnalyticSurf surface = ParseAnalyticSurface(unit, item, boundaries, simplify, log, ref face.Sense);

				if (surface != null)
				{
					face.Surface = surface;
				}
			}
		}

		/// <summary>
		/// Builds trimmed surfaces for a standalone face record. Each loop is chained into one
		/// boundary, reversed when its loop flag is false, and the outer one is moved first. The
		/// parser for the face's kind then trims its surface with these boundaries. Kind None and
		/// unhandled kinds yield an empty array, and an unhandled kind is logged. Surviving
		/// surfaces get the given color, then the face's own color, its layer and a TranslationID.
		/// </summary>
		private static Entity[] Parse_AdvancedFace_4(ModelWrapper item, angularUnitsType unit, Color color, bool simplify, StringBuilder log)
		{
			if (item.GetKind() != ModelKind.None)
			{
				Surface[] surfaces = null;

				List<List<GeometryEntry>> loops = new List<List<GeometryEntry>>();
				int outerIndex = item.GetElementLoads(ref loops);

				List<ICurve> boundaries = new List<ICurve>(loops.Count);

				for (int i = 0; i < loops.Count; i++)
				{
					// FlagGroups?[i] passes null when the record has no flag groups, and ParseIter
					// then keeps every edge as parsed.
					ICurve boundary = ParseIter(loops[i], unit, item.FlagGroups?[i], simplify, log);

					if (boundary != null)
					{
						if (item.ElementFlags != null && !item.ElementFlags[i])
						{
							boundary.Reverse();
						}

						boundaries.Add(boundary);
					}
				}

				// The range check prevents a swap into a slot that does not exist, for example
				// when loops produced no boundary.
				if (outerIndex > -1 && outerIndex < boundaries.Count)
				{
					SwapFirst(boundaries, outerIndex);
				}

				switch (item.GetKind())
				{
					case ModelKind.BSplineSurface:
						surfaces = ParseBSplineSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.RationalBSplineSurface:
						surfaces = ParseRationalSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.BezierSurface:
						surfaces = ParseBezierSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.Plane:
						surfaces = ParsePlanarSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.Cylinder:
						surfaces = ParseCylindricalSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.Cone:
						surfaces = ParseConicalSurfaces(item, boundaries, unit, simplify, log);
						break;
					case ModelKind.Torus:
						surfaces = ParseToroidalSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.DegenerateTorus:
						surfaces = ParseDegenerateToroidalSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.Sphere:
						surfaces = ParseSphericalSurfaces(item, boundaries, simplify, log);
						break;
					case ModelKind.Revolution:
						surfaces = ParseRevolvedSurfaces(item, boundaries, unit, simplify, log);
						break;
					case ModelKind.Extrusion:
						surfaces = ParseExtrudedSurfaces(item, boundaries, unit, simplify, log);
						break;
					case ModelKind.OffsetSurface:
						surfaces = ParseOffsetSurfaces(item, boundaries, unit, simplify, log);
						break;
					default:
						log.AppendLine(StringResources.GetString(923259151) + item.GetKemIndex().ToString());
						surfaces = null;
						break;
				}

				if (surfaces != null)
				{
					Entity[] result = new Entity[surfaces.Length];

					for (int j = 0; j < surfaces.Length; j++)
					{
						Surface surface = surfaces[j];

						if (surface != null)
						{
							surface.ColorMethod = colorMethodType.byEntity;
							surface.Color = color;
							ApplyColor(surface, item.Coordinates);
							surface.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);
							surface.LayerName = item.Caption;
							result[j] = surface;
						}
					}

					return result;
				}
			}

			return new Entity[0];
		}

		private static void SwapFirst(List<ICurve> curves, int index)
		{
			if (curves.Count > 0)
			{
				ICurve first = curves[0];
				curves[0] = curves[index];
				curves[index] = first;
			}
		}

		/// <summary>
		/// Registers the caption as a layer. Get_Layer_4 returns the same name, so Caption keeps
		/// its value.
		/// </summary>
		private void ProductHandling(Element2 a)
		{
			if (!String.IsNullOrEmpty(a.Caption))
				a.Caption = Get_Layer_4(a.Caption);
		}

		/// <summary>
		/// Adds the layer with the given name if it does not exist yet.
		/// </summary>
		/// <param name="name">The layer name.</param>
		/// <returns>The layer name.</returns>
		private string Get_Layer_4(string name)
		{
			if (!Layers.Contains(name))
			{
				Layer new_layer = new Layer(name);
				Layers.Add(new_layer);
			}

			return name;
		}

		/// <summary>
		/// Returns one untrimmed analytic surface for a B-rep face, whose trimming comes from the
		/// Brep's own loops. The Parse*Surfaces counterparts instead return trimmed Surface arrays
		/// for standalone faces. Only the rational branch uses sense, and unknown kinds are logged
		/// and give null.
		/// </summary>
		private static AnalyticSurf ParseAnalyticSurface(angularUnitsType unit, ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log, ref bool sense)
		{
			AnalyticSurf surface = null;

			switch (item.GetKind())
			{
				case ModelKind.BSplineSurface:
					surface = ParseBSplineSurf(item, simplify, log);
					break;
				case ModelKind.RationalBSplineSurface:
					surface = ParseRationalSurf(item, boundaries, simplify, log, ref sense);
					break;
				case ModelKind.BezierSurface:
					surface = ParseBezierSurf(item, boundaries, simplify, log);
					break;
				case ModelKind.Plane:
					surface = ParsePlanarSurf(item, boundaries, simplify, log);
					break;
				case ModelKind.Cylinder:
					surface = ParseCylindricalSurf(item, boundaries, simplify, log);
					break;
				case ModelKind.Cone:
					surface = ParseConicalSurf(item, boundaries, unit, simplify, log);
					break;
				case ModelKind.Torus:
					surface = ParseToroidalSurf(item, boundaries, simplify, log);
					break;
				case ModelKind.DegenerateTorus:
					surface = ParseDegenerateToroidalSurf(item, boundaries, simplify, log);
					break;
				case ModelKind.Sphere:
					surface = ParseSphericalSurf(item, boundaries, simplify, log);
					break;
				case ModelKind.Revolution:
					surface = ParseRevolvedSurf(item, unit, boundaries, simplify, log);
					break;
				case ModelKind.Extrusion:
					surface = ParseTabulatedSurf(item, boundaries, unit, simplify, log);
					break;
				case ModelKind.OffsetSurface:
					surface = ParseOffsetSurf(item, boundaries, unit, simplify, log);
					break;
				default:
					log.AppendLine(StringResources.GetString(923259122) + item.GetKemIndex().ToString());
					break;
			}

			return surface;
		}

		/// <summary>
		/// Reads center, radius and axes from the record, replaces zero axes with defaults, and
		/// trims the sphere by the boundaries.
		/// </summary>
		private static Surface[] ParseSphericalSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] center = new double[3];
			double[] axis = new double[3];
			double[] refDir = new double[3];
			double radius = 0;

			item.TryGetSpring(ref center, ref radius, ref axis, ref refDir);
			FixAxes(axis, refDir);

			return new SphericalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), radius, item.GetKemIndex()).GetSurface(boundaries.ToArray(), !item.GetOutputFlag());
		}

		private static SphericalSurf ParseSphericalSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] center = new double[3];
			double[] axis = new double[3];
			double[] refDir = new double[3];
			double radius = 0;

			item.TryGetSpring(ref center, ref radius, ref axis, ref refDir);
			FixAxes(axis, refDir);

			return new SphericalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), radius, item.GetKemIndex());
		}

		/// <summary>
		/// Replaces zero vectors in place: a zero reference direction becomes (1, 0, 0) and a zero
		/// axis becomes (0, 0, 1), so the frame is not built from a zero vector.
		/// </summary>
		private static void FixAxes(double[] axis, double[] refDir)
		{
			if (refDir[0] == 0 && refDir[1] == 0 && refDir[2] == 0)
			{
				refDir[0] = 1;
			}

			if (axis[0] == 0 && axis[1] == 0 && axis[2] == 0)
			{
				axis[2] = 1;
			}
		}

		/// <summary>
		/// Trimmed torus for standalone faces. Unlike the sphere parsers, it does not replace zero
		/// axes.
		/// </summary>
		private static Surface[] ParseToroidalSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] center = new double[3];
			double[] axis = new double[3];
			double[] refDir = new double[3];
			double majorRadius = 0;
			double minorRadius = 0;

			item.TryGetBeam(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir);

			return new ToroidalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), majorRadius, minorRadius, item.GetKemIndex()).GetSurface(boundaries.ToArray(), !item.GetOutputFlag());
		}

		/// <summary>
		/// For B-rep faces. When the first boundary contains a seam circle inside the outer radius,
		/// it returns a RevolvedSurf instead of a torus. The profile is a full circle of the minor
		/// radius, centred majorRadius along refDir, that starts and ends at the seam's start
		/// point. Otherwise it returns a plain ToroidalSurf.
		/// </summary>
		private static AnalyticSurf ParseToroidalSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] centerArray = new double[3];
			double[] axisArray = new double[3];
			double[] refDirArray = new double[3];
			double majorRadius = 0;
			double minorRadius = 0;

			item.TryGetBeam(ref centerArray, ref majorRadius, ref minorRadius, ref axisArray, ref refDirArray);

			Point3D center = new Point3D(centerArray);
			Vector3D axis = new Vector3D(axisArray);
			Vector3D refDir = new Vector3D(refDirArray);

			if (boundaries.Count > 0 && FindSeamCircle(boundaries[0].GetIndividualCurves(), minorRadius + majorRadius, center, out ICurve seam))
			{
				Plane plane = new Plane(center + refDir * majorRadius, refDir, axis);
				Arc profile = new Arc(plane, plane.Origin, minorRadius, seam.StartPoint, seam.StartPoint, false);

				return new RevolvedSurf((Point3D)center.Clone(), (Vector3D)axis.Clone(), (Vector3D)refDir.Clone(), profile, item.GetKemIndex());
			}

			return new ToroidalSurf(center, axis, refDir, majorRadius, minorRadius, item.GetKemIndex());
		}

		/// <summary>
		/// Looks for two curves of the loop that are equal or opposite. The first such pair whose
		/// start and end lie equally far from the center (squared distances within 1e-12) decides,
		/// returning true when the start lies closer than radius. With major 10 and minor 2, radius
		/// is 12 and the limit 144, so a seam point 11 away (121) passes.
		/// </summary>
		private static bool FindSeamCircle(IList<ICurve> curves, double radius, Point3D center, out ICurve seam)
		{
			seam = null;

			for (int i = 0; i < curves.Count; i++)
			{
				ICurve first = curves[i];

				for (int j = i + 1; j < curves.Count; j++)
				{
					ICurve second = curves[j];

					if (Utility.AreCurvesEqualsOrOpposite(first, second, false, true))
					{
						double limit = radius * radius;
						double startDistance = Point3D.DistanceSquared(first.StartPoint, center);
						double endDistance = first.IsClosed ? startDistance : Point3D.DistanceSquared(first.EndPoint, center);

						if (Math.Abs(startDistance - endDistance) < 1e-12)
						{
							seam = first;

							return startDistance < limit;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Exactly equal radii give a sphere of the minor radius. Any other pair goes through
		/// CreateDegenerateTorus, and the result is trimmed by the boundaries.
		/// </summary>
		private static Surface[] ParseDegenerateToroidalSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] center = new double[3];
			double[] refDir = new double[3];
			double[] axis = new double[3];
			double majorRadius = 0;
			double minorRadius = 0;
			bool selectOuter = false;

			item.TryGetHingedBeam(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir, ref selectOuter);

			if (majorRadius != minorRadius)
			{
				return CreateDegenerateTorus(center, refDir, axis, majorRadius, minorRadius, selectOuter).GetSurface(boundaries.ToArray(), !item.GetOutputFlag());
			}

			return new SphericalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), minorRadius, item.GetKemIndex()).GetSurface(boundaries.ToArray(), !item.GetOutputFlag());
		}

		/// <summary>
		/// Revolves a circle of minorRadius, centred majorRadius from the axis in a plane
		/// containing it, keeping one of the two arcs the axis cuts off. angle marks where the
		/// circle meets the axis: major 1 and minor 2 give acos(-0.5) = 2π/3, where x = 1 +
		/// 2cos(2π/3) = 0. The default arc from 2π/3 to 4π/3 is the part with x ≤ 0. selectOuter
		/// takes -2π/3 to 2π/3 through x = 3. Math.Acos yields NaN when |major| exceeds |minor|.
		/// </summary>
		private static AnalyticSurf CreateDegenerateTorus(double[] center, double[] refDir, double[] axis, double majorRadius, double minorRadius, bool selectOuter)
		{
			Point3D origin = new Point3D(center);
			Vector3D xDir = new Vector3D(refDir);
			Vector3D zDir = new Vector3D(axis);

			// Without a reference direction, the frame is built from the axis alone.
			Plane frame = xDir.IsZero ? new Plane(origin, zDir) : new Plane(origin, xDir, Vector3D.Cross(zDir, xDir));
			Plane profilePlane = new Plane(origin, frame.AxisX, frame.AxisZ);

			double angle = Math.Acos(-majorRadius / minorRadius);

			Arc profile = new Arc(profilePlane, new Point2D(majorRadius, 0), minorRadius, angle, 2 * Math.PI - angle);

			if (selectOuter)
			{
				profile = new Arc(profilePlane, new Point2D(majorRadius, 0), minorRadius, -angle, angle);
			}

			// The revolved surface gets TranslationID 0 and is converted to an analytic surface
			// through its untrimmed NURBS form.
			return new RevolvedSurf(frame.Origin, frame.AxisZ, frame.AxisX, profile, 0).GetUntrimmed(null, true, out Surface _).ToAnalyticSurf();
		}

		private static AnalyticSurf ParseDegenerateToroidalSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] center = new double[3];
			double[] refDir = new double[3];
			double[] axis = new double[3];
			double majorRadius = 0;
			double minorRadius = 0;
			bool selectOuter = false;

			item.TryGetHingedBeam(ref center, ref majorRadius, ref minorRadius, ref axis, ref refDir, ref selectOuter);

			if (majorRadius != minorRadius)
			{
				return CreateDegenerateTorus(center, refDir, axis, majorRadius, minorRadius, selectOuter);
			}

			return new SphericalSurf(new Point3D(center), new Vector3D(axis), new Vector3D(refDir), minorRadius, item.GetKemIndex());
		}

		/// <summary>
		/// TryGetCable yields the reference direction before the axis, while the constructor takes
		/// the axis first, hence the order of the arguments below.
		/// </summary>
		private static Surface[] ParseCylindricalSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] location = new double[3];
			double[] xDir = new double[3];
			double[] zDir = new double[3];
			double radius = 0;

			item.TryGetCable(ref location, ref radius, ref xDir, ref zDir);

			return new CylindricalSurf(new Point3D(location), new Vector3D(zDir), new Vector3D(xDir), radius, item.GetKemIndex()).GetSurface(boundaries.ToArray(), !item.GetOutputFlag());
		}

		private static CylindricalSurf ParseCylindricalSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] location = new double[3];
			double[] xDir = new double[3];
			double[] zDir = new double[3];
			double radius = 0;

			item.TryGetCable(ref location, ref radius, ref xDir, ref zDir);

			return new CylindricalSurf(new Point3D(location), new Vector3D(zDir), new Vector3D(xDir), radius, item.GetKemIndex());
		}

		/// <summary>
		/// The semi-angle is converted to radians only when the file's angular unit is degrees. A
		/// zero radius means the placement lies at the apex, so AdjustConeRadius derives a radius
		/// and moves the origin using the first circle in the boundaries.
		/// </summary>
		private static Surface[] ParseConicalSurfaces(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			double[] location = new double[3];
			double[] refDir = new double[3];
			double[] axis = new double[3];
			double radius = 0;
			double semiAngle = 0;

			item.TryGetFrame(ref location, ref radius, ref refDir, ref axis, ref semiAngle);

			Point3D origin = new Point3D(location);
			double angle = unit == angularUnitsType.Degrees ? Utility.DegToRad(semiAngle) : semiAngle;

			if (radius == 0)
			{
				radius = AdjustConeRadius(boundaries, new Vector3D(axis), angle, ref origin);
			}

			return new ConicalSurf(origin, new Vector3D(axis), new Vector3D(refDir), radius, angle, item.GetKemIndex()).GetSurface(boundaries.ToArray(), !item.GetOutputFlag());
		}

		private static ConicalSurf ParseConicalSurf(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			double[] location = new double[3];
			double[] refDir = new double[3];
			double[] axis = new double[3];
			double radius = 0;
			double semiAngle = 0;

			item.TryGetFrame(ref location, ref radius, ref refDir, ref axis, ref semiAngle);

			Point3D origin = new Point3D(location);
			double angle = unit == angularUnitsType.Degrees ? Utility.DegToRad(semiAngle) : semiAngle;

			if (radius == 0)
			{
				radius = AdjustConeRadius(boundaries, new Vector3D(axis), angle, ref origin);
			}

			return new ConicalSurf(origin, new Vector3D(axis), new Vector3D(refDir), radius, angle, item.GetKemIndex());
		}

		/// <summary>
		/// Takes the first circle found in any boundary. t is the parameter of the circle's center
		/// along the axis from origin. The radius becomes circle.Radius + tan(angle)·t, and origin
		/// moves along the axis by radius / tan(angle). With a unit axis, angle π/4, circle radius
		/// 2 and t 3, the radius is 5 and origin moves 5. Without a circle, origin stays and 0 is
		/// returned.
		/// </summary>
		private static double AdjustConeRadius(IList<ICurve> boundaries, Vector3D axis, double angle, ref Point3D origin)
		{
			foreach (ICurve boundary in boundaries)
			{
				foreach (ICurve part in boundary.GetIndividualCurves())
				{
					if (part is Circle circle)
					{
						Segment3D axisSegment = new Segment3D(origin, origin + axis);
						Point3D center = circle.Center;
						double t = axisSegment.Project(center);
						double tangent = Math.Tan(angle);
						double radius = circle.Radius + tangent * t;

						origin = origin + axis * (radius / tangent);

						return radius;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// When the record carries point groups, each group becomes a closed polyline with its
		/// first point repeated at the end (four points give five), and these replace the
		/// boundaries. Otherwise the loop boundaries trim the plane.
		/// </summary>
		private static Surface[] ParsePlanarSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] location = new double[3];
			double[] xDir = new double[3];
			double[] zDir = new double[3];

			item.TryGetNodeData(ref location, ref xDir, ref zDir);

			List<ICurve> curves = new List<ICurve>();

			if (item.NodeGroups != null && item.NodeGroups.Count > 0 && item.NodeGroups[0].Count > 0)
			{
				for (int i = 0; i < item.NodeGroups.Count; i++)
				{
					int count = item.NodeGroups[i].Count;
					Point3D[] points = new Point3D[count + 1];

					for (int j = 0; j < count; j++)
					{
						points[j] = new Point3D(item.NodeGroups[i][j].GetPoint());
					}

					points[count] = (Point3D)points[0].Clone();

					curves.Add(new LinearPath(points));
				}
			}
			else
			{
				curves.AddRange(boundaries);
			}

			return new PlanarSurf(new Point3D(location), new Vector3D(zDir), new Vector3D(xDir), item.GetKemIndex()).GetSurface(curves.ToArray(), !item.GetOutputFlag());
		}

		/// <summary>
		/// Untrimmed plane for B-rep faces; point groups are not read here.
		/// </summary>
		private static PlanarSurf ParsePlanarSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			double[] location = new double[3];
			double[] xDir = new double[3];
			double[] zDir = new double[3];

			item.TryGetNodeData(ref location, ref xDir, ref zDir);

			return new PlanarSurf(new Point3D(location), new Vector3D(zDir), new Vector3D(xDir), item.GetKemIndex());
		}

		/// <summary>
		/// Sweeps the profile a margin past the span of the boundaries along the direction. With
		/// range [2, 12] and margin 0.2, the sweep length is 1.2 × 10 = 12 and the shift is 2 − 0.2
		/// × 10 / 2 = 1, covering 1 to 13 for a unit direction. DropLoops then trims the sweep. The
		/// result is null when the profile fails or GetExtrusionRange finds no range.
		/// </summary>
		private static Surface[] ParseExtrudedSurfaces(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			GeometryEntry profileEntry = null;
			double length = -1;
			double[] directionArray = new double[3];

			item.TryGetPointLoad(ref profileEntry, ref length, ref directionArray);

			ICurve profile = ParseTrimmedCurve(profileEntry, unit, simplify, log, false);
			Surface[] surfaces = null;

			if (profile != null)
			{
				Vector3D direction = new Vector3D(directionArray);

				if (!PlanarSurf.GetExtrusionRange(boundaries, profile.GetNurbsForm(), direction, out Interval range, out Vector3D _, out double margin))
				{
					return null;
				}

				Surface surface = profile.ExtrudeAsSurface((1 + margin) * direction * range.Length)[0];
				surface.Translate(direction * (range.t0 - margin * range.Length / 2));
				surface.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);

				surfaces = Surface.DropLoops(surface, boundaries, null);
			}

			return surfaces;
		}

		/// <summary>
		/// Unbounded extrusion for B-rep faces, built from the profile and the direction; null when
		/// the profile fails to parse.
		/// </summary>
		private static AnalyticSurf ParseTabulatedSurf(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			GeometryEntry profileEntry = null;
			double length = -1;
			double[] directionArray = new double[3];

			item.TryGetPointLoad(ref profileEntry, ref length, ref directionArray);

			ICurve profile = ParseTrimmedCurve(profileEntry, unit, simplify, log, false);

			if (profile != null)
			{
				Vector3D direction = new Vector3D(directionArray);

				return new TabulatedSurf(profile, direction, item.GetKemIndex());
			}

			return null;
		}

		/// <summary>
		/// The profile is aligned to the axis. A circle centred on the axis is cut to a half
		/// circle, and the result is revolved a full turn. A false output flag reverses U before
		/// the boundaries trim the surface.
		/// </summary>
		private static Surface[] ParseRevolvedSurfaces(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			GeometryEntry profileEntry = null;
			double[] location = new double[3];
			double[] axisArray = new double[3];

			item.TryGetLoadCase(ref profileEntry, ref location, ref axisArray);

			ICurve profile = ParseTrimmedCurve(profileEntry, unit, simplify, log, false);
			Surface[] surfaces = null;

			if (profile != null)
			{
				Point3D origin = new Point3D(location);
				Vector3D axis = new Vector3D(axisArray);

				Utility.AlignRevolutionProfile(origin, axis, ref profile, out Vector3D xAxis, out Segment3D _);
				FixRevolutionProfile(new Plane(origin, xAxis, axis), ref profile);

				Surface surface = profile.GetNurbsForm().RevolveAsSurface(0, 2 * Math.PI, axis, origin)[0];
				surface.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);

				if (!item.GetOutputFlag())
				{
					surface.ReverseU();
				}

				surfaces = Surface.DropLoops(surface, boundaries, null);
			}

			return surfaces;
		}

		/// <summary>
		/// Builds the untrimmed revolved surface for B-rep faces. The frame comes from the x axis
		/// returned by AlignRevolutionProfile, or from the axis alone when that x axis is zero.
		/// </summary>
		private static RevolvedSurf ParseRevolvedSurf(ModelWrapper item, angularUnitsType unit, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			GeometryEntry profileEntry = null;
			double[] location = new double[3];
			double[] axisArray = new double[3];

			item.TryGetLoadCase(ref profileEntry, ref location, ref axisArray);

			ICurve profile = ParseTrimmedCurve(profileEntry, unit, simplify, log, false);

			if (profile != null)
			{
				Point3D origin = new Point3D(location);
				Vector3D axis = new Vector3D(axisArray);

				Utility.AlignRevolutionProfile(origin, axis, ref profile, out Vector3D xAxis, out Segment3D axisSegment);

				ICurve original = (ICurve)profile.Clone();
				Plane plane;

				if (xAxis.IsZero)
				{
					plane = new Plane(origin, axis);
				}
				else
				{
					plane = new Plane(origin, xAxis, Vector3D.Cross(axis, xAxis));
				}

				// A straight profile parallel to the frame's Z axis is replaced by a line spanning
				// the boundaries' projected range plus 10 percent on each side: range [0, 50]
				// gives end parameters −5 and 55 on the axis segment. Both ends are then projected
				// back onto the original line.
				if (UtilityEx.IsLine(profile) && Vector3D.AreParallel(profile.StartTangent, plane.AxisZ))
				{
					PlanarSurf.GetProjectionRange(plane, boundaries, out Interval range);

					double extension = range.Length * 0.1;

					Point3D first = axisSegment.PointAt(range.t0 - extension);
					Point3D last = axisSegment.PointAt(range.t1 + extension);

					original.Project(first, out double firstParam);
					original.Project(last, out double lastParam);

					profile = new Line(original.PointAt(firstParam), original.PointAt(lastParam));

					// The new line keeps the original's direction; it is reversed when the
					// projected ends came out in the opposite order.
					if (Vector3D.AreOpposite(original.StartTangent, profile.StartTangent))
					{
						profile.Reverse();
					}
				}

				FixRevolutionProfile(new Plane(origin, xAxis, axis), ref profile);

				return new RevolvedSurf(origin, axis, xAxis, profile, 0) { TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.label) };
			}

			return null;
		}

		/// <summary>
		/// A circle or arc whose center lies on the revolution axis (X within 1e-12 in the profile
		/// plane) and spans more than π would sweep the same sphere twice. It is replaced by the
		/// half circle on the +X side, from 1.5π through 2π to 2.5π, both ends on the axis. When
		/// the circle's normal does not coincide with the plane's Z axis, the half circle runs from
		/// 2.5π to 1.5π instead.
		/// </summary>
		private static void FixRevolutionProfile(Plane plane, ref ICurve profile)
		{
			if (profile is Circle circle && Math.Abs(plane.Project(circle.Center).X) < 1e-12)
			{
				Interval domain = circle.Domain;

				if (circle is Arc arc)
				{
					domain = arc.Domain;
				}

				if (domain.Length > Math.PI + 1e-12)
				{
					if (Vector3D.AreCoincident(plane.AxisZ, circle.Plane.AxisZ))
					{
						profile = new Arc(plane, Point2D.Origin, circle.Radius, 1.5 * Math.PI, 2.5 * Math.PI);
						return;
					}

					profile = new Arc(plane, Point2D.Origin, circle.Radius, 2.5 * Math.PI, 1.5 * Math.PI);
				}
			}
		}

		/// <summary>
		/// Builds a non-rational surface from the record's degrees, knots and control grid, with
		/// points[i][j] at U index i and V index j. When simplify is on, a non-null result of
		/// Promote replaces the surface. A false output flag reverses U, and DropLoops trims the
		/// surface by the boundaries.
		/// </summary>
		private static Surface[] ParseBSplineSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			int degreeU = 0;
			int degreeV = 0;
			List<double> knotsU = new List<double>();
			List<double> knotsV = new List<double>();
			List<List<HomogeneousPoint>> points = new List<List<HomogeneousPoint>>();

			item.TryGetMeshResults(ref degreeU, ref degreeV, ref knotsU, ref knotsV, ref points);

			// points must hold at least one row, and points[0].Count sets the V size that every
			// row must match.
			Point4D[,] controlPoints = new Point4D[points.Count, points[0].Count];

			for (int j = 0; j < controlPoints.GetLength(1); j++)
			{
				for (int i = 0; i < controlPoints.GetLength(0); i++)
				{
					double[] coordinates = points[i][j].GetCoordinates();
					controlPoints[i, j] = new Point4D(coordinates[0], coordinates[1], coordinates[2], coordinates[3]);
				}
			}

			Surface surface = new Surface(degreeU, knotsU.ToArray(), degreeV, knotsV.ToArray(), controlPoints);

			if (simplify)
			{
				Surface promoted = surface.Promote();

				if (promoted != null)
				{
					surface = promoted;
				}
			}

			if (!item.GetOutputFlag())
			{
				surface.ReverseU();
			}

			surface.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);

			return Surface.DropLoops(surface, boundaries, null);
		}

		/// <summary>
		/// Untrimmed version for B-rep faces, wrapped as NurbsSurf. Construction errors are logged
		/// with the face's index and give null, which leaves that face without a surface.
		/// </summary>
		private static AnalyticSurf ParseBSplineSurf(ModelWrapper item, bool simplify, StringBuilder log)
		{
			int degreeU = 0;
			int degreeV = 0;
			List<double> knotsU = new List<double>();
			List<double> knotsV = new List<double>();
			List<List<HomogeneousPoint>> points = new List<List<HomogeneousPoint>>();

			item.TryGetMeshResults(ref degreeU, ref degreeV, ref knotsU, ref knotsV, ref points);

			Point4D[,] controlPoints = new Point4D[points.Count, points[0].Count];

			for (int j = 0; j < controlPoints.GetLength(1); j++)
			{
				for (int i = 0; i < controlPoints.GetLength(0); i++)
				{
					double[] coordinates = points[i][j].GetCoordinates();
					controlPoints[i, j] = new Point4D(coordinates[0], coordinates[1], coordinates[2], coordinates[3]);
				}
			}

			try
			{
				Surface surface = new Surface(degreeU, knotsU.ToArray(), degreeV, knotsV.ToArray(), controlPoints);
				AnalyticSurf result = new NurbsSurf(surface.DegreeU, surface.KnotVectorU, surface.DegreeV, surface.KnotVectorV, surface.ControlPoints, 0);

				if (simplify)
				{
					// Promote works on the untrimmed NURBS form, and a non-null result is
					// converted back to an analytic surface.
					Surface promoted = result.GetUntrimmed(null, true, out Surface _).Promote();

					if (promoted != null)
					{
						result = promoted.ToAnalyticSurf();
					}
				}

				result.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.label);

				return result;
			}
			catch (Exception ex)
			{
				log.AppendLine(ex.Message + StringResources.GetString(923259096) + item.GetKemIndex());

				return null;
			}
		}

		private static Surface[] ParseBezierSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			int degreeU = 0;
			int degreeV = 0;
			List<List<HomogeneousPoint>> points = new List<List<HomogeneousPoint>>();

			item.TryGetShellResults(ref degreeU, ref degreeV, ref points);

			Point4D[,] controlPoints = new Point4D[points.Count, points[0].Count];

			for (int j = 0; j < controlPoints.GetLength(1); j++)
			{
				for (int i = 0; i < controlPoints.GetLength(0); i++)
				{
					double[] coordinates = points[i][j].GetCoordinates();
					controlPoints[i, j] = new Point4D(coordinates[0], coordinates[1], coordinates[2], coordinates[3]);
				}
			}

			// Bezier patches carry no knots, so uniform knot vectors are generated from each
			// degree and the grid size in that direction.
			Surface surface = new Surface(degreeU, NurbsBase.UniformKnotVector(degreeU, controlPoints.GetLength(0)), degreeV, NurbsBase.UniformKnotVector(degreeV, controlPoints.GetLength(1)), controlPoints);

			if (simplify)
			{
				Surface promoted = surface.Promote();

				if (promoted != null)
				{
					surface = promoted;
				}
			}

			if (!item.GetOutputFlag())
			{
				surface.ReverseU();
			}

			surface.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);

			return Surface.DropLoops(surface, boundaries, null);
		}

		private static AnalyticSurf ParseBezierSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			int degreeU = 0;
			int degreeV = 0;
			List<List<HomogeneousPoint>> points = new List<List<HomogeneousPoint>>();

			item.TryGetShellResults(ref degreeU, ref degreeV, ref points);

			Point4D[,] controlPoints = new Point4D[points.Count, points[0].Count];

			for (int j = 0; j < controlPoints.GetLength(1); j++)
			{
				for (int i = 0; i < controlPoints.GetLength(0); i++)
				{
					double[] coordinates = points[i][j].GetCoordinates();
					controlPoints[i, j] = new Point4D(coordinates[0], coordinates[1], coordinates[2], coordinates[3]);
				}
			}

			AnalyticSurf result = new NurbsSurf(degreeU, NurbsBase.UniformKnotVector(degreeU, controlPoints.GetLength(0)), degreeV, NurbsBase.UniformKnotVector(degreeV, controlPoints.GetLength(1)), controlPoints, 0);

			if (simplify)
			{
				Surface promoted = result.GetUntrimmed(null, true, out Surface _).Promote();

				if (promoted != null)
				{
					result = promoted.ToAnalyticSurf();
				}
			}

			result.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.label);

			return result;
		}

		/// <summary>
		/// The fourth coordinate is the weight, and the other three are multiplied by it, so (1, 2,
		/// 3, 0.5) is stored as (0.5, 1, 1.5, 0.5). The non-rational parsers pass coordinates
		/// unchanged. An empty U knot list means uniform knots in both directions.
		/// </summary>
		private static Surface[] ParseRationalSurfaces(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log)
		{
			int degreeU = 0;
			int degreeV = 0;
			List<double> knotsU = new List<double>();
			List<double> knotsV = new List<double>();
			List<List<HomogeneousPoint>> points = new List<List<HomogeneousPoint>>();

			item.TryGetMeshResults(ref degreeU, ref degreeV, ref knotsU, ref knotsV, ref points);

			Point4D[,] controlPoints = new Point4D[points.Count, points[0].Count];
			int countU = controlPoints.GetLength(0);
			int countV = controlPoints.GetLength(1);

			for (int j = 0; j < countV; j++)
			{
				for (int i = 0; i < countU; i++)
				{
					double[] coordinates = points[i][j].GetCoordinates();
					double weight = coordinates[3];
					controlPoints[i, j] = new Point4D(coordinates[0] * weight, coordinates[1] * weight, coordinates[2] * weight, weight);
				}
			}

			Surface surface;

			if (knotsU.Count == 0)
			{
				surface = new Surface(degreeU, NurbsBase.UniformKnotVector(degreeU, countU), degreeV, NurbsBase.UniformKnotVector(degreeV, countV), controlPoints);
			}
			else
			{
				surface = new Surface(degreeU, knotsU.ToArray(), degreeV, knotsV.ToArray(), controlPoints);
			}

			if (simplify)
			{
				Surface promoted = surface.Promote();

				if (promoted != null)
				{
					surface = promoted;
				}
			}

			if (!item.GetOutputFlag())
			{
				surface.ReverseU();
			}

			surface.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);

			return Surface.DropLoops(surface, boundaries, null);
		}

		/// <summary>
		/// When promotion succeeds, UpdateAnalyticSurfSense adjusts the face sense for the promoted
		/// surface before that surface replaces the NURBS form. Of the surfaces
		/// ParseAnalyticSurface builds, only this one can change the face's sense.
		/// </summary>
		private static AnalyticSurf ParseRationalSurf(ModelWrapper item, IList<ICurve> boundaries, bool simplify, StringBuilder log, ref bool sense)
		{
			int degreeU = 0;
			int degreeV = 0;
			List<double> knotsU = new List<double>();
			List<double> knotsV = new List<double>();
			List<List<HomogeneousPoint>> points = new List<List<HomogeneousPoint>>();

			item.TryGetMeshResults(ref degreeU, ref degreeV, ref knotsU, ref knotsV, ref points);

			Point4D[,] controlPoints = new Point4D[points.Count, points[0].Count];
			int countU = controlPoints.GetLength(0);
			int countV = controlPoints.GetLength(1);

			for (int j = 0; j < countV; j++)
			{
				for (int i = 0; i < countU; i++)
				{
					double[] coordinates = points[i][j].GetCoordinates();
					double weight = coordinates[3];
					controlPoints[i, j] = new Point4D(coordinates[0] * weight, coordinates[1] * weight, coordinates[2] * weight, weight);
				}
			}

			AnalyticSurf result;

			if (knotsU.Count == 0)
			{
				result = new NurbsSurf(degreeU, NurbsBase.UniformKnotVector(degreeU, countU), degreeV, NurbsBase.UniformKnotVector(degreeV, countV), controlPoints, 0);
			}
			else
			{
				Surface surface = new Surface(degreeU, knotsU.ToArray(), degreeV, knotsV.ToArray(), controlPoints);
				result = new NurbsSurf(surface.DegreeU, surface.KnotVectorU, surface.DegreeV, surface.KnotVectorV, surface.ControlPoints, 0);
			}

			if (simplify)
			{
				Surface promoted = result.GetUntrimmed(null, true, out Surface _).Promote();

				if (promoted != null)
				{
					Utility.UpdateAnalyticSurfSense(promoted, ref sense);
					result = promoted.ToAnalyticSurf();
				}
			}

			result.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.label);

			return result;
		}

		/// <summary>
		/// Parses the base face through Parse_AdvancedFace_4 and offsets its first surface by
		/// distance, with a tolerance proportional to the control box diagonal. It then checks the
		/// side: when the first boundary is a composite whose start lies more than 1.5 × |distance|
		/// from the offset (over 3 for distance 2), the base is offset by −distance instead.
		/// </summary>
		private static Surface[] ParseOffsetSurfaces(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			ModelWrapper basis = new ModelWrapper();
			double distance = 0;

			item.TryGetSubModel(ref basis, ref distance);

			Surface baseSurface = (Surface)Parse_AdvancedFace_4(basis, unit, ReadFileAsync.DEFAULT_COLOR, simplify, log)[0];
			double tolerance = baseSurface.ControlBoundingBox().Diagonal * Utility.OffsetTolerance;

			baseSurface.Offset(distance, tolerance, out Surface offset);

			if (boundaries[0] is CompositeCurve composite)
			{
				Point3D start = composite.CurveList[0].StartPoint;

				offset.Project(start, Math.Abs(distance) / 10, false, out double u, out double v);

				if (offset.PointAt(u, v).DistanceTo(start) > 3 * Math.Abs(distance) / 2)
				{
					baseSurface.Offset(-distance, tolerance, out offset);
				}
			}

			if (!item.GetOutputFlag())
			{
				offset.ReverseU();
			}

			offset.TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.Tag);

			return Surface.DropLoops(offset, boundaries, null);
		}

		/// <summary>
		/// B-rep version. The base comes from ParseAnalyticSurface with a local sense that is
		/// discarded, and is made untrimmed against the boundaries with distance &gt; 0 as the
		/// flag. It is then offset by |distance|.
		/// </summary>
		private static NurbsSurf ParseOffsetSurf(ModelWrapper item, IList<ICurve> boundaries, angularUnitsType unit, bool simplify, StringBuilder log)
		{
			ModelWrapper basis = new ModelWrapper();
			double distance = 0;

			item.TryGetSubModel(ref basis, ref distance);

			bool sense = true;

			Surface baseSurface = ParseAnalyticSurface(unit, basis, boundaries, simplify, log, ref sense).GetUntrimmed(boundaries.ToArray(), distance > 0, out Surface _);
			double tolerance = baseSurface.ControlBoundingBox().Diagonal * Utility.OffsetTolerance;

			baseSurface.Offset(Math.Abs(distance), tolerance, out Surface offset);

			return new NurbsSurf(offset.DegreeU, offset.KnotVectorU, offset.DegreeV, offset.KnotVectorV, offset.ControlPoints, 0)
			{
				TranslationID = new TranslationIdentifier(item.GetKemIndex(), item.label)
			};
		}

		/// <summary>
		/// Chains a loop's edges into one curve. Each edge is parsed with edge orientation and
		/// reversed where its sense flag is false; failed edges are dropped, and SmartAdd joins the
		/// pieces. A null or empty flag list keeps every edge as parsed.
		/// </summary>
		private static ICurve ParseIter(List<GeometryEntry> edgeLoop, angularUnitsType unit, IList<bool> isCorrectSense, bool simplify, StringBuilder internalLog)
		{
			var outer = new List<ICurve>();

			for (int i = 0; i < edgeLoop.Count; i++)
			{
				ICurve curveStart = ParseTrimmedCurve(edgeLoop[i], unit, simplify, internalLog, true);

				if (curveStart != null)
				{
					if (isCorrectSense != null && isCorrectSense.Count > 0 && !isCorrectSense[i])
					{
						curveStart.Reverse();
					}

					outer.Add(curveStart);
				}
			}

			return UtilityEx.SmartAdd(outer, false);
		}

		/// <summary>
		/// Turns an edge or trimmed-curve record into a curve cut to its end points or parameters,
		/// dispatching on the record kind. A trim that fails is logged and the untrimmed curve
		/// returned, except in the default GeometryRecord case, which returns null. isEdge true
		/// makes ParseBasisCurve apply edge orientation.
		/// </summary>
		private static ICurve ParseTrimmedCurve(GeometryEntry entry, angularUnitsType unit, bool simplify, StringBuilder log, bool isEdge)
		{
			ICurve curve = null;
			ICurve trimmed;
			Point3D start, end;

			switch (entry.GetKind())
			{
				case EdgeKind3.TrimmedCurve:
				{
					double[] startPoint = new double[3];
					double[] endPoint = new double[3];
					double startParam = 0;
					double endParam = 0;
					bool keepWhole = false;
					GeometryEntry basis = new GeometryEntry();

					// Capped records trim by end points instead of parameters.
					if (entry.IsCapped())
					{
						entry.TryGetOffsetVectors(ref basis, ref startPoint, ref endPoint, ref keepWhole);

						curve = ParseBasisCurve(basis, simplify, log, isEdge);

						if (curve == null)
							return null;

						Point3D trimStart = new Point3D(startPoint);
						Point3D trimEnd = new Point3D(endPoint);

						if (!basis.IsReversed)
						{
							curve.Reverse();
						}

						if (curve is Line line)
						{
							// Lines are cut by projecting the trim points onto them, so points
							// slightly off the line still give a segment on it.
							curve = TrimLine(line, trimStart, trimEnd);
						}
						else if (curve.SubCurve(trimStart, trimEnd, out trimmed))
						{
							((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
							curve = trimmed;
						}
						else
						{
							LogTrimFailure(curve, log);
						}
					}
					else
					{
						entry.TryGetOffsetSegment(ref basis, ref startParam, ref endParam, ref keepWhole);

						curve = ParseBasisCurve(basis, simplify, log, isEdge);

						if (curve == null)
							return null;

						// Parameter-trimmed GeometryRecord: samples (f t², 2 f t) at the start,
						// middle and end parameters, with tangents (t, 1). One curve is built
						// through them and moved from the YX plane into the record's frame. With f
						// = 1 and parameters 0 to 2, the samples are (0, 0), (1, 2) and (4, 4).
						if (basis.Target is GeometryRecord record)
						{
							double[] location = record.Segment.Location.GetPoint();
							Vector3D xAxis = new Vector3D(record.Segment.RefDirection.components);
							Vector3D yAxis = Vector3D.Cross(new Vector3D(record.Segment.Axis.components), xAxis);
							double focal = record.Weight;

							Plane plane = new Plane(new Point3D(location[0], location[1], location[2]), new Vector3D(yAxis.X, yAxis.Y, yAxis.Z), new Vector3D(xAxis.X, xAxis.Y, xAxis.Z));
							Align3D align = new Align3D(Plane.YX, plane);

							double[] parameters = new double[] { startParam, (startParam + endParam) / 2, endParam };
							Point3D[] points = new Point3D[3];
							Vector3D[] tangents = new Vector3D[3];

							for (int n = 0; n < 3; n++)
							{
								double t = parameters[n];
								points[n] = new Point3D(focal * t * t, 2 * focal * t);
								double slope = 1 / (2 * focal) * points[n].Y;
								tangents[n] = new Vector3D(slope, 1);
							}

							curve = new Curve(points[0], tangents[0], points[2], tangents[2], points[1]);
							((Entity)curve).TranslationID = new TranslationIdentifier(basis.GetSourceIndex(), basis.Tag);
							((Entity)curve).TransformBy(align);
						}

						// Conic parameters are angles and are converted from degrees when needed.
						// Other curves that are not Curve objects have their parameters multiplied
						// by their length, so 0.5 on a line of length 10 becomes 5.
						bool isConic = curve is Circle || curve is Ellipse;

						if (isConic && unit == angularUnitsType.Degrees)
						{
							startParam = Utility.DegToRad(startParam);
							endParam = Utility.DegToRad(endParam);
						}
						else if (!isConic && !(curve is Curve))
						{
							startParam *= curve.Length();
							endParam *= curve.Length();
						}

						if (!keepWhole)
						{
							// A conic whose start parameter exceeds its end wraps past zero. A
							// basis that is not reversed swaps the two; a reversed one adds 2π to
							// the end, so 5.24 and 1.05 become 5.24 and 7.33.
							if (isConic && startParam > endParam)
							{
								if (!basis.IsReversed)
								{
									Utility.Swap(ref startParam, ref endParam);
								}
								else
								{
									endParam += 2 * Math.PI;
								}
							}

							// Ellipses become elliptical arcs directly from the angles; other
							// curves go through SubCurve.
							if (curve is Ellipse ellipse)
							{
								curve = new EllipticalArc(ellipse.Plane, ellipse.Plane.Origin, ellipse.RadiusX, ellipse.RadiusY, startParam, endParam);
								((Entity)curve).TranslationID = ellipse.TranslationID;
							}
							else if (curve.SubCurve(startParam, endParam, out trimmed))
							{
								((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
								curve = trimmed;
							}
							else
							{
								LogTrimFailure(curve, log);
							}
						}
					}
					break;
				}
				case EdgeKind3.RationalBSplineCurve:
				{
					curve = ParseBasisCurve(entry, simplify, log, isEdge);

					if (entry.GetStartData() != null)
					{
						GetEndPoints(entry, out start, out end);

						if (curve.SubCurve(start, end, out trimmed))
						{
							((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
							curve = trimmed;
						}
						else
						{
							LogTrimFailure(curve, log);
						}
					}
					break;
				}
				case EdgeKind3.BSplineCurve:
				{
					curve = ParseBasisCurve(entry, simplify, log, isEdge);

					if (entry.GetStartData() != null)
					{
						GetEndPoints(entry, out start, out end);

						// The tolerance scales with the control polygon: RelativeTolerance ×
						// ControlLength / 2π.
						double tolerance = Utility.RelativeTolerance * ((Curve)curve).ControlLength() / (2 * Math.PI);

						// Coinciding end points mean the edge is the whole closed curve. When the
						// curve's own start lies away from that vertex, the curve is split there
						// and the halves merged second then first, so the result starts and ends
						// at the vertex.
						if (start.DistanceTo(end) < tolerance)
						{
							if (curve.StartPoint.DistanceTo(end) > tolerance && curve.StartPoint.DistanceTo(start) > tolerance && curve.SplitBy(start, out ICurve first, out ICurve second))
							{
								curve = Curve.Merge(second, first);
								((Entity)curve).TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag);
							}
						}
						else
						{
							curve.ClosestPointTo(start, out double startParam);
							curve.ClosestPointTo(end, out double endParam);

							// When start comes after end on a closed curve, a parameter sitting at
							// one end of the domain is moved to the other end. On an open curve,
							// start falls back to the domain low end, or end to the domain high
							// end when end already sits at the low end.
							if (startParam > endParam)
							{
								if (curve.IsClosed)
								{
									if (startParam == curve.Domain.High)
									{
										startParam = curve.Domain.Low;
									}
									else if (endParam == curve.Domain.Low)
									{
										endParam = curve.Domain.High;
									}
								}
								else
								{
									if (endParam != curve.Domain.Low)
									{
										startParam = curve.Domain.Low;
									}
									else if (startParam != curve.Domain.High)
									{
										endParam = curve.Domain.High;
									}
								}
							}

							if (curve.SubCurve(startParam, endParam, out trimmed))
							{
								((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
								curve = trimmed;
							}
							else
							{
								LogTrimFailure(curve, log);
							}
						}
					}
					break;
				}
				case EdgeKind3.SurfaceCurve:
				{
					GeometryEntry inner = new GeometryEntry();
					entry.TryGetInner(ref inner);

					// The inner curve of a surface curve is used untrimmed.
					curve = ParseBasisCurve(inner, simplify, log, isEdge);
					break;
				}
				case EdgeKind3.WrappedCurve:
				{
					GeometryEntry wrapped = new GeometryEntry();
					List<Element2> parts = new List<Element2>();

					entry.TryGetWrapped(ref wrapped, ref parts);
					// The wrapped record inherits this record's direction and is parsed
					// recursively; it is then cut to the end points by a method chosen from its
					// type.
					wrapped.IsReversed = entry.IsReversed;

					curve = ParseTrimmedCurve(wrapped, unit, simplify, log, isEdge);

					if (curve != null && entry.GetStartData() != null)
					{
						GetEndPoints(entry, out start, out end);

						// Equal end points leave the curve whole.
						if (start != end)
						{
							if (wrapped.Target is FaceEntity)
							{
								curve = TrimHyperbola(wrapped, start, end, curve);
							}
							else if (curve is Ellipse ellipse)
							{
								trimmed = new EllipticalArc(ellipse.Plane, ellipse.Plane.Origin, ellipse.RadiusX, ellipse.RadiusY, start, end, false);
								((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
								curve = trimmed;
							}
							else if (curve is Line line)
							{
								curve = TrimLine(line, start, end);
							}
							else if (curve.SubCurve(start, end, out trimmed))
							{
								((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
								curve = trimmed;
							}
							else
							{
								LogTrimFailure(curve, log);
							}
						}
					}
					break;
				}
				case EdgeKind3.CurveGroup:
				{
					// Only the group's first part is parsed; it takes the group's direction and
					// end points.
					GeometryEntry first = new GeometryEntry();
					List<Element2> parts = new List<Element2>();

					entry.TryGetGroupParts(ref first, ref parts);
					first.IsReversed = entry.IsReversed;

					curve = ParseBasisCurve(first, simplify, log, isEdge);

					if (entry.GetStartData() != null && curve != null)
					{
						GetEndPoints(entry, out start, out end);

						if (curve.SubCurve(start, end, out trimmed))
						{
							((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
							curve = trimmed;
						}
						else
						{
							LogTrimFailure(curve, log);
						}
					}
					break;
				}
				case EdgeKind3.Point:
				{
					// A point record becomes a Point entity; any other target is logged and gives
					// null.
					if (entry.Target is CartesianPointData point)
					{
						curve = new Point(new Point3D(point.GetPoint()));
						((Entity)curve).TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag);
					}
					else
					{
						log.AppendLine(StringResources.GetString(923259061) + entry.GetSourceIndex().ToString());
					}
					break;
				}
				default:
				{
					// Plain basis curves are trimmed by end points. Hyperbola targets go through
					// TrimHyperbola. GeometryRecord targets use SubCurve, accepted only when both
					// ends land within a tolerance tied to the squared chord; otherwise the result
					// is null. Circles and ellipses are trimmed by angles from GetArcParameters.
					curve = ParseBasisCurve(entry, simplify, log, isEdge);

					if (curve != null && entry.GetStartData() != null)
					{
						if (entry.Target is FaceEntity)
						{
							GetEndPoints(entry, out start, out end);
							curve = TrimHyperbola(entry, start, end, curve);
						}

						if (entry.Target is GeometryRecord)
						{
							GetEndPoints(entry, out start, out end);

							double tolerance = Point3D.DistanceSquared(start, end) * Utility.RelativeTolerance;

							if (curve.SubCurve(start, end, out trimmed) && Point3D.DistanceSquared(trimmed.StartPoint, start) < tolerance && Point3D.DistanceSquared(trimmed.EndPoint, end) < tolerance)
							{
								((Entity)trimmed).TranslationID = ((Entity)curve).TranslationID;
								curve = trimmed;
							}
							else
							{
								curve = null;
							}
						}
						else if (curve is Circle circle)
						{
							GetEndPoints(entry, out start, out end);
							GetArcParameters(curve, start, end, out double startAngle, out double endAngle);

							// Angles that are equal modulo 2π mean a closed edge, so the full
							// circle is rebuilt starting at startAngle, putting its start on the
							// edge's vertex.
							if (!Utility.AreEqual(startAngle, endAngle, 2 * Math.PI) && !Utility.AreEqual(startAngle + 2 * Math.PI, endAngle, 2 * Math.PI))
							{
								curve = new Arc(circle.Plane, circle.Center, circle.Radius, startAngle, endAngle) { TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag) };
							}
							else
							{
								curve = new Arc(circle.Plane, Point2D.Origin, circle.Radius, startAngle, startAngle + 2 * Math.PI) { TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag) };
							}
						}
						else if (curve is Ellipse ellipse)
						{
							GetEndPoints(entry, out start, out end);
							GetArcParameters(curve, start, end, out double startAngle, out double endAngle);

							double tolerance = Utility.RelativeTolerance * Math.Max(ellipse.RadiusX, ellipse.RadiusY);

							if (!Utility.AreEqual(startAngle, endAngle, 2 * Math.PI) && !Utility.AreEqual(startAngle + 2 * Math.PI, endAngle, 2 * Math.PI))
							{
								curve = new EllipticalArc(ellipse.Plane, ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, startAngle, endAngle) { TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag) };
							}
							else if (ellipse.StartPoint.DistanceTo(start) > tolerance && ellipse.StartPoint.DistanceTo(end) > tolerance)
							{
								curve = new EllipticalArc(ellipse.Plane, ellipse.RadiusX, ellipse.RadiusY, startAngle, startAngle + 2 * Math.PI) { TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag) };
							}
						}
					}
					break;
				}
			}

			return curve;
		}

		/// <summary>
		/// Projects both points onto the line and joins the projections, keeping the line's
		/// TranslationID. The result runs from start to end whatever the original direction.
		/// </summary>
		private static ICurve TrimLine(Line line, Point3D start, Point3D end)
		{
			line.Project(start, out double startParam);
			line.Project(end, out double endParam);

			return new Line(line.PointAt(startParam), line.PointAt(endParam)) { TranslationID = line.TranslationID };
		}

		/// <summary>
		/// The curve must already carry a TranslationID; ParseBasisCurve sets one on every curve it
		/// returns.
		/// </summary>
		private static void LogTrimFailure(ICurve curve, StringBuilder log)
		{
			log.AppendLine(StringResources.GetString(923259034) + ((Entity)curve).TranslationID.Id.ToString());
		}

		/// <summary>
		/// Tries three things in order. First, SubCurve on the given curve, accepted only when both
		/// ends land within RelativeTolerance times the squared chord. Next, a three-sample
		/// approximation from IterativeHyperbolicParse, trimmed by SubCurve without that check.
		/// Last, a straight line between the points. Each result keeps the original TranslationID.
		/// </summary>
		private static ICurve TrimHyperbola(GeometryEntry entry, Point3D start, Point3D end, ICurve curve)
		{
			double tolerance = Point3D.DistanceSquared(start, end) * Utility.RelativeTolerance;
			TranslationIdentifier id = ((Entity)curve).TranslationID;

			if (curve.SubCurve(start, end, out ICurve trimmed) && Point3D.DistanceSquared(trimmed.StartPoint, start) < tolerance && Point3D.DistanceSquared(trimmed.EndPoint, end) < tolerance)
			{
				((Entity)trimmed).TranslationID = id;
				curve = trimmed;
			}
			else
			{
				curve = IterativeHyperbolicParse(entry, start, end);

				if (curve.SubCurve(start, end, out trimmed))
				{
					((Entity)trimmed).TranslationID = id;
					curve = trimmed;
				}
				else
				{
					curve = new Line(start, end);
					((Entity)curve).TranslationID = id;
				}
			}

			return curve;
		}

		/// <summary>
		/// Approximates the hyperbola between the given points with a curve through three samples.
		/// </summary>
		private static ICurve IterativeHyperbolicParse(GeometryEntry entry, Point3D startPoint, Point3D endPoint)
		{
			// The curve is c − a·cosh t·x − b·sinh t·y, where x is the negated reference direction
			// and y is perpendicular to it. Points are compared by their parameter along the y
			// line through c.
			FaceEntity hyperbola = (FaceEntity)entry.Target;

			double[] location = hyperbola.body.Location.GetPoint();

			Vector3D xDir = new Vector3D(hyperbola.body.RefDirection.components);
			xDir.Negate();

			Vector3D yDir = Vector3D.Cross(new Vector3D(hyperbola.body.Axis.components), xDir);

			double semiAxis = hyperbola.scale;
			double semiImagAxis = hyperbola.offset;

			Point3D center = new Point3D(location[0], location[1], location[2]);
			Segment3D axisSegment = new Segment3D(center, center + yDir);

			double startProjection = axisSegment.Project(startPoint);
			double endProjection = axisSegment.Project(endPoint);

			// The search starts at −2π and 2π and moves in π/4 steps, at most 8 per end. For
			// positive b, the projection falls as t grows. The start therefore steps up until it
			// passes startProjection, then backs off one step. The end mirrors this downward from
			// 2π. The resulting range brackets both points before the caller trims with SubCurve.
			double startParam = -2 * Math.PI;
			double endParam = 2 * Math.PI;
			int steps = 8;

			bool startIncreased = false, startDecreased = false, endIncreased = false, endDecreased = false;

			for (int i = 0; i < steps; i++)
			{
				Point3D point = center - semiAxis * Math.Cosh(startParam) * xDir - semiImagAxis * Math.Sinh(startParam) * yDir;
				double projection = axisSegment.Project(point);

				if (projection < startProjection)
				{
					if (startIncreased)
					{
						startParam -= Math.PI / 4;
						break;
					}

					startDecreased = true;
					startParam -= Math.PI / 4;
				}
				else if (projection > startProjection)
				{
					if (startDecreased)
					{
						break;
					}

					startIncreased = true;
					startParam += Math.PI / 4;
				}
			}

			for (int i = 0; i < steps; i++)
			{
				Point3D point = center - semiAxis * Math.Cosh(endParam) * xDir - semiImagAxis * Math.Sinh(endParam) * yDir;
				double projection = axisSegment.Project(point);

				if (projection < endProjection)
				{
					if (endIncreased)
					{
						break;
					}

					endDecreased = true;
					endParam -= Math.PI / 4;
				}
				else if (projection > endProjection)
				{
					if (endDecreased)
					{
						endParam += Math.PI / 4;
						break;
					}

					endIncreased = true;
					endParam += Math.PI / 4;
				}
			}

			// Samples at the start, middle and end, with derivative tangents, define the
			// three-point curve.
			double[] vals = new double[] { startParam, (startParam + endParam) / 2, endParam };

			Point3D[] Points = new Point3D[3];

			Vector3D[] Tangents = new Vector3D[3];

			for (int i = 0; i < 3; i++)
			{
				double val = vals[i];

				Points[i] = center - semiAxis * Math.Cosh(val) * xDir - semiImagAxis * Math.Sinh(val) * yDir;

				Tangents[i] = -semiAxis * Math.Sinh(val) * xDir - semiImagAxis * Math.Cosh(val) * yDir;
			}

			return new Curve(Points[0], Tangents[0], Points[2], Tangents[2], Points[1]);
		}

		/// <summary>
		/// Both start and end data must be present; callers check GetStartData first.
		/// </summary>
		private static void GetEndPoints(GeometryEntry entry, out Point3D start, out Point3D end)
		{
			start = new Point3D(entry.GetStartData().GetCoordinates());
			end = new Point3D(entry.GetEndData().GetCoordinates());
		}

		/// <summary>
		/// Builds the untrimmed curve for a record kind, or null for zero-radius circles, some
		/// degenerate B-splines, points and kinds not listed. When isEdge is set and the record is
		/// not reversed, the curve is flipped at the end. Every curve gets a TranslationID from the
		/// source index, or from the target when that index is -1.
		/// </summary>
		private static ICurve ParseBasisCurve(GeometryEntry entry, bool simplify, StringBuilder log, bool isEdge)
		{
			double[] location = new double[3];
			double[] xDir = new double[3];
			double[] yDir = new double[3];
			double[] normal = new double[3];
			double radius = 0;
			double radius2 = 0;
			int degree = 0;
			List<double> knots = new List<double>();
			List<HomogeneousPoint> controlPoints = new List<HomogeneousPoint>();
			Point4D[] points;
			ICurve curve = null;

			switch (entry.GetKind())
			{
				case EdgeKind3.Circle:
				{
					entry.TryGetPlaneData(ref location, ref radius, ref xDir, ref yDir, ref normal);

					Point3D center = new Point3D(location);
					Plane plane = ParsePlane(center, xDir, yDir, normal);

					// Radii below 1e-12 give no curve, so callers receive null.
					if (radius < 1e-12)
					{
						curve = null;
					}
					else
					{
						curve = new Circle(plane, center, radius);
					}
					break;
				}
				case EdgeKind3.Ellipse:
				{
					entry.TryGetSpiralData(ref location, ref radius, ref radius2, ref xDir, ref yDir, ref normal);

					Point3D center = new Point3D(location);
					Plane plane = ParsePlane(center, xDir, yDir, normal);

					Ellipse ellipse = new Ellipse(plane, center, radius, radius2);
					curve = ellipse;

					// With simplify on, an ellipse that IsCircle reports as circular becomes a
					// Circle.
					if (simplify && ellipse.IsCircle)
					{
						curve = new Circle(ellipse.Plane, Point2D.Origin, ellipse.RadiusX);
					}
					break;
				}
				case EdgeKind3.Line:
				{
					double[] startPoint = new double[3];
					Line line;

					// Traced together with the final flip below: an edge runs from start to end
					// whether or not it is reversed, while a non-edge line runs from end to start.
					if (entry.GetStartData() != null && entry.GetEndData() != null)
					{
						double[] endPoint = new double[3];
						entry.TryGetLineEndpoints(ref startPoint, ref endPoint);

						if (isEdge && entry.IsReversed)
						{
							line = new Line(new Point3D(startPoint), new Point3D(endPoint));
						}
						else
						{
							line = new Line(new Point3D(endPoint), new Point3D(startPoint));
						}
					}
					else
					{
						// Without end data, the line starts at the stored point and runs length
						// along direction.
						double length = 0;
						double[] direction = new double[3];
						entry.TryGetArcData(ref startPoint, ref length, ref direction);

						Point3D P0 = new Point3D(startPoint);
						line = new Line(P0, P0 + new Vector3D(direction) * length);
					}

					curve = line;
					break;
				}
				case EdgeKind3.Polyline:
				{
					List<CartesianPointData> pointList = new List<CartesianPointData>();
					entry.TryGetPointList(ref pointList);

					Point3D[] vertices = new Point3D[pointList.Count];

					for (int i = 0; i < pointList.Count; i++)
					{
						vertices[i] = new Point3D(pointList[i].GetPoint());
					}

					curve = new LinearPath(vertices);
					break;
				}
				case EdgeKind3.BSplineCurve:
				{
					entry.TryGetBoundaryData(ref degree, ref knots, ref controlPoints);

					points = new Point4D[controlPoints.Count];

					for (int i = 0; i < controlPoints.Count; i++)
					{
						double[] coordinates = controlPoints[i].GetCoordinates();
						points[i] = new Point4D(coordinates[0], coordinates[1], coordinates[2], coordinates[3]);
					}

					// A knot list of exactly 2(degree + 1) entries whose entry at degree + 1
					// equals the first is replaced by a uniform vector; with degree 2, that is six
					// knots whose fourth equals the first.
					if (knots.Count == 2 * (degree + 1) && knots[degree + 1] == knots[0])
					{
						curve = new Curve(degree, NurbsBase.UniformKnotVector(degree, controlPoints.Count), points, true);
					}
					else if (points.Length > 1)
					{
						curve = new Curve(degree, knots.ToArray(), points, true);
					}
					break;
				}
				case EdgeKind3.RationalBSplineCurve:
				{
					entry.TryGetBoundaryData(ref degree, ref knots, ref controlPoints);

					points = new Point4D[controlPoints.Count];

					for (int i = 0; i < controlPoints.Count; i++)
					{
						double[] coordinates = controlPoints[i].GetCoordinates();
						double weight = coordinates[3];
						// Weights multiply the coordinates, as for rational surfaces.
						points[i] = new Point4D(coordinates[0] * weight, coordinates[1] * weight, coordinates[2] * weight, weight);
					}

					if (knots.Count > 0)
					{
						curve = new Curve(degree, knots.ToArray(), points, true);
					}
					else
					{
						curve = new Curve(degree, NurbsBase.UniformKnotVector(degree, controlPoints.Count), points, true);
					}
					break;
				}
				case EdgeKind3.BezierCurve:
				{
					entry.TryGetPointsData(ref degree, ref controlPoints);

					points = new Point4D[controlPoints.Count];

					for (int i = 0; i < controlPoints.Count; i++)
					{
						double[] coordinates = controlPoints[i].GetCoordinates();
						// Only three coordinates are read, so no weight from the record reaches
						// the Bezier control points.
						points[i] = new Point4D(coordinates[0], coordinates[1], coordinates[2]);
					}

					curve = new Curve(degree, NurbsBase.UniformKnotVector(degree, controlPoints.Count), points, true);
					break;
				}
				// Approximated by one curve through samples at t = −100, 0 and 100 of x = t² / 4f,
				// y = t, with tangent (t / 2f, 1), then moved from the YX plane into the record's
				// frame. With focal length 25, the end samples are (100, ±100) with tangents (±2,
				// 1).
				case EdgeKind3.Parabola:
				{
					double focalLength = 0;
					entry.TryGetPlaneFrame(ref location, ref xDir, ref yDir, ref focalLength);

					Plane plane = new Plane(new Point3D(location[0], location[1], location[2]), new Vector3D(yDir[0], yDir[1], yDir[2]), new Vector3D(xDir[0], xDir[1], xDir[2]));
					Align3D align = new Align3D(Plane.YX, plane);

					Point3D[] samples = new Point3D[3];
					Vector3D[] tangents = new Vector3D[3];
					double[] parameters = new double[] { -100, 0, 100 };

					for (int i = 0; i < 3; i++)
					{
						double t = parameters[i];
						samples[i] = new Point3D(1 / (4 * focalLength) * t * t, t);
						double slope = 1 / (2 * focalLength) * samples[i].Y;
						tangents[i] = new Vector3D(slope, 1);
					}

					curve = new Curve(samples[0], tangents[0], samples[2], tangents[2], samples[1]);
					((Entity)curve).TransformBy(align);
					break;
				}
				// Approximated through samples at t = −π, 0 and π of c − a·cosh t·x − b·sinh t·y,
				// with derivative tangents; at t = 0 the sample is the vertex c − a·x.
				case EdgeKind3.Hyperbola:
				{
					double semiAxis = 0;
					double semiImagAxis = 0;
					entry.TryGetNegatedFrame(ref location, ref xDir, ref yDir, ref semiAxis, ref semiImagAxis);

					Point3D center = new Point3D(location[0], location[1], location[2]);
					Vector3D yAxis = new Vector3D(yDir[0], yDir[1], yDir[2]);
					Vector3D xAxis = new Vector3D(xDir[0], xDir[1], xDir[2]);

					Point3D[] samples = new Point3D[3];
					Vector3D[] tangents = new Vector3D[3];
					double[] parameters = new double[] { -Math.PI, 0, Math.PI };

					for (int i = 0; i < 3; i++)
					{
						double t = parameters[i];
						samples[i] = center - semiAxis * Math.Cosh(t) * xAxis - semiImagAxis * Math.Sinh(t) * yAxis;
						tangents[i] = -semiAxis * Math.Sinh(t) * xAxis - semiImagAxis * Math.Cosh(t) * yAxis;
					}

					curve = new Curve(samples[0], tangents[0], samples[2], tangents[2], samples[1]);
					break;
				}
				case EdgeKind3.Point:
					log.AppendLine(StringResources.GetString(923259061) + entry.GetSourceIndex().ToString());
					break;
			}

			// Edges not marked reversed are flipped here, after the kind-specific construction;
			// the line case above already allows for this flip.
			if (curve != null && isEdge && !entry.IsReversed)
			{
				curve.Reverse();
			}

			if (curve != null)
			{
				if (entry.GetSourceIndex() != -1)
				{
					((Entity)curve).TranslationID = new TranslationIdentifier(entry.GetSourceIndex(), entry.Tag);
				}
				else
				{
					((Entity)curve).TranslationID = new TranslationIdentifier(entry.Target.Id, entry.Target.Tag);
				}
			}

			return curve;
		}

		/// <summary>
		/// Finds the parameters of the two points and normalises them so that end exceeds start. A
		/// start that AreEqual matches to 2π becomes 0, an end matched to 0 becomes 2π, and an end
		/// below start gains 2π, so 5.5 and 1.0 become 5.5 and 7.28.
		/// </summary>
		private static void GetArcParameters(ICurve curve, Point3D start, Point3D end, out double startParam, out double endParam)
		{
			curve.ClosestPointTo(start, out startParam);
			curve.ClosestPointTo(end, out endParam);

			if (Utility.AreEqual(startParam, 2 * Math.PI, 2 * Math.PI))
			{
				startParam = 0;
			}

			if (Utility.AreEqual(endParam, 0, 2 * Math.PI))
			{
				endParam = 2 * Math.PI;
			}

			if (startParam > endParam)
			{
				endParam = endParam + 2 * Math.PI;
			}
		}

		/// <summary>
		/// A zero x direction falls back to a plane built from the normal; otherwise x and y define
		/// the plane and the normal is ignored.
		/// </summary>
		private static Plane ParsePlane(Point3D origin, double[] xDir, double[] yDir, double[] normal)
		{
			Vector3D xAxis = new Vector3D(xDir);

			if (xAxis.IsZero)
			{
				return new Plane(origin, new Vector3D(normal));
			}

			return new Plane(origin, xAxis, new Vector3D(yDir));
		}

		/// <summary>
		/// Places one component. TryGetCoefficients fills a source frame and a target frame. When a
		/// source origin is present, the transformation maps the source origin and axes (axis 2,
		/// axis 1 × axis 2, axis 1) onto the target's, with the target axes normalised first; a
		/// null source origin keeps the identity. The reference names its block by info.Name and
		/// takes its TranslationID from the description, or null when that is empty.
		/// </summary>
		private void AddBlockReference(CoordinateSystemInfo info, IList<Entity> entities, linearUnitsType units, BlockKeyedCollection blocks)
		{
			string name = null;
			double[] sourceOrigin = new double[3];
			double[] sourceAxis1 = new double[3];
			double[] sourceAxis2 = new double[3];
			double[] targetOrigin = new double[3];
			double[] targetAxis1 = new double[3];
			double[] targetAxis2 = new double[3];

			info.TryGetCoefficients(ref name, ref targetOrigin, ref targetAxis1, ref targetAxis2, ref sourceOrigin, ref sourceAxis1, ref sourceAxis2);

			Transformation transformation = new Identity();

			if (sourceOrigin != null)
			{
				Point3D fromOrigin = new Point3D(sourceOrigin);
				Vector3D fromAxis1 = new Vector3D(sourceAxis1);
				Vector3D fromAxis2 = new Vector3D(sourceAxis2);

				Point3D toOrigin = new Point3D(targetOrigin);
				Vector3D toAxis1 = new Vector3D(targetAxis1);
				toAxis1.Normalize();
				Vector3D toAxis2 = new Vector3D(targetAxis2);
				toAxis2.Normalize();

				transformation = new Transformation();
				transformation.Rotation(fromOrigin, fromAxis2, Vector3D.Cross(fromAxis1, fromAxis2), fromAxis1, toOrigin, toAxis2, Vector3D.Cross(toAxis1, toAxis2), toAxis1);
			}

			BlockReference reference = new BlockReference(transformation, info.Name, units, blocks);
			reference.TranslationID = new TranslationIdentifier(info.GetDescription() != string.Empty ? info.GetDescription() : null);

			entities.Add(reference);
		}
	}
	#endregion
}
