using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Base for the file writers run as a work unit: a subclass's DoWork writes the entities of
	/// <see cref="WriteParams"/> to <see cref="Stream"/>, or to <see cref="FilePath"/> when no stream was given.
	/// </summary>
	public abstract partial class WriteFileAsync : WorkUnit
	{
		private Stream stream;
		private readonly string filePath;
		private IDisposable writer;

		/// <summary>
		/// What is written, taken from <see cref="WriteParams"/> by <see cref="Initialize"/>: the entities (only the
		/// selected ones when <see cref="selectedOnly"/> is set, once <see cref="InitializeDoWork"/>
		/// ran), the blocks and the layers.
		/// </summary>
		protected IList<Entity> entities;
		protected BlockKeyedCollection blocks;
		protected LayerKeyedCollection layers;
		protected bool selectedOnly;

		/// <summary>
		/// True when the writer opened the file itself (no stream was given), so it closes what it opened.
		/// </summary>
		protected bool writeFileCloseStream;

		protected WriteFileAsync(WriteParams writeParams, Stream stream)
		{
			WriteParams = writeParams;
			this.stream = stream;
			Initialize();
		}

		protected WriteFileAsync(WriteParams writeParams, string filePath)
		{
			WriteParams = writeParams;
			this.filePath = filePath;
			writeFileCloseStream = true;
			Initialize();
		}

		protected WriteFileAsync(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, Stream stream)
			: this(ToWriteParams(entList, blockDict), stream)
		{
			InitLayers(new LayerKeyedCollection(layerList));
		}

		protected WriteFileAsync(IList<Entity> entList, IEnumerable<Layer> layerList, IDictionary<string, Block> blockDict, string filePath)
			: this(ToWriteParams(entList, blockDict), filePath)
		{
			InitLayers(new LayerKeyedCollection(layerList));
		}

		private static WriteParams ToWriteParams(IList<Entity> entList, IDictionary<string, Block> blockDict)
		{
			BlockKeyedCollection blocks = new BlockKeyedCollection();
			if (blockDict != null)
				foreach (Block b in blockDict.Values)
					blocks.Add(b);
			return new WriteParams(entList, null, blocks);
		}

		/// <summary>
		/// Gets what is written: entities, layers and blocks.
		/// </summary>
		public WriteParams WriteParams { get; private set; }

		/// <summary>
		/// Gets the stream written, or null when writing to <see cref="FilePath"/>.
		/// </summary>
		protected Stream Stream
		{
			get { return stream; }
		}

		/// <summary>
		/// Gets the path of the file written, or null when writing to a stream.
		/// </summary>
		public string FilePath
		{
			get { return filePath; }
		}

		public string FileName
		{
			get { return filePath; }
		}

		/// <summary>
		/// Gets or sets the progress texts of the steps of the writing.
		/// </summary>
		public string ComposingText { get; set; }

		public string ComposingEntitiesText { get; set; }

		public string ComposingBlocksText { get; set; }

		public string WritingText { get; set; }

		/// <summary>
		/// Gets or sets the chordal deviation used to tessellate the entities written as triangles.
		/// </summary>
		public double Deviation { get; set; } = 0.1;

		/// <summary>
		/// Gets or sets the angular tolerance, in radians, used to tessellate the entities written as triangles.
		/// </summary>
		public double Angle { get; set; } = Math.PI / 6;

		/// <summary>
		/// Takes what is written and the settings from <see cref="WriteParams"/>; the constructors call it.
		/// </summary>
		protected virtual void Initialize()
		{
			entities = WriteParams.Entities;
			blocks = WriteParams.Blocks;
			layers = WriteParams.Layers;
			selectedOnly = WriteParams.SelectedOnly;
		}

		/// <summary>
		/// Tells whether the entity is shown: visible itself and on a visible layer (an entity whose
		/// layer is not in <see cref="layers"/> counts as shown). <paramref name="layer"/> is its layer, when found.
		/// </summary>
		protected bool IsVisible(Entity entity, out Layer layer)
		{
			layer = null;
			if (!entity.Visible)
				return false;

			if (layers != null && entity.LayerName != null && layers.TryGetValue(entity.LayerName, out layer))
				return layer.Visible;

			return true;
		}

		/// <summary>
		/// Takes the layers of the obsolete constructors.
		/// </summary>
		protected virtual void InitLayers(LayerKeyedCollection layerCollection)
		{
			WriteParams.Layers = layerCollection;
			layers = layerCollection;
		}

		/// <summary>
		/// Called first by a subclass's DoWork: <see cref="entities"/> becomes the list of the
		/// entities to write, the selected ones only when <see cref="selectedOnly"/> is set.
		/// </summary>
		protected void InitializeDoWork()
		{
			entities = GetEntities();
		}

		/// <summary>
		/// Keeps the writer the subclass writes through, so that <see cref="CloseStream"/> flushes it
		/// (and closes it with the file it opened).
		/// </summary>
		protected void SetWriter(IDisposable writer)
		{
			this.writer = writer;
		}

		/// <summary>
		/// The box of the entities to write, from their bounding boxes; both corners are the origin
		/// when no entity has a box.
		/// </summary>
		protected void ComputeBoundingBox(out Point3D min, out Point3D max)
		{
			min = Point3D.MaxValue;
			max = Point3D.MinValue;
			bool found = false;
			foreach (Entity e in GetEntities())
				if (e.BoxMin != null && e.BoxMax != null)
				{
					Utility.UpdateMinMaxQuick(e.BoxMin, min, max);
					Utility.UpdateMinMaxQuick(e.BoxMax, min, max);
					found = true;
				}

			if (!found)
			{
				min = new Point3D();
				max = new Point3D();
			}
		}

		/// <summary>
		/// Gets the entities to write: all of them, or only the selected ones when
		/// <see cref="Translators.WriteParams.SelectedOnly"/> is set.
		/// </summary>
		protected IList<Entity> GetEntities()
		{
			if (!selectedOnly)
				return WriteParams.Entities;

			List<Entity> selected = new List<Entity>();
			foreach (Entity e in WriteParams.Entities)
				if (e.Selected)
					selected.Add(e);
			return selected;
		}

		/// <summary>
		/// Flushes the writer registered with <see cref="SetWriter"/> and the stream written; what the writer
		/// opened itself (a file) is closed, a stream the caller gave stays open.
		/// </summary>
		protected void CloseStream()
		{
			if (writer is TextWriter textWriter)
				textWriter.Flush();
			else if (writer is BinaryWriter binaryWriter)
				binaryWriter.Flush();

			if (stream != null)
				stream.Flush();

			if (writeFileCloseStream && writer != null)
				writer.Dispose();

			writer = null;
		}

		protected void UpdateProgressTo100(string text, BackgroundWorker worker)
		{
			UpdateProgress(100, 100, text, worker);
		}
	}
}
