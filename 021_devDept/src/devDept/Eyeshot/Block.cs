using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A named group of entities, drawn wherever a <see cref="BlockReference"/> names it, moved so
	/// that its base point lands on the insertion point of the reference.
	/// </summary>
	[Serializable]
	public class Block : IKeyedCollectionDisposableItem<Block>, ICloneable, ISerializable, IEquatable<Block>
	{
		/// <summary>
		/// Name of the root block, the one that holds the entities of the model itself.
		/// </summary>
		internal const string DefaultRootBlockName = "RootBlock";

		/// <summary>
		/// Convex hull of the block entities, kept to test blocks for overlap; null until computed
		/// and reset to null whenever the entities change.
		/// </summary>
		internal Mesh ConvexHull;

		/// <summary>
		/// The references that insert this block.
		/// </summary>
		internal List<BlockReference> referencesToMe = new List<BlockReference>();

		/// <summary>
		/// Set once the entities of the block have been regenerated.
		/// </summary>
		internal bool regenerated;

		/// <summary>
		/// The sketch being edited in this block, or null.
		/// </summary>
		internal SketchEntity sketchEntity;

		public Block(string name) : this(name, Point3D.Origin)
		{
		}

		public Block(string name, double x, double y, double z) : this(name, new Point3D(x, y, z))
		{
		}

		public Block(string name, Point3D basePoint)
		{
			Name = name;
			BasePoint = basePoint;
			Entities = new EntityList();
			Groups = new List<List<int>>();
			Units = linearUnitsType.Millimeters;
		}

		/// <summary>
		/// Copies <paramref name="another"/>; its entities are cloned when <paramref name="cloneEntities"/>
		/// is true, shared otherwise.
		/// </summary>
		protected Block(Block another, bool cloneEntities) : this(another.Name, (Point3D)another.BasePoint.Clone())
		{
			Description = another.Description;
			Units = another.Units;
			OriginalBlockName = another.OriginalBlockName;
			FullPath = another.FullPath;

			foreach (Entity entity in another.Entities)
				Entities.Add(cloneEntities ? (Entity)entity.Clone() : entity);

			foreach (List<int> group in another.Groups)
				Groups.Add(new List<int>(group));
		}

		/// <summary>
		/// Builds the block a surrogate holds.
		/// </summary>
		protected internal Block(BlockSurrogate surrogate) : this(surrogate.Name, surrogate.BasePoint)
		{
			surrogate.CopyDataTo(this);
		}

		protected Block(SerializationInfo info, StreamingContext context)
			: this(info.GetString("Name"), (Point3D)info.GetValue("BasePoint", typeof(Point3D)))
		{
			Description = info.GetString("Description");
			Units = (linearUnitsType)info.GetValue("Units", typeof(linearUnitsType));
			foreach (Entity entity in (Entity[])info.GetValue("Entities", typeof(Entity[])))
				Entities.Add(entity);
		}

		/// <summary>
		/// Gets or sets the name, the key of the block in its collection.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the point of the block that lands on the insertion point of its references.
		/// </summary>
		public Point3D BasePoint { get; set; }

		/// <summary>
		/// Gets or sets the entities of the block.
		/// </summary>
		public EntityList Entities { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the units the entities of the block are measured in.
		/// </summary>
		public linearUnitsType Units { get; set; }

		/// <summary>
		/// Gets or sets the name the block had in the file it was read from, when it had to be renamed.
		/// </summary>
		public string OriginalBlockName { get; set; }

		/// <summary>
		/// Gets or sets the path of the file the block was read from.
		/// </summary>
		public string FullPath { get; set; }

		/// <summary>
		/// Gets the groups of entities, each a list of entity indices.
		/// </summary>
		public List<List<int>> Groups { get; private set; }

		/// <summary>
		/// Makes a new group of the selected entities; each gets the index of the new group. With
		/// no entity selected no group is made.
		/// </summary>
		public void GroupSelection()
		{
			List<int> group = new List<int>();
			for (int i = 0; i < Entities.Count; i++)
			{
				if (Entities[i].Selected)
					group.Add(i);
			}

			if (group.Count == 0)
				return;

			foreach (int i in group)
				Entities[i].GroupIndex = Groups.Count;

			Groups.Add(group);
		}

		/// <summary>
		/// Dissolves the group <paramref name="groupIndex"/>: its entities belong to no group and
		/// the groups after it move down one index.
		/// </summary>
		public void Ungroup(int groupIndex)
		{
			foreach (Entity entity in Entities)
			{
				if (entity.GroupIndex == groupIndex)
					entity.GroupIndex = -1;
				else if (entity.GroupIndex > groupIndex)
					entity.GroupIndex--;
			}

			Groups.RemoveAt(groupIndex);
		}

		public string GetKey()
		{
			return Name;
		}

		public virtual object Clone()
		{
			return new Block(this, true);
		}

		public virtual BlockSurrogate ConvertToSurrogate()
		{
			return new BlockSurrogate(this);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", Name);
			info.AddValue("BasePoint", BasePoint);
			info.AddValue("Description", Description);
			info.AddValue("Units", Units);
			info.AddValue("Entities", System.Linq.Enumerable.ToArray(Entities));
		}

		/// <summary>
		/// Gets the block as an XML element named <paramref name="name"/>. Entities that cannot be
		/// written are left out, noted in a comment and in <paramref name="errorLog"/>.
		/// </summary>
		public XElement GetXElement(string name, StringBuilder errorLog)
		{
			XElement entities = new XElement("Entities");
			foreach (Entity ent in Entities)
			{
				XElement x = ent.GetXElement(true);
				if (x != null)
					entities.Add(x);
				else
				{
					entities.Add(new XComment(string.Format("No converter written for entity {0}", ent)));
					errorLog.AppendLine($"Could not write entity of Type '{ent.GetType()}' to XML");
				}
			}

			return new XElement("Block",
				new XAttribute("Name", name ?? string.Empty),
				new XAttribute("BasePoint", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", BasePoint.X, BasePoint.Y, BasePoint.Z)),
				new XAttribute("Units", Units),
				entities);
		}

		/// <summary>
		/// Frees the graphics resources of the entities of the block.
		/// </summary>
		public virtual void Dispose()
		{
			foreach (Entity entity in Entities)
				entity.Dispose();
		}

		/// <summary>
		/// Blocks are equal when their names are, ignoring case, as in their collection.
		/// </summary>
		public bool Equals(Block other)
		{
			return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Block);
		}

		public override int GetHashCode()
		{
			return Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Adds the block to an exchange file as a subfigure definition: the export items of its visible
		/// entities on visible layers, numbered and marked as its dependents, then the definition itself,
		/// numbered last.
		/// </summary>
		internal void AddAsSubFigure(string name, int depth, IList<Entity2> items, LayerKeyedCollection layers, BlockKeyedCollection blocks, ref int counter)
		{
			List<Entity2> members = new List<Entity2>();
			List<Entity2> collected = new List<Entity2>();
			foreach (Entity entity in Entities)
			{
				if (!entity.Visible || !layers.TryGetValue(entity.LayerName, out Layer layer) || !layer.Visible)
					continue;

				int count = collected.Count;
				entity.CollectIgesEntities(collected, blocks, ref counter);
				// the entity's own record is collected after its children
				if (collected.Count > count)
				{
					Entity2 member = collected[collected.Count - 1];
					member.SetName(StringResources.GetString(923229361));
					members.Add(member);
				}
			}

			Entity2 definition = new SubfigureDefinition(depth, name, members.ToArray(), Layer.DefaultLayerName);
			definition.AssignNumber(ref counter);

			foreach (Entity2 item in collected)
				items.Add(item);
			items.Add(definition);
		}
	}
}
