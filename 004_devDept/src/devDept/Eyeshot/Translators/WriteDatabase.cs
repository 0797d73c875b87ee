using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Teigha.Core;
using Teigha.TD;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Base of the writers that go through a CAD-file database: the entities, layers, text styles and
	/// blocks of the parameters are put into a new database (each entity through EntityExporter), and
	/// the subclass saves that database in its own format in WriteFile.
	/// </summary>
	public abstract class WriteDatabase : WriteFileAsyncWithUnits
	{
		protected bool saveGeometry = true;

		protected bool aciColors = true;

		protected StringBuilder errorLog = new StringBuilder();

		private BlockKeyedCollection blocks;

		private static ExHostAppServices hostApp;

		protected WriteDatabase(WriteDatabaseParams writeParams, string fileName) : base(writeParams, fileName)
		{
		}

		protected WriteDatabase(WriteDatabaseParams writeParams, Stream stream) : base(writeParams, stream)
		{
		}

		/// <summary>
		/// The messages of a write that completed with problems.
		/// </summary>
		public string Log
		{
			get { return errorLog.ToString(); }
		}

		/// <summary>
		/// Saves the filled database.
		/// </summary>
		protected abstract void WriteFile(OdDbDatabase db);

		/// <summary>
		/// The blocks looked up while writing block references, when they differ from the parameters' own.
		/// </summary>
		internal void SetBlocks(BlockKeyedCollection blocks)
		{
			this.blocks = blocks;
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			WriteDatabaseParams p = (WriteDatabaseParams)WriteParams;
			WriteEntities(null, null, GetEntities(), p.Layers, p.Blocks, p.TextStyles, p.LineTypes, p.Materials, p.Units, p.AttributeReferenceVisibilityMode, worker, doWorkEventArgs);
			UpdateProgressTo100(WritingText, worker);
		}

		/// <summary>
		/// Fills a new database with the given items and saves it through WriteFile. nameMap and prefix
		/// tell the names of an external block written on its own.
		/// </summary>
		internal void WriteEntities(Dictionary<string, string> nameMap, string prefix, IList<Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blockCollection, TextStyleKeyedCollection textStyles, LineTypeKeyedCollection lineTypes, MaterialKeyedCollection materials, linearUnitsType units, attributeReferenceVisibilityType visibility, BackgroundWorker worker, DoWorkEventArgs e)
		{
			ReadAutodesk.InitializeServices();

			if (hostApp == null)
				hostApp = new ExHostAppServices();

			WriteDatabaseParams model = new WriteDatabaseParams(entities, layers, blockCollection, materials, textStyles, lineTypes, units);
			model.AttributeReferenceVisibilityMode = visibility;
			if (WriteParams is WriteDatabaseParams given)
				model.LineWeightUnits = given.LineWeightUnits;

			MemoryTransaction mtr = MemoryManager.GetMemoryManager().StartTransaction();
			try
			{
				using (OdDbDatabase db = hostApp.createDatabase(true, MeasurementValue.kMetric))
				{
					db.setINSUNITS((UnitsValue)(int)units);

					WriteContext data = new WriteContext(db, model, blocks ?? blockCollection);
					data.ColorMethod = aciColors;
					data.RasterImageDictionaryId = OdDbRasterImageDef.createImageDictionary(db);

					if (layers != null)
						WriteLayers(db, layers);

					if (textStyles != null)
						WriteTextStyles(db, textStyles, data);

					if (saveGeometry)
					{
						if (blockCollection != null)
							WriteBlocks(db, blockCollection, data, worker, e);

						using (OdDbBlockTableRecord modelSpace = (OdDbBlockTableRecord)db.getModelSpaceId().openObject(OpenMode.kForWrite))
						{
							data.Db = modelSpace;
							foreach (Entity ent in entities)
								EntityExporter.WriteEntity(ent, data, worker, e);
						}
					}

					WriteFile(db);
				}
			}
			finally
			{
				MemoryManager.GetMemoryManager().StopTransaction(mtr);
			}
		}

		private static void WriteLayers(OdDbDatabase db, LayerKeyedCollection layers)
		{
			using (OdDbLayerTable table = (OdDbLayerTable)db.getLayerTableId().openObject(OpenMode.kForWrite))
			{
				foreach (Layer layer in layers)
				{
					// Layer "0" is in every database already.
					if (layer.Name == "0")
						continue;

					using (OdDbLayerTableRecord rec = OdDbLayerTableRecord.createObject())
					{
						rec.setName(layer.Name);
						rec.setColor(EntityConversions.ToOdCmEntityColor(layer.Color.R, layer.Color.G, layer.Color.B, true));
						rec.setIsOff(!layer.Visible);
						rec.setIsLocked(layer.Locked);
						table.add(rec);
					}
				}
			}
		}

		private static void WriteTextStyles(OdDbDatabase db, TextStyleKeyedCollection textStyles, WriteContext data)
		{
			using (OdDbTextStyleTable table = (OdDbTextStyleTable)db.getTextStyleTableId().openObject(OpenMode.kForWrite))
			{
				foreach (TextStyle style in textStyles)
				{
					OdDbObjectId id = table.getAt(style.Name);
					if (id.isNull())
					{
						using (OdDbTextStyleTableRecord rec = OdDbTextStyleTableRecord.createObject())
						{
							rec.setName(style.Name);
							id = table.add(rec);
						}
					}

					using (OdDbTextStyleTableRecord rec = (OdDbTextStyleTableRecord)id.openObject(OpenMode.kForWrite))
					{
						if (!string.IsNullOrEmpty(style.FileName))
							rec.setFileName(style.FileName);
						else
							rec.setFont(style.FontFamilyName, false, false, 0, 0);
						rec.setXScale(style.WidthFactor);
					}

					data.TextStyles[style.Name] = id;
					data.TextStyleEntries[style.Name] = style;
				}
			}
		}

		private static void WriteBlocks(OdDbDatabase db, BlockKeyedCollection blockCollection, WriteContext data, BackgroundWorker worker, DoWorkEventArgs e)
		{
			using (OdDbBlockTable table = (OdDbBlockTable)db.getBlockTableId().openObject(OpenMode.kForWrite))
			{
				// The records are all made first, so that references between blocks find their target.
				foreach (Block block in blockCollection)
				{
					BlockEx blockEx = block as BlockEx;
					if (blockEx != null && blockEx.ExportMode == WriteAutodesk.blockExportType.NoExport)
						continue;

					using (OdDbBlockTableRecord rec = OdDbBlockTableRecord.createObject())
					{
						rec.setName(block.Name);
						rec.setOrigin(EntityExporter.ToOdPoint3d(block.BasePoint));
						data.BlocksAcDb[block.Name] = new WriteContext.BlockRecord(table.add(rec));
					}
				}
			}

			OdDbBlockTableRecord modelSpace = data.Db;
			foreach (Block block in blockCollection)
			{
				WriteContext.BlockRecord record;
				if (!data.BlocksAcDb.TryGetValue(block.Name, out record))
					continue;

				using (OdDbBlockTableRecord rec = (OdDbBlockTableRecord)record.BlockTableRecordId.openObject(OpenMode.kForWrite))
				{
					data.Db = rec;
					foreach (Entity ent in block.Entities)
						EntityExporter.WriteEntity(ent, data, worker, e);
				}
			}
			data.Db = modelSpace;
		}

		internal static OdDbObjectId GetBlockTableRecordId(OdDbDatabase db, string name)
		{
			using (OdDbBlockTable table = (OdDbBlockTable)db.getBlockTableId().openObject(OpenMode.kForRead))
			{
				return table.getAt(name);
			}
		}

		/// <summary>
		/// Writes a triangle mesh (as held by bars, joints and regions) as a subdivision mesh at level 0.
		/// </summary>
		internal static void WriteObject(Entity e, Point3D[] vertices, IndexTriangle[] triangles, WriteContext data)
		{
			using (OdDbSubDMesh dwgMesh = OdDbSubDMesh.createObject())
			{
				OdGePoint3dArray vertexArr = OdGePoint3dArray.Repeat(OdGePoint3d.kOrigin, vertices.Length);
				for (int i = 0; i < vertices.Length; i++)
					vertexArr[i] = EntityExporter.ToOdPoint3d(vertices[i]);

				OdInt32Array faceArr = OdInt32Array.Repeat(0, triangles.Length * 4);
				int j = 0;
				foreach (IndexTriangle t in triangles)
				{
					faceArr[j++] = 3;
					faceArr[j++] = t.V1;
					faceArr[j++] = t.V2;
					faceArr[j++] = t.V3;
				}

				dwgMesh.setSubDMesh(vertexArr, faceArr, 0);
				data.Db.appendOdDbEntity(dwgMesh);
				EntityConversions.WriteEntityAttributes(e, dwgMesh, data);
			}
		}

		#region Names used by an external block

		/// <summary>
		/// Copies of the layers the entities (and the blocks they insert) are on. Layers named with the
		/// external block's prefix get their short name, and renames tells full name to short name.
		/// </summary>
		internal static LayerKeyedCollection GetUsedLayers(string flatPart, string prefix, LayerKeyedCollection layers, BlockKeyedCollection blockCollection, IList<Entity> entities, out Dictionary<string, string> renames)
		{
			renames = new Dictionary<string, string>();
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			CollectUsed(entities, blockCollection, names, null, new HashSet<string>(StringComparer.OrdinalIgnoreCase));

			LayerKeyedCollection used = new LayerKeyedCollection();
			foreach (Layer layer in layers)
			{
				if (!names.Contains(layer.Name))
					continue;

				Layer copy = (Layer)layer.Clone();
				if (layer.Name.Length > prefix.Length && layer.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				{
					copy.Name = layer.Name.Substring(prefix.Length);
					renames.Add(layer.Name, copy.Name);
				}
				used.Add(copy);
			}
			return used;
		}

		/// <summary>
		/// The blocks the entities insert, nested ones included; the block written itself is left out.
		/// </summary>
		internal static BlockKeyedCollection GetUsedBlocks(Block block, string flatPart, BlockKeyedCollection blockCollection, IList<Entity> entities)
		{
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			CollectUsed(entities, blockCollection, null, names, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
			names.Remove(block.Name);

			BlockKeyedCollection used = new BlockKeyedCollection();
			foreach (Block b in blockCollection)
			{
				if (names.Contains(b.Name))
					used.Add(b);
			}
			return used;
		}

		/// <summary>
		/// The items whose name starts with the external block's prefix.
		/// </summary>
		internal static C GetUsedTextStyles<C, T>(string flatPart, string prefix, C items) where C : EyeshotKeyedCollection<T>, new() where T : IKeyedCollectionItem<T>
		{
			C used = new C();
			foreach (T item in items)
			{
				string key = item.GetKey();
				if (key.Length > prefix.Length && key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
					used.Add(item);
			}
			return used;
		}

		private static void CollectUsed(IList<Entity> entities, BlockKeyedCollection blockCollection, HashSet<string> layerNames, HashSet<string> blockNames, HashSet<string> visited)
		{
			foreach (Entity ent in entities)
			{
				if (layerNames != null && ent.LayerName != null)
					layerNames.Add(ent.LayerName);

				BlockReference br = ent as BlockReference;
				if (br == null)
					continue;

				if (blockNames != null)
					blockNames.Add(br.BlockName);

				if (visited.Add(br.BlockName) && blockCollection != null && blockCollection.Contains(br.BlockName))
					CollectUsed(blockCollection[br.BlockName].Entities, blockCollection, layerNames, blockNames, visited);
			}
		}

		#endregion

		#region Conversions

		/// <summary>
		/// A line weight of the database (hundredths of millimetre) in millimetres; the by-layer,
		/// by-block and default values give the default 0.25 mm.
		/// </summary>
		internal static double ReadDatabaseLineWeight(LineWeight lineWeight)
		{
			int value = (int)lineWeight;
			return value < 0 ? 0.25 : value / 100.0;
		}

		/// <summary>
		/// The database unit codes are in the order of linearUnitsType.
		/// </summary>
		internal static linearUnitsType ConvertAcadUnitType(UnitsValue units)
		{
			int value = (int)units;
			return value >= 0 && value <= (int)linearUnitsType.USSurveyFeet ? (linearUnitsType)value : linearUnitsType.Unitless;
		}

		internal static OdDbMText.AttachmentPoint GetAttachmentPoint(TextHorzMode horizontal, TextVertMode vertical)
		{
			int column = horizontal == TextHorzMode.kTextRight ? 2 : horizontal == TextHorzMode.kTextCenter || horizontal == TextHorzMode.kTextMid ? 1 : 0;

			switch (vertical)
			{
				case TextVertMode.kTextTop:
					return (OdDbMText.AttachmentPoint)(1 + column);
				case TextVertMode.kTextVertMid:
					return (OdDbMText.AttachmentPoint)(4 + column);
				case TextVertMode.kTextBottom:
					return (OdDbMText.AttachmentPoint)(7 + column);
			}

			// On the base line "middle" means the middle of the text both ways.
			switch (horizontal)
			{
				case TextHorzMode.kTextMid:
					return OdDbMText.AttachmentPoint.kMiddleCenter;
				case TextHorzMode.kTextAlign:
					return OdDbMText.AttachmentPoint.kBaseAlign;
				case TextHorzMode.kTextFit:
					return OdDbMText.AttachmentPoint.kBaseFit;
			}
			return (OdDbMText.AttachmentPoint)(10 + column);
		}

		internal static Text.alignmentType GetAlignment(OdDbMText.AttachmentPoint attachment)
		{
			int value = (int)attachment;

			if (value >= 1 && value <= 9)
				return (Text.alignmentType)(value - 1);

			if (value >= 10 && value <= 12)
				return (Text.alignmentType)(value - 10 + (int)Text.alignmentType.BottomLeft);

			// The align, fit and mid groups each run base, bottom, middle, top.
			int row;
			switch ((value - 13) % 4)
			{
				case 2: row = 1; break;
				case 3: row = 0; break;
				default: row = 2; break;
			}
			int column = value >= 21 ? 1 : 0;
			return (Text.alignmentType)(row * 3 + column);
		}

		internal static Text.alignmentType ConvertAcadAlignment(CellAlignment alignment)
		{
			return (Text.alignmentType)((int)alignment - 1);
		}

		internal static CellAlignment EyeshotAlignment2AcDbAlignment(Text.alignmentType alignment)
		{
			return (CellAlignment)((int)alignment + 1);
		}

		internal static OdDbMText.AttachmentPoint WriteTextAlignment(Text.alignmentType alignment, out TextHorzMode horizontal, out TextVertMode vertical)
		{
			int value = (int)alignment;
			int column = value % 3;
			int row = value / 3;

			horizontal = column == 0 ? TextHorzMode.kTextLeft : column == 1 ? TextHorzMode.kTextCenter : TextHorzMode.kTextRight;
			vertical = row == 0 ? TextVertMode.kTextTop : row == 1 ? TextVertMode.kTextVertMid : TextVertMode.kTextBottom;

			return (OdDbMText.AttachmentPoint)(value + 1);
		}

		#endregion

		/// <summary>
		/// What the entity writers of EntityExporter share while one database is filled.
		/// </summary>
		internal sealed class WriteContext
		{
			internal sealed class BlockRecord
			{
				public BlockRecord(OdDbObjectId id)
				{
					BlockTableRecordId = id;
				}

				public OdDbObjectId BlockTableRecordId { get; private set; }
			}

			public WriteContext(OdDbDatabase db, WriteDatabaseParams model, BlockKeyedCollection blocks)
			{
				DatabaseDefaults = db;
				Model = model;
				Blocks = blocks ?? new BlockKeyedCollection();
				Units = model.Units;
				TempDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Path.GetRandomFileName());
			}

			/// <summary>The record the entities are appended to: model space or the block being written.</summary>
			public OdDbBlockTableRecord Db { get; set; }

			public OdDbDatabase DatabaseDefaults { get; private set; }

			public WriteDatabaseParams Model { get; private set; }

			public BlockKeyedCollection Blocks { get; private set; }

			public Dictionary<string, BlockRecord> BlocksAcDb { get; } = new Dictionary<string, BlockRecord>(StringComparer.OrdinalIgnoreCase);

			public Dictionary<string, OdDbObjectId> TextStyles { get; } = new Dictionary<string, OdDbObjectId>(StringComparer.OrdinalIgnoreCase);

			internal Dictionary<string, TextStyle> TextStyleEntries { get; } = new Dictionary<string, TextStyle>(StringComparer.OrdinalIgnoreCase);

			/// <summary>True to write colors as indexed ones.</summary>
			public bool ColorMethod { get; set; }

			public bool ExportAsAcisSolid { get; set; }

			public bool ExportAsFitSpline { get; set; }

			public bool ExportViewCamerasAsBlocks { get; set; }

			public linearUnitsType Units { get; set; }

			public OdDbObjectId RasterImageDictionaryId { get; set; }

			public string TempDirectory { get; private set; }

			public int TempFileCounter { get; set; }

			public TextStyle GetTextStyle(string name)
			{
				TextStyle style;
				if (TextStyleEntries.TryGetValue(string.IsNullOrEmpty(name) ? "Standard" : name, out style))
					return style;
				return Model.TextStyles[string.IsNullOrEmpty(name) ? "Standard" : name];
			}
		}
	}
}
