/*
 * Keeps the block definitions read from a stream or file and copies them into an Environment
 * whenever the read contents are added to the scene. Every AddToScene and AddToSceneAsSingleObject
 * override first calls FillBlocks, then hands the same arguments to the base reader. FillBlocks
 * reports progress with ParsingBlocksText and adds each held block the environment lacks. Units
 * has a protected setter, so only derived readers can set it.
 */
using System.Drawing;
using System.IO;


namespace devDept.Eyeshot.Translators
{
	public abstract class ReadFileAsyncWithBlocks : ReadFileAsync
	{
		BlockKeyedCollection blocks;
		/// <summary>
		/// Both constructors build the collection with a current-culture, case-insensitive
		/// comparer, so block names that differ only in case map to the same key.
		/// </summary>
		public ReadFileAsyncWithBlocks(Stream stream) : base(stream) { this.Blocks = new BlockKeyedCollection(System.StringComparer.CurrentCultureIgnoreCase); }
		protected ReadFileAsyncWithBlocks(string fileName) : base(fileName) { this.Blocks = new BlockKeyedCollection(System.StringComparer.CurrentCultureIgnoreCase); }
		public BlockKeyedCollection Blocks
		{
			get { return this.blocks; }
			protected set { this.blocks = value; }
		}

		/// <summary>
		/// Status text passed to the progress report at the start of FillBlocks; setting it changes
		/// the label shown.
		/// </summary>
		string parsingBlocksText = "Parsing Blocks";
		public string ParsingBlocksText
		{
			get { return this.parsingBlocksText; }
			set { this.parsingBlocksText = value; }
		}

		devDept.Geometry.linearUnitsType units;
		public devDept.Geometry.linearUnitsType Units
		{
			get { return this.units; }
			protected set { this.units = value; }
		}

		/// <summary>
		/// Reports zero progress, then adds each held block that environment.Blocks does not
		/// already contain. A block already there is left as it is and not replaced, so a second
		/// call adds nothing new.
		/// </summary>
		public void FillBlocks(Environment environment)
		{
			worker.ReportProgress(0, new ProgressState(0,"",this.ParsingBlocksText));

			foreach (Block b in Blocks)
			{
				if (!environment.Blocks.Contains(b))
				{
					environment.Blocks.Add(b);
				}			
			}
		}

		/// <summary>
		/// Blocks are copied before the base call, so they are already in the environment when the
		/// base method runs; the overloads below keep the same order.
		/// </summary>
		public override void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
		{
			this.FillBlocks(environment);
			base.AddToScene(environment, ro, removeJittering, blockName);
		}

		public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
		{
			this.FillBlocks(environment);
			base.AddToSceneAsSingleObject(environment, blockName, layerIndex);
		}

		public override void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
		{
			this.FillBlocks(environment);
			base.AddToSceneAsSingleObject(environment, blockName, layerIndex, color);
		}

		public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
		{
			this.FillBlocks(environment);
			base.AddToSceneAsSingleObject(environment, blockName, layerName);
		}

		public override void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
		{
			this.FillBlocks(environment);
			base.AddToSceneAsSingleObject(environment, blockName, layerName, color);
		}

		public override void AddToScene(Environment environment, int layerIndex)
		{
			this.FillBlocks(environment);
			base.AddToScene(environment, layerIndex);
		}

		public override void AddToScene(Environment environment, int layerIndex, Color color)
		{
			this.FillBlocks(environment);
			base.AddToScene(environment, layerIndex, color);
		}

		public override void AddToScene(Environment environment, string layerName)
		{
			this.FillBlocks(environment);
			base.AddToScene(environment, layerName);
		}

		public override void AddToScene(Environment environment, string layerName, Color color)
		{
			this.FillBlocks(environment);
			base.AddToScene(environment, layerName, color);
		}

		public override void AddToScene(Environment environment, Color color)
		{
			this.FillBlocks(environment);
			base.AddToScene(environment, color);
		}

	}
}
