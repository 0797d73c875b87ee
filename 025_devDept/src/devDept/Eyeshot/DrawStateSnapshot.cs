/*
 * Captures the drawing-related values of a DrawEntitiesParams so they can be written back after
 * nested drawing changes them. The constructor copies each value out, and Restore assigns them
 * back onto the params object it is given. Attributes are cloned on capture, so later edits to the
 * live attributes do not reach the snapshot. The entity list is kept by reference, not copied.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot
{
	internal sealed class DrawStateSnapshot
	{
		public Transformation SavedTransformation;

		public IList<Entity> Entities;

		public GfxAttributes Attributes;

		public bool ParentSelected;

		public bool ParentIsolated;

		public bool ParentForceGray;

		public bool ForceGray;

		public bool Simplify;

		public float ScreenToWorld;

		public bool InScope;

		public DrawStateSnapshot(DrawEntitiesParams parms)
		{
			InScope = parms.InScope;
			SavedTransformation = parms.DrawParams.Transformation;
			Entities = parms.entList;
			// The clone decouples the snapshot from later changes to the live attributes.
			Attributes = (GfxAttributes)parms.DrawParams.Attributes.Clone();
			ParentSelected = parms.DrawParams.ParentSelected;
			ParentIsolated = parms.DrawParams.ParentIsolated;
			ParentForceGray = parms.DrawParams.ParentForceGray;
			ForceGray = parms.DrawParams.ForceGray;
			Simplify = parms.simplify;
			ScreenToWorld = parms.DrawParams.ScreenToWorld;
		}

		public void Restore(DrawEntitiesParams parms)
		{
			parms.InScope = InScope;
			parms.DrawParams.Transformation = SavedTransformation;
			parms.DrawParams.ParentSelected = ParentSelected;
			parms.DrawParams.ParentIsolated = ParentIsolated;
			parms.DrawParams.ParentForceGray = ParentForceGray;
			parms.DrawParams.ForceGray = ForceGray;
			parms.entList = Entities;
			// This hands the snapshot's own clone back to the params, so restoring twice from one
			// snapshot makes both restores share one attributes object.
			parms.DrawParams.Attributes = Attributes;
			parms.simplify = Simplify;
			parms.DrawParams.ScreenToWorld = ScreenToWorld;
		}
	}
}
