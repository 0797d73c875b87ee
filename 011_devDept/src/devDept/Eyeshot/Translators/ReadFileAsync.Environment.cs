using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
	// The members of ReadFileAsync that move what was read into an Environment.
	public abstract partial class ReadFileAsync
	{
		/// <summary>
		/// Moves what was read (layers, blocks, ...) into the environment's collections; subclasses
		/// add their own collections and call the base.
		/// </summary>
		internal virtual void FillEnvironment(Environment environment, bool replaceRootBlock = false, RegenOptions ro = null, bool addBlockReference = false)
		{
		}

		/// <summary>
		/// Adds the entities read to the environment, or to the block blockName when one is given.
		/// </summary>
		public virtual void AddToScene(Environment environment, RegenOptions ro = null, bool removeJittering = false, string blockName = null)
		{
			FillEnvironment(environment, false, ro);
			if (Entities == null)
				return;

			if (blockName != null && environment.Blocks.Contains(blockName))
				environment.Blocks[blockName].Entities.AddRange(Entities);
			else
				environment.Entities.AddRange(Entities);
		}

		public virtual void AddToScene(Environment environment, int layerIndex)
		{
			AddToScene(environment, environment.Layers[layerIndex].Name);
		}

		public virtual void AddToScene(Environment environment, int layerIndex, Color color)
		{
			AddToScene(environment, environment.Layers[layerIndex].Name, color);
		}

		public virtual void AddToScene(Environment environment, string layerName)
		{
			FillEnvironment(environment);
			foreach (Entity e in Entities ?? new Entity[0])
				environment.Entities.Add(e, layerName);
		}

		public virtual void AddToScene(Environment environment, string layerName, Color color)
		{
			FillEnvironment(environment);
			foreach (Entity e in Entities ?? new Entity[0])
				environment.Entities.Add(e, layerName, color);
		}

		public virtual void AddToScene(Environment environment, Color color)
		{
			FillEnvironment(environment);
			foreach (Entity e in Entities ?? new Entity[0])
				environment.Entities.Add(e, color);
		}

		/// <summary>
		/// Puts the entities read into a new block named blockName and adds one reference to it.
		/// </summary>
		public virtual void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName)
		{
			environment.Entities.Add(MakeSingleObject(environment, blockName), layerName);
		}

		public virtual void AddToSceneAsSingleObject(Environment environment, string blockName, string layerName, Color color)
		{
			environment.Entities.Add(MakeSingleObject(environment, blockName), layerName, color);
		}

		public virtual void AddToSceneAsSingleObject(Environment environment, string blockName, Color color)
		{
			environment.Entities.Add(MakeSingleObject(environment, blockName), color);
		}

		public virtual void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex)
		{
			AddToSceneAsSingleObject(environment, blockName, environment.Layers[layerIndex].Name);
		}

		public virtual void AddToSceneAsSingleObject(Environment environment, string blockName, int layerIndex, Color color)
		{
			AddToSceneAsSingleObject(environment, blockName, environment.Layers[layerIndex].Name, color);
		}

		private BlockReference MakeSingleObject(Environment environment, string blockName)
		{
			FillEnvironment(environment);
			Block block = new Block(blockName);
			if (Entities != null)
				block.Entities.AddRange(Entities);
			environment.Blocks.Add(block);
			return new BlockReference(Geometry.Point3D.Origin, blockName, 0);
		}
	}
}
