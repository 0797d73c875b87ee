using System.Collections.Generic;
using System;
using devDept.Geometry;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot.Entities
{
    public partial class BlockReference
    {
        /// <summary>
        /// The transformation that places the entities of the block: the block base point is
        /// moved to the origin, then <see cref="Transformation"/> applies.
        /// </summary>
        public Transformation GetFullTransformation(BlockKeyedCollection blocks)
        {
            Point3D basePoint = blocks[BlockName].BasePoint;

            return Transformation * new Translation(-basePoint.X, -basePoint.Y, -basePoint.Z);
        }

        /// <summary>
        /// Adds to <paramref name="names"/> the name of the block this reference points to and,
        /// when <paramref name="nested"/>, the names of the blocks its block references in turn,
        /// each name once.
        /// </summary>
        internal void GetBlocksNamesInternal(BlockKeyedCollection blocks, List<string> names, bool nested)
        {
            if (names.Contains(BlockName))
                return;

            names.Add(BlockName);

            if (!nested || !blocks.Contains(BlockName))
                return;

            foreach (Entity entity in blocks[BlockName].Entities)
            {
                if (entity is BlockReference br)
                    br.GetBlocksNamesInternal(blocks, names, true);
            }
        }

        /// <summary>
        /// Collects the entities of this reference's block that the selection polygon of
        /// <paramref name="frustumParams"/> picks, through <paramref name="collect"/>, with this
        /// reference on top of the parents and its transformation applied; the parents and the
        /// transformation are put back afterwards.
        /// </summary>
        internal void GetEntitiesInPolygon(FrustumParams frustumParams, bool selectableOnly, out SelectedItem[] selItems, IsInScreenDelegate isInsideFrustum, bool withPreselect, CollectItemsDelegate collect)
        {
            BlockKeyedCollection blocks = frustumParams.Blocks ?? frustumParams.Workspace.Blocks;
            Transformation previous = frustumParams.Transformation;
            Transformation full = GetFullTransformation(blocks);

            frustumParams.Transformation = previous == null ? full : previous * full;
            frustumParams.Parents.Push(this);

            try
            {
                collect(frustumParams, blocks[BlockName].Entities, selectableOnly, out selItems, isInsideFrustum, withPreselect);
            }
            finally
            {
                frustumParams.Parents.Pop();
                frustumParams.Transformation = previous;
            }

            if (selItems == null)
                selItems = new SelectedItem[0];
        }

        /// <summary>
        /// Collects the items of <paramref name="entities"/> a selection frustum picks; returns their indices.
        /// </summary>
        internal delegate int[] CollectItemsDelegate(FrustumParams frustumParams, IList<Entity> entities, bool selectableOnly, out SelectedItem[] selItems, IsInScreenDelegate isInsideFrustum, bool withPreselect);
    }
}
