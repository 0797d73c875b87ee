using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using devDept.Eyeshot.Entities;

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

		protected WriteFileAsync(WriteParams writeParams, Stream stream)
		{
			WriteParams = writeParams;
			this.stream = stream;
		}

		protected WriteFileAsync(WriteParams writeParams, string filePath)
		{
			WriteParams = writeParams;
			this.filePath = filePath;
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
		/// Takes the layers of the obsolete constructors.
		/// </summary>
		protected virtual void InitLayers(LayerKeyedCollection layerCollection)
		{
			WriteParams.Layers = layerCollection;
		}

		/// <summary>
		/// Gets the entities to write: all of them, or only the selected ones when
		/// <see cref="Translators.WriteParams.SelectedOnly"/> is set.
		/// </summary>
		protected IList<Entity> GetEntities()
		{
			if (!WriteParams.SelectedOnly)
				return WriteParams.Entities;

			List<Entity> selected = new List<Entity>();
			foreach (Entity e in WriteParams.Entities)
				if (e.Selected)
					selected.Add(e);
			return selected;
		}

		/// <summary>
		/// Flushes and closes the stream written, whether given or opened by the subclass.
		/// </summary>
		protected void CloseStream()
		{
			if (stream != null)
			{
				stream.Flush();
				stream.Dispose();
				stream = null;
			}
		}

		protected void UpdateProgressTo100(string text, BackgroundWorker worker)
		{
			UpdateProgress(100, 100, text, worker);
		}
	}
}
