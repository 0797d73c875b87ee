using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The entities of a block (the model's entities are those of the root block), with the
	/// bounding box around them.
	/// </summary>
	[Serializable]
	public partial class EntityList : EyeshotDisposableCollection<Entity>
	{
		public EntityList()
		{
		}

		[NonSerialized]
		private Stack<BlockReference> parents;

		/// <summary>
		/// The block references entered, the innermost on top.
		/// </summary>
		public Stack<BlockReference> Parents => parents ?? (parents = new Stack<BlockReference>());

		/// <summary>
		/// The innermost block reference entered; null at the root.
		/// </summary>
		public BlockReference CurrentBlockReference => Parents.Count > 0 ? Parents.Peek() : null;

		/// <summary>
		/// Enters the block reference, or leaves every entered one when it is null; then updates
		/// the bounding box if asked.
		/// </summary>
		public void SetCurrent(BlockReference blockReference, bool updateBoundingBox = true)
		{
			if (blockReference == null)
				Parents.Clear();
			else
				Parents.Push(blockReference);

			if (updateBoundingBox)
				UpdateBoundingBox();
		}

		/// <summary>
		/// Minimum corner of the box around the entities; null until <see cref="UpdateBoundingBox"/>
		/// found an entity with a box.
		/// </summary>
		public Point3D BoxMin { get; private set; }

		/// <summary>
		/// Center the entities of an open block are drawn around; null when they are drawn where
		/// they are.
		/// </summary>
		internal Point3D blockCenter;

		/// <summary>
		/// Maximum corner of the box around the entities; null until <see cref="UpdateBoundingBox"/>
		/// found an entity with a box.
		/// </summary>
		public Point3D BoxMax { get; private set; }

		/// <summary>
		/// Size of the box around the entities; null while there is no box.
		/// </summary>
		public Size3D BoxSize => BoxMin == null || BoxMax == null ? null : new Size3D(BoxMin, BoxMax);

		/// <summary>
		/// Recomputes the box of every entity, then the box around them all. Entities without a
		/// box are left out; with none left the box is null.
		/// </summary>
		public void UpdateBoundingBox()
		{
			Point3D min = null, max = null;
			foreach (Entity ent in baseList)
			{
				ent.UpdateBoundingBox();
				if (ent.BoxMin == null || ent.BoxMax == null)
					continue;

				if (min == null)
				{
					min = (Point3D)ent.BoxMin.Clone();
					max = (Point3D)ent.BoxMax.Clone();
					continue;
				}

				min.X = Math.Min(min.X, ent.BoxMin.X);
				min.Y = Math.Min(min.Y, ent.BoxMin.Y);
				min.Z = Math.Min(min.Z, ent.BoxMin.Z);
				max.X = Math.Max(max.X, ent.BoxMax.X);
				max.Y = Math.Max(max.Y, ent.BoxMax.Y);
				max.Z = Math.Max(max.Z, ent.BoxMax.Z);
			}

			BoxMin = min;
			BoxMax = max;
		}

		/// <summary>
		/// Removes the entity at <paramref name="index"/> and frees its graphics resources, in the
		/// workspace's render context when the list belongs to one that has it (so do the other
		/// removals below; Clear keeps the entities whole).
		/// </summary>
		public override void RemoveAt(int index)
		{
			Entity ent = baseList[index];
			MakeWorkspaceContextCurrent();
			ent.Dispose();
			baseList.RemoveAt(index);
		}

		/// <summary>
		/// Removes <paramref name="count"/> entities from <paramref name="index"/> and frees their
		/// graphics resources.
		/// </summary>
		public override void RemoveRange(int index, int count)
		{
			MakeWorkspaceContextCurrent();
			for (int i = index + count - 1; i >= index; i--)
				baseList[i].Dispose();

			baseList.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes the entities that match and frees their graphics resources.
		/// </summary>
		public override int RemoveAll(Predicate<Entity> match)
		{
			MakeWorkspaceContextCurrent();
			foreach (Entity ent in baseList.FindAll(match))
				ent.Dispose();

			return baseList.RemoveAll(match);
		}

		/// <summary>
		/// Selects every entity of the list.
		/// </summary>
		public void SelectAll()
		{
			foreach (Entity ent in baseList)
				ent.Selected = true;
		}

		/// <summary>
		/// Selects the entities that are not selected and deselects the others.
		/// </summary>
		public void InvertSelection()
		{
			foreach (Entity ent in baseList)
				ent.Selected = !ent.Selected;
		}

		/// <summary>
		/// Removes the selected entities and frees their graphics resources.
		/// </summary>
		public void DeleteSelected()
		{
			RemoveAll(ent => ent.Selected);
		}

		/// <summary>
		/// Copies of the entities last copied or cut, which Paste adds.
		/// </summary>
		private static List<Entity> copiedEntities = new List<Entity>();

		/// <summary>
		/// Keeps copies of the selected entities for a later paste.
		/// </summary>
		public void CopySelection()
		{
			List<Entity> copies = new List<Entity>();
			foreach (Entity ent in baseList)
			{
				if (ent.Selected)
					copies.Add((Entity)ent.Clone());
			}
			copiedEntities = copies;
		}

		/// <summary>
		/// Copies the selected entities and removes them.
		/// </summary>
		public void CutSelection()
		{
			CopySelection();
			DeleteSelected();
		}

		/// <summary>
		/// Adds copies of the entities last copied or cut, so they can be pasted again.
		/// </summary>
		public void Paste()
		{
			foreach (Entity ent in copiedEntities)
				Add((Entity)ent.Clone());
		}

		/// <summary>
		/// After the drawing context was made again, every entity that was compiled is compiled
		/// again on the next draw.
		/// </summary>
		internal void InitializeGraphicsResources()
		{
			foreach (Entity ent in baseList)
			{
				if (ent.RegenMode == regenType.NotNeeded)
					ent.RegenMode = regenType.CompileOnly;
			}
		}

		private void MakeWorkspaceContextCurrent()
		{
			IWorkspaceInternal workspace = GetWorkspace();
			if (workspace != null && workspace.RenderContext != null)
				workspace.RenderContext.MakeCurrent();
		}

		/// <summary>
		/// Removes the entity at <paramref name="index"/>; the caller keeps it and its graphics
		/// resources.
		/// </summary>
		/// <summary>
		/// Marks every entity to be regenerated and compiled again before it is drawn.
		/// </summary>
		internal void InitRegen()
		{
			foreach (Entity entity in this)
				entity.RegenMode = regenType.RegenAndCompile;
		}

		internal void RemoveAtNoDispose(int index)
		{
			baseList.RemoveAt(index);
		}

		/// <summary>
		/// When the layer named <paramref name="layerName"/> goes, the curves of a composite curve
		/// that were on it move to the layer of the composite curve itself.
		/// </summary>
		internal static void SetLayerOfGroupEntities(string layerName, Entity entity)
		{
			if (!(entity is CompositeCurve composite))
				return;

			foreach (ICurve curve in composite.CurveList)
			{
				if (curve is Entity member && member.LayerName == layerName)
					member.LayerName = composite.LayerName;
			}
		}
	}
}
