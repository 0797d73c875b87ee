/*
 * Keeps a list of temporary entities and caches their combined bounding box in BoxMin and BoxMax.
 * Every add, insert, remove, clear and indexer set marks the box dirty. RecalculateBoundingBox
 * rebuilds the box and clears the flag. Each adding path runs CheckRegenPage on every entity
 * before the underlying list changes, so entities with RegenMode RegenPage are rejected with an
 * exception. The box fields are excluded from serialization.
 */
using devDept.Eyeshot.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using devDept.Geometry;
using devDept.Diagnostic;
using System;

namespace devDept.Eyeshot.Control
{
	[Serializable]
	public class TempEntityList : EyeshotCollection<Entity>
	{
		#region Fields

		/// <summary>
		/// Meaningful only while BoundingBoxDirty is false.
		/// </summary>
		[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point3D BoxMin;
		[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Point3D BoxMax;

		[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal bool BoundingBoxDirty;

		#endregion

		#region Methods

		public TempEntityList()
			: base()
		{
		}

		public override void Clear()
		{
			BoundingBoxDirty = true;
			base.Clear();
		}

		/// <summary>
		/// Since this class doesn't know anything about entities and what happens to them (for example when they are moved or scaled) we provide this public method allowing 3rd-party classes to inform TempEntityList to recalculate the overall bounding box next time it will be needed.
		/// </summary>
		public void InvalidateBoundingBox()
		{
			BoundingBoxDirty = true;
		}

		/// <summary>
		/// Starts from MaxValue and MinValue so the first entity's corners replace both, then
		/// widens the box with each entity's BoxMin and BoxMax. A single point at (2,3,4) yields a
		/// zero-size box, which becomes (2,3,4)–(3,4,5).
		/// </summary>
		internal void RecalculateBoundingBox()
		{
			BoxMin = Point3D.MaxValue;
			BoxMax = Point3D.MinValue;

			var list    = baseList;
			int count   = list.Count;

			for (int i = 0; i < count; i++)
			{
				var entity = list[i];
				Utility.UpdateMinMaxQuick(entity.BoxMin, BoxMin, BoxMax);
				Utility.UpdateMinMaxQuick(entity.BoxMax, BoxMin, BoxMax);
            }

			// An empty list would leave the inverted MaxValue/MinValue start values, so it gets
			// the ResetBBox defaults just like invalid coordinates.
			if (count == 0 || Utility.InvalidOGLPoint(BoxMin) || Utility.InvalidOGLPoint(BoxMax))
			{
				Utility.ResetBBox(out var bMinTmp, out var bMaxTmp);
				BoxMin = bMinTmp;
				BoxMax = bMaxTmp;
			}

			// Checking for single zero-dim point.
			if (Point3D.DistanceSquared(BoxMin, BoxMax) == 0)
				BoxMax = BoxMin + new Point3D(1, 1, 1);

			BoundingBoxDirty = false;

			// Usage is recorded only when the box covers at least one entity.
			if (count > 0)
				Telemetry.Instance.AddUsage(ResourceStrings.GetString(-586751), Telemetry.moduleType.WPF);
		}

		/// <summary>
		/// Sets the color method to byEntity along with the color, then calls the overriding Add,
		/// which checks the entity and sets the flag again.
		/// </summary>
		public void Add(Entity entity, System.Drawing.Color color)
		{
			entity.ColorMethod  = colorMethodType.byEntity;
			entity.Color        = color;
			CheckRegenPage(entity);
			BoundingBoxDirty = true;
			Add(entity);
		}

		public override void Add(Entity entity)
		{
			CheckRegenPage(entity);
			BoundingBoxDirty = true;
			base.Add(entity);
		}

		/// <summary>
		/// Materializes the sequence once, so it is enumerated a single time. All entities are
		/// checked before anything is added, so one RegenPage entity anywhere makes the call throw
		/// with none added.
		/// </summary>
		public void AddRange<T>(IEnumerable<T> collection, System.Drawing.Color color) where T : Entity
		{
			IList<T> list = collection as IList<T> ?? collection.ToList();

			foreach (T entity in list)
			{
				entity.ColorMethod = colorMethodType.byEntity;
				entity.Color = color;
				CheckRegenPage(entity);
			}

			BoundingBoxDirty = true;
			AddRange(list);
		}

		public override void AddRange(IEnumerable<Entity> collection)
		{
			// As in the colored overload, every entity is validated before base.AddRange runs.
			IList<Entity> list = collection as IList<Entity> ?? collection.ToList();

			foreach (Entity entity in list)
				CheckRegenPage(entity);

			BoundingBoxDirty = true;
			base.AddRange(list);
		}

		public override void Insert(int index, Entity item)
		{
			CheckRegenPage(item);
			BoundingBoxDirty = true;
			base.Insert(index, item);
		}

		public override void InsertRange(int index, IEnumerable<Entity> collection)
		{
			IList<Entity> tempEntities = collection as IList<Entity> ?? collection.ToList();

			foreach (Entity entity in tempEntities)
				CheckRegenPage(entity);

			BoundingBoxDirty = true;
			base.InsertRange(index, tempEntities);
		}

		/// <summary>
		/// Removal paths set the flag unconditionally, even when Remove returns false or RemoveAll
		/// removes nothing.
		/// </summary>
		public override void RemoveAt(int index)
		{
			BoundingBoxDirty = true;
			base.RemoveAt(index);
		}

		public override int RemoveAll(Predicate<Entity> match)
		{
			BoundingBoxDirty = true;
			return base.RemoveAll(match);
		}

		public override bool Remove(Entity item)
		{
			BoundingBoxDirty = true;
			return base.Remove(item);
		}

		public override void RemoveRange(int index, int count)
		{
			BoundingBoxDirty = true;
			base.RemoveRange(index, count);
		}

		public override Entity this[int index]
		{
			get { return base[index]; }
			// Only the setter dirties the box; reads leave the cached bounds alone.
			set
			{
				BoundingBoxDirty = true;
				base[index] = value;
			}
		}

		/// <summary>
		/// Shared by every adding path; it throws before the entity reaches the list.
		/// </summary>
		static void CheckRegenPage(Entity data)
		{
			if (data.RegenMode == regenType.RegenPage)
				throw new EyeshotException(ResourceStrings.GetString(-586698));
		}

		#endregion
	}
}
