using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Definition of the list of entities that can be added to the model.
	/// </summary>
	[System.Serializable]
	public class TempEntityList : EyeshotDisposableCollection<Entities.Entity>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public TempEntityList() { }

		internal override void SetDocument(Document doc)
		{
			base.SetDocument(doc);
			// Start from an inverted empty box (min at the largest value, max at the smallest) so
			// the first point combined replaces both ends.
			globalMin = Point3D.MaxValue;
			globalMax = Point3D.MinValue;
		}

		[System.NonSerialized]
		internal Point3D globalMin;
		[System.NonSerialized]
		internal Point3D globalMax;
		internal override void InsertGeneric(Entities.Entity ent, RegenOptions options = null, RegenMode mode = default(RegenMode), int timeLimit = 0)
		{
			if (this.GetWorkspace() == null) return;

			if (GetWorkspace().IsRenderingContextValid()) GetWorkspace().RenderContext.MakeCurrent();
			CombineBoundingBox(ent);
		}

		internal override void PrepareForAddRange(IList<Entities.Entity> entities, RegenOptions options = null, RegenMode mode = default(RegenMode), int timeLimit = 0)
		{
			if (this.GetWorkspace() == null) return;

			if (GetWorkspace().IsRenderingContextValid()) GetWorkspace().RenderContext.MakeCurrent();
			CombineBoundingBox(entities);
		}

		/// <summary>
		/// Removes the first occurrence of a specific <see cref="devDept.Eyeshot.Entities.Entity">Entity</see> from this EntityList.
		/// </summary>
		/// <param name="entity"><see cref="devDept.Eyeshot.Entities.Entity">Entity</see> to remove.</param>
		/// <remarks>WARNING: This method doesn't redraw the scene. Call <see cref="Model.Invalidate()">Model.Invalidate</see> after using it.</remarks>
		public override bool Remove(Entities.Entity entity)
		{
			for (int i = 0; i < baseList.Count; i++)
			{
				if (entity == baseList[i])
				{
					RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes the <see cref="devDept.Eyeshot.Entities.Entity">Entity</see> at the specified index of the EntityList.
		/// </summary>
		/// <param name="index">Zero-based index of the <see cref="devDept.Eyeshot.Entities.Entity">Entity</see> to remove.</param>
		/// <remarks>WARNING: This method doesn't redraw the scene. Call <see cref="Model.Invalidate()">Model.Invalidate</see> after using it.</remarks>
		public override void RemoveAt(int index)
		{
			if (this.GetWorkspace() != null)
			{
				Entities.Entity ent = baseList[index];
				// Dispose only when a render context exists. Otherwise the entity leaves the list
				// without being disposed.
				if (GetWorkspace().RenderContext != null)
				{
					GetWorkspace().RenderContext.MakeCurrent();
					ent.Dispose();
				}
			}
			baseList.RemoveAt(index);
		}

		/// <summary>
		/// Removes a range of elements from the EntityList.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		/// <remarks>WARNING: This method doesn't redraw the scene. Call <see cref="Model.Invalidate()">Model.Invalidate</see> after using it.</remarks>
		public override void RemoveRange(int index, int count)
		{
			if (this.GetWorkspace() != null && GetWorkspace().RenderContext != null)
			{
				GetWorkspace().RenderContext.MakeCurrent();
				// Disposes the elements from index to index+count-1, last first, before any is
				// taken out of the list.
				for (int i = index + count - 1; i >= index; i--)
				{
					baseList[i].Dispose();
				}
			}
			baseList.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all the <see cref="devDept.Eyeshot.Entities.Entity">Entity</see> that match the conditions defined by the specified predicate.
		/// </summary>
		/// <param name="match">A delegate to a method that evaluates Entity.</param>
		/// <remarks>WARNING: This method doesn't redraw the scene. Call <see cref="Model.Invalidate()">Model.Invalidate</see> after using it.</remarks>
		public override int RemoveAll(System.Predicate<Entities.Entity> match)
		{
			if (this.GetWorkspace() != null && GetWorkspace().RenderContext != null)
			{
				GetWorkspace().RenderContext.MakeCurrent();
				// The predicate runs here before disposal and again in baseList.RemoveAll after
				// disposal, so it must give the same answer for a disposed entity.
				var matches = FindAll(match);
				foreach (var m in matches)
				{
					m.Dispose();
				}
			}
			return baseList.RemoveAll(match);
		}

		/// <summary>
		/// Releases the graphics resources of the entities; they stay in the list.
		/// </summary>
		internal void FreeGraphicsResources()
		{
			foreach (Entities.Entity ent in baseList)
				ent.Dispose();
		}

		/// <summary>
		/// Unlike Remove, matches by reference and does not dispose the entity.
		/// </summary>
		internal bool TryRemoveEntity(devDept.Eyeshot.Entities.Entity entity)
		{
			for (int i = 0; i < baseList.Count; i++)
			{
				if (entity == baseList[i])
				{
					RemoveEntityAt(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes without disposing, so the caller keeps ownership of the entity's graphics
		/// resources.
		/// </summary>
		internal void RemoveEntityAt(int index)
		{
			baseList.RemoveAt(index);
		}

		internal void ClearEntities()
		{
			baseList.Clear();
		}

		/// <summary>
		/// Removes all the entities from the model.
		/// </summary>
		/// <remarks>WARNING: This method doesn't redraw the scene. Call <see cref="Model.Invalidate()">Model.Invalidate</see> after using it.</remarks>
		public override void Clear()
		{
			// Reset the bounds too, so later adds start from an empty box.
			globalMin = Point3D.MaxValue;
			globalMax = Point3D.MinValue;
			base.Clear();
		}

		/// <summary>
		/// Combines the bounding box of the received entity with existing bounding box.
		/// </summary>
		/// <param name="ent">Entity to combine.</param>
		protected void CombineBoundingBox(devDept.Eyeshot.Entities.Entity ent)
		{
			CombineBoundingBox(new Entities.Entity[] { ent });
		}

		/// <summary>
		/// Combines the bounding box of the received entities with existing bounding box.
		/// </summary>
		/// <param name="collection">Entities to combine.</param>
		protected void CombineBoundingBox(IEnumerable<devDept.Eyeshot.Entities.Entity> collection)
		{
			foreach (Entities.Entity ent in collection)
			{
				Point3D[] bbent = ent.EstimateBoundingBox(null, null);
				foreach (Point3D bbTemp in bbent)
				{
					// Each axis is widened on its own, so the result is an axis-aligned box around
					// every estimated corner.
					if (bbTemp.X < globalMin.X) globalMin.X = bbTemp.X;
					if (bbTemp.X > globalMax.X) globalMax.X = bbTemp.X;
					if (bbTemp.Y < globalMin.Y) globalMin.Y = bbTemp.Y;
					if (bbTemp.Y > globalMax.Y) globalMax.Y = bbTemp.Y;
					if (bbTemp.Z < globalMin.Z) globalMin.Z = bbTemp.Z;
					if (bbTemp.Z > globalMax.Z) globalMax.Z = bbTemp.Z;
				}
			}
		}

		/// <summary>
		/// Recalculates the bounding box of the entities in the model.
		/// The whole collection of entities is iterated over every time you call this method.
		/// </summary>
		public void UpdateBoundingBox()
		{
			// With no document, the stored bounds are left untouched.
			if (Document == null) return;

			globalMin = Point3D.MaxValue;
			globalMax = Point3D.MinValue;
			int i;

			var list = baseList;
			int count = list.Count;
			for (i = 0; i < count; i++)
				list[i].CombineBoundingBox(null, globalMin, globalMax);

			// An empty list or non-finite bounds fall back to the default box.
			if (count == 0 || Utility.InvalidOGLPoint(globalMin) || Utility.InvalidOGLPoint(globalMax))
			{
				Utility.ResetBBox(out Point3D min, out Point3D max);
				globalMin = min;
				globalMax = max;
			}

			// A box of zero size is widened by one unit on each axis. For example, a box
			// min=max=(2,3,4) becomes (2,3,4) to (3,4,5).
			if (Point3D.DistanceSquared(globalMin, globalMax) == 0) globalMax = globalMin + new Point3D(1, 1, 1);

			for (i = 0; i < GetWorkspace().Viewports.Count; i++)
				GetWorkspace().Viewports[i].AdjustNearAndFarPlanes();
		}

		/// <summary>
		/// Adds an entity to the end of the EntityList and sets its color.
		/// </summary>
		public void Add(Entities.Entity entity, Color color)
		{
			// Use the entity's own color; without byEntity the color set next may not show.
			entity.ColorMethod = colorMethodType.byEntity;
			entity.Color = color;
			Add(entity);
		}

		/// <summary>
		/// Adds the entities of the specified collection to the end of the EntityList and sets their colors.
		/// </summary>
		public void AddRange<T>(IEnumerable<T> collection, Color color) where T : Entities.Entity
		{
			// Turn a lazy sequence into a list once so that coloring and adding see the same
			// entity instances. A source that is already an IList is used as is.
			var temp = collection as IList<T>;

			if (temp == null)
				temp = collection.ToList();

			foreach(var en in temp)
			{
				en.ColorMethod = colorMethodType.byEntity;
				en.Color = color;
			}

			AddRange(temp);
		}
	}
}
